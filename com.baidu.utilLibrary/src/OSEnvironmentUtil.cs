/*
 * Locates install folders: the 32-bit Program Files folder from environment variables, and an
 * application root from the HKLM App Paths registry entry of a fixed executable.
 * FileUtil.OperateFile uses both to build the folders it works on.
 */
using Microsoft.Win32;
using System;

namespace com.baidu.utilLibrary
{
    public class OSEnvironmentUtil
    {
        public static string getX86ProgramFile()
        {
            string programFile = "";
            string platform = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToString();
            // On any architecture other than x86 the ProgramFiles(x86) variable is read; on x86,
            // or where that variable is unset or empty, the standard Program Files folder is used.
            if (!(platform.ToLower().Equals("x86")))
            {
                programFile = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }
            if (programFile == null || programFile.Equals(""))
            {
                programFile = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }
            return programFile;
        }
        /// <summary>
        /// 获取IM根目录
        /// </summary>
        /// <param name="root">IM根目录</param>
        /// <returns>查找结果,true找到,false未找到</returns>
        public static bool GetApplicationRoot(out string root)
        {
            try
            {
                // 根据注册表创建项
                using (RegistryKey SubKey = Registry.LocalMachine.OpenSubKey("software\\microsoft\\windows\\currentversion\\app paths\\communicator.exe"))
                {
                    // A missing key makes OpenSubKey return null and this line throw, which the
                    // catch turns into a null root and false; a key without a "path" value gives a
                    // null root with true.
                    root = (string)SubKey.GetValue("path");
                }
                return true;
            }
            catch
            {
                root = null;
                return false;
            }
        }
    }
}
