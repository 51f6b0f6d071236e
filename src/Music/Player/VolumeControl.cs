/*
 * Combines a mute flag with a FadeControl into one volume on a 0–100 scale, with positions in
 * milliseconds. The players push their start time, length and target volume in through startFade.
 * On every tick and setting change they ask getVolume, and send the result to their output.
 */
namespace Zalnodor.Music.Player {
    /// <summary>
    /// ミュートとサビ再生のフェード(FadeControl)をまとめた音量計算。時間は ms、音量は 0～100。
    /// ミュート中はいつも 0 を返す。
    /// </summary>
    class VolumeControl {
        /// <summary>
        /// One fade per instance; startFade replaces it and resetFade clears it, so a player never
        /// has two fades running at once.
        /// </summary>
        private FadeControl _fade = new FadeControl();

        public bool IsMute { get; set; }

        public bool isFading() {
            return _fade.isFading();
        }

        public bool isStart(uint current) {
            return _fade.isStart(current);
        }

        /// <summary>
        /// フェードに従った音量
        /// </summary>
        public uint getVolume(uint current) {
            if(this.IsMute) {
                return 0;
            }
            return _fade.getVolume(current);
        }

        /// <summary>
        /// 元の音量を origin にして、フェード中ならフェードに従った音量、それ以外は origin
        /// </summary>
        public uint getVolume(uint current, uint origin) {
            // The origin is handed to the fade before the mute check. This way a volume change
            // made while muted is still recorded and is used once mute is lifted.
            _fade.setOriginalVolume(origin);
            if(this.IsMute) {
                return 0;
            }
            // Outside a fade this overload returns the caller's volume unchanged. For example,
            // origin 70 with no fade running gives 70.
            return _fade.isFading() ? _fade.getVolume(current) : origin;
        }

        public void startFade(uint startTime, uint durationTime, uint volume) {
            _fade.start(startTime, durationTime, volume);
        }

        public void resetFade() {
            _fade.reset();
        }
    }
}
