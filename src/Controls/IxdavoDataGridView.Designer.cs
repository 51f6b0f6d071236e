using System.Windows.Forms;
using System.Drawing;

namespace Zalnodor.Controls
{
    partial class IxdavoDataGridView
    {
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
            this.components = new System.ComponentModel.Container();
            this.timerScroll = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();

            this.timerScroll.Tick += new System.EventHandler(this.timerScroll_Tick);

            this.AllowDrop = true;
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.AllowUserToResizeRows = false;
            this.BackgroundColor = Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.GridColor = System.Drawing.Color.LightSkyBlue;
            this.ReadOnly = true;
            this.RowHeadersVisible = false;
            this.RowTemplate.Height = 21;
            this.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.RowPrePaint += 
                 new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(
                    this.IxdavoDataGridView_RowPrePaint);
            this.CellPainting +=
                 new System.Windows.Forms.DataGridViewCellPaintingEventHandler(
                    this.IxdavoDataGridView_CellPainting);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        #region UI変数


        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timerScroll;

        #endregion
    }
}
