// Stand-in host: the start. Opens the main window and a conversation window, then runs host
// commands from standard input, one per line (see README), printing what each call answered.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using LyncPlus;
using Microsoft.Lync.Model;
using TangramCLR;
using LyncplusProxy;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LyncHost
{
    public class HostApp
    {
        public MainWindow Main;
        public ConversationWindow Conv;
        public IntPtr OuterFrame;

        public static string AppDir { get { return AppDomain.CurrentDomain.BaseDirectory; } }

        public HostApp(string user, string displayName, string dataFolder)
        {
            NativeHost.Start(Path.Combine(AppDir, "communicator.exe.tangram"), user, displayName, dataFolder);
            Main = new MainWindow();
            Main.Show();
            Main.Toolbar = NativeHost.Create<ProxyCtrl>(Main, DockStyle.Top);
            Main.Toolbar.m_pOuterHostFrame = NativeHost.NewFrame(out OuterFrame);
            Main.OrgPage = Main.AddPage<LyncPlusOrgCtrl>("组织机构");
            Main.BookPage = Main.AddPage<BusinessBook.BookCtrTree>("企业通讯录");
            Main.VersionPage = Main.AddPage<DeptMessageEdit.VersionInfo>("版本");
            Main.Tabs.SelectedIndex = 0;
            AddOrgTree();
            Conv = OpenConversation();
            Application.DoEvents();
        }

        /// The user data given to the conversation, in order.
        readonly List<KeyValuePair<string, string>> UserData = new List<KeyValuePair<string, string>>();

        /// A conversation window as the host opens one: the conversation's user data is set on its
        /// conversation control before the SMS control is created.
        ConversationWindow OpenConversation()
        {
            ConversationWindow w = new ConversationWindow();
            w.Show();
            w.ConversationCtrl = NativeHost.Create<LyncplusConversationCtrl>(w, DockStyle.Top);
            w.ConversationCtrl.Conversation = w.Conversation;
            foreach (KeyValuePair<string, string> d in UserData) w.ConversationCtrl[d.Key] = d.Value;
            w.IMCtrl = NativeHost.Create<TangramSendSMS.SMSCtrl>(w, DockStyle.Fill);
            w.IMCtrl.BringToFront();
            return w;
        }

        /// Runs one host command; each is one call into the parts' code.
        public void Run(string line)
        {
            string[] a = line.Trim().Split(new[] { ' ' }, 2);
            string arg = a.Length > 1 ? a[1] : "";
            string[] args = arg.Split(' ');
            switch (a[0])
            {
                case "": case "#": break;
                case "presence":   // presence <code> <display name> <presence text> <note>
                    SendPresence(Main.OrgPage, int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : "", args.Length > 3 ? args[3] : "");
                    break;
                case "activepage": // activepage <tab index>: 0x4449 to the page's control
                    Control page = Main.Tabs.TabPages[int.Parse(arg)].Controls[0];
                    Module1.SendMessageW((int)page.Handle, 0x4449, 0, 0);
                    NativeHost.Print("activepage sent to " + page.GetType().Name);
                    break;
                case "setwidth":
                    Main.Toolbar.SetWidth(int.Parse(arg));
                    break;
                case "signout":
                    Main.Toolbar.SignOut();
                    NativeHost.Print("outer frame attached=" + Marshal.ReadInt32(OuterFrame));
                    break;
                case "userdata":   // userdata <key> <value>: the conversation's user data
                    string value = args.Length > 1 ? arg.Substring(args[0].Length + 1) : "";
                    UserData.Add(new KeyValuePair<string, string>(args[0], value));
                    Conv.ConversationCtrl[args[0]] = value;
                    NativeHost.Print("userdata " + args[0] + "=" + Conv.IMCtrl.get_UsersData(args[0]));
                    break;
                case "orgdata":    // orgdata <key> <value>: the organisation control's user data
                    Main.OrgPage[args[0]] = args.Length > 1 ? arg.Substring(args[0].Length + 1) : "";
                    NativeHost.Print("orgdata " + args[0] + "=" + Main.OrgPage[args[0]]);
                    break;
                case "contactinfo": // contactinfo <text>: what the conversation window answers
                    Conv.ContactInfo = arg;
                    NativeHost.Print("contactinfo read back: " + Conv.IMCtrl.ContactInfo);
                    break;
                case "writeinfo":
                    Conv.IMCtrl.WriteInfo(arg, 255, 255, 255);
                    break;
                case "button":     // button History|ScreenClip|Picture
                    ToolStrip strip = (ToolStrip)Conv.ConversationCtrl.Controls[0];
                    strip.Items[arg + "Button"].PerformClick();
                    break;
                case "newconv":    // newconv: a new conversation window; prints the SMS control's receivers list
                    Conv = OpenConversation();
                    Pump(300);
                    foreach (ListViewItem item in ((ListView)Conv.IMCtrl.Controls.Find("lstChoose", true)[0]).Items) NativeHost.Print("receiver " + item.Text);
                    break;
                case "hostform":   // hostform <title>: a form handed to TangramProxy.DelegateEvent, hosted in a main-window page
                    HostForm(arg);
                    break;
                case "closeconv":
                    Conv.IMCtrl.CloseConversation();
                    Pump(300);
                    NativeHost.Print("conversation window open=" + (Conv.Visible && !Conv.IsDisposed));
                    break;
                case "notify":     // notify <count> <0 offline messages|1 unread mail>
                    Main.Toolbar.OnNotifyInfoMsg(int.Parse(args[0]), int.Parse(args[1]));
                    PrintToolbar();
                    break;
                case "buttons":    // the toolbar's buttons (the mail poll sets the mail button's text)
                    PrintToolbar();
                    break;
                case "toolbar":    // toolbar Msg|Email|PSW: clicks a toolbar button
                    ToolbarStrip().Items["toolStrip" + arg + "Button"].PerformClick();
                    break;
                case "aboutlink":  // aboutlink: clicks the update link of the open About box (after toolbar PSW)
                    Form about = Application.OpenForms.Cast<Form>().First(f => f is VersionFrm);
                    LinkLabel link = (LinkLabel)about.Controls["linklbUpdate"];
                    typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                    Pump(500);
                    break;
                case "notice":     // notice <subject>|<information>|<link>|<ms>|<sender>|<dept>|<time>
                    string[] n = arg.Split('|');
                    Main.Toolbar.OnShowNotifyInfoMsg(n[0], n[1], n[2], int.Parse(n[3]), n[4], n[5], n[6]);
                    foreach (Form f in Application.OpenForms)
                        if (f is LyncPlusSkin.LyncPlusSkinDlg) NativeHost.Print("popup at " + f.Location + ": " + f.Text);
                    break;
                case "noticeclick": // noticeclick <id>|<subject>|<information>|<sender>|<dept>|<time>: the detail closes after 1 s
                    string[] c = arg.Split('|');
                    CloseLater("InfoDetail", 1000);
                    NativeHost.Print("OnClickNotifyInfoMsg=" + Main.Toolbar.OnClickNotifyInfoMsg(c[0], c[1], c[2], c[3], c[4], c[5]));
                    break;
                case "im":         // im <group id>|<sip>|<name>|<receiver>|<contents>|<text>|<subject>|<type>
                    string[] m = arg.Split('|');
                    Main.Toolbar.IMContentInformation(m[0], m[1], m[2], m[3], m[4], m[5], m[6], int.Parse(m[7]), Conv.Handle);
                    NativeHost.Print("message stored for group " + m[0]);
                    break;
                case "group":      // group <sips>|<names>|<count>: the conversation's group id
                    string[] g = arg.Split('|');
                    string sql = "select * from GroupInfo where Sips='" + g[0].Replace("'", "''") + "'";
                    NativeHost.Print("group id " + Main.Toolbar.RefreshData(g[0], g[1], sql, int.Parse(g[2])));
                    break;
                case "historyready":
                    ((ProxyCtrl)Main.Toolbar).IMHistoryRecordReady();
                    NativeHost.Print("history table ready");
                    break;
                case "phones":     // phones <mobile>|<home>|<work>|<other>: the signed-in contact's phones change
                    string[] p = arg.Split('|');
                    List<object> endpoints = new List<object>();
                    ContactEndpointType[] types = { ContactEndpointType.MobilePhone, ContactEndpointType.HomePhone, ContactEndpointType.WorkPhone, ContactEndpointType.OtherPhone };
                    for (int i = 0; i < types.Length && i < p.Length; i++) endpoints.Add(new ContactEndpoint(types[i], p[i]));
                    LyncClient.GetClient().Self.Contact.SetContactInformation(ContactInformationType.ContactEndpoints, endpoints);
                    NativeHost.Print("phones changed");
                    break;
                case "book":       // book <departments text>: the first load of the address book
                    Main.Tabs.SelectedTab = (TabPage)Main.BookPage.Parent;
                    CloseLater("MessageBoxForm", 1500);
                    Main.BookPage.DBHelper.InitLoadTwoNode(Main.BookPage.TreBook.Nodes, arg);
                    PrintTree(Main.BookPage.TreBook.Nodes, "");
                    NativeHost.Print("message label visible=" + Main.BookPage.LblTreMsg.Visible);
                    break;
                case "expand":     // expand <department id>|<its text>
                    string[] x = arg.Split(new[] { '|' }, 2);
                    TreeNode dept = Main.BookPage.TreBook.Nodes.Find(x[0], true)[0];
                    dept.Nodes.RemoveByKey("temp");
                    Main.BookPage.DBHelper.AddToTheNode = dept;
                    Main.BookPage.DBHelper.AddToTreeNode(x[1]);
                    dept.Expand();
                    PrintTree(dept.Nodes, "  ");
                    break;
                case "select":     // select <department id>: its contacts come from the book server
                    Main.BookPage.TreBook.SelectedNode = Main.BookPage.TreBook.Nodes.Find(arg, true)[0];
                    Pump(1500);
                    foreach (ListViewItem item in Main.BookPage.LstContacts.Items) NativeHost.Print("contact " + item.Name + " " + item.Text);
                    NativeHost.Print(Main.BookPage.LstContacts.Items.Count + " contacts");
                    break;
                case "sms":        // sms <text>|<extra numbers>: types into the SMS control and clicks send
                    string[] t = arg.Split(new[] { '|' }, 2);
                    Conv.IMCtrl.Controls.Find("txtSMSContent", true)[0].Text = t[0];
                    Control numbers = Conv.IMCtrl.Controls.Find("txtAddTel", true)[0];
                    numbers.Focus();
                    numbers.Text = t.Length > 1 ? t[1] : "";
                    Conv.IMCtrl.Focus();
                    CloseLater("MessageBoxForm", 1000);
                    ((Button)Conv.IMCtrl.Controls.Find("btnSend", true)[0]).PerformClick();
                    Pump(2000);
                    NativeHost.Print("send button enabled=" + Conv.IMCtrl.Controls.Find("btnSend", true)[0].Enabled);
                    break;
                case "offline":    // offline <payload>: received offline messages, stored by the SaveOfflineMsg worker
                    LyncCLRConnector.AsynAction("SaveOfflineMsg|" + arg, Main.Toolbar.Handle);
                    Pump(1000);
                    NativeHost.Print("offline messages handed to SaveOfflineMsg");
                    break;
                case "deptsms":    // deptsms <department id> <text>: the department menu's SMS form, filled in and sent
                    string[] ds = arg.Split(new[] { ' ' }, 2);
                    WhenOpen("SmsFrm", f => { f.Controls["txtContent"].Text = ds[1]; ((Button)f.Controls["btnSend"]).PerformClick(); },
                        f => f.Controls["lblState"].Text.StartsWith("短信提交"));
                    new DeptMessageEdit.SmsSubmit().RightMenuAction(ds[0], "", Dept(ds[0]), "", "");
                    break;
                case "deptbroadcast": // deptbroadcast <department id> <subject>|<content>
                    string[] db = arg.Split(new[] { ' ' }, 2);
                    string[] sc = db[1].Split('|');
                    WhenOpen("BroadFrm", f => { f.Controls["txtSubject"].Text = sc[0]; f.Controls["txtContent"].Text = sc[1]; ((Button)f.Controls["btnPublish"]).PerformClick(); },
                        f => f.Controls["lblState"].Text != "");
                    new DeptMessageEdit.PulishMsg().RightMenuAction(db[0], "", Dept(db[0]), "", "");
                    break;
                case "call":       // call <User>sip:a</User>…: an audio conversation with the users
                    new DeptMessageEdit.LyncCall().AddLyncCall(arg);
                    var started = LyncClient.GetAutomation().StartedConversations;
                    NativeHost.Print(started.Count == 0 ? "no conversation started" : "started " + started[started.Count - 1].Modalities + " with " + string.Join(", ", started[started.Count - 1].Participants));
                    break;
                case "addfriends": // addfriends <User>sip:a</User>…: the add-friend form, all users chosen
                    WhenOpen("msgFrm", f => ((Button)f.Controls["btnAdd"]).PerformClick(), f => true);
                    new DeptMessageEdit.AddFriendList().AddFriend(arg);
                    Pump(1500);
                    Microsoft.Lync.Model.Group friends = LyncClient.GetClient().ContactManager.Groups[0];
                    NativeHost.Print("group " + friends.Name + ": " + string.Join(", ", friends.Members.Select(c => c.Uri)));
                    break;
                case "version":
                    NativeHost.Print("version page " + Main.VersionPage.strVersion + " at " + VersionUrl());
                    break;
                case "upload":     // upload <0 file|1 picture> <path>: TangramFileService.UpLoadFile as the user
                    string[] u = arg.Split(new[] { ' ' }, 2);
                    TangramFileService files = new TangramFileService { FileType = int.Parse(u[0]) };
                    string completed = null;
                    files.OnHasComplete += path => completed = path ?? "";
                    NativeHost.Print("UpLoadFile returned '" + files.UpLoadFile(u[1], LyncCLRConnector.User) + "'");
                    for (int i = 0; i < 100 && completed == null; i++) Pump(50);
                    NativeHost.Print("upload finished: FilePathAtServer='" + files.FilePathAtServer + "'");
                    break;
                case "drawn":      // drawn: a window with the custom-drawn controls of LyncplusProxy
                    DrawnWindow().Show();
                    Pump(500);
                    NativeHost.Print("drawn controls shown; window DCs still open: " + W32Bridge.OpenDCs);
                    break;
                case "wait":
                    Pump(int.Parse(arg));
                    break;
                case "screenshot": // screenshot <file.png>
                    Screenshot(arg);
                    break;
                default:
                    NativeHost.Print("unknown command: " + a[0]);
                    break;
            }
        }

        /// The native host's part for a hosted form: m_hParentWnd of the TangramProxy that InitTangram bound
        /// to the native block is set to a host window, and the form is handed to DelegateEvent and shown.
        /// Then, with the focus on the tab strip, a click on the form away from its text box.
        void HostForm(string title)
        {
            TabPage page = new TabPage(title) { Name = "hosted " + title };
            Main.Tabs.TabPages.Add(page);
            Main.Tabs.SelectedTab = page;
            Form form = new Form { Text = title };
            form.Controls.Add(new TextBox { Name = "notes", Bounds = new Rectangle(10, 10, 200, 20) });
            DelegateEvent(form, 1, page);
            form.Show();
            Pump(300);
            NativeHost.Print("form " + title + " parent=" + (form.Parent == null ? "(none)" : form.Parent.Name) + " top-level=" + form.TopLevel);
            Main.Tabs.Focus();
            NativeHost.Print("before the click, focus on the form: " + form.ContainsFocus);
            Module1.SendMessageW((int)form.Handle, 0x0201, 1, 50 << 16 | 50);
            Module1.SendMessageW((int)form.Handle, 0x0202, 0, 50 << 16 | 50);
            Pump(200);
            NativeHost.Print("after a click on the form, text box focused: " + form.Controls["notes"].Focused);
        }

        /// Sets m_hParentWnd of the TangramProxy bound to the native block to the host window, and hands
        /// it the form (type 1) or control (type 0).
        public static unsafe void DelegateEvent(Control obj, int type, Control hostWindow)
        {
            object proxy = GCHandle.FromIntPtr(NativeGlobals.g_pTangramCLRProxy->dwCLRProxy).Target;
            proxy.GetType().GetField("m_hParentWnd").SetValue(proxy, hostWindow.Handle);
            proxy.GetType().GetMethod("DelegateEvent").Invoke(proxy, new object[] { obj, type });
        }

        ToolStrip ToolbarStrip()
        {
            foreach (Control c in Main.Toolbar.Controls)
                if (c is ToolStrip) return (ToolStrip)c;
            return null;
        }

        void PrintToolbar()
        {
            foreach (ToolStripItem item in ToolbarStrip().Items)
                NativeHost.Print("toolbar " + item.Name + " visible=" + item.Visible + " text=" + item.Text + " tip=" + item.ToolTipText);
        }

        /// The host's organisation tree: departments with the right-click actions of DeptMessageEdit.
        void AddOrgTree()
        {
            Main.OrgPage.Controls.Add(Main.OrgTree);
            Main.OrgTree.Nodes.Add("D1", "总部").Tag = "<User>sip:alice@example.com</User><User>sip:bob@example.com</User>";
            Main.OrgTree.Nodes.Add("D2", "研发部").Tag = "<User>sip:carol@example.com</User><User>sip:dave@example.com</User>";
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add("短消息", null, delegate { TreeNode n = Main.OrgTree.SelectedNode; new DeptMessageEdit.SmsSubmit().RightMenuAction(n.Name, "", n, "", ""); });
            menu.Items.Add("发布广播", null, delegate { TreeNode n = Main.OrgTree.SelectedNode; new DeptMessageEdit.PulishMsg().RightMenuAction(n.Name, "", n, "", ""); });
            menu.Items.Add("语音呼叫", null, delegate { new DeptMessageEdit.LyncCall().AddLyncCall((string)Main.OrgTree.SelectedNode.Tag); });
            menu.Items.Add("添加好友", null, delegate { new DeptMessageEdit.AddFriendList().AddFriend((string)Main.OrgTree.SelectedNode.Tag); });
            Main.OrgTree.ContextMenuStrip = menu;
            Main.OrgTree.NodeMouseClick += (s, e) => Main.OrgTree.SelectedNode = e.Node;
        }

        TreeNode Dept(string id) { return Main.OrgTree.Nodes[id]; }

        string VersionUrl()
        {
            WebBrowser browser = Main.VersionPage.Controls.OfType<WebBrowser>().FirstOrDefault();
            try { return browser == null || browser.Url == null ? "(none)" : browser.Url.ToString(); }
            catch (Exception e) { return "(the WebBrowser has no engine here: " + e.GetType().Name + ")"; }
        }

        /// When a form of the named type opens, does what the user would, then closes it once done holds.
        public static void WhenOpen(string formType, Action<Form> act, Func<Form, bool> done)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            Form acted = null;
            timer.Tick += delegate
            {
                Form f = acted ?? Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == formType);
                if (f == null) return;
                if (acted == null) { acted = f; act(f); }
                if (!done(f)) return;
                timer.Stop();
                foreach (Control c in f.Controls)
                    if (c is Label || c is CheckedListBox) NativeHost.Print(formType + " " + c.Name + ": " + (c is CheckedListBox ? string.Join(", ", ((CheckedListBox)c).CheckedItems.Cast<object>()) : c.Text));
                f.Close();
            };
            timer.Start();
        }

        /// The example window for UCButton, UCDateTime and two UCSAHButtons (">" and "<").
        public static Form DrawnWindow()
        {
            Form f = new Form { Text = "LyncPlus drawn controls", StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(0, 580, 260, 200) };
            f.Controls.Add(new UCButton { Name = "button", Text = "确定", Bounds = new Rectangle(10, 10, 80, 30),
                MyBackColor = Color.FromArgb(200, 230, 200), MyBorderColor = Color.FromArgb(0, 100, 0), MyOverFontColor = Color.Red });
            f.Controls.Add(new UCDateTime { Name = "date", Bounds = new Rectangle(10, 50, 140, 24), Value = new DateTime(2026, 12, 13),
                MyBackColor = Color.FromArgb(255, 250, 220), MyBorderColor = Color.FromArgb(90, 90, 90) });
            f.Controls.Add(new UCSAHButton { Name = "next", Text = ">", Bounds = new Rectangle(10, 90, 30, 40), MyForeColor = Color.FromArgb(120, 120, 120) });
            f.Controls.Add(new UCSAHButton { Name = "prev", Text = "<", Bounds = new Rectangle(50, 90, 30, 40), MyForeColor = Color.FromArgb(120, 120, 120) });
            return f;
        }

        static void PrintTree(TreeNodeCollection nodes, string indent)
        {
            foreach (TreeNode node in nodes)
            {
                NativeHost.Print(indent + node.Name + " " + node.Text + " image=" + node.ImageIndex + " tag=" + node.Tag);
                PrintTree(node.Nodes, indent + "  ");
            }
        }

        /// Closes the first open form of the named type after ms (the user reading a modal dialog).
        public static void CloseLater(string formType, int ms)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = ms };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == formType) { NativeHost.Print("closing " + formType + ": " + f.Text); timer.Stop(); f.Close(); return; }
            };
            timer.Start();
        }

        public static unsafe void SendPresence(Control ctrl, int code, string displayName, string text, string note)
        {
            PresenceInfo info = new PresenceInfo
            {
                nCode = code,
                DisplayName = Marshal.StringToHGlobalUni(displayName),
                PresenceText = Marshal.StringToHGlobalUni(text),
                Note = Marshal.StringToHGlobalUni(note)
            };
            Module1.SendMessageW((int)ctrl.Handle, 0x4473, IntPtr.Zero, (IntPtr)(&info));
            Marshal.FreeHGlobal(info.DisplayName); Marshal.FreeHGlobal(info.PresenceText); Marshal.FreeHGlobal(info.Note);
        }

        public static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
        }

        static void Screenshot(string file)
        {
            Rectangle r = Screen.PrimaryScreen.Bounds;
            using (Bitmap bmp = new Bitmap(r.Width, r.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp)) g.CopyFromScreen(0, 0, 0, 0, r.Size);
                bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            NativeHost.Print("screenshot " + file);
        }
    }

    static class Program
    {
        // LyncHost.exe [user sip] [display name] [data folder] < commands.txt
        [STAThread]
        static void Main(string[] argv)
        {
            HostApp host = new HostApp(argv.Length > 0 ? argv[0] : "sip:user@example.com",
                argv.Length > 1 ? argv[1] : "Test User",
                argv.Length > 2 ? argv[2] : Path.Combine(HostApp.AppDir, "data"));
            NativeHost.Print("host: started as " + LyncCLRConnector.User);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                NativeHost.Print("> " + line);
                try { host.Run(line); }
                catch (Exception e) { NativeHost.Print("error: " + e.GetType().Name + ": " + e.Message); }
                HostApp.Pump(50);
            }
        }
    }
}
