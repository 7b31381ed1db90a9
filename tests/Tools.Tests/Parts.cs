using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace Tools.Tests
{
    /// <summary>Finds the built parts and runs programs under mono for the tests.</summary>
    internal static class Parts
    {
        static readonly string testOutput = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

        /// <summary>Build output folder of a part, e.g. Output("004_StartManager").</summary>
        public static string Output(string partFolder)
        {
            string root = testOutput;
            while (!File.Exists(Path.Combine(root, "Garronia.slnx")))
            {
                root = Path.GetDirectoryName(root);
            }
            string configuration = new DirectoryInfo(testOutput).Parent.Name;
            return Path.Combine(root, partFolder, "bin", configuration, "net48");
        }

        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tools-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
        }

        /// <summary>Writes an executable shell script.</summary>
        public static void Script(string path, string body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Run("chmod", "+x \"" + path + "\"", null, 5000);
        }

        /// <summary>Runs a program to its end (killed after the timeout) and returns its exit code.</summary>
        public static int Run(string file, string args, string workDir, int timeoutMs, IDictionary<string, string> env = null)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, WorkingDirectory = workDir ?? testOutput };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (env != null)
            {
                foreach (var pair in env) info.EnvironmentVariables[pair.Key] = pair.Value;
            }
            using (Process process = Process.Start(info))
            {
                if (!process.WaitForExit(timeoutMs))
                {
                    process.Kill();
                    throw new TimeoutException(file + " " + args);
                }
                return process.ExitCode;
            }
        }

        /// <summary>Waits until the file holds the given number of lines (and a little longer, so
        /// that lines which should not come have had their time) and returns them.</summary>
        public static string[] WaitLines(string path, int count, int timeoutMs = 10000)
        {
            var watch = Stopwatch.StartNew();
            string[] lines = new string[0];
            while (watch.ElapsedMilliseconds < timeoutMs)
            {
                lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
                if (lines.Length >= count) break;
                Thread.Sleep(100);
            }
            Thread.Sleep(300);
            return File.Exists(path) ? File.ReadAllLines(path) : lines;
        }
    }
}
