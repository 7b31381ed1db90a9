using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// UpdaterExecuter.exe run under mono on a display of its own (xvfb-run); xdotool answers its
    /// message boxes with Return (the default button: Yes, then OK).
    /// </summary>
    public class UpdaterExecuterTests
    {
        /// <summary>Starts UpdaterExecuter in dir, presses Return keys times and tells after each
        /// press whether the program is still running.</summary>
        static string Drive(string dir, int keys)
        {
            string script = Path.Combine(dir, "drive.sh");
            Parts.Script(script,
                "mono UpdaterExecuter.exe & P=$!\n" +
                "for i in $(seq " + keys + "); do\n" +
                "  sleep 1; timeout 10 xdotool search --sync --onlyvisible --name '' > /dev/null; sleep 1; xdotool key Return; sleep 2\n" +
                "  if kill -0 $P 2>/dev/null; then echo alive >> state.txt; else echo exited >> state.txt; fi\n" +
                "done\n" +
                "kill $P 2>/dev/null; true");
            // Mono looks a bare file name up in PATH, not in the working directory.
            var env = new Dictionary<string, string> { { "PATH", dir + ":" + System.Environment.GetEnvironmentVariable("PATH") } };
            Parts.Run("xvfb-run", "-a \"" + script + "\"", dir, 60000, env);
            return File.ReadAllText(Path.Combine(dir, "state.txt")).Replace("\n", " ").Trim();
        }

        static string Install()
        {
            string dir = Parts.NewTempDir();
            Parts.CopyDir(Parts.Output("007_GarroniaPortal/src/UpdaterExecuter"), dir);
            return dir;
        }

        [Fact]
        public void YesStartsTheConfiguredProgramWithItsParamFromItsFolder()
        {
            string dir = Install();
            string config = Path.Combine(dir, "UpdaterExecuter.exe.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("<value />", "<value>update:1</value>"));
            Parts.Script(Path.Combine(dir, "GarroniaPortal.exe"), "echo \"$PWD [$*]\" > started.txt");

            Assert.Equal("exited", Drive(dir, 1));

            Assert.Equal(dir + " [update:1]", File.ReadAllText(Path.Combine(dir, "started.txt")).Trim());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void AMissingProgramShowsTheConfigFileMessageAndStartsNothing()
        {
            string dir = Install();

            // After Yes the config-file message stays up until it is answered.
            Assert.Equal("alive exited", Drive(dir, 2));

            Assert.False(File.Exists(Path.Combine(dir, "started.txt")));
            Directory.Delete(dir, true);
        }
    }
}
