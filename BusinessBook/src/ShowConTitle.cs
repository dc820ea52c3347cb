/*
 * Menu action object derived from LyncActionMenuObj. It holds a BookCtrTree, reachable both
 * through the public bookCtr field and through BookCtr, plus its own DBHelper.
 */
using LyncPlus;
using System.Windows.Forms;

namespace BusinessBook
{
    public class ShowConTitle : LyncActionMenuObj
    {
        public BookCtrTree bookCtr;

        DBHelper mfDB = new DBHelper();

        public ShowConTitle()
        {
        }

        public BookCtrTree BookCtr
        {
            get
            {
                return this.bookCtr;
            }
            set
            {
                this.bookCtr=value;
            }
        }

        /// <summary>
        /// Returns 0 for every call and ignores its arguments.
        /// </summary>
        public override int OnMenuActionNotify(TreeNode pNode, string strTag, string strXMLData)
        {
            return 0;
        }
    }

}
