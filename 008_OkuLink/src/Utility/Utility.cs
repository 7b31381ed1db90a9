/*
 * Collects static helpers used across the application: reading the version file, masking
 * identifiers in log text, and lifting the processor maximum-state limit through powercfg. It also
 * covers screen and DPI lookups, a WPF message-pump helper, recursive enabling and disabling of
 * controls, character validation, image download and GUID generation. Only the powercfg helpers
 * share mutable state: three lookup methods store GUIDs in the static field ca, and setCpuLimt
 * reads them back to build its commands, so executeLimitCancellation must run the lookups first.
 * The other helpers work independently.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Media.Animation;
using System.Security.Cryptography;


namespace OkuLink.Utility
{
    public class Utility
    {
        /// <summary>
        /// The logger is named after the declaring type, found through reflection.
        /// </summary>
        private static log4net.ILog LOGGER = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Written by getActiveScheme, getQuery and getSettingId and read by setCpuLimt; being
        /// static, it is shared by all callers.
        /// </summary>
        private static commandArgument ca;
        /// <summary>
        /// コマンド
        /// </summary>
        private const string executeCommand = "powercfg ";

        /// <summary>
        /// オプションコマンド
        /// </summary>
        private const string executeCommandOption1 = "/GETACTIVESCHEME ";
        /// <summary>
        /// The trailing spaces let the options be concatenated directly with the GUIDs and values
        /// that follow.
        /// </summary>
        private const string executeCommandOption2 = "/QUERY ";
        private const string executeCommandOption3 = "/SETDCVALUEINDEX ";
        private const string executeCommandOption4 = "/SETACVALUEINDEX ";
        private const string executeCommandOption5 = "/SETACTIVE ";

        /// <summary>
        /// パラメータ
        /// </summary>
        private const string maxValue = "100";

        /// <summary>
        /// バージョン情報取得
        /// </summary>
        /// <returns>バージョン</returns>
        public static string GetVersion()
        {
            string ver = "";
            // The path is relative, so it is resolved against the process's current directory, not
            // necessarily the executable's folder. The whole content is returned, including any
            // trailing newline.
            using (StreamReader reader = new StreamReader("version.txt", Encoding.GetEncoding("UTF-8")))
            {
               ver = reader.ReadToEnd();
            }

            return ver;
        }

        /// <summary>
        /// ログ出力時、トークン、画像ID、音声IDをマスクした文字列を返す
        /// </summary>
        /// <returns></returns>
        public static string GetReplaceLogText(string arg)
        {
            // Null or empty input is returned unchanged.
            if ((arg == null) || (arg.Length == 0))
            {
                return arg;
            }
            else
            {
                // Three passes run in order: a c followed by nine digits, then t or m followed by
                // seven digits, are each replaced with the letter plus XXXXX, so id=c123456789
                // becomes id=cXXXXX. Only the first nine or seven digits are matched, so a longer
                // digit run keeps its tail: c1234567890 becomes cXXXXX0.
                return Regex.Replace(
                         Regex.Replace(
                         Regex.Replace(arg, "c[0-9]{9}", "cXXXXX"), "t[0-9]{7}", "tXXXXX"), "m[0-9]{7}", "mXXXXX");
            }
        }

        /// <summary>
        /// プロセッサ電源管理機能による制限解除を行います。
        /// </summary>
        public static void executeLimitCancellation()
        {
            // スキーマGUID取得
            getActiveScheme();

            // サブGUID取得
            getQuery();

            // 設定GUID取得
            getSettingId();

            // プロセッサの最大使用率変更
            setCpuLimt();

        }

        /// <summary>
        /// スキーマGUID取得
        /// </summary>
        private static void getActiveScheme()
        {
            Process p = new Process();

            // Every GUID-shaped token in the /GETACTIVESCHEME output is kept, each followed by a
            // space.
            string result = executeProcess(p, executeCommand + executeCommandOption1);
            string schemeGuId = getGuId(result);

            ca.SCHEME_GUID = schemeGuId;
        }

        /// <summary>
        /// サブGUID取得
        /// </summary>
        private static void getQuery()
        {
            Process p = new Process();

            string result = executeProcess(p, executeCommand + executeCommandOption2);
            // Picks the first line of the /QUERY listing that ends with this Japanese label, so
            // the lookup matches only output in that language. If no line matches, an empty string
            // is stored.
            string subGuId = getSubId(result, "(プロセッサの電源管理)");

            ca.SUB_GUID = subGuId;
        }

        /// <summary>
        /// 設定GUID取得
        /// </summary>
        private static void getSettingId()
        {
            Process p = new Process();

            // Runs the same /QUERY again and takes the GUID from the line ending with the
            // maximum-processor-state label.
            string result = executeProcess(p, executeCommand + executeCommandOption2);
            string settingGuId = getSubId(result, "(最大のプロセッサの状態)");

            ca.SETTING_GUID = settingGuId;
        }


        /// <summary>
        /// プロセッサの最大使用率変更
        /// </summary>
        private static void setCpuLimt()
        {
            Process p = new Process();

            // Each GUID from getGuId ends with a space, so plain concatenation yields "powercfg
            // /SETDCVALUEINDEX <scheme> <sub> <setting> 100". The on-battery (DC) and mains (AC)
            // values are both set, then the scheme is re-applied. The three lookups must run
            // first, and an empty lookup drops its argument.
            string result = executeProcess(p, executeCommand + executeCommandOption3 + ca.SCHEME_GUID + ca.SUB_GUID + ca.SETTING_GUID + maxValue);
            executeProcess(new Process(), executeCommand + executeCommandOption4 + ca.SCHEME_GUID + ca.SUB_GUID + ca.SETTING_GUID + maxValue);
            executeProcess(new Process(), executeCommand + executeCommandOption5 + ca.SCHEME_GUID);
        }

        /// <summary>
        /// コマンドプロセス実行
        /// </summary>
        /// <param name="p">プロセス</param>
        /// <param name="exeCommand">コマンド</param>
        /// <returns>コマンド実行結果</returns>
        private static string executeProcess(Process p, string exeCommand)
        {

            // Runs the command through the shell named by ComSpec with /c, so the shell exits when
            // the command finishes, and no window is shown.
            p.StartInfo.Arguments = @"/c " + exeCommand;
            p.StartInfo.FileName = Environment.GetEnvironmentVariable("ComSpec");
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.RedirectStandardInput = false;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // Standard output is read to the end before WaitForExit. Waiting first could block
            // forever once the child fills the output pipe buffer.
            string result = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // Close releases the Process object's resources, which is why every call site creates
            // a new Process.
            p.Close();

            return result;
        }

        /// <summary>
        /// GUID取得
        /// </summary>
        /// <param name="str">コマンド実行結果</param>
        /// <param name="key">文字列識別キー</param>
        /// <returns></returns>
        private static string getSubId(string str, string key)
        {

            string guId = "";
            // Splits on CRLF only. The first line that ends with key wins, and an empty string is
            // returned when none matches.
            string[] executeResult = Regex.Split(str, "\r\n");

            foreach (string line in executeResult)
            {
                if (line.EndsWith(key))
                {
                    // getGuId on that single line returns its GUID with a trailing space, or an
                    // empty string if the line holds none.
                    guId = getGuId(line);
                    break;
                }
            }

            return guId;
        }

        /// <summary>
        /// GUID正規表現
        /// </summary>
        /// <param name="str">文字列</param>
        /// <returns>GUID</returns>
        private static string getGuId(string str)
        {

            StringBuilder sb = new StringBuilder();
            // Matches groups of eight, four, four, four and twelve alphanumerics with optional
            // surrounding braces. The backreference \2 forces the separators to be all hyphens or
            // all absent. Because the whole match value is used, any braces in the input are kept.
            Regex regGuid = new Regex("(?i:{?(?<guid>([0-9A-Z]{8}(-?)[0-9A-Z]{4}\\2[0-9A-Z]{4}\\2[0-9A-Z]{4}\\2[0-9A-Z]{12}))}?)", RegexOptions.IgnoreCase);

            for (Match m = regGuid.Match(str); m.Success; m = m.NextMatch())
            {
                // Each match is appended followed by a space. A line holding one hyphenated GUID
                // yields that GUID plus a space, and two GUIDs yield both, space-separated.
                sb.Append(m.Value);
                sb.Append(" ");
            }

            return sb.ToString();
        }

        /// <summary>
        /// 物理スクリーン情報を取得する。
        /// </summary>
        /// <param name="window">ウィンドウ</param>
        /// <returns>物理ディスプレイの情報</returns>
        public static System.Windows.Forms.Screen GetCurrentScreen(Window window)
        {
            // Screen.FromHandle returns the display holding the largest part of the window; the
            // WPF window is reached through its Win32 handle.
            return System.Windows.Forms.Screen.FromHandle(
                (new WindowInteropHelper(window)).Handle);
        }

        /// <summary>
        /// 物理スクリーン情報を取得する。
        /// </summary>
        /// <param name="form">ウィンドウ</param>
        /// <returns>物理ディスプレイの情報</returns>
        public static System.Windows.Forms.Screen GetCurrentScreen(System.Windows.Forms.Form form)
        {
            return System.Windows.Forms.Screen.FromHandle(form.Handle);
        }

        /// <summary>
        /// 物理ディスプレイ情報を取得する。
        /// </summary>
        /// <param name="handle">IntPtr</param>
        /// <returns>物理ディスプレイの情報</returns>
        public static System.Windows.Forms.Screen GetCurrentScreen(IntPtr handle)
        {
            return System.Windows.Forms.Screen.FromHandle(handle);
        }

        /// <summary>
        /// 画面表示倍率を取得する。
        /// </summary>
        /// <returns>画面表示倍率</returns>
        public static double GetZoomRatio()
        {
            // Falls back to 1 when there is no main window to measure.
            double ret = 1; ;

            if (Application.Current.MainWindow == null)
            {
                return ret;
            }

            var interopHelper = new WindowInteropHelper(Application.Current.MainWindow);
            // 96 dpi is the 100% baseline, so 144 dpi gives 1.5. Only the horizontal DPI of the
            // main window's surface is used.
            ret = Graphics.FromHwnd(interopHelper.Handle).DpiX / 96;

            return ret;
        }

        /// <summary>
        /// ウィンドウで別スレッド実行中のイベント処理を実行させる
        /// 
        /// System.Windows.Threading.Dispatcher クラスを使い、
        /// 特定の処理の間だけUIの応答性を向上させる。
        /// </summary>
        public static void DoEvents()
        {
            // The nested frame runs the dispatcher loop until ExitFrames, queued at Background
            // priority, sets Continue to false. Work queued at higher priorities, such as input
            // and rendering, is processed before that happens.
            DispatcherFrame f = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new DispatcherOperationCallback(ExitFrames), f);
            Dispatcher.PushFrame(f);
        }

        /// <summary>
        /// Ends the nested frame. It returns null only because the callback delegate requires an
        /// object result.
        /// </summary>
        public static Object ExitFrames(Object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }

        /// <summary>
        /// 論理ツリーを探査する。
        /// </summary>
        /// <param name="target">探査対象のルート</param>
        /// <param name="action">対象にすでくる</param>
        public static void OperateLogicalChildren(System.Windows.DependencyObject target, System.Action<System.Windows.DependencyObject> action)
        {
            // Walks the tree pre-order and depth-first: the action runs on a node before its
            // logical children. Children that are not DependencyObjects, such as plain string
            // content, are skipped.
            action(target);
            foreach (var child in System.Windows.LogicalTreeHelper.GetChildren(target))
            {
                if (child is System.Windows.DependencyObject)
                {
                    OperateLogicalChildren(child as System.Windows.DependencyObject, action);
                }
            }
        }

        /// <summary>
        /// 対象すべて使用無効にする。
        /// </summary>
        /// <param name="target">コントロール</param>
        public static void disableAllControl(System.Windows.DependencyObject target)
        {
            Utility.OperateLogicalChildren(target, disableControl);
        }

        /// <summary>
        /// 対象を使用無効にする。
        /// </summary>
        /// <param name="target">コントロール</param>
        public static void disableControl(System.Windows.DependencyObject target)
        {
            // Only UIElements have IsEnabled; other logical-tree nodes are left untouched.
            if (target is UIElement)
            {
                (target as UIElement).IsEnabled = false;
            }
        }
        /// <summary>
        /// 対象をすべて使用有効にする。
        /// </summary>
        /// <param name="target">コントロール</param>
        public static void enableAllControl(System.Windows.DependencyObject target)
        {
            Utility.OperateLogicalChildren(target, enableControl);
        }

        /// <summary>
        /// 対象を使用有効にする。
        /// </summary>
        /// <param name="target">コントロール</param>
        public static void enableControl(System.Windows.DependencyObject target)
        {
            // Mirrors disableControl; non-UIElement nodes are skipped.
            if (target is UIElement)
            {
                (target as UIElement).IsEnabled = true;
            }
        }

        #region IsValidString

        /// <summary>
        /// 不正文字のチェック
        /// </summary>
        /// <param name="s">検査文字</param>
        /// <param name="prohibition">不正文字</param>
        /// <returns>
        ///	不正文字が含まれていない
        ///    → true   
        /// </returns>
        public static bool IsValidString(string s, string prohibition)
        {
            // Null or empty input passes, and so does an empty prohibition set. Otherwise a single
            // forbidden character found in s fails the check: s a/b with prohibition \/: returns
            // false.
            if (s == null || s.Length < 1)
            {
                return true;
            }

            if (prohibition == null || prohibition.Length < 1)
            {
                return true;
            }

            foreach (char ch in prohibition.ToCharArray())
            {
                if (s.IndexOf(ch) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Web URLから画像を取得する。
        /// </summary>
        /// <param name="id">画像ID</param>
        /// <param name="cookie">クッキー</param>
        /// <returns>画像</returns>
        public static Bitmap GetWebImage(string id, string cookie)
        {
            WebClient wc = new WebClient();

            try
            {
                System.Text.StringBuilder sbURL = new System.Text.StringBuilder();

                // The request URL is the server address followed by file/?id=<id>&type=4, with id
                // appended as given.
                sbURL.Append(OkuLinkSettings.ServerAddress());
                sbURL.Append("file/?");
                sbURL.Append("id=");
                sbURL.Append(id);
                sbURL.Append("&type=4");
                LOGGER.Debug(string.Format("画像取得URL：{0}", sbURL.ToString()));

                // The caller's cookie string is sent unchanged as the Cookie header.
                wc.Headers[HttpRequestHeader.Cookie] = cookie;

                using (Stream ms = wc.OpenRead(sbURL.ToString()))
                using (System.Drawing.Bitmap tmp = new System.Drawing.Bitmap(ms))
                {
                    // Copying into a new Bitmap detaches the result from the response stream,
                    // which the using blocks close before returning.
                    return new System.Drawing.Bitmap(tmp);
                }
            }
            catch (Exception e)
            {
                // A failure is logged with the image id and rethrown; the finally block disposes
                // the WebClient on both the success and failure paths.
                LOGGER.Error(string.Format("Webから画像の取得が失敗しました。画像ID：[{0}]", id), e);
                throw e;
            }
            finally
            {
                wc.Dispose();
            }
        }


        /// <summary>
        /// GUIDを取得する。
        /// </summary>
        /// <param name="isHasHyphen">ハイフンはあるか</param>
        /// <returns>GUID文字列</returns>
        public static string GetGuid(bool isHasHyphen)
        {
            Guid guid = Guid.NewGuid();

            if (isHasHyphen)
            {
                return guid.ToString();
            }
            else
            {
                // The N format gives 32 hex digits without hyphens, while ToString() gives the
                // 36-character hyphenated form.
                return guid.ToString("N");
            }
        }

    }
}
