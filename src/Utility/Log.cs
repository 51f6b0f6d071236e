using System;

namespace Zalnodor.Utility
{
    /// <summary>
    /// 動作ログ。Debug は DebugUtility.Trace へ、Error は ExceptionLog へ書きます。
    /// </summary>
    public static class Log
    {
        public static void Debug(string message)
        {
            DebugUtility.Trace("{0}", message);
        }

        public static void Error(Exception ex)
        {
            ExceptionLog.Write(ex, "Error");
        }
    }
}
