namespace DaldeZa.Message
{
    /// <summary>
    /// システム区分列挙型
    /// </summary>
    public enum ENUM_SYSTEM_KBN
    {
        /// <summary>
        /// Members carry implicit values 0, 1, 2; reordering changes them.
        /// </summary>
        LAUNCHER, // ランチャーメッセージ
        PORTAL,   // ポータルメッセージ
        OKULINK   // オクリンクメッセージ
    };
}
