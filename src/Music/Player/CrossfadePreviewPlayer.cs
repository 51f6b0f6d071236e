/*
 * Plays a crossfade preview with two Windows Media Player controls, driven by a 100 ms WinForms
 * timer and a stopwatch. SetPreviewFileInfo checks both files with TagLib and records the fade-out
 * song's length. Play seeks that song so its last margin plus overlap seconds remain. On each tick
 * the fade-in song is started once the margin has passed, both volumes are recomputed from the
 * stopwatch, and the position is reported. PlayStateChanged fires only when the state actually
 * changes.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using AxWMPLib;
using Zalnodor.Music.File;
using Zalnodor.Utility;

namespace Zalnodor.Music.Player
{
    /// <summary>
    /// クロスフェードプレビュー、現在位置変更イベント
    /// </summary>
    public delegate void CrossfadeCurrentPositionChangedEventHandler(object sender, CrossfadePreviewCurrentPositionChangedEventArgs e);

    /// <summary>
    /// クロスフェード再生のプレビュー。
    /// フェードアウト曲の最後の (余白 + 重なり) 秒を再生し、余白の後からフェードイン曲を先頭から重ねる。
    /// 重なりの間にフェードアウト曲の音量を下げ、フェードイン曲の音量を上げる。
    /// 全体は 余白 + 重なり + 余白 秒で、位置はその先頭からの秒数 (停止時は -1)。
    /// </summary>
    public class CrossfadePreviewPlayer
    {
        public delegate void PlayStateChangedEventHandler(CrossfadePreviewPlayStateChangedEventArgs e);
        public event PlayStateChangedEventHandler PlayStateChanged;
        public event CrossfadeCurrentPositionChangedEventHandler OnCurrentPositionChanged;

        /// <summary>
        /// 重なりの前後に再生する秒数 (プレビューパネルの MarginTime)
        /// </summary>
        private const int MARGIN_TIME = 5;

        private AxWindowsMediaPlayer _fadeOutPlayer = createPlayer();
        private AxWindowsMediaPlayer _fadeInPlayer = createPlayer();
        private Timer _timer = new Timer();
        private Stopwatch _watch = new Stopwatch();

        private CrossfadePreviewPlayState _playState = CrossfadePreviewPlayState.NotReady;
        private string _fadeOutFile;
        private string _fadeInFile;
        /// <summary>
        /// Length of the fade-out song in seconds from TagLib, used to compute where Play seeks.
        /// </summary>
        private double _fadeOutDuration;
        private int _overlapTime;
        private int _volume;
        /// <summary>
        /// Set once the fade-in player has been started in the current run. When the overlap is 0
        /// it also switches the volume fully to the fade-in song.
        /// </summary>
        private bool _fadeInStarted;

        public CrossfadePreviewPlayer()
        {
            // 100 ms is how often volumes step and positions are reported.
            _timer.Interval = 100;
            _timer.Tick += new EventHandler(Timer_Tick);
        }

        private static AxWindowsMediaPlayer createPlayer()
        {
            AxWindowsMediaPlayer player = new AxWindowsMediaPlayer();
            // autoStart is off, so assigning URL in Play loads a song without playing it; playback
            // starts only on the explicit play() calls.
            player.settings.autoStart = false;
            return player;
        }

        #region プロパティ

        public int Volume
        {
            set
            {
                _volume = value;
                // Takes effect immediately, scaled by the current crossfade rate.
                applyVolume();
            }
        }

        public bool VolumeMute
        {
            set
            {
                _fadeOutPlayer.settings.mute = value;
                _fadeInPlayer.settings.mute = value;
            }
        }

        public bool IsReady
        {
            get { return _playState != CrossfadePreviewPlayState.NotReady; }
        }

        public CrossfadePreviewPlayState PlayState
        {
            get { return _playState; }
        }

        /// <summary>
        /// 重なり(秒)。次の Play から使う
        /// </summary>
        public int OverlapTime
        {
            set { _overlapTime = value; }
        }

        #endregion

        #region 操作

        /// <summary>
        /// プレビューする2曲を設定する。再生中のプレビューはそのまま続く。
        /// </summary>
        public bool SetPreviewFileInfo(string fadeOutFile, string fadeInFile, int overlapTime)
        {
            try
            {
                // Both files are opened only to prove TagLib can read them; only the fade-out
                // length is kept.
                using (TagLib.File fadeOut = new SongFile(fadeOutFile).openTagFile())
                using (new SongFile(fadeInFile).openTagFile())
                {
                    _fadeOutDuration = fadeOut.Properties.Duration.TotalSeconds;
                }
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, fadeOutFile + " / " + fadeInFile);
                // On failure the previously set files and state are left unchanged.
                return false;
            }
            _fadeOutFile = fadeOutFile;
            _fadeInFile = fadeInFile;
            _overlapTime = overlapTime;
            // Only NotReady moves to Ready; a Playing or Stop state is kept.
            if (_playState == CrossfadePreviewPlayState.NotReady)
            {
                changePlayState(CrossfadePreviewPlayState.Ready, CrossfadePreviewStopType.None);
            }
            return true;
        }

        /// <summary>
        /// プレビューを先頭から再生する
        /// </summary>
        /// <param name="repeat">使わない (終わりまで再生すると止まる)</param>
        public void Play(bool repeat)
        {
            if (!IsReady)
            {
                return;
            }
            // Stopping first also resets the timer and stopwatch, so every Play restarts from
            // zero.
            stopPlayers();

            _fadeOutPlayer.URL = _fadeOutFile;
            _fadeInPlayer.URL = _fadeInFile;
            // Example: a 240 s song with a 10 s overlap starts at 240 − 10 − 5 = 225 s. Songs
            // shorter than margin plus overlap start at 0.
            _fadeOutPlayer.Ctlcontrols.currentPosition = Math.Max(0, _fadeOutDuration - _overlapTime - MARGIN_TIME);
            _fadeInStarted = false;
            // The stopwatch is at zero here, so with an overlap the rate clamps to 0: the fade-out
            // song is at full volume and the fade-in song is silent.
            applyVolume();
            _fadeOutPlayer.Ctlcontrols.play();
            _watch.Reset();
            _watch.Start();
            _timer.Start();

            changePlayState(CrossfadePreviewPlayState.Playing, CrossfadePreviewStopType.None);
            // Reports position 0 at once rather than waiting for the first tick.
            positionChanged(0);
        }

        public void Stop()
        {
            stopPreview(CrossfadePreviewStopType.UserStop);
        }

        /// <summary>
        /// 再生を止め、曲の設定を解除する
        /// </summary>
        public void ResetPlayer()
        {
            stopPlayers();
            _fadeOutPlayer.URL = string.Empty;
            _fadeInPlayer.URL = string.Empty;
            // Clearing the URLs drops both songs; Play is then ignored until SetPreviewFileInfo is
            // called again.
            changePlayState(CrossfadePreviewPlayState.NotReady, CrossfadePreviewStopType.UserStop);
        }

        #endregion

        #region 内部処理

        private void Timer_Tick(object sender, EventArgs e)
        {
            double now = _watch.Elapsed.TotalSeconds;
            // The run ends at margin + overlap + margin: with a 10 s overlap, after 20 s.
            if (now >= MARGIN_TIME * 2 + _overlapTime)
            {
                stopPreview(CrossfadePreviewStopType.MediaEnded);
                return;
            }
            // The fade-in song starts from its beginning, once per run, when the first margin has
            // elapsed.
            if (!_fadeInStarted && now >= MARGIN_TIME)
            {
                _fadeInStarted = true;
                _fadeInPlayer.Ctlcontrols.play();
            }
            applyVolume();
            positionChanged(now);
        }

        /// <summary>
        /// 重なりの間は経過に比例してフェードアウト曲を下げ、フェードイン曲を上げる
        /// </summary>
        private void applyVolume()
        {
            double rate = 0;
            if (_overlapTime > 0)
            {
                // Example: overlap 10, at 8 s elapsed the rate is 0.3. With volume 100 the
                // fade-out song gets 70 and the fade-in song 30.
                rate = (_watch.Elapsed.TotalSeconds - MARGIN_TIME) / _overlapTime;
            }
            else if (_fadeInStarted)
            {
                // With no overlap the switch is immediate: the fade-out song goes silent as soon
                // as the fade-in song starts.
                rate = 1;
            }
            rate = Math.Max(0, Math.Min(1, rate));
            _fadeOutPlayer.settings.volume = (int)(_volume * (1 - rate));
            _fadeInPlayer.settings.volume = (int)(_volume * rate);
        }

        private void stopPreview(CrossfadePreviewStopType stopType)
        {
            stopPlayers();
            // After ResetPlayer the state stays NotReady, but -1 is still reported as the
            // position.
            if (IsReady)
            {
                changePlayState(CrossfadePreviewPlayState.Stop, stopType);
            }
            positionChanged(-1);
        }

        private void stopPlayers()
        {
            _timer.Stop();
            _watch.Reset();
            _fadeOutPlayer.Ctlcontrols.stop();
            _fadeInPlayer.Ctlcontrols.stop();
        }

        private void changePlayState(CrossfadePreviewPlayState newState, CrossfadePreviewStopType stopType)
        {
            // Repeating the same state raises no event.
            if (_playState == newState)
            {
                return;
            }
            _playState = newState;
            if (PlayStateChanged != null)
            {
                PlayStateChanged(new CrossfadePreviewPlayStateChangedEventArgs(newState, stopType));
            }
        }

        private void positionChanged(double position)
        {
            if (OnCurrentPositionChanged != null)
            {
                OnCurrentPositionChanged(this, new CrossfadePreviewCurrentPositionChangedEventArgs(position));
            }
        }

        #endregion
    }
}
