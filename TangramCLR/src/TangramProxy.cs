/*
 * Hooks a WinForms form or control into native host windows. The constructor makes the native
 * side's GC handle point at this object, and DelegateEvent then subscribes handlers by object
 * type: 1 for a Form and 0 for a plain control. When its first handle is created, a form is
 * reparented under m_hParentWnd with child window styles. Each MDI child added later reports its
 * creation and activation to its hosts through custom window messages, and form closing is
 * reported the same way. m_nObjType and m_bMDIContainer are shared between DelegateEvent and the
 * handle-created handler, so they describe only the most recent DelegateEvent call.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace TangramCLR
{
    class TangramProxy : IDisposable
    {
        /// <summary>
        /// GWL_STYLE is the SetWindowLong index for the window style, and the WS_ values are
        /// standard Win32 style bits. Any style set here replaces the whole style value, so a form
        /// loses its caption and border bits.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_CLIPSIBLINGS = 0x04000000;
        private const int WS_CLIPCHILDREN = 0x02000000;
        /// <summary>
        /// Message numbers sent to native host windows by this class's SendMessageW calls.
        /// </summary>
        private const uint WM_TANGRAM_CLR_WINDOWADDED = 1154;
        private const uint WM_TANGRAM_CLR_WINDOWACTIVE = 1156;
        private const uint WM_TANGRAM_CLR_FORMCLOSING = 1157;

        /// <summary>
        /// Of these imports' return values, only IsWindow's and the reply to the closing message
        /// are checked.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int SetWindowLongW(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll")]
        private static extern int InvalidateRect(IntPtr hWnd, IntPtr lpRect, int bErase);
        [DllImport("user32.dll")]
        private static extern int SendMessageW(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")]
        private static extern IntPtr GetParent(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern int IsWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        /// <summary>
        /// 窗体处理。将Net Form转变为Tangram隐藏窗口，然后Link的Tangram的窗口进去。
        /// </summary>
        public IntPtr m_hParentWnd;
        /// <summary>
        /// 1 when DelegateEvent saw an MDI container. It is cleared in Obj_HandleCreated after
        /// IsMdiContainer is set again.
        /// </summary>
        public int m_bMDIContainer;
        /// <summary>
        /// 1 for a Form and 0 for a plain control, set by DelegateEvent. It is reset to 0 once the
        /// form has been reparented, so later handle creations and the recursive calls on child
        /// controls skip the reparenting.
        /// </summary>
        public int m_nObjType;
        public TangramProxy()
        {
            m_bMDIContainer = 0;
            m_nObjType = 0;
            unsafe
            {
                // The native side must already have allocated this handle, or setting Target
                // throws InvalidOperationException. Each new proxy replaces the previous target.
                GCHandle hProxy = (GCHandle)NativeGlobals.g_pTangramCLRProxy->dwCLRProxy;
                hProxy.Target = this;
            }

        }
        /// <summary>
        /// nType 1 casts pObj to Form, so any other control throws InvalidCastException. A value
        /// other than 0 or 1 only gets the HandleCreated hook. Subscriptions are added on each
        /// call, so calling twice on one control runs each handler twice.
        /// </summary>
        public void DelegateEvent(Control pObj, int nType)
        {
            m_nObjType = nType;
            pObj.HandleCreated += new EventHandler(this.Obj_HandleCreated);
            if (nType == 1)
            {
                Form pForm = (Form)pObj;
                // Recorded now because Obj_HandleCreated sets IsMdiContainer again when the handle
                // appears.
                m_bMDIContainer = pForm.IsMdiContainer ? 1 : 0;
                pForm.VisibleChanged += new EventHandler(this.Form_VisibleChanged);
                pForm.HandleDestroyed += new EventHandler(this.Form_HandleDestroy);
                pForm.MouseClick += new MouseEventHandler(this.Form_MouseClick);
                pForm.ControlAdded += new ControlEventHandler(this.FormControl_Added);
                pForm.FormClosing += new FormClosingEventHandler(this.OnFormClosing);
            }
            else if (nType == 0)
            {
                pObj.MouseClick += new MouseEventHandler(this.Control_MouseClick);
            }
        }
        //////////////////////////////////////////////////////////////////////////
        //In tangram,Net窗口句柄的显示受Tangram顶层窗口影响。所以这个VisibleChanged不起作用。不过可以做一些处理。
        private void Form_VisibleChanged(object sender, EventArgs e)
        {
            Form pForm = (Form)sender;
            IntPtr pHandle = pForm.Handle;
            // When the form becomes visible, its style is forced to a visible child and the whole
            // window is repainted with erase before the form takes focus. Hiding the form does
            // nothing here.
            if (pForm.Visible)
            {
                SetWindowLongW(pHandle, GWL_STYLE, WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS | WS_CLIPCHILDREN);
                InvalidateRect(pHandle, IntPtr.Zero, 1);
                pForm.Select();
                pForm.Focus();
            }
        }
        ////////////////////////////////////////////////////////////////////////
        //Form's close command clicked
        private void Form_HandleDestroy(object sender, EventArgs e)
        {
            Form pForm = (Form)sender;
            // Each owned form is asked to close once; one whose FormClosing cancels stays open.
            if (pForm.OwnedForms.Length > 0)
            {
                foreach (Form pOwned in pForm.OwnedForms)
                {
                    pOwned.Close();
                }
            }
            // Each MDI child gets the same single Close request as the owned forms.
            if (pForm.IsMdiContainer == true)
            {
                if (pForm.MdiChildren.Length > 0)
                {
                    foreach (Form pChild in pForm.MdiChildren)
                    {
                        pChild.Close();
                    }
                }
            }
            IntPtr pHandle = pForm.Handle;
            // The style left on the handle keeps WS_VISIBLE only if the form still reports
            // Visible.
            if (pForm.Visible)
            {
                SetWindowLongW(pHandle, GWL_STYLE, WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS | WS_CLIPCHILDREN);
        
            }
            else
            {
                SetWindowLongW(pHandle, GWL_STYLE, WS_CHILD | WS_CLIPSIBLINGS | WS_CLIPCHILDREN);

            }
        }
        /////////////////////////////////////////////////////////////////////////
        //New Windows的激活状态跟踪：
        private void Form_MouseClick(object sender, MouseEventArgs e)
        {
            Form pForm = (Form)sender;
            pForm.Select();
            // Focus goes to the form's active control when it has one, and otherwise to the form
            // itself.
            Control pCtrl = pForm.ActiveControl;
            if (pCtrl != null)
            {
                pCtrl.Select();
                pCtrl.Focus();
            }
            else
            {
                pForm.Focus();
            }
        }
        /// <summary>
        /// MDI Controller --Added Form event 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormControl_Added(object sender, ControlEventArgs e)
        {
            Form pForm = (Form)sender;
            // The MDI client area is recognised by its full type name. Its ControlAdded event then
            // routes each MDI child through FormControl_Added2.
            if (e.Control.GetType().FullName == "System.Windows.Forms.MdiClient")
            {
                e.Control.ControlAdded += new ControlEventHandler(this.FormControl_Added2);
            }
        }
        //////////////////////////////////////////////////////////////////////////
        //New Windows's Closing
        /// <summary>
        /// closing new windows
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            Form pForm = (Form)sender;
            IntPtr pHandle = pForm.Handle;
            int nCancel = e.Cancel ? 1 : 0;
            // lParam is 1 if the closing is already cancelled, and 0 otherwise. A reply of 100
            // from the form's own window ends the handling here; any other reply sends the same
            // message to its parent. e.Cancel is only read and never set by this handler.
            if (SendMessageW(pHandle, WM_TANGRAM_CLR_FORMCLOSING, IntPtr.Zero, (IntPtr)nCancel) != 100)
            {
                pHandle = GetParent(pHandle);
                SendMessageW(pHandle, WM_TANGRAM_CLR_FORMCLOSING, IntPtr.Zero, (IntPtr)nCancel);
            }
        }
        /////////////////////////////////////////////////////////////////////////
        //New User Control
        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            // Any exception, including InvalidCastException when sender is not a UserControl, ends
            // the handler silently.
            try
            {
                UserControl Ctrl = (UserControl)sender;
                Ctrl.Select();
                Ctrl.Focus();
                Control pActControl = Ctrl.ActiveControl;
                if (pActControl != null)
                {
                    pActControl.Select();
                    pActControl.Focus();
                }
                else if (Ctrl.Controls.Count > 0)
                {
                    Control pSub = Ctrl.Controls[0];
                    pSub.Select();
                    pSub.Focus();
                }
                   
            }
            catch (Exception)
            {
                return;
            }
        }
        ///////////////////////////////////////////////////////////////////////////////////////////////////
        //When child windows created,SendMessage(ParentWindow,WM_TANGRAM_CLR_WINDOWADDED,0,(int)(ChildWindow));
        private void ChildForm_HandleCreated(object sender, EventArgs e)
        {
            // The child's handle goes as lParam first to the MDI parent form's window. It then
            // goes to that window's parent if IsWindow reports one, such as the host set by
            // SetParent in Obj_HandleCreated.
            IntPtr hTangram = ((Form)sender).MdiParent.Handle;
            IntPtr hChild = ((Form)sender).Handle;
            SendMessageW(hTangram, WM_TANGRAM_CLR_WINDOWADDED, IntPtr.Zero, hChild);
            hTangram = GetParent(hTangram);
            if (IsWindow(hTangram) != 0)
            {
                SendMessageW(hTangram, WM_TANGRAM_CLR_WINDOWADDED, IntPtr.Zero, hChild);
            }
        }
        private void FormControl_Added2(object sender, ControlEventArgs e)
        {
            // Every control added to the MDI client is cast to Form, as MDI children are, and each
            // one gets creation and activation hooks.
            Form pForm = (Form)e.Control;
            pForm.HandleCreated += new EventHandler(this.ChildForm_HandleCreated);
            pForm.Activated += new EventHandler(this.ChildForm_Activate);
        }
        //////////////////////////////////////////////////////////////////////////////////////////
        //When child window activate event;
        private void ChildForm_Activate(object sender, EventArgs e)
        {
            Form pForm = (Form)sender;
            Control pCtrl = pForm.ActiveControl;
            IntPtr nHandle = pForm.Handle;
            IntPtr hCtrl = IntPtr.Zero;
            if (pCtrl != null)
            {
                hCtrl = pCtrl.Handle;
            }
                   
            // Sent to the child's own window, with the active control's handle or zero when no
            // control is active.
            SendMessageW(nHandle, WM_TANGRAM_CLR_WINDOWACTIVE, IntPtr.Zero, hCtrl);
           
        }
        ////Handle created for few Controls
        private void Obj_HandleCreated(object sender, EventArgs e)
        {
            Control pCtrl = (Control)sender;
            // For a form recorded as an MDI container, IsMdiContainer is set to true right after
            // its handle exists. Clearing the flag first limits this to one time.
            if (m_bMDIContainer != 0)
            {
                m_bMDIContainer = 0;
                if (m_nObjType == 1)
                {
                    ((Form)pCtrl).IsMdiContainer = true;
                }
              
            }

            IntPtr hCtrl = pCtrl.Handle;
            // Only the first handle created after a type-1 DelegateEvent is moved under
            // m_hParentWnd. The style omits WS_VISIBLE, which Form_VisibleChanged adds when the
            // form is shown.
            if (m_nObjType == 1)
            {
                SetParent(hCtrl, m_hParentWnd);
                SetWindowLongW(hCtrl, GWL_STYLE, WS_CHILD | WS_CLIPSIBLINGS | WS_CLIPCHILDREN);
                m_nObjType = 0;
            }
            Control.ControlCollection Controls = pCtrl.Controls;
            // A transparent back color becomes white on this control and, through the loop below,
            // on every descendant present now.
            if (pCtrl.BackColor == System.Drawing.Color.Transparent)
            {
                pCtrl.BackColor = System.Drawing.Color.White;
            }
            // The recursion is a direct call rather than an event, so it walks the present tree
            // depth first; children added later are not visited.
            for (int i = 0; i < Controls.Count; i++)
            {
                Obj_HandleCreated(Controls[i], e);
            }

        }
        //IDisposable
        protected virtual void Dispose(bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }
}
