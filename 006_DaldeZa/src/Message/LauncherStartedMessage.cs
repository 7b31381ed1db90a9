/*
 * Announces that the launcher has started and carries a WebSocket host and port built from the
 * constructor arguments. equalKind recognizes its JSON by the marker text.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// Launcher起動完了メッセージを扱うクラス。（親PCLauncher→Portal）
    /// </summary>
    public class LauncherStartedMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "launcher-started";

        /// <summary>WebSocket接続情報</summary>
        public Dto.WSServerInfo wsServerInfo;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LauncherStartedMessage(string ipAddress, int portNo)
        {
            // The parameterless base constructor runs implicitly before this line, so fromSystem
            // is not set to LAUNCHER here.
            this.mainMessage = INHERENT_MESSAGE;
            this.wsServerInfo = new Dto.WSServerInfo(ipAddress, portNo);
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // A plain substring test on the raw JSON, with no parsing: the marker matches
            // anywhere, even inside another field's value.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
