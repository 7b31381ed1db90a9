using DaldeZa.Dto;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace DaldeZa.Endpoint
{
    /// <summary>
    /// 選択中のクラスの教師のランチャーへの接続（LauncherClientEndpoint）を保持する
    /// 教師の一覧（IPアドレス・ポート）はGarroniaWebから定期的に取得し、新しい教師には接続し、いなくなった教師との接続は閉じる
    /// </summary>
    public class LauncherClientEndpointHolder
    {
        /// <summary>接続（"ip:port"→接続）</summary>
        private ConcurrentDictionary<string, LauncherClientEndpoint> endpointMap = new ConcurrentDictionary<string, LauncherClientEndpoint>();

        private System.Timers.Timer refreshTimer;

        private Object refreshLockObject = new Object();

        /// <summary>
        /// コンストラクタ（教師一覧の定期取得を開始する）
        /// </summary>
        public LauncherClientEndpointHolder()
        {
            App.onChangeSelectedClass += (s, e) => refresh();
            this.refreshTimer = new System.Timers.Timer(Properties.Settings.Default.TeacherInfoGetInterval);
            this.refreshTimer.Elapsed += (s, e) => refresh();
            this.refreshTimer.Start();
        }

        /// <summary>
        /// 全接続
        /// </summary>
        public List<LauncherClientEndpoint> getAllConnection()
        {
            return endpointMap.Values.ToList();
        }

        /// <summary>
        /// 接続中の最初の接続（なければnull）
        /// </summary>
        public LauncherClientEndpoint getFirstOpenedClientEndpoint()
        {
            return endpointMap.Values.FirstOrDefault(endpoint => endpoint.isOpen());
        }

        /// <summary>
        /// 接続中の接続があるか
        /// </summary>
        public bool existsOpendConnection()
        {
            return getFirstOpenedClientEndpoint() != null;
        }

        /// <summary>
        /// 選択中のクラスの教師一覧を取得し、接続を合わせる（自分自身には接続しない）
        /// </summary>
        public void refresh()
        {
            lock (refreshLockObject)
            {
                try
                {
                    List<TeacherInfoDto> teacherList = new List<TeacherInfoDto>();
                    if (App.loginFlg && App.selectedClass != null)
                    {
                        string result = WebRequestUtil.callWeb(GarroniaWebUrlUtil.createFindTeacherInfoUrl(App.selectedClass.id), null);
                        ReturnTeacherInfoDto dto = JsonConvert.DeserializeObject<ReturnTeacherInfoDto>(result);
                        if (dto != null && dto.teacherList != null)
                        {
                            teacherList = dto.teacherList.Where(teacher => !teacher.userId.Equals(App.loginUser.userId) && !string.IsNullOrEmpty(teacher.ipAddress)).ToList();
                        }
                    }
                    List<string> keys = teacherList.Select(teacher => teacher.ipAddress + ":" + teacher.portNo).ToList();
                    foreach (var entry in endpointMap)
                    {
                        if (!keys.Contains(entry.Key))
                        {
                            LauncherClientEndpoint endpoint;
                            endpointMap.TryRemove(entry.Key, out endpoint);
                            endpoint.close();
                        }
                    }
                    foreach (TeacherInfoDto teacher in teacherList)
                    {
                        LauncherClientEndpoint endpoint;
                        string key = teacher.ipAddress + ":" + teacher.portNo;
                        if (!endpointMap.TryGetValue(key, out endpoint) || !endpoint.isOpen())
                        {
                            if (endpoint != null)
                            {
                                endpoint.close();
                            }
                            endpointMap[key] = new LauncherClientEndpoint(teacher.ipAddress, teacher.portNo);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.getLogger().Warn("教師一覧の取得に失敗しました。", ex);
                }
            }
        }
    }
}
