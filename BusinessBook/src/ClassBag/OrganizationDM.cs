/*
 * Plain holder for one department's id, parent id and name, all strings stored as given with no
 * checks. InitLoadTwoNode creates one per top-level <Org> block. It does not override Equals, so
 * two instances with equal fields still compare as different.
 */
namespace BusinessBook.ClassBag
{
    /// <summary>
    /// 部门类 
    /// </summary>
    public class OrganizationDM
    {
        private string orgId;
        private string orgParentId;
        private string orgName;
        /// <summary>
        /// 部门ID
        /// </summary>
        public string OrgId
        {
            get { return this.orgId; }
            set { this.orgId = value; }
        }
        /// <summary>
        /// 上级对象ID
        /// </summary>
        public string OrgParentId
        {
            get { return this.orgParentId; }
            set { this.orgParentId = value; }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public string OrgName
        {
            get { return this.orgName; }
            set { this.orgName = value; }
        }
    }
}
