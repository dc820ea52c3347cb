using System.Data;
using System.Data.SQLite;
using LyncplusProxy.SmsSend;

namespace LyncplusProxy
{
    /// <summary>
    /// 本地数据库 SelfInfo 表中保存的本人电话号码
    /// </summary>
    public static class LocalDBHelper
    {
        /// <summary>
        /// 与保存的号码比较并保存新号码；号码有变化时返回 true
        /// </summary>
        public static bool IsUpdate(string propertyName, string propertyValue)
        {
            SQLiteParameter name = new SQLiteParameter("@PropertyName", propertyName);
            SQLiteParameter value = new SQLiteParameter("@PropertyValue", propertyValue ?? "");
            DataSet ds = SQLiteHelper.Query("select PropertyValue from SelfInfo where PropertyName=@PropertyName", name);
            if (ds.Tables[0].Rows.Count == 0)
            {
                SQLiteHelper.ExecuteCommand("insert into SelfInfo(SelfInfoID,PropertyName,PropertyValue) values(@PropertyName,@PropertyName,@PropertyValue)",
                    new SQLiteParameter("@PropertyName", propertyName), value);
                return (propertyValue ?? "") != "";
            }
            if (ds.Tables[0].Rows[0][0].ToString() == (propertyValue ?? ""))
                return false;
            SQLiteHelper.ExecuteCommand("update SelfInfo set PropertyValue=@PropertyValue where PropertyName=@PropertyName",
                new SQLiteParameter("@PropertyName", propertyName), value);
            return true;
        }
    }
}
