/*
 * Carries the ChildDispGrid that an event refers to, stored by the constructor in a public field.
 */
using DaldeZa.Control;
using System;

namespace DaldeZa.UserEventArgs
{
    public class ChildDispGridEventArgs : EventArgs
    {
        /// <summary>
        /// 子画面情報クラス
        /// </summary>
        public ChildDispGrid childDispGrid;

        public ChildDispGridEventArgs(ChildDispGrid childDispGrid)
        {
            this.childDispGrid = childDispGrid;
        }
    }
}
