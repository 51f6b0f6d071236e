/*
 * Classifies song mood into thirteen ordered categories and four coarser groups, and decides
 * whether a category belongs to a library-tree node. Conv13To4 folds categories into groups by
 * contiguous ranges, and IsInNode resolves a node ID first as a category node and then as a group
 * node through Conv13To4.
 */
using System;
using System.Collections.Generic;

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
            /// <summary>
            /// Takes the value 14, one past Crazy, so Conv13To4 maps it to the Unclassifiable
            /// group.
            /// </summary>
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
            /// <summary>
            /// Takes the value 5, outside the four groups.
            /// </summary>
            Unclassifiable,
        }

        /// <summary>
        /// 13 カテゴリを 4 グループに変換します (1-4:Soft, 5-7:Standard, 8-10:Stylish, 11-13:Aggressive)
        /// </summary>
        public static CategoryID4 Conv13To4(CategoryID category)
        {
            // NotProcessed (0), Unclassifiable (14) and any other number cast into the enum fall
            // outside 1-13 and map to the Unclassifiable group.
            if (category < CategoryID.Silent || CategoryID.Crazy < category)
            {
                return CategoryID4.Unclassifiable;
            }
            // The upper bounds are tested in ascending order, so each test only caps the range;
            // Amber (5) fails the Calm (4) test and passes the Upbeat (7) test, giving Standard.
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
        /// ライブラリのツリーのカテゴリノードの ID (MainFrameForm.InitializeLibraryTargetView) → 13 カテゴリ
        /// </summary>
        private static readonly Dictionary<string, CategoryID> nodeCategories = new Dictionary<string, CategoryID>()
        {
            { "4F2C8271-E0F4-4d4b-8ACD-AEFAD2F27A5C", CategoryID.Silent },
            { "BD918FE2-5140-4cf7-BC4F-855140ECF1D2", CategoryID.Simple },
            { "FAAF5B76-8430-49f7-AF15-92D595E5FEC4", CategoryID.Velvety },
            { "85409CED-F987-4295-AD00-26B3BA3C4C78", CategoryID.Calm },
            { "4DF83C2C-4F41-45dd-9254-B9E8FACE6F24", CategoryID.Amber },
            { "C1FB53F3-092B-425d-AA6F-98C2249D8C19", CategoryID.Orthodox },
            { "0369906A-4BCF-4f67-ADF2-2A173DF3B6F3", CategoryID.Upbeat },
            { "4023ABF8-B49B-4759-A4AA-2D422709F26F", CategoryID.Drift },
            { "7721E2AF-BD6A-4948-B403-7A0E7A06EDA9", CategoryID.Urban },
            { "1148BD46-C32D-4157-9931-D68D471E859C", CategoryID.Sync },
            { "059E1AB6-972D-454c-9F9A-8BAE94C36852", CategoryID.Sledge },
            { "9E286252-FA6D-4b1a-A614-4D7F49B337F0", CategoryID.Powerful },
            { "28F7B455-F99D-4f9d-8B4C-EE38C2CFA696", CategoryID.Crazy },
        };

        /// <summary>
        /// グループのノードの ID → 4 グループ
        /// </summary>
        private static readonly Dictionary<string, CategoryID4> nodeGroups = new Dictionary<string, CategoryID4>()
        {
            { "6b543020-c34a-4a22-9b5e-1bb1accc5379", CategoryID4.Soft },
            { "ecd56503-4fab-4263-9772-8928fcdcf71c", CategoryID4.Standard },
            { "2814e8da-0cd1-4187-a24b-43c71f545a20", CategoryID4.Stylish },
            { "41232664-06ea-4e98-9a95-9bdf20a96821", CategoryID4.Aggressive },
        };

        /// <summary>
        /// カテゴリが、ID のカテゴリノードのものか (グループのノードは Conv13To4 でそのグループになるカテゴリ)
        /// </summary>
        public static bool IsInNode(CategoryID category, string nodeID)
        {
            CategoryID c;
            // Lookups use the default case-sensitive string comparison, so a node ID must match
            // the letter case in the tables exactly.
            if (nodeCategories.TryGetValue(nodeID, out c))
            {
                return category == c;
            }
            CategoryID4 group;
            // An ID found in neither table gives false; for a group node, Urban (9) converts to
            // Stylish and so belongs to the Stylish node.
            return nodeGroups.TryGetValue(nodeID, out group) && Conv13To4(category) == group;
        }

        /// <summary>
        /// カテゴリ名 (機器に書くプレイリスト名)
        /// </summary>
        public static string GetCategoryName(CategoryID category)
        {
            // Enum.ToString gives the member name, such as "Velvety"; a number with no named
            // member comes back as its digits.
            return category.ToString();
        }

        /// <summary>
        /// グループ名 (機器に書くプレイリスト名)
        /// </summary>
        public static string GetCategoryName4(CategoryID4 category)
        {
            // A group value with no named member, such as 0, comes back as its digits.
            return category.ToString();
        }
    }
}
