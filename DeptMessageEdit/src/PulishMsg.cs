/*
 * Acts as a menu object whose hook does nothing and returns 0. RightMenuAction instead opens a
 * BroadFrm. It builds that form from the department id, the account id, the current tree node, and
 * the Sip and Name strings, then waits for it to close.
 */
using System.Windows.Forms;
using DeptMessageEdit;
using LyncPlus;
using Microsoft.Lync.Model;


namespace DeptMessageEdit
{
    public class PulishMsg : LyncActionMenuObj
    {
        /// <summary>
        /// 被选择的节点
        /// </summary>
        private TreeNode selectNode = new TreeNode();

        public PulishMsg() { }

        /// <summary>
        /// 部门组右键菜单事件
        /// </summary>
        /// <param name="pNode">点击的菜单所属节点</param>
        /// <param name="strTag">menu_xml中设置的tag</param>
        /// <param name="strXMLData">点击菜单带过来的参数的XML</param>
        /// <returns>打开页面返回1其他返回0</returns>
        public override int OnMenuActionNotify(TreeNode pNode, string strTag, string strXMLData)
        {
            return 0;
        }

        /// <summary>
        /// 右键显示信息
        /// </summary>
        public void RightMenuAction(string DeptId, string OCAccuntID, TreeNode CurrentNode, string Sip, string Name)
        {
            BroadFrm Bf = new BroadFrm(DeptId, OCAccuntID, CurrentNode, Sip, Name);
            // ShowDialog is modal, so RightMenuAction blocks until the BroadFrm is closed.
            Bf.ShowDialog();
        }

    }
}
