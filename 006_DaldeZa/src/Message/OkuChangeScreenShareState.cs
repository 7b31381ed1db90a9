/*
 * Marker-only message "okulink-change-screen-share-state", recognized by equalKind through a
 * substring search of the raw JSON text.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// LauncherからOKULINKへ返信するメッセージを扱うクラス。(Launcher→OKULINK)
    /// </summary>
    public class OkuChangeScreenShareState : OkuLinkMessage
    {
        public static string INHERENT_MESSAGE = "okulink-change-screen-share-state";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuChangeScreenShareState(string boardId)
        {
            // Only the marker is set. Because the parameterless base constructor runs, fromSystem
            // is left at its default rather than OKULINK.
            this.mainMessage = INHERENT_MESSAGE;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // True whenever the marker occurs anywhere in the text, even inside a field value.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
