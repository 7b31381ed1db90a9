namespace Tegaki.Enum
{
    /// <summary>
    /// The values 0 and 1 are explicit, so renaming a member keeps its number.
    /// </summary>
    public enum enumBackGroundImage
    {
        /// <summary> 和文用+日本語入力用の背景 </summary>
        Japanese = 0,
        /// <summary> 洋文用(手書ぱど1入力用)の背景 </summary>
        Engrish = 1,
    }
}
