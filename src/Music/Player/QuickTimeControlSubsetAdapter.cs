/*
 * Adapts an AxQTControl to IQTControlProxy so it can be used where the hosted sound control is
 * used. The QTEvent event, the initialize calls and the URL, Version and QuickTimeVersion members
 * forward to the attached control. Movie returns a cached MovieAdapter around the control's
 * QTMovie. That adapter is built on first access after Attach or a URL change, and it wraps the
 * movie's event listener collection. Attach and Detach swap the wrapped control and return the
 * previous one.
 */
using System;

namespace Zalnodor.Music.Player
{
    using QTOLibrary;
    using AxQTOControlLib;
    using Zalnodor.Music.File;

    class QuickTimeControlSubsetAdapter : IQTControlProxy
    {
        AxQTOControlLib.AxQTControl _qt;
        /// <summary>
        /// Wrapper for the current movie. Attach and the URL setter reset it to null so that the
        /// next Movie access wraps the control's current QTMovie.
        /// </summary>
        MovieAdapter _cashedMovie;

        public QuickTimeControlSubsetAdapter()
        {

        }
        public QuickTimeControlSubsetAdapter(AxQTControl qt)
        {
            this.Attach(qt);
        }

        /// <summary>
        /// Returns the control attached before, or null if there was none.
        /// </summary>
        public AxQTControl Attach(AxQTControl qt)
        {
            AxQTControl old = _qt;
            _qt = qt;
            _cashedMovie = null;
            return old;
        }

        public AxQTControl Detach()
        {
            AxQTControl old = _qt;
            _qt = null;
            return old;
        }

        #region IQTControlProxy メンバ

        public int QuickTimeInitialize()
        {
            return _qt.QuickTimeInitialize();
        }

        public int QuickTimeInitialize(object initOptions, object initFlags)
        {
            return _qt.QuickTimeInitialize(initOptions, initFlags);
        }

        public event AxQTOControlLib._IQTControlEvents_QTEventEventHandler QTEvent
        {
            add { _qt.QTEvent += value; }
            remove { _qt.QTEvent -= value; }
        }

        /// <summary>
        /// Wraps _qt.Movie lazily, so repeated reads return the same adapter and the same listener
        /// adapter until the cache is dropped.
        /// </summary>
        public IQTMovieProxy Movie
        {
            get
            {
                if (_cashedMovie == null)
                {
                    _cashedMovie = new MovieAdapter(_qt.Movie);
                }
                return _cashedMovie;
            }
        }

        public string URL
        {
            get
            {
                return _qt.URL;
            }
            set
            {
                // Cleared before the new URL is set, so that the next Movie read wraps the movie
                // loaded for it.
                _cashedMovie = null;
                _qt.URL = value;
            }
        }

        public string Version
        {
            get
            {
                return _qt.Version;
            }
        }

        public int QuickTimeVersion
        {
            get
            {
                return _qt.QuickTimeVersion;
            }
        }
        #endregion

        /// <summary>
        /// Passes IQTMovieProxy calls straight to the QTMovie it was built with. BeginInit and
        /// EndInit have no movie counterpart and do nothing.
        /// </summary>
        private class MovieAdapter : IQTMovieProxy
        {
            readonly QTMovie _mv;
            readonly EventListenerAdapter _ela;
            public MovieAdapter(QTMovie mv)
            {
                _mv = mv;
                // Built once for each movie wrapper, so EventListeners returns the same object on
                // every read.
                _ela = new EventListenerAdapter(_mv.EventListeners);
            }

            #region IQTMovieProxy メンバ

            public void BeginInit()
            {
                // nothing
            }

            public void EndInit()
            {
                // nothing
            }

            public int Time
            {
                get
                {
                    return _mv.Time;
                }
                set
                {
                    _mv.Time = value;
                }
            }

            public int Duration
            {
                get { return _mv.Duration; }
            }

            public int TimeScale
            {
                get { return _mv.TimeScale; }
            }

            public float AudioVolume
            {
                get
                {
                    return _mv.AudioVolume;
                }
                set
                {
                    _mv.AudioVolume = value;
                }
            }

            /// <summary>
            /// The rate is passed on as given. QTWrapper passes 1.0 for normal speed.
            /// </summary>
            public void Play(object movieRate)
            {
                _mv.Play(movieRate);
            }

            public void Stop()
            {
                _mv.Stop();
            }

            public void Pause()
            {
                _mv.Pause();
            }

            public bool AudioMute
            {
                get
                {
                    return _mv.AudioMute;
                }
                set
                {
                    _mv.AudioMute = value;
                }
            }

            public IQTEventListenersProxy EventListeners
            {
                get { return this._ela; }
            }

            class EventListenerAdapter : IQTEventListenersProxy
            {
                readonly QTEventListeners _el;
                public EventListenerAdapter(QTEventListeners el)
                {
                    _el = el;
                }

                #region IQTEventListenersProxy メンバ

                /// <summary>
                /// Forwards the event class, ID, flags and context unchanged. QTWrapper uses it to
                /// ask for qtEventMovieDidEnd notifications.
                /// </summary>
                public void Add(QTEventClassesEnum eventClass, QTEventIDsEnum eventID, object flags, object context)
                {
                    _el.Add(eventClass, eventID, flags, context);
                }

                #endregion
            }

            #endregion
        }
    }
}
