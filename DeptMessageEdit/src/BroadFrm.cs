/*
 * Shows a form for a department broadcast and posts its subject and content as form fields to the
 * BroadCastUrl, which is read from the client configuration at click time. The sender is the given
 * Sip or, when that is empty, the signed-in user. The status label then shows either the server's
 * reply, decoded as UTF-8, or the exception message.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using LyncPlus;

namespace DeptMessageEdit
{
    /// <summary>
    /// 向部门发布广播：标题和内容提交到配置的广播服务器（BroadCastUrl）
    /// </summary>
    public class BroadFrm : Form
    {
        private readonly string deptId;
        private readonly string sender;
        private readonly TextBox txtSubject = new TextBox { Name = "txtSubject", Dock = DockStyle.Top };
        private readonly TextBox txtContent = new TextBox { Name = "txtContent", Multiline = true, Dock = DockStyle.Fill };
        private readonly Button btnPublish = new Button { Name = "btnPublish", Text = "发布", Dock = DockStyle.Bottom };
        private readonly Label lblState = new Label { Name = "lblState", Dock = DockStyle.Bottom, Height = 20 };

        public BroadFrm(string DeptId, string OCAccuntID, TreeNode CurrentNode, string Sip, string Name)
        {
            deptId = DeptId;
            sender = string.IsNullOrEmpty(Sip) ? LyncCLRConnector.User : Sip;
            Text = "发布广播 - " + (CurrentNode != null ? CurrentNode.Text : DeptId);
            Size = new Size(360, 260);
            StartPosition = FormStartPosition.CenterScreen;
            // The Fill text box is added first, so it is docked last and fills whatever the
            // subject box, label and button leave.
            Controls.Add(txtContent);
            Controls.Add(txtSubject);
            Controls.Add(lblState);
            Controls.Add(btnPublish);
            btnPublish.Click += btnPublish_Click;
        }

        private void btnPublish_Click(object s, EventArgs e)
        {
            // Both fields are checked after trimming, so input made only of whitespace is refused
            // before any network call.
            if (txtSubject.Text.Trim() == "" || txtContent.Text.Trim() == "")
            {
                lblState.Text = "请输入标题和内容！";
                return;
            }
            try
            {
                XmlDocument config = new XmlDocument();
                config.LoadXml(LyncCLRConnector.ConfigXML);
                // If the BroadCastUrl element is missing, SelectSingleNode returns null and the
                // resulting NullReferenceException lands in the catch below as a failure message.
                string url = config.SelectSingleNode("//configuration/BroadCastUrl").InnerText;
                NameValueCollection values = new NameValueCollection();
                values["DeptID"] = deptId;
                values["UserID"] = sender;
                values["Subject"] = txtSubject.Text.Trim();
                values["Content"] = txtContent.Text.Trim();
                // UploadValues sends the fields as an HTTP POST form body and waits for the
                // response bytes.
                using (WebClient wc = new WebClient())
                    lblState.Text = "发布结果：" + Encoding.UTF8.GetString(wc.UploadValues(url, values));
            }
            catch (Exception ex)
            {
                lblState.Text = "发布失败：" + ex.Message;
            }
        }
    }
}
