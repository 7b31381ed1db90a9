/*
 * Defines two small view classes: a middle-chapter entry that is shown by its display name but
 * identified by its id, and a subject code paired with a selection flag.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using OkuLink.Utility.File;
using System.Windows.Threading;


namespace OkuLink.Utility.File
{
    class MiddleChapterView : IEquatable<MiddleChapterView>
    {
        public string middleChapterId;
        public string middleChapterNameForShow;
        public override string ToString() { return middleChapterNameForShow; }
        public override int GetHashCode() { return middleChapterId.GetHashCode(); }
        /// <summary>
        /// This is implemented explicitly, so only code that goes through
        /// IEquatable&lt;MiddleChapterView&gt;, such as generic collection lookups, compares by id;
        /// two entries with the same id but different names count as equal.
        /// </summary>
        bool IEquatable<MiddleChapterView>.Equals(MiddleChapterView middleChapterView)
        {
            if (middleChapterView == null) return false;
            return middleChapterId == middleChapterView.middleChapterId;
        }
    }

    class SubjectDataView
    {
        public string subjectCode ;
        public bool isSelected ;
    }
}
