using DaldeZa.Dto;
using DaldeZa.Endpoint;
using DaldeZa.Endpoint.Base;
using DaldeZa.Logic.Dao;
using DaldeZa.Message;
using GarroniaPortal.Tests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Xunit;

namespace DaldeZa.Tests
{
    /// <summary>
    /// The launcher's endpoint (LauncherServerEndpoint) with App's statics, over loopback: against the built
    /// GarroniaPortal.exe, and against websocket clients playing OkuLink and a student's launcher.
    /// No WPF runs here (the PresentationFramework stand-in), so the window work behind App.invokeWindow is skipped.
    /// </summary>
    public class LauncherTests
    {
        static readonly string selectClassFile = Common.Util.EnvPropertyGetter.getAppSettingSaveDirPath() + "selectClass";

        /// <summary>The launcher's env file pointing at the school server.</summary>
        internal static void UseSchool(int schoolPort)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "garronia.env"),
                "GARRONIA_HTTP_HOST_NAME=\"http://127.0.0.1:" + schoolPort + "\"\r\nGARRONIA_CONTEXT_NAME=\"/seed\"\r\n");
        }

        /// <summary>The launcher's state as App startup leaves it, its env file pointing at the school server.</summary>
        static LauncherServerEndpoint StartLauncher(int schoolPort)
        {
            UseSchool(schoolPort);
            File.Delete(selectClassFile);
            App.loginFlg = false;
            App.loginUser = null;
            App.selectedClass = null;
            App.lockDisplayFlg = App.lockScreenShareFlg = App.lockShowLauncherFlg = false;
            App._topMenuWindow = (TopMenuWindow)FormatterServices.GetUninitializedObject(typeof(TopMenuWindow));
            App.launcherServerEndpoint = new LauncherServerEndpoint();
            return App.launcherServerEndpoint;
        }

        /// <summary>A client on the path, once the launcher's server has taken its session.</summary>
        static WsClient Connect(LauncherServerEndpoint launcher, string path)
        {
            var server = (SuperSocket.WebSocket.WebSocketServer)typeof(ServerEndpoint).GetField("wsServer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(launcher);
            int before = server.GetAllSessions().Count();
            var client = new WsClient(launcher.getPort(), path);
            Portal.Until(() => server.GetAllSessions().Count() > before, 10000, "session " + path);
            return client;
        }

        [Fact]
        public void PortalSignInReachesTheLauncherWhichHoldsTheLoginAndAsksForThePortalOfItsClass()
        {
            using (var portal = new Portal(teacher: true).WithSchool())
            {
                LauncherServerEndpoint launcher = StartLauncher(portal.SchoolPort);
                try
                {
                    portal.Start();
                    Assert.Contains("ランチャーを起動しています", Portal.Http(portal.SignIn("t001", "sensei")));
                    int portalPort = int.Parse(Regex.Match(portal.WaitArgs("DaldeZa")[0], @"portal-port:(\d+)").Groups[1].Value);

                    // as App startup does with portal-port: launcher-started to the portal, which answers with login-completed
                    App.portalClientEndpoint = new PortalClientEndpoint("127.0.0.1", portalPort, new LauncherStartedMessage("127.0.0.1", launcher.getPort()).toJson());
                    // the launcher's start-web-portal makes the portal open its page of the launcher's class
                    Assert.Contains("classId=102", portal.WaitArgs("chrome", 2, 30000)[1]);
                    Assert.True(App.loginFlg);
                    Assert.Equal("t001", App.loginUser.userId);
                    Assert.True(App.loginUser.isTeacher());
                    Assert.Contains(App.gradeClassList, grade => grade.classList.Any(c => c.id == "201"));
                    Assert.Equal("102", App.selectedClass.id);
                    Assert.Equal("102", new SelectClassDao().findClassIdSettings());
                    Assert.Contains("\"portalPort\":" + launcher.getPort(), Portal.Http("http://127.0.0.1:" + portal.SchoolPort + "/seed/launcher/teacherInfo?classId=102").Replace("portNo", "portalPort"));
                }
                finally
                {
                    if (App.portalClientEndpoint != null) App.portalClientEndpoint.close();
                    launcher.stop();
                }
            }
        }

        [Fact]
        public void OkuLinkMessagesReachTheirHandlersAndOkuLinkGetsTheLauncherState()
        {
            LauncherServerEndpoint launcher = StartLauncher(Portal.FreePort());
            App.loginUser = new UserInfo("t001", "teacher", null, "102", null, null, null);
            App.digitalBardUseFlg = "1";
            var monitoringServers = new BlockingCollection<MonitoringServerStartedMessage>();
            launcher.onMonitoringServerStarted += (s, e) => monitoringServers.Add(e.monitoringServerStartedMessage);
            try
            {
                using (var student = Connect(launcher, "/LauncherClient?userId=c001"))
                using (var okulink = Connect(launcher, "/OkuLink"))
                {
                    Assert.True(App.okulinkOperatingFlg);
                    // OkuLink takes the state on connecting
                    Assert.False((bool)JObject.Parse(okulink.Next("launcher-state-info"))["childDisplayLock"]);
                    okulink.Send("{\"mainMessage\":\"okulink-change-child-display-lock\"}");
                    JObject state = JObject.Parse(okulink.Next("launcher-state-info"));
                    Assert.True((bool)state["childDisplayLock"]);
                    Assert.False((bool)state["screenShareLock"]);
                    Assert.True((bool)state["digitalBoardUse"]);
                    Assert.True((bool)JObject.Parse(student.Next("lock-child-display"))["lockFlg"]);

                    okulink.Send("{\"mainMessage\":\"okulink-change-screen-share-lock\"}");
                    Assert.True((bool)JObject.Parse(okulink.Next("launcher-state-info"))["screenShareLock"]);
                    Assert.True((bool)JObject.Parse(student.Next("lock-child-send"))["lockFlg"]);

                    // okulink-start-monitoring also holds "start-monitoring": it reaches the OkuLink handler
                    okulink.Send("{\"mainMessage\":\"okulink-start-monitoring\"}");
                    okulink.Send("{\"mainMessage\":\"okulink-board-opened\",\"boardId\":\"board1\"}");
                    okulink.Send("{\"mainMessage\":\"okulink-get-launcher-status\"}");
                    Assert.True((bool)JObject.Parse(okulink.Next("launcher-state-info"))["childDisplayLock"]);
                    Assert.True(App.monitoringStartedFromOkulinkFlg);
                    Assert.Equal("board1", App.currentOpeningBoardId);
                    Assert.Throws<TimeoutException>(() => student.Next("start-monitoring", 1000));

                    student.Send(new MonitoringServerStartedMessage("127.0.0.1", 40123, "c001").toJson());
                    MonitoringServerStartedMessage started;
                    Assert.True(monitoringServers.TryTake(out started, 10000));
                    Assert.Equal(40123, started.wsServerInfo.portNo);
                }
                Portal.Until(() => !App.okulinkOperatingFlg, 10000, "OkuLink gone");
            }
            finally
            {
                launcher.stop();
            }
        }

        [Fact]
        public void ClassChangeFromOkuLinkIsHeldSavedAndRegisteredWithTheSchoolServer()
        {
            int schoolPort = Portal.FreePort();
            var school = new SchoolServer.SchoolServer(schoolPort, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "school-data.json"));
            school.Start();
            LauncherServerEndpoint launcher = StartLauncher(schoolPort);
            App.loginUser = new UserInfo("t001", "teacher", null, "102", null, null, null);
            App.gradeClassList = JsonConvert.DeserializeObject<List<GradeClassDto>>("[{\"id\":\"1\",\"name\":\"1年\",\"classList\":[{\"id\":\"101\",\"name\":\"1組\"},{\"id\":\"102\",\"name\":\"2組\"}]}]");
            int changes = 0;
            EventHandler counter = (s, e) => changes++;
            App.onChangeSelectedClass += counter;
            try
            {
                using (var okulink = Connect(launcher, "/OkuLink"))
                {
                    // OkuLink sends the class id as a string
                    okulink.Send("{\"mainMessage\":\"okulink-change-class\",\"classId\":\"102\"}");
                    Portal.Until(() => changes == 1, 10000, "class changed");
                    Assert.Equal("102", App.selectedClass.id);
                    Assert.Equal("1", App.selectedGrade.id);
                    Assert.Equal("102", new SelectClassDao().findClassIdSettings());
                    JObject teacher = (JObject)JObject.Parse(Portal.Http("http://127.0.0.1:" + schoolPort + "/seed/launcher/teacherInfo?classId=102"))["teacherList"].Single();
                    Assert.Equal("t001", (string)teacher["userId"]);
                    Assert.Equal(launcher.getPort(), (int)teacher["portNo"]);

                    // a class the launcher's list does not hold changes nothing
                    okulink.Send("{\"mainMessage\":\"okulink-change-class\",\"classId\":\"999\"}");
                    okulink.Send("{\"mainMessage\":\"okulink-get-launcher-status\"}");
                    okulink.Next("launcher-state-info");
                    Assert.Equal(1, changes);
                    Assert.Equal("102", App.selectedClass.id);
                }
            }
            finally
            {
                App.onChangeSelectedClass -= counter;
                launcher.stop();
                school.Stop();
            }
        }
    }
}
