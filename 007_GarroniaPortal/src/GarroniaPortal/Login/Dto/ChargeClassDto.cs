/*
 * Serializable result holding a charge grade id and charge class id, with a numeric return code
 * and a message.
 */
using System;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// 担当クラス情報
    /// </summary>
    [Serializable]
    public class ChargeClassDto
    {
        public int returnCode { get; set; }

        public string message { get; set; }

        public string chargeGradeId { get; set; }

        public string chargeClassId { get; set; }
    }
}
