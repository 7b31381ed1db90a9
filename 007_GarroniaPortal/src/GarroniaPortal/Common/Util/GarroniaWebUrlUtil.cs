using GarroniaPortal.Properties;
using System;

namespace GarroniaPortal.Common.Util
{
    /// <summary>
    /// GarroniaWebのURL（GARRONIA_HTTP_HOST_NAME + GARRONIA_CONTEXT_NAME + パス）を作成する
    /// </summary>
    public class GarroniaWebUrlUtil
    {
        public static string createUrl(string path)
        {
            return EnvPropertyGetter.getValue("GARRONIA_HTTP_HOST_NAME") + EnvPropertyGetter.getValue("GARRONIA_CONTEXT_NAME") + path;
        }

        public static string createWebCheckAliveUrl()
        {
            return createUrl(Resources.WEB_CHECK_ALIVE_URL);
        }

        public static string createFindGarroniaConfigUrl(string forLoginUrlRandomString)
        {
            return createUrl(Resources.WEB_FIND_GARRONIA_CONFIG_URL) + "?forLoginUrlRandomString=" + Uri.EscapeDataString(forLoginUrlRandomString ?? "");
        }

        public static string createLoginInfUrl()
        {
            return createUrl(Resources.WEB_SELECT_CLASS_LIST_URL);
        }

        public static string createLoginInfUrlForTeacher()
        {
            return createUrl(Resources.WEB_SELECT_CLASS_LIST_FOR_TEACHER_URL);
        }

        public static string createFindChargeClassIdUrl()
        {
            return createUrl(Resources.WEB_FIND_CHARGE_CLASS_ID_URL);
        }
    }
}
