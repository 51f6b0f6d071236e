/*
 * Declares three enums for the main window: tree icons for playlist kinds, the choice offered for
 * an unregistered target, and the smart playlists created when a target is registered.
 */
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

    /// <summary>
    /// ターゲット登録時に作る既定のスマートプレイリスト
    /// </summary>
    public enum DefaultSmartPlaylistTypes
    {
        LatestResisteredSongs,
        LatestReleasedSongs,
        FavariteSongs,
        NotSynchronizedSongs
    }
}
