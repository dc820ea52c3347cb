/*
 * Wraps a pointer to a native frame object so that managed code can set its attached flag. The
 * wrapper never frees the pointer, and Dispose does nothing.
 */
using System;

using System.Runtime.InteropServices;


namespace TangramCLR
{
    public class TangramFrame : IDisposable
    {
			///////////////////////////////
		//	Property
		
        unsafe protected ITangramFrame* m_pTangramFrame;

		
		
		////////////////////////////////
      

        unsafe public TangramFrame(ITangramFrame* pFrame)
        {
            m_pTangramFrame = pFrame;
        }

        /// <summary>
        /// Attaches the frame to its host window, or detaches it.
        /// </summary>
        unsafe public void Attach(bool bAttach)
        {
            // A null pointer makes Attach a no-op; otherwise true writes 1 and false writes 0.
            if (m_pTangramFrame != null)
                m_pTangramFrame->bAttached = bAttach ? 1 : 0;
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
