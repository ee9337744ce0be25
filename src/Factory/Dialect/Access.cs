/*
 * Builds Access-flavoured SQL text for one entity by filling in the abstract builders of
 * DialectFactory. Column names and values come from the base class's mappers, the table from
 * GetTableName and the key column from GetGuid. The key column is removed from the mapped set
 * before the insert and update lists are built, so it appears only in WHERE clauses. Every value
 * literal passes through EscapeLiteral, and DateTime values are written in the sortable "s"
 * format. The base class's Save, Update and Delete execute the strings returned here.
 */
using JALDERO.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
namespace JALDERO.SPL.Factory.Dialect
{
    public class Access : DialectFactory
    {
        public Access(object entitys) : base(entitys)
        {
        }
        /// <summary>
        /// For mapped fields Age = 5 and Name = O'Neil this produces insert into T  ([Age],[Name])
        /// values  ('5','O''Neil') . Columns follow the mapper's sorted key order, each one is
        /// bracketed, and every non-null value is quoted, numbers included. Returns null when the
        /// mapper returns null.
        /// </summary>
        public override string BuildInsertCom()
        {
            StringBuilder sb = new StringBuilder("insert into " + this.GetTableName());
            StringBuilder sbProperInfo = new StringBuilder();
            StringBuilder sbProperGet = new StringBuilder();
            StringBuilder sbProperValue = new StringBuilder();
            SortedDictionary<string, ClassField> SD = this.ReaderSqliteAutoMapper();
            if (SD == null)
            {
                return null;
            }
            // Removing the key column here means the statement never carries a key value.
            SD.Remove(this.GetGuid());
            int i = 0;
            IDictionaryEnumerator dictionaryEnumerator = SD.GetEnumerator();
            try
            {
                while (dictionaryEnumerator.MoveNext())
                {
                    ClassField classField = dictionaryEnumerator.Value as ClassField;
                    // The first entry gets no leading comma and later entries get one, so the
                    // column and value lists stay aligned.
                    if (i == 0)
                    {
                        sbProperInfo.Append("[" + dictionaryEnumerator.Key.ToString() + "]");
                        // A null field becomes the bare word null rather than a quoted literal.
                        if (classField.Field == null)
                        {
                            sbProperValue.Append("null");
                        }
                        else if (classField.cType == "DT")
                        {
                            // DateTime.MinValue formats here as 0001-01-01T00:00:00, which Save
                            // later rewrites to 1900-01-01T00:00:00.
                            sbProperValue.Append("'" + ((DateTime)classField.Field).ToString("s") + "'");
                        }
                        else
                        {
                            sbProperValue.Append("'" + EscapeLiteral(classField.Field) + "'");
                        }
                    }
                    else
                    {
                        sbProperInfo.Append(",[" + dictionaryEnumerator.Key.ToString() + "]");
                        if (classField.Field == null)
                        {
                            sbProperValue.Append(",null");
                        }
                        else
                        {
                            if (classField.cType == "DT")
                            {
                                sbProperValue.Append(",'" + ((DateTime)classField.Field).ToString("s") + "'");
                            }
                            else
                            {
                                sbProperValue.Append(",'" + EscapeLiteral(classField.Field) + "'");
                            }
                        }
                    }
                    i++;
                }
                sbProperGet.AppendFormat("{0}  ({1})  values  ({2}) ", sb, sbProperInfo, sbProperValue);
                return sbProperGet.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// For key Id = 7 this produces update T Set [Age] = '5',[Name] = null where Id= 7 . Values
        /// come from ReaderAutoMapper, not from the ClassField mapper that insert uses. Returns
        /// null when the mapper returns null.
        /// </summary>
        public override string BuildUpdateCom()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder whereCondition = new StringBuilder();
            StringBuilder sbProperValue = new StringBuilder();
            SortedDictionary<string, object> SD = this.ReaderAutoMapper();
            if (SD == null)
            {
                return null;
            }
            SD.Remove(this.GetGuid());
            int i = 0;
            object keyValue = Globals.GetPropertyValue(this.Entitys, this.GetGuid());
            // Only string and Guid keys get quotes, so a numeric key is written as a bare number.
            string keyQuote = keyValue is string || keyValue is Guid ? "'" : "";
            whereCondition.Append(this.GetGuid() + "= " + keyQuote + EscapeLiteral(keyValue) + keyQuote + " ");
            IDictionaryEnumerator dictionaryEnumerator = SD.GetEnumerator();
            try
            {
                while (dictionaryEnumerator.MoveNext())
                {
                    if (i == 0)
                    {
                        sbProperValue.Append("[" + dictionaryEnumerator.Key.ToString() + "]");
                    }
                    else
                    {
                        sbProperValue.Append(",[" + dictionaryEnumerator.Key.ToString() + "]");
                    }
                    if (dictionaryEnumerator.Value == null)
                    {
                        sbProperValue.Append(" = null");
                    }
                    else
                    {
                        // DateTime values use the "s" format; anything else, numbers included, is
                        // escaped text inside quotes.
                        sbProperValue.Append(" = '" + (dictionaryEnumerator.Value is DateTime ? ((DateTime)dictionaryEnumerator.Value).ToString("s") : EscapeLiteral(dictionaryEnumerator.Value)) + "'");
                    }
                    i++;
                }
                sb.AppendFormat("update {0} Set {1} where {2}", this.GetTableName(), sbProperValue, whereCondition);
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Both fragments are inserted verbatim, so the caller supplies complete SET and WHERE text
        /// with its own quoting. Unlike the other builders, this one brackets the table name.
        /// </summary>
        public override string BuildUpdateCom(string FieldValue, string condition)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.AppendFormat("update [{0}] Set {1} where {2}", this.GetTableName(), FieldValue, condition);
                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Produces delete from T where Id = '7'. Unlike BuildUpdateCom, this always quotes the key
        /// value, whatever its type.
        /// </summary>
        public override string BuildDeleteCom()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("delete from ");
            sb.Append(this.GetTableName());
            sb.Append(" where ");
            sb.Append(this.GetGuid());
            sb.Append(" = '");
            sb.Append(EscapeLiteral(Globals.GetPropertyValue(this.Entitys, this.GetGuid())));
            sb.Append("'");
            return sb.ToString();
        }
        /// <summary>
        /// Doubles every single quote, so O'Neil becomes O''Neil inside a quoted literal; null
        /// yields an empty string.
        /// </summary>
        private static string EscapeLiteral(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// The condition follows where unchanged; the caller supplies the whole predicate.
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
        /// The returned text is always SelectAllCommand's unfiltered select; a null list returns it
        /// before any enumeration.
        /// </summary>
        public override string SelectCommand(IList list)
        {
            StringBuilder sb = new StringBuilder(this.SelectAllCommand());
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
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Appends id verbatim with no quotes, so id 7 gives Select [Age],[Id] From [T]  where
        /// Id=7. For a string or Guid key, the caller must supply the quotes.
        /// </summary>
        public override string SelectCommand(string id)
        {
            StringBuilder sb = new StringBuilder("");
            sb.Append(this.SelectAllCommand() + " ");
            sb.Append(" where ");
            sb.Append(this.GetGuid());
            sb.Append("=");
            sb.Append(id);
            return sb.ToString();
        }
    }
}
