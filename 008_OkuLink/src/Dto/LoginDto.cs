using System;

namespace OkuLink.Dto
{
    /// <summary>
    /// 
    /// ログインデータ用Dto
    /// 
    /// </summary>
    [Serializable]
    public class LoginDto
    {

        /// <summary> ログインユーザID</summary>
        public String loginUserId {get; set;}

        /// <summary> ログインユーザ名</summary>
        public String loginUserName { get; set; }

        /// <summary> ログインユーザ_出席番号</summary>
        public int loginUserAttendNo { get; set; }

        /// <summary> 教師アカウントフラグ</summary>
        public Boolean teacherFlag { get; set; }

        /// <summary> 選択学年ID</summary>
        public String selectedGradeId { get; set; }

        /// <summary> 選択学年</summary>
        public String selectedGrade { get; set; }

        /// <summary> 選択クラスID</summary>
        public int selectedClassId { get; set; }

        /// <summary> 選択クラス名</summary>
        public String selectedClassName { get; set; }

        /// <summary> 学校コード</summary>
        public String schoolCode { get; set; }

        /// <summary> 現在年度</summary>
        public String currentFiscalyear { get; set; }

        /// <summary> 認証URL用のランダム文字列</summary>
        public String forLoginUrlRandomString { get; set; }

        /// <summary> パスワード</summary>
        public String privatePassword { get; set; }

    }
}
