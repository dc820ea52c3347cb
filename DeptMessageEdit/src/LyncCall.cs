/*
 * Starts a Lync audio conversation with users taken from an XML-like string. AddLyncCall pulls the
 * text of each <User> element by plain string search and collects the results as invitees. It then
 * passes that list to the Lync Automation API with an empty settings dictionary. The menu hook
 * does nothing and returns 0.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DeptMessageEdit;
using LyncPlus;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Extensibility;

namespace DeptMessageEdit
{
    public class LyncCall : LyncActionMenuObj
    {
        public LyncCall() { }

        public override int OnMenuActionNotify(TreeNode pNode, string strTag, string strXMLData)
        {
            return 0;
        }
        /// <summary>
        /// 音频
        /// </summary>
        /// <param name="strXMLData"></param>
        public void AddLyncCall(string strXMLData)
        {
            Automation automation = LyncClient.GetAutomation();
            Dictionary<AutomationModalitySettings, object> settings = new Dictionary<AutomationModalitySettings, object>();
            List<string> inviteeList = new List<string>();
            int count = 0;
            // Each pass cuts the string just past the first </User>, so the loop ends when no
            // <User> is left. For example, "<User>a</User><User>b</User>" yields a, then b. Input
            // with no tags leaves the invitee list empty.
            while (strXMLData.IndexOf("<User>") > -1)
            {
                string user = strXMLData.Substring(strXMLData.IndexOf("<User>") + "<User>".Length, strXMLData.IndexOf("</User>") - strXMLData.IndexOf("<User>") - "<User>".Length);
                inviteeList.Add(user);
                strXMLData = strXMLData.Substring(strXMLData.IndexOf("</User>") + "</User>".Length);
                count++;
            }
            try
            {
                //<summary>
                //Starts a conversation with the specified target contact
                //</summary>
                automation.BeginStartConversation(AutomationModalities.Audio, inviteeList, settings, null, null);
            }
            catch (Exception)
            {
            }



        }
    }
}
