/*
 * Polls every connected teacher server on a timer and turns the answers into lock and screen-share
 * messages for this launcher. Each tick runs on a worker task. The task asks each open
 * LauncherClientEndpoint for teacher info and shifts the reported change times by the gap between
 * the local clock and the server's send time. Responses for the selected class are folded into one
 * HttpTeacherInfoDto through setInfo. The merged values are then compared with the App-wide lock
 * flags, and each change is replayed through onMessageImpl of the first open endpoint as if that
 * server had sent it. Polling only begins after startRequest, and sendHttp is a separate one-off
 * call outside the polling loop.
 */
using DaldeZa.Common.Logic;
using DaldeZa.Common.Util;
using DaldeZa.Control;
using DaldeZa.Dto;
using DaldeZa.Logic;
using DaldeZa.Message;
using DaldeZa.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// WebClient
    /// </summary>
    public class LauncherWebClient
    {
        /// <summary>
        /// 教師情報を定期的に取得するタイマー
        /// </summary>
        private DispatcherTimer requestTimer = new DispatcherTimer();

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public LauncherWebClient()
        {
            //教師情報取得間隔の設定
            requestTimer.Interval = TimeSpan.FromMilliseconds(Settings.Default.TeacherInfoGetInterval);
            // The interval is read from settings once, in milliseconds. The handler is attached
            // only here, so startRequest and stopRequest pause and resume the same polling rather
            // than adding handlers.
            requestTimer.Tick += new EventHandler(RequestTimer_Tick);
        }

        /// <summary>
        /// リクエスト開始
        /// </summary>
        public void startRequest()
        {
            // Polling begins only after this call, and the first tick fires one full interval
            // later.
            requestTimer.Start();
        }

        /// <summary>
        /// リクエスト停止
        /// </summary>
        public void stopRequest()
        {
            // This stops future ticks. A pass already running on its worker task still finishes
            // and calls Start at its end.
            requestTimer.Stop();
        }

        /// <summary>
        /// 教師情報取得
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RequestTimer_Tick(Object sender, EventArgs e)
        {
            // The work runs on a thread-pool task so the blocking web calls stay off the
            // dispatcher thread. The timer is stopped at the start of the task and started again
            // at its end, so the next interval counts from when this pass finishes.
            Task.Run(() =>
            {
                //教師情報取得
                requestTimer.Stop();

                // This collects the merged result across endpoints. It starts with the DTO's
                // default values, and setInfo fills it in and hands the same instance back.
                HttpTeacherInfoDto wkHttpTeacherInfoDto = new HttpTeacherInfoDto();
                // This becomes true after the first endpoint whose response is handled without an
                // exception, whichever branch of the class check that response took. It tells
                // setInfo whether to copy a response outright or compare times, and it gates the
                // whole apply step after the loop.
                bool TeacherLoginFlg = false;
                foreach (LauncherClientEndpoint launcherClientEndpoint in App.launcherClientEndpointHolder.getAllConnection())
                {
                    // Closed connections are skipped without sending a request.
                    if (!launcherClientEndpoint.isOpen())
                    {
                        continue;
                    }
                    var paramDic = new Dictionary<string, string>();
                    // monitoringFlg tells the server whether a monitoring server endpoint is
                    // already registered under this connection's key.
                    string monitaringDocKey = launcherClientEndpoint.getMonitaringDocKey();
                    var monitoringFlg = App.monitoringServerEndpointDic.ContainsKey(monitaringDocKey);
                    paramDic.Add("screenSharingFlg", App.isScreenSharingClientFlg.ToString());
                    paramDic.Add("monitoringFlg", monitoringFlg.ToString());
                    try
                    {
                        // This is a blocking GET with the configured timeout. A timeout, a
                        // connection error, a parse failure or a null result throws into the catch
                        // below, which skips only this endpoint.
                        var result = WebRequestUtil.callWeb(GarroniaWebUrlUtil.createUrl(launcherClientEndpoint, Resources.TEACHER_SERVER_GET_TEACHER_INFO_URL), paramDic, WebRequestUtil.HttpMethodEnum.GET, Settings.Default.WebRequestTimeOut, false);
                        HttpTeacherInfoMessage getFlgMessage = JsonConvert.DeserializeObject<HttpTeacherInfoMessage>(result);

                        //timer遅延のズレ分時間を加算する
                        var nowTime = DateTime.Now.Ticks;
                        // This moves the server's change times onto the local clock. For example,
                        // if the server stamped send_datetime at 1,000 ticks and the local clock
                        // now reads 1,300, each flag's change time gets 300 added, so it can be
                        // compared with change times recorded locally.
                        var timerTime = nowTime - getFlgMessage.send_datetime;
                        getFlgMessage.lockDisplayFlg_datetime += timerTime;
                        getFlgMessage.lockScreenShareFlg_datetime += timerTime;
                        getFlgMessage.lockLauncherFlg_datetime += timerTime;

                        // Only responses for the class selected in this app are merged. With no
                        // class selected, every response goes to the else branch.
                        if (App.selectedClass != null && App.selectedClass.id.Equals(getFlgMessage.classId))
                        {
                            wkHttpTeacherInfoDto = setInfo(launcherClientEndpoint, getFlgMessage, wkHttpTeacherInfoDto, TeacherLoginFlg);
                        }
                        else
                        {
                            //再取得時に、別教室の授業が実行中か判定する
                            launcherClientEndpoint.onMessageImpl(null, new ServerCloseMessage("classChange").toJson());
                        }

                        // This is set even after a class mismatch. A matching response handled
                        // later therefore goes through setInfo's time comparison instead of being
                        // copied outright.
                        TeacherLoginFlg = true;
                    }
                    catch (Exception ex)
                    {
                        //オープンされていないサーバーもあり得るので、ログに出力しない
                    }
                }

                // Results are applied only when a connection is open and at least one response was
                // handled. The messages below all go through this first open endpoint, whichever
                // server each merged value came from.
                LauncherClientEndpoint healthyLauncherEndpoint = App.launcherClientEndpointHolder.getFirstOpenedClientEndpoint();
                if (
                    healthyLauncherEndpoint != null &
                    TeacherLoginFlg
                    )
                {
                    // A teacher applies a server value only when it differs and its change time is
                    // strictly later than the one App recorded. A value whose time is equal or
                    // earlier is ignored.
                    if (App.loginUser != null && App.loginUser.isTeacher())
                    {
                        if (checkChangeTimeAndFlg(wkHttpTeacherInfoDto.lockDisplayFlg, wkHttpTeacherInfoDto.lockDisplayFlg_datetime, App.lockDisplayFlg, App.lockDisplayFlg_changeTime))
                        {
                            healthyLauncherEndpoint.onMessageImpl(null, new LockChildDisplayMessage(wkHttpTeacherInfoDto.lockDisplayFlg).toJson());
                        }
                        if (checkChangeTimeAndFlg(wkHttpTeacherInfoDto.lockScreenShareFlg, wkHttpTeacherInfoDto.lockScreenShareFlg_datetime, App.lockScreenShareFlg, App.lockScreenShareFlg_changeTime))
                        {
                            healthyLauncherEndpoint.onMessageImpl(null, new LockChildScreenShareMessage(wkHttpTeacherInfoDto.lockScreenShareFlg).toJson());
                        }
                        if (checkChangeTimeAndFlg(wkHttpTeacherInfoDto.lockLauncherFlg, wkHttpTeacherInfoDto.lockLauncherFlg_datetime, App.lockShowLauncherFlg, App.lockShowLauncherFlg_changeTime))
                        {
                            healthyLauncherEndpoint.onMessageImpl(null, new LockChildShowLauncherMessage(wkHttpTeacherInfoDto.lockLauncherFlg).toJson());
                        }
                    }
                    else if (App.loginUser != null && !App.loginUser.isTeacher())
                    {
                        // Other logged-in users take the server's value whenever it differs,
                        // without comparing times. With no logged-in user neither branch runs and
                        // no lock message is sent.
                        if (wkHttpTeacherInfoDto.lockDisplayFlg != App.lockDisplayFlg)
                        {
                            healthyLauncherEndpoint.onMessageImpl(null, new LockChildDisplayMessage(wkHttpTeacherInfoDto.lockDisplayFlg).toJson());
                        }
                        if (wkHttpTeacherInfoDto.lockScreenShareFlg != App.lockScreenShareFlg)
                        {
                            healthyLauncherEndpoint.onMessageImpl(null, new LockChildScreenShareMessage(wkHttpTeacherInfoDto.lockScreenShareFlg).toJson());
                        }
                        if (wkHttpTeacherInfoDto.lockLauncherFlg != App.lockShowLauncherFlg)
                        {
                            healthyLauncherEndpoint.onMessageImpl(null, new LockChildShowLauncherMessage(wkHttpTeacherInfoDto.lockLauncherFlg).toJson());
                        }
                    }


                    // Screen sharing starts when this app is not yet a sharing client and the
                    // merged info says sharing is on and carries a start message to replay.
                    if (!App.isScreenSharingClientFlg &&
                        wkHttpTeacherInfoDto.screenShareFlg &&
                        wkHttpTeacherInfoDto.startScreenShareMessage != null)
                    {
                        healthyLauncherEndpoint.onMessageImpl(null, wkHttpTeacherInfoDto.startScreenShareMessage);
                    }
                    else if (!App.isScreenSharingServerFlg && App.isScreenSharingClientFlg
                            && !wkHttpTeacherInfoDto.screenShareFlg)
                    {
                        // Sharing stops when this app is a sharing client but not the sharing
                        // server and the merged info says sharing is off.
                        healthyLauncherEndpoint.onMessageImpl(null, new StopScreenShareMessage().toJson());
                    }
                }
                else
                {
                    //何もしない。ログにも出力しない
                }
                // This starts the timer again so the next pass follows one interval after this
                // one.
                requestTimer.Start();
            });
        }

        /// <summary>
        /// 教師の情報を取得して描画する。
        /// 前の時間より新しい場合は書き換える。
        /// </summary>
        /// <param name="httpTeacherInfoMessage"></param>
        private HttpTeacherInfoDto setInfo(
            LauncherClientEndpoint launcherClientEndpoint, 
            HttpTeacherInfoMessage httpTeacherInfoMessage, 
            HttpTeacherInfoDto wkHttpTeacherInfoDto, 
            bool teacherLoginFlg)
        {
            {
                // The first handled response is copied as a whole, screen-share fields included,
                // so later responses have values and times to compare against.
                if (!teacherLoginFlg)
                {
                    wkHttpTeacherInfoDto.lockDisplayFlg = httpTeacherInfoMessage.lockDisplayFlg;
                    wkHttpTeacherInfoDto.lockDisplayFlg_datetime = httpTeacherInfoMessage.lockDisplayFlg_datetime;

                    wkHttpTeacherInfoDto.lockScreenShareFlg = httpTeacherInfoMessage.lockScreenShareFlg;
                    wkHttpTeacherInfoDto.lockScreenShareFlg_datetime = httpTeacherInfoMessage.lockScreenShareFlg_datetime;

                    wkHttpTeacherInfoDto.lockLauncherFlg = httpTeacherInfoMessage.lockLauncherFlg;
                    wkHttpTeacherInfoDto.lockLauncherFlg_datetime = httpTeacherInfoMessage.lockLauncherFlg_datetime;

                    wkHttpTeacherInfoDto.screenShareFlg = httpTeacherInfoMessage.screenSharingFlg;
                    wkHttpTeacherInfoDto.startScreenShareMessage = httpTeacherInfoMessage.startScreenShareMessage;
                }
                else
                {
                    //（未来に往った先生は過去に戻ることはないため。）
                    decimal wkTimeNow = DateTime.Now.Ticks;
                    decimal timerTime = wkTimeNow - httpTeacherInfoMessage.send_datetime;

                    // Each lock flag is compared on its own. A later response replaces a flag only
                    // if its change time is strictly later, so the merged DTO holds the newest
                    // value of each flag among the matching servers. For example, times 500 then
                    // 700 keep the second value, and 700 then 700 keep the first.
                    if (checkChangeTime(httpTeacherInfoMessage.lockDisplayFlg_datetime, wkHttpTeacherInfoDto.lockDisplayFlg_datetime))
                    {
                        wkHttpTeacherInfoDto.lockDisplayFlg = httpTeacherInfoMessage.lockDisplayFlg;
                        wkHttpTeacherInfoDto.lockDisplayFlg_datetime = httpTeacherInfoMessage.lockDisplayFlg_datetime;
                    }

                    if (checkChangeTime(httpTeacherInfoMessage.lockScreenShareFlg_datetime, wkHttpTeacherInfoDto.lockScreenShareFlg_datetime))
                    {
                        wkHttpTeacherInfoDto.lockScreenShareFlg = httpTeacherInfoMessage.lockScreenShareFlg;
                        wkHttpTeacherInfoDto.lockScreenShareFlg_datetime = httpTeacherInfoMessage.lockScreenShareFlg_datetime;
                    }

                    if (checkChangeTime(httpTeacherInfoMessage.lockLauncherFlg_datetime, wkHttpTeacherInfoDto.lockLauncherFlg_datetime))
                    {
                        wkHttpTeacherInfoDto.lockLauncherFlg = httpTeacherInfoMessage.lockLauncherFlg;
                        wkHttpTeacherInfoDto.lockLauncherFlg_datetime = httpTeacherInfoMessage.lockLauncherFlg_datetime;
                    }

                    //スクリーンシェアは開始からは更新する
                    //終了から過去のstartGroup情報はいらない。
                    //開始と終了を手動でぽちぽち改革して画面が荒れることを防ぐための対応
                    //（終了に来てからもほんの少しstartGroup情報はやってくるので再開してしまうことを防ぐため。）
                    if (httpTeacherInfoMessage.screenSharingFlg)
                        {
                        // Only a true flag is written here. Within one pass, a later response
                        // reporting sharing off never clears a sharing-on value set earlier. A
                        // start message already held is kept unless a later response brings a
                        // non-null one.
                        wkHttpTeacherInfoDto.screenShareFlg = httpTeacherInfoMessage.screenSharingFlg;
                        if (httpTeacherInfoMessage.startScreenShareMessage != null) {
                            wkHttpTeacherInfoDto.startScreenShareMessage = httpTeacherInfoMessage.startScreenShareMessage;
                        }
                    }

                }
             }
                // This runs for every matching response in both branches. A monitoring start
                // message is replayed on the endpoint that returned it and does not go into the
                // merged result.
                if (httpTeacherInfoMessage.monitoringFlg && httpTeacherInfoMessage.startMonitoringMessage != null)
                {
                launcherClientEndpoint.onMessageImpl(null, httpTeacherInfoMessage.startMonitoringMessage);
            }
                    // The method returns the same DTO instance it was given, after changing it in
                    // place.
                    return wkHttpTeacherInfoDto;
            }

        /// <summary>
        /// This forwards message to the given server's url as the single parameter named message,
        /// using a blocking GET with the configured timeout. The response is discarded and any
        /// failure is swallowed, so callers learn nothing about delivery.
        /// </summary>
        public void sendHttp(LauncherClientEndpoint launcherClientEndpoint, String url ,String message)
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("message", message);
            try
            {
                WebRequestUtil.callWeb(GarroniaWebUrlUtil.createUrl(launcherClientEndpoint, url), paramDic, WebRequestUtil.HttpMethodEnum.GET, Settings.Default.WebRequestTimeOut, false);
            }
            catch
            {
                //開いていなかったらそのまま無視する。
            }
        }

        /// <summary>
        /// 時間の変更とBoolのフラグ操作。
        /// 先生情報の時間が保持している情報の時間より、後ならば、先生情報のフラグをクライアントにを通す
        /// </summary>
        /// <param name="sendFlg"></param>
        /// <param name="sendChangeTime">先生の情報</param>
        /// <param name="myFlg"></param>
        /// <param name="myChangeTime">クライアントにもっている情報</param>
        /// <returns></returns>
        private bool checkChangeTimeAndFlg(bool sendFlg, decimal sendChangeTime, bool myFlg, decimal myChangeTime)
        {
            var changeFlg = false;
            // Times are compared only when the flags differ, and equal flags return false. For
            // example, sent true at 500 against held false at 400 gives true, but a held time of
            // 500 gives false because the comparison is strict.
            if (sendFlg != myFlg)
            {
                changeFlg = checkChangeTime(sendChangeTime, myChangeTime);
            }
            return changeFlg;
        }

        /// <summary>
        /// 時間の変更。
        /// 先生情報の時間が保持している情報の時間より、後ならば、先生情報のフラグをクライアントにを通す
        /// </summary>
        /// <param name="sendChangeTime">先生の情報</param>
        /// <param name="myChangeTime">クライアントにもっている情報</param>
        /// <returns></returns>
        private bool checkChangeTime(decimal sendChangeTime, decimal myChangeTime)
        {
            // Only a strictly later time counts, so equal times mean no change.
            return sendChangeTime > myChangeTime;
        }
    }
}
