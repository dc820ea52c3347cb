/*
 * Decides whether a newer application version is available for this machine and can fetch the
 * server's update manifest. DownAutoUpdateFile saves the file at UpdaterUrl into a local folder,
 * which gives CheckForUpdate the server XML it reads alongside the local XML. CheckForUpdate picks
 * the first version entry whose IP patterns match the local IP, compares its version with the
 * local one, and if the server version is higher returns the per-file details for the caller to
 * act on. Dispose and the finalizer share a flag so the cleanup body runs once.
 */
using System;
using System.Collections;
using System.Xml;
using System.Net;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using com.baidu.utilLibrary;

namespace AutoUpdate
{
    /// <summary>
    ///    自动更新封装类AppUpdater<br>
    ///    使用下列方法进行继承：<br>
    ///    AppUpdater appUpdater = new AppUpdater(); <br>
    ///    appUpdater.......
    /// </summary>
    public class AppUpdater : IDisposable
    {
        private string _updaterUrl; //下载升级文件Url
        private string _mainApp;    //要升级的主体程序的执行文件
        [DllImport("Kernel32")]
        private static extern bool CloseHandle(IntPtr handle); //定义资源关闭函数

        /// <summary>
        /// Must be set before DownAutoUpdateFile, which both probes and downloads from this
        /// address.
        /// </summary>
        public string UpdaterUrl
        {
            get { return _updaterUrl; }
            set { _updaterUrl = value; }
        }
        public string MainApp
        {
            get { return _mainApp; }
            set { _mainApp = value; }
        }

        private Component component = new Component();		//确定释放资源
        private bool disposed = false;		//定义释放资源是否成功标记
        private IntPtr handle;			//系统资源定义

        public AppUpdater()
        {
        }

        //打开文件处理，并释放资源
        public void Dispose()
        {
            // Passing true also disposes the managed Component; SuppressFinalize then keeps the
            // finalizer from repeating the cleanup.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The flag makes repeated calls harmless: only the first call disposes the component
            // and closes the handle.
            if (!this.disposed)
            {
                // Managed members are touched only on an explicit Dispose; during finalization
                // they may already be collected, so only the native handle is released.
                if (disposing)
                    component.Dispose();
                CloseHandle(handle);
                handle = IntPtr.Zero;
            }
            disposed = true;
        }

        ~AppUpdater()
        {
            Dispose(false);
        }

        //检查更新
        public bool CheckForUpdate(string serverXmlFile, string localXmlFile, out Hashtable updateFileList, out string location, out string serverVer)
        {
            try
            {
                // The out parameters are assigned first so every return path, including the early
                // false return, leaves them defined.
                updateFileList = new Hashtable();
                location = "";
                serverVer = "";
                if (!File.Exists(localXmlFile) || !File.Exists(serverXmlFile))
                {
                    return false;
                }
                string localip = IpUtil.getCurrentLocalIp();
                XmlFiles serverXml = new XmlFiles(serverXmlFile); //获取服务器上的配置文件
                XmlFiles localXml = new XmlFiles(localXmlFile); //获取本地的配置配置文件
                XmlNodeList UpdatenodeList = serverXml.GetNodeList("//UpdateVersions"); //获取服务器上升级版本列表
                //对服务器上的升级文件的版本信息一一进行分析
                XmlNodeList iPslist;
                string ip = "";
                XmlNodeList ServerXmlUpdateFilsList = null;
                for (int i = 0; i < UpdatenodeList.Count; i++)
                {
                    // Each UpdateVersions node is read by position: child 0 holds the IP patterns,
                    // child 1 the download folder and child 2 the file entries.
                    iPslist = UpdatenodeList.Item(i).ChildNodes.Item(0).ChildNodes;
                    for (int j = 0; j < iPslist.Count; j++)
                    {
                        ip = iPslist.Item(j).InnerText;
                        if (RegexUtil.isMatched(localip, ip))
                        {
                            serverVer = UpdatenodeList.Item(i).Attributes["Name"].Value.Trim();//服务器版本号
                            location = UpdatenodeList.Item(i).ChildNodes.Item(1).InnerText;//服务器上升级文件存放的文件夹
                            ServerXmlUpdateFilsList = UpdatenodeList.Item(i).ChildNodes.Item(2).ChildNodes;//包含文件的结点
                            // Setting i to Count also ends the outer loop, so the first matching
                            // version entry wins.
                            i = UpdatenodeList.Count;
                            break;
                        }
                    }
                }
                string localVer = localXml.GetNodeValue("//Version");//本地版本号
                // If no entry matched, serverVer is still empty, so "".Split gives one empty part
                // and int.Parse throws; the catch then returns false with null outputs.
                if (!CampareVersion(serverVer, localVer))
                {
                    return false;
                }

                for (int i = 0; i < ServerXmlUpdateFilsList.Count; i++)
                {
                    string filename = ServerXmlUpdateFilsList.Item(i).Attributes["Name"].Value.Trim();

                    string action="";
                    if (ServerXmlUpdateFilsList.Item(i).Attributes["Action"] != null && !ServerXmlUpdateFilsList.Item(i).Attributes["Action"].Value.Trim().Equals(""))
                    {
                        action = ServerXmlUpdateFilsList.Item(i).Attributes["Action"].Value.Trim();
                    }
                    else {
                        action = "";
                    }

                    string md5 = "";
                    if (ServerXmlUpdateFilsList.Item(i).Attributes["MD5"] != null && !ServerXmlUpdateFilsList.Item(i).Attributes["MD5"].Value.Trim().Equals(""))
                    {
                        md5 = ServerXmlUpdateFilsList.Item(i).Attributes["MD5"].Value.Trim();
                    }
                    else {
                        md5 = "";
                    }

                    // Size is required: an entry without it raises an exception that the catch
                    // turns into a false result.
                    string filesize = ServerXmlUpdateFilsList.Item(i).Attributes["Size"].Value.Trim();

                    // Layout per file: 0 name, 1 server version, 2 action, 3 folder, 4 MD5, 5
                    // size; absent or blank optional attributes become empty strings.
                    string[] fileinfo = new string[6];
                    fileinfo[0] = filename;
                    fileinfo[1] = serverVer;
                    fileinfo[2] = action;
                    fileinfo[4] = md5;
                    fileinfo[5] = filesize;
                    if (ServerXmlUpdateFilsList.Item(i).Attributes["Folder"] != null && !ServerXmlUpdateFilsList.Item(i).Attributes["Folder"].Value.Trim().Equals(""))
                    {
                        fileinfo[3] = ServerXmlUpdateFilsList.Item(i).Attributes["Folder"].Value.Trim();
                    }
                    else {
                        fileinfo[3] = "";
                    }
                    // Keys are the entry positions 0 to n-1, so callers can walk the table in
                    // manifest order.
                    updateFileList.Add(i, fileinfo);
                }
                return true;
            }
            catch
            {
                // Any exception, such as a missing attribute or an unparsable version, nulls the
                // outputs rather than leaving partial results.
                updateFileList = null;
                location = null;
                serverVer = null;
                return false;
            }
        }

        //从net上下载更新文件
        public void DownAutoUpdateFile(string downpath, string serverConfigFile)
        {
            if (!Directory.Exists(downpath))
                Directory.CreateDirectory(downpath);
            // The saved file is named serverConfigFile inside downpath, whatever name the file has
            // at UpdaterUrl.
            string filePath = downpath + "/" + serverConfigFile;
            WebRequest webRequest = WebRequest.Create(UpdaterUrl);
            using (WebResponse webResponse = webRequest.GetResponse())
            {
                // The first request only probes the response and the file is fetched by a second
                // request; a zero or unknown (-1) ContentLength skips the download and leaves any
                // existing file in place.
                if (webResponse.ContentLength > 0)
                {
                    WebClient wc = new WebClient();
                    wc.DownloadFile(UpdaterUrl, filePath);
                }
            }
        }
        /// <summary>
        /// 比较版本是否更新
        /// </summary>
        private bool CampareVersion(string server, string local)
        {
            // Compared number by number, so 1.10 is newer than 1.9 and 1.2.3 newer than 1.2.
            string[] serv = server.Split('.');
            string[] loca = local.Split('.');
            for (int i = 0; i < Math.Max(serv.Length, loca.Length); i++)
            {
                // Missing trailing parts count as zero, so "2.0" against "2" compares equal and
                // yields false; a non-numeric part throws FormatException.
                int s = i < serv.Length ? int.Parse(serv[i]) : 0;
                int l = i < loca.Length ? int.Parse(loca[i]) : 0;
                if (s != l)
                    return s > l;
            }
            return false;
        }
    }
}
