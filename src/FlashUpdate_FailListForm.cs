/*
 * Shows a fixed dialog listing album titles under an error message, with a single OK button. The
 * titles are copied into the list box once, in the order given, when the form is built.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// フラッシュアップデートで情報を取得できず、書き込まなかったアルバムの一覧
    /// </summary>
    public class FlashUpdate_FailListForm : IxdavoForm
    {
        private readonly ListBox listBox = new ListBox();

        /// <summary>
        /// albumTitles must not be null, because the foreach over it would throw. An empty list
        /// shows the dialog with nothing listed.
        /// </summary>
        public FlashUpdate_FailListForm(IList<string> albumTitles)
        {
            Label label = new Label();
            Button buttonOK = new Button();
            this.SuspendLayout();
            label.Location = new Point(12, 12);
            label.Size = new Size(336, 20);
            label.Text = Properties.Resources.String_Message_ErrorHasOccurred;
            this.listBox.Location = new Point(12, 36);
            this.listBox.Size = new Size(336, 160);
            foreach (string title in albumTitles)
            {
                this.listBox.Items.Add(title);
            }
            buttonOK.Location = new Point(273, 204);
            buttonOK.Size = new Size(75, 24);
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            this.ClientSize = new Size(360, 240);
            this.Controls.Add(label);
            this.Controls.Add(this.listBox);
            this.Controls.Add(buttonOK);
            // No CancelButton is set, so Escape is not mapped to a button; Enter presses OK.
            this.AcceptButton = buttonOK;
            this.Text = this.ProductName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
