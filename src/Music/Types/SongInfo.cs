/*
 * Defines the song record as an interface and a plain property-bag class that implements it. The
 * property names match columns, and SongInfo stores every value without checks. DURATION is in
 * seconds, while the XAudio2 player works in milliseconds. PICT_ID holds the picture object
 * itself, and FILE_DIR holds a managed path object.
 */
using System;
using Zalnodor.Music.File;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// 曲の情報 (T_SONG_MASTER の 1 行に相当)
    /// </summary>
    public interface ISongInfo : IDisposable
    {
        /// <summary>
        /// Per ISongFile, readSongInfo fills SONG_ID and FILE_DIR with the file's storage path.
        /// </summary>
        string SONG_ID { get; set; }
        string SONG_NAME { get; set; }
        string ARTIST_NAME { get; set; }
        string ALBUM_NAME { get; set; }
        string GENRE_NAME { get; set; }
        int ALBUM_TRACK { get; set; }
        string YEAR { get; set; }
        string PUBLISHER { get; set; }
        string COMPOSER_NAME { get; set; }
        int USER_RATING { get; set; }
        /// <summary>アルバムアート。null はなし。</summary>
        IPictureContents PICT_ID { get; set; }
        /// <summary>ファイルのあるフォルダ</summary>
        IManagedFilePath FILE_DIR { get; set; }
        string FILE_NAME { get; set; }
        string FILE_EXT { get; set; }
        string ENC_TYPE { get; set; }
        /// <summary>再生時間(秒)</summary>
        int DURATION { get; set; }
        int FILE_SIZE { get; set; }
        int BIT_RATE { get; set; }
        int SAMPLE_RATE { get; set; }
        int SAMPLE_BIT { get; set; }
        int SAMPLE_CH { get; set; }
        bool IS_PROTECTED { get; set; }
    }

    /// <summary>
    /// 曲の情報
    /// </summary>
    public class SongInfo : ISongInfo
    {
        /// <summary>
        /// Every property is an auto-property with no validation, so nulls, negatives and empty
        /// strings are kept exactly as set.
        /// </summary>
        public string SONG_ID { get; set; }
        public string SONG_NAME { get; set; }
        public string ARTIST_NAME { get; set; }
        public string ALBUM_NAME { get; set; }
        public string GENRE_NAME { get; set; }
        public int ALBUM_TRACK { get; set; }
        public string YEAR { get; set; }
        public string PUBLISHER { get; set; }
        public string COMPOSER_NAME { get; set; }
        public int USER_RATING { get; set; }
        public IPictureContents PICT_ID { get; set; }
        public IManagedFilePath FILE_DIR { get; set; }
        public string FILE_NAME { get; set; }
        public string FILE_EXT { get; set; }
        public string ENC_TYPE { get; set; }
        public int DURATION { get; set; }
        public int FILE_SIZE { get; set; }
        public int BIT_RATE { get; set; }
        public int SAMPLE_RATE { get; set; }
        public int SAMPLE_BIT { get; set; }
        public int SAMPLE_CH { get; set; }
        public bool IS_PROTECTED { get; set; }

        /// <summary>
        /// The body is empty, so disposing a SongInfo leaves PICT_ID and FILE_DIR untouched and
        /// releases nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
