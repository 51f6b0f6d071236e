using System.Collections.Generic;
namespace Zalnodor.Music.Database
{
    /// <summary>
    /// Attribute IDs and column names for the playlist attribute table. ATT_ID together with
    /// ATT_SUB_ID identifies an attribute kind.
    /// </summary>
    public class PlaylistAttTableColumnName
    {

        /// <summary>
        ///クロスフェードさせる
        /// </summary>
        public class CrossFade
        {

            /// <summary>
            /// クロスフェードさせるの属性替え名
            /// </summary>
            public const int ATT_ID = 2001;


            /// <summary>
            /// クロスフェードさせるの属性変数名
            /// </summary>
            public const int ATT_SUB_ID = 1;


            /// <summary>
            /// データ登録する場合 
            /// </summary>
            /// <param name="crossFadeOn">流空ﾌﾗｸﾞ有無</param>
            /// <param name="overlapTime">ｵｰﾊﾞｰﾗｯﾌﾟ時間</param>
            /// <param name="bitrate">ﾋﾞｯﾄﾚｰﾄ</param>
            /// <param name="fileSize">ﾌｧｲﾙｻｲｽﾞ</param>
            /// <returns>INTﾘｽﾄ</returns>
            public static IList<int> SetIntValue(bool crossFadeOn, int overlapTime, int bitrate, uint fileSize)
            {

                return new List<int>()
                {
                    crossFadeOn ? 1 : 0,
                    overlapTime,
                    bitrate,
                    0,
                    (int)fileSize,
                    
                };
            }

            /// <summary>
            /// データ登録する場合 
            /// </summary>
            /// <param name="fileName">ﾌｧｲﾙ名</param>
            /// <param name="updateTime">ﾌｧｲﾙﾀｲﾑ</param>
            /// <param name="playlistTableUpdate">ﾌﾟﾚﾘｽﾄﾃｰﾌﾞﾙの最終更新時間</param>
            /// <returns>Stringﾘｽﾄ</returns>
            public static IList<string> SetStrValue(string fileName, string updateTime, string playlistTableUpdate)
            {

                return new List<string>()
                {
                    fileName, 
                    updateTime, 
                    playlistTableUpdate, 
                    string.Empty,
                    string.Empty                        
                };
            }
        }

        /// <summary>
        ///スマートプレイリスト
        /// </summary>
        public class SmartPlaylist
        {

            /// <summary>
            /// スマートプレイリストの属性替え名
            /// </summary>
            public const int ATT_ID = 2002;


            /// <summary>
            /// スマートプレイリストの属性変数名
            /// </summary>
            public const int ATT_SUB_ID = 1;
        }

        /// <summary>
        ///ビデオプレイリスト
        /// </summary>
        public class VideoPlaylist
        {

            /// <summary>
            /// ビデオプレイリストの属性替え名
            /// </summary>
            public const int ATT_ID = 2102;


            /// <summary>
            /// ビデオプレイリストの属性変数名
            /// </summary>
            public const int ATT_SUB_ID = 1;
        }

        /// <summary>
        /// Column names in the attribute table. The index in the value lists maps to the digit in
        /// each name.
        /// </summary>
        public static class ColumnName
        {

            /// <summary>
            /// 楽曲ID
            /// </summary>
            public const string TARGET_ID = "TARGET_ID";


            /// <summary>
            /// プレイリストID
            /// </summary>
            public const string PLAYLIST_ID = "PLAYLIST_ID";


            /// <summary>
            /// 属性替え名
            /// </summary>
            public const string ATT_ID = "ATT_ID";


            /// <summary>
            /// 属性変数名
            /// </summary>
            public const string ATT_SUB_ID = "ATT_SUB_ID";


            /// <summary>
            /// INT属性値１
            /// </summary>
            public const string INT_VALUE1 = "INT_VALUE1";


            /// <summary>
            /// INT属性値２
            /// </summary>
            public const string INT_VALUE2 = "INT_VALUE2";


            /// <summary>
            /// INT属性値３
            /// </summary>
            public const string INT_VALUE3 = "INT_VALUE3";


            /// <summary>
            /// INT属性値４
            /// </summary>
            public const string INT_VALUE4 = "INT_VALUE4";


            /// <summary>
            /// 文字属性値１
            /// </summary>
            public const string STR_VALUE1 = "STR_VALUE1";


            /// <summary>
            /// 文字属性値２
            /// </summary>
            public const string STR_VALUE2 = "STR_VALUE2";


            /// <summary>
            /// 文字属性値３
            /// </summary>
            public const string STR_VALUE3 = "STR_VALUE3";


            /// <summary>
            /// 文字属性値４
            /// </summary>
            public const string STR_VALUE4 = "STR_VALUE4";


            /// <summary>
            /// 文字属性値
            /// </summary>
            public const string STR_VALUE5 = "STR_VALUE5";
        }
    }
}
