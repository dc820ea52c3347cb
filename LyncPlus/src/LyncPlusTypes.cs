using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LyncPlus
{
    /// <summary>
    /// Base of every right-click menu action on the organisation tree.
    /// </summary>
    public class LyncActionMenuObj
    {
        public virtual int OnMenuActionNotify(TreeNode pNode, string strTag, string strXMLData)
        {
            return 0;
        }
    }

    /// <summary>
    /// What the connector keeps for one conversation of the client.
    /// </summary>
    public class LyncConversation
    {
        public string m_strID = "";
    }

    /// <summary>
    /// The native presence block the host sends with message 0x4473 (strings are UTF-16).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PresenceInfo
    {
        public int nCode;
        public IntPtr DisplayName;
        public IntPtr PresenceText;
        public IntPtr Note;
    }
}
