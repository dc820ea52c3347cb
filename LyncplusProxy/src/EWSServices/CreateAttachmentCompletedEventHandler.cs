using System.Xml.Serialization;
using System.Xml.Schema;
using System.Web.Services.Protocols;

namespace LyncplusProxy.EWSServices
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void CreateAttachmentCompletedEventHandler(object sender, CreateAttachmentCompletedEventArgs e);
}
