using DaldeZa.Message;
using GarroniaPortal.Login.Dto;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Xunit;

namespace GarroniaPortal.Tests
{
    /// <summary>The portal's jobs, each through GarroniaPortal.exe started under mono and Xvfb.</summary>
    public class PortalTests
    {
        const string APP = "--start-maximized --app=";

        [Fact]
        public void TeacherStartOpensTheLoginPageAfterTheRegistryFoldersAndOfflineAccounts()
        {
            using (var portal = new Portal(teacher: true).WithSchool())
            {
                Process process = portal.Start();
                string args = portal.WaitArgs("chrome")[0];
                Assert.Matches(@"^--start-maximized --app=http://127\.0\.0\.1:\d+/loginTeacher\.html#login=http%3A%2F%2F127\.0\.0\.1%3A" + portal.SchoolPort + "%2Fseed%2Flogin%2Fteacher&code=school01&auth=$", args);
                Assert.Contains("submitLogin", Portal.Http(args.Substring(APP.Length).Split('#')[0]));
                string emulation = Path.Combine(portal.Home, ".mono", "registry", "CurrentUser", "software", "microsoft", "internet explorer", "main", "featurecontrol", "feature_browser_emulation", "values.xml");
                Portal.Until(() => File.Exists(emulation), 15000, emulation);
                Assert.Contains("GarroniaPortal.exe", File.ReadAllText(emulation));
                Assert.True(Directory.Exists(portal.UserDir));
                Assert.True(File.Exists(Path.Combine(portal.AllUserDir, "accounts")));
                Assert.True(File.Exists(Path.Combine(portal.AllUserDir, "belongClass")));
                Assert.False(process.HasExited);
            }
        }

        [Fact]
        public void ChildStartedFromStartupOpensTheChildLoginPage()
        {
            using (var portal = new Portal(teacher: false).WithSchool())
            {
                portal.Start("startup:1");
                Assert.Matches(@"/loginChild\.html#login=.*%2Fseed%2Flogin%2Fchild&code=school01&auth=$", portal.WaitArgs("chrome")[0]);
            }
        }

        [Fact]
        public void StartupEndsWhenTheSchoolServerIsOfflineOrAutoLoginIsOff()
        {
            using (var offline = new Portal(teacher: true))
            using (var noAutoLogin = new Portal(teacher: true, code: "school02").WithSchool())
            {
                foreach (var portal in new[] { offline, noAutoLogin })
                {
                    Process process = portal.Start("startup:1");
                    Assert.True(process.WaitForExit(30000));
                    Assert.Equal(0, process.ExitCode);
                    Assert.DoesNotContain("ポータルWebサーバを起動", portal.Log);
                }
            }
        }

        [Fact]
        public void WithoutChromeTheEndOfIeSupportIsShownAndNothingStarts()
        {
            using (var portal = new Portal(teacher: true, browser: false).WithSchool())
            {
                Process process = portal.Start();
                portal.WaitLog("(システム情報：ここまで)");
                Thread.Sleep(3000);
                Portal.Keys(process, "key Return");
                Assert.True(process.WaitForExit(15000));
                Assert.Equal(0, process.ExitCode);
                Assert.DoesNotContain("ポータルWebサーバを起動", portal.Log);
                Assert.False(Directory.Exists(portal.UserDir));
            }
        }

        [Fact]
        public void AutoSignInThroughChromiumStartsTheLauncherWithTheChargeClass()
        {
            using (var portal = new Portal(teacher: true, chromium: true).WithSchool())
            {
                portal.Start("startupAuthenticate:1 auth-t001");
                string args = portal.WaitArgs("DaldeZa", 1, 60000)[0];
                Assert.Matches(@"^portal-port:\d+ portal-web-server-port:" + portal.WebPort + " launcher-use-flg:1 digital-board-use-flg:0$", args);
                using (var stream = File.OpenRead(Path.Combine(portal.UserDir, "login_settings")))
                {
                    var settings = (LoginSettingsDto)new BinaryFormatter().Deserialize(stream);
                    Assert.Equal("102", settings.chargeClassDto.chargeClassId);
                }
            }
        }

        [Fact]
        public void SignedInLauncherGetsTheLoginAndOpensThePortalOfTheChosenClass()
        {
            using (var portal = new Portal(teacher: true).WithSchool())
            {
                portal.Start();
                Assert.Contains("ランチャーを起動しています", Portal.Http(portal.SignIn("t001", "sensei")));
                int portalPort = int.Parse(System.Text.RegularExpressions.Regex.Match(portal.WaitArgs("DaldeZa")[0], @"portal-port:(\d+)").Groups[1].Value);

                // the launcher's side: its websocket server, and its client to the portal
                var toLauncher = new BlockingCollection<string>();
                var launcher = new SuperWebSocket.WebSocketServer();
                int launcherPort = Portal.FreePort();
                launcher.Setup(new SuperSocket.SocketBase.Config.RootConfig(), new SuperSocket.SocketBase.Config.ServerConfig { Ip = "127.0.0.1", Port = launcherPort });
                launcher.NewMessageReceived += (session, message) => toLauncher.Add(message);
                Assert.True(launcher.Start());
                try
                {
                    using (var client = new WsClient(portalPort))
                    {
                        client.Send(new LauncherStartedMessage("127.0.0.1", launcherPort).toJson());
                        string loginCompleted;
                        Assert.True(toLauncher.TryTake(out loginCompleted, 15000));
                        JObject login = JObject.Parse(loginCompleted);
                        Assert.Equal("login-completed", (string)login["mainMessage"]);
                        Assert.Equal("t001", (string)login["userInfo"]["userId"]);
                        Assert.Equal("teacher", (string)login["userInfo"]["userKbn"]);
                        Assert.Equal("102", (string)login["userInfo"]["classId"]);
                        Assert.Contains("201", (string)login["gradeListJson"]);
                        Assert.True((bool)login["showOkulinkIconFlg"]);
                        Assert.False((bool)login["offlineLoginFlg"]);

                        client.Send(new StartWebPortalMessage("101").toJson());
                        string portalUrl = portal.WaitArgs("chrome", 2)[1].Substring(APP.Length);
                        Assert.Contains("&gradeId=g1&classId=101", portalUrl);
                        Tuple<int, string> forward = Portal.Head(portalUrl);
                        Assert.Equal(302, forward.Item1);
                        Assert.Contains("クラス：101", Portal.Http(forward.Item2));
                    }
                }
                finally
                {
                    launcher.Stop();
                }
            }
        }

        [Fact]
        public void StartOkulinkStartsOkuLinkOnceAndAnswersItUntilItEnds()
        {
            using (var portal = new Portal(teacher: true).WithSchool())
            {
                portal.Start();
                Portal.Http(portal.SignIn("t001", "sensei"));
                int portalPort = int.Parse(System.Text.RegularExpressions.Regex.Match(portal.WaitArgs("DaldeZa")[0], @"portal-port:(\d+)").Groups[1].Value);
                using (var portalClient = portal.Connect(portalPort))
                {
                    string start = "http://127.0.0.1:" + portal.WebPort + "/nativePortal/startOkulink?userId=t001&apSessionId=s1";
                    Assert.Contains("処理中です", Portal.Http(start));
                    int okulinkPort = int.Parse(portal.WaitArgs("OkuLink")[0]);
                    portalClient.Next("okulink-start");
                    Portal.Http(start);
                    Thread.Sleep(1000);
                    Assert.Single(portal.WaitArgs("OkuLink"));

                    using (var okulink = new WsClient(okulinkPort))
                    {
                        okulink.Send("{\"message\":\"okulink-start\"}");
                        JObject user = JObject.Parse(okulink.Next("userId"));
                        Assert.Equal("t001", (string)user["userId"]);
                        Assert.Equal("102", (string)user["classId"]);
                        Assert.False((bool)user["offlineLoginFlg"]);
                        okulink.Send("{\"message\":\"okulink-end\"}");
                        portalClient.Next("okulink-end");
                        Assert.True(okulink.Closed.Wait(10000));
                    }
                }
            }
        }

        [Fact]
        public void HojoboRedirectsToTheSchoolAndStartsHojoboAndAMissingFileIsNotFound()
        {
            using (var portal = new Portal(teacher: true).WithSchool())
            {
                portal.Start();
                string local = "http://127.0.0.1:" + portal.WebPort;
                Tuple<int, string> hojobo = Portal.Head(local + "/nativePortal/startHojobo");
                Assert.Equal(302, hojobo.Item1);
                Assert.Equal("http://127.0.0.1:" + portal.SchoolPort + "/seed/authCheck", hojobo.Item2);
                portal.WaitArgs("HojoboLauncherR");
                Assert.Equal(404, Portal.Head(local + "/missing.html").Item1);
            }
        }

        [Fact]
        public void RestartStartsAnotherPortalAndLogoutEndsThePortal()
        {
            using (var portal = new Portal(teacher: true).WithSchool())
            {
                Process process = portal.Start();
                Portal.Http(portal.SignIn("t001", "sensei"));
                int portalPort = int.Parse(System.Text.RegularExpressions.Regex.Match(portal.WaitArgs("DaldeZa")[0], @"portal-port:(\d+)").Groups[1].Value);
                string local = "http://127.0.0.1:" + portal.WebPort;
                using (var portalClient = portal.Connect(portalPort))
                {
                    Portal.Http(local + "/nativePortal/restart");
                    portalClient.Next("portal-logout");
                    Portal.Until(() => System.Text.RegularExpressions.Regex.Matches(portal.Log, "ポータルWebサーバを起動しました").Count == 2, 20000, "second portal");
                    Assert.False(process.HasExited);

                    Portal.Http(local + "/nativePortal/logout");
                    portalClient.Next("portal-logout");
                    Assert.True(process.WaitForExit(15000));
                    Assert.Equal(0, process.ExitCode);
                }
            }
        }

        [Fact]
        public void OfflineLoginStartsOkuLinkOfflineAndTheExitStartsTheLauncher()
        {
            using (var portal = new Portal(teacher: true).WithSchool())
            {
                // an online start saves the accounts
                Process online = portal.Start();
                portal.WaitArgs("chrome");
                portal.End(online);
                Assert.True(File.Exists(Path.Combine(portal.AllUserDir, "accounts")));
                portal.School.Stop();

                Process process = portal.Start();
                Portal.Until(() => System.Text.RegularExpressions.Regex.Matches(portal.Log, "IPアドレス").Count == 2, 20000, "second start");
                Thread.Sleep(3000);
                Portal.Keys(process, "type --delay 30 t001", "key Tab", "type --delay 30 sensei", "key Return");
                int okulinkPort = int.Parse(portal.WaitArgs("OkuLink")[0]);
                using (var okulink = new WsClient(okulinkPort))
                {
                    okulink.Send("{\"message\":\"okulink-start\"}");
                    JObject user = JObject.Parse(okulink.Next("userId"));
                    Assert.Equal("t001", (string)user["userId"]);
                    Assert.True((bool)user["offlineLoginFlg"]);
                }
                // the form closes; the app's exit starts the launcher for a user who is not logged in
                Assert.Equal("portal-user-kbn:1 digital-board-use-flg:", portal.WaitArgs("DaldeZa")[0]);
                Assert.True(process.WaitForExit(15000));
            }
        }
    }
}
