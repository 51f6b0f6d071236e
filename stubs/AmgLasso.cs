// Stand-in for the AMG Lasso SDK (namespace AMG.Lasso): the track fingerprint, the exceptions the
// lookup tasks report and XMLUtil. The SDK's own fingerprint algorithm is not available; the stand-in
// fingerprint is the SHA-1 of the file's content (what `sha1sum FILE` prints), and the tag fields the
// callers set are sent with it.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Zalnodor.Utility;

namespace AMG.Lasso
{
    /// <summary>Stand-in: a track fingerprint plus the tag fields sent with it.</summary>
    public class Fingerprint
    {
        public readonly string Code;
        public string Album = string.Empty;
        public string Artist = string.Empty;
        public string Song = string.Empty;
        public string ReleaseDate = string.Empty;
        public int TrackNumber;
        public string FileName = string.Empty;
        public int Bitrate;

        public Fingerprint(Stream content)
        {
            using (SHA1 sha = SHA1.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in sha.ComputeHash(content))
                {
                    sb.Append(b.ToString("x2"));
                }
                Code = sb.ToString();
            }
        }
    }

    /// <summary>Stand-in: the server could not be reached.</summary>
    public class CommunicationException : Exception
    {
        public CommunicationException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Stand-in: the server answered with an error.</summary>
    public class LassoServerException : Exception
    {
        public LassoServerException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Stand-in: any other failure of a request.</summary>
    public class UnexpectedErrorException : Exception
    {
        public UnexpectedErrorException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>Stand-in: node value helpers; same rules as Zalnodor.Utility.XmlUtility.</summary>
    public static class XMLUtil
    {
        public static string GetNodeValueIndirect(XmlNode node, string xpath)
        {
            return XmlUtility.GetNodeValueIndirect(node, xpath);
        }

        public static int GetNodeValueIndirect(XmlNode node, string xpath, int defaultValue)
        {
            return XmlUtility.GetNodeValueIndirect(node, xpath, defaultValue);
        }
    }
}
