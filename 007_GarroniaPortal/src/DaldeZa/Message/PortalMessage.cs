/*
 * Portal-side message base; only its string constructor sets fromSystem, to LAUNCHER.
 */
namespace DaldeZa.Message
{
    public class PortalMessage : GarroniaMessage
    {
        public PortalMessage() { }
        public PortalMessage(string mainMessage) : base(mainMessage)
        {
            this.fromSystem = ENUM_SYSTEM_KBN.LAUNCHER;
        }
    }
}
