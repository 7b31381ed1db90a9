using Microsoft.Win32;

namespace Tegaki
{
    /// <summary>
    /// 手書き認識ユーティリティ
    /// </summary>
    internal static class TegakiUtil
    {
        /// <summary> インクツール(InkToolNX)コントロールのCLSID </summary>
        private const string CLSID_INKTOOLNX = "{2C205E0F-1A0D-42F9-8B5A-1915E2A03F51}";
        /// <summary> 手書き認識(InkFepND)コントロールのCLSID </summary>
        private const string CLSID_INKFEPND = "{766EAA91-A6D3-455B-ADD1-1A1C08C1B7FB}";

        /// <summary>
        /// インクツールと手書き認識の２つのActiveXコントロールがインストール（COM登録）されているかを返す
        /// </summary>
        public static bool CheckInstall()
        {
            return isRegistered(CLSID_INKTOOLNX) && isRegistered(CLSID_INKFEPND);
        }

        private static bool isRegistered(string clsid)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid + @"\InprocServer32"))
            {
                return key != null;
            }
        }
    }
}
