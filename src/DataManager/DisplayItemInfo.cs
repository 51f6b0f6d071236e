using System;

namespace Zalnodor.DataManager
{
    /// <summary>
    /// 表示項目情報構造体
    /// </summary>
    public class DisplayItemInfo : IComparable<DisplayItemInfo>
    {
        /// <summary>
        /// 楽曲リスト項目ID
        /// </summary>
        public DisplayItemId itemId;

        /// <summary>
        /// 表示／非表示
        /// </summary>
        public bool visible;

        /// <summary>
        /// 幅(Pixel)
        /// </summary>
        public int width;

        /// <summary>
        /// 表示位置
        /// </summary>
        public int position;

        /// <summary>
        /// カラムヘッダー表示文字列
        /// </summary>
        public string columnHeaderText;

        /// <summary>
        /// カラム名
        /// </summary>
        public string columnName;

        public bool sortColumn;

        /// <summary>
        /// Orders by position ascending and ignores the other fields. Equal positions compare as
        /// equal, so Sort may leave such items in any order. A null item throws.
        /// </summary>
        public int CompareTo(DisplayItemInfo item)
        {
            return position.CompareTo(item.position);
        }
    }
}
