using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LassoLocal;
using Xunit;
using Zalnodor.Music.Database;
using static Zalnodor.Tests.MainFrameFormTests;
using Timer = System.Windows.Forms.Timer;

namespace Zalnodor.Tests
{
    /// <summary>
    /// The lookups of the window against the local lookup server write what the catalogue knows into the
    /// song's tags, as the replace settings say (default: replace all).
    /// </summary>
    [Collection("WinForms")]
    public class LookupApplyTests
    {
        static string Sha1(string path)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(path))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// The local lookup server, for the program while it lives, with a catalogue that knows the file as track T1:
        /// "Found Title" by "Found Band" on "Found Album".
        /// </summary>
        sealed class Server : IDisposable
        {
            readonly LassoLocalServer server;

            public Server(string home, string knownFile)
            {
                string cat = Path.Combine(home, "catalogue.xml");
                File.WriteAllText(cat, "<catalogue><fingerprint code='" + Sha1(knownFile) + "' trackID='T1'/>"
                    + "<album><albumID>R1</albumID><title>Found Album</title><artistID>P1</artistID><discs><disc><tracks>"
                    + "<track><trackID>T1</trackID><title>Found Title</title><language>en</language><genreCode>G1</genreCode>"
                    + "<performers><shortPerformer><ID>P1</ID></shortPerformer></performers></track></tracks></disc></discs></album>"
                    + "<performer><performerID>P1</performerID><performerName>Found Band</performerName></performer></catalogue>");
                server = new LassoLocalServer(cat, 0);
                Environment.SetEnvironmentVariable("ZALNODOR_LASSO_SERVER", server.Url);
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("ZALNODOR_LASSO_SERVER", null);
                server.Dispose();
            }
        }

        static object[] Tags(MainFrameForm form, string fileName)
        {
            DataRow row = Field<IMasterDatabase2>(form, "_dbMaster").GetTable("T_SONG_MASTER").Select("FILE_NAME='" + fileName + "'")[0];
            return new[] { row["SONG_NAME"], row["ARTIST_NAME"], row["ALBUM_NAME"] };
        }

        /// <summary>The song's tags as another player left them: track number and title pick the album's track.</summary>
        static string Tagged(string path, string title, uint track)
        {
            using (var f = TagLib.File.Create(path))
            {
                f.Tag.Title = title; f.Tag.Performers = new[] { "Old Artist" }; f.Tag.Album = "Old Album"; f.Tag.Track = track;
                f.Save();
            }
            return path;
        }

        /// <summary>
        /// The performer is in the library from an earlier lookup, so no artist lookup runs beside the album lookup
        /// (an artist answer handled while the album answer is still on its way lets the matching run without it).
        /// </summary>
        static void PerformerKnown(MainFrameForm form)
        {
            Field<IMasterDatabase2>(form, "_dbMaster").SetInfoTableValue(1004, 2, "P1", new[] { 2, 0, 0, 0, 0 }, new[] {
                "<dmrResponse><performer><performerID>P1</performerID><performerName>Found Band</performerName></performer></dmrResponse>", "Found Band", "", "", "" });
        }

        static void ImportFiles(MainFrameForm form, params string[] paths)
        {
            foreach (string path in paths) { Assert.Equal(1, (int)Call(form, "FileImportExecute", path, false)); }
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == paths.Length));
        }

        [Fact]
        public Task LookupSongWritesTheFoundTagsAndLeavesAnUnknownSong() => WithWindow((form, home) =>
        {
            string known = Tagged(Wav(home, "known"), "Old Title", 1);
            ImportFiles(form, known, Tagged(Wav(home, "unknown"), "Other Title", 2));
            PerformerKnown(form);
            using (new Server(home, known))
            {
                foreach (DataGridViewRow row in Grid(form).Rows) { row.Selected = true; }
                Click(form, "fileListContext_LookupSong_Click");
            }
            Assert.Equal(new object[] { "Found Title", "Found Band", "Found Album" }, Tags(form, "known.wav"));
            Assert.Equal(new object[] { "Other Title", "Old Artist", "Old Album" }, Tags(form, "unknown.wav"));
            Assert.Contains(Grid(form).Rows.Cast<DataGridViewRow>(), r => "Found Title".Equals(r.Cells["SONG_NAME"].Value));
        }, answer: f =>
        {
            if (!(f is LookupSongsForm)) { f.DialogResult = DialogResult.No; return; }
            // closed once the lookup has finished, after checking what it reports for each song
            var grid = Field<DataGridView>(f, "songGrid");
            var timer = new Timer { Interval = 100 };
            DateTime end = DateTime.Now.AddSeconds(30);
            timer.Tick += (s, e) =>
            {
                if (Field<Label>(f, "statusLabel").Text == "" && DateTime.Now < end) { return; }
                timer.Stop();
                var results = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["SONG_NAME"].Value + ":" + r.Cells["STATUS"].Value);
                Assert.Equal(new[] { "Old Title:Found", "Other Title:No data" }, results.OrderBy(r => r));
                f.Close();
            };
            timer.Start();
        });

        [Fact]
        public Task BackgroundLookupLooksUpAnMp3()
        {
            // the window hands the server to its background lookup as it opens
            Server server = null;
            return WithWindow((form, home) =>
            {
                using (server)
                {
                    ImportFiles(form, Path.Combine(home, "song.mp3"));
                    PerformerKnown(form);
                    Click(form, "buttonLassoBackAnalysis_Click");
                    Assert.True(Ui.PumpUntil(() => "Found Title".Equals(Tags(form, "song.mp3")[0]), 30000));
                }
                Assert.Equal(new object[] { "Found Title", "Found Band", "Found Album" }, Tags(form, "song.mp3"));
            }, home =>
            {
                // silent MPEG-1 Layer III frames: TagLib gives no sample size for them
                string mp3 = Path.Combine(home, "song.mp3");
                byte[] frame = new byte[417];
                frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90;
                Directory.CreateDirectory(home);
                using (var stream = File.Create(mp3)) { for (int i = 0; i < 20; i++) { stream.Write(frame, 0, frame.Length); } }
                server = new Server(home, Tagged(mp3, "Old Title", 1));
            });
        }
    }
}
