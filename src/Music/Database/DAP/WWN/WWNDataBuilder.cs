using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database.DAP.WWN
{
    /// <summary>
    /// Creates the flash update response file (dbupdateresponse.dap3).
    /// The album contents are taken from the information table (T_INFONATION) rows 1004/1 (KEY = AlbumID, STR_VALUE1 = the album's dmrResponse).
    /// </summary>
    public static class WWNDataBuilder
    {
        /// <summary>
        /// One disc to write: TOC, album ID, disc number, album art (may be null)
        /// </summary>
        public class CDTocEntry
        {
            public readonly string Toc;
            public readonly string AlbumID;
            public readonly int MediaNum;
            public readonly Bitmap AlbumArt;

            public CDTocEntry(string toc, string albumId, int mediaNum, Bitmap albumArt)
            {
                Toc = toc;
                AlbumID = albumId;
                MediaNum = mediaNum;
                AlbumArt = albumArt;
            }
        }

        /// <summary>
        /// Writes the chosen discs, and the discs of the device's TOC masters whose TOC was not chosen.
        /// callback is given the album name; if it returns false, nothing is written and OperationCanceledException is thrown.
        /// </summary>
        /// <returns>IDs of the albums that had no contents in the information table</returns>
        public static IList<string> Write(string dap3Path, IDictionary<string, CDTocEntry> tocs, DataTable info,
            string serialNumber, FunctionDelegate<bool, string> callback, IList<Dap3TocMaster> masters)
        {
            List<string> failAlbums = new List<string>();
            List<Dap3TocMaster> discs = new List<Dap3TocMaster>();
            WWNMetaDesc metaDesc = new WWNMetaDesc();

            foreach (CDTocEntry entry in tocs.Values)
            {
                XmlNode album = FindAlbum(info, entry.AlbumID);
                if (!callback(album == null ? entry.AlbumID : XmlUtility.GetNodeValueIndirect(album, "title/text()")))
                {
                    throw new OperationCanceledException();
                }
                XmlNode disc = (album == null) ? null
                    : album.SelectSingleNode(string.Format("discs/disc[mediaNumber='{0}']", entry.MediaNum))
                        ?? album.SelectSingleNode(string.Format("discs/disc[{0}]", entry.MediaNum));
                if (disc == null || disc.SelectSingleNode("tracks/track") == null)
                {
                    if (!failAlbums.Contains(entry.AlbumID))
                    {
                        failAlbums.Add(entry.AlbumID);
                    }
                    continue;
                }

                Dap3TocMaster m = new Dap3TocMaster();
                m.Toc = entry.Toc;
                m.AlbumID = entry.AlbumID;
                m.MediaNum = entry.MediaNum;
                m.Title = XmlUtility.GetNodeValueIndirect(album, "title/text()");
                m.ArtistName = XmlUtility.GetNodeValueIndirect(album, "artistName/text()");
                foreach (XmlNode node in disc.SelectNodes("tracks/track"))
                {
                    Dap3TocMaster.Track track = new Dap3TocMaster.Track();
                    track.TrackID = XmlUtility.GetNodeValueIndirect(node, "trackID/text()");
                    track.Title = XmlUtility.GetNodeValueIndirect(node, "title/text()");
                    track.Time = XmlUtility.GetNodeValueIndirect(node, "time/text()", 0);
                    track.GenreID = metaDesc.FindMetaGenre(XmlUtility.GetNodeValueIndirect(node, "genreCode/text()")).ID;
                    m.Tracks.Add(track);
                }
                if (entry.AlbumArt != null)
                {
                    using (MemoryStream png = new MemoryStream())
                    {
                        entry.AlbumArt.Save(png, ImageFormat.Png);
                        m.AlbumArt = png.ToArray();
                    }
                }
                discs.Add(m);
            }

            // keep the discs the device already has unless their TOC was chosen this time
            foreach (Dap3TocMaster m in masters)
            {
                if (!tocs.ContainsKey(m.Toc))
                {
                    discs.Add(m);
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dap3Path)));
            Dap3TocMaster.Write(dap3Path, serialNumber, discs);
            return failAlbums;
        }

        /// <summary>
        /// Finds the album element of an already fetched album (INT_VALUE1 = 2) in the information table. null if none.
        /// </summary>
        private static XmlNode FindAlbum(DataTable info, string albumId)
        {
            string filter = string.Format("ATT_ID={0} and ATT_SUB_ID={1} and KEY='{2}'",
                (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE, (int)MusicDatabaseTags.ExInfoAttributeSubType.ALBUM,
                (albumId ?? string.Empty).Replace("'", "''"));
            foreach (DataRow row in info.Select(filter))
            {
                if (Convert.ToInt32(row["INT_VALUE1"]) == 2)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml((string)row["STR_VALUE1"]);
                    return doc.SelectSingleNode("/dmrResponse/album");
                }
            }
            return null;
        }
    }
}
