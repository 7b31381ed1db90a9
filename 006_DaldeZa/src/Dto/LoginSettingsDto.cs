using System;
using System.Collections.Generic;

namespace DaldeZa.Dto
{
    /// <summary>
    /// 「ログイン情報設定マスタ」の内容をセットする
    /// </summary>
    [Serializable]
    public class LoginSettingsDto
    {
        /// <summary>
        /// 学年リスト(List&lt;GradeClassDto&gt;)
        /// </summary>
        public String gradeList { get; set; }
        /// <summary>
        /// パスワード要件設定
        /// </summary>
        public String passwordSecurity { get; set; }
        /// <summary>
        /// 学校種別
        /// </summary>
        public String schoolType { get; set; }
        /// <summary>
        /// ログイン時のユーザID情報保持
        /// </summary>
        public String saveUserIdFlg { get; set; }
        /// <summary>
        /// ログイン時の保存ユーザID
        /// </summary>
        public String savedUserId { get; set; }
        /// <summary>
        /// 処理結果
        /// </summary>
        public String returnCode { get; set; }
        /// <summary>
        /// メッセージ
        /// </summary>
        public String message { get; set; }
    }
}
