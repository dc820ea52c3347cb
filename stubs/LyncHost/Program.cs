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
            Main.Toolbar = NativeHost.Create<LyncCLRConnector>(Main, DockStyle.Top);
            Main.Toolbar.m_pOuterHostFrame = NativeHost.NewFrame(out OuterFrame);
            Main.OrgPage = Main.AddPage<LyncPlusOrgCtrl>("组织机构");
            Conv = new ConversationWindow();
            Conv.Show();
            Conv.ConversationCtrl = NativeHost.Create<LyncplusConversationCtrl>(Conv, DockStyle.Top);
            Conv.ConversationCtrl.Conversation = Conv.Conversation;
            Conv.IMCtrl = NativeHost.Create<LyncIMUICtrl>(Conv, DockStyle.Fill);
            Conv.IMCtrl.BringToFront();
            Application.DoEvents();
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
                    Conv.ConversationCtrl[args[0]] = args.Length > 1 ? arg.Substring(args[0].Length + 1) : "";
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
                case "closeconv":
                    Conv.IMCtrl.CloseConversation();
                    Pump(300);
                    NativeHost.Print("conversation window open=" + (Conv.Visible && !Conv.IsDisposed));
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
