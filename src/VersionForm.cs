/*
 * About dialog whose texts are filled in from constructor arguments after InitializeComponent has
 * created the labels.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// バージョン情報ダイアログ
    /// </summary>
    public class VersionForm : IxdavoForm
    {
        private Label labelProduct;
        private Label labelVersion;
        private Label labelCopyright;
        private Button buttonOk;

        public VersionForm(string productName, string version, string copyright)
        {
            InitializeComponent();
            this.Text = productName;
            labelProduct.Text = productName;
            labelVersion.Text = "Version " + version;
            labelCopyright.Text = copyright;
        }

        /// <summary>
        /// Enter and Esc both close the dialog with OK, since AcceptButton and CancelButton are the
        /// same button.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelProduct = new Label();
            this.labelVersion = new Label();
            this.labelCopyright = new Label();
            this.buttonOk = new Button();
            this.SuspendLayout();

            this.labelProduct.AutoSize = true;
            this.labelProduct.Font = new Font(this.Font, FontStyle.Bold);
            this.labelProduct.Location = new Point(16, 16);
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(16, 44);
            this.labelCopyright.AutoSize = true;
            this.labelCopyright.Location = new Point(16, 68);
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(196, 100);
            this.buttonOk.Text = "OK";

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new Size(288, 136);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VersionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
