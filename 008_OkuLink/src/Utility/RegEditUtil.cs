/*
 * Writes per-user registry values that change Windows touch, pen and cursor-feedback behaviour.
 * SetTouchAppMode applies a fixed set of DWORD values through SetValue, which writes under
 * HKEY_CURRENT_USER.
 */
using Microsoft.Win32;
/// <summary>
/// レジストリ操作ユーティリティです。
/// </summary>
namespace OkuLink.Utility
{
    class RegEditUtil
    {
        /// <summary>
        /// タッチアプリケーションモードの設定
        /// </summary>
        public static void SetTouchAppMode(bool isEnabled)
        {
            // Only the true case writes anything. Passing false leaves the current values in place
            // rather than restoring earlier ones.
            if (isEnabled)
            {
                SetValue(@"Software\Microsoft\Wisp\Touch", "TouchMode_hold", (0), RegistryValueKind.DWord);
                SetValue(@"Software\Microsoft\Wisp\Pen\SysEventParameters", "HoldMode", (3), RegistryValueKind.DWord);
                SetValue(@"Software\Microsoft\Wisp\Pen\SysEventParameters", "FlickMode", (0), RegistryValueKind.DWord);
                SetValue(@"Control Panel\Cursors", "ContactVisualization", 0, RegistryValueKind.DWord);
                SetValue(@"Control Panel\Cursors", "GestureVisualization", 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// レジストリ設定
        /// </summary>
        /// <param name="key">キー（パス）</param>
        /// <param name="name">設定名</param>
        /// <param name="value">パラメータ</param>
        /// <param name="kind">値タイプ（1：REG_SZ 文字列, 4:REG_DWORD 数値）</param>
        public static void SetValue(string key, string name, object value, RegistryValueKind kind)
        {
            // CreateSubKey opens the key if it exists or creates the whole path if it does not, so
            // the write succeeds on a fresh profile; an existing value of the same name is
            // overwritten.
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(key);
            rk.SetValue(name, value, kind);
        }
    }
}
