using System;

namespace DaldeZa.Dto
{
    /// <summary>
    /// 処理結果を内包したDTO
    /// </summary>
    [Serializable]
    public class ReturnCodeDto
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
        /// クラスID
        /// </summary>
        public String classId { get; set; }
        /// <summary>
        /// 出席番号
        /// </summary>
        public String attendNo { get; set; }
        /// <summary>
        /// 氏名
        /// </summary>
        public String fullname { get; set; }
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
