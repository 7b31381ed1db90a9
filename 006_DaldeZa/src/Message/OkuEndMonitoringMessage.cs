/*
 * Message ending monitoring for a board. It carries the boardId and a mirroring flag read from the
 * top menu window when the message is built. equalKind recognizes it by its marker.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// OKULINKからの画面共有終了メッセージを扱うクラス。(OKULINK→Launcher)
    /// このクラスのインスタンスは子PCのLauncher起動時は作成しない。
    /// </summary>
    public class OkuEndMonitoringMessage : OkuLinkMessage
    {
        public static string INHERENT_MESSAGE = "okulink-end-monitoring";

        /// <summary>電子黒板投影状態</summary>
        public bool mirroringState;

        /// <summary>OKULINKの起動したファイル名</summary>
        public string boardId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuEndMonitoringMessage(string boardId)
        {
            // The parameterless base constructor runs implicitly, so fromSystem stays at its
            // default value.
            this.mainMessage = INHERENT_MESSAGE;
            this.boardId = boardId;
            // Takes a snapshot of the flag at construction time; later changes do not reach this
            // message. It needs App._topMenuWindow to be set, or a NullReferenceException is
            // thrown.
            this.mirroringState = App._topMenuWindow._isDuringMirroring;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // A substring test on the raw JSON, so the marker also matches inside a field value.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
