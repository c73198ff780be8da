/*
 * Works out which fee-table formula applies to a department or task, and evaluates or checks those
 * formulas. GetPjoFareExpress builds a detached copy of a table item. It first looks for a formula
 * on the budget node or its nearest ancestor (MatchPartExpress), then falls back to the fare set
 * that GetNodeFareSetup finds by walking up parent departments. It can also count child formulas
 * through CountChildExpress, which calls GetPjoFareExpress again one level down.
 * CreateNodeFareExpre fills a fare set from the first rule row whose condition holds
 * (CheckFarecaseAnnal), GetAnanlyVarResulut substitutes variables into an expression and evaluates
 * it, and DetectionFareTabExpress runs a check-only calculation. CheckDictionaryValue and
 * CheckFarecaseAnnal both read the shared m_FareDictionary; CheckDictionaryValue builds it only
 * when it is null, while CheckFarecaseAnnal rebuilds it from the given fare value on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using cJkBasicObject;
using cJKTools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;



namespace evroLio
{
	public partial class cValidFloor : cBasicFloor
	{ 
        /// <summary>
        /// Returns 0 for empty or null input, for an evaluator result starting with "Err", and for
        /// any exception, including a non-numeric variable value or an AnanlyDept that is not a
        /// cBudget; otherwise it returns the evaluated expression after every variable has been
        /// replaced by its value.
        /// </summary>
        public double GetAnanlyVarResulut(string StrPE,cDept AnanlyDept,cFareTab mTab)
        {
            try
            {
                if (string.IsNullOrEmpty(StrPE))
                    return 0;
                if (mTab == null)
                    return 0;
                if (AnanlyDept == null)
                    return 0;

                // CTools.sVarableExpress updates these through ref on each pass: i1 is where the
                // scan of StrPE ended, p1 going negative ends the loop, and mi picks both how the
                // variable is resolved and which brackets surround it.
                int p1 = 0;
                int i1 = 0;
                int mi = 0;

                // Substitutions go into NewPE while StrPE is the text still to scan, so cutting
                // StrPE after each match never disturbs the expression being built.
                string NewPE = StrPE;
                string sVar = "";
                string vStr = "";
                cFareItem Arrm = null;
                
                CalculateVariable mCal = new CalculateVariable();
                mCal.NowFloor = this;
                // Floor setting 35 is passed unchanged as the last argument of ᜊ for every table
                // variable in this expression.
                int myLen = this.GetFloorSetting(35);

                while (true)
                {
                    sVar = CTools.sVarableExpress(StrPE, ref p1, ref i1, ref mi);

                    // An unresolved variable, or a table code that ᜂ does not find, is substituted
                    // as 0 rather than left in the text.
                    vStr = "0";
                    if (sVar.Length > 0)
                    {
                        // When mi is 1 the value comes from CalculateVariable evaluated against
                        // the department; any other kind is treated as a table item reference.
                        if (mi == 1)
                        {
                            vStr = mCal.GetObjVarResult(AnanlyDept, sVar, "");
                        }
                        else
                        {
                            // The item code is the text before the first underscore, e.g. "A12_x"
                            // gives "A12"; with no underscore, or one at position 0, the whole
                            // name is used.
                            int iLast = sVar.IndexOf("_");
                            string fCode = "";
                            if (iLast > 0)
                            {
                                fCode = sVar.Substring(0, iLast);
                            }
                            else
                            {
                                fCode = sVar;
                            }
                            // 判断是否是公式变量 ---无路径
                            Arrm = mTab.ᜂ(fCode);
                            if (Arrm != null)
                            {
                                // The department is cast to cBudget here, so a department that is
                                // not a cBudget throws and the whole method returns 0.
                                vStr = ((cBudget)AnanlyDept).ᜊ(Arrm.GetCode(), "", myLen).ToString();
                            }
                            
                        }

                        if (Convert.ToDouble(vStr) < 0)
                        {
                            vStr = "(" + vStr + ")";
                        }

                        if (mi == 2)
                        {
                            // String.Replace swaps every occurrence, so a variable used several
                            // times is substituted in one pass; braces are used when mi is 2,
                            // angle brackets otherwise.
                            NewPE = NewPE.Replace("{"+sVar+"}", vStr);
                        }
                        else
                        {
                           NewPE = NewPE.Replace("<" + sVar + ">", vStr);                            
                        }
                    }
                    else
                    {
                        break;
                    }


                    // Scanning stops once the end position reaches the end of the remaining text;
                    // otherwise the text after that position is scanned next.
                    if (i1 >= StrPE.Length)
                        break;

                    StrPE = StrPE.Substring(i1 + 1);

                    if (p1 < 0)
                        break;
                }

                // The evaluator reports failure as text beginning with "Err" rather than throwing,
                // which is why the prefix is tested before parsing.
                string GVal = Evaluator.CalculateEval(NewPE);
                if (GVal.StartsWith("Err"))
                {
                    return 0;
                }
                else
                {
                    return CTools.GetDouble(GVal);
                }


            }
            catch (System.Exception ew)
            {
                return 0;
            }
        }

        #region 桥梁功能---制度

        /// <summary>
        /// Returns the field stored under uDictionary in m_FareDictionary, 0 when the key, the
        /// dictionary or its inner dictionary is missing, and -1 if anything throws.
        /// </summary>
        public int CheckDictionaryValue(cFareTab nFTab, string uDictionary)
        {
            try
            {
                if (nFTab == null)
                {
                    nFTab = this.GetFareTab();
                }

                if (string.IsNullOrEmpty(uDictionary))
                    return 0;

                // The dictionary is built from the work department only when none exists yet; a
                // dictionary built earlier by CheckFarecaseAnnal from a fare value is reused as
                // is.
                if (m_FareDictionary == null)
                {
                    this.BuildFareDictionary(this.GetWorkDept(), null);
                }

                if (m_FareDictionary == null)
                    return 0;

                if (m_FareDictionary.GetDictionary() == null)
                {
                    return 0;
                }

                if (m_FareDictionary.GetDictionary().ContainsKey(uDictionary))
                {
                    return m_FareDictionary.GetDictionary()[uDictionary].GetField();
                }
                else
                {
                    return 0;
                }

            }
            catch 
            {
                return -1;
            }
        }

        /// <summary>
        /// For a cDept or cTask, looks up the department's fare set and, for each table item with a
        /// formula in it, calls CompareFareRecord, then ReMarkCalculete when that comparison
        /// returns false. Returns false on other types, revoked objects, missing table data or any
        /// exception.
        /// </summary>
        public bool GetSysFareExpress(cFareTab nFTab, object FareObject, string sFareCode)
        {
            try
            {

                if (FareObject == null)
                    return false;
                if (nFTab == null)
                    return false;

                if (nFTab.GetFareItems() == null)
                    return false;

                cDept mDept = null;
                cFareSet mTabSet = null;
       
                cTask mTask = null;
                string TabSpeciality;
                string TabIKind = "";

                TabSpeciality = "";
                // Dispatch uses the exact full type name, so a subclass of cDept or cTask reaches
                // the default branch and returns false.
                string sDeptSpeciality = FareObject.GetType().FullName;
                switch (sDeptSpeciality)
                {                                        
                    case "cJkBasicObject.cDept":
                        mDept = (cDept)FareObject;
                        if (mDept==null)
                            return false;
                        if (mDept.GetIhave())
                            return false;
                        // TabSpeciality takes the object's parent ID and TabIKind its part ID; for
                        // a task the parent ID must also resolve to a department, or the method
                        // returns false.
                        TabSpeciality = mDept.GetParentID();
                        TabIKind = mDept.GetPartID();
                        break;
                    case "cJkBasicObject.cTask":
                        mTask = (cTask)FareObject;
                        if (mTask == null)
                            return false;
                        if (mTask.GetIhave())
                            return false;
                        TabSpeciality = mTask.GetParentID();
                        TabIKind = mTask.GetPartID();

                        mDept = this.GetObjectDept(TabSpeciality);
                        if (mDept == null)
                        {
                            return false;
                        }
                        
                        break;
                    default:
                        return false;
                }

                mTabSet = this.GetNodeFareSetup(mDept, null);

                cFareExpre PjoExpre;
                if (mTabSet != null)
                {
                    foreach (cFareItem mItem in nFTab.GetFareItems().Values)
                    {
                        // Items with budget term code "c" are skipped for tasks and for
                        // departments whose node type is 50 or more; items with any other code
                        // pass both tests.
                        if ((mItem.GetBudgetTermCode() != "c") || (FareObject.GetType().FullName != "cJkBasicObject.cTask"))
                        {
                            if ((mItem.GetBudgetTermCode() != "c") || (mDept.GetNodeType() < 50))
                            {
                                // An item for which GetFareExpressIncode returns true is skipped.
                                if (!GetFareExpressIncode(nFTab, mItem, TabSpeciality))
                                {
                                    // An empty sFareCode processes every item; otherwise only the
                                    // item whose PJOID equals it with a case-sensitive comparison.
                                    if (string.IsNullOrEmpty(sFareCode) || (string.Compare(mItem.GetPJOID(), sFareCode) == 0))
                                    {
                                        if ((mTabSet.GetExpres() != null) && (mTabSet.GetExpres().ContainsKey(mItem.GetCode())))
                                        {
                                            PjoExpre = mTabSet.GetExpres()[mItem.GetCode()];
                                            if (!this.CompareFareRecord(nFTab, mItem, TabIKind, PjoExpre.GetExpressStr(), PjoExpre.GetModulus(), null))
                                            {
                                                this.ReMarkCalculete(mItem.GetBudgetTermCode(), TabIKind);
                                            }
                                        }
                                    }
                                }
                            }
                          
                        }

                        
                    }                    
                }

                // This runs even when no fare set was found, so departments of node type 60 or
                // more always reach GetCSExpress.
                if ((FareObject.GetType().FullName == "cJkBasicObject.cDept") && (mDept != null) && (mDept.GetNodeType() >= 60))
                {
                    this.GetCSExpress(nFTab, mDept);      // 读取财政独立运行表格公式
                }

                return true;
            }
            catch
            {
                return false;
            }
           

        }


        /// <summary>
        /// Returns a new cFareItem copied from the table item named sItemID and carrying the
        /// formula that applies to sPartID. The sources, in order: the item's own assigned formula,
        /// a formula found on the node or an ancestor, then the department's fare set. Returns null
        /// when the table or item is missing, and returns the copy early when the part is revoked
        /// or cannot be resolved.
        /// </summary>
        public cFareItem GetPjoFareExpress(cFareTab mFareTab, string sItemID, string sPartID, bool BCheckSon)
        {          
            // The table's log info is saved here and restored in finally, so the recursive calls
            // made by CountChildExpress leave it as the outermost call found it.
            string LogInfo = "";
            try
            {
                if (mFareTab == null)
                    mFareTab = this.GetFareTab();
                if (mFareTab == null)
                    return null;
                LogInfo = mFareTab.GetLogInfo();
                if (string.IsNullOrEmpty(sItemID))
                    return null;
                if (mFareTab.GetFareItems() == null)
                    return null;

                cFareItem mFareItem;
                mFareItem = mFareTab.GetNameFareItem(sItemID);

                if (mFareItem == null)
                    return null;

                // The same assigned-value and JvalXS modulus setup is applied again to PjoItem
                // after the copy below.
                mFareItem.__n01485efd6a05ab365aec7ee8(mFareItem.GetAssignedJVal());

                double drv;                

                mFareItem.SetModulus(mFareItem.GetJvalXS());

                if (mFareItem.ᜉ())
                {   // 判断改项目是否已经撤销
                    mFareItem.SetFVals(mFareTab.ᜁ(mFareItem.GetAssignedJVal(), false));
                }


                cFareItem PjoItem = new cFareItem();

                mFareItem.ᜁ(PjoItem);   // 将表格制度 值行数计算变量 输出到cPojo对象中

                PjoItem.__n01485efd6a05ab365aec7ee8(PjoItem.GetAssignedJVal());
                PjoItem.SetModulus(PjoItem.GetJvalXS());
               
                // The copy starts with the table item's FVals, so it still holds values when no
                // part-specific formula replaces them.
                PjoItem.SetFVals(mFareItem.GetFVals());
                PjoItem.SetMark("");


                // When MBound is set, a nonzero result of ᜀ (using floor setting 22) replaces the
                // modulus; a result of 0 keeps the JvalXS modulus.
                if (!string.IsNullOrEmpty(PjoItem.MBound))
                {
                    drv = PjoItem.ᜀ(this.GetFloorSetting(22), "");
                    if (drv != 0)
                    {
                        PjoItem.SetModulus(Convert.ToDouble(drv));
                    }
                }

                cDept  Ndept = null;
                cTask Ntask = null;
                cBudget NBudget = null;

                cFareSet tFareSet = null;
                cFareExpre nExpression = null;



                int FormulaType = 0;
                bool MyPeFomla = false;


                // With no part ID, child counting is turned off, no part formula is searched, and
                // GetNodeFareSetup gets a null department and returns null, so the copy keeps the
                // table-level formula.
                if (string.IsNullOrEmpty(sPartID))
                {
                    BCheckSon = false;
                    sPartID = "";
                }
                else
                {
                    // The part ID is tried as a task first and only then as a department.
                    Ntask = this.GetObjectTask(sPartID);
                    if (Ntask == null)
                    {
                        Ndept = this.GetObjectDept(sPartID);    // 取得指定部门，而不是部门包含的预算指标
                        if (Ndept == null)
                        {   
                            // 没有找到就结束
                            return PjoItem;
                        }

                        if (Ndept.GetIhave())  // 判断该指标是否已经撤销
                        {

                            return PjoItem;

                        }
                        //部门=计算单位---变量采用本级的
                        PjoItem.SetLinkCode(Ndept.GetPjFareSet() == null ? "" : Ndept.GetPjFareSet());
                        // NBudget is the node matched against part formulas; Ndept is the
                        // department whose fare set is the fallback.
                        NBudget = Ndept;

                    }
                    else
                    {
                        if (Ntask.GetIhave())
                            return PjoItem;
                        //部门=计算单位---变量采用本级的
                        PjoItem.SetLinkCode("");
                        NBudget = Ntask;
                        // For a task, the parent department supplies the link code and fare set,
                        // and finding it turns child counting off; with no parent,
                        // CountChildExpress later returns 0 for the null department.
                        Ndept = Ntask.GetParentDept();

                        if (Ndept != null)
                        {
                            PjoItem.SetLinkCode(Ndept.GetPjFareSet() == null ? "" : Ndept.GetPjFareSet());
                            BCheckSon = false;
                        }
                    }
               
                }

                if (!MyPeFomla && (!string.IsNullOrEmpty(sPartID)))
                {
                    // MatchPartExpress returns 1 once it copies a formula from the node or an
                    // ancestor, and 0 otherwise, which lets the fare-set lookup below run.
                    FormulaType = MatchPartExpress(mFareItem, PjoItem, NBudget);
                }


                if (FormulaType == 0)
                {
                    tFareSet = this.GetNodeFareSetup(Ndept, null);
                    if (tFareSet != null)
                    {
                        if ((tFareSet.GetExpres() != null) && (tFareSet.GetExpres().ContainsKey(mFareItem.GetCode())))
                        {
                            nExpression = tFareSet.GetExpres()[mFareItem.GetCode()];
                            if (!string.IsNullOrEmpty(nExpression.GetExpressStr()))
                            {
                                // FVals are cached on the fare-set expression, so they are
                                // computed from the table once and reused by later calls.
                                if (nExpression.GetFVals() == null)
                                {
                                    nExpression.SetFVals(mFareTab.ᜁ(nExpression.GetExpressStr(), false));
                                }
                                PjoItem.SetFVals(nExpression.GetFVals());
                                PjoItem.__n01485efd6a05ab365aec7ee8(nExpression.GetExpressStr());
                            }
                            // The modulus is taken from the fare set even when its formula string
                            // is empty.
                            PjoItem.SetModulus(nExpression.GetModulus());


                            if (!string.IsNullOrEmpty(nExpression.GetPntRule()))
                            {
                                PjoItem.SetRules(nExpression.GetPntRule());
                            }
                        }
                    }

                }


                // The child count is reset to 0 and, when requested, set to CountChildExpress's
                // result, which never exceeds 3.
                PjoItem.ᜀ(0);
                if (BCheckSon)
                {
                    PjoItem.ᜀ(CountChildExpress(mFareTab, PjoItem, Ndept));
                }


                return PjoItem;
               
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (mFareTab != null)
                {
                    mFareTab.SetLogInfo(LogInfo);
                }
                
            }
        }

        #region this.DeleteChildExpres             
        /// <summary>
        /// Flags formulas as deleted rather than removing them. An empty m_ChangeDictionary covers
        /// every item, otherwise only items for which ᜍ returns true. Items whose JvalXS is exactly
        /// 100 are left alone. An empty sParent flags every formula, otherwise only those whose
        /// part IncludeChild places under sParent.
        /// </summary>
        public void DeleteChildExpres(string sParent, string m_ChangeDictionary)
        {
            if (this.GetFareTab() != null)
            {
                if (this.GetFareTab().GetFareItems() != null)
                {

                    foreach (cFareItem mDelItem in this.GetFareTab().GetFareItems().Values)
                    {
                        if (string.IsNullOrEmpty(m_ChangeDictionary) || (mDelItem.ᜍ(m_ChangeDictionary)))
                        {
                            if (mDelItem.GetFareExpres() != null)
                            {
                                if (!(mDelItem.GetJvalXS() == 100))
                                {
                                    foreach (cFareExpre Expres in mDelItem.GetFareExpres().Values)
                                    {
                                        if (string.IsNullOrEmpty(sParent) || (IncludeChild(Expres.GetPartID(), sParent)))
                                        {
                                            Expres.SetIsDelete(true);
                                        }
                                    }
                                }
                               
                            }
                        }
                    }
                }
            }

        }
        #endregion

        /// <summary>
        /// Walks from the budget node up through its parent departments, asking ᜄ for a formula
        /// keyed by each part ID. At the first non-deleted formula whose part ID equals the
        /// searched one (ignoring case), it copies it into PjoItem and returns 1, or returns 0 when
        /// the chain ends. Example: task T5 under D2 under D1, with no formula for T5 and D2's
        /// formula deleted, gets D1's formula.
        /// </summary>
        private int MatchPartExpress(cFareItem SysItem, cFareItem PjoItem, cBudget mBudget)
        {
            try
            {
                if (mBudget == null)
                    return 0;
                if (PjoItem == null)
                    return 0;
                if (SysItem == null)
                    return 0;

                // The link code is cleared only when the system item has none; otherwise PjoItem
                // keeps the link code set by the caller.
                if (SysItem.GetLinkCode() == null)
                {
                    PjoItem.SetLinkCode("");
                }

                if (SysItem.GetFareExpres() == null)
                    return 0;

                cDept ParentDept = null;
                int iFound = 0;
                string sPart = mBudget.GetPartID();
                // Mark and Found are cleared first so state left by an earlier call cannot end
                // this walk.
                PjoItem.SetMark("");
                PjoItem.SetFound(false);

                while (!string.IsNullOrEmpty(sPart))
                {
                    cFareExpre mExpre = SysItem.ᜄ(sPart);
                    if ((mExpre != null) && (!mExpre.GetIsDelete()))
                    {
                        if (string.Compare(mExpre.GetPartID(), sPart, true) == 0)
                        {
                            PjoItem.SetMark(mExpre.GetPrintText());
                            iFound = 1;
                        }

                        if (iFound > 0)
                        {
                            if (!string.IsNullOrEmpty(mExpre.GetExpressStr()))
                            {
                                PjoItem.__n01485efd6a05ab365aec7ee8(mExpre.GetExpressStr());
                                // FVals are recomputed from the floor's table when ᜂ returns true
                                // and a table exists; otherwise the formula's stored FVals are
                                // used.
                                if (mExpre.ᜂ() && (this.GetFareTab() != null))
                                {
                                    mExpre.SetFVals(this.GetFareTab().ᜁ(mExpre.GetExpressStr(), false));
                                }
                                PjoItem.SetFVals(mExpre.GetFVals());
                                PjoItem.SetFound(true);
                            }
                            PjoItem.SetModulus(mExpre.GetModulus());
                            // Found is set even when the formula string is empty, so a node that
                            // only supplies a modulus still stops the walk and wins.
                            PjoItem.SetFound(true);

                            if (!string.IsNullOrEmpty(mExpre.GetPntRule()))
                            {
                                PjoItem.SetRules(mExpre.GetPntRule());
                            }
                        }

                        if (PjoItem.GetFound())
                            return iFound;
                    }

                    // The first step goes to the budget node's parent department, and each later
                    // step goes to that department's parent.
                    if (ParentDept == null)
                    {
                        ParentDept = mBudget.GetParentDept();
                    }
                    else
                    {
                        ParentDept = ParentDept.GetParentDept();
                    }

                    if (ParentDept == null)
                        return 0;

                    sPart = ParentDept.GetPartID();
                }

                return 0;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Checks a fee table by running a test calculation only, without storing results. An
        /// optional formula override is applied to sItemID first. It returns false when any item
        /// is marked failed afterwards. When the floor has no current department, a
        /// temporary department with a single task is built so the calculation has a unit to run
        /// against.
        /// </summary>
        public bool DetectionFareTabExpress(cFareTab wFareTab, string dSort, string sItemID, string sExpress)
        {
            bool bPass = true;
            cDept CalDept = null;
            CalculateFareTab mCalc = null;
            try
            {
                if (wFareTab == null)
                    return false;
                if (wFareTab.GetFareItems() == null)
                    return false;

                // The override is applied to every non-deleted item whose code matches
                // case-insensitively, and it stays on those items in wFareTab after the check.
                if (!string.IsNullOrEmpty(sItemID))
                {
                    foreach (cFareItem mItem in wFareTab.GetFareItems().Values)
                    {
                        if ((mItem != null) && (!mItem.IsDelete()) && (string.Compare(mItem.GetCode(), sItemID, true) == 0))
                        {
                            mItem.__n01485efd6a05ab365aec7ee8(sExpress);
                        }
                    }
                }

                // Failed flags are cleared first so only failures from this run decide the result.
                foreach (cFareItem mItem in wFareTab.GetFareItems().Values)
                {
                    mItem.SetFailed(false);
                }

                CalDept = this.GetWorkDept();
                if (this.GetWorkDept() == null)
                {
                    CalDept = new cDept();
                    CalDept.SetExpreLocked(true);
                    cTask mTask = new cTask();
                    mTask.set_dWorkAmount(1.0);
                    CalDept.AddTaskInfo(mTask, true, -1);
                }

                wFareTab.ᜂ(false);

                mCalc = new CalculateFareTab();
                mCalc.NowFloor = this;
                // The table is handed to the floor before the calculator's own fields are set and
                // any calculation runs.
                mCalc.NowFloor.AcceptFareTab(wFareTab);
                mCalc.QFTab = wFareTab;
                mCalc.mOlnyCheck = true;
                mCalc.CalculateFare = 0;
                mCalc.m_CalDept = CalDept;
                mCalc.m_CalTask = null;

                // With no sort given, tables with FareArea above 0 compute only sort "c"; others
                // compute "a" and then "c". A given sort is computed alone.
                if (string.IsNullOrEmpty(dSort))
                {
                    if (wFareTab.GetFareArea() > 0)
                    {
                        mCalc.CalcSort = "c";
                        mCalc.CalculateQFResult();
                    }
                    else
                    {
                        mCalc.CalcSort = "a";
                        mCalc.CalculateQFResult();
                        mCalc.CalcSort = "c";
                        mCalc.CalculateQFResult();
                    }
                }
                else
                {
                    mCalc.CalcSort = dSort;
                    mCalc.CalculateQFResult();
                }

                mCalc.CleanObjec();

                // When an item was overridden, each item's failed state is also copied onto the
                // item that ᜁ returns for its sequence number and "SWBSID".
                if (!string.IsNullOrEmpty(sItemID))
                {
                    foreach (cFareItem mItem in wFareTab.GetFareItems().Values)
                    {
                        cFareItem IdItem = wFareTab.ᜁ(mItem.GetSeqNo(), "SWBSID");
                        if (IdItem != null)
                        {
                            IdItem.SetFailed(mItem.GetFailed());
                        }
                    }
                }

                if (wFareTab.GetFareItems().Values.Where(x => x.GetFailed()).Any())
                {
                    bPass = false;
                }

                return bPass;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            finally
            {
                mCalc = null;
                CalDept = null;
            }
        }

        /// <summary>
        /// Counts child formulas under mDept, stopping early at 3 and returning 3. Descendant
        /// departments are checked first, and only when the system item has more than one ProList
        /// row. Then it checks the item's formulas whose part lies under mDept. Each child is added
        /// through ᜃ and counted with GetSonCount.
        /// </summary>
        private int CountChildExpress(cFareTab mFareTab, cFareItem PjoItem, cDept mDept)
        {
            try
            {
                if (PjoItem == null)
                    return 0;

                PjoItem.ᜀ(0);

                if (mFareTab == null)
                    return 0;
                if (fDepts == null)
                    return 0;
                if (mDept == null)
                    return 0;

                cFareItem SysItem = mFareTab.GetNameFareItem(PjoItem.GetCode());
                if (SysItem == null)
                    return 0;

                cTask SonTask = null;
                cDept SonDept = null;
                cFareItem SonItem = null;

                if ((SysItem.GetProList() != null) && (SysItem.GetProList().Count > 1))
                {
                    // Descendants are found by Xuhao prefix: mDept Xuhao "2" gives "2.", matching
                    // "2.1" and "2.1.3" but not "21".
                    string sPrefix = mDept.GetXuhao() + ".";

                    ArrayList DoneList = new ArrayList();
                    foreach (cDept sDept in fDepts.Values.Where(d => d.GetXuhao() != null && d.GetXuhao().StartsWith(sPrefix)))
                    {
                        // DoneList holds sort codes already handled, so two departments sharing a
                        // sort code are resolved only once.
                        if (!DoneList.Contains(sDept.GetSortCode()))
                        {
                            DoneList.Add(sDept.GetSortCode());
                            // The recursive call passes false for child checking, so counting goes
                            // down only one level.
                            SonItem = GetPjoFareExpress(mFareTab, PjoItem.GetCode(), sDept.GetPartID(), false);
                            if (SonItem != null)
                            {
                                PjoItem.ᜃ(SonItem);
                                if (PjoItem.GetSonCount() >= 3)
                                    return 3;
                            }
                        }
                    }
                }

                // With floor setting 34 equal to 2 and mDept below node type 50, task formulas
                // (part IDs starting with "T") and departments of node type 50 or more are
                // skipped.
                bool OnlyDept = (this.GetFloorSetting(34) == 2) && (mDept.GetNodeType() < 50);

                // IncSelf is true so mDept's own part ID is not excluded; formulas with no part ID
                // may be returned but are skipped below.
                List<cFareExpre> ExpreList = GetItemExpres(SysItem, mDept.GetPartID(), true);
                if (ExpreList != null)
                {
                    foreach (cFareExpre mExpre in ExpreList)
                    {
                        if (string.IsNullOrEmpty(mExpre.GetPartID()))
                            continue;

                        if (mExpre.GetPartID().StartsWith("T"))
                        {
                            if (OnlyDept)
                                continue;
                            SonTask = this.GetObjectTask(mExpre.GetPartID());
                            if (SonTask == null)
                                continue;
                            if (!IncludeChild(SonTask, mDept.GetPartID()))
                                continue;
                        }
                        else
                        {
                            SonDept = this.GetObjectDept(mExpre.GetPartID());
                            if (SonDept == null)
                                continue;
                            if ((OnlyDept && (SonDept.GetNodeType() >= 50)) || (!IncludeChild(SonDept, mDept.GetPartID())))
                                continue;
                        }

                        // Each accepted formula is wrapped in a fresh item holding only its
                        // modulus and formula string.
                        SonItem = new cFareItem();
                        SonItem.SetModulus(mExpre.GetModulus());
                        SonItem.__n01485efd6a05ab365aec7ee8(mExpre.GetExpressStr());
                        PjoItem.ᜃ(SonItem);
                        if (PjoItem.GetSonCount() >= 3)
                            return 3;
                    }
                }

                return PjoItem.GetSonCount();
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the non-deleted formulas of the item that have no part ID, all of them when
        /// sPartID is empty, and otherwise those IncludeChild places under sPartID. Returns null,
        /// not an empty list, when none qualify, when the item has no formulas, and on any
        /// exception.
        /// </summary>
        public List<cFareExpre> GetItemExpres(cFareItem mFareItem, string sPartID, bool IncSelf)
        {
            try
            {
                if (mFareItem == null)
                    return null;
                if (mFareItem.GetFareExpres() == null)
                    return null;

                List<cFareExpre> ExpreList = null;
                bool bAdd = false;
                foreach (cFareExpre mExpre in mFareItem.GetFareExpres().Values)
                {
                    if (mExpre.GetIsDelete())
                        continue;

                    if (string.IsNullOrEmpty(mExpre.GetPartID()))
                    {
                        bAdd = true;
                    }
                    else if (string.IsNullOrEmpty(sPartID))
                    {
                        bAdd = true;
                    }
                    else
                    {
                        // With IncSelf false, the formula whose part ID equals sPartID (ignoring
                        // case) is left out.
                        if (!IncSelf && (string.Compare(sPartID, mExpre.GetPartID(), true) == 0))
                            continue;
                        bAdd = IncludeChild(mExpre.GetPartID(), sPartID);
                    }

                    if (bAdd)
                    {
                        if (ExpreList == null)
                        {
                            ExpreList = new List<cFareExpre>();
                        }
                        ExpreList.Add(mExpre);
                    }
                }

                return ExpreList;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// For each item in the floor's table, takes the first rule row whose condition holds and
        /// writes its formula, modulus and rule data into mFareset under the item's code, creating
        /// or updating the entry. Items with no matching row are left as they are. An empty
        /// sFareValue falls back to the fare set's own value.
        /// </summary>
        public void CreateNodeFareExpre(cFareSet mFareset,string sFareValue)
        {
            if ((mFareset != null) && ((this.GetFareTab() != null) && (this.GetFareTab().GetFareItems() != null)))
            {
                cFareExpre nExpre;
                cFareExpre DefExpre;
                if (string.IsNullOrEmpty(sFareValue))
                {
                    sFareValue = mFareset.GetFare();
                }

                foreach (cFareItem nItem in this.GetFareTab().GetFareItems().Values)
                {
                    // CheckFarecaseAnnal rebuilds m_FareDictionary from sFareValue on each call,
                    // so every item's conditions are tested against that value.
                    DefExpre = this.CheckFarecaseAnnal(this.GetFareTab(), nItem, sFareValue);
                    if (DefExpre != null)
                    {
                        nExpre = null;
                        if (mFareset.GetExpres() == null)
                        {

                            mFareset.SetExpres(new Dictionary<string, cFareExpre>());
                        }
                        if (!mFareset.GetExpres().ContainsKey(nItem.GetCode()))
                        {
                            nExpre = new cFareExpre();
                            // The part ID is set to the item code, so the dictionary key and the
                            // stored part ID agree.
                            nExpre.SetPartID(nItem.GetCode());
                            nExpre.ᜅ(DefExpre.GetExpressStr());
                            nExpre.SetRuleData(DefExpre.GetPntRule());

                            nExpre.SetModulus(DefExpre.GetModulus());
                            mFareset.GetExpres().Add(nExpre.GetPartID(), nExpre);
                        }
                        else
                        {
                            nExpre = mFareset.GetExpres()[nItem.GetCode()];
                            nExpre.ᜅ(DefExpre.GetExpressStr());
                            nExpre.SetModulus(DefExpre.GetModulus());
                            nExpre.SetRuleData(DefExpre.GetPntRule());
                        }


                        // FVals are recomputed from the table for both new and updated entries, so
                        // they follow the formula just written.
                        nExpre.SetFVals(this.GetFareTab().ᜁ(nExpre.GetExpressStr(), false));

                    }
                }

            }
        }


        /// <summary>
        /// Returns a new cFareExpre built from the first ProList row that has a condition and for
        /// which CheckCondition does not return a negative value. Returns null when there are no
        /// rows, no dictionary, or no row passes; rows with an empty condition never match.
        /// </summary>
        private cFareExpre CheckFarecaseAnnal(cFareTab mFTab, cFareItem mFareRow, string sFareValue)
        {
            try
            {
                if (mFTab == null)
                    return null;

                if (mFareRow == null)
                    return null;

                if (mFareRow.GetProList() == null)
                    return null;

                if (mFareRow.GetProList().Count == 0)
                    return null;

                cFareExpre AnnalExpress = null;
                // The dictionary is rebuilt from sFareValue without a department, and the
                // conditions below are checked against it.
                BuildFareDictionary(null, sFareValue);
                
                // 判断公式条件，条件成立就保存整条公式
                // 返回一个临时变量，保存表格制度的数据 
                // 一个表格制度内必然存在多行制度
                if (m_FareDictionary == null)
                    return null;
                if (m_FareDictionary.GetDictionary() == null)
                    return null;
                if (m_FareDictionary.GetDictionary().Count == 0)
                    return null;

                foreach (cFarePro Fs in mFareRow.GetProList())
                {

                   
                    if (string.IsNullOrEmpty(Fs.GetCondition()))
                        continue;

                    int v1 = CheckCondition(mFTab, Fs);
                    if (v1 < 0)
                        continue;

                    


                    // A row with no formula gets the item's assigned value written back into the
                    // row itself, so the row keeps it after this call.
                    if (string.IsNullOrEmpty(Fs.GetExpres()))
                    {
                        Fs.SetExpres(mFareRow.GetAssignedJVal());
                    }

                    if (Fs.ᜃ())
                    {
                        Fs.SetFVals(mFTab.ᜁ(Fs.GetExpres(), false));
                    }


                    AnnalExpress = new cFareExpre();
                    // ItemID takes the row's ProName and TermID its ProModul, while the formula,
                    // modulus and rules are copied as they are.
                    AnnalExpress.SetItemID(Fs.GetProName());
                    AnnalExpress.ᜅ(Fs.GetExpres());
                    AnnalExpress.SetModulus(Fs.GetModulus());
                    AnnalExpress.SetRuleData(Fs.GetRules());
                   // 2017-07-07 记录当时计算公式制度的上级部门
                    AnnalExpress.SetTermID(Fs.GetProModul());

                    // 公式表达式 变量修改
                    if (!string.IsNullOrEmpty(Fs.GetMBound()))
                    {
                        // A nonzero result of ᜀ with floor setting 22 and the row's MBound
                        // replaces the modulus; 0 keeps the row's own modulus.
                        double tvd = AnnalExpress.ᜀ(this.GetFloorSetting(22), Fs.GetMBound());
                        if (tvd != 0)
                        {
                            AnnalExpress.SetModulus(tvd);
                        }
                    }
                    // The first passing row wins, so ProList order sets the priority between rows.
                    break;
                }


                return AnnalExpress;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Walks from the floor's department with nDept's part ID up through parents, stopping at
        /// departments that have a PjFareSet or node type 0. There it returns the fare set keyed by
        /// the speciality, or else the first set with formulas. If that department has neither, the
        /// walk continues upward. It returns null when the chain ends or a stopping department has
        /// no fare sets even after _BuildFareText.
        /// </summary>
        public cFareSet GetNodeFareSetup(cDept nDept, string uSpeciality)
        {
            try
            {
                if (nDept == null)
                    return null;
                if (string.IsNullOrEmpty(uSpeciality))
                {
                    // With no speciality given, the department's own specialty from
                    // GetFareSpecialty is used as the lookup key.
                    uSpeciality = this.GetFareSpecialty(nDept);
                }
                // The walk starts from the department registered on the floor for this part ID
                // rather than from the nDept object passed in.
                cDept deptParent = this.GetObjectDept(nDept.GetPartID());


                while (deptParent != null)
                {
                    if (!string.IsNullOrEmpty(deptParent.GetPjFareSet()) || (deptParent.GetNodeType() == 0))
                    {
                        // 2016-09-02 增加检测制度键是否存在
                        if (deptParent.ᜌ() == null)
                        {
                            _BuildFareText(deptParent);
                        }
                        if (deptParent.ᜌ() == null)
                            return null;

                        if (deptParent.ᜌ().ContainsKey(uSpeciality))
                        {
                            return deptParent.ᜌ()[uSpeciality];
                        }
                        else
                        {
                            foreach (cFareSet tTabSet in deptParent.ᜌ().Values)
                            {                               
                                if (tTabSet.GetExpres() != null)
                                {
                                    return tTabSet;
                                }

                            }
                        }

                         
                    
                    }

                    // A department that does not qualify, or whose fare sets offer nothing usable,
                    // passes the search on to its parent.
                    deptParent = deptParent.GetParentDept();



                }
                

                return null;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

    }
}
