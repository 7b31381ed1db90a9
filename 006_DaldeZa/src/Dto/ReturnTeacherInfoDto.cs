using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DaldeZa.Dto
{
    /// <summary>
    /// 教員情報一覧DTO
    /// </summary>
    [Serializable]
    public class ReturnTeacherInfoDto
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
        /// 教員一覧
        /// </summary>
        public List<TeacherInfoDto> teacherList { get; set; }
    }

    /// <summary>
    /// 教員情報DTO
    /// </summary>
    [Serializable]
    public class TeacherInfoDto
    {
        //ユーザID
        public String userId;
        //氏名
        public String fullname;
        //IPアドレス
        public String ipAddress;
        //ポート番号
        public int portNo;
    }

}
