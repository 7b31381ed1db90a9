using DaldeZa.Dto;
using DaldeZa.Logic;
using GarroniaPortal.Tests;
using System;
using System.IO;
using Xunit;

namespace DaldeZa.Tests
{
    /// <summary>
    /// The digital-board mirroring logic against the mirroring tool's stand-in (stubs/MirrorApp) in a temp folder,
    /// DigitalBoardMirrorAppDir pointing at it and ComSpec a script playing cmd /c (it runs &lt;command&gt;.exe).
    /// Set up in the constructor: the logic reads the folder when its class is first touched.
    /// </summary>
    public class MirroringTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "mirror-tests-" + Guid.NewGuid().ToString("N")) + "/";
        readonly SchoolServer.SchoolServer school;

        public MirroringTests()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory, repo = output;
            while (!File.Exists(Path.Combine(repo, "Garronia.slnx"))) repo = Path.GetDirectoryName(repo);
            Portal.Run("cp", "-r \"" + Path.Combine(repo, "stubs", "MirrorApp", "bin", new DirectoryInfo(output).Parent.Name, "net48") + "\" \"" + dir + "\"");
            File.WriteAllText(dir + "cmd", "#!/bin/sh\nshift\nc=$1\nshift\nexec mono \"$c.exe\" \"$@\"\n");
            Portal.Run("chmod", "+x \"" + dir + "cmd\"");
            Environment.SetEnvironmentVariable("ComSpec", dir + "cmd");
            Properties.Settings.Default["DigitalBoardMirrorAppDir"] = dir;

            int schoolPort = Portal.FreePort();
            school = new SchoolServer.SchoolServer(schoolPort, Path.Combine(output, "school-data.json"));
            school.Start();
            LauncherTests.UseSchool(schoolPort);
            App.loginUser = new UserInfo("t001", "teacher", null, "102", null, null, null);
            App.digitalBardUseFlg = "1";
        }

        public void Dispose()
        {
            school.Stop();
            // the tool's resident part ends with its pid file
            Directory.Delete(dir, true);
        }

        [Fact]
        public void BoardsAreListedAndMirroringStartsOnAReadyBoardOnlyAndEnds()
        {
            Assert.Equal(new[] { "192.168.1.11", "192.168.1.12", "192.168.1.13", "192.168.1.14" }, DigitalBoardMirroringLogic.GetDigitalBoardAccessPoint());
            Assert.Equal("Board-1B", DigitalBoardMirroringLogic._deviceNameList["192.168.1.12"]);

            Assert.Equal("ok", DigitalBoardMirroringLogic.StartMirroring("192.168.1.11"));
            Assert.Equal("inuse", DigitalBoardMirroringLogic.StartMirroring("192.168.1.11"));
            Assert.Equal("busy", DigitalBoardMirroringLogic.StartMirroring("192.168.1.12"));
            Assert.Equal("4:", DigitalBoardMirroringLogic.StartMirroring("192.168.1.14"));

            // ending a board this PC does not project to logs nothing
            DigitalBoardMirroringLogic.EndMirroring("192.168.1.12");
            DigitalBoardMirroringLogic.EndMirroring("192.168.1.11");
            Assert.Single(school.UsageLog, line => line.StartsWith("t001 digitalBoard04 "));
            Assert.Equal("ok", DigitalBoardMirroringLogic.StartMirroring("192.168.1.11"));
        }
    }
}
