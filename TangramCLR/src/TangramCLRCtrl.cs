/*
 * A Windows Forms control whose TangramOnCreateObject event lets callers supply a Control for a
 * given object string and tag string. Fire_TangramOnCreateObject goes through
 * raise_TangramOnCreateObject to reach the registered handlers. The control also exposes a host
 * node, keeps a raw native window pointer, and can find the MDI client window of a form. Its
 * constructor runs designer setup, which also wires a HandleCreated handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace TangramCLR
{
    public partial class TangramCLRCtrl : System.Windows.Forms.Control
    {
        #region Private & Public Member
        
        public delegate Control  Tangram_CreateObject(string strObj, string strTag);
        private Tangram_CreateObject op;
        public event Tangram_CreateObject TangramOnCreateObject
        {
            // The add and remove accessors are synchronized on the instance, so concurrent
            // subscribers cannot lose each other's updates to op.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                op = (Tangram_CreateObject)Delegate.Combine(op, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                op = (Tangram_CreateObject)Delegate.Remove(op, value);
            }
        }
        /// <summary>
        /// The delegate is copied to a local before the null check so a concurrent remove cannot
        /// null it between the check and the call. With several handlers, only the last handler's
        /// Control is returned. With none, the result is null.
        /// </summary>
        protected Control raise_TangramOnCreateObject(string value0, string value1)
        {
            Tangram_CreateObject n;
            n = op;
            if (n != null)
            {
                return n.Invoke(value0, value1);
            }
            else { return null; }
        }
        public Control Fire_TangramOnCreateObject(string strObj, string strTag)
        {
            return raise_TangramOnCreateObject(strObj, strTag);
        }

        private TangramNode m_pHostNode;
        public TangramNode HostNode
        {
            get { return m_pHostNode; }
        }
        /// <summary>
        /// Raw native window pointer, set to null in the constructor before InitializeComponent
        /// runs.
        /// </summary>
        private unsafe HWND__ *m_hWnd;
        #endregion

        public unsafe TangramCLRCtrl()
        {
            // bSet becomes true only after InitializeComponent returns, so if setup throws, the
            // finally block disposes the partly built control and the exception still propagates.
            bool bSet = false;

            try
            {
                // This call is required by the Windows.Forms Designer.
                m_hWnd = (HWND__*)0;
                InitializeComponent();

                bSet = true;
            }
            finally
            {
                if (!bSet)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// Returns the handle of the first MdiClient among the form's direct child controls, after
        /// setting its Dock to None. A non-MDI form, or one with no such child, yields IntPtr.Zero.
        /// Reading Handle creates the window if it does not exist yet.
        /// </summary>
        public IntPtr GetClientHandle(System.Windows.Forms.Form form)
        {
            if (form.IsMdiContainer == true)
            {
                Control.ControlCollection cropscol = form.Controls;
                for (int j = 0; j < cropscol.Count; j++)
                {
                    try
                    {
                        // The direct cast throws InvalidCastException for any child that is not an
                        // MdiClient. The empty catch skips that child and the loop continues, so
                        // the null check only covers a null entry.
                        MdiClient crt_client = (MdiClient)cropscol[j];
                        if (crt_client != null)
                        {
                            crt_client.Dock = DockStyle.None;
                            return crt_client.Handle;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            return IntPtr.Zero;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TangramCLRCtrl
            // 
            this.Name = "TangramCLRCtrl";

            this.HandleCreated += new EventHandler(TangramCLRCtrl_HandleCreated); 


            this.ResumeLayout(false);


		}
		#endregion

        /// <summary>
        /// Adds no cleanup of its own and passes disposing on to the base Control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try 
            {
		    }
		    finally 
            {
		        base.Dispose(disposing);
		    }
        }

    }
}
