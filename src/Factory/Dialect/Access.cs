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
        public override string BuildInsertCom()
        {
            StringBuilder stringBuilder = new StringBuilder("insert into " + this.GetTableName());
            StringBuilder stringBuilder2 = new StringBuilder();
            StringBuilder stringBuilder3 = new StringBuilder();
            StringBuilder stringBuilder4 = new StringBuilder();
            SortedDictionary<string, ClassField> sortedDictionary = this.ReaderSqliteAutoMapper();
            if (sortedDictionary == null)
            {
                return null;
            }
            sortedDictionary.Remove(this.GetGuid());
            int num = 0;
            IDictionaryEnumerator dictionaryEnumerator = sortedDictionary.GetEnumerator();
            try
            {
                while (dictionaryEnumerator.MoveNext())
                {
                    ClassField classField = dictionaryEnumerator.Value as ClassField;
                    if (num == 0)
                    {
                        stringBuilder2.Append("[" + dictionaryEnumerator.Key.ToString() + "]");
                        if (classField.Field == null)
                        {
                            stringBuilder4.Append("null");
                        }
                        else if (classField.cType == "DT")
                        {
                            stringBuilder4.Append("'" + ((DateTime)classField.Field).ToString("s") + "'");
                        }
                        else
                        {
                            stringBuilder4.Append("'" + EscapeLiteral(classField.Field) + "'");
                        }
                    }
                    else
                    {
                        stringBuilder2.Append(",[" + dictionaryEnumerator.Key.ToString() + "]");
                        if (classField.Field == null)
                        {
                            stringBuilder4.Append(",null");
                        }
                        else
                        {
                            if (classField.cType == "DT")
                            {
                                DateTime dateTime = (DateTime)classField.Field;
                                stringBuilder4.Append(",'" + dateTime.ToString("s") + "'");
                            }
                            else
                            {
                                stringBuilder4.Append(",'" + EscapeLiteral(classField.Field) + "'");
                            }
                        }
                    }
                    num++;
                }
                stringBuilder3.AppendFormat("{0}  ({1})  values  ({2}) ", stringBuilder, stringBuilder2, stringBuilder4);
                return stringBuilder3.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override string BuildUpdateCom()
        {
            StringBuilder stringBuilder = new StringBuilder();
            StringBuilder stringBuilder2 = new StringBuilder();
            StringBuilder stringBuilder3 = new StringBuilder();
            SortedDictionary<string, object> sortedDictionary = this.ReaderAutoMapper();
            if (sortedDictionary == null)
            {
                return null;
            }
            sortedDictionary.Remove(this.GetGuid());
            int num = 0;
            object keyValue = Globals.GetPropertyValue(this.Entitys, this.GetGuid());
            string keyQuote = keyValue is string || keyValue is Guid ? "'" : "";
            object[] whereParts = new object[4];
            whereParts[0] = this.GetGuid();
            whereParts[1] = "= " + keyQuote;
            whereParts[2] = EscapeLiteral(keyValue);
            whereParts[3] = keyQuote + " ";
            stringBuilder2.Append(string.Concat(whereParts));
            IDictionaryEnumerator dictionaryEnumerator = sortedDictionary.GetEnumerator();
            try
            {
                while (dictionaryEnumerator.MoveNext())
                {
                    if (num == 0)
                    {
                        stringBuilder3.Append("[" + dictionaryEnumerator.Key.ToString() + "]");
                    }
                    else
                    {
                        stringBuilder3.Append(",[" + dictionaryEnumerator.Key.ToString() + "]");
                    }
                    if (dictionaryEnumerator.Value == null)
                    {
                        stringBuilder3.Append(" = null");
                    }
                    else
                    {
                        stringBuilder3.Append(" = '" + (dictionaryEnumerator.Value is DateTime ? ((DateTime)dictionaryEnumerator.Value).ToString("s") : EscapeLiteral(dictionaryEnumerator.Value)) + "'");
                    }
                    num++;
                }
                stringBuilder.AppendFormat("update {0} Set {1} where {2}", this.GetTableName(), stringBuilder3, stringBuilder2);
                return stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override string BuildUpdateCom(string FieldValue, string condition)
        {
            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                stringBuilder.AppendFormat("update [{0}] Set {1} where {2}", this.GetTableName(), FieldValue, condition);
                return stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override string BuildDeleteCom()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("delete from ");
            stringBuilder.Append(this.GetTableName());
            stringBuilder.Append(" where ");
            stringBuilder.Append(this.GetGuid());
            stringBuilder.Append(" = '");
            stringBuilder.Append(EscapeLiteral(Globals.GetPropertyValue(this.Entitys, this.GetGuid())));
            stringBuilder.Append("'");
            return stringBuilder.ToString();
        }
        private static string EscapeLiteral(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }
        public override string BuildDeleteCom(string condition)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("delete from ");
            stringBuilder.Append(this.GetTableName());
            stringBuilder.Append(" where ");
            stringBuilder.Append(condition);
            return stringBuilder.ToString();
        }
        public override string SelectCommand(IList list)
        {
            StringBuilder stringBuilder = new StringBuilder(this.SelectAllCommand());
            if (list == null)
            {
                return stringBuilder.ToString();
            }
            IEnumerator enumerator = list.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    enumerator.Current.ToString();
                }
                return stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override string SelectCommand(string id)
        {
            StringBuilder stringBuilder = new StringBuilder("");
            string text = this.SelectAllCommand();
            stringBuilder.Append(text + " ");
            stringBuilder.Append(" where ");
            stringBuilder.Append(this.GetGuid());
            stringBuilder.Append("=");
            stringBuilder.Append(id);
            return stringBuilder.ToString();
        }
    }
}
