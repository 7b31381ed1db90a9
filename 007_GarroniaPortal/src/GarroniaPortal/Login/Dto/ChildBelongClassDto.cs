/*
 * One child's class membership, stored one per line by ChildBelongClassDao; findBelongClassList
 * matches a user on userId or linkedMainUserId.
 */
using System;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// 子どものクラス所属情報
    /// </summary>
    [Serializable]
    public class ChildBelongClassDto
    {
        public string userId { get; set; }

        public string gradeId { get; set; }

        public string classId { get; set; }

        public string className { get; set; }

        public string affiliationKbn { get; set; }

        public string linkedMainUserId { get; set; }

        public string attendNo { get; set; }
    }
}
