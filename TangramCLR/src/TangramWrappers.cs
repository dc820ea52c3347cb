/*
 * Members of the Tangram wrapper classes that read the native structs their pointer fields refer
 * to. Apart from the collection's indexer, these getters treat a null native pointer as empty and
 * give null or a count of zero. Each access wraps a native node in a new TangramNode.
 * TangramCLRCtrl takes the manager's creating node when its window handle is created, so the host
 * must set pCreatingNode before that moment.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace TangramCLR
{
    public sealed partial class TangramManager
    {
        /// <summary>
        /// The node the host is creating a control for (null when none).
        /// </summary>
        public unsafe TangramNode CreatingNode
        {
            get
            {
                if (m_pTangramManager == null || m_pTangramManager->pCreatingNode == null)
                    return null;
                return new TangramNode(m_pTangramManager->pCreatingNode);
            }
        }

        public unsafe IEnumerator GetEnumerator()
        {
            // The count passed in is read once, when the enumerator is made, so frames added later
            // are not visited.
            return new ManagerEnumerator(this, m_pTangramManager == null ? 0 : m_pTangramManager->nFrameCount);
        }
    }

    public partial class TangramNodeCollection
    {
        public unsafe void SetNewNodeCollection(ITangramNodeCollection* pNodes)
        {
            m_pNodeCollection = pNodes;
        }

        public unsafe int Count
        {
            get { return m_pNodeCollection == null ? 0 : m_pNodeCollection->nCount; }
        }

        public unsafe TangramNode this[int index]
        {
            // Callers must keep 0 <= index < Count and must have set a collection first; neither
            // is checked here.
            get { return new TangramNode(m_pNodeCollection->ppNodes[index]); }
        }

        public IEnumerator GetEnumerator()
        {
            return new NodeCollectionEnumerator(this, Count);
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            m_pNodeCollection = null;
        }
    }

    public partial class TangramTopWindow
    {
        public unsafe IEnumerator GetEnumerator()
        {
            return new TopWindowEnumerator(this, m_pTangramTopWnd == null ? 0 : m_pTangramTopWnd->nCount);
        }
    }

    public partial class TangramCLRCtrl
    {
        private unsafe void TangramCLRCtrl_HandleCreated(object sender, EventArgs e)
        {
            m_hWnd = (HWND__*)Handle;
            // A control only gets a node if its handle is created while the host is creating one;
            // otherwise m_pHostNode is null.
            m_pHostNode = TangramManager.GetTangramManager().CreatingNode;
        }
    }

    public partial class TangramForm
    {
        private void TangramForm_MouseClick(object sender, MouseEventArgs e)
        {
            Control pCtrl = ActiveControl;
            if (pCtrl != null)
                pCtrl.Focus();
            else
                Focus();
        }
    }
}

namespace TangramCLR
{
    public partial class TangramFileService
    {
        /// <summary>
        /// Ends the background upload and hands the stored server path on to OnHasComplete.
        /// </summary>
        private void CallBack(IAsyncResult ar)
        {
            UpLoadHandle handle = (UpLoadHandle)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
            // EndInvoke rethrows any exception from the upload here. The event fires on the
            // callback's thread-pool thread, not the UI thread.
            Fire_OnHasComplete(handle.EndInvoke(ar));
        }
    }
}
