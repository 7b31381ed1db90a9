using log4net;

namespace DaldeZa.Common.Util
{
    /// <summary>
    /// ログ出力ユーティリティ
    /// </summary>
    public class LogUtil
    {
        private static readonly ILog logger = LogManager.GetLogger("DaldeZa");

        public static ILog getLogger()
        {
            return logger;
        }
    }
}
