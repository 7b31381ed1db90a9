/*
 * Internal login response with a return code, a message, an error-forward flag, login info and a
 * websocket URL.
 */
using System;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// ログイン結果
    /// </summary>
    [Serializable]
    internal class ResultDto
    {
        public string returnCode { get; set; }

        public string message { get; set; }

        public string errorForwardFlg { get; set; }

        public LoginInfoDto loginInfo { get; set; }

        public string portalWebsocketUrl { get; set; }
    }
}
