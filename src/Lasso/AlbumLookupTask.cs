/*
 * Holds the parameters for one album request and runs it on demand. Exec sends either an album-ID
 * or a track-ID request through LassoRequest and stores the document, which GetResult returns.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// アルバム情報の取得タスク。アルバムIDで1件、またはトラックIDでそのトラックを含むアルバムを最大 maxResponses 件。
    /// </summary>
    public class AlbumLookupTask
    {
        private readonly EventWaitHandle evRunning;
        private readonly string server;
        private readonly string sak;
        private readonly CultureInfo culture;
        public readonly string albumID;
        public readonly string trackID;
        /// <summary>
        /// Set this before Exec to allow more than one album in the response, for example when a
        /// track appears on several albums.
        /// </summary>
        public int maxResponses = 1;
        public object requestControlObject;
        private XmlDocument result;

        public AlbumLookupTask(EventWaitHandle evRunning, string server, string sak, CultureInfo culture, string albumID)
        {
            this.evRunning = evRunning;
            this.server = server;
            this.sak = sak;
            this.culture = culture;
            this.albumID = albumID;
        }

        public AlbumLookupTask(EventWaitHandle evRunning, string server, string sak, CultureInfo culture, string songID, string trackID)
            : this(evRunning, server, sak, culture, null)
        {
            this.trackID = trackID;
        }

        public void Exec(int requestID, object userParams)
        {
            // The choice depends only on trackID. The album-ID constructor leaves it null, and the
            // track constructor sets it and leaves albumID null.
            if (this.trackID == null)
            {
                result = LassoRequest.Send(evRunning, server, sak, culture, "album", "albumID", albumID, "maxResponses", maxResponses.ToString());
            }
            else
            {
                result = LassoRequest.Send(evRunning, server, sak, culture, "album", "trackID", trackID, "maxResponses", maxResponses.ToString());
            }
        }

        /// <summary>
        /// This returns null until Exec has completed.
        /// </summary>
        public XmlDocument GetResult()
        {
            return result;
        }
    }
}
