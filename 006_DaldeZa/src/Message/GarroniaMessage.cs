/*
 * Base serializable message: mainMessage names the message kind, and fromSystem tags the sender.
 * toJson serializes the runtime object, so public fields added by subclasses also appear in the
 * JSON.
 */
namespace DaldeZa.Message
{
    /// <summary>
    /// メッセージの基底クラス。
    /// </summary>
    [System.Serializable]
    public class GarroniaMessage
    {
        /// <summary>主要メッセージ</summary>
        public string mainMessage;

        /// <summary>送信元システム</summary>
        public ENUM_SYSTEM_KBN fromSystem;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GarroniaMessage()
        {

        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GarroniaMessage(string mainMessage)
        {
            this.mainMessage = mainMessage;
        }

        /// <summary>
        /// JSONへ変換
        /// </summary>
        public string toJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
