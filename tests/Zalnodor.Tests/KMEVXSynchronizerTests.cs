/*
 * Tests KMEVXSynchronizer, which copies a target's playlist songs and album art to a drive folder
 * and writes a device database and a sync index there. The constructor builds the library,
 * registers a USB target on drive E:, found through ZALNODOR_DRIVES, and fills two playlists. Sync
 * runs one pass that records every callback question and error and answers with _answer. Repeated
 * Sync calls in one test share the drive and the index, so each later pass sees what earlier ones
 * left.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.File.Sync;
using Zalnodor.Music.Types;

namespace Zalnodor.Tests
{
    /// <summary>Three library songs (two in "PL", one with album art) synced to the drive folder E:.</summary>
    public class KMEVXSynchronizerTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "kmevx-" + Guid.NewGuid().ToString("N"));
        private readonly string _drive, _lib;
        private readonly IMasterDatabase2 _db;
        private readonly uint _targetId;
        private readonly string[] _songs = new string[3];
        private readonly string _pictId, _ogg;
        /// <summary>
        /// Each callback question is recorded as problem:file name, so tests can check which files
        /// were asked about.
        /// </summary>
        private readonly List<string> _asked = new List<string>();
        private readonly List<Exception> _errors = new List<Exception>();
        /// <summary>
        /// The answer returned to every callback question; it stays Do unless a test changes it.
        /// </summary>
        private FileSyncAnswer _answer = FileSyncAnswer.Do;
        /// <summary>
        /// The synchronizer from the latest Sync, kept so its UnsupportedSongs can be read.
        /// </summary>
        private KMEVXSynchronizer _last;

        public KMEVXSynchronizerTests()
        {
            _drive = Path.Combine(_root, "drives", "E:");
            _lib = Path.Combine(_root, "lib");
            // the management folder is made when the drive is registered
            Directory.CreateDirectory(Path.Combine(_drive, "zalnodor.dap"));
            Directory.CreateDirectory(_lib);
            // Drive names are resolved under this folder, so E: becomes the drives/E: folder that
            // OnDrive builds paths in.
            Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", Path.Combine(_root, "drives"));
            string dbPath = Path.Combine(_root, "zalnodor.db");
            DatabaseUpdater.CreateDatabase(dbPath);
            _db = DatabaseObjectBuilder.CreateMasterDBObject2();
            _db.OpenDatabase(dbPath);

            ManagedPathContext ctx = ManagedPathContext.Create();
            string[] names = { "Alpha", "Beta", "Gamma" };
            for (int i = 0; i < 3; i++)
            {
                string file = Path.Combine(_lib, names[i].ToLower() + ".mp3");
                // The sizes 30000, 30001 and 30002 make the files distinct, and the fixed old
                // write time gives the later time comparison with device copies a known value.
                File.WriteAllBytes(file, new byte[30000 + i]);
                File.SetLastWriteTime(file, new DateTime(2020, 1, 1));
                // as the importer does, a song's ID is the stored form of its path
                SongInfo info = new SongInfo
                {
                    SONG_ID = ctx.GetManagedPath(file).UniqueID, SONG_NAME = names[i], ARTIST_NAME = "Artist", ALBUM_NAME = "Album", GENRE_NAME = "Pop", YEAR = "2020",
                    ALBUM_TRACK = i + 1, FILE_DIR = ctx.GetManagedPath(_lib + Path.DirectorySeparatorChar),
                    FILE_NAME = Path.GetFileName(file), FILE_EXT = "mp3", ENC_TYPE = "mp3", DURATION = 60, FILE_SIZE = 30000 + i,
                };
                if (i == 0)
                {
                    // Only the first song gets a 300×200 picture, and its unique ID names the art
                    // file on the device.
                    using (Bitmap bmp = new Bitmap(300, 200))
                        info.PICT_ID = PictureContents.FromImage(bmp);
                    _pictId = info.PICT_ID.UniqueID;
                }
                _songs[i] = _db.AddSong_NoEvent(0, info, (o, n) => true);
            }
            // a file the model cannot play is reported, not copied
            File.WriteAllBytes(Path.Combine(_lib, "delta.ogg"), new byte[10]);
            // The ogg song is put into Rest below, so the sync meets it and lists it as
            // unsupported.
            _ogg = _db.AddSong_NoEvent(0, new SongInfo { SONG_NAME = "Delta", FILE_DIR = ctx.GetManagedPath(_lib + Path.DirectorySeparatorChar),
                FILE_NAME = "delta.ogg", FILE_EXT = "ogg", ENC_TYPE = "ogg" }, (o, n) => true);

            ITargetDevice dev = StandardTargetDevice.CreateUSBDevice("Stick", ctx.GetManagedPathForRemovableTarget("E:"), 64, null, FileMask.All);
            TargetExtendInfo ext = default(TargetExtendInfo);
            // The model type and the album-art switch are stored as extended info on the device
            // before it is added, so the synchronizer sees them.
            ext.ModelType = "11JJN";
            ext.EnableAlbumArt = true;
            TargetExtendInfo.SetTargetExtendInfo(dev, ext);
            _db.AddDevice(dev);
            _targetId = dev.TargetID;
            _db.AddNewPlaylist(_targetId, "PL", PlaylistContentsKind.Song);
            // PL holds the first two songs, and Rest holds the third plus the ogg, so three songs
            // are copied and two playlists are written.
            _db.AddPlaylistSongs(_targetId, "PL", 0, new[] { _songs[0], _songs[1] }, null);
            _db.AddNewPlaylist(_targetId, "Rest", PlaylistContentsKind.Song);
            _db.AddPlaylistSongs(_targetId, "Rest", 0, new[] { _songs[2], _ogg }, null);
        }

        public void Dispose()
        {
            _db.CloseDatabase();
            Directory.Delete(_root, true);
        }

        private bool Sync()
        {
            // The progress callback always returns true, so a pass is never stopped from there.
            _last = new KMEVXSynchronizer(_db, _db.TargetDevices[_targetId], (now, max) => true,
                (problem, read, write, ex) =>
                {
                    _asked.Add(problem + ":" + Path.GetFileName(write));
                    if (ex != null) _errors.Add(ex);
                    return _answer;
                });
            return _last.SyncToTarget();
        }

        private string OnDrive(params string[] parts) { return Path.Combine(_drive, Path.Combine(parts)); }

        [Fact]
        public void SyncCopiesSongsArtAndWritesTheDatabaseThenKeepsTheDeviceInStep()
        {
            Assert.True(Sync());
            Assert.Equal(new[] { _ogg }, _last.UnsupportedSongs.Keys);
            foreach (string name in new[] { "alpha.mp3", "beta.mp3", "gamma.mp3" })
                Assert.True(File.Exists(OnDrive("00", name)), name);
            Assert.True(File.Exists(OnDrive("zalnodor.dap", "art", "00", _pictId + ".jpeg")));

            DapFileReader dap = new DapFileReader(OnDrive("zalnodor.dap", "music.dap"));
            Assert.Equal(0x4244574Bu, dap.U32(0));
            Assert.Equal(3, dap.TrackCount);
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, new[] { dap.TrackTitle(0), dap.TrackTitle(1), dap.TrackTitle(2) });
            Assert.Equal(2, dap.U16(24));
            // The order of playlists in the file is not relied on: whichever index holds PL must
            // list tracks 0 and 1.
            int pl = dap.Playlist(0) == "PL" ? 0 : 1;
            Assert.Equal(new ushort[] { 0, 1 }, dap.PlaylistTracks(pl));
            Assert.Equal("art/00/" + _pictId + ".jpeg", dap.AlbumArtPath(dap.TrackAlbumArtID(0)));

            // a second run copies nothing: a device copy with the source's time is left as it is
            File.WriteAllBytes(OnDrive("00", "beta.mp3"), new byte[] { 1 });
            // The device copy is cut to one byte but given the source's write time; it is still
            // one byte after the second pass, so the pass compares times, not content.
            File.SetLastWriteTime(OnDrive("00", "beta.mp3"), new DateTime(2020, 1, 1));
            Assert.True(Sync());
            Assert.Equal(1, new FileInfo(OnDrive("00", "beta.mp3")).Length);

            // a song taken off the target is deleted from the device
            _db.ReplacePlaylistSong(_targetId, "Rest", new string[0]);
            Assert.True(Sync());
            Assert.False(File.Exists(OnDrive("00", "gamma.mp3")));
            Assert.Equal(2, new DapFileReader(OnDrive("zalnodor.dap", "music.dap")).TrackCount);
            // None of the passes so far asked the callback anything.
            Assert.Empty(_asked);

            // with the index lost, a changed file on the device is put to the overwrite callback
            File.Delete(OnDrive("zalnodor.dap", "music.sync"));
            File.WriteAllBytes(OnDrive("00", "alpha.mp3"), new byte[] { 2 });
            Assert.True(Sync());
            Assert.Contains("Overwrite:alpha.mp3", _asked);
            Assert.Equal(30000, new FileInfo(OnDrive("00", "alpha.mp3")).Length);
        }

        [Fact]
        public void IndexSavedWithoutABaseFolderKeepsAbsolutePaths()
        {
            string song = Path.Combine(_root, "00", "alpha.mp3");
            string index = Path.Combine(_root, "music.sync");
            // With an empty base folder, the key is saved as the full path and read back
            // unchanged.
            FileSynchronizer.SaveSyncXML(index, "", new Dictionary<string, string> { { song, "alpha.mp3" } }, f => 0);
            Assert.Equal(new[] { song }, FileSynchronizer.LoadSyncXML(index, "").Keys);
        }

        [Fact]
        public void FullTargetStopsTheSync()
        {
            // A 48 KB tmpfs mounted over the drive folder leaves too little room for the three
            // songs of about 30 KB each; running mount needs root rights.
            Process mount = Process.Start("mount", "-t tmpfs -o size=48k tmpfs \"" + _drive + "\"");
            mount.WaitForExit();
            Assert.Equal(0, mount.ExitCode);
            try
            {
                // The mount hides the earlier folder contents, so the management folder is made
                // again.
                Directory.CreateDirectory(Path.Combine(_drive, "zalnodor.dap"));
                // Stop answers the first copy error, so SyncToTarget returns false.
                _answer = FileSyncAnswer.Stop;
                Assert.False(Sync());
                Assert.Contains(_asked, a => a.StartsWith("CopyError:"));
                Assert.IsAssignableFrom<IOException>(Assert.Single(_errors));
                // the index lists only files that are on the device
                foreach (string copied in FileSynchronizer.LoadSyncXML(OnDrive("zalnodor.dap", "music.sync"), _drive).Keys)
                    Assert.True(File.Exists(copied), copied);

                // an index that fits only once a copied file is dropped is written, and the drop is told
                string filler = OnDrive("00", "filler.mp3");
                Directory.CreateDirectory(OnDrive("00"));
                // The 1 MB write fails on the full disk, and the IOException is ignored because
                // whatever part was written is what fills the disk.
                try { File.WriteAllBytes(filler, new byte[1 << 20]); } catch (IOException) { }
                var index = new Dictionary<string, string> { { filler, "filler.mp3" } };
                // The size callback tells SaveSyncXML how much each listed file frees. The save
                // must delete the filler to make room, write the index, and still throw
                // DiskFullException to report the drop.
                Assert.Throws<DiskFullException>(() => FileSynchronizer.SaveSyncXML(OnDrive("zalnodor.dap", "full.sync"), _drive, index, f => new FileInfo(f).Length));
                Assert.False(File.Exists(filler));
                Assert.True(File.Exists(OnDrive("zalnodor.dap", "full.sync")));
            }
            finally
            {
                // Unmounting makes the drive folder reachable again for Dispose to delete.
                Process.Start("umount", "\"" + _drive + "\"").WaitForExit();
            }
        }
    }
}
