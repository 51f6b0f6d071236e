/*
 * Dialog that lists rows of tblTocs in a grid and lets the user change the album art of the
 * selected row. The constructor binds each grid column to a table column by name and uses the
 * table's default view as the data source. Selecting a row copies its title, artist and image into
 * the read-only text boxes and the picture box. When the picture box raises AlbumArtChange, the
 * handler writes the new image back into the AlbumArt cell of the selected rows, and so into
 * tblTocs. OK and Cancel close the dialog with the matching DialogResult; the edits remain in
 * tblTocs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Zalnodor.Controls;
using System.Collections.Generic;

using Zalnodor.Music.Database;

namespace Zalnodor
{
    public class FlashUpdate_AlbumSelectForm : IxdavoForm
    {
        #region Components

        private IContainer components;
        private Button btnCancel;
        private GroupBox grpUpdateInfo;
        private Button btnOK;
        public IxdavoBasicDataGridView dataGridView;
        public Label lblMessage;
        private ContextMenuStrip contextMenu;
        private GroupBox groupBoxAlbumArt;
        private IxdavoAlbumArtPictureBox albumArtPictureBox;
        private Button referenceImageButton;
        private Button deleteImageButton;
        private Label albumNameLabel;
        private Label artistNameLabel;
        public TextBox albumNameTextBox;
        public TextBox artistNameTextBox;
        public ToolStripMenuItem webSearchWikipediaToolStripMenuItem;
        public ToolStripMenuItem webSearchAmazonToolStripMenuItem;
        private DataGridViewCheckBoxColumn Column_Enable;
        private DataGridViewTextBoxColumn Column_TocID;
        private DataGridViewTextBoxColumn Column_AlbumID;
        private DataGridViewTextBoxColumn Column_MediaNum;
        private DataGridViewImageColumn Column_AlbumArt;
        private DataGridViewTextBoxColumn Column_ArtistName;
        private DataGridViewTextBoxColumn Column_Title;
        private DataGridViewTextBoxColumn Column_TrackCount;
        private DataGridViewTextBoxColumn Column_CandidateCount;
        private DataGridViewButtonColumn Column_Button;

        #endregion

        /// <summary>
        /// Backing table for the grid. Its column names are the DataPropertyName values set in the
        /// constructor, so renaming either side breaks the binding. AlbumArt is typed as Bitmap,
        /// which is what the selection handler expects to read.
        /// </summary>
        public readonly InstantDataTable tblTocs = new InstantDataTable("TblTocs", new BoolColumn("Enabled"), new StrColumn("TocID"),
                                new StrColumn("AlbumID"), new StrColumn("MediaNum"), new EasyColumn("AlbumArt", typeof(Bitmap)), new StrColumn("ArtistName"),
                                new StrColumn("Title"), new IntColumn("TrackCount"), new IntColumn("CandidateCount"), new StrColumn("ButtonText", "..."));


        public FlashUpdate_AlbumSelectForm()
        {
            InitializeComponent();
            webSearchAmazonToolStripMenuItem.Visible = false; // Amazon browsing is disabled.

            // The title and track-count headers come from localized resources and replace the
            // texts applied in InitializeComponent.
            dataGridView.Columns["Column_Title"].HeaderText = Properties.Resources.String_FileListColumn_SongName;
            dataGridView.Columns["Column_TrackCount"].HeaderText = Properties.Resources.String_NumbderOfSongs;
            // Ties each grid column built in InitializeComponent to a tblTocs column; these
            // strings must match the names given in tblTocs.
            this.Column_Enable.DataPropertyName = "Enabled";
            this.Column_TocID.DataPropertyName = "TocID";
            this.Column_AlbumID.DataPropertyName = "AlbumID";
            this.Column_MediaNum.DataPropertyName = "MediaNum";
            this.Column_Title.DataPropertyName = "Title";
            this.Column_TrackCount.DataPropertyName = "TrackCount";
            this.Column_Button.DataPropertyName = "ButtonText";
            this.Column_AlbumArt.DataPropertyName = "AlbumArt";
            this.Column_ArtistName.DataPropertyName = "ArtistName";
            this.Column_CandidateCount.DataPropertyName = "CandidateCount";

            // Binding to the DefaultView lets the grid sort through the view without reordering
            // the table's rows.
            dataGridView.DataSource = tblTocs.DefaultView;
            // Replaces the Fixed3D border set in InitializeComponent.
            dataGridView.BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// Changes only the displayed value of the album art column. A missing image (null or
        /// DBNull) shows kaiseki_no and any stored image shows kaiseki_finish, so the cell shows a
        /// status icon rather than the picture itself. Header cells, whose index is -1, are
        /// skipped.
        /// </summary>
        private void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.RowIndex < 0)
                return;

            DataGridViewColumn col = dataGridView.Columns[e.ColumnIndex];

            if (col.Name == Column_AlbumArt.Name)
            {
                if (e.Value == null || e.Value is DBNull)
                {
                    e.Value = CommonImageResource.kaiseki_no;
                }
                else
                {
                    e.Value = CommonImageResource.kaiseki_finish;
                }
            }
        }

        /// <summary>
        /// Fills the detail area from the first selected row; MultiSelect is off, so there is at
        /// most one. With no selection the fields keep their previous values. Title and ArtistName
        /// are cast directly to string, so those cells must hold a string or null. The as-cast
        /// turns DBNull into null for the image.
        /// </summary>
        private void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            if (dataGridView.SelectedRows.Count < 1)
                return;

            DataGridViewRow row = dataGridView.SelectedRows[0];

            albumNameTextBox.Text = (string)row.Cells[Column_Title.Name].Value;
            artistNameTextBox.Text = (string)row.Cells[Column_ArtistName.Name].Value;

            Bitmap albumArt = row.Cells[Column_AlbumArt.Name].Value as Bitmap;

            albumArtPictureBox.SetAlbumArt(albumArt);
        }

        /// <summary>
        /// The grid cell is not touched here; only albumArtPictureBox_AlbumArtChange writes images
        /// back to tblTocs.
        /// </summary>
        private void deleteImageButton_Click(object sender, EventArgs e)
        {
            albumArtPictureBox.SetAlbumArt(null);
        }

        /// <summary>
        /// Choosing and loading the file, and any message for an unsupported file, are left to the
        /// picture box.
        /// </summary>
        private void referenceImageButton_Click(object sender, EventArgs e)
        {
            albumArtPictureBox.OpenAlbumArtFileDialog(Properties.Resources.String_Property_ImportImageDialogTitle, Properties.Resources.String_Property_ImportImageFilter, Properties.Resources.String_MsgBox_NotSupportedFile);
        }

        /// <summary>
        /// The form itself has AllowDrop set, so a drop anywhere on it is handled; the picture box
        /// decides the allowed effect.
        /// </summary>
        private void FlashUpdate_AlbumSelectForm_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = albumArtPictureBox.AlbumArtDragEnter(e);
        }

        private void FlashUpdate_AlbumSelectForm_DragDrop(object sender, DragEventArgs e)
        {
            albumArtPictureBox.AlbumArtDragDrop(e, Properties.Resources.String_MsgBox_NotSupportedFile);
        }

        /// <summary>
        /// Writing the cell value stores the image in the bound tblTocs row. An image that is not a
        /// Bitmap, or none at all, is written as null.
        /// </summary>
        private void albumArtPictureBox_AlbumArtChange(object sender, EventArgs e)
        {
            Bitmap albumArt = albumArtPictureBox.Image as Bitmap;
            foreach (DataGridViewRow row in dataGridView.SelectedRows)
            {
                row.Cells[Column_AlbumArt.Name].Value = albumArt;
            }
        }

        /// <summary>
        /// Puts keyboard focus on the grid once the form is first shown.
        /// </summary>
        private void FlashUpdate_AlbumSelectForm_Shown(object sender, EventArgs e)
        {
            dataGridView.Focus();
        }

        private void FlashUpdate_AlbumSelectForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Both search items are disabled each time the menu opens. Wikipedia is enabled only for a
        /// non-empty artist name, and Amazon also needs a non-empty title. The as-casts make DBNull
        /// count as empty.
        /// </summary>
        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            webSearchAmazonToolStripMenuItem.Enabled = false;
            webSearchWikipediaToolStripMenuItem.Enabled = false;
            if (dataGridView.SelectedRows.Count < 1)
                return;

            DataGridViewRow row = dataGridView.SelectedRows[0];

            string ArtistName = row.Cells[Column_ArtistName.Name].Value as string;
            string AlbumTitle = row.Cells[Column_Title.Name].Value as string;

            if (!String.IsNullOrEmpty(ArtistName))
            {
                webSearchWikipediaToolStripMenuItem.Enabled = true;
                if (!String.IsNullOrEmpty(AlbumTitle))
                    webSearchAmazonToolStripMenuItem.Enabled = true;
            }
        }

        #region Designer

        /// <summary>
        /// Disposes the component container, which owns the context menu, before the base class
        /// disposes the form and its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. Sizes, positions and texts come from the form's resources through
        /// ApplyResources, while colors, column fill weights and event handlers are set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlashUpdate_AlbumSelectForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpUpdateInfo = new System.Windows.Forms.GroupBox();
            this.albumNameTextBox = new System.Windows.Forms.TextBox();
            this.artistNameTextBox = new System.Windows.Forms.TextBox();
            this.albumNameLabel = new System.Windows.Forms.Label();
            this.artistNameLabel = new System.Windows.Forms.Label();
            this.dataGridView = new Zalnodor.Controls.IxdavoBasicDataGridView();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.webSearchAmazonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.webSearchWikipediaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lblMessage = new System.Windows.Forms.Label();
            this.groupBoxAlbumArt = new System.Windows.Forms.GroupBox();
            this.albumArtPictureBox = new Zalnodor.Controls.IxdavoAlbumArtPictureBox();
            this.referenceImageButton = new System.Windows.Forms.Button();
            this.deleteImageButton = new System.Windows.Forms.Button();
            this.Column_Enable = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column_TocID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_AlbumID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_MediaNum = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_AlbumArt = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column_ArtistName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Title = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_TrackCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_CandidateCount = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column_Button = new System.Windows.Forms.DataGridViewButtonColumn();
            this.grpUpdateInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.contextMenu.SuspendLayout();
            this.groupBoxAlbumArt.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.albumArtPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // grpUpdateInfo
            // 
            resources.ApplyResources(this.grpUpdateInfo, "grpUpdateInfo");
            this.grpUpdateInfo.Controls.Add(this.albumNameTextBox);
            this.grpUpdateInfo.Controls.Add(this.artistNameTextBox);
            this.grpUpdateInfo.Controls.Add(this.albumNameLabel);
            this.grpUpdateInfo.Controls.Add(this.artistNameLabel);
            this.grpUpdateInfo.Controls.Add(this.dataGridView);
            this.grpUpdateInfo.Controls.Add(this.lblMessage);
            this.grpUpdateInfo.Name = "grpUpdateInfo";
            this.grpUpdateInfo.TabStop = false;
            // 
            // albumNameTextBox
            // 
            resources.ApplyResources(this.albumNameTextBox, "albumNameTextBox");
            this.albumNameTextBox.Name = "albumNameTextBox";
            this.albumNameTextBox.ReadOnly = true;
            // 
            // artistNameTextBox
            // 
            resources.ApplyResources(this.artistNameTextBox, "artistNameTextBox");
            this.artistNameTextBox.Name = "artistNameTextBox";
            this.artistNameTextBox.ReadOnly = true;
            // 
            // albumNameLabel
            // 
            resources.ApplyResources(this.albumNameLabel, "albumNameLabel");
            this.albumNameLabel.Name = "albumNameLabel";
            // 
            // artistNameLabel
            // 
            resources.ApplyResources(this.artistNameLabel, "artistNameLabel");
            this.artistNameLabel.Name = "artistNameLabel";
            // 
            // dataGridView
            // 
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToOrderColumns = true;
            this.dataGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(219)))), ((int)(((byte)(219)))), ((int)(((byte)(219)))));
            this.dataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.dataGridView.ColumnGridColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(58)))), ((int)(((byte)(58)))));
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
            dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_Enable,
            this.Column_TocID,
            this.Column_AlbumID,
            this.Column_MediaNum,
            this.Column_AlbumArt,
            this.Column_ArtistName,
            this.Column_Title,
            this.Column_TrackCount,
            this.Column_CandidateCount,
            this.Column_Button});
            this.dataGridView.ContextMenuStrip = this.contextMenu;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView.EnableHeadersVisualStyles = false;
            this.dataGridView.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(181)))), ((int)(((byte)(181)))), ((int)(((byte)(181)))));
            this.dataGridView.HideSelection = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("MS UI Gothic", 8F);
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.RowTemplate.Height = 21;
            this.dataGridView.SelectionActiveColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(146)))), ((int)(((byte)(138)))), ((int)(((byte)(253)))));
            this.dataGridView.SelectionActiveColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(0)))), ((int)(((byte)(61)))));
            this.dataGridView.SelectionActiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.dataGridView.SelectionDeactiveColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(248)))));
            this.dataGridView.SelectionDeactiveColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(205)))), ((int)(((byte)(228)))));
            this.dataGridView.SelectionDeactiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.ShowCellErrors = false;
            this.dataGridView.ShowCellToolTips = false;
            this.dataGridView.ShowRowErrors = false;
            this.dataGridView.SortImageAscending = global::Zalnodor.CommonImageResource.icon_sort_ascending;
            this.dataGridView.SortImageDescending = global::Zalnodor.CommonImageResource.icon_sort_descending;
            this.dataGridView.StandardTab = true;
            this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView_CellFormatting);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.webSearchAmazonToolStripMenuItem,
            this.webSearchWikipediaToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            // 
            // webSearchAmazonToolStripMenuItem
            // 
            resources.ApplyResources(this.webSearchAmazonToolStripMenuItem, "webSearchAmazonToolStripMenuItem");
            this.webSearchAmazonToolStripMenuItem.Name = "webSearchAmazonToolStripMenuItem";
            // 
            // webSearchWikipediaToolStripMenuItem
            // 
            resources.ApplyResources(this.webSearchWikipediaToolStripMenuItem, "webSearchWikipediaToolStripMenuItem");
            this.webSearchWikipediaToolStripMenuItem.Name = "webSearchWikipediaToolStripMenuItem";
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            // 
            // groupBoxAlbumArt
            // 
            resources.ApplyResources(this.groupBoxAlbumArt, "groupBoxAlbumArt");
            this.groupBoxAlbumArt.Controls.Add(this.albumArtPictureBox);
            this.groupBoxAlbumArt.Controls.Add(this.referenceImageButton);
            this.groupBoxAlbumArt.Controls.Add(this.deleteImageButton);
            this.groupBoxAlbumArt.Name = "groupBoxAlbumArt";
            this.groupBoxAlbumArt.TabStop = false;
            // 
            // albumArtPictureBox
            // 
            this.albumArtPictureBox.AlbumArt = null;
            this.albumArtPictureBox.BackColor = System.Drawing.Color.White;
            this.albumArtPictureBox.BackgroundImage = global::Zalnodor.CommonImageResource.icon_jacket;
            resources.ApplyResources(this.albumArtPictureBox, "albumArtPictureBox");
            this.albumArtPictureBox.Caption = null;
            this.albumArtPictureBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.albumArtPictureBox.IsAlbumArtChanged = false;
            this.albumArtPictureBox.Name = "albumArtPictureBox";
            this.albumArtPictureBox.TabStop = false;
            this.albumArtPictureBox.AlbumArtChange += new Zalnodor.Controls.IxdavoAlbumArtPictureBox.AlbumArtChangeEventHandler(this.albumArtPictureBox_AlbumArtChange);
            // 
            // referenceImageButton
            // 
            resources.ApplyResources(this.referenceImageButton, "referenceImageButton");
            this.referenceImageButton.Name = "referenceImageButton";
            this.referenceImageButton.UseVisualStyleBackColor = true;
            this.referenceImageButton.Click += new System.EventHandler(this.referenceImageButton_Click);
            // 
            // deleteImageButton
            // 
            resources.ApplyResources(this.deleteImageButton, "deleteImageButton");
            this.deleteImageButton.Name = "deleteImageButton";
            this.deleteImageButton.UseVisualStyleBackColor = true;
            this.deleteImageButton.Click += new System.EventHandler(this.deleteImageButton_Click);
            // 
            // Column_Enable
            // 
            this.Column_Enable.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column_Enable.FillWeight = 10F;
            resources.ApplyResources(this.Column_Enable, "Column_Enable");
            this.Column_Enable.Name = "Column_Enable";
            this.Column_Enable.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // Column_TocID
            // 
            resources.ApplyResources(this.Column_TocID, "Column_TocID");
            this.Column_TocID.Name = "Column_TocID";
            this.Column_TocID.ReadOnly = true;
            // 
            // Column_AlbumID
            // 
            resources.ApplyResources(this.Column_AlbumID, "Column_AlbumID");
            this.Column_AlbumID.Name = "Column_AlbumID";
            this.Column_AlbumID.ReadOnly = true;
            // 
            // Column_MediaNum
            // 
            resources.ApplyResources(this.Column_MediaNum, "Column_MediaNum");
            this.Column_MediaNum.Name = "Column_MediaNum";
            this.Column_MediaNum.ReadOnly = true;
            // 
            // Column_AlbumArt
            // 
            this.Column_AlbumArt.FillWeight = 12F;
            resources.ApplyResources(this.Column_AlbumArt, "Column_AlbumArt");
            this.Column_AlbumArt.Name = "Column_AlbumArt";
            this.Column_AlbumArt.ReadOnly = true;
            // 
            // Column_ArtistName
            // 
            resources.ApplyResources(this.Column_ArtistName, "Column_ArtistName");
            this.Column_ArtistName.Name = "Column_ArtistName";
            this.Column_ArtistName.ReadOnly = true;
            // 
            // Column_Title
            // 
            this.Column_Title.FillWeight = 49.65016F;
            resources.ApplyResources(this.Column_Title, "Column_Title");
            this.Column_Title.Name = "Column_Title";
            this.Column_Title.ReadOnly = true;
            // 
            // Column_TrackCount
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Column_TrackCount.DefaultCellStyle = dataGridViewCellStyle5;
            this.Column_TrackCount.FillWeight = 9.930032F;
            resources.ApplyResources(this.Column_TrackCount, "Column_TrackCount");
            this.Column_TrackCount.Name = "Column_TrackCount";
            this.Column_TrackCount.ReadOnly = true;
            this.Column_TrackCount.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Column_CandidateCount
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Column_CandidateCount.DefaultCellStyle = dataGridViewCellStyle6;
            this.Column_CandidateCount.FillWeight = 10F;
            resources.ApplyResources(this.Column_CandidateCount, "Column_CandidateCount");
            this.Column_CandidateCount.Name = "Column_CandidateCount";
            this.Column_CandidateCount.ReadOnly = true;
            // 
            // Column_Button
            // 
            this.Column_Button.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column_Button.FillWeight = 15F;
            resources.ApplyResources(this.Column_Button, "Column_Button");
            this.Column_Button.Name = "Column_Button";
            this.Column_Button.ReadOnly = true;
            this.Column_Button.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // FlashUpdate_AlbumSelectForm
            // 
            this.AcceptButton = this.btnOK;
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.grpUpdateInfo);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.groupBoxAlbumArt);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FlashUpdate_AlbumSelectForm";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.FlashUpdate_AlbumSelectForm_Load);
            this.Shown += new System.EventHandler(this.FlashUpdate_AlbumSelectForm_Shown);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FlashUpdate_AlbumSelectForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FlashUpdate_AlbumSelectForm_DragEnter);
            this.grpUpdateInfo.ResumeLayout(false);
            this.grpUpdateInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.contextMenu.ResumeLayout(false);
            this.groupBoxAlbumArt.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.albumArtPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
