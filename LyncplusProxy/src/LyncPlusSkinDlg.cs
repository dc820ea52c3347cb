using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace LyncPlusSkin
{
    /// <summary>
    /// 弹屏通知：在屏幕一角显示通知，到时自动关闭，点击链接打开 HLink
    /// </summary>
    public class LyncPlusSkinDlg : Form
    {
        private readonly Label lblSubject = new Label { Dock = DockStyle.Top, Height = 28 };
        private readonly Label lblInfo = new Label { Dock = DockStyle.Fill };
        private readonly LinkLabel lnkMore = new LinkLabel { Dock = DockStyle.Bottom, Height = 20, Text = "详细信息" };
        private readonly Timer timer = new Timer();

        public string HLink { get; set; }
        public string Skin { get; private set; }

        public LyncPlusSkinDlg()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            Size = new Size(260, 160);
            lblSubject.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(lblInfo);
            Controls.Add(lnkMore);
            Controls.Add(lblSubject);
            lnkMore.LinkClicked += delegate
            {
                if (!string.IsNullOrEmpty(HLink))
                    Process.Start(HLink);
            };
            timer.Tick += delegate { timer.Stop(); Close(); };
        }

        public void SetSkin(string strSkin, bool bTopMost)
        {
            Skin = strSkin;
            TopMost = bTopMost;
        }

        /// <summary>
        /// 在 strPosition（left_top、right_top、left_bottom、right_bottom）处显示，
        /// 经 nShow + nStay + nHide 毫秒后关闭
        /// </summary>
        public void Show(string strPosition, string strSubject, string strInformation, int nShow, int nStay, int nHide,
            string strSender, string strDept, string strPublishTime)
        {
            Text = strSubject;
            lblSubject.Text = strSubject;
            lblInfo.Text = strInformation + Environment.NewLine + strSender + " " + strDept + " " + strPublishTime;
            lnkMore.Visible = !string.IsNullOrEmpty(HLink);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Left = strPosition.StartsWith("left") ? area.Left : area.Right - Width;
            Top = strPosition.EndsWith("top") ? area.Top : area.Bottom - Height;
            timer.Interval = Math.Max(1, nShow + nStay + nHide);
            timer.Start();
            Show();
        }
    }
}
