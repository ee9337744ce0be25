/*
 * Base class for mapped entities. It carries the connection settings used for the entity's
 * statements and takes the table name from TableAttribute. It can switch to a per-table connection
 * from connectionStrings and read a table's column defaults over that connection.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using JALDERO.DAL;

namespace JALDERO.DBModule
{
    public class BaseEntity
    {
        /// <summary>
        /// Each instance gets its own context, so changing DbType on one entity leaves the others
        /// unchanged.
        /// </summary>
        public BaseEntityDataContext DataContext { get; set; } = new BaseEntityDataContext();
        /// <summary>
        /// DataTableBaseEntity.TableGuidKey uses this to choose the key column.
        /// </summary>
        public string TableKeyField { get; set; }

        public virtual string GetTableName()
        {
            TableAttribute table = (TableAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TableAttribute));
            // With no attribute the name is an empty string, not null.
            return table == null ? "" : table.TableName;
        }

        /// <summary>
        /// 表在 connectionStrings 中有连接时用它（providerName 为 DbType），否则无连接的取默认连接
        /// </summary>
        public void SetConn(string tableName)
        {
            // The connectionStrings entry is looked up by the table's name, e.g. an entry named
            // "orders" serves the orders table.
            ConnectionStringSettings setting = string.IsNullOrEmpty(tableName) ? null : ConfigurationManager.ConnectionStrings[tableName];
            if (setting != null)
            {
                // providerName becomes DbType, so it has to be one of the names DbSql.Open
                // accepts.
                DataContext = new BaseEntityDataContext { DbConnention = setting.ConnectionString, DbType = setting.ProviderName };
            }
            else if (DataContext == null || string.IsNullOrEmpty(DataContext.DbConnention))
            {
                // Only replaces a context that lacks a connection string; a context with one stays
                // as it is.
                DataContext = new BaseEntityDataContext();
            }
        }

        /// <summary>
        /// 表各字段的默认值（字段名 → 数据库保存的默认值）
        /// </summary>
        public SortedDictionary<string, object> GetDefalutValueData(string tableName)
        {
            string sql = DataContext.DbType == "Sqlite"
                ? "select name, dflt_value from pragma_table_info(@table) where dflt_value is not null"
                : "select COLUMN_NAME, COLUMN_DEFAULT from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = @table and COLUMN_DEFAULT is not null";
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@table", tableName } };
            SortedDictionary<string, object> result = new SortedDictionary<string, object>();
            foreach (DataRow row in new DbSql(DataContext.DbConnention, DataContext.DbType).ExecuteQuery(sql, parameters).Rows)
            {
                // Keyed by column name, with the default as the text the database reports for its
                // default expression.
                result[row[0].ToString()] = row[1];
            }
            return result;
        }
    }
}
