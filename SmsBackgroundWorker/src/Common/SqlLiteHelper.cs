/*
 * Keeps two local SQLite database files under the user data path. The first holds outgoing SMS
 * records addressed to people (SMSSend2) and to departments (SMSSendForDept), plus a SelfInfo
 * table. The second holds IM history records and group records. Each database has one static
 * SQLiteConnection shared by every method that works on it, and most methods open that connection,
 * run one statement and close it in a finally block. CreateLocalTable and
 * CreateLocalHistoryDataTable create the tables that the insert and query methods assume exist.
 * The Add methods queue rows, GetSms* read them by IsSend, and UpdateSms* mark whole send batches,
 * keyed by TaskGroupTag, as sent.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace SmsBackgroundWorker.Common
{
    /// <summary>
    /// sqllite数据库操作
    /// </summary>
    public class SqlLiteHelper
    {
        /// <summary>
        /// Set only by CreateLocalTable, where it is used to test for the database file and to
        /// create it.
        /// </summary>
        static string _path = string.Empty;
        /// <summary>
        /// Built once, when the type is first used, from the user data path at that moment.
        /// </summary>
        static string connString = "Data Source=" + LyncPlus.LyncCLRConnector.UserDataPath + @"\LyncplusLocalData.tangram";
        /// <summary>
        /// Shared by every SMS-table method. Query leaves it open, and ExecuteCommand and
        /// CreateLocalTable close it again in their finally blocks.
        /// </summary>
        static SQLiteConnection _connection = new SQLiteConnection(connString);

        /// <summary> 
        /// 创建local表
        /// </summary> 
        public static void CreateLocalTable()
        {
            // Creates the file if it is absent, then creates each table only if IsExistTable
            // reports it missing. Repeated calls therefore leave existing tables and their rows
            // untouched.
            string sql = "";
            try
            {
                _path = LyncPlus.LyncCLRConnector.UserDataPath + "LyncplusLocalData.tangram";

                //创建文件
                if (!System.IO.File.Exists(_path))
                {
                    // CreateFile writes an empty file, which SQLite then opens as a new database
                    // with no tables.
                    SQLiteConnection.CreateFile(_path);
                }

                //创建表
                    if (!IsExistTable(_connection, "SMSSend2"))
                    {
                        // IsExistTable closes the connection in its finally block, so it must be
                        // reopened before the create statement can run on it.
                        _connection.Close();
                        _connection.Open();
                        // The column order here is the order AddSmsSend's insert relies on,
                        // because that insert supplies its twelve values without naming the
                        // columns.
                        sql = @"create table SMSSend2(SMSId nvarchar(50),SendNo nvarchar(50),SendName nvarchar(200),SendContent nvarchar(2000),SendTime datetime,ReceiveNo nvarchar(50),ReceiveName nvarchar(200),ServiceMessage nvarchar(2000),IsSend int,TaskGroupTag nvarchar(50),IsNotice int,Spare2 nvarchar(100))";
                        SQLiteCommand command = new SQLiteCommand(sql, _connection);
                        command.ExecuteNonQuery();
                    }
                    if (!IsExistTable(_connection, "SMSSendForDept"))
                    {
                        _connection.Close();
                        _connection.Open();
                        // Same layout as SMSSend2, but with ReceiveDeptNo and ReceiveDeptName in
                        // place of the person fields. AddSmsSendForDept's unnamed-column insert
                        // depends on this order.
                        sql = @"create table SMSSendForDept(SMSId nvarchar(50),SendNo nvarchar(50),SendName nvarchar(200),SendContent nvarchar(2000),SendTime datetime,ReceiveDeptNo nvarchar(50),ReceiveDeptName nvarchar(200),ServiceMessage nvarchar(2000),IsSend int,TaskGroupTag nvarchar(50),IsNotice int,Spare2 nvarchar(100))";
                        SQLiteCommand command = new SQLiteCommand(sql, _connection);
                        command.ExecuteNonQuery();
                    }

                    if (!IsExistTable(_connection, "SelfInfo"))
                    {
                        _connection.Close();
                        _connection.Open();
                        // Holds name/value pairs, each tagged with a SelfInfoID.
                        sql = @"create table SelfInfo(SelfInfoID nvarchar(50),PropertyName nvarchar(50),PropertyValue nvarchar(200))";
                        SQLiteCommand command = new SQLiteCommand(sql, _connection);
                        command.ExecuteNonQuery();
                    }
            }
            catch (Exception ex)
            {
                // Only the message is carried into the new exception, prefixed with the method
                // name; the original exception is not attached as the inner exception.
                throw new Exception("CreateLocalTable:" + ex.Message);
            }
            finally
            {
                //关闭连接
                _connection.Close();
            }
        }

        #region 公共方法
        /// <summary>
        /// 判断是否存在某表
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private static bool IsExistTable(SQLiteConnection conn, string tableName)
        {
            try
            {
                // Closing first means Open never meets an already-open connection, whatever state
                // an earlier call left it in.
                conn.Close();
                conn.Open();

                // sqlite_master lists the schema objects of the database. For a table name, the
                // count is 0 when the table is absent and 1 when it exists.
                string sql = "SELECT count(1) FROM sqlite_master where type='table' and name=@TableName";
                SQLiteCommand command = new SQLiteCommand(sql, conn);
                // The table name is bound as a parameter, so it is compared as a literal value.
                command.Parameters.Add(new SQLiteParameter("@TableName", tableName));
                int result = Convert.ToInt32(command.ExecuteScalar());
                if (result > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // The connection is still closed by the finally block below after this rethrow.
                throw new Exception("IsExistTable:" + ex.Message);
            }
            finally
            {
                //关闭连接
                conn.Close();
            }
        }


        /// <summary>
        /// 更新已发送的短信
        /// </summary>
        /// <param name="dt"></param>
        public static void UpdateSmsSend(DataTable dt)
        {
            // Collects the distinct TaskGroupTag values of the given rows, in first-seen order.
            List<string> taskGroupTags = new List<string>();
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // ToString turns a DBNull tag into an empty string, so all such rows share the
                    // tag "".
                    if (!taskGroupTags.Contains(dr["TaskGroupTag"].ToString()))
                    {
                        taskGroupTags.Add(dr["TaskGroupTag"].ToString());
                    }
                }

                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                // One timestamp, taken before the statement is built, is written to every row the
                // update touches.
                parameters.Add(new SQLiteParameter("@SendTime", DateTime.Now));

                StringBuilder strSql = new StringBuilder();
                // Worked example: rows tagged A, B, A give "... in
                // (@TaskGroupTag0,@TaskGroupTag1)" with parameters @SendTime, @TaskGroupTag0=A and
                // @TaskGroupTag1=B.
                strSql.Append("update SMSSend2 set IsSend= 1,SendTime=@SendTime where TaskGroupTag in (");
                for (int i = 0; i < taskGroupTags.Count; i++)
                {
                    if (i > 0)
                        strSql.Append(",");
                    strSql.Append("@TaskGroupTag" + i);
                    parameters.Add(new SQLiteParameter("@TaskGroupTag" + i, taskGroupTags[i]));
                }
                strSql.Append(")");

                // The match is on tag alone. Every SMSSend2 row carrying a listed tag is set to
                // IsSend 1, whether or not it was in dt.
                ExecuteCommand(strSql.ToString(), parameters.ToArray());
            }
            catch (Exception ex)
            {
                throw new Exception("UpdateSmsSend:" + ex.Message);
            }
        }

        /// <summary>
        /// 更新已发送的短信(发送给部门的)
        /// </summary>
        /// <param name="dt"></param>
        public static void UpdateSmsSendForDept(DataTable dt)
        {
            // Same steps as UpdateSmsSend, applied to SMSSendForDept.
            List<string> taskGroupTags = new List<string>();
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (!taskGroupTags.Contains(dr["TaskGroupTag"].ToString()))
                    {
                        taskGroupTags.Add(dr["TaskGroupTag"].ToString());
                    }
                }

                List<SQLiteParameter> parameters = new List<SQLiteParameter>();
                parameters.Add(new SQLiteParameter("@SendTime", DateTime.Now));

                StringBuilder strSql = new StringBuilder();
                // Again matched by tag only, so any department row carrying a listed tag is marked
                // sent.
                strSql.Append("update SMSSendForDept set IsSend= 1,SendTime=@SendTime where TaskGroupTag in (");
                for (int i = 0; i < taskGroupTags.Count; i++)
                {
                    if (i > 0)
                        strSql.Append(",");
                    strSql.Append("@TaskGroupTag" + i);
                    parameters.Add(new SQLiteParameter("@TaskGroupTag" + i, taskGroupTags[i]));
                }
                strSql.Append(")");

                ExecuteCommand(strSql.ToString(), parameters.ToArray());
            }
            catch (Exception ex)
            {
                throw new Exception("UpdateSmsSend:" + ex.Message);
            }
        }
        #endregion

        #region 短信操作
        /// <summary>
        /// 添加发送短信记录表
        /// </summary>
        public static void AddSmsSend(string sendNo, string sendName, string sendContent, string receiveNo, string receiveName, string serviceMessage, int isSend, string taskGroupTag, int isNotice)
        {
            try
            {
                // The values are given without a column list, so their order must match the column
                // order of the create statement in CreateLocalTable.
                string sql = "insert into SMSSend2 values(@SMSID,@SendNo,@SendName,@SendContent,@SendTime,@ReceiveNo,@ReceiveName,@ServiceMessage,@IsSend,@TaskGroupTag,@IsNotice,@Spare2)";

                // Each row gets a new GUID as its id and the current time as SendTime, and Spare2
                // is always written as an empty string.
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@SMSID", Guid.NewGuid().ToString()),
					new SQLiteParameter("@SendNo", sendNo),
					new SQLiteParameter("@SendName", sendName),
					new SQLiteParameter("@SendContent", sendContent),
					new SQLiteParameter("@SendTime", DateTime.Now),
					new SQLiteParameter("@ReceiveNo", receiveNo),
					new SQLiteParameter("@ReceiveName", receiveName),
					new SQLiteParameter("@ServiceMessage", serviceMessage),
					new SQLiteParameter("@IsSend", isSend),
					new SQLiteParameter("@TaskGroupTag", taskGroupTag),
					new SQLiteParameter("@IsNotice", isNotice),
					new SQLiteParameter("@Spare2", "")
				};
                ExecuteCommand(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("AddSmsSend:" + ex.Message);
            }
        }

        /// <summary>
        /// 添加发送短信记录表
        /// </summary>
        public static void AddSmsSendForDept(string sendNo, string sendName, string sendContent, string receiveDeptNo, string receiveDeptName, string serviceMessage, int isSend, string taskGroupTag, int isNotice)
        {
            try
            {
                // Unnamed-column insert, matching the SMSSendForDept column order in
                // CreateLocalTable.
                string sql = "insert into SMSSendForDept values(@SMSDeptID,@SendNo,@SendName,@SendContent,@SendTime,@ReceiveDeptNo,@ReceiveDeptName,@ServiceMessage,@IsSend,@TaskGroupTag,@IsNotice,@Spare2)";

                // A new GUID and the current time are supplied here, as in AddSmsSend.
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@SMSDeptID", Guid.NewGuid().ToString()),
					new SQLiteParameter("@SendNo", sendNo),
					new SQLiteParameter("@SendName", sendName),
					new SQLiteParameter("@SendContent", sendContent),
					new SQLiteParameter("@SendTime", DateTime.Now),
					new SQLiteParameter("@ReceiveDeptNo", receiveDeptNo),
					new SQLiteParameter("@ReceiveDeptName", receiveDeptName),
					new SQLiteParameter("@ServiceMessage", serviceMessage),
					new SQLiteParameter("@IsSend", isSend),
					new SQLiteParameter("@TaskGroupTag", taskGroupTag),
					new SQLiteParameter("@IsNotice", isNotice),
					new SQLiteParameter("@Spare2", "")
				};
                ExecuteCommand(sql, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("AddSmsSendForDept:" + ex.Message);
            }
        }

        /// <summary>
        /// 获取发送记录表
        /// </summary>
        /// <returns></returns>
        public static DataSet GetSmsList(int isSend)
        {
            // Stays null if Query throws, and the catch below returns that null.
            DataSet ds = null;
            try
            {
                // SMSID is not selected. The next step adds an SMSID column whose values are all
                // DBNull, so the returned table still has that column.
                string sql = "select SendNo,SendName,SendContent,SendTime,ReceiveNo,ReceiveName,ServiceMessage,IsSend,TaskGroupTag,IsNotice,Spare2 From SMSSend2 where IsSend=@IsSend";
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@IsSend", isSend)
				};
                ds = Query(sql, parameters);

                ds.Tables[0].Columns.Add("SMSID");

                return ds;
            }
            catch (Exception ex)
            {
                // On any failure the exception is dropped and ds is returned: null if Query
                // failed, or the filled set if adding the column failed.
                return ds;
            }
        }

        /// <summary>
        /// 获取发送记录表
        /// </summary>
        /// <returns></returns>
        public static DataSet GetSmsList(int isSend, int top)
        {
            DataSet ds = null;
            try
            {
                // top is an int joined into the text, so for example 50 gives "limit 50". SQLite
                // treats a negative limit as no upper bound. Unlike the one-argument overload, no
                // SMSID column is added here.
                string sql = "select SendNo,SendName,SendContent,SendTime,ReceiveNo,ReceiveName,ServiceMessage,IsSend,TaskGroupTag,IsNotice,Spare2 From SMSSend2 where IsSend=@IsSend limit " + top;

                SQLiteParameter[] parameters = {
					new SQLiteParameter("@IsSend", isSend)
				};

                ds = Query(sql, parameters);
                return ds;
            }
            catch (Exception ex)
            {
                // Returns null when Query throws.
                return ds;
            }
        }

        /// <summary>
        /// 获取发送记录表
        /// </summary>
        /// <returns></returns>
        public static DataSet GetSmsDeptList(int isSend)
        {
            DataSet ds = null;
            try
            {
                // Reads unsent or sent department rows by IsSend, with no row limit.
                string sql = "select SendNo,SendName,SendContent,SendTime,ReceiveDeptNo,ReceiveDeptName,ServiceMessage,IsSend,TaskGroupTag,IsNotice,Spare2 From SMSSendForDept where IsSend=@IsSend";
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@IsSend", isSend)
				};
                ds = Query(sql, parameters);

                return ds;
            }
            catch (Exception ex)
            {
                // Returns null when Query throws.
                return ds;
            }
        }

        /// <summary>
        /// 获取发送记录表
        /// </summary>
        /// <returns></returns>
        public static DataSet GetSmsDeptList(int isSend, int top)
        {
            DataSet ds = null;
            try
            {
                // The limit is appended as a number, as in GetSmsList(int, int).
                string sql = "select SendNo,SendName,SendContent,SendTime,ReceiveDeptNo,ReceiveDeptName,ServiceMessage,IsSend,TaskGroupTag,IsNotice,Spare2 From SMSSendForDept where IsSend=@IsSend limit " + top;
                SQLiteParameter[] parameters = {
					new SQLiteParameter("@IsSend", isSend)
				};
                ds = Query(sql, parameters);

                return ds;
            }
            catch (Exception ex)
            {
                // Returns null when Query throws.
                return ds;
            }
        }
        #endregion

        #region 操作数据方法
        /// <summary>
        /// Opens the shared connection if it is not already open, and does not close it afterwards.
        /// The next ExecuteCommand or CreateLocalTable call is what closes it.
        /// </summary>
        private static DataSet Query(string sqlStr, params SQLiteParameter[] cmdParms)
        {
            SQLiteCommand cmd = new SQLiteCommand();

            if (_connection.State != ConnectionState.Open)
                _connection.Open();

            cmd.Connection = _connection;
            cmd.CommandText = sqlStr;
            cmd.CommandType = CommandType.Text;

            if (cmdParms != null)
            {
                foreach (SQLiteParameter parameter in cmdParms)
                {
                    // A null value on an input parameter is replaced with DBNull.Value, so the
                    // column is bound as SQL NULL.
                    if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input) &&
                        (parameter.Value == null))
                    {
                        parameter.Value = DBNull.Value;
                    }
                    cmd.Parameters.Add(parameter);
                }
            }


            // Fill puts the results into a table named "ds", and callers read it as Tables[0].
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
            {
                try
                {
                    DataSet ds = new DataSet();
                    da.Fill(ds, "ds");
                    // Removes the parameters from the command once the fill has finished.
                    cmd.Parameters.Clear();
                    return ds;
                }
                catch (SQLiteException ex)
                {
                    // Only the SQLite error message is kept in the new exception.
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="values">参数</param>
        /// <returns></returns>
        public static int ExecuteCommand(string sql, params SQLiteParameter[] values)
        {
            // Returns the number of rows changed by the statement.
            try
            {
                if (_connection.State == ConnectionState.Closed)
                {
                    _connection.Open();
                }
                // A broken connection is closed and reopened rather than used as it is.
                if (_connection.State == ConnectionState.Broken)
                {
                    _connection.Close();
                    _connection.Open();
                }

                SQLiteCommand cmd = new SQLiteCommand(sql, _connection);

                cmd.Parameters.AddRange(values);

                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // A failure reaches the caller, which adds its own name to the message.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Always closes the connection, including when Query had left it open.
                _connection.Close();
            }
        }
        #endregion


        #region 离线消息处理

        /// <summary>
        /// Path of the second database file, which holds IM history and groups.
        /// </summary>
        static string strpathhistory = LyncPlus.LyncCLRConnector.UserDataPath + @"\LyncplusLocalHistoryData.tangram";
        static string connStringHistroy = $"Data Source={strpathhistory}";
        /// <summary>
        /// Shared by every method in this region.
        /// </summary>
        static SQLiteConnection connectionhistory = new SQLiteConnection(connStringHistroy);
        /// <summary>
        /// 新建本地历史记录表
        /// </summary>
        public static void CreateLocalHistoryDataTable()
        {
            // Builds the same path as strpathhistory.
            string pathname = LyncPlus.LyncCLRConnector.UserDataPath + @"\LyncplusLocalHistoryData.tangram";

            // The directory is created first, because File.Create fails when the directory is
            // missing.
            if (!System.IO.Directory.Exists(LyncPlus.LyncCLRConnector.UserDataPath))
            {
                System.IO.Directory.CreateDirectory(LyncPlus.LyncCLRConnector.UserDataPath);
            }

            if (!System.IO.File.Exists(pathname))
            {
                // Dispose releases the file handle at once. SQLite opens the zero-length file as
                // an empty database.
                System.IO.File.Create(pathname).Dispose();
            }


            #region 表格创建

            // The table is created only when it is missing, so existing history is kept.
            if (!IsExistTable(connectionhistory, "IMHistoryRecord"))
            {
                try
                {
                    // IMID is assigned by SQLite on each insert, which is why InsertOfflineMsg
                    // leaves it out.
                    string tableIMHistory = "Create Table IMHistoryRecord(IMID integer NOT NULL PRIMARY KEY AUTOINCREMENT UNIQUE,groupID Nvarchar(40),"
                        + "sip NVARCHAR(30),dispname NVARCHAR(20),Contents NVARCHAR(2000),TxtContents NVARCHAR(2000),"
                        + "Subject NVARCHAR(100),ReceiveTime DATETIME, MessageType INT)";
                    // IsExistTable left the connection closed, so it is opened here for the
                    // create.
                    connectionhistory.Open();
                    SQLiteCommand sqlite_cmd = new SQLiteCommand(tableIMHistory, connectionhistory);
                    sqlite_cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new Exception("CreateLocalHistoryDataTable:" + ex.Message);
                }
                finally
                {
                    //关闭连接
                    connectionhistory.Close();
                }
            }
            #endregion


        }


        //从数据库中查找是否存在对应的groupid
        public static string ReturnGroupid(string str)
        {
            try
            {
                // Opened unconditionally, so the connection is expected to be closed on entry.
                connectionhistory.Open();
                // Looks for an exact match of the whole Sips string.
                string sql = "select groupID from GroupInfo where Sips =@Sips";
                SQLiteCommand command = new SQLiteCommand(sql, connectionhistory);
                command.Parameters.Add(new SQLiteParameter("@Sips", str));
                // ExecuteScalar gives null when no row matches, and this method then returns "". A
                // NULL groupID value also becomes "" through ToString.
                object result = command.ExecuteScalar();
                if (result != null)
                {
                    return result.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                throw new Exception("selectgroupID:" + ex.Message);
            }
            finally
            {
                //关闭连接
                connectionhistory.Close();
            }
        }


        /// <summary>
        /// 根据包含多条Select语句的字符串返回DataTable类型结果.
        /// </summary>
        /// <param name="sql">包含多条Select语句的字符串</param>
        /// <returns>DataTable类型结果</returns>
        public static DataTable GetDataSet(string sql)
        {
            // Runs the SQL with no parameters.
            return GetDataSet(sql, null);
        }

        private static DataTable GetDataSet(string sql, SQLiteParameter[] parameters)
        {
            DataSet dataSet = new DataSet();

            try
            {
                // Opened unconditionally, so the connection is expected to be closed on entry.
                connectionhistory.Open();
                SQLiteCommand cmd = new SQLiteCommand(sql, connectionhistory);
                if (parameters != null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd);
                // Fill makes one table per result set, but only the first table is returned.
                adapter.Fill(dataSet);
                return dataSet.Tables[0];
            }
            catch (Exception ex)
            {
                // A failure is not read as no rows: it reaches the caller.
                throw new Exception(ex.Message);
            }
            finally
            {
                connectionhistory.Close();
            }
        }

        /// <summary>
        /// 插入离线消息
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="sip"></param>
        /// <param name="dispname"></param>
        /// <param name="contents"></param>
        /// <param name="txtcontents"></param>
        /// <param name="subject"></param>
        /// <param name="receivetime"></param>
        /// <param name="messagetype">消息类型</param>
        public static void InsertOfflineMsg(string groupid, string sip, string dispname, string contents, string txtcontents, string subject, DateTime receivetime, int messagetype)
        {
            try
            {
                // IMID is left out of the column list so that SQLite assigns it.
                string sql = "Insert into IMHistoryRecord (groupID,sip,dispname,Contents,TxtContents,Subject,ReceiveTime,MessageType) "
                    + "values (@groupID,@sip,@dispname,@Contents,@TxtContents,@Subject,@ReceiveTime,@MessageType) ";

                SQLiteParameter[] parameters = {
					new SQLiteParameter("@groupID", groupid),
                    new SQLiteParameter("@sip", sip),
                    new SQLiteParameter("@dispname", dispname),
                    new SQLiteParameter("@Contents", contents),
                    new SQLiteParameter("@TxtContents", txtcontents),
                    new SQLiteParameter("@Subject", subject),
                    new SQLiteParameter("@ReceiveTime", receivetime),
                    new SQLiteParameter("@MessageType", messagetype),
				};
                // ExecuteCommandHistory returns -1 on failure and the count is discarded, so this
                // method returns normally whether or not the row was written.
                ExecuteCommandHistory(sql, parameters);
            }
            catch (Exception ex)
            {
            }
        }



        /// <summary>
        /// 插入群聊信息
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="sips"></param>
        /// <param name="names"></param>
        /// <param name="membercount"></param>
        public static void InsertGroupInfo(string groupid, string sips, string names, Int32 membercount)
        {
            try
            {
                // Writes a GroupInfo row, the same table that ReturnGroupid reads by Sips.
                string sql = "Insert into GroupInfo (GroupID,Sips,Names,membercount) values (@GroupID,@Sips,@Names,@membercount)";

                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@GroupID", groupid),
                    new SQLiteParameter("@Sips", sips),
                    new SQLiteParameter("@Names", names),
                    new SQLiteParameter("@membercount", membercount),
                };
                // Any failure is absorbed here and in ExecuteCommandHistory, so the caller gets no
                // signal.
                ExecuteCommandHistory(sql, parameters);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// 判断本地数据库中是否存在指定的消息
        /// </summary>
        /// <param name="sip"></param>
        /// <param name="content"></param>
        /// <param name="ReceiveTime"></param>
        /// <returns></returns>
        public static bool IsExistMsg(string sip, string content, string ReceiveTime)
        {
            // A message counts as present only when sip, Contents and ReceiveTime all match
            // exactly.
            bool result = false;
            try
            {
                // ReceiveTime is bound as the string the caller passes, so it has to match the
                // stored value exactly.
                string sql = "select * from IMHistoryRecord where sip =@sip and Contents = @Contents and ReceiveTime = @ReceiveTime";

                SQLiteParameter[] parameters = {
                    new SQLiteParameter("@sip", sip),
                    new SQLiteParameter("@Contents", content),
                    new SQLiteParameter("@ReceiveTime", ReceiveTime),
                };

                // A failed lookup throws rather than returning false.
                DataTable dt = GetDataSet(sql, parameters);
                // Any matching row is enough; no count is returned.
                if (dt.Rows.Count > 0)
                {
                    result = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("IsExistMsg:" + ex.Message);
            }
            finally
            {
                //关闭连接
                connectionhistory.Close();
            }
        }



        /// <summary>
        /// Opens the history connection as needed and returns the number of rows changed.
        /// </summary>
        public static int ExecuteCommandHistory(string sql, params SQLiteParameter[] values)
        {
            try
            {
                if (connectionhistory.State == ConnectionState.Closed)
                {
                    connectionhistory.Open();
                }
                if (connectionhistory.State == ConnectionState.Broken)
                {
                    connectionhistory.Close();
                    connectionhistory.Open();
                }

                SQLiteCommand cmd = new SQLiteCommand(sql, connectionhistory);

                cmd.Parameters.AddRange(values);

                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Any exception is turned into -1, which callers can tell apart from 0 rows
                // changed.
                return -1;
            }
            finally
            {
                // Closes the history connection whether the statement succeeded or failed.
                connectionhistory.Close();
            }
        }




        #endregion


    }
}
