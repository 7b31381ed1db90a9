/*
 * Runs one connection check against the configured server on a background thread while this modal
 * dialog is shown. It reports the outcome through Status, and for the time check through
 * ServerTime, which the caller reads after ShowDialog returns. The constructor picks the worker
 * body from the check type, Window_Loaded starts it, and ConnectCheckFinish closes the dialog when
 * it ends. The cancel and close buttons abort the request held in ConnectCheckRequest, set CANCEL
 * and close the dialog. Each worker body sets NG first, so any exception it swallows leaves NG as
 * the result.
 */
using log4net;
using SettingTool.Dto;
using SettingTool.Properties;
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Net;
using System.IO;
using System.Globalization;
using Microsoft.Win32;

namespace SettingTool
{
    /// <summary>
    /// ConnectCheckWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ConnectCheckWindow : Window
    {
        private static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Selects the worker body and the message text in the constructor. SERVER_ADDRESS and
        /// SERVER_TIME both run the same time request and differ only in the text shown.
        /// </summary>
        public enum CHECK_TYPE
        {
            SERVER_ADDRESS,
            SERVER_TIME,
            LICENSE_CODE
        }

        /// <summary>
        /// Result read by the caller after ShowDialog. OK means success, NG a failed or unparseable
        /// request, LISENCE_NG a license code the server answered but did not accept, and CANCEL a
        /// check the user stopped.
        /// </summary>
        public enum STATUS
        {
            OK,
            NG,
            LISENCE_NG,
            CANCEL
        }

        #region プロパティ
        /// <summary>
        /// Written from the worker thread by the check methods and from the UI thread by the button
        /// handlers, so callers read it only after ShowDialog has returned.
        /// </summary>
        public STATUS Status
        {
            get;
            set;
        }

        private BackgroundWorker ConnectCheckWorker
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the request being sent so that the UI-thread button handlers can Abort it; it
        /// stays null until the worker creates it.
        /// </summary>
        private HttpWebRequest ConnectCheckRequest
        {
            get;
            set;
        }

        /// <summary>
        /// Filled by the time check through TryParseExact. When parsing fails it holds
        /// DateTime.MinValue, so it is meaningful only when Status is OK.
        /// </summary>
        public DateTime ServerTime;
        #endregion プロパティ

        #region コンストラクタ
        public ConnectCheckWindow(CHECK_TYPE checkType)
        {
            InitializeComponent();

            switch (checkType)
            {
                case CHECK_TYPE.SERVER_ADDRESS:
                    txtMessage.Text = Properties.Resources.info_connecting;

                    // The worker is created here but not started; Window_Loaded starts it, so the
                    // check begins only once the dialog is on screen.
                    this.ConnectCheckWorker = new BackgroundWorker();
                    this.ConnectCheckWorker.DoWork += ServerAddressCheckStart;
                    this.ConnectCheckWorker.RunWorkerCompleted += ConnectCheckFinish;
                    this.ConnectCheckWorker.WorkerSupportsCancellation = true;
                    break;
                case CHECK_TYPE.SERVER_TIME:
                    txtMessage.Text = Properties.Resources.info_servertime;

                    this.ConnectCheckWorker = new BackgroundWorker();
                    this.ConnectCheckWorker.DoWork += ServerAddressCheckStart;
                    this.ConnectCheckWorker.RunWorkerCompleted += ConnectCheckFinish;
                    this.ConnectCheckWorker.WorkerSupportsCancellation = true;
                    break;
                case CHECK_TYPE.LICENSE_CODE:
                    txtMessage.Text = Properties.Resources.info_connecting;

                    this.ConnectCheckWorker = new BackgroundWorker();
                    this.ConnectCheckWorker.DoWork += LicenseCodeCheckStart;
                    this.ConnectCheckWorker.RunWorkerCompleted += ConnectCheckFinish;
                    this.ConnectCheckWorker.WorkerSupportsCancellation = true;
                    break;
            }
        }
        #endregion コンストラクタ

        #region イベントハンドラ
        /// <summary>
        /// Starting the worker here rather than in the constructor means ShowDialog is already
        /// blocking the caller while the check runs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ConnectCheckWorker.RunWorkerAsync();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Abort makes the pending GetResponse on the worker thread throw, which ends the
                // worker through its catch block. Any exception from Abort itself is ignored.
                if (ConnectCheckRequest != null)
                {
                    ConnectCheckRequest.Abort();
                }
            }
            catch (Exception) { }

            Status = STATUS.CANCEL;
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// Behaves exactly like btnClose_Click, so both buttons cancel the check the same way.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ConnectCheckRequest != null)
                {
                    ConnectCheckRequest.Abort();
                }
            }
            catch (Exception) { }

            Status = STATUS.CANCEL;
            Window.GetWindow(this).Close();
        }

        private void ServerAddressCheckStart(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Set first so that every early exit leaves NG as the result, whether it is an
                // exception, a non-200 status or an unparseable body.
                Status = STATUS.NG;

                // 入力画面から遷移した場合、HTTPS証明書チェック中でプロセス停止してしまうため、強制待機させる
                Thread.Sleep(1000);

                StringBuilder serverUrl = new StringBuilder();
                serverUrl.Append(App.CurrentSettingToolDto.GetServerAddressFullString());
                // The response body is parsed below as a timestamp. Any body that does not match
                // the configured format leaves Status at NG.
                serverUrl.Append("/velvomex/sync/time/dummy");
                Logger.Debug("[ServerAddress]:" + serverUrl.ToString());

                ConnectCheckRequest = (HttpWebRequest)WebRequest.Create(serverUrl.ToString());
                // The setting is in seconds and Timeout takes milliseconds, so a setting of "10"
                // gives 10000. A non-numeric setting throws here and ends in NG through the catch.
                ConnectCheckRequest.Timeout = int.Parse(Settings.Default.ConnectCheckTimeout) * 1000;

                // Error statuses that GetResponse raises as a WebException skip this block and go
                // straight to the catch. The branch below sees only statuses that come back
                // without an exception.
                using (HttpWebResponse response = (HttpWebResponse)ConnectCheckRequest.GetResponse())
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        // 200以外は不具合とみなす
                        StringBuilder responseHeader = new StringBuilder();
                        responseHeader.Append("[StatusCode]:" + response.StatusCode + "\r\n");
                        foreach (var key in response.Headers.AllKeys)
                        {
                            responseHeader.Append("[" + key + "]:" + response.Headers.Get(key) + "\r\n");
                        }
                        Logger.Debug(responseHeader.ToString());
                    }
                    else
                    {
                        using (Stream dataStream = response.GetResponseStream())
                        {
                            StreamReader sr = new StreamReader(dataStream, Encoding.UTF8);
                            string responseString = sr.ReadToEnd();

                            Logger.Debug("[Response]:" + responseString);

                            // The parse is exact against the configured format in the current
                            // culture, so a body with extra whitespace or a different layout fails
                            // and Status stays NG.
                            if (DateTime.TryParseExact(responseString, Settings.Default.ServerTimeFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out this.ServerTime))
                            {
                                // レスポンスの日付が取得できれば接続確認、ステータス返却
                                Status = STATUS.OK;
                            }
                            sr.Close();
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                // Failures are logged at Debug level only, and the caller learns of them only
                // through Status remaining NG.
                Logger.Debug(exception.Message, exception);
            }
        }

        private void LicenseCodeCheckStart(object sender, DoWorkEventArgs e)
        {
            try
            {
                Status = STATUS.NG;

                // 入力画面から遷移した場合、HTTPS証明書チェック中でプロセス停止してしまうため、強制待機させる
                Thread.Sleep(1000);

                StringBuilder serverUrl = new StringBuilder();
                serverUrl.Append(App.CurrentSettingToolDto.GetServerAddressFullString());
                serverUrl.Append("/seed/start/");
                // This log line is written before the license code is appended, so it omits the
                // code. The final URL is the server address, then "/seed/start/", then the code.
                Logger.Debug("[ServerAddress]:" + serverUrl.ToString());
                serverUrl.Append(App.CurrentSettingToolDto.LicenseCode);

                ConnectCheckRequest = (HttpWebRequest)WebRequest.Create(serverUrl.ToString());
                ConnectCheckRequest.Timeout = int.Parse(Settings.Default.ConnectCheckTimeout) * 1000;
                // A User-Agent is set on this request only; the time check does not set one.
                ConnectCheckRequest.UserAgent = "SettingTool";

                using (HttpWebResponse response = (HttpWebResponse)ConnectCheckRequest.GetResponse())
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        // 200以外は不具合とみなす
                        StringBuilder responseHeader = new StringBuilder();
                        responseHeader.Append("[StatusCode]:" + response.StatusCode + "\r\n");
                        foreach (var key in response.Headers.AllKeys)
                        {
                            responseHeader.Append("[" + key + "]:" + response.Headers.Get(key) + "\r\n");
                        }
                        Logger.Debug(responseHeader.ToString());
                    }
                    else
                    {
                        using (Stream dataStream = response.GetResponseStream())
                        {

                            StreamReader sr = new StreamReader(dataStream, Encoding.UTF8);
                            string responseString = sr.ReadToEnd();

                            // Validity is judged by page content. A 200 answer whose body contains
                            // the logo path gives OK, and any other 200 body gives LISENCE_NG. A
                            // request that failed stays NG.
                            if (responseString.Contains("/seed/img/logo.png"))
                            {
                                // レスポンスにロゴ画像のパスが含まれていればライセンス有効とみなす
                                Status = STATUS.OK;
                            }
                            else
                            {
                                Status = STATUS.LISENCE_NG;
                            }

                            sr.Close();
                        }
                    }
                }

            }
            catch (Exception exception)
            {
                Logger.Debug(exception.Message, exception);
            }
        }

        /// <summary>
        /// RunWorkerCompleted runs on the UI thread because the worker was started from
        /// Window_Loaded, so closing the window here is allowed. By this point the worker has
        /// already set Status.
        /// </summary>
        private void ConnectCheckFinish(object sender, RunWorkerCompletedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
        #endregion イベントハンドラ

    }
}
