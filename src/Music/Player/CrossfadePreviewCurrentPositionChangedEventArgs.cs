/*
 * Event data for a change of the crossfade preview position. The position in seconds is set once
 * in the constructor and afterwards can only be read. The value -1 is reserved for "no valid
 * position".
 */
using System;

namespace Zalnodor.Music.Player
{
    /// <summary>
    /// クロスフェードプレビュー、現在位置変更イベントの情報を提供する<see cref="EventArgs"/>
    /// の派生クラスです。<para/>
    /// </summary>
    public class CrossfadePreviewCurrentPositionChangedEventArgs : EventArgs
    {

        #region フィールド

        /// <summary>
        /// Seconds, or -1; never changed after construction.
        /// </summary>
        private double _currentPosition;

        #endregion


        #region コンストラクタ

        /// <summary>
        /// <see cref="CrossfadePreviewCurrentPositionChangedEventArgs"/> クラスの
        /// 新しいインスタンスを初期化します。<para/>
        /// </summary>
        /// <param name="currentPosition">
        /// 変更後の再生位置。-1を指定した場合は有効な再生位置が無いことを表します。<para/>
        /// 単位は秒
        /// </param>
        public CrossfadePreviewCurrentPositionChangedEventArgs( double currentPosition )
        {
            _currentPosition = currentPosition;
        }

        #endregion


        #region プロパティ

        /// <summary>
        /// 変更後の再生位置を取得します。<para/>
        /// </summary>
        public double CurrentPosition
        {
            get { return _currentPosition; }
        }

        #endregion
    }
}
