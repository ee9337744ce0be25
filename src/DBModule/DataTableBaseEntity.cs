/*
 * Lets one DataRow act as an entity. The table name is a property instead of an attribute, and
 * fields and values come from DTable's columns and DRow. Reflection.ReaderAutoMapper skips every
 * property declared here, so such an entity gives no fields through reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JALDERO.DBModule
{
    /// <summary>
    /// 以数据表的一行表示的实体
    /// </summary>
    public class DataTableBaseEntity : BaseEntity
    {
        public string TableName { get; set; }
        public string KeyFieldDataType { get; set; }
        public DataTable DTable { get; set; }
        public DataRow DRow { get; set; }
        public string EntityJson { get; set; }
        public Dictionary<string, object> FieldValue { get; set; }

        /// <summary>
        /// 该行主键的值
        /// </summary>
        public object TableGuidKey
        {
            // Uses TableKeyField when set, otherwise the first primary-key column; with neither,
            // GetKey()[0] throws. For a two-column key only the first column is used.
            get { return DRow[string.IsNullOrEmpty(TableKeyField) ? GetKey()[0] : TableKeyField]; }
        }

        public override string GetTableName()
        {
            return TableName;
        }

        public string[] GetKey()
        {
            // Column names in primary-key order, or an empty array when DTable defines no key.
            return Array.ConvertAll(DTable.PrimaryKey, column => column.ColumnName);
        }

        /// <summary>
        /// 字段 → 该行的值
        /// </summary>
        public SortedDictionary<string, object> GetFieldValueList()
        {
            SortedDictionary<string, object> result = new SortedDictionary<string, object>();
            foreach (DataColumn column in DTable.Columns)
            {
                // DBNull is read back as null.
                result[column.ColumnName] = DRow.IsNull(column) ? null : DRow[column];
            }
            return result;
        }

        /// <summary>
        /// 表的字段 → 类型
        /// </summary>
        public SortedDictionary<string, object> GetFiledList()
        {
            SortedDictionary<string, object> result = new SortedDictionary<string, object>();
            foreach (DataColumn column in DTable.Columns)
            {
                // Each value is the column's CLR Type, not its data.
                result[column.ColumnName] = column.DataType;
            }
            return result;
        }

        public void SetValue(string column, object value)
        {
            // Stores DBNull for null, which GetFieldValueList reads back as null.
            DRow[column] = value ?? DBNull.Value;
        }
    }
}
