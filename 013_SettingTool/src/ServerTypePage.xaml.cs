/*
 * Lets the user choose between the ASP and PKG server modes in the wizard, writing the choice into
 * the shared App.CurrentSettingToolDto. The constructor shows the stored mode on the radio
 * buttons. Next saves the choice, then opens LicenseCodePage for ASP or ServerAddressPage for PKG.
 * Both close buttons ask for confirmation before closing the host window.
 */
using SettingTool.Dto;
using SettingTool.Logic;
using SettingTool.Properties;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace SettingTool
{
    /// <summary>
    /// ServerTypePage.xaml の相互作用ロジック
    /// </summary>
    public partial class ServerTypePage : Page
    {
        public ServerTypePage()
        {
            InitializeComponent();

            // Any value other than ASP selects PKG.
            if (App.CurrentSettingToolDto.ServerUse == SettingToolDto.SERVER_USE.ASP)
            {
                rdoASP.IsChecked = true;
            }
            else
            {
                rdoPKG.IsChecked = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            var messageWindow = new MessageWindow(MessageWindow.ICON_TYPE.CONFIRM, Properties.Resources.confirm_exit);
            messageWindow.Owner = Window.GetWindow(this);
            messageWindow.ShowDialog();
            // Only a Cancel result keeps the window open; any other dialog status closes it.
            if (messageWindow.Status == MessageWindow.STATUS.CANCEL)
            {
                return;
            }
            Window.GetWindow(this).Close();
        }

        private void lnkManual_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's URI with the shell's default handler; marking the event handled
            // stops the page's frame from navigating to it itself.
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            var messageWindow = new MessageWindow(MessageWindow.ICON_TYPE.CONFIRM, Properties.Resources.confirm_exit);
            messageWindow.Owner = Window.GetWindow(this);
            messageWindow.ShowDialog();
            if (messageWindow.Status == MessageWindow.STATUS.CANCEL)
            {
                return;
            }
            Window.GetWindow(this).Close();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // The DTO is updated before navigating so the next page reads the chosen mode and its
            // derived fields.
            SaveCurrentSetting();
            if (rdoASP.IsChecked.Value)
            {
                this.NavigationService.Navigate(new LicenseCodePage());
            }
            else
            {
                this.NavigationService.Navigate(new ServerAddressPage());
            }
        }

        /// <summary>
        /// 入力結果保持用DTOに保存
        /// </summary>
        private void SaveCurrentSetting()
        {
            if (rdoASP.IsChecked.Value)
            {
                App.CurrentSettingToolDto.ServerUse = SettingToolDto.SERVER_USE.ASP;
                // ASP fixes the address to a host name over HTTPS taken from the application
                // settings, overwriting anything entered earlier.
                App.CurrentSettingToolDto.ServerAddressType = SettingToolDto.SERVER_ADDRESS_TYPE.HOST;
                App.CurrentSettingToolDto.ServerProtocol = SettingToolDto.SERVER_PROTOCOL.HTTPS;
                App.CurrentSettingToolDto.ServerAddress = Settings.Default.GarroniaServerAddress;
                //LicenseCodeをASPの場合はControlo側でセットされるためセットしない
            }
            else
            {
                // The DTO still holds the previous mode here, so this runs only when switching
                // from ASP to PKG. The three server fields fall back to a fresh SettingToolDto's
                // defaults so the address page doesn't start from ASP values. A PKG-to-PKG pass
                // keeps the earlier entries.
                if (App.CurrentSettingToolDto.ServerUse == SettingToolDto.SERVER_USE.ASP)
                {
                    //ASPからPKGに変更にしたらASPで設定された値を初期化する
                    var settingToolDto = new SettingToolDto();
                    App.CurrentSettingToolDto.ServerAddressType = settingToolDto.ServerAddressType;
                    App.CurrentSettingToolDto.ServerProtocol = settingToolDto.ServerProtocol;
                    App.CurrentSettingToolDto.ServerAddress = settingToolDto.ServerAddress;
                }
                App.CurrentSettingToolDto.ServerUse = SettingToolDto.SERVER_USE.PKG;
            }
        }
    }
}
