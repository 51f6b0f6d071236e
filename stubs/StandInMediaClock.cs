// Stand-in for the audio/video output device behind the QuickTime, Windows Media Player and XAudio2
// stand-ins: it makes no sound, but keeps a real clock over the real duration read from the file
// (WAV/MP3/M4A/WMA/AVI headers through TagLibSharp).
using System;
using System.Diagnostics;

namespace StandIn
{
    internal class MediaClock
    {
        readonly Stopwatch _watch = new Stopwatch();
        double _offset;

        /// Seconds.
        public readonly double Duration;

        public MediaClock(string path)
        {
            using (TagLib.File f = TagLib.File.Create(path))
            {
                Duration = f.Properties.Duration.TotalSeconds;
            }
        }

        public bool AtEnd { get { return Position >= Duration; } }

        /// Seconds, clamped to 0..Duration.
        public double Position
        {
            get { return Math.Min(_offset + _watch.Elapsed.TotalSeconds, Duration); }
            set
            {
                _offset = Math.Max(0, Math.Min(value, Duration));
                if (_watch.IsRunning) _watch.Restart(); else _watch.Reset();
            }
        }

        public void Start()
        {
            if (!AtEnd) _watch.Start();
        }

        public void Pause()
        {
            _offset = Position;
            _watch.Reset();
        }
    }
}
