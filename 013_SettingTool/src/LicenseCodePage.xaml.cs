/*
 * Wizard page for the license code and for whether to verify it online, backed by the shared
 * App.CurrentSettingToolDto. The constructor loads both values from the DTO, and every Back or
 * Next first writes them back through SaveCurrentSetting, so the page shows what was typed when
 * the user returns to it. Next then validates the code and optionally runs a LICENSE_CODE
 * ConnectCheckWindow. It moves to TimePage only when both pass.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using SettingTool.Properties;
using SettingTool.Logic;

namespace SettingTool
{
    /// <summary>
    /// LicenseCodePage.xaml の相互作用ロジック
    /// </summary>
    public partial class LicenseCodePage : Page
    {
        #region コンストラクタ
        public LicenseCodePage()
        {
            InitializeComponent();

            this.txtLicenseCode.Text = App.CurrentSettingToolDto.LicenseCode;
            if (App.CurrentSettingToolDto.LicenseCodeCheck)
            {
                this.chkConnect.IsChecked = true;
            }
            else
            {
                this.chkConnect.IsChecked = false;
            }
        }
        #endregion コンストラクタ

        #region イベントハンドラ
        /// <summary>
        /// After the user confirms, this closes the whole wizard window, not just this page.
        /// Choosing Cancel in the confirmation leaves everything as it is.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            MessageWindow exitMessage = new MessageWindow(MessageWindow.ICON_TYPE.CONFIRM, Properties.Resources.confirm_exit);
            exitMessage.Owner = Window.GetWindow(this);
            exitMessage.ShowDialog();

            if (exitMessage.Status == MessageWindow.STATUS.CANCEL)
            {
                return;
            }

            Window.GetWindow(this).Close();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The values are saved even though Back does no validation, so an unfinished code is
            // kept in the DTO.
            this.SaveCurrentSetting();

            // With ASP the address page was skipped on the way in, so Back returns straight to
            // the server type page.
            if (App.CurrentSettingToolDto.ServerUse == Dto.SettingToolDto.SERVER_USE.ASP)
            {
                this.NavigationService.Navigate(new ServerTypePage());
            }
            else
            {
                // 遠隔接続の場合はサーバ接続情報の入力画面へ戻る
                this.NavigationService.Navigate(new ServerAddressPage());
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Saving must come before the checks because ConnectCheckWindow reads the license code
            // from App.CurrentSettingToolDto, not from this text box. It also means a rejected
            // value stays stored.
            this.SaveCurrentSetting();

            if (!CheckInput())
            {
                return;
            }

            if (!CheckConnect())
            {
                return;
            }

            this.NavigationService.Navigate(new TimePage());
        }
        #endregion イベントハンドラ

        #region プライベートメソッド
        private bool CheckInput()
        {
            // ライセンスコードの入力チェック
            string licenseCodeErrorMessage = InputCheckLogic.CheckLicenseCode(this.txtLicenseCode.Text);
            // InputCheckLogic returns null for valid input and otherwise the message to display.
            // That message appears in a warning dialog after focus moves to the box.
            if (licenseCodeErrorMessage != null)
            {
                this.txtLicenseCode.Focus();
                MessageWindow warningMessage1 = new MessageWindow(MessageWindow.ICON_TYPE.WARNING, licenseCodeErrorMessage);
                warningMessage1.Owner = Window.GetWindow(this);
                warningMessage1.ShowDialog();
                return false;
            }

            // 入力チェック
            return true;
        }

        private bool CheckConnect()
        {
            string executeResultMessage = null;

            try
            {
                // When the box is unchecked, the online check is skipped and Next proceeds without
                // contacting the server.
                if (!this.chkConnect.IsChecked.Value)
                {
                    // 接続チェック設定しない場合は処理を抜ける
                    return true;

                }

                // 接続中ダイアログを表示して接続確認処理を実行する
                ConnectCheckWindow checkWindow = new ConnectCheckWindow(ConnectCheckWindow.CHECK_TYPE.LICENSE_CODE);
                checkWindow.Owner = Window.GetWindow(this);
                checkWindow.ShowDialog();

                // CANCEL returns false with no message. LISENCE_NG and NG set
                // executeResultMessage, which the finally block shows after the return value has
                // been decided.
                if (checkWindow.Status == ConnectCheckWindow.STATUS.OK)
                {
                    // 接続成功
                    return true;
                }
                else if (checkWindow.Status == ConnectCheckWindow.STATUS.CANCEL)
                {
                    // 接続中断
                    return false;
                }
                else if (checkWindow.Status == ConnectCheckWindow.STATUS.LISENCE_NG)
                {
                    this.txtLicenseCode.Focus();
                    executeResultMessage = string.Format(Properties.Resources.warning_invalid, "ライセンスコード");
                    return false;
                }
                else
                {
                    executeResultMessage = Properties.Resources.warning_connect;
                    return false;
                }
            }
            finally
            {
                if (executeResultMessage != null)
                {
                    MessageWindow warningMessage2 = new MessageWindow(MessageWindow.ICON_TYPE.WARNING, executeResultMessage);
                    warningMessage2.Owner = Window.GetWindow(this);
                    warningMessage2.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Only copies the text box and check box into the shared DTO; all validation is left to
        /// CheckInput.
        /// </summary>
        private void SaveCurrentSetting()
        {
            App.CurrentSettingToolDto.LicenseCode = this.txtLicenseCode.Text;

            if (this.chkConnect.IsChecked.Value)
            {
                App.CurrentSettingToolDto.LicenseCodeCheck = true;
            }
            else
            {
                App.CurrentSettingToolDto.LicenseCodeCheck = false;
            }
        }
        #endregion プライベートメソッド
    }
}
