namespace OkuLink.Utility.FlashWebBrowserMenu.OriginalWindow
{
    using OkuLink.Utility.FlashWebBrowserMenu.Common.Util;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    public partial class SaveDisplayWindow : Window
    {
        public static string lastSavedFilePath;
        private bool savingFlg = true;

        public SaveDisplayWindow()
        {
            this.InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.savingFlg = true;
            ((Storyboard)base.FindResource("flash_by_load")).Begin();
            this.getCapture();
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            while (this.savingFlg)
            {
            }
            base.Close();
        }

        private void getCapture()
        {
            string str;
            string cameraRollFolderPath = FolderUtil.GetCameraRollFolderPath();
            string str3 = DateTime.Now.ToString("yyyyMMdd");
            int num = Directory.GetFiles(cameraRollFolderPath, string.Format("ml_{0}_*.jpeg", str3)).Count<string>() + 1;
            while (true)
            {
                str = Path.Combine(cameraRollFolderPath, string.Format("ml_{0}_{1:0000}.jpeg", str3, num));
                if (!File.Exists(str))
                {
                    break;
                }
                num++;
            }
            lastSavedFilePath = str;
            try
            {
                Bitmap image = ScreenCaptureUtil.CaptureAllScreen();
                EncoderParameters encoderParams = new EncoderParameters(1);
                encoderParams.Param[0] = new EncoderParameter(Encoder.Quality, 100L);
                image.Save(str, ImageUtil.GetEncoderInfo("image/jpeg"), encoderParams);
                this.savingFlg = false;
            }
            catch (Exception exception)
            {
                this.savingFlg = false;
                MessageBox.Show(exception.ToString());
            }
        }
    }
}
