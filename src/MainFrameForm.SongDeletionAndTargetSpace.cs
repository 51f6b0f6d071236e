/*
 * Removes selected songs either as song records or as entries of a target playlist, adds songs to
 * and imports m3u/m3u8 files into target playlists, and shows the grid's song count, size and
 * playtime and a target's free space. Deletion suspends background fingerprinting and analysis,
 * asks for confirmation, runs the database deletes inside a transaction, clears the player panel
 * when the playing entry is removed, then reselects the snapshot and refreshes the view. Free
 * space is shown in two steps: UpdateTargetFreeSpace blanks the label and raises
 * _updateTargetFreeSpace, and UpdateTargetFreeSpaceOnIldeProc later does the calculation when it
 * can take the database lock. Per-target settings files under the management folder are also
 * written, deleted and read here, and the Cursor override ties the wait cursor to suspending
 * background analysis.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Web;
using System.Windows.Forms;

using Zalnodor.AppControls;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.Lasso;
using Zalnodor.DataManager;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;


#endregion

using Zalnodor.Utility;
using Zalnodor.Win32;
using Microsoft.Win32;

namespace Zalnodor
{
	/// <summary>
	/// ==========================================================================
	/// メインフレーム
	/// ==========================================================================
	/// </summary>
	public partial class MainFrameForm : System.Windows.Forms.Form, System.Windows.Forms.IMessageFilter
	{
		//_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
		// Method
		//_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
		
		#region Private Metods
		
		/// <summary>
		/// Delete選択された楽曲情報削除
		/// </summary>
		/// <returns></returns>
		private bool DeleteSelectedSongInfo( )
		{
			bool ret = false;
			// With no selected rows the method returns false at once, without suspending anything
			// or showing the question.
			if (this.filelist.DataGridView.SelectedRows.Count > 0) {
				try {
					// Both background jobs are paused before the dialog so they do not run while
					// rows and records are being removed; the finally block below resumes them.
					this.backgroundFP.Suspend();
					this.BackgroundAnalyzeSuspend( );
					// Question "You delete the selected music." を表示
					if (MessageBox.Show(Properties.Resources.String_DeleteMessage_Music + "\r\n" + Properties.Resources.String_DeleteMessage_MusicSubMessage,
						this.ProductName,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question).Equals(DialogResult.Yes))
					{
						List<string> delList = new List<string>();
						int selectedRowIndex = this.filelist.DataGridView.GetStartSeletedRowIndex();  //選択された一番最初の行のIndex
						uint targetId = this.filelist.DataGridView.NowTargetID;

						/// <summary>
						/// プレイリストかどうか？
						/// true,false
						/// </summary>
						bool IsPlayList = true;
						/// <summary>
						/// プレイリスト名を取得
						/// </summary>
						/// <remarks>
						/// プレイリスト選択以外は、空でくることがある
						/// </remarks>
						string lplaylistName = null;
						// A target ID of 0 forces the song-record path, whatever playlist name
						// _songSelectParams still holds.
						if (targetId.Equals(0)) {
							lplaylistName = string.Empty;
						} else {
							lplaylistName = this._songSelectParams.PlaylistName;
						}

						// A name that is empty or a single tab also counts as not a playlist, so
						// those selections delete song records instead of playlist entries.
						if (lplaylistName == "" || lplaylistName == "\t") {
							IsPlayList = false;
						}

						if (IsPlayList == true) {

							// Only the playlist entries are removed here; the song records stay,
							// and the method's return value is not used.
							DeleteSelectedPlaylistSongs(targetId, lplaylistName);
						} else {
							// The previous cursor is restored in the finally block; setting
							// WaitCursor through the Cursor override also suspends the background
							// analysis module, and restoring a non-wait cursor resumes it.
							Cursor currentCursor = this.Cursor;
							try {
								Cursor = Cursors.WaitCursor;

								bool isDeletedPlayingSong = false;
								{
									WaitModalForm frm = null;
									List<string> songList = new List<string>();
									int deletedNoAnalyzeSongCount = 0;

									// 10曲を超える場合は進捗表示、それ以外は直接処理
									int nRowCount = this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);
									// Selections larger than C_DELETE_PROGRESS_ITEM_MIN_COUNT run
									// inside a WaitModalForm that steps its progress bar once per
									// row; smaller ones run the same steps inline without a
									// dialog.
									if (nRowCount > C_DELETE_PROGRESS_ITEM_MIN_COUNT) {
										frm = new WaitModalForm();
										frm.Text = this.ProductName;
										frm.Label.Text = Properties.Resources.String_Message_Wait;
										frm.ProgressBar.Maximum = nRowCount;
										// Nothing needs preparing for record deletion, so all
										// work, including reading the selected rows, happens in
										// DoWorkMethod.
										frm.PrepareMethod = delegate ()
										{
											return true;
										};

										frm.DoWorkMethod = delegate ()
										{
											// Rows that still belong to a dynamic playlist are
											// skipped rather than deleted, and the user is told
											// once after the loop instead of once per row.
											this.filelist.DataGridView.Rows.GetFirstRow(DataGridViewElementStates.Selected);
											bool existsDynamicPlaylistSong = false;
											foreach (DataGridViewRow rw in this.filelist.DataGridView.SelectedRows) {
												//動的プレイリストに楽曲追加されていないかどうかチェック
												if (!this.ContainsDynamicPlaylistSongs(rw)) {
													// 解析済み数の計算用
													if (!(rw.Cells["_ANA_F"].Value is DBNull) && (int)rw.Cells["_ANA_F"].Value == 0) {
														deletedNoAnalyzeSongCount++;
													}
													///*****パフォーマンス改善*****
													rw.Selected = false;


													string songId = (string)rw.Cells["SONG_ID"].Value;
													songList.Add(songId);
													// The song is dropped from the grid's saved
													// selection list so it is not reselected after the
													// view refreshes.
													this.filelist.DataGridView.RemoveCurrentGridSelectionFromSaveList(songId,(int)rw.Cells["LISTSONG_ID"].Value);
													// The playing song is only flagged here; the player
													// panel is cleared after the loop, once the records
													// are gone.
													if (IsPlayingSongDeleted(targetId,songId)) {
														isDeletedPlayingSong = true;
													}
												} else {
													existsDynamicPlaylistSong = true;
												}
												frm.ProgressBar.Value += 1;
												// DoEvents keeps the modal progress dialog painting
												// while the loop runs on the UI thread.
												Application.DoEvents();
											}
											//プレイリストにある楽曲の削除はレコード削除できないというメッセージ表示
											if (existsDynamicPlaylistSong) {
												MessageBox.Show(Properties.Resources.String_Message_CanNotDeleteDongInPlaylist,
																this.ProductName,
																MessageBoxButtons.OK,
																MessageBoxIcon.Asterisk);
											}
											// When every selected row was skipped, no transaction
											// is opened and nothing is deleted.
											if (songList.Count == 0) {
												return false;
											}
											// The delete runs in a transaction that is committed
											// only after DeleteSongs returns; if it throws, the
											// using block disposes the transaction without a
											// commit.
											using (System.Data.IDbTransaction transaction = this._dbMaster.BeginTrans())
											{;
												// The progress callback always returns true, so the
												// delete is never asked to stop part way.
												this._dbMaster.DeleteSongs(targetId, songList,
											   delegate(int nPhase, int nTotalPhase)
											   {
												   return true;
											   });
												transaction.Commit();
											}
											frm.ProgressBar.Style = ProgressBarStyle.Blocks;
											Application.DoEvents();

											frm.Close();

											return true;
										};

										// An Abort result leaves the method with false, skipping
										// the player, clipboard, snapshot and view updates; the
										// outer finally still resumes the background jobs.
										if (frm.ShowDialog() == DialogResult.Abort) {
											return false;
										}
									} else {
										this.filelist.DataGridView.Rows.GetFirstRow(DataGridViewElementStates.Selected);
										bool existsDynamicPlaylistSong = false;
										foreach (DataGridViewRow rw in this.filelist.DataGridView.SelectedRows) {
											//動的プレイリストに楽曲追加されていないかどうかチェック
											//true:動的プレイリストに入ったままのものがある、false:なし
											if (!this.ContainsDynamicPlaylistSongs(rw)) {
												string songId = (string)rw.Cells["SONG_ID"].Value;
												// 解析済み数の計算用
												if (!(rw.Cells["_ANA_F"].Value is DBNull) && (int)rw.Cells["_ANA_F"].Value == 0) {
													deletedNoAnalyzeSongCount++;
												}
												///*****パフォーマンス改善*****
												rw.Selected = false;
												songList.Add(songId);
												this.filelist.DataGridView.RemoveCurrentGridSelectionFromSaveList(songId,(int)rw.Cells["LISTSONG_ID"].Value);
												if (IsPlayingSongDeleted(targetId,songId)) {
													isDeletedPlayingSong = true;
												}
											} else {
												existsDynamicPlaylistSong = true;
											}
										}
										//プレイリストにある楽曲の削除はレコード削除できないというメッセージ表示
										if (existsDynamicPlaylistSong) {
											MessageBox.Show(Properties.Resources.String_Message_CanNotDeleteDongInPlaylist,
															this.ProductName,
															MessageBoxButtons.OK,
															MessageBoxIcon.Asterisk);
										}
										// Returning here skips the snapshot reselect and view
										// refresh, so the grid stays as it was apart from the
										// deselected rows.
										if (songList.Count == 0) {
											return false;
										}
										using (System.Data.IDbTransaction transaction = this._dbMaster.BeginTrans())
										{;
									 this._dbMaster.DeleteSongs(targetId, songList,
												delegate(int nPhase, int nTotalPhase)
												{
													return true;
												});
										   transaction.Commit();
									   }
									}
									// isDeletedPlayingSong is set by either branch, so the player
									// panel is cleared and the playback buttons re-evaluated for
									// both the dialog and the inline path.
									if (isDeletedPlayingSong) {
										this.ClearPlayerPanelInfo();
										this.UpdatePlaybackButtonEnabled();
									}

									// クリップボードも更新
									this.UpdateClipboardMusicInfoAfterDeleteMusic(targetId, songList);

									// バックグラウンド解析
									if (this._backgroundAnalyzeModule != null && 0 < deletedNoAnalyzeSongCount) {
										// The count is passed as a negative number to lower the
										// progress maximum; for example, deleting 3 unanalyzed
										// songs passes -3.
										this._backgroundAnalyzeModule.AddMaxProgressValue(-deletedNoAnalyzeSongCount);
									}
								}
							}
							finally {
								Cursor = currentCursor;
							}
						}
						// Free space only changes for a real target, so for target 0 this refresh
						// is skipped.
						if (targetId > 0) {
							this.UpdateTargetFreeSpace();
						}
						// スナップショット更新
						this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
						// フィルタ等の条件はそのままで一覧表示 (検索BOX非表示)
						this.RefreshViewWithoutTargetView();
						ret = true;
					}
				}
				finally {
					// If fingerprinting is still suspended only it is resumed; otherwise
					// background analysis is resumed instead.
					if (this.backgroundFP.IsSuspended) {
						this.backgroundFP.Resume();
					} else {
						this.BackgroundAnalyzeResume( );
					}
				}
			}
			return ret;	
		}

		/// <summary>
		/// 再生中の楽曲が指定したソングとIDと一致しているか確認する
		/// 再生中の楽曲情報はターゲット、曲の両方情報がおなじことが必要になります
		/// </summary>
		/// <param name="targetID">ターゲットID</param>
		/// <param name="songId">ソングID</param>
		/// <returns>true:再生中HITあり,false:HITしなかった</returns>
		private bool IsPlayingSongDeleted(uint targetID, string songId) {
			// A match needs the player to be ready and both the target and the song ID to equal
			// the playing song's.
			if (this.PlayerPanelInfo.IsReady && targetID == this.PlayerPanelInfo.TargetID && songId == this.PlayerPanelInfo.SongID) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 再生中の楽曲が指定したソングとIDと一致しているか確認する
		/// 再生中の楽曲情報はターゲット、プレイリスト名、プレイリストの曲のそれぞれの情報はおなじことが必要になります
		/// </summary>
		/// <param name="targetID">ターゲットID</param>
		/// <param name="songId">ソングID</param>
		/// <param name="playlistName">プレイリスト名</param>
		/// <param name="listSongId">プレイリストの曲ID</param>
		/// <returns>true:再生中HITあり,false:HITしなかった</returns>
		private bool IsPlayingSongDeleted(uint targetID,string songId,string playlistName,int listSongId) {
			// The match is on the playlist entry (target, playlist name and list-song ID) rather
			// than the song ID, so the same song under another entry of the playlist does not
			// count as the playing one.
			if (this.PlayerPanelInfo.IsReady && targetID == this.PlayerPanelInfo.TargetID && playlistName == this.PlayerPanelInfo.PlaylistName && listSongId == this.PlayerPanelInfo.ListSongId) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 選択された楽曲をプレイリストから削除
		/// </summary>
		/// <remarks>プレイリストに表示された楽曲をプレイリストから削除する</remarks>
		/// <param name="targetId"></param>
		/// <param name="playlistName"></param>
		/// <returns></returns>
		private bool DeleteSelectedPlaylistSongs(uint targetId,string playlistName) {
			// Playlist entries exist only on a target with a named playlist, so target 0 or an
			// empty name returns false with no database work.
			if (targetId.Equals(0) || string.IsNullOrEmpty(playlistName)) {
				return false;
			}
			bool ret = false;
			// Collecting the IDs and deleting them both happen inside this one transaction, which
			// is committed only after the delete call returns.
			using (System.Data.IDbTransaction tran = this._dbMaster.BeginTrans())
			{
				bool isDeletedPlayingSong = false;

				String songId;
				int listSongId;
				{
					WaitModalForm frm = null;
					List<int> listSongIds = new List<int>();

					// 10曲を超える場合は進捗表示、それ以外は直接処理
					int nRowCount = this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);
					// For large selections the list-song IDs are gathered in PrepareMethod and
					// deleted in DoWorkMethod; for small ones both steps run inline.
					if (nRowCount > C_DELETE_PROGRESS_ITEM_MIN_COUNT) {
						frm = new WaitModalForm();
						frm.Text = this.ProductName;
						frm.Label.Text = Properties.Resources.String_Message_Wait;
						frm.PrepareMethod = delegate ()
						{
							this.filelist.DataGridView.Rows.GetFirstRow(DataGridViewElementStates.Selected);
							foreach (DataGridViewRow rw in this.filelist.DataGridView.SelectedRows) {
								songId = (string)rw.Cells["SONG_ID"].Value;
								listSongId = (int)rw.Cells["LISTSONG_ID"].Value;
								listSongIds.Add(listSongId);
								this.filelist.DataGridView.RemoveCurrentGridSelectionFromSaveList(songId,listSongId);
								// The playing entry is only flagged here; the player panel is
								// cleared after the commit.
								if (IsPlayingSongDeleted(targetId,songId,playlistName,listSongId)) {
									isDeletedPlayingSong = true;
								}
								Application.DoEvents();
							}
							return true;
						};

						frm.DoWorkMethod = delegate ()
						{
							this._dbMaster.DeletePlaylistSong(targetId,playlistName,listSongIds);
							Application.DoEvents();
							frm.ProgressBar.Maximum = 100;
							frm.ProgressBar.Style = ProgressBarStyle.Blocks;
							Application.DoEvents();

							frm.Close();

							return true;
						};

						// Returning on Abort leaves the using block before the commit, so the
						// transaction is disposed uncommitted.
						if (frm.ShowDialog() == DialogResult.Abort) {
							return false;
						}
					} else {
						foreach (DataGridViewRow rw in this.filelist.DataGridView.SelectedRows) {
							songId = (string)rw.Cells["SONG_ID"].Value;
							listSongId = (int)rw.Cells["LISTSONG_ID"].Value;
							listSongIds.Add(listSongId);
							this.filelist.DataGridView.RemoveCurrentGridSelectionFromSaveList(songId,listSongId);
							if (IsPlayingSongDeleted(targetId,songId,playlistName,listSongId)) {
								isDeletedPlayingSong = true;
							}
						}
						this._dbMaster.DeletePlaylistSong(targetId,playlistName,listSongIds);
					}

					tran.Commit();
					if (isDeletedPlayingSong) {
						this.ClearPlayerPanelInfo();
						this.UpdatePlaybackButtonEnabled();
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// 指定したデバイスのプレイリストに楽曲を追加する
		/// </summary>
		/// <param name="targetId"></param>
		/// <param name="playlistName"></param>
		/// <param name="songIds"></param>
		private void AddSongsToPlaylistForTarget(uint targetId, string playlistName, string[] songIds) {
			// A null or empty playlist name or a null ID array adds nothing and shows no message.
			if (string.IsNullOrEmpty(playlistName) || songIds == null) {
				return;
			}
			bool exceed = false;
			List<string> songIdsForEntryOperation = new List<string>();

			uint nowTargetId = this._songSelectParams.TargetDevice;
			uint targetDevice = targetId;
			// The current entry count is read before adding so the new songs can be trimmed to the
			// playlist limit.
			int currentCount = this._dbMaster.ReadPlaylistSong(targetDevice,playlistName).Count;
			try {
				this.Cursor = Cursors.WaitCursor;
				// A playlist already over the limit gets nothing added and only the over-limit
				// message is shown.
				if (currentCount > PlaylistDefines.MaxPlaylistSongAllowLimit) {
					exceed = true;
				} else if (currentCount + songIds.Length > PlaylistDefines.MaxPlaylistSongAllowLimit) {
					// Only the free slots are filled. With a limit L, a playlist holding L-2 songs
					// and 5 songs to add, availableCount is 2, so the first 2 IDs are added and
					// exceed is set. A playlist holding exactly L songs gets availableCount 0, so
					// nothing is added but the message still appears.
					int availableCount = PlaylistDefines.MaxPlaylistSongAllowLimit - currentCount;
					for (int index = 0; index < availableCount; index++) {
						if (index < songIds.Length) {
							songIdsForEntryOperation.Add(songIds[index]);
						}
					}
					exceed = true;
				} else {
					foreach (string tmp in songIds) {
						songIdsForEntryOperation.Add(tmp);
					}
				}
				//入力しようとしているソングIDのリストが0以下でなければ、DBに入れる。
				if (songIdsForEntryOperation.Count > 0) {
					// nowTargetId is the target currently shown, passed with the destination
					// target so the database layer can resolve the songs from the view they were
					// chosen in.
					this._dbMaster.AddPlaylistSongs(targetDevice,playlistName,nowTargetId,songIdsForEntryOperation,null);
					if (this.libraryTargetTreeView.GetSelectedTargetID() > 0) {
						this.UpdateTargetFreeSpace();
						//プレイリストのIDも比べてやらないとロケーションと、再生時間が間違ったものになるため
						if (targetDevice == nowTargetId && playlistName == this._songSelectParams.PlaylistName) {
							this.UpdateNumberOfFilesDisplay();
						}
					}
				}
			}
			finally { this.Cursor = Cursors.Default; }
			// The message is shown after the cursor has been reset so it does not appear under a
			// wait cursor.
			if (exceed) {
				MessageBox.Show(Properties.Resources.String_SongInPlaylistExeedAllowLimit, this.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void mainMenu_FileMenu_DropDownOpening(object sender, EventArgs e) {

			// While synchronous processing runs the File menu is disabled and the import check is
			// skipped.
			if (this.IsSynchronousProcessing) {
				this.FileMenuEnabledForSynchronousProcessing(false);
				return;
			}

			this.FileMenuEnabledForSynchronousProcessing(true);

			if (this.IsImportPlaylistMenuAvailable) {
				mainMenu_FileMenu_ImportPlaylist.Enabled = true;
			} else {
				mainMenu_FileMenu_ImportPlaylist.Enabled = false;
			}
		}

		/// <summary>
		/// 選択されているプレイリスト名の取得
		/// </summary>
		/// <param name="targetId"></param>
		/// <returns></returns>
		private string GetSelectedPlaylistName(uint targetId) {
			string playlistName = null;
			IxdavoLibraryTargetTreeNode selectedNode = this.libraryTargetTreeView.GetSelectedNode();
			// Only playlist nodes yield a name; any other node, or no selection, returns null.
			if (selectedNode != null && selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist) {
				playlistName = selectedNode.Text;
			}
			return playlistName;
		}

		/// <summary>
		/// ターゲットにプレイリストをインポートできるかどうかの問い合わせ
		/// </summary>
		/// <returns>ターゲットにプレイリストをインポートできる場合はtrue、それ以外はfalseを返す</returns>
		private bool IsImportPlaylistMenuAvailable {
			get {
				IxdavoLibraryTargetTreeNode selectedNode = this.libraryTargetTreeView.GetSelectedNode();
				if (selectedNode != null) {
					// Importing is allowed on a target node, its all-songs node, or a playlist
					// node that is not a video playlist; every other node type and no selection
					// give false.
					switch (selectedNode.Type) {
						case IxdavoLibraryTargetTreeViewNodeType.Target:
						case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
							return true;
						case IxdavoLibraryTargetTreeViewNodeType.Playlist:
							if (selectedNode is IxdavoLibraryTargetVideoPlaylistNode) {
								return false;
							}
							return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// プレイリストのインポート
		/// </summary>
		/// <param name="targetId"></param>
		/// <param name="playlistPath"></param>
		private void ImportPlaylist(uint targetId, string playlistPath) {
			// Import needs a real target and a file path; otherwise it returns without touching
			// background analysis.
			if (targetId.Equals(0) || string.IsNullOrEmpty(playlistPath)) {
				return;
			}

			// The form is activated first so the playlist-creation UI and messages appear over
			// this window.
			if (ActiveForm != this) {
				this.Activate();
			}

			this.BackgroundAnalyzeSuspend( );
			// プレイリストの作成とリスト名の取得
			string playlistName = this.CreateNewPlylist(targetId, TreeViewPlaylistIcon.Playlist, System.IO.Path.GetFileNameWithoutExtension(playlistPath), PlaylistContentsKind.Song);
			if (!string.IsNullOrEmpty(playlistName)) {
				//拡張子がm3u8は、エンコードUTF8
				Encoding enc = Encoding.Default;
				string extension = System.IO.Path.GetExtension(playlistPath);
				if (!string.IsNullOrEmpty(extension) && extension.ToLower() == ".m3u8") {
					enc = Encoding.UTF8;
				}
				List<string> importedSongList = new List<string>();
				try {
					using (StreamReader sr = new StreamReader(playlistPath, enc, true))
					{
						while (!sr.EndOfStream) {
							string line = sr.ReadLine();

							if (!string.IsNullOrEmpty(line)) {
								// A line containing a NUL character clears all lines read so far
								// and stops reading, so such a file imports no songs.
								if (line.Contains("\0")) {
									importedSongList.Clear();
									break;
								}
								// Lines starting with # are playlist directives, not tracks, and
								// are skipped.
								if (!line.StartsWith("#")) {
									try {
										// The trailing separator makes the directory count as the
										// base folder when resolving, so a relative entry such as
										// sub\a.mp3 resolves under the playlist's folder; absolute
										// entries keep their own path.
										string playlistDirectoryLocation = System.IO.Path.GetDirectoryName(playlistPath) + System.IO.Path.DirectorySeparatorChar;
										Uri playlistDirectoryUri = new Uri( playlistDirectoryLocation );
										Uri songTrackUri = new Uri( playlistDirectoryUri, line );
										string absoluteTrackPath = songTrackUri.LocalPath;
										importedSongList.Add(absoluteTrackPath);
									}
									catch {
									}
								}
							}
						}
					}

					if (importedSongList.Count > 0) {
						string[] filePaths = importedSongList.ToArray();
						// The resolved paths are imported into the target and added to the newly
						// created playlist.
						FileImportExecute(filePaths, false, targetId, playlistName);
					}	// if
				}
				catch {
				}
				finally {
					// The playlist view and free space are refreshed even when reading or
					// importing failed, since the playlist was already created.
					this.RefreshTargetPlaylist(targetId,playlistName);
					this.UpdateTargetFreeSpace();
				}
			}
			this.BackgroundAnalyzeResume( );
		}

		/// <summary>
		/// 自スレッド以外からの呼び出し
		/// </summary>
		/// <param name="targetId"></param>
		/// <param name="playlistPath"></param>
		private void AsyncImportPlaylist(uint targetId, string playlistPath) {
			// BeginInvoke queues ImportPlaylist onto the form's UI thread and returns without
			// waiting for it.
			this.BeginInvoke(new AsyncImportPlaylistDelegate(this.ImportPlaylist), targetId, playlistPath);
		}

		/// <summary>
		/// プレイリストファイルかどうかの判定
		/// </summary>
		/// <param name="dataObject"></param>
		/// <returns></returns>
		private bool IsPlaylistFile(IDataObject dataObject) {
			if (dataObject != null && dataObject.GetDataPresent(DataFormats.FileDrop)) {
				string[] dropFilePaths = dataObject.GetData(DataFormats.FileDrop) as string[];
				if (dropFilePaths != null) {	// D&Dはファイルのみ
					// Only a single dropped file can be a playlist; two or more paths return false
					// even if one is an m3u file.
					if (dropFilePaths.Length != 1) {
                        return false;	// プレイリストファイルは単数
					}
					string extension = string.Empty;
					int count = 0;
					foreach (string path in dropFilePaths) {
						extension = System.IO.Path.GetExtension(path);
						if (!string.IsNullOrEmpty(extension)) {
							extension = extension.ToLower();
							// The extension check is case-insensitive, so both .M3U and .m3u8
							// count.
							if (extension == ".m3u" || extension == ".m3u8") {
								count++;
							}
						}
						if (count > 1) {
	                        break;	// プレイリストファイルは単数
						}
					}
					if (count == 1) {
						return true;
					}
				}
			}
			return false;
		}

		#endregion
		
		/// <summary>
		/// 起動時のいろいろ確認
		/// </summary>
		private void PostMessageForUpdateLibrary() {

			// 「起動時のフォルダの監視」を確認
			bool ok = true;
			// When startup folder watching is on and folders are registered, a library update is
			// posted with mode 0; with no folders the setting is turned off and saved so the check
			// is not repeated.
			if (Zalnodor.Properties.Settings.Default.EnableStartupFolderWatching.Equals(true)) {
				IList<string> folders = this._dbMaster.ReadWatchFolders();
				if (folders.Count > 0) {
					// PostMessage only queues the request, so the update runs later from the
					// message loop rather than during this startup check.
					Win32API.PostMessage(this.Handle, Win32API.WM.WM_KMM_UPDATELIBRARY, 0, 0);
					ok = false;
				} else {
					Properties.Settings.Default.EnableStartupFolderWatching = false;
					Properties.Settings.Default.Save();
				}
			}

			// 「初回登録」を確認
			if (ok) {
				// The first-registration question is asked only when both the song master and
				// watch-folder tables are empty.
				System.Data.DataTable watchFolderTable = this._dbMaster.GetTable("T_WATCHFOLDER");
				System.Data.DataTable songMasterTable  = this._dbMaster.GetTable("T_SONG_MASTER");
				if (songMasterTable.Rows.Count < 1 && watchFolderTable.Rows.Count < 1) {
				using (ConfirmStartupFileImportForm frm = new ConfirmStartupFileImportForm(this._userSettingAccesser)) {
					if (frm.ShowDialog() == DialogResult.Yes) {
						// Mode 1 asks the update handler for the HDD scan variant of the library
						// update.
						Win32API.PostMessage(this.Handle, Win32API.WM.WM_KMM_UPDATELIBRARY, 1, 0);
						}
					}
				}
			}
		}
		
		private void UpUpdateLibraryUserMessaheHandler(int nMode) {
			// Any mode other than 0 or 1 does nothing.
			if(nMode == 0) {
				this.mainMenu_ToolMenu_UpdateLibrary_Click(this, EventArgs.Empty);
			} else if(nMode == 1) {
				this.mainMenu_ToolMenu_UpdateLibrary_Click(this, HDDScan.Empty);
			}
		}

		/// <summary>
		/// 楽曲総数とトータル再生時間の表示
		/// </summary>
		/// <param name="visible"></param>
		private void UpdateNumberOfFilesDisplay(bool visible) {
			// Hiding clears the status text instead of computing totals.
			if (visible) {
				this.UpdateNumberOfFilesDisplay();
			} else {
				this.filelist.StatusLabel.Text = string.Empty;
			}
		}
		
		private void UpdateNumberOfFilesDisplay() {
			// The song count is the number of grid rows, while size and time come from the rows of
			// the grid's data source.
			int totalFileNumber = this.filelist.DataGridView.Rows.Count;
			
			ulong totalFileSize = 0;
			ulong totalPlaytime = 0;
			this.GetFileListSongTotalSizeAndTotalTime(ref totalFileSize, ref totalPlaytime);
			
			// Seconds are split into hours, minutes and seconds. For 3725 seconds: 3725 % 60 = 5
			// s, 3725 / 60 = 62, 62 % 60 = 2 min, 62 / 60 = 1 h, so the hour form is used; 125
			// seconds gives 0 h, 2 min, 5 s and the minute form.
			int playtimeSecond = (int)(totalPlaytime % 60);
			totalPlaytime /= 60;
			int playtimeMinute = (int)(totalPlaytime % 60);
			totalPlaytime /= 60;
			int playtimeHour = (int)totalPlaytime;
			
			string totalPlaytimeString = null;
			if (playtimeHour > 0) {
				totalPlaytimeString = StringFunctions.FormatLocalizedTime(
					playtimeHour, playtimeMinute, playtimeSecond);
			} else {
				totalPlaytimeString = StringFunctions.FormatLocalizedTime(
					playtimeMinute, playtimeSecond);
			}
			
			string sizeString = MemorySizeUtility.ToDisplayString((long)totalFileSize);
			this.filelist.StatusLabel.Text = string.Format("{0} {1} / {2} / {3}",
				totalFileNumber,
				Properties.Resources.String_Songs,
				sizeString,
				totalPlaytimeString);
		}
		
		/// <summary>
		/// Target空き容量の表示
		/// </summary>
		private void UpdateTargetFreeSpace() {
			// During synchronous processing the label and the pending flag are left unchanged.
			if (this.IsSynchronousProcessing) {
				return;
			}
			this.statusStrip_Target_Label.Text = " ";

			if (this.libraryTargetTreeView.GetSelectedTargetID() > 0) {
				// Only the flag is raised here; UpdateTargetFreeSpaceOnIldeProc does the
				// calculation later, so repeated calls cost nothing.
				this._updateTargetFreeSpace = true;
			}
		}

		private void UpdateTargetFreeSpaceOnIldeProc() {
			if (!this._updateTargetFreeSpace) {
				return;
			}
			using (IDisposable locker = this._dbMaster.TryLock()) {
				// A null locker means the lock is held elsewhere; the flag stays set, so a later
				// idle call tries again.
				if (locker == null) {
					//ロックが取れなかった場合はスキップする
					return;
				}
				this.statusStrip_Target_Label.Text = " ";

				uint targetID = this._songSelectParams.TargetDevice;
				ITargetDictionary dict = this._dbMaster.ReadDevices();
				ITargetDevice dev = null;
                bool found = dict.TryGetValue(targetID,	out dev);
				string result = null;
				// An unknown target ID leaves result null, which clears the label text; a target
				// of kind None shows an empty string.
				if (found) {
					if (dev.TargetKind == TargetKind.None) {
						result = string.Empty;
					} else {
						ulong totalTargetSize = this.GetTargetTotalSize(targetID);
						// TargetSize is in megabytes, so it is multiplied by 1024 twice to bytes
						// before the used size is subtracted; the result can be negative when the
						// used size is larger.
						long freeTargetSize = dev.TargetSize * 1024L * 1024L - (long)totalTargetSize;
						string formatFreeTargetSize = MemorySizeUtility.ToDisplayString(freeTargetSize);
						result = Properties.Resources.String_MemoryStatus_FreeArea + " : " + formatFreeTargetSize;
					}
				}
				this.statusStrip_Target_Label.Text = result;
				// Clearing the flag only after the label is set means a skipped lock attempt keeps
				// the update pending.
				this._updateTargetFreeSpace = false;
			}
		}

		private void UpdateTargetFreeSpace(bool visible) {
			if (visible) {
				this.UpdateTargetFreeSpace();
			} else {
				// Refresh repaints the status strip straight away instead of waiting for the next
				// paint.
				this.statusStrip_Target_Label.Text = string.Empty;
				this.statusStrip_Target.Refresh();
			}
		}

		/// <summary>
		/// プログレスバー用ターゲット境面容量計算
		/// </summary>
		/// <param name="targetId"></param>
		/// <returns></returns>
		private ulong GetTargetTotalSize(uint targetId) {
			// The indexer is used directly, so the target is expected to be registered in
			// TargetDevices.
			ITargetDevice dev = this._dbMaster.TargetDevices[targetId];
			TargetExtendInfo info = TargetExtendInfo.GetTargetExtendInfo(dev);

			// 置き換えを考慮してトータルサイズの算出
			ulong totalSongFileSize = 0;
			int totalSongFileCount = 0;
			long totalVideoFileSize = 0;
			int totalVideoFileCount = 0;

			ulong replaceSongFileSize = 0;
			ulong replaceVideoFileSize = 0;
			long totalFileSize = 0;

			// The returned counts are not used here; only the byte totals matter.
			totalSongFileSize = GetTotalSongFileSize(targetId, ref totalSongFileCount);
			totalVideoFileSize = (long)GetTotalVideoFileSize(targetId, ref totalVideoFileCount);

			// Each replaced total is one less than the recorded size and 0 when none is recorded,
			// and it is subtracted from the summed song and video sizes.
			replaceSongFileSize = (ulong)(info.TotalSongFileSize > 0 ? (long)info.TotalSongFileSize - 1 : 0);
			replaceVideoFileSize = (ulong)(info.TotalVideoFileSize > 0 ? (long)info.TotalVideoFileSize - 1 : 0);
			totalFileSize = (long)totalSongFileSize + totalVideoFileSize
				- (long)replaceSongFileSize - (long)replaceVideoFileSize;

			// Shifting left by 20 turns the capacity in megabytes into bytes, for example 2 MB
			// becomes 2,097,152.
			long lngRet = (long)dev.TargetSize << 20;

			// 初めてUSB/CDR接続した場合、DBに容量がまだ記録されていない
			// そのままだと、総容量=空き容量+ファイルサイズの二重計算になる
			string farFullPath = this._managedPathContext.GetRealPath(dev.TargetFolder);
			// For USB the drive's free space is subtracted from the capacity so space used by
			// other files counts as used; for a CD-R the capacity is replaced by the size of the
			// files found under the target folder.
			if (dev is IUSBDevice) {

				if (!string.IsNullOrEmpty(farFullPath)) {
					DriveInfo driveInfo = Win32API.GetDriveInfo(farFullPath);
					if (driveInfo.IsReady) {
						long freeSpace = driveInfo.AvailableFreeSpace;
						// MB単位に
						freeSpace >>= 20;
						freeSpace <<= 20;
						lngRet -= freeSpace;
					}
				} else {
					// Without a resolvable folder the free space recorded in the device's extended
					// properties is used instead of querying the drive.
					long freeSpace = (long)GetAvailableFreeAreaSizeInExtendProperty(dev);
					// MB単位に
					freeSpace >>= 20;
					freeSpace <<= 20;
					lngRet -= freeSpace;
				}
			} else if (dev is ICDRDevice) {

				if (!string.IsNullOrEmpty(farFullPath)) {
					DirectoryInfo info2 = new DirectoryInfo(farFullPath);
					ulong recordingSizeInDb = 0;
					SearchDirectoryTotalFileSize(info2, ref recordingSizeInDb);
					long ret2 = (long)recordingSizeInDb;

					// MB単位に
					ret2 >>= 20;
					ret2 <<= 20;
					lngRet = ret2;
				}
			}
			// The library sizes are added after the device-specific adjustment so the total covers
			// both the device's own usage and the managed files.
			lngRet += totalFileSize;

			//MB単位に
			lngRet >>= 20;
			lngRet <<= 20;

			// A negative total is returned as 0, so the cast to ulong never wraps.
			return (ulong)Math.Max(lngRet, 0);
		}
		
		/// <summary>
		/// Only rows the grid shows are summed. A DataView source is re-selected with its own
		/// RowFilter and Sort, a DataTable source (the snapshot) with its DefaultView's RowFilter, the
		/// filter the grid shows. Values are unboxed as int before widening, and DBNull counts as 0.
		/// </summary>
		private void GetFileListSongTotalSizeAndTotalTime(ref ulong totalSize, ref ulong totalTime) {
			//　楽曲ファイルサイズの合計を求める
			//　楽曲ファイルサイズは int 型なので、ulong 型で合計する
			//　楽曲ファイルサイズと再生時間の NnDbNull をチェックし、
			//　NnDbNull であった場合は 0 として扱う
			totalSize = 0;
			totalTime = 0;
			// An empty grid leaves both totals at 0 without reading the data source.
			if(this.filelist.DataGridView.Rows.Count > 0) {
				DataView dataView = this.filelist.DataGridView.DataSource as DataView;
				DataTable dataTable = this.filelist.DataGridView.DataSource as DataTable;
				DataRow[] songList = null;
				if (dataTable != null) {
					songList = dataTable.Select(dataTable.DefaultView.RowFilter);
				} else if (dataView != null) {
					songList = dataView.Table.Select(dataView.RowFilter, dataView.Sort);
				}
				
				if(songList != null) {
					object dbValue = 0;
					foreach(DataRow song in songList) {
						dbValue = song["FILE_SIZE"];
						if (!(dbValue is DBNull)) {
							totalSize += (ulong)((int)dbValue);
						}
						dbValue = song["DURATION"];
						if (!(dbValue is DBNull)) {
							totalTime += (ulong)((int)dbValue);
						}
					}
				}
			}
			
		}

		/// <summary>
		/// プログレスバー用ターゲット合算用クエリー取得
		/// </summary>
		/// <remarks>20091224</remarks>
		/// <param name="targetId"></param>
		/// <param name="totalSongFileCount"></param>
		/// <returns></returns>
		private ulong GetTotalSongFileSize(uint targetId, ref int totalSongFileCount) {
			// 動画の条件以外は、すべて楽曲として扱う
			ulong totalValue = 0;
			// An empty genre filter selects every song on the target, and the row count is
			// returned through totalSongFileCount.
			using (DataView dataView = this._dbMaster.CreateCustomFilteredView(targetId, "", null, null)) {
				totalSongFileCount = dataView.Count;
				foreach (DataRowView drv in dataView) {
					// FILE_SIZE is unboxed as int with no DBNull check, so each row on the target
					// needs a value there.
					totalValue += (ulong)((int)drv["FILE_SIZE"]);
				}
			}
            return totalValue;
		}

		/// <summary>
		/// 置き換え済みの動画容量の取得
		/// </summary>
		/// <remarks>20091224</remarks>
		/// <param name="targetId"></param>
		/// <param name="totalSongFileCount"></param>
		/// <returns></returns>
		private ulong GetTotalVideoFileSize(uint targetId, ref int totalSongFileCount) {

			// 動画を束縛するようにtarget_songをジャンル内に"\t"を追加して引っ掛けて引数も"\t"変更しました
			ulong totalValue = 0;
			// A single-tab filter selects the target's video rows, matching the tab marker the
			// view builder places in their genre.
			using (DataView dataView = this._dbMaster.CreateCustomFilteredView(targetId, "\t", null, null)) {
				totalSongFileCount = dataView.Count;
				foreach (DataRowView drv in dataView) {
					
					totalValue += (ulong)((int)drv["FILE_SIZE"]);
				}
			}
			return totalValue;
		}

		/// <summary>
		/// target別 config 設定の書込み
		/// </summary>
		/// <param name="basePath"></param>
		/// <param name="deviceSetup"></param>
		/// <returns></returns>
		public bool WriteTargetDeviceConfigSetting(string basePath, ITargetDevice deviceSetup) {

			string strFolderPath = basePath + "\\" + TargetDeviceSettingDefines.ManagementFolderName;
			string strDiskDbPath = strFolderPath + "\\" + TargetDeviceSettingDefines.MusicLibDataBaseFileName;
			string strConfigPath = strFolderPath + "\\" + TargetDeviceSettingDefines.ConfigSettingFileName;
			string strIconPath	 = strFolderPath + "\\" + TargetDeviceSettingDefines.IconFileName;
			string strMusicFolderPath = basePath + "\\" + TargetDeviceSettingDefines.MusicFolderName;

			// Any existing settings files are removed first; if that fails nothing is written and
			// false is returned.
			if (!this.DeleteTargetDeviceConfigSetting(basePath)) {
				return false;
			}

			try {
				if (!System.IO.Directory.Exists(strFolderPath)) {
					System.IO.Directory.CreateDirectory(strFolderPath);
				}

				// Iconを更新・作成しておいておく・・・・・・
				deviceSetup.Icon.CreateBitmap().Save(Win32API.GetFullPathName(strIconPath), ImageFormat.Png);
				IFormatter formatter = new ConfigSettingsFormatter();
				using ( Stream strm = System.IO.File.Create(strConfigPath) ) {
					formatter.Serialize(strm, deviceSetup);
				}

				// ミュージックフォルダに場合はソングファイルフォルダ作成
				if (!Directory.Exists(strMusicFolderPath)) {
					Directory.CreateDirectory(strMusicFolderPath);
				}

			} catch (System.Exception ex) {
				// Any failure is shown to the user and reported as false; files written before the
				// failure stay on disk.
				MessageBox.Show(ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Target別のconfig設定を削除
		/// </summary>
		/// <param name="basePath"></param>
		/// <returns></returns>
		private bool DeleteTargetDeviceConfigSetting(string basePath) {
			bool ret = true;

			string strFolderPath	= basePath + "\\" + TargetDeviceSettingDefines.ManagementFolderName;
			string strDiskDbPath	= strFolderPath + "\\" + TargetDeviceSettingDefines.SQLiteDataBaseFileName;
			string strConfigPath	= strFolderPath + "\\" + TargetDeviceSettingDefines.ConfigSettingFileName;
			string strIconPath		= strFolderPath + "\\" + TargetDeviceSettingDefines.IconFileName;
			string strDapDbPath		= strFolderPath + "\\" + TargetDeviceSettingDefines.DAPDataBaseFileName;
			string strLibraryPath	= strFolderPath + "\\" + TargetDeviceSettingDefines.MusicLibDataBaseFileName;
			string strMusicFolderPath = basePath + "\\" + TargetDeviceSettingDefines.MusicFolderName;

			// A target with no management folder has nothing to delete and counts as success.
			if (!System.IO.Directory.Exists(strFolderPath)) {
				return true;
			}

			if (System.IO.Directory.Exists(strFolderPath)) {
				try {
					if (System.IO.File.Exists(strIconPath)) {
						System.IO.File.Delete(strIconPath);
					}
					if (System.IO.File.Exists(strConfigPath)) {
						System.IO.File.Delete(strConfigPath);
					}
					if (System.IO.File.Exists(strDiskDbPath)) {
						System.IO.File.Delete(strDiskDbPath);
					}
					if (System.IO.File.Exists(strLibraryPath)) {
						System.IO.File.Delete(strLibraryPath);
					}

					if (System.IO.File.Exists(strDapDbPath)) {
						System.IO.File.Delete(strDapDbPath);
					}

					// アルバムアート削除
					string[] files = System.IO.Directory.GetFiles(strFolderPath, "*" + TargetDeviceSettingDefines.KadFileExtension);
					foreach (string file in files) {
						System.IO.File.Delete(file);
					}

					// クロスフェード削除
					files = System.IO.Directory.GetFiles(strFolderPath, "CROSSFADE_*.wma");
					foreach(string file in files) {
						if (System.IO.File.Exists(file)) {
							System.IO.File.Delete(file);
						}
						if (System.IO.File.Exists(System.IO.Path.ChangeExtension(file, "xtl"))) {
							System.IO.File.Delete(System.IO.Path.ChangeExtension(file, "xtl"));
						}
					}

					// The management folder is removed only when empty, since a non-recursive
					// delete of a folder with content would throw.
					if (System.IO.Directory.Exists(strFolderPath)
					 && System.IO.Directory.GetFiles(strFolderPath).Length < 1
					 && System.IO.Directory.GetDirectories(strFolderPath).Length < 1) {
						System.IO.Directory.Delete(strFolderPath);
					}

					//ミュージックフォルダの場合はもう一度チェック
					if (System.IO.Directory.Exists(strMusicFolderPath) ) {
						DirectoryInfo checkMusicFolderInfo = new DirectoryInfo(strMusicFolderPath);
						if (checkMusicFolderInfo != null) {
							FileInfo[] checkSongFiles = checkMusicFolderInfo.GetFiles();
							DirectoryInfo[] checkSubDir = checkMusicFolderInfo.GetDirectories();
							//ファイルがあるかどうか、ディレクトリがあるかどうかチェックする
							if (checkSongFiles.Length.Equals(0)) {
								if (checkSubDir.Length.Equals(0)) {
									System.IO.Directory.Delete(strMusicFolderPath);
								}
							}
						}
					}
				} catch (System.Exception ex) {
					// Any IO error is shown and false returned; files deleted before the error
					// stay deleted.
					MessageBox.Show(ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					ret = false;
				}
			}
			return ret;
		}

		/// <summary>
		/// target別 icon 設定の読込み
		/// </summary>
		/// <param name="driveLetter"></param>
		private Image LoadTargetDeviceIcon(string driveLetter) {

			// driveLetter is used as the root path, so the icon is read from the management folder
			// on that drive.
			string strIconPath = driveLetter + "\\" + TargetDeviceSettingDefines.ManagementFolderName + "\\" + TargetDeviceSettingDefines.IconFileName;
			Image image = null;

			if (System.IO.File.Exists(strIconPath)) {
				try {
					// The image keeps the file open until it is disposed, so the caller owns
					// disposing it before the icon file can be deleted or rewritten; a missing
					// file returns null.
					image = Image.FromFile(strIconPath);
				} catch (System.Exception ex) {
					MessageBox.Show(ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			return image;
		}

		private void toolTipMainFrame_Popup(object sender, PopupEventArgs e) {
			if (e.AssociatedControl != null) {
				// The time bar decides through IsToolTipValid whether its tooltip shows, even when
				// the bar is enabled; any other disabled control gets no tooltip.
				if (this.playerView.TimeBar.Equals(e.AssociatedControl)) {
					// スライダーはToolTipがIsToolTipValidで動的に制御する
					if (!this.playerView.TimeBar.IsToolTipValid) {
						e.Cancel = true;
					}
				} else if (!e.AssociatedControl.Enabled) {
					e.Cancel = true;
				}
			}
		}
		
		private void MainFrameForm_Activated(object sender, EventArgs e) {
			using (DebugUtility.AutoTrace())
			{
				// Activation queues a free-space refresh and restarts watching the target folder,
				// since files may have changed while the form was inactive.
				this.UpdateTargetFreeSpace();
				this.UpdateTargetFileSystemWatcher();
			}
		}
		
		private void MainFrameForm_Deactivate(object sender, EventArgs e) {
			// Watching stops while the form is inactive and is restarted on the next activation.
			this.StopTargetFileSystemWatcher();
		}
		
		#region Override Methods
		/// <summary>
		/// カーソルが砂時計で固定された時、解析処理を止める。
		/// </summary>
		public override Cursor Cursor {
			get {
				return base.Cursor;
			}
			// Setting the wait cursor suspends background analysis, and setting any other cursor
			// resumes it through BackgroundAnalyzeResume; with no analysis module only the cursor
			// changes.
			set {
				if (this._backgroundAnalyzeModule != null) {
					// The comparison is by reference to the shared Cursors.WaitCursor instance, so
					// only that object triggers the suspend.
					if (value == Cursors.WaitCursor) {
						this._backgroundAnalyzeModule.Suspend();
					} else {
						this.BackgroundAnalyzeResume();
					}
				}
				base.Cursor = value;
			}
		}

		#endregion
		
	}
}
