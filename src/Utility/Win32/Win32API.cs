/*
 * Declares the kernel32 functions this program calls for path conversion, drive and volume
 * queries, DOS device lookup and file enumeration, together with the structures and constants they
 * marshal. Every import sets SetLastError, so after a failure the error code can be read through
 * Marshal.GetLastWin32Error. The strings are marshalled as Unicode.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Security.Permissions;
using System.IO;
using System.Security.AccessControl;

namespace Zalnodor.Utility.Win32 {

	internal static class Win32API {
		/// <summary>
		/// Sets the character size of cFileName's fixed buffer to match the native structure.
		/// </summary>
		public const int MAX_PATH = 260;
		/// <summary>
		/// Sets the character size of the fixed buffer for the short 8.3 name.
		/// </summary>
		public const int MAX_ALTERNATE = 14;
		/// <summary>
		/// FindFirstFile returns this handle value when it fails.
		/// </summary>
		public static readonly System.IntPtr INVALID_HANDLE_VALUE = new System.IntPtr(-1);

		/// <summary>
		/// Returns the number of characters written. If cchBuffer is too small it returns the
		/// buffer size needed, and it returns 0 on failure.
		/// </summary>
		[DllImport("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="GetShortPathName", SetLastError=true)]
		internal static extern uint GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, uint cchBuffer);

        /// <summary>
        /// Uses the same return convention as GetShortPathName, only in the other direction.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetLongPathName", SetLastError = true)]
        internal static extern uint GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, uint cchBuffer); 

		/// <summary>
		/// Returns a bitmask in which bit 0 means drive A, bit 1 means drive B, and so on. A result
		/// of 0 means failure.
		/// </summary>
		[DllImport("Kernel32.dll", EntryPoint="GetLogicalDrives", SetLastError=true)]
		internal static extern uint GetLogicalDrives();


		/// <summary>
		/// The buffer sizes are given in characters. The ref values receive the serial number, the
		/// maximum name length and the file system flags.
		/// </summary>
		[DllImport("kernel32.dll",  CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="GetVolumeInformation", SetLastError=true)]
		internal static extern bool GetVolumeInformation(string PathName, StringBuilder VolumeNameBuffer, uint VolumeNameSize, ref uint VolumeSerialNumber, ref uint MaximumComponentLength, ref uint FileSystemFlags, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder FileSystemNameBuffer, uint FileSystemNameSize);

        /// <summary>
        /// Fills the buffer with null-terminated strings. It returns the number of characters
        /// stored, or 0 on failure.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "QueryDosDevice", SetLastError = true)]
        internal static extern uint QueryDosDevice(string lpDeviceName, [Out] StringBuilder lpTargetPath, Int32 ucchMax);


		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		public struct FILETIME {
			public uint dwLowDateTime;
			public uint dwHighDateTime;
		}

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
		public struct WIN32_FIND_DATA {
			public FileAttributes dwFileAttributes;
			public FILETIME ftCreationTime;
			public FILETIME ftLastAccessTime;
			public FILETIME ftLastWriteTime;
			/// <summary>
			/// The file size is split in two halves. Rebuild it by treating both halves as unsigned
			/// and combining them as (high &lt;&lt; 32) | low.
			/// </summary>
			public int nFileSizeHigh;
			public int nFileSizeLow;
			public int dwReserved0;
			public int dwReserved1;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAX_PATH)]
			public string cFileName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAX_ALTERNATE)]
			public string cAlternate;
		}
		/// <summary>
		/// Returns a search handle that is passed to FindNextFile and released with FindClose.
		/// </summary>
		[DllImport("kernel32", CharSet=CharSet.Unicode, EntryPoint="FindFirstFile", SetLastError=true)]
		internal static extern IntPtr FindFirstFile(string lpFileName, out WIN32_FIND_DATA lpFindFileData);
		/// <summary>
		/// Returns false when no more files match, and also on error.
		/// </summary>
		[DllImport("kernel32", CharSet=CharSet.Unicode, EntryPoint="FindNextFile", SetLastError=true)]
		internal static extern bool FindNextFile(IntPtr hFindFile, out WIN32_FIND_DATA lpFindFileData);
		[DllImport("kernel32.dll", EntryPoint="FindClose", SetLastError=true)]
		internal static extern bool FindClose(IntPtr hFindFile);
	}
}
