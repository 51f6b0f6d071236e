/*
 * Runs album lookups against a Lasso server on one task manager and, from each album response,
 * queues artist lookups on a second for the album's artist and each track's performer and
 * composer. Responses are written through setInfoValue as info rows keyed by sub ID (1 album, 2
 * artist, 3 track) and ID; IDs already in tblInfo or already queued are not requested again.
 * SetupForAlbumLookup must precede StartAlbumsLookup, which fixes an estimated unit total; the
 * state handlers update the counters, and taskManAny_PumpMessage turns them into progress and
 * raises NotifyCompletedEvent when both managers are idle or a network or server error arrives.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using System.Data;

using AMG.Lasso;
using Zalnodor.Utility;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;

namespace Zalnodor.Lasso
{
    public class AlbumTrackLookupManager
    {
        #region ===入出力情報関連===
        /// <summary>
        /// OK is also reported when there is nothing to look up; the two Unavailable values are
        /// chosen from the exception type of a failed task.
        /// </summary>
        public enum AnalysisResut
        {
            OK = 0,						// Fingerprint生成成功
            FingerprintError,			// Fingerprint生成失敗
            UnavailableAmgServer,		// lassoServerにアクセス不可
            UnavailableNetwork,			// ネットワークにアクセス不可
        };
        #endregion

        #region ===コールバック型===
        /// <param name="percentage">0〜100までの進捗度</param>
        public delegate void NotifyProgressDelegate(int percentage);

        /// <param name="result">解析進捗情報</param>
        public delegate void NotifyCompletedDelegate(AnalysisResut result);
       
        public delegate void SetSongAttDelegate(string songID, int attID, int subID, IList<int> intValues, IList<string> strValues);
        public delegate void SetInfoTableDelegate(int attID, int subID, string key, IList<int> intValues, IList<string> strValues);
        public delegate bool FindSongDelegate(string songID, out ISongInfo info, out ISongFile file);
        #endregion

        #region ===解析通知メッセージ関連メンバー変数・メソッド===
        public event NotifyCompletedDelegate NotifyCompletedEvent;
        public event NotifyProgressDelegate NotifyProgressEvent;
        #endregion

        #region ===解析スレッド処理関連メンバー変数・メソッド===

        /// <summary>
        /// Manual-reset event created signalled and passed to every lookup task; StartAlbumsLookup
        /// sets it after queuing, and nothing in this class resets it.
        /// </summary>
        private EventWaitHandle evRunning;//thread解析走行中 true停止 false
        private SetInfoTableDelegate setInfoValue;
        private string lassoServer;
        private string lassoSak;
        private CultureInfo lassoCulture;


        /// <summary>
        /// Holds info rows of every attribute type; the view below narrows it to EX_INFO_TYPE rows
        /// sorted by ATT_SUB_ID then KEY, the order the find methods pass to DataView.Find.
        /// </summary>
        private DataTable tblInfo;
        private DataView viewLassoInfo = new DataView();
        private IBackgroundTaskManager taskManArtist;
        private IBackgroundTaskManager taskManAlbum;
        /// <summary>
        /// Artist IDs already queued; it is never cleared, so an artist requested in one run is not
        /// requested again in a later one.
        /// </summary>
        private IDictionary<string, string> dictArtist = new Dictionary<string, string>();

        public AlbumTrackLookupManager()
        {
            evRunning = new EventWaitHandle(initialState: true, mode: EventResetMode.ManualReset);
            taskManArtist = new DelegateBackgroundTaskManagerImpl(1);
            taskManAlbum = new DelegateBackgroundTaskManagerImpl(1);
            // No-op first handlers keep both events non-null, so they can be raised without a null
            // check.
            NotifyProgressEvent = new NotifyProgressDelegate((percentage) => { return; });
            NotifyCompletedEvent = new NotifyCompletedDelegate((AnalysisResut result) => { return; });
        }
        /// <summary>
        /// Returns five zeros and five empty strings when no row matches, so callers can overwrite
        /// single slots and write the rest back; otherwise the first matching row's values are
        /// copied.
        /// </summary>
        private void GetInfoTableValue(int subID, string key, out int[] intValues, out string[] strValues)
        {
            intValues = new int[5];
            strValues = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            // Single quotes are doubled for the filter syntax, so a key Rock'n becomes 'Rock''n';
            // a null key formats as empty, giving KEY=''.
            string escapedKey = (key == null) ? key : key.Replace("'", "''");
            string filteter = string.Format("{0}={1} and {2}={3} and {4}='{5}'", "ATT_ID", (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE, "ATT_SUB_ID", subID, "KEY", escapedKey);
            DataRow[] rows = this.tblInfo.Select(filteter);
            if (0 < rows.Length)
            {
                DataRow row = rows[0];
                intValues[0] = (int)row["INT_VALUE1"];
                intValues[1] = (int)row["INT_VALUE2"];
                intValues[2] = (int)row["INT_VALUE3"];
                intValues[3] = (int)row["INT_VALUE4"];
                intValues[4] = (int)row["INT_VALUE5"];
                strValues[0] = (string)row["STR_VALUE1"];
                strValues[1] = (string)row["STR_VALUE2"];
                strValues[2] = (string)row["STR_VALUE3"];
                strValues[3] = (string)row["STR_VALUE4"];
                strValues[4] = (string)row["STR_VALUE5"];
            }
        }

        /// <summary>
        /// Needs setInfoValue from SetupForAlbumLookup; before that the call throws
        /// NullReferenceException.
        /// </summary>
        private void SetInfoTableValue(int subID, string key, Int32[] intValues, string[] strValues)
        {
            setInfoValue((int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE, subID, key, intValues, strValues);
        }

        public void SetupForAlbumLookup(string lassoServer, string lassoSak, DataTable tblInfo, SetInfoTableDelegate setInfoValue)
        {
            // Each manager gets its state handler before the pump handler, so with in-order
            // invocation the counters and new artist requests are updated before progress and
            // completion are checked. Every call subscribes again, so calling this twice runs each
            // handler twice per event.
            taskManAlbum.TaskStateChangeEvent += new TaskStateChangeEventHandler(taskManAlbum_TaskStateChangeEvent);
            taskManAlbum.TaskStateChangeEvent += new TaskStateChangeEventHandler(this.taskManAny_PumpMessage);
            taskManArtist.TaskStateChangeEvent += new TaskStateChangeEventHandler(taskManArtist_TaskStateChangeEvent);
            taskManArtist.TaskStateChangeEvent += new TaskStateChangeEventHandler(this.taskManAny_PumpMessage);
            this.lassoServer = lassoServer;
            this.lassoSak = lassoSak;
            this.tblInfo = tblInfo;
            this.setInfoValue = setInfoValue;
            viewLassoInfo = new DataView();
            viewLassoInfo.Table = tblInfo;
            viewLassoInfo.RowFilter = string.Format("{0}={1}", "ATT_ID", (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE);
            viewLassoInfo.Sort = string.Format("{0}, {1}", "ATT_SUB_ID", "KEY");
        }

        /// <summary>
        /// Albums whose response did not carry the requested album ID, including failed requests;
        /// cleared by each StartAlbumsLookup.
        /// </summary>
        private IList<string> _failAlbums = new List<string>();
        public IList<string> FailAlbums
        {
            get { return _failAlbums; }
        }

        private bool _stopped = true;
        private bool _suspended = false;
        private int totalLookupCount = 0;
        private int doneLookupCount = 0;
        private IDictionary<string, int> _albumTrackCount;
        /// <summary>
        /// Duplicate IDs in albums are queued once. albumTrackCount must hold every album ID, or
        /// the indexer throws KeyNotFoundException.
        /// </summary>
        public void StartAlbumsLookup(CultureInfo lassoCulture, IList<string> albums, IDictionary<string, int> albumTrackCount)
        {
            _stopped = false;
            _suspended = false;
            _failAlbums.Clear();
            _albumTrackCount = albumTrackCount;
            
            totalLookupCount = 0;
            doneLookupCount = 0;
            this.lassoCulture = lassoCulture;
            IDictionary<string, string> dict = new Dictionary<string, string>();
            int count = 0;
            foreach (string albumID in albums)
            {
                if (!dict.ContainsKey(albumID))
                {
                    dict.Add(albumID, albumID);
                    // Each album is estimated at 1 unit for itself, 1 for its artist and 2 per
                    // track for performer and composer: an album of 10 tracks adds 22.
                    totalLookupCount += 2 + _albumTrackCount[albumID] * 2;
                    AlbumLookupTask task = new AlbumLookupTask(evRunning, lassoServer, lassoSak, lassoCulture, albumID);
                    taskManAlbum.AddRequest(task.Exec, task);
                    count++;
                }
            }
            evRunning.Set();
            if (0 < count)
            {
                NotifyProgressEvent(0);
            }
            else
            {
                // With nothing queued the run finishes at once; _stopped was cleared above, so the
                // completed event does fire.
                NotifyProgressEvent(100);
                NotifyCompletedEventMathod(AnalysisResut.OK);
            }
        }

        /// <summary>
        /// Setting _stopped first makes any later NotifyCompletedEventMathod call do nothing.
        /// </summary>
        public void Stop()
        {
            _stopped = true;
            _suspended = false;
            taskManAlbum.CalcelAll();
            taskManArtist.CalcelAll();
        }

        public bool IsStopped
        {
            get { return _stopped; }
        }

        public bool IsSuspended
        {
            get { return _suspended;}
        }
        #endregion

        #region ==Lasso処理応答・情報取得==
        // Lassoサーバーから応答のないアーティスト・アルバムの情報登録メソッド
        private static XmlDocument createNotFoundResultXml()
        {
            // A failed request is given this response so it takes the normal path; it has no album
            // or performer ID, so the ID check against the task fails.
            XmlDocument document = new XmlDocument();
            document.LoadXml(@"<dmrResponse count='1' xml:space='preserve'><notFound/></dmrResponse>");
            return document;
        }
        // アルバム情報処理応答
        private void taskManAlbum_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            // States other than Complete and Failed return without counting anything.
            AlbumLookupTask task = (AlbumLookupTask)args.UserParams;
            XmlDocument document;
            if (args.TaskState == TaskState.Complete)
            {
                document = task.GetResult();
            }
            else if (args.TaskState == TaskState.Failed)
            {
                document = createNotFoundResultXml();
            }
            else
            {
                return;
            }
            string albumID = XMLUtil.GetNodeValueIndirect(document, "/dmrResponse/album/albumID/text()");
            string albumName = XMLUtil.GetNodeValueIndirect(document, "/dmrResponse/album/title/text()");
            XmlNodeList nodes = document.SelectNodes("/dmrResponse/album/discs/disc/tracks/track");
            // A response for another album, or the notFound one, goes to the failure branch.
            if (task.albumID == albumID)
            {
                int[] intValues;
                string[] strValues;
                // Starts from the existing row so slots not overwritten here keep their values.
                GetInfoTableValue(1, task.albumID, out intValues, out strValues);
                intValues[0] = 2; // status
                strValues[0] = document.DocumentElement.OuterXml; // result
                strValues[1] = albumName; //AlbumName
                SetInfoTableValue(1, task.albumID, intValues, strValues);
                doneLookupCount++;
                // Replaces the estimated track units with the real count: estimated 10 tracks but
                // 12 returned adds (12-10)*2 = 4 to the total.
                if (_albumTrackCount[albumID] != nodes.Count)
                {
                    totalLookupCount -= _albumTrackCount[albumID] * 2;
                    totalLookupCount += nodes.Count * 2;
                }
                string artistID = XMLUtil.GetNodeValueIndirect(document, "/dmrResponse/album/artistID/text()");
                // A new artist is counted when its lookup finishes; an empty, already queued or
                // already stored artist counts as done here.
                if (!string.IsNullOrEmpty(artistID) && !dictArtist.ContainsKey(artistID) && (!findArtist(artistID)))
                {
                    ArtistLookupTask subtask = new ArtistLookupTask(evRunning, lassoServer, lassoSak, lassoCulture, artistID);
                    taskManArtist.AddRequest(subtask.Exec, subtask);
                    dictArtist.Add(artistID, artistID);
                }
                else
                {
                    doneLookupCount++;
                }
                foreach (XmlNode node in nodes)
                {
                    string trackID = XMLUtil.GetNodeValueIndirect(node, "trackID/text()");
                    string trackName = XMLUtil.GetNodeValueIndirect(node, "title/text()");
                    string actorID1 = XMLUtil.GetNodeValueIndirect(node, "performers/shortPerformer/ID/text()");
                    string actorID2 = XMLUtil.GetNodeValueIndirect(node, "composers/shortComposer/ID/text()");

                    // Each track is stored under its own dmrResponse root, only if not stored
                    // before; storing a track adds no progress unit.
                    if (!string.IsNullOrEmpty(trackID) && (!findTrack(trackID)))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml("<dmrResponse count=\"1\" xml:space=\"preserve\" />");
                        doc.DocumentElement.AppendChild(doc.ImportNode(node, true));
                        GetInfoTableValue(3, trackID, out intValues, out strValues);
                        intValues[0] = 2; // status
                        strValues[0] = doc.OuterXml; // result
                        strValues[1] = trackName; //SongName
                        SetInfoTableValue(3, trackID, intValues, strValues);
                    }

                    // Performer and composer each account for one unit, counted here or when the
                    // queued artist lookup finishes; if both IDs are equal, the second finds it in
                    // dictArtist and counts at once.
                    foreach (string actorID in new string[] { actorID1, actorID2 })
                    {
                        if (!string.IsNullOrEmpty(actorID) && !dictArtist.ContainsKey(actorID) && !findArtist(actorID))
                        {
                            ArtistLookupTask task2 = new ArtistLookupTask(evRunning, lassoServer, lassoSak, lassoCulture, actorID);
                            taskManArtist.AddRequest(task2.Exec, task2);
                            dictArtist.Add(actorID, actorID);
                        }
                        else
                        {
                            doneLookupCount++;
                        }
                    }
                }
            }
            else
            {
                // Removes the album's share from the progress: with 10 tracks the total drops by
                // 21 and done rises by 1, leaving only the one unit already counted.
                doneLookupCount++;
                totalLookupCount -= _albumTrackCount[task.albumID] * 2;
                totalLookupCount--;
                _failAlbums.Add(task.albumID);
            }
        }
        // アーティスト情報処理応答
        private void taskManArtist_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            // Stores the response under sub ID 2 only when its performer ID matches the request,
            // but counts one unit on every Complete or Failed event, closing the unit left open
            // when the artist was queued.
            ArtistLookupTask task = (ArtistLookupTask)args.UserParams;
            XmlDocument document;
            if (args.TaskState == TaskState.Complete)
            {
                document = task.GetResult();

            }
            else if (args.TaskState == TaskState.Failed)
            {
                document = createNotFoundResultXml();
            }
            else
            {
                return;
            }
            string artistID = XMLUtil.GetNodeValueIndirect(document, "/dmrResponse/performer/performerID/text()");
            string artistName = XMLUtil.GetNodeValueIndirect(document, "/dmrResponse/performer/performerName/text()");

            if (task.artistID == artistID)
            {
                int[] intValues;
                string[] strValues;
                GetInfoTableValue(2, task.artistID, out intValues, out strValues);
                intValues[0] = 2; // status
                strValues[0] = document.DocumentElement.OuterXml; // result
                strValues[1] = artistName; //ArtistName
                SetInfoTableValue(2, task.artistID, intValues, strValues);
            }
            doneLookupCount++;
        }
        // アルバム情報取得のスレッドタスクからのイベント通知メソッド
        private void taskManAny_PumpMessage(ITaskStateChangeArgs args)
        {   // AMGライブラリから通知された例外情報に基づいて、スレッドタスク処理を停止し通知イベントメソッドを呼出し
            // A network failure, or a server, timeout or unexpected error, ends the whole run
            // through NotifyCompletedEventMathod, which also cancels the remaining tasks; other
            // failed tasks are treated like completed ones.
            if (args.TaskState == TaskState.Failed)
            {
                if (args.OccuredException is CommunicationException)
                {
                    NotifyCompletedEventMathod(AnalysisResut.UnavailableNetwork);
                    return;
                }
                else if ((args.OccuredException is LassoServerException) ||
                          (args.OccuredException is TimeoutException) ||
                          (args.OccuredException is UnexpectedErrorException))
                {
                    NotifyCompletedEventMathod(AnalysisResut.UnavailableAmgServer);
                    return;
                }
            }
            else if (args.TaskState != TaskState.Complete)
            {
                return;
            }

            // 全部のタスクが終了したら
            if (isRequestCompleted())
            {
                // Completion is decided by both managers being idle, not by the counters, so the
                // last event reports 100 even when estimates were off.
                NotifyProgressEvent(100);
                NotifyCompletedEventMathod(AnalysisResut.OK);
            }
            else if (totalLookupCount != 0)
            {
                // Integer percentage clamped to 0..100: 11 done of 22 gives 50; the zero check
                // above avoids dividing by zero.
                NotifyProgressEvent(Math.Max(0, Math.Min((doneLookupCount * 100) / totalLookupCount, 100)));
            }
        }

        /// <summary>
        /// Find takes values in the view's sort order, ATT_SUB_ID then KEY; a negative index means
        /// no row.
        /// </summary>
        private bool findArtist(string artistID)
        {
            int index = viewLassoInfo.Find(new object[] { 2, artistID });
            if (index < 0) return false;
            return true;
        }

        private bool findTrack(string trackID)
        {
            int index = viewLassoInfo.Find(new object[] { 3, trackID });
            if (index < 0) return false;
            return true;
        }

        private bool findAlbum(string albumID)
        {
            int index = viewLassoInfo.Find(new object[] { 1, albumID });
            if (index < 0) return false;
            return true;
        }

        /// <summary>
        /// Both managers must report zero for AvailableThreadCount and PendingRequestCount.
        /// </summary>
        private bool isRequestCompleted()
        {
            foreach (IBackgroundTaskManager man in new IBackgroundTaskManager[] { taskManAlbum, taskManArtist})
            {
                if (man.AvailableThreadCount != 0 || man.PendingRequestCount != 0) return false;
            }
            return true;
        }
        /// <summary>
        /// Calls Stop before raising the event, so the event fires at most once per run until
        /// StartAlbumsLookup clears _stopped again.
        /// </summary>
        private void NotifyCompletedEventMathod(AnalysisResut result)
        {
            if (NotifyCompletedEvent != null && !_stopped)
            {
                Stop();
                NotifyCompletedEvent(result);
            }
        }
        #endregion
    }
}
