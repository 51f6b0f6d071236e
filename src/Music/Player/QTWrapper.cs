/*
 * Wraps two QuickTime controls behind one IQTControlProxy so callers can load, play, pause, stop,
 * seek and set the volume for a file, with a zap mode that plays a window of seconds. SetFileInfo
 * stores the zap window and calls GetMediaInfo. GetMediaInfo picks the video adapter or the hosted
 * sound control from an availability check on the path, loads the URL and sets IsReady. Play,
 * Pause, ZapPlay and seeking do nothing until IsReady is true. While playing, a 100 ms timer
 * reports the position in seconds, updates the play time in milliseconds, drives the fade volume
 * and ends zap playback once its window has passed. Both movie end and zap end stop playback and
 * raise OnStopMusicPlayback with MediaEnded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Zalnodor.Music.File;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.Player
{
    internal class QTWrapper : Control
    {
        /// <summary>
        /// Computes the volume to apply for a play time in milliseconds, including the zap fade and
        /// the mute state. Volume changes in this class pass its result to setQtVolume.
        /// </summary>
        private VolumeControl _volumeControl = new VolumeControl();

        private NonstopQTControl _qtSound;
        /// <summary>
        /// Length of the zap window in seconds. Zap playback ends once the position passes _zapTime
        /// plus this value. It starts at 30 until SetFileInfo, ZapPlay or ChangeZapTime replaces
        /// it.
        /// </summary>
        private int _zapPlaybackTime = 30;

        /// <summary>
        /// Read by the constructor, which wraps the control assigned at that moment in _qtVideo.
        /// </summary>
        public static AxQTOControlLib.AxQTControl VideoControl;
        private QuickTimeControlSubsetAdapter _qtVideo;

        internal event CurrentPositionChangedEventHandler OnCurrentPositionChanged;
        internal event StopMusicPlaybackEventHandler OnStopMusicPlayback;

        /// <summary>
        /// The control in use, either _qtSound or _qtVideo. GetMediaInfo switches it for each file,
        /// and all movie calls go through it.
        /// </summary>
        internal IQTControlProxy axQTControl;

        private bool _IsAvailable;
        private Timer _updateTimer;
        /// <summary>
        /// Start of the zap window in seconds.
        /// </summary>
        private int _zapTime;
        /// <summary>
        /// Track length in seconds from SetFileInfo. It is sent with each position report and used
        /// to clamp SeekTime.
        /// </summary>
        private int _duration;
        private bool _IsZapPlay;
        /// <summary>
        /// True only after GetMediaInfo loaded a file whose control exposes a Movie.
        /// </summary>
        private bool _IsReady;

        #region Constructor

        /// <summary>
        /// Hosts the sound control as a child, initializes QuickTime on it and makes it the current
        /// control, then wraps the shared video control. A COMException removes the sound control
        /// and clears both references. Any other exception is caught and nothing more is done.
        /// </summary>
        internal QTWrapper()
        {
            try
            {
                _qtSound = new NonstopQTControl();
                _qtSound.BeginInit();
                this.Controls.Add(_qtSound);
                _qtSound.EndInit();

                _qtSound.QuickTimeInitialize();               // クイックタイムコントロールを初期化します。

                axQTControl = this._qtSound;
                _qtVideo = new QuickTimeControlSubsetAdapter(VideoControl);

                // Reached only when both controls were set up without throwing. IsAvailable gates
                // SetFileInfo, Version, QuickTimeVersion and Reset.
                _IsAvailable = true;

                InitializeQTWrapper();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Undoes the partly built sound control so that later null checks see none.
                if (_qtSound != null)
                {
                    this.Controls.Remove(_qtSound);
                    _qtSound = null;
                    axQTControl = null;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// Creates the 100 ms position timer without starting it. It subscribes one end-of-movie
        /// handler to both controls, so whichever control is current reports the end.
        /// </summary>
        private void InitializeQTWrapper()
        {
            // Timerオブジェクトの作成
            _updateTimer = new Timer();
            _updateTimer.Interval = 100;
            _updateTimer.Tick += new EventHandler(UpdateTimer_Tick);

            this._qtSound.QTEvent += new AxQTOControlLib._IQTControlEvents_QTEventEventHandler(axQTControl_QTEvent);
            this._qtVideo.QTEvent += new AxQTOControlLib._IQTControlEvents_QTEventEventHandler(axQTControl_QTEvent);
        }

        #region IsReady

        private bool IsReady
        {
            get { return _IsReady; }
            set { _IsReady = value; }
        }

        #endregion


        #region Event

        /// <summary>
        /// Example: Time 441000 at TimeScale 44100 reports position 10 s, and _playingTime becomes
        /// 441000 / 44.1 = 10000 ms. With a zap window of 60 s plus 30 s, the first tick at
        /// position 91 stops playback and raises MediaEnded.
        /// </summary>
        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            // 現在の再生位置を取得
            int position = this.axQTControl.Movie.Time;
            // 再生位置を秒に変換
            int currentPosition = position / this.axQTControl.Movie.TimeScale;

            // プレイヤーウインドウに現在の再生位置を通知
            CurrentPositionChangedEvent(currentPosition);

            // 再生終了時間の初期化
            _playingTime = transQtMovieTimeToMsec(this.axQTControl.Movie.Time, this.axQTControl.Movie.TimeScale);

            // ジャブ再生の終了時間を再生したか
            if (IsZapPlayEndTime(currentPosition))
            {
                this.Stop();
                StopMusicPlaybackEvent(PlaybackStopState.MediaEnded, null);
            }
        }

        /// <summary>
        /// Handles the qtEventMovieDidEnd listener registered in GetMediaInfo. Other event IDs fall
        /// through with nothing done.
        /// </summary>
        private void axQTControl_QTEvent(object sender, AxQTOControlLib._IQTControlEvents_QTEventEvent e)
        {
            int eventID = e.eventID;

            switch (eventID)
            {
                case (int)QTOLibrary.QTEventIDsEnum.qtEventMovieDidEnd:
                    // クイックタイムコントロールの再生終了イベントを受けて再生を停止する

                    // 再生終了
                    Stop();
                    StopMusicPlaybackEvent(PlaybackStopState.MediaEnded, null);
                    break;
            }
        }

        /// <summary>
        /// Sends the position and the stored duration, both in seconds. The event arguments are
        /// built only when there is a subscriber.
        /// </summary>
        private void CurrentPositionChangedEvent(int currentPosition)
        {
            if (OnCurrentPositionChanged != null)
            {
                CurrentPositionChangedEventArgs e = new CurrentPositionChangedEventArgs(currentPosition, _duration);

                OnCurrentPositionChanged(this, e);
            }
        }

        private void StopMusicPlaybackEvent(PlaybackStopState state, Object userData)
        {
            if (OnStopMusicPlayback != null)
            {
                StopMusicPlaybackEventArgs e = new StopMusicPlaybackEventArgs(state, userData);

                OnStopMusicPlayback(this, e);
            }
        }
        #endregion

        #region ZapPlaybackTime

        /// <summary>
        /// Returns true only in zap mode, once now passes _zapTime + _zapPlaybackTime. The test is
        /// strict, so with 60 and 30 the position 90 still plays and 91 ends. Before that point it
        /// applies the fade volume for _playingTime. It skips this when muted, or when the fade is
        /// neither running nor due to start.
        /// </summary>
        private bool IsZapPlayEndTime(int now)
        {
            if (_IsZapPlay)
            {
                if ((_zapTime + _zapPlaybackTime) < now)
                {
                    return true;
                }

                if (_volumeControl.IsMute)
                {
                    return false;
                }
                if (!_volumeControl.isFading() && !_volumeControl.isStart(_playingTime))
                {
                    return false;
                }
                setQtVolume(_volumeControl.getVolume(_playingTime));
            }
            return false;
        }


        #endregion

        #region setQtVolume
        /// <summary>
        /// Takes a percentage and writes it as a fraction, so 75 becomes 0.75. Values above 100 are
        /// ignored, and so are calls made before a file is loaded.
        /// </summary>
        private void setQtVolume(uint volume)
        {
            if (100 < volume)
            {
                return;
            }
            if (!IsReady)
            {
                return;
            }
            this.axQTControl.Movie.AudioVolume = (float)volume / 100;
        }
        #endregion

        /// <summary>
        /// User volume from 0 to 100 as clamped by Volume. It is passed to _volumeControl together
        /// with the play time to get the level that is applied.
        /// </summary>
        private uint _originalVolume;
        /// <summary>
        /// Play position in milliseconds, set by the timer, SeekTime, ZapPlay and Stop. It is used
        /// to look up the fade volume.
        /// </summary>
        private uint _playingTime;

        #region GetMediaInfo

        private string _prevFilePath = string.Empty;
        /// <summary>
        /// When CheckMovie accepts the path it selects _qtVideo, otherwise _qtSound. When the
        /// selection changes, the control being left is unloaded first by clearing its URL. The
        /// duration is stored and the end-of-movie listener registered only when the loaded control
        /// exposes a Movie. IsReady and the result are true only in that case.
        /// </summary>
        private bool GetMediaInfo(string filePath, int duration)
        {
            bool result = false;

            if (!this.IsAvailable)
            {
                IsReady = false;
                return result;
            }


            // Read before switching, so it holds the URL of the control being left.
            string old = this.axQTControl.URL;

            IAvailableChecker availChecker = AvailableMap.Default["11JJN"];
            if (availChecker.CheckMovie(filePath))
            {
                if (this.axQTControl != this._qtVideo)
                {
                    if (!string.IsNullOrEmpty(old))
                    {
                        this.axQTControl.URL = string.Empty;
                    }
                    this.axQTControl = this._qtVideo;
                }
            }
            else
            {
                if (this.axQTControl != this._qtSound)
                {
                    if (!string.IsNullOrEmpty(old))
                    {
                        this.axQTControl.URL = string.Empty;
                    }
                    this.axQTControl = this._qtSound;
                }
            }

            // For _qtVideo, setting URL also drops the cached movie wrapper, so the Movie read
            // below wraps the new file.
            this.axQTControl.URL = filePath;
            if (this.axQTControl.Movie != null)
            {
                _prevFilePath = filePath;
                _duration = duration;

                // クイックタイムコントロールに渡した楽曲の再生終了を通知するためのイベント
                // 操作：1835363940， 再生種別：1937006964   
                // EventListenersクラス
                // Add（<qtEventClassesEnum>,<qtEventIDsEnum>,<汎用フラグ>,<特定のイベントの指定Object>)
                this.axQTControl.Movie.EventListeners.Add(
                    QTOLibrary.QTEventClassesEnum.qtEventClassStateChange,
                    QTOLibrary.QTEventIDsEnum.qtEventMovieDidEnd,
                    0,
                    null);              // NULL指定

                result = true;
                IsReady = true;
            }
            else
            {
                IsReady = false;
                result = false;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Converts seconds to movie units, so 10 s at TimeScale 600 becomes 6000.
        /// </summary>
        private void SetSeekTime(int seekTime)
        {
            if (this.IsReady)
            {
                this.axQTControl.Movie.Time = seekTime * this.axQTControl.Movie.TimeScale;
            }
        }

        #region PlayerControl

        internal bool IsAvailable
        {
            get { return _IsAvailable; }
        }

        /// <summary>
        /// Returns null when construction failed. QuickTimeVersion below returns 0 in that case.
        /// </summary>
        internal string Version
        {
            get
            {
                if (!this.IsAvailable)
                {
                    return null;
                }

                // 1.0Ver： 2008/07/09 CHG
                return this.axQTControl.Version;
            }
        }

        internal int QuickTimeVersion
        {
            get
            {
                if (!this.IsAvailable)
                {
                    return 0;
                }

                // 1.0Ver： 2008/07/09 CHG
                return this.axQTControl.QuickTimeVersion;
            }
        }

        /// <summary>
        /// Applies the volume for the current play time and the user level first, then plays at
        /// rate 1.0 and starts the position timer.
        /// </summary>
        internal void Play()
        {
            if (this.IsReady)
            {
                setQtVolume(_volumeControl.getVolume(_playingTime, _originalVolume));

                this.axQTControl.Movie.Play(1.0);

                _updateTimer.Start();
            }
        }

        /// <summary>
        /// Stops the timer, rewinds to 0, resets the fade at play time 0 and reports position 0.
        /// _IsZapPlay is cleared even when no file is loaded.
        /// </summary>
        internal void Stop()
        {
            if (this.IsReady)
            {
                _updateTimer.Stop();

                this.axQTControl.Movie.Stop();
                this.axQTControl.Movie.Time = 0;

                _playingTime = 0;
                resetVolumeFade(_playingTime, _originalVolume);

                CurrentPositionChangedEvent(0);
            }
            _IsZapPlay = false;
        }

        internal void Pause()
        {
            if (this.IsReady)
            {
                _updateTimer.Stop();
                this.axQTControl.Movie.Pause();
            }
        }

        /// <summary>
        /// Replays the zap window last stored by SetFileInfo, ZapPlay or ChangeZapTime.
        /// </summary>
        internal void ZapPlay()
        {
            if (this.IsReady)
            {
                this.ZapPlay(_zapTime, _zapPlaybackTime);
            }
        }

        /// <summary>
        /// A negative argument keeps the stored value, so ZapPlay(-1, 20) changes only the length.
        /// Example: with 60 and 30 it sets _playingTime to 60000 ms and starts the fade with start
        /// 60000 ms and duration 30000 ms. It then seeks to 60 s and plays, and the timer ends
        /// playback after position 90.
        /// </summary>
        internal void ZapPlay(int zapTime, int zapPlaybackTime)
        {
            if (this.IsReady)
            {
                if (zapTime >= 0)
                {
                    _zapTime = zapTime;
                }
                if (zapPlaybackTime >= 0)
                {
                    _zapPlaybackTime = zapPlaybackTime;
                }
                if (this.IsReady)
                {
                    _playingTime = (uint)(_zapTime * 1000);
                    initializeVolumeFade((uint)(_zapTime * 1000), (uint)(_zapPlaybackTime * 1000), _playingTime, _originalVolume);

                    SetSeekTime(_zapTime);
                    this.axQTControl.Movie.Play(1.0);

                    _IsZapPlay = true;

                    _updateTimer.Start();
                }
            }
        }

        /// <summary>
        /// Arms the fade for a window given in milliseconds and applies, at once, the volume it
        /// gives for currentTime.
        /// </summary>
        private void initializeVolumeFade(uint startTime, uint durationTime, uint currentTime, uint volume)
        {
            _volumeControl.startFade(startTime, durationTime, volume);
            setQtVolume(_volumeControl.getVolume(currentTime));
        }

        /// <summary>
        /// Cancels the fade and applies the plain volume for currentTime and the given level.
        /// </summary>
        private void resetVolumeFade(uint currentTime, uint volume)
        {
            _volumeControl.resetFade();
            setQtVolume(_volumeControl.getVolume(currentTime, volume));
        }

        /// <summary>
        /// Setting true arms the fade for the stored window at the current play time, and setting
        /// false cancels it. Neither starts, stops nor seeks playback.
        /// </summary>
        public bool IsZapPlay
        {
            get { return _IsZapPlay; }
            set
            {
                if (value)
                {
                    initializeVolumeFade((uint)(_zapTime * 1000), (uint)(_zapPlaybackTime * 1000), _playingTime, _originalVolume);
                }
                else
                {
                    resetVolumeFade(_playingTime, _originalVolume);
                }

                _IsZapPlay = value;
            }
        }

        /// <summary>
        /// Unlike Stop, it raises OnStopMusicPlayback with UserStop. This happens whenever
        /// construction succeeded, even with no file loaded.
        /// </summary>
        public void Reset()
        {
            if (this.IsAvailable)
            {
                this._updateTimer.Stop();
                this.Stop();
                StopMusicPlaybackEvent(PlaybackStopState.UserStop, null);
            }
        }

        /// <summary>
        /// Stores the new window even outside zap mode. In zap mode the fade is re-armed for the
        /// new window at the current play time, without seeking.
        /// </summary>
        internal void ChangeZapTime(int zapTime, int zapPlaybackTime)
        {
            ResetFadeInOutVolume();

            _zapTime = zapTime;
            _zapPlaybackTime = zapPlaybackTime;
            if (this._IsZapPlay)
            {
                initializeVolumeFade((uint)(zapTime * 1000), (uint)(zapPlaybackTime * 1000), this._playingTime, this._originalVolume);
            }
        }
        #endregion

        /// <summary>
        /// Clamps the value to 0..100 before storing it, so 150 becomes 100 and -5 becomes 0.
        /// Before a file is loaded the write to the movie is ignored, but the value is kept for
        /// Play.
        /// </summary>
        internal int Volume
        {
            get { return (int)_originalVolume; }
            set
            {
                if (value > 100)
                    _originalVolume = 100;
                else if (value < 0)
                    _originalVolume = 0;
                else
                    _originalVolume = (uint)value;

                setQtVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
            }
        }

        /// <summary>
        /// The mute state lives in _volumeControl. Setting it is ignored until a file is loaded.
        /// </summary>
        internal bool VolumeMute
        {
            get
            {
                return _volumeControl.IsMute;
            }
            set
            {
                if (this.IsReady)
                {
                    _volumeControl.IsMute = value;
                    setQtVolume(_volumeControl.getVolume(_playingTime, _originalVolume));
                }
            }
        }

        /// <summary>
        /// Takes seconds and clamps them to _duration. With a duration of 200, a value of 250 seeks
        /// to 200 and sets _playingTime to 200000 ms.
        /// </summary>
        internal int SeekTime
        {
            set
            {
                if (this.IsReady)
                {
                    uint time = (uint)_duration;

                    if (_duration < value)
                    {
                        SetSeekTime(_duration);
                    }
                    else
                    {
                        SetSeekTime(value);
                        time = (uint)value;
                    }

                    _playingTime = time * 1000;             //ミリ秒
                }
            }
        }

        /// <summary>
        /// Divides by movie units per millisecond, so 1200 at scale 600 gives 1200 / 0.6 = 2000. A
        /// scale of zero yields 0.
        /// </summary>
        private uint transQtMovieTimeToMsec(float qtTime, float scale)
        {
            if (scale == 0)
            {
                return 0;
            }
            return (uint)(qtTime / (scale / 1000.0));
        }

        /// <summary>
        /// The zap values are stored only when construction succeeded and the path is non-null,
        /// even if loading then fails. It returns false when construction failed, the path is null
        /// or no movie opened.
        /// </summary>
        public bool SetFileInfo(string filePath, int zapTime, int zapPlaybackTime, int duration)
        {
            bool isOk = false;

            if (this.IsAvailable && filePath != null)
            {
                _zapTime = zapTime;
                _zapPlaybackTime = zapPlaybackTime;

                isOk = GetMediaInfo(filePath, duration);
            }

            return isOk;
        }

        public void ResetFadeInOutVolume()
        {
        }

        /// <summary>
        /// Position reports carry seconds. Stop reports carry a PlaybackStopState and user data,
        /// which is null in every call here.
        /// </summary>
        internal delegate void CurrentPositionChangedEventHandler(object sender, CurrentPositionChangedEventArgs e);
        internal delegate void StopMusicPlaybackEventHandler(object sender, StopMusicPlaybackEventArgs e);
    }
}
