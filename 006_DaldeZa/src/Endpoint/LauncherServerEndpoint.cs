using DaldeZa.Common.Util;
using DaldeZa.Dto;
using DaldeZa.Endpoint.Base;
using DaldeZa.Event;
using DaldeZa.Logic;
using DaldeZa.Logic.Dao;
using DaldeZa.Message;
using DaldeZa.OriginalWindow;
using DaldeZa.UserEventArgs;
using Newtonsoft.Json;
using SuperSocket.WebSocket;
using System;
using System.Collections.Generic;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// ランチャーのWSサーバー
    /// "/"：ポータル（login-completed）、"/OkuLink"：OkuLink（okulink-*）、"/LauncherClient"：児童のランチャー（monitoring-server-started）
    /// 同じポートで他のランチャーからのHTTPリクエストにも答える（LauncherHttpRequestHandler）
    /// </summary>
    public class LauncherServerEndpoint : ServerEndpoint
    {
        /// <summary>
        /// 児童のモニタリングサーバーが起動した（教師側）
        /// </summary>
        public event MonitoringServerStartedEventHandler onMonitoringServerStarted = delegate { };

        public LauncherServerEndpoint() : base()
        {
            this.wsServer.HttpRequestReceived = LauncherHttpRequestHandler.onHttpRequest;
        }

        /// <summary>
        /// OkuLinkの接続にだけ送信する
        /// </summary>
        public void sendToOkulink(string message)
        {
            foreach (var session in this.wsServer.GetAllSessions())
            {
                if (session != null && !CheckUtil.isEmpty(session.Path) && session.Path.StartsWith("/OkuLink"))
                {
                    send(session, message);
                }
            }
        }

        public override void onOpen(WebSocketSession session)
        {
            base.onOpen(session);
            if (isOkulink(session))
            {
                App.okulinkOperatingFlg = true;
                App.invokeWindow(() => App._screenShareServerWindow.changeStatus());
                // OkuLink takes the locks and the share state only from launcher-state-info
                if (App.loginUser != null)
                {
                    sendStateToOkulink();
                }
            }
            else if (isLauncherClient(session))
            {
                startPingCheck(session);
            }
        }

        public override void onClose(WebSocketSession session, SuperSocket.SocketBase.CloseReason e)
        {
            base.onClose(session, e);
            if (isOkulink(session))
            {
                App.okulinkOperatingFlg = false;
                App.invokeWindow(() => App._screenShareServerWindow.changeStatus());
            }
        }

        /// <summary>
        /// メッセージの振り分け（equalKindは部分一致のため、okulink-* を先に判定する）
        /// </summary>
        protected override void onMessage(WebSocketSession session, string message)
        {
            base.onMessage(session, message);
            if (CheckUtil.isEmpty(message) || message.Equals(PING_CHAR))
            {
                return;
            }
            LogUtil.getLogger().Info("ランチャー受信：" + message);
            try
            {
                if (OkuChangeClassMessage.equalKind(message))
                {
                    changeClass(JsonConvert.DeserializeObject<OkuChangeClassMessage>(message).classId.ToString());
                }
                else if (OkuStartMonitoringMessage.equalKind(message))
                {
                    App.monitoringStartedFromOkulinkFlg = true;
                    App.showLiveMonitoringWindow();
                }
                else if (OkuStartDigitalBoardMirroringMessage.equalKind(message))
                {
                    App.okulinkStartDigitalBoardSelect = true;
                    App.invokeWindow(() => new DigitalBoardSelectWindow());
                }
                else if (OkuChangeChildDisplayLockMessage.equalKind(message))
                {
                    App.lockDisplayFlg = !App.lockDisplayFlg;
                    App.lockDisplayFlg_changeTime = DateTime.Now.Ticks;
                    sendToAll(new LockChildDisplayMessage(App.lockDisplayFlg).toJson());
                    sendStateToOkulink();
                }
                else if (OkuChangeScreenShareLockMessage.equalKind(message))
                {
                    App.lockScreenShareFlg = !App.lockScreenShareFlg;
                    App.lockScreenShareFlg_changeTime = DateTime.Now.Ticks;
                    sendToAll(new LockChildScreenShareMessage(App.lockScreenShareFlg).toJson());
                    sendStateToOkulink();
                }
                else if (OkuChangeScreenShareState.equalKind(message))
                {
                    // 開始・終了はアイコンと同じ処理（終了時・開始時にOkuLinkに状態を送る）
                    App.invokeWindow(() =>
                    {
                        if (App.isScreenSharing)
                        {
                            App._screenShareServerWindow.endScreenShare();
                        }
                        else
                        {
                            App._screenShareServerWindow.startScreenShare();
                        }
                    });
                }
                else if (OkuGetLauncherStatusMessage.equalKind(message))
                {
                    sendStateToOkulink();
                }
                else if (OkuBoardOpenedMessage.equalKind(message))
                {
                    App.currentOpeningBoardId = JsonConvert.DeserializeObject<OkuBoardOpenedMessage>(message).boardId;
                }
                else if (OkuBoardClosedMessage.equalKind(message))
                {
                    App.currentOpeningBoardId = null;
                }
                else if (LoginCompletedMessage.equalKind(message))
                {
                    loginCompleted(JsonConvert.DeserializeObject<LoginCompletedMessage>(message));
                }
                else if (MonitoringServerStartedMessage.equalKind(message))
                {
                    onMonitoringServerStarted(session, new MonitoringServerStartedEventArgs(JsonConvert.DeserializeObject<MonitoringServerStartedMessage>(message)));
                }
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().Error("ランチャーの受信メッセージ処理でエラーが発生しました。" + message, ex);
            }
        }

        /// <summary>
        /// OkuLinkにランチャーの状態（画面共有、ロック、電子黒板）を送る
        /// </summary>
        private void sendStateToOkulink()
        {
            sendToOkulink(new OkuLauncherStateInfoMessage(App.isScreenSharing, App.lockDisplayFlg, App.lockScreenShareFlg, App.lockShowLauncherFlg).toJson());
        }

        /// <summary>
        /// ポータルからのログイン完了：ユーザ、学年・クラス一覧を保持し、クラスを選び、ポータルにWebポータルの表示を依頼する
        /// </summary>
        private void loginCompleted(LoginCompletedMessage loginCompletedMessage)
        {
            App.loginUser = loginCompletedMessage.userInfo;
            App.gradeClassList = CheckUtil.isEmpty(loginCompletedMessage.gradeListJson) ? new List<GradeClassDto>()
                : JsonConvert.DeserializeObject<List<GradeClassDto>>(loginCompletedMessage.gradeListJson.Replace("class", "classList"));
            App.loginFlg = true;

            // 前回選んだクラス、なければログイン時のクラス
            string classId = new SelectClassDao().findClassIdSettings();
            if (CheckUtil.isEmpty(classId))
            {
                classId = App.loginUser.classId;
            }
            if (!CheckUtil.isEmpty(classId))
            {
                changeClass(classId);
            }

            if (App.portalClientEndpoint != null)
            {
                App.portalClientEndpoint.send(new StartWebPortalMessage(App.selectedClass == null ? null : App.selectedClass.id).toJson());
            }
            App.invokeWindow(() =>
            {
                App._topMenuWindow.changeStatus();
                App._screenShareServerWindow.changeStatus();
                App.launcherWebClient.startRequest();
            });
        }

        /// <summary>
        /// クラス変更：選択クラスを保持・保存し、このランチャーのIPアドレス・ポートと共にサーバーに登録する
        /// </summary>
        private void changeClass(string classId)
        {
            ClassSelectLogic.saveSelectClassToApp(classId);
            if (App.selectedClass == null || !App.selectedClass.id.Equals(classId))
            {
                LogUtil.getLogger().Warn("学年・クラス一覧にないクラスです。" + classId);
                return;
            }
            try
            {
                if (!ClassSelectLogic.updateSelectClassToServer(App.loginUser.userId, NetworkUtil.getMyIPAddress(), getPort(), classId))
                {
                    LogUtil.getLogger().Warn("クラスの登録に失敗しました。" + classId);
                }
            }
            catch (Exception ex)
            {
                LogUtil.getLogger().Warn("クラスの登録でエラーが発生しました。" + classId, ex);
            }
            App.changeSelectedClass();
        }

        private static bool isOkulink(WebSocketSession session)
        {
            return !CheckUtil.isEmpty(session.Path) && session.Path.StartsWith("/OkuLink");
        }

        private static bool isLauncherClient(WebSocketSession session)
        {
            return !CheckUtil.isEmpty(session.Path) && session.Path.StartsWith("/LauncherClient");
        }
    }
}
