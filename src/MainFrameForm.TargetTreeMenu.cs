/*
 * Handles the library and device tree in the main window: what a selection shows, which
 * context-menu items are available, inline renames of devices and playlists, the playlist property
 * dialogs, node deletion and file cleanup for a removed device. Selecting a node writes the device
 * ID and playlist name into _songSelectParams and sets the grid's display mode. The song snapshot
 * is then reselected from those parameters and the view is refreshed, so the rename and property
 * handlers also keep _songSelectParams.PlaylistName in step with the name they store. Renames and
 * property edits update the database through _dbMaster first, and only then the node text, the
 * list title and the playback playlist name. The property handler suspends background work before
 * any dialog opens and resumes it at the end.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;

using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Lasso;
using Zalnodor.Music.File;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;

using Zalnodor.Utility;

namespace Zalnodor
{
    public partial class MainFrameForm : System.Windows.Forms.Form, IMessageFilter
    {
        /// <summary>
        /// Each node type sets the display mode and select params, plus two flags. `show` means the
        /// device info panel covers the song list and search is disabled. `background` means a
        /// device view whose file watcher, free space and sync button need refreshing when the
        /// device changes. After the switch the search is cleared and the snapshot is reselected.
        /// _selectedTargetNode is replaced last, so the device-change test can still compare
        /// against the previously selected node.
        /// </summary>
        private void LibraryTargetTreeView_AfterSelect_EventHandler(object sender, TreeViewEventArgs e)
        {
            IxdavoLibraryTargetTreeNode selectNode = e.Node as IxdavoLibraryTargetTreeNode;
            // On the very first selection there is no previous node, so the new node is used. The
            // TargetID comparison further down then finds no change and skips the device refresh
            // for that first pick.
            if (_selectedTargetNode == null)
            {
                _selectedTargetNode = selectNode;
            }

            bool show = false;
            bool background = false;
            IxdavoLibraryTargetTreeNode newSelectedNode = null;

            uint selectedTargetID = _songSelectParams.TargetDevice;
            string selectedPlaylistName = _songSelectParams.PlaylistName;

            switch (selectNode.Type)
            {
                case IxdavoLibraryTargetTreeViewNodeType.Library:
                case IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs:
                    // The mode and params are rewritten only when they differ, so reselecting the
                    // view already shown keeps them as they are. Library views always use device
                    // ID 0, and all songs use an empty playlist name.
                    if (_songSelectParams.PlaylistName != "" || filelist.DataGridView.DisplayMode != DISPLAY_MODE.LIBRARY_ALLSONGS)
                    {
                        filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_ALLSONGS;

                        _songSelectParams.TargetDevice = 0;
                        _songSelectParams.PlaylistName = "";
                    }
                    UpdateTargetFreeSpace(false);
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.MusicCategory:
                case IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory:
                    IxdavoLibraryTargetTreeViewNodeTag tag = selectNode.Tag as IxdavoLibraryTargetTreeViewNodeTag;
                    // The node's category ID is handed on as the name: the library view lists the
                    // songs of that category.
                    if (_songSelectParams.PlaylistName != (string)tag.UserData || filelist.DataGridView.DisplayMode != DISPLAY_MODE.LIBRARY_PLAYLIST)
                    {
                        filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_PLAYLIST;
                        _songSelectParams.TargetDevice = 0;
                        _songSelectParams.PlaylistName = (string)tag.UserData;
                    }
                    UpdateTargetFreeSpace(false);
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos:
                    // All-videos views use a single tab character as the playlist name. This keeps
                    // them apart from all-songs views, which use an empty name with the same
                    // device ID.
                    if (_songSelectParams.PlaylistName != "\t" || filelist.DataGridView.DisplayMode != DISPLAY_MODE.LIBRARY_ALLVIDEOS)
                    {
                        filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_ALLVIDEOS;

                        _songSelectParams.TargetDevice = 0;
                        _songSelectParams.PlaylistName = "\t";
                    }
                    UpdateTargetFreeSpace(false);
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.VideoCategory:
                    IxdavoLibraryTargetTreeViewNodeTag videoTag = selectNode.Tag as IxdavoLibraryTargetTreeViewNodeTag;
                    // A video category is selected by the node's display text, not by the tag's
                    // UserData as music categories are.
                    if (_songSelectParams.PlaylistName != selectNode.Text || filelist.DataGridView.DisplayMode != DISPLAY_MODE.LIBRARY_PLAYLIST)
                    {
                        filelist.DataGridView.DisplayMode = DISPLAY_MODE.LIBRARY_PLAYLIST;
                        _songSelectParams.TargetDevice = 0;
                        _songSelectParams.PlaylistName = selectNode.Text;
                    }
                    UpdateTargetFreeSpace(false);
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.Target:
                    // A device root node loads the device's all-songs data but sets `show`, so the
                    // info panel covers the list. A node flagged for flash update is kept for the
                    // confirmation form, which opens after the refresh.
                    filelist.DataGridView.IsAutoPlaylist = false;
                    _songSelectParams.TargetDevice = selectNode.TargetID;
                    if (_songSelectParams.PlaylistName != "" || filelist.DataGridView.DisplayMode != DISPLAY_MODE.TARGET_ALLSONGS)
                    {
                        filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_ALLSONGS;
                        _songSelectParams.PlaylistName = "";
                    }
                    show = true;
                    background = true;
                    if (selectNode.IsFlashUpdateNode == true)
                    {
                        newSelectedNode = selectNode;
                    }
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                    filelist.DataGridView.IsAutoPlaylist = false;
                    _songSelectParams.TargetDevice = selectNode.TargetID;
                    if (_songSelectParams.PlaylistName != "" || filelist.DataGridView.DisplayMode != DISPLAY_MODE.TARGET_ALLSONGS)
                    {
                        filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_ALLSONGS;
                        _songSelectParams.PlaylistName = "";
                    }
                    background = true;
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                    filelist.DataGridView.IsAutoPlaylist = false;
                    _songSelectParams.TargetDevice = selectNode.TargetID;
                    if (_songSelectParams.PlaylistName != "\t" || filelist.DataGridView.DisplayMode != DISPLAY_MODE.TARGET_ALLVIDEOS)
                    {
                        filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_ALLVIDEOS;
                        _songSelectParams.PlaylistName = "\t";
                    }
                    background = true;
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                    _songSelectParams.TargetDevice = selectNode.TargetID;
                    // IsAutoPlaylist is true only for a non-static playlist whose subtype is live
                    // update. Static playlists and every other dynamic subtype give false. For
                    // example, a dynamic playlist without live update falls to the final else
                    // branch.
                    PlaylistTypeInfo playlistInfo = this.GetTargetPlaylistType(selectNode.TargetID, selectNode.Text);
                    if (playlistInfo.PlaylistTypes == PlaylistTypes.Static)
                    {
                        filelist.DataGridView.IsAutoPlaylist = false;
                    }
                    else if (playlistInfo.PlaylistSubTypes == PlaylistSubTypes.WithLiveUpdate)
                    {
                        filelist.DataGridView.IsAutoPlaylist = true;

                    }
                    else
                    {
                        filelist.DataGridView.IsAutoPlaylist = false;
                    }

                    if (_songSelectParams.PlaylistName != selectNode.Text || filelist.DataGridView.DisplayMode != DISPLAY_MODE.TARGET_PLAYLIST)
                    {
                        filelist.DataGridView.DisplayMode = DISPLAY_MODE.TARGET_PLAYLIST;
                        _songSelectParams.PlaylistName = selectNode.Text;
                    }

                    background = true;
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.UnresistTarget:
                    // An unregistered device changes no select params, so the snapshot below is
                    // reselected with the previous device and playlist while the unregistered
                    // panel is shown.
                    show = true;
                    UpdateTargetFreeSpace(false);

                    break;
                case IxdavoLibraryTargetTreeViewNodeType.FlashUpdateTarget:
                    show = true;
                    UpdateTargetFreeSpace(false);
                    if (selectNode.IsFlashUpdateNode == true)
                    {
                        newSelectedNode = selectNode;
                    }
                    break;
            }

            // The title, the panels and the search box are reset before the snapshot is
            // reselected. The search bar's delete handler is called directly to clear any active
            // search.
            UpdateFileListViewTitleAfterSelectionChanged(selectNode);

            ShowTargetInfoPanel(selectNode, show);

            SearchBar_DeleteButton_Click_EventHandler(this, EventArgs.Empty);

            // With a panel shown, search is switched off. Otherwise search is re-enabled, and the
            // text box is shown again only while the favorite search button is hidden.
            if (show == true)
            {
                searchPanel.SearchText.Visible = false;
                searchPanel.Enabled = false;
            }
            else
            {
                searchPanel.Enabled = true;
                if (searchPanel.SearchFavoriteButton.Visible == false)
                {
                    searchPanel.SearchText.Visible = true;
                }
            }

            // Row-selection state and filters are cleared, so the new snapshot comes from
            // _songSelectParams alone, with no filter left over from the previous view.
            filelist.DataGridView.ClearRowSelectionChangingState();
            _songFilterParams.Clear();

            (_dbMaster as ISongSnapshotSelector).SelectSnapshot(_songSnapshot, _songSelectParams);
            RefreshViewWithoutTargetView(true);

            // The device refresh runs only when the device ID changed to a nonzero one and the
            // node is a device view. For example, going from a playlist on device 3 to its
            // all-songs node keeps ID 3 and skips it, while going to a playlist on device 5 runs
            // it. Library nodes have ID 0 and never trigger it.
            if (_selectedTargetNode.TargetID != selectNode.TargetID && selectNode.TargetID > 0)
            {
                if (background == true)
                {
                    UpdateTargetFileSystemWatcher();

                    UpdateTargetFreeSpace();

                    UpdateSyncButtonEnabled();
                }
            }

            UpdateCreatePlaylistMenuEnabled();

            // The flash-update confirmation opens only after the list and panels have been
            // refreshed for the new node.
            if (newSelectedNode != null)
            {
                ConfirmFalshUpdateFormDisplay(newSelectedNode);
            }

            System.Diagnostics.Debug.WriteLine(selectNode.Text);

            // Unregistered device nodes are not stored as the current node, so the next
            // selection's device comparison uses the last node that was not unregistered. Word
            // mode switches between video and song depending on the node.
            if (selectNode.Type != IxdavoLibraryTargetTreeViewNodeType.UnresistTarget)
            {
                _selectedTargetNode = selectNode;

                if (nodeIsVideo(selectNode))
                {
                    _wordModeControl.SetWordMode(WordModeControl.WordMode.Video);
                }
                else
                {
                    _wordModeControl.SetWordMode(WordModeControl.WordMode.Song);
                }
            }
            // The delayed file-list update is triggered after all the selection state above has
            // been set.
            _onAfterDelayUpdateFileListView();
        }

        /// <summary>
        /// A nested node gets "Parent - Node" as its title. For example, playlist "Road" under
        /// device "Car" gives "Car - Road". A root node uses its own text alone.
        /// </summary>
        private void UpdateFileListViewTitleAfterSelectionChanged(IxdavoLibraryTargetTreeNode node)
        {
            string title = string.Empty;

            if(node.Parent != null)
            {
                title = string.Format("{0} - {1}",node.Parent.Text, node.Text);
            }
            else
            {
                title = node.Text;
            }

            UpdateFileListViewTitle(title);
        }

        /// <summary>
        /// The menu is cancelled while the tree is waiting to update its display, and for node
        /// types that have no actions. The slide-show item is disabled first and is enabled again
        /// only for playlists that are not video playlists. Items in cancelled cases keep their
        /// previous Enabled values, since the menu does not appear.
        /// </summary>
        private void LibraryTargetContextMenu_Opening_EventHandler(object sender, CancelEventArgs e)
        {
            if (libraryTargetTreeView.IsWaitingUpdateDisplay())
            {
                e.Cancel = true;
                return;
            }

            IxdavoLibraryTargetTreeNode selectNode = libraryTargetTreeView.GetSelectedNode();

            libraryTargetContextMenu_SlidShow.Enabled = false;
            switch (selectNode.Type)
            {
                case IxdavoLibraryTargetTreeViewNodeType.Library:
                case IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs:
                case IxdavoLibraryTargetTreeViewNodeType.UnresistTarget:
                case IxdavoLibraryTargetTreeViewNodeType.FlashUpdateTarget:
                    e.Cancel = true;
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.Target:
                    // A device node flagged for flash update gets no menu, like the unregistered
                    // and flash-update device nodes.
                    if (selectNode.IsFlashUpdateNode)
                    {
                        e.Cancel = true;
                        break;
                    }
                    libraryTargetContextMenu_Rename.Enabled = true;
                    libraryTargetContextMenu_Property.Enabled = false;
                    libraryTargetContextMenu_NewPlaylist.Enabled = true;
                    libraryTargetContextMenu_NewDynamicPlaylist.Enabled = true;
                    libraryTargetContextMenu_NewVideoPlaylist.Enabled = true;

                    break;
                case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                    libraryTargetContextMenu_Rename.Enabled = false;
                    libraryTargetContextMenu_Property.Enabled = false;
                    libraryTargetContextMenu_NewPlaylist.Enabled = true;
                    libraryTargetContextMenu_NewDynamicPlaylist.Enabled = true;
                    libraryTargetContextMenu_NewVideoPlaylist.Enabled = false;
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                    {
                        libraryTargetContextMenu_Rename.Enabled = true;
                        libraryTargetContextMenu_Property.Enabled = true;
                        // A video playlist offers only new video playlists. Any other playlist
                        // offers new static and dynamic playlists, plus the slide show.
                        if (selectNode is IxdavoLibraryTargetVideoPlaylistNode)
                        {
                            libraryTargetContextMenu_NewPlaylist.Enabled = false;
                            libraryTargetContextMenu_NewDynamicPlaylist.Enabled = false;
                            libraryTargetContextMenu_NewVideoPlaylist.Enabled = true;
                        }
                        else
                        {
                            libraryTargetContextMenu_NewPlaylist.Enabled = true;
                            libraryTargetContextMenu_NewDynamicPlaylist.Enabled = true;
                            libraryTargetContextMenu_NewVideoPlaylist.Enabled = false;
                            libraryTargetContextMenu_SlidShow.Enabled = true;
                        }
                    }
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                    libraryTargetContextMenu_Rename.Enabled = false;
                    libraryTargetContextMenu_Property.Enabled = false;
                    libraryTargetContextMenu_NewPlaylist.Enabled = false;
                    libraryTargetContextMenu_NewDynamicPlaylist.Enabled = false;
                    libraryTargetContextMenu_NewVideoPlaylist.Enabled = true;
                    break;
                default:
                    e.Cancel = true;
                    break;
            }
        }

        /// <summary>
        /// Only device and playlist nodes are handled. An edit on any other node type gets no
        /// processing here.
        /// </summary>
        private void LibraryTargetTreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            IxdavoLibraryTargetTreeNode selectNode = e.Node as IxdavoLibraryTargetTreeNode;

            if (selectNode.Type == IxdavoLibraryTargetTreeViewNodeType.Target)
            {
                LibrayTargetTreeView_RenameTarget(e);
            }
            else if (selectNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
            {
                LibrayTargetTreeView_RenamePlaylist(e);
            }
        }

        private void LibrayTargetTreeView_RenameTarget(NodeLabelEditEventArgs e)
        {
            // Label is null when the user leaves the edit without changing the text, so there is
            // nothing to store.
            if (e.Label == null)
            {
                return;
            }
            IxdavoLibraryTargetTreeNode selectNode = e.Node as IxdavoLibraryTargetTreeNode;
            string oldName = selectNode.Text.Trim();
            string newName = e.Label.Trim();
            // Device names are trimmed and cut to 20 characters, then trimmed again because the
            // cut can leave a trailing space. For example, "Living Room Speaker 2" (21 characters)
            // becomes "Living Room Speaker " and then "Living Room Speaker".
            int maxLength = 20;
            if (newName.Length > maxLength)
            {
                newName = newName.Substring(0, maxLength).Trim();
            }


            // An unchanged or empty name cancels the edit, so the node keeps its old text. Only
            // the empty case shows an error.
            if (newName == oldName || newName == "")
            {
                if (newName == "")
                {
                    MessageBox.Show(Properties.Resources.String_NoTargetName,
                        this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                e.CancelEdit = true;
                return;
            }
            uint id = selectNode.TargetID;
            // The device record is looked up by ID and saved with the new name before the node
            // text changes.
            ITargetDevice changeDevice = this._dbMaster.TargetDevices[id];

            changeDevice.TargetName = newName;
            this._dbMaster.UpdateDevice(changeDevice);

            selectNode.Text = newName;

            UpdateFileListViewTitleAfterSelectionChanged(selectNode);

            UpdateTargetInfoTargetName(newName);

            // If trimming or truncation changed what was typed, the edit is cancelled. Otherwise
            // the tree would overwrite the Text just set to newName with the raw label once this
            // handler returns.
            if (e.Label != newName)
            {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Works like the device rename but applies no length limit to the name.
        /// </summary>
        private void LibrayTargetTreeView_RenamePlaylist(NodeLabelEditEventArgs e)
        {
            if (e.Label == null)
            {
                return;
            }
            IxdavoLibraryTargetTreeNode selectNode = e.Node as IxdavoLibraryTargetTreeNode;
            string oldName = selectNode.Text.Trim();
            string newName = e.Label.Trim();

            if (newName == oldName || newName == "")
            {
                if (newName == "")
                {
                    MessageBox.Show(Properties.Resources.String_AutoPlaylist_NoPlaylistName,
                        this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                e.CancelEdit = true;

                return;
            }

            // The playback playlist name is saved before the rename so that the duplicate-name
            // handler can put it back.
            string OldPlaybackPlaylistName = PlayerPanelInfo.PlaylistName;

            try
            {
                // The database rename comes first; if it throws, the node text, the title and the
                // select params stay unchanged. The playback update needs the new name followed by
                // the old one, and selectNode.Text still holds the old name at that point, which
                // is why Text is assigned only afterwards.
                this._dbMaster.RenamePlaylist(selectNode.TargetID, selectNode.Text, newName);

                PlaybackPlaylistNameChanged(selectNode.TargetID, newName, selectNode.Text);

                selectNode.Text = newName;

                UpdateFileListViewTitleAfterSelectionChanged(selectNode);

                if (e.Label != newName)
                {
                    e.CancelEdit = true;
                }

                // The select params follow the new name, so the next snapshot reselect still finds
                // this playlist.
                this._songSelectParams.PlaylistName = newName;
            }
            catch (MusicRecordException err)
            {
                // Any MusicRecordException cancels the edit, but only a duplicate name restores
                // the playback name and shows a message.
                if (err.errorType == MusicRecordException.ErrorType.RecordExists)
                {
                    PlayerPanelInfo.PlaylistName = OldPlaybackPlaylistName;

                    MessageBox.Show(
                        Properties.Resources.String_SamePlaylistNameError,
                        AssemblyInfoAccesser.ProductName,
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                e.CancelEdit = true;
            }

        }

        /// <summary>
        /// Only playlist, device and device all-songs nodes are handled. backgroundFP and
        /// background analysis are both suspended before a dialog opens, and one of them is resumed
        /// at the end. A node with the dynamic-playlist icon opens the smart-playlist dialog; any
        /// other node opens the playlist property form.
        /// </summary>
        private void LibraryTargetContextMenu_Property_Click(object sender, EventArgs e)
        {
            IxdavoLibraryTargetTreeNode selectNode = libraryTargetTreeView.GetSelectedNode();

            if (selectNode == null)
            {
                return;
            }

            if (selectNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist
                && selectNode.Type != IxdavoLibraryTargetTreeViewNodeType.Target
                && selectNode.Type != IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs
                )
            {
                return;
            }

            string playlistName = selectNode.Text;
            uint targetID = selectNode.TargetID;

            backgroundFP.Suspend();
            this.BackgroundAnalyzeSuspend();

            // The dynamic case is chosen from the node's icon, not from the playlist type lookup
            // that the selection handler uses.
            if (selectNode.ImageIconIndex == IxdavoLibraryTargetTreeViewNodeIconIndex.DynamicPlaylist)
            {
                try
                {
                    // The stored rule text is read from the playlist attribute table by playlist
                    // ID and parsed into prop. That same object is passed to the dialog and is
                    // serialized again after OK.
                    string pid = this._dbMaster.GetPlaylistID(targetID, playlistName);
                    PlaylistAttTableInfo info = this._dbMaster.GetPlaylistTableInfo(targetID, pid,
                        PlaylistAttTableColumnName.SmartPlaylist.ATT_ID, PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID);
                    SmartPlaylistProperty prop = SmartPlaylistFunction.FromString(info.STR_VALUE1);

                    using (SmartPlaylistForm dialog = new SmartPlaylistForm(AutoplaylistEditMode.Propery, prop))
                    {
                        dialog.PlaylistName = playlistName;
                        dialog.AutoCompleteDataRequested += new SmartPlaylistAutoCompleteDataRequestEventHandler(SmartPlaylist_AutoCompleteDataRequested);

                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // AutoUpdate is stored as 1 or 0 in the integer attribute, next to the
                            // serialized rules.
                            int int_value1 = prop.AutoUpdate ? 1 : 0;
                            string str_value1 = SmartPlaylistFunction.ToString(prop);
                            // With auto update off, the attribute is first written with flag 1 and
                            // the new rules. The songs the filtered view then lists are stored as
                            // the playlist's fixed members, and the final write below sets the
                            // flag to 0.
                            if (!prop.AutoUpdate)
                            {
                                this._dbMaster.SetPlaylistAtt(targetID, pid,
                                    PlaylistAttTableColumnName.SmartPlaylist.ATT_ID,
                                    PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID, new int[] { 1 }, new string[] { str_value1 });

                                List<String> songs = new List<String>();
                                using (DataView playlistView = this._dbMaster.CreateCustomFilteredView(targetID, playlistName, null, null))
                                {
                                    for (int index = 0; index < playlistView.Count; index++)
                                    {
                                        songs.Add((String)playlistView[index]["SONG_ID"]);
                                    }
                                }
                                this._dbMaster.ReplacePlaylistSong(targetID, playlistName, songs);
                            }
                            else
                            {
                                // With auto update on, the stored song list is emptied and the
                                // device's free space is refreshed.
                                this._dbMaster.ReplacePlaylistSong(targetID, playlistName, new String[] { });
                                UpdateTargetFreeSpace();
                            }
                            // This final attribute write runs for both branches and stores the
                            // real flag.
                            this._dbMaster.SetPlaylistAtt(targetID, pid,
                                   PlaylistAttTableColumnName.SmartPlaylist.ATT_ID,
                                   PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID, new int[] { int_value1 }, new string[] { str_value1 });

                            // The rename runs after the rules are saved under the old name. If the
                            // name already exists, a message is shown and playlistName keeps the
                            // old value. The tree refresh, type lookup and reselect below then use
                            // the name that actually exists.
                            if (dialog.PlaylistName != playlistName)
                            {
                                try
                                {
                                    this._dbMaster.RenamePlaylist(targetID, playlistName, dialog.PlaylistName);

                                    PlaybackPlaylistNameChanged(targetID, dialog.PlaylistName, playlistName);

                                    playlistName = dialog.PlaylistName;

                                    _songSelectParams.PlaylistName = playlistName;
                                }
                                catch (MusicRecordException err)
                                {
                                    if (err.errorType == MusicRecordException.ErrorType.RecordExists)
                                    {
                                        MessageBox.Show(
                                            Properties.Resources.String_SamePlaylistNameError, this.ProductName,
                                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                                    }
                                }
                                RefreshTargetPlaylist(targetID, playlistName);
                            }

                            // Uses the playlist's current name: the new one, or the old one if the
                            // rename was rejected.
                            PlaylistTypeInfo playlistInfo = GetTargetPlaylistType(targetID, playlistName);

                            // As in the selection handler, only the live-update subtype makes the
                            // grid treat the list as an auto playlist.
                            if (playlistInfo.PlaylistSubTypes == PlaylistSubTypes.WithLiveUpdate)
                            {
                                filelist.DataGridView.IsAutoPlaylist = true;
                            }
                            else
                            {
                                filelist.DataGridView.IsAutoPlaylist = false;
                            }
                            // Filters are cleared before the snapshot is reselected, so the list
                            // shows the edited playlist unfiltered.
                            _songFilterParams.Clear();
                            (_dbMaster as ISongSnapshotSelector).SelectSnapshot(_songSnapshot, _songSelectParams,_songFilterParams);

                            RefreshViewWithoutTargetView();

                            StopPlaybackAfterDynamincPlaylistChanged(targetID, playlistName);
                        }
                    }
                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message, this.ProductName, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            else
            {
                // The form gets the current select-param device rather than the node's targetID,
                // plus the player's volume and mute state and three callbacks for crossfade
                // preview.
                using (PlaylistPropertyForm form = new PlaylistPropertyForm(
                    this._dbMaster,
                    this._songSelectParams.TargetDevice,
                    playlistName,
                    this.playerPanel.Volume.NowVolumeValue,
                    this.playerPanel.Volume.VolumeMute,
                    new CrossfadePreviewStartCallback(CrossfadePreviewStartCallback),
                    new CrossfadePreviewVolumeChangedCallback(CrossfadePreviewVolumeCallback),
                    new CrossfadePreviewMuteChangedCallback(CrossfadePreviewMuteCallback)
                    ))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        if (!form.IsNameChaned)
                        //プレイリスト名を変更していない
                        {
                            // The name is unchanged, so only the tree icon is updated to match the
                            // playlist type: auto gives dynamic, crossfade gives crossfade, and
                            // anything else gives static.
                            TreeViewPlaylistIcon currentType = GetTargetPlaylistIcon(_songSelectParams.TargetDevice, playlistName);
                            IxdavoLibraryTargetTreeViewNodeIconIndex iconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.StaticPlaylist;
                            if (currentType == TreeViewPlaylistIcon.AutoPlaylist)
                                iconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.DynamicPlaylist;
                            else if (currentType == TreeViewPlaylistIcon.Crossfade)
                            {
                                iconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.CrossfadePlaylist;
                            }
                            this.libraryTargetTreeView.ReplacePlaylistType(targetID, playlistName, iconIndex);
                            playlistName = form.PlaylistName;

                        }
                        else
                        {
                            //プレイリスト名を変えた場合
                            RefreshTargetPlaylist(targetID, null);

                            PlaybackPlaylistNameChanged(targetID, form.PlaylistName, playlistName);

                            playlistName = form.PlaylistName;

                            _songSelectParams.PlaylistName = playlistName;
                        }
                    }
                }
            }
            // The playlist is reselected by its final name, so a rename from either dialog still
            // leaves it highlighted.
            this.libraryTargetTreeView.SelectPlaylist(targetID, playlistName);
            // This check uses selectNode's icon as read from the node.
            if (selectNode.ImageIconIndex == IxdavoLibraryTargetTreeViewNodeIconIndex.DynamicPlaylist)
            {
                filelist.DataGridView.ClearRowSelectionChangingState();
            }

            // Only one resume call is made: backgroundFP if it is still suspended, otherwise
            // background analysis.
            if (backgroundFP.IsSuspended)
            {
                backgroundFP.Resume();
            }
            else
            {
                this.BackgroundAnalyzeResume();
            }
        }

        /// <summary>
        /// BeginEdit starts an inline edit; LibraryTargetTreeView_AfterLabelEdit completes it when
        /// the user finishes.
        /// </summary>
        private void LibraryTargetContextMenu_Rename_Click(object sender, EventArgs e)
        {
            IxdavoLibraryTargetTreeNode selectNode = (IxdavoLibraryTargetTreeNode)libraryTargetTreeView.SelectedNode;
            switch (selectNode.Type)
            {
                case IxdavoLibraryTargetTreeViewNodeType.Target:
                case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                    selectNode.BeginEdit();
                    break;
            }
        }

        private void LibraryTargetContextMenu_Delete_Click(object sender, EventArgs e)
        {
            // Deletion is allowed only for playlists, devices and a device's all-songs and
            // all-videos nodes. A missing selection does nothing.
            IxdavoLibraryTargetTreeNode selectNode = (IxdavoLibraryTargetTreeNode)libraryTargetTreeView.SelectedNode;
            if (selectNode == null)
            {
                return;
            }

            if (selectNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist
                && selectNode.Type != IxdavoLibraryTargetTreeViewNodeType.Target
                && selectNode.Type != IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos
                && selectNode.Type != IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs
                )
            {
                return;
            }
            DeleteNode(selectNode);
        }

        /// <summary>
        /// Device nodes go to the device delete handler, and every other node type goes to the view
        /// delete handler.
        /// </summary>
        private void DeleteNode(IxdavoLibraryTargetTreeNode deleteNode)
        {
            if (deleteNode == null)
            {
                return;
            }

            if (deleteNode.Type == IxdavoLibraryTargetTreeViewNodeType.Target)
            {
                LibraryTargetTreeView_TargetDeleteEvenHandler(deleteNode);
            }
            else
            {
                LibraryTargetViewDeleteEventHandler(deleteNode);
            }
        }

        /// <summary>
        /// A device node shows the info panel and disables the file list. The first time the panel
        /// appears it is made visible, brought to front and repainted; later only its contents are
        /// refreshed. Unregistered and flash-update nodes hide the info panel and show the
        /// unregistered panel for that node type. Every other type re-enables the file list and
        /// hides both panels.
        /// </summary>
        private void ShowTargetInfoPanel(IxdavoLibraryTargetTreeNode selectNode, bool show)
        {
            switch (selectNode.Type)
            {
                case IxdavoLibraryTargetTreeViewNodeType.Target:
                    UnresgistTargetPanelVisibled(false, selectNode.Type);
                    if (panelTargetInfo.Visible == false)
                    {
                        SetTargetInfo(selectNode);
                        panelTargetInfo.Visible = true;
                        panelTargetInfo.BringToFront();
                        panelTargetInfo.Refresh();
                    }
                    else
                    {
                        SetTargetInfo(selectNode);
                    }
                    FileListViewPanelEnabled(false);
                    break;
                case IxdavoLibraryTargetTreeViewNodeType.UnresistTarget:
                case IxdavoLibraryTargetTreeViewNodeType.FlashUpdateTarget:
                    if (panelTargetInfo.Visible == true)
                    {
                        panelTargetInfo.Visible = false;
                    }
                    UnresgistTargetPanelVisibled(true, selectNode.Type);
                    FileListViewPanelEnabled(false);

                    break;
                default:
                    FileListViewPanelEnabled(true);
                    if (panelTargetInfo.Visible == true)
                    {
                        panelTargetInfo.Visible = false;
                    }
                    UnresgistTargetPanelVisibled(false, selectNode.Type);
                    break;
            }
        }

        private void FileListViewPanelEnabled(bool enabled)
        {
            // The assignment is skipped when the list is already in the requested state.
            if (this.filelist.Enabled == enabled)
            {
                return;
            }
            this.filelist.Enabled = enabled;
        }

        /// <summary>
        /// Deletes a device's files through the synchronizer. An empty resolved folder path ends
        /// the call with nothing done.
        /// </summary>
        private void CleanupTarget(ITargetDevice deleteDevice, bool bDeleteMusicFile)
        {
            string realPath = this._managedPathContext.GetRealPath(deleteDevice.TargetFolder);

            if (realPath == string.Empty)
            {
                return;
            }
            
            ProgressDelegate progressCore = delegate(int i, int max)
            {
                return true;
            };

            // The synchronizer holds `progress`, which calls whatever progressCore refers to at
            // call time, because the lambda captures the variable. Reassigning progressCore below
            // therefore redirects progress to the wait dialog without rebuilding the synchronizer.
            ProgressDelegate progress = delegate(int i, int max)
            {
                return progressCore(i, max);
            } ;
            
            // Write, IO and delete errors are skipped, a requested delete is approved, and any
            // other problem stops the sync.
            FileSyncCallback callback = delegate(FileSyncProblem type, string readFile, string writeFile, Exception exception)
            {
                FileSyncAnswer answer = FileSyncAnswer.Stop;
                switch (type)
                {
                    case FileSyncProblem.Write:
                    case FileSyncProblem.IOError:
                    case FileSyncProblem.DeleteError:
                        answer = FileSyncAnswer.Skip;
                        break;
                    case FileSyncProblem.Delete:
                        answer = FileSyncAnswer.Do;
                        break;
                }
                return answer;
            };

            KMEVXSynchronizer sync = new KMEVXSynchronizer(this._dbMaster, deleteDevice, progress, callback);

            // When music files are deleted, SyncDelete runs from the wait form's Shown event, so
            // the modal form is already on screen while the files are deleted. The form closes
            // itself when the deletion finishes. Otherwise only DeleteSystemFiles runs, with no
            // progress dialog.
            if (bDeleteMusicFile)
            {
                WaitModalForm frm = new WaitModalForm();
                frm.Text = ProductName;
                frm.Label.Text = Zalnodor.Properties.Resources.String_Message_Wait;
                frm.ProgressBar.Style = ProgressBarStyle.Blocks;
                frm.ProgressBar.Minimum = 0;
                frm.ProgressBar.Maximum = 100;
                frm.ProgressBar.Value = 0;
                // Maximum is set before Value, so a new total never leaves Value out of range. For
                // example, i = 40 and max = 80 shows the bar half full. DoEvents keeps the dialog
                // painting during the deletion, and returning true lets it continue.
                progressCore = delegate(int i, int max)
                {
                    frm.ProgressBar.Maximum = max;
                    frm.ProgressBar.Value = i;
                    System.Windows.Forms.Application.DoEvents();
                    return true;
                };
                frm.Shown += delegate(Object sender, EventArgs args)
                {
                    sync.SyncDelete();
                    frm.Close();
                };
                frm.ShowDialog(this);
                frm.Dispose();
            }
            else
            {
                sync.DeleteSystemFiles();
            }
        }
    }
}
