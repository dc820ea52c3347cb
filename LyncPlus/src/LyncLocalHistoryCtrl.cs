/*
 * A local history view whose data loading is left to overridable hooks; by default RefreshData
 * returns "" and NotifyRefresh and ScrollTo2 do nothing. A WM_LYNCPLUS_ASYNNOTIFY message triggers
 * a refresh: wParam 2012 selects a fixed group query, and any other value re-runs the stored
 * m_strSQL. On Load it records the Tangram node being created. When its handle is destroyed, it
 * unlinks itself from its conversation control unless it is the main-window control.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.Data.Common;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using TangramCLR;

namespace LyncPlus{
    public partial class LyncLocalHistoryCtrl : UserControl
    {

    /// <summary>
    /// Query re-run on each notify message whose wParam is not 2012; it starts as an empty string.
    /// </summary>
    public string m_strSQL;
    public int m_hWnd;
    public LyncplusConversationCtrl m_pLyncplusIMCtrl;

    private Conversation m_pHostConversation;
    private bool  m_bMainWndCtrl;
    private TangramNode m_pHostNode;


    private IntPtr m_nPHandle;


  /// <summary>
  /// If any step of the constructor throws, the finally block disposes the half-built control
  /// before the exception propagates.
  /// </summary>
  public LyncLocalHistoryCtrl() {
    bool initialized = false;
    try {
      this.m_pHostNode = null;
      this.InitializeComponent();
      this.m_bMainWndCtrl = false;
      this.m_pLyncplusIMCtrl = null;
      this.m_strSQL = "";
      this.m_pHostConversation = null;
      this.m_hWnd = 0;
      initialized = true;
    }
    finally {
      if (!initialized)
        base.Dispose(true);
      }
    }

  public string DCServer{
           get{
               return "";
           }
       }

  public bool MainWndCtrl{
           get{
               return m_bMainWndCtrl;
           }
       }

public TangramNode HostNode{
           get{
               return this.m_pHostNode;
           }
       }


    public virtual string RefreshData(string strSQL)
    {
        return "";
    }

    public virtual void NotifyRefresh(string ConID)
    {
    }
    public virtual void ScrollTo2(int x, int y)
    {

    }

    [System.Security.Permissions.SecurityPermission(
     System.Security.Permissions.SecurityAction.LinkDemand, Flags=
     System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
     protected override void WndProc(ref System.Windows.Forms.Message m)
     {

       if (m.Msg == LyncCLRConnector.WM_LYNCPLUS_ASYNNOTIFY){
              // ToInt32 throws OverflowException in a 64-bit process if wParam does not fit in 32
              // bits.
              int nWParam = m.WParam.ToInt32();
             if(nWParam == 2012){ // Group Number
                RefreshData("select * from GroupInfo where membercount>1 order by membercount, Names");
             }else{
                 RefreshData(m_strSQL);
             }
         }
      base.WndProc(ref m);
    }


       private void LyncLocalHistoryCtrl_Load(object sender, EventArgs e)
       {
           m_pHostNode = TangramManager.GetTangramManager().CreatingNode;
       }

       private void LyncLocalHistoryCtrl_Created(object sender, EventArgs e)
       {
       }

       /// <summary>
       /// The main-window control keeps the link. Any other one clears its conversation control's
       /// LocalHistoryCtrl, so that property no longer points at a control whose window is gone.
       /// </summary>
       private void LyncLocalHistoryCtrl_Destroyed(object sender, EventArgs e)
       {
            if(!m_bMainWndCtrl){
              if(m_pLyncplusIMCtrl != null)
                   m_pLyncplusIMCtrl.LocalHistoryCtrl = null;
            }
       }
  }
}
