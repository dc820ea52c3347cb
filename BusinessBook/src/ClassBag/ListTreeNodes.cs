using System.Collections.Generic;
using System.Windows.Forms;

namespace BusinessBook.ClassBag
{
    /// <summary>
    /// Working lists for one DBHelper instance. Each new helper starts with empty lists.
    /// </summary>
    public class ListTreeNodes
    {
        /// <summary>
        /// 在加载同事node时，一个一个的final,只到最后加载完成
        /// </summary>
        public List<TreeNode> lstTreeNodes = new List<TreeNode>();
        /// <summary>
        /// 在加载同事节点之前，保存原始数据
        /// </summary>
        public List<TreeNode> beforeTreeNodes = new List<TreeNode>();
        /// <summary>
        /// 用于加载网络上网页数据
        /// </summary>
        public List<LstWebClass> lstWeb = new List<LstWebClass>();
        /// <summary>
        /// 保存通讯录当前节点为同事部门的右边数据
        /// </summary>
        public List<TreeNode> MSRightlstTreeNodes = new List<TreeNode>();
        /// <summary>
        /// 保存订阅的节点，用于加载联系人节点
        /// </summary>
        public List<TreeNode> lstSubscibe = new List<TreeNode>();
        /// <summary>
        /// 保存子部门数据用于加载
        /// </summary>
        public List<TreeNode> lstMoreOrg = new List<TreeNode>();
        /// <summary>
        /// 搜索公司地址簿使用list保存部门子节点
        /// </summary>
        public List<TreeNode> deptlistNodes = new List<TreeNode>();
        /// <summary>
        /// 保存Rightnode中的节点，在加零员工时一个一个排除重复
        /// </summary>
        public List<TreeNode> lstRightNodeNodes = new List<TreeNode>();
        /// <summary>
        /// 保存要新建分组的list集合
        /// </summary>
        public List<TreeNode> lstGroupNodes = new List<TreeNode>();
    }
}
