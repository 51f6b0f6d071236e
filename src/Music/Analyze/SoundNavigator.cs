using System;

namespace Zalnodor.Music.Analyze
{
    /// <summary>
    /// 楽曲の印象(ムード)分類: 13 カテゴリと、それをまとめた 4 グループ
    /// </summary>
    public class SoundNavigator
    {
        /// <summary>
        /// 13 カテゴリ (_SOM_X, 曲属性 1001/0 の INT_VALUE1)。静かなものから激しいものの順。
        /// 0 は未処理 (解析しない取り込みが書く値)。
        /// </summary>
        public enum CategoryID
        {
            NotProcessed = 0,
            Silent = 1,
            Simple,
            Velvety,
            Calm,
            Amber,
            Orthodox,
            Upbeat,
            Drift,
            Urban,
            Sync,
            Sledge,
            Powerful,
            Crazy = 13,
            Unclassifiable,
        }

        /// <summary>
        /// 4 グループ
        /// </summary>
        public enum CategoryID4
        {
            Soft = 1,
            Standard,
            Stylish,
            Aggressive = 4,
            Unclassifiable,
        }

        /// <summary>
        /// 13 カテゴリを 4 グループに変換します (1-4:Soft, 5-7:Standard, 8-10:Stylish, 11-13:Aggressive)
        /// </summary>
        public static CategoryID4 Conv13To4(CategoryID category)
        {
            if (category < CategoryID.Silent || CategoryID.Crazy < category)
            {
                return CategoryID4.Unclassifiable;
            }
            if (category <= CategoryID.Calm)
            {
                return CategoryID4.Soft;
            }
            if (category <= CategoryID.Upbeat)
            {
                return CategoryID4.Standard;
            }
            if (category <= CategoryID.Sync)
            {
                return CategoryID4.Stylish;
            }
            return CategoryID4.Aggressive;
        }

        /// <summary>
        /// カテゴリ名 (機器に書くプレイリスト名)
        /// </summary>
        public static string GetCategoryName(CategoryID category)
        {
            return category.ToString();
        }

        /// <summary>
        /// グループ名 (機器に書くプレイリスト名)
        /// </summary>
        public static string GetCategoryName4(CategoryID4 category)
        {
            return category.ToString();
        }
    }
}
