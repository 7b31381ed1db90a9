/*
 * Builds an echo message for the server and lets callers match it against later messages. The
 * constructor puts the marker into mainMessage, takes session, kind and text, and sets the send
 * count to 1. It also stamps the message with its local creation time to the millisecond. The
 * comparison methods match a message on session and kind, optionally adding the stamp, and
 * equalKind detects this message type in raw JSON by substring.
 */
using Newtonsoft.Json;
using DaldeZa.Common.Util;
using DaldeZa.Common.Constants.Enum;
using System;
using System.Windows;

namespace DaldeZa.Message
{
    public class LauncherEchoMessage : LauncherMessage
    {
        /// <summary>
        /// The reply marker is "client-Echo-Message", and neither marker contains the other, so
        /// equalKind on each class tells the two apart.
        /// </summary>
        public static string INHERENT_MESSAGE = "server-Echo-Message";

        // 送信メッセージ種別
        public SendMessageKindEnum sendMessageKind { get; set; }
    
        // 送信メッセージ識別文字列
        // 送信メッセージへの返信が来なかった場合、この値を元に再送を行う。
        public string timeStampKey { get; set; }

        // クライアントセッションID
        public string sessionID { get; set; }

        // EchoServerからのメッセージ
        public String message { get; set; }

        //送信回数
        public int sendCount { get; set; }

        public LauncherEchoMessage(SendMessageKindEnum sendMessageKind, string sessionID, string message)
        {
            this.mainMessage = INHERENT_MESSAGE;
            this.sendMessageKind = sendMessageKind;
            // The format gives a 17-digit local-time string, so two messages built in the same
            // millisecond get equal keys.
            this.timeStampKey = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            this.sessionID = sessionID;
            this.message = message;
            this.sendCount = 1;
        }
       

        /// <summary>
        /// Session "abc" with StartMonitoring gives "abc_StartMonitoring", so every message of one
        /// kind for one session shares this key whatever its stamp.
        /// </summary>
        public String createKeyWithoutTimeStamp()
        {
            return string.Format("{0}_{1}", sessionID , sendMessageKind.ToString());
        }

        public bool equalMessageKind(string sessionID , SendMessageKindEnum kind)
        {
            return this.sessionID == sessionID && this.sendMessageKind == kind;
        }


        /// <summary>
        /// Adding the stamp narrows the match from any message of that kind to the single message
        /// created at that millisecond.
        /// </summary>
        public bool equalMessageKey(string sessionID, SendMessageKindEnum kind, string timeStampKey)
        {
            return this.sessionID == sessionID && this.sendMessageKind == kind && this.timeStampKey == timeStampKey;
        }

        public static bool equalKind(string jsonMessage)
        {
            // This is a plain substring test on unparsed text, true if the marker appears
            // anywhere, false when CheckUtil.isEmpty reports the text empty.
            if (!CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }

       
    }
}
