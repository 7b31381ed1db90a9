namespace DaldeZa.Message
{
    /// <summary>
    /// 教師情報取得（HTTP）の応答メッセージを扱うクラス。（Launcher→Launcher）
    /// </summary>
    public class HttpTeacherInfoMessage : LauncherMessage
    {
        /// <summary>
        /// The text that equalKind looks for in received JSON.
        /// </summary>
        public static string INHERENT_MESSAGE = "teacher-info";

        /// <summary>クラスID</summary>
        public string classId;

        /// <summary>送信時刻（Ticks）</summary>
        public long send_datetime;

        /// <summary>画面ロックフラグ</summary>
        public bool lockDisplayFlg;

        /// <summary>画面ロック変更時刻（Ticks）</summary>
        public decimal lockDisplayFlg_datetime;

        /// <summary>画面共有ロックフラグ</summary>
        public bool lockScreenShareFlg;

        /// <summary>画面共有ロック変更時刻（Ticks）</summary>
        public decimal lockScreenShareFlg_datetime;

        /// <summary>ランチャー表示ロックフラグ</summary>
        public bool lockLauncherFlg;

        /// <summary>ランチャー表示ロック変更時刻（Ticks）</summary>
        public decimal lockLauncherFlg_datetime;

        /// <summary>画面共有中フラグ</summary>
        public bool screenSharingFlg;

        /// <summary>モニタリング開始要求フラグ</summary>
        public bool monitoringFlg;

        /// <summary>画面共有開始メッセージ（JSON）</summary>
        public string startScreenShareMessage;

        /// <summary>モニタリング開始メッセージ（JSON）</summary>
        public string startMonitoringMessage;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HttpTeacherInfoMessage()
        {
            this.mainMessage = INHERENT_MESSAGE;
            this.send_datetime = System.DateTime.Now.Ticks;
        }

        /// <summary>
        /// 教師ランチャーの応答：ロック状態と変更時刻、画面共有中か、モニタリング開始の要否。
        /// 開始メッセージは、まだ閲覧していない・まだ監視されていない児童にだけ付ける
        /// </summary>
        public HttpTeacherInfoMessage(dto.HttpChildRequestDto request, string classId,
            bool lockDisplayFlg, decimal lockDisplayFlg_datetime,
            bool lockScreenShareFlg, decimal lockScreenShareFlg_datetime,
            bool lockLauncherFlg, decimal lockLauncherFlg_datetime,
            string lastStartScreenShareMessage, bool isMonitoring) : this()
        {
            this.classId = classId;
            this.lockDisplayFlg = lockDisplayFlg;
            this.lockDisplayFlg_datetime = lockDisplayFlg_datetime;
            this.lockScreenShareFlg = lockScreenShareFlg;
            this.lockScreenShareFlg_datetime = lockScreenShareFlg_datetime;
            this.lockLauncherFlg = lockLauncherFlg;
            this.lockLauncherFlg_datetime = lockLauncherFlg_datetime;
            this.screenSharingFlg = lastStartScreenShareMessage != null;
            if (this.screenSharingFlg && !request.screenSharingFlg)
            {
                this.startScreenShareMessage = lastStartScreenShareMessage;
            }
            this.monitoringFlg = isMonitoring && !request.monitoringFlg && classId != null;
            if (this.monitoringFlg)
            {
                this.startMonitoringMessage = new StartMonitoringMessage(classId).toJson();
            }
        }
    }
}
