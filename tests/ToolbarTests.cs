/*
 * Drives the toolbar control from the shared HostFixture through its public callbacks and checks
 * what they visibly do: button state and width, lines in the host log, forms that open, rows in
 * the SQLite files in the fixture's data folder, and what the servers under stubs/Servers stored.
 * Every test in the "Host" collection shares one fixture, so the toolbar and its databases keep
 * their state from test to test. That is why tests key their rows with fresh GUIDs instead of
 * expecting empty tables. Server pushes finish asynchronously, so those checks poll with
 * HostFixture.PumpUntil.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LyncHost;
using LyncplusProxy;
using LyncPlusSkin;
using Microsoft.Lync.Model;
using Xunit;

namespace LyncPlus.Tests
{
    /// <summary>
    /// xUnit runs the tests of the "Host" collection one at a time and gives them a single shared
    /// HostFixture instance.
    /// </summary>
    [Collection("Host")]
    public class ToolbarTests
    {
        readonly HostFixture fx;
        readonly ProxyCtrl toolbar;
        public ToolbarTests(HostFixture fx) { this.fx = fx; toolbar = (ProxyCtrl)fx.Host.Main.Toolbar; }

        ToolStripItem Button(string name)
        {
            // The item is found by the name "toolStrip" + name + "Button" on the first ToolStrip.
            // An unknown name gives null, so the test fails at its first use.
            return toolbar.Controls.OfType<ToolStrip>().First().Items["toolStrip" + name + "Button"];
        }

        /// <summary>
        /// The history file lives in the fixture's data folder, and the toolbar creates it on load,
        /// as the first test checks.
        /// </summary>
        string HistoryDb { get { return Path.Combine(fx.DataDir, "LyncplusLocalHistoryData.tangram"); } }

        [Fact]
        public void Load_CreatesTheHistoryAndLocalDatabases()
        {
            // Assert.Contains on the joined string is a substring check, so these history checks
            // need each table to be present but allow others as well.
            string tables = string.Join(",", TestPaths.Query(HistoryDb, "select name from sqlite_master where type='table' order by name").Rows.Cast<DataRow>().Select(r => r[0]));
            Assert.Contains("BroadcastMsg", tables);
            Assert.Contains("GroupInfo", tables);
            Assert.Contains("IMHistoryRecord", tables);
            Assert.Contains("Subject", tables);
            string local = string.Join(",", TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "select name from sqlite_master where type='table' order by name").Rows.Cast<DataRow>().Select(r => r[0]));
            // This is an exact match, so the local file must hold exactly these three tables.
            // SQLite's binary ordering sorts them as "SMSSend2" ('2' < 'F'), "SMSSendForDept",
            // then "SelfInfo" ('M' < 'e').
            Assert.Equal("SMSSend2,SMSSendForDept,SelfInfo", local);
        }

        [Fact]
        public void Counters_ShowAndHideTheButtons_AndTheWidthFollows()
        {
            // The second argument picks the counter: 0 drives the Msg button and 1 the Email
            // button. A count of 3 gives the text "(3) " with a trailing space.
            toolbar.OnNotifyInfoMsg(3, 0);
            Assert.True(Button("Msg").Visible);
            Assert.Equal("(3) ", Button("Msg").Text);
            Assert.Equal("您有(3)条离线消息 ", Button("Msg").ToolTipText);
            // The width is measured while only Msg is shown, so showing Email must make it larger.
            int withMsg = toolbar.GetWidth();
            toolbar.OnNotifyInfoMsg(7, 1);
            Assert.True(Button("Email").Visible);
            Assert.Equal("(7) ", Button("Email").Text);
            Assert.True(toolbar.GetWidth() > withMsg);
            // The toolbar reports each new width to the host, which logs it as "host: SetWidth
            // <n>".
            Assert.True(HostFixture.Logged("host: SetWidth " + toolbar.GetWidth()));
            // With both counts at zero, the width must equal the PSW button's width alone.
            toolbar.OnNotifyInfoMsg(0, 0);
            toolbar.OnNotifyInfoMsg(0, 1);
            Assert.False(Button("Msg").Visible);
            Assert.False(Button("Email").Visible);
            Assert.Equal(Button("PSW").Width, toolbar.GetWidth());
        }

        [Fact]
        public void Buttons_AskTheHostForTheMenuAndTab_AndOpenTheAboutBox()
        {
            // The Msg button asks the host for the "offlinemsg" popup menu with an empty list. The
            // Email button asks the host to activate tab page 1.
            Button("Msg").PerformClick();
            Assert.True(HostFixture.Logged("host: PopupMenu offlinemsg []"));
            Button("Email").PerformClick();
            Assert.True(HostFixture.Logged("host: ActiveTabPage 1"));
            Assert.Equal("LyncPlus", Button("PSW").ToolTipText);
            Button("PSW").PerformClick();
            // Last picks the newest about box in case earlier forms are still open. The box is
            // closed at the end so it does not leak into later tests.
            VersionFrm about = Application.OpenForms.OfType<VersionFrm>().Last();
            Assert.Equal("LyncPlus", about.Text);
            Assert.Contains(about.Controls.Cast<Control>(), c => c.Text == "版本：2.0");
            Assert.Contains(about.Controls.Cast<Control>(), c => c.Text == "IM client plug-ins");
            about.Close();
        }

        [Fact]
        public void Notices_PopUp_AndAClickIsRecordedReadByTheServer()
        {
            // The popup must sit flush with the bottom-right corner of the primary screen's
            // working area.
            toolbar.OnShowNotifyInfoMsg("Fire drill", "At 3pm", "", 5000, "Admin", "HR", "2026-12-13");
            LyncPlusSkinDlg popup = Application.OpenForms.OfType<LyncPlusSkinDlg>().Last();
            Assert.Equal("Fire drill", popup.Text);
            Assert.Equal(Screen.PrimaryScreen.WorkingArea.Right, popup.Right);
            Assert.Equal(Screen.PrimaryScreen.WorkingArea.Bottom, popup.Bottom);
            popup.Close();

            string id = Guid.NewGuid().ToString("N");
            string detail = null;
            // Detail must already be set when OnClickNotifyInfoMsg returns, so the call blocks
            // while the detail form is open. A WinForms timer on the same thread polls every 300
            // ms, records the form's title and closes it, which lets the call return.
            var timer = new Timer { Interval = 300 };
            timer.Tick += delegate { var f = Application.OpenForms.OfType<InfoDetail>().FirstOrDefault(); if (f != null) { timer.Stop(); detail = f.Text; f.Close(); } };
            timer.Start();
            Assert.True(toolbar.OnClickNotifyInfoMsg(id, "Fire drill", "At 3pm", "Admin", "HR", "2026-12-13"));
            Assert.Equal("Fire drill", detail);
            // The click is reported to the broadcast server, which stores the notice id.
            Assert.Contains("<MarqueeMsgID>" + id + "</MarqueeMsgID>", TestPaths.ServerStore("broadcast"));
            // An empty notice id makes the click return false.
            Assert.False(toolbar.OnClickNotifyInfoMsg("", "x", "x", "x", "x", "x"));
        }

        [Fact]
        public void Messages_AreStoredWithTheirSubjectOnce_AndType1GoesToThePushService()
        {
            string group = Guid.NewGuid().ToString();
            string text = "note " + group;
            // The text is taken from the DIV content with its tags removed, not from the empty
            // text argument.
            toolbar.IMContentInformation(group, "sip:a@example.com", "Alice", "sip:bob@example.com", "<DIV>" + text + "</DIV>", "", "Plans", 1, fx.Host.Conv.Handle);
            toolbar.IMContentInformation(group, "sip:a@example.com", "Alice", "sip:bob@example.com", "<p>raw</p>", "", "Plans", 3, fx.Host.Conv.Handle);
            DataTable rows = TestPaths.Query(HistoryDb, "select TxtContents, MessageType from IMHistoryRecord where groupID=? order by IMID", group);
            // The flattened rows must read (text, 1) and then ("", 1). The type 3 call with a raw
            // paragraph stores empty text, and both rows hold type 1.
            Assert.Equal(new[] { text, "1", "", "1" }, rows.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray).Select(v => v.ToString()));
            // Two messages in the same group still leave only one Subject row.
            Assert.Equal(1L, TestPaths.Query(HistoryDb, "select count(*) from Subject where groupID=?", group).Rows[0][0]);
            Assert.True(HostFixture.PumpUntil(() => TestPaths.ServerStore("pushmessage").Contains(text)));
            // The recipient is pushed without its "sip:" prefix.
            Assert.Contains("<MsgTo>bob@example.com</MsgTo>", TestPaths.ServerStore("pushmessage"));
        }

        [Fact]
        public void AFailedOfflineMessage_IsReportedInTheConversationWindow()
        {
            // The private push URL is redirected to an endpoint that cannot answer. The finally
            // block restores it so later tests in the shared fixture still reach the server.
            FieldInfo url = typeof(ProxyCtrl).GetField("_url", BindingFlags.NonPublic | BindingFlags.Instance);
            string saved = (string)url.GetValue(toolbar);
            Assert.Equal("http://127.0.0.1/PushMessage/PushMessageService.asmx", saved);
            url.SetValue(toolbar, "http://127.0.0.1:9/none.asmx");
            try
            {
                toolbar.IMContentInformation("G-fail", "sip:a@example.com", "Alice", "sip:carol@example.com", "<DIV>lost</DIV>", "lost", "", 1, fx.Host.Conv.Handle);
                // The send fails asynchronously and is reported as a WriteInfo line on the host
                // log, naming the recipient without "sip:".
                Assert.True(HostFixture.PumpUntil(() => NativeHost.Log.Any(l => l.StartsWith("host: WriteInfo") && l.Contains("离线消息发送失败: carol@example.com"))));
            }
            finally { url.SetValue(toolbar, saved); }
        }

        [Fact]
        public void RefreshData_ReusesTheGroupOfAKnownConversation_AndUpdatesItsMembers()
        {
            // A unique sip string guarantees that no group matches before the first call.
            string sips = "sip:x" + Guid.NewGuid().ToString("N") + "@example.com";
            string sql = "select * from GroupInfo where Sips='" + sips + "'";
            string id = toolbar.RefreshData(sips, "X^Y", sql, 9);
            // The member count follows the number of ^-separated names: "X^Y" gives 2.
            Assert.Equal("2", TestPaths.Query(HistoryDb, "select membercount from GroupInfo where groupID=?", id).Rows[0][0].ToString());
            // The lookup query finds the existing group, so the same id comes back and Names and
            // membercount are rewritten ("X^Y^Z" gives 3).
            Assert.Equal(id, toolbar.RefreshData(sips, "X^Y^Z", sql, 0));
            Assert.Equal("X^Y^Z|3", string.Join("|", TestPaths.Query(HistoryDb, "select Names, membercount from GroupInfo where groupID=?", id).Rows[0].ItemArray));
            Assert.NotEqual(id, toolbar.RefreshData(sips + "2", "X", "select * from GroupInfo where Sips='" + sips + "2'", 1));
        }

        [Fact]
        public void IMHistoryRecordReady_MigratesAnOldTableWithoutIMID_AndTellsListeners()
        {
            string group = "old-" + Guid.NewGuid().ToString("N");
            var seen = new List<string>();
            RefreshData listener = msg => seen.Add(msg);
            ProxyCtrl.RefreshDateEvent += listener;
            try
            {
                // This builds the old table layout without IMID. The values bind to the ? marks in
                // order across both inserts: group, "sip:o", "O", the DIV text and "it's old" fill
                // the first insert, and group fills the second. The apostrophe and the NULL
                // MessageType are edge cases the migration must survive.
                TestPaths.Query(HistoryDb, "drop table IMHistoryRecord; create table IMHistoryRecord(groupID Nvarchar(40),sip NVARCHAR(30),dispname NVARCHAR(20),Contents NVARCHAR(2000),TxtContents NVARCHAR(2000),Subject NVARCHAR(100),ReceiveTime DATETIME, MessageType INT);" +
                    "insert into IMHistoryRecord values(?,?,?,?,?,'','2026-12-01 09:00:00',0);" +
                    "insert into IMHistoryRecord values(?,'sip:o','O','','no type','','2026-12-01 09:01:00',NULL)", group, "sip:o", "O", "<DIV>it's old</DIV>", "it's old", group);
                // The migration must carry both rows into a table with IMID and keep ReceiveTime
                // as the same DateTime. It must drop the orgIMHistoryRecord table, raise
                // RefreshDateEvent exactly once, and clear IsHistoryRecordUpdate.
                toolbar.IMHistoryRecordReady();
                DataTable moved = TestPaths.Query(HistoryDb, "select TxtContents, ReceiveTime from IMHistoryRecord where groupID=? and IMID is not null order by ReceiveTime", group);
                Assert.Equal("it's old|no type", string.Join("|", moved.Rows.Cast<DataRow>().Select(r => r[0])));
                Assert.Equal(new DateTime(2026, 12, 1, 9, 0, 0), moved.Rows[0][1]);
                Assert.Equal(0L, TestPaths.Query(HistoryDb, "select count(*) from sqlite_master where name='orgIMHistoryRecord'").Rows[0][0]);
                Assert.Equal(new[] { "invoke from ProxyCtrl" }, seen);
                Assert.False(ProxyCtrl.IsHistoryRecordUpdate);
            }
            finally { ProxyCtrl.RefreshDateEvent -= listener; }
        }

        [Fact]
        public void APhoneNumberChange_IsStoredLocally_AndSentToThePushService()
        {
            // A random 8-digit number makes the server-store match specific to this run.
            string mobile = new Random().Next(10000000, 99999999).ToString();
            var endpoints = new List<object> { new ContactEndpoint(ContactEndpointType.MobilePhone, "(139)" + mobile), new ContactEndpoint(ContactEndpointType.WorkPhone, "8888") };
            // Setting the self contact's endpoints triggers the toolbar's handler. The mobile
            // value "(139)" + mobile is pushed and stored as "139" + mobile, with the parentheses
            // removed.
            LyncClient.GetClient().Self.Contact.SetContactInformation(ContactInformationType.ContactEndpoints, endpoints);
            Assert.True(HostFixture.PumpUntil(() => TestPaths.ServerStore("pushmessage").Contains("<MobilePhone>139" + mobile + "</MobilePhone>")));
            Assert.Contains("<WorkPhone>8888</WorkPhone>", TestPaths.ServerStore("pushmessage"));
            Assert.Equal("139" + mobile, TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "select PropertyValue from SelfInfo where PropertyName='MobilePhone'").Rows[0][0]);
        }
    }
}
