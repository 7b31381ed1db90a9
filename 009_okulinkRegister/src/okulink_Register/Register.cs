/*
 * Installs and removes an application under the "Garronia" folder of the directory that
 * InstallUtil passes in. Install saves the raw "dir" parameter in stateSaver as "TARGETDIR" and
 * writes the folder path to HKLM in both registry views. It then runs the net-setting batch and
 * adds inbound TCP and UDP firewall rules for five executables. Next it creates startup, desktop
 * and start-menu shortcuts as the dialog parameters select, and runs the NGEN batch. Uninstall
 * reads TARGETDIR back to find the same folder, schedules the shortcuts for deletion and runs the
 * removal scripts. Its base.Uninstall call then reaches OnBeforeUninstall, which stops the related
 * processes, and OnAfterUninstall, which queues the whole tree for deletion at reboot and removes
 * the registry value.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Configuration.Install;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using NetFwTypeLib;
using System.Text;

namespace okulink_Register
{
    /// <summary>
    /// InstallUtil.exe 用のクラス
    /// </summary>
    [RunInstaller(true)]
    public class Register : Installer
    {
		#region 定数定義
		/// <summary>
		/// インストール先のディレクトリ構成
		/// </summary>
        private const string DIR_STRUCTURE = "Garronia";

        /// <summary>
        /// BATディレクトリの名前
        /// </summary>
        private const string DIR_NAME_BAT = "bat";

        /// <summary>
        /// オクリンク NetSetting登録用バッチファイル
        /// </summary>
        private const string BAT_OKULINK_NETSET_REG = "bat\\okulink_netsetting_reg.bat";

        /// <summary>
        /// オクリンク NetSetting削除バッチファイル
        /// </summary>
        private const string BAT_OKULINK_NETSET_DEL = "bat\\okulink_netsetting_del.bat";

        /// <summary>
        /// オクリンクをNGEN登録するバッチファイルのパス
        /// </summary>
        private const string BAT_OKULINK_NGEN_REG = "OkuLink\\NgenInstall.bat";

        /// <summary>
        /// カスタムインストーラのアンインストールスクリプトのパス
        /// </summary>
        private const string VBS_CUSTOM_UNINSTALL = "bat\\custom_uninstall.vbs";

        /// <summary>
        /// ミライシードスタートマネージャのパス
        /// </summary>
        private const string EXE_STARTMANAGER_PATH = "StartManager\\StartManager.exe";

		/// <summary>
		/// 教師用ミライシードポータルのパス
		/// </summary>
		private const string EXE_TEACHER_PATH = "GarroniaPortal_teacher\\GarroniaPortal.exe";

		/// <summary>
		/// 子供用ミライシードポータルのパス
		/// </summary>
		private const string EXE_CHILD_PATH = "GarroniaPortal_child\\GarroniaPortal.exe";

		/// <summary>
		/// ミライシードランチャーのパス
		/// </summary>
		private const string EXE_LAUNCHER_PATH = "DaldeZa\\DaldeZa.exe";

		/// <summary>
		/// オクリンクのパス
		/// </summary>
        private const string EXE_OKULINK_PATH = "OkuLink\\OkuLink.exe";

        /// <summary>
        /// オクリンクが同梱するJavaのパス
        /// </summary>
        private const string EXE_OKULINK_JAVA_PATH = "OkuLink\\middle\\jre1.7.0_76\\bin\\java.exe";

		/// <summary>
		/// アプリケーションアップデーターのパス
		/// </summary>
		private const string EXE_APP_UPDATE_PATH = "AppUpdate\\OkuLinkUpdate.exe";

		/// <summary>
		/// [レジストリ]ミライシード情報を格納するキー
		/// </summary>
		private const string GARRONIA_REGISTRY_PATH = @"SOFTWARE\Garronia\GarroniaOkulink";

        /// <summary>
        /// [ショートカット]ミライシードID(先生)
        /// </summary>
        private const string FILENAME_SHORTCUT_TEACHER = "ミライシード(先生).lnk";

        /// <summary>
        /// [ショートカット]ミライシードID(子ども)
        /// </summary>
        private const string FILENAME_SHORTCUT_CHILD = "ミライシード(子ども).lnk";

		/// <summary>
		/// [ショートカット]アップデートザット
		/// </summary>
		private const string FILENAME_SHORTCUT_APP_UPDATE = "オクリンクアップデート.lnk";

		/// <summary>
		/// [カスタムインストーラパラメータ]サーバのアドレス
		/// </summary>
		private const string CUSTOM_PARAM_TXT_SVR_ADDR = "TXT_SVR_ADDR";

		/// <summary>
		/// [カスタムインストーラパラメータ]ライセンスコード
		/// </summary>
		private const string CUSTOM_PARAM_TXT_LIC_CODE = "TXT_LIC_CODE";

		/// <summary>
		/// [カスタムインストーラパラメータ]起動モード
		/// </summary>
		private const string CUSTOM_PARAM_RDO_STARTUP = "RDO_STARTUP";

		/// <summary>
		/// [カスタムインストーラパラメータ]デスクトップにID先生のショートカットを作成するか
		/// </summary>
		private const string CUSTOM_PARAM_CHK_MK_SHORTCUT_TEACHER = "CHK_MK_SHORTCUT_TEACHER";

		/// <summary>
		/// [カスタムインストーラパラメータ]デスクトップにID子どものショートカットを作成するか
		/// </summary>
		private const string CUSTOM_PARAM_CHK_MK_SHORTCUT_CHILD = "CHK_MK_SHORTCUT_CHILD";

        /// <summary>
		/// [ショートカット]起動引数:スタートアップ(子供)
		/// </summary>
		private const string CMD_ARGS_STARTUP_CHILD = "child startup";

		/// <summary>
		/// [ショートカット]起動引数:スタートアップ(教師)
		/// </summary>
		private const string CMD_ARGS_STARTUP_TEARCHER = "teacher startup";

		/// <summary>
		/// [ショートカット]起動引数:デスクトップ(子供)
		/// </summary>
		private const string CMD_ARGS_DESKTOP_CHILD = "child";

		/// <summary>
		/// [ショートカット]起動引数:デスクトップ(教師)
		/// </summary>
		private const string CMD_ARGS_DESKTOP_TEARCHER = "teacher";

		#endregion

		/// <summary>
		/// 起動モードの指定
		/// </summary>
		private struct StartupFlg
		{
			/// <summary>
			/// Install compares the RDO_STARTUP parameter only with TEACHER; any other value, such
			/// as CHILD, an empty string or a missing parameter, takes the child branch.
			/// </summary>
			public const String TEACHER = "1";
			public const String CHILD = "2";
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// InitializeComponent assigns nothing, so components stays null and only base.Dispose
			// does any work here.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		
		#endregion

		/// <summary>
		/// The RunInstaller(true) attribute lets InstallUtil find and construct this class; the
		/// constructor does no setup of its own.
		/// </summary>
		public Register()
			: base()
		{
			//This call is required by the Designer.
			InitializeComponent();
		}

		#region アンインストールに失敗したファイルが削除出来たか
		/// <summary>
		/// アンインストールに失敗したファイルが削除出来たか
		/// </summary>
		private bool isFailDelete = false;
		#endregion

		#region Install・Uninstall      
		/// <summary>
		/// InstallUtilでのインストール時の処理
		/// </summary>
		public override void Install(System.Collections.IDictionary stateSaver)
		{
			// The steps run in a fixed order and the first exception skips all later ones. It is
			// rethrown as InstallException, so the framework treats the install as failed.
			try
			{
				// The base installer runs first, so if it throws, none of the custom steps below
				// take place.
				base.Install(stateSaver);

                // Contextから必要な情報を抜き出この先の処理で利用できるようにします。
				string targetDir = Context.Parameters["dir"].Replace("\\\\", "\\");
                // ディレクトリの保存
				stateSaver.Add("TARGETDIR", Context.Parameters["dir"].ToString());

				// ミライシード のディレクトリパス
				string appDirPath = Path.Combine(targetDir, DIR_STRUCTURE);

                #region レジストリ登録
                #region 64bit環境の場合
                // appDirPath is the "dir" parameter with doubled backslashes collapsed, plus the
                // folder name. For example, "C:\\App\\" becomes "C:\App\", and "C:\App\Garronia"
                // is stored as Path.
                using (RegistryKey key64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
				{
					// CreateSubKey opens the key if it already exists, so on a reinstall SetValue
					// overwrites Path instead of failing.
					RegistryKey subKey = key64.CreateSubKey(GARRONIA_REGISTRY_PATH);
					subKey.SetValue("Path", appDirPath);
					subKey.Close();
				}
                #endregion

                #region 32bit環境の場合
                // The same value is written through the 32-bit view, so both 32-bit and 64-bit
                // readers of HKLM find it; on 32-bit Windows both views reach the same key.
                using (RegistryKey key32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
				{
					RegistryKey subKey = key32.CreateSubKey(GARRONIA_REGISTRY_PATH);
					subKey.SetValue("Path", appDirPath);
					subKey.Close();
				}
				#endregion
				#endregion

                #region NetSettingを登録
                // UseShellExecute must be false for CreateNoWindow to take effect. The batch's
                // exit code is never read, so only a failure to start it, such as a missing file,
                // aborts the install.
                ProcessStartInfo info = new ProcessStartInfo();
				info.CreateNoWindow = true;
				info.UseShellExecute = false;
                info.FileName = Path.Combine(appDirPath, BAT_OKULINK_NETSET_REG);
				// WaitForExit makes the net settings finish before the firewall rules and
				// shortcuts are set up.
				using (Process p = Process.Start(info))
				{
					p.WaitForExit();
				}
				#endregion

				#region FireWall例外追加
				// 未成功でもインストールを失敗とはしない
				setFireWall(Path.Combine(appDirPath, EXE_TEACHER_PATH), "ミライシードログイン(先生)");
				// Each call is independent; a missing executable only shows a message box and the
				// next program is still processed.
				setFireWall(Path.Combine(appDirPath, EXE_CHILD_PATH), "ミライシードログイン(子ども)");
				setFireWall(Path.Combine(appDirPath, EXE_LAUNCHER_PATH), "ミライシードランチャー");
				setFireWall(Path.Combine(appDirPath, EXE_OKULINK_PATH), "オクリンク");
				setFireWall(Path.Combine(appDirPath, EXE_OKULINK_JAVA_PATH), "オクリンク(java)");
				#endregion

				#region ショートカット作成
				{
					string uiMode = Context.Parameters[CUSTOM_PARAM_RDO_STARTUP];
					// StartupFlg.TEACHER is "1". Exactly one startup shortcut is made, and its
					// arguments carry "startup" in addition to the role.
					if (uiMode == StartupFlg.TEACHER)
					{
						// スタートアップに登録(先生)
						string shortcutPath = Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_STARTUP), FILENAME_SHORTCUT_TEACHER);
						string targetPath = Path.Combine(appDirPath, EXE_STARTMANAGER_PATH);
						// The icon location is the target exe with ",0", the first icon in that
						// file. The working directory is the StartManager folder.
						CreateShortcut(shortcutPath
							, targetPath
							, targetPath + ",0"
							, CMD_ARGS_STARTUP_TEARCHER
							, Path.GetDirectoryName(targetPath));
					}
					else
					{
						// スタートアップに登録(子供)
						string shortcutPath = Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_STARTUP), FILENAME_SHORTCUT_CHILD);
						string targetPath = Path.Combine(appDirPath, EXE_STARTMANAGER_PATH);
						CreateShortcut(shortcutPath
							, targetPath
							, targetPath + ",0"
							, CMD_ARGS_STARTUP_CHILD
							, Path.GetDirectoryName(targetPath));
					}

					// カスタムインストーラダイアログのショートカット作成フラグ
					string createIDTeacher = Context.Parameters[CUSTOM_PARAM_CHK_MK_SHORTCUT_TEACHER];
					string createIDChild = Context.Parameters[CUSTOM_PARAM_CHK_MK_SHORTCUT_CHILD];
					// Any value that is not null, empty or whitespace, for example "1", counts as
					// checked. Desktop shortcuts reuse the startup file names but pass only
					// "teacher" or "child".
					if (!string.IsNullOrWhiteSpace(createIDTeacher))
					{
						// デスクトップに登録(先生)
						string shortcutPath = Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_DESKTOPDIRECTORY), FILENAME_SHORTCUT_TEACHER);
						string targetPath = Path.Combine(appDirPath, EXE_STARTMANAGER_PATH);
						CreateShortcut(shortcutPath
							, targetPath
							, targetPath + ",0"
							, CMD_ARGS_DESKTOP_TEARCHER
							, Path.GetDirectoryName(targetPath));
					}
					// The teacher and child desktop checks are separate, so both, one or neither
					// desktop shortcut may be created.
					if (!string.IsNullOrWhiteSpace(createIDChild))
					{
						// デスクトップに登録(子供)
						string shortcutPath = Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_DESKTOPDIRECTORY), FILENAME_SHORTCUT_CHILD);
						string targetPath = Path.Combine(appDirPath, EXE_STARTMANAGER_PATH);
						CreateShortcut(shortcutPath
							, targetPath
							, targetPath + ",0"
							, CMD_ARGS_DESKTOP_CHILD
							, Path.GetDirectoryName(targetPath));
					}


					// スタートメニューにオクリンクアップデートショートカット登録
					{
						// string.Empty is passed as arguments; CreateShortcut skips empty values,
						// so this shortcut gets no arguments.
						string shortcutPath = Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_STARTMENU), FILENAME_SHORTCUT_APP_UPDATE);
						string targetPath = Path.Combine(appDirPath, EXE_APP_UPDATE_PATH);
						CreateShortcut(shortcutPath
							, targetPath
							, targetPath + ",0"
							, string.Empty
							, Path.GetDirectoryName(targetPath));
					}

					#region NGEN Command オクリンク.exeコンパイル
					{
						// The NGEN batch runs last and is awaited inside the same try, so a
						// failure to start it still turns the whole install into an
						// InstallException.
						ProcessStartInfo infoOkulinkNGEN = new ProcessStartInfo();
						infoOkulinkNGEN.CreateNoWindow = true;
						infoOkulinkNGEN.UseShellExecute = false;
						infoOkulinkNGEN.FileName = Path.Combine(appDirPath, BAT_OKULINK_NGEN_REG);
						using (Process p = Process.Start(infoOkulinkNGEN))
						{
							p.WaitForExit();
						}
					}
					#endregion
				}
				#endregion
			}
			catch (Exception ex)
			{
				// ロールバックするよう要請
				throw new InstallException("インストール中にエラーが発生しました。", ex);
			}
		}

		/// <summary>
		/// InstallUtilでのアンインストール時の処理
		/// </summary>
		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			// An exception at any step ends Uninstall silently, and the later steps are skipped.
			// This includes base.Uninstall, so OnBeforeUninstall and OnAfterUninstall then do not
			// run. A missing TARGETDIR entry ends up here too.
			try
			{
	            // ミライシード の上位階層ディレクトリ
	            string targetDir = savedState["TARGETDIR"].ToString().Replace("\\\\", "\\");
	   
				// ミライシード のディレクトリパス
				string appDirPath = Path.Combine(targetDir, DIR_STRUCTURE);

				#region ショートカット削除
				// ショートカットを削除
				DeleteShortcut(Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_DESKTOPDIRECTORY), FILENAME_SHORTCUT_TEACHER));
				// All five shortcuts are tried whatever mode was chosen at install. DeleteShortcut
				// skips absent files and only schedules the others for deletion at the next
				// reboot.
				DeleteShortcut(Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_DESKTOPDIRECTORY), FILENAME_SHORTCUT_CHILD));
				DeleteShortcut(Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_STARTUP), FILENAME_SHORTCUT_TEACHER));
				DeleteShortcut(Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_STARTUP), FILENAME_SHORTCUT_CHILD));
				DeleteShortcut(Path.Combine(PathUtility.GetPath(PathUtility.CSIDL.COMMON_STARTMENU), FILENAME_SHORTCUT_APP_UPDATE));
				#endregion

				#region ネットワーク機能削除
				{
					// The net-setting removal batch runs hidden and is awaited before the
					// uninstall script starts.
					ProcessStartInfo info = new ProcessStartInfo();
					info.CreateNoWindow = true;
					info.UseShellExecute = false;
					info.FileName = Path.Combine(appDirPath, BAT_OKULINK_NETSET_DEL);
					using (Process p = Process.Start(info))
					{
						p.WaitForExit();
					}
				}
				#endregion

				#region カスタムインストーラアンインストールスクリプト
				{
					// UseShellExecute keeps its .NET Framework default of true, so the shell opens
					// the .vbs through its file association. With the shell in use, CreateNoWindow
					// has no effect.
					ProcessStartInfo info = new ProcessStartInfo();
					info.CreateNoWindow = true;
					info.FileName = Path.Combine(appDirPath, VBS_CUSTOM_UNINSTALL);
					info.Arguments = "1"; // 終了を待つように指示
					// Only after the script exits does base.Uninstall run, which in turn calls
					// OnBeforeUninstall and OnAfterUninstall.
					using (Process p = Process.Start(info))
					{
						// スクリプトの終了まで処理をブロックするように指示する
						p.WaitForExit();
					}

					// 標準のアンインストール処理
					base.Uninstall(savedState);
				}
				#endregion
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Installメソッド完了後にエラーが発生した時のロールバック処理
		/// </summary>
		/// <param name="savedState">インストール完了時の、Installメソッドのstateサーバである Hashtable</param>
		public override void Rollback(System.Collections.IDictionary savedState)
		{
			//インストール中の処理が途中で失敗した場合
			base.Rollback(savedState);
		}
		#endregion

		#region Uninstall処理      
		/// <summary>
		/// アンインストール前の処理
		/// </summary>
		protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
		{
			// Installer.Uninstall calls this from base.Uninstall, which the Uninstall override above
			// reaches only after its uninstall scripts have run, so the app processes, Jetty and
			// PostgreSQL are stopped after those scripts.
			try
			{
                // ミライシード の上位階層ディレクトリ
                string targetDir = savedState["TARGETDIR"].ToString().Replace("\\\\", "\\");
                
                // ミライシード のディレクトリパス
                string appDirPath = Path.Combine(targetDir, DIR_STRUCTURE);

				// 関連プロセスを終了する
				shutdownProcess(appDirPath);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// アンインストール時の処理
		/// </summary>
		protected override void OnAfterUninstall(System.Collections.IDictionary savedState)
        {
            // Any exception, including a missing TARGETDIR or registry key, skips the remaining
            // cleanup without reporting it.
            try
            {
                // 親クラスのメソッドを利用する
                base.OnAfterUninstall(savedState);

                // ミライシード の上位階層ディレクトリ
                string targetDir = savedState["TARGETDIR"].ToString();

                // ミライシード のディレクトリパス
                string appDirPath = Path.Combine(targetDir, DIR_STRUCTURE);
                // Files are not deleted now. They and their folders are registered for deletion at
                // the next reboot, because some may still be open.
                RemoveDirectoryWithFile(new DirectoryInfo(appDirPath));

                #region 64bit環境の場合
                using (RegistryKey key64 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    // OpenSubKey returns null when the key is absent. The Close or DeleteValue
                    // call then throws, and the 32-bit cleanup is skipped as well.
                    RegistryKey subKey = key64.OpenSubKey(GARRONIA_REGISTRY_PATH, true);
                    // Passing false makes DeleteValue a no-op if Path is already gone. The key
                    // itself is left in place.
                    subKey.DeleteValue("Path", false);
                    subKey.Close();
                }
                #endregion

                #region 32bit環境の場合
                using (RegistryKey key32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    RegistryKey subKey = key32.OpenSubKey(GARRONIA_REGISTRY_PATH, true);
                    subKey.DeleteValue("Path", false);
                    subKey.Close();
                }
                #endregion
            }
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// dirInfo以下を消去して行く
		/// </summary>
		/// <param name="dirInfo">ディレクトリ</param>
		private void RemoveDirectoryWithFile(DirectoryInfo dirInfo)
		{
			// Each file is queued before recursing into subfolders, and the folder itself is
			// queued last. That way its contents are registered ahead of the folder, which must be
			// empty when it is removed at reboot.
			foreach (FileInfo file in dirInfo.GetFiles())
			{
				// インストール先ファイル移動
				bool bRet = FileUtility.MoveFileEx(file.FullName, null, FileUtility.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
				// A failed file registration sets isFailDelete. A failure when queuing a directory
				// is not recorded.
				if (!bRet)
				{
					isFailDelete = true;
				}
			}

			// The recursion goes as deep as the folder tree, queuing each subfolder's files and
			// subfolders before the subfolder itself.
			foreach (DirectoryInfo childDirInfo in dirInfo.GetDirectories())
			{
				RemoveDirectoryWithFile(childDirInfo);
			}

			// ディレクトリ移動
			FileUtility.MoveFileEx(dirInfo.FullName, null, FileUtility.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);


		}

		#endregion

		#region 関数
		/// <summary>
		/// ショートカットを作成する
		/// </summary>
		/// <param name="shortcutPath">ショートカットのパス</param>
		/// <param name="targetPath">ショートカットのリンク先</param>
		/// <param name="iconLocation">アイコンのパス</param>
		/// <param name="arguments">引数</param>
		/// <param name="workingDir">作業ディレクトリ</param>
		private void CreateShortcut(string shortcutPath, string targetPath, string iconLocation, string arguments, string workingDir)
		{
			// ファイル名にショートカットファイル名を格納
			object filename = shortcutPath;
			// ショートカットファイルの作成

			Type wsh1Type = System.Type.GetTypeFromCLSID(new Guid("F935DC22-1CF0-11D0-ADB9-00C04FD58A0B"));
			// A COM object is created from a fixed CLSID and used through the IWshShell_Class
			// interface.
			IWshRuntimeLibrary.IWshShell_Class wsh = (IWshRuntimeLibrary.IWshShell_Class)Activator.CreateInstance(wsh1Type);
			// CreateShortcut only builds an in-memory shortcut for the path; nothing is written
			// until Save.
			IWshRuntimeLibrary.WshShortcut shortcut = (IWshRuntimeLibrary.WshShortcut)wsh.CreateShortcut((string)filename);
            // ショートカットのリンク先を指定
            shortcut.TargetPath = targetPath;
            // Each optional property is set only when its argument is non-empty, so null or ""
            // leaves the shortcut's default.
            if (!string.IsNullOrEmpty(iconLocation))
            {
                // アイコン
                shortcut.IconLocation = iconLocation;
            }
            if (!string.IsNullOrEmpty(arguments))
            {
                // 引数
                shortcut.Arguments = arguments;
            }
            if (!string.IsNullOrEmpty(workingDir))
            {
                // ワーキングディレクトリ
                shortcut.WorkingDirectory = workingDir;
            }
            // ショートカットを作成
            shortcut.Save();
        }

		/// <summary>
		/// ファイルを削除する
		/// </summary>
		/// <param name="shortcutPath">ショートカットファイルのパス</param>
		private void DeleteShortcut(string shortcutPath)
		{
			// A missing file is a no-op, and any exception is swallowed, so one failure never
			// stops the other shortcut removals.
			try
			{
				if (File.Exists(shortcutPath))
				{
					// 削除対象ファイルを再起動時に削除指定
					FileUtility.MoveFileEx(shortcutPath, null, FileUtility.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// ファイアーウォールに例外を適用する
		/// 起動権限がユーザー権限で出来ない場合エラーになる
		/// </summary>
		/// <param name="path">対象EXEのパス</param>
		/// <param name="appName">ルール名</param>
		private void setFireWall(string path, string appName)
		{
			// A missing executable shows a message box, which blocks the installer until it is
			// dismissed. The method then returns without adding rules.
			if (!File.Exists(path))
			{
				MessageBox.Show("指定されたEXEが存在しません。\n" + path);
				return;
			}

			// With throwOnError false, an unregistered ProgID yields null. CreateInstance then
			// throws, and the exception reaches Install's catch.
			Type fwPolicy2 = Type.GetTypeFromProgID("HNetCfg.FwPolicy2", false);
			NetFwTypeLib.INetFwPolicy2 FwPolicy2 = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(fwPolicy2);

			// 既存ルールを取得
			// すでにAppNameとName両方が一致するルールがあった場合は、それは排除して新規追加
			// （同名のルールを許してしまうと、ルールの整理が怖いため）
			// （同じアプリに対して、複数のルールを許してしまうと、整理のため管理する情報が増える。管理対象が減るように）
			INetFwRules rules = FwPolicy2.Rules;
			// A rule is removed only when both the application path and the rule name match
			// exactly. The TCP and UDP rules from an earlier run both match, so a reinstall
			// replaces them.
			foreach (INetFwRule one in rules)
			{
				if ((one.ApplicationName == path)
					&& (one.Name == appName))
				{
					rules.Remove(one.Name);
				}
			}

			// ファイアーウォールの登録に使う型
			Type fwRule = Type.GetTypeFromProgID("HNetCfg.FWRule", false);

			// TCPルールを新規追加
			NetFwTypeLib.INetFwRule tcpRule = (NetFwTypeLib.INetFwRule)Activator.CreateInstance(fwRule);
			// Both new rules share this Name; only Description and Protocol tell them apart, for
			// example "オクリンク(TCP)" and "オクリンク(UDP)".
			tcpRule.Name = appName;
			tcpRule.Description = appName + "(TCP)";
			tcpRule.ApplicationName = path;
			// No ports are set, so the rule allows inbound TCP on any port for this program in
			// every profile.
			tcpRule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
			tcpRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN; // 受信規則
			tcpRule.Enabled = true;
			tcpRule.Profiles = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL; // 有効なプロファイル
			tcpRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW; // 接続を許可

            // UDPルールを新規追加
            NetFwTypeLib.INetFwRule udpRule = (NetFwTypeLib.INetFwRule)Activator.CreateInstance(fwRule);
			udpRule.Name = appName;
			udpRule.Description = appName + "(UDP)";
			udpRule.ApplicationName = path;
			udpRule.Protocol = (int)NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
			udpRule.Direction = NET_FW_RULE_DIRECTION_.NET_FW_RULE_DIR_IN; // 受信規則
			udpRule.Enabled = true;
			udpRule.Profiles = (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_ALL; // 有効なプロファイル
			udpRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW; // 接続を許可

			// The rules are added one after the other; if adding the UDP rule throws, the TCP rule
			// stays registered.
			rules.Add(tcpRule);
			rules.Add(udpRule);
		}

		/// <summary>
		/// ファイアウォールルール削除関数
		/// (未使用)
		/// </summary>
		/// <param name="exePath">対象EXEのパス</param>
		private void UnRegisterFireWallRule(string exePath)
		{
			// This works on the authorized-applications list of the current profile through
			// HNetCfg.FwMgr, not on the named rules that setFireWall adds through FwPolicy2.
			Type fwMgrType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
			NetFwTypeLib.INetFwMgr mgr = (NetFwTypeLib.INetFwMgr)Activator.CreateInstance(fwMgrType);

			NetFwTypeLib.INetFwProfile profile = mgr.LocalPolicy.CurrentProfile;

			//ファイアウォールに登録されているプログラムを削除します
			profile.AuthorizedApplications.Remove(exePath);
		}

		/// <summary>
		/// 関連プロセスを終了する
		/// </summary>
		/// <param name="appDir">アプリケーションディレクトリ</param>
		private void shutdownProcess(string appDir)
		{
			// The order is application processes, then Jetty, then PostgreSQL. Each step catches
			// its own errors, so one failure does not stop the next.
			StopRelationProcess();

			#region Jetty（Web Server）停止
			StopJetty(appDir);
			#endregion

			#region PostgreSQL 停止
			StopPostgreSQL(appDir);
			#endregion
		}

		/// <summary>
		/// Garronia関連プロセスを終了する
		/// </summary>
		private void StopRelationProcess()
		{
			// アップデーターによる更新中は終了しないことにする
			string[] relProcList = new string[] { "OkuLink","DaldeZa", "GarroniaPortal"};
			// Names are given without ".exe", as GetProcessesByName expects. "GarroniaPortal"
			// matches both the teacher and the child portal.
			foreach (string one in relProcList)
			{
				try
				{
					// An exception from one Kill skips the remaining processes of that name, but
					// the next name in the list is still tried.
					Process[] p = Process.GetProcessesByName(one);
					foreach (Process p2 in p)
					{
						p2.Kill();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// WebServer停止
		/// </summary>
		/// <param name="appDir">アプリケーションディレクトリ</param>
		private void StopJetty(string appDir)
		{
			// PIDファイルからプロセスID取得
			try
			{
				// The PID is read from <appDir>\RequiredComponentStarter\jetty.pid.
				using (StreamReader sr = new StreamReader(Path.Combine(appDir, @"RequiredComponentStarter\jetty.pid"), Encoding.GetEncoding("utf-8")))
				{
					// The first line of jetty.pid must be a decimal PID. A missing file, bad text
					// or an exited process all end in the empty catch. A stale file's PID may be
					// reused by another program, so only a java.exe process is killed.
					int pid = int.Parse(sr.ReadLine());

					Process p = Process.GetProcessById(pid);
					// The check is a case-insensitive substring test on the module path. For
					// example, "C:\jre\bin\java.exe" matches, while "javaw.exe" does not, because
					// "JAVAW.EXE" lacks "JAVA.EXE".
					if (p != null && p.MainModule.FileName.ToUpper().Contains("JAVA.EXE"))
					{
						p.Kill();
					}
				} 
			}
			catch
			{
			}
		}

		/// <summary>
		/// PostGreSQL停止
		/// </summary>
		/// <param name="appDir">アプリケーションディレクトリ</param>
		private void StopPostgreSQL(string appDir)
		{
			// Any failure, such as unreadable settings or a missing pg_ctl.exe, is swallowed and
			// PostgreSQL is left running.
			try
			{
				// オクリンク設定ファイル読み込み
				OkuLinkSettings settings = new OkuLinkSettings(appDir);

				// 一時的なプロセスを生成
				Process tmpProcess = new Process();
				tmpProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				tmpProcess.StartInfo.CreateNoWindow = true;
				tmpProcess.StartInfo.RedirectStandardOutput = true;
				tmpProcess.StartInfo.UseShellExecute = false;
				// pg_ctl is taken from appDir\middle\pgsql\bin, and the data directory from
				// appDir\middle\pgsql\data.
				tmpProcess.StartInfo.FileName = Path.Combine(appDir, @"middle\pgsql\bin\pg_ctl.exe");

				// For example, port 5432 gives ` -o "-p 5432" -D "<appDir>\middle\pgsql\data" stop`.
				tmpProcess.StartInfo.Arguments = string.Format(
					" -o \"-p {0}\" -D \"{1}\" stop"
					, settings.PostgresPort().ToString()
					, Path.Combine(appDir, @"middle\pgsql\data"));
				// The stop command is not awaited; uninstall continues as soon as pg_ctl starts.
				// Asynchronous reading drains the redirected output, but no handler is attached,
				// so the lines are discarded.
				tmpProcess.Start();
				tmpProcess.BeginOutputReadLine(); // 非同期での標準出力の読み取りを開始
			}
			catch
			{
			}
		}
		#endregion
	}
}
