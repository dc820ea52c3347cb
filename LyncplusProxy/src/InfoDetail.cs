using System.Drawing;
using System.Windows.Forms;

namespace LyncplusProxy
{
    /// <summary>
    /// 通知（弹幕、广播）详细内容窗口
    /// </summary>
    public class InfoDetail : Form
    {
        public InfoDetail(string strSubject, string strInformation, string strSender, string strDept, string strPublishTime, string strKind)
        {
            Text = strSubject;
            Tag = strKind;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(420, 300);
            TextBox info = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical, Text = strInformation };
            Label header = new Label { Dock = DockStyle.Top, Height = 40, Font = new Font(Font, FontStyle.Bold), Text = strSubject };
            Label footer = new Label { Dock = DockStyle.Bottom, Height = 24, Text = "发布人：" + strSender + "  部门：" + strDept + "  发布时间：" + strPublishTime };
            Controls.Add(info);
            Controls.Add(header);
            Controls.Add(footer);
        }
    }
}
