using GarroniaPortal.Common.Logic;
using GarroniaPortal.Common.Util;
using GarroniaPortal.Login.Dto;
using Newtonsoft.Json;
using System.Net.NetworkInformation;

namespace GarroniaPortal.Login.Logic
{
    class GarroniaConfigLogic
    {
        public static GarroniaConfigDto getGarroniaConfig(string forLoginUrlRandomString)
        {
            //端末ログインアドレスランダム文字列
            GarroniaConfigDto resultDto = null;
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                string json = WebRequestUtil.callWeb(GarroniaWebUrlUtil.createFindGarroniaConfigUrl(forLoginUrlRandomString),null);
                resultDto = JsonConvert.DeserializeObject<GarroniaConfigDto>(json);
            }
            return resultDto;
        }
    }
}
