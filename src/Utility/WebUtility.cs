/*
 * Builds URL-ready search terms and opens URLs with the shell's default handler. Failures are
 * logged through ExceptionLog and shown to the user in a message box rather than thrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Zalnodor.Utility
{
    /// <summary>
    /// Web 検索の URL 用の語の整形と、ブラウザでの表示。
    /// </summary>
    public static class WebUtility
    {
        /// <summary>
        /// Wikipedia の記事名にします。前後の空白を除き、空白は '_'、残りは URL エンコード。null は空文字。
        /// </summary>
        public static string NormalizeForWikipedia(string word)
        {
            // Example: " New York " gives "New_York". Only ASCII spaces become '_', and other
            // characters are percent-encoded as UTF-8.
            return Uri.EscapeDataString((word ?? string.Empty).Trim().Replace(' ', '_'));
        }

        /// <summary>
        /// 検索語にします。連続する空白は一つにまとめて '+'、残りは URL エンコード。null は空文字。
        /// </summary>
        public static string NormalizeForAmazon(string word)
        {
            string[] words = (word ?? string.Empty).Split(new char[] { ' ', '\u3000' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < words.Length; i++)
            {
                words[i] = Uri.EscapeDataString(words[i]);
            }
            return string.Join("+", words);
        }

        /// <summary>
        /// 既定のブラウザで URL を開きます。開けなければ owner にエラーを表示します。
        /// </summary>
        public static void Search(IWin32Window owner, string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                ExceptionLog.Write(ex, "WebUtility.Search");
                MessageBox.Show(owner, Properties.Resources.String_Message_ErrorHasOccurred, Application.ProductName,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
    }
}
