/*
 * Builds the song-list browse panel entirely in code. An outer horizontal split holds a nested
 * split with the artist and album list boxes on top, and the song grid with its header strip and a
 * status row below. Two helpers create the list boxes and the header strips, and a third hooks
 * each list's Enter and Leave events to its header's IsActive flag. Every child control is a
 * public field, and four properties forward context-menu assignment to the lists and the grid. The
 * panel's own container owns only the tooltip, which Dispose releases.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor.AppControls
{
	/// <summary>
	/// 楽曲一覧パネル。上段にアーティスト一覧とアルバム一覧、下段に楽曲グリッドと、
	/// 状態表示・バックグラウンド解析の進捗を並べる。各一覧の見出しはその一覧に
	/// フォーカスがある間アクティブ表示にする。
	/// </summary>
	public class AppFileListBrowsePanel : AppControlBase
	{
		/// <summary>
		/// Horizontal orientation stacks the panels: Panel1 (artist and album lists) sits above
		/// Panel2 (song grid and status row).
		/// </summary>
		public IxdavoSplitContainerNF splitContainer_NavigationFileListSplit;
		/// <summary>
		/// Each header strip is paired with the label field of the same prefix. CreateHeader
		/// creates both, and LinkHeader drives the strip's IsActive from the focus of its list.
		/// </summary>
		public IxdavoHeaderStrip ArtistHeader;
		public IxdavoHeaderStrip AlbumHeader;
		public IxdavoHeaderStrip DataGridHeader;
		public ToolStripStatusLabel ArtistLabel;
		public ToolStripStatusLabel AlbumLabel;
		public ToolStripStatusLabel DataGridLabel;
		public IxdavoMultiSelectableListBox ArtistListBox;
		public IxdavoMultiSelectableListBox AlbumListBox;
		public IxdavoDataGridView DataGridView;
		/// <summary>
		/// StatusLabel fills whatever width the four right-docked status controls leave over.
		/// </summary>
		public Label StatusLabel;
		public Label AnalysisFileName;
		/// <summary>
		/// The progress bar and the lasso button start hidden. A hidden docked control takes no
		/// width, so until they are shown AnalysisFileName docks directly beside the settings
		/// button.
		/// </summary>
		public IxdavoAnalysisProgressBar AnalysisProgressBar;
		public IxdavoAnimationImageButton ButtonLassoBackAnalysis;
		public IxdavoImageButton ButtonBackgroundAnalysisSetting;
		public ToolTip toolTip;

		/// <summary>
		/// Owns only the tooltip. Child controls are released through the Controls collection when
		/// the base Dispose runs.
		/// </summary>
		private System.ComponentModel.IContainer components = new System.ComponentModel.Container();

		public AppFileListBrowsePanel()
		{
			// Passing components ties the tooltip's lifetime to this panel's Dispose.
			this.toolTip = new ToolTip(this.components);

			this.splitContainer_NavigationFileListSplit = new IxdavoSplitContainerNF();
			this.splitContainer_NavigationFileListSplit.Name = "splitContainer_NavigationFileListSplit";
			this.splitContainer_NavigationFileListSplit.Orientation = Orientation.Horizontal;
			this.splitContainer_NavigationFileListSplit.Dock = DockStyle.Fill;
			this.splitContainer_NavigationFileListSplit.SplitterWidth = 4;
			// TabStop off keeps the splitter out of the Tab order, so Tab moves between the lists
			// and the grid.
			this.splitContainer_NavigationFileListSplit.TabStop = false;

			// 上段：アーティスト | アルバム
			SplitContainer navigation = new IxdavoSplitContainerNF();
			// Orientation is not set here, so the split container's default decides how the artist
			// and album halves sit.
			navigation.Dock = DockStyle.Fill;
			navigation.SplitterWidth = 4;
			navigation.TabStop = false;
			this.ArtistListBox = CreateListBox("ArtistListBox");
			this.AlbumListBox = CreateListBox("AlbumListBox");
			this.ArtistHeader = CreateHeader("ArtistHeader", "ArtistLabel", out this.ArtistLabel);
			this.AlbumHeader = CreateHeader("AlbumHeader", "AlbumLabel", out this.AlbumLabel);
			// The Fill list box is added before its Top header. WinForms docks from the last-added
			// control backward, so the header claims its strip first and the list takes the rest.
			// Swapping the two Add calls would let the list cover the whole panel, with the header
			// drawn over it.
			navigation.Panel1.Controls.Add(this.ArtistListBox);
			navigation.Panel1.Controls.Add(this.ArtistHeader);
			navigation.Panel2.Controls.Add(this.AlbumListBox);
			navigation.Panel2.Controls.Add(this.AlbumHeader);
			this.splitContainer_NavigationFileListSplit.Panel1.Controls.Add(navigation);

			// 下段：楽曲グリッドと状態表示
			this.DataGridView = new IxdavoDataGridView();
			this.DataGridView.Name = "DataGridView";
			this.DataGridView.Dock = DockStyle.Fill;
			this.DataGridView.BackgroundColor = Color.White;
			this.DataGridView.BorderStyle = BorderStyle.None;
			this.DataGridView.RowHeadersVisible = false;
			this.DataGridView.AllowUserToAddRows = false;
			this.DataGridView.AllowUserToDeleteRows = false;
			this.DataGridView.AllowUserToResizeRows = false;
			// Clicking any cell selects its whole row.
			this.DataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// With header visual styles off, the grid's own header cell styles are used instead of
			// the system theme.
			this.DataGridView.EnableHeadersVisualStyles = false;
			// Only the grid accepts drops; CreateListBox turns AllowDrop off for both lists.
			this.DataGridView.AllowDrop = true;
			this.DataGridView.SelectionDeactiveColorStart = Color.FromArgb(192, 205, 228);
			this.DataGridView.SelectionDeactiveColorEnd = Color.FromArgb(230, 235, 248);
			this.DataGridView.SortImageAscending = CommonImageResource.icon_sort_ascending;
			this.DataGridView.SortImageDescending = CommonImageResource.icon_sort_descending;
			this.DataGridView.StartImage = CommonImageResource.favorite;
			this.DataGridView.AnalyzeStateIconNotYet = CommonImageResource.kaiseki_no;
			this.DataGridView.AnalyzeStateIconAnalyzed = CommonImageResource.kaiseki_finish;
			this.DataGridView.AnalyzeStateIconSemiAnalyzed = CommonImageResource.kaiseki_finish;
			this.DataGridView.AnalyzeStateIconFailure = CommonImageResource.kyoku_mis;
			// States given Blank(16, 16) get a fully transparent 16x16 image, so they draw nothing
			// while matching the size of the other state icons.
			this.DataGridView.PlayStateIconDefault = CommonImageResource.Blank(16, 16);
			this.DataGridView.PlayStateIconPlay = CommonImageResource.play_01;
			this.DataGridView.PlayStateIconPause = CommonImageResource.pouse_01;
			this.DataGridView.PlayStateIconCantPlay = CommonImageResource.no_hyphen;
			this.DataGridView.PlayStateIconNotFound = CommonImageResource.Blank(16, 16);
			this.DataGridView.PlayStateIconLookupWait = CommonImageResource.Blank(16, 16);
			this.DataGridView.PlayStateIconGeneratingFingerprint = CommonImageResource.Blank(16, 16);
			this.DataGridView.PlayStateIconLookup = CommonImageResource.Blank(16, 16);
			this.DataGridHeader = CreateHeader("DataGridHeader", "DataGridLabel", out this.DataGridLabel);

			// The status row is a 22-pixel strip docked to the bottom of the lower pane.
			Panel status = new Panel();
			status.Dock = DockStyle.Bottom;
			status.Height = 22;
			this.StatusLabel = new Label();
			this.StatusLabel.Name = "StatusLabel";
			this.StatusLabel.AutoSize = false;
			this.StatusLabel.Dock = DockStyle.Fill;
			this.StatusLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.AnalysisFileName = new Label();
			this.AnalysisFileName.Name = "AnalysisFileName";
			this.AnalysisFileName.AutoSize = false;
			// AutoEllipsis trims a long file name with an ellipsis inside the fixed 160-pixel
			// width.
			this.AnalysisFileName.AutoEllipsis = true;
			this.AnalysisFileName.Dock = DockStyle.Right;
			this.AnalysisFileName.Width = 160;
			this.AnalysisFileName.TextAlign = ContentAlignment.MiddleRight;
			this.AnalysisProgressBar = new IxdavoAnalysisProgressBar();
			this.AnalysisProgressBar.Name = "AnalysisProgressBar";
			this.AnalysisProgressBar.Dock = DockStyle.Right;
			this.AnalysisProgressBar.Width = 140;
			this.AnalysisProgressBar.Visible = false;
			this.ButtonLassoBackAnalysis = new IxdavoAnimationImageButton();
			this.ButtonLassoBackAnalysis.Name = "ButtonLassoBackAnalysis";
			this.ButtonLassoBackAnalysis.Dock = DockStyle.Right;
			this.ButtonLassoBackAnalysis.Width = 22;
			this.ButtonLassoBackAnalysis.BackColor = Color.Transparent;
			this.ButtonLassoBackAnalysis.Visible = false;
			this.ButtonBackgroundAnalysisSetting = new IxdavoImageButton();
			this.ButtonBackgroundAnalysisSetting.Name = "ButtonBackgroundAnalysisSetting";
			this.ButtonBackgroundAnalysisSetting.Dock = DockStyle.Right;
			this.ButtonBackgroundAnalysisSetting.Width = 22;
			this.ButtonBackgroundAnalysisSetting.BackColor = Color.Transparent;
			this.ButtonBackgroundAnalysisSetting.IconImage = CommonImageResource.send_backg01;
			// The Add order sets the right-to-left layout, because the last-added control docks
			// first. From the right edge the row reads ButtonBackgroundAnalysisSetting (22),
			// ButtonLassoBackAnalysis (22), AnalysisProgressBar (140) and AnalysisFileName (160),
			// and StatusLabel gets the rest. With all of them visible, the right side takes 344
			// pixels.
			status.Controls.Add(this.StatusLabel);
			status.Controls.Add(this.AnalysisFileName);
			status.Controls.Add(this.AnalysisProgressBar);
			status.Controls.Add(this.ButtonLassoBackAnalysis);
			status.Controls.Add(this.ButtonBackgroundAnalysisSetting);

			// The same docking rule applies here: the grid is added before the header and the
			// status row. Those two therefore take the top and bottom edges first, and the grid
			// fills the middle.
			this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(this.DataGridView);
			this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(this.DataGridHeader);
			this.splitContainer_NavigationFileListSplit.Panel2.Controls.Add(status);
			this.Controls.Add(this.splitContainer_NavigationFileListSplit);

			// 見出しは対応する一覧にフォーカスがある間アクティブ
			LinkHeader(this.ArtistListBox, this.ArtistHeader);
			LinkHeader(this.AlbumListBox, this.AlbumHeader);
			LinkHeader(this.DataGridView, this.DataGridHeader);
		}

		/// <summary>
		/// Holds the settings shared by both navigation lists. With IntegralHeight off, a docked
		/// list takes exactly the height it is given instead of shrinking to a whole number of
		/// rows.
		/// </summary>
		private IxdavoMultiSelectableListBox CreateListBox(string name)
		{
			IxdavoMultiSelectableListBox listBox = new IxdavoMultiSelectableListBox();
			listBox.Name = name;
			listBox.Dock = DockStyle.Fill;
			listBox.BorderStyle = BorderStyle.None;
			listBox.IntegralHeight = false;
			listBox.AllowDrop = false;
			return listBox;
		}

		/// <summary>
		/// Builds a top-docked header strip that holds one label, and returns that label through
		/// the out parameter so the caller can keep both. Spring makes the label stretch over the
		/// strip's free width.
		/// </summary>
		private static IxdavoHeaderStrip CreateHeader(string name, string labelName, out ToolStripStatusLabel label)
		{
			IxdavoHeaderStrip header = new IxdavoHeaderStrip();
			header.Name = name;
			header.Dock = DockStyle.Top;
			header.SizingGrip = false;
			header.GripStyle = ToolStripGripStyle.Hidden;
			label = new ToolStripStatusLabel();
			label.Name = labelName;
			label.Spring = true;
			label.TextAlign = ContentAlignment.MiddleLeft;
			header.Items.Add(label);
			return header;
		}

		/// <summary>
		/// Enter and Leave fire as focus moves into and out of the list, so these handlers set the
		/// header active while the list holds focus. Focus sits in one control at a time, so these
		/// handlers never leave two of the three headers active at once. The handlers are never
		/// removed, and the list and header are both children of this panel.
		/// </summary>
		private static void LinkHeader(Control list, IxdavoHeaderStrip header)
		{
			list.Enter += delegate(object sender, EventArgs e) { header.IsActive = true; };
			list.Leave += delegate(object sender, EventArgs e) { header.IsActive = false; };
		}

		/// <summary>
		/// Forwards to the child control's own ContextMenuStrip, so the menu is stored on the list
		/// itself and assigning null removes it.
		/// </summary>
		public ContextMenuStrip ContextMenu_ArtistListBox
		{
			get { return this.ArtistListBox.ContextMenuStrip; }
			set { this.ArtistListBox.ContextMenuStrip = value; }
		}

		public ContextMenuStrip ContextMenu_AlbumListBox
		{
			get { return this.AlbumListBox.ContextMenuStrip; }
			set { this.AlbumListBox.ContextMenuStrip = value; }
		}

		public ContextMenuStrip ContextMenu_DataGridView
		{
			get { return this.DataGridView.ContextMenuStrip; }
			set { this.DataGridView.ContextMenuStrip = value; }
		}

		/// <summary>列ヘッダの右クリックで出す表示項目メニュー</summary>
		public ContextMenuStrip ContextMenu_DataGridView_DisplayItem
		{
			// Stored in the grid's DisplayItemContextMenu property rather than its
			// ContextMenuStrip, so this menu and the grid's row menu are set independently.
			get { return this.DataGridView.DisplayItemContextMenu; }
			set { this.DataGridView.DisplayItemContextMenu = value; }
		}

		/// <summary>
		/// Disposes the container, and with it the tooltip, before the base class disposes the
		/// child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
