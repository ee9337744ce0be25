/*
 * Builds Oracle statement text from the entity given to the constructor, writing table and column
 * names bare, without the square brackets used for SQL Server. Column values come from
 * ReaderAutoMapper, and the key column named by GetGuid is taken out of inserted and updated
 * columns. Every value, null included, is written as a single-quoted literal passed through
 * EscapeLiteral. Select statements reuse SelectAllCommand's text with its brackets removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JALDERO.Common;

namespace JALDERO.SPL.Factory.Dialect
{
    public class Oracle : DialectFactory
    {
        public Oracle(object entitys): base(entitys)
        {
           
        }

        /// <summary>
        /// Doubles single quotes so the value fits inside a quoted literal; null gives an empty
        /// string, so a null column is written as ''.
        /// </summary>
        private static string EscapeLiteral(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        #region 重写函数
        /// <summary>
        /// Returns null when ReaderAutoMapper gives no map; otherwise names and values are appended
        /// in the map's sorted key order, so each value lines up with its column.
        /// </summary>
        public override string BuildInsertCom()
        {
            StringBuilder sb = new StringBuilder("insert into " + GetTableName());
            StringBuilder sbProperInfo = new StringBuilder();
            StringBuilder sbProperGet = new StringBuilder();
            StringBuilder sbProperValue = new StringBuilder();
            SortedDictionary<string, object> SD = ReaderAutoMapper();
            if (SD == null)
            {
                return null;
            }

            // The key is always left out of the insert, whatever its value.
            SD.Remove(GetGuid());//删除ID

            int i = 0;
            foreach (KeyValuePair<string, object> item in SD)
            {
                if (i == 0)
                {
                    sbProperInfo.Append(item.Key.ToString());
                    sbProperValue.Append("'" + EscapeLiteral(item.Value) + "'");
                }
                else
                {
                    sbProperInfo.Append("," + item.Key.ToString());
                    sbProperValue.Append(",'" + EscapeLiteral(item.Value) + "'");
                }
                i++;


            }

            sbProperGet.AppendFormat("{0}  ({1})  values  ({2}) ", sb, sbProperInfo, sbProperValue);
            return sbProperGet.ToString();
        }

        /// <summary>
        /// Sets every mapped column except the key and matches the row on the key property's value,
        /// read through Globals.GetPropertyValue; returns null when no map is available.
        /// </summary>
        public override string BuildUpdateCom()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder whereCondition = new StringBuilder();
            StringBuilder sbProperValue = new StringBuilder();
            SortedDictionary<string, object> SD = ReaderAutoMapper();
            if (SD == null)
            {
                return null;
            }

            SD.Remove(GetGuid());//删除ID

            int i = 0;
            whereCondition.Append(GetGuid() + "='" + EscapeLiteral(Globals.GetPropertyValue(Entitys, this.GetGuid())) + "'");//设置条件
            foreach (KeyValuePair<string, object> item in SD)
            {

                if (i == 0)
                {
                    sbProperValue.Append(item.Key.ToString());
                    sbProperValue.Append(" = '" + EscapeLiteral(item.Value) + "'");

                }
                else
                {
                    sbProperValue.Append("," + item.Key.ToString());
                    sbProperValue.Append("='" + EscapeLiteral(item.Value) + "'");
                }
                i++;

            }


            // The where clause built above holds the key column and its escaped value, so the
            // update touches only rows with that key.
            sb.AppendFormat("update {0} Set {1} where {2}", GetTableName(), sbProperValue, whereCondition);
            return sb.ToString();
        }

        /// <summary>
        /// The caller's set and where fragments are used verbatim.
        /// </summary>
        public override string BuildUpdateCom(string FieldValue, string condition)
        {

            #region  解析对象
            //拼接语句

            // update  table set fieldname=value where tableid=''
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.AppendFormat("update {0} Set {1} where {2}", GetTableName(), FieldValue, condition);
                return sb.ToString();
            }

            catch (Exception ex)
            {
                throw ex;
            }
            #endregion

        }

        /// <summary>
        /// Deletes the row whose key column equals the entity's key property value, with single
        /// quotes doubled.
        /// </summary>
        public override string BuildDeleteCom()
        {
            #region 解析对象拼接语句
            //拼接语句delete  fieldname =value where  condition 

            StringBuilder sb = new StringBuilder();
            sb.Append("delete from ");
            sb.Append(this.GetTableName());
            sb.Append(" where ");
            sb.Append(this.GetGuid());
            sb.Append(" = '");
            sb.Append(EscapeLiteral(Globals.GetPropertyValue(this.Entitys, this.GetGuid())));
            sb.Append("'");
            return sb.ToString();
            #endregion

        }

        /// <summary>
        /// The condition is used verbatim and, unlike the SQL Server dialect, is not checked for
        /// emptiness.
        /// </summary>
        public override string BuildDeleteCom(string condition)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("delete from ");
            sb.Append(this.GetTableName());
            sb.Append(" where ");
            sb.Append(condition);
            return sb.ToString();

        }

        /// <summary>
        /// Strips every [ and ] from SelectAllCommand's text because Oracle does not accept
        /// bracketed names, so [Orders] becomes Orders.
        /// </summary>
        public override string SelectCommand(IList list)
        {

            #region 解析对象拼接语句
            //拼接语句

            StringBuilder sb = new StringBuilder(SelectAllCommand().Replace("[", "").Replace("]", ""));
            if (list == null)
            {
                return sb.ToString();
            }
            IEnumerator ie = list.GetEnumerator();
            try
            {
                while (ie.MoveNext())
                {

                    ie.Current.ToString();

                }
                return sb.ToString();
            }
            catch (Exception e)
            {
                throw e;
            }

            #endregion

        }

        /// <summary>
        /// Adds a where clause on the key column with the quotes in id doubled; a null id matches
        /// ''.
        /// </summary>
        public override string SelectCommand(string id)
        {

            #region 解析对象拼接语句
            //拼接语句
            StringBuilder sb = new StringBuilder("");
            sb.Append(SelectAllCommand().Replace("[", "").Replace("]", "") + " ");
            sb.Append(" where ");
            sb.Append(GetGuid());
            sb.Append("=");
            sb.Append("'" + (id ?? string.Empty).Replace("'", "''") + "'");
            return sb.ToString();



            #endregion


        }
        #endregion

    }
}
