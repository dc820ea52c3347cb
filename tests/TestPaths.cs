using System;
using System.IO;

namespace LyncPlus.Tests
{
    /// Temporary folders for one test, and the stand-in servers' address (stubs/Servers, started by .ci/run).
    static class TestPaths
    {
        public const string Server = "http://127.0.0.1";

        /// The checkout (the test assembly runs from tests/bin/Debug).
        public static string RepoRoot
        {
            get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../..")); }
        }

        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lyncplus-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Write(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
