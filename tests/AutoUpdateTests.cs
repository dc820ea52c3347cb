/*
 * Checks AppUpdater's update decision against a server list and a local version file written into
 * a fresh folder. A block is chosen by IP pattern and by version. The tests expect the 2.1 block,
 * whose patterns include ^127\.0\.0\.1$, to be chosen over 3.0, and no update once that pattern is
 * replaced. The last test fetches the list from the test server instead of a local file.
 */
using System.Collections;
using System.IO;
using AutoUpdate;
using Xunit;

namespace LyncPlus.Tests
{
    public class AutoUpdateTests
    {
        /// <summary>
        /// The 3.0 block's only pattern is ^10\.9\., which the tests expect not to match. The
        /// second 2.1 file has a blank Action, an empty MD5 and no Folder.
        /// </summary>
        const string ServerXml = @"<AutoUpdater><UpdateVersions Name='3.0'><IPs><IP>^10\.9\.</IP></IPs><Location>http://other/</Location><Files><File Name='x' Size='1'/></Files></UpdateVersions>
<UpdateVersions Name='2.1'><IPs><IP>^192\.</IP><IP>^127\.0\.0\.1$</IP></IPs><Location>http://127.0.0.1/Update/2.1/</Location><Files>
<File Name='LyncPlus.dll' Action='Update' Folder='Plugins' MD5='ABC' Size='120'/>
<File Name='readme.txt' Action=' ' MD5='' Size='2'/></Files></UpdateVersions></AutoUpdater>";

        /// <summary>
        /// The local file holds only the installed version. The updater is disposed once the check
        /// returns.
        /// </summary>
        static bool Check(string serverXml, string localVersion, out Hashtable files, out string location, out string version)
        {
            string dir = TestPaths.NewDir();
            string server = TestPaths.Write(dir, "server.xml", serverXml);
            string local = TestPaths.Write(dir, "local.xml", "<AutoUpdater><Application><Version>" + localVersion + "</Version></Application></AutoUpdater>");
            using (var updater = new AppUpdater())
                return updater.CheckForUpdate(server, local, out files, out location, out version);
        }

        [Fact]
        public void CheckForUpdate_ListsFilesOfTheVersionWhoseIpPatternMatches()
        {
            Assert.True(Check(ServerXml, "2.0", out Hashtable files, out string location, out string version));
            Assert.Equal("2.1", version);
            Assert.Equal("http://127.0.0.1/Update/2.1/", location);
            Assert.Equal(2, files.Count);
            // Files are keyed 0, 1… in list order. Each is an array: name, version, action,
            // folder, MD5, size.
            Assert.Equal(new[] { "LyncPlus.dll", "2.1", "Update", "Plugins", "ABC", "120" }, (string[])files[0]);
            // blank or missing Action, MD5 and Folder read as empty
            Assert.Equal(new[] { "readme.txt", "2.1", "", "", "", "2" }, (string[])files[1]);
        }

        [Fact]
        public void CheckForUpdate_NoUpdateWhenLocalIsSameOrNewer()
        {
            Assert.False(Check(ServerXml, "2.1", out _, out _, out _));
            Assert.False(Check(ServerXml, "2.5", out _, out _, out _));
        }

        [Fact]
        public void CheckForUpdate_ComparesVersionsNumberByNumber()
        {
            // "2.10" is newer than "2.9" because 10 > 9, although a string comparison would put it
            // first. "2.1.3" is newer than "2.1" because of its extra number.
            Assert.True(Check(ServerXml.Replace("Name='2.1'", "Name='2.10'"), "2.9", out _, out _, out _));
            Assert.True(Check(ServerXml.Replace("Name='2.1'", "Name='2.1.3'"), "2.1", out _, out _, out string version));
            Assert.Equal("2.1.3", version);
        }

        [Fact]
        public void CheckForUpdate_NoMatchingIpOrMissingFileIsNoUpdate()
        {
            // With no matching IP, the files table is null.
            Assert.False(Check(ServerXml.Replace(@"^127\.0\.0\.1$", "^172\\."), "2.0", out Hashtable files, out _, out _));
            Assert.Null(files);
            using (var updater = new AppUpdater())
                Assert.False(updater.CheckForUpdate("/nonexistent/server.xml", "/nonexistent/local.xml", out files, out _, out _));
            // With missing files, the files table is empty rather than null.
            Assert.Empty(files);
        }

        [Fact]
        public void DownAutoUpdateFile_FetchesTheServerListFromTheUpdateServer()
        {
            // The test does not create the "down" subfolder, so it expects DownAutoUpdateFile to
            // save the list there itself.
            string dir = Path.Combine(TestPaths.NewDir(), "down");
            using (var updater = new AppUpdater { UpdaterUrl = TestPaths.Server + "/Update/UpdateList.xml" })
                updater.DownAutoUpdateFile(dir, "UpdateList.xml");
            Assert.Contains("<UpdateVersions Name=\"2.1\">", File.ReadAllText(Path.Combine(dir, "UpdateList.xml")));
        }
    }
}
