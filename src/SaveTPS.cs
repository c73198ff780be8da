/*
 * Exports the current budget held in NowFloor into a tps file, which is opened as an MDB database
 * through OleDb. WriteTPS opens the file and calls WriteProject. WriteProject first fills
 * fareTypes from the project's fee definitions, then runs the Write* methods in a fixed order.
 * Each Write* method gets its DataTable from RegisterTable, which also adds an adapter entry to
 * g_SqlQuerys, and then adds new rows to that table. WriteTPS then walks g_SqlQuerys and pushes
 * every table's pending rows inside one OleDb transaction. It rolls back if the commit is not
 * reached and closes the connection on every path.
 */
using System;
using System.Collections.Generic;
using cJKBasicPart;
using cJkBasicObject;
using cJKTools;
using System.Data.OleDb;
using cJKBasicDB;
using System.Data;
using System.Linq;

//本模块将预算数据保存成tps格式文件(04规范格式)
namespace evroLio
{
    /// <summary>
    /// Uses the inherited connection settings, DBConn, g_SqlQuerys and NowFloor, and the open,
    /// close and adapter helpers of cEngineDB.
    /// </summary>
    public class SaveTPS:cEngineDB
    {
        /// <summary>
        /// Holds one DataTable per registered table name. WriteTPS creates a new set on each call,
        /// so rows staged by an earlier export are not carried over.
        /// </summary>
        private DataSet tpsDataSet = null;
        /// <summary>
        /// 费用代号数组：0-人工，1-材料，2-机械，3-其他。
        /// 登记汇总数据时按序号读取对应费用
        /// </summary>
        private string[] fareTypes = null;

        /// <summary>
        /// Returns true once the inserts for every registered table are committed. Exceptions from
        /// opening, staging or updating reach the caller after the finally block has rolled back
        /// and closed the connection.
        /// </summary>
        public bool WriteTPS(string sFileName)
        {
            // Set only after Commit succeeds, so the finally block can tell whether the
            // transaction still needs a rollback.
            bool saved = false;

            OleDbTransaction SqlTran = null;

            try
            {
                // This must be created before WriteProject runs, because RegisterTable loads each
                // table into this set and the Write* methods add their rows to it.
                tpsDataSet = new DataSet();
                ConnType = "MDB";
                MconnString = sFileName;
               
                DoOpenDB();

                //写各数据表，包括人材机汇总金额
                if(!WriteProject())
                {
                    return false;
                }
 
                //进行事务处理，保证能插入全部的数据 

                SqlTran = this.DBConn.BeginTransaction();
                // Sums the row counts returned by each adapter's Update.
                int Rows = 0;
                // Tables are updated in the order RegisterTable added them to the list: PJInfo,
                // vStruct, FBFX, CSXM, QTXM, LXXM, Task, TaskRe, Resource, RG, ZG.
                foreach (cOleDBTable table in g_SqlQuerys)
                {
                    // Entries without an adapter have nothing to push and are skipped.
                    if (table.m_DbApters == null)
                    {
                        continue;
                    }
                    // The lookup uses the same name that RegisterTable passed when loading the
                    // table, which ties each adapter to its staged rows.
                    DataTable dt = tpsDataSet.Tables[table.SqlTable];
                    if (table == null)
                    {
                        continue;
                    }
                    //创建一个命令组合器对象
                    OleDbCommandBuilder oledbcomm = new OleDbCommandBuilder(table.m_DbApters);
                    // The command builder derives its insert commands from this select command.
                    // Giving the select command the transaction and connection keeps the generated
                    // inserts inside SqlTran.
                    table.m_DbApters.SelectCommand.Transaction = SqlTran;
                    table.m_DbApters.SelectCommand.Connection = this.DBConn;
                    //将适配器中的改变更新到数据库中的某个数据表
                    Rows += table.m_DbApters.Update(dt);
                    // Marks the pushed rows as unchanged, so a later Update on the same table
                    // would not insert them a second time.
                    dt.AcceptChanges();

                }
                // A single commit after all tables means either every table's rows are saved or
                // none are.
                SqlTran.Commit();

                saved = true;
                return true;

            } 
            catch (Exception ex)
            {
                throw ex;

            }
            finally
            {
                // SqlTran is still null if WriteProject failed before the transaction began, so a
                // rollback happens only when an exception hit after BeginTransaction.
                if (saved == false && SqlTran != null)
                {
                    SqlTran.Rollback();
                }
                // Runs on success, on the early false return and on exceptions alike.
                DoCloseDbConnection();
            }
        }

        /// <summary>
        /// Builds an adapter for the query. GetOleDbAdapter is given tpsDataSet and tableName, and
        /// the method then reads the table back from tpsDataSet by that name. It returns null
        /// without registering anything when no adapter is produced.
        /// </summary>
        private DataTable RegisterTable(string tableName, string sql)
        {
            OleDbDataAdapter m_AdapterEco = GetOleDbAdapter(sql, tpsDataSet, tableName);
            if (m_AdapterEco == null)
            {
                return null;
            }
            // The list is created on first use.
            if (g_SqlQuerys == null)
            {
                g_SqlQuerys = new List<cOleDBTable>();
            }
            //将当前数据表登记到SQL查询清单中
            cOleDBTable sqlTable = new cOleDBTable();
            sqlTable.SqlTable = tableName;
            sqlTable.m_DbApters = m_AdapterEco;
            g_SqlQuerys.Add(sqlTable);

            // Callers add rows to this table. WriteTPS later finds the same table by name when it
            // pushes the changes.
            return tpsDataSet.Tables[tableName];
        }

        /// <summary>
        /// Returns true without staging any table when the project system or its fee definitions
        /// are missing. In that case fareTypes keeps whatever value it held before.
        /// </summary>
        private bool WriteProject()
        {
            try
            {
                if (NowFloor.Projectsys() == null)
                {
                    return true;
                }
                if (NowFloor.Projectsys().DefFees() == null)
                {
                    return true;
                }

                // Class to slot mapping: 1→0, 2→1, 5→2, 6→3, 21→4, 22→5, 31→6, 32→7, 33→8. Every
                // other class, including 3 and 4, is ignored.
                fareTypes = new string[9];

                // When several fees share a class, SetFareType keeps the first non-empty FType met
                // in the dictionary's enumeration order.
                foreach (cFareItem item in NowFloor.Projectsys().DefFees().Values)
                {
                    switch (item.Class)
                    {
                        case 31:
                            SetFareType(6, item.FType);
                            break;
                        case 32:
                            SetFareType(7, item.FType);
                            break;
                        case 33:
                            SetFareType(8, item.FType);
                            break;
                        case 21:
                            SetFareType(4, item.FType);
                            break;
                        case 22:
                            SetFareType(5, item.FType);
                            break;

                        case 1://人工费
                            SetFareType(0, item.FType);
                            break;
                        case 2://材料费
                            SetFareType(1, item.FType);
                            break;
                        case 5://机械费
                            SetFareType(2, item.FType);
                            break;
                        case 6://其他费
                            SetFareType(3, item.FType);
                            break;
                        case 3:
                        break;
                        case 4:
                        break;
                    }
                }
                // This order fixes the registration order in g_SqlQuerys, and so the order in
                // which tables are pushed. Every later step reads the fareTypes slots filled
                // above.
                WriteProjectInfo(); //工程属性表
                WriteStructs(); //vStruct 单项工程信息表
                WriteItems(1);//FBFX 分部分项工程量清单表
                WriteItems(2);//CSXM 措施项目表
                WriteItems(3);//QTXM 其它项目表
                WriteItems(4);//LXXM 零星项目表
                WriteTasks();//Task 子目
                WriteResources();//Resource 工料机汇总

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Only an empty or null slot is filled. If the first fee for a class had an empty FType,
        /// the next fee of that class can still take the slot.
        /// </summary>
        private void SetFareType(int index, string fareType)
        {
            if (string.IsNullOrEmpty(fareTypes[index]))
            {
                fareTypes[index] = fareType;
            }
        }
        /// <summary>
        /// Stages at most one project row. If there is no root dept, the table is registered but
        /// receives no row.
        /// </summary>
        private void WriteProjectInfo()
        {
            try
            {
                DataTable dataTable = RegisterTable("PJInfo", "select * from 工程属性表");
                DataRow row = dataTable.NewRow();
                row["GCMC"] = NowFloor.Projectname(); 	//工程名称 市政道路工程预算
                row["JGLX"] = ""; 						//工程结构类型 砖混
                row["GCLB"] = NowFloor.Category(); 	//工程类别 二类工程
                row["JCLX"] = ""; 						//基础类型
                row["ZSLX"] = ""; 						//自设类型
                row["JZMJ"] = NowFloor.Projectarea(); 	//建筑面积	
                row["GCZZJ"] = NowFloor.CountValue(); 	//工程造价
                row["TBXZ"] = ""; 						//投标性质
                row["PjInfo"] = NowFloor.ProjectInfo; 			//编制单位

                // These are shared out-parameters for ReadWorkFareResult and are reused for each
                // slot read.
                double fareValue = 0.0;
                double comPerValue = 0.0;

                double mRgCp = 0.0; //人工汇总金额
                cDept NowDept = NowFloor.GetRootDept();
                if (NowDept != null)
                {
                    // Reads only slots 0 to 2 for the root dept, filling RGF, CLF and JXF. The
                    // other-fee slot 3 is not written to this table.
                    for (int i = 0; i < 3; i++)
                    {
                        NowFloor.ReadWorkFareResult(fareTypes[i], NowDept.PartID, ref fareValue, ref comPerValue);
                        switch (i)
                        {
                            case 0:
                                row["RGF"] = fareValue;
                                mRgCp += fareValue;
                                break;
                            case 1:
                                row["CLF"] = fareValue;
                                mRgCp += fareValue;
                                break;
                            case 2:
                                row["JXF"] = fareValue;
                                mRgCp += fareValue;
                                break;
                            default:
                                break;
                        }
                    }
                    // These totals come from named calculation variables evaluated on the root
                    // dept, not from the fee slots.
                    row["FBFXF"] = GetDeptValue(NowDept,"ST_HJ"); 	//分部分项工程费
                    row["CSXMF"] = GetDeptValue(NowDept,"CS_HJ"); 	//措施项目费
                    row["QTXMF"] = GetDeptValue(NowDept,"QT_HJ"); 	//其它项目费	
                    dataTable.Rows.Add(row);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void WriteStructs()
        {
            try
            {
                double fareValue = 0.0;
                double comPerValue = 0.0;

                // Only depts with Class() below 50 that are not deleted are written here, in
                // ORDERNO order. Classes 50 to 89 go to the tables written by WriteItems.
                DataTable dataTable = RegisterTable("vStruct", "select * from 单项工程信息表");
                //采用获取指定单位工程的方式
                var depts = from d in NowFloor.fDepts.Values
                            where d.Class() < 50 && !d.isDelete
                            orderby d.ORDERNO()
                            select d;
                foreach (cDept dept in depts)
                {
                    DataRow row = dataTable.NewRow();
                    row["id"] = dept.PartID; 	//工程id
                    row["ParentID"] = dept.ParentID; 	//
                    row["BM"] = dept.Code; 	//
                    row["MC"] = dept.Name; 	//
                    row["sm"] = dept.Remark; 	//
                    row["vLevel"] = dept.Level; 	//
                    row["HJ"] = dept.Total(); 	//
                    row["LX"] = dept.Class(); 	//
                    row["PLSX"] = dept.ORDERNO(); 	//

                    // Slots 0 to 3 map to RGFHJ, CLFHJ, JXFHJ and QTFHJ. The default branch
                    // handles i = 3.
                    for (int i = 0; i < 4; i++)
                    {
                        NowFloor.ReadWorkFareResult(fareTypes[i], dept.PartID, ref fareValue, ref comPerValue);
                        switch (i)
                        {
                            case 0:
                                row["RGFHJ"] = fareValue;
                                break;
                            case 1:
                                row["CLFHJ"] = fareValue;
                                break;
                            case 2:
                                row["JXFHJ"] = fareValue;
                                break;
                            default:
                                row["QTFHJ"] = fareValue;
                                break;
                        }
                    }


                    row["FBFXF"] = GetDeptValue(dept, "ST_HJ"); 	//分部分项工程费
                    row["CSXMF"] = GetDeptValue(dept, "CS_HJ"); 	//措施项目费
                    row["QTXMF"] = GetDeptValue(dept, "QT_HJ"); 	//其它项目费	

                    // Fills the numbered columns QFXM1 to QFHJ10. m_Next counts fees with FeeKind
                    // other than 1, in dictionary order. For example, with 12 such fees, fees 1 to
                    // 10 get columns, and the 11th raises m_Next to 11 and ends the loop.
                    cFareItem TmpFee = null;
                    int m_Next = 0;
                    if (NowFloor.Projectsys() != null && NowFloor.Projectsys().DefFees() != null)
                    {
                        foreach (cFareItem item in NowFloor.Projectsys().DefFees().Values)
                        {
                            if (item.FeeKind != 1)
                            {
                                m_Next++;
                                if (m_Next > 10)
                                {
                                    break;
                                }
                                
                                // When no expression is found, the numbered columns are blanked
                                // and the counter stays advanced. Later fees therefore keep their
                                // position numbers.
                                TmpFee = NowFloor.GetPjoFareExpress(NowFloor.Projectsys(), item.FType, dept.PartID, true);
                                if (TmpFee == null)
                                {
                                    row["QFXM" + m_Next.ToString()] = "";
                                    row["QFGS" + m_Next.ToString()] = "";
                                    row["QFXS" + m_Next.ToString()] = 0;
                                    row["QFJS" + m_Next.ToString()] = 0;
                                    row["QFHJ" + m_Next.ToString()] = 0;
                                    continue;
                                }
                                // Overwrites the shared fareValue with this fee's amount for the
                                // current dept.
                                NowFloor.ReadWorkFareResult(item.FType, dept.PartID, ref fareValue, ref comPerValue);

                                row["QFXM" + m_Next.ToString()] = item.FName;
                                row["QFGS" + m_Next.ToString()] = TmpFee.Express;
                                row["QFXS" + m_Next.ToString()] = TmpFee.Coefficient;
                                // The base is back-computed by treating the coefficient as a
                                // percentage. For example, fareValue 150 and Coefficient 3 give
                                // 150 / 3 × 100 = 5000.00. When the coefficient is 0 or below,
                                // QFJS is not assigned for this fee.
                                if (TmpFee.Coefficient > 0)
                                {
                                    row["QFJS" + m_Next.ToString()] = Math.Round(fareValue / TmpFee.Coefficient * 100, 2);
                                }
                                row["QFHJ" + m_Next.ToString()] = fareValue;

                            }
                        }
                    }
                    dataTable.Rows.Add(row);
                }

            }
            catch 
            {
                // A bare rethrow keeps the original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Before each query, sets three settings on the shared gCalculateVariable, and these
        /// settings remain after the method returns. A null or empty result gives 0. Otherwise the
        /// text is converted with CTools.GetFieldDouble.
        /// </summary>
        private double GetDeptValue(cDept dept,string varName)
        {
            if (NowFloor == null)
            {
                return 0.0;
            }
            NowFloor.gCalculateVariable.m_FareRange = "";
            NowFloor.gCalculateVariable.AllowFareResult = true;
            NowFloor.gCalculateVariable.m_Single = false;
            string getstr = NowFloor.gCalculateVariable.GetObjVarResult(dept, varName, "");
            if (string.IsNullOrEmpty(getstr))
            {
                return 0;
            }
            return CTools.GetFieldDouble(getstr);
        }
        /// <summary>
        /// kind selects a half-open Class() range and a target table: 1 gives 50 to 59 into FBFX, 2
        /// gives 60 to 69 into CSXM, 3 gives 70 to 79 into QTXM, and 4 gives 80 to 89 into LXXM.
        /// Rows are ordered by ORDERNO, and deleted depts are skipped.
        /// </summary>
        private void WriteItems(int kind)
        {
            try
            {
                if (NowFloor.fDepts == null)
                {
                    return;
                }
                string tname = "", tfieldname = "";
                int minClass = 0, maxClass = 0;
                switch (kind)
                {
                    case 1:
                        {
                            minClass = 50;
                            maxClass = 60;
                            tname = "分部分项工程量清单表";
                            tfieldname = "FBFX";
                            break;
                        }
                    case 2:
                        {
                            minClass = 60;
                            maxClass = 70;
                            tfieldname = "CSXM";
                            tname = "措施项目表";
                            break;
                        }
                    case 3:
                        {
                            minClass = 70;
                            maxClass = 80;
                            tname = "其它项目表";
                            tfieldname = "QTXM";
                            break;
                        }
                    case 4:
                        {
                            minClass = 80;
                            maxClass = 90;
                            tname = "零星项目表";
                            tfieldname = "LXXM";
                            break;
                        }
                }
                DataTable table = this.RegisterTable(tfieldname, "select * from " + tname);
                var depts = from d in this.NowFloor.fDepts.Values
                            where d.Class() >= minClass && d.Class() < maxClass && !d.isDelete
                            orderby d.ORDERNO()
                            select d;

                double fareValue = 0.0;
                double comPerValue = 0.0;
                // Running sum of the four fee slots for the current dept, which is used to derive
                // ZHFHJ.
                double mgcf = 0.0;
                foreach (cDept dept in depts)
                {
                    // Reset for each dept so the sums do not carry over between rows.
                    mgcf = 0.0;
                    DataRow row = table.NewRow();
                    row["id"] = dept.PartID;
                    row["BM"] = dept.Code;
                    row["MC"] = dept.Name;
                    row["sm"] = dept.Remark;
                    row["GCL"] = dept.sgcl;
                    row["DW"] = dept.Unit;
                    // HJ is unit price times quantity, rounded to 2 places. For example, 12.345 ×
                    // 10 = 123.45.
                    row["HJ"] = Math.Round(dept.sdj * dept.sgcl, 2);
                    row["DJ"] = dept.sdj;
                    row["PLSX"] = dept.ORDERNO();
                    row["ParentID"] = dept.ParentID;
                    
                    // Walks all nine slots, but only slots 0 to 3 are written to columns and added
                    // to mgcf. Values read for slots 4 to 8 are discarded.
                    for (int i = 0; i < this.fareTypes.Length; i++)
                    {
                        this.NowFloor.ReadWorkFareResult(this.fareTypes[i], dept.PartID, ref fareValue, ref comPerValue);
                        switch (i)
                        {
                            case 0:
                                row["RGFHJ"] = fareValue;
                                mgcf += fareValue;
                                break;
                            case 1:
                                row["CLFHJ"] = fareValue;
                                mgcf += fareValue;
                                break;
                            case 2:
                                row["JXFHJ"] = fareValue;
                                mgcf += fareValue;
                                break;
                            case 3:
                                row["QTFHJ"] = fareValue;
                                mgcf += fareValue;
                                break;
                            default:
                                break;
                        }
                    }
                    // The remainder after the four fees, for example 123.45 − (40 + 50 + 20 +
                    // 3.45) = 10.00. The difference itself is not rounded again.
                    row["ZHFHJ"] = Math.Round(dept.sdj * dept.sgcl, 2) - mgcf;
                    row["GCNR"] = dept.CalssDeptCode;
                    // The Main flag is stored as 1 or 0.
                    row["ZYQD"] = dept.Main() ? 1 : 0;
                    table.Rows.Add(row);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Stages task rows and their resource rows into two linked tables. Deleted tasks are
        /// skipped, and the rest are taken in ORDERNO order. Without a task collection, neither
        /// table is registered.
        /// </summary>
        private void WriteTasks()
        {
            try
            {
                if (NowFloor.fTasks == null)
                {
                    return;
                }
                DataTable dataTable = RegisterTable("Task", "select * from 定额子目表");
                DataTable table = RegisterTable("TaskRe", "select * from 子目工料机表");
                // Gives each task a sequential id starting at 1. The TaskRe rows reuse this id to
                // link back to their task.
                int tmpI = 0;
                var tasks = from t in NowFloor.fTasks.Values
                            where !t.isDelete
                            orderby t.ORDERNO()
                            select t;
                foreach (cTask task in tasks)
                {
                    DataRow row = dataTable.NewRow();
                    tmpI ++;
                    row["id"] = tmpI; 					//id	
                    row["ZMBH"] = task.Code; 			//子目编号
                    row["WBS"] = task.ParentID; 		//wbs号
                    row["ZMMC"] = task.Name; 		//子目名称
                    row["DW"] = task.Unit; 			//单位
                    row["JJ"] = task.sdj; 				//单价
                    row["GCL"] = task.sgcl; 			//工程量
                    row["RGF"] = task.sRgf; 			//人工费
                    row["CLF"] = task.sClf; 			//材料费
                    row["JXF"] = task.sJxf; 			//机械费
                    row["sbf"] = task.sAif; 			//仪器费
                    row["QTF"] = task.sQtf; 			//其他费
                    // Unit price minus labour, material, machine and other fees. sAif is not
                    // subtracted. For example, 100 − 30 − 40 − 20 − 5 = 5.
                    row["ZHF"] = task.sdj-task.sRgf-task.sClf-task.sJxf-task.sQtf;//组合费
                    row["RGGR"] = task.sRgLab; 			//人工工日
                    row["PLSX"] = task.ORDERNO(); 				//排列顺序
                    dataTable.Rows.Add(row);
                    
                    // A task with no Res list gets no TaskRe rows. Entries whose RID matches no
                    // resource are skipped.
                    if (task.Res() != null)
                    {
                        foreach (cReTask reTask in task.Res())
                        {
                            cResource cR = NowFloor.GetResourceByID(reTask.RID);
                            if (cR != null)
                            {
                                DataRow row1 = table.NewRow();
                                row1["id"] = tmpI; 					//id	
                                row1["GLJBH"] = cR.Code; 		    //工料机编号
                                // Every component row of one task gets the same code, taken from
                                // task.Resource().
                                row1["QDID"] = task.Resource().Code;//清单ID
                                row1["GLJMC"] = cR.Name; 		    //工料机名称
                                row1["GLJGG"] = cR.Standard;		//工料机规格
                                row1["DW"] = cR.Unit; 			//单位
                                row1["XL"] = reTask.tempQuota;       //消耗量
                                row1["SCJ"] = cR.Final; 			//市场价
                                row1["dEJ"] = cR.FinMatP; 			//定额基价
                                table.Rows.Add(row1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Refreshes the root dept's resource summary and then stages three tables from it. Each
        /// summary entry can add a row to any of the three tables, independently of the others. The
        /// method returns before registering any table if NowFloor, the root dept or its Vres is
        /// missing.
        /// </summary>
        private void WriteResources()
        {
            try
            {
                if (NowFloor == null)
                {
                    return;
                }
                 //获取工料机汇总
                cDept rootDept = NowFloor.GetRootDept();
                if (rootDept == null)
                {
                    return;
                }
                //获取工料机汇总到根目录的vRes下
                NowFloor.gCalculateResource.RenewalFloorRes(rootDept,false);

                if (rootDept.Vres() == null)
                {
                    return;
                }

                DataTable dataTable = RegisterTable("Resource", "select * from 工料机汇总表");
                DataTable table = RegisterTable("RG", "select * from 人工汇总表");
                DataTable table2 = RegisterTable("ZG", "select * from 暂估资源表");

                foreach (vResource vRes in rootDept.Vres().Values)
                {
                    if (vRes.Resources() == null)
                    {
                        continue;
                    }       
                    // Resources flagged as summary go to the Resource table with their summed
                    // quantity.
                    if (vRes.Resources().IsSummary())
                    {
                        DataRow dataRow = dataTable.NewRow();
                        dataRow["id"] = vRes.Resources().Code;
                        dataRow["GLJMC"] = vRes.Resources().Name;
                        dataRow["GG"] = vRes.Resources().Standard; 		
                        dataRow["DW"] = vRes.Resources().Unit; 			
                        dataRow["LX"] = vRes.Resources().Class();   
                        dataRow["XL"] = vRes.GetSumQuantity();
                        dataRow["Main"] = vRes.Resources().Main();
                        dataRow["scdj"] = vRes.Resources().Final; 			
                        dataRow["DEDJ"] = vRes.Resources().FinMatP;
                        dataTable.Rows.Add(dataRow);
                    }
                    // The condition reduces to Class() == 0 and Unit == "工日". HJ is FinMatP times
                    // the summed quantity, rounded to 2 places. For example, 85.5 × 12.3 =
                    // 1051.65.
                    if (!(vRes.Resources().Class() != 0 || !(vRes.Resources().Unit == "工日")))//人工工日
                    {
                        DataRow dataRow = table.NewRow();
                        dataRow["id"] = vRes.Resources().Code;
                        dataRow["MC"] = vRes.Resources().Name;
                        dataRow["DW"] = vRes.Resources().Unit; 			
                        dataRow["XL"] = vRes.GetSumQuantity(); 			
                        dataRow["DJ"] = vRes.Resources().Final; 			
                        dataRow["HJ"] = Math.Round(vRes.Resources().FinMatP * vRes.GetSumQuantity(),2); 		
                        table.Rows.Add(dataRow);
                    }
                    // Resources with IsCompute set get a row in the ZG table, whatever their
                    // class.
                    if (vRes.Resources().IsCompute)//暂估
                    {
                        DataRow dataRow = table2.NewRow();
                        dataRow["id"] = vRes.Resources().Code;
                        dataRow["GLJMC"] = vRes.Resources().Name;
                        dataRow["GG"] = vRes.Resources().Standard; 		
                         dataRow["LX"] = vRes.Resources().Class(); 		
                        dataRow["DW"] = vRes.Resources().Unit; 			
                        dataRow["XL"] = vRes.GetSumQuantity(); 			
                        dataRow["scdj"] = vRes.Resources().Final; 			
                        dataRow["DEDJ"] = vRes.Resources().FinMatP;
                        table2.Rows.Add(dataRow);
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
