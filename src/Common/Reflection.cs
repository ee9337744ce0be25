/*
 * Lists an entity's public properties and values, sorted by name. It leaves out properties
 * declared on DataTableBaseEntity or on any type it derives from. The BaseEntity overload wraps
 * each value in a ClassField and marks DateTime values with "DT".
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using JALDERO.DBModule;

namespace JALDERO.Common
{
    public class Reflection
    {
        /// <summary>
        /// 实体的字段及其值（按名称排序），不含 BaseEntity 自身的成员
        /// </summary>
        public static SortedDictionary<string, object> ReaderAutoMapper(object obj)
        {
            SortedDictionary<string, object> result = new SortedDictionary<string, object>();
            foreach (PropertyInfo p in obj.GetType().GetProperties())
            {
                // True when the declaring type is DataTableBaseEntity, BaseEntity or object. This
                // drops DataContext and TableKeyField from a User, and every property of a
                // DataTableBaseEntity. All properties of a plain class such as Note pass.
                if (!p.DeclaringType.IsAssignableFrom(typeof(DataTableBaseEntity)))
                {
                    result[p.Name] = p.GetValue(obj, null);
                }
            }
            return result;
        }

        /// <summary>
        /// 实体的字段及其值和类型
        /// </summary>
        public static SortedDictionary<string, ClassField> ReaderAutoMapper(BaseEntity entity)
        {
            SortedDictionary<string, ClassField> result = new SortedDictionary<string, ClassField>();
            // The cast to object selects the other overload instead of calling this one again.
            foreach (KeyValuePair<string, object> item in ReaderAutoMapper((object)entity))
            {
                // A null DateTime? fails the is test, so only non-null dates get "DT".
                result[item.Key] = new ClassField { Field = item.Value, cType = item.Value is DateTime ? "DT" : null };
            }
            return result;
        }
    }
}
