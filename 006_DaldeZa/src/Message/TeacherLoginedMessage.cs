/*
 * Announces a teacher login, carrying the given UserInfo and a WebSocket host and port. equalKind
 * recognizes the message by the marker "teacher-logined".
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// 教員ログインメッセージを扱うクラス。
    /// </summary>
    public class TeacherLoginedMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "teacher-logined";
        public DaldeZa.Dto.UserInfo userInfo;
        public Dto.WSServerInfo wsServerInfo;

        public TeacherLoginedMessage(DaldeZa.Dto.UserInfo userInfo, string ipAddress, int portNo)
        {
            // The parameterless base constructor runs implicitly, so fromSystem stays at its
            // default value.
            this.mainMessage = INHERENT_MESSAGE;
            this.userInfo = userInfo;
            this.wsServerInfo = new Dto.WSServerInfo(ipAddress, portNo);
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // A substring test on the raw JSON, so the marker matches anywhere in the text,
            // including inside a field value.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }

            return false;
        }
    }
}
