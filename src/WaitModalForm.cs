/*
 * Modal wait dialog with a caller-set message and a marquee progress bar; its work delegates run
 * on the UI thread inside OnShown. Callers set the Label text and assign the delegates before
 * ShowDialog. The form has no control box, so only code can close it.
 */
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
        /// <summary>本処理 (null 可)。成功したらこの処理の中でフォームを閉じる</summary>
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
            // Base runs first, so Shown event handlers run before the work.
            base.OnShown(e);
            // Short-circuit: a false PrepareMethod skips DoWorkMethod. A null delegate counts as
            // success, so with both null the form stays open.
            if ((PrepareMethod != null && !PrepareMethod()) || (DoWorkMethod != null && !DoWorkMethod()))
            {
                // Setting DialogResult on a form shown with ShowDialog closes it, and ShowDialog
                // returns Abort.
                this.DialogResult = DialogResult.Abort;
            }
        }
    }
}
