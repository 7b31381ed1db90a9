using System.Collections.Concurrent;
using System.Linq;
using OkuLink.Base;
using OkuLink.Dto;
using OkuLink.Utility;
using SuperSocket.SocketBase.Config;
using SuperWebSocket;
using Xunit;
using static OkuLink.Tests.OkuLinkFolder;

namespace OkuLink.Tests
{
    /// <summary>
    /// The portal link (PortalPipe) against a websocket server as the portal's OkuLinkStarter opens it
    /// (the SuperWebSocket stand-in on a free loopback port), answering as OkuLinkStarter does.
    /// </summary>
    public class PortalLinkTests
    {
        [Fact]
        public void Start_GetsTheLoginFromThePortal_AndDisconnectSendsEnd()
        {
            using (var okulink = new OkuLinkFolder())
            {
                okulink.Run<PortalLinkTests>(nameof(StartInside));
            }
        }

        private static void StartInside()
        {
            var received = new ConcurrentQueue<string>();
            int port = FreeTcpPort();
            var server = new WebSocketServer();
            server.Setup(new RootConfig(), new ServerConfig { Ip = "127.0.0.1", Port = port, MaxConnectionNumber = 100 });
            server.NewMessageReceived += (session, message) =>
            {
                received.Enqueue(message);
                if (message.Contains("okulink-start"))
                {
                    session.Send("{\"userId\" : \"u01\", \"apSessionId\" : \"s1\", \"launcherPortNo\" : \"4567\", \"classId\" : \"3\", \"offlineLoginFlg\" : true}");
                }
            };
            Assert.True(server.Start());
            try
            {
                MainWindow window = BareMainWindow.Create(new LoginDto());
                string login = null;
                var pipe = new PortalPipe();
                pipe.ConnectPortal(window, port.ToString(),
                    (userId, classId, offline) => login = userId + "/" + classId + "/" + offline, null, window);
                WaitFor(() => login != null, "the login");
                Assert.Equal("u01/3/True", login);
                Assert.Equal("4567", pipe.launcherPortNo);
                Assert.Equal("{\"message\":\"okulink-start\",\"mainMessage\":null,\"classId\":null,\"alLessonId\":null}", received.Single());

                pipe.Disconnect();
                WaitFor(() => received.Count == 2, "okulink-end");
                Assert.Contains("\"message\":\"okulink-end\"", received.Last());
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
