using System;

namespace DaldeZa.Common.Ex
{
    /// <summary>
    /// Webサーバの呼び出しに失敗した（接続できない、タイムアウト、エラー応答）
    /// </summary>
    public class WebRequestException : Exception
    {
        public WebRequestException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
