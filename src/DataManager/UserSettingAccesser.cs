using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using Zalnodor.Music.Types;
using Zalnodor.Win32;

namespace Zalnodor.DataManager
{
    /// <summary>
    /// ユーザー設定(曲リストの表示項目、並び順、音量、ウィンドウ位置、転送・ファイル・楽曲検索・バックグラウンド解析の設定)を
    /// ユーザーのアプリケーションデータのファイルに保存し、読み込みます。
    /// </summary>
    public class UserSettingAccesser
    {
        /// <summary>
        /// 設定ファイルの中身
        /// </summary>
        public class SettingData
        {
            public List<DisplayItemInfo> Items = new List<DisplayItemInfo>();
            public string SortedColumnName = "";
            public int SortedOrder;
            public int Volume = 50;
            public Win32API.WINDOWPLACEMENT LastWinPos;
            public int SameNameSetting;
            public int NotTransferSetting;
            public bool EnableMP3 = true;
            public bool EnableWMA = true;
            public bool EnableWAV = true;
            public bool EnableM4A = true;
            public bool EnableFLAC = true;
            public bool EnableMP4 = true;
            public bool EnableWMV = true;
            public bool EnableAVI = true;
            public int BackgroundAnalysis = 1;
            public uint LookupMaskFlag = 0xFF;
            public string LookupLanguage = "";
        }

        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(SettingData));

        private SettingData _data;

        /// <summary>
        /// 設定ファイルを読み込みます。ファイルがないときや読めないときは既定値になります。
        /// </summary>
        public UserSettingAccesser()
        {
            try
            {
                using (FileStream fs = new FileStream(SettingFilePath, FileMode.Open, FileAccess.Read))
                {
                    _data = (SettingData)_serializer.Deserialize(fs);
                }
            }
            catch (Exception)
            {
                _data = new SettingData();
            }
            if (_data.Items.Count == 0)
            {
                _data.Items = CreateDefaultItems();
            }
        }

        /// <summary>
        /// 設定ファイルのパス
        /// </summary>
        private static string SettingFilePath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zalnodor"), "UserSetting.xml");
            }
        }

        /// <summary>
        /// 表示項目の既定値。項目ごとに曲リストの列名を持ちます。
        /// </summary>
        private static List<DisplayItemInfo> CreateDefaultItems()
        {
            object[,] defaults = {
                { DisplayItemId.SongName, "SONG_NAME", Properties.Resources.String_FileListColumn_SongName, true },
                { DisplayItemId.ArtistName, "ARTIST_NAME", Properties.Resources.String_FileListColumn_ArtistName, true },
                { DisplayItemId.AlbumName, "ALBUM_NAME", Properties.Resources.String_FileListColumn_AlbumName, true },
                { DisplayItemId.Duration, "DURATION", "Time", true },
                { DisplayItemId.Rating, "USER_RATING", "Rating", true },
                { DisplayItemId.GenreName, "GENRE_NAME", Properties.Resources.String_FileListColumn_GenreName, true },
                { DisplayItemId.TrackNumber, "ALBUM_TRACK", "Track", true },
                { DisplayItemId.Year, "YEAR", "Year", true },
                { DisplayItemId.AnalyzeStatus, "ANALYZE_STATUS_IMAGE", "Analysis", true },
                { DisplayItemId.AlbumArt, "ALBUM_ART_STATUS_IMAGE", "Album art", true },
                { DisplayItemId.Publisher, "PUBLISHER", "Publisher", false },
                { DisplayItemId.FileSize, "FILE_SIZE", "Size", false },
                { DisplayItemId.Comment, "DESCRIPTION", "Comment", false },
                { DisplayItemId.EncodeType, "ENC_TYPE", "Format", false },
                { DisplayItemId.SamplingRate, "SAMPLE_RATE", "Sampling rate", false },
                { DisplayItemId.Bitrate, "BIT_RATE", "Bit rate", false },
                { DisplayItemId.SongWriter, "WRITER_NAME", "Writer", false },
                { DisplayItemId.Composer, "COMPOSER_NAME", "Composer", false },
                { DisplayItemId.FileName, "FILE_NAME", "File name", false },
                { DisplayItemId.FilePath, "IMPORT_FOLDER", "Folder", false },
                { DisplayItemId.RegisterdDay, "CREATED", "Registered", false },
                { DisplayItemId.CreatedDay, "FILE_CREATE_DATE", "File created", false },
                { DisplayItemId.LastSyncDate, "SYNCHRONIZED", "Last sync", false },
                { DisplayItemId.TrackLooupStatus, "AMG_TRACK_STATUS_IMAGE", "Lookup", false },
            };
            List<DisplayItemInfo> items = new List<DisplayItemInfo>();
            for (int i = 0; i < defaults.GetLength(0); i++)
            {
                DisplayItemInfo info = new DisplayItemInfo();
                info.itemId = (DisplayItemId)defaults[i, 0];
                info.columnName = (string)defaults[i, 1];
                info.columnHeaderText = (string)defaults[i, 2];
                info.visible = (bool)defaults[i, 3];
                info.position = i + 1;
                info.width = 100;
                items.Add(info);
            }
            return items;
        }

        /// <summary>
        /// 曲リストの表示項目
        /// </summary>
        public List<DisplayItemInfo> Items
        {
            get { return _data.Items; }
            set { _data.Items = value; }
        }

        /// <summary>
        /// 表示する項目を表示位置の順に返します。
        /// </summary>
        public IList<DisplayItemInfo> SelectedItems
        {
            get
            {
                List<DisplayItemInfo> selected = _data.Items.FindAll(delegate(DisplayItemInfo info) { return info.visible; });
                selected.Sort();
                return selected;
            }
        }

        public string SortedColumnName
        {
            get { return _data.SortedColumnName; }
            set { _data.SortedColumnName = value; }
        }

        public int SortedOrder
        {
            get { return _data.SortedOrder; }
            set { _data.SortedOrder = value; }
        }

        public int Volume
        {
            get { return _data.Volume; }
            set { _data.Volume = value; }
        }

        public Win32API.WINDOWPLACEMENT LastWinPos
        {
            get { return _data.LastWinPos; }
            set { _data.LastWinPos = value; }
        }

        /// <summary>
        /// 同名ファイルの転送設定
        /// </summary>
        public int SameNameSetting
        {
            get { return _data.SameNameSetting; }
            set { _data.SameNameSetting = value; }
        }

        /// <summary>
        /// 転送しないファイルの設定
        /// </summary>
        public int NotTransferSetting
        {
            get { return _data.NotTransferSetting; }
            set { _data.NotTransferSetting = value; }
        }

        /// <summary>
        /// 対象とするファイルの種類を読み込みます。
        /// </summary>
        public UserSettingEnableFileType LoadFileSettingInfo()
        {
            UserSettingEnableFileType info = new UserSettingEnableFileType(_data.EnableMP3, _data.EnableWMA, _data.EnableWAV, _data.EnableM4A, _data.EnableFLAC);
            info.EnableMP4 = _data.EnableMP4;
            info.EnableWMV = _data.EnableWMV;
            info.EnableAVI = _data.EnableAVI;
            return info;
        }

        /// <summary>
        /// 対象とするファイルの種類を保存します。
        /// </summary>
        public void SaveFileSettingInfo(UserSettingEnableFileType info)
        {
            _data.EnableMP3 = info.EnableMP3;
            _data.EnableWMA = info.EnableWMA;
            _data.EnableWAV = info.EnableWAV;
            _data.EnableM4A = info.EnabelM4A;
            _data.EnableFLAC = info.EnableFLAC;
            _data.EnableMP4 = info.EnableMP4;
            _data.EnableWMV = info.EnableWMV;
            _data.EnableAVI = info.EnableAVI;
            Save();
        }

        /// <summary>
        /// 対象とするファイルの種類をマスクビットで返します。
        /// </summary>
        public FileMask LoadFileSettingFileMask()
        {
            FileMask mask = FileMask.None;
            if (_data.EnableMP3) mask |= FileMask.MP3;
            if (_data.EnableWMA) mask |= FileMask.WMA;
            if (_data.EnableWAV) mask |= FileMask.WAV;
            if (_data.EnableM4A) mask |= FileMask.M4A;
            if (_data.EnableFLAC) mask |= FileMask.FLAC;
            if (_data.EnableMP4) mask |= FileMask.MP4;
            if (_data.EnableWMV) mask |= FileMask.WMV;
            if (_data.EnableAVI) mask |= FileMask.AVI;
            return mask;
        }

        /// <summary>
        /// バックグラウンド解析の設定(0: OFF、1: ON)を読み込みます。
        /// </summary>
        public int LoadBackgroundAnalysisSetting()
        {
            return _data.BackgroundAnalysis;
        }

        /// <summary>
        /// バックグラウンド解析の設定(0: OFF、1: ON)を保存します。
        /// </summary>
        public void SaveBackgroundAnalysisSetting(int setting)
        {
            _data.BackgroundAnalysis = setting;
            Save();
        }

        /// <summary>
        /// 楽曲検索の設定を読み込みます。言語が保存されていないときはUIの言語を返します。
        /// </summary>
        public LookupSongSettingInfo LoadLookupSongSettingInfo()
        {
            string language = _data.LookupLanguage;
            if (string.IsNullOrEmpty(language))
            {
                language = CultureInfo.CurrentUICulture.Name;
            }
            return new LookupSongSettingInfo(_data.LookupMaskFlag, language);
        }

        /// <summary>
        /// 楽曲検索の設定を保存します。
        /// </summary>
        public void SaveLookupSongSettingInfo(LookupSongSettingInfo info)
        {
            _data.LookupMaskFlag = info.MaskFlag;
            _data.LookupLanguage = info.Language;
            Save();
        }

        /// <summary>
        /// 設定をファイルに保存します。
        /// </summary>
        public void Save()
        {
            string path = SettingFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                _serializer.Serialize(fs, _data);
            }
        }
    }
}
