using DaldeZa.Common.Logic;
using DaldeZa.Common.Util;
using DaldeZa.Dto;
using DaldeZa.Logic.Dao;
using DaldeZa.Properties;
using Newtonsoft.Json;
using System;
using System.Net.Sockets;

namespace DaldeZa.Logic
{
    /// <summary>
    /// 教室選択画面ロジック
    /// </summary>
    public class ClassSelectLogic
    {
        /// <summary>
        ///  教室をアプリケーション全体で使用できるように保存
        /// </summary>
        /// <param name="classId"></param>
        public static void saveSelectClassToApp(string classId)
        {
            // Finds the grade that holds classId, stores both the grade and the class and saves the
            // class to the selectClass file. If no class matches, the previous selection stays as it was.
            foreach (GradeClassDto gradeClass in App.gradeClassList)
            {
                foreach (CodeDto classData in gradeClass.classList)
                {
                    if (classData.id.Equals(classId))
                    {
                        CodeDto selectGrade = new CodeDto(gradeClass.id, gradeClass.name);
                        App.selectedGrade = selectGrade;
                        App.selectedClass = classData;
                        new SelectClassDao().saveClassIdSettings(classId);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// クラス変更を教育支援ツールに通知
        /// </summary>
        /// <param name="classId"></param>
        /// <returns>クラス変更を教育支援ツールに通知成功ならtrue、失敗ならfalse</returns>
        public static bool updateSelectClassToServer(string userId, string ipAddress, int launcherServerEndpointPortNo, string classId)
        {
            // Any return code other than "1" counts as success. A null result from deserializing
            // also counts as failure.
            string result = WebRequestUtil.callWeb(GarroniaWebUrlUtil.createUpdateIpPortNoClassUrl(userId, ipAddress, launcherServerEndpointPortNo, classId), null);
            ReturnCodeDto dto = JsonConvert.DeserializeObject<ReturnCodeDto>(result);
            if (dto == null || dto.returnCode == "1")
            {
                return false;
            }
            return true;
        }
    }
}
