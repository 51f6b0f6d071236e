/*
 * Wraps GetShortPathName, growing the buffer once when the first call reports it is too small and
 * returning the input path when the call fails.
 */
using System.Text;
using Zalnodor.Win32;

namespace Zalnodor.Music.File
{
    public static class FileUtil
    {
        /// <summary>
        /// 8.3 形式のパスを返します。取得できないときは元のパスを返します。
        /// </summary>
        public static string ToShortPathName(string longPath)
        {
            StringBuilder shortPath = new StringBuilder(Zalnodor.Utility.Win32.Win32API.MAX_PATH);
            // On success the call returns the copied length without the terminator, and on failure
            // it returns 0.
            uint length = Win32API.GetShortPathName(longPath, shortPath, (uint)shortPath.Capacity);
            // バッファが足りないときは必要な長さ(null を含む)が返る
            if (length > shortPath.Capacity)
            {
                shortPath = new StringBuilder((int)length);
                length = Win32API.GetShortPathName(longPath, shortPath, length);
            }
            return (length == 0) ? longPath : shortPath.ToString();
        }
    }
}
