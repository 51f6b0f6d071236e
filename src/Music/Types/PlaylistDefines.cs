/*
 * Shared playlist constants and enums: what a playlist holds, per-target and per-playlist limits,
 * the column a search covers, a marker interface for deleted models, and the data format names
 * used in drag and drop. It also declares the playlist type and subtype enums in Zalnodor, and the
 * search menu kinds in Zalnodor.Common.
 */
namespace Zalnodor.Music.Types
{
    /// <summary>
    /// プレイリストの中身の種類
    /// </summary>
    public enum PlaylistContentsKind
    {
        /// <summary>
        /// The explicit values 0–2 fix each member's number, so reordering the members does not
        /// change them.
        /// </summary>
        Song = 0,
        Video = 1,
        All = 2
    }

    /// <summary>
    /// プレイリストの上限
    /// </summary>
    public static class PlaylistDefines
    {
        /// <summary>1 つのターゲットで作れる種類ごとのプレイリスト数</summary>
        public const int MaxPlaylistAllowLimit = 100;
        /// <summary>1 つのプレイリストに入れられる曲数</summary>
        public const int MaxPlaylistSongAllowLimit = 1000;
    }

    /// <summary>
    /// 検索の対象カラム
    /// </summary>
    public enum SearchColumn
    {
        None,
        ALL,
        SONG_NAME,
        ARTIST_NAME,
        ALBUM_NAME,
        GENRE_NAME,
        YEAR,
        USER_RATING
    }

    /// <summary>
    /// 削除されたものとして報告されるモデルの印
    /// </summary>
    public interface IDeleted
    {
    }

    /// <summary>
    /// ドラッグ＆ドロップのデータ形式名
    /// </summary>
    public static class DragDropDataFormats
    {
        /// <summary>
        /// All the format names stay null until Initialize runs, so it must be called before any
        /// drag and drop uses them.
        /// </summary>
        public static string SongID { get; private set; }
        public static string TargetId { get; private set; }
        public static string IsVideo { get; private set; }
        public static string TargetPlaylist { get; private set; }
        public static string ArtistName { get; private set; }
        public static string AlbumName { get; private set; }
        public static string LibraryTargetDragNode { get; private set; }
        public static string PaylistInfo { get; private set; }

        /// <summary>
        /// 形式名を決めます。perProcess が true なら、他のプロセスの同名形式と混ざらないよう
        /// プロセス ID を付けます。
        /// </summary>
        public static void Initialize(bool perProcess)
        {
            // With perProcess true and a process ID of 1234, the result is "Zalnodor.SongID.1234".
            // With false, the name is just "Zalnodor.SongID". Calling Initialize again overwrites
            // all eight names.
            string suffix = perProcess ? "." + System.Diagnostics.Process.GetCurrentProcess().Id : string.Empty;
            SongID = "Zalnodor.SongID" + suffix;
            TargetId = "Zalnodor.TargetId" + suffix;
            IsVideo = "Zalnodor.IsVideo" + suffix;
            TargetPlaylist = "Zalnodor.TargetPlaylist" + suffix;
            ArtistName = "Zalnodor.ArtistName" + suffix;
            AlbumName = "Zalnodor.AlbumName" + suffix;
            LibraryTargetDragNode = "Zalnodor.LibraryTargetDragNode" + suffix;
            PaylistInfo = "Zalnodor.PaylistInfo" + suffix;
        }
    }
}

namespace Zalnodor
{
    /// <summary>
    /// プレイリストの種類
    /// </summary>
    public enum PlaylistTypes
    {
        None,
        Static,
        Dynamic
    }

    /// <summary>
    /// プレイリストの副種類
    /// </summary>
    public enum PlaylistSubTypes
    {
        None,
        Normal,
        Crossfade,
        WithLiveUpdate,
        WithoutLiveUpdate
    }
}

namespace Zalnodor.Common
{
    /// <summary>
    /// 検索メニューの種類
    /// </summary>
    public enum SearchType
    {
        All,
        Title,
        Artist,
        Album,
        Genre,
        Year,
        Rating
    }
}
