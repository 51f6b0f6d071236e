/*
 * Static helpers for reading and writing big-endian integers, raw bytes and encoded strings on a
 * Stream. Reads go through readBytes, which throws EndOfStreamException when a single Read returns
 * fewer bytes than asked. Writes go through writeBytes.
 */
using System.Text;
using System.IO;

namespace Zalnodor.Music.File
{
    static class StreamAccessor
    {
        public static byte[] readBytes(Stream stream, int size)
        {
            byte[] datas = new byte[size];
            // Only one Read call is made, so that one call must return the full size.
            if (stream.Read(datas, 0, size) < size)
            {
                throw new EndOfStreamException();
            }

            return datas;
        }

        /// <summary>
        /// Big endian的に32bit分のデータを読み込んで返します。
        /// </summary>
        public static uint readUint(Stream stream)
        {
            uint v = 0u;
            int size = 4;
            byte[] data = readBytes(stream, size);



            // Each byte is shifted in from the right, with the first byte most significant: bytes
            // 12 34 56 78 become 0x12345678.
            for (int i = 0; i < size; i++)
            {
                v <<= 8;
                v |= data[i];
            }

            return v;
        }

        /// <summary>
        /// Big endian的に64bit分のデータを読み込んで返します。
        /// </summary>
        public static ulong readULong(Stream stream)
        {
            ulong v = 0ul;
            int size = 8;
            byte[] data = readBytes(stream, size);



            for (int i = 0; i < size; i++)
            {
                v <<= 8;
                v |= data[i];
            }

            return v;
        }

        /// <summary>
        /// 読み込み対象のエンコード形式を指定して、byteSizeのバイナリデータを
        /// 文字列に変換して返します。
        /// </summary>
        public static string readString(Stream stream, int byteSize, Encoding enc)
        {
            byte[] datas = readBytes(stream, byteSize);

            return enc.GetString(datas);
        }

        public static void writeBytes(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        public static void writeInt(Stream stream, ulong data, int size)
        {
            byte[] datas = new byte[size];

            // Fills the buffer from its last index with the lowest byte, which gives big-endian
            // order. Bits beyond size bytes are dropped, so 0x1234 with size 2 writes 12 34.
            for (int i = size - 1; 0 <= i; i--)
            {
                datas[i] = (byte)(data & 0xff);
                data = data >> 8;
            }

            writeBytes(stream, datas);
        }

        public static void writeInt(Stream stream, uint data)
        {
            writeInt(stream, (ulong)data, 4);
        }

        public static void writeInt(Stream stream, int data)
        {
            // The cast keeps the two's-complement bits, so -1 is written as FF FF FF FF. The short
            // overload does the same with two bytes.
            writeInt(stream, (uint)data);
        }

        public static void writeInt(Stream stream, ushort data)
        {
            writeInt(stream, (ulong)data, 2);
        }

        public static void writeInt(Stream stream, short data)
        {
            writeInt(stream, (ushort)data);
        }

        public static void writeLong(Stream stream, ulong data)
        {
            writeInt(stream, data, 8);
        }


        public static int writeString(Stream stream, string str, Encoding enc)
        {
            byte[] datas = enc.GetBytes(str);

            writeBytes(stream, datas);

            // Returns the number of bytes written, which can differ from the string length in
            // multibyte encodings.
            return datas.Length;
        }

        /// <summary>
        /// The encoding for code page 1252, for use with readString and writeString.
        /// </summary>
        public static readonly Encoding EncLatin1 = Encoding.GetEncoding(1252);
    }
}
