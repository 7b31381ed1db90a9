using DaldeZa.Endpoint;
using DaldeZa.Event;
using DaldeZa.Message;
using DaldeZa.UserEventArgs;
using GarroniaPortal.Common.Util;
using GarroniaPortal.Login.Dao;
using GarroniaPortal.Login.Dto;
using GarroniaPortal.Login.Logic;
using GarroniaPortal.Properties;
using Newtonsoft.Json;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Protocol;
using SuperSocket.SocketEngine;
using SuperWebSocket;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace GarroniaPortal.Login.Logic
{
    /// <summary>
    /// 画面ローカルのWEBサーバ
    /// </summary>
    public class PortalWebServer
    {
        /// <summary>
        /// ログイン画面
        /// </summary>
        private LoginForm loginForm;

        /// <summary>
        /// ウェブサーバーのドキュメントルート
        /// </summary>
        private string docRoot;

        /// <summary>
        /// サーバーソケット
        /// </summary>
        private Socket server;

        private static object startOkulinkLock = new object();

        private static object startHojoboLock = new object();

        private static long lastStartOkulinkTime = 0;

        private static long lastStartHojoboTime = 0;

        /// <summary>
        /// ホスト名。
        /// </summary>
        private static string hostName = EnvPropertyGetter.getValue("GARRONIA_HTTP_HOST_NAME");

        /// <summary>
        /// コンテキスト名。例：/GarroNiaPortal
        /// </summary>
        private static string contextName = EnvPropertyGetter.getValue("GARRONIA_CONTEXT_NAME");

        /// <summary>
        /// ポータル。例：/portal
        /// </summary>
        private static string portalName = Resources.WEB_AUTH_CHECK_URL;

        
        /// <summary>
        /// WEBサーバのポート番号
        /// </summary>
        public int portNo { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="docRoot"></param>
        public PortalWebServer(LoginForm loginForm, string docRoot)
        {
            this.loginForm = loginForm;
            this.docRoot = docRoot;
            //先にポートを獲得
            this.portNo = TcpCheckUtil.getUnusedPort();
        }

        /// <summary>
        /// 別スレッドで起動
        /// </summary>
        public void start()
        {
            Thread t = new Thread(new ThreadStart(this.startImpl));
            t.Start();
        }

        /// <summary>
        /// 実行
        /// </summary>
        private void startImpl()
        {
            server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress ipAdd = IPAddress.Parse("127.0.0.1");
            IPEndPoint ipEndP = new IPEndPoint(ipAdd, portNo);
            server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
            server.Bind(ipEndP);
            server.Listen(5);
            try
            {
                LogUtil.Info("[PortalWebServer]ポータルWebサーバを起動しました。[ポート番号=" + this.portNo + "]");
                for (; ; )
                {
                    // リクエスト受付
                    Socket client = server.Accept();

                    Response res = new Response(this.loginForm, this, client, this.docRoot);
                    res.Start();
                }
            }
            catch (Exception e)
            {
                LogUtil.Error("ポータルWebサーバでエラーが発生しました。(直前にポータルWebサーバ停止のINFOログが出力されている場合は問題ありません。)",e);
            }
        }

        public void stop()
        {
            server.Close();
            LogUtil.Info("[PortalWebServer]ポータルWebサーバを停止しました。");
        }

        /// <summary>
        /// リクエスト毎の応答
        /// </summary>
        private class Response
        {
            /// <summary>
            /// ログイン画面
            /// </summary>
            private LoginForm loginForm;

            /// <summary>
            /// ポータルWEBサーバ
            /// </summary>
            private PortalWebServer server;

            /// <summary>
            /// クライアントソケット
            /// </summary>
            private Socket mClient;

            /// <summary>
            /// ドキュメントルート
            /// </summary>
            private string docRoot;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="server"></param>
            /// <param name="client"></param>
            public Response(LoginForm loginForm, PortalWebServer server, Socket client, string docRoot)
            {
                this.loginForm = loginForm;
                this.server = server;
                this.mClient = client;
                this.docRoot = docRoot;
            }

            /// <summary>
            /// 別スレッドで起動
            /// </summary>
            public void Start()
            {
                Thread t = new Thread(new ThreadStart(this.Run));
                t.Start();
            }

            /// <summary>
            /// 実行
            /// </summary>
            public void Run()
            {
                string reqUrl = null;
                try
                {
                    //ヘッダ取得
                    var buffer = new byte[4096];
                    int len = mClient.Receive(buffer);
                    if (0 >= len)
                    {
                        return;
                    }

                    var data = Encoding.ASCII.GetString(buffer, 0, len);
                    var lines = data.Split('\n');
                    var line1 = lines[0].Replace("\r", "");
                    string url = line1.Split(' ')[1];
                    //Debug
                    Console.WriteLine("url:" + url);

                    reqUrl = url;
                    url = getFunctionExecutingUrl(url);
                    if (url == null)
                    {
                        url = reqUrl;
                    }

                    var filepath = this.docRoot + url.Replace("/", "\\");

                    //出力系
                    int contentLength = 0;
                    string responseStatus = "200";
                    string responseMessage = "OK";
                    string responseContentType = "text/html";
                    string responseLocation = "";

                    //ヘッダとボデー存在チェック
                    if (File.Exists(filepath))
                    {
                        buffer = File.ReadAllBytes(filepath);
                        contentLength = buffer.GetLength(0);
                        responseStatus = getFunctionExecutingStatus(reqUrl);
                        responseLocation = getFunctionExecutingLocation(reqUrl);
                        responseMessage = "OK";
                        //コンテンツタイプ
                        if (url.EndsWith(".js"))
                        {
                            responseContentType = "text/javascript";
                        }
                        else if (url.EndsWith(".css"))
                        {
                            responseContentType = "text/css";
                        }
                    }
                    else
                    {
                        //404ファイルは用意しない
                        responseStatus = "404";
                        responseMessage = "Not Found";
                        buffer = new byte[0];
                    }

                    //ヘッダ
                    var header = String.Format("HTTP/1.1 {0} {1}\n"
                            + "Content-type: {2}; charset=UTF-8\nContent-length: {3}\nLocation: {4}\n\n", responseStatus, responseMessage, responseContentType, contentLength, responseLocation);

                    var buffer2 = new byte[4096];
                    buffer2 = Encoding.UTF8.GetBytes(header);
                    mClient.Send(buffer2);
                    mClient.Send(buffer);
                }
                catch (SocketException se)
                {
                    Console.Write(se.Message);
                }
                finally
                {
                    mClient.Close();
                }

                executeFunction(reqUrl);
            }


            private String getFunctionExecutingUrl(string url)
            {   
                if (url.StartsWith("/nativePortal/startOkulink"))
                {
                    return "/loading.html";
                }
                else if (url.Equals("/nativePortal/logout"))
                {
                    return "/loading.html";
                }
                else if (url.Equals("/nativePortal/restart"))
                {
                    return "/loading.html";
                }
                else if (url.StartsWith("/nativeLogin/startLauncher"))
                {
                    return "/launcherStart.html";
                }
                else if (url.StartsWith("/nativePortal/startHojobo"))
                {
                    return "/loading.html";
                }
                return null;
            }


            private String getFunctionExecutingStatus(string url)
            {
                if (url.StartsWith("/nativePortal/startHojobo"))
                {
                    return "302";
                }
                return "200";
            }

            private String getFunctionExecutingLocation(string url)
            {
                if (url.StartsWith("/nativePortal/startHojobo"))
                {
                    String hojoboUrl = hostName + contextName + portalName; 
                    return hojoboUrl;
                }
                return "";
            }

            private Boolean executeFunction(string url)
            {
                LogUtil.Debug("[PortalWebServer]url=" + url);

                Boolean result = false;
                if (CheckUtil.isEmpty(url))
                {
                    return false;
                }

                if (url.StartsWith("/nativePortal/startOkulink"))
                {
                    result = true;
                    //lock中に例外なげると、lock解放されないので注意
                    //連打すると_startOkulink処理が複数回呼ばれるため、じゅんばんにやっていく。二回目はスキップする。
                    lock (startOkulinkLock)
                    {
                        LogUtil.Info("オクリンクを起動します。");
                        Int64 now = DateTime.Now.Ticks;
                        if (now - lastStartOkulinkTime < 50000000) //5秒
                        {
                            LogUtil.Info("前回実行時から5秒以内に実行されたためスキップします。");
                            return true;
                        }
                        lastStartOkulinkTime = now;
                    }
                    try
                    {
                        if (loginForm.loginInfoDto == null)
                        {
                            loginForm.loginInfoDto = new LoginInfoDto();
                            //forwardUrl指定があれば取得する
                            if (url.Contains("?"))
                            {
                                string fowardUrl = url.Split('?')[1];
                                string[] fowardUrlParamArray = fowardUrl.Split('&');
                                foreach (string fowardUrlParam in fowardUrlParamArray)
                                {
                                    string[] fowardUrlParamKeyValueArray = fowardUrlParam.Split('=');
                                    if (fowardUrlParamKeyValueArray[0].Equals("userId"))
                                    {
                                        loginForm.loginInfoDto.userId = fowardUrlParamKeyValueArray[1];
                                    }
                                    else if (fowardUrlParamKeyValueArray[0].Equals("apSessionId"))
                                    {
                                        loginForm.loginInfoDto.apSessionId = fowardUrlParamKeyValueArray[1];
                                    }
                                }
                            }
                        }

                        Exception e2 = null;
                        try
                        {

                            OkuLinkStarter.startOkulink(loginForm);
                        }
                        catch (Exception e)
                        {
                            e2 = e;
                        }
                        loginForm.browserStarter.closeBrowser();
                        if (e2 != null)
                        {
                            throw e2;
                        }
                    }
                    catch (Exception e)
                    {
                        LogUtil.Error("予期せぬエラーが発生しました。", e);
                        return result;
                    }
                }
                else if (url.Equals("/nativePortal/logout"))
                {
                    result = true;
                    loginForm.browserStarter.closeBrowser();
                    Program.portalServerEndpoint.sendToAll("portal-logout");
                    System.Threading.Thread.Sleep(1000);
                    //ここでログアウト処理
                    Environment.Exit(0);
                }
                else if (url.Equals("/nativePortal/restart"))
                {
                    result = true;
                    loginForm.browserStarter.closeBrowser();
                    Program.portalServerEndpoint.sendToAll("portal-logout");
                    Process.Start(Application.ExecutablePath, "");
                }
                else if (url.StartsWith("/nativeLogin/startLauncher"))
                {

                    if (loginForm.loginInfoDto == null)
                    {
                        loginForm.loginInfoDto = new LoginInfoDto();
                        //forwardUrl指定があれば取得する
                        if (url.Contains("?"))
                        {
                            string fowardUrl = url.Split('?')[1];
                            string[] fowardUrlParamArray = fowardUrl.Split('&');
                            foreach (string fowardUrlParam in fowardUrlParamArray)
                            {
                                string[] fowardUrlParamKeyValueArray = fowardUrlParam.Split('=');
                                if (fowardUrlParamKeyValueArray[0].Equals("userId"))
                                {
                                    loginForm.loginInfoDto.userId = fowardUrlParamKeyValueArray[1];
                                }
                                else if (fowardUrlParamKeyValueArray[0].Equals("userKbn"))
                                {
                                    loginForm.loginInfoDto.userKbn = fowardUrlParamKeyValueArray[1];
                                }
                                else if (fowardUrlParamKeyValueArray[0].Equals("apSessionId"))
                                {
                                    loginForm.loginInfoDto.apSessionId = fowardUrlParamKeyValueArray[1];
                                }
                                else if (fowardUrlParamKeyValueArray[0].Equals("forLoginUrlRandomString"))
                                {
                                    Program.forLoginUrlRandomString = fowardUrlParamKeyValueArray[1];
                                }

                            }
                        }


                        loginForm.inputAccountInfoDto = new AccountInfoDto();
                        loginForm.inputAccountInfoDto.userId = loginForm.loginInfoDto.userId;

                        loginForm.loginInfoDto.forwardUrl = Resources.WEB_PORTAL_TOP_URL;

                        //クラスリスト
                        loginForm.loginSettingsDto = LoginSettingsLogic.selectServerLoginSettings(Program.forLoginUrlRandomString, Program.childFlg);

                        //充当クラスAPI呼び出し
                        Dictionary<string, string> paramDictionary = new Dictionary<string, string>();
                        paramDictionary.Add("userId", loginForm.inputAccountInfoDto.userId);
                        string json = WebRequestUtil.callWeb(GarroniaWebUrlUtil.createFindChargeClassIdUrl(), paramDictionary);
                        ChargeClassDto chargeClassDto = JsonConvert.DeserializeObject<ChargeClassDto>(json);

                        LoginSettingsLogic.updateLocalChargeClass(chargeClassDto);

                        //充当クラスがあればそのクラスを選択する
                        if (!CheckUtil.isEmpty(chargeClassDto.chargeClassId))
                        {
                            loginForm.inputAccountInfoDto.classId = chargeClassDto.chargeClassId;
                        }
                        else
                        {
                            List<GradeClassDto> gradeClassInfoList = JsonConvert.DeserializeObject<List<GradeClassDto>>(loginForm.loginSettingsDto.gradeList.Replace("class", "classList"));

                            //最初のクラスを選択する
                            foreach (GradeClassDto gradeClassInfoWork2 in gradeClassInfoList)
                            {
                                foreach (ClassDto classInfoWork2 in gradeClassInfoWork2.classList)
                                {
                                    loginForm.inputAccountInfoDto.classId = classInfoWork2.id;
                                    break;
                                }
                                if (loginForm.inputAccountInfoDto.classId != null)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    Program.loginedFlg = true;
                    ProcessChecker.killPrevProcess();

                    LauncherStarter.startLauncher(loginForm);


                }
                else if (url.StartsWith("/nativePortal/startHojobo"))
                {
                    result = true;
                    //lock中に例外なげると、lock解放されないので注意
                    //連打すると_startOkulink処理が複数回呼ばれるため、じゅんばんにやっていく。二回目はスキップする。
                    lock (startHojoboLock)
                    {
                        LogUtil.Info("補助簿を起動します。");
                        Int64 now = DateTime.Now.Ticks;
                        if (now - lastStartHojoboTime < 50000000) //5秒
                        {
                            LogUtil.Info("前回実行時から5秒以内に実行されたためスキップします。");
                            return true;
                        }
                        lastStartHojoboTime = now;
                    }
                    try
                    {
                        HojoboStarter.startHojobo();
                    }
                    catch (Exception e)
                    {
                        LogUtil.Error("予期せぬエラーが発生しました。", e);
                        return result;
                    }
                }

                return result;
            }

        }




    }
}
