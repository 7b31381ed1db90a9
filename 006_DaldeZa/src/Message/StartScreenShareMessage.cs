/*
 * Starts screen sharing. The message carries the WebSocket host and port, a UserInfo with only ID
 * and name filled in, and the boardId. equalKind recognizes it by its marker.
 */
namespace DaldeZa.Message
{
    public class StartScreenShareMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "start-screen-share";
        public Dto.WSServerInfo wsServerInfo;
        public Dto.UserInfo userInfo;
        public string boardId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StartScreenShareMessage(string ipAddress, int portNo, string userId, string userName, string boardId)
        {
            // The parameterless base constructor runs implicitly, so fromSystem stays at its
            // default value.
            this.mainMessage = INHERENT_MESSAGE;
            this.wsServerInfo = new Dto.WSServerInfo(ipAddress, portNo);
            // Only the user ID and the third argument, userName, are filled; the other UserInfo
            // arguments are null.
            this.userInfo = new Dto.UserInfo(userId, null, userName, null, null, null, null);
            this.boardId = boardId;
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
