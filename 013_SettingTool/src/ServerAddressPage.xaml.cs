/*
 * Wizard page for the server protocol, the server address and whether to test the connection,
 * backed by the shared App.CurrentSettingToolDto. The address is either an IP address typed into
 * four octet boxes or a host name. The constructor splits a stored IP on dots to fill the boxes,
 * and SaveCurrentSetting joins them back. Back and Next both save first. Next then validates the
 * active address fields and optionally runs a SERVER_ADDRESS ConnectCheckWindow against the values
 * just saved, moving to LicenseCodePage only after both pass.
 */
using SettingTool.Dto;
using SettingTool.Properties;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using SettingTool.Logic;

namespace SettingTool
{

    /// <summary>
    /// ServerAddressPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ServerAddressPage : Page
    {
        /// <summary>
        /// The values equal the combo box item positions (HTTP 0, HTTPS 1), so they serve directly
        /// as SelectedIndex both when loading and when saving.
        /// </summary>
        private enum PROTOCOL_INDEX
        {
            HTTP,
            HTTPS
        }

        // IP_ADDRESSオクテットの区切り文字
        private const char IPADDRESS_SPLIT = '.';

        #region コンストラクタ
        public ServerAddressPage()
        {
            InitializeComponent();

            // プロトコルの選択モードを設定
            if (App.CurrentSettingToolDto.ServerProtocol == SettingToolDto.SERVER_PROTOCOL.HTTP)
            {
                cmbProtocol.SelectedIndex = (int)PROTOCOL_INDEX.HTTP;
            }
            else
            {
                // Any protocol other than HTTP selects the HTTPS item.
                cmbProtocol.SelectedIndex = (int)PROTOCOL_INDEX.HTTPS;
            }

            // サーバアドレスの指定方法を設定
            if (App.CurrentSettingToolDto.ServerAddressType == SettingToolDto.SERVER_ADDRESS_TYPE.IP)
            {
                rdoIP.IsChecked = true;

                if (!String.IsNullOrEmpty(App.CurrentSettingToolDto.ServerAddress))
                {
                    // Only a stored value with exactly four parts fills the boxes. For example,
                    // "10.0.0" leaves all four boxes empty, while "192.168..1" puts an empty
                    // string in the third box.
                    string[] octets = App.CurrentSettingToolDto.ServerAddress.Split(IPADDRESS_SPLIT);
                    if (octets.Length == 4)
                    {
                        this.txtIPAddress1.Text = octets[0];
                        this.txtIPAddress2.Text = octets[1];
                        this.txtIPAddress3.Text = octets[2];
                        this.txtIPAddress4.Text = octets[3];
                    }
                }
            }
            else
            {
                rdoHost.IsChecked = true;

                // The host name box receives the whole stored address without splitting it.
                this.txtHostName.Text = App.CurrentSettingToolDto.ServerAddress;
            }

            // 接続チェック実施の有無
            if (App.CurrentSettingToolDto.ServerAddressCheck)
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
        /// Asks for confirmation and then closes the whole wizard window. Choosing Cancel in the
        /// confirmation keeps the page open.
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
            // The values are saved without validation so that they are still there if the user
            // comes back to this page.
            this.SaveCurrentSetting();

            this.NavigationService.Navigate(new ServerTypePage());
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Saving must happen before CheckConnect because ConnectCheckWindow builds its URL
            // from App.CurrentSettingToolDto rather than from this page's controls.
            this.SaveCurrentSetting();

            if (!CheckInput())
            {
                return;
            }

            if (!CheckConnect())
            {
                return;
            }

            this.NavigationService.Navigate(new LicenseCodePage());
        }

        private void cmbProtocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // プロトコル区分選択によりプロトコルをテキスト表示へ反映する
            lblProtocolIPAddress.Content = ((TextBlock)((ComboBox)(sender)).SelectedItem).Text;
            // Both labels get the same text. The casts require each combo box item to be a
            // TextBlock; any other item type makes them throw.
            lblProtocolHostName.Content = ((TextBlock)((ComboBox)(sender)).SelectedItem).Text;
        }

        /// <summary>
        /// Only the fields of the chosen address mode stay editable, which matches CheckInput and
        /// SaveCurrentSetting: both read only the fields of the selected mode.
        /// </summary>
        private void rdoIPAddress_Checked(object sender, RoutedEventArgs e)
        {
            // IP-ADDRESSオクテットを有効化
            txtIPAddress1.IsEnabled = true;
            txtIPAddress2.IsEnabled = true;
            txtIPAddress3.IsEnabled = true;
            txtIPAddress4.IsEnabled = true;
            // ネットワークPC名を無効化
            txtHostName.IsEnabled = false;
        }

        private void rdoHostName_Checked(object sender, RoutedEventArgs e)
        {
            // IP-ADDRESSオクテットを無効化
            txtIPAddress1.IsEnabled = false;
            txtIPAddress2.IsEnabled = false;
            txtIPAddress3.IsEnabled = false;
            txtIPAddress4.IsEnabled = false;
            // ネットワークPC名を有効化
            txtHostName.IsEnabled = true;
        }

        #endregion イベントハンドラ

        #region プライベートメソッド
        private bool CheckInput()
        {
            TextBox[] octetTexts;
            // The radio buttons decide which fields are validated. Fields of the other mode are
            // ignored even if they hold invalid text.
            if ((bool)this.rdoIP.IsChecked)
            {
                octetTexts = new TextBox[] { txtIPAddress1, txtIPAddress2, txtIPAddress3, txtIPAddress4 };
                // Octets are checked left to right. The first invalid one stops the loop, gets
                // focus and has its message shown, so later octets are checked only once it is
                // corrected.
                foreach (TextBox octetText in octetTexts)
                {
                    string errorMessage = InputCheckLogic.CheckIPAddressOctet(octetText.Text);
                    if (errorMessage != null)
                    {
                        octetText.Focus();
                        MessageWindow warningMessage = new MessageWindow(MessageWindow.ICON_TYPE.WARNING, errorMessage);
                        warningMessage.Owner = Window.GetWindow(this);
                        warningMessage.ShowDialog();
                        return false;
                    }
                }
            }
            else
            {
                // Host names go through their own InputCheckLogic rule; as with octets, a null
                // result means the input is valid.
                string errorMessage = InputCheckLogic.CheckHostaName(this.txtHostName.Text);
                if (errorMessage != null)
                {
                    this.txtHostName.Focus();
                    MessageWindow warningMessage = new MessageWindow(MessageWindow.ICON_TYPE.WARNING, errorMessage);
                    warningMessage.Owner = Window.GetWindow(this);
                    warningMessage.ShowDialog();
                    return false;
                }
            }

            return true;
        }

        private bool CheckConnect()
        {
            string executeResultMessage = null;

            try
            {
                if (!this.chkConnect.IsChecked.Value)
                {
                    // 接続チェック設定しない場合は処理を抜ける
                    return true;

                }

                // 接続中ダイアログを表示して接続確認処理を実行する
                ConnectCheckWindow checkWindow = new ConnectCheckWindow(ConnectCheckWindow.CHECK_TYPE.SERVER_ADDRESS);
                checkWindow.Owner = Window.GetWindow(this);
                checkWindow.ShowDialog();

                // Unlike the license check, this check has no LISENCE_NG case. Every result other
                // than OK and CANCEL shows the generic connection warning.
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
                else
                {
                    executeResultMessage = Properties.Resources.warning_connect;
                    return false;
                }
            }
            finally
            {
                // Runs after the return value is set, so the warning appears before control goes
                // back to btnNext_Click. CANCEL leaves the message null, so nothing is shown.
                if (executeResultMessage != null)
                {
                    MessageWindow warningMessage = new MessageWindow(MessageWindow.ICON_TYPE.WARNING, executeResultMessage);
                    warningMessage.Owner = Window.GetWindow(this);
                    warningMessage.ShowDialog();
                }
            }
        }

        private void SaveCurrentSetting()
        {
            // プロトコル区分の保持情報を更新
            if (this.cmbProtocol.SelectedIndex == (int)PROTOCOL_INDEX.HTTP)
            {
                App.CurrentSettingToolDto.ServerProtocol = SettingToolDto.SERVER_PROTOCOL.HTTP;
            }
            else
            {
                App.CurrentSettingToolDto.ServerProtocol = SettingToolDto.SERVER_PROTOCOL.HTTPS;
            }

            // サーバアドレスの保持情報を更新
            if ((bool)this.rdoIP.IsChecked)
            {
                App.CurrentSettingToolDto.ServerAddressType = SettingToolDto.SERVER_ADDRESS_TYPE.IP;

                // IP_ADDRESSオクテットを結合し、IP_ADDRESSオクテットの区切り文字をドットで接続できるように編集
                StringBuilder ipAddress = new StringBuilder();
                ipAddress.Append(this.txtIPAddress1.Text);
                ipAddress.Append(IPADDRESS_SPLIT);
                ipAddress.Append(this.txtIPAddress2.Text);
                ipAddress.Append(IPADDRESS_SPLIT);
                ipAddress.Append(this.txtIPAddress3.Text);
                ipAddress.Append(IPADDRESS_SPLIT);
                ipAddress.Append(this.txtIPAddress4.Text);
                App.CurrentSettingToolDto.ServerAddress = ipAddress.ToString();
            }
            else
            {
                App.CurrentSettingToolDto.ServerAddressType = SettingToolDto.SERVER_ADDRESS_TYPE.HOST;
                // Switching to host mode replaces the stored IP with the host text, so the octets
                // are no longer kept in the DTO.
                App.CurrentSettingToolDto.ServerAddress = this.txtHostName.Text;
            }

            // 接続チェック設定の保持情報を更新
            if (this.chkConnect.IsChecked.Value)
            {
                App.CurrentSettingToolDto.ServerAddressCheck = true;
            }
            else
            {
                App.CurrentSettingToolDto.ServerAddressCheck = false;
            }


        }
        #endregion プライベートメソッド
    }
}
