using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;
using GarroniaPortal.Login;
using Newtonsoft.Json;
using GarroniaPortal.Properties;
using DaldeZa.Message;
using DaldeZa.UserEventArgs;
using DaldeZa.Event;
using DaldeZa.Endpoint;
using GarroniaPortal.Login.Dto;
using System.IO;
using GarroniaPortal.Common.Util;
using System.Collections.Generic;
using GarroniaPortal.Login.Dao;
using GarroniaPortal.Common.Logic;

namespace GarroniaPortal.Login.Logic
{

    /// <summary>
    /// ランチャー起動のためのクラス
    /// </summary>
    class LauncherStarter
    {
        /// <summary>
        /// ログイン画面
        /// </summary>
        private static LoginForm loginForm;

        private const string AFFILIATION_KBN_MAIN = "main";
        private const string AFFILIATION_KBN_SUB = "sub";


        /// <summary>
        /// ランチャを起動する。
        /// </summary>
        public static void startLauncher()
        {
            try
            {
                // ランチャ起動済プロセスを確認、起動済であれば終了する
                ProcessChecker.KillLauncherIfStarted();
                // 起動済でない場合、ランチャを起動し、イベントリスナを登録
                Program.portalServerEndpoint.onLauncherStarted += onLauncherStarted;
                Program.portalServerEndpoint.onStartWebPortalReceived += onStartWebPortalReceived;
                

                ProcessStartInfo info = new ProcessStartInfo();
                string appName = EnvPropertyGetter.getValue("LAUNCHER_EXE");
                string workingDirName = Path.GetDirectoryName(appName);
                string workingFileName = Path.GetFileName(appName);
                info.FileName = workingFileName;
                StringBuilder pStartInfoArgumentsSb = new StringBuilder();
                if (Program.loginedFlg)
                {
                    pStartInfoArgumentsSb.Append("portal-port:");
                    pStartInfoArgumentsSb.Append(Program.portalServerEndpoint.getPort().ToString());
                    pStartInfoArgumentsSb.Append(" ");
                    pStartInfoArgumentsSb.Append("portal-web-server-port:");
                    pStartInfoArgumentsSb.Append(loginForm.portalWebServer.portNo.ToString());
                }
                else
                {
                    pStartInfoArgumentsSb.Append("portal-user-kbn:");
                    pStartInfoArgumentsSb.Append(Program.childFlg ? "0" : "1");
                }
                try
                {
                    //ミライシード設定情報取得
                    Program.garroniaConfigDto = GarroniaConfigLogic.getGarroniaConfig(Program.forLoginUrlRandomString);
                }
                catch (Exception e)
                {
                    LogUtil.getLogger().Warn("ランチャー利用設定取得処理でエラーになったが、エラーはスキップしてランチャーを起動する。", e);
                }
                if (Program.garroniaConfigDto != null)
                {
                    //ランチャー利用設定取得
                    pStartInfoArgumentsSb.Append(" ");
                    pStartInfoArgumentsSb.Append("launcher-use-flg:");
                    pStartInfoArgumentsSb.Append(Program.garroniaConfigDto.launcherUseFlg);

                    //AP鏡映
                    EnvPropertyGetter.writeValue4DigitalBoardUse("CONFIG-VALUE", Program.garroniaConfigDto.apMirroringFlg);
                }

                //AP鏡映
                pStartInfoArgumentsSb.Append(" ");
                pStartInfoArgumentsSb.Append("digital-board-use-flg:");
                pStartInfoArgumentsSb.Append(EnvPropertyGetter.getValue4DigitalBoardUse("CONFIG-VALUE"));

                info.Arguments = pStartInfoArgumentsSb.ToString();
                info.WorkingDirectory = workingDirName;
                var launcherProcess = Process.Start(info);
            }
            catch (Win32Exception e)
            {
                MessageBox.Show("ミライシードランチャーが見つかりません。", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                LogUtil.Error("ミライシードランチャー起動処理でエラーが発生しました。", e);
                throw e;
            }
            catch (Exception e)
            {
                LogUtil.Error("ミライシードランチャー起動処理でエラーが発生しました。", e);
                throw e;
            }

        }

        public static void startLauncher(LoginForm loginForm)
        {
            LauncherStarter.loginForm = loginForm;

            startLauncher();
        }


        /// <summary>
        /// ランチャーが起動完了したイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void onLauncherStarted(object sender, LauncherStartedEventArgs e)
        {
            //ランチャー起動後に、WSのポートで会話できる
            Program.launcherWsPortNo = e.launcherStartedMessage.wsServerInfo.portNo;
            //LoginCompletedMessage を作成し、送信
            if (Program.childFlg)
            {
                ChildBelongClassDao childBelongClassDao = new ChildBelongClassDao();
                List<ChildBelongClassDto> childBelongClassDtoList = childBelongClassDao.findBelongClassList(loginForm.loginInfoDto.userId);

                //かつサブ（プロフィール変更中）ならば、メインを参照し、完全なArray含む配列を作成する。
                if (childBelongClassDtoList.Count == 1 && childBelongClassDtoList[0].affiliationKbn.Equals(AFFILIATION_KBN_SUB))
                {
                    List<ChildBelongClassDto> mainChildBelongClassDtoList = childBelongClassDao.findBelongClassList(childBelongClassDtoList[0].linkedMainUserId);
                    string mainClassId = "";
                    //プロフィール変更中のユーザを参照し、本来の所属クラスを特定する。
                    foreach (ChildBelongClassDto mainClassIdDto in mainChildBelongClassDtoList)
                    {
                        if (mainClassIdDto.affiliationKbn.Equals(AFFILIATION_KBN_MAIN))
                        {
                            mainClassId = mainClassIdDto.classId;
                            break;
                        }
                    }
                    //GradeClassListに真のクラスを挿入する
                    List<GradeClassDto> gradeClassDtoList = JsonConvert.DeserializeObject<List<GradeClassDto>>(loginForm.loginSettingsDto.gradeList.Replace("class", "classList"));
                    bool isAdd = false;
                    foreach(GradeClassDto gradeClassDto in gradeClassDtoList)
                    {
                        foreach(ClassDto classDto in gradeClassDto.classList)
                        {
                            if (classDto.id.Equals(mainClassId))
                            {
                                gradeClassDto.classList.Add(new ClassDto(childBelongClassDtoList[0].classId, childBelongClassDtoList[0].className));
                                isAdd = true;
                                break;
                            }
                        }
                        if (isAdd)
                        {
                            loginForm.loginSettingsDto.gradeList = JsonConvert.SerializeObject(gradeClassDtoList).Replace("classList", "class");
                            break;
                        }
                    }
                }
            }
            
            LoginCompletedMessage loginCompletedMessage = new LoginCompletedMessage(loginForm.loginInfoDto.userId, loginForm.loginInfoDto.userKbn, loginForm.inputAccountInfoDto.classId, loginForm.inputAccountInfoDto.attendNo, loginForm.loginInfoDto.apSessionId, Program.forLoginUrlRandomString, loginForm.loginSettingsDto.gradeList, loginForm.onlyOkulinkContractFlg, Program.offlineLoginFlg);
            LoginCompleteNoticeClientEndpoint loginCompleteNoticeClientEndpoint = new LoginCompleteNoticeClientEndpoint("127.0.0.1", e.launcherStartedMessage.wsServerInfo.portNo, loginCompletedMessage);
        }

        private static void onStartWebPortalReceived(object sender, StartWebPortalReceivedEventArgs e)
        {
            loginForm.startAppFromLauncher(e.portalStarAppMessage.selectedClassId);
        }
    }
}
