/*
 * Counts the rows of a named table through DbSql.GetSingle, with an optional filter.
 */
using System;
using System.Data.SqlClient;
using JALDERO.DAL;

namespace JALDERO.SPL.ORM
{
    public class CommonSqlExecute
    {
        /// <summary>
        /// 获取记录数
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public static int GetResultNum(string TableName, string where)
        {

            string sql = "select count(*) from {0} ";

            sql = string.Format(sql, TableName);
            // An empty where gives an unfiltered count; any other text is appended after where
            // verbatim.
            if (where != "")
            {
                sql = sql + "where " + where;
            }
            try
            {
                // The scalar is parsed from its text, so a non-numeric result throws.
                return int.Parse(new DbSql().GetSingle(sql).ToString());
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
