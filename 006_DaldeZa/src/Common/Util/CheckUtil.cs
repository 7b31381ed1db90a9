namespace DaldeZa.Common.Util
{
    /// <summary>
    /// チェックユーティリティ
    /// </summary>
    public class CheckUtil
    {
        /// <summary>
        /// nullまたは空文字の場合はtrue
        /// </summary>
        public static bool isEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
