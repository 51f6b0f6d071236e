using System;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 検索文字列の入力欄。★検索のときは選んだ★の数を検索文字列にする。
    /// </summary>
    public class IxdavoSearchTextBox : TextBox
    {
        public IxdavoSearchTextBox()
        {
            this.BorderStyle = BorderStyle.None;
        }

        /// <summary>入力を受け付けるか</summary>
        public bool ControlEnabled
        {
            get { return this.Enabled; }
            set { this.Enabled = value; }
        }

        /// <summary>
        /// ★の数を検索文字列にする（0 なら空、TextChanged が発生する）。
        /// </summary>
        public void SetFarvariteStar(int stars, EventArgs e)
        {
            this.Text = (stars > 0) ? stars.ToString() : string.Empty;
        }
    }
}
