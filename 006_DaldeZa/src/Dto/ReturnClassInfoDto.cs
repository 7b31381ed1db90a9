using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DaldeZa.Dto
{
    /// <summary>
    /// 児童教員各々の情報を内包するDTO
    /// </summary>
    [Serializable]
    public class ReturnClassMemberInfoDto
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
        /// 児童教員一覧
        /// </summary>
        public List<ClassMemberInfoDto> childList { get; set; }
    }

    /// <summary>
    /// 児童教員の情報を内包するDTO
    /// </summary>
    [Serializable]
    public class ClassMemberInfoDto
    {
        /// <summary>
        /// ユーザID
        /// </summary>
        public String userId { get; set; }
        /// <summary>
        /// ユーザ区分
        /// </summary>
        public String userKbn { get; set; }
        /// <summary>
        /// 出席番号
        /// </summary>
        public int attendNo { get; set; }
        /// <summary>
        /// 氏名
        /// </summary>
        public String fullname { get; set; }
        /// <summary>
        /// IPアドレス
        /// </summary>
        public String ipAddress { get; set; }
        /// <summary>
        /// ポート番号
        /// </summary>
        public int portNo { get; set; }
    }
}
