/*
 * Builds and keeps up to date the main form's library/target tree: fixed genre and video-category
 * nodes, registered target devices, unregistered removable drives, and the playlist nodes under
 * each target. InitializeLibraryTargetView fills the fixed nodes and wires the tree's events.
 * InitializeTargetDeviceManager adds the device nodes and clears _initializingDeviceManager last;
 * until then, device-change messages and AddOrRemoveTargetForLibraryTargetView return at once.
 * Later, single arrivals or removals go through DeviceChangeWindowMessageHandler, and
 * RefreshLibraryTargetViewForTargetDevice checks the whole tree against a refreshed map of drive
 * letters to volume serials. A drive gets the flash-update form of its node whenever
 * ReadTocRequest returns non-null for its letter.
 */
namespace Zalnodor {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Runtime.Remoting;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Windows.Forms;

	using Zalnodor.Win32;
	using Zalnodor.Music;
	using Zalnodor.Music.Database;
	using Zalnodor.Music.Types;
	using Zalnodor.Music.File;

	using Zalnodor.Controls;
	using Zalnodor.Utility;

	public partial class MainFrameForm : Form ,IMessageFilter {
		/// <summary>
		/// Each MusicCategoryList is built with a display text, an identifier string and an icon.
		/// The Add calls attach child entries, and the whole group is then handed to
		/// AddMusicCategoryNode as one unit.
		/// </summary>
		void InitializeLibraryTargetView() {
			libraryTargetTreeView.SetupControl(Properties.Resources.String_LibraryViewTitle, Properties.Resources.String_AllSongs, Properties.Resources.String_AllVideos);

			//ジャンル
			{
				MusicCategoryList cl = new MusicCategoryList(Properties.Resources.String_Keyword_Soft, "6b543020-c34a-4a22-9b5e-1bb1accc5379", IxdavoLibraryTargetTreeViewNodeIconIndex.CategorySoft);
				cl.Add(Properties.Resources.String_SN_Silent, "4F2C8271-E0F4-4d4b-8ACD-AEFAD2F27A5C", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Silent);
				cl.Add(Properties.Resources.String_SN_Simple, "BD918FE2-5140-4cf7-BC4F-855140ECF1D2", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Simple);
				cl.Add(Properties.Resources.String_SN_Velvety, "FAAF5B76-8430-49f7-AF15-92D595E5FEC4", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Velvety);
				cl.Add(Properties.Resources.String_SN_Calm, "85409CED-F987-4295-AD00-26B3BA3C4C78", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Calm);
				libraryTargetTreeView.AddMusicCategoryNode(cl);
			}

			{
				MusicCategoryList cl = new MusicCategoryList(Properties.Resources.String_Keyword_Standard, "ecd56503-4fab-4263-9772-8928fcdcf71c", IxdavoLibraryTargetTreeViewNodeIconIndex.CategoryStandard);
				cl.Add(Properties.Resources.String_SN_Amber, "4DF83C2C-4F41-45dd-9254-B9E8FACE6F24", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Ambler);
				cl.Add(Properties.Resources.String_SN_Orthodox, "C1FB53F3-092B-425d-AA6F-98C2249D8C19", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Orthodox);
				cl.Add(Properties.Resources.String_SN_Upbeat, "0369906A-4BCF-4f67-ADF2-2A173DF3B6F3", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Upbeat);
				libraryTargetTreeView.AddMusicCategoryNode(cl);
			}

			{
				MusicCategoryList cl = new MusicCategoryList(Properties.Resources.String_Keyword_Urban, "2814e8da-0cd1-4187-a24b-43c71f545a20", IxdavoLibraryTargetTreeViewNodeIconIndex.CategoryUrban);
				cl.Add(Properties.Resources.String_SN_Drift, "4023ABF8-B49B-4759-A4AA-2D422709F26F", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Drift);
				cl.Add(Properties.Resources.String_SN_Urban, "7721E2AF-BD6A-4948-B403-7A0E7A06EDA9", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Urban);
				cl.Add(Properties.Resources.String_SN_Sync, "1148BD46-C32D-4157-9931-D68D471E859C", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Sync);
				libraryTargetTreeView.AddMusicCategoryNode(cl);
			}

			{
				MusicCategoryList cl = new MusicCategoryList(Properties.Resources.String_Keyword_Powerful, "41232664-06ea-4e98-9a95-9bdf20a96821", IxdavoLibraryTargetTreeViewNodeIconIndex.CategoryPowerful);
				cl.Add(Properties.Resources.String_SN_Sledge, "059E1AB6-972D-454c-9F9A-8BAE94C36852", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Sledge);
				cl.Add(Properties.Resources.String_SN_Powerful, "9E286252-FA6D-4b1a-A614-4D7F49B337F0", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Powerful);
				cl.Add(Properties.Resources.String_SN_Crazy, "28F7B455-F99D-4f9d-8B4C-EE38C2CFA696", IxdavoLibraryTargetTreeViewNodeIconIndex.SN_Crazy);
				libraryTargetTreeView.AddMusicCategoryNode(cl);
			}
			//ビデオカテゴリ
			VideoCategoryList[] vcl = new VideoCategoryList[]{
				new VideoCategoryList(Properties.Resources.String_VideoCategory_Music, Properties.Resources.String_VideoCategory_Music, IxdavoLibraryTargetTreeViewNodeIconIndex.VideoPlaylist),
				new VideoCategoryList(Properties.Resources.String_VideoCategory_Movie, Properties.Resources.String_VideoCategory_Movie, IxdavoLibraryTargetTreeViewNodeIconIndex.VideoPlaylist),
				new VideoCategoryList(Properties.Resources.String_VideoCategory_Drama, Properties.Resources.String_VideoCategory_Drama, IxdavoLibraryTargetTreeViewNodeIconIndex.VideoPlaylist),				
			};
			// Both text arguments of each video category use the same resource string. The
			// ParentText of each category is gathered so that DefaultVideoCategoryList holds the
			// names of these built-in categories.
			List<string> defaultList = new List<string>();
			foreach (VideoCategoryList c in vcl)
			{
				this.libraryTargetTreeView.AddVideoCategoryNode(c);
				defaultList.Add(c.ParentText);
			}
			DefaultVideoCategoryList = defaultList;

			//初期選択ノードの設定
			libraryTargetTreeView.GetLibraryAllSongsNode().Expand();
			// Both "all" nodes are expanded so that their children show as soon as the form opens.
			libraryTargetTreeView.GetLibraryAllVideosNode().Expand();

			libraryTargetTreeView.AfterSelect += LibraryTargetTreeView_AfterSelect_EventHandler;
			libraryTargetTreeView.AfterLabelEdit += LibraryTargetTreeView_AfterLabelEdit;

			// D&Dの処理
			libraryTargetTreeView.DragDrop += LibraryTargetTreeView_DragDrop;
			libraryTargetTreeView.MouseDoubleClick += libraryTargetTreeView_MouseDoubleClick;
			// Drop permission and drag data come from delegates the tree view calls, not from
			// events, so each can be set only once.
			libraryTargetTreeView.IsAllowedDropMethod = IsAllowDropOnTreeView;
			libraryTargetTreeView.CreateDragDataMethod = CreateDragDataForTreeView;

			libraryTargetTreeView.UseDragImage = true;
			// UseDragImage is turned on before the begin and end callbacks for the drag image are
			// supplied.
			libraryTargetTreeView.BeginDragImageMethod = BeginDragImage;
			libraryTargetTreeView.EndDragImageMethod = EndDragImage;
			libraryTargetTreeView.QueryContinueDrag += EachViewQueryContinueDrag_EventHandler;

			libraryTargetTreeView.DeleteKeyUp += LibraryTargetTreeView_DeleteKeyUp;

			// ContextMenuの処理
			libraryTargetContextMenu.Opening += LibraryTargetContextMenu_Opening_EventHandler;
			libraryTargetContextMenu_Delete.Click += LibraryTargetContextMenu_Delete_Click;
			libraryTargetContextMenu_Rename.Click += LibraryTargetContextMenu_Rename_Click;
			// The new-playlist and new-video-playlist menu items share the File menu's New
			// Playlist handler.
			libraryTargetContextMenu_NewPlaylist.Click += mainMenu_FileMenu_NewPlaylist_Click;
			libraryTargetContextMenu_NewDynamicPlaylist.Click += mainMenu_FileMenu_AutoPlaylist_Click;
			libraryTargetContextMenu_NewVideoPlaylist.Click += mainMenu_FileMenu_NewPlaylist_Click;
			libraryTargetContextMenu_Property.Click += LibraryTargetContextMenu_Property_Click;
		}

		/// <summary>
		/// Adds registered devices first, then unregistered drives, then playlists, free space and
		/// the file watcher. _initializingDeviceManager is cleared only at the end, so device
		/// messages that arrive during this run are ignored.
		/// </summary>
		void InitializeTargetDeviceManager() {
			Image icon;

			// デバイスを順に登録していく
			foreach (ITargetDevice device in _dbDevices.Values) {
				icon = CommonImageResource.TargetIcon_SD1;
				FlashUpdateTargetUserData userData = new FlashUpdateTargetUserData(false);
				string path = _managedPathContext.GetRealPath(device.TargetFolder);
				string driveLetter = null;
				// The root name of the real path's drive starts with its letter; only when a TOC request
				// exists is the two-character "X:" stored, otherwise driveLetter stays null.
				if ((! string.IsNullOrEmpty(path)) && (ReadTocRequest(Win32API.GetDriveInfo(path).RootDirectory.Name[0]) != null)) {
					userData.bUpdateMedia = true;
					icon = CommonImageResource.FlashUpdateDevice;
					driveLetter = Win32API.GetDriveInfo(path).RootDirectory.Name.Substring(0, 2);
				}
				else {
					icon = device.Icon.CreateBitmap();
				}

				// driveLetter is set, for example to "E:", only for flash-update nodes; other
				// registered nodes get null.
				libraryTargetTreeView.AddTargetNode(device.TargetName, device.TargetID, icon, driveLetter, userData);
			}

			//未登録のリムーバブルを読み込む
			foreach (DriveInfo drive in _managedPathContext.GetTargetDrives())
			{
				// Drives that are registered or already shown are rejected inside the call, so
				// only new unregistered drives get nodes. For example, a root of "E:\" gives the
				// letter "E:".
				AddUnresisteredDeviceToLibraryTargetTreeView(
					_managedPathContext,
					drive.RootDirectory.Name.Substring(0, 2),
					drive.VolumeLabel);
			}	

			// リムーバブルのプレイリスト名登録
			RefreshAllTargetPlaylist();

			// ドライブの空き容量を更新
			UpdateTargetFreeSpace();

			// FileSystemWatcherを設定
			InitializeFileSystemWatcher();
			_initializingDeviceManager = false;
		}

		/// <summary>
		/// Returns true only when a node was added. It returns false for a volume serial of 0, for
		/// a serial already in _dbMaster.TargetDevices, and for a drive letter the view already
		/// shows as unregistered.
		/// </summary>
		bool AddUnresisteredDeviceToLibraryTargetTreeView(ManagedPathContext ctx, string driveLetter, string targetName) {
			IManagedFilePath managedPath = ctx.GetManagedPathForRemovableTarget(driveLetter);
			bool isExistInDbDevices = this._dbMaster.TargetDevices.ContainsKey(managedPath.VolumeSerial);
			if ((managedPath.VolumeSerial == 0) || (isExistInDbDevices.Equals(true)))
			{
					return false;
			}
			if (libraryTargetTreeView.IsExistUnregistTarget(driveLetter) == true)
			{
				//既にViewに登録されている場合はリターン
				return false;
			}

			// driveLetter[0] is the bare letter, for example 'E' from "E:", which is the form
			// ReadTocRequest takes.
			if (ReadTocRequest(driveLetter[0]) != null) {
				FlashUpdateTargetUserData userData = new FlashUpdateTargetUserData(false);
				userData.bUpdateMedia = true;

				libraryTargetTreeView.AddFlashUpdateTarget(
					targetName,
					driveLetter,
					managedPath.VolumeSerial,
					userData,
					CommonImageResource.FlashUpdateDevice);
			}
			else {
				libraryTargetTreeView.AddUnregistTarget(
					targetName,
					driveLetter,
					managedPath.VolumeSerial,
					CommonImageResource.unknown_device);
			}
			return true;
		}

		void RemoveUnresisteredDeviceFromLibraryTargetTreeView(string driveLetter) {
			// When a node was removed, selection moves to All Songs so it does not stay on the
			// removed node. The flash-update cleanup still runs even if no node was found.
			if (libraryTargetTreeView.RemoveTarget(driveLetter) == true) {
				libraryTargetTreeView.SelectedNode = libraryTargetTreeView.GetLibraryAllSongsNode();
			}
			//Flush中にアンプラグが発生した場合に対応
			UpdateFlashUpdateTargetAfterRemoveDeviceMesage(driveLetter);
		}

		void RefreshLibraryTargetViewForTargetDevice() {
			// Keys are of mixed types: registered nodes are keyed by boxed TargetID, and
			// unregistered or flash-update nodes by the boxed first char of their drive letter. A
			// boxed char never equals a boxed uint, so the two kinds cannot collide. When keys
			// repeat, the first node wins.
			Dictionary<object, IxdavoLibraryTargetTreeNode> nodemap = new Dictionary<object, IxdavoLibraryTargetTreeNode>();
			foreach (IxdavoLibraryTargetTreeNode node in CastUtility.Cast<IxdavoLibraryTargetTreeNode>(libraryTargetTreeView.Nodes)) {
				switch (node.Type) {
					case IxdavoLibraryTargetTreeViewNodeType.Target:
						if (! nodemap.ContainsKey(node.TargetID)) {
							nodemap.Add(node.TargetID, node);
						}
						break;
					case IxdavoLibraryTargetTreeViewNodeType.UnresistTarget:
					case IxdavoLibraryTargetTreeViewNodeType.FlashUpdateTarget:
						if (!nodemap.ContainsKey(node.DriveLetter[0])) {
							nodemap.Add(node.DriveLetter[0], node);
						}
						break;
				}
			}
			// The letter-to-serial map is copied before Refresh so that a serial that disappears
			// can still be mapped to its old letter in the removal pass.
			IDictionary<char, uint> oldLetter2Serial = _managedPathContext.GetLetterSerialMap();

			Dictionary<uint, char> oldSerial2Letter = new Dictionary<uint, char>();
			foreach (char c in oldLetter2Serial.Keys) {
				oldSerial2Letter.Add(oldLetter2Serial[c], c);
			}

			_managedPathContext.Refresh();

			IDictionary<char, uint> Letter2Serial = _managedPathContext.GetLetterSerialMap();
			Dictionary<uint, char> Serial2Letter = new Dictionary<uint, char>();
			foreach (char c in Letter2Serial.Keys) {
				Serial2Letter.Add(Letter2Serial[c], c);
			}

			// Each mounted letter falls into one of three cases. If a node is keyed by the letter,
			// it is removed and re-added when its flash state differs from the presence of a TOC
			// request; for example, a plain node on 'F' whose TOC now exists comes back through
			// AddFlashUpdateTarget. If a registered node is keyed by the drive's serial, its node
			// is changed in place. Otherwise the drive is new and gets added.
			foreach (char key in Letter2Serial.Keys) {
				if (nodemap.ContainsKey(key)) {
					IxdavoLibraryTargetTreeNode target = nodemap[key];

					bool bIsFlashUpdateTarget = target.IsFlashUpdateNode;
					bool bExistTocFile = (ReadTocRequest(key) != null) ? true : false;

					if (bIsFlashUpdateTarget != bExistTocFile) {
						AddOrRemoveTargetForLibraryTargetView(key, false);
						AddOrRemoveTargetForLibraryTargetView(key, true);
					}
					continue;
				}
				// This match holds only when a registered node's TargetID equals the drive's
				// current volume serial.
				if (nodemap.ContainsKey(Letter2Serial[key])) {
					IxdavoLibraryTargetTreeNode target = nodemap[Letter2Serial[key]];

					bool bIsFlashUpdateTarget = target.IsFlashUpdateNode;
					bool bExistTocFile = (ReadTocRequest(key) != null) ? true : false;

					if (bIsFlashUpdateTarget != bExistTocFile) {
						if (bExistTocFile)	// Toc出力済み
						{
							IxdavoLibraryTargetTreeNode newNode = libraryTargetTreeView.ChangeTargetInfo(target.TargetID, target.Text, CommonImageResource.FlashUpdateDevice, new FlashUpdateTargetUserData(true));
							if (newNode != null)
							{
								// Adding char and string concatenates, so the key 'F' gives "F:".
								newNode.DriveLetter = key + ":";
							}
						}
						else	// Toc未出力
						{
							// The device list is read fresh from the database to get the icon for
							// the non-flash form of the node.
							ITargetDictionary targetDevices = _dbMaster.ReadDevices();
							ITargetDevice device = targetDevices[target.TargetID];
							
							IxdavoLibraryTargetTreeNode newNode = libraryTargetTreeView.ChangeTargetInfo(target.TargetID, target.Text, device.Icon.CreateBitmap(), new FlashUpdateTargetUserData(false));
							if (newNode != null)
							{
								newNode.DriveLetter = string.Empty;
							}
						}
					}
					continue;
				}
				AddOrRemoveTargetForLibraryTargetView(key, true);
			}

			// Letter keys whose drive is gone are removed by letter. Serial keys whose volume is
			// no longer mounted are removed through the letter they had before the refresh; if
			// that serial was not in the old map either, nothing happens.
			foreach (object unlink in nodemap.Keys) {
				if (unlink is char) {
					char c = (char)unlink;
					if (!Letter2Serial.ContainsKey(c)) {
						AddOrRemoveTargetForLibraryTargetView(c, false);
					}
				}
				else if (unlink is uint) {
					uint i = (uint)unlink;
					if (! Serial2Letter.ContainsKey(i)) {
						if (oldSerial2Letter.ContainsKey(i)) {
							AddOrRemoveTargetForLibraryTargetView(oldSerial2Letter[i], false);
						}
					}
				}
			}
		}


		/// <summary>
		/// Does nothing while the device manager is still starting up. An add only acts on letters
		/// CanUseForTarget accepts: unregistered volumes get a node, and registered ones get the
		/// flash-update icon only when a TOC request exists. In every other case of an add, no node
		/// changes, but the sync button, free space, watcher and info folder path are still
		/// updated.
		/// </summary>
		void AddOrRemoveTargetForLibraryTargetView(char chLetter, bool isAdd) {
			if (_initializingDeviceManager) {
				return;
			}
			// For example, 'G' becomes "G:", the two-character form that the tree view and the
			// path context take.
			String strDriveLetter = String.Format("{0}:", chLetter);
			if (isAdd) {
				// Removable か確認
				if (_managedPathContext.CanUseForTarget(strDriveLetter[0])) {
	 				IManagedFilePath managedPath = _managedPathContext.GetManagedPathForRemovableTarget(strDriveLetter);
					if (_dbMaster.TargetDevices.ContainsKey(managedPath.VolumeSerial).Equals(false)) {
						// 未登録のリムーバブルはView に登録
						DriveInfo info = Win32API.GetDriveInfo(strDriveLetter);
						AddUnresisteredDeviceToLibraryTargetTreeView(_managedPathContext, strDriveLetter, info.VolumeLabel);
					}

					else {
						ITargetDevice td = _dbMaster.TargetDevices[managedPath.VolumeSerial];
						if (ReadTocRequest(strDriveLetter[0]) != null) {
							libraryTargetTreeView.ChangeTargetInfo(
								td.TargetID,
								td.TargetName,
								CommonImageResource.FlashUpdateDevice,
								new FlashUpdateTargetUserData(true));
						}
					}
				}
			}
			else {
				RemoveUnresisteredDeviceFromLibraryTargetTreeView(strDriveLetter);
			}
			UpdateSyncButtonEnabled();

			//　フリーサイズ情報を更新
			UpdateTargetFreeSpace();

			// FileSystemWatcher を更新
			UpdateTargetFileSystemWatcher();
			UpdateTargetInfoFolderPath(false);
		}

		/// <summary>
		/// Only arrival and remove-complete messages are handled. The broadcast is first read as
		/// the generic header, and it is read as a volume structure only after the device type is
		/// confirmed as a volume.
		/// </summary>
		void DeviceChangeWindowMessageHandler(IntPtr wParam, IntPtr lParam) {
			if (((Win32API.DEVICECHANGE)(int)wParam != Win32API.DEVICECHANGE.DBT_DEVICEARRIVAL) &&
				((Win32API.DEVICECHANGE)(int)wParam != Win32API.DEVICECHANGE.DBT_DEVICEREMOVECOMPLETE)) {
				return;
			}

			if (_initializingDeviceManager) {
				return;
			}

			Win32API.DEV_BROADCAST_HEADER adbh = new Win32API.DEV_BROADCAST_HEADER();
			adbh = (Win32API.DEV_BROADCAST_HEADER)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(Win32API.DEV_BROADCAST_HEADER));

			// Volume 情報が第3階層に挿入されているか
			if (adbh.dbcd_devicetype != Win32API.DBT_DEVTYP_VOLUME) {
				return;
			}

			// NetWorkDrive で2回呼ばれたりするので対策
			this._managedPathContext.Refresh();

			Win32API.DEV_BROADCAST_VOLUME adbv = new Win32API.DEV_BROADCAST_VOLUME();
			adbv = (Win32API.DEV_BROADCAST_VOLUME)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(Win32API.DEV_BROADCAST_VOLUME));

			// Only the first drive letter set in the unit mask is handled here.
			char chLetter = FirstDriveFromMask(adbv.dbcv_unitmask)[0];
			bool isAdd = ((Win32API.DEVICECHANGE)(int)wParam).Equals(Win32API.DEVICECHANGE.DBT_DEVICEARRIVAL);

			AddOrRemoveTargetForLibraryTargetView(chLetter, isAdd);
		}

		/// <summary>
		/// Repeats the startup scan; because duplicates are rejected, only drives not yet shown get
		/// nodes.
		/// </summary>
		void UpdateTargetDevice() {
			//未登録のリムーバブルを読み込む
			foreach (DriveInfo drive in this._managedPathContext.GetTargetDrives())
			{
				AddUnresisteredDeviceToLibraryTargetTreeView(
					_managedPathContext,
					drive.RootDirectory.Name.Substring(0, 2),
					drive.VolumeLabel);
			}
		}

		/// <summary>
		/// Records which child nodes are expanded, keyed by their text, then clears the children
		/// and rebuilds them from the database. Nodes whose text matches a previously expanded node
		/// are expanded again. Video playlists go through AddVideoPlaylist, and all other kinds go
		/// through AddPlaylist.
		/// </summary>
		void SetTargetPlaylistNames(IxdavoLibraryTargetTreeNode targetNode) {
			if (targetNode == null) {
				return;
			}

			uint targetId = targetNode.TargetID;
			Dictionary<string, bool> trees = new Dictionary<string, bool>();
			foreach (TreeNode node in targetNode.Nodes) {
				trees[node.Text] = node.IsExpanded;
			}

			libraryTargetTreeView.ClearNodes(targetNode);
			IDictionary<string, string> playlistNames = _dbMaster.GetAllPlaylistNames(targetId, PlaylistContentsKind.All);
			foreach (string name in playlistNames.Values) {
				IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex = GetPlaylistIconType(targetNode.TargetID, name);
				PlaylistContentsKind playlistContents = _dbMaster.GetPlaylistContentsKind(targetNode.TargetID, name);
				if (playlistContents == PlaylistContentsKind.Video) {
					libraryTargetTreeView.AddVideoPlaylist(targetId, name, iconIndex);
				}
				else {
					libraryTargetTreeView.AddPlaylist(targetId, name, iconIndex);
				}
			}
			foreach (TreeNode node in targetNode.Nodes) {
				if (trees.ContainsKey(node.Text) && trees[node.Text]) {
					node.Expand();
				}
			}
		}

		/// <summary>
		/// Video playlists always get the video icon. Any other playlist is looked up in
		/// T_PLAYLIST, and a missing row gives None. _CFD_ON greater than 0 takes priority over a
		/// non-null _DYN_MOD, so a row with _CFD_ON = 1 and a set _DYN_MOD shows as crossfade.
		/// </summary>
		IxdavoLibraryTargetTreeViewNodeIconIndex GetPlaylistIconType(uint targetId,string playlistName)
		{
			PlaylistContentsKind contentsKind = _dbMaster.GetPlaylistContentsKind(targetId, playlistName);
			if (contentsKind == PlaylistContentsKind.Video)
			{
				return IxdavoLibraryTargetTreeViewNodeIconIndex.VideoPlaylist;
			}
			IxdavoLibraryTargetTreeViewNodeIconIndex convertedIconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.None;
			DataTable pltbl = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_PLAYLIST");
			using (DataView view = new DataView())
			{
				view.Table = pltbl;
				view.Sort = "TARGET_ID, PLAYLIST_NAME";
				// Find takes values in the order of the Sort columns: target id first, then name.
				// Here the target id is passed as an int.
				int index = view.Find(new object[] { (int)targetId, playlistName });
				if (0 <= index)
				{
					DataRow row = view[index].Row;
					if (! row.IsNull("_CFD_ON") && 0 < (int)row["_CFD_ON"])
					{
						convertedIconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.CrossfadePlaylist;
					}
					else if (! row.IsNull("_DYN_MOD"))
					{
						convertedIconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.DynamicPlaylist;
					}
					else
					{
						convertedIconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.StaticPlaylist;
					}
				}
			}
			return convertedIconIndex;
		}

		void RefreshAllTargetPlaylist() {
			// The count is taken once. SetTargetPlaylistNames changes only child nodes, so the
			// top-level count stays the same during the loop. Only nodes of type Target are
			// rebuilt.
			int ct = libraryTargetTreeView.Nodes.Count;
			this.libraryTargetTreeView.BeginUpdateTreeView();
			{
				IxdavoLibraryTargetTreeNode node;
				for (int i = 0; i < ct; i++ ) {
					node = (IxdavoLibraryTargetTreeNode)libraryTargetTreeView.Nodes[i];
					if ( node.Type == IxdavoLibraryTargetTreeViewNodeType.Target ) {
						SetTargetPlaylistNames(node);
					}
				}
			}
			this.libraryTargetTreeView.EndUpdateTreeView();
		}

		void RefreshTargetPlaylist(IxdavoLibraryTargetTreeNode targetNode, string playlistName) {
			if (targetNode == null) {
				return;
			}
			if (targetNode.Type == IxdavoLibraryTargetTreeViewNodeType.Target) {
				SetTargetPlaylistNames(targetNode);
				// An empty name selects the target's All Songs node and a tab selects All Videos.
				// Any other value, null included, goes to SelectPlaylist.
				if (playlistName == "") {
					libraryTargetTreeView.SelectTargetAllSongs(targetNode.TargetID);
				}
				else if (playlistName == "\t") {
					libraryTargetTreeView.SelectTargetAllVideos(targetNode.TargetID);
				}
				else {
					libraryTargetTreeView.SelectPlaylist(targetNode.TargetID, playlistName);
				}
			}		
		}

		void RefreshTargetPlaylist(uint targetId, string playlistName) {
			IxdavoLibraryTargetTreeNode targetNode = libraryTargetTreeView.GetTargetNode(targetId);
			if (targetNode != null) {
				RefreshTargetPlaylist(targetNode, playlistName);
			}
		}

		void RefreshTargetPlaylist(uint targetId) {
			// The selection is saved before the rebuild because the rebuild clears the target's
			// child nodes. Afterwards only an All Songs or Playlist selection on the same target
			// is restored, with the playlist found by its text.
			IxdavoLibraryTargetTreeNode selectedNode = libraryTargetTreeView.GetSelectedNode();
			RefreshTargetPlaylist(targetId, null);
			if (selectedNode.TargetID == targetId) {
				if (selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs) {
					libraryTargetTreeView.SelectTargetAllSongs(selectedNode.TargetID);
				}
				else if (selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist) {
					libraryTargetTreeView.SelectPlaylist(selectedNode.TargetID, selectedNode.Text);
				}
			}
		}
	}
}
