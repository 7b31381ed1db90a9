using DaldeZa.dto;
using DaldeZa.Message;
using Newtonsoft.Json;
using System.Collections.Generic;
using Xunit;

namespace DaldeZa.Tests
{
    public class TeacherLinkTests
    {
        private static HttpChildRequestDto request(bool screenSharingFlg, bool monitoringFlg)
        {
            return new HttpChildRequestDto(new Dictionary<string, string>
            {
                { "screenSharingFlg", screenSharingFlg.ToString() },
                { "monitoringFlg", monitoringFlg.ToString() },
            });
        }

        [Fact]
        public void TeacherAnswerCarriesStartMessagesOnlyForPupilsNotYetViewingOrMonitored()
        {
            string share = new StartScreenShareMessage("127.0.0.1", 5000, "t001", "Sensei", null).toJson();

            string json = new HttpTeacherInfoMessage(request(false, false), "c11", true, 5m, false, 6m, true, 7m, share, true).toJson();
            HttpTeacherInfoMessage fresh = JsonConvert.DeserializeObject<HttpTeacherInfoMessage>(json);
            Assert.Equal("c11", fresh.classId);
            Assert.True(fresh.lockDisplayFlg && !fresh.lockScreenShareFlg && fresh.lockLauncherFlg);
            Assert.Equal(6m, fresh.lockScreenShareFlg_datetime);
            Assert.True(fresh.screenSharingFlg);
            Assert.Equal(share, fresh.startScreenShareMessage);
            Assert.True(fresh.monitoringFlg);
            Assert.True(StartMonitoringMessage.equalKind(fresh.startMonitoringMessage));
            Assert.Equal("c11", JsonConvert.DeserializeObject<StartMonitoringMessage>(fresh.startMonitoringMessage).classId);

            HttpTeacherInfoMessage known = new HttpTeacherInfoMessage(request(true, true), "c11", false, 0m, false, 0m, false, 0m, share, true);
            Assert.True(known.screenSharingFlg);
            Assert.Null(known.startScreenShareMessage);
            Assert.False(known.monitoringFlg);
            Assert.Null(known.startMonitoringMessage);

            HttpTeacherInfoMessage idle = new HttpTeacherInfoMessage(request(false, false), null, false, 0m, false, 0m, false, 0m, null, true);
            Assert.False(idle.screenSharingFlg);
            Assert.False(idle.monitoringFlg);
        }
    }
}
