/*
 * Reuses the BackgroundAnalyze worker but feeds it from a FIFO queue of requested song IDs instead
 * of the waiting-song search. PostAnalyzeRequest enqueues under _sync and wakes the worker,
 * lifting any suspend. NextSongId dequeues one ID per call and returns null once the queue is
 * empty, making the base worker post OnAnalyzeCompleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Zalnodor.Music.Database;

namespace Zalnodor.Music.Analyze
{
    /// <summary>
    /// ピンポイント解析: 依頼された曲を依頼順に解析します。解析済み・失敗済みの曲は解析し直します。
    /// 依頼がなくなると OnAnalyzeCompleted が発生します。
    /// </summary>
    public class PinpointAnalyze : BackgroundAnalyze
    {
        private readonly Queue<string> _requests = new Queue<string>();

        public PinpointAnalyze(ISynchronizeInvoke owner, IMasterDatabase2 dbMaster)
            : base(owner, dbMaster)
        {
        }

        /// <summary>
        /// 曲の解析を依頼します。一時停止中でも解析を始めます。
        /// </summary>
        public void PostAnalyzeRequest(string songId)
        {
            lock (_sync)
            {
                // An ID queued twice is analyzed twice; nothing removes duplicates.
                _requests.Enqueue(songId);
                WakeUp(true);
            }
        }

        protected override string NextSongId(out bool isReAnalyze)
        {
            isReAnalyze = true;
            string songId;
            lock (_sync)
            {
                if (_requests.Count == 0)
                {
                    return null;
                }
                songId = _requests.Dequeue();
            }
            // Only a song still waiting for the background analysis counts as a first analysis.
            foreach (DataRow row in SelectSongAtt(NotYetFilter))
            {
                if ((string)row["SONG_ID"] == songId)
                {
                    isReAnalyze = false;
                }
            }
            return songId;
        }
    }
}
