// Stand-in host: the managed side of stubs/win32 (registered once at start). Window messages reach
// the controls' own WndProc; window DCs come from Mono's Graphics.FromHwnd.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LyncHost
{
    public static class W32Bridge
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr SendFn(IntPtr h, uint m, IntPtr w, IntPtr l);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr HwndFn(IntPtr h);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int RelFn(IntPtr h, IntPtr dc);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr AncFn(IntPtr h, uint flags);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate uint PixelFn(IntPtr hdc, int x, int y, uint color);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate IntPtr SetParentFn(IntPtr child, IntPtr parent);
        [DllImport("w32stub")] static extern void w32stub_register(IntPtr send, IntPtr post, IntPtr getdc, IntPtr getwindowdc, IntPtr rel, IntPtr getparent, IntPtr getancestor, IntPtr setpixel, IntPtr setparent);
        [DllImport("w32stub")] static extern IntPtr w32stub_lowmem(UIntPtr size);

        // kept alive for the life of the process
        static readonly SendFn s_send = OnSend, s_post = OnPost;
        static readonly HwndFn s_getdc = OnGetDC, s_parent = OnGetParent;
        static readonly RelFn s_rel = OnReleaseDC;
        static readonly AncFn s_ancestor = OnGetAncestor;
        static readonly PixelFn s_pixel = OnSetPixel;
        static readonly SetParentFn s_setparent = OnSetParent;
        static readonly Dictionary<IntPtr, Graphics> s_dcs = new Dictionary<IntPtr, Graphics>();
        static readonly MethodInfo s_wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
        static bool s_registered;

        public static void Init()
        {
            if (s_registered) return;
            s_registered = true;
            w32stub_register(Marshal.GetFunctionPointerForDelegate(s_send), Marshal.GetFunctionPointerForDelegate(s_post),
                Marshal.GetFunctionPointerForDelegate(s_getdc), Marshal.GetFunctionPointerForDelegate(s_getdc),
                Marshal.GetFunctionPointerForDelegate(s_rel), Marshal.GetFunctionPointerForDelegate(s_parent),
                Marshal.GetFunctionPointerForDelegate(s_ancestor), Marshal.GetFunctionPointerForDelegate(s_pixel),
                Marshal.GetFunctionPointerForDelegate(s_setparent));
        }

        /// A UTF-16 copy of text below 2 GB, so code that reads the address back as an int finds it.
        public static IntPtr LowString(string text)
        {
            IntPtr p = w32stub_lowmem((UIntPtr)(uint)((text.Length + 1) * 2));
            Marshal.Copy((text + "\0").ToCharArray(), 0, p, text.Length + 1);
            return p;
        }

        /// Window DCs handed out and not yet released.
        public static int OpenDCs { get { return s_dcs.Count; } }

        static IntPtr Dispatch(Control c, IntPtr h, uint msg, IntPtr w, IntPtr l)
        {
            object[] args = { Message.Create(h, (int)msg, w, l) };
            s_wndProc.Invoke(c, args);
            return ((Message)args[0]).Result;
        }
        static IntPtr OnSend(IntPtr h, uint msg, IntPtr w, IntPtr l)
        {
            Control c = Control.FromHandle(h);
            if (c == null) return IntPtr.Zero;
            // a message sent from a worker thread is handled on the window's thread, as in Win32
            return c.InvokeRequired ? (IntPtr)c.Invoke((Func<IntPtr>)(() => Dispatch(c, h, msg, w, l))) : Dispatch(c, h, msg, w, l);
        }
        static IntPtr OnPost(IntPtr h, uint msg, IntPtr w, IntPtr l)
        {
            Control c = Control.FromHandle(h);
            if (c == null) return IntPtr.Zero;
            c.BeginInvoke((Action)(() => Dispatch(c, h, msg, w, l)));
            return (IntPtr)1;
        }
        static IntPtr OnGetParent(IntPtr h)
        {
            Control c = Control.FromHandle(h);
            return c == null || c.Parent == null ? IntPtr.Zero : c.Parent.Handle;
        }
        /// user32 SetParent: the child window becomes a child of the parent window's control (a form stops
        /// being top-level) and is shown inside it; answers the previous parent.
        static IntPtr OnSetParent(IntPtr h, IntPtr parent)
        {
            Control c = Control.FromHandle(h), p = Control.FromHandle(parent);
            if (c == null || p == null) return IntPtr.Zero;
            IntPtr previous = c.Parent == null ? IntPtr.Zero : c.Parent.Handle;
            // moved once the caller is done: the move recreates the window's handle
            c.BeginInvoke((Action)(() =>
            {
                if (c is Form) ((Form)c).TopLevel = false;
                p.Controls.Add(c);
                c.Show();
            }));
            return previous;
        }
        static IntPtr OnGetAncestor(IntPtr h, uint flags)
        {
            Control c = Control.FromHandle(h);
            Control top = c == null ? null : c.TopLevelControl;
            return top == null ? IntPtr.Zero : top.Handle;
        }
        static IntPtr OnGetDC(IntPtr h)
        {
            Graphics g = Graphics.FromHwnd(h);
            IntPtr hdc = g.GetHdc();
            s_dcs[hdc] = g;
            return hdc;
        }
        /// gdi32 SetPixel on a DC handed out here (COLORREF is 0x00BBGGRR).
        static uint OnSetPixel(IntPtr hdc, int x, int y, uint color)
        {
            if (!s_dcs.ContainsKey(hdc)) return uint.MaxValue;
            using (Graphics g = Graphics.FromHdc(hdc))
            using (SolidBrush brush = new SolidBrush(Color.FromArgb((int)(color & 0xFF), (int)((color >> 8) & 0xFF), (int)((color >> 16) & 0xFF))))
                g.FillRectangle(brush, x, y, 1, 1);
            return color;
        }
        static int OnReleaseDC(IntPtr h, IntPtr hdc)
        {
            Graphics g;
            if (!s_dcs.TryGetValue(hdc, out g)) return 0;
            s_dcs.Remove(hdc);
            g.ReleaseHdc(hdc);
            g.Dispose();
            return 1;
        }
    }
}
