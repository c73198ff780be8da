/*
 * Loads budget files, including zipped ones, into a cValidFloor and keeps timestamped zip backups
 * of project files. ActivationBudgetFile unzips .zip input through GetUnZipFile, wraps the file in
 * a cValidFloor that carries the shared NowProject, and has cDBCost read it. ZipCostFile finds the
 * newest backup with GetZipFileFolderMaxFile, which uses GetZipFiles. It then writes a new backup
 * and deletes the older one when both have the same size.
 */
namespace evroLio
{
    using cJKTools;
    using System;
    using System.IO;
    using System.Windows.Forms;

    public class cBudgetFile
    {
        /// <summary>
        /// Project attached to every floor that ActivationBudgetFile builds; it stays null until a
        /// caller sets it.
        /// </summary>
        private CostProject nowProject = null;

        public CostProject NowProject
        {
            get
            {
                return this.nowProject;
            }
            set
            {
                this.nowProject = value;
            }
        }

        /// <summary>
        /// Returns null when the name is empty, the file or its extracted copy is missing, or
        /// cDBCost.ReadFloorDB reports failure. Exceptions go to the caller. ReadObj is passed
        /// unchanged to ReadFloorDB.
        /// </summary>
        public cValidFloor ActivationBudgetFile(string sFileName, int ReadObj)
        {
            cValidFloor floor;
            try
            {
                if (string.IsNullOrEmpty(sFileName))
                {
                    floor = null;
                }
                else if (!File.Exists(sFileName))
                {
                    floor = null;
                }
                else
                {
                    string fileName = sFileName;
                    string sZipFile = "";
                    // The extension check ignores case. For a zip, the extension is left empty, so
                    // the archive is extracted as .jkb and the path of the .pks copy is read
                    // instead.
                    if (Path.GetExtension(sFileName).ToLower() == ".zip")
                    {
                        sZipFile = this.GetUnZipFile(sFileName, "");
                        fileName = sZipFile;
                    }
                    // GetUnZipFile returns null when extraction fails, and File.Exists(null) is
                    // false, so that failure also ends here with a null result.
                    if (!File.Exists(fileName))
                    {
                        floor = null;
                    }
                    else
                    {
                        cDBCost cost = new cDBCost {
                            OpenType = cJkBasicObject.OpenBudgetType.odbNew
                        };
                        cValidFloor floor2 = new cValidFloor();
                        // The file name must be bound and the project attached before the floor is
                        // handed to cDBCost, which reads into cost.NowFloor.
                        floor2.cGetBudgetFile(fileName);
                        floor2.NowProject = this.NowProject;
                        cost.NowFloor = floor2;
                        if (cost.ReadFloorDB(ReadObj))
                        {
                            // Returns cost.NowFloor rather than floor2, so the result is whatever
                            // object the reader leaves there.
                            floor = cost.NowFloor;
                        }
                        else
                        {
                            floor = null;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return floor;
        }

        /// <summary>
        /// Extracts the archive next to itself, named after the archive with sExten, or .jkb when
        /// sExten is empty. Except for .seri, it copies the result to a .pks file and returns that
        /// path. For D:\p\a.zip this gives D:\p\a.jkb, then D:\p\a.pks is returned. An empty name
        /// returns "", and a failed extraction shows a message and returns null.
        /// </summary>
        public string GetUnZipFile(string sZipFile, string sExten)
        {
            string unZipFile = "";
            string fileName;
            try
            {
                if (string.IsNullOrEmpty(sZipFile))
                {
                    fileName = "";
                }
                else
                {
                    if (string.IsNullOrEmpty(sExten))
                    {
                        sExten = ".jkb";
                    }
                    unZipFile = Path.GetDirectoryName(sZipFile) + @"\" + Path.GetFileNameWithoutExtension(sZipFile) + sExten;
                    // An earlier extract is removed first, so ZipClass always writes to a fresh
                    // target.
                    if (File.Exists(unZipFile))
                    {
                        ToolFile.DeleFile(unZipFile);
                    }
                    if (!ZipClass.UnZipFile(sZipFile, unZipFile, ""))
                    {
                        MessageBox.Show("解压缩失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        fileName = null;
                    }
                    else
                    {
                        string str2 = unZipFile;
                        if (sExten != ".seri")
                        {
                            cReadWriteXML xml = new cReadWriteXML();
                            str2 = Path.GetDirectoryName(sZipFile) + @"\" + Path.GetFileNameWithoutExtension(sZipFile) + ".pks";
                            // Any existing .pks is overwritten, because File.Copy without
                            // overwrite throws if the target exists.
                            if (File.Exists(str2))
                            {
                                File.Delete(str2);
                            }
                            File.Copy(unZipFile, str2);
                        }
                        fileName = str2;
                    }
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                // The intermediate extract is removed, except for .seri where the returned path is
                // this same file.
                if (File.Exists(unZipFile) && (sExten != ".seri"))
                {
                    cJKTools.ToolFile.DeletcFile(unZipFile);
                }
            }
            return fileName;
        }

        /// <summary>
        /// Backs up sFile as prefix_yyyyMMddHHmm plus zExtension in the same folder. The prefix is
        /// the file name before its first underscore. Errors are shown in a message box and never
        /// thrown.
        /// </summary>
        public static void ZipCostFile(string sFile, string zExtension)
        {
            try
            {
                if (string.IsNullOrEmpty(sFile))
                {
                }
                else if (File.Exists(sFile))
                {
                    string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(sFile);
                    // Only an underscore after the first character cuts the name. For
                    // Bridge_old.jkb the prefix is Bridge, and _old keeps its full name.
                    int num = fileNameWithoutExtension.IndexOf('_');
                    if (num > 0)
                    {
                        fileNameWithoutExtension = fileNameWithoutExtension.Substring(0, num);
                    }
                    // The newest backup is looked up before the new one is written; otherwise the
                    // new file would be found as the newest.
                    FileInfo sFileInfo = GetZipFileFolderMaxFile(sFile, fileNameWithoutExtension, zExtension);
                    string fileName = Path.GetDirectoryName(sFile) + @"\" + fileNameWithoutExtension + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + zExtension;
                    // A backup from the same minute has the same name, so it is replaced.
                    if (File.Exists(fileName))
                    {
                        cJKTools.ToolFile.DeletcFile(fileName);
                        // That was the newest backup: the new one takes its place and is not compared with it.
                        sFileInfo = null;
                    }
                    if (cJKTools.ZipClass.Zip(sFile, fileName, ""))
                    {
                        FileInfo info3 = new FileInfo(fileName);
                        // Equal byte length is the only test for a duplicate. When it holds, the
                        // previous newest backup is deleted and only the new one is kept.
                        if ((sFileInfo != null) && (sFileInfo.Length == info3.Length))
                        {
                            sFileInfo.Delete();
                        }
                    }
                    else if (File.Exists(fileName))
                    {
                        cJKTools.ToolFile.DeleFile(fileName);
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("工程文件备份失败！\n" + exception.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Lists entries in the project file's folder whose extension matches sExtension and whose
        /// name before its first underscore equals sName, ignoring case in both tests. It returns
        /// an empty list when nothing matches. It returns null for an empty path, a missing folder
        /// or any exception.
        /// </summary>
        public static System.Collections.Generic.List<System.IO.FileInfo> GetZipFiles(string sProjFile, string sName, string sExtension)
        {
            System.Collections.Generic.List<System.IO.FileInfo> list;
            try
            {
                if (string.IsNullOrEmpty(sProjFile))
                {
                    list = null;
                }
                else
                {
                    string directoryName = System.IO.Path.GetDirectoryName(sProjFile);
                    if (!System.IO.Directory.Exists(directoryName))
                    {
                        list = null;
                    }
                    else
                    {
                        System.Collections.Generic.List<System.IO.FileInfo> list2 = new System.Collections.Generic.List<System.IO.FileInfo>();
                        System.IO.FileInfo item = null;
                        string sName2 = "";
                        int index = 0;
                        string[] fileSystemEntries = System.IO.Directory.GetFileSystemEntries(directoryName);
                        int num3 = 0;
                        while (num3 < fileSystemEntries.Length)
                        {
                            string path = fileSystemEntries[num3];
                            if (System.IO.Path.GetExtension(path).ToLower() == sExtension.ToLower())
                            {
                                sName2 = System.IO.Path.GetFileNameWithoutExtension(path);
                                index = sName2.IndexOf("_");
                                if (index > 0)
                                {
                                    sName2 = sName2.Substring(0, index);
                                }
                                if (string.Compare(sName2, sName, true) == 0)
                                {
                                    item = new System.IO.FileInfo(path);
                                    list2.Add(item);
                                }
                            }
                            num3++;
                        }
                        list = list2;
                    }
                }
            }
            catch
            {
                list = null;
            }
            return list;
        }

        /// <summary>
        /// Returns the matching backup with the latest CreationTime, or null when the file is
        /// missing or none match. The comparison is strict, so on a tie the entry listed first is
        /// kept.
        /// </summary>
        private static FileInfo GetZipFileFolderMaxFile(string sCostFile, string sName, string zExten)
        {
            FileInfo info;
            try
            {
                if (string.IsNullOrEmpty(sCostFile))
                {
                    info = null;
                }
                else if (File.Exists(sCostFile))
                {
                    System.Collections.Generic.List<FileInfo> zipFiles = cBudgetFile.GetZipFiles(sCostFile, sName, zExten);
                    if (zipFiles == null)
                    {
                        info = null;
                    }
                    else
                    {
                        DateTime sCreationTime = DateTime.MinValue;
                        FileInfo info2 = null;
                        System.Collections.Generic.List<FileInfo>.Enumerator enumerator = zipFiles.GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                FileInfo current = enumerator.Current;
                                if (current.CreationTime > sCreationTime)
                                {
                                    sCreationTime = current.CreationTime;
                                    info2 = current;
                                }
                            }
                        }
                        finally
                        {
                            enumerator.Dispose();
                        }
                        info = info2;
                    }
                }
                else
                {
                    info = null;
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return info;
        }
    }
}
