/*
 * Shows the entered settings from App.CurrentSettingToolDto and, on Apply, pushes them into the
 * installed product's files. btnApply_Click runs a fixed sequence: confirm, validate, re-register
 * the HTTP port reservation with netsh, delete the version marker file if the license code
 * changed, rewrite each configuration file by regex, then serialize the DTO to two XML files.
 * App.BeforeSettingToolDto supplies the values currently in the files, so the old ports can be
 * found and replaced, while App.CurrentSettingToolDto supplies the new ones. Configuration paths
 * are resolved against the parent of the executable's directory.
 */
using log4net;
using SettingTool.Dto;
using SettingTool.Logic;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace SettingTool
{
    /// <summary>
    /// SettingCheckPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingCheckPage : Page
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //ミライシードファイルのベースパス
        private string GarroniaDirPath;

        //--設定ファイルの更新--------------------------------------------

        /// <summary>
        /// 書き換え文字 - ミライシードサーバーのアドレス+プロトコル
        /// </summary>
        private const string REPLACE_BASE_SVRADDR = "{SERVER_ADDR}";

        /// <summary>
        /// 書き換え文字 - ライセンスコード
        /// </summary>
        private const string REPLACE_BASE_LICENSE = "{LICENSE_CODE}";

        public SettingCheckPage()
        {
            InitializeComponent();

            dataGridSetting.ItemsSource = new ObservableCollection<SettingDataTableDto>
            {
                new SettingDataTableDto{ Key = "ミライシードサーバー利用形態", Value = App.CurrentSettingToolDto.GetServerUseString() },
                new SettingDataTableDto{ Key = "ミライシードサーバーアドレス", Value = App.CurrentSettingToolDto.GetServerAddressFullString() },
                new SettingDataTableDto{ Key = "ライセンスコード", Value = App.CurrentSettingToolDto.LicenseCode },
            };

            // Two levels up from the executable file: for an exe at C:\A\Tool\SettingTool.exe this
            // is C:\A. ChangeSettingFile and ChangeLicenseCode combine every configuration path
            // with this base.
            GarroniaDirPath = Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FullName;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            var messageWindow = new MessageWindow(MessageWindow.ICON_TYPE.CONFIRM, Properties.Resources.confirm_exit);
            messageWindow.Owner = Window.GetWindow(this);
            messageWindow.ShowDialog();
            if (messageWindow.Status == MessageWindow.STATUS.CANCEL)
            {
                return;
            }
            Window.GetWindow(this).Close();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Back navigates to a new TimePage instance rather than going back through the
            // navigation journal.
            this.NavigationService.Navigate(new TimePage());
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            //変更確認
            var messageWindow = new MessageWindow(MessageWindow.ICON_TYPE.CONFIRM, Properties.Resources.confirm_apply);
            messageWindow.Owner = Window.GetWindow(this);
            messageWindow.ShowDialog();
            if (messageWindow.Status == MessageWindow.STATUS.CANCEL)
            {
                return;
            }

            //入力チェック
            if (!CheckInput())
            {
                // Validation runs only after confirmation; a failure shows its message and leaves
                // every file untouched.
                return;
            }

            //オクリンクHTTPポート番号の変更
            if (!ChangeOkuLinkHttpPort())
            {
                // The port reservation comes before any file is written, so a missing
                // administrator right aborts the whole apply with nothing changed on disk.
                return;
            }

            //ライセンスコードの変更
            ChangeLicenseCode();
            //ミライシードの設定ファイル変更
            ChangeSettingFile();

            //入力結果を保持用DTOに保存
            SaveCurrentSetting();

            this.NavigationService.Navigate(new SettingFinishPage());
        }

        /// <summary>
        /// 入力チェック
        /// </summary>
        /// <returns></returns>
        private bool CheckInput()
        {
            //入力チェック
            var checkResult = InputCheckLogic.CheckCurrentSetting();
            // InputCheckLogic.CheckCurrentSetting returns null when the current DTO passes,
            // otherwise a message that is shown as a warning.
            if (checkResult != null)
            {
                var messageWindow = new MessageWindow(MessageWindow.ICON_TYPE.WARNING, checkResult);
                messageWindow.Owner = Window.GetWindow(this);
                messageWindow.ShowDialog();
                return false;
            }

            return true;
        }

        /// <summary>
        /// オクリンクのHTTPポート番号を変更
        /// </summary>
        private bool ChangeOkuLinkHttpPort()
        {
            // Ports are compared as strings, so the netsh steps run only when the HTTP port text
            // differs from App.BeforeSettingToolDto's.
            if (App.CurrentSettingToolDto.VelvoMexHttpPort == App.BeforeSettingToolDto.VelvoMexHttpPort)
            {
                return true;//変更なし
            }

            // Changing netsh http urlacl entries needs elevation, so a non-elevated run shows a
            // warning and returns false, which stops btnApply_Click.
            if (!AdministratorCheckLogic.IsAdministratorUAC())
            {
                var messageWindow = new MessageWindow(MessageWindow.ICON_TYPE.WARNING, Properties.Resources.warning_auth);
                messageWindow.Owner = Window.GetWindow(this);
                messageWindow.ShowDialog();
                return false;
            }

            //現在の登録を削除
            var delStartInfo = new System.Diagnostics.ProcessStartInfo();
            delStartInfo.FileName = "netsh";
            delStartInfo.Arguments = @"http delete urlacl url=http://*:" + ToPortArgument(App.BeforeSettingToolDto.VelvoMexHttpPort) + "/";
            delStartInfo.CreateNoWindow = true;
            delStartInfo.UseShellExecute = false;
            using (var delProcess = System.Diagnostics.Process.Start(delStartInfo))
            {
                // Waiting keeps the delete and the add strictly ordered; the exit code is only
                // logged, so a failed netsh call does not stop the apply.
                delProcess.WaitForExit();
                Logger.Debug("[オクリンクHTTPポート番号の予約削除の終了コード]:" + delProcess.ExitCode);
            }

            //予約登録しなおし
            var addStartInfo = new System.Diagnostics.ProcessStartInfo();
            addStartInfo.FileName = "netsh";
            // Reserves the new port URL for all users (user=everyone), so a non-elevated process
            // can listen on it.
            addStartInfo.Arguments = @"http add urlacl url=http://*:" + ToPortArgument(App.CurrentSettingToolDto.VelvoMexHttpPort) + "/ user=everyone";
            addStartInfo.CreateNoWindow = true;
            addStartInfo.UseShellExecute = false;
            using (var addProcess = System.Diagnostics.Process.Start(addStartInfo))
            {
                addProcess.WaitForExit();
                Logger.Debug("[オクリンクHTTPポート番号の予約登録の終了コード]:" + addProcess.ExitCode);
            }

            // Returns true once both commands have run, whatever their exit codes.
            return true;
        }

        /// <summary>
        /// コマンド引数用にポート番号から数字以外を除去
        /// </summary>
        private static string ToPortArgument(string port)
        {
            // Keeps only digit characters so nothing but the number reaches the netsh argument;
            // e.g. " 80a80" gives "8080" and null gives an empty string. char.IsDigit also accepts
            // other Unicode decimal digits such as full-width ones.
            return new string((port ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// ライセンスコードを変更
        /// </summary>
        /// <remarks>HOME画面が開くときに作成される「okulink_db_version.txt」を削除する</remarks>
        private void ChangeLicenseCode()
        {
            if (App.CurrentSettingToolDto.LicenseCode == App.BeforeSettingToolDto.LicenseCode)
            {
                return;
            }

            // The file name comes from application settings and is resolved against
            // GarroniaDirPath; if the file is missing, nothing is done.
            string filePath = Path.Combine(GarroniaDirPath, Properties.Settings.Default.OkuLinkDBVersionFilePath);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// 設定ファイルの入力可能項目を指定値に変更
        /// </summary>
        private void ChangeSettingFile()
        {
            Dictionary<string, string> replaces = null;

            //【ミライシードランチャー】
            replaces = new Dictionary<string, string>();
            replaces["GARRONIA_HTTP_HOST_NAME=\".+\""] = "GARRONIA_HTTP_HOST_NAME=\"" + App.CurrentSettingToolDto.GetServerAddressFullString() + "\"";
            // The launcher env file is Shift-JIS and is rewritten in the same encoding.
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.DaldeZaEnvPath), Encoding.GetEncoding("Shift-JIS"), replaces);

            //【ミライシードポータル教員用】
            replaces = new Dictionary<string, string>();
            // The portal env files also receive the license code, placed in
            // FOR_LOGIN_URL_RANDOM_STRING.
            replaces["FOR_LOGIN_URL_RANDOM_STRING=\".+\""] = "FOR_LOGIN_URL_RANDOM_STRING=\"" + App.CurrentSettingToolDto.LicenseCode + "\"";
            replaces["GARRONIA_HTTP_HOST_NAME=\".+\""] = "GARRONIA_HTTP_HOST_NAME=\"" + App.CurrentSettingToolDto.GetServerAddressFullString() + "\"";
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.GarroniaPortalTeacherEnvPath), Encoding.GetEncoding("Shift-JIS"), replaces);

            //【ミライシードポータル児童生徒用】
            replaces = new Dictionary<string, string>();
            replaces["FOR_LOGIN_URL_RANDOM_STRING=\".+\""] = "FOR_LOGIN_URL_RANDOM_STRING=\"" + App.CurrentSettingToolDto.LicenseCode + "\"";
            replaces["GARRONIA_HTTP_HOST_NAME=\".+\""] = "GARRONIA_HTTP_HOST_NAME=\"" + App.CurrentSettingToolDto.GetServerAddressFullString() + "\"";
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.GarroniaPortalChildEnvPath), Encoding.GetEncoding("Shift-JIS"), replaces);

            //【オクリンク】デフォルト
            replaces = new Dictionary<string, string>();
            //供給用サーバアドレス
            replaces[@"RemoteServerAddress = .+/okulink/"] = @"RemoteServerAddress = " + App.CurrentSettingToolDto.GetServerAddressFullString() + @"/okulink/";
            //ポート番号の設定
            // Each old port is replaced only as the value of its own key (the jetty port also in
            // the localhost address), so the same digits elsewhere in the file stay.
            replaces[@"(?<=^PostgresPort = )" + App.BeforeSettingToolDto.PostgreSQLPort + @"\b"] = App.CurrentSettingToolDto.PostgreSQLPort;
            // \b keeps the old number from matching a longer one. With an old jetty port 8080,
            // "ServerPort = 8080" and "localhost:8080/" get the new port, but "ServerPort = 80801"
            // does not.
            replaces[@"(?<=^ServerPort = |localhost:)" + App.BeforeSettingToolDto.JettyPort + @"\b"] = App.CurrentSettingToolDto.JettyPort;
            replaces[@"(?<=^WebServicePort = )" + App.BeforeSettingToolDto.VelvoMexHttpPort + @"\b"] = App.CurrentSettingToolDto.VelvoMexHttpPort;
            replaces[@"(?<=^BroadcastPort = )" + App.BeforeSettingToolDto.VelvoMexUdpPort + @"\b"] = App.CurrentSettingToolDto.VelvoMexUdpPort;
            // Unlike the Shift-JIS files, the OkuLink property files are read and written as
            // UTF-8.
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.OkuLinkSettingDefaultPath), Encoding.UTF8, replaces);

            //【オクリンク】読みこみ
            replaces = new Dictionary<string, string>();
            //供給用サーバアドレス
            replaces[@"RemoteServerAddress = .+/okulink/"] = @"RemoteServerAddress = " + App.CurrentSettingToolDto.GetServerAddressFullString() + @"/okulink/";
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.OkuLinkSettingPath), Encoding.UTF8, replaces);

            //【オクリンク】config
            replaces = new Dictionary<string, string>();
            //エンドポイント
            replaces[@"<arg>"".+/okulink/""</arg>"] = @"<arg>""" + App.CurrentSettingToolDto.GetServerAddressFullString() + @"/okulink/""</arg>";
            // Here the old port is matched as literal text after "localhost:" anywhere in the
            // file, without the \b used above; e.g. localhost:8080 becomes localhost:8180.
            replaces["localhost:" + App.BeforeSettingToolDto.JettyPort] = "localhost:" + App.CurrentSettingToolDto.JettyPort;
            replaces["localhost:" + App.BeforeSettingToolDto.VelvoMexHttpPort] = "localhost:" + App.CurrentSettingToolDto.VelvoMexHttpPort;
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.OkuLinkConfigDiconPath), Encoding.GetEncoding("Shift-JIS"), replaces);

            //【オクリンク】jdbc
            replaces = new Dictionary<string, string>();
            // The JDBC file gets only the PostgreSQL port, in its localhost:<port> form.
            replaces["localhost:" + App.BeforeSettingToolDto.PostgreSQLPort] = "localhost:" + App.CurrentSettingToolDto.PostgreSQLPort;
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.OkuLinkJdbcDiconPath), Encoding.GetEncoding("Shift-JIS"), replaces);

            //【アプリケーション更新】
            replaces = new Dictionary<string, string>();
            // .+ stays within a line and the pattern must end in /okulink/update</value>, so the
            // over-ver4 lines are left alone here; the next key handles them.
            replaces[@"<value>.+/okulink/update</value>"] = @"<value>" + App.CurrentSettingToolDto.GetServerAddressFullString() + @"/okulink/update</value>";
            replaces[@"<value>.+/okulink/update/over-ver4</value>"] = @"<value>" + App.CurrentSettingToolDto.GetServerAddressFullString() + @"/okulink/update/over-ver4</value>";
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.AppUpdateConfigPath), Encoding.UTF8, replaces);

            //【アプリケーション更新】
            replaces = new Dictionary<string, string>();
            replaces[@"<value>.+/okulink/update</value>"] = @"<value>" + App.CurrentSettingToolDto.GetServerAddressFullString() + @"/okulink/update</value>";
            replaces[@"<value>.+/okulink/update/over-ver4</value>"] = @"<value>" + App.CurrentSettingToolDto.GetServerAddressFullString() + @"/okulink/update/over-ver4</value>";
            // The same two URL rewrites are applied to the version-info config.
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.VersionInfoConfigPath), Encoding.UTF8, replaces);

            //オクリンクサーバーHTTPポート番号適用
            replaces = new Dictionary<string, string>();
            // In the netsh batch files the bare old HTTP port text is the pattern, so every
            // occurrence of it is replaced by the new port. With equal ports the text stays the
            // same.
            replaces[App.BeforeSettingToolDto.VelvoMexHttpPort] = App.CurrentSettingToolDto.VelvoMexHttpPort;
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.NetSettingRegBatPath), Encoding.UTF8, replaces);

            //オクリンクサーバーHTTPポート番号削除
            replaces = new Dictionary<string, string>();
            replaces[App.BeforeSettingToolDto.VelvoMexHttpPort] = App.CurrentSettingToolDto.VelvoMexHttpPort;
            ReplaceSettingFile(Path.Combine(GarroniaDirPath, Properties.Settings.Default.NetSettingDelBatPath), Encoding.UTF8, replaces);
        }

        /// <summary>
        /// 設定ファイルを書き換えるメソッド
        /// </summary>
        /// <param name="filePath">書き換える設定ファイルのパス</param>
        /// <param name="encode">設定ファイルのエンコーディング</param>
        /// <param name="replaces">置換パターンと置換後文字列</param>
        private void ReplaceSettingFile(string filePath, Encoding encode, Dictionary<string, string> replaces)
        {
            string readData = null;

            // A missing file is skipped silently and nothing is created.
            if (!File.Exists(filePath))
            {
                return;
            }

            //読み込み
            using (var reader = new StreamReader(filePath, encode))
            {
                readData = reader.ReadToEnd();
            }

            //書き換え
            foreach (var key in replaces.Keys)
            {
                // Patterns run one after another on the whole text, each seeing the previous
                // result. Multiline lets ^ in the port patterns match at every line start rather
                // than only at the start of the file.
                readData = System.Text.RegularExpressions.Regex.Replace(readData, key, replaces[key],
                    System.Text.RegularExpressions.RegexOptions.Multiline
                );
            }

            //書き込み
            using (var writer = new StreamWriter(filePath, false, encode))
            {
                // The file is overwritten (append false) in the encoding it was read with.
                writer.Write(readData);
            }
        }

        /// <summary>
        /// 入力した設定を保存
        /// </summary>
        private void SaveCurrentSetting()
        {
            //Xmlファイルにシリアライズして保存する
            using (StreamWriter sw = new StreamWriter(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Properties.Settings.Default.SettingToolXmlFileName), false, System.Text.Encoding.UTF8))
            {
                // The full current DTO is serialized to the tool's own XML beside the executable,
                // not under GarroniaDirPath.
                XmlSerializer serializer = new XmlSerializer(typeof(SettingToolDto));
                serializer.Serialize(sw, App.CurrentSettingToolDto);
            }

            //設定ツール終了時に起動するアプリ（ブラウザ）用の設定ファイル作成
            string finishXmlPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Properties.Settings.Default.SettingFinishXmlFileName);
            // Writes the same DTO again to the finish file; both files replace any previous
            // content.
            using (StreamWriter sw = new StreamWriter(finishXmlPath, false, System.Text.Encoding.UTF8))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SettingToolDto));
                serializer.Serialize(sw, App.CurrentSettingToolDto);
            }

            //ログ出力用
            string resultString = null;
            using (StreamReader sr = new StreamReader(finishXmlPath, System.Text.Encoding.UTF8))
            {
                // The finish file is read back only to log its XML at debug level.
                resultString = sr.ReadToEnd();
                Logger.Debug("[SaveCurrentSetting]:\r\n" + resultString);
            }
        }
    }
}
