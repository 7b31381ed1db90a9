using log4net;
using OkuLink.Utility.FlashWebBrowserMenu.Common.Enum;
using OkuLink.Utility.WebBrowser;
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace OkuLink.Utility.FlashWebBrowserMenu.OriginalWindow
{
    /// <summary>
    /// デジタル教材ビューア上のペンメニュー（ペン・消しゴム・ポインター・画面保存・クラス・投影・ロック）
    /// </summary>
    public partial class TopMenuWindow : Window
    {
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>ビューアに重ねるペン画面</summary>
        public PenToolWindow _penForm;

        private OkuLink_FlashWebPage flashWebPage;

        /// <summary>パネルを開いているメニュー</summary>
        private TopMenuEnum openMenu = TopMenuEnum.notSelect;

        public TopMenuWindow(OkuLink_FlashWebPage flashWebPage)
        {
            InitializeComponent();
            this.flashWebPage = flashWebPage;
            App._topMenuWindow = this;
            Owner = flashWebPage;

            // クラスとロックは教師のみ
            OkuLink.Dto.LoginDto loginDto = flashWebPage.baseWindow.GetLoginDto();
            Visibility teacherOnly = loginDto.teacherFlag ? Visibility.Visible : Visibility.Collapsed;
            btnSelectClass.Visibility = teacherOnly;
            btnLock.Visibility = teacherOnly;
            txtClassName.Text = loginDto.selectedGrade + " " + loginDto.selectedClassName;

            // ペン画面はビューア全体に重ね、描画中でないときは透過（下のビューアを操作できる）
            _penForm = new PenToolWindow();
            _penForm.Owner = flashWebPage;
            _penForm.Left = flashWebPage.Left;
            _penForm.Top = flashWebPage.Top;
            _penForm.Width = flashWebPage.ActualWidth;
            _penForm.Height = flashWebPage.ActualHeight;
            _penForm.Show();
            _penForm.FormTransparent();

            changeMirroringIcon();
            if (loginDto.teacherFlag)
            {
                GetLessonLockInfo();
            }
        }

        /// <summary>
        /// メニューを初期位置（ビューアの右上）に戻し、パネルを閉じてペン画面を透過にする
        /// </summary>
        public void placeMainMenu()
        {
            closePanel();
            _penForm.FormTransparent();
            Top = flashWebPage.Top;
            alignRight();
        }

        /// <summary>
        /// 右端をビューアの右端に揃える（パネルの開閉で幅が変わっても）
        /// </summary>
        private void alignRight()
        {
            Left = flashWebPage.Left + flashWebPage.ActualWidth - ActualWidth;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            placeMainMenu();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            alignRight();
        }

        /// <summary>
        /// 授業のロック情報をサーバから取得してロックパネルに表示する
        /// </summary>
        public void GetLessonLockInfo()
        {
            string lessonId = flashWebPage.lessonId;
            string userAgent = flashWebPage.UpdateUserAgent();
            Task.Run(() =>
            {
                JsonLessonLockInfo info = NetUtil.GetLessonLockInfo(lessonId, userAgent);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    chkSubmissionLock.IsChecked = info.submissionLockFlag;
                    chkBoardEditLock.IsChecked = info.boardEditLockFlag;
                    chkSendLock.IsChecked = info.sendLockFlag;
                    chkScreenShareLock.IsChecked = info.screenShareLockFlag;
                    chkPrinterSendLock.IsChecked = info.printerSendLockFlag;
                }));
            });
        }

        /// <summary>
        /// 電子黒板への投影状態を投影ボタンに表示する（ソケットのスレッドからも呼ばれる）
        /// </summary>
        public void changeMirroringIcon()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                btnMonitoring.Background = App._isDuringMirroring ? Brushes.LightSkyBlue : SystemColors.ControlBrush;
            }));
        }

        private void Menu_Click(object sender, RoutedEventArgs e)
        {
            TopMenuEnum menu = (TopMenuEnum)System.Enum.Parse(typeof(TopMenuEnum), (string)((FrameworkElement)sender).Tag);
            LOGGER.Debug("ペンメニュー：" + menu);
            switch (menu)
            {
                case TopMenuEnum.okuLink:
                    placeMainMenu();
                    break;
                case TopMenuEnum.pen:
                    togglePanel(menu);
                    _penForm.penKind = PenKindEnum.pen;
                    break;
                case TopMenuEnum.eraser:
                    togglePanel(menu);
                    _penForm.penKind = PenKindEnum.eraser;
                    break;
                case TopMenuEnum.pointa:
                    togglePanel(menu);
                    _penForm.penKind = PenKindEnum.pointa;
                    break;
                case TopMenuEnum.save:
                    closePanel();
                    new SaveDisplayWindow().Show();
                    beginStory(TopMenuEnumExt.getCloseStoryName(menu));
                    break;
                case TopMenuEnum.monitoring:
                    if (App.launcherPipe != null)
                    {
                        App.launcherPipe.webSocket_SendDigitalBoardMirroringStart();
                    }
                    break;
                case TopMenuEnum.selectClass:
                case TopMenuEnum.lockChild:
                    togglePanel(menu);
                    break;
            }
        }

        /// <summary>
        /// 開いているパネルを閉じ、別のメニューならそのパネルを開く
        /// </summary>
        private void togglePanel(TopMenuEnum menu)
        {
            bool wasOpen = openMenu == menu;
            closePanel();
            if (!wasOpen && TopMenuEnumExt.getOpenStoryName(menu) != null)
            {
                beginStory(TopMenuEnumExt.getOpenStoryName(menu));
                openMenu = menu;
            }
        }

        private void closePanel()
        {
            if (openMenu != TopMenuEnum.notSelect)
            {
                beginStory(TopMenuEnumExt.getCloseStoryName(openMenu));
            }
            openMenu = TopMenuEnum.notSelect;
        }

        private void beginStory(string name)
        {
            if (name != null)
            {
                ((Storyboard)FindResource(name)).Begin(this);
            }
        }

        private void PenSize_Click(object sender, RoutedEventArgs e)
        {
            _penForm.penSize = sizeOf(sender);
        }

        private void EraserSize_Click(object sender, RoutedEventArgs e)
        {
            _penForm.eraserSize = sizeOf(sender);
        }

        private void PointerSize_Click(object sender, RoutedEventArgs e)
        {
            _penForm.pointaSize = sizeOf(sender);
        }

        private static PenSizeEnum sizeOf(object sender)
        {
            return (PenSizeEnum)System.Enum.Parse(typeof(PenSizeEnum), (string)((FrameworkElement)sender).Tag);
        }

        private void PenColor_Click(object sender, RoutedEventArgs e)
        {
            _penForm.penColor = (Color)ColorConverter.ConvertFromString((string)((FrameworkElement)sender).Tag);
        }

        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            _penForm.undo();
        }

        private void Redo_Click(object sender, RoutedEventArgs e)
        {
            _penForm.redo();
        }

        private void AllDelete_Click(object sender, RoutedEventArgs e)
        {
            _penForm.allDelete();
        }

        /// <summary>
        /// 生徒の画面共有ロックを切り替える（ランチャー経由）
        /// </summary>
        private void ScreenShareLock_Click(object sender, RoutedEventArgs e)
        {
            if (App.launcherPipe != null)
            {
                App.launcherPipe.webSocket_ChangeScreenShareLock();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _penForm.Dispose();
            if (App._topMenuWindow == this)
            {
                App._topMenuWindow = null;
            }
        }
    }
}
