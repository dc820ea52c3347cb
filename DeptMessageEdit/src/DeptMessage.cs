/*
 * Acts as a menu object whose OnMenuActionNotify ignores its arguments and always returns 0.
 */
using System.Windows.Forms;
using DeptMessageEdit;
using LyncPlus;
using Microsoft.Lync.Model;

namespace DeptMessageEdit
{
    public class DeptMessage : LyncActionMenuObj
    {
        public DeptMessage() { }
        public override int OnMenuActionNotify(TreeNode pNode, string strTag, string strXMLData)
        {
            return 0;
        }
    }
}
