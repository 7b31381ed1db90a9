/*
 * Launches a configured list of programs once per session. A named mutex lets only the first
 * instance go on. The first command-line argument picks the teacher or child start-order XML, and
 * an optional third argument marks a launcher-style boot. When neither the Jetty nor the
 * PostgreSQL process named in its pid file is alive, the run is treated as a PC startup: stale pid
 * files and startup-folder shortcuts are deleted, and entries flagged startup are kept.
 * GetStartOrder turns the XML into AppBootInfo entries, and BootApplication starts them in list
 * order. The setting tool runs first whenever its finish file is missing.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using StartManager.Properties;
using log4net;


namespace StartManager
{
    static class Program
    {
        /// <summary>
        /// Every exception caught in Main is written through this log4net logger.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        ////////////////////////////////////////////////////////////////
        // 定数
        ////////////////////////////////////////////////////////////////
        private static readonly string MUTEX_NAME = "VelvoMexStartManager";
        /// <summary>
        /// Compared exactly with args[1]; any other value ends Main without launching anything.
        /// </summary>
        private static readonly string EXEC_TYPE_TEACHER = "teacher";
        private static readonly string EXEC_TYPE_CHILD = "child";
        /// <summary>
        /// args[2] must equal this exactly, while the auth form below only needs to appear
        /// somewhere inside args[2].
        /// </summary>
        private static readonly string BOOT_METHOD = "startup";
        private static readonly string PORTAL_TYPE_AUTHSTARTUP = "startupAuthenticate";

        /// <summary> jettyプロセスID </summary>
        private static readonly string PID_JETTY_FILE = "..\\RequiredComponentStarter\\jetty.pid";
        /// <summary> PostgreSQLプロセスID </summary>
        private static readonly string PID_POSTGRESQL_FILE = "..\\VelvoMex\\middle\\pgsql\\data\\postmaster.pid";
        /// <summary> jetty実行ファイル名 </summary>
        private static readonly string JETTY_EXE_NAME = "java.exe";
        /// <summary> PostgreSQL実行ファイル名 </summary>
        private static readonly string POSTGRESQL_EXE_NAME = "postgres.exe";
        /// <summary> 起動順序(教員用)XML </summary>
        private static readonly string STARTORDER_TEACHER_FILE = ".\\startorder_teacher.xml";
        /// <summary> 起動順序(子ども用)XML </summary>
        private static readonly string STARTORDER_CHILD_FILE = ".\\startorder_child.xml";
        /// <summary> 設定ツール実行ファイル </summary>
        private static readonly string SETTING_TOOL_FILE = "..\\SettingTool\\SettingTool.exe";
        /// <summary> 設定ツール完了ファイル </summary>
		private static readonly string SETTING_FINISH_FILE = "..\\SettingTool\\SettingFinish.xml";
        /// <summary> ミライシードランチャショートカット名(教員用) </summary>
        private static readonly string PORTAL_TEACHER_LINK = "ミライシード(先生).lnk";
        /// <summary> ミライシードランチャショートカット名(子ども用) </summary>
        private static readonly string PORTAL_CHILD_LINK = "ミライシード(子ども).lnk";
        /// <summary> ミライシードランチャ実行ファイル名 </summary>
        private static readonly string PORTAL_EXE_NAME = "GarroniaPortal.exe";
        /// <summary> ミライシードランチャ起動パラメータ </summary>
        private static readonly string PORTAL_STARTUP_PARAM = "startup:1";
		/// <summary> ミライシードランチャ起動パラメータ(認証情報付き起動用) </summary>
        private static readonly string PORTAL_AUTH_STARTUP_PARAM = "startupAuthenticate:1 ";


        /// <summary>
        /// 開始時に指定されたアプリケーションを実行する
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Declared outside the try so that the finally block can close the mutex, and release
            // it only when this instance acquired it.
            Mutex mutex = null;
            bool isFirst = false;
            string startOrderXmlPath = "";
            bool isStartup = false;
            bool isHandBootPara = false;
            string authInfo = null;

            try
            {
                //カレントディレクトリを再取得
                Directory.SetCurrentDirectory(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName);

                // Created without initial ownership; ownership comes only from the WaitOne call
                // below.
                mutex = new Mutex(false, MUTEX_NAME);
                try
                {
                    // A zero timeout tests and returns at once: true means this instance now owns
                    // the mutex, false means another instance holds it.
                    isFirst = mutex.WaitOne(0, false);
                }
                catch (AbandonedMutexException)
                {
                    // A mutex left by a process that ended without releasing it is acquired by
                    // this wait, so this run continues as the first instance.
                    isFirst = true;
                }

                if (!isFirst)
                {
                    // A second instance exits at once; the finally block then only closes its
                    // handle.
                    return;
                }

                // GetCommandLineArgs puts the program path at index 0, so at least one real
                // argument is needed.
                string[] args = Environment.GetCommandLineArgs();
                if (args.Length <= 1)
                {
                    return;
                }

                //引数の解析
                if (args.Length >= 2)
                {
                    // Chooses the start-order file; the path is relative to the directory set
                    // above.
                    string execType = args[1];
                    if (EXEC_TYPE_TEACHER.Equals(execType))
                    {
                        //教員用の読み込みファイル
                        startOrderXmlPath = STARTORDER_TEACHER_FILE;
                    }
                    else if (EXEC_TYPE_CHILD.Equals(execType))
                    {
                        //子ども用の読み込みファイル
                        startOrderXmlPath = STARTORDER_CHILD_FILE;
                    }
                    else
                    {
                        return;
                    }
                }
                // Example: "teacher startupAuthenticate X" sets isHandBootPara and authInfo to
                // "X", and "child startup" sets only isHandBootPara.
                if (args.Length >= 3)
                {
                    if (args[2].Equals(BOOT_METHOD))
                    {
                        isHandBootPara = true;
                    }
					else if (args[2].Contains(PORTAL_TYPE_AUTHSTARTUP) && args.Length >= 4)
                    {
                        isHandBootPara = true;
                        if (EXEC_TYPE_TEACHER.Equals(args[1]))
                        {
                            // Only the teacher type carries authInfo forward; for child it stays
                            // null, so the launcher later gets the plain startup parameter.
                            authInfo = args[3];
                        }
                    }
                }

                // isStartup is true only when neither server answers through its pid file. If
                // either one is running, entries marked startup are left out of the list.
                if (!isJettyBoot() && !isPostgresBoot())
                {
                    isStartup = true;
                }

                //Windowsスタートアップが前提である文言が合った場合は
                //前PCのものが残っている可能性があるので削除
                if (isStartup)
                {
                    // Runs only on a detected startup and before any entry is launched.
                    InitStartupProc();
                }

                // The XML is read before the setting-tool check, so a missing or unreadable
                // start-order file ends the run through the catch block even when setup is
                // incomplete.
                ArrayList startOrderList =
                    GetStartOrder(startOrderXmlPath, isStartup, isHandBootPara, authInfo);

                //設定完了ファイルの確認
                if (!File.Exists(SETTING_FINISH_FILE))
                {
                    //設定未完了の場合は設定ツールのみ実行する
                    BootApplication(new AppBootInfo(SETTING_TOOL_FILE, "", true));

                    // The tool was started with wait set to true, so this check runs after it
                    // exits. If it did not create the finish file, nothing is launched.
                    if (!File.Exists(SETTING_FINISH_FILE))
                    {
                        // 設定が完了していない場合は終了
                        return;
                    }
                }

                // Reached either when setup was already finished or when the tool has just
                // finished it.
                StartApplications(startOrderList);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing XML or a process that cannot start, is only
                // logged, and entries after the failing one are not launched.
                logger.Error(ex);
            }
            finally
            {
                if (mutex != null)
                {
                    if (isFirst)
                    {
                        // Only the owning instance releases the mutex.
                        mutex.ReleaseMutex();
                    }
                    mutex.Close();
                }
            }
        }


        /// <summary>
        /// PCスタートアップの場合は
        /// 前PCのファイルを削除する。
        /// </summary>
        private static void InitStartupProc()
        {
            //jettyプロセスID
            if (File.Exists(PID_JETTY_FILE))
            {
                File.Delete(PID_JETTY_FILE);
            }
            //PostgreSQLプロセスID
            if (File.Exists(PID_POSTGRESQL_FILE))
            {
                File.Delete(PID_POSTGRESQL_FILE);
            }
            //スタートアップフォルダパス取得
            string startupFolder = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
            // 先生用ランチャショートカット
            string portalTeacherLink = Path.Combine(startupFolder, PORTAL_TEACHER_LINK);
            // The teacher and child launcher shortcuts are removed from the current user's Startup
            // folder.
            if (File.Exists(portalTeacherLink))
            {
                File.Delete(portalTeacherLink);
            }
            // 子ども用ランチャショートカット
            string portalChildLink = Path.Combine(startupFolder, PORTAL_CHILD_LINK);
            if (File.Exists(portalChildLink))
            {
                File.Delete(portalChildLink);
            }
        }


        /// <summary>
        /// 起動対象アプリケーションを取得する
        /// </summary>
        /// <param name="startOrderXmlPath">起動順序XMLファイルパス</param>
        /// <param name="isStartup">PCスタートアップか否か</param>
        /// <param name="isPortalStartupParam">ランチャ用起動パラメータか否か</param>
        /// <param name="authInfo">認証情報</param>
        /// <returns>起動対象一覧</returns>
        private static ArrayList GetStartOrder(string startOrderXmlPath,
            bool isStartup, bool isPortalStartupParam, string authInfo)
        {
            ArrayList list = new ArrayList();

            // FileMode.Open throws when the XML does not exist, and the exception propagates to
            // Main.
            using (FileStream fs = new FileStream(startOrderXmlPath, FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(BootSettings));
                BootSettings settings = (BootSettings)serializer.Deserialize(fs);

                // Entries are kept in document order, which becomes the launch order.
                foreach (BootSetting bootSetting in settings.bootSettings)
                {
                    // PCスタートアップ対象かどうか
                    bool isAdd = true;
                    // An entry with startup set to true is kept only on a detected PC startup;
                    // entries with startup set to false are kept in every run.
                    if (bootSetting.startup && !isStartup)
                    {
                        // PCスタートアップ対象してないのに起動されている場合は起動しない
                        isAdd = false;
                    }

                    //ミライシードランチャ起動パラメータの場合
                    if(isPortalStartupParam && bootSetting.path.Contains(PORTAL_EXE_NAME))
                    {
                        // Example: with param "x" and no authInfo the result is "startup:1x". With
                        // authInfo "A" the entry's own param is dropped and the result is
                        // "startupAuthenticate:1 A".
                        if (authInfo == null)
                        {
                            // ランチャ起動パラメータに"startup:1"を追加
                            bootSetting.param = PORTAL_STARTUP_PARAM + bootSetting.param;
                        }
                        else
                        {
                            bootSetting.param = PORTAL_AUTH_STARTUP_PARAM + authInfo;
                        }
                    }

                    // The parameter rewrite above also applies to entries that are skipped here.
                    if (isAdd)
                    {
                        // Only path, param and wait are copied; startup has already been used for
                        // filtering.
                        list.Add(new AppBootInfo(bootSetting.path, bootSetting.param, bootSetting.wait));
                    }
                }
            }

            return list;
        }



        /// <summary>
        /// 引数で渡されたアプリケーション起動リストを起動する
        /// </summary>
        /// <param name="startOrderList">起動リスト</param>
        private static void StartApplications(ArrayList startOrderList)
        {
            // Launches run one after another, so an entry marked wait holds back every later entry
            // until its process exits.
            foreach (Object obj in startOrderList)
            {
                BootApplication((AppBootInfo)obj);
            }
        }

        /// <summary>
        /// 起動
        /// </summary>
        /// <param name="bootInfo">起動情報</param>
        private static void BootApplication(AppBootInfo bootInfo)
        {
            // プロセス起動
            Process process = Process.Start(new ProcessStartInfo
                { FileName = bootInfo.path, Arguments = "\"" + bootInfo.param + "\"",
                    WorkingDirectory = System.IO.Path.GetDirectoryName(bootInfo.path)});

            // The whole param was wrapped in double quotes, so the target receives it as one
            // argument. The working directory is the target's own folder.
            if (bootInfo.wait)
            {
                //プロセス終了まで待つ
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Jettyが起動されているかどうか
        /// </summary>
        /// <returns>JETTYが起動されている場合はtrue、それ以外はfalse</returns>
        public static bool isJettyBoot()
        {
            // The first line of the pid file is parsed as a process id. It counts as Jetty only if
            // that process's executable path contains java.exe, compared case-insensitively, so an
            // id that now belongs to another program yields false.
            if (File.Exists(PID_JETTY_FILE))
            {
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PID_JETTY_FILE, Encoding.GetEncoding("utf-8"));

                    //Jettyプロセスの存在確認
                    Process process = System.Diagnostics.Process.GetProcessById(int.Parse(sr.ReadLine()));
                    // GetProcessById throws when no process has that id, and MainModule can throw
                    // for processes that cannot be inspected; both land in the catch and give
                    // false.
                    if (process != null && process.MainModule.FileName.ToUpper().Contains(JETTY_EXE_NAME.ToUpper()))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    //エラーが発生した場合は起動されていないとする
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// PostgesSQLが起動されているかどうか
        /// </summary>
        /// <returns>PostgesSQLが起動されている場合はtrue、それ以外はfalse</returns>
        public static bool isPostgresBoot()
        {
            // Same check as isJettyBoot, applied to the first line of postmaster.pid and the
            // postgres.exe name.
            if (File.Exists(PID_POSTGRESQL_FILE))
            {
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PID_POSTGRESQL_FILE, Encoding.GetEncoding("utf-8"));

                    //PostgreSQLプロセスの存在確認
                    Process process = System.Diagnostics.Process.GetProcessById(int.Parse(sr.ReadLine()));
                    if (process != null && process.MainModule.FileName.ToUpper().Contains(POSTGRESQL_EXE_NAME.ToUpper()))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    //エラーが発生した場合は起動されていないとする
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }

            return false;
        }
    }


    /// <summary>
    /// 起動アプリケーション情報
    /// </summary>
    internal class AppBootInfo
    {
        public string path { get; set; }
        public string param { get; set; }
        public bool wait { get; set; }

        /// <summary>
        /// Holds one launch: the executable path, the parameter string, and whether BootApplication
        /// blocks until the process exits.
        /// </summary>
        public AppBootInfo(string path, string param, bool wait)
        {
            this.path = path;
            this.param = param;
            this.wait = wait;
        }
    }
}
