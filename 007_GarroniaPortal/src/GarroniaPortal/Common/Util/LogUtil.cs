using log4net;

namespace GarroniaPortal.Common.Util
{
    /// <summary>
    /// ログ出力ユーティリティ
    /// </summary>
    public class LogUtil
    {
        private static readonly ILog logger = LogManager.GetLogger("GarroniaPortal");

        public static ILog getLogger()
        {
            return logger;
        }

        public static void Debug(string message)
        {
            logger.Debug(message);
        }

        public static void Info(string message)
        {
            logger.Info(message);
        }

        public static void Warn(string message, System.Exception e)
        {
            logger.Warn(message, e);
        }

        public static void Error(string message, System.Exception e)
        {
            logger.Error(message, e);
        }
    }
}
