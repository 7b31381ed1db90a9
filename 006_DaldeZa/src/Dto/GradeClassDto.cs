using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DaldeZa.Dto
{
    /// <summary>
    /// 学年毎の組情報を内包するDTO
    /// </summary>
    [Serializable]
    public class GradeClassDto
    {
        /// <summary>
        /// 学年ID
        /// </summary>
        public String id { get; set; }
        /// <summary>
        /// 学年名
        /// </summary>
        public String name { get; set; }
        /// <summary>
        /// 組情報一覧
        /// </summary>
        public List<CodeDto> classList { get; set; }
    }
}
