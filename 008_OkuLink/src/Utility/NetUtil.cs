/*
 * Wraps single HTTP calls to three endpoints: OkuLinkSettings.ServerAddress(),
 * RemoteServerAddress(), and a local service at localhost on WebServicePort(). Each method builds
 * a URL and creates a WebClient with JSON Content-Type/Accept headers, UTF-8 encoding and usually
 * a user agent. It then makes one GET (DownloadString) or POST (UploadString) and disposes the
 * client in finally. Exceptions raised inside the try are logged and swallowed everywhere except
 * RequestServer. Callers then get an empty list, a default object, a path or nothing. Only the
 * remote-address calls set the system proxy.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace OkuLink.Utility
{
    class NetUtil
    {

        /// <summary>
        /// The logger is named after the declaring type, found through reflection when the type is
        /// initialized.
        /// </summary>
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region コンテンツ情報をサーバーに反映

        /// <summary>
        /// geckoからの呼び出し用
        /// 状態変更をサーバに伝える
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="path"></param>
        public static void SaveContentsTableData(string id, string type, string path, string userAgent)
        {
            //初期値はfalse（同期する）
            SaveContentsTableData(id, type, path, false, userAgent);
        }

        /// <summary>
        /// 状態変更をサーバに伝える
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <param name="path"></param>
        /// <param name="noSync"></param>
        public static void SaveContentsTableData(string id, string type, string path, bool noSync, string userAgent)
        {
            // POSTs id, type, path and noSync as a JSON body built by JsonContentsData. The
            // server's reply is only logged and not returned, so callers cannot tell success from
            // failure.
            WebClient client = new WebClient();
            try
            {
                // JSONに変換
                JsonContentsData json = new JsonContentsData(id, type, path, noSync);

                // The path is appended directly, so ServerAddress() must end with a separator for
                // the URL to be well formed.
                string url = OkuLinkSettings.ServerAddress() + "file/saveContentsTableData";

                string param = JsonConvert.SerializeObject(json);

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                // WebClient.Encoding applies both to the body sent by UploadString and to decoding
                // the reply text.
                client.Encoding = Encoding.UTF8;

                LOGGER.Debug("コンテンツ保存処理開始");
                // UploadString sends a POST. A non-success HTTP status raises a WebException,
                // which the catch below logs.
                string response = client.UploadString(new Uri(url), param);
                LOGGER.Debug(String.Format("コンテンツ保存処理結果:[{0}]", response));

                LOGGER.Debug("コンテンツ保存処理終了");
            }
            catch (Exception e)
            {
                // Failures in building the JSON, resolving the address or the request itself all
                // end here. The method then returns normally.
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// Flashコンテンツデータ一覧を取得する
        /// </summary>
        /// <param name="selectedGradeId"></param>
        /// <param name="subjectCode"></param>
        /// <param name="middleChapterId"></param>
        /// <param name="currentFiscalyear"></param>
        /// <param name="userAgent"></param>
        /// <returns></returns>
        public static List<JsonFlashContentsData> GetFlashContent(string selectedGradeId, List<string> subjectCode, string middleChapterId, string currentFiscalyear, string userAgent)
        {
            // The list starts empty and is returned even after a failure, so an error reaches the
            // caller as an empty list.
            List<JsonFlashContentsData> jsonFlashContentsDataList = new List<JsonFlashContentsData>();
            //DownLoad WebClient
            WebClient client = new WebClient();
            // Remote-server requests use the system proxy; the ServerAddress() and localhost calls
            // keep WebClient's default proxy.
            client.Proxy = WebRequest.GetSystemWebProxy();
            try
            {
                string serverAddress = OkuLinkSettings.RemoteServerAddress();
                // Subject codes are joined with commas into one query value; for example,
                // ["01","02"] gives subjectCode=01,02. Every value is concatenated into the URL as
                // given.
                string subjectCodeResult = String.Join(",", subjectCode);
                string url = serverAddress + "file/flashContents/getFlashContents?" + "selectedGradeId=" + selectedGradeId
                            + "&subjectCode=" + subjectCodeResult + "&middleChapterId=" + middleChapterId + "&currentFiscalyear=" + currentFiscalyear;
                string postParam = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                client.Encoding = Encoding.UTF8;

                // A GET request whose reply must be a JSON array. Each element is copied into a
                // new instance with the ten listed properties, so any other property stays at its
                // default.
                string resJson = client.DownloadString(new Uri(url));
                var jsonFlashDataArray = JsonConvert.DeserializeObject<JsonFlashContentsData[]>(resJson);
                // A reply of JSON null makes this loop throw; the catch logs it and the
                // still-empty list is returned. A null element stops the copy there and keeps the
                // items already added.
                foreach (JsonFlashContentsData flashContentsData in jsonFlashDataArray)
                {
                    jsonFlashContentsDataList.Add(new JsonFlashContentsData
                    {
                        flashContentId = flashContentsData.flashContentId,
                        showOrder = flashContentsData.showOrder,
                        thumbnailFilePath = flashContentsData.thumbnailFilePath,
                        htmlFilePath = flashContentsData.htmlFilePath,
                        zipFileName = flashContentsData.zipFileName,
                        contentName = flashContentsData.contentName,
                        gradeId = flashContentsData.gradeId,
                        subjectCode = flashContentsData.subjectCode,
                        middleChapterId = flashContentsData.middleChapterId,
                        middleChapterNameForShow = flashContentsData.middleChapterNameForShow
                    });
                }
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
            return jsonFlashContentsDataList;
        }

        /// <summary>
        /// Flashコンテンツデータを保存
        /// </summary>
        /// <param name="flashContentId"></param>
        /// <param name="zipFileName"></param>
        /// <param name="localContentsRoot"></param>
        /// <param name="userAgent"></param>
        public static void SaveFlashContent(string flashContentId, string zipFileName, string localContentsRoot, string userAgent)
        {
            //DownLoad WebClient
            WebClient client = new WebClient();
            client.Proxy = WebRequest.GetSystemWebProxy();
            try
            {
                // The three values travel in the query string of a GET. The reply is read but not
                // used, and failures are only logged.
                string serverAddress = OkuLinkSettings.RemoteServerAddress();
                string url = serverAddress + "file/flashContents/saveFlashContent?" + "flashContentId=" + flashContentId
                                + "&" + "zipFileName=" + zipFileName + "&" + "localContentsRoot=" + localContentsRoot;
                string postParam = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                client.Encoding = Encoding.UTF8;

                string resJson = client.DownloadString(new Uri(url));
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// 教科一覧を表示
        /// </summary>
        /// <param name="schoolCode"></param>
        /// <param name="selectedGradeId"></param>
        /// <param name="userAgent"></param>
        /// <returns></returns>
        public static List<JsonSubjectData> GetSubjectData(string schoolCode, string selectedGradeId, string userAgent)
        {
            // Follows the same pattern as GetFlashContent: an empty list on any failure, and five
            // properties copied per element.
            List<JsonSubjectData> jsonSubjectDataList = new List<JsonSubjectData>();
            //Download WebClient
            WebClient client = new WebClient();
            client.Proxy = WebRequest.GetSystemWebProxy();
            try
            {
                string serverAddress = OkuLinkSettings.RemoteServerAddress();
                // For example, schoolCode "S1" and selectedGradeId "3" append
                // getSubjectList?schoolCode=S1&selectedGradeId=3 to the remote address.
                string url = serverAddress + "file/flashContents/getSubjectList?" + "schoolCode=" + schoolCode + "&" + "selectedGradeId=" + selectedGradeId;
                string postParam = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                client.Encoding = Encoding.UTF8;

                string resJson = client.DownloadString(new Uri(url));
                var jsonSubjectListDataArray = JsonConvert.DeserializeObject<JsonSubjectData[]>(resJson);
                foreach (JsonSubjectData jsonSubjectData in jsonSubjectListDataArray)
                {
                    jsonSubjectDataList.Add(new JsonSubjectData
                    {
                        gradeId = jsonSubjectData.gradeId,
                        subjectCode = jsonSubjectData.subjectCode,
                        subjectName = jsonSubjectData.subjectName,
                        subjectNameKana = jsonSubjectData.subjectNameKana,
                        subjectColor = jsonSubjectData.subjectColor
                    });
                }
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
            return jsonSubjectDataList;
        }

        /// <summary>
        /// 学年一覧を取得
        /// </summary>
        /// <param name="schoolCode"></param>
        /// <param name="userAgent"></param>
        /// <returns></returns>
        public static List<JsonGradeData> GetGradeData(string schoolCode, string userAgent)
        {
            // Returned empty when the request or parsing fails.
            List<JsonGradeData> jsonGradeDataList = new List<JsonGradeData>();
            //DownLoad WebClient
            WebClient client = new WebClient();
            client.Proxy = WebRequest.GetSystemWebProxy();
            try
            {
                string serverAddress = OkuLinkSettings.RemoteServerAddress();
                string url = serverAddress + "file/flashContents/getGradeList?" + "schoolCode=" + schoolCode;
                string postParam = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                client.Encoding = Encoding.UTF8;

                string resJson = client.DownloadString(new Uri(url));
                var jsonGradeListDataArray = JsonConvert.DeserializeObject<JsonGradeData[]>(resJson);
                foreach (JsonGradeData jsonGradeData in jsonGradeListDataArray)
                {
                    // Only gradeId, schoolCategory and grade are copied, in the same order as the
                    // reply.
                    jsonGradeDataList.Add(new JsonGradeData
                    {
                        gradeId = jsonGradeData.gradeId,
                        schoolCategory = jsonGradeData.schoolCategory,
                        grade = jsonGradeData.grade
                    });
                }
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
            return jsonGradeDataList;
        }

        /// <summary>
        /// 中単元一覧表示
        /// </summary>
        /// <param name="subjectCode"></param>
        /// <param name="gradeId"></param>
        /// <param name="schoolCode"></param>
        /// <param name="currentFiscalyear"></param>
        /// <param name="userAgent"></param>
        /// <returns></returns>
        public static List<JsonMiddleChapter> GetMiddleChapter(List<string> subjectCode, string gradeId, string schoolCode, string currentFiscalyear, string userAgent)
        {
            // Returned empty when the request or parsing fails.
            List<JsonMiddleChapter> jsonMiddleChapterList = new List<JsonMiddleChapter>();
            // DownLoad WebClient
            WebClient client = new WebClient();
            client.Proxy = WebRequest.GetSystemWebProxy();
            try
            {
                string serverAddress = OkuLinkSettings.RemoteServerAddress();
                // Subject codes are joined exactly as in GetFlashContent, so several codes travel
                // as one comma-separated value.
                string subjectCodeResult = String.Join(",", subjectCode);
                string url = serverAddress + "file/flashContents/getMiddleChapterList?" + "subjectCode=" + subjectCodeResult
                             + "&" + "selectedGradeId=" + gradeId + "&" + "schoolCode=" + schoolCode + "&" + "currentFiscalyear=" + currentFiscalyear;
                string postParam = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                client.Encoding = Encoding.UTF8;

                string resJson = client.DownloadString(new Uri(url));
                var jsonMiddleChapterArray = JsonConvert.DeserializeObject<JsonMiddleChapter[]>(resJson);
                foreach (JsonMiddleChapter jsonMiddleChapter in jsonMiddleChapterArray)
                {
                    // Only the id and the display name are copied for each chapter.
                    jsonMiddleChapterList.Add(new JsonMiddleChapter
                    {
                        middleChapterId = jsonMiddleChapter.middleChapterId,
                        middleChapterNameForShow = jsonMiddleChapter.middleChapterNameForShow
                    });
                }
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
            return jsonMiddleChapterList;
        }

        /// <summary>
        /// マーキングロック情報をサーバから取得する
        /// </summary>
        /// <param name="lessonId"></param>
        /// <param name="userAgent"></param>
        /// <returns></returns>
        public static JsonLessonLockInfo GetLessonLockInfo(string lessonId, string userAgent)
        {
            // When the request or parsing fails, this default-constructed object is returned, so
            // callers see the type's default flag values rather than an error.
            JsonLessonLockInfo jsonLessonLockInfo = new JsonLessonLockInfo();
            WebClient client = new WebClient();
            client.Proxy = WebRequest.GetSystemWebProxy();
            try
            {
                string url = OkuLinkSettings.RemoteServerAddress() + "board/editBoard/lessonLockInfoServer?lessonId=" + lessonId;
                string postParam = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                client.Encoding = Encoding.UTF8;

                string resJson = client.DownloadString(new Uri(url));
                var jsonLessonLock = JsonConvert.DeserializeObject<JsonLessonLockInfo>(resJson);

                // Only the five lock flags are copied. A JSON null reply leaves jsonLessonLock
                // null; the first copy then throws, and the default object is returned.
                jsonLessonLockInfo.submissionLockFlag = jsonLessonLock.submissionLockFlag;
                jsonLessonLockInfo.boardEditLockFlag = jsonLessonLock.boardEditLockFlag;
                jsonLessonLockInfo.sendLockFlag = jsonLessonLock.sendLockFlag;
                jsonLessonLockInfo.screenShareLockFlag = jsonLessonLock.screenShareLockFlag;
                jsonLessonLockInfo.printerSendLockFlag = jsonLessonLock.printerSendLockFlag;
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
            return jsonLessonLockInfo;
        }

        /// <summary>
        /// 外字・埋め込みファイルをダウンロード
        /// </summary>
        /// <param name="contentsType"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static String DownloadContents(int contentsType, string id, string licenseCode)
        {
            // 外字・埋め込みファイルのファイルパスを取得する
            string path = FileUtil.getContentsFolderPath(id, contentsType, licenseCode);

            // ファイルが存在する場合
            if (System.IO.File.Exists(path))
            {
                // ファイルがすでに存在している場合なそのまま返す
                return path;
            }

            // Reached only when no file exists at the path. It POSTs an empty body to the local
            // service and returns the same path whatever the outcome, without checking that the
            // file now exists. FileUtil and File.Exists run outside the try, so their exceptions
            // reach the caller.
            WebClient client = new WebClient();
            try
            {
                string baseUri = "http://localhost:" + OkuLinkSettings.WebServicePort();
                if (!baseUri.EndsWith("/"))
                {
                    baseUri = baseUri + "/";
                }

                string url = baseUri + string.Format("contents/{0}/{1}", contentsType, id);

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Encoding = Encoding.UTF8;

                // No user agent is set on this local call, and the reply is ignored.
                client.UploadString(new Uri(url), "");
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }

            return path;
        }

        /// <summary>
        /// 新カード送信の呼び出し
        /// </summary>
        public static void CallNewCardSend()
        {
            WebClient client = new WebClient();
            try
            {
                string baseUri = "http://localhost:" + OkuLinkSettings.WebServicePort();
                if (!baseUri.EndsWith("/"))
                {
                    baseUri = baseUri + "/";
                }

                string url = baseUri + string.Format("getnewcard");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Encoding = Encoding.UTF8;

                client.UploadString(new Uri(url), "");
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
        }

        #endregion

        #region サーバ情報更新

        /// <summary>
        /// 不要コンテンツを削除するサーバのインターフェースに対して実行要求を発行する(暫定処置)
        /// </summary>
        public static void DeleteContentsFile(string userAgent)
        {
            // POSTs an empty body to the batch delete path on ServerAddress(). The reply is
            // discarded and failures are only logged.
            WebClient client = new WebClient();
            try
            {
                string urlBase = OkuLinkSettings.ServerAddress() + "batch/contentsFile/deleteContentsFile";

                string param = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                client.Encoding = Encoding.UTF8;

                client.UploadString(new Uri(urlBase), "");
            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
        }
        
        /// <summary>
        /// 間違えて削除してしまったエラーログを送信するためのメソッド
        /// </summary>
        /// <param name="userAgent"></param>
        public static void UploadErrorLogFile(string userAgent)
        {
            // Sends a GET to the log upload path on ServerAddress(); this method itself sends no
            // file content. The reply is discarded.
            WebClient client = new WebClient();
            try {
                string urlBase = OkuLinkSettings.ServerAddress() + "batch/logFile/uploadLogFile";

                string param = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                client.Encoding = Encoding.UTF8;

                client.DownloadString(new Uri(urlBase));

            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
        }

        

        #endregion

        #region その他

        /// <summary>
        /// サーバ側のログテーブルを閉じる
        /// </summary>
        public static void EndContentUseLog(string userAgent)
        {
            // Sends a GET to log/saveContentUseLog/end on ServerAddress(). The reply is discarded
            // and failures are only logged.
            WebClient client = new WebClient();
            try
            {
                string urlBase = OkuLinkSettings.ServerAddress() + "log/saveContentUseLog/end";

                string param = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                client.Encoding = Encoding.UTF8;

                client.DownloadString(new Uri(urlBase));

            }
            catch (Exception e)
            {
                LOGGER.Error(e.Message, e);
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// サーバアプリからセッション情報を取得する(一旦生存チェックのみにしておく)
        /// </summary>
        /// <param name="url"></param>
        /// <param name="userAgent"></param>
        /// <returns></returns>
        public static string RequestServer(string url, string userAgent)
        {
            // The only method without a catch: a malformed URL, a network failure or a non-success
            // status reaches the caller. finally still disposes the client. On success, the reply
            // body is returned, decoded as UTF-8.
            WebClient client = new WebClient();
            try {
                string param = JsonConvert.SerializeObject("");

                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                client.Headers[HttpRequestHeader.Accept] = "application/json";
                // The User-Agent header is set only for a non-null userAgent; null leaves it
                // unset.
                if (userAgent != null)
                {
                    client.Headers[HttpRequestHeader.UserAgent] = userAgent;
                }
                client.Encoding = Encoding.UTF8;

                return client.DownloadString(new Uri(url));

            }finally {
                client.Dispose();
            }
        }

        #endregion

    }
}
