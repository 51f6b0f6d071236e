using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Utility;

namespace Zalnodor
{
    /// <summary>
    /// 処理中に表示するモーダルの待機フォーム。
    /// 表示されると PrepareMethod、DoWorkMethod の順に実行し、どちらかが false を返すと Abort で閉じます。
    /// </summary>
    public class WaitModalForm : Form
    {
        /// <summary>メッセージ</summary>
        public readonly Label Label;
        /// <summary>進捗</summary>
        public readonly ProgressBar ProgressBar;
        /// <summary>準備処理 (null 可)</summary>
        public FunctionDelegate<bool> PrepareMethod;
        /// <summary>本処理 (null 可)。終わったらフォームを閉じます</summary>
        public FunctionDelegate<bool> DoWorkMethod;

        public WaitModalForm()
        {
            this.Label = new Label();
            this.ProgressBar = new ProgressBar();
            this.SuspendLayout();
            this.Label.Location = new Point(12, 12);
            this.Label.Size = new Size(296, 36);
            this.ProgressBar.Location = new Point(12, 52);
            this.ProgressBar.Size = new Size(296, 18);
            this.ProgressBar.Style = ProgressBarStyle.Marquee;
            this.ClientSize = new Size(320, 84);
            this.Controls.Add(this.Label);
            this.Controls.Add(this.ProgressBar);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if ((PrepareMethod != null && !PrepareMethod()) || (DoWorkMethod != null && !DoWorkMethod()))
            {
                this.DialogResult = DialogResult.Abort;
            }
        }
    }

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
