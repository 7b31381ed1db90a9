/*
 * A WPF header control that shows the login name, an avatar, a Wi-Fi strength icon and an info
 * panel whose text and red or dark blue background reflect the online, offline and version-update
 * states. Mouse-downs on its close, minimize, update and QA elements are passed to the host
 * through public events. ShowVersionInfo sets the forceOfflineFlg or versionUpFlg flag that
 * SetOnline reads later. Once forceOfflineFlg is set, SetOnline still records the state but stops
 * changing the panel. SetOnline and setWifiState keep the last applied state and return early when
 * a call repeats it.
 */
using System;
using System.Reflection;
using System.Windows;
using log4net;

using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace CustomControls
{
    /// <summary>
    /// LonginInfo.xaml の相互作用ロジック
    /// </summary>
    public partial class LonginInfo : UserControl
    {
        /// <summary>
        /// Null until SetOnline is first called, so that first call always applies a display
        /// instead of being treated as a repeat; true means offline.
        /// </summary>
        public bool? offlineFlg = null;
		/// <summary>
		/// Set only by ShowVersionInfo when the version string asks for offline running; nothing
		/// here clears it, so the forced-offline message stays for the life of the control.
		/// </summary>
		public bool forceOfflineFlg = false;
        public bool versionUpFlg = false;
		/// <summary>
		/// Starts at 0, so a first setWifiState call with level 0 returns early and leaves the
		/// icons as the XAML declares them.
		/// </summary>
		int currentLevel = 0; // 0-5:wifi状態, -1:オフライン
		private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#region イベント宣言

        public event CloseEventHandler CloseEvent;
        public event MinEventHandler MinEvent;
        public event UpdateEventHandler UpdateEvent;
        public event QaEventHandler QaEvent;
		
		#endregion
        public LonginInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the avatar from a path taken as a relative URI; the image must be finished with
        /// EndInit before it is assigned as the Source.
        /// </summary>
        public void setAvaterIcon(string imagePath)
        {
            string[] debugs = System.IO.Directory.GetFiles(".", "*", System.IO.SearchOption.AllDirectories);
            BitmapImage data = new BitmapImage();
            data.BeginInit();
            data.UriSource = new Uri(imagePath,UriKind.Relative);
            data.EndInit();
            this.AvaterIcon.Source = data;
        }

        #region Mouse制御

        /// <summary>
        /// Each handler forwards the mouse-down to the matching public event, with the clicked
        /// element as sender and an empty EventArgs.
        /// </summary>
        private void CloseIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.CloseEvent(sender, new EventArgs());
        }
        private void MinIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.MinEvent(sender, new EventArgs());
        }
        private void Update_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.UpdateEvent(sender, new EventArgs());
        }
        private void QaButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.QaEvent(sender, new EventArgs());
        }
        #endregion
        /// <summary>
		/// オンライン状態をから、表示を切り替える
		/// </summary>
		/// <param name='isOnline'>
		/// true:オンライン、false:オフライン
		/// </param>
		public void SetOnline(bool isOnline){

			// offlineFlg holds the negation of isOnline, so this returns early when the requested
			// state equals the stored one.
			if (this.offlineFlg != null && (bool)this.offlineFlg == !isOnline) {
				return;
			}
			// Stored before the forced-offline check, so the real state is still tracked while the
			// display is frozen.
			this.offlineFlg = !isOnline;
			if(forceOfflineFlg){
				return;
			}
			// When an update is known, the same text block alternates between the offline message
			// and the new-version message instead of being hidden.
			if(versionUpFlg){
				if(this.offlineFlg == true){
					this.OffLineText.Text = "オフラインモードで実行しています。";
					this.InfoPanel.Background = new SolidColorBrush(Color.FromRgb(214,0,0));
				}else{
					this.OffLineText.Text = "新しいバージョンがあります。";
					this.InfoPanel.Background = new SolidColorBrush(Color.FromRgb(15,25,80));
				}

			}else{				
				if (this.offlineFlg == true) { 
					this.OffLineText.Visibility = Visibility.Visible;
					this.InfoPanel.Background = new SolidColorBrush(Color.FromRgb(214,0,0));
				} else {
					this.OffLineText.Visibility = Visibility.Hidden;
					this.InfoPanel.Background = new SolidColorBrush(Color.FromRgb(15,25,80));
				}
			}
		}
        /// <summary>
        /// バージョン情報を表示する
        /// </summary>
        public void ShowVersionInfo(string version)
        {
            // The second comma-separated field selects the mode: "x,1" forces offline mode, while
            // "x,0" or a string without a comma ("x") sets versionUpFlg.
            string[] strs = version.Split(',');

            if (strs.Length > 1)
            {
                if (strs[1] == "1") //オフラインで動作
                {
					forceOfflineFlg = true;
                }
                else
                {
                    versionUpFlg = true;
                }
            }
            else
            {
                versionUpFlg = true;
            }
			
			// The text is always made visible here. In the versionUpFlg case the background is
			// left as it is, and SetOnline only repaints after the online state changes.
			this.OffLineText.Visibility = Visibility.Visible;
			if(forceOfflineFlg){
	            this.OffLineText.Text = "新しいバージョンがあります。バージョンアップが必要な為、オフラインモードで実行しています。";
				this.InfoPanel.Background = new SolidColorBrush(Color.FromRgb(214,0,0));
			}else if(versionUpFlg){
				this.OffLineText.Text = "新しいバージョンがあります。";
			}
            
        }



        /// <summary>
        /// ログインユーザー名を表示する
        /// </summary>
        public void setLoginInfo(string str)
        {
            this.LoginName.Text = str;
        }
		
        public void setWifiState(int level)
        {
            // Maps a percentage to levels -1 to 5. Negative gives -1, 0 gives 0, 100 gives 5, and
            // the rest give level/20+1: 1–19 give 1, 45 gives 3, and 80–99 give 5. Values above
            // 100, such as 120, give 7, which matches no case, so the icons stay unchanged while
            // currentLevel still updates.
            int toLevel = 0;
            if (level < 0)             {
                toLevel = -1;
            }else if (level == 0)             {
                toLevel = 0;
            }else if (level == 100)             {
                toLevel = 5;
            }else{
                toLevel = (int)(level / 20) + 1;
            }
            if ( this.currentLevel == toLevel)
            {
                return ;
            }
            this.currentLevel = toLevel;
            // Exactly one of the six icons is made visible for levels 0–5, and all six are hidden
            // for -1.
            switch (toLevel)
            {
                case -1:
                    WifiIcon0.Visibility = Visibility.Hidden;
                    WifiIcon1.Visibility = Visibility.Hidden;
                    WifiIcon2.Visibility = Visibility.Hidden;
                    WifiIcon3.Visibility = Visibility.Hidden;
                    WifiIcon4.Visibility = Visibility.Hidden;
                    WifiIcon5.Visibility = Visibility.Hidden;
                    break;
                case 0:
                    WifiIcon0.Visibility = Visibility.Visible;
                    WifiIcon1.Visibility = Visibility.Hidden;
                    WifiIcon2.Visibility = Visibility.Hidden;
                    WifiIcon3.Visibility = Visibility.Hidden;
                    WifiIcon4.Visibility = Visibility.Hidden;
                    WifiIcon5.Visibility = Visibility.Hidden;
                    break;
                case 1:
                    WifiIcon0.Visibility = Visibility.Hidden;
                    WifiIcon1.Visibility = Visibility.Visible;
                    WifiIcon2.Visibility = Visibility.Hidden;
                    WifiIcon3.Visibility = Visibility.Hidden;
                    WifiIcon4.Visibility = Visibility.Hidden;
                    WifiIcon5.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    WifiIcon0.Visibility = Visibility.Hidden;
                    WifiIcon1.Visibility = Visibility.Hidden;
                    WifiIcon2.Visibility = Visibility.Visible;
                    WifiIcon3.Visibility = Visibility.Hidden;
                    WifiIcon4.Visibility = Visibility.Hidden;
                    WifiIcon5.Visibility = Visibility.Hidden;
                    break;
                case 3:
                    WifiIcon0.Visibility = Visibility.Hidden;
                    WifiIcon1.Visibility = Visibility.Hidden;
                    WifiIcon2.Visibility = Visibility.Hidden;
                    WifiIcon3.Visibility = Visibility.Visible;
                    WifiIcon4.Visibility = Visibility.Hidden;
                    WifiIcon5.Visibility = Visibility.Hidden;
                    break;
                case 4:
                    WifiIcon0.Visibility = Visibility.Hidden;
                    WifiIcon1.Visibility = Visibility.Hidden;
                    WifiIcon2.Visibility = Visibility.Hidden;
                    WifiIcon3.Visibility = Visibility.Hidden;
                    WifiIcon4.Visibility = Visibility.Visible;
                    WifiIcon5.Visibility = Visibility.Hidden;
                    break;
                case 5:
                    WifiIcon0.Visibility = Visibility.Hidden;
                    WifiIcon1.Visibility = Visibility.Hidden;
                    WifiIcon2.Visibility = Visibility.Hidden;
                    WifiIcon3.Visibility = Visibility.Hidden;
                    WifiIcon4.Visibility = Visibility.Hidden;
                    WifiIcon5.Visibility = Visibility.Visible;
                    break;
            }
        }


        /// <summary>
        /// Hidden rather than Collapsed, so the button keeps its layout space when it is not shown.
        /// </summary>
        public void setQaButtonVisible(bool visible)
        {
            if (visible)
            {
                this.QaButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.QaButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Controls the inactive QA button separately from the active one, so the caller decides
        /// which of the two is shown.
        /// </summary>
        public void setQaButtonInactiveVisible(bool visible)
        {
            if (visible)
            {
                this.QaButtonInactive.Visibility = Visibility.Visible;
            }
            else
            {
                this.QaButtonInactive.Visibility = Visibility.Hidden;
            }

        }
     }
}
