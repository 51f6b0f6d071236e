/*
 * Enums shared by the music players: playback state, which backend library plays the file, why
 * playback stopped, and the crossfade preview's state and stop kind. WMPWrapper reports
 * PlaybackStopState through StopMusicPlaybackEventArgs, sending MediaEnded when the media or the
 * chorus span ends and UserStop from Reset.
 */
namespace Zalnodor.Music.Player
{
    /// <summary>
    /// 再生状態
    /// </summary>
    public enum PlayState
    {
        NotReady,
        Ready,
        Playing,
        Paused,
        Stopped,
        ZapPlaying,
        ZapPaused
    }

    /// <summary>
    /// 再生に使うライブラリの種類
    /// </summary>
    public enum MusicLibraryType
    {
        Unknown,
        WindowsMediaPlayer,
        QuickTime,
        StreamingPlayer
    }

    /// <summary>
    /// 再生が止まった理由
    /// </summary>
    public enum PlaybackStopState
    {
        MediaEnded,
        UserStop,
        StopButton,
        NextButton,
        PrevButton,
        SelectButton
    }

    /// <summary>
    /// クロスフェードプレビューの再生状態
    /// </summary>
    public enum CrossfadePreviewPlayState
    {
        NotReady,
        Ready,
        Playing,
        Pause,
        Stop
    }

    /// <summary>
    /// クロスフェードプレビューの停止の種類
    /// </summary>
    public enum CrossfadePreviewStopType
    {
        None,
        UserStop,
        MediaEnded
    }
}
