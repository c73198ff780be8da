/*
 * Builds and refreshes cTask objects from rows of the RationItem table, whose name carries the
 * sWebpRefix prefix. RationToTask fills a task from one row: it resets quantities, copies names
 * and rounded fares, trims the BranchWork text and can recompute resources or fares through
 * CalculateDept. RenewTask rereads only the classification and adjustment columns. Both pass the
 * Remark4 text to AnalyzeRemark4, which splits it on ';' into positional segments that set the
 * amount, fare code string and edit state. The other methods walk the branch chain upward, look up
 * a ration's Parent section, and load or save the AutoAdjust rows kept in mSysTaskAdjusts; several
 * of them close the database connection in a finally block unless ConnType is "MDB".
 */
using System;
using System.Collections.Generic;
using cJKBasicDB;
using cJkBasicObject;
using cJKTools;
using System.Data;
using cJKBasicTableMould;
using cJKBasicKey;
using System.Windows.Forms;
using cJKBasicPart;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;





namespace evroLio
{
    public partial class cDataTable : cDBBase
    {
        /// <summary>
        /// 输入表达式转换基本造价信息
        /// </summary>
        /// <param name="sRationID">人材机或基价表的他id</param>
        /// <param name="aTask">要保存基本造价信息</param>
        /// <param name="uPoise">返回基本造价信息时，数量值重新计算方式（0，不重算，1，重算工料机消耗量，2，重算费用，）</param>
        public cTask RationToTask(string sRationID, cTask aTask, int uPoise)
        {
            try
            {
                // With no connection string nothing can be read, so the caller's task comes back
                // unchanged, and it may be null.
                if (MconnString == null)
                    return aTask;
                // When no id is passed, the task's own ID is used, and its RatID is used only when
                // that ID is empty.
                if (string.IsNullOrEmpty(sRationID ))
                {
                    sRationID = string.IsNullOrEmpty(aTask.GetID()) ? aTask.GetRatID() : aTask.GetID();
                }
                // Returns null rather than the task, so callers can tell "no id" apart from the
                // missing-connection case above.
                if (string.IsNullOrEmpty(sRationID))
                    return null;
                // The comparison ignores case, so "mdb" and "MDB" both select the MDB path of
                // GetSQLDataSet.
                bool bMDB = string.Compare(ConnType, "MDB", true) == 0;
                // Each single quote in the id is doubled, so an id such as O'1 is written into the
                // SQL literal as 'O''1'.
                string sSql = "select * from " + sWebpRefix + "RationItem where id = '" + sRationID.Replace("'", "''") + "'";
                DataSet ds = GetSQLDataSet(sSql, bMDB); 
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                    return null;
 
                // Only the first matching row is read.
                var nodeList = ds.Tables[0].Rows[0] ;
                if (nodeList == null)
                    return null;
                if (aTask == null)
                    aTask = new cTask();
                // The quantities are reset to 1, and ReTask is reset to an empty list, before the
                // row is read. Values left from an earlier use of the same task object therefore
                // do not carry into the new ration.
                aTask.SetTaskCode("");
                aTask.SetAmount(1);
                aTask.SetBaseQuantity(1);
                aTask.SetCalculateQuantity(1);
                aTask.SetWorkQuantity(1);
                aTask.SetSetQuantity(1);
                aTask.SetReTask(new List<cReTask>());
                aTask.SetBillState(0);
                aTask.SetEditAmount(true);
                aTask.SetSysCode(this.Code);

                // A full-width hyphen "－" in the id is replaced by the ASCII "-", so "1－23"
                // becomes "1-23". GetTaskBranchID later splits ids on the ASCII hyphen.
                string sLocation = CTools.GetFieldString(nodeList["id"]);
                if (!string.IsNullOrEmpty(sLocation))
                {
                    sLocation = sLocation.Replace("－", "-"); 
                }
                aTask.SetID(sLocation);
                aTask.SetName(CTools.GetFieldString(nodeList["Name"])); 
                aTask.SetUnit(CTools.GetFieldString(nodeList["Unit"]));
                // RatID mirrors the normalized ID, so later lookups through either getter find the
                // same row.
                aTask.SetRatID(aTask.GetID());
                aTask.SetSType(CTools.GetFieldInt(nodeList["SType"]));
                // Remark3, Remark4, Remark5 and Remark7 feed FareSType, FareSTable, FareSCode and
                // BranchWork. FareSTable is parsed further by AnalyzeRemark4 below.
                aTask.SetFareSType(CTools.GetFieldString(nodeList["Remark3"]));
                aTask.SetFareSTable(CTools.GetFieldString(nodeList["Remark4"]));
                aTask.SetFareSCode(CTools.GetFieldString(nodeList["Remark5"]));
                aTask.SetBranchWork(CTools.GetFieldString(nodeList["Remark7"]));
                aTask.SetParent(CTools.GetFieldInt(nodeList["Parent"]));
                // Each fare column is rounded to two decimals with midpoints going away from zero,
                // so 2.125 becomes 2.13. Note that MaFare is stored through SetOrderReMark.
                aTask.SetOrderFareF(Math.Round(CTools.GetFieldDouble(nodeList["OtherFare"]), 2, MidpointRounding.AwayFromZero));
                aTask.SetOrderFareJ( Math.Round(CTools.GetFieldDouble(nodeList["ConsuFare"]), 2, MidpointRounding.AwayFromZero));
                aTask.SetOrderFareR(Math.Round(CTools.GetFieldDouble(nodeList["WkFare"]), 2, MidpointRounding.AwayFromZero));
                aTask.SetOrderFareC(Math.Round(CTools.GetFieldDouble(nodeList["StFare"]), 2, MidpointRounding.AwayFromZero));
                aTask.SetOrderReMark(Math.Round(CTools.GetFieldDouble(nodeList["MaFare"]), 2, MidpointRounding.AwayFromZero));
                aTask.SetFareValue(Math.Round(CTools.GetFieldDouble(nodeList["fare"]), 2, MidpointRounding.AwayFromZero));
                // When m_DataEncrypt is 1 or 3, the value returned by GetFullName is decrypted
                // with OpenKeyCode and stored back as the name.
                if (m_DataEncrypt == 1 || m_DataEncrypt == 3)
                {
                    aTask.SetName(cEncryption.Decrypt(aTask.GetFullName(), OpenKeyCode));
                }
                // The number of decimal digits comes from the current project and depends on the
                // unit text.
                if (NowProject != null)
                    aTask.SetDigital(NowProject.GetDigitalNumber(aTask.GetUnit()));

                // For the unit "项", the quantity is forced to 1 and the fare code string to "1".
                if (aTask.GetUnit() == "项")
                {
                    aTask.SetQuantity(1);
                    aTask.SetStrFareSCode("1");
                }
                // The trimming runs only when "H=" is found after position 0. If a ';' follows it,
                // only the text after that ';' is kept, so "ab H=3;xyz" becomes "xyz". Otherwise
                // the text is kept from one character before "H=", so "abH=3" becomes "bH=3".
                int iPos = aTask.GetBranchWork().IndexOf("H=");
                int iMPos = 0;
                if (iPos > 0)
                {
                    iMPos = aTask.GetBranchWork().IndexOf(";", iPos);
                    if (iMPos > 0)
                    {
                        aTask.SetBranchWork(aTask.GetBranchWork().Substring(iMPos + 1));
                    }
                    else
                    {
                        aTask.SetBranchWork(aTask.GetBranchWork().Substring(iPos -1)); 
                    }
                      
                }
                // This call overwrites FareSTable with its first ';' segment and sets the amount,
                // fare code string and edit state from the other segments.
                if (!string.IsNullOrEmpty(aTask.GetFareSTable()))
                {
                    AnalyzeRemark4(aTask,false); 
                }

                // UnitNumber holds the value that CTools.GetNumberValue takes from the unit text,
                // with default 0, truncated to an int.
                aTask.SetUnitNumber((int)CTools.GetNumberValue(aTask.GetUnit(), 0));
                aTask.SetShiftState(10);
                aTask.SetCalculateState(10); 

                // A request for fare recalculation (2) drops to 1 when the task has no children.
                // In that case the children are loaded and consumption is recomputed instead.
                if (uPoise > 0)
                {
                    if (aTask.GetReTask() == null)
                        uPoise = 1;
                    else if (aTask.GetReTask().Count == 0)
                        uPoise = 1 ;
                    // Without m_DBFloor no recalculation happens at all, and the task is returned
                    // with the values read from the row.
                    if (m_DBFloor != null)
                    {
                        if (uPoise == 1)
                        {
                            // GetPathResuceDB("") and GetTaskRechild run before CalculateTaskResu,
                            // so the children attached to aTask are in place when its resources
                            // are computed.
                            m_DBFloor.GetPathResuceDB("");
                            
                            GetTaskRechild(aTask.GetID(), null, aTask);
                            
                            CalculateDept gCalculateDept = new CalculateDept();
                            gCalculateDept.NowFloor = m_DBFloor;
                            gCalculateDept.CalculateTaskResu(aTask, true, true);
                        }
                        else
                        {
                            // With existing children, the list is passed to SetReTaskChildRation
                            // and then only the fares are recalculated.
                            SetReTaskChildRation(aTask.GetReTask());
                            CalculateDept gCalculateDept = new CalculateDept();
                            gCalculateDept.NowFloor = m_DBFloor;
                            gCalculateDept.CalculateTaskFare(aTask);  
                        }
                    }   
                }
                return aTask;
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                // The finally block also runs on every early return above, so the connection is
                // closed on each exit unless ConnType is "MDB".
                if (string.Compare(ConnType, "MDB", true) != 0)
                    DoCloseDbConnection();
            }
        }

        /// <summary>
        /// 重编查询工作内容，
        /// </summary>
        /// <param name="aTask"></param> 
        public void RenewTask(cTask aTask)
        {
            // Unlike RationToTask, this leaves the name, unit, quantities and fares alone and
            // needs m_DBFloor. It takes the id only from the task itself.
            try
            {
                if (m_DBFloor == null)
                    return;
                if (aTask == null)
                    return;
                string sRationID = string.IsNullOrEmpty(aTask.GetID()) ? aTask.GetRatID() : aTask.GetID();
                if (string.IsNullOrEmpty(sRationID))
                    return;
                bool bMDB = string.Compare(ConnType, "MDB", true) == 0;
                // Only the columns needed for the refresh are selected. FareSType is taken from
                // Remark3, not from the FareSType column, to match RationToTask.
                string sSql = "select Parent,SType,FareSType,Remark3,Remark4,Remark5,Remark7 from " + sWebpRefix + "RationItem where id = '" + sRationID.Replace("'", "''") + "'";
                DataSet ds = GetSQLDataSet(sSql, bMDB);
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                    return;

                var nodeList = ds.Tables[0].Rows[0];
                if (nodeList == null)
                    return;

                aTask.SetSType(CTools.GetFieldInt(nodeList["SType"]));
                aTask.SetFareSType(CTools.GetFieldString(nodeList["Remark3"]));
                aTask.SetFareSTable(CTools.GetFieldString(nodeList["Remark4"]));
                aTask.SetFareSCode(CTools.GetFieldString(nodeList["Remark5"]));
                aTask.SetBranchWork(CTools.GetFieldString(nodeList["Remark7"]));
                aTask.SetParent(CTools.GetFieldInt(nodeList["Parent"]));
                aTask.SetSysCode(this.Code);

                // Same "H=" trimming as in RationToTask: keep the text after the ';' that follows
                // "H=", or keep it from one character before "H=".
                int iPos = aTask.GetBranchWork().IndexOf("H=");
                int iMPos = 0;
                if (iPos > 0)
                {
                    iMPos = aTask.GetBranchWork().IndexOf(";", iPos);
                    if (iMPos > 0)
                    {
                        aTask.SetBranchWork(aTask.GetBranchWork().Substring(iMPos + 1));
                    }
                    else
                    {
                        aTask.SetBranchWork(aTask.GetBranchWork().Substring(iPos - 1));
                    }

                }
                // The Remark4 parse also runs here, so a refreshed task gets its adjustment state
                // rebuilt from the current row.
                if (!string.IsNullOrEmpty(aTask.GetFareSTable()))
                {
                    AnalyzeRemark4(aTask, false);
                }
                aTask.SetShiftState(10);
                aTask.SetCalculateState(10);
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                if (string.Compare(ConnType, "MDB", true) != 0)
                    DoCloseDbConnection();
            }
        }

   
        /// <summary>
        /// The R, C and J totals are recorded, rounded to two decimals, before CalculateTaskResu
        /// runs. Each drop of at least 0.01 is then added back through AutoPlusRes under "R*", "C*"
        /// or "J*" with kind 7. For example, if R goes from 120.50 to 118.30, then 2.20 is added as
        /// "R*".
        /// </summary>
        private void CalculateAutoRedudeRes(cTask pTask)
        {
            try
            {
                if (m_DBFloor == null)
                    return;
                if (gCalculateResource == null)
                    return;
                if (pTask == null)
                    return;
                // Tasks that already carry an auxiliary adjusting sub-item are skipped, so no
                // compensation is added on top of that adjustment.
                if (pTask.HabeAutoAdjustState(false))//是否有辅助调整定额子目
                    return; 
             
                double fRResu0, fCResu0, fJResu0, fResu1;
                fRResu0 = Math.Round(pTask.GetRResu(), 2, MidpointRounding.AwayFromZero);
                fCResu0 = Math.Round(pTask.GetCResu(), 2, MidpointRounding.AwayFromZero);
                fJResu0 = Math.Round(pTask.GetJResu(), 2, MidpointRounding.AwayFromZero);

                CalculateDept gCalculateDept = new CalculateDept();
                gCalculateDept.NowFloor = m_DBFloor;
                gCalculateDept.CalculateTaskResu(pTask, true, true);   

                fResu1 = Math.Round(fRResu0 - pTask.GetRResu(), 2, MidpointRounding.AwayFromZero);
                if (Math.Abs(fResu1) >= 0.01)
                {
                    gCalculateResource.AutoPlusRes(pTask, "R*", fResu1, 7, "", false); 
                }

                fResu1 = Math.Round(fCResu0 - pTask.GetCResu(), 2, MidpointRounding.AwayFromZero);
                if (Math.Abs(fResu1) >= 0.01)
                {
                    gCalculateResource.AutoPlusRes(pTask, "C*", fResu1, 7, "", false);
                }

                fResu1 = Math.Round(fJResu0 - pTask.GetJResu(), 2, MidpointRounding.AwayFromZero);
                if (Math.Abs(fResu1) >= 0.01)
                {
                    gCalculateResource.AutoPlusRes(pTask, "J*", fResu1, 7, "", false);
                }
            }
            catch (Exception E)
            {
                throw E;
            }
        }
      
       
        /// <summary>
        /// 解析任务调整信息Remark4，
        /// </summary>
        ///<param name="aTask">任务对象</param> 
        ///<param name="OnlySC">只返回自动调整信息</param>
        /// <returns>是否解析正确</returns>
        public bool AnalyzeRemark4(cTask aTask,bool OnlySC)
        {
            // Segments of FareSTable are handled by position: 0 description, 1 auxiliary
            // adjustment, 2 base ratios, 3 expression, 4 description text, 5 sub-item number, 6
            // formula code. Any segment after 6 is ignored. The local i collects an edit state
            // that is stored with SetEditAmount at the end. A later segment can overwrite it:
            // segment 6 wins over segments 1 and 2.
            try
            {
                if (m_DBFloor == null)
                    return false;
                string HtmlAll = "";
                double fSRo, fSQdj, fSCQdj;
                fSRo = 0;
                fSQdj = 0;
                fSCQdj = 0;
                int i, k;
                i = 0;
                string sStr = "";
                string sSubNo = "";
                string sCQd = "";
                int iCQd = 0; 
                string  sCls = aTask.GetFareSTable();
                if (string.IsNullOrEmpty(sCls))
                    return false;
                string[] aFt = sCls.Split(';');
                for (k = 0; k < aFt.Length; k++)
                {
                    switch (k) 
                    {
                        case 0://调整说明
                            // When OnlySC is set, FareSTable keeps its full text and only the
                            // automatic-adjustment segments are applied.
                            if (OnlySC)
                                continue;
                            aTask.SetFareSTable(aFt[k]);
                            break;
                        case 1://辅助调整
                            sStr = aFt[k];
                            // Segment 1 needs a '%' after its first character, otherwise it is
                            // skipped. A leading '@' stores the rest plus ";;;;1", so "@5%" gives
                            // "5%;;;;1", with amount 100 and i set to 1.
                            int iP = sStr.IndexOf("%");
                            if (iP <= 0)
                                continue;
                            if (sStr.Substring(0, 1) == "@")
                            {
                                i = 1;
                                aTask.SetAmount(100.0);
                                aTask.SetStrFareSCode(sStr.Substring(1) + ";;;;1");
                                aTask.SetQuantity(1);
                                continue;
                            }
                            // Digits after the '%' choose the fare base code, and 15 is the
                            // default when nothing follows. "8%16" gives code 16, "DECLF+DEJXF",
                            // and amount GetPerCent("8"), which is 8 because that text has no '%'.
                            if(sStr.Length > iP + 1)
                            {
                                sCQd = sStr.Substring(iP + 1);
                                iCQd = CTools.GetFieldInt(sCQd);
                            }
                            else
                            {
                                iCQd =15;
                            }
                            aTask.SetAmount(GetPerCent(sStr.Substring(0, iP)));
                            aTask.SetQuantity(1);
                            if (aTask.GetReTask() == null)
                                aTask.SetReTask(new List<cReTask>());
                            // i becomes 2 only when the task has no children yet.
                            if (aTask.GetReTask().Count == 0)
                                i = 2;
                            // Codes 22, 24, 25 and any code not listed fall into default and clear
                            // the fare code string. The place of default among the cases has no
                            // effect on matching.
                            switch (iCQd)
                            {
                                    
                                case 11:
                                case 12:
                                    aTask.SetStrFareSCode("DECLF");
                                    break;
                                case 13:
                                    aTask.SetStrFareSCode("DERCJ");
                                    break;
                                case 14:
                                    aTask.SetStrFareSCode("DEJXF");
                                    break;
                                case 15:
                                    aTask.SetStrFareSCode("DERGF"); 
                                    break;
                                case 16:
                                    aTask.SetStrFareSCode("DECLF+DEJXF"); 
                                    break;
                                case 17:
                                    aTask.SetStrFareSCode("DERGF+DECLF");
                                    break;
                                case 18:
                                    aTask.SetStrFareSCode("DERGF+DEJXF");
                                    break;
                                case 19:
                                    aTask.SetStrFareSCode("ZHGR");
                                    break;
                                case 20:
                                    aTask.SetStrFareSCode("ZCSB");
                                    break;
                                case 21:
                                    aTask.SetStrFareSCode("FBFX");
                                    break; 
                                case 23:
                                    aTask.SetStrFareSCode("DERCJ+ZCSB");
                                    break;
                                default:
                                    aTask.SetStrFareSCode("");
                                    break;
                                case 26:
                                    aTask.SetStrFareSCode("DECLF+DEJXF+ZCSB");
                                    break;
                                case 27:
                                    aTask.SetStrFareSCode("DERGF+DECLF+ZCSB");
                                    break;
                            }
                            // A non-empty calculate quantity replaces the code chosen above with
                            // "@" plus that quantity.
                            if (!string.IsNullOrEmpty(aTask.GetCalculateQuantity()))
                                aTask.SetStrFareSCode("@" + aTask.GetCalculateQuantity());
                            break;
                        case 2://调整基数及系数
                            // An empty segment or ",," sets i to 3 only if no earlier segment set
                            // it. Both tests are always evaluated, because the operator is the
                            // non-short-circuit '|'.
                            if (aFt[k] == "" | aFt[k] == ",,")
                            {
                                if (i == 0)
                                    i = 3;
                                continue;
                            }
                            i = 2;
                            // The child list is cleared whenever segment 2 holds ratios, even when
                            // the ratios are then skipped.
                            aTask.SetReTask(new List<cReTask>());
                            if (aTask.GetEditAmount() == 0)
                                continue;
                            // Only parts 0 and 2 are read, and the middle ratio is derived as 1
                            // minus the other two. "30%,,20%" gives 0.3, 0.5 and 0.2. If the two
                            // parts add up to zero or less, the middle ratio stays 0.
                            string[] aFtk = aFt[k].Split(',');
                            for (var j = 0; j < aFtk.Length; j++)
                            {
                                switch (j)
                                {
                                    case 0:
                                        fSRo = GetPerCent(aFtk[0]);
                                        break;
                                    case 2:
                                        fSCQdj = GetPerCent(aFtk[2]);
                                        break;
                                }
                            }
                            if (fSRo + fSCQdj <= 0)
                                continue;
                            fSQdj = 1 - fSRo - fSCQdj;
                            break;
                        case 3://特殊文件内容
                            aTask.SetExpression(aFt[k]);
                            break;
                        case 4://说明用相关内容计算
                            HtmlAll=aFt[k];
                            break;
                        case 5://子目序号
                            sSubNo = aFt[k];
                            break;
                        case 6://公式
                            string sFt = aFt[k];
                            // Formula codes "1" to "8" map to states 4 to 11, "12" maps to 12 and
                            // "R" maps to 2. Any other text keeps the current i.
                            switch (sFt)
                            {
                                case "1":
                                    i = 4;
                                    break;
                                case "2":
                                    i = 5;
                                    break;
                                case "3":
                                    i = 6;
                                    break;
                                case "4":
                                    i = 7;
                                    break;
                                case "5":
                                    i = 8;
                                    break;
                                case "6":
                                    i = 9;
                                    break;
                                case "7":
                                    i = 10 ;
                                    break;
                                case "8":
                                    i = 11 ;
                                    break;
                                case "12":
                                    i = 12;
                                    break;
                                case "R":
                                    i = 2;
                                    break;
                            }
                            break;
                    }
                }

                // With no ';' in the text, only the description step can have run, so quantity and
                // edit state are left as they were.
                if (aFt.Length <= 1)
                    return true;

                aTask.SetQuantity(1.0);
                aTask.SetEditAmount(i); 
                // The ratios are scaled to percentages, so 0.5 becomes 50. They are packed as
                // quantity;R;middle;C;edit state into the fare code string, and the expression
                // becomes unit text;sub-item number;description text.
                if (aTask.HabeAutoAdjustState(false))
                {
                    fSRo = fSRo * 100;
                    fSQdj = fSQdj * 100;
                    fSCQdj = fSCQdj * 100;
                    aTask.SetStrFareSCode(aTask.GetCalculateQuantity() + ";" + fSRo.ToString() + ";" + fSQdj.ToString() + ";" + fSCQdj.ToString() + ";" + aTask.GetEditAmount().ToString());
                    aTask.SetExpression(aTask.GetUnitTxet() + ";" + sSubNo + ";" + HtmlAll);                   
                }
                else
                {
                    aTask.SetStrFareSCode("1");
                }
                // A non-empty RemarkH overrides the fare code string. When a calculate quantity
                // exists, the amount becomes 100. If RemarkH also has a ';' after its first
                // character and the task has no children, three resources CR, CC and CJ of kind 10
                // are added, using the percentage values scaled above.
                if(aTask.HabeAutoAdjustState(false) & !string.IsNullOrEmpty(aTask.GetRemarkH()))
                {
                    aTask.SetStrFareSCode(aTask.GetRemarkH());
                    if (!string.IsNullOrEmpty(aTask.GetCalculateQuantity()))  //是否有辅助调整定额子目，
                    {
                        aTask.SetAmount(100);
                        if (aTask.GetRemarkH().IndexOf(";") > 0)
                        {
                            if (aTask.GetReTask() == null)
                                aTask.SetReTask(new List<cReTask>());
                            if (aTask.GetReTask().Count == 0 && gCalculateResource != null)
                            {
                                gCalculateResource.AutoPlusRes(aTask, "CR", fSRo, 10, "", false);
                                gCalculateResource.AutoPlusRes(aTask, "CC", fSQdj, 10, "", false);
                                gCalculateResource.AutoPlusRes(aTask, "CJ", fSCQdj, 10, "", false);
                            }
                        }
                        aTask.SetFareSType("");
                    }
                }    
                return true;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        ///系数转换百分比数
        /// </summary>
        /// <param name="sStrf">系数</param>
        /// <returns>百分比数</returns> 
        private double GetPerCent(string sStrf)
        {
            // Text with a '%' after its first character is divided by 100, so "25%" gives 0.25.
            // Any other text is read as a plain number, so "0.25" gives 0.25 and "25" gives 25.
            // Empty text and any exception give 0.
            try
            {
                if (string.IsNullOrEmpty(sStrf))
                    return 0;
                int i = sStrf.IndexOf("%");
                if(i> 0)
                    return CTools.GetFieldDouble(sStrf.Substring(0, i)) / 100;
                return  CTools.GetFieldDouble(sStrf);
            }
            catch
            {
                return 0; 
            }
        }

        /// <summary>
        /// 动态加载主材
        /// </summary>
        /// <param name="pTask"></param> 
        /// <returns></returns>
        private int SetTaskChildRation(cTask pTask)
        {
            // Returns 0 on every path and leaves pTask unchanged.
            try
            {
                         
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        #region 章节相关，
        /// <summary>
        /// 获取指定专业
        /// </summary>
        /// <param name="iBranchID">起始章节id</param>
        /// <param name="sField">在那个属性值中查找</param>
        /// <returns>返回专业属性值节点</returns>
        public cBranch GetSpeciallyBranch(int iBranchID, string sField)
        {
            // Starting at iBranchID, the search climbs through GetFatherID until a branch has the
            // requested value set. For "exponentid" that means an ExponentID above 0. For
            // "billcode" or "relecatalog" it means a non-empty Relecatalog. For "bspecialty" it
            // means a non-empty Bspecialty. Any other field name returns the starting branch.
            try
            {
                if (iBranchID <= 0)
                    return null;
                // The catalog is read first when no branch table is loaded for vTabType, so
                // ChildBranchs is filled before the walk.
                if (!HabeTableBranch(vTabType))
                    ReadCalalog();
                if (ChildBranchs == null)
                    return null;
                cBranch appointBranch = GetAppointBranch(iBranchID);       
                while (appointBranch != null)
                {
                    switch (sField.ToLower() )
                    {
                        case "exponentid" :
                            if (appointBranch.GetExponentID() > 0)
                                return appointBranch;  
                            break;
                        case "billcode":
                        case "relecatalog":
                            if (!string.IsNullOrEmpty(appointBranch.GetRelecatalog()))
                                return appointBranch;  
                            break;
                        case "bspecialty":
                            if (!string.IsNullOrEmpty(appointBranch.GetBspecialty()))
                                return appointBranch;  
                            break;
                        default:
                            return appointBranch;
                    }
                    appointBranch = GetAppointBranch(appointBranch.GetFatherID()); 
                }
                // This is reached only after the chain ends with a null branch, so it returns
                // null. A null sField throws in ToLower, and the catch also yields null.
                return appointBranch; 
            }
            catch
            {
                return null;
            }
        }
        #endregion
    
        /// <summary>
        /// 基本造价信息子目所属章节专业c
        /// </summary>
        /// <param name="sFactID"></param>
        /// <param name="bExponent"></param> 
        /// <returns>返回子目所属章节专业c</returns>
        public int GetTaskBranchID(string sFactID, bool bExponent)
        {
            // When bExponent is set, the key is the id text before the first '-', so "3-15"
            // becomes "3". list_5 is searched for a record whose GetRecordCode equals that key,
            // and its RecordName is returned as an int.
            try
            {
                if(string.IsNullOrEmpty(sFactID))
                    return 0;
                string krr = sFactID;
                if (bExponent)
                {
                    int iMPos = sFactID.IndexOf("-");
                    if (iMPos > 0)
                    {
                        krr =  sFactID.Substring(0, iMPos);  
                    }
                    if (list_5 != null)
                    {
                        var node1 = list_5.Find(
                            delegate(cRecord p)
                            {
                                return p.GetRecordCode() == krr;
                            }
                        );
                        if (node1 != null)
                            return System.Convert.ToInt32(node1.GetRecordName());
                    }
                  
                }
                // Otherwise the Parent column is read for the full id. With bExponent, a record
                // holding the id, the key through SetCode and the parent as its name is added to
                // list_5.
                object obj = GetExecuteObj("select Parent from " + sWebpRefix + "RationItem where id = '" + sFactID.Replace("'", "''")  + "'", false );
                if (obj != null)
                {
                    if (bExponent)
                    {
                        cRecord node = new cRecord();
                        node.SetID(sFactID);
                        node.SetCode(krr);
                        node.SetRecordName(obj.ToString());
                        if (list_5 == null)
                            list_5 = new List<cRecord>();
                        list_5.Add(node);
                    }
                    int iSecID = System.Convert.ToInt32(obj);  
                    if (m_DBFloor != null)
                    {
                        // Every task in m_DBFloor.fTasks with this id gets the parent written
                        // back, but only when the parent is above 0.
                        if (iSecID > 0 && m_DBFloor.fTasks != null)
                        {
                            IEnumerable<cTask> query = from task in m_DBFloor.fTasks.Values
                                                             where task.GetID() == sFactID
                                                             select task;
                            foreach (var task in query)
                            {
                                task.SetParent(iSecID);
                            } 
                        }
                    }
                    return iSecID;
                }
                return 0;

            }
            catch
            {
                // Any failure, including a Parent value that cannot be converted to an int, yields
                // 0, the same result as "not found".
                return 0;
            }
        }

        /// <summary>
        /// 获取自动调整
        /// </summary>
        /// <param name="AdjustID"></param>
        /// <returns></returns>
        public cAutoAdjust GetAutoAdjust(string AdjustID)
        {
            try
            {
                cAutoAdjust gAutoAdjust = null;
                // The whole AutoAdjust table is loaded once into mSysTaskAdjusts. Each entry gets
                // AdjustSort 7 and SaveState 0, so SaveAutoAdjustDB skips it until it is edited.
                // The list is created before the query, so a failed load leaves an empty list that
                // later calls do not reload.
                if (mSysTaskAdjusts == null)
                {
                    mSysTaskAdjusts = new List<cAutoAdjust>();
                    bool bMdb = string.Compare(ConnType, "MDB", true) == 0;
                    DataSet ds = GetSQLDataSet("select * from " + sWebpRefix + "AutoAdjust", bMdb);
                    if (ds == null)
                        return null;
                    foreach (DataRow rs in ds.Tables[0].Rows)
                    {
                        gAutoAdjust = new cAutoAdjust();
                        gAutoAdjust.AdjustSort = 7;
                        gAutoAdjust.AdjustID = CTools.GetFieldInt(rs["ID"]);
                        gAutoAdjust.Prompt = CTools.GetFieldString(rs["Prompt"]);
                        gAutoAdjust.Content = CTools.GetFieldString(rs["Content"]);
                        gAutoAdjust.Prima = CTools.GetFieldString(rs["Prima"]);
                        gAutoAdjust.SaveState = 0;
                        mSysTaskAdjusts.Add(gAutoAdjust);
                    }
                }
                if (!string.IsNullOrEmpty(AdjustID))
                {
                    // The id text must be numeric: Convert.ToInt32 throws on anything else, and
                    // the catch rethrows. Find returns the first entry with that id, or null.
                    int iAdjustID = System.Convert.ToInt32(AdjustID);
                    return mSysTaskAdjusts.Find(
                        delegate(cAutoAdjust s)
                        {
                            return s.AdjustID == iAdjustID;
                        }
                    ); 
                }
                return null;
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {
                if (string.Compare(ConnType, "MDB", true) != 0)
                    DoCloseDbConnection();
            }
        }

        public bool SaveAutoAdjustDB()
        {
            try
            {
                if (mSysTaskAdjusts == null)
                    return false;
                string sSql = "select * from " + sWebpRefix + "AutoAdjust ";
                // ID is set as the primary key so that Rows.Find can match each cached entry by
                // AdjustID.
                DataSet ds = GetWriteDataSet(sSql, true);
                if (ds == null)
                    return false;

                ds.Tables[0].PrimaryKey = new DataColumn[] { ds.Tables[0].Columns["ID"] };
                DataRow rs = null;
                foreach (var sysTaskAdjust in mSysTaskAdjusts)
                {
                    rs = ds.Tables[0].Rows.Find(sysTaskAdjust.AdjustID);
                    // Entries marked for deletion remove their row if it exists. Entries with a
                    // non-zero SaveState update their row, or insert it with their id if it is
                    // missing. Entries with SaveState 0 are left as they are.
                    if (sysTaskAdjust.IsDelete)
                    {
                        if (rs != null)
                        {
                            rs.Delete();
                        }
                    }
                    else if (sysTaskAdjust.SaveState != 0)
                    {
                        if (rs == null)
                        {
                            rs = ds.Tables[0].NewRow();
                            rs["id"] = sysTaskAdjust.AdjustID;
                            ds.Tables[0].Rows.Add(rs);
                        }
                        rs["prompt"] = sysTaskAdjust.Prompt;
                        rs["Content"] = sysTaskAdjust.Content;
                        rs["Prima"] = sysTaskAdjust.Prima;
                    }
                }
                // A failed update shows an error box and returns false. On success the local rows
                // are cleared, while the IsDelete and SaveState flags of the cached entries stay
                // as they were.
                if (!UpdateDataSetChange(ds, sSql,false))
                {
                    MessageBox.Show("保存系统自动调整信息时发生错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                ds.Clear();
              
                return true;
            }
            catch (Exception E)
            {
                throw E;
            }

        }
     
    }
}
