/*
 * Decides which resources and fare items count toward given variable codes and price-difference
 * calculations, and marks departments and tasks in the budget tree for fare recalculation.
 * CanableTast maps a variable code to a calculation item and filters the task's refreshed resource
 * by unit, type index or SCType, with CanableDif as the shared gate for price-difference codes.
 * AllowCalculateFare, which uses the cached result of SetgScheduleCalType, guards
 * UpdateDeptFareChange and SetSonFareChange. Those two push change flags through sub-departments
 * and tasks and then call SetRelatingFareChange and Dirction.SetChangeForm. The remaining methods
 * read display names, fare expressions, fare items and fare values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cJKTools;
using System.Windows.Forms;
using cJkBasicObject;

namespace evroLio
{
    public partial class cValidFloor : cBasicFloor
    {
        /// <summary>
        /// Tells whether the task's resource counts toward variable VarID and reports through
        /// CalItem which item it belongs to ("RF", "XL", "JC", "SC" or the default "MF"). A null
        /// task, bValid, iThisLevel of 5 or more, or a failed resource refresh returns false before
        /// CalItem is written, so on those paths the caller's value is kept.
        /// </summary>
        public bool CanableTast(cReTask eRtsu, string VarID, ref string CalItem)
        {
            bool RetValue;
            try
            {
                if (eRtsu == null) return false;
                if (eRtsu.bValid) return false;
                if (eRtsu.iThisLevel >= 5) return false;
                // The resource is re-read from eTask on every call before any test, so the answer
                // follows current data rather than whatever reSource held before.
                eRtsu.reSource = RenewResouce(eRtsu.eTask, false); //重新获取人材机数据
                if (eRtsu.reSource == null) return false;
                CalItem = "MF";
                // Unit comparison ignores letter case; JSRG accepts any resource whose unit is
                // "工日", and QTRGF accepts type index 0 with any other unit.
                if (VarID == "JSRG")
                {
                    CalItem = "RF";
                    return (String.Compare(eRtsu.reSource.UnitName, "工日", true) == 0);
                }
                if (VarID == "QTRGF")
                {
                    CalItem = "RF";
                    return (eRtsu.reSource.ResTypeIndex == 0 && String.Compare(eRtsu.reSource.UnitName, "工日", true) != 0); //定额机械不计取 

                }
                // RGGR, GR and ZHGR apply the same test: type index 0, unit "工日" and ShortUsage
                // below 100, so ShortUsage 99.5 passes and 100 fails.
                if (VarID == "RGGR" || VarID == "GR") //定额机械不计取 单价 合价
                {
                    CalItem = "XL";
                    return ((eRtsu.reSource.ResTypeIndex == 0 && (String.Compare(eRtsu.reSource.UnitName, "工日", true) == 0 && eRtsu.ShortUsage < 100)));
                }
                if (VarID == "ZHGR")
                {
                    CalItem = "XL";
                    return ((eRtsu.reSource.ResTypeIndex == 0 && (String.Compare(eRtsu.reSource.UnitName, "工日", true) == 0 && eRtsu.ShortUsage < 100)));
                }
                // This is the only branch that falls through to the final return of RetValue;
                // CalItem stays "MF" here.
                if (VarID == "JGZRF" || VarID == "JGZJC" || VarID == "JGDJ" || VarID == "JGHJ") //人工
                {
                    RetValue = eRtsu.reSource.RateFactorChanged;
                }
                else if (VarID == "ZGDJ" || VarID == "ZGHJ" || VarID == "ZGF") //主材
                {
                    CalItem = "MF";
                    return eRtsu.reSource.PriceFactorChanged;
                }
                else if (VarID == "RGJC" || VarID == "RGJCHJ" || VarID == "RGJCDJ") //人工
                {
                    // Only type index 0 is checked for price difference here, and CalItem is left
                    // at "MF".
                    if (eRtsu.reSource.ResTypeIndex == 0)
                    {
                        return CanableDif(eRtsu.reSource, false);
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (VarID == "CLJC" || VarID == "CLJCHJ" || VarID == "CLJCDJ") //材料
                {
                    CalItem = "JC";
                    // CanableDif is checked first; then types 0, 2 and 3 are refused and any other
                    // index below 10 accepted, e.g. type 1 passes and type 10 fails.
                    if (!CanableDif(eRtsu.reSource, false)) return false;
                    switch (eRtsu.reSource.ResTypeIndex)
                    {
                        case 0:
                        case 2:
                        case 3:
                            return false;
                    }
                    return (eRtsu.reSource.ResTypeIndex < 10);
                }
                else if (VarID == "JXJC" || VarID == "JXJCHJ" || VarID == "JXJCDJ") //机械 ；
                {
                    CalItem = "JC";
                    // Only type index 2 is passed on to CanableDif; any other type returns false
                    // without it.
                    if (eRtsu.reSource.ResTypeIndex == 2)
                        return CanableDif(eRtsu.reSource, false);
                    else
                        return false;
                }
                else if (VarID == "SPTJC" || VarID == "SPTJCHJ" || VarID == "SPTJCDJ" || VarID == "SPHNTJC") //砼 ；
                {
                    CalItem = "JC";
                    // Only resources of the ttnMForming or ttnMTime type index go on to the
                    // price-difference gate.
                    if (eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMForming || eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMTime)
                        return CanableDif(eRtsu.reSource, false);
                    else
                        return false;
                }
                else if (VarID == "SHL" || VarID == "SPHNTL" || VarID == "SPTXL" || VarID == "SPTL")   //水、施工用水泥
                {
                    CalItem = "XL";
                    return (eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMForming);
                }
                else if (VarID == "SPSJL" || VarID == "SPSJXL")   //施工用水
                {
                    CalItem = "XL";
                    return (eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMTime);
                }
                else if (VarID == "SPL" || VarID == "SPXL")   //水
                {
                    CalItem = "XL";
                    return (eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMForming || eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMTime);
                }
                else if (VarID == "PTHNTXL" || VarID == "PTTXL")   //普通砼  普通砼养护
                {
                    CalItem = "XL";
                    return (eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMSendload);
                }
                else if (VarID == "SJTXL" || VarID == "SJXL")   //施工用水
                {
                    CalItem = "XL";
                    return (eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMSummary);
                }
                else if (VarID == "ALLSJ")   //水
                {
                    CalItem = "XL";
                    return (eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMSummary || eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMTime);
                }
                else if (VarID == "GC" || VarID == "GCSL" || VarID == "GCRL")
                {
                    CalItem = "SC";
                    // The SC codes compare SCType directly; GC accepts 1 or 9 while GJ accepts
                    // only 9, so an SCType 9 resource qualifies under both.
                    return (eRtsu.reSource.SCType == 1 || eRtsu.reSource.SCType == 9);
                }
                else if (VarID == "GJ" || VarID == "GJL" || VarID == "GJRL")
                {
                    CalItem = "SC";
                    return (eRtsu.reSource.SCType == 9);
                }
                else if (VarID == "MC" || VarID == "MCL" || VarID == "MCRL")
                {
                    CalItem = "SC";
                    // MC accepts SCType 3 or 5 and RM accepts only 5, so SCType 5 counts under
                    // both codes.
                    return (eRtsu.reSource.SCType == 3 || eRtsu.reSource.SCType == 5);
                }
                else if (VarID == "SN" || VarID == "SNL" || VarID == "SNRL")
                {
                    CalItem = "SC";
                    return (eRtsu.reSource.SCType == 2);
                }
                else if (VarID == "RM" || VarID == "RML")
                {
                    CalItem = "SC";
                    return (eRtsu.reSource.SCType == 5);
                }
                else if (VarID == "ZHL")
                {
                    CalItem = "SC";
                    return (eRtsu.reSource.SCType == 4);
                }
                else if (VarID == "ALLPHB")   //水
                {
                    CalItem = "XL";
                    // Inclusive range from the ttnMSendload index up to 10.
                    return (eRtsu.reSource.ResTypeIndex >= (int)EnumTaskType.ttnMSendload && eRtsu.reSource.ResTypeIndex <= 10);
                }
                else if (VarID == "ALLHNT")   //水
                {
                    CalItem = "XL";
                    return (eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMSendload || eRtsu.reSource.ResTypeIndex == (int)EnumTaskType.ttnMForming);
                }
                else //20101202 防止某些 
                {
                    // Any unlisted code is looked up as a public-resource user variable by CODE;
                    // it qualifies only if the entry is of that table, its uStype lies in 1..254
                    // and equals the resource's SCType. CalItem stays "MF".
                    cUserFare sUserFare = FindUserVariableInfo((int)EnumDataVariableType.vtnPublicResource, "CODE", VarID);
                    if (sUserFare == null) return false;
                    if (sUserFare.uTabID != (int)EnumDataVariableType.vtnPublicResource) return false; //20110322
                    if (sUserFare.uStype <= 0 || sUserFare.uStype >= 255)
                        return false;
                    return (eRtsu.reSource.SCType == sUserFare.uStype);
                }
                return RetValue;
            }
            catch (System.Exception Err)
            {
                // Exceptions propagate to the caller rather than being turned into false.
                throw Err;
            }
        }
        /// <summary>
        /// Builds a display name from entries separated by ';', each with fields separated by ','.
        /// Empty input falls back to mInfoPriceName, and entries with fewer than two fields are
        /// skipped. The first field of the first usable entry becomes the subject. Second fields
        /// are joined with commas, each followed by its third field in parentheses only when the
        /// input has more than one entry. Example: "A,B,C;A,D,E" gives "A B(C),D(E)"; a single
        /// "A,B" gives "A B". A numeric subject is dropped from the front, and any exception yields
        /// "".
        /// </summary>
        public string GetInfoPriceName(string sInfoPrice)
        {
            try
            {
                if (String.IsNullOrEmpty(sInfoPrice)) sInfoPrice = mInfoPriceName;
                if (String.IsNullOrEmpty(sInfoPrice)) return "";
                string[] sPriceArray = sInfoPrice.Split(';');
                string[] sInfoArray;
                string sSubject = "";
                StringBuilder sReletstr = new StringBuilder();
                for (int i = 0; i < sPriceArray.Length; i++)
                {
                    if (string.IsNullOrEmpty(sPriceArray[i])) continue;
                    sInfoArray = sPriceArray[i].Split(',');
                    if (sInfoArray.Length < 2) continue;
                    if (sReletstr.Length > 0) sReletstr.Append(",");
                    if (String.IsNullOrEmpty(sSubject)) sSubject = sInfoArray[0];
                    sReletstr.Append(sInfoArray[1]);
                    if (sPriceArray.Length > 1) sReletstr.Append("("+sInfoArray[2]+")");
                }
                return (CTools.IsNumber(sSubject)?sReletstr.ToString():sSubject + " " + sReletstr.ToString());
            }
            catch { return ""; }
        }
        /// <summary>
        /// Price-difference gate. It refuses null, unit "元", a TemplateYear other than 2 unless
        /// IsPnt is set, and type 3 resources whose ExchangeInherit is true. When RateUnitRelation
        /// is set, the result depends on mDifMode being 1; otherwise the result is true. The order
        /// matters, since earlier refusals win over mDifMode.
        /// </summary>
        public bool CanableDif(cResource eResu, bool IsPnt)   //是否可以进行差价计算
        {
            if (eResu == null) return false;
            if (eResu.UnitName == "元")
                return false;
            if (TemplateYear != 2 && !IsPnt)
                return false;
            if (eResu.ResTypeIndex == 3 && eResu.ExchangeInherit())
                return false;
            if (eResu.RateUnitRelation == true) return (mDifMode == 1);
            return true;
        }
        //******************************************
        //获取节点费用是否变化
        //******************************************
        public bool GetNodeResChange(cDept nDept)
        {
            // A null node is unchanged, but a node with no sub-department collection is reported
            // as changed.
            if (nDept == null) return false;
            if (nDept.fSubDepts == null) return true;
            switch (nDept.eType)
            {
                case EnumDeptType.dtnRoot:
                case EnumDeptType.dtnTable:
                    // For root and table nodes every department in fDepts is scanned, not only
                    // descendants of nDept; table nodes skip departments ranked below the table
                    // type, and invalid ones are skipped.
                    foreach (cDept eDept in fDepts.Values)
                    {
                        if (eDept == null) continue;
                        if (IsBDNovalid(eDept)) continue;
                        if (nDept.eType == EnumDeptType.dtnTable)
                        {
                            if ((int)eDept.eType < (int)EnumDeptType.dtnTable) continue;
                        }
                        // The first changed department ends the scan with true; otherwise the
                        // node's own CostChange decides.
                        if (eDept.CostChange()) return true; //发生过变更
                    }
                    return nDept.CostChange();
                default:
                    return nDept.CostChange(); //发生过变更
            }
        }
        /// <summary>
        /// Refuses in simple-calculate mode or for null. Budgets ranked above the table type look
        /// up the process by yTableID, and others use sTableChildDir when it is set; a locked
        /// process refuses. Formulas are then allowed. A named budget ranked below the table type
        /// is allowed only when SetgScheduleCalType is above 0, so a cached 0 or -1 refuses it.
        /// </summary>
        public bool AllowCalculateFare(cBudget nBudget)
        {
            if (bSimpleCalculate) return false;
            if (nBudget == null) return false;
            cJkProces nProce = null;
            if ((int)nBudget.eType > (int)EnumDeptType.dtnTable) //独立部分 单独先分配进度
            {
                nProce = GetAppProces(nBudget.yTableID, false);
                if (nProce != null && GetProceLock(nProce, false)) return false;
            }
            else if (!String.IsNullOrEmpty(sTableChildDir)) //已打开的情况
            {
                nProce = GetAppProces(sTableChildDir, false);
                if (nProce != null && GetProceLock(nProce, false)) return false;
            }
            if (nBudget.IsFormula())
                return true;
            else if (!String.IsNullOrEmpty(nBudget.yName) && (int)nBudget.eType < (int)EnumDeptType.dtnTable)
                return SetgScheduleCalType(nBudget) > 0;
            else
                return true;
        }
        /// <summary>
        /// Computes the schedule calculation type only while gScheduleCalType is negative, stores
        /// it there and returns the stored value on later calls.
        /// </summary>
        public int SetgScheduleCalType(cBudget nBudget)
        {
            if (nBudget == null) return -1;
            cTask eTask;
            int iCal = -1;
            if (nBudget.gScheduleCalType < 0)
            {
                cDept eDept = null;
                // A task gives 0 when it is not a formula, else its ValueCalculate result; a
                // non-task formula gives 3, and a non-task always has its department looked up.
                if (nBudget is cTask)
                {
                    eTask = (cTask)nBudget;
                    if (!eTask.IsFormula()) iCal = 0;
                    else
                        iCal = eTask.ValueCalculate();
                }
                else
                {
                    if (nBudget.IsFormula()) iCal = 3;
                    eDept = GetObjectDept(nBudget.yPartID);
                }
                if (iCal < 0)
                    if (eDept != null)
                        if (eDept.fTasks!=null)
                        {
                            // When still negative, the department's tasks are scanned: the first
                            // non-formula task sets 0 and stops, otherwise each formula task
                            // overwrites iCal, so the last task's ValueCalculate wins.
                            foreach (cTask edTask in eDept.fTasks)
                            {
                                if (!edTask.IsFormula())
                                {
                                    iCal = 0; break;
                                }
                                iCal = edTask.ValueCalculate();
                            }
                        }
                // If nothing set iCal, for example a department without tasks, -1 is stored and
                // stays negative, so the next call computes again.
                nBudget.gScheduleCalType= iCal;
                return iCal;
            }
            else
                return nBudget.gScheduleCalType;
        }
        public List<cFareExpre> GetObjectExpres(cFareTab nTab, string sPartID)
        {
            try
            {
                // A null table falls back to Dirction.FareTable; a missing table or missing infos
                // returns null, while an empty infos gives an empty list.
                if (nTab == null)
                    nTab = Dirction.FareTable;
                if (nTab == null) return null;
                if (nTab.infos == null)  return null;
                List<cFareExpre> CExpres = new List<cFareExpre>();
                cFareExpre CExpre = null;
                foreach (cFareItem dItem in nTab.infos.Values)
                {
                    if (dItem.FareExpres != null)
                        foreach (cFareExpre EExpre in dItem.FareExpres.Values)
                        {
                            // Each expression of each item is added as returned by its GetClass
                            // call; any exception makes the whole method return null.
                            CExpre = EExpre.GetClass();
                            CExpres.Add(CExpre);
                        }
                }
                return CExpres;
            }
            catch { return null; }
        }
        public cFareItem GetAppFareItem(string sPartID)
        {
            if (String.IsNullOrEmpty(sPartID)) return null;
            if (Dirction.FareTable == null) return null;
            return Dirction.FareTable.GetAppFareItem(sPartID);
        }
        /// <summary>
        /// 对数据造价发生变化时进行处理
        /// </summary>
        /// <param name="UpObject"></param>
        /// <param name="iChangeRe">指定分析深度</param>
        /// <param name="NoRela">不进行相关Task更新</param>
        public void UpdateDeptFareChange(object UpObject, int iChangeRe, bool NoRela)
        {
            // Any exception is caught and ignored, so flags already set before the failure remain
            // set.
            try
            {
                cDept eDept;
                if (UpObject == null) return;
                if (fDepts == null) return;
                eDept = null;
                cTask tTask = null;
                string sPartID = "";
                // Dispatch is by exact runtime type name, so an instance of a class derived from
                // cDept or cTask matches no case and nothing happens.
                switch (UpObject.GetType().FullName)
                {
                    case "cJkBasicObject.cDept":
                        cDept pDept = (cDept)UpObject;
                        // The department is fetched again by yPartID, so flags land on the
                        // instance held in this floor's collection rather than on the passed
                        // object.
                        eDept = GetObjectDept(pDept.yPartID);
                        if (eDept == null) return;
                        if (!AllowCalculateFare(eDept))
                        {
                            eDept.SetCanCalculate(false);
                        }
                        else
                        {
                            eDept.SetCanCalculate(true);
  
                            // A table-type department is enabled but does not get its fare-changed
                            // state reset.
                            if (eDept.eType != EnumDeptType.dtnTable)
                            {
                                eDept.SetBudgetFareChanged(eDept.DataFareChanged, (int)EnumFacType.facMarketValue);//设置计算方式
                            }
                        }
                        break;
                    case "cJkBasicObject.cTask":
                        cTask eTask = (cTask)UpObject;
                        tTask = GetObjectTask(eTask.yPartID);
                        if (tTask == null) return;
                        if (!AllowCalculateFare(tTask))
                        {
                            tTask.SetCanCalculate(false);
                        }
                        else
                        {
                            tTask.SetCanCalculate(true);
                            // Only an allowed task triggers UpdateBaseTasks, and only when NoRela
                            // is false.
                            if (!NoRela)
                            {
                                UpdateBaseTasks(tTask.yPartID);
                            }
                        }
                        break;
                    case "System.String":
                        sPartID = UpObject.ToString();
                        tTask = GetObjectTask(sPartID);
                        // A department is looked up only when no task has this ID, so an ID that
                        // resolves to a task skips the upward walk and only notifies the form.
                        if (tTask == null) eDept = GetObjectDept(sPartID);
                        //找到的是部分（ Parent ）不是部件(parent)
                        while (eDept != null)
                        {
                            // The upward walk stops at a department already at fopGettedOk or
                            // beyond, and also at a table-type department.
                            if (eDept.iChanged >= (int)EnumFareOperater.fopGettedOk)   //调用的代码再处理
                                break;
                            eDept.SetCanCalculate(true);
                            if (eDept.eType != EnumDeptType.dtnTable)
                            {
                                sPartID = eDept.yPartID;
                                eDept.SetBudgetFareChanged(eDept.DataFareChanged, (int)EnumFacType.facMarketValue);//设置计算方式
                                if (!NoRela)
                                {
                                    // Direct children whose eParent is this department are reset
                                    // to 0 before UpdateBaseTasks and SetRelatingFareChange run on
                                    // it.
                                    var deps = from dept in this.fDepts.Values where dept.eParent == eDept select dept;
                                    foreach (cDept dDept in deps)
                                    {
                                        dDept.SetBudgetFareChanged(0, (int)EnumFacType.facMarketValue);//设置计算方式
                                    }
                                    UpdateBaseTasks(eDept.yPartID);
                                    SetRelatingFareChange(eDept);
                                }
                                // sPartID now holds the current department's ID, so the walk
                                // climbs only when yParent differs from it, and it stops when the
                                // parent is missing or has the same ID ignoring case, which keeps
                                // a self-parented department from looping.
                                if (eDept.yParent != sPartID) //获取
                                {
                                    eDept = eDept.GetParentDept();
                                    if ( eDept != null && String.Compare(eDept.yPartID, sPartID, true) == 0)
                                        break;
                                }
                                else break;
                            }
                            else break;
                        }
                        // The form is notified once after the walk, for every string input
                        // including unresolved IDs.
                        Dirction.SetChangeForm(1, 1, false);
                        break;
                }
            }
            catch { }
        }
        /// <summary>
        /// 计算货币的调用
        /// </summary>
        /// <param name="pDept"></param>
        /// <param name="StrFare"></param>
        /// <param name="Fchange"></param>
        /// <param name="ClearResult"></param>
        /// <returns></returns>
        public bool SetSonFareChange(cDept pDept, string StrFare, int Fchange, bool ClearResult)
        {
            // Returns true both after marking and when AllowCalculateFare refuses pDept, which
            // leaves it untouched; false comes only from an exception. StrFare selects one of
            // three modes: "QT" ignoring case, exactly "a", or anything else.
            string sLowCode = "";
            try
            {
                if (pDept == null) return false;
                if (!AllowCalculateFare(pDept)) return true;
                cDept sDept;
                if (String.Compare(StrFare, "QT", true) == 0 && pDept.fSubDepts != null)
                {
                    foreach (cDept cDep in pDept.fSubDepts)
                    {
                        sDept = cDep;
                        sLowCode = sDept.bStatus.ToUpper();
                        // IndexOf("CS") <= 0 accepts a status without "CS" or starting with it,
                        // e.g. "CSX" passes and "XCS" does not. The status must also lack "QT",
                        // and the department must be below fopGettedOk or ranked below 60.
                        if (sLowCode.IndexOf("CS") <= 0 && sLowCode.IndexOf("QT") < 0 && (sDept.iChanged < (int)EnumFareOperater.fopGettedOk || (int)sDept.eType < 60))
                        {
                            sDept.SetBudgetFareChanged(sDept.iChanged, (int)EnumFacType.facMarketValue);//设置计算方式
                        }
                        // Recursion in this mode reaches only departments whose
                        // ExitTableorTask(true) is true, and passes Fchange as 0.
                        if (sDept.ExitTableorTask(true)) SetSonFareChange(sDept, StrFare, 0, ClearResult);
                    }
                }
                else if (StrFare == "a")
                {
                    // In mode "a", a department at fopGettedOk is re-marked with its own value.
                    if (pDept.iChanged == (int)EnumFareOperater.fopGettedOk)
                        pDept.SetBudgetFareChanged(pDept.iChanged, (int)EnumFacType.facMarketValue);//设置计算方式
                    if (pDept.fSubDepts != null)
                    {
                        foreach (cDept tDept in pDept.fSubDepts)
                        {
                            sDept = tDept;
                            if (sDept == null) continue;
                            if (IsBDNovalid(sDept)) continue;
                            // Refused children are set to faeNone and not descended into; allowed
                            // children optionally lose their computed value.
                            if (!AllowCalculateFare(sDept))
                            {
                                sDept.SetBudgetFareChanged((int)EnumFacExpress.faeNone, (int)EnumFacType.facMarketValue);//设置计算方式
                                continue;
                            }
                            if (ClearResult) sDept.SetValue(null);         //清除计算结果
                            // Children ranked 50 or higher with iChanged at or below 0 are first
                            // raised to fopGetting, then anything below Fchange is raised to it;
                            // e.g. Fchange 3 lifts 1 to 3 but never lowers 5.
                            if (sDept.iChanged <= 0 && (int)sDept.eType >= 50 )
                            {
                                sDept.SetBudgetFareChanged((int)EnumFareOperater.fopGetting, (int)EnumFacType.facMarketValue);//设置计算方式
                            }
                            if (sDept.iChanged < Fchange) //更改新的此数据
                            {
                                sDept.SetBudgetFareChanged(Fchange, (int)EnumFacType.facMarketValue);//设置计算方式
                            }
                            SetSonFareChange(sDept, StrFare, Fchange, ClearResult);
                        }
                    }
                    // Direct tasks follow the same refusal, clearing and raise-to-Fchange rules,
                    // without the fopGetting step.
                    if (pDept.fTasks != null)
                        foreach (cTask sTask in pDept.fTasks)
                        {
                            if (sTask == null) continue;
                            if (IsBTNovalid(sTask)) continue;
                            if (!AllowCalculateFare(sTask))
                            {
                                sTask.SetBudgetFareChanged((int)EnumFacExpress.faeNone, (int)EnumFacType.facMarketValue);//设置计算方式
                                continue;
                            }
                            if (ClearResult) sTask.SetValue(null);
                            if (sTask.iChanged < Fchange)
                            {
                                sTask.SetBudgetFareChanged(Fchange, (int)EnumFacType.facMarketValue);//设置计算方式
                            }
                        }
                }
                else
                {
                    // In the default mode a department at fopGettedOk is moved back to fopGetting,
                    // and its benefit is raised to Fchange when lower; its tasks are not touched.
                    if (pDept.iChanged == (int)EnumFareOperater.fopGettedOk)
                        pDept.SetBudgetFareChanged((int)EnumFareOperater.fopGetting, (int)EnumFacType.facMarketValue);//设置计算方式
                    if (pDept.yTotalBenefit < Fchange)
                        pDept.SetBudgetBenefit(Fchange);
                    if (pDept.fSubDepts != null)
                        foreach (cDept tDept in pDept.fSubDepts)
                        {
                            if (!AllowCalculateFare(tDept))
                            {
                                tDept.SetBudgetFareChanged((int)EnumFacExpress.faeNone, (int)EnumFacType.facMarketValue);//设置计算方式
                                continue;
                            }
                            // Only children with a negative iChanged and rank 50 or higher are set
                            // to fopGetting before recursing with the same Fchange.
                            if (tDept.iChanged < 0 && (int)tDept.eType >= 50)
                            {
                                tDept.SetBudgetFareChanged((int)EnumFareOperater.fopGetting, (int)EnumFacType.facMarketValue);//设置计算方式
                            }
                            SetSonFareChange(tDept, StrFare, Fchange, ClearResult);
                        }
                }
                // This runs at every recursion level, so each visited department gets
                // SetRelatingFareChange and a form notification.
                SetRelatingFareChange(pDept);
                Dirction.SetChangeForm(1, 1, false);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Decides whether a fare item is computed for view mFareType; a null item or the history
        /// view is always allowed. Case order inside the switch does not affect matching, so the
        /// default branch applies to every FacID not listed.
        /// </summary>
        public bool GetCalculateItemType(cFareItem uItem, int mFareType)
        {
            if (uItem == null) return true;
            if (mFareType == (int)EnumTaskFareView.TFV_HISTORY) return true;
            switch (uItem.FacID)
            {
                case (int)EnumFacItemParm.TRF_SJ_RYCJF: //人材机单价 
                case (int)EnumFacItemParm.TRF_SJ_RYCJHJ: //人材机复价
                case (int)EnumFacItemParm.TRF_SJ_RYCJFJR://申报（取费基数和）
                case (int)EnumFacItemParm.TRF_SJ_JSYJSR:  //无调差实际结算 
                case (int)EnumFacItemParm.TRF_SJ_RYCJSJF://实际结算（含调差）总 
                case (int)EnumFacItemParm.TRF_SJ_RYCJSJF_DIF://实际结算差异额 
                    // The resource-price and settlement items are computed only in the
                    // task-account and acceptance views.
                    if (mFareType == (int)EnumTaskFareView.TFV_TASK_ACCOUNT) return true;//结算
                    if (mFareType == (int)EnumTaskFareView.TFV_ACCEPT) return true;//验收
                    return false;
                default:
                    if (mFareType == (int)EnumTaskFareView.TFV_PROJECT_WEIGHT) return true;//投标
                    // In view 10 the rule depends on DataVersion: below 1208000 any FareRate under
                    // 100 is refused, and from then on only those with FacID 11 to 39 are.
                    // Example: FacID 50 with rate 80 is refused under the older version and
                    // allowed under the newer.
                    if (mFareType == 10)
                    {
                        if (DataVersion < 1208000)
                        {
                            if (uItem.FareRate < 100) return false;
                        }
                        else if (uItem.FareRate < 100 && uItem.FacID > 10 && uItem.FacID < 40)
                            return false;
                    }
                    return true;
                case (int)EnumFacItemParm.TRF_BJHJJKCLF://甲供材料价：
                case (int)EnumFacItemParm.TRF_SNHJJKCLJCLD://甲供材料差量：
                case (int)EnumFacItemParm.TRF_JGCLHJDJFZHJJ://甲供材料定价复合价
                case (int)EnumFacItemParm.TRF_QTCLDJF:// 乙供材料价
                case (int)EnumFacItemParm.TRF_SN_SPJLHJF:// 商砼甲供供材料价
                case (int)EnumFacItemParm.TRF_BJCLDJF: //甲供材料定价费
                    if (mFareType == (int)EnumTaskFareView.TFV_PROJECT_WEIGHT) return true;//投标
                    // Views other than project weight are allowed only when numerically below
                    // TFV_WORK_CLOSE.
                    return (mFareType < (int)EnumTaskFareView.TFV_WORK_CLOSE);
                case (int)EnumFacItemParm.TRF_ALLZCLSKZKJE:
                case (int)EnumFacItemParm.TRF_QWRGFSG:
                case (int)EnumFacItemParm.TRF_ZBKPHSRGFSG: //招标控制价中允许农民工工资实际支付
                case (int)EnumFacItemParm.TRF_QWGFRGZFY:
                    // These items are computed only in view 2, view 4 and the task-account view.
                    if (mFareType == 2) return true;
                    if (mFareType == (int)EnumTaskFareView.TFV_TASK_ACCOUNT) return true;
                    return (mFareType == 4);
            }
        }
        public void ReadWorkFareResult(string StrQ, string sPartID, ref double dResult, ref double dApply)
        {
            try
            {
                // The history mode is read once and passed to whichever object answers.
                int iHisMode = this.GetTComplyHisMode();

                // A task ID takes priority over a department ID; when neither is found or an
                // exception occurs, dResult keeps the caller's value.
                cTask tTask = GetObjectTask(sPartID);
                if (tTask == null)
                {
                    cDept dDept = GetObjectDept(sPartID);
                    if (dDept != null)
                        dResult = dDept.ReturnFareValue(StrQ, "", iHisMode);
                }
                else
                {
                    dResult = tTask.ReturnFareValue(StrQ, "", iHisMode);
                }
            }
            catch { }
        }
        //20110516 往上更新相关单位
        public void SetRelatingFareChange(cDept aDept)
        {
            // Re-marks for recalculation when no related object holds a result yet.
            bool bHaveRela = false;
            if (aDept != null)
            {
                // For a department that reports IsTask, the parent's sub-departments, itself
                // included, are checked; if none has budgetFare 0 or more or iChanged at
                // fopGettedOk or beyond, it is set to fopGetting.
                if (aDept.IsTask())
                {
                    cDept pDept = aDept.GetParentDept();
                    if (pDept != null && pDept.fSubDepts != null)
                    {
                        foreach (cDept dd in pDept.fSubDepts)
                        {
                            if (dd.budgetFare >= 0 || dd.iChanged >= (int)EnumFareOperater.fopGettedOk)
                            {
                                bHaveRela = true; break;
                            }
                        }
                        if (!bHaveRela) aDept.SetBudgetFareChanged((int)EnumFareOperater.fopGetting, (int)EnumFacType.facMarketValue);
                    }
                }
                if (aDept.fTasks != null)  //易误删
                {
                    bHaveRela = false;
                    foreach (cTask dd in aDept.fTasks)
                    {
                        // A task counts as holding a result if its budgetFare is above 0 or its
                        // iChanged is above 2; e.g. tasks (0, 1) and (-5, 2) hold none.
                        if (!(dd.budgetFare <= 0 && dd.iChanged <= 2))
                        {
                            bHaveRela = true; break;
                        }
                    }
                    if (!bHaveRela) //重新更新
                    {
                        // Only when no task holds a result is every task below fopGetting raised
                        // to it; tasks already at or past fopGetting are left as they are.
                        foreach (cTask dd in aDept.fTasks)
                        {
                            if (dd.iChanged < (int)EnumFareOperater.fopGetting)
                            {
                                dd.SetBudgetFareChanged((int)EnumFareOperater.fopGetting, (int)EnumFacType.facMarketValue);
                            }
                        }

                    }
                }
            }
        }
    }
}
