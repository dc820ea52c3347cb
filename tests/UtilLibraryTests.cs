/*
 * Exercises the static file, hash, regex, network, environment and process helpers of the utility
 * library, mostly through their edge cases. The file tests each use their own fresh temporary
 * folder from TestPaths.NewDir, so they do not depend on one another. The environment test changes
 * process-wide variables, and those changes stay in effect for the rest of the run.
 */
using System;
using System.Diagnostics;
using System.IO;
using com.baidu.utilLibrary;
using Xunit;

namespace LyncPlus.Tests
{
    public class UtilLibraryTests
    {
        [Fact]
        public void RenameFile_BacksUpAsDelete_AndRecoveryFileRestores()
        {
            string dir = TestPaths.NewDir();
            string file = TestPaths.Write(dir, "a.dll", "old");
            TestPaths.Write(dir, "a.dll.delete", "stale backup");
            // RenameFile moves a.dll to a.dll.delete and overwrites the stale backup, as the "old"
            // content then shows.
            Assert.True(FileUtil.RenameFile(file));
            Assert.False(File.Exists(file));
            Assert.Equal("old", File.ReadAllText(file + ".delete"));

            // an update wrote a new file under the original name: the rollback puts the old one back
            File.WriteAllText(file, "new");
            // RecoveryFile writes the backup over the file now under the original name and removes
            // the .delete copy.
            FileUtil.RecoveryFile(dir);
            Assert.Equal("old", File.ReadAllText(file));
            Assert.False(File.Exists(file + ".delete"));
            // A missing file gives false instead of throwing.
            Assert.False(FileUtil.RenameFile(Path.Combine(dir, "missing.dll")));

            // a read-only file is not backed up, and its write handle is not left open
            File.SetAttributes(file, FileAttributes.ReadOnly);
            Assert.False(FileUtil.RenameFile(file));
            File.SetAttributes(file, FileAttributes.Normal);
            // Opening the file for writing would throw if RenameFile had left its handle open.
            using (new FileStream(file, FileMode.Open, FileAccess.Write)) { }
        }

        [Fact]
        public void DeleteFile_DropsOnlyBackups()
        {
            string dir = TestPaths.NewDir();
            string file = TestPaths.Write(dir, "a.dll", "x");
            TestPaths.Write(dir, "b.dll.delete", "backup");
            // Only files ending in .delete are removed; a.dll stays.
            FileUtil.DeleteFile(dir);
            Assert.False(File.Exists(Path.Combine(dir, "b.dll.delete")));
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void ReadFile_SizeOnDisk_AndParentPath()
        {
            string dir = TestPaths.NewDir();
            string file = Path.Combine(dir, "data.bin");
            File.WriteAllBytes(file, new byte[5000]);
            Assert.Equal(5000, FileUtil.ReadFile(file).Length);
            // A 5000-byte file is expected to report 8, so the result is not the plain byte count.
            Assert.Equal(8f, FileUtil.GetSizeOnDisk(file));
            Assert.True(FileUtil.IsExistWithAbsPath(file));
            Assert.Equal(@"Plugins\Sub", FileUtil.GetParentPath(@"Plugins\Sub\a.dll"));
            Assert.Equal(@"C:\", FileUtil.GetDriveName(@"C:\x\y"));
            // An unknown drive name gives false instead of throwing.
            Assert.False(FileUtil.HasFreeSpace("no such drive", 1));
        }

        [Fact]
        public void MD5_MatchesUppercaseHash_RejectsMismatch_AndReportsAMissingFile()
        {
            string file = TestPaths.Write(TestPaths.NewDir(), "r.txt", "LyncPlus 2.1\n");
            string md5 = MD5Util.ComputeMD5(file);
            // The hash must be 32 uppercase hex digits. Comparison is case-sensitive, so the
            // lowercase form fails, and a missing file gives false.
            Assert.Matches("^[0-9A-F]{32}$", md5);
            Assert.True(MD5Util.CompareMD5(file, md5));
            Assert.False(MD5Util.CompareMD5(file, md5.ToLowerInvariant()));
            Assert.False(MD5Util.CompareMD5(file + ".missing", md5));
        }

        [Fact]
        public void RegexUtil_MatchesPatterns_AndTreatsABadPatternAsNoMatch()
        {
            Assert.True(RegexUtil.isMatched("127.0.0.1", @"^127\.0\.0\.\d+$"));
            Assert.False(RegexUtil.isMatched("10.0.0.1", @"^127\."));
            // An invalid pattern such as "([" gives false instead of throwing.
            Assert.False(RegexUtil.isMatched("127.0.0.1", "(["));
        }

        [Fact]
        public void IpUtil_FindsTheAddressUsedToReachTheServer()
        {
            // getCurrentLocalIp returns the local address used to reach the server, which is
            // loopback here. getLocalIp may return "?".
            Assert.Equal("127.0.0.1", IpUtil.getCurrentLocalIp());
            string ip = IpUtil.getLocalIp();
            Assert.True(ip == "?" || System.Net.IPAddress.TryParse(ip, out _));
        }

        [Fact]
        public void OSEnvironment_ProgramFilesAndRegistryRoot()
        {
            // With AMD64 the helper reads ProgramFiles(x86). With x86 it falls back to the
            // SpecialFolder.ProgramFiles path.
            Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "AMD64");
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", "/opt/x86");
            Assert.Equal("/opt/x86", OSEnvironmentUtil.getX86ProgramFile());
            Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "x86");
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), OSEnvironmentUtil.getX86ProgramFile());
            Assert.False(OSEnvironmentUtil.GetApplicationRoot(out string root));
            Assert.Null(root);
        }

        [Fact]
        public void ProgressUtil_FindsAProcessByExeName_AndIgnoresWhatItCannotStart()
        {
            // The name is passed with the ".exe" suffix and matched against running process names.
            // The last two calls pass only if they do not throw.
            Assert.True(ProgressUtil.isProgressRunning(Process.GetCurrentProcess().ProcessName + ".exe"));
            Assert.False(ProgressUtil.isProgressRunning("no-such-program.exe"));
            ProgressUtil.closeProgress("no-such-program.exe");
            ProgressUtil.StartProgress("/nonexistent/program");
        }
    }
}
