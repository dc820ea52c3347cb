using System;
using System.Data;
using System.Data.SQLite;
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

        /// What a stand-in server stored (stubs/Servers/App_Data/<name>.store.xml), or "".
        public static string ServerStore(string name)
        {
            string path = Path.Combine(RepoRoot, "stubs/Servers/App_Data", name + ".store.xml");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// A query on one of the SQLite files the parts keep in the data folder; values bind to its ? in order.
        public static DataTable Query(string db, string sql, params object[] values)
        {
            using (var conn = new SQLiteConnection("Data Source=" + db))
            using (var adapter = new SQLiteDataAdapter(sql, conn))
            {
                foreach (object value in values) adapter.SelectCommand.Parameters.Add(new SQLiteParameter { Value = value });
                var t = new DataTable();
                adapter.Fill(t);
                return t;
            }
        }

        public static string Write(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }
    }
}
