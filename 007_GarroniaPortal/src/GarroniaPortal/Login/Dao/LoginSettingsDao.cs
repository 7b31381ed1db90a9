/*
 * Saves and loads one LoginSettingsDto per user as a single BinaryFormatter file in the per-user
 * settings directory, unlike the all-user account files. findLoginSettings returns null when the
 * file is absent. It deletes a file that fails to deserialize, so the next save starts fresh.
 * transferOldFileToNewFile copies the old file into place only when no new one exists.
 */
using GarroniaPortal.Common.Util;
using GarroniaPortal.Login.Dto;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace GarroniaPortal.Login.Dao
{
    /// <summary>
    /// ログイン設定ファイルの読み書きを行う
    /// </summary>
    public class LoginSettingsDao
    {
        /// <summary>
        /// 保存ファイル名
        /// </summary>
        private static string DATA_FILE_NAME = EnvPropertyGetter.getAppSettingSaveDirPath() + "login_settings";

        /// <summary>
        /// 旧保存ファイル名
        /// </summary>
        private static string OLD_DATA_FILE_NAME = EnvPropertyGetter.getOldAppSettingSaveDirPath() + "login_settings";

        public bool existsLoginSettingFile()
        {
            return File.Exists(DATA_FILE_NAME);
        }

        /// <summary>
        /// 旧ファイルがあれば新しい保存先にコピーする
        /// </summary>
        public void transferOldFileToNewFile()
        {
            if (!existsLoginSettingFile() && File.Exists(OLD_DATA_FILE_NAME))
            {
                File.Copy(OLD_DATA_FILE_NAME, DATA_FILE_NAME);
            }
        }

        /// <summary>
        /// ログイン設定を保存する
        /// </summary>
        /// <param name="loginSettingsDto">ログイン設定</param>
        public void saveLoginSettings(LoginSettingsDto loginSettingsDto)
        {
            FileStream fs = null;
            try
            {
                // FileMode.Create creates or truncates the file, so each save fully replaces the
                // last one.
                fs = new FileStream(DATA_FILE_NAME, FileMode.Create);
                new BinaryFormatter().Serialize(fs, loginSettingsDto);
                fs.Close();
            }
            finally
            {
                // The finally block covers the path where Serialize throws. Calling Close again
                // after the try has closed the stream does nothing.
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// ログイン設定を取得する
        /// </summary>
        /// <returns>ログイン設定。ファイルが無い、または読めない場合はnull</returns>
        public LoginSettingsDto findLoginSettings()
        {
            LoginSettingsDto dto = null;
            if (existsLoginSettingFile())
            {
                FileStream fs = null;
                try
                {
                    fs = new FileStream(DATA_FILE_NAME, FileMode.Open);
                    // Only SerializationException is handled below; I/O errors while opening or
                    // reading go to the caller.
                    dto = (LoginSettingsDto)new BinaryFormatter().Deserialize(fs);
                    fs.Close();
                }
                catch (SerializationException)
                {
                    // 読み込めないファイルは削除する
                    fs.Close();
                    // The stream was closed just above, releasing the handle so the delete can
                    // succeed.
                    FileInfo fileInfo = new FileInfo(DATA_FILE_NAME);
                    // FileInfo.Delete refuses read-only files, so the flag is cleared first;
                    // assigning Normal also drops any other attributes.
                    if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fileInfo.Attributes = FileAttributes.Normal;
                    }
                    fileInfo.Delete();
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            // Null here means either that there was no file or that the file was just deleted as
            // unreadable.
            return dto;
        }
    }
}
