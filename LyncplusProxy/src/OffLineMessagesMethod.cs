/*
 * Wraps a set of remote offline-message operations. Each method packs its arguments into an array
 * in the positional order the remote operation expects, sends them through a new WebServiceHelper
 * to the given service URL under a fixed operation name, and casts the returned object to DataSet,
 * int or bool. No state is kept between calls, so the methods can be called in any order. Only
 * WebServiceIsConnection catches failures; the others let exceptions from the call or from the
 * cast reach the caller.
 */
using System;
using System.Data;

namespace LyncplusProxy
{
    class OffLineMessagesMethod
    {
        /// <summary>
        /// Its signature matches GetOffLineMessagesForReviceName, so that static method can be
        /// bound to this delegate and invoked through it.
        /// </summary>
        public delegate DataSet GetOfflineMessagesForReviceNameDelete(string serviceUrl, string sid, string revicesid);//getoffilemessage的清除参数，用于跨线程
        /// <summary>
        /// Unlike the other methods this one is an instance method, so the caller needs an
        /// OffLineMessagesMethod object to use it.
        /// </summary>
        public DataSet GetOffLineMessagesCount(string serviceUrl, string sid)
        {
            WebServiceHelper WebService = new WebServiceHelper();
            object[] ParaArra = new object[1] { sid };
            DataSet resultds = (DataSet)WebService.InvokeWebService(serviceUrl, "GetOffLineCount", ParaArra);
            return resultds;
        }

        public static DataSet GetOffLineMessagesForReviceName(string serviceUrl, string sid, string revicesid)
        {
            WebServiceHelper WebService = new WebServiceHelper();
            object[] ParaArra = new object[2] { sid, revicesid };
            DataSet resultds = (DataSet)WebService.InvokeWebService(serviceUrl, "GetOffLineMsgForReviceName", ParaArra);
            return resultds;
        }

        /// <summary>
        /// 更新接受离线消息为已读状态
        /// </summary>
        /// <param name="serviceUrl"></param>
        /// <param name="sids"></param>
        /// <returns></returns>
        public static int UpdateOffLineMessageIsRead(string serviceUrl, DataSet sids)
        {
            WebServiceHelper WebService = new WebServiceHelper();
            // The DataSet is passed as the argument itself rather than inside an object array. The
            // result is unboxed to int, so a null or non-int result throws here.
            int result = (int)WebService.InvokeWebService(serviceUrl, "UpdateOffLineMessage", sids);
            return result;
        }

        /// <summary>
        /// 插入离线消息
        /// </summary>
        /// <param name="serviceUrl"></param>
        /// <param name="msgform"></param>
        /// <param name="msgto"></param>
        /// <param name="message"></param>
        /// <param name="suboject"></param>
        /// <param name="recivetime"></param>
        /// <param name="msgformName"></param>
        /// <returns></returns>
        public static int AddOffLineMessages(string serviceUrl, string msgform, string msgto, string message, string suboject, DateTime recivetime,string msgformName)
        {
            WebServiceHelper WebService = new WebServiceHelper();
            // The order of this array is the parameter order of the remote operation, so
            // reordering it would send the values to the wrong parameters.
            object[] ParaArra = new object[6] { msgform, msgto, message, suboject, recivetime, msgformName  };
            int result = (int)WebService.InvokeWebService(serviceUrl, "AddOffLineMessage", ParaArra);

            return result;
        }

        public static bool WebServiceIsConnection(string weburl)
        {
            try
            {
                WebServiceHelper WebService = new WebServiceHelper();
                // Unboxing a null result to bool throws, which the catch below turns into false,
                // just like any failure of the call itself.
                bool result = (bool)WebService.InvokeWebServiceIsConnection(weburl, "Isconnection");
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
