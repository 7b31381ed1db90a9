/*
 * Shows the settings held in App.BeforeSettingToolDto in a summary grid. The user can either close
 * the window or start the change wizard at ServerTypePage.
 */
using SettingTool.Dto;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace SettingTool
{
    /// <summary>
    /// SettingChangePage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingChangePage : Page
    {
        public SettingChangePage()
        {
            InitializeComponent();

            dataGridSetting.ItemsSource = new ObservableCollection<SettingDataTableDto>
            {
                new SettingDataTableDto{ Key = "ミライシードサーバー利用形態", Value = App.BeforeSettingToolDto.GetServerUseString() },
                new SettingDataTableDto{ Key = "ミライシードサーバーアドレス", Value = App.BeforeSettingToolDto.GetServerAddressFullString() },
                new SettingDataTableDto{ Key = "ライセンスコード", Value = App.BeforeSettingToolDto.LicenseCode },
            };
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closes the host window directly with no confirmation dialog; btnNonSetting_Click
            // does the same.
            Window.GetWindow(this).Close();
        }

        private void btnNonSetting_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            // Starts the wizard; ServerTypePage pre-selects its mode from
            // App.CurrentSettingToolDto, not from the Before copy shown here.
            this.NavigationService.Navigate(new ServerTypePage());
        }
    }
}
