/*
 * Holds one offline account. AccountInfoDao serializes it whole and builds its key from userKbn,
 * userId, optionalUserId, classId and attendNo.
 */
using System;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// アカウント情報
    /// </summary>
    [Serializable]
    public class AccountInfoDto
    {
        public string userId { get; set; }

        public string optionalUserId { get; set; }

        public string userKbn { get; set; }

        public string classId { get; set; }

        public string attendNo { get; set; }

        public string password { get; set; }

        public string saveUserIdFlg { get; set; }
    }
}
