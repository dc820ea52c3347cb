/*
 * Gives static access to a SQLite database whose connection string is UserHelper.Path.
 * ExecuteCommand and GetDataSet each open a connection of their own and dispose it. GetReader and
 * CheckGroupInfo build on GetDataSet, and UpdateGroupInfo builds on ExecuteCommand. NonManageConn
 * is a single cached connection that the caller opens and closes, and ExecuteCmdNoClose runs on it
 * for batches.
 */
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace LyncplusProxy
{
    /// <summary>
    /// 本地历史记录库（UserHelper.Path）的访问
    /// </summary>
    public static class DBHelper
    {
        private static SQLiteConnection m_nonManageConn;

        /// <summary>
        /// 由调用者自己打开、关闭的连接（批量插入时用）
        /// </summary>
        public static SQLiteConnection NonManageConn
        {
            get
            {
                // The cached connection is rebuilt whenever UserHelper.Path changes, so commands
                // follow the current connection string.
                if (m_nonManageConn == null || m_nonManageConn.ConnectionString != UserHelper.Path)
                    m_nonManageConn = new SQLiteConnection(UserHelper.Path);
                return m_nonManageConn;
            }
        }

        public static DataSet XmlToDataSet(string xml)
        {
            DataSet ds = new DataSet();
            using (StringReader reader = new StringReader(xml))
                ds.ReadXml(reader);
            return ds;
        }

        public static int ExecuteCommand(string sql, params SQLiteParameter[] values)
        {
            using (SQLiteConnection conn = new SQLiteConnection(UserHelper.Path))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                // With no parameters given, the params array is empty and nothing is added.
                cmd.Parameters.AddRange(values);
                conn.Open();
                // Returns the number of rows changed by the statement.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在 NonManageConn 上执行，不关闭连接
        /// </summary>
        public static int ExecuteCmdNoClose(string sql)
        {
            // The caller must have opened NonManageConn; this method neither opens nor closes it.
            using (SQLiteCommand cmd = new SQLiteCommand(sql, NonManageConn))
                return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 结果先读入内存，读取器不占用数据库连接（未读完的读取器也不会锁住库）
        /// </summary>
        public static DataTableReader GetReader(string sql, params SQLiteParameter[] values)
        {
            return GetDataSet(sql, values).CreateDataReader();
        }

        public static DataTable GetDataSet(string sql, params SQLiteParameter[] values)
        {
            using (SQLiteConnection conn = new SQLiteConnection(UserHelper.Path))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
            {
                cmd.Parameters.AddRange(values);
                DataTable table = new DataTable();
                // Fill opens the closed connection itself and closes it again before returning.
                adapter.Fill(table);
                return table;
            }
        }

        /// <summary>
        /// 会话组的成员是否与库中一致
        /// </summary>
        public static bool CheckGroupInfo(string groupID, string sips, string names, int count)
        {
            DataTable table = GetDataSet("select count(*) from GroupInfo where groupID=@groupID and Sips=@Sips and Names=@Names and membercount=@membercount",
                new SQLiteParameter("@groupID", groupID), new SQLiteParameter("@Sips", sips),
                new SQLiteParameter("@Names", names), new SQLiteParameter("@membercount", count));
            // count(*) always yields exactly one row; false means no row matches all four values,
            // whether the group is missing or its members differ.
            return table.Rows[0][0].ToString() != "0";
        }

        public static int UpdateGroupInfo(string groupID, string sips, string names, int count)
        {
            // Returns the number of rows updated, which is 0 when no row has this groupID, since
            // nothing is inserted.
            return ExecuteCommand("update GroupInfo set Sips=@Sips,Names=@Names,membercount=@membercount where groupID=@groupID",
                new SQLiteParameter("@groupID", groupID), new SQLiteParameter("@Sips", sips),
                new SQLiteParameter("@Names", names), new SQLiteParameter("@membercount", count));
        }
    }
}
