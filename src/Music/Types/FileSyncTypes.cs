using System;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// 進捗の通知。false を返すと処理を中止します。
    /// </summary>
    /// <param name="now">現在値</param>
    /// <param name="max">最大値</param>
    public delegate bool ProgressDelegate(int now, int max);

    /// <summary>
    /// 同期中に起きた問題を上位に問い合わせる
    /// </summary>
    /// <param name="problem">問題の種類</param>
    /// <param name="fileRead">読み込み元</param>
    /// <param name="fileWrite">書き込み先</param>
    /// <param name="ex">原因の例外 (ないときは null)</param>
    /// <returns>続け方</returns>
    public delegate FileSyncAnswer FileSyncCallback(FileSyncProblem problem, string fileRead, string fileWrite, Exception ex);

    /// <summary>
    /// 同期中の問題の種類
    /// </summary>
    public enum FileSyncProblem
    {
        /// <summary>ファイルが削除される</summary>
        Delete,
        /// <summary>書き込み先に同名のファイルがある</summary>
        Overwrite,
        /// <summary>コピーに失敗した</summary>
        CopyError,
        /// <summary>入出力エラー</summary>
        IOError,
        /// <summary>読み込みに失敗した</summary>
        ReadError,
        /// <summary>削除に失敗した</summary>
        DeleteError,
        /// <summary>書き込みに失敗した</summary>
        Write,
    }

    /// <summary>
    /// 問題への答え
    /// </summary>
    public enum FileSyncAnswer
    {
        /// <summary>実行する (エラーのときは再試行)</summary>
        Do,
        /// <summary>このファイルを飛ばす</summary>
        Skip,
        /// <summary>同期を中止する</summary>
        Stop,
    }
}
