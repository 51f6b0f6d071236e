using System;
using System.Data;

namespace Zalnodor.Music.Database
{
    /// <summary>
    /// 列を指定して作成する作業用テーブル
    /// </summary>
    public class InstantDataTable : DataTable
    {
        public InstantDataTable(string tableName, params DataColumn[] columns)
            : base(tableName)
        {
            this.Columns.AddRange(columns);
        }
    }

    /// <summary>
    /// int型の列
    /// </summary>
    public class IntColumn : DataColumn
    {
        public IntColumn(string columnName)
            : base(columnName, typeof(int))
        {
        }
    }

    /// <summary>
    /// string型の列
    /// </summary>
    public class StrColumn : DataColumn
    {
        public StrColumn(string columnName)
            : base(columnName, typeof(string))
        {
        }

        public StrColumn(string columnName, string defaultValue)
            : this(columnName)
        {
            this.DefaultValue = defaultValue;
        }
    }
}
