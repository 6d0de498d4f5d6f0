/*
 * Wraps one shared log4net logger, taken from this assembly's repository; LogInfo and Warn write
 * at the info and warning levels.
 */
using log4net;
using log4net.Config;

namespace DramaSnip.Util
{
    /// <summary>
    /// 日志：首次使用时配置一次 log4net 的基本控制台输出，无需配置文件
    /// </summary>
    public static class LogHelper
    {
        public static readonly ILog log;

        static LogHelper()
        {
            // Configuring before GetLogger gives the logger its console appender.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(LogHelper).Assembly));
            log = LogManager.GetLogger(typeof(LogHelper));
        }

        public static void LogInfo(string message)
        {
            log.Info(message);
        }

        public static void Warn(string message)
        {
            log.Warn(message);
        }
    }
}
