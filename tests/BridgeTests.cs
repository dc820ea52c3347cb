/*
 * Exercises the bridge between the native host and the managed controls. Probe subclasses of the
 * page, IM and history controls record each callback in Got, so tests can send window messages,
 * presence, data and background requests and compare what arrived, in order. Other tests check the
 * proxy binding, per-control data that keeps its first value, and host requests: width, toolbar
 * buttons, contact info, sign-out and closing a conversation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LyncHost;
using TangramCLR;
using Xunit;

namespace LyncPlus.Tests
{
    /// A main-window page that records what the host hands it.
    public class ProbePage : LyncMainUICtrl
    {
        public readonly List<string> Got = new List<string>();
        public override void OnActivePage() { Got.Add("active"); }
        /// <summary>
        /// Recorded as code|presence|name|sip.
        /// </summary>
        public override void ContactInformationChanged(int code, string presence, string name, string sip) { Got.Add(code + "|" + presence + "|" + name + "|" + sip); }
        public override void AsynNotify(string strData) { Got.Add("notify:" + strData); }
    }

    public class ProbeIM : LyncIMUICtrl
    {
        public readonly List<string> Got = new List<string>();
        public override void AsynNotify(string strData) { Got.Add("notify:" + strData); }
    }

    public class ProbeHistory : LyncLocalHistoryCtrl
    {
        public readonly List<string> Got = new List<string>();
        /// <summary>
        /// Records the query it is given and returns an empty result.
        /// </summary>
        public override string RefreshData(string strSQL) { Got.Add(strSQL); return ""; }
    }

    /// A background worker listed in the test configuration.
    public class EchoWorker
    {
        /// <summary>
        /// The assert in AsynAction expects the whole request, "Echo|abc", to reach this method,
        /// not only the part after '|'.
        /// </summary>
        public string Echo(string strData) { return "echo:" + strData; }
    }

    [Collection("Host")]
    public class BridgeTests
    {
        readonly HostFixture fx;
        public BridgeTests(HostFixture fx) { this.fx = fx; }

        /// <summary>
        /// Pages are named after their type. The proxy test expects that name back as the node's
        /// Name attribute.
        /// </summary>
        T Page<T>() where T : Control, new() { return fx.Host.Main.AddPage<T>(typeof(T).Name); }

        [Fact]
        public unsafe void InitTangram_BindsTheProxy_AndControlsReadTheirNodeAttributes()
        {
            // The native global holds a GCHandle to a TangramProxy object.
            IntPtr handle = NativeGlobals.g_pTangramCLRProxy->dwCLRProxy;
            Assert.Equal("TangramProxy", GCHandle.FromIntPtr(handle).Target.GetType().Name);
            // The test expects the same handle at byte offset 56 of the structure that Module1's
            // pointer refers to.
            Assert.Equal(handle, Marshal.ReadIntPtr(Module1.g_pTangramCLRProxy, 56));

            ProbePage page = Page<ProbePage>();
            Assert.NotNull(page.HostNode);
            Assert.Equal("ProbePage", page.HostNode.get_Attribute("Name"));
            // A missing attribute reads as an empty string, not null.
            Assert.Equal("", page.HostNode.get_Attribute("Missing"));
            Assert.NotNull(fx.Host.Conv.IMCtrl.HostNode);
            Assert.Null(TangramManager.GetTangramManager().CreatingNode);
        }

        [Fact]
        public void WindowMessages_ReachTheControlsWndProc()
        {
            ProbePage page = Page<ProbePage>();
            // The assert below expects this message to produce the "active" entry.
            Module1.SendMessageW((int)page.Handle, 0x4449, 0, 0);
            HostApp.SendPresence(page, 3000, "Alice", "Available", "sip:alice@example.com");
            // Presence with code 26692 records nothing.
            HostApp.SendPresence(page, 26692, "Ignored", "", "");
            LyncCLRConnector.XmlData = "payload";
            Module1.SendMessageW((int)page.Handle, 0x4475, 0, 0);
            // The second send records "notify:" with no data, so XmlData is expected to be handed
            // over only once.
            Module1.SendMessageW((int)page.Handle, 0x4475, 0, 0);
            Assert.Equal(new[] { "active", "3000|Available|Alice|sip:alice@example.com", "notify:payload", "notify:" }, page.Got);

            ProbeHistory history = Page<ProbeHistory>();
            history.m_strSQL = "select * from IMHistoryRecord";
            // Here wParam 2012 gives the fixed group query, while 7 gives the control's own
            // m_strSQL.
            Module1.SendMessageW((int)history.Handle, 0x4475, 2012, 0);
            Module1.SendMessageW((int)history.Handle, 0x4475, 7, 0);
            Assert.Equal(new[] { "select * from GroupInfo where membercount>1 order by membercount, Names", "select * from IMHistoryRecord" }, history.Got);
        }

        [Fact]
        public void AsynAction_RunsTheConfiguredWorker_AndNotifiesOnTheUIThread()
        {
            string config = LyncCLRConnector.ConfigXML;
            // ConfigXML is static and seen by every test, so the worker is added here and the old
            // value restored in finally.
            LyncCLRConnector.ConfigXML = config.Replace("</BackgroundWorkers>", "<Worker>LyncPlus.Tests.EchoWorker, LyncPlus.Tests</Worker></BackgroundWorkers>");
            try
            {
                ProbePage page = Page<ProbePage>();
                ProbeIM im = NativeHost.Create<ProbeIM>(fx.Host.Conv, DockStyle.Bottom);
                LyncCLRConnector.AsynAction("Echo|abc", page.Handle);
                // The result comes back through the message loop, so the test pumps it until the
                // entry appears.
                Assert.True(HostFixture.PumpUntil(() => page.Got.Count == 1));
                LyncCLRConnector.AsynAction("Echo|im", im.Handle);
                Assert.True(HostFixture.PumpUntil(() => im.Got.Count == 1));
                LyncCLRConnector.AsynAction("NoSuchMethod|x", page.Handle);
                // An unknown method records nothing, even after 200 ms of pumping.
                HostApp.Pump(200);
                Assert.Equal(new[] { "notify:echo:Echo|abc" }, page.Got);
                Assert.Equal(new[] { "notify:echo:Echo|im" }, im.Got);
            }
            finally { LyncCLRConnector.ConfigXML = config; }
        }

        [Fact]
        public void UserDataAndScripts_KeepTheirFirstValue()
        {
            LyncPlusOrgCtrl org = fx.Host.Main.OrgPage;
            // The second assignments are ignored: data and scripts keep their first value.
            org["dept"] = "first"; org["dept"] = "second";
            org.set_UIScript("menu", "a"); org.set_UIScript("menu", "b");
            Assert.Equal("first", org["dept"]);
            Assert.Equal("a", org.get_UIScript("menu"));
            Assert.Equal("", org.get_UIScript("none"));

            fx.Host.Conv.ConversationCtrl["sips"] = "sip:a@example.com";
            fx.Host.Conv.ConversationCtrl["sips"] = "sip:b@example.com";
            // Data set on the conversation control is read back through the IM control of the same
            // window. An unknown key gives "".
            Assert.Equal("sip:a@example.com", fx.Host.Conv.IMCtrl.get_UsersData("sips"));
            Assert.Equal("", fx.Host.Conv.IMCtrl.get_UsersData("none"));
        }

        [Fact]
        public void HostRequests_WidthSignOutButtonsContactInfoAndClose()
        {
            fx.Host.Run("setwidth 120");
            Assert.True(HostFixture.Logged("host: SetWidth 120"));
            fx.Host.Run("button History");
            fx.Host.Run("button Picture");
            // The History button logs "History 200" and the Picture button logs "Command 16002".
            Assert.True(HostFixture.Logged("host: History 200"));
            Assert.True(HostFixture.Logged("host: Command 16002"));
            // a conversation control whose window the client cannot give: the buttons do nothing
            ToolStrip lone = (ToolStrip)new LyncPlus.LyncplusConversationCtrl().Controls[0];
            lone.Items["HistoryButton"].PerformClick();
            lone.Items["PictureButton"].PerformClick();
            fx.Host.Run("contactinfo <Contact>bob</Contact>");
            Assert.True(HostFixture.Logged("contactinfo read back: <Contact>bob</Contact>"));
            fx.Host.Conv.ContactInfo = "";
            // Setting an empty contact info on the window leaves the IM control's ContactInfo
            // null.
            Assert.Null(fx.Host.Conv.IMCtrl.ContactInfo);

            fx.Host.Run("signout");
            // Sign-out leaves 0 in the first int of the outer-frame memory.
            Assert.Equal(0, Marshal.ReadInt32(fx.Host.OuterFrame));

            ConversationWindow other = new ConversationWindow();
            other.Show();
            ProbeIM im = NativeHost.Create<ProbeIM>(other, DockStyle.Fill);
            im.CloseConversation();
            // The test waits until the other window is hidden or disposed.
            Assert.True(HostFixture.PumpUntil(() => !other.Visible || other.IsDisposed));
        }
    }
}
