/*
 * Translates between saved volume-serial paths and real file paths using a snapshot of ready
 * drives taken by Refresh, and reports which removable drives can be targets. Create builds a
 * context and takes its first snapshot. Each lookup then scans that list: GetRealPath matches by
 * serial, and GetManagedPath matches by the longest root prefix. Setup stores a product check in a
 * static field shared by all contexts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Zalnodor.Win32;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// 保存用のパス(ボリュームシリアル + ボリューム上のパス)と実際のパスを変換し、
    /// ターゲットにできるリムーバブルドライブを返します。
    /// ドライブとボリュームシリアルの対応は Create / Refresh の時点のものです。
    /// </summary>
    public class ManagedPathContext
    {
        /// <summary>
        /// Static, so every context sees the function last passed to Setup.
        /// </summary>
        private static FunctionDelegate<bool, ITargetDevice> _isRegisteredProduct;

        /// <summary>
        /// 登録対象の製品かを判定する関数を設定します。Create より前に呼びます。
        /// </summary>
        public static void Setup(FunctionDelegate<bool, ITargetDevice> isRegisteredProduct)
        {
            _isRegisteredProduct = isRegisteredProduct;
        }

        public static ManagedPathContext Create()
        {
            ManagedPathContext ctx = new ManagedPathContext();
            ctx.Refresh();
            return ctx;
        }

        /// <summary>
        /// 使用できるボリューム
        /// </summary>
        private class Volume
        {
            public DriveInfo Drive;
            /// <summary>末尾の区切り文字を除いたルート("E:"、Mono では "/" が "")</summary>
            public string Root;
            /// <summary>ドライブ文字。ないときは '\0'</summary>
            public char Letter;
            public uint Serial;
            public bool Removable;
        }

        private List<Volume> _volumes = new List<Volume>();

        /// <summary>
        /// ドライブを読み直します。
        /// </summary>
        public void Refresh()
        {
            List<Volume> volumes = new List<Volume>();
            foreach (DriveInfo drive in Win32API.GetDrives())
            {
                // メディアのないドライブは使えない
                if (!drive.IsReady)
                {
                    continue;
                }
                string root = drive.RootDirectory.FullName;
                Volume volume = new Volume();
                // Drives whose volume information cannot be read are also skipped, so every stored
                // volume has a serial.
                if (!Win32API.GetVolumeInformation(root, out volume.Serial))
                {
                    continue;
                }
                string name = drive.RootDirectory.Name;
                volume.Drive = drive;
                // Trimming the separator makes root plus path on the volume produce exactly one
                // separator; for example, "E:\" becomes "E:", and "E:" + "\Music\a.mp3" is
                // "E:\Music\a.mp3".
                volume.Root = root.TrimEnd(Path.DirectorySeparatorChar);
                // Only names of the form "X:..." yield a letter, which is upper-cased so that
                // lookups in either case match.
                volume.Letter = (name.Length >= 2 && name[1] == ':') ? char.ToUpperInvariant(name[0]) : '\0';
                volume.Removable = (Win32API.GetDriveType(root) == Win32API.DRIVE_REMOVABLE);
                volumes.Add(volume);
            }
            // 他のスレッドが読んでいても差し替えるだけにする
            _volumes = volumes;
        }

        /// <summary>
        /// 実際のパスを返します。ボリュームがないときは空文字列です。
        /// </summary>
        public string GetRealPath(IManagedFilePath managedPath)
        {
            // Accepts any IManagedFilePath by re-parsing its saved form when it is not a
            // ManagedFilePath, and the first volume with an equal serial wins.
            ManagedFilePath path = managedPath as ManagedFilePath ?? new ManagedFilePath(managedPath.ToString());
            foreach (Volume volume in _volumes)
            {
                if (volume.Serial == path.VolumeSerial)
                {
                    return volume.Root + path.PathOnVolume;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 実際のパスを返します。ボリュームがないときは保存用の形式をそのまま返します(null にはなりません)。
        /// </summary>
        public string GetRealPath2(IManagedFilePath managedPath)
        {
            string path = GetRealPath(managedPath);
            return (path.Length > 0) ? path : managedPath.ToString();
        }

        /// <summary>
        /// 実際のパスから保存用のパスを作ります。どのボリュームにもないパスは VolumeSerial が 0 です。
        /// </summary>
        public ManagedFilePath GetManagedPath(string fullPath)
        {
            int rootLength;
            // Keeps only the part after the matched root, so "E:\Music\a.mp3" on a volume rooted
            // at "E:" is stored as "\Music\a.mp3", while a path on no known volume is stored whole
            // with serial 0.
            Volume volume = FindVolume(fullPath, out rootLength);
            if (volume == null)
            {
                return new ManagedFilePath(0, fullPath);
            }
            return new ManagedFilePath(volume.Serial, fullPath.Substring(rootLength));
        }

        /// <summary>
        /// ドライブ("E:" またはルートのパス)のルートフォルダの保存用のパス。
        /// ドライブがなければ VolumeSerial は 0 です。
        /// </summary>
        public IManagedFilePath GetManagedPathForRemovableTarget(string drive)
        {
            int rootLength;
            Volume volume = FindVolume(drive, out rootLength);
            // The path on the volume is always a single separator, which stands for the volume
            // root.
            return new ManagedFilePath((volume == null) ? 0 : volume.Serial, Path.DirectorySeparatorChar.ToString());
        }

        /// <summary>
        /// ドライブ文字とボリュームシリアルの対応(呼んだ時点の写し)
        /// </summary>
        public IDictionary<char, uint> GetLetterSerialMap()
        {
            // Volumes without a letter are left out, and if two volumes share a letter the later
            // one wins.
            Dictionary<char, uint> map = new Dictionary<char, uint>();
            foreach (Volume volume in _volumes)
            {
                if (volume.Letter != '\0')
                {
                    map[volume.Letter] = volume.Serial;
                }
            }
            return map;
        }

        /// <summary>
        /// ターゲットにできるドライブ(リムーバブル)
        /// </summary>
        public IEnumerable<DriveInfo> GetTargetDrives()
        {
            List<DriveInfo> drives = new List<DriveInfo>();
            foreach (Volume volume in _volumes)
            {
                // A volume without a letter is never a target, because CanUseForTarget('\0') finds
                // no match and returns false.
                if (CanUseForTarget(volume.Letter))
                {
                    drives.Add(volume.Drive);
                }
            }
            return drives;
        }

        /// <summary>
        /// ドライブ文字のドライブがあり、リムーバブルならターゲットにできる
        /// </summary>
        public bool CanUseForTarget(char driveLetter)
        {
            foreach (Volume volume in _volumes)
            {
                // The argument is upper-cased to match the stored letters, the first volume with
                // that letter decides, and an unknown letter gives false.
                if (volume.Letter != '\0' && volume.Letter == char.ToUpperInvariant(driveLetter))
                {
                    return volume.Removable;
                }
            }
            return false;
        }

        /// <summary>
        /// パスのあるボリューム。ルート("E:"、"/media/E:" など)が最も長く一致するものを選びます。
        /// </summary>
        private Volume FindVolume(string path, out int rootLength)
        {
            Volume found = null;
            rootLength = -1;
            foreach (Volume volume in _volumes)
            {
                // Each volume is tried under both its real root and "X:", and only a strictly
                // longer root replaces the current match. With roots "" and "/media/usb", the path
                // "/media/usb/a.mp3" matches both, and the second wins because 10 > 0.
                string letterRoot = (volume.Letter != '\0') ? volume.Letter + ":" : null;
                foreach (string root in new string[] { volume.Root, letterRoot })
                {
                    if (root != null && root.Length > rootLength && IsUnder(path, root))
                    {
                        found = volume;
                        rootLength = root.Length;
                    }
                }
            }
            return found;
        }

        private static bool IsUnder(string path, string root)
        {
            // Requires the end of the string or a separator right after the root, so "E:" matches
            // "E:" and "E:\a" but not "E:x", and "/media/usb" does not match "/media/usb2".
            if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return path.Length == root.Length ||
                path[root.Length] == Path.DirectorySeparatorChar || path[root.Length] == Path.AltDirectorySeparatorChar;
        }
    }
}
