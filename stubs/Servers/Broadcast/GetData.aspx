<%@ Page Language="C#" %>
<%-- Stand-in for the broadcast server: GetData.aspx?UserID=…&MarqueeMsgID=… marks a notice read
     for the user (App_Data/broadcast.store.xml). --%>
<script runat="server">
protected void Page_Load(object sender, EventArgs e)
{
    string user = Request.QueryString["UserID"], msg = Request.QueryString["MarqueeMsgID"];
    Response.ContentType = "text/plain";
    if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(msg)) { Response.Write("missing UserID or MarqueeMsgID"); return; }
    Store.Use("broadcast", ds => { Store.Table(ds, "MarqueeRead", "UserID", "MarqueeMsgID", "ReadTime").Rows.Add(user, msg, DateTime.Now.ToString("s")); return 0; }, true);
    Response.Write("OK");
    Response.End();
}
</script>
