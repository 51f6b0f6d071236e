/*
 * Runs a background pipeline over songs whose three lookup status columns are all zero. It takes
 * one import-folder and album group at a time, fingerprints each eligible file, looks up the
 * track, its performers and the candidate albums on a remote server, matches the group to the
 * best-scoring albums, and hands the resulting row updates to the caller's update delegate. Four
 * task managers carry the stages: a fingerprint result queues a track lookup, a track result may
 * queue artist lookups, and album lookups start once the fingerprint and track managers are both
 * idle. Every task-state change also reaches taskManAny_EventManage. When all four managers are
 * idle, it runs matchingAndStore and then starts the next group, or reports completion.
 * SetupForFingerPrint must run before Start, and Stop and Suspend replace requestControlObject so
 * that late results from older tasks are ignored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using AMG.Lasso;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Http;
using Zalnodor.Music.File.QTML;
using System.Text.RegularExpressions;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// Owns the per-group working state (dsAlbumTrack, dictLookupArtist, listTableUpdateData) and
    /// the generation token. These are shared by the public control methods and by the task-state
    /// handlers that the managers raise.
    /// </summary>
    public class BackgroundFingerPrintAnalyzer
    {
        /// <summary>
        /// Static and shared by every instance. It is created signaled with manual reset, and in
        /// this class it is only handed to the constructors of the fingerprint, track, artist and
        /// album tasks.
        /// </summary>
        private static readonly EventWaitHandle evRunning = new EventWaitHandle(true, EventResetMode.ManualReset);

        #region EventHandler
        private NotifyCompletedDelegate notifyCompleted;
        /// <summary>
        /// The add and remove accessors use a compare-and-swap loop. Combine or Remove builds a new
        /// delegate from the value just read, and the exchange only succeeds if no other thread
        /// replaced the field in between; otherwise it retries. Concurrent subscribe and
        /// unsubscribe calls therefore do not drop each other's handlers.
        /// </summary>
        public event NotifyCompletedDelegate NotifyCompletedEvent
        {
            add
            {
                NotifyCompletedDelegate original, result;
                do
                {
                    original = this.notifyCompleted;
                    result = (NotifyCompletedDelegate)Delegate.Combine(original, value);
                }
                while (original != System.Threading.Interlocked.CompareExchange(ref this.notifyCompleted, result, original));
            }
            remove
            {
                NotifyCompletedDelegate original, result;
                do
                {
                    original = this.notifyCompleted;
                    result = (NotifyCompletedDelegate)Delegate.Remove(original, value);
                }
                while (original != System.Threading.Interlocked.CompareExchange(ref this.notifyCompleted, result, original));
            }
        }

        private NotifyLookupedDelegate notifyLookuped;
        /// <summary>
        /// Uses the same retrying compare-and-swap pattern as NotifyCompletedEvent.
        /// matchingAndStore invokes this field directly, relying on the no-op handler added in the
        /// constructor.
        /// </summary>
        public event NotifyLookupedDelegate NotifyLookupedEvent
        {
            add
            {
                NotifyLookupedDelegate original, result;
                do
                {
                    original = this.notifyLookuped;
                    result = (NotifyLookupedDelegate)Delegate.Combine(original, value);
                }
                while (original != System.Threading.Interlocked.CompareExchange(ref this.notifyLookuped, result, original));
            }
            remove
            {
                NotifyLookupedDelegate original, result;
                do
                {
                    original = this.notifyLookuped;
                    result = (NotifyLookupedDelegate)Delegate.Remove(original, value);
                }
                while (original != System.Threading.Interlocked.CompareExchange(ref this.notifyLookuped, result, original));
            }
        }

        private NotifyLookupSuspendResumedEventDelegate notifySuspendResumed;
        /// <summary>
        /// Uses the same compare-and-swap accessors; raised through
        /// raiseNotifyLookupSuspendedResumedEventMethod, which checks for null first.
        /// </summary>
        public event NotifyLookupSuspendResumedEventDelegate NotifyLookupSuspendedResumedEvent
        {
            add
            {
                NotifyLookupSuspendResumedEventDelegate original, result;
                do
                {
                    original = this.notifySuspendResumed;
                    result = (NotifyLookupSuspendResumedEventDelegate)Delegate.Combine(original, value);
                }
                while (original != System.Threading.Interlocked.CompareExchange(ref this.notifySuspendResumed, result, original));
            }
            remove
            {
                NotifyLookupSuspendResumedEventDelegate original, result;
                do
                {
                    original = this.notifySuspendResumed;
                    result = (NotifyLookupSuspendResumedEventDelegate)Delegate.Remove(original, value);
                }
                while (original != System.Threading.Interlocked.CompareExchange(ref this.notifySuspendResumed, result, original));
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Set true only by Start and false by Stop. IsStopped is its negation, so a fresh instance
        /// reports stopped until Start runs.
        /// </summary>
        private bool _bRunning = false;
        public bool IsStopped
        {
            get
            {
                return !_bRunning;
            }
        }
        /// <summary>
        /// Set by Suspend and cleared by Resume, Stop and Start. analyzeNext and the shared handler
        /// check it before starting new work.
        /// </summary>
        private bool _bSuspend = false;
        public bool IsSuspended
        {
            get
            {
                return _bSuspend;
            }
        }

        /// <summary>
        /// Pending row updates collected by analyzeNext, the stage handlers and matchingAndStore.
        /// They are passed to tableUpdate as one batch and then cleared.
        /// </summary>
        private List<TableUpdateData> listTableUpdateData = new List<TableUpdateData>();
        /// <summary>
        /// Songs not yet analyzed; Start and analyzeNext filter it on the three status columns and
        /// the encoding type.
        /// </summary>
        private DataView viewNoAnalyze = new DataView();
        /// <summary>
        /// Sorted by IMPORT_FOLDER then ALBUM_NAME, so analyzeNext can call FindRows with a
        /// two-element key in that order to get one album group.
        /// </summary>
        private DataView viewSongGroup = new DataView();
        /// <summary>
        /// Info-table rows of EX_INFO_TYPE sorted by ATT_SUB_ID then KEY. Find with {subID, key}
        /// therefore tells whether an album, track or artist entry is already stored; for example,
        /// {2, performerID} looks up an artist.
        /// </summary>
        private DataView viewLassoInfo = new DataView();
        /// <summary>
        /// Working data for the current album group: the songs added by analyzeNext, their track
        /// responses, album responses and matching scores. It is cleared per group and on Stop and
        /// Suspend.
        /// </summary>
        private AlbumTrackMatchingDataSet dsAlbumTrack = new AlbumTrackMatchingDataSet();
        /// <summary>
        /// Artist IDs already handled in the current group, with their lookup status. This keeps
        /// the track handler and matchingAndStore from queuing the same artist twice.
        /// </summary>
        private Dictionary<String, ArtistLookupInfo> dictLookupArtist = new Dictionary<String, ArtistLookupInfo>();
        private FindSongDelegate findSong = null;
        private TableUpdateDelegate tableUpdate = null;

        private string lassoServer = null;
        private string lassoSak = null;
        private CultureInfo lassoCulture = null;
        private DataTable tblSongAtt = null;
        private DataTable tblInfo = null;

        /// <summary>
        /// Generation token. Each queued task receives the current instance, and each handler
        /// compares it by reference with this field. Because Stop and Suspend assign a new object,
        /// results from tasks created before them are discarded.
        /// </summary>
        private object requestControlObject = new object();
        #endregion

        #region Task management
        /// <summary>
        /// One manager per stage: fingerprint analysis, track lookup, artist lookup and album
        /// lookup. Each is created in the constructor with the argument 1.
        /// </summary>
        private IBackgroundTaskManager taskManFP;
        private IBackgroundTaskManager taskManTrack;
        private IBackgroundTaskManager taskManArtist;
        private IBackgroundTaskManager taskManAlbum;
        #endregion

        /// <summary>
        /// The fingerprint manager alone gets a thread callback. With bStart true it calls
        /// QTMLWrapper.InitializeThread, and with false it calls TerminateThread, in both cases
        /// only when QTMLWrapper.Initialized is true.
        /// </summary>
        public BackgroundFingerPrintAnalyzer()
        {
            this.taskManFP = new DelegateBackgroundTaskManagerImpl(1);
            this.taskManFP.TaskThreadCallback +=
                delegate(IBackgroundTaskManager sender, bool bStart)
                {
                    if (bStart)
                    {
                        if (QTMLWrapper.Initialized)
                        {
                            QTMLWrapper.InitializeThread();
                        }
                    }
                    else
                    {
                        if (QTMLWrapper.Initialized)
                        {
                            QTMLWrapper.TerminateThread();
                        }
                    }
                };
            this.taskManTrack = new DelegateBackgroundTaskManagerImpl(1);
            this.taskManArtist = new DelegateBackgroundTaskManagerImpl(1);
            this.taskManAlbum = new DelegateBackgroundTaskManagerImpl(1);

            // Ensures notifyLookuped is not null when matchingAndStore's finally block invokes it
            // without a null check.
            this.NotifyLookupedEvent += new NotifyLookupedDelegate(BackgroundFingerPrintAnalyzer_NotifyLookupedEvent_Nop);
        }

        /// <summary>
        /// Empty handler whose only purpose is to keep the lookup event's delegate non-null.
        /// </summary>
        static void BackgroundFingerPrintAnalyzer_NotifyLookupedEvent_Nop(int subId, string songId, string amgId)
        {
        }

        /// <summary>
        /// Each manager gets its stage handler subscribed ahead of taskManAny_EventManage. The
        /// stage result is meant to be recorded before the shared handler looks at idleness and
        /// runs matching. tblSong is not kept itself; it only becomes the table behind the two song
        /// views.
        /// </summary>
        public void SetupForFingerPrint(string lassoServer, string lassoSak, DataTable tblSongAtt, FindSongDelegate findSong, DataTable tblInfo, DataTable tblSong, TableUpdateDelegate tableUpdateMethod)
        {
            this.taskManFP.TaskStateChangeEvent += taskManFP_TaskStateChangeEvent; 
            this.taskManFP.TaskStateChangeEvent += taskManAny_EventManage;
            this.taskManTrack.TaskStateChangeEvent += taskManTrack_TaskStateChangeEvent;
            this.taskManTrack.TaskStateChangeEvent += taskManAny_EventManage;
            this.taskManArtist.TaskStateChangeEvent += taskManArtist_TaskStateChangeEvent;
            this.taskManArtist.TaskStateChangeEvent += taskManAny_EventManage;
            this.taskManAlbum.TaskStateChangeEvent += taskManAlbum_TaskStateChangeEvent;
            this.taskManAlbum.TaskStateChangeEvent += taskManAny_EventManage;

            this.lassoServer = lassoServer;
            this.lassoSak = lassoSak;
            this.tblSongAtt = tblSongAtt;
            this.findSong = findSong;
            this.tblInfo = tblInfo;
            this.tableUpdate = tableUpdateMethod;

            this.viewNoAnalyze = new DataView();
            this.viewNoAnalyze.Table = tblSong;
            this.viewSongGroup = new DataView();
            this.viewSongGroup.Table = tblSong;
            this.viewLassoInfo = new DataView();
            this.viewLassoInfo.Table = tblInfo;
        }

        /// <summary>
        /// Returns true when a first album group has been queued. It returns false after raising
        /// completion with OK when no unanalyzed song exists, or when analyzeNext queues nothing.
        /// Because _bRunning is set first, that completion call passes its running check and
        /// invokes Stop.
        /// </summary>
        public bool Start(CultureInfo lassoCulture)
        {
            this.lassoCulture = lassoCulture;

            this._bRunning = true;
            this._bSuspend = false;

            DataTable tbl = null;

            // Setting Table to null and back rebinds the view to the same table before the new
            // filter and sort are assigned.
            tbl = this.viewNoAnalyze.Table;
            this.viewNoAnalyze.Table = null;
            this.viewNoAnalyze.Table = tbl;
            // The resulting filter reads "_AMG_TRK_STS=0 and _AMG_ART_STS=0 and _AMG_ALB_STS=0 and
            // (ENC_TYPE='mp3' or ... or ENC_TYPE='wav')". It keeps only songs with all three
            // statuses zero and one of the five listed encodings.
            this.viewNoAnalyze.RowFilter = string.Format("{0}={1} and {2}={3} and {4}={5} and {6}", "_AMG_TRK_STS", 0, "_AMG_ART_STS", 0, "_AMG_ALB_STS", 0, "(ENC_TYPE='mp3' or ENC_TYPE='m4a' or ENC_TYPE='wma' or ENC_TYPE='flac' or ENC_TYPE='wav')");
            this.viewNoAnalyze.Sort = string.Empty;

            tbl = this.viewSongGroup.Table;
            this.viewSongGroup.Table = null;
            this.viewSongGroup.Table = tbl;
            this.viewSongGroup.RowFilter = string.Empty;
            // This sort order must match the key order { importFolder, albumName } passed to
            // FindRows in analyzeNext.
            this.viewSongGroup.Sort = string.Format("IMPORT_FOLDER, ALBUM_NAME");

            tbl = this.viewLassoInfo.Table;
            this.viewLassoInfo.Table = null;
            this.viewLassoInfo.Table = tbl;
            // The ATT_SUB_ID, KEY sort is what lets the Find calls elsewhere use {subID, key}
            // keys.
            this.viewLassoInfo.RowFilter = string.Format("{0}={1}", "ATT_ID", (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE);
            this.viewLassoInfo.Sort = string.Format("{0}, {1}", "ATT_SUB_ID", "KEY");

            if (this.viewNoAnalyze.Count < 1)
            {
                this.NotifyCompletedEventMathod(AnalysisResut.OK);
                return false;
            }
            if (!this.analyzeNext())
            {
                this.NotifyCompletedEventMathod(AnalysisResut.OK);
                return false;;
            }
            return true;
        }

        /// <summary>
        /// The token is replaced before the cancellations, so any handler still firing for an older
        /// task sees a mismatch and returns. Per-group data is cleared, but listTableUpdateData is
        /// left as is.
        /// </summary>
        public void Stop()
        {
            requestControlObject = new object();
            this._bRunning = false;
            this._bSuspend = false;
            this.taskManAlbum.CalcelAll();
            this.taskManArtist.CalcelAll();
            this.taskManFP.CalcelAll();
            this.taskManTrack.CalcelAll();
            this.dsAlbumTrack.Clear();
            this.dictLookupArtist.Clear();
        }

        /// <summary>
        /// The token is always replaced, even when nothing is running. The cancellations and the
        /// clearing of group data happen only when running and not already suspended, and then the
        /// suspended/resumed event is raised with true.
        /// </summary>
        public void Suspend()
        {
            requestControlObject = new object();
            if (!this.IsStopped && !this.IsSuspended)
            {
                this._bSuspend = true;
                this.taskManAlbum.CalcelAll();
                this.taskManArtist.CalcelAll();
                this.taskManFP.CalcelAll();
                this.taskManTrack.CalcelAll();
                this.dsAlbumTrack.Clear();
                this.dictLookupArtist.Clear();
                this.raiseNotifyLookupSuspendedResumedEventMethod(true);
            }
        }

        /// <summary>
        /// Only acts when running and suspended. analyzeNext restarts from the first unanalyzed
        /// song, since the group state was cleared on suspend. A true result raises the event with
        /// false, and a false result reports completion with OK.
        /// </summary>
        public void Resume()
        {
            if (!this.IsStopped && this.IsSuspended)
            {
                this._bSuspend = false;
                if (this.analyzeNext())
                {
                    this.raiseNotifyLookupSuspendedResumedEventMethod(false);
                }
                else
                {
                    NotifyCompletedEventMathod(AnalysisResut.OK); 
                }
            }
        }

        /// <summary>
        /// Returns true only when each of the four managers reports zero for both
        /// AvailableThreadCount and PendingRequestCount. A single nonzero count in any manager
        /// makes it false.
        /// </summary>
        private bool isRequestCompleted()
        {
            IBackgroundTaskManager[] taskMans = new IBackgroundTaskManager[] 
            { 
                this.taskManFP,
                this.taskManTrack,
                this.taskManAlbum,
                this.taskManArtist
            };
            foreach (IBackgroundTaskManager man in taskMans)
            {
                if (man.AvailableThreadCount != 0 || man.PendingRequestCount != 0)
                {
                    return false;
                }
            }
            return true;
        }

        #region Access Lasso Info Data Tables
        /// <summary>
        /// Resolves a song ID to its info and file; a false result marks the song as not
        /// processable.
        /// </summary>
        public delegate bool FindSongDelegate(string songID, out ISongInfo info, out ISongFile file);

        /// <summary>
        /// One queued row update. Key holds the song ID for SongAttTable entries and the album,
        /// track or artist ID for InfoTable entries. The constructor copies the first five elements
        /// of each array, so both arrays need at least five elements, or an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        public class TableUpdateData
        {
            public enum TableTypeEnum { SongAttTable = 1, InfoTable }
            public readonly TableTypeEnum TableType;
            public readonly int AttID;
            public readonly int SubID;
            public readonly string Key;
            public readonly int[] IntValues = new int[5];
            public readonly string[] StrValues = new string[] { "", "", "", "", "" };
            public TableUpdateData(TableTypeEnum type, int attID, int subID, string key, int[] intValues, string[] strValues)
            {
                this.TableType = type;
                this.AttID = attID;
                this.SubID = subID;
                this.Key = key;
                for (int i = 0; i < 5; ++i)
                {
                    this.IntValues[i] = intValues[i];
                    this.StrValues[i] = strValues[i];
                }
            }
        };
        /// <summary>
        /// Supplied by the caller; receives each batch of updates collected here.
        /// </summary>
        public delegate void TableUpdateDelegate(IList<TableUpdateData> updateList);
        public delegate void SetSongAttDelegate(string songID, int attID, int subID, IList<int> intValues, IList<string> strValues);
        public delegate void SetInfoTableDelegate(int attID, int subID, string key, IList<int> intValues, IList<string> strValues);

        /// <summary>
        /// Reads the song's row with ATT_ID 1004 and ATT_SUB_ID 1. For example, song "S1" gives the
        /// filter "SONG_ID='S1' and ATT_ID=1004 and ATT_SUB_ID=1". Only INT_VALUE1-2 and all five
        /// strings are copied, so int slots 2-4 stay 0. With no match it returns false, leaving
        /// zeros and empty strings.
        /// </summary>
        private bool GetAtt(string songID, out int[] intValues, out string[] strValues)
        {
            intValues = new int[5];
            strValues = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            string filter = string.Format("{0}='{1}' and {2}={3} and {4}={5}", "SONG_ID", songID, "ATT_ID", 1004, "ATT_SUB_ID", 1);
            DataRow[] arrRows = tblSongAtt.Select(filter);
            if (0 < arrRows.Length)
            {
                DataRow row = arrRows[0];
                intValues[0] = (int)row["INT_VALUE1"];
                intValues[1] = (int)row["INT_VALUE2"];
                strValues[0] = (string)row["STR_VALUE1"];
                strValues[1] = (string)row["STR_VALUE2"];
                strValues[2] = (string)row["STR_VALUE3"];
                strValues[3] = (string)row["STR_VALUE4"];
                strValues[4] = (string)row["STR_VALUE5"];
                return true;
            }
            return false;
        }
        /// <summary>
        /// Like GetAtt but for the info table: it copies all five ints and strings of the first row
        /// matching the sub ID and key. With no match, the outputs stay at zeros and empty strings.
        /// </summary>
        private void GetInfoTableValue(int subID, string key, out int[] intValues, out string[] strValues)
        {
            intValues = new int[5];
            strValues = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            string filter = string.Format("{0}={1} and {2}={3} and {4}='{5}'", "ATT_ID", (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE, "ATT_SUB_ID", subID, "KEY", key);
            DataRow[] arrRows = tblInfo.Select(filter);
            if (0 < arrRows.Length)
            {
                DataRow row = arrRows[0];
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
        #endregion

        /// <summary>
        /// Picks the next album group and queues fingerprint tasks for its eligible songs. It
        /// returns false when stopped, when suspended at entry, when no eligible song remains, or
        /// when the group yields no added song. It returns true when tasks were queued, or when a
        /// suspend happened during the first flush.
        /// </summary>
        private bool analyzeNext()
        {
            if (this.IsStopped || this.IsSuspended)
            {
                return false;
            }

            string importFolder = null;
            string albumName = null;

            // Per-group state from the previous group is dropped here; matchingAndStore has
            // already flushed its updates by the time this runs from the shared handler.
            this.dsAlbumTrack.Clear();
            this.dictLookupArtist.Clear();
            this.listTableUpdateData.Clear();

            List<TableUpdateData> listTableUpdateData = this.listTableUpdateData;
            DataTable tbl = this.viewNoAnalyze.Table;
            this.viewNoAnalyze.Table = null;
            this.viewNoAnalyze.Table = tbl;
            this.viewNoAnalyze.RowFilter = string.Format("{0}={1} and {2}={3} and {4}={5} and {6}", "_AMG_TRK_STS", 0, "_AMG_ART_STS", 0, "_AMG_ALB_STS", 0, "(ENC_TYPE='mp3' or ENC_TYPE='m4a' or ENC_TYPE='wma' or ENC_TYPE='flac' or ENC_TYPE='wav')");
            this.viewNoAnalyze.Sort = string.Empty;

            // Scans unanalyzed songs until the first one that can be fingerprinted, which fixes
            // the group's folder and album. A song qualifies if it is found, has the extension m4a
            // or 16-bit samples, and is not protected. For example, an unprotected 24-bit flac
            // fails and gets -1 in its first int value, while an unprotected 24-bit m4a passes.
            // The short-circuit || keeps info from being read when findSong fails.
            for (int i = 0; (i < this.viewNoAnalyze.Count) && (importFolder == null && albumName == null); ++i)
            {
                DataRow row = this.viewNoAnalyze[i].Row;
                string songID = (string)row["SONG_ID"];
                ISongInfo info;
                ISongFile file;
                if (!findSong(songID, out info, out file) || !((info.FILE_EXT == "m4a" || info.SAMPLE_BIT == 16) && !info.IS_PROTECTED))
                {
                    int[] tmpIntValues;
                    string[] tmpStrValues;
                    this.GetAtt(songID, out tmpIntValues, out tmpStrValues);
                    tmpIntValues[0] = -1;
                    listTableUpdateData.Add(new TableUpdateData(TableUpdateData.TableTypeEnum.SongAttTable, 1004, 1, songID, tmpIntValues, tmpStrValues));
                    continue;
                }
                importFolder = (string)row["IMPORT_FOLDER"];
                albumName = (string)row["ALBUM_NAME"];
            }
            // Rejected songs are written before the group starts. tableUpdate runs caller code, so
            // the running and suspended state is checked again afterwards.
            if (0 < listTableUpdateData.Count)
            {
                this.tableUpdate(listTableUpdateData);
                listTableUpdateData.Clear();
                if (this.IsStopped)
                {
                    return false;
                }
                if (this.IsSuspended)
                {
                    return true;
                }
            }

            // Reached when every scanned song was rejected; the caller then treats the analysis as
            // finished.
            if (importFolder == null || albumName == null)
            {
                return false;
            }

            // A scratch table holding each group song's track status, track number and source row,
            // so the group can be ordered by those two values.
            InstantDataTable tblWork = new InstantDataTable("Tmp", new DataColumn[] {
                new IntColumn("_AMG_TRK_STS"), new IntColumn("ALBUM_TRACK"), new DataColumn("Row", typeof(DataRow)) });
            DataView viewSong = this.viewSongGroup;
            foreach (DataRowView rowView in viewSong.FindRows(new object[] { importFolder, albumName }))
            {
                tblWork.Rows.Add((int)rowView["_AMG_TRK_STS"], (int)rowView["ALBUM_TRACK"], rowView.Row);
            }
            // Status 0 comes before status 4, and within a status higher track numbers come first.
            // For example, tracks 1, 2 and 3 all at status 0 are visited as 3, 2, 1.
            tblWork.DefaultView.Sort = string.Format("{0} asc, {1} desc", "_AMG_TRK_STS", "ALBUM_TRACK");
            foreach (DataRowView rowView in tblWork.DefaultView)
            {
                DataRow row = (DataRow)rowView["Row"];

                string songID = (string)row["SONG_ID"];
                int trkSts = (int)row["_AMG_TRK_STS"];
                int artSts = (int)row["_AMG_ART_STS"];
                int albSts = (int)row["_AMG_ALB_STS"];
                // Only track status 0 or 4 with artist and album status 0 is processed; other
                // group members are skipped without an update.
                if (trkSts != 0 && trkSts != 4)
                {
                    continue;
                }
                if (artSts != 0 || albSts != 0)
                {
                    continue;
                }
                ISongInfo info;
                ISongFile file;
                if (!findSong(songID, out info, out file) || !((info.FILE_EXT == "m4a" || info.SAMPLE_BIT == 16) && !info.IS_PROTECTED))
                {
                    int[] tmpIntValues;
                    string[] tmpStrValues;
                    this.GetAtt(songID, out tmpIntValues, out tmpStrValues);
                    tmpIntValues[0] = -1;
                    listTableUpdateData.Add(new TableUpdateData(TableUpdateData.TableTypeEnum.SongAttTable, 1004, 1, songID, tmpIntValues, tmpStrValues));
                    continue;
                }
                // A fingerprint task is queued only when AddSong accepts the row. Each task
                // carries the current token so its result can be discarded after a Stop or
                // Suspend.
                if (dsAlbumTrack.AddSong(row))
                {
                    FPAnalyzeTask task = new FPAnalyzeTask(evRunning, info, file);
                    task.requestControlObject = requestControlObject;
                    taskManFP.AddRequest(task.Exec, task);
                }
            }

            // When no song was added, nothing was queued for this group. Pending rejections are
            // flushed and false is returned, so the caller does not wait for tasks.
            if (dsAlbumTrack.TblSongTrack.Rows.Count < 1)
            {
                if (0 < listTableUpdateData.Count)
                {
                    this.tableUpdate(listTableUpdateData);
                    listTableUpdateData.Clear();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles fingerprint results that are not cancelled and belong to the current token. A
        /// failure writes -2 to the first int value and clears the fifth string, if the song has an
        /// attribute row, and removes the song from the group so matching ignores it. Success
        /// queues a track lookup.
        /// </summary>
        private void taskManFP_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            if (args.TaskCanceled)
            {
                return;
            }
            FPAnalyzeTask task = (FPAnalyzeTask)args.UserParams;
            if (task.requestControlObject != this.requestControlObject)
            {
                return;
            }
            switch (args.TaskState)
            {
                case TaskState.Failed:
                    int[] tmpIntValues;
                    string[] tmpStrValues;
                    if (GetAtt(task.songID, out tmpIntValues, out tmpStrValues))
                    {
                        tmpIntValues[0] = -2;
                        tmpStrValues[4] = string.Empty;
                        this.listTableUpdateData.Add(new TableUpdateData(TableUpdateData.TableTypeEnum.SongAttTable, 1004, 1, task.songID, tmpIntValues, tmpStrValues));
                    }
                    this.dsAlbumTrack.RemoveSong(task.songID);
                    break;
                case TaskState.Complete:
                    Fingerprint fp = task.GetResult();
                    // The fingerprint's fields are overwritten only by non-empty or positive song
                    // metadata, so values produced by the analysis survive when the tags are
                    // blank.
                    Regex reg = new Regex(@"\d{4}");
                
                    if (!string.IsNullOrEmpty(task.info.ALBUM_NAME))
                        fp.Album = task.info.ALBUM_NAME;
                    if (!string.IsNullOrEmpty(task.info.ARTIST_NAME))
                        fp.Artist = task.info.ARTIST_NAME;
                    if (!string.IsNullOrEmpty(task.info.SONG_NAME))
                        fp.Song = task.info.SONG_NAME;
                    // Takes the first run of four digits in YEAR. For example, "Released 1998-05"
                    // gives the ReleaseDate "1998 XX XX"; without a four-digit run, the date is
                    // left as it was.
                    Match match = reg.Match(task.info.YEAR);
                    if (match.Success)
                        fp.ReleaseDate = String.Format("{0} XX XX", match.Value);
                    if (0 < task.info.ALBUM_TRACK)
                        fp.TrackNumber = task.info.ALBUM_TRACK;
                    if (!string.IsNullOrEmpty(task.info.FILE_NAME))
                        fp.FileName = task.info.FILE_NAME;
                    if(task.info.BIT_RATE > 0)
		                fp.Bitrate = task.info.BIT_RATE;
                    // The song info travels as Tag, and the task carries the current token for the
                    // stale-result check in the track handler.
                    TrackLookupTask trackTask = new TrackLookupTask(evRunning, this.lassoServer, this.lassoSak, this.lassoCulture, task.songID, fp);
                    trackTask.Tag = task.info;
                    trackTask.requestControlObject = this.requestControlObject; 
                    taskManTrack.AddRequest(trackTask.Exec, trackTask);
                    break;
            }
        }

        /// <summary>
        /// Writes 3 to the first int value of the song's attribute row. Nothing is queued when the
        /// song has no such row.
        /// </summary>
        private void setNotFound(string songID)
        {
            int[] tmpIntValues;
            string[] tmpStrValues;
            if (GetAtt(songID, out tmpIntValues, out tmpStrValues))
            {
                tmpIntValues[0] = 3;
                this.listTableUpdateData.Add(new TableUpdateData(TableUpdateData.TableTypeEnum.SongAttTable, 1004, 1, songID, tmpIntValues, tmpStrValues));
            }
        }

        /// <summary>
        /// A failed lookup, a missing track ID or an unaccepted language marks the song as not
        /// found. A language is accepted if it equals the lookup culture's two-letter code, the UI
        /// culture of the thread raising the event, or "en". On success, the response is stored in
        /// the group and each valid performer or composer ID is registered once per group.
        /// </summary>
        private void taskManTrack_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            TrackLookupTask task = (TrackLookupTask)args.UserParams;
            if (args.TaskCanceled || task.requestControlObject != this.requestControlObject)
            {
                return;
            }
            switch (args.TaskState)
            {
                case TaskState.Failed:
                    this.setNotFound(task.songID);
                    return;
                case TaskState.Complete:
                    XmlDocument xmlTrack = task.GetResult();
                    string trackID = GetNodeValue(xmlTrack.SelectSingleNode("/dmrResponse/track/trackID/text()"));
                    if (string.IsNullOrEmpty(trackID))
                    {
                        this.setNotFound(task.songID);
                        return;
                    }
                    string genreCode = XMLUtil.GetNodeValueIndirect(xmlTrack, "/dmrResponse/track/genreCode/text()");
                    string title = XMLUtil.GetNodeValueIndirect(xmlTrack, "/dmrResponse/track/title/text()");
                    int time = XMLUtil.GetNodeValueIndirect(xmlTrack, "/dmrResponse/track/time/text()", 0);
                    string language = XMLUtil.GetNodeValueIndirect(xmlTrack, "/dmrResponse/track/language/text()");
                    if (language != this.lassoCulture.TwoLetterISOLanguageName && language != Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName && language != "en")
                    {
                        this.setNotFound(task.songID);
                        return;
                    }
                    this.dsAlbumTrack.SetTrack(task.songID, xmlTrack);
                    string[] performerIDs = new string[]{
                        XMLUtil.GetNodeValueIndirect(xmlTrack, "/dmrResponse/track/performers/shortPerformer/ID/text()"),
                        XMLUtil.GetNodeValueIndirect(xmlTrack, "/dmrResponse/track/composers/shortComposer/ID/text()"),
                    };
                    foreach (string performerID in performerIDs)
                    {
                        if (!string.IsNullOrEmpty(performerID) && ArtistLookupUtility.IsAvailableArtistID(performerID))
                        {
                            if (!this.dictLookupArtist.ContainsKey(performerID))
                            {
                                ArtistLookupInfo lookupInfo = null;
                                // An artist already stored in the info table (sub ID 2) is marked
                                // Exists without a network request. Otherwise an artist lookup is
                                // queued and the entry starts as Processing.
                                if (0 <= this.viewLassoInfo.Find(new object[] { 2, performerID }))
                                {
                                    lookupInfo = new ArtistLookupInfo(performerID, LookupStat.Exists);
                                }
                                else
                                {
                                    ArtistLookupTask lookupTask = new ArtistLookupTask(evRunning, lassoServer, lassoSak, lassoCulture, performerID);
                                    lookupTask.requestControlObject = requestControlObject;
                                    taskManArtist.AddRequest(lookupTask.Exec, lookupTask);
                                    lookupInfo = new ArtistLookupInfo(performerID, LookupStat.Processing);
                                }
                                dictLookupArtist.Add(performerID, lookupInfo);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Starts album lookups only when the fingerprint and track managers report zero pending
        /// and zero available counts, so every track ID of the group is known. One task is queued
        /// per distinct track ID, using the song of its first row; for example, rows (A,t1),
        /// (B,t1), (C,t2) queue (A,t1) and (C,t2). It returns true whenever that idle condition
        /// holds, even if no task was queued.
        /// </summary>
        private bool startAlbumTrackRequestIfNeeded()
        {
            if (taskManFP.PendingRequestCount == 0 && taskManTrack.PendingRequestCount == 0 && 
            taskManFP.AvailableThreadCount == 0 && taskManTrack.AvailableThreadCount == 0) 
            {
                IList<DataRow> rows = dsAlbumTrack.TblSongTrack.Select(
                    string.Format("{0}<>''", dsAlbumTrack.ColName.TrackID));
                if (0 < rows.Count)
                {
                    List<string> idList = new List<string>();

                    foreach (DataRow row in rows)
                    {
                        string trackID = (string)row[dsAlbumTrack.ColName.TrackID];
                        if (!idList.Contains(trackID))
                        {
                            idList.Add(trackID);

                            string songID = (string)row[dsAlbumTrack.ColName.SONG_ID];
                            AlbumLookupTask task = new AlbumLookupTask(evRunning, this.lassoServer, this.lassoSak, this.lassoCulture, songID, trackID);
                            task.maxResponses = 30;
                            task.requestControlObject = requestControlObject;
                            taskManAlbum.AddRequest(task.Exec, task);
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only completed, non-cancelled results with the current token are stored. Failures of
        /// album lookups are logged and classified by taskManAny_EventManage.
        /// </summary>
        private void taskManAlbum_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            if (args.TaskState != TaskState.Complete)
            {
                return;
            }
            if (args.TaskCanceled)
            {
                return;
            }
            AlbumLookupTask task = (AlbumLookupTask)args.UserParams;
            if (task.requestControlObject != this.requestControlObject)
            {
                return;
            }
            this.dsAlbumTrack.SetAlbumTrackResponse(task.GetResult());
        }

        /// <summary>
        /// Updates the entry created when the lookup was queued. A failure sets NotFound. A
        /// completed response sets Found with the performer name only if it contains a performerID
        /// node; otherwise it sets NotFound.
        /// </summary>
        private void taskManArtist_TaskStateChangeEvent(ITaskStateChangeArgs args)
        {
            if (args.TaskCanceled)
            {
                return;
            }
            ArtistLookupTask task = (ArtistLookupTask)args.UserParams;
            if (task.requestControlObject != this.requestControlObject)
            {
                return;
            }
            ArtistLookupInfo lookupInfo = dictLookupArtist[task.artistID];
            if (args.TaskState == TaskState.Failed)
            {
                lookupInfo.Status = LookupStat.NotFound;
                return;
            }
            if (args.TaskState != TaskState.Complete)
            {
                return;
            }
            if (!dictLookupArtist.ContainsKey(task.artistID))
            {
                return;
            }
            lookupInfo.Xml = task.GetResult();
            //check is such performerID available?
            XmlNode tmpNode = lookupInfo.Xml.SelectSingleNode("/dmrResponse/performer/performerID/text()");
            if (tmpNode == null)
            {
                lookupInfo.Status = LookupStat.NotFound;
                return;
            }
            lookupInfo.Status = LookupStat.Found;
            lookupInfo.ArtistName = GetNodeValue(lookupInfo.Xml.SelectSingleNode("/dmrResponse/performer/performerName/text()"));
        }

        /// <summary>
        /// Runs after each stage handler. For a failure outside fingerprinting, a
        /// CommunicationException ends the run as UnavailableNetwork. LassoServerException,
        /// TimeoutException and UnexpectedErrorException end it as UnavailableAmgServer. Other
        /// exceptions fall through, as does everything when no completion handler is subscribed,
        /// because NotifyCompletedEventMathod then does nothing.
        /// </summary>
        private void taskManAny_EventManage(ITaskStateChangeArgs args)
        {
            if (args.TaskState == TaskState.Failed && !(args.UserParams is FPAnalyzeTask))
            {
                ExceptionLog.Write(args.OccuredException, "BackgroundLookupError({0})", args.UserParams.GetType().Name);

                if (args.OccuredException is CommunicationException)
                {
                    this.NotifyCompletedEventMathod(AnalysisResut.UnavailableNetwork);
                    return;
                }
                else if (args.OccuredException is LassoServerException || args.OccuredException is System.TimeoutException || args.OccuredException is UnexpectedErrorException)
                {
                    this.NotifyCompletedEventMathod(AnalysisResut.UnavailableAmgServer);
                    return;
                }
            }
            // A finished fingerprint or track task may be the last one, so this checks whether
            // album lookups can begin.
            if (args.UserParams is FPAnalyzeTask || args.UserParams is TrackLookupTask)
            {
                switch (args.TaskState)
                {
                    case TaskState.Complete:
                    case TaskState.Failed:
                        this.startAlbumTrackRequestIfNeeded();
                        break;
                }
            }

            // Matching runs only when all four managers are idle and the run is neither stopped
            // nor suspended.
            if (!this.isRequestCompleted() || this.IsStopped || this.IsSuspended)
            {
                return;
            }

            this.matchingAndStore();

            // Checked again because matchingAndStore may queue artist lookups, or end the run
            // through the error path, which calls Stop.
            if (!this.isRequestCompleted() || this.IsStopped || this.IsSuspended)
            {
                return;
            }

            if (!analyzeNext())
            {
                NotifyCompletedEventMathod(AnalysisResut.OK);
            }
        }

        /// <summary>
        /// Assigns each group song to the best-scoring album that contains a match for it, then
        /// writes the track, album and artist info rows and the song attribute rows. If new artist
        /// lookups are needed, it returns early without flushing. The shared handler calls it again
        /// when those lookups finish, and it rebuilds everything from dsAlbumTrack.
        /// </summary>
        private void matchingAndStore()
        {
            bool bComplete = true;

            try
            {
                bool lookupedArtistExist = false;
                InstantDataTable tblResult = null;

                Dictionary<string, object> dictLookupedArtistID = new Dictionary<string, object>();
                Dictionary<string, object[]> dictAlbumInfo = new Dictionary<string, object[]>();
                Dictionary<string, object[]> dictTrackInfo = new Dictionary<string, object[]>();
                Dictionary<string, DataRow> dictResponsedSongID = new Dictionary<string, DataRow>();

                tblResult = new InstantDataTable("tblResult", new DataColumn[] {
                new StrColumn("SONG_ID"), new StrColumn("ALBUM_ID"), new StrColumn("ALBUMARTIST_ID"),
                new StrColumn("TRACK_ID"), new StrColumn("PERFORMER_ID"), new StrColumn("COMPOSER_ID"),
                new StrColumn("GENRE_CODE") });
                #region response dictionaries initialize
                // One result row per song, with every ID empty. dictResponsedSongID tracks the
                // songs still unassigned, and a song is removed on its first match, so it keeps
                // the highest-ranked album.
                foreach (DataRow songtrack in dsAlbumTrack.TblSongTrack.Rows)
                {
                    DataRow newRow = tblResult.NewRow();
                    string songID = (string)songtrack[dsAlbumTrack.ColName.SONG_ID];
                    newRow["SONG_ID"] = songID;
                    newRow["ALBUM_ID"] = string.Empty;
                    newRow["ALBUMARTIST_ID"] = string.Empty;
                    newRow["TRACK_ID"] = string.Empty;
                    newRow["PERFORMER_ID"] = string.Empty;
                    newRow["COMPOSER_ID"] = string.Empty;
                    newRow["GENRE_CODE"] = string.Empty;
                    tblResult.Rows.Add(newRow);
                    dictResponsedSongID.Add(songID, newRow);
                }
                tblResult.AcceptChanges();
                #endregion

                this.dsAlbumTrack.ExecMatching();

                string[] sortedAlubmIDs = new string[0];
                #region initialize of sortedAlubmIDs
                using (DataView viewSorted = new DataView())
                {
                    viewSorted.Table = this.dsAlbumTrack.TblAlbumPoint;
                    // Only albums whose average score is at least 331 are candidates, visited in
                    // descending order of total score. The filter string reads "331 <=
                    // <AveragePoint column>".
                    viewSorted.RowFilter = string.Format("{0} <= {1}", 331, dsAlbumTrack.ColName.AveragePoint);
                    viewSorted.Sort = string.Format("{0} desc", dsAlbumTrack.ColName.AlbumPoint);
                    if (0 < viewSorted.Count)
                    {
                        sortedAlubmIDs = new string[viewSorted.Count];
                        for (int i = 0; i < sortedAlubmIDs.Length; ++i)
                        {
                            sortedAlubmIDs[i] = (string)viewSorted[i][this.dsAlbumTrack.ColName.AlbumID];
                        }
                    }
                }
                #endregion

                // The loop stops once every song is assigned or the candidate albums run out;
                // unassigned songs keep empty IDs.
                for(int sortedCount = 0;
                    0 < dictResponsedSongID.Count && sortedCount < sortedAlubmIDs.Length;
                    ++sortedCount)
                {
                    string albumID = sortedAlubmIDs[sortedCount];
                    DataRow[] rows = dsAlbumTrack.TblMatching.Select(string.Format("{0}='{1}'", dsAlbumTrack.ColName.AlbumID, albumID));
                    foreach (DataRow matchRow in rows)
                    {
                        DataRow songRow = matchRow.GetParentRow("R_SONG2MATCH");
                        string songID = (string)songRow[dsAlbumTrack.ColName.SONG_ID];
                        if (!dictResponsedSongID.ContainsKey(songID))
                        {
                            continue;
                        }
                        DataRow responseTrackRow = dictResponsedSongID[songID];
                        dictResponsedSongID.Remove(songID);
                        DataRow resultAlbumRow = matchRow.GetParentRow("R_ALBUM2MATCH");
                        string trackID = (string)resultAlbumRow[dsAlbumTrack.ColName.AlbumTrackID];
                        string trackTitle = (string)resultAlbumRow[dsAlbumTrack.ColName.AlbumTrackTitle];
                        XmlNode trackXmlNode = (XmlNode)resultAlbumRow[dsAlbumTrack.ColName.AlbumTrackXMLNode];
                        string albumName = (string)resultAlbumRow[dsAlbumTrack.ColName.AlbumName];
                        XmlNode albumXmlNode = (XmlNode)resultAlbumRow[dsAlbumTrack.ColName.AlbumXMLNode];
                        string trackGenreCode = (string)resultAlbumRow[dsAlbumTrack.ColName.AlbumTrackGenreCode];
                        responseTrackRow.BeginEdit();
                        responseTrackRow["ALBUM_ID"] = albumID;
                        responseTrackRow["TRACK_ID"] = trackID;
                        responseTrackRow["GENRE_CODE"] = trackGenreCode;
                        responseTrackRow.EndEdit();
                        // Each track and album is recorded once, with info-table sub IDs 3 and 1
                        // respectively, for writing later if not already stored.
                        if (!string.IsNullOrEmpty(trackID) && !dictTrackInfo.ContainsKey(trackID))
                        {
                            dictTrackInfo.Add(trackID, new object[] { 3, trackXmlNode, trackTitle });
                        }
                        if (!string.IsNullOrEmpty(albumID) && !dictAlbumInfo.ContainsKey(albumID))
                        {
                            dictAlbumInfo.Add(albumID, new object[] { 1, albumXmlNode, albumName });
                        }
                        // The album artist, track performer and composer IDs each fill their
                        // column only when non-empty and accepted by IsAvailableArtistID. Accepted
                        // IDs are collected for the artist checks below.
                        string[][] performerIDinfo = new string[][]{
                            new string[] { "ALBUMARTIST_ID", XMLUtil.GetNodeValueIndirect(albumXmlNode, "artistID/text()") },
                            new string[] { "PERFORMER_ID", XMLUtil.GetNodeValueIndirect(trackXmlNode, "performers/shortPerformer/ID/text()") },
                            new string[] { "COMPOSER_ID", XMLUtil.GetNodeValueIndirect(trackXmlNode, "composers/shortComposer/ID/text()") },
                        };
                        foreach (string[] info in performerIDinfo)
                        {
                            string colName = info[0];
                            string perfomerID = info[1];
                            if (!string.IsNullOrEmpty(perfomerID) && ArtistLookupUtility.IsAvailableArtistID(perfomerID))
                            {
                                responseTrackRow.BeginEdit();
                                responseTrackRow[colName] = perfomerID;
                                responseTrackRow.EndEdit();
                                if (!dictLookupedArtistID.ContainsKey(perfomerID))
                                {
                                    dictLookupedArtistID.Add(perfomerID, null);
                                }
                            }
                        }
                        responseTrackRow.AcceptChanges();
                    }
                }

                lookupedArtistExist = false;
                // Queues a lookup for each collected artist that is neither in this group's
                // dictionary nor stored in the info table. If any is queued, bComplete is set
                // false so the finally block writes nothing yet.
                foreach (string perfomerID in dictLookupedArtistID.Keys)
                {
                    if (!this.dictLookupArtist.ContainsKey(perfomerID))
                    {
                        if (0 > this.viewLassoInfo.Find(new object[] { 2, perfomerID }))
                        {
                            ArtistLookupTask task = new ArtistLookupTask(evRunning, this.lassoServer, this.lassoSak, this.lassoCulture, perfomerID);
                            task.requestControlObject = requestControlObject;
                            taskManArtist.AddRequest(task.Exec, task);
                            lookupedArtistExist = true;
                            ArtistLookupInfo lookupInfo = new ArtistLookupInfo(perfomerID, LookupStat.Processing);
                            dictLookupArtist.Add(perfomerID, lookupInfo);
                        }
                    }
                }
                if (lookupedArtistExist)
                {
                    bComplete = false;
                    return;
                }

                // Writes each matched track and album not yet stored. The XML node is wrapped in a
                // new dmrResponse element with count="1", whose outer XML goes to the first
                // string, the name to the second, and 2 to the first int value.
                foreach (Dictionary<string, object[]> dictAttInfo in new Dictionary<string, object[]>[] { dictTrackInfo, dictAlbumInfo })
                {
                    foreach (string key in dictAttInfo.Keys)
                    {
                        object[] objValues = dictAttInfo[key];
                        int subID = (int)objValues[0];
                        XmlNode xmlNode = (XmlNode)objValues[1];
                        string name = (string)objValues[2];
                        if (0 <= viewLassoInfo.Find(new object[] { subID, key }))
                        {
                            continue;
                        }
                        int[] tmpIntValues = new int[5];
                        string[] tmpStrValues = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(@"<dmrResponse count=""1"" xml:space=""preserve"" />");
                        doc.DocumentElement.AppendChild(doc.ImportNode(xmlNode, true));
                        tmpIntValues[0] = 2;
                        tmpStrValues[0] = doc.DocumentElement.OuterXml;
                        tmpStrValues[1] = name;
                        this.listTableUpdateData.Add(new TableUpdateData(TableUpdateData.TableTypeEnum.InfoTable, (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE, subID, key, tmpIntValues, tmpStrValues));
                        continue;
                    }
                }

                // Writes an artist info row only for artists whose lookup ended Found and that are
                // not already stored; Exists, NotFound and Processing entries write nothing.
                foreach (string perfomerID in dictLookupedArtistID.Keys)
                {
                    if (dictLookupArtist.ContainsKey(perfomerID))
                    {
                        if (viewLassoInfo.Find(new object[] { 2, perfomerID }) < 0)
                        {
                            int[] tmpIntValues = new int[5];
                            string[] tmpStrValues = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
                            ArtistLookupInfo lookupInfo = dictLookupArtist[perfomerID];
                            if (lookupInfo.Status == LookupStat.Found)
                            {
                                tmpIntValues[0] = 2;
                                tmpStrValues[0] = lookupInfo.Xml.OuterXml;
                                tmpStrValues[1] = lookupInfo.ArtistName;
                                this.listTableUpdateData.Add(new TableUpdateData(TableUpdateData.TableTypeEnum.InfoTable, (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE, 2, perfomerID, tmpIntValues, tmpStrValues));
                            }
                        }
                    }
                }

                // Songs without an attribute row are skipped. A song with both track and album IDs
                // gets ints [2, 2, 2 or 3] and strings [trackID, performer or empty, genre,
                // albumID, trackID]; the third int is 2 only if the performer is stored or was
                // Found. Unmatched songs get 3 in the first three ints and keep their existing
                // strings.
                foreach (DataRow row in tblResult.Rows)
                {
                    string songID = (string)row["SONG_ID"];
                    string trackID = (string)row["TRACK_ID"];
                    string albumID = (string)row["ALBUM_ID"];
                    string perfomerID = (string)row["PERFORMER_ID"];
                    string genreCode = (string)row["GENRE_CODE"];
                    int[] tmpIntValues;
                    string[] tmpStrValues;
                    if (!GetAtt(songID, out tmpIntValues, out tmpStrValues))
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(trackID) && !string.IsNullOrEmpty(albumID))
                    {
                        tmpIntValues[0] = 2;
                        tmpStrValues[0] = trackID;
                        tmpStrValues[2] = genreCode;
                        tmpIntValues[1] = 2;
                        tmpStrValues[3] = albumID;
                        tmpStrValues[4] = trackID;
                        bool bExists = false;
                        if (!string.IsNullOrEmpty(perfomerID))
                        {
                            if (0 <= viewLassoInfo.Find(new object[] { 2, perfomerID }))
                            {
                                bExists = true;
                            }
                            else if (dictLookupArtist.ContainsKey(perfomerID))
                            {
                                ArtistLookupInfo lookupInfo = dictLookupArtist[perfomerID];
                                if (lookupInfo.Status == LookupStat.Found)
                                {
                                    bExists = true;
                                }
                            }
                        }
                        if (bExists)
                        {
                            tmpIntValues[2] = 2;
                            tmpStrValues[1] = perfomerID;
                        }
                        else
                        {
                            tmpIntValues[2] = 3;
                            tmpStrValues[1] = string.Empty;
                        }

                    }
                    else
                    {
                        tmpIntValues[0] = 3;
                        tmpIntValues[1] = 3;
                        tmpIntValues[2] = 3;
                    }
                    this.listTableUpdateData.Add(new TableUpdateData(TableUpdateData.TableTypeEnum.SongAttTable, 1004, 1, songID, tmpIntValues, tmpStrValues));
                }

            }
            catch (Exception ex)
            {
                // Any exception ends the run with OtherError, and bComplete is set false so
                // nothing is flushed.
                ExceptionLog.Write(ex, "BackgroundLookup.matchingAndStore() Fail");
                bComplete = false;
                this.NotifyCompletedEventMathod(AnalysisResut.OtherError);
            }
            finally
            {
                // The batch also holds entries queued earlier by the stage handlers, such as
                // failed fingerprints and not-found tracks, so those are written here as well. For
                // each song attribute entry, the lookup event fires twice: with 2 and the
                // performer ID, and with 1 and the album ID. An empty string is passed on as null.
                if (bComplete && 0 < this.listTableUpdateData.Count)
                {
                    this.tableUpdate(this.listTableUpdateData);
                    foreach (TableUpdateData data in this.listTableUpdateData)
                    {
                        if (data.TableType == TableUpdateData.TableTypeEnum.SongAttTable)
                        {
                            string songID = data.Key;
                            string performerID = null;
                            string albumID = null;
                            if (data.StrValues[1] != "")
                            {
                                performerID = data.StrValues[1];
                            }
                            if (data.StrValues[3] != "")
                            {
                                albumID = data.StrValues[3];
                            }
                            this.notifyLookuped(2, songID, performerID);
                            this.notifyLookuped(1, songID, albumID);
                        }
                    }
                    this.listTableUpdateData.Clear();
                }
            }

        }
        
        /// <summary>
        /// Returns true only for a non-empty artist ID that is neither stored in the info table nor
        /// already in this group's dictionary.
        /// </summary>
        private bool requireLookupArtist(string artistID)
        {
            if (string.IsNullOrEmpty(artistID))
            {
                return false;
            }
            int index = this.viewLassoInfo.Find(new object[] { 2, artistID });
            if (0 <= index)
            {
                return false;
            }
            if (this.dictLookupArtist.ContainsKey(artistID))
            {
                return false;
            }
            return true;
        }

        public delegate void NotifyCompletedDelegate(AnalysisResut result);
        public delegate void NotifyLookupedDelegate(int subId, string songId, string amgId);
        public delegate void NotifyLookupSuspendResumedEventDelegate(bool suspended);

        private void raiseNotifyLookupSuspendedResumedEventMethod(bool suspended)
        {
            if (this.notifySuspendResumed != null)
            {
                this.notifySuspendResumed(suspended);
            }
        }

        public enum AnalysisResut
        {
            OK,
            FingerprintError,
            UnavailableAmgServer,
            UnavailableNetwork,
            OtherError,
        }

        #region Utility Methods
        /// <summary>
        /// Falls back to strDefault when the node or its Value is null; the single-argument
        /// overload uses an empty string.
        /// </summary>
        private static string GetNodeValue(XmlNode node, string strDefault)
        { 
            return node == null || node.Value == null ? strDefault : node.Value;
        }
        private static string GetNodeValue(XmlNode node)
        { 
            return GetNodeValue(node, string.Empty); 
        }
        /// <summary>
        /// Stop runs before the handlers, so state is cleared and the token replaced first. Once
        /// stopped, further calls do nothing until the next Start, which means completion is raised
        /// at most once per run. Nothing happens when no handler is subscribed.
        /// </summary>
        private void NotifyCompletedEventMathod(AnalysisResut result)
        {
            if (this.notifyCompleted != null && !this.IsStopped)
            {
                this.Stop();
                this.notifyCompleted(result);
            }
        }
        #endregion

        /// <summary>
        /// Exists means already stored in the info table, Processing means a lookup is queued, and
        /// Found or NotFound is the lookup's outcome.
        /// </summary>
        private enum LookupStat
        {
            Exists, Processing, Found, NotFound
        }
        /// <summary>
        /// Mutable per-artist record. The artist handler sets Status, Xml and ArtistName, and
        /// matchingAndStore reads them to decide which rows to write.
        /// </summary>
        private class ArtistLookupInfo
        {
            public LookupStat Status;
            public readonly string ArtistID;
            public XmlDocument Xml;
            public string ArtistName = string.Empty;
            public ArtistLookupInfo(string artistID, LookupStat status)
            {
                this.ArtistID = artistID;
                this.Status = status;
            }
        }
    }

}
