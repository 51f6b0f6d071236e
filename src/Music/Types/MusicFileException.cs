using System;
using System.IO;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// Derives from IOException, so IOException handlers also catch it. It carries the music file
    /// path and an error type.
    /// </summary>
    public class MusicFileException : IOException
    {
        /// <summary>
        /// 例外タイプ
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// Numbered 0 to 6 in declaration order. Inserting a member shifts the values after it.
            /// </summary>
            Other = 0,										///< その他
            DirectoryNotFound,								///< ディレクトリがない
            FileNotFound,									///< ファイルがない
            UnsupportedFormat,								///< サポートしていないフォーマット
            Protected,										///< FairPlay保護されている.
			FLAC_InternalError,								/// FLAC内部エラー
            SounDecoder_InternalError,                      /// SounDecoder内部エラー
        }

        /// <summary>
        /// 例外タイプ
        /// </summary>
        protected ErrorType _errorType;

        /// <summary>
        /// 楽曲ファイル
        /// </summary>
        protected string _musicFile;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="musicFile">例外が発生した楽曲ファイル</param>
        public MusicFileException(string musicFile, ErrorType errorType)
        {
            // No message is passed, so the IOException default message is used.
            _musicFile = musicFile;
            _errorType = errorType;
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="musicFile">例外が発生した楽曲ファイル</param>
        /// <param name="message">例外メッセージ</param>
        public MusicFileException(string musicFile, ErrorType errorType, string message) : base(message)
        {
            _musicFile = musicFile;
            _errorType = errorType;
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="musicFile">例外が発生した楽曲ファイル</param>
        /// <param name="message">例外メッセージ</param>
        /// <param name="innterException">内部例外</param>
        public MusicFileException(string musicFile, ErrorType errorType, string message, Exception innterException) :
			base(message, innterException)
		{
            _musicFile = musicFile;
            _errorType = errorType;
        }

        /// <summary>
        /// 例外が発生した楽曲ファイル
        /// </summary>
        public string musicFile
        {
            get
            {
                return _musicFile;
            }
        }

        /// <summary>
        /// 例外タイプ
        /// </summary>
        public ErrorType errorType
        {
            get
            {
                return _errorType;
            }
        }
	}
}
