using System;
using System.Windows.Forms;


namespace LyncPlus{
#pragma warning disable 1591

    partial class LyncLocalHistoryCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
      this.HandleCreated += new System.EventHandler(this.LyncLocalHistoryCtrl_Created);
      this.HandleDestroyed += new System.EventHandler(this.LyncLocalHistoryCtrl_Destroyed);
            this.SuspendLayout();
            // 
            // LyncLocalHistoryCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "LyncHistoryCtrl";
            this.Load += new System.EventHandler(this.LyncLocalHistoryCtrl_Load);
            this.ResumeLayout(false);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
#pragma warning restore 1591
