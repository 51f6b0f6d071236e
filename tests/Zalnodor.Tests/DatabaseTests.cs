/*
 * Checks the library database object against a real SQLite file: songs, playlists, target devices,
 * smart-playlist rules and filtered snapshots. Each test instance creates a new schema in a
 * uniquely named temp file and opens it through the database object. Dispose closes and deletes
 * that file. AddSong inserts songs under one fixed managed directory. Scalar opens a separate
 * SQLite connection, so assertions read what was actually written to the file rather than the
 * object's in-memory tables.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using Xunit;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;

namespace Zalnodor.Tests
{
    public class DatabaseTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), "zalnodor_" + Guid.NewGuid().ToString("N") + ".db");
        private readonly IMasterDatabase2 _db;

        public DatabaseTests()
        {
            DatabaseUpdater.CreateDatabase(_path);
            _db = DatabaseObjectBuilder.CreateMasterDBObject2();
            _db.OpenDatabase(_path);
        }

        public void Dispose()
        {
            _db.CloseDatabase();
            File.Delete(_path);
        }

        private string AddSong(string name, string artist, string album, string encType)
        {
            // Every song gets genre Pop, year 2009, duration 200 and size 4000; file name,
            // extension and encoding come from encType, which the snapshot test uses to keep the
            // mp4 song out of the audio views.
            var info = new SongInfo
            {
                SONG_NAME = name, ARTIST_NAME = artist, ALBUM_NAME = album, GENRE_NAME = "Pop", YEAR = "2009",
                FILE_DIR = new ManagedFilePath("0000ABCD\\music\\"), FILE_NAME = name + "." + encType,
                FILE_EXT = encType, ENC_TYPE = encType, DURATION = 200, FILE_SIZE = 4000,
            };
            return _db.AddSong_NoEvent(0, info, (o, n) => true);
        }

        private object Scalar(string sql)
        {
            using (var cn = new SQLiteConnection("data source=" + _path))
            {
                cn.Open();
                using (var cmd = cn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    // Statements beginning with "select" return the first column of the first row,
                    // and SQLite counts come back as long, hence 0L in the asserts; any other
                    // statement returns the affected row count.
                    return sql.StartsWith("select") ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void SongsAreAddedFoundUpdatedAndDeleted()
        {
            // Duration 61 and a 3×2 picture let the round trip check both plain columns and the
            // stored image.
            var info = new SongInfo { SONG_NAME = "One", ARTIST_NAME = "A", FILE_DIR = new ManagedFilePath("0000ABCD\\m\\"), FILE_NAME = "one.mp3", ENC_TYPE = "mp3", DURATION = 61 };
            using (var bmp = new Bitmap(3, 2))
                info.PICT_ID = PictureContents.FromImage(bmp);
            string id = _db.AddSong_NoEvent(0, info, (o, n) => true);

            ISongInfo found = _db.FindSongByID(0, id);
            Assert.Equal("One", found.SONG_NAME);
            Assert.Equal(61, found.DURATION);
            Assert.Equal("0000ABCD\\m\\", found.FILE_DIR.ToString());
            // The picture is matched by UniqueID and then decoded again to confirm its 3×2 size.
            Assert.Equal(info.PICT_ID.UniqueID, found.PICT_ID.UniqueID);
            using (Bitmap art = found.PICT_ID.CreateBitmap())
                Assert.Equal(new Size(3, 2), art.Size);
            // An empty image payload decodes to null rather than a bitmap.
            Assert.Null(new PictureContents("image/png", new byte[0], 0, "").CreateBitmap());

            // 既にある曲: confirm が false なら書き換えない
            info.SONG_ID = id;
            info.SONG_NAME = "Changed";
            // With SONG_ID set, the existing song is matched; the callback returns false, so its
            // id comes back and the stored name stays "One".
            Assert.Equal(id, _db.AddSong_NoEvent(0, info, (o, n) => false));
            Assert.Equal("One", _db.FindSongByID(0, id).SONG_NAME);

            // The mask limits the update to artist and rating, so the "ignored" song name is never
            // written.
            _db.UpdateSongs(0, new[] { id }, UpdateSongsMask.ARTIST_NAME | UpdateSongsMask.USER_RATING,
                new SongInfo { ARTIST_NAME = "B", SONG_NAME = "ignored", USER_RATING = 4 });
            // Attribute 1001/0 with {5,1,300,2} shows up in the song row as _SOM_X 5 and _ANA_F 2,
            // with _AMG_TRK_STS 0.
            _db.SetSongAtt(id, 1001, 0, new[] { 5, 1, 300, 2 }, null);
            // The CREATED check accepts five minutes before to one minute after the current UTC
            // time.
            DataRow row = _db.GetTable("T_SONG_MASTER").Rows.Find(id);
            // 取込み日はライブラリの日時書式 (UTC) で書かれる
            Assert.InRange(Zalnodor.Utility.StringFunctions.ParseKMEDateTime((string)row["CREATED"]), DateTime.UtcNow.AddMinutes(-5), DateTime.UtcNow.AddMinutes(1));
            Assert.Equal("B", row["ARTIST_NAME"]);
            Assert.Equal("One", row["SONG_NAME"]);
            Assert.Equal(4, (int)row["USER_RATING"]);
            Assert.Equal(5, (int)row["_SOM_X"]);
            Assert.Equal(2, (int)row["_ANA_F"]);
            Assert.Equal(0, (int)row["_AMG_TRK_STS"]);
            // One attribute row for the song, which DeleteSongs below must remove along with the
            // song.
            Assert.Single(_db.GetSongAttTable().Select("SONG_ID='" + id + "'"));

            _db.DeleteSongs(0, new[] { id }, (i, n) => true);
            Assert.Null(_db.FindSongByID(0, id));
            Assert.Empty(_db.GetSongAttTable().Rows);
        }

        [Fact]
        public void PlaylistLifecycleEndsInCleanup()
        {
            // Two mp3 songs by A and one wma song by B; the indexes of this array are reused in
            // the expected playlist orders.
            string[] songs = { AddSong("s1", "A", "X", "mp3"), AddSong("s2", "A", "X", "mp3"), AddSong("s3", "B", "Y", "wma") };
            _db.AddNewPlaylist(7, "List", PlaylistContentsKind.Song);
            // A second playlist with the same name on the same target is rejected with
            // RecordExists even though its contents kind differs.
            var ex = Assert.Throws<MusicRecordException>(() => _db.AddNewPlaylist(7, "List", PlaylistContentsKind.Video));
            Assert.Equal(MusicRecordException.ErrorType.RecordExists, ex.errorType);

            _db.AddPlaylistSongs(7, "List", 0, songs, null);
            _db.RenamePlaylist(7, "List", "Renamed");
            // After the rename, the old name resolves to no ID.
            Assert.Null(_db.GetPlaylistID(7, "List"));
            _db.ReplacePlaylistSong(7, "Renamed", new[] { songs[2], songs[0], songs[1] });
            Assert.Equal(new[] { songs[2], songs[0], songs[1] }, _db.ReadPlaylistSong(7, "Renamed"));

            // The view lists the playlist in its current order, so view[0] is songs[2]; deleting
            // its LISTSONG_ID leaves songs[0] and songs[1].
            using (DataView view = _db.CreateCustomFilteredView(7, "Renamed", null, null))
                _db.DeletePlaylistSong(7, "Renamed", new[] { (int)view[0]["LISTSONG_ID"] });
            Assert.Equal(new[] { songs[0], songs[1] }, _db.ReadPlaylistSong(7, "Renamed"));

            string id = _db.GetPlaylistID(7, "Renamed");
            // Attribute 2001/1 with value 1 is mirrored into the playlist row as _CFD_ON 1.
            _db.SetPlaylistAtt(7, id, 2001, 1, new[] { 1 }, null);
            Assert.Equal(1, _db.GetPlaylistTableInfo(7, id, 2001, 1).INT_VALUE1);
            DataRow pl = _db.GetTable("T_PLAYLIST").Select("PLAYLIST_ID='" + id + "'")[0];
            Assert.Equal(1, (int)pl["_CFD_ON"]);

            // 同期日時の書き戻し (導出カラムを除く)
            pl["SYNCHRONIZED"] = "2010/01/01 00:00:00";
            // The table's own adapter writes the edited row back to the file, where Scalar reads
            // the stored text.
            _MasterDatabaseAccessor2.GetAdapter(_db, "T_PLAYLIST").Update(_db.GetTable("T_PLAYLIST"));
            Assert.Equal("2010/01/01 00:00:00", Scalar("select SYNCHRONIZED from T_PLAYLIST"));

            _db.DeletePlaylist(7, "Renamed");
            // The deleted playlist stays in the file with SYNC_ACTION 3, while the name list and
            // the in-memory table no longer show it.
            Assert.Equal(3, Scalar("select SYNC_ACTION from T_PLAYLIST"));
            Assert.Empty(_db.GetAllPlaylistNames(7, PlaylistContentsKind.All));
            Assert.Empty(_db.GetTable("T_PLAYLIST").Rows);

            // CleanupEvery で消え、曲と属性も消える
            _db.CloseDatabase();
            // The object is closed before CleanupEvery runs on the file path; afterwards none of
            // the three playlist tables has rows.
            DatabaseUpdater.CleanupEvery(_path);
            Assert.Equal(0L, Scalar("select count(*) from T_PLAYLIST"));
            Assert.Equal(0L, Scalar("select count(*) from T_PLAYLISTSONG"));
            Assert.Equal(0L, Scalar("select count(*) from T_PLAYLISTATT"));
            // Reopened so that Dispose can close it again.
            _db.OpenDatabase(_path);
        }

        [Fact]
        public void TargetsOfUnsupportedModelsAreDeletedAndReported()
        {
            // Serial strings are read as hexadecimal target IDs, e.g. "1234ABCD\\" becomes
            // 0x1234ABCD in ReadDevices.
            foreach (var pair in new[] { new { Serial = "1234ABCD\\", Model = "KME-VX2" }, new { Serial = "5678EF01\\", Model = "OLD-1" } })
            {
                ITargetDevice dev = StandardTargetDevice.CreateUSBDevice(pair.Model, new ManagedFilePath(pair.Serial), 100, null, FileMask.MP3);
                TargetExtendInfo info = default(TargetExtendInfo);
                info.ModelName = pair.Model;
                TargetExtendInfo.SetTargetExtendInfo(dev, info);
                _db.AddDevice(dev);
                // Each device gets playlist P, so the report can be checked to carry the playlists
                // of the deleted target.
                _db.AddNewPlaylist(dev.TargetID, "P", PlaylistContentsKind.Song);
            }

            var deleted = new List<TargetModel>();
            // Targets whose model is absent from the given USB model list are deleted and added to
            // deleted; here only the OLD-1 target goes.
            DatabaseUpdater.DeleteUnavailableTarget(_db, ModelBrowseForm.GetSOLBETORModels(ModelBrowseForm.DeviceType.USB), deleted);

            Assert.Equal(new uint[] { 0x1234ABCD }, _db.ReadDevices().Keys.ToArray());
            TargetModel gone = Assert.Single(deleted);
            Assert.Equal(0x5678EF01u, gone.ID);
            Assert.Equal("P", Assert.Single(gone.Playlists).Name);
        }

        [Fact]
        public void SmartPlaylistRuleOfAnAnalysedCategorySelectsTheSongsAnalysedIntoIt()
        {
            string calm = AddSong("Calm", "A", "X", "mp3"), amber = AddSong("Amber", "A", "X", "mp3");
            // The first values 4 and 5 are the analysed categories; the rule value "Calm" selects
            // only the song with 4.
            _db.SetSongAtt(calm, 1001, 0, new[] { 4, 0, 0, 2 }, null);
            _db.SetSongAtt(amber, 1001, 0, new[] { 5, 0, 0, 2 }, null);
            var prop = new SmartPlaylistProperty { UseRules = true };
            prop.Rules.Add(new SmartPlaylistRuleRecord { Target = SmartPlaylistTarget.AnalyzedResult, Value = "Calm" });
            var rows = _db.GetTable("T_SONG_MASTER").Rows.Cast<DataRow>();
            Assert.Equal(new[] { calm }, SmartPlaylistFunction.SelectSongs(prop, rows).Select(r => (string)r["SONG_ID"]));
        }

        [Fact]
        public void SmartPlaylistsWithAnUnknownAlgorithmAreDeletedAndReported()
        {
            ITargetDevice dev = StandardTargetDevice.CreateUSBDevice("Stick", new ManagedFilePath("1234ABCD\\"), 100, null, FileMask.MP3);
            _db.AddDevice(dev);
            foreach (var pair in new[] { new { Name = "Known", Value = "Calm,Upbeat" }, new { Name = "Unknown", Value = "Calm,Gone" } })
            {
                _db.AddNewPlaylist(dev.TargetID, pair.Name, PlaylistContentsKind.Song);
                var prop = new SmartPlaylistProperty();
                prop.Rules.Add(new SmartPlaylistRuleRecord { Target = SmartPlaylistTarget.AnalyzedResult, Value = pair.Value });
                // Attribute 2002/1 stores the serialized smart-playlist property as its string
                // value.
                _db.SetPlaylistAtt(dev.TargetID, _db.GetPlaylistID(dev.TargetID, pair.Name), 2002, 1, new[] { 0 }, new[] { SmartPlaylistFunction.ToString(prop) });
            }

            var deleted = new List<TargetModel>();
            // The playlist whose rule names "Gone" is removed and reported, while the one with
            // "Calm,Upbeat" stays.
            DatabaseUpdater.DeleteUnavailableDynamicPlaylist(_db, deleted);

            Assert.Equal(new[] { "Known" }, _db.GetAllPlaylistNames(dev.TargetID, PlaylistContentsKind.All).Values.ToArray());
            Assert.Equal("Unknown", Assert.Single(Assert.Single(deleted).Playlists).Name);
        }

        [Fact]
        public void DeviceIsStoredWithExtendedInfoAndDeleted()
        {
            ITargetDevice dev;
            // A size of 7633 and an icon made from a 4×4 bitmap are stored with the device.
            using (var bmp = new Bitmap(4, 4))
                dev = StandardTargetDevice.CreateUSBDevice("Stick", new ManagedFilePath("1234ABCD\\"), 7633, PictureContents.FromImage(bmp), FileMask.MP3 | FileMask.WMA);
            TargetExtendInfo info = default(TargetExtendInfo);
            info.ModelName = "KME-VX2";
            info.ModelType = "11JJN";
            info.EnableAlbumArt = true;
            // 5000000001 is above the 32-bit unsigned range, so reading it back checks that the
            // value is stored in 64 bits.
            info.AvailableAreaSize = 5000000001UL;
            // Sync_Store takes a version and a status; only the status 1 is asserted below.
            info.Sync_Store(new Version(1, 2, 3, 4), 1);
            TargetExtendInfo.SetTargetExtendInfo(dev, info);
            _db.AddDevice(dev);
            _db.AddNewPlaylist(dev.TargetID, "P", PlaylistContentsKind.Song);

            dev.TargetName = "Renamed";
            _db.UpdateDevice(dev);

            // A second database object reads the file on its own, so the checked values come from
            // storage, not from _db's memory.
            var other = DatabaseObjectBuilder.CreateMasterDBObject2();
            other.OpenDatabase(_path);
            ITargetDevice back = other.ReadDevices()[0x1234ABCD];
            Assert.NotNull(back.Icon.CreateBitmap());
            other.CloseDatabase();
            Assert.Equal("Renamed", back.TargetName);
            Assert.Equal(7633u, back.TargetSize);
            // The system folder is the serial path followed by zalnodor.dap.
            Assert.Equal("1234ABCD\\zalnodor.dap", back.SystemFolder.ToString());
            TargetExtendInfo readInfo = TargetExtendInfo.GetTargetExtendInfo(back);
            Assert.Equal("KME-VX2", readInfo.ModelName);
            Assert.True(readInfo.EnableAlbumArt);
            Assert.Equal(5000000001UL, readInfo.AvailableAreaSize);
            Assert.Equal(1, readInfo.Sync_Stat);
            // An unknown target ID returns null from the indexer.
            Assert.Null(_db.TargetDevices[42]);

            // 列挙しながら消せる (TargetDevices は写し)
            ITargetDictionary devices = _db.TargetDevices;
            foreach (uint id in devices.Keys)
                _db.DeleteDevice(devices[id]);
            Assert.Empty(_db.ReadDevices());
            // Deleting the device also removed its playlist P from the file.
            Assert.Equal(0L, Scalar("select count(*) from T_PLAYLIST"));
        }

        [Fact]
        public void SnapshotSelectsByTargetAndPlaylistWithFilterAndSearch()
        {
            string a1 = AddSong("Morning", "A", "X", "mp3");
            string a2 = AddSong("Evening", "A", "Y", "m4a");
            string b1 = AddSong("Night", "B", "Z", "flac");
            // Clip is mp4: the audio views below leave it out, and the video view returns only it.
            string v1 = AddSong("Clip", "B", "Z", "mp4");
            _db.AddNewPlaylist(9, "P", PlaylistContentsKind.Song);
            _db.AddPlaylistSongs(9, "P", 0, new[] { b1, a1 }, null);
            _db.AddNewPlaylist(9, "V", PlaylistContentsKind.Video);
            _db.AddPlaylistSongs(9, "V", 0, new[] { v1 }, null);

            ISongSnapshot snap = _db.CreateSnapshot();
            // Target 0 with an empty playlist name selects the whole library, here its three audio
            // songs.
            var select = new SongSelectParams { TargetDevice = 0, PlaylistName = "" };
            var filter = new SongFilterParams();
            _db.SelectSnapshot(snap, select, filter);
            Assert.Equal(3, snap.FilteredView.Count);
            Assert.Equal(new[] { "A", "B" }, snap.ArtistNames);

            filter.ArtistNames.Add("A");
            snap.Refresh(filter);
            // With the artist filter on A, only A's albums X and Y remain.
            Assert.Equal(new[] { "X", "Y" }, snap.AlbumNames);
            filter.SearchColumn = SearchColumn.SONG_NAME;
            // The lower-case keyword matches "Evening", and "Morning" does not contain "even", so
            // a single row is left.
            filter.SearchKeyword = "even";
            snap.Refresh(filter);
            Assert.Equal(a2, Assert.Single(CastRows(snap.FilteredView))["SONG_ID"]);

            filter.Clear();
            select.TargetDevice = 9;
            select.PlaylistName = "P";
            _db.SelectSnapshot(snap, select, filter);
            // Playlist entries keep the order they were added in, b1 then a1, and the second entry
            // has LISTSONG_ID 2.
            Assert.Equal(new[] { b1, a1 }, new[] { snap.FilteredView[0]["SONG_ID"], snap.FilteredView[1]["SONG_ID"] });
            Assert.Equal(2, (int)snap.FilteredView[1]["LISTSONG_ID"]);

            // A tab as the playlist name returns the target's video contents, here only v1.
            using (DataView videos = _db.CreateCustomFilteredView(9, "\t", null, null))
                Assert.Equal(v1, Assert.Single(CastRows(videos))["SONG_ID"]);
            // An empty name with artist B returns B's audio song b1 only.
            using (DataView songs = _db.CreateCustomFilteredView(9, "", new[] { "B" }, null))
                Assert.Equal(b1, Assert.Single(CastRows(songs))["SONG_ID"]);
            Assert.Equal(PlaylistContentsKind.Video, _db.GetPlaylistContentsKind(9, "V"));
            Assert.Equal(new[] { "P" }, _db.GetAllPlaylistNames(9, PlaylistContentsKind.Song).Values);
        }

        /// <summary>
        /// Enumerating a DataView yields DataRowView items; copying them into a list lets
        /// Assert.Single and indexing work on them.
        /// </summary>
        private static List<DataRowView> CastRows(DataView view)
        {
            var rows = new List<DataRowView>();
            foreach (DataRowView row in view)
                rows.Add(row);
            return rows;
        }
    }
}
