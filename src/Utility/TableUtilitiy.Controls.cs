/*
 * Assigns a table to a DataView only when both are non-null, so a failed table lookup leaves the
 * view's current table in place.
 */
using System.Data;

namespace Zalnodor.Utility
{
    public static partial class TableUtilitiy
    {
        /// <summary>
        /// DataView にテーブルを設定する。テーブルが取れなかった (null) ときは何もしない。
        /// </summary>
        public static void SetDataTableFailSafe(DataView view, DataTable table)
        {
            if (view != null && table != null)
            {
                view.Table = table;
            }
        }
    }
}
