/*
 * Base for the per-database SQL builders. It wraps one entity object and reads its table name, key
 * column and column values, either from a DataTableBaseEntity or from a TableAttribute on the
 * entity's type plus a reflection mapper, leaving the statement text to subclasses. The static
 * instance methods choose a subclass from a database-type string. Save, Update, Delete and
 * BacthSave call a subclass builder, rewrite a few literal patterns and run the result through
 * dbSql, whose getter creates a fresh DbSql on each read. Failures are logged and rethrown as a
 * new exception that carries the SQL text.
 */
using JALDERO.DAL;
using JALDERO.DBModule;
using JALDERO.Log;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Reflection;
using System.Text;
namespace JALDERO.SPL.Factory
{
    public abstract class DialectFactory
    {
        /// <summary>
        /// The entity that every builder reads for its table, key and values. The constructor sets
        /// it, but it is public, so a later assignment changes what all builders see.
        /// </summary>
        public object Entitys;
        /// <summary>
        /// Each read calls getDbSql, so code that touches dbSql twice gets two separate DbSql
        /// objects.
        /// </summary>
        public DbSql dbSql
        {
            get
            {
                return this.getDbSql();
            }
        }
        public DialectFactory(object entitys)
        {
            this.Entitys = entitys;
        }
        /// <summary>
        /// For a BaseEntity, SetConn runs before DataContext is read, so the connection string and
        /// database type match the entity's table. Any other entity gets a DbSql from its
        /// parameterless constructor.
        /// </summary>
        public DbSql getDbSql()
        {
            if (!(Entitys is BaseEntity))
            {
                return new DbSql();
            }
            else
            {
                var entity = Entitys as BaseEntity;
                entity.SetConn(entity.GetTableName()); //每次获取SQL前对-entity的数据连接进行修改
                string connStr = entity.DataContext.DbConnention;
                string dbType = entity.DataContext.DbType;
                return new DbSql(connStr, dbType);
            }
        }
        
        /// <summary>
        /// The defualtDbType app setting is read first. It is replaced by the entity's
        /// DataContext.DbType whenever the entity is a BaseEntity, even if that value is empty, and
        /// becomes Access if still null or empty. Matching is exact and case-sensitive against
        /// SqlServer, Access, Sqlite and Ocrale; any other string returns null.
        /// </summary>
        public static DialectFactory instance(object entitys)
        {
            BaseEntity baseEntity = entitys as BaseEntity;
            string dbType = ConfigurationSettings.AppSettings["defualtDbType"];
            if (baseEntity != null) dbType = baseEntity.DataContext.DbType;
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
        /// <summary>
        /// Creates a T through Activator, so T needs a public parameterless constructor. The choice
        /// uses only the defualtDbType setting, not the new instance's DataContext; an empty
        /// setting means Access and an unknown string yields null.
        /// </summary>
        public static DialectFactory instance<T>()
        {
            string dbType = ConfigurationSettings.AppSettings["defualtDbType"];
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
        public abstract string BuildInsertCom();
        public abstract string BuildUpdateCom();
        public abstract string BuildUpdateCom(string FieldValue, string condition);
        public abstract string BuildDeleteCom();
        public abstract string BuildDeleteCom(string condition);
        public abstract string SelectCommand(IList list);
        public abstract string SelectCommand(string id);
        /// <summary>
        /// Wraps the subclass update and insert in an if exists … Begin … End Else Begin … End
        /// block that tests the key column against the quote-doubled key value, so one batch either
        /// updates an existing row or inserts a new one. The final replacements turn minimum-date
        /// text such as 0001-01-01 into 1900-01-01, any quoted 'null' (including a string field
        /// holding that text) into SQL null, and the exact literal '1900-01-01 00:00' into null.
        /// </summary>
        public virtual string GetSqlCommand()
        {
            string guid = this.GetGuid();
            object keyValue = this.GetPropertyValue(guid);
            string keyLiteral = keyValue == null ? string.Empty : keyValue.ToString().Replace("'", "''");
            StringBuilder stringBuilder = new StringBuilder(" if exists (select * from " + this.GetTableName() + " where " + guid + " = '" + keyLiteral + "')");
            stringBuilder.AppendLine().Append("Begin");
            stringBuilder.AppendLine().Append(this.BuildUpdateCom());
            stringBuilder.AppendLine().Append("End");
            stringBuilder.AppendLine().Append("Else");
            stringBuilder.AppendLine().Append("Begin");
            stringBuilder.AppendLine().Append(this.BuildInsertCom());
            stringBuilder.AppendLine().Append("End");
            stringBuilder.AppendLine();
            return stringBuilder.ToString().Replace("0001-1-1", "1900-01-01").Replace("0001-01-01", "1900-01-01").Replace("'null'", "null").Replace("'1900-01-01 00:00'", "null");
        }
        /// <summary>
        /// Lists every mapped column, key included, bracketed and comma-separated in sorted order,
        /// e.g. [Age],[Id],[Name]. Returns null when the mapper does.
        /// </summary>
        public string BuildFieldList()
        {
            StringBuilder stringBuilder = new StringBuilder();
            SortedDictionary<string, object> sortedDictionary = this.ReaderAutoMapper();
            if (sortedDictionary == null)
            {
                return null;
            }
            int num = 0;
            IDictionaryEnumerator dictionaryEnumerator = sortedDictionary.GetEnumerator();
            try
            {
                while (dictionaryEnumerator.MoveNext())
                {
                    if (num == 0)
                    {
                        stringBuilder.Append("[" + dictionaryEnumerator.Key.ToString() + "]");
                    }
                    else
                    {
                        stringBuilder.Append(",[" + dictionaryEnumerator.Key.ToString() + "]");
                    }
                    num++;
                }
                return stringBuilder.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// A DataTableBaseEntity selects all columns by table name; other entities get an explicit
        /// list from BuildFieldList, e.g. Select [Age],[Id] From [T].
        /// </summary>
        public string SelectAllCommand()
        {
            StringBuilder stringBuilder = new StringBuilder("");
            if (this.Entitys is DataTableBaseEntity)
            {
                stringBuilder.Append("Select * from [" + (this.Entitys as DataTableBaseEntity).TableName + "]");
            }
            else
            {
                stringBuilder.Append("Select ");
                stringBuilder.Append(this.BuildFieldList());
                stringBuilder.Append(" From [");
                stringBuilder.Append(this.GetTableName() + "]");
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Runs the text through ExecuteSqlTran and returns true only when the returned count is
        /// above zero.
        /// </summary>
        public bool BacthSave(string SqlComm)
        {
            int num = 0;
            try
            {
                num = this.dbSql.ExecuteSqlTran(SqlComm);
                if (num <= 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // When the entity has an add_user value, it is logged alongside the SQL; only the
                // original message survives into the rethrown exception.
                object propertyValue = Common.Globals.GetPropertyValue(this.Entitys, "add_user");
                if (propertyValue != null)
                {
                    XTrace.WriteLine(ex.Message, new object[]
                    {
                        SqlComm,
                        propertyValue.ToString()
                    });
                }
                throw new Exception("消息:" + ex.Message + "/n/rSQL：" + SqlComm);
            }
        }
        public bool Save()
        {
            int num = 0;
            // Before running, the three minimum-date spellings become 1900-01-01, quoted 'null'
            // becomes null, and the literal text [J] becomes +. A null from BuildInsertCom throws
            // NullReferenceException here, outside the try, so it is neither logged nor wrapped.
            string sql = this.BuildInsertCom().Replace("0001/1/1", "1900-01-01").Replace("0001-1-1", "1900-01-01").Replace("0001-01-01", "1900-01-01").Replace("'null'", "null").Replace("[J]", "+");
            try
            {
                num = this.dbSql.ExecuteSql(sql);
                if (num <= 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                object propertyValue = Common.Globals.GetPropertyValue(this.Entitys, "add_user");
                if (propertyValue != null)
                {
                    XTrace.WriteLine(ex.Message, new object[]
                    {
                        sql,
                        propertyValue.ToString()
                    });
                }
                throw new Exception("消息:" + ex.Message + "/n/rSQL：" + sql);
            }
        }
        /// <summary>
        /// Returns the query result as a DataTable, with no rewriting and no error wrapping.
        /// </summary>
        public DataTable ExecSql(string SqlComm)
        {
            return this.dbSql.ExecuteQuery(SqlComm);
        }
        /// <summary>
        /// Same rewriting as Save, except that quoted 'null' is left as it is. FieldValue and
        /// condition reach the SQL unchanged.
        /// </summary>
        public bool Update(string FieldValue, string condition)
        {
            int num = 0;
            string sql = this.BuildUpdateCom(FieldValue, condition).Replace("0001-1-1", "1900-01-01").Replace("0001-01-01", "1900-01-01").Replace("[J]", "+");
            try
            {
                num = this.dbSql.ExecuteSql(sql);
                if (num <= 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                XTrace.WriteLine(ex.Message, new object[]
                {
                    sql
                });
                throw new Exception("消息:" + ex.Message + "/n/rSQL：" + sql);
            }
        }
        /// <summary>
        /// Updates the whole entity by its key and returns true only when ExecuteSql returns more
        /// than zero.
        /// </summary>
        public bool Update()
        {
            int num = 0;
            string sql = this.BuildUpdateCom().Replace("0001-1-1", "1900-01-01").Replace("0001-01-01", "1900-01-01").Replace("[J]", "+");
            try
            {
                num = this.dbSql.ExecuteSql(sql);
                if (num <= 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                XTrace.WriteLine(ex.Message, new object[]
                {
                    sql
                });
                throw new Exception("消息:" + ex.Message + "/n/rSQL：" + sql);
            }
        }
        /// <summary>
        /// Runs BuildDeleteCom's text without rewriting; the log entry holds only the message and
        /// the SQL.
        /// </summary>
        public bool Delete()
        {
            int num = 0;
            string sql = this.BuildDeleteCom();
            try
            {
                num = this.dbSql.ExecuteSql(sql);
                if (num <= 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                XTrace.WriteLine("消息:" + ex.Message + "/n/rSQL：" + sql);
                throw new Exception("消息:" + ex.Message + "/n/rSQL：" + sql);
            }
        }
        public bool Delete(string condition)
        {
            int num = 0;
            string sql = this.BuildDeleteCom(condition);
            try
            {
                num = this.dbSql.ExecuteSql(sql);
                if (num <= 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                XTrace.WriteLine("消息:" + ex.Message + "/n/rSQL：" + sql);
                throw new Exception("消息:" + ex.Message + "/n/rSQL：" + sql);
            }
        }

        /// <summary>
        /// A DataTableBaseEntity supplies its own column-to-value map; any other entity is mapped
        /// through Common.Reflection.
        /// </summary>
        public SortedDictionary<string, object> ReaderAutoMapper()
        {
            if (this.Entitys is DataTableBaseEntity)
            {
                return (this.Entitys as DataTableBaseEntity).GetFieldValueList();
            }
            return Common.Reflection.ReaderAutoMapper(this.Entitys);
        }
        /// <summary>
        /// The as cast passes null to the mapper for an entity that is not a BaseEntity.
        /// </summary>
        public SortedDictionary<string, Common.ClassField> ReaderSqliteAutoMapper()
        {
            return Common.Reflection.ReaderAutoMapper(this.Entitys as BaseEntity);
        }
        /// <summary>
        /// Uses the first TableAttribute among the type's attributes, inherited ones included; with
        /// none, the result is an empty string.
        /// </summary>
        public string GetTableName()
        {
            string result;
            if (this.Entitys is DataTableBaseEntity)
            {
                result = (this.Entitys as DataTableBaseEntity).TableName;
            }
            else
            {
                Type type = this.Entitys.GetType();
                Attribute[] customAttributes = (Attribute[])type.GetCustomAttributes(typeof(Attribute), true);
                for (int i = 0; i < customAttributes.Length; i++)
                {
                    TableAttribute tableAttribute = customAttributes[i] as TableAttribute;
                    if (null != tableAttribute)
                    {
                        return tableAttribute.TableName;
                    }
                }
                result = "";
            }
            return result;
        }
        /// <summary>
        /// For a DataTableBaseEntity with no TableKeyField, the first entry of GetKey() is the key
        /// column. Attribute-based entities take TableAttribute.Guid, or an empty string when no
        /// attribute is found.
        /// </summary>
        public string GetGuid()
        {
            string result;
            if (this.Entitys is DataTableBaseEntity)
            {
                if (string.IsNullOrEmpty((this.Entitys as DataTableBaseEntity).TableKeyField))
                {
                    return (this.Entitys as DataTableBaseEntity).GetKey()[0];
                }
                result = (this.Entitys as DataTableBaseEntity).TableKeyField;
            }
            else
            {
                Type type = this.Entitys.GetType();
                Attribute[] customAttributes = (Attribute[])type.GetCustomAttributes(typeof(Attribute), true);
                for (int i = 0; i < customAttributes.Length; i++)
                {
                    TableAttribute tableAttribute = customAttributes[i] as TableAttribute;
                    if (null != tableAttribute)
                    {
                        return tableAttribute.Guid;
                    }
                }
                result = "";
            }
            return result;
        }
        /// <summary>
        /// Any exception while reading, such as an unknown column name on the DataRow, is swallowed
        /// and null is returned.
        /// </summary>
        public object GetPropertyValue(string name)
        {
            try
            {
                if (this.Entitys is DataTableBaseEntity)
                {
                    return (this.Entitys as DataTableBaseEntity).DRow[name];
                }
                return Common.Globals.GetPropertyValue(this.Entitys, name);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// For a DataTableBaseEntity the name is ignored: the type is Guid when KeyFieldDataType is
        /// uniqueidentifier and int otherwise.
        /// </summary>
        public Type GetProgertyType(string name)
        {
            if (this.Entitys is DataTableBaseEntity)
            {
                if ((this.Entitys as DataTableBaseEntity).KeyFieldDataType == "uniqueidentifier")
                {
                    return typeof(Guid);
                }
                return typeof(int);
            }
            else
            {
               return Common.Globals.GetPropertyType(this.Entitys, name);
            }
        }
        public void SetPropertyValue(string name, object values)
        {
            try
            {
                Common.Globals.SetPropertyValue(this.Entitys, name, values);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public string GetSQL(string id)
        {
            return "";
        }
    }
}
