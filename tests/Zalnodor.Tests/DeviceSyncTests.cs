/*
 * Tests two parts of the device sync path: DapWriter, which writes tracks, playlists and album-art
 * references into a stream that DapFileReader then reads back field by field, and
 * FileSynchronizer, whose SyncDelete and SyncCopy steps are chained to copy library files into a
 * device folder. Each test works in a temporary file or folder and deletes it in a finally block,
 * so a failing assertion leaves nothing behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.File.Sync;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
    public class DapWriterTests
    {
        /// <summary>
        /// Builds a minimal track: every track shares one folder and takes its file name from its
        /// id, so only id, title, genre, album and album track number vary between tracks.
        /// </summary>
        private static DAPSongTrack Track(string id, string title, string genre, string album, int no)
        {
            DAPSongTrack t = new DAPSongTrack();
            t.TrackID = new DAPTrackID(id);
            t.TrackName = title;
            t.GenreName = genre;
            t.AlbumName = album;
            t.AlbumTrack = no;
            t.FolderName = "/MUSIC/00/";
            t.FileName = id + ".mp3";
            return t;
        }

        [Fact]
        public void WritesHeaderNamesPlaylistAndArtThatReadBack()
        {
            DAPSongTrack a = Track("a", "Song A", "Rock", "Alb1", 1);
            a.PictFileName = "art/00/p1.jpeg";
            DAPSongTrack b = Track("b", "Song B", "", "Alb1", 2);
            DAPSongTrack c = Track("c", "Song C", "Rock", "Alb2", 1);
            DapPlaylist pl = new DapPlaylist("PL");
            pl.Tracks.Add(new DAPTrackID("C"));    // ids compare without case
            pl.Tracks.Add(new DAPTrackID("a"));

            string path = Path.GetTempFileName();
            try
            {
                using (Stream s = File.Create(path))
                {
                    // The tracks go in as c, b, a, so any order seen on reading back comes from
                    // the writer and not from the input.
                    DapWriter.Write(s, DAPFeature.Sabi | DAPFeature.SlidShow | DAPFeature.Picture,
                        new IDapTrack[] { c, b, a }, new IDapPlaylist[] { pl }, null, DapBuilder.UnknownName_Song);
                }
                DapFileReader r = new DapFileReader(path);
                Assert.Equal(0x4244574Bu, r.U32(0));
                Assert.Equal(0xC0u, r.Toc(0));
                Assert.Equal(new int[] { 3, 2, 3, 1, 2 }, new int[] { r.TrackCount, r.U16(12), r.U16(20), r.U16(24), r.U16(28) });
                // tracks in album, track number order; the nameless genre is shown under the unknown name
                Assert.Equal(new[] { "Song A", "Song B", "Song C" }, new[] { r.TrackTitle(0), r.TrackTitle(1), r.TrackTitle(2) });
                Assert.Equal(DapBuilder.UnknownName_Song.Genre, r.Genre(0));
                Assert.Equal("Rock", r.Genre(1));
                Assert.Equal("PL", r.Playlist(0));
                // The playlist holds C then a. After sorting, c sits at index 2 and a at index 0,
                // so the playlist reads back as 2, 0, which also shows that the upper-case id
                // matched c.
                Assert.Equal(new ushort[] { 2, 0 }, r.PlaylistTracks(0));
                // Only a, at index 0, has a picture file and gets art id 1; b, without art, gets
                // 0, and art id 1 resolves to the stored path.
                Assert.Equal(1, r.TrackAlbumArtID(0));
                Assert.Equal(0, r.TrackAlbumArtID(1));
                Assert.Equal("art/00/p1.jpeg", r.AlbumArtPath(1));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class FileSynchronizerTests
    {
        [Fact]
        public void VanishedSourceIsLeftOutAndChangedSourceCopiedAgain()
        {
            // A new GUID in the folder name keeps repeated or parallel runs from seeing each
            // other's files.
            string root = Path.Combine(Path.GetTempPath(), "fsync-" + Guid.NewGuid().ToString("N"));
            string a = Path.Combine(root, "a.mp3"), dst = Path.Combine(root, "dev");
            Directory.CreateDirectory(root);
            try
            {
                File.WriteAllText(a, "a1");
                // Pins the source to a fixed old write time, so the rewrite further down makes it
                // newer.
                File.SetLastWriteTime(a, new DateTime(2020, 1, 1));
                var index = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                // The callback throws on any problem, so the test fails if the synchronizer asks
                // about anything, including the missing source.
                FileSyncCallback cb = (p, r, w, e) => { throw new InvalidOperationException(p.ToString()); };
                // Each call builds a new FileSynchronizer but shares index and dst, so the second
                // call sees what the first recorded. SyncDelete runs first and its result feeds
                // SyncCopy, whose result maps each copied file to its device path.
                FunctionDelegate<IDictionary<string, string>, string[]> sync = from =>
                {
                    FileSynchronizer fs = new FileSynchronizer();
                    return fs.SyncCopy(fs.SyncDelete(from, dst, FileSynchronizer.CreateStandardSyncFilePathResolver(dst, from, index),
                        index, new Zalnodor.Music.File.Sync.ProgressStatus(), new FileSynchronizer.StandardSyncManager(), cb));
                };

                // a listed source that no longer exists is skipped, the others are copied
                IDictionary<string, string> copied = sync(new[] { a, Path.Combine(root, "gone.mp3") });
                // The standard resolver built from dst places the copy in subfolder 00 under dst.
                Assert.Equal(Path.Combine(dst, "00", "a.mp3"), Assert.Single(copied).Value);

                // a source newer than its copy is copied over it
                File.WriteAllText(a, "a2");
                sync(new[] { a });
                Assert.Equal("a2", File.ReadAllText(Path.Combine(dst, "00", "a.mp3")));
            }
            finally
            {
                // The recursive delete also removes the dev folder the sync created.
                Directory.Delete(root, true);
            }
        }
    }
}
