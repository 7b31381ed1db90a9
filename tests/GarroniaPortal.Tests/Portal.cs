using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using WebSocket4Net;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarroniaPortal.Tests
{
    /// <summary>
    /// One install of the portal in a temp folder (Garronia\GarroniaPortal_xxx beside stand-ins of DaldeZa,
    /// OkuLink and Hojobo that write their arguments to args.txt), the school server stand-in on a free port,
    /// and the portal started under mono in its own process group; Dispose ends every process of that group.
    /// </summary>
    internal sealed class Portal : IDisposable
    {
        static readonly string testOutput = AppDomain.CurrentDomain.BaseDirectory;
        readonly string root = Path.Combine(Path.GetTempPath(), "portal-tests-" + Guid.NewGuid().ToString("N"));
        readonly List<Process> started = new List<Process>();
        readonly ConcurrentQueue<string> output = new ConcurrentQueue<string>();
        public readonly string Home, Install, Garronia;
        public readonly int SchoolPort = FreePort();
        public SchoolServer.SchoolServer School;

        public Portal(bool teacher, string code = "school01", bool chromium = false, bool browser = true)
        {
            Home = Path.Combine(root, "home");
            Garronia = Path.Combine(root, "Garronia");
            Install = Path.Combine(Garronia, "GarroniaPortal_" + (teacher ? "teacher" : "child") + "_" + Path.GetFileName(root).Substring(13, 8));
            string repo = testOutput;
            while (!File.Exists(Path.Combine(repo, "Garronia.slnx"))) repo = Path.GetDirectoryName(repo);
            string build = Path.Combine(repo, "007_GarroniaPortal", "bin", new DirectoryInfo(testOutput).Parent.Name, "net48");
            Directory.CreateDirectory(Garronia);
            Run("cp", "-r \"" + build + "\" \"" + Install + "\"");
            File.WriteAllText(Path.Combine(Install, "garronia.env"),
                "GARRONIA_HTTP_HOST_NAME=\"http://127.0.0.1:" + SchoolPort + "\"\r\nGARRONIA_CONTEXT_NAME=\"/seed\"\r\nFOR_LOGIN_URL_RANDOM_STRING=\"" + code + "\"\r\n"
                + "TEACHER_FLG=\"" + (teacher ? "1" : "0") + "\"\r\nLAUNCHER_EXE=\"..\\DaldeZa\\DaldeZa.exe\"\r\nOKULINK_EXE=\"..\\OkuLink\\OkuLink.exe\"\r\n");
            foreach (string standIn in new[] { "DaldeZa", "OkuLink", "HojoboLauncherR" })
            {
                Script(Path.Combine(Garronia, standIn, standIn + ".exe"), "echo \"$*\" >> \"$(dirname \"$0\")/args.txt\"\nexec sleep 60");
            }
            // the chromium wrapper, or a browser that only writes the URL it is given
            string chrome = Path.Combine(root, "chrome");
            Directory.CreateDirectory(chrome);
            File.Copy(Path.Combine(repo, "stubs", "chrome", "register-chrome.sh"), Path.Combine(chrome, "register-chrome.sh"));
            if (chromium) File.Copy(Path.Combine(repo, "stubs", "chrome", "chrome.exe"), Path.Combine(chrome, "chrome.exe"));
            else Script(Path.Combine(chrome, "chrome.exe"), "echo \"$*\" >> \"$(dirname \"$0\")/args.txt\"");
            Run("sh", "\"" + Path.Combine(chrome, "register-chrome.sh") + "\" \"" + Path.Combine(root, "registry") + "\" \"" + Path.Combine(Home, ".mono", "registry") + "\"");
            if (!browser) File.Delete(Path.Combine(chrome, "chrome.exe"));
        }

        public Portal WithSchool()
        {
            School = new SchoolServer.SchoolServer(SchoolPort, Path.Combine(testOutput, "school-data.json"));
            School.Start();
            return this;
        }

        /// <summary>Starts GarroniaPortal.exe under mono in a new process group.</summary>
        public Process Start(string arg = null)
        {
            var info = new ProcessStartInfo("setsid", "mono GarroniaPortal.exe" + (arg == null ? "" : " \"" + arg + "\""))
            {
                UseShellExecute = false, WorkingDirectory = Install, RedirectStandardOutput = true, RedirectStandardError = true
            };
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(root, "registry");
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["PATH"] = string.Join(":", new[] { "DaldeZa", "OkuLink", "HojoboLauncherR" }.Select(d => Path.Combine(Garronia, d))) + ":" + Environment.GetEnvironmentVariable("PATH");
            Process process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) output.Enqueue(e.Data); };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            started.Add(process);
            return process;
        }

        /// <summary>
        /// A client of the portal's websocket server, as DaldeZa connects, once the server has taken its session:
        /// websocket-sharp tells the client it is open before the server side's open event has run.
        /// </summary>
        public WsClient Connect(int port)
        {
            Func<int> sessions = () => output.Count(line => line.StartsWith("[WS]Session Connected"));
            int before = sessions();
            var client = new WsClient(port);
            Until(() => sessions() > before, 10000, "session connected");
            return client;
        }

        public string Log
        {
            get
            {
                string path = Path.Combine(Home, ".local", "share", "Garronia", "log", "GarroniaPortal.log");
                if (!File.Exists(path)) return "";
                using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>Waits for a log line matching the pattern and returns its first group.</summary>
        public string WaitLog(string pattern, int timeoutMs = 20000)
        {
            Match match = null;
            Until(() => (match = Regex.Match(Log, pattern)).Success, timeoutMs, "log: " + pattern);
            return match.Groups[1].Value;
        }

        public int WebPort { get { return int.Parse(WaitLog(@"ポート番号=(\d+)")); } }

        /// <summary>The argument lines a stand-in ("DaldeZa", "OkuLink", "HojoboLauncherR", "chrome") was started with.</summary>
        public string[] WaitArgs(string standIn, int count = 1, int timeoutMs = 20000)
        {
            string path = standIn == "chrome" ? Path.Combine(root, "chrome", "args.txt") : Path.Combine(Garronia, standIn, "args.txt");
            string[] lines = null;
            Until(() => (lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0]).Length >= count, timeoutMs, standIn + " started");
            return lines;
        }

        public string AllUserDir { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garronia", Path.GetFileName(Install)); } }

        public string UserDir { get { return Path.Combine(Home, ".config", "Garronia", Path.GetFileName(Install)); } }

        /// <summary>Signs in at the school server as the login page does and returns the local startLauncher URL it goes to.</summary>
        public string SignIn(string userId, string password)
        {
            string json = Http("http://127.0.0.1:" + SchoolPort + "/seed/login/teacher", "userId=" + userId + "&password=" + password + "&forLoginUrlRandomString=school01");
            var info = Newtonsoft.Json.Linq.JObject.Parse(json)["loginInfo"];
            return "http://127.0.0.1:" + WebPort + "/nativeLogin/startLauncher?userId=" + info["userId"] + "&userKbn=" + info["userKbn"] + "&apSessionId=" + info["apSessionId"] + "&forLoginUrlRandomString=school01";
        }

        public static string Http(string url, string postBody = null)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                if (postBody == null) return client.DownloadString(url);
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return client.UploadString(url, postBody);
            }
        }

        /// <summary>Status and Location of a GET, without following redirects.</summary>
        public static Tuple<int, string> Head(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowAutoRedirect = false;
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response) return Tuple.Create((int)response.StatusCode, response.Headers["Location"]);
        }

        public static void Until(Func<bool> condition, int timeoutMs, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs) throw new TimeoutException(what);
                Thread.Sleep(100);
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string Run(string file, string args)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit(20000);
                return output;
            }
        }

        /// <summary>Focuses the portal's window and sends it keys with xdotool ("type abc", "key Return").</summary>
        public static void Keys(Process portal, params string[] xdotoolCommands)
        {
            string window = Run("timeout", "20 xdotool search --sync --pid " + portal.Id).Split('\n')[0];
            foreach (string command in xdotoolCommands)
            {
                Run("xdotool", "windowfocus --sync " + window);
                Run("xdotool", command);
            }
        }

        static void Script(string path, string body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Run("chmod", "+x \"" + path + "\"");
        }

        /// <summary>Ends every process of the portal's group: the portal, the portals it restarted, the browser, the stand-ins.</summary>
        public void End(Process portal)
        {
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(dir), out pid)) continue;
                try
                {
                    string stat = File.ReadAllText(Path.Combine(dir, "stat"));
                    if (stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[2] == portal.Id.ToString()) Process.GetProcessById(pid).Kill();
                }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            foreach (Process process in started) End(process);
            if (School != null) School.Stop();
            try { Directory.Delete(AllUserDir, true); } catch (Exception) { }
            try { Directory.Delete(root, true); } catch (Exception) { }
        }
    }

    /// <summary>A websocket client as OkuLink and DaldeZa use it (WebSocket4Net), keeping what it receives.</summary>
    internal sealed class WsClient : IDisposable
    {
        readonly WebSocket socket;
        public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
        public readonly ManualResetEventSlim Closed = new ManualResetEventSlim();

        public WsClient(int port, string path = "/")
        {
            socket = new WebSocket("ws://127.0.0.1:" + port + path);
            var opened = new ManualResetEventSlim();
            socket.Opened += (s, e) => opened.Set();
            socket.Closed += (s, e) => Closed.Set();
            socket.MessageReceived += (s, e) => Received.Add(e.Message);
            socket.Open();
            Assert.True(opened.Wait(10000), "websocket opened");
        }

        public void Send(string message) { socket.Send(message); }

        /// <summary>The next message that contains the text.</summary>
        public string Next(string contains, int timeoutMs = 10000)
        {
            string message;
            var watch = Stopwatch.StartNew();
            while (Received.TryTake(out message, Math.Max(0, timeoutMs - (int)watch.ElapsedMilliseconds)))
            {
                if (message.Contains(contains)) return message;
            }
            throw new TimeoutException("message " + contains);
        }

        public void Dispose() { socket.Close(); }
    }
}
