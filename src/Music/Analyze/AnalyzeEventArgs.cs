/*
 * Defines the per-song result codes and the event argument classes that BackgroundAnalyze posts to
 * its owner's thread. One is posted before a song starts, one with percentages while it runs, and
 * one with the result when it ends; ProgressNow and ProgressMax give the overall handled and
 * waiting totals.
 */
using System;

namespace Zalnodor.Music.Analyze
{
    /// <summary>
    /// 1 曲の解析結果
    /// </summary>
    public enum BackAnalyisResult
    {
        Successed,
        Failed,
        Canceled,
        FatalError,
    }

    /// <summary>
    /// 解析開始通知 (ファイル名と全体の進捗)
    /// </summary>
    public class AnalyzeStartNotifyEventArgs : EventArgs
    {
        public string FileName;
        public int ProgressNow;
        public int ProgressMax;
    }

    /// <summary>
    /// 1 曲の解析終了通知
    /// </summary>
    public class AnalizFinishedFileNotifyEventArgs : EventArgs
    {
        public BackAnalyisResult Result;
        public string SongId;
        /// <summary>
        /// BackgroundAnalyze fills this with the same value as SongId.
        /// </summary>
        public string masterSongID;
        /// <summary>解析待ちでなかった曲 (解析済み・失敗済み) を解析し直したとき true</summary>
        public bool IsReAnalyze;
    }

    /// <summary>
    /// 解析中の状態通知 (曲の進捗 % と全体の進捗)
    /// </summary>
    public class StatusNotifyEventArgs : EventArgs
    {
        public string SongId;
        public string FilePath;
        public int Percentage;
        public int ProgressNow;
        public int ProgressMax;
    }
}
