/*
 * Serializable login result with the user's ids, session and URL values, and a list of
 * AccountInfoDto, the type that AccountInfoDao saves to the offline file.
 */
using System;
using System.Collections.Generic;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// ログイン情報
    /// </summary>
    [Serializable]
    public class LoginInfoDto
    {
        public string userId { get; set; }

        public string optionalUserId { get; set; }

        public string userKbn { get; set; }

        public string apSessionId { get; set; }

        public string okuContractFlg { get; set; }

        public string notOkuContractFlg { get; set; }

        public string forwardUrl { get; set; }

        public string portalWebsocketUrl { get; set; }

        public string forLoginUrlRandomString { get; set; }

        public List<AccountInfoDto> accountInfoDtoList { get; set; }
    }
}
