/*
 * Keeps two local SQLite files in the user data folder: one holds outgoing SMS records for person
 * and department recipients, and the other holds instant-message history and group membership.
 * Each file has one static connection that every method shares. Most methods open that connection
 * when they need it and close it in a finally block, so callers never handle connections
 * themselves. CreateLocalTable and CreateLocalHistoryDataTable must run before the insert, update
 * and query methods. SMS rows are written with an IsSend flag and a task tag, read back by IsSend,
 * and marked sent by task tag.
 */
namespace TangramSendSMS.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.IO;
    using System.Text;

    public class SqlLiteHelper
    {
        /// <summary>
        /// Set and read only inside CreateLocalTable, where it is built from User.UserDataPath and
        /// User.LocalDBName.
        /// </summary>
        private static string _path = string.Empty;
        /// <summary>
        /// The SMS file path behind _connection is built once, when the class is first used, so a
        /// later change to UserDataPath does not move it.
        /// </summary>
        private static string connString = "Data Source=" + LyncPlus.LyncCLRConnector.UserDataPath + @"\LyncplusLocalData.tangram";
        /// <summary>
        /// CreateLocalTable, IsExistTable, Query and ExecuteCommand all share this connection;
        /// creating it does not open the file, and each user opens it as needed.
        /// </summary>
        private static SQLiteConnection _connection = new SQLiteConnection(connString);
        //历史消息的本地数据库
        private static string strpathhistory = LyncPlus.LyncCLRConnector.UserDataPath + @"\LyncplusLocalHistoryData.tangram";
        /// <summary>
        /// The path is fixed at class load, like connString.
        /// </summary>
        private static string connStringHistroy = string.Format("Data Source={0}", strpathhistory);
        /// <summary>
        /// ExecuteCommandHistory, CreateLocalHistoryDataTable, ReturnGroupid, GetDataSet and
        /// IsExistMsg use this connection, and each closes it when done.
        /// </summary>
        private static SQLiteConnection connectionhistory = new SQLiteConnection(connStringHistroy);

        /// <summary>
        /// 创建本地库\创建本地表
        /// </summary>
        public static void CreateLocalTable()
        {
            string sql = "";
            try
            {
                // The file created here is named by User.UserDataPath and User.LocalDBName, while
                // the tables below are created through _connection, whose path comes from
                // connString.
                _path = User.UserDataPath + User.LocalDBName;

                //如果文件不存在，创建文件
                if (!File.Exists(_path))
                {
                    // CreateFile writes an empty database file; the tables are added separately
                    // below.
                    SQLiteConnection.CreateFile(_path);
                }

                //如果表不存在，创建表
                if (!IsExistTable(_connection, "SMSSend2"))
                {
                    // IsExistTable closes the connection in its finally block, so it is reopened
                    // here before the create statement; calling Close on an already closed
                    // connection does nothing.
                    _connection.Close();
                    _connection.Open();
                    // Column order matters: AddSmsSend inserts by position without naming columns,
                    // so its twelve values must follow this exact order.
                    sql = "create table SMSSend2(SMSId nvarchar(50),SendNo nvarchar(50),SendName nvarchar(200),SendContent nvarchar(2000),SendTime datetime,ReceiveNo nvarchar(50),ReceiveName nvarchar(200),ServiceMessage nvarchar(2000),IsSend int,TaskGroupTag nvarchar(50),IsNotice int,Spare2 nvarchar(100))";
                    SQLiteCommand cmd = new SQLiteCommand(sql, _connection);
                    cmd.ExecuteNonQuery();
                }

                // The columns match SMSSend2 except for the recipient columns ReceiveDeptNo and
                // ReceiveDeptName, which AddSmsSendForDept fills by position.
                if (!IsExistTable(_connection, "SMSSendForDept"))
                {
                    _connection.Close();
                    _connection.Open();
                    sql = "create table SMSSendForDept(SMSId nvarchar(50),SendNo nvarchar(50),SendName nvarchar(200),SendContent nvarchar(2000),SendTime datetime,ReceiveDeptNo nvarchar(50),ReceiveDeptName nvarchar(200),ServiceMessage nvarchar(2000),IsSend int,TaskGroupTag nvarchar(50),IsNotice int,Spare2 nvarchar(100))";
                    SQLiteCommand cmd = new SQLiteCommand(sql, _connection);
                    cmd.ExecuteNonQuery();
                }

                // SelfInfo stores name/value property pairs; no method in this class reads or
                // writes it.
                if (!IsExistTable(_connection, "SelfInfo"))
                {
                    _connection.Close();
                    _connection.Open();
                    sql = "create table SelfInfo(SelfInfoID nvarchar(50),PropertyName nvarchar(50),PropertyValue nvarchar(200))";
                    SQLiteCommand cmd = new SQLiteCommand(sql, _connection);
                    cmd.ExecuteNonQuery();
                }


            }
            catch (Exception ex)
            {
                // Only the message text is carried into the new exception, prefixed with the
                // method name; the original exception type and stack trace are lost.
                throw new Exception("CreateLocalTable:" + ex.Message);
            }
            finally
            {
                // This also runs after a failed check or create, so the SMS connection is closed
                // whenever this method returns or throws.
                _connection.Close();
            }
        }

        /// <summary>
        /// 返回表是否存在
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        private static bool IsExistTable(SQLiteConnection conn, string tableName)
        {
            try
            {
                // Closing and then opening gives a freshly opened connection, whatever state the
                // caller left it in.
                conn.Close();
                conn.Open();
                // sqlite_master lists every schema object, and the type='table' filter stops an
                // index or view of the same name from being counted.
                string strsql = "SELECT count(1) FROM sqlite_master where type='table' and name=@tableName";
                SQLiteCommand cmd = new SQLiteCommand(strsql, conn);
                cmd.Parameters.Add(new SQLiteParameter("@tableName", tableName));
                // The count is 0 or 1, because table names are unique within one database.
                int i = Convert.ToInt32(cmd.ExecuteScalar());

                if (i > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("IsExistTable:" + ex.Message);
            }
            finally
            {
                // The connection is closed on every path out of this method, so callers must
                // reopen it before running their own commands.
                conn.Close();
            }


        }


        /// <summary>
        /// 增加发送短信信息
        /// </summary>
        /// <param name="sendNo">发送者号码</param>
        /// <param name="sendName">发送者姓名</param>
        /// <param name="sendContent">短信内容</param>
        /// <param name="receiveNo">接收者号码</param>
        /// <param name="receiveName">接收者姓名</param>
        /// <param name="serviceMessage">短信服务是否返回提示信息</param>
        /// <param name="isSend">是否发送状态</param>
        /// <param name="taskGroupTag">发送任务标识</param>
        /// <param name="isNotice">接收回执状态</param>
        public static void AddSmsSend(string sendNo, string sendName, string sendContent, string receiveNo, string receiveName, string serviceMessage, int isSend, string taskGroupTag, int isNotice)
        {
            try
            {
                // The insert names no columns, so the twelve placeholders bind to the table's
                // columns in creation order, SMSId first and Spare2 last.
                string sql = "insert into SMSSend2 values(@SMSID,@SendNo,@SendName,@SendContent,@SendTime,@ReceiveNo,@ReceiveName,@ServiceMessage,@IsSend,@TaskGroupTag,@IsNotice,@Spare2)";
                // Each row gets a new GUID as its id and the current local time as SendTime, so
                // the caller supplies neither; Spare2 is always stored as an empty string.
                SQLiteParameter[] para =
                {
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
                // ExecuteCommand opens and closes the shared connection. Its exception is wrapped
                // again here, so a failure message reads "AddSmsSend:" followed by the inner text.
                ExecuteCommand(sql, para);
            }
            catch (Exception ex)
            {
                throw new Exception("AddSmsSend:" + ex.Message);
            }
        }

        /// <summary>
        /// 增加发送短信信息
        /// </summary>
        /// <param name="sendNo">发送者号码</param>
        /// <param name="sendName">发送者姓名</param>
        /// <param name="sendContent">短信内容</param>
        /// <param name="receiveDeptNo">接收部门号码</param>
        /// <param name="receiveDeptName">接收部门姓名</param>
        /// <param name="serviceMessage">短信服务是否返回提示信息</param>
        /// <param name="isSend">是否发送状态</param>
        /// <param name="taskGroupTag">发送任务标识</param>
        /// <param name="isNotice">接收回执状态</param>
        public static void AddSmsSendForDept(string sendNo, string sendName, string sendContent, string receiveDeptNo, string receiveDeptName, string serviceMessage, int isSend, string taskGroupTag, int isNotice)
        {
            try
            {
                // This is the same positional insert as AddSmsSend, against SMSSendForDept; the
                // parameter is named @SMSDeptID but binds to the SMSId column by position.
                string sql = "insert into SMSSendForDept values(@SMSDeptID,@SendNo,@SendName,@SendContent,@SendTime,@ReceiveDeptNo,@ReceiveDeptName,@ServiceMessage,@IsSend,@TaskGroupTag,@IsNotice,@Spare2)";
                SQLiteParameter[] para =
                {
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
                ExecuteCommand(sql, para);
            }
            catch (Exception ex)
            {
                throw new Exception("AddSmsSendForDept:" + ex.Message);
            }
        }

        /// <summary>
        /// 更新短信发送状态
        /// </summary>
        /// <param name="dt"></param>
        public static void UpdateSmsSend(DataTable dt)
        {
            // pars builds the comma-separated list of placeholder names that goes inside the IN
            // clause.
            string pars = string.Empty;
            try
            {
                List<SQLiteParameter> para = new List<SQLiteParameter>();
                // @SendTime is always the first parameter, and the tag parameters follow it.
                para.Add(new SQLiteParameter("@SendTime", DateTime.Now));
                List<string> tags = new List<string>();
                // Each distinct TaskGroupTag gets one placeholder, numbered by how many distinct
                // tags came before it. Example: rows tagged A, B, A give pars "@Tag0,@Tag1" with
                // @Tag0=A and @Tag1=B, and the repeated A adds nothing.
                foreach (DataRow dr in dt.Rows)
                {
                    // The DataTable must have a TaskGroupTag column; a DBNull value turns into an
                    // empty string through ToString.
                    string tag = dr["TaskGroupTag"].ToString();
                    if (!tags.Contains(tag))
                    {
                        string name = "@Tag" + tags.Count;
                        if (pars != "")
                        {
                            pars = pars + "," + name;
                        }
                        else
                        {
                            pars = name;
                        }
                        tags.Add(tag);
                        para.Add(new SQLiteParameter(name, tag));
                    }
                }
                // With no rows, the IN list holds the literal '' instead, so the update touches
                // only rows whose TaskGroupTag is the empty string.
                if (pars == "")
                {
                    pars = "''";
                }
                StringBuilder sql = new StringBuilder();
                // Every matching row is set to IsSend 1 and stamped with the same SendTime,
                // whatever its current IsSend value; tag values are bound as parameters, and only
                // the placeholder names are written into the SQL text.
                sql.Append("update SMSSend2 set IsSend= 1,SendTime=@SendTime where TaskGroupTag in (");
                sql.Append(pars + ")");
                // ExecuteCommand returns the number of affected rows, and this method discards it.
                ExecuteCommand(sql.ToString(), para.ToArray());
            }
            catch (Exception ex)
            {
                throw new Exception("UpdateSmsSend:" + ex.Message);
            }
        }

        /// <summary>
        /// 更新短信发送状态
        /// </summary>
        /// <param name="dt"></param>
        public static void UpdateSmsSendForDept(DataTable dt)
        {
            // Builds the same distinct-tag IN list as UpdateSmsSend, but runs it against
            // SMSSendForDept.
            string pars = string.Empty;
            try
            {
                List<SQLiteParameter> para = new List<SQLiteParameter>();
                para.Add(new SQLiteParameter("@SendTime", DateTime.Now));
                List<string> tags = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    string tag = dr["TaskGroupTag"].ToString();
                    if (!tags.Contains(tag))
                    {
                        string name = "@Tag" + tags.Count;
                        if (pars != "")
                        {
                            pars = pars + "," + name;
                        }
                        else
                        {
                            pars = name;
                        }
                        tags.Add(tag);
                        para.Add(new SQLiteParameter(name, tag));
                    }
                }
                if (pars == "")
                {
                    pars = "''";
                }
                StringBuilder sql = new StringBuilder();
                // Only department rows are marked here; rows in SMSSend2 with the same tag are
                // left as they are.
                sql.Append("update SMSSendForDept set IsSend= 1,SendTime=@SendTime where TaskGroupTag in (");
                sql.Append(pars + ")");
                ExecuteCommand(sql.ToString(), para.ToArray());
            }
            catch (Exception ex)
            {
                // Failures carry the prefix "UpdateSmsSend:", the same prefix the per-recipient
                // method uses.
                throw new Exception("UpdateSmsSend:" + ex.Message);
            }
        }

        /// <summary>
        /// 获得未发短信列表
        /// </summary>
        public static DataSet GetSmsList(int isSend)
        {
            // ds stays null if Query throws, and the catch below then returns that null.
            DataSet ds = null;
            string sql;
            SQLiteParameter[] para = {
                                         new SQLiteParameter("@IsSend", isSend)
                                     };
            try
            {
                // SMSId is not selected; the SMSID column added after the query gives the result a
                // column of that name holding no values.
                sql = "select SendNo,SendName,SendContent,SendTime,ReceiveNo,ReceiveName,ServiceMessage,IsSend,TaskGroupTag,IsNotice,Spare2 From SMSSend2 where IsSend=@IsSend";
                ds = Query(sql, para);
                // Tables[0] is the single table that Query fills under the name "ds".
                ds.Tables[0].Columns.Add("SMSID");
                return ds;
            }
            catch (Exception)
            {
                // Any failure is swallowed, so callers receive null instead of an exception and
                // must check for it.
                return ds;
            }
        }

        /// <summary>
        /// 获得未发短信列表
        /// </summary>
        public static DataSet GetSmsList(int isSend, int top)
        {
            DataSet ds = null;
            string sql;
            SQLiteParameter[] para = {
                                         new SQLiteParameter("@IsSend", isSend)
                                     };
            try
            {
                // top is an int, so only a number is appended to the SQL. Example: isSend 0 and
                // top 50 return at most 50 rows with IsSend 0. In SQLite a negative limit means no
                // limit, and without ORDER BY the query does not fix which rows come back.
                sql = "select SendNo,SendName,SendContent,SendTime,ReceiveNo,ReceiveName,ServiceMessage,IsSend,TaskGroupTag,IsNotice,Spare2 From SMSSend2 where IsSend=@IsSend limit " + top;
                // Unlike the one-argument overload, this one adds no SMSID column to the result.
                ds = Query(sql, para);
                return ds;
            }
            catch (Exception)
            {
                return ds;
            }
        }


        /// <summary>
        /// 获得未发短信列表
        /// </summary>
        public static DataSet GetSmsDeptList(int isSend)
        {
            DataSet ds = null;
            string sql;
            SQLiteParameter[] para = {
                                         new SQLiteParameter("@IsSend", isSend)
                                     };
            try
            {
                // Uses the same IsSend filter as GetSmsList on the department table; no SMSID
                // column is added, and a failure returns null.
                sql = "select SendNo,SendName,SendContent,SendTime,ReceiveDeptNo,ReceiveDeptName,ServiceMessage,IsSend,TaskGroupTag,IsNotice,Spare2 From SMSSendForDept where IsSend=@IsSend";
                ds = Query(sql, para);
                return ds;
            }
            catch (Exception)
            {
                return ds;
            }
        }

        /// <summary>
        /// 获得未发短信列表
        /// </summary>
        public static DataSet GetSmsDeptList(int isSend, int top)
        {
            DataSet ds = null;
            string sql;
            SQLiteParameter[] para = {
                                         new SQLiteParameter("@IsSend", isSend)
                                     };
            try
            {
                // The department version of the limited query; the same rules for top and row
                // order apply.
                sql = "select SendNo,SendName,SendContent,SendTime,ReceiveDeptNo,ReceiveDeptName,ServiceMessage,IsSend,TaskGroupTag,IsNotice,Spare2 From SMSSendForDept where IsSend=@IsSend limit " + top;
                ds = Query(sql, para);
                return ds;
            }
            catch (Exception)
            {
                return ds;
            }
        }

        #region 函数实现

        /// <summary>
        /// 执行查询语句，返回DataSet
        ///</summary> 
        /// <param name="sqlStr"></param>
        /// <param name="cmdParms"></param>
        /// <returns></returns>
        private static DataSet Query(string sqlStr, params SQLiteParameter[] cmdParms)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            // Query opens the shared SMS connection when needed and never closes it, so it stays
            // open after return until ExecuteCommand or IsExistTable closes it.
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }
            cmd.Connection = _connection;
            cmd.CommandText = sqlStr;
            cmd.CommandType = CommandType.Text;

            if (cmdParms != null)
            {
                foreach (SQLiteParameter parm in cmdParms)
                {
                    // Input and InputOutput parameters with a null value are given DBNull.Value so
                    // they bind as SQL NULL; other parameter directions are left unchanged.
                    if ((parm.Direction == ParameterDirection.InputOutput || parm.Direction == ParameterDirection.Input) &&
                        (parm.Value == null))
                    {
                        parm.Value = DBNull.Value;
                    }
                    cmd.Parameters.Add(parm);
                }
            }
            // The adapter runs the command itself and is disposed when this block ends.
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                try
                {
                    // The results go into a table named "ds", the only table in the new DataSet.
                    da.Fill(ds, "ds");
                    cmd.Parameters.Clear();
                }
                catch (SQLiteException e)
                {
                    // Only SQLite errors are rewrapped, keeping just their message; any other
                    // exception passes up unchanged.
                    throw new Exception(e.Message);
                }
                return ds;
            }
        }

        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>影响的记录数</returns>
        public static int ExecuteCommand(string sql, params SQLiteParameter[] values)
        {
            try
            {
                // A closed connection is opened here; an already open one, such as the one Query
                // leaves behind, is used as it is.
                if (_connection.State == ConnectionState.Closed)
                    _connection.Open();

                // A broken connection is reset by closing it and opening it again.
                if (_connection.State == ConnectionState.Broken)
                {
                    _connection.Close();
                    _connection.Open();
                }
                SQLiteCommand cmd = new SQLiteCommand(sql, _connection);
                // When a caller passes no parameters, params supplies an empty array, and nothing
                // is added.
                cmd.Parameters.AddRange(values);
                // The return value is the affected row count.
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // A failure reaches the Add and Update methods, which add their own name to it.
                throw new Exception(ex.Message);
            }
            finally
            {
                // The connection is closed whether or not the command ran, so Query's open
                // connection also ends here.
                _connection.Close();
            }
        }
        /// <summary>
        /// 执行SQL语句，返回影响的记录数
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>影响的记录数</returns>
        public static int ExecuteCommandHistory(string sql, params SQLiteParameter[] values)
        {
            try
            {
                if (connectionhistory.State == ConnectionState.Closed)
                    connectionhistory.Open();

                if (connectionhistory.State == ConnectionState.Broken)
                {
                    connectionhistory.Close();
                    connectionhistory.Open();
                }
                SQLiteCommand cmd = new SQLiteCommand(sql, connectionhistory);
                cmd.Parameters.AddRange(values);
                return cmd.ExecuteNonQuery();
            }
            catch (Exception)
            {
                // Unlike ExecuteCommand, failures become -1 rather than exceptions, so callers
                // into the history file must check the result to detect a failed write.
                return -1;
            }
            finally
            {
                // The history connection is closed on every path, just as ExecuteCommand closes
                // the SMS connection.
                connectionhistory.Close();
            }
        }
        #endregion



        #region 处理本地历史消息for消息记录

        /// <summary>
        /// 创建本地库表
        ///</summary>
        public static void CreateLocalHistoryDataTable()
        {
            // This is the same file name as strpathhistory, the file behind connectionhistory.
            string strpath = LyncPlus.LyncCLRConnector.UserDataPath + "\\LyncplusLocalHistoryData.tangram";
            // The folder must exist first, because File.Create does not create missing
            // directories.
            if (!Directory.Exists(LyncPlus.LyncCLRConnector.UserDataPath))
            {
                Directory.CreateDirectory(LyncPlus.LyncCLRConnector.UserDataPath);
            }
            if (!File.Exists(strpath))
            {
                // File.Create returns an open stream, and closing it at once releases the file so
                // SQLite can open it; SQLite treats a zero-length file as an empty database.
                File.Create(strpath).Close();
            }
            // IsExistTable opens and closes connectionhistory itself, which is why the connection
            // is opened again below.
            if (!IsExistTable(connectionhistory, "IMHistoryRecord"))
            {
                try
                {
                    connectionhistory.Open();
                    // The columns match the named list in InsertOfflineMsg, and ReceiveTime is one
                    // of the values IsExistMsg compares.
                    string sql = "create table IMHistoryRecord(groupID Nvarchar(40),sip NVARCHAR(30),dispname NVARCHAR(20),Contents NVARCHAR(2000),TxtContents NVARCHAR(2000),Subject NVARCHAR(100),ReceiveTime DATETIME, MessageType INT)";
                    SQLiteCommand cmd = new SQLiteCommand(sql, connectionhistory);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw new Exception("CreateLocalHistoryDataTable:" + ex.Message);
                }
                finally
                {
                    connectionhistory.Close();
                }
            }
        }
        /// <summary>
        /// Returns the groupID of a GroupInfo row whose Sips equals str exactly, or an empty string
        /// when no row matches.
        /// </summary>
        public static string ReturnGroupid(string str)
        {
            try
            {
                connectionhistory.Open();
                string sql = "select groupID from GroupInfo where Sips =@Sips";
                SQLiteCommand cmd = new SQLiteCommand(sql, connectionhistory);
                cmd.Parameters.Add(new SQLiteParameter("@Sips", str));
                // ExecuteScalar returns the first column of the first row, or null when there is
                // no row; if several rows match, only the first one returned is used.
                object o = cmd.ExecuteScalar();
                if (o != null)
                {
                    return o.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // The error is rethrown with the prefix "selectgroupID:" and only the original
                // message.
                throw new Exception("selectgroupID:" + ex.Message);
            }
            finally
            {
                connectionhistory.Close();
            }
        }  

        /// <summary>
        /// 获得本地数据库的数据集
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataTable GetDataSet(string sql)
        {
            // Runs the caller's SQL text unchanged against the history file, with no parameters.
            return GetDataSet(sql, new SQLiteParameter[0]);
        }

        /// <summary>
        /// Unlike Query, this opens connectionhistory without checking its state, and it closes the
        /// connection in finally.
        /// </summary>
        private static DataTable GetDataSet(string sql, params SQLiteParameter[] values)
        {
            DataSet ds = new DataSet();
            try
            {
                connectionhistory.Open();
                SQLiteCommand cmd = new SQLiteCommand(sql, connectionhistory);
                cmd.Parameters.AddRange(values);
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd);
                // Fill without a table name creates a table named "Table", which is returned below
                // as Tables[0].
                adapter.Fill(ds);
                // Returns only the first result table; a failure, such as a missing table, is not
                // read as no rows: it reaches the caller.
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                connectionhistory.Close();
            }
        }

        /// <summary>
        /// 插入离线消息
        ///</summary>
        ///<param name="groupid"></param>
        ///<param name="sip"></param>
        ///<param name="dispname"></param>
        ///<param name="contents"></param>
        ///<param name="txtcontents"></param>
        ///<param name="subject"></param>
        ///<param name="receivetime"></param>
        ///<param name="messagetype"></param>
        public static void InsertOfflineMsg(string groupid, string sip, string dispname, string contents, string txtcontents, string subject, DateTime receivetime, int messagetype)
        {
            try
            {
                // The columns are named, so values bind in this listed order, not in the table's
                // definition order.
                string sql = "Insert into IMHistoryRecord (groupID,sip,dispname,Contents,TxtContents,Subject,ReceiveTime,MessageType) values (@groupID,@sip,@dispname,@Contents,@TxtContents,@Subject,@ReceiveTime,@MessageType) ";
                SQLiteParameter[] para = {
                                         new SQLiteParameter("@groupID", groupid),
                                         new SQLiteParameter("@sip", sip),
                                         new SQLiteParameter("@dispname", dispname),
                                         new SQLiteParameter("@Contents", contents),
                                         new SQLiteParameter("@TxtContents", txtcontents),
                                         new SQLiteParameter("@Subject", subject),
                                         new SQLiteParameter("@ReceiveTime", receivetime),
                                         new SQLiteParameter("@MessageType", messagetype)
                                     };
                // ExecuteCommandHistory returns -1 on failure instead of throwing, and that result
                // is ignored here, so a failed insert leaves no sign for the caller.
                ExecuteCommandHistory(sql, para);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 插入群组消息
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="sips"></param>
        /// <param name="names"></param>
        /// <param name="membercount"></param>
        public static void InsertGroupInfo(string groupid, string sips, string names, int membercount)
        {
            try
            {
                // Writes a group's id, member sips, names and member count into GroupInfo, the
                // table that ReturnGroupid searches by Sips.
                string sql = "Insert into GroupInfo (GroupID,Sips,Names,membercount) values (@GroupID,@Sips,@Names,@membercount)";
                SQLiteParameter[] para = {
                                         new SQLiteParameter("@GroupID", groupid),
                                         new SQLiteParameter("@Sips", sips),
                                         new SQLiteParameter("@Names", names),
                                         new SQLiteParameter("@membercount", membercount)
                                     };
                // As in InsertOfflineMsg, the -1 failure result is ignored, and the empty catch
                // swallows any other exception.
                ExecuteCommandHistory(sql, para);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 查询数据库是否有这条接收的消息
        /// </summary>
        /// <param name="sip"></param>
        /// <param name="content"></param>
        /// <param name="ReceiveTime"></param>
        /// <returns></returns>
        public static bool IsExistMsg(string sip, string content, string ReceiveTime)
        {
            bool isExist = false;
            try
            {
                // A message counts as present only when sip, Contents and ReceiveTime all equal
                // the given values. ReceiveTime is bound as a string, so the caller must pass it
                // in the same form as the stored ReceiveTime.
                string sql = "select * from IMHistoryRecord where sip =@sip and Contents = @Contents and ReceiveTime = @ReceiveTime";
                DataTable dt = GetDataSet(sql,
                    new SQLiteParameter("@sip", sip),
                    new SQLiteParameter("@Contents", content),
                    new SQLiteParameter("@ReceiveTime", ReceiveTime));
                // A failed query throws rather than reporting the message as not present.
                if (dt.Rows.Count > 0)
                {
                    isExist = true;
                }
                return isExist;
            }
            catch (Exception ex)
            {
                throw new Exception("IsExistMsg:" + ex.Message);
            }
            finally
            {
                // GetDataSet has already closed the connection, so this extra Close has no effect.
                connectionhistory.Close();
            }
        }
        #endregion

    }
}
