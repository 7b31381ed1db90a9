/*
 * Message asking for a class change, carrying the class ID as an int parsed from the string given
 * to the constructor.
 */
namespace DaldeZa.Message
{
    public class OkuChangeClassMessage : OkuLinkMessage
    {
        public static string INHERENT_MESSAGE = "okulink-change-class";

        /// <summary>クラスID</summary>
        public int classId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OkuChangeClassMessage(string classId)
        {
            this.mainMessage = INHERENT_MESSAGE;
            // int.Parse uses the current culture and allows surrounding whitespace, so " 12 "
            // gives 12. "abc" throws FormatException, a value beyond the int range throws
            // OverflowException, and null throws ArgumentNullException.
            this.classId = int.Parse(classId);
        }

        /// <summary>
        /// このクラスで扱うメッセージかどうかを判定する
        /// </summary>
        /// <param name="message">判定対象メッセージ</param>
        /// <returns>true：扱う, false：扱わない</returns>
        public static bool equalKind(string jsonMessage)
        {
            // A substring test on the raw JSON, so the marker matches anywhere in it.
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
