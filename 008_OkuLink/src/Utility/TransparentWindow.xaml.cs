using System.Windows;

namespace OkuLink.Utility
{
    /// <summary>
    /// スクリーンショット中に画面全体を覆い、操作を受け付けないための透明ウィンドウ
    /// </summary>
    public partial class TransparentWindow : Window
    {
        public TransparentWindow()
        {
            InitializeComponent();
        }
    }
}
