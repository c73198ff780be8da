/*
 * Loads one floor of a project (NowFloor) into in-memory objects: departments, tasks, resources,
 * formulas, fare results and schedule phases, read from an MDB file, an XML file or a server
 * table. ReadFloorDB is the entry point. It picks the storage kind, reads basic info through
 * ReadProjectInfo, then, depending on the requested depth, calls ReadBudgetFile, DatasetTaskRe,
 * DatasetResultsFare and DatasetFormulas. ReadBudgetFile loads fare tables, departments, tasks and
 * resources in an order where each step looks up objects created by the step before it. The
 * readers share the inherited connection settings (ConnType, MconnString), which the public ones
 * save and restore, and the PickAll flags on NowFloor, which stop repeated loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Windows.Forms;
using cJkBasicObject;
using cJKTools;
using cJKBasicPart;
using cJKBasicPart;
using System.Data.OleDb;
using System.Xml;

namespace evroLio
{
    //数据库类
    //定额计价的一些数据库存取方式方法
    //单机和服务器两种运行方式

    public class cDBCost : cEngineDB  //数据库类
    {
        //过程计价状态起点
        private const int ProcessPricingState = 90;
        //实际费用状态
        private const int ActualFareState = 29;
        //班组费用状态
        private const int WorkerFareState = 20;

        #region 数据集附加一定的条件转换

        //读详细预算文件 0 读取基本信息（默认）
        public bool ReadFloorDB(int ReadObj)
        {
            // ReadObj sets the depth. At 0 only basic info is read; above 0 the budget file is
            // also read when departments are not loaded yet; above 1 task resources are read once;
            // above 2 fare results and formulas are read and the floor is recalculated. The
            // connection type and string are saved here and restored in finally, which also closes
            // the connection on every exit, early returns included.
            string sOldConnType = base.ConnType;
            string sOldConnString = base.MconnString;
            try
            {
                // A floor with no project inherits the one it belongs to. If either is still
                // absent there is nothing to read, and the method returns false.
                if ((NowProject == null) && (NowFloor != null))
                {
                    NowProject = NowFloor.NowProject;
                }
                if (NowProject == null)
                {
                    return false;
                }
                if (NowFloor == null)
                {
                    return false;
                }
                // A floor that has not been saved yet has nothing stored to load, so it counts as
                // read.
                if (NowFloor.IsNew)
                {
                    return true;
                }
                // The floor ID is written back at the end, so the floor leaves with the ID it had
                // on entry whatever the reads below do with GFloorID.
                int iManagerID = NowFloor.GFloorID;
                // Server-backed floors need a positive project ID. Basic info is fetched only
                // while PriceType is empty. A failed fetch sets EnumOpenType to 9 but does not
                // stop the read, so this path goes on to the depth steps below even when ReadObj
                // is 0.
                if (string.Compare(NowFloor.ConnType, "WEB", true) == 0)
                {
                    if (NowFloor.gProjectID <= 0)
                    {
                        return false;
                    }
                    if (string.IsNullOrEmpty(NowFloor.PriceType) && !ReadProjectInfo(""))
                    {
                        NowFloor.EnumOpenType = 9;
                    }
                }
                else
                {
                    // File-backed floors need an existing path. A file that cannot be found is
                    // reported to the user and the read fails.
                    if (string.IsNullOrEmpty(NowFloor.gPath))
                    {
                        return false;
                    }
                    if (!File.Exists(NowFloor.gPath))
                    {
                        MessageBox.Show("没有找到文件《" + NowFloor.gPath + "》，请检查是否存在！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    if (!string.IsNullOrEmpty(NowFloor.gPath))
                    {
                        // The storage kind comes from the extension and overrides the stored
                        // ConnType. The extension is lowered, so ".xml" in any case selects XML
                        // and every other extension selects MDB; for example "a.PKS" becomes MDB.
                        string fileextension = Path.GetExtension(NowFloor.gPath).ToLower();
                        //检查文件扩展名
                        NowFloor.ConnType = (fileextension == ".xml") ? "XML" : "MDB";
                    }
                    if (string.Compare(NowFloor.ConnType, "xml", true) == 0)
                    {
                        // XML files are parsed in one pass by cDataXML, and the last argument asks
                        // for basic info only when ReadObj is 0. On success ReadState becomes 0 or
                        // 3 and the method returns at once, skipping AddOpenFloor and the depth
                        // steps. A floor already at ReadState 3 or above skips the parse and falls
                        // through to the common steps below.
                        if (NowFloor.ReadState < 3)
                        {
                            cDataXML bdatxml = new cDataXML();
                            bdatxml.NowProject = NowProject;
                            bdatxml.NowFloor = NowFloor;
                            if (bdatxml.ReadFloorXML(null, null, (ReadObj == 0)))
                            {
                                NowFloor.ReadState = (ReadObj == 0) ? 0 : 3;
                                return true;
                            }
                            NowFloor.EnumOpenType = 9;
                            return false;
                        }
                    }
                    else
                    {
                        // For MDB files, a null PriceType means basic info has never been read.
                        // CreateCostFile first creates the file or completes its tables, then the
                        // info is read, and a failed read sets EnumOpenType to 9.
                        CareteOrTidyMDB mdbstate = new CareteOrTidyMDB();
                        //获取工程基本信息
                        if (NowFloor.PriceType == null)
                        {
                            //如果没有文件，根据需要创建数据库或者补上所有的表以后再进行读取
                            if (NowFloor.ConnType.ToUpper() == "MDB")
                            {
                                mdbstate.CreateCostFile(NowFloor.gPath, true);
                            }
                            if (ReadProjectInfo("") == false)
                            {
                                NowFloor.EnumOpenType = 9;
                            }
                        }
                        //比较版本 Version
                        if (NowFloor.EnumOpenType >= 9)
                        {//创建或重置
                            // Any EnumOpenType of 9 or more ends the MDB read with false,
                            // including the 9 set just above after a failed info read.
                            return false;
                        }
                        // When the tidy-up reports the 1204000 layout, a lower BuildVerID is
                        // raised to 1204000. For example 1203500 becomes 1204000 while 1205000
                        // stays. Later version tests, such as the 1200000 and 1205000 thresholds
                        // in ReadBudgetFile, then see at least that value.
                        if ((mdbstate.Ver1204000 == true) && (NowFloor.BuildVerID < 1204000))
                        {
                            NowFloor.BuildVerID = 1204000;
                        }
                        // At depth 0 an MDB floor returns here after basic info only, without
                        // being registered with the project.
                        if (ReadObj == 0)
                        {
                            return true;
                        }
                    }
                }
                //读取定额数据  预算书数据
                if ((ReadObj > 0) && (IsNewBudget()))
                {
                    // The budget is read only when IsNewBudget finds no usable department map, so
                    // a second call at a higher depth does not reload departments and tasks.
                    this.ReadBudgetFile();
                }
                // PickAllRes is set before DatasetTaskRe runs with no task filter, so all task
                // resources are requested once. A later call skips this step even if that read
                // failed.
                if ((ReadObj > 1) && (!NowFloor.PickAllRes))
                {
                    NowFloor.PickAllRes = true;
                    this.DatasetTaskRe(null, null);
                }

                // At depth 3 and above, results are loaded unless PickAllResults is already set.
                // The department read sets that flag when it accepts stored result text. Formulas
                // are loaded only once per floor.
                if (ReadObj > 2)
                {//读取数据
                    if (NowFloor.PickAllResults == false)
                    {
                        this.DatasetResultsFare("", false);
                    }
                    if (NowFloor.PickAllFormulas == false)
                    {
                        this.DatasetFormulas("");
                        NowFloor.PickAllFormulas = true;
                    }
                    //重订 重算
                    if ((int)NowProject.gProgramState < ProcessPricingState)
                    { //非过程经济数据结构
                        // Programs below the process-pricing state recalculate the floor and
                        // snapshot its number and fare into m_SeriNumber and m_SeriFare. At or
                        // above that state, the process-pricing data is refreshed instead.
                        NowFloor.AutoChange(true);
                        NowFloor.m_SeriNumber = NowFloor.GetSubstantialityNumber(false);
                        NowFloor.m_SeriFare = NowFloor.SubstantialityFare;
                    }
                    else
                    {
                        NowFloor.gCalculateDept.RefurbishProgram();//刷新进度计价数据信息
                    }
                }
                // Only a read that gets this far registers the floor with the project and records
                // the depth reached in ReadState.
                NowProject.AddOpenFloor(NowFloor);
                NowFloor.ReadState = ReadObj;
                NowFloor.GFloorID = iManagerID;
                return true;
            }
            catch (Exception _Err)
            {
                // Any exception is shown to the user and becomes false; finally still restores the
                // connection settings.
                MessageBox.Show("读取工程数据错误！\n" + (_Err.Message.ToString()), "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                base.ConnType = sOldConnType;
                base.MconnString = sOldConnString;
                base.DoCloseDbConnection();//关闭连接
            }
        }

        //是否需要读取预算书
        private bool IsNewBudget()
        {
            // Returns true when departments must be read: the map is null, is empty, or has no
            // entry under the key "Ba".
            if (NowFloor.fDepts == null)
            {
                return true;
            }
            if (NowFloor.fDepts.Count == 0)
            {
                return true;
            }
            return !NowFloor.fDepts.ContainsKey("Ba");
        }

        /// <summary>
        /// 读取单位工程的基本信息
        /// </summary> 
        /// <param name="sReadItem"> mark代表备注，workduty代表人工信息，priceweight代表价格权重，其它读取全部基本信息 </param> 
        /// <returns></returns>
        public bool ReadProjectInfo(string sReadItem)
        {
            // Only ConnType is saved and restored here. On the MDB branch MconnString is set to
            // the floor path and left that way, so callers that need the previous string, like
            // ReadFloorDB, save it themselves. finally closes the connection on every exit.
            string sOldConnType = base.ConnType;
            string CheckSQL = "";
            try
            {
                //根据工程状态读取数据库的类型
                if (NowFloor == null)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(NowFloor.gPath))
                {
                    return false;
                }
                base.ConnType = NowFloor.ConnType;
                // GFloorID is captured here and written back just before returning true, so
                // loading the row leaves the floor's ID as it was.
                int iOldState = NowFloor.GFloorID;
                // XML floors are parsed whole by cDataXML with the basic-info flag set, so
                // sReadItem has no effect for them.
                if (string.Compare(base.ConnType, "xml", true) == 0)
                {
                    cDataXML bxml = new cDataXML();
                    bxml.NowProject = NowProject;
                    bxml.NowFloor = NowFloor;
                    return bxml.ReadFloorXML(null, null, true);
                }

                string sFields = "";
                // sReadItem picks the columns, compared without regard to case. "mark", "workduty"
                // and "priceweight" read one column each. Anything else, an empty string included,
                // reads the full column list.
                string sName = sReadItem.ToLower();
                switch (sName)
                {
                    case "mark":
                        sFields = "PRemark";
                        break;
                    case "workduty":
                        sFields = "WorkDuty";
                        break;
                    case "priceweight":
                        sFields = "PriceWeight";
                        break;
                    default:
                        sFields = "PName,PStype,Paragraph,PjArea,PntType,EnType,Ver,BulidVer,PCode,AreaCode,RationPath,OpenNode,gRaState,InfoPriceName,Relation,dState,PjInfo,FareInfo,WorkDuty,NowCourse,HJF,HJD,HJZ,HJB,PerAdvance,PerBail,PerManpower,PerMaterial,PerMachine,PriceWeight";
                        break;
                }
                string sWhere = "";
                base.ConnType = NowFloor.ConnType;
                // MDB files keep a single PJInfo row, and the query adds its ProjId. Every other
                // connection type queries the server period table filtered by gProjectID, which is
                // appended as a number into the SQL text.
                if (string.Compare(NowFloor.ConnType, "MDB", true) == 0)
                {
                    base.MconnString = NowFloor.gPath;
                    sFields = sFields + ",ProjId";
                    sWhere = "Select " + sFields + " from PJInfo";
                }
                else
                {
                    // Server rows also carry the owner user ID and the row's own ID, which are read
                    // back only on the WEB path.
                    sFields = sFields + ",UserID,ID";
                    sWhere = "Select " + sFields + " from T_ZJ_GCXMPERIOD where ProjID = " + NowFloor.gProjectID;
                }
                // A null data set means the query failed, and the read returns false. Only the
                // first row is used. An empty table throws on Rows[0], which the catch turns into
                // an error box and false.
                DataSet mds = base.GetSQLDataSet(sWhere, false, false);
                if (mds == null)
                {
                    return false;
                }
                DataRow fRow;
                fRow = mds.Tables[0].Rows[0];
                if (fRow != null)
                {
                    switch (sReadItem.ToLower())
                    {
                        case "mark":
                            NowFloor.gRemarks = cJKTools.CTools.GetFieldString(fRow["PRemark"]);
                            break;
                        case "workduty":
                            NowFloor.gWorkDuty = cJKTools.CTools.GetFieldString(fRow["WorkDuty"]);
                            break;
                        case "priceweight":
                            NowFloor.PriceWeight = cJKTools.CTools.GetFieldString(fRow["PriceWeight"]);
                            break;
                        default:
                            NowFloor.Ver = cJKTools.CTools.GetFieldString(fRow["Ver"]);
                            // BuildVerID drives the version branches in the other readers; this
                            // class tests it against 1200000, 1204000 and 1205000.
                            NowFloor.BuildVerID = cJKTools.CTools.GetFieldInt(fRow["BulidVer"]);
                            if (NowFloor.BuildVerID > 12000000)
                            { //大于12000000试用的预算书
                                // Values above 12000000 are scaled down by ten and truncated; for
                                // example 12050003 becomes 1205000.
                                NowFloor.BuildVerID = (int)(NowFloor.BuildVerID * 0.1);
                            }
                            NowFloor.gPCode = cJKTools.CTools.GetFieldString(fRow["PCode"]);
                            NowFloor.gAreaCode = cJKTools.CTools.GetFieldString(fRow["AreaCode"]);
                            NowFloor.gFState = cJKTools.CTools.GetFieldInt(fRow["NowCourse"]);
                            NowFloor.gHJF = cJKTools.CTools.GetFieldDouble(fRow["HJF"]);
                            NowFloor.mScheduleFare = cJKTools.CTools.GetFieldDouble(fRow["HJD"]);
                            NowFloor.mExtraFare = cJKTools.CTools.GetFieldDouble(fRow["HJB"]);
                            NowFloor.mResDifference = cJKTools.CTools.GetFieldDouble(fRow["HJZ"]);
                            NowFloor.gPJInfo = cJKTools.CTools.GetFieldString(fRow["PjInfo"]);
                            NowFloor.gName = cJKTools.CTools.GetFieldString(fRow["PName"]);
                            NowFloor.ProjectArea = cJKTools.CTools.GetFieldDouble(fRow["PjArea"]);
                            NowFloor.Paragraph = cJKTools.CTools.GetFieldString(fRow["Paragraph"]);  
                            NowFloor.PriceType = cJKTools.CTools.GetFieldString(fRow["PntType"]);
                            NowFloor.EnType = cJKTools.CTools.GetFieldString(fRow["EnType"]);
                            NowFloor.gWorkDuty = cJKTools.CTools.GetFieldString(fRow["WorkDuty"]);
                            NowFloor.gRaState = cJKTools.CTools.GetFieldString(fRow["gRaState"]);
                            NowFloor.gPRationPath = cJKTools.CTools.GetFieldString(fRow["RationPath"]);
                            NowFloor.mInfoPriceName = cJKTools.CTools.GetFieldString(fRow["InfoPriceName"]);
                            // The server path takes UserID and the row ID, and MDB takes ProjId.
                            // Each query selects only its own set of these columns, so reading the
                            // other set would throw.
                            if (string.Compare(NowFloor.ConnType, "web", true) == 0)
                            {
                                NowFloor.gUserID = cJKTools.CTools.GetFieldString(fRow["UserID"]);
                                NowFloor.PeriodID = cJKTools.CTools.GetFieldInt(fRow["ID"]);   // the row SavePjInfo updates
                            }
                            else
                                NowFloor.ProjID = cJKTools.CTools.GetFieldInt(fRow["ProjId"]);   // the row SavePjInfo updates
                            NowFloor.gPStype = cJKTools.CTools.GetFieldInt(fRow["PStype"]);
                            NowFloor.FloorInfo = cJKTools.CTools.GetFieldString(fRow["FareInfo"]);
                            NowFloor.PriceAssert = null;
                            //班组代码表达式
                            NowFloor.BZExpress = cJKTools.CTools.GetFieldString(fRow["Relation"]);
                            NowFloor.DataState = cJKTools.CTools.GetFieldInt(fRow["dState"]);
                            NowFloor.mPerAdvance = cJKTools.CTools.GetFieldInt(fRow["PerAdvance"]);
                            NowFloor.mPerBail = cJKTools.CTools.GetFieldInt(fRow["PerBail"]);
                            NowFloor.mPerManpower = cJKTools.CTools.GetFieldInt(fRow["PerManpower"]);
                            NowFloor.mPerMaterial = cJKTools.CTools.GetFieldInt(fRow["PerMaterial"]);
                            NowFloor.mPerMachine = cJKTools.CTools.GetFieldInt(fRow["PerMachine"]);
                            NowFloor.PriceWeight = cJKTools.CTools.GetFieldString(fRow["PriceWeight"]);
                            // The project recomputes the data path from this floor, so the call
                            // comes after the fields above have been loaded.
                            NowFloor.g_DataPath = NowProject.RenewDBPath(NowFloor);
                            // An empty stored name falls back to the project-info entry "gcmc".
                            // The area name is taken from "gcszd" only when a price type was read.
                            if (string.IsNullOrEmpty(NowFloor.gName))
                            {
                                NowFloor.gName = NowFloor.GetPjInfoValue("gcmc", false);
                            }
                            if (!string.IsNullOrEmpty(NowFloor.PriceType))
                            {
                                NowFloor.AreaName = NowFloor.GetPjInfoValue("gcszd", false);
                            }
                            break;
                    }
                }
                // The data set is cleared once its row has been copied into the floor.
                mds.Clear();
                NowFloor.GFloorID = iOldState;
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入工程基本信息错误！\n " + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                base.ConnType = sOldConnType;
                base.DoCloseDbConnection();  //关闭连接   20110706
            }
        }

        /// <summary>
        /// 获取pks文件的版本   2017.01
        /// </summary>
        /// <param name="sFile"></param>
        /// <param name="sField"></param>
        /// <returns></returns>
        public int GetPksFileVer(string sFile,string sField)
        {
            // Points the base connection at sFile as an MDB and leaves it there; nothing is
            // restored afterwards. An empty sField defaults to "Ver".
            try
            {
                base.ConnType = "MDB";
                base.MconnString = sFile;
                cValidFloor bfloor = new cValidFloor();
                if (string.IsNullOrEmpty(sField))
                {
                    sField = "Ver";
                }
                object obj= base.GetExecuteObj("Select "+ sField + " from PJInfo", false);
                int veri = 0;
                // A Ver value is turned into a number by cValidFloor.GetVerNumber; when that gives
                // 0, the BulidVer column is read instead. Any other field is read as a plain
                // integer, so "BulidVer" holding 1205000 returns 1205000. A null Ver value throws
                // on ToString. Every exception is rethrown to the caller rather than shown.
                if (string.Compare(sField, "Ver", true) == 0)
                {   //"03.11.08" ; "1.2.5"+版本                     
                     veri = bfloor.GetVerNumber(obj.ToString().ToString());
                    if (veri == 0)
                    {//将外部连接的程序Ver存储格式修改为 3位数字整数，Ver:1.11.8 1.2.28 etc
                        obj = base.GetExecuteObj("Select BulidVer from PJInfo", false);
                        if (obj != null)
                        {
                            veri = cJKTools.CTools.GetFieldInt(obj);
                        }
                    }
                }
                else
                {
                    veri = cJKTools.CTools.GetFieldInt(obj);
                }
                return veri;
            }
            catch (Exception _Err)
            {
                throw _Err;
            }
        }

        //读取预算书文件  含费用文件等
        public bool ReadBudgetFile()
        {
            // Saves the connection type and restores it in finally, which also closes the
            // connection. The XML test uses the inherited ConnType, not the floor's, so it depends
            // on what the caller left there. An XML floor is reparsed in full, with the basic-info
            // flag false, and the method returns at once.
            string sOldConnType = base.ConnType;
            try
            {
                if (NowFloor == null)
                {
                    return false;
                }
                if (string.Compare(base.ConnType, "xml", true) == 0)
                {
                    cDataXML bdatxml = new cDataXML();
                    bdatxml.NowProject = NowProject;
                    bdatxml.NowFloor = NowFloor;
                    return bdatxml.ReadFloorXML(null, null,false);
                }
                // When the floor has no data path and the open type is 3 or higher, the project
                // assigns one before any table is read.
                if ((NowFloor.g_DataPath == null) && ((int)OpenType >= 3))
                {
                    NowProject.CorresFloorDBPath(NowFloor);
                }
                // Fare tables are read only when the floor has none, so a loaded fare set is kept.
                // MDB reads the file's own tables, passing whether the open type is 5. Server
                // floors read the XML fare tables, and any other type reads none here.
                if (NowFloor.FareItems == null)//读取取费表文件
                {
                    cDBFare dbfare = new cDBFare();
                    dbfare.NowProject = NowProject;
                    dbfare.NowFloor = NowFloor;
                    dbfare.ConnType = base.ConnType;
                    switch (base.ConnType.ToLower())
                    {

                        case "mdb":
                            dbfare.ReadJKSFareTables((int)OpenType == 5);
                            break;
                        case "web":
                            dbfare.ReadXmlFareTables();
                            break;
                    }
                    // Budgets above 1200000 also carry fare setups. The per-department setup is
                    // read only below 1205000 and never for server floors. Then come the model
                    // fare expressions and the user fare types, which attach to NowFloor.FareItems
                    // and so must follow the fare tables.
                    if (NowFloor.BuildVerID > 1200000)
                    {
                        //到1205关闭预算书的setup  20201028
                        if ((NowFloor.BuildVerID < 1205000 )&&( NowFloor.ConnType.ToLower() != "web"))
                        {
                            ReadBudgetFareSet();
                        }
                        ReadModelFaresetup();
                        this.ReadUserFareType("UserFare");
                    }
                }
                // Tasks find their parent department through GetPDept, so departments must be
                // loaded before tasks. A false from any of these three reads stops the budget read
                // with false.
                if (!DatasetPWBSInfo(""))  //读入工料机分析信息
                {
                    return false;
                }
                if (!DatasetTaskList(null, null))
                {
                    return false;
                }
                if (!DatasetResource())
                {
                    return false;
                }
                // Process-pricing programs, state 90 and up, also read their schedule phases.
                if ((int)NowProject.gProgramState >= ProcessPricingState)
                {  //在读工程时，读入阶段表   读入阶段表以后有重算过程
                    ReadSchedulePhase();
                }
                // Specialty repair walks the departments loaded above, so it runs after the tree
                // is built.
                RepairDeptSpecialty();
                // On MDB the Data_Node read runs last and builds AllMarks only when the mark
                // table gave no marks.
                ReadProjectMarks();//读取钉住信息 WORKINFO BASEINFO  20110607
                if (base.ConnType.ToLower() == "mdb")
                {
                    this.ReadDataNote();
                }//读取批注信息
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读取文件《" + NowFloor.gName + "》错误！\n" + _Err.Message.ToString(), "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                base.ConnType = sOldConnType;
                base.DoCloseDbConnection();  //关闭连接   20110706
            }
        }

        //旧版本的预算书修复分部的专业信息
        private void RepairDeptSpecialty()
        {
            try
            {
                // Floors with no Ver string, or with a Ver number of 1208105 or more, are left
                // alone. For older floors, each non-remark department with Stype below 50 gets its
                // specialty recomputed by RepairSpecialty, in descending vOrder. vOrder is a
                // string, so the order is textual: "2" comes before "10". Exceptions are rethrown
                // to ReadBudgetFile, which reports them.
                if (string.IsNullOrEmpty(NowFloor.Ver))
                {
                    return;
                }
                int iVer = NowFloor.GetVerNumber(NowFloor.Ver);
                if (iVer >= 1208105)
                {
                    return;
                }
                var depts = NowFloor.fDepts.Values
                    .Where(dept => (dept.Stype < 50) && !dept.IsRemark)
                    .OrderByDescending(dept => dept.vOrder);
                foreach (cJkBasicObject.cDept dept in depts)
                {
                    if (dept != null)
                    {
                        dept.Specialty = NowFloor.RepairSpecialty(dept, true);
                    }
                }
            }
            catch (Exception _Err)
            {
                throw _Err;
            }
        }

        //读入补充WBS信息表
        public bool DatasetPWBSInfo(string sPartID)
        {
            // Switches the base connection to the floor's type for the read and restores the
            // previous type in finally, which also disposes the table. sPartID is handed to
            // GetAppointDBTable to narrow the rows; ReadBudgetFile passes an empty string.
            string sOldConne = base.ConnType;

            cJkBasicObject.cDept fDept = null;
            cJkBasicObject.cDept ParDept = null;
            DataTable fTbl = null;
            try
            {
                #region 准备
                // The map is created on first use and reused afterwards, so departments already in
                // it are updated in place rather than duplicated.
                if (NowFloor.fDepts == null)
                {
                    NowFloor.fDepts = new Dictionary<string, cJkBasicObject.cDept>();
                }
                base.ConnType = NowFloor.ConnType;

                // A null table or row set returns false, which makes ReadBudgetFile stop.
                fTbl = GetAppointDBTable("dept", sPartID, true);
                if (fTbl == null)
                {
                    return false;
                }
                if (fTbl.Rows == null)
                {
                    return false;
                }
                #endregion

                int iLNum = 0;
                int iLNum2 = 0;
                string sPartCode;
                int iAttrib = 0;
                int iDot = 0;

                string sValue = "";
                // WorkDutyID is optional. Its presence is checked once, so tables without that
                // column still load.
                bool bHaveWorkDuty = (fTbl.Columns["WorkDutyID"] != null);
                foreach (DataRow dRow in fTbl.Rows)
                {
                    // iAttrib is reset for each row, so only departments whose parent is found
                    // through vOrder end up with ParState 6.
                    iAttrib = 0;
                    sPartCode = cJKTools.CTools.GetFieldString(dRow["PartID"]);
                    if (string.IsNullOrEmpty(sPartCode))
                    {
                        continue;
                    }
                    double _OldTF = cJKTools.CTools.GetFieldDouble(dRow["TotalFare"]);
                    // A PartID already in the map updates that object. Otherwise a new department
                    // is built, and it is added to the map at the end of the row if the row has a
                    // vOrder.
                    if (NowFloor.fDepts.ContainsKey(sPartCode))
                    {
                        fDept = NowFloor.fDepts[sPartCode];
                    }
                    else
                    {
                        fDept = new cJkBasicObject.cDept();
                    }
                    fDept.IsNew = true;
                    fDept.PartID = sPartCode;
                    fDept.pStype = (cJKTools.CTools.GetFieldByte(dRow["pStype"]));
                    fDept.ParentID = cJKTools.CTools.GetFieldString(dRow["Parent"]);
                    fDept.vOrder = cJKTools.CTools.GetFieldString(dRow["WOrder"]);
                    // Rows with an empty WOrder get only PartID, pStype, ParentID and vOrder
                    // written, and a new object built for such a row is never added to the map.
                    if ((fDept.PartID.Length > 0) && (fDept.vOrder.Length > 0))
                    {
                        fDept.ID = cJKTools.CTools.GetFieldString(dRow["sWBSID"]);
                        fDept.Name = cJKTools.CTools.GetFieldString(dRow["wName"]);
                        fDept.Unit = cJKTools.CTools.GetFieldString(dRow["Unit"]);
                        fDept.ShowID = cJKTools.CTools.GetFieldString(dRow["BOQ"]);
                        fDept.FaraDigital = cJKTools.CTools.GetFieldInt(dRow["aDecimalt"]);
                        fDept.Amount =cJKTools.CTools.GetFieldDouble(dRow["Amount"]);
                        fDept.xAmount =cJKTools.CTools.GetFieldDouble(dRow["xMount"]);
                        // Below Stype 50 the stored total is used as is. From 50 up, the stored
                        // total is kept as OldTotalFare and TotalFare is recomputed as Amount ×
                        // xAmount, rounded half away from zero to two places. For example 12.5 ×
                        // 3.333 = 41.6625 gives 41.66.
                        if (fDept.Stype < 50)
                        {
                            fDept.TotalFare = cJKTools.CTools.GetFieldDouble(dRow["TotalFare"]);
                        }
                        else
                        {
                            fDept.OldTotalFare = cJKTools.CTools.GetFieldDouble(dRow["TotalFare"]);
                            fDept.TotalFare = System.Math.Round((fDept.Amount * fDept.xAmount), 2, MidpointRounding.AwayFromZero);
                        }
                    
                        fDept.nTaxFare = (cJKTools.CTools.GetFieldDouble(dRow["nTaxFare"]));
                        fDept.StateID = cJKTools.CTools.GetFieldString(dRow["StateID"]);
                        fDept.Specialty = cJKTools.CTools.GetFieldString(dRow["speciality"]);
                        fDept.gCalType = (cJKTools.CTools.GetFieldByte(dRow["gCalType"]));
                        fDept.gFareType = (cJKTools.CTools.GetFieldInt(dRow["qFareType"]));
                        fDept.Expressions = (cJKTools.CTools.GetFieldString(dRow["Expressions"]));
                        fDept.vExpress = cJKTools.CTools.GetFieldString(dRow["iBond"]);
                        fDept.vEquivalent = cJKTools.CTools.GetFieldDouble(dRow["DeTotalFare"]);
                        fDept.QtHFare = cJKTools.CTools.GetFieldDouble(dRow["ZCSBFare"]);
                        fDept.Modulus = cJKTools.CTools.GetFieldDouble(dRow["Modulus"]);
                        fDept.InputType=cJKTools.CTools.GetFieldInt(dRow["InputType"]);
                        fDept.Qt2Fare = cJKTools.CTools.GetFieldDouble(dRow["OtherFare"]);
                        fDept.Qt3Fare = cJKTools.CTools.GetFieldDouble(dRow["WriteFare"]);
                        fDept.QtCFare = cJKTools.CTools.GetFieldDouble(dRow["ControlFare"]);

                        fDept.AnalyseBranch = cJKTools.CTools.GetFieldString(dRow["AnalyseBranch"]);
                        fDept.AnalyseItem=cJKTools.CTools.GetFieldString(dRow["AnalyseItem"]);
                        // Applysemodulus is read only when an analysis item is present.
                        if (!string.IsNullOrEmpty(fDept.AnalyseItem))
                        {
                           fDept.ApplySeModulus= (cJKTools.CTools.GetFieldDouble(dRow["Applysemodulus"]));
                        }
                        // JSGZ and GCNR are copied only when not DBNull, so a null column leaves
                        // the object's current text in place.
                        if (dRow["JSGZ"] != DBNull.Value)
                        {
                            fDept.StrJSGZ = cJKTools.CTools.GetFieldString(dRow["JSGZ"]);
                        }
                        if (dRow["GCNR"] != DBNull.Value)
                        {
                            fDept.StrGCNR = cJKTools.CTools.GetFieldString(dRow["GCNR"]);
                        }
                        fDept.NoOpen = (cJKTools.CTools.GetFileBoolean(dRow["NoOpen"]));
                        fDept.DeMark = (cJKTools.CTools.GetFieldString(dRow["deMark"]));
                        fDept.ColligateFare = cJKTools.CTools.GetFieldDouble(dRow["FColligate"]);
                        fDept.LockState = (cJKTools.CTools.GetFieldByte(dRow["LockState"]));
                        fDept.vBackColor = (cJKTools.CTools.GetFieldInt(dRow["vBackColor"]));

                        // Budgets below 1200000 with a zero modulus on measure rows (Stype 50 and
                        // up) take their decimal places from two counts. One is the project digits
                        // for vXMount, the other is the digits in Amount, and the larger wins; for
                        // example 2 and 3 give 3.
                        if (((NowFloor.BuildVerID < 1200000) && (fDept.Modulus == 0)) && (fDept.Stype >= 50))
                        {
                            int resultDigital = NowProject.GetDigitalNumber(fDept.vXMount);
                            int fldDigital = cJKTools.CTools.GetFactDigital(fDept.Amount.ToString());
                            fDept.FaraDigital = (resultDigital) > (fldDigital) ? (resultDigital) : (fldDigital);
                        }

                        // An empty PjFareSet leaves the department's existing fare setup
                        // untouched.
                        sValue = cJKTools.CTools.GetFieldString(dRow["PjFareSet"]);
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            fDept.PjFareSet = (sValue);
                        }
                        // When ResetResult accepts the stored result text, PickAllResults is set.
                        // ReadFloorDB then skips DatasetResultsFare, and DatasetResultsFare itself
                        // returns false at once.
                        sValue = cJKTools.CTools.GetFieldString(dRow["ResultFare"]);
                        if (fDept.ResetResult(null, sValue, false))
                        {
                            NowFloor.PickAllResults = true;
                        }
                        // Apply quantities and the apply result are read only in the actual-fare
                        // state 29. An empty apply result is not passed on.
                        if ((int)NowProject.gProgramState == ActualFareState)
                        {//实际费用
                            fDept.ApplyNum = cJKTools.CTools.GetFieldDouble(dRow["ApplyNum"]);
                            fDept.ApplyPrice = cJKTools.CTools.GetFieldDouble(dRow["ApplyPrice"]);
                            fDept.ApplyFare = (cJKTools.CTools.GetFieldDouble(dRow["ApplyFare"]));
                            fDept.ApplyID = cJKTools.CTools.GetFieldString(dRow["ApplyID"]);
                            sValue = cJKTools.CTools.GetFieldString(dRow["ApplyResult"]);
                            if (!string.IsNullOrEmpty(sValue))
                            {
                                fDept.ResetResult(null, sValue, true);
                            }
                        }
                        if (bHaveWorkDuty)
                        {
                            fDept.gWorkDuty =(cJKTools.CTools.GetFieldString(dRow["WorkDutyID"]));
                        }
                        // sPartCode is passed by reference to GetLastNumber, which supplies
                        // FixNumber; the department's PartID was already copied from it. GMaxCode
                        // then keeps the largest ShowCode seen.
                        cJKTools.CTools.GetLastNumber(ref sPartCode, ref iLNum2);
                        fDept.FixNumber = (iLNum2);
                        if (fDept.ShowCode > NowFloor.GMaxCode)
                        {
                            NowFloor.GMaxCode = fDept.ShowCode;
                        }
                        // The parent comes from ParentID when that is set. Otherwise it is looked
                        // up by the vOrder text before the last dot, so "3.2.7" gives "3.2", and
                        // such a department is marked ParState 6. A vOrder with no dot, or with a
                        // dot only at position 0, leaves the department without a parent.
                        ParDept = null;
                        if (!string.IsNullOrEmpty(fDept.ParentID))
                        {
                            ParDept = NowFloor.GetPDept(fDept.ParentID);
                        }
                        else
                        {
                            iDot = fDept.vOrder.LastIndexOf(".");
                            if (iDot > 0)
                            {
                                sValue = fDept.vOrder.Substring(0, iDot);
                                ParDept = NowFloor.GetDeptWithWOrder(sValue);
                                iAttrib = 6;
                            }
                        }
                        // Parents with Stype 50 or more are skipped upward through their ParentID
                        // until a department below 50 is found, or none is left.
                        if (ParDept != null)
                        { //是否已经存在顺序码
                            while ((ParDept != null) && (ParDept.Stype >= 50))
                            {
                                ParDept = NowFloor.GetPDept(ParDept.ParentID);
                            }
                        }
                        // With a parent, the department is attached to it, and one below Stype 20
                        // gets a pStype one above the parent's Stype, so 2 gives 3. Without a
                        // parent, a department with Stype above 0 becomes a remark, and one at 0
                        // or below becomes top level with an empty ParentID.
                        if (ParDept != null)
                        {
                            ParDept.AddChildDeptOrTask(fDept, false);
                            iLNum = ParDept.Stype;
                            if (fDept.Stype < 20)
                            {
                                iLNum = iLNum + 1;
                                fDept.pStype = iLNum;
                            }
                        }
                        else if (fDept.Stype > 0)
                        {
                            fDept.IsRemark = true;
                        }
                        else
                        {
                            fDept.DeptLevel = 0;
                            fDept.ParentID = ("");
                        }
                        // Remark departments keep IsNew true and their current flags. Every other
                        // department has its flags reset, and only measure rows read BlnMain.
                        if (!fDept.IsRemark)
                        {
                            if (fDept.Stype >= 50)
                            {
                                fDept.IsMainMeasures=(cJKTools.CTools.GetFileBoolean(dRow["BlnMain"]));
                            }
                            else
                            {
                                fDept.IsMainMeasures=(false);
                            }
                            fDept.IsConOrProjcet=(false);
                            fDept.Attrib = 0;
                            fDept.IsCapital=(false);
                            fDept.IsNew = false;
                            fDept.ParState = iAttrib;
                        }
                        // A reused department is already in the map, so only new ones are added.
                        if (NowFloor.fDepts.ContainsKey(fDept.PartID) == false)
                        {
                            NowFloor.fDepts.Add(fDept.PartID, fDept);
                        }
                    }
                }
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入《PWBSINFO》错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (fTbl != null)
                {
                    fTbl.Dispose();
                    fTbl = null;
                }
                fDept = null;
                ParDept = null;
                base.ConnType = sOldConne;
            }
        }

        #region 任务或子目+

        //AppointDept; sPartID
        public bool DatasetTaskList(cJkBasicObject.cDept AppointDept, string AppointID)
        {
            // When AppointDept is set, every row goes to that department and its PartID replaces
            // AppointID as the filter. A null table or row set returns true, unlike the department
            // read.
            DataTable simpleTSet = null;
            try
            {
                if (NowFloor == null)
                {
                    return false;
                }
                if (AppointDept != null)
                {
                    AppointID = AppointDept.PartID;
                }
                simpleTSet = GetAppointDBTable("task", AppointID, true);
                if (simpleTSet == null)
                {
                    return true;
                }
                if (simpleTSet.Rows == null)
                {
                    return true;
                }
                cJkBasicObject.cDept fDept = null;
                cJkBasicObject.cTask fTask = null;
                string sPartID = "";
                string sWBSID = "";
                // Deleted rows are left out and the rest are sorted by worder, so tasks are added
                // to their departments in that order.
                var taskRows = (from simpleRow in simpleTSet.AsEnumerable()
                                where (simpleRow.RowState != DataRowState.Deleted)
                                orderby simpleRow["worder"]
                                select simpleRow);

                foreach (DataRow fRow in taskRows)
                {
                    sPartID = cJKTools.CTools.GetFieldString(fRow["PartID"]);
                    if (string.IsNullOrEmpty(sPartID))
                    { //根据实际情况处理，#为前后补空格
                        continue;
                    }
                    sWBSID = cJKTools.CTools.GetFieldString(fRow["WBSID"]);//sWBSID ===  PartID ID WBSID PID
                    // Each task's department is found through WBSID, and rows whose department was
                    // not loaded are skipped.
                    if (AppointDept == null)
                    {
                        fDept = NowFloor.GetPDept(sWBSID);
                    }
                    else
                    {
                        fDept = AppointDept;
                    }
                    if (fDept == null)
                    {
                        continue;
                    }
                    //班组费用比较特殊
                    if ((int)NowProject.gProgramState == WorkerFareState)
                    {
                        // In the worker-fare state 20, a row is kept only when IsNewWorker accepts
                        // its department for the current lock ID.
                        if (NowFloor.IsNewWorker(fDept, NowProject.NowLock.ID.ToString(), false) == false)
                        {
                            continue;
                        }
                    }

                    // fTasks is created on first use and kept afterwards, so later calls for
                    // single departments update tasks in place.
                    if (NowFloor.fTasks == null)
                    {
                        NowFloor.fTasks = new Dictionary<string, cJkBasicObject.cTask>();
                    }
                    // Existing tasks are reused by PartID and updated in place; new ones are added
                    // to fTasks.
                    fTask =NowFloor.GetChildTk(sPartID);
                    if (fTask == null)
                    {
                        fTask = new cJkBasicObject.cTask();
                        fTask.PartID = (sPartID);
                        if (string.IsNullOrEmpty(fTask.PartID))
                        {
                            NowFloor.FixNumber += 1;
                            fTask.PartID = ("T" + NowFloor.FixNumber.ToString());
                        }
                        NowFloor.fTasks.Add(fTask.PartID, fTask);
                    }
                    fTask.IsNew = (true);
                    fTask.ParentID = (sWBSID);//父子
                    // The task is linked to its department, with ParentID set to the WBSID, before
                    // its other fields are filled.
                    fDept.AddChildTask(fTask, false, 0);//父子
                    fTask.pStype = (cJKTools.CTools.GetFieldByte(fRow["stype"]));
                    fTask.ID =(cJKTools.CTools.GetFieldString(fRow["RationID"]));
                    fTask.ShowID = (cJKTools.CTools.GetFieldString(fRow["MeRationID"]));
                    fTask.Name = (cJKTools.CTools.GetFieldString(fRow["name"]));
                    fTask.Unit = (cJKTools.CTools.GetFieldString(fRow["Unit"]));
                    fTask.vOrder =(cJKTools.CTools.GetFieldInt(fRow["WOrder"]));
                    fTask.Amount =(cJKTools.CTools.GetFieldDouble(fRow["Amount"]));
                    // TotalFare is recomputed from Amount and the task's current xAmount, rounded
                    // half away from zero to two places. The stored total goes to OldTotalFare.
                    fTask.TotalFare =(System.Math.Round((fTask.Amount * fTask.xAmount), 2, MidpointRounding.AwayFromZero));
                    //ModuLus 2008.5.11新加一  2011工程量乘数 
                    fTask.Modulus =cJKTools.CTools.GetFieldDouble(fRow["tModulus"]);
                    fTask.OldTotalFare =(cJKTools.CTools.GetFieldDouble(fRow["TotalFare"]));

                    //方案费 人工费 材料费 机械费 详细金额 不用四舍五入处理
                    fTask.ukValues = cJKTools.CTools.GetFieldDouble(fRow["WkFare"]);
                    fTask.Num1 =cJKTools.CTools.GetFieldDouble(fRow["WkNum"]);

                    fTask.stValues =cJKTools.CTools.GetFieldDouble(fRow["StFare"]);
                    fTask.mValues = cJKTools.CTools.GetFieldDouble(fRow["MaFare"]);
                    fTask.fValues = cJKTools.CTools.GetFieldDouble(fRow["FacilityFare"]);

                    fTask.mValues2 = cJKTools.CTools.GetFieldDouble(fRow["WJJFare"]);
                    fTask.mValues3 = cJKTools.CTools.GetFieldDouble(fRow["ConsuFare1"]);

                    fTask.uiValues =cJKTools.CTools.GetFieldDouble(fRow["ConsuFare2"]);
                    fTask.gFareType = (cJKTools.CTools.GetFieldByte(fRow["qFareType"]));
                    fTask.gCalType =cJKTools.CTools.GetFieldInt(fRow["gCalType"]);
                    fTask.Expressions = (cJKTools.CTools.GetFieldString(fRow["Expressions"]));
                    fTask.Qt2Fare = (cJKTools.CTools.GetFieldDouble(fRow["OtherFare"]));
                    fTask.Qt3Fare = (cJKTools.CTools.GetFieldDouble(fRow["WriteFare"]));
                    fTask.vExpress = (cJKTools.CTools.GetFieldString(fRow["RBond"]));
                    fTask.tExpress = (cJKTools.CTools.GetFieldString(fRow["TBond"]));
                    fTask.ExceptID = cJKTools.CTools.GetFieldString(fRow["FareOrigin"]);
                    //一些措施费系数  2009.05 2013.5.7
                    fTask.QtFModu = cJKTools.CTools.GetFieldDouble(fRow["wkModu"]);
                    fTask.QtCModu = cJKTools.CTools.GetFieldDouble(fRow["maModu"]);
                    fTask.QtHModu = cJKTools.CTools.GetFieldDouble(fRow["QtModu"]);
                    fTask.QtQModu = cJKTools.CTools.GetFieldDouble(fRow["stModu"]);

                    fTask.PjFareSet = (cJKTools.CTools.GetFieldString(fRow["Remark5"]));
                    fTask.InfoType = (cJKTools.CTools.GetFieldString(fRow["Remark7"]));
                    fTask.fPrintItem = (cJKTools.CTools.GetFieldString(fRow["TaskMark"]));
                    fTask.FaraDigital = (cJKTools.CTools.GetFieldInt(fRow["aDecimalt"]));

                    ///数值纠正   20110706  注意2012.12信息价读入以后取费表变化的情况  
                    ///例如：在增加一个取费表，取费表模数为0.99-->0.56并取用，进行重订，数值变化，不符合科学；但取费总金额将稳定在一个水平；
                    if (!((NowFloor.BuildVerID >= 1200000) || (fTask.Modulus != 0)))
                    { //非新的计价方式
                        // Legacy rows, with BuildVerID below 1200000 and a zero modulus, take as
                        // their decimal places the larger of the project digits for vXMount and
                        // the digits in Amount.
                        int resutdigital = NowProject.GetDigitalNumber(fTask.vXMount);
                        int texdigital = cJKTools.CTools.GetFactDigital(fTask.Amount.ToString());
                        fTask.FaraDigital = (resutdigital) > (texdigital) ? (resutdigital) : (texdigital);
                    }
                    fTask.vBackColor = cJKTools.CTools.GetFieldInt(fRow["vBackColor"]);
                    fTask.DrTotalFare = cJKTools.CTools.GetFieldDouble(fRow["DrTotalFare"]);
                    fTask.DrWkFare =cJKTools.CTools.GetFieldDouble(fRow["DrWkFare"]);
                    fTask.DrStFare = cJKTools.CTools.GetFieldDouble(fRow["DrStFare"]);
                    fTask.DrmaFare = cJKTools.CTools.GetFieldDouble(fRow["DrmaFare"]);
                    //取费基础
                    sPartID = cJKTools.CTools.GetFieldString(fRow["ResultFare"]);
                    // The ResultFare text, held in the reused sPartID variable, is loaded into the
                    // task through ResetResult.
                    fTask.ResetResult(null, sPartID, false);
                    fTask.nTaxFare = (cJKTools.CTools.GetFieldDouble(fRow["nTaxFare"]));
                    //以下存储“实际调整”比原材料价格高的信息
                    fTask.StateFaraKS = (cJKTools.CTools.GetFieldDouble(fRow["StFareKS"]));
                    fTask.MaFareKS =(cJKTools.CTools.GetFieldDouble(fRow["MaFareKS"]));
                    fTask.WJJFareKS = cJKTools.CTools.GetFieldDouble(fRow["WJJFareKS"]);
                    fTask.FacilityFareKS =(cJKTools.CTools.GetFieldDouble(fRow["FacilityFareKS"]));

                    //是否是历程信息 检测数据
                    if ((int)NowProject.gProgramState == ActualFareState)
                    { //实际费用
                        // Apply values are read only in the actual-fare state 29.
                        fTask.ApplyNum = cJKTools.CTools.GetFieldDouble(fRow["ApplyNum"]);
                        fTask.ApplyPrice = cJKTools.CTools.GetFieldDouble(fRow["ApplyPrice"]);
                        fTask.ApplyFare =cJKTools.CTools.GetFieldDouble(fRow["ApplyFare"]);
                        fTask.ApplyID = (cJKTools.CTools.GetFieldString(fRow["ApplyID"]));
                    }
                    NowFloor.SetObjMaxID(fTask.PartID, 1);
                    fTask.IsConOrProjcet = false;
                    fTask.Attrib = 0;
                    fTask.ParState = 0;
                    fTask.ishboq = false;
                    fTask.IsNew = false;
                }
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入子目数据错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // finally disposes the table and closes any progress bar, on success and on
                // failure.
                if (simpleTSet != null)
                {
                    simpleTSet.Dispose();
                    simpleTSet = null;
                }
                if (mProgress != null)
                {
                    mProgress.BarClose();
                }
            }
        }
        #endregion

       
        //读入预算书取费设置信息
        private bool ReadBudgetFareSet()
        {
            DataTable fTbl = null;
            //检查对大表是否存在区分了大小写的
            try
            {
                // A file without Dept_FareSetup has nothing to apply, so the read succeeds. A null
                // table or row set returns false.
                if (!base.GetHaveMDBTable("Dept_FareSetup"))
                {
                    return true;
                }
                fTbl = GetAppointDBTable("faresetup", "", true);
                if (fTbl == null)
                {
                    return false;
                }
                if (fTbl.Rows == null)
                {
                    return false;
                }
                string sDeptID;
                string sFareSet;
                cJkBasicObject.cDept fDept;
                int iOldNode = 0;
                int iOldAttri = 0;
                sDeptID = "";
                sFareSet = "";
                fDept = null;

                foreach (DataRow fRow in fTbl.Rows)
                {
                    sDeptID = cJKTools.CTools.GetFieldString(fRow["PartID"]);
                    sFareSet = cJKTools.CTools.GetFieldString(fRow["PjFareSet"]);
                    // Rows with an empty fare setup, or whose department was not loaded, are
                    // skipped. ParState and Attrib are captured before the PjFareSet assignment
                    // and written back after it, so the department keeps the values it had
                    // whatever that assignment changes.
                    if (!string.IsNullOrEmpty(sFareSet))
                    {
                        fDept = NowFloor.GetPDept(sDeptID);
                        if (fDept != null)
                        {
                            iOldNode = fDept.ParState;
                            iOldAttri = fDept.Attrib;

                            fDept.PjFareSet = (cJKTools.CTools.GetFieldString(fRow["PjFareSet"]));

                            fDept.ParState = (iOldNode);
                            fDept.Attrib = (iOldAttri);
                        }
                    }
                }
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入《Dept_FareSetup》错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (fTbl != null)
                {
                    fTbl.Dispose();
                    fTbl = null;
                }
            }
        }

      

        //读批注信息 20110607直接存储在工程的MARKINFO里
        private bool ReadProjectMarks()
        {
            try
            {
                // AllMarks is replaced with a new list holding every row, and gMarkID is raised to
                // the largest mark ID read when that is larger. A null table returns false and
                // leaves AllMarks as it was. Errors are shown and become false rather than being
                // rethrown.
                DataTable tabs = this.GetAppointDBTable("datamark", "", true);
                if (tabs == null)
                {
                    return false;
                }
                if (tabs.Rows == null)
                {
                    return false;
                }
                NowFloor.AllMarks = new List<cJkBasicObject.cJkMark>();
                cJkBasicObject.cJkMark item = null;
                foreach (DataRow row in tabs.Rows)
                {
                    item = new cJkBasicObject.cJkMark();
                    item.ID = cJKTools.CTools.GetFieldInt(row["ID"]);
                    if (item.ID > NowFloor.gMarkID)
                    {
                        NowFloor.gMarkID = item.ID;
                    }
                    item.PartID = cJKTools.CTools.GetFieldString(row["PartID"]);
                    item.gRemark = cJKTools.CTools.GetFieldString(row["TermID"]);
                    item.mNode = cJKTools.CTools.GetFieldString(row["mNode"]);
                    item.vSeat = cJKTools.CTools.GetFieldString(row["vSeat"]);
                    item.DateType = cJKTools.CTools.GetFieldInt(row["DateType"]);
                    item.ItemType = cJKTools.CTools.GetFieldInt(row["ItemType"]);
                    item.gState = 0;
                    NowFloor.AllMarks.Add(item);
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("读入《DataMarks》错误！\n" + ex.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }


        //无钉住信息 则建立钉住信息
        private bool ReadDataNote()
        {
            try
            {
                // Runs only when the Data_Node table exists. Budgets below 1200000 pass true as
                // the last argument of GetAppointDBTable, newer ones false. If AllMarks already
                // holds marks, such as those from ReadProjectMarks, nothing is added. Otherwise
                // each row with a PartID becomes a mark of item type 1 at seat "4".
                if (!base.GetHaveMDBTable("Data_Node"))
                {
                    return true;
                }
                DataTable tabs = this.GetAppointDBTable("datanote", "", (NowFloor.BuildVerID < 1200000));
                if (tabs == null)
                {
                    return false;
                }
                if (tabs.Rows == null)
                {
                    return false;
                }
                if ((NowFloor.AllMarks != null) && (NowFloor.AllMarks.Count > 0))
                {
                    return true;
                }
                NowFloor.AllMarks = new List<cJkBasicObject.cJkMark>();
                cJkBasicObject.cJkMark item =null;
                foreach (DataRow row in tabs.Rows)
                {
                    item = new cJkBasicObject.cJkMark();
                    
                    item.PartID = cJKTools.CTools.GetFieldString(row["PartID"]);
                    item.mNode = cJKTools.CTools.GetFieldString(row["mNode"]);
                    item.ItemType = 1;
                    item.vSeat = "4";
                    item.gState = 0;
                    if (!string.IsNullOrEmpty(item.PartID))
                    {
                        NowFloor.AllMarks.Add(item);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("读入《Data_Node》错误！\n" + ex.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        //读取工程量计算式文件
        public bool DatasetFormulas(string sPartID)
        {
            DataTable fTbl = null;
            try
            {
                // PickAllFormulas makes this a one-time load. Once it is set, every later call
                // returns true without reading, calls for a single sPartID included.
                if (NowFloor == null)
                {
                    return false;
                }
                if (NowFloor.PickAllFormulas)
                {
                    return true;
                }
                cJkBasicObject.cTask bres = null;
                string sTID;
                cJkBasicObject.cFormula cFormula;
                bres = null;
                sTID = "";
                // For a single part, its current formulas are cleared first so the rows read below
                // replace them. IDs starting with "T" are tasks, and anything else is a
                // department.
                if (!string.IsNullOrEmpty(sPartID))
                {
                    if (sPartID.IndexOf("T") == 0)
                    {
                        bres = NowFloor.GetChildTk(sPartID);
                        if (bres != null)
                        {
                            bres.ResetFormulas(null, null);
                        }
                    }
                    else
                    {
                      cJkBasicObject.cDept  bdept = NowFloor.GetPDept(sPartID);
                        if (bdept != null)
                        {
                            bdept.ResetFormulas(null, null);
                        }
                    }
                }
                // A null table or row set returns true without setting PickAllFormulas, so a later
                // call tries again.
                fTbl = GetAppointDBTable("formulas", sPartID, true);
                if (fTbl == null)
                {
                    return true;
                }
                if (fTbl.Rows == null)
                {
                    return true;
                }
                cFormula = null;
                 // PrintText is optional, and its presence is checked once for the whole table.
                 bool bHaveXPrintText = (fTbl.Columns["PrintText"] != null);
                foreach (DataRow fRow in fTbl.Rows)
                {
                    sTID = cJKTools.CTools.GetFieldString(fRow["PartID"]);
                    if (string.IsNullOrEmpty(sTID))
                    {
                        //XML无此属性
                        continue;
                    }
                    cFormula = new cJkBasicObject.cFormula();
                    cFormula.ChildNum = (cJKTools.CTools.GetFieldInt(fRow["FormulaID"]));
                    cFormula.actualValue = (cJKTools.CTools.GetFieldDouble(fRow["GclAmount"]));
                    cFormula.DigitalLen =(cJKTools.CTools.GetFieldInt(fRow["GCLDigital"]));
                    cFormula.vModulus = (cJKTools.CTools.GetFieldDouble(fRow["GclModulus"]));
                    cFormula.Express = (cJKTools.CTools.GetFieldString(fRow["GclExpress"]));

                    cFormula.Mark = (cJKTools.CTools.GetFieldString(fRow["FormulaMark"]));

                    cFormula.FloorID = (cJKTools.CTools.GetFieldInt(fRow["FloorID"]));
                    // vConfirm 0 gives IsConfirm true and FormulaType 1 gives IsPanel true; every
                    // other value gives false.
                    cFormula.IsConfirm =(cJKTools.CTools.GetFieldInt(fRow["vConfirm"]) == 0);
                    cFormula.IsPanel = (cJKTools.CTools.GetFieldInt(fRow["FormulaType"]) == 1);
                    cFormula.ParenID = (cJKTools.CTools.GetFieldInt(fRow["ParenID"]));
                    cFormula.vOrder = (cJKTools.CTools.GetFieldInt(fRow["GCLOrder"]));
                    cFormula.ref_Expre = (cJKTools.CTools.GetFieldString(fRow["GclName"]));
                    cFormula.uType =(cJKTools.CTools.GetFieldInt(fRow["ObjType"]));
                    cFormula.FormulaPPosition = (cJKTools.CTools.GetFieldString(fRow["GclPosition"]));
                    cFormula.FormulaVoucher = (cJKTools.CTools.GetFieldString(fRow["GclVoucher"]));
                    cFormula.TermID =(cJKTools.CTools.GetFieldString(fRow["TermID"]));
                    if (bHaveXPrintText)
                    {
                        cFormula.PrintText = (cJKTools.CTools.GetFieldString(fRow["PrintText"]));
                    }
                    // A formula attaches to a task when the owner ID starts with "T", and to a
                    // department otherwise. An owner that was not loaded leaves the formula
                    // unattached.
                    if (sTID.StartsWith("T"))
                    {
                        bres = NowFloor.GetChildTk(sTID);
                        if (bres != null)
                        {
                            bres.AddFormula(cFormula, null);
                        }
                    }
                    else
                    {
                      cJkBasicObject.cDept  bdept = NowFloor.GetPDept(sTID);
                        if (bdept != null)
                        {
                            bdept.AddFormula(cFormula, null);
                        }
                    }
                    cFormula.vSign = 0;
                }
                // The flag is set even when only one part was read.
                NowFloor.PickAllFormulas = true;
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入工程量计算式数据错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (fTbl != null)
                {
                    fTbl.Dispose();
                    fTbl = null;
                }
            }
        }

        /// 读系数文件法包括费用文件
        bool ReadModelFaresetup()
        {//读取子目取费系数表
            // Rows of the fare-expression table are matched to fare items by their QItemID name,
            // and unmatched rows are skipped. A null table, or a floor with no FareItems, returns
            // false; ReadBudgetFile ignores that result.
            DataTable otbl = null;
            cJkBasicObject.cFareExpre fExpre = null;
            cJkBasicObject.cFareItem fFareItem = null;
            string fepartid = "";
            try
            {
                otbl = GetAppointDBTable("fareexpres", "", true);
                if (otbl == null)
                {
                    return false;
                }
                //取费程序动态读取
                if (NowFloor.FareItems == null)
                {
                    return false;
                }
                foreach (DataRow fRow in otbl.Rows)
                {
                    fepartid = cJKTools.CTools.GetFieldString(fRow["QItemID"], false);
                    if (NowFloor.FareItems != null)
                    {
                        fFareItem = NowFloor.FareItems.GetNameFareItem(fepartid);
                    }
                    else
                    {
                        fFareItem = NowFloor.GetAppFareItem(fepartid);
                    }

                    if (fFareItem != null)
                    {
                        // Each expression is tied to its fare item's gPartID. Expressions whose
                        // text begins with the prefix tested below are built but not added to
                        // FareItems.
                        fExpre = new cJkBasicObject.cFareExpre();
                        fExpre.FaID = (fFareItem.gPartID);
                        fExpre.gFareType = cJKTools.CTools.GetFieldString(fRow["gFareType"]);
                        fExpre.SignID = cJKTools.CTools.GetFieldString(fRow["PartID"]);
                        fExpre.vOrder = cJKTools.CTools.GetFieldString((fRow["TermID"]));
                        fExpre.ExpressStr = (cJKTools.CTools.GetFieldString(fRow["Expressions"]));
                        fExpre.Modulus = (cJKTools.CTools.GetFieldDouble(fRow["Modulus"]));
                        fExpre.PntRule = (cJKTools.CTools.GetFieldString(fRow["PntRule"]));
                        fExpre.gPrintText = (cJKTools.CTools.GetFieldString(fRow["uMark"]));
                        fExpre.IsOnlyDown = false;
                        if (!fExpre.ExpressStr.StartsWith("不同"))
                        {
                            NowFloor.FareItems.AddExprss(fExpre);
                        }
                    }
                }
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入《Data_FareExpres》错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                // finally closes any progress bar.
                if (mProgress != null)
                {
                    mProgress.BarClose();
                }
            }
        }

        /// <summary>
        /// Reads stored fare results into tasks and departments. ReadFloorDB calls it at depth 3
        /// and above when PickAllResults is still false.
        /// </summary>
        private bool DatasetResultsFare(string sPartID, bool isHbonly = false)//读取费用文件
        {
            // Fare items must be loaded. If PickAllResults is already set, the method returns
            // false without reading. The flag is set before the table is read and again at the
            // end, so a read that fails partway is not repeated by later calls.
            int fn = 0;
            DataTable fTbl = null;
            try
            {
                if (NowFloor == null)
                {
                    return false;
                }
                if (NowFloor.FareItems == null)
                {
                    return false;
                }
                if (NowFloor.PickAllResults)
                {
                    return false;
                }
                // A file without Data_ResultFare succeeds with nothing read.
                if (!base.GetHaveMDBTable("Data_ResultFare"))
                {
                    return true;
                }
                NowFloor.PickAllResults = true;
                fTbl = GetAppointDBTable("resultfare", sPartID, true);
                if (fTbl == null)
                {
                    return false;
                }
                if (fTbl.Rows == null)
                {
                    return false;
                }
                double dValue = 0;
                double vResult;
                cJkBasicObject.cFareItem fFareItem = null;
                string sDeptID = "";
                string sTermID = "";
                string sResultID = "";
                string sStrEnd = "";
                cJkBasicObject.cDept fDept = null;
                cJkBasicObject.cTask fTask = null;
                // Results are rounded to the digit count GMaxDigital(35) returns for the floor.
                int StartDigital = NowFloor.GMaxDigital(35);
                foreach (DataRow fRow in fTbl.Rows)
                {
                    // Rows flagged BDel are skipped, as are rows with no owner ID or no item ID.
                    // FixString keeps only the text after the last '#', so "1.2#T5" gives the
                    // owner "T5".
                    if (cJKTools.CTools.GetFileBoolean(fRow["BDel"]))
                    {
                        continue;
                    }
                    sDeptID = FixString(cJKTools.CTools.GetFieldString(fRow["PartID"]));
                    if (string.IsNullOrEmpty(sDeptID))
                    {
                        continue;
                    }
                    sTermID = cJKTools.CTools.GetFieldString(fRow["QItemID"], false);
                    if (string.IsNullOrEmpty(sTermID))
                    {
                        continue;
                    }
                    sResultID = "";
                    sStrEnd = "";
                    // The item ID may carry a result part after its first '_' and an end part
                    // after the first '^' of what remains. "F1^A_R2" gives result "R2", end "A"
                    // and item "F1". A separator at position 0 is not split off.
                    fn = sTermID.IndexOf("_");
                    if (fn > 0)
                    {
                        sResultID = sTermID.Substring(fn + 1);
                        sTermID = sTermID.Substring(0, fn);
                    }
                    fn = sTermID.IndexOf("^");
                    if (fn > 0)
                    {
                        sStrEnd = sTermID.Substring(fn + 1);
                        sTermID = sTermID.Substring(0, fn);
                    }
                    // When the fare sets are loaded, the item name is mapped to its fare item's
                    // gPartID. Unknown names are flagged BDel in the in-memory row and skipped.
                    if ((NowFloor.FareItems != null) && (NowFloor.FareItems.FareSets != null))
                    {
                        fFareItem = NowFloor.FareItems.GetNameFareItem(sTermID);
                        if (fFareItem == null)
                        {
                            fRow["BDel"] = true;
                            continue;
                        }
                        sTermID = fFareItem.gPartID;
                    }
                    // dResult is rounded half away from zero; for example 3.14159 at 2 digits
                    // gives 3.14.
                    vResult = cJKTools.CTools.GetFieldDouble(fRow["dResult"]);
                    dValue = System.Math.Round(vResult, StartDigital, MidpointRounding.AwayFromZero);
                    // The owner is tried as a task first and as a department second. Only
                    // departments take dBase.
                    fTask = NowFloor.GetChildTk(sDeptID);
                    if (fTask == null)
                    {
                        fDept = NowFloor.GetPDept(sDeptID);
                        if (fDept != null)
                        {
                            fDept.SetResultFareType(sTermID, sResultID, sStrEnd, dValue);
                            //暂估价信息
                            vResult = cJKTools.CTools.GetFieldDouble(fRow["dBase"]);
                            if (vResult != 0)
                            {
                                // A non-zero dBase is stored as the base.
                                fDept.SetResultFareBase(sTermID, sResultID, sStrEnd, vResult);
                            }
                        }
                    }
                    else
                    {
                        fTask.SetResultFareType(sTermID, sResultID, sStrEnd, dValue);
                    }
                }
                NowFloor.PickAllResults = true;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("读入《Data_ResultFare》错误！\n" + ex.Message, "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (fTbl != null)
                {
                    fTbl.Dispose();
                    fTbl = null;
                }
            }
        }

        //dao读取清单资源
        public bool DatasetResource()
        {
            // fResources is replaced with an empty map on each call, so every resource is rebuilt
            // from the table. A null table returns true with the map left empty. GFloorID is saved
            // and put back before returning true.
            cJkBasicObject.cResource fRes = null;
            DataTable fTbl = null;
            try
            {
                if (NowFloor == null)
                {
                    return false;
                }
                NowFloor.fResources = new Dictionary<string, cJkBasicObject.cResource>();
                int iOldState = NowFloor.GFloorID;
                fTbl = GetAppointDBTable("pjresource", "", true);
                if (fTbl == null)
                {
                    return true;
                }
                //关键检查
                string sCode = "";
                // Optional columns are probed once for the whole table, and each one present is
                // copied after the fixed fields.
                bool HaveSortid = (fTbl.Columns["SortID"] != null);
                bool HaveProvidID = (fTbl.Columns["ProvidID"] != null);
                bool HaveProduce = (fTbl.Columns["Produce"] != null);
                bool HaveProvider = (fTbl.Columns["Provider"] != null);
                bool HaveGyPrice = (fTbl.Columns["GyPrice"] != null);
                bool HaveAppraise = (fTbl.Columns["IsAppraise"] != null);
                bool HaveAmount = (fTbl.Columns["Amount"] != null);
                bool HavePHBPart = (fTbl.Columns["PHBPart"] != null);

                List<cResource> pdex = new List<cResource>();
                foreach (DataRow fRow in fTbl.Rows)
                {
                    fRes = new cJkBasicObject.cResource();
                    fRes.IsNew = true;
                    fRes.ID = (cJKTools.CTools.GetFieldString(fRow["ResourceID"]));
                    fRes.ShowID = (cJKTools.CTools.GetFieldString(fRow["ShowID"]));
                    fRes.Name = (cJKTools.CTools.GetFieldString(fRow["name"]));
                    fRes.Unit = (cJKTools.CTools.GetFieldString(fRow["Unit"]));
                    fRes.Standard = (cJKTools.CTools.GetFieldString(fRow["RStandard"]));
                    fRes.pStype = (cJKTools.CTools.GetFieldByte(fRow["stype"]));
                    fRes.vMateValue =cJKTools.CTools.GetFieldDouble(fRow["MartPrice"]);
                    fRes.ActuValue =cJKTools.CTools.GetFieldDouble(fRow["RationPrice"]);
                    fRes.Amount = cJKTools.CTools.GetFieldDouble(fRow["Amount"]);
                    fRes.IsMainMeasures =cJKTools.CTools.GetFileBoolean(fRow["MainR"]);

                    fRes.IsCalComprehensive =(cJKTools.CTools.GetFieldInt(fRow["IsPHB"]) == 1);
                    fRes.OriginalPrice = (cJKTools.CTools.GetFieldDouble(fRow["OriginalPrice"]));
                    fRes.ConsultPrice =cJKTools.CTools.GetFieldDouble(fRow["ConsultPrice"]);
                    fRes.IsPlus = (cJKTools.CTools.GetFileBoolean(fRow["IsPlus"]));
                    fRes.BlnPrint = (cJKTools.CTools.GetFileBoolean(fRow["BlnPrint"]));
                    fRes.Mark1 = (cJKTools.CTools.GetFileBoolean(fRow["Temporarily"]));
                    fRes.SortID = (cJKTools.CTools.GetFieldInt(fRow["SortID"]));
                     fRes.FiveCode = (cJKTools.CTools.GetFieldInt(fRow["FiveCode"]));
                   

                    if (HaveAmount)
                    {
                        fRes.Amount = cJKTools.CTools.GetFieldDouble(fRow["Amount"]);
                    }
                    if (HaveProvidID)
                    {
                        fRes.ProvidID = cJKTools.CTools.GetFieldInt(fRow["ProvidID"]);
                    }
                    if (HaveProduce)
                    {
                        fRes.Produce = cJKTools.CTools.GetFieldString(fRow["Produce"]);
                    }
                    if (HaveGyPrice)
                    {
                        fRes.GyPrice = cJKTools.CTools.GetFieldDouble(fRow["GyPrice"]);
                    }
                    if (HaveSortid)
                    {
                        fRes.SortID = cJKTools.CTools.GetFieldInt(fRow["SortID"]);
                    }
                    if (HaveAppraise)
                    {
                        fRes.IsAppraise = (cJKTools.CTools.GetFileBoolean(fRow["IsAppraise"]));
                    }
                    if (HaveProvider)
                    {
                        fRes.vMark = cJKTools.CTools.GetFieldString(fRow["Provider"]);
                    }
                    sCode = cJKTools.CTools.GetFieldString(fRow["Intro"]);
                    fRes.Intro = sCode;

                    fRes.PerTax = (cJKTools.CTools.GetFieldDouble(fRow["PerTax"]));
                    fRes.gPerTax = (cJKTools.CTools.GetFileBoolean(fRow["NTaxMUL"]));
                    fRes.TaxDPrice = cJKTools.CTools.GetFieldDouble(fRow["TaxDPrice"]);
                    fRes.TaxD = (cJKTools.CTools.GetFieldInt(fRow["UserFareTaxD"]));
                    fRes.isowner = (cJKTools.CTools.GetFileBoolean(fRow["IsOwner"]));
                    // Budgets above 1200000 also read the sheet sort ID and background color. A
                    // non-empty PHBPart puts the resource on the analysis-string list used below.
                    if (NowFloor.BuildVerID > 1200000)
                    {
                        //2012-10-24

                        fRes.ShtSortID = (cJKTools.CTools.GetFieldInt(fRow["Dept"]));
                        fRes.vBackColor = cJKTools.CTools.GetFieldInt(fRow["vBackColor"]);                    

                        if (HavePHBPart)
                        {
                            fRes.ConstructionSpecialty=cJKTools.CTools.GetFieldString(fRow["PHBPart"]);
                            if (!string.IsNullOrEmpty(fRes.ConstructionSpecialty))
                            {
                                pdex.Add(fRes);
                            }
                        }

                    }
                    // A zero original price takes the resource's MartPrice, and a null specialty
                    // becomes empty.
                    if (fRes.OriginalPrice == 0)
                    {
                        fRes.OriginalPrice = (fRes.MartPrice);
                    }
                    if (string.IsNullOrEmpty(fRes.Specialty))
                    {
                        fRes.Specialty = ("");
                    }
                    NowFloor.AddTolRes(fRes, "");
                    fRes.IsNew = (false);
                }

                // Mix compositions come from one of two sources. If any resource carried a PHBPart
                // string, DatasetAnalyseInfo parses those strings and the PHB table is not read;
                // otherwise DatasetPHBRes reads that table.
                if (pdex.Count > 0)
                {
                    DatasetAnalyseInfo(pdex);
                }
                else
                {
                    DatasetPHBRes();
                }
                // Every resource's ParState is then reset to 0, which also clears the 6 that
                // DatasetPHBRes sets on resources with replaced components.
                if (NowFloor.fResources != null)
                {
                    foreach (cJkBasicObject.cResource fRes2 in NowFloor.fResources.Values)
                    {
                        fRes2.ParState = 0;
                    }
                }
                NowFloor.GFloorID = iOldState;
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入《Data_Resource》错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (fTbl != null)
                {
                    fTbl.Dispose();
                    fTbl = null;
                }
                if (mProgress != null)
                {
                    mProgress.BarClose();
                }
            }
        }

        /// <summary>
        /// Each PHBPart string is a ';'-separated list of "id:amount,intro,num" entries, and '='
        /// also works in place of ':'. For "R01:2.5,s,3;R02=1", R01 gets Amount 2.5, Intro "R01"
        /// (an "s" copies the entry's own ID) and Num1 3. R02 gets Amount and Num1 of 1. Entries
        /// with no separator, or with an empty ID or value, are skipped, and text after a second
        /// separator is ignored.
        /// </summary>
        void DatasetAnalyseInfo(List<cResource> pRess)
        {
            try
            {
                if (pRess == null)
                {
                    return;
                }
                string[] sType = null;
                int i = 0;
                char[] chars = new char[2];
                chars[0] = ':';
                chars[1] = '=';
                char[] chars2 = chars;
                foreach (cResource resource in pRess)
                {
                    if (string.IsNullOrEmpty(resource.ConstructionSpecialty))
                    {
                        continue;
                    }
                    // Components go to the resource the floor holds under the same ID, and its
                    // Items list is replaced, not appended to.
                    cResource mres = NowFloor.GetPResource(resource.ID);
                    if (mres == null)
                    {
                        continue;
                    }
                    mres.Items = new List<cReTask>();
                    // chars2 still holds ':' and '=' because chars is pointed at a new array here,
                    // not changed in place.
                    chars = new char[1];
                    chars[0] = ';';
                    sType = resource.ConstructionSpecialty.Split(chars);
                    for (i = 0; i < sType.Length; i++)
                    {
                        if (string.IsNullOrEmpty(sType[i]))
                        {
                            continue;
                        }
                        string[] values2 = sType[i].Split(chars2);
                        if (((values2.Length <= 1) || string.IsNullOrEmpty(values2[0])) || string.IsNullOrEmpty(values2[1]))
                        {
                            continue;
                        }
                        cReTask fRes = new cReTask();
                        fRes.ref_ID = values2[0];
                        string[] values = values2[1].Split(new char[] { ',' });
                        for (int j = 0; j < values.Length; j++)
                        {
                            switch (j)
                            {
                                case 0:
                                    fRes.Amount =cJKTools.CTools.GetFieldDouble(values[j]);
                                    fRes.Num1 = fRes.Amount;
                                    continue;

                                case 1:
                                    if (values[j] == "s")
                                    {
                                        fRes.Intro = fRes.ref_ID;
                                    }
                                    else
                                    {
                                        fRes.Intro = values[j];
                                    }
                                    continue;

                                case 2:
                                    // An empty third value keeps Num1 equal to Amount.
                                    if (string.IsNullOrEmpty(values[j]))
                                    {
                                        continue;
                                    }
                                    fRes.Num1 = cJKTools.CTools.GetFieldDouble(values[j]);
                                    continue;
                            }
                        }
                        if (mres.Items == null)
                        {
                            mres.Items = new List<cReTask>();
                        }
                        mres.Items.Add(fRes);
                    }
                }
            }
            catch (Exception _Err)
            {
                // Exceptions go back to DatasetResource, whose catch reports them.
                throw _Err;
            }
        }

        //读取配合比资源
        public void DatasetPHBRes()
        {
            // Reads the mix-composition table into the Items of resources already loaded. Rows
            // flagged bDel, rows for resources not in the floor and rows with an empty PBRID are
            // skipped. Errors are shown but not returned, so DatasetResource carries on.
            cJkBasicObject.cResource fRes = null;
            DataTable fTbl = null;
            string sResID = "";
            string sPBRID = "";
            try
            {
                if (NowFloor == null)
                {
                    return;
                }
                fTbl = GetAppointDBTable("phb", "", true);
                if (fTbl == null)
                {
                    return;
                }
                if (fTbl.Rows == null)
                {
                    return;
                }
                cJkBasicObject.cReTask fReTask = null;
                string sNewID;
                foreach (DataRow fRow in fTbl.Rows)
                {
                    if (cJKTools.CTools.GetFileBoolean(fRow["bDel"]))
                    {
                        continue;
                    }
                    sResID = cJKTools.CTools.GetFieldString(fRow["ResourceID"]);
                    fRes = NowFloor.GetPResource(sResID);
                    if (fRes == null)
                    {
                        continue;
                    }
                    sPBRID = cJKTools.CTools.GetFieldString(fRow["PBRID"]);
                    if (string.IsNullOrEmpty(sPBRID))
                    {
                        continue;
                    }
                    fReTask = new cJkBasicObject.cReTask();
                    fReTask.ref_ID = sPBRID;
                    fReTask.Intro = cJKTools.CTools.GetFieldString(fRow["OldRID"]);
                    fReTask.Num1 = cJKTools.CTools.GetFieldDouble(fRow["OldRNum"]);
                    fReTask.Amount = cJKTools.CTools.GetFieldDouble(fRow["Amount"]);
                    fReTask.Modulus = cJKTools.CTools.GetFieldDouble(fRow["rModulus"]);
                    fReTask.RType = cJKTools.CTools.GetFieldByte(fRow["Rtype"]);
                    fReTask.Attrib = cJKTools.CTools.GetFieldByte(fRow["bytAttrib"]);
                    // When CheckResource supplies a different component ID (compared without
                    // regard to case), the component is pointed at it and the owning resource gets
                    // ParState 6. An empty or identical answer leaves the row as read.
                    sNewID = CheckResource(fReTask.ref_ID);
                    if (!string.IsNullOrEmpty(sNewID) && (string.Compare(fReTask.ref_ID, sNewID, true) != 0))
                    {
                        fReTask.ref_ID = sNewID;
                        fReTask.Intro = sNewID;
                        fRes.ParState = 6;
                    }
                    // Items are appended, so components build up across rows of the same resource.
                    if (fRes.Items == null)
                    {
                        fRes.Items = new List<cJkBasicObject.cReTask>();
                    }
                    fRes.Items.Add(fReTask);
                }
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入《PHB_Resource》错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (fTbl != null)
                {
                    fTbl.Dispose();
                    fTbl = null;
                }
            }
        }

        //读取子目资源 AppointTasks 指定的子目；ReadTask 单个子目
        public bool DatasetTaskRe(List<cJkBasicObject.cTask> AppointTasks, cJkBasicObject.cTask ReadTask)
        {
            // Reads task resource rows and attaches them to tasks. ReadTask limits the read to one
            // task and AppointTasks to a list. With neither, as ReadFloorDB calls it, no ID filter
            // is built. A floor with no tasks succeeds at once.
            try
            {
                if (NowFloor == null)
                {
                    return false;
                }
                if (NowFloor.fTasks == null)
                {
                    return true;
                }
                if (NowFloor.fTasks.Count == 0)
                {
                    return true;
                }
                // IDs are quoted and comma-joined: tasks T1 and T2 give 'T1','T2', and a single
                // ReadTask gives 'T5'.
                StringBuilder sIDs = new StringBuilder();
                if (ReadTask != null)
                {
                    sIDs.Append("'" + ReadTask.PartID + "'");
                }
                else if (AppointTasks != null)
                {
                    foreach (cJkBasicObject.cTask task in AppointTasks)
                    {
                        if (sIDs.Length > 0)
                        {
                            sIDs.Append(",");
                        }
                        sIDs.Append("'" + task.PartID + "'");
                    }
                }
                DataTable fTbl = GetAppointDBTable("taskresource", sIDs.ToString(), true);
                if (fTbl == null)
                {
                    return false;
                }
                if (fTbl.Rows == null)
                {
                    return false;
                }
                cJkBasicObject.cTask fTask = null;
                cJkBasicObject.cReTask fReTask = null;
                cJkBasicObject.cReTask pReTask = null;
                string sParent = "";
                string sResID = "";
                string sTaskID = "";
                string sNewID;
                byte bAttrib = 0;
                foreach (DataRow fRow in fTbl.Rows)
                {
                    if (cJKTools.CTools.GetFileBoolean(fRow["bDel"]))
                    {
                        continue;
                    }
                    sResID = cJKTools.CTools.GetFieldString(fRow["ResourceID"]);
                    if (string.IsNullOrEmpty(sResID))
                    {
                        continue;
                    }
                    sTaskID = cJKTools.CTools.GetFieldString(fRow["PartID"]);
                    if (string.IsNullOrEmpty(sTaskID))
                    {
                        continue;
                    }
                    // The last task found is reused while consecutive rows share its PartID, so a
                    // run of rows for one task needs one lookup.
                    if ((fTask != null) && (fTask.PartID != sTaskID))
                    {
                        fTask = null;
                    }
                    if (fTask == null)
                    {
                        // The task comes from ReadTask, from the floor's task map, or from
                        // AppointTasks by PartID. Rows whose task is not found are skipped.
                        if (ReadTask != null)
                        {
                            fTask = ReadTask;
                        }
                        else if (AppointTasks == null)
                        {
                            fTask = NowFloor.GetChildTk(sTaskID);
                        }
                        else
                        {
                            fTask = AppointTasks.Find(task => (task != null) && (task.PartID == sTaskID));
                        }
                    }
                    if (fTask == null)
                    {
                        continue;
                    }
                    // Rows with bytAttrib 6 or above are not attached.
                    bAttrib = cJKTools.CTools.GetFieldByte(fRow["bytAttrib"]);
                    if ((sResID.Length <= 0) || (bAttrib >= 6))
                    {
                        continue;
                    }
                    fReTask = new cJkBasicObject.cReTask();
                    fReTask.ReID = cJKTools.CTools.GetFieldString(fRow["ReID"]);
                    fReTask.ref_ID = sResID;
                    fReTask.RType = cJKTools.CTools.GetFieldByte(fRow["Rtype"]);
                    fReTask.Modulus = cJKTools.CTools.GetFieldDouble(fRow["rModulus"]);
                    fReTask.Amount = cJKTools.CTools.GetFieldDouble(fRow["Amount"]);
                    fReTask.IsDel = cJKTools.CTools.GetFileBoolean(fRow["bDel"]);
                    fReTask.Attrib = bAttrib;
                    fReTask.Num1 = cJKTools.CTools.GetFieldDouble(fRow["OldRNum"]);
                    fReTask.Intro = cJKTools.CTools.GetFieldString(fRow["OldRID"]);
                    if (fTask.Items == null)
                    {
                        fTask.Items = new List<cJkBasicObject.cReTask>();
                    }
                    // CheckResource returns a non-empty ID when the resource was absent or had no
                    // name. The row is then pointed at that ID and the task gets ParState 9.
                    // IsModified is set here and cleared after AddReTask, so ParState is what
                    // keeps the mark.
                    sNewID = CheckResource(fReTask.ref_ID);
                    if (!string.IsNullOrEmpty(sNewID))
                    {
                        fReTask.Intro = sNewID;
                        fReTask.ref_ID = sNewID;
                        fTask.IsModified = true;
                        fTask.ParState = 9;
                    }
                    // A non-empty Parent is looked up among the task's resources with GetReTask
                    // and passed to AddReTask as the parent; an empty Parent passes null.
                    sParent = cJKTools.CTools.GetFieldString(fRow["Parent"]);
                    if (!string.IsNullOrEmpty(sParent))
                    {
                        pReTask = fTask.GetReTask(sParent);
                    }
                    else
                    {
                        pReTask = null;
                    }
                    fTask.AddReTask(fReTask, pReTask, false);
                    fTask.IsModified = false;
                }
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入《Task_Resource》错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (mProgress != null)
                {
                    mProgress.BarClose();
                }
            }
        }

        //检查资源是否存在，丢失时补上资源，返回替换用的资源编号
        private string CheckResource(string sResID)
        {
            // Returns an empty string when no replacement is needed: empty IDs, IDs starting with
            // '!', and resources that are present and have a name. An absent or nameless resource
            // is renewed through RenewResouce, and that resource's ID is returned. If renewal
            // yields nothing, a placeholder with the same ID and a fixed name is added and that ID
            // is returned. DatasetTaskRe, which only tests for a non-empty result, treats this as
            // a replacement; DatasetPHBRes, which compares the IDs, does not.
            bool bLost = false;
            if (string.IsNullOrEmpty(sResID))
            {
                return "";
            }
            if (sResID.StartsWith("!"))
            {
                return "";
            }
            if (!NowFloor.fResources.ContainsKey(sResID))
            {
                bLost = true;
            }
            else
            {
                cJkBasicObject.cResource oldRes = NowFloor.fResources[sResID];
                bLost = string.IsNullOrEmpty(oldRes.Name);
            }
            if (!bLost)
            {
                return "";
            }
            cJkBasicObject.cResource newRes = NowFloor.RenewResouce(sResID, true);
            if (newRes == null)
            {
                newRes = new cJkBasicObject.cResource();
                newRes.ID = sResID;
                newRes.Name = "信息丢失";
                NowFloor.AddTolRes(newRes, sResID);
                return sResID;
            }
            return newRes.ID;
        }

        //读入阶段计价 20110723增加 一定程度能代替stype的作用  20110920增加适当的重算处理 是否过程
        public bool ReadSchedulePhase()
        {
            // g_ProceChild is replaced with an empty map first, so each call rebuilds the phases
            // from the table. A null table leaves the map empty and succeeds.
            try
            {
                if (NowFloor == null)
                {
                    return false;
                }
                NowFloor.g_ProceChild = new Dictionary<string, cJkProces>();
                DataTable fTbl = GetAppointDBTable("schephase", "", true);
                if (fTbl == null)
                {
                    return true;
                }
                if (fTbl.Rows == null)
                {
                    return true;
                }
                string bPre = "";
                int iOrder = 0;
                cJkProces fP = null;
                iOrder = 0;
                bPre = "";
                foreach (DataRow fRow in fTbl.Rows)
                {
                    // GetLastNumber fills iOrder from the TermID text, and GMaxCode is raised to
                    // iOrder when that is larger. bPre is passed by reference, so PartID is read
                    // again from the row, not from bPre.
                    bPre = cJKTools.CTools.GetFieldString(fRow["TermID"]);
                    cJKTools.CTools.GetLastNumber(ref bPre, ref iOrder);
                    if (iOrder > NowFloor.GMaxCode)
                    {
                        NowFloor.GMaxCode = iOrder;
                    }
                    fP = new cJkProces();
                    fP.PartID =  (cJKTools.CTools.GetFieldString(fRow["TermID"]));
                    fP.BalanceID = (cJKTools.CTools.GetFieldString(fRow["Balance"]));
                    fP.ShowID = (cJKTools.CTools.GetFieldString(fRow["ProcCode"]));
                    fP.Name = (cJKTools.CTools.GetFieldString(fRow["ProcName"]));
                    fP.pStype =(cJKTools.CTools.GetFieldInt(fRow["proctype"]));
                    fP.vOrder = (cJKTools.CTools.GetFieldInt(fRow["WOrder"]));
                    // The state column feeds both gFlowState and uLocked.
                    fP.gFlowState = (cJKTools.CTools.GetFieldInt(fRow["state"]));
                    fP.gFlowUserID =(cJKTools.CTools.GetFieldInt(fRow["FlowUserID"]));
                    fP.gFlowRole = (cJKTools.CTools.GetFieldString(fRow["FlowRole"]));
                    fP.StartDate = (cJKTools.CTools.GetFieldDate(fRow["startdate"]));
                    fP.FinishDate =(cJKTools.CTools.GetFieldDate( fRow["finishdate"]));
                    fP.CostTotal = (cJKTools.CTools.GetFieldDouble(fRow["TotalFare"]));
                    fP.uLocked = cJKTools.CTools.GetFieldInt(fRow["state"]);
                    fP.ApplyFare =cJKTools.CTools.GetFieldDouble(fRow["reportFare"]);
                    fP.CompleteZJXM = cJKTools.CTools.GetFieldDouble(fRow["CompleteZJXM"]);
                    fP.CompleteDJXM = cJKTools.CTools.GetFieldDouble(fRow["CompleteDJXM"]);
                    fP.CompleteAWF = cJKTools.CTools.GetFieldDouble(fRow["CompleteAWF"]);
                    fP.CostPay = (cJKTools.CTools.GetFieldDouble(fRow["paycost"]));
                    fP.CostOutput =(cJKTools.CTools.GetFieldDouble(fRow["completecost"]));
                    fP.CostPunish = cJKTools.CTools.GetFieldDouble(fRow["CostPunish"]);
                    fP.CostDayWork = cJKTools.CTools.GetFieldDouble(fRow["CostChange"]);
                    fP.CostAlter = cJKTools.CTools.GetFieldDouble(fRow["CostAlter"]);
                    fP.CostCompensate = cJKTools.CTools.GetFieldDouble(fRow["CostCompensate"]);
                    fP.CostOwner =(cJKTools.CTools.GetFieldDouble(fRow["Ownercost"]));
                    fP.CostAdjust = cJKTools.CTools.GetFieldDouble(fRow["adjustcost"]);
                    fP.CostBail = (cJKTools.CTools.GetFieldDouble(fRow["holdcost1"]));
                    fP.CostHold2 = cJKTools.CTools.GetFieldDouble(fRow["holdcost2"]);
                    fP.gMark =cJKTools.CTools.GetFieldString(fRow["sReMark"]);
                    // SaveState is set to 0 after AddProceChild, so whatever that call assigns is
                    // overwritten.
                    NowFloor.AddProceChild(fP, null);
                    fP.SaveState = 0;
                }
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入schephase错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        //读过程投资明细信息
        public bool ReadProcessData()
        {
            // Reads each phase's cost values through the current base connection. Unlike the other
            // readers it sets neither ConnType nor MconnString; it only restores them in finally,
            // and it does not close the connection. gPShapeFareType is also saved and put back, so
            // changes made while parsing do not stay on the floor.
            string sOldConne = base.ConnType;
            string sOldConnString = base.MconnString;
            string sOldValues = "";
            try
            {
                if (NowFloor == null)
                {
                    return false;
                }
                sOldValues = NowFloor.gPShapeFareType;
                // A null data set counts as success with nothing read.
                DataSet fset = base.GetSQLDataSet("Select TermID, costvalues from Sche_Phase ", false, false);
                if (fset == null)
                {
                    return true;
                }
                cDataXML xmldata = new cDataXML();
                xmldata.NowProject = NowProject;
                xmldata.NowFloor = NowFloor;
                foreach (DataRow dr in fset.Tables[0].Rows)
                {
                    string termID =cJKTools.CTools.GetFieldString(dr["TermID"]);
                    string wvalues = cJKTools.CTools.GetFieldString(dr["costvalues"]);
                    // Rows with an empty TermID or empty cost text are skipped. The first row for
                    // which cDataXML.ReadScheduleData returns null stops the read with false, and
                    // the phases parsed before it stay loaded.
                    if (!string.IsNullOrEmpty(termID) && !string.IsNullOrEmpty(wvalues))
                    {
                        if (xmldata.ReadScheduleData(termID, wvalues,false) == null)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception _Err)
            {
                MessageBox.Show("读入过程计价数据出现错误！\n" + _Err.Message.ToString(), "错误提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                base.ConnType = sOldConne;
                base.MconnString = sOldConnString;
                if (NowFloor != null)
                {
                    NowFloor.gPShapeFareType = (sOldValues);
                }
            }
        }
        #endregion
        #region 辅助函数
        //获取顺序码
        private string FixString(string sValue)
        {
            // Returns the text after the last '#': "1.2#T5" gives "T5" and "A#B#C" gives "C". A
            // '#' at position 0 is not cut, so "#T5" comes back whole, and null or empty input
            // gives an empty string.
            if (string.IsNullOrEmpty(sValue))
            {
                return "";
            }
            int ft = sValue.LastIndexOf("#");
            if (ft > 0)
            {
                return sValue.Substring(ft + 1);
            }
            return sValue;
        }

        #endregion
    }
}
