/*
 * Immutable record of one download event, holding the URL, destination file path, event kind,
 * bytes received so far and an optional exception. Values are set only through the two
 * constructors and read through getter methods.
 */
using System;

namespace OkuLinkUpdate
{
    public class DownloadEventArgs
    {
        private string downloadUrl;
        private string outputFilePath;
        private EventType eventType;
        private long receivedByte;
        /// <summary>
        /// Stays null when the four-argument constructor is used, so readers must null-check getEx
        /// for non-error events.
        /// </summary>
        private Exception ex;

        public string getDownloadUrl() { return this.downloadUrl; }
        public string getOutputFilePath() { return this.outputFilePath; }
        public EventType getEventType() { return this.eventType; }
        public long getReceivedByte() { return this.receivedByte; }
        public Exception getEx() { return this.ex; }

        /// <summary>
        /// 通常用イベントコンストラクタ
        /// </summary>
        /// <param name="url">ダウンロードURL</param>
        /// <param name="file">保存先ファイルパス</param>
        /// <param name="type">イベント発生箇所</param>
        /// <param name="size">ダウンロード済みサイズ</param>
        public DownloadEventArgs(string url, string file, EventType type, long size)
        {
            this.downloadUrl = url;
            this.outputFilePath = file;
            this.eventType = type;
            this.receivedByte = size;
        }

        /// <summary>
        /// エラー用イベントコンストラクタ
        /// </summary>
        /// <param name="url">ダウンロードURL</param>
        /// <param name="file">保存先ファイルパス</param>
        /// <param name="type">イベント発生箇所</param>
        /// <param name="size">ダウンロード済みサイズ</param>
        /// <param name="err">エラー情報</param>
        public DownloadEventArgs(string url, string file, EventType type, long size, Exception err)
        {
            // Same assignments as the normal constructor, plus the error passed in err.
            this.downloadUrl = url;
            this.outputFilePath = file;
            this.eventType = type;
            this.receivedByte = size;
            this.ex = err;
        }
    }
}
