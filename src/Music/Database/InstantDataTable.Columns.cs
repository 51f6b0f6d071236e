/*
 * Two DataColumn shorthands that fix the column type at construction: BoolColumn always holds
 * bool, and EasyColumn takes its type from the caller.
 */
using System;
using System.Data;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// bool型の列
    /// </summary>
    public class BoolColumn : DataColumn
    {
        public BoolColumn(string columnName)
            : base(columnName, typeof(bool))
        {
        }
    }

    /// <summary>
    /// 型を指定する列
    /// </summary>
    public class EasyColumn : DataColumn
    {
        public EasyColumn(string columnName, Type dataType)
            : base(columnName, dataType)
        {
        }
    }
}
