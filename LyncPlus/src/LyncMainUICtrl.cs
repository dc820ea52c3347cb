/*
 * A base control for the main window that turns three private window messages into overridable
 * hooks. 0x4449 calls OnActivePage, and 0x4473 unpacks a PresenceInfo structure from lParam into
 * ContactInformationChanged. WM_LYNCPLUS_ASYNNOTIFY hands the shared LyncCLRConnector.XmlData to
 * AsynNotify and then clears it. Every message, handled or not, is then passed to base processing.
 * On Load the control records the Tangram node being created.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TangramCLR;

namespace LyncPlus{
public class LyncMainUICtrl : UserControl
{
  public TangramNode m_pHostNode;

  public LyncMainUICtrl() {
    bool initialized = false;
    try {
      this.InitializeComponent();
      this.m_pHostNode = null;
      initialized = true;
    }
    finally {
      if (!initialized)
        base.Dispose(true);
      }
    }

    public virtual void ContactInformationChanged(int Availability,string PresenceInfo,string DisplayName,string SipCount)
    {
    }
    public virtual void OnActivePage()
    {
    }

    public virtual void AsynNotify(string strData)
    {
    }

    public TangramNode HostNode{
           get{
               return this.m_pHostNode;
           }
       }

    [System.Security.Permissions.SecurityPermission(
     System.Security.Permissions.SecurityAction.LinkDemand, Flags=
     System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
     unsafe protected override void WndProc(ref System.Windows.Forms.Message m)
     {
        PresenceInfo* pRet;
        if (m.Msg == 0x4449){
         OnActivePage();
        }else if(m.Msg== 0x4473){
            // lParam must point to a valid PresenceInfo while this runs. Its strings are copied
            // into managed strings before the hook is called.
            pRet = (PresenceInfo*)m.LParam;
            // Codes of 26692 or more are dropped. For the others, nCode becomes Availability and
            // the Note field is passed as SipCount.
            if(pRet->nCode < 26692){
                ContactInformationChanged(pRet->nCode,Marshal.PtrToStringUni(pRet->PresenceText),Marshal.PtrToStringUni(pRet->DisplayName),Marshal.PtrToStringUni(pRet->Note));
            }
        }else if(m.Msg == LyncCLRConnector.WM_LYNCPLUS_ASYNNOTIFY){
          AsynNotify(LyncCLRConnector.XmlData);
          LyncCLRConnector.XmlData="";
        }
      base.WndProc(ref m);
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
       this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
       this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
       this.Name = "LyncMainUICtrl";
       this.Load += new System.EventHandler(this.LyncMainUICtrl_Load);
       this.HandleDestroyed+= new EventHandler(this.LyncMainUICtrl_HandleDestroyed);
       this.ResumeLayout(false);
    }
    /// <summary>
    /// Any exception from the manager is swallowed, which leaves HostNode null.
    /// </summary>
    private void LyncMainUICtrl_Load(object sender, EventArgs e)
    {
        try{
           m_pHostNode = TangramManager.GetTangramManager().CreatingNode;
        }catch(Exception excp)
        {
        }
    }
     private void LyncMainUICtrl_HandleDestroyed(object sender, EventArgs e)
     {
     }
    #endregion
    }
}
