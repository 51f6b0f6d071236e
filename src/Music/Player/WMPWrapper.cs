/*
 * Plays a file through a Windows Media Player ActiveX control and adds a timed chorus span with a
 * fade on top. SetFileInfo loads the URL and sets _IsReady; every control method does nothing
 * until it is set. Play and ZapPlay start a 100 ms timer. Each tick converts the control's
 * position to whole seconds for OnCurrentPositionChanged, and to milliseconds in _playingTime,
 * which drives the VolumeControl fade. When the chorus span passes, or the control reports media
 * ended, Stop rewinds and OnStopMusicPlayback fires with MediaEnded.
 */
using System;
using System.Windows.Forms;
using AxWMPLib;
using WMPLib;
using Zalnodor.Utility;

namespace Zalnodor.Music.Player
{
    /// <summary>
    /// Windows Media Player コントロールによる再生 (QTWrapper の WMP 版)。
    /// 位置・サビ開始・サビ長さ・長さは秒、音量は 0～100。
    /// </summary>
    internal class WMPWrapper
    {
        /// <summary>
        /// 再生に使う WMP コントロールを作る。メイン画面が動画表示用のコントロールを渡す。
        /// 未設定なら自前で作る。
        /// </summary>
        public static FunctionDelegate<AxWindowsMediaPlayer, object> ControlBuilderInjection;

        internal event EventHandler<CurrentPositionChangedEventArgs> OnCurrentPositionChanged;
        internal event EventHandler<StopMusicPlaybackEventArgs> OnStopMusicPlayback;

        private AxWindowsMediaPlayer _wmp;
        private bool _IsAvailable;
        private bool _IsReady;
        private VolumeControl _volumeControl = new VolumeControl();
        private Timer _updateTimer;
        private int _zapTime;
        /// <summary>
        /// Chorus length in seconds. It is 30 until SetFileInfo, ZapPlay or ChangeZapTime replaces
        /// it.
        /// </summary>
        private int _zapPlaybackTime = 30;
        private int _duration;
        private bool _IsZapPlay;
        /// <summary>
        /// The user's volume, 0–100, kept apart from what is sent to the control, so that a fade or
        /// mute can be undone by recomputing from it.
        /// </summary>
        private uint _originalVolume;
        /// <summary>
        /// Playback position in milliseconds. It is the time base for the fade, while _zapTime and
        /// _duration are in seconds.
        /// </summary>
        private uint _playingTime;

        #region Constructor

        internal WMPWrapper()
        {
            // The timer is a Windows Forms timer, so ticks run on the UI thread that pumps
            // messages, the same thread the control expects.
            _updateTimer = new Timer();
            _updateTimer.Interval = 100;
            _updateTimer.Tick += new EventHandler(UpdateTimer_Tick);
            // Reading Player here creates the control at construction time. If creation throws
            // COMException, Player is null and the wrapper stays unavailable; each later read of
            // Player tries to create it again.
            _IsAvailable = (Player != null);
        }

        /// <summary>
        /// WMP コントロール (初回使用時に作成)
        /// </summary>
        private AxWindowsMediaPlayer Player
        {
            get
            {
                if (_wmp == null)
                {
                    try
                    {
                        // The injected builder is always called with a null argument; whatever
                        // control it returns is used as is.
                        _wmp = (ControlBuilderInjection != null) ? ControlBuilderInjection(null) : new AxWindowsMediaPlayer();
                        if (_wmp != null)
                        {
                            // With autoStart off, assigning URL in SetFileInfo only loads the
                            // media, and sound starts only when Play or ZapPlay is called.
                            _wmp.settings.autoStart = false;
                            _wmp.PlayStateChange += new _WMPOCXEvents_PlayStateChangeEventHandler(Player_PlayStateChange);
                        }
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        _wmp = null;
                    }
                }
                return _wmp;
            }
        }

        #endregion

        #region Event

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // The position is read as a double in seconds. For example, 12.34 gives 12 for the
            // event and 12340 ms for _playingTime, so the fade advances smoothly between whole
            // seconds.
            double position = Player.Ctlcontrols.currentPosition;
            int currentPosition = (int)position;

            CurrentPositionChangedEvent(currentPosition);

            _playingTime = (uint)(position * 1000);

            // サビ再生の終了時間を再生したか
            if (IsZapPlayEndTime(currentPosition))
            {
                // Stop runs before the event is raised, so handlers see the player already rewound
                // and position 0 already reported.
                this.Stop();
                StopMusicPlaybackEvent(PlaybackStopState.MediaEnded);
            }
        }

        private void Player_PlayStateChange(object sender, _WMPOCXEvents_PlayStateChangeEvent e)
        {
            // 再生終了
            if (e.newState == (int)WMPPlayState.wmppsMediaEnded)
            {
                // Stop fires a position-0 change first, then the MediaEnded stop event follows.
                Stop();
                StopMusicPlaybackEvent(PlaybackStopState.MediaEnded);
            }
        }

        private void CurrentPositionChangedEvent(int currentPosition)
        {
            if (OnCurrentPositionChanged != null)
            {
                OnCurrentPositionChanged(this, new CurrentPositionChangedEventArgs(currentPosition, _duration));
            }
        }

        private void StopMusicPlaybackEvent(PlaybackStopState state)
        {
            if (OnStopMusicPlayback != null)
            {
                // The second argument of the event args is always null from this class.
                OnStopMusicPlayback(this, new StopMusicPlaybackEventArgs(state, null));
            }
        }

        #endregion

        /// <summary>
        /// サビの終わりを過ぎたら true。それまではフェード音量を進める。
        /// </summary>
        private bool IsZapPlayEndTime(int now)
        {
            if (_IsZapPlay)
            {
                // The check is strictly greater than. With _zapTime 60 and length 30, a truncated
                // position of 90 still plays and 91 ends, so the span runs until position 91.0.
                if ((_zapTime + _zapPlaybackTime) < now)
                {
                    return true;
                }
                // While muted the fade volume is not pushed. The fade keeps running, and its value
                // is applied on the first tick after mute is released.
                if (_volumeControl.IsMute)
                {
                    return false;
                }
                // Before the fade has begun (not fading and not at its start), the volume set by
                // initializeVolumeFade is left as it is.
                if (!_volumeControl.isFading() && !_volumeControl.isStart(_playingTime))
                {
                    return false;
                }
                setWmpVolume(_volumeControl.getVolume(_playingTime));
            }
            return false;
        }

        private void setWmpVolume(uint volume)
        {
            // Values above 100 are dropped, not clamped. Nothing reaches the control until a file
            // has loaded.
            if (100 < volume || !_IsReady)
            {
                return;
            }
            Player.settings.volume = (int)volume;
        }

        #region PlayerControl

        internal bool IsAvailable
        {
            get { return _IsAvailable; }
        }

        internal void Play()
        {
            if (_IsReady)
            {
                // Pause leaves _playingTime as it was, so resuming recomputes the volume at the
                // paused point, whether or not a fade is active.
                setWmpVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
                Player.Ctlcontrols.play();
                _updateTimer.Start();
            }
        }

        /// <summary>
        /// 先頭へ戻し、フェードを解除して位置 0 を通知する
        /// </summary>
        internal void Stop()
        {
            if (_IsReady)
            {
                // The timer is stopped before rewinding so that no tick reports the old position
                // after 0 has been announced.
                _updateTimer.Stop();
                Player.Ctlcontrols.stop();
                Player.Ctlcontrols.currentPosition = 0;
                _playingTime = 0;
                // The fade is cleared before the volume is recomputed, so the control returns to
                // the user's volume rather than a faded level.
                _volumeControl.resetFade();
                setWmpVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
                CurrentPositionChangedEvent(0);
            }
            // The chorus flag is cleared even when no file is ready, because SetFileInfo calls
            // nothing that would clear it.
            _IsZapPlay = false;
        }

        internal void Pause()
        {
            if (_IsReady)
            {
                _updateTimer.Stop();
                Player.Ctlcontrols.pause();
            }
        }

        /// <summary>
        /// 負の値は保持しているサビ開始・長さを使う
        /// </summary>
        internal void ZapPlay(int zapTime, int zapPlaybackTime)
        {
            if (_IsReady)
            {
                if (zapTime >= 0)
                {
                    _zapTime = zapTime;
                }
                if (zapPlaybackTime >= 0)
                {
                    _zapPlaybackTime = zapPlaybackTime;
                }
                // _playingTime is set to the chorus start before the fade is set up, so the first
                // volume is taken at that point. For example, zapTime 45 gives 45000 ms.
                _playingTime = (uint)(_zapTime * 1000);
                initializeVolumeFade();
                Player.Ctlcontrols.currentPosition = _zapTime;
                Player.Ctlcontrols.play();
                _IsZapPlay = true;
                _updateTimer.Start();
            }
        }

        private void initializeVolumeFade()
        {
            // Seconds are converted to milliseconds for the fade. With _zapTime 45 and length 30,
            // the fade covers 45000 ms for 30000 ms, toward _originalVolume.
            _volumeControl.startFade((uint)(_zapTime * 1000), (uint)(_zapPlaybackTime * 1000), _originalVolume);
            setWmpVolume(_volumeControl.getVolume(_playingTime));
        }

        public bool IsZapPlay
        {
            get { return _IsZapPlay; }
            set
            {
                // Setting true starts the fade but does not seek or start the timer. Only ZapPlay
                // moves to the chorus start.
                if (value)
                {
                    initializeVolumeFade();
                }
                else
                {
                    _volumeControl.resetFade();
                    setWmpVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
                }
                _IsZapPlay = value;
            }
        }

        public void Reset()
        {
            if (this.IsAvailable)
            {
                // Stop resets only when a file is ready, but the UserStop event is raised whenever
                // the control exists.
                this.Stop();
                StopMusicPlaybackEvent(PlaybackStopState.UserStop);
            }
        }

        internal void ChangeZapTime(int zapTime, int zapPlaybackTime)
        {
            // The values are stored as given, and a running chorus gets a new fade at once. The
            // end check on the next tick uses the new span.
            _zapTime = zapTime;
            _zapPlaybackTime = zapPlaybackTime;
            if (_IsZapPlay)
            {
                initializeVolumeFade();
            }
        }

        public void ResetFadeInOutVolume()
        {
        }

        #endregion

        internal int Volume
        {
            get { return (int)_originalVolume; }
            set
            {
                // The value is clamped to 0–100, so 150 is stored as 100 and -5 as 0, before it is
                // applied.
                _originalVolume = (uint)Math.Max(0, Math.Min(100, value));
                setWmpVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
            }
        }

        internal bool VolumeMute
        {
            set
            {
                // Before a file is ready the mute request is ignored entirely, and the flag keeps
                // its earlier value.
                if (_IsReady)
                {
                    _volumeControl.IsMute = value;
                    setWmpVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
                }
            }
        }

        /// <summary>
        /// 秒。長さを超える値は長さに丸める
        /// </summary>
        internal int SeekTime
        {
            set
            {
                if (_IsReady)
                {
                    // Only the upper bound is applied against _duration, which is in seconds.
                    // _playingTime follows the new position so the fade is evaluated at the place
                    // sought.
                    int time = Math.Min(value, _duration);
                    Player.Ctlcontrols.currentPosition = time;
                    _playingTime = (uint)time * 1000;
                }
            }
        }

        /// <summary>
        /// 開けなければ false
        /// </summary>
        public bool SetFileInfo(string filePath, int zapTime, int zapPlaybackTime, int duration)
        {
            // Readiness is cleared first, so if loading fails every control method stays inert
            // until a later call succeeds.
            _IsReady = false;
            if (!this.IsAvailable || filePath == null)
            {
                return false;
            }
            // The chorus values are stored before the load, so they change even when this call
            // returns false.
            _zapTime = zapTime;
            _zapPlaybackTime = zapPlaybackTime;
            try
            {
                Player.URL = filePath;
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, filePath);
                return false;
            }
            // An assigned URL that yields no currentMedia counts as a failed open.
            if (Player.currentMedia == null)
            {
                return false;
            }
            _duration = duration;
            _IsReady = true;
            return true;
        }
    }
}
