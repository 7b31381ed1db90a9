/*
 * Marker-only message "stop-screen-share", recognized by a substring search of the raw JSON.
 */
namespace DaldeZa.Message
{
    public class StopScreenShareMessage : LauncherMessage
    {
        public static string INHERENT_MESSAGE = "stop-screen-share";

        public StopScreenShareMessage()
        {
            // fromSystem stays at its default value because the parameterless base constructor
            // runs.
            this.mainMessage = INHERENT_MESSAGE;
        }

        public static bool equalKind(string jsonMessage)
        {
            if (!DaldeZa.Common.Util.CheckUtil.isEmpty(jsonMessage) && jsonMessage.Contains(INHERENT_MESSAGE))
            {
                return true;
            }
            return false;
        }
    }
}
