<%@ Page Language="C#" %>
<%-- Stand-in for the broadcast server (App_Data/broadcast.store.xml):
     GET  GetData.aspx?UserID=…&MarqueeMsgID=…            marks a notice read for the user;
     POST GetData.aspx  DeptID, UserID, Subject, Content    publishes a broadcast to a department. --%>
<script runat="server">
protected void Page_Load(object sender, EventArgs e)
{
    Response.ContentType = "text/plain";
    if (Request.HttpMethod == "POST")
    {
        string dept = Request.Form["DeptID"], subject = Request.Form["Subject"];
        if (string.IsNullOrEmpty(dept) || string.IsNullOrEmpty(subject)) { Response.Write("missing DeptID or Subject"); Response.End(); }
        string id = Guid.NewGuid().ToString("N");
        Store.Use("broadcast", ds => { Store.Table(ds, "Broadcast", "MsgID", "DeptID", "UserID", "Subject", "Content", "PublishTime").Rows.Add(id, dept, Request.Form["UserID"], subject, Request.Form["Content"], DateTime.Now.ToString("s")); return 0; }, true);
        Response.Write(id);
        Response.End();
    }
    string user = Request.QueryString["UserID"], msg = Request.QueryString["MarqueeMsgID"];
    if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(msg)) { Response.Write("missing UserID or MarqueeMsgID"); Response.End(); }
    Store.Use("broadcast", ds => { Store.Table(ds, "MarqueeRead", "UserID", "MarqueeMsgID", "ReadTime").Rows.Add(user, msg, DateTime.Now.ToString("s")); return 0; }, true);
    Response.Write("OK");
    Response.End();
}
</script>
