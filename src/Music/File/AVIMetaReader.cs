using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// AVI の メタ情報を得るクラス。
    /// ボーランドの サンプルで
    /// http://edn.embarcadero.com/jp/article/33897 を実行すると、放送時間が OPENDMLの場合。
    /// 動画ファイルを プロパティで見ると、Durationと ビットレートが不明になる。
    /// MediaInfo では、ビットレートが 大きくなるが出る。
    /// 秒数は でるが。。
    /// 
    /// AVIファイルのヘッダは ムービーの 前にあることが仕様書上規定されているから
    /// ヘッダだけ 読み出せば、fps, totaldata, maxineofsec が とれるかな。
    /// </summary>
    public class AVIMetaReader
    {
        public long fileSize = 0;
        /// <summary>
        /// 指定のストリームから情報を取得し、引数 T で示した型情報に埋めて返す。
        /// </summary>
        private static T readStruct<T>(Stream stream)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                // This is the unmanaged size: 56 bytes for each of the two AVI headers. A short
                // read throws instead of filling with zeros.
                int size = Marshal.SizeOf(typeof(T));
                byte[] b = new byte[size];
                int n = stream.Read(b, 0, b.Length);
                if (n != b.Length) throw new EndOfStreamException();
                //型T にデータをコピー
                ptr = Marshal.AllocHGlobal(size);
                Marshal.Copy(b, 0, ptr, size);
                return (T)Marshal.PtrToStructure(ptr, typeof(T));
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr);
                    ptr = IntPtr.Zero;
                }
            }
        }
        private static String readString(Stream stream, Int32 size)
        {
            Byte[] b = new Byte[size];
            Int32 n = stream.Read(b, 0, size);
            if (n != size) throw new EndOfStreamException();
            return Encoding.ASCII.GetString(b);
        }

        [StructLayout(LayoutKind.Sequential)]
        class ChunkHeader
        {
            /// <summary>
            /// With the default Ansi charset, each char marshals as one byte, so this header is 8
            /// bytes: the fourCC and then the size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public char[] fcc = new char[4];
            public uint cb;
        };
        [StructLayout(LayoutKind.Sequential)]
        public class AVIMAINHEADER
        {
            public uint dwMicroSecPerFrame;//: DWORD ;   // frame display rate (or 0L) msec
            public uint dwMaxBytesPerSec;    //: DWORD ;   // max. transfer rate bytes/second
            public uint dwPaddingGranularity;//: DWORD ;   // pad to multiples of this size; normally 2K.
            public uint dwFlags;//: DWORD ;   // the ever-present flags 
            public uint dwTotalFrames;//: DWORD ;   // # frames in file
            public uint dwInitialFrames;//: DWORD ;   // initial frame for interleaved files Noinitial frames is 0
            public uint dwStreams;//: DWORD ;   // # streams in file - here 1 (video)
            public uint dwSuggestedBufferSize;//: DWORD ;   // to hold largest chunk in bytes
            public uint dwWidth;//: DWORD ;   // zero-based image width
            public uint dwHeight;//: DWORD ;   // zero-based image height
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public uint[] dwReserved = new uint[4];
        };

        [StructLayout(LayoutKind.Sequential)]
        public class AVISTREAMHEADER
        {  // Stream data
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public char[] fccType = new char[4];             // vids for a video stream (Maybe "strh")
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public char[] fccHandler = new char[4];     // e.g.MCD
            public uint dwFlags;//: DWORD;   // normally 0
            public ushort wPriority;
            public ushort wLanguage;
            public uint dwInitialFrames;//: DWORD ;   // normalyl 0
            /// <summary>
            /// The frame rate is dwRate/dwScale, so 30000/1001 gives about 29.97 fps. Duration is
            /// dwLength*dwScale/dwRate seconds.
            /// </summary>
            public uint dwScale;//: DWORD ;   // division factor = 1/(frame rate)
            public uint dwRate;//: DWORD ;   // multiplication factor usually 1000000
            public uint dwStart;//: DWORD ;   // normally 0
            public uint dwLength;//: DWORD ;   // in rate/scale units*/ // = frame count
            public uint dwSuggestedBufferSize;
            public uint dwQuality;//: DWORD ;   // encoding quality given by codec */
            public uint dwSampleSize;//: DWORD ;   // in bytes; size of largest frame in stream
            // XMin, YMin, XMax, YMax of destination rectangle
            public short rcFrame_left;
            public short rcFrame_top;
            public short rcFrame_right;
            public short rcFrame_bottom;
        };

        /// <summary>
        /// This stays all zero if the file has no avih chunk.
        /// </summary>
        public AVIMAINHEADER mainHeader = new AVIMAINHEADER();
        /// <summary>
        /// There is one entry per strh chunk, in file order.
        /// </summary>
        public List<AVISTREAMHEADER> streamHeader = new List<AVISTREAMHEADER>();

        public AVIMetaReader(String fileName)
        {
            using (Stream stream = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                fileSize = stream.Length;

                ChunkHeader headerAVI = readStruct<ChunkHeader>(stream);
                if (new String(headerAVI.fcc) != "RIFF") throw new InvalidDataException("not RIFF");
                // cb counts from just after the size field and includes the 4-byte form type "AVI
                // ".
                long posAllEnd = stream.Position + headerAVI.cb;
                String aviType = readString(stream, 4);
                if (aviType != "AVI ") throw new InvalidDataException("not AVI");

                readChunk(stream, posAllEnd);
            }
        }

        private void readChunk(Stream stream, long posAllEnd)
        {
            while (stream.Position < posAllEnd)
            {
                ChunkHeader header = readStruct<ChunkHeader>(stream);
                // The end position must be taken before the body is read, because reading moves
                // Position.
                long posChunkEnd = stream.Position + header.cb;
                switch (new String(header.fcc))
                {
                    // The 4-byte list type is inside the chunk's cb, so the child loop starts
                    // after it and still ends at posChunkEnd.
                    case "LIST":
                        {
                            String listType = readString(stream, 4);
                            switch (listType)
                            {
                                case "hdrl":
                                case "strl":
                                    readChunk(stream, posChunkEnd);
                                    break;
                            }
                            break;
                        }
                    case "avih":
                        this.mainHeader = readStruct<AVIMAINHEADER>(stream);
                        break;
                    case "strh":
                        this.streamHeader.Add(readStruct<AVISTREAMHEADER>(stream));
                        break;
                }
                //チャンクは偶数バイト境界にそろえて書かれている
                //注意してアクセスすること
                if (posChunkEnd < posAllEnd && posChunkEnd % 2 != 0)
                {
                    // RIFF chunks are padded to an even length, but cb does not count the pad
                    // byte, so a chunk with an odd size is followed by one extra byte. A chunk
                    // that ends exactly at its parent's end gets no extra byte.
                    posChunkEnd++;
                }

                // Anything not read is skipped here, including LIST bodies other than hdrl and
                // strl (such as movi), so the movie data itself is never read.
                if (stream.Position < posChunkEnd)
                {
                    stream.Seek(posChunkEnd, SeekOrigin.Begin);
                }
                else if (posChunkEnd < stream.Position)
                {
                    // This means a structure was larger than the chunk's cb, for example an avih
                    // or strh chunk shorter than 56 bytes.
                    throw new InvalidDataException("データサイズが計算と合いません。");
                }
            }
        }
    }
}
