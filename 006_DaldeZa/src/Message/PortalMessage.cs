namespace DaldeZa.Message
{
    /// <summary>
    /// WebPortalを起点としたメッセージクラス。
    /// </summary>
    public class PortalMessage : GarroniaMessage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PortalMessage() : base()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PortalMessage(string mainMessage) : base(mainMessage)
        {
            // Only this constructor sets fromSystem. Subclasses that use the parameterless one
            // leave it at the enum default.
            this.fromSystem = ENUM_SYSTEM_KBN.LAUNCHER;
        }
    }
}
