namespace LyncplusProxy
{
    partial class VersionFrm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbVersion = new System.Windows.Forms.Label();
            this.lbInfo = new System.Windows.Forms.Label();
            this.lbContact = new System.Windows.Forms.Label();
            this.linklbUpdate = new System.Windows.Forms.LinkLabel();
            this.btnConfirm = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbVersion
            // 
            this.lbVersion.AutoSize = true;
            this.lbVersion.Location = new System.Drawing.Point(12, 16);
            this.lbVersion.Name = "lbVersion";
            this.lbVersion.Size = new System.Drawing.Size(0, 12);
            this.lbVersion.TabIndex = 2;
            // 
            // lbInfo
            // 
            this.lbInfo.AutoSize = true;
            this.lbInfo.Location = new System.Drawing.Point(10, 43);
            this.lbInfo.Name = "lbInfo";
            this.lbInfo.Size = new System.Drawing.Size(0, 12);
            this.lbInfo.TabIndex = 3;
            // 
            // lbContact
            // 
            this.lbContact.AutoSize = true;
            this.lbContact.Location = new System.Drawing.Point(12, 70);
            this.lbContact.Name = "lbContact";
            this.lbContact.Size = new System.Drawing.Size(0, 12);
            this.lbContact.TabIndex = 4;
            // 
            // linklbUpdate
            // 
            this.linklbUpdate.AutoSize = true;
            this.linklbUpdate.Location = new System.Drawing.Point(12, 97);
            this.linklbUpdate.Name = "linklbUpdate";
            this.linklbUpdate.Size = new System.Drawing.Size(0, 12);
            this.linklbUpdate.TabIndex = 5;
            this.linklbUpdate.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linklbUpdate_LinkClicked);
            // 
            // btnConfirm
            // 
            this.btnConfirm.Location = new System.Drawing.Point(248, 110);
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.Size = new System.Drawing.Size(60, 20);
            this.btnConfirm.TabIndex = 6;
            this.btnConfirm.Text = "确定";
            this.btnConfirm.UseVisualStyleBackColor = true;
            this.btnConfirm.Click += new System.EventHandler(this.btnConfirm_Click);
            // 
            // VersionFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(328, 153);
            this.Controls.Add(this.btnConfirm);
            this.Controls.Add(this.linklbUpdate);
            this.Controls.Add(this.lbContact);
            this.Controls.Add(this.lbInfo);
            this.Controls.Add(this.lbVersion);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(336, 180);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(336, 180);
            this.Name = "VersionFrm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VersionFrm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbVersion;
        private System.Windows.Forms.Label lbInfo;
        private System.Windows.Forms.Label lbContact;
        private System.Windows.Forms.LinkLabel linklbUpdate;
        private System.Windows.Forms.Button btnConfirm;
    }
}
