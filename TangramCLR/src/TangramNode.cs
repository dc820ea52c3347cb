/*
 * Managed wrappers over native node and node-collection pointers. A node answers attribute queries
 * by parsing its native XML text each time. Disposing a node only drops its pointer, without
 * releasing anything through it.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace TangramCLR
{
    public partial class TangramNodeCollection : IEnumerable, IDisposable
    {
        unsafe private ITangramNodeCollection* m_pNodeCollection;
        public unsafe TangramNodeCollection(ITangramNodeCollection* pNodes)
        {
            SetNewNodeCollection(pNodes);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }
    }

   
    public class TangramNode:IDisposable
    {
        unsafe private ITangramNode* m_pTangramNode;
        private TangramNodeCollection m_pChildNodes;
        private TangramNodeCollection m_pExternalNodes;

        public unsafe TangramNode(ITangramNode* pNode)
        {
            m_pTangramNode = pNode;
        }

        /// <summary>
        /// An attribute of the node's XML element; empty when the node or the attribute is missing.
        /// </summary>
        public unsafe string get_Attribute(string strName)
        {
            if (m_pTangramNode == null || m_pTangramNode->pszXml == null)
                return "";
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // The native text is read up to its terminating null and parsed anew on every call,
            // and malformed XML makes LoadXml throw XmlException. For <node name="a"/>,
            // get_Attribute("name") returns "a" and get_Attribute("id") returns empty.
            doc.LoadXml(new string(m_pTangramNode->pszXml));
            System.Xml.XmlAttribute attr = doc.DocumentElement.Attributes[strName];
            return attr == null ? "" : attr.Value;
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_pTangramNode != null)
                {
                    // Only clears the pointer; later get_Attribute calls then return empty.
                    this.m_pTangramNode = null;
                }
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
