using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace JALDERO.SPL.Factory
{
    /// <summary>
    /// 抽象工厂
    /// </summary>
    abstract class ProviderFactory
    {
        public ProviderFactory()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        internal static ProviderFactory Instance()
        {    return null; }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="SqlComm"></param>
        /// <returns></returns>
        public abstract int ExecuteNonQuery(string SqlComm);

        /// <summary>
        /// 执行SQL （存储过程）
        /// </summary>
        /// <param name="SqlComm"></param>
        /// <returns></returns>
        public abstract DataTable ExecuteQuery(string SqlComm);

    }
}
