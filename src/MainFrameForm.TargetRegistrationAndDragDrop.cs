/*
 * Removes registered targets and their playlists, registers a newly attached USB drive as a
 * target, and decides which drops the library/target tree view accepts. The delete handlers pause
 * backgroundFP and the background analyzer, ask for confirmation, and make database changes inside
 * a _dbMaster transaction. Only after that do they update libraryTargetTreeView, playback and the
 * song view. Registration writes a device config file onto the drive before adding the device to
 * the database, then builds the tree node and default playlists. _managedPathContext turns stored
 * target folders into real paths. The drag-and-drop helpers check the data format first, then the
 * source and destination node types.
 */
namespace Zalnodor {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using Zalnodor.Common;
    using Zalnodor.Controls;
    using Zalnodor.Music.Database;
    using Zalnodor.Music.File;
    using Zalnodor.Music.Types;
    using Zalnodor.Properties;
    using Zalnodor.Utility;
    using Zalnodor.Win32;
    
    /// <summary>
    /// MainFrame
    /// </summary>
    public partial class MainFrameForm : System.Windows.Forms.Form, System.Windows.Forms.IMessageFilter {

        /// <summary>
        /// ターゲット削除処理
        /// </summary>
        /// <param name="targetNode"></param>
        private void LibraryTargetTreeView_TargetDeleteEvenHandler(IxdavoLibraryTargetTreeNode targetNode)
        {
            // A null node has nothing to delete. This check and the ones below return before any
            // background work is suspended, so the finally block does not run for them.
            if (targetNode == null)
            {
                return;
            }
            uint targetID = targetNode.TargetID;
            // TargetID is unsigned, so this only rejects 0.
            if (targetID <= 0)
            {
                return;
            }
            
            // ターゲット情報の取得
            ITargetDictionary devices = _dbMaster.ReadDevices();
            ITargetDevice device;
            // The device is looked up from a fresh read of the database. If the tree node refers
            // to an ID that is no longer stored, the handler does nothing.
            if (devices.TryGetValue(targetID, out device) == false)
            {
                return;
            }
            
            // Every return inside this try, including the Cancel path, still reaches the finally
            // block, which undoes the suspension made on the next lines.
            try
            {
                // ターゲット情報の削除
                backgroundFP.Suspend();
                BackgroundAnalyzeSuspend();
                // CD-R devices get a three-way dialog. Yes also deletes the data in the target
                // folder, No removes only the registration, and Cancel aborts. Other devices get a
                // plain Yes/No message box.
                if (device is ICDRDevice)
                {
                    // Cd削除確認ダイアログ
                    using (DeleteCdFolderForm deleteCdFolderForm = new DeleteCdFolderForm())
                    {
                        // 確認画面で「はい」「いいえ」以外を選択するとキャンセルする
                        DialogResult deleteTargetResult = deleteCdFolderForm.ShowDialog();
                        // Cancel returns before the cursor changes and before anything is deleted.
                        if (deleteTargetResult.Equals(DialogResult.Cancel)) {
                            return;
                        }

                        // The wait cursor is set only after the user has committed to the
                        // deletion.
                        this.Cursor = Cursors.WaitCursor;
                        Win32API.PeekPaintMessage();

                        // 削除フォルダが選択された場合は、フォルダ内のデータを削除
                        if (deleteTargetResult.Equals(DialogResult.Yes))
                        {
                            // Target data is cleaned up while the device row still exists in the
                            // database. The true argument is used only on this path; the non-CD-R
                            // path passes false.
                            CleanupTarget(device, true);
                        }

                        // The device row and the clipboard target info change together. Commit is
                        // reached only if both calls return normally.
                        using (System.Data.IDbTransaction dbTrans = _dbMaster.BeginTrans())
                        {
                            _dbMaster.DeleteDevice(device);
                            UpdateClipboardTargetInfoAfterDeleteTarget(targetID);
                            dbTrans.Commit();
                        }                                                       

                        // ターゲット情報もツリービューから削除する
                        StopTargetFileSystemWatcher();
                        // The file system watcher is stopped before the node is removed from the
                        // tree.
                        libraryTargetTreeView.RemoveTarget(targetID);

                        // ターゲットフォルダ下を削除
                        if (deleteTargetResult.Equals(DialogResult.Yes))
                        {
                            // The real path comes from the device object read earlier, so it can
                            // still be resolved after the row has been deleted.
                            string realPath = _managedPathContext.GetRealPath(device.TargetFolder);
                            if (realPath != null && realPath != "")
                            {
                                //Device設定ファイル削除
                                DeleteTargetDeviceConfigSetting(realPath);
                            }

                            // my music フォルダは削除する
                            DirectoryInfo myMusicDirInfo = new DirectoryInfo(realPath + @"\MyMusic");
                            // The MyMusic folder is removed only on a Yes answer, and only if both
                            // the real path and the folder exist.
                            if (realPath != null && realPath != "" && myMusicDirInfo.Exists)
                            {
                                try
                                {
                                    // A recursive delete. Any exception is swallowed, so a folder
                                    // that cannot be deleted does not stop the rest of the
                                    // cleanup.
                                    myMusicDirInfo.Delete(true);
                                }
                                catch (System.Exception)
                                {
                                    // 取り急ぎ黙ってエラーを吐かせない
                                }
                            }
                        }
                        // Playback is stopped after the target has left both the database and the
                        // tree.
                        this.Cursor = Cursors.Default;

                        // 再生などを停止
                        StopPlaybackAfterTargetDeleted(targetID);   // プレイバックを停止
                        UpdateCreatePlaylistMenuEnabled();
                        // Unlike the other branch, this path does not call UpdateTargetDevice and
                        // does not change the tree selection.
                        return;
                    }
                }
                else if (DialogResult.Yes.Equals(
                    MessageBox.Show(Zalnodor.Properties.Resources.String_RemoveDeviceInfoFromDB, this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question)) == true)
                {
                    // Reached only on a Yes answer; No falls through to the finally block and
                    // leaves the device untouched.
                    this.Cursor = Cursors.WaitCursor;
                    string realPath = _managedPathContext.GetRealPath(device.TargetFolder);
                    // Cleanup (with false) and deletion of the device config file happen only when
                    // the stored folder maps to a non-empty real path.
                    if (realPath != null && realPath != "")
                    {
                        CleanupTarget(device, false);
                        //Device設定ファイル削除
                        DeleteTargetDeviceConfigSetting(realPath);
                    }

					// Same transaction pattern as the CD-R branch: the device row and the
					// clipboard info are committed together.
					using (System.Data.IDbTransaction dbTrans = _dbMaster.BeginTrans())
					{
						_dbMaster.DeleteDevice(device);
						UpdateClipboardTargetInfoAfterDeleteTarget(targetID);
						dbTrans.Commit();
					}

                    StopTargetFileSystemWatcher();
                    libraryTargetTreeView.RemoveTarget(targetID);
                    this.Cursor = Cursors.Default;
                    StopPlaybackAfterTargetDeleted(targetID);   // プレイバックを停止
                    UpdateTargetDevice();
                    // Selection moves to the library all-songs node so that it no longer points
                    // into the removed target.
                    libraryTargetTreeView.SelectedNode = libraryTargetTreeView.GetLibraryAllSongsNode();
                    UpdateCreatePlaylistMenuEnabled();
                    return;
				}
			}
            finally
            {
                // Only one of the two resumes runs. If backgroundFP still reports being suspended,
                // it is resumed; otherwise the background analyzer is resumed.
                if (backgroundFP.IsSuspended)
                {
                    backgroundFP.Resume();
                }
                else
                {
                    BackgroundAnalyzeResume();
                }
            }
        }

        /// <summary>
        /// ライブラリ・ターゲットツリービュー内でのデータ削除処理
        /// ノードの種類ごとに削除確認メッセージを変える
        /// </summary>
        /// <param name="node"></param>
        private void LibraryTargetViewDeleteEventHandler(IxdavoLibraryTargetTreeNode node)
        {
            // This map serves two purposes. It supplies the confirmation text, and its keys are
            // the only node types this handler acts on; any other type returns at the ContainsKey
            // check.
            Dictionary<IxdavoLibraryTargetTreeViewNodeType, string> messages = new Dictionary<IxdavoLibraryTargetTreeViewNodeType, string>(){
                 {IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs, Zalnodor.Properties.Resources.String_DoYouWantToDeleteAllMusic},
                 {IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos, Zalnodor.Properties.Resources.String_DoYouWantToDeleteAllVideos},
                 {IxdavoLibraryTargetTreeViewNodeType.Playlist, Zalnodor.Properties.Resources.String_DeleteMessage_Playlist},
            };

            if (node == null)
            {
                return;
            }
            uint targetID = node.TargetID;
            // A node with target ID 0 is ignored before anything is suspended.
            if (targetID == 0)
            {
                return;
            }
            if (!messages.ContainsKey(node.Type))
            {
                return;
            }
            
            // From here on, the finally block always updates free space, resets the cursor and
            // resumes background work, even when the user answers No.
            try {
                backgroundFP.Suspend();
                BackgroundAnalyzeSuspend();
                
                // Collects the names of the playlists to delete. Each case of the switch below
                // fills it in.
                List<string> deletingPlaylistNames = new List<string>();
                
                if(MessageBox.Show(messages[node.Type], this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
                    return;
                }

                this.Cursor = Cursors.WaitCursor;
                Win32API.PeekPaintMessage();

                // The type is read into a local before the switch and is not read from the node
                // again.
                IxdavoLibraryTargetTreeViewNodeType deletingNodeType = node.Type;
                switch (deletingNodeType)
                {
                    // Playback of this playlist is stopped before its row is deleted.
                    case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                        // プレイリスト削除
                        StopPlaybackAfterPlaylistDeleted(targetID, node.Text); // プレイバックを停止

                        deletingPlaylistNames.Add(node.Text);
                        // Chooses the playlist to show next. The next sibling is tried first, then
                        // the previous one. For example, deleting B from A, B, C shows C, while
                        // deleting C shows B. If the node has no siblings, a video playlist node
                        // uses the tab string and any other node uses an empty name.
                        if (node.NextNode != null)
                        {
                            _songSelectParams.PlaylistName = node.NextNode.Text;
                        }
                        else if (node.PrevNode != null)
                        {
                            _songSelectParams.PlaylistName = node.PrevNode.Text;
                        }
                        else if (node is IxdavoLibraryTargetVideoPlaylistNode)
                        {
                            _songSelectParams.PlaylistName = "\t";
                        }
                        else
                        {
                            _songSelectParams.PlaylistName = "";
                        }
                        break;

                    // For the all-songs node, every child node of type Playlist is gathered for
                    // deletion in the transaction below.
                    case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                        // 全データ削除
                        StopPlaybackAfterTargetDeleted(targetID)		;	// プレイバックを停止


                        foreach (IxdavoLibraryTargetTreeNode childNode in node.Nodes)
                        {
                            if (childNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                            {
                                deletingPlaylistNames.Add(childNode.Text);
                            }
                        }
                        break;

                    // Same collection as the all-songs case, here for the all-videos node's
                    // playlist children.
                    case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                        // 全データ削除
                        StopPlaybackAfterTargetDeleted(targetID); // プレイバックを停止

                        foreach (IxdavoLibraryTargetTreeNode childNode in node.Nodes)
                        {
                            if (childNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                            {
                                deletingPlaylistNames.Add(childNode.Text);
                            }
                        }
                        break;
                }

                var dgv = filelist.DataGridView;
                if(0 < dgv.Rows.Count) {
                    // The current cell moves to the first row while keeping its column index.
                    dgv.CurrentCell = dgv.Rows[0].Cells[dgv.CurrentCell.ColumnIndex]; // 選択されていない場合エラーになるので、1行目を選択する。
                }
                // If nothing was collected, no transaction is opened.
                if (0 < deletingPlaylistNames.Count)
                {
                    using (System.Data.IDbTransaction dbTrans = _dbMaster.BeginTrans())
                    {
                        foreach (string p in deletingPlaylistNames)
                        {
                            // The playlist ID is looked up by name before the row is deleted,
                            // because it can no longer be found once the row is gone. All
                            // deletions commit together.
                            UpdateClipboardPlaylistInfoAfterDeletePlaylist(targetID, _dbMaster.GetPlaylistID(node.TargetID, p));
                            _dbMaster.DeletePlaylist(node.TargetID, p);
                        }
                        dbTrans.Commit();
                    }
                }
                
                // Filters are cleared, and the snapshot is re-selected with the PlaylistName
                // chosen above. The target's playlist nodes are then rebuilt with that same name,
                // so the next playlist can be selected.
                _songFilterParams.Clear();
                _dbMaster.SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                this.RefreshViewWithoutTargetView();
                RefreshTargetPlaylist(this.libraryTargetTreeView.GetTargetNode(targetID), _songSelectParams.PlaylistName);
            }
            finally
            {
                // Runs even when the user declines, so free space is refreshed on every path that
                // got past the early returns.
                UpdateTargetFreeSpace();                        // 空き容量を更新
                this.Cursor = Cursors.Default;
                if (backgroundFP.IsSuspended)
                {
                    backgroundFP.Resume();
                }
                else
                {
                    BackgroundAnalyzeResume();
                }
            }
         }        

        /// <summary>
        /// Builds a path on the drive root. For example, 'E' gives
        /// "E:\zalnodor.dap\dbupdaterequest.xml".
        /// </summary>
        private static string MakeUpdateRequestFilePath(char chDrive)
        {
            // The drive letter is placed straight into the format string and the result is passed
            // through Win32API.GetFullPathName.
            return Win32API.GetFullPathName(string.Format(@"{0}:\zalnodor.dap\dbupdaterequest.xml", chDrive));
        }

        /// <summary>
        /// Checks only that the request file exists; it does not parse the file.
        /// </summary>
        private static bool ExistsTocRequest(char chDrive)
        {
            return File.Exists(MakeUpdateRequestFilePath(chDrive));
        }

        /// <summary>
        /// Returns null both when the request file is missing and when constructing a TocRequest
        /// from it throws. In the second case the exception is logged first, so callers treat null
        /// as "no usable request".
        /// </summary>
        private static TocRequest ReadTocRequest(char chDrive)
        {
            string requestFilePath = MakeUpdateRequestFilePath(chDrive);
            if (!File.Exists(requestFilePath))
            {
                return null;
            }
            try
            {
                return new TocRequest(requestFilePath);
            }
            catch (System.Exception ex)
            {
                ExceptionLog.Write(ex, "ReadTocRequest"); // エラー出力
                return null;
            }
        }

        /// <summary>
        /// Registers the USB drive as a new target, or only writes the database to it, depending on
        /// operationMode. It returns false when the drive is not ready, is write-protected, or the
        /// wizard is not confirmed with OK. Every other path returns true, including errors that
        /// are caught and shown in a message box, a config file write that fails, and an operation
        /// mode matched by neither case.
        /// </summary>
        private bool execTargetRegistWidzerd_USB(string sDriveLetter, string sVolumeSerial, string sTargetName, ConfirmNewTargetOperationMode operationMode)
        {
            bool execTargetRegist = true;

            System.IO.DriveInfo driveInfo = Win32API.GetDriveInfo(sDriveLetter);
            // A drive that is not ready produces the standard DriveNotFoundException message. The
            // path context is then refreshed and the stale unregistered node is removed, keyed by
            // the first two characters of the root, so "E:\" becomes "E:".
            if (!driveInfo.IsReady)
            {
                string message = new System.IO.DriveNotFoundException().Message;
                MessageBox.Show(message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                {
                    _managedPathContext.Refresh();
                    RemoveUnresisteredDeviceFromLibraryTargetTreeView(driveInfo.RootDirectory.Name.Substring(0,2));
                }
                return false;
            }

            switch (operationMode)
            {
                // 載っていない場合・・・新規登録
                case ConfirmNewTargetOperationMode.ResisterTarget:
                {
                    // リードオンリーの場合は、処理を抜ける
                    if(!CheckWriteProtectAndShowErrorMessage(sDriveLetter[0])) {
                        return false;
                    }

                    TargetSettingInfo targetSettingInfo;
                    // The wizard displays total size and free space formatted for display, using
                    // TotalFreeSpace. The stored available area, by contrast, uses
                    // AvailableFreeSpace.
                    using (TargetInitWizardForm fmTargetWizard = new TargetInitWizardForm(
                        sVolumeSerial, sTargetName,
                        MemorySizeUtility.ToDisplayString(driveInfo.TotalSize), MemorySizeUtility.ToDisplayString(driveInfo.TotalFreeSpace)))
                    {
                        if (fmTargetWizard.ShowDialog() != DialogResult.OK)
                        {
                            return false;
                        }

                        // The settings are copied out before the wizard form is disposed.
                        targetSettingInfo = fmTargetWizard.TargetSettingInfo;
                    }

                    try
                    {
                        ITargetDevice device = makeUSBTargetInfo(targetSettingInfo, driveInfo, _managedPathContext);
                        // Extension info is read back from the device so that the model type can
                        // choose the default playlists below.
                        var info = TargetExtendInfo.GetTargetExtendInfo(device);
                        
                        // The form is repainted after the wizard closes and before the wait cursor
                        // is shown.
                        this.Refresh();                            
                        this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                        try
                        {
                             // ターゲット情報を保存
                            string realPath = _managedPathContext.GetRealPath(device.TargetFolder);
                            // The config file is written to the drive first. The device is added
                            // to the database only if that write reports success; otherwise
                            // nothing else happens here.
                            bool result = WriteTargetDeviceConfigSetting(realPath, device);
                            if (result == true)
                            {
                                _dbMaster.AddDevice(device);
                                Image tblTargetIcon = targetSettingInfo.targetIcon;

                                // TOCリクエストがあったら、ターゲット情報にフラッシュアップデートアイコンを設定する
                                if (ReadTocRequest(sDriveLetter[0]) != null)
                                {
                                    var node = this.libraryTargetTreeView.GetTargetNode(device.TargetID);
                                    if (node.IsFlashUpdateNode)
                                    {
                                        tblTargetIcon = CommonImageResource.FlashUpdateDevice;
                                    }
                                }

                                // UInt32.Parse throws on a serial that is not a decimal unsigned
                                // number. The outer catch then shows the exception message.
                                this.libraryTargetTreeView.TargetRegistration(sDriveLetter, UInt32.Parse(sVolumeSerial), device.TargetID, targetSettingInfo.targetName, tblTargetIcon);

                                // Tree updates are batched while the default playlists are created
                                // and the playlist nodes are rebuilt.
                                libraryTargetTreeView.BeginUpdateTreeView();

                                // The 09WWN model type gets its own set of default playlists;
                                // every other model gets the standard set.
                                if (info.ModelType == "09WWN")
                                {
                                    this.CreateDefaultPaylistsForWWN(device);

                                }
                                else
                                {
                                    this.CreateDefaultPaylists(device);
                                }
                                this.RefreshTargetPlaylist(device.TargetID, null);

                                libraryTargetTreeView.EndUpdateTreeView();

                                // After registration the new target's all-songs node is selected,
                                // and the watcher, free space and sync button are refreshed for
                                // it.
                                libraryTargetTreeView.SelectTargetAllSongs(device.TargetID);
                                this.UpdateTargetFileSystemWatcher();
                                this.UpdateTargetFreeSpace();
                                this.UpdateSyncButtonEnabled();
                            }
                        }
                        finally
                        {
                            this.Cursor = System.Windows.Forms.Cursors.Default;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception from device creation, the config write, database insertion
                        // or the tree update is shown to the user. The method still returns true
                        // afterwards.
                        MessageBox.Show(ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                break;

                // 「DBの作成のみを行う」の場合
                case ConfirmNewTargetOperationMode.CreateDataBaseOnlyWithoutResistration:
                {
                    // リードオンリーの場合は、処理を抜ける
                    if (!CheckWriteProtectAndShowErrorMessage(sDriveLetter[0]))
                    {
                        return false;
                    }
                    // The background analyzer is paused while the database is written to the
                    // drive, and is resumed in the finally block.
                    this.BackgroundAnalyzeSuspend();
                    try
                    {

                        using (DataBaseOutputProgressForm databaseOutputProgressForm = new DataBaseOutputProgressForm(sDriveLetter))
                        {
                            //-------------------------------------------------------------------
                            // エラー発生時にメッセージを表示して処理を中断する
                            FileSyncCallback exceptCallback = new FileSyncCallback((FileSyncProblem fsProblem, string readFile, string writeFile, Exception exception) =>
                            {
                                // Builds the error text: the exception message (or a generic error
                                // string when there is none), then a blank line and the file being
                                // read, if there is one.
                                StringWriter resultBuilder = new StringWriter();
                                if (exception != null) {
                                    resultBuilder.WriteLine(exception.Message);
                                }
                                else
                                {
                                    resultBuilder.WriteLine(Resources.String_Message_ErrorHasOccurred);
                                }
                                if (readFile != null && readFile != String.Empty) {
                                    resultBuilder.WriteLine();
                                    resultBuilder.WriteLine(readFile);
                                }
                                resultBuilder.Flush();
                                string message = resultBuilder.ToString();

                                MessageBox.Show(this, message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                // Returning Stop aborts the output at the first reported problem.
                                return FileSyncAnswer.Stop;
                            });
                            //-------------------------------------------------------------------
                            if (databaseOutputProgressForm.Run(_managedPathContext, exceptCallback))
                            {
                                // 成功したら
                                this.libraryTargetTreeView.RemoveTarget(sDriveLetter);
                                this.libraryTargetTreeView.SelectedNode = this.libraryTargetTreeView.GetLibraryAllSongsNode();
                            }
                        }
                    }
                    finally
                    {
                        this.BackgroundAnalyzeResume();
                    }
                }
                break;
            }

            return execTargetRegist;
        }

        /// <summary>
        /// Builds a USB target device from the wizard settings and the drive. It sets the extension
        /// info that controls per-model features, then returns the device without saving it
        /// anywhere.
        /// </summary>
        private static ITargetDevice makeUSBTargetInfo(TargetSettingInfo setupInfo, System.IO.DriveInfo driveInfo, ManagedPathContext _managedPathContext)
        {
            // Total size is converted to MiB by shifting right 20 bits, which truncates. For
            // example, 16,000,000,000 bytes gives 15258.
            uint tblTotalSifeMiB = (uint)(driveInfo.TotalSize >> 20);
            IManagedFilePath tblManPath = _managedPathContext.GetManagedPathForRemovableTarget(driveInfo.RootDirectory.FullName);
            ITargetDevice device = StandardTargetDevice.CreateUSBDevice(
                setupInfo.targetName, tblManPath, tblTotalSifeMiB, PictureContents.FromImage(setupInfo.targetIcon), setupInfo.mediaFormatMask);
            device.TargetPlayer = setupInfo.modelName;

            // TargetExtendInfo starts from its default value, so any flag not assigned below keeps
            // that default. EnableUpdateTag, for instance, is set only for 09WWN, 11JJN and an
            // empty model type.
            TargetExtendInfo info = default(TargetExtendInfo);
            info.RegisterdProduct = MainFrameForm.C_RegisterdProductForDevice;
            info.ModelType = setupInfo.modelType;
            info.ModelName = setupInfo.modelName;

            // Later assignments override earlier ones. The base values are album art on, normalize
            // on, and the second scan flag on except for 08TOS. The 09WWN, 11JJN and empty-type
            // blocks then replace these. For example, 11JJN ends with album art on, normalize off,
            // the scan flag on and tag update off.
            if (IsConditionalSettingAvailableModel(setupInfo.modelType))
            {
                info.EnableAlbumArt = true;
                info.EnableNormalize = true;
                if (setupInfo.modelType == "08TOS")
                {
                    info.EnableSabiIntroScan = false;
                }
                else
                {
                    info.EnableSabiIntroScan = true;
                }

                // 09WWNはデバイス独自で使用可能条件を設定する必要アリなので
                if (setupInfo.modelType == "09WWN")
                {
                    info.EnableAlbumArt = true;
                    info.EnableNormalize = false;
                    info.EnableSabiIntroScan = false;
                    info.EnableUpdateTag = true;
                }
                if (setupInfo.modelType == "11JJN")
                {
                    info.EnableAlbumArt = true;
                    info.EnableNormalize = false;
                    info.EnableSabiIntroScan = true;
                    info.EnableUpdateTag = false;
                }

                if (setupInfo.modelType == string.Empty)
                {
                    info.EnableAlbumArt = false;
                    info.EnableNormalize = false;
                    info.EnableSabiIntroScan = false;
                    info.EnableUpdateTag = true;
                }

                // M3U playlists stay disabled for every model, in both branches.
                info.EnableM3UPlaylist = false;
            }
            else
            {
                // Models without conditional settings have all four features off and leave tag
                // update at its default.
                info.EnableAlbumArt = false;
                info.EnableNormalize = false;
                info.EnableSabiIntroScan = false;
                info.EnableM3UPlaylist = false;
            }

            // AvailableFreeSpace takes per-user disk quotas into account, so it can be smaller
            // than the TotalFreeSpace shown in the wizard.
            info.AvailableAreaSize = (ulong)driveInfo.AvailableFreeSpace;

            info.Sync_Store(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version, 1);
            // The filled-in info is attached to the device, which is how the caller reads the
            // model type back afterwards.
            TargetExtendInfo.SetTargetExtendInfo(device, info);

            return device;
        }

        #region *** DragDropMethod ***

        #region << Drag&Drop >>

        /// <summary>
        /// Decides whether the dragged data may be dropped on the hit node. The formats are tested
        /// in a fixed order: file drop, tree node, artist, album, then song ID with target ID. The
        /// first one present decides the result. While hovering, it may also expand a collapsed
        /// target node so that its children can be reached.
        /// </summary>
        private bool IsAllowDropOnTreeView(DragEventArgs e, System.Windows.Forms.TreeNode hitTreeNode)
        {
            if (!(hitTreeNode is IxdavoLibraryTargetTreeNode))
            {
                return false;
            }
            IxdavoLibraryTargetTreeNode dropTargetNode = (IxdavoLibraryTargetTreeNode)hitTreeNode;


                // Dropped files are accepted on the three library nodes. A target node accepts
                // them only when the files are playlist files.
                if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
                {
                    // ライブラリのノードにドロップ。
                    if ((dropTargetNode.Type == IxdavoLibraryTargetTreeViewNodeType.Library) ||
                        (dropTargetNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos) ||
                        (dropTargetNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs))
                    {
                        return true;
                    }
                    // プレイリストファイルをターゲットノードにドロップ
                    else if ((dropTargetNode.Type == IxdavoLibraryTargetTreeViewNodeType.Target) && IsPlaylistFile(e.Data))
                    {
                        return true;
                    }
                }
                else if (e.Data.GetDataPresent(DragDropDataFormats.LibraryTargetDragNode))
                {
                    IxdavoLibraryTargetTreeNode sourceNode = (IxdavoLibraryTargetTreeNode)e.Data.GetData(DragDropDataFormats.LibraryTargetDragNode);
                    // A node dragged onto any node of its own target is always refused.
                    if (dropTargetNode.TargetID == sourceNode.TargetID)
                    {
                        return false;
                    }
                    // ライブラリのすべての音楽ノードからプレイリストにドロップ。
                    if (sourceNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllSongs
                        || sourceNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos)
                    {
                        // From a library all-songs or all-videos node, only a playlist can accept
                        // the drop. The playlist must take drops and must match the source on
                        // being video or not.
                        if (dropTargetNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                        {
                            if (IsAllowDropToPlaylist(dropTargetNode))
                            {
                                if (nodeIsVideo(dropTargetNode) == nodeIsVideo(sourceNode))
                                {
                                    return true;
                                }
                            }
                        }
                        else if (!dropTargetNode.IsExpanded)
                        {
                            switch (dropTargetNode.Type) {
                                case IxdavoLibraryTargetTreeViewNodeType.Target:
                                    dropTargetNode.Expand();
                                    break;
                                case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                                    if (!nodeIsVideo(sourceNode))
                                    {
                                        dropTargetNode.Expand();
                                    }
                                    break;
                                case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                                    if (nodeIsVideo(sourceNode))
                                    {
                                        dropTargetNode.Expand();
                                    }
                                    break;
                            }
                        }
                    }
                    else if (sourceNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
                    {
                        //ターゲットごとのすべての音楽ノードにドロップ。
                        if (!dropTargetNode.IsExpanded)
                        {
                            switch (dropTargetNode.Type)
                            {
                                case IxdavoLibraryTargetTreeViewNodeType.Target:
                                    dropTargetNode.Expand();
                                    break;
                                case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                                    if (!nodeIsVideo(sourceNode))
                                    {
                                        dropTargetNode.Expand();
                                    }
                                    break;
                                case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                                    if (nodeIsVideo(sourceNode))
                                    {
                                        dropTargetNode.Expand();
                                    }
                                    break;
                            }
                        }

                        // A dragged playlist is accepted only on the target node of its media
                        // kind. For example, a video playlist from target 1 may drop on target 2's
                        // all-videos node, but not on its all-songs node.
                        if (nodeIsVideo(sourceNode))
                        {
                            if (dropTargetNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (dropTargetNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs)
                            {
                                return true;
                            }
                        }
                    }
                    else if (sourceNode.Type == IxdavoLibraryTargetTreeViewNodeType.MusicCategory
                                || sourceNode.Type == IxdavoLibraryTargetTreeViewNodeType.DetailMusicCategory)
                    {
                        //ターゲットごとのすべての音楽ノードにドロップ。
                        if (!dropTargetNode.IsExpanded)
                        {
                            switch (dropTargetNode.Type)
                            {
                                case IxdavoLibraryTargetTreeViewNodeType.Target:
                                case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                                    dropTargetNode.Expand();
                                    break;
                            }
                        }
                        if (dropTargetNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs)
                        {
                            return true;
                        }
                    }
                    else if (sourceNode.Type == IxdavoLibraryTargetTreeViewNodeType.VideoCategory)
                    {
                        //ターゲットごとのすべてのビデオノードにドロップ。
                        if (!dropTargetNode.IsExpanded)
                        {
                            switch (dropTargetNode.Type)
                            {
                                case IxdavoLibraryTargetTreeViewNodeType.Target:
                                case IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos:
                                    dropTargetNode.Expand();
                                    break;
                            }
                        }
                        if (dropTargetNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos)
                        {
                            return true;
                        }
                    }
                }
                else if (e.Data.GetDataPresent(DragDropDataFormats.ArtistName))
                {
                    Zalnodor.Common.DragDropDataArtistAlbum artistAlbum = (Zalnodor.Common.DragDropDataArtistAlbum)e.Data.GetData(DragDropDataFormats.ArtistName);
                    // Artist drops are judged against the currently selected tree node rather than
                    // the drag data. They are accepted only on a different playlist that takes
                    // drops and has the same media kind as the selected node. Target and all-songs
                    // nodes refuse them.
                    switch (dropTargetNode.Type)
                    {
                        case IxdavoLibraryTargetTreeViewNodeType.Target:
                        case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                            break;
                        case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                            if (this._selectedTargetNode != null && this._selectedTargetNode != dropTargetNode)
                            {
                                if (IsAllowDropToPlaylist(dropTargetNode)) {
                                    if (nodeIsVideo(dropTargetNode) == nodeIsVideo(this._selectedTargetNode)) {
                                        return true;
                                    }
                                }
                            }
                            break;
                    }
                }
                else if (e.Data.GetDataPresent(DragDropDataFormats.AlbumName))
                {
                    Zalnodor.Common.DragDropDataArtistAlbum artistAlbum = (Zalnodor.Common.DragDropDataArtistAlbum)e.Data.GetData(DragDropDataFormats.AlbumName);

                    // Album drops follow the same rule as artist drops.
                    switch (dropTargetNode.Type)
                    {
                        case IxdavoLibraryTargetTreeViewNodeType.Target:
                        case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                            break;
                        case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                            if (this._selectedTargetNode != null && this._selectedTargetNode != dropTargetNode)
                            {
                                if (IsAllowDropToPlaylist(dropTargetNode))
                                {
                                    if (nodeIsVideo(dropTargetNode) == nodeIsVideo(this._selectedTargetNode))
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                    }
                }
                // MusicList or videoのドロップ可能条件はSongID && TargetIDの両方のみの条件成立とする。
                else if (e.Data.GetDataPresent(DragDropDataFormats.SongID) && e.Data.GetDataPresent(DragDropDataFormats.TargetId))
                {
                    uint ListTargetId = (uint)e.Data.GetData(DragDropDataFormats.TargetId);

                    // Song list drops need both formats present and follow the same playlist rule,
                    // again comparing against the selected node.
                    switch (dropTargetNode.Type)
                    {
                        case IxdavoLibraryTargetTreeViewNodeType.Target:
                        case IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs:
                            break;
                        case IxdavoLibraryTargetTreeViewNodeType.Playlist:
                            if (this._selectedTargetNode != null && this._selectedTargetNode != dropTargetNode)
                            {
                                if (IsAllowDropToPlaylist(dropTargetNode))
                                {
                                    if (nodeIsVideo(dropTargetNode) == nodeIsVideo(this._selectedTargetNode))
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                    }
                }

                return false;
        }

        /// <summary>
        /// A node counts as video if it is the library or target all-videos node, a video category,
        /// or a video playlist node. Null counts as not video, so comparing two nulls gives a
        /// match.
        /// </summary>
        private static bool nodeIsVideo(IxdavoLibraryTargetTreeNode treeNode)
        {
            if (treeNode == null)
            {
                return false;
            }
            else if (treeNode.Type == IxdavoLibraryTargetTreeViewNodeType.LibraryAllVideos
                || treeNode.Type == IxdavoLibraryTargetTreeViewNodeType.VideoCategory
                || treeNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos
                || treeNode is IxdavoLibraryTargetVideoPlaylistNode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only playlists can accept drops. Static playlists always accept them. Dynamic playlists
        /// accept them only with the WithoutLiveUpdate subtype, and every other type or subtype
        /// refuses.
        /// </summary>
        private bool IsAllowDropToPlaylist(IxdavoLibraryTargetTreeNode destNode)
        {
            if (destNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
            {
                PlaylistTypeInfo infoPlaylistType = GetTargetPlaylistType(destNode.TargetID, destNode.Text);
                switch(infoPlaylistType.PlaylistTypes) {
                    // スタティックリストの場合
                    case PlaylistTypes.Static:
                        return true;
                    // ダイナミックリストの場合
                    case PlaylistTypes.Dynamic:
                        // Please Try Again中は、ドロップ不可
                        if (infoPlaylistType.PlaylistSubTypes == PlaylistSubTypes.WithoutLiveUpdate)
                        {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Every drag carries the node's target ID and the node itself; the node is what
        /// IsAllowDropOnTreeView reads back. Playlist nodes also carry the playlist ID looked up by
        /// target and name.
        /// </summary>
        private DataObject CreateDragDataForTreeView(ItemDragEventArgs e)
        {
            IxdavoLibraryTargetTreeNode node = (IxdavoLibraryTargetTreeNode)e.Item;
            System.Windows.Forms.DataObject dragData = new System.Windows.Forms.DataObject();
            dragData.SetData(DragDropDataFormats.TargetId, node.TargetID);
            dragData.SetData(DragDropDataFormats.LibraryTargetDragNode, node);
            if (node.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist)
            {
                string playlistID = _dbMaster.GetPlaylistID(node.TargetID, node.Text);
                dragData.SetData(DragDropDataFormats.TargetPlaylist, playlistID);
            }
            return dragData;
        }

        private void LibraryTargetTreeView_DragDrop(object sender, DragEventArgs e)
        {
            Zalnodor.Controls.IxdavoLibraryTargetTreeView t = (Zalnodor.Controls.IxdavoLibraryTargetTreeView)sender;

            // Drag event coordinates are in screen space, so they are converted to client
            // coordinates before the hit test.
            Point targetPoint = t.PointToClient(new Point(e.X, e.Y));
            TreeViewHitTestInfo hitTestInfo = t.HitTest(targetPoint);

            // A drop on empty space in the tree is ignored.
            if (hitTestInfo.Node == null)
            {
                return;
            }

            Zalnodor.Controls.IxdavoLibraryTargetTreeNode dropTargetNode = (Zalnodor.Controls.IxdavoLibraryTargetTreeNode)hitTestInfo.Node;

            // The drop is handed on with the hit node and the raw data object; the final argument
            // is always false here.
            this.DropToLibraryTargetView(dropTargetNode, e.Data, false);
        }

        #endregion
        #endregion
    }
}
