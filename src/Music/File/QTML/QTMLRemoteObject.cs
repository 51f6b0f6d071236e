/*
 * Pulls decoded audio from QTMLWrapper as a sequence of byte chunks and serves it as a
 * forward-only byte source. It derives from MarshalByRefObject so its methods can be called
 * through a proxy from another application domain. Open starts the chunk enumeration, buffers the
 * first non-empty chunk in a MemoryStream and then reads the sample rate, channel count and bit
 * depth. Read drains the buffered chunk, then moves to later chunks, and _Position counts the
 * bytes delivered. Seek can only move forward, and it does so by reading and discarding bytes.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Threading;

namespace Zalnodor.Music.File.QTML {
    using DataType = Byte;

    public class QTMLRemoteObject : MarshalByRefObject {
        const int C_READ_DELAY = 2;

        private string _Url;
        IEnumerator<byte[]> _Enum;
        MemoryStream _Steram;
        int _Position;
        private byte[] _Buf = new byte[0];

        public int Fs { get; private set; }
        public int Ch { get; private set; }
        public int Bits { get; private set; }

        public void Open(string url, int prm_fs, int prm_bits, int prm_ch) {
            this._Url = url;

            QTMLWrapper w = new QTMLWrapper();
            _Enum = w.Extract(url, prm_fs, prm_bits, prm_ch).GetEnumerator();
            _Position = 0;
            // Empty chunks are skipped. If no chunk has data, _Buf stays zero-length, and the
            // first Read then returns 0.
            while (_Enum.MoveNext()) {
                if (_Enum.Current.Length != 0) {
                    // Cloned, so the buffered copy does not share the array that the enumerator
                    // returned.
                    _Buf = (byte[])_Enum.Current.Clone();
                    break;
                }
            }
            _Steram = new MemoryStream(_Buf);
            
            // The format fields are read from the wrapper only after the first MoveNext calls
            // above.
            Ch = (int)w.Asbd.mChannelsPerFrame;
            Bits = (int)w.Asbd.mBitsPerChannel;
            Fs = (int)w.Asbd.mSampleRate;
        }

        public long Position {
            get { return _Position; }
            // Arbitrary positioning is not supported. Only a forward Seek from the current
            // position works.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Sleeps 2 ms on every call, then fills the request across as many chunks as needed.
        /// Returns the bytes copied so far once no further non-empty chunk is available.
        /// </summary>
        public int Read([Out] DataType[] buffer, int offset, int count) {
            Thread.Sleep(C_READ_DELAY);
            int wholeCount = 0;
            int c;

            c = this._Steram.Read(buffer, offset, count);
            wholeCount += c;
            _Position += c;

            while (wholeCount < count) {
                bool retMove = true;
                while ( retMove = this._Enum.MoveNext() ) {
                    if (_Enum.Current.Length != 0) { break;}
                }
                // The chunks are used up, so the count returned can be smaller than requested,
                // including 0.
                if (retMove == false) { return wholeCount; }
                _Buf = (byte[])_Enum.Current.Clone();
                _Steram = new MemoryStream(_Buf);
                // Continues writing into the caller's buffer just after the bytes already copied.
                c = this._Steram.Read(buffer, offset + wholeCount, count - wholeCount);
                wholeCount += c;
                _Position += c;
            }

            return wholeCount;
        }
        public long Seek(long offset, SeekOrigin origin) {
            if (origin == SeekOrigin.Current && 0 <= offset) {
                // Reads and discards in blocks of up to 4096 bytes. For example, an offset of
                // 10000 reads 4096, 4096 and then 1808 bytes, and each Read also sleeps 2 ms.
                while (0 < offset) {
                    byte[] buf = new byte[4096];
                    int c = (int)Math.Min(buf.Length, offset);
                    int r = this.Read(buf, 0, c);
                    // A short read means the data has ended, so the seek stops there and returns
                    // the position reached.
                    if (r < c) { return _Position; }
                    offset -= r;
                }
                return _Position;
            }
            throw new NotSupportedException();
        }

        private bool bDisposed = false;
        public void Dispose(bool disposing) {
            if (!this.bDisposed) {
                if (disposing) {
                    if (this._Enum != null) {
                        _Enum.Dispose();
                    }
                    _Enum = null;
                }
            }
            this.bDisposed = true;
        }
    }
}
