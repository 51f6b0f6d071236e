/*
 * Declares the narrow interfaces through which QTWrapper reaches the QuickTime control, its movie
 * and the movie's event listeners, so the wrapper depends only on these members rather than on the
 * control types.
 */
using QTOLibrary;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// QuickTime コントロールのうち QTWrapper が使う部分
    /// </summary>
    interface IQTControlProxy
    {
        int QuickTimeInitialize();
        int QuickTimeInitialize(object initOptions, object initFlags);
        /// <summary>
        /// Uses the delegate type generated for the control's event, so an implementer can forward
        /// the control's own QTEvent unchanged.
        /// </summary>
        event AxQTOControlLib._IQTControlEvents_QTEventEventHandler QTEvent;
        IQTMovieProxy Movie { get; }
        string URL { get; set; }
        string Version { get; }
        int QuickTimeVersion { get; }
    }

    /// <summary>
    /// QTMovie のうち QTWrapper が使う部分
    /// </summary>
    interface IQTMovieProxy
    {
        void BeginInit();
        void EndInit();
        int Time { get; set; }
        int Duration { get; }
        int TimeScale { get; }
        float AudioVolume { get; set; }
        void Play(object movieRate);
        void Stop();
        void Pause();
        bool AudioMute { get; set; }
        IQTEventListenersProxy EventListeners { get; }
    }

    interface IQTEventListenersProxy
    {
        void Add(QTEventClassesEnum eventClass, QTEventIDsEnum eventID, object flags, object context);
    }
}
