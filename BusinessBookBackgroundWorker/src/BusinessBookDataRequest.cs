/*
 * Fetches contact-tree data from a configured web address and returns it as text. GetConByDeptID
 * reads the base URL and contact limit from configuration XML, sends part of the caller's
 * pipe-separated input to TreNode.aspx as RightOrgId, and returns the reply with a method-name
 * prefix. Any exception, or a reply without <RightData>, gives an empty string.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;
using BusinessBook;
using LyncPlus;


namespace BusinessBookBackgroundWorker
{
    /// <summary>
    /// 输入搜索命令条件，从web端返回XML格式内容
    /// </summary>    
    public class BusinessBookDataRequest
    {        
        public BookCtrTree bookCtr;

        public BusinessBookDataRequest()
	    {
	    }

        public BusinessBook.BookCtrTree BookCtr
        {
            get { return bookCtr; }
            set { bookCtr = value; }
        }


        /// <summary>
        /// 通过部门ID及附属ID获取数据
        /// </summary>
        /// <param name="strData">部门ID|附属公司ID|数量</param>
        /// <returns></returns>
        public string GetConByDeptID(string strData)
        {
            string returnResult = string.Empty;
            try
            {
                string strReturn = string.Empty;            
                strReturn = strData;
                System.Xml.XmlDocument xmlApp = new System.Xml.XmlDocument();
                // Load throws if this file is absent, which lands in the catch. Otherwise its
                // content is replaced by LyncCLRConnector.ConfigXML on the next line, so the
                // lookups below read only that string.
                xmlApp.Load(Application.StartupPath + "/communicator.exe.tangram");
                xmlApp.LoadXml(LyncPlus.LyncCLRConnector.ConfigXML);


                string webBookTreeUrl = string.Empty;
                // A missing node makes SelectSingleNode return null, so InnerText throws and the
                // method returns an empty string.
                webBookTreeUrl = xmlApp.SelectSingleNode("//configuration/BookTreeWebUrl").InnerText;


                string maxContactCount = string.Empty;
                maxContactCount = xmlApp.SelectSingleNode("//configuration/MaxContactCount").InnerText;

                // Keeps everything after the first pipe: "12|34|50" becomes "34|50". With no pipe,
                // IndexOf gives -1, so the start index is 0 and the whole string is kept.
                strReturn = strReturn.Substring(strReturn.IndexOf("|") + 1);

                string strLoadWebUrl = string.Format(webBookTreeUrl + "/TreNode.aspx?RightOrgId=" + strReturn + "&count=" + maxContactCount + "");

                Uri url = new Uri(strLoadWebUrl);
                WebRequest webRequest = WebRequest.Create(url);
                WebResponse webResponse = webRequest.GetResponse();
                Stream sm = webResponse.GetResponseStream();
                // UTF-8 is the default, but the true flag lets a byte order mark in the stream
                // choose the encoding.
                StreamReader sr = new StreamReader(sm, System.Text.Encoding.UTF8, true);
                string dataResult = sr.ReadToEnd();

                if ((dataResult ?? "") != "" && dataResult.IndexOf("<RightData>") > -1)
                {
                    dataResult = "GetConByDeptID-Method|" + dataResult;
                    returnResult=dataResult;
                }
            
                Encoding encode = sr.CurrentEncoding;
                sr.Close();
                sm.Close();
                webResponse.Close();
            }
            catch (Exception)
            {
            }
            // An empty string stands for both a caught error and a reply without <RightData>.
            return returnResult;
        }
    }
}
