/*
 * BaseEntity.GetTableName reads this from the entity's type, and an entity without it gets an
 * empty table name.
 */
using System;

namespace JALDERO.DBModule
{
    /// <summary>
    /// 实体对应的表名及其主键字段
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string TableName { get; set; }
        public string Guid { get; set; }
    }
}
