using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Zalnodor.Music.Database.DAP.WWN
{
    /// <summary>
    /// One disc of a dap3 file (TOC master, dbupdateresponse.dap3).
    /// The file is little-endian: "DAP3", version (int), serial number, count (int), then each disc.
    /// Strings are UTF-16LE prefixed with their length (in bytes, 7-bit variable length).
    /// </summary>
    public class Dap3TocMaster
    {
        public const int Version = 1;
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("DAP3");

        public string Toc;
        public string AlbumID;
        public int MediaNum;
        public string Title;
        public string ArtistName;
        public readonly List<Track> Tracks = new List<Track>();
        /// <summary>Album art (PNG). Length 0 if none</summary>
        public byte[] AlbumArt = new byte[0];

        public class Track
        {
            public string TrackID;
            public string Title;
            /// <summary>Playing time (the response's time as is)</summary>
            public int Time;
            /// <summary>Genre (d_id of WWNMetaDesc)</summary>
            public string GenreID;
        }

        /// <summary>
        /// Reads all discs of a dap3 file. InvalidDataException if the format differs.
        /// </summary>
        public static IList<Dap3TocMaster> Read(string path)
        {
            List<Dap3TocMaster> list = new List<Dap3TocMaster>();
            using (BinaryReader r = new BinaryReader(System.IO.File.OpenRead(path), Encoding.Unicode))
            {
                if (Encoding.ASCII.GetString(r.ReadBytes(Magic.Length)) != Encoding.ASCII.GetString(Magic) || r.ReadInt32() != Version)
                {
                    throw new InvalidDataException(path);
                }
                r.ReadString(); // serial number
                for (int n = r.ReadInt32(); 0 < n; n--)
                {
                    Dap3TocMaster m = new Dap3TocMaster();
                    m.Toc = r.ReadString();
                    m.AlbumID = r.ReadString();
                    m.MediaNum = r.ReadInt32();
                    m.Title = r.ReadString();
                    m.ArtistName = r.ReadString();
                    for (int t = r.ReadInt32(); 0 < t; t--)
                    {
                        Track track = new Track();
                        track.TrackID = r.ReadString();
                        track.Title = r.ReadString();
                        track.Time = r.ReadInt32();
                        track.GenreID = r.ReadString();
                        m.Tracks.Add(track);
                    }
                    m.AlbumArt = r.ReadBytes(r.ReadInt32());
                    list.Add(m);
                }
            }
            return list;
        }

        /// <summary>
        /// Writes the serial number and the discs to a dap3 file (overwriting it).
        /// </summary>
        public static void Write(string path, string serialNumber, IList<Dap3TocMaster> masters)
        {
            using (BinaryWriter w = new BinaryWriter(System.IO.File.Create(path), Encoding.Unicode))
            {
                w.Write(Magic);
                w.Write(Version);
                w.Write(serialNumber ?? string.Empty);
                w.Write(masters.Count);
                foreach (Dap3TocMaster m in masters)
                {
                    w.Write(m.Toc);
                    w.Write(m.AlbumID);
                    w.Write(m.MediaNum);
                    w.Write(m.Title);
                    w.Write(m.ArtistName);
                    w.Write(m.Tracks.Count);
                    foreach (Track track in m.Tracks)
                    {
                        w.Write(track.TrackID);
                        w.Write(track.Title);
                        w.Write(track.Time);
                        w.Write(track.GenreID);
                    }
                    w.Write(m.AlbumArt.Length);
                    w.Write(m.AlbumArt);
                }
            }
        }
    }
}
