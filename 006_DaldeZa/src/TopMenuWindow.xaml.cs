using DaldeZa.Common.Util;
using DaldeZa.Logic;
using DaldeZa.OriginalWindow;
using System;
using System.Windows;

namespace DaldeZa
{
    /// <summary>
    /// ランチャーのメインウインドウ（閉じるとランチャーが終了する）
    /// </summary>
    public partial class TopMenuWindow : Window
    {
        /// <summary>電子黒板に投影中</summary>
        public bool _isDuringMirroring = false;

        /// <summary>投影中の電子黒板のAccessPointID(IPアドレス)</summary>
        public string _mirroringIPAddress;

        public TopMenuWindow()
        {
            InitializeComponent();
            Left = SystemParameters.WorkArea.Right - Width;
            Top = SystemParameters.WorkArea.Top;
        }

        /// <summary>
        /// ログイン後：教師にだけメニューを表示する（電子黒板は使う場合だけ）
        /// </summary>
        public void changeStatus()
        {
            Visibility = App.loginUser != null && App.loginUser.isTeacher() ? Visibility.Visible : Visibility.Hidden;
            btn_digitalBoard.Visibility = App.digitalBardUseFlg == "1" ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 電子黒板選択画面（投影中の場合は投影を終了する）
        /// </summary>
        private void btn_digitalBoard_Click(object sender, RoutedEventArgs e)
        {
            new DigitalBoardSelectWindow();
        }

        /// <summary>
        /// モニタリング画面（OkuLinkから開く場合と同じ）
        /// </summary>
        private void btn_monitoring_Click(object sender, RoutedEventArgs e)
        {
            App.showLiveMonitoringWindow();
        }

        /// <summary>
        /// 投影中であれば投影を終了する
        /// </summary>
        public void EndMirroringInLancherEnd()
        {
            if (_isDuringMirroring)
            {
                LogUtil.getLogger().Info("電子黒板の投影終了：" + _mirroringIPAddress);
                DigitalBoardMirroringLogic.EndMirroring(_mirroringIPAddress);
                _isDuringMirroring = false;
                _mirroringIPAddress = null;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            EndMirroringInLancherEnd();
            Application.Current.Shutdown();
        }
    }
}
