/*
 * Handles drops onto the left navigation tree and drives the media player panel. A drop is routed
 * by the data formats it carries. File drops become a playlist import, or a file import with
 * background work suspended around it. Tree-node drags copy the file list, a category or another
 * playlist into the drop target. Artist, album or song-ID drags add songs only to a playlist node
 * with a nonzero target ID. The player part builds the optional video controls, subscribes to
 * MusicPlayer events so the play button, tooltip and time bar follow its state, and turns time-bar
 * and context-menu actions into ChangeZapTime and SeekPosition calls plus database writes.
 */
#region Using Directives

using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Xml.XPath;
using AxWMPLib;
using System.ComponentModel;

using AMG.Lasso;

using Zalnodor.Controls;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Zalnodor.Music;
using Zalnodor.Properties;
using Zalnodor.Common;
using Zalnodor.DataManager;

using Zalnodor.Win32;


#endregion // Using Directives

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        #region Private Methods
        #region Left-cpml Navigator property and Events
        /// <summary>
        /// Adds the dragged data to the target of dropNode, and passes isPaste only to
        /// CopyPlaylistToCurrentTarget. The branches are tested in order, so data that carries
        /// FileDrop is handled as files even if it also carries other formats. Within the tree-node
        /// branch the first matching node type wins. The file and tree-node branches read
        /// dropNode.TargetID with no null check, so callers must pass a node for those drops; the
        /// later branches test dropNode themselves.
        /// </summary>
        void DropToLibraryTargetView(
            IxdavoLibraryTargetTreeNode dropNode, IDataObject dropDataObject, bool isPaste)
        {
            if (dropDataObject.GetDataPresent(DataFormats.FileDrop))
            {
                // A playlist drop imports only the first file name and returns at once, so the
                // other dropped files are not imported and no regular file import runs.
                if (IsPlaylistFile(dropDataObject))
                {
                    string[] fileNames = dropDataObject.GetData(DataFormats.FileDrop) as string[];
                    if (fileNames != null && fileNames.Length > 0)
                    {
                        // The playlist is imported into the drop node's target, found by its
                        // TargetID.
                        AsyncImportPlaylist(dropNode.TargetID, fileNames[0]);
                    }
                    return;
                }

                // This direct cast, unlike the as-cast above, throws if the FileDrop data is not a
                // string array.
                string[] paths = (string[])dropDataObject.GetData(DataFormats.FileDrop);
                // Both backgroundFP and background analysis are suspended before FileImportExecute
                // runs, so neither is active while the files are imported.
                backgroundFP.Suspend();
                this.BackgroundAnalyzeSuspend();

                FileImportExecute(paths, true, 0, null);

                // Only one of the two is resumed afterwards. If backgroundFP still reports
                // suspended, it alone is resumed; otherwise background analysis is resumed.
                if (backgroundFP.IsSuspended)
                {
                    backgroundFP.Resume();
                }
                else
                {
                    this.BackgroundAnalyzeResume();
                }
            }
            else if (dropDataObject.GetDataPresent(DragDropDataFormats.LibraryTargetDragNode))
            {
                // The dragged node comes from the drop data rather than the tree selection. If the
                // as-cast yields null, every node-type test below fails and control reaches the
                // playlist-copy branch at the end.
                IxdavoLibraryTargetTreeNode dragNode = dropDataObject.GetData(DragDropDataFormats.LibraryTargetDragNode) as IxdavoLibraryTargetTreeNode;
                // The unboxing cast needs a UInt32 under TargetId in the same data object; if the
                // format is absent, GetData returns null and the cast throws.
                UInt32 fromTargetID = (UInt32)dropDataObject.GetData(DragDropDataFormats.TargetId);

                // Drag and Drop All songs into a play list
                if (dragNode != null
                    && (dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs ||
                    dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos))
                {
                    // Copying the whole library needs three things: a target that accepts playlist
                    // drops, the same video or music kind on both nodes, and at least one row in
                    // the file list. For example, dragging All Videos onto a music playlist fails
                    // the nodeIsVideo comparison and nothing happens.
                    if (IsAllowDropToPlaylist(dropNode) && nodeIsVideo(dragNode) == nodeIsVideo(dropNode)
                        && filelist.DataGridView.Rows.Count > 0)
                    {
                        // The prompt starts as the all-songs text and is swapped for the
                        // all-videos text when the dragged node is a video node.
                        string confirmAddOperationText = Resources.String_AllSongsCopy_IsOk;

                        if (nodeIsVideo(dragNode))
                        {
                            confirmAddOperationText = Resources.String_AllVideosCopy_IsOk;
                        }
                        // Button2 is the default, so pressing Enter answers No and the bulk copy
                        // needs an explicit Yes.
                        if (MessageBox.Show(confirmAddOperationText, this.ProductName,
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2)
                            == DialogResult.Yes)
                        {
                            Win32API.PeekPaintMessage();
                            // The IDs added are those returned by the file list grid, not ones
                            // read from the dragged node itself.
                            string[] songIDs = filelist.DataGridView.GetSongIds();
                            AddSongsToPlaylistForTarget(dropNode.TargetID, dropNode.Text, songIDs);
                        }
                    }
                }
                else if (dragNode != null
                    && (dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.MusicCategory
                    || dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory))
                {
                    // The tag holds the category ID in UserData; the as-cast gives null when
                    // UserData is not a string.
                    IxdavoLibraryTargetTreeViewNodeTag dragTag = (IxdavoLibraryTargetTreeViewNodeTag)dragNode.Tag;

                    string categoryId = dragTag.UserData as string;
                    string[] songIDs = filelist.DataGridView.GetSongIds();
                    // Music and detail music categories add the grid's song IDs under the category
                    // as songs, with the category's display text as its name; the video branch
                    // below differs only in passing PlaylistContentsKind.Video.
                    AddKewordToTarget(dropNode.TargetID, categoryId, dragNode.Text, songIDs, true, PlaylistContentsKind.Song);
                }
                else if (dragNode != null
                    && dragNode.Type == IxdavoLibraryTargetTreeViewNodeType.VideoCategory)
                {
                    IxdavoLibraryTargetTreeViewNodeTag dragTag = (IxdavoLibraryTargetTreeViewNodeTag)dragNode.Tag;

                    string categoryId = dragTag.UserData as string;
                    string[] songIDs = filelist.DataGridView.GetSongIds();
                    // Same as the music category case, but the contents are added as
                    // PlaylistContentsKind.Video.
                    AddKewordToTarget(dropNode.TargetID, categoryId, dragNode.Text, songIDs, true, PlaylistContentsKind.Video);
                }
                else
                {
                    // Drag and Drop a play list into another play list
                    string selectPlaylist = (string)dropDataObject.GetData(DragDropDataFormats.TargetPlaylist);
                    // The playlist name is looked up in the source target using the playlist key
                    // from the drag, then copied from fromTargetID into the drop node's target.
                    string playlist = _dbMaster.GetPlaylistName(fromTargetID, selectPlaylist);
                    CopyPlaylistToCurrentTarget(dropNode.TargetID, fromTargetID, playlist, isPaste);
                }
            }
            // Group画面からの転送
            else if (dropDataObject.GetDataPresent(DragDropDataFormats.ArtistName))
            {
                // Artist drags carry a DragDropDataArtistAlbum with the source target ID, the
                // artist name and the playlist name.
                DragDropDataArtistAlbum dragData = (DragDropDataArtistAlbum)dropDataObject.GetData(DragDropDataFormats.ArtistName);
                string targetName = string.Empty;

                // ドロップ先が存在しない場合もしくはドロップ先が固定ターゲット以外のターゲットの場合
                if (dropNode == null
                    || dropNode.TargetID == 0
                    || dropNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist)
                {
                    // Reached when there is no drop node, its TargetID is 0, or it is not a
                    // playlist node; the drop is ignored with no change.
                    return;
                }

                if (dropDataObject.GetDataPresent(Music.Types.DragDropDataFormats.IsVideo))
                {
                    //一覧がビデオのときはドロップはビデオのみ，それが反映されたプレイリストを作成する
                    bool isVideo = (bool)dropDataObject.GetData(Music.Types.DragDropDataFormats.IsVideo);
                }
                else//一覧が音楽・空のとき→選択状態がビデオカテゴリならドロップはビデオのみ，それが反映されたプレイリストを作成する
                {
                    bool isVideo = nodeIsVideo(_selectedTargetNode);
                }

                targetName = dropNode.Text;
                // All songs of the dragged artist in the source target and playlist are added to
                // the drop playlist, under the drop node's text as its name.
                AddArtistSongsToTarget(
                    dropNode.TargetID,
                    targetName,
                    dragData.TaregetID,
                    dragData.ArtistName,
                    dragData.PlaylistName);

                // When the changed playlist is the selected node, the song snapshot is queried
                // again with the current select and filter parameters and the file list is
                // redrawn, so the added songs appear.
                if (dropNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist
                    && dropNode.IsSelected)
                {
                    _dbMaster.SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                    RefreshFileListView();
                }
            }
            // Group画面からの転送
            else if (dropDataObject.GetDataPresent(DragDropDataFormats.AlbumName))
            {
                // Album drags carry the same DragDropDataArtistAlbum structure; here the album
                // name picks the songs.
                DragDropDataArtistAlbum dragData = (DragDropDataArtistAlbum)dropDataObject.GetData(DragDropDataFormats.AlbumName);
                string targetName = string.Empty;

                // ドロップ先が存在しない場合もしくはドロップ先が固定ターゲット以外のターゲットの場合
                if (dropNode == null
                    || dropNode.TargetID == 0
                    || dropNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist)
                {
                    return;
                }

                if (dropDataObject.GetDataPresent(Music.Types.DragDropDataFormats.IsVideo))
                {
                    //一覧がビデオのときはドロップはビデオのみ，それが反映されたプレイリストを作成する
                    bool isVideo = (bool)dropDataObject.GetData(Music.Types.DragDropDataFormats.IsVideo);
                }
                else//一覧が音楽・空のとき→選択状態がビデオカテゴリならドロップはビデオのみ，それが反映されたプレイリストを作成する
                {
                    bool isVideo = nodeIsVideo(_selectedTargetNode);
                }

                targetName = dropNode.Text;
                // Adds the dragged album's songs from the source target and playlist to the drop
                // playlist.
                AddAlbumSongsToTarget(
                    dropNode.TargetID,
                    targetName,
                    dragData.TaregetID,
                    dragData.AlbumName,
                    dragData.PlaylistName);

                // The same refresh as the artist branch: it runs only if the drop playlist is the
                // selected node.
                if (dropNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist
                    && dropNode.IsSelected)
                {
                    _dbMaster.SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                    RefreshFileListView();
                }
            }
            // Group画面表示中にLibaryやTargetなどに表示されているSong・Albumからの転送
            else if (dropDataObject.GetDataPresent(DragDropDataFormats.SongID)
                && dropDataObject.GetDataPresent(DragDropDataFormats.TargetId))
            {
                // This branch needs both the SongID and TargetId formats, as checked above. The
                // song IDs must be a string array and the target ID a boxed uint.
                string[] songIdList = (string[])dropDataObject.GetData(DragDropDataFormats.SongID);
                uint songTargetId = (uint)dropDataObject.GetData(DragDropDataFormats.TargetId);
                string targetName = string.Empty;

                // ドロップ先が存在しない場合もしくはドロップ先が固定ターゲット以外のターゲットの場合
                if (dropNode == null
                    || dropNode.TargetID == 0
                    || dropNode.Type != IxdavoLibraryTargetTreeViewNodeType.Playlist)
                {
                    return;
                }

                if (dropDataObject.GetDataPresent(Music.Types.DragDropDataFormats.IsVideo))
                {
                    //一覧がビデオのときはドロップはビデオのみ，それが反映されたプレイリストを作成する
                    bool isVideo = (bool)dropDataObject.GetData(Music.Types.DragDropDataFormats.IsVideo);
                }
                else//一覧が音楽・空のとき→選択状態がビデオカテゴリならドロップはビデオのみ，それが反映されたプレイリストを作成する
                {
                    bool isVideo = nodeIsVideo(_selectedTargetNode);
                }

                targetName = dropNode.Text;
                // The song IDs are added as they are to the drop playlist, named by the node's
                // text.
                AddSongsToPlaylistForTarget(dropNode.TargetID, targetName, songIdList);

                // 現在ソングリストが再表示中のノードだった場合
                if (dropNode == this.libraryTargetTreeView.GetSelectedNode())
                {
                    // 絞り込み条件をクリアして表示
                    _songFilterParams.Clear();
                    // Unlike the artist and album branches, the filter is cleared before the
                    // query, so the whole playlist is listed after the drop.
                    _dbMaster.SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);

                    // This refresh leaves the target tree as it is, unlike RefreshFileListView in
                    // the branches above.
                    RefreshViewWithoutTargetView();
                }
            }
        }

        /// <summary>
        /// Only left-button double clicks are forwarded, so right or middle double clicks never
        /// start playback.
        /// </summary>
        private void libraryTargetTreeView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                libraryTargetTreeView_DoubleClick(sender, e);
            }
        }

        /// <summary>
        /// Root nodes at level 0 are ignored, and any deeper node starts playback through
        /// Playback_DoubleClick. The selected node is cast directly, so this handler expects a
        /// selection to exist.
        /// </summary>
        private void libraryTargetTreeView_DoubleClick(object sender, EventArgs e)
        {
            // 楽曲カテゴリーだったら
            IxdavoLibraryTargetTreeNode node = (IxdavoLibraryTargetTreeNode)libraryTargetTreeView.SelectedNode;
            if (node.Level != 0)
            {
                Playback_DoubleClick(sender, e);
            }
        }


        /// <summary>
        /// 左ナビ、Deleteキー押下.
        /// </summary>
        /// <param name="deleteNode">削除するノード.</param>
        private void LibraryTargetTreeView_DeleteKeyUp(IxdavoLibraryTargetTreeNode deleteNode)
        {
            this.DeleteNode(deleteNode);
        }

        #endregion // Left-cpml Navigator property and Events

        #region Tools

        #region FlashUpdate Tool

        /// <summary>
        /// FlashUpdate用のフォームを表示する.
        /// </summary>
        /// <param name="node"></param>
        private bool ConfirmFalshUpdateFormDisplay(IxdavoLibraryTargetTreeNode node)
        {
            // Returns false without showing anything for a null node or a node that is not a
            // flash-update node, and true when no request can be read from the drive. Otherwise it
            // returns true only if the user answered Yes and the chosen operation threw no
            // exception, even if the write test declined the work.
            bool result = false;
            if (node == null)
            {
                return result;
            }
            if (!node.IsFlashUpdateNode)
            {
                return result;
            }

            // A node without a drive letter gets one from its device's target folder: the real
            // path's root, e.g. "E:\", is cut to its first two characters, "E:".
            string drive = node.DriveLetter;
            ITargetDevice devInfo;
            if (String.IsNullOrEmpty(node.DriveLetter) && _dbMaster.TargetDevices.TryGetValue(node.TargetID, out devInfo))
            {
                string path = _managedPathContext.GetRealPath(devInfo.TargetFolder);
                drive = Win32API.GetDriveInfo(path).RootDirectory.Name.Substring(0, 2);
            }

            // The request helpers take only the drive letter, the first character of drive.
            TocRequest req = ReadTocRequest(drive[0]);
            if (req == null)
            {
                return true;
            }
            // The request file path is built before the dialog so that the Update and Delete cases
            // can remove the file after they finish.
            string requestFile = MakeUpdateRequestFilePath(drive[0]);


            // The using block disposes the dialog after its result and operation mode are read.
            using (ConfirmFlushUpdateForm flushUpdateForm = new ConfirmFlushUpdateForm())
            {
                DialogResult dlgResult = flushUpdateForm.ShowDialog();

                if (dlgResult == System.Windows.Forms.DialogResult.Yes)
                {
                    try
                    {
                        switch (flushUpdateForm.OperationMode)
                        {
                            case ConfirmFlushUpdateOperationMode.Update:
                                // Update runs only if the drive passes the write test and
                                // execFlushupdate succeeds. Only then are the request file and the
                                // request's input files removed.
                                if (CheckWriteProtectAndShowErrorMessage(drive[0])
                                    && execFlushupdate(req, drive[0]))
                                {
                                    if (System.IO.File.Exists(requestFile))
                                    {
                                        System.IO.File.Delete(requestFile);
                                    }
                                    // An initialized node stays in the tree with its device icon
                                    // restored and the flash-update flag cleared. An uninitialized
                                    // node is removed by drive, and the selection moves to the All
                                    // Songs node.
                                    if (node.Initialized)
                                    {
                                        ITargetDevice targetDevice = _dbMaster.TargetDevices[node.TargetID];
                                        libraryTargetTreeView.ChangeTargetInfo(node.TargetID,
                                            null,
                                            targetDevice.Icon.CreateBitmap(),
                                            new FlashUpdateTargetUserData(false));
                                    }
                                    else
                                    {
                                        libraryTargetTreeView.RemoveTarget(drive);
                                        libraryTargetTreeView.SelectedNode
                                            = libraryTargetTreeView.GetLibraryAllSongsNode();
                                    }
                                    req.DeleteInputFiles(this);
                                }
                                break;
                            // Pending clears only the node's flash-update flag and leaves the
                            // request file and the input files in place. An uninitialized node is
                            // shown with the unknown-device image.
                            case ConfirmFlushUpdateOperationMode.Pending:
                                if (node.Initialized)
                                {
                                    ITargetDevice targetDevice = _dbMaster.TargetDevices[node.TargetID];
                                    libraryTargetTreeView.ChangeTargetInfo(node.TargetID,
                                        null,
                                        targetDevice.Icon.CreateBitmap(),
                                        new FlashUpdateTargetUserData(false));

                                }
                                else
                                {
                                    libraryTargetTreeView.ChangeTargetInfo(node.TargetID,
                                        null,
                                        CommonImageResource.unknown_device,
                                        new FlashUpdateTargetUserData(false));
                                }
                                break;
                            // Delete drops the request without running it, after the same write
                            // test that Update uses.
                            case ConfirmFlushUpdateOperationMode.Delete:
                                if (CheckWriteProtectAndShowErrorMessage(drive[0]))
                                {
                                    if (System.IO.File.Exists(requestFile))
                                    {
                                        System.IO.File.Delete(requestFile);
                                    }
                                    if (node.Initialized)
                                    {
                                        ITargetDevice targetDevice = _dbMaster.TargetDevices[node.TargetID];
                                        libraryTargetTreeView.ChangeTargetInfo(node.TargetID,
                                            null,
                                            targetDevice.Icon.CreateBitmap(),
                                            new FlashUpdateTargetUserData(false));
                                    }
                                    else
                                    {
                                        libraryTargetTreeView.ChangeTargetInfo(node.TargetID,
                                            null,
                                            CommonImageResource.unknown_device,
                                            new FlashUpdateTargetUserData(false));
                                    }
                                    req.DeleteInputFiles(this);
                                }
                                break;
                        }
                        result = true;
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged and shown to the user, and result stays false
                        // because the assignment after the switch is skipped.
                        ExceptionLog.Write(ex, "FlushUpdate");
                        System.Windows.Forms.MessageBox.Show(this, ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            return result;
        }

        #endregion // FlashUpdate Tool

        /// <summary>
        /// ターゲットが変更されているか.
        /// </summary>
        private bool IsSelectedNodeChanged
        {
            get
            {
                // Compares the cached _selectedTargetNode with the tree's current selection by
                // reference; true means the selection has moved since the cache was set.
                IxdavoLibraryTargetTreeNode selectedNode = libraryTargetTreeView.GetSelectedNode();
                if (_selectedTargetNode != selectedNode)
                {// 後続の処理でターゲットが変更された
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// WriteProtectを調べてエラーメッセージを表示する
        /// </summary>
        /// <param name="chDrive">ドライブ文字</param>
        /// <returns>true:書き込み可能 false:書き込み不可</returns>
        private bool CheckWriteProtectAndShowErrorMessage(char chDrive)
        {
            try
            {
                // The test file name has a fresh GUID so it does not match an existing file; drive
                // 'E' gives a name of the form E:\zalnodor_writetest_<guid>.tmp.
                string tmpFile = Win32API.GetFullPathName(string.Format("{0}:\\zalnodor_writetest_{1}.tmp",
                    chDrive, Guid.NewGuid().ToString()));

                // tmpファイル作成
                System.IO.File.WriteAllBytes(tmpFile, new byte[] { });

                // tmpファイルがあれば削除
                if (System.IO.File.Exists(tmpFile))
                {
                    System.IO.File.Delete(tmpFile);
                }
                // The drive counts as writable only when creating the empty file threw nothing;
                // deleting it is part of the same try.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from path resolution, creation or deletion is treated as not
                // writable. It is logged and shown to the user before false is returned.
                ExceptionLog.Write(ex, "CheckWriteProtect");
                System.Windows.Forms.MessageBox.Show(this, ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        #endregion // Tools
        #region Music Player Methods
        void InitionalizeMusicPlayer()
        {
            // The video pane starts collapsed and is shown elsewhere when video is played.
            splitTreeVideo.Panel2Collapsed = true;
            Control videoPane = splitTreeVideo.Panel2;

            try
            {
                //WMP初期化
                this.videoWMP = new AxWindowsMediaPlayer();
                // ActiveX host properties can only be set once the underlying control exists, so
                // uiMode and windowlessVideo are applied when the handle is created.
                videoWMP.HandleCreated += new EventHandler((s, a) =>
                {
                    //Windows Media Player コントロールの初期化
                    videoWMP.uiMode = "none";
                    videoWMP.windowlessVideo = true;
                });
                // BeginInit and EndInit bracket the setup, and the control is added to the pane
                // between them. It starts hidden, at the pane's client size.
                videoWMP.BeginInit();
                videoWMP.Enabled = true;
                videoWMP.Visible = false;
                videoWMP.Location = new Point(0, 0);
                videoWMP.Name = "videoWMP";
                videoWMP.Size = videoPane.ClientSize;

                videoPane.Controls.Add(videoWMP);
                videoWMP.EndInit();

                // Keeps the player filling the pane whenever the pane is resized.
                videoPane.Resize += new EventHandler((s, a) =>
                {
                    Control c = s as Control;
                    if (c != null)
                    {
                        videoWMP.Size = c.ClientSize;
                    }
                });

                //Lazy初期化
                WMPWrapper.ControlBuilderInjection = (pDummy) => videoWMP;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // On a COMException the partly built player is taken out of the pane and disposed,
                // and videoWMP is left null. The QuickTime setup below still runs.
                if (videoWMP != null)
                {
                    if (videoPane.Controls.Contains(this.videoWMP))
                    {
                        videoPane.Controls.Remove(this.videoWMP);
                    }
                    this.videoWMP.Dispose();
                    this.videoWMP = null;
                }
            }
            try
            {
                //QT初期化
                this.videoQT = new AxQTOControlLib.AxQTControl();
                // As with the media player, the QuickTime display settings wait for the handle;
                // movies are scaled to fit while keeping their aspect ratio.
                this.videoQT.HandleCreated += new EventHandler((s, a) =>
                {
                    // QT コントロールの初期化
                    videoQT.BorderStyle = QTOControlLib.BorderStylesEnum.bsNone;
                    videoQT.FullScreenSizing = QTOControlLib.QTFullScreenSizingModeEnum.qtFullScreenMovieFitsMonitorMaintainAspectRatio;
                    videoQT.Sizing = QTOControlLib.QTSizingModeEnum.qtMovieFitsControlMaintainAspectRatio;
                    //QTのfullscreen時のパネルを非表示にする。
                    videoQT.MovieControllerVisible = false;
                });

                videoQT.BeginInit();
                videoQT.Enabled = true;
                videoQT.Visible = false;
                videoQT.Location = new Point(0, 0);
                videoQT.Name = "videoQT";
                videoQT.Size = videoPane.ClientSize;

                videoPane.Controls.Add(videoQT);
                videoQT.EndInit();

                // QTWrapper gets the same control instance that sits in the video pane.
                Zalnodor.Music.Player.QTWrapper.VideoControl = videoQT;

                // A second Resize handler keeps the QuickTime control filling the pane alongside
                // the media player.
                videoPane.Resize += new EventHandler((s, a) =>
                {
                    Control c = s as Control;
                    if (c != null)
                    {
                        videoQT.Size = c.ClientSize;
                    }
                });
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // On failure the QuickTime control is removed and disposed, and videoQT is left
                // null, mirroring the media player case.
                if (videoQT != null)
                {
                    if (videoPane.Controls.Contains(this.videoQT))
                    {
                        videoPane.Controls.Remove(this.videoQT);
                    }
                    this.videoQT.Dispose();
                    this.videoQT = null;
                }

            }
            // The MusicPlayer is created whether or not either video control was created.
            _musicPlayer = new MusicPlayer();

            // The saved volume is restored on the panel's volume control; the player receives it
            // with each SetPlayFileInfo call.
            int volume = _userSettingAccesser.Volume;
            this.playerPanel.Volume.NowVolumeValue = volume;

            // Limits the intro-skip playback time range on the time bar to between 5 and 60.
            this.playerView.TimeBar.MaximumIntroSkipPlaybackTime = 60;
            this.playerView.TimeBar.MinimumIntroSkipPlaybackTime = 5;

            // Maps the player's state onto the play button's checked state, the grid's status icon
            // and the button tooltip. Stopped-like states and paused states both uncheck the
            // button but show different icons.
            _musicPlayer.OnPlayStateChanged += new MusicPlayer.PlayStateChnagedEventHandler(delegate(object sender, PlayStateChangedEventArgs e)
            {
                switch (e.State)
                {
                    case PlayState.NotReady:
                    case PlayState.Ready:
                    case PlayState.Stopped:
                        this.playerPanel.ButtonPlayPause.Checked = false;
                        this.SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Min);
                        this.playerPanel.toolTip.SetToolTip(this.playerPanel.ButtonPlayPause, Resources.String_Player_Play);
                        break;
                    // ZapというのはJump機能の事。AlbumArt等のパネルを一時的に押す事でJumpさせるモードの事を指す
                    case PlayState.Paused:
                    case PlayState.ZapPaused:
                        this.playerPanel.ButtonPlayPause.Checked = false;
                        this.SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Pause);
                        this.playerPanel.toolTip.SetToolTip(this.playerPanel.ButtonPlayPause, Resources.String_Player_Play);
                        break;
                    case PlayState.Playing:
                    case PlayState.ZapPlaying:
                        this.playerPanel.ButtonPlayPause.Checked = true;
                        this.SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Play);
                        this.playerPanel.toolTip.SetToolTip(this.playerPanel.ButtonPlayPause, Resources.String_Player_Plause);
                        break;
                }
            });

            // Only MediaEnded moves on to the next item; stops caused by buttons just uncheck the
            // play button and reset its tooltip.
            this._musicPlayer.OnStopMusicPlayback += new MusicPlayer.StopMusicPlaybackEventHandler(delegate(object sender, StopMusicPlaybackEventArgs e)
            {
                switch (e.State)
                {
                    case PlaybackStopState.MediaEnded:
                        this.playerPanel.ButtonPlayPause.Checked = false;
                        this.playerPanel.toolTip.SetToolTip(this.playerPanel.ButtonPlayPause, Resources.String_Player_Play);
                        this.NextPlayBack();
                        break;
                    case PlaybackStopState.StopButton:
                    case PlaybackStopState.PrevButton:
                    case PlaybackStopState.NextButton:
                    case PlaybackStopState.SelectButton:
                    default:
                        this.playerPanel.ButtonPlayPause.Checked = false;
                        this.playerPanel.toolTip.SetToolTip(this.playerPanel.ButtonPlayPause, Resources.String_Player_Play);
                        break;
                }
            });

            // Each position report sets both the duration and the current time on the time bar.
            this._musicPlayer.OnCurrentPositionChanged += new MusicPlayer.CurrentPositionChangedEventHandler(delegate(object sender, CurrentPositionChangedEventArgs e)
            {
                this.playerView.TimeBar.TimeEnd = e.Duration;
                this.playerView.TimeBar.TimeNow = e.CurrentPosition;
            });

            // A player error of any type or reason leads to a file list refresh.
            this._musicPlayer.OnErrorHappened += new MusicPlayer.PlayerErrorHander(delegate(object sender, MusicLibraryType type, MusicLibraryError reason)
            {
                this.RefreshFileListView();
            });

            // VideoCheck runs whenever the player changes the file it is playing.
            this._musicPlayer.ChangePlayFileInfo += new EventHandler(this.VideoCheck);

            playerPanel.toolTip.SetToolTip(this.playerView.TimeBar, Resources.String_ClimaxPositionGauge);

            playerPanel.toolTip.Popup += this.toolTipMainFrame_Popup;

            playerView.AlbumArt.AllowDrop = true;

            // 秒と分を分けるコロン記号を
            // ロケールの設定によって文字を変更する。表示だけを変更する
            char split = StringFunctions.GetTimeSeparateChar();
            // Only '.' swaps in another separator image; ':' and any other separator keep the
            // default colon image.
            switch (split)
            {
                case ':': break;
                case '.': this.playerView.TimeBar.ColonImage = CommonImageResource.no_period; break;
                default: break;
            }
        }

        /// <summary>
        /// 選択状態を再生エンジンへ送りOpen
        /// </summary>
        /// <returns></returns>
        private bool SetMusicFileInfoForPlayback()
        {
            // 再生機能が使える状態か
            if (!this.PlayerPanelInfo.IsReady)
            {
                // No file is opened when the panel info is not ready or the file no longer exists
                // on disk; both cases return false.
                return false;
            }

            // ファイルの存在チェック
            if (!File.Exists(this.PlayerPanelInfo.FilePath))
            {
                return false;
            }

            // The player receives the path, the zap time, the zap play time, the duration and the
            // panel's current volume, and its result is returned unchanged.
            return _musicPlayer.SetPlayFileInfo(
                                    this.PlayerPanelInfo.FilePath,
                                    this.PlayerPanelInfo.ZapTime,
                                    this.PlayerPanelInfo.ZapPlayTime,
                                    this.PlayerPanelInfo.Duration,
                                    this.playerPanel.Volume.NowVolumeValue);
        }

        #region Volume

        void PlayerPanel_Volume_OnVolumeChanged_EventHandler(object sender, VolumeChangedEvent volumeChanged)
        {
            // The tooltip shows the volume read back from the player rather than the value sent.
            _musicPlayer.Volume = volumeChanged.VolumeValue;
            playerPanel.toolTip.SetToolTip(this.playerPanel.Volume, _musicPlayer.Volume.ToString());
        }

        void PlayerPanel_Volume_MuteChanged_EventHandler(object sender, VolumeMuteEventArgs e)
        {
            _musicPlayer.VolumeMute = e.Mute;
        }

        #endregion // Volume

        #region TimeBar

        void PlayerPanel_TimeBar_OnDragTimeBarChanged_EventHandler(object sender, DragTimeBarEventArgs e)
        {
            // Dragging the time bar seeks the player directly to the chosen time.
            _musicPlayer.SeekPosition = e.SeekTime;
        }

        void PlayerPanel_TimeBar_OnChangedClimaxTime_EventHandler(object sender, ChangedClimaxTimeEventArgs e)
        {
            switch (e.Action)
            {
                // While the climax marker moves, the tooltip shows the time as a localized
                // duration.
                case ClimaxTimeChangedAction.Changing:	//スライダーが動く途中
                    string str = StringFunctions.FormatLocalizedDuration2(e.ClimaxTime);
                    playerPanel.toolTip.SetToolTip(this.playerView.TimeBar, str);
                    break;
                case ClimaxTimeChangedAction.Start:		//スライダをつかんだとき
                    // PlaybackProcedure is called here to pause a playing song and again at End to
                    // resume it, so it acts as a play and pause toggle for these states.
                    if (_musicPlayer.PlayState == Music.Player.PlayState.Playing
                    || _musicPlayer.PlayState == Music.Player.PlayState.ZapPlaying)
                    {
                        //曲が、再生中の場合は、分かりやすいように止める
                        this.PlaybackProcedure();
                    }
                    break;
                case ClimaxTimeChangedAction.End:		//スライダを離したとき
                    // Only a moved climax point is saved. The zap time is updated in the panel
                    // info, the player, the seek position and the database, in that order.
                    if (e.ClimaxTime != this.PlayerPanelInfo.ZapTime)
                    {
                        PlayerPanelInfo.ZapTime = e.ClimaxTime;
                        _musicPlayer.ChangeZapTime(e.ClimaxTime, this.PlayerPanelInfo.ZapPlayTime);
                        _musicPlayer.SeekPosition = e.ClimaxTime;
                        SetUserZapTimeToDataBase(this.PlayerPanelInfo.SongID, e.ClimaxTime);
                    }

                    // The volume is applied again after every release, whether or not the climax
                    // time changed.
                    this._musicPlayer.Volume = this.playerPanel.Volume.NowVolumeValue;

                    // 再生中に一時停止ボタンを押してから TimeBar を移動させた時は終了時に再び再生中に戻る
                    if (_musicPlayer.PlayState == Music.Player.PlayState.Paused
                    || _musicPlayer.PlayState == Music.Player.PlayState.ZapPaused)
                    {
                        // A song paused at Start, or by the user beforehand, resumes here; a
                        // stopped song stays stopped.
                        this.PlaybackProcedure();
                    }

                    break;
            }
        }

        void PlayerPanel_TimeBar_OnClimaxArrowButtonHovered_EventHandler(object sender, ClimaxPositionGaugeHoverEventArgs e)
        {
            if (e.ToolTipDisplayed)
            {
                playerPanel.toolTip.SetToolTip(this.playerView.TimeBar, Resources.String_ClimaxPositionGauge);
            }
        }

        /// <summary>
        /// Works like the climax time handler but for the intro-skip playback length, with a
        /// tooltip in seconds that also updates on MouseDown.
        /// </summary>
        void PlayerPanel_TimeBar_OnChangedClimaxPlaybackTime_EventHandler(object sender, ChangedClimaxPlaybackTimeEventArgs e)
        {
            switch (e.Action)
            {
                case ClimaxTimeChangedAction.Changing:	//スライダーが動いている途中
                case ClimaxTimeChangedAction.MouseDown:
                    string str = String.Format(Zalnodor.Properties.Resources.String_Format_Seconds, e.ClimaxPlaybackTime);
                    playerPanel.toolTip.SetToolTip(this.playerView.TimeBar, str);
                    break;
                case ClimaxTimeChangedAction.Start:
                    if (_musicPlayer.PlayState == Music.Player.PlayState.Playing
                    || _musicPlayer.PlayState == Music.Player.PlayState.ZapPlaying)
                    {
                        //曲が、再生中の場合は、分かりやすいように止める
                        this.PlaybackProcedure();
                    }
                    break;
                case ClimaxTimeChangedAction.End:		//スライダーから手を離したとき
                    if (this.PlayerPanelInfo.ZapPlayTime != e.ClimaxPlaybackTime)
                    {
                        PlayerPanelInfo.ZapPlayTime = e.ClimaxPlaybackTime;
                        _musicPlayer.ChangeZapTime(this.PlayerPanelInfo.ZapTime, e.ClimaxPlaybackTime);
                        _musicPlayer.SeekPosition = this.PlayerPanelInfo.ZapTime;
                        SetUserZapPlaybackTimeToDataBase(this.PlayerPanelInfo.SongID, e.ClimaxPlaybackTime);
                        // Unlike the climax time handler, the volume is applied again only when
                        // the playback length changed.
                        _musicPlayer.Volume = this.playerPanel.Volume.NowVolumeValue;
                    }

                    // 再生中に一時停止ボタンを押してから TimeBar を移動させた時は終了時に再び再生中に戻る
                    if (_musicPlayer.PlayState == Music.Player.PlayState.Paused
                    || _musicPlayer.PlayState == Music.Player.PlayState.ZapPaused)
                    {
                        this.PlaybackProcedure();
                    }

                    break;
            }
        }

        private void contextMenu_ClimaxTime_Opening(object sender, CancelEventArgs e)
        {
            // 変更が無ければ表示させない
            if (this.PlayerPanelInfo.ZapTime != this.PlayerPanelInfo.OriginalZapTime)
            {
                // Undo is enabled only when the current zap time differs from the original one.
                this.contextMenu_ClimaxTime_Undo.Enabled = true;
            }
            else
            {
                this.contextMenu_ClimaxTime_Undo.Enabled = false;
            }
        }

        private void contextMenu_ClimaxTime_Undo_Click(object sender, EventArgs e)
        {
            // Undo restores OriginalZapTime in both the panel info and the time bar; the database
            // gets -1 rather than the restored time.
            this.PlayerPanelInfo.ZapTime = this.PlayerPanelInfo.OriginalZapTime;
            this.playerView.TimeBar.TimeClimax = this.PlayerPanelInfo.OriginalZapTime;

            SetUserZapTimeToDataBase(this.PlayerPanelInfo.SongID, -1);

            // The restored zap time is sent to the player and the player seeks to it before
            // playback is resumed.
            _musicPlayer.ChangeZapTime(this.PlayerPanelInfo.ZapTime, this.PlayerPanelInfo.ZapPlayTime);
            _musicPlayer.SeekPosition = this.PlayerPanelInfo.ZapTime;

            if (this._musicPlayer.PlayState == Music.Player.PlayState.Paused
            || this._musicPlayer.PlayState == Music.Player.PlayState.Stopped
            || this._musicPlayer.PlayState == Music.Player.PlayState.ZapPaused)
            {
                // Unlike the slider End handlers, undo also starts playback from Stopped.
                this.PlaybackProcedure();
            }
        }

        private void contextMenu_IntroSkipTime_Undo_Click(object sender, EventArgs e)
        {
            // 30 is the value that contextMenu_IntroSkipTime_Opening treats as unchanged, so after
            // this reset its Undo item is disabled.
            this.PlayerPanelInfo.ZapPlayTime = 30;

            this.playerView.TimeBar.TimeClimaxPalyback = 30;

            // As with the climax undo, the database receives -1 instead of the reset value.
            SetUserZapPlaybackTimeToDataBase(this.PlayerPanelInfo.SongID, -1);

            _musicPlayer.ChangeZapTime(this.PlayerPanelInfo.ZapTime, this.PlayerPanelInfo.ZapPlayTime);
            _musicPlayer.SeekPosition = this.PlayerPanelInfo.ZapTime;

            if (this._musicPlayer.PlayState == Music.Player.PlayState.Paused
            || this._musicPlayer.PlayState == Music.Player.PlayState.Stopped
            || this._musicPlayer.PlayState == Music.Player.PlayState.ZapPaused)
            {
                this.PlaybackProcedure();
            }
        }

        private void contextMenu_IntroSkipTime_Opening(object sender, CancelEventArgs e)
        {
            ToolStripMenuItem item;
            string name;
            // Finds the Undo item by its name among the menu items and enables it only when
            // ZapPlayTime is not 30. Other items and separators are skipped.
            foreach (object o in this.contextMenu_IntroSkipTime.Items)
            {
                item = o as ToolStripMenuItem;
                if (item != null)
                {
                    name = item.Name;
                    if (name == "contextMenu_IntroSkipTime_Undo")
                    {
                        // 変更が無ければ表示させない
                        if (this.PlayerPanelInfo.ZapPlayTime != 30)
                        {
                            item.Enabled = true;
                        }
                        else
                        {
                            item.Enabled = false;
                        }
                        continue;
                    }
                }
            }
        }

        #endregion // TimeBar
        #endregion // Music Player Methods

        #region Player Methods

        /// <summary>
        /// 再生ボタン制御のリセットを行います。
        /// プレイリストの消去中等に使います。
        /// 再生ボタンはstopのみになる。
        /// </summary>
        private void ResetPlayback()
        {
            // The player is reset first, then the play button's status icon goes back to its
            // default.
            _musicPlayer.Reset();	//リセットも必要

            // プレーヤーコントロールパネルにある再生ボタンの設定をデフォルトに戻す
            this.SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus.Min);
        }

        #endregion // Player Methods

        /// <summary>
        /// The chart map is enabled only when the panel info is ready and reports IsZapReady;
        /// otherwise it is disabled and no values are set.
        /// </summary>
        private void UpdateChartMap()
        {
            // FingerPrint機能が使えるファイルなら
            if (!this.PlayerPanelInfo.IsReady)
            {
                this.EnableChartMap(false);
                return;
            }

            if (!this.PlayerPanelInfo.IsZapReady)
            {
                this.EnableChartMap(false);
                return;
            }

            // Values are pushed before the map is enabled.
            this.SetValueToChartMap(this.PlayerPanelInfo.ValueX, this.PlayerPanelInfo.ValueY);
            this.EnableChartMap(true);
        }

        private void SetValueToChartMap(int valueX, int valueY)
        {
            // ValueX and ValueY are scaled down by 1000, so 1250 becomes 1.25.
            float tempoValue = (float)valueX / 1000;
            float volumeValue = (float)valueY / 1000;
        }

        private void EnableChartMap(bool enabled)
        {
        }

        #endregion // Private Methods
    }
}
