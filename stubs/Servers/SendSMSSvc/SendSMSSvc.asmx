<%@ WebService Language="C#" Class="SendSMSSvc" %>
// Stand-in for the SMS web service: stores each row it receives (App_Data/sms.store.xml) and
// answers how many it stored.
using System.Data;
using System.Web.Services;

[WebService(Namespace = "http://tempuri.org/")]
public class SendSMSSvc : WebService
{
    static int Save(string table, DataTable dt)
    {
        if (dt == null) return 0;
        return Store.Use("sms", ds =>
        {
            string[] columns = new string[dt.Columns.Count];
            for (int i = 0; i < columns.Length; i++) columns[i] = dt.Columns[i].ColumnName;
            DataTable t = Store.Table(ds, table, columns);
            foreach (DataRow row in dt.Rows)
            {
                DataRow r = t.NewRow();
                foreach (DataColumn c in dt.Columns)
                    if (t.Columns.Contains(c.ColumnName)) r[c.ColumnName] = row[c].ToString();
                t.Rows.Add(r);
            }
            return dt.Rows.Count;
        }, true);
    }

    [WebMethod]
    public int AddSMSSendList(DataTable dt)
    {
        return Save("SMSSendList", dt);
    }

    [WebMethod]
    public int AddSMSSendDeptList(DataTable dt)
    {
        return Save("SMSSendDeptList", dt);
    }
}
