/*
 * Serializable id and name pair. Its only constructor takes both values, so the type has no
 * parameterless constructor.
 */
using System;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// クラス情報
    /// </summary>
    [Serializable]
    public class ClassDto
    {
        public string id { get; set; }

        public string name { get; set; }

        public ClassDto(string id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
