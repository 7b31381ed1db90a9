using DaldeZa.Common.Util;
using DaldeZa.Endpoint;
using DaldeZa.Properties;
using System;

namespace DaldeZa.Common.Logic
{
    /// <summary>
    /// GarroniaWebのURL（GARRONIA_HTTP_HOST_NAME + GARRONIA_CONTEXT_NAME + パス）と、他のランチャーのURLを作成する
    /// </summary>
    public class GarroniaWebUrlUtil
    {
        private static string createUrl(string path)
        {
            return EnvPropertyGetter.getValue("GARRONIA_HTTP_HOST_NAME") + EnvPropertyGetter.getValue("GARRONIA_CONTEXT_NAME") + path;
        }

        /// <summary>
        /// 接続先ランチャー（WSサーバーのポートでHTTPにも答える）のURL
        /// </summary>
        public static string createUrl(LauncherClientEndpoint launcherClientEndpoint, string path)
        {
            return "http://" + launcherClientEndpoint.getIpAddress() + ":" + launcherClientEndpoint.getPort() + path;
        }

        public static string createWebCheckAliveUrl()
        {
            return createUrl(Resources.WEB_CHECK_ALIVE_URL);
        }

        /// <summary>
        /// ランチャーのIPアドレス・ポート番号・選択クラスの登録
        /// </summary>
        public static string createUpdateIpPortNoClassUrl(string userId, string ipAddress, int portNo, string classId)
        {
            return createUrl(Resources.WEB_UPDATE_IP_PORT_NO_CLASS_URL) + "?userId=" + Uri.EscapeDataString(userId ?? "")
                + "&ipAddress=" + Uri.EscapeDataString(ipAddress ?? "") + "&portNo=" + portNo + "&classId=" + Uri.EscapeDataString(classId ?? "");
        }

        /// <summary>
        /// クラスに登録されている教師のランチャー（IPアドレス・ポート番号）の一覧
        /// </summary>
        public static string createFindTeacherInfoUrl(string classId)
        {
            return createUrl(Resources.WEB_FIND_TEACHER_INFO_URL) + "?classId=" + Uri.EscapeDataString(classId ?? "");
        }

        /// <summary>
        /// クラスの児童・教員の一覧（モニタリング画面のタイル）
        /// </summary>
        public static string createFindClassMemberInfoUrl(string classId)
        {
            return createUrl(Resources.WEB_FIND_CLASS_MEMBER_INFO_URL) + "?classId=" + Uri.EscapeDataString(classId ?? "");
        }

        /// <summary>
        /// 電子黒板設置クラス名の取得
        /// </summary>
        public static string createGetDigitalBoardClassNameUrl(string userId, string configValue)
        {
            return createUrl(Resources.WEB_GET_DIGITAL_BOARD_CLASS_NAME_URL) + "?userId=" + Uri.EscapeDataString(userId ?? "")
                + "&configValue=" + Uri.EscapeDataString(configValue ?? "");
        }

        /// <summary>
        /// 電子黒板設置クラス名の登録（クラス名はURLエンコード済）
        /// </summary>
        public static string createUpdateDigitalBoardClassNameUrl(string userId, string configValue, string accessPointId, string encodedClassName)
        {
            return createGetDigitalBoardClassNameUrl(userId, configValue).Replace(Resources.WEB_GET_DIGITAL_BOARD_CLASS_NAME_URL, Resources.WEB_UPDATE_DIGITAL_BOARD_CLASS_NAME_URL)
                + "&accessPointId=" + Uri.EscapeDataString(accessPointId ?? "") + "&className=" + encodedClassName;
        }

        /// <summary>
        /// OkuLink機能利用ログの登録
        /// </summary>
        public static string createSaveUseOkuLinkFunctionLogUrl(string userId, string functionCode, long startTicks, long endTicks)
        {
            return createUrl(Resources.WEB_SAVE_USE_OKULINK_FUNCTION_LOG_URL) + "?userId=" + Uri.EscapeDataString(userId ?? "")
                + "&functionCode=" + Uri.EscapeDataString(functionCode) + "&startTime=" + startTicks + "&endTime=" + endTicks;
        }
    }
}
