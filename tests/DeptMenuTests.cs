/*
 * Runs the department right-menu actions end to end. HostApp.WhenOpen fills in and submits the SMS
 * and broadcast forms, and the results are checked in the test servers' stores and in the local
 * data file. The audio-call and add-friend actions are checked against the client's automation
 * record and its first contact group. The version page is checked with and without its URL
 * setting.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DeptMessageEdit;
using LyncHost;
using Microsoft.Lync.Model;
using Xunit;

namespace LyncPlus.Tests
{
    [Collection("Host")]
    public class DeptMenuTests
    {
        readonly HostFixture fx;
        public DeptMenuTests(HostFixture fx) { this.fx = fx; }

        [Fact]
        public void SmsToADepartment_IsQueuedAndReachesTheSmsService()
        {
            // A unique text lets the asserts find this run's message among all stored ones.
            string text = "dept " + Guid.NewGuid().ToString("N");
            string state = null;
            HostApp.WhenOpen("SmsFrm", f => { f.Controls["txtContent"].Text = text; ((Button)f.Controls["btnSend"]).PerformClick(); },
                f => (state = f.Controls["lblState"].Text).StartsWith("短信提交"));
            new SmsSubmit().RightMenuAction("D2", "", new TreeNode("研发部") { Name = "D2" }, "", "");
            Assert.Equal("短信提交完成!", state);
            Assert.Contains(text, TestPaths.ServerStore("sms"));
            // The queued row carries the department id, the node text and IsSend 1.
            Assert.Equal("D2|研发部|1", string.Join("|", TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "select ReceiveDeptNo, ReceiveDeptName, IsSend from SMSSendForDept where SendContent=?", text).Rows[0].ItemArray));
        }

        [Fact]
        public void BroadcastToADepartment_ReachesTheBroadcastServer()
        {
            string subject = "news " + Guid.NewGuid().ToString("N");
            string state = null;
            HostApp.WhenOpen("BroadFrm", f => { f.Controls["txtSubject"].Text = subject; f.Controls["txtContent"].Text = "body"; ((Button)f.Controls["btnPublish"]).PerformClick(); },
                f => (state = f.Controls["lblState"].Text) != "");
            // The node has no Name, so the DeptID in the store comes from the first argument.
            new PulishMsg().RightMenuAction("D1", "", new TreeNode("总部"), "", "");
            Assert.StartsWith("发布结果：", state);
            string store = TestPaths.ServerStore("broadcast");
            Assert.Contains("<Subject>" + subject + "</Subject>", store);
            Assert.Contains("<DeptID>D1</DeptID>", store);
        }

        [Fact]
        public void AudioCall_StartsWithEveryUser_AndAnUnclosedUserIsRefused()
        {
            var started = LyncClient.GetAutomation().StartedConversations;
            int before = started.Count;
            new LyncCall().AddLyncCall("<User>sip:a@example.com</User><User>sip:b@example.com</User>");
            Assert.Equal(before + 1, started.Count);
            Assert.Equal(Microsoft.Lync.Model.Extensibility.AutomationModalities.Audio, started.Last().Modalities);
            Assert.Equal(new[] { "sip:a@example.com", "sip:b@example.com" }, started.Last().Participants);
            // A <User> that is never closed throws ArgumentOutOfRangeException and starts no
            // conversation, as the unchanged count shows.
            Assert.Throws<ArgumentOutOfRangeException>(() => new LyncCall().AddLyncCall("<User>sip:a@example.com"));
            Assert.Equal(before + 1, started.Count);
        }

        [Fact]
        public void AddFriends_ListsTheUsers_AndAddsTheChosenOnes()
        {
            string listed = null;
            HostApp.WhenOpen("msgFrm", f =>
            {
                var users = (CheckedListBox)f.Controls["lstUsers"];
                listed = string.Join(",", users.Items.Cast<string>());
                // The second user is unchecked before Add, so f2 must not be added.
                users.SetItemChecked(1, false);
                ((Button)f.Controls["btnAdd"]).PerformClick();
            }, f => true);
            new AddFriendList().AddFriend("<User>sip:f1@example.com</User><User>sip:f2@example.com</User><User>sip:f3@example.com</User>");
            // The test waits until the users were read and the form has closed.
            Assert.True(HostFixture.PumpUntil(() => listed != null && Application.OpenForms.OfType<msgFrm>().Count() == 0));
            Assert.Equal("sip:f1@example.com,sip:f2@example.com,sip:f3@example.com", listed);
            var members = LyncClient.GetClient().ContactManager.Groups[0].Members.Select(c => c.Uri).ToList();
            Assert.Contains("sip:f1@example.com", members);
            Assert.DoesNotContain("sip:f2@example.com", members);
            Assert.Contains("sip:f3@example.com", members);
        }

        [Fact]
        public void VersionPage_TakesTheInstalledVersion_AndBindsThePageOnlyWhenTheUrlIsConfigured()
        {
            VersionInfo page = fx.Host.Main.AddPage<VersionInfo>("version");
            Assert.Equal("2.0", page.strVersion);
            WebBrowser browser = page.Controls.OfType<WebBrowser>().Single();
            // With BroadCastUrl configured, the browser's scripting object is the page itself.
            Assert.Same(page, browser.ObjectForScripting);

            string config = LyncCLRConnector.ConfigXML;
            // Renaming the setting removes it, so the new page's browser has no scripting object.
            // The old ConfigXML is restored in finally.
            LyncCLRConnector.ConfigXML = config.Replace("BroadCastUrl", "OtherUrl");
            try { Assert.Null(fx.Host.Main.AddPage<VersionInfo>("version").Controls.OfType<WebBrowser>().Single().ObjectForScripting); }
            finally { LyncCLRConnector.ConfigXML = config; }
        }
    }
}
