/*
 * Builds in-memory working tables from column objects and takes the primary key from the columns
 * themselves. InstantDataTable adds the given columns in order and makes each StrColumn marked
 * PrimaryKey part of the key. IntColumn and StrColumn fix the column type, and a StrColumn can
 * also carry a kind or a default value.
 */
using System;
using System.Collections.Generic;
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
            // Only a StrColumn can join the key. Key columns keep their argument order, so two key
            // columns A then B give the composite key A, B.
            List<DataColumn> keys = new List<DataColumn>();
            foreach (DataColumn column in columns)
            {
                StrColumn str = column as StrColumn;
                if (str != null && str.Kind == ColumnKindType.PrimaryKey)
                {
                    keys.Add(column);
                }
            }
            // With no key columns the table has no primary key, so Rows.Find cannot be used on it.
            if (keys.Count > 0)
            {
                this.PrimaryKey = keys.ToArray();
            }
        }
    }

    /// <summary>
    /// 列の種類
    /// </summary>
    public enum ColumnKindType
    {
        /// <summary>主キー</summary>
        PrimaryKey,
        /// <summary>null を許す</summary>
        AllowNull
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

        public StrColumn(string columnName, ColumnKindType kind)
            : this(columnName)
        {
            this.Kind = kind;
            this.AllowDBNull = kind == ColumnKindType.AllowNull;
        }

        /// <summary>
        /// 列の種類。指定のない列は null を許す既定のまま
        /// </summary>
        public ColumnKindType? Kind { get; private set; }

        public StrColumn(string columnName, string defaultValue)
            : this(columnName)
        {
            this.DefaultValue = defaultValue;
        }
    }
}
