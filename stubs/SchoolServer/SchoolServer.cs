// Stand-in for the school's web server (the host in GARRONIA_HTTP_HOST_NAME): a small HTTP server on
// 127.0.0.1 answering the endpoints the suite calls from a data file (school-data.json), keyed by
// the terminal's login code (FOR_LOGIN_URL_RANDOM_STRING). Its licence check always refuses: every
// request with SettingTool's user agent except the server-time check gets 403.
// Start: mono SchoolServer.exe [port (18080)] [data file (school-data.json beside the exe)]
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace SchoolServer
{
    public class SchoolServer
    {
        private readonly JObject data;
        private readonly string context;
        private readonly HttpListener listener = new HttpListener();
        // apSessionId → userId
        private readonly ConcurrentDictionary<string, string> sessions = new ConcurrentDictionary<string, string>();
        // DaldeZa: userId → launcher (userId, ipAddress, portNo, classId); board accessPointId → class name
        private readonly ConcurrentDictionary<string, JObject> launchers = new ConcurrentDictionary<string, JObject>();
        private readonly ConcurrentDictionary<string, string> boardClassNames = new ConcurrentDictionary<string, string>();
        /// <summary>usage log lines (userId functionCode startTime endTime) DaldeZa sent</summary>
        public readonly ConcurrentQueue<string> UsageLog = new ConcurrentQueue<string>();

        public SchoolServer(int port, string dataFile)
        {
            data = JObject.Parse(File.ReadAllText(dataFile, Encoding.UTF8));
            context = (string)data["context"];
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "school-data.json");
            new SchoolServer(port, dataFile).Start();
            Console.WriteLine("school server: http://127.0.0.1:" + port + " (Ctrl+C to stop)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
                    }
                    catch (Exception)
                    {
                        // stopped
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            // Stop ends IsListening, and with it the accept loop; Close alone leaves it spinning
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }

        private void Answer(HttpListenerContext ctx)
        {
            HttpListenerResponse response = ctx.Response;
            try
            {
                NameValueCollection q = ctx.Request.QueryString;
                if (ctx.Request.HttpMethod == "POST")
                {
                    using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    {
                        q = HttpUtility.ParseQueryString(reader.ReadToEnd());
                    }
                }
                response.AddHeader("Access-Control-Allow-Origin", "*");
                string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                if (path.EndsWith("/sync/time/dummy"))
                {
                    Send(response, 200, "text/plain", DateTime.Now.ToString("yyyy':'MM':'dd':'HH':'mm':'ss zzz 'JST'", System.Globalization.CultureInfo.InvariantCulture));
                    return;
                }
                if (path.StartsWith("/seed/start/") || ctx.Request.UserAgent == "SettingTool")
                {
                    // ライセンス確認: このスタンドインは常に拒否する (SettingTool の要求はサーバ時刻確認以外すべて)
                    Send(response, 403, "text/html", "<html><body>ライセンスコードを確認できません。</body></html>");
                    return;
                }
                if (!path.StartsWith(context))
                {
                    Send(response, 404, "text/plain", "not found");
                    return;
                }
                path = path.Substring(context.Length);
                JObject school = (JObject)data["schools"][q["forLoginUrlRandomString"] ?? ""];
                switch (path)
                {
                    case "/alive":
                        Json(response, new JObject { ["alive"] = "true" });
                        return;
                    case "/config":
                        Json(response, school == null ? Fail("端末が登録されていません。") : school["config"]);
                        return;
                    case "/classList/child":
                    case "/classList/teacher":
                        Json(response, school == null ? Fail("端末が登録されていません。") : new JObject
                        {
                            ["returnCode"] = "0", ["message"] = "", ["passwordSecurity"] = "0", ["schoolType"] = "1",
                            ["gradeList"] = school["grades"].ToString(Formatting.None)
                        });
                        return;
                    case "/chargeClass":
                        JObject account = Accounts().FirstOrDefault(a => (string)a["userId"] == q["userId"]);
                        Json(response, new JObject
                        {
                            ["returnCode"] = account == null ? 1 : 0, ["message"] = account == null ? "ユーザが見つかりません。" : "",
                            ["chargeGradeId"] = account?["chargeGradeId"], ["chargeClassId"] = account?["chargeClassId"]
                        });
                        return;
                    case "/login/teacher":
                    case "/login/child":
                        Json(response, SignIn(school, path.EndsWith("teacher") ? "teacher" : "child", q));
                        return;
                    case "/localAccounts":
                        Json(response, school == null ? Fail("端末が登録されていません。") : new JObject
                        {
                            ["returnCode"] = "0", ["message"] = "",
                            ["loginInfo"] = new JObject
                            {
                                ["accountInfoDtoList"] = new JArray(school["accounts"].Select(a => new JObject
                                {
                                    ["userId"] = a["userId"], ["userKbn"] = a["userKbn"], ["classId"] = a["classId"],
                                    ["attendNo"] = a["attendNo"], ["password"] = a["password"]
                                }))
                            }
                        });
                        return;
                    case "/childBelongClassList":
                        Json(response, school == null ? Fail("端末が登録されていません。") : new JObject
                        {
                            ["returnCode"] = "0", ["message"] = "", ["childBelongClassList"] = school["childBelongClassList"]
                        });
                        return;
                    case "/authAndForward":
                        string forwardUrl = q["forwardUrl"];
                        if (!sessions.ContainsKey(q["apSessionId"] ?? "") || forwardUrl == null)
                        {
                            Send(response, 403, "text/html", "<html><body>ログインしてください。</body></html>");
                            return;
                        }
                        response.Redirect(forwardUrl + "?classId=" + Uri.EscapeDataString(q["classId"] ?? ""));
                        response.Close();
                        return;
                    case "/portal":
                        Send(response, 200, "text/html", "<html><head><meta charset=\"UTF-8\"><title>Garronia ポータル</title></head><body><h1>ポータル</h1><p>クラス：" + HttpUtility.HtmlEncode(q["classId"]) + "</p></body></html>");
                        return;
                    case "/launcher/updateIpPortNoClass":
                        // DaldeZa: the launcher's address and chosen class; a student's launcher finds its teacher's here
                        launchers[q["userId"] ?? ""] = new JObject
                        {
                            ["userId"] = q["userId"], ["ipAddress"] = q["ipAddress"], ["portNo"] = int.Parse(q["portNo"] ?? "0"), ["classId"] = q["classId"]
                        };
                        Json(response, new JObject { ["returnCode"] = "0", ["message"] = "" });
                        return;
                    case "/launcher/teacherInfo":
                        Json(response, new JObject
                        {
                            ["returnCode"] = "0", ["message"] = "",
                            ["teacherList"] = new JArray(launchers.Values.Where(l => (string)l["classId"] == q["classId"]
                                && Accounts().Any(a => (string)a["userId"] == (string)l["userId"] && (string)a["userKbn"] == "teacher")))
                        });
                        return;
                    case "/launcher/classMemberInfo":
                        // DaldeZa: the members of a class (the teacher's monitoring window shows its children)
                        Json(response, new JObject
                        {
                            ["returnCode"] = "0", ["message"] = "",
                            ["childList"] = new JArray(Accounts().Where(a => (string)a["classId"] == q["classId"]).Select(a => new JObject
                            {
                                ["userId"] = a["userId"], ["userKbn"] = a["userKbn"], ["attendNo"] = a["attendNo"], ["fullname"] = a["fullname"]
                            }))
                        });
                        return;
                    case "/digitalBoard/className":
                        Json(response, new JObject
                        {
                            ["returnCode"] = "0", ["message"] = "",
                            ["classList"] = new JArray(boardClassNames.Select(b => new JObject { ["accessPointId"] = b.Key, ["className"] = b.Value }))
                        });
                        return;
                    case "/digitalBoard/updateClassName":
                        boardClassNames[q["accessPointId"] ?? ""] = q["className"];
                        Json(response, new JObject { ["returnCode"] = "0", ["message"] = "" });
                        return;
                    case "/log/saveUseOkuLinkFunctionLog":
                        UsageLog.Enqueue(q["userId"] + " " + q["functionCode"] + " " + q["startTime"] + " " + q["endTime"]);
                        Json(response, new JObject { ["returnCode"] = "0", ["message"] = "" });
                        return;
                    case "/authCheck":
                        Send(response, 200, "text/html", "<html><head><meta charset=\"UTF-8\"><title>Garronia 補助簿</title></head><body><h1>補助簿</h1></body></html>");
                        return;
                }
                Send(response, 404, "text/plain", "not found");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                Send(response, 500, "text/plain", e.Message);
            }
        }

        private JObject SignIn(JObject school, string userKbn, NameValueCollection q)
        {
            JObject account = school == null ? null : school["accounts"].Cast<JObject>().FirstOrDefault(a =>
                (string)a["userKbn"] == userKbn
                && (q["authInfo"] != null
                    ? q["authInfo"] == (string)a["authInfo"]
                    : q["password"] == (string)a["password"]
                      && (userKbn == "teacher" ? q["userId"] == (string)a["userId"] : q["classId"] == (string)a["classId"] && q["attendNo"] == (string)a["attendNo"])));
            if (account == null)
            {
                return Fail("IDまたはパスワードが正しくありません。");
            }
            string apSessionId = Guid.NewGuid().ToString("N");
            sessions[apSessionId] = (string)account["userId"];
            return new JObject
            {
                ["returnCode"] = "0", ["message"] = "", ["errorForwardFlg"] = "0", ["portalWebsocketUrl"] = "",
                ["loginInfo"] = new JObject
                {
                    ["userId"] = account["userId"], ["userKbn"] = userKbn, ["apSessionId"] = apSessionId,
                    ["okuContractFlg"] = school["config"]["okuContractFlg"]
                }
            };
        }

        private System.Collections.Generic.IEnumerable<JObject> Accounts()
        {
            return ((JObject)data["schools"]).Properties().SelectMany(s => s.Value["accounts"].Cast<JObject>());
        }

        private static JObject Fail(string message)
        {
            return new JObject { ["returnCode"] = "1", ["message"] = message };
        }

        private static void Json(HttpListenerResponse response, JToken json)
        {
            Send(response, 200, "application/json", json.ToString(Formatting.None));
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=UTF-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
