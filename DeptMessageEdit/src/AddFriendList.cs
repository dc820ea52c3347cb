/*
 * Acts as a LyncActionMenuObj whose menu hook does nothing and returns 0. Its working entry point
 * is AddFriend, which builds a msgFrm from the given user string and shows it.
 */
using System.Windows.Forms;
using LyncPlus;
using Microsoft.Lync.Model;
using System;

namespace DeptMessageEdit
{
    public class AddFriendList : LyncActionMenuObj
    {
        /// <summary>
        /// 被选择的节点
        /// </summary>
        private TreeNode selectNode = new TreeNode();

        public AddFriendList() { }

        /// <summary>
        /// 部门组右键菜单事件
        /// </summary>
        /// <param name="pNode">点击的菜单所属节点</param>
        /// <param name="strTag">menu_xml中设置的tag</param>
        /// <param name="strXMLData">点击菜单带过来的参数的XML</param>
        /// <returns>打开页面返回1其他返回0</returns>
        public override int OnMenuActionNotify(TreeNode pNode, string strTag, string strXMLData)
        {
            // Returns 0, meaning no page was opened, whatever node, tag or XML arrives.
            return 0;
        }
        /// <summary>
        /// 添加好友页面
        /// </summary>
        /// <param name="strUsers"></param>
        public void AddFriend(String strUsers)
        {
            msgFrm frm = new msgFrm(strUsers);
            // Show is non-modal, so AddFriend returns at once while the form stays open.
            frm.Show();
        }
        public void CloseFrm()
        {
            
        }

    }
}
