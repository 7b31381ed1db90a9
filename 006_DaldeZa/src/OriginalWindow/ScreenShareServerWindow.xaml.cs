/*
 * Shows an always-on-top, draggable icon that starts or stops sharing this user's screen with the
 * class. A click that is not the end of a drag calls startScreenShare, which asks for
 * confirmation, checks preconditions and creates a ScreenShareServerEndpoint. It then sends a
 * start message carrying that endpoint's port: to every connection if the user is a teacher,
 * otherwise over HTTP to the first open teacher connection. Okulink is also told the new state.
 * endScreenShare undoes this. Both methods share startingFlg and a three-second buttonEnabledFlg
 * gate. changeStatus and lockScreenShareChange are called from outside to update visibility and
 * the icon, and changeStatus also ends a share when the connection is lost or sharing is locked.
 */
using MessageDialog;
using DaldeZa.Common.Constants.Enum;
using DaldeZa.Common.Util;
using DaldeZa.Message;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using DaldeZa.Endpoint;

namespace DaldeZa.OriginalWindow
{
    /// <summary>
    /// ScreenShareServerWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ScreenShareServerWindow : Window
    {
        /// <summary>
        /// Null until a share starts. startScreenShare creates it, and endScreenShare stops it and
        /// sets it back to null.
        /// </summary>
        private ScreenShareServerEndpoint screenShareServerEndpoint;

        public int getScreenShareServerEndpointPortNo()
        {
            // Returns -1 when no share is running. Otherwise it returns the port the endpoint
            // listens on, which is the same port sent in the start message.
            int portNo = -1;
            if (this.screenShareServerEndpoint != null)
            {
                portNo = this.screenShareServerEndpoint.getPort();
            }
            return portNo;
        }

        /// <summary>
        /// ログイン状態や接続状態に応じて表示を切り替える処理
        /// </summary>
        public void changeStatus()
        {
            // Dispatcher.Invoke runs the body synchronously on the UI thread, so callers on other
            // threads can safely touch Visibility and show dialogs.
            this.Dispatcher.Invoke((Action)(() =>
            {
                // When nobody is logged in, nothing is changed and the window keeps its current
                // visibility.
                if (App.loginFlg)
                {
                    this.Topmost = true;
                    if (App.loginUser.isTeacher())
                    {
                        // For a teacher while Okulink is operating, the window is shown only if
                        // monitoring was started from Okulink. Otherwise it follows
                        // launcherUseFlg.
                        if (App.okulinkOperatingFlg)
                        {
                            if (App.monitoringStartedFromOkulinkFlg)
                            {
                                this.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                this.Visibility = Visibility.Hidden;
                            }
                        }
                        else
                        {
                            if (App.launcherUseFlg)
                            {
                                this.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                this.Visibility = Visibility.Hidden;
                            }
                        }

                        // A teacher's share is ended only by going offline. No connection to
                        // anyone else is required.
                        if (!NetworkUtil.isOnline())
                        {
                            if (this.isScreenSharingFlg)
                            {
                                // endScreenShare can return early (no share started, or inside the
                                // three-second gate), but the dialog below is still shown.
                                this.endScreenShare();
                                new MessageWindow("オフラインになりました。画面共有を終了します。").ShowDialog();
                            }
                        }
                    }
                    else
                    {
                        // A non-teacher is always hidden while Okulink is operating.
                        if (App.okulinkOperatingFlg)
                        {
                            this.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            if (App.launcherUseFlg)
                            {
                                this.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                this.Visibility = Visibility.Hidden;
                            }
                        }

                        // Offline or no open launcher connection is checked first, so its message
                        // wins over the lock message. The lock check is reached only while
                        // connected.
                        if (!NetworkUtil.isOnline() || !App.launcherClientEndpointHolder.existsOpendConnection())
                        {
                            if (this.isScreenSharingFlg)
                            {
                                this.endScreenShare();
                                new MessageWindow("先生との接続が切れました。画面共有を終了します。").ShowDialog();
                            }
                        }
                        else if (App.lockScreenShareFlg || App.lockShowLauncherFlg)
                        {
                            if (this.isScreenSharingFlg)
                            {
                                this.endScreenShare();
                                new MessageWindow("画面共有がロックされました。画面共有を終了します。").ShowDialog();
                            }
                        }
                    }
                }
            }));
        }

        // 画面共有しているフラグ
        public bool isScreenSharingFlg = false;

        // 画面共有を開始した時間
        private long screenShareStartTime = 0;

        /// <summary>
        /// Window-relative point where the press began. PreviewMouseMove measures against it to
        /// decide whether a drag has started.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Set when a drag starts and reset on every icon mouse-up, so releasing after a drag does
        /// not toggle sharing.
        /// </summary>
        private bool isDragging = false;

        /// <summary>
        /// Lets mouse-down record only one start point per press. Mouse-up runs the release logic
        /// only when this is set.
        /// </summary>
        private bool isPress = false;

        /// <summary>
        /// Cleared by startScreenShare or endScreenShare and restored by a timer after three
        /// seconds. While it is false, both methods return at once, so a stop within three seconds
        /// of a start is ignored.
        /// </summary>
        private bool buttonEnabledFlg = true;

        /// <summary>
        /// Set only after a start succeeds. endScreenShare does nothing unless it is set, and
        /// startScreenShare does nothing while it is set.
        /// </summary>
        private bool startingFlg = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ScreenShareServerWindow()
        {
            this.InitializeComponent();
            this.Topmost = true;
            this.ShowInTaskbar = false;
            // Centres the window horizontally at the top edge. For example, a 1920-wide screen and
            // a Width of 200 give Left = 860.
            this.Left = (ScreenUtil.getScreenWidth() - this.Width) / 2;
            // The subscription below ends any running share whenever App raises
            // onChangeSelectedClass.
            this.Top = 0;

            // 授業が変更されたときのイベントハンドラ
            App.onChangeSelectedClass += new EventHandler(onChangeSelectedClass);

        }

        private void onChangeSelectedClass(object sender, EventArgs args)
        {
            // Harmless when no share is running, because endScreenShare returns while startingFlg
            // is false.
            this.endScreenShare();
        }

        // 左ボタンを押したままマウスが動いた場合、アイコンを移動する
        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // 現在の位置情報を取得する
            Point pos = e.GetPosition(this);

            // マウスのボタンが押された時の位置から
            // 水平・垂直のどちらかにシステムの最小ドラッグ距離を超えて動いた場合、ドラッグ開始とする
            if (e.LeftButton == MouseButtonState.Pressed &&
                (Math.Abs(pos.X - this._startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                 Math.Abs(pos.Y - this._startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
               )
            {
                // ドラッグ＆ドロップ時のエフェクトを設定
                DropShadowEffect shadowEffect = (DropShadowEffect)this.FindResource("movingEffect");
                MainPanel.Effect = shadowEffect;

                isDragging = true;
                // DragMove returns when the button is released. isDragging stays true so the
                // icon's mouse-up that follows skips the share toggle.
                DragMove();
            }
        }

        // プレビューマウスが押された時のイベントハンドラ
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Repeated mouse-downs before a mouse-up do not move the start point.
            if (!this.isPress)
            {
                this.isPress = true;
                this._startPoint = e.GetPosition(this);
            }
        }

        // プレビューマウスタッチされた場合
        private void Window_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Touch overwrites the start point unconditionally, unlike mouse-down.
            this.isPress = true;
            this._startPoint = e.GetTouchPoint(this).Position;
        }
        // プレビューマウスタッチが離された場合
        private void Window_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            this.isPress = false;
            Window_MouseUp_TouchUp();
        }

        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Once a touch-up has already cleared isPress, a following mouse-up does not run the
            // release logic a second time.
            if (this.isPress)
            {
                this.isPress = false;
                Window_MouseUp_TouchUp();
            }
        }
        // マウスが離れた場合かタッチが離れた場合
        private void Window_MouseUp_TouchUp()
        {
            // ドラッグ＆ドロップのエフェクトを通常時のエフェクトに変更
            DropShadowEffect shadowEffect = (DropShadowEffect)this.FindResource("nomalEffect");
            MainPanel.Effect = shadowEffect;
            // Both mouse and touch releases restore the normal shadow and then pull the icon back
            // inside the screen.
            returnToScreen();
        }

        // 画面枠内に戻す
        private void returnToScreen()
        {
            // Bounds use the icon's size, not the window's.
            double iconHeight = this.TopIcon.Height;
            double iconWidth = this.TopIcon.Width;

            Point retPoint = new Point();

            // The window moves only when the helper returns true along with a corrected point.
            // Otherwise it stays where it was dropped.
            if (DaldeZa.Common.Util.ScreenUtil.getReturnToScreenPoint(this.Top, (this.Top + iconHeight), this.Left, (this.Left + iconWidth), out retPoint))
            {
                this.Top = retPoint.Y;
                this.Left = retPoint.X;
            }

        }

        private void TopIcon_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release that does not end a drag toggles sharing, based on isScreenSharingFlg.
            if (!isDragging)
            {
                if (!this.isScreenSharingFlg)
                {
                    this.startScreenShare();
                }
                else
                {
                    this.endScreenShare();
                }
            }
            isDragging = false;
        }

        // 画面共有を開始する前に送信開始するとき
        public event EventHandler onPreStartScreenShare = delegate { };

        // 画面共有が開始されたときのイベントハンドラ
        public event EventHandler onStartScreenShare = delegate { };

        /// <summary>
        /// 画面を共有する処理
        /// </summary>
        public void startScreenShare()
        {

            this.Dispatcher.Invoke((Action)(() =>
            {
                // Ignores a new start while a share is already running.
                if (startingFlg) { return; }
                // The first call takes the gate and arms the timer. A second call within three
                // seconds returns here.
                if (this.buttonEnabledFlg)
                {
                    this.buttonEnabledFlg = false;

                    // ３秒後にボタンを再度有効にする
                    Timer timer = null;

                    // The timer is declared null first so its own callback can reach it. The
                    // callback runs on a thread-pool thread, re-enables the gate, and stops the
                    // timer after the first tick, so the periodic timer fires only once.
                    timer = new Timer(delegate (object s)
                    {
                        this.buttonEnabledFlg = true;
                        timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    });

                    timer.Change(3 * 1000, 3 * 1000);
                }
                else
                {
                    return;
                }

                // The gate is already taken at this point, so after answering No, another attempt
                // within three seconds is ignored.
                MessageReturnEnum ret = new MessageWindow("クラス全員の画面にあなたの画面を共有します。\n本当に画面共有を開始しますか。", false, false, true, true).ShowDialog();

                if (ret == MessageReturnEnum.No)
                {
                    return;
                }


                // Checks run in order, and only the first failing one shows its message. Nothing
                // is started and startingFlg stays false.
                if (App.selectedClass == null)
                {
                    new MessageWindow("クラスが選択されていないと、画面共有できません。").ShowDialog();
                }
                else if (!NetworkUtil.isOnline())
                {
                    new MessageWindow("オフラインで画面共有は利用できません。").ShowDialog();
                }
                else if (!App.loginUser.isTeacher() && !App.launcherClientEndpointHolder.existsOpendConnection())
                {
                    new MessageWindow("先生がログインしていないため画面共有は利用できません。").ShowDialog();
                }
                else if (App.isScreenSharingClientFlg)
                {
                    new MessageWindow("他の人から画面共有を受けているため画面共有は利用できません。").ShowDialog();
                }
                else if (!App.loginUser.isTeacher() && (App.lockScreenShareFlg || App.lockShowLauncherFlg))
                {
                    new MessageWindow("画面共有がロックされました。画面共有を終了します。").ShowDialog();
                }
                else
                {

                    LogUtil.getLogger().Info("画面共有_開始");

                    this.TopIcon.Fill = (ImageBrush)this.FindResource("icon_share_in");

                    // Listeners are notified before the endpoint exists and before any message is
                    // sent.
                    onPreStartScreenShare.Invoke(this, new EventArgs());

                    if (App.isMonitoring)
                    {
                        // While monitoring, the UI thread is blocked for one second before the
                        // endpoint is created.
                        Thread.Sleep(1000);
                    }

                    // The new endpoint's port is put into the start message below.
                    this.screenShareServerEndpoint = new ScreenShareServerEndpoint();
                    App.isScreenSharing = true;

                    // The start ticks are kept for the usage log written in endScreenShare.
                    this.screenShareStartTime = System.DateTime.Now.Ticks;

                    // 画面共有開始のメッセージを送信
                    App.lastStartScreenShareMessage = new StartScreenShareMessage(NetworkUtil.getMyIPAddress().ToString(),
                                                                                    screenShareServerEndpoint.getPort(),
                                                                                    App.loginUser.userId,
                                                                                    App.loginUser.userName,
                                                                                    App.currentOpeningBoardId).toJson();

                    // The JSON is also kept in App.lastStartScreenShareMessage. A teacher
                    // broadcasts it, while anyone else posts it to the teacher-server URL through
                    // the first open client connection.
                    if (App.loginUser.isTeacher())
                    {
                        App.launcherServerEndpoint.sendToAll(
                                App.lastStartScreenShareMessage);
                    }
                    else
                    {
                        // The precondition check above required an open connection for
                        // non-teachers, but only at the moment it ran.
                        LauncherClientEndpoint firstEndpoint = App.launcherClientEndpointHolder.getFirstOpenedClientEndpoint();

                        App.launcherWebClient.sendHttp(firstEndpoint, Properties.Resources.TEACHER_SERVER_SEND_MESSAGE_URL, App.lastStartScreenShareMessage);

                    }

                    // Okulinkにメッセージ送信
                    App.launcherServerEndpoint.sendToOkulink(new OkuLauncherStateInfoMessage(App.isScreenSharing, App.lockDisplayFlg, App.lockScreenShareFlg, App.lockShowLauncherFlg).toJson());

                    // The flags are set only after the messages are sent. startingFlg is set last,
                    // which allows endScreenShare to run.
                    this.isScreenSharingFlg = true;

                    onStartScreenShare.Invoke(this, new EventArgs());

                    startingFlg = true;
                }
            }));
        }

        // 画面共有が終了されたときのイベントハンドラ
        public event EventHandler onEndScreenShare = delegate { };


        /// <summary>
        /// 画面共有を終了する処理
        /// </summary>
        public void endScreenShare()
        {
            // Does nothing unless a start completed, so repeated end calls are harmless.
            if (!startingFlg) { return; }

            // Uses the same three-second gate as startScreenShare. An end call while the gate is
            // closed returns without stopping anything.
            if (this.buttonEnabledFlg)
            {
                this.buttonEnabledFlg = false;

                // ３秒後にボタンを再度有効にする
                Timer timer = null;

                timer = new Timer(delegate (object s)
                {
                    this.buttonEnabledFlg = true;
                    timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                });

                timer.Change(3 * 1000, 3 * 1000);
            }
            else
            {
                return;
            }

            LogUtil.getLogger().Info("画面共有_終了");

            // Only the icon change is marshalled to the UI thread. The rest of the method runs on
            // the caller's thread.
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.TopIcon.Fill = (ImageBrush)this.FindResource("icon_share");
            }));

            // The stored start message is cleared only when App.isScreenSharingServerFlg is false.
            if (!App.isScreenSharingServerFlg)
            {
                App.lastStartScreenShareMessage = null;
            }

            // 画面共有終了のメッセージを送信
            App.launcherServerEndpoint.sendToAll(
                    new StopScreenShareMessage().toJson());

            // サーバを停止する
            if (this.screenShareServerEndpoint != null)
            {
                // Setting the field to null makes getScreenShareServerEndpointPortNo return -1 and
                // keeps Window_Closed from stopping it again.
                this.screenShareServerEndpoint.stop();
                this.screenShareServerEndpoint = null;
            }

            // App.isScreenSharing is cleared before the Okulink state message is built, so that
            // message reports false.
            App.isScreenSharing = false;

            // Okulinkにメッセージ送信
            App.launcherServerEndpoint.sendToOkulink(new OkuLauncherStateInfoMessage(App.isScreenSharing, App.lockDisplayFlg, App.lockScreenShareFlg, App.lockShowLauncherFlg).toJson());
            this.isScreenSharingFlg = false;

            onEndScreenShare.Invoke(this, new EventArgs());

            // startingFlg is cleared last. The usage log then records the start and end ticks.
            startingFlg = false;

            // ログ情報の送信
            GarroniaLogLogic.saveUseOkuLinkFunctionLog("share01", this.screenShareStartTime, System.DateTime.Now.Ticks);
        }


        /// <summary>
        /// ロック状態が変わったら呼ばれる処理
        /// </summary>
        public void lockScreenShareChange()
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                // Either lock flag disables the icon. Only when both are clear is it re-enabled
                // with the normal image.
                if (App.lockScreenShareFlg || App.lockShowLauncherFlg)
                {
                    this.TopIcon.Fill = (ImageBrush)this.FindResource("icon_share_disabled");
                    this.TopIcon.IsEnabled = false;
                }
                else
                {
                    this.TopIcon.Fill = (ImageBrush)this.FindResource("icon_share");
                    this.TopIcon.IsEnabled = true;
                }

                // MessageWindowが表示されている場合は、前面に表示する
                MessageWindow messageWindow = Enumerable.FirstOrDefault(Enumerable.OfType<MessageWindow>(Application.Current.Windows));
                // Brings an existing MessageWindow forward so this topmost window does not cover
                // it.
                if (null != messageWindow)
                {
                    messageWindow.bringForground();
                }
            }));
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            // Stops the endpoint if a share is running, but sends no stop message, and then closes
            // App._topMenuWindow.
            if (this.screenShareServerEndpoint != null)
            {
                this.screenShareServerEndpoint.stop();
            }

            // ランチャーウインドウを終了する
            App._topMenuWindow.Close();
        }
    }
}
