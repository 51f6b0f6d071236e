/*
 * Manages the part of the main form that shows and edits one storage target: the target
 * information panel, the panel for drives that are not yet registered, and the sync button with
 * its progress display. SetTargetInfo loads a device record from _dbMaster into the panel and
 * remembers its id, icon, extended info and managed folder path. The update, icon and
 * video-playlist handlers later write changes back to that record through UpdateDevice.
 * _managedPathContext turns a managed folder path into a real path, and an empty result is treated
 * as "not connected" throughout. While a sync runs, TargetInfoPanelEnabledForSync disables the
 * tree and panel controls and then restores them, and syncAbortButton_Click raises a cancel flag
 * under a lock.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Xml.Serialization;
using System.Xml.XPath;


using AMG.Lasso;


using Zalnodor.AppControls;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.Music;
using Zalnodor.Music.Analyze;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;
using Zalnodor.Properties;
using Zalnodor.Utility;


namespace Zalnodor
{
    //-------------------------------------------------------------------------
    /// <summary>
    /// メイン画面です。
    /// </summary>
    //-------------------------------------------------------------------------
    public partial class MainFrameForm
        : Form, IMessageFilter
    {
        private const string _bataVersionString = "";
        private const int C_DELETE_PROGRESS_ITEM_MIN_COUNT = 10;
        private const string C_RegisterdProductForDevice = "KME-VX2";

        /// <summary>
        /// Tree node of the selected target, held for the target panel handlers.
        /// </summary>
        private IxdavoLibraryTargetTreeNode _selectedTargetNode;
        /// <summary>
        /// Managed (not real) folder path of the target shown in the panel;
        /// UpdateTargetInfoFolderPath resolves it to a real path every time it runs, so the display
        /// follows the drive being connected or removed.
        /// </summary>
        private IManagedFilePath _targetInfoManagedFolderPath;
        /// <summary>
        /// Id of the device last loaded by SetTargetInfo; ButtonUpdateTargetInfo_Click and
        /// UpdateExtInfoBeforeSynchronization look the device up by this id rather than by the
        /// current tree selection.
        /// </summary>
        private uint _orgTargetId;
        /// <summary>
        /// Icon last loaded or saved for the shown target; SetTargetInfo fills it from the device
        /// (or a default), and ButtonUpdateTargetInfo_Click replaces it with the picture box image
        /// when saving.
        /// </summary>
        private Image _orgIcon;
        /// <summary>
        /// Extended info read from the device record in SetTargetInfo; its ModelName is what the
        /// panel displays.
        /// </summary>
        private TargetExtendInfo _orgExtInfo;

        /// <summary>
        /// Backing field for IsSynchronousProcessing.
        /// </summary>
        private bool _synchronousProcessing;
        /// <summary>
        /// Cancel request for a running sync; syncAbortButton_Click sets it inside lock(this), so
        /// any reader should take the same lock.
        /// </summary>
        private bool _syncCancel;
        private IUnSusuportedSongs syncUnsuporttedSongs;

        private STABackgroundWorker backgroundWorkerSync;

        private MusicPlayer _musicPlayer;

        private Timer _amazonTimer;
        private ImageList _dragImage;

        private bool _fileListViewContextMenuCancel;
        private bool _fileListViewUpdateDisable;

        private IMasterDatabase2 _dbMaster;
        private ISongSnapshot _songSnapshot;
        private string _dbConnectionString;
        private Dictionary<uint, DeleteTargetPlaylistItem> _deletePlaylistByImportedSOLBETOR2DB;
        private SearchType _inputSearchType = SearchType.All;

        private AxWMPLib.AxWindowsMediaPlayer videoWMP;
        private AxQTOControlLib.AxQTControl videoQT;

        /// <summary>
        /// Devices keyed by target id.
        /// </summary>
        private IDictionary<uint, ITargetDevice> _dbDevices;
        /// <summary>
        /// Resolves managed folder paths to real paths; an empty or null result means the target's
        /// folder is not reachable now.
        /// </summary>
        private ManagedPathContext _managedPathContext;

        private bool _selectedLibraryView = true;

        private delegate void DelegateNextPlaybackSong();

        private DelegateNextPlaybackSong _nextPlaybackSongHandler;

        private bool _updateTargetFreeSpace;
        private bool _updateNumberOfFilesDisplay;

        private bool _lockfileListViewSort;
        private bool _resumePlayback;
        private Form _splash;
        private BackgroundWorker _backgroundWorkerSplash;
        private BackgroundAnalyze _backgroundAnalyzeModule;
        private PinpointAnalyze _pinpointAnalyzeModule;
        private Timer _tmRefreshBGAnalyze;

        private IContainer components;
        private MenuStrip mainMenu;
        private ToolStripMenuItem mainMenu_FileMenu;
        private ToolStripMenuItem mainMenu_FileMenu_FileImport;
        private ToolStripMenuItem mainMenu_FileMenu_FolderImport;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mainMenu_FileMenu_NewPlaylist;
        private ToolStripMenuItem mainMenu_FileMenu_AutoPlaylist;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem mainMenu_FileMenu_Exit;
        private ToolStripMenuItem mainMenu_EditMenu;
        private ToolStripMenuItem mainMenu_EditMenu_Copy;
        private ToolStripMenuItem mainMenu_EditMenu_Paste;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem mainMenu_EditMenu_Property;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem mainMenu_EditMenu_Delete;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem mainMenu_EditMenu_SelectAll;
        private ToolStripMenuItem mainMenu_ToolMenu;
        private ToolStripMenuItem mainMenu_ToolMenu_UpdateLibrary;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem mainMenu_ToolMenu_OptionSetting;
        private ToolStripMenuItem mainMenu_HelpMenu;
        private ToolStripMenuItem mainMenu_HelpMenu_Help;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem mainMenu_HelpMenu_UpdateInfomation;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem mainMenu_HelpMenu_Version;
        private ToolStrip toolBar;
        private IxdavoToolStripButton toolBar_FileImport;
        private IxdavoToolStripButton toolBar_FolderImport;
        private IxdavoToolStripButton toolBar_NewPlaylist;
        private IxdavoToolStripButton toolBar_AutoPlaylist;
        private IxdavoToolStripButton toolBar_OptionSetting;
        private IxdavoToolStripButton toolBar_Help;
        private IxdavoSplitContainerNF splitContainer_MainFrame;
        private Panel panel_Library;
        private OpenFileDialog openFileImportDialog;
        private FolderBrowserDialog folderImportBrowserDialog;
        private ContextMenuStrip fileListContext;
        private ToolStripMenuItem fileListContext_Property;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem fileListContext_Delete;
        private ToolStripSeparator toolStripSeparator13;
        private ImageList dragImageList;
        private SaveFileDialog playlistExportFileDialog;
        private ToolTip toolTipMainFrame;
        private ToolStripMenuItem fileListContext_AnalyzeRequest;
        private ContextMenuStrip contextMenu_ClimaxTime;
        private ToolStripMenuItem contextMenu_ClimaxTime_Undo;
        private Timer timerFileListSelect;
        private ContextMenuStrip contextMenu_IntroSkipTime;
        private ToolStripMenuItem contextMenu_IntroSkipTime_Undo;
        private Panel panelUpper;
        private IxdavoToolStripButton toolBar_Property;
        private IxdavoToolStripButton toolBar_LibraryUpdate;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem webSearchAmazonToolStripMenuItem;
        private ToolStripMenuItem webSearchWikipediaToolStripMenuItem;
        private TableLayoutPanel tableLayoutPanelToolBar;
        private ContextMenuStrip contextMenuSearchType;
        private ToolStripMenuItem searchBar_Condition_All;
        private ToolStripMenuItem searchBar_Condition_Title;
        private ToolStripMenuItem searchBar_Condition_Artist;
        private ToolStripMenuItem searchBar_Condition_Album;
        private ToolStripMenuItem searchBar_Condition_Genre;
        private ToolStripMenuItem searchBar_Condition_Year;
        private ToolStripMenuItem searchBar_Condition_Favorite;
        private ToolStripMenuItem fileListContext_Favarite;
        private ToolStripMenuItem fileListContext_Favarite_None;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_1;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_2;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_3;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_4;
        private IxdavoToolStripFavariteMenuItem fileListContext_Favarite_5;
        private ToolStripMenuItem contextMenuDisplayItem_Album;
        private ToolStripMenuItem contextMenuDisplayItem_Artist;
        private ToolStripMenuItem contextMenuDisplayItem_Genre;
        private ToolStripMenuItem contextMenuDisplayItem_TrackNo;
        private ToolStripMenuItem contextMenuDisplayItem_Publisher;
        private ToolStripMenuItem contextMenuDisplayItem_Year;
        private ToolStripMenuItem contextMenuDisplayItem_Size;
        private ToolStripMenuItem contextMenuDisplayItem_Comment;
        private ToolStripMenuItem contextMenuDisplayItem_Duration;
        private ToolStripMenuItem contextMenuDisplayItem_EncFormat;
        private ToolStripMenuItem contextMenuDisplayItem_SamplingRate;
        private ToolStripMenuItem contextMenuDisplayItem_BitRate;
        private ToolStripMenuItem contextMenuDisplayItem_Favarite;
        private ToolStripMenuItem contextMenuDisplayItem_AnalysisState;
        private ToolStripMenuItem contextMenuDisplayItem_Writter;
        private ToolStripMenuItem contextMenuDisplayItem_Composer;
        private ToolStripMenuItem contextMenuDisplayItem_FileName;
        private ToolStripMenuItem contextMenuDisplayItem_FilePath;
        private ToolStripMenuItem contextMenuDisplayItem_ResistDate;
        private ToolStripMenuItem contextMenuDisplayItem_FileCreatedDate;
        private ContextMenuStrip contextMenuDisplayItem;
        private ToolStripMenuItem mainMenu_FileMenu_CleanupDatabase;
        private ToolStripSeparator toolStripSeparator20;
        private ToolStripMenuItem mainMenu_PlayMenu;
        private ToolStripMenuItem mainMenu_PlayMenu_Play;
        private ToolStripSeparator toolStripSeparator23;
        private ToolStripMenuItem mainMenu_PlayMenu_Next;
        private ToolStripMenuItem mainMenu_PlayMenu_Previous;
        private ToolStripSeparator toolStripSeparator24;
        private ToolStripMenuItem mainMenu_PlayMenu_VolumeUp;
        private ToolStripMenuItem mainMenu_PlayMenu_VolumeDown;
        private ToolStripMenuItem mainMenu_PlayMenu_VolumeMute;
        private ToolStripMenuItem mainMenu_PlayMenu_IntroSkipPlay;
        private ToolStripSeparator toolStripSeparator18;
        private ToolStripMenuItem fileListContext_LookupSong;
        private IxdavoImgaeList imgaeListArtistAlbumList;
        private ContextMenuStrip contextMenu_ArtistAlbum;
        private ToolStripMenuItem contextMenu_ArtistAlbum_Property;
        private ToolStripMenuItem contextMenuDisplayItem_LastSyncDate;
        private ToolStripMenuItem contextMenuDisplayItem_AlbumArtStatus;
        private ToolStripSeparator toolStripSeparator25;
        private ToolStripMenuItem contextMenu_ArtistAlbum_SearchAlbum;
        private ToolStripMenuItem contextMenu_ArtistAlbum_SearchArtist;
        private ToolStripSeparator toolStripSeparator26;
        private ToolStripMenuItem contextMenu_ArtistAlbum_LookupSong;
        private IxdavoLibraryTargetTreeView libraryTargetTreeView;
        private IxdavoImgaeList imgaeList_LibraryTargetView;
        private ContextMenuStrip libraryTargetContextMenu;
        private ToolStripMenuItem libraryTargetContextMenu_Delete;
        private ToolStripSeparator toolStripSeparator27;
        private ToolStripMenuItem libraryTargetContextMenu_Rename;
        private ToolStripSeparator toolStripSeparator28;
        private ToolStripMenuItem libraryTargetContextMenu_NewPlaylist;
        private ToolStripMenuItem libraryTargetContextMenu_NewDynamicPlaylist;
        private ToolStripSeparator toolStripSeparator29;
        private ToolStripMenuItem libraryTargetContextMenu_Property;
        private StatusStrip statusStrip_Target;
        private ToolStripStatusLabel statusStrip_Target_Label;
        private IxdavoImgaeList imgaeList_LassoBackAnalysis;
        private ToolStripMenuItem contextMenuDisplayItem_TrackLookupStatus;
        private ContextMenuStrip contextMenu_BackAnalysisSetting;
        private ToolStripMenuItem contextMenu_BackAnalysisSetting_Highest;
        private ToolStripMenuItem contextMenu_BackAnalysisSetting_Normal;
        private ToolStripMenuItem contextMenu_BackAnalysisSetting_Stop;
        private ToolStripMenuItem mainMenu_FileMenu_ImportPlaylist;
        private OpenFileDialog playlistImportFileDialog;
        private IxdavoLogoPanel pictureBoxZalnodorLogo;
        private SyncPanel panelTargetInfo;
        private AppPlayerControlPanel playerPanel;
        private AppFileListBrowsePanel filelist;
        private AppUnregistTargetPanel unregist;
        private AppSearchPanel searchPanel;
        private AppPlayerViewPanel playerView;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem contextMenu_ArtistAlbum_SlideShow;
        private ToolStripMenuItem libraryTargetContextMenu_NewVideoPlaylist;
        private ToolStripMenuItem libraryTargetContextMenu_SlidShow;
        private ToolStripMenuItem fileListContext_SlidShow;
        private SplitContainer splitTreeVideo;
        private ToolStripMenuItem mainMenu_FileMenu_NewVideoPlaylist;

        /// <summary>
        /// word coleectoin mode control.
        /// </summary>
        private WordModeControl _wordModeControl;

#region サブモジュール・ハンドラ化

        private Size _lastSize;
        private Point _lastLocation;

        /// <summary>
        /// Sets the start state of the target and unregistered-target panels and subscribes their
        /// buttons to the handlers below. It should run once, because each call adds another
        /// subscription and the handlers would then fire once per call.
        /// </summary>
        private void InitilizeTargetInforPanel()
        {
            // initiralize targetInfoPanel property
            panelTargetInfo.Visible = false;
            // Fill docking makes each panel take the whole client area of its container, so
            // visibility alone decides which one the user sees.
            this.filelist.Dock = DockStyle.Fill;
            this.panelTargetInfo.Dock = DockStyle.Fill;

            this.unregist.Visible = false;
            this.unregist.Dock = DockStyle.Fill;

            // The icon, sync and update buttons live inside SyncPanel, so their handlers are
            // attached here instead of in the designer code.
            panelTargetInfo.buttonChangeIcon.Click += new System.EventHandler(this.ButtonChangeIcon_Click);
            panelTargetInfo.syncExcuteButton.Click += new System.EventHandler(this.SyncButton_Click);
            panelTargetInfo.buttonUpdateTargetInfo.Click += new System.EventHandler(this.ButtonUpdateTargetInfo_Click);

            // The two buttons of the unregistered-target panel both start the registration wizard,
            // in different modes.
            this.unregist.ButtonRegist.Click += new System.EventHandler(this.ButtonUnregistTarget_Regist_Click);
            this.unregist.ButtonCreateDatabase.Click += new EventHandler(ButtonUnregistTarget_CreateDatabase_Click);
        }

        /// <summary>
        /// Deletes the update request file on the selected target's drive, then resets the tree. A
        /// registered node gets its stored icon back and the panel is reloaded; a node known only
        /// by drive letter is removed from the tree.
        /// </summary>
        private void ButtonTargetInfo_DeleteUpdateInfo_Click(object sender, EventArgs e)
        {
            IxdavoLibraryTargetTreeNode node = libraryTargetTreeView.GetSelectedNode();
            string driveLetter = string.Empty;
            ITargetDevice dev = null;

            // A node with no drive letter is taken to be a registered target, so its drive is
            // found from the device's managed folder path.
            if(string.IsNullOrEmpty(node.DriveLetter))
            {
                dev = _dbMaster.TargetDevices[node.TargetID];

                // The first character of this real path is used below as the drive letter, so the
                // target must be connected and the path non-empty for the next step to work.
                driveLetter = _managedPathContext.GetRealPath(dev.TargetFolder);
            }
            else
            {
                driveLetter = node.DriveLetter;
            }

            // Only the first character is passed; for example a real path "E:\Music" gives 'E'.
            string updateInfoPath = MakeUpdateRequestFilePath(driveLetter[0]);
            if (File.Exists(updateInfoPath))
            {
                File.Delete(updateInfoPath);
            }

            // dev is set only in the registered branch above, so it tells the two cases apart
            // here.
            if(dev != null)
            {
                // Restores the node's icon from the stored device icon and then refreshes the
                // panel from the database.
                libraryTargetTreeView.ChangeTargetInfo(node.TargetID, null, dev.Icon.CreateBitmap(), null);
                SetTargetInfo(node);
            }
            else
            {
                // The node has no database record, so it is dropped from the tree by its drive
                // letter.
                libraryTargetTreeView.RemoveTarget(node.DriveLetter);
            }
        }
        
        /// <summary>
        /// 未登録ターゲットでデータベース作成ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonUnregistTarget_CreateDatabase_Click(object sender, EventArgs e)
        {
            // Same wizard as registration but in a mode that only creates the database, and no
            // target-count limit check is made first.
            IxdavoLibraryTargetTreeNode node = libraryTargetTreeView.GetSelectedNode();
            execTargetRegistWidzerd_USB(node.DriveLetter, node.TargetID.ToString(), node.Text, ConfirmNewTargetOperationMode.CreateDataBaseOnlyWithoutResistration);
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// Handles the Click event of the ButtonRegist control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        //-------------------------------------------------------------------------
        private void ButtonUnregistTarget_Regist_Click(object sender, EventArgs e)
        {
            // Stops when the limit check returns false, before the wizard opens.
            if (!this.TargetsExceedsTheAllowedLimitMessageBox()) {
                return;
            }
            //登録しようと対象のとして表示されているターゲットのドライブレターを取得取得しておく。
            IxdavoLibraryTargetTreeNode node = libraryTargetTreeView.GetSelectedNode();
            // The node's id, text and drive letter seed the wizard in the full registration mode.
            this.execTargetRegistWidzerd_USB(node.DriveLetter, node.TargetID.ToString(), node.Text, ConfirmNewTargetOperationMode.ResisterTarget);
        }

        /// <summary>
        /// After a Yes, saves the name and icon from the panel into the device record for
        /// _orgTargetId, updates the tree node and writes the record with UpdateDevice.
        /// </summary>
        private void ButtonUpdateTargetInfo_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Resources.String_Message_ConfirmUpdateTargetInfo, this.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                uint id = this._orgTargetId;
                // The null check below skips all writes when no record is found for the id.
                ITargetDevice dev = _dbMaster.TargetDevices[id];
                if (dev != null)
                {
                    // Writes the trimmed text back into the box so that the saved name and the
                    // shown name match.
                    this.panelTargetInfo.textBoxTargetNameValue.Text = this.panelTargetInfo.textBoxTargetNameValue.Text.Trim();
                    // A name that is empty after trimming, such as "   ", is rejected: an error is
                    // shown and the box is reset to the stored name, but the icon below is still
                    // saved.
                    if (!string.IsNullOrEmpty(this.panelTargetInfo.textBoxTargetNameValue.Text))
                    {
                        // _orgTargetName is kept in step with the saved name.
                        dev.TargetName = this._orgTargetName = this.panelTargetInfo.textBoxTargetNameValue.Text;
                    }
                    else
                    {
                        MessageBox.Show(Resources.String_NoTargetName, this.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        this.panelTargetInfo.textBoxTargetNameValue.Text = dev.TargetName;
                    }

                    // The picture box image becomes the new original icon and is converted for the
                    // device record.
                    this._orgIcon = this.panelTargetInfo.pictureBoxTargetIcon.BackgroundImage;
                    dev.Icon = PictureContents.FromImage(this._orgIcon);
                    // The tree gets the box text, which in the rejected-name case is the restored
                    // stored name, so tree and database agree.
                    libraryTargetTreeView.ChangeTargetInfo(id, this.panelTargetInfo.textBoxTargetNameValue.Text, this.panelTargetInfo.pictureBoxTargetIcon.BackgroundImage, null);
                    // Persists the name and icon changes made to dev above.
                    this._dbMaster.UpdateDevice(dev);
                }
            }
        }

        /// <summary>
        /// Routes the panel's sync button to the shared sync handler.
        /// </summary>
        private void SyncButton_Click(object sender, EventArgs e)
        {
            SyncExcuteButton_Click_EventHandler(sender, e);
        }

        /// <summary>
        /// Writes the in-memory device record for _orgTargetId back to the database, so that
        /// changes made to that object are saved before syncing.
        /// </summary>
        private void UpdateExtInfoBeforeSynchronization()
        {
            _dbMaster.UpdateDevice(_dbMaster.TargetDevices[_orgTargetId]);
        }

        /// <summary>
        /// Lets the user pick a new icon; only the picture box changes, and nothing is saved until
        /// ButtonUpdateTargetInfo_Click runs.
        /// </summary>
        private void ButtonChangeIcon_Click(object sender, EventArgs e)
        {
            Image img = this.panelTargetInfo.pictureBoxTargetIcon.BackgroundImage;
            // The dialog starts from the current image and is disposed when the using block ends.
            using (SelectIconForm frm = new SelectIconForm(img, false))
            {
                // On Cancel the picture box keeps its old image.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    this.panelTargetInfo.pictureBoxTargetIcon.BackgroundImage = frm.SelectedImage;
                }
            }
        }

        /// <summary>
        /// Loads the device for the node into the panel and records the id, extended info, icon and
        /// folder path used by the other handlers. If no device record is found, nothing changes
        /// and the panel keeps the previous target's values.
        /// </summary>
        private void SetTargetInfo(IxdavoLibraryTargetTreeNode targetNode)
        {
            ITargetDevice dev = this._dbMaster.TargetDevices[targetNode.TargetID];
            if (dev != null)
            {
                this._orgTargetId = targetNode.TargetID;
                this._orgExtInfo = TargetExtendInfo.GetTargetExtendInfo(dev);

                IManagedFilePath folderPath = dev.TargetFolder;

                // The size is multiplied up to bytes; the 1024L literals make the product a long,
                // so for example 2048 gives 2,147,483,648 without overflowing an int.
                long size = dev.TargetSize * 1024L * 1024L;
                string sizeDisplayString = Zalnodor.Utility.MemorySizeUtility.ToDisplayString(size);

                this._orgIcon = dev.Icon.CreateBitmap();
                // Uses a built-in icon when the device has no usable stored image.
                if (this._orgIcon == null)
                {
                    this._orgIcon = CommonImageResource.TargetIcon_SD1;
                }
                panelTargetInfo.pictureBoxTargetIcon.BackgroundImage = this._orgIcon;
                panelTargetInfo.labelTargetModelNameValue.Text = this._orgExtInfo.ModelName;
                // The name is stored in _orgTargetName as well as shown.
                panelTargetInfo.textBoxTargetNameValue.Text = this._orgTargetName = dev.TargetName;
                panelTargetInfo.labelTargetMediaSizeValue.Text = sizeDisplayString;

                this._targetInfoManagedFolderPath = folderPath;
                // forceUpdate is true because the panel may still be hidden at this point and the
                // path must be filled anyway.
                this.UpdateTargetInfoFolderPath(true);
            }
        }

        /// <summary>
        /// Replaces the video playlist info in the target's extended info and saves the device.
        /// Extended info is read, changed and written back as a whole, so other values in it are
        /// kept.
        /// </summary>
        private void panelTargetInfo_UpdateVideoPlaylist_Core(SyncPanel sender, uint targetID, string videoPlaylistInfo)
        {
            ITargetDevice target = this._dbMaster.TargetDevices[targetID];
            TargetExtendInfo extInfo = TargetExtendInfo.GetTargetExtendInfo(target);

            extInfo.VideoInfo = videoPlaylistInfo;
            // SetTargetExtendInfo puts the info back into the device object; UpdateDevice then
            // makes it persistent.
            TargetExtendInfo.SetTargetExtendInfo(target, extInfo);
            this._dbMaster.UpdateDevice(target);
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// ターゲット情報のフォルダパスを更新します

        /// </summary>
        //-------------------------------------------------------------------------
        private void UpdateTargetInfoFolderPath(bool forceUpdate)
        {
            // When hidden and not forced, the text box keeps its old value until a later call.
            if (panelTargetInfo.Visible || forceUpdate)
            {
                string path = this._managedPathContext.GetRealPath(this._targetInfoManagedFolderPath);
                // An unresolved path shows the "not connected" text instead of an empty box.
                if (path == string.Empty || path == null)
                {
                    panelTargetInfo.textBoxTargetFolderPathValue.Text = Resources.String_NotConnected;
                }
                else
                {
                    panelTargetInfo.textBoxTargetFolderPathValue.Text = path;
                }
            }
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// ターゲット情報のターゲット名を更新します

        /// </summary>
        //-------------------------------------------------------------------------
        private void UpdateTargetInfoTargetName(string newTargetName)
        {
            // A null or empty name is ignored, so the box never goes blank.
            if (string.IsNullOrEmpty(newTargetName))
            {
                return;
            }
            // The hidden panel is not updated; SetTargetInfo fills it when a target is shown.
            if (panelTargetInfo.Visible)
            {
                panelTargetInfo.textBoxTargetNameValue.Text = newTargetName;
            }
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// ターゲット情報ペインの操作を有効・無効にします。
        /// </summary>
        //-------------------------------------------------------------------------
        private void TargetInfoPanelEnabledForSync(bool enabled)
        {
            // Disabling the tree stops the user from switching targets while a sync runs.
            libraryTargetTreeView.Enabled = enabled;

            if (!enabled)
            {
                // The list is cleared before filling so it holds only the controls disabled by
                // this call.
                this._disableControlForSync.Clear();
                // Sync中はターゲット切り替えないようとする。
                foreach (TabPage page in panelTargetInfo.tabControl.TabPages)
                {
                    // Only direct children of each tab page are visited, and only those that were
                    // enabled are disabled and recorded. A control that was already disabled
                    // before sync is not in the list, so it stays disabled when sync ends.
                    foreach (Control ctrl in page.Controls)
                    {
                        if (ctrl.Enabled)
                        {
                            ctrl.Enabled = false;
                            this._disableControlForSync.Add(ctrl);
                        }
                    }
                }
            }
            else
            {
                // Re-enables exactly the recorded controls and then empties the list, so a second
                // enable call changes nothing.
                foreach (Control ctrl in this._disableControlForSync)
                {
                    ctrl.Enabled = true;
                }
                this._disableControlForSync.Clear();
            }

        }

        /// <summary>
        /// Shows or hides the unregistered-target panel, changing Visible only when it differs from
        /// the requested state.
        /// </summary>
        private void UnresgistTargetPanelVisibled(bool visible, IxdavoLibraryTargetTreeViewNodeType type)
        {
            if (visible)
            {
                if (!this.unregist.Visible)
                {
                    this.unregist.Visible = true;
                    // Refresh repaints the panel at once instead of waiting for the next paint
                    // message.
                    this.unregist.Refresh();
                }
            }
            else
            {
                if (this.unregist.Visible)
                {
                    this.unregist.Visible = false;
                }
            }
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// ターゲットに対し、「情報更新」を行うか。
        /// </summary>
        //-------------------------------------------------------------------------
        private bool IsIncludedFlashUpdateInfo()
        {

            // Returns true only when the selected node's device exists, its folder resolves to a
            // real path, and ReadTocRequest finds a request on that drive; every other case
            // returns false.
            IxdavoLibraryTargetTreeNode ktn = libraryTargetTreeView.GetSelectedNode();
            if (ktn != null)
            {
                // TryGetValue covers a node whose id has no device record without throwing.
                ITargetDictionary allDev = _dbMaster.ReadDevices();
                ITargetDevice target;
                if (allDev.TryGetValue(ktn.TargetID, out target))
                {
                    string path = _managedPathContext.GetRealPath(target.TargetFolder);
                    if (!string.IsNullOrEmpty(path))
                    {
                        // The drive letter is the first character of the resolved path.
                        if (ReadTocRequest(path[0]) != null)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// デバイス取り外しメッセージ受信後、取り外したターゲットが「情報更新」対象だった場合は
        /// 「情報更新」になっていない状態の表示にする。
        /// </summary>
        /// <param name="driveLetter">OSによって取り外されたターゲットのドライブレター</param>
        //-------------------------------------------------------------------------
        private void UpdateFlashUpdateTargetAfterRemoveDeviceMesage(string driveLetter)
        {
            // Goes through the top-level tree nodes and resets the icon of each target node
            // flagged as a flash-update node whose folder no longer resolves, meaning its drive is
            // gone.
            int nodeCount = libraryTargetTreeView.Nodes.Count;

            for (int i = 0; i < nodeCount; ++i)
            {
                IxdavoLibraryTargetTreeNode tnode = (IxdavoLibraryTargetTreeNode)libraryTargetTreeView.Nodes[i];
                // Only nodes of type Target have a device record to look up.
                if (tnode.Type == IxdavoLibraryTargetTreeViewNodeType.Target)
                {

                    ITargetDevice dev = _dbMaster.TargetDevices[tnode.TargetID];
                    string fullDrive = _managedPathContext.GetRealPath(dev.TargetFolder);
                    // An empty real path is how a removed drive is detected here.
                    if (string.IsNullOrEmpty(fullDrive))
                    {
                        if (tnode.IsFlashUpdateNode)
                        {
                            // The stored device icon replaces the flash-update display on the
                            // node.
                            libraryTargetTreeView.ChangeTargetInfo(tnode.TargetID, null,
                                                                    dev.Icon.CreateBitmap(),
                                                                    null);
                        }
                    }
                }
            }
        }


        //-------------------------------------------------------------------------
        /// <summary>
        /// Sync用パネルを初期化します。

        /// </summary>
        //-------------------------------------------------------------------------
        private void InitializeSyncPanel()
        {
            // Sets the sync button state from the connection state and resets the progress and
            // tooltip to idle.
            this.UpdateSyncButtonEnabled();
            this.UpdateSyncPanelProgress(0, 0, false);
        }

        private void UpdateSyncButtonEnabled()
        {
            // The button is usable only while the selected target's folder is reachable.
            if (this.IsActiveTargetDevice())
            {
                panelTargetInfo.syncExcuteButton.Enabled = true;
            }
            else
            {
                panelTargetInfo.syncExcuteButton.Enabled = false;
            }
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// ターゲット同期処理中かどうかを設定または取得します。
        /// </summary>
        //-------------------------------------------------------------------------
        private bool IsSynchronousProcessing
        {
            // Plain wrapper over _synchronousProcessing with no extra logic.
            get
            {
                return this._synchronousProcessing;
            }
            set
            {
                this._synchronousProcessing = value;
            }
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// 有効なターゲットデバイスを選択されているかどうかを返します。
        /// </summary>
        //-------------------------------------------------------------------------
        private bool IsActiveTargetDevice()
        {
            // True only when the sync target id in _songSelectParams has a device record and its
            // folder resolves to a non-empty real path.
            bool isActive = false;

            ITargetDictionary tDic = this._dbMaster.ReadDevices();
            ITargetDevice target;

            if (tDic.TryGetValue(this._songSelectParams.TargetDevice, out target))
            {
                string path = this._managedPathContext.GetRealPath(target.TargetFolder);
                if (string.IsNullOrEmpty(path))
                {
                    isActive = false;
                }
                else
                {
                    isActive = true;
                }
            }

            return isActive;
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// 同期用のプログレスバーを更新します。
        /// </summary>
        //-------------------------------------------------------------------------
        private void UpdateSyncPanelProgress(int now, int max, bool enabled)
        {
            // Shows sync progress as a whole percentage on the button and in its tooltip; with
            // enabled false it resets both to the idle state.
            if (enabled)
            {
                // Clamping keeps the result at 100 or below when now runs past max.
                if (now > max)
                {
                    now = max;
                }

                int steps = 0;
                // Covers now at zero or below, and also max at zero or below after clamping, so
                // the division below never divides by zero; for example now=5, max=0 clamps now to
                // 0 and gives 0.
                if (now <= 0) {
                    steps = 0;
                }
                else if (max <= now) {
                    steps = 100;
                }
                else {
                    // Integer division truncates: now=3, max=8 gives 300/8 = 37.
                    steps = now * 100 / max;
                }

                string tooltip = string.Format("{0}%", steps);
                panelTargetInfo.syncExcuteButton.Percentage = steps;
                this.toolTipMainFrame.SetToolTip(panelTargetInfo.syncExcuteButton, tooltip);
            }
            else
            {
                // Idle state: empty progress and the default sync button tooltip.
                panelTargetInfo.syncExcuteButton.Percentage = 0;
                this.toolTipMainFrame.SetToolTip(panelTargetInfo.syncExcuteButton, Resources.String_SyncButton);
            }
        }



        //-------------------------------------------------------------------------
        /// <summary>
        /// Handles the Click event of the syncAbortButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        //-------------------------------------------------------------------------
        private void syncAbortButton_Click(object sender, EventArgs e)
        {
            // Only raises the flag; the running sync has to check _syncCancel to stop.
            lock (this) {
                _syncCancel = true;
            }
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// Handles the Click event of the syncExcuteButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        //-------------------------------------------------------------------------
        private void SyncExcuteButton_Click_EventHandler(object sender, EventArgs e)
        {
            // Starts a sync for the target id in _songSelectParams, not for the tree selection,
            // and passes the button so progress can be shown on it.
            this.ExecuteSynchronization(this._songSelectParams.TargetDevice, panelTargetInfo.syncExcuteButton);
        }

#endregion
    }
}
