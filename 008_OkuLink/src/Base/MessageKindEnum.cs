/*
 * Three message kinds, each with an explicit integer value from zero to two.
 */
namespace OkuLink.Base
{
    public enum MessageKindEnum
    {
        MonitorLock = 0,
        PenDelete = 1,
        WifiStop = 2,
    }
}
