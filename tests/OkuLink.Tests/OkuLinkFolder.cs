using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using OkuLink.Base;
using OkuLink.Dto;
using Xunit;

namespace OkuLink.Tests
{
    /// <summary>
    /// OkuLink laid out as its exe runs: a folder with the built files and the two ini files (the user
    /// one pointing ports and addresses at this machine), and an application domain whose base is that
    /// folder with the trailing separator OkuLinkSettings.Init joins the file names to, as OkuLink.exe's
    /// own domain has it (the test host's domain base has none under mono). Each test runs one static
    /// method inside; OkuLink's statics (settings, App, OfflineManager) are the domain's own.
    /// </summary>
    internal sealed class OkuLinkFolder : IDisposable
    {
        public readonly string Dir;
        private readonly AppDomain domain;

        public OkuLinkFolder(params string[] userSettings)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            Dir = Path.Combine(Path.GetTempPath(), "okulink-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            foreach (string file in Directory.GetFiles(bin))
            {
                if (!file.EndsWith(".ini")) System.IO.File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            }
            System.IO.File.Copy(Path.Combine(bin, "OkuLinkSettingDefault.ini"), Path.Combine(Dir, "OkuLinkSettingDefault.ini"));
            System.IO.File.WriteAllLines(Path.Combine(Dir, "OkuLinkSetting.ini"), userSettings);
            domain = AppDomain.CreateDomain("OkuLink", null,
                new AppDomainSetup { ApplicationBase = Dir + Path.DirectorySeparatorChar });
        }

        /// <summary>runs the named static method of T inside; its failure fails the test</summary>
        public void Run<T>(string method, params object[] data)
        {
            domain.SetData("method", typeof(T).FullName + ":" + method);
            domain.SetData("data", data);
            domain.DoCallBack(RunInside);
            string error = (string)domain.GetData("error");
            Assert.True(error == null, error);
        }

        private static void RunInside()
        {
            AppDomain self = AppDomain.CurrentDomain;
            string[] name = ((string)self.GetData("method")).Split(':');
            try
            {
                Type.GetType(name[0], true).GetMethod(name[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Invoke(null, (object[])self.GetData("data"));
            }
            catch (TargetInvocationException e)
            {
                self.SetData("error", e.InnerException.ToString());
            }
        }

        public void Dispose()
        {
            // Listener and socket threads left inside may keep the unload from finishing: it is not waited on.
            new Thread(() => { try { AppDomain.Unload(domain); } catch (Exception) { } }) { IsBackground = true }.Start();
            try { Directory.Delete(Dir, true); } catch (Exception) { }
        }

        public static int FreeTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static int FreeUdpPort()
        {
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            }
        }

        public static void WaitFor(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                Thread.Sleep(50);
            }
        }
    }

    /// <summary>
    /// OkuLink's MainWindow without WPF (the stand-ins only let its types load): built bare, with the two
    /// IE browsers hidden as MainWindow's constructor leaves them. Mono's Dispatcher does not implement
    /// BeginInvoke(Delegate, params object[]), the one OkuLink hands its window work to, so the tests
    /// follow each job up to that hand-over.
    /// </summary>
    internal static class BareMainWindow
    {
        public static MainWindow Create(LoginDto loginDto)
        {
            var window = (MainWindow)FormatterServices.GetUninitializedObject(typeof(MainWindow));
            typeof(Window).GetConstructor(Type.EmptyTypes).Invoke(window, null);
            window.ieBrowser = HiddenIeBrowser();
            window.ieSubBrowser = HiddenIeBrowser();
            window.loginDto = loginDto;
            return window;
        }

        private static IEWebBrowser HiddenIeBrowser()
        {
            var ie = (IEWebBrowser)FormatterServices.GetUninitializedObject(typeof(IEWebBrowser));
            ie.Visibility = Visibility.Collapsed;
            return ie;
        }
    }
}

namespace OkuLink.Tests
{
    /// <summary>an HTTP server on a free loopback port that answers 200 "{}" (503 under a failing path) and
    /// records "METHOD path?query" lines (passed into the OkuLink domain by reference)</summary>
    internal sealed class RecordingServer : MarshalByRefObject, IDisposable
    {
        public readonly string Url;
        private readonly System.Collections.Concurrent.ConcurrentQueue<string> Requests = new System.Collections.Concurrent.ConcurrentQueue<string>();
        private readonly System.Net.HttpListener listener = new System.Net.HttpListener();
        private volatile string failing;

        public RecordingServer()
        {
            Url = "http://127.0.0.1:" + OkuLinkFolder.FreeTcpPort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(Answer, null);
        }

        private void Answer(IAsyncResult ar)
        {
            System.Net.HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(Answer, null);
            }
            catch (Exception)
            {
                return;
            }
            Requests.Enqueue(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
            string fail = failing;
            if (fail != null && context.Request.Url.AbsolutePath.StartsWith(fail)) context.Response.StatusCode = 503;
            byte[] body = System.Text.Encoding.UTF8.GetBytes("{}");
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>paths under this prefix answer 503 (null: none)</summary>
        public void Fail(string pathPrefix)
        {
            failing = pathPrefix;
        }

        public string[] Requested()
        {
            return Requests.ToArray();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
