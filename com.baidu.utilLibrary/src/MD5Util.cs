/*
 * Hashes a file's full contents with MD5 and compares the hex string with an expected value.
 * CompareMD5 relies on ComputeMD5, which returns either 32 upper-case hex digits or, on any
 * failure, the exception's message.
 */
using System;
using System.Security.Cryptography;
using System.IO;
namespace com.baidu.utilLibrary
{
    public class MD5Util
    {
        /// <summary>
        /// 计算文件MD5值
        /// </summary>
        /// <param name="fileName">传入文件的路径</param>
        /// <returns>返回MD5值</returns>
        public static string ComputeMD5(string fileName)
        {
            try
            {
                // FileShare.Read lets other readers keep the file open while it is hashed; the
                // whole file goes into one buffer, read in a loop because Read may return fewer
                // bytes than asked.
                FileStream file = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read,FileShare.Read);
                byte[] buffer = new byte[file.Length];
                int count, sum = 0;
                while ((count = file.Read(buffer, sum, buffer.Length - sum)) > 0)
                    sum += count;
                System.Security.Cryptography.MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] result = md5.ComputeHash(buffer, 0, buffer.Length);
                // BitConverter gives upper-case pairs joined by dashes, such as "0A-1B", and
                // removing the dashes leaves "0A1B".
                string strResult = BitConverter.ToString(result);
                strResult = strResult.Replace("-", "");
                file.Close();
                return strResult;
            }
            catch(Exception e)
            {
                // The message comes back in place of a hash, so CompareMD5 then reports false
                // unless sourceMD5 equals that message.
                return e.Message;
            }
        }
        /// <summary>
        /// 比较本地文件与你所给的MD5值
        /// </summary>
        /// <param name="fileName">文件的路径</param>
        /// <param name="sourceMD5">源MD5值</param>
        /// <returns>如果匹配返回true,否则返回false</returns>
        public static Boolean CompareMD5(string fileName, string sourceMD5)
        {
            string currMD5 = MD5Util.ComputeMD5(fileName); 
            // The comparison is ordinal and case-sensitive, so sourceMD5 must be upper case to
            // match.
            if (currMD5.Equals(sourceMD5))
            {
                return true;
            }
            return false;
        }
    }
}
