/*
 * Asks for the web portal to start for the class in selectedClassId; PortalServerEndpoint detects
 * it with equalKind and raises onStartWebPortalReceived.
 */
using System;
using System.Linq;

namespace DaldeZa.Message
{
    public class StartWebPortalMessage : PortalMessage
    {
        public static string INHERENT_MESSAGE = "start-web-portal";
        public string selectedClassId;

        public StartWebPortalMessage(string selectedClassId)
        {
            this.mainMessage = StartWebPortalMessage.INHERENT_MESSAGE;
            this.selectedClassId = selectedClassId;
        }

        public static bool equalKind(string jsonMessage)
        {
            if (GarroniaPortal.Common.Util.CheckUtil.isEmpty(jsonMessage))
            {
                return false;
            }
            // Substring match: any text containing "start-web-portal" counts as this kind.
            if (jsonMessage.Contains(StartWebPortalMessage.INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
