/*
 * Declares the enums and records that make up smart playlist settings, which SmartPlaylistFunction
 * serializes and evaluates. Member names are stored as text in the XML, and several also serve as
 * DataRow column names, so renaming one affects both saved settings and column lookups.
 */
using System.Collections.Generic;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// 曲数・容量の制限の種類
    /// </summary>
    public enum SmartPlaylistLimitType
    {
        None,
        Songs,
        MegaBytes,
        GigaBytes
    }

    /// <summary>
    /// 並び順の対象項目
    /// </summary>
    public enum SmartPlaylistSortOrderType
    {
        /// <summary>
        /// Every member except Random is used verbatim as the sort column name.
        /// </summary>
        Random,
        SONG_NAME,
        ARTIST_NAME,
        ALBUM_NAME,
        GENRE_NAME,
        YEAR,
        USER_RATING,
        CREATED
    }

    /// <summary>
    /// 条件の比較方法
    /// </summary>
    public enum SmartPlaylistOperatorType
    {
        Equal,
        NotEqual,
        Contains,
        Bigger,
        Smaller
    }

    /// <summary>
    /// 日付条件の単位 (日付を条件にするときのみ)
    /// </summary>
    public enum SmartPlaylistDateUnit
    {
        /// <summary>
        /// Because None is the only member, any other DateUnit name in saved XML fails to parse.
        /// </summary>
        None
    }

    /// <summary>
    /// 条件の対象項目 (AnalyzedResult 以外は T_SONG_MASTER のカラム名)
    /// </summary>
    public enum SmartPlaylistTarget
    {
        /// <summary>
        /// These names are used as DataRow column names when a rule is evaluated, except
        /// AnalyzedResult, which is handled by its own branch.
        /// </summary>
        ARTIST_NAME,
        ALBUM_NAME,
        GENRE_NAME,
        PUBLISHER,
        WRITER_NAME,
        COMPOSER_NAME,
        ALBUM_TRACK,
        YEAR,
        USER_RATING,
        SYNCHRONIZED,
        /// <summary>解析結果のカテゴリ (値は SmartPlaylistSelectableValue の名前をカンマ区切り)</summary>
        AnalyzedResult
    }

    /// <summary>
    /// 解析結果の条件に選べるカテゴリ (_SOM_X の値の順)
    /// </summary>
    public enum SmartPlaylistSelectableValue
    {
        /// <summary>
        /// A rule value lists these names joined by commas, and each name is compared exactly with
        /// the name of the row's category enum value.
        /// </summary>
        Silent,
        Simple,
        Velvety,
        Calm,
        Amber,
        Orthodox,
        Upbeat,
        Drift,
        Urban,
        Sync,
        Sledge,
        Powerful,
        Crazy
    }

    /// <summary>
    /// 条件 1 行
    /// </summary>
    public class SmartPlaylistRuleRecord
    {
        public SmartPlaylistTarget Target;
        public SmartPlaylistOperatorType Operator;
        /// <summary>
        /// Value defaults to empty so a new rule serializes without a null, and UseCondition
        /// defaults to true so a new rule is active.
        /// </summary>
        public string Value = string.Empty;
        public SmartPlaylistDateUnit DateUnit;
        public int RandomSeed;
        public bool UseCondition = true;
    }

    /// <summary>
    /// スマートプレイリストの設定 (プレイリスト属性 2002/1 の STR_VALUE1 に XML で保存)
    /// </summary>
    public class SmartPlaylistProperty
    {
        /// <summary>true: すべての条件に一致, false: いずれかに一致</summary>
        public bool AndMatch = true;
        public bool AutoUpdate;
        /// <summary>制限を使う</summary>
        public bool ExceedLimit;
        public SmartPlaylistLimitType LimitType;
        /// <summary>
        /// Read according to LimitType: a song count for Songs, megabytes for MegaBytes and
        /// gigabytes for GigaBytes.
        /// </summary>
        public int LimitValue;
        /// <summary>
        /// Seeds the shuffle when SortOrder is Random, so the same seed over the same matching rows
        /// gives the same order.
        /// </summary>
        public int RandomSeed;
        public SmartPlaylistSortOrderType SortOrder;
        public bool SortOrderReverce;
        public bool UseRules;
        /// <summary>
        /// Readonly only fixes the reference; FromString fills this list in place.
        /// </summary>
        public readonly List<SmartPlaylistRuleRecord> Rules = new List<SmartPlaylistRuleRecord>();
    }
}
