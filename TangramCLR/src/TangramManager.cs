/*
 * Gives managed code one shared wrapper around the native manager pointer, which is taken from the
 * global CLR proxy.
 */
using System;
using System.Collections;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;



namespace TangramCLR
{
    public sealed partial class TangramManager:IEnumerable,IDisposable
    {
        //property--------------------------------------------
        private static TangramManager m_pManager;
        /// <summary>
        /// Copied from the proxy at construction, so a later change to the proxy's pointer is not
        /// seen by an existing instance.
        /// </summary>
        unsafe private  ITangramManager* m_pTangramManager;

        public unsafe TangramManager()
        {
            m_pTangramManager = (ITangramManager*)NativeGlobals.g_pTangramCLRProxy->pTangramManager;
        }
        
       
        /// <summary>
        /// Creates the instance on the first call and returns the same one afterwards. The public
        /// constructor can still make separate instances.
        /// </summary>
        public static TangramManager GetTangramManager()
        {
            if (m_pManager == null)
            {
                m_pManager = new TangramManager();
            }
            return m_pManager;
        }
        /// <summary>
        /// IDisposable
        /// </summary>
        protected void Dispose(bool disposing)
        {
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

       
	}
}
