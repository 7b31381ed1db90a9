/*
 * Polls the server in an endless BackgroundWorker loop and mirrors an online flag into the main
 * window. Init builds the one instance, and its constructor starts the loop. Each pass waits a
 * second, sends the flag to the server and raises progress so the window and its page script
 * update. Only while offline does a pass probe the heartbeat address to set the flag back to
 * online. Other code changes the flag with SetOnline, and the next pass reports it.
 */
using OkuLink.Base;
using System;
using System.ComponentModel;
using System.Threading;

namespace OkuLink.Utility
{
    class OfflineManager
    {
        private static OfflineManager _this;
        /// <summary>
        /// Later calls return the existing instance and ignore their window argument; GetInstance
        /// returns null until this has run once.
        /// </summary>
        public static OfflineManager Init(MainWindow mainWindow)
        {
            if (_this == null)
            {
                _this = new OfflineManager(mainWindow);
            }

            return _this;
        }

        public static OfflineManager GetInstance()
        {
            return _this;
        }

        private string heartBeatUrl;
        private string setOnlineUrl;
        private MainWindow mainWindow;

        private Boolean isOnline = true;

        private BackgroundWorker worker = new BackgroundWorker();

        private OfflineManager(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;

            // BackgroundWorkerプロパティ設定
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;

            // Backgroundで実施する内容を記入
            worker.DoWork += new DoWorkEventHandler(Worker_DoWork);

            // Backgroundの処理の途中で、メソッドを実行
            worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);

            // Background処理終了時に、メソッドを実行
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);

            // 疎通用URL取得
            OkuLinkSettings.RemoteServerAddress();
            heartBeatUrl = OkuLinkSettings.RemoteServerAddress("sync/time/dummy");
            setOnlineUrl = OkuLinkSettings.ServerAddress("sync/setOffline");

            // サーバーへ疎通
            worker.RunWorkerAsync();
        }

        void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(1000);

            // The query carries the inverse of the flag, so while online the request ends in
            // ?offline=False.
            string url = setOnlineUrl + "?offline=" + (!isOnline).ToString();
            NetUtil.RequestServer(url, null);
            worker.ReportProgress(0);

            if (isOnline == true)
            {
                return;
            }

            // Any exception from the heartbeat request counts as offline; a successful request
            // sets online, which the next pass reports.
            try
            {
                NetUtil.RequestServer(heartBeatUrl, null);
                isOnline = true;
            }
            catch (Exception)
            {
                isOnline = false;
            }
        }

        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Restarting here keeps the loop alive; an exception escaping Worker_DoWork also ends
            // up here, and the loop starts again.
            worker.RunWorkerAsync();
        }

        void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Raised through the synchronization context captured when the worker was started, so
            // these window calls run on the UI thread when Init is called from it.
            mainWindow.SetOnlineStatus(isOnline.ToString());
            if (OfflineManager.GetInstance().IsOnline())
            {
                mainWindow.InvokeScript("$.DotNet.setOffline(false)");
            }
            else
            {
                mainWindow.InvokeScript("$.DotNet.setOffline(true)");
            }
        }

        public void SetOnline(Boolean isOnline)
        {
            this.isOnline = isOnline;
        }

        public Boolean IsOnline()
        {
            return isOnline;
        }
    }
}
