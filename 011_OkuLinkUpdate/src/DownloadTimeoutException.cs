using System;

namespace OkuLinkUpdate
{
    /// <summary>
    /// ダウンロードのタイムアウト例外用クラス
    /// </summary>
    internal class DownloadTimeoutException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DownloadTimeoutException() : base() { }
    }
}
