// Stand-in for the online Lasso lookup service: the disc TOC lookup of the flash update (/toc?toc=).
// A catalogue disc names its TOC in <toc> (the AMG TOC string: the track offsets and the lead-out,
// separated by spaces), next to <mediaNumber> and <tracks count="N">.
using System.Collections.Generic;
using System.Xml;

namespace LassoLocal
{
    public partial class LassoLocalServer
    {
        /// <summary>Every album with a disc of that TOC, holding only that disc.</summary>
        private List<XmlNode> FindToc(string toc)
        {
            List<XmlNode> list = new List<XmlNode>();
            foreach (XmlNode disc in catalogue.SelectNodes("/catalogue/album/discs/disc"))
            {
                XmlNode tocNode = disc.SelectSingleNode("toc");
                if (tocNode != null && tocNode.InnerText == toc)
                {
                    XmlNode album = disc.SelectSingleNode("ancestor::album").CloneNode(true);
                    XmlNode discs = album.SelectSingleNode("discs");
                    discs.RemoveAll();
                    discs.AppendChild(disc.CloneNode(true));
                    list.Add(album);
                }
            }
            return list;
        }
    }
}
