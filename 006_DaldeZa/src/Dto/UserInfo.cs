namespace DaldeZa.Dto
{
    /// <summary>
    /// ログインユーザの情報を扱うクラス
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// ユーザID
        /// </summary>
        public string userId;

        /// <summary>
        /// ユーザ区分(teacher, child)
        /// </summary>
        public string userKbn;

        /// <summary>
        /// ユーザ名
        /// </summary>
        public string userName;

        /// <summary>
        /// クラスID
        /// </summary>
        public string classId;
        
        /// <summary>
        /// 出席番号
        /// </summary>
        public string attendNo;

        /// <summary>
        /// アプリケーションサーバ側で発行したセッションID
        /// </summary>
        public string apSessionId;

        /// <summary>
        /// for_login用URLに使用するランダム文字列
        /// </summary>
        public string forLoginUrlRandomString;

        /// <summary>
        /// ユーザを表す情報のみを引数として受け取るコンストラクタ。
        /// </summary>
        public UserInfo(string userId, string userKbn, string userName, string classId, string attendNo, string apSessionId, string forLoginUrlRandomString)
        {
            // Every value is stored as given, with no checks, so null is accepted for any field.
            this.userId = userId;
            this.userKbn = userKbn;
            this.userName = userName;
            this.classId = classId;
            this.attendNo = attendNo;
            this.apSessionId = apSessionId;
            this.forLoginUrlRandomString = forLoginUrlRandomString;
        }

        /// <summary>
        /// ログインユーザが教員かどうか返す
        /// </summary>
        /// <returns></returns>
        public bool isTeacher()
        {
            // The match is exact and case-sensitive, so "Teacher" or a null userKbn gives false.
            return "teacher".Equals(userKbn);
        }

    }
}
