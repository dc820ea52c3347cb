/*
 * Drives the address-book tree page through the shared host fixture. Each test adds a BookCtrTree
 * page, hands its DBHelper a reply string in the book format, and checks the nodes, tags, icons,
 * check marks or contact list that result. The classes in the "Host" collection share one
 * HostFixture, and xUnit never runs them in parallel with each other.
 */
using System.Linq;
using System.Windows.Forms;
using BusinessBook;
using BusinessBookBackgroundWorker;
using LyncHost;
using Xunit;

namespace LyncPlus.Tests
{
    [Collection("Host")]
    public class AddressBookTests
    {
        /// <summary>
        /// Before the '|' are two root departments, both with OrgParentId 0; D3 has an empty
        /// OrgInfo. The &lt;1&gt;…&lt;2&gt; block holds a contact, a sub-department with no
        /// OrgParentId and a group whose ParentGUID is D1. The first test expects all three of
        /// these under D1.
        /// </summary>
        const string Book = "<Org><OrgId>D1</OrgId><OrgParentId>0</OrgParentId><OrgName>HQ</OrgName><OrgInfo>hq</OrgInfo></Org>" +
            "<Org><OrgId>D3</OrgId><OrgParentId>0</OrgParentId><OrgName>Sales</OrgName><OrgInfo></OrgInfo></Org>|" +
            "<1><Con><ContactId>sip:alice@example.com</ContactId><ContactName>Alice</ContactName><ConInfo>a</ConInfo></Con>" +
            "<Org><OrgId>D2</OrgId><OrgName>Dev</OrgName><OrgInfo>dev</OrgInfo></Org>" +
            "<Group><GroupGUID>G9</GroupGUID><GroupName>Team</GroupName><ParentGUID>D1</ParentGUID><GroupMail>t@example.com</GroupMail></Group><2>";

        readonly HostFixture fx;
        public AddressBookTests(HostFixture fx) { this.fx = fx; }

        /// <summary>
        /// Every test builds its page through this helper, under the page name "book".
        /// </summary>
        BookCtrTree NewBook() { return fx.Host.Main.AddPage<BookCtrTree>("book"); }

        [Fact]
        public void FirstLoad_BuildsDepartmentsContactsSubDepartmentsAndGroups()
        {
            BookCtrTree book = NewBook();
            book.DBHelper.InitLoadTwoNode(book.TreBook.Nodes, Book);
            Assert.False(book.LblTreMsg.Visible);
            Assert.Equal(new[] { "D1", "D3" }, book.TreBook.Nodes.Cast<TreeNode>().Select(n => n.Name));
            TreeNode hq = book.TreBook.Nodes["D1"];
            // A department tag is its id, its OrgInfo and a hidden ShowTitle marker, joined by
            // '|'.
            Assert.Equal("D1|hq|<ShowTitle>hide</ShowTitle>", hq.Tag);
            // An empty OrgInfo is expected to be stored as "temp".
            Assert.Equal("D3|temp|<ShowTitle>hide</ShowTitle>", book.TreBook.Nodes["D3"].Tag);
            TreeNode alice = hq.Nodes["sip:alice@example.com"];
            Assert.Equal(2, alice.ImageIndex);
            // A contact tag is a fixed GUID, a comma and the contact's ConInfo.
            Assert.Equal("3827329D-8575-4344-8597-421720351D5E,a", alice.Tag);
            // The sub-department holds a single child named "temp". The expansion test clears it
            // before it adds contacts.
            Assert.Equal("temp", hq.Nodes["D2"].Nodes[0].Name);
            Assert.Equal(9, hq.Nodes["G9"].ImageIndex);
            Assert.Equal("Group|G9|t@example.com|<ShowTitle>hide</ShowTitle>", hq.Nodes["G9"].Tag);
            Assert.True(hq.IsExpanded);
        }

        [Fact]
        public void EmptyReply_KeepsTheMessage_AndABrokenOneReportsAndKeepsWhatWasBuilt()
        {
            BookCtrTree book = NewBook();
            // An empty reply builds nothing and leaves the message label showing.
            book.DBHelper.InitLoadTwoNode(book.TreBook.Nodes, "");
            Assert.True(book.LblTreMsg.Visible);
            Assert.Empty(book.TreBook.Nodes);

            // The broken reply opens an error box. Closing it after 500 ms keeps the test from
            // blocking on that box.
            HostApp.CloseLater("MessageBoxForm", 500);
            book.DBHelper.InitLoadTwoNode(book.TreBook.Nodes, Book.Replace("<ConInfo>a</ConInfo></Con>", "<ConInfo>a"));
            Assert.True(HostFixture.Logged("closing MessageBoxForm: Error"));
            // The two root departments read before the break stay in the tree.
            Assert.Equal(2, book.TreBook.Nodes.Count);
        }

        [Fact]
        public void ExpandingADepartment_AddsItsContactsWithKnownIcons_AndInheritsTheCheck()
        {
            BookCtrTree book = NewBook();
            book.DBHelper.InitLoadTwoNode(book.TreBook.Nodes, Book);
            TreeNode dev = book.TreBook.Nodes["D1"].Nodes["D2"];
            dev.Nodes.Clear();
            dev.Checked = true;
            // A node already known in lstDBNew gives Carol its icons, 5 and 6. Dan, who is
            // unknown, gets 2, and the department gets 0, as the next assert expects.
            book.lstDBNew.Add(new TreeNode { Name = "sip:carol@example.com", ImageIndex = 5, SelectedImageIndex = 6 });
            book.DBHelper.AddToTheNode = dev;
            book.DBHelper.AddToTreeNode("<Con><ContactId>sip:carol@example.com</ContactId><ContactName>Carol</ContactName><ConInfo>c</ConInfo></Con>" +
                "<Con><ContactId>sip:dan@example.com</ContactId><ContactName>Dan</ContactName><ConInfo>d</ConInfo></Con>" +
                "<Org><OrgId>D4</OrgId><OrgName>QA</OrgName><OrgInfo>qa</OrgInfo></Org>");
            Assert.Equal(new[] { 5, 2, 0 }, dev.Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));
            Assert.Equal(6, dev.Nodes["sip:carol@example.com"].SelectedImageIndex);
            // Each new child takes the parent's check mark, because dev was checked before the
            // load.
            Assert.True(dev.Nodes.Cast<TreeNode>().All(n => n.Checked));
            Assert.Equal("D4|qa|<ShowTitle>hide</ShowTitle>", dev.Nodes["D4"].Tag);
        }

        [Fact]
        public void SelectingADepartment_ListsItsContactsFromTheBookServer_Once()
        {
            BookCtrTree book = NewBook();
            // Renaming D3 to D2 gives a root department whose contacts the book server knows.
            book.DBHelper.InitLoadTwoNode(book.TreBook.Nodes, Book.Replace("<OrgId>D3</OrgId>", "<OrgId>D2</OrgId>"));
            book.TreBook.SelectedNode = book.TreBook.Nodes["D2"];
            // The contacts arrive asynchronously, so the message loop is pumped until three are
            // listed.
            Assert.True(HostFixture.PumpUntil(() => book.LstContacts.Items.Count == 3));
            book.AsynNotify(new BusinessBookDataRequest().GetConByDeptID("GetConByDeptID|D2"));
            // Feeding the same reply in again still leaves three names, not six.
            Assert.Equal(new[] { "Carol", "Dave", "Erin" }, book.LstContacts.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal("GetConByDeptID-Method|<RightData></RightData>", new BusinessBookDataRequest().GetConByDeptID("GetConByDeptID|NoSuchDept"));
            // A further contact reply does not add to the list either.
            book.AsynNotify("<Con><ContactId>x</ContactId><ContactName>X</ContactName><ConInfo>x</ConInfo></Con>");
            Assert.Equal(3, book.LstContacts.Items.Count);
        }
    }
}
