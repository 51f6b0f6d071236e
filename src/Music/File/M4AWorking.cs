/*
 * Brackets a thread's use of the QTML wrapper. The constructor calls QTMLWrapper.InitializeThread
 * only when QTMLWrapper.Initialized is already true, and records that in a flag. IsAvailable
 * exposes the flag. Dispose calls QTMLWrapper.TerminateThread only when the flag was set, so a
 * terminate follows only an earlier initialize. Dispose is implemented explicitly, so callers
 * reach it through IDisposable, for example with a using block.
 */
using System;

using Zalnodor.Music.File.QTML;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// M4A記録クラス.
    /// </summary>
    /// <remarks>
    /// M4A記録操作で使用する.
    /// </remarks>
    public class M4AWorking : IDisposable
    {
        #region クラス宣言

        #region public

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ.機能の初期化を行う.
        /// </summary>
        public M4AWorking()
        {
            if (QTMLWrapper.Initialized)
            {
                QTMLWrapper.InitializeThread();
                _IsAvailable = true;
            }
        }

        #endregion

        #region プロパティ

        #region IsAvailable

        /// <summary>
        /// 操作して良い場合はtrue,ダメならfalse
        /// </summary>
        /// <remarks>
        /// コンストラクタの成功で、trueになるので、わざわざ設定しているわけではない.
        /// </remarks>
        public bool IsAvailable
        {
            get { return _IsAvailable; }
        }

        #endregion

        #endregion

        #region IDisposable

        #region Dispose

        /// <summary>
        /// 削除
        /// </summary>
        void IDisposable.Dispose()
        {
            if (_IsAvailable)
            {
                QTMLWrapper.TerminateThread();
            }
        }
        #endregion

        #endregion

        #endregion

        #region private

        #region メンバ変数

        /// <summary>
        /// 処理可能フラグ
        /// </summary>
        private bool _IsAvailable;

        #endregion

        #endregion

        #endregion
    }
}
