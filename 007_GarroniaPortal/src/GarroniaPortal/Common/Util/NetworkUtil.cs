/*
 * Answers local network questions: the first usable IPv4 address of this host, and whether the
 * network is up, either by the OS interface check alone or by also calling a check-alive web URL
 * and reading its JSON reply.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using GarroniaPortal.Common.Util;
using GarroniaPortal.Common.Logic;

namespace GarroniaPortal.Common.Util
{
    class NetworkUtil
    {
        /// <summary>
        /// 自端末のIPアドレスを返す
        /// </summary>
        public static string getMyIPAddress()
        {
            string myAdd = null;
            IPAddress[] addressList = Dns.GetHostAddresses(Dns.GetHostName());

            foreach (IPAddress address in addressList)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork
                    && (! address.ToString().StartsWith("169.254"))){
                    myAdd = address.ToString();
                    break;
                }
            }
            return myAdd;
        }

        /// <summary>
        /// ネットワーク接続しているかどうかを返す
        /// </summary>
        public static bool isOnline()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// ネットワーク接続しているかどうかを返す（サーバーにアクセスして確認）
        /// </summary>
        public static bool isOnline2()
        {
            bool _isOnline = false;
            if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    string jsonStr = null;
                    jsonStr = WebRequestUtil.callWeb(GarroniaWebUrlUtil.createWebCheckAliveUrl(), (Dictionary<string, string>)null, WebRequestUtil.HttpMethodEnum.GET, 10000);

                    if (jsonStr == null)
                    {
                        _isOnline = false;
                    }
                    else
                    {
                        System.Collections.Hashtable hash = JsonConvert.DeserializeObject<System.Collections.Hashtable>(jsonStr);
                        // Only the exact string "true" counts: a missing key gives null and so
                        // false, and a non-string value such as a JSON boolean makes the cast
                        // throw, which the catch below turns into false.
                        string isAlive = (string)hash["alive"];
                        if ("true".Equals(isAlive))
                        {
                            _isOnline = true;
                        }
                        else
                        {
                            _isOnline = false;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure in the request, the JSON parse or the cast counts as offline.
                    _isOnline = false;
                }
            }
            else
            {
                _isOnline = false;
            }
            return _isOnline;
        }
    }
}
