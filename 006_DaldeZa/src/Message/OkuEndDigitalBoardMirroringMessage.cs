/*
 * Message marking the end of projection to the board, carrying a mirroring-state flag from the
 * constructor. The class has no access modifier, so it is internal to its assembly.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// OKULINKからの電子黒板投影終了メッセージを扱うクラス。(OKULINK→Launcher)
    /// このクラスのインスタンスは子PCのLauncher起動時は作成しない。
    /// </summary>
    class OkuEndDigitalBoardMirroringMessage : OkuLinkMessage
    {
        /// <summary>電子黒板投影状態</summary>
        public bool mirroringState;

        public static string INHERENT_MESSAGE = "okulink-end-mirroring";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuEndDigitalBoardMirroringMessage(bool isDuringMirroring)
        {
            // The parameterless base constructor runs implicitly, so fromSystem stays at its
            // default value.
            this.mainMessage = INHERENT_MESSAGE;
            this.mirroringState = isDuringMirroring;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // "okulink-end-mirroring" and "okulink-start-mirroring" do not contain each other, so
            // this substring test does not mix the two messages up.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
