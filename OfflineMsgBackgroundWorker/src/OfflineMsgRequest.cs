/*
 * Parses an offline-message payload and stores each message in the local SQLite history through
 * SqlLiteHelper. SaveOfflineMsg cuts out the span from the first "<Sender" to the last "</Sender>"
 * and consumes it one Sender element at a time. The opening tag's attributes become a one-row
 * table read for Sip and Name, and the element body is split into messages, each one a time and
 * content joined by "|" and ended by a fixed marker string. Every message is filed under a group
 * that ReturnGruopID finds or creates for the current user and that sender. It is inserted only if
 * the same sender, content and time are not already stored.
 */
using OfflineMsgBackgroundWorker.Common;
using SmsBackgroundWorker.Common;
using System;
using System.Data;
using System.Data.SQLite;
using System.Xml.Serialization;

namespace OfflineMsgBackgroundWorker
{
    public class OfflineMsgRequest
    {
        public void SaveOfflineMsg(string str)
        {
            try
            {
                string userDisplayName = LyncPlus.LyncCLRConnector.MyDisplayName;
                string userName = LyncPlus.LyncCLRConnector.User;
                XmlHelper xmlhelper = new XmlHelper();
                // Null or empty input fails at the first string operation below and ends in the
                // outer catch with nothing stored.
                if ((str ?? "") != "")
                {
                    str = "<OfflineMsg>" + str + "</OfflineMsg>";
                }
                SqlLiteHelper.CreateLocalHistoryDataTable();

                // One marker string is removed outright and "marker/" becomes the bare marker, so
                // every message end has the single form searched for below.
                str = str.Replace("AE7A0F03EE36499cA2DCFE9B9B3A92D2", "").Replace("F45F0CED69894fc3B6CB25B797950F29/", "F45F0CED69894fc3B6CB25B797950F29");
                // Keeps the text after the first "<Sender" up to the last "</Sender>", dropping
                // the wrapper and anything outside it; the next line puts those tags back.
                str = str.Substring(str.IndexOf("<Sender") + "<Sender".Length, str.LastIndexOf("</Sender>") - (str.IndexOf("<Sender") + "<Sender".Length));
                str = "<Sender" + str + "</Sender>";
                int i = 0;
                while (str.IndexOf("<Sender") > -1)
                {
                    // Takes everything up to the first ">", the opening tag's attributes, and
                    // closes it empty so the XML reader infers a "Sender" table from them: <Sender
                    // Sip="s" Name="n">body</Sender> gives <Sender Sip="s" Name="n"></Sender>.
                    string sender = str.Substring(str.IndexOf("<Sender") + "<Sender".Length, str.IndexOf(">") - (str.IndexOf("<Sender") + "<Sender".Length));
                    sender = "<Sender" + sender + "></Sender>";
                    DataSet dsSender = xmlhelper.XmlToDataSet(sender);
                    DataTable dtReceiver = new DataTable();
                    dtReceiver = dsSender.Tables["Sender"];
                    string userInput = str.Substring(str.IndexOf("<Sender") + "<Sender".Length, str.IndexOf("</Sender>") - (str.IndexOf("<Sender") + "<Sender".Length));
                    // str moves past this element before its body is split, so each outer pass
                    // consumes one Sender even if its messages fail.
                    str = str.Substring(str.IndexOf("</Sender>") + "</Sender>".Length);
                    userInput = userInput.Substring(userInput.IndexOf(">") + 1);
                    int j = 0;
                    // Each pass takes one message: a body starting "T|hi<marker>" gives date "T"
                    // and content "hi".
                    while (userInput.IndexOf("F45F0CED69894fc3B6CB25B797950F29") > -1)
                    {
                        try
                        {
                            string date = userInput.Substring(0, userInput.IndexOf("|"));
                            // DateTime.Parse uses the current culture; an unparsable
                            // timestamp skips this message only.
                            DateTime dttime = DateTime.Parse(date);
                            date = dttime.ToString("yyyy-MM-dd HH:mm:ss");

                            string Content = userInput.Substring(userInput.IndexOf("|") + 1, userInput.IndexOf("F45F0CED69894fc3B6CB25B797950F29") - userInput.IndexOf("|") - 1);
                            string groupid = string.Empty;


                            // The group key uses Sip as read, while the stored sender gets a
                            // "sip:" prefix.
                            groupid = ReturnGruopID(userName, dtReceiver.Rows[0]["Sip"].ToString(), userDisplayName, dtReceiver.Rows[0]["Name"].ToString());
                            if (!SqlLiteHelper.IsExistMsg("sip:" + dtReceiver.Rows[0]["Sip"].ToString(), Content, date))
                            {
                                SqlLiteHelper.InsertOfflineMsg(groupid, "sip:" + dtReceiver.Rows[0]["Sip"].ToString(), dtReceiver.Rows[0]["Name"].ToString(), Content, Content, "", dttime, 1);
                            }
                        }
                        catch (Exception)
                        {
                            // A message that cannot be read is skipped; the rest of the
                            // payload is still stored.
                        }
                        // Advancing sits outside the try, so a message that fails is still
                        // consumed and the loop cannot stall on it.
                        userInput = userInput.Substring(userInput.IndexOf("F45F0CED69894fc3B6CB25B797950F29") + "F45F0CED69894fc3B6CB25B797950F29".Length);
                        j++;
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Looks up the group for the key "|user|sender|" (user "u" and sender "s" give "|u|s|").
        /// When none exists, it creates one with a new GUID, the description "user name^sender
        /// name" and type 2. It returns an empty string when either id is null or empty.
        /// </summary>
        private string ReturnGruopID(string userid, string msgfrom, string username, string msgfromname)
        {
            string result = string.Empty;
            if ((userid ?? "") != "")
            {
                if ((msgfrom ?? "") != "")
                {
                    string userdata = "|" + userid + "|" + msgfrom + "|";                    
                    string description = username + "^" + msgfromname;
                    result = SqlLiteHelper.ReturnGroupid(userdata);             
                    if ((result ?? "") == "")
                    {//没有已存在的组
                        result = Guid.NewGuid().ToString();
                        SqlLiteHelper.InsertGroupInfo(result, userdata, description, 2);
                    }
                }
            }
            return result;
        }
    }
}
