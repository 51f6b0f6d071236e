using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor
{
    /// <summary>
    /// 取り込み済みで更新されたファイルを上書きするかを問います。
    /// OK = 以降もすべて上書き、Yes = このファイルを上書き、No = このファイルは飛ばす、Cancel = 以降もすべて飛ばす。
    /// </summary>
    public class ConfirmImportFileOverwriteForm : Controls.IxdavoForm
    {
        private Label labelDescription;
        private Label labelFilePath;

        public ConfirmImportFileOverwriteForm()
        {
            this.labelDescription = new Label();
            this.labelFilePath = new Label();
            this.SuspendLayout();
            this.labelDescription.Location = new Point(12, 12);
            this.labelDescription.Size = new Size(416, 32);
            this.labelFilePath.Location = new Point(12, 48);
            this.labelFilePath.Size = new Size(416, 48);
            this.labelFilePath.AutoEllipsis = true;
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelFilePath);

            string[] texts = { "Yes to All", "Yes", "No", "No to All" };
            DialogResult[] results = { DialogResult.OK, DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
            for (int i = 0; i < texts.Length; i++)
            {
                Button button = new Button();
                button.Text = texts[i];
                button.DialogResult = results[i];
                button.Location = new Point(12 + i * 106, 104);
                button.Size = new Size(98, 25);
                this.Controls.Add(button);
                if (results[i] == DialogResult.Yes)
                {
                    this.AcceptButton = button;
                }
                if (results[i] == DialogResult.Cancel)
                {
                    this.CancelButton = button;
                }
            }

            this.ClientSize = new Size(440, 141);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = ProductName;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 問いの文
        /// </summary>
        public string Description
        {
            set { this.labelDescription.Text = value; }
        }

        /// <summary>
        /// 対象のファイル
        /// </summary>
        public string FilePath
        {
            set { this.labelFilePath.Text = value; }
        }
    }
}
