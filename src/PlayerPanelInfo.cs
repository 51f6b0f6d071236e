/*
 * Holds the state of one track shown in a player panel: identifiers, file path, duration, two
 * impression values and chorus (zap) timing, plus its place in a playlist. Every property is a
 * plain read-write wrapper over a private field, except IsReady, which is derived from SongID. The
 * Category and Description attributes from System.ComponentModel group all properties under one
 * heading for tools such as a property grid that read them. No setter validates or links values,
 * so callers keep related properties consistent themselves.
 */
using System;
using System.ComponentModel;

namespace Zalnodor
{
    /// <summary>
    /// プレーヤパネルの情報
    /// </summary>
    public class PlayerPanelInfo
    {
        // 楽曲情報

        /// <summary>
        /// ソングIDの取得/設定
        /// </summary>
        [Category("楽曲情報")]
        [Description("ソングIDを指定します。")]
        public string SongID
        {
            // Setting this to any non-null string, including an empty one, makes IsReady true;
            // setting null makes it false again.
            get { return _songId; }
            set { _songId = value; }
        }

        /// <summary>
        /// ターゲットIDの取得/設定
        /// </summary>
        [Category("楽曲情報")]
        [Description("ターゲットIDを指定します。")]
        public UInt32 TargetID
        {
            get { return _targetId; }
            set { _targetId = value; }
        }

        /// <summary>
        /// マスタソングIDの取得/設定
        /// </summary>
        [Category("楽曲情報")]
        [Description("マスタソングIDを指定します。")]
        public string MasterSongID
        {
            get { return _masterSongId; }
            set { _masterSongId = value; }
        }

        /// <summary>
        /// 楽曲情報が設定されているかを取得
        /// </summary>
        [Category("楽曲情報")]
        [Description("楽曲情報が設定されているかを取得します。")]
        public bool IsReady
        {
            get
            {
                // Only SongID is checked; TargetID, FilePath and the others may still hold their
                // defaults when this returns true.
                if (_songId != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// サビ開始位置が設定されているか
        /// </summary>
        [Category("楽曲情報")]
        [Description("サビ開始位置が設定されているかを取得/設定します。")]
        public bool IsZapReady
        {
            // Set by callers independently; assigning ZapTime does not change this flag.
            get { return _zapReady; }
            set { _zapReady = value; }
        }

        /// <summary>
        /// ファイルパスを取得/設定
        /// </summary>
        [Category("楽曲情報")]
        [Description("ファイルパスを取得/設定します。")]
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        /// <summary>
        /// 再生時間を取得/設定
        /// </summary>
        [Category("楽曲情報")]
        [Description("再生時間を取得/設定します。")]
        public int Duration
        {
            // No unit is fixed here; the value is stored as given and starts at 0.
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// 印象値X
        /// </summary>
        [Category("楽曲情報")]
        [Description("印象値Xを取得/設定します。")]
        public int ValueX
        {
            get { return _valueX; }
            set { _valueX = value; }
        }

        /// <summary>
        /// 印象値Y
        /// </summary>
        [Category("楽曲情報")]
        [Description("印象値Yを取得/設定します。")]
        public int ValueY
        {
            get { return _valueY; }
            set { _valueY = value; }
        }

        /// <summary>
        /// サビ位置を取得/設定
        /// </summary>
        [Category("楽曲情報")]
        [Description("サビ位置を取得/設定します。")]
        public int ZapTime
        {
            // Stored separately from OriginalZapTime; nothing here copies one into the other, so
            // callers must set both.
            get { return _zapTime; }
            set { _zapTime = value; }
        }

        /// <summary>
        /// オリジナルのサビ位置を取得/設定
        /// </summary>
        [Category("楽曲情報")]
        [Description("オリジナルのサビ位置を取得/設定します。")]
        public int OriginalZapTime
        {
            get { return _originalZapTime; }
            set { _originalZapTime = value; }
        }

        /// <summary>
        /// プレイリスト名
        /// </summary>
        [Category("楽曲情報")]
        [Description("プレイリスト名の取得/設定します。")]
        public string PlaylistName
        {
            get { return _playlistName; }
            set { _playlistName = value; }
        }

        /// <summary>
        /// プレイリストソングID
        /// </summary>
        [Category("楽曲情報")]
        [Description("リストソングIDの取得/設定します。")]
        public int ListSongId
        {
            // Starts at -1 until a caller assigns an ID.
            get { return _listSongId; }
            set { _listSongId = value; }
        }

        /// <summary>
        /// 行インデックス番号
        /// </summary>
        [Category("楽曲情報")]
        [Description("行インデックス番号の取得/設定します。")]
        public int RowIndex
        {
            get { return _rowIndex; }
            set { _rowIndex = value; }
        }

        /// <summary>
        /// ユーザー設定サビの有無情報
        /// </summary>
        [Category("楽曲情報")]
        [Description("ユーザー設定サビ位置有無の取得/設定します。")]
        public bool IsUserZapSetting
        {
            // Independent of ZapTime and IsZapReady; no property updates it.
            get { return _userZapSetting; }
            set { _userZapSetting = value; }
        }

        /// <summary>
        /// サビ再生時間
        /// </summary>
        [Category("楽曲情報")]
        [Description("サビ再生時間の取得/設定します。")]
        public int ZapPlayTime
        {
            // Defaults to -1, unlike ZapTime, which defaults to 0.
            get { return _zapPlaybackTime; }
            set { _zapPlaybackTime = value; }
        }

        /// <summary>
        /// The main window holds one instance for its current track. Nothing here is locked, and no
        /// setter checks its value.
        /// </summary>
        private string _songId = null;
        /// <summary>
        /// 0 is the unset value for this unsigned ID.
        /// </summary>
        private UInt32 _targetId = 0;
        private string _masterSongId = null;
        private bool _zapReady = false;
        private string _filePath = null;
        private int _duration = 0;
        private int _valueX = 0;
        private int _valueY = 0;
        private int _zapTime = 0;
        private int _originalZapTime = 0;
        private string _playlistName = null;
        /// <summary>
        /// These -1 defaults stay until a caller assigns a value, so code reading them can test for
        /// -1 to detect that nothing was set.
        /// </summary>
        private int _listSongId = -1;
        private int _rowIndex = -1;
        private bool _userZapSetting = false;
        private int _zapPlaybackTime = -1;
    }
}
