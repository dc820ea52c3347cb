/*
 * Two static, unsynchronized properties that any code may read or overwrite at any time.
 */
namespace LyncplusProxy
{
    /// <summary>
    /// 当前用户的本地历史库连接串与推送服务连通状态
    /// </summary>
    public static class UserHelper
    {
        public static string Path { get; set; }
        public static bool WebConnection { get; set; }
    }
}
