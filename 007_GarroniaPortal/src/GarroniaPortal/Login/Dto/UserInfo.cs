/*
 * Plain holder for user identity and session values. It uses public fields instead of properties
 * and has no Serializable attribute, so BinaryFormatter cannot write it.
 */
namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// ユーザ情報
    /// </summary>
    public class UserInfo
    {
        public string userId;
        public string userKbn;
        public string userName;
        public string classId;
        public string attendNo;
        public string apSessionId;
        public string forLoginUrlRandomString;

        /// <summary>
        /// Arguments are assigned in declaration order; since all are strings, passing them in
        /// another order silently swaps fields.
        /// </summary>
        public UserInfo(string userId, string userKbn, string userName, string classId, string attendNo, string apSessionId, string forLoginUrlRandomString)
        {
            this.userId = userId;
            this.userKbn = userKbn;
            this.userName = userName;
            this.classId = classId;
            this.attendNo = attendNo;
            this.apSessionId = apSessionId;
            this.forLoginUrlRandomString = forLoginUrlRandomString;
        }
    }
}
