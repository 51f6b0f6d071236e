/*
 * Runs a fingerprint search only for chosen songs. The constructor copies their rows from the song
 * master table into a private table. Start runs a BackgroundFingerPrintAnalyzer over that table,
 * and each batch of results comes back through updateLookupData. That method writes the batch to
 * the database and updates the private table's status columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;

using Zalnodor.Music.Database;
using Zalnodor.Music.Types;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// 選択された曲だけを検索します。選択曲の行だけの作業テーブル(Lasso状態を未検索に戻したもの)で
    /// BackgroundFingerPrintAnalyzer を動かし、結果をバックグラウンド検索と同じ MainFrameForm.ApplyLookupData でライブラリに書きます。
    /// </summary>
    public class ForegroundFingerprintAnalyzer
    {
        public delegate bool FindSongDelegate(string songID, out ISongInfo info, out ISongFile file);

        private readonly IMasterDatabase2 db;
        private readonly BackgroundFingerPrintAnalyzer analyzer = new BackgroundFingerPrintAnalyzer();
        private readonly DataTable tblSong;
        private SynchronizationContext context;

        /// <summary>
        /// These accessors forward to the inner analyzer, so subscribers are attached to it
        /// directly.
        /// </summary>
        public event BackgroundFingerPrintAnalyzer.NotifyCompletedDelegate NotifyCompletedEvent
        {
            add { analyzer.NotifyCompletedEvent += value; }
            remove { analyzer.NotifyCompletedEvent -= value; }
        }

        /// <summary>曲ごとの結果(subId 1:アルバムID、2:アーティストID、null は該当なし)</summary>
        public event BackgroundFingerPrintAnalyzer.NotifyLookupedDelegate NotifyLookupedEvent
        {
            add { analyzer.NotifyLookupedEvent += value; }
            remove { analyzer.NotifyLookupedEvent -= value; }
        }

        public ForegroundFingerprintAnalyzer(IMasterDatabase2 db, IEnumerable<string> songIDs, FindSongDelegate findSong, string lassoServer, string lassoSak)
        {
            this.db = db;
            DataTable songs = _MasterDatabaseAccessor2.GetTable(db, SongItemsColumnNames.T_SONG_MASTER);
            // Clone copies only the schema. IDs that match no row add nothing, so the table can
            // end up empty and Start then returns false.
            this.tblSong = songs.Clone();
            foreach (string songID in songIDs)
            {
                foreach (DataRow row in songs.Select(string.Format("SONG_ID='{0}'", songID.Replace("'", "''"))))
                {
                    this.tblSong.ImportRow(row);
                }
            }
            foreach (DataRow row in this.tblSong.Rows)
            {
                row["_AMG_TRK_STS"] = 0;
                row["_AMG_ALB_STS"] = 0;
                row["_AMG_ART_STS"] = 0;
            }
            // findSong.Invoke converts the caller's delegate to the analyzer's delegate type,
            // which has the same signature.
            this.analyzer.SetupForFingerPrint(lassoServer, lassoSak, db.GetSongAttTable(), new BackgroundFingerPrintAnalyzer.FindSongDelegate(findSong.Invoke),
                db.GetInfoTable(), this.tblSong, new BackgroundFingerPrintAnalyzer.TableUpdateDelegate(this.updateLookupData));
        }

        /// <summary>
        /// 検索を始めます。呼び出したスレッド(UIスレッド)で結果を書き、続きを進めます。検索する曲がなければfalse。
        /// </summary>
        public bool Start(CultureInfo lassoCulture)
        {
            // The context is captured here, so Start must be called on the thread that should
            // resume the analyzer, normally the UI thread.
            this.context = SynchronizationContext.Current;
            return this.analyzer.Start(lassoCulture);
        }

        public void Stop()
        {
            this.analyzer.Stop();
        }

        private void updateLookupData(IList<BackgroundFingerPrintAnalyzer.TableUpdateData> list)
        {
            // 書込み中は止め、書込み後に再開(呼出し元がリストを使い終えてから)
            this.analyzer.Suspend();
            MainFrameForm.ApplyLookupData(this.db, list);
            foreach (BackgroundFingerPrintAnalyzer.TableUpdateData data in list)
            {
                if (data.TableType == BackgroundFingerPrintAnalyzer.TableUpdateData.TableTypeEnum.SongAttTable)
                {
                    // The status values are copied back in the order track, album, artist, so the
                    // analyzer sees these songs as looked up and does not request them again.
                    foreach (DataRow row in this.tblSong.Select(string.Format("SONG_ID='{0}'", data.Key.Replace("'", "''"))))
                    {
                        row["_AMG_TRK_STS"] = data.IntValues[0];
                        row["_AMG_ALB_STS"] = data.IntValues[1];
                        row["_AMG_ART_STS"] = data.IntValues[2];
                    }
                }
            }
            this.context.Post(delegate { this.analyzer.Resume(); }, null);
        }
    }
}
