/*
 * Runs a library-to-device synchronization on a background worker while the UI thread handles
 * every dialog. ExecuteSynchronization checks free size, crossfade settings, the target folder and
 * a user confirmation. It then pauses background work and playback, disables controls and starts
 * backgroundWorkerSync. DoWork builds a KMEVXSynchronizer whose progress and file-problem
 * callbacks send questions to the UI thread with BeginInvoke/EndInvoke. The abort button, the
 * progress callback and the abort dialog share the _syncCancel flag under lock(this).
 * SyncRunWorkerCompleted restores everything after a run, and also when the user declines to
 * start.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Windows.Forms;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Music;
using Zalnodor.Music.File;
using Zalnodor.Music.File.Sync;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Zalnodor.Win32;
using System.ComponentModel;

namespace Zalnodor
{
	/// <summary>
	/// メインフォーム。
	/// </summary>
	public partial class MainFrameForm : System.Windows.Forms.Form, System.Windows.Forms.IMessageFilter
	{
        //同期
        private void ExecuteSynchronization(uint targetId, IxdavoSyncButton syncButton)
        {
            // A zero id or a null button means there is nothing to sync, so the method returns
            // before any background work is paused.
            if (targetId == 0 || syncButton == null) return;
            //処理が既にあったら停止する
            if (this.IsSynchronousProcessing)
            {
                // A press while a sync is running becomes an abort request through the abort
                // handler. The button stays disabled until the next progress report or
                // SyncRunWorkerCompleted enables it again.
                this.syncAbortButton_Click(this, EventArgs.Empty);
                syncButton.Enabled = false;
                return;
            }

            //一時バックアッププロセスの一時停止！！
            BackgroundAnalyzeSuspend();
            // Background analysis and backgroundFP are paused before any check runs, so every
            // early return below must call resumeBackground.
            backgroundFP.Suspend();
            // A sync that does not start resumes them as SyncRunWorkerCompleted does.
            SubDelegate resumeBackground = delegate
            {
                // Resumes only one of the two, in the same way as SyncRunWorkerCompleted. If
                // backgroundFP is still suspended it is resumed; otherwise background analysis is
                // resumed.
                if (this.backgroundFP.IsSuspended)
                {
                    this.backgroundFP.Resume();
                }
                else
                {
                    BackgroundAnalyzeResume();
                }
            };
            
            //対象となるデバイスの空き容量を確認
            bool syncContinue = this.TargetTotalSizeChecBoforeSynchronousProcessing(targetId);
            // TargetTotalSizeChecBoforeSynchronousProcessing shows its own error message before
            // returning false, so nothing more is reported here.
            if (syncContinue.Equals(false)) 
            {
                resumeBackground();
                return;
            }

            //CrossFade設定を確認
            if (!ComfirmCrossfadeSettings(targetId))
            {
                // A false result from the crossfade confirmation cancels the sync before any state
                // is changed.
                resumeBackground();
                return;              
            }

            //v2.1.4以前のDBの場合、登録日時を最終更新日で更新
            UpdateExtInfoBeforeSynchronization();

            // The flag is reset before the worker starts. A value left over from an aborted run
            // would otherwise make the first progress report ask about aborting.
            this._syncCancel = false;
            // The button stays disabled during the folder check and is enabled again either on
            // failure or once the controls are locked.
            syncButton.Enabled = false;
            // This is a struct filled in field by field. Passing it to RunWorkerAsync boxes a
            // copy, which DoWork unboxes.
            SyncProcWorkerThreadArgs e1Arg;
            e1Arg.TargetId = targetId;

            //対象リムーバブルドライブの確認
            if (this.CheckTargetFolder(e1Arg.TargetId).Equals(false))
            {
                // IsSynchronousProcessing has not been set yet, so only the background work and
                // the button need restoring.
                resumeBackground();
                syncButton.Enabled = true;
                return;
            }

            // From here on, the playback, control, watcher and background changes are undone only
            // by SyncRunWorkerCompleted, whether the worker finishes or the user declines at the
            // confirmation.
            this.IsSynchronousProcessing = true;
            PlaybackSuspendBeforeSynchronization();
            ControlEnabledForSynchronousProcessing(false);
            // The worker is created once and its handlers are attached once, so repeated syncs
            // reuse it without adding handlers twice.
            IntializeSTABackgroundWorker();
            StopTargetFileSystemWatcher();
            syncButton.Enabled = true;


            // Declining the confirmation goes through SyncRunWorkerCompleted(false, …) so that the
            // state changed above is restored. No success message is shown.
            if (TargetConditionSettingBeforeSynchronize() == true)
            {
                var device = _dbMaster.TargetDevices[targetId];
                var info = TargetExtendInfo.GetTargetExtendInfo(device);
                // For this Sync_Stat and ModelType combination, recoverV20Target runs on the real
                // folder before the worker starts. On success, status 1 is stored with the running
                // assembly's version in both the database and the device's config file.
                if (info.Sync_Stat == 0 && info.ModelType == "08TOS")
                {
                    var targFolder = _managedPathContext.GetRealPath(device.TargetFolder);
                    var result = this.recoverV20Target(targFolder);
                    if (result == true)
                    {
                        info.Sync_Store(Assembly.GetExecutingAssembly().GetName().Version, 1);
                        TargetExtendInfo.SetTargetExtendInfo(device, info);
                        _dbMaster.UpdateDevice(device);
                        WriteTargetDeviceConfigSetting(targFolder, device);
                    }
                }

                backgroundWorkerSync.RunWorkerAsync(e1Arg);
                // The animation is stopped by SyncRunWorkerCompleted when the worker finishes.
                syncButton.AnimationStart();
            }
            else
            {
                SyncRunWorkerCompleted(false, syncButton);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Every dialog it needs is marshalled with BeginInvoke followed
        /// by EndInvoke, which blocks this thread until the user answers. The bool placed in
        /// e.Result is unboxed by backgroundWorkerSync_RunWorkerCompleted.
        /// </summary>
        private void backgroundWorkerSync_DoWork(object sender, DoWorkEventArgs e)
        {
            SyncProcWorkerThreadArgs args = (SyncProcWorkerThreadArgs)e.Argument;

            //転送設定
            ConfirmOverwriteState syncConfirmOverwriteState
                        = this.InitialConfirmOverwriteState((TrnasSettingSameName)this._userSettingAccesser.SameNameSetting);
            // Both transfer settings are read once per run. syncConfirmOverwriteState is a local
            // captured by the file callback, so "all" answers made during the run change it for
            // later files.
            TrnasSettingNotTrnas caseOfNotTransferedSettting = (TrnasSettingNotTrnas)this._userSettingAccesser.NotTransferSetting;

            // The synchronizer calls this on each step. It reports progress, then checks
            // _syncCancel; if the flag is set, it asks the user on the UI thread. It returns true
            // to continue and false to stop.
            ProgressDelegate progress = new ProgressDelegate(
                delegate(int now, int max)
                {
                    bool result = true;
                    SyncProcWorkerThreadProgressResult pr;
                    pr.Now = now;
                    pr.Max = max;
                    // The percentage argument carries the raw step count. ProgressChanged reads
                    // Now and Max from UserState instead.
                    backgroundWorkerSync.ReportProgress(now, pr);
                    // _syncCancel is written on the UI thread, so both reads here take the same
                    // lock as the writers.
                    lock (this)
                    {
                        if (this._syncCancel)
                        {
                            result = false;
                        }
                    }
                    //続行・中止をメインスレッドで聞く
                    if (result.Equals(false))
                    {
                        SubDelegate conShowDialogDelegate = new SubDelegate(this.ConfirmSyncAbortShowDialog);
                        // EndInvoke blocks until the dialog closes. For example, after an abort
                        // press sets _syncCancel: answering No clears the flag, so result becomes
                        // true and copying goes on; answering Yes leaves it set, so result stays
                        // false.
                        IAsyncResult value = this.BeginInvoke(conShowDialogDelegate);
                        this.EndInvoke(value);
                        lock (this)
                        {
                            if (this._syncCancel)
                            {
                                result = false;
                            }
                            else
                            {
                                result = true;
                            }
                        }
                    }
                    return result;
                }
                );

            FileSyncCallback callbackFileSync = new FileSyncCallback(
                delegate(FileSyncProblem probrem, string fileRead, string fileWrite, Exception ex)
                {
                    switch (probrem)
                    {
                        case FileSyncProblem.Delete: // ファイルが削除される際
                            // Deletions on the target are always approved without asking the user.
                            return FileSyncAnswer.Do;
                        case FileSyncProblem.Overwrite: // 同名のファイルが存在する場合
                            // The ref argument is the captured local, so AllYes or AllNo answered
                            // for one file applies to every later conflict in this run.
                            return this.SyncConfirmOverwrite(fileRead, fileWrite, ref syncConfirmOverwriteState);
                        case FileSyncProblem.CopyError:     // コピーの際のエラー
                            return this.SyncConfirmWriteError(fileWrite, caseOfNotTransferedSettting, ex);
                        case FileSyncProblem.IOError:       // IOの際のエラー
                            {
                                // IO errors only show the message; SyncIOExceptionError then
                                // returns Do.
                                return this.SyncIOExceptionError(ex.Message);
                            }
                        case FileSyncProblem.ReadError:     // リードの際のエラー
                        case FileSyncProblem.DeleteError:   // 削除の際のエラー
                            {
                                // Read and delete errors share one inline dialog, built and shown
                                // on the UI thread through BeginInvoke.
                                FunctionDelegate<FileSyncAnswer, Exception, string> ec = delegate(Exception exReason, string errorFile)
                                {
                                    string errorMessage = Properties.Resources.String_Message_ErrorHasOccurred;
                                    if (exReason != null)
                                    {
                                        errorMessage += "\n";
                                        errorMessage += exReason.Message;
                                    }
                                    // Maps the dialog buttons to answers: Abort to Stop, Ignore to
                                    // Skip, Retry to Do. A result outside these three throws
                                    // inside the invoked delegate, and the catch around EndInvoke
                                    // below turns that into Stop.
                                    Dictionary<ConfirmDialogResult, FileSyncAnswer> wd = new Dictionary<ConfirmDialogResult, FileSyncAnswer>() { 
							    { ConfirmDialogResult.Abort,FileSyncAnswer.Stop },
							    { ConfirmDialogResult.Ignore,FileSyncAnswer.Skip },
							    { ConfirmDialogResult.Retry,FileSyncAnswer.Do }
						    };

                                    using (ConfirmSyncFileWriteErrorForm dialogWindow = new ConfirmSyncFileWriteErrorForm(errorMessage, errorFile))
                                    {
                                        if (probrem == FileSyncProblem.ReadError)
                                        {
                                            // Only read errors replace the dialog caption with the
                                            // product name; delete errors keep the form's own
                                            // caption.
                                            dialogWindow.Text = Application.ProductName;
                                        }
                                        dialogWindow.ShowDialog(this);
                                        return wd[dialogWindow.ConfirmWriteErrorDialogResult];
                                    }
                                };
                                // Chooses which path to show: the target path for a delete error,
                                // the source path for a read error.
                                Dictionary<FileSyncProblem, string> fileNames = new Dictionary<FileSyncProblem, string>()
                        {
                            { FileSyncProblem.DeleteError, fileWrite },
                            { FileSyncProblem.ReadError, fileRead }                            
                        };
                                IAsyncResult value = this.BeginInvoke(ec, ex, fileNames[probrem]);
                                FileSyncAnswer ret;
                                try
                                {
                                    // EndInvoke returns the delegate's result as object. Any
                                    // exception raised while the dialog runs is logged and treated
                                    // as Stop.
                                    ret = (FileSyncAnswer)this.EndInvoke(value);
                                }
                                catch (Exception exEx)
                                {
                                    ExceptionLog.Write(exEx, probrem.ToString());
                                    ret = FileSyncAnswer.Stop;
                                }
                                return ret;
                            } //ダイアログの処理
                        default:
                            // Any other problem kind stops the sync.
                            return FileSyncAnswer.Stop;
                    }

                });
            try
            {
                //同期処理構築・実行
                //ターゲットの情報を取得
                var targetDevice = this._dbMaster.TargetDevices[this._songSelectParams.TargetDevice];
                TargetExtendInfo teInfo = TargetExtendInfo.GetTargetExtendInfo(targetDevice);

                //ターゲットフォルダ名を取得
                string strPath = this._managedPathContext.GetRealPath(targetDevice.TargetFolder);

                //DB破損チェック（ないと思うけど心配なので…）
                if (String.IsNullOrEmpty(teInfo.RegisterdProduct))
                {
                    //（２．０対応）理論上確実に２．０で同期した機種以外は存在し得ない。
                    teInfo.RegisterdProduct = C_RegisterdProductForDevice;
                }

                //MyMusicフォルダがある場合は削除するように同期フラグを変更
                teInfo.Sync_Store(Assembly.GetExecutingAssembly().GetName().Version, 3);
                // Status 3 is written to the database and the config file before copying starts.
                // Status 2 replaces it only after a successful run, so an interrupted run leaves 3
                // recorded.
                TargetExtendInfo.SetTargetExtendInfo(targetDevice, teInfo);
                _dbMaster.UpdateDevice(targetDevice);
                // @config.ini ファイルに 同期しました という フラグを埋め込みます
                WriteOnlyTargetDeviceConfigSetting(strPath, targetDevice);


                // SyncToTarget drives the whole copy and calls progress and callbackFileSync on
                // this thread. Its bool result becomes e.Result.
                var synchronizer = new KMEVXSynchronizer(this._dbMaster, targetDevice, progress, callbackFileSync);
                bool result = synchronizer.SyncToTarget();
                e.Result = result;
                if (result)
                {
                    //同期に使わった処理された楽曲をセットしておく
                    this.syncUnsuporttedSongs = new UnSusuportedSongs(synchronizer.UnsupportedSongs);
                }
            }
            catch (ErrorStopException e1)
            {
                ExceptionLog.Write(e1, "Sync");
                // An ErrorStopException is only logged, with no dialog, and counts as failure.
                e.Result = false;
            }
            catch (Exception e2)
            {
                ExceptionLog.Write(e2, "Sync");
                Trace.WriteLine(e2.StackTrace);
                // Any other exception is logged, traced and shown to the user on the UI thread.
                // The Do answer returned by the call is discarded.
                this.SyncIOExceptionError(e2.Message);
                e.Result = false;
            }
            // e.Result is a boxed object, so true.Equals is true only for a boxed true.
            if (true.Equals(e.Result))
            {
                //同期時刻とCMPDB生成時のMMVerを入れる

                var targetDevice = this._dbMaster.TargetDevices[this._songSelectParams.TargetDevice];
                TargetExtendInfo teInfo = TargetExtendInfo.GetTargetExtendInfo(targetDevice);
                // On success, status 2 and the running assembly's version are stored in both the
                // database and the device config file.
                teInfo.Sync_Store(Assembly.GetExecutingAssembly().GetName().Version, 2);
                TargetExtendInfo.SetTargetExtendInfo(targetDevice, teInfo);
                string strPath = this._managedPathContext.GetRealPath(targetDevice.TargetFolder);
                _dbMaster.UpdateDevice(targetDevice);
                WriteOnlyTargetDeviceConfigSetting(strPath, targetDevice);
            }
        }

        private void backgroundWorkerSync_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
                // Runs on the UI thread. Enabling the button on each report lets it be pressed
                // again after an abort press disabled it.
                panelTargetInfo.syncExcuteButton.Enabled = true;
                SyncProcWorkerThreadProgressResult progress
                    = (SyncProcWorkerThreadProgressResult)e.UserState;
                this.UpdateSyncPanelProgress(progress.Now, progress.Max, true);
                panelTargetInfo.syncExcuteButton.Invalidate();
        }

        private void backgroundWorkerSync_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The cast requires DoWork to have stored a bool in e.Result.
            SyncRunWorkerCompleted((bool) e.Result, panelTargetInfo.syncExcuteButton);
        }

        /// <summary>
        /// Restores the state changed in ExecuteSynchronization. It is called both when the worker
        /// completes and directly when the user declines to start.
        /// </summary>
        private void SyncRunWorkerCompleted(bool result, IxdavoSyncButton syncButton)
        {
            if (this.backgroundFP.IsSuspended)
            {
                this.backgroundFP.Resume();
            }
            else
            {
                BackgroundAnalyzeResume();
            }
            syncButton.AnimationStop();
            // Results and the completion message appear only for a successful run that was not
            // cancelled.
            if ((!this._syncCancel && result.Equals(true)))
            {

                #region 同期したらfinalに100％を表示
                {
                    this.UpdateSyncPanelProgress(1, 1, true);
                }
                #endregion

                #region 同期エラーを表示
                // The unsupported-song list is filled by DoWork only when SyncToTarget returns
                // true.
                if (this.syncUnsuporttedSongs != null && 0 < this.syncUnsuporttedSongs.Count)
                {
                    if (MessageBox.Show(Properties.Resources.String_Confirm_SyncUnsupportedFileType,
                        this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        // Shows the unsupported songs by their keys against the song master table.
                        // The default button is No, so the list appears only on an explicit Yes.
                        SongListForm.ShowDialog(((MasterDBObject3)this._dbMaster)._T_SONG_MASTER.Table,
                            this.syncUnsuporttedSongs.Keys, Properties.Resources.String_Message_Sync_CannotCopyUnsupportedFile);
                    }
                }
                #endregion

                // アクティブにする 2011.9.17
                this.Activate();
                MessageBox.Show(Properties.Resources.String_SyncProc_Completed, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            #region 片付け
            ((ISongSnapshotSelector)this._dbMaster).SelectSnapshot(
                this._songSnapshot, this._songSelectParams, this._songFilterParams);
            // Teardown runs whether or not the sync succeeded: the button, progress panel and busy
            // flag are reset first, then views, free space, the watcher, controls and playback.
            syncButton.Enabled = true;
            this.UpdateSyncPanelProgress(0, 0, false);
            this.IsSynchronousProcessing = false;
            this.RefreshFileListView();
            this.UpdateTargetFreeSpace();
            this.UpdateTargetFileSystemWatcher();
            ControlEnabledForSynchronousProcessing(true);
            this.PlaybackResumeAfterSynchronization();
            #endregion
        }

        /// <summary>
        /// state is a local copy. Only AllYes and AllNo write back through the ref, so Yes, No and
        /// Overwrite apply to the current file alone and the next conflict asks again.
        /// </summary>
        private FileSyncAnswer SyncConfirmOverwrite(string fileRead, string fileWrite, ref ConfirmOverwriteState syncTimeState)
        {
            ConfirmOverwriteState state = syncTimeState;
            if (state == ConfirmOverwriteState.StopAndDialog)
            {
                FunctionDelegate<ConfirmDialogResult, string> overwriteFileDelegate = new FunctionDelegate<ConfirmDialogResult, string>(this.ConfirmOverwriteShowDialog);
                IAsyncResult value = this.BeginInvoke(overwriteFileDelegate, fileRead);
                ConfirmDialogResult result = (ConfirmDialogResult)this.EndInvoke(value);
                switch (result)
                {
                    case ConfirmDialogResult.Yes:
                        state = ConfirmOverwriteState.AlwaysOverwrite;
                        break;
                    case ConfirmDialogResult.AllYes:
                        state = syncTimeState = ConfirmOverwriteState.AlwaysOverwrite;
                        break;
                    case ConfirmDialogResult.Overwrite:
                        state = ConfirmOverwriteState.LatestOverwrite;
                        break;

                    case ConfirmDialogResult.No:
                        state = ConfirmOverwriteState.AlwaysSkip;
                        break;
                    case ConfirmDialogResult.AllNo:
                        state = syncTimeState = ConfirmOverwriteState.AlwaysSkip;
                        break;
                    case ConfirmDialogResult.Cancel:
                        state = ConfirmOverwriteState.Cancel;
                        break;

                    default:
                        // Any unrecognised dialog result is treated as cancel, which stops the
                        // sync.
                        state = ConfirmOverwriteState.Cancel;
                        break;

                }
            }
            switch (state)
            {
                case ConfirmOverwriteState.AlwaysOverwrite:
                    {
                        return FileSyncAnswer.Do;
                    }
                case ConfirmOverwriteState.AlwaysSkip:
                    {
                        return FileSyncAnswer.Skip;
                    }
                case ConfirmOverwriteState.Cancel:
                    {
                        return FileSyncAnswer.Stop;
                    }
                case ConfirmOverwriteState.LatestOverwrite:
                    {
                        System.IO.FileInfo fileReadInfo = new System.IO.FileInfo(fileRead);
                        System.IO.FileInfo fileWriteInfo = new System.IO.FileInfo(fileWrite);

                        DateTime latestWriteValue = fileReadInfo.LastWriteTime;
                        DateTime latestWrite = fileWriteInfo.LastWriteTime;
                        // LatestOverwrite copies only when the source was written strictly later
                        // than the existing target file. For example, source 10:05 and target
                        // 10:00 gives Do, while equal times give Skip.
                        if (latestWrite.Ticks < latestWriteValue.Ticks)
                        {
                            return FileSyncAnswer.Do;
                        }
                        else
                        {
                            return FileSyncAnswer.Skip;
                        }
                    }
                default:
                    Debug.Assert(false, Properties.Resources.String_Message_ErrorHasOccurred);
                    // Reached only for an unexpected enum value, since every dialog branch above
                    // replaces StopAndDialog with a concrete state.
                    throw new InvalidOperationException(Properties.Resources.String_Message_ErrorHasOccurred);
            }
        }

        private ConfirmOverwriteState InitialConfirmOverwriteState(TrnasSettingSameName caseOfSamaFileNameSetting)
        {
            ConfirmOverwriteState ret;
            // Maps the user's same-name setting to the initial run state. NotOverwrite becomes
            // AlwaysSkip, and unknown values fall back to asking each time.
            switch (caseOfSamaFileNameSetting)
            {
                case TrnasSettingSameName.AlwaysOverwrite:
                    ret = ConfirmOverwriteState.AlwaysOverwrite;
                    break;
                case TrnasSettingSameName.LatestOverwrite:
                    ret = ConfirmOverwriteState.LatestOverwrite;
                    break;
                case TrnasSettingSameName.NotOverwrite:
                    ret = ConfirmOverwriteState.AlwaysSkip;
                    break;
                case TrnasSettingSameName.StopAndDialog:
                    ret = ConfirmOverwriteState.StopAndDialog;
                    break;
                default:
                    ret = ConfirmOverwriteState.StopAndDialog;
                    break;
            }
            return ret;
        }

        private ConfirmDialogResult ConfirmOverwriteShowDialog(string overwriteFile)
        {
            // Runs on the UI thread through BeginInvoke. The dialog is owned by this form and
            // disposed after its result is read.
            using (ConfirmOverwiteForm dialogWindow = new ConfirmOverwiteForm(Properties.Resources.String_ConfirmSyncOverwrite_FollowingAlreadyTransfered, overwriteFile))
            {
                dialogWindow.ShowDialog(this);
                return dialogWindow.ConfirmOverwriteDialogResult;
            }
        }

        private FileSyncAnswer SyncConfirmWriteError(
            string filePath, TrnasSettingNotTrnas nowState, Exception exReason)
        {
            // Continue skips failed files silently, StopAndDialog asks, and any other setting
            // stops the sync.
            if (nowState.Equals(TrnasSettingNotTrnas.Continue))
            {
                return FileSyncAnswer.Skip;
            }
            else if (nowState.Equals(TrnasSettingNotTrnas.StopAndDialog))
            {
                //メインスレッドで停止
                FunctionDelegate<ConfirmDialogResult, string, Exception>
                conWriteError = new FunctionDelegate<ConfirmDialogResult, string, Exception>(
                    this.ConfirmWriteErrorShowDialog);
                IAsyncResult value = this.BeginInvoke(conWriteError, filePath, exReason);
                ConfirmDialogResult result = (ConfirmDialogResult)this.EndInvoke(value);
                // ret starts as Do, so any dialog result other than Abort or Ignore retries the
                // file.
                FileSyncAnswer ret = FileSyncAnswer.Do;
                switch (result)
                {
                    case ConfirmDialogResult.Retry:     //再試行
                        ret = FileSyncAnswer.Do;
                        break;
                    case ConfirmDialogResult.Abort:     //中止
                        ret = FileSyncAnswer.Stop;
                        break;
                    case ConfirmDialogResult.Ignore:     //無視
                        ret = FileSyncAnswer.Skip;
                        break;
                }
                return ret;
            }
            else
            {
                return FileSyncAnswer.Stop;
            }
        }

        private FileSyncAnswer SyncIOExceptionError(string errorMessage)
        {
            //メインスレッドで停止
            SubDelegate<string> errWriteError = new SubDelegate<string>(this.SyncIOErrorShowDialog);
            // Blocks the worker until the error box is closed. The method always returns Do, which
            // tells the synchronizer to carry on.
            IAsyncResult value = this.BeginInvoke(errWriteError, errorMessage);
            this.EndInvoke(value);
            return FileSyncAnswer.Do;
        }

        private ConfirmDialogResult ConfirmWriteErrorShowDialog(string errorFile, Exception exReason)
        {
            // The exception message, when present, is appended on a new line under the write-error
            // text.
            string errorMessage = Properties.Resources.String_SyncProc_WriteError;
            if (exReason != null)
            {
                errorMessage += "\n";
                errorMessage += exReason.Message;
            }
            using (ConfirmSyncFileWriteErrorForm dialogWindow = new ConfirmSyncFileWriteErrorForm(errorMessage, errorFile))
            {
                dialogWindow.ShowDialog(this);
                return dialogWindow.ConfirmWriteErrorDialogResult;
            }
        }

        private void ConfirmSyncAbortShowDialog()
        {
            // Only No clears _syncCancel. Yes leaves it set, so the waiting progress callback
            // returns false.
            if (MessageBox.Show(this, Properties.Resources.String_SyncProc_DoesAbortSyncProc, ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
                .Equals(System.Windows.Forms.DialogResult.No))
            {
                lock (this)
                {
                    _syncCancel = false;
                }
            }
        }

        private void SyncIOErrorShowDialog(string errorMessage)
        {
            MessageBox.Show(this, errorMessage, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private bool CheckTargetFolder(uint targetId)
        {
            bool result = true;
            ITargetDevice device;
            ITargetDictionary dictionary = this._dbMaster.ReadDevices();
            // An id not found among the devices returns true, so the check is skipped and the sync
            // goes ahead.
            if (dictionary.TryGetValue(targetId, out device).Equals(true))
            {
                string targetPath = this._managedPathContext.GetRealPath(device.TargetFolder);
                // A device whose real folder path resolves to null or empty shows an error and
                // blocks the sync.
                if (targetPath == null || targetPath == "")
                {
                    MessageBox.Show(Properties.Resources.String_NoExistFolderPathForCDImage, ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    result = false;
                }
            }
            return result;
        }

        private void ControlEnabledForSynchronousProcessing(bool enabled)
        {
            // The chained assignment gives every listed control the same value. toolBar_Property
            // is set again in EditMenuEnabledForSynchronousProcessing.
            this.filelist.splitContainer_NavigationFileListSplit.Enabled
                = this.toolBar_FileImport.Enabled
                = this.toolBar_FolderImport.Enabled
                = this.toolBar_NewPlaylist.Enabled
                = this.toolBar_AutoPlaylist.Enabled
                = this.toolBar_OptionSetting.Enabled
                = this.toolBar_LibraryUpdate.Enabled
                = this.toolBar_Property.Enabled
                = this.searchPanel.SearchIcon.Enabled
                = this.searchPanel.SelectedItemIcon.Enabled
                = this.searchPanel.SelectItemList.Enabled
                = this.searchPanel.SearchText.ControlEnabled
                = playerView.Enabled
                = playerPanel.Enabled
                = enabled;

            this.FileMenuEnabledForSynchronousProcessing(enabled);
            this.EditMenuEnabledForSynchronousProcessing(enabled);
            this.PlayMenuEnabledForSynchronousProcessing(enabled);
            this.ToolMenuEnabledForSynchronousProcessing(enabled);
            this.TargetInfoPanelEnabledForSync(enabled);
        }

        private void FileMenuEnabledForSynchronousProcessing(bool enabled)
        {
            // On enable, the playlist items are recomputed by UpdateCreatePlaylistMenuEnabled
            // rather than forced on. On disable, both are simply turned off.
            if (enabled)
            {
                this.UpdateCreatePlaylistMenuEnabled();
            }
            else
            {
                this.mainMenu_FileMenu_NewPlaylist.Enabled
                    = this.mainMenu_FileMenu_AutoPlaylist.Enabled
                    = false;
            }
            this.mainMenu_FileMenu_FileImport.Enabled
                = this.mainMenu_FileMenu_FolderImport.Enabled
                = this.mainMenu_FileMenu_CleanupDatabase.Enabled
                = this.mainMenu_FileMenu_ImportPlaylist.Enabled = enabled;
        }

        private void EditMenuEnabledForSynchronousProcessing(bool enabled)
        {
            this.mainMenu_EditMenu_Copy.Enabled
                = this.mainMenu_EditMenu_Paste.Enabled
                = this.mainMenu_EditMenu_Property.Enabled = enabled;
            this.toolBar_Property.Enabled = enabled;
            this.mainMenu_EditMenu_Delete.Enabled
                = this.mainMenu_EditMenu_SelectAll.Enabled = enabled;
        }

        private void PlayMenuEnabledForSynchronousProcessing(bool enabled)
        {
            this.mainMenu_PlayMenu_Play.Enabled
                = this.mainMenu_PlayMenu_IntroSkipPlay.Enabled
                = this.mainMenu_PlayMenu_Next.Enabled
                = this.mainMenu_PlayMenu_Previous.Enabled
                = this.mainMenu_PlayMenu_VolumeDown.Enabled
                = this.mainMenu_PlayMenu_VolumeUp.Enabled
                = this.mainMenu_PlayMenu_VolumeMute.Enabled = enabled;
        }

        private void ToolMenuEnabledForSynchronousProcessing(bool enabled)
        {
            this.mainMenu_ToolMenu_UpdateLibrary.Enabled = enabled;
            this.mainMenu_ToolMenu_OptionSetting.Enabled = enabled;
        }

        private bool TargetTotalSizeChecBoforeSynchronousProcessing(uint targetId)
        {
            bool syncContinue = true;
            ulong totalTrackSize = this.GetTargetTotalSize(targetId);
            ITargetDictionary dictionary = this._dbMaster.ReadDevices();
            ITargetDevice device; 
            bool getResult = dictionary.TryGetValue(targetId, out device);
            if (getResult)
            {
                // TargetSize is cast to ulong before multiplying, so it is treated as megabytes
                // without int overflow. For example, 2048 gives 2,147,483,648 bytes. A total equal
                // to the capacity still passes.
                ulong totalDeviceSize = (ulong)device.TargetSize * 1024 * 1024;
                if (totalDeviceSize < totalTrackSize)
                {
                    string message = Properties.Resources.String_WriteError_NoFreeAreaForWritting;
                    MessageBox.Show(message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    syncContinue = false;
                }
            }
            // An unknown device id skips the comparison and returns true.
            return syncContinue;
        }

        /// <summary>
        /// スレッドで待合せるときに、イベントを取りこぼさないように
        /// UIスレッド通知のみのイベントを回収する。
        /// </summary>
        private void PeekTimerAndPaintMessage()
        {
            // With a null window handle, PeekMessage removes and dispatches every queued message
            // for this thread whose id lies in the WM_PAINT to WM_TIMER range, stopping when none
            // are left.
            Win32API.MSG msg = new Win32API.MSG();
            while (true)
            {
                if (Win32API.PeekMessage(ref msg, 0, (int)Win32API.WMessages.WM_PAINT, (int)Win32API.WMessages.WM_TIMER, Win32API.PeekMsgOption.PM_REMOVE).Equals(false))
                {
                    break;
                }
                Win32API.DispatchMessage(ref msg);
            }
        }

        private void IntializeSTABackgroundWorker()
        {
            // The worker is created on first use only; later calls keep the same instance and
            // handlers.
            if (this.backgroundWorkerSync == null)
            {
                this.backgroundWorkerSync = new STABackgroundWorker();
                backgroundWorkerSync.DoWork += new DoWorkEventHandler(this.backgroundWorkerSync_DoWork);
                backgroundWorkerSync.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerSync_RunWorkerCompleted);
                backgroundWorkerSync.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorkerSync_ProgressChanged);
            }
        }

        private bool TargetConditionSettingBeforeSynchronize()
        {
            // Returns false when the selected device is not registered, and ExecuteSynchronization
            // then ends through SyncRunWorkerCompleted(false).
            if (!this._dbMaster.TargetDevices.ContainsKey(this._songSelectParams.TargetDevice)) return false;

            var targetDevice = this._dbMaster.TargetDevices[this._songSelectParams.TargetDevice];
            TargetExtendInfo teInfo = TargetExtendInfo.GetTargetExtendInfo(targetDevice);
            if (teInfo.Sync_Stat == 0 && teInfo.ModelType == "08TOS")
            {
                String message = Properties.Resources.String_Confirm_PreviousMyMusicFolderWillBeDeleted;
                // Any answer other than Yes cancels. The same Sync_Stat and ModelType test in
                // ExecuteSynchronization then runs the recovery step.
                if (MessageBox.Show(message, AssemblyInfoAccesser.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return false;
                }
            }
            return true;
        }

        private bool TargetsExceedsTheAllowedLimitMessageBox()
        {
            var result = true;

            var targetDictionary = this._dbMaster.TargetDevices;
            long total = 0;
            // Counts the registered devices by enumerating the values.
            foreach (var val in targetDictionary.Values)
            {
                total++;
            }
            //20デバイスまででキック
            if (total >= 20)
            {
                MessageBox.Show(Properties.Resources.String_Message_TargetsExceedsTheAllowedLimit, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                result = false;
                return result;
            }
            else
            {
                return result;
            }
        }
        private bool IsQuickTimeAvailable
        {
            get
            {
                var result = true;
                try
                {
                    // Reports false only when InitializeQTML throws. A nonzero return still counts
                    // as available, and TerminateQTML is called only after a zero return.
                    var nRtn = Zalnodor.Music.File.QTML.QTMLClient.InitializeQTML(0);
                    if (nRtn == 0)
                    {
                        Zalnodor.Music.File.QTML.QTMLClient.TerminateQTML();
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
                return result;
            }
        }
        private bool IsAvailableCrossfadeOnSelectedTarget()
        {
            // Returns false when the selected device is not registered.
            if (!this._dbMaster.TargetDevices.ContainsKey(this._songSelectParams.TargetDevice)) return false;

            var targetDevice = this._dbMaster.TargetDevices[this._songSelectParams.TargetDevice];
            TargetExtendInfo teInfo = TargetExtendInfo.GetTargetExtendInfo(targetDevice);
            // Only these two ModelType values allow crossfade; every other model returns false.
            if ( teInfo.ModelType == "08" ||
                 teInfo.ModelType == "09")
            {
                return true;
            }
            return false;
        }
      }

}
