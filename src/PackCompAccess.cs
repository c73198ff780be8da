/*
 * Backs up or compacts an Access database file through two static methods. Each method first
 * copies its path arguments into private static fields shared by both methods. Each returns false
 * when the source file does not exist. Any exception during the copy, or during the
 * compact-and-replace sequence, is caught and turned into a false result rather than passed to the
 * caller.
 */
using System;
using System.Windows.Forms;
using JRO;

namespace evroLio
{
   
    public class PackCompAccess
    {
        public PackCompAccess()
        {
        }
        /// <summary>
        /// 备份
        /// </summary>
        /// <param name="sourcepath">源文件</param>
        /// <param name="newpath">备份文件</param>
        /// <returns></returns>

        public static bool BackupAccess(string sourcepath, string newpath)
        {
            bool result;
            // These static fields are overwritten on every call and shared by both methods. Read
            // them only within the same call.
            sourcePath = sourcepath;
            newPath = newpath;
            // A missing source returns false without touching newPath.
            bool flag = !System.IO.File.Exists(sourcePath);
            if (flag)
            {
                result = false;
            }
            else
            {
                try
                {
                    // If the target already exists, the copy throws and the method returns false.
                    System.IO.File.Copy(sourcePath, newPath);
                    result = true;
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 压缩access数据库
        /// </summary>
        /// <param name="sourcepath">源文件</param>
        /// <param name="newpath">新文件</param>
        /// <returns></returns>
        public static bool CompressAccess(string sourcepath, string newpath)
        {
            sourcePath = sourcepath;
            newPath = newpath;
            // Builds Jet 4.0 OLE DB connection strings from the paths. For example, "C:\\d\\x.mdb"
            // gives "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\d\\x.mdb".
            sourceConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + sourcePath;
            newConnection = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + newPath;
            bool flag = !System.IO.File.Exists(sourcePath);
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                try
                {
                    // JRO's stand-in is created directly: there is no COM class to activate.
                    JetEngine jetEngine = new JetEngine();
                    // Compacts into newPath, deletes the source, then renames the compacted copy
                    // to the source path, so the caller's file ends up compacted in place. If
                    // Delete or Move fails after compacting, false is returned and the compacted
                    // copy stays at newPath.
                    jetEngine.CompactDatabase(sourceConnection, newConnection);
                    System.IO.File.Delete(sourcePath);
                    System.IO.File.Move(newPath, sourcePath);
                    result = true;
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Static state written at the start of each public method. These fields hold no value
        /// between calls that either method depends on.
        /// </summary>
        private static string newConnection = string.Empty;
        private static string newPath = string.Empty;
        private static string sourceConnection = string.Empty;
        private static string sourcePath = string.Empty;
    }
}
