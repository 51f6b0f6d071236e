/*
 * Dialog that shows a caller's message above a read-only grid of songs picked out of a larger
 * table by ID. For each ID, the constructor copies the first matching row's four columns into
 * tblTemp, skipping IDs with no match. It then commits the rows, binds the grid to the table's
 * default view, hides the ID column, and sets headers and widths. The static ShowDialog builds the
 * form and shows it modally.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor
{
    using System.Data;
    using System.Windows.Forms;
    using Zalnodor.Music.Database;
    using Zalnodor.Controls;
    using Zalnodor.Utility;

    public class SongListForm : IxdavoForm
    {
        /// <summary>
        /// Every column name here must also exist in songTable, since each is read from the source
        /// row by name; a missing column throws.
        /// </summary>
        public readonly InstantDataTable tblTemp = new InstantDataTable(
            "TblTemp",
            new StrColumn("SONG_ID"),
            new StrColumn("SONG_NAME"),
            new StrColumn("ARTIST_NAME"),
            new StrColumn("ALBUM_NAME")
        );

        public SongListForm(DataTable songTable, IEnumerable<string> songIDs, string message)
        :base()
        {
            this.InitializeComponent();
            
            this.label.Text = message;

            foreach (var songID in songIDs)
            {
                // Builds a filter such as SONG_ID='O''Brien', doubling single quotes so the ID
                // stays one literal. A null ID formats as an empty string, giving SONG_ID=''.
                var rows = songTable.Select(String.Format("{0}='{1}'", "SONG_ID", songID == null ? songID : songID.Replace("'", "''")));
                if (0 < rows.Length)
                {
                    // Only the first match is copied, so duplicates in songTable are ignored; an
                    // ID repeated in songIDs adds the row again.
                    var oldRow = rows[0];
                    var newRow = tblTemp.NewRow();
                    foreach (DataColumn newColumn in tblTemp.Columns)
                    {
                        newRow[newColumn] = oldRow[newColumn.ColumnName];
                    }
                    tblTemp.Rows.Add(newRow);
                }
            }
            // Marks the added rows as unchanged, so the bound view holds committed data.
            tblTemp.AcceptChanges();

            // The name lookups below expect the grid to generate one column per table column,
            // named after it, when DataSource is set.
            this.dataGridView.DataSource = tblTemp.DefaultView;
            {
                DataGridViewColumnCollection columns = dataGridView.Columns;
                columns["SONG_ID"].Visible = false;

                // With AutoSizeColumnsMode.Fill set below, FillWeight sets each column's share.
                // Three equal weights of 300 split the width into thirds.
                columns["SONG_NAME"].Width = 300;
                columns["SONG_NAME"].FillWeight = 300;
                columns["SONG_NAME"].HeaderText = Properties.Resources.String_FileListColumn_SongName;
                columns["SONG_NAME"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

                columns["ARTIST_NAME"].Width = 300;
                columns["ARTIST_NAME"].FillWeight = 300;
                columns["ARTIST_NAME"].HeaderText = Properties.Resources.String_FileListColumn_ArtistName;
                columns["ARTIST_NAME"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

                columns["ALBUM_NAME"].Width = 300;
                columns["ALBUM_NAME"].FillWeight = 300;
                columns["ALBUM_NAME"].HeaderText = Properties.Resources.String_FileListColumn_AlbumName;
                columns["ALBUM_NAME"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

                dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                // Replaces the Fixed3D border set in InitializeComponent.
                dataGridView.BorderStyle = BorderStyle.FixedSingle;
            }
        }

        /// <summary>
        /// Blocks until the dialog closes; the dialog result is not returned.
        /// </summary>
        public static void ShowDialog(DataTable songTable, IEnumerable<string> songIDs, string message)
        {
            var form = new SongListForm(songTable,songIDs,message);
            form.ShowDialog();
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// 使用されているリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SongListForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnOK = new System.Windows.Forms.Button();
            this.label = new System.Windows.Forms.Label();
            this.grpList = new System.Windows.Forms.GroupBox();
            this.dataGridView = new Zalnodor.Controls.IxdavoBasicDataGridView();
            this.grpList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.AccessibleDescription = null;
            this.btnOK.AccessibleName = null;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackgroundImage = null;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Font = null;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // label
            // 
            this.label.AccessibleDescription = null;
            this.label.AccessibleName = null;
            resources.ApplyResources(this.label, "label");
            this.label.Font = null;
            this.label.Name = "label";
            // 
            // grpList
            // 
            this.grpList.AccessibleDescription = null;
            this.grpList.AccessibleName = null;
            resources.ApplyResources(this.grpList, "grpList");
            this.grpList.BackgroundImage = null;
            this.grpList.Controls.Add(this.dataGridView);
            this.grpList.Font = null;
            this.grpList.Name = "grpList";
            this.grpList.TabStop = false;
            // 
            // dataGridView
            // 
            this.dataGridView.AccessibleDescription = null;
            this.dataGridView.AccessibleName = null;
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.AlternatingRowsDefaultCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(219, 219, 219);
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView.BackgroundImage = null;
            this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView.ColumnGridColor = System.Drawing.Color.FromArgb(58, 58, 58);
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(112, 112, 112);
            dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView.EnableHeadersVisualStyles = false;
            this.dataGridView.Font = null;
            this.dataGridView.GridColor = System.Drawing.Color.FromArgb(181, 181, 181);
            this.dataGridView.HideSelection = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 8F);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.SelectionActiveColorEnd = System.Drawing.Color.FromArgb(146, 138, 253);
            this.dataGridView.SelectionActiveColorStart = System.Drawing.Color.FromArgb(39, 0, 61);
            this.dataGridView.SelectionActiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.dataGridView.SelectionDeactiveColorEnd = System.Drawing.Color.FromArgb(230, 235, 248);
            this.dataGridView.SelectionDeactiveColorStart = System.Drawing.Color.FromArgb(192, 205, 228);
            this.dataGridView.SelectionDeactiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.ShowCellErrors = false;
            this.dataGridView.ShowCellToolTips = false;
            this.dataGridView.ShowRowErrors = false;
            this.dataGridView.SortImageAscending = global::Zalnodor.CommonImageResource.icon_sort_ascending;
            this.dataGridView.SortImageDescending = global::Zalnodor.CommonImageResource.icon_sort_descending;
            this.dataGridView.StandardTab = true;
            // 
            // SongListForm
            // 
            this.AcceptButton = this.btnOK;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.grpList);
            this.Controls.Add(this.label);
            this.Controls.Add(this.btnOK);
            this.Font = null;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SongListForm";
            this.ShowInTaskbar = false;
            this.grpList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Button btnOK;
        public Controls.IxdavoBasicDataGridView dataGridView;
        public System.Windows.Forms.Label label;
        public System.Windows.Forms.GroupBox grpList;
        #endregion
    }
}
