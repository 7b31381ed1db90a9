using Newtonsoft.Json;
using System;

namespace DaldeZa.Dto
{
    /// <summary>
    /// returnCode and message carry the result status, and the charge IDs stay as strings exactly
    /// as received.
    /// </summary>
    [Serializable]
    public class ChargeClassDto
    {
        /// <summary>
        /// 処理結果
        /// </summary>
        public String returnCode { get; set; }
        /// <summary>
        /// メッセージ
        /// </summary>
        public String message { get; set; }
        /// <summary>
        /// 担任学年ID
        /// </summary>
        public String chargeGradeId { get; set; }
        /// <summary>
        /// 担任組ID
        /// </summary>
        public String chargeClassId { get; set; }
    }
}
