/*
 * Announces that a monitoring server is up, carrying its WebSocket host and port and the ID of the
 * user. equalKind recognizes the message by a substring search for its marker.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// 監視サーバ起動完了メッセージを扱うクラス。
    /// </summary>
    public class MonitoringServerStartedMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "monitoring-server-started";

        /// <summary>WebSocket接続情報</summary>
        public Dto.WSServerInfo wsServerInfo;

        /// <summary>ユーザ情報</summary>
        public Dto.UserInfo userInfo;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MonitoringServerStartedMessage(string ipAddress, int portNo, string userId)
        {
            // fromSystem stays at its default because the implicit parameterless base constructor
            // runs.
            this.mainMessage = INHERENT_MESSAGE;
            this.wsServerInfo = new Dto.WSServerInfo(ipAddress, portNo);
            // Only the user ID is filled in; every other UserInfo argument is null.
            this.userInfo = new Dto.UserInfo(userId, null, null, null, null, null, null);
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // True whenever the marker appears anywhere in the raw text, including inside a field
            // value.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
