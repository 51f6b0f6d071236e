using System;

namespace Zalnodor.Utility
{
    /// <summary>
    /// 動作ログ。Debug はデバッガ出力へ、Error は ExceptionLog へ書きます。
    /// </summary>
    public static class Log
    {
        public static void Debug(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        public static void Error(Exception ex)
        {
            ExceptionLog.Write(ex, "Error");
        }
    }
}
