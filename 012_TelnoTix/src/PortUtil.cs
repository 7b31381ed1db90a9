using System.Linq;
using System.Net.NetworkInformation;

namespace TelnoTix
{
    public class PortUtil
    {
        //指定のTCPポートがローカルで使用中(待受中)かどうか
        public static bool isUsing(int port)
        {
            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            return properties.GetActiveTcpListeners().Any(endPoint => endPoint.Port == port);
        }
    }
}
