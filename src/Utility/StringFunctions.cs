/*
 * Formats durations and times with the current culture's time separator. It also converts DateTime
 * values to and from fixed UTC strings using the invariant culture. Text written by
 * FormatKMEDateTime is read back as UTC by ParseKMEDateTime, with sub-second parts lost on the
 * way.
 */
using System;
using System.Globalization;

namespace Zalnodor.Utility
{
    /// <summary>
    /// 表示用の文字列変換
    /// </summary>
    public static class StringFunctions
    {
        /// <summary>
        /// ライブラリに保存する日時の書式 (UTC)
        /// </summary>
        private const string KME_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// 現在のロケールの時刻区切り文字
        /// </summary>
        public static char GetTimeSeparateChar()
        {
            string separator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
            // A separator longer than one character is cut to its first character.
            return string.IsNullOrEmpty(separator) ? ':' : separator[0];
        }

        /// <summary>
        /// 秒を "m:ss" (1時間以上は "h:mm:ss") にする。区切りはロケールの時刻区切り文字。
        /// </summary>
        public static string FormatLocalizedDuration(int seconds)
        {
            char sep = GetTimeSeparateChar();
            // Example with ':': 3725 gives "1:02:05", while 125 goes to FormatLocalizedDuration2
            // and gives "2:05".
            if (seconds >= 3600)
            {
                return string.Format("{0}{3}{1:00}{3}{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60, sep);
            }
            return FormatLocalizedDuration2(seconds);
        }

        /// <summary>
        /// 秒を時間に繰り上げずに "m:ss" にする。区切りはロケールの時刻区切り文字。
        /// </summary>
        public static string FormatLocalizedDuration2(int seconds)
        {
            // Minutes are not capped: 3725 gives "62:05". Minutes are unpadded and seconds are
            // padded to two digits.
            return string.Format("{0}{2}{1:00}", seconds / 60, seconds % 60, GetTimeSeparateChar());
        }

        /// <summary>
        /// 時・分・秒を "h:mm:ss" にする。区切りはロケールの時刻区切り文字。
        /// </summary>
        public static string FormatLocalizedTime(int hours, int minutes, int seconds)
        {
            char sep = GetTimeSeparateChar();
            // Values are printed as given, with no carrying: hours 1, minutes 75, seconds 0 gives
            // "1:75:00".
            return string.Format("{0}{3}{1:00}{3}{2:00}", hours, minutes, seconds, sep);
        }

        /// <summary>
        /// 分・秒を "m:ss" にする。区切りはロケールの時刻区切り文字。
        /// </summary>
        public static string FormatLocalizedTime(int minutes, int seconds)
        {
            return string.Format("{0}{2}{1:00}", minutes, seconds, GetTimeSeparateChar());
        }

        /// <summary>
        /// 日時を ISO 8601 形式 (UTC, "yyyy-MM-ddTHH:mm:ssZ") にする
        /// </summary>
        public static string FormatISO8601DateTime(DateTime dateTime)
        {
            // InvariantCulture matters, because in custom formats ':' is replaced by the culture's
            // time separator; this keeps ':' everywhere. A value of Unspecified kind is treated as
            // local time by ToUniversalTime.
            return dateTime.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 日時をライブラリに保存する日時文字列 (UTC, "yyyy-MM-dd HH:mm:ss") にする
        /// </summary>
        public static string FormatKMEDateTime(DateTime t)
        {
            return t.ToUniversalTime().ToString(KME_DATETIME_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// ライブラリに保存された日時文字列 (UTC) を読む
        /// </summary>
        public static DateTime ParseKMEDateTime(string dateTime)
        {
            // ParseExact throws FormatException unless the text matches the format exactly; the
            // result is marked Utc so that ToLocalTime converts it.
            return DateTime.SpecifyKind(
                DateTime.ParseExact(dateTime, KME_DATETIME_FORMAT, CultureInfo.InvariantCulture),
                DateTimeKind.Utc);
        }

        /// <summary>
        /// ファイル名・フォルダ名に使えない文字 (\ / : * ? " &lt; &gt; | と制御文字) を "_" に置き換え、
        /// 末尾のピリオドと空白を取り除く
        /// </summary>
        public static string SafeFileName(string name)
        {
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] < ' ' || "\\/:*?\"<>|".IndexOf(chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            // Example: "a:b?. " becomes "a_b_. " and then "a_b_"; a name made only of dots and
            // spaces becomes empty.
            return new string(chars).TrimEnd('.', ' ');
        }
    }
}
