/*
 * Lets the user pick one album from several candidates and shows the tracks of that album in a
 * read-only grid. The public fields are filled by the caller. The grid is bound to tblTrack's
 * DefaultView, so filtering that view changes which rows appear. The dialog returns OK or Cancel,
 * and the selection is read back from cmbAlbum.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Music.Database;

namespace Zalnodor
{
    /// <summary>
    /// フラッシュアップデートで、TOC に当たったアルバム候補から一つを選ぶダイアログ。
    /// 呼び出し側が cmbAlbum に候補を、tblTrack に候補の全トラックを入れ、RowFilter で選んだアルバムの曲を表示します。
    /// </summary>
    public class FlashUpdate_AlbumSelectDetailForm : IxdavoForm
    {
        public readonly InstantDataTable tblTrack = new InstantDataTable("TblTrack", new StrColumn("TrackID"), new StrColumn("AlbumID"),
                                new StrColumn("MediaNum"), new IntColumn("TrackNumber"), new StrColumn("Title"), new IntColumn("Time"));
        public readonly ComboBox cmbAlbum = new ComboBox();
        public readonly DataGridView dataGridView = new DataGridView();

        public FlashUpdate_AlbumSelectDetailForm()
        {
            Button buttonOK = new Button();
            Button buttonCancel = new Button();
            this.SuspendLayout();
            // DropDownList lets the user choose only items the caller added; typing free text is
            // not possible.
            this.cmbAlbum.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbAlbum.Location = new Point(12, 12);
            this.cmbAlbum.Size = new Size(456, 20);
            this.dataGridView.Location = new Point(12, 40);
            this.dataGridView.Size = new Size(456, 240);
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Binding to DefaultView rather than the table is what makes a RowFilter set on that
            // view show only the chosen album's tracks.
            this.dataGridView.DataSource = this.tblTrack.DefaultView;
            buttonOK.Location = new Point(312, 288);
            buttonOK.Size = new Size(75, 24);
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.Location = new Point(393, 288);
            buttonCancel.Size = new Size(75, 24);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            this.ClientSize = new Size(480, 324);
            this.Controls.Add(this.cmbAlbum);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(buttonOK);
            this.Controls.Add(buttonCancel);
            // Enter confirms with OK and Escape cancels, so keyboard users can close the dialog
            // without the mouse.
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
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
