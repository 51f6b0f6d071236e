/*
 * Message number of WM_DEVICECHANGE, the Win32 notification for hardware and volume changes.
 */
namespace Zalnodor.Win32.Constants
{
    /// <summary>
    /// ウィンドウメッセージ
    /// </summary>
    public static class WindowMessage
    {
        public const int WM_DEVICECHANGE = 0x0219;
    }
}
