/*
 * Builds SQL Server statement text from the entity passed to the constructor, with table and
 * column names in square brackets and every value written as a quoted literal. The insert and the
 * entity-based update follow one sequence. They take a column-to-value map, either from a
 * DataTableBaseEntity's field list or from ReaderAutoMapper, and overwrite blank values with
 * column defaults from GetDefalutValueData. They then drop the row-id and key columns, URL-decode
 * strings, format dates and double single quotes. Delete and select match the row on the key
 * column named by GetGuid.
 */
using System;
using System.Collections;
using System.Text;
using JALDERO.Common;
using System.Collections.Generic;

namespace JALDERO.SPL.Factory.Dialect
{
    public class MsSqlServer : DialectFactory
    {
        /// <summary>
        /// Only forwards the entity to DialectFactory; every builder below reads it back through
        /// Entitys.
        /// </summary>
        public MsSqlServer(object entitys): base(entitys)
        {
           
        }

        #region 重写函数
        /// <summary>
        /// Returns an insert statement, or null when no column map could be obtained; Entitys must
        /// be a BaseEntity, because GetDefalutValueData is called on the cast result without a null
        /// check.
        /// </summary>
        public override string BuildInsertCom()
        {
            StringBuilder sb = new StringBuilder("insert into [" + GetTableName() + "]");
            StringBuilder sbProperInfo = new StringBuilder();
            StringBuilder sbProperGet = new StringBuilder();
            StringBuilder sbProperValue = new StringBuilder();

            SortedDictionary<string, object> SD;

            JALDERO.DBModule.BaseEntity entity = Entitys as JALDERO.DBModule.BaseEntity;
            bool IsTableEntity = Entitys is JALDERO.DBModule.DataTableBaseEntity;
            SortedDictionary<string, object> fieldList = new SortedDictionary<string, object>();
            SortedDictionary<string, Object> DefaultList = entity.GetDefalutValueData(entity.GetTableName());
            // A DataTableBaseEntity supplies its own field-value list; any other entity is mapped
            // by ReaderAutoMapper.
            if (IsTableEntity)
            {
                SD = ((JALDERO.DBModule.DataTableBaseEntity)Entitys).GetFieldValueList();
                fieldList = ((JALDERO.DBModule.DataTableBaseEntity)Entitys).GetFiledList();
                if (fieldList.ContainsKey("rec_id"))
                {
                    fieldList.Remove("rec_id");
                }
            }
            else
            {
                SD = ReaderAutoMapper();
            }
            if (SD == null)
            {
                return null;
            }
            if (DefaultList.Count > 0)
            {

                foreach (KeyValuePair<string, object> items in DefaultList)
                {
                    // Only columns already present in the map can receive a default.
                    if (!SD.ContainsKey(items.Key))
                    {
                        continue;
                    }
                    string defaultRecord = string.Empty;
                    if (SD[items.Key.ToString()] == null)
                    {
                        defaultRecord = "null";
                    }
                    else
                    {
                        defaultRecord = SD[items.Key.ToString()].ToString();
                    }
                    // A value counts as blank when it is null, equals the empty Guid text, or
                    // contains 1900-1-1 once slashes are turned into dashes, so a date rendered as
                    // 1900/1/1 is treated as unset.
                    if (defaultRecord == "null" || defaultRecord.Replace("/", "-").IndexOf("1900-1-1") > -1 || defaultRecord == Guid.Empty.ToString())
                    {
                        object defaultValue = null;
                        // (newid()) yields a fresh Guid and (getdate()) the current local time;
                        // any other default loses its doubled parentheses and its quotes, so ((0))
                        // becomes 0.
                        switch (DefaultList[items.Key.ToString()].ToString())
                        {
                            case "(newid())":
                                defaultValue = Guid.NewGuid();
                                break;
                            case "(getdate())":
                                defaultValue = DateTime.Now;
                                break;
                            default:
                                defaultValue = DefaultList[items.Key.ToString()].ToString().Replace("((", "").Replace("))", "").Replace("'", "");
                                break;
                        }
                        SD[items.Key.ToString()] = defaultValue;
                    }


                }
            }
            // rec_id is never written by the insert, whichever source the map came from.
            if (SD.ContainsKey("rec_id"))
            {
                SD.Remove("rec_id");
            }
            // For a table entity with a uniqueidentifier key whose value renders as empty text, a
            // new Guid is stored on the entity through SetValue and in FieldValue, which is first
            // filled from GetFieldValueList while it is still null.
            if (IsTableEntity)
            {
                JALDERO.DBModule.DataTableBaseEntity dbObject = Entitys as JALDERO.DBModule.DataTableBaseEntity;
                string tableKey = dbObject.TableKeyField;

                if (dbObject.FieldValue == null)
                {
                    dbObject.FieldValue = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, object> item in dbObject.GetFieldValueList())
                    {
                        dbObject.FieldValue.Add(item.Key, item.Value);
                    }
                }
                if (dbObject.KeyFieldDataType == "uniqueidentifier")
                {
                    if (string.Empty == dbObject.FieldValue[tableKey].ToString())
                    {
                        Guid newKey = Guid.NewGuid();
                        dbObject.SetValue(tableKey, newKey);
                        dbObject.FieldValue[tableKey] = newKey;
                    }
                }


            }
            // The key column is left out of the insert when its value is unset: a Guid key that is
            // null or Guid.Empty, or a non-Guid key that is null or 0; a value that is not an int
            // also reads as null through the as cast.
            string KeyProperty = GetGuid();
            if (GetProgertyType(KeyProperty) == typeof(Guid))
            {
                Guid? fieldValue = (Guid?)GetPropertyValue(KeyProperty);
                if (fieldValue == Guid.Empty || fieldValue == null)
                {
                    SD.Remove(KeyProperty);//删除ID
                }
            }
            else
            {
                if (KeyProperty != null)
                {
                    int? fieldValue = GetPropertyValue(KeyProperty) as int?;
                    if (fieldValue == null || fieldValue == 0)
                    {
                        SD.Remove(KeyProperty);//删除ID
                    }
                }
            }


            // i only decides whether a leading comma is needed; names and values are appended in
            // the map's sorted key order, so each value lines up with its column.
            int i = 0;
            foreach (KeyValuePair<string, object> item in SD)
            {
                // Plus signs are swapped for the [J] marker before UrlDecode, which would
                // otherwise turn them into spaces; the marker is turned back into + once the value
                // is quoted.
                object propValue =""; //处理Json  加号产生的问题
                if (item.Value == null)
                    propValue = null;
                else
                {
                    if (item.Value is string)
                    {
                        propValue = Globals.UrlDecode(item.Value.ToString().Replace("+", "[J]"));
                    }
                    else
                    {
                        propValue = item.Value;
                    }
                }

                if (propValue != null)
                {
                    // Dates are written to the minute, dropping seconds, and then take the string
                    // branch below.
                    if (propValue is DateTime || propValue is Nullable<DateTime>)
                    {
                        propValue = ((DateTime)propValue).ToString("yyyy-MM-dd HH:mm");


                    }
                }

                if (i == 0)
                {
                    sbProperInfo.Append("[" + item.Key.ToString() + "]");

                    // Strings have each single quote doubled and the [B] marker replaced by two
                    // quotes, so O'Neil is written as 'O''Neil'.
                    if (propValue is string)
                    {
                        sbProperValue.Append("'" + (propValue as string).Replace("'", "''").Replace("[B]", "''") + "'").Replace("[J]", "+");
                    }
                    else
                    {
                        // Other values are quoted through their ToString text; a null concatenates
                        // as nothing, so a null column is written as '' rather than the null
                        // keyword.
                        sbProperValue.Append("'" + propValue + "'");
                    }
                }
                else
                {
                    sbProperInfo.Append(",[" + item.Key.ToString() + "]");
                    if (propValue is string)
                    {
                        sbProperValue.Append(",'" + (propValue as string).Replace("'", "''").Replace("[B]", "''").Replace("[J]", "+") + "'");
                    }
                    else
                    {
                        sbProperValue.Append(",'" + propValue + "'");
                    }
                }
                i++;
            }

            // Both lists are wrapped in parentheses after insert into [table].
            sbProperGet.AppendFormat("{0}  ({1})  values  ({2}) ", sb, sbProperInfo, sbProperValue);
            // Literals that mark an unset date are rewritten as null in the finished text:
            // DateTime.MinValue, formatted above as '0001-01-01 00:00', becomes null; any leftover
            // [J] markers become +.
            return sbProperGet.ToString().Replace("'0001-01-01'", "null").Replace("'0001-01-01 00:00'", "null").Replace("'1900-01-01'", "null").Replace("[J]", "+");
        }

        /// <summary>
        /// Returns an update that sets every mapped column except the key and matches the row on
        /// the key value, or null when no map is available; as with the insert, Entitys must be a
        /// BaseEntity.
        /// </summary>
        public override string BuildUpdateCom()
        {
            StringBuilder whereCondition = new StringBuilder();
            StringBuilder sbProperValue = new StringBuilder();

            SortedDictionary<string, object> SD;


            JALDERO.DBModule.BaseEntity entity = Entitys as JALDERO.DBModule.BaseEntity;
            bool IsTableEntity = Entitys is JALDERO.DBModule.DataTableBaseEntity;
            SortedDictionary<string, Object> DefaultList = entity.GetDefalutValueData(entity.GetTableName());
            SortedDictionary<string, object> fieldList = new SortedDictionary<string, object>();
            if (IsTableEntity)
            {
                SD = ((JALDERO.DBModule.DataTableBaseEntity)Entitys).GetFieldValueList();
                fieldList = ((JALDERO.DBModule.DataTableBaseEntity)Entitys).GetFiledList();
                // Here the row-id column is named RecID, not rec_id as in the insert.
                if (fieldList.ContainsKey("RecID"))
                {
                    fieldList.Remove("RecID");
                }
            }
            else
            {
                SD = ReaderAutoMapper();
            }
            if (SD == null)
            {
                return null;
            }
            if (DefaultList.Count > 0)
            {

                foreach (KeyValuePair<string, object> items in DefaultList)
                {
                    if (!SD.ContainsKey(items.Key))
                    {
                        continue;
                    }
                    string defaultRecord = string.Empty;
                    if (SD[items.Key.ToString()] == null)
                    {
                        defaultRecord = "null";
                    }
                    else
                    {
                        defaultRecord = SD[items.Key.ToString()].ToString();
                    }
                    // Blank detection here has no empty-Guid test, so only null and 1900-1-1
                    // values take a default.
                    if (defaultRecord == "null" || defaultRecord.Replace("/", "-").IndexOf("1900-1-1") > -1)
                    {
                        object defaultValue = null;
                        switch (DefaultList[items.Key.ToString()].ToString())
                        {
                            case "(newid())":
                                defaultValue = Guid.NewGuid();
                                break;
                            case "(getdate())":
                                defaultValue = DateTime.Now;
                                break;
                            default:
                                // Every parenthesis and quote is stripped from other defaults, so
                                // ('abc') becomes abc and ((0)) becomes 0.
                                defaultValue = DefaultList[items.Key.ToString()].ToString().Replace("(", "").Replace(")", "").Replace("'", "");
                                break;
                        }
                        SD[items.Key.ToString()] = defaultValue;
                    }


                }
            }

            if (SD.ContainsKey("RecID"))
            {
                SD.Remove("RecID");
            }


            // The key is removed from the set list whatever its value, because it goes into the
            // where clause instead.
            SD.Remove(GetGuid());//删除ID

            int i = 0;
            // A table entity reads the key from its DRow, any other entity from the key property;
            // Convert.ToString turns a null key into an empty string, giving key='', and the key
            // column name is not bracketed.
            if (IsTableEntity)
                whereCondition.Append(GetGuid() + "='" + Convert.ToString((Entitys as DBModule.DataTableBaseEntity).DRow[GetGuid()]).Replace("'", "''") + "'");
            else
               whereCondition.Append(GetGuid() + "='" + Convert.ToString(Globals.GetPropertyValue(Entitys, GetGuid())).Replace("'", "''") + "'");

            foreach (KeyValuePair<string, object> item in SD)
            {
                // Strings and dates are handled as in the insert; null values are written as ''
                // since no null keyword is emitted.
                object propValue = item.Value is  string? Globals.UrlDecode(item.Value.ToString().Replace("+", "[J]")): item.Value;
                if (propValue != null)
                {
                    if (propValue is DateTime || propValue is Nullable<DateTime>)
                    {
                        propValue = ((DateTime)propValue).ToString("yyyy-MM-dd HH:mm");


                    }
                }

                if (i == 0)
                {
                    sbProperValue.Append("[" + item.Key.ToString() + "]");

                    if (propValue is string)
                    {
                        sbProperValue.Append(" = '" + (propValue as string).Replace("'", "''").Replace("[B]", "''").Replace("[J]", "+") + "'");
                    }
                    else
                    {
                        sbProperValue.Append(" = '" + propValue + "'");
                    }
                }
                else
                {
                    sbProperValue.Append(",[" + item.Key + "]");
                    if (propValue is string)
                    {
                        sbProperValue.Append(" = '" + (propValue as string).Replace("'", "''").Replace("[B]", "''").Replace("[J]", "+") + "'");
                    }
                    else
                    {
                        sbProperValue.Append(" = '" + propValue + "'");
                    }
                }
                i++;

            }

            StringBuilder sb = new StringBuilder();
            // Unlike the insert, no unset-date literals are turned into null here, so
            // DateTime.MinValue is written as '0001-01-01 00:00'.
            sb.AppendFormat("update [{0}] Set {1} where {2}", GetTableName(), sbProperValue, whereCondition);
            return sb.ToString();
        }

        /// <summary>
        /// The caller's set and where fragments are used verbatim, so they must already be valid
        /// SQL with any quoting done by the caller.
        /// </summary>
        public override string BuildUpdateCom(string FieldValue, string condition)
        {

            #region  解析对象
            //拼接语句

            // update  table set fieldname=value where tableid=''
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.AppendFormat("update [{0}] Set {1} where {2}", GetTableName(), FieldValue, condition);
                return sb.ToString();

            }

            catch (Exception ex)
            {
                throw ex;
            }
            #endregion

        }

        /// <summary>
        /// Deletes the row whose key equals the entity's key: a table entity supplies TableGuidKey,
        /// any other entity its key property, each with single quotes doubled.
        /// </summary>
        public override string BuildDeleteCom()
        {
            #region 解析对象拼接语句
            //拼接语句delete  fieldname =value where  condition 

            StringBuilder sb = new StringBuilder();
            sb.Append("delete from ");
            sb.Append("[" + GetTableName() + "]");
            sb.Append(" where ");
            sb.Append(GetGuid());
            sb.Append(" = '");
            if (Entitys is JALDERO.DBModule.DataTableBaseEntity)
            {
                string key = ((JALDERO.DBModule.DataTableBaseEntity)Entitys).TableGuidKey.ToString();
                sb.Append(key.Replace("'", "''"));
            }
            else
            {
                sb.Append(Convert.ToString(Globals.GetPropertyValue(Entitys, GetGuid())).Replace("'", "''"));
            }




            sb.Append("'");
            return sb.ToString();
            #endregion

        }



        /// <summary>
        /// The condition is used verbatim; a null or empty one throws instead of producing a
        /// statement with no filter. The table name is not bracketed here.
        /// </summary>
        public override string BuildDeleteCom(string condition)
        {
            if (string.IsNullOrEmpty(condition))
            {
                throw new Exception("条件不能为空");
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("delete from ");
            sb.Append(GetTableName());
            sb.Append(" where ");
            sb.Append(condition);
            return sb.ToString();
        }

        /// <summary>
        /// Returns the text from SelectAllCommand; a null list returns it straight away.
        /// </summary>
        public override string SelectCommand(IList list)
        {

            #region 解析对象拼接语句
            //拼接语句

            StringBuilder sb = new StringBuilder(SelectAllCommand());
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
        /// Appends a where clause matching the key column to id with single quotes doubled; a null
        /// id matches ''.
        /// </summary>
        public override string SelectCommand(string id)
        {

            #region 解析对象拼接语句
            //拼接语句
            StringBuilder sb = new StringBuilder("");
            sb.Append(SelectAllCommand() + " ");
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
