/*
 * Last page of the tool: Close and Finish both just close the hosting window, while Reboot asks
 * for confirmation in a modal MessageWindow and, unless cancelled, restarts Windows immediately
 * via shutdown.exe before closing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace SettingTool
{
    /// <summary>
    /// SettingFinishPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingFinishPage : Page
    {
        public SettingFinishPage()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }

        private void btnReboot_Click(object sender, RoutedEventArgs e)
        {
            MessageWindow window = new MessageWindow(MessageWindow.ICON_TYPE.CONFIRM, Properties.Resources.confirm_reboot);
            window.Owner = Window.GetWindow(this);
            // ShowDialog blocks until the user answers, so Status is set by the time it is read
            // below.
            window.ShowDialog();
            // Only CANCEL stops here; any other status goes on to the reboot.
            if (window.Status == MessageWindow.STATUS.CANCEL)
            {
                return;
            }

            // "-r -t 0" means restart with a zero-second delay; UseShellExecute must be false for
            // CreateNoWindow to take effect.
            var si = new ProcessStartInfo
            {
                FileName = "shutdown.exe",
                Arguments = @"-r -t 0",
                CreateNoWindow = true,
                UseShellExecute = false
            };
            Process.Start(si);
            // Process.Start does not wait for shutdown.exe to finish, so the window closes right
            // away.
            Window.GetWindow(this).Close();
        }
    }
}
