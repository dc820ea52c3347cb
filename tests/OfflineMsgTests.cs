/*
 * Feeds offline-message payloads to the message saver and checks the rows in the local history
 * SQLite file. Each Sender element holds time|text entries, each ended by End. Entries whose time
 * does not parse are skipped. Each sender's messages go into a group shared with the local user.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using OfflineMsgBackgroundWorker;
using Xunit;

namespace LyncPlus.Tests
{
    [Collection("Host")]
    public class OfflineMsgTests
    {
        const string End = "F45F0CED69894fc3B6CB25B797950F29";
        readonly HostFixture fx;
        public OfflineMsgTests(HostFixture fx) { this.fx = fx; }

        [Fact]
        public void OfflineMessages_AreStoredOnceEach_UnderTheGroupOfThePair()
        {
            // A random tag in every text lets the queries pick out this test's rows from the
            // shared database.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The second entry's time does not parse, so it is dropped. The third has its leading
            // marker removed from the stored text. The trailing slash adds no row, which leaves
            // three rows across the two senders.
            string payload = "<Sender Sip=\"ann" + tag + "@example.com\" Name=\"Ann\">2026-12-01 09:00:00|hi " + tag + End + "not a time|skipped" + End +
                "2026-12-01 09:01:00|AE7A0F03EE36499cA2DCFE9B9B3A92D2there " + tag + End + "/</Sender>" +
                "<Sender Sip=\"ben" + tag + "@example.com\" Name=\"Ben\">2026-12-01 10:00:00|yo " + tag + End + "</Sender>";
            // The asynchronous action path runs first. The direct SaveOfflineMsg call then repeats
            // the same payload, and the count staying at three shows repeats are not stored again.
            LyncCLRConnector.AsynAction("SaveOfflineMsg|" + payload, fx.Host.Main.Toolbar.Handle);
            Assert.True(HostFixture.PumpUntil(() => TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalHistoryData.tangram"), "select count(*) from IMHistoryRecord where TxtContents like ?", "%" + tag).Rows[0][0].ToString() == "3"));
            new OfflineMsgRequest().SaveOfflineMsg(payload);

            DataTable rows = TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalHistoryData.tangram"), "select sip, dispname, TxtContents, ReceiveTime, MessageType, groupID from IMHistoryRecord where TxtContents like ? order by ReceiveTime", "%" + tag);
            Assert.Equal(3, rows.Rows.Count);
            Assert.Equal("sip:ann" + tag + "@example.com|Ann|hi " + tag + "|1", string.Join("|", rows.Rows[0]["sip"], rows.Rows[0]["dispname"], rows.Rows[0]["TxtContents"], rows.Rows[0]["MessageType"]));
            Assert.Equal("there " + tag, rows.Rows[1]["TxtContents"]);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), Convert.ToDateTime(rows.Rows[2]["ReceiveTime"]));
            // Both messages from one sender share a group, and the other sender gets another. Sips
            // and Names list the local user first.
            Assert.Equal(rows.Rows[0]["groupID"], rows.Rows[1]["groupID"]);
            Assert.NotEqual(rows.Rows[0]["groupID"], rows.Rows[2]["groupID"]);
            DataRow group = TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalHistoryData.tangram"), "select Sips, Names, membercount from GroupInfo where groupID=?", rows.Rows[0]["groupID"]).Rows[0];
            Assert.Equal("|sip:tester@example.com|ann" + tag + "@example.com|", group["Sips"]);
            Assert.Equal("Tester^Ann", group["Names"]);
        }

        [Fact]
        public void APayloadWithoutSenders_StoresNothing()
        {
            string before = TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalHistoryData.tangram"), "select count(*) from IMHistoryRecord").Rows[0][0].ToString();
            // A payload with no Sender element and an empty payload both leave the row count
            // unchanged.
            new OfflineMsgRequest().SaveOfflineMsg("2026-12-01 09:00:00|no sender" + End);
            new OfflineMsgRequest().SaveOfflineMsg("");
            Assert.Equal(before, TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalHistoryData.tangram"), "select count(*) from IMHistoryRecord").Rows[0][0].ToString());
        }
    }
}
