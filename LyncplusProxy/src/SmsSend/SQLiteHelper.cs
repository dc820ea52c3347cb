/*
 * Keeps one static SQLite connection to a local data file under LyncCLRConnector.UserDataPath and
 * offers static helpers over it. CreateLocalTable creates the file if it is absent, then creates
 * the SMSSend2, SMSSendForDept and SelfInfo tables when IsExistTable reports them missing.
 * ExecuteCommand runs a non-query and closes the connection afterwards, while Query fills a
 * DataSet and leaves the connection open. All methods share the same connection object, so its
 * open or closed state carries from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;


namespace LyncplusProxy.SmsSend
{
	public class SQLiteHelper
	{

			
			/// <summary>
			/// Assigned only inside CreateLocalTable, where it is used to test for and create the
			/// file.
			/// </summary>
			private static string _path = string.Empty;	
			 /// <summary>
			 /// The connection string and _path name the same file, and both are built from
			 /// UserDataPath.
			 /// </summary>
			 static string connString = String.Format("Data Source={0}",LyncPlus.LyncCLRConnector.UserDataPath+"\\LyncplusLocalData.tangram");
			 /// <summary>
			 /// A single connection that every method below opens and closes in turn.
			 /// </summary>
			 static SQLiteConnection _connection = new SQLiteConnection(connString);

		public static void CreateLocalTable()
		{
			
			string sql = "";
			 try
			 {
			  _path = LyncPlus.LyncCLRConnector.UserDataPath+"\\LyncplusLocalData.tangram";
			  //if database is not exist,create database
			  if (!File.Exists(_path))
			  {
			   // CreateFile makes an empty database file so that the table checks below have
			   // something to open.
			   SQLiteConnection.CreateFile(_path);
			  }
			  //create table
			  if (!(IsExistTable(_connection, "SMSSend2")))
			  {
			   // IsExistTable closes the connection in its finally block, so it is reopened here
			   // before CREATE TABLE runs.
			   _connection.Close();
			   _connection.Open();
			   sql = "create table SMSSend2(SMSId nvarchar(50),SendNo nvarchar(50),SendName nvarchar(200),SendContent nvarchar(2000),SendTime datetime,ReceiveNo nvarchar(50),ReceiveName nvarchar(200),ServiceMessage nvarchar(2000),IsSend int,TaskGroupTag nvarchar(50),IsNotice int,Spare2 nvarchar(100))";
			   SQLiteCommand command = new SQLiteCommand(sql, _connection);
			   command.ExecuteNonQuery();
			  }
				   //create table
			  if (!(IsExistTable(_connection, "SMSSendForDept")))
			  {
			   _connection.Close();
			   _connection.Open();
			   sql = "create table SMSSendForDept(SMSId nvarchar(50),SendNo nvarchar(50),SendName nvarchar(200),SendContent nvarchar(2000),SendTime datetime,ReceiveDeptNo nvarchar(50),ReceiveDeptName nvarchar(200),ServiceMessage nvarchar(2000),IsSend int,TaskGroupTag nvarchar(50),IsNotice int,Spare2 nvarchar(100))";
			   SQLiteCommand command = new SQLiteCommand(sql, _connection);
			   command.ExecuteNonQuery();
			  }
			  if (!(IsExistTable(_connection, "SelfInfo")))
			  {
			   _connection.Close();
			   _connection.Open();
			   sql = "create table SelfInfo(SelfInfoID nvarchar(50),PropertyName nvarchar(50),PropertyValue nvarchar(200))";
			   SQLiteCommand command = new SQLiteCommand(sql, _connection);
			   command.ExecuteNonQuery();
			  }
			  

			 }
			 catch (Exception ex)
			 {
			  // Any failure is rethrown with the method name prefixed to its message, and the
			  // inner exception is not attached.
			  throw new Exception("CreateLocalTable:"+ex.Message);
			 }
			 finally
			 {

				 // Closes the shared connection whether table creation succeeded or failed.
				 _connection.Close();
			 }
		}
		

		/// <summary>
		/// check if the table is exist
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		private static bool IsExistTable(SQLiteConnection conn,string tableName)
		{
			try
			{
				// Closing and then opening gives an open connection whatever state the caller left
				// it in.
				conn.Close();
				conn.Open();
				// sqlite_master lists schema objects. Counting rows of type table with this name
				// yields 1 if the table exists and 0 if not, and the name is bound as a parameter.
				string sql = "SELECT count(1) FROM sqlite_master where type='table' and name=@tableName";
				SQLiteCommand command = new SQLiteCommand(sql, conn);
				command.Parameters.AddWithValue("@tableName", tableName);
				int count = Convert.ToInt32(command.ExecuteScalar());

				if (count > 0)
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
				throw new Exception("IsExistTable:"+ex.Message);
			}
			finally
			{
				conn.Close();
			}
			
		}
		/// <summary>
		/// Returns the number of rows affected, or -1 when anything throws, and the exception is
		/// discarded. The connection is closed afterwards in both cases.
		/// </summary>
		public static int ExecuteCommand(string sql, params SQLiteParameter[] values)
		{
			
			try
			{
                if (SQLiteHelper._connection.State == ConnectionState.Closed)
                {
                    SQLiteHelper._connection.Open();
                }
				
				// A Broken connection is reset by closing and reopening it.
				if (SQLiteHelper._connection.State == ConnectionState.Broken)
				{
					SQLiteHelper._connection.Close();
					SQLiteHelper._connection.Open();
				}
                SQLiteCommand command = new SQLiteCommand(sql, _connection);
				command.Parameters.AddRange(values);
                return command.ExecuteNonQuery();
			}
			catch (Exception)
			{
                return -1;
			}
			finally
			{
				_connection.Close();
			}

		}
		
		/// <summary>
		/// run a query and return its result set
		/// </summary>
		/// <param name="sqlStr"></param>
		/// <param name="cmdParms"></param>
		/// <returns></returns>
		public static System.Data.DataSet Query(string sqlStr, params SQLiteParameter[] cmdParms)
		{
			// Unlike ExecuteCommand, this opens the shared connection if needed but does not close
			// it afterwards.
			SQLiteCommand cmd = new SQLiteCommand();
           
			if (_connection.State != ConnectionState.Open)
			{
				_connection.Open();
			}
			cmd.Connection = _connection;
			cmd.CommandText = sqlStr;
			cmd.CommandType = CommandType.Text;
          
			if (cmdParms != null)
			{
				
				foreach (SQLiteParameter parameter in cmdParms)
				{
					
					// Input parameters with a null Value get DBNull.Value, which ADO.NET sends as
					// SQL NULL.
					if (((parameter.Direction == ParameterDirection.InputOutput) || (parameter.Direction == ParameterDirection.Input)) && (parameter.Value == null))
					{
						
						parameter.Value = DBNull.Value;
					}
					cmd.Parameters.Add(parameter);
				}
            
            }
			
			using (SQLiteDataAdapter da = new SQLiteDataAdapter(cmd))
			{
				
				try
				{
					DataSet ds = new DataSet();
					
					// The results land in a table named ds inside the returned DataSet.
					da.Fill(ds, "ds");
					// Clearing the command's parameter collection detaches the passed
					// SQLiteParameter objects from this command.
					cmd.Parameters.Clear();
					return ds;
				}
				catch (System.Data.SQLite.SQLiteException e)
				{
					
					// SQLite errors are rethrown as a plain Exception that carries only the
					// message.
					throw new System.Exception(e.Message);
				}
			
			}
		}

	}
}
