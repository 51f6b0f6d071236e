/*
 * Builds a GET URL from a server, a method, a key, a language and name/value pairs, sends it once
 * a run handle is signalled, and parses the reply body as XML. Network and parse failures are
 * turned into the application's own exception types, so callers never see the underlying
 * WebException or XmlException from this path.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

using AMG.Lasso;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// Lassoサーバーへの要求(HTTP GET)。応答は dmrResponse XML。
    /// </summary>
    internal static class LassoRequest
    {
        /// <summary>
        /// Used for both the response timeout and the stream read/write timeout, 30 seconds each.
        /// </summary>
        private const int TimeoutMilliseconds = 30000;

        /// <summary>
        /// evRunning がシグナル状態になるまで待ってから server/method?sak=..&amp;lang=..&amp;name=value.. を送信します。
        /// 接続できなければ CommunicationException、エラー応答は LassoServerException、
        /// 時間切れは TimeoutException、読めない応答は UnexpectedErrorException。
        /// </summary>
        internal static XmlDocument Send(EventWaitHandle evRunning, string server, string sak, CultureInfo culture, string method, params string[] nameValues)
        {
            // Blocks the caller, with no timeout, until evRunning is set, so a reset handle holds
            // the request back before any network work starts.
            evRunning.WaitOne();

            StringBuilder url = new StringBuilder();
            // Trailing slashes are trimmed from the server so that exactly one slash comes before
            // the method. Only the two-letter language code is sent, for example ja for ja-JP.
            url.AppendFormat("{0}/{1}?sak={2}&lang={3}", server.TrimEnd('/'), method, Uri.EscapeDataString(sak), culture.TwoLetterISOLanguageName);
            // Arguments are read as name, value pairs. With an odd count the last name is dropped.
            // Values are escaped and a null value is sent as empty, while names are appended as
            // given.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                url.AppendFormat("&{0}={1}", nameValues[i], Uri.EscapeDataString(nameValues[i + 1] ?? string.Empty));
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url.ToString());
            request.Timeout = TimeoutMilliseconds;
            request.ReadWriteTimeout = TimeoutMilliseconds;
            try
            {
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    XmlDocument document = new XmlDocument();
                    document.Load(stream);
                    return document;
                }
            }
            catch (WebException ex)
            {
                // The WebException status decides the type: a timeout and an HTTP error status
                // each get their own exception, and any other status, such as a failed connection,
                // becomes a communication error.
                switch (ex.Status)
                {
                    case WebExceptionStatus.Timeout:
                        throw new TimeoutException(ex.Message, ex);
                    case WebExceptionStatus.ProtocolError:
                        throw new LassoServerException(ex.Message, ex);
                    default:
                        throw new CommunicationException(ex.Message, ex);
                }
            }
            catch (XmlException ex)
            {
                // A body that is not well-formed XML is reported as an unexpected error. The root
                // element is not checked here.
                throw new UnexpectedErrorException(ex.Message, ex);
            }
        }
    }
}
