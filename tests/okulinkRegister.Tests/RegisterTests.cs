using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using okulink_Register;
using Xunit;

namespace okulinkRegister.Tests
{
    /// <summary>
    /// The installer class in a temporary target folder, hosted as InstallUtil hosts it: a context
    /// holding the setup's parameters, then Install, or the uninstall steps with the saved state.
    /// Mono's installutil cannot be the host (it sets no context and calls Install for /u), and
    /// mono has no cmd.exe, so the scripts the installer runs are replaced by shell scripts that
    /// record their run. Needs MONO_IOMAP=all for the installer's backslash paths.
    /// </summary>
    public class RegisterTests : IDisposable
    {
        const string RegistryPath = @"SOFTWARE\Garronia\GarroniaOkulink";

        static readonly string registryDir = Path.Combine(Path.GetTempPath(), "okulinkRegister-registry-" + Guid.NewGuid().ToString("N"));

        static RegisterTests()
        {
            // Mono's registry emulation keeps HKLM under this folder (read once, at its first use).
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registryDir);
        }

        /// <summary>The setup's [TARGETDIR]\ and the tree the installer works in.</summary>
        readonly string targetDir = Path.Combine(Path.GetTempPath(), "okulink Register-" + Guid.NewGuid().ToString("N")) + "/";
        readonly string appDir;
        readonly string runLog;
        Process started;

        public RegisterTests()
        {
            appDir = Path.Combine(targetDir, "Garronia");
            runLog = Path.Combine(targetDir, "run.log");
            Directory.CreateDirectory(appDir);
        }

        public void Dispose()
        {
            if (started != null)
            {
                if (!started.HasExited) started.Kill();
                started.Dispose();
            }
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    key.DeleteSubKeyTree(@"SOFTWARE\Garronia", false);
                }
            }
            Directory.Delete(targetDir, true);
            if (Directory.Exists(registryDir)) Directory.Delete(registryDir, true);
        }

        /// <summary>Reaches the protected uninstall steps that InstallUtil calls.</summary>
        class HostedRegister : Register
        {
            public HostedRegister(string dir)
            {
                // InstallUtil's "/dir=… /RDO_STARTUP=1 …"; mono's parser keeps the slash in the keys
                // and lowers the values, so they are set as .NET parses them.
                Context = new InstallContext();
                Context.Parameters["dir"] = dir;
                Context.Parameters["RDO_STARTUP"] = "1";
                Context.Parameters["CHK_MK_SHORTCUT_TEACHER"] = "1";
            }

            public void RunBeforeUninstall(IDictionary savedState) { OnBeforeUninstall(savedState); }
            public void RunAfterUninstall(IDictionary savedState) { OnAfterUninstall(savedState); }
        }

        /// <summary>An executable shell script at a path below the install tree.</summary>
        void Script(string relativePath, string body)
        {
            string path = Path.Combine(appDir, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            using (Process chmod = Process.Start("chmod", "+x \"" + path + "\""))
            {
                chmod.WaitForExit();
            }
        }

        /// <summary>Stands in for a script that ships in the install tree beside the dll.</summary>
        void RecordingScript(string relativePath, string name)
        {
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Garronia", relativePath)), relativePath);
            Script(relativePath, "echo " + name + " >> \"" + runLog + "\"");
        }

        string Ran()
        {
            return File.Exists(runLog) ? File.ReadAllText(runLog).Trim() : "";
        }

        Process Start(string file, string args)
        {
            started = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
            return started;
        }

        [Fact]
        public void InstallWritesThePathAndRunsTheRegScriptThenTheFirewallStepRollsBack()
        {
            RecordingScript("bat/okulink_netsetting_reg.bat", "reg");
            RecordingScript("OkuLink/NgenInstall.bat", "ngen");
            foreach (string exe in new[] { "GarroniaPortal_teacher/GarroniaPortal.exe", "GarroniaPortal_child/GarroniaPortal.exe", "DaldeZa/DaldeZa.exe", "OkuLink/OkuLink.exe", "OkuLink/middle/jre1.7.0_76/bin/java.exe" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(appDir, exe)));
                File.WriteAllText(Path.Combine(appDir, exe), "");
            }
            var installer = new HostedRegister(targetDir);
            var state = new Hashtable();

            // Mono cannot activate the firewall's COM classes: the step fails as a missing firewall
            // would on Windows, and the install asks for its rollback.
            Assert.Throws<InstallException>(() => installer.Install(state));
            installer.Rollback(state);

            Assert.Equal(targetDir, state["TARGETDIR"]);
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(RegistryPath))
                {
                    Assert.Equal(appDir, key.GetValue("Path"));
                }
            }
            Assert.True(Directory.Exists(registryDir));
            Assert.Equal("reg", Ran());
        }

        [Fact]
        public void BeforeUninstallEndsTheAppsAndJettyAndStopsPostgresOnTheUsersPort()
        {
            string okuLink = Path.Combine(targetDir, "OkuLink");
            File.Copy("/bin/sleep", okuLink);
            Process app = Start(okuLink, "30");
            string java = Path.Combine(targetDir, "java.exe");
            File.Copy("/bin/sleep", java);
            Process jetty = Process.Start(new ProcessStartInfo(java, "30") { UseShellExecute = false });
            try
            {
                Directory.CreateDirectory(Path.Combine(appDir, "RequiredComponentStarter"));
                File.WriteAllText(Path.Combine(appDir, "RequiredComponentStarter", "jetty.pid"), jetty.Id + "\n");
                Directory.CreateDirectory(Path.Combine(appDir, "OkuLink"));
                File.WriteAllText(Path.Combine(appDir, "OkuLink", "OkuLinkSettingDefault.ini"), "ServerPort = 8080\nPostgresPort = 5432\n");
                File.WriteAllText(Path.Combine(appDir, "OkuLink", "OkuLinkSetting.ini"), "PostgresPort=5433\n");
                Script("middle/pgsql/bin/pg_ctl.exe", "printf '%s|' \"$@\" > \"" + runLog + ".tmp\"; mv \"" + runLog + ".tmp\" \"" + runLog + "\"");

                new HostedRegister(targetDir).RunBeforeUninstall(new Hashtable { { "TARGETDIR", targetDir } });

                Assert.True(app.WaitForExit(5000));
                Assert.True(jetty.WaitForExit(5000));
                // The install folder holds a space: the quoted data folder reaches pg_ctl as one argument.
                string args = WaitForRun();
                Assert.StartsWith("-o|-p 5433|-D|" + appDir + "/middle", args);
                Assert.EndsWith("data|stop|", args);
            }
            finally
            {
                if (!jetty.HasExited) jetty.Kill();
                jetty.Dispose();
            }
        }

        [Fact]
        public void AStaleJettyPidSparesItsProgramAndWithoutUserPortPostgresStopsOnTheDefaultPort()
        {
            // After a reboot the old jetty PID names another program.
            Process other = Start("sleep", "30");
            Directory.CreateDirectory(Path.Combine(appDir, "RequiredComponentStarter"));
            File.WriteAllText(Path.Combine(appDir, "RequiredComponentStarter", "jetty.pid"), other.Id + "\n");
            Directory.CreateDirectory(Path.Combine(appDir, "OkuLink"));
            File.WriteAllText(Path.Combine(appDir, "OkuLink", "OkuLinkSettingDefault.ini"), "PostgresPort = 5432\n");
            File.WriteAllText(Path.Combine(appDir, "OkuLink", "OkuLinkSetting.ini"), "ServerPort = 8080\n");
            Script("middle/pgsql/bin/pg_ctl.exe", "echo \"$2\" > \"" + runLog + ".tmp\"; mv \"" + runLog + ".tmp\" \"" + runLog + "\"");

            new HostedRegister(targetDir).RunBeforeUninstall(new Hashtable { { "TARGETDIR", targetDir } });

            Assert.Equal("-p 5432", WaitForRun());
            Assert.False(other.HasExited);
        }

        [Fact]
        public void UninstallStepsSwallowAFailingStepAndOnlyQueueTheTreeForDeletion()
        {
            RecordingScript("bat/okulink_netsetting_del.bat", "del");
            var installer = new HostedRegister(targetDir);
            var state = new Hashtable { { "TARGETDIR", targetDir } };

            // Under mono the shortcut step fails first (no shell32.dll), and so does the queueing
            // of the tree for deletion at reboot (no MoveFileEx): neither failure escapes.
            installer.Uninstall(state);
            installer.RunAfterUninstall(state);

            Assert.Equal("", Ran());
            Assert.True(File.Exists(Path.Combine(appDir, "bat", "okulink_netsetting_del.bat")));
        }

        /// <summary>pg_ctl is started, not waited for: waits for its record.</summary>
        string WaitForRun()
        {
            for (int i = 0; i < 100 && !File.Exists(runLog); i++) Thread.Sleep(50);
            return Ran();
        }
    }
}
