using DaldeZa.Common.Util;
using DaldeZa.Endpoint;
using DaldeZa.Message;
using DaldeZa.UserEventArgs;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DaldeZa.OriginalWindow
{
    /// <summary>
    /// 画面共有の閲覧画面（共有されている画面を表示する）
    /// </summary>
    public partial class ScreenShareClientWindow : Window
    {
        /// <summary>表示中の閲覧画面（1つだけ）</summary>
        private static ScreenShareClientWindow viewWindow = null;

        private ScreenShareClientEndpoint screenShareClientEndpoint;

        private Image[,] cellImages = new Image[ScreenShareServerEndpoint.CELL_ROWS, ScreenShareServerEndpoint.CELL_COLS];

        /// <summary>
        /// 画面共有の閲覧を開始する。自分が共有中・閲覧中、または自分の共有の開始メッセージのときは何もしない
        /// </summary>
        /// <returns>閲覧を開始したらtrue</returns>
        public static bool startView(string startScreenShareMessageJson)
        {
            StartScreenShareMessage startScreenShareMessage = JsonConvert.DeserializeObject<StartScreenShareMessage>(startScreenShareMessageJson);
            if (App.isScreenSharing || App.isScreenSharingClientFlg || App.loginUser.userId.Equals(startScreenShareMessage.userInfo.userId))
            {
                return false;
            }
            LogUtil.getLogger().Info("画面共有_閲覧開始");
            App.isScreenSharingClientFlg = true;
            App.lastStartScreenShareMessage = startScreenShareMessageJson;
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                viewWindow = new ScreenShareClientWindow(startScreenShareMessage);
                viewWindow.Show();
            }));
            return true;
        }

        /// <summary>
        /// 画面共有の閲覧を終了する
        /// </summary>
        public static void endView()
        {
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (viewWindow != null)
                {
                    viewWindow.Close();
                }
            }));
        }

        public ScreenShareClientWindow(StartScreenShareMessage startScreenShareMessage)
        {
            InitializeComponent();
            SharerName.Text = startScreenShareMessage.userInfo.userName;
            for (int row = 0; row < ScreenShareServerEndpoint.CELL_ROWS; row++)
            {
                CellGrid.RowDefinitions.Add(new RowDefinition());
            }
            for (int col = 0; col < ScreenShareServerEndpoint.CELL_COLS; col++)
            {
                CellGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            for (int row = 0; row < ScreenShareServerEndpoint.CELL_ROWS; row++)
            {
                for (int col = 0; col < ScreenShareServerEndpoint.CELL_COLS; col++)
                {
                    Image image = new Image() { Stretch = System.Windows.Media.Stretch.Fill };
                    Grid.SetRow(image, row);
                    Grid.SetColumn(image, col);
                    CellGrid.Children.Add(image);
                    cellImages[row, col] = image;
                }
            }
            screenShareClientEndpoint = new ScreenShareClientEndpoint(startScreenShareMessage.wsServerInfo.ipAddress, startScreenShareMessage.wsServerInfo.portNo);
            screenShareClientEndpoint.displaySizeReceived += onDisplaySizeReceived;
            screenShareClientEndpoint.screenShareDataReceived += onScreenShareDataReceived;
            // 共有する側が終了したら閉じる
            screenShareClientEndpoint.onCloseEvent += (s, e) => Dispatcher.BeginInvoke((Action)(() => Close()));
        }

        private void onDisplaySizeReceived(object sender, DisplaySizeReceivedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                CellGrid.Width = e.width;
                CellGrid.Height = e.height;
                foreach (Image image in cellImages)
                {
                    image.Source = null;
                }
            }));
        }

        private void onScreenShareDataReceived(object sender, ScreenShareDataReceivedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                cellImages[e.row, e.col].Source = e.cellDisplayImage;
            }));
        }

        /// <summary>
        /// 閲覧を終える。児童の共有を中継していた教師は、他の児童にも終了を伝える
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            LogUtil.getLogger().Info("画面共有_閲覧終了");
            viewWindow = null;
            screenShareClientEndpoint.close();
            App.isScreenSharingClientFlg = false;
            if (!App.isScreenSharing)
            {
                App.lastStartScreenShareMessage = null;
            }
            if (App.isScreenSharingServerFlg)
            {
                App.isScreenSharingServerFlg = false;
                App.launcherServerEndpoint.sendToAll(new StopScreenShareMessage().toJson());
            }
        }
    }
}
