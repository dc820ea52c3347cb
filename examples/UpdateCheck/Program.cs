/*
 * A console tool that runs one update-library operation, chosen by its first argument, and prints
 * what it returned. It exits with 0 when a command completes and 1 when the md5 comparison fails.
 * It exits with 2 after printing usage for a missing or unknown command.
 */
using System;
using System.Collections;
using AutoUpdate;
using com.baidu.utilLibrary;

// UpdateCheck check <server.xml> <local.xml> | download <url> <dir> | md5 <file> <MD5> | backup <file> | restore <dir>
static class Program
{
    static int Main(string[] args)
    {
        // With no arguments the switch gets "", which matches no case and falls through to the
        // usage line.
        switch (args.Length > 0 ? args[0] : "")
        {
            case "check":
                using (AppUpdater updater = new AppUpdater())
                {
                    if (!updater.CheckForUpdate(args[1], args[2], out Hashtable files, out string location, out string version))
                    {
                        Console.WriteLine("no update");
                        return 0;
                    }
                    Console.WriteLine("version " + version + " at " + location);
                    // The Hashtable is read with int keys from 0 to Count-1. Each key holds a
                    // string array of at least six entries, and entry 1 is not printed.
                    for (int i = 0; i < files.Count; i++)
                    {
                        string[] f = (string[])files[i];
                        Console.WriteLine("{0} action={1} folder={2} md5={3} size={4}", f[0], f[2], f[3], f[4], f[5]);
                    }
                }
                return 0;
            case "download":
                using (AppUpdater updater = new AppUpdater { UpdaterUrl = args[1] })
                    updater.DownAutoUpdateFile(args[2], "UpdateList.xml");
                Console.WriteLine("downloaded " + args[2] + "/UpdateList.xml");
                return 0;
            case "md5":
                bool same = MD5Util.CompareMD5(args[1], args[2]);
                Console.WriteLine(same ? "md5 ok" : "md5 mismatch: " + MD5Util.ComputeMD5(args[1]));
                // A mismatch also prints the computed hash, so it can be compared with the
                // expected one.
                return same ? 0 : 1;
            case "backup":
                Console.WriteLine(FileUtil.RenameFile(args[1]) ? "backed up as " + args[1] + ".delete" : "not backed up");
                return 0;
            case "restore":
                FileUtil.RecoveryFile(args[1]);
                Console.WriteLine("restored in " + args[1]);
                return 0;
        }
        Console.WriteLine("usage: UpdateCheck check <server.xml> <local.xml> | download <url> <dir> | md5 <file> <MD5> | backup <file> | restore <dir>");
        return 2;
    }
}
