/*
 * Declares the contract of the master database and the parameter and result types behind the song
 * list. A caller fills SongSelectParams to pick a target and a playlist, passes it to
 * SelectSnapshot to load an ISongSnapshot, and then narrows the result with SongFilterParams
 * through Refresh. PlaylistAttTableInfo carries one attribute row of five integer and five string
 * values. The SetSongAtt, SetInfoTableValue and SetPlaylistAtt methods take values of the same
 * shape as lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Zalnodor.Music.Types;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// 表示する曲の選択 (ターゲットとプレイリスト)
    /// </summary>
    public interface ISongSelectParams
    {
        /// <summary>
        /// In MasterDBObject3, 0 selects the library and any other value selects a registered
        /// device.
        /// </summary>
        uint TargetDevice { get; set; }
        /// <summary>"" = ターゲットの全曲, "\t" = 全動画, それ以外 = プレイリスト名</summary>
        string PlaylistName { get; set; }
    }

    public class SongSelectParams : ISongSelectParams
    {
        public SongSelectParams()
        {
            // Starts as an empty string rather than null, which selects all songs of the target.
            this.PlaylistName = string.Empty;
        }
        public uint TargetDevice { get; set; }
        public string PlaylistName { get; set; }
    }

    /// <summary>
    /// 選んだ曲の絞り込み (アーティスト・アルバム・検索)
    /// </summary>
    public interface ISongFilterParams
    {
        List<string> ArtistNames { get; }
        List<string> AlbumNames { get; }
        SearchColumn SearchColumn { get; set; }
        string SearchKeyword { get; set; }
        void Clear();
    }

    public class SongFilterParams : ISongFilterParams
    {
        /// <summary>
        /// Both lists are created once and exposed by reference, so callers add and remove names in
        /// place, and Clear empties them rather than replacing them.
        /// </summary>
        private readonly List<string> _artistNames = new List<string>();
        private readonly List<string> _albumNames = new List<string>();

        public List<string> ArtistNames { get { return _artistNames; } }
        public List<string> AlbumNames { get { return _albumNames; } }
        public SearchColumn SearchColumn { get; set; }
        public string SearchKeyword { get; set; }

        /// <summary>
        /// Resets to no narrowing: empty artist and album lists, no search column and a null
        /// keyword, which makeFilter in MasterDBObject3 turns into an empty RowFilter.
        /// </summary>
        public void Clear()
        {
            _artistNames.Clear();
            _albumNames.Clear();
            this.SearchColumn = SearchColumn.None;
            this.SearchKeyword = null;
        }
    }

    /// <summary>
    /// 画面に出す曲の写し
    /// </summary>
    public interface ISongSnapshot
    {
        /// <summary>選んだ曲すべて (T_SONG_MASTER のカラム順 + LISTSONG_ID, _1)</summary>
        DataTable SnapshotTable { get; }
        /// <summary>絞り込み後の曲</summary>
        DataView FilteredView { get; }
        /// <summary>選んだ曲のアーティスト名 (検索の絞り込み後、名前順)</summary>
        IList<string> ArtistNames { get; }
        /// <summary>選んだアーティストの曲のアルバム名 (名前順)</summary>
        IList<string> AlbumNames { get; }
        /// <summary>
        /// Rebuilds ArtistNames, AlbumNames and FilteredView from SnapshotTable, and a null filter
        /// removes all narrowing.
        /// </summary>
        void Refresh(ISongFilterParams filter);
    }

    public interface ISongSnapshotSelector
    {
        void SelectSnapshot(ISongSnapshot snapshot, ISongSelectParams select);
        /// <summary>
        /// Replaces the snapshot's rows with the songs picked by select and then narrows them with
        /// filter; the two-argument overload passes a null filter.
        /// </summary>
        void SelectSnapshot(ISongSnapshot snapshot, ISongSelectParams select, ISongFilterParams filter);
    }

    /// <summary>
    /// プレイリスト属性の 1 行
    /// </summary>
    public class PlaylistAttTableInfo
    {
        public int INT_VALUE1;
        public int INT_VALUE2;
        public int INT_VALUE3;
        public int INT_VALUE4;
        public int INT_VALUE5;
        public string STR_VALUE1 = string.Empty;
        public string STR_VALUE2 = string.Empty;
        public string STR_VALUE3 = string.Empty;
        public string STR_VALUE4 = string.Empty;
        public string STR_VALUE5 = string.Empty;

        /// <summary>
        /// Returns a new five-element array on each call, so writing into the returned list does
        /// not change the fields.
        /// </summary>
        public IList<int> IntValues
        {
            get { return new int[] { INT_VALUE1, INT_VALUE2, INT_VALUE3, INT_VALUE4, INT_VALUE5 }; }
        }

        /// <summary>
        /// Works like IntValues, and unset fields read as empty strings, not null.
        /// </summary>
        public IList<string> StrValues
        {
            get { return new string[] { STR_VALUE1, STR_VALUE2, STR_VALUE3, STR_VALUE4, STR_VALUE5 }; }
        }
    }

    /// <summary>
    /// マスターDB
    /// </summary>
    public interface IMasterDatabase2 : ISongSnapshotSelector
    {
        void OpenDatabase(string filePath);
        void CloseDatabase();
        void Close();
        void Vacuum();
        /// <summary>
        /// In MasterDBObject3, a nested call shares the outer transaction: the object it returns
        /// does nothing on Commit, Rollback or Dispose.
        /// </summary>
        IDbTransaction BeginTrans();
        /// <summary>DB を占有します。解放は Dispose。</summary>
        IDisposable Lock();
        /// <summary>占有できなければ null。</summary>
        IDisposable TryLock();

        /// <summary>
        /// Returns the same cached DataTable for a given name on every call, so a reload by the
        /// database is seen by everyone holding that table.
        /// </summary>
        DataTable GetTable(string tableName);
        DataTable GetSongAttTable();
        DataTable GetInfoTable();
        DataTable GetPlaylistAttTable();
        /// <summary>intValues, strValues が共に null なら行を消します。</summary>
        void SetSongAtt(string songID, int attID, int subID, IList<int> intValues, IList<string> strValues);
        void SetInfoTableValue(int attID, int subID, string key, IList<int> intValues, IList<string> strValues);

        /// <summary>
        /// Builds a new table on each call, so the returned view does not follow later database
        /// changes.
        /// </summary>
        DataView CreateCustomFilteredView(uint targetID, string playlistName, string[] artistNames, string[] albumNames);
        ISongInfo FindSongByID(uint targetID, string songID);
        void UpdateSongs(uint targetID, IList<string> songIDs, UpdateSongsMask mask, ISongInfo values);
        void DeleteSongs(uint targetID, IList<string> songIDs, FunctionDelegate<bool, int, int> progress);
        /// <summary>
        /// Returns the SONG_ID that was used; confirmOverwrite receives the stored song first and
        /// the new one second.
        /// </summary>
        string AddSong_NoEvent(uint targetID, ISongInfo info, FunctionDelegate<bool, ISongInfo, ISongInfo> confirmOverwrite);
        IDictionary<string, DateTime> GetFileDateTimeDictionary(ICollection<string> songIDs);
        IList<string> ReadWatchFolders();
        /// <summary>監視フォルダをこの一覧に置き換えます。</summary>
        void WriteWatchFolders(IList<string> folders);

        Dictionary<string, string> GetAllPlaylistNames(uint targetID, PlaylistContentsKind kind);
        /// <summary>
        /// Returns null when no undeleted playlist has that name; AddNewPlaylist and RenamePlaylist
        /// keep names unique per target.
        /// </summary>
        string GetPlaylistID(uint targetID, string playlistName);
        string GetPlaylistName(uint targetID, string playlistID);
        PlaylistContentsKind GetPlaylistContentsKind(uint targetID, string playlistName);
        void AddNewPlaylist(uint targetID, string playlistName, PlaylistContentsKind kind);
        void CopyPlaylist(uint toTargetID, uint fromTargetID, string playlistName);
        void RenamePlaylist(uint targetID, string oldName, string newName);
        void DeletePlaylist(uint targetID, string playlistName);
        PlaylistAttTableInfo GetPlaylistTableInfo(uint targetID, string playlistID, int attID, int subID);
        void SetPlaylistAtt(uint targetID, string playlistID, int attID, int subID, IList<int> intValues, IList<string> strValues);
        IList<string> ReadPlaylistSong(uint targetID, string playlistName);
        void AddPlaylistSongs(uint targetID, string playlistName, uint srcTargetID, IList<string> songIDs, IList<int> srcListSongIDs);
        void ReplacePlaylistSong(uint targetID, string playlistName, IList<string> songIDs);
        void DeletePlaylistSong(uint targetID, string playlistName, IList<int> listSongIDs);
        IList<IPictureContents> ReadPictureList(uint targetID, string name);
        /// <summary>スライドショーの画像をこの一覧 (この順) に置き換えます。</summary>
        void WritePictureList(uint targetID, string name, IList<IPictureContents> pictures);

        /// <summary>
        /// A copy of the registered targets, keyed by target ID.
        /// </summary>
        ITargetDictionary TargetDevices { get; }
        ITargetDictionary ReadDevices();
        void AddDevice(ITargetDevice device);
        void UpdateDevice(ITargetDevice device);
        void DeleteDevice(ITargetDevice device);

        /// <summary>
        /// Returns an empty snapshot, which SelectSnapshot then fills.
        /// </summary>
        ISongSnapshot CreateSnapshot();
    }
}
