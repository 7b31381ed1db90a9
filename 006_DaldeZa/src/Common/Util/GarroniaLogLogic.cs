using DaldeZa.Common.Logic;
using System;

namespace DaldeZa.Common.Util
{
    /// <summary>
    /// 機能利用ログ（電子黒板 digitalBoard01～04、画面共有 share01）をGarroniaWebに登録する
    /// </summary>
    public class GarroniaLogLogic
    {
        /// <summary>
        /// 利用ログを登録する（時刻はTicks、終了時刻がない場合は0）。失敗してもログに残すだけ
        /// </summary>
        public static void saveUseOkuLinkFunctionLog(string functionCode, long startTicks, long endTicks)
        {
            try
            {
                string userId = App.loginUser == null ? null : App.loginUser.userId;
                WebRequestUtil.callWeb(GarroniaWebUrlUtil.createSaveUseOkuLinkFunctionLogUrl(userId, functionCode, startTicks, endTicks), null, WebRequestUtil.HttpMethodEnum.GET, Properties.Settings.Default.WebRequestTimeOut, false);
            }
            catch (Exception e)
            {
                LogUtil.getLogger().Warn("利用ログの登録に失敗しました。(" + functionCode + ")", e);
            }
        }
    }
}
