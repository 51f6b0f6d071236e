/*
 * Asks whether to remove a CD target together with the files in its folder. Yes, No and Cancel
 * each close the dialog with the matching DialogResult, and Escape acts as Cancel.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// CD ターゲットの削除確認。Yes: フォルダのデータも削除, No: 登録だけ削除, Cancel: 中止
    /// </summary>
    public class DeleteCdFolderForm : IxdavoForm
    {
        private Label labelMessage;
        private Button buttonYes;
        private Button buttonNo;
        private Button buttonCancel;

        public DeleteCdFolderForm()
        {
            InitializeComponent();
            this.Text = Application.ProductName;
        }

        private void InitializeComponent()
        {
            this.labelMessage = new Label();
            this.buttonYes = new Button();
            this.buttonNo = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();

            this.labelMessage.Location = new Point(16, 16);
            this.labelMessage.Size = new Size(336, 48);
            this.labelMessage.Text = "The CD target will be removed. Do you also want to delete the files in its folder?";
            this.buttonYes.DialogResult = DialogResult.Yes;
            this.buttonYes.Location = new Point(104, 76);
            this.buttonYes.Text = "Yes";
            this.buttonNo.DialogResult = DialogResult.No;
            this.buttonNo.Location = new Point(188, 76);
            this.buttonNo.Text = "No";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(272, 76);
            this.buttonCancel.Text = "Cancel";

            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(368, 112);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteCdFolderForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
