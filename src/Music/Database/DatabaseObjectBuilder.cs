/*
 * Supplies the master database object and the SQLite provider factory, and gives direct access to
 * the database's shared tables. GetTable hands back the database's cached DataTable, and
 * GetAdapter binds a table name to the database object so that AdapterSubset.Update writes that
 * table's changes back through it.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// マスターDB オブジェクトを作る
    /// </summary>
    public static class DatabaseObjectBuilder
    {
        /// <summary>
        /// Each call creates a new, unopened MasterDBObject3, so OpenDatabase must run before any
        /// table or query method is used.
        /// </summary>
        public static IMasterDatabase2 CreateMasterDBObject2()
        {
            return new MasterDBObject3();
        }

        /// <summary>
        /// SQLite のプロバイダ (接続文字列は "data source=パス")
        /// </summary>
        public static DbProviderFactory GetProviderFactory()
        {
            return SQLiteFactory.Instance;
        }
    }

    /// <summary>
    /// 基本カラムだけを書き戻すアダプタ (テーブルには _ で始まる導出カラムもある)
    /// </summary>
    public class AdapterSubset
    {
        private readonly MasterDBObject3 _db;
        private readonly string _tableName;

        internal AdapterSubset(MasterDBObject3 db, string tableName)
        {
            _db = db;
            _tableName = tableName;
        }

        public int Update(DataTable table)
        {
            return _db.UpdateTable(_tableName, table);
        }
    }

    /// <summary>
    /// マスターDB のテーブルを直接扱う
    /// </summary>
    public static class _MasterDatabaseAccessor2
    {
        /// <summary>
        /// 共有のテーブル (T_SONG_MASTER, T_PLAYLIST, T_DBATT, T_PICT …)
        /// </summary>
        public static DataTable GetTable(IMasterDatabase2 db, string tableName)
        {
            return db.GetTable(tableName);
        }

        public static AdapterSubset GetAdapter(IMasterDatabase2 db, string tableName)
        {
            // db must be a MasterDBObject3, because the cast throws InvalidCastException for any
            // other implementation.
            return new AdapterSubset((MasterDBObject3)db, tableName);
        }
    }
}
