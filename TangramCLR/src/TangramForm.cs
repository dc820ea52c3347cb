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
        /// If InitializeComponent throws, flag stays false and the partly built form is disposed
        /// before the exception propagates.
        /// </summary>
        public TangramForm()
        {
            bool flag = false;
            try{
                InitializeComponent();
                flag = true;
            }finally{
                if(!flag){
                  base.Dispose(true);
                }
            }
        }

       
        private void DisposeComponents()
        {
            System.ComponentModel.Container pComponents = this.components;

      
            if(pComponents != null)
            {
                pComponents.Dispose();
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
        /// Components are disposed first; base.Dispose sits in finally so it runs even if that
        /// throws.
        /// </summary>
        protected override void Dispose(bool flag)
        {
            if(flag)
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
