namespace Zalnodor.Music.Types
{
    /// <summary>
    /// 曲(動画)のファイル。タグと形式の情報を読み書きします。
    /// </summary>
    public interface ISongFile
    {
        /// <summary>
        /// ファイルのフルパス
        /// </summary>
        string filePath { get; }

        /// <summary>
        /// タグと形式の情報を読みます。読めないときは MusicFileException を投げます。
        /// SONG_ID と FILE_DIR はファイルの保存用のパスです。
        /// </summary>
        ISongInfo readSongInfo();

        /// <summary>
        /// 曲名、アーティスト、アルバム、ジャンル、トラック番号、年をタグに書きます。
        /// 書けない形式では NotSupportedException を投げます。
        /// </summary>
        void writeSongInfo(ISongInfo info);
    }
}
