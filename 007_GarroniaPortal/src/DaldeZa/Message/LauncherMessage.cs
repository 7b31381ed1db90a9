/*
 * Launcher-side message base; only the string constructor sets fromSystem, to LAUNCHER.
 */
namespace DaldeZa.Message
{
    public class LauncherMessage : GarroniaMessage
    {
        public LauncherMessage() { }
        public LauncherMessage(string mainMessage) : base(mainMessage)
        {
            this.fromSystem = ENUM_SYSTEM_KBN.LAUNCHER;
        }
    }
}
