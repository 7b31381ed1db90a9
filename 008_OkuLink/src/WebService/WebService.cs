/*
 * Runs a local HTTP listener and a UDP broadcast channel so that a client can fetch lesson content
 * files from peers on the same network or from the remote server, and can pass UI events between
 * peers. HTTP requests are split on '/' and routed by the first path segment. A content request
 * that has no local file broadcasts FILEREQUEST, waits briefly for ReceiveCallback to record a
 * FILEEXSIST reply in responsDictionary, then downloads from that peer or falls back to the
 * server. The constructor starts UDP reception at once, while Run blocks its calling thread to
 * accept HTTP requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows;
using log4net;
using Newtonsoft.Json;
using OkuLink.Base;
using OkuLink.Dto;
using OkuLink.Properties;
using OkuLink.Utility;
using TelnoTix;

namespace OkuLink.WebService
{
    class WebService
    {
        /// <summary>
        /// Created and started by Run; each accepted context is handled on a thread-pool thread.
        /// </summary>
        private HttpListener listener;
        /// <summary>
        /// Volatile because StopWebServis sets it from another thread while Run's loop reads it;
        /// the loop checks it only after GetContext returns, so stopping takes effect once the next
        /// request arrives.
        /// </summary>
        private volatile bool serviceStop = false;
        private String root;

        /// <summary>
        /// Tab separates the fields of every UDP message, both when they are joined for sending and
        /// when they are split on receipt, so peers must agree on it.
        /// </summary>
        const char separatorChar = '\t';
        const String separatorStr = "\t";

        /// <summary>
        /// One client, bound to the broadcast port in init, both receives peer datagrams and sends
        /// this instance's broadcasts.
        /// </summary>
        UdpClient udpClient;
        int UdpPort;

        /// <summary>
        /// loginDto holds the signed-in user's class, user id and random folder string;
        /// sendLoginDto is a fixed task account whose token goes into the download User-Agent.
        /// </summary>
        LoginDto loginDto;
        LoginDto sendLoginDto;

        /// <summary>
        /// Maps content id to "ip:port" of the first peer that answered FILEEXSIST. The UDP
        /// callback writes it and request threads read it; the shown code only adds entries, so
        /// later requests for the same id reuse that peer.
        /// </summary>
        Dictionary<String, String> responsDictionary = new Dictionary<String, String>();

        private BaseWindow baseWindow;

        private String prefix = "http://*:";
        private int recNo = 0;

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public WebService(LoginDto loginDto, BaseWindow baseWindow)
        {
            // The constructor stores its collaborators and builds the task account before init,
            // and init starts UDP receiving immediately, so peer replies can arrive before Run is
            // called.
            this.loginDto = loginDto;
            this.baseWindow = baseWindow;

            sendLoginDto = new LoginDto();
            sendLoginDto.loginUserId = "OKULINKTASK";
            sendLoginDto.privatePassword = OkuLinkSettings.TaskAccountPassword();

            init();
        }
        private void init()
        {
            this.root = Resources.LOCAL_CONTENTS_ROOT;

            // Yields the listener prefix: the wildcard host, the configured port, and the trailing
            // slash that HttpListener requires.
            this.prefix = concatString(this.prefix, OkuLinkSettings.WebServicePort(), "/");

            // The null check keeps a second init call from binding the broadcast port a second
            // time.
            if (udpClient == null)
            {
                UdpPort = OkuLinkSettings.BroadcastPort();
                // Binding to IPAddress.Any on the broadcast port receives the datagrams that peers
                // send to that same port.
                IPEndPoint localEP = new IPEndPoint(IPAddress.Any, UdpPort);
                udpClient = new UdpClient(localEP);
                udpClient.EnableBroadcast = true;
                // Starts the first asynchronous receive; ReceiveCallback arms every later one
                // itself.
                udpClient.BeginReceive(new AsyncCallback(ReceiveCallback), udpClient);
            }
        }

        /// <summary>
        /// Webサービスを起動する。
        /// </summary>
        public void Run()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(this.prefix);
            try
            {
                // If the prefix cannot be registered, the user sees a message and the whole
                // process exits with code 0.
                listener.Start();
            }
            catch (Exception e)
            {
                MessageBox.Show("ファイヤーウォールの設定がされていません。");
                LOGGER.Debug(e);
                Environment.Exit(0);
            }

            while (serviceStop != true)
            {
                // GetContext blocks until a request arrives; handing each context to the thread
                // pool lets long downloads run without holding up the next accept.
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    HandleRequest(context);
                });
            }
            listener.Close();
        }

        /// <summary>
        /// リクエストしてきた情報を処理する。
        /// </summary>
        /// <param name="context"></param>
        private void HandleRequest(HttpListenerContext context)
        {
            LOGGER.Debug("HTTP受信開始");

            String redirectUrl = null;
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;

            // リクエストしてきたURLを分割する。
            String[] param = request.RawUrl.Split('/');

            LOGGER.Debug("HTTP内容：" + request.RawUrl.ToString());

            // [1]はコンテンツのフォルダ名が入ってくる。
            if (param.Length >= 2)
            {
                // A content request needs both the type and the id segments; the type must parse
                // as an int, because searchFile and getContents pass it to int.Parse.
                if ("contents".Equals(param[1]) == true && param.Length >= 4)
                {
                    bool bServer = false;
                    if (searchFile(concatString(root, loginDto.forLoginUrlRandomString, "/oku"), param[2], param[3]) == false)
                    {
                        // FILEREQUEST fields in order: command, class id, content type, content
                        // id, ":"-prefixed port, an empty field, user id.
                        String udpRes =
                            concatString(
                                "FILEREQUEST",
                                separatorStr,
                                "" + loginDto.selectedClassId,
                                separatorStr,
                                param[2],
                                separatorStr,
                                param[3],
                                separatorStr,
                                ":" + TelnoTix.JettyUtil.port,
                                separatorStr,
                                "",
                                separatorStr,
                                loginDto.loginUserId);

                        SendMassage(udpRes);
                        // Polls at most 5 times at 100 ms intervals, about half a second, and
                        // stops early once a reply for this content id has been recorded.
                        for (int i = 0; i < 5; i++)
                        {
                            if (!(responsDictionary.Count == 0) && responsDictionary.ContainsKey(param[3]))
                                break;

                            Thread.Sleep(100);
                        }

                        if (responsDictionary.ContainsKey(param[3]))
                        {
                            String thisServerUrl = responsDictionary[param[3]];
                            if (!thisServerUrl.EndsWith("/"))
                                thisServerUrl = thisServerUrl + "/";
                            redirectUrl = concatString("http://", thisServerUrl, "file/?id=", param[3], "&type=", param[2], "&randomstr=", this.loginDto.forLoginUrlRandomString);
                            bServer = true;
                        }
                        else
                        {
                            redirectUrl = makeServerUrl(param);
                            bServer = false;
                        }

                        // A failed peer download is retried once against the remote server; a
                        // failed server download is only logged.
                        try
                        {
                            getContents(redirectUrl, param, bServer);
                        }
                        catch (Exception er)
                        {
                            LOGGER.Error(er);
                            if (bServer == true)
                            {
                                try
                                {
                                    redirectUrl = makeServerUrl(param);
                                    bServer = false;
                                    getContents(redirectUrl, param, bServer);
                                }
                                catch (Exception ers)
                                {
                                    LOGGER.Error(ers);
                                }
                            }
                        }

                        // Reports 200 whether or not the download succeeded; the caller learns the
                        // outcome only from the saved file.
                        response.StatusCode = 200;
                    }
                }
                else if ("onlinestatus".Equals(param[1]) == true)
                {
                    bool isOnline = true;
                    // Only the exact segment "true" counts as online; a missing segment or any
                    // other value means offline.
                    if (param.Length < 3 || "true".Equals(param[2]) == false) isOnline = false;
                    // The window is a UI object, so the status change is queued on its dispatcher
                    // rather than called from this pool thread.
                    this.baseWindow.Dispatcher.BeginInvoke(
                        new Action(() => { ((MainWindow)this.baseWindow).SetOnlineStatus(isOnline.ToString()); }));
                    response.StatusCode = 200;
                }
                else if ("closesendarea".Equals(param[1]) == true)
                {
                    // Runs the page script on the UI thread through the dispatcher helper.
                    this.basewindowInvokeScript("Native.csCloseSendArea()");
                    response.StatusCode = 200;
                }
                else if ("launcherpipe".Equals(param[1]) == true)
                {
                    // If no launcher pipe exists, no body is written and the response closes with
                    // its default status.
                    if (App.launcherPipe != null)
                    {
                        // Encoding.Default is the system's current code page, so the body bytes
                        // depend on the machine's locale.
                        byte[] b = Encoding.Default.GetBytes(JsonConvert.SerializeObject(App.launcherPipe.launcherLockFlgDto));
                        response.StatusCode = 200;
                        response.ContentType = "application/json";
                        response.ProtocolVersion = HttpVersion.Version11;
                        response.ContentLength64 = b.Length;
                        response.OutputStream.Write(b, 0, b.Length);
                        response.OutputStream.Close();
                        LOGGER.Debug(App.launcherPipe.launcherLockFlgDto.ToString());
                    }
                }
                else if ("getnewcard".Equals(param[1]) == true)
                {
                    // These routes only broadcast a UDP command to peers; their replies do not
                    // come back through this HTTP response.
                    this.getNewCard();
                    response.StatusCode = 200;
                }
                else if ("getlesson".Equals(param[1]) == true)
                {
                    this.getLesson();
                    response.StatusCode = 200;
                }
                else if ("alertafterclassqa".Equals(param[1]) == true)
                {
                    // Missing segments become empty strings, so the broadcast still carries all of
                    // its fields.
                    String lessonId = param.Length > 2 ? param[2] : string.Empty;
                    String alLessonId = param.Length > 3 ? param[3] : string.Empty;
                    this.alertAfterClassQa(lessonId, alLessonId);
                    response.StatusCode = 200;
                }
                else if ("logger".Equals(param[1]) == true)
                {

                    // Searches every log4net repository for the first file appender whose path
                    // contains "error" and returns that path as plain text, with an empty body if
                    // none matches.
                    var repositories = log4net.LogManager.GetAllRepositories();
                    String fileName = String.Empty;

                    foreach (var repository in repositories)
                    {
                        foreach (var appender in repository.GetAppenders())
                        {
                            var fileappender = appender as log4net.Appender.FileAppender;
                            if (fileappender != null)
                            {
                                System.Console.WriteLine(fileappender.File.ToString());

                                if (fileappender.File.ToString().Contains("error"))
                                {
                                    fileName = fileappender.File.ToString();
                                    // This break leaves only the appender loop; the check after it
                                    // stops the repository loop as well.
                                    break;
                                }
                            }
                        }
                        if (fileName != String.Empty) break;
                    }

                    {
                        byte[] b = Encoding.Default.GetBytes(fileName);
                        response.StatusCode = 200;
                        response.ContentType = "text/plain";
                        response.ProtocolVersion = HttpVersion.Version11;
                        response.ContentLength64 = b.Length;
                        response.OutputStream.Write(b, 0, b.Length);
                        response.OutputStream.Close();
                    }
                }
                else
                {
                    return404(response);
                }
            }
            else
            {
                return404(response);
            }

            // Every branch ends here, so each response is closed exactly after its status or body
            // is set.
            response.Close();
            LOGGER.Debug("HTTP受信終了");
        }

        /// <summary>
        /// WEBサービスを停止させる。
        /// </summary>
        public void StopWebServis()
        {
            // Only raises the flag; the listener itself is closed by Run once its loop sees it.
            serviceStop = true;
        }

        /// <summary>
        /// Writes a fixed plain-text body with status 404 for unknown routes or URLs with fewer
        /// than two segments.
        /// </summary>
        private void return404(HttpListenerResponse response)
        {
            byte[] b = Encoding.Default.GetBytes("404 not found");
            response.StatusCode = 404;
            response.StatusDescription = "Not Found";
            response.ProtocolVersion = HttpVersion.Version11;
            response.ContentType = "text/plain";
            response.ContentLength64 = b.Length;
            response.OutputStream.Write(b, 0, b.Length);
            response.OutputStream.Close();
        }

        /// <summary>
        /// Downloads content into the local store. It makes at most two attempts and repeats only
        /// when the saved file is zero bytes. When isClient is true, the target is a peer, so the
        /// proxy is bypassed; otherwise the system proxy is used for the remote server.
        /// </summary>
        private void getContents(String redirectUrl, String[] param, bool isClient)
        {

            for (int i = 0; i < 2; i++)
            {
                // Tab-joined client label, task account, a fresh token and class id; the same
                // string is also passed to SaveContentsTableData.
                String userAgent = concatString("OkuLink_IE", separatorStr, "OKULINKTASK", separatorStr, SecurityLogic.CreateOkuLinkToken(sendLoginDto), separatorStr, this.loginDto.selectedClassId + "");
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(redirectUrl);
                // 600 seconds, which allows for large files.
                req.Timeout = 1000 * 600;
                req.Proxy = null;
                if (isClient == false)
                {
                    req.Proxy = WebRequest.GetSystemWebProxy();
                }
                req.UserAgent = userAgent;
                String savePath = FileUtil.getContentsFolderPath(param[3], int.Parse(param[2]), this.loginDto.forLoginUrlRandomString);
                // A millisecond timestamp suffix gives each concurrent download of the same
                // content its own temporary file.
                String tempPath = savePath + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");

                // Another request thread may already have saved this content, in which case
                // nothing is fetched.
                if (System.IO.File.Exists(savePath)) return;

                LOGGER.Debug("作成URL：" + redirectUrl);
                using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
                using (Stream resStream = res.GetResponseStream())
                using (FileStream fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = new byte[1024];
                    int readSize = 0;
                    while ((readSize = resStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fileStream.Write(buffer, 0, readSize);
                    }
                }

                // Checked again after downloading, because a parallel download may have finished
                // first; the temporary copy is then discarded.
                if (System.IO.File.Exists(savePath))
                {
                    // すでに存在していたら何もしない
                    System.IO.File.Delete(tempPath);
                    return;
                }
                else
                {
                    System.IO.File.Copy(tempPath, savePath);
                    System.IO.File.Delete(tempPath);
                }

                // Refresh rereads the size from disk; a zero-byte result is deleted so the loop
                // fetches again, and after a second empty file the method ends with no file saved.
                FileInfo fileInfo = new FileInfo(savePath);
                fileInfo.Refresh();
                if (fileInfo.Length == 0)
                {
                    LOGGER.Debug(String.Format("ダウンロードファイルの容量が0Byteの為、削除して再度ダウンロードします。コンテンツID：{0}", param[3]));
                    fileInfo.Delete();
                }
                else
                {
                    // Records a non-empty file through NetUtil and ends the retry loop.
                    NetUtil.SaveContentsTableData(param[3], param[2], savePath, true, userAgent);
                    return;
                }
            }
        }

        /// <summary>
        /// The host is joined directly to "file/", so the configured address must already include
        /// the scheme and a trailing slash.
        /// </summary>
        private String makeServerUrl(String[] param)
        {
            String redirectUrl;
            // リモートサーバアドレス（ポート番号付き）
            String host = OkuLinkSettings.RemoteServerAddress();
            redirectUrl = concatString(host, "file/?id=", param[3], "&type=", param[2], "&randomstr=", this.loginDto.forLoginUrlRandomString);
            return redirectUrl;
        }

        /// <summary>
        /// ブロードキャストデーターを受信する。
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                LOGGER.Debug("UDP受信開始");

                // 受信したデータと送信者の情報をあわせたオブジェクト
                UdpClient udp = (UdpClient)ar.AsyncState;
                IPEndPoint ipe = null;
                byte[] rcvBytes;

                try
                {

                    // 相手から送信されたデータを受信
                    rcvBytes = udp.EndReceive(ar, ref ipe);
                }
                catch (SocketException se)
                {
                    LOGGER.Debug(string.Format("UDP受信エラー({0}/{1})", se.Message, se.ErrorCode));
                    return;
                }
                catch (ObjectDisposedException ode)

                {
                    LOGGER.Debug(string.Format("Socketは閉じられています。({0})", ode.Message));
                    return;
                }

                // byte型配列から文字列に変換
                String rcvMsg = System.Text.Encoding.UTF8.GetString(rcvBytes);
                // 次の非同期受信を開始
                // ループで回す方法も見かけるが、2回目以降の受信を
                // BeginReceiveで呼んでも1回目と同じ動作となる
                // コールバックも1回目と同じスレッドで処理される
                udp.BeginReceive(new AsyncCallback(ReceiveCallback), udp);


                // Prepending the sender IP shifts the sent fields by one, so index 0 is the
                // address and index 1 is the command.
                rcvMsg = concatString(ipe.Address.ToString(), separatorStr, rcvMsg);
                String[] udpParam = rcvMsg.Split(separatorChar);


                // Datagrams with fewer than 7 fields after the IP is prepended are ignored.
                if (udpParam.Length >= 7)
                {

                    String senderIp = udpParam[0];
                    String requestContent = udpParam[1];
                    String requestClassId = udpParam[2];
                    String requestContentType = udpParam[3];
                    String requestContentId = udpParam[4];
                    String requestIpPort = udpParam[5];
                    String requestUserId = udpParam[6];

                    LOGGER.Debug("UDP受信IP: " + senderIp + " リクエスト内容" + requestContent);
                    LOGGER.Debug("UDP受信内容: " + Utility.Utility.GetReplaceLogText(rcvMsg));

                    // Messages carrying the local user id in field 6 are skipped.
                    if (this.loginDto.loginUserId != requestUserId)
                    {

                        switch (requestContent)
                        {
                            // Only the first peer to answer for a content id is kept.
                            case "FILEEXSIST":
                                if (!responsDictionary.ContainsKey(requestContentId))
                                {
                                    responsDictionary.Add(requestContentId, senderIp + requestIpPort);
                                }
                                break;
                            // Answers by broadcasting FILEEXSIST with this machine's server port,
                            // and only when the file exists locally.
                            case "FILEREQUEST":
                                bool exists = searchFile(concatString(root, loginDto.forLoginUrlRandomString, "/oku"), requestContentType, requestContentId);

                                if (exists == true)
                                {
                                    String comment = concatString("FILEEXSIST", separatorStr, "" + loginDto.selectedClassId, separatorStr, requestContentType, separatorStr, requestContentId, separatorStr, ":" + OkuLinkSettings.ServerPort(), separatorStr, this.loginDto.loginUserId);
                                    SendMassage(comment);

                                }
                                break;
                            case "GETLOCKINFO":
                                this.basewindowInvokeScript("Native.csCheckLessonLockInfo()");
                                if (App._topMenuWindow != null)
                                    App._topMenuWindow.GetLessonLockInfo();
                                break;
                            case "GETNEWCARD":
                                this.basewindowInvokeScript("Native.csGetNewCard()");
                                break;
                            case "GETLESSON":
                                this.basewindowInvokeScript("Native.csGetLessonLockInfo()");
                                break;
                            // Fields 3 and 4 carry the two lesson ids. JavaScriptStringEncode
                            // escapes quotes and backslashes so that they can sit inside the
                            // single-quoted script literals. Teachers and other users reach
                            // different script functions.
                            case "ALERTAFTERCLASSQA":
                                if (this.loginDto.teacherFlag)
                                {
                                    String lessonId = HttpUtility.JavaScriptStringEncode(requestContentType);
                                    String alLessonId = HttpUtility.JavaScriptStringEncode(requestContentId);
                                    this.basewindowInvokeScriptForceIE("if($.DotNet)$.DotNet.setAfterClassQaStateTeacher('" + lessonId + "','" + alLessonId + "')");
                                }
                                else
                                {
                                    String lessonId = HttpUtility.JavaScriptStringEncode(requestContentType);
                                    String alLessonId = HttpUtility.JavaScriptStringEncode(requestContentId);
                                    this.basewindowInvokeScript("if($.DotNet)$.DotNet.showAfterClassQaChildConfirm('" + lessonId + "','" + alLessonId + "')");
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

                LOGGER.Debug("UDP受信終了");

                // Counts datagrams that reached the end of processing; a skipped or failed one is
                // not counted.
                recNo++;
            }
            catch (Exception e)
            {
                // Catches everything so that no exception escapes the asynchronous I/O callback.
                LOGGER.Error(e.ToString());
            }
        }

        /// <summary>
        /// InvokeScriptを実行するユーティリティメソッド
        /// </summary>
        /// <param name="exeJs">実行するJS</param>
        private void basewindowInvokeScript(String exeJs)
        {
            // BeginInvoke queues the script on the UI thread and returns at once, without waiting
            // for it to run.
            this.baseWindow.Dispatcher.BeginInvoke(new Action(() => { this.baseWindow.InvokeScript(exeJs); }));
        }

        private void basewindowInvokeScriptForceIE(String exeJs)
        {
            this.baseWindow.Dispatcher.BeginInvoke(new Action(() => { this.baseWindow.InvokeScriptForceIE(exeJs); }));
        }

        /// <summary>
        /// 教師のタッチ番号および授業時間を取得する
        /// </summary>
        public void sendLockInfo()
        {

            // Asks peers for lock info; the type and id fields are left empty.
            String comment = concatString("GETLOCKINFO", separatorStr, "" + loginDto.selectedClassId, separatorStr, "", separatorStr, "", separatorStr, ":" + OkuLinkSettings.ServerPort(), separatorStr, this.loginDto.loginUserId);
            SendMassage(comment);

        }

        /// <summary>
        /// オンライン状態を送る
        /// </summary>
        /// <param name="status">オンライン状態</param>
        public void setOnlineStatus(String status)
        {
            // The status text travels in the content-type field position.
            String comment = concatString("SETONLINESTATUS", separatorStr, "" + loginDto.selectedClassId, separatorStr, status, separatorStr, "", separatorStr, ":" + OkuLinkSettings.ServerPort(), separatorStr, this.loginDto.loginUserId);
            SendMassage(comment);
        }

        private void getNewCard()
        {
            String comment = concatString("GETNEWCARD", separatorStr, "" + this.loginDto.selectedClassId, separatorStr, "", separatorStr, "", separatorStr, ":" + OkuLinkSettings.ServerPort(), separatorStr, this.loginDto.loginUserId);
            SendMassage(comment);
        }
        private void getLesson()
        {
            String comment = concatString("GETLESSON", separatorStr, "" + this.loginDto.selectedClassId, separatorStr, "", separatorStr, "", separatorStr, ":" + OkuLinkSettings.ServerPort(), separatorStr, this.loginDto.loginUserId);
            SendMassage(comment);
        }
        private void alertAfterClassQa(String lessonId, String alLessonId)
        {
            // Sends an empty user id, so no receiver's own-user check filters this message out.
            String comment = concatString("ALERTAFTERCLASSQA", separatorStr, "" + this.loginDto.selectedClassId, separatorStr, lessonId, separatorStr, alLessonId, separatorStr, ":" + OkuLinkSettings.ServerPort(), separatorStr, string.Empty);
            SendMassage(comment);
        }

        /// <summary>
        /// Completes a send started by SendMassage; failures are logged at Info level and otherwise
        /// ignored.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            // 通知に使用するUdpClientオブジェクト
            UdpClient udp = (UdpClient)ar.AsyncState;
            // BeginSendで指定したバイト数
            int sendBytes;

            try
            {
                sendBytes = udp.EndSend(ar);
            }
            catch (SocketException se)
            {
                LOGGER.Info(string.Format("UDP送信エラー({0}/{1})", se.Message, se.ErrorCode));

                return;
            }
            catch (ObjectDisposedException ode)
            {
                LOGGER.Info(string.Format("Socketは閉じられています。({0})", ode.Message));
                return;
            }
        }

        /// <summary>
        /// ブロードキャストの送出を終了する
        /// </summary>
        public void BroadcastClosed()
        {
            // Closing the client makes the pending receive end with ObjectDisposedException, which
            // ReceiveCallback logs before returning.
            if (udpClient != null)
            {
                udpClient.Close();
            }
        }

        private void SendMassage(string sendMassage)
        {
            LOGGER.Debug("UDP送信開始：");
            LOGGER.Debug("UDP送信内容：" + Utility.Utility.GetReplaceLogText(sendMassage));
            //send処理
            byte[] sendData = System.Text.Encoding.UTF8.GetBytes(sendMassage);
            if (udpClient == null)
            {
                udpClient = new UdpClient();
            }

            int port = UdpPort;
            udpClient.BeginSend(sendData, sendData.Length, System.Net.IPAddress.Broadcast.ToString(), port, new AsyncCallback(SendCallback), udpClient);

            LOGGER.Debug("UDP送信終了");
        }

        /// <summary>
        /// The path comes from FileUtil, built from the content id, the type parsed as an int, and
        /// the user's random folder string; the result is simply whether that file exists.
        /// </summary>
        private bool searchFile(String basePath, String contentstype, String contentsId)
        {
            String path = FileUtil.getContentsFolderPath(contentsId, int.Parse(contentstype), this.loginDto.forLoginUrlRandomString);
            LOGGER.Debug("******************検索ファイルパス:" + path);
            return System.IO.File.Exists(path);
        }

        /// <summary>
        /// Joins the arguments in order into one string, starting with a 2000-character buffer.
        /// </summary>
        private String concatString(params String[] strList)
        {
            StringBuilder b = new StringBuilder(2000);
            foreach (String s in strList)
            {
                b.Append(s);
            }
            return b.ToString();
        }

        /// <summary>
        /// Maps content type codes "0" to "6" to folder names; any other code yields null.
        /// </summary>
        internal static String getContentsTypePath(String contentsType)
        {
            String typePath = null;
            switch (contentsType)
            {
                case "0":
                    typePath = "attachmentfile";
                    break;
                case "1":
                    typePath = "flash";
                    break;
                case "2":
                    typePath = "paint";
                    break;
                case "3":
                    typePath = "picture";
                    break;
                case "4":
                    typePath = "thumbnail";
                    break;
                case "5":
                    typePath = "video";
                    break;
                case "6":
                    typePath = "voice";
                    break;

                default:
                    break;
            }
            return typePath;
        }

        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }
}
