using GarroniaPortal.Common.Util;
using GarroniaPortal.Login.Dao;
using GarroniaPortal.Login.Dto;
using GarroniaPortal.Login.Logic;
using GarroniaPortal.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GarroniaPortal
{
    /// <summary>
    /// ログイン画面。ポータルWebサーバを起動し、オンラインであればブラウザでログイン画面を表示する。
    /// オフラインであれば保存済みのアカウントでログインし、OkuLinkを起動する。
    /// </summary>
    public class LoginForm : Form
    {
        /// <summary>ログイン情報</summary>
        public LoginInfoDto loginInfoDto;

        /// <summary>ログイン設定（クラスリスト）</summary>
        public LoginSettingsDto loginSettingsDto;

        /// <summary>入力されたアカウント情報（選択クラス）</summary>
        public AccountInfoDto inputAccountInfoDto;

        /// <summary>OkuLink契約あり（ランチャーのOkuLinkアイコン表示）</summary>
        public bool onlyOkulinkContractFlg
        {
            get { return Program.garroniaConfigDto != null && "1".Equals(Program.garroniaConfigDto.okuContractFlg); }
        }

        /// <summary>ポータルWebサーバ</summary>
        public PortalWebServer portalWebServer;

        /// <summary>ブラウザ</summary>
        public BrowserStarter browserStarter = new BrowserStarter();

        /// <summary>ポータルを表示するクラス</summary>
        private TeacherSelectedClassDto teacherSelectedClassDto;

        private Label lblMessage = new Label { Location = new Point(20, 15), Size = new Size(360, 40) };
        private Panel pnlOffline = new Panel { Location = new Point(20, 60), Size = new Size(360, 150), Visible = false };
        private TextBox txtUserId = new TextBox { Location = new Point(130, 0), Width = 200 };
        private TextBox txtAttendNo = new TextBox { Location = new Point(130, 30), Width = 200 };
        private TextBox txtPassword = new TextBox { Location = new Point(130, 60), Width = 200, UseSystemPasswordChar = true };
        private CheckBox chkSaveUserId = new CheckBox { Location = new Point(130, 90), Width = 200, Text = "IDを保存する" };

        public LoginForm()
        {
            Text = "Garronia";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            ClientSize = new Size(400, 220);

            Button btnLogin = new Button { Text = "ログイン", Location = new Point(255, 118) };
            btnLogin.Click += (sender, e) => offlineLogin();
            pnlOffline.Controls.Add(new Label { Text = Program.childFlg ? "クラスID" : "ユーザID", Location = new Point(0, 3) });
            pnlOffline.Controls.Add(new Label { Text = "出席番号", Location = new Point(0, 33), Visible = Program.childFlg });
            pnlOffline.Controls.Add(new Label { Text = "パスワード", Location = new Point(0, 63) });
            txtAttendNo.Visible = Program.childFlg;
            pnlOffline.Controls.AddRange(new Control[] { txtUserId, txtAttendNo, txtPassword, chkSaveUserId, btnLogin });
            Controls.Add(lblMessage);
            Controls.Add(pnlOffline);
            AcceptButton = btnLogin;

            portalWebServer = new PortalWebServer(this, Path.Combine(Application.StartupPath, Resources.WEB_RESOURCE_ROOT_DIR));
            Shown += (sender, e) => startLogin();
            FormClosed += (sender, e) => portalWebServer.stop();
        }

        /// <summary>
        /// ポータルWebサーバを起動し、オンラインであればログイン画面をブラウザで開く。オフラインであればオフラインログインを表示する
        /// </summary>
        private void startLogin()
        {
            portalWebServer.start();
            LogUtil.Info("IPアドレス：" + NetworkUtil.getMyIPAddress() + "　ネットワーク接続：" + NetworkUtil.isOnline());
            if (NetworkUtil.isOnline2())
            {
                saveOfflineLoginData();
                lblMessage.Text = "ブラウザでログインしてください。";
                string loginUrl = GarroniaWebUrlUtil.createUrl(Program.childFlg ? Resources.WEB_AUTH_CHILD_URL : Resources.WEB_AUTH_NO_CHILD_URL);
                openLocalPage(Program.childFlg ? Resources.HTML_LOGIN_CHILD : Resources.HTML_LOGIN_TEACHER,
                    "login=" + Uri.EscapeDataString(loginUrl)
                    + "&code=" + Uri.EscapeDataString(Program.forLoginUrlRandomString ?? "")
                    + "&auth=" + Uri.EscapeDataString(Program.milimAuthInfo ?? ""));
            }
            else
            {
                lblMessage.Text = "オフラインです。保存されているアカウントでログインしてください。";
                loginSettingsDto = LoginSettingsLogic.selectLocalLoginSettings();
                if (loginSettingsDto != null && "1".Equals(loginSettingsDto.saveUserIdFlg))
                {
                    txtUserId.Text = loginSettingsDto.savedUserId;
                    chkSaveUserId.Checked = true;
                }
                pnlOffline.Visible = true;
            }
        }

        /// <summary>
        /// オフラインログイン用のアカウントとクラス所属情報をGarroniaWebから取得して保存する
        /// </summary>
        private void saveOfflineLoginData()
        {
            try
            {
                Dictionary<string, string> param = new Dictionary<string, string> { { "forLoginUrlRandomString", Program.forLoginUrlRandomString } };
                ResultDto resultDto = JsonConvert.DeserializeObject<ResultDto>(WebRequestUtil.callWeb(GarroniaWebUrlUtil.createUrl(Resources.WEB_SELECT_MILIM_LOCAL_URL), param));
                if ("0".Equals(resultDto.returnCode) && resultDto.loginInfo != null && resultDto.loginInfo.accountInfoDtoList != null)
                {
                    new AccountInfoDao().saveAccountInfoList(resultDto.loginInfo.accountInfoDtoList);
                }
                ChildBelongClassResultDto belongClassResultDto = JsonConvert.DeserializeObject<ChildBelongClassResultDto>(WebRequestUtil.callWeb(GarroniaWebUrlUtil.createUrl(Resources.WEB_SELECT_CHILD_BELONG_CLASS_LIST_ALL), param));
                if ("0".Equals(belongClassResultDto.returnCode) && belongClassResultDto.childBelongClassList != null)
                {
                    new ChildBelongClassDao().saveChildBelongClassList(belongClassResultDto.childBelongClassList);
                }
            }
            catch (Exception e)
            {
                LogUtil.Warn("オフラインログイン用の情報を保存できませんでした。", e);
            }
        }

        /// <summary>
        /// 保存済みのアカウントでログインし、OkuLinkをオフラインで起動する
        /// </summary>
        private void offlineLogin()
        {
            AccountInfoDao accountInfoDao = new AccountInfoDao();
            AccountInfoDto account = Program.childFlg
                ? accountInfoDao.findAccountChild(txtUserId.Text, txtAttendNo.Text)
                : accountInfoDao.findAccountTeacher(txtUserId.Text);
            if (account == null || !txtPassword.Text.Equals(account.password))
            {
                lblMessage.Text = "IDまたはパスワードが正しくありません。";
                return;
            }
            LoginSettingsLogic.updateLocalSaveUserId(chkSaveUserId.Checked ? "1" : "0", txtUserId.Text);
            inputAccountInfoDto = account;
            loginInfoDto = new LoginInfoDto { userId = account.userId, userKbn = account.userKbn };
            loginSettingsDto = LoginSettingsLogic.selectLocalLoginSettings();
            Program.offlineLoginFlg = true;
            lblMessage.Text = "OkuLinkを起動しています。";
            OkuLinkStarter.startOkulinkOffline(this);
            openLocalPage(Resources.HTML_OFFLINE_PORTAL, "");
        }

        /// <summary>
        /// ランチャーからの要求で、選択されたクラスのポータルをブラウザで開く（WebSocketのスレッドから呼ばれる）
        /// </summary>
        public void startAppFromLauncher(string selectedClassId)
        {
            BeginInvoke(new Action(() =>
            {
                string classId = CheckUtil.isEmpty(selectedClassId) ? inputAccountInfoDto.classId : selectedClassId;
                string forwardUrl = GarroniaWebUrlUtil.createUrl(Resources.WEB_AUTH_AND_FORWARD_URL)
                    + "?apSessionId=" + Uri.EscapeDataString(loginInfoDto.apSessionId ?? "")
                    + "&forwardUrl=" + Uri.EscapeDataString(GarroniaWebUrlUtil.createUrl(loginInfoDto.forwardUrl));
                List<GradeClassDto> gradeClassList = JsonConvert.DeserializeObject<List<GradeClassDto>>(loginSettingsDto.gradeList.Replace("class", "classList"));
                if (CheckUtil.isEmpty(classId))
                {
                    // クラスが決まっていなければクラス選択画面を開く
                    openLocalPage(Program.childFlg ? Resources.HTML_CLASS_SELECT : Resources.HTML_SELECT_LESSON_CLASS,
                        "forward=" + Uri.EscapeDataString(forwardUrl) + "&grades=" + Uri.EscapeDataString(loginSettingsDto.gradeList));
                    return;
                }
                teacherSelectedClassDto = new TeacherSelectedClassDto { classId = classId };
                foreach (GradeClassDto gradeClassDto in gradeClassList)
                {
                    if (gradeClassDto.classList.Exists(x => classId.Equals(x.id)))
                    {
                        teacherSelectedClassDto.gradeId = gradeClassDto.id;
                    }
                }
                object url = forwardUrl + "&gradeId=" + Uri.EscapeDataString(teacherSelectedClassDto.gradeId ?? "") + "&classId=" + Uri.EscapeDataString(classId);
                browserStarter.closeBrowser();
                browserStarter.openBrowser(ref url);
            }));
        }

        /// <summary>
        /// 画面を閉じる（ソケットのスレッドから呼ばれる）
        /// </summary>
        public void CallFormClose()
        {
            BeginInvoke(new Action(Close));
        }

        /// <summary>
        /// ポータルWebサーバのページをブラウザで開く。ページへの引数は#の後に渡す
        /// </summary>
        private void openLocalPage(string page, string pageArgs)
        {
            object url = "http://127.0.0.1:" + portalWebServer.portNo + "/" + page + (pageArgs.Length > 0 ? "#" + pageArgs : "");
            browserStarter.openBrowser(ref url);
        }
    }
}
