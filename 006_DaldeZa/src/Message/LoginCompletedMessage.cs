/*
 * Login notice from the portal to the launcher. The constructor packs the user, class, attendNo
 * and session values into a UserInfo, and keeps the grade list as a JSON string alongside two
 * flags. equalKind recognizes the message by its marker.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// ログイン完了メッセージを扱うクラス。（WebPortal→Launcher）
    /// </summary>
    public class LoginCompletedMessage : PortalMessage
    {
        public static string INHERENT_MESSAGE = "login-completed";

        /// <summary>ユーザ情報</summary>
        public DaldeZa.Dto.UserInfo userInfo;

        /// <summary>学年リスト</summary>
        public string gradeListJson;

        /// <summary>
        /// Both flags are copied straight from the constructor arguments and serialized with the
        /// other fields by toJson.
        /// </summary>
        public bool showOkulinkIconFlg;
        public bool offlineLoginFlg;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoginCompletedMessage(string userId, string userKbn, string classId, string attendNo, string apSessionId, string forLoginUrlRandomString,string gradeListJson,bool showOkulinkIconFlg, bool offlineLoginFlg)
        {
            // PortalMessage's parameterless constructor runs implicitly, so fromSystem is not
            // assigned here.
            this.mainMessage = INHERENT_MESSAGE;
            // The third UserInfo argument is always passed as null, so this message never carries
            // that value.
            this.userInfo = new Dto.UserInfo(userId, userKbn, null, classId, attendNo, apSessionId, forLoginUrlRandomString);
            this.gradeListJson = gradeListJson;
            this.showOkulinkIconFlg = showOkulinkIconFlg;
            this.offlineLoginFlg = offlineLoginFlg;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // A substring test on the raw JSON: the marker matches anywhere in the text, including
            // inside a field value.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }

            return false;
        }
    }
}
