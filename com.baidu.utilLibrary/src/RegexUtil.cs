/*
 * Tests a string against a regular expression pattern, answering false instead of throwing when
 * the input is bad.
 */
using System;
using System.Text.RegularExpressions;
namespace com.baidu.utilLibrary
{
    /// <summary>
    /// 正则表达式工具类
    /// </summary>
    public class RegexUtil
    {
        /// <summary>
        /// 字符串正则匹配方法
        /// </summary>
        /// <param name="str">要匹配的字符传</param>
        /// <param name="regexPattern">正则表达式</param>
        /// <returns>返回是否匹配成功</returns>
        public static Boolean isMatched(string str, string regexPattern)
        {
            try
            {
                // An invalid pattern throws ArgumentException, and a null str or pattern throws
                // ArgumentNullException, a subclass, so both give false; a match anywhere counts,
                // so "\\d+" matches "ab12".
                Regex reg = new Regex(regexPattern);
                return reg.IsMatch(str);
            }
            catch(System.ArgumentException)
            {
                return false;
            }
        }
    }

}
