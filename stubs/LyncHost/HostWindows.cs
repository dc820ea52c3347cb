// Stand-in host: the client's main window and a conversation window, answering the window
// messages the parts send to the host and printing what they asked.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LyncPlus;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;

namespace LyncHost
{
    public class MainWindow : Form
    {
        public readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };
        public LyncCLRConnector Toolbar;
        public LyncPlusOrgCtrl OrgPage;
        public BusinessBook.BookCtrTree BookPage;
        public DeptMessageEdit.VersionInfo VersionPage;
        /// The organisation tree the host shows in the organisation page, with its department menu.
        public readonly TreeView OrgTree = new TreeView { Dock = DockStyle.Fill };

        public MainWindow()
        {
            Text = "LyncPlus main window";
            StartPosition = FormStartPosition.Manual;
            Bounds = new System.Drawing.Rectangle(0, 0, 420, 560);
            Controls.Add(Tabs);
        }

        /// Adds a tab page holding a control created as the host creates it.
        public T AddPage<T>(string title) where T : Control, new()
        {
            TabPage page = new TabPage(title);
            Tabs.TabPages.Add(page);
            // the page is shown while its control is created, so the control loads with its node
            Tabs.SelectedTab = page;
            return NativeHost.Create<T>(page, DockStyle.Fill);
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x4476:
                    NativeHost.Print("host: PopupMenu " + Marshal.PtrToStringUni(m.WParam) + " [" + Marshal.PtrToStringUni(m.LParam) + "]");
                    return;
                case 0x4477:
                    int index = m.WParam.ToInt32();
                    if (index >= 0 && index < Tabs.TabCount) Tabs.SelectedIndex = index;
                    NativeHost.Print("host: ActiveTabPage " + index);
                    return;
                case 0x4478:
                    NativeHost.Print("host: SetWidth " + m.WParam.ToInt64());
                    return;
            }
            base.WndProc(ref m);
        }
    }

    public class ConversationWindow : Form
    {
        public readonly Conversation Conversation;
        public LyncplusConversationCtrl ConversationCtrl;
        public LyncIMUICtrl IMCtrl;
        /// What the window answers when a control asks for the contact information (0x4474).
        public string ContactInfo = "";

        public ConversationWindow()
        {
            Text = "LyncPlus conversation";
            StartPosition = FormStartPosition.Manual;
            Bounds = new System.Drawing.Rectangle(440, 0, 520, 420);
            Conversation = LyncClient.GetClient().ConversationManager.AddConversation();
            LyncClient.GetAutomation().SetConversationWindow(Conversation, Handle);
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 0x4474:
                    NativeHost.Print("host: ContactInfo asked");
                    m.Result = ContactInfo == "" ? IntPtr.Zero : W32Bridge.LowString(ContactInfo);
                    return;
                case 0x4479:
                    NativeHost.Print("host: WriteInfo " + Marshal.PtrToStringUni(m.LParam) + " bg=" + m.WParam.ToInt64().ToString("X6"));
                    return;
                case 17493:
                    NativeHost.Print("host: History " + m.LParam.ToInt64());
                    return;
                case 0x0111:
                    NativeHost.Print("host: Command " + m.WParam.ToInt64());
                    return;
                case 0x0010:
                    NativeHost.Print("host: conversation window closing");
                    break;
            }
            base.WndProc(ref m);
        }
    }
}
