/*
 * Base for launcher-side messages. Only the constructor that takes the text sets fromSystem to
 * LAUNCHER; the parameterless one leaves it at its default value.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// Launcherを起点としたメッセージクラス。
    /// </summary>
    public class LauncherMessage : GarroniaMessage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LauncherMessage() : base()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LauncherMessage(string mainMessage) : base(mainMessage)
        {
            this.fromSystem = ENUM_SYSTEM_KBN.LAUNCHER;
        }
    }
}
