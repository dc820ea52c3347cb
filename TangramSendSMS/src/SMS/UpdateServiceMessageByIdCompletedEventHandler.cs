namespace TangramSendSMS.SMS {
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void UpdateServiceMessageByIdCompletedEventHandler(object sender, UpdateServiceMessageByIdCompletedEventArgs e);
}
