/*
 * Holds a public pointer to a native top-level window object for managed code. The wrapper never
 * frees the pointer, and Dispose does nothing.
 */
using System;

using System.Collections;

using System.Runtime.InteropServices;


namespace TangramCLR
{
    public partial class TangramTopWindow : IEnumerable, IDisposable
    {
        public unsafe ITangramTopWindow* m_pTangramTopWnd;
       
        public unsafe TangramTopWindow(ITangramTopWindow* pTopWindow)
        {
            m_pTangramTopWnd = pTopWindow;
        }

      

        /// <summary>
        /// IDisposable
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
