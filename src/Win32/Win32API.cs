/*
 * Collects Win32 constants and structure layouts for window show states, messages, device-change
 * notifications and drives. It also holds thin wrappers that forward to User32, Comctl32 and
 * Kernel32. The wrappers convert int handles and parameters to IntPtr and enum values to int, so
 * callers can work with ints and enums. PeekPaintMessage combines PeekMessage and DispatchMessage
 * to paint pending windows right away.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Zalnodor.Win32
{
    /// <summary>
    /// user32 / comctl32 / kernel32 の呼び出しと定数、構造体。
    /// 呼び出しの本体は stubs/ の代替(User32, Comctl32, Kernel32)に渡します。
    /// </summary>
    public static partial class Win32API
    {
        /// <summary>
        /// nCmdShow values for ShowWindowAsync; SW_RESTORE brings a minimized or maximized window
        /// back to its normal size and position.
        /// </summary>
        public const int SW_SHOWNORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_RESTORE = 9;

        /// <summary>
        /// Sequential layout keeps the field order and sizes of the Win32 structure, so these can
        /// be passed to native calls by value or by ref.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// ウィンドウの表示状態と通常時の位置
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            /// <summary>
            /// Win32 expects Length to hold the structure's size (Marshal.SizeOf) before the
            /// structure is passed to the placement calls.
            /// </summary>
            public int Length;
            public int flags;
            public int showCmd;
            public POINT ptMinPosition;
            public POINT ptMaxPosition;
            public RECT rcNormalPosition;
        }

        /// <summary>
        /// アプリケーション定義のメッセージ
        /// </summary>
        public enum WM
        {
            // WM_APP + 1: Mono's Windows Forms sends its own mouse-enter message as WM_USER + 1
            WM_KMM_UPDATELIBRARY = 0x8001
        }

        public enum WMessages
        {
            WM_PAINT = 0x000F,
            WM_TIMER = 0x0113
        }

        /// <summary>
        /// PM_NOREMOVE only looks at the next message; PM_REMOVE takes it out of the queue.
        /// </summary>
        public enum PeekMsgOption
        {
            PM_NOREMOVE = 0x0000,
            PM_REMOVE = 0x0001
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MSG
        {
            /// <summary>
            /// Handle and parameter fields are IntPtr so that the layout matches both 32-bit and
            /// 64-bit processes.
            /// </summary>
            public IntPtr hwnd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public int time;
            public POINT pt;
        }

        /// <summary>
        /// WM_DEVICECHANGE の wParam
        /// </summary>
        public enum DEVICECHANGE
        {
            /// <summary>
            /// DBT_DEVICEARRIVAL comes after a device or volume is added, and
            /// DBT_DEVICEREMOVECOMPLETE after one is removed.
            /// </summary>
            DBT_DEVICEARRIVAL = 0x8000,
            DBT_DEVICEREMOVECOMPLETE = 0x8004
        }

        public const uint DBT_DEVTYP_VOLUME = 0x00000002;

        /// <summary>
        /// Common prefix of device-change data: read dbcd_devicetype from lParam first, and only
        /// when it equals DBT_DEVTYP_VOLUME read the data as DEV_BROADCAST_VOLUME.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_HEADER
        {
            public uint dbcd_size;
            public uint dbcd_devicetype;
            public uint dbcd_reserved;
        }

        /// <summary>
        /// dbcv_unitmask のビット 0 が A:、ビット 1 が B: ...
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEV_BROADCAST_VOLUME
        {
            public uint dbcv_size;
            public uint dbcv_devicetype;
            public uint dbcv_reserved;
            /// <summary>
            /// Example: a mask of 0x10 has only bit 4 set, which is E:; several bits can be set at
            /// once.
            /// </summary>
            public uint dbcv_unitmask;
            public ushort dbcv_flags;
        }

        #region user32

        public static bool IsIconic(IntPtr hWnd)
        {
            return User32.IsIconic(hWnd);
        }

        public static bool ShowWindowAsync(IntPtr hWnd, int nCmdShow)
        {
            return User32.ShowWindowAsync(hWnd, nCmdShow);
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            return User32.SetForegroundWindow(hWnd);
        }

        public static bool PostMessage(IntPtr hWnd, WM msg, int wParam, int lParam)
        {
            return User32.PostMessage(hWnd, (int)msg, new IntPtr(wParam), new IntPtr(lParam));
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            // Waits for the window to handle the message. The IntPtr result is narrowed with
            // ToInt32, which throws OverflowException in a 64-bit process when the value does not
            // fit in 32 bits.
            return User32.SendMessage(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam)).ToInt32();
        }

        public static bool PeekMessage(ref MSG lpMsg, int hWnd, int wMsgFilterMin, int wMsgFilterMax, PeekMsgOption wRemoveMsg)
        {
            // An hWnd of 0 becomes IntPtr.Zero, which in Win32 means any window of the calling
            // thread; equal min and max filters limit the call to one message number.
            return User32.PeekMessage(ref lpMsg, new IntPtr(hWnd), wMsgFilterMin, wMsgFilterMax, (int)wRemoveMsg);
        }

        public static int DispatchMessage(ref MSG lpMsg)
        {
            return User32.DispatchMessage(ref lpMsg);
        }

        /// <summary>
        /// たまっている WM_PAINT を取り出して処理する(強制描画)
        /// </summary>
        public static void PeekPaintMessage()
        {
            MSG msg = new MSG();
            // Loops until no WM_PAINT is left for this thread's windows; each one is dispatched so
            // its window paints now instead of after other queued input.
            while (PeekMessage(ref msg, 0, (int)WMessages.WM_PAINT, (int)WMessages.WM_PAINT, PeekMsgOption.PM_REMOVE))
            {
                DispatchMessage(ref msg);
            }
        }

        #endregion

        /// <summary>
        /// comctl32 のドラッグイメージ
        /// </summary>
        public static class DragHelper
        {
            /// <summary>
            /// Win32 drag images are used in this order: ImageList_BeginDrag, ImageList_DragEnter,
            /// any number of ImageList_DragMove calls, then ImageList_EndDrag.
            /// </summary>
            public static bool ImageList_BeginDrag(IntPtr himlTrack, int iTrack, int dxHotspot, int dyHotspot)
            {
                return Comctl32.ImageList_BeginDrag(himlTrack, iTrack, dxHotspot, dyHotspot);
            }

            public static bool ImageList_DragEnter(IntPtr hwndLock, int x, int y)
            {
                return Comctl32.ImageList_DragEnter(hwndLock, x, y);
            }

            public static bool ImageList_DragMove(int x, int y)
            {
                return Comctl32.ImageList_DragMove(x, y);
            }

            public static void ImageList_EndDrag()
            {
                Comctl32.ImageList_EndDrag();
            }
        }

        #region kernel32

        public const int DRIVE_REMOVABLE = 2;

        /// <summary>
        /// 論理ドライブの一覧(Windows では DriveInfo.GetDrives と同じ)
        /// </summary>
        public static DriveInfo[] GetDrives()
        {
            return Kernel32.GetDrives();
        }

        /// <summary>
        /// ドライブ文字("E"、"E:"、"E:\")またはパスのドライブ(Windows では new DriveInfo と同じ)
        /// </summary>
        public static DriveInfo GetDriveInfo(string driveName)
        {
            return Kernel32.GetDriveInfo(driveName);
        }

        /// <summary>
        /// フルパス("E:\..." はドライブ E: 上のパス)
        /// </summary>
        public static string GetFullPathName(string fileName)
        {
            return Kernel32.GetFullPathName(fileName);
        }

        /// <summary>
        /// Win32 expects a root path with a trailing backslash, such as "E:\"; compare the result
        /// with DRIVE_REMOVABLE.
        /// </summary>
        public static int GetDriveType(string rootPathName)
        {
            return Kernel32.GetDriveType(rootPathName);
        }

        /// <summary>
        /// ボリュームのシリアル番号。取得できなければ false
        /// </summary>
        public static bool GetVolumeInformation(string rootPathName, out uint volumeSerialNumber)
        {
            // volumeSerialNumber is meaningful only when this returns true.
            return Kernel32.GetVolumeInformation(rootPathName, out volumeSerialNumber);
        }

        /// <summary>
        /// 8.3 形式のパス。失敗すると 0 を返します。
        /// </summary>
        public static uint GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, uint cchBuffer)
        {
            // cchBuffer gives how many characters lpszShortPath may receive, so pass the builder's
            // capacity.
            return Kernel32.GetShortPathName(lpszLongPath, lpszShortPath, cchBuffer);
        }

        #endregion
    }
}
