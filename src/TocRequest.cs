/*
 * Reads a device's database-update request in the constructor, keeping the TOCs to look up, the
 * serial number, the optional output filter and the master file paths. TocGetterProgressGui.Run
 * queries the RequestToc entries, ReadDap3Masters loads the listed masters that exist, and
 * DeleteInputFiles removes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Zalnodor.Music.Database.DAP.WWN;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// デバイスが置いたデータベース更新要求 (X:\zalnodor.dap\dbupdaterequest.xml)。
    /// &lt;dbUpdateRequest serialNumber=".."&gt; の下に、問い合わせるディスクの &lt;toc&gt;、
    /// 省略可能な &lt;outputFilter&gt;&lt;toc/&gt;..&lt;/outputFilter&gt; (出力する TOC)、
    /// デバイスが持つ TOC マスタ (dap3) の &lt;master file=".."/&gt; (要求ファイルのフォルダからの相対パス) が並びます。
    /// </summary>
    public class TocRequest
    {
        /// <summary>問い合わせる TOC (AMG TOC 文字列)</summary>
        public readonly IList<string> RequestToc = new List<string>();
        /// <summary>デバイスのシリアル番号</summary>
        public readonly string SerialNumber;
        /// <summary>出力する TOC。要求に無ければ null</summary>
        public readonly IList<string> OutputFilter;
        private readonly List<string> _inputFiles = new List<string>();

        /// <summary>
        /// 要求ファイルを読みます。形式が違えば例外。
        /// </summary>
        public TocRequest(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            // XmlDocument.Load already throws on malformed XML; this throws InvalidDataException
            // carrying the path when the root has another name or lacks serialNumber.
            if (root.Name != "dbUpdateRequest" || !root.HasAttribute("serialNumber"))
            {
                throw new InvalidDataException(path);
            }
            SerialNumber = root.GetAttribute("serialNumber");
            // Only text directly under each toc child of the root is taken, trimmed; an empty toc
            // element adds nothing.
            foreach (XmlNode node in root.SelectNodes("toc/text()"))
            {
                RequestToc.Add(node.Value.Trim());
            }
            // An outputFilter element with no toc children still makes OutputFilter a non-null
            // empty list, so IsAvailableOutputFilter is true.
            if (root.SelectSingleNode("outputFilter") != null)
            {
                OutputFilter = new List<string>();
                foreach (XmlNode node in root.SelectNodes("outputFilter/toc/text()"))
                {
                    OutputFilter.Add(node.Value.Trim());
                }
            }
            string folder = Path.GetDirectoryName(path);
            foreach (XmlElement master in root.SelectNodes("master"))
            {
                // Paths are resolved against the request file's folder, e.g. file "a.dat" with a
                // request in X:\d gives X:\d\a.dat.
                _inputFiles.Add(Path.Combine(folder, master.GetAttribute("file")));
            }
        }

        public bool IsAvailableOutputFilter
        {
            get { return OutputFilter != null; }
        }

        /// <summary>
        /// デバイスの TOC マスタを読みます。無いファイルは飛ばします。
        /// </summary>
        public IList<Dap3TocMaster> ReadDap3Masters()
        {
            List<Dap3TocMaster> masters = new List<Dap3TocMaster>();
            foreach (string file in _inputFiles)
            {
                if (File.Exists(file))
                {
                    masters.AddRange(Dap3TocMaster.Read(file));
                }
            }
            return masters;
        }

        /// <summary>
        /// 要求に付いてきたファイルを削除します。削除できなければ owner にエラーを表示します。
        /// </summary>
        public void DeleteInputFiles(IWin32Window owner)
        {
            foreach (string file in _inputFiles)
            {
                // Each file is tried separately, so one failure is logged and shown but the rest
                // are still deleted; File.Delete does not throw for a file that is already gone.
                try
                {
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    ExceptionLog.Write(ex, "DeleteInputFiles");
                    MessageBox.Show(owner, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
    }
}
