/*
 * A modal dialog for a failed write of sync data. It shows the system error icon, a message and
 * the name of the object that failed. Each of its three buttons stores Retry, Abort or Ignore and
 * closes the form. The caller reads ConfirmWriteErrorDialogResult after the form has closed.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Zalnodor.Common;
using Zalnodor.Controls;

namespace Zalnodor
{
	/// <summary>
	/// 同期データ書き込みエラー時に使用する確認ダイアログ
	/// </summary>
	public class ConfirmSyncFileWriteErrorForm : IxdavoForm
	{
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button buttonRetry;
		private System.Windows.Forms.Button buttonAbort;
		private System.Windows.Forms.Button buttonIgnore;

		private System.Windows.Forms.Label labelComfirmMessage;
		private System.Windows.Forms.PictureBox pictureBoxSysIcon;


		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelMiddle;
		private TextBox labelWriteErrorObject;

		// 確認ダイアログの戻り値を格納
		private ConfirmDialogResult		_dialogResult;


		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// 破棄するリソースがある場合 true を返します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// デザイナでサポートされている Windows フォーム デザイナのメソッド
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmSyncFileWriteErrorForm));
            this.buttonRetry = new System.Windows.Forms.Button();
            this.buttonAbort = new System.Windows.Forms.Button();
            this.buttonIgnore = new System.Windows.Forms.Button();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.labelComfirmMessage = new System.Windows.Forms.Label();
            this.pictureBoxSysIcon = new System.Windows.Forms.PictureBox();
            this.panelMiddle = new System.Windows.Forms.Panel();
            this.labelWriteErrorObject = new System.Windows.Forms.TextBox();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).BeginInit();
            this.panelMiddle.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonRetry
            // 
            resources.ApplyResources(this.buttonRetry, "buttonRetry");
            this.buttonRetry.Name = "buttonRetry";
            this.buttonRetry.UseVisualStyleBackColor = true;
            this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
            // 
            // buttonAbort
            // 
            resources.ApplyResources(this.buttonAbort, "buttonAbort");
            this.buttonAbort.Name = "buttonAbort";
            this.buttonAbort.UseVisualStyleBackColor = true;
            this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
            // 
            // buttonIgnore
            // 
            resources.ApplyResources(this.buttonIgnore, "buttonIgnore");
            this.buttonIgnore.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonIgnore.Name = "buttonIgnore";
            this.buttonIgnore.UseVisualStyleBackColor = true;
            this.buttonIgnore.Click += new System.EventHandler(this.buttonIgnore_Click);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonAbort);
            this.panelBottom.Controls.Add(this.buttonRetry);
            this.panelBottom.Controls.Add(this.buttonIgnore);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // labelComfirmMessage
            // 
            this.labelComfirmMessage.AutoEllipsis = true;
            resources.ApplyResources(this.labelComfirmMessage, "labelComfirmMessage");
            this.labelComfirmMessage.Name = "labelComfirmMessage";
            // 
            // pictureBoxSysIcon
            // 
            resources.ApplyResources(this.pictureBoxSysIcon, "pictureBoxSysIcon");
            this.pictureBoxSysIcon.Name = "pictureBoxSysIcon";
            this.pictureBoxSysIcon.TabStop = false;
            // 
            // panelMiddle
            // 
            resources.ApplyResources(this.panelMiddle, "panelMiddle");
            this.panelMiddle.Controls.Add(this.labelWriteErrorObject);
            this.panelMiddle.Controls.Add(this.labelComfirmMessage);
            this.panelMiddle.Controls.Add(this.pictureBoxSysIcon);
            this.panelMiddle.Name = "panelMiddle";
            // 
            // labelWriteErrorObject
            // 
            resources.ApplyResources(this.labelWriteErrorObject, "labelWriteErrorObject");
            this.labelWriteErrorObject.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.labelWriteErrorObject.Name = "labelWriteErrorObject";
            this.labelWriteErrorObject.ReadOnly = true;
            // 
            // ConfirmSyncFileWriteErrorForm
            // 
            this.AcceptButton = this.buttonRetry;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonIgnore;
            this.Controls.Add(this.panelMiddle);
            this.Controls.Add(this.panelBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmSyncFileWriteErrorForm";
            this.ShowInTaskbar = false;
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).EndInit();
            this.panelMiddle.ResumeLayout(false);
            this.panelMiddle.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ConfirmSyncFileWriteErrorForm(string confrimMessage, string writeErrorObject)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

            // PictureBox.Image needs an Image, so the system error icon is converted to a bitmap.
            pictureBoxSysIcon.Image = System.Drawing.SystemIcons.Error.ToBitmap();
			labelComfirmMessage.Text = confrimMessage;
			// This is a borderless, read-only TextBox rather than a Label, so the user can select
			// the object text.
			labelWriteErrorObject.Text = writeErrorObject;
		}

		/// <summary>
		/// buttonRetry is also the AcceptButton, so pressing Enter ends here.
		/// </summary>
		private void buttonRetry_Click(object sender, EventArgs e)
		{
			this._dialogResult = ConfirmDialogResult.Retry;
			this.Close();
		}

		private void buttonAbort_Click(object sender, EventArgs e)
		{
			this._dialogResult = ConfirmDialogResult.Abort;
			this.Close();
		}

		/// <summary>
		/// buttonIgnore is also the CancelButton, so pressing Esc ends here as well.
		/// </summary>
		private void buttonIgnore_Click(object sender, EventArgs e)
		{
			this._dialogResult = ConfirmDialogResult.Ignore;
			this.Close();
		}

		/// <summary>
		/// ユーザが確認ダイアログで選択した結果を返す
		/// </summary>
		public ConfirmDialogResult ConfirmWriteErrorDialogResult
		{
			// If the form is closed from the title bar, no button handler runs, and this keeps the
			// enum's default value.
			get
			{
				return _dialogResult;
			}
		}
	}
}
