using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using OkuLink.Dto;
using OkuLink.Utility;
using Xunit;
using static OkuLink.Tests.OkuLinkFolder;

namespace OkuLink.Tests
{
    /// <summary>
    /// The local web service (WebService.Run on its HttpListener, and its UDP listener on the broadcast
    /// port) as setLoginInfo starts it, on free ports; a recording HTTP server is the local server
    /// (ServerAddress) and the peer a content is fetched from.
    /// </summary>
    public class WebServiceTests
    {
        [Fact]
        public void ContentAPeerHas_IsFetchedFromThePeer_SavedAndRegistered()
        {
            string license = "lic" + Guid.NewGuid().ToString("N");
            using (var server = new RecordingServer())
            using (var okulink = Folder(server))
            {
                try
                {
                    okulink.Run<WebServiceTests>(nameof(ContentInside), license, new Uri(server.Url).Port);
                    Assert.Equal(new[] { "GET /file/?id=77&type=3&randomstr=" + license, "POST /okulink/file/saveContentsTableData" },
                        server.Requested());
                }
                finally
                {
                    Directory.Delete(Path.Combine("contents", license), true);
                }
            }
        }

        [Fact]
        public void LauncherPipeRoute_GivesTheLockFlags_OtherPathsAre404()
        {
            using (var server = new RecordingServer())
            using (var okulink = Folder(server))
            {
                okulink.Run<WebServiceTests>(nameof(RoutesInside));
            }
        }

        private static OkuLinkFolder Folder(RecordingServer server)
        {
            return new OkuLinkFolder("ServerAddress = " + server.Url + "okulink/", "WebServicePort = " + FreeTcpPort(),
                "BroadcastPort = " + FreeUdpPort());
        }

        private static WebService.WebService Start(LoginDto loginDto, out string url)
        {
            OkuLinkSettings.Init();
            var service = new WebService.WebService(loginDto, BareMainWindow.Create(loginDto));
            new Thread(service.Run) { IsBackground = true }.Start();
            string root = "http://127.0.0.1:" + OkuLinkSettings.WebServicePort() + "/";
            WaitFor(() => Get(root + "logger") == HttpStatusCode.OK, "the web service");
            url = root;
            return service;
        }

        private static HttpStatusCode Get(string url)
        {
            try
            {
                using (var response = (HttpWebResponse)WebRequest.Create(url).GetResponse())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException e)
            {
                return e.Response == null ? 0 : ((HttpWebResponse)e.Response).StatusCode;
            }
        }

        private static void ContentInside(string license, int peerPort)
        {
            var loginDto = new LoginDto { loginUserId = "t01", selectedClassId = 3, forLoginUrlRandomString = license };
            WebService.WebService service = Start(loginDto, out string url);
            var answers = (Dictionary<string, string>)typeof(WebService.WebService)
                .GetField("responsDictionary", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);

            // Peers answer a file request with FILEEXSIST and their port; one's own answers are left out.
            using (var peer = new UdpClient())
            {
                foreach (string message in new[] { "FILEEXSIST\t3\t3\t78\t:1\tt01", "FILEEXSIST\t3\t3\t77\t:" + peerPort + "\tt02" })
                {
                    byte[] data = Encoding.UTF8.GetBytes(message);
                    peer.Send(data, data.Length, "127.0.0.1", OkuLinkSettings.BroadcastPort());
                }
            }
            WaitFor(() => answers.ContainsKey("77"), "the peer's answer");
            Assert.False(answers.ContainsKey("78"));

            Assert.Equal(HttpStatusCode.OK, Get(url + "contents/3/77"));
            Assert.Equal("{}", System.IO.File.ReadAllText(FileUtil.getContentsFolderPath("77", 3, license)));
        }

        private static void RoutesInside()
        {
            WebService.WebService service = Start(new LoginDto { loginUserId = "t01" }, out string url);
            App.launcherPipe = new LauncherPipe();
            App.launcherPipe.launcherLockFlgDto = new LauncherPipe.LauncherLockFlgDto { screenShareLock = true };
            using (var client = new WebClient())
            {
                Assert.Equal("{\"screenShareState\":false,\"childDisplayLock\":false,\"screenShareLock\":true}",
                    client.DownloadString(url + "launcherpipe"));
            }
            Assert.Equal(HttpStatusCode.NotFound, Get(url + "nosuchroute"));
        }
    }
}
