/*
 * Reads price, budget and bill data from database tables whose names are built from a
 * project-specific prefix, and turns the returned rows into cRecord, cServeRecord and cDept
 * objects. ReadBudgetCloudData builds a SELECT for the branch's team type. When the branch has no
 * condition yet, it asks GetTCommand for a WHERE clause, then appends one child record per row;
 * GetBillsWithTaskServeTeam can then look up the bill row for each of those children.
 * GetWebBillTableName picks the bill table, falling back to a fixed name, and every text value put
 * into a query first goes through EscapeSqlText. The methods share the instance's NowProject,
 * m_DBFloor, cValidFloor_1 and cDBCost_0.
 */
using cJKBasicDB;
using cJKTools;
using cJkBasicObject;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;


namespace evroLio
{
    public partial class cDataTable : cDBBase
    {
        /// <summary>
        /// 读取信息价格信息表
        /// </summary>
        /// <param name="sParentID">信息价目录表ID</param>
        /// <returns></returns>
        public List<cRecord> ReadInfoPrices(int sParentID)
        {
            // Datas stays null until the first row is read, so the caller gets null rather than an
            // empty list both when the query returns no DataSet and when the table has no matching
            // rows.
            List<cRecord> Datas = null;
                  
            string Prefix = "";
            string sSQLCMD = "";
            DataSet BillsDS = null;
            try
            {
                // The table name is this prefix plus "InfoPrice"; the prefix comes from the
                // project for the pExpert table type.
                Prefix = NowProject.GetNetTablePrefix(cJKBasicTableMould.TablesType.pExpert);
                // sParentID is an int, so the query gets a bare number, e.g. a parent of 12 gives
                // "where Parent = 12".
                sSQLCMD = "select ResouceID,  Price  from " + Prefix + "InfoPrice where Parent = " + sParentID;
                BillsDS = GetSQLDataSet(sSQLCMD, false, false);
                if (BillsDS == null)
                {
                    return Datas;
                }
                // One cRecord is built per row, and rows keep the order in which the DataSet
                // returns them.
                cRecord aData = null;
                foreach (DataRow aRow in BillsDS.Tables[0].Rows)
                {
                    aData = new cRecord();
                    // The resource ID text is copied into ID, Key and Code, so the record can be
                    // matched on any of the three.
                    aData.ID = CTools.GetFieldString(aRow["ResouceID"]);
                    aData.Key = aData.ID;
                    aData.Code = aData.ID;
                    aData.Price = CTools.GetFieldDouble(aRow["Price"]);
                    if (Datas == null)
                    {
                        Datas = new List<cRecord>();
                    }
                    Datas.Add(aData);                 
                }
                // The DataSet is cleared and disposed once every row has been turned into a
                // cRecord.
                BillsDS.Clear();
                BillsDS.Dispose();
                return Datas;
            }
            catch (Exception ex)
            {
                // Any failure goes to the caller and the partly built list is dropped.
                throw ex;
            }
        }

        /// <summary>
        /// 按地区获取同一材料的不同价格
        /// </summary>
        /// <param name="nRecord"></param>
        /// <param name="nPeriod"></param>
        /// <param name="nAreaID"></param>
        /// <returns></returns>
        public List<cRecord> GetInfoPricetTend(cRecord nRecord, int nPeriod, int nAreaID)
        {
            // The HourGlass object is disposed by the using block on every exit, including the
            // early null returns and a rethrown exception.
            using (HourGlass HG = new HourGlass())
            {
                try
                {
                    string[] Orgins;
                    String Prefix = this.NowProject.GetNetTablePrefix(cJKBasicTableMould.TablesType.pExpert);
                    if (nRecord == null) { return null; }
                    object RetObj;
                    // With no area given (zero or negative), the area is read from the parent
                    // column of the catalog row whose id is the period; e.g. period 35 with parent
                    // 4 gives area 4.
                    if (nAreaID <= 0)
                    {
                        RetObj = this.GetExecuteObj("select parent from " + Prefix + "InforPriceCatalog where id =  " + nPeriod, false);
                        if (RetObj == null)
                        {
                            return null;
                        }
                        nAreaID = Convert.ToInt32(RetObj);
                    }
                    // The top-level catalog row (Parent = 0) for the area holds Origins, a
                    // comma-separated list of catalog IDs to collect prices from; a missing or
                    // empty value returns null.
                    RetObj = this.GetExecuteObj("select Origins from " + Prefix + "InforPriceCatalog where Parent =0 and AreaID =  " + nAreaID, false);
                    if (RetObj == null)
                    {
                        return null;
                    }
                    string SOrigins = RetObj.ToString();
                    if (string.IsNullOrEmpty(SOrigins))
                    {
                        return null;
                    }
                    List<cRecord> Datas = new List<cRecord>();
                    // Origins such as "7,9,12" split into "7", "9" and "12"; they are compared as
                    // text with each row's Parent value, so a space left after a comma would stop
                    // that origin from matching.
                    Orgins = SOrigins.Split(',');
                    string ASql = "";
                    double APrice = 0;
                    cRecord aData = null;
                    string InfoPrice = Prefix + "InfoPrice";
                    string InforPriceCatalog = Prefix + "InforPriceCatalog";
                    // The join gives each price row its catalog name, and the filter keeps only
                    // rows for this resource's GUID, with quotes doubled by EscapeSqlText.
                    ASql = "select " + InforPriceCatalog + ".CatalogName, " + InfoPrice + ".Parent," + InfoPrice
                        + ".Price  from  " + InfoPrice + " INNER JOIN " + InforPriceCatalog + "  ON " + InfoPrice + ".Parent =" + InforPriceCatalog
                        + ".ID  where " + InfoPrice + ".ResouceID = '" + EscapeSqlText(nRecord.ResGUID) + "'";
                    DataSet BillsDS = this.GetSQLDataSet(ASql, false, false);
                    if (BillsDS == null)
                    {
                        return null;
                    }
                    // Origins are walked from last to first, so for "7,9,12" the result holds the
                    // entries for 12, 9 and 7 in that order, each present only if it has a
                    // positive price.
                    for (int i = Orgins.Length - 1; i >= 0; i--)
                    {
                        // An origin already in Datas is skipped, so an ID listed twice in Origins
                        // still yields one record.
                        if (Datas.Find(delegate(cRecord Item) { return Item.ID == Orgins[i]; }) == null)
                        {
                            foreach (DataRow aRow in BillsDS.Tables[0].Rows)
                            {
                                ASql = CTools.GetFieldString(aRow["Parent"]);
                                // For an origin, rows with a zero or negative price are passed
                                // over and the search goes on to later rows for the same catalog.
                                if (Orgins[i] == ASql)
                                {
                                    APrice = CTools.GetFieldDouble(aRow["Price"]);
                                    if (APrice <= 0) { continue; }
                                    aData = new cRecord();
                                    // ID holds the catalog ID, Key the resource GUID and Name the
                                    // catalog name, so each entry is one area catalog's price for
                                    // the same material.
                                    aData.ID = ASql;
                                    aData.Key = nRecord.ResGUID;
                                    aData.Name = CTools.GetFieldString(aRow["CatalogName"]);
                                    aData.Price = APrice;
                                    Datas.Add(aData);
                                    // Only the first positive price per origin is kept.
                                    break;
                                }
                            }
                        }

                    }
                    // An empty list means every lookup step succeeded but no origin had a positive
                    // price; null means an earlier lookup came back empty.
                    return Datas;
                }
                catch (Exception ex){ throw ex;}
            }
        }

        #region 与WEB数据交互

        /// <summary>
        /// 从云数据库 0 预算标准库, 1 认价库，2 投标文件库 4 投标清标 等根据分部分项ID 当作查询校审条件
        /// </summary>
        /// <param name="sngid"></param>
        /// <returns></returns>
        private string GetReadCloudCondition(cServeRecord sngid, string _NETTableName)
        {
            try
            {
               
                // tCondition stays empty when the record already carries both IDs; only the
                // ServeID forms and the table lookup fill it.
                string tCondition = "";

                // A missing project, project lock or record returns "" before any floor state is
                // touched.
                if (NowProject == null)
                {
                    return ""; 
                }
                if (NowProject.NowLock == null)
                {
                    return ""; 
                }              
                if (sngid == null)
                {
                    return ""; 
                }
                // cValidFloor_1 is built once and reused; its project is set only when it is
                // built, so later calls keep that project on the floor.
                if (cValidFloor_1 == null)
                {
                    cValidFloor_1 = new cValidFloor(true);
                    this.cValidFloor_1.NowProject = this.NowProject;
                  
                }
                cValidFloor_1.PickAllRes = true;
                cValidFloor_1.PickAllResults = true;
                // When both IDs are already on the record, they go straight to the floor and the
                // condition stays "".
                if (sngid.PeriodID > 0 && sngid.FileID > 0)
                {
                    cValidFloor_1.ProjID = sngid.PeriodID;
                    cValidFloor_1.FileID = sngid.FileID;
                }
                else
                {
                    // ServeID is split on '#': "15#A12" gives ProjID 15, FileID 1 and condition
                    // "A12"; "15#3#A12" gives ProjID 15, FileID 3 and condition "A12". Any other
                    // part count goes to the table lookup below.
                    string ServeID = sngid.ServeID.ToString();
                    if (string.IsNullOrEmpty(ServeID))
                    {
                        return "";
                    }
                    string[] tmpSer = ServeID.Split('#');
                    DataRow tRow = null;
                    switch (tmpSer.Length)
                    {
                        default:
                            // The lookup needs a table name; without one the method returns "" and
                            // leaves the floor IDs as they were.
                            if (string.IsNullOrEmpty(_NETTableName))
                            {
                                return "";
                            }
                            DataSet TmpSqlSet = null;                           
                        
                            TmpSqlSet = GetSQLDataSet("Select ProjId,FileID from " + _NETTableName + " where PartID = '" + EscapeSqlText(sngid.PartID) + "'", false, false);
                         
                            if (TmpSqlSet == null)
                            {
                                return "";
                            }
                            // Only the first returned row is used for the IDs and the condition.
                            tRow = TmpSqlSet.Tables[0].Rows[0];
                            
                            if (tRow != null)
                            {
                                cValidFloor_1.ProjID = CTools.GetFieldInt(tRow["ProjId"]);
                                cValidFloor_1.FileID = CTools.GetFieldInt(tRow["FileID"]);
                                // If the result carries a PartID column, its value is the
                                // condition; otherwise the condition is derived from the record's
                                // own PartID.
                                if (TmpSqlSet.Tables[0].Columns["PartID"] != null)//直接使用分布分项ID
                                {
                                    tCondition = CTools.GetFieldString(tRow["PartID"]);
                                }
                                else//分部分项ID 分两段
                                {
                                    // Text after the first '#' is kept, e.g. "4#B07" gives "B07";
                                    // with no '#', or one at position 0 such as "#B07", the whole
                                    // PartID is used.
                                    int pos = sngid.PartID.IndexOf("#");
                                    if (pos > 0)
                                    {
                                        tCondition = sngid.PartID.Substring(pos + 1);
                                    }
                                    else
                                    {
                                        tCondition = sngid.PartID;
                                    }
                                }
                            }
                            TmpSqlSet.Clear();

                            break;
                        case 2:
                            cValidFloor_1.ProjID = CTools.GetFieldInt((object)tmpSer[0]);
                            // The two-part form carries no file number, so FileID is set to 1.
                            cValidFloor_1.FileID = 1;
                            tCondition = tmpSer[1];
                            break;
                        case 3:
                            cValidFloor_1.ProjID = CTools.GetFieldInt((object)tmpSer[0]);
                            cValidFloor_1.FileID = CTools.GetFieldInt((object)tmpSer[1]);
                            tCondition = tmpSer[2];
                            break;
                    }                   
                }
                // The resolved IDs are written back to the record, so a later call with the same
                // record takes the direct branch above.
                sngid.PeriodID = cValidFloor_1.ProjID;
                sngid.FileID = cValidFloor_1.FileID;
                // cDBCost_0 is created once and given the current floor and project on every call
                // that gets this far.
                if (cDBCost_0 == null)
                {
                    cDBCost_0 = new cDBCost();                  
                }
                cDBCost_0.NowFloor = cValidFloor_1;
                cDBCost_0.NowProject = NowProject;
                return tCondition;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 获取云盘里的帐单书名
        /// </summary>
        /// <returns></returns>
        public string GetWebBillTableName()
        {
            string tCMD;
            try
            {
                 // The prefix is for the CloudList table type; an empty prefix returns "" instead
                 // of the fallback name.
                 tCMD=NowProject.GetNetTablePrefix(cJKBasicTableMould.TablesType.CloudList);
                 if (string.IsNullOrEmpty(tCMD))
                 {
                    return "";
                 }
                 bool Havetable = false;              
                 string tTableName = tCMD + "PWBSINFO";
                 // The table check always runs over a "WEB" connection; when this instance is not
                 // one, a temporary cDataTable with the same project is set to "WEB" and does the
                 // check.
                 if (this.ConnType != "WEB")
                 {
                     cDataTable TmpData = new cDataTable();
                     TmpData.NowProject = this.NowProject;
                     TmpData.ConnType = "WEB";
                     Havetable = TmpData.GetHaveTable(tTableName);
                 }
                 else
                 {
                     Havetable = this.GetHaveTable(tTableName);
                 }
                 // The table found is prefix plus "PWBSINFO"; if it is absent, or the check
                 // throws, the fixed name "t_cost_PWBSINFO" is returned.
                 if (Havetable)
                 {
                     return tTableName;
                 }
                 else
                 {
                     return "t_cost_PWBSINFO";
                 }
            }
            catch
            {
                return "t_cost_PWBSINFO";
            }
        }
        /// <summary>
        /// 读取预算数据
        /// </summary>
        /// <param name="WorkDity"></param>
        /// <param name="IsTidy"></param>
        /// <returns></returns>
        public bool ReadBudgetCloudData(cServeBranch WorkDity, bool IsTidy)
        {
            try
            {
                string Sqlcmd = "";
                if (WorkDity == null)
                {
                    return false;
                }
                // Each team type selects different columns but aliases them so the row loop below
                // can always read PartID, sName, Unit, Amount, TotalFare, ProjId and FileID.
                System.Text.StringBuilder tCMD = new System.Text.StringBuilder(" SELECT ");
				Sqlcmd = "";
                switch (WorkDity.TeamType)
                {
                    // --材料
                    case tsIndexType.stResource:
                        // Resources take ResourceID as PartID and MartPrice as TotalFare, and also
                        // select RStandard for the name suffix added below.
                        Sqlcmd = "t_cost_Data_Resource";
                        tCMD.Append(" t_cost_Data_Resource.ResourceID as PartID ,");
                        tCMD.Append(" t_cost_Data_Resource.ShowID, t_cost_Data_Resource.Name as sName, t_cost_Data_Resource.RStandard,t_cost_Data_Resource.Unit,t_cost_Data_Resource.Amount, t_cost_Data_Resource.MartPrice as TotalFare, t_cost_Data_Resource.ProjId,t_cost_Data_Resource.FileID ");
                        break;
                    case tsIndexType.stGroup:
                        // Groups read from the bill table chosen by GetWebBillTableName and add
                        // TeamID, incNum, aDecimalt, supplyprix and statu; they select no ShowID
                        // column.
                        Sqlcmd = GetWebBillTableName();
                        tCMD.Append(Sqlcmd + ".PartID,");
                        tCMD.Append(Sqlcmd + ".TeamID,");
                        tCMD.Append(Sqlcmd + ".incNum,");
                        tCMD.Append(Sqlcmd + ".Unit,");
                        tCMD.Append(Sqlcmd + ".WName as sName ,");
                        tCMD.Append(Sqlcmd + ".Amount,");
                        tCMD.Append(Sqlcmd + ".aDecimalt,");
                        tCMD.Append(Sqlcmd + ".TotalFare,");
                        tCMD.Append(Sqlcmd + ".ProjId,");
                        tCMD.Append(Sqlcmd + ".FileID, ");
                        tCMD.Append(Sqlcmd + ".supplyprix," + Sqlcmd + ".statu ");
                        break;
                    case tsIndexType.stTask:
                        // Tasks take WBSID as ParentID and RationID as ShowID.
                        Sqlcmd = "t_cost_Task_Engine";
                        tCMD.Append(" t_cost_Task_Engine.PartID,  t_cost_Task_Engine.WBSID as ParentID,");
                        tCMD.Append(" t_cost_Task_Engine.RationID as ShowID, t_cost_Task_Engine.Name as sName ,t_cost_Task_Engine.Unit , t_cost_Task_Engine.Amount,t_cost_Task_Engine.TotalFare, t_cost_Task_Engine.ProjId,t_cost_Task_Engine.FileID ");
                        break;
                    // Any other team type returns false with nothing read.
                    default:
                        return false;

                }
                // The WHERE clause is appended straight after the table name, so the condition
                // text must begin with " where", as GetTCommand builds it.
                tCMD.Append(" from " + Sqlcmd);
                // A condition is built only when the caller left SqlCondition empty; the built
                // text is stored on WorkDity and used by later calls as it is.
                if (string.IsNullOrEmpty(WorkDity.SqlCondition))
                {
                    WorkDity.SqlCondition = GetTCommand(WorkDity);                    
                }
                if (string.IsNullOrEmpty(WorkDity.SqlCondition))
                {
                    return false;
                }
                cServeRecord aRecord = null;
                // For untidy group reads, only rows with supplyprix '0' are kept; the extra clause
                // is stored on WorkDity.SqlCondition itself, not only in this query.
                if (IsTidy == false && WorkDity.TeamType == tsIndexType.stGroup)
                {
                    WorkDity.SqlCondition = WorkDity.SqlCondition + " and supplyprix = '0'";
                }
                
                
               
                tCMD.Append(WorkDity.SqlCondition);
                DataSet Datas = base.GetSQLDataSet(tCMD.ToString(), false, false);
                if (Datas == null) { return false; }
                if (Datas.Tables == null)
                {
                    return false;
                }              
               
                String tTmp = "";
                

                aRecord = null;
                // Each row becomes one cServeRecord appended to ChildRecord; children already in
                // the list are kept, and the list is created with the first row.
                foreach (DataRow aRow in Datas.Tables[0].Rows)
                {
                    aRecord = new cServeRecord();
                   
                    // The PartID value serves as both ServeID and PartID of the record.
                    aRecord.ServeID = CTools.GetFieldString(aRow["PartID"]);
                    aRecord.PartID = CTools.GetFieldString(aRow["PartID"]);
                    aRecord.Name = CTools.GetFieldString(aRow["sName"]);
                    aRecord.Unit = CTools.GetFieldString(aRow["Unit"]);
                    aRecord.Amount = CTools.GetFieldDouble(aRow["Amount"]);
                    aRecord.UnitPrice = CTools.GetFieldDouble(aRow["TotalFare"]);
                    aRecord.PeriodID = CTools.GetFieldInt(aRow["ProjId"]);
                    aRecord.FileID = CTools.GetFieldInt(aRow["FileID"]);
                    aRecord.TeamType = WorkDity.TeamType;
                    // Group queries have no ShowID column, so those records take WorkDity.NewID as
                    // their ShowID.
                    if (Datas.Tables[0].Columns["ShowID"] == null)
                    {
                        aRecord.ShowID = WorkDity.NewID;
                    }
                    else
                    {
                        aRecord.ShowID = CTools.GetFieldString(aRow["ShowID"]);
                    }
                    switch (WorkDity.TeamType)
                    {
                        case tsIndexType.stResource:
                            // A resource's specification is appended to its name after a space,
                            // e.g. "Cement" with "P.O 42.5" becomes "Cement P.O 42.5"; an empty
                            // one leaves the name unchanged.
                            tTmp = CTools.GetFieldString(aRow["RStandard"]);
                            if (!string.IsNullOrEmpty(tTmp))
                            {
                                aRecord.Name = aRecord.Name + " " + tTmp;
                            }
                            break;
                        case tsIndexType.stGroup:
                            aRecord.IncNum = CTools.GetFieldInt(aRow["IncNum"]);
                            aRecord.TeamID = CTools.GetFieldInt(aRow["TeamID"]);
                            aRecord.SupplyPrix = CTools.GetFieldInt(aRow["supplyprix"]);
                            // A group row with supplyprix 0 and an IncNum of zero or less gets
                            // IncNum 1.
                            if (aRecord.SupplyPrix == 0 && aRecord.IncNum <= 0) { aRecord.IncNum = 1; }
                            aRecord.sTatu = CTools.GetFieldInt(aRow["statu"]);
                            break;
                        case tsIndexType.stTask:
                            aRecord.ParentID = CTools.GetFieldString(aRow["ParentID"]);
                            break;
                        default:
                            break;
                    }
                    // aDecimalt and TeamID are read whenever their columns exist; only the group
                    // query selects them, so for groups TeamID is set twice with the same value.
                    if (Datas.Tables[0].Columns["aDecimalt"] != null)
                    {
                        aRecord.aDecimalt = CTools.GetFieldInt(aRow["aDecimalt"]);
                    }
                    if (Datas.Tables[0].Columns["TeamID"] != null)
                    {
                        aRecord.TeamID = CTools.GetFieldInt(aRow["TeamID"]);
                    }
                    // Freshly loaded records are marked unchanged.
                    aRecord.IsChange = false;
                    if (WorkDity.ChildRecord == null)
                    {
                        WorkDity.ChildRecord = new List<cServeRecord>();
                    }
                    WorkDity.ChildRecord.Add(aRecord);
                }

                Datas.Clear();
                Datas.Dispose();
                return true;
            }
            catch
            {
                // Any exception returns false; records already appended to ChildRecord before the
                // failure stay there.
                return false;
            }
        }
        /// <summary>
        /// 获取BillData的所属单位工程和项目数据
        /// </summary>
        /// <param name="WorkDity"></param>
        public void GetBillsWithTaskServeTeam(cServeBranch WorkDity)
        {
            try
            {
                string tTmp = "";
                // The bill table name is resolved once and used for every child record.
                string sTableName = GetWebBillTableName();               
                DataSet BillDetialDataSet = null; 
                // A null ChildRecord throws inside the try, and the empty catch swallows it, so
                // nothing is added.
                foreach (cServeRecord aRecord in WorkDity.ChildRecord)
                {
                    // Each record gets its own query; a match already in the list skips only the
                    // current record.
                    tTmp = " SELECT " + sTableName + ".ID, " + sTableName + ".WName as Name, " + sTableName + ".Unit from " + sTableName + " where FileID = " + aRecord.FileID
                        + " and WBSID = '" + EscapeSqlText(aRecord.ParentID) + "' and ProjId = " + aRecord.PeriodID;
                    // The bill is looked up by the record's FileID, ParentID (as WBSID) and
                    // PeriodID (as ProjId); only the first returned row is read.
                    BillDetialDataSet = GetSQLDataSet(tTmp, false, false);
                    if (BillDetialDataSet != null)
                    {
                        if (WorkDity.GetBillsWithTask() != null)
                        {
                            // A bill whose ID is already a Key in the list is not added again, so
                            // a bill shared by several task records appears once.
                            if (WorkDity.GetBillsWithTask().Find(Item => Item.Key == BillDetialDataSet.Tables[0].Rows[0]["ID"].ToString()) != null)
                            {
                                continue;
                            }
                        }
                        // The cDept takes Name, Unit and ID (as Key) from the first row; an empty
                        // result throws there, which the empty catch swallows, ending the loop
                        // with the bills added so far.
                        cDept ADept = new cDept();                            
                        ADept.Name = BillDetialDataSet.Tables[0].Rows[0]["Name"].ToString();
                        ADept.Unit = BillDetialDataSet.Tables[0].Rows[0]["Unit"].ToString();
                        ADept.Key = BillDetialDataSet.Tables[0].Rows[0]["ID"].ToString();
                        if (WorkDity.GetBillsWithTask() == null)
                        {
                            WorkDity.SetBillsWithTask(new List<cDept>());
                        }
                        WorkDity.GetBillsWithTask().Add(ADept);                      
                    }
                }                
            }
            catch 
            {
                
               
            }
        }
        /// <summary>
        /// 根据共享单据提取SQL条件语句

        /// </summary>
        /// <param name="WorkDity"></param>
        /// <returns></returns>
        private string GetTCommand(cServeBranch WorkDity)
        {
            try
            {
                // The unit is normalised in place on WorkDity, e.g. "m3/(t)" becomes "m3||t": '/',
                // '(', ',' and ';' turn into '|', and ')' is removed.
                if (!string.IsNullOrEmpty(WorkDity.NewUnit))
                {
                    WorkDity.NewUnit = WorkDity.NewUnit.Replace("/", "|");
                    WorkDity.NewUnit = WorkDity.NewUnit.Replace("(", "|");
                    WorkDity.NewUnit = WorkDity.NewUnit.Replace(",", "|");
                    WorkDity.NewUnit = WorkDity.NewUnit.Replace(";", "|");
                    WorkDity.NewUnit = WorkDity.NewUnit.Replace(")", "");                   
                }
                System.Text.StringBuilder tCondition = new System.Text.StringBuilder();
               
                // A null NewUnit is left null here, so the name-only conditions below can apply.
                WorkDity.NewUnit = WorkDity.NewUnit == null ? null : WorkDity.NewUnit.Replace("㎡", "m2");
                // Each type picks the most specific filter it can: a code match when NewID is set,
                // else name LIKE plus unit when NewUnit is set, else name LIKE alone; a null
                // NewName becomes "" and so matches every name.
                switch (WorkDity.TeamType)
                {
                    case tsIndexType.stResource:
                       
                        if (!string.IsNullOrEmpty(WorkDity.NewID))
                        {
                            // The code branch also matches the unit, so an empty NewUnit makes it
                            // require Unit = ''.
                            tCondition.Append(" where t_cost_Data_Resource.Unit = '" + EscapeSqlText(WorkDity.NewUnit) + "' and t_cost_Data_Resource.MartPrice > 0 AND t_cost_Data_Resource.showid = '" + EscapeSqlText(WorkDity.NewID) + "'");
                        }
                        else if (!string.IsNullOrEmpty(WorkDity.NewUnit)) 
                        {
                            
                            tCondition.Append(" where t_cost_Data_Resource.MartPrice > 0 AND t_cost_Data_Resource.Name like '%" + EscapeSqlText(WorkDity.NewName) + "%' and t_cost_Data_Resource.Unit = '" + EscapeSqlText(WorkDity.NewUnit) + "'");
                            
                        }
                        else
                        {
                            tCondition.Append(" where t_cost_Data_Resource.MartPrice > 0 AND t_cost_Data_Resource.Name like '%" + EscapeSqlText(WorkDity.NewName) + "%'");
                        }
                        break;
                    case tsIndexType.stGroup:
                        string sTableName = this.GetWebBillTableName();
                        if (!string.IsNullOrEmpty(WorkDity.NewID))
                        {
                            // For groups the code branch matches the BOQ column, needs a positive
                            // TotalFare and leaves out statu '2'; the two name branches apply no
                            // price filter.
                            tCondition.Append(" where " + sTableName + ".TotalFare > 0  and " + sTableName + ".BOQ = '" + EscapeSqlText(WorkDity.NewID) + "' and " + sTableName + ".statu != '2'");
                        }
                        else if (!string.IsNullOrEmpty(WorkDity.NewUnit))
                        {
                            tCondition.Append(" where " + sTableName + ".wName like '%" + EscapeSqlText(WorkDity.NewName) + "%' and " + sTableName + ".Unit = '" + EscapeSqlText(WorkDity.NewUnit) + "'");
                        }
                        else
                        {
                            tCondition.Append(" where " + sTableName + ".wName like '%" + EscapeSqlText(WorkDity.NewName) + "%'");
                        }
                        break;
                    case tsIndexType.stTask:
                        if (!string.IsNullOrEmpty(WorkDity.NewID))
                        {
                            // For tasks every branch requires a positive TotalFare, and the code
                            // branch matches MeRationID together with the unit.
                            tCondition.Append(" where t_cost_Task_Engine.Unit = '" + EscapeSqlText(WorkDity.NewUnit) + "' and t_cost_Task_Engine.TotalFare > 0 AND t_cost_Task_Engine.MeRationID = '" + EscapeSqlText(WorkDity.NewID) + "'");
                        }
                        else if (!string.IsNullOrEmpty(WorkDity.NewUnit))
                        {
                            tCondition.Append(" where t_cost_Task_Engine.Unit = '" + EscapeSqlText(WorkDity.NewUnit) + "' and t_cost_Task_Engine.TotalFare > 0 AND t_cost_Task_Engine.Name like '%" + EscapeSqlText(WorkDity.NewName) + "%'");
                        }
                        else
                        {
                            tCondition.Append(" where t_cost_Task_Engine.Name like '%" + EscapeSqlText(WorkDity.NewName) + "%' and t_cost_Task_Engine.TotalFare > 0 ");
                        }
                        break;
                    default:
                        // Other team types give "", which ReadBudgetCloudData treats as a failed
                        // read.
                        return "";

                }
                return tCondition.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// 生成工作面的单据
        /// </summary>
        /// <param name="sTask"></param>
        /// <returns></returns>
        public cDept MateTaskBill(cTask sTask)
        {
            try
            {
                // A null task or a missing m_DBFloor gives null.
                if (sTask == null) { return null; }
                if (m_DBFloor == null) { return null; }
                int tBillCode;
                cBranch FctBranch;
                string FctSqlCMD = "";
                cDept NDept;
                List<cFormula> tmpFormulas;
                cFormula aDataItem;
                cResource CResource;
                // A bill filter is found only when the task has a ResGUID: the task's ration
                // database is loaded, a negative BranchID is resolved, and the "BillCode" branch's
                // iD, read as an int code, selects a branch whose Condition becomes the filter.
                // Any missing step leaves the filter "".
                if (!string.IsNullOrEmpty(sTask.ResGUID))
                {
                    m_DBFloor.GetTaskRationDB(sTask.iD, sTask.ResGUID);
                    if (m_DBFloor.CurrentDB != null)
                    {
                        if (sTask.BranchID < 0)
                        {
                            sTask.BranchID = m_DBFloor.CurrentDB.GetTaskBranchID(sTask.ResGUID, false);
                        }
                        cBranch tBranch = m_DBFloor.CurrentDB.GetSpeciallyBranch(sTask.BranchID, "BillCode");
                        if (tBranch != null)
                        {
                            tBillCode = CTools.GetFieldInt(tBranch.iD);
                            FctBranch = GetAppointBranch(tBillCode);
                            if (FctBranch != null)
                            {
                                FctSqlCMD = FctBranch.Condition;
                            }
                        }
                    }
                }
                // With no matching bill, a new cDept is built from the task's name, code and unit;
                // TaskStyle 1 gives TaskType 60, 2 gives 66 and any other value 50.
                NDept = GetAppropriateBill(sTask, FctSqlCMD);
                if (NDept == null)
                {
                    NDept = new cDept();                   
                    NDept.Name = sTask.Name;
                    NDept.Code = sTask.Code;
                    NDept.Unit = sTask.Unit;
                   switch (sTask.TaskStyle)
                   {
                       case 1:
                            NDept.TaskType = 60;
                        break;
                       case 2:
                           NDept.TaskType = 66;
                        break;
                       default:
                        NDept.TaskType = 50;
                       break;
                   }

                }
                else
                {
                    // The search text starts with the task name; for each related task whose
                    // resource is a condition, "," plus that resource's name and formula is
                    // appended.
                    StringBuilder RetSql = new StringBuilder(sTask.Name);
                    CResource = null;
                    if (sTask.ReTaskUID != null )
                    {
                        //增加条件语句
                        foreach (cReTask aRTask in sTask.ReTaskUID)
                        {
                            CResource = m_DBFloor.GetResouce(aRTask.RefTaskID);
                            if (CResource != null && CResource.IsCondition())
                            {
                                RetSql.Append("," + CResource.Name + CResource.Formula);
                            }
                        }
                        
                    }
                    // The bill's ID is cleared before the search, and a found record replaces the
                    // bill's name.
                    NDept.ID = "";
                    cServeRecord ServeRecord = SearchTask(NDept, RetSql.ToString());
                    if (ServeRecord != null)
                    {
                        NDept.Name = ServeRecord.Name;
                    }
                }
                // A fixed bill whose unit text is "项" keeps its quantity at 1, and the task's
                // formulas are left on the task in that case.
                if (NDept.IsFixed && NDept.UnitText == "项")
                {
                    NDept.Quantity = 1;//无计价依据的工程项项目和条件项目汇总量为固定值1
                    NDept.Expression = "1";
                }
                else
                {
                    // Quantity is the task quantity times TeamFactor, rounded to the bill's
                    // decimals with midpoints away from zero; e.g. 1.25 × 1 at one decimal gives
                    // 1.3, not 1.2.
                    NDept.Quantity = Math.Round(sTask.Quantity * sTask.TeamFactor, NDept.Decimals, MidpointRounding.AwayFromZero);
                    NDept.Expression = NDept.Quantity.ToString();
                    tmpFormulas = sTask.GetFormulaS(null, false);//清理formula数据
                    if (tmpFormulas != null)
                    {
                        // Each formula's data is added to the bill with the bill's GUID cleared
                        // before every add; the task's formulas are then set to null.
                        foreach (cFormula ID in tmpFormulas)
                        {
                            aDataItem = ID.GetData(true);
                            NDept.GUID = "";
                            NDept.AddFormula(aDataItem, "");
                        }
                    }
                    sTask.SetFormulaS(null, null);//成功后把数据拿走
                }
                
                return NDept;               
            }
            catch
            {
                // Any exception returns null, so callers cannot tell a failure from a null task.
                return null;
            }
        }
        /// <summary>
        /// 获得计价规则
        /// </summary>
        /// <param name="BranchKey"></param>
        /// <returns></returns>
        private string GetComputeNumeric(string BranchKey)
        {
            try
            {
                // An empty key, a one-character key or no child branches returns "".
                if (string.IsNullOrEmpty(BranchKey))
                {
                    return "";
                }
                if (BranchKey.Length < 2)
                {
                    return "";
                }
                if (this.ChildBranchs == null)
                {
                    return "";
                }
                int j = 0;              
                int i = 0;
                string Ckey = "";
                cBranch FCt = null;
                // Substrings are tried longest first, down to a length of 3, and left to right
                // within each length; e.g. "ABCD" tries "ABCD", then "ABC", then "BCD". A
                // two-character key runs no loop and returns "".
                for (i = BranchKey.Length; i > 2; i--)
                {
                    
                    for (j = 0; j + i <= BranchKey.Length; j++)
                    {
                        // At full length the whole key is used once, because only j = 0 fits the
                        // loop bound.
                        if (i == BranchKey.Length)
                        {
                            Ckey = BranchKey;
                        }
                        else
                        {
                            Ckey = BranchKey.Substring(j, i);
                        }
                        FCt = GetAppointBranch(Ckey);
                        if (FCt != null)
                        {
                            break;
                        }
                    }
                    if (FCt != null)
                    {
                        break;
                    }
                }
                // The first branch found supplies its ConvertOrigin as text; no match gives "".
                if (FCt == null)
                {
                    return "";
                }
                return FCt.ConvertOrigin.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlText(string value)
        {
            // Single quotes are doubled so text stays inside a quoted SQL literal, e.g. 5'x
            // becomes 5''x; null becomes "".
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
