/*
 * Holds a WebSocket server's address and port in public fields that the constructor sets.
 */
namespace GarroniaPortal.Login.Dto
{
    /// <summary>
    /// WebSocketサーバ情報
    /// </summary>
    public class WSServerInfo
    {
        public string ipAddress;
        public int portNo;

        public WSServerInfo(string ipAddress, int portNo)
        {
            this.ipAddress = ipAddress;
            this.portNo = portNo;
        }
    }
}
