/*
 * Holds one song's fingerprint and connection settings. Exec sends a track request carrying the
 * fingerprint code and its tag fields and stores the XML reply, which GetResult returns.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml;

using AMG.Lasso;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// Fingerprintによるトラック情報の取得タスク
    /// </summary>
    public class TrackLookupTask
    {
        private readonly EventWaitHandle evRunning;
        private readonly string server;
        private readonly string sak;
        private readonly CultureInfo culture;
        private readonly Fingerprint fp;
        public readonly string songID;
        public object Tag;
        public object requestControlObject;
        /// <summary>
        /// Null until Exec completes. If Send throws, the exception reaches Exec's caller and this
        /// field keeps its previous value.
        /// </summary>
        private XmlDocument result;

        public TrackLookupTask(EventWaitHandle evRunning, string server, string sak, CultureInfo culture, string songID, Fingerprint fp)
        {
            this.evRunning = evRunning;
            this.server = server;
            this.sak = sak;
            this.culture = culture;
            this.songID = songID;
            this.fp = fp;
        }

        public void Exec(int requestID, object userParams)
        {
            // Blocks until the run handle is set and the reply arrives. TrackNumber and Bitrate
            // are sent as their ToString text, and null string fields go out as empty values.
            result = LassoRequest.Send(evRunning, server, sak, culture, "track",
                "fingerprint", fp.Code, "album", fp.Album, "artist", fp.Artist, "song", fp.Song,
                "releaseDate", fp.ReleaseDate, "trackNumber", fp.TrackNumber.ToString(),
                "fileName", fp.FileName, "bitrate", fp.Bitrate.ToString());
        }

        public XmlDocument GetResult()
        {
            return result;
        }
    }
}
