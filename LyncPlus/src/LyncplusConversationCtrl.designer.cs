#pragma warning disable 1591
#pragma warning restore 1591

namespace LyncPlus {
    public partial class LyncplusConversationCtrl  {
        /// <summary>
        /// Container for this control.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LyncplusConversationCtrl));
            this.LyncPlusToolStrip = new System.Windows.Forms.ToolStrip();
            this.HistoryButton = new System.Windows.Forms.ToolStripButton();
            this.ScreenClipButton = new System.Windows.Forms.ToolStripButton();
            this.PictureButton = new System.Windows.Forms.ToolStripButton();
            this.LyncPlusToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // LyncPlusToolStrip
            // 
            this.LyncPlusToolStrip.AutoSize = false;
            this.LyncPlusToolStrip.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.LyncPlusToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.LyncPlusToolStrip.ImageScalingSize = new System.Drawing.Size(19, 19);
            this.LyncPlusToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HistoryButton,
            this.ScreenClipButton,
            this.PictureButton});
            this.LyncPlusToolStrip.Location = new System.Drawing.Point(0, 0);
            this.LyncPlusToolStrip.Name = "LyncPlusToolStrip";
            this.LyncPlusToolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 1, 5);
            this.LyncPlusToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.LyncPlusToolStrip.Size = new System.Drawing.Size(160, 33);
            this.LyncPlusToolStrip.Stretch = true;
            this.LyncPlusToolStrip.TabIndex = 0;
            this.LyncPlusToolStrip.Text = "toolStrip1";
            this.LyncPlusToolStrip.MouseEnter += new System.EventHandler(this.LyncPlusToolStrip_MouseEnter);
            // 
            // HistoryButton
            // 
            this.HistoryButton.CheckOnClick = true;
            this.HistoryButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.HistoryButton.Image = ((System.Drawing.Image)(resources.GetObject("HistoryButton.Image")));
            this.HistoryButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.HistoryButton.Name = "HistoryButton";
            this.HistoryButton.Size = new System.Drawing.Size(23, 25);
            this.HistoryButton.Text = "toolStripButton_History";
            this.HistoryButton.ToolTipText = "历史记录";
            this.HistoryButton.Click += new System.EventHandler(this.HistoryButton_Click);
            // 
            // ScreenClipButton
            // 
            this.ScreenClipButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ScreenClipButton.Image = ((System.Drawing.Image)(resources.GetObject("ScreenClipButton.Image")));
            this.ScreenClipButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ScreenClipButton.Name = "ScreenClipButton";
            this.ScreenClipButton.Size = new System.Drawing.Size(23, 20);
            this.ScreenClipButton.Text = "toolStripButton_ScreenClip";
            this.ScreenClipButton.ToolTipText = "屏幕截图";
            this.ScreenClipButton.Click += new System.EventHandler(this.ScreenClipButton_Click);
            // 
            // PictureButton
            // 
            this.PictureButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.PictureButton.Image = ((System.Drawing.Image)(resources.GetObject("PictureButton.Image")));
            this.PictureButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.PictureButton.Name = "PictureButton";
            this.PictureButton.Size = new System.Drawing.Size(23, 20);
            this.PictureButton.Text = "toolStripButton3";
            this.PictureButton.ToolTipText = "贴图";
            this.PictureButton.Click += new System.EventHandler(this.PictureButton_Click);
            // 
            // LyncplusConversationCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.LyncPlusToolStrip);
            this.Name = "LyncplusConversationCtrl";
            this.Size = new System.Drawing.Size(160, 53);
            this.MouseEnter += new System.EventHandler(this.LyncplusConversationCtrl_MouseEnter);
            this.LyncPlusToolStrip.ResumeLayout(false);
            this.LyncPlusToolStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolStrip LyncPlusToolStrip;
        private System.Windows.Forms.ToolStripButton ScreenClipButton;
        private System.Windows.Forms.ToolStripButton PictureButton;
        private System.Windows.Forms.ToolStripButton HistoryButton;
    }
}
