/*
 * Stores an outgoing SMS batch in the local SQLite store through SqlLiteHelper, and turns XML
 * strings into DataSets. SaveLocalSms passes receiver rows and extra typed numbers to one saver
 * and department rows to another. Each saver tags its rows with sendNo and a freshly made batch
 * GUID, and skips repeats by searching a comma-joined string of the values already saved. Savers
 * rethrow any failure to SaveLocalSms, which reports it as false plus errMsg. The list overload of
 * XmlToDataSet parses each string with the single-string overload and lines up the first column of
 * each result side by side in one table.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Data.SQLite;
using System.Collections.Generic;
using SmsBackgroundWorker.Common;

namespace OfflineMsgBackgroundWorker.Common
{

    public class XmlHelper
    {
        #region 把发送信息保存本地

        /// <summary>
        /// 把发送信息保存本地
        /// </summary>
        /// <param name="dsReceiver">收信人详细信息</param>
        /// <param name="dsDept">部门详细信息</param>
        /// <param name="sendNo">本次批次号</param>
        /// <param name="sendContent">短信内容</param>
        /// <param name="phoneStr">额外输入的手机号</param>
        /// <param name="emptyTelCount">为空的手机号量</param>
        /// <param name="repeatTelCount">重复的手机号量</param>
        public bool SaveLocalSms(DataSet dsReceiver, DataSet dsDept, string sendNo, string sendContent, string phoneStr, ref int emptyTelCount, ref int repeatTelCount, ref string errMsg)
        {
            // The counters are only ever incremented, so the caller must start them at zero; after
            // a failure they keep whatever counts were reached.
            try
            {
                //保存联系人信息
                if (dsReceiver.Tables.Count > 0 && dsReceiver.Tables["Receiver"] != null)
                {
                    // Receivers are read only from a table named "Receiver"; a DataSet without one
                    // goes straight on to departments.
                    SaveLocalSmsForUser(dsReceiver.Tables["Receiver"], sendNo, sendContent, phoneStr, ref emptyTelCount, ref repeatTelCount);
                }

                if (dsDept.Tables.Count > 0)
                {
                    // Only the first department table is used, whatever its name.
                    SaveLocalSmsForDept(dsDept.Tables[0], sendNo, sendContent);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The savers rethrow with the caught message as their own, so errMsg holds the
                // text of the first failure.
                errMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// 保存发送的短信联系人信息到本地
        /// </summary>
        private void SaveLocalSmsForUser(DataTable dtReceiver, string sendNo, string sendContent,
                 string phoneStr, ref int emptyTelCount, ref int repeatTelCount)
        {
            try
            {
                // One GUID serves the whole call, so receiver rows and typed numbers share a
                // batchNo; departments get a separate one.
                Guid sendBatch = Guid.NewGuid();
                string batchNo = sendBatch.ToString();
                string telPhoneNumber = "";
                string telExists = "";
                //把收件人都附上相同的sendNo;section存入数据库
                for (int i = 0; i < dtReceiver.Rows.Count; i++)
                {
                    // A number containing "+86" loses its first three characters, and any
                    // remaining "+" loses one more: "+8612345" becomes "12345", and "+4412345"
                    // becomes "4412345".
                    telPhoneNumber = dtReceiver.Rows[i]["CellPhoneNumber"].ToString().Contains("+86")
                        ? dtReceiver.Rows[i]["CellPhoneNumber"].ToString().Substring(3)
                        : dtReceiver.Rows[i]["CellPhoneNumber"].ToString();

                    telPhoneNumber = telPhoneNumber.Contains("+") ? telPhoneNumber.Substring(1) : telPhoneNumber;

                    //为空
                    if (telPhoneNumber == string.Empty)
                    {
                        emptyTelCount++;
                        continue;
                    }

                    //是否已存在
                    if ((telExists + ",").Contains("," + telPhoneNumber + ","))
                    {
                        repeatTelCount++;
                        continue;
                    }

                    //保存内容至本地数据库
                    SqlLiteHelper.AddSmsSend(sendNo, sendNo, sendContent, telPhoneNumber, dtReceiver.Rows[i]["Sip"].ToString().Substring(4), "", 0, batchNo, 1);

                    telExists = telExists + "," + telPhoneNumber;
                }
                //把收件人再附上相同的sendNo;section存入数据库
                string[] telphoneArrayStr = phoneStr.Split(new char[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string telphoneStr in telphoneArrayStr)
                {
                    if (!string.IsNullOrEmpty(telphoneStr))
                    {
                        //是否已存在
                        if ((telExists + ",").Contains("," + telphoneStr + ","))
                        {
                            repeatTelCount++;
                            continue;
                        }

                        //保存内容至本地数据库
                        SqlLiteHelper.AddSmsSend(sendNo, sendNo, sendContent, telphoneStr, "", "", 0, batchNo, 1);

                        telExists = telExists + "," + telphoneStr;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 保存部门信息到本地
        /// </summary>
        private void SaveLocalSmsForDept(DataTable dtDept, string sendNo, string sendContent)
        {
            try
            {
                string batchNo = Guid.NewGuid().ToString();
                string departId = "";
                string telExists = "";
                //把收件人都附上相同的sendNo存入数据库
                for (int i = 0; i < dtDept.Rows.Count; i++)
                {
                    // Repeated department ids are skipped without being counted.
                    departId = dtDept.Rows[i]["deptid"].ToString();
                    // Whole ids are compared, as for the numbers, so "1" is no repeat of "12".
                    if ((telExists + ",").Contains("," + departId + ",")) continue;
                    SqlLiteHelper.AddSmsSendForDept(sendNo, sendNo, sendContent, departId,
                              dtDept.Rows[i]["deptname"].ToString(), "", 0, batchNo, 1);
                    telExists = telExists + "," + departId;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);

            }
        }
        #endregion

        #region XML和Dataset的转换方法

        /// <summary>
        /// DTDs are prohibited and no resolver is set; any parse failure is swallowed, so the
        /// caller gets whatever the DataSet held at that point, often nothing, and cannot tell bad
        /// XML from empty XML.
        /// </summary>
        public DataSet XmlToDataSet(string xmlStr)
        {

            StringReader stream = null;
            XmlTextReader reader = null;


          
            DataSet ds = new DataSet();
            //Read xml
            try
            {
                stream = new StringReader(xmlStr);
                // Load xml with XmlTextReader
                reader = new XmlTextReader(stream);
                reader.DtdProcessing = DtdProcessing.Prohibit;
                reader.XmlResolver = null;
                ds.ReadXml(reader);
             
              
            }
            catch (Exception e)
            {
            }
            finally
            {

                if (reader != null)
                {
                    reader.Close();
                    stream.Close();
                    stream.Dispose();
                }

            }
            return ds;
        }

        /// <summary>
        /// 传入多个xml转换为Dataset
        /// </summary>
        /// <param name="lstXmlStr">xml列表</param>
        public DataSet XmlToDataSet(List<string> lstXmlStr)
        {
            // Each input's first table becomes one column named after that table, and row i of the
            // result holds the first cell of row i from every input: tables Name (A, B) and Sip
            // (x, y) give rows {A, x} and {B, y}.
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            DataTable dt1 = null;
            try
            {
                List<DataTable> lstDtUser = new List<DataTable>();
                //声明列
                foreach (var xmlStr in lstXmlStr)
                {
                    dt1 = XmlToDataSet(xmlStr).Tables[0];
                    lstDtUser.Add(dt1);
                    dt.Columns.Add(dt1.TableName);
                }
                //添加行
                foreach (var userInfo in lstDtUser)
                {
                    for (int i = 0; i < userInfo.Rows.Count; i++)
                    {
                        // Only the first table creates rows, so it fixes the row count; a later
                        // table with more rows, a repeated table name or an input that parses to
                        // no table throws, and the catch returns the DataSet before the merged
                        // table is added.
                        if (userInfo == lstDtUser[0])
                        {
                            dt.Rows.Add(dt.NewRow());
                        }
                        dt.Rows[i][userInfo.TableName] = userInfo.Rows[i][0];
                    }
                }
                //添加列值
                ds.Tables.Add(dt);
            }
            catch (Exception ex)
            {
                return ds;
            }
            return ds;

        }

        #endregion
    }
}
