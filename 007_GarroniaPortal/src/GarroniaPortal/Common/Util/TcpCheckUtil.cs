using System.Net;
using System.Net.Sockets;

namespace GarroniaPortal.Common.Util
{
    /// <summary>
    /// TCPポートユーティリティ
    /// </summary>
    public class TcpCheckUtil
    {
        /// <summary>
        /// 未使用のポート番号を返す
        /// </summary>
        public static int getUnusedPort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
