using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// StartManager.exe run under mono in a temporary install layout; the programs it starts are
    /// stand-in scripts that write a line to a log when they start and when they end.
    /// </summary>
    public class StartManagerTests : IDisposable
    {
        readonly string root = Path.Combine(Parts.NewTempDir(), "Garronia");
        readonly string log;
        readonly string finishFile;

        public StartManagerTests()
        {
            Parts.CopyDir(Parts.Output("004_StartManager"), Path.Combine(root, "StartManager"));
            log = Path.Combine(root, "started.log");
            StandIn("DaldeZa", "DaldeZa.exe", 0);
            StandIn("GarroniaPortal_teacher", "GarroniaPortal.exe", 0);
            StandIn("GarroniaPortal_child", "GarroniaPortal.exe", 0);
            StandIn("SettingTool", "SettingTool.exe", 0);
            finishFile = Path.Combine(root, "SettingTool", "SettingFinish.xml");
            File.WriteAllText(finishFile, "<SettingFinish />");
        }

        public void Dispose()
        {
            Directory.Delete(Path.GetDirectoryName(root), true);
        }

        void StandIn(string folder, string exe, int sleepSeconds)
        {
            Parts.Script(Path.Combine(root, folder, exe),
                "echo \"" + folder + " start $(basename \"$PWD\") [$*]\" >> '" + log + "'\n" +
                "sleep " + sleepSeconds + "\n" +
                "echo \"" + folder + " end\" >> '" + log + "'");
        }

        void StartManager(string args)
        {
            Parts.Run("mono", "\"" + Path.Combine(root, "StartManager", "StartManager.exe") + "\" " + args, root, 30000);
        }

        void StartOrder(string mode, params string[] entries)
        {
            File.WriteAllText(Path.Combine(root, "StartManager", "startorder_" + mode + ".xml"),
                "<BootSettings>" + string.Concat(entries) + "</BootSettings>");
        }

        static string Entry(string name, bool wait, bool startup)
        {
            return "<BootSetting><path>..\\" + name + "\\" + name + ".exe</path><param>-" + name + "</param>" +
                "<wait>" + wait.ToString().ToLower() + "</wait><startup>" + startup.ToString().ToLower() + "</startup></BootSetting>";
        }

        [Theory]
        [InlineData("teacher", "", "")]
        [InlineData("teacher", "startup", "startup:1")]
        [InlineData("teacher", "startupAuthenticate TOKEN123", "startupAuthenticate:1 TOKEN123")]
        [InlineData("child", "startupAuthenticate TOKEN123", "startup:1")]
        public void StartsLauncherAndPortalOfTheModeWithThePortalParam(string mode, string args, string portalParam)
        {
            StartManager(mode + " " + args);

            string[] lines = Parts.WaitLines(log, 4);
            Assert.Contains("DaldeZa start DaldeZa []", lines);
            Assert.Contains("GarroniaPortal_" + mode + " start GarroniaPortal_" + mode + " [" + portalParam + "]", lines);
            Assert.DoesNotContain(lines, line => line.StartsWith("SettingTool"));
            Assert.Equal(4, lines.Length);
        }

        [Fact]
        public void WaitEntryBlocksTheNextAndStartupEntriesRunOnlyOnAFreshStart()
        {
            StandIn("A", "A.exe", 1);
            StandIn("B", "B.exe", 0);
            StandIn("C", "C.exe", 0);
            StartOrder("teacher", Entry("A", true, false), Entry("B", false, true), Entry("C", false, false));
            // A pid file left from the previous session is removed on a fresh start.
            string jettyPid = Path.Combine(root, "RequiredComponentStarter", "jetty.pid");
            Directory.CreateDirectory(Path.GetDirectoryName(jettyPid));
            File.WriteAllText(jettyPid, "999999\n");

            StartManager("teacher");

            string[] lines = Parts.WaitLines(log, 6);
            Assert.Equal(new[] { "A start A [-A]", "A end" }, lines.Take(2));
            Assert.Contains("B start B [-B]", lines);
            Assert.Contains("C start C [-C]", lines);
            Assert.False(File.Exists(jettyPid));

            // With jetty (java.exe) alive, it is no fresh start: the startup entry B is skipped.
            File.Delete(log);
            string java = Path.Combine(root, "java.exe");
            File.Copy("/bin/sleep", java);
            Parts.Run("chmod", "+x \"" + java + "\"", null, 5000);
            using (Process jetty = Process.Start(new ProcessStartInfo(java, "30") { UseShellExecute = false }))
            {
                File.WriteAllText(jettyPid, jetty.Id + "\n");
                StartManager("teacher");
                jetty.Kill();
            }

            lines = Parts.WaitLines(log, 4);
            Assert.Equal(new[] { "A start A [-A]", "A end", "C start C [-C]", "C end" }, lines);
            Assert.True(File.Exists(jettyPid));
        }

        [Fact]
        public void UnfinishedSetupRunsOnlySettingToolAndStopsWhenItIsStillUnfinished()
        {
            File.Delete(finishFile);

            StartManager("child startup");

            string[] lines = Parts.WaitLines(log, 2);
            Assert.Equal(new[] { "SettingTool start SettingTool []", "SettingTool end" }, lines);
        }

        [Theory]
        [InlineData("")]
        [InlineData("admin")]
        public void WithoutAKnownModeNothingStarts(string args)
        {
            File.Delete(finishFile);

            StartManager(args);

            Assert.False(File.Exists(log));
        }

        [Fact]
        public void AMissingStartOrderIsLoggedAndNothingStarts()
        {
            File.Delete(Path.Combine(root, "StartManager", "startorder_child.xml"));

            StartManager("child");

            Assert.False(File.Exists(log));
            string logged = File.ReadAllText(Path.Combine(root, "StartManager", "log", "StartManager.log"));
            Assert.Contains("FileNotFoundException", logged);
        }
    }
}
