/*
 * Carries a completed login to a listener as JSON: the constructor tags mainMessage with
 * "login-completed" and folds the user fields into a UserInfo, while the grade list and the two
 * flags travel as separate fields. equalKind recognises the kind by substring.
 */
using GarroniaPortal.Login.Dto;
using System;
using System.Linq;

namespace DaldeZa.Message
{
    public class LoginCompletedMessage : PortalMessage
    {
        public static string INHERENT_MESSAGE = "login-completed";
        
        public UserInfo userInfo;

        /// <summary>
        /// Already JSON but kept as a string, so toJson writes it as an escaped string inside the
        /// message and a receiver must parse it a second time.
        /// </summary>
        public string gradeListJson;

        /// <summary>
        /// okulinkアイコン表示フラグ
        /// </summary>
        public bool showOkulinkIconFlg;
        /// <summary>
        /// オフラインログインフラグ
        /// </summary>
        public bool offlineLoginFlg;

        public LoginCompletedMessage(string userId, string userKbn, string classId, string attendNo, string apSessionId, string forLoginUrlRandomString, string gradeListJson, bool showOkulinkIconFlg, bool offlineLoginFlg)
        {
            this.mainMessage = LoginCompletedMessage.INHERENT_MESSAGE;
            this.userInfo = new UserInfo(userId, userKbn, null, classId, attendNo, apSessionId, forLoginUrlRandomString);
            this.gradeListJson = gradeListJson;
            this.showOkulinkIconFlg = showOkulinkIconFlg;
            this.offlineLoginFlg = offlineLoginFlg;
        }

        public static bool equalKind(string jsonMessage)
        {
            if (GarroniaPortal.Common.Util.CheckUtil.isEmpty(jsonMessage))
            {
                return false;
            }
            if (jsonMessage.Contains(LoginCompletedMessage.INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }

    }
}
