/*
 * Plays one media file at a time through one of three engines: a Windows Media Player wrapper, a
 * QuickTime wrapper or an XAudio2 streaming player. SetPlayFileInfo must run first, because it
 * picks the engine from the file extension and stores it in _playingEngine. Play, Pause, Stop, the
 * zap (サビ) playback calls, volume, mute and seek then switch on that field and call only that
 * engine, skipping the engine call when it is Unknown. Play state lives in _playState and changes
 * only through PlayStateChange, which raises OnPlayStateChanged. Position and stop events from all
 * three engines are forwarded to this class's own events, and file changes are announced later
 * through ChangePlayFileInfo.
 */
using System;
using System.IO;
using Zalnodor.Utility;
using Zalnodor.ME.ExInterface.Player;

namespace Zalnodor.Music.Player
{
    public class MusicPlayer
    {
        public delegate void PlayStateChnagedEventHandler(object sender, PlayStateChangedEventArgs e);
        public event PlayStateChnagedEventHandler OnPlayStateChanged;

        public delegate void StopMusicPlaybackEventHandler(object sender, StopMusicPlaybackEventArgs e);
        public event StopMusicPlaybackEventHandler OnStopMusicPlayback;

        public delegate void CurrentPositionChangedEventHandler(object sender, CurrentPositionChangedEventArgs e);
        public event CurrentPositionChangedEventHandler OnCurrentPositionChanged;

        public delegate void PlayerErrorHander(object sender, MusicLibraryType type, MusicLibraryError reason);
        /// <summary>
        /// Starts with an empty delegate so it can be raised without a null check; only the
        /// streaming player's OnPlayerError is wired to it.
        /// </summary>
        public event PlayerErrorHander OnErrorHappened = delegate { };

        private WMPWrapper wmpWrapper;
        private QTWrapper qtWrapper;
        /// <summary>
        /// The XAudio2 streaming engine, chosen for the extensions in the EXT_FOR_STREAMING_PLAYER
        /// row of _extensions.
        /// </summary>
        private IStreamingPlayer _player;

        /// <summary>
        /// Engine chosen by CheckMediaType in SetPlayFileInfo; every playback member switches on
        /// it.
        /// </summary>
        private MusicLibraryType _playingEngine;
        /// <summary>
        /// Set true by a QuickTime load and false by a WMP load, and left unchanged by a streaming
        /// load; SetPlayFileInfo reads it to decide which wrapper to reset, and PlayStateChange
        /// uses it to tag events.
        /// </summary>
        private bool _IsQuickTime = false;

        private PlayState _playState;
        /// <summary>
        /// Length of the current file as passed to SetPlayFileInfo; the zap calls clamp their
        /// lengths against it.
        /// </summary>
        private int _duration;

        /// <summary>
        /// Set only in CreateMediaWrapperModule; these flags, not the wrappers' IsAvailable, decide
        /// WMP and QuickTime selection in CheckMediaType and in IsPlayerAvailable.
        /// </summary>
        private bool _IsQuickTimeAvailable = false;
        private bool _IsWmpAvailable = false;

        /// <summary>
        /// Remembered mute setting; SetVolumeMute pushes it to the engine chosen by each successful
        /// load.
        /// </summary>
        private bool _volumeMute = false;  

        public event EventHandler ChangePlayFileInfo = delegate { };
        /// <summary>
        /// Snapshot of the arguments last passed to SetPlayFileInfo, or the Empty sentinel after
        /// Reset.
        /// </summary>
        public class PlayFileInfo
        {            
            /// <summary>
            /// Shared sentinel with an empty path and zero numbers, published by Reset.
            /// </summary>
            public readonly static PlayFileInfo Empty = new PlayFileInfo();
            /// <summary>
            /// Compares by reference, so only the shared Empty instance counts as empty; an
            /// instance built with an empty path does not.
            /// </summary>
            public bool IsEmpty { get { return this == Empty; } }
            public readonly string FilePath = string.Empty;
            public readonly int ZapTime;
            public readonly int ZapPlaybackTime;
            public readonly int Duration;
            public readonly int Volume;
            private PlayFileInfo() { }
            internal  PlayFileInfo(string filePath,int zapTime,int zapPlaybackTime,int duration,int volume)
            {
                this.FilePath = filePath;
                this.ZapTime = zapTime;
                this.ZapPlaybackTime = zapPlaybackTime;
                this.Duration = duration;
                this.Volume = volume;
            }
        }
        /// <summary>
        /// Replaced only inside the delayed callback in setupFireChangeFileInfo, so GetPlayFileInfo
        /// returns the previous value until that callback runs.
        /// </summary>
        private PlayFileInfo _playFileInfo = PlayFileInfo.Empty;
        /// <summary>
        /// -1 means no zap range stored yet; ZapPlay(int, int) keeps the stored value whenever it
        /// receives a negative one.
        /// </summary>
        private int _zapTime = -1;
        private int _zapPlaybackTime = -1;
        private IDelayInvoker _delayFireChangeFileInfo = new DelayInvokerTimerImpl();
        private const uint EXT_FOR_WMP = 0;
        private const uint EXT_FOR_QT = 1;
        private const uint EXT_FOR_STREAMING_PLAYER = 2;

        /// <summary>
        /// CheckMediaType reads the EXT_FOR_STREAMING_PLAYER row through isSongFile; entries are
        /// lowercase and include the leading dot, matching Path.GetExtension output after ToLower.
        /// </summary>
        private string[][] _extensions = 
                                    { new string[] {".mp3",".wma",".wav"}, new string[] {".m4a"},
                                new string[] {".flac",".fla"}
                                  };
        
        public MusicPlayer()
        {
            // All three engines are built before subscribing, since the handlers below attach to
            // their events. A stop event from any engine sets Stopped and is forwarded, whichever
            // engine is current.
            CreateMediaWrapperModule();
            wmpWrapper.OnCurrentPositionChanged += (sender, e) => CurrentPositionChangeEvnet(e);
            wmpWrapper.OnStopMusicPlayback += (sender, e) =>
            {
                PlayStateChange(PlayState.Stopped);
                StopMusicPlaybackEvnet(e);
            };
            qtWrapper.OnCurrentPositionChanged += (sender, e) => CurrentPositionChangeEvnet(e);
            qtWrapper.OnStopMusicPlayback += (sender, e) =>
            {
                PlayStateChange(PlayState.Stopped);
                StopMusicPlaybackEvnet(e);
            };

            _player.OnCurrentPositionChanged += (sender, e) => CurrentPositionChangeEvnet(e);
            _player.OnStopMusicPlayback += (sender, e) =>
            {
                PlayStateChange(PlayState.Stopped);
                StopMusicPlaybackEvnet(e);
            };
            _player.OnPlayerError += (sender,type,reason) => OnErrorHappened(sender, type, reason);

            // Raises OnPlayStateChanged only if _playState did not already hold NotReady.
            PlayStateChange(PlayState.NotReady);
        }

        /// <summary>
        /// Creates every engine unconditionally; only the availability flags depend on what is
        /// installed. Always returns true.
        /// </summary>
        private bool CreateMediaWrapperModule()  
        {
            qtWrapper = new QTWrapper();
            if (qtWrapper.IsAvailable)
            {
                int versionInfo = qtWrapper.QuickTimeVersion;
                // QuickTime counts as usable only when its reported version value is at least 7 <<
                // 24 (0x07000000); an available wrapper with a lower value leaves
                // _IsQuickTimeAvailable false.
                if (versionInfo >= (7 << 24))
                {
                    _IsQuickTimeAvailable = true;
                }                
            }
            
            wmpWrapper = new WMPWrapper();
            if (wmpWrapper.IsAvailable)
            {
                _IsWmpAvailable = true;
            }

            // create Streaming player
            _player = new XAudio2.XAudio2Player();
            
            return true;
        }

        #region Event
        /// 再生ﾎﾟｼﾞｼｮﾝの更新ﾘｽﾅｰです
        /// </summary>
        private void CurrentPositionChangeEvnet(CurrentPositionChangedEventArgs e)
        {
            // The null check is needed because this event, unlike OnErrorHappened, has no default
            // handler.
            if (OnCurrentPositionChanged != null)
            {
                OnCurrentPositionChanged(this, e);
            }
        }

        /// <summary>
        /// 再生終了ﾘｽﾅｰです
        /// </summary>
        private void StopMusicPlaybackEvnet(StopMusicPlaybackEventArgs e)
        {
            if (OnStopMusicPlayback != null)
            {
                // PlayStateChange acts only on an actual change, so this call raises nothing when
                // the engine handler in the constructor has already set Stopped.
                PlayStateChange(PlayState.Stopped);
                OnStopMusicPlayback(this, e);
            }
        }

        /// <summary>
        /// Play State Change
        /// </summary>
        /// <param name="newState"></param>
        private bool PlayStateChange(PlayState newState)
        {
            // Raises OnPlayStateChanged only when the state really changes, so repeated calls with
            // the same state are silent. The library type in the event is QuickTime when
            // _IsQuickTime is set and WindowsMediaPlayer otherwise. Returns whether a change
            // happened.
            bool changed = false;

            if (_playState != newState)
            {
                _playState = newState;
                if (OnPlayStateChanged != null)
                {
                    PlayStateChangedEventArgs e = new PlayStateChangedEventArgs(_playState,(this._IsQuickTime)?MusicLibraryType.QuickTime : MusicLibraryType.WindowsMediaPlayer);
                    OnPlayStateChanged(this, e);
                }

                changed = true;
            }

            return changed;
        }

        #endregion

        #region methods

        /// <summary>
        /// 指定の再生ﾌｧｲﾙ
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private bool IsExists(string filePath)
        {
            // Returns the result of File.Exists, which is false for null or empty paths as well as
            // missing files.
            if (System.IO.File.Exists(filePath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses the engine from the extension alone, lowercased so ".MP3" matches. Audio types
        /// map to an engine only if it is available; otherwise the checks fall through, so ".mp3"
        /// with WMP missing ends as Unknown. The video types .wmv, .avi and .mp4 are mapped without
        /// any availability check. Null, empty or extensionless paths give Unknown.
        /// </summary>
        private MusicLibraryType CheckMediaType(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return MusicLibraryType.Unknown;

            string ext = Path.GetExtension(filePath).ToLower();

            if (ext.Equals(".mp3") || ext.Equals(".wma") || ext.Equals(".wav"))
            {
                if (_IsWmpAvailable)
                {
                    return MusicLibraryType.WindowsMediaPlayer;
                }
            }

            if (ext.Equals(".m4a"))
            {
                if (_IsQuickTimeAvailable)
                {
                    return MusicLibraryType.QuickTime;
                }
            }
            
            if (isSongFile(ext, _extensions[EXT_FOR_STREAMING_PLAYER]))
            {
                if (_player.IsAvailable)
                {
                    return MusicLibraryType.StreamingPlayer;
                }
            }

            if (ext == ".wmv")
            {
                return MusicLibraryType.WindowsMediaPlayer;
            }

            if ( ext == ".mp4" )
            {
                return MusicLibraryType.QuickTime;
            }

            if ( ext == ".avi" )
            {
                return MusicLibraryType.WindowsMediaPlayer;
            }

            return MusicLibraryType.Unknown;
        }

        /// <summary>
        /// Exact, case-sensitive match against one row of _extensions; the caller passes an already
        /// lowercased extension.
        /// </summary>
        private  bool isSongFile(string fileExtension,string[] extensions)
        {
            for (int i = 0; i < extensions.Length; i++)
            {
                if (fileExtension.Equals(extensions[i]))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Applies the stored mute flag to the current engine, so an engine chosen by a new load
        /// gets the same mute setting.
        /// </summary>
        private void SetVolumeMute()
        {            
            switch (_playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.VolumeMute = _volumeMute;
                    break;
                case MusicLibraryType.QuickTime:
                    qtWrapper.VolumeMute = _volumeMute;
                    break;
                case MusicLibraryType.StreamingPlayer:
                    _player.IsVolumeMute = _volumeMute;
                    break;                
                default:
                    break;
            }
        }

        /// <summary>
        /// Reports the wrapper's own IsAvailable, without the version check that sets
        /// _IsQuickTimeAvailable.
        /// </summary>
        public bool IsQuickTimeAvailable
        {
            get
            {
                return qtWrapper.IsAvailable;
            }
        }

        public bool IsWindowsMediaPlayerAvailable
        {
            get 
            {
                return wmpWrapper.IsAvailable;
            }
        }

        public bool IsStreamingPlayAvailable
        {
            get
            {
                return _player.IsAvailable;
            }
        }

        /// <summary>
        /// Reflects the engine of the last WMP or QuickTime load, not necessarily the current
        /// engine, since a streaming load leaves the flag unchanged.
        /// </summary>
        public bool IsQuickTimeUsed
        {
            get
            {
                if (_IsQuickTime) return true;
                return false;           
            }
        }

        /// <summary>
        /// Play
        /// </summary>
        public void Play()
        {
            // The state is raised before the engine call, so listeners see Playing even when no
            // engine is selected. The wrappers have IsZapPlay cleared before Play, while the
            // streaming player uses the separate SabiPlay call for zap mode.
            PlayStateChange(PlayState.Playing);

            switch (_playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.IsZapPlay = false;
                    wmpWrapper.Play();
                    break;
                case MusicLibraryType.QuickTime:
                    qtWrapper.IsZapPlay = false;
                    qtWrapper.Play();
                    break;
                // streaming Player
                case MusicLibraryType.StreamingPlayer:
                    _player.Play();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
            // As in Play, the state changes first, even when no engine is selected.
            PlayStateChange(PlayState.Stopped);
            switch (_playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.Stop();
                    break;
                case MusicLibraryType.QuickTime:
                    qtWrapper.Stop();
                    break;
                // streaming player
                case MusicLibraryType.StreamingPlayer:
                    _player.Stop();
                    break;
                default:
                    break;
            }
        }

        public void Pause()
        {
            // Any state other than Playing, such as ZapPlaying, Stopped or Ready, becomes
            // ZapPaused.
            if (_playState.Equals(PlayState.Playing))
            {
                PlayStateChange(PlayState.Paused);
            }
            else
            {
                PlayStateChange(PlayState.ZapPaused);
            }

            switch (_playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.Pause();
                    break;
                case MusicLibraryType.QuickTime:
                    qtWrapper.Pause();
                    break;
                // streaming player
                case MusicLibraryType.StreamingPlayer:
                    _player.Pause();
                    break;
                default:
                    break;
            }
        }
                      
        /// <summary>
        /// サビ再生
        /// </summary>
        public void ZapPlay()
        {
            // Starts zap playback with whatever range each engine already holds, for example from
            // SetPlayFileInfo or ChangeZapTime.
            PlayStateChange(PlayState.ZapPlaying);
            switch (_playingEngine)
            {                
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.IsZapPlay = true;
                    wmpWrapper.Play();
                    break;
                case MusicLibraryType.QuickTime:
                    qtWrapper.IsZapPlay = true;
                    qtWrapper.Play();
                    break;
                case MusicLibraryType.StreamingPlayer:
                    _player.SabiPlay();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Clamps a zap length so it does not run past the end. Example: start 170000, length
        /// 20000, duration 180000: 190000 &gt;= 180000 and 180000 &gt;= 170000, so the result is
        /// 10000. If the start lies beyond the duration, say 200000, the length is returned
        /// unchanged.
        /// </summary>
        private int adjustSabiDuration(int sabiStart,int sabiDuration, int duration)
        {
            int result = sabiDuration;
            if (sabiStart + sabiDuration >= duration && duration >= sabiStart)
            {
                result = duration - sabiStart;                
            }
            return result;
        }
        /// <summary>
        /// サビ再生
        /// </summary>
        /// <param name="zapTime"></param>
        /// <param name="zapPlaybackTime"></param>
        public void ZapPlay(int zapTime, int zapPlaybackTime)
        {
            // Clamping uses _duration from the last load.
            zapPlaybackTime = adjustSabiDuration(zapTime, zapPlaybackTime, this._duration);

            
            // Negative arguments keep the previously stored values, so ZapPlay(-1, -1) reuses the
            // last range; both stay -1 if none was ever set.
            if (zapTime >= 0) _zapTime = zapTime;
            if (zapPlaybackTime >= 0) _zapPlaybackTime = zapPlaybackTime;
           
            PlayStateChange(PlayState.ZapPlaying);
            switch (_playingEngine)
            {                
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.ZapPlay(_zapTime, this._zapPlaybackTime);
                    break;
                case MusicLibraryType.QuickTime:
                    qtWrapper.ZapPlay(_zapTime, _zapPlaybackTime);
                    break;
                // Streaming Player
                case MusicLibraryType.StreamingPlayer:

                    // The streaming player receives the range, then its position moves to the zap
                    // start, then SabiPlay runs; the wrappers take both values in a single ZapPlay
                    // call.
                    _player.SetZapTime((uint) _zapTime, (uint) _zapPlaybackTime);
                    _player.PlayPosition = (uint)_zapTime;
                    _player.SabiPlay();                    
                    break;
                default:
                    break;
            }
        }

        public PlayFileInfo GetPlayFileInfo()
        {
            return _playFileInfo;
        }

        /// <summary>
        /// Passes the update of _playFileInfo and the ChangePlayFileInfo event to the delay invoker
        /// with a value of 10, so both happen when it runs the callback, not during this call.
        /// </summary>
        private void setupFireChangeFileInfo(PlayFileInfo info)
        {
            _delayFireChangeFileInfo.Invoke(10, () =>
            {
                _playFileInfo = info;
                this.ChangePlayFileInfo(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Stops the current engine, then sets NotReady and schedules the Empty file info;
        /// _playingEngine is kept, so later playback calls still reach that engine.
        /// </summary>
        public void Reset()
        {
            switch (_playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.Stop();
                    break;
                case MusicLibraryType.QuickTime:
                    qtWrapper.Stop();
                    break;
                case MusicLibraryType.StreamingPlayer:
                    _player.Stop();
                    break;

                default:
                    break;
            }
            PlayStateChange(PlayState.NotReady);
            setupFireChangeFileInfo(PlayFileInfo.Empty);
        }

        /// <summary>
        /// Loads a file. It clamps the zap length against the given duration, picks the engine,
        /// resets the wrapper used before and the streaming player, then hands the file to the new
        /// engine. Returns the wrapper's SetFileInfo result, true for streaming and false for
        /// Unknown.
        /// </summary>
        public bool SetPlayFileInfo(string filePath,int zapTime,int zapPlaybackTime,int duration,int volume)
        {
            
            bool result = false;
            zapPlaybackTime = adjustSabiDuration(zapTime, zapPlaybackTime, duration);
            _playingEngine = CheckMediaType(filePath);
            
            if (_playingEngine == MusicLibraryType.WindowsMediaPlayer)
            {
                // The wrapper to reset is chosen from _IsQuickTime as left by the last load, so it
                // must be read before the flag is reassigned below.
                if (_IsQuickTime)
                {
                    qtWrapper.Reset();
                }
                else
                {
                    wmpWrapper.Reset();
                }
                // The streaming player is reset on every wrapper load, whether or not it was the
                // previous engine.
                _player.Reset();

                _IsQuickTime = false;
                wmpWrapper.Volume = volume;
                _duration = duration;
                result = wmpWrapper.SetFileInfo(filePath, zapTime, zapPlaybackTime, duration);
            }
            else if (_playingEngine == MusicLibraryType.QuickTime)
            {
                if (_IsQuickTime)
                {
                    qtWrapper.Reset();
                }
                else
                {
                    wmpWrapper.Reset();
                }
                _player.Reset();

                _IsQuickTime = true;
                qtWrapper.Volume = volume;
                _duration = duration;                
                result = qtWrapper.SetFileInfo(filePath, zapTime, zapPlaybackTime, _duration);
            }
            else if(_playingEngine == MusicLibraryType.StreamingPlayer)
            {
                // Streaming loads always report success here, and all three engines are reset,
                // whichever was used before.
                result = true;
                resetEngines();
                _duration = duration;
                _player.Volume = (uint) volume;

                _player.SetFileInfo(filePath);
                _player.SetZapTime((uint) zapTime, (uint) zapPlaybackTime);
            }            

            // Only a successful load re-applies mute, moves to Ready and reports position 0 of the
            // new duration; after a failed load the play state stays as it was, and an Unknown
            // file also leaves _duration unchanged.
            if (result)
            {
                SetVolumeMute();
                PlayStateChange(PlayState.Ready);
                
                CurrentPositionChangeEvnet(new CurrentPositionChangedEventArgs(0, duration));                
            }
            // The file info is scheduled for publication even when loading failed.
            setupFireChangeFileInfo(new PlayFileInfo(filePath, zapTime, zapPlaybackTime, duration, volume));

            return result;
        }

        private void resetEngines()
        {
            qtWrapper.Reset();
            wmpWrapper.Reset();
            _player.Reset();
        }

        /// <summary>
        /// Only the two wrappers handle this; for streaming or Unknown it does nothing.
        /// </summary>
        public void ResetFadeInOutVolume()
        {
            switch (_playingEngine)
            {
                case MusicLibraryType.QuickTime:
                    qtWrapper.ResetFadeInOutVolume();
                    break;
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.ResetFadeInOutVolume();
                    break;                
            }
        }

        /// <summary>
        /// Get/Set Music Volume
        /// </summary>
        public int Volume
        {
            get
            {
                // Returns 0 when no engine is selected.
                int volume = 0;
                switch (_playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        volume = wmpWrapper.Volume;
                        break;
                    case MusicLibraryType.QuickTime:
                        volume = qtWrapper.Volume;
                        break;
                    case MusicLibraryType.StreamingPlayer:
                        volume = (int) _player.Volume;
                        break;
                }
                return volume;
            }
            set
            {
                // The streaming player takes an unsigned volume, so the value is cast.
                switch (_playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        wmpWrapper.Volume = value;
                        break;
                    case MusicLibraryType.QuickTime:
                        qtWrapper.Volume = value;
                        break;                    
                    case MusicLibraryType.StreamingPlayer:
                        _player.Volume = (uint) value;
                        break;                    
                    default:
                        break;
                }
            }
        }

        public bool VolumeMute
        {
            get
            {
                return this._volumeMute;
            }
            set
            {
                // Stored even when no engine is selected, so the next successful SetPlayFileInfo
                // applies it through SetVolumeMute.
                this._volumeMute = value;
                switch (_playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        wmpWrapper.VolumeMute = value;
                        break;
                    case MusicLibraryType.QuickTime:
                        qtWrapper.VolumeMute = value;
                        break;
                    case MusicLibraryType.StreamingPlayer:
                        _player.IsVolumeMute = value;
                        break;                    
                    default:
                        break;
                }                
            }
        }

        /// <summary>
        /// シーク
        /// </summary>
        public int SeekPosition
        {
            // Write-only: the wrappers take SeekTime, while the streaming player is repositioned
            // through PlayPosition.
            set
            {
                switch (_playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        wmpWrapper.SeekTime = value;
                        break;
                    case MusicLibraryType.QuickTime:
                        qtWrapper.SeekTime = value;
                        break;  
                    case MusicLibraryType.StreamingPlayer:
                          _player.PlayPosition = (uint)value;
                          break;                  
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// get play state of player
        /// </summary>

        public PlayState PlayState
        {
            get 
            {
                return _playState;
            }
        }

        /// <summary>
        /// 通常再生再開
        /// </summary>
        public void ChangeToNormalPlay()
        {
            // Switches to normal play only while ZapPlaying. The wrappers just have IsZapPlay
            // cleared, with no Play call, while the streaming player is told to Play. In any other
            // state only the state changes, to Paused, with no engine call.
            if (_playState == PlayState.ZapPlaying)
            {
                PlayStateChange(PlayState.Playing);
                switch (_playingEngine)
                {
                    case MusicLibraryType.WindowsMediaPlayer:
                        wmpWrapper.IsZapPlay = false;
                        break;
                    case MusicLibraryType.QuickTime:
                        qtWrapper.IsZapPlay = false;
                        break;
                    case MusicLibraryType.StreamingPlayer:
                        _player.Play();
                        break;                    
                    default:
                        break;
                }
            }
            else
            {
                PlayStateChange(PlayState.Paused);
            }
        }

        /// <summary>
        /// サビ再生スタート
        /// </summary>
        /// <param name="zapTime">サビの開始時間(ms)</param>
        /// <param name="zapPlaybackTime">サビ再生時間(ms)</param>
        public void ChangeToZapPlay(int zapTime, int zapPlaybackTime)
        {
            // Unlike ZapPlay(int, int), this stores the values even when they are negative; it
            // clamps against _duration first.
            zapPlaybackTime = adjustSabiDuration(zapTime, zapPlaybackTime, _duration);
            _zapTime = zapTime;
            _zapPlaybackTime = zapPlaybackTime;
            
            PlayStateChange(PlayState.ZapPlaying);
            switch (_playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.ZapPlay(_zapTime, _zapPlaybackTime);
                    break;
                case MusicLibraryType.QuickTime:
                    qtWrapper.ZapPlay(_zapTime, _zapPlaybackTime);
                    break;
                case MusicLibraryType.StreamingPlayer:
                    _player.SetZapTime((uint) _zapTime, (uint) _zapPlaybackTime);
                    _player.PlayPosition = (uint)_zapTime;
                    _player.SabiPlay();
                    break;                
                default:
                    break;
            }
        }

        /// <summary>
        /// Updates the stored and engine zap range without changing the play state and without any
        /// Play or SabiPlay call.
        /// </summary>
        public void ChangeZapTime(int zapTime, int zapPlaybackTime)
        {
            zapPlaybackTime = adjustSabiDuration(zapTime, zapPlaybackTime, _duration);
            _zapTime = zapTime;
            _zapPlaybackTime = zapPlaybackTime;
            switch (_playingEngine)
            {
                case MusicLibraryType.WindowsMediaPlayer:
                    wmpWrapper.ChangeZapTime(_zapTime, _zapPlaybackTime);
                    break;
                case MusicLibraryType.QuickTime:
                    qtWrapper.ChangeZapTime(_zapTime, _zapPlaybackTime);
                    break;
                case MusicLibraryType.StreamingPlayer:
                        _player.SetZapTime((uint) _zapTime, (uint)_zapPlaybackTime);
                    break;                
                default:
                    break;
            }            
        }

        #endregion

        #region サウンド解放

        /// <summary>
        /// The streaming player is disposed when it reports available. The WMP and QuickTime
        /// wrappers are only reset, and only when their flags from CreateMediaWrapperModule are
        /// set.
        /// </summary>
        public void Dispose()
        {          
            // Streaming Player
            if (_player.IsAvailable)
            {
                _player.Dispose();
            }

            if (_IsWmpAvailable)
            {
                wmpWrapper.Reset();
            }

            if (_IsQuickTimeAvailable)
            {
                qtWrapper.Reset();
            }
        }
        #endregion

        /// <summary>
        /// Decides by encoding name first, case-insensitively: MP3, WMA and WAV need WMP, AAC needs
        /// QuickTime and FLAC needs the streaming player. Other encodings fall back to the
        /// extension, compared case-sensitively and without a leading dot, unlike CheckMediaType.
        /// Example: ("wmv", "WMV") skips the switch and returns the WMP flag, while ("mp4", "aac")
        /// returns the QuickTime flag. Null or empty arguments give false.
        /// </summary>
        public bool IsPlayerAvailable(string ext,string encode)
        {
            if (string.IsNullOrEmpty(ext) || string.IsNullOrEmpty(encode))
            {
                return false;
            }

            switch (encode==null?encode:encode.ToUpper()) 
            {
                case "MP3" : case "WMA" : case "WAV" :
                {
                    return this._IsWmpAvailable;
                }

                case "AAC":
                {
                    return this._IsQuickTimeAvailable;
                }

                case "FLAC":
                {
                    return this._player.IsAvailable;
                }
            }

            if (ext == "wmv" || ext == "avi")
            {
                return this._IsWmpAvailable;
            }

            if (ext == "mp4")
            {
                return this._IsQuickTimeAvailable;
            }

            if (ext == "m4a")
            {
                return this._IsQuickTimeAvailable;
            }
            return false;
        }
    }
}
