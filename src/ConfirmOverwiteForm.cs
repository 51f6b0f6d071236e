/*
 * Shows an overwrite confirmation dialog with a question icon, a message and the name of the
 * object that would be overwritten, plus six answer buttons. The constructor builds the controls,
 * then fills the icon and both labels. Each button's Click handler stores one ConfirmDialogResult
 * in _dialogResult and closes the form, and the caller reads ConfirmOverwriteDialogResult once the
 * form has closed. Enter clicks the Yes button and Esc clicks the Cancel button, because they are
 * the AcceptButton and CancelButton, so both keys go through the same handlers.
 */
using System;
using System.Windows.Forms;
using KM = Zalnodor.Music;
using Zalnodor.Common;
using Zalnodor.Controls;


namespace Zalnodor
{
    public class ConfirmOverwiteForm : IxdavoForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBoxSysIcon;
        private System.Windows.Forms.Label labelConfirmMessage;
        private System.Windows.Forms.Label labelOverwriteObject;
        private System.Windows.Forms.Button buttonYes;
        private System.Windows.Forms.Button buttonAllYes;
        private System.Windows.Forms.Button buttonLatestOverwite;
        private System.Windows.Forms.Button buttonNo;
        private System.Windows.Forms.Button buttonAllNo;
        private System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Answer chosen by the user. It is set only by the button handlers, so closing the form
        /// another way (for example from the title bar) leaves it at the enum's default value.
        /// </summary>
        private ConfirmDialogResult _dialogResult;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmOverwiteForm));
            this.pictureBoxSysIcon = new System.Windows.Forms.PictureBox();
            this.labelConfirmMessage = new System.Windows.Forms.Label();
            this.labelOverwriteObject = new System.Windows.Forms.Label();
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonAllYes = new System.Windows.Forms.Button();
            this.buttonLatestOverwite = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonAllNo = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxSysIcon
            // 
            resources.ApplyResources(this.pictureBoxSysIcon, "pictureBoxSysIcon");
            this.pictureBoxSysIcon.Name = "pictureBoxSysIcon";
            this.pictureBoxSysIcon.TabStop = false;
            // 
            // labelConfirmMessage
            // 
            resources.ApplyResources(this.labelConfirmMessage, "labelConfirmMessage");
            this.labelConfirmMessage.Name = "labelConfirmMessage";
            // 
            // labelOverwriteObject
            // 
            resources.ApplyResources(this.labelOverwriteObject, "labelOverwriteObject");
            this.labelOverwriteObject.MaximumSize = new System.Drawing.Size(520, 0);
            this.labelOverwriteObject.Name = "labelOverwriteObject";
            // 
            // buttonYes
            // 
            resources.ApplyResources(this.buttonYes, "buttonYes");
            this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.UseVisualStyleBackColor = true;
            this.buttonYes.Click += new System.EventHandler(this.buttonYes_Click);
            // 
            // buttonAllYes
            // 
            resources.ApplyResources(this.buttonAllYes, "buttonAllYes");
            this.buttonAllYes.Name = "buttonAllYes";
            this.buttonAllYes.UseVisualStyleBackColor = true;
            this.buttonAllYes.Click += new System.EventHandler(this.buttonAllYes_Click);
            // 
            // buttonLatestOverwite
            // 
            resources.ApplyResources(this.buttonLatestOverwite, "buttonLatestOverwite");
            this.buttonLatestOverwite.Name = "buttonLatestOverwite";
            this.buttonLatestOverwite.UseVisualStyleBackColor = true;
            this.buttonLatestOverwite.Click += new System.EventHandler(this.buttonbuttonLatestOverwite_Click);
            // 
            // buttonNo
            // 
            resources.ApplyResources(this.buttonNo, "buttonNo");
            this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.UseVisualStyleBackColor = true;
            this.buttonNo.Click += new System.EventHandler(this.buttonNo_Click);
            // 
            // buttonAllNo
            // 
            resources.ApplyResources(this.buttonAllNo, "buttonAllNo");
            this.buttonAllNo.Name = "buttonAllNo";
            this.buttonAllNo.UseVisualStyleBackColor = true;
            this.buttonAllNo.Click += new System.EventHandler(this.buttonAllNo_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // ConfirmOverwiteForm
            // 
            this.AcceptButton = this.buttonYes;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.buttonCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonAllNo);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonLatestOverwite);
            this.Controls.Add(this.buttonAllYes);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.labelOverwriteObject);
            this.Controls.Add(this.labelConfirmMessage);
            this.Controls.Add(this.pictureBoxSysIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmOverwiteForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSysIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// InitializeComponent must run first because it creates the picture box and labels that
        /// the next lines fill in.
        /// </summary>
        public ConfirmOverwiteForm(
            string confirmMessage,
            string overwriteObject
        )
        {
            InitializeComponent();

            // The system question icon is set here rather than from the form's resources and is
            // converted to a bitmap for the PictureBox.
            this.pictureBoxSysIcon.Image = System.Drawing.SystemIcons.Question.ToBitmap();
            this.labelConfirmMessage.Text = confirmMessage;
            this.labelOverwriteObject.Text = overwriteObject;
        }

        private void buttonYes_Click(object sender, EventArgs e)
        {
            this._dialogResult = ConfirmDialogResult.Yes;
            this.Close();
        }

        private void buttonAllYes_Click(object sender, EventArgs e)
        {
            this._dialogResult = ConfirmDialogResult.AllYes;
            this.Close();
        }

        private void buttonbuttonLatestOverwite_Click(object sender, EventArgs e)
        {
            this._dialogResult = ConfirmDialogResult.Overwrite;
            this.Close();
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            this._dialogResult = ConfirmDialogResult.No;
            this.Close();
        }

        private void buttonAllNo_Click(object sender, EventArgs e)
        {
            this._dialogResult = ConfirmDialogResult.AllNo;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this._dialogResult = ConfirmDialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Read this after the form closes, since each handler sets the value just before calling
        /// Close.
        /// </summary>
        public ConfirmDialogResult ConfirmOverwriteDialogResult
        {
            get
            {
                return this._dialogResult;
            }
        }
    }
}
