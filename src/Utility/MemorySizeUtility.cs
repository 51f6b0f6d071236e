/*
 * Formats byte counts as short size strings in megabytes or gigabytes, with unit suffixes shared
 * by all callers through static fields.
 */
using System.Windows.Forms;

using Zalnodor.Utility;
using Zalnodor.Music.Types;

namespace Zalnodor.Utility
{
    /// <summary>
    /// メモリサイズを表示用の文字列に変換するユーティリティ
    /// </summary>
    public class MemorySizeUtility
    {
        public MemorySizeUtility() { }

        #region 変数
        //変数
        static string unitGB = "GB";
        static string unitMB = "MB";
        #endregion

        #region メソッド      
        /// <summary>
        /// 表示用の単位文字列を設定
        /// </summary>
        public static void Initialize(string gigaByte, string megaByte)
        {
            // Replaces the static suffixes for every later call; without it the defaults GB and MB
            // are used.
            unitGB = gigaByte;
            unitMB = megaByte;
        }
        /// <summary>
        /// 音楽データサイズを表示用の文字列に変換
        /// </summary>
        public static string ToDisplayString(long memorySize)
        {
            string sizestr = null;
            float mbSize = ToMegabytes(memorySize);
            // Switches to GB at 1000 MB but divides by 1024, so 1000 MB shows as 0.98GB; 150.7 MB
            // truncates to 150MB, 15.26 MB shows 15.3MB and 5 MB shows 5.00MB, with the current
            // culture's decimal separator.
            if (mbSize >= 1000)
            {
                float gbSize = mbSize / 1024.0f;
                sizestr = string.Format("{0:f2}{1}", gbSize, unitGB);
            }
            else if (mbSize >= 100)
            {
                sizestr = string.Format("{0:d}{1}", (int)mbSize, unitMB);
            }
            else if (mbSize >= 10)
            {
                sizestr = string.Format("{0:f1}{1}", mbSize, unitMB);
            }
            else
            {
                sizestr = string.Format("{0:f2}{1}", mbSize, unitMB);
            }
            return sizestr;
        }

        /// <summary>
        /// 音楽データサイズをメガバイト単位のサイズに変換
        /// </summary>
        public static float ToMegabytes(long memorySize)
        {
            // Divides by 1024*1024, so 1,048,576 bytes gives 1.0.
            return (float)(memorySize / (1024.0 * 1024.0));
        }


        #endregion
    }
}
