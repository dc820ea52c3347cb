/*
 * Holds the shared state and default hooks of the Lync connector control. Static members are
 * shared by every instance and by other controls: XmlData carries the payload that LyncMainUICtrl
 * and LyncIMUICtrl read on WM_LYNCPLUS_ASYNNOTIFY, and LyncPlusOrgObj holds the control that
 * LyncPlusOrgCtrl registers. Most virtual methods do nothing or return a fixed value until a
 * subclass overrides them. SetWidth and SignOut act outside the control: SetWidth messages the
 * parent window, and SignOut detaches the outer Tangram frame. A ConferencingUri change on a
 * conversation is paired with the conversation's stored ID and reported through
 * IMContentInformation2.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Xml;
using System.Xml.XPath;
using TangramCLR;

using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;
using Microsoft.Lync.Model.Extensibility;

namespace LyncPlus
{
    public partial class LyncCLRConnector : UserControl
    {
        public static string m_strTag;
        public static string m_strBaseMenu2;
        public static string m_strBaseMenu;
        public static string m_strGroupMenu;

        private TangramManager m_pTangramManager;
        public TangramFrame m_pInnerHostFrame;
        public TangramFrame m_pOuterHostFrame;


        public Dictionary<string, LyncActionMenuObj> m_pLyncActionMenuObjDictionary;
        /// <summary>
        /// Maps each Lync conversation to its LyncConversation record. The ConferencingUri handler
        /// indexes it directly, so a conversation that raises that event must already have an entry
        /// or KeyNotFoundException is thrown.
        /// </summary>
        public Dictionary<Conversation, LyncConversation> m_pLyncConversationDictionary;

        public XmlDocument m_pAppXmlDoc;

        /// <summary>
        /// Static, so a single payload is shared. Its readers reset it to "" right after passing it
        /// on, so each payload is seen once and a later notify with no new value gets an empty
        /// string.
        /// </summary>
        private static string m_strXMLData;
        private static string m_strMyDisplayName;

        public string m_strPersonalCfg;
        public string m_strConInfos;

        public LyncLocalHistoryCtrl m_pLyncPlusMainHistoryCtrl;

        private string m_strLyncPlusCWSXML;
        private static string m_strConfigXML;

        private static TreeNode m_pSelectedNode;
        private static List<object> m_pCollaborationPhones;


        private int m_nCallState;
        private static int m_nGroupCount;
        private string m_strCurSip;
        private string m_strCurType;
        private static Automation m_pAutomation;

        private static LyncPlusOrgCtrl m_pLyncPlusOrgCtrl;
        public LyncplusConversationCtrl m_pCurLyncplusIMCtrl;
        public Conversation m_pCurConversation;
        private ConversationManager m_pManager;

        public string m_strGUID;

        private System.ComponentModel.Container components;

        private AsyncCallback m_pAsyncModalityCallback;
        private AsyncCallback m_pAsyncCallback;

        private EventHandler<ConversationActionAvailabilityEventArgs> m_pConversationActionAvailabilityEvent;
        private EventHandler<MessageSentEventArgs> m_pMessageSentEvent;
        private EventHandler<ContactInformationChangedEventArgs> m_pContactInformationChangedEvent;
        private EventHandler<ParticipantCollectionChangedEventArgs> m_pParticipantCollectionAddEvent;
        private EventHandler<ParticipantCollectionChangedEventArgs> m_pParticipantCollectionRemovedEvent;
        private EventHandler<ConversationPropertyChangedEventArgs> m_pConversationPropertyChangedEvent;
        private EventHandler<ConversationManagerEventArgs> m_pConversationAdded;
        private EventHandler<ConversationManagerEventArgs> m_pConversationRemoved;

        /// <summary>
        /// Static slot filled by LyncPlusOrgCtrl's constructor; each new instance replaces the one
        /// stored before it.
        /// </summary>
        public static LyncPlusOrgCtrl LyncPlusOrgObj
        {
            get {
                return m_pLyncPlusOrgCtrl;
            }
            set {
                m_pLyncPlusOrgCtrl = value;
            }
        }
        public static string XmlData
        {
            get {
                return m_strXMLData;
            }
            set {
                m_strXMLData = value;
            }
        }
        public TangramManager TangramManager
        {
            get {
                return m_pTangramManager;
            }
        }
        public static TreeNode SelectedNode
        {
            get {
                return m_pSelectedNode;
            }
            set {
                m_pSelectedNode = value;
            }
        }
        /// <summary>
        /// Write-only: stores the list in the static m_pCollaborationPhones, which all instances
        /// share.
        /// </summary>
        public static List<object> CurContactEndpoints
        {
            set {
                m_pCollaborationPhones = value;
            }
        }

        public virtual void OnModifyPW()
        {
        }

        public virtual int GetWidth()
        {
            return 0;
        }

        /// <summary>
        /// Reading Handle creates the window if it does not exist yet. The width travels in wParam
        /// of message 0x4478 to the immediate parent, and SendMessageW returns only after the
        /// parent has handled it.
        /// </summary>
        public virtual unsafe void SetWidth(int nWidth)
        {
            int hWnd = (int)Handle;
            int hwndParent = Module1.GetParent(hWnd);
            Module1.SendMessageW(hwndParent,0x4478,(uint)nWidth,0);
        }

        /// <summary>
        /// Both notify-message hooks return 5 and the click hook returns false, and callers get
        /// these values unless a subclass overrides them.
        /// </summary>
        public virtual int OnNotifyInfoMsg(int nNewCount, int nType)
        {
            return 5;
        }
        public virtual int OnShowNotifyInfoMsg(string strSubject,string strContent,string strHLink,int nTime, string strSender,string strDep,string strPublishTime)
        {
            return 5;
        }
        public virtual bool OnClickNotifyInfoMsg(string strID, string strSubject, string strContent, string strSender, string strDep, string strPublishTime)
        {
            return false;
        }
        public virtual void OnMarqueeClick(int nIndex)
        {
        }


        /// <summary>
        /// Copying the field first means the null check and the Attach(false) call use the same
        /// reference; with no outer frame set, nothing happens.
        /// </summary>
        public virtual void SignOut()
        {
            TangramFrame pFrame=m_pOuterHostFrame;
            if (pFrame != null)
              pFrame.Attach(false);
        }
        public virtual void IMContentInformation(string strID, string strSip, string Source, string strReceiver, string Contents, string ContentsText,string strSummary,int nMsgType,IntPtr hWnd)
        {
        }

        public virtual void IMContentInformation2(string strConfURI,string strID)
        {
        }

        public virtual void ContactInformationChanged(string strSipCount,string strDisplayName,int index,string strInformation)
        {
        }

    public virtual string RefreshData(string strSips,string strNames,string strSQL, int nCount)
    {
        return "";
    }

        // required method
        private void InitializeComponent(){
            this.SuspendLayout();
            // 
            // LyncCLRConnector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LyncCLRConnector";
            this.ResumeLayout(false);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.HandleDestroyed+= new EventHandler(LyncCLRConnector_Destroyed);
        }

        private static void ModalityCallback(IAsyncResult ar)
        {
            bool bDone=ar.IsCompleted;
        }

        /// <summary>
        /// Only ConferencingUri changes are handled. Example: a conversation whose record has ID
        /// "c1" and which gets URI "u1" leads to IMContentInformation2("u1", "c1"); if the stored
        /// ID or the URI is an empty string, nothing is reported.
        /// </summary>
        private void Conversation_ConversationPropertyChanged(object sender, ConversationPropertyChangedEventArgs e)
        {
            if (e.Property == ConversationProperty.ConferencingUri)
            {
                string strSummary ="", strConfURI = "";
                Conversation pCon = (Conversation)sender;
                strConfURI = (string)pCon.Properties[ConversationProperty.ConferencingUri];
                strSummary = m_pLyncConversationDictionary[pCon].m_strID;
                if (strSummary != "" && strConfURI!="")
                {
                    IMContentInformation2(strConfURI, strSummary);
                }
            }
        }

        /// <summary>
        /// Cleanup runs only on explicit disposal (disposing true). The finally still disposes the
        /// base control if Cleanup throws.
        /// </summary>
        protected override void Dispose(bool disposing){
            try {
                if(disposing){
                    Cleanup();
                }
            }finally{
                base.Dispose (disposing);
            }
        }

    }
}
