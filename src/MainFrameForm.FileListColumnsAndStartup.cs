/*
 * Handles the file list grid's column layout, a delayed check of a selected song's play status,
 * and form startup and window placement. When a column is shown or hidden from the context menu,
 * the visible columns get new consecutive DisplayIndex values and the grid's visible, position and
 * width values are saved back through _userSettingAccesser. A row selection restarts
 * timerFileListSelect. When it fires, a background delegate looks up the song file's real folder
 * and whether the file exists, then hands a second delegate back to the UI thread to update
 * PLAY_STATUS. The constructor runs path and database setup, the UI culture, InitializeComponent
 * and the other initializers in a fixed order, and registers the message filter only when all of
 * them succeed. Window placement is kept in user settings as a WINDOWPLACEMENT. New playlists are
 * refused at the count limit and get a unique name with a "(n)" suffix.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using Zalnodor.Win32.Constants;
using Zalnodor.Win32;
using static Zalnodor.Win32.Win32API;
using Zalnodor.Utility;

using Zalnodor.Common;
using Zalnodor.DeviceManager;
using Zalnodor.Music;
using Zalnodor.Music.Database;
using static Zalnodor.Music.Analyze.SoundNavigator;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Music.Player;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Properties;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Zalnodor.Lasso;
using Zalnodor.AppControls;
using System.Threading;


namespace Zalnodor
{
	public partial class MainFrameForm : Form, IMessageFilter
	{
		#region Private Methods

		/// <summary>
		/// Shows or hides one column. menuItem.Tag holds the DisplayItemId of the target column.
		/// When menuItem.Checked is true the column is hidden; otherwise it is inserted among the
		/// visible columns at the position of the clicked column (clickColumnIndex). The new layout
		/// is then saved to user settings.
		/// </summary>
		private void UpdateFileListViewColumn(int clickColumnIndex, ToolStripMenuItem menuItem)
		{
			// The Rating item is matched against the grid's start-image column instead of its own
			// columnName, so that name is read once here and reused in both loops below.
			string orgStartImageColumnName = this.filelist.DataGridView.GetStartImageColumnName();
			// Captured before any renumbering so the insert branch can still see where the clicked
			// column was when the menu was opened.
			int dispIndex = this.filelist.DataGridView.Columns[clickColumnIndex].DisplayIndex;
			DisplayItemInfo itemInfo = this.GetDisplayItemInfoByItemId((DisplayItemId)menuItem.Tag);
			DataGridViewColumn currentColumn = null;		// the column, which the context menu has pointed.
			List<DataGridViewColumn> nowDispList = new List<DataGridViewColumn>();	//  visible columns, if menuItem.Checked equal false.

			// Generate list of display columns
			int gridColumnCount = this.filelist.DataGridView.Columns.Count;
			DataGridViewColumn gridColumn;
			// Sorts every grid column into one of three groups: the target column, the skipped
			// USER_RATING column, or the other visible columns. The target is never added to
			// nowDispList, so in the hide case it simply drops out of the renumbering below.
			for (int i = 0; i < gridColumnCount; i++)
			{
				gridColumn = this.filelist.DataGridView.Columns[i];

				// For rating image, grid column name consists from ColumnName and ColumnName + "_" {str}. So we need to check the different.
				if (gridColumn.Name == orgStartImageColumnName && itemInfo.itemId == DisplayItemId.Rating)
				{
					// This is a rating image.
					currentColumn = gridColumn;
				}
				else if (gridColumn.Name == "USER_RATING")
				{	// This column must be hided. (M#107)
					// Row_Through
				}
				else if (gridColumn.Name == itemInfo.columnName)
				{	// We must to get the grid column displays.
					currentColumn = gridColumn;
				}
				else if (gridColumn.Visible == true)
				{	// We must to get the grid column displays.
					nowDispList.Add(gridColumn);
				}
			}

			// Sort the display column list by DisplayIndex
			nowDispList.Sort(_columnCompareByDisplayIndex);

			if (menuItem.Checked == true)
			{	// Remove the column from the display list.
				// currentColumn must have been found by the loop above, otherwise this dereference
				// throws.
				this.filelist.DataGridView.Columns[currentColumn.Name].Visible = false;
			}
			else
			{	// Add the column at the clicked column's place among the visible columns.
				// Finds the clicked column among the visible columns and inserts the target column
				// before it. Example: visible A(0), B(1), C(2), click on B gives insertPos 1 and
				// the order A, X, B, C.
				int insertPos = nowDispList.IndexOf(this.filelist.DataGridView.Columns[clickColumnIndex]);
				// A click on the first displayed column forces slot 1, so the new column lands
				// after whatever stays in slot 0. Example: A(0), B(1), click on A gives A, X, B.
				if (dispIndex == 0)
				{	// 0 position => 1 position
					// There is known issue, when we colupmn 0 position is not based on DataGridView.Columns. 
					// We change to column position as 1, it must be start image column.
					insertPos = 1;
				}
				nowDispList.Insert(insertPos, currentColumn);
			}

			// To change the column display, when we directry sets visible = false/true.
			int len0 = nowDispList.Count;
			DataGridViewColumn gridColumn0;
			int newSetIndex0 = 0;
			// Gives the listed columns consecutive DisplayIndex values 0..n-1 in list order and
			// makes each one visible. In the hide case the hidden column and USER_RATING are not
			// in the list, so only the remaining columns are packed together.
			for (int i0 = 0; i0 < len0; i0++)
			{
				gridColumn0 = nowDispList[i0];
				gridColumn0.DisplayIndex = newSetIndex0;
				gridColumn0.Visible = true;
				newSetIndex0++;
			}

			// Set DataGridView display configure info to instance variable _usrSettingsAccesser.
			List<DisplayItemInfo> disItemInfoList = this._userSettingAccesser.Items;
			int count = disItemInfoList.Count;
			DisplayItemInfo disItemInfo;
			// Copies the grid's current state into each saved item. Every configured columnName
			// must exist in the grid, because a missing name gives a null column and the property
			// reads below throw.
			for (int i = 0; i < count; i++)
			{
				disItemInfo = disItemInfoList[i];
				gridColumn = this.filelist.DataGridView.Columns[disItemInfo.columnName];

				// For rating image, grid column name consists from ColumnName and ColumnName + "_" {str}. So we need to check the different.
				if (disItemInfo.itemId == DisplayItemId.Rating)
				{
					// The Rating item takes its visibility, position and width from the
					// start-image column rather than from the column named in its settings.
					gridColumn = this.filelist.DataGridView.Columns[orgStartImageColumnName];
				}

				disItemInfo.visible = gridColumn.Visible;
				disItemInfo.position = gridColumn.DisplayIndex;
				disItemInfo.width = gridColumn.Width;
			}

			// Update to user setting database now.
			this._userSettingAccesser.Items = disItemInfoList;
			// Items is assigned before Save so the store writes the values just read from the
			// grid.
			this._userSettingAccesser.Save();
		}

		/// <summary>
		/// Get target ID for file list view.
		/// </summary>
		/// <returns></returns>
		public uint GetTargetIdForFileListView()
		{
			// Node types outside the listed cases leave the ID at 0. Both case groups read
			// node.TargetID in the same way, so the split only groups library nodes apart from
			// target nodes.
			uint targetId = 0;
			IxdavoLibraryTargetTreeNode node = libraryTargetTreeView.GetSelectedNode();
			switch (node.Type)
			{
				case IxdavoLibraryTargetTreeViewNodeType.Library:
				case IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs:
				case IxdavoLibraryTargetTreeViewNodeType.MusicCategory:
				case IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory:
					targetId = node.TargetID;
					break;
				case IxdavoLibraryTargetTreeViewNodeType.Target:
				case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
				case IxdavoLibraryTargetTreeViewNodeType.Playlist:
					targetId = node.TargetID;
					break;
			}

			return targetId;
		}

		/// <summary>
		/// update library id in file list view.
		/// </summary>
		/// <returns></returns>
		private void UpdateNowTargetIdForFileListView()
		{
			// NowTargetID is read later by IsFileDeleteMenuAvailable to look up playlist types.
			filelist.DataGridView.NowTargetID = this._songSelectParams.TargetDevice;
		}

		/// <summary>
		/// Get the column configure of file list view (DataGridView).
		/// </summary>
		/// <returns></returns>
		private List<DisplayItemInfo> GetDisplayedColumnInfo()
		{
			// Collects only visible columns, recording their name and DisplayIndex. The result is
			// ordered by the comparison built into DisplayItemInfo.
			List<DisplayItemInfo> itemInfoList = new List<DisplayItemInfo>();

			int columnCount = this.filelist.DataGridView.Columns.Count;
			DataGridViewColumn dataGridViewColumn;
			DisplayItemInfo itemInfo;
			for (int i = 0; i < columnCount; i++)
			{
				dataGridViewColumn = this.filelist.DataGridView.Columns[i];
				if (dataGridViewColumn.Visible)
				{
					itemInfo = new DisplayItemInfo();
					itemInfo.position = dataGridViewColumn.DisplayIndex;
					itemInfo.columnName = dataGridViewColumn.Name;
					itemInfoList.Add(itemInfo);
				}
			}

			itemInfoList.Sort();

			return itemInfoList;
		}

		/// <summary>
		/// Set the column configure of file list view (DataGridView).
		/// </summary>
		/// <param name="itemInfoList"></param>
		private void SetDisplayedColumnInfo(List<DisplayItemInfo> itemInfoList)
		{
			// Applies positions in list order. Each assignment to DisplayIndex can shift other
			// columns, so a list sorted by position gives the expected final order. A name that
			// does not exist makes the column reference null. The exception is rethrown, and
			// columns processed before it stay moved.
			int itemCount = itemInfoList.Count;
			DisplayItemInfo itemInfo;
			for (int i = 0; i < itemCount; i++)
			{
				itemInfo = itemInfoList[i];
				try
				{
					DataGridViewColumn dataGridViewColumn = this.filelist.DataGridView.Columns[itemInfo.columnName];
					dataGridViewColumn.DisplayIndex = itemInfo.position;
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
		}

		/// <summary>
		/// To check the file delete menu state.
		/// </summary>
		/// <returns></returns>
		private bool IsFileDeleteMenuAvailable()
		{
			// With no selected rows the result is false. All-songs, all-videos and any mode not
			// tested below allow deletion. Playlist mode depends on the playlist type.
			bool enabled = false;

			if (this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) > 0)
			{
				// Check can't delete menu state.
				uint targetID = this.filelist.DataGridView.NowTargetID;
				if (this.filelist.DataGridView.DisplayMode == DISPLAY_MODE.TARGET_ALLSONGS)
				{
					enabled = true;
				}
				else if (this.filelist.DataGridView.DisplayMode == DISPLAY_MODE.TARGET_ALLVIDEOS)
				{
					enabled = true;
				}
				else if (this.filelist.DataGridView.DisplayMode == DISPLAY_MODE.TARGET_PLAYLIST)
				{
					string playlistName = _songSelectParams.PlaylistName;
					PlaylistTypeInfo playlistType = GetTargetPlaylistType(targetID, playlistName);

					switch (playlistType.PlaylistTypes)
					{
						// Static playlists allow deletion. Dynamic ones allow it unless their
						// subtype is WithLiveUpdate. Any other playlist type leaves enabled false.
						case PlaylistTypes.Static:
							enabled = true;
							break;
						case PlaylistTypes.Dynamic:
							if (playlistType.PlaylistSubTypes == PlaylistSubTypes.WithLiveUpdate)
							{
								enabled = false;
							}
							else
							{
								enabled = true;
							}
							break;
					}
				}
				else
				{  //Library も下記以外は削除可
					enabled = true;
				}
			}

			return enabled;
		}

		/// <summary>
		/// To update file list title.
		/// </summary>
		/// <param name="title"></param>
		private void UpdateFileListViewTitle(string title)
		{
			this.filelist.DataGridLabel.Text = title;
		}

		/// <summary>
		/// To enable updating file list.
		/// </summary>
		private void EnableFileListViewUpdate()
		{
			// Enable and Disable only flip the flag exposed by FileListViewUpdateDisabled; neither
			// one refreshes the list itself.
			this._fileListViewUpdateDisable = false;
		}

		/// <summary>
		/// To disable updating file list.
		/// </summary>
		private void DisableFileListViewUpdate()
		{
			this._fileListViewUpdateDisable = true;
		}

		/// <summary>
		/// Disable file list view update.
		/// </summary>
		private bool FileListViewUpdateDisabled
		{
			get { return this._fileListViewUpdateDisable; }
		}

		/// <summary>
		/// Runs once per timer start, because the timer is stopped first. It does nothing unless
		/// exactly one row is selected. The row, song ID, managed import folder and file name are
		/// read here on the UI thread, before any work moves to the background.
		/// </summary>
		private void timerFileListSelect_Tick(object sender, EventArgs e)
		{
			timerFileListSelect.Stop();
			if (filelist.DataGridView.Rows.Count <= 0 || filelist.DataGridView.SelectedRows.Count != 1)
			{
				return;
			}
			var before_row = filelist.DataGridView.SelectedRows[0];
			var before_songID = (string)(before_row.Cells["SONG_ID"].Value);
			var mpath = new ManagedFilePath((string)(before_row.Cells["IMPORT_FOLDER"].Value));
			string folder = String.Empty;
			var fileName = (string)(before_row.Cells["FILE_NAME"].Value);
			bool bExists = false;

			SubDelegate guiAction = null;
			// Runs off the UI thread. It resolves the managed path to a real folder and checks
			// that the file exists only when a folder was returned, then posts guiAction back with
			// BeginInvoke. guiAction is assigned before backgroundAction is started, so the
			// closure sees the assigned delegate.
			SubDelegate backgroundAction = () =>
			{
				// 実ディレクトリパスの取得
				var mfpc = ManagedPathContext.Create();
				folder = mfpc.GetRealPath(mpath);
				if (!String.IsNullOrEmpty(folder))
				{
					//ファイルの存在確認
					bExists = System.IO.File.Exists(String.Format(@"{0}\{1}", folder, fileName));
				}
				BeginInvoke(guiAction);
			};

			guiAction = () =>
			{
				try
				{
					// The grid may have changed while the background work ran, so the selection is
					// checked again. The update is dropped if the selected row or its SONG_ID is
					// no longer the one captured earlier.
					if (filelist.IsDisposed || filelist.DataGridView.Rows.Count <= 0 || filelist.DataGridView.SelectedRows.Count != 1)
					{
						return;
					}
					var after_row = filelist.DataGridView.SelectedRows[0];
					var after_songID = (string)(after_row.Cells["SONG_ID"].Value);
					if ((before_row != after_row) || (before_songID != after_songID))
					{
						return;
					}
					var current = (IxdavoDataGridView.PlayStatus)(after_row.Cells["PLAY_STATUS_IMAGE"].Value);
					var updated = current;
					// A folder that is null rather than empty skips this test, but bExists is
					// still false, so it ends in the NotFound branch all the same.
					if (folder == "")
					{
						updated = IxdavoDataGridView.PlayStatus.NotFound;
					}
					else if (bExists)
					{
						// The file exists. It gets Min if the player accepts its extension and
						// encoding type, and CantPlay otherwise.
						if (_musicPlayer.IsPlayerAvailable((string)(after_row.Cells["FILE_EXT"].Value), (string)(after_row.Cells["ENC_TYPE"].Value)))
						{
							updated = IxdavoDataGridView.PlayStatus.Min;
						}
						else
						{
							updated = IxdavoDataGridView.PlayStatus.CantPlay;
						}
					}
					else
					{
						updated = IxdavoDataGridView.PlayStatus.NotFound;
					}

					// Writes only when the status really changes. The master row is found by song
					// ID under the database lock. AcceptChanges commits the edit in the in-memory
					// table. Any exception, including a song ID with no master row, is caught by
					// the empty handler below.
					if (current != updated)
					{	// we need to update display.
						using (var lock1 = _dbMaster.TryLock())
						{
							var dtMaster = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_SONG_MASTER");
							var master = dtMaster.Rows.Find(after_songID);
							master.BeginEdit();
							master["PLAY_STATUS"] = (int)updated;
							master.EndEdit();
							master.AcceptChanges();
						}

						// Update a cell value also.
						var view = filelist.DataGridView.DataSource as DataView;
						if (view == null)
						{
							var dt = filelist.DataGridView.DataSource as DataTable;
							if (dt != null) view = dt.DefaultView;
						}
						if (view != null)
						{
							var list = view[after_row.Index];
							list.BeginEdit();
							list["PLAY_STATUS"] = (int)updated;
							list.EndEdit();
							view.Table.AcceptChanges();

                            // Selecting the status cell and invalidating it makes the grid repaint
                            // the new status image.
                            DataGridViewCell cell = filelist.DataGridView.Rows[after_row.Index].Cells["PLAY_STATUS_IMAGE"];
                            cell.Selected = true;
							filelist.DataGridView.InvalidateCell(cell);
						}
					}
				}
				catch (Exception)
				{
				}
			};

			// Starts backgroundAction asynchronously on a thread-pool thread. Delegate.BeginInvoke
			// is only supported on .NET Framework.
			backgroundAction.BeginInvoke(null, null);
		}

		/// <summary>
		/// Restarts timerFileListSelect from zero while exactly one row is selected.
		/// timerFileListSelect_Tick therefore runs only after a full interval passes without
		/// another restart.
		/// </summary>
		private void _timerFileListSelect_Tick(object sender, EventArgs e)
		{
			timerFileListSelect.Stop();
			if (filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) == 1)
			{
				timerFileListSelect.Start();
			}
		}
		#endregion

		/// <summary>
		/// ジャンル属性からカテゴリーアイコンを決めます
		/// </summary>
		private Image GetSongCategoryImage(int categoryID)
		{
			// Maps a category ID to its icon in the tree view image list. Unclassifiable,
			// NotProcessed and any value not listed return null.
			Image img = null;

			switch ((CategoryID)categoryID)
			{
				case CategoryID.Silent:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Silent);
					break;
				case CategoryID.Simple:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Simple);
					break;
				case CategoryID.Velvety:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Velvety);
					break;
				case CategoryID.Calm:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Calm);
					break;
				case CategoryID.Amber:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Ambler);
					break;
				case CategoryID.Orthodox:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Orthodox);
					break;
				case CategoryID.Upbeat:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Upbeat);
					break;
				case CategoryID.Drift:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Drift);
					break;
				case CategoryID.Urban:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Urban);
					break;
				case CategoryID.Sync:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Sync);
					break;
				case CategoryID.Sledge:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Sledge);
					break;
				case CategoryID.Powerful:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Powerful);
					break;
				case CategoryID.Crazy:
					img = GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Crazy);
					break;
				case CategoryID.Unclassifiable:
					break;
				case CategoryID.NotProcessed:
					break;
			}
			return img;
		}

		private Image GetCategoryImageFromImageList(IxdavoLibraryTargetTreeViewNodeIconIndex index)
		{
			// The enum value is used directly as an index into the library tree icon list built by
			// initializeImageList.
			var imgItem = imgaeList_LibraryTargetView.Items[(int)index];
			return imgItem.IconImage;
		}

		public static IList<String> DefaultVideoCategoryList { get; private set; }

		private string _orgTargetName = string.Empty;
		private List<Control> _disableControlForSync = new List<Control>();
		private List<OverflowPlaylistForm.PlaylistInfo> _otherPlaylistListForLibrary = new List<OverflowPlaylistForm.PlaylistInfo>();
		private List<OverflowPlaylistForm.PlaylistInfo> _otherPlaylistListForTarget = new List<OverflowPlaylistForm.PlaylistInfo>();
		private Point _displayItemContextMenuClickPoint = Point.Empty;
		private ISongSelectParams _songSelectParams = new SongSelectParams();
		private ISongFilterParams _songFilterParams = new SongFilterParams();
		private string _localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\DALVITRO_ZALNODOR_Corporation\\KMEVX2\\zalnodor.db";
		private UserSettingAccesser _userSettingAccesser = new UserSettingAccesser();
		private Process executeProcess = new Process();
		private bool _initializingDeviceManager = true;
		private TargetDeviceFileSystemWatcher _targetFileSystemWatcher = new TargetDeviceFileSystemWatcher();
		private bool _allowTextChanedEvent = true;
		/// <summary>
		/// A no-op default, so calling it before a real action is assigned does nothing.
		/// </summary>
		private SubDelegate _onAfterDelayUpdateFileListView = ()=>{return;};
		private BackgroundFingerPrintAnalyzer backgroundFP = new BackgroundFingerPrintAnalyzer();
		private LassoInit _lassoInit = new LassoInit();
		private string analyzingSongID = "";

		public MainFrameForm()
		{
			using (DebugUtility.AutoTrace())
			{
				Icon = CommonImageResource.desktop_icon;
				SplashScreenShow();
				try
				{
					// The path context is set up before the master database object and
					// ManagedPathContext.Create run.
					ManagedPathContext.Setup(IsRegisterdProduct);
					this._dbMaster = DatabaseObjectBuilder.CreateMasterDBObject2();
					this._managedPathContext = ManagedPathContext.Create();
					// Fixes the UI culture before InitializeComponent, so the resources loaded by
					// the designer code come from the ja culture.
					GetCommandLineStartUpArgs();
					InitializeComponent();

					this.contextMenu_ArtistAlbum_SearchAlbum.Visible = false;
					this.webSearchAmazonToolStripMenuItem.Visible = false;
					initializeImageList();
					InitializeSplitContainer();
					InitializeApplication();
					// Each registered partial-class initializer receives this form after the core
					// initialization has finished.
					foreach (var _ in _PartialInitializer) _(this);	// Partial Class Initializer
					// An empty DataError handler stops the grid from showing its default error
					// dialog for cell data errors.
					this.filelist.DataGridView.DataError += (sender1, arg1) => { return; };
					this._wordModeControl = new WordModeControl(this, WordModeControl.WordMode.Song);
				}
				catch (Exception)
				{
					// On any failure the splash screen is closed and the exception is rethrown
					// unchanged. The message filter is then never registered.
					SplashScreenClose();
					throw;
				}
				Application.AddMessageFilter(this);
			}
		}

		private void GetCommandLineStartUpArgs()
		{
			// Reads no arguments. It only sets the current thread's UI culture to ja.
			Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture("ja");
		}

		protected override void WndProc(ref Message m)
		{
			// Two messages are handled here first: device changes and the custom library update
			// message carrying a number in WParam. Every message, these included, still goes on to
			// base.WndProc.
			switch (m.Msg)
			{
				case WindowMessage.WM_DEVICECHANGE:
					DeviceChangeWindowMessageHandler(m.WParam, m.LParam);
					break;
				case (int)Win32API.WM.WM_KMM_UPDATELIBRARY:
					UpUpdateLibraryUserMessaheHandler(m.WParam.ToInt32());
					break;
			}
			base.WndProc(ref m);
		}
		/// <summary>
		/// Returns the letter of the lowest set bit in a drive mask. Example: 0x14 has bit 2 as its
		/// lowest set bit, so the result is "C". A zero mask leaves i at 26 and returns the
		/// character after 'Z'.
		/// </summary>
		private string FirstDriveFromMask(uint unitmask)
		{
			int i = 0;
			for (; i < 26; ++i)
			{
				if ((unitmask & 0x1) == 0x1)
					break;
				unitmask = (unitmask >> 1);
			}
			return ((char)(i + 'A')).ToString();
		}

		private void InitializeSplitContainer()
		{
			// The left panel is at least 198 wide and the right panel at least 550. The starting
			// splitter distance puts the left panel at its minimum.
			this.splitContainer_MainFrame.Panel1MinSize = 198;
			this.splitContainer_MainFrame.Panel2MinSize = 550;
			this.splitContainer_MainFrame.SplitterDistance = 198;		// The left panel minimam width value.

			this.filelist.splitContainer_NavigationFileListSplit.Panel1MinSize = 80;
			this.filelist.splitContainer_NavigationFileListSplit.Panel2MinSize = 150;
		}

		/// <summary>
		/// After a resize, moves the splitter left when the panels no longer fit. Example: with a
		/// client width of 900 the splitter goes to 900 - 550 = 350. Nothing changes when the
		/// client is narrower than the right panel's minimum.
		/// </summary>
		private void CheckSplitContainerSizeAfterFormSized()
		{
			Size clientSize = this.ClientSize;
			if (clientSize.Width > this.splitContainer_MainFrame.Panel2MinSize)
			{	// Set minimam for left panel(container1) when the panel2(container2) is reached for minimam.
				if (this.splitContainer_MainFrame.SplitterDistance + this.splitContainer_MainFrame.Panel2.Width + this.splitContainer_MainFrame.SplitterWidth > this.ClientSize.Width)
				{
					this.splitContainer_MainFrame.SplitterDistance = this.ClientSize.Width - this.splitContainer_MainFrame.Panel2MinSize;
				}
			}

			// The same rule applied vertically to the file list's nested split, using the right
			// panel's height as the space available.
			if (this.splitContainer_MainFrame.Panel2.Height > this.filelist.splitContainer_NavigationFileListSplit.Panel2MinSize)
			{	// Set minimam for top panel(container1) when the bottom panel(container2) is reached for minimam.
				int newSize = this.filelist.splitContainer_NavigationFileListSplit.SplitterDistance + this.filelist.splitContainer_NavigationFileListSplit.Panel2.Height + this.filelist.splitContainer_NavigationFileListSplit.SplitterWidth;
				if (newSize > this.splitContainer_MainFrame.Panel2.Height)
				{
					this.filelist.splitContainer_NavigationFileListSplit.SplitterDistance = this.splitContainer_MainFrame.Panel2.Height - this.filelist.splitContainer_NavigationFileListSplit.Panel2MinSize;
				}
			}
		}

		private void initializeImageList()
		{
			// GetCategoryImageFromImageList indexes into the first of these lists, so it must be
			// filled before any category icon is requested.
			this.imgaeList_LibraryTargetView.Items = ImageListBuilder.BuidLibraryTargetViewIcons();
			this.imgaeList_LassoBackAnalysis.Items = ImageListBuilder.BuidLassoBackAnalysisAnimeImages();
            this.imgaeListArtistAlbumList.Items = ImageListBuilder.BuildLassoStatusIcons();
		}

		void InitializeApplication()
		{
			// The renderer is set for every tool strip in the application. The unit strings must
			// be initialized before the size and format utilities produce any text.
			ToolStripManager.Renderer = new IxdavoToolStripRenderer();
			MemorySizeUtility.Initialize(Resources.String_Unit_GB, Resources.String_Unit_MB);
			MusicFileInfoUtility.Initialize(Resources.String_Unit_kHz, Resources.String_Unit_kbps);

			openFileImportDialog.Title = Resources.String_FileOpneDlalogTitle;
			openFileImportDialog.Filter = Resources.String_FileImportFilter;
			folderImportBrowserDialog.Description = Resources.String_FolderOpenDlalogDiscription;
			folderImportBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);

			DragDropDataFormats.Initialize(true);

			InitializeLibraryTargetView();
			InitializeArtistAlbumListBox();
			InitializeDataBase();
			InitializeBackgroundAnalizeModule();
			InitionalizeMusicPlayer();
			InitilalizeSearchStarButton();
			InitilizeTargetInforPanel();
		}

		private void SetStartupWindowPosition()
		{
			// The stored placement is applied only when all four edges are non-zero, so a window
			// saved at left or top 0 keeps its default bounds. Example: left 100, top 50, right
			// 1100, bottom 850 gives a 1000x800 window at (100, 50).
			WINDOWPLACEMENT nullPlacement = _userSettingAccesser.LastWinPos;

			if (!nullPlacement.rcNormalPosition.top.Equals(0) && !nullPlacement.rcNormalPosition.left.Equals(0)
				&& !nullPlacement.rcNormalPosition.bottom.Equals(0) && !nullPlacement.rcNormalPosition.right.Equals(0))
			{
				int w = nullPlacement.rcNormalPosition.right - nullPlacement.rcNormalPosition.left;
				int h = nullPlacement.rcNormalPosition.bottom - nullPlacement.rcNormalPosition.top;
				this.Size = new Size(w, h);
				// _lastSize and _lastLocation are seeded here because SetWindowPosition later
				// saves from them.
				_lastSize = this.Size;

				this.Location = new Point(nullPlacement.rcNormalPosition.left, nullPlacement.rcNormalPosition.top);
				_lastLocation = this.Location;

				// Any showCmd other than the three listed values opens the window in the normal
				// state.
				switch (nullPlacement.showCmd)
				{
					case Win32API.SW_SHOWNORMAL:
						WindowState = FormWindowState.Normal;
						break;
					case Win32API.SW_SHOWMINIMIZED:
						WindowState = FormWindowState.Minimized;
						break;
					case Win32API.SW_SHOWMAXIMIZED:
						WindowState = FormWindowState.Maximized;
						break;
					default:
						WindowState = FormWindowState.Normal;
						break;
				}
			}
		}

		private void SetWindowPosition()
		{
			// Builds the placement from the remembered _lastLocation and _lastSize rather than the
			// form's current bounds. Length is set to the structure size, as WINDOWPLACEMENT
			// requires.
			WINDOWPLACEMENT nullPlacement = new WINDOWPLACEMENT();

			nullPlacement.Length = Marshal.SizeOf(nullPlacement);

			nullPlacement.rcNormalPosition.top = _lastLocation.Y;
			nullPlacement.rcNormalPosition.bottom = _lastLocation.Y + _lastSize.Height;
			nullPlacement.rcNormalPosition.left = _lastLocation.X;
			nullPlacement.rcNormalPosition.right = _lastLocation.X + _lastSize.Width;

			switch (this.WindowState)
			{
				case FormWindowState.Maximized:
					nullPlacement.showCmd = Win32API.SW_SHOWMAXIMIZED;
					break;
				case FormWindowState.Minimized:
					nullPlacement.showCmd = Win32API.SW_SHOWMINIMIZED;
					break;
				case FormWindowState.Normal:
					nullPlacement.showCmd = Win32API.SW_SHOWNORMAL;
					break;
			}

			// The placement is only stored on the accessor; it is not saved here.
			_userSettingAccesser.LastWinPos = nullPlacement;
		}

		private void CheckCOMCompornentExist()
		{
			// When the component is missing and the notice flag is set, a dialog is shown, and OK
			// clears the flag so the notice stops appearing. When the component is present, the
			// flag is set back to true so the notice returns if it goes missing later.
			if (_musicPlayer.IsQuickTimeAvailable.Equals(false))
			{
				if (Settings.Default.IsDisplayUnavailableQT.Equals(true))
				{
					using (QuickTimeNotInstalledForm quickTimeNotInstalledForm = new QuickTimeNotInstalledForm())
					{
						if (quickTimeNotInstalledForm.ShowDialog().Equals(DialogResult.OK))
						{
							Settings.Default.IsDisplayUnavailableQT = false;
							Settings.Default.Save();
						}
					}
				}
			}
			else
			{
				if (Settings.Default.IsDisplayUnavailableQT.Equals(false))
				{
					Settings.Default.IsDisplayUnavailableQT = true;
					Settings.Default.Save();
				}
			}
		}

		private void StartupPlayerPanelInfoDisplay()
		{
			// Fills the player panel with empty values and "0" before any song is loaded, then
			// sets the playback buttons to match.
			this.UpdatePlayerPanelDisplay(null, null, null, "0", null);
			this.UpdatePlaybackButtonEnabled();
		}

		/// <summary>
		/// Rebuilds the saved column list from the grid. Visible columns come first, numbered from
		/// 0 in display order, and hidden columns follow with the numbering continued. Example:
		/// visible at 3 and 0 plus one hidden column gives positions 0, 1 and 2. The Rating item
		/// takes the start-image column's name and state. The result is assigned to Items but not
		/// saved here.
		/// </summary>
		private void FinalizeDiplayItemInfo()
		{
			string orgStartImageColumnName = this.filelist.DataGridView.GetStartImageColumnName();
			List<DisplayItemInfo> orgDisplayItemInfoList = this._userSettingAccesser.Items;
			List<DisplayItemInfo> visibleItems = new List<DisplayItemInfo>();
			List<DisplayItemInfo> hidedItems = new List<DisplayItemInfo>();

			DataGridViewColumn gridColumn;
			foreach (DisplayItemInfo itemInfo in this._userSettingAccesser.Items)
			{
				gridColumn = this.filelist.DataGridView.Columns[itemInfo.columnName];
				DisplayItemInfo wkItemInfo = new DisplayItemInfo();

				// For rating image, grid column name consists from ColumnName and ColumnName + "_" {str}. So we need to check the different.
				if (itemInfo.itemId.Equals(DisplayItemId.Rating))
				{
					gridColumn = this.filelist.DataGridView.Columns[orgStartImageColumnName];
					wkItemInfo.position = gridColumn.DisplayIndex;
					wkItemInfo.visible = gridColumn.Visible;
					wkItemInfo.width = gridColumn.Width;
					wkItemInfo.columnName = gridColumn.Name;
					wkItemInfo.columnHeaderText = itemInfo.columnHeaderText;
					wkItemInfo.itemId = itemInfo.itemId;
				}
				else
				{
					wkItemInfo.position = gridColumn.DisplayIndex;
					wkItemInfo.visible = gridColumn.Visible;
					wkItemInfo.width = gridColumn.Width;
					wkItemInfo.columnName = gridColumn.Name;
					wkItemInfo.columnHeaderText = itemInfo.columnHeaderText;
					wkItemInfo.itemId = itemInfo.itemId;
				}

				if (gridColumn.Visible)
				{	// displayed column
					visibleItems.Add(wkItemInfo);
				}
				else
				{	// hided column
					hidedItems.Add(wkItemInfo);
				}
			}

			visibleItems.Sort();	// sort by display position
			hidedItems.Sort();		// sort by display position

			List<DisplayItemInfo> newItemInfoList = new List<DisplayItemInfo>();
			int nowPosition = 0;
			foreach (DisplayItemInfo itemInfo in visibleItems)
			{
				DisplayItemInfo newItemInfo = new DisplayItemInfo();
				newItemInfo = itemInfo;
				newItemInfo.position = nowPosition;
				newItemInfoList.Add(newItemInfo);
				nowPosition++;
			}

			foreach (DisplayItemInfo itemInfo in hidedItems)
			{
				DisplayItemInfo newItemInfo = new DisplayItemInfo();
				newItemInfo = itemInfo;
				newItemInfo.position = nowPosition;
				newItemInfoList.Add(newItemInfo);
				nowPosition++;
			}

			this._userSettingAccesser.Items = newItemInfoList;
			this._userSettingAccesser.Items = newItemInfoList;

		}

		private string CreateNewPlylist(uint targetId, TreeViewPlaylistIcon iconType, string defauleName, PlaylistContentsKind kind)
		{
			bool blAdded = false;
			bool isOverFlow = false;
			Dictionary<string, string> playlistNames = null;
			Dictionary<string, string> allPlaylistNames = null;

			playlistNames = _dbMaster.GetAllPlaylistNames(targetId, kind);
			allPlaylistNames = _dbMaster.GetAllPlaylistNames(targetId, PlaylistContentsKind.All);

			// The count limit applies to playlists of the given kind only, while the name below
			// must be unique across all kinds for the target.
			if (playlistNames.Count >= PlaylistDefines.MaxPlaylistAllowLimit)
			{
				isOverFlow = true;
			}

			if (true == isOverFlow)
			{
				MessageBox.Show(Resources.String_PlaylistExeedAllowLimit, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return string.Empty;
			}

			// Example: "New" already exists, so the new playlist is named "New(1)".
			String newName = CreateNewPlaylistName(allPlaylistNames, defauleName);

			try
			{
				_dbMaster.AddNewPlaylist(targetId, newName, kind);
				blAdded = true;
			}
			catch (MusicRecordException ex)
			{
				String errStr = null;

				if (ex.errorType == MusicRecordException.ErrorType.RecordExists)
				{
					errStr = Resources.String_SamePlaylistNameErrorForAddNewPlaylist;
				}
				else
				{
					errStr = Resources.String_UnknownErrorForAddNewPlaylist;
				}
				MessageBox.Show(errStr, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			playlistNames.Clear();
			playlistNames = null;
			allPlaylistNames.Clear();
			allPlaylistNames = null;

			if (blAdded == false)
			{
				return String.Empty;
			}

			return newName;
		}

		private string CreateNewPlaylistName(Dictionary<string, string> dictPlaylistName, string candidateName)
		{
			// Names are searched among the dictionary's values. The suffix is always added to the
			// original candidate. Example: with "List" and "List(1)" taken, the loop tries
			// "List(1)" and then returns "List(2)".
			int i = 0;
			string name = candidateName;

			while (dictPlaylistName.ContainsValue(name))
			{
				i++;
				name = candidateName + "(" + i.ToString() + ")";
			}

			return name;
		}

	}
}
