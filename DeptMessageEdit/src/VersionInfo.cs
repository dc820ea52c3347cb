/*
 * A user control that shows a version-notes web page and passes it the installed version number.
 * The constructor reads the version from an XML file beside the executable, derives the page
 * address from the configured broadcast URL and navigates the browser. When loading completes, a
 * handler hands the stored version to a script function in the page.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using LyncPlus;
namespace DeptMessageEdit
{
    public class VersionInfo:LyncMainUICtrl
    {
        private System.ComponentModel.IContainer components = null;
        private WebBrowser WebVersion;
        public string strVersion = string.Empty;
        public VersionInfo()
        {
            InitializeComponent();
            // Any failure here, such as a missing file, a missing node or a URL without a slash,
            // is swallowed, which leaves the browser blank and strVersion possibly empty.
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(Application.StartupPath + "/UpdateList.xml");
                strVersion = xDoc.SelectSingleNode("//AutoUpdater/Application/Version").InnerText;

                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(Application.StartupPath + "/communicator.exe.tangram");
                xml.LoadXml(LyncCLRConnector.ConfigXML);

                string url = string.Empty;
                url = xml.SelectSingleNode("//configuration/BroadCastUrl").InnerText;
                // Keeps everything up to the last slash and appends the page name, so the page is
                // expected in the same folder as the broadcast address.
                url = url.Substring(0, url.LastIndexOf("/")) + "/VersionInfo.htm";

                this.WebVersion.Url = new Uri(url, UriKind.Absolute);
                this.WebVersion.ObjectForScripting = this;
            }
            catch (Exception)
            { }
        }

        private void WebVersion_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser wb = (WebBrowser)sender;
            object[] args = new object[1];
            args[0] = strVersion.ToString();
            // Hands the version read in the constructor to the page's SetVersion script function.
            wb.Document.InvokeScript("SetVersion", args);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.WebVersion = new WebBrowser();
            this.SuspendLayout();
            // 
            // WebVersion
            // 
            this.WebVersion.Dock = DockStyle.Fill;
            this.WebVersion.Location = new System.Drawing.Point(0, 0);
            this.WebVersion.MinimumSize = new System.Drawing.Size(20, 20);
            this.WebVersion.Name = "WebVersion";
            this.WebVersion.ScrollBarsEnabled = false;
            this.WebVersion.Size = new System.Drawing.Size(378, 369);
            this.WebVersion.TabIndex = 0;
            this.WebVersion.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(this.WebVersion_DocumentCompleted);
            // 
            // VersionInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.WebVersion);
            this.Name = "VersionInfo";
            this.Size = new System.Drawing.Size(378, 369);
            this.ResumeLayout(false);
        }
    }
}
