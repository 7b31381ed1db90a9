/*
 * Serializable login settings, saved whole to one file by LoginSettingsDao; copyFromWithoutNull
 * merges partial settings into an existing object.
 */
using System;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// ログイン設定情報
    /// </summary>
    [Serializable]
    public class LoginSettingsDto
    {
        public string gradeList { get; set; }

        public string passwordSecurity { get; set; }

        public string schoolType { get; set; }

        public string saveUserIdFlg { get; set; }

        public string savedUserId { get; set; }

        public ChargeClassDto chargeClassDto { get; set; }

        public string returnCode { get; set; }

        public string message { get; set; }

        /// <summary>
        /// null以外の項目をコピーする
        /// </summary>
        /// <param name="source">コピー元</param>
        public void copyFromWithoutNull(LoginSettingsDto source)
        {
            // Each non-null field of source overwrites the same field here, and null fields leave
            // the current value. Example: with gradeList A here, and gradeList null and schoolType
            // B in source, the result has gradeList A and schoolType B. returnCode and message are
            // never copied, and a null source throws on this line.
            if (source.gradeList != null)
            {
                gradeList = source.gradeList;
            }
            if (source.passwordSecurity != null)
            {
                passwordSecurity = source.passwordSecurity;
            }
            if (source.schoolType != null)
            {
                schoolType = source.schoolType;
            }
            if (source.saveUserIdFlg != null)
            {
                saveUserIdFlg = source.saveUserIdFlg;
            }
            if (source.savedUserId != null)
            {
                savedUserId = source.savedUserId;
            }
            if (source.chargeClassDto != null)
            {
                chargeClassDto = source.chargeClassDto;
            }
        }
    }
}
