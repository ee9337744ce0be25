/*
 * Loads database rows into entity objects by reflection. Each constructor keeps the entity and
 * calls GetConnstring, which takes the connection key and database type from a BaseEntity's
 * DataContext. Every query then opens a new DbSql with those two values, running either the stored
 * SqlComm text or SQL passed in. DatatableToObject creates one new entity per row, while
 * DataTableToObject writes into the single held Obj; both copy each column into the same-named
 * property as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Data;
using JALDERO.DAL;
using JALDERO.Common;
using JALDERO.DBModule;

namespace JALDERO.SPL.ORM
{
    public class ObjectMapper
    {
        private object _obj;
        private string _sqlcomm;
        /// <summary>
        /// The connection key and database type stay null when the object is not a BaseEntity,
        /// since GetConnstring then returns early.
        /// </summary>
        private string _connKey;
        private string _dataType;

        /// <summary>
        /// 表单对象映射构造函数
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="sqlcomm"></param>
        public ObjectMapper(object obj,string sqlcomm)
        {
            _obj = obj;
            _sqlcomm = sqlcomm;
            this.GetConnstring();
        }
        /// <summary>
        /// 查询构造函数
        /// </summary>
        /// <param name="obj"></param>
        public ObjectMapper(object obj)
        {
            _obj = obj;
            this.GetConnstring();
        }
        /// <summary>
        /// 获取当前实体上下文的链接字符串和数据类型
        /// </summary>
        private void GetConnstring()
        {
            BaseEntity baseEntity = _obj as BaseEntity;
            if (baseEntity == null)
            {
                return;
            }
            // A missing context or empty connection is set up through SetConn with the entity's
            // table name, and the context is read only after that call.
            if (baseEntity.DataContext == null||string.IsNullOrEmpty(baseEntity.DataContext.DbConnention))
            {
                baseEntity.SetConn(baseEntity.GetTableName());
            }
            BaseEntityDataContext dataContext = baseEntity.DataContext;
            this.connKey = dataContext.DbConnention;
            this.dataType = dataContext.DbType;
        }

        /// <summary>
        /// 数据表数据转对象List
        /// </summary>
        /// <returns></returns>
        public IList<BaseEntity> DatatableToObject()
        {
            // Runs SqlComm, so the mapper must have been built with SQL text or have SqlComm set
            // first.
            DataTable dt = GetDataBySqlComm();
            return DatatableToObject(dt);
        }

        /// <summary>
        /// 数据表数据转对象List
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public IList<BaseEntity> DatatableToObject(DataTable dt)
        {
            // An empty table returns null, not an empty list.
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            Type t = Obj.GetType();
            PropertyInfo[] pArr = t.GetProperties();
            IList<BaseEntity> list = new List<BaseEntity>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // A fresh instance per row is created from the type's full name in its own
                // assembly, which needs a public parameterless constructor, and is cast to
                // BaseEntity.
                BaseEntity obj = Assembly.GetAssembly(t).CreateInstance(t.ToString()) as BaseEntity;
                foreach (PropertyInfo p in pArr)
                {
                    // Properties whose names start with calsaVio_ are never filled from the row.
                    if (p.Name.IndexOf("calsaVio_") == 0)
                    {
                        continue;
                    }
                    try
                    {
                        // The column is looked up by the property's name; a missing column makes
                        // the indexer return null, and that failure, like any failure while
                        // setting, is swallowed so the property keeps its default. Values are
                        // passed as ToString text, with DBNull giving an empty string.
                        Globals.SetPropertyValue(obj, p.Name, dt.Rows[i].ItemArray[dt.Columns[p.Name].Ordinal].ToString());
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }
                }
                list.Add(obj);
            }

            return list;

        }

        /// <summary>
        /// data Table 数据转换为 object
        /// </summary>
        /// <returns></returns>
        public object DataTableToObject()
        {
            DataTable dt = GetDataBySqlComm();
            return this.DataTableToObject(dt);
        }

        /// <summary>
        /// data Table 数据转换为 object
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public object DataTableToObject(DataTable dt)
        {
            // For a DataTableBaseEntity the whole table, its first row and that row's JSON are
            // stored on the entity before any property is set.
            if (Obj is DataTableBaseEntity && dt.Rows.Count > 0)
            {
                (Obj as DataTableBaseEntity).DTable = dt;
                (Obj as DataTableBaseEntity).DRow = dt.Rows[0];
                (Obj as DataTableBaseEntity).EntityJson = Globals.DataRowToJSON((Obj as DataTableBaseEntity).DRow);
            }
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            Type t = Obj.GetType();
            PropertyInfo[] pArr = t.GetProperties();
            // Every row is written into the same Obj, so with three rows the properties end up
            // holding the third row's values while DRow still holds the first.
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                foreach (PropertyInfo p in pArr)
                {
                    // RowNumber and SubList are never set from columns.
                    if (p.Name== "RowNumber"||p.Name=="SubList")
                    {
                        continue;
                    }
                    try
                    {
                        Globals.SetPropertyValue(Obj, p.Name, dt.Rows[i].ItemArray[dt.Columns[p.Name].Ordinal].ToString());
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }
                }
            }

            // Returns the same object the mapper was given, now filled.
            return Obj;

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

        public string connKey
        {
            get
            {
                return _connKey;
            }
            set
            {
                _connKey = value;
            }
        }

        public string dataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                _dataType = value;
            }
        }
        public string SqlComm
        {
            get
            {
                return _sqlcomm;
            }
            set
            {
                _sqlcomm = value;
            }
        }


        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataBySqlComm()
        {

            return new DbSql(this.connKey, this.dataType).ExecuteQuery(SqlComm);

        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetDataBySqlComm(string sql)
        {

            // Runs the given SQL instead of SqlComm, using the same connection settings.
            return new DbSql(this.connKey, this.dataType).ExecuteQuery(sql);

        }



        /// <summary>
        /// 根据表名查询数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public DataTable GetDataTableByTableName(string tableName)
        {
            // Table queries and the structure lookup are handed to DbSql by table name, with any
            // condition passed along unchanged.
            return new DbSql(this.connKey, this.dataType).GetDTByTable(tableName);
        }

        /// <summary>
        /// 根据表名和参数查询数据
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public DataTable GetDataTableByTableName(string tableName, string condition)
        {
            return new DbSql(this.connKey,this.dataType).GetDTByTable(tableName, condition);
        }

        /// <summary>
        /// 获取表的结构
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public DataTable GetDTStrucByTableName(string tableName)
        {
            return new DbSql(this.connKey, this.dataType).GetDTStrucByTable(tableName);
        }

        /// <summary>
        /// 生成XML文件
        /// </summary>
        /// <returns></returns>
        public string BuildXmlFile()
        {
            // The file name is a new Guid plus .Xml, placed under the webroot app setting followed
            // by QueryCenter\QueryXML\; the full path is returned after DbSql.WriteToXml is called
            // with SqlComm and that path.
            string result = System.Guid.NewGuid().ToString() + ".Xml";

            result = JALDERO.Common.AppSettingsHelper.GetString("webroot") + "QueryCenter\\QueryXML\\" + result;
            new DbSql(this.connKey, this.dataType).WriteToXml(this.SqlComm, result);
            return result;
        }


        /// <summary>
        ///  运行存储过程
        /// </summary>
        /// <param name="storedProcName">存储过程名</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>返回DataSet</returns>
        public DataSet RunProcedure(string storedProcName, IDataParameter[] parameters)
        {
            // Passes the procedure name and parameters to DbSql.RunProcedure with the stored
            // connection key and database type.
            return new DbSql(this.connKey, this.dataType).RunProcedure(storedProcName, parameters, true);
        }



    }
}
