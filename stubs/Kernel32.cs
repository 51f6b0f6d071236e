// Stand-in for kernel32.dll's drive and volume calls (the logical drives, GetDriveType,
// GetVolumeInformation, GetShortPathName, GetFullPathName) and the DriveInfo of a drive letter or path,
// for the removable drives (USB memory, SD card) themselves,
// and for the WM_DEVICECHANGE that Windows sends to top-level windows when a drive comes or goes.
// Mono has no drive letters. A removable drive here is a folder named like a drive, "E:", inside the
// folder named by the environment variable ZALNODOR_DRIVES (see README, "Removable drives").
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Zalnodor.Win32.Constants;

namespace Zalnodor.Win32
{
    internal static class Kernel32
    {
        internal const string DrivesVariable = "ZALNODOR_DRIVES";

        // Mono's DriveInfo(string path, string format): Mono lists only mounted block devices itself.
        private static readonly ConstructorInfo DriveInfoCtor = typeof(DriveInfo).GetConstructor(
            BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(string), typeof(string) }, null);

        private static System.Threading.Timer _watch;
        private static List<string> _present;

        /// <summary>The drive folders present now, e.g. "/media/drives/E:".</summary>
        internal static List<string> DriveFolders()
        {
            List<string> folders = new List<string>();
            string dir = Environment.GetEnvironmentVariable(DrivesVariable);
            if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
            {
                foreach (string folder in Directory.GetDirectories(dir))
                {
                    string name = Path.GetFileName(folder);
                    if (name.Length == 2 && name[1] == ':' && name[0] >= 'A' && name[0] <= 'Z')
                    {
                        folders.Add(Path.GetFullPath(folder));
                    }
                }
            }
            folders.Sort(StringComparer.Ordinal);
            return folders;
        }

        /// <summary>The system's drives (Mono: mount points) and the drive folders.</summary>
        internal static DriveInfo[] GetDrives()
        {
            StartDeviceWatch();
            List<DriveInfo> drives = new List<DriveInfo>(DriveInfo.GetDrives());
            foreach (string folder in DriveFolders())
            {
                drives.Add(FolderDrive(folder));
            }
            return drives.ToArray();
        }

        /// <summary>
        /// The drive of a letter ("E", "E:", "E:\") or of a path: the drive folder's (not ready when the folder
        /// is absent), else what DriveInfo gives (Mono: the mount point holding the path).
        /// </summary>
        internal static DriveInfo GetDriveInfo(string driveName)
        {
            string folder = LetterFolder((driveName.Length == 1) ? driveName + ":" : driveName);
            if (folder == null && Path.IsPathRooted(driveName))
            {
                string path = Path.GetFullPath(driveName);
                foreach (string present in DriveFolders())
                {
                    if (path == present || path.StartsWith(present + "/", StringComparison.Ordinal)) folder = present;
                }
            }
            return (folder != null) ? FolderDrive(folder) : new DriveInfo(driveName);
        }

        /// <summary>
        /// A letter-rooted path "E:\..." is the same path in the drive folder "E:"; "\" is a separator
        /// (as MONO_IOMAP=all takes it, for the calls it does not reach, GDI+ among them).
        /// </summary>
        internal static string GetFullPathName(string fileName)
        {
            string folder = LetterFolder(fileName);
            if (folder != null)
            {
                fileName = folder + "/" + fileName.Substring(2);
            }
            return Path.GetFullPath(fileName.Replace('\\', '/'));
        }

        /// <summary>The drive folder, present or not, of a name starting with a letter and ':'; else null.</summary>
        private static string LetterFolder(string name)
        {
            string dir = Environment.GetEnvironmentVariable(DrivesVariable);
            if (string.IsNullOrEmpty(dir) || name.Length < 2 || name[1] != ':' || !char.IsLetter(name[0])
                || (name.Length > 2 && name[2] != '\\' && name[2] != '/'))
            {
                return null;
            }
            return Path.Combine(Path.GetFullPath(dir), char.ToUpperInvariant(name[0]) + ":");
        }

        private static DriveInfo FolderDrive(string folder)
        {
            return (DriveInfo)DriveInfoCtor.Invoke(new object[] { folder, "vfat" });
        }

        /// <summary>A drive folder is removable (2); other drives as DriveInfo reports (same values).</summary>
        internal static int GetDriveType(string rootPathName)
        {
            if (DriveFolders().Contains(Path.GetFullPath(rootPathName).TrimEnd('/')))
            {
                return Win32API.DRIVE_REMOVABLE;
            }
            return (int)new DriveInfo(rootPathName).DriveType;
        }

        /// <summary>
        /// The serial is a hash (FNV-1a) of the root's full path: the same folder keeps its serial
        /// from run to run. False when the root does not exist.
        /// </summary>
        internal static bool GetVolumeInformation(string rootPathName, out uint volumeSerialNumber)
        {
            volumeSerialNumber = 2166136261;
            foreach (char c in Path.GetFullPath(rootPathName).TrimEnd('/'))
            {
                volumeSerialNumber = (volumeSerialNumber ^ c) * 16777619;
            }
            return Directory.Exists(rootPathName);
        }

        /// <summary>Linux keeps no 8.3 names: the long path is the short path.</summary>
        internal static uint GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, uint cchBuffer)
        {
            if (!File.Exists(lpszLongPath) && !Directory.Exists(lpszLongPath))
            {
                return 0;
            }
            if (lpszLongPath.Length + 1 > cchBuffer)
            {
                return (uint)lpszLongPath.Length + 1;
            }
            lpszShortPath.Length = 0;
            lpszShortPath.Append(lpszLongPath);
            return (uint)lpszLongPath.Length;
        }

        /// <summary>Looks for drive folders coming or going once a second.</summary>
        private static void StartDeviceWatch()
        {
            lock (DrivesVariable)
            {
                if (_watch == null)
                {
                    _present = DriveFolders();
                    _watch = new System.Threading.Timer(CheckDrives, null, 1000, 1000);
                }
            }
        }

        private static void CheckDrives(object state)
        {
            List<string> now = DriveFolders();
            foreach (string folder in _present)
            {
                if (!now.Contains(folder)) Broadcast(Win32API.DEVICECHANGE.DBT_DEVICEREMOVECOMPLETE, folder);
            }
            foreach (string folder in now)
            {
                if (!_present.Contains(folder)) Broadcast(Win32API.DEVICECHANGE.DBT_DEVICEARRIVAL, folder);
            }
            _present = now;
        }

        /// <summary>Sends WM_DEVICECHANGE with a DEV_BROADCAST_VOLUME to every open form.</summary>
        private static void Broadcast(Win32API.DEVICECHANGE change, string folder)
        {
            uint unitmask = 1u << (Path.GetFileName(folder)[0] - 'A');
            List<Form> forms = new List<Form>();
            try
            {
                foreach (Form form in Application.OpenForms) forms.Add(form);
            }
            catch (InvalidOperationException)
            {
                return;  // the list changed meanwhile: this change is not sent
            }
            foreach (Form form in forms)
            {
                if (!form.IsHandleCreated) continue;
                form.BeginInvoke((MethodInvoker)delegate
                {
                    Win32API.DEV_BROADCAST_VOLUME volume = new Win32API.DEV_BROADCAST_VOLUME();
                    volume.dbcv_size = (uint)Marshal.SizeOf(typeof(Win32API.DEV_BROADCAST_VOLUME));
                    volume.dbcv_devicetype = Win32API.DBT_DEVTYP_VOLUME;
                    volume.dbcv_unitmask = unitmask;
                    IntPtr lParam = Marshal.AllocHGlobal((int)volume.dbcv_size);
                    try
                    {
                        Marshal.StructureToPtr(volume, lParam, false);
                        User32.SendMessage(form.Handle, WindowMessage.WM_DEVICECHANGE, new IntPtr((int)change), lParam);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(lParam);
                    }
                });
            }
        }
    }
}
