using System.Windows.Forms;
using LyncPlus;
namespace DeptMessageEdit
{
    /// <summary>
    /// Right-click "short message" handler for department nodes on the organisation tree.
    /// </summary>
    public class SmsSubmit : LyncActionMenuObj
    {
        public SmsSubmit() { }
        /// <summary>
        /// 相应个性化菜单事件
        /// </summary>
        /// <param name="strTag"></param>
        public override int OnMenuActionNotify(TreeNode pNode, string strTag, string strXMLData)
        {
            // Ignores every custom menu tag and always returns 0.
            return 0;
        }

        /// <summary>
        /// 右键菜单“短消息”发送
        /// </summary>
        /// <param name="DeptId">组织机构ID</param>
        /// <param name="CurrentNode">当前操作节点</param>
        /// <param name="Sip">留空</param>
        /// <param name="Name">留空</param>
        public void RightMenuAction(string DeptId, string OCAccuntID, TreeNode CurrentNode, string Sip, string Name)
        {
            // ShowDialog blocks until the message form closes, so only one form is open per click.
            SmsFrm frm = new SmsFrm(DeptId, OCAccuntID, CurrentNode, Sip, Name);
            frm.ShowDialog();
        }//end fun.
    }//end class.
}
