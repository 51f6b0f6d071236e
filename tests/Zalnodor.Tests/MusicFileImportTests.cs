/*
 * Runs the folder import of MusicFileImportForm against a newly created library database. The
 * temporary folder holds a tagged WAV, a tagged FLAC in a subfolder and a text file. Import starts
 * the form's private background worker directly through reflection and pumps its completion
 * through a private SynchronizationContext. A timer answers any overwrite confirmation. The tests
 * then read T_SONG_MASTER to check tags, format data, repeated imports and playlist insertion.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
    public class MusicFileImportTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "zalnodor_import_" + Guid.NewGuid().ToString("N"));
        private readonly string _dbPath;
        private readonly IMasterDatabase2 _db;

        public MusicFileImportTests()
        {
            // The sub folder holds b.flac, so a count of two imports shows the folder is searched
            // below its top level.
            Directory.CreateDirectory(Path.Combine(_dir, "sub"));
            _dbPath = Path.Combine(_dir, "library.db");
            // The database file is created first and then opened; Dispose closes it before
            // deleting the folder.
            DatabaseUpdater.CreateDatabase(_dbPath);
            _db = DatabaseObjectBuilder.CreateMasterDBObject2();
            _db.OpenDatabase(_dbPath);

            // 8 kHz mono 16 bit, 2 s
            using (var w = new BinaryWriter(File.Create(Path.Combine(_dir, "a.wav"))))
            {
                // The RIFF size is the 36 header bytes after it plus the 32000 data bytes, which
                // are 8000 samples/s × 2 bytes × 2 s.
                w.Write("RIFF".ToCharArray()); w.Write(36 + 32000); w.Write("WAVEfmt ".ToCharArray());
                // Format chunk: 16 bytes, PCM, 1 channel, 8000 Hz, 16000 bytes/s (8000 × 2),
                // 2-byte frames, 16 bits.
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(32000); w.Write(new byte[32000]);
            }
            // STREAMINFO only: 44.1 kHz stereo 16 bit, 132300 samples = 3 s
            using (var w = new BinaryWriter(File.Create(Path.Combine(_dir, "sub", "b.flac"))))
            {
                w.Write("fLaC".ToCharArray()); w.Write(new byte[] { 0x80, 0, 0, 34, 0x10, 0, 0x10, 0, 0, 0, 0, 0, 0, 0 });
                // Packs the STREAMINFO fields: sample rate in the top 20 bits, channels minus one
                // (1 for stereo), bits per sample minus one (15 for 16), then 132300 total
                // samples. At 44100 Hz that is the 3 s duration checked later.
                ulong v = (44100UL << 44) | (1UL << 41) | (15UL << 36) | 132300UL;
                // The packed value is written most significant byte first, as FLAC stores it.
                for (int i = 7; i >= 0; i--) w.Write((byte)(v >> (i * 8)));
                w.Write(new byte[16]);
            }
            Tag("a.wav", "Wave Song", "Artist W", "Album W", 2, 2001);
            Tag(Path.Combine("sub", "b.flac"), "Flac Song", "Artist F", "Album F", 7, 2009);
            // A file that is not a song; the import count of two shows it is skipped.
            File.WriteAllText(Path.Combine(_dir, "notes.txt"), "not a song");
        }

        public void Dispose()
        {
            _db.CloseDatabase();
            Directory.Delete(_dir, true);
        }

        private void Tag(string name, string title, string artist, string album, uint track, uint year)
        {
            using (var f = TagLib.File.Create(Path.Combine(_dir, name)))
            {
                f.Tag.Title = title; f.Tag.Performers = new[] { artist }; f.Tag.Album = album;
                f.Tag.Genres = new[] { "Rock" }; f.Tag.Track = track; f.Tag.Year = year; f.Tag.Composers = new[] { "Comp" };
                f.Save();
            }
        }

        /// <summary>
        /// The form's own entry: FilePaths, then its worker (Load, which asks about analysis, is not run).
        /// Returns the imported count; overwrite questions get <paramref name="answer"/>.
        /// </summary>
        private int Import(DialogResult answer, out int asked, string playlist = null)
        {
            int questions = 0;
            using (var form = new MusicFileImportForm(_db, false, 0, playlist, false, "", "", "", ""))
            using (var timer = new System.Windows.Forms.Timer { Interval = 20 })
            {
                form.FilePaths = new[] { _dir };
                // Reading Handle creates the form's window handle without showing the form.
                IntPtr handle = form.Handle;
                // Every 20 ms the tick answers at most one visible overwrite confirmation with the
                // chosen result and counts it, so asked tells how many questions were raised.
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f is ConfirmImportFileOverwriteForm && f.Visible)
                        {
                            questions++;
                            f.DialogResult = answer;
                            break;
                        }
                    }
                };
                timer.Start();
                // The worker is private, so it is taken by reflection and started here with the
                // same FilePaths.
                var worker = (STABackgroundWorker)typeof(MusicFileImportForm).GetField("_staBackgroundWorker", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                bool done = false;
                worker.RunWorkerCompleted += delegate { done = true; };
                // Mono's WindowsFormsSynchronizationContext posts to the thread that first made one, which need not
                // be this one: the worker's events come to this loop through a context of its own
                var old = SynchronizationContext.Current;
                var context = new QueueContext();
                SynchronizationContext.SetSynchronizationContext(context);
                try
                {
                    worker.RunWorkerAsync(form.FilePaths);
                    // Each pump runs the callbacks the worker posted to the queue context, until
                    // completion sets done or 10 s pass.
                    Assert.True(Ui.PumpUntil(() => { context.Run(); return done; }, 10000));
                }
                finally
                {
                    // Restored even when the wait fails, so later code on this thread gets its own
                    // context back.
                    SynchronizationContext.SetSynchronizationContext(old);
                }
                form.Close();
                asked = questions;
                return form.ImportedFileNumber;
            }
        }

        private class QueueContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();

            /// <summary>
            /// Posts are only queued; they run on whatever thread calls Run.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { _queue.Enqueue(() => d(state)); }

            public void Run()
            {
                Action a;
                while (_queue.TryDequeue(out a)) a();
            }
        }

        private DataRow Row(string title)
        {
            // Takes the first row with the given song name; indexing an empty result throws, so a
            // missing song fails the test.
            return _db.GetTable("T_SONG_MASTER").Select("SONG_NAME = '" + title + "'")[0];
        }

        [Fact]
        public Task FolderImportReadsTagsAndFormatAndSkipsUnsupportedFiles() => Ui.Run(() =>
        {
            int asked;
            Assert.Equal(2, Import(DialogResult.Yes, out asked));
            Assert.Equal(2, _db.GetTable("T_SONG_MASTER").Rows.Count);

            DataRow wav = Row("Wave Song");
            // DURATION 2 and SAMPLE_RATE 8000 follow from the 32000 data bytes at 16000 bytes/s;
            // YEAR is read back as a string.
            Assert.Equal(new object[] { "Artist W", "Album W", "Rock", 2, "2001", "Comp", 2, 8000, 1, "wav" },
                new[] { wav["ARTIST_NAME"], wav["ALBUM_NAME"], wav["GENRE_NAME"], wav["ALBUM_TRACK"], wav["YEAR"], wav["COMPOSER_NAME"], wav["DURATION"], wav["SAMPLE_RATE"], wav["SAMPLE_CH"], wav["ENC_TYPE"] });
            DataRow flac = Row("Flac Song");
            // 132300 samples / 44100 Hz gives DURATION 3.
            Assert.Equal(new object[] { "Artist F", "Album F", "Rock", 7, "2009", "Comp", 3, 44100, 2, 16, "flac" },
                new[] { flac["ARTIST_NAME"], flac["ALBUM_NAME"], flac["GENRE_NAME"], flac["ALBUM_TRACK"], flac["YEAR"], flac["COMPOSER_NAME"], flac["DURATION"], flac["SAMPLE_RATE"], flac["SAMPLE_CH"], flac["SAMPLE_BIT"], flac["ENC_TYPE"] });

            // the song ID is the file's stored path, so importing again adds no second row
            Import(DialogResult.Yes, out asked);
            Assert.Equal(2, _db.GetTable("T_SONG_MASTER").Rows.Count);
        });

        [Fact]
        public Task ImportIntoAPlaylistAddsTheSongsToItAtTheEnd() => Ui.Run(() =>
        {
            _db.AddNewPlaylist(0, "List", PlaylistContentsKind.Song);
            int asked;
            Assert.Equal(2, Import(DialogResult.Yes, out asked, "List"));
            // The playlist name and target 0 match the ones given to the form.
            Assert.Equal(2, _db.ReadPlaylistSong(0, "List").Count);
        });

        [Fact]
        public Task UnchangedFilesAreSkippedAndAChangedFileIsAskedAbout() => Ui.Run(() =>
        {
            int asked;
            Import(DialogResult.Yes, out asked);
            // A second import of unchanged files imports nothing and asks nothing.
            Assert.Equal(0, Import(DialogResult.Yes, out asked));
            Assert.Equal(0, asked);

            // No keeps the row, Yes updates it in place
            DataRow wav = Row("Wave Song");
            Tag("a.wav", "Wave Song 2", "Artist W", "Album W", 2, 2001);
            // The write time is pushed an hour ahead so the retagged file counts as changed.
            File.SetLastWriteTimeUtc(Path.Combine(_dir, "a.wav"), DateTime.UtcNow.AddHours(1));
            Assert.Equal(0, Import(DialogResult.No, out asked));
            Assert.Equal(1, asked);
            // No left the old row, so the file is still changed and is asked about again; Yes then
            // imports it under the same SONG_ID.
            Assert.Equal(1, Import(DialogResult.Yes, out asked));
            Assert.Equal(1, asked);
            Assert.Equal(wav["SONG_ID"], Row("Wave Song 2")["SONG_ID"]);
        });
    }
}
