/*
 * Lists the kinds of message sent to the server, which echo messages and their replies carry as
 * sendMessageKind.
 */
namespace DaldeZa.Common.Constants.Enum
{
    /**
     * 　サーバへの送信メッセージの種別
     */
    public enum SendMessageKindEnum
    {
        /// <summary>
        /// Member names go into keys through ToString, so renaming a member changes those keys.
        /// </summary>
        NoEcho  ,
        StartScreenShare ,
        StartMonitoring ,
        LockChildScreenShare,
        LockChildDisplay,
        LockChildShowLauncher,
        ServerClose,
        DisplaySize,
        MonitoringPull,
        MonitoringQuality,
        MonitoringUpdateMillis,
        MonitoringCompress,
        MonitoringServerUp,
        ScreenSharePull,
        LoginInfoTeacherLogind,
        LastStartScreenShareMessage
    }
}
