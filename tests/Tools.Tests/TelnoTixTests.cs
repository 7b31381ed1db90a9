using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TelnoTix;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// JettyUtil and PostgresUtil with stand-ins of the hosts they start: java.exe is a small
    /// python HTTP server that logs each request path, pg_ctl.exe a script that logs its arguments.
    /// Both are laid out where TelnoTix looks for them, below the folder of TelnoTix.dll.
    /// </summary>
    public class TelnoTixTests
    {
        static readonly string exeDir = Path.GetDirectoryName(new Uri(typeof(JettyUtil).Assembly.CodeBase).LocalPath);

        const string JAVA_STAND_IN =
            "exec python3 - \"$@\" <<'PY'\n" +
            "import sys, http.server\n" +
            "port = int([a for a in sys.argv if a.startswith('jetty.port=')][0].split('=')[1])\n" +
            "class H(http.server.BaseHTTPRequestHandler):\n" +
            "    def do_GET(self):\n" +
            "        open('requests.log', 'a').write(self.path + '\\n')\n" +
            "        self.send_response(200); self.end_headers(); self.wfile.write(b'ok')\n" +
            "    def log_message(self, *a): pass\n" +
            "http.server.HTTPServer(('127.0.0.1', port), H).serve_forever()\n" +
            "PY";

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void JettyStartsOnTheFirstFreePortIsReachedAndStops()
        {
            string jettyDir = Path.Combine(exeDir, "middle", "jetty-distribution-9.2.10.v20150310");
            Directory.CreateDirectory(jettyDir);
            string requests = Path.Combine(jettyDir, "requests.log");
            File.Delete(requests);
            Parts.Script(Path.Combine(exeDir, "middle", "jre1.7.0_76", "bin", "java.exe"), JAVA_STAND_IN);
            string workDir = Parts.NewTempDir();
            string savedDir = Directory.GetCurrentDirectory();
            int taken = FreePort();
            var occupied = new TcpListener(IPAddress.Loopback, taken);
            occupied.Start();
            try
            {
                Directory.SetCurrentDirectory(workDir);
                var jetty = JettyUtil.StartJetty(taken, taken + 20);

                Assert.NotNull(jetty);
                Assert.InRange(JettyUtil.port, taken + 1, taken + 20);
                Assert.Equal(jetty.Id.ToString(), File.ReadAllText(Path.Combine(workDir, "temp", "proc.txt")).Trim());

                var started = new ManualResetEventSlim();
                JettyUtil.WaitStarting(() => started.Set());
                Assert.True(started.Wait(20000));

                JettyUtil.SetProxy("http://school.test/okulink/", 1, 1);
                JettyUtil.SetForceOffline(true);
                Assert.Equal(new[] { "/", "/sync/setProxy", "/sync/setForceOffline?forceOffline=True" },
                    File.ReadAllLines(requests));

                JettyUtil.StopJetty();
                Assert.True(jetty.WaitForExit(5000));
            }
            finally
            {
                occupied.Stop();
                Directory.SetCurrentDirectory(savedDir);
                Directory.Delete(workDir, true);
            }
        }

        [Fact]
        public void PostgresIsStartedAndStoppedWithItsPortUnlessThePortIsTaken()
        {
            string calls = Path.Combine(exeDir, "middle", "pgsql", "pg_ctl.log");
            File.Delete(calls);
            Parts.Script(Path.Combine(exeDir, "middle", "pgsql", "bin", "pg_ctl.exe"),
                "for a in \"$@\"; do printf '%s|' \"$a\" >> '" + calls + "'; done; echo >> '" + calls + "'");
            string dataDir = exeDir + "\\middle\\pgsql\\data";
            int port = FreePort();

            PostgresUtil.StartPostgres(port);
            Parts.WaitLines(calls, 1);
            PostgresUtil.StopPostgres();

            string[] lines = Parts.WaitLines(calls, 2);
            Assert.Equal(new[] { "-o|-p " + port + "|-D|" + dataDir + "|start|", "-o|-p " + port + "|-D|" + dataDir + "|stop|" }, lines);

            // A server already listening on the port is taken as running: nothing is started.
            File.Delete(calls);
            var running = new TcpListener(IPAddress.Loopback, port);
            running.Start();
            try
            {
                PostgresUtil.StartPostgres(port);
                Thread.Sleep(500);
                Assert.False(File.Exists(calls));
            }
            finally
            {
                running.Stop();
            }
        }
    }
}
