namespace Zalnodor.DataManager
{
    using Zalnodor.Music.Types;
    
    /// <summary>
    /// 対象とするファイルの種類のクラス
    /// </summary>
    public class UserSettingEnableFileType
    {
        bool _enableMP3;
		bool _enableWMA;
		bool _enableWAV;
		bool _enableM4A;
		bool _enableFLAC;
		bool _EnableMP4;
        /// <summary>
        /// 初期化
        /// </summary>
        public UserSettingEnableFileType()
            : this(true, true, true,true,true)
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="enableMP3">対象とするファイルにMP3を含みますか?</param>
        /// <param name="enableWMA">対象とするファイルにWMAを含みますか?</param>
        /// <param name="enableWAV">対象とするファイルにWAVを含みますか?</param>
		/// <param name="enableM4A">対象とするファイルにM4Aを含みますか?</param>
		/// <param name="enableFLAC">対象とするファイルにFLACを含みますか?</param>
        public UserSettingEnableFileType(bool enableMP3, bool enableWMA, bool enableWAV, bool enableM4A, bool enableFLAC)
        {
            // MP4, WMV and AVI are not set here, so they stay false, including via the
            // parameterless constructor.
            _enableMP3 = enableMP3;
            _enableWMA = enableWMA;
            _enableWAV = enableWAV;
			_enableM4A = enableM4A;
			_enableFLAC = enableFLAC;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="mask">対象とするファイルのマスクビット設定</param>
        public UserSettingEnableFileType(FileMask mask)
        {
            // A type is enabled when any bit of its FileMask value is set in mask.
            _enableMP3 = _test(mask, FileMask.MP3);
            _enableWMA = _test(mask, FileMask.WMA);
            _enableWAV = _test(mask, FileMask.WAV);
            _enableM4A = _test(mask, FileMask.M4A);
            _enableFLAC = _test(mask, FileMask.FLAC);
            // MP4 goes through its property, which writes _EnableMP4. WMV and AVI have no backing
            // field of their own.
            EnableMP4 = _test(mask, FileMask.MP4);
            EnableWMV = _test(mask, FileMask.WMV);
            EnableAVI = _test(mask, FileMask.AVI);
        }

        /// <summary>
        /// マスクがONかどうか
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="mask">マスクビット</param>
        /// <returns></returns>
        private static bool _test(FileMask value, FileMask mask)
        {
            // True when value and mask share at least one bit. Zero for either argument gives
            // false.
            return (value & mask) != 0;
        }

        /// <summary>
        /// [プロパティ] 対象とするファイルにMP3を含みますか?
        /// </summary>
        public bool EnableMP3
        {
            get { return _enableMP3; }
            set { _enableMP3 = value; }
        }

        /// <summary>
        /// [プロパティ] 対象とするファイルにWMAを含みますか?
        /// </summary>
        public bool EnableWMA
        {
            get { return _enableWMA; }
            set { _enableWMA = value; }
        }

        /// <summary>
        /// [プロパティ] 対象とするファイルにWAVを含みますか?
        /// </summary>
        public bool EnableWAV
        {
            get { return _enableWAV; }
            set { _enableWAV = value; }
        }

		/// <summary>
		/// [プロパティ] 対象とするファイルにM4Aを含みますか?
		/// </summary>
		public bool EnabelM4A
		{
			get { return _enableM4A; }
			set { _enableM4A = value; }
		}

		/// <summary>
		/// [プロパティ] 対象とするファイルにFLACを含みますか?
		/// </summary>
		public bool EnableFLAC
		{
			get { return _enableFLAC; }
			set { _enableFLAC = value; }
		}

        /// <summary>
        /// [プロパティ] 対象とするファイルにMP4を含みますか?
        /// </summary>
        public bool EnableMP4
        {
            get { return _EnableMP4; }
            set { _EnableMP4 = value; }
        }
        /// <summary>
        /// Auto-properties that only the FileMask constructor sets. Every other constructor leaves
        /// them false.
        /// </summary>
        public bool EnableWMV { get; set; }
        public bool EnableAVI { get; set; }
    }
}
