/*
 * Shows a small topmost toolbar while an attached content is downloaded, opened in its associated
 * application and, if edited, stored under a new id. Window_Loaded sizes the window and starts a
 * BackgroundWorker: Worker_DoWork downloads the content, copies it into the system temporary
 * folder under a new name, records its last write time and opens the copy, and
 * Worker_RunWorkerCompleted either closes with an alert or hides the main window. Closing runs
 * SaveFile, which stores and registers the copy only if its timestamp changed. The image mouse
 * handlers share isButtonDown and isDragMoved to tell a drag from a click.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;

using OkuLink.Dto;
using OkuLink.Base;

using log4net;
using System.Reflection;
using System.ComponentModel;
using OkuLink.Utility.Camera;
using System.Windows.Controls;
using OkuLink.Utility.Camera.WmvCapture;

namespace OkuLink.Utility.Attachments
{
    /// <summary>
    /// Okulink
	/// 表示用コンテンツ添付ウィンドウ
    /// </summary>
	public partial class OkuLink_PlayAttachments : Window
    {
        
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static String SOURCE_ATTACHED = "ATTACHED";

        /// <summary>
        /// スクリーンショット終了
        /// </summary>
        public delegate void ScreenShotEnd();
        public event ScreenShotEnd screenShotEnd;

        /// <summary>
        /// ファイルパスセットイベント
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <param name="source">常者:ATTACHED</param>
        /// <param name="cancel">キャンセルされた場合true</param>
        public delegate void SetFilePath(String filename, String source, bool cancel);
        /// <summary>
        /// Raised by Shot_MouseUp with the captured file name and cancel false, and by
        /// Cancel_MouseUp with an empty name and cancel true; both call it without a null check, so
        /// a handler must be attached before either button is clicked.
        /// </summary>
        public event SetFilePath setFilePath;

        /// <summary>
        /// 添付ファイル更新
        /// </summary>
        /// <param name="oldAttachedId"></param>
        /// <param name="newAttachedId"></param>
        public delegate void UpdateAttachedFile(String oldAttachedId, String newAttachedId);
        /// <summary>
        /// Raised from SaveFile with the id given to the constructor and newContentsId, and only
        /// after a changed copy has been stored and registered.
        /// </summary>
        public event UpdateAttachedFile updateAttachedFile;


        public MainWindow baseWindow;

        private ProgressWindow progressWindow;                    // 処理中表示用Window

        private BackgroundWorker Worker = null;                    // BackgroundWorker

        //ウィンドウサイズ
        private const Double hfHeightRatio = 0.112;
        private const Double buttonGridWidth = 220.0;              //ボタン配置領域横幅
        /// <summary>
        /// Set by WindowSizeChange and reused by Image_MouseMove to clamp the window to the screen,
        /// so WindowSizeChange must run before any drag.
        /// </summary>
        private Double zoom_ratio;                                //拡大率

        private String excelExt = "xls,xlsx";
        private String wordExt = "doc,docx";
        private String pptExt = "ppt,pptx";

        /// <summary>
        /// Path returned by the download, or null after a worker error; whether a file exists there
        /// decides both the completion branch and whether Window_Closed saves.
        /// </summary>
        private String contentsSavePath;
        private String tmpFilePath;
        /// <summary>
        /// Last write time of the temporary copy taken right after copying; SaveFile compares it
        /// with the time at close to detect edits.
        /// </summary>
        private DateTime dtUpdateBackup;
        private DateTime dtUpdate ;
        private String contentsId;
        /// <summary>
        /// Only the exact string "false" disables screenshots; any other value, including null,
        /// allows them.
        /// </summary>
        private String isAllowScreenShot;

        /// <summary>
        /// New id plus the original extension, used both as the temporary file name and as the
        /// saved contents name.
        /// </summary>
        private String newContentsId;

        /// <summary>
        /// PPTアプリケーション用
        /// </summary>
        ////////////////////////////////////////

        private Microsoft.Office.Interop.PowerPoint.Presentations objPresentations;

        /// <summary>
        /// Excelアプリケーション用
        /// </summary>
        ////////////////////////////////////////
        private Microsoft.Office.Interop.Excel.Application xlApp;
        private Microsoft.Office.Interop.Excel.Workbooks xlBooks;
        private Microsoft.Office.Interop.Excel.Workbook xlBook;

        //  ワードアプリケーション用
        private Microsoft.Office.Interop.Word.Application doApp;

        //  パワーポイントアプリケーション用
        private Microsoft.Office.Interop.PowerPoint.Application ppApp;


        //フォームのドラッグ状態記憶用
        private Boolean isButtonDown;
        //チップのドラッグ状態記憶用
        private Boolean isDragMoved;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="baseWindow"></param>
        public OkuLink_PlayAttachments(MainWindow baseWindow, String contentsId, String isAllowScreenShot)
        {
            InitializeComponent();

            this.baseWindow = baseWindow;
            this.contentsId = contentsId;
            this.isAllowScreenShot = isAllowScreenShot;

            Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;                // 進捗状況の報告を有効
            Worker.WorkerSupportsCancellation = true;           // キャンセルを有効
            Worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
            Worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
            Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);

            // Dimming is only a visual hint; Shot_MouseUp itself returns early when screenshots
            // are disabled.
            if(isAllowScreenShot == "false")
            {
                this.imgShot.Opacity = 0.5;
            }
            
        }

        /// <summary>
        /// ロード時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 処理中Window 作成
            progressWindow = new ProgressWindow(baseWindow);

            WindowSizeChange();

            Topmost = true;                 // いかなるウィンドウよりも最前面に表示する

            // Started from the UI thread, so Worker_RunWorkerCompleted runs back on that thread
            // and may close windows directly.
            Worker.RunWorkerAsync();        // バックグラウンドで処理を開始

            ShowProgress();                 // 処理中 Window 表示

        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; an exception here is not caught locally but arrives as
            // e.Error in Worker_RunWorkerCompleted.
            contentsSavePath = NetUtil.DownloadContents(0, this.contentsId, this.getLicenseCode());

            if(!System.IO.File.Exists(contentsSavePath))
            {
                return;
            }

            String ext = Path.GetExtension(contentsSavePath).ToLower().Replace(".", String.Empty);

            this.newContentsId = Utility.GetGuid(true) + "." + ext;

            tmpFilePath = FileUtil.getSystemTemporaryFolder() + this.newContentsId;

            //一時フォルダにファイル名を変更して作成
            if(System.IO.File.Exists(tmpFilePath))
            {
                // File.Copy without an overwrite flag throws when the target exists, so any
                // leftover file of the same name is removed first.
                System.IO.File.Delete(tmpFilePath);
            }

            System.IO.File.Copy(contentsSavePath, tmpFilePath);

            //ファイル更新日付をバックアップ
            dtUpdateBackup = System.IO.File.GetLastWriteTime(tmpFilePath);

            OpenFile();
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            HideProgress();             // 処理中 Window 取り除く

            // Clearing the path makes both File.Exists checks false, since File.Exists returns
            // false for null, so the window closes with an alert and Window_Closed skips SaveFile.
            if(e.Error != null)
            {
                LOGGER.Error(e.Error);
                contentsSavePath = null;
            }

            if(!System.IO.File.Exists(contentsSavePath))
            {
                
                this.Close();
                baseWindow.ShowAlertMessage("ファイルのダウンロードに失敗しました。");

                isButtonDown = false;

                return;
            }

            baseWindow.WindowState = WindowState.Minimized;

            baseWindow.Visibility = Visibility.Hidden;
        }

        //ウィンドウ終了処理
        private void Window_Closed(object sender, EventArgs e)
        {
            if(System.IO.File.Exists(contentsSavePath))
            {
                // Saving happens only when this toolbar closes, not when the opened application
                // exits, because OpenFile does not wait on the started process.
                SaveFile();
            }
        }

        //ファイルを開く
        private void OpenFile()
        {
            Process p = Process.Start(this.tmpFilePath);
        }

        //ファイルを保存する
        private void SaveFile()
        {
            String ext = Path.GetExtension(tmpFilePath).ToLower().Replace(".", String.Empty);

            dtUpdate = System.IO.File.GetLastWriteTime(tmpFilePath);

            //同じファイルだった場合更新不要
            if(dtUpdateBackup.CompareTo(dtUpdate) == 0)
            {
                // Equal timestamps mean the opened application did not write the file, so nothing
                // is copied, registered or raised.
                return;
            }

            //ファイル保存
            String saveFilePath = FileUtil.getContentsFolderPath(this.newContentsId, 0, this.getLicenseCode());

            System.IO.File.Copy(tmpFilePath, saveFilePath);

            //ユーザエージェントを更新
            String userAgent = this.UpdateUserAgent();

            //コンテンツ登録する
            NetUtil.SaveContentsTableData(this.newContentsId, "0", saveFilePath, userAgent);

            updateAttachedFile(contentsId, this.newContentsId);
        }

		/// <summary>
		/// WindowSizeChange
		/// </summary>
		public void WindowSizeChange()
		{
            System.Windows.Forms.Screen scr = Utility.GetCurrentScreen(this);
            Double width = scr.Bounds.Width;

			zoom_ratio = Utility.GetZoomRatio();

			Double ratio = width / 1920.0F;

			// Fixed 417 by 80 units divided by zoom_ratio; for example a ratio of 1.25 gives 333.6
			// by 64.
			this.Width = (338+79) / zoom_ratio ;
			this.Height = 80 / zoom_ratio;

            // Anchors the window to the top right: with a 1920-pixel screen and ratio 1.25, Left
            // is 1536 - 333.6 = 1202.4.
            this.Left = scr.Bounds.Width / zoom_ratio - this.Width;
            this.Top = 0;

            LOGGER.Debug(LogAssister.GetLogMessage("ウィンドウ初期表示設定Width:" ,Width));
            LOGGER.Debug(LogAssister.GetLogMessage("ウィンドウ初期表示設定Height:" ,Height));
            LOGGER.Debug(LogAssister.GetLogMessage("ウィンドウ初期表示設定Left:" ,Left));

        }

        #region ドラック＆ドロップ

        //ホバーしてマウスを移動している場合
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            //マウスがクリックされた場合
            if (isButtonDown == true)
            {
                //ドラック開始
                //チップ上での場合のみ可能と思われるので例外は検知する
                try
                {                   
                        //位置を絶対座標で取得しておく
                        System.Windows.Forms.Screen scr = Utility.GetCurrentScreen(this);
                        // DragMove returns only after the mouse button is released and throws
                        // InvalidOperationException if the left button is not down, which the
                        // catch below absorbs.
                        this.DragMove();

                        //移動後の位置が画面外判定

                        Double final_y = this.Top;
                        Double final_x = this.Left;

                        //右端
                        if (scr.Bounds.Width / this.zoom_ratio < final_x + this.Width)
                        {
                            this.Left = scr.Bounds.Width / this.zoom_ratio - this.Width;
                        }
                        else if (final_x < 0)
                        {
                            //左端
                            this.Left = 0;
                        }

                        //下部
                        if (scr.Bounds.Height / this.zoom_ratio < final_y + this.Height)
                        {
                            this.Top = scr.Bounds.Height / this.zoom_ratio - this.Height;
                        }
                        else if (final_y < 0)
                        {
                            //上部
                            this.Top = 0;
                        }
                }
                catch (System.InvalidOperationException)
                {
                    //チップ外だった場合はこっちにくる
                }

            }

            //マウスボタンがクリックされてない状態にしておく
            isButtonDown = false;
            // Any move, with or without a pressed button, marks a drag, so MouseUp counts as a
            // click only when no MouseMove arrived after MouseDown.
            isDragMoved = true;
        }

        #endregion

        #region "ドラッグと単なるクリックの判定"

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            LOGGER.Debug(LogAssister.GetLogMessage("Window_MouseDownイベント"));

            //ボタンのドラック以外は行わない
            if (e.ButtonState != MouseButtonState.Pressed){
                return;
            }
            if(e.ChangedButton != MouseButton.Left){
                return;
            }
            
            //マウスボタンが押下されたことを記憶
            isButtonDown = true;
            isDragMoved = false;

        }
        #endregion

        #region マウスアップイベント

        //キャンセル
        private void Cancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            LOGGER.Debug(LogAssister.GetLogMessage("Cancel_MouseUpイベント"));

            //マウスが動いた場合は処理をキャンセル
            if (!isDragMoved)
            {
                // Reports a cancel with an empty file name, then raises screenShotEnd, then
                // closes, which in turn runs Window_Closed and its save check.
                setFilePath("", SOURCE_ATTACHED, true);

                screenShotEnd();

                this.Close();
            }

            isButtonDown = false;

        }
        private void Shot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            LOGGER.Debug(LogAssister.GetLogMessage("Shot_MouseUpイベント"));

            //マウスが動いた場合は処理をキャンセル
            if (!isDragMoved)
            {
                if("false" == isAllowScreenShot)
                {
                    // Returns before isButtonDown is reset and before Cancel_MouseUp, so with
                    // screenshots disabled the toolbar stays open.
                    return;
                }

                TransparentWindow tw = new TransparentWindow();
                tw.Show();



                // The toolbar is hidden and pending UI work is flushed, followed by a 300 ms
                // pause, before capturing so that it is not drawn in the screenshot.
                this.Visibility = Visibility.Hidden;
                Utility.DoEvents();
                System.Threading.Thread.Sleep(300);

                // Captures the primary screen's working area from 0,0 and hands it to
                // ImageProcessing.CopyResizedFile, whose returned file name is reported.
                String filename = ImageProcessing.CopyResizedFile(ScreenCapture.ScreenShot(0, 0, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width, System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height));

                setFilePath(filename, SOURCE_ATTACHED, false);

                // ShowDialog blocks here until the DummyWindow, sized to the primary screen
                // bounds, is closed; only then is the TransparentWindow closed and the toolbar
                // shown again.
                new DummyWindow() { Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height, Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width }.ShowDialog();

                tw.Close();

                this.Visibility = Visibility.Visible;
            }

            isButtonDown = false;

            // isDragMoved is still false after a click, so this also raises setFilePath a second
            // time with cancel true, raises screenShotEnd and closes the toolbar.
            Cancel_MouseUp(null, null);

        }
        #endregion

        /// <summary>
        /// 処理中を表示する
        /// </summary>
        public void ShowProgress()
        {
            if (this.IsVisible && this.progressWindow != null)
            {
                this.progressWindow.Owner = this;
                this.progressWindow.Show();
            }
        }

        /// <summary>
        /// 処理中を隠す
        /// </summary>
        public void HideProgress()
        {
            if (this.IsVisible && this.progressWindow != null)
            {
                this.progressWindow.Hide();
            }
        }

        private String getLicenseCode()
        {
            // The login's forLoginUrlRandomString is what the download and contents-folder calls
            // receive as their license code.
            return baseWindow.GetLoginDto().forLoginUrlRandomString;
        }

        private String UpdateUserAgent()
        {
            LoginDto loginDto = baseWindow.GetLoginDto();

            String val01 = loginDto.loginUserId;
            // The token is built from the whole LoginDto by SecurityLogic.CreateOkuLinkToken; the
            // class id is sent as its decimal text.
            String val02 = SecurityLogic.CreateOkuLinkToken(loginDto);
            String val03 = loginDto.selectedClassId.ToString();

            //<USER_AGENT>OkuLink_FX<TAB><ユーザID><TAB><token値><TAB><クラスID></USER_AGENT>
            String userAgent = "OkuLink_FX" + "\t" + val01 + "\t" + val02 + "\t" + val03 ;

            return userAgent;
        }

    }
}
