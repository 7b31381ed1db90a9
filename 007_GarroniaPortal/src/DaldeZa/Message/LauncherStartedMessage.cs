/*
 * Announces that a launcher started, carrying the address and port of its WebSocket server in
 * wsServerInfo.
 */
using GarroniaPortal.Login.Dto;
using System;
using System.Linq;

namespace DaldeZa.Message
{
    public class LauncherStartedMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "launcher-started";
        public WSServerInfo wsServerInfo;
        public LauncherStartedMessage(string ipAddress, int portNo)
        {
            this.mainMessage = LauncherStartedMessage.INHERENT_MESSAGE;
            this.wsServerInfo = new WSServerInfo(ipAddress, portNo);
        }

        public static bool equalKind(string jsonMessage)
        {
            // Text rejected by CheckUtil.isEmpty is never this kind; otherwise any text containing
            // "launcher-started" anywhere matches, e.g. {"mainMessage":"launcher-started"}.
            if (GarroniaPortal.Common.Util.CheckUtil.isEmpty(jsonMessage)){
                return false;
            }
            if (jsonMessage.Contains(LauncherStartedMessage.INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
