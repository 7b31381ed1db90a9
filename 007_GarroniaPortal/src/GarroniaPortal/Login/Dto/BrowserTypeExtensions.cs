/*
 * Maps each BROWSER_TYPE to the file name of its executable, so callers can use it as a process or
 * file name.
 */
namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// ブラウザ種別の拡張メソッド
    /// </summary>
    public static class BrowserTypeExtensions
    {
        /// <summary>
        /// ブラウザ種別に対応する実行ファイル名を取得する
        /// </summary>
        public static string GetExeName(this BROWSER_TYPE browserType)
        {
            switch (browserType)
            {
                case BROWSER_TYPE.IE:
                    return "iexplore.exe";
                case BROWSER_TYPE.CHROME:
                    return "chrome.exe";
                case BROWSER_TYPE.EDGE:
                    return "msedge.exe";
                // Any other browser type gives an empty string instead of an exception, so callers
                // must check for it.
                default:
                    return string.Empty;
            }
        }
    }
}
