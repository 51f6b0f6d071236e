/*
 * Shows a fixed notice with a "do not show again" check box. Closing through the button returns OK
 * only when that box is ticked, so the caller reads the choice from the dialog result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// QuickTime がないことを知らせるダイアログ。
    /// 「次回から表示しない」を選んで閉じると OK を返します。
    /// </summary>
    public class QuickTimeNotInstalledForm : IxdavoForm
    {
        private Label labelMessage;
        private CheckBox checkBoxDoNotShow;
        private Button buttonClose;

        public QuickTimeNotInstalledForm()
        {
            InitializeComponent();
            this.Text = Application.ProductName;
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = checkBoxDoNotShow.Checked ? DialogResult.OK : DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.labelMessage = new Label();
            this.checkBoxDoNotShow = new CheckBox();
            this.buttonClose = new Button();
            this.SuspendLayout();

            this.labelMessage.Location = new Point(16, 16);
            this.labelMessage.Size = new Size(336, 48);
            this.labelMessage.Text = "QuickTime is not installed. M4A files cannot be played or imported until it is installed.";
            this.checkBoxDoNotShow.AutoSize = true;
            this.checkBoxDoNotShow.Location = new Point(16, 72);
            this.checkBoxDoNotShow.Text = "Do not show this message again";
            this.buttonClose.Location = new Point(276, 104);
            this.buttonClose.Text = "OK";
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);

            this.AcceptButton = this.buttonClose;
            this.ClientSize = new Size(368, 140);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.checkBoxDoNotShow);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QuickTimeNotInstalledForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
