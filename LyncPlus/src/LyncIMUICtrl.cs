/*
 * A control inside a conversation window that gives scripts access to that conversation's data and
 * window. On Load it records the Tangram node being created and searches its top-level control's
 * tree for the LyncplusConversationCtrl whose dictionary the indexer reads. Other members talk to
 * enclosing native windows by message: WriteInfo and CloseConversation target the root window, and
 * ContactInfo asks the outermost parent for a string pointer. A WM_LYNCPLUS_ASYNNOTIFY message
 * hands the shared LyncCLRConnector.XmlData to the AsynNotify hook and then clears it.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using TangramCLR;

namespace LyncPlus
{
public class LyncIMUICtrl : UserControl
{
    private string m_strGroupUrl;
    private string m_strGroupID;

    private LyncplusConversationCtrl m_pHostLyncplusIMCtrl;
    private TangramNode m_pHostNode;

    public LyncIMUICtrl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gives "" when no conversation control was found on Load. The conversation control's indexer
    /// also gives "" for a missing key, so callers cannot tell the two cases apart.
    /// </summary>
    public string this[string strKey]
    {
        get {
            if (m_pHostLyncplusIMCtrl != null)
                return m_pHostLyncplusIMCtrl[strKey];
            else
                return "";
        }
    }

    public string get_UsersData(string strKey)
    {
        return this[strKey];
    }

    /// <summary>
    /// Shows a line of HTML in the conversation window this control sits in (message 0x4479 to the
    /// root window; wParam is the background colour as 0x00BBGGRR, lParam the UTF-16 text).
    /// </summary>
    public void WriteInfo(string strHtml, int r, int g, int b)
    {
        // The text is copied to unmanaged memory because the window receives it as a pointer.
        // SendMessageW is synchronous, so freeing the memory in finally after the call is enough.
        IntPtr pHtml = Marshal.StringToHGlobalUni(strHtml);
        try
        {
            // Each colour part must be 0-255 or it spills into the next byte. Example: r=255,
            // g=128, b=0 packs to 0x0080FF.
            Module1.SendMessageW(Module1.GetAncestor((int)Handle, LyncCLRConnector.GA_ROOT), 0x4479, (IntPtr)(r | (g << 8) | (b << 16)), pHtml);
        }
        finally
        {
            Marshal.FreeHGlobal(pHtml);
        }
    }

    protected override void WndProc(ref Message m)
    {
        if (m.Msg == LyncCLRConnector.WM_LYNCPLUS_ASYNNOTIFY)
        {
            // As in LyncMainUICtrl: the shared payload is read once, then cleared.
            AsynNotify(LyncCLRConnector.XmlData);
            LyncCLRConnector.XmlData = "";
        }
        base.WndProc(ref m);
    }

    public unsafe string ContactInfo
    {
        get{
            int hWnd = (int)Handle;
            int pPWnd = Module1.GetParent(hWnd);
            int nPrevParent;
            if (pPWnd != 0){
                // Climbs GetParent until it returns 0. Example: control → A → B → 0 leaves
                // nPrevParent as B.
                for(;;){
                    nPrevParent = pPWnd;
                    pPWnd = Module1.GetParent(pPWnd);
                if(pPWnd == 0)
                    break;
                }
            }else{
                nPrevParent = hWnd;
            }
            // A nonzero reply is read as a pointer to a NUL-terminated UTF-16 string and copied; 0
            // gives null. The memory behind the pointer is not freed here.
            int address = Module1.SendMessageW(nPrevParent, 0x4474, 0, 0);
            if (address != 0)
            {
                return Marshal.PtrToStringUni((IntPtr)address);
            }
            return null;
        }
    }

    public virtual void AsynNotify(string strData)
    {
    }

    public LyncplusConversationCtrl LyncplusIMCtrl {
        get {
            return m_pHostLyncplusIMCtrl;
        }
    }

    public TangramNode HostNode{
           get{
               return this.m_pHostNode;
           }
       }


    /// <summary>
    /// GetAncestor with GA_ROOT finds the top-level window. PostMessageW returns at once,
    /// so the window closes after this method has returned.
    /// </summary>
    public unsafe void CloseConversation()
    {
        int hWnd=(int)Handle;
        int pPWnd = Module1.GetAncestor(hWnd,LyncCLRConnector.GA_ROOT);
        // 0x0010 is WM_CLOSE.
        Module1.PostMessageW(pPWnd,0x0010 , 0, 0);
    }

    #region Component Designer generated code
    private System.ComponentModel.Container components = null;

    protected override void Dispose(bool disposing)
    {
        try {
            if (disposing && components != null)
            {
                components.Dispose();
            }
        }finally{
            base.Dispose (disposing);
        }
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // LyncIMUICtrl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Name = "LyncIMUICtrl";
        this.Load += new System.EventHandler(this.LyncIMUICtrl_Load);
        this.ResumeLayout(false);
    }

    private void LyncIMUICtrl_Load(object sender, EventArgs e)
    {
        m_pHostNode = TangramManager.GetTangramManager().CreatingNode;
        // The conversation control of the same window holds the conversation's user data.
        m_pHostLyncplusIMCtrl = FindConversationCtrl(TopLevelControl ?? this);
    }

    /// <summary>
    /// Depth-first pre-order search: each child is tested before its own children, and the first
    /// match in Controls order wins. Null means no match was found.
    /// </summary>
    private static LyncplusConversationCtrl FindConversationCtrl(Control parent)
    {
        foreach (Control child in parent.Controls)
        {
            LyncplusConversationCtrl found = child as LyncplusConversationCtrl ?? FindConversationCtrl(child);
            if (found != null)
                return found;
        }
        return null;
    }
   #endregion
  }

}
