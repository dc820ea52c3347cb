<%@ WebService Language="C#" Class="PushMessageService" %>
// Stand-in for the push-message web service: phone numbers and offline messages, kept in
// App_Data/pushmessage.store.xml.
using System;
using System.Data;
using System.Linq;
using System.Web.Services;

[WebService(Namespace = "http://tempuri.org/")]
public class PushMessageService : WebService
{
    static DataTable Messages(DataSet ds)
    {
        return Store.Table(ds, "OffLineMessage", "ID", "MsgFrom", "MsgTo", "Message", "Subject", "ReciveTime", "MsgFromName", "IsRead");
    }

    [WebMethod]
    public bool SaveOrUpdateLyncMobile(string sip, string mobilePhone, string homePhone, string workPhone, string otherPhone)
    {
        return Store.Use("pushmessage", ds =>
        {
            DataTable t = Store.Table(ds, "LyncMobile", "Sip", "MobilePhone", "HomePhone", "WorkPhone", "OtherPhone");
            foreach (DataRow old in t.Select("Sip = '" + sip.Replace("'", "''") + "'")) t.Rows.Remove(old);
            t.Rows.Add(sip, mobilePhone, homePhone, workPhone, otherPhone);
            return true;
        }, true);
    }

    [WebMethod]
    public int AddOffLineMessage(string msgform, string msgto, string message, string suboject, DateTime recivetime, string msgformName)
    {
        return Store.Use("pushmessage", ds =>
        {
            DataTable t = Messages(ds);
            t.Rows.Add(Guid.NewGuid().ToString(), msgform, msgto, message, suboject, recivetime.ToString("s"), msgformName, "0");
            return 1;
        }, true);
    }

    [WebMethod]
    public DataSet GetOffLineCount(string sid)
    {
        return Store.Use("pushmessage", ds =>
        {
            DataSet result = new DataSet("OffLineCount");
            DataTable count = Store.Table(result, "OffLineCount", "MsgFrom", "MsgFromName", "Count");
            foreach (var g in Messages(ds).Select("MsgTo = '" + sid.Replace("'", "''") + "' and IsRead = '0'").GroupBy(r => (string)r["MsgFrom"]))
                count.Rows.Add(g.Key, g.First()["MsgFromName"], g.Count().ToString());
            return result;
        }, false);
    }

    [WebMethod]
    public DataSet GetOffLineMsgForReviceName(string sid, string revicesid)
    {
        return Store.Use("pushmessage", ds =>
        {
            DataSet result = new DataSet("OffLineMessages");
            DataTable t = Messages(ds);
            result.Tables.Add(t.Clone());
            foreach (DataRow r in t.Select("MsgTo = '" + sid.Replace("'", "''") + "' and MsgFrom = '" + revicesid.Replace("'", "''") + "' and IsRead = '0'"))
                result.Tables[0].ImportRow(r);
            return result;
        }, false);
    }

    [WebMethod]
    public int UpdateOffLineMessage(DataSet sids)
    {
        return Store.Use("pushmessage", ds =>
        {
            int n = 0;
            foreach (DataRow id in sids.Tables[0].Rows)
                foreach (DataRow r in Messages(ds).Select("ID = '" + id[0].ToString().Replace("'", "''") + "'"))
                {
                    r["IsRead"] = "1";
                    n++;
                }
            return n;
        }, true);
    }

    [WebMethod]
    public bool Isconnection()
    {
        return true;
    }
}
