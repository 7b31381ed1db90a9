/*
 * Notice that a board was opened, carrying that board's boardId. equalKind recognizes the message
 * by the marker "okulink-board-opened".
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// OkuLinkの状態通知メッセージを扱うクラス。(OKULINK→Launcher)
    /// </summary>
    public class OkuBoardOpenedMessage : OkuLinkMessage
    {
        public static string INHERENT_MESSAGE = "okulink-board-opened";

        /// <summary>OKULINKの起動したファイル名</summary>
        public string boardId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuBoardOpenedMessage(string boardId)
        {
            // The parameterless base constructor runs implicitly, so fromSystem is not set to
            // OKULINK here.
            this.mainMessage = INHERENT_MESSAGE;
            this.boardId = boardId;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // A substring test on the raw JSON, so the marker also matches if it appears inside a
            // field value.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
