// Stand-in host: the native side the parts expect. Reads the shipped configuration, sets the
// connector's statics, fills the native proxy block and binds it with ProxyObj.InitTangram, and
// creates each control as the native host does (CreatingNode set to the node with its attributes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using LyncPlus;
using TangramCLR;

namespace LyncHost
{
    public static unsafe class NativeHost
    {
        static ITangramManager* s_manager;
        static readonly List<string> s_log = new List<string>();

        /// What the host printed, in order (the same lines go to standard output).
        public static List<string> Log { get { return s_log; } }
        public static XmlDocument Config { get; private set; }

        public static void Print(string line)
        {
            lock (s_log) s_log.Add(line);
            Console.WriteLine(line);
            Console.Out.Flush();
        }

        public static void Start(string configPath, string user, string displayName, string dataFolder)
        {
            if (NativeGlobals.g_pTangramCLRProxy != null) return;
            W32Bridge.Init();
            Config = new XmlDocument();
            Config.Load(configPath);
            LyncCLRConnector.ConfigXML = Config.OuterXml;
            LyncCLRConnector.User = user;
            LyncCLRConnector.MyDisplayName = displayName;
            Directory.CreateDirectory(dataFolder);
            LyncCLRConnector.UserDataPath = dataFolder.TrimEnd('/') + "/";

            TangramCLRProxy* block = (TangramCLRProxy*)Alloc(sizeof(TangramCLRProxy));
            s_manager = (ITangramManager*)Alloc(sizeof(ITangramManager));
            block->pTangramManager = (IntPtr)s_manager;
            block->dwCLRProxy = GCHandle.ToIntPtr(GCHandle.Alloc(new object()));
            block->dwTangramFile_SearAddress = ConfigString("FileServer/@Address");
            block->dwTangramFile_UpLoadPage = ConfigString("FileServer/@UpLoadPage");
            block->dwTangramPhoto_ServerAddress = ConfigString("PhotoServer/@Address");
            block->dwTangramPhoto_UpLoadPage = ConfigString("PhotoServer/@UpLoadPage");
            NativeGlobals.g_pTangramCLRProxy = block;
            ProxyObj.InitTangram("");
        }

        /// A configuration value as a native UTF-16 string (zero when it is not configured).
        static IntPtr ConfigString(string path)
        {
            XmlNode node = Config.SelectSingleNode("//configuration/" + path);
            return node == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(node.Value);
        }

        static IntPtr Alloc(int size)
        {
            IntPtr p = Marshal.AllocHGlobal(size);
            for (int i = 0; i < size; i++) Marshal.WriteByte(p, i, 0);
            return p;
        }

        /// The configured node for a control (Nodes/Node[@Name]), or a bare node.
        public static string NodeXml(string name)
        {
            XmlNode node = Config.SelectSingleNode("//configuration/Nodes/Node[@Name='" + name + "']");
            return node != null ? node.OuterXml : "<Node Name=\"" + name + "\" />";
        }

        /// Creates a control the way the native host does: the creating node carries its
        /// attributes while the control is created and loaded into its parent.
        public static T Create<T>(Control parent, DockStyle dock) where T : Control, new()
        {
            ITangramNode* node = (ITangramNode*)Alloc(sizeof(ITangramNode));
            node->pszXml = (char*)Marshal.StringToHGlobalUni(NodeXml(typeof(T).Name));
            s_manager->pCreatingNode = node;
            try
            {
                T ctrl = new T();
                ctrl.Dock = dock;
                parent.Controls.Add(ctrl);
                ctrl.CreateControl();
                return ctrl;
            }
            finally
            {
                s_manager->pCreatingNode = null;
            }
        }

        /// A native frame block, attached, for the connector's host frames.
        public static TangramFrame NewFrame(out IntPtr native)
        {
            native = Alloc(sizeof(ITangramFrame));
            ((ITangramFrame*)native)->bAttached = 1;
            return new TangramFrame((ITangramFrame*)native);
        }
    }
}
