/*
 * Validates settings-tool input and returns a localized error message, or null when the value
 * passes. Each checker first treats null or empty input as missing and formats
 * Resources.warning_required with the field label. It then applies its format rule and, on
 * failure, formats Resources.warning_invalid. CheckIPAddress splits the address on dots and reuses
 * CheckIPAddressOctet for each part. CheckCurrentSetting runs the address and license checkers
 * against App.CurrentSettingToolDto and replaces any specific message with the single
 * Resources.warning_setting text.
 */
using System;
using System.Text.RegularExpressions;
using SettingTool.Dto;
using SettingTool.Properties;

namespace SettingTool.Logic
{
    /// <summary>
    /// 入力チェックロジック
    /// </summary>
    public class InputCheckLogic
    {
        /// <summary>
        /// PKG用SSLドメイン
        /// </summary>
        private const String SSL_PKG_HOST_NAME = "pkg.product-service.example";

        /// <summary>
        /// サーバー管理ツール用SSLドメイン
        /// </summary>
        private const String KENSHO_HOST_NAME = "stg.product-service.example";

        /// <summary>
        /// IPアドレス8bit目入力チェック
        /// </summary>
        /// <param name="ipAddressOctet">入力値</param>
        /// <returns>エラーメッセージ(NULLの場合チェックOK)</returns>
        public static String CheckIPAddressOctet(String ipAddressOctet)
        {
            // 未入力チェック
            if (String.IsNullOrEmpty(ipAddressOctet))
            {
                return String.Format(Resources.warning_required, "IPアドレス");
            }

            // 【ＩＰアドレス慣行正規表現】 
            if (!Regex.IsMatch(ipAddressOctet, "^[0-9]$|^[1-9][0-9]$|^1[0-9][0-9]$|^2[0-4][0-9]$|^25[0-5]$"))
            {

                // Each alternative covers one range without leading zeros: 0–9, 10–99, 100–199,
                // 200–249 and 250–255. So "7" and "255" pass, while "01", "256" and " 1" come
                // here.
                return String.Format(Resources.warning_invalid, "IPアドレス");
            }

            return null;
        }

        /// <summary>
        /// IPアドレス形式入力チェック
        /// </summary>
        /// <param name="ipAddress">入力値</param>
        /// <returns>エラーメッセージ(NULLの場合チェックOK)</returns>
        public static String CheckIPAddress(String ipAddress)
        {
            // 未入力チェック
            if (String.IsNullOrEmpty(ipAddress))
            {
                return String.Format(Resources.warning_required, "IPアドレス");
            }

            // 「.」区切りに分割する
            String[] ipAddressString = ipAddress.Split(new Char[] { '.' });
            // Split keeps empty parts, so "1.2..4" still yields four parts and later fails on the
            // empty one with the required message. "1.2.3" (three parts) and "1.2.3.4." (five
            // parts) fail here.
            if (ipAddressString.Length != 4)
            {
                // IPアドレスの「.」区切りが3つじゃない場合
                return String.Format(Resources.warning_invalid, "IPアドレス");
            }

            // 1バイト毎にチェックをする
            foreach (String ipOctet in ipAddressString)
            {
                String errorMessage = CheckIPAddressOctet(ipOctet);
                if (errorMessage != null)
                {
                    return errorMessage;
                }
            }

            return null;
        }

        /// <summary>
        /// ホスト名(ドメイン)形式入力チェック
        /// </summary>
        /// <param name="hostName">入力値</param>
        /// <returns>エラーメッセージ(NULLの場合チェックOK)</returns>
        public static String CheckHostaName(String hostName)
        {

            // A host name may contain only characters from space through DEL. It must also contain
            // a hyphen or underscore unless it exactly matches one of the two host constants,
            // which is a case-sensitive comparison. For example, "my-server" passes and
            // "localhost" fails.
            if (String.IsNullOrEmpty(hostName))
            {
                return String.Format(Resources.warning_required, "ホスト名");
            }

            // 半角英数記号チェック
            if(!Regex.IsMatch(hostName, "^[ -\u007F]+$") )
            {
                // 異常系 入力値検証
                return String.Format(Resources.warning_invalid, "ホスト名");
            }

            // ドメイン形式(ハイフンかアンダーバーが入っているか)とSSLドメインの確認をする
            if (!Regex.IsMatch(hostName, "[-]|[_]") && 
                !hostName.Equals(SSL_PKG_HOST_NAME) && 
                !hostName.Equals(KENSHO_HOST_NAME))
            {
                // 異常系 入力値検証
                return String.Format(Resources.warning_invalid, "ホスト名");
            }

            return null;
        }

        /// <summary>
        /// ライセンスコード形式入力チェック
        /// </summary>
        /// <param name="licenseCode">入力値</param>
        /// <returns>エラーメッセージ(NULLの場合チェックOK)</returns>
        public static String CheckLicenseCode(String licenseCode)
        {
           
            if (String.IsNullOrEmpty(licenseCode))
            {
                // 未入力
                return String.Format(Resources.warning_required, "ライセンスコード");
            }

            // This uses the same space-through-DEL range as the host-name check, so any full-width
            // or other non-ASCII character makes the code invalid; no length or layout is
            // enforced.
            if(!Regex.IsMatch(licenseCode, "^[\x20-\x7F]+$") )
            {
                 // 入力値検証
                return String.Format(Resources.warning_invalid, "ライセンスコード");
            }

            return null;
        }

        /// <summary>
        /// メモリ上のアプリケーション設定内容が正しいかチェック
        /// </summary>
        /// <returns>エラーメッセージ(NULLの場合チェックOK)</returns>
        public static String CheckCurrentSetting()
        {
            // サーバー
            if (App.CurrentSettingToolDto.ServerUse == SettingToolDto.SERVER_USE.PKG)
            {
                // The address is validated only for PKG. Every address type other than IP
                // is checked as a host name.
                if (App.CurrentSettingToolDto.ServerAddressType == SettingToolDto.SERVER_ADDRESS_TYPE.IP)
                {
                    // The sub-checker's message is discarded, because only pass or fail matters
                    // here; the caller receives the generic setting warning.
                    if (InputCheckLogic.CheckIPAddress(App.CurrentSettingToolDto.ServerAddress) != null)
                    {
                        // IPアドレス形式入力チェック
                        return Resources.warning_setting;
                    }
                }
                else
                {
                    if (InputCheckLogic.CheckHostaName(App.CurrentSettingToolDto.ServerAddress) != null)
                    {
                        // ドメイン形式入力チェック
                        return Resources.warning_setting;
                    }
                }
            }

            // ライセンス
            if (InputCheckLogic.CheckLicenseCode(App.CurrentSettingToolDto.LicenseCode) != null)
            {
                // ライセンスコード形式入力チェック
                return Resources.warning_setting;
            }


            // This is reached only when the license code passes, and the license code is checked
            // for every ServerUse value, unlike the server address.
            return null;
        }
    }
}
