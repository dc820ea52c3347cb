/*
 * Stores the typed text as a department message in the local store through XmlHelper.SaveLocalSms.
 * It then has the connector run the SendSms worker in the background, passing the SMSCtrl web
 * service URL from the configuration. The reply arrives as WM_LYNCPLUS_ASYNNOTIFY in WndProc,
 * which reads the shared XmlData, clears it and enables the button again.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using LyncPlus;
using OfflineMsgBackgroundWorker.Common;

namespace DeptMessageEdit
{
    /// <summary>
    /// 部门短消息：输入内容后存入本地短信库（部门表），由 SendSms 后台提交短信服务
    /// </summary>
    public class SmsFrm : Form
    {
        private readonly string deptId;
        private readonly string deptName;
        private readonly TextBox txtContent = new TextBox { Name = "txtContent", Multiline = true, Dock = DockStyle.Fill };
        private readonly Button btnSend = new Button { Name = "btnSend", Text = "发送", Dock = DockStyle.Bottom };
        private readonly Label lblState = new Label { Name = "lblState", Dock = DockStyle.Bottom, Height = 20 };

        public SmsFrm(string DeptId, string OCAccuntID, TreeNode CurrentNode, string Sip, string Name)
        {
            deptId = DeptId;
            deptName = CurrentNode != null ? CurrentNode.Text : DeptId;
            Text = "短消息 - " + deptName;
            Size = new Size(320, 220);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(txtContent);
            Controls.Add(lblState);
            Controls.Add(btnSend);
            btnSend.Click += btnSend_Click;
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            string content = txtContent.Text.Trim();
            if (content == "")
            {
                lblState.Text = "请输入发送内容！";
                return;
            }
            // The button stays disabled from here until either a save failure below or the reply
            // in WndProc, so one message is not sent twice while a send is pending.
            btnSend.Enabled = false;
            DataSet dept = new DataSet();
            DataTable table = dept.Tables.Add("Dept");
            table.Columns.Add("deptid");
            table.Columns.Add("deptname");
            table.Rows.Add(deptId, deptName);
            int empty = 0, repeat = 0;
            string error = "";
            // The first DataSet is empty and the Dept set holds a single row with the id and name;
            // on failure the call fills error through ref.
            if (!new XmlHelper().SaveLocalSms(new DataSet(), dept, LyncCLRConnector.User, content, "", ref empty, ref repeat, ref error))
            {
                lblState.Text = "保存失败：" + error;
                btnSend.Enabled = true;
                return;
            }
            lblState.Text = "正在提交...";
            XmlDocument config = new XmlDocument();
            config.LoadXml(LyncCLRConnector.ConfigXML);
            // Selects the WebServiceURL attribute of the Node whose Name is SMSCtrl; when that
            // attribute is absent, the action string is just "SendSms|".
            XmlNode url = config.SelectSingleNode("//configuration/Nodes/Node[@Name='SMSCtrl']/@WebServiceURL");
            // AsynAction takes the text before the first bar as the worker method name and posts
            // its completion to this form's Handle.
            LyncCLRConnector.AsynAction("SendSms|" + (url == null ? "" : url.Value), Handle);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == LyncCLRConnector.WM_LYNCPLUS_ASYNNOTIFY)
            {
                // the SendSms result: "" when submitted, "Err" when not
                lblState.Text = LyncCLRConnector.XmlData == "" ? "短信提交完成!" : "短信提交失败!";
                LyncCLRConnector.XmlData = "";
                btnSend.Enabled = true;
            }
            // The base call runs for every message, so the form's normal message handling is kept.
            base.WndProc(ref m);
        }
    }
}
