/*
 * Reflection and conversion helpers. They read and write public properties by name and convert
 * database values into each property's type. They also serialize a DataRow as a JSON object keyed
 * by column name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Reflection;
using System.Text.Json;

namespace JALDERO.Common
{
    public class Globals
    {
        /// <summary>
        /// 返回属性的值，无此属性时为 null
        /// </summary>
        public static object GetPropertyValue(object obj, string name)
        {
            // A null object and a missing property both give null, so a null result can't tell
            // them apart from a null value.
            PropertyInfo p = obj == null ? null : obj.GetType().GetProperty(name);
            return p == null ? null : p.GetValue(obj, null);
        }

        /// <summary>
        /// 设置属性的值，按属性的类型转换
        /// </summary>
        public static void SetPropertyValue(object obj, string name, object value)
        {
            // The property must exist. GetProperty returns null for an unknown name, and the lines
            // below would then throw.
            PropertyInfo p = obj.GetType().GetProperty(name);
            // Unwraps Nullable so that an int? target converts the value as int.
            Type type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            // A value already of the target type, or a null, is assigned unchanged.
            if (value != null && !type.IsInstanceOfType(value))
            {
                string text = value.ToString();
                if (text.Length == 0)
                {
                    value = null;
                }
                else if (type == typeof(Guid))
                {
                    // Needed because Convert.ChangeType can't turn a string into a Guid.
                    value = new Guid(text);
                }
                else if (type == typeof(bool))
                {
                    // A SQLite integer 1 arrives as a long and gives text "1", so it becomes true.
                    // "True" in any case also gives true, and anything else gives false.
                    value = text == "1" || string.Equals(text, bool.TrueString, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    // Converts through the text form, e.g. a double 2.5 becomes "2.5" and then the
                    // decimal 2.5.
                    value = Convert.ChangeType(text, type);
                }
            }
            p.SetValue(obj, value, null);
        }

        public static Type GetPropertyType(object obj, string name)
        {
            PropertyInfo p = obj.GetType().GetProperty(name);
            return p == null ? null : p.PropertyType;
        }

        public static string UrlDecode(string text)
        {
            return WebUtility.UrlDecode(text);
        }

        /// <summary>
        /// 数据行转 JSON 对象
        /// </summary>
        public static string DataRowToJSON(DataRow row)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (DataColumn column in row.Table.Columns)
            {
                // DBNull becomes null, so the JSON holds null for that column instead of an empty
                // object.
                values[column.ColumnName] = row.IsNull(column) ? null : row[column];
            }
            return JsonSerializer.Serialize(values);
        }
    }
}
