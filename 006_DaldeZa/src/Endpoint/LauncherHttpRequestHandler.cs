using DaldeZa.dto;
using DaldeZa.Message;
using DaldeZa.OriginalWindow;
using DaldeZa.Properties;
using System;
using System.Collections.Generic;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// 他のランチャーからのHTTPリクエスト（ランチャーのWSサーバーのポート）に答える
    /// TEACHER_SERVER_GET_TEACHER_INFO_URL：教師情報（HttpTeacherInfoMessage）
    /// TEACHER_SERVER_SEND_MESSAGE_URL：児童からのメッセージ（画面共有の開始）
    /// </summary>
    public class LauncherHttpRequestHandler
    {
        /// <summary>
        /// リクエストに答える（対象外のパスはnull）
        /// </summary>
        public static string onHttpRequest(string path, Dictionary<string, string> parameterMap)
        {
            try
            {
                if (isPath(path, Resources.TEACHER_SERVER_GET_TEACHER_INFO_URL))
                {
                    return new HttpTeacherInfoMessage(new HttpChildRequestDto(parameterMap),
                        App.selectedClass == null ? null : App.selectedClass.id,
                        App.lockDisplayFlg, App.lockDisplayFlg_changeTime,
                        App.lockScreenShareFlg, App.lockScreenShareFlg_changeTime,
                        App.lockShowLauncherFlg, App.lockShowLauncherFlg_changeTime,
                        App.lastStartScreenShareMessage, App.isMonitoring).toJson();
                }
                if (isPath(path, Resources.TEACHER_SERVER_SEND_MESSAGE_URL))
                {
                    receiveMessage(parameterMap["message"]);
                    return "{}";
                }
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().Warn("ランチャーへのHTTPリクエストの処理でエラーが発生しました。" + path, ex);
            }
            return null;
        }

        private static bool isPath(string path, string url)
        {
            return path.Trim('/').Equals(url.Trim('/'));
        }

        /// <summary>
        /// 児童の画面共有開始：閲覧し、他の児童にも伝える（教師が中継する）
        /// </summary>
        private static void receiveMessage(string jsonMessage)
        {
            if (StartScreenShareMessage.equalKind(jsonMessage) && ScreenShareClientWindow.startView(jsonMessage))
            {
                App.isScreenSharingServerFlg = true;
                App.launcherServerEndpoint.sendToAll(jsonMessage);
            }
        }
    }
}
