<%@ Page Language="C#" %>
<%-- Stand-in for the file server's upload page (App_Code/Upload.cs). --%>
<script runat="server">
protected void Page_Load(object sender, EventArgs e)
{
    Upload.Save(Context, "file");
    Response.End();
}
</script>
