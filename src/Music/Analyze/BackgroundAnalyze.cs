/*
 * Runs one background thread that repeatedly picks a song awaiting analysis, analyzes it and
 * writes the result to the master database, reporting start, percentage progress, per-song result
 * and completion to the owner's thread. Start, Suspend, Resume, Stop and the progress adjusters
 * share flags and counters guarded by _sync, and the worker sleeps on that monitor while suspended
 * or with no reason to search. Song selection is virtual, so a subclass can supply its own song
 * IDs. Notifications pass through a FIFO queue, so they arrive in the order posted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.Analyze
{
    /// <summary>
    /// バックグラウンド解析: 未解析の曲 (曲属性 1001/0 の INT_VALUE4 が 0) をワーカースレッドで 1 曲ずつ解析し、
    /// 結果をライブラリに書きます。通知イベントは owner のスレッドで発生します。
    /// </summary>
    public class BackgroundAnalyze
    {
        public delegate void AnalyzeStartNotifyEventHandler(object sender, AnalyzeStartNotifyEventArgs e);
        public delegate void AnalizFinishedFileNotifyEventhandler(object sender, AnalizFinishedFileNotifyEventArgs e);
        public delegate void StatusNotifyEventHandler(object sender, StatusNotifyEventArgs e);
        public delegate void AnalyzeCompletedEventHandler(object sender, EventArgs e);

        /// <summary>1 曲の解析開始</summary>
        public event AnalyzeStartNotifyEventHandler OnAnalyzeStartNotify;
        /// <summary>1 曲の解析終了</summary>
        public event AnalizFinishedFileNotifyEventhandler OnAnalizeFinishedFilesNotify;
        /// <summary>解析中の進捗</summary>
        public event StatusNotifyEventHandler OnStatusNotify;
        /// <summary>解析する曲がなくなった</summary>
        public event AnalyzeCompletedEventHandler OnAnalyzeCompleted;

        /// <summary>解析待ちの曲を選ぶ条件</summary>
        protected const string NotYetFilter = "ATT_ID=1001 AND ATT_SUB_ID=0 AND INT_VALUE4=0";

        /// <summary>
        /// Guards _suspend, _stop, _hasWork, _skipped, both progress counters and the subclass
        /// request queue, and is the monitor the worker waits on.
        /// </summary>
        protected readonly object _sync = new object();
        protected readonly IMasterDatabase2 _dbMaster;
        private readonly ISynchronizeInvoke _owner;
        private readonly SongAnalyze _songAnalyze = new SongAnalyze();
        /// <summary>
        /// Handler and argument pairs waiting to be raised on the owner's thread; guarded by
        /// locking the queue itself, not _sync.
        /// </summary>
        private readonly Queue<KeyValuePair<Delegate, EventArgs>> _notifications = new Queue<KeyValuePair<Delegate, EventArgs>>();
        private Thread _thread;
        private bool _suspend;
        private bool _stop;
        /// <summary>次の曲を探す必要がある</summary>
        private bool _hasWork;
        /// <summary>ボリュームがマウントされていないため、次の ResetProgress まで飛ばす曲</summary>
        private readonly HashSet<string> _skipped = new HashSet<string>();
        /// <summary>
        /// Both counters are only reported in events; neither decides what gets analyzed.
        /// </summary>
        private int _progressNow;
        private int _progressMax;

        public BackgroundAnalyze(ISynchronizeInvoke owner, IMasterDatabase2 dbMaster)
        {
            _owner = owner;
            _dbMaster = dbMaster;
        }

        /// <summary>一時停止中か</summary>
        public bool IsSusspend
        {
            get { lock (_sync) { return _suspend; } }
        }

        /// <summary>
        /// ワーカーを開始します。run が false なら一時停止状態で開始し、Resume を待ちます。
        /// </summary>
        public void Start(bool run)
        {
            // ResetProgress runs first so the starting total is the current count of waiting songs
            // before the thread exists.
            ResetProgress();
            lock (_sync)
            {
                _suspend = !run;
                _stop = false;
                _hasWork = true;
            }
            // A background thread does not keep the process alive, and below-normal priority lets
            // the UI thread run first.
            _thread = new Thread(WorkerProc);
            _thread.IsBackground = true;
            _thread.Priority = ThreadPriority.BelowNormal;
            _thread.Name = GetType().Name;
            _thread.Start();
        }

        /// <summary>
        /// ワーカーを止め、終わるまで待ちます。解析中の曲は中止 (Canceled) になります。
        /// </summary>
        public void Stop()
        {
            lock (_sync)
            {
                _stop = true;
                // PulseAll wakes the worker whether it waits for work in WorkerProc or is held by
                // a suspend inside the progress callback; both waits check _stop.
                Monitor.PulseAll(_sync);
            }
            if (_thread != null)
            {
                // Join blocks until the worker returns, which happens at its next wait check or
                // progress callback.
                _thread.Join();
                _thread = null;
            }
        }

        /// <summary>一時停止します。解析中の曲はその場で止まります。</summary>
        public void Suspend()
        {
            lock (_sync)
            {
                // No pulse is needed: the worker reads the flag at its next wait check or progress
                // callback.
                _suspend = true;
            }
        }

        /// <summary>一時停止を解除します。</summary>
        public void Resume()
        {
            lock (_sync)
            {
                // Only a real change from suspended to running triggers a new search, so Resume
                // while running does nothing.
                if (_suspend)
                {
                    _suspend = false;
                    _hasWork = true;
                    Monitor.PulseAll(_sync);
                }
            }
        }

        /// <summary>
        /// 進捗を 0 / (解析待ちの曲数) に戻します。
        /// </summary>
        public void ResetProgress()
        {
            // The database query runs before taking _sync, so _sync is never held while waiting
            // for the database lock.
            int count = SelectSongAtt(NotYetFilter).Length;
            lock (_sync)
            {
                // Clearing _skipped gives songs skipped for an unmounted volume another try.
                _skipped.Clear();
                _progressNow = 0;
                _progressMax = count;
                _hasWork = true;
                Monitor.PulseAll(_sync);
            }
        }

        /// <summary>
        /// 進捗の最大値を増減します (解析なしで取り込んだ曲・削除した未解析の曲)。
        /// </summary>
        public void AddMaxProgressValue(int value)
        {
            lock (_sync)
            {
                // value may be negative; removing three waiting songs passes -3 and the total
                // shrinks by three. Setting _hasWork also makes the worker search again and pick
                // up new waiting songs.
                _progressMax += value;
                _hasWork = true;
                Monitor.PulseAll(_sync);
            }
        }

        /// <summary>
        /// 進捗を進めます (ピンポイント解析で解析された未解析の曲)。
        /// </summary>
        public void AddProgressValue(int value)
        {
            lock (_sync)
            {
                _progressNow += value;
            }
        }

        /// <summary>
        /// 次に解析する曲。なければ null。
        /// </summary>
        /// <param name="isReAnalyze">解析待ちでなかった曲なら true</param>
        protected virtual string NextSongId(out bool isReAnalyze)
        {
            isReAnalyze = false;
            // Rows come sorted by SONG_ID, so waiting songs are analyzed in ascending ID order,
            // passing over those in _skipped.
            DataRow[] rows = SelectSongAtt(NotYetFilter);
            lock (_sync)
            {
                foreach (DataRow row in rows)
                {
                    if (!_skipped.Contains((string)row["SONG_ID"]))
                    {
                        return (string)row["SONG_ID"];
                    }
                }
            }
            // Null means every waiting song is skipped or none remain; WorkerProc then posts
            // OnAnalyzeCompleted.
            return null;
        }

        /// <summary>
        /// 曲属性テーブルから行を選びます。DB の更新 (テーブルの読み直し) とは重なりません。
        /// </summary>
        protected DataRow[] SelectSongAtt(string filter)
        {
            using (_dbMaster.Lock())
            {
                return _dbMaster.GetSongAttTable().Select(filter, "SONG_ID");
            }
        }

        /// <summary>
        /// 次の曲を探す必要があることをワーカーに知らせます。呼び出し側が _sync をロックしていること。
        /// </summary>
        protected void WakeUp(bool resume)
        {
            // Monitor.PulseAll throws SynchronizationLockException unless the calling thread owns
            // _sync.
            if (resume)
            {
                _suspend = false;
            }
            _hasWork = true;
            Monitor.PulseAll(_sync);
        }

        private void WorkerProc()
        {
            while (true)
            {
                lock (_sync)
                {
                    // Rechecking the flags after every wake-up lets the worker continue only when
                    // stopped, or when running with work flagged.
                    while (!_stop && (_suspend || !_hasWork))
                    {
                        Monitor.Wait(_sync);
                    }
                    if (_stop)
                    {
                        return;
                    }
                    // Cleared before the search, so work added meanwhile starts another search.
                    _hasWork = false;
                }

                bool isReAnalyze;
                // The search runs without _sync held, so resets and requests can arrive meanwhile;
                // they set _hasWork again and cause another pass.
                string songId = NextSongId(out isReAnalyze);
                if (songId == null)
                {
                    // Completion is posted each time a search finds nothing, so a later reset or
                    // request that still yields no song posts it again.
                    Post(OnAnalyzeCompleted, EventArgs.Empty);
                    continue;
                }
                lock (_sync)
                {
                    // Once a song is found the next loop searches again without waiting, so the
                    // worker keeps going until a search comes back empty.
                    _hasWork = true;
                }
                if (AnalyzeSong(songId, isReAnalyze) == BackAnalyisResult.FatalError)
                {
                    // FatalError, from running out of memory or a failed database write, ends the
                    // thread until Start is called again.
                    return;
                }
            }
        }

        private BackAnalyisResult AnalyzeSong(string songId, bool isReAnalyze)
        {
            // A missing song record leaves path empty, which is then handled like an unmounted
            // volume.
            ISongInfo info = _dbMaster.FindSongByID(0, songId);
            string path = string.Empty;
            if (info != null)
            {
                path = ManagedPathContext.Create().GetRealPath(new ManagedFilePath(info.FILE_DIR.ToString() + info.FILE_NAME));
            }

            AnalyzeStartNotifyEventArgs start = new AnalyzeStartNotifyEventArgs();
            start.FileName = Path.GetFileName(path);
            lock (_sync)
            {
                start.ProgressNow = _progressNow;
                start.ProgressMax = _progressMax;
            }
            Post(OnAnalyzeStartNotify, start);

            BackAnalyisResult result = BackAnalyisResult.Failed;
            SongAnalyze.AnalyzedData data = default(SongAnalyze.AnalyzedData);
            // -1 matches no percentage, so the first callback always posts a status event.
            int lastPercent = -1;
            try
            {
                // Duration is scaled to milliseconds, so 245 seconds becomes 245000; the engine
                // runs only when a real path exists.
                if (!string.IsNullOrEmpty(path)
                    && _songAnalyze.AnalyzeOnePath(true, path, (uint)info.FILE_SIZE, (uint)(info.DURATION * 1000),
                        (uint)info.SAMPLE_RATE, (uint)info.SAMPLE_CH, info.GENRE_NAME, ref data,
                        (now, max) =>
                        {
                            StatusNotifyEventArgs status = new StatusNotifyEventArgs();
                            lock (_sync)
                            {
                                // A suspend holds the song here until Resume or Stop.
                                while (_suspend && !_stop)
                                {
                                    Monitor.Wait(_sync);
                                }
                                if (_stop)
                                {
                                    // Returning false makes the analysis give up, so
                                    // AnalyzeOnePath returns false and the Failed result becomes
                                    // Canceled below.
                                    return false;
                                }
                                status.ProgressNow = _progressNow;
                                status.ProgressMax = _progressMax;
                            }
                            // Integer percent of the engine's counts, for example now 37 of max
                            // 120 gives 30; a zero or negative max reports 0.
                            status.Percentage = (0 < max) ? now * 100 / max : 0;
                            // Only changed percentages are posted, so repeated callbacks at the
                            // same percentage cost no notification.
                            if (status.Percentage != lastPercent)
                            {
                                lastPercent = status.Percentage;
                                status.SongId = songId;
                                status.FilePath = path;
                                Post(OnStatusNotify, status);
                            }
                            return true;
                        }))
                {
                    result = BackAnalyisResult.Successed;
                }
            }
            catch (OutOfMemoryException)
            {
                // Out of memory ends the worker after the song is reported; any other exception
                // leaves the result Failed.
                result = BackAnalyisResult.FatalError;
            }
            catch (Exception)
            {
                // Unreadable or undecodable files fail.
            }
            lock (_sync)
            {
                // A stop makes the analysis give up; the song stays waiting.
                if (_stop && result == BackAnalyisResult.Failed)
                {
                    result = BackAnalyisResult.Canceled;
                }
                // A song whose volume is not mounted (no real path) stays waiting, skipped until ResetProgress.
                if (string.IsNullOrEmpty(path))
                {
                    result = BackAnalyisResult.Canceled;
                    _skipped.Add(songId);
                }
            }

            try
            {
                if (result == BackAnalyisResult.Successed)
                {
                    // The fourth value is nonzero, so the row stops matching NotYetFilter and the
                    // song is not picked again; CategoryID and ZapPos take the first and third
                    // values.
                    _dbMaster.SetSongAtt(songId, 1001, 0, new int[] { data.CategoryID, 0, data.ZapPos, 2, 0 }, null);
                }
                else if (result == BackAnalyisResult.Failed)
                {
                    // Without its 1001/0 row the song shows as failed and is not picked again.
                    _dbMaster.SetSongAtt(songId, 1001, 0, null, null);
                }
            }
            catch (Exception)
            {
                // A failed write is fatal and stops the worker after the finished notice is
                // posted.
                result = BackAnalyisResult.FatalError;
            }

            // Everything counts toward progress except a stop-cancel of a mounted song, which
            // stays waiting and is counted again after the next ResetProgress. An unmounted song
            // counts now because it is skipped until then, so 10 waiting songs with one unmounted
            // reach 10/10 after one pass.
            if (result != BackAnalyisResult.Canceled || string.IsNullOrEmpty(path))
            {
                AddProgressValue(1);
            }
            AnalizFinishedFileNotifyEventArgs finished = new AnalizFinishedFileNotifyEventArgs();
            finished.Result = result;
            finished.SongId = songId;
            finished.masterSongID = songId;
            finished.IsReAnalyze = isReAnalyze;
            Post(OnAnalizeFinishedFilesNotify, finished);
            return result;
        }

        /// <summary>
        /// イベントを owner のスレッドで発生させます。BeginInvoke の実行順は保証されないため、
        /// 通知は自前のキューに積み、積んだ順に発生させます。
        /// </summary>
        private void Post(Delegate handler, EventArgs e)
        {
            // With no subscriber at posting time the notification is dropped, not queued.
            if (handler != null)
            {
                lock (_notifications)
                {
                    _notifications.Enqueue(new KeyValuePair<Delegate, EventArgs>(handler, e));
                }
                // One BeginInvoke per notification; whichever call runs first drains the whole
                // queue in order and the rest find it empty.
                _owner.BeginInvoke(new SubDelegate(RaiseNotifications), null);
            }
        }

        private void RaiseNotifications()
        {
            while (true)
            {
                KeyValuePair<Delegate, EventArgs> notification;
                lock (_notifications)
                {
                    if (_notifications.Count == 0)
                    {
                        return;
                    }
                    notification = _notifications.Dequeue();
                }
                // The handler runs outside the queue lock, so the worker can keep posting while it
                // runs; it receives this object as sender.
                notification.Key.DynamicInvoke(this, notification.Value);
            }
        }
    }
}
