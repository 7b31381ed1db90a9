using SettingTool.Dto;
using SettingTool.Properties;
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Xunit;

namespace SettingTool.Tests
{
    /// <summary>
    /// SettingTool.xml / SettingFinish.xml の保存と読み込み(SettingCheckPageとAppと同じXmlSerializer)、設定値
    /// </summary>
    public class SettingToolDtoTests
    {
        [Fact]
        public void SavedSettingLoadsBackWithTheSameValues()
        {
            var dto = new SettingToolDto
            {
                ServerUse = SettingToolDto.SERVER_USE.PKG,
                ServerProtocol = SettingToolDto.SERVER_PROTOCOL.HTTPS,
                ServerAddressType = SettingToolDto.SERVER_ADDRESS_TYPE.HOST,
                ServerAddress = "school-server",
                LicenseCode = "AB12",
                LicenseCodeCheck = false,
            };
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                using (var sw = new StreamWriter(path, false, Encoding.UTF8))
                {
                    new XmlSerializer(typeof(SettingToolDto)).Serialize(sw, dto);
                }
                string xml = File.ReadAllText(path, Encoding.UTF8);
                Assert.Contains("<SettingTool", xml);
                Assert.Contains("<ServerUse>パッケージ版</ServerUse>", xml);

                SettingToolDto loaded;
                using (var sr = new StreamReader(path, Encoding.UTF8))
                {
                    loaded = (SettingToolDto)new XmlSerializer(typeof(SettingToolDto)).Deserialize(sr);
                }
                Assert.Equal("https://school-server", loaded.GetServerAddressFullString());
                Assert.Equal("パッケージ版", loaded.GetServerUseString());
                Assert.Equal("AB12", loaded.LicenseCode);
                Assert.False(loaded.LicenseCodeCheck);
                Assert.Equal(Settings.Default.VelvoMexHttpPort, loaded.VelvoMexHttpPort);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MissingElementsKeepDefaultsWithLicenseCheckOn()
        {
            var loaded = (SettingToolDto)new XmlSerializer(typeof(SettingToolDto)).Deserialize(
                new StringReader("<SettingTool><ServerUse>ASP版</ServerUse><LicenseCode>X1</LicenseCode></SettingTool>"));

            Assert.Equal(SettingToolDto.SERVER_USE.ASP, loaded.ServerUse);
            Assert.True(loaded.LicenseCodeCheck);
            Assert.True(loaded.ServerAddressCheck);
            Assert.Equal(Settings.Default.PostgreSQLPort, loaded.PostgreSQLPort);
            Assert.Equal("http://", loaded.GetServerAddressFullString());
        }

        [Fact]
        public void ServerTimeReplyParsesWithTheConfiguredFormat()
        {
            DateTime serverTime;
            // ConnectCheckWindow.ServerAddressCheckStart と同じ解析
            Assert.True(DateTime.TryParseExact("2026:12:13:20:06:16 +09:00 JST", Settings.Default.ServerTimeFormat,
                CultureInfo.CurrentCulture, DateTimeStyles.None, out serverTime));
            Assert.Equal(new DateTimeOffset(2026, 12, 13, 20, 6, 16, TimeSpan.FromHours(9)).LocalDateTime, serverTime);
            Assert.False(DateTime.TryParseExact("2026-12-13T20:06:16+09:00", Settings.Default.ServerTimeFormat,
                CultureInfo.CurrentCulture, DateTimeStyles.None, out serverTime));
        }

        [Fact]
        public void ShippedConfigMatchesTheDefaultsAndNamesTheFinishFile()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SettingTool.exe"));
            var section = (ClientSettingsSection)config.GetSectionGroup("applicationSettings").Sections["SettingTool.Properties.Settings"];

            Assert.Equal(Settings.Default.Properties.Count, section.Settings.Count);
            foreach (SettingElement setting in section.Settings)
            {
                Assert.Equal(Settings.Default[setting.Name], setting.Value.ValueXml.InnerText);
            }
            Assert.Equal("SettingFinish.xml", section.Settings.Get("SettingFinishXmlFileName").Value.ValueXml.InnerText);
        }
    }
}
