/*
 * Appends timestamped error entries in UTF-8 to the file named by FilePath. Each Write overload
 * funnels into the one that builds the text: a header with local time and message, then type,
 * message and stack trace for the exception and each inner exception. Append serializes writes
 * under a lock and ignores I/O and access errors.
 */
using System;
using System.IO;
using System.Text;

namespace Zalnodor.Utility
{
    /// <summary>
    /// 例外をログファイルに追記します。FilePath が未設定のときは何もしません。
    /// </summary>
    public static class ExceptionLog
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// ログファイルのパス
        /// </summary>
        public static string FilePath { get; set; }

        public static void Write(Exception ex)
        {
            Write(ex, string.Empty);
        }

        public static void Write(Exception ex, string fmt, params object[] prms)
        {
            StringBuilder sb = new StringBuilder();
            // fmt goes through string.Format only when prms is non-empty, so braces in a plain
            // message are written as is.
            sb.AppendFormat("[{0:yyyy/MM/dd HH:mm:ss}] {1}", DateTime.Now, prms.Length == 0 ? fmt : string.Format(fmt, prms));
            sb.AppendLine();
            for (Exception e = ex; e != null; e = e.InnerException)
            {
                sb.AppendLine(e.GetType().FullName + ": " + e.Message);
                sb.AppendLine(e.StackTrace);
            }
            Append(sb.ToString());
        }

        public static void Write(string fmt, params object[] prms)
        {
            Write(null, fmt, prms);
        }

        private static void Append(string text)
        {
            // FilePath is read once, so a concurrent change cannot switch files between the check
            // and the write.
            string path = FilePath;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            lock (_lock)
            {
                try
                {
                    File.AppendAllText(path, text, Encoding.UTF8);
                }
                catch (IOException)
                {
                    // ログが書けなくても処理は続けます。
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
