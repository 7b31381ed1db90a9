using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using OkuLink.Dto;
using OkuLink.Utility;
using Xunit;
using static OkuLink.Tests.OkuLinkFolder;

namespace OkuLink.Tests
{
    /// <summary>OkuLinkSettings from the ini files beside the exe, and the online watchdog (OfflineManager)</summary>
    public class SettingsAndOfflineTests
    {
        [Fact]
        public void Settings_UserIniFirst_DefaultIniForTheRest()
        {
            using (var okulink = new OkuLinkFolder("ServerAddress = http://127.0.0.1:9001/okulink", "BroadcastPort = 9002"))
            {
                okulink.Run<SettingsAndOfflineTests>(nameof(SettingsInside));
            }
        }

        private static void SettingsInside()
        {
            OkuLinkSettings.Init();
            Assert.Equal("http://127.0.0.1:9001/okulink/", OkuLinkSettings.ServerAddress());
            Assert.Equal("http://127.0.0.1:9001/okulink/sync/setOffline", OkuLinkSettings.ServerAddress("/sync/setOffline"));
            Assert.Equal(9002, OkuLinkSettings.BroadcastPort());
            Assert.Equal("http://127.0.0.1:18080/okulink/file/", OkuLinkSettings.RemoteServerAddress("file/"));
            Assert.Equal(8080, OkuLinkSettings.ServerPort());
        }

        [Fact]
        public void Offline_IsReportedToTheLocalServer_UntilTheRemoteAnswersAgain()
        {
            using (var server = new RecordingServer())
            using (var okulink = new OkuLinkFolder("ServerAddress = " + server.Url + "okulink/", "RemoteServerAddress = " + server.Url + "remote/"))
            {
                okulink.Run<SettingsAndOfflineTests>(nameof(OfflineInside), server);
            }
        }

        /// <summary>
        /// Stands in for the main window's dispatcher context, which runs the watchdog's progress and
        /// restart on the window's thread. MainWindow.SetOnlineStatus then fails on the login bar, a WPF
        /// control not built here; that failure is dropped, as the loop goes on without it.
        /// </summary>
        private sealed class WindowContext : SynchronizationContext
        {
            private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

            public WindowContext()
            {
                new Thread(() =>
                {
                    foreach (Action action in queue.GetConsumingEnumerable())
                    {
                        try { action(); } catch (NullReferenceException) { }
                    }
                }) { IsBackground = true }.Start();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Add(() => d(state));
            }
        }

        private static void OfflineInside(RecordingServer server)
        {
            OkuLinkSettings.Init();
            SynchronizationContext.SetSynchronizationContext(new WindowContext());
            OfflineManager.Init(BareMainWindow.Create(new LoginDto()));
            SynchronizationContext.SetSynchronizationContext(null);
            const string online = "GET /okulink/sync/setOffline?offline=False", offline = "GET /okulink/sync/setOffline?offline=True",
                heartbeat = "GET /remote/sync/time/dummy";
            WaitFor(() => server.Requested().Contains(online), "the online report");

            // Offline (as the page or the web service sets it) while the remote server does not answer:
            // the local server is told so on each round, until the remote answers again.
            server.Fail("/remote/");
            OfflineManager.GetInstance().SetOnline(false);
            WaitFor(() => server.Requested().Count(r => r == offline) >= 2, "the offline reports");
            Assert.False(OfflineManager.GetInstance().IsOnline());
            server.Fail(null);
            int from = server.Requested().Length;
            WaitFor(() => server.Requested().Skip(from).Contains(online), "the return online");
            var after = server.Requested().Skip(from).ToList();
            Assert.True(after.IndexOf(heartbeat) >= 0 && after.IndexOf(heartbeat) < after.IndexOf(online), string.Join(", ", after));
            Assert.True(OfflineManager.GetInstance().IsOnline());
        }
    }
}
