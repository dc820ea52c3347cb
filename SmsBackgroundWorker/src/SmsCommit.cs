/*
 * Pushes locally queued SMS records to a remote SMS web service and marks them as sent in the
 * local SQLite store. SendSms reads unsent person-addressed rows through SqlLiteHelper, submits
 * them as one table, and then marks their batches sent. It then reads unsent department rows,
 * turns each batch into one XML message, submits those messages and marks those batches sent. Each
 * submit-and-mark pair runs inside a TransactionScope.
 */
using System;
using System.Collections.Generic;
using SmsBackgroundWorker.Common;
using System.Data;
using System.Text;
using System.Security;
using System.Web.Services;
using System.Transactions;
using SmsBackgroundWorker.SMS;

namespace SmsBackgroundWorker
{
    public class SmsCommit
    {
        /// <summary>
        /// Working tables and the proxy are kept in instance fields and reused on the next call.
        /// </summary>
        DataTable dtSmsList;
        DataTable dtSmsDeptListTmp;
        DataTable dtSmsDeptList;
        SendSMSSvc smsSendSvc;
        string strDeptIdList = "";
        StringBuilder xmlValueStr = new StringBuilder();

        /// <summary>
        /// 发送短信到服务器
        /// </summary>
        public string SendSms(string webSvcUrl)
        {
            try
            {
                // The proxy is created once per instance. Only its Url is reset on each call.
                if (smsSendSvc == null)
                {
                    smsSendSvc = new SendSMSSvc();
                }

                smsSendSvc.Url = webSvcUrl.Split('|')[1];

                //确认需发送短信列表
                dtSmsList = SqlLiteHelper.GetSmsList(0).Tables[0];
                // Complete is reached only when both the submit and the local update return
                // without an exception.
                using (TransactionScope ts = new TransactionScope())
                {
                    //提交待发送短信到service
                    smsSendSvc.AddSMSSendList(dtSmsList);

                    //更新本地待发送短信列表
                    SqlLiteHelper.UpdateSmsSend(dtSmsList);

                    ts.Complete();
                }

                //确认需发送部门短信列表
                dtSmsDeptListTmp = SqlLiteHelper.GetSmsDeptList(0).Tables[0];
                // The department pass runs only when there are unsent department rows.
                if (dtSmsDeptListTmp.Rows.Count > 0)
                {
                    #region 组装短信
                    strDeptIdList = "";

                    dtSmsDeptList = new DataTable("ToBePresented");
                    dtSmsDeptList.Columns.AddRange(new DataColumn[]{
                    new DataColumn("ID"),
                    new DataColumn("XMLValue"),
                    new DataColumn("Type"),
                    new DataColumn("Remark"),
                    new DataColumn("Spare1"),
                    new DataColumn("Spare2"),
                });

                    // One message goes out per send batch (TaskGroupTag): it lists every
                    // ReceiveDeptNo of that batch, with the batch's sender, content and tag.
                    List<string> taskGroupTags = new List<string>();
                    // Worked example: rows (T1, dept 10), (T1, dept 20) and (T2, dept 30) produce
                    // two messages, T1 with "10,20" and T2 with "30". Sender and content come from
                    // the first row seen for each tag.
                    foreach (DataRow first in dtSmsDeptListTmp.Rows)
                    {
                        string tag = first["TaskGroupTag"].ToString();
                        if (taskGroupTags.Contains(tag))
                            continue;
                        taskGroupTags.Add(tag);

                        strDeptIdList = "";
                        foreach (DataRow dr in dtSmsDeptListTmp.Rows)
                        {
                            if (dr["TaskGroupTag"].ToString() == tag)
                                strDeptIdList += dr["ReceiveDeptNo"] + ",";
                        }
                        // Drops the trailing comma. The outer row always matches its own tag, so
                        // the string holds at least one id and a comma.
                        strDeptIdList = strDeptIdList.Substring(0, strDeptIdList.Length - 1);

                        //XML文本; values are escaped, so "&" or "<" in a content stays text
                        xmlValueStr = new StringBuilder();
                        xmlValueStr.Append("<smsfordept><deptid>");
                        xmlValueStr.Append(SecurityElement.Escape(strDeptIdList));
                        xmlValueStr.Append("</deptid><sendno>");
                        xmlValueStr.Append(SecurityElement.Escape(first["SendNo"].ToString()));
                        xmlValueStr.Append("</sendno><sendname>");
                        xmlValueStr.Append(SecurityElement.Escape(first["SendName"].ToString()));
                        xmlValueStr.Append("</sendname><sendcontent>");
                        xmlValueStr.Append(SecurityElement.Escape(first["SendContent"].ToString()));
                        xmlValueStr.Append("</sendcontent><taskgrouptag>");
                        xmlValueStr.Append(SecurityElement.Escape(tag));
                        xmlValueStr.Append("</taskgrouptag>");
                        xmlValueStr.Append("</smsfordept>");

                        // ID and the remark columns are left empty, and Type is 1.
                        dtSmsDeptList.Rows.Add(new object[]{
                        "",
                        xmlValueStr,
                        1,
                        "", "","",
                    });
                    }
                    #endregion

                    using (TransactionScope ts = new TransactionScope())
                    {
                        //提交待发送部门短信到service
                        smsSendSvc.AddSMSSendDeptList(dtSmsDeptList);

                        //更新本地待发送短信列表
                        SqlLiteHelper.UpdateSmsSendForDept(dtSmsDeptListTmp);

                        ts.Complete();
                    }
                }
                
                // An empty string means both passes finished without an exception.
                return "";
            }
            catch (Exception ex)
            {
                // Any exception, including a null result from the list reads, ends the call with
                // "Err" and no other detail.
                return "Err";
            }
        }

    }
}
