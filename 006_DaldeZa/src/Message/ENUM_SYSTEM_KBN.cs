/*
 * Enumerates three systems with explicit integer values 0 to 2.
 */
namespace DaldeZa.Message
{
    public enum ENUM_SYSTEM_KBN
    {
        LAUNCHER = 0,
        PORTAL = 1,
        OKULINK = 2
    }
}
