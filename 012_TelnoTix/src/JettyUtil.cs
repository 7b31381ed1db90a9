/*
 * Launches a bundled Java web server as a hidden child process on the first free local port in a
 * range, then talks to it over HTTP on localhost. StartJetty fills the shared static port,
 * localAdress and jettyProc fields and writes the process id to a file. WaitStarting, SetProxy and
 * SetForceOffline build their URLs from localAdress, so they expect StartJetty to have run first;
 * SetProxy alone falls back to the range start when it has not. StopJetty kills the launched
 * process.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace TelnoTix
{
    public class JettyUtil
    {
        public delegate void JettyStarted();

        public static string jettyProcessFilePath = "temp\\proc.txt";
        public static Process jettyProc;
        static ILog logger = LogManager.GetLogger(typeof(JettyUtil));
        public static string localAdress;

        public static int port;
        /// <summary>
        /// Set only once a free port was found; SetProxy reads it to decide whether localAdress
        /// must be built from the range start.
        /// </summary>
        static bool startJettyFlg = false;



        static JettyUtil()
        {
            // Switches the process-wide ServicePointManager protocol to TLS 1.2 before any member
            // of this class is first used.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // 4.0用
        }



        public static Process StartJetty(int startPort, int endPort)
        {
            try
            {
                // If no port in the range is free, GetUnusePort returns 0 and the server is
                // not started.
                port = GetUnusePort(startPort, endPort);
                if (port == 0)
                {
                    // Caught just below, so the caller gets a message box and a null return
                    // instead of an exception, with port left at 0.
                    throw new InvalidOperationException("No free port in range " + startPort + "-" + endPort);
                }
                startJettyFlg = true;
                localAdress = "http://localhost:" + port;


                string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                jettyProc = new Process();
                jettyProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                jettyProc.StartInfo.CreateNoWindow = true;
                // The redirected output is drained asynchronously by BeginOutputReadLine, so the
                // child does not stall on a full pipe.
                jettyProc.StartInfo.RedirectStandardOutput = true;
                jettyProc.StartInfo.UseShellExecute = false;


                jettyProc.StartInfo.WorkingDirectory = exeDir + "\\middle\\jetty-distribution-9.2.10.v20150310";
                jettyProc.StartInfo.FileName = exeDir + "\\middle\\jre1.7.0_76\\bin\\java.exe";
                jettyProc.StartInfo.Arguments = " -Xmx1g -jar start.jar --ini jetty.xml jetty.port=" + port;
                jettyProc.Start();
                jettyProc.BeginOutputReadLine();
                SaveJettyProcessID(jettyProc.Id);



                return jettyProc;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            return null;

        }


        public static void StopJetty()
        {
            if (jettyProc != null)
            {
                jettyProc.Kill();
            }
        }


        public static void SetProxy(string serverUrl, int startPort, int endPort)
        {
            if (startJettyFlg == false)
            {
                localAdress = "http://localhost:" + startPort;
            }

            IWebProxy proxy = WebRequest.GetSystemWebProxy();

            if (proxy == null)
            {
                return;
            }

            Uri serverUri = new Uri(serverUrl);
            Uri proxyUri = proxy.GetProxy(serverUri);

            string url;
            // GetProxy returns the target URI itself when the host bypasses the proxy, so an equal
            // host means a direct connection and the request carries no host or port; a proxy at
            // p:8080 gives /sync/setProxy?host=p&port=8080.
            if (proxyUri == null || serverUri.Host == proxyUri.Host)
            {
                // proxyなしのとき
                url = localAdress + string.Format("/sync/setProxy"
                    );
            }
            else
            {
                // proxyありのとき
                url = localAdress + string.Format("/sync/setProxy?host={0}&port={1}",
                    proxyUri.Host, proxyUri.Port);
            }

            SendRequest(url);
        }

        public static void SetForceOffline(bool isOffline)
        {
            SendRequest(localAdress + string.Format("/sync/setForceOffline?forceOffline={0}", isOffline));
        }



        static void SendRequest(String url)
        {
            logger.DebugFormat("SendRequest url={0}", url);

            Encoding enc = Encoding.GetEncoding("UTF-8");
            // GetResponse throws WebException when the server is unreachable or answers with an
            // error status, which WaitStarting uses to detect a server not yet up; the body is
            // read and discarded.
            using (WebResponse response = WebRequest.Create(url).GetResponse())
            {


                System.IO.Stream stream = response.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(
                    stream, enc);

                sr.ReadToEnd();
                // close
                sr.Close();
                stream.Close();
            }
        }

        public static void WaitStarting(JettyStarted callback)
        {
            // Polls on a thread-pool thread, so callback runs off the UI thread. Each WebException
            // waits one second and schedules a fresh task with no retry limit; any other exception
            // ends polling without calling callback.
            Task.Run(() =>
            {
                try
                {
                    SendRequest(localAdress);
                    callback();
                }
                catch (WebException exc)
                {
                    logger.Debug("WebException " + exc.Message);
                    // jettyが起動するまでリトライする
                    System.Threading.Thread.Sleep(1000);
                    WaitStarting(callback);
                }
            });
        }


        /// <summary>
        /// JettyのプロセスIDを保存する
        /// </summary>
        /// <param name="id">プロセスID</param>
        static void SaveJettyProcessID(int id)
        {

            //ディレクトリ
            var parent = Directory.GetParent(jettyProcessFilePath);
            if (!parent.Exists)
            {
                parent.Create();
            }


            // Overwrites the file; the relative path resolves against the current working
            // directory, not the executable's folder.
            using (StreamWriter sw = new StreamWriter(jettyProcessFilePath, false, Encoding.UTF8))
            {

                sw.WriteLine(id);

                sw.Close();



            }
        }


        static int GetUnusePort(int startPort, int endPort)
        {
            var port = 0;
            // Returns the lowest free port: with 8080 busy and 8081 free in 8080-8082 it gives
            // 8081; if none is free, or startPort exceeds endPort, it gives 0.
            for (int i = startPort; i <= endPort; i++)
            {
                if (PortUtil.isUsing(i) == false)
                {
                    port = i;
                    break;
                }
            }


            return port;

        }




    }
}
