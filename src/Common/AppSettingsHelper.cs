/*
 * Reads one value from the appSettings section of the configuration. A key that isn't there gives
 * null.
 */
using System.Configuration;

namespace JALDERO.Common
{
    public class AppSettingsHelper
    {
        /// <summary>
        /// 读取 appSettings 的值
        /// </summary>
        public static string GetString(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
