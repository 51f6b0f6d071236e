/*
 * Describes a target that files are written to: its ID, name, kind, size in MiB as passed,
 * folders, icon and file mask. TargetPlayer and ExtendProperty start empty, and only the name,
 * player, icon and extended property can change after construction. CreateUSBDevice derives a USB
 * target from a root folder. The USB and CD-R subclasses only fix TargetKind. TargetDictionary
 * indexes targets by ID and gives null for an unknown ID instead of throwing.
 */
using System.Collections.Generic;
using Zalnodor.Common;
using Zalnodor.Music.File;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// DB に登録するターゲット
    /// </summary>
    public class StandardTargetDevice : ITargetDevice
    {
        /// <summary>
        /// TargetPlayer and ExtendProperty start as empty strings, not null, so
        /// TargetExtendInfo.GetTargetExtendInfo sees a new target as empty and returns its
        /// defaults.
        /// </summary>
        public StandardTargetDevice(uint targetID, string targetName, TargetKind kind, uint targetSize,
            IManagedFilePath targetFolder, IManagedFilePath systemFolder, IManagedFilePath songFolder, IManagedFilePath videoFolder,
            IPictureContents icon, FileMask fileMask)
        {
            this.TargetID = targetID;
            this.TargetName = targetName;
            this.TargetKind = kind;
            this.TargetSize = targetSize;
            this.TargetFolder = targetFolder;
            this.SystemFolder = systemFolder;
            this.SongFolder = songFolder;
            this.VideoFolder = videoFolder;
            this.Icon = icon;
            this.FileMask = fileMask;
            this.TargetPlayer = string.Empty;
            this.ExtendProperty = string.Empty;
        }

        /// <summary>
        /// USB メモリ/SD カードのターゲットを作ります。ID はボリュームシリアル、曲・動画はルート、
        /// システムフォルダは ルート\zalnodor.dap。
        /// </summary>
        public static StandardTargetDevice CreateUSBDevice(string name, IManagedFilePath root, uint sizeMiB, IPictureContents icon, FileMask fileMask)
        {
            // root は区切り文字で終わる (ManagedFilePath のフォルダ)
            IManagedFilePath system = new ManagedFilePath(root + TargetDeviceSettingDefines.ManagementFolderName);
            // The volume serial of root becomes the target ID, and root serves as target, song and
            // video folder alike. For example, with a root of E:\ the system folder is E:\
            // followed by ManagementFolderName. The declared return type is the base class, but
            // the object is a StandardUSBDevice, so callers can still test it for IUSBDevice.
            return new StandardUSBDevice(root.VolumeSerial, name, sizeMiB, root, system, root, root, icon, fileMask);
        }

        /// <summary>
        /// Properties with a private setter are fixed by the constructor. TargetName, TargetPlayer,
        /// Icon and ExtendProperty are the only ones callers can reassign.
        /// </summary>
        public uint TargetID { get; private set; }
        public string TargetName { get; set; }
        public TargetKind TargetKind { get; private set; }
        public uint TargetSize { get; private set; }
        public string TargetPlayer { get; set; }
        public IManagedFilePath TargetFolder { get; private set; }
        public IManagedFilePath SystemFolder { get; private set; }
        public IManagedFilePath SongFolder { get; private set; }
        public IManagedFilePath VideoFolder { get; private set; }
        public IPictureContents Icon { get; set; }
        public string ExtendProperty { get; set; }
        /// <summary>書き出すファイルの種類</summary>
        public FileMask FileMask { get; private set; }
    }

    /// <summary>
    /// USB メモリ、SD カードのターゲット
    /// </summary>
    public class StandardUSBDevice : StandardTargetDevice, IUSBDevice
    {
        /// <summary>
        /// Passes TargetKind.USB, so the kind matches the IUSBDevice interface this class
        /// implements.
        /// </summary>
        public StandardUSBDevice(uint targetID, string targetName, uint targetSize,
            IManagedFilePath targetFolder, IManagedFilePath systemFolder, IManagedFilePath songFolder, IManagedFilePath videoFolder,
            IPictureContents icon, FileMask fileMask)
            : base(targetID, targetName, TargetKind.USB, targetSize, targetFolder, systemFolder, songFolder, videoFolder, icon, fileMask)
        { }
    }

    /// <summary>
    /// CD-R のターゲット
    /// </summary>
    public class StandardCDRDevice : StandardTargetDevice, ICDRDevice
    {
        /// <summary>
        /// Passes TargetKind.CDR, so the kind matches the ICDRDevice interface this class
        /// implements.
        /// </summary>
        public StandardCDRDevice(uint targetID, string targetName, uint targetSize,
            IManagedFilePath targetFolder, IManagedFilePath systemFolder, IManagedFilePath songFolder, IManagedFilePath videoFolder,
            IPictureContents icon, FileMask fileMask)
            : base(targetID, targetName, TargetKind.CDR, targetSize, targetFolder, systemFolder, songFolder, videoFolder, icon, fileMask)
        { }
    }

    /// <summary>
    /// ターゲット ID からターゲットを引く辞書。未知の ID は null。
    /// </summary>
    public class TargetDictionary : Dictionary<uint, ITargetDevice>, ITargetDictionary
    {
        /// <summary>
        /// Reading through the IDictionary interface uses TryGetValue, so an unknown ID gives null
        /// rather than a KeyNotFoundException. Setting a value adds the entry or replaces an
        /// existing one.
        /// </summary>
        ITargetDevice IDictionary<uint, ITargetDevice>.this[uint key]
        {
            get
            {
                ITargetDevice device;
                return TryGetValue(key, out device) ? device : null;
            }
            set { base[key] = value; }
        }

        /// <summary>
        /// Hides Dictionary's throwing indexer so that reads through a TargetDictionary variable
        /// also give null for an unknown ID. A read through a plain Dictionary&lt;uint,
        /// ITargetDevice&gt; reference still uses the base indexer and throws.
        /// </summary>
        public new ITargetDevice this[uint key]
        {
            get { return ((IDictionary<uint, ITargetDevice>)this)[key]; }
            set { base[key] = value; }
        }
    }
}
