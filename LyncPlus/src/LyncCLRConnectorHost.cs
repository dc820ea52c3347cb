using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TangramCLR;
using Microsoft.Lync.Model.Conversation;

namespace LyncPlus
{
    /// <summary>
    /// What the host sets at start (configuration, user, data folder) and what the connector asks
    /// of the host: menus, tab pages, background work.
    /// </summary>
    public partial class LyncCLRConnector
    {
        public const uint WM_LYNCPLUS_ASYNNOTIFY = 0x4475;
        private const uint WM_LYNCPLUS_POPUPMENU = 0x4476;
        private const uint WM_LYNCPLUS_ACTIVETABPAGE = 0x4477;
        internal const uint GA_ROOT = 2;

        private static string m_strUserDataPath;
        private static string m_strUser;
        private static LyncCLRConnector m_pLastConnector;

        public LyncCLRConnector()
        {
            InitializeComponent();
            m_pLyncActionMenuObjDictionary = new Dictionary<string, LyncActionMenuObj>();
            m_pLyncConversationDictionary = new Dictionary<Conversation, LyncConversation>();
            m_pTangramManager = TangramManager.GetTangramManager();
            ToolBarBKColor = SystemColors.Control;
            m_pLastConnector = this;
        }

        /// <summary>The client configuration (communicator.exe.tangram) as XML text.</summary>
        public static string ConfigXML
        {
            get { return m_strConfigXML; }
            set { m_strConfigXML = value; }
        }
        /// <summary>The user's data folder, ending in a separator.</summary>
        public static string UserDataPath
        {
            get { return m_strUserDataPath; }
            set { m_strUserDataPath = value; }
        }
        /// <summary>The signed-in user's sip address.</summary>
        public static string User
        {
            get { return m_strUser; }
            set { m_strUser = value; }
        }
        public static string MyDisplayName
        {
            get { return m_strMyDisplayName; }
            set { m_strMyDisplayName = value; }
        }

        public Color ToolBarBKColor { get; set; }

        /// <summary>
        /// Runs the worker method named before the first '|' of strData on a pool thread, with the
        /// whole strData; its result goes to XmlData and 0x4475 is posted to hWnd, so the control's
        /// AsynNotify gets it on the UI thread. The methods are looked up on the worker types that
        /// the configuration lists under BackgroundWorkers.
        /// </summary>
        public static void AsynAction(string strData, IntPtr hWnd)
        {
            MethodInfo method = FindWorkerMethod(strData.Split('|')[0]);
            if (method == null)
                return;
            int nWnd = unchecked((int)hWnd.ToInt64());
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    object worker = method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType);
                    XmlData = (string)method.Invoke(worker, new object[] { strData });
                    Module1.PostMessageW(nWnd, WM_LYNCPLUS_ASYNNOTIFY, 0, 0);
                }
                catch (Exception)
                {
                }
            });
        }

        private static MethodInfo FindWorkerMethod(string strMethod)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(ConfigXML);
            foreach (XmlNode node in xml.SelectNodes("//configuration/BackgroundWorkers/Worker"))
            {
                Type type = Type.GetType(node.InnerText.Trim());
                MethodInfo method = type == null ? null : type.GetMethod(strMethod, new Type[] { typeof(string) });
                if (method != null)
                    return method;
            }
            return null;
        }

        /// <summary>Asks the host to show its menu strMenu (message 0x4476, both strings UTF-16).</summary>
        public static void PopupMenu(string strMenu, string strData)
        {
            IntPtr pMenu = Marshal.StringToHGlobalUni(strMenu);
            IntPtr pData = Marshal.StringToHGlobalUni(strData);
            try
            {
                Module1.SendMessageW(HostWindow(), WM_LYNCPLUS_POPUPMENU, pMenu, pData);
            }
            finally
            {
                Marshal.FreeHGlobal(pMenu);
                Marshal.FreeHGlobal(pData);
            }
        }

        /// <summary>Asks the host to show its tab page nIndex (message 0x4477).</summary>
        public static void ActiveTabPage(int nIndex)
        {
            Module1.SendMessageW(HostWindow(), WM_LYNCPLUS_ACTIVETABPAGE, (uint)nIndex, 0);
        }

        private static int HostWindow()
        {
            return Module1.GetAncestor((int)m_pLastConnector.Handle, GA_ROOT);
        }

        public void Cleanup()
        {
            m_pLyncActionMenuObjDictionary.Clear();
            m_pLyncConversationDictionary.Clear();
            if (m_pLastConnector == this)
                m_pLastConnector = null;
        }

        private void LyncCLRConnector_Destroyed(object sender, EventArgs e)
        {
        }
    }
}
