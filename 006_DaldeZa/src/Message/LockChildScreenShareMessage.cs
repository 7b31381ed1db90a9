/*
 * Launcher-to-launcher message carrying one lock flag under the marker "lock-child-send".
 * equalKind detects it by a substring search over the raw JSON.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// LauncherからのLock情報を送るメッセージを扱うクラス。(Launcher→Launcher）
    /// 管理画面でLock情報を変更した場合に送信する
    /// </summary>
    public class LockChildScreenShareMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "lock-child-send";

        /// <summary>Lockフラグ</summary>
        public bool lockFlg;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LockChildScreenShareMessage(bool lockFlg)
        {
            // fromSystem keeps its default value because the implicit parameterless base
            // constructor runs instead of the one that tags LAUNCHER.
            this.mainMessage = INHERENT_MESSAGE;
            this.lockFlg = lockFlg;
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // True whenever the marker occurs anywhere in the text, including inside a field value
            // of some other message.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
