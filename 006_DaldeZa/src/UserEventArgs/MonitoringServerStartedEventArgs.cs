/*
 * Wraps a MonitoringServerStartedMessage in event arguments. The constructor stores the given
 * instance as it is, and handlers read the whole message from the public field.
 */
using DaldeZa.Message;
using System;

namespace DaldeZa.UserEventArgs
{
    /// <summary>
    /// モニタリング開始
    /// </summary>
    public class MonitoringServerStartedEventArgs : EventArgs
    {
        /// <summary>
        /// モニタリング開始メッセージクラス
        /// </summary>
        public MonitoringServerStartedMessage monitoringServerStartedMessage;

        public MonitoringServerStartedEventArgs(MonitoringServerStartedMessage monitoringServerStartedMessage)
        {
            this.monitoringServerStartedMessage = monitoringServerStartedMessage;
        }
    }
}
