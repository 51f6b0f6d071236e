/*
 * Holds progress shared between a sync worker and a polling user, guarded by a read-write lock.
 * The worker writes all four values together through UpdateProgress. The user calls GetProgress
 * with its last-seen copy and gets new values only when something changed. Clear restores the
 * starting state, and CheckCancel does nothing until it is replaced.
 */
namespace Zalnodor.Music.File.Sync
{
    /// <summary>
    /// SyncProcのステータスを得るためのクラス
    /// </summary>
    public class ProgressStatus
    {
        #region ユーザー操作
        /// <summary>
        /// キャンセルメソッドを実行する。
        /// </summary>
        public Zalnodor.Utility.SubDelegate CheckCancel = delegate() { };

        /// <summary>
        /// 状態をクリアする。
        /// </summary>
        public void Clear()
        {
            // These match the fields' initial values, so a reader still holding its starting copy
            // sees no change after Clear.
            UpdateProgress(Phase.None, -1, 0, string.Empty);
        }
        #endregion


        #region SyncProc用
        /// <summary>
        /// フェーズ
        /// </summary>
        public enum Phase
        {
            None,
            /// <summary>
            /// ファイルの削除・移動フェーズ
            /// </summary>
            DeleteFiles,
            /// <summary>
            /// ファイルのコピーフェーズ
            /// </summary>
            CopyFiles
        }

        /// <summary>
        /// 進捗状況を更新する。
        /// </summary>
        /// <param name="phase">フェーズ</param>
        /// <param name="index">インデックス</param>
        /// <param name="count">総数</param>
        /// <param name="file">ファイル名</param>
        public void UpdateProgress(Phase phase, int index, int count, string file)
        {
            // Setting all four values under one write lock keeps a reader from seeing, for
            // example, a new phase paired with an old index.
            using (oLock.WriteLock())
            {
                this.phase = phase;
                this.index = index;
                this.count = count;
                this.file = file;
            }
        }
        #endregion

        #region ユーザー用
        /// <summary>
        /// 進捗状況を取得する。
        /// </summary>
        /// <param name="pPhase">フェーズ</param>
        /// <param name="pIndex">インデックス</param>
        /// <param name="pCount">総数</param>
        /// <param name="pFileName">ファイル名</param>
        /// <returns>引数の値と異なっている(＝更新された)場合にtrueを返します。</returns>
        public bool GetProgress(ref Phase pPhase, ref int pIndex,ref int pCount,ref string pFileName)
        {
            using (oLock.ReadLock())
            {
                // File names are compared by string value. For example, if the caller holds
                // CopyFiles, 3, 10, "a.mp3" and the worker has since set index 4, the call returns
                // true and the caller's index becomes 4. Calling again before the next update
                // returns false.
                if (pPhase != this.phase ||
                    pIndex != this.index ||
                    pCount != this.count ||
                    pFileName != this.file
                    )
                {
                    pPhase = this.phase;
                    pIndex = this.index;
                    pCount = this.count;
                    pFileName = this.file;

                    return true;
                }
            }
            // Nothing changed, so the caller's values are left as they were.
            return false;
        }
        #endregion

        #region データ
        /// <summary>排他ロック</summary>
        private Zalnodor.Utility.ReadWriteLock oLock = new Zalnodor.Utility.ReadWriteLock();
        /// <summary>フェーズ</summary>
        private Phase phase;
        /// <summary>インデックス</summary>
        private int index = -1;
        /// <summary>総数</summary>
        private int count;
        /// <summary>ファイル名</summary>
        private string file = string.Empty;
        #endregion
    }
}
