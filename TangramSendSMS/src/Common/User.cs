/*
 * Process-wide settings held in static properties; each stays null until some caller assigns it.
 */
namespace TangramSendSMS.Common
{
    /// <summary>
    /// 当前用户：数据目录、短信服务地址、帐号、本地库文件名
    /// </summary>
    public static class User
    {
        public static string UserDataPath { get; set; }
        public static string Url { get; set; }
        public static string LyncAccount { get; set; }
        public static string LocalDBName { get; set; }
    }
}
