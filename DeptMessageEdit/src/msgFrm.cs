/*
 * Lists the sip addresses found in User elements of the given text, all checked at first, and adds
 * the checked ones to the first group of the client's contact list before closing.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Lync.Model;

namespace DeptMessageEdit
{
    /// <summary>
    /// 添加好友：列出给定的用户（&lt;User&gt;sip&lt;/User&gt;…），把勾选的加入联系人列表的第一个组
    /// </summary>
    public class msgFrm : Form
    {
        private readonly CheckedListBox lstUsers = new CheckedListBox { Name = "lstUsers", Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly Button btnAdd = new Button { Name = "btnAdd", Text = "添加", Dock = DockStyle.Bottom };

        public msgFrm(string strUsers)
        {
            Text = "添加好友";
            Size = new Size(280, 260);
            StartPosition = FormStartPosition.CenterScreen;
            // The lazy match takes each User element pair separately; a null string is treated as
            // empty and gives an empty list.
            foreach (Match user in Regex.Matches(strUsers ?? "", "<User>(.*?)</User>"))
                lstUsers.Items.Add(user.Groups[1].Value, true);
            Controls.Add(lstUsers);
            Controls.Add(btnAdd);
            btnAdd.Click += btnAdd_Click;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            ContactManager contacts = LyncClient.GetClient().ContactManager;
            Microsoft.Lync.Model.Group group = contacts.Groups[0];
            foreach (string uri in lstUsers.CheckedItems)
                group.EndAddContact(group.BeginAddContact(contacts.GetContactByUri(uri), null, null));
            Close();
        }
    }
}
