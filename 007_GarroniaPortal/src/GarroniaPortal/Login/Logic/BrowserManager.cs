/*
 * Detects the browsers available on this PC from the Windows registry and decides whether Internet
 * Explorer may still be used, based on a clock read from the server. The constructor reads the
 * current user's default browser and the machine-wide installed browser list once. HasBrowser and
 * GetBrowser then search that cached list by each BROWSER_TYPE's executable name, so a browser
 * installed after construction is not seen. IsSupportIE compares a fixed deadline with the time
 * from GetServerDateTime, which falls back to the local clock whenever the server time cannot be
 * obtained.
 */
using Microsoft.Win32;
using GarroniaPortal.Common.Util;
using GarroniaPortal.Login.Dto;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;

namespace GarroniaPortal.Login.Logic
{
    public class BrowserManager
    {
        /// <summary>
        /// Cached once by the constructor and holds only entries that have a display name, an open
        /// command and an existing file at that path.
        /// </summary>
        List<BrowserDto> installBrowserList;
        /// <summary>
        /// Public and filled by the constructor; it stays UNKNOWN when any registry lookup is
        /// missing or no browser type's executable name occurs in the command.
        /// </summary>
        public BROWSER_TYPE defaultBrowser = BROWSER_TYPE.UNKNOWN;

        public BrowserManager()
        {
            defaultBrowser = GetDefaultBrowser();
            installBrowserList = GetInstallBrowserList();
        }

        /// <summary>
        /// Follows the http UserChoice ProgId to that ProgId's open command under
        /// HKEY_CLASSES_ROOT, then matches the command text against each type's executable name.
        /// </summary>
        private BROWSER_TYPE GetDefaultBrowser()
        {
            RegistryKey httpKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice");
            if (httpKey == null) return BROWSER_TYPE.UNKNOWN;
            string defaultBrowser = (string)httpKey.GetValue("Progid");
            if (defaultBrowser == null) return BROWSER_TYPE.UNKNOWN;
            RegistryKey browserKey = Registry.ClassesRoot.OpenSubKey(defaultBrowser + @"\shell\open\command");
            if (browserKey == null) return BROWSER_TYPE.UNKNOWN;
            // Passing string.Empty reads the key's unnamed default value, which holds the command
            // line.
            string defaultPath = (string)browserKey.GetValue(string.Empty);
            if (defaultPath == null) return BROWSER_TYPE.UNKNOWN;

            // Enum values are tried in declaration order, and the first whose executable name is a
            // substring of the command wins.
            foreach (BROWSER_TYPE browserType in Enum.GetValues(typeof(BROWSER_TYPE)))
            {
                if (defaultPath.Contains(browserType.GetExeName()))
                {
                    return browserType;
                }
            }
            return BROWSER_TYPE.UNKNOWN;
        }

        private List<BrowserDto> GetInstallBrowserList()
        {
            List<BrowserDto> browserList = new List<BrowserDto>();

            // The WOW6432Node view is tried first, and the plain SOFTWARE path is read only when
            // that key is absent.
            RegistryKey browsersKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Clients\StartMenuInternet");
            if (browsersKey == null)
            {
                browsersKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\StartMenuInternet");
            }
            String[] browsers = browsersKey.GetSubKeyNames();
            foreach (String browser in browsers)
            {
                BrowserDto browserDto = new BrowserDto();
                RegistryKey browserKey = browsersKey.OpenSubKey(browser);

                // A subkey's default value is its display name; an entry missing its name, command
                // key or command value is skipped without a log.
                browserDto.Name = (string)browserKey.GetValue(null);
                if (browserDto.Name == null) continue;
                RegistryKey browserKeyPath = browserKey.OpenSubKey(@"shell\open\command");
                if (browserKeyPath == null) continue;
                browserDto.Path = (string)browserKeyPath.GetValue(null);
                if (browserDto.Path == null) continue;
                // Removes one pair of surrounding quotes so File.Exists gets a bare path. A
                // command such as a quoted path followed by arguments does not end with a quote,
                // so it stays quoted, fails File.Exists and is left out of the list.
                if (browserDto.Path.EndsWith("\"") && browserDto.Path.StartsWith("\""))
                {
                    browserDto.Path = browserDto.Path.Substring(1, browserDto.Path.Length - 2);
                }
                if (!File.Exists(browserDto.Path)) continue;
                // FileVersion is null when the file has no version resource, and the entry is
                // still added.
                browserDto.Version = FileVersionInfo.GetVersionInfo(browserDto.Path).FileVersion;

                browserList.Add(browserDto);
            }

            return browserList;
        }

        /// <summary>
        /// ブラウザがPC内にあるか調べる
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool HasBrowser(BROWSER_TYPE type)
        {
            // A substring test on each cached path returns true if any installed entry contains
            // the type's executable name.
            return installBrowserList.Exists(x => x.Path.Contains(type.GetExeName()));
        }

        public BrowserDto GetBrowser(BROWSER_TYPE type)
        {
            // List.Find returns the first matching entry, or null when nothing matches.
            return installBrowserList.Find(x => x.Path.Contains(type.GetExeName()));
        }

        /// <summary>
        /// 対応期限を調べる
        /// </summary>
        /// <returns></returns>
        public bool IsSupportIE()
        {
            // 1年間はIE起動OKにする（キャッシュ更新に時間がかかるので）
            DateTime deadline = new DateTime(2022, 06, 17);

            // The comparison is strictly less-than, so from the deadline onward this returns
            // false; when the server cannot be reached, the local clock decides.
            DateTime current = GetServerDateTime();
            if(current < deadline)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds the URL from the GARRONIA_HTTP_HOST_NAME setting plus a fixed path, reads the
        /// whole body as UTF-8 and parses it with an exact format.
        /// </summary>
        private DateTime GetServerDateTime()
        {
            try
            {
                var url = new StringBuilder();
                url.Append(EnvPropertyGetter.getValue("GARRONIA_HTTP_HOST_NAME"));
                url.Append("/okulink/sync/time/dummy");

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url.ToString());
                // The timeout is in milliseconds, so 5000 allows five seconds.
                request.Timeout = 5000;

                // レスポンスを受け取る
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // GetResponse throws for many error statuses; those are handled by the catch
                    // below, and this branch covers any other status that is not 200.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        LogUtil.Info("サーバー日時を取得できなかったため、クライアント日時を使用します。(HTTPステータス：" + response.StatusCode + ")");
                        return DateTime.Now;
                    }
                    using (Stream httpStream = response.GetResponseStream())
                    {
                        StreamReader sr = new StreamReader(httpStream, Encoding.UTF8);

                        // ParseExact expects colon-separated year, month, day, hour, minute and
                        // second, then an offset and the literal JST. With an offset and
                        // DateTimeStyles.None, the result is converted to local time, and any
                        // mismatch throws FormatException, which is caught below.
                        string content = sr.ReadToEnd();

                        // ストリームを閉じる
                        sr.Close();

                        // 日時フォーマットを指定して解析する
                        return DateTime.ParseExact(content, "yyyy':'MM':'dd':'HH':'mm':'ss zzz 'JST'", CultureInfo.CurrentCulture, DateTimeStyles.None);                       
                    }
                }
            } catch(Exception e)
            {
                // Any exception inside the try, including a timeout, a failed host lookup or a bad
                // body, is logged with its details, and the local time is returned.
                LogUtil.Info("サーバー日時を取得できなかったため、クライアント日時を使用します。" + Environment.NewLine + e.ToString());
                return DateTime.Now;
            }
        }
    }
}
