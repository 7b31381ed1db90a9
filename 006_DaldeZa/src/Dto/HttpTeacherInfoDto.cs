namespace DaldeZa.Dto
{
    /// <summary>
    /// 教師情報（複数の教師ランチャーの応答をまとめた結果）
    /// ロックフラグと、その変更時刻（Ticks）
    /// </summary>
    public class HttpTeacherInfoDto
    {
        public bool lockDisplayFlg, lockScreenShareFlg, lockLauncherFlg;

        public decimal lockDisplayFlg_datetime, lockScreenShareFlg_datetime, lockLauncherFlg_datetime;

        /// <summary>画面共有中フラグ</summary>
        public bool screenShareFlg;

        /// <summary>画面共有開始メッセージ（JSON）</summary>
        public string startScreenShareMessage;
    }
}
