using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.File.Sync;
using Zalnodor.Music.Types;

namespace Zalnodor.Tests
{
    public class DapWriterTests
    {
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
                Assert.Equal(new ushort[] { 2, 0 }, r.PlaylistTracks(0));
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
        /// <summary>One sync run of <paramref name="sources"/> into base, as KMEVXSynchronizer drives it.</summary>
        private static IDictionary<string, string> Sync(string sysDir, string baseDir, IEnumerable<string> sources, FileSyncCallback callback, ref int copies)
        {
            string syncFile = Path.Combine(sysDir, "music.sync");
            IDictionary<string, string> index = FileSynchronizer.LoadSyncXML(syncFile, baseDir);
            IEnumerable<string> from = FileSynchronizer.SortPath(sources);
            FileSynchronizer.StandardSyncManager sm = new FileSynchronizer.StandardSyncManager();
            int n = 0;
            var orgCopy = sm.CopyImpl;
            sm.CopyImpl = (src, dst) => { n++; orgCopy(src, dst); };
            FileSynchronizer fs = new FileSynchronizer();
            FileSynchronizer.ISyncCopyTicket ticket = fs.SyncDelete(from, baseDir,
                FileSynchronizer.CreateStandardSyncFilePathResolver(baseDir, from, index), index, new Zalnodor.Music.File.Sync.ProgressStatus(), sm, callback);
            IDictionary<string, string> copied = fs.SyncCopy(ticket);
            FileSynchronizer.SaveSyncXML(syncFile, baseDir, index, f => new FileInfo(f).Length);
            copies = n;
            return copied;
        }

        [Fact]
        public void MirrorsSourcesIntoNumberedFoldersAndKeepsTheIndex()
        {
            string root = Path.Combine(Path.GetTempPath(), "fsync-" + Guid.NewGuid().ToString("N"));
            string src = Path.Combine(root, "lib"), sys = Path.Combine(root, "dev", "sys"), dst = Path.Combine(root, "dev", "MUSIC");
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(sys);
            try
            {
                var files = new List<string>();
                foreach (string name in new[] { "a.mp3", "b.mp3", "c.mp3" })
                {
                    files.Add(Path.Combine(src, name));
                    File.WriteAllText(files[files.Count - 1], name);
                    File.SetLastWriteTime(files[files.Count - 1], new DateTime(2020, 1, 1));
                }
                var problems = new List<FileSyncProblem>();
                FileSyncCallback cb = (p, r, w, e) => { problems.Add(p); return FileSyncAnswer.Skip; };
                int copies = 0;

                // a source that vanished before the copy is left out instead of failing the run
                var withGhost = new List<string>(files) { Path.Combine(src, "gone.mp3") };
                IDictionary<string, string> copied = Sync(sys, dst, withGhost, cb, ref copies);
                Assert.Equal(3, copies);
                Assert.Equal(Path.Combine(dst, "00", "b.mp3"), copied[files[1]]);
                Assert.Equal("b.mp3", File.ReadAllText(Path.Combine(dst, "00", "b.mp3")));

                // unchanged files are not copied again
                Sync(sys, dst, files, cb, ref copies);
                Assert.Equal(0, copies);

                // a dropped source is deleted from the device, a changed one copied again
                File.WriteAllText(files[0], "a2");
                File.SetLastWriteTime(files[0], DateTime.Now.AddMinutes(1));
                copied = Sync(sys, dst, new[] { files[0], files[1] }, cb, ref copies);
                Assert.Equal(1, copies);
                Assert.False(File.Exists(Path.Combine(dst, "00", "c.mp3")));
                Assert.Equal("a2", File.ReadAllText(Path.Combine(dst, "00", "a.mp3")));
                Assert.Equal(2, FileSynchronizer.LoadSyncXML(Path.Combine(sys, "music.sync"), dst).Count);
                Assert.Empty(problems);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
