/*
 * Exception type with only a parameterless constructor, carrying no message or data.
 */
using System;

namespace OkuLinkUpdate
{
    /// <summary>
    /// Download中止用クラス
    /// </summary>
    internal class DownloadAbortException : Exception
    {
        public DownloadAbortException() : base() { }
    }
}
