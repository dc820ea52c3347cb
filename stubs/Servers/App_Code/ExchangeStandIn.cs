// Stand-in for Exchange Web Services (SOAP 1.1): GetFolder, FindItem, GetItem and CreateItem on the
// mailbox in App_Data (mailbox.store.xml once changed, else the seed Mailbox.xml).
using System;
using System.Data;
using System.IO;
using System.Security;
using System.Text;
using System.Web;
using System.Xml;

/// <summary>
/// Only the first folder id in the request is read. Exchange answers each folder id in a request
/// with its own response message.
/// </summary>
public class ExchangeStandIn : IHttpHandler
{
    const string M = "http://schemas.microsoft.com/exchange/services/2006/messages";
    const string T = "http://schemas.microsoft.com/exchange/services/2006/types";
    const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";

    public bool IsReusable { get { return true; } }

    static DataTable Messages(DataSet ds)
    {
        if (!ds.Tables.Contains("Message"))
            ds.ReadXml(HttpContext.Current.Server.MapPath("~/App_Data/Mailbox.xml"));
        return ds.Tables["Message"];
    }

    public void ProcessRequest(HttpContext context)
    {
        XmlDocument request = new XmlDocument();
        request.Load(context.Request.InputStream);
        XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
        ns.AddNamespace("m", M);
        ns.AddNamespace("t", T);
        XmlElement op = (XmlElement)request.SelectSingleNode("//*[local-name()='Body']/*", ns);
        StringBuilder body = new StringBuilder();
        string name = op == null ? "" : op.LocalName;
        switch (name)
        {
            case "GetFolder":
                Store.Use("mailbox", ds =>
                {
                    string folder = ((XmlElement)op.SelectSingleNode("m:FolderIds/t:DistinguishedFolderId", ns)).GetAttribute("Id");
                    int unread = Messages(ds).Select("Folder = '" + folder.Replace("'", "") + "' and IsRead = 'false'").Length;
                    // The folder id given back is the distinguished name from the request, and the
                    // change key is always "1". Exchange answers with the folder's own opaque id
                    // and a change key that changes whenever the folder does.
                    body.Append(Ok(name)).Append("<m:Folders><t:Folder><t:FolderId Id=\"").Append(Esc(folder)).Append("\" ChangeKey=\"1\" />")
                        .Append("<t:DisplayName>").Append(Esc(folder)).Append("</t:DisplayName><t:UnreadCount>").Append(unread).Append("</t:UnreadCount></t:Folder></m:Folders>");
                    return 0;
                }, false);
                break;
            case "FindItem":
                Store.Use("mailbox", ds =>
                {
                    string folder = ((XmlElement)op.SelectSingleNode("m:ParentFolderIds/t:FolderId", ns)).GetAttribute("Id");
                    DataRow[] rows = Messages(ds).Select("Folder = '" + folder.Replace("'", "") + "'");
                    // Paging and shape settings in the request are ignored here: every matching
                    // row is returned and IncludesLastItemInRange is always true. Exchange honours
                    // the requested page view.
                    body.Append(Ok(name)).Append("<m:RootFolder TotalItemsInView=\"").Append(rows.Length).Append("\" IncludesLastItemInRange=\"true\"><t:Items>");
                    foreach (DataRow r in rows) body.Append(Message(r, false));
                    body.Append("</t:Items></m:RootFolder>");
                    return 0;
                }, false);
                break;
            case "GetItem":
                Store.Use("mailbox", ds =>
                {
                    // Only the first item id is read. Exchange returns one response message for
                    // each item id in the request.
                    string id = ((XmlElement)op.SelectSingleNode("m:ItemIds/t:ItemId", ns)).GetAttribute("Id");
                    DataRow[] rows = Messages(ds).Select("Id = '" + id.Replace("'", "") + "'");
                    if (rows.Length == 0)
                        body.Append("<m:").Append(name).Append("ResponseMessage ResponseClass=\"Error\"><m:MessageText>The specified object was not found in the store.</m:MessageText><m:ResponseCode>ErrorItemNotFound</m:ResponseCode>");
                    else
                        body.Append(Ok(name)).Append("<m:Items>").Append(Message(rows[0], true)).Append("</m:Items>");
                    return 0;
                }, false);
                break;
            case "CreateItem":
                Store.Use("mailbox", ds =>
                {
                    DataTable table = Messages(ds);
                    foreach (XmlElement msg in op.SelectNodes("m:Items/t:Message", ns))
                    {
                        DataRow r = table.NewRow();
                        r["Folder"] = ((XmlElement)op.SelectSingleNode("m:SavedItemFolderId/t:DistinguishedFolderId", ns)).GetAttribute("Id");
                        r["Id"] = "M" + Guid.NewGuid().ToString("N");
                        r["Subject"] = Text(msg, "t:Subject", ns);
                        r["FromAddress"] = Text(msg, "t:Sender/t:Mailbox/t:EmailAddress", ns);
                        r["DisplayTo"] = Text(msg, "t:ToRecipients/t:Mailbox/t:EmailAddress", ns);
                        r["Size"] = msg.OuterXml.Length;
                        r["IsRead"] = "true";
                        r["BodyType"] = ((XmlElement)msg.SelectSingleNode("t:Body", ns)).GetAttribute("BodyType");
                        r["Body"] = Text(msg, "t:Body", ns);
                        r["DateTimeSent"] = r["DateTimeReceived"] = DateTime.Now.ToString("s");
                        table.Rows.Add(r);
                    }
                    body.Append(Ok(name)).Append("<m:Items />");
                    return 0;
                }, true);
                break;
            default:
                context.Response.StatusCode = 500;
                context.Response.ContentType = "text/xml";
                context.Response.Write("<s:Envelope xmlns:s=\"" + Soap + "\"><s:Body><s:Fault><faultcode>s:Client</faultcode><faultstring>operation not supported: " + Esc(name) + "</faultstring></s:Fault></s:Body></s:Envelope>");
                return;
        }
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><s:Envelope xmlns:s=\"" + Soap + "\"><s:Body><m:" + name + "Response xmlns:m=\"" + M + "\" xmlns:t=\"" + T + "\"><m:ResponseMessages>"
            + body + "</m:" + name + "ResponseMessage></m:ResponseMessages></m:" + name + "Response></s:Body></s:Envelope>");
    }

    static string Ok(string op)
    {
        return "<m:" + op + "ResponseMessage ResponseClass=\"Success\"><m:ResponseCode>NoError</m:ResponseCode>";
    }

    static string Text(XmlElement e, string path, XmlNamespaceManager ns)
    {
        XmlNode n = e.SelectSingleNode(path, ns);
        return n == null ? "" : n.InnerText;
    }

    static string Esc(object value)
    {
        return SecurityElement.Escape(Convert.ToString(value));
    }

    static string Message(DataRow r, bool withBody)
    {
        StringBuilder s = new StringBuilder("<t:Message>");
        s.Append("<t:ItemId Id=\"").Append(Esc(r["Id"])).Append("\" ChangeKey=\"1\" />");
        s.Append("<t:Subject>").Append(Esc(r["Subject"])).Append("</t:Subject>");
        if (withBody) s.Append("<t:Body BodyType=\"").Append(Esc(r["BodyType"])).Append("\">").Append(Esc(r["Body"])).Append("</t:Body>");
        s.Append("<t:DateTimeReceived>").Append(Esc(r["DateTimeReceived"])).Append("</t:DateTimeReceived>");
        s.Append("<t:Size>").Append(Esc(r["Size"])).Append("</t:Size>");
        s.Append("<t:Importance>").Append(Esc(r["Importance"])).Append("</t:Importance>");
        s.Append("<t:DateTimeSent>").Append(Esc(r["DateTimeSent"])).Append("</t:DateTimeSent>");
        s.Append("<t:DisplayCc>").Append(Esc(r["DisplayCc"])).Append("</t:DisplayCc>");
        s.Append("<t:DisplayTo>").Append(Esc(r["DisplayTo"])).Append("</t:DisplayTo>");
        s.Append("<t:HasAttachments>").Append(Esc(r["HasAttachments"])).Append("</t:HasAttachments>");
        s.Append("<t:IsRead>").Append(Esc(r["IsRead"])).Append("</t:IsRead>");
        s.Append("<t:From><t:Mailbox><t:Name>").Append(Esc(r["FromName"])).Append("</t:Name><t:EmailAddress>").Append(Esc(r["FromAddress"])).Append("</t:EmailAddress></t:Mailbox></t:From>");
        return s.Append("</t:Message>").ToString();
    }
}
