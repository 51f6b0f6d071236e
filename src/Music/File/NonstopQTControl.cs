/*
 * Exposes the QuickTime ActiveX control through IQTControlProxy. The explicit interface members
 * forward URL and Movie to a QuickTimeControlSubsetAdapter that wraps this same control.
 */
using Zalnodor.Music.Player;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// 音声再生用の QuickTime コントロール。ムービーは QuickTimeControlSubsetAdapter を通して
    /// IQTControlProxy として扱う。
    /// </summary>
    class NonstopQTControl : AxQTOControlLib.AxQTControl, IQTControlProxy
    {
        private QuickTimeControlSubsetAdapter _adapter;

        public NonstopQTControl()
        {
            _adapter = new QuickTimeControlSubsetAdapter(this);
        }

        IQTMovieProxy IQTControlProxy.Movie
        {
            // Gives null while the control has no movie loaded, so the adapter's movie proxy is
            // handed out only when a movie exists.
            get { return (this.Movie == null) ? null : _adapter.Movie; }
        }

        string IQTControlProxy.URL
        {
            get { return _adapter.URL; }
            set { _adapter.URL = value; }
        }
    }
}
