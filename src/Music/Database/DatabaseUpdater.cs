/*
 * Keeps the music database files in shape: it copies a database or creates an empty one from an
 * embedded template, removes devices whose model is not available, removes dynamic playlists whose
 * rules name unknown analysis algorithms, and finally purges playlists flagged for deletion. The
 * two delete methods add what they remove to a caller-supplied list of TargetModel objects, each
 * carrying its removed playlists. DeleteUnavailableTarget can fill that list first, and
 * DeleteUnavailableDynamicPlaylist then adds to the existing entries. Both delete methods work
 * inside a dbMaster transaction, while CleanupEvery opens its own connection to a database file.
 * DBFormatVersion parses and compares dotted four-part version strings.
 */
using System;
using System.Data;

namespace Zalnodor.Music.Database
{
    using System.Data.Common;
    using System.IO;

    using Zalnodor.Music.Types;
    using Zalnodor.Properties;
    using Zalnodor.Utility;
    using System.Collections.Generic;

    public static partial class DatabaseUpdater
    {
        #region -- Delete --

        /// <summary>
        /// Marks a removed device through IDeleted, so entries in the result list can be told apart
        /// from targets that remain but lost playlists.
        /// </summary>
        private class DeletedTarget : TargetModel, IDeleted
        {
            public DeletedTarget(uint targetID, string targetName, TargetModel.EnumKind targetKind)
                : base(targetID, targetName, targetKind)
            { }
        }

        /// <summary>
        /// Marks a playlist model as removed, either with its device or because its smart rules
        /// were rejected.
        /// </summary>
        private class DeletedPlaylist : PlaylistModel, IDeleted
        {
            public DeletedPlaylist(string playlistID, string playlistName, PlaylistModel.EnumKind playlistKind)
                : base(playlistID, playlistName, playlistKind)
            { }
        }

        /// <summary>
        /// Composite dictionary key for one playlist on one target, used to queue each playlist for
        /// deletion only once.
        /// </summary>
        private class PlaylistKey
        {
            public uint TargetID;
            public string PlaylistID;
            public PlaylistKey(uint targetID, string playlistID)
            {
                this.TargetID = targetID;
                this.PlaylistID = playlistID;
            }
            public override bool Equals(object obj)
            {
                PlaylistKey otherPlaylistKey = obj as PlaylistKey;
                if (otherPlaylistKey == null)
                    return false;
                return GetHashCode() == otherPlaylistKey.GetHashCode();
            }
            /// <summary>
            /// Hashes the text "{target as 8 hex digits}-{playlist id}". For example, target 26 and
            /// playlist "P1" give "0000001A-P1". Equals compares only these hash codes.
            /// </summary>
            public override int GetHashCode()
            {
                return string.Format("{0:X8}-{1}", this.TargetID, this.PlaylistID).GetHashCode();
            }
        }

        #endregion


        //--------------------------------------------------------
        #region Internal Methods

        private static void assertFileExists(string filePath)
        {
            if (!File.Exists(filePath))
            {
                // This exception is built only to get the framework's default message, so the one
                // actually thrown carries that message plus the missing path.
                var fnfex = new FileNotFoundException();
                throw new FileNotFoundException(fnfex.Message, filePath);
            }
        }

        #endregion

        //--------------------------------------------------------
        #region Public Methods

        public static void CopyDatabase(string fileFrom, string fileTo)
        {
            // The source must exist. The destination directory is created if needed, and an
            // existing destination file is replaced because overwrite is true.
            assertFileExists(fileFrom);

            string dirTo = Path.GetDirectoryName(fileTo);
            if (!Directory.Exists(dirTo))
                Directory.CreateDirectory(dirTo);

            File.Copy(fileFrom, fileTo, true);
        }

        public static void CreateDatabase(string filePath)
        {
            string dirTo = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dirTo))
                Directory.CreateDirectory(dirTo);

            // Writes the embedded empty database template, replacing any file already at that
            // path.
            File.WriteAllBytes(filePath, Resources.empty_zalnodor_db);
        }

        /// <summary>
        /// Lazy iterator, so the dbMaster queries run only while the caller enumerates. Each
        /// playlist name from the dictionary's values is looked up again to get its ID.
        /// </summary>
        private static IEnumerable<PlaylistModel> EnumPlaylists(
            IMasterDatabase2 dbMaster,
            uint targetID,
            PlaylistContentsKind contKind
            )
        {
            Dictionary<string, string> dictPlaylist = dbMaster.GetAllPlaylistNames(targetID, contKind);
            foreach (string playlistName in dictPlaylist.Keys)
            {
                string name = dictPlaylist[playlistName];
                string id = dbMaster.GetPlaylistID(targetID, name);

                PlaylistModel.EnumKind kind = PlaylistModel.EnumKind.Static;
                // A smart-playlist attribute row is checked first, so a playlist that has both
                // smart and crossfade rows counts as Dynamic. With neither, it stays Static.
                if (dbMaster.GetPlaylistTableInfo(targetID, id, PlaylistAttTableColumnName.SmartPlaylist.ATT_ID, PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID) != null)
                    kind = PlaylistModel.EnumKind.Dynamic;
                else if (dbMaster.GetPlaylistTableInfo(targetID, id, PlaylistAttTableColumnName.CrossFade.ATT_ID, PlaylistAttTableColumnName.CrossFade.ATT_SUB_ID) != null)
                    kind = PlaylistModel.EnumKind.Crossfade;

                yield return new DeletedPlaylist(id, name, kind);
            }
            yield break;
        }

        /// <summary>
        /// 使用できないデバイスを削除する
        /// </summary>
        public static void DeleteUnavailableTarget(
            IMasterDatabase2 dbMaster,
            SOLBETORModel[] availableTarget,
            IList<TargetModel> deletedInfo
            )
        {
            // 使用できるモデル名リスト
            Dictionary<string, object> availableModelNames = new Dictionary<string, object>();
            // The dictionary serves as a set of model names. Repeated names are skipped, and the
            // value 0 has no meaning.
            foreach (SOLBETORModel solbetor in availableTarget)
            {
                if( !availableModelNames.ContainsKey(solbetor.ModelName) )
                    availableModelNames.Add(solbetor.ModelName, 0);
            }

            // Target ID リスト
            ITargetDictionary targets = dbMaster.TargetDevices;

            // 削除処理
            using(IDbTransaction tras = dbMaster.BeginTrans())
            {
                foreach (uint id in targets.Keys)
                {
                    ITargetDevice target = targets[id];
                    TargetExtendInfo extendInfo = TargetExtendInfo.GetTargetExtendInfo(target);
                    // A target is removed when it has no model name or its model is not in the
                    // set. An empty availableTarget array therefore removes every target.
                    if ( string.IsNullOrEmpty(extendInfo.ModelName) || ! availableModelNames.ContainsKey(extendInfo.ModelName) )
                    {
                        TargetModel.EnumKind kind = TargetModel.EnumKind.USB;
                        if (target is ICDRDevice) kind = TargetModel.EnumKind.CD;

                        string targetName;
                        // With a model name the label reads like "Player (ABC)". Without one, the
                        // resource text for an unspecified model is appended after a space.
                        if (!string.IsNullOrEmpty(extendInfo.ModelName))
                            targetName = string.Format("{0} ({1})", target.TargetName, extendInfo.ModelName);
                        else
                            targetName = string.Format("{0} {1}", target.TargetName, Resources.String_ModelName_NotSpecified);

                        DeletedTarget deletedTarget = new DeletedTarget(id, targetName, kind);
                        deletedTarget.Icon = target.Icon;
                        // The lazy enumeration runs here, before DeleteDevice, so the device's
                        // song playlists are read while they still exist.
                        foreach( PlaylistModel model in EnumPlaylists(dbMaster, id, PlaylistContentsKind.Song) )
                            deletedTarget.Playlists.Add(model);
                        deletedInfo.Add(deletedTarget);

                        dbMaster.DeleteDevice(target);
                    }
                }
                // Every device removal shares one transaction. If an exception escapes the loop,
                // Commit is never reached.
                tras.Commit();
            }
        }


        /// <summary>
        /// 不明なアルゴリズムを持った動的プレイリストを削除する
        /// </summary>
        /// <param name="dbMaster">DBマスター</param>
        /// <param name="deletedPlaylistsTarget">削除したプレイリストが属していたデバイスの情報</param>
        public static void DeleteUnavailableDynamicPlaylist(
            IMasterDatabase2 dbMaster,
            IList<TargetModel> deletedPlaylistsTarget
            )
        {
            // 作成可能なアルゴリズム名リスト
            var availableModelNames = new Dictionary<string, int>
            {
                { SmartPlaylistSelectableValue.Silent    .ToString(), 0 },
                { SmartPlaylistSelectableValue.Simple    .ToString(), 0 },
                { SmartPlaylistSelectableValue.Velvety   .ToString(), 0 },
                { SmartPlaylistSelectableValue.Calm      .ToString(), 0 },
                { SmartPlaylistSelectableValue.Amber     .ToString(), 0 },
                { SmartPlaylistSelectableValue.Orthodox  .ToString(), 0 },
                { SmartPlaylistSelectableValue.Upbeat    .ToString(), 0 },
                { SmartPlaylistSelectableValue.Drift     .ToString(), 0 },
                { SmartPlaylistSelectableValue.Urban     .ToString(), 0 },
                { SmartPlaylistSelectableValue.Sync      .ToString(), 0 },
                { SmartPlaylistSelectableValue.Sledge    .ToString(), 0 },
                { SmartPlaylistSelectableValue.Powerful  .ToString(), 0 },
                { SmartPlaylistSelectableValue.Crazy     .ToString(), 0 },
            };

            // 削除されるプレイリストハッシュ
            var deletePlaylistKeys = new Dictionary<PlaylistKey, int>();

            // 削除されたターゲットの一覧
            Dictionary<uint, TargetModel> deletedTargets = new Dictionary<uint, TargetModel>();
            // Targets already reported, for example by DeleteUnavailableTarget, are indexed by ID
            // so their removed playlists are attached to the same model. On repeated IDs the first
            // entry wins.
            foreach (TargetModel m in deletedPlaylistsTarget)
            {
                if (!deletedTargets.ContainsKey(m.ID))
                    deletedTargets.Add(m.ID, m);
            }

            // 動的プレイリストの属性テーブル内を検索し、作成可能なアルゴリズムで作成されていないものを発見する
            DataTable tbl = dbMaster.GetPlaylistAttTable();
            // Picks the smart-playlist attribute rows that belong to a real target (TARGET_ID
            // other than 0), sorted by TARGET_ID and then PLAYLIST_ID.
            DataRow[] rows = tbl.Select(
                    string.Format(
                        "{0}={1} and {2}={3} and {4}<>{5}",
                            "ATT_ID", PlaylistAttTableColumnName.SmartPlaylist.ATT_ID,
                            "ATT_SUB_ID", PlaylistAttTableColumnName.SmartPlaylist.ATT_SUB_ID,
                            "TARGET_ID", 0
                        ),
                    string.Format(
                        "{0}, {1}",
                            "TARGET_ID",
                            "PLAYLIST_ID"
                        )
                    );
            foreach (DataRow row in rows)
            {
                // The column holds a boxed int, so it must be unboxed as int before converting.
                // Unboxing straight to uint would throw InvalidCastException.
                uint targetID = (uint)(int)row["TARGET_ID"];
                string playlistID = (string)row["PLAYLIST_ID"];
                string playlistText = (string)row["STR_VALUE1"];

                try
                {
                    SmartPlaylistProperty prop = SmartPlaylistFunction.FromString((string)row["STR_VALUE1"]);
                    foreach (SmartPlaylistRuleRecord rule in prop.Rules)
                    {
                        // Only AnalyzedResult rules are checked. Their value is a comma-separated
                        // list of algorithm names, and each name must match an enum name exactly
                        // with no trimming. "Calm,Urban" passes, while "Calm,Foo" or "Calm, Urban"
                        // flags the playlist. An empty value flags nothing.
                        if (rule.Target == SmartPlaylistTarget.AnalyzedResult)
                        {
                            bool invalidModelname = false;
                            if (!string.IsNullOrEmpty(rule.Value))
                            {
                                foreach (string ruleValue in rule.Value.Split(','))
                                {
                                    if (!availableModelNames.ContainsKey(ruleValue))
                                    {
                                        invalidModelname = true;
                                        break;
                                    }
                                }
                            }

                            // 設定不可のアルゴリズムが含まれていれば削除対象とする
                            if (invalidModelname)
                            {
                                // A playlist can have several failing rules or rows, but the key
                                // check queues it only once.
                                var key = new PlaylistKey(targetID, playlistID);
                                if (!deletePlaylistKeys.ContainsKey(key))
                                    deletePlaylistKeys.Add(key, 0);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while parsing or checking a row is logged, and the playlist is
                    // queued for deletion regardless.
                    ExceptionLog.Write(ex, "DeleteUnavailableDynamicPlaylist");

                    // パースエラーした場合は無条件に削除対象とする
                    PlaylistKey key = new PlaylistKey(targetID, playlistID);
                    if (!deletePlaylistKeys.ContainsKey(key))
                        deletePlaylistKeys.Add(key, 0);
                }
            }

            // プレイリスト削除
            using (IDbTransaction trans = dbMaster.BeginTrans())
            {
                foreach (PlaylistKey key in deletePlaylistKeys.Keys)
                {
                    // プレイリスト名は基本テーブル削除されると取得できないので今のうちに取得しておく
                    string name = dbMaster.GetPlaylistName(key.TargetID, key.PlaylistID);

                    // ターゲットモデル作成（dbMaster.GetDeviceListでは使用できないターゲット（＝使用できないモデル）が表示できないため）
                    PlaylistModel delPlaylist = new DeletedPlaylist(key.PlaylistID, name, PlaylistModel.EnumKind.Dynamic);
                    // The device itself is not being deleted, so a plain TargetModel without the
                    // IDeleted marker is built from the live device and also appended to the
                    // caller's list.
                    if (!deletedTargets.ContainsKey(key.TargetID))
                    {
                        ITargetDevice target = dbMaster.TargetDevices[key.TargetID];
                        TargetModel solbetorTarget = new TargetModel(
                                key.TargetID,
                                target.TargetName,
                                (target is ICDRDevice) ? TargetModel.EnumKind.CD : TargetModel.EnumKind.USB
                            );
                        solbetorTarget.Icon = target.Icon;
                        deletedTargets.Add(key.TargetID, solbetorTarget);
                        deletedPlaylistsTarget.Add(solbetorTarget);
                    }
                    deletedTargets[key.TargetID].Playlists.Add(delPlaylist);

                    // この中で削除フラグ（SYNC_ACTION）＝３をセットする
                    dbMaster.DeletePlaylist(key.TargetID, name);
                }
                // All playlist deletions commit together after the loop.
                trans.Commit();
            }
        }
        #endregion

        //--------------------------------------------------------
        #region CleanupEvery

        // 最小構成に仕上げる
        public static void CleanupEvery(string fileSOLBETOR3)
        {
            // Runs outside dbMaster on a fresh provider connection to the given file, using a
            // "data source=path" connection string.
            assertFileExists(fileSOLBETOR3);
            
            DbProviderFactory providerFactory = DatabaseObjectBuilder.GetProviderFactory();
            using (DbConnection cn = providerFactory.CreateConnection())
            {
                cn.ConnectionString = string.Format("data source={0}", fileSOLBETOR3);
                cn.Open();

                using (DbTransaction ctx = cn.BeginTransaction())
                {
                    using (DbCommand cmd = cn.CreateCommand())
                    {
                        // The statements run in array order inside one transaction, reusing a
                        // single command object.
                        foreach (string sql in _CleanupEvery_SQL)
                        {
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    ctx.Commit();
                }
            }
        }

        /// <summary>
        /// Order matters here. Rows flagged 3 are deleted first, and then every remaining
        /// SYNC_ACTION is reset to 0. Swapping the two statements would reset the flag to 0 before
        /// the delete and keep those rows.
        /// </summary>
        private static string[] _CleanupEvery_SQL = new string[]
        {
            "delete from T_PLAYLIST where SYNC_ACTION = 3 ;",
            "update T_PLAYLIST set SYNC_ACTION = 0 where SYNC_ACTION <> 0;",
        };

        #endregion

        //--------------------------------------------------------
        #region DBFormatVersion

        public class DBFormatVersion
        {
            /// <summary>
            /// Major, minor, build and revision. Any part missing from the parsed string stays 0.
            /// </summary>
            private int[] _version = new int[4];
            private string _productType = string.Empty;

            public DBFormatVersion()
                : this("0", string.Empty)
            { }
            public DBFormatVersion(string fullVersion)
                : this(fullVersion, string.Empty)
            { }
            /// <summary>
            /// Throws ApplicationException when the version text fails to parse. A null or empty
            /// productType keeps the empty string.
            /// </summary>
            public DBFormatVersion(string fullVersion, string productType)
            {
                if (!CovertToInteger(fullVersion, out _version))
                {
                    throw new ApplicationException(
                            string.Format("Database Format Version Error [{0}]", fullVersion)
                        );
                }

                if (!string.IsNullOrEmpty(productType))
                    _productType = productType;
            }

            public int Major { get { return _version[0]; } }
            public int Minor { get { return _version[1]; } }
            public int Build { get { return _version[2]; } }
            public int Revision { get { return _version[3]; } }
            public string FullVersion { get { return CreateVersionString(_version[0], _version[1], _version[2], _version[3]); } }
            public string ProductType { get { return _productType; } }

            public int CompareTo(string compareVersion)
            {
                int[] v = new int[4];
                if (!CovertToInteger(compareVersion, out v))
                    throw new ArgumentException();
                for (int i = 0; i < v.Length; i++)
                {
                    int result = _version[i].CompareTo(v[i]);
                    if (result != 0)
                        return result;
                }
                return 0;
            }

            private string CreateVersionString(int major, int minor, int build, int revision)
            {
                return string.Format("{0}.{1}.{2}.{3}", major, minor, build, revision);
            }
            /// <summary>
            /// Fails on null or empty text or on any part that is not an integer, such as "3.a" or
            /// the empty part in "3..1". Parts past the fourth are ignored, so "1.2.3.4.5" reads as
            /// 1.2.3.4.
            /// </summary>
            private bool CovertToInteger(string fullVersion, out int[] versions)
            {
                versions = new int[4];
                if (string.IsNullOrEmpty(fullVersion))
                    return false;
                string[] vtmp = fullVersion.Split('.');
                if (versions == null)
                    return false;

                for (int i = 0; i < vtmp.Length && i < versions.Length; i++)
                {
                    if (!int.TryParse(vtmp[i], out versions[i]))
                        return false;
                }
                return true;
            }
        }
        #endregion
    }
}
