/*
 * Gathers shared column names, attribute IDs and flag sets for the music database, plus a typed
 * DataTable for the song master. The string constants are the literal column names used when
 * reading rows. The enums pin numeric IDs that appear in row filters, such as the one
 * WWNDataBuilder builds from EX_INFO_TYPE and ALBUM. T_SONG_MASTER turns a compact list of names
 * into typed columns.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// 楽曲ビューのカラム名
    /// </summary>
    public static class SongItemsColumnNames
    {
        public const string T_SONG_MASTER = "T_SONG_MASTER";
        public const string SONG_ID = "SONG_ID";
        public const string LISTSONG_ID = "LISTSONG_ID";
    }

    /// <summary>
    /// 情報テーブル (T_INFONATION) のカラム名
    /// </summary>
    public static class InfoItemsColumnNames
    {
        public const string ATT_ID = "ATT_ID";
        public const string ATT_SUB_ID = "ATT_SUB_ID";
        public const string KEY = "KEY";
        public const string STR_VALUE1 = "STR_VALUE1";
    }

    /// <summary>
    /// 属性テーブルのカラム名
    /// </summary>
    public static class MasterDatabaseDefines
    {
        public const string SONG_ID = "SONG_ID";
        public const string ATT_ID = "ATT_ID";
        public const string ATT_SUB_ID = "ATT_SUB_ID";
        public const string INT_VALUE1 = "INT_VALUE1";
        public const string INT_VALUE2 = "INT_VALUE2";
        public const string INT_VALUE3 = "INT_VALUE3";
        public const string INT_VALUE4 = "INT_VALUE4";
        public const string STR_VALUE1 = "STR_VALUE1";
        public const string STR_VALUE2 = "STR_VALUE2";
        public const string STR_VALUE3 = "STR_VALUE3";
        public const string STR_VALUE4 = "STR_VALUE4";
        public const string STR_VALUE5 = "STR_VALUE5";
    }

    /// <summary>
    /// 楽曲属性テーブル (T_SONGATT)
    /// </summary>
    public static class SongAttTableColumnName
    {
        /// <summary>
        /// INT_VALUE1..4 に入れる値を並べます。
        /// </summary>
        public static int[] MakeSongAttIntValue(int value1, int value2, int value3, int value4)
        {
            // Returns the four values in order, index 0 for INT_VALUE1 through index 3 for
            // INT_VALUE4.
            return new int[] { value1, value2, value3, value4 };
        }
    }

    /// <summary>
    /// 属性 ID
    /// </summary>
    public static class MusicDatabaseTags
    {
        /// <summary>
        /// WWNDataBuilder.FindAlbum filters T_INFONATION on ATT_ID 1004 with ATT_SUB_ID 1 (ALBUM)
        /// and the album ID as KEY.
        /// </summary>
        public enum AttributeType
        {
            /// <summary>楽曲情報検索で得たアルバム・アーティストの情報 (T_INFONATION, KEY = ID, STR_VALUE2 = 名前)</summary>
            EX_INFO_TYPE = 1004
        }

        public enum ExInfoAttributeSubType
        {
            ALBUM = 1,
            ARTIST = 2
        }
    }

    /// <summary>
    /// プレイリスト属性 ID
    /// </summary>
    public enum PlaylistAttributeType
    {
        /// <summary>
        /// The value is taken from a constant in PlaylistAttTableColumnName, so the enum and that
        /// constant cannot disagree; C# requires it to be an integral constant.
        /// </summary>
        CROSSFADE = PlaylistAttTableColumnName.CrossFade.ATT_ID
    }

    public enum PlaylistCrossfadeAttributeType
    {
        FADING_STATE = PlaylistAttTableColumnName.CrossFade.ATT_SUB_ID
    }

    public enum PlaylistAttribute
    {
        DynamicPlaylistModified = PlaylistAttTableColumnName.SmartPlaylist.ATT_ID
    }

    /// <summary>
    /// UpdateSongs で書き換えるカラム
    /// </summary>
    [Flags]
    public enum UpdateSongsMask
    {
        /// <summary>
        /// Each member is one bit, so masks combine with |, and None selects no column.
        /// </summary>
        None = 0,
        SONG_NAME = 0x0001,
        ARTIST_NAME = 0x0002,
        ALBUM_NAME = 0x0004,
        GENRE_NAME = 0x0008,
        ALBUM_TRACK = 0x0010,
        YEAR = 0x0020,
        PUBLISHER = 0x0040,
        COMPOSER_NAME = 0x0080,
        /// <summary>
        /// ForReCreate is 0x1000 | 0x00FF | 0x0400 | 0x0800 = 0x1CFF. The 0x00FF block covers
        /// SONG_NAME through COMPOSER_NAME and leaves out USER_RATING (0x0100) and PICT_ID
        /// (0x0200).
        /// </summary>
        USER_RATING = 0x0100,
        /// <summary>アルバムアート (values.PICT_ID を T_PICT に入れて参照する)</summary>
        PICT_ID = 0x0200,
        /// <summary>再取込みでのアルバムアート (PICT_ID と同じ)</summary>
        PicData = 0x0400,
        /// <summary>取込み日 (CREATED)</summary>
        InputDate = 0x0800,
        /// <summary>ファイルの情報 (フォルダ・形式・サイズ・時間など)</summary>
        FileInfo = 0x1000,
        /// <summary>再取込み: タグ (評価を除く)・アルバムアート・取込み日と、ファイルの情報</summary>
        ForReCreate = FileInfo | 0x00FF | PicData | InputDate
    }

    /// <summary>
    /// 曲一覧の "_1" カラムの状態ビット
    /// </summary>
    [Flags]
    public enum SONG_STATE
    {
        /// <summary>
        /// Bits combine with | as in UpdateSongsMask, and a value of 0 means the row carries none
        /// of the states.
        /// </summary>
        None = 0,
        /// <summary>ダイナミックプレイリストの曲</summary>
        DYNAMIC_PLAYLIST_SONG = 0x01
    }
}

namespace Zalnodor.Music.Database.DataTables
{
    using System.Data;

    /// <summary>
    /// T_SONG_MASTER (属性から導く _ カラム付き) の型付きテーブル
    /// </summary>
    public class T_SONG_MASTER : DataTable
    {
        /// <summary>
        /// Each entry is a column name, optionally suffixed :i for an int column; names without the
        /// suffix become string columns. The order here is the column order of the table.
        /// </summary>
        internal static readonly KeyValuePair<string, Type>[] ColumnDefs = makeDefs(
            "SONG_ID", "TARGET_ID:i", "SONG_NAME", "ARTIST_NAME", "ALBUM_NAME", "GENRE_NAME", "ALBUM_TRACK:i", "YEAR",
            "DURATION:i", "FILE_SIZE:i", "FILE_NAME", "IMPORT_FOLDER", "FILE_EXT", "ENC_TYPE", "BIT_RATE:i", "SAMPLE_RATE:i",
            "SAMPLE_BIT:i", "SAMPLE_CH:i", "PICT_ID", "USER_RATING:i", "PLAY_STATUS:i", "COMPOSER_NAME", "WRITER_NAME",
            "CONDUCTOR_NAME", "DESCRIPTION", "PUBLISHER", "FILE_CREATE_DATE", "CREATED", "MODIFIED", "SYNCHRONIZED",
            "_ANA_F:i", "_SOM_X:i", "_SOM_Y:i", "_SOM_STAT:i", "_ZAP_S:i", "_USR_ZAP_S:i", "_USR_ZAP_T:i",
            "_AMG_TRK_STS:i", "_AMG_TRK_STS_SORT:i", "_AMG_TRK_ID", "_AMG_ART_STS:i", "_AMG_ART_ID",
            "_AMG_ALB_STS:i", "_AMG_ALB_ID", "_AMG_INF_TRK_STS:i", "_AMG_INF_TRK_NAM",
            "_AMG_INF_ART_STS:i", "_AMG_INF_ART_NAM", "_AMG_INF_ALB_STS:i", "_AMG_INF_ALB_NAM");

        public T_SONG_MASTER()
            : base("T_SONG_MASTER")
        {
            foreach (KeyValuePair<string, Type> def in ColumnDefs)
                this.Columns.Add(def.Key, def.Value);
            // SONG_ID is a string column and the primary key, so adding a row whose SONG_ID is
            // null or already present throws.
            this.PrimaryKey = new DataColumn[] { this.Columns["SONG_ID"] };
        }

        /// <summary>
        /// Strips the two-character suffix when present: "DURATION:i" yields ("DURATION", int) and
        /// "SONG_NAME" yields ("SONG_NAME", string).
        /// </summary>
        private static KeyValuePair<string, Type>[] makeDefs(params string[] defs)
        {
            List<KeyValuePair<string, Type>> list = new List<KeyValuePair<string, Type>>();
            foreach (string def in defs)
            {
                bool isInt = def.EndsWith(":i");
                list.Add(new KeyValuePair<string, Type>(isInt ? def.Substring(0, def.Length - 2) : def, isInt ? typeof(int) : typeof(string)));
            }
            return list.ToArray();
        }
    }
}
