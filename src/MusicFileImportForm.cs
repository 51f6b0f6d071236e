/*
 * Runs a modal progress dialog while a background worker imports music files into the master
 * database. It can also analyze each new song and collect the songs into a playlist. Load asks
 * whether to analyze, then starts the STA worker with the file paths. DoWork walks the files
 * through SongFinder, skips unchanged or declined ones, reads tag info, fills in artwork from
 * folder images, analyzes, and writes songs and attributes. Progress goes to the UI handlers
 * through ReportProgress. When the worker needs the user (overwrite question, DRM warning), it
 * marshals a dialog to the UI thread and blocks on an auto-reset handle until the dialog sets it.
 * The form refuses to close until RunWorkerCompleted, and OnFormClosed restores any file mask
 * saved by SetImportFileMask.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Data;

using Zalnodor.Utility;
using Zalnodor.Music.Types;
using Zalnodor.Music.File;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database;
using Zalnodor.Properties;
using Zalnodor.Common;

namespace Zalnodor
{
    public partial class MusicFileImportForm : Controls.IxdavoForm
    {
        /// <summary>
        /// The fileAccessBackgroundWorker_* handlers are attached to this worker in the
        /// constructor, and every ReportProgress, CancelAsync and CancellationPending call in this
        /// class goes through it.
        /// </summary>
        private Utility.STABackgroundWorker _staBackgroundWorker = new STABackgroundWorker();

        /// <summary>
        /// DoWork calls into this directly for timestamps, inserts, attributes and playlist writes,
        /// so an import needs a non-null instance.
        /// </summary>
        IMasterDatabase2? _dbMaster;

        /// <summary>
        /// Caller-supplied display text: the checking text fills the path label at start, the
        /// processing title prefixes the caption during analysis, and the completed-file text
        /// prefixes the count label.
        /// </summary>
        string? _fileCheckingTitleString;
        string? _fileCheckingString;
        string? _processingTitleString;
        string? _completedFileNumberString;

        /// <summary>
        /// Input list for the worker. Load passes this array as the worker argument, and DoWork
        /// copies it before use.
        /// </summary>
        string[]? _filePaths;
        /// <summary>
        /// Written by the worker thread, once per file that gets through the write steps without a
        /// caught exception. Read back through ImportedFileNumber after the dialog ends.
        /// </summary>
        int _importedFileCount;
        /// <summary>
        /// Set only by the Yes answer in Load. It gates analysis of new songs and decides whether
        /// an unanalyzed song gets the zero-valued 1001 attribute.
        /// </summary>
        private bool _IsAnalyzeImpressionData;
        /// <summary>
        /// When true, a changed file that is already registered is rewritten without asking the
        /// user.
        /// </summary>
        private bool _IsLibraryUpdate;
        private bool _IsDragDrop;
        /// <summary>
        /// OnFormClosing cancels every close while this is false. Only RunWorkerCompleted sets it,
        /// so the cancel button and Escape can request cancellation but cannot close the form
        /// before the worker ends.
        /// </summary>
        private bool _IsUserCloseRequest;

        /// <summary>
        /// Counts songs inserted while analysis was off, failed, or was not attempted.
        /// </summary>
        private int _importedFileWithoutAnalysisCount;

        /// <summary>
        /// Playlist mode is on when isPlaylist accepts this name, that is, when it is neither null,
        /// empty nor a single tab.
        /// </summary>
        private string _playlistName = "";

        /// <summary>
        /// Playlist owner id handed to AddPlaylistSongs when the collected IDs are written.
        /// </summary>
        private uint _targetId;
        /// <summary>
        /// Set when the playlist cap is hit. RunWorkerCompleted then shows the limit warning.
        /// </summary>
        bool _isOverPlaylistSongsCount;

        /// <summary>
        /// Tells fileAccessBackgroundWorker_ProgressChanged which display to update for a report.
        /// </summary>
        internal enum ProgressType
        {
            FileImporting,
            PlaylistUpdating,
        }

        /// <summary>
        /// Payload sent as UserState with each report. The file/analysis overload leaves Type at
        /// its default, FileImporting.
        /// </summary>
        internal class ProgressNotifyData
        {
            internal string? FilePath;
            internal bool IsAnalyze;
            /// <summary>
            /// File progress value; -1 means the total isn't known yet, which the UI shows as a
            /// marquee.
            /// </summary>
            internal int percentage;
            internal int importtedFiles;
            internal ProgressType Type;
        };

        /// <summary>
        /// Auto-reset handle the worker waits on after asking the UI thread for the overwrite
        /// dialog. The dialog method sets it once, which releases exactly one wait and resets.
        /// </summary>
        private System.Threading.EventWaitHandle? _syncConfirmOverwriteWaitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);
        private delegate void ConfirmOverwriteAlreadyRegisteredDelegate(string overwriteFile);
        private ConfirmOverwriteAlreadyRegisteredDelegate? _confirmOverwriteHandler;
        /// <summary>
        /// Last overwrite dialog result. DoWork treats OK and Cancel as answers for all later
        /// changed files, so no further dialog appears. Any other value asks again for the next
        /// file.
        /// </summary>
        private DialogResult _overWriteState;

        /// <summary>
        /// Same handshake as the overwrite handle, used for the DRM warning.
        /// </summary>
        private System.Threading.EventWaitHandle? _syncConfirmDRMErrorWaitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);
        private delegate void ConfirmDRMErrorDelegate(string overwriteFile);
        private ConfirmDRMErrorDelegate? _confirmDRMErrorHandler;

        /// <summary>
        /// Mask that was active before SetImportFileMask replaced it. None means there is nothing
        /// to restore.
        /// </summary>
        private FileMask _fileMask;

        /// <summary>
        /// Stores the settings, wires the worker events, and points both confirm delegates at this
        /// form's dialog methods. Because their Target is this form, the Confirm methods can use it
        /// as an ISynchronizeInvoke to reach the UI thread from the worker.
        /// </summary>
        public MusicFileImportForm(
            IMasterDatabase2? dbMaster,
            bool dragDrop,
            uint targetId,
            string playlistName,
            bool libraryUpdate,
            string? fileCheckTitle, string? fileCheking, string? processingTitle, string? completeFile)
        {
            InitializeComponent();

            _dbMaster = dbMaster;

            _fileCheckingTitleString = fileCheckTitle;
            _fileCheckingString = fileCheking;
            _processingTitleString = processingTitle;
            _completedFileNumberString = completeFile;

            _IsLibraryUpdate = libraryUpdate;
            _IsDragDrop = dragDrop;
            _playlistName = playlistName;
            _targetId = targetId;

            // These handlers must be attached before Load calls RunWorkerAsync, which is why they
            // are wired here and not in Load.
            _staBackgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(fileAccessBackgroundWorker_DoWork);
            _staBackgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(fileAccessBackgroundWorker_ProgressChanged);
            _staBackgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(fileAccessBackgroundWorker_RunWorkerCompleted);

            _confirmOverwriteHandler = ConfirmOverwriteAlreadyRegisteredShowDialog;
            _confirmDRMErrorHandler = ConfirmDRMErrorShowDialog;
        }

        /// <summary>
        /// Setting a new list also resets the imported count. The getter returns null until a list
        /// has been set.
        /// </summary>
        public string[] FilePaths
        {
            get { return _filePaths; }
            set
            {
                _filePaths = value;
                _importedFileCount = 0;
            }
        }

        /// <summary>
        /// Single-file form of FilePaths. The getter reads the first entry, so a list must already
        /// be set.
        /// </summary>
        public string FilePath
        {
            get { return _filePaths[0]; }
            set
            {
                _filePaths = new string[1];
                _filePaths[0] = value;
                _importedFileCount = 0;
            }
        }

        /// <summary>
        /// Updated on the worker thread. It is final only after the worker completes.
        /// </summary>
        public int ImportedFileNumber
        {
            get { return _importedFileCount; }
        }

        public int ImportedFileNumberWithoutAnalysis
        {
            get { return _importedFileWithoutAnalysisCount; }
        }

        /// <summary>
        /// The analysis question is asked before the worker starts, so the answer holds for the
        /// whole run. The bar starts as a marquee with range 0..0 until the worker's first report
        /// switches it to 0..100.
        /// </summary>
        private void MusicFileImportForm_Load(object? sender, EventArgs e)
        {
            if (MessageBox.Show(
                Resources.String_IsAnalyzeSommelierData,
                ProductName,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question).Equals(DialogResult.Yes))
            {
                _IsAnalyzeImpressionData = true;
            }

            _importedFileCount = 0;
            filePathLabel.Text = null;
            fileNumberLabel.Text = null;

            fileImportProgressBar.Minimum = 0;
            fileImportProgressBar.Maximum = 0;
            fileImportProgressBar.Value = 0;
            fileImportProgressBar.Style = ProgressBarStyle.Marquee;

            filePathLabel.Text = _fileCheckingString;

            // DoWork reads this array from e.Argument and copies it, so it must be non-null here.
            _staBackgroundWorker.RunWorkerAsync(_filePaths);
        }

        /// <summary>
        /// Only requests cancellation. DoWork checks the flag before each file and inside the
        /// analysis callback, and the form stays open until the worker completes.
        /// </summary>
        private void cancelButton_Click(object? sender, EventArgs e)
        {
            _staBackgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Blocks every close, whether from the user or from code, until _IsUserCloseRequest is
        /// set. The base handler still runs so FormClosing subscribers see the event.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (_IsUserCloseRequest.Equals(false))
            {
                e.Cancel = true;
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Restores the saved file mask however the import ended, so the global SongFinder mask
        /// doesn't keep the import-only setting.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            RollbackImportFileMask();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Packs file or analysis progress into the payload. The same percentage also goes as the
        /// progress value, which the analysis branch shows in the caption.
        /// </summary>
        private void AsyncProgressReport(bool IsAnalyze, string? filePath, int percentage, int importtedFiles)
        {
            var ctx = new ProgressNotifyData
            {
                IsAnalyze = IsAnalyze,
                FilePath = filePath,
                percentage = percentage,
                importtedFiles = importtedFiles,
            };
            _staBackgroundWorker.ReportProgress(percentage, ctx);
        }

        /// <summary>
        /// Phase-change report with progress 0. The short sleep gives the UI thread a chance to
        /// process the report before the worker continues.
        /// </summary>
        private void AsyncProgressReport(ProgressType type)
        {
            var ctx = new ProgressNotifyData
            {
                Type = type,
            };
            _staBackgroundWorker.ReportProgress(0, ctx);
            Thread.Sleep(1);
        }

        /// <summary>
        /// Runs the whole import inside an M4AWorking scope, which is disposed whether the core
        /// returns or throws.
        /// </summary>
        private void fileAccessBackgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            using (new Music.File.M4AWorking())
            {
                fileAccessBackgroundWorker_DoWork_core(sender, e);
            }
        }

        /// <summary>
        /// The worker body. Each enumerated path goes through these steps in order: cancel and cap
        /// checks, a DB timestamp comparison, reading tag info, a DRM skip, artwork lookup,
        /// optional analysis, a periodic commit/GC, the DB write, and attribute writes. Per-file
        /// errors are logged and skipped. OutOfMemoryException survives one retry per step and
        /// otherwise ends the import. Playlist IDs are written in one call after the loop.
        /// </summary>
        private void fileAccessBackgroundWorker_DoWork_core(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // zipFiles is the array from Load. The copy in paths is what playlist mode enumerates.
            string[]? zipFiles = e.Argument as string[];
            string[] paths = new string[zipFiles.Length];
            zipFiles.CopyTo(paths, 0);
            bool drm_message_with_error = false; // 未再生コンテンツエラーは表示されましたか？
            // Counts files that reached the periodic step. It drives the commit/GC block that runs
            // every 100 such files.
            int lastTick = 0;
            // Total used for percentages. In folder mode the count runs concurrently and its
            // callback writes this captured local later, so early files see 0 and report -1
            // (marquee). In playlist mode it is the input length.
            int _allFileCount = 0;

            _importedFileCount = 0; // ファイルを取り込みした数

            // The counting delegate runs asynchronously, so the import loop does not wait for the
            // full count before starting.
            if (!isPlaylist(_playlistName)){
                SongFinder.GetFind2CountDelegate getFind2Count = SongFinder.GetFind2Count;
                getFind2Count.BeginInvoke(zipFiles, (ar) => {
                    _allFileCount = getFind2Count.EndInvoke(ar);
                }, null);
            }

            // One analyzer serves every file. analyzedData is overwritten by each analysis through
            // its ref parameter and read only right after a successful one.
            SongAnalyze _songAnalyze = new SongAnalyze();
            SongAnalyze.AnalyzedData analyzedData = default(SongAnalyze.AnalyzedData);

            // Report -1 with no path: UpdateImportFileProgressDisplay resets the bar to 0..100 in
            // blocks.
            AsyncProgressReport(false, null, -1, _importedFileCount);

            // Stored file timestamps keyed by path, captured once before the loop. Songs inserted
            // during this run are not in it.
            var dbTime = _dbMaster.GetFileDateTimeDictionary(null);

            // Committed and restarted in the periodic step, and committed in finally, but only
            // while it is non-null.
            System.Data.IDbTransaction? transaction = null;

            // Starts at -1 so the first file becomes 0 after the increment and reports 0%.
            int count = -1;

            // Upper-cased directory of the last reported file. A report is sent only when the
            // directory changes, compared case-insensitively. The initial empty value makes the
            // first file report.
            string? lastLogPath = "";

            // write info to DBのピクチャ
            // ファイルと登録済みのアートワーク画像を紐づける
            // これには、さらにDBの更新も含まれる
            var pictureCache = new KeyValuePair<string, Zalnodor.Music.Types.IPictureContents?>(string.Empty, null);

            // Any exception other than OutOfMemoryException is logged and rethrown. It reaches
            // RunWorkerCompleted as e.Error, and finally still commits and collects.
            try
            {
                // Folder mode enumerates the original input with the distinct flag set. Playlist
                // mode uses the copy with the flag cleared and takes its length as the total, so
                // percentages are known from the first file.
                bool distinct = false;
                string[] targets;
                if (!isPlaylist(_playlistName))
                {
                    targets = zipFiles;
                    distinct = true;
                }
                else
                {
                    targets = paths;
                    distinct = false;
                    _allFileCount = targets.Length;
                }

                // Per-file work sits in its own try, so a database or file error on one path is
                // logged and the loop continues with the next.
                foreach (string path in SongFinder.enumFiles(targets, distinct))
                {
                    // Stays -1 when no total is known, which the UI shows as a marquee.
                    var percentage = -1;

                    try
                    {
                        ISongFile? song = null;
                        ISongInfo? song_info = null;
                        var analyzed = false;
                        var insertSongID = string.Empty;
                        var isLibraryUpdate = false;

                        // for プログレスバーに使用
                        System.Threading.Thread.Sleep(1);

                        // Example: 250 files in total, the 50th file has count 49, and 49*100/250
                        // = 19%. The cap at 100 covers enumeration yielding more files than the
                        // concurrent count reported.
                        count++;
                        if (0 < _allFileCount)
                        {
                            percentage = count * 100 / _allFileCount;
                            if (100 < percentage) percentage = 100;
                        }

                        // 停止リクエスト状態？
                        if (this._staBackgroundWorker.CancellationPending)
                        {
                            break;
                        }

                        // Playlist full: stops the whole loop, not just this file. In folder mode
                        // no IDs are collected, so this never triggers.
                        if (!IsAvailableAddSongToPlaylist) {
                            _isOverPlaylistSongsCount = true;
                            break;
                        }

                        {
                            // Retry pattern used for each step below: the first
                            // OutOfMemoryException is logged, a GC runs, and the step repeats. A
                            // second one is rethrown and ends the import.
                            var retryCount = 0;
                            while (true)
                            {
                                try
                                {
                                    // リストが分かった場合の進捗情報を更新
                                    var dirName = Path.GetDirectoryName(path);
                                    // Directory comparison is case-insensitive through ToUpper.
                                    // The stored value is upper-case but the reported path keeps
                                    // its original case.
                                    if (dirName.ToUpper() != lastLogPath)
                                    {
                                        lastLogPath = dirName.ToUpper();
                                        AsyncProgressReport(false, dirName, percentage, _importedFileCount);
                                    }

                                    // 曲ファイルの指定OKかどうか
                                    song = SongFinder.GetSongFile(path);

                                    // Only files already in the database need a decision. A new
                                    // file keeps its song and is inserted later.
                                    if (song != null && dbTime.ContainsKey(song.filePath))
                                    {
                                        var fi = new FileInfo(song.filePath);
                                        var oldTime = dbTime[song.filePath];
                                        // The next step drops the sub-second part (10,000,000
                                        // ticks per second), so 12:00:05.73 becomes 12:00:05 and
                                        // the comparison with the stored time is at whole-second
                                        // resolution.
                                        var nowTime = fi.LastWriteTimeUtc;
                                        //10MHz表現部分を丸める処理のため、クリック102tick単位でに丸める
                                        //100n秒を丸めるのでなく、一晩さに丸める
                                        nowTime = nowTime.AddTicks(-(nowTime.Ticks % 10000000));

                                        // プレイリスト取り込みでは、登録済み曲でも処理を行いたい
                                        if (isPlaylist(_playlistName))
                                        {
                                            //---- プレイリストに追加
                                            var songID = song.readSongInfo().SONG_ID;
                                            // Songs already registered are added to the playlist
                                            // here, before the timestamp check, so unchanged files
                                            // still join it. New songs are added after insertion
                                            // instead, so each file is added once.
                                            if (AddPlaylistSongID(songID))
                                            {
                                                AsyncProgressReport(false, path, percentage, _importedFileCount);
                                                Thread.Sleep(50);
                                            }
                                        }

                                        // Same timestamp: nothing to update, so the file is
                                        // skipped.
                                        if (oldTime.Equals(nowTime))
                                        {
                                            // 更新日時が同じなのため
                                            // DBとの差異はない
                                            song = null;

                                        }
                                        else if (_IsLibraryUpdate == false)
                                        {
                                            // A stored OK or Cancel answers for every later
                                            // changed file. Otherwise the user is asked about this
                                            // file, and a No or any non-Yes result skips it.
                                            if (_overWriteState == DialogResult.OK)
                                            {
                                                // 更新に上書きしていい判定
                                            }
                                            else if (_overWriteState == DialogResult.Cancel)
                                            {
                                                // 更新に上書きしてはダメ
                                                song = null;
                                            }
                                            else if (!ConfirmOverwriteAlreadyRegistered(path))
                                            {
                                                // 各個別判定
                                                song = null;
                                            }
                                        }

                                        // A registered file that wasn't skipped is rewritten as an
                                        // update instead of inserted, which also rules out
                                        // analysis and the 1004 reset for it.
                                        if (null != song)
                                        {
                                            //ライブラリ更新
                                            isLibraryUpdate = true;
                                        }
                                    }
                                    // Success leaves the retry loop. Only OutOfMemoryException
                                    // repeats the step.
                                    break;
                                }
                                catch (OutOfMemoryException)
                                {
                                    if (0 < retryCount)
                                        throw;
                                    else
                                    {
                                        ExceptionLog.Write("Recover OutOfMemory@FileImport.GetFile");
                                        GC.Collect();
                                    }
                                    retryCount++;
                                }
                            }
                        }

                        // Null here means not a song file, unchanged, or declined for overwrite.
                        if (song == null)
                        {
                            continue; // song = null は、スキップ
                        }

                        // リストが分かった場合の進捗情報を更換
                        AsyncProgressReport(false, path, percentage, _importedFileCount);


                        //
                        // 書き込み
                        //

                        // song_infoを取得
                        {
                            // Tag info read with the same single-retry rule for
                            // OutOfMemoryException.
                            var retryReadInfo = 0;
                            while (true)
                            {
                                try
                                {
                                    song_info = song.readSongInfo();
                                    break;
                                }
                                catch (OutOfMemoryException)
                                {
                                    if (0 < retryReadInfo)
                                        throw;
                                    else
                                    {
                                        ExceptionLog.Write("Recover OutOfMemory@FileImport.ReadSongInfo");
                                        GC.Collect();
                                    }
                                    retryReadInfo++;
                                }
                            }
                        }

                        if (null == song_info)
                        {
                            continue;
                        }

                        //DRMのあるファイルの取り込み判定
                        // 取り込まない
                        if (song_info.IS_PROTECTED.Equals(true))
                        {
                            // Protected files are never imported. Only the first one shows the
                            // warning, which blocks the worker until the user dismisses it.
                            if (drm_message_with_error.Equals(false))
                            {
                                ConfirmMusicFileWithDRM(path);
                                drm_message_with_error = true;
                            }
                            // 何回もダイアログを出さない
                            continue;
                        }

                        // write pict
                        try
                        {
                            // アートワークがタグの内部に含まれなかった時のみ
                            if (song_info.PICT_ID == null)
                            {
                                // Folder artwork is used only when the tags have no picture. Any
                                // failure in this lookup is swallowed, so the song is still
                                // imported without artwork.
                                var dn = Path.GetDirectoryName(path);
                                // The folder is searched once per directory change. The cache is
                                // reset to "no picture" first, so a folder without images isn't
                                // searched again for its next files.
                                if (pictureCache.Key != dn)
                                {
                                    pictureCache = new KeyValuePair<string, Zalnodor.Music.Types.IPictureContents?>(dn, null);

                                    // ファイルを探してみる
                                    var folder = Path.GetDirectoryName(path);
                                    // Candidates are tried in this order, and the first existing
                                    // file wins.
                                    foreach (var fn in new string[] { 
                                        "Folder.bmp", "Folder.jpeg", "Folder.jpg", "Folder.png", "AlbumArtSmall.bmp", "AlbumArtSmall.jpeg", "AlbumArtSmall.jpg", "AlbumArtSmall.png" })
                                    {
                                        var filepath = Path.Combine(folder, fn);
                                        if (File.Exists(filepath))
                                        {
                                            var pic = Music.Types.PictureContents.FromFile(filepath);
                                            pictureCache = new KeyValuePair<string, Zalnodor.Music.Types.IPictureContents?>(folder, pic);
                                            break;
                                        }
                                    }
                                }

                                // The key check keeps a picture from a previous directory from
                                // being attached to a file in another one.
                                if (pictureCache.Key == dn && null != pictureCache.Value)
                                {
                                    song_info.PICT_ID = pictureCache.Value;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // song_infoの解析
                        if (SongFinder.isSongFile(path) && !isLibraryUpdate && _IsAnalyzeImpressionData)
                        {
                            // Analysis runs only for new song files, and only when the user chose
                            // it in Load. Updates keep their existing analysis.
                            var retryReadInfo = 0;
                            while (true)
                            {
                                try
                                {
                                    // Duration is passed in milliseconds, e.g. 215.4 s becomes
                                    // 215400. The callback returns false to abort on cancel, and
                                    // otherwise reports analysis progress, which the UI shows in
                                    // the caption.
                                    analyzed = _songAnalyze.AnalyzeOnePath(false,
                                        path,
                                        (uint)song_info.FILE_SIZE,
                                        (uint)(song_info.DURATION * 1000),
                                        (uint)song_info.SAMPLE_RATE,
                                        (uint)song_info.SAMPLE_CH,
                                        song_info.GENRE_NAME,
                                        ref analyzedData,
                                        (now, max) =>
                                        {
                                            // ユーザキャンセル判定
                                            if (this._staBackgroundWorker.CancellationPending)
                                                return false;

                                            AsyncProgressReport(true, null, now, _importedFileCount);
                                            return true;
                                        });

                                    break;
                                }
                                catch (OutOfMemoryException)
                                {
                                    if (0 < retryReadInfo)
                                        throw;
                                    else
                                    {
                                        ExceptionLog.Write("Recover OutOfMemory@FileImport.Analyze");
                                        GC.Collect();
                                    }
                                    retryReadInfo++;
                                }
                                catch (Exception)
                                {
                                    // Any other analysis error counts as "not analyzed". The song
                                    // is still written, and it is counted as imported without
                                    // analysis.
                                    analyzed = false;
                                    break;
                                }
                            }

                            // 停止リクエスト状態？
                            if (this._staBackgroundWorker.CancellationPending)
                            {
                                // Cancel during analysis leaves the loop before this song is
                                // written.
                                break;
                            }
                        }

                        // production のざっくり評価向上
                        if (0 == lastTick % 100)
                        {
                            // lastTick starts at 0 and cycles back to 1, so this runs on the 1st,
                            // 101st, 201st... file that gets here. Skipped files don't advance it.
                            // Each run commits and restarts any open transaction, then forces a
                            // full collection once something was imported.
                            if (null != transaction)
                            {
                                transaction.Commit();
                                transaction.Dispose();
                                transaction = _dbMaster.BeginTrans();
                                lastTick = 1;
                            }

                            if (0 < _importedFileCount)
                            {
                                GC.Collect();
                                GC.WaitForPendingFinalizers(); //Finalizerを呼び出す
                                GC.Collect(); //Finalizerによって開放されたリソースを開放す
                            }
                            lastTick = 0;
                        }
                        lastTick++;


                    { // write info and analize to DB
                        var retryWriteInfo = 0;
                        while (true)
                        {
                            try
                            {
                                // Updates go through MasterDBObject3.updateSongsCore, so an update
                                // requires _dbMaster to be that type, or the cast throws.
                                if (isLibraryUpdate)
                                {
                                    // Rebuild mask minus the import date, so an update leaves the
                                    // original import date alone. With no artwork, picture data is
                                    // left out as well, so the stored picture isn't overwritten.
                                    var mask = UpdateSongsMask.ForReCreate;
                                    // 「取込み日」にクリアしない
                                    mask &= ~UpdateSongsMask.InputDate;

                                    if (song_info.PICT_ID == null)
                                    {
                                        mask &= ~UpdateSongsMask.PicData;
                                    }

                                    ((MasterDBObject3)_dbMaster).updateSongsCore(new string[] { song_info.SONG_ID },
                                        mask, song_info, false);
                                }
                                else
                                {
                                    // Inserts the song and returns its new ID. The duplicate
                                    // callback always allows, because the overwrite decision was
                                    // already made above.
                                    insertSongID = _dbMaster.AddSong_NoEvent(0, song_info,
                                        (ISongInfo oldSong, ISongInfo newSong) =>
                                        {
                                            // 再説のため、すでにケアしている
                                            return true;
                                        });
                                }

                                // 解析結果が想定外の場合 : 感性情報なしにする
                                // 更新の時に、感性情報なしをテストしてはならない
                                // 上書き時に、感性情報が設定してあったなら、それをキープしなければならない
                                if (!isLibraryUpdate)
                                {
                                    // Every newly inserted song first gets attribute 1004 with
                                    // zeroed values, analyzed or not. Updates skip this so their
                                    // existing attributes stay.
                                    _dbMaster.SetSongAtt(insertSongID,
                                        1004,
                                        1,
                                        new int[] { 0, 0, 0, 0, 0 },
                                        new string[] { "", "", "", "", "" });

                                    if (false == analyzed)
                                    {
                                        _importedFileWithoutAnalysisCount++;
                                    }
                                }
                                break;
                            }
                            catch (OutOfMemoryException)
                            {
                                if (0 < retryWriteInfo)
                                    throw;
                                else
                                {
                                    ExceptionLog.Write("Recover OutOfMemory@FileImport.WriteSong");
                                    GC.Collect();
                                }
                                retryWriteInfo++;
                            }
                        }
                    }


                        // Only new inserts have an ID here. Updates leave insertSongID empty and
                        // skip playlist and attribute writes.
                        if (string.Empty != insertSongID)
                        {
                            var retryWriteAtt = 0;
                            while (true)
                            {
                                try
                                {
                                    if (isPlaylist(_playlistName))
                                    {
                                        // If the cap is reached, the ID is dropped and the
                                        // overflow flag is set, which stops the loop at the next
                                        // file.
                                        AddPlaylistSongID(insertSongID);
                                    }

                                    // 書き込んだあと、
                                    // 楽曲ファイル
                                    //  なら、解析結果を入れる
                                    //  でなければ、感性情報なし
                                    if (SongFinder.isSongFile(path))
                                    {
                                        // Three outcomes: analyzed songs get attribute 1001 from
                                        // the analysis and a final 100% analysis report. Songs
                                        // imported with analysis off get a zeroed 1001. Songs
                                        // where analysis failed get no 1001 and keep only the 1004
                                        // record written earlier.
                                        if (analyzed)
                                        {
                                            _dbMaster.SetSongAtt(
                                                insertSongID,
                                                1001,
                                                0,
                                                new int[] { analyzedData.CategoryID, 0, analyzedData.ZapPos, 2, 0 }, null);

                                            AsyncProgressReport(true, null, 100, _importedFileCount);

                                        }
                                        else if (!_IsAnalyzeImpressionData)
                                        {
                                            _dbMaster.SetSongAtt(
                                                insertSongID,
                                                1001,
                                                0,
                                                new int[] { 0, 0, 0, 0 }, null);
                                        }
                                    }
                                    break;
                                }
                                catch (OutOfMemoryException)
                                {
                                    if (0 < retryWriteAtt)
                                        throw;
                                    else
                                    {
                                        ExceptionLog.Write("Recover OutOfMemory@FileImport.WriteAttributes");
                                        GC.Collect();
                                    }
                                    retryWriteAtt++;
                                }
                            }
                        }

                        // DB write
                        _importedFileCount++;

                        // array of GC
                        song = null;

                        // Tag info is released after each file so large imports don't accumulate
                        // it. Files skipped earlier with continue don't reach this line.
                        song_info.Dispose();
                        song_info = null;
                    }
                    catch (MusicDatabaseException dbe)
                    {
                        // Database and file errors skip the rest of this file, so it is not
                        // counted. Logging includes the path.
                        ExceptionLog.Write(dbe, "dberror file=" + path + " " + dbe.Message);
                    }
                    catch (MusicFileException mfe)
                    {
                        ExceptionLog.Write(mfe, "fileerror file=" + path + " " + mfe.Message);
                    }
                    catch (OutOfMemoryException)
                    {
                        // Out-of-memory is not absorbed per file. It ends the import.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        ExceptionLog.Write(ex, "fileerror file=" + path + " " + ex.Message);
                    }

                    // リストが分かった場合の進捗情報を更換
                    AsyncProgressReport(false, path, percentage, _importedFileCount);
                }

                // 追加した曲が 1曲もない場合をカウントして、リターン値にしたい
                if (isPlaylist(_playlistName) && _playlistSongIds.Count > 0)
                {
                    // Runs after the loop however it ended (completion, cancel or playlist cap).
                    // Collected IDs are written in one call while the UI shows a wait message with
                    // cancel disabled.
                    AsyncProgressReport(ProgressType.PlaylistUpdating);
                    _dbMaster.AddPlaylistSongs(_targetId, _playlistName, 0, _playlistSongIds, null);
                    _playlistSongIds.Clear();
                }
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so RunWorkerCompleted receives it as e.Error.
                ExceptionLog.Write(ex, "MusicFileImpoertForm.cs");
                throw;
            }
            finally
            {
                // Commits whatever the periodic step left open, even when the loop ended by
                // exception.
                if (null != transaction)
                {
                    transaction.Commit();
                    transaction.Dispose();
                }

                GC.Collect();
                GC.WaitForPendingFinalizers(); //Finalizerを呼び出す
                GC.Collect(); //Finalizerによって開放されたリソースを開放す
            }

            // 開放が不十分なため、
            // しばしの間、小さなメモリを確保
            try
            {
                // Probes for 1 MB of free memory. If the probe fails, another collection runs. On
                // Mono the probe is skipped.
                using (new System.Runtime.MemoryFailPoint(1))
                {
                }
            }
            catch (InsufficientMemoryException)
            {
                GC.Collect();
            }
            catch (NotImplementedException)
            {
                // Mono has no MemoryFailPoint
            }
        }

        /// <summary>
        /// Runs on the UI thread. Playlist phase: marquee, wait text, cancel disabled. Analysis
        /// report: percentage in the caption. Otherwise: file path, bar and count.
        /// </summary>
        private void fileAccessBackgroundWorker_ProgressChanged(object? sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            var notify = (ProgressNotifyData)e.UserState;

            if (notify.Type == ProgressType.PlaylistUpdating)
            {
                fileImportProgressBar.Style = ProgressBarStyle.Marquee;
                filePathLabel.Text = Resources.String_Message_Wait;
                cancelButton.Enabled = false;
            }
            else if (notify.IsAnalyze)
            {
                // install status
                Text = string.Format("{0}  ({1}%)", _processingTitleString, e.ProgressPercentage);
            }
            else
            {
                UpdateImportFileProgressDisplay(notify.FilePath, notify.percentage, notify.importtedFiles);
            }
        }

        /// <summary>
        /// Allows closing first so any later path can close the form. A worker error is rethrown on
        /// the UI thread. A cancelled run closes at once. Otherwise the bar is filled and the form
        /// closes after one second.
        /// </summary>
        private void fileAccessBackgroundWorker_RunWorkerCompleted(object? sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            _IsUserCloseRequest = true;

            if (null != e.Error)
            {
                throw e.Error;
            }

            // A cancelled run sets the dialog result to Cancel, which makes the else branch below
            // close immediately.
            if (e.Cancelled.Equals(true))
            {
                this.DialogResult = DialogResult.Cancel;
            }

            // Cap warning is shown only in playlist mode, after the collected songs have been
            // written.
            if (isPlaylist(_playlistName) && _isOverPlaylistSongsCount) {
                MessageBox.Show(
                    Resources.String_SongInPlaylistExeedAllowLimit,
                    ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }

            if (this.DialogResult != DialogResult.Cancel)
            {
                DelayInvokerTimerImpl delay = new DelayInvokerTimerImpl();

                // Bar set to full, and switched to blocks if it was a marquee, so the final second
                // shows a completed bar.
                fileImportProgressBar.Value = fileImportProgressBar.Maximum;

                if (fileImportProgressBar.Style == ProgressBarStyle.Marquee)
                {
                    fileImportProgressBar.Style = ProgressBarStyle.Blocks;
                }

                // If the form closes during the one-second wait, the pending delayed close is
                // cancelled.
                this.FormClosing += (s, a) =>
                {
                    delay.Cancel();
                };

                // Delays the close by 1000 ms so the finished state stays visible.
                delay.Invoke(1000, () =>
                {
                    try
                    {
                        Close();
                    }
                    catch (System.InvalidOperationException)
                    {
                        // detect the job done quickly
                        //  form is already closed on Dispose
                    }
                });
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Switches to a 0..max block bar and clears both labels. It is called with 100 because
        /// file progress is a percentage.
        /// </summary>
        private void InitImportFileProgressDisplay(int max)
        {
            fileImportProgressBar.Minimum = 0;
            fileImportProgressBar.Maximum = max; // max を100にしてもらう
            fileImportProgressBar.Value = 0;
            fileImportProgressBar.Style = ProgressBarStyle.Blocks;

            filePathLabel.Text = null;
            fileNumberLabel.Text = null;
        }

        /// <summary>
        /// E.g. completed text "Imported" and value 12 give "Imported 12".
        /// </summary>
        private string GetFileNumberString(int value)
        {
            return String.Format("{0} {1}", _completedFileNumberString, value);
        }

        /// <summary>
        /// A -1 report with no path resets the display to 0..100. A -1 report with a path shows the
        /// path and, being out of range, switches to marquee. A value within 0..Maximum shows
        /// blocks at that value.
        /// </summary>
        private void UpdateImportFileProgressDisplay(string? file, int value, int importedFiles)
        {
            // GUIの表示開始
            if (value == -1)
            {
                if (file == null || file == "")
                {
                    InitImportFileProgressDisplay(100);
                    return;
                }
            }

            filePathLabel.Text = file;
            if (fileImportProgressBar.Minimum <= value && value <= fileImportProgressBar.Maximum) {
                if (fileImportProgressBar.Style != ProgressBarStyle.Blocks)
                {
                    fileImportProgressBar.Style = ProgressBarStyle.Blocks;
                }
                fileImportProgressBar.Value = value;
            } else {
                if (fileImportProgressBar.Style != ProgressBarStyle.Marquee)
                {
                    fileImportProgressBar.Style = ProgressBarStyle.Marquee;
                }
            }

            fileNumberLabel.Text = GetFileNumberString(importedFiles);
        }

        /// <summary>
        /// Subscribers are combined into _confirmOverwriteHandler, the same field
        /// ConfirmOverwriteAlreadyRegistered invokes.
        /// </summary>
        private event ConfirmOverwriteAlreadyRegisteredDelegate? OnConfirmOverwriteShowDialog
        {
            add
            {
                // Lock-free add: the combined delegate is stored only if the field still holds the
                // value read; otherwise the loop retries with the newer value.
                ConfirmOverwriteAlreadyRegisteredDelegate current = _confirmOverwriteHandler;
                ConfirmOverwriteAlreadyRegisteredDelegate expected;
                do
                {
                    expected = current;
                    ConfirmOverwriteAlreadyRegisteredDelegate updated = (ConfirmOverwriteAlreadyRegisteredDelegate)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<ConfirmOverwriteAlreadyRegisteredDelegate>(ref _confirmOverwriteHandler, updated, expected);
                }
                while ((object)current != expected);
            }
            // Removing the last handler leaves the field null, and
            // ConfirmOverwriteAlreadyRegistered then returns false without asking.
            remove
            {
                ConfirmOverwriteAlreadyRegisteredDelegate current = _confirmOverwriteHandler;
                ConfirmOverwriteAlreadyRegisteredDelegate expected;
                do
                {
                    expected = current;
                    ConfirmOverwriteAlreadyRegisteredDelegate updated = (ConfirmOverwriteAlreadyRegisteredDelegate)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<ConfirmOverwriteAlreadyRegisteredDelegate>(ref _confirmOverwriteHandler, updated, expected);
                }
                while ((object)current != expected);
            }
        }

        /// <summary>
        /// Runs on the UI thread. The result is stored before the handle is set, so the waiting
        /// worker reads the new answer once it wakes.
        /// </summary>
        private void ConfirmOverwriteAlreadyRegisteredShowDialog(string overwriteFile)
        {
            using (ConfirmImportFileOverwriteForm dialog = new ConfirmImportFileOverwriteForm())
            {
                dialog.Description = Resources.String_AlreadyImpotedOverwiteSongInfo;
                dialog.FilePath = overwriteFile;

                _overWriteState = dialog.ShowDialog();
            }

            _syncConfirmOverwriteWaitHandle.Set();
        }

        /// <summary>
        /// Called from the worker. The handler's Target is this form and InvokeRequired is true off
        /// the UI thread, so Invoke shows the dialog synchronously. By the time WaitOne runs the
        /// handle is already set, so it passes at once and auto-resets. Yes/OK return true. Cancel,
        /// No and any other result return false.
        /// </summary>
        private bool ConfirmOverwriteAlreadyRegistered(string overwriteFile)
        {
            if (null != _confirmOverwriteHandler)
            {
                var invoker = _confirmOverwriteHandler.Target as System.ComponentModel.ISynchronizeInvoke;
                if (invoker != null && invoker.InvokeRequired)
                {
                    invoker.Invoke(_confirmOverwriteHandler, new object[] { overwriteFile });
                }
                else
                {
                    _confirmOverwriteHandler.Invoke(overwriteFile);
                }

                _syncConfirmOverwriteWaitHandle.WaitOne();

                switch (_overWriteState)
                {
                    case DialogResult.OK:
                    case DialogResult.Yes:
                        return true;

                    case DialogResult.Cancel:
                    case DialogResult.No:
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// DRM counterpart of the overwrite event. Subscribers are combined into
        /// _confirmDRMErrorHandler, which ConfirmMusicFileWithDRM invokes.
        /// </summary>
        private event ConfirmDRMErrorDelegate? OnConfirmDRMErrorShowDialog
        {
            add
            {
                ConfirmDRMErrorDelegate current = _confirmDRMErrorHandler;
                ConfirmDRMErrorDelegate expected;
                do
                {
                    expected = current;
                    ConfirmDRMErrorDelegate updated = (ConfirmDRMErrorDelegate)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<ConfirmDRMErrorDelegate>(ref _confirmDRMErrorHandler, updated, expected);
                }
                while ((object)current != expected);
            }
            remove
            {
                ConfirmDRMErrorDelegate current = _confirmDRMErrorHandler;
                ConfirmDRMErrorDelegate expected;
                do
                {
                    expected = current;
                    ConfirmDRMErrorDelegate updated = (ConfirmDRMErrorDelegate)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange<ConfirmDRMErrorDelegate>(ref _confirmDRMErrorHandler, updated, expected);
                }
                while ((object)current != expected);
            }
        }
        /// <summary>
        /// Shows the warning owned by this form with the file path, then releases the waiting
        /// worker.
        /// </summary>
        private void ConfirmDRMErrorShowDialog(string overwriteFile)
        {

            var message = Resources.String_FileImport_NotImportMusicFileWithDRM + "\r\n\r\n" + overwriteFile;
            MessageBox.Show(
                this,
                message,
                ProductName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);

            _syncConfirmDRMErrorWaitHandle.Set();
        }


        /// <summary>
        /// BeginInvoke returns immediately, so WaitOne is what holds the worker until the user
        /// dismisses the warning on the UI thread.
        /// </summary>
        private void ConfirmMusicFileWithDRM(string overwriteFile)
        {
            if (null != _confirmDRMErrorHandler)
            {
                var invoker = _confirmDRMErrorHandler.Target as System.ComponentModel.ISynchronizeInvoke;
                if (invoker != null && invoker.InvokeRequired)
                {
                    invoker.BeginInvoke(_confirmDRMErrorHandler, new object[] { overwriteFile });
                }
                else
                {
                    _confirmDRMErrorHandler.Invoke(overwriteFile);
                }

                _syncConfirmDRMErrorWaitHandle.WaitOne();
            }
        }

        /// <summary>
        /// Swaps the global SongFinder mask for this import. It must be called before the worker
        /// enumerates files, and OnFormClosed puts the saved mask back.
        /// </summary>
        public void SetImportFileMask(FileMask userSettingFileMask)
        {
            //一部の拡張子のファイルのみ取り込みが要求された場合、現在のSongFinder.FileMaskを取り込みが終了するまで保持しておく
            _fileMask = SongFinder.GetFileMask();
            SongFinder.SetFileMask(userSettingFileMask);
        }

        /// <summary>
        /// Restores only when the saved mask isn't None, then clears it, so a second call does
        /// nothing.
        /// </summary>
        private void RollbackImportFileMask()
        {
            //_fileMasksの中身が入っているならリバーホーすうるぜよ。
            //そうでない場合はいろいろ入らないぜよ
            if (_fileMask != FileMask.None)
            {
                SongFinder.SetFileMask(_fileMask);
                _fileMask = FileMask.None;
            }
        }

        /// <summary>
        /// Playlist song IDs collected during the loop and written in one AddPlaylistSongs call
        /// after it.
        /// </summary>
        List<string> _playlistSongIds = new List<string>();
        int MAX_PLAYLIST_SONG_COUNT = PlaylistDefines.MaxPlaylistSongAllowLimit;

        /// <summary>
        /// Null, empty and a single tab all mean folder import. Any other name turns on playlist
        /// mode.
        /// </summary>
        static bool isPlaylist(string playlistName)
        {
            if (string.IsNullOrEmpty(playlistName) || playlistName == "" || playlistName == "\t")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds while below the cap. When full, it drops the ID, sets the overflow flag and returns
        /// false.
        /// </summary>
        bool AddPlaylistSongID(string songID)
        {
            if (_playlistSongIds.Count < MAX_PLAYLIST_SONG_COUNT)
            {
                _playlistSongIds.Add(songID);
                return true;
            }

            _isOverPlaylistSongsCount = true;
            return false;
        }

        /// <summary>
        /// Checked before each file. In folder mode the list stays empty, so this stays true.
        /// </summary>
        bool IsAvailableAddSongToPlaylist{
            get{
                if (_playlistSongIds.Count < MAX_PLAYLIST_SONG_COUNT)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
