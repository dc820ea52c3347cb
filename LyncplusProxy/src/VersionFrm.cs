/*
 * Fills an about dialog with title, version, description, contact and update-link text from XML
 * configuration, and opens the configured update address when the link is clicked. The constructor
 * and the link handler each build their own configuration document rather than sharing one.
 * Closing by the button or by the user disposes the form.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using LyncPlus;

namespace LyncplusProxy
{
    public partial class VersionFrm : Form
    {

        public VersionFrm()
        {
            InitializeComponent();
            try
            {
                System.Xml.XmlDocument loadDoc = new XmlDocument();
                loadDoc.XmlResolver = null;
                // UpdateList.xml supplies the application's version number; if this load or the
                // configuration load fails, the outer catch leaves every label as the designer
                // left it.
                loadDoc.Load(Application.StartupPath + "/UpdateList.xml");
                System.Xml.XmlDocument cfgDoc = new XmlDocument();
                cfgDoc.XmlResolver = null;
                cfgDoc.Load(Application.StartupPath + "/communicator.exe.tangram");
                // LoadXml replaces the content read from the file, so every About node below is
                // looked up in LyncCLRConnector.ConfigXML.
                cfgDoc.LoadXml(LyncCLRConnector.ConfigXML);
                this.Text = cfgDoc.SelectSingleNode("//configuration/About/Title").InnerText;
                try
                {
                    // A missing node makes SelectSingleNode return null, so InnerText throws. For
                    // example, with no About/Version node, the catch below shows "版本：" followed by
                    // the UpdateList version.
                    this.lbVersion.Text = cfgDoc.SelectSingleNode("//configuration/About/Version").InnerText + loadDoc.SelectSingleNode("//AutoUpdater/Application/Version").InnerText;
                }
                catch (Exception exp)
                {
                    // If UpdateList has no Version node either, this throws out of the catch and
                    // the outer catch skips every label after this one.
                    this.lbVersion.Text = "版本：" + loadDoc.SelectSingleNode("//AutoUpdater/Application/Version").InnerText;
                }
                try
                {
                    this.lbInfo.Text = cfgDoc.SelectSingleNode("//configuration/About/DesInfo").InnerText;
                }
                catch (Exception exp)
                {
                    this.lbInfo.Text = string.Empty;
                }
                try
                {
                    this.lbContact.Text = cfgDoc.SelectSingleNode("//configuration/About/Contact").InnerText;
                }
                catch (Exception exp)
                {
                    this.lbContact.Text = string.Empty;
                }
                try
                {
                    this.linklbUpdate.Text = cfgDoc.SelectSingleNode("//configuration/About/UpdateVersion").InnerText;
                }
                catch (Exception exp)
                {
                    this.linklbUpdate.Text = string.Empty;
                }
            }
            catch (Exception exp) { }
        }

        private void linklbUpdate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Xml.XmlDocument cfgDoc = new XmlDocument();
            cfgDoc.XmlResolver = null;
            cfgDoc.Load(Application.StartupPath + "/communicator.exe.tangram");
            cfgDoc.LoadXml(LyncCLRConnector.ConfigXML);
            // There is no try here, so a missing UpdateServiceUrl node or config file throws out
            // of the click handler.
            string str = cfgDoc.SelectSingleNode("//configuration/About/UpdateServiceUrl").InnerText;
            System.Diagnostics.Process.Start("explorer.exe", str);

        }

        private void btnConfirm_Click(object sender, EventArgs e)
        {
            // Disposing the form also closes it.
            this.Dispose();
        }

        private void VersionFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close disposes the form and cancels the close; any other close reason
            // (shutdown, owner or application exit) closes it as usual.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.Dispose();
                e.Cancel = true;
            }
        }
    }
}
