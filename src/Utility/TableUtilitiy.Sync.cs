namespace Zalnodor.Utility
{
    public static partial class TableUtilitiy
    {
        /// <summary>
        /// データベースに書く現在日時 (ライブラリの日時と同じ "yyyy/MM/dd HH:mm:ss" 形式)
        /// </summary>
        public static string CurrentDateTimeStr()
        {
            return System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
