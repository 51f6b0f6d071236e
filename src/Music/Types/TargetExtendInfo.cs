/*
 * Holds the extended settings and statistics of a target and stores them as an XML string in
 * ITargetDevice.ExtendProperty. GetTargetExtendInfo parses that string into a new struct, and
 * SetTargetExtendInfo writes the whole struct back as a <TargetExtendInfo> element with one child
 * per non-null field. Booleans are written with ToString ("True"/"False") and read back by
 * comparing with bool.TrueString, so the two methods round-trip. Because this is a struct,
 * Sync_Store and field changes only alter the caller's copy, and they reach the device only
 * through a later SetTargetExtendInfo call.
 */
using System;
using System.Xml;
using Zalnodor.Utility;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// ターゲットの拡張情報。ITargetDevice.ExtendProperty に XML で保存します。
    /// </summary>
    public struct TargetExtendInfo
    {
        public string ModelType;
        public string ModelName;
        public string RegisterdProduct;
        public string VideoInfo;
        public bool EnableAlbumArt;
        public bool EnableNormalize;
        public bool EnableSabiIntroScan;
        public bool EnableUpdateTag;
        public bool EnableM3UPlaylist;
        public int TotalSongCount;
        public int TotalVideoCount;
        public ulong TotalSongFileSize;
        public ulong TotalVideoFileSize;
        public ulong AvailableAreaSize;
        public string Sync_Version;
        public int Sync_Stat;

        /// <summary>
        /// 同期状態を、それを書いたアプリケーションのバージョンと共に記録します。
        /// </summary>
        public void Sync_Store(Version version, int state)
        {
            this.Sync_Version = version.ToString();
            this.Sync_Stat = state;
        }

        /// <summary>
        /// ExtendProperty を読みます。空や不正な XML のときは既定値を返します。
        /// </summary>
        public static TargetExtendInfo GetTargetExtendInfo(ITargetDevice device)
        {
            // The default struct has null strings, false flags and zero counts and sizes. It is
            // returned whole for an empty property or unparsable XML.
            TargetExtendInfo info = default(TargetExtendInfo);
            if (string.IsNullOrEmpty(device.ExtendProperty))
                return info;

            XmlDocument doc = new XmlDocument();
            try
            {
                // Only XmlException is caught, so malformed text falls back to the defaults.
                doc.LoadXml(device.ExtendProperty);
            }
            catch (XmlException)
            {
                return info;
            }
            // The root element's name is not checked, and values are looked up by child element
            // name under whatever root the text has.
            XmlElement root = doc.DocumentElement;
            info.ModelType = XmlUtility.GetNodeValueIndirect(root, "ModelType", null);
            info.ModelName = XmlUtility.GetNodeValueIndirect(root, "ModelName", null);
            info.RegisterdProduct = XmlUtility.GetNodeValueIndirect(root, "RegisterdProduct", null);
            info.VideoInfo = XmlUtility.GetNodeValueIndirect(root, "VideoInfo", null);
            // The comparison is an exact, case-sensitive match against "True", so "true", "1" or a
            // missing value all read as false.
            info.EnableAlbumArt = XmlUtility.GetNodeValueIndirect(root, "EnableAlbumArt", null) == bool.TrueString;
            info.EnableNormalize = XmlUtility.GetNodeValueIndirect(root, "EnableNormalize", null) == bool.TrueString;
            info.EnableSabiIntroScan = XmlUtility.GetNodeValueIndirect(root, "EnableSabiIntroScan", null) == bool.TrueString;
            info.EnableUpdateTag = XmlUtility.GetNodeValueIndirect(root, "EnableUpdateTag", null) == bool.TrueString;
            info.EnableM3UPlaylist = XmlUtility.GetNodeValueIndirect(root, "EnableM3UPlaylist", null) == bool.TrueString;
            info.TotalSongCount = XmlUtility.GetNodeValueIndirect(root, "TotalSongCount", 0);
            info.TotalVideoCount = XmlUtility.GetNodeValueIndirect(root, "TotalVideoCount", 0);
            // The TryParse result is ignored. On null, non-numeric or out-of-range text, the out
            // field is set to 0.
            ulong.TryParse(XmlUtility.GetNodeValueIndirect(root, "TotalSongFileSize", null), out info.TotalSongFileSize);
            ulong.TryParse(XmlUtility.GetNodeValueIndirect(root, "TotalVideoFileSize", null), out info.TotalVideoFileSize);
            ulong.TryParse(XmlUtility.GetNodeValueIndirect(root, "AvailableAreaSize", null), out info.AvailableAreaSize);
            info.Sync_Version = XmlUtility.GetNodeValueIndirect(root, "Sync_Version", null);
            info.Sync_Stat = XmlUtility.GetNodeValueIndirect(root, "Sync_Stat", 0);
            return info;
        }

        /// <summary>
        /// ExtendProperty に書き込みます (DB へは UpdateDevice で保存)。
        /// </summary>
        public static void SetTargetExtendInfo(ITargetDevice device, TargetExtendInfo info)
        {
            XmlDocument doc = new XmlDocument();
            // The root is named TargetExtendInfo, and the reader relies only on DocumentElement,
            // not on this name.
            XmlElement root = doc.CreateElement("TargetExtendInfo");
            doc.AppendChild(root);
            // A null string field is skipped by setText, so its element is left out and reads back
            // as the reader's default.
            setText(root, "ModelType", info.ModelType);
            setText(root, "ModelName", info.ModelName);
            setText(root, "RegisterdProduct", info.RegisterdProduct);
            setText(root, "VideoInfo", info.VideoInfo);
            // bool.ToString gives "True" or "False", which is the form GetTargetExtendInfo
            // compares against.
            setText(root, "EnableAlbumArt", info.EnableAlbumArt.ToString());
            setText(root, "EnableNormalize", info.EnableNormalize.ToString());
            setText(root, "EnableSabiIntroScan", info.EnableSabiIntroScan.ToString());
            setText(root, "EnableUpdateTag", info.EnableUpdateTag.ToString());
            setText(root, "EnableM3UPlaylist", info.EnableM3UPlaylist.ToString());
            setText(root, "TotalSongCount", info.TotalSongCount.ToString());
            setText(root, "TotalVideoCount", info.TotalVideoCount.ToString());
            setText(root, "TotalSongFileSize", info.TotalSongFileSize.ToString());
            setText(root, "TotalVideoFileSize", info.TotalVideoFileSize.ToString());
            setText(root, "AvailableAreaSize", info.AvailableAreaSize.ToString());
            setText(root, "Sync_Version", info.Sync_Version);
            setText(root, "Sync_Stat", info.Sync_Stat.ToString());
            // Replaces the whole ExtendProperty, so any element not produced here is dropped from
            // the stored XML.
            device.ExtendProperty = doc.OuterXml;
        }

        /// <summary>
        /// Appends one child element named name holding value. Setting InnerText escapes XML
        /// special characters. A null value adds nothing, but an empty string still adds an empty
        /// element.
        /// </summary>
        private static void setText(XmlElement root, string name, string value)
        {
            if (value == null)
                return;
            XmlElement e = root.OwnerDocument.CreateElement(name);
            e.InnerText = value;
            root.AppendChild(e);
        }
    }
}
