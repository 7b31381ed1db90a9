using System;

namespace OkuLinkUpdate
{
    /// <summary>
    /// ダウンロード中のエラー用クラス
    /// </summary>
    internal class DownloadException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DownloadException() : base()
        {
        }
    }
}
