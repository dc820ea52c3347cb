/*
 * A toolbar control placed in a conversation window. It holds a per-conversation string dictionary
 * behind the UsersData indexer and links to its Lync conversation and local history control. Each
 * of its three buttons finds the conversation's window through Lync client automation and sends it
 * a message. History sends 17493 with lParam 200, while the picture and screen clip buttons send
 * WM_COMMAND with IDs 16002 and 16001. Moving the mouse over the control or its toolbar gives it
 * focus.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using TangramCLR;


using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;
using Microsoft.Lync.Model.Extensibility;


namespace LyncPlus{
public partial class LyncplusConversationCtrl : System.Windows.Forms.UserControl
{
    public string m_strGroupXML;
    public IntPtr m_nHandle;
    private unsafe HWND__* m_hWnd;
    private Dictionary<string,string> m_pLyncPlusInfoDictionary;
    private string m_strGroupID;
    private string m_strGroupName;

    private Conversation m_pHostConversation;
    private LyncLocalHistoryCtrl m_pHostLocalHistoryCtrl;

    public LyncplusConversationCtrl()
    {
        m_pLyncPlusInfoDictionary = new Dictionary<string,string>();
        InitializeComponent();
    }

    /// <summary>
    /// Exposed as UsersData instead of Item. The getter gives "" for a missing key, and the setter
    /// only adds, so a key keeps its first value.
    /// </summary>
    [IndexerName("UsersData")]
    public string this[string strKey]
    {
        get {
            string rtVal="";
            if(!m_pLyncPlusInfoDictionary.TryGetValue(strKey, out rtVal))
                return "";
            return rtVal;
        }
        set {
            string setVal;
            if (!m_pLyncPlusInfoDictionary.TryGetValue(strKey, out setVal)){
                m_pLyncPlusInfoDictionary[strKey] = value;
            }
        }
    }

    public Conversation Conversation
    {
        set { m_pHostConversation=value; }
    }

  /// <summary>
  /// The result of GetClient is unused. Any exception from it or from the automation lookup is
  /// caught and turned into null, which each button handler checks.
  /// </summary>
  public ConversationWindow ConversationWin
{
    get {
        try{
            LyncClient.GetClient();
            return LyncClient.GetAutomation().GetConversationWindow(m_pHostConversation);
        }catch{
            return null;
        }
    }
}


    /// <summary>
    /// LyncLocalHistoryCtrl resets this to null when its handle is destroyed, unless it is the
    /// main-window control.
    /// </summary>
    public LyncLocalHistoryCtrl LocalHistoryCtrl
    {
        get {
            return m_pHostLocalHistoryCtrl;
        }
        set {
            if (m_pHostLocalHistoryCtrl != value)
                m_pHostLocalHistoryCtrl = value;
        }
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose (disposing);
    }

    private void HistoryButton_Click (object sender, System.EventArgs e)
     {
         // No conversation window (the client or automation failed): nothing to send to.
         ConversationWindow window = ConversationWin;
         if (window == null)
             return;
         IntPtr hWnd = window.Handle;
         // SendMessageW returns only after the conversation window has handled the message.
         Module1.SendMessageW((int)hWnd.ToInt64(), 17493, 0,200);
     }


    private void PictureButton_Click (object sender, System.EventArgs e)
     {
         ConversationWindow window = ConversationWin;
         if (window == null)
             return;
         IntPtr hWnd = window.Handle;
         Module1.SendMessageW((int)hWnd.ToInt64(), 0x0111, 16002, 0);
     }

    private void ScreenClipButton_Click (object sender, System.EventArgs e)
     {
         ConversationWindow window = ConversationWin;
         if (window == null)
             return;
         IntPtr hWnd = window.Handle;
         // WM_COMMAND with the client's screen clip command, as the picture button does.
         Module1.SendMessageW((int)hWnd.ToInt64(), 0x0111, 16001, 0);
     }

    private void LyncplusConversationCtrl_MouseEnter(object sender, System.EventArgs e)
    {
        this.Focus();
    }

    private void LyncPlusToolStrip_MouseEnter(object sender, System.EventArgs e)
    {
        LyncPlusToolStrip.Focus();
    }
 }
}
