/*
 * One process-wide flag, starting true, shared by all code in the process.
 */
namespace BusinessBook.ClassBag
{
    public static class TreeNodeCheckState
    {
        public static bool treState = true;//true:树没有复选框选择，可以下钻取数据，false:树有复选框选择，没有不钻取数据
    }
}
