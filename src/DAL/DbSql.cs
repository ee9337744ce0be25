/*
 * Opens a new connection for each call, runs one command and disposes both before returning, so no
 * connection or transaction outlives a method. The connection string and DbType come from the
 * constructor, or from BaseEntityDataContext when empty. Query results are loaded fully into
 * DataTables before the connection closes. Table names and conditions are joined into SQL text as
 * given; only the dictionary overload of ExecuteQuery and RunProcedure take parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using JALDERO.DBModule;
using Microsoft.Data.Sqlite;
using Oracle.ManagedDataAccess.Client;

namespace JALDERO.DAL
{
    /// <summary>
    /// 数据访问：按 dbType（"SqlServer"、"Access"、"Sqlite"、"Ocrale"）打开连接并执行 SQL
    /// </summary>
    public class DbSql
    {
        /// <summary>
        /// Set once by the constructor and used by every call to Open.
        /// </summary>
        private string connStr;
        private string dbType;

        /// <summary>
        /// 配置中的默认连接
        /// </summary>
        public DbSql() : this(null, null)
        {
        }

        public DbSql(string connStr, string dbType)
        {
            BaseEntityDataContext defaultContext = new BaseEntityDataContext();
            // An empty string counts as absent, the same as null.
            this.connStr = string.IsNullOrEmpty(connStr) ? defaultContext.DbConnention : connStr;
            this.dbType = string.IsNullOrEmpty(dbType) ? defaultContext.DbType : dbType;
        }

        private DbConnection Open()
        {
            DbConnection conn;
            // The match is exact and case-sensitive. Any other value, including null, throws on
            // the first call rather than at construction.
            switch (dbType)
            {
                case "SqlServer":
                    conn = new SqlConnection(connStr);
                    break;
                case "Access":
                    conn = new OleDbConnection(connStr);
                    break;
                case "Sqlite":
                    conn = new SqliteConnection(connStr);
                    break;
                case "Ocrale":
                    conn = new OracleConnection(connStr);
                    break;
                default:
                    throw new NotSupportedException("数据库类型不支持: " + dbType);
            }
            // The connection is returned open, and each caller disposes it through its using
            // block.
            conn.Open();
            return conn;
        }

        private static DbCommand CreateCommand(DbConnection conn, string sql, IDictionary<string, object> parameters)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> item in parameters)
                {
                    DbParameter parameter = cmd.CreateParameter();
                    parameter.ParameterName = item.Key;
                    // ADO.NET represents SQL NULL as DBNull.Value, so a null entry is sent as
                    // that.
                    parameter.Value = item.Value ?? DBNull.Value;
                    cmd.Parameters.Add(parameter);
                }
            }
            return cmd;
        }

        /// <summary>
        /// 执行SQL，返回影响的行数
        /// </summary>
        public int ExecuteSql(string sql)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = CreateCommand(conn, sql, null))
            {
                // The using blocks dispose the command before the connection.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在一个事务中执行SQL，失败时回滚并抛出
        /// </summary>
        public int ExecuteSqlTran(string sql)
        {
            using (DbConnection conn = Open())
            using (DbTransaction tran = conn.BeginTransaction())
            using (DbCommand cmd = CreateCommand(conn, sql, null))
            {
                // ADO.NET doesn't attach the transaction to the command by itself, so it is set
                // here before execution.
                cmd.Transaction = tran;
                try
                {
                    int rows = cmd.ExecuteNonQuery();
                    tran.Commit();
                    return rows;
                }
                catch
                {
                    // Rolls back every statement in the text, then rethrows the original exception
                    // unchanged.
                    tran.Rollback();
                    throw;
                }
            }
        }

        public DataTable ExecuteQuery(string sql)
        {
            return ExecuteQuery(sql, null);
        }

        public DataTable ExecuteQuery(string sql, IDictionary<string, object> parameters)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = CreateCommand(conn, sql, parameters))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                // DataTable.WriteXml refuses a table without a name, so WriteToXml depends on this
                // one.
                DataTable dt = new DataTable("Table");
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// 第一行第一列的值，无则为 null
        /// </summary>
        public object GetSingle(string sql)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = CreateCommand(conn, sql, null))
            {
                object result = cmd.ExecuteScalar();
                // ExecuteScalar gives null when there is no row and DBNull for a SQL NULL, and
                // both become null here.
                return result == DBNull.Value ? null : result;
            }
        }

        public DataTable GetDTByTable(string tableName)
        {
            return ExecuteQuery("select * from " + tableName);
        }

        public DataTable GetDTByTable(string tableName, string condition)
        {
            // The condition comes without "where", e.g. ("users", "age > 30") gives "select * from
            // users where age > 30".
            return ExecuteQuery("select * from " + tableName + " where " + condition);
        }

        /// <summary>
        /// 表的结构（无数据行）
        /// </summary>
        public DataTable GetDTStrucByTable(string tableName)
        {
            // "1 = 0" matches no row, so only the columns come back.
            return GetDTByTable(tableName, "1 = 0");
        }

        /// <summary>
        /// 查询结果写入 XML 文件
        /// </summary>
        public void WriteToXml(string sql, string path)
        {
            // GetFullPath makes a bare file name resolve to the current directory. Without it
            // GetDirectoryName would return an empty string, which CreateDirectory rejects.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            ExecuteQuery(sql).WriteXml(path);
        }

        /// <summary>
        /// 运行存储过程（isProcedure 为 false 时按 SQL 文本执行），返回各结果集
        /// </summary>
        public DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, bool isProcedure)
        {
            using (DbConnection conn = Open())
            using (DbCommand cmd = CreateCommand(conn, storedProcName, null))
            {
                cmd.CommandType = isProcedure ? CommandType.StoredProcedure : CommandType.Text;
                // A null parameter array is treated as empty.
                foreach (IDataParameter parameter in parameters ?? new IDataParameter[0])
                {
                    cmd.Parameters.Add(parameter);
                }
                DataSet ds = new DataSet();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // DataTable.Load moves the reader to the next result set and closes it after
                    // the last one. The loop therefore adds one table per result set.
                    while (!reader.IsClosed)
                    {
                        DataTable dt = new DataTable();
                        dt.Load(reader);
                        ds.Tables.Add(dt);
                    }
                }
                return ds;
            }
        }
    }
}
