/*
 * Exercises music analysis in three ways: the grouping of fine categories into four, a direct
 * decode of a generated silent MP3, and the background and pinpoint analysis workers running over
 * a fresh temporary library. BackgroundAnalyzeTests builds a database file and a hidden owner form
 * for each test. It registers generated WAV songs as not yet analysed, then starts the workers. It
 * pumps the form's message loop until the logged notifications show the run has finished. The
 * assertions then read the song rows directly to check the category, climax and status columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;

namespace Zalnodor.Tests
{
    public class SoundNavigatorTests
    {
        [Fact]
        public void GroupsThirteenCategoriesIntoFour()
        {
            var groups = new SoundNavigator.CategoryID4[15];
            for (int i = 0; i <= 14; i++)
            {
                groups[i] = SoundNavigator.Conv13To4((SoundNavigator.CategoryID)i);
            }
            // Raw values 0 through 14 are cast to CategoryID, whether or not a member is named for
            // them; 0 and 14 both land in group 5, while 1–13 fall into groups 1–4 in runs of
            // four, three, three and three.
            Assert.Equal(new[] { 5, 1, 1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 4, 4, 5 }, Array.ConvertAll(groups, g => (int)g));
        }
    }

    public class SoundAnalyzerTests
    {
        [Fact]
        public void DecodesMp3()
        {
            // 無音の MP3 (MPEG-1 Layer III 128kbps 44.1kHz ステレオ、417 バイトのフレーム 200 個 = 約 5 秒)
            string path = Path.Combine(Path.GetTempPath(), "zalnodor_ana_" + Guid.NewGuid().ToString("N") + ".mp3");
            // Only the first three bytes carry the frame header; the other 414 bytes stay zero,
            // and the same frame is written 200 times back to back.
            byte[] frame = new byte[417];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90;
            using (var stream = File.Create(path))
                for (int i = 0; i < 200; i++)
                    stream.Write(frame, 0, frame.Length);
            try
            {
                int category, climax;
                // Analyze gets the path and a null second argument and returns category and climax
                // through out parameters; only the success flag and category 1 are checked, and
                // climax is not asserted.
                Assert.True(SoundAnalyzeEngine.SoundAnalyzer.Analyze(path, null, out category, out climax));
                Assert.Equal(1, category);
            }
            finally
            {
                // Deleting in finally keeps a failed assertion from leaving the generated file in
                // the temp folder.
                File.Delete(path);
            }
        }
    }

    public class BackgroundAnalyzeTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own directory, so database and WAV files of different tests
        /// never share a path.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "zalnodor_ana_" + Guid.NewGuid().ToString("N"));
        private readonly IMasterDatabase2 _db;
        /// <summary>
        /// Owner form handed to every analysis module; Pump below processes its window messages.
        /// </summary>
        private readonly Form _owner = new Form();
        /// <summary>
        /// Filled by the handlers attached in Watch; tests assert on exact strings in this list.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        public BackgroundAnalyzeTests()
        {
            Directory.CreateDirectory(_dir);
            // The schema is written to disk first, then a database object opens that file.
            DatabaseUpdater.CreateDatabase(Path.Combine(_dir, "library.db"));
            _db = DatabaseObjectBuilder.CreateMasterDBObject2();
            _db.OpenDatabase(Path.Combine(_dir, "library.db"));
            // Reading Handle creates the form's window handle up front, so the owner has a window
            // before any module is built on it.
            Assert.NotEqual(IntPtr.Zero, _owner.Handle);
        }

        public void Dispose()
        {
            _db.CloseDatabase();
            _owner.Dispose();
            Directory.Delete(_dir, true);
        }

        /// <summary>8 秒の 8kHz モノラル WAV の曲を、解析せずに取り込んだ状態 (1001/0 = 0,0,0,0) で登録します。null なら読めないファイル。</summary>
        private string AddSong(string name, Func<double, double> wave, string fileDir = null)
        {
            string path = Path.Combine(_dir, name + ".wav");
            using (var w = new BinaryWriter(File.Create(path)))
            {
                if (wave != null)
                {
                    // PCM WAV header: RIFF size is 36 plus the data length, then a 16-byte fmt
                    // chunk with format 1, one channel, 8000 samples per second, 16000 bytes per
                    // second, 2-byte blocks and 16 bits per sample.
                    w.Write("RIFF".ToCharArray()); w.Write(36 + 128000); w.Write("WAVEfmt ".ToCharArray());
                    w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                    w.Write("data".ToCharArray()); w.Write(128000);
                    // 64000 samples of 2 bytes fill the 128000-byte data chunk, 8 seconds at 8000
                    // Hz; each sample is a 220 Hz sine scaled by wave(t), so Quiet peaks at 32767
                    // × 0.02 ≈ 655.
                    for (int i = 0; i < 64000; i++)
                        w.Write((short)(32767 * wave(i / 8000.0) * Math.Sin(2 * Math.PI * 220 * i / 8000.0)));
                }
                else
                    w.Write("not a wave file");
            }
            // Without fileDir the song points at the test directory through a managed path; a
            // given fileDir is used exactly as written, which lets a test name a volume that is
            // not present.
            var info = new SongInfo { SONG_NAME = name, FILE_DIR = fileDir != null ? new ManagedFilePath(fileDir) : ManagedPathContext.Create().GetManagedPath(_dir + Path.DirectorySeparatorChar),
                FILE_NAME = name + ".wav", FILE_EXT = "wav", ENC_TYPE = "wav", DURATION = 8 };
            // The returned id is the key that Song and the assertions use to find the row again.
            string id = _db.AddSong_NoEvent(0, info, (o, n) => true);
            _db.SetSongAtt(id, 1001, 0, new[] { 0, 0, 0, 0 }, null);
            return id;
        }

        /// <summary>
        /// Envelopes for AddSong: Quiet stays at 0.02 for all 8 seconds; in Loud, t=4.05 gives 4.05
        /// % 0.4 = 0.05 &lt; 0.1, so 0.8, and t=4.2 gives 0.2, so 0.1, a 0.1 s burst every 0.4 s.
        /// </summary>
        private static double Quiet(double t) { return 0.02; }
        // 前半は静か、後半 (4 秒から) は 150 BPM で大きく刻む
        private static double Loud(double t) { return t < 4 ? 0.05 : (t % 0.4 < 0.1 ? 0.8 : 0.1); }

        private DataRow Song(string id)
        {
            // Looks the row up by primary key in the in-memory table of the concrete database
            // class; Rows.Find returns null for an unknown id.
            return ((MasterDBObject3)_db)._T_SONG_MASTER.Table.Rows.Find(id);
        }

        private T Watch<T>(T module, string name) where T : BackgroundAnalyze
        {
            // Every line starts with the module name, so background and pinpoint entries can share
            // one log; start lines end with position and total, e.g. "pp start c.wav 0/3" for the
            // first song.
            module.OnAnalyzeStartNotify += (s, e) => _log.Add(name + " start " + e.FileName + " " + e.ProgressNow + "/" + e.ProgressMax);
            // Only the 100 percent report is logged, so intermediate progress never appears in the
            // log.
            module.OnStatusNotify += (s, e) => { if (e.Percentage == 100) _log.Add(name + " 100% " + Path.GetFileName(e.FilePath)); };
            // Maps the song id back to its FILE_NAME through Song, and appends " again" when the
            // module flags a re-analysis.
            module.OnAnalizeFinishedFilesNotify += (s, e) => _log.Add(name + " " + e.Result + " " + Path.GetFileName(Song(e.SongId)["FILE_NAME"].ToString()) + (e.IsReAnalyze ? " again" : ""));
            module.OnAnalyzeCompleted += (s, e) => _log.Add(name + " completed");
            return module;
        }

        /// <summary>通知は owner のスレッドで届くので、メッセージを回しながら待ちます。</summary>
        private void Pump(Func<bool> until, int timeout = 20000)
        {
            var watch = Stopwatch.StartNew();
            // Ends when the condition holds or when the timeout runs out, without failing; the
            // assertions that follow expose a timeout. Pump(() => false, n) just keeps messages
            // flowing for n milliseconds.
            while (!until() && watch.ElapsedMilliseconds < timeout)
            {
                // Without dispatching queued messages here, the module handlers never run and the
                // log stays empty.
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void WaitingSongsGetCategoryClimaxAndStatus()
        {
            // Three songs in insertion order: one quiet, one loud, and one file that is not a WAV
            // at all.
            string quiet = AddSong("quiet", Quiet), loud = AddSong("loud", Loud), broken = AddSong("broken", null);
            var module = Watch(new BackgroundAnalyze(_owner, _db), "bg");
            module.Start(true);
            Pump(() => _log.Contains("bg completed"));
            module.Stop();

            Assert.Contains("bg Successed quiet.wav", _log);
            Assert.Contains("bg Successed loud.wav", _log);
            Assert.Contains("bg Failed broken.wav", _log);
            Assert.Contains("bg 100% loud.wav", _log);
            // The third start reads 2/3: the position counts from zero and the total is the three
            // waiting songs.
            Assert.Contains(_log, s => s.StartsWith("bg start") && s.EndsWith(" 2/3"));

            // 解析済み: _ANA_F 2, AnalzeStatus.Analyzed, 大きい曲ほど激しいカテゴリ、サビは大きくなる 4 秒目から
            int quietX = (int)Song(quiet)["_SOM_X"], loudX = (int)Song(loud)["_SOM_X"];
            // The raw _SOM_X value is grouped with Conv13To4 before comparing, so the test holds
            // whichever fine category the analyser picks.
            Assert.Equal(SoundNavigator.CategoryID4.Soft, SoundNavigator.Conv13To4((SoundNavigator.CategoryID)quietX));
            Assert.Equal(SoundNavigator.CategoryID4.Aggressive, SoundNavigator.Conv13To4((SoundNavigator.CategoryID)loudX));
            Assert.Equal(2, (int)Song(loud)["_ANA_F"]);
            Assert.Equal(1, (int)Song(loud)["_SOM_STAT"]);
            Assert.Equal(4, (int)Song(loud)["_ZAP_S"]);
            // 読めないファイルは失敗 (1001/0 の行なし: AnalzeStatus.Failure) になり、次の解析対象にならない
            Assert.True(Song(broken).IsNull("_ANA_F"));
            // Status 2 is written to the row even though no analysis attribute row exists for the
            // song.
            Assert.Equal(2, (int)Song(broken)["_SOM_STAT"]);
        }

        [Fact]
        public void SongOnUnmountedVolumeStaysWaiting()
        {
            // ボリューム DEADBEEF はマウントされていない: 失敗にせず、解析待ちのまま次の ResetProgress まで飛ばす
            string gone = AddSong("gone", Quiet, "DEADBEEF/nowhere/"), a = AddSong("a", Quiet);
            // The run reports gone as Canceled and still goes on to analyse a successfully.
            var module = Watch(new BackgroundAnalyze(_owner, _db), "bg");
            module.Start(true);
            Pump(() => _log.Contains("bg completed"));
            module.Stop();

            Assert.Contains("bg Canceled gone.wav", _log);
            Assert.Contains("bg Successed a.wav", _log);
            // Exactly two start lines: the unmounted song is not retried within the same run.
            Assert.Equal(2, _log.FindAll(s => s.StartsWith("bg start")).Count);
            // _ANA_F keeps the 0 from AddSong, unlike the unreadable file in the previous test,
            // whose value becomes null.
            Assert.Equal(0, (int)Song(gone)["_ANA_F"]);
        }

        [Fact]
        public void PinpointRunsFirstThenSuspendResumeAndStop()
        {
            string a = AddSong("a", Quiet), b = AddSong("b", Quiet), c = AddSong("c", Loud);
            var background = Watch(new BackgroundAnalyze(_owner, _db), "bg");
            var pinpoint = Watch(new PinpointAnalyze(_owner, _db), "pp");
            // Both modules start with false; the background one is still suspended after the
            // pinpoint run, as IsSusspend shows.
            background.Start(false);
            pinpoint.Start(false);

            // 一時停止中のバックグラウンド解析より先に、依頼した曲が解析される
            pinpoint.PostAnalyzeRequest(c);
            Pump(() => _log.Contains("pp completed"));
            // The whole log is exactly these four pinpoint lines, so the background module emitted
            // nothing meanwhile; the total reads 3 although only c was requested.
            Assert.Equal(new[] { "pp start c.wav 0/3", "pp 100% c.wav", "pp Successed c.wav", "pp completed" }, _log.ToArray());
            Assert.True(background.IsSusspend);

            // 曲の途中で一時停止: 曲を選ぶ DB アクセスを止めている間に Suspend する
            using (_db.Lock())
            {
                // Holding the lock blocks the worker's lookup of the next song, so it is still
                // waiting when Suspend is called 200 ms later.
                background.Resume();
                Thread.Sleep(200);
                background.Suspend();
            }
            // Once the lock is released the pending lookup finishes and the worker starts one song
            // before the suspend takes hold.
            Pump(() => _log.Exists(s => s.StartsWith("bg start")));
            Pump(() => false, 300);
            // After 300 more milliseconds the last line is still that start line, so the song was
            // neither finished nor followed by another.
            Assert.Matches("^bg start [ab].wav 0/3$", _log[_log.Count - 1]);
            Assert.True(background.IsSusspend);

            background.Resume();
            Pump(() => _log.Contains("bg completed"));
            Assert.Contains("bg Successed a.wav", _log);
            Assert.Contains("bg Successed b.wav", _log);
            // c was already analysed by the pinpoint module, so the background run skips it.
            Assert.DoesNotContain("bg Successed c.wav", _log);

            // 曲の途中で停止: 中止 (Canceled) になり、曲は解析待ちのまま
            string d = AddSong("d", Quiet);
            using (_db.Lock())
            {
                // The total rises from 3 to 4 for the new song d; the worker picks d up after the
                // lock is released, with a and b already counted, hence "2/4".
                background.AddMaxProgressValue(1);
                Thread.Sleep(200);
                background.Suspend();
            }
            Pump(() => _log.Contains("bg start d.wav 2/4"));
            background.Stop();
            Pump(() => _log.Contains("bg Canceled d.wav"));
            Assert.Contains("bg Canceled d.wav", _log);
            // d keeps _ANA_F 0 after the cancel, so it is still waiting for analysis.
            Assert.Equal(0, (int)Song(d)["_ANA_F"]);

            // 解析済みの曲をもう一度依頼すると再解析
            pinpoint.PostAnalyzeRequest(c);
            // c is already analysed, so this request comes back flagged as a re-analysis.
            Pump(() => _log.Contains("pp Successed c.wav again"));
            pinpoint.Stop();
            Assert.Contains("pp Successed c.wav again", _log);
        }
    }
}
