/*
 * Uploads a local file to a server over HTTP POST and keeps the server's reply as a path. FileType
 * picks between two sets of settings: 0 uses the file server's address, upload page and path slot,
 * and any other value uses the photo ones; the address and page strings are read from the native
 * proxy each time. UpLoadFile starts UpLoad on a thread-pool thread and returns at once. UpLoad
 * then calls BuildRequestPOST and ReadFile, and calls BuildResultString on an OK reply; these
 * share the request through a thread-static field. The reply lands in FilePathAtServer, and
 * Fire_OnHasComplete lets callers raise OnHasComplete with a finished path.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace TangramCLR
{
    public partial class TangramFileService:IDisposable
    {
        /// <summary>
        /// 0 selects the file-server settings and path slot, and any other value selects the photo
        /// ones. It is read on each property access, so changing it while an upload runs changes
        /// which slot that upload writes its result into.
        /// </summary>
        private int m_nType;
        private IntPtr m_nHandle;
        /// <summary>
        /// Server path from the last upload made with FileType 0. It is empty until one finishes
        /// and null after a failed one.
        /// </summary>
        private string m_strFilePathAtServer;
        /// <summary>
        /// The same, for uploads made with any nonzero FileType.
        /// </summary>
        private string m_strPhotoFilePathAtServer;
        private string m_strSips;
        // One request for each pool thread, so two uploads running at once do not share one.
        [ThreadStatic]
        private static HttpWebRequest httpWebRequest;

        ////////////////////////////////////////
        // delegate
        // This delegate enables asynchronous execution of UpLoad.
        private delegate string UpLoadHandle(string filePathAtClient, string userID);
        

        ////////////////////////////////////////
        public TangramFileService()
        {

            // Starts with type 0 and empty paths, so FilePathAtServer and UpLoadFile return empty
            // until an upload stores a result.
            m_nType = 0;
            this.m_strSips = "";
            this.m_strFilePathAtServer = "";
            this.m_strPhotoFilePathAtServer = "";
        }
       
        #region Properties

        /// <summary>
        /// hostwnd
        /// </summary>
        public IntPtr HostWnd
        {
            set { m_nHandle = value; }
        }
        public string DownLoadPage
        {
            get
            {
                return "";
            }
            set
            {
            }
        }
        public int FileType
        {
            get
            {
                return m_nType;
            }
            set
            {
                m_nType= value;
            }
        }
        public string SavefileAtClientPath
        {
            get
            {
                return "";
            }
            set
            {
            }
        }
        public string Sips
        {
            get
            {

                return m_strSips;
            }
            set { m_strSips = value; }
        }
        public string ErrorMessage
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        
        /// <summary>
        /// Reads and writes whichever slot FileType selects at the moment of the call; the other
        /// slot keeps its value.
        /// </summary>
        public string FilePathAtServer
        {
            get
            {
                if (m_nType == 0)
                {
                    return m_strFilePathAtServer;
                }
                else
                {
                    return m_strPhotoFilePathAtServer;
                }
            }
            set
            {
                if (m_nType == 0)
                {
                    m_strFilePathAtServer = value;

                }
                else
                {
                    m_strPhotoFilePathAtServer = value;
                }
            }
        }
        /// <summary>
        /// Converted from the native proxy's UTF-16 string on every access, so the value follows
        /// whatever the proxy holds at that moment.
        /// </summary>
        unsafe public string ServerAddress
        {
            get
            {
                if (m_nType == 0)
                {
                    return Marshal.PtrToStringUni(NativeGlobals.g_pTangramCLRProxy->dwTangramFile_SearAddress);
                }
                else
                {
                    return Marshal.PtrToStringUni(NativeGlobals.g_pTangramCLRProxy->dwTangramPhoto_ServerAddress);
                }
            }
        }
        /// <summary>
        /// Uses the same type selection as ServerAddress. BuildRequestPOST appends this page
        /// directly after the address, with no separator added between them.
        /// </summary>
        unsafe public string UpLoadPage
        {
            get
            {
                if (m_nType == 0)
                {
                    return Marshal.PtrToStringUni(NativeGlobals.g_pTangramCLRProxy->dwTangramFile_UpLoadPage);
                }
                else
                {
                    return Marshal.PtrToStringUni(NativeGlobals.g_pTangramCLRProxy->dwTangramPhoto_UpLoadPage);
                }
            }
        }
       
        #endregion

        #region Methods
       
        

        /// <summary>
        /// Starts UpLoad on a thread-pool thread through the delegate's BeginInvoke and does not
        /// wait for it. The returned string is the slot's value at call time, which is the result
        /// of an earlier upload (or empty), not of this one; the new result appears later in
        /// FilePathAtServer. CallBack is passed as the completion callback, with null state.
        /// </summary>
        public string UpLoadFile(string filePathAtClient, string userID)
        {
            UpLoadHandle handle = new UpLoadHandle(UpLoad);

            handle.BeginInvoke(filePathAtClient, userID, new AsyncCallback(CallBack), null);
            if (m_nType == 0)
            {
                return m_strFilePathAtServer;
            }
            else
            {
                return m_strPhotoFilePathAtServer;
            }
            
        }
        private void SetErrorMessage(Exception exc, string errMessage)
        {
            // For example, errMessage "A" and an exception message "B" give "A,B".
            string strMessage = string.Format("{0},{1}",errMessage,exc.Message);
        }
        private void SetErrorMessage(string errMessage)
        {
        }
        private void UpLoadClientConfigXML()
        {
        }
        private unsafe void BuildRequestPOST(string filePathAtClient, string userID)
        {
            // fileName[1] is the text between the first and second dot. For example, "a.png" gives
            // "image/png" and "a.tar.gz" gives "image/tar". A name without a dot throws
            // IndexOutOfRangeException, which UpLoad catches.
            string[] fileName = Path.GetFileName(filePathAtClient).Split(new char[] { '.' });
            string contentType = string.Format("image/{0}",fileName[1]);
            string tempUri;
            if (m_nType == 0)
            {
                // URI is server address + upload page + query with the file name and user ID,
                // each escaped for the query string.
                tempUri = string.Format("{0}{1}?UpLoad={2}&ID={3}",
                    Marshal.PtrToStringUni(NativeGlobals.g_pTangramCLRProxy->dwTangramFile_SearAddress),
                    Marshal.PtrToStringUni(NativeGlobals.g_pTangramCLRProxy->dwTangramFile_UpLoadPage),
                    Uri.EscapeDataString(Path.GetFileName(filePathAtClient)),
                    Uri.EscapeDataString(userID));
            }
            else
            {
                tempUri = string.Format("{0}{1}?UpLoad={2}&ID={3}",
                    Marshal.PtrToStringUni(NativeGlobals.g_pTangramCLRProxy->dwTangramPhoto_ServerAddress),
                    Marshal.PtrToStringUni(NativeGlobals.g_pTangramCLRProxy->dwTangramPhoto_UpLoadPage),
                    Uri.EscapeDataString(Path.GetFileName(filePathAtClient)),
                    Uri.EscapeDataString(userID)); 
            }

            // Kept in a field because ReadFile and UpLoad use the request after this returns, on
            // this same thread.
            httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(tempUri));
            httpWebRequest.ContentType = contentType;
            httpWebRequest.Method = "POST";
            // Sends the current Windows user's credentials if the server asks for authentication.
            httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
            // The timeout is 120000 ms, or two minutes, and covers GetRequestStream and
            // GetResponse. A slower server raises a WebException, which UpLoad catches.
            httpWebRequest.Timeout = 120000;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="httpWebResponse"></param>
        /// <returns></returns>
        private string BuildResultString(HttpWebResponse httpWebResponse)
        {
            // Copies the whole response body into memory and decodes it as UTF-8. It returns null
            // if reading or decoding throws, and both streams are closed either way.
            byte[] receiveBuffer;
            receiveBuffer = null;
            MemoryStream memoryStreamReceivedData = null;
            Stream responseStream = null;
            int howManyBytesWeRead;
            string resultString = null;
            try
            {
                responseStream = httpWebResponse.GetResponseStream();

                memoryStreamReceivedData = new MemoryStream();
                receiveBuffer = new byte[9000];
                // Read returns 0 only at the end of the stream, so the loop ends there. A
                // 20000-byte body could arrive as 9000, 9000 and 2000 bytes, or in smaller pieces,
                // since Read may return fewer bytes than asked.
                howManyBytesWeRead = responseStream.Read(receiveBuffer, 0, receiveBuffer.Length);
                while (howManyBytesWeRead > 0)
                {
                    memoryStreamReceivedData.Write(receiveBuffer, 0, howManyBytesWeRead);
                    howManyBytesWeRead = responseStream.Read(receiveBuffer, 0, receiveBuffer.Length);
                }
                byte[] reAry = memoryStreamReceivedData.ToArray();
                resultString = Encoding.UTF8.GetString(reAry);

            }
            catch (Exception ex)
            {
                SetErrorMessage(ex, "解析返回数据出错！");
            }
            finally
            {
                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (memoryStreamReceivedData != null)
                {
                    memoryStreamReceivedData.Close();
                }
            }
            return resultString;
        }
        /// <summary>
        ///send-file-Method 2 
        /// </summary>
        private void ReadFile(string filePathAtClient)
        {
            // Sends the whole file as the request body in one write, using the request that
            // BuildRequestPOST just stored for this thread. The file is held in memory at full
            // size.
            byte[] bufferByte;
            Stream stream = null;
            FileStream fs = null;
            try
            {
                fs = new FileStream(filePathAtClient, FileMode.Open, FileAccess.Read);
                bufferByte = new byte[(int)fs.Length];
                fs.Read(bufferByte, 0, bufferByte.Length);
                // GetRequestStream comes after BuildRequestPOST has set the method and content
                // type, which cannot change afterwards. Closing the stream in finally completes
                // the body before UpLoad calls GetResponse.
                stream = httpWebRequest.GetRequestStream();
                stream.Write(bufferByte, 0, bufferByte.Length);
            }
            catch (Exception e)
            {
                SetErrorMessage(e, "文件传输出错！");
                // No request goes out without the file's body: UpLoad stores null instead.
                throw;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }
        
        /// <summary>
        ///异步upload调用的功能函数，真正完成upload
        /// </summary>
        /// <param name="filePathAtClient"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        private string UpLoad(string filePathAtClient,string userID)
        {
            // Runs on the pool thread: build the request, send the body, then store the response
            // text as the server path for the current type. Exceptions are caught here and store
            // null, as a status other than OK does, so a failed upload is not read as a success.
            HttpWebResponse httpWebResponse;
            string result = null;
            httpWebResponse = null;
            try
            {
                BuildRequestPOST(filePathAtClient, userID);
                ReadFile(filePathAtClient);
                // HttpWebRequest throws WebException for error statuses of 400 and up. This check
                // therefore only sees other codes, such as 201 or 204, and these store null just
                // as a failure does.
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpWebResponse == null || httpWebResponse.StatusCode != HttpStatusCode.OK)
                {
                    this.FilePathAtServer = result;
                }
                else
                {
                    this.FilePathAtServer = this.BuildResultString(httpWebResponse);
                }
            }
            catch (WebException localWebException)
            {
                SetErrorMessage(localWebException, "返回数据出错！");
                this.FilePathAtServer = result;
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
                
            }
            catch (Exception ew)
            {
                SetErrorMessage(ew, "返回数据出错！");
                this.FilePathAtServer = result;
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }
            }
            finally
            {
                // Closes the response on every path, including success after BuildResultString has
                // read its body.
                if (httpWebResponse != null)
                {
                    httpWebResponse.Close();
                }

            }
            
            // This is the delegate's return value, read from the slot that FileType selects at
            // this point.
            if (m_nType == 0)
            {
                return m_strFilePathAtServer;
            }
            else
            {
                return m_strPhotoFilePathAtServer;
            }
        }

       

        #endregion
        #region Events
        /// <summary>
        /// Signature for OnHasComplete handlers, which are called with the string passed to
        /// raise_OnHasComplete or Fire_OnHasComplete.
        /// </summary>
        public delegate void HasCompleteHandle(string filePath);


        public event HasCompleteHandle OnHasComplete;
        protected void raise_OnHasComplete(string value0)
        {
           
            // Copying the event to a local first means that a handler removed on another thread
            // between the null check and the call cannot make the call hit null.
            HasCompleteHandle hasCompleteHandle = OnHasComplete;
            if (hasCompleteHandle != null)
            {
                hasCompleteHandle(value0);
            }

        }
        /// <summary>
        /// Public counterpart of raise_OnHasComplete, with the same copy-then-check steps, for code
        /// outside the class.
        /// </summary>
        public void Fire_OnHasComplete(string filePath)
        {
            HasCompleteHandle handle1 = OnHasComplete;
            if (handle1 != null)
            {
                handle1(filePath);
            }
        }

        public delegate void UCApplicationExit();
        public event UCApplicationExit OnUCApplicationExit;
        /// <summary>
        /// Raises OnUCApplicationExit with the same copy-then-check steps as raise_OnHasComplete.
        /// </summary>
        protected void raise_OnUCApplicationExit()
        {
            UCApplicationExit handle1 = OnUCApplicationExit;
            if (handle1 != null)
            {
                handle1();
            }
        }

        #endregion
        #region IDisposable
        /// <summary>
        /// Does nothing in either mode; Dispose() still suppresses finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
