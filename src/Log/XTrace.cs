/*
 * Writes the message and then each argument on its own line through Trace. The output goes to
 * whichever listeners are registered, such as the TextWriterTraceListener a test adds.
 */
using System.Diagnostics;

namespace JALDERO.Log
{
    public class XTrace
    {
        /// <summary>
        /// 写日志：消息及其后的每个参数（SQL、用户）各占一行
        /// </summary>
        public static void WriteLine(string message, params object[] args)
        {
            Trace.WriteLine(message);
            foreach (object arg in args)
            {
                Trace.WriteLine(arg);
            }
        }
    }
}
