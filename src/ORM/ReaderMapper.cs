/*
 * Turns the public properties of a wrapped object into SQL insert, update and delete statements
 * and runs them through DbSql. Reflection reads each declared property into a Hashtable. The build
 * methods join those names and quoted values into SQL text, and Add, Update or Delete executes it,
 * turning any exception into -1. Obj, TableName and Guid are shared state that must be set before
 * these calls. Guid names the key property, and its current value picks the row.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Reflection;
using System.Collections.Generic;

using JALDERO.DAL;

namespace JALDERO.SPL.ORM
{
    public class ReaderMapper
    {

        /// <summary>
        /// Entity whose properties become the columns; every reflection call reads it, so a null
        /// here makes those calls throw.
        /// </summary>
        private object _obj;
        private string _tablename;
        /// <summary>
        /// Name of the key property, used both as the column name in where clauses and as the
        /// property read for the key's value.
        /// </summary>
        private string _guid;

        public ReaderMapper()
        {
        }

        public ReaderMapper(object obj)
        {
            _obj = obj;
        }


        public object Obj
        {
            get
            {
                return _obj;
            }
            set
            {
                _obj = value;
            }
        }

        public string TableName
        {
            get
            {
                return _tablename;
            }
            set
            {
                _tablename = value;
            }
        }

        public string Guid
        {
            get
            {
                return _guid;
            }
            set
            {
                _guid = value;
            }
        }
        #region Add、Update

        /// <summary>
        /// 添加
        /// </summary>
        /// <returns></returns>
        public int Add()
        {
            try
            {
                // Reads the properties, builds the insert text and returns whatever ExecuteSql
                // reports; any exception, from reflection or the database, yields -1 instead.
                return new DbSql().ExecuteSql(BuildInsertComm(ReaderAutoMapper()));
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <returns></returns>
        public int Update()
        {
            try
            {
                return new DbSql().ExecuteSql(BuildUpdateComm(ReaderAutoMapper()));
            }
            catch
            {
                return -1;
            }
        }

        public int Update(bool isGuid)
        {
            return this.Update();
        }

        public int Delete()
        {
            // Built before the try, so a missing key property throws to the caller rather than
            // returning -1; the key value has its quotes doubled, so ab'c becomes 'ab''c'.
            string strSql = "delete from [" + TableName + "] where " + Guid + " = '" + EscapeSqlValue(GetPropertyValue(Guid)) + "'";
            try
            {
                return new DbSql().ExecuteSql(strSql);
            }
            catch
            {
                return -1;
            }
        }


        #endregion

        #region 拼接插入的SQL

        /// <summary>
        /// 拼接插入的SQL
        /// </summary>
        /// <param name="ht"></param>
        /// <returns>返回Insert的SQL</returns>
        public string BuildInsertComm(Hashtable ht)
        {
            // The key column is dropped so the insert leaves it out; this removes it from the
            // caller's Hashtable itself.
            if (!string.IsNullOrEmpty(Guid))
            {
                ht.Remove(Guid);
            }
            System.Collections.IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            string strKeys = string.Empty;
            string strValues = string.Empty;
            // Counts emitted pairs so only the first one skips the leading comma; keys and values
            // come from the same enumeration, so their order matches even though Hashtable order
            // is not defined.
            int n = 0;
            try
            {
                while (myEnumerator.MoveNext())
                {

                    if (n == 0)
                    {
                        strKeys += myEnumerator.Key.ToString();
                        strValues += FieldConvert(myEnumerator.Value);
                    }
                    else
                    {
                        strKeys += "," + myEnumerator.Key.ToString();
                        strValues += "," + FieldConvert(myEnumerator.Value);

                    }
                    n++;
                }
                // Example: with Guid Id and properties Name "A" and Age 3, this gives insert into
                // T (Name,Age) values ('A','3'), with the two columns possibly in the other order.
                return "insert into " + TableName + " (" + strKeys + ") values (" + strValues + ")";
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 拼接修改的SQL
        /// </summary>
        /// <param name="ht"></param>
        /// <returns>返回Update的SQL</returns>
        public string BuildUpdateComm(Hashtable ht)
        {
            System.Collections.IDictionaryEnumerator myEnumerator = ht.GetEnumerator();
            string strSet = string.Empty;
            try
            {

                while (myEnumerator.MoveNext())
                {
                    // Every entry, the key column included, becomes col = 'value' followed by a
                    // comma.
                    strSet += myEnumerator.Key.ToString() + " = ";
                    strSet += FieldConvert(myEnumerator.Value) + ",";
                }
                // Drops the trailing comma; with an empty Hashtable the length is zero and Remove
                // throws ArgumentOutOfRangeException.
                strSet = strSet.Remove(strSet.Length - 1, 1);
            }
            catch (Exception exp)
            {
                throw exp;
            }
            // The row is chosen by the key property's current value, which is quoted and escaped
            // the same way as the set values.
            return "Update " + TableName + "  Set " + strSet + " where " + Guid + " = '" + EscapeSqlValue(GetPropertyValue(Guid)) + "'";

        }

        #endregion

        #region 类型转换
        /// <summary>
        /// Produces the text form of obj and a type code: N for int, bool, decimal and double, D
        /// for dates, and C for strings and anything else; the later type checks overwrite the
        /// defaults set first.
        /// </summary>
        private void FieldConvert(ref string Value, ref string DataType, object obj)
        {
            Value = obj == null ? null : obj.ToString();
            DataType = "C";
            if (obj is int)
            {
                Value = ((int)obj).ToString();
                DataType = "N";
            }

            if (obj is bool)
            {
                // Booleans are stored as 1 or 0.
                Value = (bool)obj ? "1" : "0";
                DataType = "N";
            }
            if (obj is DateTime)
            {
                // Dates are written in year-month-day order followed by 24-hour time with seconds.
                Value = ((DateTime)(obj)).ToString("yyyy-MM-dd HH:mm:ss");
                DataType = "D";
            }
            if (obj is DateTime?)
            {
                if (obj == null)
                    Value = null;
                else
                {
                    Value = ((DateTime)(obj)).ToString("yyyy-MM-dd HH:mm:ss");
                }
                DataType = "D";
            }
            if (obj is string)
            {
                Value = (string)obj;
                DataType = "C";
            }
            if (obj is decimal)
            {
                Value = ((decimal)obj).ToString();
                DataType = "N";
            }
            if (obj is double)
            {
                Value = ((double)obj).ToString();
                DataType = "N";
            }
        }

        private string FieldConvert(object obj)
        {
            string Value = string.Empty;
            string Type = string.Empty;
            FieldConvert(ref Value, ref Type, obj);
            // Every non-null value is quoted, numbers too, so 3 becomes '3' and true becomes '1';
            // a null object yields the bare keyword null.
            return Value == null ? "null" : "'" + EscapeSqlValue(Value) + "'";
        }

        private static string EscapeSqlValue(object value)
        {
            // Doubling single quotes keeps a value inside its literal, so it's becomes it''s;
            // Convert.ToString turns null into an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        #endregion

        #region 属性
        /// <summary>
        /// 返回传入的实体对象的所有属性和值列表。
        /// </summary>
        /// <returns></returns>
        public Hashtable ReaderAutoMapper()
        {
            Hashtable PropertyList = new Hashtable();
            try
            {
                Type objType = Obj.GetType();
                // DeclaredOnly limits the list to properties declared on the object's own class,
                // so inherited properties never reach the SQL.
                PropertyInfo[] properties = objType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                foreach (PropertyInfo info in properties)
                {
                    object value = objType.InvokeMember(info.Name, BindingFlags.GetProperty | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Obj, null);
                    // Keys are property names, which the build methods later use verbatim as
                    // column names.
                    PropertyList.Add(info.Name, value);
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return PropertyList;
        }

        /// <summary>
        /// 设置指定实体属性的值
        /// </summary>
        /// <param name="name">属性名</param>
        /// <param name="objValue">值</param>
        public void SetPropertyValue(string name, object objValue)
        {
            object[] setValue = new object[1];

            // Looked up outside the try: for an unknown name GetProperty returns null and the
            // PropertyType access throws.
            Type type = Obj.GetType().GetProperty(name).PropertyType;
            // The incoming value is first converted to the property's type, so a string "42" can
            // fill an int property; a value that can't be converted throws here.
            setValue[0] = Convert.ChangeType(objValue, type);

            try
            {
                Obj.GetType().InvokeMember(name, BindingFlags.SetProperty, null, Obj, setValue);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 返回指定属性的值
        /// </summary>
        /// <param name="name">属性名</param>
        /// <returns>值</returns>
        public object GetPropertyValue(string name)
        {
            try
            {
                // Delete and BuildUpdateComm use this to read the key value named by Guid.
                return Obj.GetType().InvokeMember(name, BindingFlags.GetProperty, null, Obj, null);
            }
            catch (Exception exp)
            {
                throw exp;
            }

        }

        #endregion
    }
}
