/*
 * Runs a stored SQL query and copies the rows of the resulting DataTable into new objects by
 * matching column names to property names. The property list comes from T, while the created
 * objects are of the caller's type T1. Each matching cell goes to Globals.SetPropertyValue as a
 * string. The query runs through DbSql using the connection and database type held by the data
 * context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Collections;


using JALDERO.DAL;
using JALDERO.Common; 
using JALDERO.DBModule;

namespace JALDERO.SPL.ORM
{
    public class TObject<T>
    {
        #region SqlComm Query(string Sql)
        private string _sqlcomm;

        /// <summary>
        /// Created when TObject is built and used only to supply the property list, so T needs a
        /// public parameterless constructor or construction throws.
        /// </summary>
        private T entity = System.Activator.CreateInstance<T>();
        private BaseEntityDataContext dataContext = new BaseEntityDataContext();

        public TObject(string sqlcomm)
        {
            _sqlcomm = sqlcomm;
        }

        public IList<T1> DatatableToObject<T1>()
        {
            return DatatableToObject<T1>(this.GetDataBySqlComm());
        }

        public IList<T1> DatatableToObject<T1>(DataTable dt)
        {
            // An empty result gives null, not an empty list.
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            Type type = entity.GetType();
            PropertyInfo[] properties = type.GetProperties();

            IList<T1> lst = new List<T1>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                T1 t = System.Activator.CreateInstance<T1>();
                // These are T's properties, not T1's, so a name that exists only on T1 is never
                // filled.
                foreach (PropertyInfo pInfo in properties)
                {
                    // Properties whose names begin with iSun_ are skipped, as are BaseEntityState
                    // and IsGuid below.
                    if (pInfo.Name.IndexOf("iSun_") == 0)
                    {
                    }
                    else
                    {
                        if (pInfo.Name == "BaseEntityState" || pInfo.Name == "IsGuid")
                        {
                            continue;
                        }

                        // The DataColumnCollection indexer returns null for an absent name, so a
                        // property without a matching column is skipped.
                        if (dt.Columns[pInfo.Name] == null)
                        {
                            continue;
                        }
                        try
                        {
                            // The cell is passed as text, with DBNull becoming an empty string;
                            // any exception is swallowed and the next property is tried.
                            Globals.SetPropertyValue(t, pInfo.Name, dt.Rows[i].ItemArray[dt.Columns[pInfo.Name].Ordinal].ToString());
                        }
                        catch (Exception)
                        {
                        }

                    }

                }
                lst.Add(t);
            }

            return lst;
        }

        public T DataTableToObject()
        {
            return this.DataTableToObject<T>(this.GetDataBySqlComm());
        }

        public T1 DataTableToObject<T1>(DataTable dt)
        {
            if (dt.Rows.Count == 0)
            {
                return default(T1);
            }
            Type type = entity.GetType();
            PropertyInfo[] properties = type.GetProperties();

            T1 t = System.Activator.CreateInstance<T1>();
            // Every row is written into the same instance, so with several rows the last row's
            // values win.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                foreach (PropertyInfo pInfo in properties)
                {
                    if (dt.Columns[pInfo.Name] == null)
                    {
                        continue;
                    }
                    try
                    {
                        Globals.SetPropertyValue(t, pInfo.Name, dt.Rows[i].ItemArray[dt.Columns[pInfo.Name].Ordinal].ToString());
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            return t;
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
        /// Builds a fresh DbSql from the current data context on each call, so replacing
        /// DataContext affects later queries.
        /// </summary>
        private DataTable GetDataBySqlComm()
        {
            return new DbSql(dataContext.DbConnention, dataContext.DbType).ExecuteQuery(SqlComm);
        }


        public BaseEntityDataContext DataContext
        {
            get
            {
                return dataContext;
            }
            set
            {
                dataContext = value;
            }
        }
        #endregion
    }
}
