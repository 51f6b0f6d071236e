/*
 * Presents a FLAC file, through a native decoder, as a read-only, seekable Stream of raw PCM
 * bytes. The constructor opens the file and the decoder and rejects a format with zero bits per
 * sample, zero channels or a length of zero or less. Length, Position and Seek convert between the
 * decoder's frame counts and byte counts by multiplying by channels and bytes per sample. Read
 * hands requests straight to the decoder. Failures other than IOException are wrapped in
 * IOException with the path. After Dispose, every member that checks the decoder throws
 * InvalidOperationException.
 */
using System;
using System.IO;

using SounDecoder;

namespace Zalnodor.Music.File {
    class NativeFlacStream : Stream {
        SoundDecoder _decoder = null;
        string _path;

        public NativeFlacStream(string path) {
            try {
                this._path = path;
                _decoder = new NativeFlacDecoder(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));

                _decoder.Open();

                // These checks also keep the later divisions in Seek from using zero channels.
                if (_decoder.Format.BitsPerSample == 0 || _decoder.Format.Channels == 0 || _decoder.Length <= 0)
                    throw new InvalidDataException(
                        "The format of nativeFLAC data is invalid. bps={" + _decoder.Format.BitsPerSample.ToString()
                        + "}, ch={" + _decoder.Format.Channels.ToString()
                        + "}, length={" + _decoder.Length + "}");
            } catch (IOException) {
                // An IOException passes through unchanged; any other failure is wrapped below with
                // the path.
                throw;
            } catch (Exception x) {
                throw new IOException("SounDecoder.NativeFlacDecoder(" + path + ")", x);
            }
        }


        /// <summary>
        /// The decoder reference is cleared, so a second Dispose does nothing.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (_decoder != null) {
                _decoder.Dispose();
                _decoder = null;
            }
        }


        public override bool CanRead {
            get {
                if (_decoder == null)
                    throw new InvalidOperationException("CanRead Invoked when not initialized.");

                return true;
            }
        }


        public override bool CanSeek {
            get {
                if (_decoder == null)
                    throw new InvalidOperationException("CanSeek Invoked when not initialized.");

                return true;
            }
        }

        public override bool CanWrite {
            get {
                if (_decoder == null)
                    throw new InvalidOperationException("CanWrite Invoked when not initialized.");

                return false;
            }
        }

        public override long Length {
            get {
                if (_decoder == null)
                    throw new InvalidOperationException("Length Invoked when not initialized.");
                try {
                    // This gives the PCM byte length. For example, 1,000,000 frames of 16-bit
                    // stereo give 1,000,000 × 2 × (16 / 8) = 4,000,000 bytes.
                    return _decoder.Length * _decoder.Format.Channels * (_decoder.Format.BitsPerSample / 8);
                } catch (Exception x) {
                    throw new IOException("NativeFlacStream::Length(" + _path + ")", x);
                }
            }
        }

        public override long Position {
            get {
                if (_decoder == null)
                    throw new InvalidOperationException("Position Invoked when not initialized.");

                try {
                    // Multiplies before dividing by 8. For example, frame 1000 of 16-bit stereo
                    // gives 1000 × 2 × 16 / 8 = 4000.
                    return _decoder.Position * _decoder.Format.Channels * _decoder.Format.BitsPerSample / 8;
                } catch (Exception x) {
                    throw new IOException("NativeFlacStream::Position(" + _path + ")", x);
                }
            }
            set {
                this.Seek(value, SeekOrigin.Begin);
            }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            if (_decoder == null)
                throw new InvalidOperationException("Read() Invoked when not initialized.");

            try {
                return _decoder.Read(buffer, offset, count);
            } catch (Exception x) {
                throw new IOException("NativeFlacStream::Read(" + offset.ToString() + ", " + count.ToString() + ") " + _path, x);
            }
        }

        public override long Seek(long offset, SeekOrigin origin) {
            if (_decoder == null)
                throw new InvalidOperationException("Seek() Invoked when not initialized.");

            try {
                // Converts the byte offset to frames and drops any remainder smaller than one
                // frame. For example, 4100 bytes of 16-bit stereo gives 4100 / 2 / 2 = 1025
                // frames.
                long o = offset / (_decoder.Format.BitsPerSample / 8) / _decoder.Format.Channels;

                switch (origin) {
                case SeekOrigin.Current:
                    o = _decoder.Position + o;
                    break;

                case SeekOrigin.Begin:
                    break;

                case SeekOrigin.End:
                default:
                    // End and any other origin are relative to Length, so a negative offset lands
                    // before the end.
                    o = _decoder.Length + o;
                    break;
                }

                // Clamps the target to 0 through Length - 1. For example, with Length 1000, a
                // target of 1200 lands on frame 999 and a target of -5 lands on frame 0.
                if (o < 0)
                    o = 0;

                else if (o >= _decoder.Length)
                    o = _decoder.Length - 1;

                _decoder.Position = o;

                // Reports the byte position of the frame the decoder actually holds. This can
                // differ from the request because of the truncation and clamping above.
                return _decoder.Position * (_decoder.Format.BitsPerSample / 8) * _decoder.Format.Channels;
            } catch (Exception x) {
                throw new IOException("NativeFlacStream::Seek(" + offset.ToString() + ", " + origin.ToString() + ") " + _path, x);
            }
        }

        /// <summary>
        /// Writing, resizing and flushing all throw, because the stream only reads decoded audio.
        /// </summary>
        public override void SetLength(long value) {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count) {
            throw new NotSupportedException();
        }

        public override void Flush() {
            throw new NotSupportedException();
        }
    }
}
