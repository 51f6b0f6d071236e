/*
 * Exercises MusicPlayer, CrossfadePreviewPlayer and the FLAC metadata iterator on generated WAV
 * and FLAC files in a temporary folder. WAV test data is written by hand as silent PCM, while FLAC
 * files are encoded by calling libFLAC directly through P/Invoke. The player tests inject a media
 * player control through WMPWrapper.ControlBuilderInjection so they can read its URL, position and
 * volume. They record the player's events with Recorder while pumping the UI loop until an
 * expected event arrives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AxWMPLib;
using Xunit;
using Zalnodor.Music.File;
using Zalnodor.Music.Player;


namespace Zalnodor.Tests
{
    public class PlayerTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "zalnodor-player-" + Guid.NewGuid().ToString("N"));

        public PlayerTests() { Directory.CreateDirectory(_dir); }
        public void Dispose() { Directory.Delete(_dir, true); }

        /// 8 kHz mono 16bit silence
        string MakeWav(string name, double seconds)
        {
            string path = Path.Combine(_dir, name);
            // Data bytes are whole samples × 2; 2.5 s gives 20000 samples and 40000 bytes.
            int data = (int)(8000 * seconds) * 2;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(data); w.Write(new byte[data]);
            }
            return path;
        }

        /// <summary>
        /// Native libFLAC encoder entry points; the int results follow the library's status and
        /// boolean conventions.
        /// </summary>
        [DllImport("libFLAC.so.12")] static extern IntPtr FLAC__stream_encoder_new();
        [DllImport("libFLAC.so.12")] static extern int FLAC__stream_encoder_set_channels(IntPtr e, uint v);
        [DllImport("libFLAC.so.12")] static extern int FLAC__stream_encoder_set_bits_per_sample(IntPtr e, uint v);
        [DllImport("libFLAC.so.12")] static extern int FLAC__stream_encoder_set_sample_rate(IntPtr e, uint v);
        [DllImport("libFLAC.so.12")] static extern int FLAC__stream_encoder_init_file(IntPtr e, string path, IntPtr progress, IntPtr client);
        [DllImport("libFLAC.so.12")] static extern int FLAC__stream_encoder_process_interleaved(IntPtr e, int[] buffer, uint samples);
        [DllImport("libFLAC.so.12")] static extern int FLAC__stream_encoder_finish(IntPtr e);
        [DllImport("libFLAC.so.12")] static extern void FLAC__stream_encoder_delete(IntPtr e);

        /// 8 kHz stereo 16bit tone, encoded by libFLAC
        internal static string MakeFlac(string dir, string name, double seconds)
        {
            string path = Path.Combine(dir, name);
            // frames counts sample pairs. The buffer holds left and right values interleaved, and
            // each index gets its own sine value of amplitude 1000.
            int frames = (int)(8000 * seconds);
            int[] pcm = new int[frames * 2];
            for (int i = 0; i < pcm.Length; i++) pcm[i] = (int)(1000 * Math.Sin(i / 8.0));
            IntPtr enc = FLAC__stream_encoder_new();
            FLAC__stream_encoder_set_channels(enc, 2);
            FLAC__stream_encoder_set_bits_per_sample(enc, 16);
            FLAC__stream_encoder_set_sample_rate(enc, 8000);
            // Init status 0 is success; processing returns non-zero when the samples were
            // accepted.
            Assert.Equal(0, FLAC__stream_encoder_init_file(enc, path, IntPtr.Zero, IntPtr.Zero));
            Assert.NotEqual(0, FLAC__stream_encoder_process_interleaved(enc, pcm, (uint)frames));
            // finish flushes and closes the file before the encoder is deleted.
            FLAC__stream_encoder_finish(enc);
            FLAC__stream_encoder_delete(enc);
            return path;
        }

        /// <summary>
        /// Collects each play state and stop reason in arrival order and keeps the latest position;
        /// -1 means no position event has arrived yet.
        /// </summary>
        class Recorder
        {
            public readonly List<PlayState> States = new List<PlayState>();
            public readonly List<PlaybackStopState> Stops = new List<PlaybackStopState>();
            public int Position = -1;
            public Recorder(MusicPlayer player)
            {
                player.OnPlayStateChanged += (s, e) => States.Add(e.State);
                player.OnStopMusicPlayback += (s, e) => Stops.Add(e.State);
                player.OnCurrentPositionChanged += (s, e) => Position = e.CurrentPosition;
            }
        }

        [Fact]
        public Task WavPlaysOnMediaPlayerWithPauseSeekStopVolumeAndEnd()
        {
            return Ui.Run(() =>
            {
                var wmp = new AxWindowsMediaPlayer();
                // The wrapper is given this control instead of building one, so the test can read
                // what the player set on it.
                WMPWrapper.ControlBuilderInjection = dummy => wmp;
                string wav = MakeWav("a.wav", 2.5);
                var player = new MusicPlayer();
                var rec = new Recorder(player);

                Assert.True(player.SetPlayFileInfo(wav, 0, 0, 2, 40));
                // A WAV file is handed to the media player by URL.
                Assert.Equal(wav, wmp.URL);
                Assert.Equal(PlayState.Ready, player.PlayState);

                player.Play();
                Assert.True(Ui.PumpUntil(() => rec.Position >= 1));
                player.Pause();
                Assert.Equal(PlayState.Paused, player.PlayState);
                // The position read after Pause must not move during 300 ms.
                double paused = wmp.Ctlcontrols.currentPosition;
                Thread.Sleep(300);
                Assert.Equal(paused, wmp.Ctlcontrols.currentPosition);

                player.SeekPosition = 0;
                Assert.True(wmp.Ctlcontrols.currentPosition < 0.1);

                player.Volume = 30;
                Assert.Equal(30, wmp.settings.volume);
                // Mute sets the control's volume to 0, and unmute restores the 30 set before.
                player.VolumeMute = true;
                Assert.Equal(0, wmp.settings.volume);
                player.VolumeMute = false;
                Assert.Equal(30, wmp.settings.volume);

                player.Play();
                player.Stop();
                Assert.Equal(PlayState.Stopped, player.PlayState);
                // Stop reports position 0.
                Assert.Equal(0, rec.Position);

                player.Play();
                // Playing from the start runs to the end of the 2.5 s file. This is reported as
                // MediaEnded and leaves the state Stopped.
                Assert.True(Ui.PumpUntil(() => rec.Stops.Contains(PlaybackStopState.MediaEnded)));
                Assert.Equal(PlayState.Stopped, player.PlayState);
                // 読み込み前のリセットが UserStop を通知するので最初は Stopped
                Assert.Equal(new[] { PlayState.Stopped, PlayState.Ready, PlayState.Playing, PlayState.Paused, PlayState.Playing, PlayState.Stopped, PlayState.Playing, PlayState.Stopped }, rec.States.ToArray());
                player.Dispose();
            });
        }

        [Fact]
        public Task FlacStreamsThroughLibFlacWithSeekAndZapEnd()
        {
            return Ui.Run(() =>
            {
                var wmp = new AxWindowsMediaPlayer();
                WMPWrapper.ControlBuilderInjection = dummy => wmp;
                string flac = MakeFlac(_dir, "b.flac", 3);
                var player = new MusicPlayer();
                var rec = new Recorder(player);

                Assert.True(player.SetPlayFileInfo(flac, 1, 1, 3, 50));
                // FLAC is not given to the media player: its URL stays empty and the sound comes
                // through libFLAC.
                Assert.Equal("", wmp.URL);

                player.Play();
                Assert.True(Ui.PumpUntil(() => rec.Position >= 1));
                // Seeking to 2 s of 3 leaves about 1 s, so the end must come within 2.5 s.
                player.SeekPosition = 2;
                Assert.True(Ui.PumpUntil(() => rec.Stops.Contains(PlaybackStopState.MediaEnded), 2500));

                // サビ(1秒目から1秒間)は 3 秒の曲の終わりより先に終わる
                rec.Stops.Clear();
                DateTime start = DateTime.Now;
                player.ZapPlay(1, 1);
                Assert.Equal(PlayState.ZapPlaying, player.PlayState);
                Assert.True(Ui.PumpUntil(() => rec.Stops.Contains(PlaybackStopState.MediaEnded)));
                // A zap of 1 s starting at 1 s must end well before the 2 s left in the file.
                Assert.True((DateTime.Now - start).TotalSeconds < 1.9);
                player.Dispose();
            });
        }

        [Fact]
        public Task CrossfadePreviewStartsAndStops()
        {
            return Ui.Run(() =>
            {
                var preview = new CrossfadePreviewPlayer();
                var states = new List<CrossfadePreviewPlayStateChangedEventArgs>();
                double position = -2;
                preview.PlayStateChanged += e => states.Add(e);
                preview.OnCurrentPositionChanged += (s, e) => position = e.CurrentPosition;
                preview.Volume = 80;

                // The first call fails because the fade-out file is missing, but it still writes
                // in.wav, which the second call reuses as the fade-in file.
                Assert.False(preview.SetPreviewFileInfo(Path.Combine(_dir, "none.wav"), MakeWav("in.wav", 8), 2));
                Assert.False(preview.IsReady);
                Assert.True(preview.SetPreviewFileInfo(MakeWav("out.wav", 8), Path.Combine(_dir, "in.wav"), 2));
                preview.Play(false);
                Assert.Equal(CrossfadePreviewPlayState.Playing, preview.PlayState);
                Assert.True(Ui.PumpUntil(() => position > 0.3));
                preview.Stop();
                // Stop reports position -1 and a Stop state whose stop type is UserStop.
                Assert.Equal(-1, position);
                Assert.Equal(new[] { CrossfadePreviewPlayState.Ready, CrossfadePreviewPlayState.Playing, CrossfadePreviewPlayState.Stop },
                    states.ConvertAll(e => e.PlayState).ToArray());
                Assert.Equal(CrossfadePreviewStopType.UserStop, states[2].StopType);
                preview.ResetPlayer();
            });
        }

        static Dictionary<string, string> ReadComments(IntPtr chain)
        {
            var tags = new Dictionary<string, string>();
            using (var it = new NativeFlacMetaIterator(chain, "test"))
            {
                // The do-while checks the first block before next is called; continue jumps to
                // that next call.
                do
                {
                    if (it.getCurrentType() != LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_VORBIS_COMMENT) continue;
                    var body = new LibFlacBridge.FLAC__StreamMetadata();
                    it.getCurrentBody(ref body);
                    for (int i = 0; i < body.num_comments; i++)
                    {
                        // Each comment entry takes 16 bytes: a 32-bit length, padding and a 64-bit
                        // pointer, so this stride fits a 64-bit process.
                        var entry = Marshal.PtrToStructure<LibFlacBridge.FLAC__StreamMetadata_VorbisComment_Entry>(body.comments + i * 16);
                        // Splits at the first '=' only, so values may contain '='; a repeated name
                        // keeps its last value.
                        string[] kv = Marshal.PtrToStringAnsi(entry.entry, (int)entry.length).Split(new[] { '=' }, 2);
                        tags[kv[0]] = kv[1];
                    }
                } while (it.next());
            }
            return tags;
        }

        [Fact]
        public void FlacTagsAreWrittenAndReadThroughTheMetaIterator()
        {
            string flac = MakeFlac(_dir, "c.flac", 0.2);
            IntPtr chain = LibFlacBridge.FLAC__metadata_chain_new();
            Assert.True(LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_chain_read(chain, flac)));
            using (var it = new NativeFlacMetaIterator(chain, flac))
            {
                while (it.getCurrentType() != LibFlacBridge.FLAC__MetadataType.FLAC__METADATA_TYPE_VORBIS_COMMENT) Assert.True(it.next());
                IntPtr block = it.getCurrentBodyPtr();
                it.replaceVorbisCommentField(block, "ARTIST", "Someone");
                it.replaceVorbisCommentField(block, "TITLE", "Old");
                // Replacing TITLE twice leaves one TITLE with the last value, and an empty value
                // for ARTIST removes that field; both are checked after rereading.
                it.replaceVorbisCommentField(block, "TITLE", "New title");
                it.replaceVorbisCommentField(block, "ARTIST", "");
                it.appendPicture("image/png", "Front Cover", new byte[] { 1, 2, 3 });
            }
            // Writes the chain with padding allowed and file stats not preserved. The chain is
            // then deleted and the file reread in a new chain, so the checks see what reached the
            // disk.
            Assert.True(LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_chain_write(chain, 1, 0)));
            LibFlacBridge.FLAC__metadata_chain_delete(chain);

            chain = LibFlacBridge.FLAC__metadata_chain_new();
            Assert.True(LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_chain_read(chain, flac)));
            var tags = ReadComments(chain);
            LibFlacBridge.FLAC__metadata_chain_delete(chain);
            Assert.Equal("New title", tags["TITLE"]);
            Assert.False(tags.ContainsKey("ARTIST"));
        }
    }
}
