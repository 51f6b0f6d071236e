namespace Zalnodor
{
    /// <summary>
    /// <see cref="DataBaseOutputProgressForm"/> のデータベース作成結果
    /// </summary>
    public enum DataBaseOutputResult
    {
        /// <summary>曲・動画が見つからなかった</summary>
        NoMusicFile,
        /// <summary>作成した</summary>
        Success,
        /// <summary>キャンセルされた</summary>
        Canceled,
        /// <summary>失敗した</summary>
        Failed,
        /// <summary>書き出しに失敗した</summary>
        DataBaseOutputError,
    }
}
