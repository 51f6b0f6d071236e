/*
 * Displays a fixed-size progress dialog with no close box or logic of its own. Callers update its
 * public label, bar and cancel button directly; the button gets no handler here.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// 汎用の進捗ダイアログ。処理は呼び出し側が Shown などで行い、コントロールを直接更新します。
    /// </summary>
    public class ProgressForm : IxdavoForm
    {
        public Label filePathLabel;
        public ProgressBar fileImportProgressBar;
        public Label fileNumberLabel;
        public Button cancelButton;

        public ProgressForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.filePathLabel = new Label();
            this.fileImportProgressBar = new ProgressBar();
            this.fileNumberLabel = new Label();
            this.cancelButton = new Button();
            this.SuspendLayout();

            this.filePathLabel.AutoEllipsis = true;
            this.filePathLabel.Location = new Point(16, 16);
            this.filePathLabel.Size = new Size(368, 20);
            this.fileImportProgressBar.Location = new Point(16, 44);
            this.fileImportProgressBar.Size = new Size(368, 20);
            this.fileNumberLabel.Location = new Point(16, 72);
            this.fileNumberLabel.Size = new Size(200, 20);
            this.cancelButton.Location = new Point(308, 72);
            this.cancelButton.Text = "Cancel";

            this.ClientSize = new Size(400, 108);
            this.ControlBox = false;
            this.Controls.Add(this.filePathLabel);
            this.Controls.Add(this.fileImportProgressBar);
            this.Controls.Add(this.fileNumberLabel);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
