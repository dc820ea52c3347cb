using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LyncHost;
using Xunit;

namespace LyncPlus.Tests
{
    /// The host example, started once for all tests that need the bridge (as the README starts it).
    public class HostFixture
    {
        public readonly HostApp Host;
        public readonly string DataDir;

        public HostFixture()
        {
            DataDir = TestPaths.NewDir();
            Host = new HostApp("sip:tester@example.com", "Tester", DataDir);
        }

        /// Pumps the UI until the condition holds (or the time is up).
        public static bool PumpUntil(Func<bool> condition, int ms = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!condition() && DateTime.Now < end) HostApp.Pump(20);
            return condition();
        }

        public static bool Logged(string line)
        {
            lock (NativeHost.Log) return NativeHost.Log.Contains(line);
        }
    }

    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture> { }
}
