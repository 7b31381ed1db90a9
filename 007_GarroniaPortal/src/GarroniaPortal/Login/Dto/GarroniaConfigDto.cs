/*
 * Serializable settings result; the return code and every flag are kept as strings, not as
 * booleans or numbers.
 */
using System;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// 設定情報
    /// </summary>
    [Serializable]
    public class GarroniaConfigDto
    {
        public string returnCode { get; set; }

        public string okuContractFlg { get; set; }

        public string autoLoginFlg { get; set; }

        public string launcherUseFlg { get; set; }

        public string apMirroringFlg { get; set; }

        public string message { get; set; }
    }
}
