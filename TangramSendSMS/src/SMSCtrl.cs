/*
 * A message-sending panel hosted by the LyncPlus framework: on load it records the current
 * account, service URL and local data path in the shared Common.User settings, prepares the local
 * table, and lists department and contact names with icons. Sending validates the text and any
 * extra numbers, builds receiver and department DataSets from the host's user data or ContactInfo,
 * saves them locally through XmlHelper.SaveLocalSms, and then starts the host's asynchronous
 * "SendSms" action. The host's later AsynNotify calls report the outcome and re-enable the send
 * button, which is why the button stays disabled between the save and that report.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using LyncPlus;
using TangramSendSMS.Properties;
using TangramSendSMS.Common;
using OfflineMsgBackgroundWorker.Common;

namespace TangramSendSMS
{
    public class SMSCtrl : LyncIMUICtrl
    {
        private System.ComponentModel.IContainer components;
        private XmlHelper xmlHelper;
        private Button btnSend;
        private TextBox txtSMSContent;
        private TextBox txtAddTel;
        private Label label1; 
        private ImageList imgLst;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ListView lstChoose;
        private System.Windows.Forms.ColumnHeader clmnHeader;
        private Label lblWordCount;
        /// <summary>
        /// Next free slot in imgLst; AddItemList adds one image per item before assigning this
        /// index, so item N always points at the Nth image.
        /// </summary>
        private int imgIndex;

        public SMSCtrl()
        {
            InitializeComponent();
            txtAddTel.LostFocus += new EventHandler(txtAddTel_LostFocus);
            txtAddTel.GotFocus += new EventHandler(txtAddTel_GotFocus);
            if (xmlHelper == null)
            {
                xmlHelper = new XmlHelper();
            }
        }

        /// <summary>
        /// Whitespace-only input is treated as empty and replaced by the grey placeholder hint.
        /// </summary>
        private void txtAddTel_LostFocus(object sender, EventArgs e)
        {
            if (txtAddTel.Text.Trim() == string.Empty)
            {
                txtAddTel.ForeColor = Color.Silver;
                txtAddTel.Text = "多个手机号码用“,”分隔";
                return;
            }
            txtAddTel.ForeColor = Color.Black;
        }

        private void txtAddTel_GotFocus(object sender, EventArgs e)
        {
            // Only the exact placeholder is cleared, so numbers the user typed survive regaining
            // focus.
            if (txtAddTel.Text == "多个手机号码用“,”分隔")
            {
                txtAddTel.ForeColor = Color.Black;
                txtAddTel.Text = "";
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                // The button stays disabled from here on. Each early return and an error re-enable
                // it, but a successful save leaves it disabled until AsynNotify reports "" or "Err".
                btnSend.Enabled = false;
                if (string.IsNullOrEmpty(txtSMSContent.Text.Trim()))
                {
                    MessageBox.Show("请输入发送内容！", "短信提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    btnSend.Enabled = true;
                    return;
                }
                // The placeholder text passes this check, and is later treated as no extra
                // numbers.
                if (!CommonOpt.IsCellNumList(txtAddTel.Text) && !txtAddTel.Text.Equals("多个手机号码用“,”分隔"))
                {
                    MessageBox.Show("手机号码必须为数字！", "短信提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    btnSend.Enabled = true;
                    return;
                }

                DataSet receiverSet = new DataSet();
                DataSet deptSet = new DataSet();
                // A non-empty "isorg" value selects the host-supplied receiver lists; otherwise
                // the receivers come from ContactInfo.
                if (get_UsersData("isorg") != null && get_UsersData("isorg") != string.Empty)
                {
                    List<string> values = new List<string>();
                    values.Add(get_UsersData("sips"));
                    values.Add(get_UsersData("cellphonenumbers"));
                    // The two values are parallel lists, so columns are renamed by position:
                    // column 0 becomes sip and column 1 becomes cellphonenumber, matching the
                    // order added above.
                    receiverSet = xmlHelper.XmlToDataSet(values);
                    if (receiverSet.Tables.Count > 0)
                    {
                        receiverSet.Tables[0].TableName = "Receiver";
                        receiverSet.Tables[0].Columns[0].ColumnName = "sip";
                        receiverSet.Tables[0].Columns[1].ColumnName = "cellphonenumber";
                    }
                    // Without department ids, deptSet stays an empty DataSet with no tables.
                    if (get_UsersData("deptids") != string.Empty)
                    {
                        values.Clear();
                        values.Add(get_UsersData("deptids"));
                        values.Add(get_UsersData("deptnames"));
                        deptSet = xmlHelper.XmlToDataSet(values);
                        deptSet.Tables[0].Columns[0].ColumnName = "deptid";
                        deptSet.Tables[0].Columns[1].ColumnName = "deptname";
                    }
                }
                else
                {
                    receiverSet = xmlHelper.XmlToDataSet(ContactInfo);
                }

                string content = txtSMSContent.Text.Trim();
                string extraNumbers = string.Empty;
                // Blank input or the placeholder leaves extraNumbers empty, so only the receiver
                // and department sets are saved.
                if (!string.IsNullOrEmpty(txtAddTel.Text.Trim()) && txtAddTel.Text.Trim() != "多个手机号码用“,”分隔")
                {
                    extraNumbers = txtAddTel.Text.Trim();
                }

                WriteInfo("<div><font size='2' color='dimgray'>发送短信正在保存...</font></div>", 255, 255, 255);
                string errorMessage = "";
                int emptyCount = 0;
                int repeatCount = 0;
                // The ref counters are filled by the save; for example 2 empty and 1 repeat are
                // shown in the progress line below.
                bool saved = xmlHelper.SaveLocalSms(receiverSet, deptSet, Common.User.LyncAccount, content, extraNumbers, ref emptyCount, ref repeatCount, ref errorMessage);
                if (saved)
                {
                    WriteInfo("<div><font size='2' color='dimgray'>发送短信保存完成,其中 " + emptyCount + " 个联系人为空号码, " + repeatCount + " 个重复号码,正在提交...</font></div>", 255, 255, 255);
                }
                else
                {
                    WriteInfo("<div><font size='2' color='dimgray'>写入本地文件失败，失败原因:" + errorMessage + "</font></div>", 255, 255, 255);
                    btnSend.Enabled = true;
                    return;
                }

                // The URL is read again from the host node right before submitting, so the async
                // action gets the current setting rather than the one seen at load.
                Common.User.Url = HostNode.get_Attribute("WebServiceURL");
                // The action string is "SendSms|" plus the URL, and the control's window handle
                // goes with it; results arrive later through AsynNotify.
                LyncCLRConnector.AsynAction("SendSms|" + Common.User.Url, Handle);
            }
            catch (Exception ex)
            {
                // Any failure shows the stack trace and message and re-enables the button so the
                // user can retry.
                MessageBox.Show("StackTrace:" + ex.StackTrace + ",Msg:" + ex.Message);
                btnSend.Enabled = true;
            }
        }

        private void txtSMSContent_TextChanged(object sender, EventArgs e)
        {
            // Counts the trimmed length of the message.
            lblWordCount.Text = "当前输入字数为 " + txtSMSContent.Text.Trim().Length + " 个字符.";
        }

        private void txtAddTel_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only backspace, digits 0 to 9, the ASCII comma and the full-width comma reach the
            // box; every other key is suppressed. Pasted text does not pass through KeyPress, so
            // btnSend_Click still checks the numbers.
            if (e.KeyChar != '\b')
            {
                if (e.KeyChar < '0' || e.KeyChar > '9')
                {
                    if (e.KeyChar != ',' && e.KeyChar != '，')
                    {
                        e.Handled = true;
                    }
                }
            }
        }

        private void SMSCtrl_Load(object sender, EventArgs e)
        {
            try
            {
                // These shared settings are read by the save and submit steps, so they are set
                // before anything else in the load.
                Common.User.UserDataPath = LyncCLRConnector.UserDataPath;
                Common.User.Url = HostNode.get_Attribute("WebServiceURL");
                Common.User.LyncAccount = LyncCLRConnector.User;
                Common.User.LocalDBName = "LyncplusLocalData.tangram";
                lblWordCount.Text = "当前输入字数为 " + txtSMSContent.Text.Trim().Length + " 个字符.";
                txtAddTel.ForeColor = Color.Silver;
                txtAddTel.Text = "多个手机号码用“,”分隔";
                // The local table is created here so that a later SaveLocalSms has somewhere to
                // write.
                SqlLiteHelper.CreateLocalTable();
                lstChoose.Items.Clear();
                // Department names are added before contact names, so departments appear first in
                // the list.
                DataSet deptSet = xmlHelper.XmlToDataSet(get_UsersData("deptnames"));
                AddItemList(deptSet, Resources.dept);
                DataSet sipSet = xmlHelper.XmlToDataSet(get_UsersData("sipnames"));
                AddItemList(sipSet, Resources.sip);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// "sending" and "finish" change nothing; "" marks success and "Err" failure, and both
        /// re-enable the button. Any other string is ignored and leaves the button disabled.
        /// </summary>
        public override void AsynNotify(string strData)
        {
            switch (strData)
            {
                case "sending":
                case "finish":
                    break;
                case "":
                    WriteInfo("<div><font size='2' color='dimgray'>短信提交完成!</font></div>", 255, 255, 255);
                    btnSend.Enabled = true;
                    break;
                case "Err":
                    WriteInfo("<div><font size='2' color='dimgray'>短信提交失败! </font></div>", 255, 255, 255);
                    btnSend.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Only the first column of the first table is used; an empty DataSet or one without rows
        /// adds nothing.
        /// </summary>
        private void AddItemList(DataSet ds, Bitmap ico)
        {
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    try
                    {
                        string name = row[0].ToString();
                        ListViewItem item = new ListViewItem(new string[] { name });
                        item.ToolTipText = name;
                        // A copy of the icon is added for every row, keeping imgLst in step with
                        // imgIndex.
                        imgLst.Images.Add(ico);
                        item.ImageIndex = imgIndex++;
                        lstChoose.Items.Add(item);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The single column starts at width 0 in the designer; each resize sets it to 90 so the
        /// names become visible.
        /// </summary>
        private void ChooseListCtrl_Resize(object sender, EventArgs e)
        {
            lstChoose.Columns[0].Width = 90;
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Components such as imgLst are owned by the components container and released with
            // it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imgLst = new System.Windows.Forms.ImageList(this.components);
            this.btnSend = new System.Windows.Forms.Button();
            this.txtSMSContent = new System.Windows.Forms.TextBox();
            this.txtAddTel = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lstChoose = new System.Windows.Forms.ListView();
            this.clmnHeader = new System.Windows.Forms.ColumnHeader();
            this.lblWordCount = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imgLst
            // 
            this.imgLst.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.imgLst.ImageSize = new System.Drawing.Size(20, 20);
            this.imgLst.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // btnSend
            // 
            this.btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSend.Location = new System.Drawing.Point(135, 142);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 22;
            this.btnSend.Text = "发送";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // txtSMSContent
            // 
            this.txtSMSContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSMSContent.BackColor = System.Drawing.Color.White;
            this.txtSMSContent.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSMSContent.Location = new System.Drawing.Point(3, 3);
            this.txtSMSContent.MinimumSize = new System.Drawing.Size(201, 90);
            this.txtSMSContent.Multiline = true;
            this.txtSMSContent.Name = "txtSMSContent";
            this.txtSMSContent.Size = new System.Drawing.Size(207, 90);
            this.txtSMSContent.TabIndex = 21;
            this.txtSMSContent.TextChanged += new System.EventHandler(this.txtSMSContent_TextChanged);
            // 
            // txtAddTel
            // 
            this.txtAddTel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtAddTel.Location = new System.Drawing.Point(68, 115);
            this.txtAddTel.Multiline = true;
            this.txtAddTel.Name = "txtAddTel";
            this.txtAddTel.Size = new System.Drawing.Size(142, 21);
            this.txtAddTel.TabIndex = 18;
            this.txtAddTel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtAddTel_KeyPress);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(4, 118);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 12);
            this.label1.TabIndex = 19;
            this.label1.Text = "手机号： ";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.lstChoose);
            this.panel1.Location = new System.Drawing.Point(215, 3);
            this.panel1.MinimumSize = new System.Drawing.Size(120, 160);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(120, 160);
            this.panel1.TabIndex = 23;
            // 
            // lstChoose
            // 
            this.lstChoose.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lstChoose.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clmnHeader});
            this.lstChoose.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstChoose.GridLines = false;
            this.lstChoose.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstChoose.Location = new System.Drawing.Point(0, 0);
            this.lstChoose.MinimumSize = new System.Drawing.Size(120, 160);
            this.lstChoose.MultiSelect = false;
            this.lstChoose.Name = "lstChoose";
            this.lstChoose.ShowItemToolTips = true;
            this.lstChoose.Size = new System.Drawing.Size(120, 160);
            this.lstChoose.SmallImageList = this.imgLst;
            this.lstChoose.TabIndex = 1;
            this.lstChoose.UseCompatibleStateImageBehavior = false;
            this.lstChoose.View = System.Windows.Forms.View.Details;
            // 
            // clmnHeader
            // 
            this.clmnHeader.Text = "";
            this.clmnHeader.Width = 0;
            // 
            // lblWordCount
            // 
            this.lblWordCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblWordCount.AutoSize = true;
            this.lblWordCount.BackColor = System.Drawing.SystemColors.Window;
            this.lblWordCount.Font = new System.Drawing.Font("黑体", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblWordCount.Location = new System.Drawing.Point(4, 97);
            this.lblWordCount.Name = "lblWordCount";
            this.lblWordCount.Size = new System.Drawing.Size(149, 11);
            this.lblWordCount.TabIndex = 14;
            this.lblWordCount.Text = "当前输入字数为 0 个字符.";
            // 
            // SMSCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.lblWordCount);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.txtSMSContent);
            this.Controls.Add(this.txtAddTel);
            this.Controls.Add(this.label1);
            this.MinimumSize = new System.Drawing.Size(340, 166);
            this.Name = "SMSCtrl";
            this.Size = new System.Drawing.Size(340, 166);
            this.Load += new System.EventHandler(this.SMSCtrl_Load);
            this.Resize += new EventHandler(this.ChooseListCtrl_Resize);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
