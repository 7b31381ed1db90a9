/*
 * JSON-mapped classes for a per-period list: the list holds a returnCode, a message and a
 * classList whose entries each pair an access point ID with a class name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DaldeZa.Dto
{
    // デジタル黒板の時限名Dtoクラス
    internal class DigitalBoardClassNameDto
    {
        /// <summary>
        /// The JSON key is accessPointId while the member is spelled accessPointID, so this
        /// attribute is what links the two spellings.
        /// </summary>
        [JsonProperty("accessPointId")]
        public string accessPointID { get; set; }
        [JsonProperty("className")]
        public string className { get; set; }
    }
    //時限に紐づく一覧をセット
    internal class DigitalBoardClassNameListDto
    {
        //処理結果
        [JsonProperty("returnCode")]
        public string returnCode { get; set; }
        //メッセージ
        [JsonProperty("message")]
        public string message { get; set; }
        //時間リスト
        [JsonProperty("classList")]
        public List<DigitalBoardClassNameDto> classList { get; set; } = new List<DigitalBoardClassNameDto>();
    }
}
