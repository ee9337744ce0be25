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
            string text = baseEntity == null ? null : baseEntity.DataContext.DbType;
            if (text == null || text == string.Empty)
            {
                text = "SqlServer";
            }
            DialectFactory result = null;
            if (text == "SqlServer")
            {
                result = new Dialect.MsSqlServer(entitys);
            }
            if (text == "Access")
            {
                result = new Dialect.Access(entitys);
            }
            if (text == "Sqlite")
            {
                result = new Dialect.Sqlite(entitys);
            }
            if (text == "Ocrale")
            {
                result = new Dialect.Oracle(entitys);
            }
            return result;
        }
        public static DialectFactory GetDialect<T>()
        {
            string text = ConfigurationSettings.AppSettings["DataType"];
            T entitys = Activator.CreateInstance<T>();
            if (text == null || text == string.Empty)
            {
                text = "Access";
            }
            DialectFactory result = null;
            if (text == "SqlServer")
            {
                result = new Dialect.MsSqlServer(entitys);
            }
            if (text == "Access")
            {
                result = new Dialect.Access(entitys);
            }
            if (text == "Sqlite")
            {
                result = new Dialect.Sqlite(entitys);
            }
            if (text == "Ocrale")
            {
                result = new Dialect.Oracle(entitys);
            }
            return result;
        }
    }
}
