/*
 * Builds the reply to an echo message, copying back the sent message's kind, timeStampKey and
 * session, and recording its own creation time as a number. With those three copied values,
 * equalMessageKey matches a reply to the exact message it answers. The key from
 * createKeyWithoutTimeStamp has the same shape as the request's key. equalKind spots this reply
 * type in raw JSON by its marker.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using DaldeZa.Common.Constants.Enum;
using DaldeZa.Common.Util;


namespace DaldeZa.Message
{
    /**
        Echo用メッセージのレスポンス
     */
    public class LauncherReaveEchoMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "client-Echo-Message";

        // 送信メッセージ種別
        public SendMessageKindEnum sendMessageKind { get; set; }

        // 送信メッセージ識別文字列
        // 送信メッセージへの返信が来なかった場合、この値を元に再送を行う。
        public string timeStampKey { get; set; }

        /// <summary>
        /// This holds the reply's own creation time from getNowTimeStamp, kept separate from
        /// timeStampKey, which belongs to the request.
        /// </summary>
        public long reaveTimeStamp { get; set; }

        // クライアントセッションID
        public string sessionID { get; set; }

        public LauncherReaveEchoMessage(SendMessageKindEnum sendMessageKind , string timeStampKey , string sessionID)
        {
            this.mainMessage = INHERENT_MESSAGE;
            this.sendMessageKind = sendMessageKind;
            // The value is copied unchanged so it equals the request's stamp; a new stamp here
            // would never satisfy equalMessageKey.
            this.timeStampKey = timeStampKey;
            this.sessionID = sessionID;
            this.reaveTimeStamp = LauncherReaveEchoMessage.getNowTimeStamp();
        }

        /// <summary>
        /// Uses the same "session_kind" format as the request, so a reply and its request give
        /// equal strings.
        /// </summary>
        public String createKeyWithoutTimeStamp()
        {
            return string.Format("{0}_{1}", sessionID , sendMessageKind.ToString());
        }

        public static long getNowTimeStamp()
        {
            // The 17 digits fit in a long, and as numbers later local times compare larger while
            // the clock moves forward.
            return long.Parse(DateTime.Now.ToString("yyyyMMddHHmmssfff"));
        }


        public bool equalMessageKey(string sessionID , SendMessageKindEnum kind , string timeStamp)
        {
            return this.sessionID == sessionID && this.sendMessageKind == kind && this.timeStampKey == timeStamp;
        }

        public static bool equalKind(string jsonMessage)
        {
            if (!CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }


    }
}
