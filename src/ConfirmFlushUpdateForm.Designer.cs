using Zalnodor;
using Zalnodor.Controls;

namespace Zalnodor
{
partial class ConfirmFlushUpdateForm
{
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmFlushUpdateForm));
        this.pictureBoxSysIcon = new System.Windows.Forms.PictureBox();
        this.labelMessage = new System.Windows.Forms.Label();
        this.radioButtonUpdate = new System.Windows.Forms.RadioButton();
        this.radioButtonPending = new System.Windows.Forms.RadioButton();
        this.buttonYes = new System.Windows.Forms.Button();
        this.radioButtonDelete = new System.Windows.Forms.RadioButton();
        ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).BeginInit();
        this.SuspendLayout();
        // 
        // pictureBoxSysIcon
        // 
        this.pictureBoxSysIcon.AccessibleDescription = null;
        this.pictureBoxSysIcon.AccessibleName = null;
        resources.ApplyResources(this.pictureBoxSysIcon, "pictureBoxSysIcon");
        this.pictureBoxSysIcon.BackgroundImage = null;
        this.pictureBoxSysIcon.Font = null;
        this.pictureBoxSysIcon.ImageLocation = null;
        this.pictureBoxSysIcon.Name = "pictureBoxSysIcon";
        this.pictureBoxSysIcon.TabStop = false;
        // 
        // labelMessage
        // 
        this.labelMessage.AccessibleDescription = null;
        this.labelMessage.AccessibleName = null;
        resources.ApplyResources(this.labelMessage, "labelMessage");
        this.labelMessage.Font = null;
        this.labelMessage.Name = "labelMessage";
        // 
        // radioButtonUpdate
        // 
        this.radioButtonUpdate.AccessibleDescription = null;
        this.radioButtonUpdate.AccessibleName = null;
        resources.ApplyResources(this.radioButtonUpdate, "radioButtonUpdate");
        this.radioButtonUpdate.BackgroundImage = null;
        this.radioButtonUpdate.Font = null;
        this.radioButtonUpdate.Name = "radioButtonUpdate";
        this.radioButtonUpdate.TabStop = true;
        this.radioButtonUpdate.UseVisualStyleBackColor = true;
        // 
        // radioButtonPending
        // 
        this.radioButtonPending.AccessibleDescription = null;
        this.radioButtonPending.AccessibleName = null;
        resources.ApplyResources(this.radioButtonPending, "radioButtonPending");
        this.radioButtonPending.BackgroundImage = null;
        this.radioButtonPending.Font = null;
        this.radioButtonPending.Name = "radioButtonPending";
        this.radioButtonPending.TabStop = true;
        this.radioButtonPending.UseVisualStyleBackColor = true;
        // 
        // buttonYes
        // 
        this.buttonYes.AccessibleDescription = null;
        this.buttonYes.AccessibleName = null;
        resources.ApplyResources(this.buttonYes, "buttonYes");
        this.buttonYes.BackgroundImage = null;
        this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
        this.buttonYes.Font = null;
        this.buttonYes.Name = "buttonYes";
        this.buttonYes.UseVisualStyleBackColor = true;
        this.buttonYes.Click += new System.EventHandler(this.buttonYes_Click);
        // 
        // radioButtonDelete
        // 
        this.radioButtonDelete.AccessibleDescription = null;
        this.radioButtonDelete.AccessibleName = null;
        resources.ApplyResources(this.radioButtonDelete, "radioButtonDelete");
        this.radioButtonDelete.BackgroundImage = null;
        this.radioButtonDelete.Font = null;
        this.radioButtonDelete.Name = "radioButtonDelete";
        this.radioButtonDelete.TabStop = true;
        this.radioButtonDelete.UseVisualStyleBackColor = true;
        // 
        // ConfirmFlushUpdateForm
        // 
        this.AcceptButton = this.buttonYes;
        this.AccessibleDescription = null;
        this.AccessibleName = null;
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        resources.ApplyResources(this, "$this");
        this.BackgroundImage = null;
        this.ControlBox = false;
        this.Controls.Add(this.radioButtonDelete);
        this.Controls.Add(this.buttonYes);
        this.Controls.Add(this.radioButtonPending);
        this.Controls.Add(this.radioButtonUpdate);
        this.Controls.Add(this.labelMessage);
        this.Controls.Add(this.pictureBoxSysIcon);
        this.Font = null;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.Icon = null;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ConfirmFlushUpdateForm";
        this.ShowInTaskbar = false;
        ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

	}

	#endregion

	private System.Windows.Forms.PictureBox pictureBoxSysIcon;
	private System.Windows.Forms.Label labelMessage;
	private System.Windows.Forms.RadioButton radioButtonUpdate;
	private System.Windows.Forms.RadioButton radioButtonPending;
	private System.Windows.Forms.Button buttonYes;
	private System.Windows.Forms.RadioButton radioButtonDelete;
}
}
