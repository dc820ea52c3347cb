/*
 * Static helpers for an update process: they check files relative to the application folder or by
 * absolute path, measure free drive space and on-disk file size, and handle ".delete" backup
 * copies. RenameFile moves a file aside to name.delete, DeleteFile removes such backups from a
 * folder, and RecoveryFile copies them back over the original names. OperateFile runs DeleteFile
 * or RecoveryFile for every row of a ListView. It builds each folder either under the 32-bit
 * Program Files folder or under the application root that OSEnvironmentUtil reads from the
 * registry. HasFreeSpace relies on GetTotalFreeSpace, which needs a drive name in the form
 * GetDriveName builds.
 */
using System;
using System.IO;
using System.Windows.Forms;
namespace com.baidu.utilLibrary
{
    public class FileUtil
    {
        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>如果存在返回true,否则返回false</returns>
        public static Boolean IsExistWithFileName(string fileName)
        {
            string path = System.Windows.Forms.Application.StartupPath;
            // The name is taken relative to the running program's folder, so "cfg/a.xml" is looked
            // up beside the executable.
            string absolutePath = path + "/" + fileName;
            bool result = System.IO.File.Exists(absolutePath);
            return result;
        }
        /// <summary>
        /// 绝对路径判断文件是否存在
        /// </summary>
        /// <param name="absolutePath">绝对路径</param>
        /// <returns>文件是否存在</returns>
        public static Boolean IsExistWithAbsPath(string absolutePath)
        {
            return System.IO.File.Exists(absolutePath);
        }
        /// <summary>
        /// 获取一个驱动器的剩余空间
        /// </summary>
        /// <param name="driveName">驱动器名字</param>
        /// <returns>驱动器剩余空间大小(单位为KB)</returns>
        private static float GetTotalFreeSpace(string driveName)
        {
            // Only ready drives are compared, and the name must equal DriveInfo.Name exactly, such
            // as "C:\\" with its trailing backslash; plain "C:" finds nothing.
            foreach (DriveInfo drive in System.IO.DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name == driveName)
                {
                    // TotalFreeSpace is in bytes, so 2,097,152 free bytes give 2048 KB.
                    return drive.TotalFreeSpace / 1024f;
                }
            }
            // -1 means no ready drive had that name; HasFreeSpace then stays below its margin for
            // any non-negative file size and returns false.
            return -1;
        }
        /// <summary>
        /// 判断一个驱动盘符是否有足够的剩余空间存储指定文件
        /// </summary>
        /// <param name="driveName">盘符路径如C:\\地址必须带上\\</param>
        /// <param name="fileSize">文件大小KB</param>
        /// <returns>true表示空间足够,false表示空间不足</returns>
        public static Boolean HasFreeSpace(string driveName, float fileSize)
        {
            float FreeSize = GetTotalFreeSpace(driveName);
            // With 10,000 KB free, a 4,000 KB file leaves 6,000 KB and passes the 5,120 KB floor
            // below, while a 5,000 KB file leaves 5,000 KB and fails.
            float RemainSize = FreeSize - fileSize;
            //条件限制，要确保剩余空间不得低于5M防止系统崩溃
            if (RemainSize < 5120)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 读取文件内容
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>返回文件内容的字节数组</returns>
        public static byte[] ReadFile(string filePath)
        {
            byte[] buffer;
            FileStream fileStream = null;
            try
            {
                // The finally block closes the stream even when reading throws, and the exception
                // still reaches the caller.
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                int length = (int)fileStream.Length;    // 获取文件长度
                buffer = new byte[length];              // 创建文件长度大小的缓冲流
                int count,                              // 实际读取的字节数
                    sum = 0;                            // 总共读取字节数
                // Read may return fewer bytes than asked, so the loop keeps filling from offset
                // sum; once sum reaches length the request is for zero bytes, Read returns 0 and
                // the loop ends.
                while ((count = fileStream.Read(buffer, sum, length - sum)) > 0)     // 循环读取, 直到读取结束
                    sum += count;                       // sum 增加实际读取数
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            return buffer;
        }
        /// <summary>
        /// Returns the KB the file would occupy in 4 KB allocation units, loading the whole file
        /// through ReadFile only to learn its byte count.
        /// </summary>
        public static float GetSizeOnDisk(string fileName)
        {
            float size;
            // A part KB counts as a whole one, e.g. 5000 bytes gives 5.
            size = (float)Math.Ceiling(ReadFile(fileName).Length / 1024f);
            float remain;
            float maxSize;
            // Pads up to a 4 KB multiple: 5 KB gives 8; an exact multiple such as 8 stays 8.
            remain = size % 4;
            maxSize = remain == 0 ? 0 : 4 - remain;
            return (size + maxSize);

        }
        /// <summary>
        /// 获取文件所在磁盘的驱动器名
        /// </summary>
        public static string GetDriveName(string fileName)
        {
            // Only the first character is kept, so "D:\\Apps\\a.exe" gives "D:\\", the form
            // GetTotalFreeSpace compares against; a path that does not start with a drive letter
            // yields no real drive name.
            string driveName = fileName.Substring(0,1);
            return (driveName + ":\\");
        }
        /// <summary>
        /// 删除指定目录下的所有.delete文件
        /// </summary>
        /// <param name="sourcePath">操作路径</param>
        public static void DeleteFile(string sourcePath)
        {
            // Only files directly in sourcePath are examined, not subfolders, and the name must
            // end in ".delete" with exactly that case.
            string[] fileNames = System.IO.Directory.GetFiles(sourcePath);
            for (int i = 0; i < fileNames.Length; i++)
            {
                if (fileNames[i].EndsWith(".delete"))
                {
                    File.Delete(fileNames[i]);
                }
            }

        }
        /// <summary>
        /// 指定目录文件恢复
        /// </summary>
        /// <param name="sourcePath">恢复路径</param>
        public static void RecoveryFile(string sourcePath)
        {
            string[] fileNames = System.IO.Directory.GetFiles(sourcePath);
            for (int i = 0; i < fileNames.Length; i++)
            {
                if (fileNames[i].EndsWith(".delete"))
                {
                    // The last dot is the one before "delete", so "C:\\App\\a.dll.delete" is
                    // restored as "C:\\App\\a.dll".
                    int sourseNameIndex = fileNames[i].LastIndexOf('.');
                    string sourceName = fileNames[i].Substring(0, sourseNameIndex);
                    // The backup overwrites a file that an update has written under the original
                    // name since.
                    File.Copy(fileNames[i], sourceName, true);
                    // The backup is removed only after the copy succeeds; a failed copy throws
                    // before this line and leaves the backup in place.
                    File.Delete(fileNames[i]);
                }
            }
        }
        /// <summary>
        /// 获取给定文件的父类目录
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static string GetParentPath(string filePath)
        {
            // Everything before the last backslash is returned, so "Plugins\\x\\a.dll" gives
            // "Plugins\\x"; with no backslash LastIndexOf gives -1 and Substring throws.
            int lastPathIndex = filePath.LastIndexOf("\\");
            string fileParentPath = filePath.Substring(0, lastPathIndex);
            return fileParentPath;
        }
        /// <summary>
        /// 主要修改目录中的只读属性，使删除文件能够执行
        /// </summary>
        public static bool RenameFile(string objPath)
        {
            // Returns true only when the file existed, could be opened for writing, is not
            // read-only and was moved to name.delete; every other outcome, including any
            // exception, gives false.
            if (File.Exists(objPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(objPath);
                try
                {
                    // Opening for writing fails on a read-only or locked file, and the catch turns
                    // that into false.
                    FileStream fs = new FileStream(objPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                    // The stream is closed at once: File.Copy and File.Delete fail on the open
                    // handle, and no path below may leave it open.
                    fs.Close();
                    if ((directoryInfo.Attributes & FileAttributes.ReadOnly) == 0)
                    {
                        // An older backup is deleted first because File.Copy without overwrite
                        // throws when the target exists.
                        if (File.Exists(objPath + ".delete"))
                        {
                            File.Delete(objPath + ".delete");
                        }
                        // The move is a copy followed by a delete; if the delete throws, the catch
                        // returns false with both files present.
                        File.Copy(objPath, objPath + ".delete");
                        File.Delete(objPath);
                        return true;
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// 根据操作类型删除或恢复ListView中文件所在目录的.delete文件
        /// </summary>
        public static void OperateFile(int op, ListView lvUpdateList)
        {
            string relApath = "";
            string fullApath = "";
            string val = "";
            // Column 0 holds the file's relative path with either kind of slash, and column 3
            // picks the base folder: non-empty means the 32-bit Program Files folder, empty means
            // the application root.
            for (int i = 0; i < lvUpdateList.Items.Count; i++)
            {
                // 这里主要是判断文件目录类型是否是FileType表示是一个文件，而DirectoryType则表示目录，toLower是为了字符串统一
                relApath = lvUpdateList.Items[i].SubItems[3].Text;
                if (relApath != null && !relApath.Equals(""))
                {
                    // For "MyApp/bin/a.dll" this gives the MyApp\\bin folder under 32-bit Program
                    // Files; column 0 must contain a folder part here, or GetParentPath throws.
                    fullApath = OSEnvironmentUtil.getX86ProgramFile() + "\\" + FileUtil.GetParentPath(lvUpdateList.Items[i].SubItems[0].Text.Replace("/", "\\"));
                    // op 0 discards the backups once an update is kept, op 1 puts them back; any
                    // other value does nothing for this row.
                    switch (op)
                    {
                        case 0://修改文件
                            FileUtil.DeleteFile(fullApath);//首先将所有相关的.delete文件删除
                            break;
                        case 1://回退文件
                            FileUtil.RecoveryFile(fullApath);//将以.delete结尾的文件恢复，表示回退成功
                            break;
                    }
                }
                else
                { // 如果是文件的话则父类目录就是应用程序目录
                    OSEnvironmentUtil.GetApplicationRoot(out val);
                    fullApath = val;

                    String temp = lvUpdateList.Items[i].SubItems[0].Text.Replace("/", "\\");

                    //如果是当前目录的情况下StartApplication目录
                    if (temp.LastIndexOf("\\") != -1)
                    {
                        // No separator is inserted, so the root value must end with a backslash
                        // for "bin\\a.dll" to resolve to its bin folder.
                        fullApath += FileUtil.GetParentPath(temp);
                    }
                    switch (op)
                    {
                        case 0://修改文件
                            FileUtil.DeleteFile(fullApath);//首先将所有相关的.delete文件删除
                            break;
                        case 1://回退文件
                            FileUtil.RecoveryFile(fullApath);//将以.delete结尾的文件恢复，表示回退成功
                            break;
                    }
                }
            }
        }
    }
}
