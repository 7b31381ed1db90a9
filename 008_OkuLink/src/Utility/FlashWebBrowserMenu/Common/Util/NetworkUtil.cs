/*
 * Reports the machine's local IPv4 address and whether any network connection is available.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Util
{
    class NetworkUtil
    {
        /// <summary>
        /// 自マシンのIPv4アドレスを返す
        /// </summary>
        /// <returns></returns>
        public static string getMyIPAddress()
        {
            string strIp = null;
            foreach (var ip in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                // Takes the first IPv4 address in the order DNS returns them, skipping 169.254
                // link-local addresses; if none qualify the method returns null, so callers must
                // handle that.
                if (ip.AddressFamily == AddressFamily.InterNetwork && !ip.ToString().StartsWith("169.254"))
                {
                    strIp = ip.ToString();
                    break;
                }
            }
            return strIp;
        }
       
        /// <summary>
        /// ネットワーク接続しているかを確認する
        /// </summary>
        /// <returns></returns>
        public static bool isOnline()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
