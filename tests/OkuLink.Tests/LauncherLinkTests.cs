using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using OkuLink.Base;
using OkuLink.Dto;
using OkuLink.Utility;
using SuperSocket.SocketBase.Config;
using SuperWebSocket;
using WebSocket4Net;
using Xunit;
using static OkuLink.Tests.OkuLinkFolder;

namespace OkuLink.Tests
{
    /// <summary>
    /// The launcher link (LauncherPipe) against a websocket server on the launcher's path /OkuLink (the
    /// SuperWebSocket stand-in the launcher's endpoint runs on, on a free loopback port).
    /// </summary>
    public class LauncherLinkTests
    {
        [Fact]
        public void ChangeClass_ReachesTheLauncher()
        {
            using (var okulink = new OkuLinkFolder())
            {
                okulink.Run<LauncherLinkTests>(nameof(ChangeClassInside));
            }
        }

        [Fact]
        public void StateInfo_SetsTheLockFlags_AndTheDigitalBoardUse()
        {
            using (var okulink = new OkuLinkFolder())
            {
                okulink.Run<LauncherLinkTests>(nameof(StateInfoInside));
            }
        }

        [Fact]
        public void EndMirroring_SetsTheMirroringState()
        {
            using (var okulink = new OkuLinkFolder())
            {
                okulink.Run<LauncherLinkTests>(nameof(EndMirroringInside));
            }
        }

        [Fact]
        public void SendAfterTheLauncherDropped_Reconnects()
        {
            using (var okulink = new OkuLinkFolder())
            {
                okulink.Run<LauncherLinkTests>(nameof(ReconnectInside));
            }
        }

        /// <summary>the launcher's side: its sessions and the messages they brought</summary>
        private sealed class Launcher
        {
            public readonly WebSocketServer Server = new WebSocketServer();
            public readonly ConcurrentQueue<WebSocketSession> Sessions = new ConcurrentQueue<WebSocketSession>();
            public readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();
            public readonly int Port = FreeTcpPort();

            public Launcher()
            {
                Server.Setup(new RootConfig(), new ServerConfig { Ip = "127.0.0.1", Port = Port, MaxConnectionNumber = 100 });
                Server.NewSessionConnected += session => Sessions.Enqueue(session);
                Server.NewMessageReceived += (session, message) => Received.Enqueue(message);
                Assert.True(Server.Start());
            }

            /// <summary>connects the pipe as setLoginInfo does and waits until both ends are open</summary>
            public LauncherPipe Connect(MainWindow window)
            {
                var pipe = new LauncherPipe();
                App.launcherPipe = pipe;
                int sessions = Sessions.Count;
                pipe.ConnectPortal(window, Port.ToString());
                WaitOpen(pipe, sessions + 1);
                return pipe;
            }

            public void WaitOpen(LauncherPipe pipe, int sessions)
            {
                WaitFor(() => Sessions.Count == sessions && Socket(pipe) != null && Socket(pipe).State == WebSocketState.Open, "the launcher link");
                Assert.Equal("/OkuLink", Sessions.Last().Path);
            }
        }

        private static WebSocket Socket(LauncherPipe pipe)
        {
            return (WebSocket)typeof(LauncherPipe).GetField("launcherwebSocket", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pipe);
        }

        private static void ChangeClassInside()
        {
            var launcher = new Launcher();
            try
            {
                LauncherPipe pipe = launcher.Connect(BareMainWindow.Create(new LoginDto()));
                pipe.webSocket_SendChangeClassId("5");
                WaitFor(() => launcher.Received.Count == 1, "the class change");
                Assert.Equal("{\"mainMessage\":\"okulink-change-class\",\"classId\":\"5\"}", launcher.Received.Single());
            }
            finally
            {
                launcher.Server.Stop();
            }
        }

        private static void StateInfoInside()
        {
            var launcher = new Launcher();
            try
            {
                LauncherPipe pipe = launcher.Connect(BareMainWindow.Create(new LoginDto()));
                int changes = 0;
                pipe.ValueChangeEvent(() => changes++);
                launcher.Sessions.Single().Send("{\"mainMessage\":\"launcher-state-info\",\"screenShareState\":true,\"childDisplayLock\":false,"
                    + "\"screenShareLock\":true,\"digitalBoardUse\":true,\"digitalBoardState\":true}");
                WaitFor(() => changes == 1, "the state change");
                Assert.True(pipe.launcherLockFlgDto.screenShareState);
                Assert.False(pipe.launcherLockFlgDto.childDisplayLock);
                Assert.True(pipe.launcherLockFlgDto.screenShareLock);
                Assert.True(pipe.digitalBoardUseFlgDto.digitalBoardUse);
                Assert.Equal("1", App.digitalBardUseFlg);
                Assert.True(App._isDuringMirroring);
            }
            finally
            {
                launcher.Server.Stop();
            }
        }

        private static void EndMirroringInside()
        {
            var launcher = new Launcher();
            try
            {
                LauncherPipe pipe = launcher.Connect(BareMainWindow.Create(new LoginDto()));
                App._isDuringMirroring = true;
                pipe.digitalBoardUseFlgDto.digitalBoardState = true;
                launcher.Sessions.Single().Send("{\"mainMessage\":\"okulink-end-mirroring\",\"mirroringState\":false}");
                WaitFor(() => !App._isDuringMirroring, "the end of mirroring");
                Assert.False(pipe.digitalBoardUseFlgDto.digitalBoardState);
            }
            finally
            {
                launcher.Server.Stop();
            }
        }

        private static void ReconnectInside()
        {
            var launcher = new Launcher();
            try
            {
                LauncherPipe pipe = launcher.Connect(BareMainWindow.Create(new LoginDto()));
                launcher.Sessions.Single().Close();
                WaitFor(() => Socket(pipe).State == WebSocketState.Closed, "the dropped link");

                // A send on the dropped link connects again and is sent once the new link is open.
                pipe.webSocket_SendChangeClassId("7");
                launcher.WaitOpen(pipe, 2);
                pipe.webSocket_SendChangeClassId("8");
                WaitFor(() => launcher.Received.Count == 2, "the class changes");
                Assert.Equal(new[] { "{\"mainMessage\":\"okulink-change-class\",\"classId\":\"7\"}",
                    "{\"mainMessage\":\"okulink-change-class\",\"classId\":\"8\"}" }, launcher.Received);
            }
            finally
            {
                launcher.Server.Stop();
            }
        }
    }
}
