/*
 * Serializable grade with its id, its name and a list of ClassDto entries.
 */
using System;
using System.Collections.Generic;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// 学年とクラスの情報
    /// </summary>
    [Serializable]
    public class GradeClassDto
    {
        public string id { get; set; }

        public string name { get; set; }

        public List<ClassDto> classList { get; set; }
    }
}
