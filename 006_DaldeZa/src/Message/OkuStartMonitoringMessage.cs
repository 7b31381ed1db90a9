/*
 * Marker-only message that starts monitoring. equalKind recognizes it by the marker
 * "okulink-start-monitoring" through a substring search of the raw JSON.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// OKULINKからの画面共有開始メッセージを扱うクラス。(OKULINK→Launcher)
    /// このクラスのインスタンスは子PCのLauncher起動時は作成しない。
    /// </summary>
    public class OkuStartMonitoringMessage : OkuLinkMessage
    {
        public static string INHERENT_MESSAGE = "okulink-start-monitoring";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuStartMonitoringMessage(string boardId)
        {
            // Only the marker is set; the parameterless base constructor leaves fromSystem at its
            // default.
            this.mainMessage = INHERENT_MESSAGE;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // This marker contains "start-monitoring", so StartMonitoringMessage.equalKind also
            // returns true for the same text.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
