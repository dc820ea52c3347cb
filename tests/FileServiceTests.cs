/*
 * Tests the file upload service and HostApp.DelegateEvent, which places a form or control inside a
 * container. Upload hooks OnHasComplete, starts UpLoadFile, pumps until the handler fires, then
 * unhooks it and returns the reported server path, with null turned into an empty string. The
 * upload test compares server paths and stored bytes, and the failure test checks that
 * FilePathAtServer ends up null. The delegation test uses two probe window classes that count
 * message 1157 as hosted forms close.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LyncHost;
using TangramCLR;
using Xunit;

namespace LyncPlus.Tests
{
    /// A container that records the Tangram messages its hosted form sends up.
    public class ProbeContainer : Panel
    {
        /// <summary>
        /// Counts each 1157 that reaches the container, then lets the panel handle it as usual.
        /// </summary>
        public int Closing;
        protected override void WndProc(ref Message m) { if (m.Msg == 1157) Closing++; base.WndProc(ref m); }
    }

    /// A hosted form that answers the closing message itself when Answer is 100.
    public class ProbeForm : Form
    {
        public int Answer, Closing;
        protected override void WndProc(ref Message m)
        {
            // Every 1157 is consumed here with Answer as its result, so base handling never sees
            // it.
            if (m.Msg == 1157) { Closing++; m.Result = (IntPtr)Answer; return; }
            base.WndProc(ref m);
        }
    }

    [Collection("Host")]
    public class FileServiceTests
    {
        readonly HostFixture fx;
        public FileServiceTests(HostFixture fx) { this.fx = fx; }

        static string Upload(TangramFileService svc, string path, out string returned)
        {
            string done = null;
            // A null path becomes an empty string, so done turns non-null and ends the pump even
            // when an upload fails.
            TangramFileService.HasCompleteHandle handler = p => done = p ?? "";
            svc.OnHasComplete += handler;
            // The value returned directly is passed out separately from the completion value. It
            // is empty on the first two uploads and holds the earlier server path later on.
            returned = svc.UpLoadFile(path, "sip:tester@example.com");
            // PumpUntil gives up after its default 10 seconds; done then stays null and null is
            // returned.
            HostFixture.PumpUntil(() => done != null);
            // Unhooking stops later uploads on the same service from writing into this closure.
            svc.OnHasComplete -= handler;
            return done;
        }

        [Fact]
        public void UploadsAFileAndAPicture_AndKeepsEachServerPath()
        {
            string dir = TestPaths.NewDir();
            string file = Path.Combine(dir, "report.txt"), picture = Path.Combine(dir, "face.png");
            File.WriteAllText(file, "report " + Guid.NewGuid());
            File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            var svc = new TangramFileService();

            // FileType 0 puts the upload under uploads/file and 1 under uploads/photo, and the
            // colon in the sip name becomes an underscore.
            Assert.Equal("uploads/file/sip_tester@example.com/report.txt", Upload(svc, file, out string first));
            Assert.Equal("", first);
            svc.FileType = 1;
            Assert.Equal("uploads/photo/sip_tester@example.com/face.png", Upload(svc, picture, out first));
            Assert.Equal("", first);
            svc.FileType = 0;
            // Once FileType is back to 0, the property reads the file path, and the next upload
            // returns that path as its direct result.
            Assert.Equal("uploads/file/sip_tester@example.com/report.txt", svc.FilePathAtServer);
            Upload(svc, file, out first);
            Assert.Equal("uploads/file/sip_tester@example.com/report.txt", first);

            // Uploads are written under App_Data in the repository's server folder, so the bytes
            // there are compared with the originals.
            string stored = Path.Combine(TestPaths.RepoRoot, "stubs/Servers/App_Data");
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(stored, "uploads/file/sip_tester@example.com/report.txt")));
            Assert.Equal(File.ReadAllBytes(picture), File.ReadAllBytes(Path.Combine(stored, "uploads/photo/sip_tester@example.com/face.png")));

            // two uploads started one after the other each send their own body
            string one = Path.Combine(dir, "one.txt"), two = Path.Combine(dir, "two.txt");
            File.WriteAllText(one, "one " + Guid.NewGuid());
            File.WriteAllText(two, "two " + Guid.NewGuid());
            int done = 0;
            // The counter is raised atomically, and both uploads start before either completes, so
            // each stored file must hold its own body.
            svc.OnHasComplete += p => System.Threading.Interlocked.Increment(ref done);
            svc.UpLoadFile(one, "sip:tester@example.com");
            svc.UpLoadFile(two, "sip:tester@example.com");
            Assert.True(HostFixture.PumpUntil(() => done == 2));
            Assert.Equal(File.ReadAllText(one), File.ReadAllText(Path.Combine(stored, "uploads/file/sip_tester@example.com/one.txt")));
            Assert.Equal(File.ReadAllText(two), File.ReadAllText(Path.Combine(stored, "uploads/file/sip_tester@example.com/two.txt")));
        }

        [Fact]
        public unsafe void ANameWithoutADot_OrAServerThatIsDown_StoresNoPath()
        {
            string dir = TestPaths.NewDir();
            string noDot = Path.Combine(dir, "README"), ok = Path.Combine(dir, "ok.txt");
            File.WriteAllText(noDot, "x");
            File.WriteAllText(ok, "y");
            var svc = new TangramFileService();
            // A good upload first sets a path, so the null that follows shows the failing upload
            // cleared it. This is checked for a name without a dot, a missing file and an
            // unreachable server.
            Assert.NotEqual("", Upload(svc, ok, out _));
            Assert.Equal("", Upload(svc, noDot, out _));
            Assert.Null(svc.FilePathAtServer);
            Upload(svc, ok, out _);
            Assert.Equal("", Upload(svc, Path.Combine(dir, "missing.txt"), out _));
            Assert.Null(svc.FilePathAtServer);

            Upload(svc, ok, out _);
            // The upload address lives in the native proxy structure as an unmanaged UTF-16
            // string. It is pointed at loopback port 9 so the request fails, and finally restores
            // the old pointer.
            IntPtr saved = NativeGlobals.g_pTangramCLRProxy->dwTangramFile_SearAddress;
            NativeGlobals.g_pTangramCLRProxy->dwTangramFile_SearAddress = Marshal.StringToHGlobalUni("http://127.0.0.1:9/");
            try
            {
                Assert.Equal("", Upload(svc, ok, out _));
                Assert.Null(svc.FilePathAtServer);
            }
            finally { NativeGlobals.g_pTangramCLRProxy->dwTangramFile_SearAddress = saved; }
        }

        [Fact]
        public void DelegateEvent_HostedFormsAndControls()
        {
            var container = new ProbeContainer { Dock = DockStyle.Fill };
            fx.Host.Main.AddPage<Panel>("hosted").Controls.Add(container);
            var other = new TextBox();
            container.Controls.Add(other);

            var form = new ProbeForm();
            var inner = new Panel { BackColor = Color.Transparent };
            var box = new TextBox();
            var label = new Label { BackColor = Color.Transparent };
            inner.Controls.Add(box);
            inner.Controls.Add(label);
            form.Controls.Add(inner);
            // Delegating with 1 makes the form a non-top-level child of the container. Transparent
            // backgrounds inside it turn white, while the form keeps its own colour.
            HostApp.DelegateEvent(form, 1, container);
            form.Show();
            HostApp.Pump(200);
            Assert.Same(container, form.Parent);
            Assert.False(form.TopLevel);
            Assert.Equal(Color.White, inner.BackColor);
            Assert.Equal(Color.White, label.BackColor);
            Assert.NotEqual(Color.White, form.BackColor);

            // Focus is moved away first, so the OnMouseClick call made by reflection is what gives
            // the form focus.
            other.Focus();
            Assert.False(form.ContainsFocus);
            typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
            Assert.True(form.ContainsFocus);

            form.Close();
            // Closing the delegated form counts one 1157 on the form and one on the container.
            Assert.Equal(1, form.Closing);
            Assert.Equal(1, container.Closing);
            // This form answers 100, and the container's count stays at 1, so the answered message
            // never reaches the container.
            var answering = new ProbeForm { TopLevel = false, Answer = 100, Visible = true };
            HostApp.DelegateEvent(answering, 1, container);
            container.Controls.Add(answering);
            answering.Close();
            Assert.Equal(1, answering.Closing);
            Assert.Equal(1, container.Closing);

            var ctrl = new UserControl();
            var first = new TextBox();
            ctrl.Controls.Add(first);
            ctrl.Controls.Add(new TextBox());
            // Delegated with 0, a clicked user control makes its first child the active control.
            HostApp.DelegateEvent(ctrl, 0, container);
            container.Controls.Add(ctrl);
            typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(ctrl, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0) });
            Assert.Same(first, ctrl.ActiveControl);
        }
    }
}
