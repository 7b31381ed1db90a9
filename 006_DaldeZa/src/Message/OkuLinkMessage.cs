namespace DaldeZa.Message
{
    /// <summary>
    /// OKULINKを起点としたメッセージクラス。
    /// </summary>
    public class OkuLinkMessage : GarroniaMessage
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuLinkMessage() : base()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuLinkMessage(string mainMessage) : base(mainMessage)
        {
            // Only this constructor sets fromSystem. The subclasses shown call the parameterless
            // one and assign mainMessage themselves.
            this.fromSystem = ENUM_SYSTEM_KBN.OKULINK;
        }
    }
}
