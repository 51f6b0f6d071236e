/*
 * Implements the master database over a single SQLite connection and keeps selected tables cached
 * in memory as shared DataTable instances. Each cached table is read once and then refilled in
 * place after writes. Most public methods take the same monitor, so calls from different threads
 * run one at a time, and Lock lets a caller hold that monitor across several calls. Writes go
 * through exec with positional @p0, @p1 parameters and are followed by reload or refreshSongRows,
 * so the cached tables match the file. Song lists for the UI are copied from the cached song table
 * into new tables and narrowed with DataView row filters built by makeFilter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Threading;
using Zalnodor.Music.Database.DataTables;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// SQLite のマスターDB。曲は T_SONG_MASTER (メモリ上の共有テーブル _T_SONG_MASTER.Table) に、
    /// ターゲットの曲はそのプレイリストの曲として持ちます。
    /// </summary>
    public class MasterDBObject3 : IMasterDatabase2
    {
        /// <summary>
        /// 共有テーブルの入れ物
        /// </summary>
        public class TableHolder
        {
            /// <summary>
            /// The setter is internal, and OpenDatabase replaces the table each time a file is
            /// opened.
            /// </summary>
            public DataTable Table { get; internal set; }
        }

        /// <summary>GetTable で読めるテーブルと、その読み出し元</summary>
        private static readonly Dictionary<string, string> TableSources = new Dictionary<string, string>
        {
            { "T_SONG_MASTER", "V_SONG_MASTER" },
            { "T_PLAYLIST", "V_PLAYLIST" },
            { "T_SONGATT", "T_SONGATT" },
            { "T_INFONATION", "T_INFONATION" },
            { "T_PLAYLISTATT", "T_PLAYLISTATT" },
            { "T_DBATT", "T_DBATT" },
            { "T_PICT", "T_PICT" },
            { "T_WATCHFOLDER", "T_WATCHFOLDER" },
        };

        /// <summary>
        /// Exposes the cached song table through a holder, so code that keeps the holder sees the
        /// new table after a reopen.
        /// </summary>
        public readonly TableHolder _T_SONG_MASTER = new TableHolder();

        /// <summary>
        /// Guards the connection, the transaction field, the table cache and the device dictionary.
        /// Lock and TryLock hand it to callers, and because it is reentrant, methods here can call
        /// each other while holding it.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Cache of loaded tables by name. An entry is added on the first GetTable call and
        /// afterwards only refilled, never replaced, until OpenDatabase clears the cache.
        /// </summary>
        private readonly Dictionary<string, DataTable> _tables = new Dictionary<string, DataTable>();
        private SQLiteConnection _cn;
        /// <summary>
        /// The one outer SQLite transaction, or null; Transaction.end sets it back to null.
        /// </summary>
        private SQLiteTransaction _trans;
        private string _filePath;
        /// <summary>
        /// ReadDevices replaces this dictionary as a whole; AddDevice, UpdateDevice and
        /// DeleteDevice edit it in place alongside the database.
        /// </summary>
        private TargetDictionary _devices;

        //--------------------------------------------------------
        #region Lifecycle / locking

        public void OpenDatabase(string filePath)
        {
            lock (_lockObject)
            {
                // Throws FileNotFound before any field is set, so a missing path leaves _filePath
                // and _cn as they were.
                if (!System.IO.File.Exists(filePath))
                    throw new MusicDatabaseException(filePath, MusicDatabaseException.ErrorType.FileNotFound);
                _filePath = filePath;
                _cn = new SQLiteConnection(string.Format("data source={0}", filePath));
                _cn.Open();
                // Clearing the cache makes GetTable read T_SONG_MASTER from the new file instead
                // of returning the previous file's table; the device list is then read again in
                // the same way.
                _tables.Clear();
                _T_SONG_MASTER.Table = GetTable("T_SONG_MASTER");
                ReadDevices();
            }
        }

        public void CloseDatabase()
        {
            lock (_lockObject)
            {
                // A second call finds _cn null and does nothing. After this, every query throws
                // DBNotOpen from command.
                if (_cn != null)
                {
                    _cn.Dispose();
                    _cn = null;
                }
            }
        }

        /// <summary>
        /// フラッシュアップデートの前に呼ばれます。ライブラリはそのあとも同じ画面が使うので、開いたままにします
        /// (CloseDatabase で閉じると、次に使うときに失敗します)。
        /// </summary>
        public void Close()
        {
        }

        public void Vacuum()
        {
            lock (_lockObject)
            {
                // SQLite rejects VACUUM while a transaction is open, so this fails between
                // BeginTrans and Commit.
                exec("VACUUM");
            }
        }

        /// <summary>
        /// トランザクションを始めます。既に始まっていれば、その中で動く (何もしない) ものを返します。
        /// Commit されずに破棄されるとロールバックし、共有テーブルを読み直します。
        /// </summary>
        public IDbTransaction BeginTrans()
        {
            lock (_lockObject)
            {
                // For a nested call the returned object has no inner transaction, so its Commit,
                // Rollback and Dispose return at once and the outer transaction decides the
                // outcome.
                if (_trans != null)
                    return new Transaction(this, null);
                // Stored so that later nested BeginTrans calls see that a transaction is active.
                _trans = _cn.BeginTransaction();
                return new Transaction(this, _trans);
            }
        }

        /// <summary>
        /// 大量の更新用のトランザクション (BeginTrans と同じ)
        /// </summary>
        public IDbTransaction BeginTrans2()
        {
            return BeginTrans();
        }

        /// <summary>
        /// Blocks until the monitor is free and keeps it held until the returned object is
        /// disposed. That Dispose must run on the same thread, because Monitor.Exit throws
        /// SynchronizationLockException on any other thread.
        /// </summary>
        public IDisposable Lock()
        {
            Monitor.Enter(_lockObject);
            return new InstantDisposer(delegate() { Monitor.Exit(_lockObject); });
        }

        public IDisposable TryLock()
        {
            // Returns null at once, instead of waiting, when another thread holds the monitor.
            if (!Monitor.TryEnter(_lockObject))
                return null;
            return new InstantDisposer(delegate() { Monitor.Exit(_lockObject); });
        }

        /// <summary>
        /// Wraps the SQLite transaction so that ending it also clears _trans, and so that a
        /// rollback refills the caches from the file.
        /// </summary>
        private class Transaction : IDbTransaction
        {
            private readonly MasterDBObject3 _db;
            private SQLiteTransaction _inner;

            public Transaction(MasterDBObject3 db, SQLiteTransaction inner)
            {
                _db = db;
                _inner = inner;
            }

            public IDbConnection Connection { get { return _db._cn; } }
            /// <summary>
            /// Always reports Serializable, without asking the inner transaction.
            /// </summary>
            public IsolationLevel IsolationLevel { get { return IsolationLevel.Serializable; } }

            public void Commit()
            {
                // The transaction has already ended, or this is a nested wrapper with nothing to
                // commit.
                if (_inner == null)
                    return;
                lock (_db._lockObject)
                {
                    _inner.Commit();
                    // Clears _db._trans so that the next BeginTrans starts a real transaction.
                    end();
                }
            }

            public void Rollback()
            {
                if (_inner == null)
                    return;
                lock (_db._lockObject)
                {
                    _inner.Rollback();
                    end();
                    // The cached tables may hold rows written inside the rolled-back transaction,
                    // so every cached table and the device list are read again.
                    _db.reloadAll();
                }
            }

            public void Dispose()
            {
                // A using block therefore rolls back unless Commit ran first; after Commit, _inner
                // is null and this does nothing.
                Rollback();
            }

            private void end()
            {
                _inner.Dispose();
                _inner = null;
                _db._trans = null;
            }
        }

        #endregion

        //--------------------------------------------------------
        #region Tables

        /// <summary>
        /// 共有テーブル。同じ名前には同じインスタンスを返し、DB の更新で読み直します。
        /// </summary>
        public DataTable GetTable(string tableName)
        {
            lock (_lockObject)
            {
                DataTable table;
                if (!_tables.TryGetValue(tableName, out table))
                {
                    string source;
                    // Only names listed in TableSources are accepted; any other name throws
                    // ArgumentException with the name as its message.
                    if (!TableSources.TryGetValue(tableName, out source))
                        throw new ArgumentException(tableName, "tableName");
                    // The song table uses the typed T_SONG_MASTER class, which has a key, so
                    // Rows.Find by SONG_ID works in FindSongByID and refreshSongRows. Other tables
                    // are plain DataTables shaped by the SELECT.
                    table = tableName == "T_SONG_MASTER" ? new T_SONG_MASTER() : new DataTable(tableName);
                    // The song and playlist tables are read from the V_ sources listed in
                    // TableSources; the other tables are read from themselves.
                    fill(table, "SELECT * FROM " + source);
                    _tables.Add(tableName, table);
                }
                return table;
            }
        }

        public DataTable GetSongAttTable()
        {
            return GetTable("T_SONGATT");
        }

        public DataTable GetInfoTable()
        {
            return GetTable("T_INFONATION");
        }

        public DataTable GetPlaylistAttTable()
        {
            return GetTable("T_PLAYLISTATT");
        }

        /// <summary>
        /// 共有テーブルの変更 (追加・変更・削除) を、導出カラムを除いて書き戻します。
        /// </summary>
        internal int UpdateTable(string tableName, DataTable table)
        {
            lock (_lockObject)
            {
                List<string> columns = new List<string>();
                List<string> keys = new List<string>();
                // Asks SQLite for the real columns of the table. Only columns that also exist in
                // the DataTable are written, so any extra DataTable columns are left out of the
                // SQL.
                foreach (DataRow info in query("PRAGMA table_info(" + tableName + ")").Rows)
                {
                    string name = (string)info["name"];
                    if (!table.Columns.Contains(name))
                        continue;
                    columns.Add(name);
                    // table_info reports pk as the column's 1-based position in the primary key,
                    // or 0 for other columns; the key columns build the WHERE clause for updates
                    // and deletes.
                    if (Convert.ToInt32(info["pk"]) > 0)
                        keys.Add(name);
                }

                int count = 0;
                // Unchanged rows are skipped; the loop sees only added rows, modified rows in
                // their current version, and deleted rows.
                foreach (DataRow row in table.Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Deleted))
                {
                    List<object> args = new List<object>();
                    string sql;
                    if (row.RowState == DataRowState.Added)
                    {
                        foreach (string c in columns)
                            args.Add(row[c]);
                        // Example: columns A and B on an added row give INSERT INTO t (A,B) VALUES
                        // (@p0,@p1).
                        sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName,
                            string.Join(",", columns.ToArray()), string.Join(",", paramNames(0, columns.Count)));
                    }
                    else
                    {
                        List<string> sets = new List<string>();
                        // A modified row sets every written column, not only the changed ones.
                        // Parameters are numbered by args.Count, so SET uses @p0..@pN-1 and the
                        // WHERE clause continues from @pN.
                        if (row.RowState == DataRowState.Modified)
                        {
                            foreach (string c in columns)
                            {
                                sets.Add(string.Format("{0}=@p{1}", c, args.Count));
                                args.Add(row[c]);
                            }
                        }
                        List<string> where = new List<string>();
                        foreach (string k in keys)
                        {
                            where.Add(string.Format("{0}=@p{1}", k, args.Count));
                            // Original values are used so that a row whose key changed still finds
                            // its database row, and because a deleted row's current values cannot
                            // be read.
                            args.Add(row[k, DataRowVersion.Original]);
                        }
                        // A deleted row needs only the key parameters, so its sets list stays
                        // empty.
                        sql = row.RowState == DataRowState.Deleted
                            ? string.Format("DELETE FROM {0} WHERE {1}", tableName, string.Join(" AND ", where.ToArray()))
                            : string.Format("UPDATE {0} SET {1} WHERE {2}", tableName, string.Join(",", sets.ToArray()), string.Join(" AND ", where.ToArray()));
                    }
                    // count adds up the rows that SQLite reports as affected.
                    count += exec(sql, args.ToArray());
                }
                // Marks the rows Unchanged so that a second Update writes nothing; if a statement
                // throws, this line is not reached and the rows keep their states.
                table.AcceptChanges();
                return count;
            }
        }

        public void SetSongAtt(string songID, int attID, int subID, IList<int> intValues, IList<string> strValues)
        {
            lock (_lockObject)
            {
                // The keys SONG_ID, ATT_ID and ATT_SUB_ID bind to @p0..@p2, and setAtt deletes the
                // old row before inserting the new one.
                setAtt("T_SONGATT", new string[] { "SONG_ID", "ATT_ID", "ATT_SUB_ID" }, new object[] { songID, attID, subID }, intValues, strValues);
                reload("T_SONGATT");
                // Also reads this song's row in the cached song table again from V_SONG_MASTER.
                refreshSongRows(new string[] { songID });
            }
        }

        public void SetInfoTableValue(int attID, int subID, string key, IList<int> intValues, IList<string> strValues)
        {
            lock (_lockObject)
            {
                setAtt("T_INFONATION", new string[] { "ATT_ID", "ATT_SUB_ID", "KEY" }, new object[] { attID, subID, key }, intValues, strValues);
                // A change to the info table reloads the whole cached song table as well.
                reload("T_INFONATION", "T_SONG_MASTER");
            }
        }

        public IList<string> ReadWatchFolders()
        {
            lock (_lockObject)
            {
                List<string> folders = new List<string>();
                // No ORDER BY is given, so rows come back in SQLite's order.
                foreach (DataRow row in query("SELECT FOLDER_PATH FROM T_WATCHFOLDER").Rows)
                    folders.Add((string)row[0]);
                return folders;
            }
        }

        public void WriteWatchFolders(IList<string> folders)
        {
            lock (_lockObject)
            {
                // Inside an outer transaction this is the no-op wrapper, so the delete and the
                // inserts join the outer transaction and are kept only if it commits.
                using (IDbTransaction transaction = BeginTrans())
                {
                    exec("DELETE FROM T_WATCHFOLDER");
                    foreach (string folder in folders)
                        exec("INSERT INTO T_WATCHFOLDER (FOLDER_PATH) VALUES (@p0)", folder);
                    transaction.Commit();
                }
                // Reached only when no exception was thrown inside the transaction block.
                reload("T_WATCHFOLDER");
            }
        }

        #endregion

        //--------------------------------------------------------
        #region Songs

        public ISongInfo FindSongByID(uint targetID, string songID)
        {
            lock (_lockObject)
            {
                // Looks up the cached song table by SONG_ID, so no query runs apart from the
                // picture lookup.
                DataRow row = _T_SONG_MASTER.Table.Rows.Find(songID);
                if (row == null)
                    return null;
                SongInfo info = new SongInfo();
                info.SONG_ID = (string)row["SONG_ID"];
                info.SONG_NAME = (string)row["SONG_NAME"];
                // These casts need non-null values; a DBNull in any of these columns throws
                // InvalidCastException.
                info.ARTIST_NAME = (string)row["ARTIST_NAME"];
                info.ALBUM_NAME = (string)row["ALBUM_NAME"];
                info.GENRE_NAME = (string)row["GENRE_NAME"];
                info.ALBUM_TRACK = (int)row["ALBUM_TRACK"];
                info.YEAR = (string)row["YEAR"];
                info.PUBLISHER = (string)row["PUBLISHER"];
                info.COMPOSER_NAME = (string)row["COMPOSER_NAME"];
                info.USER_RATING = (int)row["USER_RATING"];
                // The picture's metadata is read now, but its bytes are read from T_PICT only when
                // they are first needed.
                info.PICT_ID = readPicture((string)row["PICT_ID"]);
                info.FILE_DIR = new ManagedFilePath((string)row["IMPORT_FOLDER"]);
                info.FILE_NAME = (string)row["FILE_NAME"];
                info.FILE_EXT = (string)row["FILE_EXT"];
                info.ENC_TYPE = (string)row["ENC_TYPE"];
                info.DURATION = (int)row["DURATION"];
                info.FILE_SIZE = (int)row["FILE_SIZE"];
                info.BIT_RATE = (int)row["BIT_RATE"];
                info.SAMPLE_RATE = (int)row["SAMPLE_RATE"];
                info.SAMPLE_BIT = (int)row["SAMPLE_BIT"];
                info.SAMPLE_CH = (int)row["SAMPLE_CH"];
                return info;
            }
        }

        /// <summary>
        /// 曲を登録し SONG_ID を返します。info.SONG_ID が空なら新しい ID を振ります。
        /// 既にある曲は confirmOverwrite が true を返したときだけ書き換えます。
        /// </summary>
        public string AddSong_NoEvent(uint targetID, ISongInfo info, FunctionDelegate<bool, ISongInfo, ISongInfo> confirmOverwrite)
        {
            lock (_lockObject)
            {
                // A new ID is a GUID in format N: 32 hex digits without dashes.
                string songID = string.IsNullOrEmpty(info.SONG_ID) ? Guid.NewGuid().ToString("N") : info.SONG_ID;
                ISongInfo old = FindSongByID(targetID, songID);
                if (old != null)
                {
                    // On overwrite, the creation date is kept by removing InputDate from the mask.
                    // When overwrite is refused, the existing ID is still returned.
                    if (confirmOverwrite(old, info))
                        updateSongsCore(new string[] { songID }, UpdateSongsMask.ForReCreate & ~UpdateSongsMask.InputDate, info, false);
                    return songID;
                }
                // A bare row with TARGET_ID 0 is inserted first, so the UPDATE in updateSongsCore
                // has a row to change.
                exec("INSERT INTO T_SONG_MASTER (SONG_ID, TARGET_ID) VALUES (@p0, 0)", songID);
                // The full ForReCreate mask, including InputDate, sets CREATED for the new song.
                updateSongsCore(new string[] { songID }, UpdateSongsMask.ForReCreate, info, false);
                return songID;
            }
        }

        public void UpdateSongs(uint targetID, IList<string> songIDs, UpdateSongsMask mask, ISongInfo values)
        {
            // songIDs is copied into an array before the shared update runs.
            updateSongsCore(new List<string>(songIDs).ToArray(), mask, values, true);
        }

        /// <summary>
        /// mask のカラムを values で書き換えます (曲はライブラリ共通なのでターゲットによらない)。
        /// </summary>
        public void updateSongsCore(string[] songIDs, UpdateSongsMask mask, ISongInfo values, bool notify)
        {
            lock (_lockObject)
            {
                List<string> sets = new List<string>();
                List<object> args = new List<object>();
                // Each call adds one SET term whose parameter index is the current argument count,
                // which keeps terms and parameters aligned: the first term is column=@p0, the
                // second @p1, and so on. Null values become empty strings.
                SubDelegate<string, object> set = delegate(string column, object value)
                {
                    sets.Add(string.Format("{0}=@p{1}", column, args.Count));
                    args.Add(value ?? string.Empty);
                };
                if ((mask & UpdateSongsMask.SONG_NAME) != 0) set("SONG_NAME", values.SONG_NAME);
                if ((mask & UpdateSongsMask.ARTIST_NAME) != 0) set("ARTIST_NAME", values.ARTIST_NAME);
                if ((mask & UpdateSongsMask.ALBUM_NAME) != 0) set("ALBUM_NAME", values.ALBUM_NAME);
                if ((mask & UpdateSongsMask.GENRE_NAME) != 0) set("GENRE_NAME", values.GENRE_NAME);
                if ((mask & UpdateSongsMask.ALBUM_TRACK) != 0) set("ALBUM_TRACK", values.ALBUM_TRACK);
                if ((mask & UpdateSongsMask.YEAR) != 0) set("YEAR", values.YEAR);
                if ((mask & UpdateSongsMask.PUBLISHER) != 0) set("PUBLISHER", values.PUBLISHER);
                if ((mask & UpdateSongsMask.COMPOSER_NAME) != 0) set("COMPOSER_NAME", values.COMPOSER_NAME);
                if ((mask & UpdateSongsMask.USER_RATING) != 0) set("USER_RATING", values.USER_RATING);
                // Either picture flag stores values.PICT_ID in T_PICT when needed and writes its
                // ID, or an empty string when there is no picture.
                if ((mask & (UpdateSongsMask.PICT_ID | UpdateSongsMask.PicData)) != 0) set("PICT_ID", storePicture(values.PICT_ID));
                if ((mask & UpdateSongsMask.FileInfo) != 0)
                {
                    set("IMPORT_FOLDER", values.FILE_DIR == null ? null : values.FILE_DIR.ToString());
                    set("FILE_NAME", values.FILE_NAME);
                    set("FILE_EXT", values.FILE_EXT);
                    set("ENC_TYPE", values.ENC_TYPE);
                    set("DURATION", values.DURATION);
                    set("FILE_SIZE", values.FILE_SIZE);
                    set("BIT_RATE", values.BIT_RATE);
                    set("SAMPLE_RATE", values.SAMPLE_RATE);
                    set("SAMPLE_BIT", values.SAMPLE_BIT);
                    set("SAMPLE_CH", values.SAMPLE_CH);
                    // 取り込んだファイルの更新日時 (UTC)。次の取り込みで変わっていないファイルを見分けるのに使う
                    if (values.FILE_DIR != null)
                    {
                        // The stored location is the managed folder plus the file name, resolved
                        // to a real path so the file's write time can be read.
                        string realPath = ManagedPathContext.Create().GetRealPath2(new ManagedFilePath(values.FILE_DIR.ToString() + values.FILE_NAME));
                        // If the file does not exist, FILE_CREATE_DATE keeps its old value.
                        if (System.IO.File.Exists(realPath))
                            set("FILE_CREATE_DATE", StringFunctions.FormatKMEDateTime(System.IO.File.GetLastWriteTimeUtc(realPath)));
                    }
                }
                // The timestamp is taken once, so CREATED and MODIFIED agree for every song in
                // this call.
                string now = TableUtilitiy.CurrentDateTimeStr();
                if ((mask & UpdateSongsMask.InputDate) != 0) set("CREATED", now);
                set("MODIFIED", now);

                // The song ID parameter comes last: with three SET terms the statement ends WHERE
                // SONG_ID=@p3, and args gets a placeholder slot for it.
                string sql = string.Format("UPDATE T_SONG_MASTER SET {0} WHERE SONG_ID=@p{1}", string.Join(",", sets.ToArray()), args.Count);
                args.Add(null);
                foreach (string songID in songIDs)
                {
                    // The same SQL and argument list are reused for each song; only the last slot
                    // changes.
                    args[args.Count - 1] = songID;
                    exec(sql, args.ToArray());
                }
                // Each song's row in the cached table is read again from V_SONG_MASTER.
                refreshSongRows(songIDs);
            }
        }

        /// <summary>
        /// ターゲット 0 ではライブラリから曲を消し (属性とプレイリストのエントリも消える)、
        /// それ以外ではそのターゲットのプレイリストから外します。progress が false を返すと止めます。
        /// </summary>
        public void DeleteSongs(uint targetID, IList<string> songIDs, FunctionDelegate<bool, int, int> progress)
        {
            lock (_lockObject)
            {
                List<string> done = new List<string>();
                for (int i = 0; i < songIDs.Count; i++)
                {
                    // For a device target only that target's playlist entries for the song are
                    // removed, and the song stays in the library.
                    if (targetID == 0)
                        exec("DELETE FROM T_SONG_MASTER WHERE SONG_ID=@p0", songIDs[i]);
                    else
                        exec("DELETE FROM T_PLAYLISTSONG WHERE TARGET_ID=@p0 AND SONG_ID=@p1", targetID, songIDs[i]);
                    // The song is recorded before the progress check, so stopping still refreshes
                    // the song just deleted.
                    done.Add(songIDs[i]);
                    // progress gets the 1-based count done and the total, for example 3 and 10
                    // after the third song; returning false stops before the fourth.
                    if (progress != null && !progress(i + 1, songIDs.Count))
                        break;
                }
                // For device targets no cached table is reloaded.
                if (targetID == 0)
                {
                    refreshSongRows(done);
                    reload("T_SONGATT");
                }
            }
        }

        /// <summary>
        /// 登録済みのファイル (IMPORT_FOLDER と FILE_NAME を結んだパス) → ファイルの日時 (FILE_CREATE_DATE, UTC)
        /// </summary>
        public IDictionary<string, DateTime> GetFileDateTimeDictionary(ICollection<string> songIDs)
        {
            lock (_lockObject)
            {
                Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                ManagedPathContext context = ManagedPathContext.Create();
                // Iterates the cached table, not the file. If two rows resolve to the same real
                // path, the later row's time wins because the indexer overwrites the entry.
                foreach (DataRow row in _T_SONG_MASTER.Table.Rows)
                {
                    // A null songIDs includes every cached song.
                    if (songIDs != null && !songIDs.Contains((string)row["SONG_ID"]))
                        continue;
                    DateTime time;
                    // The TryParse result is not checked, so an unparsable or empty date leaves
                    // time as DateTime.MinValue.
                    DateTime.TryParse((string)row["FILE_CREATE_DATE"], System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out time);
                    // 取り込みは実際のパスで引く
                    dict[context.GetRealPath2(new ManagedFilePath((string)row["IMPORT_FOLDER"] + (string)row["FILE_NAME"]))] = time;
                }
                return dict;
            }
        }

        #endregion

        //--------------------------------------------------------
        #region Views / snapshots

        /// <summary>
        /// 曲の一覧。playlistName が "" ならターゲットの全曲 ("\t" なら全動画)、それ以外はプレイリストの曲を順に。
        /// ライブラリ (ターゲット 0) でその名前のプレイリストがなければ、カテゴリノードの ID として、そのカテゴリに
        /// 解析された曲 (動画のカテゴリはジャンル: ジャンルがその名前の動画)。
        /// artistNames, albumNames (null 可) で絞り込みます。
        /// </summary>
        public DataView CreateCustomFilteredView(uint targetID, string playlistName, string[] artistNames, string[] albumNames)
        {
            lock (_lockObject)
            {
                DataTable master = _T_SONG_MASTER.Table;
                DataTable table = newViewTable();
                // BeginLoadData turns off constraints and index upkeep while rows load;
                // EndLoadData runs before each return.
                table.BeginLoadData();

                // "" selects every song entry and "\t" every video entry. In the library these are
                // split by isVideo; on a device they are split by whether the playlist carries the
                // VideoPlaylist attribute.
                bool allEntries = playlistName == string.Empty || playlistName == "\t";
                bool video = playlistName == "\t";
                // Library, all entries: every cached row of the chosen kind is added, with
                // LISTSONG_ID 0.
                if (targetID == 0 && allEntries)
                {
                    foreach (DataRow row in master.Rows)
                    {
                        if (isVideo(row) == video)
                            addViewRow(table, row, 0);
                    }
                }
                else if (targetID == 0 && GetPlaylistID(targetID, playlistName) == null)
                {
                    // There is no library playlist of that name, so the name is treated as a
                    // category. A video matches when GENRE_NAME equals the name, ignoring case; a
                    // song needs _ANA_F equal to 2 and a _SOM_X category inside the named node.
                    foreach (DataRow row in master.Rows)
                    {
                        if (isVideo(row) ? string.Equals((string)row["GENRE_NAME"], playlistName, StringComparison.OrdinalIgnoreCase)
                            : intOf(row["_ANA_F"]) == 2 && Analyze.SoundNavigator.IsInNode((Analyze.SoundNavigator.CategoryID)intOf(row["_SOM_X"]), playlistName))
                            addViewRow(table, row, 0);
                    }
                }
                else
                {
                    DataTable entries;
                    if (allEntries)
                    {
                        // Device-wide list: the entries of all undeleted playlists of the target
                        // (SYNC_ACTION 3 marks a deletion), limited to song or video playlists by
                        // the VideoPlaylist attribute, ordered by T_PLAYLIST ROWID and then
                        // SONG_ORDER.
                        entries = query("SELECT s.SONG_ID, s.LISTSONG_ID FROM T_PLAYLISTSONG s JOIN T_PLAYLIST p ON p.TARGET_ID=s.TARGET_ID AND p.PLAYLIST_ID=s.PLAYLIST_ID " +
                            "WHERE p.TARGET_ID=@p0 AND p.SYNC_ACTION<>3 AND " + (video ? "" : "NOT ") +
                            "EXISTS (SELECT 1 FROM T_PLAYLISTATT a WHERE a.TARGET_ID=p.TARGET_ID AND a.PLAYLIST_ID=p.PLAYLIST_ID AND a.ATT_ID=@p1 AND a.ATT_SUB_ID=@p2) " +
                            "ORDER BY p.ROWID, s.SONG_ORDER",
                            targetID, PlaylistAttTableColumnName.VideoPlaylist.ATT_ID, PlaylistAttTableColumnName.VideoPlaylist.ATT_SUB_ID);
                    }
                    else
                    {
                        // An unknown name is queried with an empty ID rather than null.
                        string playlistID = GetPlaylistID(targetID, playlistName) ?? string.Empty;
                        entries = query("SELECT SONG_ID, LISTSONG_ID FROM T_PLAYLISTSONG WHERE TARGET_ID=@p0 AND PLAYLIST_ID=@p1 ORDER BY SONG_ORDER",
                            targetID, playlistID);
                        // スマートプレイリスト (属性 SmartPlaylist のルール) は、更新フラグ (INT_VALUE1) が 1 のもの (自動更新するもの、
                        // 自動更新しないものは作成・編集のときに 1 回)、まだ曲のないものをライブラリから選び直す
                        PlaylistAttTableInfo rule = GetPlaylistTableInfo(targetID, playlistID, PlaylistAttTableColumnName.SmartPlaylist.ATT_ID, PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID);
                        if (rule != null && !string.IsNullOrEmpty(rule.STR_VALUE1))
                        {
                            // The rule is parsed even when the stored entries end up being used
                            // instead.
                            SmartPlaylistProperty prop = SmartPlaylistFunction.FromString(rule.STR_VALUE1);
                            // Example: INT_VALUE1 0 with 5 stored entries uses those entries,
                            // while INT_VALUE1 0 with no entries, or INT_VALUE1 1, picks the songs
                            // again.
                            if (rule.INT_VALUE1 == 1 || entries.Rows.Count == 0)
                            {
                                List<DataRow> songs = new List<DataRow>();
                                foreach (DataRow row in master.Rows)
                                {
                                    // Only non-video library songs are offered to the rule.
                                    if (!isVideo(row))
                                        songs.Add(row);
                                }
                                int listSongID = 0;
                                // The picked rows get LISTSONG_ID 1, 2, 3 and so on in the order
                                // SelectSongs returns them; these are not stored entry IDs, and
                                // nothing is written to T_PLAYLISTSONG.
                                foreach (DataRow row in SmartPlaylistFunction.SelectSongs(prop, songs))
                                    addViewRow(table, row, ++listSongID);
                                table.EndLoadData();
                                DataView selected = new DataView(table);
                                selected.RowFilter = makeFilter(artistNames, albumNames, SearchColumn.None, null);
                                return selected;
                            }
                        }
                    }
                    // ターゲットの全曲・全動画では、複数のプレイリストにある曲も 1 行
                    Dictionary<string, object> added = new Dictionary<string, object>();
                    foreach (DataRow entry in entries.Rows)
                    {
                        string songID = (string)entry["SONG_ID"];
                        DataRow row = master.Rows.Find(songID);
                        // Songs missing from the cached table are skipped. In a single playlist, a
                        // song listed twice gives two rows, each with its own LISTSONG_ID;
                        // device-wide lists keep only the first.
                        if (row == null || (allEntries && added.ContainsKey(songID)))
                            continue;
                        // Only the keys are used, so the dictionary acts as a set.
                        added[songID] = null;
                        addViewRow(table, row, (int)entry["LISTSONG_ID"]);
                    }
                }
                table.EndLoadData();

                DataView view = new DataView(table);
                // With no artist or album names the RowFilter is empty, which shows all rows.
                view.RowFilter = makeFilter(artistNames, albumNames, SearchColumn.None, null);
                return view;
            }
        }

        public ISongSnapshot CreateSnapshot()
        {
            return new SongSnapshot(newViewTable());
        }

        public void SelectSnapshot(ISongSnapshot snapshot, ISongSelectParams select)
        {
            SelectSnapshot(snapshot, select, null);
        }

        /// <summary>
        /// select の曲を snapshot に読み込み、filter で絞り込みます。
        /// </summary>
        public void SelectSnapshot(ISongSnapshot snapshot, ISongSelectParams select, ISongFilterParams filter)
        {
            // view.Table.Rows is read directly and the view's filters are null, so every selected
            // row is imported.
            using (DataView view = CreateCustomFilteredView(select.TargetDevice, select.PlaylistName ?? string.Empty, null, null))
            {
                DataTable table = snapshot.SnapshotTable;
                table.BeginLoadData();
                // Clearing in place keeps the snapshot's DefaultView bound to the same table, so a
                // list showing that view updates.
                table.Clear();
                foreach (DataRow row in view.Table.Rows)
                    table.ImportRow(row);
                table.EndLoadData();
            }
            // Runs outside the database lock; only CreateCustomFilteredView above holds it.
            snapshot.Refresh(filter);
        }

        /// <summary>
        /// Holds one view table for the UI. All narrowing is done by a RowFilter on its
        /// DefaultView, so no rows are removed to filter.
        /// </summary>
        private class SongSnapshot : ISongSnapshot
        {
            private readonly DataTable _table;
            private readonly DataView _filteredView;

            public SongSnapshot(DataTable table)
            {
                _table = table;
                // 一覧は SnapshotTable の DefaultView を表示するので、絞り込みもそこに掛ける
                _filteredView = table.DefaultView;
                this.ArtistNames = new List<string>();
                this.AlbumNames = new List<string>();
            }

            public DataTable SnapshotTable { get { return _table; } }
            public DataView FilteredView { get { return _filteredView; } }
            public IList<string> ArtistNames { get; private set; }
            public IList<string> AlbumNames { get; private set; }

            /// <summary>
            /// 検索で絞った曲のアーティスト、さらに選んだアーティストで絞った曲のアルバムを並べ、
            /// 選んだアルバムまで絞った曲を FilteredView にします。
            /// </summary>
            public void Refresh(ISongFilterParams filter)
            {
                // A null filter gives all artists, all albums and an unfiltered view.
                SearchColumn column = filter == null ? SearchColumn.None : filter.SearchColumn;
                string keyword = filter == null ? null : filter.SearchKeyword;
                string[] artists = filter == null ? null : filter.ArtistNames.ToArray();
                string[] albums = filter == null ? null : filter.AlbumNames.ToArray();

                // The artist list ignores the artist and album choices, so choosing an artist does
                // not shrink it. The album list honours the artist choice but not the album
                // choice.
                this.ArtistNames = names(makeFilter(null, null, column, keyword), "ARTIST_NAME");
                this.AlbumNames = names(makeFilter(artists, null, column, keyword), "ALBUM_NAME");
                // Setting RowFilter updates the DefaultView at once, so a list bound to it shows
                // the narrowed rows.
                _filteredView.RowFilter = makeFilter(artists, albums, column, keyword);
            }

            private IList<string> names(string rowFilter, string column)
            {
                // The view is sorted by the column, and ToTable(true, column) keeps the distinct
                // values in that sorted order.
                using (DataView view = new DataView(_table, rowFilter, column, DataViewRowState.CurrentRows))
                {
                    List<string> list = new List<string>();
                    foreach (DataRow row in view.ToTable(true, column).Rows)
                        list.Add((string)row[0]);
                    return list;
                }
            }
        }

        /// <summary>
        /// 曲一覧の空テーブル (T_SONG_MASTER のカラム + LISTSONG_ID, _1)
        /// </summary>
        private static DataTable newViewTable()
        {
            DataTable table = new T_SONG_MASTER();
            // The key is dropped because LoadDataRow would otherwise merge a song listed twice
            // into one row and lose its second LISTSONG_ID.
            table.PrimaryKey = null;
            // These two columns must stay last, because addViewRow writes them by position.
            table.Columns.Add(SongItemsColumnNames.LISTSONG_ID, typeof(int));
            table.Columns.Add("_1", typeof(int));
            return table;
        }

        private static void addViewRow(DataTable table, DataRow row, int listSongID)
        {
            object[] values = new object[table.Columns.Count];
            // Source values fill the leading columns by position, which relies on the view table
            // starting with the cached song table's columns in the same order.
            row.ItemArray.CopyTo(values, 0);
            values[values.Length - 2] = listSongID;
            // _1 is always 0 for new rows.
            values[values.Length - 1] = 0;
            // Passing true for fAcceptChanges leaves the loaded rows Unchanged.
            table.LoadDataRow(values, true);
        }

        /// <summary>
        /// 曲の形式 (ENC_TYPE は拡張子、FLAC は "flac") でなければ動画
        /// </summary>
        private static bool isVideo(DataRow row)
        {
            // Example: ENC_TYPE "mp3" is tested as ".mp3".
            return !SongFinder.isSongFile("." + (string)row["ENC_TYPE"]);
        }

        /// <summary>
        /// DataView の RowFilter を作ります。
        /// </summary>
        private static string makeFilter(string[] artists, string[] albums, SearchColumn column, string keyword)
        {
            List<string> terms = new List<string>();
            // Terms are joined with AND, and null or empty lists add nothing, so all-empty input
            // returns an empty string, which DataView treats as no filter.
            if (artists != null && artists.Length > 0)
                terms.Add(inList("ARTIST_NAME", artists));
            if (albums != null && albums.Length > 0)
                terms.Add(inList("ALBUM_NAME", albums));
            if (column != SearchColumn.None && !string.IsNullOrEmpty(keyword))
            {
                if (column == SearchColumn.USER_RATING)
                {
                    int rating;
                    // A non-numeric keyword in a rating search adds FALSE, so nothing matches; the
                    // keyword "3" gives USER_RATING = 3.
                    terms.Add(int.TryParse(keyword, out rating) ? string.Format("USER_RATING = {0}", rating) : "FALSE");
                }
                else
                {
                    // ALL searches five text columns joined with OR; any other value is used as a
                    // column name through the enum's ToString.
                    string[] cols = column == SearchColumn.ALL
                        ? new string[] { "SONG_NAME", "ARTIST_NAME", "ALBUM_NAME", "GENRE_NAME", "YEAR" }
                        : new string[] { column.ToString() };
                    // Substring match: the keyword ab gives LIKE '%ab%'.
                    string pattern = "'%" + escapeLike(keyword) + "%'";
                    List<string> likes = new List<string>();
                    foreach (string c in cols)
                        likes.Add(string.Format("{0} LIKE {1}", c, pattern));
                    terms.Add("(" + string.Join(" OR ", likes.ToArray()) + ")");
                }
            }
            return string.Join(" AND ", terms.ToArray());
        }

        private static string inList(string column, string[] names)
        {
            List<string> quoted = new List<string>();
            foreach (string name in names)
                quoted.Add("'" + name.Replace("'", "''") + "'");
            return string.Format("{0} IN ({1})", column, string.Join(",", quoted.ToArray()));
        }

        private static string escapeLike(string keyword)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in keyword)
            {
                // In a RowFilter LIKE, * and % are wildcards; wrapping each in brackets makes it
                // literal, so 50% becomes 50[%], and single quotes are doubled.
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        #endregion

        //--------------------------------------------------------
        #region Playlists

        /// <summary>
        /// 削除されていないプレイリストの名前 (キーも名前)。kind が All なら曲・動画の両方。
        /// </summary>
        public Dictionary<string, string> GetAllPlaylistNames(uint targetID, PlaylistContentsKind kind)
        {
            lock (_lockObject)
            {
                Dictionary<string, string> names = new Dictionary<string, string>();
                // SYNC_ACTION 3 marks a deleted playlist, so such playlists are left out; rows
                // come in ROWID order.
                foreach (DataRow row in query("SELECT PLAYLIST_NAME, PLAYLIST_ID FROM T_PLAYLIST WHERE TARGET_ID=@p0 AND SYNC_ACTION<>3 ORDER BY ROWID", targetID).Rows)
                {
                    // kindOf runs one query per playlist; with kind All, no such query runs.
                    if (kind == PlaylistContentsKind.All || kindOf(targetID, (string)row["PLAYLIST_ID"]) == kind)
                        names[(string)row["PLAYLIST_NAME"]] = (string)row["PLAYLIST_NAME"];
                }
                return names;
            }
        }

        public string GetPlaylistID(uint targetID, string playlistName)
        {
            lock (_lockObject)
            {
                // Deleted playlists cannot be seen here, so a deleted name can be created again.
                return scalar("SELECT PLAYLIST_ID FROM T_PLAYLIST WHERE TARGET_ID=@p0 AND PLAYLIST_NAME=@p1 AND SYNC_ACTION<>3", targetID, playlistName) as string;
            }
        }

        public string GetPlaylistName(uint targetID, string playlistID)
        {
            lock (_lockObject)
            {
                return scalar("SELECT PLAYLIST_NAME FROM T_PLAYLIST WHERE TARGET_ID=@p0 AND PLAYLIST_ID=@p1 AND SYNC_ACTION<>3", targetID, playlistID) as string;
            }
        }

        public PlaylistContentsKind GetPlaylistContentsKind(uint targetID, string playlistName)
        {
            lock (_lockObject)
            {
                // An unknown name gives a null ID, which matches no VideoPlaylist attribute, so
                // the result is Song.
                return kindOf(targetID, GetPlaylistID(targetID, playlistName));
            }
        }

        /// <summary>
        /// プレイリストを作ります。同じ名前があれば MusicRecordException (RecordExists)。
        /// </summary>
        public void AddNewPlaylist(uint targetID, string playlistName, PlaylistContentsKind kind)
        {
            lock (_lockObject)
            {
                assertNoPlaylist(targetID, playlistName);
                string id = Guid.NewGuid().ToString("N");
                string now = TableUtilitiy.CurrentDateTimeStr();
                // @p3 fills both CREATED and MODIFIED, so they start equal.
                exec("INSERT INTO T_PLAYLIST (TARGET_ID, PLAYLIST_ID, PLAYLIST_NAME, CREATED, MODIFIED) VALUES (@p0, @p1, @p2, @p3, @p3)",
                    targetID, id, playlistName, now);
                // A video playlist is marked only by a VideoPlaylist attribute row with INT_VALUE1
                // set to 1; a song playlist gets no attribute row.
                if (kind == PlaylistContentsKind.Video)
                    setAtt("T_PLAYLISTATT", playlistKeyColumns, new object[] { targetID, id, PlaylistAttTableColumnName.VideoPlaylist.ATT_ID, PlaylistAttTableColumnName.VideoPlaylist.ATT_SUB_ID }, new int[] { 1 }, null);
                reload("T_PLAYLIST", "T_PLAYLISTATT");
            }
        }

        /// <summary>
        /// fromTargetID のプレイリストを、属性・曲・スライドショーごと toTargetID に写します。
        /// </summary>
        public void CopyPlaylist(uint toTargetID, uint fromTargetID, string playlistName)
        {
            lock (_lockObject)
            {
                // The source must exist and the name must be free on the target; otherwise
                // MusicRecordException is thrown before any write.
                string fromID = assertPlaylist(fromTargetID, playlistName);
                assertNoPlaylist(toTargetID, playlistName);
                string id = Guid.NewGuid().ToString("N");
                string now = TableUtilitiy.CurrentDateTimeStr();
                exec("INSERT INTO T_PLAYLIST (TARGET_ID, PLAYLIST_ID, PLAYLIST_NAME, CREATED, MODIFIED) VALUES (@p0, @p1, @p2, @p3, @p3)",
                    toTargetID, id, playlistName, now);
                // INSERT … SELECT copies each attribute row with the new target and ID put in, and
                // relies on T_PLAYLISTATT having exactly these columns in this order.
                exec("INSERT INTO T_PLAYLISTATT SELECT @p0, @p1, ATT_ID, ATT_SUB_ID, INT_VALUE1, INT_VALUE2, INT_VALUE3, INT_VALUE4, INT_VALUE5, " +
                    "STR_VALUE1, STR_VALUE2, STR_VALUE3, STR_VALUE4, STR_VALUE5 FROM T_PLAYLISTATT WHERE TARGET_ID=@p2 AND PLAYLIST_ID=@p3",
                    toTargetID, id, fromTargetID, fromID);
                // LISTSONG_ID and SONG_ORDER are kept, so entry IDs match between the source and
                // the copy.
                exec("INSERT INTO T_PLAYLISTSONG SELECT @p0, @p1, LISTSONG_ID, SONG_ORDER, SONG_ID FROM T_PLAYLISTSONG WHERE TARGET_ID=@p2 AND PLAYLIST_ID=@p3",
                    toTargetID, id, fromTargetID, fromID);
                // Slideshows are keyed by list name, not by playlist ID, so the copy's slideshow
                // keeps the same name.
                exec("INSERT INTO T_SLIDESHOW SELECT @p0, LIST_NAME, PICT_ORDER, PICT_ID FROM T_SLIDESHOW WHERE TARGET_ID=@p1 AND LIST_NAME=@p2",
                    toTargetID, fromTargetID, playlistName);
                reload("T_PLAYLIST", "T_PLAYLISTATT");
            }
        }

        public void RenamePlaylist(uint targetID, string oldName, string newName)
        {
            lock (_lockObject)
            {
                string id = assertPlaylist(targetID, oldName);
                // Renaming to the same name returns after the existence check, without touching
                // MODIFIED.
                if (oldName == newName)
                    return;
                assertNoPlaylist(targetID, newName);
                // The ID from the existence check is used, so only the undeleted playlist is
                // renamed.
                exec("UPDATE T_PLAYLIST SET PLAYLIST_NAME=@p0, MODIFIED=@p1 WHERE TARGET_ID=@p2 AND PLAYLIST_ID=@p3", newName, TableUtilitiy.CurrentDateTimeStr(), targetID, id);
                // The slideshow is keyed by name, so it is renamed along with the playlist.
                exec("UPDATE T_SLIDESHOW SET LIST_NAME=@p0 WHERE TARGET_ID=@p1 AND LIST_NAME=@p2", newName, targetID, oldName);
                reload("T_PLAYLIST");
            }
        }

        /// <summary>
        /// 削除の印 (SYNC_ACTION = 3) を付けます。行は次の起動時に CleanupEvery で消えます。
        /// </summary>
        public void DeletePlaylist(uint targetID, string playlistName)
        {
            lock (_lockObject)
            {
                // Throws RecordNotFound for an unknown name or for one already marked deleted.
                string id = assertPlaylist(targetID, playlistName);
                // Only the mark is set; entries, attributes and slideshow rows stay in the
                // database.
                exec("UPDATE T_PLAYLIST SET SYNC_ACTION=3, MODIFIED=@p0 WHERE TARGET_ID=@p1 AND PLAYLIST_ID=@p2", TableUtilitiy.CurrentDateTimeStr(), targetID, id);
                reload("T_PLAYLIST");
            }
        }

        /// <summary>
        /// プレイリスト属性。なければ null。
        /// </summary>
        public PlaylistAttTableInfo GetPlaylistTableInfo(uint targetID, string playlistID, int attID, int subID)
        {
            lock (_lockObject)
            {
                DataTable table = query("SELECT * FROM T_PLAYLISTATT WHERE TARGET_ID=@p0 AND PLAYLIST_ID=@p1 AND ATT_ID=@p2 AND ATT_SUB_ID=@p3",
                    targetID, playlistID, attID, subID);
                // Only the first matching row is read.
                if (table.Rows.Count == 0)
                    return null;
                DataRow row = table.Rows[0];
                PlaylistAttTableInfo info = new PlaylistAttTableInfo();
                // NULL columns read as 0 and as an empty string, so a stored NULL cannot be told
                // apart from 0 or "".
                info.INT_VALUE1 = intOf(row["INT_VALUE1"]);
                info.INT_VALUE2 = intOf(row["INT_VALUE2"]);
                info.INT_VALUE3 = intOf(row["INT_VALUE3"]);
                info.INT_VALUE4 = intOf(row["INT_VALUE4"]);
                info.INT_VALUE5 = intOf(row["INT_VALUE5"]);
                info.STR_VALUE1 = strOf(row["STR_VALUE1"]);
                info.STR_VALUE2 = strOf(row["STR_VALUE2"]);
                info.STR_VALUE3 = strOf(row["STR_VALUE3"]);
                info.STR_VALUE4 = strOf(row["STR_VALUE4"]);
                info.STR_VALUE5 = strOf(row["STR_VALUE5"]);
                return info;
            }
        }

        public void SetPlaylistAtt(uint targetID, string playlistID, int attID, int subID, IList<int> intValues, IList<string> strValues)
        {
            lock (_lockObject)
            {
                setAtt("T_PLAYLISTATT", playlistKeyColumns, new object[] { targetID, playlistID, attID, subID }, intValues, strValues);
                reload("T_PLAYLISTATT", "T_PLAYLIST");
            }
        }

        public IList<string> ReadPlaylistSong(uint targetID, string playlistName)
        {
            lock (_lockObject)
            {
                List<string> songIDs = new List<string>();
                // An unknown name queries with an empty ID instead of throwing.
                foreach (DataRow row in query("SELECT SONG_ID FROM T_PLAYLISTSONG WHERE TARGET_ID=@p0 AND PLAYLIST_ID=@p1 ORDER BY SONG_ORDER",
                    targetID, GetPlaylistID(targetID, playlistName) ?? string.Empty).Rows)
                    songIDs.Add((string)row[0]);
                return songIDs;
            }
        }

        /// <summary>
        /// 曲をプレイリストの最後に足します (曲はライブラリ共通なので srcTargetID によらない)。
        /// </summary>
        public void AddPlaylistSongs(uint targetID, string playlistName, uint srcTargetID, IList<string> songIDs, IList<int> srcListSongIDs)
        {
            lock (_lockObject)
            {
                string id = assertPlaylist(targetID, playlistName);
                // IFNULL makes an empty playlist start from 0, so its first new entry gets
                // LISTSONG_ID 1 and SONG_ORDER 1; with maxima 7 and 9 the next entry gets 8 and
                // 10.
                DataRow last = query("SELECT IFNULL(MAX(LISTSONG_ID), 0) AS L, IFNULL(MAX(SONG_ORDER), 0) AS O FROM T_PLAYLISTSONG WHERE TARGET_ID=@p0 AND PLAYLIST_ID=@p1",
                    targetID, id).Rows[0];
                insertEntries(targetID, id, songIDs, Convert.ToInt32(last["L"]), Convert.ToInt32(last["O"]));
            }
        }

        /// <summary>
        /// プレイリストの曲を songIDs (この順) に置き換えます。
        /// </summary>
        public void ReplacePlaylistSong(uint targetID, string playlistName, IList<string> songIDs)
        {
            lock (_lockObject)
            {
                string id = assertPlaylist(targetID, playlistName);
                // Old entries are dropped and the new ones are numbered from 1, so earlier
                // LISTSONG_IDs are not kept.
                exec("DELETE FROM T_PLAYLISTSONG WHERE TARGET_ID=@p0 AND PLAYLIST_ID=@p1", targetID, id);
                insertEntries(targetID, id, songIDs, 0, 0);
            }
        }

        public void DeletePlaylistSong(uint targetID, string playlistName, IList<int> listSongIDs)
        {
            lock (_lockObject)
            {
                string id = assertPlaylist(targetID, playlistName);
                // IDs that match nothing are ignored, and MODIFIED is updated even when no row was
                // deleted.
                foreach (int listSongID in listSongIDs)
                    exec("DELETE FROM T_PLAYLISTSONG WHERE TARGET_ID=@p0 AND PLAYLIST_ID=@p1 AND LISTSONG_ID=@p2", targetID, id, listSongID);
                touchPlaylist(targetID, id);
            }
        }

        /// <summary>
        /// スライドショーの画像 (ターゲット 0 ならアルバム名、それ以外はプレイリスト名で)。
        /// 画像のデータは初めて使うときに読みます。
        /// </summary>
        public IList<IPictureContents> ReadPictureList(uint targetID, string name)
        {
            lock (_lockObject)
            {
                List<IPictureContents> list = new List<IPictureContents>();
                foreach (DataRow row in query("SELECT p.PICT_ID, p.CONTENT_TYPE, p.DESCRIPTION, p.PICT_TYPE FROM T_SLIDESHOW s JOIN T_PICT p ON p.PICT_ID=s.PICT_ID " +
                    "WHERE s.TARGET_ID=@p0 AND s.LIST_NAME=@p1 ORDER BY s.PICT_ORDER", targetID, name).Rows)
                    list.Add(readPicture(row));
                return list;
            }
        }

        /// <summary>
        /// スライドショーの画像を pictures (この順) に置き換えます (ターゲット 0 ならアルバム名、それ以外はプレイリスト名で)。
        /// </summary>
        public void WritePictureList(uint targetID, string name, IList<IPictureContents> pictures)
        {
            lock (_lockObject)
            {
                // Deleting and then inserting replaces the whole list, with PICT_ORDER running 1,
                // 2, 3 in list order. A picture without an ID or bytes is stored with PICT_ID "".
                exec("DELETE FROM T_SLIDESHOW WHERE TARGET_ID=@p0 AND LIST_NAME=@p1", targetID, name);
                int order = 0;
                foreach (IPictureContents picture in pictures)
                    exec("INSERT INTO T_SLIDESHOW (TARGET_ID, LIST_NAME, PICT_ORDER, PICT_ID) VALUES (@p0, @p1, @p2, @p3)", targetID, name, ++order, storePicture(picture));
            }
        }

        private static readonly string[] playlistKeyColumns = { "TARGET_ID", "PLAYLIST_ID", "ATT_ID", "ATT_SUB_ID" };

        private PlaylistContentsKind kindOf(uint targetID, string playlistID)
        {
            // The kind depends only on whether a VideoPlaylist attribute row exists; its values
            // are not read.
            return GetPlaylistTableInfo(targetID, playlistID, PlaylistAttTableColumnName.VideoPlaylist.ATT_ID, PlaylistAttTableColumnName.VideoPlaylist.ATT_SUB_ID) != null
                ? PlaylistContentsKind.Video : PlaylistContentsKind.Song;
        }

        private void assertNoPlaylist(uint targetID, string playlistName)
        {
            if (GetPlaylistID(targetID, playlistName) != null)
                throw new MusicRecordException(_filePath, "T_PLAYLIST", MusicRecordException.ErrorType.RecordExists, playlistName);
        }

        private string assertPlaylist(uint targetID, string playlistName)
        {
            string id = GetPlaylistID(targetID, playlistName);
            if (id == null)
                throw new MusicRecordException(_filePath, "T_PLAYLIST", MusicRecordException.ErrorType.RecordNotFound, playlistName);
            return id;
        }

        /// <summary>
        /// Each song gets the next LISTSONG_ID and SONG_ORDER after the given last values, and
        /// duplicates in songIDs become separate entries.
        /// </summary>
        private void insertEntries(uint targetID, string playlistID, IList<string> songIDs, int lastListSongID, int lastOrder)
        {
            foreach (string songID in songIDs)
            {
                exec("INSERT INTO T_PLAYLISTSONG (TARGET_ID, PLAYLIST_ID, LISTSONG_ID, SONG_ORDER, SONG_ID) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    targetID, playlistID, ++lastListSongID, ++lastOrder, songID);
            }
            // Runs even for an empty list, so MODIFIED changes anyway.
            touchPlaylist(targetID, playlistID);
        }

        private void touchPlaylist(uint targetID, string playlistID)
        {
            exec("UPDATE T_PLAYLIST SET MODIFIED=@p0 WHERE TARGET_ID=@p1 AND PLAYLIST_ID=@p2", TableUtilitiy.CurrentDateTimeStr(), targetID, playlistID);
            // Refills the cached playlist table so that MODIFIED is current there.
            reload("T_PLAYLIST");
        }

        #endregion

        //--------------------------------------------------------
        #region Devices

        /// <summary>
        /// 登録済みのターゲット (写しなので、列挙しながら DeleteDevice してよい)
        /// </summary>
        public ITargetDictionary TargetDevices
        {
            get
            {
                lock (_lockObject)
                {
                    // Only the dictionary is copied; the device objects are shared, so changing
                    // one changes the cached one.
                    TargetDictionary copy = new TargetDictionary();
                    foreach (KeyValuePair<uint, ITargetDevice> pair in _devices)
                        copy.Add(pair.Key, pair.Value);
                    return copy;
                }
            }
        }

        /// <summary>
        /// DB からターゲットを読み直します。
        /// </summary>
        public ITargetDictionary ReadDevices()
        {
            lock (_lockObject)
            {
                TargetDictionary devices = new TargetDictionary();
                foreach (DataRow row in query("SELECT * FROM T_TARGET ORDER BY ROWID").Rows)
                {
                    // TARGET_ID and TARGET_SIZE are stored as signed ints, and the unchecked cast
                    // restores the uint, so -1 becomes 4294967295.
                    uint id = unchecked((uint)(int)row["TARGET_ID"]);
                    string name = (string)row["TARGET_NAME"];
                    uint size = unchecked((uint)(int)row["TARGET_SIZE"]);
                    IManagedFilePath target = new ManagedFilePath((string)row["TARGET_FOLDER"]);
                    IManagedFilePath system = new ManagedFilePath((string)row["SYSTEM_FOLDER"]);
                    IManagedFilePath song = new ManagedFilePath((string)row["SONG_FOLDER"]);
                    IManagedFilePath video = new ManagedFilePath((string)row["VIDEO_FOLDER"]);
                    // The icon's metadata is read now, and its bytes load on first use.
                    IPictureContents icon = readPicture((string)row["ICON_PICT_ID"]);
                    FileMask mask = (FileMask)(int)row["FILE_MASK"];
                    TargetKind kind = (TargetKind)(int)row["TARGET_KIND"];
                    // The CDR and USB kinds get their own classes; every other kind is a
                    // StandardTargetDevice with the kind passed in.
                    StandardTargetDevice device = kind == TargetKind.CDR
                        ? new StandardCDRDevice(id, name, size, target, system, song, video, icon, mask)
                        : kind == TargetKind.USB
                        ? new StandardUSBDevice(id, name, size, target, system, song, video, icon, mask)
                        : new StandardTargetDevice(id, name, kind, size, target, system, song, video, icon, mask);
                    // TARGET_PLAYER and EXTEND_PROPERTY must be non-null in the table, or these
                    // casts throw.
                    device.TargetPlayer = (string)row["TARGET_PLAYER"];
                    device.ExtendProperty = (string)row["EXTEND_PROPERTY"];
                    devices.Add(id, device);
                }
                // The whole dictionary is swapped, so copies handed out earlier by TargetDevices
                // are not affected.
                _devices = devices;
                return TargetDevices;
            }
        }

        public void AddDevice(ITargetDevice device)
        {
            lock (_lockObject)
            {
                // Duplicate IDs are checked against the cached dictionary, not against the table.
                if (_devices.ContainsKey(device.TargetID))
                    throw new MusicRecordException(_filePath, "T_TARGET", MusicRecordException.ErrorType.RecordExists, device.TargetName);
                // A bare row is inserted so that the UPDATE in UpdateDevice can fill the other
                // columns.
                exec("INSERT INTO T_TARGET (TARGET_ID) VALUES (@p0)", device.TargetID);
                UpdateDevice(device);
            }
        }

        public void UpdateDevice(ITargetDevice device)
        {
            lock (_lockObject)
            {
                StandardTargetDevice standard = device as StandardTargetDevice;
                exec("UPDATE T_TARGET SET TARGET_NAME=@p0, TARGET_KIND=@p1, TARGET_SIZE=@p2, TARGET_PLAYER=@p3, TARGET_FOLDER=@p4, SYSTEM_FOLDER=@p5, " +
                    "SONG_FOLDER=@p6, VIDEO_FOLDER=@p7, ICON_PICT_ID=@p8, FILE_MASK=@p9, EXTEND_PROPERTY=@p10 WHERE TARGET_ID=@p11",
                    device.TargetName, (int)device.TargetKind, device.TargetSize, device.TargetPlayer,
                    pathString(device.TargetFolder), pathString(device.SystemFolder), pathString(device.SongFolder), pathString(device.VideoFolder),
                    storePicture(device.Icon), (int)(standard == null ? FileMask.All : standard.FileMask), device.ExtendProperty, device.TargetID);
                // The given object goes into the cache under its ID, whether or not the UPDATE
                // changed a row.
                _devices[device.TargetID] = device;
            }
        }

        /// <summary>
        /// ターゲットを消します (そのプレイリストも消える)。
        /// </summary>
        public void DeleteDevice(ITargetDevice device)
        {
            lock (_lockObject)
            {
                exec("DELETE FROM T_TARGET WHERE TARGET_ID=@p0", device.TargetID);
                _devices.Remove(device.TargetID);
                // The cached playlist tables are refilled after the target row is gone.
                reload("T_PLAYLIST", "T_PLAYLISTATT");
            }
        }

        private static string pathString(IManagedFilePath path)
        {
            // A null folder is stored as an empty string.
            return path == null ? string.Empty : path.ToString();
        }

        #endregion

        //--------------------------------------------------------
        #region Pictures

        /// <summary>
        /// 画像を T_PICT に入れ (同じ ID は 1 行)、その ID を返します。null や空の画像は ""。
        /// </summary>
        private string storePicture(IPictureContents picture)
        {
            if (picture == null || string.IsNullOrEmpty(picture.UniqueID) || picture.Bytes == null)
                return string.Empty;
            // A picture whose ID already exists is not written again, even if its bytes differ.
            if (scalar("SELECT 1 FROM T_PICT WHERE PICT_ID=@p0", picture.UniqueID) == null)
            {
                // Stays Empty, which gives width and height 0, when the bitmap is null or decoding
                // throws ArgumentException.
                Size size = Size.Empty;
                try
                {
                    // The bitmap is decoded only to measure width and height for PICT_WIDTH and
                    // PICT_HEIGHT.
                    using (Bitmap bitmap = picture.CreateBitmap())
                    {
                        if (bitmap != null)
                            size = bitmap.Size;
                    }
                }
                catch (ArgumentException)
                {
                    // 読めない画像は大きさ 0 のまま入れる
                }
                // A null content type or description is stored as an empty string.
                exec("INSERT INTO T_PICT (PICT_ID, CONTENT_TYPE, PICT_DATA, PICT_TYPE, DESCRIPTION, PICT_WIDTH, PICT_HEIGHT) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    picture.UniqueID, picture.ContentType ?? string.Empty, picture.Bytes, picture.PictureType, picture.Description ?? string.Empty, size.Width, size.Height);
                reload("T_PICT");
            }
            return picture.UniqueID;
        }

        private IPictureContents readPicture(string pictID)
        {
            if (string.IsNullOrEmpty(pictID))
                return null;
            // Only metadata is read here; PICT_DATA stays in the file.
            DataTable table = query("SELECT PICT_ID, CONTENT_TYPE, DESCRIPTION, PICT_TYPE FROM T_PICT WHERE PICT_ID=@p0", pictID);
            return table.Rows.Count == 0 ? null : readPicture(table.Rows[0]);
        }

        private IPictureContents readPicture(DataRow row)
        {
            string pictID = (string)row["PICT_ID"];
            // The delegate captures this object and pictID; when it is invoked, it takes the lock
            // and reads the bytes, so the database must still be open then.
            return new PictureContentsOnDemand(pictID, (string)row["CONTENT_TYPE"], (string)row["DESCRIPTION"], (int)row["PICT_TYPE"],
                delegate()
                {
                    lock (_lockObject)
                    {
                        return scalar("SELECT PICT_DATA FROM T_PICT WHERE PICT_ID=@p0", pictID) as byte[];
                    }
                });
        }

        #endregion

        //--------------------------------------------------------
        #region SQL helpers

        /// <summary>
        /// 属性行 (キー + INT_VALUE1..5 + STR_VALUE1..5) を書きます。値が共に null なら消します。
        /// 足りない値は NULL。
        /// </summary>
        private void setAtt(string tableName, string[] keyColumns, object[] keys, IList<int> intValues, IList<string> strValues)
        {
            List<string> where = new List<string>();
            for (int i = 0; i < keyColumns.Length; i++)
                where.Add(string.Format("{0}=@p{1}", keyColumns[i], i));
            // The existing row is deleted first, so the insert never clashes with an old row; the
            // keys bind to @p0 onward in keyColumns order.
            exec(string.Format("DELETE FROM {0} WHERE {1}", tableName, string.Join(" AND ", where.ToArray())), keys);
            if (intValues == null && strValues == null)
                return;

            List<object> args = new List<object>(keys);
            // Exactly five integer values and then five string values follow the keys; missing
            // values become NULL and values past five are dropped. Example: three keys plus
            // intValues {1} give @p3=1 and @p4..@p12 NULL.
            for (int i = 0; i < 5; i++)
                args.Add(intValues != null && i < intValues.Count ? (object)intValues[i] : null);
            for (int i = 0; i < 5; i++)
                args.Add(strValues != null && i < strValues.Count ? strValues[i] : null);
            exec(string.Format("INSERT INTO {0} ({1}, INT_VALUE1, INT_VALUE2, INT_VALUE3, INT_VALUE4, INT_VALUE5, " +
                "STR_VALUE1, STR_VALUE2, STR_VALUE3, STR_VALUE4, STR_VALUE5) VALUES ({2})",
                tableName, string.Join(", ", keyColumns), string.Join(", ", paramNames(0, args.Count))), args.ToArray());
        }

        /// <summary>
        /// 読み込み済みの共有テーブルを、同じインスタンスのまま DB から読み直します。
        /// </summary>
        private void reload(params string[] tableNames)
        {
            foreach (string name in tableNames)
            {
                DataTable table;
                // Tables that were never loaded are skipped, and loaded ones keep their instance,
                // so views and holders see the new rows.
                if (_tables.TryGetValue(name, out table))
                {
                    table.Clear();
                    // Clear removes the rows but keeps the columns, and Fill then adds the current
                    // rows.
                    fill(table, "SELECT * FROM " + TableSources[name]);
                }
            }
        }

        private void reloadAll()
        {
            // The keys are copied first, and then the device list is read again as well.
            reload(new List<string>(_tables.Keys).ToArray());
            ReadDevices();
        }

        /// <summary>
        /// 曲の行だけを読み直します (消えた曲は共有テーブルからも消す)。
        /// </summary>
        private void refreshSongRows(IEnumerable<string> songIDs)
        {
            DataTable master = _T_SONG_MASTER.Table;
            foreach (string songID in songIDs)
            {
                DataTable one = new T_SONG_MASTER();
                // One song is read through the view into a typed table, so its values line up with
                // the cached table's columns.
                fill(one, "SELECT * FROM V_SONG_MASTER WHERE SONG_ID=@p0", songID);
                DataRow row = master.Rows.Find(songID);
                if (one.Rows.Count == 0)
                {
                    // A song that is gone from the database is removed from the cached table; a
                    // song that was never cached and is not in the database is ignored.
                    if (row != null)
                        master.Rows.Remove(row);
                }
                else
                {
                    // LoadDataRow finds the row by its SONG_ID key and overwrites it, or adds it
                    // when it is new.
                    master.LoadDataRow(one.Rows[0].ItemArray, LoadOption.OverwriteChanges);
                }
            }
        }

        private static string[] paramNames(int start, int count)
        {
            string[] names = new string[count];
            // Example: start 2 and count 3 give @p2, @p3, @p4.
            for (int i = 0; i < count; i++)
                names[i] = "@p" + (start + i);
            return names;
        }

        private SQLiteCommand command(string sql, object[] args)
        {
            // Every query goes through here, so any call before OpenDatabase or after
            // CloseDatabase throws DBNotOpen.
            if (_cn == null)
                throw new MusicDatabaseException(_filePath, MusicDatabaseException.ErrorType.DBNotOpen);
            SQLiteCommand cmd = _cn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                object value = args[i];
                // uint (ターゲット ID・サイズ) は INT カラムに符号付きで入れる
                if (value is uint)
                    value = unchecked((int)(uint)value);
                // Parameter names follow argument position, so the SQL must use @p0, @p1 and so on
                // in the same order as args; null binds as SQL NULL.
                cmd.Parameters.AddWithValue("@p" + i, value ?? DBNull.Value);
            }
            return cmd;
        }

        /// <summary>
        /// Returns the affected row count that SQLite reports.
        /// </summary>
        private int exec(string sql, params object[] args)
        {
            using (SQLiteCommand cmd = command(sql, args))
                return cmd.ExecuteNonQuery();
        }

        private object scalar(string sql, params object[] args)
        {
            using (SQLiteCommand cmd = command(sql, args))
            {
                object value = cmd.ExecuteScalar();
                // Both "no row" and a NULL value come back as null.
                return value is DBNull ? null : value;
            }
        }

        private DataTable query(string sql, params object[] args)
        {
            // A new untyped table, so its columns are exactly those of the result.
            DataTable table = new DataTable();
            fill(table, sql, args);
            return table;
        }

        private void fill(DataTable table, string sql, params object[] args)
        {
            using (SQLiteCommand cmd = command(sql, args))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
                adapter.Fill(table);
        }

        private static int intOf(object value)
        {
            // DBNull reads as 0; other values go through Convert, so a long that does not fit
            // throws OverflowException.
            return value is DBNull ? 0 : Convert.ToInt32(value);
        }

        private static string strOf(object value)
        {
            // DBNull reads as an empty string, and any non-string value fails the cast.
            return value is DBNull ? string.Empty : (string)value;
        }

        #endregion
    }
}
