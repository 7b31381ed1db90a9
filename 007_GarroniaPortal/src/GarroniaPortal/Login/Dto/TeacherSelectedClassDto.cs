/*
 * Serializable pair of the chosen grade id and class id.
 */
using System;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// 教員が選択したクラス
    /// </summary>
    [Serializable]
    public class TeacherSelectedClassDto
    {
        public string gradeId { get; set; }

        public string classId { get; set; }
    }
}
