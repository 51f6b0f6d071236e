/*
 * Handles the main window's Edit, Play, Tool and Help menu commands and moves songs, playlists and
 * artist or album names through the clipboard. Edit commands act on whichever control has focus:
 * the song grid, the library tree, the artist list box or the album list box. Copy stores a
 * DataObject under custom formats: song IDs, target ID, playlist ID, artist or album data and a
 * video flag. The paste check and the post-delete helpers read those same formats back. Each
 * menu's DropDownOpening handler recomputes item state from the availability properties, and
 * library update and option setting pause background analysis while they run.
 */
namespace Zalnodor
{
	public partial class MainFrameForm : System.Windows.Forms.Form, System.Windows.Forms.IMessageFilter
	{
    #region メニュー欄コンテクストメニューイベント


    /// <summary>
    /// [コピー]項目（メインメニュー、ポップアップメニュー共通）
    /// </summary>
    private void mainMenu_EditMenu_Copy_Click(object sender, System.EventArgs e)
		{
			// The video flag comes from the node selected in the library tree. It is stored with
			// the copied data so that a paste can be refused when the destination's video flag
			// differs.
			bool isVideo = nodeIsVideo(_selectedTargetNode);

			if(filelist.DataGridView.Focused)
			{
				this.CopyMusicInfo(isVideo);
			}
			else if(libraryTargetTreeView.Focused)
			{
				this.CopyTargetPlaylistInfo(isVideo);
			}
			else if(filelist.ArtistListBox.Focused || filelist.AlbumListBox.Focused)
			{
				// Both the list box and the clipboard format name come from the same focus test,
				// so artist names are always stored under ArtistName and album names under
				// AlbumName.
				System.Windows.Forms.ListBox listBox =filelist.ArtistListBox.Focused ?filelist.ArtistListBox :filelist.AlbumListBox;
				string type =filelist.ArtistListBox.Focused ? Music.Types.DragDropDataFormats.ArtistName :Music.Types.DragDropDataFormats.AlbumName;

				// Nothing is copied when there is no selection or when the first entry (index 0)
				// is among the selected items.
				if(0 < listBox.SelectedIndices.Count && !listBox.SelectedIndices.Contains(0))
				{
					// Builds the item texts in the order of SelectedIndices. For example,
					// selecting items 2 and 4 copies their two strings.
					string[] name = new string[listBox.SelectedIndices.Count];
					for(int i=0;i < name.Length;i++)
					{
						int selectedIndex =listBox.SelectedIndices[i];
						name[i] = listBox.Items[selectedIndex].ToString();
					}
					// The current target device and playlist name are taken from the active song
					// selection, not from the list box.
					this.CopyArtistOrAlbumInfo(type, _songSelectParams.TargetDevice, _songSelectParams.PlaylistName, isVideo, name);
				}
			}
		}


		/// <summary>
		/// [貼り付け]項目（メインメニュー、ポップアップメニュー共通）
		/// </summary>
		private void mainMenu_EditMenu_Paste_Click(object sender, System.EventArgs e)
		{
			// Paste only acts when the library tree or the song grid has focus, which is the same
			// first check that IsPasteMenuAvialable makes.
			if (this.libraryTargetTreeView.Focused == true || filelist.DataGridView.Focused == true)
			{
				// ポップアップメニューで貼り付け項目を押したとき
				this.DropToLibraryTargetView(this.libraryTargetTreeView.GetSelectedNode(),
											System.Windows.Forms.Clipboard.GetDataObject(), true);

				// 再表示
				this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
				// The snapshot is reselected before the view is redrawn, so the refresh shows the
				// songs just pasted.
				RefreshViewWithoutTargetView();
			}
		}


		/// <summary>
		/// [プロパティ]項目（メインメニュー、ポップアップメニュー共通）
		/// </summary>
		private void mainMenu_EditMenu_Property_Click(object sender, System.EventArgs e)
		{
			// Dispatches on focus. Only this branch reuses the tree's own Property handler; the
			// other branches go to the file list's property dialog.
			if(libraryTargetTreeView.Focused)
			{
				LibraryTargetContextMenu_Property_Click(sender, e);
			}
			else if(filelist.ArtistListBox.Focused || filelist.AlbumListBox.Focused)
			{
				// With an artist or album list focused, every row currently in the grid is
				// selected first. The property dialog then covers all songs listed for that artist
				// or album.
				filelist.DataGridView.SelectAll();
				this.fileListContext_Property_Click(sender, System.EventArgs.Empty);
			}
			else
			{
				// In every other case the dialog works on whatever rows are already selected in
				// the grid.
				this.fileListContext_Property_Click(sender, System.EventArgs.Empty);
			}
		}



		///<summary>
		/// Sortボタン表示：delete　＆　PL表示：delete　時、クリックイベント修正不能可
		///</summary>
		/// <summary>
		/// [削除]項目（メインメニュー、ポップアップメニュー共通）
		/// </summary>
		private void mainMenu_EditMenu_Delete_Click(object sender, System.EventArgs e)
		{
			// With neither the grid nor the tree focused, the command does nothing.
			if (this.filelist.DataGridView.Focused == true)
			{
				//楽曲情報削除の場合は試聴中の楽曲を停止する
				this.DeleteSelectedSongInfo();
			}
			else if (libraryTargetTreeView.Focused == true)
			{
				// 本体・プレイリスト削除の場合は試聴中の楽曲を停止する
				this.LibraryTargetContextMenu_Delete_Click(sender, e);
			}
		}


		/// <summary>
		/// [すべて選択]項目（メインメニュー、ポップアップメニュー共通）
		/// </summary>
		private void mainMenu_EditMenu_SelectAll_Click(object sender, System.EventArgs e)
		{
			// The search box is checked first and skips IsSelectAllMenuAvailable, so its text can
			// always be selected.
			if (searchPanel.SearchText.Focused == true)
            {
                searchPanel.SearchText.SelectAll();
            }
			else
			{
				// The availability rule is the same one the Edit menu uses to enable this item, so
				// the shortcut and the menu item behave alike.
				if (IsSelectAllMenuAvailable == false)
					return;

				if(filelist.ArtistListBox.Focused == true)
				{
					filelist.ArtistListBox.SelectAll();
				}
				else if(filelist.AlbumListBox.Focused == true)
				{
					filelist.AlbumListBox.SelectAll();
				}
				else
				{
					// In the remaining case (the tree is focused on an allowed node), focus moves
					// to the grid before all of its rows are selected.
					this.filelist.DataGridView.Focus();
					this.filelist.DataGridView.SelectAll();
				}
			}
		}

		#endregion

		#region 再生メニュー欄コンテクストメニューイベント


		/// <summary>
		/// [再生/一時停止]項目
		/// </summary>
		private void mainMenu_PlayMenu_Play_Click(object sender, System.EventArgs e)
		{
			// Reuses the player panel's play/pause handler, so the menu item toggles the player
			// exactly as the button does.
			this.playerPanel_ButtonPlayPause_MouseUp(this, null);	// 再生（一時停止）とプレイヤーコントロールのpauseボタンは等価
		}


		/// <summary>
		/// [曲頭ルーズ再生]項目
		/// </summary>
		private void mainMenu_PlayMenu_IntroSkipPlay_Click(object sender, System.EventArgs e)
		{
			// Flips the panel button's checked state. The play menu's DropDownOpening copies that
			// state back onto the menu item.
			if(this.playerPanel.ButtonZapPlaybackChange.Checked == false)
			{
				this.playerPanel.ButtonZapPlaybackChange.Checked = true;
			}
			else
			{
				this.playerPanel.ButtonZapPlaybackChange.Checked = false;
			}
		}


		/// <summary>
		/// [次の曲]項目
		/// </summary>
		private void mainMenu_PlayMenu_Next_Click(object sender, System.EventArgs e)
		{
			//次の曲
			playerPanel_ButtonForward_Click(this.mainMenu_PlayMenu_Next, System.EventArgs.Empty);
		}


		/// <summary>
		/// [前の曲]項目
		/// </summary>
		private void mainMenu_PlayMenu_Previou_Click(object sender, System.EventArgs e)
		{
			//前の曲
			playerPanel_ButtonBackward_Click(this.mainMenu_PlayMenu_Previous, System.EventArgs.Empty);
		}


		/// <summary>
		/// [ボリュームを上げる]項目
		/// </summary>
		private void mainMenu_PlayMenu_VolumeUp_Click(object sender, System.EventArgs e)
		{
			//音量UP
			if (this.playerPanel.Volume.NowVolumeValue <= 95)
			{
				// Steps up by 5 while the result stays at or below 100. For example, 93 becomes
				// 98, and any value from 96 upward is set to 100.
				this.playerPanel.Volume.NowVolumeValue = this.playerPanel.Volume.NowVolumeValue + 5;
			}
			else
			{
				this.playerPanel.Volume.NowVolumeValue = 100;
			}
		}


		/// <summary>
		/// [ボリュームを下げる]項目
		/// </summary>
		private void mainMenu_PlayMenu_VolumeDown_Click(object sender, System.EventArgs e)
		{
			//音量DOWN
			if (this.playerPanel.Volume.NowVolumeValue > 5)
			{
				// Steps down by 5 while the value is above 5. For example, 12 becomes 7, and 5 or
				// less is set to 0.
				this.playerPanel.Volume.NowVolumeValue = this.playerPanel.Volume.NowVolumeValue - 5;
			}
			else
			{
				this.playerPanel.Volume.NowVolumeValue = 0;
			}
		}


		/// <summary>
		/// [ミュート]項目
		/// </summary>
		private void mainMenu_PlayMenu_VolumeMute_Click(object sender, System.EventArgs e)
		{
			//ミュート
			this.playerPanel.Volume.VolumeMute = !this.playerPanel.Volume.VolumeMute;
		}


		/// <summary>
		/// [再生]項目
		/// </summary>
		private void mainMenu_PlayMenu_DropDownOpening(object sender, System.EventArgs e)
		{
			// While synchronous processing runs, the whole Play menu is disabled and its items are
			// not refreshed.
			if (this.IsSynchronousProcessing == true)
			{
				this.PlayMenuEnabledForSynchronousProcessing(false);
				return;
			}
			this.PlayMenuEnabledForSynchronousProcessing(true);

			// Playback buttons are updated before the item texts and checks are set.
			this.UpdatePlaybackButtonEnabled();

			// 再生/一時停止メニューの文字列変更
			if (this._musicPlayer.PlayState == Music.Player.PlayState.Playing
				|| this._musicPlayer.PlayState == Music.Player.PlayState.ZapPlaying)
			{
				// The item is labelled Pause during both normal playback and intro-skip (zap)
				// playback, because selecting it would pause either kind.
				this.mainMenu_PlayMenu_Play.Text = Properties.Resources.String_PlayMenu_Pause;
			}
			else
			{
				this.mainMenu_PlayMenu_Play.Text = Properties.Resources.String_PlayMenu_Play;
			}

			// 曲頭ルーズ再生
			if(this.playerPanel.ButtonZapPlaybackChange.Checked == true)
			{
				// The check marks mirror the player panel's state at the moment the menu opens.
				this.mainMenu_PlayMenu_IntroSkipPlay.Checked = true;
			}
			else
			{
				this.mainMenu_PlayMenu_IntroSkipPlay.Checked = false;
			}

			if(playerPanel.Volume.VolumeMute == true)
			{
				this.mainMenu_PlayMenu_VolumeMute.Checked = true;
			}
			else
			{
				this.mainMenu_PlayMenu_VolumeMute.Checked = false;
			}
		}


		/// <summary>
		/// Enterキーによる 再生
		/// 選択されている楽曲の一番上を再生する
		/// </summary>
		private void PlaybackByEnterKey()
		{
			// With no selected rows, the Enter key plays nothing.
			if (0 < this.filelist.DataGridView.SelectedRows.Count)
			{
				// The loop does not rely on the order of SelectedRows; it takes the smallest row
				// index. For example, with rows 7, 2 and 5 selected, row 2 plays.
				int topIndex = this.filelist.DataGridView.SelectedRows[0].Index;
				foreach (System.Windows.Forms.DataGridViewRow row in this.filelist.DataGridView.SelectedRows)
				{
					if (topIndex > row.Index)
					{
						topIndex = row.Index;
					}
				}
				//選択された先頭行を再生
				this.PlaybackStartByIndex(topIndex);
			}
		}


		#endregion

		#region ツールメニュー欄コンテクストメニューイベント


		/// <summary>
		/// [楽曲ライブラリの更新]項目
		/// </summary>
		private void mainMenu_ToolMenu_UpdateLibrary_Click(object sender, System.EventArgs e)
		{
			// 背景解析を中断する
			if(sender is OptionSettingForm == false)
			{
				// When the option form calls this handler as its callback, it skips suspend and
				// resume. The option form's own handler has already suspended analysis and resumes
				// it afterwards.
				this.BackgroundAnalyzeSuspend();
				this.backgroundFP.Suspend();
			}

			// ライブラリ更新
			System.Collections.Generic.IList<string> watchFolders =this._dbMaster.ReadWatchFolders();
			// The folder list depends on the event args type. HDDScan uses the startup scan paths,
			// UpdateLibraryEventArgs uses the folders chosen in the option form, and any other
			// args keep the watch folders stored in the database.
			if(e is HDDScan)
			{
				// 件数なし版
				System.Collections.Generic.List<string> filter =new System.Collections.Generic.List<string>();
				foreach(ConfirmStartupFileImportForm.ScanPathInfo info in ConfirmStartupFileImportForm.GetScanPath())
				{
					filter.Add(info.FolderPath);
				}
				watchFolders = filter;	// 簡易的なフィルタ適用（最低限のファイル走査を不要とするため）
			}
			else if(e is OptionSettingForm.UpdateLibraryEventArgs)
			{
				// 絞り込み（更新）版
				watchFolders = ((OptionSettingForm.UpdateLibraryEventArgs)e).WatchFolders;
			}

			// An empty folder list shows a warning and imports nothing.
			if(0 < watchFolders.Count)
			{
				// The folders are copied into an array because the import form's FilePaths
				// property takes one.
				string[] fileList = new string[watchFolders.Count];

				int i = 0;
				foreach(string folderPath in watchFolders)
				{
					fileList[i] = folderPath;
					i = i + 1;
				}

				using(var progressForm =new MusicFileImportForm(this._dbMaster, false, 0, null, true,
					Properties.Resources.String_FileCheckingTitle,
					Properties.Resources.String_UpdatingFileChecking,
					Properties.Resources.String_UpdatingFileTitle,
					Properties.Resources.String_UpdatedFileNumber))
				{
					// The file mask is set from the user settings before the dialog starts, so it
					// limits which files are imported.
					progressForm.SetImportFileMask(this._userSettingAccesser.LoadFileSettingFileMask());
					progressForm.FilePaths = fileList;
					try
					{
						progressForm.ShowDialog();
					}
					catch(System.Exception exception)
					{
						// A failure inside the import dialog is logged, the user is told, and the
						// main form closes. The early return also skips resuming background
						// analysis.
						WriteExceptionLog("UpdateLibrary", exception);
						string message;
						using(System.IO.StringWriter writer = new System.IO.StringWriter())
						{
							writer.WriteLine(Properties.Resources.String_Message_SystemIsUnstable);
							writer.WriteLine(Properties.Resources.String_Message_ApplicationWillBeTerminated);
							writer.Flush();
							message = writer.ToString();
						}
						System.Windows.Forms.MessageBox.Show(message,
																this.ProductName,
																System.Windows.Forms.MessageBoxButtons.OK,
																System.Windows.Forms.MessageBoxIcon.Hand);
						this.Close();
						return;
					}

					//曲の取り込みを行った場合は再表示します
					if(0 < progressForm.ImportedFileNumber)
					{
						this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
						RefreshViewWithoutTargetView();
					}

					//フィルタされていない楽曲分の解析を行います(NLC-1436[S])
					int musicFilesNumberExcludeFilter = progressForm.ImportedFileNumberWithoutAnalysis;

					// Files imported without analysis raise the background analyzer's progress
					// maximum, so it can account for them.
					this._backgroundAnalyzeModule.AddMaxProgressValue(musicFilesNumberExcludeFilter);
					//NLC-1436[E]
				}
				UpdatePlayerPanelInfoByPropertySetting();
			}
			else
			{
				//NLC-1447[S]
				System.Windows.Forms.MessageBox.Show(Properties.Resources.String_WatchedFolderIsNotSet,
					this.ProductName,
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Hand);
				//NLC-1447[E]
			}

			// 背景解析を再開する
			if(sender is OptionSettingForm == false)
			{
				// Only one of the two is resumed. If the background FP worker is still suspended
				// it is resumed; otherwise background analysis is resumed.
				if(this.backgroundFP.IsSuspended == true)
				{
					this.backgroundFP.Resume();
				}
				else
				{
					this.BackgroundAnalyzeResume();
				}
			}
		}


		/// <summary>
		/// オプション設定
		/// </summary>
		private void mainMenu_ToolMenu_OptionSetting_Click(object sender, System.EventArgs e)
		{
			// Both background jobs are paused for as long as the modal option dialog is open.
			this.BackgroundAnalyzeSuspend();
			this.backgroundFP.Suspend();

			// This form's library update handler is passed in so the option dialog can start a
			// library update. That call arrives with the option form as sender.
			using(OptionSettingForm optionWindow =new OptionSettingForm(_dbMaster, _userSettingAccesser, this.filelist.DataGridView, this.mainMenu_ToolMenu_UpdateLibrary_Click))
			{
				bool isVideo = nodeIsVideo(_selectedTargetNode);
				if (isVideo)
				{
					optionWindow.SetupVideoBrowseMode();
				}

				if(optionWindow.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
				{
					// Settings are saved, and grid column visibility reapplied, only when the
					// dialog closes with OK.
					this._userSettingAccesser.Save();
					UpdateFileListColumVisible();
				}
				// This check runs whatever the dialog result, so deleted artist or album data is
				// reflected even after Cancel.
				if (optionWindow.IsDeleteArtistAlbumInfo)
				{
					this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
					RefreshViewWithoutTargetView();
				}
			}

			// Resumes the same way as after a library update: the FP worker if it is still
			// suspended, otherwise background analysis.
			if(this.backgroundFP.IsSuspended == true)
			{
				this.backgroundFP.Resume();
			}
			else
			{
				this.BackgroundAnalyzeResume();
			}
		}

		#endregion

		#region ヘルプメニュー欄コンテクストメニューイベント


		/// <summary>
		/// [オンラインヘルプ]項目
		/// </summary>
		private void mainMenu_HelpMenu_Help_Click(object sender, System.EventArgs e)
		{
			// The help file is looked for in the application's startup folder; if it is missing, a
			// message box is shown and nothing starts.
			string path =System.Windows.Forms.Application.StartupPath + @"\" + Properties.Resources.String_HelpFileName;

			if(System.IO.File.Exists(path) == true)
			{
				// The shared executeProcess component is reused for each launch by changing its
				// FileName.
				this.executeProcess.StartInfo.FileName =path;
				this.executeProcess.Start();
			}
			else
			{
				System.Windows.Forms.MessageBox.Show(Properties.Resources.String_HelpFileNotFound,
					this.ProductName,
					System.Windows.Forms.MessageBoxButtons.OK,
					System.Windows.Forms.MessageBoxIcon.Hand);
			}
		}


		/// <summary>
		/// [アップデート情報]項目
		/// </summary>
		private void mainMenu_HelpMenu_UpdateInfomation_Click(object sender, System.EventArgs e)
		{
			this.executeProcess.StartInfo.FileName =Properties.Resources.String_UpdaInfoZalnodorURL;
			this.executeProcess.Start();
		}


		/// <summary>
		/// [バージョン]項目
		/// </summary>
		private void mainMenu_HelpMenu_Version_Click(object sender, System.EventArgs e)
		{
			// A null version is passed on as an empty string; the other two values are passed as
			// they are.
			using(VersionForm versionForm =new VersionForm(DataManager.AssemblyInfoAccesser.ProductName,
															DataManager.AssemblyInfoAccesser.Version ?? "",
															DataManager.AssemblyInfoAccesser.Copyright))
			{
				versionForm.ShowDialog();
			}
		}


		#endregion

		#region プロパティ


		//NLC-1809
		private bool IsSelectedLibraryView
		{
			get { return this._selectedLibraryView; }
		}

		#endregion

		#region メソッド


		/// <summary>
		/// ラベル編集をキャンセル
		/// </summary>
		private void PostCancelLabelEdit(System.Windows.Forms.TreeView view, string editNodeText)
		{
			// BeginInvoke posts the cancel to the form's message queue, so it runs after the
			// current event handler has returned rather than during it.
			this.BeginInvoke(new CancelLabelEditHandler(this.CancelLabelEdit), new object[] {view, editNodeText});
		}
		private void CancelLabelEdit(System.Windows.Forms.TreeView view, string editNodeText)
		{
			// BeginUpdate and EndUpdate hold back repainting while edits end. Only the tree's
			// root-level nodes are checked for an edit in progress.
			view.BeginUpdate();
			// 全ノードにキャンセル処理をする
			foreach(System.Windows.Forms.TreeNode node in view.Nodes)
			{
				if(node.IsEditing == true)
				{
					// Passing true to EndEdit cancels the edit, so the label keeps its text from
					// before the edit.
					node.EndEdit(true);
				}
			}
			view.EndUpdate();
		}


		/// <summary>
		/// SongCrossfadePreviewマネージャのプレビュー開始コールバック
		/// </summary>
		private void CrossfadePreviewStartCallback()
		{
			// The play/pause handler toggles, so it is called only when the main player is
			// playing. That way starting a preview pauses the main player and never starts it.
			if (this._musicPlayer.PlayState == Music.Player.PlayState.Playing ||
				this._musicPlayer.PlayState == Music.Player.PlayState.ZapPlaying)
			{
				playerPanel_ButtonPlayPause_MouseUp(this, null);
			}
		}


		/// <summary>
		/// SongCrossfadePreviewマネージャのボリューム変更コールバック
		/// </summary>
		private void CrossfadePreviewVolumeCallback(int newVolume)
		{
			// MusicPlayer.PlayerPanel.Volume.valueChanged 発生によるマネージャ側の処理は
			// 連続再生に対応していないので、発生させない。
			// UPNPノードでは、NowVolumeValueがnewVolumeに変更されたときMasterVolumeプロパティが変更され、
			// AVTransportActionのSetVolume()が発行される。
			// Phone、MTP、UASPノードでは、NowVolumeValueがnewVolumeに変更されたときNowVolumeValueSetting()コールにより、
			// device側に含まれるアプリへvolumeの更新を通知する。
			// 【暫定対応】Android 4.1でvolumeが変更できないため変更しない対応に変更する。
			if (this.playerPanel.Volume.NowVolumeValue != newVolume)
			{
				// The value is assigned only when it differs from the current one, so an unchanged
				// volume causes no assignment.
				this.playerPanel.Volume.NowVolumeValue = newVolume;
			}
		}


		/// <summary>
		/// SongCrossfadePreviewマネージャのミュート変更コールバック
		/// </summary>
		private void CrossfadePreviewMuteCallback(bool newMute)
		{
			// MusicPlayer.PlayerPanel.Volume.VolumeMute 発生によるマネージャ側の処理は
			// 連続再生に対応していないので、発生させない。
			// UPNPノードでは、VolumeMuteがnewMuteに変更されたとき、MasterMuteプロパティが変更され、
			// AVTransportActionのSetMuteが発行される。
			// Phone、MTP、UASPノードでは、VolumeMuteがnewMuteに変更されたとき、VolumeMuteSetting()コールにより、
			// device側に含まれるアプリへvolumeの更新を通知する。
			// 【暫定対応】Android 4.1でmuteが変更できないため変更しない対応に変更する。
			if (this.playerPanel.Volume.VolumeMute != newMute)
			{
				// The mute state is likewise assigned only when it changes.
				this.playerPanel.Volume.VolumeMute = newMute;
			}
		}

		/// <summary>
		/// 楽曲情報をコピーします
		/// </summary>
		/// <returns></returns>
		private bool CopyMusicInfo(bool isVideo)
		{
			// Returns false and leaves the clipboard untouched when no grid row is selected.
			bool retValue = false;

			if (this.filelist.DataGridView.SelectedRows.Count > 0)
			{
				// SongIDセットを作成
				System.Collections.Generic.List<string> songIDList = this.filelist.DataGridView.GetSelectedRowList();

				string[] srcSongIDList =new string[songIDList.Count];
				// The grid's current target ID goes with the song IDs. The paste check and
				// UpdateClipboardMusicInfoAfterDeleteMusic both depend on it.
				uint srcTargetID =this.filelist.DataGridView.NowTargetID;
				int setCount =0;
				foreach(string songID in songIDList)
				{
					srcSongIDList[setCount] =songID;
					setCount++;
				}

				System.Windows.Forms.DataObject data =new System.Windows.Forms.DataObject();
				data.SetData(Music.Types.DragDropDataFormats.SongID, srcSongIDList);
				data.SetData(Music.Types.DragDropDataFormats.TargetId,srcTargetID);
				data.SetData(Music.Types.DragDropDataFormats.IsVideo, isVideo);
				// The song IDs, target ID and video flag are placed on the clipboard as a single
				// DataObject, replacing what was there.
				System.Windows.Forms.Clipboard.SetDataObject(data);

				retValue = true;
			}

			return retValue;
		}

		/// <summary>
		/// Copies the selected playlist node as clipboard data. Returns false for no selection or
		/// for any node that is not a playlist.
		/// </summary>
		private bool CopyTargetPlaylistInfo(bool isVideo)
		{
			bool retValue =false;

			Controls.IxdavoLibraryTargetTreeNode treeNode =this.libraryTargetTreeView.GetSelectedNode();
			if(treeNode != null)
			{
				if(treeNode.Type != Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.Playlist)
				{
					return false;
				}

				System.Windows.Forms.DataObject dataObject =new System.Windows.Forms.DataObject();
				// The playlist ID is looked up from the node's target ID and its displayed text,
				// so the node text must match the stored playlist name.
				string playlistID =this._dbMaster.GetPlaylistID(treeNode.TargetID, treeNode.Text);
				dataObject.SetData(Music.Types.DragDropDataFormats.TargetId, treeNode.TargetID);
				dataObject.SetData(Music.Types.DragDropDataFormats.TargetPlaylist, playlistID);
				// An empty string, read back as no node, marks the data as a playlist's: Mono's
				// clipboard drops a null entry together with the entries set before it.
				dataObject.SetData(Music.Types.DragDropDataFormats.LibraryTargetDragNode, string.Empty);
				dataObject.SetData(Music.Types.DragDropDataFormats.IsVideo, isVideo);
				// Passing false to SetDataObject means the data does not stay on the clipboard
				// once the application exits.
				System.Windows.Forms.Clipboard.SetDataObject(dataObject, false);

				retValue =true;
			}
			return retValue;
		}

		/// <summary>
		/// Returns false unless type is the ArtistName or AlbumName format; only those two are
		/// valid.
		/// </summary>
		private bool CopyArtistOrAlbumInfo(string type, uint targetID, string playlistName, bool isVideo, string[] name)
		{
			if(type != Music.Types.DragDropDataFormats.ArtistName && type != Music.Types.DragDropDataFormats.AlbumName)
			{
				return false;
			}
			System.Windows.Forms.DataObject dataObject =new System.Windows.Forms.DataObject();
			// The names are wrapped together with the source target and playlist name, so a paste
			// can tell where they came from.
			Common.DragDropDataArtistAlbum data =new Common.DragDropDataArtistAlbum(targetID, playlistName);
			if(type == Music.Types.DragDropDataFormats.ArtistName)
			{
				data.ArtistName =name;
			}
			else if(type == Music.Types.DragDropDataFormats.AlbumName)
			{
				data.AlbumName =name;
			}
			else
			{
				return false;
			}

			dataObject.SetData(Music.Types.DragDropDataFormats.TargetId, targetID);
			// The data is stored under the format named by type. The paste check therefore sees
			// ArtistName or AlbumName directly.
			dataObject.SetData(type, data);
			dataObject.SetData(Music.Types.DragDropDataFormats.IsVideo, isVideo);
			System.Windows.Forms.Clipboard.SetDataObject(dataObject, false);

			return true;
		}
		/// <summary>
		/// クリップボードの"TargetPlaylist"、"TargetId"情報のbeleteTargetIdをクリアする
		/// </summary>
		/// <param name="deletePlaylistID"></param>
		private void UpdateClipboardPlaylistInfoAfterDeletePlaylist(uint deleteTargetId, string deletePlaylistId)
		{
			// The clipboard is cleared only when it holds a playlist and both its playlist ID and
			// target ID match the deleted one. For example, the same playlist ID on another target
			// is kept.
			if(System.Windows.Forms.Clipboard.ContainsData(Music.Types.DragDropDataFormats.TargetPlaylist)
				&& System.Windows.Forms.Clipboard.ContainsData(Music.Types.DragDropDataFormats.TargetId))
			{
				System.Windows.Forms.IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
				string srcPlaylistID = (string)dataObject.GetData(Music.Types.DragDropDataFormats.TargetPlaylist);
				uint srcTargetID = (uint)dataObject.GetData(Music.Types.DragDropDataFormats.TargetId);
				if (srcPlaylistID == deletePlaylistId && srcTargetID == deleteTargetId)
				{//クリップボードの"TargetPlaylist"、"TargetId"情報がdeleteTargetIdの場合、クリップボードの情報を消去する
					System.Windows.Forms.Clipboard.Clear();
				}
			}
		}
		/// <summary>
		/// クリップボードの"SongID"、"TargetId"情報から、deleteTargetIdとdeleteSongIdsを除いた情報に更新する
		/// </summary>
		/// <param name="deleteTargetId"></param>
		/// <param name="deleteSongIds"></param>
		private void UpdateClipboardMusicInfoAfterDeleteMusic(uint deleteTargetId, System.Collections.Generic.List<string> deleteSongIds)
		{
			// Rewrites copied song data after songs are deleted. Clipboard content without both
			// SongID and TargetId, or from another target, is left as it is.
			if(System.Windows.Forms.Clipboard.ContainsData(Music.Types.DragDropDataFormats.SongID)
				&& System.Windows.Forms.Clipboard.ContainsData(Music.Types.DragDropDataFormats.TargetId))
			{
				System.Collections.Generic.List<string> updateSongIds = new System.Collections.Generic.List<string>();
				System.Windows.Forms.IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
				uint srcTargetID = (uint)dataObject.GetData(Music.Types.DragDropDataFormats.TargetId);
				if (deleteTargetId == srcTargetID)
				{
					// 処理対象のターゲットにあるクリップボードの楽曲情報が存在した
					string[] srcSongIDList = (string[])dataObject.GetData(Music.Types.DragDropDataFormats.SongID);
					if(srcSongIDList != null)
					{
						foreach (string songId in srcSongIDList)
						{
							// Keeps the IDs that were not deleted. For example, with a, b and c on
							// the clipboard and b deleted, a and c remain.
							if (!deleteSongIds.Contains(songId))
							{// 今回削除する対象でないならば、setList保持し直す
								updateSongIds.Add(songId);
							}
						}
					}
					// クリップボードの楽曲情報が存在し、削除される楽曲情報が含まれていたならば、更新
					if (updateSongIds.Count != srcSongIDList.Length)
					{
						// Clipboardに色々と登録されるのは面倒なので、クリアをかける
						System.Windows.Forms.Clipboard.Clear();
						// Clipboardに保持
						if (0 < updateSongIds.Count)
						{
							System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject();
							data.SetData(Music.Types.DragDropDataFormats.SongID, updateSongIds.ToArray());
							data.SetData(Music.Types.DragDropDataFormats.TargetId, srcTargetID);
							System.Windows.Forms.Clipboard.SetDataObject(data);
						}
					}
				}
			}
		}
		/// <summary>
		/// クリップボードの"TargetId"情報が、deleteTargetIdと同じ場合に情報を消去する
		/// </summary>
		/// <param name="deleteTargetId"></param>
		private void UpdateClipboardTargetInfoAfterDeleteTarget(uint deleteTargetId)
		{
			// Any clipboard content carrying the deleted target's ID is cleared, whether it holds
			// songs, a playlist or artist or album data.
			if (System.Windows.Forms.Clipboard.ContainsData(Music.Types.DragDropDataFormats.TargetId))
			{
				System.Windows.Forms.IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
				uint clipboardTargetId = (uint)dataObject.GetData(Music.Types.DragDropDataFormats.TargetId);
				if (clipboardTargetId == deleteTargetId)
				{// targetIdが同じならば、クリップボードを消去する
					System.Windows.Forms.Clipboard.Clear();
				}
			}
		}
		/// <summary>
		/// クリップボードに有効な楽曲情報があるか
		/// クリップボードのターゲットドライブが取得される
		/// </summary>
		private bool IsMusicInfoClipboardAvailable(ref uint srcTargetId)
		{
			// The ref value is reset to 0 first, so callers see 0 when the check fails.
			srcTargetId = 0;

			System.Windows.Forms.IDataObject clipboardData = System.Windows.Forms.Clipboard.GetDataObject();
			if(	clipboardData.GetDataPresent(Music.Types.DragDropDataFormats.SongID) &&
				clipboardData.GetDataPresent(Music.Types.DragDropDataFormats.TargetId))
			{
				// クリップボードの対象ID取得
				srcTargetId = (uint)clipboardData.GetData(Music.Types.DragDropDataFormats.TargetId);
				return true;
			}

			return false;
		}

		/// <summary>
		/// クリップボードに有効なプレイリスト情報があるか
		/// クリップボードのターゲットドライブが取得される
		/// </summary>
		private bool IsPlaylistInfoClipboardAvailable(ref uint srcTargetId)
		{

			srcTargetId = 0;

			// Reports whether the clipboard holds the PaylistInfo format. Only the zero reset is
			// written to the ref value.
			System.Windows.Forms.IDataObject clipboardData = System.Windows.Forms.Clipboard.GetDataObject();
			if(clipboardData.GetDataPresent(Music.Types.DragDropDataFormats.PaylistInfo))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// 「コピー」メニューの利用可能判定
		/// </summary>
		private bool IsCopyMenuAvialable
		{
			get
			{
				//「プレイリスト」上でのコピー処理
				if(this.filelist.DataGridView.Focused == true)
				{
					// In the grid, copy needs at least one selected row.
					if (0 < this.filelist.DataGridView.SelectedRows.Count)
					{
						return true;
					}
				}
				else if (this.libraryTargetTreeView.Focused == true)
				{
					// In the tree, only a selected playlist node can be copied, which matches
					// CopyTargetPlaylistInfo.
					Controls.IxdavoLibraryTargetTreeNode treeNode =this.libraryTargetTreeView.GetSelectedNode();
					if(treeNode != null &&treeNode.Type == Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.Playlist)
					{
						return true;
					}
				}
				else if(this.filelist.ArtistListBox.Focused == true ||
					this.filelist.AlbumListBox.Focused == true)
				{
					System.Windows.Forms.ListBox listBox =this.filelist.ArtistListBox.Focused ? this.filelist.ArtistListBox : this.filelist.AlbumListBox;
					// SelectedIndex is -1 with no selection and 0 for the first entry; both leave
					// copy disabled.
					if(0 < listBox.SelectedIndex)
					{
						// 「すべて」以外の項目を選択している場合コピー可能
						return true;
					}
				}
				return false;
			}
		}


		/// <summary>
		/// 「貼り付け」メニューの利用可能判定
		/// </summary>
		private bool IsPasteMenuAvialable
		{
			get
			{
				// Any exception while reading the clipboard or the database is logged, and paste
				// is reported as unavailable.
				try
				{
					// 「プレイリスト」と「曲情報」上以外での貼り付け処理
					if(this.libraryTargetTreeView.Focused == false &&
						this.filelist.DataGridView.Focused == false)
					{
						return false;
					}

					// 未登録UD 追加
					if(this.libraryTargetTreeView.IsUnregistTargetNode)
					{
						// A target node that is not yet registered never accepts a paste.
						return false;
					}

					// 選択しているターゲットIDを取得する
					uint dstTargetId = this._songSelectParams.TargetDevice;
					string dstPlaylistId = this._songSelectParams.PlaylistName;		// NLC-1675

					// A target ID of 0 means no destination device is selected, so paste is
					// refused.
					if(dstTargetId == 0)   //ツリービューでライブラリ以外を選択していない場合
					{
						return false;
					}

					// クリップボードにデータがあるか判定
					// 無い場合はnull
					System.Windows.Forms.IDataObject clipboardData = System.Windows.Forms.Clipboard.GetDataObject();

					// Every format this form writes carries TargetId, so clipboard data without it
					// is not this form's and is refused.
					if(clipboardData == null || !clipboardData.GetDataPresent(Music.Types.DragDropDataFormats.TargetId))
					{
						return false;
					}

					uint clipTargetId = (uint)clipboardData.GetData(Music.Types.DragDropDataFormats.TargetId);

					// 楽曲情報、アーティスト情報、アルバム情報がクリップボードに保持されているかどうか
					if(clipboardData.GetDataPresent(Music.Types.DragDropDataFormats.SongID) ||
						clipboardData.GetDataPresent(Music.Types.DragDropDataFormats.ArtistName) ||
						clipboardData.GetDataPresent(Music.Types.DragDropDataFormats.AlbumName))
					{
						// プレイリストが未選択の場合、×
						if (dstPlaylistId == "" || dstPlaylistId == "\t")
						{
							return false;
						}

						// コピー先ツリーノードの取得
						if(this._selectedTargetNode == null)
						{
							return false;
						}

						// 動画と音楽の違い
						if (!clipboardData.GetDataPresent(Music.Types.DragDropDataFormats.IsVideo))
						{
							// 動画音楽判定情報が無い場合は×
							return false;
						}

						// The copied video flag must equal the destination node's flag, and the
						// node must accept drops. For example, copied songs cannot be pasted into
						// a video playlist.
						bool isVideo = (bool)clipboardData.GetData(Music.Types.DragDropDataFormats.IsVideo);
						if (IsAllowDropToPlaylist(this._selectedTargetNode)
							&& isVideo == nodeIsVideo(this._selectedTargetNode))
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						// 取得(コピー)先のターゲットIDと異なるプレイリスト情報がある場合
						if (clipTargetId != dstTargetId && clipboardData.GetDataPresent(Music.Types.DragDropDataFormats.TargetPlaylist))
						{
							// targetID相違はプレイリストコピーであるため、制限処理があればチェックする
							//NLC-1675[S]
							PlaylistTypeInfo srcPlaylistTypeInfo = this.GetTargetPlaylistType(clipTargetId, this._dbMaster.GetPlaylistName(clipTargetId, clipboardData.GetData(Music.Types.DragDropDataFormats.TargetPlaylist).ToString()));
							//NLC-1675[E]
							if (srcPlaylistTypeInfo.PlaylistSubTypes == PlaylistSubTypes.Crossfade)
							{// Crossfadeならば、Crossfadeの処理対象になっているか


								// A crossfade playlist can be pasted only when the destination
								// device's model and model type pass
								// CrossfadeUtility.IsAvailableModel.
								Music.Types.ITargetDevice targetDevice = this._dbMaster.TargetDevices[this._songSelectParams.TargetDevice];
								Music.Types.TargetExtendInfo targetInfo = Music.Types.TargetExtendInfo.GetTargetExtendInfo(targetDevice);

								return Music.Types.CrossfadeUtility.IsAvailableModel(
									targetInfo.ModelName, targetInfo.ModelType);
							}

							return true;
						}
					}
				}
				catch (System.Exception e)
				{
					Utility.ExceptionLog.Write(e , "catch and continue, on IsPasteMenuAvialable");
				}

				return false;
			}
		}


		/// <summary>
		/// 「削除」メニューの利用可能判定
		/// </summary>
		private bool IsDeleteMenuAvialable
		{
			get
			{
				if(this.filelist.DataGridView.Focused == true)
				{
					// In the grid, deletion follows IsFileDeleteMenuAvailable alone.
					if(this.IsFileDeleteMenuAvailable() == true)
					{
						// 楽曲削除ならば、常に有効とする
						return true;
					}
				}
				else if (this.libraryTargetTreeView.Focused == true)
				{
					Controls.IxdavoLibraryTargetTreeNode treeNode =this.libraryTargetTreeView.GetSelectedNode();
					// In the tree, device nodes, their all-songs and all-videos nodes and playlist
					// nodes can be deleted; every other node type cannot.
					if( treeNode != null &&
						(treeNode.Type == Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.Target ||
						treeNode.Type == Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs ||
						treeNode.Type == Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos ||
						treeNode.Type == Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.Playlist))

					{
						return true;
					}
				}

				return false;
			}
		}


		/// <summary>
		/// 「プロパティー」メニューの利用可能判定
		/// </summary>
		public bool IsPropertyMenuAvailable
		{
			get
			{
				if(this.libraryTargetTreeView.Focused == true)
				{
					if (this.libraryTargetTreeView.IsPlaylistNodeSelected == true)
					{
						return true;
					}
				}
				else if(this.filelist.ArtistListBox.Focused == true)
				{
					// For the list boxes, the item is enabled unless the first entry is selected,
					// so it is also enabled when nothing is selected.
					if(this.filelist.ArtistListBox.SelectedIndices.Contains(0) == false)
					{
						return true;
					}
				}
				else if(this.filelist.AlbumListBox.Focused == true)
				{
					if(this.filelist.AlbumListBox.SelectedIndices.Contains(0) == false)
					{
						return true;
					}
				}
				else if (this.filelist.DataGridView.Focused == true && 0 < this.filelist.DataGridView.SelectedRows.Count)
				{
					return true;
				}

				return false;
			}
		}
		/// <summary>
		/// 「すべて選択」プロパティー」メニューの利用可能判定
		/// </summary>
		private bool IsSelectAllMenuAvailable
		{
			get
			{
				if(this.filelist.DataGridView.Focused == true)
				{
					// An empty grid has nothing to select, so the item is disabled.
					int count = this.filelist.DataGridView.Rows.Count;
					if(count.Equals(0))
					{
						return false;
					}
					return true;
				}
				else if(this.libraryTargetTreeView.Focused == true)
				{
					Controls.IxdavoLibraryTargetTreeViewNodeType treeType = this.libraryTargetTreeView.GetSelectedNodeType();
					// Only the listed node types allow select all, and only when the grid shows at
					// least one row. Any other node type disables it.
					switch(treeType)
					{
					case Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.Library :				// ライブラリ
					case Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs :		// ライブラリ全て
					case Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs :			// ターゲット全て
					case Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.Playlist :				// プレイリストの権限なので、修正不要
					case Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.MusicCategory :			// 「音楽」系タイトル
					case Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory :	// 「音楽」系詳細階層
					case Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos :		// ライブラリ（動画）全て
					case Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.VideoCategory :			// 「動画」系タイトル
					case Zalnodor.Controls.IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos :		// ターゲット（動画）全て
						{
							int count =this.filelist.DataGridView.Rows.Count;
							if(count.Equals(0))
							{
								return false;
							}

							return true;
						}
					default: return false;
					}
				}
				else if(filelist.ArtistListBox.Focused)
				{
					// A focused artist or album list always allows select all, whatever it
					// contains.
					return true;
				}
				else if(filelist.AlbumListBox.Focused)
				{
					return true;
				}
				return false;
			}
		}

		#endregion

		/// <summary>
		/// Each time the Edit menu opens, every item's Enabled state is recomputed from the current
		/// focus and clipboard.
		/// </summary>
		private void mainMenu_EditMenu_DropDownOpening(object sender, System.EventArgs e)
		{
			// During synchronous processing, the items are disabled and the availability checks
			// are not run.
			if (this.IsSynchronousProcessing == true)
			{
				this.EditMenuEnabledForSynchronousProcessing(false);
				return;
			}
			this.EditMenuEnabledForSynchronousProcessing(false);

			if (this.IsCopyMenuAvialable == true)
			{
				mainMenu_EditMenu_Copy.Enabled = true;
			}
			else
			{
				mainMenu_EditMenu_Copy.Enabled = false;
			}

			// The paste check reads the clipboard and the database each time the menu opens.
			if (this.IsPasteMenuAvialable == true)
			{
				mainMenu_EditMenu_Paste.Enabled = true;
			}
			else
			{
				mainMenu_EditMenu_Paste.Enabled = false;
			}

			if (this.IsDeleteMenuAvialable == true)
			{
				mainMenu_EditMenu_Delete.Enabled = true;
			}
			else
			{
				mainMenu_EditMenu_Delete.Enabled = false;
			}

			if (this.IsSelectAllMenuAvailable == true)
			{
				mainMenu_EditMenu_SelectAll.Enabled = true;
			}
			else
			{
				mainMenu_EditMenu_SelectAll.Enabled = false;
			}
		}

		/// <summary>
		/// The Tool menu has no per-item checks; it is enabled or disabled as a whole, depending
		/// only on synchronous processing.
		/// </summary>
		private void mainMenu_ToolMenu_DropDownOpening(object sender, System.EventArgs e)
		{
			if (this.IsSynchronousProcessing == true)
			{
				this.ToolMenuEnabledForSynchronousProcessing(false);
				return;
			}
			this.ToolMenuEnabledForSynchronousProcessing(true);
		}
	}
}
