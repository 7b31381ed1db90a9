using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using GarroniaPortal.Login;
using Newtonsoft.Json;
using GarroniaPortal.Properties;
using GarroniaPortal.Common.Util;
using SuperWebSocket;
using SuperSocket.SocketEngine;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Protocol;
using GarroniaPortal.Login.Dto;
using GarroniaPortal.Login.Dao;
using System.Net.Sockets;

namespace GarroniaPortal.Login.Logic
{
    /// <summary>
    /// オクリンク起動のためのクラス
    /// </summary>
    class OkuLinkStarter
    {
        /// <summary>
        /// オクリンクの通信相手
        /// </summary>
        private static WebSocketServer server;


        /// <summary>
        /// オクリンクのクライアント
        /// </summary>
        private static Process client;

        /// <summary>
        /// オクリンクの名称
        /// </summary>
        private static string appName = EnvPropertyGetter.getValue("OKULINK_EXE");

        /// <summary>
        /// オンラインかどうか
        /// </summary>
        private static Boolean onlineFlg = true;

        /// <summary>
        /// ブラウザスターターを使いまわして、前画面を消す
        /// </summary>
        public static BrowserStarter browserStarter = new BrowserStarter();

        /// <summary>
        /// ログイン画面
        /// </summary>
        private static LoginForm loginForm;

        /// <summary>
        /// オクリンクをオンラインで起動する
        /// </summary>
        /// <returns></returns>
        public static Process startOkulink(LoginForm loginForm)
        {
            onlineFlg = true;
            return startOkulinkImpl(loginForm);
        }

       public static Process startOkulinkOffline(LoginForm loginForm)
        {
            onlineFlg = false;
            return startOkulinkImpl(loginForm);
        }

       private static Process startOkulinkImpl(LoginForm loginForm)
       {
            OkuLinkStarter.loginForm = loginForm;

            int port = TcpCheckUtil.getUnusedPort();

            var serverConfig = new ServerConfig
            {
                Port = port,
                Ip = "127.0.0.1",
                MaxConnectionNumber = 10,
                Mode = SocketMode.Tcp,
                Name = "SuperWebSocket Sample Server",
                SyncSend = true
            };
            var rootConfig = new RootConfig();

            server = new WebSocketServer();
            // 初期化
            var serverFactory = new SocketServerFactory();
            server.Setup(rootConfig, serverConfig, new object[] { serverFactory });
            // イベントハンドラの登録
            server.NewSessionConnected += HandleServerNewSessionConnected;
            server.NewMessageReceived += HandleServerNewMessageReceived;
            server.SessionClosed += HandleServerSessionClosed;
            // 開始
            bool started = server.Start();
            if (started)
            {
                LogUtil.Debug("ミライシードポータルWebsocketサーバを起動しました。");
            }
            else
            {
                LogUtil.Debug("ミライシードポータルWebsocketサーバの起動に失敗しました。");
                throw new Exception("ミライシードポータルWebsocketサーバの起動に失敗しました。");
            }



            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                string workDir = Path.GetDirectoryName(appName);
                string fileName = Path.GetFileName(appName);
                info.FileName = fileName;
                info.Arguments = port.ToString();
                info.WorkingDirectory = workDir;
                client = Process.Start(info);
                Program.portalServerEndpoint.sendToAll("okulink-start");
            }
            catch (Win32Exception e)
            {
                MessageBox.Show("オクリンクが見つかりません。", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                LogUtil.Error("オクリンク起動処理でエラーが発生しました。", e);
                throw e;
            }
            catch (Exception e)
            {
                LogUtil.Error("オクリンク起動処理でエラーが発生しました。", e);
                throw e;
            }

            return client;
       }

        private static void HandleServerNewSessionConnected(WebSocketSession session)
        {
            LogUtil.Debug("オクリンクとの接続が確立されました。");
        }

        private static void HandleServerNewMessageReceived(WebSocketSession session, string receivedMessage)
        {
            LogUtil.Debug("[OkulinkWebsocket][OnMessage] message=[" + receivedMessage + "]");
            try
            {
                if (receivedMessage.Contains("message"))
                {
                    //オクリンクからのメッセージ
                    MessageFromOkulinkDto messageFromOkulinkDto = JsonConvert.DeserializeObject<MessageFromOkulinkDto>(receivedMessage); ;
                    Console.WriteLine(messageFromOkulinkDto.message);

                    if ("okulink-start".Equals(messageFromOkulinkDto.message))
                    {

                        

                        LogUtil.Debug("オクリンクへ送信：{\"userId\" : \"" + loginForm.loginInfoDto.userId + "\", "
                                                 + "\"apSessionId\" : \"***\", "
                                                 + "\"launcherPortNo\" : \"" + Program.launcherWsPortNo + "\", "
                                                 + "\"classId\" : \"" + loginForm.inputAccountInfoDto.classId + "\", "
                                                 + "\"offlineLoginFlg\" : " + Program.offlineLoginFlg.ToString().ToLower() + "}");


                        session.Send("{\"userId\" : \"" + loginForm.loginInfoDto.userId + "\", "
                                                 + "\"apSessionId\" : \"" + loginForm.loginInfoDto.apSessionId + "\", "
                                                 + "\"launcherPortNo\" : \"" + Program.launcherWsPortNo + "\", "
                                                 + "\"classId\" : \"" + loginForm.inputAccountInfoDto.classId + "\", "
                                                 + "\"offlineLoginFlg\" : " + Program.offlineLoginFlg.ToString().ToLower() + "}");

                        if (!onlineFlg)
                        {
                            loginForm.CallFormClose();
                        }
                        
                    }
                    else if ("okulink-end".Equals(messageFromOkulinkDto.message))
                    {
                        server.Stop();
                        server.Dispose();
                        server = null;

                        Program.portalServerEndpoint.sendToAll("okulink-end");
                        if (!onlineFlg)
                        {
                            loginForm.CallFormClose();
                        }
                    }
                }


            }
            catch (Exception e)
            {
                LogUtil.Error("[OkulinkWebsocket][onError]" + e.Message, e);
                throw e;
            }
                
            
            
        }

        private static void HandleServerSessionClosed(WebSocketSession session, SuperSocket.SocketBase.CloseReason e)
        {
            LogUtil.Debug("[OkulinkWebsocket][OnClose]オクリンクとの接続が切断されました。");
        }

        /// <summary>
        /// オクリンクから受信したメッセージのデータ
        /// </summary>
        [Serializable]
        private class MessageFromOkulinkDto
        {
            /// <summary>
            /// メッセージ
            /// </summary>
            public string message { get; set; }

            /// <summary>
            /// 授業ID
            /// </summary>
            public string alLessonId { get; set; }
        }
    }
}
