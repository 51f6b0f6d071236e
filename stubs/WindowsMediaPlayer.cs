// Stand-in for the Windows Media Player ActiveX control (AxWMPLib.AxWindowsMediaPlayer) and the
// WMPLib members WMPWrapper and the crossfade preview call. No sound: play state and position follow
// a StandIn.MediaClock over the file's real duration, volume and mute are kept, and PlayStateChange
// reports playing, paused, stopped and media-ended as the control does.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsMediaEnded = 8,
        wmppsReady = 10
    }

    public interface IWMPControls
    {
        void play();
        void pause();
        void stop();
        double currentPosition { get; set; }
    }

    public interface IWMPSettings
    {
        int volume { get; set; }
        bool mute { get; set; }
        bool autoStart { get; set; }
    }

    /// <summary>
    /// IWMPMedia has no members in this stub, unlike WMPLib's, which exposes duration, name and
    /// item info; here currentMedia only tells whether a file is open.
    /// </summary>
    public interface IWMPMedia
    {
    }
}

namespace AxWMPLib
{
    using WMPLib;

    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;
        public _WMPOCXEvents_PlayStateChangeEvent(int newState) { this.newState = newState; }
    }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    public class AxWindowsMediaPlayer : Control, ISupportInitialize, IWMPControls, IWMPSettings, IWMPMedia
    {
        StandIn.MediaClock _clock;
        string _url = string.Empty;
        WMPPlayState _state = WMPPlayState.wmppsUndefined;
        readonly Timer _endTimer = new Timer();

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        public AxWindowsMediaPlayer()
        {
            volume = 50;
            autoStart = true;
            _endTimer.Interval = 50;
            _endTimer.Tick += delegate
            {
                if (_clock != null && _clock.AtEnd)
                {
                    _endTimer.Stop();
                    _clock.Pause();
                    setState(WMPPlayState.wmppsMediaEnded);
                    _clock.Position = 0;
                    setState(WMPPlayState.wmppsStopped);
                }
            };
        }

        public void BeginInit() { }
        public void EndInit() { }

        public string uiMode { get; set; }
        public bool windowlessVideo { get; set; }

        public string URL
        {
            get { return _url; }
            set
            {
                _endTimer.Stop();
                _url = value ?? string.Empty;
                // Opening a file here only reads its duration through TagLib and reports Ready
                // (then Playing if autoStart is set) at once, inside the setter; the real control
                // opens the media asynchronously and also raises transitioning and buffering
                // states, which this stub never raises.
                _clock = _url.Length == 0 ? null : new StandIn.MediaClock(_url);
                setState(_clock == null ? WMPPlayState.wmppsUndefined : WMPPlayState.wmppsReady);
                if (_clock != null && autoStart) play();
            }
        }

        public IWMPControls Ctlcontrols { get { return this; } }
        public IWMPSettings settings { get { return this; } }
        public IWMPMedia currentMedia { get { return _clock == null ? null : this; } }

        public int volume { get; set; }
        public bool mute { get; set; }
        public bool autoStart { get; set; }

        public double currentPosition
        {
            get { return _clock == null ? 0 : _clock.Position; }
            set { if (_clock != null) _clock.Position = value; }
        }

        public void play()
        {
            if (_clock == null) return;
            _clock.Start();
            _endTimer.Start();
            setState(WMPPlayState.wmppsPlaying);
        }

        public void pause()
        {
            if (_clock == null) return;
            _endTimer.Stop();
            _clock.Pause();
            setState(WMPPlayState.wmppsPaused);
        }

        public void stop()
        {
            if (_clock == null) return;
            _endTimer.Stop();
            _clock.Pause();
            _clock.Position = 0;
            setState(WMPPlayState.wmppsStopped);
        }

        void setState(WMPPlayState state)
        {
            if (_state == state) return;
            _state = state;
            if (PlayStateChange != null) PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _endTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
