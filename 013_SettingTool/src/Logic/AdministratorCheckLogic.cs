using System.Security.Principal;

namespace SettingTool.Logic
{
    /// <summary>
    /// 管理者権限チェックロジック
    /// </summary>
    public class AdministratorCheckLogic
    {
        /// <summary>
        /// 管理者権限で実行されているか(UAC有効時は昇格している場合のみtrue)
        /// </summary>
        public static bool IsAdministratorUAC()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
