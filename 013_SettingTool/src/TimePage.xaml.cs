/*
 * Shows the server's clock and flags a difference of a minute or more from the local clock. On
 * load, the page fetches the server time through a modal connection dialog. A TickTimer then calls
 * Tick, which advances the stored time by one second per call and queues UpdateView on the page's
 * dispatcher. The close, back and next handlers stop the timer before the page is left. When the
 * server is used for PKG and has an address, the page also shows a link to its management page on
 * port 8580.
 */
using SettingTool.Dto;
using SettingTool.Dto.Check;
using SettingTool.Logic;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace SettingTool
{
    /// <summary>
    /// TimePage.xaml の相互作用ロジック
    /// </summary>
    public partial class TimePage : Page
    {
        /// <summary>
        /// 日時プロパティ表示形式
        /// </summary>
        private const String DATETIME_FORMAT = "yyyy年M月d日\r\nHH:mm:ss";

        /// <summary>
        /// 定期ロジック
        /// </summary>
        private TickTimer Timer { get; set; }

        /// <summary>
        /// サーバー日時
        /// </summary>
        private DateTime? ServerDateTime { get; set; }

        /// <summary>
        /// サーバー日時(現在時間)
        /// </summary>
        private DateTime? ServerNowDateTime { get; set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TimePage()
        {
            InitializeComponent();

            // The link is built only when an address exists, so the Uri is never made from an
            // empty address.
            if ((App.CurrentSettingToolDto.ServerUse == SettingToolDto.SERVER_USE.PKG) &&
                (!String.IsNullOrEmpty(App.CurrentSettingToolDto.ServerAddress)))
            {
                // 帳票印刷PG＆サーバーIPアドレスが設定ある場合

                // サーバー管理画面URLを設定する
                StringBuilder url = new StringBuilder();
                url.Append(App.CurrentSettingToolDto.GetServerAddressFullString());
                url.Append(":8580/");
                lnkServerManagePage.NavigateUri = new Uri(url.ToString());

                // サーバー管理画面URLを表示する
                txtServerManagePage.Visibility = Visibility.Visible;
            }
            else
            {
                // サーバー管理画面URLを表示しない
                txtServerManagePage.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// [ハンドラ] ページ読み込み時
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // サーバー時間を取得する
            ServerDateTime = GetServerTime();

            // 定期ロジック開始
            Timer = new TickTimer(Tick, 1000);
            // ServerDateTime is set before the timer starts so the first Tick sees it. UpdateView
            // also runs directly afterwards, so the time or the error text appears without waiting
            // for a tick.
            Timer.Start(null);

            // 画面設定
            UpdateView();
        }

        /// <summary>
        /// [ハンドラ] 終了ボタンクリック時
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // 確認画面を表示する
            MessageWindow msg = new MessageWindow(MessageWindow.ICON_TYPE.CONFIRM, Properties.Resources.confirm_exit);
            msg.Owner = Window.GetWindow(this);
            // ShowDialog blocks until the user answers, so Status is read only after the dialog
            // closes.
            msg.ShowDialog();

            // [キャンセル]ボタン押下された場合、処理しない
            if (msg.Status == MessageWindow.STATUS.CANCEL)
            {
                return;
            }

            Timer.Stop();
            Window.GetWindow(this).Close();
            return;
        }

        /// <summary>
        /// [ハンドラ] 戻るボタンクリック時
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // 定期ロジック停止
            Timer.Stop();

            // ライセンス入力画面へ
            this.NavigationService.Navigate(new LicenseCodePage());
        }

        /// <summary>
        /// [ハンドラ] 決定ボタンクリック時
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // 定期ロジック停止
            Timer.Stop();

            // 設定チェック画面へ
            this.NavigationService.Navigate(new SettingCheckPage());
        }

        /// <summary>
        /// [ハンドラ] リンクボタンクリック時
        /// </summary>
        private void lnkServerManagePage_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // リンク先を起動する
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
            // Marking the event handled keeps the navigation window from navigating itself to the
            // URL, so the link opens through Process.Start outside the app instead.
            e.Handled = true;
        }
        /// <summary>
        /// サーバー時間を取得する
        /// </summary>
        /// <returns>サーバー時間(取得できない場合、null)</returns>
        private DateTime? GetServerTime()
        {
            // 接続中画面
            ConnectCheckWindow connectCheck = new ConnectCheckWindow(ConnectCheckWindow.CHECK_TYPE.SERVER_TIME);
            connectCheck.Owner = Window.GetWindow(this);
            // The dialog performs the server-time request and blocks the page until it closes.
            connectCheck.ShowDialog();

            // サーバー時間を返す
            if (connectCheck.Status == ConnectCheckWindow.STATUS.OK)
            {
                // Only an OK status yields a time. Any other status returns null, which
                // UpdateView shows as the error text.
                return connectCheck.ServerTime;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 定期ロジック
        /// </summary>
        /// <param name="senderobje"></param>
        private void Tick(object senderobje)
        {
            // With no server time, nothing is advanced or redrawn, so the error view set on load
            // stays.
            if (ServerDateTime != null)
            {
                // サーバー時間を進める
                ServerDateTime = ServerDateTime.Value.AddSeconds(1);

                // 画面表示更新
                this.Dispatcher.BeginInvoke(
                    new ThreadStart(() =>
                    {
                        // Controls may only be touched on their dispatcher thread, so the redraw
                        // is queued through BeginInvoke rather than run inside Tick.
                        UpdateView();
                    }));
            }
        }

        /// <summary>
        /// 画面表示更新
        /// </summary>
        private void UpdateView()
        {
            if (ServerDateTime == null)
            {
                // システムエラー
                txtServerDateTime.Visibility = Visibility.Hidden;
                txtServerError.Visibility = Visibility.Visible;
                // The management link is hidden along with the clock, which overrides the
                // constructor's choice when no server time was obtained.
                txtServerManagePage.Visibility = Visibility.Hidden;

                // 時刻差異情報を非表示
                txtOutTime.Visibility = Visibility.Hidden;
                txtInTime.Visibility = Visibility.Hidden;
            }
            else
            {
                // システムエラー
                txtServerDateTime.Visibility = Visibility.Visible;
                txtServerError.Visibility = Visibility.Hidden;

                // 差異情報
                TimeSpan diff = DateTime.Now - ServerDateTime.Value;
                txtServerDateTime.Text = ServerDateTime.Value.ToString(DATETIME_FORMAT);
                // diff is local time minus server time. Local 10:01:30 against server 10:00:00
                // gives +90 s, shown as "90秒" and "進んでいます", and −75.4 s gives "75秒" and "遅れています".
                // A difference of 59.9 s either way counts as in time, while exactly 60 s is
                // flagged.
                if (Math.Abs(diff.TotalSeconds) >= 60)
                {
                    // OUT表示
                    txtInTime.Visibility = Visibility.Hidden;
                    txtOutTime.Visibility = Visibility.Visible;
                    lblOutTime.Content = Math.Round(Math.Abs(diff.TotalSeconds)) + "秒";
                    lblOutTimeMessage.Content = diff.TotalSeconds > 0 ? "進んでいます" : "遅れています";
                }
                else
                {
                    // 時刻差異情報を非表示
                    txtOutTime.Visibility = Visibility.Hidden;
                    txtInTime.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
