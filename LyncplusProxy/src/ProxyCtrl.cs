#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web.Services;
using System.Windows.Forms;
using System.Xml;
using LyncPlus;
using Microsoft.Lync.Model;
using LyncplusProxy.EWSServices;
using LyncplusProxy.SmsSend;
using LyncPlusSkin;
using String = System.String;

#endregion

namespace LyncplusProxy
{
    //页面委托
    public delegate void RefreshData(string msg);
    public class ProxyCtrl : LyncCLRConnector
    {
        #region Variable Declaration
        private static RefreshData refreshData;

        public bool _isRun;
        private delegate int GetEmailDelegate();
        // 静态变量用于作为历史记录表是否正在更新的标志位
        private static bool m_IsHistoryRecordUpdate = false;

        private static bool isRead = false;
        //用于电话号码改变时更新服务器段A1的各字段
        private delegate bool SaveOrModifyUserMobileDelegate(string sip, string mobilePhone, string homePhone, string workPhone, string otherPhone);

        private System.ComponentModel.IContainer components;
        private delegate int SendOfflineMsgDelegate(string serviceUrl, string msgform, string msgto, string message, string suboject, System.DateTime recivetime, string msgformName, IntPtr hWnd);

        public int PassStr;

        private bool AddVersionFrm;
        private string Sips = string.Empty;
        private string _msgto = "all";
        private string _path = string.Empty;
        private string _imagepath = string.Empty;
        private string _url = string.Empty;
        private SaveOrModifyUserMobileDelegate saveOrModifyUserMobile;

        private bool m_bOffLineMsg;
        private bool m_bMailCount;
        private int m_nOffLineMsg;
        private int m_nMailCount;
        private int m_nWidth;

        internal ToolStrip LyncplusToolStrip;
        private ToolStripButton toolStripPSWButton;
        private ToolStripButton toolStripEmailButton;
        private ToolStripButton toolStripMsgButton;
        private ImageList TempImageList;
        private TreeView TempTreeView;

        #endregion



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProxyCtrl));
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Temp");
            this.LyncplusToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripPSWButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripEmailButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripMsgButton = new System.Windows.Forms.ToolStripButton();
            this.TempTreeView = new System.Windows.Forms.TreeView();
            this.TempImageList = new System.Windows.Forms.ImageList(this.components);
            this.LyncplusToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // LyncplusToolStrip
            // 
            this.LyncplusToolStrip.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.LyncplusToolStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.LyncplusToolStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this.LyncplusToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.LyncplusToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPSWButton,
            this.toolStripEmailButton,
            this.toolStripMsgButton});
            this.LyncplusToolStrip.Location = new System.Drawing.Point(0, 0);
            this.LyncplusToolStrip.Name = "LyncplusToolStrip";
            this.LyncplusToolStrip.Padding = new System.Windows.Forms.Padding(0);
            this.LyncplusToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.LyncplusToolStrip.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.LyncplusToolStrip.Size = new System.Drawing.Size(150, 25);
            this.LyncplusToolStrip.Stretch = true;
            this.LyncplusToolStrip.TabIndex = 1;
            this.LyncplusToolStrip.Text = "toolStrip";
            // 
            // toolStripPSWButton
            // 
            this.toolStripPSWButton.Image = ((System.Drawing.Image)(resources.GetObject("toolStripPSWButton.Image")));
            this.toolStripPSWButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripPSWButton.Name = "toolStripPSWButton";
            this.toolStripPSWButton.Size = new System.Drawing.Size(23, 22);
            this.toolStripPSWButton.ToolTipText = "关于华辰统一通信";
            this.toolStripPSWButton.Click += new System.EventHandler(this.toolStripPSWButton_Click);
            // 
            // toolStripEmailButton
            // 
            this.toolStripEmailButton.Image = ((System.Drawing.Image)(resources.GetObject("toolStripEmailButton.Image")));
            this.toolStripEmailButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolStripEmailButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripEmailButton.Name = "toolStripEmailButton";
            this.toolStripEmailButton.Size = new System.Drawing.Size(43, 22);
            this.toolStripEmailButton.Text = "(0)";
            this.toolStripEmailButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.toolStripEmailButton.ToolTipText = "未读邮件";
            this.toolStripEmailButton.Click += new System.EventHandler(this.ToolStripEmailButtonClick);
            // 
            // toolStripMsgButton
            // 
            this.toolStripMsgButton.Image = ((System.Drawing.Image)(resources.GetObject("toolStripMsgButton.Image")));
            this.toolStripMsgButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolStripMsgButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripMsgButton.Name = "toolStripMsgButton";
            this.toolStripMsgButton.Size = new System.Drawing.Size(43, 22);
            this.toolStripMsgButton.Text = "(0)";
            this.toolStripMsgButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolStripMsgButton.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.toolStripMsgButton.ToolTipText = "离线消息";
            this.toolStripMsgButton.Click += new System.EventHandler(this.toolStripMsgButton_Click_1);
            // 
            // TempTreeView
            // 
            this.TempTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TempTreeView.ImageIndex = 0;
            this.TempTreeView.ImageList = this.TempImageList;
            this.TempTreeView.Location = new System.Drawing.Point(121, 45);
            this.TempTreeView.Name = "TempTreeView";
            treeNode1.Name = "TempNode";
            treeNode1.Text = "Temp";
            this.TempTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.TempTreeView.SelectedImageIndex = 0;
            this.TempTreeView.Size = new System.Drawing.Size(26, 31);
            this.TempTreeView.TabIndex = 5;
            // 
            // TempImageList
            // 
            this.TempImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TempImageList.ImageStream")));
            this.TempImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.TempImageList.Images.SetKeyName(0, "LyncPlusPicCtrl.bmp");
            // 
            // ProxyCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.TempTreeView);
            this.Controls.Add(this.LyncplusToolStrip);
            this.Name = "ProxyCtrl";
            this.Size = new System.Drawing.Size(150, 80);
            this.Load += new System.EventHandler(this.ProxyCtrlLoad);
            this.LyncplusToolStrip.ResumeLayout(false);
            this.LyncplusToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion
        /// <summary>
        /// The add and remove accessors are synchronized so that concurrent subscribers do not lose
        /// each other's changes to the static delegate.
        /// </summary>
        public static event RefreshData RefreshDateEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                refreshData += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                refreshData -= value;
            }
        }

        /// <summary>
        /// OnRefreshDate
        /// </summary>
        public static void OnRefreshDate()
        {
            // Every subscriber receives the same fixed text. The argument carries no data.
            if (refreshData != null) { refreshData("invoke from ProxyCtrl"); }
        }


        public static bool IsHistoryRecordUpdate
        {
            get
            {
                return m_IsHistoryRecordUpdate;
            }
        }
        VersionFrm versionFrm = new VersionFrm();

        public ProxyCtrl()
        {
            InitializeComponent();
            this.HandleDestroyed += ProxyCtrl_HandleDestroyed;
            toolStripPSWButton.Visible = false;
            // Checked again on load, because the configuration may only be available by then.
            AddVersionFrm = GetVersionInfo();

        }

        private void ProxyCtrl_HandleDestroyed(object sender, EventArgs e)
        {
            //关闭界面打开的所有form
            try
            {
                for (int i = 0; i < Application.OpenForms.Count; i--, i++)
                {
                    Application.OpenForms[i].Close();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        #region#add events
        /// <summary>
        /// "LyncplusProxy控件对象加载事件的处理"
        /// </summary>
        private void ProxyCtrlLoad(object sender, EventArgs e)
        {
            try
            {
                LyncplusToolStrip.BackColor = ToolBarBKColor;//控件背景色
                toolStripMsgButton.Visible = false;
                toolStripEmailButton.Visible = false;
                Sips = LyncCLRConnector.User;
                //执行功能函数

                CreateLocalDB();
                //获取配置信息中的webservice地址
                GetUrl();
                //检测推送服务是否连通，然后开始定时收取邮件
                new Thread(() => { UserHelper.WebConnection = OffLineMessagesMethod.WebServiceIsConnection(_url); BeginInvokeGetEmail(); }) { IsBackground = true }.Start();
                SQLiteHelper.CreateLocalTable();
                //绑定联系人电话变化事件
                LyncClient.GetClient().Self.Contact.ContactInformationChanged += Contact_ContactInformationChanged;
                AddVersionFrm = GetVersionInfo();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 从配置信息中获取webservice地址
        /// </summary>
        private void GetUrl()
        {
            string strConfigXML = LyncCLRConnector.ConfigXML;
            if (!String.IsNullOrEmpty(strConfigXML))
            {
                try
                {
                    DataSet ds = DBHelper.XmlToDataSet(strConfigXML);
                    DataTable configurationTable = ds.Tables["configuration"];
                    if (configurationTable != null)
                    {
                        // Only the first configuration row is read. If the node is absent, _url
                        // stays empty.
                        _url = configurationTable.Rows[0]["PushMessageWebServiceUrl"].ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        //电话号码变化时触发更新事件
        private void Contact_ContactInformationChanged(object sender, Microsoft.Lync.Model.ContactInformationChangedEventArgs e)
        {
            // isRead flips only once, so only the first contact-information change per process is
            // handled.
            if (!isRead)
            {
                SelfInfoReLoad();
                Application.DoEvents();
                isRead = !isRead;
            }
        }
        /// <summary>
        /// 电话号码变化时更新服务器及本地相应电话号码
        /// </summary>

        private void SelfInfoReLoad()
        {
            //手机
            string strMobilePhone = string.Empty;
            //家庭电话
            string strHomePhone = string.Empty;
            //工作电话
            string strWorkPhone = string.Empty;
            //其他电话
            string strOtherPhone = string.Empty;
            bool m_ExistsMobilePhone = false;
            bool m_ExistsHomePhone = false;
            bool m_ExistsWorkPhone = false;
            bool m_ExistsOtherPhone = false;

            try
            {
                //获取联系人终结点中的各电话号码
                var contactEndpoints = Microsoft.Lync.Model.LyncClient.GetClient().Self.Contact.GetContactInformation(ContactInformationType.ContactEndpoints);
                // GetContactInformation returns an object that is cast to a list of endpoints.
                var list = (List<object>)contactEndpoints;

                foreach (var item in list)
                {
                    var contactEndPoint = (ContactEndpoint)item;
                    switch (contactEndPoint.Type)
                    {
                        case ContactEndpointType.MobilePhone:
                            strMobilePhone = contactEndPoint.DisplayName;
                            // Parentheses are removed from the mobile number only, so it is
                            // compared and sent without them.
                            strMobilePhone = strMobilePhone.Replace("(", "").Replace(")", "");
                            break;
                        case ContactEndpointType.HomePhone:
                            strHomePhone = contactEndPoint.DisplayName;
                            break;
                        case ContactEndpointType.WorkPhone:
                            strWorkPhone = contactEndPoint.DisplayName;
                            break;
                        case ContactEndpointType.OtherPhone:
                            strOtherPhone = contactEndPoint.DisplayName;
                            break;
                    }
                }

                //验证数据库中的内容和lync中的手机电话和工作电话号码是否相等
                m_ExistsMobilePhone = LocalDBHelper.IsUpdate("MobilePhone", strMobilePhone);
                m_ExistsHomePhone = LocalDBHelper.IsUpdate("HomePhone", strHomePhone);
                m_ExistsWorkPhone = LocalDBHelper.IsUpdate("WorkPhone", strWorkPhone);
                m_ExistsOtherPhone = LocalDBHelper.IsUpdate("OtherPhone", strOtherPhone);
                //判断服务器端A1相应字段（Mobile\Tel）是否需要更新值，如果需要更新值就调用webservice更新值UserMobile.cs 更新值
                if (m_ExistsMobilePhone || m_ExistsHomePhone || m_ExistsWorkPhone || m_ExistsOtherPhone)
                {
                    //修改信息
                    saveOrModifyUserMobile = SaveOrModifyUserMobile;
                    // The call runs on a thread-pool thread so the UI does not wait on the web
                    // service.
                    saveOrModifyUserMobile.BeginInvoke(LyncCLRConnector.User, strMobilePhone, strHomePhone,
                                                       strWorkPhone, strOtherPhone, CallBackForSaveOrModifyUserMobile,
                                                       new object());
                }
            }
            catch (Exception)
            {
            }
        }
        #region#update mobile to mssql
        private bool SaveOrModifyUserMobile(string sip, string mobilePhone, string homePhone, string workPhone,
                                            string otherPhone)
        {
            try
            {
                WebServiceHelper wsHelper = new WebServiceHelper();
                object[] ws =
                    new object[] { sip, mobilePhone, homePhone, workPhone, otherPhone };
                var obj = wsHelper.InvokeWebService(_url, "SaveOrUpdateLyncMobile", ws);
                // The service result must be a bool. Any other type or a failed call yields false.
                return (bool)obj;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private void CallBackForSaveOrModifyUserMobile(IAsyncResult ar)
        {
            if (ar.IsCompleted)
            {
                try
                {
                    // EndInvoke is required to complete the async call. Its result is discarded.
                    saveOrModifyUserMobile.EndInvoke(ar);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
        #endregion

        #region#离线消息发送失败
        private int _SendOfflineMsgDelegate(string serviceUrl, string msgform, string msgto, string message, string suboject, DateTime recivetime, string msgformName, IntPtr hWnd)
        {
            try
            {
                int oprationCount = OffLineMessagesMethod.AddOffLineMessages(serviceUrl, msgform, msgto, message, suboject,
                                                                          recivetime, msgformName);
                // A result of zero or less counts as failure, just like an exception, and the user
                // is notified through hWnd.
                if (oprationCount <= 0)
                {
                    OfflineMssageFailedNotify(serviceUrl, msgform, msgto, message, suboject, recivetime, msgformName, hWnd);
                }
                return oprationCount;

            }
            catch (Exception)
            {
                OfflineMssageFailedNotify(serviceUrl, msgform, msgto, message, suboject, recivetime, msgformName, hWnd);
                return -1;
            }
        }
        /// <summary>
        /// Tells the conversation window hWnd that the offline message was not sent: a line for the
        /// window as WriteInfo shows one (message 0x4479, white background).
        /// </summary>
        private void OfflineMssageFailedNotify(string serviceUrl, string msgform, string msgto, string message, string suboject, DateTime recivetime, string msgformName, IntPtr hWnd)
        {
            IntPtr pHtml = Marshal.StringToHGlobalUni("<div><font size='2' color='red'>离线消息发送失败: " + msgto + " " + recivetime.ToString("yyyy-MM-dd HH:mm:ss") + "</font></div>");
            try
            {
                TangramCLR.Module1.SendMessageW(unchecked((int)hWnd.ToInt64()), 0x4479, (IntPtr)0xFFFFFF, pHtml);
            }
            finally
            {
                Marshal.FreeHGlobal(pHtml);
            }
        }
        private void CallBackForSendOffLine(IAsyncResult ar)
        {
            // AsyncState must be the SendOfflineMsgDelegate given to BeginInvoke. A different
            // state object would make this cast throw.
            SendOfflineMsgDelegate playdelegate = (SendOfflineMsgDelegate)ar.AsyncState;
            if (ar.IsCompleted)
            {
                try
                {
                    int estimation = playdelegate.EndInvoke(ar);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        #region #显示弹屏信息
        /// <summary>
        /// 显示弹屏信息
        /// </summary>
        /// <param name="strSubject"></param>
        /// <param name="strInformation"></param>
        /// <param name="strLink"></param>
        /// <returns></returns>
        public override int OnShowNotifyInfoMsg(string strSubject, string strInformation, string strLink, int nTime, string strCeater, string strDept, string strPulishTime)
        {
            // The notice pops up at the bottom right. nTime is passed through unchanged, and the
            // two 500 values are fixed.
            var lyncSkinDlg = new LyncPlusSkinDlg();
            lyncSkinDlg.HLink = strLink;
            lyncSkinDlg.SetSkin("skin3", true);
            lyncSkinDlg.Show("right_bottom", strSubject, strInformation, 500, nTime, 500, strCeater, strDept, strPulishTime);
            return 0;
        }
        #endregion
        #region #绑定电话到通讯录

        #region#根据SIP绑定手机

        public override void ContactInformationChanged(string strSipCount, string strDisplayName, int index, string strInformation)
        {
            
        }

        #endregion

        #endregion



        #region #通知离线消息和邮件
        /// <summary>
        /// 通知离线消息和邮件
        /// </summary>
        /// <param name="nCount"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public override int OnNotifyInfoMsg(int nCount, int Type)
        {

            // Type 0 means offline messages and Type 1 means unread mail. Any other Type changes
            // nothing.
            if (Type == 0)
            {
                if (nCount == 0)
                {
                    toolStripMsgButton.Visible = false;
                    m_nOffLineMsg = 0;
                }
                else
                {
                    m_nOffLineMsg = nCount;
                    toolStripMsgButton.Text = string.Format("({0}) ", nCount);
                    toolStripMsgButton.ToolTipText = string.Format("您有({0})条离线消息 ", nCount);
                    SetWidth(GetWidth());
                    toolStripMsgButton.Visible = true;
                }
                // GetWidth also sets each button's visibility from the stored counts, so it runs
                // after they are updated.
                SetWidth(GetWidth());

            }
            else if (Type == 1)
            {
                if (nCount == 0)
                {
                    toolStripEmailButton.Visible = false;
                    m_nMailCount = 0;
                }
                else
                {
                    m_nMailCount = nCount;
                    toolStripEmailButton.Text = string.Format("({0}) ", nCount);
                    toolStripEmailButton.ToolTipText = string.Format("您有({0})条未读邮件 ", nCount);
                }
                SetWidth(GetWidth());
            }
            return 0;
        }
        #endregion
        #region#保存对话记录

        public override void IMContentInformation(string strID, string strSip, string DispName, string reviver, string Contents, string ContentsText, string strSubject, int nType, IntPtr hWnd)
        {
            try
            {
                int messageType = nType;
                // Any nType above 1 is stored as 1, so the table holds only 0 and 1.
                if (messageType > 1)
                {
                    messageType = 1;
                }
                ///如果纯文本消息为空时，并且消息内容包含DIV标签的话,转换成纯文本消息
                if (string.IsNullOrEmpty(ContentsText) && Contents.Contains("DIV"))
                {
                    try
                    {
                        System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                        // With no resolver, loading the message does not fetch external DTDs or
                        // entities.
                        xDoc.XmlResolver = null;
                        xDoc.LoadXml(Contents);
                        // If the root element is not DIV, TxtNode is null and the exception is
                        // swallowed, which leaves ContentsText empty.
                        XmlNode TxtNode = xDoc.SelectSingleNode("/DIV");
                        ContentsText = TxtNode.InnerText;
                    }
                    catch
                    {
                    }
                }


                #region#保存访问记录
                //使用带参的SQL语句
                String SQL = "insert into IMHistoryRecord (groupID,sip,dispname,Contents,TxtContents,Subject,ReceiveTime,MessageType) values(@groupID,@sip,@dispname,@Contents,@TxtContents,@Subject,@ReceiveTime,@MessageType)";
                SQLiteParameter[] param = new SQLiteParameter[]{
                    new SQLiteParameter("@groupID",strID),
                    new SQLiteParameter("@sip",strSip),
                    new SQLiteParameter("@dispname",DispName),
                    new SQLiteParameter("@Contents",Contents),
                    new SQLiteParameter("@TxtContents",ContentsText),
                    new SQLiteParameter("@Subject",strSubject),
                    new SQLiteParameter("@ReceiveTime",DateTime.Now),
                    new SQLiteParameter("@MessageType",messageType)
                };
                var id = DBHelper.ExecuteCommand(SQL, param);
                // A Subject row is added only after the history insert succeeded and only for a
                // non-empty subject. The lookup keeps one row per group and subject pair.
                if (id > 0 && strSubject != "")
                {
                    string sql = "select * from Subject where groupID=@groupID and Subject=@Subject";
                    var tmpParam = new SQLiteParameter[]{
                    new SQLiteParameter("@groupID",strID),
                    new SQLiteParameter("@Subject",strSubject)
                    };
                    var reader = DBHelper.GetReader(sql, tmpParam);
                    if (!reader.Read())
                    {
                        String SQL_Subject = "insert into Subject values(@groupID,@Subject,@CreateTime)";
                        SQLiteParameter[] param_Subject = new SQLiteParameter[]{
                            new SQLiteParameter("@groupID",strID),
                            new SQLiteParameter("@Subject",strSubject),
                            new SQLiteParameter("@CreateTime",DateTime.Now)
                        };

                        DBHelper.ExecuteCommand(SQL_Subject, param_Subject);
                    }
                    reader.Close();
                }
                #endregion


                // The original nType is tested here, not the clamped value, so only an exact 1 is
                // forwarded as an offline message.
                if (nType == 1)
                {
                    // The recipient is passed to the web service without the "sip:" prefix.
                    reviver = reviver.Replace("sip:", "");
                    SendOfflineMsgDelegate dlgSendOfflineMsg = _SendOfflineMsgDelegate;
                    // The delegate itself is passed as async state so the callback can call
                    // EndInvoke on it.
                    dlgSendOfflineMsg.BeginInvoke(_url, LyncCLRConnector.User, reviver, Contents, strSubject, DateTime.Now, DispName, hWnd,
                                                  CallBackForSendOffLine, dlgSendOfflineMsg);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region #创建本地数据库
        /// <summary>
        /// 创建本地数据库
        /// </summary>
        private void CreateLocalDB()
        {
            // The file name is appended directly, so UserDataPath must already end with a path
            // separator.
            string strDBFile = LyncCLRConnector.UserDataPath + "LyncplusLocalHistoryData.tangram";

            // The connection string is set before any table check, because the checks below query
            // this database.
            UserHelper.Path = "Data Source=" + strDBFile;
            try
            {
                if (!Directory.Exists(LyncCLRConnector.UserDataPath))
                {
                    Directory.CreateDirectory(LyncCLRConnector.UserDataPath);
                }
                string strUCDir = LyncCLRConnector.UserDataPath + "TangramPictureData";
                if (!Directory.Exists(strUCDir))
                {
                    Directory.CreateDirectory(strUCDir);
                }

                if (!File.Exists(strDBFile))
                {
                    // This creates an empty database file. The tables are added by the checks that
                    // follow.
                    SQLiteConnection.CreateFile(strDBFile);

                }
                if (!IsTableExits("GroupInfo"))
                {
                    string createTable = "Create Table GroupInfo(groupID NVARCHAR(40),Sips NVARCHAR(2000),Names NVARCHAR(1000),membercount INT)";
                    var createTableCommand = new SQLiteCommand(createTable, new SQLiteConnection(UserHelper.Path));
                    createTableCommand.Connection.Open();
                    createTableCommand.ExecuteNonQuery();
                    createTableCommand.Connection.Close();
                }
                if (!IsTableExits("IMHistoryRecord"))
                {
                    string createTable = "Create Table IMHistoryRecord(IMID integer NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,groupID Nvarchar(40),sip NVARCHAR(30),dispname NVARCHAR(20),Contents NVARCHAR(2000),TxtContents NVARCHAR(2000),Subject NVARCHAR(100),ReceiveTime DATETIME, MessageType INT)";
                    var createTableCommand = new SQLiteCommand(createTable, new SQLiteConnection(UserHelper.Path));
                    createTableCommand.Connection.Open();
                    createTableCommand.CommandText = createTable;
                    createTableCommand.ExecuteNonQuery();
                    createTableCommand.Connection.Close();
                }

                if (!IsTableExits("Subject"))
                {
                    string createTable = "Create Table Subject(groupID NVARCHAR(40),Subject NVARCHAR(100),CreateTime DATETIME)";
                    var createTableCommand = new SQLiteCommand(createTable, new SQLiteConnection(UserHelper.Path));
                    createTableCommand.Connection.Open();
                    createTableCommand.CommandText = createTable;
                    createTableCommand.ExecuteNonQuery();
                    createTableCommand.Connection.Close();
                }
                #region#创建插入广播消息的数据表
                if (!IsTableExits("BroadcastMsg"))
                {
                    string createTable = "Create Table BroadcastMsg(MsgID NVARCHAR(256),User NVARCHAR(256),MsgTitle NVARCHAR(256),MsgContent Text,MsgUrl NVARCHAR(256),PulishTime DATETIME,IsRead INT)";
                    var createTableCommand = new SQLiteCommand(createTable, new SQLiteConnection(UserHelper.Path));
                    createTableCommand.Connection.Open();
                    createTableCommand.CommandText = createTable;
                    createTableCommand.ExecuteNonQuery();
                    createTableCommand.Connection.Close();
                }
                #endregion
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region #更新数据库
        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <returns></returns>

        public override string RefreshData(string strSips, string strNames, string strSQL, int nCount)
        {
            string strDBFile = LyncCLRConnector.UserDataPath + "LyncplusLocalHistoryData.tangram";

            UserHelper.Path = "Data Source=" + strDBFile;
            try
            {
                // A '^'-separated name list overrides nCount with its element count. For example,
                // "a^b^c" gives 3. Without '^', the caller's nCount is kept.
                if (strNames.Contains("^"))
                {
                    string[] str = strNames.Split('^');
                    nCount = str.Length;
                }
                string groupID = "";
                string strGroupCount = nCount + "";
                DataTable tmpDataTable = DBHelper.GetDataSet(strSQL);
                if (tmpDataTable.Rows.Count > 0)
                {
                    // If several rows match, the groupID of the last row is used.
                    foreach (DataRow dr in tmpDataTable.Rows)
                    {
                        groupID = dr["groupID"].ToString();
                    }
                    // The stored group row is rewritten only when its members or count changed.
                    if (!DBHelper.CheckGroupInfo(groupID, strSips, strNames, nCount))
                    {
                        DBHelper.UpdateGroupInfo(groupID, strSips, strNames, nCount);
                    }
                }
                else
                {
                    // An unknown conversation gets a new GUID as its group id, and that id is
                    // returned to the caller.
                    Guid guid = Guid.NewGuid();
                    groupID = guid.ToString();
                    //插入组信息
                    string sqlStr = "insert into GroupInfo values(@groupID,@Sips,@Names,@membercount)";
                    SQLiteParameter[] param = new SQLiteParameter[]{
                        new SQLiteParameter("@groupID",groupID),
                        new SQLiteParameter("@Sips",strSips),
                        new SQLiteParameter("@Names",strNames),
                        new SQLiteParameter("@membercount",nCount)
                    };
                    DBHelper.ExecuteCommand(sqlStr, param);
                }
                return groupID;
            }
            catch (Exception)
            {
                // An empty string signals failure to the caller.
                return "";
            }
        }
        #endregion


        #region #判断表是否存在
        /// <summary>
        /// 判断表是否存在
        /// </summary>
        /// <param name="tablename">表名</param>
        /// <returns>返回值</returns>
        private static bool IsTableExits(string tablename)
        {
            bool KeyValue = false;
            DataTable objdt = new DataTable();
            #region sql command
            string strSQL = "select count(*) as c from sqlite_master where type = 'table' and name = '{0}' ";
            #endregion
            objdt = DBHelper.GetDataSet(string.Format(strSQL, tablename));
            // Only the count in the first cell is read. A nonzero count means the table exists.
            // The name is formatted straight into the query.
            if (objdt.Rows[0][0].ToString() != "0")
            {
                KeyValue = true;
            }
            return KeyValue;
        }

        /// <summary>
        /// //判断表的字段已经存在
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private static bool IsTableExitsField(string tableName, string fieldName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                Exception ex = new Exception("invoke IsTableExitsField error ,the  parameter talbeName of function IsTableExitsField cannot be empty or null");
                throw ex;
            }

            if (string.IsNullOrEmpty(fieldName))
            {
                Exception ex = new Exception("invoke IsTableExitsField error ,the  parameter fieldName of function IsTableExitsField cannot be empty or null");
                throw ex;
            }
            try
            {
                // The probe only tests whether the query runs. Any error, including an unknown
                // column or table, yields false.
                String strSql = "select count(" + fieldName + ") as num from " + tableName;
                DataTable dt = DBHelper.GetDataSet(strSql);

                int num = int.Parse(dt.Rows[0][0].ToString());
                return true;
            }
            catch
            {
                return false;
            }

        }
        #endregion

        public void IMHistoryRecordReady()
        {
            // IsHistoryRecordUpdate reads true only while the migration runs. It is reset before
            // listeners are told to refresh.
            m_IsHistoryRecordUpdate = true;
            AddIMHistoryRecordField();
            m_IsHistoryRecordUpdate = false;
            InvokeRefreshData dlgRefreshData = OnRefreshDate;
            // Invoke runs OnRefreshDate on the control's UI thread and blocks until it returns. It
            // needs the control handle to exist.
            Invoke(dlgRefreshData);
        }

        #region #修改表（添加字段）
        /// <summary>
        /// 修改表（添加字段）
        /// 1.重命名至orgIMHistoryRecord
        /// 2.创建IMHistoryRecord
        /// 3.backup orgIMHistoryRecord to IMHistoryRecord
        /// 4.drop orgIMHistoryRecord
        /// </summary>
        private static int AddIMHistoryRecordField()
        {

            #region 常量字段
            string tableName = "IMHistoryRecord";
            string fieldName = "IMID";
            #endregion

            int nTotal = 0;
            if (string.IsNullOrEmpty(fieldName))
            {
                Exception ex = new Exception("invoke IsTableExitsField error ,the  parameter fieldName of function AddTableField cannot be empty or null");
                throw ex;
            }

            //重命名表名为orgIMHistoryRecord if error return 1 
            string StrTableName = "org" + tableName;

            #region 重命名表名为orgIMHistoryRecord if error return 1 
            //若重命名表不存在，且正常表存在时，更改正常表名至重命名表名
            try
            {
                // The live table is renamed only while no backup exists. A rerun after a later
                // step failed reuses the existing backup instead of renaming the new table over
                // it.
                if (!IsTableExits(StrTableName) && IsTableExits(tableName))
                {


                    #region#修改表名
                    String strSql = "ALTER TABLE " + tableName + " RENAME TO  " + StrTableName + "";
                    DBHelper.ExecuteCommand(strSql);

                    #endregion


                }
                //若重命名表不存在
                if (!IsTableExits(StrTableName))
                {

                    // Return codes: 1 means no backup table, 2 means the new table is missing, 3
                    // means the copy failed, 4 means the check or drop failed, and 0 means done.
                    return 1;
                }
            }
            catch
            {
                return 1;
            }

            #endregion

            #region 为原表IMHistoryRecord添加IMID字段 if error return 2
            try
            {
                //新建正常表（带后添加字段）若表不存在
                if (!IsTableExits(tableName))
                {



                    String strSql = "Create Table IMHistoryRecord(IMID integer NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,groupID Nvarchar(40),sip NVARCHAR(30),dispname NVARCHAR(20),Contents NVARCHAR(2000),TxtContents NVARCHAR(2000),Subject NVARCHAR(100),ReceiveTime DATETIME, MessageType INT)";
                    DBHelper.ExecuteCommand(strSql);

                }
                else
                {
                    #region#表中数据拷贝至表中    IMHistoryRecord   中
                    #region#保存数据量
                    String strCount = @" select count(*) from IMHISTORYRECORD";
                    nTotal = int.Parse(DBHelper.GetDataSet(strCount).Rows[0][0].ToString());
                    #endregion
                    #endregion
                }
                //检查是否create IMHistoryRecord 是否成功
                if (!IsTableExits(tableName))
                {
                    return 2;
                }
            }
            catch
            {
                return 2;
            }
            #endregion

            #region 将备份表中的内容拷贝至IMHistoryRecord中 if error return 3
            try
            {
                // The shared connection is opened once for every batch and closed in finally, even
                // when a batch fails.
                DBHelper.NonManageConn.Open();

                #region#Modify
                String strTable = @" select * from " + StrTableName;
                DataTable dt = DBHelper.GetDataSet(strTable);
                StringBuilder sbTable = new StringBuilder();
                int index = 0;
                // Rows already present in IMHistoryRecord (nTotal) are skipped, so a rerun after
                // an interrupted copy resumes where it stopped. This relies on the first nTotal
                // rows of the renamed table being the ones already copied. For example, with 250
                // rows in orgIMHistoryRecord and 100 already copied, rows 100 to 249 are inserted.
                for (int i = nTotal; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];
                    index++;
                    string strSqlInsert =
                        "insert into IMHistoryRecord (groupID,sip,dispname,Contents,TxtContents,Subject,ReceiveTime,MessageType) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}',{7})";
                    // Values are spliced into SQL literals, so each single quote is doubled to
                    // keep it inside its string. ReceiveTime is written in the ISO form that SQLite
                    // reads back as a date, whatever the culture. MessageType goes in unquoted as an
                    // integer, NULL when it has none; a non-numeric value throws here, which ends in
                    // return code 3.
                    strSqlInsert = string.Format(strSqlInsert, (row["groupID"].ToString()).Replace("'", "''"),
                                                 (row["sip"].ToString()).Replace("'", "''"),
                                                 (row["dispname"].ToString()).Replace("'", "''"),
                                                 (row["Contents"].ToString()).Replace("'", "''"),
                                                 (row["TxtContents"].ToString()).Replace("'", "''"),
                                                 (row["Subject"].ToString()).Replace("'", "''"),
                                                 (row["ReceiveTime"] is DateTime ? ((DateTime)row["ReceiveTime"]).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", System.Globalization.CultureInfo.InvariantCulture) : row["ReceiveTime"].ToString()).Replace("'", "''"),
                                                 row["MessageType"] is DBNull ? "NULL" : Int32.Parse(row["MessageType"].ToString()).ToString());
                    sbTable.Append(strSqlInsert);
                    sbTable.Append(";");
                    // Statements are sent in batches of up to 100, joined by ';', and the last
                    // partial batch is flushed at the final row. Starting from 0 with 250 rows,
                    // this executes at i = 99, 199 and 249.
                    if (index == 100 || i == dt.Rows.Count - 1)
                    {
                        DBHelper.ExecuteCmdNoClose(sbTable.ToString());
                        index = 0;
                        sbTable = new StringBuilder();
                    }
                }

                #endregion
            }
            catch
            {
                return 3;
            }
            finally
            {
                DBHelper.NonManageConn.Close();
            }
            #endregion
            #region#验证表中数据是否全部复制到 IMHISTORYRECORD
            try
            {
                // The backup is dropped only when both tables still exist and the counts compare
                // equal. Otherwise it is kept for the next run.
                if (IsTableExits(tableName) && IsTableExits(StrTableName))
                {
                    String strCount = @" select count(*) from IMHISTORYRECORD";
                    int Count = int.Parse(DBHelper.GetDataSet(strCount).Rows[0][0].ToString());
                    int OrgCount = int.Parse(DBHelper.GetDataSet(" select count(*) from " + StrTableName).Rows[0][0].ToString());

                    if (Count == OrgCount)
                    {
                        string strDrop = "drop table " + StrTableName;
                        DBHelper.ExecuteCommand(strDrop);
                    }
                }
            }

            catch
            {
                return 4;
            }
            #endregion
            return 0;

        }
        #endregion
        #region#收取电子邮件
        private void BeginInvokeGetEmail()
        {
            try
            {
                while (true)
                {

                    if (UserHelper.WebConnection)
                    {
                        var dlgGetEmail = new GetEmailDelegate(GetEmailCount);
                        dlgGetEmail.BeginInvoke(CallBackForGetEmail, dlgGetEmail);
                    }
                    // 900000 ms is 15 minutes between mail polls, also while there is no connection.
                    Thread.Sleep(900000);
                }
            }
            catch (Exception)
            {
            }
        }
        private void CallBackForGetEmail(IAsyncResult ar)
        {
            try
            {
                var maildelegate = (GetEmailDelegate)ar.AsyncState;
                var unreadCount = maildelegate.EndInvoke(ar);
                // The button text is updated only when the callback runs off the UI thread.
                // BeginInvoke then posts the change to the UI thread.
                if (InvokeRequired)
                {
                    MethodInvoker method = null;
                    method = () =>
                    {
                        toolStripEmailButton.Text = string.Format("({0})", unreadCount);
                    };
                    BeginInvoke(method);
                }

            }
            catch (Exception)
            {
            }
        }

        private int GetEmailCount()
        {
            int count = 0;
            try
            {
                // 用以验证Https证书
                ServicePointManager.ServerCertificateValidationCallback =
                           new RemoteCertificateValidationCallback(CheckValidationResult);

                ExchangeControl ec = new ExchangeControl();
                ec.UserName = "<user-name>";
                ec.PassWord = "<password>";
                ec.Domain = "staff";
                ec.Url = string.Format("https://{0}/EWS/exchange.asmx", "mail.example");
                EmailInfoCollection messages = new EmailInfoCollection();
                ec.GetMailMessage(out count);
            }
            catch (Exception)
            {
            }

            return count;
        }
        public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }
        #endregion

        /// <summary>
        /// 离线消息弹出框
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">The EventArgs instance containing the event data.</param>
        private void toolStripMsgButton_Click_1(object sender, EventArgs e)
        {
            Rectangle rect = RectangleToScreen(toolStripMsgButton.Bounds);
            LyncCLRConnector.PopupMenu("offlinemsg", "");
        }

        /// <summary>
        /// ToolStripEmailButtonClick 点击显示未读邮件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolStripEmailButtonClick(object sender, EventArgs e)
        {
            string showTabIndex = string.Empty;
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(Application.StartupPath + "/communicator.exe.tangram");
            // LoadXml replaces the document loaded from file, so the XPath below reads the
            // connector's configuration.
            xmlDocument.LoadXml(LyncCLRConnector.ConfigXML);
            showTabIndex = xmlDocument.SelectSingleNode("//configuration/BroadIndex").InnerText;
            LyncCLRConnector.ActiveTabPage(System.Convert.ToInt32(showTabIndex));
        }

        /// <summary>
        /// OnClickNotifyInfoMsg 点击弹幕消息
        /// </summary>
        /// <param name="MsgID"></param>
        /// <param name="strSubject"></param>
        /// <param name="strInformation"></param>
        /// <param name="strSender"></param>
        /// <param name="strDep"></param>
        /// <param name="strPublishTime"></param>
        /// <returns></returns>
        public override bool OnClickNotifyInfoMsg(string MsgID, string strSubject, string strInformation, string strSender,
                                                  string strDep, string strPublishTime)
        {
            if ((MsgID ?? "") != "")
            {
                #region #将已读的弹幕标识已读
                try
                {

                    string url = string.Empty;
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(Application.StartupPath + "/communicator.exe.tangram");
                    xmlDocument.LoadXml(LyncCLRConnector.ConfigXML);
                    url = xmlDocument.SelectSingleNode("//configuration/BroadCastUrl").InnerText;
                    // The last path segment of BroadCastUrl is replaced. For example,
                    // ".../x/Page.aspx" becomes ".../x/GetData.aspx?UserID=...&MarqueeMsgID=...".
                    url = url.Substring(0, url.LastIndexOf("/")) + "/GetData.aspx?UserID=" + LyncCLRConnector.User.ToString() +
                          "&MarqueeMsgID=" + MsgID;

                    #region 显示弹幕信息框
                    InfoDetail inAction = new InfoDetail(strSubject, strInformation, strSender, strDep, strPublishTime, "Marquee");
                    // The dialog is modal, so the request that marks the notice read is sent only
                    // after the user closes it.
                    inAction.ShowDialog();

                    #endregion

                    Uri u = new Uri(url);
                    WebRequest wReq = WebRequest.Create(u);
                    // Get the response instance.
                    WebResponse wResp = wReq.GetResponse();
                    Stream respStream = wResp.GetResponseStream();

                    var reader = new StreamReader(respStream, Encoding.UTF8, true);
                    string responsedata = reader.ReadToEnd();
                    Encoding encoding = reader.CurrentEncoding;
                    reader.Close();
                    respStream.Close();
                    wResp.Close();
                }
                catch
                {
                }
                #endregion
            }

            // True is returned whenever MsgID is non-empty, whatever the outcome of the request.
            return (MsgID ?? "") != "";
        }

        #region#系统修改密码提示
        /// <summary>
        /// 系统修改密码提示
        /// </summary>
        public override void OnModifyPW()
        {

        }
        #endregion

        #region#是否添加版本信息
        private bool GetVersionInfo()
        {
            //获取tangram
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(Application.StartupPath + "/communicator.exe.tangram");
                xmlDocument.LoadXml(LyncCLRConnector.ConfigXML);
                string title = xmlDocument.SelectSingleNode("//configuration/About/Title").InnerText;
                // An empty title leaves the about button hidden. A missing node throws and also
                // gives false.
                if (!string.IsNullOrEmpty(title))
                {
                    toolStripPSWButton.ToolTipText = title;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
        private void toolStripPSWButton_Click(object sender, EventArgs e)
        {
            VersionFrm version = new VersionFrm();
            version.Show();
        }
        #endregion

        public override int GetWidth()
        {
            ///获取当前分辨率宽和高

            Rectangle rect = Screen.GetBounds(this);
            int Width = rect.Width;
            int addWidth = 0;
            //设置添加的长度

            if (Width < 1440)
            {
                addWidth = 5;
            }
            else if (Width >= 1440 && Width < 1600)
            {
                addWidth = 6;
            }
            else if (Width >= 1600)
            {
                addWidth = 7;
            }

            m_nWidth = 0;
            if (AddVersionFrm)
            {
                toolStripPSWButton.Visible = true;
                m_nWidth = m_nWidth + toolStripPSWButton.Width;
            }
            else
            {
                toolStripPSWButton.Visible = false;
            }
            if (m_nOffLineMsg > 0)
            {
                m_nWidth = m_nWidth + toolStripMsgButton.Width;
                toolStripMsgButton.Visible = true;
            }
            else if (m_nOffLineMsg == 0)
            {
                m_bOffLineMsg = false;
                toolStripMsgButton.Visible = false;
            }
            if (m_nMailCount > 0)
            {
                m_nWidth = m_nWidth + toolStripEmailButton.Width;
                toolStripEmailButton.Visible = true;
            }
            else if (m_nMailCount == 0)
            {
                m_bMailCount = false;
                toolStripEmailButton.Visible = false;
            }

            // Padding is added only when a counter button shows. For example, on a 1600-wide
            // screen with the about button (23) and the message button (43), the width is 66 + 7 =
            // 73.
            if (m_nOffLineMsg == 0 && m_nMailCount == 0)
            {
                return m_nWidth;
            }

            return m_nWidth + addWidth;
        }


    }
}
