using System;

namespace OkuLink.Utility.File
{
    /// <summary>
    /// ファイル処理で致命的なエラーが発生した場合のException
    /// </summary>
    internal class FileFatalException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public FileFatalException(string message) : base(message)
        {
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="ex">Exceptionクラス</param>
        public FileFatalException(string message, Exception ex) : base(message, ex)
        {
        }
    }
    
    /// <summary>
    /// サイズが異常な場合のException
    /// </summary>
    internal class SizeOverException : Exception
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        public SizeOverException(string message) : base(message)
        {
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <param name="ex">Exceptionクラス</param>
        public SizeOverException(string message, Exception ex) : base(message, ex)
        {
        }
    }
}
