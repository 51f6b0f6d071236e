namespace Zalnodor.Music.Types
{
    /// <summary>
    /// クロスフェードプレビュー開始の通知 (メインのプレイヤーを止める)
    /// </summary>
    public delegate void CrossfadePreviewStartCallback();

    /// <summary>
    /// クロスフェードプレビューの音量変更の通知
    /// </summary>
    public delegate void CrossfadePreviewVolumeChangedCallback(int newVolume);

    /// <summary>
    /// クロスフェードプレビューのミュート変更の通知
    /// </summary>
    public delegate void CrossfadePreviewMuteChangedCallback(bool newMute);
}
