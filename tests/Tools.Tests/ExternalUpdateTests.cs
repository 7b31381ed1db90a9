using System.IO;
using Xunit;

namespace Tools.Tests
{
    /// <summary>ExternalUpdate.exe run under mono from a folder one level below the install root.</summary>
    public class ExternalUpdateTests
    {
        static string Install(out string exeDir)
        {
            string root = Parts.NewTempDir();
            exeDir = Path.Combine(root, "ExternalUpdate");
            Parts.CopyDir(Parts.Output("002_ExternalUpdate"), exeDir);
            return root;
        }

        [Fact]
        public void CopiesTheStagedTreeOverTheInstallRootAndRemovesIt()
        {
            string root = Install(out string exeDir);
            string staging = Path.Combine(root, "VelvoMex", "ExternalUpdate");
            Directory.CreateDirectory(Path.Combine(staging, "OkuLink"));
            File.WriteAllText(Path.Combine(staging, "a.txt"), "new a");
            File.WriteAllText(Path.Combine(staging, "OkuLink", "b.txt"), "new b");
            File.WriteAllText(Path.Combine(root, "a.txt"), "old a");

            Assert.Equal(0, Parts.Run("mono", "ExternalUpdate.exe", exeDir, 30000));

            Assert.Equal("new a", File.ReadAllText(Path.Combine(root, "a.txt")));
            Assert.Equal("new b", File.ReadAllText(Path.Combine(root, "OkuLink", "b.txt")));
            Assert.False(Directory.Exists(staging));
            Assert.True(Directory.Exists(Path.Combine(root, "VelvoMex")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void WithoutAStagingFolderNothingChanges()
        {
            string root = Install(out string exeDir);

            Assert.Equal(0, Parts.Run("mono", "ExternalUpdate.exe", exeDir, 30000));

            Assert.Equal(new[] { exeDir }, Directory.GetDirectories(root));
            Assert.Empty(Directory.GetFiles(root));
            Directory.Delete(root, true);
        }
    }
}
