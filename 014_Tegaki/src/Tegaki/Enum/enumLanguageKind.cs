namespace Tegaki.Enum
{
    /// <summary>
    /// 言語の種類
    /// </summary>
    /// <remarks>
    /// 辞書ユーザーセットの値へ画面項目を変換するのにIntを使用してるので、
    /// アイテムの並びを変更しないこと
    /// </remarks>
    public enum enumLanguageKind
    {
        /// <summary>
        /// 英字(半角記号)
        /// </summary>
        Engrish,
        /// <summary>
        /// 日本語
        /// </summary>
        Japanese,
    }

}
