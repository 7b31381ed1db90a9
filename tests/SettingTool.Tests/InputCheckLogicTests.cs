using SettingTool.Logic;
using Xunit;

namespace SettingTool.Tests
{
    /// <summary>
    /// サーバアドレス画面・ライセンスコード画面の入力チェック(メッセージはResources.resxから)
    /// </summary>
    public class InputCheckLogicTests
    {
        [Fact]
        public void IPAddressOctetAcceptsOnly0To255WithoutLeadingZero()
        {
            Assert.Null(InputCheckLogic.CheckIPAddressOctet("0"));
            Assert.Null(InputCheckLogic.CheckIPAddressOctet("255"));
            Assert.Equal("IPアドレスを入力してください。", InputCheckLogic.CheckIPAddressOctet(""));
            Assert.Equal("IPアドレスの形式が正しくありません。", InputCheckLogic.CheckIPAddressOctet("256"));
            Assert.Equal("IPアドレスの形式が正しくありません。", InputCheckLogic.CheckIPAddressOctet("01"));
        }

        [Fact]
        public void IPAddressNeedsFourValidOctets()
        {
            Assert.Null(InputCheckLogic.CheckIPAddress("192.168.0.10"));
            Assert.Equal("IPアドレスの形式が正しくありません。", InputCheckLogic.CheckIPAddress("192.168.0"));
            Assert.Equal("IPアドレスを入力してください。", InputCheckLogic.CheckIPAddress("192..0.10"));
        }

        [Fact]
        public void HostNameNeedsHyphenOrUnderscoreUnlessItIsAnSslHost()
        {
            Assert.Null(InputCheckLogic.CheckHostaName("school-server"));
            Assert.Null(InputCheckLogic.CheckHostaName("pkg.product-service.example"));
            Assert.Equal("ホスト名の形式が正しくありません。", InputCheckLogic.CheckHostaName("server01.local"));
            Assert.Equal("ホスト名の形式が正しくありません。", InputCheckLogic.CheckHostaName("サーバ-1"));
            Assert.Equal("ホスト名を入力してください。", InputCheckLogic.CheckHostaName(""));
        }

        [Fact]
        public void LicenseCodeMustBePrintableAscii()
        {
            Assert.Null(InputCheckLogic.CheckLicenseCode("AB12-cd 9"));
            Assert.Equal("ライセンスコードを入力してください。", InputCheckLogic.CheckLicenseCode(""));
            Assert.Equal("ライセンスコードの形式が正しくありません。", InputCheckLogic.CheckLicenseCode("ＡＢ１２"));
        }
    }
}
