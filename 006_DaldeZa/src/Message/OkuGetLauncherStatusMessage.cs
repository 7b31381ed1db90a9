/*
 * Marker-only request message "okulink-get-launcher-status", recognized by equalKind through a
 * substring search of the raw JSON.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// OKULINKからの要求メッセージを扱うクラス。(OKULINK→Launcher)
    /// このクラスのインスタンスは親PCのLauncherからのみ作られる。
    /// </summary>
    public class OkuGetLauncherStatusMessage : OkuLinkMessage
    {
        public static string INHERENT_MESSAGE = "okulink-get-launcher-status";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuGetLauncherStatusMessage(string boardId)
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
            // True whenever the marker occurs anywhere in the text.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
