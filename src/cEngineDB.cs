/*
 * Loads cost-budget data tables for the active floor, either from a local Access (MDB) file
 * through OleDb or from the project's web database. Setting NowFloor copies the floor's database
 * type and source file into the inherited connection settings, so a floor must be set, or be
 * reachable through NowProject, before GetAppointDBTable is called. GetAppointDBTable picks the
 * source by ConnType. On the MDB path it builds a query with GetSqltext, fills a table, gives it a
 * primary key and records its adapter through AddSqlQuery, and GetIndexCound later reports that
 * adapter's key width. Whole-table MDB reads stay cached in m_FloorData and are returned from
 * there on later calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using cJKBasicDB;
using System.Text;
using cJKTools;
using System.IO;
using cJKBasicPart;
using System.Data.OleDb;
using cJkBasicObject;


namespace evroLio
{
    public partial class cEngineDB : cDBBase
    {
        #region 定义私有变量
        /// <summary>
        /// Set through SetPorgress or mProgress; null when no progress bar is in use.
        /// </summary>
        private cJKTools.cPorgress m_Pro = null;
        private CostProject m_nowProject = null;
        /// <summary>
        /// Created on the first MDB read and then kept, so CreateNewFile runs only once, for the
        /// floor file current at that first read, even if later reads use another floor.
        /// </summary>
        private CreateMDB m_CreateMDB = null;
        private OpenBudgetType m_OpenType = OpenBudgetType.open_nomal;
        private CostSubject m_WorkSubject = null;
        private cValidFloor m_Floor = null;
        /// <summary>
        /// Cache of whole tables read from the MDB file, each stored under its own table name;
        /// GetAppointDBTable returns a cached table instead of querying again.
        /// </summary>
        [NonSerialized]
        private DataSet m_dataSet = null;
        /// <summary>
        /// Filled by AddSqlQuery; each entry pairs a table name with its OleDb adapter and the
        /// number of key columns (1 or 2) built for that table.
        /// </summary>
        [NonSerialized]
        private List<cOleDBTable> m_Adapters = null;//建立查询连接。

        #endregion

        #region 定义公用变量
        public cJKTools.cPorgress mProgress
        {
            get { return this.m_Pro; }
            set { this.m_Pro = value; }
        }

        /// <summary>
        /// A progress wrapper is built when at least one of the two bars is given, and the missing
        /// one stays null inside it; with both null the engine keeps no wrapper.
        /// </summary>
        public void SetPorgress(ProgressBar mprogress, ToolStripProgressBar tprogress)
        {
            if (!(mprogress == null && tprogress == null))
            {
                mProgress = new cPorgress();
                mProgress.tProBar = tprogress;
                mProgress.mProBar = mprogress;
            }
            else
                mProgress = null;
        }
        /// <summary>
        /// 获取或设置工程项目变量
        /// </summary>
        public CostProject NowProject
        {
            get { return this.m_nowProject; }
            // Only a different project is stored. When it is not null, its g_Webs service becomes
            // the inherited mWebs used for web queries; assigning null clears the project but
            // leaves mWebs as it was.
            set
            {
                if (this.m_nowProject != value)
                {
                    this.m_nowProject = value;
                    if (this.m_nowProject != null)
                    {
                        this.mWebs = this.m_nowProject.g_Webs;
                    }
                }
            }
        }

        /// <summary>
        /// 工程造价文件打开方式
        /// </summary>
        public OpenBudgetType OpenType
        {
            get { return this.m_OpenType; }
            set { this.m_OpenType = value; }
        }


        /// <summary>
        /// 获取或设置工作项目变量
        /// </summary>
        public CostSubject WorkSubject
        {
            get { return this.m_WorkSubject; }
            set { this.m_WorkSubject = value; }
        }

        /// <summary>
        /// 获取或设置当前工作楼层文件情况
        /// </summary>
        public cValidFloor NowFloor
        {
            // Switches the inherited connection to the floor's DBType and DBSourCeFile, and adopts
            // the floor's project when none is set yet. Assigning null clears the floor but keeps
            // the previous ConnType and MconnString.
            set
            {
                this.m_Floor = value;
                if (this.m_Floor != null)
                {
                    this.ConnType = this.m_Floor.DBType;
                    this.MconnString = this.m_Floor.DBSourCeFile;
                    if (this.NowProject == null)
                        this.NowProject = this.m_Floor.NowProject;
                }
            }

            get
            {
                // With no floor assigned, the project's active floor is fetched and kept, so the
                // first read fixes the floor until it is set again. Unlike the setter, this path
                // does not change ConnType or MconnString.
                if (this.m_Floor == null && this.m_nowProject != null)
                    this.m_Floor = this.m_nowProject.GetActiveFloor();
                return this.m_Floor;
            }
        }

        /// <summary>
        /// 当前有效的
        /// </summary>
        public DataSet m_FloorData
        {
            get { return this.m_dataSet; }
            set { this.m_dataSet = value; }
        }

        /// <summary>
        /// 建立查询连接。
        /// </summary>
        public List<cOleDBTable> g_SqlQuerys
        {
            get { return this.m_Adapters; }
            set { this.m_Adapters = value; }
        }
        #endregion
        #region 获取有效数据表

        /// <summary>
        /// Returns a table by key: null for XML connections, the cached or freshly read table for
        /// MDB, and a web query result for any other ConnType. sPartID narrows an MDB query, and
        /// OnlyRead skips building a primary key.
        /// </summary>
        public DataTable GetAppointDBTable(string sTabName, string sPartID, bool OnlyRead)
        {
            try
            {
                DataTable vTable = null;

                // ConnType comparisons ignore case, so "mdb" and "MDB" take the same branch.
                if (string.Compare(this.ConnType, "XML", true) == 0)//文件打开方式
                {
                    return null;
                }
                else if (string.Compare(this.ConnType, "MDB", true) == 0)
                {
                    // The cache is created on demand so that ReadMdbToTable can fill whole tables
                    // into it.
                    if (this.m_FloorData == null)
                        this.m_FloorData = new DataSet();
                    if (this.m_FloorData.Tables == null) return null;
                    // A table already cached is returned as it is, even when sPartID asks for only
                    // a subset of its rows.
                    vTable = this.m_FloorData.Tables[sTabName];
                    if (vTable == null)
                        vTable = this.ReadMdbToTable(sTabName, sPartID, OnlyRead);

                }
                else
                {
                    // Web reads ignore sPartID and OnlyRead and are never cached.
                    vTable = this.ReadWeb_MdbToTable(sTabName);
                }
                return vTable;
            }
            catch (Exception er)
            { throw er; }
        }

        /// <summary>
        /// 获取指定表的索引列数目
        /// </summary>
        /// <param name="sTabName">表名</param>
        /// <returns></returns>
        public int GetIndexCound(string sTabName)
        {
            // Tables never registered through AddSqlQuery count as single-key; the first entry
            // whose name matches, ignoring case, gives the answer.
            if (this.g_SqlQuerys == null) return 1;
            foreach (cOleDBTable mQuery in this.g_SqlQuerys)
            {
                if (mQuery != null && string.Compare(mQuery.SqlTable, sTabName, true) == 0)
                    return mQuery.IndexCount;
            }
            return 1;
        }


        /// <summary>
        /// Reads one table from the floor's MDB file. Any failed check returns null, and the
        /// finally block calls DoCloseDbConnection on every exit, including the early returns.
        /// </summary>
        private DataTable ReadMdbToTable(string sTabName, string sPartID, bool OnlyRead)
        {
            DataTable vTable = null;
            try
            {
                // The NowFloor getter may fetch the project's active floor here.
                if (this.NowFloor == null) return null;
                if (!string.IsNullOrEmpty(this.NowFloor.DBSourCeFile))
                {
                    // A missing file, or a floor whose ErrorLen is 9 or more, shows a message and
                    // stops before any connection is opened.
                    if (!File.Exists(this.NowFloor.DBSourCeFile))
                    {
                        MessageBox.Show("没有找到文件《" + this.NowFloor.DBSourCeFile + "》，请检查是否存在！", "提示",
                                 MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return null;
                    }

                    if (this.NowFloor.ErrorLen >= 9)
                    {
                        MessageBox.Show("文件《" + this.NowFloor.DBSourCeFile + "》已损坏或未能正确打开！", "提示",
                                 MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return null;
                    }
                }
                if (string.IsNullOrEmpty(this.MconnString)) return null;
                // When DoOpenDB fails, null is returned and finally still closes the connection.
                if (!this.DoOpenDB()) return null;
                if (this.m_CreateMDB == null)
                {
                    this.m_CreateMDB = new CreateMDB();
                    this.m_CreateMDB.CreateNewFile(this.NowFloor.DBSourCeFile);
                }
                // An empty WebCode gives the plain MDB table names, for example Task_Engine rather
                // than t_cost_Task_Engine; an unknown key gives an empty query and therefore null.
                string st = this.GetSqltext(sTabName, sPartID, "");
                if (string.IsNullOrEmpty(st)) return null;
                OleDbDataAdapter myBds = null;
                // A full read fills m_FloorData under the table's own name, which is where
                // GetAppointDBTable looks next time. A partial read goes into a separate DataSet
                // and is never cached.
                if (string.IsNullOrEmpty(sPartID))
                {
                    myBds = this.GetOleDbAdapter(st, this.m_FloorData, sTabName);
                    if (myBds == null) return null;
                    vTable = this.m_FloorData.Tables[sTabName];
                }
                else
                {
                    DataSet d_1 = new DataSet();
                    myBds = this.GetOleDbAdapter(st, d_1, sTabName);
                    if (myBds == null) return null;
                    // The separate DataSet holds only this query's result, so its first table is
                    // the one just filled.
                    vTable = d_1.Tables[0];
                }
                int iBuild = 1;
                // A floor that reports empty data is always read without keys, whatever the caller
                // passed.
                if (this.NowFloor.BookIsEmptyData())
                    OnlyRead = true;

                #region 建立主键
                // Each known table gets a primary key, which lets Rows.Find locate rows by that
                // key; other tables stay keyless. iBuild records whether 1 or 2 key columns were
                // used.
                if (!OnlyRead)
                {
                    DataColumn[] iKeys = null;
                    switch (sTabName.ToLower())
                    {
                        case "dept":
                        case "task":
                        case "faresetup":
                            iKeys = new DataColumn[1];
                            iKeys[0] = vTable.Columns["PartID"];
                            vTable.PrimaryKey = iKeys;
                            break;
                        case "pjresource":
                            iKeys = new DataColumn[1];
                            iKeys[0] = vTable.Columns["ResourceID"];
                            vTable.PrimaryKey = iKeys;
                            break;
                        case "rationpath":
                            iKeys = new DataColumn[1];
                            iKeys[0] = vTable.Columns["Fid"];
                            vTable.PrimaryKey = iKeys;
                            break;

                        case "farerecord":
                            iKeys = new DataColumn[1];
                            iKeys[0] = vTable.Columns["QItemID"];
                            vTable.PrimaryKey = iKeys;
                            break;
                        case "taskresource":
                            // The value GetIndexColumns returns for Task_Resource decides the key
                            // shape. A value of 1 uses the ID column alone; any other value uses
                            // PartID plus ReID and sets iBuild to 2.
                            if (this.GetIndexColumns("Task_Resource") == 1)
                            {
                                iKeys = new DataColumn[1];
                                iKeys[0] = vTable.Columns["ID"];
                            }
                            else
                            {
                                iBuild = 2;
                                iKeys = new DataColumn[2];
                                iKeys[0] = vTable.Columns["PartID"];
                                iKeys[1] = vTable.Columns["ReID"];
                            }
                            vTable.PrimaryKey = iKeys;
                            break;
                        case "datamark":
                            iKeys = new DataColumn[1];
                            iKeys[0] = vTable.Columns["ID"];
                            vTable.PrimaryKey = iKeys;
                            break;
                        case "formulas":
                            // The same choice for Data_Formulas: FormulaID alone, or PartID plus
                            // FormulaID with iBuild set to 2.
                            if (this.GetIndexColumns("Data_Formulas") == 1)
                            {
                                iKeys = new DataColumn[1];
                                iKeys[0] = vTable.Columns["FormulaID"];
                            }
                            else
                            {
                                iBuild = 2;
                                iKeys = new DataColumn[2];
                                iKeys[0] = vTable.Columns["PartID"];
                                iKeys[1] = vTable.Columns["FormulaID"];
                            }
                            vTable.PrimaryKey = iKeys;
                            break;
                        case "schephase":
                            iKeys = new DataColumn[1];
                            iKeys[0] = vTable.Columns["TermID"];
                            vTable.PrimaryKey = iKeys;
                            break;
                        default:
                            break;
                    }
                }
                #endregion
                // The adapter is registered even for read-only or keyless reads; iBuild stays 1
                // unless a composite key was built.
                this.AddSqlQuery(sTabName, myBds, iBuild);
                return vTable;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                this.DoCloseDbConnection();
            }
        }

        /// <summary>
        /// 建立查询队列
        /// </summary>
        /// <param name="sTabName">表名</param>
        /// <param name="mAdapter">对应的连接</param>
        /// <param name="IndexCount">TIndex表的数目</param>
        public void AddSqlQuery(string sTabName, OleDbDataAdapter mAdapter, int IndexCount)
        {
            // Adapters are kept only for MDB floors; with no floor or another DBType the call does
            // nothing.
            if (this.NowFloor == null) return;
            if (string.Compare(this.NowFloor.DBType, "mdb", true) != 0) return;
            if (this.m_Adapters == null) this.m_Adapters = new List<cOleDBTable>();
            foreach (cOleDBTable mQuery in this.m_Adapters)
            {
                if (string.Compare(mQuery.SqlTable, sTabName, true) == 0)
                {
                    mQuery.m_DbApters = mAdapter;
                    break;
                }
            }
            cOleDBTable st = new cOleDBTable();
            st.SqlTable = sTabName;
            st.IndexCount = IndexCount;
            st.m_DbApters = mAdapter;
            this.m_Adapters.Add(st);
        }

        /// <summary>
        /// Reads a table from the project's web database using t_cost_ prefixed names. IsBusy is
        /// raised for the call and restored in finally to the value it had before, so a caller that
        /// was already busy stays busy.
        /// </summary>
        private DataTable ReadWeb_MdbToTable(string sTabName)
        {
            bool bAssessState = false;
            try
            {
                if (this.NowProject == null)
                    this.NowProject = this.NowFloor.NowProject;
                if (this.NowProject == null) return null;
                bAssessState = this.NowProject.IsBusy;
                this.NowProject.IsBusy = true;
                // Without NowLock no web query is issued and the user is told.
                if (this.NowProject.NowLock == null)
                {
                    MessageBox.Show("没有检查到有效的软件授权许可！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return null;
                }
                string st = this.GetSqltext(sTabName, "", "t_cost_");
                if (string.IsNullOrEmpty(st)) return null;
                string mString = "";
                DataSet m_d = this.NowProject.g_Webs.GetSQLDataSet1(st, false, ref mString);
                if (m_d == null) return null;
                // Only the first table of the returned DataSet is used.
                return m_d.Tables[0];
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                this.DoCloseDbConnection();
                if (this.NowProject != null)
                    this.NowProject.IsBusy = bAssessState;
            }
        }
        #endregion

        #region 获取指定数据表的SQL查询语句
        /// <summary>
        /// 获取指定数据表的SQL查询语句
        /// </summary>
        /// <param name="sTabKey">表名</param>
        /// <param name="sPartID">序号阵列</param>
        /// <param name="WebCode">楼层代号号</param>
        /// <returns></returns>
        public string GetSqltext(string sTabKey, string sPartID, string WebCode)
        {
            try
            {
                // Builds the SELECT for a table key, matched without case. WebCode prefixes the
                // table name, e.g. "t_cost_" + "PWBSINFO" gives t_cost_PWBSINFO, while an empty
                // WebCode reads the MDB table itself. sWebTable stays empty for keys that do not
                // set it, and the project filter at the end is then skipped.
                StringBuilder s_SQL = new StringBuilder();
                string sWebTable = "";
                switch (sTabKey.ToLower())
                {
                    case "dept":
                        sWebTable = WebCode + "PWBSINFO";
                        s_SQL.Append("select ");
                        s_SQL.Append("PartID, WOrder,sWBSID,StateID,Parent,wName,Unit,BOQ,Combination,pStype,Amount,xMount,TotalFare,FColligate");
                        s_SQL.Append(",Expressions,gFareType,mFareType,speciality,qFareType,gCalType,iBond,BlnMain");
                        s_SQL.Append(",DeTotalFare,OtherFare,WriteFare,ControlFare,nTaxFare,ZCSBFare,Modulus,InputType");
                        s_SQL.Append(",PjFareSet,NoOpen,FareChange,ResultFare,deMark");
                        s_SQL.Append(",aDecimalt,BulidUserID ,WorkDutyID,vBackColor,JSGZ,GCNR");
                        s_SQL.Append(",LockState,JobLabel,bDel ");
                        s_SQL.Append(",AnalyseBranch,AnalyseItem,Applysemodulus ");
                        // The Apply columns are selected only when the project runs in the Judge
                        // state, so the result's columns depend on that state.
                        if (this.NowProject.gProgramState == cJKBasicKey.seldaNiaClassAlly.EngineWorkState.Judge)
                            s_SQL.Append(",ApplyID,ApplyNum,ApplyPrice,ApplyFare,ApplyResult");

                        s_SQL.Append(" from " + sWebTable);
                        // One PartID selects a single row with no ordering; without it the whole
                        // breakdown comes back sorted by pStype, then WOrder.
                        if (!string.IsNullOrEmpty(sPartID))
                        {
                            // SqlText doubles any quote inside sPartID before it is placed in the
                            // literal.
                            s_SQL.Append(" where PartID = '" + SqlText(sPartID) + "'");
                        }
                        else
                        {
                            s_SQL.Append(" order by pStype,WOrder ");
                        }
                        break;

                    case "task":
                        sWebTable = WebCode + "Task_Engine";
                        s_SQL.Append("select ");
                        s_SQL.Append("PartID,WBSID,stype,RationID,MeRationID,name,Unit,CODE,Amount,tModulus,TotalFare,WkFare,WkNum,StFare,MaFare,FacilityFare,WJJFare,");
                        s_SQL.Append("OtherFare,WriteFare,ConsuFare1,ConsuFare2,qFareType,gCalType,Expressions,TBond,RBond,FareOrigin");
                        s_SQL.Append(",wkModu,maModu,QtModu,stModu,Remark5,Remark7,TaskMark,bDel");
                        s_SQL.Append(",aDecimalt,vBackColor,gFareType,mFareType,WOrder,JSGZ,GCNR ");
                        s_SQL.Append(",nTaxFare,StFareKS,MaFareKS,FacilityFareKS,WJJFareKS,WJJFareLS");
                        s_SQL.Append(",DrTotalFare,DrWkFare,DrStFare,DrmaFare,ResultFare");
                        if (this.NowProject.gProgramState == cJKBasicKey.seldaNiaClassAlly.EngineWorkState.Judge)
                            s_SQL.Append(",ApplyID,ApplyNum,ApplyPrice,ApplyFare ");
                        s_SQL.Append(" from " + sWebTable);
                        if (!string.IsNullOrEmpty(sPartID))
                        {
                            // IDs starting with B are matched against WBSID and select every task
                            // under that node; other IDs match the task's own PartID.
                            if (sPartID.StartsWith("B"))
                                s_SQL.Append(" where  WBSID = '" + SqlText(sPartID) + "'");
                            else
                                s_SQL.Append(" where PartID = '" + SqlText(sPartID) + "'");
                        }
                        break;

                    case "taskresource":
                        sWebTable = WebCode + "Task_Resource";
                        s_SQL.Append("select ");
                        s_SQL.Append(" ID,PartID,ReID,Parent,ResourceID,Amount,rModulus,IsPHB,IsBe,Rtype,OldRID,OldRNum,bytAttrib,IsTotalNum,bDel");
                        s_SQL.Append(" from " + sWebTable);
                        // Web queries keep only rows whose bDel is 'false'. An sPartID with a
                        // comma after its first character is placed verbatim into an IN list, so
                        // the caller supplies it already quoted, e.g. '12','15'; a single web
                        // value is inserted unquoted.
                        if (string.Compare(this.ConnType, "WEB", true) == 0)
                        {
                            if (string.IsNullOrEmpty(sPartID))
                                s_SQL.Append(" where  bDel = 'false'");
                            else if (sPartID.IndexOf(",") > 0)
                                s_SQL.Append(" where bDel = 'false' and PartID in (" + sPartID + ")");
                            else
                                s_SQL.Append(" where  bDel = 'false' and PartID = " + sPartID);
                        }
                        else
                        {
                            // For MDB, a value that starts with a quote is taken as already
                            // quoted; a plain value is escaped and quoted, e.g. 12 becomes '12'.
                            if (!string.IsNullOrEmpty(sPartID))
                            {
                                if (sPartID.IndexOf(",") > 0)
                                    s_SQL.Append(" where PartID in (" + sPartID + ")");
                                else if (sPartID.StartsWith("'"))
                                    s_SQL.Append(" where PartID  = " + sPartID);
                                else
                                    s_SQL.Append(" where PartID  = '" + SqlText(sPartID) + "'");
                            }
                            else
                                s_SQL.Append(" order by PartID, Parent ");
                        }

                        break;

                    case "pjresource":
                        sWebTable = WebCode + "Data_Resource";
                        s_SQL.Append("select ");
                        s_SQL.Append("ResourceID,ShowID,Name,RStandard,Unit,Dept,SortID,Stype,StandardID,MartPrice,RationPrice,IsPHB,MainR,Temporarily ");
                        s_SQL.Append(",Amount,OriginalPrice,ConsultPrice,GyPrice,BlnPrint,IsPlus,IsAppraise,rModulus,ProvidID,Provider,Intro,Produce");
                        s_SQL.Append(",PHBPart,DeductType as FiveCode,PerTax,NTaxMUL,UserFareTaxD,TaxDPrice,IsOwner,vBackColor");
                        s_SQL.Append(" from " + sWebTable);
                        break;

                    case "farerecord":
                        s_SQL.Append("select ");
                        // Fare records set no sWebTable, so even web reads of them get no project
                        // filter and return every row of the prefixed table, ordered by QType and
                        // fCode.
                        s_SQL.Append(" QItemID,bDel,QFareID,sCode,QType,QName as fName,FCode,SOrder,Expressions,Modulus,fLevel,IsStat,IsTol,dDefault,itemType,FareStype");
                        s_SQL.Append(",PntRule as CalcRule,TolBill,TolProj,FareMark as Remark,IsPnt as IsShow,Psymbols,ProgramerName");
                        s_SQL.Append(" from " + WebCode + "Data_FareRecord ");
                        s_SQL.Append(" order by QType, fCode ");
                        break;

                    case "pfdictionary"://评分表
                        s_SQL.Append("select ");
                        s_SQL.Append(" ID,QFareID,PfCode,PfName,PjV,Proviso,PfDefault,FareStype,bDel");
                        s_SQL.Append(" from " + WebCode + "PfDictionary order by PfCode");
                        break;

                    case "farepro":
                        s_SQL.Append("select ");
                        s_SQL.Append(" ID,QFareID,FCode,fName,Expressions,Modulus,CalcRule,ms,BOQ,Dept,Condition,ProgramerName,MBound,bDel");
                        s_SQL.Append(" from " + WebCode + "FarePro ");
                        break;

                    case "faretax":
                        s_SQL.Append("select TaxKind,TaxPer from " + WebCode + "ResouceTax ");
                        break;

                    case "fareexpres":
                        sWebTable = WebCode + "Data_FareExpres";
                        s_SQL.Append("select ");
                        s_SQL.Append(" ID,QItemID,PartID,gFareType,TermID,Expressions,Modulus,UserInput,PntRule,uMark,BEdit,bDel  ");
                        s_SQL.Append(" from " + sWebTable);
                        break;

                    case "faresetup":
                        sWebTable = WebCode + "Dept_FareSetup";
                        // Dept_FareSetup rows with a non-zero bDel are left out in both modes.
                        s_SQL.Append("select PartID,PjFareSet,QFareID from " + sWebTable + " where bDel = 0  ");
                        break;

                    case "formulas":
                        sWebTable = WebCode + "Data_Formulas";
                        s_SQL.Append("select ");
                        s_SQL.Append(" FormulaID,PartID,GclName,GclPosition,GclVoucher,GclExpress,GclModulus,GclAmount,GclDigital,TermID  ");
                        s_SQL.Append(",GclOrder,FormulaType,FormulaMark,PrintText,ObjType,bDel");
                        if (string.Compare(this.ConnType, "WEB", true) == 0)
                            s_SQL.Append(",TermID ");
                        s_SQL.Append(",FloorID,ParenID,vConfirm ,vBackColor");
                        s_SQL.Append(" from " + sWebTable);
                        if (!string.IsNullOrEmpty(sPartID))
                            s_SQL.Append(" where PartID = '" + SqlText(sPartID) + "'");
                        break;

                    case "datamark":
                        sWebTable = WebCode + "DataMarks";
                        s_SQL.Append("select id,PartID,TermID,DateType,ItemType,vSeat,mNode ");
                        s_SQL.Append(" from " + sWebTable);
                        break;

                    case "datanote":
                        sWebTable = WebCode + "Data_Node";
                        s_SQL.Append(" select PartID,MarkCode,mNode from " + sWebTable);
                        break;

                    case "schephase":
                        {
                            // Schedule tables use fixed names: Sche_Phase for MDB, and
                            // t_sche_phaselist whenever WebCode is non-empty, whatever its value.
                            string sTable = string.IsNullOrEmpty(WebCode) ? "Sche_Phase" : "t_sche_phaselist";
                            sWebTable = sTable;
                            s_SQL.Append("select TermID,Schedule,Balance,ProcCode,ProcName,ProjID,Proctype,wOrder,state,projtime,Startdate,Finishdate,Submitdate,");
                            s_SQL.Append("reportFare,totalfare,CompleteCost,CompleteDJXM,CompleteZJXM,CompleteAWF,holdcost1,holdcost2,ownercost,adjustcost,");
                            s_SQL.Append("CostAlter,paycost,CostPunish,CostChange,CostCompensate,FlowUserID,FlowRole,PriceInfo,sReMark,costvalues ");
                            s_SQL.Append(" from " + sWebTable);
                        }
                        break;
                    case "schebudget":
                        {
                            string sTable = string.IsNullOrEmpty(WebCode) ? "Sche_Budget" : "t_sche_budget";
                            sWebTable = sTable;
                            s_SQL.Append("select PartID,BudgetID,TermID,aMount,TotalFare,FColligate,ApplyNum,ApplyPrice,ApplyFare,ResultFare,DeMark,BDel ");
                            s_SQL.Append(" from " + sWebTable);
                            if (!string.IsNullOrEmpty(sPartID))
                            {
                                s_SQL.Append(" where TermID = '" + SqlText(sPartID) + "'");
                            }
                        }
                        break;
                    case "scheresource":
                        {
                            string sTable = string.IsNullOrEmpty(WebCode) ? "Sche_Resource " : "t_sche_resource";
                            sWebTable = sTable;
                            s_SQL.Append("select ResourceID,ShowID,TermID,Amount,PerTax,NTaxMUL,TaxDPrice,UserFareTaxD,MartPrice,GyPrice,DifRatio,bDel ");
                            s_SQL.Append(" from " + sWebTable);
                            if (!string.IsNullOrEmpty(sPartID))
                            {
                                s_SQL.Append(" where TermID = '" + SqlText(sPartID) + "'");
                            }
                        }
                        break;
                    default:
                        break;
                }
                #region 设置过滤条件
                // For web connections the project filter goes before " order by", or at the end
                // when there is none, and is joined with "and" when the text already contains
                // "where". Example: "... from t_cost_PWBSINFO order by pStype,WOrder " with ProjID
                // 7 becomes "... from t_cost_PWBSINFO where t_cost_PWBSINFO.ProjID = 7 order by
                // pStype,WOrder ".
                if (string.Compare(this.ConnType, "web", true) == 0)
                {
                    if (!string.IsNullOrEmpty(sWebTable))
                    {
                        int iOrder = s_SQL.ToString().IndexOf(" order by");
                        if (s_SQL.ToString().IndexOf("where") > 0)
                            s_SQL.Insert(iOrder > 0 ? iOrder : s_SQL.Length, " and " + sWebTable + ".ProjID = " + this.NowFloor.ProjID);
                        else
                            s_SQL.Insert(iOrder > 0 ? iOrder : s_SQL.Length, " where " + sWebTable + ".ProjID = " + this.NowFloor.ProjID);
                    }
                }
                #endregion
                return s_SQL.ToString();
            }
            catch (Exception er)
            {
                throw er;
            }
        }
        #endregion


    }
}
