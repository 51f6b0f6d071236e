/*
 * Prepares the music database at startup and runs the library actions of the main window: cleaning
 * up songs whose files are gone, importing files or folders, and creating or importing playlists.
 * InitializeDataBase creates _songSnapshot, which MainFrameForm_Load binds to the song grid. It
 * also builds _deletePlaylistByImportedSOLBETOR2DB, which MainFrameForm_Shown displays once and
 * then discards. Long operations suspend background analysis, the backgroundFP worker and, for
 * cleanup, playback and the file-system watcher, then resume them in a matching either-or order.
 * After songs change, the snapshot is reselected with _songSelectParams and _songFilterParams and
 * the views are refreshed, and closing stops the analyzers and saves settings before the database
 * is closed in FormClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Web;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Database.DataTables;
using Zalnodor.Music.Types;
using Zalnodor.Music.File;
using Zalnodor.Music.Player;
using Zalnodor.Music.Analyze;
using Zalnodor.DataManager;
using Zalnodor.Properties;
using Zalnodor.Utility;

namespace Zalnodor
{
    public partial class MainFrameForm : Form, IMessageFilter
    {
        /// <summary>
        /// Initialize Database.
        /// </summary>
        private void InitializeDataBase()
        {
            // Check Databse file.
            if (!File.Exists(_localAppDataPath))
            {
                // Create New Empty Database
                DatabaseUpdater.CreateDatabase(_localAppDataPath);
            }

            // Databse Updater.
            DatabaseUpdater.CleanupEvery(_localAppDataPath);

            // Open Database.
            _dbConnectionString = _localAppDataPath;
            // The connection string is the same path that was just created if absent and cleaned
            // up. The snapshot, target removal and device read below all depend on this connection
            // being open.
            _dbMaster.OpenDatabase(_dbConnectionString);

            // Song Snapshot
            _songSnapshot = _dbMaster.CreateSnapshot();

            // Remove target
            IList<TargetModel> deleteTargets = new List<TargetModel>();
            // The USB and CD flags are joined with a bitwise OR so that models of both device
            // types are requested in one call. deleteTargets starts empty, and whatever the two
            // Delete calls leave in it is what the loop below turns into a summary.
            DatabaseUpdater.DeleteUnavailableTarget(_dbMaster, ModelBrowseForm.GetSOLBETORModels(ModelBrowseForm.DeviceType.USB | ModelBrowseForm.DeviceType.CD), deleteTargets);
            DatabaseUpdater.DeleteUnavailableDynamicPlaylist(_dbMaster, deleteTargets);
            // The summary is keyed by target ID. MainFrameForm_Shown shows it in
            // ImportedDatabaseResultForm and then clears it and sets it to null, so it appears
            // only once per start.
            _deletePlaylistByImportedSOLBETOR2DB = new Dictionary<UInt32, DeleteTargetPlaylistItem>();
            foreach (TargetModel target in deleteTargets)
            {
                // A new list is made on every pass but is only used when the target ID has not
                // been seen yet. For a repeated ID, that target's playlists are appended to the
                // entry that already exists.
                IList<DeletePlaylisItem> playlistInfos = new List<DeletePlaylisItem>();
                DeleteTargetPlaylistItem item = null;
                if (_deletePlaylistByImportedSOLBETOR2DB.ContainsKey(target.ID))
                {
                    item = _deletePlaylistByImportedSOLBETOR2DB[target.ID];
                }
                else
                {
                    // A first-seen ID gets an entry holding the target's name and a bitmap created
                    // from its icon, so the summary can still show the target after it has been
                    // removed.
                    item = new DeleteTargetPlaylistItem(target.Name, target.Icon.CreateBitmap(), playlistInfos);
                    _deletePlaylistByImportedSOLBETOR2DB.Add(target.ID, item);
                }

                IxdavoLibraryTargetTreeViewNodeIconIndex playlistIconIndex;
                foreach (PlaylistModel playlist in target.Playlists)
                {
                    // The icon is reset to static on every pass, so one playlist's kind does not
                    // carry over to the next. Only Dynamic and Crossfade change it; any other kind
                    // is shown as a static playlist.
                    playlistIconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.StaticPlaylist;
                    switch (playlist.Kind)
                    {
                        case PlaylistModel.EnumKind.Dynamic:
                            playlistIconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.DynamicPlaylist;
                            break;
                        case PlaylistModel.EnumKind.Crossfade:
                            playlistIconIndex = IxdavoLibraryTargetTreeViewNodeIconIndex.CrossfadePlaylist;
                            break;
                    }
                    item.PlaylistInfos.Add(new DeletePlaylisItem(playlist.Name, playlistIconIndex));
                }
            }

            // Load the device setting.
            _dbDevices = _dbMaster.ReadDevices();
        }

        /// <summary>
        /// Removes song records whose files no longer exist and then vacuums the database, behind a
        /// modal progress dialog. Background work is suspended before the confirmation is shown and
        /// is restored on every exit path: by panelRecovery when the user answers No, and by the
        /// finally block otherwise. The scan and the delete run inside the dialog's Shown handler.
        /// They keep the UI responsive with Application.DoEvents and check bCancel between steps.
        /// </summary>
        private void mainMenu_FileMenu_CleanupDatabase_Click(object sender, EventArgs e)
        {
            // Confirmation.
            string caption = Properties.Resources.String_CleanupDatabase;
            // The two WriteLine calls and the final Write produce three lines with no trailing
            // newline after the question.
            string message;
            using (StringWriter writer = new StringWriter())
            {
                writer.WriteLine(Properties.Resources.String_Message_OptimizeDatabase);
                writer.WriteLine(Properties.Resources.String_Message_RequiresLongTime);
                writer.Write(Properties.Resources.String_Confirm_Execute);
                writer.Flush();
                message = writer.ToString();
            }

            // panelClear and panelRecovery are a pair: everything paused here must be resumed by
            // panelRecovery. If one side changes, the other must change with it.
            SubDelegate panelClear = delegate
            {
                BackgroundAnalyzeSuspend();
                backgroundFP.Suspend();
                PlaybackSuspendBeforeSynchronization();
                this.StopTargetFileSystemWatcher();
            };

            SubDelegate panelRecovery = delegate
            {
                // Resuming backgroundFP when it is suspended takes precedence, and background
                // analysis is resumed only when backgroundFP is not suspended.
                if (backgroundFP.IsSuspended)
                {
                    backgroundFP.Resume();
                }
                else
                {
                    BackgroundAnalyzeResume();
                }
                this.UpdateTargetFileSystemWatcher();
                PlaybackResumeAfterSynchronization();
            };

            // Work is paused before the question appears, so the No branch has to call
            // panelRecovery itself before returning.
            panelClear();
            if (MessageBox.Show(this, message, caption,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
            {
                panelRecovery();
                return;
            }

            ProgressForm frm = new ProgressForm();
            try
            {
                // bCancel is captured by the closures below. FormClosing sets it, and the scan
                // loop and the DeleteSongs callback poll it.
                bool bCancel = false;
                frm.cancelButton.Click += delegate(object s1, EventArgs e1)
                {
                    frm.Close();
                };
                // A user close is refused while the cancel button is disabled, which is the case
                // during the vacuum. Any close that gets through sets bCancel. closeDelegate
                // enables the button before calling Close, so its own close always passes this
                // check.
                frm.FormClosing += delegate(object send1, FormClosingEventArgs arg1)
                {
                    if (arg1.CloseReason == CloseReason.UserClosing &&
                        !frm.cancelButton.Enabled)
                    {
                        arg1.Cancel = true;
                        return;
                    }
                    bCancel = true;
                };
                SubDelegate closeDelegate =
                    delegate
                    {
                        frm.cancelButton.Enabled = true;
                        frm.Close();
                    };

                // The bar starts in marquee mode and switches to blocks only when there are rows
                // to scan.
                frm.Text = this.ProductName;
                frm.filePathLabel.Text = Properties.Resources.String_Message_Wait;
                frm.fileImportProgressBar.Style = ProgressBarStyle.Marquee;
                // All the work runs in the Shown handler, so it starts only once the modal dialog
                // is visible. ShowDialog below does not return until the dialog has closed.
                frm.Shown += delegate(object s1, EventArgs e1)
                {
                    // Check the missing file.
                    List<string> missingSongIDs = new List<string>();
                    using (DataView view = new DataView())
                    {
                        // Sorting by IMPORT_FOLDER and then FILE_NAME makes the scan walk the
                        // songs folder by folder.
                        view.Table = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_SONG_MASTER");
                        view.Sort = "IMPORT_FOLDER, FILE_NAME";
                        // With zero songs the bar stays in marquee mode, the loop does nothing,
                        // and DeleteSongs is called with an empty list.
                        if (0 < view.Count)
                        {
                            frm.fileImportProgressBar.Minimum = 0;
                            frm.fileImportProgressBar.Maximum = view.Count;
                            frm.fileImportProgressBar.Value = 0;
                            frm.fileImportProgressBar.Style = ProgressBarStyle.Blocks;
                            frm.filePathLabel.Text = Properties.Resources.String_Progress_ScanMissingFiles;
                            frm.fileNumberLabel.Text = "0%";
                        }
                        foreach (int index in LoopContext.Counter(view.Count))
                        {
                            DataRow row = view[index].Row;

                            string songId = (string)row["SONG_ID"];
                            string fileName = (string)row["FILE_NAME"];
                            string importFolder = (string)row["IMPORT_FOLDER"];

                            // A song counts as missing when its import folder maps to an empty
                            // real path, or when the file is absent from that folder.
                            string path = _managedPathContext.GetRealPath(new ManagedFilePath(importFolder));
                            if (path == string.Empty ||
                                !System.IO.File.Exists(System.IO.Path.Combine(path, fileName)))
                            {
                                missingSongIDs.Add(songId);
                            }
                            frm.fileImportProgressBar.Value = index;
                            // Integer division is used: at index 1 of 3 songs the label shows
                            // 1*100/3 = 33%.
                            frm.fileNumberLabel.Text = string.Format("{0}%", index * 100 / view.Count);
                            // DoEvents lets the dialog repaint and handle the cancel click that
                            // sets bCancel. Without it, the check below could not see a cancel
                            // until the scan ended.
                            System.Windows.Forms.Application.DoEvents();
                            if (bCancel)
                            {
                                // A cancel during the scan returns before any records are deleted.
                                // Closing is posted to the dialog rather than done inline.
                                frm.BeginInvoke(closeDelegate);
                                return;
                            }
                        }

                        // Cleanup records of the missing file.
                        if (0 < missingSongIDs.Count)
                        {
                            // The bar is re-ranged to the number of missing songs. When none are
                            // missing, it keeps the settings left by the scan.
                            frm.fileImportProgressBar.Minimum = 0;
                            frm.fileImportProgressBar.Maximum = missingSongIDs.Count;
                            frm.fileImportProgressBar.Value = 0;
                            frm.fileImportProgressBar.Style = ProgressBarStyle.Blocks;
                            frm.filePathLabel.Text = Properties.Resources.String_Progress_CleanupRecoeds;
                            frm.fileNumberLabel.Text = "0%";
                        }
                        // The callback updates the progress from nPhase and nTotalPhase and
                        // returns false once bCancel is set, which is how the deletion is asked to
                        // stop early.
                        _dbMaster.DeleteSongs(0, missingSongIDs,
                            delegate(int nPhase, int nTotalPhase)
                            {
                                frm.fileImportProgressBar.Value = nPhase;
                                frm.fileNumberLabel.Text = string.Format("{0}%", nPhase * 100 / nTotalPhase);
                                System.Windows.Forms.Application.DoEvents();
                                return (bCancel == false);
                            });
                        // A cancel during deletion skips the vacuum entirely.
                        if (bCancel)
                        {
                            frm.BeginInvoke(closeDelegate);
                            return;
                        }

                        // Vacuum the database file.
                        frm.fileImportProgressBar.Style = ProgressBarStyle.Marquee;
                        frm.filePathLabel.Text = Properties.Resources.String_Progress_VacuumDatabase;
                        frm.fileNumberLabel.Text = string.Empty;
                        // Disabling cancel here makes FormClosing refuse user closes until
                        // closeDelegate runs after the vacuum completes.
                        frm.cancelButton.Enabled = false;
                        // The vacuum runs asynchronously through the delegate's BeginInvoke, which
                        // keeps the dialog responsive. The completion callback is not on the UI
                        // thread, so it posts closeDelegate to the dialog instead of touching the
                        // form directly.
                        SubDelegate vacuum = _dbMaster.Vacuum;
                        vacuum.BeginInvoke(delegate(IAsyncResult ar)
                        {
                            frm.BeginInvoke(closeDelegate);
                        }, null);
                    }
                };
                frm.ShowDialog(this);
            }
            finally
            {
                // This runs whether the dialog ended by completing, by being cancelled or by an
                // exception. The analyzer's progress is reset, the snapshot is reselected so that
                // deleted songs leave the view, and paused work is resumed last.
                if (_backgroundAnalyzeModule != null)
                {
                    _backgroundAnalyzeModule.ResetProgress();
                }

                // Initialize Song Snapshot 
                frm.Dispose();
                frm = null;
                ((ISongSnapshotSelector)_dbMaster).SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                this.RefreshViewWithoutTargetView();

                panelRecovery();
            }
        }

        /// <summary>
        /// Rebuilds the import dialog's filter from the file-type settings. When any type is
        /// disabled, a first entry listing only the enabled extensions is added, in the form
        /// label(ext;ext)|ext;ext|, before the fixed String_FileImportFilter entries. For example,
        /// with only WAV and MP3 enabled it yields label(wav;mp3)|wav;mp3| followed by the fixed
        /// part. When every type is enabled, only the fixed entries are used.
        /// </summary>
        private void UpdateFileImportDialogFilter()
        {
            // not support file
            UserSettingEnableFileType enableFile = _userSettingAccesser.LoadFileSettingInfo();
            string mainFilter = string.Empty;
            int number = 0;
            if (!enableFile.EnableWMA || !enableFile.EnableMP3 ||
                !enableFile.EnableWAV || !enableFile.EnableFLAC || !enableFile.EnabelM4A ||
                !enableFile.EnableAVI || !enableFile.EnableMP4 || !enableFile.EnableWMV)
            {
                string strWav = Properties.Resources.String_Filter_EXT_WAV;
                string strWma = Properties.Resources.String_Filter_EXT_WMA;
                string strMp3 = Properties.Resources.String_Filter_EXT_MP3;
                string strM4A = Properties.Resources.String_Filter_EXT_M4A;
                // strImportablefile is the visible label and strFileFilter is the pattern part.
                // Both receive the same extensions in the same order, so the label matches what is
                // filtered.
                string strImportablefile = Properties.Resources.String_Filter_ImportableFile + @"(";
                string strFileFilter = @"|";
                if (enableFile.EnableWAV)
                {
                    strImportablefile += strWav;
                    strFileFilter += strWav;
                    number++;
                }
                if (enableFile.EnableWMA)
                {
                    // number counts the extensions added so far. Here it decides only whether a
                    // ';' separator is needed before the next extension.
                    if (number > 0)
                    {
                        strImportablefile += @";";
                        strFileFilter += @";";
                    }
                    strImportablefile += strWma;
                    strFileFilter += strWma;
                    number++;
                }
                if (enableFile.EnableMP3)
                {
                    if (number > 0)
                    {
                        strImportablefile += @";";
                        strFileFilter += @";";
                    }
                    strImportablefile += strMp3;
                    strFileFilter += strMp3;
                    number++;
                }
                if (enableFile.EnabelM4A)
                {
                    if (number > 0)
                    {
                        strImportablefile += @";";
                        strFileFilter += @";";
                    }
                    strImportablefile += strM4A;
                    strFileFilter += strM4A;
                    number++;
                }
                if (enableFile.EnableFLAC)
                {
                    if (number > 0)
                    {
                        strImportablefile += @";";
                        strFileFilter += @";";
                    }
                    // FLAC contributes two patterns, FLAC and FLA, so number grows by 2.
                    string strFlac = string.Format("{0};{1}",
                        Properties.Resources.String_Filter_EXT_FLAC, Properties.Resources.String_Filter_EXT_FLA);
                    strImportablefile += strFlac;
                    strFileFilter += strFlac;
                    number += 2;
                }
                if (enableFile.EnableAVI)
                {
                    if (number > 0)
                    {
                        strImportablefile += @";";
                        strFileFilter += @";";
                    }
                    strImportablefile += Properties.Resources.String_Filter_EXT_AVI;
                    strFileFilter += Properties.Resources.String_Filter_EXT_AVI;
                    number++;
                }
                if (enableFile.EnableMP4)
                {
                    if (number > 0)
                    {
                        strImportablefile += @";";
                        strFileFilter += @";";
                    }
                    strImportablefile += Properties.Resources.String_Filter_EXT_MP4;
                    strFileFilter += Properties.Resources.String_Filter_EXT_MP4;
                    number++;
                }
                if (enableFile.EnableWMV)
                {
                    if (number > 0)
                    {
                        strImportablefile += @";";
                        strFileFilter += @";";
                    }
                    strImportablefile += Properties.Resources.String_Filter_EXT_WMV;
                    strFileFilter += Properties.Resources.String_Filter_EXT_WMV;
                    number++;
                }
                // If every type is disabled, number stays 0 and no custom entry is built, leaving
                // mainFilter with only the fixed entries.
                if (number > 0)
                {
                    strImportablefile += @")";
                    strFileFilter += @"|";
                    mainFilter = strImportablefile + strFileFilter;
                }
            }
            mainFilter += Properties.Resources.String_FileImportFilter;

            // Set Filter.
            openFileImportDialog.Filter = mainFilter;
            openFileImportDialog.FilterIndex = 0;
        }

        /// <summary>
        /// Wraps a single path in an array. The folder-import handler passes a folder path through
        /// this overload.
        /// </summary>
        private int FileImportExecute(string filePath, bool IsDragDrop)
        {
            return FileImportExecute(new string[] { filePath }, IsDragDrop);
        }

        /// <summary>
        /// Passes targetId 0 and a null playlist name through to MusicFileImportForm.
        /// </summary>
        private int FileImportExecute(string[] filePaths, bool IsDragDrop)
        {
            return this.FileImportExecute(filePaths, IsDragDrop, 0, null);
        }

        /// <summary>
        /// Execute File import.
        /// </summary>
        /// <param name="filePaths"></param>
        /// <returns>Imported file number.</returns>
        private int FileImportExecute(string[] filePaths, bool IsDragDrop, UInt32 targetId, string playlistName)
        {
            // A null array imports nothing and returns 0 without opening the dialog or updating
            // the player panel.
            if (filePaths == null) { return 0; }

            int nImportedFileNumber;
            int nImportedFileNumberWithoutAnalysis;
            // The import itself runs inside the dialog. This method reads ImportedFileNumber and
            // ImportedFileNumberWithoutAnalysis from it after ShowDialog returns.
            using (MusicFileImportForm frm = new MusicFileImportForm(
                _dbMaster, IsDragDrop, targetId, playlistName, false,
                Properties.Resources.String_FileCheckingTitle,
                Properties.Resources.String_ImportFileChecking,
                Properties.Resources.String_ImportingFileTitle,
                Properties.Resources.String_ImportedFileNumber)) 
            {
                // The file mask comes from the user's file settings, so the dialog applies the
                // same type restrictions as the open-file filter.
                frm.SetImportFileMask(_userSettingAccesser.LoadFileSettingFileMask());

                frm.FilePaths = filePaths;
                try
                {
                    frm.ShowDialog();
                }
                catch (Exception ex)
                {
                    // An exception escaping the dialog is treated as fatal. It is logged, a
                    // message is shown, and the main form is closed. The count read from the
                    // dialog is returned without refreshing views or updating the analyzer.
                    WriteExceptionLog("FileImportExecute", ex);
                    // Exit the application.
                    string message;
                    using (StringWriter writer = new StringWriter())
                    {
                        writer.WriteLine(Properties.Resources.String_Message_SystemIsUnstable);
                        writer.WriteLine(Properties.Resources.String_Message_ApplicationWillBeTerminated);
                        writer.Flush();
                        message = writer.ToString();
                    }
                    MessageBox.Show(message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                    return frm.ImportedFileNumber;
                }

                nImportedFileNumber = frm.ImportedFileNumber;
                // The snapshot is reselected only when something was imported, so an empty import
                // leaves the view untouched.
                if (0 < nImportedFileNumber)
                {
                    // If there are new songs, refresh the library view.
                    ((ISongSnapshotSelector)_dbMaster).SelectSnapshot(_songSnapshot, _songSelectParams, _songFilterParams);
                    this.RefreshViewWithoutTargetView();
                }
                nImportedFileNumberWithoutAnalysis = frm.ImportedFileNumberWithoutAnalysis;
                // Files imported without analysis raise the background analyzer's maximum progress
                // by their count; for example, 3 such files add 3.
                _backgroundAnalyzeModule.AddMaxProgressValue(nImportedFileNumberWithoutAnalysis);
            }

            // Update player panel information if setting value is automatically play updated list.
            this.UpdatePlayerPanelInfoByPropertySetting();
            return nImportedFileNumber;
        }

        #region Load FrameForm...
        /// <summary>
        /// Rebuilds the song grid's columns in T_SONG_MASTER order and binds the grid in virtual
        /// mode to _songSnapshot.SnapshotTable. It then applies column visibility, headers,
        /// sorting, player panel, focus, window position, volume and idle processing. _songSnapshot
        /// must already exist when this runs.
        /// </summary>
        private void MainFrameForm_Load(object sender, EventArgs e)
        {
            using (DebugUtility.AutoTrace())
            {
                this.Text = this.ProductName;
                _managedPathContext.Refresh();
                InitializeSyncPanel();
                InitializeTargetDeviceManager();
                InitializeFileListViewControl(_managedPathContext);
                filelist.DataGridView.BorderStyle = BorderStyle.FixedSingle;

                // Create the System DataTable
                using (DataTable tTable = new DataTable("tblGrid"))
                {
                    IxdavoDataGridView grid = filelist.DataGridView;
                    Dictionary<string, DataGridViewColumn> columns =
                        new Dictionary<string, DataGridViewColumn>(StringComparer.InvariantCultureIgnoreCase);
                    List<DataGridViewColumn> errorColumns = new List<DataGridViewColumn>();
                    // Every grid column that has a DataPropertyName is removed here and re-added
                    // below in table order. Columns without one stay where they are. The loop
                    // iterates a ToArray copy because Remove changes grid.Columns.
                    foreach (DataGridViewColumn srcColumn in CastUtility.Cast<DataGridViewColumn>(grid.Columns).ToArray())
                    {
                        if (string.IsNullOrEmpty(srcColumn.DataPropertyName))
                        {
                            // Expacial column, use grid column property.
                            tTable.Columns.Add(new DataColumn(srcColumn.Name, srcColumn.ValueType));
                            continue;
                        }
                        
                        string key = srcColumn.DataPropertyName;
                        // Keys are compared with InvariantCultureIgnoreCase, so property names
                        // that differ only in case count as duplicates. The first column wins, and
                        // later ones are appended after all table columns.
                        if (!columns.ContainsKey(key))
                        {
                            columns.Add(key, srcColumn);
                        }
                        else
                        {
                            // the same data binding column.
                            errorColumns.Add(srcColumn);
                        }
                        grid.Columns.Remove(srcColumn);
                    }
                    // Create System DataTable from a Database Table definition.
                    using (T_SONG_MASTER newTable = new T_SONG_MASTER())
                    {
                        foreach (DataColumn column in newTable.Columns)
                        {
                            DataColumn newColumn = new DataColumn(column.ColumnName, column.DataType);
                            tTable.Columns.Add(newColumn);
                            DataGridViewColumn viewColumn;
                            // A table column with no matching designer column gets a generated
                            // grid column named after it. Its sort mode is Programmatic, so the
                            // header click handler below does the sorting.
                            if (columns.ContainsKey(newColumn.ColumnName))
                            {
                                viewColumn = columns[newColumn.ColumnName];
                                grid.Columns.Add(viewColumn);
                            }
                            else
                            {
                                int nIndex = grid.Columns.Add(newColumn.ColumnName, newColumn.ColumnName);
                                viewColumn = grid.Columns[nIndex];
                                viewColumn.DataPropertyName = newColumn.ColumnName;
                                viewColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
                            }
                        }
                    }
                    foreach (DataGridViewColumn column in errorColumns)
                    {
                        grid.Columns.Add(column);
                    }
                    
                    // Special view column (for sotring)
                    DataColumn starImageColumn = new DataColumn("FAVARIT_STAR_IMAGE", typeof(object));
                    starImageColumn.DefaultValue = 0;
                    tTable.Columns.Add(starImageColumn);

                    // Reset the Data bind to prevent a raise changing Events.
                    filelist.DataGridView.DataSource = _songSnapshot.SnapshotTable;
                    filelist.DataGridView.VirtualMode = true;
                    // Accepts either a DataView or a DataTable as DataSource, using the table's
                    // DefaultView for a table. Out-of-range requests yield 0 instead of throwing;
                    // for example, row 10 of a 10-row view gives 0. The value for grid column N is
                    // taken from data column N, so the grid and table column orders must line up.
                    filelist.DataGridView.CellValueNeeded += delegate(object s, DataGridViewCellValueEventArgs ev)
                    {
                        IxdavoDataGridView view = (IxdavoDataGridView)s;
                        DataView dataView = view.DataSource as DataView;
                        DataTable dataObj = null;
                        if (dataView == null)
                        {
                            dataObj = (DataTable)view.DataSource;
                            dataView = dataObj.DefaultView;
                        }
                        else
                        {
                            dataObj = dataView.Table;
                        }
                        if (dataView.Count <= ev.RowIndex)
                        {
                            ev.Value = 0;
                            return;
                        }
                        if (dataObj.Columns.Count <= ev.ColumnIndex)
                        {
                            ev.Value = 0;
                            return;
                        }
                        ev.Value = dataView[ev.RowIndex][ev.ColumnIndex];
                        return;
                    };
                    // PLAY_STATUS_IMAGE always ends with no glyph, so clicking it sorts
                    // descending. Any other column toggles, starting ascending unless it is
                    // already ascending.
                    grid.ColumnHeaderMouseClick +=
                        delegate(object s, DataGridViewCellMouseEventArgs arg)
                        {
                            try
                            {
                                IxdavoDataGridView view = (IxdavoDataGridView)s;
                                // A negative column index is ignored before any column lookup.
                                if (arg.ColumnIndex < 0)
                                {
                                    return;
                                }
                                DataGridViewColumn clickedColumn = grid.Columns[arg.ColumnIndex];
                                if (clickedColumn.SortMode == DataGridViewColumnSortMode.NotSortable)
                                {
                                    return;
                                }
                                if (clickedColumn.Name == "PLAY_STATUS_IMAGE")
                                {
                                    clickedColumn.HeaderCell.SortGlyphDirection = SortOrder.None;
                                }
                                else if (clickedColumn.HeaderCell.SortGlyphDirection == SortOrder.Ascending)
                                {
                                    clickedColumn.HeaderCell.SortGlyphDirection = SortOrder.Descending;
                                }
                                else
                                {
                                    clickedColumn.HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                                }
                                // Only the clicked column keeps a sort glyph, so the header always
                                // reflects a single sort key.
                                foreach (DataGridViewColumn column in view.Columns)
                                {
                                    if (column != clickedColumn)
                                    {
                                        column.HeaderCell.SortGlyphDirection = SortOrder.None;
                                    }
                                }
                                // Execute sorting.
                                view.Sort(clickedColumn,
                                    (clickedColumn.HeaderCell.SortGlyphDirection == SortOrder.Ascending
                                        ? ListSortDirection.Ascending : ListSortDirection.Descending));

                                // Invalidate makes the virtual-mode grid request its cell values
                                // again in the new order.
                                view.Invalidate();
                            }
                            catch (Exception ex)
                            {
                                // Errors are logged and shown instead of being propagated out of
                                // the event handler.
                                ExceptionLog.Write(ex, "Column Header Click");
                                MsgBoxUtility.ErrorAlert(Properties.Resources.String_Message_ErrorHasOccurred);
                            }
                        };
                }
                SetAllColumnUnvisible();

                // Set column display compornents.
                SetFileListViewColumnHeaderName();

                // Sorting.
                SetSortedColumnToFileList();

                // Player information display.
                StartupPlayerPanelInfoDisplay();

                // Focus to the target tree view.
                libraryTargetTreeView.Focus();

                // Window Position.
                SetStartupWindowPosition();

                // Volume.
                playerPanel.Volume.Initialize();

                // Idle-background proc.
                InitilaizeIdleProcess();
            }
        }

        /// <summary>
        /// Runs once the window is visible. It closes the splash, starts both analyzers, and shows
        /// the summary of removed playlists gathered by InitializeDataBase. The summary is then
        /// cleared and set to null, so later calls skip it.
        /// </summary>
        private void MainFrameForm_Shown(object sender, EventArgs e)
        {
            using (DebugUtility.AutoTrace())
            {
                // Hidden startup message.
                this.SplashScreenClose();

                // Activate and focus.
                Activate();

                // Check COM components.
                CheckCOMCompornentExist();

                // Run the background analyzing.
                PostMessageForUpdateLibrary();
                // A stored background-analysis setting of 0 starts the module with false; any
                // other value starts it with true.
                _backgroundAnalyzeModule.Start(!(0 == _userSettingAccesser.LoadBackgroundAnalysisSetting()));
                _pinpointAnalyzeModule.Start(false);

                // Setup Crate Plylist item for Root Folder.
                UpdateCreatePlaylistMenuEnabled();

                // The summary is null after it has been shown, and empty when no targets were
                // removed, and in either case no dialog appears.
                if (_deletePlaylistByImportedSOLBETOR2DB != null && _deletePlaylistByImportedSOLBETOR2DB.Count > 0)
                {
                    using (ImportedDatabaseResultForm dlg =
                        new ImportedDatabaseResultForm(_deletePlaylistByImportedSOLBETOR2DB, imgaeList_LibraryTargetView))
                    {
                        dlg.ShowDialog();
                    }
                    _deletePlaylistByImportedSOLBETOR2DB.Clear();
                    _deletePlaylistByImportedSOLBETOR2DB = null;
                }
            }
        }

        /// <summary>
        /// While synchronization is running, closing only triggers an abort and is cancelled, so
        /// the user must close again. The player is kept for the window that stays open.
        /// </summary>
        private void MainFrameForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (IsSynchronousProcessing)
            {
                syncAbortButton_Click(this, EventArgs.Empty);
                e.Cancel = true;
                return;
            }
            else
            {
                // The message filter is removed first, so messages are no longer routed to this
                // form while it shuts down.
                Application.RemoveMessageFilter(this);

                // The wait cursor covers only the two analyzer Stop calls, and the previous cursor
                // is restored afterwards.
                Cursor current = this.Cursor;
                this.Cursor = Cursors.WaitCursor;
                _backgroundAnalyzeModule.Stop();
                _pinpointAnalyzeModule.Stop();
                this.Cursor = current;
                FinalizeDiplayItemInfo();

                SetWindowPosition();

                FinalizeMusicPlayer();
                _userSettingAccesser.Save();               
            }
            if (_musicPlayer != null)
            {
                _musicPlayer.Dispose();
            }
        }

        private void MainFrameForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // The database is closed only after the form has closed. Any exception from
                // CloseDatabase is swallowed so shutdown can continue.
                _dbMaster.CloseDatabase();
            }
            catch (Exception)
            {
            }
        }

        private void MainFrameForm_Resize(object sender, EventArgs e)
        {
            CheckSplitContainerSizeAfterFormSized();
        }

        private void MainFrameForm_ResizeEnd(object sender, EventArgs e)
        {
            // This method is a substitute for the Move event. 
            // Save the Form location and size. (Not Save Minimized or Maximized)
            if (this.WindowState == FormWindowState.Normal)
            {
                _lastLocation = this.Location;
                _lastSize = this.Size;
            }
        }
        #endregion Load FrameForm

        #region MainMenu Palylist Control => ContextMenu Event
        #region Library File Import
        /// <summary>
        /// Background analysis and backgroundFP are paused while the dialog and the import run. The
        /// filter is rebuilt each time so current file-type settings apply, and the resume follows
        /// the same either-or as panelRecovery.
        /// </summary>
        private void mainMenu_FileMenu_FileImport_Click(object sender, EventArgs e)
        {
            BackgroundAnalyzeSuspend();
            this.backgroundFP.Suspend();
            UpdateFileImportDialogFilter();
            openFileImportDialog.FileName = string.Empty;
            if (openFileImportDialog.ShowDialog().Equals(DialogResult.OK))
            {
                // File Import.
                FileImportExecute(openFileImportDialog.FileNames, false);
                this.Refresh();
            }

            if (this.backgroundFP.IsSuspended)
            {
                this.backgroundFP.Resume();
            }
            else
            {
                BackgroundAnalyzeResume();
            }
        }

        /// <summary>
        /// The chosen folder path is passed as a single entry, and the same pause and resume
        /// pattern as the file import surrounds it.
        /// </summary>
        private void mainMenu_FileMenu_FolderImport_Click(object sender, EventArgs e)
        {
            BackgroundAnalyzeSuspend();
            this.backgroundFP.Suspend();
            if (folderImportBrowserDialog.ShowDialog().Equals(DialogResult.OK))
            {
                // Import path
                string filePath = folderImportBrowserDialog.SelectedPath;

                // Execute File import.
                this.FileImportExecute(filePath, false);
                this.Refresh();
            }

            if (this.backgroundFP.IsSuspended)
            {
                this.backgroundFP.Resume();
            }
            else
            {
                BackgroundAnalyzeResume();
            }
        }
        #endregion Library File Import
        #region Static Plylist Control

        /// <summary>
        /// Create static playlist.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mainMenu_FileMenu_NewPlaylist_Click(object sender, EventArgs e)
        {
            // Several menu items share this handler. Only the video playlist context item creates
            // a video playlist; every other sender creates a song playlist.
            if (sender == libraryTargetContextMenu_NewVideoPlaylist)
            {
                CreateNewStaticPlaylist(PlaylistContentsKind.Video);
            }
            else
            {
                CreateNewStaticPlaylist(PlaylistContentsKind.Song);
            }
        }
        #endregion
        #region Smart Playlist Control
        /// <summary>
        /// Creates a smart playlist on the selected target from the conditions edited in
        /// SmartPlaylistForm. It needs a selected node with a nonzero target ID, and any exception
        /// is reported in a message box.
        /// </summary>
        private void mainMenu_FileMenu_AutoPlaylist_Click(object sender, EventArgs e)
        {
            // Get current target ID
            IxdavoLibraryTargetTreeNode node = this.libraryTargetTreeView.GetSelectedNode();
            if (node == null) { return; }
            uint targetId = node.TargetID;
            if (targetId <= 0) { return; }

            try
            {
                // Create New Playlist.
                SmartPlaylistProperty playlistProperty = new SmartPlaylistProperty();
                using (SmartPlaylistForm dlg = new SmartPlaylistForm(AutoplaylistEditMode.New, playlistProperty))
                {
                    dlg.AutoCompleteDataRequested +=
                        new SmartPlaylistAutoCompleteDataRequestEventHandler(SmartPlaylist_AutoCompleteDataRequested);

                    // Show Smart Playlist.
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        // Create a new playlist.
                        int autoUpdate = (playlistProperty.AutoUpdate ? 1 : 0);
                        // The playlist's conditions are turned into one string and stored as its
                        // attribute value alongside the auto-update flag.
                        string functionCode = SmartPlaylistFunction.ToString(playlistProperty);
                        // CreateNewPlylist returns an ID for the GUI. GetPlaylistID maps it to the
                        // ID that the attribute calls use, while song replacement and refresh use
                        // the GUI ID.
                        string NewToGUI_Id = this.CreateNewPlylist(targetId, TreeViewPlaylistIcon.AutoPlaylist, dlg.PlaylistName, PlaylistContentsKind.Song);
                        if (!string.IsNullOrEmpty(NewToGUI_Id))
                        {
                            string NewToBK_Id = _dbMaster.GetPlaylistID(targetId, NewToGUI_Id);
                            // Without auto-update, attribute value 1 is written first and the
                            // songs that CreateCustomFilteredView returns become the playlist's
                            // fixed contents. The attribute is then overwritten with 0 by the
                            // shared call below. With auto-update, the song list is emptied and
                            // the attribute is set to 1.
                            if (!playlistProperty.AutoUpdate)
                            {
                                _dbMaster.SetPlaylistAtt(targetId, NewToBK_Id, PlaylistAttTableColumnName.SmartPlaylist.ATT_ID, PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID, new int[] { 1 }, new string[] { functionCode });
                                List<string> songIDs = new List<string>();
                                using (DataView view = _dbMaster.CreateCustomFilteredView(targetId, NewToGUI_Id, null, null))
                                {
                                    for (int rowIndex = 0; rowIndex < view.Count; rowIndex++)
                                    {
                                        songIDs.Add((string)view[rowIndex]["SONG_ID"]);
                                    }
                                }
                                _dbMaster.ReplacePlaylistSong(targetId, NewToGUI_Id, songIDs);
                            }
                            else
                            {
                                _dbMaster.ReplacePlaylistSong(targetId, NewToGUI_Id, new string[0]);
                            }
                            _dbMaster.SetPlaylistAtt(targetId, NewToBK_Id, PlaylistAttTableColumnName.SmartPlaylist.ATT_ID, PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID, new int[] { autoUpdate }, new string[] { functionCode });
                            this.RefreshTargetPlaylist(targetId, NewToGUI_Id);
                            this.UpdateTargetFreeSpace();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion
        #region Folder Crossfade Playlist Control

        private void mainMenu_FileMenu_NewVideoPlaylist_Click(object sender, EventArgs e)
        {
            CreateNewStaticPlaylist(PlaylistContentsKind.Video);
        }

        /// <summary>
        /// Video playlists get their own default name but the same Playlist icon as song playlists.
        /// Nothing is created when the selected target ID is 0.
        /// </summary>
        private void CreateNewStaticPlaylist(PlaylistContentsKind kind)
        {
            // Get current target ID
            IxdavoLibraryTargetTreeNode node = this.libraryTargetTreeView.GetSelectedNode();
            uint targetId = node.TargetID;
            if (targetId > 0)
            {
                string playlistName = Properties.Resources.String_NewPlaylistName;
                TreeViewPlaylistIcon playlistIcon = TreeViewPlaylistIcon.Playlist;
                if (kind == PlaylistContentsKind.Video)
                {
                    playlistName = Properties.Resources.String_NewVideoPlaylistName;
                }
                // Create a new playlist.
                string NewToGUI_Id = this.CreateNewPlylist(targetId, playlistIcon, playlistName, kind);
                if (!string.IsNullOrEmpty(NewToGUI_Id))
                {
                    this.RefreshTargetPlaylist(targetId, NewToGUI_Id);
                }
            }
        }
        #endregion
        #region Import Playlist Control
        /// <summary>
        /// The target is taken from _songSelectParams.TargetDevice rather than from the tree
        /// selection, and a zero target skips the import. Only background analysis is paused here,
        /// not backgroundFP.
        /// </summary>
        private void mainMenu_FileMenu_ImportPlaylist_Click(object sender, EventArgs e)
        {
            BackgroundAnalyzeSuspend();
            playlistImportFileDialog.Title = Properties.Resources.String_ImportPlaylist;
            playlistImportFileDialog.Filter = Properties.Resources.String_ImportPlaylistFilter;
            playlistImportFileDialog.FilterIndex = 1;
            playlistImportFileDialog.FileName = string.Empty;
            if (playlistImportFileDialog.ShowDialog().Equals(DialogResult.OK))
            {
                // Get Playlist Path
                string filePath = playlistImportFileDialog.FileName;

                // Check parameters.
                uint targetId = _songSelectParams.TargetDevice;
                if (targetId > 0)
                {
                    // Execute ImportPlaylist
                    this.ImportPlaylist(targetId, filePath);
                }
            }
            BackgroundAnalyzeResume();
        }

        private void mainMenu_FileMenu_Exit_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which cancels the close and aborts synchronization if it
            // is running.
            Close();
        }
        #endregion
        #endregion MainMenu Palylist Control => ContextMenu Event
    }
}
