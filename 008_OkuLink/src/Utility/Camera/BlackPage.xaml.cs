using System.Windows.Controls;

namespace OkuLink.Utility.Camera
{
    /// <summary>
    /// BlackPage.xaml の相互作用ロジック（カメラ画面を閉じる間の黒い画面）
    /// </summary>
    public partial class BlackPage : Page
    {
        public BlackPage()
        {
            InitializeComponent();
        }
    }
}
