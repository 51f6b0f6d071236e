using Zalnodor;
using Zalnodor.Controls;

namespace Zalnodor
{
partial class EditExInfoForm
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditExInfoForm));
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
      this.lblAlbum = new System.Windows.Forms.Label();
      this.lblArtist = new System.Windows.Forms.Label();
      this.cmbArtist = new System.Windows.Forms.ComboBox();
      this.cmbAlbum = new System.Windows.Forms.ComboBox();
      this.grpSongs = new System.Windows.Forms.GroupBox();
      this.gridSongs = new Zalnodor.Controls.IxdavoBasicDataGridView();
      this.Column_SongName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column_ArtistName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column_AlbumName = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column_SongID = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column_AlbumTrack = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column_ArtistID = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Column_AlbumID = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.btnClear = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOK = new System.Windows.Forms.Button();
      this.tmrInputDelay = new System.Windows.Forms.Timer(this.components);
      this.grpSongs.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gridSongs)).BeginInit();
      this.SuspendLayout();
      // 
      // lblAlbum
      // 
      resources.ApplyResources(this.lblAlbum, "lblAlbum");
      this.lblAlbum.Name = "lblAlbum";
      // 
      // lblArtist
      // 
      resources.ApplyResources(this.lblArtist, "lblArtist");
      this.lblArtist.Name = "lblArtist";
      // 
      // cmbArtist
      // 
      resources.ApplyResources(this.cmbArtist, "cmbArtist");
      this.cmbArtist.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbArtist.Name = "cmbArtist";
      this.cmbArtist.SelectedIndexChanged += new System.EventHandler(this.cmbArtist_cmbAlbum_SelectedIndexChanged);
      // 
      // cmbAlbum
      // 
      resources.ApplyResources(this.cmbAlbum, "cmbAlbum");
      this.cmbAlbum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbAlbum.Name = "cmbAlbum";
      this.cmbAlbum.SelectedIndexChanged += new System.EventHandler(this.cmbArtist_cmbAlbum_SelectedIndexChanged);
      // 
      // grpSongs
      // 
      resources.ApplyResources(this.grpSongs, "grpSongs");
      this.grpSongs.Controls.Add(this.gridSongs);
      this.grpSongs.Name = "grpSongs";
      this.grpSongs.TabStop = false;
      // 
      // gridSongs
      // 
      this.gridSongs.AllowDrop = true;
      this.gridSongs.AllowUserToAddRows = false;
      this.gridSongs.AllowUserToDeleteRows = false;
      this.gridSongs.AllowUserToOrderColumns = true;
      this.gridSongs.AllowUserToResizeRows = false;
      dataGridViewCellStyle2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(225)))), ((int)(((byte)(235)))));
      this.gridSongs.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle2;
      resources.ApplyResources(this.gridSongs, "gridSongs");
      this.gridSongs.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
      this.gridSongs.BackgroundColor = System.Drawing.Color.White;
      this.gridSongs.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.gridSongs.ColumnGridColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(58)))), ((int)(((byte)(58)))));
      dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(112)))), ((int)(((byte)(112)))), ((int)(((byte)(112)))));
      dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      dataGridViewCellStyle3.ForeColor = System.Drawing.Color.White;
      dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.gridSongs.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
      this.gridSongs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this.gridSongs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column_SongName,
            this.Column_ArtistName,
            this.Column_AlbumName,
            this.Column_SongID,
            this.Column_AlbumTrack,
            this.Column_ArtistID,
            this.Column_AlbumID});
      dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle4.BackColor = System.Drawing.Color.White;
      dataGridViewCellStyle4.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
      dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Black;
      dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.White;
      dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.gridSongs.DefaultCellStyle = dataGridViewCellStyle4;
      this.gridSongs.EnableHeadersVisualStyles = false;
      this.gridSongs.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(181)))), ((int)(((byte)(181)))), ((int)(((byte)(181)))));
      this.gridSongs.HideSelection = true;
      this.gridSongs.MultiSelect = false;
      this.gridSongs.Name = "gridSongs";
      this.gridSongs.ReadOnly = true;
      this.gridSongs.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
      dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
      dataGridViewCellStyle5.Font = new System.Drawing.Font("MS UI Gothic", 8F);
      dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
      dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.gridSongs.RowHeadersDefaultCellStyle = dataGridViewCellStyle5;
      this.gridSongs.RowHeadersVisible = false;
      this.gridSongs.RowTemplate.Height = 21;
      this.gridSongs.SelectionActiveColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(146)))), ((int)(((byte)(138)))), ((int)(((byte)(253)))));
      this.gridSongs.SelectionActiveColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(0)))), ((int)(((byte)(61)))));
      this.gridSongs.SelectionActiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
      this.gridSongs.SelectionDeactiveColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(248)))));
      this.gridSongs.SelectionDeactiveColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(205)))), ((int)(((byte)(228)))));
      this.gridSongs.SelectionDeactiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
      this.gridSongs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.gridSongs.ShowCellErrors = false;
      this.gridSongs.ShowCellToolTips = false;
      this.gridSongs.ShowRowErrors = false;
      this.gridSongs.SortImageAscending = global::Zalnodor.CommonImageResource.icon_sort_ascending;
      this.gridSongs.SortImageDescending = global::Zalnodor.CommonImageResource.icon_sort_descending;
      this.gridSongs.StandardTab = true;
      // 
      // Column_SongName
      // 
      resources.ApplyResources(this.Column_SongName, "Column_SongName");
      this.Column_SongName.Name = "Column_SongName";
      this.Column_SongName.ReadOnly = true;
      // 
      // Column_ArtistName
      // 
      resources.ApplyResources(this.Column_ArtistName, "Column_ArtistName");
      this.Column_ArtistName.Name = "Column_ArtistName";
      this.Column_ArtistName.ReadOnly = true;
      // 
      // Column_AlbumName
      // 
      resources.ApplyResources(this.Column_AlbumName, "Column_AlbumName");
      this.Column_AlbumName.Name = "Column_AlbumName";
      this.Column_AlbumName.ReadOnly = true;
      // 
      // Column_SongID
      // 
      resources.ApplyResources(this.Column_SongID, "Column_SongID");
      this.Column_SongID.Name = "Column_SongID";
      this.Column_SongID.ReadOnly = true;
      // 
      // Column_AlbumTrack
      // 
      resources.ApplyResources(this.Column_AlbumTrack, "Column_AlbumTrack");
      this.Column_AlbumTrack.Name = "Column_AlbumTrack";
      this.Column_AlbumTrack.ReadOnly = true;
      // 
      // Column_ArtistID
      // 
      resources.ApplyResources(this.Column_ArtistID, "Column_ArtistID");
      this.Column_ArtistID.Name = "Column_ArtistID";
      this.Column_ArtistID.ReadOnly = true;
      // 
      // Column_AlbumID
      // 
      resources.ApplyResources(this.Column_AlbumID, "Column_AlbumID");
      this.Column_AlbumID.Name = "Column_AlbumID";
      this.Column_AlbumID.ReadOnly = true;
      // 
      // btnClear
      // 
      resources.ApplyResources(this.btnClear, "btnClear");
      this.btnClear.Name = "btnClear";
      this.btnClear.UseVisualStyleBackColor = true;
      this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
      // 
      // btnCancel
      // 
      resources.ApplyResources(this.btnCancel, "btnCancel");
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.UseVisualStyleBackColor = true;
      // 
      // btnOK
      // 
      resources.ApplyResources(this.btnOK, "btnOK");
      this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnOK.Name = "btnOK";
      this.btnOK.UseVisualStyleBackColor = true;
      // 
      // tmrInputDelay
      // 
      this.tmrInputDelay.Interval = 1;
      this.tmrInputDelay.Tick += new System.EventHandler(this.tmrInputDelay_Tick);
      // 
      // EditExInfoForm
      // 
      this.AcceptButton = this.btnOK;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CancelButton = this.btnCancel;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.btnClear);
      this.Controls.Add(this.grpSongs);
      this.Controls.Add(this.cmbAlbum);
      this.Controls.Add(this.cmbArtist);
      this.Controls.Add(this.lblAlbum);
      this.Controls.Add(this.lblArtist);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "EditExInfoForm";
      this.ShowInTaskbar = false;
      this.grpSongs.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.gridSongs)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

	}

	#endregion

	private System.Windows.Forms.Label lblAlbum;
	private System.Windows.Forms.Label lblArtist;
	private System.Windows.Forms.ComboBox cmbArtist;
	private System.Windows.Forms.ComboBox cmbAlbum;
	private System.Windows.Forms.GroupBox grpSongs;
	private System.Windows.Forms.Button btnClear;
	private System.Windows.Forms.Button btnCancel;
	private System.Windows.Forms.Button btnOK;
	private Zalnodor.Controls.IxdavoBasicDataGridView gridSongs;
	private System.Windows.Forms.Timer tmrInputDelay;
	private System.Windows.Forms.DataGridViewTextBoxColumn Column_SongName;
	private System.Windows.Forms.DataGridViewTextBoxColumn Column_ArtistName;
	private System.Windows.Forms.DataGridViewTextBoxColumn Column_AlbumName;
	private System.Windows.Forms.DataGridViewTextBoxColumn Column_SongID;
	private System.Windows.Forms.DataGridViewTextBoxColumn Column_AlbumTrack;
	private System.Windows.Forms.DataGridViewTextBoxColumn Column_ArtistID;
	private System.Windows.Forms.DataGridViewTextBoxColumn Column_AlbumID;
}
}
