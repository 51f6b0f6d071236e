/*
 * Feeds AlbumTrackMatchingDataSet two songs, each tied to a track ID, and three candidate albums,
 * then checks each album's average point and which album tracks R1 matches to the songs.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml;
using Xunit;
using Zalnodor.Lasso;

namespace Zalnodor.Tests
{
    public class LassoTests
    {
        /// <summary>
        /// Each "id:title" argument becomes one track, and the arguments' order is the track order
        /// on the single disc.
        /// </summary>
        static string Album(string id, params string[] tracks)
        {
            return "<album><albumID>" + id + "</albumID><title>" + id + "</title><discs><disc><tracks>"
                + string.Concat(tracks.Select(t => "<track><trackID>" + t.Split(':')[0] + "</trackID><title>" + t.Split(':')[1] + "</title></track>"))
                + "</tracks></disc></discs></album>";
        }

        [Fact]
        public void MatchingRanksTheAlbumWhoseTracksMatch()
        {
            var ds = new AlbumTrackMatchingDataSet();
            var songs = new DataTable();
            songs.Columns.Add("SONG_ID"); songs.Columns.Add("ALBUM_TRACK", typeof(int)); songs.Columns.Add("SONG_NAME");
            Assert.True(ds.AddSong(songs.Rows.Add("S1", 1, "One")));
            // Adding a row whose song is already present returns false.
            Assert.False(ds.AddSong(songs.Rows[0]));
            ds.AddSong(songs.Rows.Add("S2", 2, "Two"));
            foreach (var s in new[] { "S1:T1", "S2:T2" })
            {
                var doc = new XmlDocument();
                doc.LoadXml("<dmrResponse><track><trackID>" + s.Split(':')[1] + "</trackID></track></dmrResponse>");
                ds.SetTrack(s.Split(':')[0], doc);
            }
            var albums = new XmlDocument();
            // R2 holds both tracks at other places (a compilation), R3 only one of them.
            albums.LoadXml("<dmrResponse>" + Album("R2", "X:x", "Y:y", "T2:Two", "T1:One") + Album("R1", "T1:One", "T2:Two") + Album("R3", "T1:Other") + "</dmrResponse>");
            ds.SetAlbumTrackResponse(albums);
            ds.ExecMatching();

            // Reads an album's AveragePoint from TblAlbumPoint by its key.
            Func<string, int> avg = id => (int)ds.TblAlbumPoint.Rows.Find(id)[ds.ColName.AveragePoint];
            // R1 holds both tracks at the songs' track numbers and scores highest; R2 holds both
            // at other places, and R3 holds one.
            Assert.Equal(new[] { 500, 400, 200 }, new[] { avg("R1"), avg("R2"), avg("R3") });
            // Each R1 matching row is mapped from its parent song's ID to its parent album track's
            // ID.
            var r1 = ds.TblMatching.Select("AlbumID='R1'").ToDictionary(
                r => (string)r.GetParentRow("R_SONG2MATCH")[ds.ColName.SONG_ID],
                r => (string)r.GetParentRow("R_ALBUM2MATCH")[ds.ColName.AlbumTrackID]);
            Assert.Equal("T1", r1["S1"]);
            Assert.Equal("T2", r1["S2"]);
        }
    }
}
