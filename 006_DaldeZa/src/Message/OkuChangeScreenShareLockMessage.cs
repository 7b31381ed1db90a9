/*
 * Marker-only message "okulink-change-screen-share-lock", recognized by equalKind through a
 * substring search of the raw JSON.
 */
namespace DaldeZa.Message
{
    public class OkuChangeScreenShareLockMessage : OkuLinkMessage
    {
        public static string INHERENT_MESSAGE = "okulink-change-screen-share-lock";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuChangeScreenShareLockMessage(string boardId)
        {
            // Only the marker is set; the serialized message holds just mainMessage and
            // fromSystem, the latter at its default value.
            this.mainMessage = INHERENT_MESSAGE;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // True whenever the marker occurs anywhere in the text.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
