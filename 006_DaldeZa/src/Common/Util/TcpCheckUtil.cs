using System.Net;
using System.Net.Sockets;

namespace DaldeZa.Common.Util
{
    /// <summary>
    /// TCPポートユーティリティ
    /// </summary>
    public class TcpCheckUtil
    {
        /// <summary>
        /// 未使用のポート番号を返す（OSが割り当てる空きポート）
        /// </summary>
        public static int getUnusedPort()
        {
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Bind(new IPEndPoint(IPAddress.Any, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
            finally
            {
                socket.Close();
            }
        }
    }
}
