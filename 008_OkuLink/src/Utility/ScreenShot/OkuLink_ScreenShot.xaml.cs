/*
 * Shows a small always-on-top window at the top-right of the current screen, from which the user
 * takes a screenshot or cancels. A left-button press on the image arms a drag, and the next mouse
 * move drags the window and keeps it inside the screen. Any mouse move also marks the gesture as a
 * move, so the Shot and Cancel mouse-up handlers do nothing after one. A shot hides this window,
 * captures the primary screen's working area and passes the resized file to setpicture. It then
 * calls the cancel handler, which raises setpicture with cancel set, then screenshotend, and
 * closes the window.
 */
using log4net;
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace OkuLink.Utility.ScreenShot
{
    /// <summary>
    /// OkuLink_ScreenShot.xaml のロジック
    /// </summary>
    public partial class OkuLink_ScreenShot : Window
    {
        /// <summary>
        /// Passed as the source argument of every setpicture call made here.
        /// </summary>
        private static String SOURCE_SCREENSHOT = "SCREENSHOT";

        public delegate void ScreenShotEnd();
        public event ScreenShotEnd screenshotend;

        public delegate void SetPictureFileName(String filename, String source, bool cancel);
        /// <summary>
        /// Subscribers receive the captured file path, or String.Empty with cancel true.
        /// </summary>
        public event SetPictureFileName setpicture;

        private static ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const double hfHeightRatio = 0.112;
        // ボタンGridのWidth
        private const double buttonGridWidth = 220;

        /// <summary>
        /// Screen pixels divided by this give window units; set only by WindowSizeChange, which
        /// must run before the drag clamping uses it.
        /// </summary>
        private double zoom_ratio;
        // マウスがクリックされたかどうか
        private bool isButtonDown = false;
        // ドラッグで移動されたかどうか
        private bool isDragMoved = false;

        public OkuLink_ScreenShot()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.WindowSizeChange();
            this.Topmost = true;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
        }
        // ウィンドウのサイズ変更
        public void WindowSizeChange()
        {
            // メインウィンドウがあるスクリーンの情報を取得
            WinForms.Screen screen = Utility.GetCurrentScreen(this);

            // With zoom_ratio 1.25 the window becomes 333.6 by 64, and on a 1920-pixel-wide screen
            // Left is 1536 − 333.6 = 1202.4.
            zoom_ratio = Utility.GetZoomRatio();

            // Windowのサイズを変更
            Width = 417 / zoom_ratio;
            Height = 80 / zoom_ratio;

            // 当該画面の右上に表示
            this.Left = screen.Bounds.Width / zoom_ratio - this.Width;
            this.Top = 0;

            LOGGER.Debug(LogAssister.GetLogMessage("ウィンドウ初期表示設定Width:", this.Width));
            LOGGER.Debug(LogAssister.GetLogMessage("ウィンドウ初期表示設定Height:", this.Height));
            LOGGER.Debug(LogAssister.GetLogMessage("ウィンドウ初期表示設定Left:", this.Left));
        }
        // マウスが移動した時のイベントハンドラ
        private void Image_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Cleared right after this block, so only the first move after a press starts a drag.
            if (this.isButtonDown)
            {
                try
                {
                    // ドラッグ移動
                    WinForms.Screen screen = Utility.GetCurrentScreen(this);
                    // DragMove returns only when the button is released; it throws
                    // InvalidOperationException if the left button is no longer down, which the
                    // catch below ignores.
                    this.DragMove();

                    double win_top = this.Top;
                    double win_left = this.Left;
                    // ウィンドウがディスプレイの右側からはみ出ないことを確認
                    if (win_left > screen.Bounds.Width / zoom_ratio - this.Width)
                    {
                        // Clamps against the screen's width converted with zoom_ratio, so the
                        // right edge stays on screen.
                        this.Left = screen.Bounds.Width / zoom_ratio - this.Width;
                    }
                    else if (win_left < 0)
                    {
                        this.Left = 0;
                    }
                    // ウィンドウがディスプレイの下側からはみ出ないことを確認
                    if (win_top > screen.Bounds.Height / zoom_ratio - this.Height)
                    {
                        this.Top = screen.Bounds.Height / zoom_ratio - this.Height;
                    }
                    else if (win_top < 0)
                    {
                        this.Top = 0;
                    }
                }
                catch (InvalidOperationException) { }
            }
            this.isButtonDown = false;
            // Set on every move, even without a press; only Image_MouseDown clears it.
            this.isDragMoved = true;
        }
        // マウスボタンが押された時のイベントハンドラ
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LOGGER.Debug(LogAssister.GetLogMessage("Window_MouseDownイベント"));

            // Only a left-button press arms the drag.
            if (e.ButtonState != MouseButtonState.Pressed) return;
            if (e.ChangedButton != MouseButton.Left) return;
            // クリックされたことを取得
            this.isButtonDown = true;
            this.isDragMoved = false;
        }
        private void Cancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            LOGGER.Debug(LogAssister.GetLogMessage("Cancel_MouseUpイベント"));

            // Skipped when the pointer moved since the last press, so ending a drag over the
            // button does not cancel.
            if (!this.isDragMoved)
            {
                this.setpicture(String.Empty, SOURCE_SCREENSHOT, true);

                // フォームを閉じる前に親側のスクリーンキャプチャ終了処理を呼出します
                this.screenshotend();

                this.Close();
            }
            this.isButtonDown = false;
        }
        private void Shot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            LOGGER.Debug(LogAssister.GetLogMessage("Shot_MouseUpイベント"));

            if (!this.isDragMoved)
            {
                // TransparentWindow stays shown through the capture and the modal DummyWindow, and
                // is closed only after it.
                TransparentWindow ts = new TransparentWindow();
                ts.Show();
                this.Visibility = Visibility.Hidden;
                Utility.DoEvents();
                // DoEvents and the pause give the hidden window time to leave the screen before it
                // is captured.
                Thread.Sleep(300);
                String file = ImageProcessing.CopyResizedFile(
                        ScreenCapture.ScreenShot(0, 0, (int)WinForms.Screen.PrimaryScreen.WorkingArea.Width, (int)WinForms.Screen.PrimaryScreen.WorkingArea.Height));
                this.setpicture(file, SOURCE_SCREENSHOT, false);

                // Covers the full primary screen bounds; ShowDialog blocks here until it closes.
                DummyWindow dw = new DummyWindow();
                dw.Height = WinForms.Screen.PrimaryScreen.Bounds.Height;
                dw.Width = WinForms.Screen.PrimaryScreen.Bounds.Width;
                dw.ShowDialog();
                ts.Close();
                this.Visibility = Visibility.Visible;
            }
            this.isButtonDown = false;
            // With isDragMoved still false this raises the cancel notification and screenshotend
            // and closes the window.
            Cancel_MouseUp(null, null);
        }
    }
}
