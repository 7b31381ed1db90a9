/*
 * Modal message dialog whose ICON_TYPE picks a system icon and a button set. CONFIRM shows the
 * OK/Cancel pair, and every other type shows a single OK. The window widens to fit the longest
 * message line. The button pressed is reported in Status, which callers read after ShowDialog
 * returns.
 */
using log4net;
using SettingTool.Dto;
using SettingTool.Properties;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SettingTool
{
    /// <summary>
    /// MessageWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MessageWindow : Window
    {
        private static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public enum ICON_TYPE
        {
            INFO,
            WARNING,
            ERROR,
            CONFIRM
        }

        public enum STATUS
        {
            OK,
            CANCEL
        }

        #region プロパティ
        /// <summary>
        /// Starts as OK, the enum default, and only the button handlers change it. The close button
        /// and Cancel both report CANCEL.
        /// </summary>
        public STATUS Status
        {
            get;
            set;
        }
        #endregion プロパティ

        #region コンストラクタ

        public MessageWindow(ICON_TYPE iconType, string message)
        {
            InitializeComponent();

            System.Drawing.Icon icon = null;
            switch (iconType)
            {
                case ICON_TYPE.INFO:
                    icon = System.Drawing.SystemIcons.Information;
                    this.btnOK.Visibility = Visibility.Visible;
                    this.btnOKCancel.Visibility = Visibility.Hidden;
                    break;
                case ICON_TYPE.WARNING:
                    icon = System.Drawing.SystemIcons.Warning;
                    this.btnOK.Visibility = Visibility.Visible;
                    this.btnOKCancel.Visibility = Visibility.Hidden;
                    break;
                case ICON_TYPE.ERROR:
                    icon = System.Drawing.SystemIcons.Error;
                    this.btnOK.Visibility = Visibility.Visible;
                    this.btnOKCancel.Visibility = Visibility.Hidden;
                    break;
                case ICON_TYPE.CONFIRM:
                    icon = System.Drawing.SystemIcons.Question;
                    this.btnOK.Visibility = Visibility.Hidden;
                    this.btnOKCancel.Visibility = Visibility.Visible;
                    break;
            }
            // Converts the GDI system icon handle into a WPF image source. The whole icon is used
            // because the rectangle passed is empty.
            this.imgIcon.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
                    icon.Handle,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // 表示メッセージの行数最大値から固定行に該当するもの（メッセージの文字数-22）が1以上の時にウィンドウの横幅を増加させる
            int increaceLineMax = message.Replace("\r\n", "\n").Split('\n').Max(messageRow => messageRow.Length - 22);
            // CRLF is normalised first so that Windows line breaks split the same way as LF. For
            // example, a longest line of 30 characters gives 8, which widens the window by 8 × 16
            // = 128. Lines of 22 characters or fewer, and an empty message, leave the width
            // unchanged.
            if (increaceLineMax > 0)
            {
                this.AutoMessageWindow.Width = this.AutoMessageWindow.Width + (increaceLineMax * 16);
            }
                    
            this.txtMessage.Text = message;
        }
        #endregion コンストラクタ

        #region イベントハンドラ
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Status = STATUS.CANCEL;
            Window.GetWindow(this).Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Status = STATUS.OK;
            Window.GetWindow(this).Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Status = STATUS.CANCEL;
            Window.GetWindow(this).Close();
        }
        #endregion イベントハンドラ

    }
}
