using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// ダイアログの基底フォーム。所有者（メインウィンドウ）と同じアイコンを使う。
    /// </summary>
    public class IxdavoForm : Form
    {
        protected override void OnLoad(System.EventArgs e)
        {
            if (Owner != null && Owner.Icon != null)
            {
                this.Icon = Owner.Icon;
            }
            base.OnLoad(e);
        }
    }
}
