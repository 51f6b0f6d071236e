using System;
using System.IO;
using System.Text;

namespace Zalnodor.Tests
{
    /// <summary>Reads back the parts of a written music.dap / video.dap that the tests check.</summary>
    internal class DapFileReader
    {
        public readonly byte[] Bytes;

        public DapFileReader(string path) { Bytes = File.ReadAllBytes(path); }

        public ushort U16(long o) { return BitConverter.ToUInt16(Bytes, (int)o); }
        public uint U32(long o) { return BitConverter.ToUInt32(Bytes, (int)o); }

        /// <summary>TOC entry k (0 = track info, 1 = titles, 7 = genre info, 15 = album info, 20 = playlist info …).</summary>
        public uint Toc(int k) { return U32(64 + 4 * k); }

        /// <summary>String described by the DAPSTR at <paramref name="dapstr"/> in the table at <paramref name="table"/>.</summary>
        public string Str(uint table, long dapstr)
        {
            ushort size = U16(dapstr), charSize = U16(dapstr + 2);
            Encoding enc = charSize == 2 ? Encoding.Unicode : Encoding.ASCII;
            return enc.GetString(Bytes, (int)(table + U32(dapstr + 4)), size - charSize);
        }

        public int TrackCount { get { return U16(8); } }
        public string TrackTitle(int i) { return Str(Toc(1), Toc(0) + 64 * i + 20); }
        public ushort TrackAlbumArtID(int i) { return U16(Toc(0) + 64 * i + 6); }
        public string Genre(int i) { return Str(Toc(8), Toc(7) + 16 * i); }
        public string Playlist(int i) { return Str(Toc(21), Toc(20) + 16 * i); }

        /// <summary>Track indexes of playlist i.</summary>
        public ushort[] PlaylistTracks(int i)
        {
            long rec = Toc(20) + 16 * i;
            ushort[] ret = new ushort[U16(rec + 10)];
            for (int j = 0; j < ret.Length; j++) ret[j] = U16(Toc(22) + U32(rec + 12) + 2 * j);
            return ret;
        }

        public string AlbumArtPath(int i) { return Str(Toc(24), Toc(23) + 20 * i + 8); }
    }
}
