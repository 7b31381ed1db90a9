/*
 * Picks the navigation window's first page when it is constructed, and turns off the window's
 * Topmost state once its content has first rendered.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;

namespace SettingTool
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // IsExistFinish is tested before IsExistSetting, so when both flags are set the
            // settings-change page wins over the time page.
            if (App.IsExistFinish)
            {
                this.NavigationService.Navigate(new SettingChangePage());
            }
            else if (App.IsExistSetting)
            {
                this.NavigationService.Navigate(new TimePage());
            }
            else
            {
                this.NavigationService.Navigate(new ServerTypePage());
            }
        }

        /// <summary>
        /// [ハンドラ] ウインドウレンダリング完了後
        /// </summary>
        private void NavigationWindow_ContentRendered(object sender, EventArgs e)
        {
            // From this point, other windows can be placed over this one.
            this.Topmost = false;
        }
    }
}
