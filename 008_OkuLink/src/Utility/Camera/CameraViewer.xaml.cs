/*
 * A WPF window that shows a live camera preview in a Windows Forms picture box and keeps one
 * capture object built from three stored indices: camera, resolution and microphone. Show creates
 * the capture object, and Hide disposes it through DisconnectCamera. CameraStartpreview and
 * ChangeDevice dispose and rebuild it with the current indices. Resolution changes choose an index
 * through the capture object, resize the picture area and then restart the preview. When the
 * renderer setting is "VideoRenderer", Show records and locks screen auto-rotation and Hide
 * restores the recorded value. Many members use camera directly, so Show or CameraStartpreview
 * must have created it first.
 */
namespace OkuLink.Utility.Camera {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Drawing;
    using log4net;
    using System.Reflection;
    using System.Diagnostics;

    /// <summary>
    /// CameraViewer.xaml の相互作用ロジック
    /// </summary>
    public partial class CameraViewer : Window {
        /// <summary>ログ出力インタフェース</summary>
        private static ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>操作用のWindow</summary>
        private CameraControl controlWindow;
        /// <summary>読み取り処理</summary>
        private OkuLink.Utility.Camera.WmvCapture.Capture camera;
        /// <summary>現在のカメラ</summary>
        private int currentCamIndex;
        /// <summary>現在の解像度</summary>
        private int currentResolutionIndex;
        /// <summary>現在のマイク</summary>
        private int currentMicIndex;

        /// <summary>記録用に事前回転方向を保管する変数</summary>
        private Util.AutoRotationControllUtil.ORIENTATION_PREFERENCE preRotatePreference;

        /// <summary>撮影がかのうかどうか</summary>
        public bool IsCanChangeCam {
            // True only while a capture object exists, that is between Show or CameraStartpreview
            // and Hide or DisconnectCamera.
            get { return camera != null; }
        }

        /// <summary>処理中かどうか</summary>
        public bool IsRunning {
            get {
                // Reads camera without a null check, so it needs a live capture object.
                return camera.IsRunning();
            }
        }

        /// <summary>ビューア画面のコンストラクタ</summary>
        /// <param name="controlWindow">操作用画面オブジェクト</param>
        public CameraViewer(CameraControl controlWindow) {
            InitializeComponent();
            this.controlWindow = controlWindow;
            // All three indices start at zero, so the first Show opens the first camera, first
            // resolution and first microphone.
            currentCamIndex = 0;
            currentResolutionIndex = 0;
            currentMicIndex = 0;
        }

        /// <summary>
        /// カメラ解像度に従った画面の表示領域幅を設定する
        /// </summary>
        private void SetPictureAreaSize() {
            // 表示倍率の計算
            double ratio = 1.0;
            // Sizing uses the bounds of the screen the window is on, not the window's own size.
            var windowscreen = Utility.GetCurrentScreen(this);

            System.Drawing.Size size = GetCameraCurrentResolution();                          // 現在のカメラ解像度情報
            double i_cam_aspect = (double)size.Width / (double)size.Height;                   // 横縦比（小数表示）
            double i_current_aspect = (double)windowscreen.Bounds.Width / (double)windowscreen.Bounds.Height;   // 横縦比（小数表示）
            // The side whose aspect dominates fills the screen and the other keeps the camera's
            // aspect. For example, 1280x720 (1.78) on a 1920x1200 screen (1.6) gives ratio
            // 1280/1920 = 0.667 and an area of 1920x1080. 640x480 on a 1920x1080 screen takes the
            // else branch: ratio 480/1080 = 0.444 and an area of 1440x1080.
            if (i_cam_aspect > i_current_aspect) {
                ratio = (double)size.Width / (double)windowscreen.Bounds.Width;                             // 横比率
            } else {
                ratio = (double)size.Height / (double)windowscreen.Bounds.Height;                             // 縦比率
            }

            // 表示領域の計算
            int picWidth = (int)(size.Width / ratio);
            // The int casts truncate, so the area can be a pixel smaller than the exact scaled
            // size.
            int picHeight = (int)(size.Height / ratio);
            LOGGER.Debug(string.Format("カメラプレビュー表示領域設定：横[{0}]、縦[{1}]", picWidth, picHeight));
            // カメラ画面設定
            pbViewer.Size = new System.Drawing.Size(picWidth, picHeight);
        }

        /// <summary>
        /// ビューア画面を表示する。
        /// </summary>
        public new void Show() {
            // 位置サイズの調整
            RECT rect = OkuLink.Utility.WindowLogic.GetWindowRect(this.controlWindow);
            // The viewer is laid exactly over the control window, taking its screen position and
            // its WPF width and height.
            this.Left = rect.Left;
            this.Top = rect.Top;
            this.Width = controlWindow.Width;
            this.Height = controlWindow.Height;

            // カメラを初期化
            LOGGER.Debug(string.Format("カメラ画面表示：カメラインデックス[{0}]、解像度インデックス[{1}]、マイクインデックス{2}", currentCamIndex, currentResolutionIndex, currentMicIndex));
            // The stored indices are used here, so choices made before a Hide carry over to the
            // next Show.
            camera = new OkuLink.Utility.Camera.WmvCapture.Capture(currentCamIndex, currentResolutionIndex, currentMicIndex, this.pbViewer);

            wfhPictureBox.Visibility = System.Windows.Visibility.Visible;

            // Making the control window's baseWindow the owner keeps the viewer above it and ties
            // its minimize and close to that window.
            this.Owner = controlWindow.baseWindow;

            // バグ#101 EVR周り対策の画面自動回転停止と復帰処理
            // RendererがEVRの場合、再生時に画面回転が促されてしまう問題（Win8.1&タブレット限定正式対処全落ち）
            // 調査の結果レジストリの「HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\ImmersiveShell\AutoRotationPreferences」が確認できたため、
            // Logic層にて該当値の読み込み＆該当値書き込みによる回転停止を実施。
            // 本メソッドが倍率やこのタイミング以外で呼ばれると適切な値に更新されず自動回転が復帰しない可能性が出るため、
            // 「Renderを切り替えるため、OkuLink起動時は必ずMFだった」時のみ処理を行うように修正。
            if ("VideoRenderer".Equals(OkuLinkSettings.VideoRenderer())) {
                try {
                    // レジストリの値を念のため記録＆固定のために回転停止
                    this.preRotatePreference = Util.AutoRotationControllUtil.GetRotation();
                    LOGGER.Info("画面回転停止前の設定：" + this.preRotatePreference);

                    // 再生中は横長で見れないと困る
                    if (this.Width > this.Height) {
                        LOGGER.Info("画面回転を横長のまま停止");
                        Util.AutoRotationControllUtil.SetRotation(Util.AutoRotationControllUtil.ORIENTATION_PREFERENCE.ORIENTATION_PREFERENCE_LANDSCAPE);
                    } else {
                        LOGGER.Info("画面回転を縦長のまま停止");
                        Util.AutoRotationControllUtil.SetRotation(Util.AutoRotationControllUtil.ORIENTATION_PREFERENCE.ORIENTATION_PREFERENCE_PORTRAIT);
                    }
                } catch (System.Exception e) {
                    // Rotation errors are logged and swallowed, so the preview is still shown.
                    LOGGER.Info("画面回転停止処理でエラーが発生しましたが、他の処理に影響がないため処理を継続します。", e);
                }
            }

            base.Show();

        }

        /// <summary>
        /// ビューア画面を閉じる。
        /// </summary>
        public new void Hide() {
            LOGGER.Info("カメラプレビュー終了");

            // バグ#101 EVR周り対策の画面自動回転停止と復帰処理
            // EVRで画面回転復帰処理をしていない場合に、画面回転を維持するように暫定修正
            if ("VideoRenderer".Equals(OkuLinkSettings.VideoRenderer())) {
                try {
                    // 記録した値で画面を回転復帰
                    LOGGER.Info("画面回転を復帰：" + this.preRotatePreference);
                    // The value recorded in Show is restored. If Show never recorded one, the
                    // field's default value is written.
                    Util.AutoRotationControllUtil.SetRotation(this.preRotatePreference);
                } catch (System.Exception e) {
                    LOGGER.Info("画面回転復帰処理でエラーが発生しましたが、他の処理に影響がないため処理を継続します。", e);
                }
            }

            // Rotation is restored first, then the capture object is released and the picture host
            // hidden before the window itself.
            DisconnectCamera();
            wfhPictureBox.Visibility = System.Windows.Visibility.Hidden;
            base.Hide();
        }

        /// <summary>
        /// カメラへの接続を切ります
        /// </summary>
        public void DisconnectCamera() {
            if (camera != null) {
                camera.Dispose();
                // Clearing the field makes IsCanChangeCam return false and makes repeated calls do
                // nothing.
                camera = null;
            }
        }

        /// <summary>
        /// カメラのプレビューを再開します
        /// </summary>
        public void CameraStartpreview() {
            LOGGER.Debug(string.Format("カメラプレビュー開始：カメラインデックス[{0}]、解像度インデックス[{1}]、マイクインデックス[{2}]", currentCamIndex, currentResolutionIndex, currentMicIndex));

            // The old capture object is disposed before a new one is built, so only one is ever
            // held.
            DisconnectCamera();

            camera = new OkuLink.Utility.Camera.WmvCapture.Capture(currentCamIndex, currentResolutionIndex, currentMicIndex, this.pbViewer);

            camera.StartPreview();

        }

        /// <summary>
        /// 録画を開始する
        /// </summary>
        /// <param name="szOutputFileName"></param>
        public void CameraStartRecord(string szOutputFileName,string prxData) {

            // Needs a capture object from Show or CameraStartpreview, because camera is used
            // without a check.
            camera.Start(szOutputFileName, prxData);

        }

        /// <summary>
        /// プレビュー画面を隠す
        /// </summary>
        public void HidePreview() {
            wfhPictureBox.Visibility = System.Windows.Visibility.Hidden;
            Utility.DoEvents();
        }

        /// <summary>
        /// プレビュー画面を表示する
        /// </summary>
        public void ShowPreview() {
            wfhPictureBox.Visibility = System.Windows.Visibility.Visible;
            Utility.DoEvents();
        }

        /// <summary>
        /// カメラの解像度とプレビューを設定する
        /// </summary>
        public void SetCameraResolutionToPhoto() {
            // Always asks for 1280x720 as the target.
            SetCameraResolution(1280, 720);
        }

        /// <summary>
        /// カメラの解像度とプレビューを設定する
        /// </summary>
        public void SetCameraResolution(int limitWidth, int limitHeight) {
            LOGGER.Debug(string.Format("カメラ解像度設定：目標横[{0}]、目標縦[{1}]", limitWidth, limitHeight));
            // The fallback chain runs as follows. If no index matches the target (a negative
            // result), the minimum-resolution index is used. If that is also negative, index 0 is
            // used.
            currentResolutionIndex = camera.GetResolutionIndex(limitWidth, limitHeight);
            if (currentResolutionIndex < 0) {
                currentResolutionIndex = camera.GetMinResolutionIndex();
            }
            if (currentResolutionIndex < 0) {
                currentResolutionIndex = 0;
            }
            // The new area is computed from the current capture object's resolution list before
            // the preview restarts.
            this.SetPictureAreaSize();

            // Rebuilding the capture object is what applies the new resolution index.
            CameraStartpreview();
        }

        /// <summary>
        /// カメラを変える
        /// </summary>
        private void ChangeDevice() {
            // With no cameras, the indices and capture object are left untouched.
            int camCount = camera.CamCount;
            if (camCount == 0) return;

            currentCamIndex++;
            // Cycles through the devices. With three cameras, index 2 becomes 3 and wraps to 0.
            if (currentCamIndex >= camCount) currentCamIndex = 0;
            // The resolution goes back to the first entry for the new device. The microphone index
            // is kept.
            currentResolutionIndex = 0;

            DisconnectCamera();
            // The new capture object is created here but its preview is not started.
            camera = new OkuLink.Utility.Camera.WmvCapture.Capture(currentCamIndex, currentResolutionIndex, currentMicIndex, this.pbViewer);
        }

        /// <summary>
        /// カメラを変える
        /// </summary>
        public void ChangeDevice(int Width, int Height) {
            ChangeDevice();
            // Picking a resolution also restarts the preview, which the private ChangeDevice does
            // not do.
            SetCameraResolution(Width, Height);
        }

        /// <summary>
        /// カメラの現在の解像度を取得する
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Size GetCameraCurrentResolution() {
            // Looks up the size for the stored index in the current capture object's list.
            return camera.GetCameraResolution(this.currentResolutionIndex);
        }

        /// <summary>
        /// カメラから写真を取得する
        /// </summary>
        /// <returns></returns>
        public System.Drawing.Bitmap GetPhoto() {
            try {

                return camera.Snap();

            } catch {
                // Any exception from Snap becomes null, so callers must check the result for null.
                return null;
            }
        }

    }
}
