/*
 * Tests the toolbar's unread-mail count and ExchangeControl's inbox reading and sending against a
 * mailbox store file. The constructor and Dispose both delete that file, so each test starts from
 * the seed mailbox. Some tests write an edited copy of the seed into the store to change read
 * flags or folders, then read again and expect the change to show.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LyncplusProxy;
using Xunit;

namespace LyncPlus.Tests
{
    [Collection("Host")]
    public class MailTests : IDisposable
    {
        static readonly string StoreFile = Path.Combine(TestPaths.RepoRoot, "stubs/Servers/App_Data/mailbox.store.xml");
        static readonly string Seed = Path.Combine(TestPaths.RepoRoot, "stubs/Servers/App_Data/Mailbox.xml");
        readonly ProxyCtrl toolbar;

        public MailTests(HostFixture fx)
        {
            toolbar = (ProxyCtrl)fx.Host.Main.Toolbar;
            // File.Delete does not throw when the file is absent, so the first run needs no check.
            File.Delete(StoreFile);
        }

        public void Dispose() { File.Delete(StoreFile); }

        static ExchangeControl Exchange()
        {
            return new ExchangeControl { UserName = "u", PassWord = "p", Domain = "staff", Url = "https://mail.example/EWS/exchange.asmx" };
        }

        int Poll()
        {
            // Calls the private GetEmailCount by reflection, so renaming that method breaks this
            // helper at run time, not at compile time.
            return (int)typeof(ProxyCtrl).GetMethod("GetEmailCount", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(toolbar, null);
        }

        [Fact]
        public void TheMailButton_ShowsTheUnreadCount_AndFollowsTheInbox()
        {
            ToolStripItem mail = toolbar.Controls.OfType<ToolStrip>().First().Items["toolStripEmailButton"];
            // Waits up to 20 seconds for the button to show two unread messages in parentheses.
            Assert.True(HostFixture.PumpUntil(() => mail.Text == "(2)", 20000), "mail button: " + mail.Text);
            Assert.True(UserHelper.WebConnection);
            // Marking the unread HTML-bodied message as read drops the polled count from two to
            // one.
            File.WriteAllText(StoreFile, File.ReadAllText(Seed).Replace("<IsRead>false</IsRead><BodyType>HTML", "<IsRead>true</IsRead><BodyType>HTML"));
            Assert.Equal(1, Poll());
        }

        [Fact]
        public void GetMailMessage_ReadsEveryInboxItem()
        {
            // The seed holds three inbox items in the order listed, two of them unread.
            EmailInfoCollection mails = Exchange().GetMailMessage(out int unread);
            Assert.Equal(2, unread);
            Assert.Equal(new[] { "Weekly report", "Lunch?", "Welcome" }, mails.Select(m => m.Subject));
            EmailInfo lunch = mails[1];
            Assert.Equal("Bob", lunch.Name);
            Assert.Equal("Test User", lunch.DisplayTo);
            Assert.Equal("Carol", lunch.DisplayCc);
            Assert.Equal(512, lunch.Size);
            Assert.Equal("High", lunch.Importance);
            Assert.False(lunch.HasAttachments);
            Assert.True(mails[0].HasAttachments);
            Assert.Equal(new DateTime(2026, 12, 11, 11, 30, 0), lunch.DateTimeSent);
            Assert.Equal(new DateTime(2026, 12, 11, 11, 30, 2), lunch.DateTimeReceived);
            Assert.Equal("Text", lunch.BodyType);
            Assert.Equal("HTML", mails[0].BodyType);
            Assert.False(lunch.IsRead);
            Assert.True(mails[2].IsRead);

            // Moving every item to another folder gives an empty list and zero unread, so only the
            // inbox folder is read.
            File.WriteAllText(StoreFile, File.ReadAllText(Seed).Replace("<Folder>inbox</Folder>", "<Folder>archive</Folder>"));
            Assert.Empty(Exchange().GetMailMessage(out unread));
            Assert.Equal(0, unread);
        }

        [Fact]
        public void CreateEmail_StoresTheTestMessageInSentItems()
        {
            var console = Console.In;
            // CreateEmail waits on console input, so a single newline is fed in, and the real
            // input is put back afterwards.
            Console.SetIn(new StringReader("\n"));
            try { Exchange().CreateEmail("tester@example.com", "bob@example.com"); }
            finally { Console.SetIn(console); }
            string store = File.ReadAllText(StoreFile);
            Assert.Contains("<Folder>sentitems</Folder>", store);
            Assert.Contains("<Subject>Tommy Test</Subject>", store);
            Assert.Contains("<DisplayTo>bob@example.com</DisplayTo>", store);
            Assert.Contains("<Body>This is tommy's test use exchange webservice</Body>", store);
        }
    }
}
