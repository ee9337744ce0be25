/*
 * Holds the connection string and DbType that DbSql uses to choose and open a provider. Both are
 * settable after construction, so one entity can be pointed at another database.
 */
using JALDERO.Common;

namespace JALDERO.DBModule
{
    /// <summary>
    /// 实体的数据连接：默认取 appSettings 的 "ConnectionString" 和 "defualtDbType"
    /// </summary>
    public class BaseEntityDataContext
    {
        public string DbConnention { get; set; }
        public string DbType { get; set; }

        public BaseEntityDataContext()
        {
            // A missing key leaves null. DbSql then reads these same keys again as its default.
            DbConnention = AppSettingsHelper.GetString("ConnectionString");
            DbType = AppSettingsHelper.GetString("defualtDbType");
        }
    }
}
