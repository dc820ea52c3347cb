<%@ Page Language="C#" %>
<%-- Stand-in for the photo server's upload page (App_Code/Upload.cs). --%>
<script runat="server">
protected void Page_Load(object sender, EventArgs e)
{
    Upload.Save(Context, "photo");
    Response.End();
}
</script>
