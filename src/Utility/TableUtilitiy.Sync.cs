namespace Zalnodor.Utility
{
    public static partial class TableUtilitiy
    {
        /// <summary>
        /// データベースに書く現在日時 (ライブラリの日時と同じ UTC の "yyyy-MM-dd HH:mm:ss" 形式)
        /// </summary>
        public static string CurrentDateTimeStr()
        {
            return StringFunctions.FormatKMEDateTime(System.DateTime.Now);
        }
    }
}
