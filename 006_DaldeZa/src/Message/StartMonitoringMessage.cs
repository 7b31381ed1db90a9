/*
 * Launcher-to-launcher message that starts monitoring, carrying a class ID kept as a string.
 * equalKind recognizes it by the marker "start-monitoring".
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// 監視開始メッセージを扱うクラス。（Launcher→Launcher）
    /// </summary>
    public class StartMonitoringMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "start-monitoring";

        public string classId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StartMonitoringMessage(string classId)
        {
            this.classId = classId;
            // The parameterless base constructor runs implicitly, so fromSystem stays at its
            // default value.
            this.mainMessage = INHERENT_MESSAGE;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // Also true for JSON holding "okulink-start-monitoring", because that text contains
            // this marker.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }

            return false;
        }
    }
}
