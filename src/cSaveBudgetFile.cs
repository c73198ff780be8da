/*
 * Writes an open unit project (NowFloor) back to its storage and keeps serialized backups of it.
 * SavefloorDB and SaveProcessDB snapshot ConnType and MconnString, point the base connection at
 * the project file, write PJInfo at once through SavePjInfo, then run table savers that only edit
 * in-memory DataTables: most of them first flag existing rows with bDel and unflag each row they
 * match to a live object. RemoveDelRecord turns the flags still set into deletions, then each
 * adapter in g_SqlQuerys updates its table of m_FloorData inside one transaction, rolled back in
 * finally unless Commit was reached. The serialization half writes the floor as binary to a side
 * file and, compressed, into a separate backups database opened by CheckDbHaveBackups; restoring
 * reads either one back through FloorBinder and rebuilds runtime links in ArrangementFloor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.IO;
using cJKTools;
using cJKBasicDB;
using cJkBasicObject;
using cJKBasicPart;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Data.SqlClient;
using cJKBasicKey;

namespace evroLio
{
    /// <summary>
    /// Connection state (ConnType, MconnString, DBConn), NowProject and NowFloor come from
    /// cEngineDB. The methods here that open a database keep copies of ConnType and MconnString and
    /// put them back in finally, because CheckDbHaveBackups and the save paths repoint the shared
    /// connection.
    /// </summary>
    public class cSaveBudgetFile : cEngineDB
    {
        public cSaveBudgetFile()
        {
        }

        ~cSaveBudgetFile()
        {
        }

        #region 文件操作
        /// <summary>
        /// 检查名称
        /// </summary>
        public string CheckNewName(string sName, string sFileName)
        {
            // Returns one of three things: the checked name itself when it is free, the text
            // "exist" when it is taken, or an empty string when there is no project, no web link
            // or any exception. With no file name the check queries the web period table by PName;
            // with a file name only the local file's existence counts and sName is ignored.
            try
            {
                if (string.IsNullOrEmpty(sFileName))
                {
                    if (NowProject == null) return "";
                    if (NowProject.g_Webs == null) return "";
                    // Single quotes in the name are doubled before it goes into the literal, so
                    // ab'c is sent as ab''c, and a null name is sent as an empty string. Any
                    // non-null object returned by GetExecuteObj counts as a clash.
                    Object retobj = NowProject.g_Webs.GetExecuteObj("select FileID from dbo.T_ZJ_GCXMPERIOD where PName = '" + (sName ?? "").Replace("'", "''") + "'");
                    if (retobj != null)
                    {
                        return "exist";
                    }
                    else
                    {
                        return sName;
                    }
                }
                else
                {
                    if (File.Exists(sFileName))
                    {
                        return "exist";
                    }
                    else
                    {
                        return sFileName;
                    }
                }
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region 保存表
        /// <summary>
        /// 保存数据表
        /// </summary>
        public bool SavefloorDB(int SaveType)
        {
            // mTrue is both the result and the commit flag read in finally: it stays false until
            // Commit has run, so any earlier return or exception leads to the rollback there.
            bool mTrue = false;
            string mStr = "";
            OleDbTransaction TMkTra = null;
            // The connection type and string are copied here because the body points MconnString
            // at the project file and SavePjInfo may fill it in; finally writes both copies back
            // whatever the outcome.
            string strSave = ConnType;
            string strBack = MconnString;

            try
            {
                //检查参数
                if (NowProject == null) return false;
                // A project opened from the system MDB is never saved through this path, and
                // neither is a read-only floor or one without a dept map.
                if (OpenType == OpenBudgetType.OpenMDB_System) return false;
                if (NowFloor == null) return false;
                if (NowFloor.fDepts == null) return false;
                if (NowFloor.GetG_OnlyRead()) return false;

                bool bSaveDB = true;
                // The storage kind picks the route. WEB saves nothing and leaves mTrue false, so
                // the method returns false; XML hands the whole floor to cDataXML and succeeds
                // only when its result text begins with "ok"; every other kind falls through to
                // the database path below.
                switch (NowFloor.GetDBConnType().ToUpper())
                {
                    case "WEB":
                        bSaveDB = false;
                        break;
                    case "XML":
                        cDataXML TCDataBaseXML = new cDataXML();
                        TCDataBaseXML.NowProject = NowProject;
                        TCDataBaseXML.NowFloor = NowFloor;
                        String mDBCon = TCDataBaseXML.GetFloorXMLResult(true, null, NowFloor.GetFilePath());
                        mTrue = mDBCon.StartsWith("ok");
                        bSaveDB = false;
                        break;
                }

                if (bSaveDB)
                {
                    //检查文件名称，如果是新开工程，则可能变更了另存为工程名称，需要变更工程存储位置 
                    if (NowFloor.GetG_OnlyRead())
                    {
                        return false;
                    }

                    if (string.IsNullOrEmpty(NowFloor.GetFilePath()))
                    {
                        return false;
                    }
                    String thizDir = NowFloor.GetFilePath();
                    // A missing project file is created from scratch before any table is read from
                    // it, and the floor is stamped with the version number of the running program,
                    // so a floor whose path changed (a new project or Save As) gets a fresh
                    // database at the new location.
                    if (!File.Exists(NowFloor.GetFilePath()))
                    {
                        CareteOrTidyMDB TCreateOrTidy = new CareteOrTidyMDB();
                        TCreateOrTidy.NowProject = NowProject;
                        if (!TCreateOrTidy.CreateCostFile(thizDir, false))
                        {
                            return false;
                        }
                        NowFloor.SetBuildVerID(NowFloor.GetVerNumber(Application.ProductVersion.ToString()));
                    }
                    // Repoints the base connection at the project file; the copy taken at the
                    // start is restored in finally.
                    MconnString = NowFloor.GetFilePath();

                    // Fresh containers for this save: the commit loop below reads back whatever
                    // the savers have loaded into them, and finally sets both to null so the next
                    // save starts from freshly loaded tables.
                    m_FloorData = new DataSet();
                    g_SqlQuerys = new List<cOleDBTable>();

                    //写入PJInfo
                    if (!SavePjInfo(""))
                    {
                        MessageBox.Show("保存工程基本信息失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    // Order matters here. SaveDeptTable and SaveTaskTable both call SaveFormulas
                    // and SaveTaskTable calls SaveTaskResource, so the Formulas and task-resource
                    // tables gather rows from both passes before the single commit. Any saver that
                    // returns false ends the whole save with nothing committed except PJInfo.
                    if (NowFloor.fDepts != null)
                    {
                        //更新主要用户信息，这部分虽然保存slavefloor里面，但是为避免引起信息错误，所以保存DataBase中
                        NowFloor.SetCurrentPartID("");
                        //写入节点表
                        if (!SaveDeptTable()) return false;
                        //写入工程表
                        if (!SaveTaskTable()) return false;
                        //保存注释
                        if (!SaveMarksTable()) return false;
                        //保存项目资源
                        if (!SaveResourceTable(false)) return false;
                        //保存取费
                        if (!SaveFareTable()) return false;
                    }
                    // Only now is the database opened and the transaction begun; up to this point
                    // the savers have edited in-memory DataTables, while PJInfo was already
                    // written by SavePjInfo through its own adapter.
                    if (!base.DoOpenDB()) return false;
                    TMkTra = base.DBConn.BeginTransaction();
                    int intState = 0;
                    // Rows still flagged bDel = true after every saver ran are rows that no live
                    // object claimed; RemoveDelRecord turns them into real deletions so the Update
                    // calls below issue DELETE commands for them.
                    RemoveDelRecord();
                    foreach (cOleDBTable nSQLT in g_SqlQuerys)
                    {
                        if (nSQLT == null) continue;

                        if (nSQLT.m_DbApters == null) continue;
                        mStr = nSQLT.SqlTable;
                        // The command builder derives the INSERT, UPDATE and DELETE commands from
                        // the adapter's select command. Moving that select onto this transaction
                        // and connection makes every table's changes commit or roll back together.
                        OleDbCommandBuilder builder = new OleDbCommandBuilder(nSQLT.m_DbApters);
                        nSQLT.m_DbApters.SelectCommand.Transaction = TMkTra;
                        nSQLT.m_DbApters.SelectCommand.Connection = base.DBConn;
                        // Update matches the data-set table by the name in mStr, which is also
                        // what the error dialog shows, so a failure reports the table being
                        // written; intState adds up the affected rows.
                        intState = intState + nSQLT.m_DbApters.Update(m_FloorData, mStr);
                    }
                    TMkTra.Commit();
                    mTrue = true;
                    // After a successful commit AcceptChanges clears the row states so the
                    // in-memory set agrees with the file; finally drops the set anyway.
                    m_FloorData.AcceptChanges();
                    base.DoCloseDbConnection();
                }

                //保存成功
                if (mTrue == true)
                {
                    //设置保存状态
                    NowFloor.SetNeedSave(0, true);

                    //保存个人工作记录
                    if (!(base.ConnType.ToUpper() != "XML" && base.ConnType.ToUpper() != "MDB"))
                    {
                        // The double negation above means the work record is added only when
                        // ConnType is XML or MDB; a separate cEngineDB instance does it, so this
                        // object's connection state is not touched.
                        cEngineDB TCEngineDB = new cEngineDB();
                        TCEngineDB.NowProject = NowProject;
                        TCEngineDB.AddRegister(NowFloor, false);
                    }
                }
                return mTrue;
            }
            catch (Exception E)
            {
                // mStr names the table being updated when the failure came from the commit loop
                // and is still empty for failures in the earlier steps.
                MessageBox.Show("保存" + mStr + "失败！" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                // The rollback runs only when a transaction was begun and mTrue never became true,
                // that is when Commit was not reached; the transaction is disposed in both cases.
                if (TMkTra != null)
                {
                    if (mTrue == false)
                    {
                        TMkTra.Rollback();
                    }
                    TMkTra.Dispose();
                }
                base.DoCloseDbConnection();

                // Clearing the data set and adapter list, then restoring the saved connection type
                // and string, leaves the object as it was before the call.
                m_FloorData = null;
                g_SqlQuerys = null;
                base.ConnType = strSave;
                base.MconnString = strBack;
            }
        }

        /// <summary>
        /// 保存转换工程
        /// </summary>
        public bool SaveConvertFile(bool Ver10)
        {
            CareteOrTidyMDB TCreateOrTidy = null;
            try
            {
                if (NowFloor == null) return false;
                if (NowFloor.GetG_OnlyRead()) return false;

                // Unlike SavefloorDB, which only creates a missing file, this path always calls
                // CreateCostFile for the project path (creating the folder first when needed) and
                // then stamps the program version onto the floor.
                TCreateOrTidy = new CareteOrTidyMDB();
                TCreateOrTidy.NowProject = NowProject;
                String thizDir = Path.GetDirectoryName(NowFloor.GetFilePath());
                if (!Directory.Exists(thizDir))
                {
                    Directory.CreateDirectory(thizDir);
                }
                if (!TCreateOrTidy.CreateCostFile(NowFloor.GetFilePath(), false))
                {
                    MessageBox.Show("新建工程数据库失败！ ", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                NowFloor.SetBuildVerID(NowFloor.GetVerNumber(Application.ProductVersion.ToString()));
                // The floor is flagged with SetNeedSave(9, true) before the regular save runs, and
                // SavefloorDB's result is returned as is; exceptions from the setup steps are
                // passed on to the caller rather than shown.
                NowFloor.SetNeedSave(9, true);
                return SavefloorDB(0);
            }
            catch (Exception nErr)
            {
                throw nErr;
            }
            finally
            {
                TCreateOrTidy = null;
            }

        }

        #region 工程基本信息

        /// <summary>
        /// 保存摘要信息
        /// </summary>
        public bool SavePjInfo(string SaveItem)
        {
            // Writes one summary row either to PJInfo in an MDB file or to the period table on
            // other connections. SaveItem picks the columns: "mark" only the remark, "schedule"
            // the progress percentages, anything else the full summary. Unlike the other savers it
            // loads its own adapter and writes at once, outside the transaction of SavefloorDB.
            try
            {
                if (NowFloor == null) return false;
                if (NowFloor.GetG_OnlyRead()) return false;

                // XML projects skip this table and report success, so SavefloorDB's PJInfo step
                // never fails for them.
                if (string.Compare(NowFloor.GetDBConnType(), "xml", true) == 0) return true;

                if (!base.DoOpenDB()) return false;
                string mStrT = "";
                // SaveItem must not be null: ToLower on null throws, and the catch turns that into
                // a failure dialog.
                switch (SaveItem.ToLower())
                {
                    case "mark":
                        mStrT = "ProjId,PRemark";
                        break;
                    case "schedule":
                        mStrT = "ProjId,NowCourse,PCode,PerAdvance,PerBail,PerManpower,PerMaterial,PerMachine,PriceWeight";
                        break;
                    default:
                        mStrT = "ProjId,PjInfo,Ver,PStype,PCode,PastWord,PName,BulidVer,LockID,Paragraph,PntType,EnType,InfoPriceName,FareInfo,pjArea,OpenNode,RationPath,AreaCode,gRaState,Relation,dState,PRemark,WorkDuty,"
                            + "NowCourse,HJF,HJD,HJB,HJZ";
                        break;
                }
                String mStr = "";

                // On MDB the whole PJInfo table is loaded, after making sure MconnString points at
                // the project file. On other connections only this project's rows are loaded by
                // web folder, and ID, CommonID and ProjID are added to the select so the row can
                // be matched and created.
                if (string.Compare(ConnType, "MDB", true) == 0)
                {
                    if (string.IsNullOrEmpty(MconnString))
                    {
                        MconnString = NowFloor.GetFilePath();
                    }
                    mStr = "select " + mStrT + " from PJInfo ";
                }
                else
                {
                    mStrT += ",ID,CommonID,ProjID";
                    mStr = "select " + mStrT + " from T_ZJ_GCXMPERIOD where ProjID =" + NowFloor.GetWebFolder();
                }

                DataSet TSinDataSet = new DataSet();
                // GetOleDbAdapter fills the data set under the name PJInfo for either source, so
                // the rest of the method reads one table name.
                OleDbDataAdapter TSinAD = base.GetOleDbAdapter(mStr, TSinDataSet, "PJInfo");
                if (TSinAD == null) return false;
                if (TSinDataSet == null) return false;
                DataTable TCurrTa = TSinDataSet.Tables["PJInfo"];
                DataRow mRow = null;
                //查工程表
                DataColumn[] keyColumnsload = new DataColumn[1];

                // MDB rows are keyed by ProjId and matched to the web folder value; web rows are
                // keyed by ID and matched to the period id. A missing MDB row is created with only
                // ProjId, a missing web row with CommonID set to the period id and ProjID set to
                // the web folder.
                if (string.Compare(ConnType, "MDB", true) == 0)
                {
                    keyColumnsload[0] = TCurrTa.Columns["ProjId"];
                    TCurrTa.PrimaryKey = keyColumnsload;
                    mRow = TCurrTa.Rows.Find(NowFloor.GetWebFolder());
                    if (mRow == null)
                    {
                        mRow = TCurrTa.NewRow();
                        mRow["ProjId"] = NowFloor.GetWebFolder();
                        TCurrTa.Rows.Add(mRow);
                    }
                }
                else    //web
                {
                    keyColumnsload[0] = TCurrTa.Columns["ID"];
                    TCurrTa.PrimaryKey = keyColumnsload;
                    mRow = TCurrTa.Rows.Find(NowFloor.GetPeriodID());
                    if (mRow == null)
                    {
                        mRow = TCurrTa.NewRow();
                        mRow["CommonID"] = NowFloor.GetPeriodID();
                        mRow["ProjID"] = NowFloor.GetWebFolder();
                        TCurrTa.Rows.Add(mRow);
                    }
                }

                switch (SaveItem.ToLower())
                {
                    case "mark":
                        mRow["PRemark"] = NowFloor.GetExplainMark();
                        break;
                    case "schedule":
                        // Saving the schedule always writes 90 into NowCourse. PriceWeight is
                        // written only when the floor returns one, so a null keeps the stored
                        // value.
                        mRow["NowCourse"] = 90;
                        mRow["PCode"] = NowFloor.GetPCode();
                        mRow["PerAdvance"] = NowFloor.GetPerAdvance();
                        mRow["PerBail"] = NowFloor.GetPerBail();
                        mRow["PerManpower"] = NowFloor.GetPerManpower();
                        mRow["PerMaterial"] = NowFloor.GetPerMaterial();
                        mRow["PerMachine"] = NowFloor.GetPerMachine();
                        if (NowFloor.GetPriceWeight() != null)
                        {
                            mRow["PriceWeight"] = NowFloor.GetPriceWeight();
                        }
                        break;
                    default:
                        // Fare totals are recalculated before any of them is copied:
                        // CalcultateTotalProceFare in Gantt state, CalcultateCollectFare("") in
                        // every other state. Without a calculate dept the stored values are copied
                        // as they stand.
                        if (NowFloor.gCalculateDept != null)
                        {
                            if (NowProject.gProgramState == seldaNiaClassAlly.EngineWorkState.Gantt)
                            {
                                NowFloor.gCalculateDept.CalcultateTotalProceFare();
                            }
                            else
                            {
                                NowFloor.gCalculateDept.CalcultateCollectFare("");
                            }
                        }

                        mRow["Ver"] = Application.ProductVersion.ToString();
                        mRow["PStype"] = NowFloor.GetPjType();
                        mRow["PCode"] = NowFloor.GetPCode();
                        mRow["PastWord"] = NowFloor.FPassWord;
                        mRow["pName"] = NowFloor.GetProjectName();
                        mRow["LockID"] = NowFloor.GetUserName();
                        mRow["Paragraph"] = NowFloor.GetParagraph();
                        mRow["PntType"] = NowFloor.GetPriceType();
                        mRow["EnType"] = NowFloor.GetEnType();
                        mRow["AreaCode"] = NowFloor.GetAreaCode();
                        mRow["pjArea"] = NowFloor.GetProjectArea();
                        mRow["PjInfo"] = NowFloor.GetPJInfo();
                        mRow["WorkDuty"] = NowFloor.GetWorkDuty();
                        mRow["dState"] = NowFloor.GetDataState();
                        // The remark is overwritten only when the floor has a non-empty one, so an
                        // empty explain mark keeps what the database holds.
                        if (!string.IsNullOrEmpty(NowFloor.GetExplainMark()))
                        {
                            mRow["PRemark"] = NowFloor.GetExplainMark();
                        }

                        // Gantt state writes only HJD, HJB and HJZ, taken from the process
                        // GetAppProces returns, and skips them when none is returned. Every other
                        // state writes build version, course, HJF, ration path, relation and fare
                        // info instead, so each state leaves the other state's columns untouched.
                        if (NowProject.gProgramState == seldaNiaClassAlly.EngineWorkState.Gantt)   //市场工程
                        {
                            cJkProces TMarketProce = NowFloor.GetAppProces("", true);
                            if (TMarketProce != null)
                            {
                                mRow["HJD"] = TMarketProce.CostOutput;
                                mRow["HJB"] = TMarketProce.CostOuter;
                                mRow["HJZ"] = TMarketProce.CostAdjust;
                            }
                        }
                        else
                        {
                            mRow["BulidVer"] = NowFloor.GetVersion();
                            mRow["NowCourse"] = NowFloor.GetFState();
                            mRow["HJF"] = NowFloor.GetTolFare();
                            mRow["RationPath"] = NowFloor.GetPRationPath();
                            mRow["gRaState"] = NowFloor.GetRaState();
                            mRow["Relation"] = NowFloor.GetBZExpress();
                            mRow["InfoPriceName"] = NowFloor.mInfoPriceName;
                            mRow["FareInfo"] = NowFloor.GetFloorInfo();
                        }
                        // OpenNode records the PartID of the dept being worked on, or an empty
                        // string when there is none.
                        mRow["OpenNode"] = (NowFloor.GetWorkDept() == null ? "" : NowFloor.GetWorkDept().GetPartID());

                        break;
                }
                // The builder supplies the write commands for the single-table select. Update
                // returns the number of rows written, and a result of zero is reported as an error
                // and returns false.
                OleDbCommandBuilder builder = new OleDbCommandBuilder(TSinAD);
                int nMax = TSinAD.Update(TCurrTa);
                if (nMax == 0)
                {
                    MessageBox.Show("写入工程基本信息发生错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                return true;

            }
            catch (Exception E)
            {
                MessageBox.Show("写入工程基本信息发生错误！" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                // Closes the connection opened above on every path, early returns included.
                base.DoCloseDbConnection();
            }
        }
        #endregion

        #region 保存节点表
        /// <summary>
        /// Mirrors every saveable dept node of the floor into the dept DataTable. Nodes that
        /// IsBDNovalid reports have their formulas flagged and their row deleted; the others get a
        /// row found or created by PartID, and only nodes with pending changes get their columns
        /// refreshed. Nothing reaches the file here; the caller's commit does that.
        /// </summary>
        private bool SaveDeptTable()
        {
            List<cDept> tnCDel = null;
            try
            {
                if (NowFloor == null) return false;
                if (NowFloor.fDepts == null) return false;

                //对应表名
                DataTable mCurrSqlTable = GetAppointDBTable("dept", "", false);
                if (mCurrSqlTable == null) return false;

                //切换为有分部分项时，节点表最外层修改为自动对应
                if (NowProject.gProgramState != seldaNiaClassAlly.EngineWorkState.Gantt)
                {
                    // Open mode 4, which ArrangementFloor sets on a restored floor, first flags
                    // every loaded row for deletion outside Gantt state. Only rows whose node
                    // reaches the full column write below get bDel = false again; every other row
                    // still flagged is removed by RemoveDelRecord at commit.
                    if (NowFloor.GetOpenMode() == 4)
                    {
                        foreach (DataRow mDr in mCurrSqlTable.AsEnumerable())
                        {
                            mDr["bDel"] = true;
                        }
                    }
                }

                // Optional columns are probed once, so the same code serves project files whose
                // dept table has no JSGZ or GCNR column.
                bool HaveJsGz = !(mCurrSqlTable.Columns["JSGZ"] == null);
                bool HaveGcNr = !(mCurrSqlTable.Columns["GCNR"] == null);

                cBudgetTerm TTepTerm = null;
                //数据表行
                DataRow mSqlRow = null;
                tnCDel = new List<cDept>();
                string sPartID = "";
                string noSid = "";
                //拷贝项目集费，用于保存取费
                bool mPjfareSet = false;
                foreach (cDept nC in NowFloor.fDepts.Values)
                {
                    if (nC == null) continue;
                    //已经删除的节点，不处理
                    if (nC.GetIsTemporary()) continue;
                    // In Gantt state a node is skipped when GetShowPrice is 0. Outside it a node
                    // is skipped when its ParState is 10 or more, or when its own state value
                    // compares above Gantt.
                    if (NowProject.gProgramState == seldaNiaClassAlly.EngineWorkState.Gantt)  //市场工程，限制是否显示价格
                    {
                        if (nC.GetShowPrice() == 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (nC.ទ() > seldaNiaClassAlly.EngineWorkState.Gantt || !(nC.GetParState() < 10))   //不是市场工程，不保存市场变化节点
                        {
                            continue;
                        }
                    }
                    // PartID is the row key, so a node without one cannot be matched and is
                    // skipped.
                    if (string.IsNullOrEmpty(nC.GetPartID())) continue;
                    mPjfareSet = false;
                    sPartID = nC.GetPartID();
                    // A node that IsBDNovalid reports is dropped: its formula rows are flagged
                    // through SaveFormulas with onlyDelete, and its row, when found, is deleted
                    // and its row state reset to 0. Its save flag is not cleared, because that
                    // reset sits only in the else branch.
                    if (NowFloor.IsBDNovalid(nC))
                    {
                        tnCDel.Add(nC);
                        //删除计算式
                        if (!SaveFormulas(nC, null, true))
                        {
                            return false;
                        }
                        // Rows.Find needs a primary key on the loaded table; the value looked up
                        // is the node's PartID.
                        mSqlRow = mCurrSqlTable.Rows.Find(nC.GetPartID());
                        if (mSqlRow != null)
                        {
                            nC.SetRowState(0);
                            mSqlRow.Delete();
                        }
                    }
                    else
                    {
                        mSqlRow = mCurrSqlTable.Rows.Find(sPartID);
                        if (mSqlRow == null)
                        {
                            // A new row gets only its key here and the node is put into state 9
                            // through both setters; the other columns are filled only when the
                            // node also has pending changes below.
                            mSqlRow = mCurrSqlTable.NewRow();
                            mSqlRow["PartID"] = sPartID;
                            mCurrSqlTable.Rows.Add(mSqlRow);
                            nC.__n7e6de8310002e8a3b1672ab1(9);
                            nC.SetRowState(9);
                        }
                        // GetWillSave above 0 marks pending changes. With a price shown only
                        // xMount is written unless ParState is 10 or more; with no price shown the
                        // full column set is always written. Example: ShowPrice 1 and ParState 3
                        // write xMount only; ShowPrice 1 and ParState 12 write every column.
                        if (nC.GetWillSave() > 0)
                        {
                            if (nC.GetShowPrice() > 0)
                            {
                                mSqlRow["xMount"] = nC.GetSbdj();
                                mPjfareSet = nC.GetParState() >= 10;
                            }
                            else
                            {
                                mPjfareSet = true;
                            }

                            if (mPjfareSet)
                            {
                                // The live parent's PartID is handed to the node through the
                                // odd-named setter before GetParentID is read, so Parent is
                                // written from the current parent object when there is one.
                                if (nC.GetParentDept() != null)
                                {
                                    nC.__n353581f5e56762bc03effb33(nC.GetParentDept().GetPartID());
                                }
                                mSqlRow["Parent"] = nC.GetParentID();
                                mSqlRow["sWBSID"] = nC.GetNumber();
                                mSqlRow["WOrder"] = nC.GetXuhao();
                                mSqlRow["WName"] = nC.GetDescrip().Trim();
                                mSqlRow["Amount"] = nC.GetAmount();
                                mSqlRow["xMount"] = nC.GetSbdj();
                                mSqlRow["Unit"] = nC.GetUnit();
                                mSqlRow["pStype"] = nC.GetNodeType();
                                mSqlRow["BlnMain"] = nC.GetIsMainMeasures();
                                mSqlRow["Expressions"] = nC.GetExpressions();
                                mSqlRow["BOQ"] = nC.GetShowID();
                                mSqlRow["aDecimalt"] = nC.GetFaraDigital();
                                // Node types below 50 store their total fare; types 50 and above
                                // store GetSbdj in TotalFare, the same value as xMount.
                                if (nC.GetNodeType() < 50)
                                {
                                    mSqlRow["TotalFare"] = nC.GetTotalFare();
                                }
                                else
                                {
                                    mSqlRow["TotalFare"] = nC.GetSbdj();
                                }
                                mSqlRow["nTaxFare"] = nC.GetTaxFare();
                                mSqlRow["DeTotalFare"] = nC.GetEquivalent();
                                mSqlRow["FColligate"] = nC.GetColligateFare();
                                mSqlRow["OtherFare"] = nC.GetQt2Fare();
                                mSqlRow["WriteFare"] = nC.GetQt3Fare();
                                mSqlRow["ZCSBFare"] = nC.GetQtHFare();

                                mSqlRow["Modulus"] = nC.GetModulus();
                                mSqlRow["qFareType"] = nC.GetFareType();
                                mSqlRow["gCalType"] = nC.GetCalType();
                                mSqlRow["StateID"] = nC.StateID;
                                mSqlRow["ControlFare"] = nC.GetQtCFare();

                                mSqlRow["speciality"] = nC.GetSortCode();
                                mSqlRow["WorkDutyID"] = nC.GetWorkDuty();

                                mSqlRow["LockState"] = nC.GetLockState();
                                mSqlRow["NoOpen"] = nC.GetNoOpen();

                                mSqlRow["bDel"] = false;

                                // PjFareSet is written only when the node returns a non-null
                                // value, otherwise the stored value stays.
                                noSid = nC.GetPjFareSet();
                                if (noSid != null)
                                {
                                    mSqlRow["PjFareSet"] = noSid;
                                }

                                //公共属性

                                if (string.IsNullOrEmpty(nC.GetBondParent()))
                                {
                                    // iBond packs kind and parent on two lines: kind K with parent
                                    // P becomes "K\nP"; a node without a bond parent stores an
                                    // empty string.
                                    mSqlRow["iBond"] = "";
                                }
                                else
                                {
                                    mSqlRow["iBond"] = nC.GetBondKind() + "\n" + nC.GetBondParent();
                                }

                                mSqlRow["FareChange"] = nC.GetFareState();
                                mSqlRow["vBackColor"] = nC.GetBackColor();
                                mSqlRow["deMark"] = nC.GetDeMark();

                                // ResultFare comes from the price term that matches the node's
                                // current term id; when there is no such term the column keeps its
                                // stored value.
                                TTepTerm = nC.GetFareValues(nC.GetTermID(), false);
                                if (TTepTerm != null)
                                {
                                    mSqlRow["ResultFare"] = TTepTerm.ᜅ();
                                }

                                // The Apply columns are written only in Judge state, and
                                // ApplyResult only when it is non-empty.
                                if (NowProject.gProgramState == seldaNiaClassAlly.EngineWorkState.Judge)
                                {
                                    mSqlRow["ApplyID"] = nC.GetApplyID();
                                    mSqlRow["ApplyNum"] = nC.GetApplyNum();
                                    mSqlRow["ApplyPrice"] = nC.GetApplyPrice();
                                    mSqlRow["ApplyFare"] = nC.GetApplyFare();
                                    if (!string.IsNullOrEmpty(nC.GetApplyResult()))
                                    {
                                        mSqlRow["ApplyResult"] = nC.GetApplyResult();
                                    }
                                }
                                //费用分析
                                mSqlRow["AnalyseBranch"] = nC.GetAnalyseBranch();
                                mSqlRow["AnalyseItem"] = nC.GetAnalyseItem();
                                mSqlRow["Applysemodulus"] = nC.GetApplySeModulus();
                                //工程重点难点
                                if (HaveJsGz)
                                {
                                    // Each optional text column is written only when the column
                                    // exists and the node's value is not null.
                                    if (nC.GetStrJSGZ() != null)
                                    {
                                        mSqlRow["JSGZ"] = nC.GetStrJSGZ();
                                    }
                                }
                                if (HaveGcNr)
                                {
                                    if (nC.GetStrGCNR() != null)
                                    {
                                        mSqlRow["GCNR"] = nC.GetStrGCNR();
                                    }
                                }
                            }

                            //保存工程量表达式
                            if ((nC.GetNodeType() >= 50))
                            {
                                // Only nodes of type 50 and above keep quantity formulas; they are
                                // written when the odd-named check returns true, and a formula
                                // failure aborts the whole dept save.
                                if (nC.__n9d088a6996e792cf3545a42f(null))
                                {
                                    if (!SaveFormulas(nC, null, false))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                        // The save flag and node state are cleared after the row is handled,
                        // including for nodes that had no pending changes.
                        nC.SetSaveFlag(0);
                        nC.__n7e6de8310002e8a3b1672ab1(0);
                    }
                }
                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("保存清单或节点发生错误！" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                tnCDel = null;
            }
        }


        #endregion

        #region 保存工程表
        /// <summary>
        /// 保存工程表
        /// </summary>
        private bool SaveTaskTable()
        {
            //用于存储需要删除的工程
            string sPartID = "";
            List<cTask> tnCDel = null;
            try
            {
                if (NowFloor == null) return false;
                // A floor without a task map has nothing to write and counts as success, whereas a
                // missing dept map is rejected before any saver runs.
                if (NowFloor.fTasks == null)
                {
                    return true;
                }

                //对应表名
                DataTable TvCurrtask = GetAppointDBTable("task", "", false);
                if (TvCurrtask == null) return false;


                //切换为有分部分项时，工程表自动对应
                if (NowProject.gProgramState != seldaNiaClassAlly.EngineWorkState.Gantt)
                {
                    // Same open-mode-4 sweep as the dept table: every loaded row is flagged, and
                    // only tasks that reach the full column write unflag their row.
                    if (NowFloor.GetOpenMode() == 4)
                    {
                        foreach (DataRow mDr1 in TvCurrtask.AsEnumerable())
                        {
                            mDr1["bDel"] = true;
                        }
                    }
                }

                // Optional columns are probed once so task tables that lack any of them still
                // save.
                bool HaveJsGz = !(TvCurrtask.Columns["JSGZ"] == null);
                bool HaveGcNr = !(TvCurrtask.Columns["GCNR"] == null);
                bool HaveFO = !(TvCurrtask.Columns["FareOrigin"] == null);
                bool HaveRemark5 = !(TvCurrtask.Columns["Remark5"] == null);
                bool HaveRemark7 = !(TvCurrtask.Columns["Remark7"] == null);

                bool HaveBulidUserID = !(TvCurrtask.Columns["BulidUserID"] == null);

                bool mPjfareSet = false;
                tnCDel = new List<cTask>();

                //具体使用的表格行
                DataRow mSqlRow = null;
                foreach (cTask nC in NowFloor.fTasks.Values)
                {
                    // Null and temporary tasks, and tasks without a PartID, never reach the table.
                    if (nC == null || nC.GetIsTemporary() || string.IsNullOrEmpty(nC.GetPartID())) continue;

                    // Same price filter as dept nodes in Gantt state; outside it only the state
                    // comparison against Gantt excludes a task, and ParState plays no part.
                    if (NowProject.gProgramState == seldaNiaClassAlly.EngineWorkState.Gantt)   //市场工程，限制是否显示价格
                    {
                        if (nC.GetShowPrice() == 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (nC.ទ() > seldaNiaClassAlly.EngineWorkState.Gantt)   //不是市场工程，不保存市场变化节点
                        {
                            continue;
                        }
                    }

                    mPjfareSet = false;
                    sPartID = nC.GetPartID();
                    // A dropped task loses its formula rows and every resource-allocation row
                    // (saveMode 2 in SaveTaskResource deletes them), then its own row. When the
                    // row is found the loop continues before the state reset at the bottom; when
                    // it is not found that reset still runs.
                    if (NowFloor.IsBDNovalid(nC))    //清空子目
                    {
                        tnCDel.Add(nC);
                        //删除计算式
                        if (!SaveFormulas(nC, null, true))
                        {
                            return false;
                        }
                        //将资源分配表同时保存
                        SaveTaskResource(null, nC.GetPartID(), null, 2);
                        mSqlRow = TvCurrtask.Rows.Find(sPartID);
                        if (mSqlRow != null)
                        {
                            mSqlRow.Delete();
                            continue;
                        }
                    }
                    else
                    {
                        mSqlRow = TvCurrtask.Rows.Find(sPartID);
                        if (mSqlRow == null)
                        {
                            // A new task row also turns on HasRes, so its resource rows are
                            // written below even when the task had no resources flagged.
                            mSqlRow = TvCurrtask.NewRow();
                            mSqlRow["PartID"] = sPartID;
                            TvCurrtask.Rows.Add(mSqlRow);
                            nC.__n7e6de8310002e8a3b1672ab1(9);
                            nC.SetHasRes(true);
                            nC.ᜍ(9);
                        }

                        // Same rule as the dept table: a shown price writes xMount and needs
                        // ParState of 10 or more for the rest; no shown price always writes every
                        // column.
                        if (nC.GetWillSave() > 0)
                        {
                            if (nC.GetShowPrice() > 0)
                            {
                                mSqlRow["xMount"] = nC.GetSbdj();
                                if (!(nC.GetParState() < 10))
                                {
                                    mPjfareSet = true;
                                }
                            }
                            else
                            {
                                mPjfareSet = true;
                            }

                            if (mPjfareSet)
                            {
                                mSqlRow["vBackColor"] = nC.GetBackColor();
                                mSqlRow["RationID"] = nC.GetNumber();
                                mSqlRow["Name"] = nC.GetDescrip().Trim();
                                // Description and unit are trimmed here; a null value from either
                                // getter would throw and end the task save through the error
                                // dialog.
                                mSqlRow["Unit"] = nC.GetUnit().Trim();
                                mSqlRow["Amount"] = nC.GetAmount();
                                mSqlRow["aDecimalt"] = nC.GetFaraDigital();
                                mSqlRow["TotalFare"] = nC.GetSbdj();
                                mSqlRow["WkFare"] = nC.GetRResu();
                                mSqlRow["StFare"] = nC.GetCResu();
                                mSqlRow["MaFare"] = nC.GetJResu();
                                mSqlRow["FacilityFare"] = nC.GetEquipmentPrice();
                                mSqlRow["WBSID"] = nC.GetParentID();
                                mSqlRow["WOrder"] = nC.GetOrder();
                                mSqlRow["MeRationID"] = nC.GetShowID();

                                mSqlRow["WkNum"] = nC.GetLabourAmount();
                                mSqlRow["SType"] = nC.GetNodeType();

                                mSqlRow["Expressions"] = nC.GetExpressions();

                                mSqlRow["DrTotalFare"] = nC.GetBasePrice();
                                mSqlRow["DrWkFare"] = nC.GetLabourBase();
                                mSqlRow["DrStFare"] = nC.GetMaterialBase();
                                mSqlRow["DrMaFare"] = nC.GetMachineBase();

                                mSqlRow["WJJFare"] = nC.GetMainMaterialPrice();
                                mSqlRow["qFareType"] = nC.GetFareType();
                                mSqlRow["WriteFare"] = nC.GetQt3Fare();
                                mSqlRow["OtherFare"] = nC.GetQt2Fare();

                                mSqlRow["ConsuFare1"] = nC.GetExtraFee1();
                                mSqlRow["ConsuFare2"] = nC.GetExtraFee2();
                                mSqlRow["gCalType"] = nC.GetCalType();
                                mSqlRow["nTaxFare"] = nC.GetTaxFare();

                                mSqlRow["StFareKS"] = nC.GetStateFaraKS();
                                mSqlRow["MaFareKS"] = nC.GetMaFareKS();
                                mSqlRow["WJJFareKS"] = nC.GetWJJFareKS();
                                mSqlRow["FacilityFareKS"] = nC.GetFacilityFareKS();
                                // WJJFareLS is reset to 0 on every full write.
                                mSqlRow["WJJFareLS"] = 0;
                                //实施招标
                                if (NowProject.gProgramState == seldaNiaClassAlly.EngineWorkState.Judge)
                                {
                                    mSqlRow["ApplyID"] = nC.GetApplyID();
                                    mSqlRow["ApplyNum"] = nC.GetApplyNum();
                                    mSqlRow["ApplyPrice"] = nC.GetApplyPrice();
                                    mSqlRow["ApplyFare"] = nC.GetApplyFare();
                                }

                                //系数
                                mSqlRow["tModulus"] = nC.GetModulus();
                                mSqlRow["wkModu"] = nC.GetRmodu();
                                mSqlRow["stModu"] = nC.GetCmodu();
                                mSqlRow["maModu"] = nC.GetJmodu();
                                mSqlRow["QtModu"] = nC.GetDispModu();

                                //备注
                                mSqlRow["TaskMark"] = nC.GetPrintItem();

                                mSqlRow["TBond"] = nC.GetBond();
                                if (string.IsNullOrEmpty(nC.GetBondParent()))
                                {
                                    mSqlRow["RBond"] = "";
                                }
                                else
                                {
                                    // RBond packs bond kind and parent as "kind\nparent", or an
                                    // empty string when there is no bond parent.
                                    mSqlRow["RBond"] = nC.GetBondKind() + "\n" + nC.GetBondParent();
                                }
                                if (HaveJsGz)
                                {
                                    mSqlRow["JSGZ"] = nC.GetStrJSGZ();
                                }
                                if (HaveGcNr)
                                {
                                    mSqlRow["GCNR"] = nC.GetStrGCNR();
                                }
                                // Each optional column is written only when the loaded table has
                                // it.
                                if(HaveFO)
                                {
                                    mSqlRow["FareOrigin"] = nC.GetExceptID();
                                }
                                if (HaveRemark5)
                                {
                                    mSqlRow["Remark5"] = nC.GetPjFareSet();
                                }
                                if (HaveRemark7)
                                {
                                    mSqlRow["Remark7"] = nC.GetInfoType();
                                }
                                mSqlRow["bDel"] = false;


                                //当前价格条件
                                cBudgetTerm TTepTerm = nC.GetFareValues(nC.GetTermID(), false);
                                // ResultFare is written from the task's current price term when
                                // one exists.
                                if (TTepTerm != null)
                                {
                                    mSqlRow["ResultFare"] = TTepTerm.ᜅ();
                                }
                            }


                        }

                        //保存项目资源
                        if ((nC.GetHasRes()))//有分配资源才需要保存，增强稳定性
                        {
                            // tiMinNum is 1 for a new task and 0 otherwise and becomes
                            // SaveTaskResource's saveMode; both values take the flag-then-rewrite
                            // path there, and only 2 deletes rows outright.
                            int tiMinNum = (nC.GetIsNew() ? 1 : 0);
                            if (!SaveTaskResource(nC.GetReTask(), nC.GetPartID(), null, tiMinNum))
                            {
                                return false;
                            }
                        }
                        //保存工程量表达式
                        if (nC.__n9d088a6996e792cf3545a42f(null))
                        {
                            // Unlike the dept path, the task save goes on whatever SaveFormulas
                            // returns; its own catch already shows a dialog.
                            SaveFormulas(nC, null, false);
                        }
                    }
                    // The task's state and save flag are cleared for every task that was not
                    // dropped with a found row.
                    nC.__n7e6de8310002e8a3b1672ab1(0);
                    nC.SetSaveFlag(0);
                }
                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("保存子目发生错误！" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                tnCDel = null;
            }
        }

        /// <summary>
        /// 保存项目单位“定额资源-资源分配表”
        /// </summary>
        private bool SaveTaskResource(List<cReTask> reTasks, string partID, string termID, int saveMode)
        {
            // Keeps the task-resource table in step with one task's resource list. Every existing
            // row of partID is first deleted (saveMode 2) or flagged bDel; then each live entry of
            // reTasks re-finds or creates its row and clears the flag, so entries gone from the
            // list are deleted at commit.
            try
            {
                // An empty partID matches no row and counts as success.
                if (string.IsNullOrEmpty(partID)) return true;
                //检查工程表
                DataTable TExpressions = GetAppointDBTable("taskresource", "", false);
                if (TExpressions == null) return false;
                // The key count decides the lookup below: above 1 means a pair key of PartID and
                // resource key, otherwise a single text key of the form PartID#resource.
                int TiIndex = GetIndexCound("taskresource");

                //检查信息，删除原有数据：1、删除不再使用的。2、标记全部不使用的，避免遗留数据影响数据统计
                if (string.IsNullOrEmpty(termID))
                {
                    // Deleted rows are filtered out first because reading a field of a deleted row
                    // throws; the PartID comparison is on the field's text.
                    foreach (DataRow TmpDr in TExpressions.AsEnumerable().Where(dataRow => dataRow.RowState != DataRowState.Deleted && dataRow["PartID"].ToString() == partID))
                    {
                        if (saveMode == 2)
                        {
                            TmpDr.Delete();
                        }
                        else
                        {
                            if (TmpDr.RowState != DataRowState.Deleted)
                            {
                                TmpDr["bDel"] = true;
                            }
                        }
                    }
                }
                // Mode 2 stops after the deletions. A non-empty termID skips the sweep above.
                if (saveMode == 2)
                {
                    return true;
                }
                // A null list leaves every existing row of the task flagged, so all of them are
                // removed at commit.
                if (reTasks == null) return true;

                string sReID = "";

                //工程与定额资源的关系
                bool HaveIDColumn = !(TExpressions.Columns["ID"] == null);

                sReID = "";
                DataRow mSqlRow = null;
                foreach (cReTask nResT in reTasks)
                {
                    if (nResT == null) continue;
                    if (string.IsNullOrEmpty(nResT.ᜋ())) continue;

                    // Entries for which GetIhave is true are skipped, so their rows stay flagged
                    // and are dropped at commit.
                    if (nResT.GetIhave()) continue;

                    // Example: partID "T5" and resource key "R12" give the single key "T5#R12", or
                    // the pair ("T5", "R12") when the table has two key columns.
                    sReID = partID + "#" + nResT.ᜋ();
                    if (TiIndex > 1)   //主键2个
                    {
                        object[] keysSave = { partID, nResT.ᜋ() };
                        mSqlRow = TExpressions.Rows.Find(keysSave);
                    }
                    else
                    {
                        mSqlRow = TExpressions.Rows.Find(sReID);
                    }

                    //查找不到则创建
                    if (mSqlRow == null)
                    {
                        mSqlRow = TExpressions.NewRow();
                        // ID is set only on tables that have that column; every new row gets ReID
                        // and PartID.
                        if (HaveIDColumn)
                        {
                            mSqlRow["ID"] = sReID;
                        }
                        mSqlRow["ReID"] = nResT.ᜋ();
                        mSqlRow["PartID"] = partID;
                        TExpressions.Rows.Add(mSqlRow);
                    }
                    //标记是否含有当前位置
                    mSqlRow["IsBe"] = true;

                    //资源代号截取操作16,与cResource 保持一致
                    if (nResT.GetReID().Length > 16)
                    {
                        // A code longer than 16 characters has Ref_ID set to its first 16, e.g. 20
                        // characters keep 16; SaveResourceTable cuts ShowID at the same length.
                        // ResourceID is then read back through GetReID.
                        nResT.SetRef_ID(nResT.GetReID().Substring(0, 16));
                    }
                    mSqlRow["ResourceID"] = nResT.GetReID();
                    mSqlRow["Rtype"] = nResT.GetResType();

                    mSqlRow["Parent"] = nResT.GetParentReID();
                    mSqlRow["OldRID"] = nResT.GetRNumber();
                    mSqlRow["OldRNum"] = nResT.GetNum1();

                    mSqlRow["bytAttrib"] = nResT.GetAttrib();
                    mSqlRow["Amount"] = nResT.GetDQuantity();
                    mSqlRow["rModulus"] = nResT.GetModulus();

                    // Clearing bDel here is what keeps this row alive through RemoveDelRecord.
                    mSqlRow["bDel"] = false;
                }
                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("保存子目资源发生错误！" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// 保存项目资源
        /// </summary>
        private bool SaveResourceTable(bool bOnly)
        {
            List<cResource> mResDel = null;
            try
            {
                // Writes the floor's resource map into PjResource keyed by resource ID: entries
                // for which GetIhave is true delete their row, all others get a found or new row
                // refreshed. This saver sets no bDel flags, so rows whose resource is absent from
                // the map are left in the table.
                if (NowFloor == null) return false;
                if (NowFloor.GetOriACeResource() == null)
                {
                    return true;
                }
                // With bOnly false, the value used in this file, the floor reorganizes its
                // resources before they are read.
                if (!bOnly)
                {
                    NowFloor.ReorganizeResouce();
                }

                DataTable TCurrResourceTabale = GetAppointDBTable("PjResource", "", false);
                if (TCurrResourceTabale == null) return false;

                string TiReID = "";
                DataRow mCurResRow = null;

                // Optional columns are probed once so older resource tables without them still
                // save.
                bool TContainsDel = !(TCurrResourceTabale.Columns["DeductType"] == null);
                bool vBackColorLnk = !(TCurrResourceTabale.Columns["vBackColor"] == null);
                bool bIsOwner = !(TCurrResourceTabale.Columns["IsOwner"] == null);
                bool bSortID = !(TCurrResourceTabale.Columns["SortID"] == null);

                bool havePd = !(TCurrResourceTabale.Columns["ProvidID"] == null);
                bool havePdu = !(TCurrResourceTabale.Columns["Produce"] == null);
                bool havePvd = !(TCurrResourceTabale.Columns["Provider"] == null);
                bool haveGyprice = !(TCurrResourceTabale.Columns["GyPrice"] == null);
                bool bIsAppraise = !(TCurrResourceTabale.Columns["IsAppraise"] == null);

                mResDel = new List<cResource>();
                List<cResource> iCRes = new List<cResource>();
                foreach (cResource nR in NowFloor.GetOriACeResource().Values)
                {
                    if (nR == null) continue;
                    if (string.IsNullOrEmpty(nR.GetID())) continue;

                    TiReID = nR.GetID();

                    if (nR.GetIhave())
                    {
                        mResDel.Add(nR);
                        mCurResRow = TCurrResourceTabale.Rows.Find(nR.GetID());
                        if (mCurResRow != null) mCurResRow.Delete();
                    }
                    else
                    {
                        //资源代号截取操作16，与cSaveBudgetFile.SaveTaskResource中操作，保存一致
                        if (nR.GetStandardindex().Length > 16)
                        {
                            // Standard codes longer than 16 characters set ShowID to their first
                            // 16, matching the cut SaveTaskResource makes for resource codes.
                            nR.SetShowID(nR.GetStandardindex().Substring(0, 16));
                        }

                        mCurResRow = TCurrResourceTabale.Rows.Find(nR.GetID());
                        if (mCurResRow == null)
                        {
                            // ShowID is written only when the row is created; later saves refresh
                            // the other fields and leave ShowID as first stored.
                            mCurResRow = TCurrResourceTabale.NewRow();
                            mCurResRow["ResourceID"] = nR.GetID();
                            mCurResRow["ShowID"] = nR.GetStandardindex();
                            TCurrResourceTabale.Rows.Add(mCurResRow);
                        }
                        mCurResRow["name"] = nR.GetDescrip();
                        mCurResRow["Unit"] = nR.GetUnit();
                        mCurResRow["RStandard"] = nR.GetStandard();
                        mCurResRow["Stype"] = nR.GetNodeType();
                        mCurResRow["Dept"] = nR.GetShtSortID();

                        mCurResRow["TaxDPrice"] = nR.GetCityprice();
                        mCurResRow["UserFareTaxD"] = nR.GetTaxD();
                        mCurResRow["PerTax"] = nR.GetCityTaxRate();
                        mCurResRow["NTaxMUL"] = nR.GetPerTax();

                        mCurResRow["FiveCode"] = nR.GetFiveCode();
                        mCurResRow["MartPrice"] = nR.GetPrice();
                        mCurResRow["RationPrice"] = nR.GetCost();
                        mCurResRow["OriginalPrice"] = nR.GetOriginalPrice();
                        mCurResRow["ConsultPrice"] = nR.GetConsultPrice(); //协商价
                        if (bIsAppraise) mCurResRow["IsAppraise"] = nR.GetZOrDH();

                        mCurResRow["IsOwner"] = nR.GetConstructionMaterialAppliances();
                        mCurResRow["MainR"] = nR.GetMaterialToHaveBuilt();
                        mCurResRow["IsPlus"] = nR.GetIsPlus();
                        // The comprehensive-calculation flag is stored as 1 or 0.
                        mCurResRow["IsPHB"] = nR.GetIsCalComprehensive() ? 1 : 0;
                        mCurResRow["Temporarily"] = nR.GetZOrDH();
                        mCurResRow["Intro"] = nR.GetRemark();
                        mCurResRow["Amount"] = nR.GetAmount();
                        mCurResRow["PHBPart"] = nR.__ndd235c913ad50da834ff0bb6();

                        //颜色
                        if (vBackColorLnk)
                        {
                            mCurResRow["vBackColor"] = nR.GetBackColor();
                        }
                        //供应商
                        if (havePd)
                        {
                            mCurResRow["ProvidID"] = nR.GetProvidID();
                        }
                        if (havePdu)
                        {
                            mCurResRow["Produce"] = nR.GetProduce();
                        }
                        if (havePvd)
                        {
                            mCurResRow["Provider"] = nR.GetMark();
                        }
                        if (bSortID)
                        {
                            mCurResRow["SortID"] = nR.GetMaterialType();
                        }

                        if (bIsAppraise)
                        {
                            mCurResRow["IsAppraise"] = nR.IsRigidLoss();
                        }
                    }

                    //资源变化标志写入
                    nR.SetWillSave(0);
                }

                return true;
            }
            catch (Exception E)
            {
                // Errors are passed on rather than shown, so the caller's catch reports them.
                throw E;
            }
            finally
            {
                mResDel = null;
            }
        }

        /// <summary>
        /// 保存计算式（称）
        /// </summary>
        private bool SaveFormulas(cBudget budget, string termID, bool onlyDelete)
        {
            // Rewrites one budget item's quantity formulas into the Formulas table. Every row of
            // the item is flagged bDel first; with onlyDelete that is all it does, otherwise each
            // non-note formula finds or creates its row and clears the flag. The budget's row
            // state is reset to 0 at the end.
            try
            {
                // A null budget is a failure; an empty PartID is a success with nothing to do.
                if (budget == null) return false;
                string CurTaskID = budget.GetPartID();
                if (string.IsNullOrEmpty(CurTaskID)) return true;

                DataTable TvCurrGCLGF = null;
                DataRow mDataRowT;

                //获取公式在数据库中存储类型
                NowFloor.GetVersion();
                string sTabName = "";
                TvCurrGCLGF = GetAppointDBTable("Formulas", "", false);
                sTabName = "Formulas";
                //出错退出
                if (TvCurrGCLGF == null) return false;
                int TiIndex = GetIndexCound(sTabName);

                int intCont = 0;
                // Deleted rows are filtered out because their fields cannot be read; each
                // remaining row of this item is flagged.
                foreach (DataRow nSDR in TvCurrGCLGF.AsEnumerable().Where(dataRow => dataRow.RowState != DataRowState.Deleted && dataRow["PartID"].ToString() == CurTaskID))
                {
                    nSDR["bDel"] = true;
                    intCont++;
                }

                string sTermID = "";
                if (!onlyDelete)
                {
                    bool bVBackColor = !(TvCurrGCLGF.Columns["vBackColor"] == null);
                    bool bHaveText = !(TvCurrGCLGF.Columns["PrintText"] == null);

                    List<cFormula> tListFormulas = budget.ᜌ(termID, false);
                    // A null formula list leaves every row of the item flagged and returns before
                    // the row state reset at the end.
                    if (tListFormulas == null)
                    {
                        return true;
                    }
                    mDataRowT = null;
                    foreach (cFormula TmpFormula in tListFormulas)
                    {
                        if (TmpFormula == null) continue;

                        // Note formulas are not stored, so their rows stay flagged and are removed
                        // at commit.
                        if (TmpFormula.GetIsNote()) //说明阐述文字
                        {
                            continue;
                        }

                        // With a two-column key the pair (PartID, child number) is looked up and
                        // termID plays no part. With a single key the id is PartID#child, or
                        // PartID#termID#child when a termID is given, and then formulas without
                        // their own term id are skipped. Example: item A1, term T, child 3 give
                        // "A1#T#3".
                        if (TiIndex > 1)   //主键2个
                        {
                            object[] keysSave = { CurTaskID, TmpFormula.GetChildNum().ToString() };
                            mDataRowT = TvCurrGCLGF.Rows.Find(keysSave);
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(termID))
                            {
                                if (string.IsNullOrEmpty(TmpFormula.GetTermID())) continue;
                                sTermID = CurTaskID + "#" + termID + "#" + TmpFormula.GetChildNum().ToString();
                            }
                            else
                            {
                                sTermID = CurTaskID + "#" + TmpFormula.GetChildNum().ToString();
                            }


                            mDataRowT = TvCurrGCLGF.Rows.Find(sTermID);
                        }

                        //查找不到则创建
                        if (mDataRowT == null)
                        {
                            mDataRowT = TvCurrGCLGF.NewRow();

                            if (TiIndex == 1)
                            {
                                // FormulaID holds the composite text when the key count is 1 and
                                // the bare child number otherwise.
                                mDataRowT["FormulaID"] = sTermID;
                            }
                            else
                            {
                                mDataRowT["FormulaID"] = TmpFormula.GetChildNum();
                            }

                            mDataRowT["PartID"] = CurTaskID;
                            TvCurrGCLGF.Rows.Add(mDataRowT);
                        }


                        mDataRowT["FloorID"] = TmpFormula.GetFloorID();

                        mDataRowT["GclName"] = TmpFormula.GetRef_Expre();
                        mDataRowT["GclExpress"] = TmpFormula.GetExpress();
                        mDataRowT["GCLDigital"] = TmpFormula.GetDigitalLen();
                        mDataRowT["GclAmount"] = TmpFormula.actualValue;
                        // Flags are stored as integers: FormulaType is 1 for a panel formula, and
                        // vConfirm is 0 when the formula is confirmed and 1 when it is not.
                        mDataRowT["FormulaType"] = (TmpFormula.GetIsPanel() == true ? 1 : 0);
                        mDataRowT["GclModulus"] = TmpFormula.GetModulus();
                        mDataRowT["GCLOrder"] = TmpFormula.GetOrder();
                        mDataRowT["FormulaMark"] = TmpFormula.GetMark();
                        mDataRowT["ParenID"] = TmpFormula.GetParenID();
                        mDataRowT["vConfirm"] = (TmpFormula.GetIsConfirm() == true ? 0 : 1);
                        mDataRowT["ObjType"] = (int)TmpFormula.ᜁ();
                        mDataRowT["GclPosition"] = TmpFormula.GetFormulaPPosition();
                        mDataRowT["GclVoucher"] = TmpFormula.GetFormulaVoucher();
                        mDataRowT["TermID"] = TmpFormula.GetTermID();
                        mDataRowT["bDel"] = false;
                        // TermID is first copied from the formula and then overwritten by a
                        // non-empty termID argument.
                        if (!string.IsNullOrEmpty(termID))
                        {
                            mDataRowT["TermID"] = termID;
                        }

                        if (bHaveText)
                        {
                            mDataRowT["PrintText"] = TmpFormula.PrintText;
                        }

                        if (bVBackColor)
                        {
                            mDataRowT["vBackColor"] = TmpFormula.GetBackColor();
                        }
                        // Each written formula's sign is reset to 0.
                        TmpFormula.SetSign(0);
                    }
                }
                //是否已经保存
                budget.SetRowState(0);
                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("保存工程量计算稿发生错误！" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        #endregion

        #region 保存表
        /// <summary>
        /// 保存注释
        /// </summary>
        private bool SaveMarksTable()
        {
            // Writes annotation marks into the datamark table. A mark without a node, or whose
            // PartID the floor's check reports, has its row deleted; every other mark keeps its
            // row or gets a new one numbered from the floor's mark counter.
            try
            {
                if (NowFloor.GetAllMarks() == null)
                {
                    return true;
                }
                // Project files without a DataMarks table skip this step and report success.
                if (!base.GetHaveMDBTable("DataMarks"))
                {
                    return true;
                }

                DataTable TvCurrTable = GetAppointDBTable("datamark", "", false);
                if (TvCurrTable == null) return false;

                DataRow uSqlRow = null;
                bool bLock = false;
                foreach (cJkMark nM in NowFloor.GetAllMarks())
                {
                    if (nM == null) continue;

                    bLock = false;
                    if (string.IsNullOrEmpty(nM.GetNode()))   //当前没有和节点对应，必然删除
                    {
                        bLock = true;
                    }
                    else
                    {
                        if (NowFloor.ᜀ((object)nM.GetPartID()))    //注释所有自己节点已经删除，必然删除
                        {
                            bLock = true;
                        }
                    }

                    // A mark id of 0 skips the lookup, so such a mark always takes the new-row
                    // branch when it is kept.
                    if (nM.GetID() == 0)
                    {
                        uSqlRow = null;
                    }
                    else
                    {
                        uSqlRow = TvCurrTable.Rows.Find(nM.GetID());
                    }

                    //需要删除
                    if (bLock)
                    {
                        if (uSqlRow != null)
                        {
                            uSqlRow.Delete();
                        }
                    }
                    else
                    {
                        if (uSqlRow == null)
                        {
                            uSqlRow = TvCurrTable.NewRow();
                            // New ids come from the floor's mark counter: a counter at 41 gives
                            // row ID 42 and leaves the counter at 42. PartID, TermID, DateType and
                            // vSeat are set only when the row is created.
                            NowFloor.SetMarkID(NowFloor.GetMarkID() + 1);
                            uSqlRow["ID"] = NowFloor.GetMarkID();

                            uSqlRow["PartID"] = nM.GetPartID();

                            uSqlRow["PartID"] = nM.GetPartID();
                            uSqlRow["TermID"] = nM.GetRemark();
                            uSqlRow["DateType"] = nM.GetDateType();
                            uSqlRow["vSeat"] = nM.GetSeat();
                            TvCurrTable.Rows.Add(uSqlRow);
                        }
                        // ItemType and the node are refreshed on every save, for new and existing
                        // rows alike.
                        uSqlRow["ItemType"] = nM.GetItemType();
                        uSqlRow["mNode"] = nM.GetNode();
                    }
                    // Each mark's state is reset after it is handled, whether its row was kept or
                    // deleted.
                    nM.SetState(0);
                }

                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("写入注释错误！" + "\n" + E.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        #region 项目取费表
        /// <summary>
        /// 保存项目取费（计算式）
        /// </summary>
        private bool SaveFareExpres(cFareTab fareTab)
        {
            try
            {
                // Writes the fare expressions of all live fare items into fareexpres: every loaded
                // row is flagged first and cleared when matched. A null table or one with
                // GetNoExpres true is a success with nothing written; the items themselves are
                // read from the floor's fare table.
                if (fareTab == null) return true;
                if (fareTab.GetNoExpres()) return true;

                DataTable TCurrFareTable = GetAppointDBTable("fareexpres", "", false);
                if (TCurrFareTable == null) return false;

                //表格有一个或者2个主键
                int TiIndex = 1;
                DataColumn[] keyColumns = null;
                // The key is rebuilt from the schema here: one key column means the text ID,
                // otherwise the pair PartID and QItemID. Rows.Find below depends on it.
                if (GetIndexColumns("Data_FareExpres") == 1)
                {
                    keyColumns = new DataColumn[1];
                    keyColumns[0] = TCurrFareTable.Columns["ID"];
                }
                else
                {
                    TiIndex = 2;
                    keyColumns = new DataColumn[2];
                    keyColumns[0] = TCurrFareTable.Columns["PartID"];
                    keyColumns[1] = TCurrFareTable.Columns["QItemID"];
                }
                TCurrFareTable.PrimaryKey = keyColumns;
                //先将数据库中的数据作为删除处理，处理中的标记为保留
                foreach (DataRow mTmpDr in TCurrFareTable.AsEnumerable())
                {
                    mTmpDr["bDel"] = true;
                }


                string sKey = "";
                DataRow mSqlRow = null;
                // With no fare items every row stays flagged and is removed at commit.
                if (NowFloor.GetFareTab().GetFareItems() == null) return true;
                foreach (cFareItem nFareI in NowFloor.GetFareTab().GetFareItems().Values)
                {
                    //必要条件判断
                    if (nFareI == null) continue;
                    if (nFareI.IsDelete()) continue;  //已经删除
                    if (nFareI.GetFareExpres() == null) continue;
                    foreach (cFareExpre nFreExp in nFareI.GetFareExpres().Values)
                    {
                        if (nFreExp == null) continue;
                        if (nFreExp.GetIsDelete()) continue;
                        if (string.IsNullOrEmpty(nFreExp.GetItemID())) continue;
                        // Expressions whose PartID the floor's check reports are skipped, so their
                        // rows stay flagged and are removed.
                        if (NowFloor.ᜀ((object)nFreExp.GetPartID())) continue;

                        // Example key: part P1, item Q2, term T3 give "P1#Q2#T3"; without a term
                        // it is "P1#Q2". Only single-key tables use this text; pair-key tables
                        // look up (PartID, QItemID).
                        sKey = nFreExp.GetPartID() + "#" + nFreExp.GetItemID();
                        if (!string.IsNullOrEmpty(nFreExp.GetTermID()))
                        {
                            sKey = sKey + "#" + nFreExp.GetTermID();
                        }

                        if (TiIndex > 1)   //主键2个
                        {
                            object[] keysSave = { nFreExp.GetPartID(), nFreExp.GetItemID() };
                            mSqlRow = TCurrFareTable.Rows.Find(keysSave);
                        }
                        else
                        {
                            mSqlRow = TCurrFareTable.Rows.Find(sKey);
                        }

                        //查找不到则创建
                        if (mSqlRow == null)
                        {
                            mSqlRow = TCurrFareTable.NewRow();

                            if (TiIndex == 1)
                            {
                                mSqlRow["ID"] = sKey;
                            }
                            mSqlRow["PartID"] = nFreExp.GetPartID();
                            mSqlRow["QItemID"] = nFreExp.GetItemID();
                            TCurrFareTable.Rows.Add(mSqlRow);
                        }
                        mSqlRow["TermID"] = nFreExp.GetTermID();
                        mSqlRow["gFareType"] = nFreExp.GetFareType();
                        mSqlRow["Expressions"] = nFreExp.GetExpressStr();
                        mSqlRow["Modulus"] = nFreExp.GetModulus();
                        mSqlRow["uMark"] = nFreExp.GetPrintText();
                        mSqlRow["PntRule"] = nFreExp.GetPntRule();
                        mSqlRow["BEdit"] = nFreExp.IsEdit;
                        mSqlRow["bDel"] = false;
                    }
                }
                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("保存费用公式发生错误！" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        private bool SaveFareTable()
        {
            try
            {
                if (NowFloor == null) return false;
                if (NowFloor.GetFareTab() == null) return true;
                // A fare table without an id is given "0" so the record keys below always have
                // one.
                if (NowFloor.GetFareTab().GetID() == null)
                {
                    NowFloor.GetFareTab().SetID("0");
                }

                // Record, parameter and dictionary tables are written only when ᜃ() returns true,
                // which ᜃ(false) then resets; the expressions are written on every save.
                if (NowFloor.GetFareTab().ᜃ())
                {
                    SaveFareRecord(NowFloor.GetFareTab());
                    SaveFarePro(NowFloor.GetFareTab());
                    SaveFareDictionary(NowFloor.GetFareTab());
                    NowFloor.GetFareTab().ᜃ(false);
                }
                if (!SaveFareExpres(NowFloor.GetFareTab()))
                {
                    return false;
                }

                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("保存费用表发生错误！" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private bool SaveFareRecord(cFareTab fareTab)
        {
            try
            {
                // Writes the fare table's own header row and one row per fare item into
                // farerecord. All rows are flagged first; the header row, keyed by the table id,
                // and each live item's row, keyed by its code, are unflagged, and deleted items
                // lose their row.
                if (fareTab == null) return false;
                DataRow mDataRowT = null;
                DataTable TvCurrfarerecord = GetAppointDBTable("farerecord", "", false);
                if (TvCurrfarerecord == null) return false;

                foreach (DataRow nDRow in TvCurrfarerecord.AsEnumerable().Where(dataRow => dataRow.RowState != DataRowState.Deleted))
                {
                    nDRow["bDel"] = true;
                }

                string mStr;
                // The header row uses the table id as both QItemID and QFareID, level 0 and QType
                // 1 when the project type is below 2, otherwise 2.
                mStr = fareTab.GetID();
                mDataRowT = TvCurrfarerecord.Rows.Find(mStr);
                if (mDataRowT == null)
                {
                    mDataRowT = TvCurrfarerecord.NewRow();
                    mDataRowT["QItemID"] = mStr;
                    mDataRowT["QFareID"] = fareTab.GetID();
                    TvCurrfarerecord.Rows.Add(mDataRowT);
                }
                mDataRowT["SOrder"] = 0;
                //费用类型 “0 子目取费标准 1 工程总取费 2 分部取费 3 单行费用 4 分部取费”
                mDataRowT["fName"] = fareTab.GetTabName();
                mDataRowT["QType"] = (NowFloor.GetPjType() < 2 ? 1 : 2);
                mDataRowT["FareStype"] = "1";
                mDataRowT["Remark"] = "";
                mDataRowT["fLevel"] = 0;
                mDataRowT["bDel"] = false;

                //非工程总取费都做删除处理
                foreach (DataRow nDRow in TvCurrfarerecord.Rows)
                {
                    // This second pass flags again every row above level 0 through
                    // CTools.GetFieldInt; rows of live items are unflagged again in the loop
                    // below.
                    if (nDRow.RowState != DataRowState.Deleted)
                    {
                        if (CTools.GetFieldInt(nDRow["fLevel"]) > 0)
                        {
                            nDRow["bDel"] = true;
                        }
                    }
                }

                if (fareTab.GetFareItems() == null) return true;
                foreach (cFareItem nFareI in fareTab.GetFareItems().Values)
                {
                    if (nFareI == null) continue;
                    mStr = nFareI.GetCode();

                    // Deleted items lose their row at once and never reach the update branch.
                    if (nFareI.IsDelete())   //删除
                    {
                        mDataRowT = TvCurrfarerecord.Rows.Find(mStr);
                        if (mDataRowT != null)
                        {
                            mDataRowT.Delete();
                        }
                        continue;
                    }
                    else
                    {
                        mDataRowT = TvCurrfarerecord.Rows.Find(mStr);
                        if (mDataRowT == null)
                        {
                            mDataRowT = TvCurrfarerecord.NewRow();
                            mDataRowT["QItemID"] = mStr;
                            // ProjId is filled only for new rows, and only when ConnType is
                            // exactly "WEB"; the comparison is case-sensitive.
                            if (ConnType == "WEB")
                            {
                                mDataRowT["ProjId"] = NowFloor.GetPeriodID();
                            }
                            TvCurrfarerecord.Rows.Add(mDataRowT);
                        }
                        mDataRowT["QFareID"] = fareTab.GetID();
                        mDataRowT["bDel"] = false;
                        mDataRowT["QType"] = 10;
                        mDataRowT["fName"] = nFareI.GetName();
                        mDataRowT["sCode"] = nFareI.GetSeqNo();
                        mDataRowT["FCode"] = nFareI.GetPJOID();
                        mDataRowT["SOrder"] = nFareI.GetSortNo();
                        mDataRowT["Expressions"] = nFareI.GetAssignedJVal();
                        mDataRowT["Modulus"] = nFareI.GetJvalXS();
                        mDataRowT["FareStype"] = "";
                        mDataRowT["fLevel"] = nFareI.GetShowLevel();
                        mDataRowT["TolBill"] = nFareI.GetIsBill();
                        mDataRowT["TolProj"] = nFareI.IsHandWrite();
                        // IsTol stores the JSZDQ flag as 1 or 0, while IsStat stores the same flag
                        // as a boolean.
                        mDataRowT["IsTol"] = nFareI.GetJSZDQ() ? 1 : 0;
                        mDataRowT["IsStat"] = nFareI.GetJSZDQ();
                        mDataRowT["ProgramerName"] = nFareI.GetFareCode();
                        mDataRowT["Remark"] = nFareI.GetRemark();
                        mDataRowT["CalcRule"] = nFareI.GetRules();
                        mDataRowT["Psymbols"] = nFareI.GetPSymbols();
                        mDataRowT["itemType"] = nFareI.GetItemType();
                    }
                }
                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("写入取费表错误！" + "\n" + E.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

        }

        /// <summary>
        /// 写取费表“取费参数表”
        /// </summary>
        private bool SaveFarePro(cFareTab fareTab)
        {
            try
            {
                // Rows are flagged before the argument checks, so a null fare table or item map
                // returns false with every row already flagged; SaveFareTable does not check this
                // result, so the commit then removes them.
                DataTable TvCurrfarepro = GetAppointDBTable("farepro", "", false);
                if (TvCurrfarepro == null) return false;

                foreach (DataRow mSdr in TvCurrfarepro.AsEnumerable())
                {
                    mSdr["bDel"] = true;
                }

                if (fareTab == null) return false;
                if (fareTab.GetFareItems() == null) return false;
                {
                    int iCount = 1;
                    DataColumn[] keyColumns = null;

                    // One key column means the text ID; otherwise the pair QFareID and fCode keys
                    // the table.
                    if (GetIndexColumns("FarePro") == 1)
                    {
                        keyColumns = new DataColumn[1];
                        keyColumns[0] = TvCurrfarepro.Columns["ID"];

                    }
                    else
                    {
                        iCount = 2;
                        keyColumns = new DataColumn[2];
                        keyColumns[0] = TvCurrfarepro.Columns["QFareID"];
                        keyColumns[1] = TvCurrfarepro.Columns["fCode"];
                    }
                    TvCurrfarepro.PrimaryKey = keyColumns;

                    DataRow mDSaveRow = null;
                    String mSStr = "";
                    foreach (cFareItem nCFItem in fareTab.GetFareItems().Values)
                    {
                        if (nCFItem == null) continue;
                        if (nCFItem.GetProList() == null) continue;

                        foreach (cFarePro nP in nCFItem.GetProList())
                        {
                            //是否有必要保存信息
                            if (string.IsNullOrEmpty(nP.GetProName())) continue;

                            // Example: fare id "0" and parameter name N give the single key "0#N",
                            // or the pair ("0", N) on a two-column key.
                            mSStr = fareTab.GetID() + "#" + nP.GetProName();

                            if (iCount == 2)
                            {
                                object[] keysSave = { fareTab.GetID(), nP.GetProName() };
                                mDSaveRow = TvCurrfarepro.Rows.Find(keysSave);
                            }
                            else
                            {
                                mDSaveRow = TvCurrfarepro.Rows.Find(mSStr);
                            }

                            //查找不到则创建
                            if (mDSaveRow == null)
                            {
                                mDSaveRow = TvCurrfarepro.NewRow();
                                if (iCount == 1)
                                {
                                    mDSaveRow["ID"] = mSStr;
                                }
                                mDSaveRow["QFareID"] = fareTab.GetID();
                                mDSaveRow["fCode"] = nP.GetProName();
                                TvCurrfarepro.Rows.Add(mDSaveRow);
                            }
                            mDSaveRow["fName"] = nP.GetItemCName();
                            mDSaveRow["Expressions"] = nP.GetExpres();
                            mDSaveRow["CalcRule"] = nP.GetRules();
                            mDSaveRow["Condition"] = nP.GetCondition();
                            mDSaveRow["MBound"] = nP.GetMBound();
                            mDSaveRow["Modulus"] = nP.GetModulus();
                            mDSaveRow["ms"] = nP.GetMeasurements();
                            mDSaveRow["ProgramerName"] = nP.GetPinYin();
                            mDSaveRow["bDel"] = false;
                        }
                    }
                }
                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("写入取费参数表错误！" + "\n" + E.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// 写取费表“标识符字典表”
        /// </summary>
        private bool SaveFareDictionary(cFareTab fareTab)
        {
            try
            {
                // Same flag-then-rewrite scheme for the identifier dictionary; a null fare table
                // or dictionary returns false after every row is already flagged.
                DataTable TvCurrpfdictionar = GetAppointDBTable("pfdictionary", "", false);
                if (TvCurrpfdictionar == null) return false;

                foreach (DataRow mSdr in TvCurrpfdictionar.AsEnumerable())
                {
                    mSdr["bDel"] = true;
                }

                if (fareTab == null) return false;
                if (fareTab.GetPFDict() == null) return false;
                {
                    bool HaveIDColumn = !(TvCurrpfdictionar.Columns["ID"] == null);

                    // The key is set only when the loaded table has none: the ID column when
                    // present, otherwise QFareID plus PfCode.
                    if (TvCurrpfdictionar.PrimaryKey.Length == 0)
                    {
                        DataColumn[] keyColumns = null;
                        if (HaveIDColumn)
                        {
                            keyColumns = new DataColumn[1];
                            keyColumns[0] = TvCurrpfdictionar.Columns["ID"];
                        }
                        else
                        {
                            keyColumns = new DataColumn[2];
                            keyColumns[0] = TvCurrpfdictionar.Columns["QFareID"];
                            keyColumns[1] = TvCurrpfdictionar.Columns["PfCode"];
                        }
                        TvCurrpfdictionar.PrimaryKey = keyColumns;
                    }

                    object[] keysSave = null;
                    DataRow mDSaveRow = null;
                    String mSStr = "";
                    foreach (cFDictionary mDic in fareTab.GetPFDict().Values)
                    {
                        if (mDic == null) continue;
                        if (HaveIDColumn)
                        {
                            // With an ID column the code is formatted into "fareId#code" text;
                            // without it the code value goes into the pair as it is.
                            mSStr = fareTab.GetID() + "#" + mDic.GetCode().ToString();
                            mDSaveRow = TvCurrpfdictionar.Rows.Find(mSStr);
                        }
                        else
                        {
                            keysSave = new object[] { fareTab.GetID(), mDic.GetCode() };
                            mDSaveRow = TvCurrpfdictionar.Rows.Find(keysSave);
                        }

                        //查找不到则创建
                        if (mDSaveRow == null)
                        {
                            mDSaveRow = TvCurrpfdictionar.NewRow();
                            if (HaveIDColumn)
                            {
                                mDSaveRow["ID"] = mSStr;
                            }
                            mDSaveRow["QFareID"] = fareTab.GetID();
                            mDSaveRow["PfCode"] = mDic.GetCode();
                            TvCurrpfdictionar.Rows.Add(mDSaveRow);
                        }
                        mDSaveRow["PfName"] = mDic.GetName();
                        mDSaveRow["PjV"] = CTools.GetFieldInt(mDic.GetPjv());
                        mDSaveRow["Proviso"] = "";
                        mDSaveRow["PfDefault"] = mDic.GetValue();
                        mDSaveRow["FareStype"] = mDic.GetFareStype();
                        mDSaveRow["bDel"] = false;

                        // Child entries are written as rows of the same table, one level deep,
                        // keyed by their own code under the same fare id; a child code equal to
                        // another entry's code updates that entry's row.
                        if (mDic.GetDictionary() != null)
                        {
                            foreach (cFDictionary mFDsub in mDic.GetDictionary().Values)
                            {
                                if (HaveIDColumn)
                                {
                                    mSStr = fareTab.GetID() + "#" + mFDsub.GetCode().ToString();
                                    mDSaveRow = TvCurrpfdictionar.Rows.Find(mSStr);
                                }
                                else
                                {
                                    keysSave = new object[] { fareTab.GetID(), mFDsub.GetCode() };
                                    mDSaveRow = TvCurrpfdictionar.Rows.Find(keysSave);
                                }

                                //查找不到则创建
                                if (mDSaveRow == null)
                                {
                                    mDSaveRow = TvCurrpfdictionar.NewRow();
                                    if (HaveIDColumn)
                                    {
                                        mDSaveRow["ID"] = mSStr;
                                    }
                                    mDSaveRow["QFareID"] = fareTab.GetID();
                                    mDSaveRow["PfCode"] = mFDsub.GetCode();
                                    TvCurrpfdictionar.Rows.Add(mDSaveRow);
                                }
                                mDSaveRow["PfName"] = mFDsub.GetName();
                                mDSaveRow["PjV"] = CTools.GetFieldInt(mFDsub.GetPjv());
                                mDSaveRow["Proviso"] = "";
                                mDSaveRow["PfDefault"] = mFDsub.GetValue();
                                mDSaveRow["FareStype"] = mFDsub.GetFareStype();
                                mDSaveRow["bDel"] = false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("写入FareDictionary错误！" + "\n" + E.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        #endregion

        #endregion

        #region 存储过程表
        /// <summary>
        /// 保存工程表
        /// </summary>
        public bool SaveProcessDB()
        {
            // Variant of SavefloorDB for process work: the same PJInfo and commit steps, with
            // SaveProceTable before the dept, task and resource savers, and without the marks and
            // fare tables.
            bool mTrue = false;
            string mStr = "";
            // bCharge is never changed, so finally always sets NowProject.IsBusy to false.
            bool bCharge = false;
            OleDbTransaction TMkTra = null;
            string strSave = ConnType;
            string strBack = MconnString;
            try
            {
                //检查参数
                if (NowProject == null) return false;
                if (NowFloor == null) return false;
                if (NowFloor.fDepts == null) return false;
                if (NowFloor.GetG_OnlyRead()) return false;

                //检查文件名称，如果是新开工程，则可能变更了另存为工程名称，需要变更工程存储位置 
                if (string.IsNullOrEmpty(NowFloor.GetFilePath()))
                {
                    return false;
                }

                // WEB connections skip everything and return false; every other type, XML
                // included, goes to the database path.
                switch (NowFloor.GetDBConnType().ToUpper())
                {
                    case "WEB":    //暂时不处理
                        break;
                    default:
                        // The connection is pointed at the project file and the data set and
                        // adapter list are recreated as in SavefloorDB; unlike that method, a
                        // missing file is not created here.
                        MconnString = NowFloor.GetFilePath();

                        m_FloorData = new DataSet();
                        g_SqlQuerys = new List<cOleDBTable>();

                        //写入PJInfo
                        if (!SavePjInfo(""))
                        {
                            MessageBox.Show("保存工程基本信息失败！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }

                        //保存流程表
                        SaveProceTable();

                        //写节点表
                        if (!SaveDeptTable())
                        {
                            return false;
                        }

                        //写入工程表
                        if (!SaveTaskTable())
                        {
                            return false;
                        }
                        //处理项目资源
                        if (!SaveResourceTable(false))
                        {
                            return false;
                        }

                        // SaveProceTable's result is not checked above; its exceptions are passed
                        // on and reach this method's catch.
                        if (!base.DoOpenDB()) return false;
                        TMkTra = base.DBConn.BeginTransaction();
                        int intState = 0;
                        RemoveDelRecord();
                        // Same single-transaction commit as SavefloorDB: flagged rows become
                        // deletions, then each adapter updates its table on the shared
                        // transaction.
                        foreach (cOleDBTable nSQLT in g_SqlQuerys)
                        {
                            if (nSQLT == null) continue;

                            if (nSQLT.m_DbApters == null) continue;
                            mStr = nSQLT.SqlTable;
                            OleDbCommandBuilder builder = new OleDbCommandBuilder(nSQLT.m_DbApters);
                            nSQLT.m_DbApters.SelectCommand.Transaction = TMkTra;
                            nSQLT.m_DbApters.SelectCommand.Connection = base.DBConn;
                            intState = intState + nSQLT.m_DbApters.Update(m_FloorData, mStr);
                        }

                        TMkTra.Commit();

                        mTrue = true;
                        m_FloorData.AcceptChanges();
                        base.DoCloseDbConnection();
                        break;
                }

                //保存成功
                if (mTrue == true)
                {
                    //保存个人记录表
                    if (!(base.ConnType.ToUpper() != "XML" && base.ConnType.ToUpper() != "MDB"))
                    {
                        cEngineDB TCEngineDB = new cEngineDB();
                        TCEngineDB.NowProject = NowProject;
                        TCEngineDB.AddRegister(NowFloor, false);
                    }
                }
                return mTrue;
            }
            catch (Exception E)
            {
                MessageBox.Show("保存" + mStr + "失败！" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally
            {

                // The rollback runs only when a transaction was begun and Commit was not reached.
                if (TMkTra != null)
                {
                    if (mTrue == false)
                    {
                        TMkTra.Rollback();
                    }
                }
                if (NowProject != null)
                {
                    NowProject.IsBusy = bCharge;
                }
                base.DoCloseDbConnection();

                base.ConnType = strSave;
                base.MconnString = strBack;
            }
        }
        /// <summary>
        /// 保存流程表
        /// </summary>
        private bool SaveProceTable()
        {
            // Writes each process of g_ProceChild into schephase keyed by PartID. Locked processes
            // are skipped, deleted ones drop their row, processes without an id get one from the
            // floor's process counter, and all others get their cost columns refreshed; the XML
            // detail in costvalues is rewritten only when CheckProceNeedSave allows.
            String strSave = ConnType;
            String strBack = MconnString;
            try
            {
                //检查参数
                if (NowProject == null) return false;
                if (NowFloor == null) return false;
                // A floor without a process map returns false, which SaveProcessDB does not check.
                if (NowFloor.g_ProceChild == null) return false;

                //写入表
                cDataXML TCDataBaseXML = new cDataXML();
                TCDataBaseXML.NowProject = NowProject;
                TCDataBaseXML.NowFloor = NowFloor;
                DataTable TvSchePhase = GetAppointDBTable("schephase", "", false);
                if (TvSchePhase == null) return false;

                DataRow mSqlRow = null;
                String mDStr = "";
                foreach (cJkProces nProes in NowFloor.g_ProceChild.Values)
                {
                    if (nProes == null) continue;
                    if (NowFloor.GetProceLock(nProes, false)) continue;    //锁定状态不进行保存操作
                    if (nProes.IsDele)
                    {
                        if (!string.IsNullOrEmpty(nProes.PartID))
                        {
                            mSqlRow = TvSchePhase.Rows.Find(nProes.PartID);
                            if (mSqlRow != null)
                            {
                                mSqlRow.Delete();
                            }
                        }
                        continue;
                    }
                    if (string.IsNullOrEmpty(nProes.PartID))
                    {
                        // Example: a counter at 7 becomes 8 and the process PartID becomes "B8";
                        // the counter lives on the floor, so ids stay unique across saves as long
                        // as it is saved with it.
                        NowFloor.SetProceIndex(NowFloor.GetProceIndex() + 1);
                        nProes.PartID = "B" + NowFloor.GetProceIndex();
                    }

                    mSqlRow = TvSchePhase.Rows.Find(nProes.PartID);

                    //查找不到则创建
                    if (mSqlRow == null)
                    {
                        mSqlRow = TvSchePhase.NewRow();
                        mSqlRow["TermID"] = nProes.PartID;
                        TvSchePhase.Rows.Add(mSqlRow);
                    }
                    mSqlRow["ProcCode"] = nProes.ShowID;
                    mSqlRow["Balance"] = nProes.BalanceID;
                    mSqlRow["FlowUserID"] = nProes.gFlowUserID;
                    mSqlRow["FlowRole"] = nProes.gFlowRole;
                    mSqlRow["ProcName"] = nProes.Name;
                    mSqlRow["proctype"] = (int)nProes.__n9ba8e90e2376b82eff7294a5();
                    // Dates are stored as text through CTools.GetDatetext.
                    mSqlRow["startdate"] = CTools.GetDatetext(nProes.StartDate);
                    mSqlRow["finishdate"] = CTools.GetDatetext(nProes.FinishDate);
                    mSqlRow["TotalFare"] = nProes.CostTotal;
                    mSqlRow["reportFare"] = nProes.ApplyFare;
                    mSqlRow["WOrder"] = nProes.vOrder;
                    mSqlRow["state"] = nProes.uLocked;
                    mSqlRow["CompleteZJXM"] = nProes.CompleteZJXM;
                    mSqlRow["CompleteDJXM"] = nProes.CompleteDJXM;
                    mSqlRow["CompleteAWF"] = nProes.CompleteAWF;
                    mSqlRow["paycost"] = nProes.CostPay;
                    mSqlRow["completecost"] = nProes.CostOutput;
                    mSqlRow["CostPunish"] = nProes.CostPunish;
                    mSqlRow["CostChange"] = nProes.CostDayWork;
                    mSqlRow["CostAlter"] = nProes.CostAlter;
                    mSqlRow["CostCompensate"] = nProes.CostCompensate;
                    mSqlRow["Ownercost"] = nProes.CostOwner;
                    mSqlRow["adjustcost"] = nProes.CostAdjust;
                    mSqlRow["holdcost1"] = nProes.CostBail;
                    mSqlRow["holdcost2"] = nProes.CostHold2;
                    mSqlRow["sReMark"] = nProes.gMark;

                    // Processes in PrepareChecked or Taskovered state have costvalues cleared and
                    // skip the XML step; the continue moves straight to the next process.
                    switch (nProes.__n9ba8e90e2376b82eff7294a5())
                    {
                        case seldaNiaClassAlly.EngineWorkState.PrepareChecked:
                        case seldaNiaClassAlly.EngineWorkState.Taskovered:
                            mSqlRow["costvalues"] = "";
                            continue;
                    }

                    if (!CheckProceNeedSave(nProes))
                    {
                        continue;
                    }
                    mDStr = TCDataBaseXML.GetProceXMLResult(nProes, false);
                    // A null XML result keeps the stored costvalues.
                    if (mDStr == null)
                    {
                        continue;
                    }
                    mSqlRow["costvalues"] = mDStr;

                }
                return true;
            }
            catch (Exception E)
            {
                throw E;
            }

        }

        /// <summary>
        /// Decides whether a process's XML cost detail is written. A null or locked process never
        /// is; an ordinary process first takes its SaveState from the fare state of the dept with
        /// its PartID, and no dept means no save; then any SaveState below 6 is rejected. Example:
        /// fare state 5 gives false, 6 gives true.
        /// </summary>
        private bool CheckProceNeedSave(cJkProces proces)
        {
            if (proces == null)
            {
                return false;
            }

            //流程加锁不保存
            if (NowFloor.GetProceLock(proces, false))
            {
                return false;
            }

            //检查保存位置,节点类型才有余地处理
            if (proces.IsOrdinary())
            {
                cDept mDept = NowFloor.GetObjectDept(proces.PartID);

                if (mDept == null)
                {
                    return false;
                }
                proces.SaveState = mDept.GetFareState();
            }

            if (proces.SaveState < 6)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns every row of m_FloorData whose bDel is true into a deletion. Tables without a bDel
        /// column, rows already deleted and rows whose bDel is null or DBNull are left alone. It
        /// must run after all savers and before the adapters' Update, so the flags set by the
        /// sweeps become DELETE commands.
        /// </summary>
        private void RemoveDelRecord()
        {
            try
            {
                if (NowFloor == null)
                {
                    return;
                }
                if (m_FloorData == null)
                {
                    return;
                }

                if (m_FloorData.Tables == null)
                {
                    return;
                }

                foreach (DataTable tb in m_FloorData.Tables)
                {
                    if (tb == null) continue;
                    if (tb.Rows == null) continue;
                    if (tb.Columns["bDel"] == null) continue;
                    foreach (DataRow xr in tb.Rows)
                    {
                        if (xr == null) continue;
                        if (xr.RowState == DataRowState.Deleted) continue;
                        if (xr["bDel"] == null) continue;
                        if (xr["bDel"] == System.DBNull.Value) continue;
                        if (Convert.ToBoolean(xr["bDel"]) == false) continue;
                        xr.Delete();
                    }
                }
            }
            catch (Exception TwErr)
            {
                throw TwErr;
            }
        }
        #endregion


        #endregion


        #region --序列化
        /// <summary>
        /// 创建序列化数据流
        /// </summary>
        /// <param name="mSeriFloor">要序列化的工程对象</param>
        public byte[] CreateSerializeData(cValidFloor mSeriFloor)
        {
            // Serializes the floor as a cBasicFloor into a byte array. It returns null when there
            // is no project, when the program state is Gantt or later, or when the floor is null
            // or read-only; exceptions are passed on to the caller.
            try
            {
                if (NowProject == null) return null;
                if (NowProject.gProgramState >= seldaNiaClassAlly.EngineWorkState.Gantt) return null;
                if (mSeriFloor == null) return null;
                if (mSeriFloor.GetG_OnlyRead()) return null;
                cBasicFloor newForamt = mSeriFloor;

                //实例化一个序列化器，创建对象序列化数据流
                IFormatter TSeriFormatter = new BinaryFormatter();
                using (MemoryStream TSeriReader = new MemoryStream())
                {
                    TSeriFormatter.Serialize(TSeriReader, newForamt);
                    byte[] bytes = new byte[TSeriReader.Length];

                    bytes = TSeriReader.ToArray();
                    TSeriReader.Flush();
                    return bytes;
                }
            }
            catch (Exception nErr)
            {
                throw nErr;
            }
        }

        /// <summary>
        ///  写序列化数据
        /// </summary>
        /// <param name="mActiveFloor">要操作的工程</param>
        /// <param name="FloorBytes">序列化对象，为空则重新构建</param>
        /// <param name="WriteDB">是否写入数据库</param>
        public bool WriteSerializeData(cValidFloor mActiveFloor, byte[] FloorBytes, bool WriteDB)
        {
            // Writes a serialized copy of the floor next to its project file. The existing copy is
            // backed up first, the bytes are built when none are given, and the side file is
            // overwritten; with WriteDB the bytes also go, compressed, into the backups database
            // and the current total is kept in m_BackFare.
            FileStream TmpFs = null;
            try
            {
                if (NowProject == null) return false;
                if (mActiveFloor == null) return false;
                if (mActiveFloor.GetG_OnlyRead()) return false;
                if (mActiveFloor.fDepts == null) return false;

                if (NowProject.gProgramState >= seldaNiaClassAlly.EngineWorkState.Gantt) return false;
                if (string.IsNullOrEmpty(mActiveFloor.GetFilePath())) return false;

                //备份
                String strFileName = NowProject.GetSerializeFile(mActiveFloor);
                String sExtern = NowProject.GetSerializeExtension(mActiveFloor);

                // If an existing copy cannot be opened or copied, nothing is written and the
                // method returns false.
                if (!BackupFile(strFileName, sExtern))
                {
                    return false;
                }
                if (FloorBytes == null)
                {
                    FloorBytes = CreateSerializeData(mActiveFloor);
                }
                if (FloorBytes == null)
                {
                    return false;
                }

                //写入文件
                strFileName = Path.GetDirectoryName(mActiveFloor.GetFilePath()) + "\\" + Path.GetFileNameWithoutExtension(mActiveFloor.GetFilePath()) + sExtern;
                // FileMode.Create truncates any existing file of that name before the bytes are
                // written.
                TmpFs = new FileStream(strFileName, FileMode.Create, FileAccess.ReadWrite);
                TmpFs.Write(FloorBytes, 0, FloorBytes.Length);
                TmpFs.Close();
                if (WriteDB)
                {
                    // A failure inside WriteSerializeRecord only shows its own dialog; this method
                    // still returns true.
                    WriteSerializeRecord(mActiveFloor, FloorBytes);
                    mActiveFloor.m_BackFare = mActiveFloor.GetTolFare();
                }
                return true;
            }
            catch (Exception E)
            {
                MessageBox.Show("数据备份保存发生错误。" + "\n" + E.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // finally clears m_BackBytes on NowFloor, which need not be the floor passed in,
                // and closes the file stream on every path.
                if (NowFloor != null)
                {
                    NowFloor.m_BackBytes = null;
                }

                if (TmpFs != null)
                {
                    TmpFs.Dispose();
                    TmpFs = null;
                }
                FloorBytes = null;
            }
        }

        /// <summary>
        /// 备份已经存在的序列化文件
        /// </summary>
        private bool BackupFile(string strFileName, string bExtern)
        {
            // Copies an existing serialized file to name_stamp plus the given extension in the
            // same folder, the stamp being the file's creation time as a 14-digit year-to-second
            // text. A missing name or file counts as success; a file that ToolFile.CheckAllowOpen
            // refuses, or any exception, counts as failure.
            try
            {
                //检查工程是否存在
                if (string.IsNullOrEmpty(strFileName))
                {
                    return true;
                }
                if (!File.Exists(strFileName))
                {
                    return true;
                }


                //检查文件是否可访问
                if (!ToolFile.CheckAllowOpen(strFileName))
                {
                    return false;
                }

                FileInfo TmpFInfo = new FileInfo(strFileName);
                DateTime dt = TmpFInfo.CreationTime;
                string mDt = dt.ToString("yyyyMMddHHmmss");
                String newFile = Path.GetDirectoryName(strFileName) + "\\" + Path.GetFileNameWithoutExtension(strFileName) + "_" + mDt + bExtern;
                return ToolFile.CopyFile(strFileName, newFile);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 恢复备份记录
        /// </summary>
        /// <param name="SerializeID">备份记录id</param>
        public cValidFloor RecoverSerializeRecord(string SerializeFile, string SerializeID)
        {
            // Restores a floor either from a serialized file, when SerializeFile is given, or from
            // a backups record by numeric id. Record bytes are decompressed with ZipClass first,
            // the reverse of WriteSerializeRecord; the file is read as is, matching the
            // uncompressed file WriteSerializeData writes.
            String nTypeT = ConnType;
            String StrPath = MconnString;
            try
            {
                object nObj = null;
                if (!string.IsNullOrEmpty(SerializeFile))
                {
                    return mDeserialize(SerializeFile);
                }

                // On a WEB connection nObj stays null and the method returns null.
                if (ConnType.ToLower() != "web")
                {
                    if (!CheckDbHaveBackups(NowFloor)) return null;
                    long nSeriaNum;
                    // A non-numeric id returns null before any query; only the parsed long goes
                    // into the query text.
                    if (!long.TryParse(SerializeID, out nSeriaNum)) return null;
                    nObj = GetExecuteObj("select vData from backups where id =" + nSeriaNum);
                }
                if (nObj == null)
                {
                    return null;
                }
                byte[] tempbyte = (byte[])nObj;
                byte[] tVB = ZipClass.Decompress(tempbyte);

                return mDeserialize(tVB);
            }
            catch (Exception nErr)
            {
                MessageBox.Show("读入工程备份信息出现错误。\n" + nErr.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            finally
            {
                // CheckDbHaveBackups pointed the connection at the backup database, so finally
                // closes it and restores the previous type and string.
                DoCloseDbConnection();
                ConnType = nTypeT;
                MconnString = StrPath;
            }
        }

        /// <summary>
        /// mBytes反序列化
        /// </summary>
        public cValidFloor mDeserialize(byte[] vBytes)
        {
            // FloorBinder limits which types the formatter will build; a root object that is not a
            // cBasicFloor fails the cast below and throws to the caller. Unlike the file overload,
            // no SetNeedSave(9) is added, though ArrangementFloor still sets 7 and open mode 4.
            IFormatter TSeriFormat = new BinaryFormatter { Binder = new FloorBinder() };
            using (Stream TSeriReader = new MemoryStream(vBytes, 0, vBytes.Length))
            {
                cValidFloor mFloor = null;
                cBasicFloor newFor = null;
                object TFormat = TSeriFormat.Deserialize(TSeriReader);
                if (TFormat != null)
                {
                    newFor = (cBasicFloor)TFormat;
                    if (newFor != null)
                    {
                        mFloor = ArrangementFloor(newFor);
                    }
                }

                TSeriReader.Close();
                return mFloor;
            }
        }

        /// <summary>
        /// Lets a backup make only the types that a saved unit project holds: this program's own, and the framework's
        /// plain values and collections of them. Any other type in the file stops the read before it is made.
        /// </summary>
        private sealed class FloorBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The recorded assembly-qualified name is resolved with Type.GetType; a type that
                // cannot be resolved throws the same SerializationException as a refused one,
                // which ends Deserialize.
                Type t = Type.GetType(typeName + ", " + assemblyName);
                if (t == null || !Allowed(t)) throw new SerializationException("备份数据含有不允许的类型：" + typeName);
                return t;
            }

            private static bool Allowed(Type t)
            {
                // Arrays are judged by their element type and generic types by every type
                // argument, recursively; List<string>, for example, passes on its argument and
                // then on its own namespace.
                if (t.IsArray) return Allowed(t.GetElementType());
                if (t.IsGenericType && !t.GetGenericArguments().All(Allowed)) return false;
                if (t.Assembly == typeof(cBasicFloor).Assembly) return true;
                // From the core library only strings, enums, value types in the System namespace
                // and types in the two collection namespaces pass; Int32 and DateTime pass, while
                // a core type in any other namespace is refused.
                return t.Assembly == typeof(object).Assembly && (t == typeof(string) || t.IsEnum || (t.IsValueType && t.Namespace == "System")
                    || t.Namespace == "System.Collections.Generic" || t.Namespace == "System.Collections");
            }
        }

        /// <summary>
        /// 反序列化（从工程文件恢复工程）。
        /// </summary>
        private cValidFloor mDeserialize(string fileName)
        {
            // Reads a floor from a serialized file. A root object that is not a cBasicFloor
            // becomes null through the as-cast and the method returns null; a restored floor gets
            // SetNeedSave(9) on top of the marks ArrangementFloor sets. Exceptions are passed on.
            try
            {
                IFormatter binaryFormatter = new BinaryFormatter { Binder = new FloorBinder() };
                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    cBasicFloor basicFloor = binaryFormatter.Deserialize(fileStream) as cBasicFloor;
                    fileStream.Close();
                    if (basicFloor == null)
                    {
                        return null;
                    }
                    cValidFloor validFloor = ArrangementFloor(basicFloor);

                    if (validFloor != null)
                    {
                        validFloor.SetNeedSave(9, true);
                        return validFloor;
                    }
                    return null;
                }
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// 删除备份记录
        /// </summary>
        public bool DeleteSerializeRecord(string nSeriaID)
        {
            // Deletes one backups row by numeric id in the backup database; an empty or
            // non-numeric id returns false before any query, and finally restores the connection
            // CheckDbHaveBackups repointed.
            String strSave = ConnType;
            String strBack = MconnString;
            try
            {
                if (string.IsNullOrEmpty(nSeriaID))
                {
                    return false;
                }
                string SqlQuery = "";
                if (ConnType.ToLower() != "web")
                {
                    if (!CheckDbHaveBackups(NowFloor)) return false;
                    long nSeriaNum;
                    if (!long.TryParse(nSeriaID, out nSeriaNum)) return false;
                    // "delete * from" is the Access form of DELETE, matching the MDB connection
                    // CheckDbHaveBackups sets up.
                    SqlQuery = "delete * from backups where ID =" + nSeriaNum;
                }

                return DoNonQuery(SqlQuery);
            }
            catch (Exception nErr)
            {
                MessageBox.Show("删除工程备份信息出现错误。\n" + nErr.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                DoCloseDbConnection();
                ConnType = strSave;
                MconnString = strBack;
            }
        }

        /// <summary>
        /// 恢复自动保存记录的工程
        /// 判断自动保存文件时间大于等于工程
        /// </summary>
        public cValidFloor RecoverSerializeFile(string SeriFile, string OpenFile)
        {
            // Offers to restore an autosaved file only when both paths are given, the autosave
            // exists and it was last written no earlier than the open project file: written 30 s
            // after the project it prompts, 30 s before it returns null. Answering No returns
            // null; otherwise RecoverSerializeRecord reads the file.
            try
            {
                if (string.IsNullOrEmpty(SeriFile))
                {
                    return null;
                }
                if (!File.Exists(SeriFile))
                {
                    return null;
                }
                FileInfo TmpSeriFile = new FileInfo(SeriFile);
                if (string.IsNullOrEmpty(OpenFile))
                {
                    return null;
                }
                FileInfo TmpOpenFile = new FileInfo(OpenFile);
                if ((TmpSeriFile.LastWriteTime - TmpOpenFile.LastWriteTime).TotalSeconds < 0)
                {
                    return null;
                }
                if (MessageBox.Show("工程文件《" + OpenFile + "》\n未正常关闭，是否恢复？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                        DialogResult.No)
                {
                    return null;
                }

                return RecoverSerializeRecord(SeriFile, "");
            }
            catch (Exception nErr)
            {
                MessageBox.Show("恢复自动保存数据时发生错误，请使用备份文件进行恢复。\n" + nErr.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
        }

        private cValidFloor ArrangementFloor(cBasicFloor basicFloor)
        {
            // Casts to cValidFloor, which throws when the object is only a cBasicFloor, attaches
            // NowProject and runs the public overload. SetNeedSave(7) and open mode 4 follow; mode
            // 4 makes SaveDeptTable and SaveTaskTable sweep their tables on the next save outside
            // Gantt state.
            try
            {
                if (basicFloor == null) return null;
                cValidFloor validFloor = (cValidFloor)basicFloor;
                validFloor.NowProject = NowProject;
                ArrangementFloor(validFloor);

                validFloor.SetNeedSave(7, true);
                validFloor.SetOpenMode(4);
                return validFloor;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        public cValidFloor ArrangementFloor(cValidFloor vfloor)
        {
            // Rebuilds a floor's runtime links after it was read back: info price name copied into
            // its field, data path resolved, fare items rebuilt, data reorganized, formatter flag
            // cleared and the DB path resolved once more.
            try
            {
                if (vfloor == null) return null;
                vfloor.mInfoPriceName = vfloor.GetInfoPriceName();
                // CorresFloorDBPath runs here only when g_DataPath is null, and once more,
                // unconditionally, at the end.
                if (vfloor.g_DataPath == null)
                {
                    NowProject.CorresFloorDBPath(vfloor);
                }
                //定额模式时，还原计算功能，如果不是定额计算模式，则重排费用，是为了数据管理不出错
                if (vfloor.GetFareTab() != null)
                {

                    //只处理定额计算模式
                    if (vfloor.GetFareTab().GetQuotaItems() != null)
                    {
                        //定额模式，重新连接
                        vfloor.GetFareTab().SetFareItems(new Dictionary<string, cFareItem>());

                        // With quota items the fare item map is replaced by a new empty dictionary
                        // and each quota item is handed to ᜈ in ascending GetSortNo order, so sort
                        // numbers 3, 1, 2 are handed over as 1, 2, 3.
                        foreach (cFareItem subFareI in vfloor.GetFareTab().GetQuotaItems().OrderBy(fareItem => fareItem.GetSortNo()))
                        {
                            vfloor.GetFareTab().ᜈ(subFareI);
                        }
                    }
                    else
                    {
                        if (vfloor.GetFareTab().GetFareItems() != null)
                        {
                            foreach (cFareItem DelFI in vfloor.GetFareTab().GetFareItems().Values)
                            {
                                // Without quota items every current fare item is passed to ᜉ.
                                vfloor.GetFareTab().ᜉ(DelFI);
                            }
                        }
                    }
                    // The child calculation id is cleared whenever the floor has a fare table, on
                    // both branches.
                    vfloor.SetItemChildCalID(null);
                }
                vfloor.NowProject = NowProject;
                vfloor.ReorganizeData();
                vfloor.NeedFormatter = 0;

                NowProject.CorresFloorDBPath(vfloor);
                return vfloor;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        public DataTable ReadBackDate(cValidFloor mActiveFloor)
        {
            // Lists a floor's backup records, oldest first, as a DataTable. It returns null in
            // Gantt or later states, for WEB floors, or when the backup database cannot be opened;
            // mActiveFloor must not be null.
            String SaveConType = ConnType;
            String SaveMConnStr = MconnString;
            try
            {
                if (NowProject == null) return null;
                if (NowProject.gProgramState >= seldaNiaClassAlly.EngineWorkState.Gantt) return null;

                DataSet mBackSet = null;
                
                if (mActiveFloor.GetDBConnType().ToLower() != "web")
                {

                    if (!CheckDbHaveBackups(mActiveFloor)) return null;

                    // WriteDate is stored by WriteSerializeRecord as 14-digit year-to-second text,
                    // so ordering by it as text also orders by time.
                    mBackSet = GetSQLDataSet("select ID, WriteDate,FColligate,xNumber,Ver,vData from backups order by WriteDate ");
                }



                if (mBackSet == null)
                {
                    return null;
                }

                return mBackSet.Tables[0];
            }
            catch (Exception nErr)
            {
                MessageBox.Show("读入工程备份信息出现错误。\n" + nErr.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            finally
            {
                DoCloseDbConnection();
                ConnType = SaveConType;
                MconnString = SaveMConnStr;
            }

        }

        /// <summary>
        /// 写序列化记录
        /// </summary>
        private void WriteSerializeRecord(cValidFloor activeFloor, byte[] vSerializeBytes)
        {
            byte[] bytes = null;
            String LeftConType = ConnType;
            String LeftMConnStr = MconnString;
            try
            {
                // Adds one compressed backup record to the backup database of the floor; nothing
                // is written in Gantt or later states, for a null byte array, or for WEB floors.
                if (NowProject == null) return;
                if (NowProject.gProgramState >= seldaNiaClassAlly.EngineWorkState.Gantt) return;
                if (vSerializeBytes == null) return;

                // vData holds the compressed bytes; RecoverSerializeRecord decompresses them
                // before deserializing.
                bytes = ZipClass.Compress(vSerializeBytes);

                string strDt = DateTime.Now.ToString("yyyyMMddHHmmss");
                int xNumber;
                string Ver = Application.ProductVersion.ToString();

                // xNumber stores the floor's GetSubstantialityNumber(false) value next to the
                // total fare, so ReadBackDate can list both.
                xNumber = activeFloor.GetSubstantialityNumber(false);

                //写入新记录
                if (activeFloor.GetDBConnType().ToLower() != "web")
                {
                    if (!CheckDbHaveBackups(activeFloor)) return;

                    // OleDb binds parameters by position, not by name, so the AddWithValue calls
                    // must stay in the order of the VALUES list.
                    OleDbCommand objCmd = new OleDbCommand("INSERT INTO backups (WriteDate,FColligate,xNumber,Ver,vData)VALUES (@WriteDate,@FColligate,@xNumber,@Ver,@vData)");

                    objCmd.Parameters.AddWithValue("@WriteDate", strDt);
                    objCmd.Parameters.AddWithValue("@FColligate", activeFloor.GetTolFare());
                    objCmd.Parameters.AddWithValue("@xNumber", xNumber);
                    objCmd.Parameters.AddWithValue("@Ver", Ver);
                    objCmd.Parameters.AddWithValue("@vData", bytes);
                    // DBConn was opened on the backup database by CheckDbHaveBackups just above.
                    objCmd.Connection = base.DBConn;
                    objCmd.ExecuteNonQuery();
                }
            }
            catch (Exception err)
            {
                // Failures only show a dialog and are not passed on; finally still closes the
                // connection and restores the saved type and string.
                MessageBox.Show("写入备份记录发生错误。\n" + err.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                bytes = null;
                DoCloseDbConnection();
                ConnType = LeftConType;
                MconnString = LeftMConnStr;
            }
        }

        /// <summary>
        /// 检查备份用数据库是否已经存在
        /// </summary>
        private bool CheckDbHaveBackups(cValidFloor activeFloor)
        {
            // Opens the backup database that belongs to a project file, creating it first when
            // missing, and leaves the base connection pointed at it as MDB. Callers must restore
            // ConnType and MconnString afterwards, as each caller in this class does in finally.
            try
            {
                if (activeFloor == null) return false;
                if (string.IsNullOrEmpty(activeFloor.GetFilePath())) return false;

                string TmpCostFile = Path.GetFileNameWithoutExtension(activeFloor.GetFilePath());
                // The base name is cut at the first underscore past its first character, so
                // plan_v2.mdb and plan.mdb both map to plan.back, or plan.bksh in Judge state.
                int Index = TmpCostFile.IndexOf("_");
                if (Index > 0)
                {
                    TmpCostFile = TmpCostFile.Substring(0, Index);
                }

                string mBakExt = (NowProject.gProgramState == seldaNiaClassAlly.EngineWorkState.Judge ? ".bksh" : ".back");
                string backFile = Path.GetDirectoryName(activeFloor.GetFilePath()) + "\\" + TmpCostFile + mBakExt;

                if (!File.Exists(backFile))
                {
                    CareteOrTidyMDB TCareteOrTidyMDB = new CareteOrTidyMDB();
                    TCareteOrTidyMDB.CreateBackFile(backFile);
                }

                MconnString = backFile;
                ConnType = "MDB";
                // The result of opening the database is the result of the check; exceptions are
                // passed on to the caller.
                return base.DoOpenDB(); 
            }
            catch (Exception nErr)
            {
                throw nErr;
            }
        }
        #endregion
    }
}
