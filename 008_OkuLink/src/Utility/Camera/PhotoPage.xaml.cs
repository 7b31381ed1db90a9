/*
 * Runs a WPF page that takes a still photo, lets the user pick one of four looks for it, and hands
 * the result to listeners. On load it sizes the header and footer from the owner window, switches
 * to capture mode and asks the viewer for photo resolution and a live preview. The shoot button
 * takes a Bitmap from the viewer, stores a frozen, default-adjusted copy in the image cache and
 * switches to review mode, where the effect buttons swap the displayed image and build each
 * variant from the cached original the first time it is needed. OK writes the displayed image as
 * JPEG to the pictures folder and to a temp path and raises SetPictureFileNameA for each temp
 * path, then once more with "0" and the cancel flag. The button handlers share isProcessingButton,
 * isTransitioning and a double-tap check, which drop repeated or overlapping presses. The share
 * icons are set from launcher pipe flags in three places, using the same teacher, lock and state
 * rules each time.
 */
using log4net;
using OkuLink.Base;
using OkuLink.Properties;
using OkuLink.Utility.Camera.Effect;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace OkuLink.Utility.Camera
{
    public partial class PhotoPage : System.Windows.Controls.Page
    {
        private static ILog LOGGER = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Releases a GDI bitmap handle made by Bitmap.GetHbitmap. CompleteTakePhoto and
        /// BitmapToImageSource call it in a finally block, so the handle is freed even if the WPF
        /// conversion throws.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        private OkuLink.Base.MessageWindow messageWindow;
        /// <summary>
        /// Index of the effect now shown: 0 is the default image and 1 to 3 are the cached
        /// variants. SwitchingButtonOnOff and the Effect handlers compare against it to decide
        /// whether a press selects a new effect or goes back to 0.
        /// </summary>
        private int iSelectQuority = 0;
        /// <summary>
        /// Set to true only in Image_MouseDown before the page hands off to video or voice. While
        /// it is true, the cancel, retry, OK, shoot, camera-change and flash-area handlers return
        /// at once.
        /// </summary>
        private bool isTransitioning = false;

        /// <summary>
        /// Temp JPEG paths collected by imgOk_MouseDown and reported through SetPictureFileNameA.
        /// The list is cleared after reporting, on load and on every transition.
        /// </summary>
        private List<string> photoPathList = new List<string>();
        /// <summary>
        /// Static, so every instance shares it. UiSizeChange recomputes it as hfHeightRatio times
        /// the owner height; for example, an owner 1080 high gives 119.88.
        /// </summary>
        private static double hfHeight = 120;
        /// <summary>
        /// Also static. Set to hfHeight * 1.83, so 119.88 gives about 219.4.
        /// </summary>
        private static double btnWidth = 164;
        /// <summary>
        /// Static JPEG codec found by the constructor's encoder scan. It stays null if no encoder
        /// matches the JPEG format GUID.
        /// </summary>
        private static ImageCodecInfo jpegEncoder;
        /// <summary>
        /// Holds the frozen original picture and up to three effect variants. It is cleared
        /// whenever the page goes back to capture mode, transitions or hides.
        /// </summary>
        private OkuLink.Utility.Camera.Effect.ImageCache imageCache = new OkuLink.Utility.Camera.Effect.ImageCache();
        private const double hfOpacity = 0.8;
        private const double hfHeightRatio = 0.111;
        private double zoom_ratio = 0;
        private CameraViewer playerWindow = null;
        private CameraControl OwnerWindow;
        /// <summary>
        /// JPEG quality parameter of 100. The constructor puts it into the single slot of
        /// encParams.
        /// </summary>
        private static EncoderParameter encParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
        private static EncoderParameters encParams = new EncoderParameters();
        /// <summary>
        /// Re-entrancy guard for the button handlers. Each handler sets it before its work and
        /// clears it in finally, so a press that arrives while another handler is still running is
        /// dropped.
        /// </summary>
        private bool isProcessingButton = false;

        /// <summary>
        /// Stores the owner and the viewer, creates the message window used for save errors, finds
        /// the JPEG encoder, subscribes to launcher pipe changes and sets the starting share icon.
        /// </summary>
        public PhotoPage(CameraControl OwnerWindow, CameraViewer playerWindow)
        {
            InitializeComponent();
            this.playerWindow = playerWindow;
            this.OwnerWindow = OwnerWindow;
            messageWindow = new OkuLink.Base.MessageWindow();

            // The flash overlay starts fully opaque, so FadeInFlashArea on load has something
            // visible to fade.
            flashArea.Opacity = 1;

            // encParams is static, so each new page writes the same parameter into the same shared
            // slot again.
            encParams.Param[0] = encParam;


            foreach (ImageCodecInfo encoder in ImageCodecInfo.GetImageEncoders())
            {
                if (encoder.FormatID == ImageFormat.Jpeg.Guid)
                {
                    jpegEncoder = encoder;
                    break;
                }
            }

            // Both flags stay false when there is no launcher pipe, and that case ends with the
            // plain share icon shown.
            bool isState = false;
            bool isLock = false;

            if (OkuLink.App.launcherPipe != null)
            {
                isState = OkuLink.App.launcherPipe.launcherLockFlgDto.screenShareState;
                isLock = OkuLink.App.launcherPipe.launcherLockFlgDto.screenShareLock;

                // Registers ValueChangeEvent so later changes to the lock or share flags refresh
                // the icons.
                OkuLink.App.launcherPipe.ValueChangeEvent(new OkuLink.Utility.LauncherPipe.ValueChange(ValueChangeEvent));
            }

            // A teacher never sees the lock icon; only the share state matters. For others the
            // lock wins over the state: lock true shows imgShareLock whatever the state is.
            if (OwnerWindow.baseWindow.loginDto.teacherFlag)
            {

                if (isState)
                {
                    imgShare.Visibility = System.Windows.Visibility.Collapsed;
                    imgShareIn.Visibility = System.Windows.Visibility.Visible;
                    imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    imgShare.Visibility = System.Windows.Visibility.Visible;
                    imgShareIn.Visibility = System.Windows.Visibility.Collapsed;
                    imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {

                if (isLock)
                {
                    imgShare.Visibility = System.Windows.Visibility.Collapsed;
                    imgShareIn.Visibility = System.Windows.Visibility.Collapsed;
                    imgShareLock.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    if (isState)
                    {
                        imgShare.Visibility = System.Windows.Visibility.Collapsed;
                        imgShareIn.Visibility = System.Windows.Visibility.Visible;
                        imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        imgShare.Visibility = System.Windows.Visibility.Visible;
                        imgShareIn.Visibility = System.Windows.Visibility.Collapsed;
                        imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Sizes the rows first so layout matches the window, resets to capture mode and drops
        /// stale paths, then sets photo resolution before the preview is shown, so the preview
        /// starts at that resolution.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            UiSizeChange();
            startCameraCaptureing();

            photoPathList.Clear();

            FadeInFlashArea();

            playerWindow.SetCameraResolutionToPhoto();
            playerWindow.ShowPreview();
        }

        /// <summary>
        /// Derives all bar and button sizes from the owner height. For example, height 1000 gives
        /// hfHeight 111; the Close, Retry and OK columns get 203.13 and the share column 152.35.
        /// The change-camera icon is 80 divided by the zoom ratio, so a ratio of 1.25 gives 64.
        /// </summary>
        public void UiSizeChange()
        {
            zoom_ratio = OkuLink.Utility.Utility.GetZoomRatio();

            hfHeight = OwnerWindow.ActualHeight * hfHeightRatio;

            GridHeaderRow.Height = new GridLength(hfHeight);
            GridFooterRow.Height = new GridLength(hfHeight);
            grdColCaptureArea.Width = new GridLength(hfHeight);
            grdColVideoArea.Width = new GridLength(hfHeight);
            grdColRecordArea.Width = new GridLength(hfHeight);
            btnWidth = hfHeight * 1.83;
            grdColAreaEnd.Width = new GridLength(btnWidth);
            grdColAreaShare.Width = new GridLength(btnWidth * 0.75);
            grdColAreaRetry.Width = new GridLength(btnWidth);
            grdColAreaOK.Width = new GridLength(btnWidth);
            imgChange.Width = 80 / zoom_ratio;
            imgChange.Height = 80 / zoom_ratio;
        }

        /// <summary>
        /// Cancel raises SetPictureFileNameA once with "0" and cancel true, reporting no photo,
        /// then hides the owner.
        /// </summary>
        private void imgCancel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isProcessingButton)
                return;

            isProcessingButton = true;
            try
            {
                if (OkuLink.Utility.ViewUtil.IsDoubleTap()) { return; }
                if (isTransitioning) { return; }
                SetPictureFileNameA("0", true);
                Hide();
            }
            finally
            {
                isProcessingButton = false;
            }
        }

        /// <summary>
        /// Handles the video and voice icons, chosen by the element's Name. isTransitioning is set
        /// before DoEvents, so taps processed during that message pump hit the early return in the
        /// other handlers.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isProcessingButton)
                return;

            isProcessingButton = true;
            try
            {
                if (OkuLink.Utility.ViewUtil.IsDoubleTap()) { return; }
                if (isTransitioning) { return; }

                isTransitioning = true;
                OkuLink.Utility.Utility.DoEvents();

                switch (((FrameworkElement)sender).Name)
                {
                    case "imgVideo":
                        transitionToVideo();
                        break;
                    case "imgVoice":
                        transitionToVoice();
                        break;
                }
            }
            finally
            {
                isProcessingButton = false;
            }
        }

        /// <summary>
        /// Asks the pipe to toggle sharing when sharing is not locked or the user is a teacher,
        /// then reads the state flag back and redraws the icons. The flag is read right after the
        /// request, so the icons show whatever it holds at that moment; ValueChangeEvent redraws
        /// them on later changes.
        /// </summary>
        private void shareImg(object sender, MouseButtonEventArgs e)
        {
            if (OkuLink.Utility.ViewUtil.IsScreenSharTap()) { return; }

            bool state = false;
            bool isLock = false;
            if (OkuLink.App.launcherPipe != null)
            {
                isLock = OkuLink.App.launcherPipe.launcherLockFlgDto.screenShareLock;

                if (!isLock || OwnerWindow.baseWindow.loginDto.teacherFlag)
                {
                    OkuLink.App.launcherPipe.webSocket_ChangeScreenShareState();
                }
                state = OkuLink.App.launcherPipe.launcherLockFlgDto.screenShareState;
            }


            if (OwnerWindow.baseWindow.loginDto.teacherFlag)
            {

                if (state)
                {
                    imgShare.Visibility = System.Windows.Visibility.Collapsed;
                    imgShareIn.Visibility = System.Windows.Visibility.Visible;
                    imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    imgShare.Visibility = System.Windows.Visibility.Visible;
                    imgShareIn.Visibility = System.Windows.Visibility.Collapsed;
                    imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
            {

                if (isLock)
                {
                    imgShare.Visibility = System.Windows.Visibility.Collapsed;
                    imgShareIn.Visibility = System.Windows.Visibility.Collapsed;
                    imgShareLock.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    if (state)
                    {
                        imgShare.Visibility = System.Windows.Visibility.Collapsed;
                        imgShareIn.Visibility = System.Windows.Visibility.Visible;
                        imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        imgShare.Visibility = System.Windows.Visibility.Visible;
                        imgShareIn.Visibility = System.Windows.Visibility.Collapsed;
                        imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }

            }

            // Runs in every case, including when the pipe is absent or the toggle was skipped
            // because of the lock.
            OwnerWindow.baseWindow.InvokeScriptScreenShar();
        }

        /// <summary>
        /// Stops the preview and drops the shown image, pending paths and cached variants before
        /// the owner switches modes, so nothing from this photo carries over.
        /// </summary>
        private void transitionToVideo()
        {
            playerWindow.HidePreview();

            picArea.Source = null;
            photoPathList.Clear();
            imageCache.Clear();
            OwnerWindow.transitionToVideo();
        }

        private void transitionToVoice()
        {
            playerWindow.HidePreview();

            picArea.Source = null;
            photoPathList.Clear();
            imageCache.Clear();
            OwnerWindow.transitionToVoice();
        }

        /// <summary>
        /// Throws away the taken photo and its variants and goes back to capture mode. The preview
        /// is not restarted here.
        /// </summary>
        private void imgRetry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isProcessingButton)
                return;

            isProcessingButton = true;
            try
            {
                if (OkuLink.Utility.ViewUtil.IsDoubleTap()) { return; }
                if (isTransitioning) { return; }

                imageCache.Clear();
                startCameraCaptureing();
            }
            finally
            {
                isProcessingButton = false;
            }
        }


        /// <summary>
        /// Capture-mode layout: review controls hidden, the header semi-transparent, and the
        /// cancel, shoot and camera-change controls shown. SwitchingButtonOnOff(0) lights the
        /// default effect button whatever iSelectQuority holds, because both of its branches call
        /// SetQuarityOnImage(0) when index is 0.
        /// </summary>
        private void startCameraCaptureing()
        {

            AreaOk.Visibility = System.Windows.Visibility.Hidden;
            AreaRetry.Visibility = System.Windows.Visibility.Hidden;
            Picture_Quality_Area.Visibility = System.Windows.Visibility.Hidden;

            HeaderGrid.Opacity = hfOpacity;

            AreaCancel.Visibility = System.Windows.Visibility.Visible;
            AreaShot.Visibility = System.Windows.Visibility.Visible;
            imgStart.Visibility = System.Windows.Visibility.Visible;
            imgChange.Visibility = System.Windows.Visibility.Visible;

            SwitchingButtonOnOff(0);

            picArea.Visibility = System.Windows.Visibility.Hidden;
            GridBackArea.Visibility = System.Windows.Visibility.Hidden;

            imageCache.Clear();
        }

        /// <summary>
        /// Saves the shown image and reports it. An empty picArea returns before anything is
        /// reported or hidden, so the page stays open.
        /// </summary>
        private void imgOk_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isProcessingButton)
                return;

            isProcessingButton = true;
            try
            {
                if (OkuLink.Utility.ViewUtil.IsDoubleTap()) { return; }
                if (isTransitioning) { return; }
                LOGGER.Debug(string.Format("写真撮影時ウィンドウサイズ：横[{0}]、縦[{1}]", this.Width, this.Height));
                LOGGER.Debug(string.Format("写真撮影時画像表示領域サイズ：横[{0}]、縦[{1}]", picArea.Width, picArea.Height));

                try
                {

                    // This return leaves the outer try as well, so the reporting loop and Hide
                    // below are skipped.
                    if (picArea.Source == null)
                    {
                        return;
                    }

                    playerWindow.HidePreview();

                    // The folder under My Pictures is created on demand, and getPictureFilePath
                    // checks it again. The JPEG is written at quality 80, not with the 100 in
                    // encParams.
                    string picturePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    picturePath = Path.Combine(picturePath, OkuLink.Properties.Resources.SAVE_FILE_PATH);
                    LOGGER.Debug(LogAssister.GetLogMessage("撮影写真をカメラロールへ保存。保存パス：", picturePath));
                    if (!Directory.Exists(picturePath))
                    {
                        Directory.CreateDirectory(picturePath);
                    }
                    JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                    encoder.QualityLevel = 80;
                    encoder.Frames.Add(BitmapFrame.Create((BitmapSource)picArea.Source));
                    using (var stream = new FileStream(getPictureFilePath(picturePath), FileMode.Create))
                    {
                        encoder.Save(stream);
                        stream.Flush();
                    }

                    // The same image is encoded a second time to a fresh temp path. Listeners
                    // receive this temp copy, not the copy in the pictures folder.
                    string tempPath = FileUtil.GetTempNewFilePath();
                    LOGGER.Debug(LogAssister.GetLogMessage("撮影写真をtempフォルダへ保存。保存パス：", tempPath));
                    JpegBitmapEncoder encoder2 = new JpegBitmapEncoder();
                    encoder2.QualityLevel = 80;
                    encoder2.Frames.Add(BitmapFrame.Create((BitmapSource)picArea.Source));

                    using (var stream = new FileStream(tempPath, FileMode.Create))
                    {
                        encoder2.Save(stream);
                        stream.Flush();
                    }

                    // Waits until the temp file is visible on disk, polling every 100 ms, then
                    // pauses 50 ms more before the path is recorded. There is no time limit on
                    // this wait.
                    while (true)
                    {
                        if (System.IO.File.Exists(tempPath))
                        {
                            Thread.Sleep(50);
                            break;
                        }
                        Thread.Sleep(100);
                    }

                    photoPathList.Add(tempPath);
                }
                catch (System.Exception ex)
                {
                    messageWindow.Show(ex.Message);
                }

                foreach (var item in photoPathList)
                {
                    LOGGER.Debug(LogAssister.GetLogMessage("撮影画像ファイルのパスをHTML側へ渡す。画像パス：", item));
                    SetPictureFileNameA(item, false);
                }

                photoPathList.Clear();
                // The final "0" call with cancel true follows the per-file calls, which have
                // cancel false, and marks the end of the batch.
                SetPictureFileNameA("0", true);
                Hide();
            }
            finally
            {
                isProcessingButton = false;
            }
        }

        /// <summary>
        /// Clears the shown image and the cache before asking the owner to hide, so a later return
        /// to this page starts empty.
        /// </summary>
        private void Hide()
        {
            picArea.Source = null;

            picArea.Visibility = System.Windows.Visibility.Hidden;
            GridBackArea.Visibility = System.Windows.Visibility.Hidden;
            imageCache.Clear();

            OwnerWindow.Hide();
        }

        /// <summary>
        /// Crops the image from the top to a 16:9 height when it is taller than that. Integer
        /// division is used: a 1280x960 source gives 1280/16*9 = 720 and is cropped to 1280x720,
        /// while width 1000 gives 62*9 = 558. Images that are already 16:9 or wider come back
        /// unchanged.
        /// </summary>
        private System.Windows.Controls.Image trimingImage(System.Windows.Controls.Image image)
        {
            int width = (int)image.Source.Width;
            int height = (int)image.Source.Height;
            if (height > width / 16 * 9)
            {
                height = width / 16 * 9;
            }
            else
            {
                return image;
            }

            Int32Rect rect = new Int32Rect(0, 0, width, height);
            CroppedBitmap bit = new CroppedBitmap((BitmapSource)picArea.Source, rect);
            System.Windows.Controls.Image imageNew = new System.Windows.Controls.Image();
            imageNew.Source = bit;
            return imageNew;

        }

        /// <summary>
        /// Builds a name of the form yyyyMMdd_NNNN.jpeg, numbering on from the count of today's
        /// files. With 3 such files it tries _0004 first; if that exists it tries _0005, then
        /// _0006, and so on until a free name is found.
        /// </summary>
        private string getPictureFilePath(string savePath)
        {
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            int fileCount = Directory.GetFiles(savePath, DateTime.Now.ToString("yyyyMMdd") + "*.jpeg").Length;

            string saveFile = savePath + "\\" + DateTime.Now.ToString("yyyyMMdd") + "_" + (fileCount + 1).ToString("D4") + ".jpeg";
            int i = 2;
            while (System.IO.File.Exists(saveFile))
            {
                saveFile = savePath + "\\" + DateTime.Now.ToString("yyyyMMdd") + "_" + (fileCount + i).ToString("D4") + ".jpeg";
                i++;
            }

            return saveFile;
        }

        /// <summary>
        /// Takes a photo. A null Bitmap from the viewer means nothing happened, and the page stays
        /// in capture mode.
        /// </summary>
        private void imgStart_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isProcessingButton)
                return;

            isProcessingButton = true;
            try
            {
                if (OkuLink.Utility.ViewUtil.IsDoubleTap()) { return; }
                if (isTransitioning) { return; }
                Bitmap bitmap = playerWindow.GetPhoto();
                if (bitmap == null)
                {
                    return;
                }

                playerWindow.HidePreview();

                SoundUtil.PlayShutterSound();

                // Rotate180FlipX is the same as a vertical flip (RotateNoneFlipY).
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                CompleteTakePhoto(bitmap);
                // CompleteTakePhoto works on its own clone, so this Bitmap can be disposed right
                // after the call.
                bitmap.Dispose();


                AreaOk.Visibility = System.Windows.Visibility.Visible;
                AreaRetry.Visibility = System.Windows.Visibility.Visible;
                Picture_Quality_Area.Visibility = System.Windows.Visibility.Visible;

                HeaderGrid.Opacity = 0;

                AreaCancel.Visibility = System.Windows.Visibility.Hidden;
                AreaShot.Visibility = System.Windows.Visibility.Hidden;
                imgStart.Visibility = System.Windows.Visibility.Hidden;
                imgChange.Visibility = System.Windows.Visibility.Hidden;

                // Opens the header and footer if they were slid away, so the review controls can
                // be reached.
                if (!IsShowMenu())
                {
                    ToggleMenu();
                }

                // CompleteTakePhoto sets picArea.Source through a queued dispatcher call, so the
                // UI is pumped in 50 ms steps until that image appears. The loop runs at most 11
                // times (i from 0 to 10, about 550 ms), followed by two more pumps before the
                // preview resumes.
                int i = 0;
                do
                {
                    OkuLink.Utility.Utility.DoEvents();
                    Thread.Sleep(50);
                    i++;
                }
                while (i <= 10 && picArea.Source != imageCache.OriginalPicture);

                for (int j = 0; j < 2; j++)
                {
                    OkuLink.Utility.Utility.DoEvents();
                    Thread.Sleep(50);
                }

                playerWindow.ShowPreview();
            }
            finally
            {
                isProcessingButton = false;
            }
        }

        /// <summary>
        /// Turns the shot into the cached original. The raw conversion is stored first because
        /// EffectDefault reads imageCache.OriginalPicture through AdjustImage; its default-adjusted
        /// result then replaces it and is frozen.
        /// </summary>
        public void CompleteTakePhoto(Bitmap bitmap)
        {
            Bitmap bmp = (Bitmap)bitmap.Clone();
            IntPtr hBitmap = bmp.GetHbitmap();
            try
            {
                imageCache.OriginalPicture = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                imageCache.OriginalPicture = EffectDefault();
                imageCache.OriginalPicture.Freeze();
            }
            finally
            {
                DeleteObject(hBitmap);
                bmp.Dispose();
            }


            // Showing the image is queued with BeginInvoke instead of done inline, which is why
            // imgStart_MouseDown waits for picArea.Source to change.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                GridBackArea.Visibility = System.Windows.Visibility.Visible;
                picArea.Visibility = System.Windows.Visibility.Visible;
                picArea.Source = imageCache.OriginalPicture;

            }), new object[0]);
        }

        /// <summary>
        /// Hides all four highlights, then lights one. Pressing the effect that is already selected
        /// lights 0 instead, which matches the Effect handlers going back to the default: with
        /// selection 2, pressing 2 lights button 0.
        /// </summary>
        private void SwitchingButtonOnOff(int index)
        {
            for (int i = 0; i < 4; i++)
            {
                SetQuarityOffImage(i);
            }

            if (this.iSelectQuority == index)
            {
                SetQuarityOnImage(0);
            }
            else
            {
                SetQuarityOnImage(index);
            }
        }

        /// <summary>
        /// Applies the default effect list to the cached original without the sharpness pass. The
        /// Effect 0 button displays this result.
        /// </summary>
        private ImageSource EffectDefault()
        {
            PictureEffectList list = OkuLink.Utility.Camera.Effect.PictureEffectList.GetEffectDefault();

            ImageSource bmp = AdjustImage(list, false);

            return bmp;
        }

        /// <summary>
        /// Called with null arguments by the other Effect handlers. The image is swapped only when
        /// another effect was selected, and the selection always ends at 0.
        /// </summary>
        private void Effect_0_Click(object sender, RoutedEventArgs e)
        {
            if (OkuLink.Utility.ViewUtil.IsDoubleTapShort()) { return; }

            SwitchingButtonOnOff(0);

            if (iSelectQuority != 0)
            {
                picArea.Source = imageCache.OriginalPicture;
            }

            iSelectQuority = 0;
        }

        /// <summary>
        /// Variant 1 is built once from the cached original and reused. Pressing it again while it
        /// is selected waits 300 ms and then calls Effect_0_Click, which runs its own
        /// IsDoubleTapShort check.
        /// </summary>
        private void Effect_1_Click(object sender, RoutedEventArgs e)
        {
            if (OkuLink.Utility.ViewUtil.IsDoubleTapShort()) { return; }

            SwitchingButtonOnOff(1);

            if (this.iSelectQuority != 1)
            {
                if (imageCache.PictureType1 != null)
                {
                    picArea.Source = imageCache.PictureType1;
                }
                else
                {
                    OkuLink.Utility.Camera.Effect.PictureEffectList list = OkuLink.Utility.Camera.Effect.PictureEffectList.GetEffect1();
                    imageCache.PictureType1 = AdjustImage(list, false);
                    picArea.Source = imageCache.PictureType1;
                }
                this.iSelectQuority = 1;
            }
            else
            {
                Thread.Sleep(300);
                Effect_0_Click(null, null);
            }
        }

        /// <summary>
        /// Same flow as Effect_1_Click, but variant 2 is built with the extra sharpness pass.
        /// </summary>
        private void Effect_2_Click(object sender, RoutedEventArgs e)
        {
            if (OkuLink.Utility.ViewUtil.IsDoubleTapShort()) { return; }

            SwitchingButtonOnOff(2);

            if (this.iSelectQuority != 2)
            {
                if (imageCache.PictureType2 != null)
                {
                    picArea.Source = imageCache.PictureType2;
                }
                else
                {
                    OkuLink.Utility.Camera.Effect.PictureEffectList list = OkuLink.Utility.Camera.Effect.PictureEffectList.GetEffect2();
                    imageCache.PictureType2 = AdjustImage(list, true);
                    picArea.Source = imageCache.PictureType2;
                }
                this.iSelectQuority = 2;
            }
            else
            {
                Thread.Sleep(300);
                Effect_0_Click(null, null);
            }

        }

        /// <summary>
        /// Same flow as Effect_1_Click for variant 3, without the sharpness pass.
        /// </summary>
        private void Effect_3_Click(object sender, RoutedEventArgs e)
        {
            if (OkuLink.Utility.ViewUtil.IsDoubleTapShort()) { return; }

            SwitchingButtonOnOff(3);

            if (this.iSelectQuority != 3)
            {
                if (imageCache.PictureType3 != null)
                {
                    picArea.Source = imageCache.PictureType3;
                }
                else
                {
                    OkuLink.Utility.Camera.Effect.PictureEffectList list = OkuLink.Utility.Camera.Effect.PictureEffectList.GetEffect3();
                    imageCache.PictureType3 = AdjustImage(list, false);
                    picArea.Source = imageCache.PictureType3;
                }
                this.iSelectQuority = 3;
            }
            else
            {
                Thread.Sleep(300);
                Effect_0_Click(null, null);
            }

        }

        /// <summary>
        /// Runs the effect list over the cached original and, if asked, a sharpness pass using
        /// list.Sharpness. Each return sits inside its using block, so the conversion runs before
        /// either Bitmap is disposed.
        /// </summary>
        private ImageSource AdjustImage(PictureEffectList list, bool isSharpness)
        {
            using (System.Drawing.Bitmap adjustedImage = OkuLink.Utility.Camera.Effect.ImageProcesser.AdjustImage(imageCache.OriginalPicture, list))
            {
                if (isSharpness)
                {
                    using (System.Drawing.Bitmap adjustedImage2 = OkuLink.Utility.Camera.Effect.ImageProcesser.AdjustSharpness(adjustedImage, list.Sharpness))
                    {
                        return this.BitmapToImageSource(adjustedImage2);
                    }
                }
                return this.BitmapToImageSource(adjustedImage);
            }
        }

        /// <summary>
        /// Converts through an HBITMAP and freezes the result, which makes it read-only and usable
        /// from any thread. The handle is deleted in finally whether or not the conversion
        /// succeeds.
        /// </summary>
        private BitmapSource BitmapToImageSource(Bitmap bitmap)
        {
            BitmapSource bitmapSource = null;
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                bitmapSource.Freeze();
            }
            finally
            {
                DeleteObject(hBitmap);
            }
            return bitmapSource;
        }

        /// <summary>
        /// Shows the highlight for effect 0 to 3; any other index does nothing.
        /// </summary>
        private void SetQuarityOnImage(int type)
        {
            switch (type)
            {
                case 0:
                    imgQuality0Bg.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 1:
                    imgQuality1Bg.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 2:
                    imgQuality2Bg.Visibility = System.Windows.Visibility.Visible;
                    break;
                case 3:
                    imgQuality3Bg.Visibility = System.Windows.Visibility.Visible;
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Hides the highlight for effect 0 to 3; any other index does nothing.
        /// </summary>
        private void SetQuarityOffImage(int type)
        {
            switch (type)
            {
                case 0:
                    imgQuality0Bg.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 1:
                    imgQuality1Bg.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 2:
                    imgQuality2Bg.Visibility = System.Windows.Visibility.Hidden;
                    break;
                case 3:
                    imgQuality3Bg.Visibility = System.Windows.Visibility.Hidden;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Shutter flash: GridShutter grows from 0 to the owner height in 50 ms and AutoReverse
        /// brings it back over another 50 ms.
        /// </summary>
        private void PictureShotEffect()
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 0;
            animation.To = OwnerWindow.ActualHeight;
            animation.AutoReverse = true;
            animation.Duration = TimeSpan.FromMilliseconds(50);
            GridShutter.BeginAnimation(DockPanel.HeightProperty, animation);
        }

        /// <summary>
        /// Animates the flash overlay from opaque to transparent over 3 seconds.
        /// </summary>
        private void FadeInFlashArea()
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = 1;
            animation.To = 0;
            animation.Duration = TimeSpan.FromSeconds(3);
            flashArea.BeginAnimation(Grid.OpacityProperty, animation);
        }

        /// <summary>
        /// Only filters double taps and writes an empty console line.
        /// </summary>
        private void picArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OkuLink.Utility.ViewUtil.IsDoubleTap()) { return; }

            Console.WriteLine("");
        }

        /// <summary>
        /// Taps on the flash area show or hide the menu bars, except during a transition.
        /// </summary>
        private void flashArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OkuLink.Utility.ViewUtil.IsDoubleTap()) { return; }
            if (isTransitioning) { return; }

            ToggleMenu();
        }

        /// <summary>
        /// Slides the header and footer between their row height and 0 over 300 ms. Each animation
        /// holds its end value, so FooterGrid.Height reads 0 after hiding, and IsShowMenu reports
        /// it on the next call.
        /// </summary>
        private void ToggleMenu()
        {
            double duration = 300;

            Duration motionDuration = new Duration(TimeSpan.FromMilliseconds(duration));

            DoubleAnimation ha = IsShowMenu() ? new DoubleAnimation(GridHeaderRow.Height.Value, 0, motionDuration) : new DoubleAnimation(0, GridHeaderRow.Height.Value, motionDuration);
            DoubleAnimation ia = IsShowMenu() ? new DoubleAnimation(GridFooterRow.Height.Value, 0, motionDuration) : new DoubleAnimation(0, GridFooterRow.Height.Value, motionDuration);

            HeaderGrid.BeginAnimation(DockPanel.HeightProperty, ha);
            FooterGrid.BeginAnimation(DockPanel.HeightProperty, ia);
        }

        /// <summary>
        /// Before any animation, Height is NaN (auto), which is not 0, so the menu counts as shown.
        /// </summary>
        private Boolean IsShowMenu()
        {
            return FooterGrid.Height != 0;
        }

        /// <summary>
        /// Asks the viewer to switch cameras at 1280x720, only when the viewer reports that
        /// switching is possible.
        /// </summary>
        private void imgChange_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isProcessingButton)
                return;

            isProcessingButton = true;
            try
            {
                if (OkuLink.Utility.ViewUtil.IsDoubleTap()) { return; }
                if (isTransitioning) { return; }
                if (!playerWindow.IsCanChangeCam)
                {
                    return;
                }
                playerWindow.ChangeDevice(1280, 720);
            }
            finally
            {
                isProcessingButton = false;
            }
        }

        /// <summary>
        /// Listeners get one call per saved temp path with cancel false, then a single "0" with
        /// cancel true; cancel sends only the "0" call.
        /// </summary>
        public delegate void SetPictureFileName(string filename, bool cancel);
        public event SetPictureFileName SetPictureFileNameA;

        /// <summary>
        /// Redraws the share icons with the same teacher, lock and state rules as the constructor.
        /// BeginInvoke queues the work on the page's dispatcher, so the controls are touched only
        /// on that thread, whatever thread raises the pipe event.
        /// </summary>
        private void ValueChangeEvent()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                bool isState = false;
                bool isLock = false;

                if (OkuLink.App.launcherPipe != null)
                {
                    isLock = OkuLink.App.launcherPipe.launcherLockFlgDto.screenShareLock;
                    isState = OkuLink.App.launcherPipe.launcherLockFlgDto.screenShareState;
                }

                if (OwnerWindow.baseWindow.loginDto.teacherFlag)
                {

                    if (isState)
                    {
                        imgShare.Visibility = System.Windows.Visibility.Collapsed;
                        imgShareIn.Visibility = System.Windows.Visibility.Visible;
                        imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        imgShare.Visibility = System.Windows.Visibility.Visible;
                        imgShareIn.Visibility = System.Windows.Visibility.Collapsed;
                        imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                else
                {
                    if (isLock)
                    {
                        imgShare.Visibility = System.Windows.Visibility.Collapsed;
                        imgShareIn.Visibility = System.Windows.Visibility.Collapsed;
                        imgShareLock.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        if (isState)
                        {
                            imgShare.Visibility = System.Windows.Visibility.Collapsed;
                            imgShareIn.Visibility = System.Windows.Visibility.Visible;
                            imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            imgShare.Visibility = System.Windows.Visibility.Visible;
                            imgShareIn.Visibility = System.Windows.Visibility.Collapsed;
                            imgShareLock.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }

            }), new object[0]);
        }
    }
}
