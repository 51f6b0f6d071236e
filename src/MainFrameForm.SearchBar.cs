/*
 * Connects the main form to the events of its file list, search panel and player view, opens
 * slideshows from three context menus, and runs the search bar. A search starts from a text change
 * or a search-type choice, which first stores the type in _inputSearchType. SetSearchColumnFilter
 * then writes the column and keyword into _songFilterParams. _songSnapshot.Refresh reads those
 * parameters, and RefreshViewWithoutTargetView redraws the lists. For a rating search the text box
 * is swapped for a star button, which sends its star count into the search text. The search-type
 * menu keeps its open state in _visibleContextMenuSearchType across the MouseDown and Closing
 * handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Music.Types;
using Zalnodor.Music.Database;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Common;
using Zalnodor.Win32;
using API = Zalnodor.Win32.Win32API;
using SearchColumn = Zalnodor.Music.Types.SearchColumn;

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        #region private Control Event Helper
        /// <summary>
        /// Subscribes form handlers to the list boxes, grid and buttons inside filelist.
        /// Subscriptions use +=, so every call adds another copy of each handler. The artist
        /// header, album header and grid header all share headerStrip_Click. Both list boxes share
        /// the same double-click and drag handlers.
        /// </summary>
        private void filelist_SetupChildControlEvent(object sender, EventArgs e)
        { 
            filelist.ArtistHeader.Click += new EventHandler(headerStrip_Click);
            filelist.AlbumHeader.Click += new EventHandler(headerStrip_Click);
            filelist.ArtistListBox.DoubleClick += new EventHandler(Playback_DoubleClick);
            filelist.ArtistListBox.QueryContinueDrag += new QueryContinueDragEventHandler(EachViewQueryContinueDrag);
            filelist.AlbumListBox.DoubleClick += new EventHandler(Playback_DoubleClick);
            filelist.AlbumListBox.QueryContinueDrag += new QueryContinueDragEventHandler(EachViewQueryContinueDrag);
            filelist.DataGridHeader.Click += new EventHandler(headerStrip_Click);
            filelist.DataGridView.CellDoubleClick += new DataGridViewCellEventHandler(fileListDataGridView_CellDoubleClick);
            filelist.DataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(fileListDataGridView_CellFormatting);
            filelist.DataGridView.CellMouseDown += new DataGridViewCellMouseEventHandler(fileListDataGridView_CellMouseDown);
            filelist.DataGridView.DragDrop += new DragEventHandler(fileListDataGridView_DragDrop);
            filelist.DataGridView.DragEnter += new DragEventHandler(fileListDataGridView_DragEnter);
            filelist.DataGridView.DragOver += new DragEventHandler(fileListDataGridView_DragOver);
            filelist.DataGridView.KeyDown += new KeyEventHandler(fileListDataGridView_KeyDown);
            filelist.DataGridView.OnColumnSorted += new IxdavoDataGridView.ColumnSortedEventHandler(fileListDataGridView_OnColumnSorted);
            filelist.DataGridView.SelectionChanged += new EventHandler(fileListDataGridView_SelectionChanged);
            filelist.ButtonLassoBackAnalysis.MouseUp += new MouseEventHandler(buttonLassoBackAnalysis_MouseClick);
            // This line assigns an image list to the button rather than subscribing to an event.
            filelist.ButtonLassoBackAnalysis.IconImageList = imgaeList_LassoBackAnalysis;
            filelist.ButtonBackgroundAnalysisSetting.MouseUp += new MouseEventHandler(buttonBackgroundAnalysisSetting_MouseClick);
        }
        /// <summary>
        /// Like the other setup methods, each call adds these subscriptions again.
        /// </summary>
        private void searchPanel_SetupChildControlEvent(object sender, EventArgs e)
        { 
            searchPanel.ButtonDeleteSearchText.Click += new EventHandler(searchBar_DeleteButton_Click);
            searchPanel.SearchText.TextChanged += new EventHandler(searchBar_SearchText_TextChanged);
            searchPanel.SelectItemList.MouseDown += new MouseEventHandler(searchBar_SelectItemList_MouseDown);
      
        }

        private void playerView_SetupChildControlEvent(object sender, EventArgs e)
        {
            // Connects album-art changes and drops, and the time bar's climax and drag
            // notifications, to player-panel handlers.
            playerView.AlbumArt.AlbumArtChange +=new IxdavoAlbumArtPictureBox.AlbumArtChangeEventHandler(playerPanel_AlbumArt_AlbumArtChange);
            playerView.AlbumArt.DragDrop += new DragEventHandler(playerPanel_AlbumArt_DragDrop);
            playerView.AlbumArt.DragEnter += new DragEventHandler(playerPanel_AlbumArt_DragEnter);
            playerView.TimeBar.OnChangedClimaxPlaybackTime += new IxdavoPlayTimeBar.ChangedClimaxPlaybackTimeEventhandler(playerPanel_TimeBar_OnChangedClimaxPlaybackTime);
            playerView.TimeBar.OnChangedClimaxTime += new IxdavoPlayTimeBar.ChangedClimaxTimeEventhandler(playerPanel_TimeBar_OnChangedClimaxTime);
            playerView.TimeBar.OnClimaxArrowButtonHovered += new IxdavoPlayTimeBar.ClimaxArrowButtonHoveredEventhandler(playerPanel_TimeBar_OnClimaxArrowButtonHovered);
            playerView.TimeBar.OnDragTimeBarChanged += new IxdavoPlayTimeBar.DragTimeBarEventhandler(playerPanel_TimeBar_OnDragTimeBarChanged);
        }
        #endregion

        private void executeProcess__Exited(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// アーティスト別「スライドショー」メニューを選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contextMenu_ArtistAlbum_SlideShow_Click(object sender, EventArgs e)
        {
            IxdavoMultiSelectableListBox listBox = this.filelist.AlbumListBox;
            // Requires exactly one selected album; with none or several selected, nothing opens.
            if (listBox.SelectedIndices.Count != 1)
            {
                return;
            }

            int selectedIndex = listBox.SelectedIndex;
            // The as cast yields null when the item is not an
            // IxdavoMultiSelectableListBoxItemData, and that case returns at the next check.
            IxdavoMultiSelectableListBoxItemData itemDta = listBox.Items[selectedIndex] as IxdavoMultiSelectableListBoxItemData;
            if (itemDta == null)
            {
                return;
            }
            
            // The displayed text of the list item is passed on as the album name.
            string albumName = itemDta.Text;
            
            // The explicit cast throws InvalidCastException if _dbMaster is not a MasterDBObject3.
            SlideshowForm.ShowDialog(this, albumName, (MasterDBObject3)this._dbMaster);
        }

        /// <summary>
        /// 曲一覧の右クリックメニューの「スライドショー」を選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fileListContext_SlidShow_Click(object sender, EventArgs e)
        {
            IxdavoDataGridView dataGridView = this.filelist.DataGridView;

            if (dataGridView.SelectedRows.Count < 1)
            {
                return;
            }

            // Takes the album only from the first entry of SelectedRows. The as cast gives null
            // when the cell holds DBNull or a non-string value, and the next check then stops.
            string albumName = dataGridView.SelectedRows[0].Cells["ALBUM_NAME"].Value as string;

            if (string.IsNullOrEmpty(albumName))
            {
                return;
            }

            SlideshowForm.ShowDialog(this, albumName, (MasterDBObject3)this._dbMaster);
        }

        /// <summary>
        /// ライブラリ・ターゲットの右クリック・メニューの「スライドショー」を選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void libraryTargetContextMenu_SlidShow_Click(object sender, EventArgs e)
        {
            uint targetID = this._selectedTargetNode.TargetID;
            string targetName = this._selectedTargetNode.Text;

            // Only a playlist node that is not a video playlist, with a nonzero ID and a non-empty
            // name, opens a slideshow. Any other node returns silently.
            if ((targetID == 0) ||
                (this._selectedTargetNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist) ||
                (this._selectedTargetNode is IxdavoLibraryTargetVideoPlaylistNode) ||
                string.IsNullOrEmpty(targetName))
            {
                return;
            }

            // This overload gets the playlist ID and name instead of an album name.
            SlideshowForm.ShowDialog(this, targetID, targetName, (MasterDBObject3)this._dbMaster);
        }

        /// <summary>
        /// キー押下イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainFrameForm_KeyDown(object sender, KeyEventArgs e)
        {
            // F5: 更新
            if (e.KeyCode == Keys.F5)
            {
                RefreshLibraryTargetViewForTargetDevice();
                // Marking the key handled keeps F5 from also going to the control's own key
                // processing.
                e.Handled = true;
            }
        }

        /// <summary>
        /// サーチボックスを編集可能にする
        /// </summary>
        public bool AllowSearchTextChangedEvent
        {
            set
            {
                _allowTextChanedEvent = value;
            }
            get
            {
                return _allowTextChanedEvent;
            }
        }
        #region SearchTypeContextMenu
        /// <summary>
        /// Toggles the search-type menu on each press. The flag stands in for the menu's open
        /// state, so a second press closes a menu the first one opened. The menu opens at (0, 20)
        /// in SelectItemList's client coordinates, just under its top edge.
        /// </summary>
        private void SearchBar_SelectItemList_MouseDown_EventHandler(object sender, MouseEventArgs e)
        {
            if (!_visibleContextMenuSearchType)
            {
                _visibleContextMenuSearchType = true;
                contextMenuSearchType.Show(this.searchPanel.SelectItemList, new Point(0,20));
            }
            else
            {
                contextMenuSearchType.Close();
                _visibleContextMenuSearchType = false;
            }
        }
        /// <summary>
        /// Keeps the flag in step when the menu closes by itself.
        /// </summary>
        private void contextMenuSearchType_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.AppClicked)
            {
                // When the closing click landed on SelectItemList itself, the flag stays true. The
                // mouse press on that control then sees true, calls Close, and sets the flag
                // false. If the flag were cleared here, that same press would reopen the menu
                // right after it closed.
                if (this.searchPanel.SelectItemList.RectangleToScreen(this.searchPanel.SelectItemList.ClientRectangle).Contains(Control.MousePosition))
                {
                    return;
                }
                else
                {
                    _visibleContextMenuSearchType = false;
                }
            }
            else
            {
                // Any other close reason, such as an item click or Escape, counts as closed.
                _visibleContextMenuSearchType = false;
            }
        }
        #endregion
        #region DisplayItem Control
        // Change Display Item When User Setting Is Changed.
        private void UpdateDisplayItemSettingContextMenu()
        {
            // Sets each display-item menu check mark from the stored visibility. IDs without a
            // matching case are skipped. If an ID appears more than once, the last entry wins.
            foreach (DisplayItemInfo item in _userSettingAccesser.Items)
            {
                switch (item.itemId)
                {
                    case DisplayItemId.AlbumName:
                        contextMenuDisplayItem_Album.Checked = item.visible;
                        break;
                    case DisplayItemId.AnalyzeStatus:
                        contextMenuDisplayItem_AnalysisState.Checked = item.visible;
                        break;
                    case DisplayItemId.ArtistName:
                        contextMenuDisplayItem_Artist.Checked = item.visible;
                        break;
                    case DisplayItemId.Bitrate:
                        contextMenuDisplayItem_BitRate.Checked = item.visible;
                        break;
                    case DisplayItemId.Comment:
                        contextMenuDisplayItem_Comment.Checked = item.visible;
                        break;
                    case DisplayItemId.Composer:
                        contextMenuDisplayItem_Composer.Checked = item.visible;
                        break;
                    case DisplayItemId.Duration:
                        contextMenuDisplayItem_Duration.Checked = item.visible;
                        break;
                    case DisplayItemId.EncodeType:
                        contextMenuDisplayItem_EncFormat.Checked = item.visible;
                        break;
                    case DisplayItemId.Rating:
                        contextMenuDisplayItem_Favarite.Checked = item.visible;
                        break;
                    case DisplayItemId.CreatedDay:
                        contextMenuDisplayItem_FileCreatedDate.Checked = item.visible;
                        break;
                    case DisplayItemId.FileName:
                        contextMenuDisplayItem_FileName.Checked = item.visible;
                        break;
                    case DisplayItemId.FilePath:
                        contextMenuDisplayItem_FilePath.Checked = item.visible;
                        break;
                    case DisplayItemId.FileSize:
                        contextMenuDisplayItem_Size.Checked = item.visible;
                        break;
                    case DisplayItemId.GenreName:
                        contextMenuDisplayItem_Genre.Checked = item.visible;
                        break;
                    case DisplayItemId.Publisher:
                        contextMenuDisplayItem_Publisher.Checked = item.visible;
                        break;
                    case DisplayItemId.RegisterdDay:
                        contextMenuDisplayItem_ResistDate.Checked = item.visible;
                        break;
                    case DisplayItemId.SamplingRate:
                        contextMenuDisplayItem_SamplingRate.Checked = item.visible;
                        break;
                    case DisplayItemId.TrackNumber:
                        contextMenuDisplayItem_TrackNo.Checked = item.visible;
                        break;
                    case DisplayItemId.SongWriter:
                        contextMenuDisplayItem_Writter.Checked = item.visible;
                        break;
                    case DisplayItemId.Year:
                        contextMenuDisplayItem_Year.Checked = item.visible;
                        break;
                    case DisplayItemId.AlbumArt:
                        contextMenuDisplayItem_AlbumArtStatus.Checked = item.visible;
                        break;
                    case DisplayItemId.LastSyncDate:
                        contextMenuDisplayItem_LastSyncDate.Checked = item.visible;
                        break;
                    case DisplayItemId.TrackLooupStatus:
                        contextMenuDisplayItem_TrackLookupStatus.Checked = item.visible;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
        #region WinForms Contorols Event
        #region SearchBar
        /// <summary>
        /// A null item leaves the icon, tooltip and focus unchanged.
        /// </summary>
        private void SetSearchTypeIcon(ToolStripMenuItem item)
        {
            if (item == null)
            {
                return;
            }
            searchPanel.SelectedItemIcon.Image = item.Image;
            searchPanel.toolTip.SetToolTip(this.searchPanel.SelectedItemIcon, item.ToolTipText);
            searchPanel.SearchText.Focus();
            // Invalidate repaints the form after the icon and tooltip change.
            this.Invalidate();
        }
                                                                                  
        private void SetSearchColumnFilter(SearchType serachType, string inputSearchText)
        {

            // Row selection is locked while the filter parameters and the grid's search flag
            // change, then unlocked at the end.
            LockRowSelection();
            // A SearchType with no case below leaves the column at SearchColumn.None.
            SearchColumn colum = SearchColumn.None;
            switch (serachType)
            {
                case SearchType.All  : colum = SearchColumn.ALL; break;

                case SearchType.Title: colum = SearchColumn.SONG_NAME; break;

                case SearchType.Artist: colum = SearchColumn.ARTIST_NAME; break;

                case SearchType.Album: colum = SearchColumn.ALBUM_NAME; break;

                case SearchType.Genre: colum = SearchColumn.GENRE_NAME; break;

                case SearchType.Year: colum = SearchColumn.YEAR; break;

                case SearchType.Rating: colum = SearchColumn.USER_RATING; break;

                default: break;

            }
            _songFilterParams.SearchColumn = colum;
            _songFilterParams.SearchKeyword = inputSearchText;
            // IsSerchText is true only for a non-empty keyword, so null and "" both count as no
            // search.
            if ((inputSearchText == null) || (inputSearchText == ""))
            {
                filelist.DataGridView.IsSerchText = false;
            }
            else
            {
                filelist.DataGridView.IsSerchText = true;
            }

            UnlockRowSelection();
        }
        /// <summary>
        /// Runs in a fixed order. The delete button state comes first, then the filter parameters,
        /// which must be set before _songSnapshot.Refresh reads them, and then the views are
        /// redrawn. The search type is the one last stored in _inputSearchType.
        /// </summary>
        private void SearchBar_SearchText_TextChanged_EventHandler(object sender, EventArgs e)
        {
            UpdateSerachTextDeleteButtonEnabled();

            SetSearchColumnFilter(this._inputSearchType, searchPanel.SearchText.Text);

            this._songSnapshot.Refresh(this._songFilterParams);
            
            RefreshViewWithoutTargetView();
        }

        private void UpdateSerachTextDeleteButtonEnabled()
        {
            // The delete button is enabled only while the box holds text.
            if ((searchPanel.SearchText.Text != "") && (searchPanel.SearchText.Text != null))
            {
                searchPanel.ButtonDeleteSearchText.Enabled = true;
            }
            else
            {
                searchPanel.ButtonDeleteSearchText.Enabled = false;
            }
            API.PeekPaintMessage();       // Repaint
        }

        private void SearchBar_DeleteButton_Click_EventHandler(object sender, EventArgs e)
        {
            // In star-rating mode the button clears the rating instead of the text. When no stars
            // are selected it does nothing and returns.
            if (searchPanel.SearchFavoriteButton.Visible)
            {
                if (searchPanel.SearchFavoriteButton.SelectedStars > 0)
                {
                    // The star count is reset to 0, and the star handler is then called directly
                    // so the search text gets the zero count.
                    searchPanel.SearchFavoriteButton.SelectedStars = 0;
                    SearchBar_SearchFavariteButton_SelectedStarChangedEventHandler(this, EventArgs.Empty);
                }
                return;
            }

            // Assigns "" only when the box holds text, so an empty box is left untouched.
            if(searchPanel.SearchText.Text != null && searchPanel.SearchText.Text != "")
                searchPanel.SearchText.Text = "";
        }
        /// <summary>
        /// Stores the new type before anything else, so later text changes search the same column.
        /// The sender is cast to ToolStripMenuItem, which throws for any other type; null passes
        /// the cast and SetSearchTypeIcon ignores it.
        /// </summary>
        private void UpdateSearchBySearchText(Object sender, SearchType searchType, bool favariteSearch)
        {
            this._inputSearchType = searchType;
            SetSearchTypeIcon((ToolStripMenuItem)sender);
            // Entering or leaving star mode clears the search text. The filter below therefore
            // reads the cleared text in those cases, and the current text otherwise.
            SearchStartRatingButtonVisible(favariteSearch);
            SetSearchColumnFilter(searchType, this.searchPanel.SearchText.Text);

            this._songSnapshot.Refresh(_songFilterParams);
            RefreshViewWithoutTargetView();
        }

        // Initialize Star Rating Button in Search Box
        private void InitilalizeSearchStarButton()
        {
            // Starts with the star button hidden and placed 4 pixels right of the text box's left
            // edge. It then takes over that spot whenever star mode is turned on.
            searchPanel.SearchFavoriteButton.Visible = false;
            searchPanel.SearchFavoriteButton.Left = searchPanel.SearchText.Bounds.Left + 4;
            searchPanel.SearchFavoriteButton.Visible = false;
            searchPanel.SearchFavoriteButton.OnSelectedChanged +=new SelectedStarChangedEventHandler(SearchBar_SearchFavariteButton_SelectedStarChangedEventHandler);
            // Clears the box and then disables the delete button to match.
            searchPanel.SearchText.Text = "";
            UpdateSerachTextDeleteButtonEnabled();

        }
        /// <summary>
        /// Acts only when the requested mode differs from the current one, judged by the star
        /// button's visibility. Calling it twice with the same value changes nothing.
        /// </summary>
        private void SearchStartRatingButtonVisible(bool visible)
        {
            if (visible)
            {
                if (searchPanel.SearchFavoriteButton.Visible.Equals(false))
                {
                    // To enter star mode, hide the text box, show the star button in its place,
                    // and clear the text. The text is cleared after the repaint call.
                    searchPanel.SearchText.Visible = false;
                    searchPanel.SearchFavoriteButton.Left = searchPanel.SearchText.Bounds.Left + 4;
                    searchPanel.SearchFavoriteButton.Visible = true;
                    API.PeekPaintMessage();
                    searchPanel.SearchText.Text = "";
                }
            }
            else
            {
                if (searchPanel.SearchFavoriteButton.Visible.Equals(true))
                {
                    // To leave star mode, clear the text and show the box again. The star button
                    // is hidden with its count reset to 0, and focus returns to the text box.
                    searchPanel.SearchText.Text = "";
                    searchPanel.SearchText.Visible = true;
                    searchPanel.SearchFavoriteButton.Visible = false;
                    searchPanel.SearchFavoriteButton.SelectedStars = 0;
                    API.PeekPaintMessage();
                    searchPanel.SearchText.Focus();
                }
            }

        }

        private void SearchBar_SearchFavariteButton_SelectedStarChangedEventHandler(object sender, EventArgs e)
        {
            // Passes the selected star count and the event arguments to the search text box. Focus
            // then returns to the box so typing continues there.
            searchPanel.SearchText.SetFarvariteStar(this.searchPanel.SearchFavoriteButton.SelectedStars, e);
            searchPanel.SearchText.Focus();
        }
        #endregion
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, when disposing is true.
            // The base class always runs so the form's own handle and resources are freed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #endregion
    }
}
