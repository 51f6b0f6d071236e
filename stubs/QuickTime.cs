// Stand-in for the QuickTime ActiveX control (AxQTOControlLib.AxQTControl) and the QTOControlLib /
// QTOLibrary types its callers use. No sound or picture: a loaded movie keeps a real play state and
// time (TimeScale 600) over the file's real duration (StandIn.MediaClock), keeps volume and mute, and
// raises QTEvent with qtEventMovieDidEnd at the end when that listener was added.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QTOControlLib
{
    public enum BorderStylesEnum { bsNone = 0 }
    public enum QTFullScreenSizingModeEnum { qtFullScreenMovieFitsMonitorMaintainAspectRatio = 3 }
    public enum QTSizingModeEnum { qtMovieFitsControlMaintainAspectRatio = 3 }
}

namespace QTOLibrary
{
    public enum QTEventClassesEnum { qtEventClassStateChange = 1937006964 }
    public enum QTEventIDsEnum { qtEventMovieDidEnd = 1835363940 }

    public class QTEventListeners
    {
        internal bool MovieDidEnd;

        public void Add(QTEventClassesEnum eventClass, QTEventIDsEnum eventID, object flags, object context)
        {
            // Only the movie-did-end state-change listener is recorded here; any other class or ID
            // is ignored, as are the flags and context, whereas QuickTime registers a listener for
            // whatever event it is given.
            if (eventClass == QTEventClassesEnum.qtEventClassStateChange && eventID == QTEventIDsEnum.qtEventMovieDidEnd)
            {
                MovieDidEnd = true;
            }
        }
    }

    public class QTMovie
    {
        readonly StandIn.MediaClock _clock;
        readonly Timer _endTimer = new Timer();
        readonly QTEventListeners _listeners = new QTEventListeners();

        internal QTMovie(string url, Action<int> raise)
        {
            _clock = new StandIn.MediaClock(url);
            AudioVolume = 1f;
            _endTimer.Interval = 50;
            _endTimer.Tick += delegate
            {
                if (_clock.AtEnd)
                {
                    _endTimer.Stop();
                    _clock.Pause();
                    if (_listeners.MovieDidEnd) raise((int)QTEventIDsEnum.qtEventMovieDidEnd);
                }
            };
        }

        internal void Close()
        {
            _endTimer.Stop();
            _endTimer.Dispose();
        }

        public int TimeScale { get { return 600; } }
        public int Duration { get { return (int)(_clock.Duration * TimeScale); } }

        public int Time
        {
            get { return (int)(_clock.Position * TimeScale); }
            set { _clock.Position = (double)value / TimeScale; }
        }

        public float AudioVolume { get; set; }
        public bool AudioMute { get; set; }
        public QTEventListeners EventListeners { get { return _listeners; } }

        /// <summary>
        /// The rate argument is ignored here, whereas QuickTime's Play starts the movie at the
        /// given rate.
        /// </summary>
        public void Play(object rate)
        {
            _clock.Start();
            _endTimer.Start();
        }

        public void Stop()
        {
            _endTimer.Stop();
            _clock.Pause();
        }

        public void Pause()
        {
            Stop();
        }
    }
}

namespace AxQTOControlLib
{
    using QTOLibrary;

    public class _IQTControlEvents_QTEventEvent
    {
        public int eventID;
        public _IQTControlEvents_QTEventEvent(int eventID) { this.eventID = eventID; }
    }

    public delegate void _IQTControlEvents_QTEventEventHandler(object sender, _IQTControlEvents_QTEventEvent e);

    public class AxQTControl : Control, ISupportInitialize
    {
        string _url = string.Empty;
        QTMovie _movie;

        public event _IQTControlEvents_QTEventEventHandler QTEvent;

        public void BeginInit() { }
        public void EndInit() { }

        public int QuickTimeInitialize() { return 0; }
        public int QuickTimeInitialize(object initOptions, object initFlags) { return 0; }

        public QTOControlLib.BorderStylesEnum BorderStyle { get; set; }
        public QTOControlLib.QTFullScreenSizingModeEnum FullScreenSizing { get; set; }
        public QTOControlLib.QTSizingModeEnum Sizing { get; set; }
        public bool MovieControllerVisible { get; set; }

        /// Stand-in version string and number (major version in the top byte).
        public string Version { get { return "7.0"; } }
        public int QuickTimeVersion { get { return 7 << 24; } }

        public QTMovie Movie { get { return _movie; } }

        public string URL
        {
            get { return _url; }
            set
            {
                if (_movie != null) _movie.Close();
                _movie = null;
                _url = value ?? string.Empty;
                if (_url.Length != 0)
                {
                    try
                    {
                        _movie = new QTMovie(_url, raise);
                    }
                    catch (Exception)
                    {
                        // A file that cannot be opened leaves Movie null.
                    }
                }
            }
        }

        void raise(int eventID)
        {
            if (QTEvent != null) QTEvent(this, new _IQTControlEvents_QTEventEvent(eventID));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _movie != null) _movie.Close();
            base.Dispose(disposing);
        }
    }
}
