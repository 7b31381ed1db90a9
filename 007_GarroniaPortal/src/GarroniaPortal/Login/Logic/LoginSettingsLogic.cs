using GarroniaPortal.Login.Dao;
using GarroniaPortal.Login.Dto;
using GarroniaPortal.Common.Util;
using GarroniaPortal.Common.Logic;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarroniaPortal.Login.Logic
{
    class LoginSettingsLogic
    {
        private static LoginSettingsDao loginSettingsDao = new LoginSettingsDao();
        public static LoginSettingsDto selectServerLoginSettings(string forLoginUrlRandomString, bool isChild)
        {
            //端末ログインアドレスランダム文字列
            Dictionary<string, string> paramDictionary = new Dictionary<string, string>();
            paramDictionary.Add("forLoginUrlRandomString", Program.forLoginUrlRandomString);
            string json;
            if (isChild)
            {
                json = WebRequestUtil.callWeb(GarroniaWebUrlUtil.createLoginInfUrl(), paramDictionary);
            }
            else
            {
                json = WebRequestUtil.callWeb(GarroniaWebUrlUtil.createLoginInfUrlForTeacher(), paramDictionary);
            }
            LoginSettingsDto loginSettingsDto = JsonConvert.DeserializeObject<LoginSettingsDto>(json);
            CheckUtil.isEmpty(loginSettingsDto.message);
            return loginSettingsDto;
        }

        public static LoginSettingsDto selectLocalLoginSettings()
        {
            return loginSettingsDao.findLoginSettings();
        }

        public static void updateLocalSaveUserId(string saveUserIdFlg, string userId)
        {
            LoginSettingsDto loginSettingsDto = new LoginSettingsDto();
            loginSettingsDto.saveUserIdFlg = saveUserIdFlg;
            if ("1".Equals(saveUserIdFlg))
            {
                loginSettingsDto.savedUserId = userId;
            }
            else
            {
                loginSettingsDto.savedUserId = "";
            }
            updateLocal(loginSettingsDto);
        }

        public static void updateLocalChargeClass(ChargeClassDto chargeClassDto)
        {
            LoginSettingsDto loginSettingsDto = new LoginSettingsDto();
            loginSettingsDto.chargeClassDto = chargeClassDto;
            updateLocal(loginSettingsDto);
        }

        public static void updateLocal(LoginSettingsDto loginSettingsDto)
        {
            LoginSettingsDto loginSettingsDtoWork = loginSettingsDao.findLoginSettings();
            if (loginSettingsDtoWork == null)
            {
                loginSettingsDtoWork = new LoginSettingsDto();
            }
            loginSettingsDtoWork.copyFromWithoutNull(loginSettingsDto);
            loginSettingsDao.saveLoginSettings(loginSettingsDtoWork);
        }
    }
}
