/*
 * Resolves the path of a shell special folder by passing a CSIDL number to SHGetSpecialFolderPath
 * and returning the text the shell writes into a buffer.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace okulink_Register
{
    public class PathUtility
    {
        [DllImport("shell32.dll")]
        static extern bool SHGetSpecialFolderPath(
            System.IntPtr hwndOwner,
            [Out] StringBuilder lpszPath,//出力先バッファ
            int nFolder,
            bool fCreate);

        /// <summary>
        /// The values are the shell's CSIDL numbers and are passed to the shell unchanged as int,
        /// so each one must match its constant exactly.
        /// </summary>
        public enum CSIDL : int
        {
            DESKTOP = 0x0000,
            FAVORITES = 0x0006,
            FONTS = 0x0014,
            PERSONAL = 0x0005,
            PROGRAM_FILES = 0x0026,
            PROGRAMS = 0x0002,
            STARTUP = 0x0007,
            WINDOWS = 0x0024,
            NETHOOD = 0x0013,
            CONTROLS = 0x0003,
            DRIVES = 0x0011,
            RECENT = 0x0008,
            SENDTO = 0x0009,
            APPDATA = 0x001A,
            TEMPLATES = 0x0015,
            COMMON_STARTMENU = 0x0016,
            COMMON_PROGRAMS = 0x0017,
            COMMON_STARTUP = 0x0018,
            COMMON_DESKTOPDIRECTORY = 0x0019,
            COMMON_APPDATA = 0x0023,
            COMMON_TEMPLATES = 0x002D,
            COMMON_DOCUMENTS = 0x002E,
            COMMON_MUSIC = 0x0035,
            COMMON_PICTURES = 0x0036,
            COMMON_VIDEO = 0x0037,
            COMMON_FAVORITES = 0x001F,
            COMMON_ADMINTOOLS = 0x002F,
            ADMINTOOLS = 0x0030,
            MYMUSIC = 0x000D,
            MYVIDEO = 0x000E,
            LOCAL_APPDATA = 0x001C,
            SYSTEM = 0x0025,
            PROGRAM_FILES_COMMON = 0x002B,
            PROFILE = 0x0028,
            MYPICTURES = 0x0027,
            INTERNET = 0x0001,
        }

        /// <summary>
        /// For example, GetPath(CSIDL.COMMON_APPDATA) passes 0x23, which is 35, to the shell.
        /// </summary>
        public static string GetPath(CSIDL folderCSIDL)
        {
            // The buffer holds MAX_PATH (260) characters; the shell writes into this buffer
            // without being told its size.
            StringBuilder sb = new StringBuilder(260);//バッファ用意
            // No owner window is given, and fCreate false means a folder that does not exist is
            // not created.
            SHGetSpecialFolderPath(System.IntPtr.Zero, sb, (int)folderCSIDL, false);//取得
            return sb.ToString();
        }
    }
}
