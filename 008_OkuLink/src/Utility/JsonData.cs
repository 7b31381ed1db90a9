namespace OkuLink.Utility
{
    /// <summary>コンテンツテーブル登録（file/saveContentsTableData の送信データ）</summary>
    public class JsonContentsData
    {
        public string id { get; set; }
        public string type { get; set; }
        public string path { get; set; }
        public bool noSync { get; set; }

        public JsonContentsData(string id, string type, string path, bool noSync)
        {
            this.id = id;
            this.type = type;
            this.path = path;
            this.noSync = noSync;
        }
    }

    /// <summary>デジタル教材（file/flashContents/getFlashContents）</summary>
    public class JsonFlashContentsData
    {
        public string flashContentId { get; set; }
        public string showOrder { get; set; }
        public string thumbnailFilePath { get; set; }
        public string htmlFilePath { get; set; }
        public string zipFileName { get; set; }
        public string contentName { get; set; }
        public string gradeId { get; set; }
        public string subjectCode { get; set; }
        public string middleChapterId { get; set; }
        public string middleChapterNameForShow { get; set; }
    }

    /// <summary>教科（file/flashContents/getSubjectList）</summary>
    public class JsonSubjectData
    {
        public string gradeId { get; set; }
        public string subjectCode { get; set; }
        public string subjectName { get; set; }
        public string subjectNameKana { get; set; }
        public string subjectColor { get; set; }
    }

    /// <summary>学年（file/flashContents/getGradeList）。コンボボックスには学年を表示する</summary>
    public class JsonGradeData
    {
        public string gradeId { get; set; }
        public string schoolCategory { get; set; }
        public string grade { get; set; }
        public override string ToString() { return grade; }
    }

    /// <summary>中単元（file/flashContents/getMiddleChapterList）</summary>
    public class JsonMiddleChapter
    {
        public string middleChapterId { get; set; }
        public string middleChapterNameForShow { get; set; }
    }

    /// <summary>授業のロック情報（board/editBoard/lessonLockInfoServer）</summary>
    public class JsonLessonLockInfo
    {
        public bool submissionLockFlag { get; set; }
        public bool boardEditLockFlag { get; set; }
        public bool sendLockFlag { get; set; }
        public bool screenShareLockFlag { get; set; }
        public bool printerSendLockFlag { get; set; }
    }
}
