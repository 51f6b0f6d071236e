// Stand-in for the online Lasso lookup service (the dmr server the Zalnodor.Lasso tasks call): a small
// HTTP server on 127.0.0.1 that answers from a catalogue file. Catalogue:
//   <catalogue>
//     <fingerprint code="SHA-1 of the file, as sha1sum prints it" trackID="T1"/>
//     <album><albumID/><title/><artistID/><discs><disc><tracks><track><trackID/><title/>...</track>...
//     <performer><performerID/><performerName/></performer>
//   </catalogue>
// Requests: /track?fingerprint=  /album?albumID=  /album?trackID=&maxResponses=  /performer?performerID=
// Answers are <dmrResponse> documents; anything not in the catalogue gets <notFound/>.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace LassoLocal
{
    public partial class LassoLocalServer : IDisposable
    {
        private readonly XmlDocument catalogue = new XmlDocument();
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        /// <summary>port 0 picks a free port.</summary>
        public LassoLocalServer(string cataloguePath, int port)
        {
            catalogue.Load(cataloguePath);
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = string.Format("http://127.0.0.1:{0}", port);
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public string Answer(string method, System.Collections.Specialized.NameValueCollection query)
        {
            List<XmlNode> found = new List<XmlNode>();
            switch (method)
            {
                case "track":
                    foreach (XmlElement fp in catalogue.SelectNodes("/catalogue/fingerprint"))
                    {
                        if (fp.GetAttribute("code") == query["fingerprint"])
                        {
                            found.AddRange(Find("/catalogue/album/discs/disc/tracks/track", "trackID", fp.GetAttribute("trackID"), 1));
                        }
                    }
                    break;
                case "album":
                    int max;
                    if (!int.TryParse(query["maxResponses"], out max) || max < 1)
                    {
                        max = 1;
                    }
                    if (query["albumID"] != null)
                    {
                        found.AddRange(Find("/catalogue/album", "albumID", query["albumID"], max));
                    }
                    else
                    {
                        foreach (XmlNode track in Find("/catalogue/album/discs/disc/tracks/track", "trackID", query["trackID"], int.MaxValue))
                        {
                            XmlNode album = track.SelectSingleNode("ancestor::album");
                            if (found.Count < max && !found.Contains(album))
                            {
                                found.Add(album);
                            }
                        }
                    }
                    break;
                case "toc":
                    found.AddRange(FindToc(query["toc"]));
                    break;
                case "performer":
                    found.AddRange(Find("/catalogue/performer", "performerID", query["performerID"], 1));
                    break;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<dmrResponse count=\"{0}\" xml:space=\"preserve\">", found.Count);
            foreach (XmlNode node in found)
            {
                sb.Append(node.OuterXml);
            }
            if (found.Count == 0)
            {
                sb.Append("<notFound/>");
            }
            sb.Append("</dmrResponse>");
            return sb.ToString();
        }

        private List<XmlNode> Find(string xpath, string idName, string id, int max)
        {
            List<XmlNode> list = new List<XmlNode>();
            foreach (XmlNode node in catalogue.SelectNodes(xpath))
            {
                XmlNode idNode = node.SelectSingleNode(idName);
                if (list.Count < max && idNode != null && idNode.InnerText == id)
                {
                    list.Add(node);
                }
            }
            return list;
        }
    }
}
