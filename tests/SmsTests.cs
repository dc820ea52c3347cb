/*
 * Drives the SMS control inside a conversation window and checks the local SQLite tables, the host
 * log and the server store. NewSms puts receiver data on the conversation control as key/value
 * pairs. It can also swap the configured web service URL, but only while the control is being
 * created. Send fills the text and number boxes and clicks the send button. Tests pump until that
 * button is enabled again before reading rows.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LyncHost;
using TangramSendSMS;
using Xunit;

namespace LyncPlus.Tests
{
    [Collection("Host")]
    public class SmsTests
    {
        /// <summary>
        /// The number box starts with this hint, which asks for numbers separated by commas;
        /// sending it unchanged adds no typed numbers.
        /// </summary>
        const string Hint = "多个手机号码用“,”分隔";
        readonly HostFixture fx;
        public SmsTests(HostFixture fx) { this.fx = fx; }

        /// An SMS control in a conversation window of its own, with the given user data.
        SMSCtrl NewSms(string webServiceUrl = null, params string[] userData)
        {
            ConversationWindow window = new ConversationWindow();
            window.Show();
            window.ConversationCtrl = NativeHost.Create<LyncplusConversationCtrl>(window, DockStyle.Top);
            // Pairs are read two at a time, so an odd trailing key is ignored.
            for (int i = 0; i + 1 < userData.Length; i += 2) window.ConversationCtrl[userData[i]] = userData[i + 1];
            System.Xml.XmlElement node = (System.Xml.XmlElement)NativeHost.Config.SelectSingleNode("//Node[@Name='SMSCtrl']");
            // The original URL is restored in finally, so a changed URL applies only to the
            // control created here.
            string saved = node.GetAttribute("WebServiceURL");
            if (webServiceUrl != null) node.SetAttribute("WebServiceURL", webServiceUrl);
            try { return NativeHost.Create<SMSCtrl>(window, DockStyle.Fill); }
            finally { node.SetAttribute("WebServiceURL", saved); }
        }

        /// <summary>
        /// Searches all nested children and takes the first match; a missing name throws
        /// IndexOutOfRangeException.
        /// </summary>
        static Control Find(SMSCtrl sms, string name) { return sms.Controls.Find(name, true)[0]; }

        static void Send(SMSCtrl sms, string text, string numbers)
        {
            Find(sms, "txtSMSContent").Text = text;
            Find(sms, "txtAddTel").Text = numbers;
            ((Button)Find(sms, "btnSend")).PerformClick();
        }

        [Fact]
        public void Compose_CountsWords_FiltersNumbers_AndRefusesBadInput()
        {
            SMSCtrl sms = NewSms();
            Find(sms, "txtSMSContent").Text = " hello ";
            // The counter shows 5 for hello with a space on each side, so the count is taken after
            // trimming.
            Assert.Equal("当前输入字数为 5 个字符.", Find(sms, "lblWordCount").Text);
            Assert.Equal(Hint, Find(sms, "txtAddTel").Text);

            TextBox numbers = (TextBox)Find(sms, "txtAddTel");
            MethodInfo onKeyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
            // Calls the protected OnKeyPress by reflection and reports whether the key was
            // swallowed: digits, the ASCII comma and the full-width comma pass, while a letter is
            // blocked.
            Func<char, bool> filtered = ch => { var e = new KeyPressEventArgs(ch); onKeyPress.Invoke(numbers, new object[] { e }); return e.Handled; };
            Assert.False(filtered('7'));
            Assert.False(filtered(','));
            Assert.False(filtered('，'));
            Assert.True(filtered('a'));

            // A close is scheduled before the send so the message box it opens does not hold up
            // the test; the log line with the SMS prompt title shows it appeared.
            HostApp.CloseLater("MessageBoxForm", 300);
            Send(sms, "  ", "");
            Assert.True(HostFixture.Logged("closing MessageBoxForm: 短信提示"));
            Assert.True(Find(sms, "btnSend").Enabled);
            int closed = NativeHost.Log.Count(l => l == "closing MessageBoxForm: 短信提示");
            HostApp.CloseLater("MessageBoxForm", 300);
            // A number that contains a letter raises exactly one more prompt, and the button is
            // enabled again.
            Send(sms, "text", "138x");
            Assert.Equal(closed + 1, NativeHost.Log.Count(l => l == "closing MessageBoxForm: 短信提示"));
            Assert.True(Find(sms, "btnSend").Enabled);

            // receiver data that cannot be read: the error is shown and the button comes back
            sms = NewSms(null, "isorg", "1", "sips", "<sips><sip>sip:x@example.com</sip></sips>", "cellphonenumbers", "<cs><c>1</c></cs>", "deptids", "<bad");
            HostApp.CloseLater("MessageBoxForm", 300);
            Send(sms, "text", "");
            Assert.True(Find(sms, "btnSend").Enabled);
        }

        [Fact]
        public void SendToPeopleAndDepartments_QueuesUploadsAndMarksSent()
        {
            string text = "sms " + Guid.NewGuid().ToString("N");
            SMSCtrl sms = NewSms(null,
                "isorg", "1",
                "sips", "<sips><sip>sip:alice@example.com</sip><sip>sip:bob@example.com</sip><sip>sip:carol@example.com</sip></sips>",
                "cellphonenumbers", "<cs><c>+8613800000001</c><c></c><c>13800000001</c></cs>",
                "deptids", "<ds><d>D12</d><d>D1</d><d>D1</d></ds>",
                "deptnames", "<ns><n>Lab</n><n>HQ</n><n>HQ</n></ns>");
            // an earlier department batch, still pending, with its own sender and content
            string other = "a & b <c> " + text;
            // Seeds a pending department batch whose content has XML-special characters; after the
            // send it must also reach the server and be marked sent.
            SmsBackgroundWorker.Common.SqlLiteHelper.AddSmsSendForDept("sip:xavier@example.com", "Xavier", other, "D9", "Nine", "", 0, Guid.NewGuid().ToString(), 1);
            Send(sms, text, "13900000009,13800000001");
            Assert.True(HostFixture.Logged("host: WriteInfo <div><font size='2' color='dimgray'>发送短信保存完成,其中 1 个联系人为空号码, 2 个重复号码,正在提交...</font></div> bg=FFFFFF"));
            Assert.True(HostFixture.PumpUntil(() => Find(sms, "btnSend").Enabled));
            // The leading +86 is dropped from the first contact's number, so it matches the third
            // contact's number and one typed number, and the three collapse into one row named
            // after the first contact. The other typed number is stored with no name.
            Assert.Equal("13800000001|alice@example.com|1,13900000009||1",
                string.Join(",", TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "select ReceiveNo, ReceiveName, IsSend from SMSSend2 where SendContent=? order by ReceiveNo", text).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray))));
            // Repeated department ids are stored once, and the server gets them as one
            // comma-joined deptid list alongside the content.
            Assert.Equal("D1|HQ|1,D12|Lab|1", string.Join(",", TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "select ReceiveDeptNo, ReceiveDeptName, IsSend from SMSSendForDept where SendContent=? order by ReceiveDeptNo", text).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray))));
            Assert.True(HostFixture.Logged("host: WriteInfo <div><font size='2' color='dimgray'>短信提交完成!</font></div> bg=FFFFFF"));
            // The server store is read as a DataSet; each SMSSendDeptList row holds an XML
            // document in XMLValue, parsed here for deptid and sendcontent.
            string server = TestPaths.ServerStore("sms");
            Assert.Contains("<ReceiveNo>13900000009</ReceiveNo>", server);
            Assert.Contains(text, server);
            var store = new DataSet();
            store.ReadXml(new StringReader(server));
            var sent = store.Tables["SMSSendDeptList"].Rows.Cast<DataRow>().Where(r => r["XMLValue"].ToString().Contains(text)).Select(r => { var x = new System.Xml.XmlDocument(); x.LoadXml(r["XMLValue"].ToString()); return x.SelectSingleNode("//deptid").InnerText + "|" + x.SelectSingleNode("//sendcontent").InnerText; }).ToList();
            Assert.Contains("D12,D1|" + text, sent);
            Assert.Contains("D9|" + other, sent);
            Assert.Equal("1", TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "select IsSend from SMSSendForDept where SendContent=?", other).Rows[0][0].ToString());
        }

        [Fact]
        public void ContactInfo_GivesTheReceivers_WhenTheConversationIsNotAnOrganisation()
        {
            string text = "ci " + Guid.NewGuid().ToString("N");
            SMSCtrl sms = NewSms();
            ((ConversationWindow)sms.TopLevelControl).ContactInfo = "<Receivers><Receiver><Sip>sip:dave@example.com</Sip><CellPhoneNumber>13700000004</CellPhoneNumber></Receiver></Receivers>";
            Send(sms, text, Hint);
            Assert.True(HostFixture.PumpUntil(() => Find(sms, "btnSend").Enabled));
            Assert.Equal("13700000004|dave@example.com", string.Join("|", TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "select ReceiveNo, ReceiveName from SMSSend2 where SendContent=?", text).Rows[0].ItemArray));
        }

        [Fact]
        public void AFailingUploadOrLocalSave_LeavesTheRowsUnsent_AndSaysItFailed()
        {
            string text = "down " + Guid.NewGuid().ToString("N");
            // The service URL points at loopback port 9 so the submit fails, and the saved row
            // keeps IsSend 0.
            SMSCtrl sms = NewSms("http://127.0.0.1:9/SendSMSSvc.asmx", "isorg", "1", "sips", "<sips><sip>sip:erin@example.com</sip></sips>", "cellphonenumbers", "<cs><c>13600000005</c></cs>");
            // Failure lines are counted before the send, so an earlier failure message cannot end
            // the wait.
            int failed = NativeHost.Log.Count(l => l.Contains("短信提交失败!"));
            Send(sms, text, "");
            Assert.True(HostFixture.PumpUntil(() => NativeHost.Log.Count(l => l.Contains("短信提交失败!")) > failed));
            Assert.True(Find(sms, "btnSend").Enabled);
            Assert.Equal("0", TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "select IsSend from SMSSend2 where SendContent=?", text).Rows[0][0].ToString());

            // a row that cannot be stored is reported, not taken as saved
            TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "alter table SMSSend2 rename to SMSSendAway");
            try { Send(sms, "unsaved " + text, ""); }
            finally { TestPaths.Query(Path.Combine(fx.DataDir, "LyncplusLocalData.tangram"), "alter table SMSSendAway rename to SMSSend2"); }
            Assert.Contains(NativeHost.Log, l => l.Contains("写入本地文件失败"));
            Assert.True(Find(sms, "btnSend").Enabled);
        }
    }
}
