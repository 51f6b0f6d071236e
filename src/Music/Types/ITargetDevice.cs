using System.Collections.Generic;
using Zalnodor.Music.File;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// ターゲットの種類
    /// </summary>
    public enum TargetKind
    {
        None,
        USB,
        CDR
    }

    /// <summary>
    /// 曲を書き出すターゲット(USB メモリ、SD カード、CD-R)
    /// </summary>
    public interface ITargetDevice
    {
        uint TargetID { get; }
        string TargetName { get; set; }
        TargetKind TargetKind { get; }
        /// <summary>容量(MB)</summary>
        uint TargetSize { get; }
        string TargetPlayer { get; set; }
        IManagedFilePath TargetFolder { get; }
        IManagedFilePath SystemFolder { get; }
        IManagedFilePath SongFolder { get; }
        IManagedFilePath VideoFolder { get; }
        IPictureContents Icon { get; set; }
        /// <summary>拡張情報(XML)。TargetExtendInfo で読み書きします。</summary>
        string ExtendProperty { get; set; }
    }

    /// <summary>
    /// USB メモリ、SD カードのターゲット
    /// </summary>
    public interface IUSBDevice : ITargetDevice
    {
    }

    /// <summary>
    /// CD-R のターゲット
    /// </summary>
    public interface ICDRDevice : ITargetDevice
    {
    }

    /// <summary>
    /// ターゲット ID からターゲットを引く辞書。未知の ID のインデクサは null を返します。
    /// </summary>
    public interface ITargetDictionary : IDictionary<uint, ITargetDevice>
    {
    }
}
