/*
 * Builds the save folder path by appending the resource-defined subfolder to the current user's
 * Pictures folder, creating it on first use so callers can write files there at once.
 */
using System;

namespace OkuLink.Utility.FlashWebBrowserMenu.Common.Util
{
    class FolderUtil
    {
        #region Publicメソッド
        /// <summary>現在のユーザーのピクチャフォルダを取得する。
        /// 無い場合は作成する。</summary>
        public static string GetCameraRollFolderPath()
        {
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            path = System.IO.Path.Combine(path, OkuLink.Properties.Resources.SAVE_FILE_PATH);
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            return path;
        }
        #endregion
    }
}
