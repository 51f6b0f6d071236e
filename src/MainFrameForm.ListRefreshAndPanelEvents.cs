/*
 * Keeps the main window's song views in step with the current filter and routes menu, list and
 * player-panel events to their handlers. The refresh chain runs in a fixed order: artist list,
 * then album list, then file grid. Each list rebuild reads names from _songSnapshot, reselects the
 * names held in _songFilterParams, writes the surviving selection back and refreshes the snapshot,
 * so the next stage sees the narrowed set. The grid's row count then comes from the final
 * FilteredView. GetLookupState condenses the per-row status columns of T_SONG_MASTER into one
 * state per list entry, and PreFilterMessage filters mouse messages for the video controls and
 * redirects wheel input to the control under the cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;
using Zalnodor.Common;
using Zalnodor.Controls;
using Microsoft.Win32;
using Zalnodor.DataManager;
using Zalnodor.Music.Database;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Zalnodor.Win32;
using SounDecoder;

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>
        /// Answers the options form's query by resolving the playlist from the event's target ID
        /// and name. The flag is true only when the resolved type is Static and false for every
        /// other type.
        /// </summary>
        private void OptionSettingForm_OnCrossfadePlaylistType(StaticPlaylistTypeEventArgs e)
        {
            PlaylistTypeInfo type = GetTargetPlaylistType(e.TargetID, e.PlaylistName);

            if (type.PlaylistTypes == PlaylistTypes.Static)
            {
                e.IsStaticPlaylist = true;
            }
            else
            {
                e.IsStaticPlaylist = false;
            }
        }
        /// <summary>
        /// Sets the enabled state of the Edit menu items, and of the Property toolbar button, from
        /// the matching availability properties. While synchronous processing runs, it calls
        /// EditMenuEnabledForSynchronousProcessing(false) and returns before any item below is
        /// evaluated.
        /// </summary>
        private void EditMenu_EnableControl()
        {
            // EditMenu/ToolBarButtonの状態を反映する
            //
            // ★Copy
            #region Copy
            if (IsSynchronousProcessing)
            {
                this.EditMenuEnabledForSynchronousProcessing(false);
                return;
            }

            if (IsCopyMenuAvialable)
            {
                mainMenu_EditMenu_Copy.Enabled = true;
            }
            else
            {
                mainMenu_EditMenu_Copy.Enabled = false;
            }
            #endregion
            // ★Paste
            #region Paste
            if (IsPasteMenuAvialable)
            {
                mainMenu_EditMenu_Paste.Enabled = true;
            }
            else
            {
                mainMenu_EditMenu_Paste.Enabled = false;
            }
            #endregion


            // ★Delete
            #region Delete
            if (IsDeleteMenuAvialable)
            {
                mainMenu_EditMenu_Delete.Enabled = true;
            }
            else
            {
                mainMenu_EditMenu_Delete.Enabled = false;
            }
            #endregion
            // ★Property
            if (IsPropertyMenuAvailable)
            {
                // The Property toolbar button always takes the same enabled state as the Property
                // menu item.
                mainMenu_EditMenu_Property.Enabled = true;
                toolBar_Property.Enabled = true;
            }
            else
            {
                mainMenu_EditMenu_Property.Enabled = false;
                toolBar_Property.Enabled = false;
            }

            if (IsSelectAllMenuAvailable)
            {
                mainMenu_EditMenu_SelectAll.Enabled = true;
            }
            else
            {
                mainMenu_EditMenu_SelectAll.Enabled = false;
            }
        }
        #region IMessageFilter 実装

        /// <summary>
        /// Runs for every message in the application queue before dispatch. Returning true consumes
        /// the message so no control receives it; returning false lets it through.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            #region //QuickTime
            // Messages numbered 0x200 to 0x20E that are addressed to the video control's own
            // window are consumed here. The handle and disposal checks come first, so Handle is
            // read only on a created, undisposed control.
            if (this.videoQT != null && this.videoQT.IsHandleCreated && this.videoQT.IsDisposed == false
                && m.HWnd == this.videoQT.Handle && 0x200 <= m.Msg && m.Msg <= 0x20E)
            {
                return true;
            }
            #endregion

            #region //WindowsMediaPlayer
            // Same filter for the second video control. Both checks run before the wheel branch,
            // so a wheel message addressed to either video window is consumed and never
            // redirected.
            if (this.videoWMP != null && this.videoWMP.IsHandleCreated && this.videoWMP.IsDisposed == false
                && m.HWnd == this.videoWMP.Handle && 0x200 <= m.Msg && m.Msg <= 0x20E)
            {
                return true; //ここでswitch〜caseしてもいいけど、処理を減らすためにif(){return true;}
            }
            #endregion

            // Wheel messages are redirected to whatever supported control lies under the cursor.
            // All other messages fall through to the final return false.
            if (m.Msg == 0x20A)
            {
                // マウスホイールの処理。このWindowがアクティブでなければ何もしない。
                Form activeForm = Form.ActiveForm;
                // When another form is active, the wheel message is left alone so that form
                // handles it normally.
                if (this != activeForm)
                {
                    return false;
                }

                // スクロール対象のコントロールをチェックする。
                Control sourceControl = Control.FromHandle(m.HWnd);
                // FromHandle yields null for windows that are not WinForms controls, and such
                // messages pass through untouched.
                if (sourceControl == null)
                {
                    return false;
                }

                // スクロール対象の座標にあるコントロールを特定する。
                Control foremostControl = this;
                // The Point(int) constructor takes the low 16 bits as x and the high 16 bits as y,
                // giving the cursor's screen position carried in LParam.
                Point scrollPosition = new Point(m.LParam.ToInt32());
                Point tmpPos = this.PointToClient(scrollPosition);

                // Descends from the form through GetChildAtPoint, skipping disabled and invisible
                // children and converting the screen point into each child's client space, until
                // no deeper child is hit. For example, form, then split panel, then list box stops
                // at the list box when it has no child at that point.
                Control tmp = foremostControl;
                while ((tmp = foremostControl.GetChildAtPoint(
                    tmpPos, GetChildAtPointSkip.Disabled | GetChildAtPointSkip.Invisible)) != null)
                {
                    foremostControl = tmp;
                    tmpPos = tmp.PointToClient(scrollPosition);
                }

                // If the wheel message already targets the control under the cursor, nothing is
                // done and it dispatches normally. Otherwise it is consumed: only the four listed
                // control types get a copy sent to their own handle, and wheel input over any
                // other control is dropped.
                if (foremostControl != null && sourceControl != foremostControl)
                {
                    // Matching uses the exact runtime type name, so a subclass with a different
                    // name falls into default and loses the wheel input.
                    switch (foremostControl.GetType().Name)
                    {
                        case "IxdavoDataGridView":
                        case "IxdavoMultiSelectableListBox":
                        case "IxdavoLibraryTargetTreeView":
                        case "IxdavoVolume":
                            Message message = new Message();
                            message.Msg = m.Msg;
                            message.HWnd = foremostControl.Handle;
                            message.WParam = m.WParam;
                            message.LParam = m.LParam;
                            // SendMessage delivers synchronously, so the target handles the wheel
                            // before this filter returns true and swallows the original. WParam
                            // and LParam are narrowed to int for the call.
                            Win32.Win32API.SendMessage(message.HWnd, message.Msg, (int)message.WParam, (int)message.LParam);
                            return true;
                        default:
                            return true;
                    }
                }
                else if (foremostControl == null)
                {
                    return true;
                }
            }
            return false;
        }



        #endregion

        /// <summary>
        /// Rebuilds the artist, album and file views in that order without clearing filters. The
        /// order matters because each list rebuild may refresh the _songSnapshot that the next
        /// stage reads.
        /// </summary>
        private void RefreshViewWithoutTargetView()
        {
            RefreshArtistList(false);
            RefreshAlbumList(false);
            RefreshFileListView();
        }

        /// <summary>
        /// With isReset true, the artist and album filters are emptied and the snapshot is
        /// re-queried first. The lists below are then rebuilt from the unfiltered set and, having
        /// no guide names, end with nothing selected. With false it behaves like the parameterless
        /// overload.
        /// </summary>
        private void RefreshViewWithoutTargetView(bool isReset)
        {
            if (isReset)
            {
                this._songFilterParams.ArtistNames.Clear();
                this._songFilterParams.AlbumNames.Clear();
                this._songSnapshot.Refresh(this._songFilterParams);
            }

            RefreshArtistList(isReset);
            RefreshAlbumList(isReset);
            RefreshFileListView();
        }

        // ファイルリストエリアとアルバムリストエリアのみの更新
        private void RefreshFileListAndAlbumList()
        {
            // The artist list is left untouched, so the current artist filter stays in force while
            // albums and files are rebuilt from the snapshot.
            RefreshAlbumList(false);
            RefreshFileListView();
        }

        /// <summary>
        /// Reloads the file grid from _songSnapshot.FilteredView while keeping the user's place. It
        /// records the first visible row, clears and resizes the grid, then reapplies display mode,
        /// target ID, sort order and column layout before restoring selection state and scroll
        /// position. The row-selection state is locked before the clear and is rolled back and
        /// unlocked only after the grid is rebuilt.
        /// </summary>
        private void RefreshFileListView()
        {
            // 再リスト取得が始まったんで、タイマーは停止する。
            this.tmRefreshBGAnalyze.Enabled = false;
            // Tag is cleared together with stopping the timer, so nothing stored on the timer
            // outlives this refresh.
            this.tmRefreshBGAnalyze.Tag = null;

            // Without a data source the grid cannot be rebuilt. The stack trace is logged and the
            // refresh ends before the selection state is locked, leaving the timer stopped.
            if (this.filelist.DataGridView.DataSource == null)
            {
                ExceptionLog.Write("DataSource is null.\n{0}", new StackTrace().ToString());
                return;
            }

            // 保存しておき、フィルタ中に維持処理をしているように見せる。

            this.filelist.DataGridView.LockRowSelectionChangingState();

            string topSongId = null;

            // FirstDisplayedScrollingRowIndex is -1 when no row is displayed. The range check
            // keeps the Rows indexer below from throwing on an empty grid.
            int firstIndex = this.filelist.DataGridView.FirstDisplayedScrollingRowIndex;
            if ((0 <= firstIndex) && (firstIndex < this.filelist.DataGridView.RowCount))
            {
                var currentSrc = this.filelist.DataGridView.Rows[firstIndex];
                var currentTargetID = this.filelist.DataGridView.NowTargetID;

                // The casts require the cells to hold a string and a boxed int; a DBNull in either
                // cell would throw. topSongId later only decides whether a scroll position existed
                // to restore.
                topSongId = (string)currentSrc.Cells["SONG_ID"].Value;
                int topListSongId = (int)currentSrc.Cells["LISTSONG_ID"].Value;
            }

            // The column layout is captured before Rows.Clear and the RowCount change, and it is
            // reapplied with SetDisplayedColumnInfo once the grid is rebuilt.
            List<DisplayItemInfo> displaytInfo = this.GetDisplayedColumnInfo();

            this.filelist.DataGridView.Rows.Clear();
            // The row count equals the filtered snapshot count. With an empty view the grid has
            // zero rows and the scroll restore below does nothing.
            this.filelist.DataGridView.RowCount = this._songSnapshot.FilteredView.Count;

            // TargetDevice 0 selects the LIBRARY_* modes and any other value the TARGET_* modes.
            // Within each group the playlist name picks the mode: an empty string for all songs, a
            // single tab for all videos, and anything else for a named playlist. For example,
            // TargetDevice 3 with name "Road" gives TARGET_PLAYLIST.
            if (this._songSelectParams.TargetDevice == 0)
            {
                // デバイスの場合
                switch (this._songSelectParams.PlaylistName)
                {
                    case "":
                        this.filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_ALLSONGS;
                        break;
                    case "\t":
                        this.filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_ALLVIDEOS;
                        break;
                    default:
                        // プレイリストの場合
                        this.filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_PLAYLIST;
                        break;
                }
            }
            else
            {
                // ターゲットの場合
                switch (this._songSelectParams.PlaylistName)
                {
                    case "":
                        this.filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_ALLSONGS;
                        break;
                    case "\t":
                        this.filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_ALLVIDEOS;
                        break;
                    default:
                        // プレイリストの場合
                        this.filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_PLAYLIST;
                        break;
                }
            }
            // The column indexer returns null when no IMPORT_FOLDER column exists, so the next
            // line requires that column to be present.
            DataGridViewColumn importFolderCol = this.filelist.DataGridView.Columns["IMPORT_FOLDER"];
            importFolderCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopRight;

            // ターゲットIDを再設定
            this.UpdateNowTargetIdForFileListView();

            // ソート列情報を一度再適用
            this.SetSortedColumnToFileList();

            // ビューの行インデックス情報を更新する。
            this.filelist.DataGridView.UpdateRowIndexDictionary();

            //列の表示情報を戻す
            this.SetDisplayedColumnInfo(displaytInfo);

            //restore value
            this.filelist.DataGridView.RollbackRowSelectionChangingState();
            // Rollback runs while the lock is still held, and only then is it released. The pair
            // closes the LockRowSelectionChangingState call made before Rows.Clear.
            this.filelist.DataGridView.UnlockRowSelectionChangingState();

            // 選択している列
            if (topSongId != null)
            {
                // The scroll position is restored only if the tree selection did not change and
                // the old first index still fits the new row count. After a node change the view
                // goes to the top instead. For example, first index 40 with 30 rows after
                // filtering leaves the grid's own scroll position unchanged.
                if (!this.IsSelectedNodeChanged)
                {
                    // プレイリストを選択したままの場合は、表示位置も維持する。

                    if (firstIndex < this.filelist.DataGridView.RowCount)
                    {
                        this.filelist.DataGridView.FirstDisplayedScrollingRowIndex = firstIndex;
                    }
                }
                else if (0 < this.filelist.DataGridView.Rows.Count)
                {
                    // 表示位置を先頭に移動する。
                    this.filelist.DataGridView.FirstDisplayedScrollingRowIndex = 0;
                }
            }

            // These follow-up updates work on the new filtered view, so they run only after the
            // grid has been rebuilt.
            this.UpdatePlayerPanelDisplayForChangeFilteredView();

            // ファイル数の表示を更新する。
            this.UpdateNumberOfFilesDisplay(false);
            this.IsUpdateNumberOfFilesDisplay = true;

            // The background-analysis button state is recomputed from the database on every grid
            // refresh.
            this.UpdateLassoBackAnalysisButtonEnebled();

            this.filelist.DataGridView.Invalidate();
        }

        // アーティスト/アルバムごとの情報取得状態を求める
        private Dictionary<string/*artist_name/album_name*/, ListBoxAMGRequestState> GetLookupState(IList<string> names, string colName, string colStat)
        {
            // Names are treated as equal when they differ only in case, kana type or width. The
            // result dictionary uses the same comparer, so any such variant finds the same entry
            // and a repeated variant in names is classified once.
            CustomComparer comparer = new CustomComparer(CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth);
            Dictionary<string, ListBoxAMGRequestState> result = new Dictionary<string, ListBoxAMGRequestState>(comparer);
            // An empty name list returns the empty dictionary without touching the database.
            if (names.Count < 1)
            {
                return result;
            }

            using (System.Data.DataView view = new System.Data.DataView())
            {
                // The view is sorted on the name column so that Find can locate a matching row by
                // key. The scan below then walks consecutive rows from that index.
                view.Table = _MasterDatabaseAccessor2.GetTable(this._dbMaster, "T_SONG_MASTER");
                view.Sort = colName;

                foreach (string s in names)
                {
                    if (!result.ContainsKey(s))
                    {
                        ListBoxAMGRequestState state = ListBoxAMGRequestState.None;

                        int warn0or2 = 0;

                        int ok2 = 0;
                        int warn3 = 0;


                        // Find yields -1 when no row has the name. In that case no counter moves
                        // and the name is classified NotYet.
                        int index = view.Find(s);
                        while (0 <= index && index < view.Count)
                        {
                            var row = view[index].Row;

                            // The scan stops at the first row whose name no longer equals s under
                            // the comparer, so only the contiguous run starting at the found index
                            // is counted.
                            if (!comparer.Equals(s, (string)row[colName]))
                            {
                                break;
                            }

                            // A null in either status column counts as 0.
                            int stat = 0;
                            int trackstat = 0;
                            if (!row.IsNull(colStat))
                            {
                                stat = (int)row[colStat];
                            }

                            if (!row.IsNull("_AMG_TRK_STS"))
                            {
                                trackstat = (int)row["_AMG_TRK_STS"];
                            }

                            // Each row lands in exactly one bucket. Status 2 counts as finished
                            // and status 3 as no data; any other status defers to the track
                            // status, where 0 or 2 counts as pending and anything else as no data.
                            // For example, a null album status with track status 2 counts as
                            // pending.
                            switch (stat)
                            {
                                case 2:
                                    ok2++;
                                    break;
                                case 3:
                                    warn3++;
                                    break;
                                default:
                                    switch (trackstat)
                                    {
                                        case 0:
                                        case 2:
                                            warn0or2++;
                                            break;
                                        default:
                                            warn3++;
                                            break;
                                    }
                                    break;
                            }
                            index++;
                        }


                        // The counters combine into one state. Only finished rows gives Finished,
                        // only no-data rows gives NoData, and neither finished nor no-data rows
                        // (including no rows at all) gives NotYet; any mix gives NoFinished. For
                        // example, statuses 2, 2, 3 give ok2=2 and warn3=1, so NoFinished.
                        if ((0 < ok2) && (warn3 == 0) && (warn0or2 == 0))
                        {
                            state = ListBoxAMGRequestState.Finished;
                        }
                        else if ((0 < warn3) && (ok2 == 0) && (warn0or2 == 0))
                        {
                            state = ListBoxAMGRequestState.NoData;
                        }
                        else if ((ok2 == 0) && (warn3 == 0))
                        {
                            state = ListBoxAMGRequestState.NotYet;
                        }
                        else
                        {
                            state = ListBoxAMGRequestState.NoFinished;
                        }

                        result.Add(s, state);
                    }
                }
            }

            return result;
        }
        private Dictionary<string/*artist_name*/, ListBoxAMGRequestState> GetArtistLookupState(IList<string> names)
        {
            // Artist entries are matched on ARTIST_NAME and judged by the artist-level status
            // column.
            return this.GetLookupState(names, "ARTIST_NAME", "_AMG_ART_STS");
        }
        private Dictionary<string/*album_name*/, ListBoxAMGRequestState> GetAlbumLookupState(IList<string> names)
        {
            // Album entries are matched on ALBUM_NAME and judged by the album-level status column.
            return this.GetLookupState(names, "ALBUM_NAME", "_AMG_ALB_STS");
        }
        /// <summary>
        /// Rebuilds the artist list from _songSnapshot.ArtistNames and reselects the guide names:
        /// the current filter's artist names or, if the filter has none, the items selected before
        /// the rebuild. With isReset no guide is collected, so nothing is selected and the filter
        /// is left as it is.
        /// </summary>
        private void RefreshArtistList(bool isReset)
        {
            IList<string> artistNames = this._songSnapshot.ArtistNames;

            // artistIndex keeps the earlier top visible row: 0 on reset, or -1 when the list was
            // empty. It is used to restore the scroll position after the rebuild.
            int artistIndex = -1;
            string artistSelected = string.Empty; //→リストから消えて先頭にスライドする選択中の項目

            Dictionary<string, string> guideArtists = new Dictionary<string, string>();
            if (isReset)
            {
                if (this.filelist.ArtistListBox.Items.Count > 0)
                {
                    artistIndex = 0; // 表示される先頭
                    artistSelected = ((IxdavoMultiSelectableListBoxItemData)this.filelist.ArtistListBox.Items[artistIndex]).Text;
                }
            }
            else
            {
                if (this.filelist.ArtistListBox.Items.Count > 0)
                {
                    artistIndex = this.filelist.ArtistListBox.TopIndex;
                    artistSelected = ((IxdavoMultiSelectableListBoxItemData)this.filelist.ArtistListBox.Items[artistIndex]).Text;
                }

                foreach (string name in this._songFilterParams.ArtistNames)
                {
                    // Guide keys are upper-cased so that matching new items ignores case, while
                    // the value keeps the original spelling.
                    guideArtists[name.ToUpper()] = name;
                }
                // Falling back to the list box selection lets a selection made without a filter
                // survive the rebuild.
                if (guideArtists.Count == 0)
                {
                    foreach (IxdavoMultiSelectableListBoxItemData selected in this.filelist.ArtistListBox.SelectedItems)
                    {
                        guideArtists[selected.Text.ToUpper()] = selected.Text;
                    }
                }
            }

            this.filelist.ArtistListBox.BeginUpdate();
            this.filelist.ArtistListBox.AllowSelectedEventNotify = false;
            this.filelist.ArtistListBox.ClearItems();
            int selectedIndex = 0;
            bool isFound = false;

            // Every name in artistNames has an entry in lookup because GetLookupState adds each
            // name not already present under its comparer, so the indexer below finds a key.
            Dictionary<string, ListBoxAMGRequestState> lookup = this.GetArtistLookupState(artistNames);
            ListBoxAMGRequestState state = ListBoxAMGRequestState.None;

            foreach (string name in artistNames)
            {
                state = lookup[name];

                var item = new IxdavoMultiSelectableListBoxItemData(
                    name,
                    (int)state);

                // Items.Add returns the new item's index, and that item is selected at once when
                // its upper-cased name is in the guide set.
                selectedIndex = this.filelist.ArtistListBox.Items.Add(item);
                if (guideArtists.ContainsKey(name.ToUpper()))
                {
                    this.filelist.ArtistListBox.SelectedIndices.Add(selectedIndex);
                    isFound = true;
                }
            }

            // If guide names existed but none appear in the new list, the selection and the artist
            // filter are cleared and the snapshot is re-queried, so the album list and grid widen
            // to all artists. For example, a filter of [Ann] with Ann no longer present leaves no
            // artist selected.
            if ((guideArtists.Count != 0) && (!isFound))
            {
                this.filelist.ArtistListBox.SelectedIndices.Clear();
                this._songFilterParams.ArtistNames.Clear();
                this._songSnapshot.Refresh(this._songFilterParams);
            }
            else if (isFound)
            {
                // When some guide names survive, the filter is rewritten to exactly the selected
                // items, which drops guide names that vanished. The snapshot is then refreshed so
                // the album stage reads the narrowed set.
                int count = this.filelist.ArtistListBox.SelectedItems.Count;
                string[] artists = new string[count];
                for (int i = 0; i < count; i++)
                {
                    artists[i] = ((IxdavoMultiSelectableListBoxItemData)this.filelist.ArtistListBox.SelectedItems[i]).Text;
                }
                // TopIndex is restored only when the rebuilt list is longer than the saved index.
                if (this.filelist.ArtistListBox.Items.Count > artistIndex)
                {
                    this.filelist.ArtistListBox.TopIndex = artistIndex;
                }

                this._songFilterParams.ArtistNames.Clear();
                this._songFilterParams.ArtistNames.AddRange(artists);
                this._songSnapshot.Refresh(this._songFilterParams);
            }
            // AllowSelectedEventNotify was false for every selection change above and is turned
            // back on only after the list and the filter agree.
            this.filelist.ArtistListBox.AllowSelectedEventNotify = true;
            this.filelist.ArtistListBox.EndUpdate();

            this.UpdateIsAllArtistAlbumSelected();
        }
        /// <summary>
        /// Follows the same steps as RefreshArtistList, applied to album names, the album filter
        /// and the album status column. It returns false in every path shown.
        /// </summary>
        private bool RefreshAlbumList(bool isReset)
        {
            bool retry = false;

            IList<string> albumNames = this._songSnapshot.AlbumNames;

            int albumIndex = -1;
            string albumSelected = string.Empty; //→リストから消えて先頭にスライドする選択中の項目

            Dictionary<string, string> guideAlbums = new Dictionary<string, string>();
            if (isReset)
            {
                if (this.filelist.AlbumListBox.Items.Count > 0)
                {
                    albumIndex = 0; //表示される先頭
                    albumSelected = ((IxdavoMultiSelectableListBoxItemData)this.filelist.AlbumListBox.Items[albumIndex]).Text;
                }
            }
            else
            {
                if (this.filelist.AlbumListBox.Items.Count > 0)
                {
                    albumIndex = this.filelist.AlbumListBox.TopIndex;
                    albumSelected = ((IxdavoMultiSelectableListBoxItemData)this.filelist.AlbumListBox.Items[albumIndex]).Text;
                }

                foreach (string name in this._songFilterParams.AlbumNames)
                {
                    guideAlbums[name.ToUpper()] = name;
                }
                if (guideAlbums.Count == 0)
                {
                    foreach (IxdavoMultiSelectableListBoxItemData selected in this.filelist.AlbumListBox.SelectedItems)
                    {
                        guideAlbums[selected.Text.ToUpper()] = selected.Text;
                    }
                }
            }

            this.filelist.AlbumListBox.BeginUpdate();
            this.filelist.AlbumListBox.AllowSelectedEventNotify = false;
            this.filelist.AlbumListBox.ClearItems();
            int selectedIndex = 0;
            bool isFound = false;

            Dictionary<string, ListBoxAMGRequestState> lookup = this.GetAlbumLookupState(albumNames);
            ListBoxAMGRequestState state = ListBoxAMGRequestState.None;

            foreach (string name in albumNames)
            {
                state = lookup[name];

                IxdavoMultiSelectableListBoxItemData item = new IxdavoMultiSelectableListBoxItemData(
                        name,
                        (int)state);

                selectedIndex = this.filelist.AlbumListBox.Items.Add(item);
                if (guideAlbums.ContainsKey(name.ToUpper()))
                {
                    this.filelist.AlbumListBox.SelectedIndices.Add(selectedIndex);
                    isFound = true;
                }
            }

            // Clearing the album filter here widens the file grid to every album allowed by the
            // current artist filter.
            if ((guideAlbums.Count != 0) && (!isFound))
            {
                this.filelist.AlbumListBox.SelectedIndices.Clear();
                this._songFilterParams.AlbumNames.Clear();
                this._songSnapshot.Refresh(this._songFilterParams);
            }
            else if (isFound)
            {
                int count = this.filelist.AlbumListBox.SelectedItems.Count;
                string[] albums = new string[count];
                for (int i = 0; i < count; i++)
                {
                    albums[i] = ((IxdavoMultiSelectableListBoxItemData)this.filelist.AlbumListBox.SelectedItems[i]).Text;
                }
                if (this.filelist.AlbumListBox.Items.Count > albumIndex)
                {
                    this.filelist.AlbumListBox.TopIndex = albumIndex;
                }

                this._songFilterParams.AlbumNames.Clear();
                this._songFilterParams.AlbumNames.AddRange(albums);
                this._songSnapshot.Refresh(this._songFilterParams);
            }
            this.filelist.AlbumListBox.AllowSelectedEventNotify = true;
            this.filelist.AlbumListBox.EndUpdate();

            this.UpdateIsAllArtistAlbumSelected();
            return retry;
        }

        #region view header event handle
        /// <summary>
        /// Clicking a header focuses its view. The artist or album header selects every item in its
        /// list, while the grid header only scrolls back to the first row and leaves the row
        /// selection unchanged. The row-count check avoids setting a scroll index on an empty grid.
        /// </summary>
        private void headerStrip_Click(object sender, EventArgs e)
        {
            if (sender.Equals(this.filelist.AlbumHeader))
            {
                filelist.AlbumListBox.Select();
                filelist.AlbumListBox.SelectAll();
                return;
            }
            if (sender.Equals(this.filelist.ArtistHeader))
            {
                filelist.ArtistListBox.Select();
                filelist.ArtistListBox.SelectAll();
                return;
            }
            if (sender.Equals(this.filelist.DataGridHeader))
            {
                filelist.DataGridView.Select();
                // 選択状態は問わず先頭まで表示を戻す。
                if (this.filelist.DataGridView.Rows.Count != 0)
                {
                    filelist.DataGridView.FirstDisplayedScrollingRowIndex = 0;
                }

            }
        }
        #endregion

        #region filelistcontrol
        #region event handle
        /// <summary>
        /// Each handler in this region forwards its arguments unchanged to the matching
        /// *_EventHandler method.
        /// </summary>
        private void EachViewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            this.EachViewQueryContinueDrag_EventHandler(sender, e);
        }

        private void Playback_DoubleClick(object sender, EventArgs e)
        {
            this.Playback_DoubleClick_EventHandler(sender, e);
        }

        private void fileListContext_Favarite_Click(object sender, EventArgs e)
        {
            this.FileListContext_Favarite_Click_EventHandler(sender, e);
        }

        //******************************************
        // 以下は、Synchronize専用画面のイベントを受け取る
        //******************************************

        private void syncExcuteButton_Click(object sender, EventArgs e)
        {
            this.SyncExcuteButton_Click_EventHandler(sender, e);
        }
        #endregion
        #endregion

        #region player panel
        #region event handle
        /// <summary>
        /// FastForwardボタン押下（クリック）イベント
        /// </summary>
        private void playerPanel_ButtonForward_MouseClick(object sender, MouseEventArgs e)
        {
            // Only the left button triggers the action. The handler is subscribed to MouseUp in
            // playerPanel_SetupChildControlEvent, so fast-forward fires on release.
            if (e.Button == MouseButtons.Left)
            {
                this.playerPanel_ButtonForward_Click(sender, e);
            }
        }


        /// <summary>
        /// FastForwardボタン押下（クリック）イベント
        /// </summary>
        private void playerPanel_ButtonForward_Click(object sender, EventArgs e)
        {
            this.PlayerPanel_ButtonForward_Click_EventHandler(sender, e);
        }

        /// <summary>
        /// Previousボタン押下（クリック）イベント
        /// </summary>
        private void playerPanel_ButtonBackward_MouseClick(object sender, MouseEventArgs e)
        {
            // Right or middle button releases on the Previous button are ignored.
            if (e.Button == MouseButtons.Left)
            {
                this.playerPanel_ButtonBackward_Click(sender, e);
            }
        }
        /// <summary>
        /// Backwardボタンイベント
        /// </summary>
        private void playerPanel_ButtonBackward_Click(object sender, EventArgs e)
        {
            this.PlayerPanel_ButtonBackward_Click_EventHandler(sender, e);

        }
        /// <summary>
        /// 操作ボタン群のうちの再生ボタン、復帰ボタン押下（クリック）イベント
        /// </summary>
        private void PlayerPanel_buttonPlayPause_MouseClick(object sender, MouseEventArgs e)
        {
            // A left-button release is routed to the play/pause MouseUp handler.
            if (e.Button == MouseButtons.Left)
            {
                this.playerPanel_ButtonPlayPause_MouseUp(sender, e);
            }
        }

        /// <summary>
        /// Play and Pauseボタンイベント
        /// </summary>
        private void playerPanel_ButtonPlayPause_MouseUp(object sender, MouseEventArgs e)
        {
            this.PlayerPanel_ButtonPlayPause_MouseUp_EventHandler(sender, e);
        }

        /// <summary>
        /// 検索対象のアイテムを選択するドロップダウントグルボタンが押下された。
        /// </summary>
        private void searchBar_SelectItemList_MouseDown(object sender, MouseEventArgs e)
        {
            // Presses of any other button return early, so only the left button opens the item
            // drop-down.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            this.SearchBar_SelectItemList_MouseDown_EventHandler(sender, e);
        }


        /// <summary>
        /// 検索対象文字列入力開始イベント
        /// </summary>
        private void searchBar_SearchText_TextChanged(object sender, EventArgs e)
        {
            this.SearchBar_SearchText_TextChanged_EventHandler(sender, e);
        }

        /// <summary>
        /// ShowSongボタンが押下された。
        /// </summary>
        private void playerPanel_ButtonShowSong_MouseClick(object sender, MouseEventArgs e)
        {
            // A left-button release on ShowSong goes through buttonShowSong_Click, the same path a
            // plain Click uses.
            if (e.Button == MouseButtons.Left)
            {
                this.buttonShowSong_Click(sender, e);
            }
        }
        private void buttonShowSong_Click(object sender, EventArgs e)
        {
            this.BbuttonShowSong_Click_EventHandler(sender, e);
        }
        //************************************
        //  ボリューム
        //************************************

        /// <summary>
        /// ボリュームチェンジイベント
        /// </summary>
        private void playerPanel_Volume_OnVolumeChanged(object sender, VolumeChangedEvent volumeChanged)
        {
            this.PlayerPanel_Volume_OnVolumeChanged_EventHandler(sender, volumeChanged);
        }

        /// <summary>
        /// ボリュームのミュートが変更されたときに呼ばれる。
        /// </summary>
        private void playerPanel_Volume_MuteChanged(object sender, VolumeMuteEventArgs e)
        {
            this.PlayerPanel_Volume_MuteChanged_EventHandler(sender, e);
        }

        #endregion
        //************************************
        //  シークバー
        //************************************

        /// <summary>
        /// Climaxのドラッグ中の移動後座標が変更された時に呼ばれるハンドラ。
        /// </summary>
        private void playerPanel_TimeBar_OnChangedClimaxPlaybackTime(object sender, Zalnodor.Controls.ChangedClimaxPlaybackTimeEventArgs e)
        {
            // The time-bar handlers below forward climax and drag events unchanged to their
            // *_EventHandler methods.
            this.PlayerPanel_TimeBar_OnChangedClimaxPlaybackTime_EventHandler(sender, e);
        }

        /// <summary>
        /// ClimaxにあるTIME矢印ボタンがHoverした時に呼ばれるハンドラ。
        /// </summary>
        private void playerPanel_TimeBar_OnClimaxArrowButtonHovered(object sender, Zalnodor.Controls.ClimaxPositionGaugeHoverEventArgs e)
        {
            this.PlayerPanel_TimeBar_OnClimaxArrowButtonHovered_EventHandler(sender, e);
        }

        /// <summary>
        /// Climaxのオフセット値が変更された時に呼ばれるハンドラ。
        /// </summary>
        private void playerPanel_TimeBar_OnChangedClimaxTime(object sender, Zalnodor.Controls.ChangedClimaxTimeEventArgs e)
        {
            this.PlayerPanel_TimeBar_OnChangedClimaxTime_EventHandler(sender, e);
        }

        /// <summary>
        /// ドラッグ中のシークバー上の位置が変更された時に呼ばれるハンドラ。
        /// </summary>
        private void playerPanel_TimeBar_OnDragTimeBarChanged(object sender, Zalnodor.Controls.DragTimeBarEventArgs e)
        {
            this.PlayerPanel_TimeBar_OnDragTimeBarChanged_EventHandler(sender, e);
        }
        #endregion
        //************************************
        //  アルバムジャケット
        //************************************
        #region ドラッグアンドドロップ

        /// <summary>
        /// アルバムジャケットエリアにファイルがドロップされた時のイベント
        /// </summary>
        /// <param name="sender">this.playerControlPanel.AlbumArt</param>
        private void playerPanel_AlbumArt_DragDrop(object sender, DragEventArgs e)
        {
            this.PlayerPanel_AlbumArt_DragDrop_EventHandler(sender, e);

        }


        /// <summary>
        /// アルバムジャケットへのドラッグ制御
        /// </summary>
        /// <param name="sender">this.playerControlPanel.AlbumArt</param>
        private void playerPanel_AlbumArt_DragEnter(object sender, DragEventArgs e)
        {
            this.PlayerPanel_AlbumArt_DragEnter_EventHandler(sender, e);
        }

        /// <summary>
        /// アルバムアートエリアのドラッグアンドドロップ終了した時のイベントを処理する。
        /// </summary>
        private void playerPanel_AlbumArt_AlbumArtChange(object sender, EventArgs e)
        {
            this.PlayerPanel_AlbumArt__AlbumArtChange_EventHandler(sender, e);
        }
        #endregion

        /// <summary>
        /// 視聴ウィンドウのモード切替が変更された時に呼ばれる。
        /// </summary>
        private void playerPanel_ButtonZapPlaybackChange_CheckedChange(object sender, EventArgs e)
        {
            this.playerPanel_ButtonZapPlaybackChange_CheckedChange_EventHandler(sender, e);
        }

        #region SearchBar

        /// <summary>
        /// 検索文字列削除ボタン
        /// </summary>
        private void searchBar_DeleteButton_Click(object sender, EventArgs e)
        {
            this.SearchBar_DeleteButton_Click_EventHandler(sender, e);
        }
        #endregion

        #region FileListDataGridView
        /// <summary>
        /// ファイルリスト画面でDoubleClick場合にEnterの動作と同じ処理
        /// </summary>
        private void fileListDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            this.FileListDataGridView_CellDoubleClick_EventHandler(sender, e);
        }
        /// <summary>
        /// マウスダウンイベントのハンドラメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileListDataGridView_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            this.FileListDataGridView_CellMouseDown_EventHandler(sender, e);
        }

        private void fileListDataGridView_DragOver(object sender, DragEventArgs e)
        {
            this.FileListDataGridView_DragOver_EventHandler(sender, e);
        }


        private void fileListDataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            this.FileListDataGridView_CellFormatting_EventHandler(sender, e);
        }

        private void fileListDataGridView_DragEnter(object sender, DragEventArgs e)
        {
            this.FileListDataGridView_DragEnter_EventHandler(sender, e);
        }

        /// <summary>
        /// キーダウン時のハンドラメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileListDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            this.FileListDataGridView_KeyDown_EventHadler(sender, e);
        }

        private void fileListDataGridView_OnColumnSorted(object sender, EventArgs e)
        {
            this.FileListDataGridView_OnColumnSorted_EventHandler(sender, e);
        }

        private void fileListDataGridView_SelectionChanged(object sender, EventArgs e)
        {
            this.FileListDataGridView_SelectionChanged_EventHandler(sender, e);
        }

        private void fileListDataGridView_DragDrop(object sender, DragEventArgs e)
        {
            this.FileListDataGridView_DragDrop_EventHandler(sender, e);
        }
        #endregion

        /// <summary>
        /// BACKGROUND ANALYSISボタン押下（クリック）イベント
        /// </summary>
        private void buttonLassoBackAnalysis_Click(object sender, EventArgs e)
        {
            this.ButtonLassoBackAnalysis_Click_EventHandler(sender, e);
        }

        private void buttonLassoBackAnalysis_MouseClick(object sender, MouseEventArgs e)
        {
            // Uses the same left-button filter as the player buttons; the action itself runs
            // through buttonLassoBackAnalysis_Click.
            if (e.Button == MouseButtons.Left)
            {
                this.buttonLassoBackAnalysis_Click(sender, e);
            }
        }

        #region ContextMenu_ArtistAlbum

        /// <summary>
        /// ArtistListBox/AlbumList 右クリックでコンテキスト表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextMenu_ArtistAlbum_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.ContextMenu_ArtistAlbum_Opening_EventHandler(sender, e);
        }

        /// <summary>
        /// ArtistListBox/AlbumList コンテキストメニューから プロパティ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextMenu_ArtistAlbum_Property_Click(object sender, EventArgs e)
        {
            this.ContextMenu_ArtistAlbum_Property_Click_EventHandler(sender, e);
        }

        /// <summary>
        /// ArtistListBox/AlbumList コンテキストメニューから Lookup Song
        /// </summary>
        private void contextMenu_ArtistAlbum_LookupSong_Click(object sender, EventArgs e)
        {
            contextMenu_ArtistAlbum_LookupSong_Click_EventHandler(sender, e);
        }

        /// <summary>
        /// Enables the background-analysis button only when T_SONG_MASTER has at least one row with
        /// track status 0 and encoding mp3, m4a, wma, flac or wav. With no such rows, or an empty
        /// table, the button is disabled.
        /// </summary>
        private void UpdateLassoBackAnalysisButtonEnebled()
        {
            bool enebled = false;

            // The master database lock is held only across the table read and the Select, and it
            // is released in finally even if Select throws. A null lock object is tolerated.
            IDisposable locked = this._dbMaster.Lock();
            try
            {
                DataTable table = _MasterDatabaseAccessor2.GetTable(this._dbMaster, "T_SONG_MASTER");
                DataRow[] array = table.Select("_AMG_TRK_STS = 0 and (ENC_TYPE='mp3' or ENC_TYPE='m4a' or ENC_TYPE='wma' or ENC_TYPE='flac' or ENC_TYPE='wav')");
                enebled = (0 < array.Length);
            }
            finally
            {
                if (locked != null)
                {
                    locked.Dispose();
                }
            }
            // Enabled is written only when it differs from the computed value.
            if (this.filelist.ButtonLassoBackAnalysis.Enabled != enebled)
            {
                this.filelist.ButtonLassoBackAnalysis.Enabled = enebled;
            }
        }
        #endregion

        #region BackAnalysisSetting
        /// <summary>
        /// ButtonBackAnalysissettingボタン押下（マウスクリック）イベント
        /// </summary>
        private void buttonBackgroundAnalysisSetting_MouseClick(object sender, MouseEventArgs e)
        {
            // Unlike the other MouseClick handlers in this file, this one forwards every mouse
            // button, not only the left.
            this.ButtonBackgroundAnalysisSetting_MouseClick_EventHandler(sender, e);
        }

        /// <summary>
        /// ContextMenuのBack Analysis Setting
        /// </summary>
        private void contextMenu_BackAnalysisSetting_Click(object sender, EventArgs e)
        {
            this.ContextMenu_BackAnalysisSetting_Click(sender, e);
        }

        #endregion

        #region 登録済み製品チェック

        /// <summary>
        /// デバイスが登録対象の製品かチェックする
        /// </summary>
        private Boolean IsRegisterdProduct(Music.Types.ITargetDevice target)
        {
            // The product code from the target's extended info is compared with
            // C_RegisterdProductForDevice. A null or empty code is first replaced by the fixed
            // default, so targets without a code compare as that default.
            Zalnodor.Music.Types.TargetExtendInfo extendInfo = TargetExtendInfo.GetTargetExtendInfo(target);

            string registerdProduct = extendInfo.RegisterdProduct;
            if (string.IsNullOrEmpty(registerdProduct))
            {
                registerdProduct = "KME3";
            }

            if (registerdProduct == C_RegisterdProductForDevice)
            {
                return true;
            }

            return false;

        }
        #endregion

        #region SearchBar

        private void searchBar_Condition_All_Click(object sender, EventArgs e)
        {
            // Each condition item re-runs the search from the current search text with its own
            // SearchType. Only Favorite passes Rating with the flag true; all the others pass
            // false.
            this.UpdateSearchBySearchText(sender, Common.SearchType.All, false);

        }

        private void searchBar_Condition_Title_Click(object sender, EventArgs e)
        {
            this.UpdateSearchBySearchText(sender, Common.SearchType.Title, false);
        }

        private void searchBar_Condition_Artist_Click(object sender, EventArgs e)
        {
            this.UpdateSearchBySearchText(sender, Common.SearchType.Artist, false);
        }

        private void searchBar_Condition_Album_Click(object sender, EventArgs e)
        {
            this.UpdateSearchBySearchText(sender, Common.SearchType.Album, false);
        }

        private void searchBar_Condition_Genre_Click(object sender, EventArgs e)
        {
            this.UpdateSearchBySearchText(sender, Common.SearchType.Genre, false);
        }

        private void searchBar_Condition_Year_Click(object sender, EventArgs e)
        {
            this.UpdateSearchBySearchText(sender, Common.SearchType.Year, false);
        }

        private void searchBar_Condition_Favorite_Click(object sender, EventArgs e)
        {
            this.UpdateSearchBySearchText(sender, Common.SearchType.Rating, true);
        }
        #endregion

        #region PlayerPanel
        /// <summary>
        /// Wires the player panel's child controls to this form. The three transport buttons and
        /// ShowSong act on MouseUp through the left-button filters above. Each call adds another
        /// subscription, so calling it twice would make every handler run twice per event.
        /// </summary>
        private void playerPanel_SetupChildControlEvent(object sender, EventArgs e)
        {
            this.playerPanel.ButtonBackward.MouseUp += new MouseEventHandler(playerPanel_ButtonBackward_MouseClick);
            this.playerPanel.ButtonPlayPause.MouseUp += new MouseEventHandler(PlayerPanel_buttonPlayPause_MouseClick);
            this.playerPanel.ButtonForward.MouseUp += new MouseEventHandler(playerPanel_ButtonForward_MouseClick);
            this.playerPanel.ButtonZapPlaybackChange.CheckedChange += new IxdavoImageButton.CheckedChangeEventHandler(playerPanel_ButtonZapPlaybackChange_CheckedChange);
            this.playerPanel.ButtonShowSong.MouseUp += new MouseEventHandler(playerPanel_ButtonShowSong_MouseClick);
            this.playerPanel.Volume.MuteChanged += new Zalnodor.Controls.IxdavoVolume.VolumeMuteChangedEventhandler(playerPanel_Volume_MuteChanged);
            this.playerPanel.Volume.OnVolumeChanged += new IxdavoVolume.VolumeChangedEventHandler(playerPanel_Volume_OnVolumeChanged);
        }

        #endregion
    }
}
