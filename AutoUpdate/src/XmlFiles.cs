/*
 * Loads one XML file in the constructor and answers XPath queries on it: the list of matching
 * nodes, or the text of the first match.
 */
using System.Xml;

namespace AutoUpdate
{
    /// <summary>
    /// 升级配置文件（服务器或本地的 XML）的读取
    /// </summary>
    public class XmlFiles
    {
        private XmlDocument xmlDoc = new XmlDocument();

        public XmlFiles(string xmlFile)
        {
            // With no resolver, external resources such as DTDs or entities are not fetched while
            // the file loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(xmlFile);
        }

        //按 XPath 取结点列表
        public XmlNodeList GetNodeList(string xpath)
        {
            return xmlDoc.SelectNodes(xpath);
        }

        //按 XPath 取第一个结点的文本
        public string GetNodeValue(string xpath)
        {
            XmlNode node = xmlDoc.SelectSingleNode(xpath);
            // A missing node gives an empty string, never null.
            return node == null ? "" : node.InnerText;
        }
    }
}
