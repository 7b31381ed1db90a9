using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media;
using log4net;

namespace OkuLink.Utility
{
    /// <summary>
    /// ファイル・フォルダのパスを扱うユーティリティ
    /// </summary>
    public static class FileUtil
    {
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// システムのテンポラリフォルダ（末尾に区切り文字付き。アプリ終了時に削除される）
        /// </summary>
        public static string getSystemTemporaryFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "OkuLink") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// 一時ファイル（サムネイル等）の保存フォルダ
        /// </summary>
        public static string GetTempFolderPath()
        {
            return getSystemTemporaryFolder();
        }

        /// <summary>
        /// コンテンツの保存パス（作業フォルダ/LOCAL_CONTENTS_ROOT/ライセンスコード/oku/種別/ID の絶対パス）。種別のフォルダは作成する
        /// </summary>
        /// <param name="contentsId">コンテンツID（ファイル名）</param>
        /// <param name="contentsType">0:添付 1:デジタル教材(フォルダ) 2:ペイント 3:画像 4:サムネイル 5:動画 6:音声</param>
        /// <param name="licenseCode">ライセンスコード</param>
        public static string getContentsFolderPath(string contentsId, int contentsType, string licenseCode)
        {
            string folder = Directory.GetCurrentDirectory() + "/" + Properties.Resources.LOCAL_CONTENTS_ROOT + licenseCode + "/oku/"
                + WebService.WebService.getContentsTypePath(contentsType.ToString());
            Directory.CreateDirectory(folder);
            return folder + "/" + contentsId;
        }

        /// <summary>
        /// タイムスタンプのファイル名（拡張子なし）
        /// </summary>
        public static string getTimeStampFileName()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        private static string getCameraRollFolder()
        {
            return FlashWebBrowserMenu.Common.Util.FolderUtil.GetCameraRollFolderPath() + Path.DirectorySeparatorChar;
        }

        /// <summary>カメラロールの新しい画像ファイルパス</summary>
        public static string getCameraRollNewFilePath()
        {
            return getCameraRollFolder() + getTimeStampFileName() + ".jpg";
        }

        /// <summary>カメラロールの新しい動画ファイルパス</summary>
        public static string getCameraRollNewVideoFilePath()
        {
            return getCameraRollFolder() + getTimeStampFileName() + ".mp4";
        }

        /// <summary>カメラロールの新しい音声ファイルパス</summary>
        public static string getCameraRollNewVoiceFilePath()
        {
            return getCameraRollFolder() + getTimeStampFileName() + ".mp3";
        }

        /// <summary>テンポラリの新しい画像ファイルパス</summary>
        public static string GetTempNewFilePath()
        {
            return getSystemTemporaryFolder() + getTimeStampFileName() + ".jpg";
        }

        /// <summary>テンポラリの新しい録画ファイルパス</summary>
        public static string getTempNewVideoFilePath()
        {
            return getSystemTemporaryFolder() + getTimeStampFileName() + ".wmv";
        }

        /// <summary>テンポラリの新しいMP4ファイルパス</summary>
        public static string getTempMp4VideoFilePath()
        {
            return getSystemTemporaryFolder() + getTimeStampFileName() + ".mp4";
        }

        /// <summary>テンポラリの新しい録音ファイルパス</summary>
        public static string getTempNewVoiceFilePath()
        {
            return getSystemTemporaryFolder() + getTimeStampFileName() + ".mp3";
        }

        /// <summary>実行ファイルのフォルダ（末尾に区切り文字なし）</summary>
        public static string getExecutingDirector()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>ファイルサイズ（バイト）</summary>
        public static long getFileSize(string path)
        {
            return new FileInfo(path).Length;
        }

        /// <summary>ファイルのMD5（16進小文字）</summary>
        public static string GetFileMD5SumCheck(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(fs))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>動画の再生時間（ミリ秒）</summary>
        public static string getMP4Duration(string path)
        {
            MediaPlayer player = new MediaPlayer();
            player.Open(new Uri(Path.GetFullPath(path), UriKind.Absolute));
            // 読み込みが終わるまで再生時間は分からない
            while (!player.NaturalDuration.HasTimeSpan)
            {
                System.Threading.Thread.Sleep(50);
            }
            long milliseconds = (long)player.NaturalDuration.TimeSpan.TotalMilliseconds;
            player.Close();
            LOGGER.Debug("動画の再生時間：" + milliseconds);
            return milliseconds.ToString();
        }
    }
}
