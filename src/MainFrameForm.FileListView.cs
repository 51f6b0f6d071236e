/*
 * Runs the main form's song list grid. It handles grid events, formats dates and play-state icons,
 * and controls the right-click menu and its song actions. A drop from outside imports files, and a
 * drop of song IDs reorders the current playlist. It also applies the user's column settings. Two
 * fields carry state from one handler to another: _fileListViewContextMenuCancel, set on a right
 * mouse-down and read when the song menu opens, and _displayItemContextMenuClickPoint, stored when
 * the column menu opens and used by its click. Handlers that change data re-select the song
 * snapshot from _dbMaster and then refresh the view, in that order. Several also suspend
 * background analysis and fingerprinting around modal work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.IO;

using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using System.Linq;

namespace Zalnodor
{
    public partial class MainFrameForm : Form
    {
        #region 曲リストビューイベント処理

        /// <summary>
        /// All selection handling goes through _timerFileListSelect_Tick, always with the grid as
        /// sender, so this and any timer-driven path share one code path.
        /// </summary>
        private void FileListDataGridView_SelectionChanged_EventHandler(object sender, EventArgs e)
        {
            // When raised off the main thread, the call is queued with BeginInvoke and returns
            // before the tick handler has run; on the main thread it runs at once.
            if (MainThreadID != Thread.CurrentThread.ManagedThreadId)
            {
                this.BeginInvoke(new EventHandler(_timerFileListSelect_Tick), new object[] { filelist.DataGridView, new EventArgs() });
            }
            else
            {
                _timerFileListSelect_Tick(filelist.DataGridView, new EventArgs());
            }
        }

        private void FileListDataGridView_KeyDown_EventHadler(object sender, KeyEventArgs e)
        {
            // The Delete key uses the same path as the menu's Delete item, and only when
            // IsFileDeleteMenuAvailable allows it, so the key and the menu item stay consistent.
            if (e.KeyCode == Keys.Delete && IsFileDeleteMenuAvailable())
            {
                this.fileListContext_Delete_Click(this, new EventArgs());
            }
        }

        private void FileListDataGridView_CellMouseDown_EventHandler(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Left clicks on data rows, single or double, fall through with no action here;
            // double-click playback is handled by the CellDoubleClick handler.
            if (e.Button.Equals(MouseButtons.Left))
            {
                if (!e.RowIndex.Equals(-1)) // Exclude a column header row.
                {
                    if (e.Clicks.Equals(1))
                    {
                        // Single Clieck.
                        return;
                    }
                    else if (e.Clicks.Equals(2))
                    {
                        // Nop.
                        return;
                    }
                }
            }
            else if (e.Button.Equals(MouseButtons.Right))
            {
                /*
                 * 右側は行を選択しないとメニューが表示されない。
                 * このフラグはContext設定でCanceling制御に用いる。
                */
                if (!e.RowIndex.Equals(-1)) // Exclude a column header row.
                {
                    // A right click on a row that is not yet selected replaces the whole selection
                    // with that row, so the menu acts on what was clicked. A right click inside an
                    // existing multi-row selection keeps the selection intact.
                    if (filelist.DataGridView.Rows[e.RowIndex].Selected.Equals(false))
                    {
                        filelist.DataGridView.ClearSelection();
                        filelist.DataGridView.Rows[e.RowIndex].Selected = true;
                        filelist.DataGridView.CurrentCell = filelist.DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    }
                    // Any data row clears the cancel flag; a header click (row -1) sets it, and
                    // fileListContext_Opening copies the flag into e.Cancel.
                    _fileListViewContextMenuCancel = false;
                }
                else
                {
                    _fileListViewContextMenuCancel = true;
                }
            }
        }

        // 曲リストのマウスダブルクリックイベント
        private void FileListDataGridView_CellDoubleClick_EventHandler(object sender, DataGridViewCellEventArgs e)
        {
            // The row index goes through unchanged; a double click on a column header reaches here
            // with -1.
            PlaybackStartByIndex(e.RowIndex);
        }

        // 曲リストのEnterキー押下イベント
        private void fileListDataGridView_OnEnterKeyDown(object sender, EventArgs e)
        {
            PlaybackByEnterKey();
        }

        /// <summary>
        /// 曲リストの再生ステータス欄をダブルクリックした時の処理
        /// 閲覧モードをPlaystateで絞り込んだ後のPlaystateが昇順ソートで固定されているので再生状態を元に戻す場合は
        /// すべて初期化してやり直す
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileListDataGridView_PlayStateColumnHeaderClick(object sender, EventArgs e)
        {
            // View updates are disabled while the artist list, album list and search bar are
            // reset, so the changes trigger a single refresh when EnableFileListViewUpdate runs.
            // The finally block unlocks row selection and clears the sort, even if the reset
            // throws.
            try
            {
                // 曲リスト更新を一時的に停止する
                this.DisableFileListViewUpdate();
                // デバイス配下のすべての曲をリストに表示する前にロックする。
                this.LockRowSelection();
                // Index 0 is set in both list boxes, and the search bar is cleared just after;
                // together these make up the reset the summary describes.
                this.filelist.ArtistListBox.SelectedIndex = 0;
                this.filelist.AlbumListBox.SelectedIndex = 0;
                this.SearchBar_DeleteButton_Click_EventHandler(this, EventArgs.Empty);
                // 曲リスト更新を再開して、曲リストを更新する
                this.EnableFileListViewUpdate();
            }
            finally
            {
                this.UnlockRowSelection();
                // The sorted-column setting is cleared only when the grid reports that sorting is
                // available.
                if (this.filelist.DataGridView.IsSortAvailable)
                {
                    this.ClearSortedColumnStting();
                }
            }
        }

        /// <summary>
        /// 曲リストのセルを描画するときに発生する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileListDataGridView_CellFormatting_EventHandler(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The method rewrites e.Value per column. First come the date, sync-state and
            // play-icon conversions; then, for video nodes, some status columns are overridden.
            // Out-of-range row or column indexes return early without touching the value.
            IxdavoDataGridView SongListView = (IxdavoDataGridView)sender;

            if (e.ColumnIndex < 0 || e.RowIndex < 0) return;
            if ((SongListView.Columns.Count <= e.ColumnIndex) || (SongListView.RowCount <= e.RowIndex)) return;

            DataGridViewColumn col = SongListView.Columns[e.ColumnIndex];

            // 登録日/更新日とシンクロ済みの場合,現地時刻に補正して表示
            if (col.Name == "FILE_CREATE_DATE" ||  col.Name == "MODIFIED" || col.Name == "CREATED")
            {

                // DBNull becomes an empty string first, so the string casts below do not throw
                // InvalidCastException.
                if (e.Value is DBNull)
                {
                    e.Value = string.Empty;
                }
                // e.Value が""の場合がある。これを対処しないとLocalTime() で例外になる
                if ((string)e.Value != "")
                {
                    // Empty values are skipped and stay blank; only non-empty strings go through
                    // GetLocalizedTime.
                    e.Value = GetLocalizedTime((string)e.Value);
                }
            }
            else if (col.Name == "SYNCHRONIZED")
            {
                // A null or empty sync value means the song has not been synchronized and shows
                // the localized status text; anything else is shown as a local time.
                if (String.IsNullOrEmpty((string)e.Value))
                {
                    e.Value = Properties.Resources.String_Status_NotSynchronizedSong;
                }
                else
                {
                    e.Value = GetLocalizedTime((string)e.Value);
                }
            }
            else if (col.Name == "PLAY_STATUS_IMAGE" && e.Value == SongListView.PlayStateIconDefault)
            {
                // 再生対象外のファイルを選択した場合は再生不可に変更
                var encType = SongListView.Rows[e.RowIndex].Cells["ENC_TYPE"].Value as string;
                // e.Value and PlayStateIconDefault are compared as objects, that is, by reference,
                // so only a cell holding that same default icon instance is checked. The player is
                // asked whether the row's file extension and encoding type can be played; if not,
                // the can't-play icon is shown instead.
                var fileExt = SongListView.Rows[e.RowIndex].Cells["FILE_EXT"].Value as string;
                if (!_musicPlayer.IsPlayerAvailable(fileExt, encType))
                {
                    e.Value = SongListView.PlayStateIconCantPlay;
                }
            }

            // This runs for every column, after the branches above, so for a video node the
            // analysis and track-lookup status columns always show the hyphen image and the sample
            // rate stays blank.
            if (nodeIsVideo(this._selectedTargetNode))
            {
                switch (col.Name)
                {
                    case "ANALYZE_STATUS_IMAGE":
                    case "AMG_TRACK_STATUS_IMAGE":
                        e.Value = CommonImageResource.no_hyphen;
                        break;
                    case "SAMPLE_RATE":
                        e.Value = string.Empty;
                        break;
                }
            }
        }

        /// <summary>
        /// 登録日/更新日とシンク済時刻の表示値をローカル値に変換する
        /// </summary>
        /// <param name="timeValue"></param>
        /// <returns></returns>
        private string GetLocalizedTime(string timeValue)
        {
            // The string is parsed with ParseKMEDateTime and treated as UTC. ToLocalTime shifts it
            // to the machine's zone, and it is formatted as short date, a space, and short time in
            // the current culture. Any exception yields an empty string, so a malformed value
            // shows as a blank cell rather than breaking cell formatting.
            string returnTimeValue = string.Empty;
            try
            {
                DateTime utcTime = Utility.StringFunctions.ParseKMEDateTime(timeValue);
                DateTime localTime = utcTime.ToLocalTime();
                returnTimeValue = localTime.ToShortDateString() + " " + localTime.ToShortTimeString();
            }
            catch (Exception)
            {
                returnTimeValue = "";
                return returnTimeValue;
            }
            return returnTimeValue;
        }

        #region Drag And Drop.
        /// <summary>
        /// Two kinds of drop are told apart by the grid's own checks. File paths from outside go to
        /// FileImportExecute with the current playlist name. A song-ID array from inside the grid
        /// rewrites the playlist order in the database, then restores selection and play-state
        /// icons. Any other data falls through both checks and is ignored.
        /// </summary>
        private void FileListDataGridView_DragDrop_EventHandler(object sender, DragEventArgs e)
        {
            // Music Editor以外から来る場合はドロップファイル。Music Editor内の 場合はソングIDの配列で飛んでくる。
            if (this.filelist.DataGridView.IsAcceptedDragDropFromExplore(e))
            {
                e.Data.GetFormats();
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                    if (files != null)
                    {
                        // The form is activated because the drop comes from another window and the
                        // form may not be in front.
                        this.Activate();

                        // WORKAROUND: To execute background procedures here will cause latency up to 1 second approx.
                        //             repeatedly when the process runs "Import due to Drag-Drop on File List View" after
                        //             "Import due to Drag-Drop on Artist List View" or "Import due to Drag-Drop on Album List View",
                        //             because those also import selected targetnode's songs, which may contains enormous songs.
                        BackgroundAnalyzeSuspend();
                        // Fingerprinting is suspended alongside analysis for the duration of the
                        // import; the workaround note above explains the delay this avoids.
                        backgroundFP.Suspend();

                        FileImportExecute(files, true, 0, this._songSelectParams.PlaylistName);

                        // After the import, backgroundFP.IsSuspended decides which of the two is
                        // resumed; the property and lookup actions end with the same check.
                        if (!backgroundFP.IsSuspended)
                        {
                            BackgroundAnalyzeResume();
                        }
                        else
                        {
                            backgroundFP.Resume();
                        }
                    }
                }
            }
            // プレイリストの曲の順番を入れ替える場合はソングIDの配列で飛んでくる
            else if (this.filelist.DataGridView.IsAcceptedDragDropForPlaylistNumberChange(e))
            {
                // 挿入目印となる行番号を取得
                int targetIndex = this.filelist.DataGridView.DropRowIndex;

                // ソングID配列は「常に」置く場所は事前に選択された編集対象曲群の規定順でドラッグされた前提である。
                string[] songInfo = (string[])e.Data.GetData(DragDropDataFormats.SongID);

                // Rows are rebuilt as two parallel lists, song IDs and a selection marker. Each
                // selected row is replaced by an empty placeholder, the dragged IDs are inserted
                // at the drop index, and then the placeholders are removed. Example: rows A B C D
                // with B and C dragged to index 4 give [A,"","",D]. Inserting gives
                // [A,"","",D,B,C], and removing placeholders gives [A,D,B,C], with markers false
                // false true true.
                if (songInfo != null)
                {
                    // 移動前のプレイリストの表示状態を退避しておく
                    int playSongIndex = -1;
                    // playSongIndex is filled in by reference and stays -1 when the song being
                    // played is not among the displayed rows.
                    bool playSongPlaylist = this.IsPlaybackSongInDisplayFileListView(ref playSongIndex);
                    // The selected-row count is captured before the loop below deselects every
                    // moved row; it is needed after the refresh to reselect the same number of
                    // rows.
                    int selectCount = this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);

                    //プレイリストの入替前のレコードを保存
                    var sourceList = new List<PlaylistRowOrderChaged>();

                    // 再生状態更新用のプレイリスト順序変更クラスを生成
                    var selectSongList = new List<PlaylistRowOrderChaged>();

                    // 再生位置アイコン更新用のソングIDリストをリセット
                    var playlistSongIdList = new List<string>();
                    var selectList = new List<string>();

                    {
                        // sourceList keeps one entry per displayed row in the pre-drop order, so
                        // playSongIndex can still index it later.
                        int gridSongCount = this.filelist.DataGridView.Rows.Count;
                        for (int i = 0; i < gridSongCount; i++)
                        {
                            DataGridViewRow row = this.filelist.DataGridView.Rows[i];

                            var rowSource = new PlaylistRowOrderChaged(
                                    (string)row.Cells["SONG_ID"].Value,
                                    (int)row.Cells["LISTSONG_ID"].Value,
                                    row.Selected);

                            // The row that was playing is flagged here, so its list-song ID can be
                            // found again after the reorder.
                            if (row.Index == playSongIndex) rowSource.PlaybackSong = true;
                            sourceList.Add(rowSource);

                            if (row.Selected)
                            {
                                // 選択済みレコードの再生位置アイコン更新用レコードを追加
                                PlaylistRowOrderChaged selectSongRecord = rowSource.Clone();
                                // The copy made for the drop position is unflagged, while the
                                // original entry keeps Selected true.
                                selectSongRecord.Selected = false;
                                selectSongList.Add(selectSongRecord);

                                // 選択状態された場合はリストを確保しておき、元のプレイリストから削除
                                playlistSongIdList.Add("");
                                // Moved rows get an empty-string placeholder in both lists rather
                                // than being removed, so targetIndex, which counts the rows as
                                // they were displayed, still lines up with list positions during
                                // the insert below.
                                row.Selected = false;
                                selectList.Add(string.Empty);
                            }
                            else
                            {
                                // 元のプレイリストを更新
                                playlistSongIdList.Add(row.Cells["SONG_ID"].Value.ToString());
                                selectList.Add("false");
                            }
                        }
                    }

                    // プレイリストを入れ替える
                    for (int i = 0; i < songInfo.Length; i++)
                    {
                        // The dragged IDs are inserted one after another starting at the drop row,
                        // and each is marked "true" in the parallel list so the moved block can be
                        // found once the list is compacted.
                        playlistSongIdList.Insert(targetIndex + i, songInfo[i]);
                        selectList.Insert(targetIndex + i, "true");
                    }

                    // 宛先プレイリストから空白を削除
                    while (playlistSongIdList.Remove(""))
                    {
                        // Each placeholder removed from the ID list removes one empty entry from
                        // the marker list; both held the same number of placeholders, so they stay
                        // aligned position by position.
                        selectList.Remove(string.Empty);
                    }

                    // プレイリストのレコードを更新
                    this._dbMaster.ReplacePlaylistSong(
                        this._songSelectParams.TargetDevice,
                        this._songSelectParams.PlaylistName,
                        playlistSongIdList);

                    // The snapshot is re-selected after the database write and before the refresh,
                    // so the view shows the new order.
                    this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);

                    //View更新
                    this.RefreshFileListView();

                    if (selectCount > 0)
                    {
                        // The first "true" marker is the new index of the moved block, and
                        // selectCount rows from there are reselected. In the example above, index
                        // 2 gives rows 2 and 3.
                        int selectedIndex = selectList.IndexOf("true");
                        if (selectedIndex >= 0)
                        {
                            //View表示開始位置更新
                            DataGridViewCell c = this.filelist.DataGridView.CurrentCell;
                            // Moving CurrentCell to the block's first row, in the previously
                            // current column, brings the moved rows into view.
                            this.filelist.DataGridView.CurrentCell =
                                this.filelist.DataGridView.Rows[selectedIndex].Cells[c.ColumnIndex];

                            // プレイリストの選択状態を復元
                            for (int i = 0; i < selectCount; i++)
                            {
                                this.filelist.DataGridView.Rows[selectedIndex + i].Selected = true;
                            }
                        }
                    }

                    //再生位置保存していた場合は、再生位置アイコンを更新する
                    if (playSongPlaylist)
                    {
                        int t = 0;

                        // The playing row's list-song ID is read before anything is inserted,
                        // because the inserts below shift sourceList indexes after targetIndex.
                        int playSongListId = sourceList[playSongIndex].ListSongId;

                        // 選択済みレコードを追加する
                        foreach (PlaylistRowOrderChaged record in selectSongList)
                        {
                            // After these inserts, every moved song appears twice in sourceList:
                            // its original entry flagged Selected, and its clone, unflagged, at
                            // the drop position.
                            sourceList.Insert(targetIndex + t, record);
                            t++;
                        }

                        this.UpdatePlaybackStatusIconInfoForPlaylistOrderChange(sourceList, playSongListId);
                    }
                }
            }
        }

        /// <summary>
        /// Only drags accepted as coming from outside the program get the Copy effect; for any
        /// other drag, this handler leaves e.Effect as it is.
        /// </summary>
        private void FileListDataGridView_DragEnter_EventHandler(object sender, DragEventArgs e)
        {
            if (this.filelist.DataGridView.IsAcceptedDragDropFromExplore(e))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void FileListDataGridView_DragOver_EventHandler(object sender, DragEventArgs e)
        {
            if (this.filelist.DataGridView.IsAcceptedDragDropFromExplore(e))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }
        #endregion
        #endregion

        #region 曲リストのコンテキストメニューの制御
        /// <summary>
        /// Slide show is disabled first and enabled again only for one selected non-video row. With
        /// no rows or no selection the menu is cancelled at once. Otherwise e.Cancel takes the
        /// right-click flag, and the menu items are still updated even when that flag cancels the
        /// menu.
        /// </summary>
        private void fileListContext_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.fileListContext_SlidShow.Enabled = false;

            if (this.filelist.DataGridView.Rows.Count < 1) // 行がない場合のオープン制御
            {
                e.Cancel = true;
                return;
            }

            if (this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) < 1) // 選択がない場合のオープン制御
            {
                e.Cancel = true;
                return;
            }

            e.Cancel = this._fileListViewContextMenuCancel;

            AnalzeStatus analyzeStatus_Track = this.filelist.DataGridView.GetSelectedRowAnalizeStatus();

            // For exactly one selected row, analysis can be requested in every status except
            // Analyzing.
            if (this.filelist.DataGridView.SelectedRows.Count == 1) //  フィルターコンボで絞り込んだあとのView　かつ　リストビューで選択
            {
                //アナライズステータス制御
                if (analyzeStatus_Track == AnalzeStatus.Analyzed) //解析結果有の時
                {
                    this.fileListContext_AnalyzeRequest.Enabled = true;
                }
                else if (analyzeStatus_Track == AnalzeStatus.Analyzing) //	解析中
                {
                    this.fileListContext_AnalyzeRequest.Enabled = false;
                }
                else if (analyzeStatus_Track == AnalzeStatus.Failure)
                {
                    this.fileListContext_AnalyzeRequest.Enabled = true;
                }
                else
                {
                    this.fileListContext_AnalyzeRequest.Enabled = true;
                }
                this._userSettingAccesser.LoadBackgroundAnalysisSetting();

                if (!nodeIsVideo(this._selectedTargetNode))
                {
                    this.fileListContext_SlidShow.Enabled = true;
                }
            }
            else if (this.filelist.DataGridView.SelectedRows.Count > 1) //  フィルターコンボで絞り込んだあとのView　かつ　リストビューで複数選択
            {
                // For several selected rows, analysis requests are disabled; the early returns
                // above mean no-selection never gets here.
                this.fileListContext_AnalyzeRequest.Enabled = false;
            }
            // WEB検索制御
            if (this.filelist.DataGridView.SelectedRows.Count == 1)
            {
                DataGridViewRow r = this.filelist.DataGridView.SelectedRows[0];

                string artist = (string)r.Cells["ARTIST_NAME"].Value;
                string album = (string)r.Cells["ALBUM_NAME"].Value;

                // The Amazon search needs both artist and album to be non-empty; the Wikipedia
                // search needs only the artist.
                this.webSearchAmazonToolStripMenuItem.Enabled = artist != string.Empty && album != string.Empty;
                this.webSearchWikipediaToolStripMenuItem.Enabled = artist != string.Empty;
            }
            else
            {
                this.webSearchAmazonToolStripMenuItem.Enabled = false;
                this.webSearchWikipediaToolStripMenuItem.Enabled = false;
            }
            // ★レ点制御
            int selectedRowCount = this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);

            // A single selection checks the star item matching its USER_RATING; a multi-selection
            // passes -1, which leaves every star item unchecked.
            if (selectedRowCount == 1)
            {
                DataGridViewRow r = this.filelist.DataGridView.SelectedRows[0];
                int rating = (int)r.Cells["USER_RATING"].Value;
                this.fileListContext_SetFavaritesMenuChecked(rating);
            }
            else if (selectedRowCount > 1)
            {
                this.fileListContext_SetFavaritesMenuChecked(-1);
            }

            if (this.IsFileDeleteMenuAvailable())
            {
                this.fileListContext_Delete.Enabled = true;
            }
            else
            {
                this.fileListContext_Delete.Enabled = false;
            }
            if (this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) > 0)
            {
                //楽曲解析
                this.fileListContext_LookupSong.Enabled = true;
            }
            else
            {
                this.fileListContext_LookupSong.Enabled = false;
            }

            // For video nodes, song lookup and analysis requests are disabled after all earlier
            // checks, whatever they decided.
            if (nodeIsVideo(this._selectedTargetNode))
            {
                this.fileListContext_LookupSong.Enabled = false;
                this.fileListContext_AnalyzeRequest.Enabled = false;
            }
        }

        /// <summary>
        /// Every drop-down item is unchecked first, and then only the item for ratings 0 to 5 is
        /// checked. Any other value, such as the -1 used for multi-selection, returns with nothing
        /// checked.
        /// </summary>
        private void fileListContext_SetFavaritesMenuChecked(int value)
        {
            // とりあえず全アイテムをOff
            foreach(ToolStripMenuItem item in this.fileListContext_Favarite.DropDownItems)
            {
                item.Checked = false;
            }
            switch(value)
            {
                case 0:
                    fileListContext_Favarite_None.Checked = true;
                    break;
                case 1:
                    fileListContext_Favarite_1.Checked = true;
                    break;
                case 2:
                    fileListContext_Favarite_2.Checked = true;
                    break;
                case 3:
                    fileListContext_Favarite_3.Checked = true;
                    break;
                case 4:
                    fileListContext_Favarite_4.Checked = true;
                    break;
                case 5:
                    fileListContext_Favarite_5.Checked = true;
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Background analysis and fingerprinting stay suspended while a modal dialog is open and
        /// are resumed in the finally block, even if the dialog throws. With exactly one selected
        /// row the single-song dialog opens; otherwise the multi-song dialog opens. A data reload
        /// follows only after OK or edited Lasso info.
        /// </summary>
        private void fileListContext_Property_Click(object sender, EventArgs e)
        {
            var result = DialogResult.None;

            try
            {
                BackgroundAnalyzeSuspend();
                backgroundFP.Suspend();

                // プロパティ
                if (this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) == 1)
                {
                    #region [Property Setting]

                    // The dialog receives the grid itself and reads the song to edit from it.
                    using (PropertySettingForm dlg = new PropertySettingForm(this._dbMaster, this.filelist.DataGridView, null))
                    {
                        // ビデオの場合、Lassoなどのデフォルトボタン不要、Set Lasso ON/OFF選択肢不要
                        if (nodeIsVideo(this._selectedTargetNode))
                        {
                            dlg.SetupVideoBrowseMode();
                        }

                        dlg.AutoCompleteDataRequested += new PropertyAutoCompleteDataRequestEventHandler(Property_AutoCompleteDataRequested);

                        // The web-search handlers capture dlg and ask for its artist and album
                        // names at click time; they live only as long as the dialog, which the
                        // using block disposes.
                        dlg.contextMenuWebSearch_Album.Click += (senderObj, args) =>
                        {
                            this.requestAmazonWithName(dlg.SelectedArtsitName, dlg.SelectedAlbumName);
                        };

                        dlg.contextMenuWebSearch_Artist.Click += (senderObj, args) =>
                        {
                            this.requestWikipediaWithName(dlg.SelectedArtsitName);
                        };

                        result = dlg.ShowDialog();

                        // 再表示
                        if (result == DialogResult.OK)
                        {
                            // After OK, the player panel is updated as well. After a cancel with
                            // Lasso info edited, the branch below only reloads the snapshot and
                            // refreshes, without updating the player panel.
                            UpdatePlayerPanelInfoByPropertySetting();
                            this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
                            this.RefreshViewWithoutTargetView();
                        }
                        else if (dlg.IsLassoInfoEdited == true)
                        {
                            // Lasso info was edited but Property Dialog canceled. (Could be result of potential bug; not be fixed.)
                            this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
                            this.RefreshViewWithoutTargetView();
                        }
                    }

                    #endregion [Property Setting]
                }
                else
                {
                    #region [Multi Property Setting]

                    using (MultiPropertySettingForm dlg = new MultiPropertySettingForm(this._dbMaster, this.filelist.DataGridView, null))
                    {
                        // ビデオの場合、Lassoなどのデフォルトボタン不要、Set Lasso ON/OFF選択肢不要
                        if (nodeIsVideo(this._selectedTargetNode))
                        {
                            dlg.SetupVideoBrowseMode();
                        }

                        dlg.AutoCompleteDataRequested += new PropertyAutoCompleteDataRequestEventHandler(Property_AutoCompleteDataRequested);

                        result = dlg.ShowDialog();

                        // 再表示
                        if (result == DialogResult.OK || dlg.IsLassoInfoEdited == true)
                        {
                            // In the multi-song dialog, OK and a cancel with edited Lasso info are
                            // handled alike: the panel is updated, the snapshot reloaded and the
                            // view refreshed.
                            UpdatePlayerPanelInfoByPropertySetting();
                            this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
                            this.RefreshViewWithoutTargetView();
                        }
                    }

                    #endregion [Multi Property Setting]
                }
            }
            finally
            {
                if (!backgroundFP.IsSuspended)
                {
                    BackgroundAnalyzeResume();
                }
                else
                {
                    backgroundFP.Resume();
                }
            }
        }

        private void FileListContext_Favarite_Click_EventHandler(object sender, EventArgs e)
        {
            // ☆設定
            // 選択していなければ終了
            if (this.filelist.DataGridView.SelectedRows.Count == 0)
            {
                return;
            }

            // The rating is written for the grid's current target ID and applies to every selected
            // row.
            uint targetId = this.filelist.DataGridView.NowTargetID;

            ToolStripMenuItem item = (ToolStripMenuItem)sender;

            // The menu item's Tag holds the rating as a string; Convert.ToInt32 turns a null
            // string into 0.
            int aUserRating = Convert.ToInt32((string)item.Tag);

            // 楽曲を配列格納
            List<string> songIds = new List<string>();
            // Song IDs are gathered from all selected rows, so one UpdateSongs call covers the
            // whole selection.
            int count = this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected);

            for (int i = 0; i < count; i++)
            {
                DataGridViewRow row = this.filelist.DataGridView.SelectedRows[i];
                string songId = (string)row.Cells["SONG_ID"].Value;
                songIds.Add(songId);
            }

            // 更新データを設定
            ISongInfo songinfo = new Music.Types.SongInfo();
            songinfo.USER_RATING = aUserRating;

            // 曲データ更新
            this._dbMaster.UpdateSongs(targetId, songIds, UpdateSongsMask.USER_RATING, songinfo);

            // Only USER_RATING is named in the update mask; the new SongInfo carries the new
            // rating. The snapshot is then re-selected and the view refreshed.
            this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);

            // View更新
            this.RefreshViewWithoutTargetView();
        }

        private void fileListContext_Delete_Click(object sender, EventArgs e)
        {
            Win32.Win32API.PeekPaintMessage();  // メインビューの強制描画

            this.DeleteSelectedSongInfo();
        }

        private void fileListContext_AnalyzeRequest_Click(object sender, EventArgs e)
        {
            // A null ID from the grid means no request is made and nothing is suspended. Otherwise
            // background work is suspended, the single song is posted to the pinpoint analyzer,
            // and the status display is hidden.
            string songId = this.filelist.DataGridView.GetSelectedSongIdForAnalyzeRequest();

            if (songId != null)
            {
                BackgroundAnalyzeSuspend();
                backgroundFP.Suspend();

                _pinpointAnalyzeModule.PostAnalyzeRequest(songId);

                this.HideAnalysisStatusDisplay();
            }
        }

        private void fileListContext_LookupSong_Click(object sender, EventArgs e)
        {
            // At most 99 rows may be looked up at once. With 100 or more selected, an error box is
            // shown and nothing is suspended or opened.
            if (this.filelist.DataGridView.Rows.GetRowCount(DataGridViewElementStates.Selected) > 99)
            {
                MessageBox.Show(Properties.Resources.String_Message_LookupSongExceedsTheAllowedLimit, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The selected rows are passed in row-index order rather than in selection order.
            var rows = this.filelist.DataGridView.GetSelectedRowsByIndexSort();
            // フォアグラウンド解析モジュールが運用中にForm呼び出しを行うと
            // 共有メモリにあるFPの計算データ参照時、DBAccess_Insertの同時参照が発生し、計算時間が通常より倍行くので
            // 処理を一時止める
            BackgroundAnalyzeSuspend();
            // Background work is suspended before the dialog opens, following the reason given
            // above, and resumed after it closes by the same IsSuspended check as the other
            // actions.
            backgroundFP.Suspend();
            // The dialog receives findSong as its lookup callback and the form's handle as its
            // owner; after OK the same reload-and-refresh as the property dialog follows.
            using (var songLookupForm = new LookupSongsForm(
                this._dbMaster,
                this._userSettingAccesser,
                rows,
                new ForegroundFingerprintAnalyzer.FindSongDelegate(findSong),
                this.Handle))
            {
                if (songLookupForm.ShowDialog() == DialogResult.OK)
                {
                    UpdatePlayerPanelInfoByPropertySetting();
                    this._dbMaster.SelectSnapshot(this._songSnapshot, this._songSelectParams, this._songFilterParams);
                    this.RefreshViewWithoutTargetView();
                }

            }
            if (!backgroundFP.IsSuspended)
            {
                BackgroundAnalyzeResume();
            }
            else
            {
                backgroundFP.Resume();
            }
        }

        #endregion 曲リストのコンテキストメニューの制御

        #region DataGridViewの表示アイテム設定制御

        // 曲リストビューの列表示指定初期化
        private void SetAllColumnUnvisible()
        {
            // Every grid column is hidden, including the play-status and star columns.
            foreach (DataGridViewColumn c in this.filelist.DataGridView.Columns)
            {
                c.Visible = false;
            }
        }
        /// <summary>
        /// The star image column is added, and each saved column setting is then applied: header
        /// text, width, display position and minimum width. A column is only ever made visible
        /// here, never hidden. The USER_RATING setting is applied to the star image column (minimum
        /// width 90) instead of the plain column; all others get minimum width 50 and an alignment
        /// chosen by column name.
        /// </summary>
        private void SetFileListViewColumnHeaderName()
        {
            int i = 0;

            this.filelist.DataGridView.AddStarImageColumn();
            this.filelist.DataGridView.Columns["PLAY_STATUS_IMAGE"].Frozen = false;

            DataGridViewColumn column = null;
            foreach (DisplayItemInfo info in this._userSettingAccesser.Items)
            {
                // Settings whose name matches no grid column are skipped by the null check below.
                column = this.filelist.DataGridView.Columns[info.columnName];

                if (column != null)
                {
                    if (info.columnName.Equals("USER_RATING"))
                    {
                        // 表示変更 Star列用に表示を変更
                        column = this.filelist.DataGridView.GetStarImageColumn();
                        column.HeaderText = info.columnHeaderText;
                        column.Width = info.width;
                        column.DisplayIndex = info.position;
                        if (info.visible.Equals(true))
                        {
                            column.Visible = true;
                        }

                        column.MinimumWidth = 90;
                    }
                    else
                    {
                        column.HeaderText = info.columnHeaderText;
                        column.Width = info.width;
                        column.DisplayIndex = info.position;
                        if (info.visible.Equals(true))
                        {
                            column.Visible = true;
                        }

                        column.MinimumWidth = 50;

                        // 右＆中央詰め要素 設定
                        if (info.columnName == "ALBUM_TRACK" ||
                            info.columnName == "FILE_SIZE" ||
                            info.columnName == "SAMPLE_RATE" ||
                            info.columnName == "DURATION" ||
                            info.columnName == "BIT_RATE")
                        {
                            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                        }
                        // 中央詰め要素 設定
                        else if (info.columnName == "ANALYZE_STATUS_IMAGE" ||
                            info.columnName == "ALBUM_ART_STATUS_IMAGE" ||
                            info.columnName == "AMG_TRACK_STATUS_IMAGE")
                        {
                            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
                        }
                        else
                        {
                            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                        }
                    }
                    i++;
                }
            }

            // The play-status column is moved to position 0 before being frozen; freezing a column
            // also freezes every column to its left, so at position 0 only this column is frozen.
            this.filelist.DataGridView.Columns["PLAY_STATUS_IMAGE"].DisplayIndex = 0;
            this.filelist.DataGridView.Columns["PLAY_STATUS_IMAGE"].Visible = true;
            this.filelist.DataGridView.Columns["PLAY_STATUS_IMAGE"].Frozen = true;
        }
        /// <summary>
        /// First, every column whose setting is invisible is hidden; the star column goes through
        /// VisibleStarImageColumn. Next, the remaining visible columns are renumbered 0, 1, 2 in
        /// their sorted order. Last, selected but hidden columns are made visible and appended
        /// after them. Example: visible columns at 0, 3 and 5 become 0, 1 and 2, and two newly
        /// shown columns get 3 and 4.
        /// </summary>
        private void UpdateFileListColumVisible()
        {
            DisplayItemInfo info;
            DataGridViewColumn column;

            int infoCnt = this._userSettingAccesser.Items.Count;
            for (int i = 0; i < infoCnt; i++)
            {
                info = this._userSettingAccesser.Items[i];

                if (info.visible.Equals(false))
                {
                    if (info.columnName.Equals("USER_RATING"))
                    {
                        if (info.visible.Equals(false))
                        {
                            this.filelist.DataGridView.VisibleStarImageColumn(info.visible);
                        }
                    }
                    else if (this.filelist.DataGridView.Columns[info.columnName].Visible)
                    {
                        this.filelist.DataGridView.Columns[info.columnName].Visible = info.visible;
                    }
                }
            }
            List<DisplayItemInfo> displays = this.GetNowDisplayedColumn();
            List<DisplayItemInfo> invisibles = this.GetNotDisplayedColumn();

            int j = 0;
            int displayCnt = displays.Count;
            for (int i = 0; i < displayCnt; i++)
            {
                info = displays[i];
                column = this.filelist.DataGridView.Columns[info.columnName];
                column.DisplayIndex = j;
                ++j;
            }

            int invisibleCnt = invisibles.Count;
            for (int i = 0; i < invisibleCnt; i++)
            {
                info = invisibles[i];
                column = this.filelist.DataGridView.Columns[info.columnName];
                column.Visible = true;
                column.DisplayIndex = j;
                ++j;
            }
        }
        /// <summary>
        /// One entry, holding the name and current display index, is made for each visible column,
        /// and the list is sorted with DisplayItemInfo's own comparison.
        /// </summary>
        private List<DisplayItemInfo> GetNowDisplayedColumn()
        {
            DataGridViewColumn col = null;
            List<DisplayItemInfo> displays = new List<DisplayItemInfo>();

            int colCnt = this.filelist.DataGridView.Columns.Count;
            for (int i = 0; i < colCnt; i++)
            {
                col = this.filelist.DataGridView.Columns[i];
                // 現在表示に指定されているアイテム
                if (col.Visible)
                {
                    DisplayItemInfo info = new DisplayItemInfo();
                    info.columnName = col.Name;
                    info.position = col.DisplayIndex;
                    displays.Add(info);
                }
            }

            displays.Sort();

            return displays;
        }
        /// <summary>
        /// Each user-selected item whose column is hidden is collected with its current display
        /// index. For USER_RATING, the star image column's visibility and name are used instead of
        /// the plain column.
        /// </summary>
        private List<DisplayItemInfo> GetNotDisplayedColumn()
        {
            DataGridViewColumn column = null;
            List<DisplayItemInfo> invisibles = new List<DisplayItemInfo>();

            int selItemCnt = this._userSettingAccesser.SelectedItems.Count;
            for (int i = 0; i < selItemCnt; i++)
            {
                DisplayItemInfo info = this._userSettingAccesser.SelectedItems[i];
                column = this.filelist.DataGridView.Columns[info.columnName];

                if (info.columnName.Equals("USER_RATING"))
                {
                    DataGridViewColumn starColumn = this.filelist.DataGridView.GetStarImageColumn();
                    if (!starColumn.Visible)
                    {
                        DisplayItemInfo vi = new DisplayItemInfo();
                        vi.columnName = starColumn.Name;
                        vi.position = starColumn.DisplayIndex;
                        invisibles.Add(vi);
                    }
                }
                else
                {
                    if (column.Visible.Equals(false))
                    {
                        DisplayItemInfo vi = new DisplayItemInfo();
                        vi.columnName = column.Name;
                        vi.position = column.DisplayIndex;
                        invisibles.Add(vi);
                    }
                }
            }

            invisibles.Sort();

            return invisibles;
        }
        /// <summary>
        /// 表示アイテムリストビューコンテキストメニュー処理
        /// 初期化処理
        /// </summary>
        private void contextMenuDisplayItem_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // 右クリックしたポイントを使うと、View上のどこでも表示設定メニューを出すことにう
            _displayItemContextMenuClickPoint = Control.MousePosition;

            // 可変なチェックマークを付ける
            UpdateDisplayItemSettingContextMenu();
        }
        /// <summary>
        /// _displayItemContextMenuClickPoint holds the screen position captured when the menu
        /// opened, and Point.Empty means there is none. The point is converted to grid coordinates
        /// and hit-tested, and only a column-header hit changes that column. The point is reset
        /// afterwards, so a later click without reopening the menu does nothing.
        /// </summary>
        private void contextMenuDisplayItem_Click(object sender, EventArgs e)
        {
            // 右クリックしたポイントを使うと、View上のどこでも表示設定メニューを出すことにうので、View外でメニュー表示されたケースは抜ける。
            if (_displayItemContextMenuClickPoint == Point.Empty)
            {
                return;
            }

            ToolStripMenuItem itemClicked = (ToolStripMenuItem)sender;
            int clickedColumnIndex = -1;
            string name = string.Empty;
            Point p = this.filelist.DataGridView.PointToClient(_displayItemContextMenuClickPoint);
            DataGridView.HitTestInfo hit = this.filelist.DataGridView.HitTest(p.X, p.Y);
            if (hit != null && hit.Type == DataGridViewHitTestType.ColumnHeader)
            {
                clickedColumnIndex = hit.ColumnIndex;
                name = this.filelist.DataGridView.Columns[clickedColumnIndex].Name;
                UpdateFileListViewColumn(clickedColumnIndex, itemClicked);
            }
            _displayItemContextMenuClickPoint = Point.Empty;
        }
        /// <summary>
        /// Each column menu item is tagged with its DisplayItemId. When the AMGEnabled setting is
        /// off, the track-lookup item is removed from the menu instead of being tagged.
        /// </summary>
        private void IntilaizeDisplayItemContextMenu()
        {
            this.contextMenuDisplayItem_Album.Tag = DisplayItemId.AlbumName;
            this.contextMenuDisplayItem_Artist.Tag = DisplayItemId.ArtistName;
            this.contextMenuDisplayItem_Genre.Tag = DisplayItemId.GenreName;
            this.contextMenuDisplayItem_TrackNo.Tag = DisplayItemId.TrackNumber;
            this.contextMenuDisplayItem_Publisher.Tag = DisplayItemId.Publisher;
            this.contextMenuDisplayItem_Year.Tag = DisplayItemId.Year;
            this.contextMenuDisplayItem_Size.Tag = DisplayItemId.FileSize;
            this.contextMenuDisplayItem_Comment.Tag = DisplayItemId.Comment;
            this.contextMenuDisplayItem_Duration.Tag = DisplayItemId.Duration;
            this.contextMenuDisplayItem_EncFormat.Tag = DisplayItemId.EncodeType;
            this.contextMenuDisplayItem_SamplingRate.Tag = DisplayItemId.SamplingRate;
            this.contextMenuDisplayItem_BitRate.Tag = DisplayItemId.Bitrate;
            this.contextMenuDisplayItem_Favarite.Tag = DisplayItemId.Rating;
            this.contextMenuDisplayItem_AnalysisState.Tag = DisplayItemId.AnalyzeStatus;
            this.contextMenuDisplayItem_Writter.Tag = DisplayItemId.SongWriter;
            this.contextMenuDisplayItem_Composer.Tag = DisplayItemId.Composer;
            this.contextMenuDisplayItem_FileName.Tag = DisplayItemId.FileName;
            this.contextMenuDisplayItem_FilePath.Tag = DisplayItemId.FilePath;
            this.contextMenuDisplayItem_ResistDate.Tag = DisplayItemId.RegisterdDay;
            this.contextMenuDisplayItem_FileCreatedDate.Tag = DisplayItemId.CreatedDay;
            this.contextMenuDisplayItem_AlbumArtStatus.Tag = DisplayItemId.AlbumArt;
            this.contextMenuDisplayItem_LastSyncDate.Tag = DisplayItemId.LastSyncDate;

            if (Properties.Settings.Default.AMGEnabled)
            {
                this.contextMenuDisplayItem_TrackLookupStatus.Tag = DisplayItemId.TrackLooupStatus;
            }
            else
            {
                this.contextMenuDisplayItem.Items.RemoveByKey(this.contextMenuDisplayItem_TrackLookupStatus.Name);
            }
        }
        /// <summary>
        /// Linear search of the saved items; it returns the first one with the given ID, or null
        /// when none matches.
        /// </summary>
        private DisplayItemInfo GetDisplayItemInfoByItemId(DisplayItemId itemId)
        {
            DisplayItemInfo dii = null;

            DisplayItemInfo item = null;
            int iLen = this._userSettingAccesser.Items.Count;
            for (int i = 0; i < iLen; i++)
            {
                item = this._userSettingAccesser.Items[i];
                if (item.itemId == itemId)
                {
                    dii = item;
                    break;
                }
            }

            return dii;
        }
        /// <summary>
        /// Comparison for sorting columns by display position: negative when column1 comes first,
        /// for example positions 2 and 5 give -3.
        /// </summary>
        private int _columnCompareByDisplayIndex(DataGridViewColumn column1, DataGridViewColumn column2)
        {
            return column1.DisplayIndex - column2.DisplayIndex;
        }
        #endregion
    }
}
