/*
 * Declares an internal class with no fields, properties or methods.
 */
namespace GarroniaPortal.Login.Logic
{
    internal class PortalWebsocketDto
    {
    }
}
