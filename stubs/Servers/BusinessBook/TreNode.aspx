<%@ Page Language="C#" %>
<%-- Stand-in for the book server: TreNode.aspx?RightOrgId=<department>&count=<max> answers the
     department's contacts (App_Data/BusinessBook.xml) as <RightData><Con>…</Con>…</RightData>. --%>
<script runat="server">
protected void Page_Load(object sender, EventArgs e)
{
    Response.ContentType = "text/plain";
    Response.ContentEncoding = System.Text.Encoding.UTF8;
    string id = Request.QueryString["RightOrgId"] ?? "";
    int count;
    if (!int.TryParse(Request.QueryString["count"], out count)) count = int.MaxValue;
    var doc = new System.Xml.XmlDocument();
    doc.Load(Server.MapPath("~/App_Data/BusinessBook.xml"));
    var sb = new System.Text.StringBuilder("<RightData>");
    int n = 0;
    foreach (System.Xml.XmlNode con in doc.SelectNodes("/Departments/Department[@Id='" + id.Replace("'", "") + "']/Con"))
        if (n++ < count) sb.Append(con.OuterXml);
    Response.Write(sb.Append("</RightData>").ToString());
    Response.End();
}
</script>
