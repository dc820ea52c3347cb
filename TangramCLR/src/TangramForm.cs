/*
 * A designer-style WinForms form with a 284 by 262 client area whose mouse clicks go to
 * TangramForm_MouseClick. Disposal frees the components container before the base form, and
 * construction disposes the half-built form if setup throws.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TangramCLR
{
    public partial class TangramForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;

        /// <summary>
        /// If InitializeComponent throws, the partly built form is disposed before the exception
        /// propagates.
        /// </summary>
        public TangramForm()
        {
            bool initialized = false;
            try{
                InitializeComponent();
                initialized = true;
            }finally{
                if(!initialized){
                  base.Dispose(true);
                }
            }
        }

       
        private void DisposeComponents()
        {
            if(this.components != null)
            {
                this.components.Dispose();
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6, 12);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "TangramForm";
            this.Text = "TangramForm";
            this.MouseClick += new MouseEventHandler(TangramForm_MouseClick);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The base Dispose runs in finally, so the window is released even if disposing the
        /// components throws. When finalizing, only the base Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                try
                {
                    this.DisposeComponents();
                }finally{
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
           
        }
       
    }
}
