/*
 * Message that starts the web portal, carrying the selected class ID as a string. equalKind
 * recognizes it by the marker "start-web-portal".
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// ポータル起動のメッセージを扱うクラス。（Launcher→WebPortal）
    /// </summary>
    public class StartWebPortalMessage : PortalMessage
    {
        public static string INHERENT_MESSAGE = "start-web-portal";

        public string selectedClassId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StartWebPortalMessage(string selectedClassId)
        {
            // PortalMessage's parameterless constructor runs implicitly, so fromSystem is not
            // assigned here.
            this.mainMessage = INHERENT_MESSAGE;
            this.selectedClassId = selectedClassId;

        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // A substring test on the raw JSON, so the marker matches even inside a field value.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }

            return false;
        }
    }
}
