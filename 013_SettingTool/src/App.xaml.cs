using SettingTool.Dto;
using SettingTool.Properties;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml.Serialization;

namespace SettingTool
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 入力結果保持用DTO(各画面で編集する設定)
        /// </summary>
        public static SettingToolDto CurrentSettingToolDto { get; set; }

        /// <summary>
        /// 変更前の設定(ポート番号・ライセンスコードの変更判定に使う)
        /// </summary>
        public static SettingToolDto BeforeSettingToolDto { get; set; }

        /// <summary>
        /// 設定ファイル(SettingTool.xml)が存在するか
        /// </summary>
        public static bool IsExistSetting { get; set; }

        /// <summary>
        /// 設定完了ファイル(SettingFinish.xml)が存在するか
        /// </summary>
        public static bool IsExistFinish { get; set; }

        /// <summary>
        /// [ハンドラ] 起動時
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            log4net.Config.XmlConfigurator.Configure();

            // 設定ファイルは実行ファイルと同じフォルダに保存される(SettingCheckPage.SaveCurrentSetting)
            string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string settingXmlPath = Path.Combine(exeDir, Settings.Default.SettingToolXmlFileName);
            IsExistSetting = File.Exists(settingXmlPath);
            IsExistFinish = File.Exists(Path.Combine(exeDir, Settings.Default.SettingFinishXmlFileName));

            // 変更前と入力中は別のインスタンスにする
            BeforeSettingToolDto = LoadSetting(settingXmlPath);
            CurrentSettingToolDto = LoadSetting(settingXmlPath);

            // 起動引数(StartManagerは空文字を渡す)は使わない
            new MainWindow().Show();
        }

        /// <summary>
        /// 設定ファイルを読み込む(ない場合は初期値)
        /// </summary>
        private static SettingToolDto LoadSetting(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return new SettingToolDto();
            }

            using (StreamReader sr = new StreamReader(filePath, Encoding.UTF8))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SettingToolDto));
                return (SettingToolDto)serializer.Deserialize(sr);
            }
        }
    }
}
