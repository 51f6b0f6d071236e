/*
 * Holds the parameters for one performer request. Exec sends it through LassoRequest and keeps the
 * response document for GetResult.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// アーティスト(パフォーマー)情報の取得タスク
    /// </summary>
    public class ArtistLookupTask
    {
        private readonly EventWaitHandle evRunning;
        private readonly string server;
        private readonly string sak;
        private readonly CultureInfo culture;
        public readonly string artistID;
        public object requestControlObject;
        private XmlDocument result;

        public ArtistLookupTask(EventWaitHandle evRunning, string server, string sak, CultureInfo culture, string artistID)
        {
            this.evRunning = evRunning;
            this.server = server;
            this.sak = sak;
            this.culture = culture;
            this.artistID = artistID;
        }

        public void Exec(int requestID, object userParams)
        {
            // The request type is "performer" with the ID under the "performerID" key;
            // ArtistLookupUtility checks which IDs fit that form.
            result = LassoRequest.Send(evRunning, server, sak, culture, "performer", "performerID", artistID);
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
