/*
 * Builds the address book control: a department tree that fills the space, a contact list docked
 * on the right and a message label on top. Selecting a qualifying department clears the list and
 * asks the connector to run a background worker for that department's contacts. The worker's text
 * comes back through AsynNotify, which hands everything after the tag to the DBHelper created
 * here; that helper reaches this control through BookCtr. addItemNodes fills the list, keyed by
 * node name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LyncPlus;

namespace BusinessBook
{
    /// <summary>
    /// 企业通讯录：左侧部门树，右侧所选部门的联系人列表（不重复），数据到达前显示提示
    /// </summary>
    public class BookCtrTree : LyncMainUICtrl
    {
        private const string ConByDeptIDTag = "GetConByDeptID-Method|";

        public Label LblTreMsg;
        public TreeView TreBook;
        public ListView LstContacts;
        /// <summary>带在线状态图标的联系人，展开部门时按名称复制其图标</summary>
        public List<TreeNode> lstDBNew = new List<TreeNode>();
        /// <summary>首次加载后是否展开第一级部门</summary>
        public bool IsExpand = true;
        private readonly DBHelper dbHelper;

        public BookCtrTree()
        {
            // Ten blank 16×16 images make image indexes 0 to 9 valid for both the tree and the
            // list.
            ImageList images = new ImageList();
            for (int i = 0; i < 10; i++)
                images.Images.Add(new Bitmap(16, 16));
            LblTreMsg = new Label { Dock = DockStyle.Top, Height = 24, Text = "正在加载企业通讯录，请稍候..." };
            TreBook = new TreeView { Dock = DockStyle.Fill, ImageList = images, HideSelection = false };
            LstContacts = new ListView { Dock = DockStyle.Right, Width = 160, View = View.List, SmallImageList = images };
            TreBook.AfterSelect += TreBook_AfterSelect;
            // The Fill tree is added first, so it is docked last and takes the space the list and
            // label leave.
            Controls.Add(TreBook);
            Controls.Add(LstContacts);
            Controls.Add(LblTreMsg);
            dbHelper = new DBHelper { BookCtr = this };
        }

        public DBHelper DBHelper
        {
            get { return dbHelper; }
        }

        public void ShowRootNode()
        {
            foreach (TreeNode node in TreBook.Nodes)
                node.Expand();
        }

        /// <summary>
        /// 当前展开可见的结点
        /// </summary>
        public List<TreeNode> GetTreVisibleNodes()
        {
            List<TreeNode> visible = new List<TreeNode>();
            // The walk starts at the first root and follows NextVisibleNode, so children of
            // collapsed nodes are skipped; an empty tree gives an empty list.
            for (TreeNode node = TreBook.Nodes.Count > 0 ? TreBook.Nodes[0] : null; node != null; node = node.NextVisibleNode)
                visible.Add(node);
            return visible;
        }

        /// <summary>
        /// 右侧列表加入一个联系人，已有的不再加入
        /// </summary>
        public void addItemNodes(TreeNode node)
        {
            if (LstContacts.Items.ContainsKey(node.Name))
                return;
            // The list item takes the contact's SelectedImageIndex as its icon and node.Name as
            // its key, which is the key the duplicate check above relies on.
            ListViewItem item = LstContacts.Items.Add(node.Name, node.Text, node.SelectedImageIndex);
            item.Tag = node.Tag;
        }

        /// <summary>
        /// 选中部门时向通讯录服务器取其联系人
        /// </summary>
        private void TreBook_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // A request starts only for nodes whose Tag is a string not starting with "Group|" and
            // whose ImageIndex is 0; the node Name is sent as the department id.
            if (e.Node.Tag is string && !((string)e.Node.Tag).StartsWith("Group|") && e.Node.ImageIndex == 0)
            {
                LstContacts.Items.Clear();
                LyncCLRConnector.AsynAction("GetConByDeptID|" + e.Node.Name, Handle);
            }
        }

        public override void AsynNotify(string strData)
        {
            if (strData != null && strData.StartsWith(ConByDeptIDTag))
                dbHelper.BDTreeNodeByPId(strData.Substring(ConByDeptIDTag.Length));
        }
    }
}
