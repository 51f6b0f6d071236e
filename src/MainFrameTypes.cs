namespace Zalnodor
{
    /// <summary>
    /// ライブラリツリーのプレイリストのアイコン
    /// </summary>
    public enum TreeViewPlaylistIcon
    {
        Playlist,
        AutoPlaylist,
        Crossfade
    }

    /// <summary>
    /// 未登録ターゲットに対する操作
    /// </summary>
    public enum ConfirmNewTargetOperationMode
    {
        /// <summary>ターゲットとして登録する</summary>
        ResisterTarget,
        /// <summary>登録せずにデータベースだけ作る</summary>
        CreateDataBaseOnlyWithoutResistration
    }
}
