using System;

namespace LyncplusProxy
{
    /// <summary>
    /// 收件箱中一封邮件的概要
    /// </summary>
    [Serializable]
    public class EmailInfo
    {
        public string Subject { get; set; }
        public string Name { get; set; }
        public string DisplayTo { get; set; }
        public string DisplayCc { get; set; }
        public int Size { get; set; }
        public string Importance { get; set; }
        public bool HasAttachments { get; set; }
        public DateTime DateTimeReceived { get; set; }
        public DateTime DateTimeSent { get; set; }
        public bool IsRead { get; set; }
        public string BodyType { get; set; }
    }
}
