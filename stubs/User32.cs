// Stand-in for user32.dll (IsIconic, ShowWindowAsync, SetForegroundWindow, PostMessage, SendMessage,
// PeekMessage, DispatchMessage) and for comctl32.dll's drag image (ImageList_BeginDrag, _DragEnter,
// _DragMove, _EndDrag), which Mono does not have. The work goes through Mono's Windows Forms: a window
// of this process is reached through its Form (Control.FromHandle); messages go through Mono's own
// queue (the internal System.Windows.Forms.XplatUI, reached by reflection), so they reach WndProc.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace Zalnodor.Win32
{
    internal static class User32
    {
        private static readonly Type XplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
        private static readonly Type MsgType = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");

        private static object CallXplatUI(string name, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            MethodInfo method = XplatUI.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null,
                new Type[] { typeof(IntPtr), MsgType, typeof(IntPtr), typeof(IntPtr) }, null);
            return method.Invoke(null, new object[] { hWnd, Enum.ToObject(MsgType, msg), wParam, lParam });
        }

        /// <summary>Windows of other processes are not reachable: null.</summary>
        private static Form FormOf(IntPtr hWnd)
        {
            return Control.FromHandle(hWnd) as Form;
        }

        internal static bool IsIconic(IntPtr hWnd)
        {
            Form form = FormOf(hWnd);
            return form != null && form.WindowState == FormWindowState.Minimized;
        }

        internal static bool ShowWindowAsync(IntPtr hWnd, int nCmdShow)
        {
            Form form = FormOf(hWnd);
            if (form == null)
            {
                return false;
            }
            FormWindowState state = FormWindowState.Normal;
            if (nCmdShow == Win32API.SW_SHOWMINIMIZED) state = FormWindowState.Minimized;
            if (nCmdShow == Win32API.SW_SHOWMAXIMIZED) state = FormWindowState.Maximized;
            form.BeginInvoke((MethodInvoker)delegate { form.WindowState = state; });
            return true;
        }

        internal static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = FormOf(hWnd);
            if (form == null)
            {
                return false;
            }
            form.BeginInvoke((MethodInvoker)delegate { form.Activate(); });
            return true;
        }

        internal static bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            return (bool)CallXplatUI("PostMessage", hWnd, msg, wParam, lParam);
        }

        internal static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            return (IntPtr)CallXplatUI("SendMessage", hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// Mono's queue cannot be filtered by message range from outside: the thread's queued
        /// messages (paint and timer among them) are all dispatched here, and none is left to return.
        /// </summary>
        internal static bool PeekMessage(ref Win32API.MSG lpMsg, IntPtr hWnd, int wMsgFilterMin, int wMsgFilterMax, int wRemoveMsg)
        {
            Application.DoEvents();
            return false;
        }

        internal static int DispatchMessage(ref Win32API.MSG lpMsg)
        {
            return 0;
        }
    }

    /// <summary>
    /// Mono's ImageList has no native image list (its Handle is -1), so no image can be drawn from
    /// the handle; the drag itself runs through Windows Forms (DoDragDrop). The calls succeed so the
    /// callers go on with the drag.
    /// </summary>
    internal static class Comctl32
    {
        internal static bool ImageList_BeginDrag(IntPtr himlTrack, int iTrack, int dxHotspot, int dyHotspot)
        {
            return true;
        }

        internal static bool ImageList_DragEnter(IntPtr hwndLock, int x, int y)
        {
            return true;
        }

        internal static bool ImageList_DragMove(int x, int y)
        {
            return true;
        }

        internal static void ImageList_EndDrag()
        {
        }
    }
}
