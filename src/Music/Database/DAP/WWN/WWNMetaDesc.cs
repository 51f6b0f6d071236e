/*
 * Maps style and tone reference IDs to shared ID-and-English-name pairs read from embedded Excel
 * XML spreadsheet resources. Each lookup property loads its table on first use through
 * LoadFromResource and caches it in a static dictionary. All instances therefore share the two
 * tables, and each resource is parsed at most once per process under the common lock.
 * FindMetaGenre and FindMetaTone read those cached tables and substitute a fixed fallback Info
 * when the key is absent.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Zalnodor.Music.Database.DAP.WWN
{
    public class WWNMetaDesc
    {
        /// <summary>
        /// Returned by FindMetaTone for an unknown key; both fields are empty strings.
        /// </summary>
        public static readonly WWNMetaDesc.Info NotFound = new WWNMetaDesc.Info(string.Empty, string.Empty);
        /// <summary>
        /// Returned by FindMetaGenre for an unknown key, so callers get a named genre instead of an
        /// empty one; its ToString gives "[D   111,Other]".
        /// </summary>
        public static readonly WWNMetaDesc.Info OtherGenre = new WWNMetaDesc.Info("D   111", "Other");
        
        /// <summary>
        /// Guards the first load of both tables; the single lock serialises the genre and tone
        /// loads against each other.
        /// </summary>
        private static object oLock = new object();
        /// <summary>
        /// Null until MetaGenre first runs, then maps each d_id_ref value to its Info.
        /// </summary>
        private static Dictionary<string, WWNMetaDesc.Info> dictMetaGenre = null;
        private static Dictionary<string, WWNMetaDesc.Info> dictMetaTone = null;

        /// <summary>
        /// Fields are readonly and set only in the constructor, which lets one instance stand for
        /// several reference IDs in a table.
        /// </summary>
        public class Info 
        {
            public readonly string ID;

            /// <summary>
            /// 名称 英語
            /// </summary>
            public readonly string Name;

            public Info(string id, string name)
            {
                ID = id;
                Name = name;
            }

            public override string ToString()
            {
                return (string.Format("[{0},{1}]", ID, Name));
            }
        }

        private Dictionary<string, WWNMetaDesc.Info> LoadFromResource(string name)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            XmlDocument doc = new XmlDocument();
            // For an assembly named A and name "zalnodor_final_genre.xml", this gives
            // "A.WWN.zalnodor_final_genre.xml", the embedded resource's manifest name.
            string resourceName = string.Format("{0}.WWN.{1}",assembly.GetName().Name, name);
            using (Stream strm = assembly.GetManifestResourceStream(resourceName))
            {
                doc.Load(strm);
            }

            XmlNamespaceManager ns = new XmlNamespaceManager(new NameTable());
            // Rows and cells sit in the Excel XML spreadsheet namespace; the x prefix lets the
            // XPath queries match them.
            ns.AddNamespace("x", "urn:schemas-microsoft-com:office:spreadsheet");
            // Column positions found from the header row; each stays -1 if its name is missing, so
            // the header must carry d_id_ref, d_id and desc.
            int idxRef = -1; 
            int idxID = -1;
            int idxDesc = -1;

            // Rows of every worksheet are gathered into one list; only the first row overall is
            // treated as the header.
            XmlNodeList rows = doc.DocumentElement.SelectNodes("x:Worksheet/x:Table/x:Row", ns);

            // 最初の行は、カラム名だと思われる
            XmlNodeList values = rows[0].SelectNodes("x:Cell/x:Data/text()", ns);
            for (int i=0; i<values.Count; i++)
            {
                if (values[i].Value=="d_id_ref")
                {
                    idxRef = i;
                }
                else if (values[i].Value == "d_id")
                {
                    idxID = i;
                }
                else if (values[i].Value == "desc")
                {
                    idxDesc = i;
                }
            }

            Dictionary<string, WWNMetaDesc.Info> dictIDs = new Dictionary<string, WWNMetaDesc.Info>();
            Dictionary<string, WWNMetaDesc.Info> dictDesc = new Dictionary<string, Info>();
            for(int i=1;i<rows.Count;i++)
            {
                XmlNodeList items = rows[i].SelectNodes("x:Cell/x:Data/text()", ns);
                string id = items[idxRef].Value;
                // The first row for a reference ID wins; later rows with the same d_id_ref are
                // skipped.
                if (!dictDesc.ContainsKey(id))
                {
                    string key = items[idxID].Value;
                    string value = items[idxDesc].Value;
                    WWNMetaDesc.Info info = null;
                    // One Info per d_id: if refs R1 and R2 both carry d_id D5, the second row
                    // reuses the Info made for the first, and its own desc is ignored.
                    if (!dictIDs.ContainsKey(key))
                    {
                        info = new Info(key, value); 
                        dictIDs.Add(key, info);
                    }
                    else
                    {
                        info = dictIDs[key];
                    }
                    dictDesc.Add(id, info);
                }
            }

            // Keyed by d_id_ref; several keys can hold the same Info object.
            return dictDesc;
        }

        private Dictionary<string, WWNMetaDesc.Info> MetaGenre
        {
            get {
                // Check, lock, check again: threads that find the table loaded skip the lock, and
                // a thread that waited on the lock sees the table another thread just built and
                // does not load it again.
                if (dictMetaGenre == null)
                {
                    lock (oLock) {
                        if (dictMetaGenre == null)
                        {
                            dictMetaGenre = LoadFromResource("zalnodor_final_genre.xml");
                        }
                    }
                }
                return dictMetaGenre;
            }
        }


        private Dictionary<string, WWNMetaDesc.Info> MetaTone
        {
            get
            {
                if (dictMetaTone == null)
                {
                    lock (oLock)
                    {
                        if (dictMetaTone == null)
                        {
                            // Same pattern as MetaGenre, using the tone resource.
                            dictMetaTone = LoadFromResource("zalnodor_final_metatones.xml");
                        }
                    }
                }
                return dictMetaTone;
            }
        }


        public Info FindMetaGenre(string descIdStyle)
        {
            Dictionary<string, Info> dict = MetaGenre;
            // A null key makes ContainsKey throw ArgumentNullException.
            if (dict.ContainsKey(descIdStyle))
            {
                return dict[descIdStyle];
            }
            return OtherGenre;
        }

        public Info FindMetaTone(string descIdTone)
        {
            Dictionary<string, Info> dict = MetaTone;
            if (dict.ContainsKey(descIdTone))
            {
                return dict[descIdTone];
            }
            // Unlike genres, an unknown tone yields an empty ID and Name rather than a named
            // fallback.
            return NotFound;
        }
    }
}
