/*
 * Part of the main form that keeps the file list and the player panel in step with the song that
 * is playing, and writes track-lookup results back into the music database. The shared
 * PlayerPanelInfo holds the current target ID, playlist name, song ID and list-song ID. The
 * methods here compare it with the grid's rows and DataView, and clear it when the playing song or
 * its playlist disappears. Sort state moves between the grid and the user settings and is held
 * back while _lockfileListViewSort is set. Fingerprint results arrive through updateLookupData,
 * which suspends the background analyzer, runs ApplyLookupData as a background task and resumes
 * the analyzer once the views are refreshed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Xml;
using AMG.Lasso;
using Zalnodor.Utility;
using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.DataManager;
using Zalnodor.Music.Player;
using Zalnodor.Lasso;
using Zalnodor.Properties;

#endregion

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter    
    {

        #region プレイバック

        /// <summary>
        /// Returns true and sets playbackRowIndex only when the player has a queued song and that
        /// song is a row of the grid as it is shown now. Otherwise it returns false with
        /// playbackRowIndex left at -1.
        /// </summary>
        private bool IsPlaybackSongInDisplayFileListView(ref int playbackRowIndex)
        {
            bool retVal = false;
            playbackRowIndex = -1;

            // With no song in the player panel, nothing can match, so the method falls through to
            // false.
            if (PlayerPanelInfo.IsReady)
            {
                //  ファイルリストウィンドウとプレイヤーパネルの中の再生状態のキューが一致しているか確認する
                switch ((DISPLAY_MODE)filelist.DataGridView.DisplayMode)
                {
                    // In library and target views the grid is filtered by a playlist, so a song
                    // with the same ID can only count as the playing one when both name the same
                    // playlist. Other display modes skip this check and go straight to the row
                    // search.
                    case DISPLAY_MODE.LIBRARY_ALLSONGS:
                    case DISPLAY_MODE.LIBRARY_PLAYLIST:
                    case DISPLAY_MODE.LIBRARY_ALLVIDEOS:
                        {
                            // 再生キューが Library のフィルターと一致するか確認
                            if (!this.IsSamePlaylistName(PlayerPanelInfo.PlaylistName, this._songSelectParams.PlaylistName))
                            {
                                return false;
                            }
                        }
                        break;
                    case DISPLAY_MODE.TARGET_ALLSONGS:
                    case DISPLAY_MODE.TARGET_PLAYLIST:
                    case DISPLAY_MODE.TARGET_ALLVIDEOS:
                        {
                            if (!this.IsSamePlaylistName(PlayerPanelInfo.PlaylistName, this._songSelectParams.PlaylistName))
                            {
                                return false;
                            }
                        }
                        break;
                }

                // 再生中の行番号を探させる
                int i_playing = filelist.DataGridView.GetRowIndexBySongId(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, true);

                // -1 from the row search means the playing song is not in the visible rows, for
                // example because it was filtered out.
                if (i_playing != -1)
                {
                    playbackRowIndex = i_playing;
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// After rows of a playlist are reordered, finds the playing entry in the new order, takes
        /// its LISTSONG_ID from the grid and redraws its status icon. A null list means there is
        /// nothing to reorder, so it returns at once.
        /// </summary>
        private void UpdatePlaybackStatusIconInfoForPlaylistOrderChange(List<PlaylistRowOrderChaged> playlistOrderList, int playbackListId)
        {
            if (playlistOrderList == null)
            {
                return;
            }

            // rowIndex counts only the unselected items, so it gives the grid position of an item
            // among those. Example: with items [selected, unselected, playing-unselected], the
            // playing item maps to grid row 1, not 2.
            int rowIndex = 0;
            foreach (PlaylistRowOrderChaged item in playlistOrderList)
            {
                if (!item.Selected)
                {
                    // All three must hold: the same song, the list entry that was playing before
                    // the reorder (playbackListId), and the item flagged as the playback song. A
                    // song that appears twice in a playlist therefore matches only one entry.
                    if (PlayerPanelInfo.SongID == item.SongId && playbackListId == item.ListSongId && item.PlaybackSong)
                    {
                        // The list-song ID is read back from the grid because the reorder can give
                        // the playing entry a different LISTSONG_ID. Later lookups such as
                        // GetRowIndexBySongId depend on this value.
                        PlayerPanelInfo.ListSongId = (int)filelist.DataGridView.Rows[rowIndex].Cells["LISTSONG_ID"].Value;
                        // Turns the player state into the icon state. Zero-start playing and
                        // paused states share the icons of normal play and pause, and stopped or
                        // any other state clears the icon.
                        IxdavoDataGridView.PlayStatus playStatus = IxdavoDataGridView.PlayStatus.Min;
                        switch (_musicPlayer.PlayState)
                        {
                            case PlayState.Playing:
                            case PlayState.ZapPlaying:
                                playStatus = IxdavoDataGridView.PlayStatus.Play;
                                break;
                            case PlayState.Paused:
                            case PlayState.ZapPaused:
                                playStatus = IxdavoDataGridView.PlayStatus.Pause;
                                break;
                            case PlayState.Stopped:
                            default:
                                playStatus = IxdavoDataGridView.PlayStatus.Min;
                                break;
                        }
                        // Only the first matching item is updated. The return stops the loop, so
                        // later rows are not checked.
                        filelist.DataGridView.SetPlayBackStatus(PlayerPanelInfo.TargetID, PlayerPanelInfo.SongID, PlayerPanelInfo.ListSongId, rowIndex, playStatus);
                        return;
                    }
                    // Selected items are skipped without advancing rowIndex, which keeps the count
                    // in line with the grid rows that the reorder leaves in this order.
                    ++rowIndex;
                }
            }
        }

        /// <summary>
        /// Sorting moves rows, so the playing row's icon has to be placed again before the new sort
        /// column and order are stored in the settings.
        /// </summary>
        private void FileListDataGridView_OnColumnSorted_EventHandler(object sender, EventArgs e)
        {
            // 再生のアイコンのつけ方を更新の再実行
            this.SetPlayBackStatusIcon();
            // ソートした列情報を保存する
            SetSortedColumnSetting();
        }

        // ソートした列の表示を設定する
        // ファイルリストの行間更新時に呼び出しを想定（リストソート中はソートの表示をしない）
        private void SetSortedColumnToFileList()
        {
            // While the lock is set, for example during a reorder that depends on list order, the
            // saved sort is not shown on the grid.
            if (!_lockfileListViewSort)
            {
                string colName = _userSettingAccesser.SortedColumnName;
                int sortOrder = _userSettingAccesser.SortedOrder;
                filelist.DataGridView.SetSortedColumn(colName, sortOrder);
            }
        }

        //  ソートした列の情報をUserSettingに設定する
        private void SetSortedColumnSetting()
        {
            string listColumnName = null;
            int sortOrder = 0;
            // The grid reports whether it is sorted at all. If it is not, the earlier stored
            // column and order are kept and not overwritten with null or 0.
            bool sorted = filelist.DataGridView.GetSortedColumn(ref listColumnName, ref sortOrder);
            if (sorted)
            {
                _userSettingAccesser.SortedColumnName = listColumnName;
                _userSettingAccesser.SortedOrder = sortOrder;
            }
        }

        //  ソートした列情報を解除する
        private void ClearSortedColumnStting()
        {
            // An empty column name with order 0 is the cleared state that
            // SetSortedColumnToFileList later passes back to the grid.
            _userSettingAccesser.SortedColumnName = "";
            _userSettingAccesser.SortedOrder = 0;
        }


        // ファイルリストをソート(列クリック)から保護する
        void LockFileListViewSort()
        {
            this._lockfileListViewSort = true;
        }

        // ファイルリストをソート(列クリック)から保護を解除する
        void UnlockFileListViewSort()
        {
            this._lockfileListViewSort = false;
        }
        // 必要な条件が成立していたら、ファイルリストをソート(列クリック)から保護する
        void LockFileListViewSortByConditions()
        {
            // Locks only when the grid has no sorted column. When a column sort is active the lock
            // is not set here, and an earlier lock is not released either.
            if (filelist.DataGridView.SortedColumn == null)
            {
                this.LockFileListViewSort();
            }
        }
        #endregion
        #region ゼロ秒スタート


        /// <summary>
        /// Stores or removes a song's user zero-start time in the song attribute table, attribute
        /// 1001 sub-ID 1, and marks in PlayerPanelInfo whether a user value now exists. Returns
        /// false after showing the error text in a message box if the database call throws.
        /// </summary>
        private bool SetUserZapTimeToDataBase(string songId, int newZapTime)
        {
            bool retVal = false;

            try
            {

                int userZap100msec;
                int userZapPlayback100msec;
                int mscomZap100msec;
                this.GetZapTime(songId, out userZap100msec, out userZapPlayback100msec, out mscomZap100msec, MusicSommelierDataType.MusicSommelier);

                // Zero or more is stored, and the time goes in the third argument of
                // MakeSongAttIntValue. Any negative value, such as -1, removes the user row and
                // clears IsUserZapSetting.
                if (0 <= newZapTime)
                {
                    int[] value = SongAttTableColumnName.MakeSongAttIntValue(0, 0, newZapTime, 0);
                    this._dbMaster.SetSongAtt(songId, 1001, 1, value, null);
                    this.PlayerPanelInfo.IsUserZapSetting = true;
                }
                else
                {
                    // ユーザーデータ削除
                    this._dbMaster.SetSongAtt(songId, 1001, 1, null, null);
                    this.PlayerPanelInfo.IsUserZapSetting = false;
                }
                retVal = true;
            }
            catch (Exception e)
            {
                // The error is shown to the user here and is not rethrown, so callers only see the
                // false result.
                MessageBox.Show(e.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                retVal = false;
            }
            return retVal;

        }

        /// <summary>
        /// Stores or removes a song's user zap playback time under attribute 1001 sub-ID 2, next to
        /// the zero-start time written by SetUserZapTimeToDataBase. Errors are handled the same
        /// way: a message box and a false result.
        /// </summary>
        private bool SetUserZapPlaybackTimeToDataBase(string songId, int newZapPlaybackTime)
        {
            bool retVal = false;

            try
            {

                // Only values from 5 to 60 other than 30 are kept. For example, 45 is stored,
                // while 30, 4 or 61 delete the user row, so 30 and values out of range end in the
                // same state.
                if (5 <= newZapPlaybackTime && newZapPlaybackTime <= 60 && newZapPlaybackTime != 30)
                {
                    // 設定値 5,..,`20`,`40`,..,`55`,`60`
                    int[] value = SongAttTableColumnName.MakeSongAttIntValue(0, 0, 0, newZapPlaybackTime);
                    // The value goes in the fourth argument of MakeSongAttIntValue, where the
                    // zero-start method uses the third.
                    this._dbMaster.SetSongAtt(songId, 1001, 2, value, null);
                }
                else
                {
                    // ユーザーデータ削除
                    this._dbMaster.SetSongAtt(songId, 1001, 2, null, null);
                }
                retVal = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                retVal = false;
            }
            return retVal;

        }

        #endregion
        #region 再生ファイル未検出時対応

        /// <summary>
        /// ファイルが存在しないアイコンを設定する
        /// </summary>
        /// <param name="rowIndex">ファイルが存在しないファイルの行番号</param>
        /// <param name="fileNotFound">ファイルが存在ない場合 true</param>
        private void SetFileNotFoundIcon(int rowIndex, bool fileNotFound)
        {

            // リストがセットされていない場合は処理しない
            if (rowIndex >= filelist.DataGridView.Rows.Count)
            {
                return;
            }

            // 行セル
            DataGridViewCellCollection cells = filelist.DataGridView.Rows[rowIndex].Cells;

            // NotFound is the default and applies whenever fileNotFound is true. Only a file that
            // exists is checked against the player's supported formats.
            IxdavoDataGridView.PlayStatus playStatus = IxdavoDataGridView.PlayStatus.NotFound;

            if (!fileNotFound)
            {
                // The format check uses the row's file extension and encoding type. Min clears the
                // icon, and CantPlay marks a file that exists but that the player cannot handle.
                if (_musicPlayer.IsPlayerAvailable((string)cells["FILE_EXT"].Value, (string)cells["ENC_TYPE"].Value))
                {
                    playStatus = IxdavoDataGridView.PlayStatus.Min;
                }
                else
                {
                    playStatus = IxdavoDataGridView.PlayStatus.CantPlay;
                }
            }

            // データビューのオブジェクトを取得する
            DataView userDataView = filelist.DataGridView.DataSource as DataView;
            // The grid may be bound to either a DataView or a DataTable. For a table its
            // DefaultView is used, and any other data source leaves the method without a change.
            if (userDataView == null)
            {
                DataTable userDataTable = filelist.DataGridView.DataSource as DataTable;
                if (userDataTable == null)
                {
                    return;
                }
                userDataView = userDataTable.DefaultView;
            }

            // The same rowIndex is used for the grid row and for the view row, so the grid's order
            // has to match the view's order.
            DataRowView dataRowView = userDataView[rowIndex];

            string songId = (string)dataRowView["SONG_ID"];

            // The master song table is written only when the database lock can be taken. If
            // TryLock returns null, only the displayed row changes.
            using (IDisposable locker = this._dbMaster.TryLock())
            {
                if (locker != null)
                {
                    DataTable songMasterTable = _MasterDatabaseAccessor2.GetTable(this._dbMaster, SongItemsColumnNames.T_SONG_MASTER);

                    DataRow dataRow = songMasterTable.Rows.Find(songId);

                    // BeginEdit, EndEdit and AcceptChanges store the status as an accepted value,
                    // so it does not show as a pending change in the master table.
                    dataRow.BeginEdit();

                    // 再生ステータスの値を設定
                    dataRow["PLAY_STATUS"] = (int)playStatus;

                    dataRow.EndEdit();
                    dataRow.AcceptChanges();
                }
            }

            // The displayed row is updated as well, because the grid reads PLAY_STATUS from its
            // own data source and not from the master table.
            dataRowView.BeginEdit();

            dataRowView["PLAY_STATUS"] = (int)playStatus;

            dataRowView.EndEdit();
            userDataView.Table.AcceptChanges();

            // Invalidating the image cell makes the grid repaint the new status icon at once.
            filelist.DataGridView.InvalidateCell(filelist.DataGridView.Rows[rowIndex].Cells["PLAY_STATUS_IMAGE"]);
        }

        #endregion

        #region ファイルリスト内再生アニメーション

        /// <summary>
        /// Clears the player only when the deleted playlist is the one the queued song came from,
        /// with both the target and the name matching. Deleting any other playlist leaves playback
        /// as it is.
        /// </summary>
        private void StopPlaybackAfterPlaylistDeleted(uint targetId, string playlistName)
        {
            if (this.PlayerPanelInfo.IsReady && targetId == this.PlayerPanelInfo.TargetID && playlistName == this.PlayerPanelInfo.PlaylistName)
            {
                this.ClearPlayerPanelInfo();

                this.UpdatePlaybackButtonEnabled();
            }
        }

        /// <summary>
        /// Any playback queued from the deleted target is cleared, whatever its playlist, and the
        /// buttons are refreshed to match.
        /// </summary>
        private void StopPlaybackAfterTargetDeleted(uint targetId)
        {
            if (this.PlayerPanelInfo.IsReady && targetId == this.PlayerPanelInfo.TargetID)
            {
                this.ClearPlayerPanelInfo();

                this.UpdatePlaybackButtonEnabled();
            }
        }

        /// <summary>
        /// When the current playback's dynamic playlist is recomputed, clears the player only if
        /// the playing song's ID is no longer in the grid's DataTable. A grid bound to something
        /// other than a DataTable skips the check.
        /// </summary>
        private void StopPlaybackAfterDynamincPlaylistChanged(uint targetId, string playlistName)
        {
            if (this.PlayerPanelInfo.IsReady && targetId == this.PlayerPanelInfo.TargetID && playlistName == this.PlayerPanelInfo.PlaylistName)
            {
                DataTable dt = this.filelist.DataGridView.DataSource as DataTable;
                if (dt != null)
                {
                    // The song ID goes into a Select filter expression inside single quotes.
                    DataRow[] rows = dt.Select(string.Format("SONG_ID = '{0}'", PlayerPanelInfo.SongID));
                    if (rows == null || rows.Length == 0)
                    {
                        this.ClearPlayerPanelInfo();

                        this.UpdatePlaybackButtonEnabled();
                    }
                }
            }
        }

        /// <summary>
        /// 再生中プレイリスト名変更
        /// </summary>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="newPlaylistName">新プレイリスト名</param>
        /// <param name="oldPlaylistName">旧プレイリスト名</param>
        public void PlaybackPlaylistNameChanged(uint targetId, string newPlaylistName, string oldPlaylistName)
        {
            // Renaming the playing playlist updates the stored name, so later IsSamePlaylistName
            // checks still match the renamed playlist and playback is not stopped.
            if (this.PlayerPanelInfo.IsReady && targetId == this.PlayerPanelInfo.TargetID && oldPlaylistName == this.PlayerPanelInfo.PlaylistName)
            {
                this.PlayerPanelInfo.PlaylistName = newPlaylistName;
            }
        }


        #endregion

        #region オーディオプレイヤー

        /// <summary>
        /// オーディオプレイヤーの終了処理を実行する
        /// </summary>
        private void FinalizeMusicPlayer()
        {
            // Saves only the panel's current volume to the user settings.
            _userSettingAccesser.Volume = playerPanel.Volume.NowVolumeValue;
        }

        #endregion

        #region 同期中のプレイバック処理


        /// <summary>
        /// Before synchronization, records in _resumePlayback that playback was running, in normal
        /// or zero-start mode, and then calls PlaybackProcedure. Paused or stopped playback leaves
        /// the flag unset.
        /// </summary>
        private void PlaybackSuspendBeforeSynchronization()
        {
            if (PlayState.Playing == _musicPlayer.PlayState ||
                PlayState.ZapPlaying == _musicPlayer.PlayState)
            {
                _resumePlayback = true;
                PlaybackProcedure();
            }
        }

        /// <summary>
        /// Calls PlaybackProcedure again only if the suspend step set the flag. The flag is reset
        /// first so that a second resume call does nothing.
        /// </summary>
        private void PlaybackResumeAfterSynchronization()
        {
            if (_resumePlayback)
            {
                _resumePlayback = false;
                PlaybackProcedure();
            }
        }


        #endregion

        #region プレイヤー操作
        /// <summary>
        /// 指定行の曲を再生する
        /// </summary>
        /// <param name="rowIndex">再生曲の行インデックス</param>
        private void PlaybackStartByIndex(int rowIndex)
        {
            // Negative indexes, such as -1 from a failed row search, are ignored.
            if (-1 < rowIndex)
            {
                // UpdatePlayerPanelInfo loads the row's song into PlayerPanelInfo with no search
                // direction. Its result decides whether playback starts, is left as it is, or is
                // cleared.
                PlaybackSongReady result = this.UpdatePlayerPanelInfo(rowIndex, PlaybackSearchDirection.None);
                if (result == PlaybackSongReady.Ok)
                {
                    // The player is reset before the new file info is set. PlaybackProcedure runs
                    // only if the file info could be prepared.
                    ResetPlayback();
                    if (SetMusicFileInfoForPlayback())
                    {
                        PlaybackProcedure();
                        this.UpdatePlaybackButtonEnabled();
                    }
                }
                else if (result == PlaybackSongReady.FileNotFount || result == PlaybackSongReady.CantPlay)
                {
                    // 再生対象が取れない場合は再生をやめる
                }
                else if (result == PlaybackSongReady.NoSong)
                {
                    // With no song at that row, the player and PlayerPanelInfo are both cleared so
                    // that no stale queue stays behind.
                    ResetPlayback();
                    ClearPlayerPanelInfo();
                    this.UpdatePlaybackButtonEnabled();
                }

                // The show-playing-song button is refreshed for every valid index, whatever the
                // result.
                UpdateShowPlaySongButtonEnabled();
            }
        }

        #endregion

        #region プレイヤーパネル表示

        /// <summary>
        /// After the filtered view changes, icons are placed first, then playback stops if its song
        /// has left the view, and the buttons are then enabled to match the final state.
        /// </summary>
        private void UpdatePlayerPanelDisplayForChangeFilteredView()
        {
            SetPlayBackStatusIcon();

            StopPlaybackAfterRefreshView();

            this.UpdatePlaybackButtonEnabled();
            this.UpdateShowPlaySongButtonEnabled();
        }
        /// <summary>
        /// Fills the player view for a new song. The time bar's end comes from the duration string
        /// and the position starts at 0.
        /// </summary>
        private void UpdatePlayerPanelDisplay(string songName, string artistName, string albumName, string duration, Image albumArt)
        {
            playerView.AlbumArt.AlbumArt = albumArt;
            playerView.ArtistName.SetAlbumArtistName(
                albumName, artistName, ArtistAlbumDisplayTextType.ArtistName);
            playerView.TrackName.DisplayText = songName;

            // Convert.ToInt32 throws FormatException for non-numeric text and returns 0 for null,
            // so the duration has to be a whole-number string.
            playerView.TimeBar.TimeEnd = Convert.ToInt32(duration);
            playerView.TimeBar.TimeNow = 0;

        }

        // 表示変更などによって、再生中のキューが取れなくなったら
        // 再生を停止させる
        private void StopPlaybackAfterRefreshView()
        {
            // Stops playback when the queued song can no longer be found in its source, which is
            // the target plus playlist stored in PlayerPanelInfo. Nothing happens when no song is
            // queued.
            if (this.PlayerPanelInfo.IsReady)
            {
                // フラグ
                bool stop = false;
                PlaylistTypes playlistType = PlaylistTypes.None;
                PlaylistSubTypes playlistSubType = PlaylistSubTypes.None;
                string playlistName = string.Empty;

                // プレイリスト名の取得
                playlistName = this.PlayerPanelInfo.PlaylistName;
                // A playlist is checked only when its name is neither empty nor a single tab
                // character.
                if (playlistName != "" && playlistName != "\t")
                {
                    playlistName = this.PlayerPanelInfo.PlaylistName;
                    // For a nonzero target, a playlist whose type lookup returns None is treated
                    // as gone, so the player is cleared straight away and the view search is
                    // skipped.
                    if (this.PlayerPanelInfo.TargetID != 0)
                    {
                        PlaylistTypeInfo retVal = GetTargetPlaylistType(this.PlayerPanelInfo.TargetID, playlistName);
                        if (retVal.PlaylistTypes == PlaylistTypes.None)
                        {
                            this.ClearPlayerPanelInfo();
                            this.UpdatePlaybackButtonEnabled();
                            return;
                        }
                    }
                }

                // The view is built from the playback target and playlist, not from the grid, so a
                // song hidden only by the grid's own filter does not stop playback.
                using (DataView filteredView = this._dbMaster.CreateCustomFilteredView(this.PlayerPanelInfo.TargetID, playlistName, null, null))
                {
                    // ライブスタティックとスタティックプレイリストの場合のみ、PlayerPanelInfo.ListSongId を参照する
                    if (playlistType == PlaylistTypes.Static)
                    {
                        filteredView.Sort = string.Format("{0},{1}", SongItemsColumnNames.SONG_ID, SongItemsColumnNames.LISTSONG_ID);
                        int sortResult = filteredView.Find(new object[] { this.PlayerPanelInfo.SongID, this.PlayerPanelInfo.ListSongId });
                        // 見つからなかった場合は停止
                        if (sortResult < 0)
                        {
                            stop = true;
                        }
                    }
                    else if (playlistType == PlaylistTypes.Dynamic)
                    {
                        if (playlistSubType == PlaylistSubTypes.WithLiveUpdate)
                        {
                            filteredView.Sort = string.Format("{0}", SongItemsColumnNames.SONG_ID);
                            int sortResult = filteredView.Find(this.PlayerPanelInfo.SongID);
                            if (sortResult < 0)
                            {
                                stop = true;
                            }
                        }
                        else
                        {
                            filteredView.Sort = string.Format("{0},{1}", SongItemsColumnNames.SONG_ID, SongItemsColumnNames.LISTSONG_ID);
                            int sortResult = filteredView.Find(new object[] { this.PlayerPanelInfo.SongID, this.PlayerPanelInfo.ListSongId });
                            // 見つからなかった場合は停止
                            if (sortResult < 0)
                            {
                                stop = true;
                            }
                        }
                    }
                    else
                    {
                        // Sorting by SONG_ID lets Find search for the key. A negative result means
                        // the song ID is not in the view.
                        filteredView.Sort = string.Format("{0}", SongItemsColumnNames.SONG_ID);
                        int sortResult = filteredView.Find(this.PlayerPanelInfo.SongID);
                        if (sortResult < 0)
                        {
                            stop = true;
                        }
                    }

                    // Only a song that is no longer present clears PlayerPanelInfo. The filtered
                    // view is disposed either way when the using block ends.
                    if (stop)
                    {


                        this.ClearPlayerPanelInfo();

                        this.UpdatePlaybackButtonEnabled();
                    }
                }
            }


        }
        #endregion

        #region イベントハンドラ

        /// <summary>
        /// Double-clicking starts the first grid row, and only when the grid has at least one row.
        /// </summary>
        private void Playback_DoubleClick_EventHandler(object sender, EventArgs e)
        {
            if (0 < filelist.DataGridView.Rows.Count)
            {
                PlaybackStartByIndex(0);
            }
        }

        /// <summary>
        /// Saves the album art now shown in the player view as the playing song's picture, or
        /// clears it when the view has none. Row selection is locked around the update and released
        /// afterwards.
        /// </summary>
        private void PlayerPanel_AlbumArt__AlbumArtChange_EventHandler(object sender, EventArgs e)
        {
            LockRowSelection();

            uint targetId = this.PlayerPanelInfo.TargetID;
            string songId = this.PlayerPanelInfo.SongID;
            SongInfo updateValues = new SongInfo();
            // A null image sets PICT_ID to null, and that null is still written, so removing the
            // art clears the song's picture.
            if (this.playerView.AlbumArt.AlbumArt != null)
            {
                updateValues.PICT_ID = PictureContents.FromImage(this.playerView.AlbumArt.AlbumArt);
            }
            else
            {
                updateValues.PICT_ID = null;
            }

            IList<string> songIds = new List<string>();
            songIds.Add(songId);

            // The mask limits the update to PICT_ID, so the other default fields of the new
            // SongInfo do not overwrite the song's data.
            _dbMaster.UpdateSongs(targetId, songIds, UpdateSongsMask.PICT_ID, updateValues);
            UnlockRowSelection();
        }

        /// <summary>
        /// Without a queued song there is nothing to attach art to, so the drag is refused.
        /// Otherwise the album art control decides the drop effect.
        /// </summary>
        private void PlayerPanel_AlbumArt_DragEnter_EventHandler(object sender, DragEventArgs e)
        {
            // 編集中ID無しの場合は何もしない
            if (!this.PlayerPanelInfo.IsReady)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            e.Effect = this.playerView.AlbumArt.AlbumArtDragEnter(e);
        }

        /// <summary>
        /// The drop is passed to the album art control with the message to use for unsupported
        /// files. The control may then raise the art-change event handled above.
        /// </summary>
        private void PlayerPanel_AlbumArt_DragDrop_EventHandler(object sender, DragEventArgs e)
        {
            if (this.PlayerPanelInfo.IsReady)
            {
                this.playerView.AlbumArt.AlbumArtDragDrop(e, Resources.String_MsgBox_NotSupportedFile);
            }
        }

        #endregion

        /// <summary>
        /// Connects the background fingerprint analyzer to this form: its completion and
        /// suspend/resume events, the database tables it reads, findSong for song lookup and
        /// updateLookupData for writing results. After that the analysis button is shown.
        /// </summary>
        internal void lassoInit()
        {
            this.backgroundFP.NotifyCompletedEvent += new BackgroundFingerPrintAnalyzer.NotifyCompletedDelegate(backgroundFP_NotifyCompletedEvent);
            this.backgroundFP.NotifyLookupSuspendedResumedEvent += new BackgroundFingerPrintAnalyzer.NotifyLookupSuspendResumedEventDelegate(backgroundFP_NotifyLookupSuspendedResumedEvent);
            // The analyzer is given the song attribute, info and song master tables from
            // _dbMaster, together with the two callbacks it uses to find songs and to hand back
            // results.
            this.backgroundFP.SetupForFingerPrint(LassoConst.Server, LassoConst.SAK, this._dbMaster.GetSongAttTable(), new BackgroundFingerPrintAnalyzer.FindSongDelegate(this.findSong), this._dbMaster.GetInfoTable(), _MasterDatabaseAccessor2.GetTable(this._dbMaster, SongItemsColumnNames.T_SONG_MASTER), new BackgroundFingerPrintAnalyzer.TableUpdateDelegate(updateLookupData));
            filelist.ButtonLassoBackAnalysis.Visible = true;
        }

        /// <summary>
        /// ライブラリアップデート
        /// </summary>
        /// <param name="List">更新前のライブラリ</param>
        private void updateLookupData(IList<BackgroundFingerPrintAnalyzer.TableUpdateData> List)
        {
            // ネット接続によるバックグラウンド処理を停止
            backgroundFP.Suspend();
            // The entries are copied into a new list before the background task starts, so the
            // task works on its own copy and not on the list passed in by the analyzer.
            IList<BackgroundFingerPrintAnalyzer.TableUpdateData> list = new List<BackgroundFingerPrintAnalyzer.TableUpdateData>(List);
            // ライブラリ更新処理
            TaskMethodHandler backgroundMethod =
            delegate
            {
                // Runs on the task manager's worker, with all writes inside the transaction that
                // ApplyLookupData opens.
                ApplyLookupData(this._dbMaster, list);
            };
            // ライブラリ更新処理完了
            TaskStateChangeEventHandler completeMethod =
            delegate(ITaskStateChangeArgs args)
            {
                // On failure the exception, if any, is logged and the analyzer is resumed. The
                // views are not refreshed, because the transaction was not committed.
                if (args.TaskState == TaskState.Failed)
                {
                    if (args.OccuredException != null)
                    {
                        ExceptionLog.Write(args.OccuredException, "Background Lookup Database Update");
                    }
                    backgroundFP.Resume();
                    return;
                }

                // States other than Failed and Complete return without resuming, so the analyzer
                // stays suspended after this call.
                if (args.TaskState != TaskState.Complete)
                {
                    return;
                }

                new SafeTick();

                // After the new data is committed, the player panel info, the song snapshot and
                // the views are rebuilt in that order, so the refresh uses the updated snapshot.
                UpdatePlayerPanelInfoByPropertySetting();

                ((ISongSnapshotSelector)this._dbMaster).SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);

                this.RefreshViewWithoutTargetView();

                // The analysis button is refreshed only when the analyzer has already stopped. The
                // analyzer is then resumed on every completed run.
                if (this.backgroundFP.IsStopped)
                    UpdateLassoBackAnalysisButtonEnebled();

                // ネット接続によるバックグラウンド処理を再開

                backgroundFP.Resume();
            };

            // A new task manager is made for each batch. The completion handler is attached before
            // the request is added, so the state change is not missed.
            IBackgroundTaskManager manager = new DelegateBackgroundTaskManagerImpl(1);
            manager.TaskStateChangeEvent += completeMethod;
            manager.AddRequest(backgroundMethod, null);
            return;
        }

        /// <summary>
        /// 楽曲検索の結果をライブラリに書き込み、置換設定に従って曲名、アーティスト名、アルバム名などを更新します
        /// (バックグラウンド検索と楽曲検索ダイアログの両方から呼ばれます)
        /// </summary>
        internal static void ApplyLookupData(IMasterDatabase2 dbMaster, IList<BackgroundFingerPrintAnalyzer.TableUpdateData> list)
        {
            // Writes a batch of lookup results inside one transaction in two passes. The first
            // pass stores every entry and collects track IDs and release IDs. The second pass
            // parses each release's XML and copies names, track number, year, publisher and genre
            // into the matching songs, as the replace settings allow.
            List<string> songIdList = new List<string>();
            List<string> artistList = new List<string>();
            List<string> albumList = new List<string>();

            // MasterDBObject3 offers BeginTrans2, which is used when the batch has at least
            // C_DELETE_PROGRESS_ITEM_MIN_COUNT entries. Smaller batches, or another database type,
            // use BeginTrans.
            MasterDBObject3 db3 = dbMaster as MasterDBObject3;

            FunctionDelegate<IDbTransaction> begin = delegate
            {
                if (db3 != null && C_DELETE_PROGRESS_ITEM_MIN_COUNT <= list.Count)
                {
                    return db3.BeginTrans2();
                }
                else
                {
                    return dbMaster.BeginTrans();
                }
            };

            // Commit is the last step, so an exception anywhere in either pass leaves the using
            // block without committing.
            using (IDbTransaction trans = begin())
            {
                List<string> releaseIdList = new List<string>();
                // Release and performer XML are cached by key, so each document is parsed once per
                // batch however many tracks refer to it.
                Dictionary<string, XmlDocument> releaseIdDictionary = new Dictionary<string, XmlDocument>();
                Dictionary<string, XmlDocument> performerIdDictionary = new Dictionary<string, XmlDocument>();
                Dictionary<string, List<string>> trackIdDictionary = new Dictionary<string, List<string>>();

                // ライブラリ変更
                foreach (BackgroundFingerPrintAnalyzer.TableUpdateData data in list)
                {
                    // ライブラリの更新
                    switch (data.TableType)
                    {
                        // SongAttTable 更新
                        case BackgroundFingerPrintAnalyzer.TableUpdateData.TableTypeEnum.SongAttTable:
                            // Every song attribute entry is written whatever its flags. Each song
                            // ID is recorded once, however many entries it has.
                            dbMaster.SetSongAtt(data.Key, data.AttID, data.SubID, data.IntValues, data.StrValues);
                            if (!songIdList.Contains(data.Key))
                            {
                                songIdList.Add(data.Key);
                            }

                            // Target 0 is used for the song lookup, the same target that the later
                            // UpdateSongs call uses.
                            ISongInfo songInfo = dbMaster.FindSongByID(0, data.Key);
                            if (songInfo != null)
                            {
                                // アーティスト、アルバム更新
                                if (songInfo.ARTIST_NAME != string.Empty && !artistList.Contains(songInfo.ARTIST_NAME))
                                {
                                    artistList.Add(songInfo.ARTIST_NAME);
                                }
                                if (songInfo.ALBUM_NAME != string.Empty && !albumList.Contains(songInfo.ALBUM_NAME))
                                {
                                    albumList.Add(songInfo.ALBUM_NAME);
                                }
                            }

                            // When the first int value is 2, StrValues[0] is a track ID. Several
                            // songs can share one, so each ID maps to a list of song IDs that the
                            // second pass updates together.
                            if (data.IntValues[0] == 2)
                            {
                                // ファイルID 更新
                                string fileId = data.StrValues[0];
                                List<string> songIdAry = null;
                                if (trackIdDictionary.ContainsKey(fileId))
                                {
                                    songIdAry = trackIdDictionary[fileId];
                                }
                                else
                                {
                                    songIdAry = new List<string>();
                                    trackIdDictionary.Add(fileId, songIdAry);
                                }
                                songIdAry.Add(data.Key);
                            }

                            // When the second int value is 2, StrValues[3] is a release ID that
                            // the second pass reads. Duplicates are skipped, so each release is
                            // processed once.
                            if (data.IntValues[1] == 2)
                            {
                                // リリース ID 更新
                                string releaseId = data.StrValues[3];
                                if (!releaseIdList.Contains(releaseId))
                                {
                                    releaseIdList.Add(releaseId);
                                }
                            }
                            break;
                        // T_INFONATION のリリース情報を更新
                        case BackgroundFingerPrintAnalyzer.TableUpdateData.TableTypeEnum.InfoTable:
                            dbMaster.SetInfoTableValue(data.AttID, data.SubID, data.Key, data.IntValues, data.StrValues);
                            // Only EX_INFO_TYPE rows are cached: sub-ID 1 goes to the release
                            // cache and sub-ID 2 to the performer cache. Any other sub-ID is
                            // stored in the database but not cached.
                            if (data.AttID == (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE)
                            {
                                Dictionary<string, XmlDocument> disc = null;
                                switch (data.SubID)
                                {
                                    case 1:
                                        disc = releaseIdDictionary;
                                        break;
                                    case 2:
                                        disc = performerIdDictionary;
                                        break;
                                }

                                // Only the first document for a key is parsed and kept. A later
                                // entry with the same key is written to the database but does not
                                // replace the cached XML.
                                if (disc != null && !disc.ContainsKey(data.Key))
                                {
                                    XmlDocument doc = new XmlDocument();
                                    doc.LoadXml(data.StrValues[0]);
                                    disc.Add(data.Key, doc);
                                }
                            }
                            break;
                    }
                }

                // The replace settings are read through one checker for the whole batch, so every
                // song in it follows the same rules.
                LassoPropertyReplaceSettingsChecker setupChecker = new LassoPropertyReplaceSettingsChecker();

                // リリース更新
                foreach (string key in releaseIdList)
                {
                    XmlDocument doc = null;
                    // A release not delivered in this batch is read from the info table row with
                    // EX_INFO_TYPE, sub-ID 1 and the release key. If there is no such row, doc
                    // stays null and the release is skipped.
                    if (releaseIdDictionary.ContainsKey(key))
                    {
                        doc = releaseIdDictionary[key];
                    }
                    else
                    {
                        string filter = string.Format("{0}={1} and {2}={3} and {4}='{5}'"
                            , InfoItemsColumnNames.ATT_ID, (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE
                            , InfoItemsColumnNames.ATT_SUB_ID, 1
                            , InfoItemsColumnNames.KEY, key);
                        DataRow[] rows = dbMaster.GetInfoTable().Select(filter);
                        if (0 < rows.Length)
                        {
                            string xml = (string)rows[0][InfoItemsColumnNames.STR_VALUE1];
                            doc = new XmlDocument();
                            doc.LoadXml(xml);
                            releaseIdDictionary.Add(key, doc);
                        }
                    }

                    if (doc != null)
                    {
                        string album = string.Empty;
                        string published = string.Empty;
                        string publisher = string.Empty;

                        // Reading starts at the first child of the document element. The date and
                        // the label come from a release whose media is not empty, DVD or VHS.
                        XmlNode album_node = doc.DocumentElement.FirstChild;
                        album = XMLUtil.GetNodeValueIndirect(album_node, "title");//アルバム名 
                        string date = XMLUtil.GetNodeValueIndirect(album_node, "releases/release[\r\n                                releaseMedia != '' and\r\n                                releaseMedia != 'DVD' and\r\n                                releaseMedia != 'VHS']/date");
                        if (!string.IsNullOrEmpty(date))
                        {
                            // Only the first space-separated token is kept, and only if it parses
                            // as an integer. For example, "1998 03" gives "1998", while a value
                            // whose first token is not a number leaves published empty.
                            string[] dates = date.Split(' ');
                            int year;
                            if (dates.Length > 0 && Int32.TryParse(dates[0], out year))
                                published = year.ToString();//リリース
                        }

                        publisher = XMLUtil.GetNodeValueIndirect(album_node, "releases/release[\r\n                                releaseMedia != '' and\r\n                                releaseMedia != 'DVD' and\r\n                                releaseMedia != 'VHS']/releaseLabel");//発売元   

                        // Every track of every disc is checked, but only tracks whose trackID was
                        // collected in the first pass are applied to songs.
                        foreach (XmlNode tn in album_node.SelectNodes("discs/disc"))
                        {
                            XmlNodeList tracks = tn.SelectNodes("tracks/track");
                            for (int track_counter = 0; track_counter < tracks.Count; track_counter++)
                            {
                                XmlNode track_node = tracks[track_counter];
                                string track_id = XMLUtil.GetNodeValueIndirect(track_node, "trackID");
                                if (trackIdDictionary.ContainsKey(track_id))
                                {
                                    // The track number is the 1-based position within its disc, so
                                    // numbering starts again at 1 on each disc of the release.
                                    int track = track_counter + 1;
                                    string song = XMLUtil.GetNodeValueIndirect(track_node, "title");//曲名
                                    // Index 0 holds the performer ID and index 1 the composer ID.
                                    // Both are resolved to names through the performer cache in
                                    // the same way.
                                    string[] performer = new string[] { XMLUtil.GetNodeValueIndirect(track_node, "performers/shortPerformer/ID")
                                                                       ,XMLUtil.GetNodeValueIndirect(track_node, "composers/shortComposer/ID")};//演奏者、作曲者の ID
                                    string[] artistName = new string[performer.Length];
                                    string genre = XMLUtil.GetNodeValueIndirect(track_node, "genreDesc");//ジャンル

                                    // For each ID the performer XML comes from the cache or the
                                    // info table (sub-ID 2). If neither has it, the name is empty,
                                    // and the matching field is then left unchanged.
                                    for (int performer_counter = 0; performer_counter < performer.Length; performer_counter++)
                                    {
                                        string key2 = performer[performer_counter];
                                        XmlDocument doc2 = null;
                                        if (performerIdDictionary.ContainsKey(key2))
                                        {
                                            doc2 = performerIdDictionary[key2];
                                        }
                                        else
                                        {
                                            string filter2 = string.Format("{0}={1} and {2}={3} and {4}='{5}'"
                                                , InfoItemsColumnNames.ATT_ID, (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE
                                                , InfoItemsColumnNames.ATT_SUB_ID, 2
                                                , InfoItemsColumnNames.KEY, key2);
                                            DataRow[] rows2 = dbMaster.GetInfoTable().Select(filter2);
                                            if (0 < rows2.Length)
                                            {
                                                string xml2 = (string)rows2[0][InfoItemsColumnNames.STR_VALUE1];
                                                doc2 = new XmlDocument();
                                                doc2.LoadXml(xml2);
                                                performerIdDictionary.Add(key2, doc2);
                                            }
                                        }

                                        if (doc2 != null)
                                        {
                                            artistName[performer_counter] = XMLUtil.GetNodeValueIndirect(doc2, "/dmrResponse/performer/performerName");
                                        }
                                        else
                                        {
                                            artistName[performer_counter] = string.Empty;
                                        }
                                    }

                                    // The mask collects only the fields that are enabled in the
                                    // replace settings and have a non-empty value. A track with
                                    // nothing to apply causes no database call.
                                    UpdateSongsMask mask = UpdateSongsMask.None;
                                    ISongInfo updateValues = new SongInfo();
                                    // テーブル更新
                                    if (setupChecker.IsReplaceSongName && !string.IsNullOrEmpty(song))
                                    {
                                        updateValues.SONG_NAME = song;
                                        mask |= UpdateSongsMask.SONG_NAME;
                                    }

                                    if (setupChecker.IsReplaceArtistName && !string.IsNullOrEmpty(artistName[0]))
                                    {
                                        updateValues.ARTIST_NAME = artistName[0];
                                        mask |= UpdateSongsMask.ARTIST_NAME;
                                    }

                                    if (setupChecker.IsReplaceAlbumName && !string.IsNullOrEmpty(album))
                                    {
                                        updateValues.ALBUM_NAME = album;
                                        mask |= UpdateSongsMask.ALBUM_NAME;
                                    }

                                    if (setupChecker.IsReplaceGenreName && !string.IsNullOrEmpty(genre))
                                    {
                                        updateValues.GENRE_NAME = genre;
                                        mask |= UpdateSongsMask.GENRE_NAME;
                                    }

                                    if (setupChecker.IsReplaceAlbumTrack && track != 0)
                                    {
                                        updateValues.ALBUM_TRACK = track;
                                        mask |= UpdateSongsMask.ALBUM_TRACK;
                                    }

                                    if (setupChecker.IsReplaceYear && !string.IsNullOrEmpty(published))
                                    {
                                        updateValues.YEAR = published;
                                        mask |= UpdateSongsMask.YEAR;
                                    }

                                    if (setupChecker.IsReplacePublisher && !string.IsNullOrEmpty(publisher))
                                    {
                                        updateValues.PUBLISHER = publisher;
                                        mask |= UpdateSongsMask.PUBLISHER;
                                    }

                                    if (setupChecker.IsReplaceComposerName && !string.IsNullOrEmpty(artistName[1]))
                                    {
                                        updateValues.COMPOSER_NAME = artistName[1];
                                        mask |= UpdateSongsMask.COMPOSER_NAME;
                                    }

                                    if (mask != UpdateSongsMask.None)
                                    {
                                        // All songs that share this track ID get the same values
                                        // in one call.
                                        dbMaster.UpdateSongs(0, trackIdDictionary[track_id], mask, updateValues);
                                    }
                                }
                            }
                        }
                    }
                }

                // Commits the changes from both passes together, so they are saved as one unit.
                trans.Commit();
            }
        }

        /// <summary>
        /// The start/stop button image reflects the analyzer's state: suspended sets the image with
        /// false, and resumed sets it with true.
        /// </summary>
        void backgroundFP_NotifyLookupSuspendedResumedEvent(bool suspended)
        {
            if (suspended)
                SetLassoBackgroundStartStopButtonImage(false);
            else
                SetLassoBackgroundStartStopButtonImage(true);
        }
        /// <summary>
        /// Shows an error message for an unavailable server, an unavailable network or another
        /// error. OK and fingerprint errors show nothing.
        /// </summary>
        void backgroundFP_NotifyCompletedEvent(BackgroundFingerPrintAnalyzer.AnalysisResut result)
        {
            switch (result)
            {
                case BackgroundFingerPrintAnalyzer.AnalysisResut.UnavailableAmgServer:
                    MessageBox.Show(Resources.String_Message_NotAvailableAmgServer, this.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case BackgroundFingerPrintAnalyzer.AnalysisResut.UnavailableNetwork:
                    MessageBox.Show(Resources.String_Message_NotAvailableNetwork, this.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case BackgroundFingerPrintAnalyzer.AnalysisResut.OtherError:
                    MessageBox.Show(Resources.String_Message_ErrorHasOccurred, this.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    break;
                case BackgroundFingerPrintAnalyzer.AnalysisResut.OK:
                    break;
                case BackgroundFingerPrintAnalyzer.AnalysisResut.FingerprintError:
                    break;
            }

            // Whatever the result, background analysis is then stopped and BackgroundAnalyzeResume
            // is called.
            StopLassoBackgroundAnalysis();
            BackgroundAnalyzeResume();
        }

    }
}
