/*
 * Drives an external screen-mirroring command-line tool to list electronic whiteboards, read one
 * board's state, and start or end projection to it, and calls a web API to read and update the
 * class name kept per board. The mirroring entry points first make sure a process named
 * start_mirror950 is running, launching start_mirror950.exe if it is not. They then run mirror950
 * through the command interpreter with one flag (-l, -i, -s or -e) and parse what it prints.
 * Parsing the board list rebuilds the shared static _deviceNameList, which maps each access point
 * ID to its device name. Failures of the mirroring commands come back as null, empty strings,
 * false or modal message windows.
 */
using System;
using System.Collections.Generic;

namespace DaldeZa.Logic
{
    /// <summary>
    /// 電子黒板画面投影の処理ロジック
    /// </summary>
    class DigitalBoardMirroringLogic
    {
        // AccessPointIDごとのDeviceName
        public static Dictionary<string, string> _deviceNameList = new Dictionary<string, string>();

        /// <summary>投影コマンドのパス</summary>
        private static string FURUNO_DIR = Properties.Settings.Default.DigitalBoardMirrorAppDir + "mirror950";

        /// <summary>
        /// 投影先の電子黒板のAccessPintIDの一覧を返す。
        /// </summary>
        /// <returns>
        /// AccessPointIDの一覧(null:なし)。
        /// ※null投影先がない場合はnullを返す。
        /// <remarks>取得エラー時はメッセージWindowを表示して、null</remarks>
        /// </returns>
        public static string[] GetDigitalBoardAccessPoint()
        {
            // Every mirror950 command needs the helper process. If none with that name exists it
            // is launched; a failed launch has already shown a window, so this call just returns
            // null. A successful launch returns as soon as the process starts, without waiting for
            // the helper to become ready.
            if (System.Diagnostics.Process.GetProcessesByName("start_mirror950").Length < 1)
                if (!ExcecuteStart950Exe()) return null;

            // 電子黒板一覧文字列の取得
            var digitalBoardList = "";
            // Gets the command output with its final CRLF removed, or null if the command could
            // not be run; the empty string set above is always overwritten.
            digitalBoardList = GetDigitalBoardList();
            // Null or empty output means the list could not be read, reported as null. A list with
            // no boards is reported differently, as an empty array.
            if (string.IsNullOrEmpty(digitalBoardList))
            {
                new DaldeZa.OriginalWindow.MessageWindow("電子黒板の情報を取得できませんでした。").ShowDialog();
                return null;
            }

            // 投影先電子黒板がない場合
            if (digitalBoardList.ToLower().Contains("none")) return new string[] { };

            // AccessPintIDのみを取り出し
            List<string> result = GetAccessPointID(digitalBoardList);
            // GetAccessPointID gives null as soon as any one entry is malformed, so a single bad
            // entry fails the whole list instead of being skipped.
            if (result == null)
            {
                new DaldeZa.OriginalWindow.MessageWindow("電子黒板の情報を取得できませんでした。").ShowDialog();
                return null;
            }

            // The IDs arrive already sorted by GetAccessPointID, and the same IDs are the keys of
            // _deviceNameList.
            return result.ToArray();
        }

        /// <summary>
        /// 指定のIPアドレスの電子黒板に投影を開始する。
        /// </summary>
        /// <param name="ipaddress">投影先の電子黒板のAccessPintID(IPアドレス)</param>
        /// <returns>
        /// ok:成功
        /// fail_start_mirror950:start_mirror950.exeのエラー
        /// 4:投影可能台数オーバー
        /// faileToMirror:電子黒板への投影に失敗
        /// other:取得した電子黒板の状態（1:both,2:receiving,3:initializing,4:full,5:error)
        /// </returns>
        public static string StartMirroring(string ipaddress)
        {
            // Trace of the results: a state starting with "4:" returns "4:". Any other state that
            // is not "ready" (case ignored) is returned lowercased, so "Receiving" gives
            // "receiving" and an empty state gives "". Only "ready" goes on to the start command,
            // which gives "ok" or "faileToMirror". A helper that cannot be launched gives
            // "fail_start_mirror950".
            if (System.Diagnostics.Process.GetProcessesByName("start_mirror950").Length < 1)
                if (!ExcecuteStart950Exe()) return "fail_start_mirror950";

            // 投影装置の状態取得
            var deviceState = GetDigitalBoardState(ipaddress);
            if (deviceState == null) return ""; //情報の取得に失敗

            // 電子黒板状態が"4:"の場合
            if (deviceState.IndexOf("4:") == 0) return "4:";

            // 電子黒板が利用可能な状態出ない場合
            if (deviceState.ToLower() != "ready") return deviceState.ToLower();

            // 電子黒板への投影処理実行
            if (!StartMirroringToDigitalBoard(ipaddress)) return "faileToMirror";

            // 終了
            return "ok";
        }

        /// <summary>
        /// 指定の電子黒板の投影を終了する。
        /// </summary>
        /// <param name="ipaddress">投影先の電子黒板のAccessPintID(IPアドレス)</param>
        public static void EndMirroring(string ipaddress)
        {
            // If the helper cannot be launched the method returns silently, with nothing logged
            // here. A successful end command records a usage log entry with the current tick
            // count.
            if (System.Diagnostics.Process.GetProcessesByName("start_mirror950").Length < 1)
                if (!ExcecuteStart950Exe()) return;

            // 電子黒板への投影処理実行
            if (EndMirroringToDigitalBoard(ipaddress))
            {
                // 電子黒板投影終了のログを登録
                Common.Util.GarroniaLogLogic.saveUseOkuLinkFunctionLog("digitalBoard04", System.DateTime.Now.Ticks, 0);
            }
            else
            {
                // The returned state is discarded; the call only makes the tool's output for this
                // board appear in the log after a failed end command.
                GetDigitalBoardState(ipaddress);
            }
        }

        /// <summary>
        /// start_mirror950.exeの起動処理
        /// </summary>
        /// <returns>成否(true:成功)</returns>
        private static bool ExcecuteStart950Exe()
        {
            // Launches the helper with no window and no redirected streams, and returns true as
            // soon as Start succeeds, without waiting for the process or checking that it keeps
            // running. The Process object is not kept, so later calls find the helper only by its
            // process name.
            Common.Util.LogUtil.getLogger().Info("start_mirror950.exeの起動処理_開始");
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                // The configured directory is joined without inserting a separator, so the setting
                // must end with one.
                p.StartInfo.FileName = Properties.Settings.Default.DigitalBoardMirrorAppDir + "start_mirror950.exe";
                // With shell execute off, the file is started directly as an executable and
                // CreateNoWindow takes effect.
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = false;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                return true;
            }
            catch (Exception e)
            {
                // Any launch failure, such as a missing file, is logged, and a modal window blocks
                // until the user closes it before false is returned.
                Common.Util.LogUtil.getLogger().Error("start_mirror950.exeの起動に失敗", e);
                new DaldeZa.OriginalWindow.MessageWindow("画面投影機能が起動出来ませんでした。画面投影機能が使えません。").ShowDialog();
                return false;
            }
            finally
            {
                // Runs on both success and failure, so every start log line is paired with an end
                // line.
                Common.Util.LogUtil.getLogger().Info("start_mirror950.exeの起動処理_終了");
            }
        }

        /// <summary>
        /// 電子黒板一覧の取得
        /// </summary>
        private static string GetDigitalBoardList()
        {
            // "/c" makes the command interpreter run mirror950 with -l and then exit, so the
            // process ends once the listing has been printed.
            string arg = "/c " + FURUNO_DIR + " -l";
            Common.Util.LogUtil.getLogger().Info("電子黒板の一覧取得処理_開始 { " + arg + " }");
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                // ComSpec names the command interpreter. If it is unset, FileName is null, Start
                // throws, and the catch below returns null.
                p.StartInfo.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Arguments = arg;
                p.Start();

                // 出力結果取得
                string msg = p.StandardOutput.ReadToEnd();

                // Standard output is read to its end before waiting, so the child cannot block on
                // a full pipe while this thread waits for it to exit.
                p.WaitForExit();
                p.Close();

                // 末尾の改行コード削除したものを戻り値に
                if (msg != null && msg.EndsWith("\r\n"))
                {
                    // Removes only the last CRLF: "a;b;\r\n" becomes "a;b;", while output ending
                    // in two CRLFs keeps the first one.
                    msg = msg.Remove(msg.LastIndexOf("\r\n"));
                }

                Common.Util.LogUtil.getLogger().Info("コマンド実行結果： { " + (msg ?? "null") + " }");
                // Empty output is returned as an empty string, which the caller treats as failure.
                return msg;
            }
            catch (Exception e)
            {
                // Any exception, including a failure to start the interpreter, is logged and
                // reported as null.
                Common.Util.LogUtil.getLogger().Error("予期せぬエラーが発生しました。", e);
                return null;
            }
            finally
            {
                Common.Util.LogUtil.getLogger().Info("電子黒板の一覧取得処理_終了 { " + arg + " }");

            }
        }

        /// <summary>
        /// 指定の電子黒板の状態の取得
        /// </summary>
        /// <param name="ipaddress">電子黒板のAccessPintID(IPアドレス)</param>
        private static string GetDigitalBoardState(string ipaddress)
        {
            // IDs that fail the digit-and-dot check never reach the command line. For them an
            // empty state is returned and nothing is run.
            if (!IsValidAccessPointID(ipaddress)) return "";
            // -i asks the tool for the state of one board, and the state is what the tool prints
            // for it.
            string arg = "/c " + FURUNO_DIR + " -i " + ipaddress;
            Common.Util.LogUtil.getLogger().Info("電子黒板の状態取得処理_開始 { " + arg + " }");
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Arguments = arg;
                p.Start();

                // 出力結果取得
                string msg = p.StandardOutput.ReadToEnd();

                p.WaitForExit();
                p.Close();
                // 末尾の改行コード削除したものを戻り値に
                if (msg != null && msg.EndsWith("\r\n"))
                {
                    msg = msg.Remove(msg.LastIndexOf("\r\n"));
                }

                Common.Util.LogUtil.getLogger().Info("コマンド実行結果： { " + (msg ?? "null") + " }");
                // Null output becomes an empty string, so callers only ever get a string from this
                // method.
                return msg ?? "";
            }
            catch (Exception e)
            {
                Common.Util.LogUtil.getLogger().Error("予期せぬエラーが発生しました。", e);
                // Errors also give an empty string, which StartMirroring returns unchanged because
                // it is not "ready".
                return "";
            }
            finally
            {
                Common.Util.LogUtil.getLogger().Info("電子黒板の状態取得処理_終了 { " + arg + " }");
            }
        }

        /// <summary>
        /// 指定の電子黒板に投影開始
        /// </summary>
        /// <param name="ipaddress">電子黒板のAccessPintID(IPアドレス)</param>
        private static bool StartMirroringToDigitalBoard(string ipaddress)
        {
            // Rejects the ID before building the command, so nothing can be added to the command
            // line through this parameter.
            if (!IsValidAccessPointID(ipaddress)) return false;
            // -s takes the board ID followed by a fixed "0" argument.
            string arg = "/c " + FURUNO_DIR + " -s " + ipaddress + " 0";
            Common.Util.LogUtil.getLogger().Info("電子黒板の投影開始処理_開始 { " + arg + " }");
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Arguments = arg;
                p.Start();

                // 出力結果取得
                string msg = p.StandardOutput.ReadToEnd();

                p.WaitForExit();
                p.Close();
                // 末尾の改行コード削除したものを戻り値に
                if (msg != null && msg.EndsWith("\r\n"))
                {
                    msg = msg.Remove(msg.LastIndexOf("\r\n"));
                }

                Common.Util.LogUtil.getLogger().Info("コマンド実行結果： { " + (msg ?? "null") + " }");
                // Success is any output that begins with "ok" in any case: "OK started" passes,
                // while empty output or text with "ok" later in it fails.
                return msg != null && msg.ToLower().StartsWith("ok");
            }
            catch (Exception e)
            {
                // A failure to run the command counts as a failed start, the same as output that
                // does not begin with "ok".
                Common.Util.LogUtil.getLogger().Error("予期せぬエラーが発生しました。", e);
                return false;
            }
            finally
            {
                Common.Util.LogUtil.getLogger().Info("電子黒板の投影開始処理_終了 { " + arg + " }");
            }
        }

        /// <summary>
        /// 指定の電子黒板の投影終了
        /// </summary>
        /// <param name="ipaddress">電子黒板のAccessPintID(IPアドレス)</param>
        public static bool EndMirroringToDigitalBoard(string ipaddress)
        {
            // Public so it can be called directly without the helper check that EndMirroring
            // performs first.
            if (!IsValidAccessPointID(ipaddress)) return false;
            // -e ends projection to the given board.
            string arg = "/c " + FURUNO_DIR + " -e " + ipaddress;
            Common.Util.LogUtil.getLogger().Info("電子黒板の投影終了処理_開始 { " + arg + " }");
            try
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Arguments = arg;
                p.Start();

                // 出力結果取得
                string msg = p.StandardOutput.ReadToEnd();

                p.WaitForExit();
                p.Close();
                // 末尾の改行コード削除したものを戻り値に
                if (msg != null && msg.EndsWith("\r\n"))
                {
                    msg = msg.Remove(msg.LastIndexOf("\r\n"));
                }
                Common.Util.LogUtil.getLogger().Info("コマンド実行結果： { " + (msg ?? "null") + " }");
                // The same "ok"-prefix rule as for starting decides success.
                return msg != null && msg.ToLower().StartsWith("ok");
            }
            catch (Exception e)
            {
                Common.Util.LogUtil.getLogger().Error("予期せぬエラーが発生しました。", e);
                return false;
            }
            finally
            {
                Common.Util.LogUtil.getLogger().Info("電子黒板の投影終了処理_終了 { " + arg + " }");
            }
        }

        /// <summary>
        /// コマンドに渡すAccessPintIDが数字と"."のみで構成されているかを判定する
        /// </summary>
        /// <param name="ipaddress">電子黒板のAccessPintID(IPアドレス)</param>
        /// <returns>true：使用可, false：使用不可</returns>
        private static bool IsValidAccessPointID(string ipaddress)
        {
            // Null or empty IDs are invalid, so none of the commands is ever built with a missing
            // ID.
            if (string.IsNullOrEmpty(ipaddress)) return false;
            foreach (char c in ipaddress)
            {
                // Only ASCII digits and dots pass. "123.45" is accepted, but " 123" with a space
                // or "1-2" is rejected. Neither the number nor the length of the parts is checked,
                // so ".." also passes.
                if (!(c >= '0' && c <= '9') && c != '.') return false;
            }
            return true;
        }

        /// <summary>
        /// 指定の検索結果文字列からAccessPintIDの一覧だけ戻します。
        /// </summary>
        /// <param name="cmndResult">検索結果文字列</param>
        /// <returns></returns>
        private static List<string> GetAccessPointID(string cmndResult)
        {
            // Any exception during parsing makes the whole result null.
            try
            {
                List<string> result = new List<string>();
                // The shared map is replaced before anything else, even for null input. After a
                // failed parse it holds only the entries added before the failure.
                _deviceNameList = new Dictionary<string, string>();
                if (cmndResult == null) return null;
                // Entries are separated by ";" and fields within an entry by ","; for example
                // "A.B.C.D,name,state;" gives one entry plus an empty trailing item.
                var resultArray = cmndResult.Split(';');
                foreach (var item in resultArray)
                {
                    // Skips empty items, such as the one after a trailing ";".
                    if (string.IsNullOrEmpty(item)) continue;
                    //<AccessPintID>,<DeviceName>,<status>
                    if (item.Split(',').Length < 3) return null;
                    // IDs are collected only when this flag is "1". Otherwise each well-formed
                    // entry is passed over and the result is an empty list, which the caller
                    // returns as an empty array.
                    if (App.digitalBardUseFlg == "1")
                    {
                        //AccessPintIDとDeviceNameを返す
                        string accessPointID = item.Split(',')[0].Trim();
                        // The ID must split into exactly four dot-separated parts, so "A.B.C"
                        // makes the whole parse return null.
                        if (accessPointID.Split('.').Length != 4) return null;    //IPｱﾄﾞﾚｽの桁数チェック
                        result.Add(accessPointID);
                        // Dictionary.Add throws on a duplicate ID, so a listing that names the
                        // same board twice ends up as null through the catch.
                        _deviceNameList.Add(accessPointID, item.Split(',')[1].Trim());
                    }
                }
                // Default string order, not numeric: an ID ending ".10" sorts before one ending
                // ".2" when the parts before them are the same.
                result.Sort();

                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 設置クラス名の取得
        /// </summary>
        /// <param name="userID">ログインユーザID</param>
        /// <param name="configValue">１マスタ設定値</param>
        /// <returns>取得した設定値（結果）</returns>
        /// <remarks>
        /// 取得エラー時またはオフライン時は、空の結果を返します。
        /// </remarks>
        public static DaldeZa.Dto.DigitalBoardClassNameListDto GetDigitalBoardClassName(string userID, string configValue)
        {
            // Starts from an empty DTO so the method can return an object even when no request is
            // made.
            Common.Util.LogUtil.getLogger().Info("電子黒板設置クラス名取得処理_開始");
            var dto = new DaldeZa.Dto.DigitalBoardClassNameListDto();
            try
            {
                // When the network is reported unavailable, no request is made and the empty DTO
                // is returned.
                if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    // WEBのAPIを使用
                    string url = Common.Logic.GarroniaWebUrlUtil.createGetDigitalBoardClassNameUrl(userID, configValue);
                    Common.Util.LogUtil.getLogger().Info("呼出URL： { " + (url ?? "null") + " }");
                    string result = Common.Util.WebRequestUtil.callWeb(url, null);
                    // The whole response body is parsed as the class-name list DTO.
                    dto = Newtonsoft.Json.JsonConvert.DeserializeObject<DaldeZa.Dto.DigitalBoardClassNameListDto>(result);
                }
                // Null results and returnCode "1" are both replaced by a fresh empty DTO, so every
                // path that reaches a return gives a non-null object.
                if (dto == null || dto.returnCode == "1")
                    dto = new DaldeZa.Dto.DigitalBoardClassNameListDto();

                return dto;
            }
            catch (Common.Ex.WebRequestException e)
            {
                // Only WebRequestException is treated as being offline. Other exceptions, such as
                // a JSON parse error, propagate to the caller after the finally block logs.
                Common.Util.LogUtil.getLogger().Warn("Webアクセスでエラーが発生したため、オフラインと判断し、処理をスキップします。", e);
                return new DaldeZa.Dto.DigitalBoardClassNameListDto();
            }
            finally
            {
                Common.Util.LogUtil.getLogger().Info("電子黒板設置クラス名取得処理_終了");
            }

        }

        /// <summary>
        /// 設置クラス名を更新
        /// </summary>
        /// <param name="userID">ログインユーザID</param>
        /// <param name="configValue">１マスタ設定値</param>
        /// <param name="accessPointID">電子黒板のIPアドレス</param>
        /// <returns>成否(true:成功)</returns>
        public static bool UpdateDigitalBoardClassName(string userID, string configValue, string accessPointID, string className)
        {
            // Before the request, the result is only as good as the returnCode of a newly built
            // ReturnCodeDto.
            Common.Util.LogUtil.getLogger().Info("電子黒板設置クラス名登録処理_開始");
            var dto = new DaldeZa.Dto.ReturnCodeDto();
            try
            {
                if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    // WEBのAPIを使用
                    string url = Common.Logic.GarroniaWebUrlUtil.createUpdateDigitalBoardClassNameUrl(userID, configValue, accessPointID, System.Web.HttpUtility.UrlEncode(className));
                    // Only the class name is URL-encoded when the URL is built; the user ID,
                    // config value and access point ID are passed as they are.
                    Common.Util.LogUtil.getLogger().Info("呼出URL： { " + (url ?? "null") + " }");
                    string result = Common.Util.WebRequestUtil.callWeb(url, null);
                    dto = Newtonsoft.Json.JsonConvert.DeserializeObject<DaldeZa.Dto.ReturnCodeDto>(result);
                }
                // Only a null DTO or returnCode "1" counts as failure. Any other code, including a
                // missing one, returns true.
                if (dto == null || dto.returnCode == "1") return false;

                return true;
            }
            catch (Common.Ex.WebRequestException e)
            {
                // A web access error is reported as false, the same result as returnCode "1".
                Common.Util.LogUtil.getLogger().Warn("Webアクセスでエラーが発生したため、オフラインと判断し、処理をスキップします。", e);
                return false;
            }
            finally
            {
                Common.Util.LogUtil.getLogger().Info("電子黒板設置クラス名登録処理_終了");
            }
        }
    }
}
