/*
 * Marker-only message that starts projection to the board. The class has no access modifier, so it
 * is internal to its assembly. equalKind detects the message by substring.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// OKULINKからの電子黒板投影開始メッセージを扱うクラス。(OKULINK→Launcher)
    /// このクラスのインスタンスは子PCのLauncher起動時は作成しない。
    /// </summary>
    class OkuStartDigitalBoardMirroringMessage : OkuLinkMessage
    {
        public static string INHERENT_MESSAGE = "okulink-start-mirroring";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuStartDigitalBoardMirroringMessage()
        {
            // The parameterless base constructor runs implicitly, so fromSystem stays at its
            // default value.
            this.mainMessage = INHERENT_MESSAGE;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // "okulink-start-mirroring" does not contain "okulink-end-mirroring" or the other way
            // round, so the two are told apart by this test.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
