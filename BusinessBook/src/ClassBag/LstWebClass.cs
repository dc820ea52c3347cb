/*
 * Pairs any object with a TreeViewCancelEventArgs so both travel as one item, as in the lstWeb
 * list of ListTreeNodes. Both properties store and return the given references unchanged, null
 * included.
 */
using System.Windows.Forms;

namespace BusinessBook.ClassBag
{
    public class LstWebClass
    {
        private object obj;
        private System.Windows.Forms.TreeViewCancelEventArgs tvce;

        public object Obj
        {
            get
            {
                return obj;
            }
            set
            {
                this.obj = value;
            }
        }

        public System.Windows.Forms.TreeViewCancelEventArgs Tvce
        {
            get
            {
                return tvce;
            }
            set
            {
                this.tvce = value;
            }
        }
    }
}
