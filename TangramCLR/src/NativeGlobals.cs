using System;
using System.Runtime.InteropServices;

namespace TangramCLR
{
    /// <summary>
    /// The native proxy block the host fills before InitTangram: the manager, the file and photo
    /// servers (UTF-16 strings) and, at offset 56, the GCHandle of the managed proxy.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct TangramCLRProxy
    {
        [FieldOffset(0)] public IntPtr pTangramManager;
        [FieldOffset(8)] public IntPtr dwTangramFile_SearAddress;
        [FieldOffset(16)] public IntPtr dwTangramFile_UpLoadPage;
        [FieldOffset(24)] public IntPtr dwTangramPhoto_ServerAddress;
        [FieldOffset(32)] public IntPtr dwTangramPhoto_UpLoadPage;
        [FieldOffset(56)] public IntPtr dwCLRProxy;
    }

    /// <summary>The native manager: the node whose control is being created, and its frame count.</summary>
    public unsafe struct ITangramManager
    {
        public ITangramNode* pCreatingNode;
        public int nFrameCount;
    }

    /// <summary>A native node: its XML element (UTF-16), whose attributes the control reads.</summary>
    public unsafe struct ITangramNode
    {
        public char* pszXml;
    }

    public unsafe struct ITangramNodeCollection
    {
        public int nCount;
        public ITangramNode** ppNodes;
    }

    public struct ITangramFrame
    {
        public int bAttached;
    }

    public struct ITangramTopWindow
    {
        public int nCount;
    }

    public struct HWND__
    {
        public int unused;
    }

    public static unsafe class NativeGlobals
    {
        public static TangramCLRProxy* g_pTangramCLRProxy;
    }

    /// <summary>The native proxy pointer as the C++ callers used it: a pointer, and an int.</summary>
    public struct NativeProxyPointer
    {
        private IntPtr m_ptr;
        public NativeProxyPointer(IntPtr ptr) { m_ptr = ptr; }
        public static implicit operator IntPtr(NativeProxyPointer p) { return p.m_ptr; }
        public static implicit operator int(NativeProxyPointer p) { return unchecked((int)p.m_ptr.ToInt64()); }
    }

    /// <summary>
    /// The module's globals and the user32 imports LyncPlus calls, with window handles as int.
    /// </summary>
    public static unsafe class Module1
    {
        public static NativeProxyPointer g_pTangramCLRProxy
        {
            get { return new NativeProxyPointer((IntPtr)NativeGlobals.g_pTangramCLRProxy); }
        }

        [DllImport("user32.dll", EntryPoint = "GetParent")]
        private static extern IntPtr GetParentW32(IntPtr hWnd);
        [DllImport("user32.dll", EntryPoint = "GetAncestor")]
        private static extern IntPtr GetAncestorW32(IntPtr hWnd, uint gaFlags);
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessageW32(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", EntryPoint = "PostMessageW")]
        private static extern int PostMessageW32(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private static int ToInt(IntPtr value)
        {
            return unchecked((int)value.ToInt64());
        }
        public static int GetParent(int hWnd)
        {
            return ToInt(GetParentW32((IntPtr)hWnd));
        }
        public static int GetAncestor(int hWnd, uint gaFlags)
        {
            return ToInt(GetAncestorW32((IntPtr)hWnd, gaFlags));
        }
        public static int SendMessageW(int hWnd, uint Msg, uint wParam, int lParam)
        {
            return ToInt(SendMessageW32((IntPtr)hWnd, Msg, (IntPtr)wParam, (IntPtr)lParam));
        }
        public static IntPtr SendMessageW(int hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
        {
            return SendMessageW32((IntPtr)hWnd, Msg, wParam, lParam);
        }
        public static int PostMessageW(int hWnd, uint Msg, uint wParam, int lParam)
        {
            return PostMessageW32((IntPtr)hWnd, Msg, (IntPtr)wParam, (IntPtr)lParam);
        }
    }
}
