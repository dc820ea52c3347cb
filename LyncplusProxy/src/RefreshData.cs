/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace LyncplusProxy
{
    public delegate void InvokeRefreshData();
}
