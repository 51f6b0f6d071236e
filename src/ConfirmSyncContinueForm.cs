using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor
{
    /// <summary>
    /// 一部の曲・プレイリストが転送先で正しく再生できないときに、同期を続けるか確認するダイアログ (Yes / No)
    /// </summary>
    public class ConfirmSyncContinueForm : Form
    {
        public ConfirmSyncContinueForm()
        {
            Label label = new Label();
            Button buttonYes = new Button();
            Button buttonNo = new Button();
            this.SuspendLayout();
            label.Location = new Point(12, 12);
            label.Size = new Size(336, 48);
            label.Text = "Some playlists or songs may not play correctly on the target.\nContinue the synchronization?";
            buttonYes.Location = new Point(186, 68);
            buttonYes.Size = new Size(75, 24);
            buttonYes.Text = "Yes";
            buttonYes.DialogResult = DialogResult.Yes;
            buttonNo.Location = new Point(273, 68);
            buttonNo.Size = new Size(75, 24);
            buttonNo.Text = "No";
            buttonNo.DialogResult = DialogResult.No;
            this.ClientSize = new Size(360, 104);
            this.Controls.Add(label);
            this.Controls.Add(buttonYes);
            this.Controls.Add(buttonNo);
            this.AcceptButton = buttonYes;
            this.CancelButton = buttonNo;
            this.Text = Application.ProductName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
