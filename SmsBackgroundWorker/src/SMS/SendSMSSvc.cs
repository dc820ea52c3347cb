/*
 * A SOAP client with two synchronous calls, each sending one DataTable and returning the service's
 * int. The endpoint comes from application settings when the object is built, and it can be
 * changed through Url before a call. Invoke uses the name it is given to find the calling method's
 * SoapDocumentMethod attribute, so each string must match its C# method name.
 */
using System.Data;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace SmsBackgroundWorker.SMS
{
    /// <summary>
    /// 短信 Web 服务客户端：上传待发短信（个人、部门）
    /// </summary>
    [WebServiceBinding(Name = "SendSMSSvcSoap", Namespace = "http://tempuri.org/")]
    public class SendSMSSvc : SoapHttpClientProtocol
    {
        public SendSMSSvc()
        {
            Url = Properties.Settings.Default.SmsBackgroundWorker_SMS_SendSMSSvc;
        }

        [SoapDocumentMethod("http://tempuri.org/AddSMSSendList", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int AddSMSSendList(DataTable dt)
        {
            return (int)Invoke("AddSMSSendList", new object[] { dt })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/AddSMSSendDeptList", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int AddSMSSendDeptList(DataTable dt)
        {
            return (int)Invoke("AddSMSSendDeptList", new object[] { dt })[0];
        }
    }
}
