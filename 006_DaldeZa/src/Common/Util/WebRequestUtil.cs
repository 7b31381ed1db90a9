using DaldeZa.Common.Ex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace DaldeZa.Common.Util
{
    /// <summary>
    /// Webサーバ呼び出しユーティリティ
    /// </summary>
    public class WebRequestUtil
    {
        public enum HttpMethodEnum { GET }

        /// <summary>
        /// GETで呼び出し、レスポンスボディを返す。失敗した場合はWebRequestException
        /// </summary>
        public static string callWeb(string url, Dictionary<string, string> paramDictionary)
        {
            return callWeb(url, paramDictionary, HttpMethodEnum.GET, Properties.Settings.Default.WebRequestTimeOut, true);
        }

        /// <summary>
        /// 呼び出してレスポンスボディを返す（007のNetworkUtilが呼ぶ形）
        /// </summary>
        public static string callWeb(string url, Dictionary<string, string> paramDictionary, HttpMethodEnum method, int timeout)
        {
            return callWeb(url, paramDictionary, method, timeout, true);
        }

        /// <summary>
        /// 呼び出してレスポンスボディを返す。失敗時はthrowExceptionFlgがtrueならWebRequestException、falseならnull
        /// </summary>
        public static string callWeb(string url, Dictionary<string, string> paramDictionary, HttpMethodEnum method, int timeout, bool throwExceptionFlg)
        {
            StringBuilder query = new StringBuilder();
            if (paramDictionary != null)
            {
                foreach (KeyValuePair<string, string> pair in paramDictionary)
                {
                    query.Append(query.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(pair.Key)).Append("=").Append(HttpUtility.UrlEncode(pair.Value ?? ""));
                }
            }
            string requestUrl = query.Length == 0 ? url : url + (url.Contains("?") ? "&" : "?") + query;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
                request.Method = method.ToString();
                request.Timeout = timeout;
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                if (throwExceptionFlg)
                {
                    throw new WebRequestException("Webサーバの呼び出しに失敗しました。(URL=" + requestUrl + ")", e);
                }
                LogUtil.getLogger().Warn("Webサーバの呼び出しに失敗しました。(URL=" + requestUrl + ")", e);
                return null;
            }
        }
    }
}
