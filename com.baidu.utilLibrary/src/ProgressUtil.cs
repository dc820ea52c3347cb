/*
 * Finds, starts and kills processes by executable name. Names are matched without regard to case
 * as the process name plus ".exe", so callers pass names such as "app.exe". StartProgress checks
 * isProgressRunning first, so a program that is already running is not started again.
 */
using System;
using System.Diagnostics;
namespace com.baidu.utilLibrary
{
    public class ProgressUtil
    {
        public static void closeProgress(string progressName)
        {
            Process[] process = Process.GetProcesses();
            foreach (Process temp in process)
            {
                // ProcessName carries no extension, so a process "App" matches "app.exe" or
                // "APP.EXE" but not "app".
                if(temp.ProcessName.ToLower() + ".exe" == progressName.ToLower())
                {
                    int index;
                    for (index = 0; index < temp.Threads.Count; index++)
                    {
                        temp.Threads[index].Dispose();
                    }
                    // Only the first matching process is killed; the break leaves any other
                    // instances running.
                    temp.Kill();
                    break;
                }
            }
        }
        /// <summary>
        /// 判断某个程序是否正在运行
        /// </summary>
        /// <param name="progressName">程序名字</param>
        /// <returns>如果正在运行返回True否则返回false</returns>
        public static Boolean isProgressRunning(string progressName)
        {
            Process[] process = Process.GetProcesses();
            foreach(Process temp in process)
            {
                if(temp.ProcessName.ToLower() + ".exe" == progressName.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 开启某个程序
        /// </summary>
        /// <param name="progressName">程序名字</param>
        public static void StartProgress(string progressName)
        {
            try
            {
                if(!isProgressRunning(progressName))
                {
                    // Process.Start is handed a bare name here, so it can be found through the
                    // search path as well as by full path.
                    Process.Start(progressName);
                }
            }
            catch(Exception)
            {
                //这里开启进程失败不做任何处理，一般开启进行失败都是由于用户必须只能开启一个进程实例，而系统中已经开启，这里就检测不到，导致开启失败
            }
        }
    }
}
