/*
 * Keeps a register of opened budget files in the MDB file JkRegister.hist under the project's
 * SysDBPath, and writes process log rows to the web database. FullRegisterFile turns register rows
 * into filings of the active subject, AddRegister inserts or updates a file's row, and
 * DeleteRegister removes rows by path. The register writes use their own cSaveBudgetFile
 * connection, while FullRegisterFile borrows the engine's connection and restores it afterwards.
 * SqlText escapes text values placed inside quoted SQL literals.
 */
using System;
using cJKBasicDB;
using System.Data;
using System.Windows.Forms;
using cJKTools;
using System.IO;
using cJKBasicPart;
using cJkBasicObject;

namespace evroLio
{
    public partial class cEngineDB
    {
        /// <summary>
        /// 读取历史文件记录，并加入当前工作项目
        /// </summary>
        /// <param name="ExeName"></param>
        /// <param name="UserID"></param>
        public void FullRegisterFile(string ExeName, string UserID)
        {
            // The engine's connection is saved here because the register query repoints it;
            // finally restores it whether the read succeeds, returns early or throws.
            string conn = this.ConnType;
            string dbstring = this.MconnString;
            try
            {
                if (this.NowProject == null) return;
                if (this.NowProject.ActiveSubject == null) return;
                string sRegistFile = this.NowProject.SysDBPath + "\\JkRegister.hist";
                // A register file found in the application folder is moved into SysDBPath, but
                // only when SysDBPath has none yet.
                if (!File.Exists(sRegistFile))
                {
                    string sOldFile = Application.StartupPath + "\\JkRegister.hist";
                    if (File.Exists(sOldFile))
                        File.Move(sOldFile, sRegistFile);
                }
                CareteOrTidyMDB cmdb = new CareteOrTidyMDB();
                cmdb.CreateFRegister(sRegistFile);
                this.ConnType = "MDB";
                this.SetConnstring(sRegistFile);
                string sPath = "";
                FileInfo mFile = null;
                CostFiling mFiling = null;
                cValidFloor mFloor = null;
                // Rows come newest first, ordered by bztime descending, so filings are added to
                // the subject in that order.
                string sSql = "select FName,FPath,State,PjStype,PArea,PSumFare,PCostDate,PUpLoadDate,bztime,State from OpenFileInfo order by bztime DESC";
                DataSet dSet = this.GetSQLDataSet(sSql, false, false);
                if (dSet == null) return;
                foreach (DataRow drow in dSet.Tables[0].Rows)
                {
                    sPath = CTools.GetFieldString(drow["FPath"]);
                    if (string.IsNullOrEmpty(sPath)) continue;
                    // Rows whose file no longer exists are skipped but stay in the register.
                    if (!File.Exists(sPath)) continue;
                    mFile = new FileInfo(sPath);
                    if (mFile == null) continue;
                    mFloor = new cValidFloor();
                    mFloor.NowProject = this.NowProject;
                    mFloor.Name = CTools.GetFieldString(drow["FName"]);
                    mFloor.DBSourCeFile = CTools.GetFieldString(drow["FPath"]);
                    mFloor.DsType = CTools.GetFieldInt(drow["PjStype"]);
                    mFloor.Modulus = CTools.GetFieldDouble(drow["PArea"]);
                    mFloor.SaveDate = CTools.GetFieldDate(drow["bztime"]);
                    mFloor.SumCollectFare = CTools.GetFieldDouble(drow["PSumFare"]);
                    mFloor.CostDate = CTools.GetFieldDate(drow["PCostDate"]);
                    mFloor.UpcollectDate = CTools.GetFieldDate(drow["PUpLoadDate"]);
                    // ErrorLen is reset to 0, so ReadMdbToTable will not refuse this file as
                    // damaged.
                    mFloor.ErrorLen = 0;
                    mFiling = mFloor.BulidFiling();
                    if (mFiling != null)
                    {
                        mFiling.ID = 0;
                        mFiling.FlowState = CTools.GetFieldInt(drow["State"]);
                        this.NowProject.ActiveSubject.AddFiling(mFiling);
                    }
                }
                dSet.Clear();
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
        /// 删除历史文件。
        /// </summary>
        /// <param name="sRegistFile"></param>
        /// <returns></returns>
        public bool DeleteRegister(string sRegistFile)
        {

            try
            {
                // Removes every register row with exactly this FPath; an error is shown and gives
                // false.
                if (this.NowProject == null) return false;
                if (string.IsNullOrEmpty(sRegistFile)) return false;
                cSaveBudgetFile mSave = new cSaveBudgetFile();
                mSave.ConnType = "MDB";
                mSave.MconnString = this.NowProject.SysDBPath + "\\JkRegister.hist";
                string sSQL = "Delete * from OpenFileInfo where FPath = '" + SqlText(sRegistFile) + "'";
                return mSave.DoNonQuery(sSQL, null);

            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// 保存文件记录
        /// </summary>
        /// <param name="nFloor">cValidFloor类型工程文件</param>
        /// <param name="NoXml">是否要保存记录为XML格式</param>
        /// <returns></returns>
        public bool AddRegister(cValidFloor nFloor, bool NoXml)
        {
            // Registers only files whose extension is .pks or matches NowProject.Extension()
            // ignoring case; any other file returns false without touching the register. A file
            // ending in .PKS still passes because the extension is lowercased first.
            try
            {
                if (this.NowProject == null) return false;
                if (nFloor == null) return false;
                // A missing name is taken from the file name, e.g. Plan.pks gives Plan.
                if (string.IsNullOrEmpty(nFloor.Name)) nFloor.Name = Path.GetFileNameWithoutExtension(nFloor.DBSourCeFile);
                bool iSave = false;
                string sExt = Path.GetExtension(nFloor.DBSourCeFile).ToLower();
                if (sExt == ".pks")
                    iSave = true;
                else
                    iSave = (string.Compare(sExt, NowProject.Extension(), true) == 0);
                if (iSave)
                {
                    string sDatetime = CTools.GetDatetext(System.DateTime.Now);
                    cSaveBudgetFile mSave = new cSaveBudgetFile();
                    mSave.ConnType = "MDB";
                    mSave.MconnString = this.NowProject.SysDBPath + "\\JkRegister.hist";
                    string nflname = nFloor.Name;
                    double NMeterial = nFloor.Modulus;
                    int nStype = nFloor.DsType;
                    // PSumFare is taken from GetCollectFareFromDepts, not from SumCollectFare.
                    double mUpLoad = nFloor.GetCollectFareFromDepts();
                    string nPath = nFloor.DBSourCeFile;
                    string cCostdat = CTools.GetDatetext(nFloor.CostDate);
                    string pUpdat = CTools.GetDatetext(nFloor.UpcollectDate);
                    string mSql = "";
                    object lFid = mSave.GetExecuteObj("select FID from OpenFileInfo where FPath = '" + SqlText(nPath) + "'");
                    // An existing row for the same FPath has its area, fare, time and state
                    // updated, leaving FName, LockID and PjStype as they were first written;
                    // otherwise a new row is inserted.
                    if (lFid != null)
                    {
                        mSql = "Update OpenFileInfo set PArea = " + NMeterial + ",PSumFare = " + mUpLoad +
                               ",bztime = '" + CTools.GetDatetext(System.DateTime.Now) + "',State=" + nFloor.gPrintFileState + "  where FID = " + Convert.ToInt32(lFid);
                    }
                    else
                    {
                        // Inserting needs NowProject.NowLock, whose ID is stored as LockID.
                        mSql = "Insert into OpenFileInfo (FName,FPath,LockID,PjStype,PArea,PSumFare,bztime,State)   values('" +
                                   SqlText(nflname) + "','" + SqlText(nPath) + "','" + NowProject.NowLock.ID + "'," + nStype + "," + NMeterial + "," +
                                    mUpLoad + ",'" + sDatetime + "'," + nFloor.gPrintFileState + ")";
                    }
                    iSave = mSave.DoNonQuery(mSql, null);
                    mSave.DoCloseDbConnection();
                }
                return iSave;
            }
            catch (Exception er)
            {
                MessageBox.Show(er.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// 写入文件的操作记录，方便总控系统查询与资料管理
        /// </summary>
        /// <param name="iProjID">工程项目对应的ID</param>
        /// <param name="iPactID">工程文件对应的ID</param>
        /// <param name="iProcessID">如果是进度管理系统，则为节点ID</param>
        /// <param name="sLogMark"></param>
        /// <param name="iState"></param>
        /// <returns></returns>
        public bool WriteProcessLog(int iProjID, int iPactID, int iProcessID, string sLogMark, int iState)
        {

            try
            {

                // Needs a lock with a non-zero ID and a web service; any failure, including an
                // exception, returns false. True means the insert affected at least one row.
                if (this.NowProject == null) return false;
                if (this.NowProject.NowLock == null) return false;
                if (this.NowProject.NowLock.ID == 0) return false;
                cJKBasicDB.WPks.BAS mWebs = this.NowProject.g_Webs;
                if (mWebs == null) return false;
                // An empty PactQuarter is logged as "--".
                string mPactQuarter = string.IsNullOrEmpty(this.NowProject.NowLock.PactQuarter) ? "--" : this.NowProject.NowLock.PactQuarter;
                string sWrite = "insert into t_sche_log(commonid,ProjID,TermID, State,wDatetime,UserID,Handlers,vRole,ZJLX,remark)  values(" +
                            iProjID + "," + iPactID + "," + iProcessID + "," + iState + ",'" + System.DateTime.Now.ToLocalTime().ToString() +
                           "'," + this.NowProject.NowLock.ID + ",'" + SqlText(this.NowProject.NowLock.uName) + "','" + SqlText(mPactQuarter) + "','','" + SqlText(sLogMark) + "')";

                return (this.mWebs.DoNonQuery(sWrite, true) > 0);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 转换为SQL字符串常量中的文本
        /// </summary>
        private static string SqlText(string sValue)
        {
            // Doubles single quotes so the value stays inside one quoted literal, e.g. it's
            // becomes it''s; null becomes an empty string.
            return sValue == null ? "" : sValue.Replace("'", "''");
        }


    }
}
