namespace OkuLinkUpdate
{
    /// <summary>
    /// ダウンロードイベント発生箇所
    /// </summary>
    public enum EventType
    {
        /// <summary>ダウンロード開始</summary>
        START,
        /// <summary>ダウンロード中(受信済みサイズ更新)</summary>
        PROGRESS,
        /// <summary>ダウンロード完了</summary>
        COMPLETE,
        /// <summary>エラー(中止・タイムアウトを含む)</summary>
        ERROR
    }
}
