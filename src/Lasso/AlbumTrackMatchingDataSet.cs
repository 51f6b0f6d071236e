/*
 * Finds which candidate album best fits a group of songs. Songs are added with AddSong and get
 * track IDs through SetTrack. Candidate albums and their tracks come from SetAlbumTrackResponse.
 * ExecMatching then scores every song against every candidate and fills TblMatching and the point
 * columns of TblAlbumPoint. The relations tie each matching row to an existing song and album
 * track, so the tables must be filled before ExecMatching runs.
 */
using System;
using System.Data;
using System.Xml;

using AMG.Lasso;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// 同じフォルダ・アルバムの曲(TblSongTrack)と、その曲のトラックを含むアルバム候補(TblAlbumTrack)を突き合わせ、
    /// アルバムごとの点数(TblAlbumPoint)と曲とアルバムトラックの対応(TblMatching)を作ります。
    /// 1曲の点数: トラックID一致 300、トラック番号一致 100、曲名一致 100。そのアルバムで最も点の高いトラックを対応とします。
    /// AlbumPoint は対応した点数の合計、AveragePoint はトラックIDのある曲1曲あたりの平均です。
    /// </summary>
    public class AlbumTrackMatchingDataSet : DataSet
    {
        /// <summary>
        /// Instance fields, reached through ColName, so column names are written in one place for
        /// every table and filter below.
        /// </summary>
        public class ColumnNames
        {
            public readonly string SONG_ID = "SONG_ID";
            public readonly string ALBUM_TRACK = "ALBUM_TRACK";
            public readonly string SONG_NAME = "SONG_NAME";
            public readonly string TrackID = "TrackID";
            public readonly string AlbumID = "AlbumID";
            public readonly string AlbumName = "AlbumName";
            public readonly string AlbumXMLNode = "AlbumXMLNode";
            public readonly string AlbumTrackID = "AlbumTrackID";
            public readonly string AlbumTrackNumber = "AlbumTrackNumber";
            public readonly string AlbumTrackTitle = "AlbumTrackTitle";
            public readonly string AlbumTrackGenreCode = "AlbumTrackGenreCode";
            public readonly string AlbumTrackXMLNode = "AlbumTrackXMLNode";
            public readonly string AlbumPoint = "AlbumPoint";
            public readonly string AveragePoint = "AveragePoint";
            public readonly string Point = "Point";
        }
        public readonly ColumnNames ColName = new ColumnNames();

        public readonly DataTable TblSongTrack;
        public readonly DataTable TblAlbumTrack;
        public readonly DataTable TblAlbumPoint;
        public readonly DataTable TblMatching;

        public AlbumTrackMatchingDataSet()
        {
            ColumnNames c = ColName;
            TblSongTrack = Tables.Add("TblSongTrack");
            TblSongTrack.Columns.Add(c.SONG_ID, typeof(string));
            TblSongTrack.Columns.Add(c.ALBUM_TRACK, typeof(int));
            TblSongTrack.Columns.Add(c.SONG_NAME, typeof(string));
            TblSongTrack.Columns.Add(c.TrackID, typeof(string));
            // SONG_ID is the key, so Rows.Find can detect a song that was already added.
            TblSongTrack.PrimaryKey = new DataColumn[] { TblSongTrack.Columns[c.SONG_ID] };

            TblAlbumTrack = Tables.Add("TblAlbumTrack");
            TblAlbumTrack.Columns.Add(c.AlbumID, typeof(string));
            TblAlbumTrack.Columns.Add(c.AlbumTrackID, typeof(string));
            TblAlbumTrack.Columns.Add(c.AlbumTrackNumber, typeof(int));
            TblAlbumTrack.Columns.Add(c.AlbumTrackTitle, typeof(string));
            TblAlbumTrack.Columns.Add(c.AlbumTrackGenreCode, typeof(string));
            TblAlbumTrack.Columns.Add(c.AlbumTrackXMLNode, typeof(object));
            TblAlbumTrack.Columns.Add(c.AlbumName, typeof(string));
            TblAlbumTrack.Columns.Add(c.AlbumXMLNode, typeof(object));
            // The composite key lets the same track ID occur under several albums while blocking
            // duplicates inside one album.
            TblAlbumTrack.PrimaryKey = new DataColumn[] { TblAlbumTrack.Columns[c.AlbumID], TblAlbumTrack.Columns[c.AlbumTrackID] };

            TblAlbumPoint = Tables.Add("TblAlbumPoint");
            TblAlbumPoint.Columns.Add(c.AlbumID, typeof(string));
            TblAlbumPoint.Columns.Add(c.AlbumPoint, typeof(int));
            TblAlbumPoint.Columns.Add(c.AveragePoint, typeof(int));
            TblAlbumPoint.PrimaryKey = new DataColumn[] { TblAlbumPoint.Columns[c.AlbumID] };

            TblMatching = Tables.Add("TblMatching");
            TblMatching.Columns.Add(c.SONG_ID, typeof(string));
            TblMatching.Columns.Add(c.AlbumID, typeof(string));
            TblMatching.Columns.Add(c.AlbumTrackID, typeof(string));
            TblMatching.Columns.Add(c.Point, typeof(int));

            // Relations.Add with columns also creates foreign-key constraints. Matching rows must
            // therefore point at existing rows, and deleting a song cascades to its matching rows.
            Relations.Add("R_SONG2MATCH", TblSongTrack.Columns[c.SONG_ID], TblMatching.Columns[c.SONG_ID]);
            Relations.Add("R_ALBUM2MATCH",
                new DataColumn[] { TblAlbumTrack.Columns[c.AlbumID], TblAlbumTrack.Columns[c.AlbumTrackID] },
                new DataColumn[] { TblMatching.Columns[c.AlbumID], TblMatching.Columns[c.AlbumTrackID] });
        }

        /// <summary>
        /// 曲(SONG_ID, ALBUM_TRACK, SONG_NAME の行)を追加します。追加済みの曲ならfalse。
        /// </summary>
        public bool AddSong(DataRow row)
        {
            string songID = (string)row["SONG_ID"];
            if (TblSongTrack.Rows.Find(songID) != null)
            {
                return false;
            }
            // TrackID starts as an empty string, which ExecMatching's filter excludes, so a song
            // takes part only after SetTrack gives it a track ID.
            TblSongTrack.Rows.Add(songID, row["ALBUM_TRACK"], row["SONG_NAME"], string.Empty);
            return true;
        }

        public void RemoveSong(string songID)
        {
            DataRow row = TblSongTrack.Rows.Find(songID);
            if (row != null)
            {
                row.Delete();
                // AcceptChanges removes the deleted row outright, so the same song ID can be added
                // again later.
                TblSongTrack.AcceptChanges();
            }
        }

        /// <summary>
        /// トラック検索の応答(/dmrResponse/track)からトラックIDを記録します。
        /// </summary>
        public void SetTrack(string songID, XmlDocument xmlTrack)
        {
            DataRow row = TblSongTrack.Rows.Find(songID);
            if (row != null)
            {
                row[ColName.TrackID] = XMLUtil.GetNodeValueIndirect(xmlTrack, "/dmrResponse/track/trackID/text()");
            }
        }

        /// <summary>
        /// アルバム検索の応答(/dmrResponse/album、複数可)の各トラックを候補に加えます。トラック番号はディスク内の順番です。
        /// </summary>
        public void SetAlbumTrackResponse(XmlDocument document)
        {
            foreach (XmlNode album in document.SelectNodes("/dmrResponse/album"))
            {
                string albumID = XMLUtil.GetNodeValueIndirect(album, "albumID/text()");
                if (string.IsNullOrEmpty(albumID))
                {
                    continue;
                }
                string albumName = XMLUtil.GetNodeValueIndirect(album, "title/text()");
                // A point row is created even for an album with no usable tracks, so the album
                // still appears in TblAlbumPoint with zero points.
                if (TblAlbumPoint.Rows.Find(albumID) == null)
                {
                    TblAlbumPoint.Rows.Add(albumID, 0, 0);
                }
                foreach (XmlNode disc in album.SelectNodes("discs/disc"))
                {
                    // The counter restarts on each disc and also counts skipped tracks. For
                    // example, the third track on disc 2 gets number 3 even if the first has no
                    // ID.
                    int number = 0;
                    foreach (XmlNode track in disc.SelectNodes("tracks/track"))
                    {
                        number++;
                        string trackID = XMLUtil.GetNodeValueIndirect(track, "trackID/text()");
                        // Tracks already stored for this album are skipped, so repeating a
                        // response does not add duplicate candidates.
                        if (string.IsNullOrEmpty(trackID) || TblAlbumTrack.Rows.Find(new object[] { albumID, trackID }) != null)
                        {
                            continue;
                        }
                        TblAlbumTrack.Rows.Add(albumID, trackID, number,
                            XMLUtil.GetNodeValueIndirect(track, "title/text()"),
                            XMLUtil.GetNodeValueIndirect(track, "genreCode/text()"),
                            track, albumName, album);
                    }
                }
            }
        }

        public void ExecMatching()
        {
            // Clearing first lets the method run again after more songs or albums are added,
            // replacing the earlier results.
            TblMatching.Clear();
            DataRow[] songs = TblSongTrack.Select(string.Format("{0}<>''", ColName.TrackID));
            foreach (DataRow albumRow in TblAlbumPoint.Rows)
            {
                string albumID = (string)albumRow[ColName.AlbumID];
                // Single quotes are doubled so an album ID containing a quote still forms a valid
                // filter expression.
                DataRow[] tracks = TblAlbumTrack.Select(string.Format("{0}='{1}'", ColName.AlbumID, albumID.Replace("'", "''")));
                int total = 0;
                foreach (DataRow song in songs)
                {
                    DataRow best = null;
                    int bestPoint = 0;
                    foreach (DataRow track in tracks)
                    {
                        int point = 0;
                        // Example: a song with track ID T1, number 3 and title "Intro" against
                        // track T1, number 3, title "intro" scores 300 + 100 + 100 = 500. The
                        // title check ignores case.
                        if ((string)song[ColName.TrackID] == (string)track[ColName.AlbumTrackID])
                        {
                            point += 300;
                        }
                        if (!song.IsNull(ColName.ALBUM_TRACK) && (int)song[ColName.ALBUM_TRACK] == (int)track[ColName.AlbumTrackNumber])
                        {
                            point += 100;
                        }
                        if (!song.IsNull(ColName.SONG_NAME) && string.Equals((string)song[ColName.SONG_NAME], (string)track[ColName.AlbumTrackTitle], StringComparison.OrdinalIgnoreCase))
                        {
                            point += 100;
                        }
                        // The comparison is strict, so on a tie the earlier track is kept, and a
                        // track scoring 0 is never chosen.
                        if (bestPoint < point)
                        {
                            bestPoint = point;
                            best = track;
                        }
                    }
                    if (best != null)
                    {
                        TblMatching.Rows.Add(song[ColName.SONG_ID], albumID, best[ColName.AlbumTrackID], bestPoint);
                        total += bestPoint;
                    }
                }
                albumRow[ColName.AlbumPoint] = total;
                // The division uses integers over all songs that have a track ID, matched or not.
                // For example, scores of 500 and nothing for two songs give 500 and 250.
                albumRow[ColName.AveragePoint] = (0 < songs.Length) ? total / songs.Length : 0;
            }
            AcceptChanges();
        }
    }
}
