using System;
using System.Data;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// Derives from DataException, so handlers catching DataException also catch it. It carries the
    /// database file and an error type.
    /// </summary>
    public class MusicDatabaseException : DataException
    {
        /// <summary>
        /// 例外タイプ
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// Members are numbered from 0 in declaration order, so inserting one shifts every
            /// value after it.
            /// </summary>
            Other = 0,              ///< その他
            FileNotFound,           ///< DBファイルがない
            BadDBFileFormat,        ///< DBファイルの形式が不正
            DBNotOpen,              ///< DBファイルが未オープン
            InvalidSchema,          ///< スキーマが不正
            InvalidDataVersion,     ///< バージョンが不正
            DatabaseOpenError		/// システムエラー.PLAYLIST.DBのパスワードがないには エラーが発生した
        }

        /// <summary>
        /// 例外タイプ
        /// </summary>
        protected ErrorType _errorType;

        /// <summary>
        /// DBファイル
        /// </summary>
        protected string _databaseFile;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="databaseFile">例外が発生したDB</param>
        public MusicDatabaseException(string databaseFile, ErrorType errorType)
        {
            // No message is passed, so the base DataException default message is used.
            _databaseFile = databaseFile;
            _errorType = errorType;
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="databaseFile">例外が発生したDB</param>
        /// <param name="message">例外メッセージ</param>
        public MusicDatabaseException(string databaseFile, ErrorType errorType, string message) : base(message)
        {
            _databaseFile = databaseFile;
            _errorType = errorType;
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="databaseFile">例外が発生したDB</param>
        /// <param name="message">例外メッセージ</param>
        /// <param name="innterException">内部例外</param>
        public MusicDatabaseException(string databaseFile, ErrorType errorType, string message, Exception innterException) :
			base(message, innterException)
		{
            _databaseFile = databaseFile;
            _errorType = errorType;
        }

        /// <summary>
        /// 例外が発生したDB
        /// </summary>
        public string databaseFile
        {
            get
            {
                return _databaseFile;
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

    /// <summary>
    /// For failures on a single record. It adds the table name to the database file and error type.
    /// </summary>
    public class MusicRecordException : DataException
    {
        /// <summary>
        /// 例外タイプ
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// Same names and numbers as VoiceIndexRecordException.ErrorType, but a distinct type,
            /// so converting between them needs a cast.
            /// </summary>
            Other = 0,          ///< その他
            RecordNotFound,     ///< レコードが見つからない
            RecordExists,       ///< レコードが既に存在する
        }

        /// <summary>
        /// 例外タイプ
        /// </summary>
        protected ErrorType _errorType;

        /// <summary>
        /// DBファイル
        /// </summary>
        protected string _databaseFile;

        /// <summary>
        /// テーブル名
        /// </summary>
        protected string _tableName;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="databaseFile">例外が発生したDB</param>
        /// <param name="message">例外メッセージ</param>
        public MusicRecordException(string databaseFile, string tableName, ErrorType errorType, string message) : base(message)
        {
            // The file and table names are stored as given, null included.
            _databaseFile = databaseFile;
            _tableName = tableName;
            _errorType = errorType;
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="databaseFile">例外が発生したDB</param>
        /// <param name="message">例外メッセージ</param>
        /// <param name="innterException">内部例外</param>
        public MusicRecordException(string databaseFile, string tableName, ErrorType errorType, string message, Exception innterException) :
			base(message, innterException)
		{
            _databaseFile = databaseFile;
            _tableName = tableName;
            _errorType = errorType;
        }

        /// <summary>
        /// 例外が発生したDB
        /// </summary>
        public string databaseFile
        {
            get
            {
                return _databaseFile;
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

        /// <summary>
        /// テーブル名
        /// </summary>
        public string tableName
        {
            get
            {
                return _tableName;
            }
        }
	}

    /// <summary>
    /// Same shape as MusicRecordException but a separate type. A catch for one does not catch the
    /// other.
    /// </summary>
    public class VoiceIndexRecordException : DataException
    {
        /// <summary>
        /// 例外タイプ
        /// </summary>
        public enum ErrorType
        {
            Other = 0,          ///< その他
            RecordNotFound,     ///< レコードが見つからない
            RecordExists,       ///< レコードが既に存在する
        }

        /// <summary>
        /// 例外タイプ
        /// </summary>
        protected ErrorType _errorType;

        /// <summary>
        /// DBファイル
        /// </summary>
        protected string _databaseFile;

        /// <summary>
        /// テーブル名
        /// </summary>
        protected string _tableName;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="databaseFile">例外が発生したDB</param>
        /// <param name="message">例外メッセージ</param>
        public VoiceIndexRecordException(string databaseFile, string tableName, ErrorType errorType, string message)
            : base(message)
        {
            _databaseFile = databaseFile;
            _tableName = tableName;
            _errorType = errorType;
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="databaseFile">例外が発生したDB</param>
        /// <param name="message">例外メッセージ</param>
        /// <param name="innterException">内部例外</param>
        public VoiceIndexRecordException(string databaseFile, string tableName, ErrorType errorType, string message, Exception innterException) :
			base(message, innterException)
		{
            _databaseFile = databaseFile;
            _tableName = tableName;
            _errorType = errorType;
        }

        /// <summary>
        /// 例外が発生したDB
        /// </summary>
        public string databaseFile
        {
            get
            {
                return _databaseFile;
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

        /// <summary>
        /// テーブル名
        /// </summary>
        public string tableName
        {
            get
            {
                return _tableName;
            }
        }
    }
}
