using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using AMG.Lasso;

using Zalnodor.AppControls;
using Zalnodor.Controls;
using Zalnodor.Properties;

namespace Zalnodor
{
    public partial class MainFrameForm
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrameForm));
            this.libraryTargetContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.libraryTargetContextMenu_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator27 = new System.Windows.Forms.ToolStripSeparator();
            this.libraryTargetContextMenu_Rename = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator28 = new System.Windows.Forms.ToolStripSeparator();
            this.libraryTargetContextMenu_NewPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.libraryTargetContextMenu_NewDynamicPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.libraryTargetContextMenu_NewVideoPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator29 = new System.Windows.Forms.ToolStripSeparator();
            this.libraryTargetContextMenu_SlidShow = new System.Windows.Forms.ToolStripMenuItem();
            this.libraryTargetContextMenu_Property = new System.Windows.Forms.ToolStripMenuItem();
            this.fileListContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.fileListContext_Property = new System.Windows.Forms.ToolStripMenuItem();
            this.fileListContext_Favarite = new System.Windows.Forms.ToolStripMenuItem();
            this.fileListContext_Favarite_None = new System.Windows.Forms.ToolStripMenuItem();
            this.fileListContext_Favarite_1 = new Zalnodor.Controls.IxdavoToolStripFavariteMenuItem();
            this.fileListContext_Favarite_2 = new Zalnodor.Controls.IxdavoToolStripFavariteMenuItem();
            this.fileListContext_Favarite_3 = new Zalnodor.Controls.IxdavoToolStripFavariteMenuItem();
            this.fileListContext_Favarite_4 = new Zalnodor.Controls.IxdavoToolStripFavariteMenuItem();
            this.fileListContext_Favarite_5 = new Zalnodor.Controls.IxdavoToolStripFavariteMenuItem();
            this.fileListContext_SlidShow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.fileListContext_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.fileListContext_AnalyzeRequest = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.webSearchAmazonToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.webSearchWikipediaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
            this.fileListContext_LookupSong = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuDisplayItem_Album = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Artist = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Genre = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_TrackNo = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Publisher = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Year = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Size = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Comment = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Duration = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_EncFormat = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_SamplingRate = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_BitRate = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Favarite = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_AnalysisState = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Writter = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_Composer = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_FileName = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_FilePath = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_ResistDate = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_FileCreatedDate = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_LastSyncDate = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_AlbumArtStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuDisplayItem_TrackLookupStatus = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu_ClimaxTime = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenu_ClimaxTime_Undo = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.mainMenu_FileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_FileMenu_FileImport = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_FileMenu_FolderImport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator20 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_FileMenu_CleanupDatabase = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_FileMenu_NewPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_FileMenu_AutoPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_FileMenu_ImportPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_FileMenu_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_EditMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_EditMenu_Copy = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_EditMenu_Paste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_EditMenu_Property = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_EditMenu_Delete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_EditMenu_SelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_PlayMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_PlayMenu_Play = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_PlayMenu_Previous = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_PlayMenu_Next = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator23 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_PlayMenu_IntroSkipPlay = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator24 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_PlayMenu_VolumeUp = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_PlayMenu_VolumeDown = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_PlayMenu_VolumeMute = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_ToolMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_ToolMenu_UpdateLibrary = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_ToolMenu_OptionSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_HelpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenu_HelpMenu_Help = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_HelpMenu_UpdateInfomation = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.mainMenu_HelpMenu_Version = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileImportDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderImportBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.dragImageList = new System.Windows.Forms.ImageList(this.components);
            this.playlistExportFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.toolTipMainFrame = new System.Windows.Forms.ToolTip(this.components);
            this.toolBar = new System.Windows.Forms.ToolStrip();
            this.toolBar_FileImport = new Zalnodor.Controls.IxdavoToolStripButton();
            this.toolBar_FolderImport = new Zalnodor.Controls.IxdavoToolStripButton();
            this.toolBar_NewPlaylist = new Zalnodor.Controls.IxdavoToolStripButton();
            this.toolBar_AutoPlaylist = new Zalnodor.Controls.IxdavoToolStripButton();
            this.toolBar_Property = new Zalnodor.Controls.IxdavoToolStripButton();
            this.toolBar_LibraryUpdate = new Zalnodor.Controls.IxdavoToolStripButton();
            this.toolBar_OptionSetting = new Zalnodor.Controls.IxdavoToolStripButton();
            this.toolBar_Help = new Zalnodor.Controls.IxdavoToolStripButton();
            this.contextMenu_IntroSkipTime = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenu_IntroSkipTime_Undo = new System.Windows.Forms.ToolStripMenuItem();
            this.panelUpper = new System.Windows.Forms.Panel();
            this.playerView = new Zalnodor.AppControls.AppPlayerViewPanel();
            this.playerPanel = new Zalnodor.AppControls.AppPlayerControlPanel();
            this.tableLayoutPanelToolBar = new System.Windows.Forms.TableLayoutPanel();
            this.pictureBoxZalnodorLogo = new Zalnodor.Controls.IxdavoLogoPanel();
            this.searchPanel = new Zalnodor.AppControls.AppSearchPanel();
            this.contextMenuSearchType = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.searchBar_Condition_All = new System.Windows.Forms.ToolStripMenuItem();
            this.searchBar_Condition_Title = new System.Windows.Forms.ToolStripMenuItem();
            this.searchBar_Condition_Artist = new System.Windows.Forms.ToolStripMenuItem();
            this.searchBar_Condition_Album = new System.Windows.Forms.ToolStripMenuItem();
            this.searchBar_Condition_Genre = new System.Windows.Forms.ToolStripMenuItem();
            this.searchBar_Condition_Year = new System.Windows.Forms.ToolStripMenuItem();
            this.searchBar_Condition_Favorite = new System.Windows.Forms.ToolStripMenuItem();
            this.timerFileListSelect = new System.Windows.Forms.Timer(this.components);
            this.contextMenu_ArtistAlbum = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenu_ArtistAlbum_Property = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenu_ArtistAlbum_SlideShow = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator25 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenu_ArtistAlbum_SearchAlbum = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu_ArtistAlbum_SearchArtist = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator26 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenu_ArtistAlbum_LookupSong = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu_BackAnalysisSetting = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenu_BackAnalysisSetting_Highest = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu_BackAnalysisSetting_Normal = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu_BackAnalysisSetting_Stop = new System.Windows.Forms.ToolStripMenuItem();
            this.playlistImportFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.splitContainer_MainFrame = new Zalnodor.Controls.IxdavoSplitContainerNF();
            this.panel_Library = new System.Windows.Forms.Panel();
            this.splitTreeVideo = new System.Windows.Forms.SplitContainer();
            this.libraryTargetTreeView = new Zalnodor.Controls.IxdavoLibraryTargetTreeView();
            this.imgaeList_LibraryTargetView = new Zalnodor.Controls.IxdavoImgaeList(this.components);
            this.statusStrip_Target = new System.Windows.Forms.StatusStrip();
            this.statusStrip_Target_Label = new System.Windows.Forms.ToolStripStatusLabel();
            this.unregist = new Zalnodor.AppControls.AppUnregistTargetPanel();
            this.filelist = new Zalnodor.AppControls.AppFileListBrowsePanel();
            this.panelTargetInfo = new SyncPanel();
            this.imgaeList_LassoBackAnalysis = new Zalnodor.Controls.IxdavoImgaeList(this.components);
            this.imgaeListArtistAlbumList = new Zalnodor.Controls.IxdavoImgaeList(this.components);
            this.mainMenu_FileMenu_NewVideoPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.libraryTargetContextMenu.SuspendLayout();
            this.fileListContext.SuspendLayout();
            this.contextMenuDisplayItem.SuspendLayout();
            this.contextMenu_ClimaxTime.SuspendLayout();
            this.mainMenu.SuspendLayout();
            this.toolBar.SuspendLayout();
            this.contextMenu_IntroSkipTime.SuspendLayout();
            this.panelUpper.SuspendLayout();
            this.tableLayoutPanelToolBar.SuspendLayout();
            this.contextMenuSearchType.SuspendLayout();
            this.contextMenu_ArtistAlbum.SuspendLayout();
            this.contextMenu_BackAnalysisSetting.SuspendLayout();
            this.splitContainer_MainFrame.Panel1.SuspendLayout();
            this.splitContainer_MainFrame.Panel2.SuspendLayout();
            this.splitContainer_MainFrame.SuspendLayout();
            this.panel_Library.SuspendLayout();
            this.splitTreeVideo.Panel1.SuspendLayout();
            this.splitTreeVideo.SuspendLayout();
            this.statusStrip_Target.SuspendLayout();
            this.SuspendLayout();
            // 
            // libraryTargetContextMenu
            // 
            this.libraryTargetContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.libraryTargetContextMenu_Delete,
            this.toolStripSeparator27,
            this.libraryTargetContextMenu_Rename,
            this.toolStripSeparator28,
            this.libraryTargetContextMenu_NewPlaylist,
            this.libraryTargetContextMenu_NewDynamicPlaylist,
            this.libraryTargetContextMenu_NewVideoPlaylist,
            this.toolStripSeparator29,
            this.libraryTargetContextMenu_SlidShow,
            this.libraryTargetContextMenu_Property});
            this.libraryTargetContextMenu.Name = "libraryTargetContextMenu";
            resources.ApplyResources(this.libraryTargetContextMenu, "libraryTargetContextMenu");
            // 
            // libraryTargetContextMenu_Delete
            // 
            this.libraryTargetContextMenu_Delete.Name = "libraryTargetContextMenu_Delete";
            resources.ApplyResources(this.libraryTargetContextMenu_Delete, "libraryTargetContextMenu_Delete");
            // 
            // toolStripSeparator27
            // 
            this.toolStripSeparator27.Name = "toolStripSeparator27";
            resources.ApplyResources(this.toolStripSeparator27, "toolStripSeparator27");
            // 
            // libraryTargetContextMenu_Rename
            // 
            this.libraryTargetContextMenu_Rename.Name = "libraryTargetContextMenu_Rename";
            resources.ApplyResources(this.libraryTargetContextMenu_Rename, "libraryTargetContextMenu_Rename");
            // 
            // toolStripSeparator28
            // 
            this.toolStripSeparator28.Name = "toolStripSeparator28";
            resources.ApplyResources(this.toolStripSeparator28, "toolStripSeparator28");
            // 
            // libraryTargetContextMenu_NewPlaylist
            // 
            this.libraryTargetContextMenu_NewPlaylist.Name = "libraryTargetContextMenu_NewPlaylist";
            resources.ApplyResources(this.libraryTargetContextMenu_NewPlaylist, "libraryTargetContextMenu_NewPlaylist");
            // 
            // libraryTargetContextMenu_NewDynamicPlaylist
            // 
            this.libraryTargetContextMenu_NewDynamicPlaylist.Name = "libraryTargetContextMenu_NewDynamicPlaylist";
            resources.ApplyResources(this.libraryTargetContextMenu_NewDynamicPlaylist, "libraryTargetContextMenu_NewDynamicPlaylist");
            // 
            // libraryTargetContextMenu_NewVideoPlaylist
            // 
            this.libraryTargetContextMenu_NewVideoPlaylist.Name = "libraryTargetContextMenu_NewVideoPlaylist";
            resources.ApplyResources(this.libraryTargetContextMenu_NewVideoPlaylist, "libraryTargetContextMenu_NewVideoPlaylist");
            // 
            // toolStripSeparator29
            // 
            this.toolStripSeparator29.Name = "toolStripSeparator29";
            resources.ApplyResources(this.toolStripSeparator29, "toolStripSeparator29");
            // 
            // libraryTargetContextMenu_SlidShow
            // 
            this.libraryTargetContextMenu_SlidShow.Name = "libraryTargetContextMenu_SlidShow";
            resources.ApplyResources(this.libraryTargetContextMenu_SlidShow, "libraryTargetContextMenu_SlidShow");
            this.libraryTargetContextMenu_SlidShow.Click += new System.EventHandler(this.libraryTargetContextMenu_SlidShow_Click);
            // 
            // libraryTargetContextMenu_Property
            // 
            this.libraryTargetContextMenu_Property.Name = "libraryTargetContextMenu_Property";
            resources.ApplyResources(this.libraryTargetContextMenu_Property, "libraryTargetContextMenu_Property");
            // 
            // fileListContext
            // 
            this.fileListContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileListContext_Property,
            this.fileListContext_Favarite,
            this.fileListContext_SlidShow,
            this.toolStripSeparator12,
            this.fileListContext_Delete,
            this.toolStripSeparator13,
            this.fileListContext_AnalyzeRequest,
            this.toolStripMenuItem1,
            this.webSearchAmazonToolStripMenuItem,
            this.webSearchWikipediaToolStripMenuItem,
            this.toolStripSeparator18,
            this.fileListContext_LookupSong});
            this.fileListContext.Name = "fileListContext";
            resources.ApplyResources(this.fileListContext, "fileListContext");
            this.fileListContext.Opening += new System.ComponentModel.CancelEventHandler(this.fileListContext_Opening);
            // 
            // fileListContext_Property
            // 
            this.fileListContext_Property.Name = "fileListContext_Property";
            resources.ApplyResources(this.fileListContext_Property, "fileListContext_Property");
            this.fileListContext_Property.Click += new System.EventHandler(this.fileListContext_Property_Click);
            // 
            // fileListContext_Favarite
            // 
            this.fileListContext_Favarite.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileListContext_Favarite_None,
            this.fileListContext_Favarite_1,
            this.fileListContext_Favarite_2,
            this.fileListContext_Favarite_3,
            this.fileListContext_Favarite_4,
            this.fileListContext_Favarite_5});
            this.fileListContext_Favarite.Name = "fileListContext_Favarite";
            resources.ApplyResources(this.fileListContext_Favarite, "fileListContext_Favarite");
            // 
            // fileListContext_Favarite_None
            // 
            this.fileListContext_Favarite_None.Checked = true;
            this.fileListContext_Favarite_None.CheckState = System.Windows.Forms.CheckState.Checked;
            this.fileListContext_Favarite_None.Name = "fileListContext_Favarite_None";
            resources.ApplyResources(this.fileListContext_Favarite_None, "fileListContext_Favarite_None");
            this.fileListContext_Favarite_None.Tag = "0";
            this.fileListContext_Favarite_None.Click += new System.EventHandler(this.fileListContext_Favarite_Click);
            // 
            // fileListContext_Favarite_1
            // 
            this.fileListContext_Favarite_1.Name = "fileListContext_Favarite_1";
            resources.ApplyResources(this.fileListContext_Favarite_1, "fileListContext_Favarite_1");
            this.fileListContext_Favarite_1.StarCount = 1;
            this.fileListContext_Favarite_1.StarImage = ((System.Drawing.Image)(CommonImageResource.favorite));
            this.fileListContext_Favarite_1.Tag = "1";
            this.fileListContext_Favarite_1.Click += new System.EventHandler(this.fileListContext_Favarite_Click);
            // 
            // fileListContext_Favarite_2
            // 
            this.fileListContext_Favarite_2.Name = "fileListContext_Favarite_2";
            resources.ApplyResources(this.fileListContext_Favarite_2, "fileListContext_Favarite_2");
            this.fileListContext_Favarite_2.StarCount = 2;
            this.fileListContext_Favarite_2.StarImage = ((System.Drawing.Image)(CommonImageResource.favorite));
            this.fileListContext_Favarite_2.Tag = "2";
            this.fileListContext_Favarite_2.Click += new System.EventHandler(this.fileListContext_Favarite_Click);
            // 
            // fileListContext_Favarite_3
            // 
            this.fileListContext_Favarite_3.Name = "fileListContext_Favarite_3";
            resources.ApplyResources(this.fileListContext_Favarite_3, "fileListContext_Favarite_3");
            this.fileListContext_Favarite_3.StarCount = 3;
            this.fileListContext_Favarite_3.StarImage = ((System.Drawing.Image)(CommonImageResource.favorite));
            this.fileListContext_Favarite_3.Tag = "3";
            this.fileListContext_Favarite_3.Click += new System.EventHandler(this.fileListContext_Favarite_Click);
            // 
            // fileListContext_Favarite_4
            // 
            this.fileListContext_Favarite_4.Name = "fileListContext_Favarite_4";
            resources.ApplyResources(this.fileListContext_Favarite_4, "fileListContext_Favarite_4");
            this.fileListContext_Favarite_4.StarCount = 4;
            this.fileListContext_Favarite_4.StarImage = ((System.Drawing.Image)(CommonImageResource.favorite));
            this.fileListContext_Favarite_4.Tag = "4";
            this.fileListContext_Favarite_4.Click += new System.EventHandler(this.fileListContext_Favarite_Click);
            // 
            // fileListContext_Favarite_5
            // 
            this.fileListContext_Favarite_5.Name = "fileListContext_Favarite_5";
            resources.ApplyResources(this.fileListContext_Favarite_5, "fileListContext_Favarite_5");
            this.fileListContext_Favarite_5.StarCount = 5;
            this.fileListContext_Favarite_5.StarImage = ((System.Drawing.Image)(CommonImageResource.favorite));
            this.fileListContext_Favarite_5.Tag = "5";
            this.fileListContext_Favarite_5.Click += new System.EventHandler(this.fileListContext_Favarite_Click);
            // 
            // fileListContext_SlidShow
            // 
            this.fileListContext_SlidShow.Name = "fileListContext_SlidShow";
            resources.ApplyResources(this.fileListContext_SlidShow, "fileListContext_SlidShow");
            this.fileListContext_SlidShow.Click += new System.EventHandler(this.fileListContext_SlidShow_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            // 
            // fileListContext_Delete
            // 
            this.fileListContext_Delete.Name = "fileListContext_Delete";
            resources.ApplyResources(this.fileListContext_Delete, "fileListContext_Delete");
            this.fileListContext_Delete.Click += new System.EventHandler(this.fileListContext_Delete_Click);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            resources.ApplyResources(this.toolStripSeparator13, "toolStripSeparator13");
            // 
            // fileListContext_AnalyzeRequest
            // 
            this.fileListContext_AnalyzeRequest.Name = "fileListContext_AnalyzeRequest";
            resources.ApplyResources(this.fileListContext_AnalyzeRequest, "fileListContext_AnalyzeRequest");
            this.fileListContext_AnalyzeRequest.Click += new System.EventHandler(this.fileListContext_AnalyzeRequest_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // webSearchAmazonToolStripMenuItem
            // 
            this.webSearchAmazonToolStripMenuItem.Name = "webSearchAmazonToolStripMenuItem";
            resources.ApplyResources(this.webSearchAmazonToolStripMenuItem, "webSearchAmazonToolStripMenuItem");
            this.webSearchAmazonToolStripMenuItem.Click += new System.EventHandler(this.webSearchAmazonToolStripMenuItem_Click);
            // 
            // webSearchWikipediaToolStripMenuItem
            // 
            this.webSearchWikipediaToolStripMenuItem.Name = "webSearchWikipediaToolStripMenuItem";
            resources.ApplyResources(this.webSearchWikipediaToolStripMenuItem, "webSearchWikipediaToolStripMenuItem");
            this.webSearchWikipediaToolStripMenuItem.Click += new System.EventHandler(this.webSearchWikipediaToolStripMenuItem_Click);
            // 
            // toolStripSeparator18
            // 
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            resources.ApplyResources(this.toolStripSeparator18, "toolStripSeparator18");
            // 
            // fileListContext_LookupSong
            // 
            this.fileListContext_LookupSong.Name = "fileListContext_LookupSong";
            resources.ApplyResources(this.fileListContext_LookupSong, "fileListContext_LookupSong");
            this.fileListContext_LookupSong.Click += new System.EventHandler(this.fileListContext_LookupSong_Click);
            // 
            // contextMenuDisplayItem
            // 
            this.contextMenuDisplayItem.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextMenuDisplayItem_Album,
            this.contextMenuDisplayItem_Artist,
            this.contextMenuDisplayItem_Genre,
            this.contextMenuDisplayItem_TrackNo,
            this.contextMenuDisplayItem_Publisher,
            this.contextMenuDisplayItem_Year,
            this.contextMenuDisplayItem_Size,
            this.contextMenuDisplayItem_Comment,
            this.contextMenuDisplayItem_Duration,
            this.contextMenuDisplayItem_EncFormat,
            this.contextMenuDisplayItem_SamplingRate,
            this.contextMenuDisplayItem_BitRate,
            this.contextMenuDisplayItem_Favarite,
            this.contextMenuDisplayItem_AnalysisState,
            this.contextMenuDisplayItem_Writter,
            this.contextMenuDisplayItem_Composer,
            this.contextMenuDisplayItem_FileName,
            this.contextMenuDisplayItem_FilePath,
            this.contextMenuDisplayItem_ResistDate,
            this.contextMenuDisplayItem_FileCreatedDate,
            this.contextMenuDisplayItem_LastSyncDate,
            this.contextMenuDisplayItem_AlbumArtStatus,
            this.contextMenuDisplayItem_TrackLookupStatus});
            this.contextMenuDisplayItem.Name = "contextMenuDisplayItem";
            resources.ApplyResources(this.contextMenuDisplayItem, "contextMenuDisplayItem");
            this.contextMenuDisplayItem.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuDisplayItem_Opening);
            // 
            // contextMenuDisplayItem_Album
            // 
            this.contextMenuDisplayItem_Album.Name = "contextMenuDisplayItem_Album";
            resources.ApplyResources(this.contextMenuDisplayItem_Album, "contextMenuDisplayItem_Album");
            this.contextMenuDisplayItem_Album.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Artist
            // 
            this.contextMenuDisplayItem_Artist.Name = "contextMenuDisplayItem_Artist";
            resources.ApplyResources(this.contextMenuDisplayItem_Artist, "contextMenuDisplayItem_Artist");
            this.contextMenuDisplayItem_Artist.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Genre
            // 
            this.contextMenuDisplayItem_Genre.Name = "contextMenuDisplayItem_Genre";
            resources.ApplyResources(this.contextMenuDisplayItem_Genre, "contextMenuDisplayItem_Genre");
            this.contextMenuDisplayItem_Genre.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_TrackNo
            // 
            this.contextMenuDisplayItem_TrackNo.Name = "contextMenuDisplayItem_TrackNo";
            resources.ApplyResources(this.contextMenuDisplayItem_TrackNo, "contextMenuDisplayItem_TrackNo");
            this.contextMenuDisplayItem_TrackNo.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Publisher
            // 
            this.contextMenuDisplayItem_Publisher.Name = "contextMenuDisplayItem_Publisher";
            resources.ApplyResources(this.contextMenuDisplayItem_Publisher, "contextMenuDisplayItem_Publisher");
            this.contextMenuDisplayItem_Publisher.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Year
            // 
            this.contextMenuDisplayItem_Year.Name = "contextMenuDisplayItem_Year";
            resources.ApplyResources(this.contextMenuDisplayItem_Year, "contextMenuDisplayItem_Year");
            this.contextMenuDisplayItem_Year.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Size
            // 
            this.contextMenuDisplayItem_Size.Name = "contextMenuDisplayItem_Size";
            resources.ApplyResources(this.contextMenuDisplayItem_Size, "contextMenuDisplayItem_Size");
            this.contextMenuDisplayItem_Size.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Comment
            // 
            this.contextMenuDisplayItem_Comment.Name = "contextMenuDisplayItem_Comment";
            resources.ApplyResources(this.contextMenuDisplayItem_Comment, "contextMenuDisplayItem_Comment");
            this.contextMenuDisplayItem_Comment.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Duration
            // 
            this.contextMenuDisplayItem_Duration.Name = "contextMenuDisplayItem_Duration";
            resources.ApplyResources(this.contextMenuDisplayItem_Duration, "contextMenuDisplayItem_Duration");
            this.contextMenuDisplayItem_Duration.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_EncFormat
            // 
            this.contextMenuDisplayItem_EncFormat.Name = "contextMenuDisplayItem_EncFormat";
            resources.ApplyResources(this.contextMenuDisplayItem_EncFormat, "contextMenuDisplayItem_EncFormat");
            this.contextMenuDisplayItem_EncFormat.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_SamplingRate
            // 
            this.contextMenuDisplayItem_SamplingRate.Name = "contextMenuDisplayItem_SamplingRate";
            resources.ApplyResources(this.contextMenuDisplayItem_SamplingRate, "contextMenuDisplayItem_SamplingRate");
            this.contextMenuDisplayItem_SamplingRate.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_BitRate
            // 
            this.contextMenuDisplayItem_BitRate.Name = "contextMenuDisplayItem_BitRate";
            resources.ApplyResources(this.contextMenuDisplayItem_BitRate, "contextMenuDisplayItem_BitRate");
            this.contextMenuDisplayItem_BitRate.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Favarite
            // 
            this.contextMenuDisplayItem_Favarite.Name = "contextMenuDisplayItem_Favarite";
            resources.ApplyResources(this.contextMenuDisplayItem_Favarite, "contextMenuDisplayItem_Favarite");
            this.contextMenuDisplayItem_Favarite.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_AnalysisState
            // 
            this.contextMenuDisplayItem_AnalysisState.Name = "contextMenuDisplayItem_AnalysisState";
            resources.ApplyResources(this.contextMenuDisplayItem_AnalysisState, "contextMenuDisplayItem_AnalysisState");
            this.contextMenuDisplayItem_AnalysisState.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Writter
            // 
            this.contextMenuDisplayItem_Writter.Name = "contextMenuDisplayItem_Writter";
            resources.ApplyResources(this.contextMenuDisplayItem_Writter, "contextMenuDisplayItem_Writter");
            this.contextMenuDisplayItem_Writter.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_Composer
            // 
            this.contextMenuDisplayItem_Composer.Name = "contextMenuDisplayItem_Composer";
            resources.ApplyResources(this.contextMenuDisplayItem_Composer, "contextMenuDisplayItem_Composer");
            this.contextMenuDisplayItem_Composer.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_FileName
            // 
            this.contextMenuDisplayItem_FileName.Name = "contextMenuDisplayItem_FileName";
            resources.ApplyResources(this.contextMenuDisplayItem_FileName, "contextMenuDisplayItem_FileName");
            this.contextMenuDisplayItem_FileName.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_FilePath
            // 
            this.contextMenuDisplayItem_FilePath.Name = "contextMenuDisplayItem_FilePath";
            resources.ApplyResources(this.contextMenuDisplayItem_FilePath, "contextMenuDisplayItem_FilePath");
            this.contextMenuDisplayItem_FilePath.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_ResistDate
            // 
            this.contextMenuDisplayItem_ResistDate.Name = "contextMenuDisplayItem_ResistDate";
            resources.ApplyResources(this.contextMenuDisplayItem_ResistDate, "contextMenuDisplayItem_ResistDate");
            this.contextMenuDisplayItem_ResistDate.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_FileCreatedDate
            // 
            this.contextMenuDisplayItem_FileCreatedDate.Name = "contextMenuDisplayItem_FileCreatedDate";
            resources.ApplyResources(this.contextMenuDisplayItem_FileCreatedDate, "contextMenuDisplayItem_FileCreatedDate");
            this.contextMenuDisplayItem_FileCreatedDate.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_LastSyncDate
            // 
            this.contextMenuDisplayItem_LastSyncDate.Name = "contextMenuDisplayItem_LastSyncDate";
            resources.ApplyResources(this.contextMenuDisplayItem_LastSyncDate, "contextMenuDisplayItem_LastSyncDate");
            this.contextMenuDisplayItem_LastSyncDate.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_AlbumArtStatus
            // 
            this.contextMenuDisplayItem_AlbumArtStatus.Name = "contextMenuDisplayItem_AlbumArtStatus";
            resources.ApplyResources(this.contextMenuDisplayItem_AlbumArtStatus, "contextMenuDisplayItem_AlbumArtStatus");
            this.contextMenuDisplayItem_AlbumArtStatus.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenuDisplayItem_TrackLookupStatus
            // 
            this.contextMenuDisplayItem_TrackLookupStatus.Name = "contextMenuDisplayItem_TrackLookupStatus";
            resources.ApplyResources(this.contextMenuDisplayItem_TrackLookupStatus, "contextMenuDisplayItem_TrackLookupStatus");
            this.contextMenuDisplayItem_TrackLookupStatus.Click += new System.EventHandler(this.contextMenuDisplayItem_Click);
            // 
            // contextMenu_ClimaxTime
            // 
            this.contextMenu_ClimaxTime.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextMenu_ClimaxTime_Undo});
            this.contextMenu_ClimaxTime.Name = "contextMenu_ClimaxTime";
            resources.ApplyResources(this.contextMenu_ClimaxTime, "contextMenu_ClimaxTime");
            this.contextMenu_ClimaxTime.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_ClimaxTime_Opening);
            // 
            // contextMenu_ClimaxTime_Undo
            // 
            this.contextMenu_ClimaxTime_Undo.Name = "contextMenu_ClimaxTime_Undo";
            resources.ApplyResources(this.contextMenu_ClimaxTime_Undo, "contextMenu_ClimaxTime_Undo");
            this.contextMenu_ClimaxTime_Undo.Click += new System.EventHandler(this.contextMenu_ClimaxTime_Undo_Click);
            // 
            // mainMenu
            // 
            this.mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenu_FileMenu,
            this.mainMenu_EditMenu,
            this.mainMenu_PlayMenu,
            this.mainMenu_ToolMenu,
            this.mainMenu_HelpMenu});
            resources.ApplyResources(this.mainMenu, "mainMenu");
            this.mainMenu.Name = "mainMenu";
            // 
            // mainMenu_FileMenu
            // 
            this.mainMenu_FileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenu_FileMenu_FileImport,
            this.mainMenu_FileMenu_FolderImport,
            this.toolStripSeparator20,
            this.mainMenu_FileMenu_CleanupDatabase,
            this.toolStripSeparator1,
            this.mainMenu_FileMenu_NewPlaylist,
            this.mainMenu_FileMenu_AutoPlaylist,
            this.mainMenu_FileMenu_NewVideoPlaylist,
            this.toolStripSeparator2,
            this.mainMenu_FileMenu_ImportPlaylist,
            this.toolStripSeparator3,
            this.mainMenu_FileMenu_Exit});
            this.mainMenu_FileMenu.Name = "mainMenu_FileMenu";
            resources.ApplyResources(this.mainMenu_FileMenu, "mainMenu_FileMenu");
            this.mainMenu_FileMenu.DropDownOpening += new System.EventHandler(this.mainMenu_FileMenu_DropDownOpening);
            // 
            // mainMenu_FileMenu_FileImport
            // 
            this.mainMenu_FileMenu_FileImport.Name = "mainMenu_FileMenu_FileImport";
            resources.ApplyResources(this.mainMenu_FileMenu_FileImport, "mainMenu_FileMenu_FileImport");
            this.mainMenu_FileMenu_FileImport.Click += new System.EventHandler(this.mainMenu_FileMenu_FileImport_Click);
            // 
            // mainMenu_FileMenu_FolderImport
            // 
            this.mainMenu_FileMenu_FolderImport.Name = "mainMenu_FileMenu_FolderImport";
            resources.ApplyResources(this.mainMenu_FileMenu_FolderImport, "mainMenu_FileMenu_FolderImport");
            this.mainMenu_FileMenu_FolderImport.Click += new System.EventHandler(this.mainMenu_FileMenu_FolderImport_Click);
            // 
            // toolStripSeparator20
            // 
            this.toolStripSeparator20.Name = "toolStripSeparator20";
            resources.ApplyResources(this.toolStripSeparator20, "toolStripSeparator20");
            // 
            // mainMenu_FileMenu_CleanupDatabase
            // 
            this.mainMenu_FileMenu_CleanupDatabase.Name = "mainMenu_FileMenu_CleanupDatabase";
            resources.ApplyResources(this.mainMenu_FileMenu_CleanupDatabase, "mainMenu_FileMenu_CleanupDatabase");
            this.mainMenu_FileMenu_CleanupDatabase.Click += new System.EventHandler(this.mainMenu_FileMenu_CleanupDatabase_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // mainMenu_FileMenu_NewPlaylist
            // 
            this.mainMenu_FileMenu_NewPlaylist.Name = "mainMenu_FileMenu_NewPlaylist";
            resources.ApplyResources(this.mainMenu_FileMenu_NewPlaylist, "mainMenu_FileMenu_NewPlaylist");
            this.mainMenu_FileMenu_NewPlaylist.Click += new System.EventHandler(this.mainMenu_FileMenu_NewPlaylist_Click);
            // 
            // mainMenu_FileMenu_AutoPlaylist
            // 
            this.mainMenu_FileMenu_AutoPlaylist.Name = "mainMenu_FileMenu_AutoPlaylist";
            resources.ApplyResources(this.mainMenu_FileMenu_AutoPlaylist, "mainMenu_FileMenu_AutoPlaylist");
            this.mainMenu_FileMenu_AutoPlaylist.Click += new System.EventHandler(this.mainMenu_FileMenu_AutoPlaylist_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // mainMenu_FileMenu_ImportPlaylist
            // 
            this.mainMenu_FileMenu_ImportPlaylist.Name = "mainMenu_FileMenu_ImportPlaylist";
            resources.ApplyResources(this.mainMenu_FileMenu_ImportPlaylist, "mainMenu_FileMenu_ImportPlaylist");
            this.mainMenu_FileMenu_ImportPlaylist.Click += new System.EventHandler(this.mainMenu_FileMenu_ImportPlaylist_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // mainMenu_FileMenu_Exit
            // 
            this.mainMenu_FileMenu_Exit.Name = "mainMenu_FileMenu_Exit";
            resources.ApplyResources(this.mainMenu_FileMenu_Exit, "mainMenu_FileMenu_Exit");
            this.mainMenu_FileMenu_Exit.Click += new System.EventHandler(this.mainMenu_FileMenu_Exit_Click);
            // 
            // mainMenu_EditMenu
            // 
            this.mainMenu_EditMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenu_EditMenu_Copy,
            this.mainMenu_EditMenu_Paste,
            this.toolStripSeparator4,
            this.mainMenu_EditMenu_Property,
            this.toolStripSeparator5,
            this.mainMenu_EditMenu_Delete,
            this.toolStripSeparator6,
            this.mainMenu_EditMenu_SelectAll});
            this.mainMenu_EditMenu.Name = "mainMenu_EditMenu";
            resources.ApplyResources(this.mainMenu_EditMenu, "mainMenu_EditMenu");
            this.mainMenu_EditMenu.DropDownOpening += new System.EventHandler(this.mainMenu_EditMenu_DropDownOpening);
            // 
            // mainMenu_EditMenu_Copy
            // 
            this.mainMenu_EditMenu_Copy.Name = "mainMenu_EditMenu_Copy";
            resources.ApplyResources(this.mainMenu_EditMenu_Copy, "mainMenu_EditMenu_Copy");
            this.mainMenu_EditMenu_Copy.Click += new System.EventHandler(this.mainMenu_EditMenu_Copy_Click);
            // 
            // mainMenu_EditMenu_Paste
            // 
            this.mainMenu_EditMenu_Paste.Name = "mainMenu_EditMenu_Paste";
            resources.ApplyResources(this.mainMenu_EditMenu_Paste, "mainMenu_EditMenu_Paste");
            this.mainMenu_EditMenu_Paste.Click += new System.EventHandler(this.mainMenu_EditMenu_Paste_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // mainMenu_EditMenu_Property
            // 
            this.mainMenu_EditMenu_Property.Name = "mainMenu_EditMenu_Property";
            resources.ApplyResources(this.mainMenu_EditMenu_Property, "mainMenu_EditMenu_Property");
            this.mainMenu_EditMenu_Property.Click += new System.EventHandler(this.mainMenu_EditMenu_Property_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // mainMenu_EditMenu_Delete
            // 
            this.mainMenu_EditMenu_Delete.Name = "mainMenu_EditMenu_Delete";
            resources.ApplyResources(this.mainMenu_EditMenu_Delete, "mainMenu_EditMenu_Delete");
            this.mainMenu_EditMenu_Delete.Click += new System.EventHandler(this.mainMenu_EditMenu_Delete_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // mainMenu_EditMenu_SelectAll
            // 
            this.mainMenu_EditMenu_SelectAll.Name = "mainMenu_EditMenu_SelectAll";
            resources.ApplyResources(this.mainMenu_EditMenu_SelectAll, "mainMenu_EditMenu_SelectAll");
            this.mainMenu_EditMenu_SelectAll.Click += new System.EventHandler(this.mainMenu_EditMenu_SelectAll_Click);
            // 
            // mainMenu_PlayMenu
            // 
            this.mainMenu_PlayMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenu_PlayMenu_Play,
            this.mainMenu_PlayMenu_Previous,
            this.mainMenu_PlayMenu_Next,
            this.toolStripSeparator23,
            this.mainMenu_PlayMenu_IntroSkipPlay,
            this.toolStripSeparator24,
            this.mainMenu_PlayMenu_VolumeUp,
            this.mainMenu_PlayMenu_VolumeDown,
            this.mainMenu_PlayMenu_VolumeMute});
            this.mainMenu_PlayMenu.Name = "mainMenu_PlayMenu";
            resources.ApplyResources(this.mainMenu_PlayMenu, "mainMenu_PlayMenu");
            this.mainMenu_PlayMenu.DropDownOpening += new System.EventHandler(this.mainMenu_PlayMenu_DropDownOpening);
            // 
            // mainMenu_PlayMenu_Play
            // 
            this.mainMenu_PlayMenu_Play.Name = "mainMenu_PlayMenu_Play";
            resources.ApplyResources(this.mainMenu_PlayMenu_Play, "mainMenu_PlayMenu_Play");
            this.mainMenu_PlayMenu_Play.Click += new System.EventHandler(this.mainMenu_PlayMenu_Play_Click);
            // 
            // mainMenu_PlayMenu_Previous
            // 
            this.mainMenu_PlayMenu_Previous.Name = "mainMenu_PlayMenu_Previous";
            resources.ApplyResources(this.mainMenu_PlayMenu_Previous, "mainMenu_PlayMenu_Previous");
            this.mainMenu_PlayMenu_Previous.Click += new System.EventHandler(this.mainMenu_PlayMenu_Previou_Click);
            // 
            // mainMenu_PlayMenu_Next
            // 
            this.mainMenu_PlayMenu_Next.Name = "mainMenu_PlayMenu_Next";
            resources.ApplyResources(this.mainMenu_PlayMenu_Next, "mainMenu_PlayMenu_Next");
            this.mainMenu_PlayMenu_Next.Click += new System.EventHandler(this.mainMenu_PlayMenu_Next_Click);
            // 
            // toolStripSeparator23
            // 
            this.toolStripSeparator23.Name = "toolStripSeparator23";
            resources.ApplyResources(this.toolStripSeparator23, "toolStripSeparator23");
            // 
            // mainMenu_PlayMenu_IntroSkipPlay
            // 
            this.mainMenu_PlayMenu_IntroSkipPlay.Name = "mainMenu_PlayMenu_IntroSkipPlay";
            resources.ApplyResources(this.mainMenu_PlayMenu_IntroSkipPlay, "mainMenu_PlayMenu_IntroSkipPlay");
            this.mainMenu_PlayMenu_IntroSkipPlay.Click += new System.EventHandler(this.mainMenu_PlayMenu_IntroSkipPlay_Click);
            // 
            // toolStripSeparator24
            // 
            this.toolStripSeparator24.Name = "toolStripSeparator24";
            resources.ApplyResources(this.toolStripSeparator24, "toolStripSeparator24");
            // 
            // mainMenu_PlayMenu_VolumeUp
            // 
            this.mainMenu_PlayMenu_VolumeUp.Name = "mainMenu_PlayMenu_VolumeUp";
            resources.ApplyResources(this.mainMenu_PlayMenu_VolumeUp, "mainMenu_PlayMenu_VolumeUp");
            this.mainMenu_PlayMenu_VolumeUp.Click += new System.EventHandler(this.mainMenu_PlayMenu_VolumeUp_Click);
            // 
            // mainMenu_PlayMenu_VolumeDown
            // 
            this.mainMenu_PlayMenu_VolumeDown.Name = "mainMenu_PlayMenu_VolumeDown";
            resources.ApplyResources(this.mainMenu_PlayMenu_VolumeDown, "mainMenu_PlayMenu_VolumeDown");
            this.mainMenu_PlayMenu_VolumeDown.Click += new System.EventHandler(this.mainMenu_PlayMenu_VolumeDown_Click);
            // 
            // mainMenu_PlayMenu_VolumeMute
            // 
            this.mainMenu_PlayMenu_VolumeMute.Name = "mainMenu_PlayMenu_VolumeMute";
            resources.ApplyResources(this.mainMenu_PlayMenu_VolumeMute, "mainMenu_PlayMenu_VolumeMute");
            this.mainMenu_PlayMenu_VolumeMute.Click += new System.EventHandler(this.mainMenu_PlayMenu_VolumeMute_Click);
            // 
            // mainMenu_ToolMenu
            // 
            this.mainMenu_ToolMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenu_ToolMenu_UpdateLibrary,
            this.toolStripSeparator7,
            this.mainMenu_ToolMenu_OptionSetting});
            this.mainMenu_ToolMenu.Name = "mainMenu_ToolMenu";
            resources.ApplyResources(this.mainMenu_ToolMenu, "mainMenu_ToolMenu");
            this.mainMenu_ToolMenu.DropDownOpening += new System.EventHandler(this.mainMenu_ToolMenu_DropDownOpening);
            // 
            // mainMenu_ToolMenu_UpdateLibrary
            // 
            this.mainMenu_ToolMenu_UpdateLibrary.Name = "mainMenu_ToolMenu_UpdateLibrary";
            resources.ApplyResources(this.mainMenu_ToolMenu_UpdateLibrary, "mainMenu_ToolMenu_UpdateLibrary");
            this.mainMenu_ToolMenu_UpdateLibrary.Click += new System.EventHandler(this.mainMenu_ToolMenu_UpdateLibrary_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // mainMenu_ToolMenu_OptionSetting
            // 
            this.mainMenu_ToolMenu_OptionSetting.Name = "mainMenu_ToolMenu_OptionSetting";
            resources.ApplyResources(this.mainMenu_ToolMenu_OptionSetting, "mainMenu_ToolMenu_OptionSetting");
            this.mainMenu_ToolMenu_OptionSetting.Click += new System.EventHandler(this.mainMenu_ToolMenu_OptionSetting_Click);
            // 
            // mainMenu_HelpMenu
            // 
            this.mainMenu_HelpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mainMenu_HelpMenu_Help,
            this.toolStripSeparator8,
            this.mainMenu_HelpMenu_UpdateInfomation,
            this.toolStripSeparator9,
            this.mainMenu_HelpMenu_Version});
            this.mainMenu_HelpMenu.Name = "mainMenu_HelpMenu";
            resources.ApplyResources(this.mainMenu_HelpMenu, "mainMenu_HelpMenu");
            // 
            // mainMenu_HelpMenu_Help
            // 
            this.mainMenu_HelpMenu_Help.Name = "mainMenu_HelpMenu_Help";
            resources.ApplyResources(this.mainMenu_HelpMenu_Help, "mainMenu_HelpMenu_Help");
            this.mainMenu_HelpMenu_Help.Click += new System.EventHandler(this.mainMenu_HelpMenu_Help_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            // 
            // mainMenu_HelpMenu_UpdateInfomation
            // 
            this.mainMenu_HelpMenu_UpdateInfomation.Name = "mainMenu_HelpMenu_UpdateInfomation";
            resources.ApplyResources(this.mainMenu_HelpMenu_UpdateInfomation, "mainMenu_HelpMenu_UpdateInfomation");
            this.mainMenu_HelpMenu_UpdateInfomation.Click += new System.EventHandler(this.mainMenu_HelpMenu_UpdateInfomation_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            // 
            // mainMenu_HelpMenu_Version
            // 
            this.mainMenu_HelpMenu_Version.Name = "mainMenu_HelpMenu_Version";
            resources.ApplyResources(this.mainMenu_HelpMenu_Version, "mainMenu_HelpMenu_Version");
            this.mainMenu_HelpMenu_Version.Click += new System.EventHandler(this.mainMenu_HelpMenu_Version_Click);
            // 
            // openFileImportDialog
            // 
            this.openFileImportDialog.Multiselect = true;
            // 
            // dragImageList
            // 
            this.dragImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.dragImageList, "dragImageList");
            this.dragImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // playlistExportFileDialog
            // 
            this.playlistExportFileDialog.RestoreDirectory = true;
            this.playlistExportFileDialog.SupportMultiDottedExtensions = true;
            // 
            // toolTipMainFrame
            // 
            this.toolTipMainFrame.AutoPopDelay = 5000;
            this.toolTipMainFrame.InitialDelay = 500;
            this.toolTipMainFrame.ReshowDelay = 100;
            this.toolTipMainFrame.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTipMainFrame_Popup);
            // 
            // toolBar
            // 
            this.toolBar.BackColor = System.Drawing.Color.Transparent;
            this.toolBar.BackgroundImage = ((System.Drawing.Image)(CommonImageResource.send_backg01));
            resources.ApplyResources(this.toolBar, "toolBar");
            this.toolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBar_FileImport,
            this.toolBar_FolderImport,
            this.toolBar_NewPlaylist,
            this.toolBar_AutoPlaylist,
            this.toolBar_Property,
            this.toolBar_LibraryUpdate,
            this.toolBar_OptionSetting,
            this.toolBar_Help});
            this.toolBar.Name = "toolBar";
            // 
            // toolBar_FileImport
            // 
            this.toolBar_FileImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBar_FileImport.HoverButtonImage = CommonImageResource.fileopen02;
            this.toolBar_FileImport.Image = ((System.Drawing.Image)(CommonImageResource.fileopen01));
            resources.ApplyResources(this.toolBar_FileImport, "toolBar_FileImport");
            this.toolBar_FileImport.InactiveButtonImage = CommonImageResource.fileopen05;
            this.toolBar_FileImport.Name = "toolBar_FileImport";
            this.toolBar_FileImport.NormalButtonImage = CommonImageResource.fileopen01;
            this.toolBar_FileImport.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.toolBar_FileImport.PressedButtonImage = CommonImageResource.fileopen03;
            this.toolBar_FileImport.Click += new System.EventHandler(this.mainMenu_FileMenu_FileImport_Click);
            // 
            // toolBar_FolderImport
            // 
            this.toolBar_FolderImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBar_FolderImport.HoverButtonImage = CommonImageResource.folderopen02;
            this.toolBar_FolderImport.Image = ((System.Drawing.Image)(CommonImageResource.folderopen01));
            resources.ApplyResources(this.toolBar_FolderImport, "toolBar_FolderImport");
            this.toolBar_FolderImport.InactiveButtonImage = CommonImageResource.folderopen05;
            this.toolBar_FolderImport.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.toolBar_FolderImport.Name = "toolBar_FolderImport";
            this.toolBar_FolderImport.NormalButtonImage = CommonImageResource.folderopen01;
            this.toolBar_FolderImport.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.toolBar_FolderImport.PressedButtonImage = CommonImageResource.folderopen03;
            this.toolBar_FolderImport.Click += new System.EventHandler(this.mainMenu_FileMenu_FolderImport_Click);
            // 
            // toolBar_NewPlaylist
            // 
            this.toolBar_NewPlaylist.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBar_NewPlaylist.HoverButtonImage = CommonImageResource.listmaking02;
            this.toolBar_NewPlaylist.Image = ((System.Drawing.Image)(CommonImageResource.listmaking01));
            resources.ApplyResources(this.toolBar_NewPlaylist, "toolBar_NewPlaylist");
            this.toolBar_NewPlaylist.InactiveButtonImage = CommonImageResource.listmaking05;
            this.toolBar_NewPlaylist.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
            this.toolBar_NewPlaylist.Name = "toolBar_NewPlaylist";
            this.toolBar_NewPlaylist.NormalButtonImage = CommonImageResource.listmaking01;
            this.toolBar_NewPlaylist.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.toolBar_NewPlaylist.PressedButtonImage = CommonImageResource.listmaking03;
            this.toolBar_NewPlaylist.Click += new System.EventHandler(this.mainMenu_FileMenu_NewPlaylist_Click);
            // 
            // toolBar_AutoPlaylist
            // 
            this.toolBar_AutoPlaylist.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBar_AutoPlaylist.HoverButtonImage = CommonImageResource.automaking02;
            this.toolBar_AutoPlaylist.Image = ((System.Drawing.Image)(CommonImageResource.automaking01));
            resources.ApplyResources(this.toolBar_AutoPlaylist, "toolBar_AutoPlaylist");
            this.toolBar_AutoPlaylist.InactiveButtonImage = CommonImageResource.automaking05;
            this.toolBar_AutoPlaylist.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
            this.toolBar_AutoPlaylist.Name = "toolBar_AutoPlaylist";
            this.toolBar_AutoPlaylist.NormalButtonImage = CommonImageResource.automaking01;
            this.toolBar_AutoPlaylist.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.toolBar_AutoPlaylist.PressedButtonImage = CommonImageResource.automaking03;
            this.toolBar_AutoPlaylist.Click += new System.EventHandler(this.mainMenu_FileMenu_AutoPlaylist_Click);
            // 
            // toolBar_Property
            // 
            this.toolBar_Property.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBar_Property.HoverButtonImage = CommonImageResource.propaty02;
            this.toolBar_Property.Image = ((System.Drawing.Image)(CommonImageResource.propaty01));
            resources.ApplyResources(this.toolBar_Property, "toolBar_Property");
            this.toolBar_Property.InactiveButtonImage = CommonImageResource.propaty05;
            this.toolBar_Property.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
            this.toolBar_Property.Name = "toolBar_Property";
            this.toolBar_Property.NormalButtonImage = CommonImageResource.propaty01;
            this.toolBar_Property.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.toolBar_Property.PressedButtonImage = CommonImageResource.propaty03;
            this.toolBar_Property.Click += new System.EventHandler(this.mainMenu_EditMenu_Property_Click);
            // 
            // toolBar_LibraryUpdate
            // 
            this.toolBar_LibraryUpdate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBar_LibraryUpdate.HoverButtonImage = CommonImageResource.relib_02;
            this.toolBar_LibraryUpdate.Image = ((System.Drawing.Image)(CommonImageResource.relib_01));
            resources.ApplyResources(this.toolBar_LibraryUpdate, "toolBar_LibraryUpdate");
            this.toolBar_LibraryUpdate.InactiveButtonImage = CommonImageResource.relib_05;
            this.toolBar_LibraryUpdate.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
            this.toolBar_LibraryUpdate.Name = "toolBar_LibraryUpdate";
            this.toolBar_LibraryUpdate.NormalButtonImage = CommonImageResource.relib_01;
            this.toolBar_LibraryUpdate.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.toolBar_LibraryUpdate.PressedButtonImage = CommonImageResource.relib_03;
            this.toolBar_LibraryUpdate.Click += new System.EventHandler(this.mainMenu_ToolMenu_UpdateLibrary_Click);
            // 
            // toolBar_OptionSetting
            // 
            this.toolBar_OptionSetting.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBar_OptionSetting.HoverButtonImage = CommonImageResource.option02;
            this.toolBar_OptionSetting.Image = ((System.Drawing.Image)(CommonImageResource.option01));
            resources.ApplyResources(this.toolBar_OptionSetting, "toolBar_OptionSetting");
            this.toolBar_OptionSetting.InactiveButtonImage = CommonImageResource.option05;
            this.toolBar_OptionSetting.Margin = new System.Windows.Forms.Padding(8, 1, 0, 2);
            this.toolBar_OptionSetting.Name = "toolBar_OptionSetting";
            this.toolBar_OptionSetting.NormalButtonImage = CommonImageResource.option01;
            this.toolBar_OptionSetting.PressedButtonImage = CommonImageResource.option03;
            this.toolBar_OptionSetting.Click += new System.EventHandler(this.mainMenu_ToolMenu_OptionSetting_Click);

            //
            // toolBar_Help
            // 
            this.toolBar_Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolBar_Help.HoverButtonImage = CommonImageResource.help02;
            this.toolBar_Help.Image = ((System.Drawing.Image)(CommonImageResource.help01));
            resources.ApplyResources(this.toolBar_Help, "toolBar_Help");
            this.toolBar_Help.InactiveButtonImage = CommonImageResource.help05;
            this.toolBar_Help.Name = "toolBar_Help";
            this.toolBar_Help.NormalButtonImage = CommonImageResource.help01;
            this.toolBar_Help.PressedButtonImage = CommonImageResource.help03;
            this.toolBar_Help.Click += new System.EventHandler(this.mainMenu_HelpMenu_Help_Click);
            // 
            // contextMenu_IntroSkipTime
            // 
            this.contextMenu_IntroSkipTime.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextMenu_IntroSkipTime_Undo});
            this.contextMenu_IntroSkipTime.Name = "contextMenu_IntroSkipTime";
            resources.ApplyResources(this.contextMenu_IntroSkipTime, "contextMenu_IntroSkipTime");
            this.contextMenu_IntroSkipTime.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_IntroSkipTime_Opening);
            // 
            // contextMenu_IntroSkipTime_Undo
            // 
            this.contextMenu_IntroSkipTime_Undo.Name = "contextMenu_IntroSkipTime_Undo";
            resources.ApplyResources(this.contextMenu_IntroSkipTime_Undo, "contextMenu_IntroSkipTime_Undo");
            this.contextMenu_IntroSkipTime_Undo.Click += new System.EventHandler(this.contextMenu_IntroSkipTime_Undo_Click);
            // 
            // panelUpper
            // 
            this.panelUpper.BackgroundImage = ((System.Drawing.Image)(CommonImageResource.send_backg02));
            resources.ApplyResources(this.panelUpper, "panelUpper");
            this.panelUpper.Controls.Add(this.playerView);
            this.panelUpper.Controls.Add(this.playerPanel);
            this.panelUpper.Name = "panelUpper";
            // 
            // playerView
            // 
            resources.ApplyResources(this.playerView, "playerView");
            this.playerView.BackColor = System.Drawing.Color.Transparent;
            this.playerView.ContextMenuClimax = this.contextMenu_ClimaxTime;
            this.playerView.ContextMenuIntroSkipTime = this.contextMenu_IntroSkipTime;
            this.playerView.MinimumSize = new System.Drawing.Size(200, 88);
            this.playerView.Name = "playerView";
            this.playerView.TabStop = false;
            this.playerView.SetupChildControlEvent += new System.EventHandler(this.playerView_SetupChildControlEvent);
            // 
            // playerPanel
            // 
            this.playerPanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.playerPanel, "playerPanel");
            this.playerPanel.MinimumSize = new System.Drawing.Size(196, 88);
            this.playerPanel.Name = "playerPanel";
            this.playerPanel.TabStop = false;
            this.playerPanel.SetupChildControlEvent += new System.EventHandler(this.playerPanel_SetupChildControlEvent);
            // 
            // tableLayoutPanelToolBar
            // 
            this.tableLayoutPanelToolBar.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.tableLayoutPanelToolBar, "tableLayoutPanelToolBar");
            this.tableLayoutPanelToolBar.Controls.Add(this.toolBar, 0, 0);
            this.tableLayoutPanelToolBar.Controls.Add(this.pictureBoxZalnodorLogo, 3, 0);
            this.tableLayoutPanelToolBar.Controls.Add(this.searchPanel, 2, 0);
            this.tableLayoutPanelToolBar.Name = "tableLayoutPanelToolBar";
            // 
            // pictureBoxZalnodorLogo
            // 
            resources.ApplyResources(this.pictureBoxZalnodorLogo, "pictureBoxZalnodorLogo");
            this.pictureBoxZalnodorLogo.ImageLogo1 = ((System.Drawing.Image)(CommonImageResource.zalnodor_rogo));
            this.pictureBoxZalnodorLogo.ImageLogo2 = ((System.Drawing.Image)(CommonImageResource.VictorLogo));
            this.pictureBoxZalnodorLogo.InteralTime = 10000;
            this.pictureBoxZalnodorLogo.Name = "pictureBoxZalnodorLogo";
            this.pictureBoxZalnodorLogo.TabStop = false;
            this.pictureBoxZalnodorLogo.Transition = Zalnodor.Controls.IxdavoLogoPanel.TransitionType.Overlap;
            // 
            // searchPanel
            // 
            this.searchPanel.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.searchPanel, "searchPanel");
            this.searchPanel.Name = "searchPanel";
            this.searchPanel.SetupChildControlEvent += new System.EventHandler(this.searchPanel_SetupChildControlEvent);
            // 
            // contextMenuSearchType
            // 
            this.contextMenuSearchType.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.searchBar_Condition_All,
            this.searchBar_Condition_Title,
            this.searchBar_Condition_Artist,
            this.searchBar_Condition_Album,
            this.searchBar_Condition_Genre,
            this.searchBar_Condition_Year,
            this.searchBar_Condition_Favorite});
            this.contextMenuSearchType.Name = "contextMenuSearchType";
            resources.ApplyResources(this.contextMenuSearchType, "contextMenuSearchType");
            this.contextMenuSearchType.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.contextMenuSearchType_Closing);
            // 
            // searchBar_Condition_All
            // 
            this.searchBar_Condition_All.Image = ((System.Drawing.Image)(CommonImageResource.sar_all));
            this.searchBar_Condition_All.Name = "searchBar_Condition_All";
            resources.ApplyResources(this.searchBar_Condition_All, "searchBar_Condition_All");
            this.searchBar_Condition_All.Click += new System.EventHandler(this.searchBar_Condition_All_Click);
            // 
            // searchBar_Condition_Title
            // 
            this.searchBar_Condition_Title.Image = ((System.Drawing.Image)(CommonImageResource.sar_title));
            this.searchBar_Condition_Title.Name = "searchBar_Condition_Title";
            resources.ApplyResources(this.searchBar_Condition_Title, "searchBar_Condition_Title");
            this.searchBar_Condition_Title.Click += new System.EventHandler(this.searchBar_Condition_Title_Click);
            // 
            // searchBar_Condition_Artist
            // 
            this.searchBar_Condition_Artist.Image = ((System.Drawing.Image)(CommonImageResource.sar_artist));
            this.searchBar_Condition_Artist.Name = "searchBar_Condition_Artist";
            resources.ApplyResources(this.searchBar_Condition_Artist, "searchBar_Condition_Artist");
            this.searchBar_Condition_Artist.Click += new System.EventHandler(this.searchBar_Condition_Artist_Click);
            // 
            // searchBar_Condition_Album
            // 
            this.searchBar_Condition_Album.Image = ((System.Drawing.Image)(CommonImageResource.sar_album));
            this.searchBar_Condition_Album.Name = "searchBar_Condition_Album";
            resources.ApplyResources(this.searchBar_Condition_Album, "searchBar_Condition_Album");
            this.searchBar_Condition_Album.Click += new System.EventHandler(this.searchBar_Condition_Album_Click);
            // 
            // searchBar_Condition_Genre
            // 
            this.searchBar_Condition_Genre.Image = ((System.Drawing.Image)(CommonImageResource.sar_genre));
            this.searchBar_Condition_Genre.Name = "searchBar_Condition_Genre";
            resources.ApplyResources(this.searchBar_Condition_Genre, "searchBar_Condition_Genre");
            this.searchBar_Condition_Genre.Click += new System.EventHandler(this.searchBar_Condition_Genre_Click);
            // 
            // searchBar_Condition_Year
            // 
            this.searchBar_Condition_Year.Image = ((System.Drawing.Image)(CommonImageResource.sar_year));
            this.searchBar_Condition_Year.Name = "searchBar_Condition_Year";
            resources.ApplyResources(this.searchBar_Condition_Year, "searchBar_Condition_Year");
            this.searchBar_Condition_Year.Click += new System.EventHandler(this.searchBar_Condition_Year_Click);
            // 
            // searchBar_Condition_Favorite
            // 
            this.searchBar_Condition_Favorite.Image = ((System.Drawing.Image)(CommonImageResource.sar_favorite));
            this.searchBar_Condition_Favorite.Name = "searchBar_Condition_Favorite";
            resources.ApplyResources(this.searchBar_Condition_Favorite, "searchBar_Condition_Favorite");
            this.searchBar_Condition_Favorite.Click += new System.EventHandler(this.searchBar_Condition_Favorite_Click);
            // 
            // timerFileListSelect
            // 
            this.timerFileListSelect.Interval = 500;
            this.timerFileListSelect.Tick += new System.EventHandler(this.timerFileListSelect_Tick);
            // 
            // contextMenu_ArtistAlbum
            // 
            this.contextMenu_ArtistAlbum.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextMenu_ArtistAlbum_Property,
            this.toolStripSeparator10,
            this.contextMenu_ArtistAlbum_SlideShow,
            this.toolStripSeparator25,
            this.contextMenu_ArtistAlbum_SearchAlbum,
            this.contextMenu_ArtistAlbum_SearchArtist,
            this.toolStripSeparator26,
            this.contextMenu_ArtistAlbum_LookupSong});
            this.contextMenu_ArtistAlbum.Name = "contextMenu_ArtistAlbum";
            resources.ApplyResources(this.contextMenu_ArtistAlbum, "contextMenu_ArtistAlbum");
            this.contextMenu_ArtistAlbum.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_ArtistAlbum_Opening);
            // 
            // contextMenu_ArtistAlbum_Property
            // 
            this.contextMenu_ArtistAlbum_Property.Name = "contextMenu_ArtistAlbum_Property";
            resources.ApplyResources(this.contextMenu_ArtistAlbum_Property, "contextMenu_ArtistAlbum_Property");
            this.contextMenu_ArtistAlbum_Property.Click += new System.EventHandler(this.contextMenu_ArtistAlbum_Property_Click);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
            // 
            // contextMenu_ArtistAlbum_SlideShow
            // 
            resources.ApplyResources(this.contextMenu_ArtistAlbum_SlideShow, "contextMenu_ArtistAlbum_SlideShow");
            this.contextMenu_ArtistAlbum_SlideShow.Name = "contextMenu_ArtistAlbum_SlideShow";
            this.contextMenu_ArtistAlbum_SlideShow.Click += new System.EventHandler(this.contextMenu_ArtistAlbum_SlideShow_Click);
            // 
            // toolStripSeparator25
            // 
            this.toolStripSeparator25.Name = "toolStripSeparator25";
            resources.ApplyResources(this.toolStripSeparator25, "toolStripSeparator25");
            // 
            // contextMenu_ArtistAlbum_SearchAlbum
            // 
            this.contextMenu_ArtistAlbum_SearchAlbum.Name = "contextMenu_ArtistAlbum_SearchAlbum";
            resources.ApplyResources(this.contextMenu_ArtistAlbum_SearchAlbum, "contextMenu_ArtistAlbum_SearchAlbum");
            this.contextMenu_ArtistAlbum_SearchAlbum.Click += new System.EventHandler(this.webSearchAmazonToolStripMenuItem_Click);
            // 
            // contextMenu_ArtistAlbum_SearchArtist
            // 
            this.contextMenu_ArtistAlbum_SearchArtist.Name = "contextMenu_ArtistAlbum_SearchArtist";
            resources.ApplyResources(this.contextMenu_ArtistAlbum_SearchArtist, "contextMenu_ArtistAlbum_SearchArtist");
            this.contextMenu_ArtistAlbum_SearchArtist.Click += new System.EventHandler(this.webSearchWikipediaToolStripMenuItem_Click);
            // 
            // toolStripSeparator26
            // 
            this.toolStripSeparator26.Name = "toolStripSeparator26";
            resources.ApplyResources(this.toolStripSeparator26, "toolStripSeparator26");
            // 
            // contextMenu_ArtistAlbum_LookupSong
            // 
            this.contextMenu_ArtistAlbum_LookupSong.Name = "contextMenu_ArtistAlbum_LookupSong";
            resources.ApplyResources(this.contextMenu_ArtistAlbum_LookupSong, "contextMenu_ArtistAlbum_LookupSong");
            this.contextMenu_ArtistAlbum_LookupSong.Click += new System.EventHandler(this.contextMenu_ArtistAlbum_LookupSong_Click);
            // 
            // contextMenu_BackAnalysisSetting
            // 
            this.contextMenu_BackAnalysisSetting.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextMenu_BackAnalysisSetting_Highest,
            this.contextMenu_BackAnalysisSetting_Normal,
            this.contextMenu_BackAnalysisSetting_Stop});
            this.contextMenu_BackAnalysisSetting.Name = "contextMenu_BackAnalysisSetting";
            resources.ApplyResources(this.contextMenu_BackAnalysisSetting, "contextMenu_BackAnalysisSetting");
            // 
            // contextMenu_BackAnalysisSetting_Highest
            // 
            this.contextMenu_BackAnalysisSetting_Highest.Name = "contextMenu_BackAnalysisSetting_Highest";
            resources.ApplyResources(this.contextMenu_BackAnalysisSetting_Highest, "contextMenu_BackAnalysisSetting_Highest");
            this.contextMenu_BackAnalysisSetting_Highest.Click += new System.EventHandler(this.contextMenu_BackAnalysisSetting_Click);
            // 
            // contextMenu_BackAnalysisSetting_Normal
            // 
            this.contextMenu_BackAnalysisSetting_Normal.Name = "contextMenu_BackAnalysisSetting_Normal";
            resources.ApplyResources(this.contextMenu_BackAnalysisSetting_Normal, "contextMenu_BackAnalysisSetting_Normal");
            this.contextMenu_BackAnalysisSetting_Normal.Click += new System.EventHandler(this.contextMenu_BackAnalysisSetting_Click);
            // 
            // contextMenu_BackAnalysisSetting_Stop
            // 
            this.contextMenu_BackAnalysisSetting_Stop.Name = "contextMenu_BackAnalysisSetting_Stop";
            resources.ApplyResources(this.contextMenu_BackAnalysisSetting_Stop, "contextMenu_BackAnalysisSetting_Stop");
            this.contextMenu_BackAnalysisSetting_Stop.Click += new System.EventHandler(this.contextMenu_BackAnalysisSetting_Click);
            // 
            // splitContainer_MainFrame
            // 
            resources.ApplyResources(this.splitContainer_MainFrame, "splitContainer_MainFrame");
            this.splitContainer_MainFrame.DrawBackground = false;
            this.splitContainer_MainFrame.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer_MainFrame.Name = "splitContainer_MainFrame";
            // 
            // splitContainer_MainFrame.Panel1
            // 
            this.splitContainer_MainFrame.Panel1.Controls.Add(this.panel_Library);
            this.splitContainer_MainFrame.Panel1.Controls.Add(this.statusStrip_Target);
            // 
            // splitContainer_MainFrame.Panel2
            // 
            this.splitContainer_MainFrame.Panel2.Controls.Add(this.unregist);
            this.splitContainer_MainFrame.Panel2.Controls.Add(this.filelist);
            this.splitContainer_MainFrame.Panel2.Controls.Add(this.panelTargetInfo);
            this.splitContainer_MainFrame.TabStop = false;
            // 
            // panel_Library
            // 
            this.panel_Library.BackgroundImage = ((System.Drawing.Image)(CommonImageResource.send_backg03));
            resources.ApplyResources(this.panel_Library, "panel_Library");
            this.panel_Library.Controls.Add(this.splitTreeVideo);
            this.panel_Library.Name = "panel_Library";
            // 
            // splitTreeVideo
            // 
            resources.ApplyResources(this.splitTreeVideo, "splitTreeVideo");
            this.splitTreeVideo.Name = "splitTreeVideo";
            // 
            // splitTreeVideo.Panel1
            // 
            this.splitTreeVideo.Panel1.Controls.Add(this.libraryTargetTreeView);
            // 
            // splitTreeVideo.Panel2
            // 
            this.splitTreeVideo.Panel2.BackColor = System.Drawing.Color.Black;
            // 
            // libraryTargetTreeView
            // 
            this.libraryTargetTreeView.AllowDrop = true;
            this.libraryTargetTreeView.BackColor = System.Drawing.Color.White;
            this.libraryTargetTreeView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.libraryTargetTreeView.ContextMenuStrip = this.libraryTargetContextMenu;
            resources.ApplyResources(this.libraryTargetTreeView, "libraryTargetTreeView");
            this.libraryTargetTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.libraryTargetTreeView.ForeColor = System.Drawing.Color.Black;
            this.libraryTargetTreeView.HotColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(231)))), ((int)(((byte)(238)))));
            this.libraryTargetTreeView.HotColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(231)))), ((int)(((byte)(238)))));
            this.libraryTargetTreeView.HotGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.libraryTargetTreeView.IconImageList = this.imgaeList_LibraryTargetView;
            this.libraryTargetTreeView.ImageMinus = CommonImageResource.ButtonMinus;
            this.libraryTargetTreeView.ImagePlus = CommonImageResource.ButtonPlus;
            this.libraryTargetTreeView.ItemHeight = 20;
            this.libraryTargetTreeView.LabelEdit = true;
            this.libraryTargetTreeView.Name = "libraryTargetTreeView";
            this.libraryTargetTreeView.SelectionActiveColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(146)))), ((int)(((byte)(138)))), ((int)(((byte)(253)))));
            this.libraryTargetTreeView.SelectionActiveColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(0)))), ((int)(((byte)(61)))));
            this.libraryTargetTreeView.SelectionActiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.libraryTargetTreeView.SelectionDeactiveColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(235)))), ((int)(((byte)(248)))));
            this.libraryTargetTreeView.SelectionDeactiveColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(205)))), ((int)(((byte)(228)))));
            this.libraryTargetTreeView.SelectionDeactiveGradMode = System.Drawing.Drawing2D.LinearGradientMode.Horizontal;
            this.libraryTargetTreeView.UseDragImage = false;
            // 
            // statusStrip_Target
            // 
            this.statusStrip_Target.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusStrip_Target_Label});
            resources.ApplyResources(this.statusStrip_Target, "statusStrip_Target");
            this.statusStrip_Target.Name = "statusStrip_Target";
            this.statusStrip_Target.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusStrip_Target.SizingGrip = false;
            // 
            // statusStrip_Target_Label
            // 
            this.statusStrip_Target_Label.Margin = new System.Windows.Forms.Padding(3, 3, 0, 2);
            this.statusStrip_Target_Label.Name = "statusStrip_Target_Label";
            resources.ApplyResources(this.statusStrip_Target_Label, "statusStrip_Target_Label");
            // 
            // unregist
            // 
            this.unregist.BackColor = System.Drawing.Color.White;
            this.unregist.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.unregist, "unregist");
            this.unregist.Name = "unregist";
            // 
            // filelist
            // 
            this.filelist.BackColor = System.Drawing.Color.White;
            this.filelist.ContextMenu_AlbumListBox = this.contextMenu_ArtistAlbum;
            this.filelist.ContextMenu_ArtistListBox = this.contextMenu_ArtistAlbum;
            this.filelist.ContextMenu_DataGridView = this.fileListContext;
            this.filelist.ContextMenu_DataGridView_DisplayItem = this.contextMenuDisplayItem;
            resources.ApplyResources(this.filelist, "filelist");
            this.filelist.Name = "filelist";
            this.filelist.SetupChildControlEvent += new System.EventHandler(this.filelist_SetupChildControlEvent);
            // 
            // panelTargetInfo
            // 
            this.panelTargetInfo.AllowDrop = true;
            this.panelTargetInfo.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.panelTargetInfo, "panelTargetInfo");
            this.panelTargetInfo.Name = "panelTargetInfo";
            // 
            // mainMenu_FileMenu_NewVideoPlaylist
            // 
            this.mainMenu_FileMenu_NewVideoPlaylist.Name = "mainMenu_FileMenu_NewVideoPlaylist";
            resources.ApplyResources(this.mainMenu_FileMenu_NewVideoPlaylist, "mainMenu_FileMenu_NewVideoPlaylist");
            this.mainMenu_FileMenu_NewVideoPlaylist.Click += new System.EventHandler(this.mainMenu_FileMenu_NewVideoPlaylist_Click);
            //
            // MainFrameForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainer_MainFrame);
            this.Controls.Add(this.panelUpper);
            this.Controls.Add(this.tableLayoutPanelToolBar);
            this.Controls.Add(this.mainMenu);
            this.KeyPreview = true;
            this.Name = "MainFrameForm";
            this.Activated += new System.EventHandler(this.MainFrameForm_Activated);
            this.Deactivate += new System.EventHandler(this.MainFrameForm_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFrameForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainFrameForm_FormClosed);
            this.Load += new System.EventHandler(this.MainFrameForm_Load);
            this.Shown += new System.EventHandler(this.MainFrameForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainFrameForm_KeyDown);
            this.ResizeEnd += new System.EventHandler(this.MainFrameForm_ResizeEnd);
            this.Resize += new System.EventHandler(this.MainFrameForm_Resize);
            this.libraryTargetContextMenu.ResumeLayout(false);
            this.fileListContext.ResumeLayout(false);
            this.contextMenuDisplayItem.ResumeLayout(false);
            this.contextMenu_ClimaxTime.ResumeLayout(false);
            this.mainMenu.ResumeLayout(false);
            this.mainMenu.PerformLayout();
            this.toolBar.ResumeLayout(false);
            this.toolBar.PerformLayout();
            this.contextMenu_IntroSkipTime.ResumeLayout(false);
            this.panelUpper.ResumeLayout(false);
            this.tableLayoutPanelToolBar.ResumeLayout(false);
            this.tableLayoutPanelToolBar.PerformLayout();
            this.contextMenuSearchType.ResumeLayout(false);
            this.contextMenu_ArtistAlbum.ResumeLayout(false);
            this.contextMenu_BackAnalysisSetting.ResumeLayout(false);
            this.splitContainer_MainFrame.Panel1.ResumeLayout(false);
            this.splitContainer_MainFrame.Panel1.PerformLayout();
            this.splitContainer_MainFrame.Panel2.ResumeLayout(false);
            this.splitContainer_MainFrame.ResumeLayout(false);
            this.panel_Library.ResumeLayout(false);
            this.splitTreeVideo.Panel1.ResumeLayout(false);
            this.splitTreeVideo.ResumeLayout(false);
            this.statusStrip_Target.ResumeLayout(false);
            this.statusStrip_Target.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }




    }
}
