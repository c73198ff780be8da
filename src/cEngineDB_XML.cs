/*
 * Finds the system rate libraries by scanning the project's SysDBPath and its subfolders for .dsu
 * and .dsg files that contain a DefRationPath table, and turns each one into a cDataPath through
 * RationPathDataSet. GetmUserDBs is the entry point and reports errors in a message box.
 * ReadSysDBFromXML restores the engine's connection afterwards, because the scan repoints it at
 * each file in turn.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using cJKBasicDB;
using cJkBasicObject;
using cJKTools;
using cJKBasicPart;
using System.IO;

namespace evroLio
{
    /// <summary>
    /// 读取XML格式的数据
    /// </summary>
    public partial class cEngineDB
    {
        
        /// <summary>
        /// 获取指定库名相关的数据库连接（一般为Mdb）
        /// </summary>
        /// <returns>相对应的定额库连接清单</returns>
        public List<cDataPath> GetmUserDBs()
        {
            // Returns null when there is no project or an error occurs; ReadSysDBFromXML also
            // returns null when SysDBPath is empty, and an empty list when no library qualifies.
            try
            {

                if (this.NowProject == null) return null;

                return this.ReadSysDBFromXML();
            }
            catch (Exception er)
            {
                MessageBox.Show("获取定额库出现错误。\n" + er.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
        }

        /// <summary>
        /// 读取系统库。
        /// </summary>
        public List<cDataPath> ReadSysDBFromXML()
        {
            string conn = this.ConnType;
            string dbstring = this.MconnString;
            try
            {
                List<cDataPath> mUserDbs = new List<cDataPath>();
                if (this.NowProject == null) return null;
                if (string.IsNullOrEmpty(this.NowProject.SysDBPath)) return null;

                this.AddMdbDataPathToProject(this.NowProject.SysDBPath, mUserDbs);
                return mUserDbs;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                this.ConnType = conn;
                this.MconnString = dbstring;
            }
        }

        /// <summary>
        /// Scans one folder, then recurses into each subfolder. An error is reported and ends the
        /// scan of this folder and its subfolders, but the parent's loop carries on with its next
        /// subfolder, because each level catches its own errors.
        /// </summary>
        private void AddMdbDataPathToProject(string SearchDir, List<cDataPath> mUserDbs)
        {
            int iFindMdb = 0;
            int iAdd = 0;
            try
            {
                DirectoryInfo mDir = new DirectoryInfo(SearchDir);
                FileInfo[] mFiles = mDir.GetFiles();
                string sExt = "";
                string sUnitName = "";
                //查找当前目录下的mdb文件，
                CreateMDB mDb = new CreateMDB();
                foreach (FileInfo nFind in mFiles)
                {
                    sUnitName = nFind.Name;
                    if (string.IsNullOrEmpty(sUnitName)) continue;

                    sExt = Path.GetExtension(sUnitName).ToLower();
                    switch (sExt)
                    {
                        case ".dsu":
                        case ".dsg":
                            {
                                iFindMdb++;
                                // Each candidate file becomes the engine's connection in turn;
                                // files without a DefRationPath table are skipped without a
                                // message.
                                this.ConnType = "MDB";
                                this.MconnString = nFind.DirectoryName + "\\" + sUnitName;
                                //validata the dbfilestructure
                                if (mDb.ExistTable("DefRationPath", MconnString))
                                {
                                    DataSet myDs = this.GetSQLDataSet("Select * from DefRationPath order by Code", false, false);
                                    cDataPath m_DataPath = this.RationPathDataSet(myDs);
                                    if (m_DataPath != null)
                                    {
                                        m_DataPath.SortName = Path.GetFileNameWithoutExtension(sUnitName);
                                        m_DataPath.OppositePath = SearchDir;
                                        m_DataPath.VeryPath = nFind.FullName;
                                        // .dsg libraries are marked Valuate, and .dsu libraries
                                        // keep their default DataType.
                                        if (Path.GetExtension(sUnitName).ToLower() == ".dsg")
                                            m_DataPath.DataType = cJKBasicTableMould.TablesType.Valuate;
                                        mUserDbs.Add(m_DataPath);
                                        iAdd++;
                                    }
                                }
                                break;
                            }
                    }
                }

                //secondary search  对于子目录递归查找
                DirectoryInfo[] mSubDirs = mDir.GetDirectories();
                if (mSubDirs.Length > 0)
                {
                    foreach (DirectoryInfo nsub in mSubDirs)
                    {
                        this.AddMdbDataPathToProject(SearchDir + "\\" + nsub.Name, mUserDbs);
                    }
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("获取定额库时发生错误。\n" + er.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// 创建项目系统库
        /// </summary>
        public void CreateSysDBFromXML()
        {
            // Asks the project to build the floor's data path only when it has none yet; NowFloor
            // and NowProject must both be available.
            try
            {
                if (this.NowFloor.g_DataPath == null)
                {
                    this.NowProject.CorresFloorDBPath(this.NowFloor);
                }
            }
            catch (Exception er)
            {
                throw er;
            }
        }
    }
}
