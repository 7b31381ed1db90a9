using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;
using System.Diagnostics;
using OkuLink.Base;
using System.Security.Cryptography;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using WmConvert;
using System.Threading.Tasks;
using log4net;
using OkuLink.Dto;
using OkuLink.Properties;
using System.Net;
using OkuLink.Utility;
using OkuLink.Utility.Camera.WmvCapture;

namespace OkuLink.Utility.File
{
    /// <summary>
    /// OkuLink_FileExplorer.xaml の相互作用ロジック
    /// </summary>
    public partial class OkuLink_FileExplorer
    {
        /// <summary>
        /// The label and keyword arrays are parallel: index i of one belongs to index i of the
        /// other. InitLeftSideView walks them together and uses i as the panel index, and the
        /// teacher-only material entry takes the next index after the last keyword.
        /// </summary>
        static string[] dirLableList = new string[] { "カメラロール", "デスクトップ", "ネットワーク" };
        static string[] dirkeyWordList = new string[] { "CameraRoll", "DesktopDirectory", "NetWorkDrive" };
        private MessageWindow messageWindow = null;
        private ProgressWindow progressWindow = null;
        private ProgressMessageWindow progressMessageWindow = null;
        /// <summary>
        /// Carries everything one listing run needs into Worker.RunWorkerAsync: the panel to list,
        /// the keyword text captured when the run started, and whether the run came from history
        /// navigation. The background thread reads the keyword from here instead of from the text
        /// box.
        /// </summary>
        internal struct WorkerParam
        {
            private StackPanelExt panel;
            private string keyWord;
            private bool isNoHistoryChange;

            public StackPanelExt Panel { get { return panel; } }

            public string KeyWord { get { return keyWord; } }

            public bool IsNoHistoryChange { get { return isNoHistoryChange; } }

            public WorkerParam(StackPanelExt panel, string keyWord, bool isNoHistoryChange)
            {
                this.panel = panel;
                this.keyWord = keyWord;
                this.isNoHistoryChange = isNoHistoryChange;
            }
        }
        /// <summary>
        /// Raised once per imported picture with the path of its resized copy and cancel false, or
        /// by closeMe with "0" and cancel true, so a subscriber can tell a finished import from a
        /// dismissed dialog.
        /// </summary>
        public delegate void SetPictureFileName(string filename, string source, bool cancel);
        public event SetPictureFileName SetPictureFileNameA;
        /// <summary>
        /// Passed as the source argument of every event this window raises, so subscribers can tell
        /// imports made here from those made elsewhere.
        /// </summary>
        private static String SOURCE_DIALOG = "DIALOG";
        public delegate void SendVideoInfoToWeb(string videoId, string thumbnailId, string thumbnaleFilePath, string fileSize, string source, bool isCancel, string duration);
        public event SendVideoInfoToWeb SendVideoInfoToWebA;

        /// <summary>
        /// Set to true when the Use button starts an import and cleared by both import completion
        /// handlers. While it is true, left-view taps, right-view taps and further Use presses
        /// return at once, so the selection list cannot change while a worker is iterating it.
        /// </summary>
        private bool isExecute = false;
        /// <summary>
        /// Worker lists local folders and files, FlashWorker lists digital materials from the
        /// server, UseWorker imports ordinary files and UseFlashWorker imports digital materials.
        /// The two listing workers are cancelled and waited for before either is restarted.
        /// </summary>
        private BackgroundWorker Worker;
        private BackgroundWorker FlashWorker;
        private BackgroundWorker UseWorker;
        private BackgroundWorker UseFlashWorker;
        public MainWindow baseWindow;
        /// <summary>
        /// The left panel that stands for network drives. createParentDirIcon compares the selected
        /// left item with it to decide whether a drive root such as "Z:\" gets an up icon back to
        /// the drive list.
        /// </summary>
        private StackPanelExt netWorkItem = null;
        private List<StackPanelExt> leftSideViewList;
        private StackPanelExt leftSideSelectedItem;
        private List<StackPanelExt> rightSideViewList;
        private List<StackPanelExt> rightSideSelectedItemList;
        /// <summary>
        /// The last entry of backHistoryList is the view on screen, so a back step needs at least
        /// two entries. forwardHistoryList holds the views left by back steps, with the most recent
        /// at its end.
        /// </summary>
        private List<StackPanelExt> backHistoryList;
        private List<StackPanelExt> forwardHistoryList;
        /// <summary>
        /// Written by Worker_DoWork on the background thread and read in Worker_RunWorkerCompleted.
        /// It separates a failure (Cancelled together with isError) from an ordinary cancellation,
        /// which only sets Cancelled.
        /// </summary>
        private bool isError = false;
        /// <summary>
        /// Counts the files selected in the right view and moves in step with
        /// rightSideSelectedItemList. It is compared with FILE_SELECT_LIMIT before each new
        /// selection and is reset to 0 whenever the right view is cleared.
        /// </summary>
        private int selectCnt = 0;
        /// <summary>
        /// resolution_ratio scales the layout sizes, which were designed for a 1920-pixel-wide
        /// screen, to the current screen and zoom. It is also passed to every StackPanelExt, and
        /// CreateThumbnailToTemp uses it for the thumbnail size.
        /// </summary>
        private double zoom_ratio = 1;
        private double resolution_ratio = 1;

        /// <summary>
        /// File type filters for the local listing. Each switch that is on adds its extension list
        /// to the file name regex built in Worker_DoWork, and all four start on in the constructor
        /// and after a reset.
        /// </summary>
        private bool isPictureSwitchOn = false;
        private bool isVideoSwitchOn = false;
        private bool isVoiceSwitchOn = false;
        private bool isOtherSwitchOn = false;
        /// <summary>
        /// Characters rejected in search keywords. The keyword is spliced into
        /// Directory.GetDirectories and EnumerateFiles search patterns, where "*" and "?" would act
        /// as wildcards and the other characters are not allowed in file names.
        /// </summary>
        private const string PROHIBITION = "\\/:*?\"<>|";
        private const double HEADER_GRID_HEIGHT = 90;
        private const double LEFT_SIDE_VIEW_WIDTH = 300;
        /// <summary>
        /// Not a constant: WindowSizeChange scales it by resolution_ratio, and the left-view tap
        /// handlers reset it to 115 for folders or 250 for digital materials. These reset values
        /// are not scaled again.
        /// </summary>
        private double SEARCH_AREA_HEIGH = 115;
        /// <summary>
        /// Counts the items shown by the current listing. The worker threads increment it and the
        /// completion handlers read it, showing msgNoContents when it is still 0.
        /// </summary>
        private int fileCnt = 0;
        public delegate void SendVoiceInfoToWeb(string voiceId, string fileName, double totalTime, long fileSize, string source, bool isCancel);
        public event SendVoiceInfoToWeb SendVoiceInfoToWebA;
        private static log4net.ILog LOGGER = log4net.LogManager.GetLogger(typeof(OkuLink_FileExplorer));
        /// <summary>
        /// Target length in pixels of the longer side when a video is re-encoded. The shorter side
        /// is scaled to keep the aspect ratio.
        /// </summary>
        private static int MAX_VIDEO_WIDTH = 320;
        /// <summary>
        /// Size limit in bytes for imported media and other files. For example, a 12,000,000-byte
        /// mp4 exceeds it and is re-encoded, while a 9,000,000-byte pdf is copied as it is.
        /// </summary>
        private static long LIMIT_SIZE = 10000000;

        /// <summary>
        /// Separate WebClient instances for thumbnails and for material zip files, so each kind of
        /// download has its own completion handler. Both handlers clear getFlashFlg, and only the
        /// zip handler records failure.
        /// </summary>
        private WebClient fileDownload;
        private WebClient flashDownload;
        /// <summary>
        /// Code of the "all" subject panel. GetSelectSubjectList leaves it out, so the list sent to
        /// the server holds only real subject codes and is empty when only "all" is selected.
        /// </summary>
        private static readonly string SUBJECT_CODE_ALL = "subjectall";
        private List<SubjectDataView> subjectDataViewList = new List<SubjectDataView>();
        /// <summary>
        /// Grade id used for the material queries. addGrade sets it only when the login's grade is
        /// found among the server's grades, and OncbGradeChanged sets it when the user picks a
        /// grade.
        /// </summary>
        private string gradeDataView = string.Empty;
        private List<JsonFlashContentsData> flashContentsList = new List<JsonFlashContentsData>();
        /// <summary>
        /// Unit filter for material queries. It is empty when the blank first entry of cbUnit is
        /// selected.
        /// </summary>
        private string middleChapterId = string.Empty;
        /// <summary>
        /// Copy of the material keyword made on the UI thread in startFlashWork, because
        /// FlashWorker_DoWork reads this field on its own thread rather than the text box.
        /// </summary>
        private string strKeyWordFlash = string.Empty;
        /// <summary>
        /// Tells whether the grade and unit combo handlers are attached. They are attached after
        /// the first material listing completes and detached before the combos are reloaded, so
        /// refilling the combos does not start a load of its own. The flag keeps them from being
        /// attached twice.
        /// </summary>
        private bool flashDispFlg = false;
        /// <summary>
        /// Handshake between the download starters and the workers: it is set to true just before
        /// an asynchronous download begins and cleared by the completion handler, while the worker
        /// sleeps in a loop until it turns false.
        /// </summary>
        private bool getFlashFlg = false;
        /// <summary>
        /// Reset before each zip download and set by DownloadFlashCompleted when the download was
        /// cancelled or failed. UseFlashWorker_DoWork checks it after waiting and throws if it is
        /// set.
        /// </summary>
        private bool flashDownloadFailed = false;
        private string reFlashFile = string.Empty;
        /// <summary>
        /// Subject code preselected when the material view opens, taken from the "OpenFileFolder"
        /// application property. When it is empty, "all" is preselected instead.
        /// </summary>
        private string subjectCode = string.Empty;
        public delegate void SendFlashInfoToWeb(string flashFile,string flashContentId, string zipFileName, string materialName,bool isCancel);
        public event SendFlashInfoToWeb SendFlashInfoToWebA;
        /// <summary>
        /// Time of the last press on a scroll or search-area button. ScrollViewer_MouseMove ignores
        /// drags within 100 ms of it, so pressing a button does not also drag-scroll the view.
        /// </summary>
        private DateTime _MouseButtonDonwTimeStamp = new DateTime(DateTime.Now.Ticks);
        public delegate void SendOtherInfoToWeb(string contentsId, string fileName, string extension, bool isCancel);
        public event SendOtherInfoToWeb SendOtherInfoToWebA;

        /// <summary>
        /// Turns all four type filters on, wires the workers and download clients, and writes the
        /// extension lists into the static ConstLib fields, which the rest of the file reads. A
        /// FileFatalException shows its message and leaves the window open; any other exception
        /// also closes it.
        /// </summary>
        public OkuLink_FileExplorer(MainWindow baseWindow)
        {
            InitializeComponent();
            LOGGER.Info("[START]ファイルダイアログ");
            this.isPictureSwitchOn = true;
            this.isVideoSwitchOn = true;
            this.isVoiceSwitchOn = true;
            this.isOtherSwitchOn = true;
            this.baseWindow = baseWindow;
            try
            {   
                messageWindow = new MessageWindow();
                base.Activate();

                if (Application.Current.Properties["OpenFileFolder"] != null)
                {
                    subjectCode = Application.Current.Properties["OpenFileFolder"].ToString();
                }

                Worker = new BackgroundWorker();
                Worker.WorkerReportsProgress = true;
                Worker.WorkerSupportsCancellation = true;
                Worker.DoWork += new DoWorkEventHandler(Worker_DoWork);
                Worker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
                Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);

                FlashWorker = new BackgroundWorker();
                FlashWorker.WorkerReportsProgress = true;
                FlashWorker.WorkerSupportsCancellation = true;
                FlashWorker.DoWork += new DoWorkEventHandler(FlashWorker_DoWork);
                FlashWorker.ProgressChanged += new ProgressChangedEventHandler(FlashWorker_ProgressChanged);
                FlashWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FlashWorker_RunWorkerCompleted);

                UseWorker = new BackgroundWorker();
                UseWorker.WorkerReportsProgress = true;
                UseWorker.WorkerSupportsCancellation = true;
                UseWorker.DoWork += new DoWorkEventHandler(UseWorker_DoWork);
                UseWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UseWorker_RunWorkerCompleted);

                UseFlashWorker = new BackgroundWorker();
                UseFlashWorker.WorkerReportsProgress = true;
                UseFlashWorker.WorkerSupportsCancellation = true;
                UseFlashWorker.DoWork += new DoWorkEventHandler(UseFlashWorker_DoWork);
                UseFlashWorker.ProgressChanged += new ProgressChangedEventHandler(UseFlashWorker_ProgressChanged);
                UseFlashWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UseFlashWorker_RunWorkerCompleted);

                fileDownload = new WebClient();
                fileDownload.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted);
                fileDownload.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadPreogressChanged);

                flashDownload = new WebClient();
                flashDownload.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFlashCompleted);
                flashDownload.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadFlashPreogressChanged);

                leftSideViewList = new List<StackPanelExt>();
                rightSideViewList = new List<StackPanelExt>();
                rightSideSelectedItemList = new List<StackPanelExt>();
                backHistoryList = new List<StackPanelExt>();
                forwardHistoryList = new List<StackPanelExt>();

                // Extension lists hold lowercase names without the dot. Every lookup elsewhere
                // lowercases the file's extension and strips the dot before calling Contains.
                ConstLib.EXTENSIONS_LIST_PICTURE = GetExtensionList("bmp,png,jpg,jpeg");
                ConstLib.EXTENSIONS_LIST_VIDEO = GetExtensionList("mp4");
                ConstLib.EXTENSIONS_LIST_VOICE = GetExtensionList("wav,mp3");
                ConstLib.EXTENSIONS_LIST_OTHER = GetExtensionList("xls,doc,ppt,xlsx,docx,pptx,pdf,jtd,jtdc,jhd,jhdc");
                ConstLib.EXTENSIONS_LIST_FLASH = GetExtensionList("zip");
            }
            catch (FileFatalException ex)
            {
                LOGGER.Error(ex.Message, ex);
                this.messageWindow.Show(ex.Message);
            }
            catch (Exception ex)
            {
                LOGGER.Error(ex.Message, ex);
                this.messageWindow.Show(ex.Message);
                this.Close();
            }
        }

        /// <summary>
        /// 拡張子設定値より、対象拡張子リストを作成する。
        /// </summary>
        /// <param name="settingValue">拡張子設定値</param>
        private List<string> GetExtensionList(string settingValue)
        {
            LOGGER.Debug(string.Format("設定ファイルの拡張子設定を取得。Value：{0}", settingValue));
            List<string> ret = new List<string>();
            if (settingValue == null)
            {
                return ret;
            }
            string[] tmp = settingValue.Split(',');
            if (tmp.Length < 1)
            {
                throw new FileFatalException("アプリ設定不備：[各種対象ファイルの拡張子]項目には１個以上の拡張子を設定してください。");
            }
            return tmp.ToList<string>();
        }

        /// <summary>
        /// 起動時ウィンドウ設定
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.progressWindow = new ProgressWindow(this.baseWindow);
            this.progressMessageWindow = new ProgressMessageWindow(this.baseWindow);
            this.WindowSizeChange();
            InitLeftSideView();
            LeftStackPanelExt_MouseDown(this.leftSideViewList[0], null);
        }

        /// <summary>
        /// Scales the layout to the current screen. With a 1280-pixel-wide screen and a zoom ratio
        /// of 1, resolution_ratio is 1280 / 1920 ≈ 0.667, so the header row becomes 90 × 0.667 = 60
        /// pixels. Each call multiplies the current margins, font sizes and SEARCH_AREA_HEIGH
        /// again, so repeated calls scale them again each time. The search area starts collapsed at
        /// height 0.
        /// </summary>
        public void WindowSizeChange()
        {
            System.Windows.Forms.Screen cs = Utility.GetCurrentScreen(this);
            double width = cs.Bounds.Width;
            double height = cs.Bounds.Height;
            this.zoom_ratio = Utility.GetZoomRatio();
            this.resolution_ratio = (width / 1920) / this.zoom_ratio;
            this.GridHeaderRow.Height = new GridLength(HEADER_GRID_HEIGHT * this.resolution_ratio, GridUnitType.Pixel);
            this.rectSelectedItempath.Margin = new Thickness(this.rectSelectedItempath.Margin.Left * this.resolution_ratio);
            this.txtSelectedItemPath.FontSize = this.txtSelectedItemPath.FontSize * this.resolution_ratio;
            this.txtSelectedItemPath.Margin = new Thickness(this.txtSelectedItemPath.Margin.Left * this.resolution_ratio);
            this.GridLeftSideViewColumn.Width = new GridLength(LEFT_SIDE_VIEW_WIDTH * this.resolution_ratio);
            this.GridLeftSideViewLine.Margin = new Thickness(this.GridLeftSideViewLine.Margin.Left * this.resolution_ratio);
            this.LeftSideViewScrollViewer.Padding = new Thickness(this.LeftSideViewScrollViewer.Padding.Left * this.resolution_ratio);
            this.SEARCH_AREA_HEIGH = this.SEARCH_AREA_HEIGH * this.resolution_ratio;
            this.grdSearchInputAreaHeight.Height = new GridLength(0);
            this.rectKeyWord.Margin = new Thickness(this.rectKeyWord.Margin.Left * this.resolution_ratio);
            this.txtKeyWord.FontSize = this.txtKeyWord.FontSize * this.resolution_ratio;
            this.txtKeyWord.Margin = new Thickness(this.txtKeyWord.Margin.Left * this.resolution_ratio);
            this.GridDrawerRow.Height = new GridLength(45 * this.resolution_ratio);
            this.svRightScrollViewer.Padding = new Thickness(this.svRightScrollViewer.Padding.Left * this.resolution_ratio);
            this.imgSearchAreaSwitchDown.Margin = new Thickness(this.imgSearchAreaSwitchDown.Margin.Left * this.resolution_ratio);
        }

        /// <summary>
        /// 左ビュー初期表示処理
        /// </summary>
        private void InitLeftSideView()
        {
            for (int i = 0; i < dirkeyWordList.Length; ++i)
            {
                String path = getSpecialFolerPath(dirkeyWordList[i]);
                // "NETWORKDRIVE" is a marker path, not a real folder. Panels carrying it list
                // logical network drives instead of directory contents.
                if ("NETWORKDRIVE" == path)
                {
                    PathItem pathItem = new PathItem(path, dirLableList[i], @"img/icon_network.png", true);
                    StackPanelExt panel = new StackPanelExt(StackPanelExt.PanelType.LeftSide, pathItem, i, this.resolution_ratio, this.zoom_ratio);
                    panel.MouseDown += new MouseButtonEventHandler(LeftStackPanelExt_MouseDown);
                    leftSideViewList.Add(panel);
                    spnlLeftSideView.Children.Add(panel);
                    netWorkItem = panel;
                }
                else
                {
                    PathItem pathItem = new PathItem(path, dirLableList[i], @"img/icon_folder.png");
                    StackPanelExt panel = new StackPanelExt(StackPanelExt.PanelType.LeftSide, pathItem, i, this.resolution_ratio, this.zoom_ratio);
                    panel.MouseDown += new MouseButtonEventHandler(LeftStackPanelExt_MouseDown);
                    leftSideViewList.Add(panel);
                    spnlLeftSideView.Children.Add(panel);
                }
            }
            // The teacher-only material entry has an empty path and uses
            // LeftStackPanelExtFlash_MouseDown instead of the folder tap handler.
            if (this.GetTeacherFlag())
            {
                PathItem pathItem = new PathItem(String.Empty, @"デジタル教材", @"img/icon_flash_folder.png");
                StackPanelExt panel = new StackPanelExt(StackPanelExt.PanelType.LeftSide, pathItem, dirkeyWordList.Length, this.resolution_ratio, this.zoom_ratio);
                panel.MouseDown += new MouseButtonEventHandler(LeftStackPanelExtFlash_MouseDown);
                leftSideViewList.Add(panel);
                spnlLeftSideView.Children.Add(panel);
            }
        }

        /// <summary>
        /// キーワードから実際のパスを取得する
        /// </summary>
        private String getSpecialFolerPath(String keyWord)
        {
            string folderPath = null;
            switch (keyWord.ToUpper())
            {
                case "CAMERAROLL":
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    folderPath += @"\";
                    folderPath += @"Camera Roll";
                    if (!System.IO.Directory.Exists(folderPath))
                    {
                        System.IO.Directory.CreateDirectory(folderPath);
                    }
                    break;

                case "DESKTOPDIRECTORY":
                    folderPath = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    break;

                case "NETWORKDRIVE":
                    folderPath = "NETWORKDRIVE";
                    break;

                default:
                    folderPath = keyWord;
                    break;
            }
            return folderPath;
        }

        /// <summary>
        /// 右ビュー情報をクリアする。
        /// </summary>
        private void ClearRightSideView()
        {
            this.svRightScrollViewer.ScrollToTop();
            this.wpnlRightSideView.Children.Clear();
            this.rightSideViewList.Clear();
            this.selectCnt = 0;
        }

        /// <summary>
        /// 戻るアイコン作成
        /// </summary>
        /// <param name="path">フォルダパス</param>
        private void createParentDirIcon(String path)
        {
            if (!isRootFolder(path))
            {
                // 戻るパスが存在する場合
                DirectoryInfo parent = System.IO.Directory.GetParent(path);
                LOGGER.Debug(LogAssister.GetLogMessage("上層フォルダへ戻るアイコン作成。遷移先パス：", parent));
                // The label is two full-width spaces, so the icon shows without a visible name.
                StackPanelExt panel = new StackPanelExt(new PathItem(parent.FullName, "　　", @"img/icon_up.png"), this.resolution_ratio, this.zoom_ratio);
                panel.MouseDown += new MouseButtonEventHandler(RightStackPanelExt_MouseDown);
                rightSideViewList.Add(panel);
                wpnlRightSideView.Children.Add(panel);
            }
            else
            {
                if (leftSideSelectedItem.Equals(netWorkItem) && !"NETWORKDRIVE".Equals(path))
                {
                    LOGGER.Debug(LogAssister.GetLogMessage("上層フォルダへ戻るアイコン作成。遷移先パス：", "NETWORKDRIVE"));
                    StackPanelExt panel = new StackPanelExt(new PathItem("NETWORKDRIVE", "　　", @"img/icon_up.png", true), this.resolution_ratio, this.zoom_ratio);
                    panel.MouseDown += new MouseButtonEventHandler(RightStackPanelExt_MouseDown);
                    rightSideViewList.Add(panel);
                    wpnlRightSideView.Children.Add(panel);
                }
            }
        }

        /// <summary>
        /// パスがトップフォルダか判定する
        /// </summary>
        private bool isRootFolder(String path)
        {
            String root = System.IO.Path.GetPathRoot(path);
            return (string.Empty.Equals(root) || path.Equals(root));
        }

        /// <summary>
        /// 指定パスのフォルダリストを取得する
        /// </summary>
        private List<String> getFolders(string path, String keyword)
        {
            try
            {
                List<String> folders = new List<String>();

                StringBuilder regstr = new StringBuilder();
                regstr.Append("*");
                regstr.Append(keyword);
                regstr.Append("*");
                StringBuilder regex = new StringBuilder();
                regex.Append("(");
                regex.Append(Regex.Escape(keyword));
                regex.Append(")");
                String[] ff = System.IO.Directory.GetDirectories(path, regstr.ToString(), SearchOption.TopDirectoryOnly);
                foreach (String f in ff)
                {
                    if (System.Text.RegularExpressions.Regex.IsMatch(f, regex.ToString(), RegexOptions.IgnoreCase))
                    {
                        DirectoryInfo di = new DirectoryInfo(f);
                        // 隠し/システムフォルダ以外を取得
                        if ((di.Attributes & FileAttributes.Hidden) != (FileAttributes.Hidden)
                            && (di.Attributes & FileAttributes.System) != FileAttributes.System)
                        {
                            folders.Add(f);
                        }
                    }
                }
                folders.Sort();
                LOGGER.Debug(LogAssister.GetLogMessage("指定フォルダ内のフォルダ取得。検索結果：", ff));
                return folders;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// ネットワークドライブを取得する
        /// </summary>
        private List<String> getNewWorkDrive(string keyword)
        {
            try
            {
                List<String> folders = new List<String>();
                StringBuilder regex = new StringBuilder();
                regex.Append("^.*");
                regex.Append(Regex.Escape(keyword));
                regex.Append(".*$");
                string[] ff = System.IO.Directory.GetLogicalDrives();
                foreach (string f in ff)
                {
                    bool isMatch = Regex.IsMatch(f, regex.ToString(), RegexOptions.IgnoreCase);
                    if (isMatch)
                    {
                        DriveInfo drive = new DriveInfo(f);
                        if (drive.DriveType == DriveType.Network)
                        {
                            folders.Add(f);
                            LOGGER.Debug(string.Format("ネットワークドライブ取得:[{0}]", f));
                        }
                    }
                }
                folders.Sort();
                return folders;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #region 左ビュー関連
        /// <summary>
        /// Opens or closes the search area. A row height of 0 means closed, so the arrow icon flips
        /// and the row height animates between 0 and SEARCH_AREA_HEIGH over 100 ms. The timestamp
        /// is refreshed so the tap does not count as the start of a drag scroll.
        /// </summary>
        private void imgSearchAreaSwitchDown_MouseUp(Object sender, MouseButtonEventArgs e)
        {
            this._MouseButtonDonwTimeStamp = new DateTime(DateTime.Now.Ticks);
            bool isOpen = this.grdSearchInputAreaHeight.Height.Value == 0.0;
            BitmapImage img = null;
            if (isOpen)
            {
                img = new BitmapImage(new Uri(@"img/icon_triangle_up.png", UriKind.Relative));
            }
            else
            {
                img = new BitmapImage(new Uri(@"img/icon_triangle_down.png", UriKind.Relative));
            }
            this.imgSearchAreaSwitchDown.Source = img;
            var animation = new GridLengthAnimation() { From = new GridLength(isOpen ? 0 : SEARCH_AREA_HEIGH, GridUnitType.Pixel), To = new GridLength(isOpen ? SEARCH_AREA_HEIGH : 0, GridUnitType.Pixel), Duration = new TimeSpan(0, 0, 0, 0, 100) };
            grdSearchInputAreaHeight.BeginAnimation(RowDefinition.HeightProperty, animation);
        }
        /// <summary>
        /// 左ビューアイテムタップ処理
        /// </summary>
        private void LeftStackPanelExt_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (ViewUtil.IsDoubleTap())
            {
                return;
            }

            if (isExecute)
            {
                return;
            }

            //履歴のリセット
            this.backHistoryList = new List<StackPanelExt>();
            this.forwardHistoryList = new List<StackPanelExt>();

            bool isOpen = this.grdSearchInputAreaHeight.Height.Value > 0.0;
            SEARCH_AREA_HEIGH = 115;
            // SEARCH_AREA_HEIGH returns to the unscaled folder height 115 here. An open search
            // area is resized at once, while a closed one keeps height 0 until it is next opened.
            if (isOpen)
            {
                this.grdSearchInputAreaHeight.Height = new GridLength(SEARCH_AREA_HEIGH);
            }
            this.grdSearchInputArea.Visibility = System.Windows.Visibility.Visible;
            this.grdSearchInputAreaFlash.Visibility = System.Windows.Visibility.Hidden;

            // 左ビューのアイテムのタップ
            StackPanelExt leftSidePanel = (StackPanelExt)sender;
            LOGGER.Debug(LogAssister.GetLogMessage("左ビューのアイテムタップ処理。タップされたフォルダパス：", leftSidePanel.PathItem.Path));
            try
            {
                // The previous selection is cleared only if it is one of the left panels, which
                // also skips the null value it holds before the first tap.
                if (leftSideViewList.Contains(leftSideSelectedItem))
                {
                    leftSideSelectedItem.IsSelected = false;
                }
                leftSidePanel.IsSelected = true;
                leftSideSelectedItem = leftSidePanel;
                startWorker(leftSidePanel, false);
                this.txtSelectedItemPath.Text = GetSelectedItemPathText(leftSidePanel.PathItem.Path);
            }
            catch (DirectoryNotFoundException ex)
            {
                LOGGER.Error("左ビューアイテム選択エラー、選択されたフォルダが存在しません。", ex);
                messageWindow.Show("選択されたフォルダが存在しません。");
                Utility.DoEvents();
            }
        }

        /// <summary>
        /// ドライブパネルタップ処理
        /// </summary>
        private void NetDrivePanel_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            StackPanelExt leftSidePanel = (StackPanelExt)sender;
            if (leftSidePanel.IsSelected)
            {
                return;
            }
            if (leftSideViewList.Contains(leftSideSelectedItem))
            {
                leftSideSelectedItem.IsSelected = false;
            }
            leftSidePanel.IsSelected = true;
            leftSideSelectedItem = leftSidePanel;
        }
        #endregion

        #region 右ビュー関連

        /// <summary>
        /// 右ビューのアイテムのタップ
        /// </summary>
        private void RightStackPanelExt_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (isExecute)
            {
                return;
            }

            StackPanelExt rightSidePanel = (StackPanelExt)sender;

            LOGGER.Debug(LogAssister.GetLogMessage("右ビューのアイテムタップ処理。タップされたパス：", rightSidePanel.PathItem.Path));
            try
            {
                if (rightSidePanel.PathItem.IsFile)
                {
                    rightSidePanel.IsSelected = !rightSidePanel.IsSelected;
                    if (rightSidePanel.IsSelected)
                    {
                        // When the count has reached FILE_SELECT_LIMIT, the toggle just made is
                        // undone and OutMessage is shown. Grid_MouseDown hides the message again
                        // on the next tap.
                        if (selectCnt == int.Parse(Properties.Resources.FILE_SELECT_LIMIT))
                        {
                            rightSidePanel.IsSelected = false;
                            OutMessage.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            rightSideSelectedItemList.Add(rightSidePanel);
                            selectCnt++;
                        }
                    }
                    else
                    {
                        rightSideSelectedItemList.Remove(rightSidePanel);
                        selectCnt--;
                    }
                }
                else
                {
                    // ディレクトリの場合
                    startWorker(rightSidePanel, false);
                }
            }
            finally {

                changeButtonVisible();
            }
        }
        #endregion

        #region history handling
        /// <summary>
        /// 履歴の追加
        /// </summary>
        private void addBackHistory(StackPanelExt panel)
        {
            backHistoryList.Add(panel);

            if (backHistoryList.Count > 50)
            {
                // 51件以上になったら古い記録から削除する
                backHistoryList.RemoveAt(0);
            }
            forwardHistoryList.Clear();
        }
        #endregion

        #region ボタン押下処理
        /// <summary>
        /// 戻るボタン押下処理
        /// </summary>
        private void btnBack_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (backHistoryList.Count < 2)
            {
                return;
            }

            var panel = backHistoryList[backHistoryList.Count - 1];
            backHistoryList.Remove(panel);
            forwardHistoryList.Add(panel);

            var moveToPanel = backHistoryList[backHistoryList.Count - 1];
            LOGGER.Debug(LogAssister.GetLogMessage("戻るボタンタップ処理。遷移先パス。", moveToPanel.PathItem.Path));
            startWorker(moveToPanel, true);
            clearFocus();
        }

        /// <summary>
        /// 進むボタン押下処理
        /// </summary>
        private void btnFront_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (forwardHistoryList.Count < 1)
            {
                return;
            }
            var panel = forwardHistoryList[forwardHistoryList.Count - 1];
            LOGGER.Debug(LogAssister.GetLogMessage("進むボタンタップ処理。遷移先パス。", panel.PathItem.Path));
            forwardHistoryList.Remove(panel);
            backHistoryList.Add(panel);

            startWorker(panel, true);
            clearFocus();
        }

        /// <summary>
        /// 使うボタン押下処理
        /// </summary>
        private void btnUse_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            bool isFlash = false;
            if (rightSideSelectedItemList.Count < 1)
            {
                return;
            }
            if (isExecute)
            {
                return;
            }
            bool isContesLargeMovie = false;
            foreach (StackPanelExt panel in rightSideSelectedItemList)
            {
                String fileExtension = System.IO.Path.GetExtension(panel.PathItem.Path).ToLower().Replace(".", String.Empty);
                if (ConstLib.EXTENSIONS_LIST_VIDEO.Contains(fileExtension) || ConstLib.EXTENSIONS_LIST_VOICE.Contains(fileExtension))
                {
                    FileInfo fileInfo = new FileInfo(panel.PathItem.Path);
                    if (fileInfo.Length > long.Parse(Properties.Resources.FILE_MOVIE_SIZE_LIMIT))
                    {
                        isContesLargeMovie = true;
                        break;
                    }
                }
            }
            if (isContesLargeMovie)
            {
                ConfirmWindow confirmWindow = new ConfirmWindow(baseWindow, OkuLink.Properties.Resources.MSG_TOO_LARGE_MOVIE, false, false, true, true);
                if (confirmWindow.ShowDialog() != MessageReturnEnum.Yes)
                {
                    return;
                }
            }
            this.isExecute = true;
            clearFocus();
            foreach (StackPanelExt panel in rightSideSelectedItemList)
            {
                String fileExtension = System.IO.Path.GetExtension(panel.PathItem.Path).ToLower().Replace(".", String.Empty);
                if (ConstLib.EXTENSIONS_LIST_FLASH.Contains(fileExtension))
                {
                    isFlash = true;
                    break;
                }
            }
            if (isFlash)
            {
                importFlashFile();
            }else
            {
                this.ShowProgressMessage(OkuLink.Properties.Resources.MSG_IMPORTING);
                UseWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// 閉じるボタン押下処理
        /// </summary>
        private void Close_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            rightSideSelectedItemList.Clear();
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
                Utility.DoEvents();
            }
            closeMe();
        }

        /// <summary>
        /// 検索ボタン押下処理
        /// </summary>
        private void btnSearch_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (!Utility.IsValidString(txtKeyWord.Text, PROHIBITION))
            {
                messageWindow.Show(String.Format("キーワードには次の文字は使えません。{0}{1}", Environment.NewLine, PROHIBITION));
                txtKeyWord.Text = String.Empty;
                return;
            }

            // 現在表示しているパスの押下制御処理に渡す
            var panel = backHistoryList[backHistoryList.Count - 1];
            LOGGER.Debug(LogAssister.GetLogMessage("検索ボタン押下処理。検索キーワード：", txtKeyWord.Text));
            startWorker(panel, true);
            clearFocus();
        }

        /// <summary>
        /// リセットボタン押下処理
        /// </summary>
        private void btnReset_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            LOGGER.Debug(LogAssister.GetLogMessage("リセットボタン押下処理"));
            this.txtKeyWord.Text = String.Empty;
            this.isPictureSwitchOn = true;
            this.isVideoSwitchOn = true;
            this.isVoiceSwitchOn = true;
            this.isOtherSwitchOn = true;

            var panel = backHistoryList[backHistoryList.Count - 1];
            // ボタンの表示変更
            changeButtonVisible();
            btnSearch_MouseDown(this.btnSearch, null);
        }
        #endregion

        #region ボタン表示制御
        /// <summary>
        /// ボタン表示制御処理
        /// </summary>
        private void changeButtonVisible()
        {
            // 戻るボタンと進むボタン
            Uri btnBackResource = backHistoryList.Count < 2 ? new Uri(@"img/button_arrow_left_off.png", UriKind.Relative) : new Uri(@"img/button_arrow_left.png", UriKind.Relative);
            this.btnBack.Source = new BitmapImage(btnBackResource);
            Uri btnFrontResource = forwardHistoryList.Count < 1 ? new Uri(@"img/button_arrow_right_off.png", UriKind.Relative) : new Uri(@"img/button_arrow_right.png", UriKind.Relative);
            this.btnFront.Source = new BitmapImage(btnFrontResource);

            //使うボタン
            Uri btnUseResource = rightSideSelectedItemList.Count < 1 ? new Uri(@"img/button_use_off.png", UriKind.Relative) : new Uri(@"img/button_use.png", UriKind.Relative);
            this.btnUse.Source = new BitmapImage(btnUseResource);

            // 右ビュー上下スクロールボタン
            IScrollProvider verticalSP = UIElementAutomationPeer.CreatePeerForElement(this.svRightScrollViewer).GetPattern(System.Windows.Automation.Peers.PatternInterface.Scroll) as IScrollProvider;
            if (!verticalSP.VerticallyScrollable)
            {
                btnScrollUp.Visibility = System.Windows.Visibility.Hidden;
                btnScrollDown.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                btnScrollDown.Visibility = System.Windows.Visibility.Visible;
                if (verticalSP.VerticalScrollPercent <= 0)
                {
                    btnScrollUp.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    btnScrollUp.Visibility = System.Windows.Visibility.Visible;
                }
                if (verticalSP.VerticalScrollPercent > 99.9)
                {
                    btnScrollDown.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            if (this.svHeaderScrollViewer.ExtentWidth <= this.svHeaderScrollViewer.ViewportWidth)
            {
                btnScrollLeft.Visibility = System.Windows.Visibility.Hidden;
                btnScrollRight.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                btnScrollRight.Visibility = System.Windows.Visibility.Visible;
                if (this.svHeaderScrollViewer.HorizontalOffset <= 0)
                {
                    btnScrollLeft.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    btnScrollLeft.Visibility = System.Windows.Visibility.Visible;
                }
                if (this.svHeaderScrollViewer.HorizontalOffset >= (this.svHeaderScrollViewer.ExtentWidth - this.svHeaderScrollViewer.ViewportWidth))
                {
                    btnScrollRight.Visibility = System.Windows.Visibility.Hidden;
                }
            }

            var img_pkt = "img/icon_picture_on.png";
            var imf_pkf = "img/icon_picture_off.png";
            var img_vlt = "img/icon_video_on.png";
            var img_vlf = "img/icon_video_off.png";
            var img_vet = "img/icon_voice_on.png";
            var img_vef = "img/icon_voice_off.png";
            var img_ort = "img/icon_other_on.png";
            var img_orf = "img/icon_other_off.png";
            if (this.isPictureSwitchOn)
            {
                this.SetSwitchSouce(this.imgPictureSwitch, img_pkt);
            }
            else
            {
                this.SetSwitchSouce(this.imgPictureSwitch, imf_pkf);
            }
            if (this.isVideoSwitchOn)
            {
                this.SetSwitchSouce(this.imgVideoSwitch, img_vlt);
            }
            else
            {
                this.SetSwitchSouce(this.imgVideoSwitch, img_vlf);
            }
            if (this.isVoiceSwitchOn)
            {
                this.SetSwitchSouce(this.imgVoiceSwitch, img_vet);
            }
            else
            {
                this.SetSwitchSouce(this.imgVoiceSwitch, img_vef);
            } 
            if (this.isOtherSwitchOn)
            {
                this.SetSwitchSouce(this.imgOtherSwitch, img_ort);
            }
            else
            {
                this.SetSwitchSouce(this.imgOtherSwitch, img_orf);
            }

            // The divider colour follows the search area: one colour while it is open (height
            // above 0) and another while it is closed.
            if (this.grdSearchInputAreaHeight.Height.Value > 0.0)
            {
                this.gridLine1.Background = new SolidColorBrush(Color.FromArgb((byte)0xFF, (byte)0x65, (byte)0x74, (byte)0xc4));
            }
            else
            {
                this.gridLine1.Background = new SolidColorBrush(Color.FromArgb((byte)0xFF, (byte)0xac, (byte)0xc3, (byte)0xef));
            }
        }
        /// <summary>
        /// BeginInit/EndInit load the image with its UriSource set. The image is frozen after it is
        /// assigned, so it can no longer change.
        /// </summary>
        private void SetSwitchSouce(System.Windows.Controls.Image ctrl, string src)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new System.Uri(src, UriKind.Relative);
            image.EndInit();
            ctrl.Source = image;
            ctrl.Source.Freeze();

        }
        #endregion

        /// <summary>
        /// 画面を閉じたときの処理
        /// </summary>
        private void FileExplorer_Closed(object sender, EventArgs e)
        {
            LOGGER.Info("[END]ファイルダイアログ");
        }

        /// <summary>
        /// 画面を閉じた時の共通処理。
        /// </summary>
        private void closeMe()
        {
            SetPictureFileNameA("0", SOURCE_DIALOG, true);
            this.Close();
        }
        /// <summary>
        /// Closing counterpart for the material import: it raises the material event with "0"
        /// values and cancel true, then closes.
        /// </summary>
        private void closeMeFlash()
        {
            SendFlashInfoToWebA("0", "0", "0", "0", true);
            this.Close();
        }


        #region 右ビュー上下スクロール処理
        /// <summary>
        /// Moves up by one viewport height, clamped at 0. At offset 400 with a 600-pixel viewport,
        /// the target is -200, which becomes 0.
        /// </summary>
        private void btnScrollUp_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this._MouseButtonDonwTimeStamp = new DateTime(DateTime.Now.Ticks);
            double nowTarget = this.svRightScrollViewer.VerticalOffset;
            double viewHeight = this.svRightScrollViewer.ViewportHeight;
            double moveTarget = nowTarget - viewHeight;
            if (moveTarget < 0)
            {
                moveTarget = 0;
            }
            this.svRightScrollViewer.ScrollToVerticalOffset(moveTarget);
            LOGGER.Debug(String.Format("UpTarget={0}", moveTarget));
        }
        /// <summary>
        /// Moves down by one viewport height, clamped to the last full page. With an extent of
        /// 2000, a viewport of 600 and an offset of 1200, the target 1800 is reduced to 2000 − 600
        /// = 1400.
        /// </summary>
        private void btnScrollDown_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.extentHeight = this.svRightScrollViewer.ExtentHeight;
            this._MouseButtonDonwTimeStamp = new DateTime(DateTime.Now.Ticks);
            double nowTarget = this.svRightScrollViewer.VerticalOffset;
            double viewHeight = this.svRightScrollViewer.ViewportHeight;
            double moveTarget = nowTarget + viewHeight;
            if (moveTarget > (this.extentHeight - viewHeight))
            {
                moveTarget = (this.extentHeight - viewHeight);
            }
            this.svRightScrollViewer.ScrollToVerticalOffset(moveTarget);
            LOGGER.Debug(String.Format("DownTarget={0},Height={1}", moveTarget, this.extentHeight));
        }
        #endregion

        #region 右ビュー左右スクロール処理
        /// <summary>
        /// Pages the subject header strip left by its viewport width, stopping at offset 0.
        /// </summary>
        private void btnScrollLeft_MouseDown(object sender, MouseButtonEventArgs e)
        {
            double nowTarget = this.svHeaderScrollViewer.HorizontalOffset;
            double viewWidth = this.svHeaderScrollViewer.ViewportWidth;
            double moveTarget = nowTarget - viewWidth;
            if (moveTarget < 0)
            {
                moveTarget = 0;
            }
            this.svHeaderScrollViewer.ScrollToHorizontalOffset(moveTarget);
            LOGGER.Debug(String.Format("LeftTarget={0}", moveTarget));
        }
        /// <summary>
        /// Pages the header strip right by its viewport width, clamped to ExtentWidth minus
        /// ViewportWidth so the last subjects end at the right edge.
        /// </summary>
        private void btnScrollRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.extentWidth = this.svHeaderScrollViewer.ExtentWidth;
            double nowTarget = this.svHeaderScrollViewer.HorizontalOffset;
            double viewWidth = this.svHeaderScrollViewer.ViewportWidth;
            double moveTarget = nowTarget + viewWidth;
            if (moveTarget > (this.extentWidth - viewWidth))
            {
                moveTarget = (this.extentWidth - viewWidth);
            }
            this.svHeaderScrollViewer.ScrollToHorizontalOffset(moveTarget);
            LOGGER.Debug(String.Format("RightTarget={0},Width={1}", moveTarget, this.extentHeight));
        }
        #endregion
        #region 右ビュードラック＆スクロール処理

        /// <summary>
        /// Drag-scroll state captured on left-button press: the pointer position inside the right
        /// viewer and that viewer's offsets at the same moment. MouseMove measures from these.
        /// </summary>
        private Point _startPoint; // ドラックの開始点のマウス位置
        private Point _startPosition; // ドラック時のスクロールビューアのスクロール位置
        private double extentHeight;
        private double extentWidth;


        //マウスのドラック中のスクロール開始処理
        private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._startPoint = e.GetPosition(this.svRightScrollViewer);
            ScrollViewer viewer = this.svRightScrollViewer;
            this._startPosition = new Point(viewer.HorizontalOffset, viewer.VerticalOffset);
        }

        //マウスのドラック中のスクロール動作
        private void ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                TimeSpan ts = DateTime.Now - this._MouseButtonDonwTimeStamp;
                if (ts.TotalMilliseconds < 100)
                {
                    return;
                }
                ScrollViewer viewer = (ScrollViewer)sender;
                Point p = e.GetPosition((ScrollViewer)sender);
                if (viewer.PanningMode == PanningMode.VerticalFirst | viewer.PanningMode == PanningMode.VerticalOnly)
                {
                    viewer.ScrollToVerticalOffset(this._startPosition.Y + (p.Y - this._startPoint.Y) * -1);
                }
                else if (viewer.PanningMode == PanningMode.HorizontalFirst | viewer.PanningMode == PanningMode.HorizontalOnly)
                {
                    viewer.ScrollToVerticalOffset(this._startPosition.X + (p.X - this._startPoint.X) * -1);
                }
            }
        }


        #endregion

        #region Touch Kit関連

        /// <summary>
        /// キーボードを呼び出す処理（非同期）
        /// </summary>
        public async void CallKeyBoard(int num)
        {
            if (OkuLink.Utility.KeyboardUtil.IsControlKeyboard())
            {
                await Task.Run(() =>
                {
                    OkuLink.Utility.KeyboardUtil.Show(0);
                });
            }
        }

        /// <summary>
        /// キーボードを閉じる処理
        /// </summary>
        public async void closeKeyBoard()
        {
            if (OkuLink.Utility.KeyboardUtil.IsControlKeyboard())
            {
                await Task.Run(() =>
                {
                    OkuLink.Utility.KeyboardUtil.Close();
                });
            }
        }

        /// <summary>
        /// 他の箇所を選択し、入力テキストボックスの入力カーソルを解除する
        /// </summary>

        public void clearFocus()
        {
            closeKeyBoard();
        }
        #endregion

        /// <summary>
        /// Scrolling changes whether the up and down buttons apply, so their visibility is
        /// recalculated on every scroll change.
        /// </summary>
        private void svRightScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.changeButtonVisible();
        }

        private void RootGrid_TouchDown(object sender, TouchEventArgs e)
        {
            this.txtKeyWord.Focus();
            CallKeyBoard(0);
        }
        /// <summary>
        /// Mouse events produced from stylus input are skipped, because RootGrid_StylusDown already
        /// focused the box, opened the keyboard and marked the stylus event handled.
        /// </summary>
        private void RootGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            this.txtKeyWord.Focus();
            CallKeyBoard(0);
        }
        private void RootGrid_StylusDown(object sender, StylusEventArgs e)
        {
            this.txtKeyWord.Focus();
            CallKeyBoard(0);
            e.Handled = true;
        }
        private void RootGridFlash_TouchDown(object sender, TouchEventArgs e)
        {
            this.txtKeyWordFlash.Focus();
            CallKeyBoard(0);
        }
        private void RootGridFlash_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            this.txtKeyWordFlash.Focus();
            CallKeyBoard(0);
        }
        private void RootGridFlash_StylusDown(object sender, StylusEventArgs e)
        {
            this.txtKeyWordFlash.Focus();
            CallKeyBoard(0);
            e.Handled = true;
        }


        #region Worker メソッド（非同期処理）
        /// <summary>
        /// 右ビュー上に表示するアイテムを生成し、表示するWorkerスレッドを開始する。
        /// </summary>
        /// <param name="panel">左ビューアイテム押下情報</param>
        /// <param name="isNoHistoryChange">履歴追加フラグ</param>
        private void startWorker(StackPanelExt panel, bool isNoHistoryChange)
        {
            if (!isNoHistoryChange)
            {
                // 表示履歴追加
                this.addBackHistory(panel);
            }

            // Worker停止
            if (FlashWorker.IsBusy)
            {
                FlashWorker.CancelAsync();
                while (FlashWorker.IsBusy)
                {
                    Thread.Sleep(100);
                    Utility.DoEvents();
                }
            }
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
                while (Worker.IsBusy)
                {
                    Thread.Sleep(100);
                    Utility.DoEvents();
                }
            }

            fileCnt = 0;
            this.msgNoContents.Visibility = System.Windows.Visibility.Hidden;
            // Worker開始
            WorkerParam param = new WorkerParam(panel, txtKeyWord.Text, isNoHistoryChange);
            Worker.RunWorkerAsync(param);
        }

        /// <summary>
        /// フォルダアイコン作成
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            isError = false;
            WorkerParam param = (WorkerParam)e.Argument;
            try
            {
                int progressPercentage = 0;
                List<string> folders = null;
                if (param.Panel.PathItem.IsNetWorkItem)
                {
                    //ネットワークドライブの取得
                    folders = getNewWorkDrive(param.KeyWord);
                }
                else
                {
                    folders = getFolders(param.Panel.PathItem.Path, param.KeyWord);
                }
                // 右ビューを初期化
                Worker.ReportProgress(-9901, param.Panel.PathItem);
                // 上へ戻るアイコンを作成
                Worker.ReportProgress(-9902, param.Panel.PathItem);
                // Cancellation is checked before each item, so a new listing waits for at most one
                // item plus its sleep. The 50 ms pause spaces out the UI updates.
                foreach (String folder in folders)
                {
                    if (Worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    LOGGER.Debug(LogAssister.GetLogMessage("フォルダアイコン作成。フォルダパス：", folder));
                    PathItem pathItem = new PathItem(folder);
                    Worker.ReportProgress(progressPercentage, pathItem);
                    progressPercentage++;
                    Thread.Sleep(50);
                    fileCnt++;
                }

                // キーワードでファイルの絞込み、引数のフォルダのファイル名とパスを取得
                StringBuilder regstr = new StringBuilder();
                regstr.Append("*");
                regstr.Append(param.KeyWord);
                regstr.Append("*");
                //最後に"."を入れないとフォルダが取得されてしまう。
                regstr.Append(".");
                regstr.Append("*");
                StringBuilder regex = new StringBuilder();
                regex.Append("^.*");
                regex.Append(Regex.Escape(param.KeyWord));
                regex.Append(".*");
                // The group opens with an alternative that matches a literal backslash. Each
                // enabled extension appends "|ext", so the pattern stays valid even with every
                // switch off, and in that case no file name can match.
                regex.Append(@"\.(\\");
                if (isPictureSwitchOn)
                {
                    foreach (String ext in ConstLib.EXTENSIONS_LIST_PICTURE)
                    {
                        regex.Append("|");
                        regex.Append(ext);
                    }
                }
                if (isVideoSwitchOn)
                {
                    foreach (String ext in ConstLib.EXTENSIONS_LIST_VIDEO)
                    {
                        regex.Append("|");
                        regex.Append(ext);
                    }
                }
                if (isVoiceSwitchOn)
                {
                    foreach (String ext in ConstLib.EXTENSIONS_LIST_VOICE)
                    {
                        regex.Append("|");
                        regex.Append(ext);
                    }
                }
                if (isOtherSwitchOn)
                {
                    foreach (String ext in ConstLib.EXTENSIONS_LIST_OTHER)
                    {
                        regex.Append("|");
                        regex.Append(ext);
                    }
                }
                regex.Append(")$");
                // For the network drive list only drives are shown, so the method returns here
                // after the folders.
                if (param.Panel.PathItem.IsNetWorkItem)
                {
                    return;
                }
                // Sorted newest first by last write time. OrderByDescending reads every matching
                // file and its time before the first item is posted.
                var files = System.IO.Directory.EnumerateFiles(param.Panel.PathItem.Path, regstr.ToString(), SearchOption.TopDirectoryOnly)
                    .OrderByDescending(f => System.IO.File.GetLastWriteTime(f));

                // ファイルアイコンの作成
                foreach (String file in files)
                {
                    if (Worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    FileInfo fileInfo = new FileInfo(file);
                    // Zero-length files are skipped entirely: no icon and no count. Non-empty
                    // files that fail the regex still get the sleep and are still counted in
                    // fileCnt.
                    if (fileInfo.Length > 0)
                    {
                        String fileExtension = fileInfo.Extension.Replace(".", String.Empty).ToLower();
                        if (Regex.IsMatch(fileInfo.Name, regex.ToString(), RegexOptions.IgnoreCase))
                        {
                            PathItem pathItem = new PathItem(file);
                            // The video thumbnail is built on this thread before the item is
                            // posted, so the UI thread never does the slow decoding.
                            CreateThumbnailToTemp(pathItem);
                            Worker.ReportProgress(progressPercentage, pathItem);
                            progressPercentage++;
                        }
                        if (ConstLib.EXTENSIONS_LIST_VIDEO.Contains(fileExtension))
                        {
                            //サムネイル生成時間が遅いため、同時並列処理時間を稼ぐ。
                            Thread.Sleep(300);
                        }
                        else
                        {
                            //サムネイル生成時間が遅いため、同時並列処理時間を稼ぐ。
                            Thread.Sleep(200);
                        }
                        fileCnt++;
                    }
                }
            }
            catch (System.UnauthorizedAccessException ex)
            {
                // 権限エラー
                LOGGER.Error("右ビューアイテムタップ処理、タップされたフォルダへのアクセス権限がありません。", ex);
                e.Cancel = true;
                isError = true;
            }
            catch (PathTooLongException ex)
            {
                // パス長エラー
                LOGGER.Error("右ビューアイテムタップ処理、タップされたフォルダへのアクセス権限がありません。", ex);
                e.Cancel = true;
                isError = true;
            }
            catch (DirectoryNotFoundException ex)
            {
                // パスが見つからない
                LOGGER.Debug(String.Format("指定されたフォルダ「{0}」が存在しない。", param.Panel.PathItem.Path));
                LOGGER.Debug(ex.Message, ex);
                e.Cancel = true;
                isError = true;
            }
            catch (Exception ex)
            {
                LOGGER.Error("右ビューアイテムタップ処理、タップされたフォルダへのアクセス権限がありません。", ex);
                e.Cancel = true;
                isError = true;
            }
        }

        // 動画サムネイルの作成
        private void CreateThumbnailToTemp(PathItem pathItem)
        {
            String file = pathItem.Path;
            double width = 320 * resolution_ratio - 30;
            double height = width / 16 * 10;
            String fileExtension = System.IO.Path.GetExtension(pathItem.Path).ToLower().Replace(".", String.Empty);
            if (ConstLib.EXTENSIONS_LIST_VIDEO.Contains(fileExtension))
            {
                // 動画の場合
                String md5 = FileUtil.GetFileMD5SumCheck(file);
                String thumbnaleFilePath = FileUtil.GetTempFolderPath() + md5 + ".jpeg";
                //引数のフォルダが負荷があるため、待ち時間が長くなる可能性がある。
                if (!System.IO.File.Exists(thumbnaleFilePath))
                {
                    VideoUtil videoUtil = new VideoUtil();
                    videoUtil.CreateVideoThumbnailInstance(file, width, height, 0, thumbnaleFilePath);
                }
            }
        }

        /// <summary>
        /// フォルダ、ファイルアイコンを右ビュー上に配置
        /// </summary>
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (e.ProgressPercentage == -9901)
                {
                    // 右ビュー上に配置された全てのアイテムを削除
                    this.ClearRightSideView();
                    rightSideSelectedItemList.Clear();
                    changeButtonVisible();
                    PathItem param = (PathItem)e.UserState;
                    this.txtSelectedItemPath.Text = GetSelectedItemPathText(param.Path);
                }
                else if (e.ProgressPercentage == -9902)
                {
                    // 右ビュー上に上へ戻るアイコンを配置
                    PathItem param = (PathItem)e.UserState;
                    createParentDirIcon(param.Path);
                }
                else
                {
                    // 右ビュー上にフォルダ、ファイルアイコンを配置
                    PathItem param = (PathItem)e.UserState;
                    StackPanelExt panel = new StackPanelExt(StackPanelExt.PanelType.RightSide, param, e.ProgressPercentage, this.resolution_ratio, this.zoom_ratio);
                    panel.MouseDown += new MouseButtonEventHandler(RightStackPanelExt_MouseDown); ;
                    rightSideViewList.Add(panel);
                    wpnlRightSideView.Children.Add(panel);
                }
            }
            catch (Exception ex)
            {
                LOGGER.Error("ファイルサムネイル生成失敗。", ex);
            }
        }

        /// <summary>
        /// 右ビュー表示完了時の処理
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled && isError)
            {
                messageWindow.Show("アクセスが拒否されました。");
            }
            if (fileCnt == 0)
            {
                this.msgNoContents.Visibility = System.Windows.Visibility.Visible;
            }
            // ボタンの表示変更
            changeButtonVisible();
        }

        /// <summary>
        /// 画像を縮小してJPEGファイルとして保存する
        /// </summary>
        private void copySourceImageToWebFolder(System.Drawing.Bitmap src, String target)
        {
            System.Drawing.Bitmap bmpTemp = ImageProcessing.HighQualityResize(src, 1920, 1080);
            ImageProcessing.SaveJpegFile(target, 80, bmpTemp);
            bmpTemp.Dispose();
        }

        #endregion

        #region 使い方メッセージ消去処理
        /// <summary>
        /// メッセージ領域のタップ処理
        /// </summary>
        private void Grid_MouseDown(object sender, EventArgs e)
        {
            OutMessage.Visibility = System.Windows.Visibility.Collapsed;
        }

        #endregion
        #region 種別スイッチクリックイベント処理
        /// <summary>
        /// ファイル種別スイッチのタップ処理
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            switch (((FrameworkElement)e.Source).Name)
            {
                case "imgPictureSwitch":
                    this.isPictureSwitchOn = !this.isPictureSwitchOn;
                    break;
                case "imgVideoSwitch":
                    this.isVideoSwitchOn = !this.isVideoSwitchOn;
                    break;
                case "imgVoiceSwitch":
                    this.isVoiceSwitchOn = !this.isVoiceSwitchOn;
                    break;
                case "imgOtherSwitch":
                    this.isOtherSwitchOn = !this.isOtherSwitchOn;
                    break;
                default:
                    break;
            }
            // ボタンの表示変更
            changeButtonVisible();
            btnSearch_MouseDown(this.btnSearch, null);
        }
        #endregion

        #region 使うクリックイベント処理

        /// <summary>
        /// 使うボタンの押下処理。ここで各ファイルをアプリに取り込む。
        /// </summary>
        private void importPictureFile(StackPanelExt panel)
        {
            string file = ImageProcessing.CopyResizedFile(panel.PathItem.Path);
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                SetPictureFileNameA(file, SOURCE_DIALOG, false);
            }));
        }

        /// <summary>
        /// Imports one video: a new GUID plus ".mp4" names the copy in the type-5 contents folder.
        /// The file is copied or re-encoded to fit LIMIT_SIZE, and its cached thumbnail is copied
        /// into the type-4 folder. Both are registered with NetUtil using a fresh user agent, and
        /// the IDs, size and duration go out through SendVideoInfoToWebA.
        /// </summary>
        private void importVideoFile(StackPanelExt panel)
        {
            string videoContentID = Utility.GetGuid(true) + ".mp4";
            string videoContentFile = FileUtil.getContentsFolderPath(videoContentID, 5, getLicenseCode());
            SendMp4FileToContentsFolder(panel.PathItem.Path, videoContentFile);

            string thumbnailId = Utility.GetGuid(true);
            FileInfo fileInfo = new FileInfo(videoContentFile);
            long fileSize = fileInfo.Length;
            string duration = FileUtil.getMP4Duration(videoContentFile);
            string imageFile = FileUtil.getContentsFolderPath(thumbnailId, 4, getLicenseCode());
            // This expects the cached thumbnail that CreateThumbnailToTemp wrote while the folder
            // was listed. File.Copy throws if it is missing.
            System.IO.File.Copy(panel.PathItem.ThumbnalPath, imageFile);
            string userAgent = UpdateUserAgent();
            NetUtil.SaveContentsTableData(thumbnailId, "4", imageFile, userAgent);
            NetUtil.SaveContentsTableData(videoContentID, "5", videoContentFile, userAgent);

            this.Dispatcher.BeginInvoke((Action)(()=>
            {
                SendVideoInfoToWebA(videoContentID, thumbnailId, panel.PathItem.ThumbnalPath, fileSize.ToString(), SOURCE_DIALOG, false,duration);
            }));
        }

        /// <summary>
        /// 動画ファイルを圧縮してコンテンツフォルダにコピーする。
        /// </summary>
        /// <param name="contentsFile"></param>
        /// <param name="savePath"></param>
        private void SendMp4FileToContentsFolder(String contentsFile, String savePath)
        {
            if (new FileInfo(contentsFile).Length < LIMIT_SIZE)
            {
                System.IO.File.Copy(contentsFile, savePath);
            }
            else
            {
                int height = 0;
                int width = 0;
                VideoUtil.GetVideoSize(contentsFile, out width, out height);
                int newWidth;
                int newHeight;
                if (width > height)
                {
                    //横長ファイル
                    newWidth = MAX_VIDEO_WIDTH;
                    newHeight = (int)Math.Ceiling((double)newWidth / width * height);
                }
                else
                {
                    //縦長ファイル
                    newHeight = MAX_VIDEO_WIDTH;
                    newWidth = (int)Math.Ceiling((double)newHeight / height * width);
                }

                //圧縮コマンド文字列を作成
                var args = " -y -i \"{0}\" -loglevel quiet -ac 1 -preset ultrafast -s {2}x{3} \"{1}\"";
                var encodeFile = new StringBuilder();
                encodeFile.Append(FileUtil.getExecutingDirector());
                encodeFile.Append("\\middle\\ffmpeg\\ffmpeg.exe");
                if (!System.IO.File.Exists(encodeFile.ToString()))
                {
                    throw new Exception("動画エンコードできません。エンコード用コマンドファイルが存在しません。");
                }
                String cmdArgs = String.Format(args, contentsFile, savePath, newWidth, newHeight);

                //動画圧縮処理
                LOGGER.Debug(String.Format("動画ファイル圧縮命令[{0}]", encodeFile));
                LOGGER.Debug(String.Format("動画ファイル圧縮引数[{0}]", cmdArgs));
                Process p = new Process
                {
                    StartInfo =
                    {
                        FileName = encodeFile.ToString(),
                        Arguments =  cmdArgs,
                        CreateNoWindow = true,
                        UseShellExecute = false
                    }
                };
                LOGGER.Debug("動画圧縮コマンド実施");
                p.Start();
                LOGGER.Debug("動画圧縮コマンド実行終了まで待機");
                // The worker thread blocks until the encoder exits, and the size check below then
                // runs on the finished output.
                p.WaitForExit();
                LOGGER.Debug("動画圧縮コマンド実行完了");
                LOGGER.Debug("動画圧縮コマンドプロセスを破棄する");
                p.Close();
                p.Dispose();

                // ファイルサイズの制限超過判定
                FileInfo fileInfo = new FileInfo(savePath);
                if (LIMIT_SIZE < fileInfo.Length)
                {
                    fileInfo.Delete();
                    throw new SizeOverException(String.Format("filesize is {0} byte", fileInfo.Length));
                }
            }
        }

        /// <summary>
        /// 動画ファイルを圧縮してコンテンツフォルダにコピーする。
        /// </summary>
        /// <param name="contentsFile"></param>
        /// <param name="savePath"></param>
        private void SendVideoFileToContentsFolder(String contentsFile, String savePath)
        {
            if (new FileInfo(contentsFile).Length < LIMIT_SIZE)
            {
                System.IO.File.Copy(contentsFile, savePath);
            }
            else
            {
                int height = 0;
                int width = 0;
                VideoUtil.GetVideoSize(contentsFile, out width, out height);
                int newWidth;
                int newHeight;
                if (width > height)
                {
                    //横長ファイル
                    newWidth = MAX_VIDEO_WIDTH;
                    newHeight = (int)Math.Ceiling((double)newWidth / width * height);
                }
                else
                {
                    //縦長ファイル
                    newHeight = MAX_VIDEO_WIDTH;
                    newWidth = (int)Math.Ceiling((double)newHeight / height * width);
                }
                WmConvert.Convert cv = null;
                try
                {
                    PrxProfile pp = new PrxProfile();
                    pp.change_video(newWidth, newHeight, 300000);
                    pp.change_audio(128040);
                    cv = new WmConvert.Convert(contentsFile, savePath, pp.ProfileData());
                    long pos;
                    cv.GetDuration(out pos);
                    // 終了位置の上限
                    long st = 0;
                    long fn = 1800000000L;
                    if (fn > pos)
                    {
                        fn = pos;
                    }
                    String err = cv.Start(st, fn, 0);
                    if (String.Empty == err)
                    {
                        cv.WaitComplete();
                    }
                    else
                    {
                        LOGGER.Error("動画ファイル変換失敗。" + err);
                        throw new Exception("動画ファイルの変換に失敗しました。");
                    }
                }
                finally
                {
                    if (cv != null)
                    {
                        cv.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// 音声ファイルの取り込んで、コンテンツフォルダに配置する。
        /// </summary>
        private void importVoiceFile(StackPanelExt panel)
        {
            string videoContentID = Utility.GetGuid(true) + ".mp3";
            string videoContentFile = FileUtil.getContentsFolderPath(videoContentID, 6, getLicenseCode());
            double totalTime = SendVoiceFileToContentsFolder(panel.PathItem.Path, videoContentFile);
            string fileName = Path.GetFileNameWithoutExtension(panel.PathItem.Path);
            long fileSize = FileUtil.getFileSize(videoContentFile);
            String userAgent = UpdateUserAgent();
            NetUtil.SaveContentsTableData(videoContentID, "6", videoContentFile, userAgent);
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                SendVoiceInfoToWebA(videoContentID, fileName, totalTime, fileSize, SOURCE_DIALOG, false);
            }));
        }

        /// <summary>
        /// An mp3 of at most LIMIT_SIZE bytes is copied unchanged. A wav, or a larger mp3, is
        /// encoded by ffmpeg to a mono 64 kbps file at savePath. Both results then face the size
        /// check, so a 3 MB wav is encoded, and an encoded file still over the limit is deleted and
        /// raises SizeOverException. The returned value is the media length reported by VideoUtil.
        /// </summary>
        private double SendVoiceFileToContentsFolder(String contentsFile, String savePath)
        {
            String ext = System.IO.Path.GetExtension(contentsFile).ToLower().Replace(".", String.Empty);
            // The check is inclusive here: an mp3 of exactly LIMIT_SIZE bytes is copied. The video
            // path only copies sizes strictly below the limit.
            if ("mp3".Equals(ext) && LIMIT_SIZE >= new System.IO.FileInfo(contentsFile).Length)
            {
                // MP３ファイルで、ファイルサイズが下限を満たしているならフォルダ配置のみ
                System.IO.File.Copy(contentsFile, savePath);
            }
            else
            {
                //圧縮コマンド文字列を作成
                var args = " -y -i \"{0}\" -ac 1 -ab 64k \"{1}\"";
                var encodeFile = new StringBuilder();
                encodeFile.Append(FileUtil.getExecutingDirector());
                encodeFile.Append("\\middle\\ffmpeg\\ffmpeg.exe");
                if (!System.IO.File.Exists(encodeFile.ToString()))
                {
                    throw new Exception("音声エンコードできません。エンコード用コマンドファイルが存在しません。");
                }
                String cmdArgs = String.Format(args, contentsFile, savePath);

                //音声圧縮処理
                LOGGER.Debug(String.Format("音声ファイル圧縮命令[{0}]", encodeFile));
                LOGGER.Debug(String.Format("音声ファイル圧縮引数[{0}]", cmdArgs));
                Process p = new Process
                {
                    StartInfo =
                    {
                        FileName = encodeFile.ToString(),
                        Arguments =  cmdArgs,
                        CreateNoWindow = true,
                        UseShellExecute = false
                    }
                };
                LOGGER.Debug("音声圧縮コマンド実施");
                p.Start();
                LOGGER.Debug("音声圧縮コマンド実行終了まで待機");
                p.WaitForExit();
                LOGGER.Debug("音声圧縮コマンド実行完了");
                LOGGER.Debug("音声圧縮コマンドプロセスを破棄する");
                p.Close();
                p.Dispose();
            }
            // ファイルサイズの制限超過判定
            FileInfo fileInfo = new FileInfo(savePath);
            if (LIMIT_SIZE < fileInfo.Length)
            {
                fileInfo.Delete();
                throw new SizeOverException(String.Format("filesize is {0} byte", fileInfo.Length));
            }

            // オーディオファイルの時間取得
            VideoUtil videoUtil = new VideoUtil();
            return videoUtil.GetMediaFileTotalTime(savePath);
        }




        /// <summary>
        /// 使うボタンの押下処理。選択された各ファイルを取り込む。
        /// </summary>
        private void UseWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool isContesError = false;
            String errorMessage = String.Empty;
            List<String> isContesSizeOverError = new List<String>();
            foreach (StackPanelExt panel in rightSideSelectedItemList)
            {
                try
                {
                    LOGGER.Debug(String.Format("取り込み対象ファイル「{0}」", panel.PathItem.Path));
                    String fileExtension = System.IO.Path.GetExtension(panel.PathItem.Path).ToLower().Replace(".", String.Empty);
                    if (ConstLib.EXTENSIONS_LIST_PICTURE.Contains(fileExtension))
                    {
                        this.importPictureFile(panel);
                    }
                    else if (ConstLib.EXTENSIONS_LIST_VIDEO.Contains(fileExtension))
                    {
                        this.importVideoFile(panel);
                    }
                    else if (ConstLib.EXTENSIONS_LIST_VOICE.Contains(fileExtension))
                    {
                        this.importVoiceFile(panel);
                    }
                    else if (ConstLib.EXTENSIONS_LIST_OTHER.Contains(fileExtension))
                    {
                        this.importOtherFile(panel);
                    }
                }
                catch (System.UnauthorizedAccessException ex)
                {
                    // ファイルのアクセス権限が存在しない場合
                    LOGGER.Debug("使うボタンタップ処理、選択ファイル取り込み失敗。", ex);
                    isContesError = true;
                    errorMessage = "選択したファイルにアクセスできませんでした。" + Environment.NewLine + System.IO.Path.GetFileName(panel.PathItem.Path);
                    break;
                }
                catch (System.IO.FileNotFoundException ex)
                {
                    // ファイルが存在しない場合
                    LOGGER.Debug("使うボタンタップ処理、選択ファイル取り込み失敗。", ex);
                    isContesError = true;
                    errorMessage = "選択したファイルが見つかりませんでした。" + Environment.NewLine + System.IO.Path.GetFileName(panel.PathItem.Path);
                    break;
                }
                catch (FileFatalException ex)
                {
                    // ファイルの対象形式が正しくないため
                    LOGGER.Debug("使うボタンタップ処理、選択ファイル取り込み失敗。", ex);
                    isContesError = true;
                    errorMessage = "メディアファイルは正しくありません。" + Environment.NewLine + System.IO.Path.GetFileName(panel.PathItem.Path);
                    break;
                }
                catch (SizeOverException ex)
                {
                    // ファイルのサイズが制限を超えているため
                    LOGGER.Debug("使うボタンタップ処理、アップロードファイルサイズ上限超過。", ex);
                    isContesSizeOverError.Add(System.IO.Path.GetFileName(panel.PathItem.Path));
                }
                catch (Exception ex)
                {
                    isContesError = true;
                    errorMessage = ex.Message;
                    break;
                }
            }
            var ret = new Dictionary<string, object>();
            ret.Add("message", errorMessage);
            if (!isContesError && isContesSizeOverError.Count > 0)
            {
                ret["message"] = String.Format(OkuLink.Properties.Resources.MSG_SIZE_LIMIT_OVER, String.Join(Environment.NewLine, isContesSizeOverError));
             }
            e.Result = ret;
        }
        /// <summary>
        /// 使うボタンの押下処理完了。終了処理を行う。
        /// </summary>
        private void UseWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
                Utility.DoEvents();
            }
            this.HideProgressMessage();
            this.isExecute = false;
            var result = e.Result as Dictionary<string, object>;
            if (!String.IsNullOrWhiteSpace(result["message"].ToString()))
            {
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.messageWindow.Show(result["message"].ToString());
                    Utility.DoEvents();
                }));
            }
            closeMe();
        }
        /// <summary>
        /// 汎用ファイルの取り込みを行う。
        /// </summary>
        /// <param name="panel"></param>
        private void importOtherFile(StackPanelExt panel)
        {
            FileInfo file = new FileInfo(panel.PathItem.Path);
            if (LIMIT_SIZE < file.Length)
            {
                throw new SizeOverException(String.Format("filesize is {0} byte", file.Length));
            }
            String ext = Path.GetExtension(panel.PathItem.Path).ToLower();
            String contentsId = Utility.GetGuid(true) + ext;
            String filePath = FileUtil.getContentsFolderPath(contentsId, 0, getLicenseCode());
            System.IO.File.Copy(panel.PathItem.Path, filePath);
            String userAgent = UpdateUserAgent();
            NetUtil.SaveContentsTableData(contentsId, "0", filePath, userAgent);
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                String fileName = System.IO.Path.GetFileNameWithoutExtension(panel.PathItem.Path);
                SendOtherInfoToWebA(contentsId, fileName, ext.Replace(".",string.Empty), false);
            }));
        }

        /// <summary>
        /// The progress message is shown before the worker starts, and
        /// UseFlashWorker_RunWorkerCompleted hides it.
        /// </summary>
        private void importFlashFile()
        {
            this.ShowProgressMessage(OkuLink.Properties.Resources.MSG_IMPORTING);
            UseFlashWorker.RunWorkerAsync();
        }

        /// <summary>
        /// デジタル教材ファイル取込み開始処理
        /// </summary>
        private void UseFlashWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            foreach (StackPanelExt panel in rightSideSelectedItemList)
            {
                String localContentsRoot = System.IO.Directory.GetCurrentDirectory() + @"/" + Properties.Resources.LOCAL_CONTENTS_ROOT;
                String flashContentId = panel.PathItem.FlashContentId;
                String createTemp = FileUtil.getSystemTemporaryFolder() + flashContentId;
                String zipFileName = System.IO.Path.GetFileNameWithoutExtension(panel.PathItem.Path);
                String contentName = System.IO.Path.GetFileNameWithoutExtension(panel.PathItem.Lable);

                //コンテンツフォルダに保存先フォルダを作る
                String flashContents = FileUtil.getContentsFolderPath(flashContentId, 1, getLicenseCode());
                String flashContentDl = flashContents + @"/" + zipFileName;
                //対象フォルダを作る（フォルダが無ければ作成する）
                System.IO.Directory.CreateDirectory(flashContentDl);

                //デジタル教材フォルダにサムネイル情報をコピ－
                String flashContentsThumbANS = flashContentDl + @"/" + flashContentId + ".PNG";
                if (System.IO.File.Exists(flashContentsThumbANS))
                {
                    System.IO.File.Delete(flashContentsThumbANS);
                }
                System.IO.File.Copy(createTemp, flashContentsThumbANS);
                Thread.Sleep(300);

                //サーバから許諾されたデジタル教材をダウンロードしてコンテンツフォルダに配置
                this.flashDownloadFailed = false;
                DownloadFlashZipFile(flashContentId, zipFileName, localContentsRoot, flashContents);
                var ret = new List<string>() {
                       flashContentsThumbANS,
                       flashContentId,
                       zipFileName,
                       contentName
                    };
                // When the zip is already on disk, DownloadFlashZipFile starts no download, the
                // flag stays clear and the item is reported at once.
                if (getFlashFlg)
                {
                    do
                    {
                        Thread.Sleep(300);
                    } while (getFlashFlg);
                    if (this.flashDownloadFailed)
                    {
                        throw new Exception("デジタル教材のダウンロードに失敗しました。");
                    }
                    UseFlashWorker.ReportProgress(0, ret);
                }
                else
                {
                    UseFlashWorker.ReportProgress(0, ret);
                }

            }
        }

        /// <summary>
        /// The list order is fixed by UseFlashWorker_DoWork: thumbnail copy path, content id, zip
        /// name, content name.
        /// </summary>
        private void UseFlashWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var ret = (List<string>)e.UserState;
            SendFlashInfoToWebA(ret[0], ret[1], ret[2], ret[3], false);
        }

        /// <summary>
        /// Hides the progress message and clears isExecute, queues any error for display, and
        /// closes through closeMeFlash on success and on failure alike.
        /// </summary>
        private void UseFlashWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.HideProgressMessage();
            this.isExecute = false;
            if (e.Error != null)
            {
                LOGGER.Error(e.Error.Message, e.Error);
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.messageWindow.Show(e.Error.Message);
                    Utility.DoEvents();
                }));
            }
            closeMeFlash();
        }

        /// <summary>
        /// プログレスバーを表示する
        /// </summary>
        public void ShowProgress()
        {
            if (!this.IsVisible || progressWindow == null)
            {
                return;
            }
            this.progressWindow.Owner = this;
            this.progressWindow.Show();
        }

        /// <summary>
        /// プログレスバー表示（文言変更）
        /// </summary>
        public void ShowProgressMessage(string message)
        {
            if (!this.IsVisible || progressMessageWindow == null)
            {
                return;
            }
            this.progressMessageWindow.Owner = this;
            this.progressMessageWindow.Show(message);
        }

        /// <summary>
        /// プログレスバーを非表示する
        /// </summary>
        public void HideProgress()
        {
            if (!this.IsVisible || progressWindow == null)
            {
                return;
            }
            progressWindow.Hide();
        }

        /// <summary>
        /// プログレスバー非表示（文言変更）
        /// </summary>
        public void HideProgressMessage()
        {
            if (!this.IsVisible || progressMessageWindow == null)
            {
                return;
            }
            progressMessageWindow.Hide();
        }

        /// <summary>
        /// The login's random string, which selects the contents folder in
        /// FileUtil.getContentsFolderPath.
        /// </summary>
        private string getLicenseCode()
        {
            return baseWindow.GetLoginDto().forLoginUrlRandomString;
        }

        /// <summary>
        /// Builds a tab-separated user agent: "OkuLink_FX", user id, a token freshly made by
        /// SecurityLogic, and selected class id, for example "OkuLink_FX\tu01\t&lt;token&gt;\tc02".
        /// Each call creates a new token.
        /// </summary>
        private string UpdateUserAgent()
        {
            LoginDto loginDto = baseWindow.GetLoginDto();
            var loginUserId = loginDto.loginUserId;
            var loginUserToken = SecurityLogic.CreateOkuLinkToken(loginDto);
            var selectClassId = loginDto.selectedClassId;
            var loginInfo = loginUserId + "\t" + loginUserToken + "\t" + selectClassId;
            return "OkuLink_FX" + "\t" + loginInfo;
        }

        private bool GetTeacherFlag()
        {
            return baseWindow.GetLoginDto().teacherFlag;
        }

        /// <summary>
        /// Shows the network marker as its display label and any other path unchanged.
        /// </summary>
        private string GetSelectedItemPathText(String path)
        {
            if ("NETWORKDRIVE".Equals(path))
            {
                return "ネットワーク";
            }
            return path;
        }
        #endregion

        #region デジタル教材
        /// <summary>
        /// Opens the digital material view. It waits for any folder listing to stop, refuses in
        /// forced offline mode, resets history, detaches the combo handlers and switches to the
        /// taller material search area. The lists then load in a fixed order: grades first, because
        /// subjects read the selected grade; subjects second, because chapters read the subject
        /// selection they set; and the material listing last.
        /// </summary>
        private void LeftStackPanelExtFlash_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (ViewUtil.IsDoubleTap())
            {
                return;
            }

            if (isExecute)
            {
                return;
            }

            if (this.Worker.IsBusy)
            {
                this.Worker.CancelAsync();
                while (this.Worker.IsBusy)
                {
                    Thread.Sleep(100);
                    Utility.DoEvents();
                }
            }
            if (this.baseWindow.UserLoginInfo.forceOfflineFlg)
            {
                this.messageWindow.Show("最新のバージョンに更新するまで、オンライン機能は使用できません。");
                return;
            }

            //履歴のリセット
            this.backHistoryList = new List<StackPanelExt>();
            this.forwardHistoryList = new List<StackPanelExt>();

            if (flashDispFlg)
            {
                flashDispFlg = false;
                this.cbGrade.SelectionChanged -= new SelectionChangedEventHandler(this.OncbGradeChanged);
                this.cbUnit.SelectionChanged -= new SelectionChangedEventHandler(this.OncbUnitChanged);
            }

            bool isOpen = this.grdSearchInputAreaHeight.Height.Value > 0.0;
            SEARCH_AREA_HEIGH = 250;
            if (isOpen)
            {
                this.grdSearchInputAreaHeight.Height = new GridLength(SEARCH_AREA_HEIGH);
            }
            this.grdSearchInputArea.Visibility = System.Windows.Visibility.Hidden;
            this.grdSearchInputAreaFlash.Visibility = System.Windows.Visibility.Visible;

            // 左ビューのアイテムのタップ
            StackPanelExt leftSidePanel = (StackPanelExt)sender;
            LOGGER.Debug(LogAssister.GetLogMessage("左ビューのアイテムタップ処理。タップされたフォルダパス：", leftSidePanel.PathItem.Path));
            try
            {
                if (leftSideViewList.Contains(leftSideSelectedItem))
                {
                    leftSideSelectedItem.IsSelected = false;
                }
                leftSidePanel.IsSelected = true;
                leftSideSelectedItem = leftSidePanel;
                this.addGrade();
                this.addSubjectList();
                this.addMiddleChapter();
                this.startFlashWork(leftSidePanel);
                this.txtSelectedItemPath.Text = "デジタル教材";
                this.changeButtonVisible();
            }
            catch (DirectoryNotFoundException ex)
            {
                LOGGER.Error("左ビューアイテム選択エラー、選択されたフォルダが存在しません。", ex);
                messageWindow.Show("選択されたフォルダが存在しません。");
                Utility.DoEvents();
            }
        }

        /// <summary>
        /// Fills the grade combo from the server, selecting the login's grade if present and index
        /// 0 otherwise. gradeDataView changes only on a match, so with no match it keeps its
        /// previous value.
        /// </summary>
        private void addGrade()
        {
            this.cbGrade.Items.Clear();
            LoginDto loginDto = this.baseWindow.GetLoginDto();
            var schoolCode = loginDto.schoolCode;
            var gradeDefault = loginDto.selectedGradeId;
            var gradeIdx = 0;
            var userAgent = UpdateUserAgent();
            var gradeDataList = NetUtil.GetGradeData(schoolCode, userAgent);
            for (int i = 0; i < gradeDataList.Count; i++)
            {
                this.cbGrade.Items.Add(gradeDataList[i]);
                if (gradeDefault == gradeDataList[i].gradeId)
                {
                    gradeIdx = i;
                    gradeDataView = gradeDataList[i].gradeId;
                }
            }
            this.cbGrade.SelectedIndex = gradeIdx;
        }

        /// <summary>
        /// Rebuilds the subject strip: the "all" panel first, then one panel per server subject,
        /// pumping messages after each. The preselected subject from the application property is
        /// then marked, or "all" when none was given, and SetSubjectPanel records the selection.
        /// </summary>
        private void addSubjectList()
        {
            this.spnlHeaderView.Children.Clear();
            LoginDto loginDto = this.baseWindow.GetLoginDto();
            var schoolCode = loginDto.schoolCode;
            var gradeId = string.Empty;
            if (this.cbGrade.SelectedItem != null)
            {
                gradeId = ((JsonGradeData)this.cbGrade.SelectedItem).gradeId;
            }
            var allSubject = new JsonSubjectData();
            allSubject.subjectCode = SUBJECT_CODE_ALL;
            allSubject.subjectName = "すべて";
            SubjectPanel panel = this.CreateSubjectPanel(allSubject.subjectCode, allSubject.subjectName, true);
            this.spnlHeaderView.Children.Add(panel);
            var userAgent = UpdateUserAgent();
            var subjectDataList = NetUtil.GetSubjectData(schoolCode, gradeId, userAgent);
            for (var i = 0; i < subjectDataList.Count; ++i)
            {
                SubjectPanel subject = this.CreateSubjectPanel(subjectDataList[i].subjectCode, subjectDataList[i].subjectName, false);
                this.spnlHeaderView.Children.Add(subject);
                Utility.DoEvents();
            }
            if (subjectCode != "")
            {
                SetSubjectPanel(subjectCode);
            }
            else
            {
                SetSubjectPanel(SUBJECT_CODE_ALL);
            }
        }

        private SubjectPanel CreateSubjectPanel(string id,string name , bool isSelected)
        {
            SubjectPanel panel = new SubjectPanel(id, name, isSelected, this.zoom_ratio);
            panel.MouseDown += new MouseButtonEventHandler(SubjectPanel_MouseDown);
            return panel;
        }

        /// <summary>
        /// Returns the selected subject codes without the "all" code. With only "all" selected the
        /// list is empty.
        /// </summary>
        private List<String> GetSelectSubjectList()
        {
            List<String> retGrade = new List<String>();

            if (subjectDataViewList != null)
            {
                for (int i = 0; i < subjectDataViewList.Count; i++)
                {
                    if (subjectDataViewList[i].subjectCode != SUBJECT_CODE_ALL)
                    {
                        if (subjectDataViewList[i].isSelected)
                        {
                            retGrade.Add(subjectDataViewList[i].subjectCode);
                        }
                    }
                }
            }
            return retGrade;
        }

        /// <summary>
        /// Reloads the unit combo from the server for the current grade and subject selection,
        /// removing duplicates with MiddleChapterView's equality. A blank first entry stands for
        /// "no unit" and is selected. While the combo handlers are attached, this selection raises
        /// OncbUnitChanged, which clears middleChapterId and reloads the materials.
        /// </summary>
        private void addMiddleChapter()
        {
            LoginDto loginDto = this.baseWindow.GetLoginDto();
            var fiscalyear = loginDto.currentFiscalyear;
            var schoolCode = loginDto.schoolCode;
            List<String> subjectCodeSelected = GetSelectSubjectList();
            var userAgent = UpdateUserAgent();
            var middleChapterList = NetUtil.GetMiddleChapter(subjectCodeSelected, gradeDataView, schoolCode, fiscalyear,userAgent);
            List<MiddleChapterView> middleChapterViewList = new List<MiddleChapterView>();
            foreach (JsonMiddleChapter flashChapter in middleChapterList)
            {
                middleChapterViewList.Add(new MiddleChapterView() { middleChapterId = flashChapter.middleChapterId, middleChapterNameForShow = flashChapter.middleChapterNameForShow });
            }
            List<MiddleChapterView> retChapter = middleChapterViewList.Distinct().ToList();
            this.cbUnit.Items.Clear();
            Int32 chapterIdx = 0;
            this.cbUnit.Items.Add("");
            for (int i = 0; i < retChapter.Count; i++)
            {
                this.cbUnit.Items.Add(retChapter[i]);
            }
            this.cbUnit.SelectedIndex = chapterIdx;
        }

        /// <summary>
        /// Marks only the panel whose code matches as selected and rebuilds subjectDataViewList
        /// from every panel's state, in strip order.
        /// </summary>
        private void SetSubjectPanel(string subjectCode)
        {
            subjectDataViewList = new List<SubjectDataView>();
            for (int i = 0; i < this.spnlHeaderView.Children.Count; i++)
            {
                SubjectPanel panel = (SubjectPanel)this.spnlHeaderView.Children[i];
                if (panel.SubjectCode == subjectCode)
                {
                    panel.setSelected(true);
                }
                else
                {
                    panel.setSelected(false);
                }
                subjectDataViewList.Add(new SubjectDataView() { subjectCode = panel.SubjectCode, isSelected = panel.IsSelected });
            }
        }
 
        /// <summary>
        /// Tapping "all" while it is selected does nothing. Otherwise "all" deselects every
        /// subject, and tapping a subject toggles it and deselects "all". If no subject remains
        /// selected, "all" is selected again. For example, deselecting the only chosen subject
        /// falls back to "all". Chapters and materials are then reloaded.
        /// </summary>
        private void SubjectPanel_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            bool isSelectAll = false;
            bool isSubject = false;
            SubjectPanel panel = (SubjectPanel)sender;
            if (panel.SubjectCode == SUBJECT_CODE_ALL)
            {
                if (panel.IsSelected)
                {
                    return;
                }
                isSelectAll = true;
            }
            panel.setSelected(!panel.IsSelected);
            subjectDataViewList = new List<SubjectDataView>();
            for (int i = 0; i < this.spnlHeaderView.Children.Count; i++)
            {
                SubjectPanel process = (SubjectPanel)this.spnlHeaderView.Children[i];
                if (isSelectAll && process.SubjectCode != SUBJECT_CODE_ALL)
                {
                    if (process.IsSelected == true)
                    {
                        process.setSelected(!process.IsSelected);
                    }
                }
                else if (!isSelectAll && process.SubjectCode == SUBJECT_CODE_ALL)
                {
                    if (process.IsSelected == true)
                    {
                        process.setSelected(!process.IsSelected);
                    }
                }
                else
                {
 	                if ( process.IsSelected == true)
	                {
                        isSubject = true;
	                }
                }
                subjectDataViewList.Add(new SubjectDataView() { subjectCode = process.SubjectCode, isSelected = process.IsSelected });
            }
            if (isSubject == false)
            {
                for (int i = 0; i < this.spnlHeaderView.Children.Count; i++)
                {
                    SubjectPanel process = (SubjectPanel)this.spnlHeaderView.Children[i];
                    if (process.SubjectCode == SUBJECT_CODE_ALL)
                    {
                        process.setSelected(true);
                        break;
                    }
                }
                foreach (SubjectDataView dat in subjectDataViewList)
                {
                    if (dat.subjectCode == SUBJECT_CODE_ALL)
                    {
                        dat.isSelected = true;
                        break;
                    }
                }
            }
            this.addMiddleChapter();
            this.startFlashWork();
        }

        /// <summary>
        /// A new grade rebuilds the subjects and resets the selection to "all", replacing any
        /// preselected subject, then reloads the units. That reload resets the unit combo, and its
        /// handler starts the material listing.
        /// </summary>
        private void OncbGradeChanged(Object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            if (cb.SelectedIndex != -1)
            {
                JsonGradeData tmpdat = (JsonGradeData)cb.SelectedItem;
                gradeDataView = tmpdat.gradeId;
                this.addSubjectList();
                this.SetSubjectPanel(SUBJECT_CODE_ALL);
                this.addMiddleChapter();
            }
        }
        /// <summary>
        /// The blank first entry clears the unit filter, and any other entry sets it. Index -1,
        /// seen while the combo is being cleared, is ignored.
        /// </summary>
        private void OncbUnitChanged(Object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            if (cb.SelectedIndex != -1)
            {
                if (cb.SelectedItem.ToString() != "")
                {
                    var tmpdat = (MiddleChapterView)cb.SelectedItem;
                    middleChapterId = tmpdat.middleChapterId;
                }
                else
                {
                    middleChapterId = string.Empty;
                }
                this.startFlashWork();
            }
        }

        /// <summary>
        /// Returns the temp path named by the content id. If the file already exists, no download
        /// starts. Otherwise getFlashFlg is set before the asynchronous download begins and the
        /// path is returned before the file is complete, so the caller must wait for the flag to
        /// clear.
        /// </summary>
        private string DownloadThumbnailFile(string flashContentId, string thumbnailFilePath)
        {
            var filePath = FileUtil.getSystemTemporaryFolder() + flashContentId;
            if (System.IO.File.Exists(filePath))
            {
                return filePath;
            }
            this.getFlashFlg = true;
            var url = OkuLinkSettings.RemoteServerAddress() + "file/flashContents/getThumbnailFile" + "?flashContentId=" + flashContentId + "&thumbnailFilePath=" + thumbnailFilePath;
            fileDownload.Headers[HttpRequestHeader.UserAgent] = UpdateUserAgent();
            fileDownload.DownloadFileAsync(new Uri(url, UriKind.Absolute), filePath);
            return filePath;
        }

        /// <summary>
        /// Clears the flag on every outcome so a waiting worker resumes. The worker then uses the
        /// thumbnail path whether or not the file arrived.
        /// </summary>
        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.getFlashFlg = false;
            if (e.Cancelled)
            {
                LOGGER.Error("Flashコンテンツダウンロードに失敗しました。", e.Error);
                return;
            }
        }

        private void DownloadPreogressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Console.WriteLine(e.ProgressPercentage);
        }

        /// <summary>
        /// Downloads a material zip into the contents folder unless it is already there.
        /// getFlashFlg marks the transfer as running until DownloadFlashCompleted clears it.
        /// </summary>
        private string DownloadFlashZipFile(string flashContentId, string zipFileName, string localContentsRoot, string flashContentDl)
        {
            var filePath = flashContentDl + @"/" + zipFileName + ".zip";
            if (System.IO.File.Exists(filePath))
            {
                return filePath;
            }
            this.getFlashFlg = true;
            var url = OkuLinkSettings.RemoteServerAddress() + "file/flashContents/saveFlashContent" + "?flashContentId=" + flashContentId + "&zipFileName=" + zipFileName + "&localContentsRoot=" + localContentsRoot;
            flashDownload.Headers[HttpRequestHeader.UserAgent] = UpdateUserAgent();
            flashDownload.DownloadFileAsync(new Uri(url, UriKind.Absolute), filePath);
            return filePath;
        }

        /// <summary>
        /// The failure flag is written before getFlashFlg is cleared, so the worker that wakes up
        /// when the flag clears already sees the result.
        /// </summary>
        private void DownloadFlashCompleted(object sender, AsyncCompletedEventArgs e)
        {
            this.flashDownloadFailed = e.Cancelled || e.Error != null;
            if (e.Error != null)
            {
                LOGGER.Error("Flashコンテンツダウンロードに失敗しました。", e.Error);
            }
            this.getFlashFlg = false;
            if (e.Cancelled)
            {
                LOGGER.Error("Flashコンテンツダウンロードに失敗しました。", e.Error);
                return;
            }
        }

        private void DownloadFlashPreogressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Console.WriteLine(e.ProgressPercentage);
        }

        /// <summary>
        /// デジタル教材ファイルを表示する
        /// </summary>
        private void startFlashWork(StackPanelExt panel)
        {
            if (this.Worker.IsBusy)
            {
                this.Worker.CancelAsync();
                while (this.Worker.IsBusy)
                {
                    Thread.Sleep(100);
                    Utility.DoEvents();
                }
            }
            if (this.FlashWorker.IsBusy)
            {
                this.FlashWorker.CancelAsync();
                while (this.FlashWorker.IsBusy)
                {
                    Thread.Sleep(100);
                    Utility.DoEvents();
                }
            }
            fileCnt = 0;
            this.msgNoContents.Visibility = System.Windows.Visibility.Hidden;
            strKeyWordFlash = txtKeyWordFlash.Text;
            this.ClearRightSideView();
            rightSideSelectedItemList.Clear();

            WorkerParam param = new WorkerParam(panel, txtKeyWordFlash.Text, true);
            this.FlashWorker.RunWorkerAsync(param);
        }

        /// <summary>
        /// デジタル教材ファイルを表示する
        /// </summary>
        private void startFlashWork()
        {
            if (this.Worker.IsBusy)
            {
                this.Worker.CancelAsync();
                while (this.Worker.IsBusy)
                {
                    Thread.Sleep(100);
                    Utility.DoEvents();
                }
            }
            if (this.FlashWorker.IsBusy)
            {
                this.FlashWorker.CancelAsync();
                while (this.FlashWorker.IsBusy)
                {
                    Thread.Sleep(100);
                    Utility.DoEvents();
                }
            }
            fileCnt = 0;
            this.msgNoContents.Visibility = System.Windows.Visibility.Hidden;
            strKeyWordFlash = txtKeyWordFlash.Text;
            this.ClearRightSideView();
            rightSideSelectedItemList.Clear();

            this.FlashWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Gets the material list for the current grade, subjects, unit and fiscal year, then keeps
        /// entries whose content name contains the escaped keyword, case-insensitive. For each
        /// match it fetches the thumbnail and sleeps until the download flag clears, then posts a
        /// PathItem to the UI. Cancellation is checked before each entry.
        /// </summary>
        private void FlashWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            int progressPercentage = 0;
            LoginDto loginDto = this.baseWindow.GetLoginDto();
            StringBuilder regex = new StringBuilder();
            regex.Append("^.*");
            regex.Append(Regex.Escape(this.strKeyWordFlash));
            regex.Append(".*$");
            List<String> subjectCodeSelected = GetSelectSubjectList();
            var userAgent = UpdateUserAgent();
            flashContentsList = NetUtil.GetFlashContent(gradeDataView, subjectCodeSelected, middleChapterId, loginDto.currentFiscalyear,userAgent);
            foreach (JsonFlashContentsData flashContent in flashContentsList)
            {
                if (FlashWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                if (Regex.IsMatch(flashContent.contentName, regex.ToString(), RegexOptions.IgnoreCase))
                {
                    //サムネイル情報を取得
                    var thumbANS = DownloadThumbnailFile(flashContent.flashContentId, flashContent.thumbnailFilePath);
                    if (getFlashFlg == true)
                    {
                        do
                        {
                            Thread.Sleep(100);
                        } while (getFlashFlg == true);
                    }

                    //サムネイル情報を取得
                    Uri tmpuritmpuri = new Uri(thumbANS, UriKind.Absolute);
                    PathItem dat = new PathItem(flashContent.zipFileName, flashContent.contentName, tmpuritmpuri, flashContent.flashContentId, flashContent.thumbnailFilePath, flashContent.gradeId, flashContent.subjectCode, flashContent.middleChapterId);
                    FlashWorker.ReportProgress(progressPercentage, dat);

                    fileCnt++;
                    progressPercentage++;
                }
            }
        }

        /// <summary>
        /// On the UI thread, builds one selectable material panel. If building it fails, the cached
        /// thumbnail file is deleted so a later listing downloads it again, and the exception is
        /// rethrown.
        /// </summary>
        private void FlashWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            PathItem param = (PathItem)e.UserState;
            try
            {
                var panel = new StackPanelExt(StackPanelExt.PanelType.RightSide, param, e.ProgressPercentage, this.resolution_ratio, this.zoom_ratio);
                panel.MouseDown += new MouseButtonEventHandler(FlashStackPanelExt_MouseDown); ;
                rightSideViewList.Add(panel);
                wpnlRightSideView.Children.Add(panel);
            }
            catch (Exception)
            {
                try
                {
                    if (System.IO.File.Exists(param.Icon.AbsolutePath))
                    {
                        System.IO.File.Delete(param.Icon.AbsolutePath);
                    }
                }
                catch (Exception)
                {
                }
                throw;
            }
        }

        /// <summary>
        /// Attaches the grade and unit handlers after the first listing completes, so filling the
        /// combos during the initial load does not start extra listings.
        /// </summary>
        private void FlashWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (fileCnt == 0)
            {
                this.msgNoContents.Visibility = System.Windows.Visibility.Visible;
            }
            if (!flashDispFlg)
            {
                flashDispFlg = true;
                this.cbGrade.SelectionChanged += new SelectionChangedEventHandler(this.OncbGradeChanged);
                this.cbUnit.SelectionChanged += new SelectionChangedEventHandler(this.OncbUnitChanged);
            }
        }

        /// <summary>
        /// 右ビューのアイテムのタップ
        /// </summary>
        private void FlashStackPanelExt_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            StackPanelExt flashPanel = (StackPanelExt)sender;
            flashPanel.IsSelected = !flashPanel.IsSelected;
            if (flashPanel.IsSelected)
            {
                if (selectCnt == int.Parse(Properties.Resources.FILE_SELECT_LIMIT))
                {
                    flashPanel.IsSelected = false;
                    OutMessage.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    rightSideSelectedItemList.Add(flashPanel);
                    selectCnt++;
                }
            }
            else
            {
                rightSideSelectedItemList.Remove(flashPanel);
                selectCnt--;
            }
            this.changeButtonVisible();
        }

        /// <summary>
        /// 検索ボタン押下処理
        /// </summary>
        private void btnSearchFlash_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (!Utility.IsValidString(this.txtKeyWordFlash.Text, PROHIBITION))
            {
                this.messageWindow.Show(String.Format("キーワードには次の文字は使えません。{0}{1}", Environment.NewLine, PROHIBITION));
                this.txtKeyWordFlash.Text = String.Empty;
                return;
            }
            LOGGER.Debug(LogAssister.GetLogMessage("検索ボタン押下処理。検索キーワード：", txtKeyWordFlash.Text));
            this.startFlashWork();
            clearFocus();
        }

        /// <summary>
        /// リセットボタン押下処理
        /// </summary>
        private void btnResetFlash_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            LOGGER.Debug(LogAssister.GetLogMessage("リセットボタン押下処理"));
            this.txtKeyWordFlash.Text = String.Empty;
            if (flashDispFlg)
            {
                flashDispFlg = false;
                this.cbGrade.SelectionChanged -= new SelectionChangedEventHandler(this.OncbGradeChanged);
                this.cbUnit.SelectionChanged -= new SelectionChangedEventHandler(this.OncbUnitChanged);
            }
            // 検索条件の初期化
            subjectDataViewList = new List<SubjectDataView>();
            gradeDataView = string.Empty;
            flashContentsList = new List<JsonFlashContentsData>();
            middleChapterId = string.Empty;
            strKeyWordFlash = string.Empty;

            this.addGrade();
            this.addSubjectList();
            this.addMiddleChapter();
            changeButtonVisible();
            btnSearchFlash_MouseDown(this.btnSearchFlash, null);
        }
        #endregion

        private void txtKeyWord_StylusDown(object sender, StylusDownEventArgs e)
        {

        }
    }
}
