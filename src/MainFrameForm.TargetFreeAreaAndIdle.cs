/*
 * Works out how much free space the selected target device has and keeps that figure in the
 * device's extended properties, using a file system watcher and the application's idle loop to
 * refresh it. The static readers parse the ExtendProperty XML of an ITargetDevice.
 * UpdateRealTargetFreeArea measures the real space: on a CD-R it sums the files, otherwise it asks
 * the drive. It then writes the result back through TargetExtendInfo and _dbMaster.UpdateDevice.
 * It reads the device from _songSelectParams.TargetDevice, which the default-playlist helpers also
 * set. The remaining helpers read deduplicated song IDs from filtered views of _dbMaster, build
 * the default smart playlists and save them through AddDynamicPlaylist, and classify playlists by
 * reading the T_PLAYLIST table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

using AxQTOControlLib;

using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;
using Zalnodor.AppControls;

namespace Zalnodor
{
    public partial class MainFrameForm
    {
        #region staticメソッド

        /// <summary>
        /// DB条件設定可能な機種のタグかどうか
        /// </summary>
        /// <param name="target">
        /// タグの種類
        /// </param>
        /// <returns>DB条件設定可能な機種のタグならtrue</returns>
        private static bool IsConditionalSettingAvailableModel(ITargetDevice target)
        {
            // Looks up the device's extended info and passes its ModelType string to the string
            // overload, so both overloads apply the same model list.
            return IsConditionalSettingAvailableModel(TargetExtendInfo.GetTargetExtendInfo(target).ModelType);
        }
        /// <summary>
        /// DB条件設定可能な機種のタグかどうか
        /// </summary>
        /// <param name="modelType">
        /// モデルタイプ
        /// </param>
        /// <returns>DB条件設定可能な機種のタグならtrue</returns>
        private static bool IsConditionalSettingAvailableModel(string modelType)
        {
            // A match is exact and case-sensitive. An empty model type counts as available, but a
            // null model type falls through every comparison and returns false.
            if (modelType == "07.5" ||
                modelType == "08" ||
                modelType == "08TOS" ||
                modelType == "09WWN" ||
                modelType == string.Empty
                || modelType == "11JJN"
                )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ExtendProperty設定からTotal Song File Sizeを取得する
        /// </summary>
        private static ulong GetTotalSongFileSizeInExtendProperty(ITargetDevice target)
        {
            // Stays 0 when ExtendProperty is null or empty, or when the XML has no
            // TotalSongFileSize element.
            ulong total_song_file_size = 0;
            if (target.ExtendProperty != null && target.ExtendProperty != string.Empty)
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // LoadXml throws on malformed XML, and Convert.ToUInt64 below throws on a
                // non-numeric value; neither is caught here, so both reach the caller.
                doc.LoadXml(target.ExtendProperty);
                System.Xml.XmlElement root = doc.DocumentElement;
                // GetElementsByTagName searches the whole tree under the root, and only the first
                // match is read.
                System.Xml.XmlNodeList elist = root.GetElementsByTagName("TotalSongFileSize");
                if (elist.Count > 0)
                {
                    string str_tmp = elist[0].InnerText;
                    total_song_file_size = Convert.ToUInt64(str_tmp);

                    if (total_song_file_size > 0)
                    {
                        // The stored value is read as one more than the real figure. A stored 5001
                        // returns 5000, while a stored 0 or 1 both return 0, because the decrement
                        // is skipped at 0.
                        total_song_file_size -= 1;
                    }
                }
            }
            return total_song_file_size;
        }

        /// <summary>
        /// Total Song File Countを返す
        /// </summary>
        private static int GetTotalSongFileCountInExtendProperty(ITargetDevice target)
        {
            // Same parsing as the file-size reader, but it reads the TotalSongCount element as an
            // int. The result is 0 when the property or the element is absent.
            int tsc = 0;
            if (target.ExtendProperty != null && target.ExtendProperty != string.Empty)
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.LoadXml(target.ExtendProperty);
                System.Xml.XmlElement root = doc.DocumentElement;
                System.Xml.XmlNodeList elist = root.GetElementsByTagName("TotalSongCount");
                if (elist.Count > 0)
                {
                    string str_tmp = elist[0].InnerText;
                    tsc = Convert.ToInt32(str_tmp);
                    if (tsc > 0)
                    {
                        // Same one-off adjustment as the size reader: a stored 11 gives 10, and a
                        // stored 0 stays 0.
                        tsc -= 1;
                    }
                }
            }
            return tsc;
        }

        /// <summary>
        /// ExtendProperty設定からAvailable Free Area sizeを取得する
        /// </summary>
        private static ulong GetAvailableFreeAreaSizeInExtendProperty(ITargetDevice target)
        {
            // The default is the device's TargetSize shifted left by 20 bits, so it is multiplied
            // by 1,048,576; for example, 2048 becomes 2,147,483,648. This value is returned
            // unchanged when there is no ExtendProperty or no AvailableAreaSize element.
            ulong available_free_area_size = (ulong)target.TargetSize << 20;
            if (target.ExtendProperty != null && target.ExtendProperty != string.Empty)
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.LoadXml(target.ExtendProperty);
                System.Xml.XmlElement root = doc.DocumentElement;
                System.Xml.XmlNodeList elist = root.GetElementsByTagName("AvailableAreaSize");
                if (elist.Count > 0)
                {
                    string str_tmp = elist[0].InnerText;
                    // Once the element exists, its value replaces the TargetSize default entirely,
                    // even when it is 0.
                    available_free_area_size = Convert.ToUInt64(str_tmp);

                    if (available_free_area_size > 0)
                    {
                        // The stored value is one more than the area size, matching the +1 that
                        // UpdateRealTargetFreeArea adds when it writes.
                        available_free_area_size -= 1;
                    }
                }
            }

            return available_free_area_size;
        }
        #endregion

        #region インスタンスメソッド

        /// <summary>
        /// アーティストリストとアルバムリストの選択状態から全選択状態を判定しフラグを作成する
        /// </summary>
        private void UpdateIsAllArtistAlbumSelected()
        {
            // 「アーティストリスト」と「アルバムリスト」の両方で「All」が選択されているかどうかを判定する
            if (filelist.ArtistListBox.SelectedIndices.Contains(0) && filelist.AlbumListBox.SelectedIndices.Contains(0))
            {
                // Index 0 of both list boxes is the "All" entry. The grid flag is true only when
                // "All" is selected in both lists at once; selecting it in just one list clears
                // the flag.
                filelist.DataGridView.IsSelectedAllAtristAndAlbbum = true;
            }
            else
            {
                filelist.DataGridView.IsSelectedAllAtristAndAlbbum = false;
            }
        }

        /// <summary>
        /// ファイルシステム監視を初期化
        /// </summary>
        private void InitializeFileSystemWatcher()
        {
            // The handler is added on every call, so calling this method twice would make each
            // FreeAreaChanged event run the handler twice.
            _targetFileSystemWatcher.FreeAreaChanged += new Zalnodor.DeviceManager.TargetDeviceFileSystemWatcher.FreeAreaChanedEventHandler(TargetFileSystemWatcher_FreeAreaChanged);

            // The guard needs at least one registered device and a non-zero selected target id.
            // With target 0 the watcher is not started and no free-area update happens.
            if (_dbMaster.TargetDevices.Count > 0 && _songSelectParams.TargetDevice != 0)        // リムーバブル以外で落ちる対応
            {
                ITargetDevice target = _dbMaster.TargetDevices[_songSelectParams.TargetDevice];
                IManagedFilePath managedPath = target.TargetFolder;
                // The watcher is given the real path resolved from the managed target folder, not
                // the managed path itself.
                string realPath = _managedPathContext.GetRealPath(managedPath);
                _targetFileSystemWatcher.StartWatcher(realPath);
                // Refreshes the stored free area once at start-up, so the figure is current before
                // the first change event arrives.
                UpdateRealTargetFreeArea();
            }
        }

        /// <summary>
        /// ファイルシステム変更イベント
        /// </summary>
        private void TargetFileSystemWatcher_FreeAreaChanged(object sneder, EventArgs e)
        {
            // Runs UpdateTargetFreeSpace first and then re-measures the real area, so every
            // reported change refreshes both.
            UpdateTargetFreeSpace();
            UpdateRealTargetFreeArea();
        }

        /// <summary>
        /// ファイルシステムウォッチャー．
        /// 毎回呼ぶと、例えば非同期で DBから削除したとき、参照先が無くなるため、オフのときだけ呼ぶ
        /// </summary>
        private void UpdateTargetFileSystemWatcher()
        {
            // 事前チェック
            if (IsSynchronousProcessing)
            {
                // 同期中。監視停止中なので処理完了後に起動されるからここでは何もしない
                return;
            }
            // A selected tree target id of 0 means the tree has no registered parent target, so
            // the watcher is left as it is.
            if (libraryTargetTreeView.GetSelectedTargetID() == 0)
            {
                // 「コンテンツ」工程。一時的には空だけど、いったん destroyして、
                // 再生成したよ、とかで親になる targetが 0（＝unresist）になるときがある。
                return;
            }

            // Stays null when no devices are registered, and StartTargetFileSystemWatcher then
            // receives null.
            string realPath = null;
            if (_dbMaster.TargetDevices.Count > 0)
            {
                uint selected_target_id = _songSelectParams.TargetDevice;
                // Indexes by the selected target id without a ContainsKey check, unlike
                // UpdateRealTargetFreeArea.
                ITargetDevice target = _dbMaster.TargetDevices[selected_target_id];
                IManagedFilePath managedPath = target.TargetFolder;
                realPath = _managedPathContext.GetRealPath(managedPath);
                // The free area is refreshed before the watcher is restarted on the resolved path.
                UpdateRealTargetFreeArea();
            }
            StartTargetFileSystemWatcher(realPath);
        }

        /// <summary>
        /// ファイルシステム監視開始
        /// </summary>
        private void StartTargetFileSystemWatcher(string path)
        {
            // A thin wrapper, so callers that start or stop watching go through one place.
            _targetFileSystemWatcher.StartWatcher(path);
        }

        /// <summary>
        /// ファイルシステム監視終了
        /// </summary>
        private void StopTargetFileSystemWatcher()
        {
            // Counterpart of StartTargetFileSystemWatcher.
            _targetFileSystemWatcher.StopWatcher();
        }

        /// <summary>
        /// パスからデータサイズを求める
        /// </summary>
        private bool SearchDirectoryTotalFileSize(DirectoryInfo dir, ref ulong totalSize)
        {
            // The flag is never set to false, so the method always returns true. The real output
            // is the running total added into totalSize.
            bool result = true;

            //ドライブのファイル情報を取得
            FileInfo[] files = dir.GetFiles();

            // ファイルの場合
            foreach (FileInfo file in files)
            {
                string fullName = Path.Combine(dir.FullName, file.Name);
                // A fresh FileInfo is built from the combined path, and its Length in bytes is
                // added.
                FileInfo fileTmp = new FileInfo(fullName);
                totalSize += (ulong)fileTmp.Length;
            }

            // ディレクトリの場合
            {
                DirectoryInfo[] directories = dir.GetDirectories();
                foreach (DirectoryInfo dirTmp in directories)
                {
                    // Recurses depth-first into each subdirectory with the same ref accumulator,
                    // so files at every level are counted once. The flag returned by the recursive
                    // call is not read.
                    SearchDirectoryTotalFileSize(dirTmp, ref totalSize);
                }
            }

            return result;
        }

        /// <returns>
        /// フリーエリア(byte単位)を返す
        /// </returns>
        private ulong GetRealTargetFreeArea(ITargetDevice targetDevice)
        {
            // Only the device itself must be non-null. A null real path is allowed and yields 0.
            if (targetDevice == null)
            {
                throw new ArgumentNullException("targetDevice");
            }

            ulong availableFreeSpace = 0;
            // The device capacity in bytes, from TargetSize in megabyte units; it is used only on
            // the CD-R branch.
            ulong totalSize = ((ulong)targetDevice.TargetSize) << 20;

            IManagedFilePath managedPath = targetDevice.TargetFolder;
            string realPath = _managedPathContext.GetRealPath(managedPath);
            if (realPath != null)
            {
                // CD-Rの時は、DriveInfoでは利用可能なサイズが正しく取得できないので、
                if (targetDevice is ICDRDevice)
                {
                    ulong usedByteSize = 0;     // 使用済みサイズ
                    // A CD-R gets its free space as capacity minus the bytes of every file under
                    // the target folder.
                    DirectoryInfo di = new DirectoryInfo(realPath);

                    // このやり方だと、フリー領域を求めるのにDir以下の情報を全て読み込むので、
                    // 曲数に比例して処理時間がかかります
                    SearchDirectoryTotalFileSize(di, ref usedByteSize);

                    // XMLファイルに記載されている関連ファイルサイズ分はプラスで引かない
                    if (totalSize > usedByteSize)
                    {
                        // Example: TargetSize 700 gives 734,003,200 bytes; with 500,000,000 bytes
                        // used, 234,003,200 is returned.
                        availableFreeSpace = totalSize - usedByteSize;
                    }
                    else
                    {
                        // Clamped to 0 when the files fill or exceed the capacity, which avoids
                        // unsigned wrap-around.
                        availableFreeSpace = 0;
                    }
                }
                else
                {
                    // Any other device uses the drive's AvailableFreeSpace. If the drive info is
                    // null or the drive is not ready, the result stays 0.
                    DriveInfo driveInfo = Zalnodor.Win32.Win32API.GetDriveInfo(realPath);
                    if (driveInfo != null && driveInfo.IsReady)
                    {
                        availableFreeSpace = (ulong)driveInfo.AvailableFreeSpace;
                    }
                }
            }
            return availableFreeSpace;
        }

        /// <summary>
        /// タグパスからドライブレターを取得しリアル領域を求めてExtendPropertyを更新する
        /// </summary>
        private void UpdateRealTargetFreeArea()
        {
            // Does nothing when no devices are registered or when the selected target id is not a
            // key in TargetDevices.
            if (_dbMaster.TargetDevices.Count > 0)
            {
                uint selectedTargetId = _songSelectParams.TargetDevice;
                if (!_dbMaster.TargetDevices.ContainsKey(selectedTargetId))
                {
                    return;
                }
                ITargetDevice targetDevice = _dbMaster.TargetDevices[selectedTargetId];
                IManagedFilePath managedPath = targetDevice.TargetFolder;
                string realPath = _managedPathContext.GetRealPath(managedPath);
                // An empty or null real path also skips the update, although GetRealTargetFreeArea
                // itself would return 0 for null.
                if (realPath != null && realPath != string.Empty)
                {
                    ulong availableFreeSpace = GetRealTargetFreeArea(targetDevice);
                    TargetExtendInfo exInfo = TargetExtendInfo.GetTargetExtendInfo(targetDevice);
                    // The write happens only for devices whose extended info has a ModelName and
                    // whose measured space differs from the stored AvailableAreaSize.
                    if (exInfo.ModelName != null && availableFreeSpace != exInfo.AvailableAreaSize)
                    {
                        // Stores the measured size plus one, the encoding that
                        // GetAvailableFreeAreaSizeInExtendProperty undoes. The extended info goes
                        // back into the device, and the device is then persisted through the
                        // master database.
                        exInfo.AvailableAreaSize = availableFreeSpace + 1;
                        TargetExtendInfo.SetTargetExtendInfo(targetDevice, exInfo);

                        //マスタDBのUpdate
                        _dbMaster.UpdateDevice(targetDevice);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the four playlist menu items, and the two toolbar buttons that mirror them, only
        /// when the selected tree node is a target, target-all-songs, target-all-videos or playlist
        /// node. With no node or any other node type, all six are disabled.
        /// </summary>
        private void UpdateCreatePlaylistMenuEnabled()
        {
            IxdavoLibraryTargetTreeNode selectedNode = libraryTargetTreeView.GetSelectedNode();
            if (selectedNode != null)
            {
                if (selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Target
                    || selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllSongs
                    || selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.TargetAllVideos
                    || selectedNode.Type == IxdavoLibraryTargetTreeViewNodeType.Playlist
                    )
                {
                    this.mainMenu_FileMenu_NewPlaylist.Enabled = true;
                    this.mainMenu_FileMenu_AutoPlaylist.Enabled = true;
                    this.mainMenu_FileMenu_NewVideoPlaylist.Enabled = true;
                    this.mainMenu_FileMenu_ImportPlaylist.Enabled = true;
                    // The toolbar buttons copy the menu items' Enabled state, so the two stay in
                    // step.
                    this.toolBar_NewPlaylist.Enabled = this.mainMenu_FileMenu_NewPlaylist.Enabled;
                    this.toolBar_AutoPlaylist.Enabled = this.mainMenu_FileMenu_AutoPlaylist.Enabled;
                    return;
                }
            }
            this.mainMenu_FileMenu_NewPlaylist.Enabled = false;
            this.mainMenu_FileMenu_AutoPlaylist.Enabled = false;
            this.mainMenu_FileMenu_NewVideoPlaylist.Enabled = false;
            this.mainMenu_FileMenu_ImportPlaylist.Enabled = false;
            this.toolBar_NewPlaylist.Enabled = this.mainMenu_FileMenu_NewPlaylist.Enabled;
            this.toolBar_AutoPlaylist.Enabled = this.mainMenu_FileMenu_AutoPlaylist.Enabled;
            return;
        }

        /// <summary>
        /// レンダリング後に処理する二度目以降の初期化
        /// </summary>
        private void InitilaizeIdleProcess()
        {
            // Application.Idle fires each time the message queue empties, so Application_Idle runs
            // often and must stay cheap.
            Application.Idle += new EventHandler(Application_Idle);
        }

        /// <summary>
        /// Runs the deferred file-count refresh only when it has been requested, then refreshes the
        /// target area and the Edit menu state on every idle pass.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            if (IsUpdateNumberOfFilesDisplay)
            {
                // The flag is cleared after the update, so repeated requests between idle passes
                // collapse into a single refresh.
                UpdateNumberOfFilesDisplay();

                // フラグを落とす
                this.IsUpdateNumberOfFilesDisplay = false;
            }

            // ターゲット領域更新
            this.UpdateTargetFreeSpaceOnIldeProc();
            // Editメニュー制御
            this.EditMenu_EnableControl();
        }

        /// <summary>
        /// Wraps _updateNumberOfFilesDisplay; setting it to true asks the next idle pass to refresh
        /// the file count display.
        /// </summary>
        private bool IsUpdateNumberOfFilesDisplay
        {
            get
            {
                return this._updateNumberOfFilesDisplay;
            }
            set
            {
                this._updateNumberOfFilesDisplay = value;
            }
        }

        /// <summary>
        /// Returns the SONG_ID values of the filtered view in row order, without duplicates. For
        /// rows A, B, A the result is [A, B].
        /// </summary>
        private List<string> GetFilteredSongIdListByParameters(uint srcTargetId, string playlistName, string[] artistName, string[] albumName)
        {
            List<string> songIdList = new List<string>();
            // The using block disposes the view after the IDs have been copied into the list.
            using (DataView dv = _dbMaster.CreateCustomFilteredView(srcTargetId, playlistName, artistName, albumName))
            {
                // The dictionary works as a set for fast membership checks; the list keeps the
                // order in which IDs were first seen.
                Dictionary<string, int> songIdTable = new Dictionary<string, int>();
                for (int i = 0; i < dv.Count; i++)
                {
                    string songId = (string)dv[i]["SONG_ID"];
                    if (songIdTable.ContainsKey(songId) == false)
                    {
                        songIdTable.Add(songId, 0);
                        songIdList.Add(songId);
                    }
                }
            }
            return songIdList;
        }

        /// <summary>
        /// Collects the songs of the given artists from the source target, and optionally a source
        /// playlist, then adds them to the destination playlist.
        /// </summary>
        private void AddArtistSongsToTarget(uint destTargetId, string destPlaylistName, uint srcTargetId, string[] artistName, string srcPlaylistName)
        {
            List<string> songIdList = GetFilteredSongIdListByParameters(srcTargetId, srcPlaylistName, artistName, null);
            if (0 < songIdList.Count)
            {
                // Row selection is locked and then unlocked even when the destination name causes
                // the add to be skipped.
                LockRowSelection();
                // A destination name of "" or "\t" skips the add.
                if (destPlaylistName != "" && destPlaylistName != "\t")
                {
                    AddSongsToPlaylistForTarget(destTargetId, destPlaylistName, songIdList.ToArray());
                }
                UnlockRowSelection();
            }
        }

        /// <summary>
        /// Same flow as AddArtistSongsToTarget, with the filter applied to albums instead of
        /// artists.
        /// </summary>
        private void AddAlbumSongsToTarget(uint destTargetId, string destPlaylistName, uint srcTargetId, string[] albumName, string srcPlaylistName)
        {
            List<string> songIdList = GetFilteredSongIdListByParameters(srcTargetId, srcPlaylistName, null, albumName);
            if (0 < songIdList.Count)
            {
                LockRowSelection();
                if (destPlaylistName != "" && destPlaylistName != "\t")
                {
                    AddSongsToPlaylistForTarget(destTargetId, destPlaylistName, songIdList.ToArray());
                }
                UnlockRowSelection();
            }
        }

        /// <summary>
        /// Creates a playlist named keywordName on the target and fills it with songIds. Returns
        /// false after an error box when the playlist limit is reached or creation fails, and true
        /// otherwise.
        /// </summary>
        private bool AddKewordToTarget(uint targetId, string keywordID, string keywordName, string[] songIds, bool bLibraryAcitivate, PlaylistContentsKind kind)
        {
            bool bResult = false;

            // Only playlists of the requested contents kind count toward the limit.
            Dictionary<string, string> playLists = _dbMaster.GetAllPlaylistNames(targetId, kind);

            // The check is inclusive: when the count already equals MaxPlaylistAllowLimit, no new
            // playlist is allowed.
            if (PlaylistDefines.MaxPlaylistAllowLimit <= playLists.Count)
            {
                // プレイリストが上限を超えている場合は、エラー
                MessageBox.Show(Resources.String_PlaylistExeedAllowLimit, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                // AddNewPlaylist reports a duplicate name or another failure by throwing
                // MusicRecordException, which selects the message shown below.
                _dbMaster.AddNewPlaylist(targetId, keywordName, kind);
                bResult = true;
            }
            catch (MusicRecordException e)
            {
                String errorMsg = null;
                // RecordExists gets the same-name message; every other error type gets the generic
                // message.
                if (e.errorType == MusicRecordException.ErrorType.RecordExists)
                {
                    errorMsg = Resources.String_SamePlaylistNameErrorForAddNewPlaylist;
                }
                else
                {
                    errorMsg = Resources.String_UnknownErrorForAddNewPlaylist;
                }
                MessageBox.Show(errorMsg, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                bResult = false;
            }

            if (bResult == true)
            {
                try
                {
                    // The wait cursor is restored in finally, even if adding songs or refreshing
                    // throws. Those exceptions still propagate to the caller.
                    this.Cursor = Cursors.WaitCursor;
                    // Songs are added at position 0 of the new playlist.
                    _dbMaster.AddPlaylistSongs(targetId,
                                             keywordName,
                                             0,
                                             songIds,
                                             null);
                    RefreshTargetPlaylist(targetId);
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Copies a playlist from fromTarget to toTarget after checking the destination's limit for
        /// that playlist's contents kind. Returns whether the copy succeeded.
        /// </summary>
        private bool CopyPlaylistToCurrentTarget(uint toTarget, uint fromTarget, string playlistName, bool isPaste)
        {
            bool retVal = false;

            // プレイリストの種類を取得
            PlaylistContentsKind contentsKind = _dbMaster.GetPlaylistContentsKind(fromTarget, playlistName);
            // プレイリストを取得する
            Dictionary<string, string> playLists = _dbMaster.GetAllPlaylistNames(toTarget, contentsKind);

            if (PlaylistDefines.MaxPlaylistAllowLimit <= playLists.Count)
            {
                // プレイリストが上限を超えている場合は、エラー
                MessageBox.Show(Resources.String_PlaylistExeedAllowLimit, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                // A RecordExists failure means the destination already has a playlist with that
                // name.
                _dbMaster.CopyPlaylist(toTarget, fromTarget, playlistName);
                retVal = true;
            }
            catch (MusicRecordException e)
            {
                String errorMsg = null;
                if (e.errorType == MusicRecordException.ErrorType.RecordExists)
                {
                    errorMsg = Resources.String_SamePlaylistNameErrorForAddNewPlaylist;
                }
                else
                {
                    errorMsg = Resources.String_UnknownErrorForAddNewPlaylist;
                }
                MessageBox.Show(errorMsg, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                retVal = false;
            }

            // ペーストの操作で作成した場合はツリーの更新だけ
            if (retVal && isPaste != false)
            {
                RefreshTargetPlaylist(toTarget, playlistName);
            }
            else
            {
                RefreshTargetPlaylist(toTarget);
            }

            return retVal;
        }

        /// <summary>
        /// Must be paired with UnlockRowSelection; the add methods bracket their database work with
        /// the two.
        /// </summary>
        private void LockRowSelection()
        {
            filelist.DataGridView.LockRowSelectionChangingState();
        }

        private void UnlockRowSelection()
        {
            // The saved selection state is rolled back before the lock is released, so the grid
            // returns to its pre-lock selection.
            filelist.DataGridView.RollbackRowSelectionChangingState();
            filelist.DataGridView.UnlockRowSelectionChangingState();
        }

        /// <summary>
        /// Maps the smart-playlist field being edited to an auto-complete type and returns
        /// suggestions from the whole database.
        /// </summary>
        private void SmartPlaylist_AutoCompleteDataRequested(object sender, SmartPlaylistAutoCompleteDataRequestEventArgs e)
        {
            AutoCompleteDataType type = AutoCompleteDataType.None;
            switch (e.SmartPlaylistTarget)
            {
                case SmartPlaylistTarget.ARTIST_NAME:
                    type = AutoCompleteDataType.AritstName;
                    break;
                case SmartPlaylistTarget.ALBUM_NAME:
                    type = AutoCompleteDataType.AlbumName;
                    break;
                case SmartPlaylistTarget.GENRE_NAME:
                    type = AutoCompleteDataType.GenreName;
                    break;
                case SmartPlaylistTarget.PUBLISHER:
                    type = AutoCompleteDataType.Publisher;
                    break;
                case SmartPlaylistTarget.WRITER_NAME:
                    type = AutoCompleteDataType.WritterName;
                    break;
                case SmartPlaylistTarget.COMPOSER_NAME:
                    type = AutoCompleteDataType.ComposerName;
                    break;
                case SmartPlaylistTarget.ALBUM_TRACK:
                    // ALBUM_TRACK and any unlisted target keep the type None, so
                    // GetAutoCompleteData returns an empty list for them.
                    break;
                default:
                    break;
            }

            string srcPlaylistName = ""; // SmartPlaylistなのでプレイリスト名に""対象データベースのみ
            e.AutoCompleteDataList = GetAutoCompleteData(srcPlaylistName, type);
        }

        /// <summary>
        /// 指定されたデータを入力補完のソースとして取得する．
        /// 表形式に取得された情報から重複しない文字列を集め、ソートして返す．
        /// </summary>
        /// <param name="playlistName">補完対象を含むプレイリスト名</param>
        /// <param name="autoCompleteType">補完の対象</param>
        /// <returns>補完データの文字列のリストを返す</returns>
        private List<String> GetAutoCompleteData(string playlistName, AutoCompleteDataType autoCompleteType)
        {
            List<String> autoCompleteDataList = new List<string>();

            // Target id 0 and the given playlist name choose the rows, with no artist or album
            // filter. The view is disposed when the block ends.
            using (DataView dv = _dbMaster.CreateCustomFilteredView(0, playlistName, null, null))
            {
                // Holds up to two column names. The second is filled only for ArtistAndComposer;
                // an empty first entry means the type has no column and the list stays empty.
                string[] targetColumnName = new string[] { string.Empty, string.Empty };

                switch (autoCompleteType)
                {
                    case AutoCompleteDataType.SongName:
                        {
                            dv.Sort = targetColumnName[0] = "SONG_NAME";
                            break;
                        }
                    case AutoCompleteDataType.AritstName:
                        {
                            dv.Sort = targetColumnName[0] = "ARTIST_NAME";
                            break;
                        }
                    case AutoCompleteDataType.AlbumName:
                        {
                            dv.Sort = targetColumnName[0] = "ALBUM_NAME";
                            break;
                        }
                    case AutoCompleteDataType.GenreName:
                        {
                            dv.Sort = targetColumnName[0] = "GENRE_NAME";
                            break;
                        }
                    case AutoCompleteDataType.TrackNo:
                        {
                            dv.Sort = targetColumnName[0] = "ALBUM_TRACK";
                            break;
                        }
                    case AutoCompleteDataType.Year:
                        {
                            dv.Sort = targetColumnName[0] = "YEAR";
                            break;
                        }
                    case AutoCompleteDataType.Publisher:
                        {
                            dv.Sort = targetColumnName[0] = "PUBLISHER";
                            break;
                        }
                    case AutoCompleteDataType.WritterName:
                        {
                            dv.Sort = targetColumnName[0] = "WRITER_NAME";
                            break;
                        }
                    case AutoCompleteDataType.ComposerName:
                        {
                            dv.Sort = targetColumnName[0] = "COMPOSER_NAME";
                            break;
                        }
                    case AutoCompleteDataType.ArtistAndComposer:
                        {
                            // このタイプ指定だと、リスト配列の先頭タイプをソートキーにする
                            dv.Sort = "ARTIST_NAME";

                            targetColumnName[0] = "ARTIST_NAME";
                            targetColumnName[1] = "COMPOSER_NAME";
                            break;
                        }
                } //end switch

                // None, or any type without a case, leaves the first entry empty, and the method
                // returns an empty list.
                if (!string.IsNullOrEmpty(targetColumnName[0]))
                {
                    List<string> tempArtistAndComposerList = new List<string>();

                    // Example: ArtistAndComposer checks two columns per row, and every other
                    // mapped type checks one.
                    int arraySize = string.IsNullOrEmpty(targetColumnName[1]) ? 1 : 2;

                    for (int i = 0; i < dv.Count; i++)
                    {
                        for (int j = 0; j < arraySize; j++)
                        {
                            //各曲の column をチェックする
                            string name = dv[i][targetColumnName[j]].ToString();
                            // Duplicates are detected without regard to case but stored with their
                            // original case. For rows "Abc", "ABC", "xyz" the result is ["Abc",
                            // "xyz"]. The view's sort order decides which spelling is seen first.
                            if (!string.IsNullOrEmpty(name) && !tempArtistAndComposerList.Contains(name.ToLower()))
                            {
                                tempArtistAndComposerList.Add(name.ToLower());
                                autoCompleteDataList.Add(name);     // 重複しない文字列のみ、返却用のリストにセット．
                            }
                        }
                    }

                    // The final sort uses the default string comparer, so the returned order may
                    // differ from the view's sort order, especially when two columns are merged.
                    autoCompleteDataList.Sort();    // 戻り値として、ソート したものを返す
                }
            }

            return autoCompleteDataList;
        }

        private void Property_AutoCompleteDataRequested(object sender, PropertyAutoCompleteDataRequestArgs e)
        {
            // A video node passes "\t" as the playlist name and any other node passes "", and that
            // string is used as the view's playlist filter.
            e.AutoCompleteDataList = GetAutoCompleteData(nodeIsVideo(_selectedTargetNode) ? "\t" : "", e.AutoCompleteDataType);
        }

        /// <summary>
        /// Adds three default smart playlists to the target (latest registered, latest released,
        /// favourites), then selects the target with an empty playlist name and clears the song
        /// filters.
        /// </summary>
        private void CreateDefaultPaylists(ITargetDevice target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // 作成する標準スマートプレイリストの名前
            string[] standardSmartPlaylistName = new string[] {
                                    Resources.String_DefaultPlaylist_LatestResisteredSongs,
                                    Resources.String_DefaultPlaylist_LatestReleasedSongs,
                                    Resources.String_DefaultPlaylist_FavariteSongs};

            // 標準スマートプレイリストの種類
            DefaultSmartPlaylistTypes[] standardSmartPlaylistTypes = new DefaultSmartPlaylistTypes[] {
                                                DefaultSmartPlaylistTypes.LatestResisteredSongs,
                                                DefaultSmartPlaylistTypes.LatestReleasedSongs,
                                                DefaultSmartPlaylistTypes.FavariteSongs};

            // The names and types arrays are parallel and matched by position, so both must keep
            // the same length and order.
            int index = 0;
            foreach (DefaultSmartPlaylistTypes type in standardSmartPlaylistTypes)
            {
                SmartPlaylistProperty prop = GetSmartPlaylistProperty(target, type);

                try
                {
                    //Smartプレイリストを作成
                    AddDynamicPlaylist(target.TargetID, standardSmartPlaylistName[index], prop);
                }
                finally
                {
                    // The index advances in finally, so names stay aligned with types. An
                    // exception from AddDynamicPlaylist still ends the loop and skips the
                    // selection reset.
                    index++;
                }
            }

            _songSelectParams.TargetDevice = target.TargetID;       // VOX#1836 対応
            _songSelectParams.PlaylistName = "";                    // VOX#1829 対応
            _songFilterParams.Clear();
        }

        /// <summary>
        /// Builds the smart-playlist settings for one default type. Any type without a case returns
        /// a new, unconfigured SmartPlaylistProperty.
        /// </summary>
        private SmartPlaylistProperty GetSmartPlaylistProperty(ITargetDevice target, DefaultSmartPlaylistTypes playlistType)
        {
            SmartPlaylistProperty prop = new SmartPlaylistProperty();

            switch (playlistType)
            {
                // 最新登録曲
                case DefaultSmartPlaylistTypes.LatestResisteredSongs:

                    // プロパティ
                    prop.AndMatch = true;                   // AndOr切り替え=And
                    // A snapshot playlist: the ten most recently created songs, with no rules,
                    // newest first.
                    prop.AutoUpdate = false;
                    prop.ExceedLimit = true;
                    prop.LimitType = SmartPlaylistLimitType.Songs;
                    prop.LimitValue = 10;                   // 10
                    prop.RandomSeed = 174842343;
                    prop.SortOrder = SmartPlaylistSortOrderType.CREATED;
                    prop.SortOrderReverce = true;           // 降順
                    prop.UseRules = false;                  // 条件指定しない
                    break;

                // 最新歌リリース曲
                case DefaultSmartPlaylistTypes.LatestReleasedSongs:

                    // プロパティ
                    prop.AndMatch = true;                   // AndOr切り替え=And
                    prop.AutoUpdate = false;
                    prop.ExceedLimit = true;                // ***GetWavolibPlaylist()で上限値で丸められるので、ここに指定する意味は無いのですが、とりあえず記載しておきました
                    prop.LimitType = SmartPlaylistLimitType.Songs;
                    prop.LimitValue = 10;                   // 10
                    // Releases are picked in random order, limited to ten songs and to years that
                    // pass the rule below.
                    prop.RandomSeed = 15052770;
                    prop.SortOrder = SmartPlaylistSortOrderType.Random;
                    prop.SortOrderReverce = false;
                    prop.UseRules = true;                   // 使用する

                    //条件指定：１番目
                    SmartPlaylistRuleRecord rule1 = new SmartPlaylistRuleRecord();
                    // With the Bigger operator and this value, songs from the last two years pass:
                    // for current year N the rule keeps years above N-3.
                    int latestReleasedYearMin = (DateTime.Now.Year - 3);    // 発売年数、とりあえず現在-3年に設定

                    rule1.DateUnit = SmartPlaylistDateUnit.None;
                    rule1.Operator = SmartPlaylistOperatorType.Bigger;
                    rule1.RandomSeed = 0;
                    rule1.Target = SmartPlaylistTarget.YEAR;
                    rule1.UseCondition = true;              // 条件を使用する
                    // The rule value is stored as a string, like every rule value in this method.
                    rule1.Value = latestReleasedYearMin.ToString();

                    prop.Rules.Add(rule1);
                    break;

                // ベスト表示プレイリスト
                case DefaultSmartPlaylistTypes.FavariteSongs:

                    // プロパティ
                    prop.AndMatch = true;                   // AndOr切り替え=And
                    prop.AutoUpdate = false;
                    prop.ExceedLimit = true;
                    prop.LimitType = SmartPlaylistLimitType.Songs;
                    prop.LimitValue = 10;                   // 10
                    prop.RandomSeed = 0;
                    // Sorted by user rating and limited to ten songs whose rating passes the
                    // Bigger-than-"3" rule below.
                    prop.SortOrder = SmartPlaylistSortOrderType.USER_RATING;
                    prop.SortOrderReverce = false;
                    prop.UseRules = true;                   // 使用する

                    //条件指定：１番目
                    SmartPlaylistRuleRecord rule2 = new SmartPlaylistRuleRecord();

                    rule2.DateUnit = SmartPlaylistDateUnit.None;
                    rule2.Operator = SmartPlaylistOperatorType.Bigger;
                    rule2.RandomSeed = 0;
                    rule2.Target = SmartPlaylistTarget.USER_RATING;
                    rule2.UseCondition = true;              // 条件を使用する
                    rule2.Value = "3";

                    prop.Rules.Add(rule2);
                    break;

                case DefaultSmartPlaylistTypes.NotSynchronizedSongs:
                    // This type delegates to the transfer-list settings, which can be null when
                    // the device has no model type.
                    prop = GetSmartPlaylistPropertyForWWN(target);
                    break;
            }
            return prop;

        }

        /// <summary>
        /// Adds the transfer-list smart playlist and selects the target. Nothing is created or
        /// selected when the device has no model type.
        /// </summary>
        private void CreateDefaultPaylistsForWWN(ITargetDevice target)
        {
            SmartPlaylistProperty prop = GetSmartPlaylistPropertyForWWN(target);
            if (prop != null)
            {
                AddDynamicPlaylist(target.TargetID, Zalnodor.Properties.Resources.String_DefaultPlaylist_TransferList, prop);
                _songSelectParams.TargetDevice = target.TargetID;       // VOX#1836 対応
                _songSelectParams.PlaylistName = "";                    // VOX#1829 対応
                _songFilterParams.Clear();
            }
        }


        /// <summary>
        /// Creates a song playlist for the smart-playlist settings, stores the settings as XML, and
        /// fills it either once from a snapshot or, for live update, with an empty list.
        /// </summary>
        private void AddDynamicPlaylist(uint targetId, string defaultPlaylistName, SmartPlaylistProperty prop)
        {
            // 一時的な名前でプレイリストを作成
            string playlistName = CreateNewPlylist(targetId, TreeViewPlaylistIcon.AutoPlaylist, defaultPlaylistName, PlaylistContentsKind.Song);

            // プレイリストIDを取得
            string playlistID = _dbMaster.GetPlaylistID(targetId, playlistName);

            try
            {
                // The attribute value is 1 for auto-update and 0 otherwise; it is written to the
                // playlist attribute at the end.
                int autoUpdate = prop.AutoUpdate ? 1 : 0;
                // プロパティをXML形式に変換
                string xmlProperty = SmartPlaylistFunction.ToString(prop);
                // For a one-time playlist the settings are first saved with the value 1, before
                // the filtered view is built. The final write below then sets the value back to 0.
                if (!prop.AutoUpdate)
                {   // 一度だけ
                    _dbMaster.SetPlaylistAtt(targetId,
                                 playlistID,
                                 (int)PlaylistAttribute.DynamicPlaylistModified,
                                 PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID,
                                 new int[] { 1 },
                                 new string[] { xmlProperty });

                    // 設定にマッチしたプレイリストを作成
                    List<string> songIds = new List<string>();
                    DataView sdv = _dbMaster.CreateCustomFilteredView(targetId, playlistName, null, null);
                    try
                    {
                        for (int i = 0; i < sdv.Count; i++)
                        {
                            // Copies each matching SONG_ID in view order; the playlist contents
                            // are then replaced with this snapshot in one call.
                            songIds.Add((string)sdv[i]["SONG_ID"]);
                        }
                    }
                    finally
                    {
                        if (sdv != null)
                        {
                            sdv.Dispose();
                        }
                    }
                    _dbMaster.ReplacePlaylistSong(targetId, playlistName, songIds);
                }
                else
                {   // ライブアップデート

                    // A live-update playlist starts with no stored songs.
                    _dbMaster.ReplacePlaylistSong(targetId, playlistName, new string[] { });
                }

                // The XML settings and the auto-update value are written last, whichever branch
                // ran.
                _dbMaster.SetPlaylistAtt(targetId,
                              playlistID,
                              (int)PlaylistAttribute.DynamicPlaylistModified,
                              PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID,
                              new int[] { autoUpdate },
                              new string[] { xmlProperty });

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds an auto-updating transfer list of songs whose SYNCHRONIZED value is not "-",
        /// capped at 90% of the stored available area. Returns null when ModelType is null or
        /// empty.
        /// </summary>
        private SmartPlaylistProperty GetSmartPlaylistPropertyForWWN(ITargetDevice target)
        {
            TargetExtendInfo targetExtInfo = TargetExtendInfo.GetTargetExtendInfo(target);
            if (string.IsNullOrEmpty(targetExtInfo.ModelType))
            {
                return null;
            }

            // 最大値を求める
            ulong limitMaxValue = (ulong)(targetExtInfo.AvailableAreaSize * 0.9);

            // 単位を MByteに変換
            float limitMaxMegaValue = MemorySizeUtility.ToMegabytes((long)limitMaxValue);

            // なんで 99999MBかというと、単位の変更で GB表記からMB表記に変わるときに
            // 99999MB → 102400MB(100GB)となり、
            // Exceed Lift対象ではなくなり、プレイリストに入らなくなる。
            // 100GB以上のときもあるが、あまり大きい数値を扱わないにように、
            // 99999MBを闘値にした
            // 99999 <= SIZE < 102400 MB
            int limitValue = 0;
            SmartPlaylistLimitType limitType = SmartPlaylistLimitType.None;
            // Megabyte results above 99999 switch to gigabytes. For example, 184320 MB becomes
            // (int)(184320 / 1024.0) = 180 GigaBytes, while 50000 MB stays 50000 MegaBytes.
            if (limitMaxMegaValue > 99999)
            {
                limitValue = (int)(limitMaxMegaValue / 1024.0);

                limitType = SmartPlaylistLimitType.GigaBytes;
            }
            else
            {
                limitValue = (int)limitMaxMegaValue;

                limitType = SmartPlaylistLimitType.MegaBytes;
            }

            // プロパティ
            SmartPlaylistProperty prop = new SmartPlaylistProperty();
            prop.AndMatch = true;                                       // AndOr切り替え=And
            prop.AutoUpdate = true;                                     // 自動更新
            prop.ExceedLimit = true;                                    // 制限超えを含む
            prop.LimitType = limitType;                                 // 制限の種類：容量
            prop.LimitValue = limitValue;                               // 制限値
            prop.RandomSeed = 0;                                        // ランダムのシード値 ※ソートしない：エクステンドからの移行扱いで動作
            prop.SortOrder = SmartPlaylistSortOrderType.ARTIST_NAME;    // ソート対象項目
            prop.SortOrderReverce = false;                              // 逆にソートしない
            prop.UseRules = true;                                       // スマートプレイリストの条件欄を使用する


            // 条件：１個目
            SmartPlaylistRuleRecord rule = new SmartPlaylistRuleRecord();
            rule.DateUnit = SmartPlaylistDateUnit.None;                 // ユーザー設定可能となる日付の場合のみ設定する値
            // Together with Value "-", this keeps songs whose SYNCHRONIZED field is anything other
            // than "-".
            rule.Operator = SmartPlaylistOperatorType.NotEqual;
            rule.RandomSeed = 0;                                        // ランダムのシード値
            rule.Target = SmartPlaylistTarget.SYNCHRONIZED;             // 条件対象
            rule.UseCondition = true;                                   // 条件を使用する
            rule.Value = "-";                                           // デフォルトは同期済み扱いにする

            prop.Rules.Add(rule);

            return prop;
        }

        /// <summary>
        /// Looks up the playlist row in T_PLAYLIST by target and name. A row whose _CFD_ON is above
        /// zero gets the crossfade icon, a row with a non-null _DYN_MOD gets the auto-playlist
        /// icon, and everything else, including a missing row, gets the plain playlist icon.
        /// </summary>
        private TreeViewPlaylistIcon GetTargetPlaylistIcon(uint targetId, string playlistName)
        {
            TreeViewPlaylistIcon retVal = TreeViewPlaylistIcon.Playlist;

            DataTable dataTable = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_PLAYLIST");
            using (DataView playlistView = new DataView())
            {
                playlistView.Table = dataTable;
                // DataView.Find searches on the sort key columns, so the sort must list TARGET_ID
                // then PLAYLIST_NAME in the same order as the key array.
                playlistView.Sort = "TARGET_ID, PLAYLIST_NAME";
                // The target id is cast to int to match the column type Find compares against.
                // Find returns -1 when no row matches.
                int rowIndex = playlistView.Find(new object[] { (int)targetId, playlistName });
                if (rowIndex >= 0)
                {
                    DataRow row = playlistView[rowIndex].Row;
                    // Crossfade is checked first, so a crossfade playlist that is also dynamic
                    // shows the crossfade icon.
                    if (row.IsNull("_CFD_ON") == false && (int)row["_CFD_ON"] > 0)
                    {
                        retVal = TreeViewPlaylistIcon.Crossfade;
                    }
                    else
                    {
                        if (row.IsNull("_DYN_MOD") == false)
                        {
                            retVal = TreeViewPlaylistIcon.AutoPlaylist;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// True only in the target all-songs display mode, when the row's "_1" cell has the
        /// dynamic-playlist-song bit set. Every other mode returns false.
        /// </summary>
        private bool ContainsDynamicPlaylistSongs(DataGridViewRow row)
        {
            bool retVal = false;

            if (row == null)
            {
                throw new ArgumentNullException("row");
            }

            if (filelist.DataGridView.DisplayMode == DISPLAY_MODE.TARGET_ALLSONGS)
            {
                // The cell value is cast straight to int, and the bit test keeps only
                // DYNAMIC_PLAYLIST_SONG, so other state bits do not affect the result.
                int state1 = (int)row.Cells["_1"].Value;
                if ((state1 & (int)SONG_STATE.DYNAMIC_PLAYLIST_SONG) > 0)
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        private PlaylistTypeInfo GetTargetPlaylistType(uint targetId, string playlistName)
        {
            // A target id of 0 or an empty name returns None/None without reading the table.
            if (targetId == 0 || string.IsNullOrEmpty(playlistName))
            {
                return new PlaylistTypeInfo(PlaylistTypes.None, PlaylistSubTypes.None);
            }

            PlaylistTypes playlistType = PlaylistTypes.None;
            PlaylistSubTypes playlistSubType = PlaylistSubTypes.None;

            DataTable dataTable = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_PLAYLIST");
            using (DataView playlistView = new DataView())
            {
                playlistView.Table = dataTable;
                playlistView.Sort = "TARGET_ID, PLAYLIST_NAME";
                int rowIndex = playlistView.Find(new object[] { (int)targetId, playlistName });

                if (rowIndex >= 0)
                {
                    DataRow row = playlistView[rowIndex].Row;
                    // A null _DYN_MOD marks a static playlist, and _CFD_ON then splits it into
                    // crossfade or normal.
                    if (row.IsNull("_DYN_MOD"))
                    {
                        playlistType = PlaylistTypes.Static;
                        if (row.IsNull("_CFD_ON") == false && (int)row["_CFD_ON"] > 0)
                        {
                            playlistSubType = PlaylistSubTypes.Crossfade;
                        }
                        else
                        {
                            playlistSubType = PlaylistSubTypes.Normal;
                        }
                    }
                    else
                    {
                        playlistType = PlaylistTypes.Dynamic;

                        // For a dynamic playlist, 0 means without live update and 1 means with it.
                        // Any other value keeps the subtype None but the type Dynamic.
                        switch ((int)row["_DYN_MOD"])
                        {
                            case 0:
                                playlistSubType = PlaylistSubTypes.WithoutLiveUpdate;
                                break;
                            case 1:
                                playlistSubType = PlaylistSubTypes.WithLiveUpdate;
                                break;
                        }
                    }
                }
            }

            // A name not found in the table also returns None/None, because both locals keep their
            // initial values.
            return new PlaylistTypeInfo(playlistType, playlistSubType);
        }

        #endregion
    } //end MainFrameForm
}     //end namespace Zalnodor
