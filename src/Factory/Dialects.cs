/*
 * Offers a second way to pick the DialectFactory subclass, with different defaults from
 * DialectFactory.instance. GetDialect(object) reads only the entity's DataContext.DbType and falls
 * back to SqlServer when the entity is not a BaseEntity or the type is empty. GetDialect<T>
 * creates a T, reads the DataType app setting and falls back to Access. Both match the same four
 * exact strings and return null for any other.
 */
using JALDERO.DBModule;
using System;
using System.Configuration;
namespace JALDERO.SPL.Factory
{
    public class Dialects
    {
        public static DialectFactory GetDialect(object entitys)
        {
            BaseEntity baseEntity = entitys as BaseEntity;
            string dbType = baseEntity == null ? null : baseEntity.DataContext.DbType;
            if (dbType == null || dbType == string.Empty)
            {
                dbType = "SqlServer";
            }
            DialectFactory result = null;
            if (dbType == "SqlServer")
            {
                result = new Dialect.MsSqlServer(entitys);
            }
            if (dbType == "Access")
            {
                result = new Dialect.Access(entitys);
            }
            if (dbType == "Sqlite")
            {
                result = new Dialect.Sqlite(entitys);
            }
            if (dbType == "Ocrale")
            {
                result = new Dialect.Oracle(entitys);
            }
            return result;
        }
        /// <summary>
        /// T needs a public parameterless constructor for Activator.CreateInstance, and the new
        /// instance's DataContext is not consulted.
        /// </summary>
        public static DialectFactory GetDialect<T>()
        {
            string dbType = ConfigurationSettings.AppSettings["DataType"];
            T entitys = Activator.CreateInstance<T>();
            if (dbType == null || dbType == string.Empty)
            {
                dbType = "Access";
            }
            DialectFactory result = null;
            if (dbType == "SqlServer")
            {
                result = new Dialect.MsSqlServer(entitys);
            }
            if (dbType == "Access")
            {
                result = new Dialect.Access(entitys);
            }
            if (dbType == "Sqlite")
            {
                result = new Dialect.Sqlite(entitys);
            }
            if (dbType == "Ocrale")
            {
                result = new Dialect.Oracle(entitys);
            }
            return result;
        }
    }
}
