// Stand-in for the file and photo servers: UpLoad.aspx?UpLoad=<name>&ID=<user> with the file as the
// request body; the file is stored under App_Data/uploads/<server>/<user>/ and the stored path answered.
using System.IO;
using System.Web;

public static class Upload
{
    public static void Save(HttpContext context, string server)
    {
        string name = Path.GetFileName(context.Request.QueryString["UpLoad"] ?? "");
        string user = (context.Request.QueryString["ID"] ?? "").Replace(":", "_").Replace("/", "_").Replace("\\", "_");
        context.Response.ContentType = "text/plain";
        if (name == "" || user == "")
        {
            context.Response.StatusCode = 400;
            context.Response.Write("missing UpLoad or ID");
            return;
        }
        string relative = "uploads/" + server + "/" + user + "/" + name;
        string path = context.Server.MapPath("~/App_Data/" + relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (FileStream file = File.Create(path))
            context.Request.InputStream.CopyTo(file);
        context.Response.Write(relative);
    }
}
