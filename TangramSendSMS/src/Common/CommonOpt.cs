/*
 * One static regular-expression check on number lists.
 */
using System.Text.RegularExpressions;

namespace TangramSendSMS.Common
{
    public static class CommonOpt
    {
        /// <summary>
        /// 以“,”或“，”分隔的手机号码，只允许数字
        /// </summary>
        public static bool IsCellNumList(string strNumbers)
        {
            // Empty text and stray separators such as ",,1" also match; null throws
            // ArgumentNullException.
            return Regex.IsMatch(strNumbers, "^[0-9,，]*$");
        }
    }
}
