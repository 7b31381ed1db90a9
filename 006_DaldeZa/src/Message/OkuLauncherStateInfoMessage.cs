/*
 * Reports the launcher's current state as six flags. Four come from the constructor, and two are
 * read from application-wide state at the moment the message is built. equalKind recognizes the
 * message by the marker "launcher-state-info".
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// LauncherからOKULINKへの現在の状態を通知するメッセージを扱うクラス。
    /// </summary>
    public class OkuLauncherStateInfoMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "launcher-state-info";

        /// <summary>Lockフラグ</summary>
        public bool screenShareState;
        /// <summary>
        /// These lock flags and the two digital board flags are plain copies, fixed once the
        /// constructor finishes.
        /// </summary>
        public bool childDisplayLock;
        public bool screenShareLock;
        public bool showLaucnherLock;
        public bool digitalBoardUse;
        public bool digitalBoardState;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuLauncherStateInfoMessage(bool screenShareState, bool childDisplayLock, bool screenShareLock,bool showLaucnherLock)
        {
            this.mainMessage = INHERENT_MESSAGE;
            this.screenShareState = screenShareState;
            this.childDisplayLock = childDisplayLock;
            this.screenShareLock = screenShareLock;
            this.showLaucnherLock = showLaucnherLock;
            // True only for a teacher with the flag set to "1". Because && short-circuits, the
            // flag is read only for teachers, and App.loginUser must not be null.
            this.digitalBoardUse = App.loginUser.isTeacher() && App.digitalBardUseFlg == "1";
            // Snapshot of the mirroring flag at construction time; App._topMenuWindow must be set.
            this.digitalBoardState = App._topMenuWindow._isDuringMirroring;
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
