/*
 * Thin wrappers around MessageBox.Show that always use the application's product name as the
 * caption. They cover a Yes/No question that returns true only for Yes, and OK-only boxes with an
 * information icon or an error icon.
 */
using System.Windows.Forms;

namespace Zalnodor.Utility
{
    /// <summary>
    /// メッセージボックスのユーティリティメソッド集です。
    /// </summary>
    public static class MsgBoxUtility
    {
        /// <summary>
        /// Yes/No ボタン付きメッセージボックスを開き、ユーザーの選択結果を返します。
        /// </summary>
        /// <param name="message">メッセージ文字列</param>
        /// <param name="defButton">既定のボタン</param>
        /// <returns>true:Yes が選択された</returns>
        public static bool Confirm(string message, MessageBoxDefaultButton defButton)
        {
            return MessageBox.Show
                    (
                        message,
                        Application.ProductName,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        defButton
                    )
                    == DialogResult.Yes;
        }

        /// <summary>
        /// Yes/No ボタン付きメッセージボックスを開き、ユーザーの選択結果を返します。
        /// </summary>
        /// <param name="message">メッセージ文字列</param>
        /// <returns>true:Yes が選択された</returns>
        public static bool Confirm(string message)
        {
            // Defaults to Button1, so Yes is preselected.
            return Confirm(message, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// OKボタン付きのメッセージボックスを開きます
        /// </summary>
        /// <param name="message"></param>
        public static void Alert(string message)
        {
            MessageBox.Show
            (
                message,
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Asterisk
            );
        }
        
        /// <summary>
        /// OKボタン付きのエラーメッセージボックスを開きます
        /// </summary>
        /// <param name="message"></param>
        public static void ErrorAlert(string message)
        {
            // Same as Alert except for the Hand icon, which marks the message as an error.
            MessageBox.Show
            (
                message,
                Application.ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Hand
            );
        }
    }
}
