/*
 * Message that closes the server connection, carrying a free-text reason. equalKind recognizes it
 * by the marker "server-close".
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// サーバー通信切断メッセージを扱うクラス。（Launcher→WebPortal)
    /// </summary>
    public class ServerCloseMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "server-close";

        /// <summary>閉じる理由</summary>
        public string reason;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ServerCloseMessage(string reason)
        {
            // The parameterless base constructor runs implicitly, so fromSystem stays at its
            // default value.
            this.mainMessage = INHERENT_MESSAGE;
            // The reason is serialized as it is. If it holds another message's marker, that
            // message's equalKind will also match this JSON.
            this.reason = reason;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // A substring test on the raw JSON, so the marker matches anywhere in the text.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }

            return false;
        }
    }
}
