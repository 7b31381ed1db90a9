using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace GarroniaPortal.Common.Util
{
    /// <summary>
    /// Webサーバ呼び出しユーティリティ
    /// </summary>
    public class WebRequestUtil
    {
        public enum HttpMethodEnum { GET }

        private const int DEFAULT_TIMEOUT = 10000;

        /// <summary>
        /// GETで呼び出し、レスポンスボディを返す。失敗した場合はnull
        /// </summary>
        public static string callWeb(string url, Dictionary<string, string> paramDictionary)
        {
            return callWeb(url, paramDictionary, HttpMethodEnum.GET, DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// 呼び出してレスポンスボディを返す。失敗した場合はnull
        /// </summary>
        public static string callWeb(string url, Dictionary<string, string> paramDictionary, HttpMethodEnum method, int timeout)
        {
            try
            {
                string query = createQuery(paramDictionary);
                if (query.Length > 0)
                {
                    url += (url.Contains("?") ? "&" : "?") + query;
                }
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToString();
                request.Timeout = timeout;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                LogUtil.Error("Webサーバの呼び出しに失敗しました。(URL=" + url + ")", e);
                return null;
            }
        }

        private static string createQuery(Dictionary<string, string> paramDictionary)
        {
            StringBuilder sb = new StringBuilder();
            if (paramDictionary != null)
            {
                foreach (KeyValuePair<string, string> pair in paramDictionary)
                {
                    sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(pair.Key)).Append("=").Append(Uri.EscapeDataString(pair.Value ?? ""));
                }
            }
            return sb.ToString();
        }
    }
}
