/*
 * Internal result wrapper carrying a string return code, a message and a list of class
 * memberships.
 */
using System;
using System.Collections.Generic;

namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// 子どものクラス所属情報の取得結果
    /// </summary>
    [Serializable]
    internal class ChildBelongClassResultDto
    {
        public string returnCode { get; set; }

        public string message { get; set; }

        public List<ChildBelongClassDto> childBelongClassList { get; set; }
    }
}
