using System;
using SoundAnalyzeEngine;
using Zalnodor.Utility;

namespace Zalnodor.Music.Analyze
{
    /// <summary>
    /// 1 曲の印象解析 (カテゴリとサビ位置)。解析は解析エンジンが行います。
    /// </summary>
    public class SongAnalyze
    {
        /// <summary>
        /// 解析結果 (曲属性 1001/0 の INT_VALUE1 と INT_VALUE3 に書く値)
        /// </summary>
        public struct AnalyzedData
        {
            /// <summary>SoundNavigator.CategoryID の値</summary>
            public int CategoryID;
            /// <summary>サビ開始位置(秒)</summary>
            public int ZapPos;
        }

        /// <summary>
        /// ファイルを 1 つ解析します。progress には (今, 最大) が渡り、false を返すと中止します。
        /// </summary>
        /// <returns>解析できたら true。読めないファイル・中止は false</returns>
        public bool AnalyzeOnePath(bool isBackground, string path, uint fileSize, uint durationMsec, uint sampleRate, uint channels, string genre,
            ref AnalyzedData analyzedData, FunctionDelegate<bool, int, int> progress)
        {
            int category;
            int climax;
            if (!SoundAnalyzer.Analyze(path, progress, out category, out climax))
            {
                return false;
            }
            analyzedData.CategoryID = category;
            analyzedData.ZapPos = climax;
            return true;
        }
    }
}
