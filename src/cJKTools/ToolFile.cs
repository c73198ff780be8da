namespace cJKTools
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>File helpers: delete, copy, size, lock check, listing by extension, library paths.</summary>
    public class ToolFile
    {
        /// <summary>Deletes the file (read-only too); true when it is gone afterwards.</summary>
        public static bool DeleFile(string sFile)
        {
            try
            {
                if (File.Exists(sFile))
                {
                    File.SetAttributes(sFile, FileAttributes.Normal);
                    File.Delete(sFile);
                }
                return !File.Exists(sFile);
            }
            catch
            {
                return false;
            }
        }

        public static bool DeletcFile(string sFile) { return DeleFile(sFile); }

        public static bool DeleteDirectory(string sPath, bool bRecursive)
        {
            try
            {
                if (Directory.Exists(sPath)) Directory.Delete(sPath, bRecursive);
                return !Directory.Exists(sPath);
            }
            catch
            {
                return false;
            }
        }

        public static bool CopyFile(string sSource, string sTarget)
        {
            try
            {
                File.Copy(sSource, sTarget, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>The file's length in bytes; a missing file throws.</summary>
        public static int FileSize(string sFile)
        {
            return (int)new FileInfo(sFile).Length;
        }

        /// <summary>True when the file can be opened for exclusive reading and writing (no other program holds it).</summary>
        public static bool CheckAllowOpen(string sFile)
        {
            try
            {
                using (new FileStream(sFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>The files of the folder with the extension (".pks"), or null when the folder is missing.</summary>
        public static List<FileInfo> GetAppointExpand(string sPath, string sExtension)
        {
            if (!Directory.Exists(sPath)) return null;
            return new DirectoryInfo(sPath).GetFiles().Where(f => string.Compare(f.Extension, sExtension, true) == 0).ToList();
        }

        /// <summary>A library path relative to the base folder made full; a path with a drive or a leading separator stays.</summary>
        public static string GetPathName(string sOpposite, string sBasePath)
        {
            if (string.IsNullOrEmpty(sOpposite) || sOpposite.Contains(":") || sOpposite.StartsWith("\\") || sOpposite.StartsWith("/"))
            {
                return sOpposite;
            }
            return (sBasePath ?? "").TrimEnd('\\', '/') + "\\" + sOpposite;
        }
    }
}
