/*
 * Runs the fingerprint and album lookups against a local lookup server that serves a catalogue
 * written by the test, using a fresh database in a temporary directory for each test instance. The
 * analyzers are set up, subscribed and started on the UiContext thread, and the test thread blocks
 * on a TaskCompletionSource that their NotifyCompletedEvent sets. Background results reach the
 * database through an update delegate: it suspends the analyzer, writes the rows on a one-worker
 * task manager and resumes the analyzer once that task completes. FindSong resolves songs to disk
 * through the files map, so every song must be added with AddSong.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LassoLocal;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Xunit;

namespace Zalnodor.Tests
{
    /// <summary>
    /// The lookups against the local lookup server, their events on one thread as on the UI thread; the
    /// background results written to the library as MainFrameForm.updateLookupData writes them.
    /// </summary>
    public class LassoLookupTests : IDisposable
    {
        /// <summary>
        /// Post only queues the callback for a single background thread, so posted callbacks run
        /// one at a time, in order, as they would on a UI thread.
        /// </summary>
        sealed class UiContext : SynchronizationContext
        {
            readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
            public UiContext()
            {
                // The thread installs this context as its current one before draining the queue,
                // so anything it runs that posts to SynchronizationContext.Current lands back on
                // this same queue.
                new Thread(() => { SetSynchronizationContext(this); foreach (var a in queue.GetConsumingEnumerable()) a(); }) { IsBackground = true }.Start();
            }
            public override void Post(SendOrPostCallback d, object state) { queue.Add(() => d(state)); }
            /// <summary>
            /// Blocks the caller until the action has run on the queue thread, which makes setup
            /// done through it finish before the caller goes on.
            /// </summary>
            public void Run(Action a) { var done = new ManualResetEventSlim(); queue.Add(() => { a(); done.Set(); }); done.Wait(); }
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own directory,
        /// database and files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "zalnodor_lasso_" + Guid.NewGuid().ToString("N"));
        readonly IMasterDatabase2 db;
        readonly UiContext ui = new UiContext();
        /// <summary>
        /// Maps a song ID to its file on disk; FindSong throws for an ID added any other way.
        /// </summary>
        readonly Dictionary<string, string> files = new Dictionary<string, string>();

        public LassoLookupTests()
        {
            Directory.CreateDirectory(dir);
            DatabaseUpdater.CreateDatabase(Path.Combine(dir, "z.db"));
            db = DatabaseObjectBuilder.CreateMasterDBObject2();
            db.OpenDatabase(Path.Combine(dir, "z.db"));
        }

        public void Dispose()
        {
            // The database is closed before the directory is deleted, so the delete does not meet
            // the database file while it is still open.
            db.CloseDatabase();
            Directory.Delete(dir, true);
        }

        string AddSong(string content, string name, string album, int track)
        {
            // The catalogue keys track T1 on the SHA-1 of the text "known audio", so only a song
            // written with exactly that content is matched.
            File.WriteAllText(Path.Combine(dir, name + ".mp3"), content);
            var info = new SongInfo { SONG_NAME = name, ARTIST_NAME = "a", ALBUM_NAME = album, ALBUM_TRACK = track, YEAR = "1998",
                FILE_DIR = new ManagedFilePath("0000ABCD\\music\\"), FILE_NAME = name + ".mp3", FILE_EXT = "mp3", ENC_TYPE = "mp3", SAMPLE_BIT = 16 };
            string id = db.AddSong_NoEvent(0, info, (o, n) => true);
            // Seeds a 1004/1 attribute row of zeros and empty strings for the song; later tests
            // overwrite it or read its status columns.
            db.SetSongAtt(id, 1004, 1, new int[5], new[] { "", "", "", "", "" });
            files[id] = Path.Combine(dir, name + ".mp3");
            return id;
        }

        /// <summary>
        /// Returns the background analyzer's completion result, and fails the test if none arrives
        /// within 30 seconds.
        /// </summary>
        BackgroundFingerPrintAnalyzer.AnalysisResut Run(string server)
        {
            var bfpa = new BackgroundFingerPrintAnalyzer();
            var result = new TaskCompletionSource<BackgroundFingerPrintAnalyzer.AnalysisResut>();
            // MainFrameForm.updateLookupData: suspend, write the rows in a background task, resume.
            BackgroundFingerPrintAnalyzer.TableUpdateDelegate update = list =>
            {
                // The analyzer is suspended before the write is queued and resumed only when the
                // writer reports Complete, so it does not go on while rows are still being
                // written.
                bfpa.Suspend();
                // The writer works on its own copy, independent of whatever the analyzer does with
                // list after the delegate returns.
                var copy = new List<BackgroundFingerPrintAnalyzer.TableUpdateData>(list);
                var writer = new DelegateBackgroundTaskManagerImpl(1);
                writer.TaskStateChangeEvent += args => { if (args.TaskState == TaskState.Complete) bfpa.Resume(); };
                writer.AddRequest((id, p) =>
                {
                    foreach (var d in copy)
                    {
                        // SongAttTable rows are keyed by song ID; every other row goes to the info
                        // table with the same fields in a different argument order.
                        if (d.TableType == BackgroundFingerPrintAnalyzer.TableUpdateData.TableTypeEnum.SongAttTable)
                            db.SetSongAtt(d.Key, d.AttID, d.SubID, d.IntValues, d.StrValues);
                        else
                            db.SetInfoTableValue(d.AttID, d.SubID, d.Key, d.IntValues, d.StrValues);
                    }
                }, null);
            };
            // Subscribing, setting up and starting all happen on the queue thread, so the analyzer
            // starts there as it would on the UI thread.
            ui.Run(() =>
            {
                // TrySetResult keeps a second completion from throwing.
                bfpa.NotifyCompletedEvent += r => result.TrySetResult(r);
                bfpa.SetupForFingerPrint(server, "SAK", db.GetSongAttTable(), FindSong, db.GetInfoTable(),
                    _MasterDatabaseAccessor2.GetTable(db, "T_SONG_MASTER"), update);
                bfpa.Start(CultureInfo.GetCultureInfo("en"));
            });
            Assert.True(result.Task.Wait(30000));
            return result.Task.Result;
        }

        string Catalogue()
        {
            string cat = Path.Combine(dir, "catalogue.xml");
            File.WriteAllText(cat, "<catalogue><fingerprint code='" + Sha1("known audio") + "' trackID='T1'/>"
                + "<album><albumID>R1</albumID><title>A</title><artistID>P1</artistID><discs><disc><tracks>"
                + "<track><trackID>T1</trackID><title>One</title><language>en</language><genreCode>G1</genreCode>"
                + "<performers><shortPerformer><ID>P2</ID></shortPerformer></performers></track></tracks></disc></discs></album>"
                + "<performer><performerID>P1</performerID><performerName>Band</performerName></performer>"
                + "</catalogue>");
            return cat;
        }

        DataRow Song(string id)
        {
            // The ID is quoted into the filter, and taking [0] throws when no song has that ID.
            return _MasterDatabaseAccessor2.GetTable(db, "T_SONG_MASTER").Select("SONG_ID='" + id + "'")[0];
        }

        [Fact]
        public void KnownSongGetsItsRowsUnknownGetsNoData()
        {
            // One song per album, so no two task managers finish at once (a result still being posted
            // is not seen as pending); the track's performer is already in the library.
            string known = AddSong("known audio", "One", "A", 1);
            string unknown = AddSong("other audio", "Else", "B", 1);
            // Pre-stores performer P2, so no artist lookup is needed for the known track; InfoRows
            // leaves out the P2 key.
            db.SetInfoTableValue(1004, 2, "P2", new[] { 2, 0, 0, 0, 0 }, new[] { "<dmrResponse/>", "Singer", "", "", "" });
            using (var server = new LassoLocalServer(Catalogue(), 0))
            {
                Assert.Equal(BackgroundFingerPrintAnalyzer.AnalysisResut.OK, Run(server.Url));
            }
            var k = Song(known);
            // The artist ID is the track's performer P2, not the album's artist P1.
            Assert.Equal(new object[] { 2, 2, 2, "T1", "R1", "P2" },
                new[] { k["_AMG_TRK_STS"], k["_AMG_ALB_STS"], k["_AMG_ART_STS"], k["_AMG_TRK_ID"], k["_AMG_ALB_ID"], k["_AMG_ART_ID"] });
            var u = Song(unknown);
            // A song the catalogue does not know gets status 3 for track, album and artist.
            Assert.Equal(new object[] { 3, 3, 3 }, new[] { u["_AMG_TRK_STS"], u["_AMG_ALB_STS"], u["_AMG_ART_STS"] });
            // Rows sort by sub ID, giving album (1), performer (2) and track (3), each with its
            // looked-up name.
            Assert.Equal(new[] { "1:R1:A", "2:P1:Band", "3:T1:One" }, InfoRows());
        }

        [Fact]
        public void ServerDownIsNetworkUnavailable()
        {
            AddSong("known audio", "One", "A", 1);
            // A loopback address where the test expects no server to answer, so the connection
            // fails instead of being answered.
            Assert.Equal(BackgroundFingerPrintAnalyzer.AnalysisResut.UnavailableNetwork, Run("http://127.0.0.1:9"));
        }

        [Fact]
        public void ForegroundLooksUpTheSelectedSongAgain()
        {
            string id = AddSong("known audio", "One", "A", 1);
            // The statuses start at 3, as for an earlier failed lookup, so the final status of 2
            // proves the foreground lookup rewrote them.
            db.SetSongAtt(id, 1004, 1, new[] { 3, 3, 3, 0, 0 }, new[] { "", "", "", "", "" });
            db.SetInfoTableValue(1004, 2, "P2", new[] { 2, 0, 0, 0, 0 }, new[] { "<dmrResponse/>", "Singer", "", "", "" });
            var result = new TaskCompletionSource<BackgroundFingerPrintAnalyzer.AnalysisResut>();
            var found = new List<string>();
            using (var server = new LassoLocalServer(Catalogue(), 0))
            {
                ui.Run(() =>
                {
                    var ffa = new ForegroundFingerprintAnalyzer(db, new[] { id }, FindSong, server.Url, "SAK");
                    // Each lookup event is recorded as "sub:id"; the expected order is the
                    // performer P2 first, then the album R1.
                    ffa.NotifyLookupedEvent += (sub, song, amgId) => found.Add(sub + ":" + amgId);
                    ffa.NotifyCompletedEvent += r => result.TrySetResult(r);
                    ffa.Start(CultureInfo.GetCultureInfo("en"));
                });
                Assert.True(result.Task.Wait(30000));
            }
            Assert.Equal(BackgroundFingerPrintAnalyzer.AnalysisResut.OK, result.Task.Result);
            Assert.Equal(new[] { "2:P2", "1:R1" }, found);
            Assert.Equal(2, Song(id)["_AMG_TRK_STS"]);
        }

        [Fact]
        public void AlbumLookupWritesAlbumTrackAndArtistRows()
        {
            var result = new TaskCompletionSource<AlbumTrackLookupManager.AnalysisResut>();
            using (var server = new LassoLocalServer(Catalogue(), 0))
            {
                ui.Run(() =>
                {
                    var lasso = new AlbumTrackLookupManager();
                    lasso.SetupForAlbumLookup(server.Url, "SAK", db.GetInfoTable(), db.SetInfoTableValue);
                    lasso.NotifyCompletedEvent += r => result.TrySetResult(r);
                    // Only album R1 is looked up; its row writes go through db.SetInfoTableValue,
                    // which was passed in at setup.
                    lasso.StartAlbumsLookup(CultureInfo.GetCultureInfo("en"), new[] { "R1" }, new Dictionary<string, int> { { "R1", 1 } });
                });
                Assert.True(result.Task.Wait(30000));
            }
            Assert.Equal(AlbumTrackLookupManager.AnalysisResut.OK, result.Task.Result);
            // P2 is not in the catalogue: no row for it.
            Assert.Equal(new[] { "1:R1:A", "2:P1:Band", "3:T1:One" }, InfoRows());
        }

        string[] InfoRows()
        {
            // Keeps 1004 info rows whose first int is 2 and leaves out the seeded P2 row, sorted
            // by sub ID and then key.
            var rows = db.GetInfoTable().Select("ATT_ID=1004 and INT_VALUE1=2 and KEY<>'P2'", "ATT_SUB_ID, KEY");
            // For example, the performer row becomes "2:P1:Band".
            return Array.ConvertAll(rows, r => r["ATT_SUB_ID"] + ":" + r["KEY"] + ":" + r["STR_VALUE2"]);
        }

        /// <summary>
        /// Always returns true; an ID missing from files throws KeyNotFoundException.
        /// </summary>
        bool FindSong(string songID, out ISongInfo info, out ISongFile file)
        {
            info = db.FindSongByID(0, songID);
            file = new SongFileOf(files[songID]);
            return true;
        }

        /// <summary>
        /// Gives the analyzers only a file path; reading or writing tags throws, so any use of them
        /// fails the test.
        /// </summary>
        class SongFileOf : ISongFile
        {
            public SongFileOf(string path) { filePath = path; }
            public string filePath { get; private set; }
            public ISongInfo readSongInfo() { throw new NotSupportedException(); }
            public void writeSongInfo(ISongInfo info) { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Returns the 40-character lowercase hex SHA-1 of the string's UTF-8 bytes, with the
        /// dashes that BitConverter inserts removed.
        /// </summary>
        static string Sha1(string s)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLowerInvariant();
        }
    }
}
