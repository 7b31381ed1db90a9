using System;

namespace DaldeZa.Dto
{
    /// <summary>
    /// IDと名称を内包
    /// </summary>
    [Serializable]
    public class CodeDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public String id { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public String name { get; set; }
        /// <summary>
        /// Both values are stored as given, and null is allowed.
        /// </summary>
        public CodeDto(String id, String name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
