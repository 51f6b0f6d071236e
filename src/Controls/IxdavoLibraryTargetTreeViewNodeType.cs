namespace Zalnodor.Controls
{
    /// <summary>
    /// ライブラリ/ターゲットツリーのノード種別。ノードの Name はこの列挙名になる。
    /// </summary>
    public enum IxdavoLibraryTargetTreeViewNodeType
    {
        Library,
        LibraryAllSongs,
        LibraryAllVideos,
        MusicCategory,
        DetailMusicCategory,
        VideoCategory,
        Target,
        TargetAllSongs,
        TargetAllVideos,
        Playlist,
        UnresistTarget,
        FlashUpdateTarget,
    }

    /// <summary>
    /// ツリーのアイコン番号。値はそのまま IconImageList.Items の添字になるので、
    /// ImageListBuilder.BuidLibraryTargetViewIcons の並びと一致させること。
    /// </summary>
    public enum IxdavoLibraryTargetTreeViewNodeIconIndex
    {
        None = -1,
        StaticPlaylist = 0,
        DynamicPlaylist,
        CrossfadePlaylist,
        VideoPlaylist,
        CategorySoft,
        CategoryStandard,
        CategoryUrban,
        CategoryPowerful,
        SN_Silent,
        SN_Simple,
        SN_Velvety,
        SN_Calm,
        SN_Ambler,
        SN_Orthodox,
        SN_Upbeat,
        SN_Drift,
        SN_Urban,
        SN_Sync,
        SN_Sledge,
        SN_Powerful,
        SN_Crazy,
    }
}
