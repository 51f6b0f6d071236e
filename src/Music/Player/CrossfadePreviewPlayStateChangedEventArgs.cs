using System;

namespace Zalnodor.Music.Player
{
    /// <summary>
    /// クロスフェードプレビュー、再生状態変更イベントの情報を提供する
    /// <see cref="EventArgs"/> の派生クラスです。<para/>
    /// </summary>
    public class CrossfadePreviewPlayStateChangedEventArgs : EventArgs
    {

        #region フィールド

        /// <summary>
        /// Both values are set once in the constructor and only read afterwards, so every handler
        /// of one event sees the same state and stop type.
        /// </summary>
        private CrossfadePreviewPlayState _state;
        private CrossfadePreviewStopType _stopType;

        #endregion


        #region コンストラクタ

        /// <summary>
        /// <see cref="CrossfadePreviewPlayStateChangedEventArgs"/> クラスの
        /// 新しいインスタンスを初期化します。<para/>
        /// </summary>
        /// <param name="newState">
        /// 変更後の再生状態。<para/>
        /// </param>
        /// <param name="stopType">
        /// 停止の種類<para/>
        /// </param>
        public CrossfadePreviewPlayStateChangedEventArgs( CrossfadePreviewPlayState newState, CrossfadePreviewStopType stopType )
        {
            // Stored as given, with no check that stopType fits newState.
            _state = newState;
            _stopType = stopType;
        }

        #endregion


        #region プロパティ

        /// <summary>
        /// 変更後の再生状態を取得します。<para/>
        /// </summary>
        public CrossfadePreviewPlayState PlayState
        {
            get { return _state; }
        }

        /// <summary>
        /// 停止の種類<para/>
        /// </summary>
        public CrossfadePreviewStopType StopType
        {
            get { return _stopType; }
        }

        #endregion
    }
}
