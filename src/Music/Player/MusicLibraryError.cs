namespace Zalnodor.Music.Player
{
    /// <summary>
    /// 再生ライブラリのエラー種別
    /// </summary>
    public enum MusicLibraryError
    {
        UNKNOWN_ERROR
    }
}
