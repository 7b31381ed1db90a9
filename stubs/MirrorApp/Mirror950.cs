// Stand-in for the digital-board mirroring tool (a device tool that projects this PC's screen to the
// classroom's digital boards): mirror950, the command the launcher runs through %ComSpec% /c, and
// start_mirror950.exe, the tool's resident part the launcher starts when no process of that name runs
// (this same program under that name). The boards the tool reaches are kept in boards.txt beside the
// exe, one a line: <AccessPointID>,<DeviceName>,<status>; status: ready, busy (another user projects
// to it), offline, inuse (this PC projects to it) or 4:full (4-screen mode).
//   mirror950 -l         the boards: <AccessPointID>,<DeviceName>,<status>;...  or none
//   mirror950 -i <id>    the board's status (offline when the tool does not reach it)
//   mirror950 -s <id> 0  starts projecting to a ready board: ok, else the board's status
//   mirror950 -e <id>    ends projecting to the board: ok, else an error
// Answers end in CRLF, as a Windows console tool's do.
// start_mirror950.exe runs while start_mirror950.pid beside it holds its process id: a newer start
// takes over, and removing the file ends it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace MirrorApp
{
    public static class Mirror950
    {
        private static readonly string exe = Assembly.GetEntryAssembly().Location;
        private static readonly string boardsFile = Path.Combine(Path.GetDirectoryName(exe), "boards.txt");

        public static int Main(string[] args)
        {
            if (Path.GetFileNameWithoutExtension(exe) == "start_mirror950")
            {
                return Resident();
            }
            List<string[]> boards = File.ReadAllLines(boardsFile).Where(line => line.Trim() != "").Select(line => line.Split(new[] { ',' }, 3)).ToList();
            string[] board = args.Length > 1 ? boards.FirstOrDefault(b => b[0] == args[1]) : null;
            string status = board == null ? "offline" : board[2];
            string answer;
            if (args.Length == 1 && args[0] == "-l")
            {
                answer = boards.Count == 0 ? "none" : string.Join(";", boards.Select(b => string.Join(",", b)));
            }
            else if (args.Length == 2 && args[0] == "-i")
            {
                answer = status;
            }
            else if (args.Length == 3 && args[0] == "-s")
            {
                answer = status == "ready" ? "ok" : status;
                if (status == "ready") board[2] = "inuse";
            }
            else if (args.Length == 2 && args[0] == "-e")
            {
                answer = status == "inuse" ? "ok" : "error: not projecting to " + args[1];
                if (status == "inuse") board[2] = "ready";
            }
            else
            {
                Console.Error.WriteLine("usage: mirror950 -l | -i <id> | -s <id> 0 | -e <id>");
                return 1;
            }
            File.WriteAllLines(boardsFile, boards.Select(b => string.Join(",", b)));
            Console.Out.Write(answer + "\r\n");
            return 0;
        }

        private static int Resident()
        {
            string pidFile = Path.Combine(Path.GetDirectoryName(exe), "start_mirror950.pid");
            string pid = Process.GetCurrentProcess().Id.ToString();
            File.WriteAllText(pidFile, pid);
            while (Read(pidFile) == pid)
            {
                Thread.Sleep(500);
            }
            return 0;
        }

        private static string Read(string file)
        {
            try
            {
                return File.ReadAllText(file);
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
