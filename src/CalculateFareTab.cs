/*
 * Computes the amounts of a fare table's items for one task or dept of a floor and writes the
 * totals back onto that target. A caller sets NowFloor (which loads QFTab), CalcSort,
 * CalculateFare and either m_CalTask or m_CalDept, then calls CalculateQFResult. For each sort
 * code, the code loads parameters, resets the items and parses their expressions into medialFare
 * entries. It then evaluates the items in GetPaiXu order with an evaluator chosen by floor
 * version, pushes changes up summary chains and calls WriteFareValue. A per-item done flag (IsJS)
 * orders the work; FormateItems and the variable cache temExpreResult last for one run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cJKBasicDB;
using cJKBasicTableMould;
using cJkBasicObject;
using System.Data;
using System.Windows.Forms;

namespace evroLio
{
    //计算取费项目;
    public class CalculateFareTab
    {
        #region  属性
        /// <summary>
        /// Floor that supplies the fare table, floor settings, version checks and the shared
        /// calculation-variable object; it is set through NowFloor so that the table and the single
        /// flag follow it.
        /// </summary>
        private cValidFloor m_NowFloor = null;
        /// <summary>
        /// Fare table whose items are computed and written. The NowFloor setter replaces it with
        /// the floor's table whenever a non-null floor is set, so a table set through QFTab before
        /// that is overwritten.
        /// </summary>
        private cJkBasicObject.cFareTab m_QFTab = null;

        /// <summary>
        /// Finalizer that drops the references held by this object and zeroes its mode and codes.
        /// </summary>
        ~CalculateFareTab()
        {
            // NowFloor is cleared first, so when CalcSort is set to an empty string further down,
            // its setter finds no floor and leaves the floor's calculation variable untouched.
            // Clearing NowFloor does not clear QFTab, which is done separately.
            NowFloor = null;
            QFTab = null;
            m_CalTask = null;
            m_Dept = null;
            ComeItemResult = null;
            FormateItems = null;
            temExpreResult = null;
            CalculateFare = 0;
            m_ExpreDept = null;
            m_LinkCode = "";
            m_DeptSort = "";
            CalcSort = "";
        }

        /// <summary>
        /// Setting a non-null floor copies the current sort into the floor's calculation variable
        /// and reloads QFTab from the floor. Setting null only clears the field.
        /// </summary>
        public cValidFloor NowFloor
        {
            get
            {
                return m_NowFloor;
            }
            set
            {
                m_NowFloor = value;
                if (m_NowFloor != null)
                {                    
                    // The single flag is true only when CalcSort is exactly "a". This comparison
                    // is case-sensitive, and a multi-sort value such as "a;c" gives false.
                    m_NowFloor.gCalculateVariable.m_Single = m_CalcSort == "a" ? true:false;
                    QFTab = m_NowFloor.GetFareTab(); 
                }
            }
        }

        public cJkBasicObject.cFareTab QFTab
        {
            get
            {
                return m_QFTab;
            }
            set
            {
                m_QFTab = value;
            }
        }

        private string m_CalcSort = "";
        /// <summary>
        /// Semicolon-separated list of sort codes that CalculateQFResult processes in order, one
        /// pass per code. Setting it keeps the floor's single flag in step, so NowFloor and
        /// CalcSort may be set in either order.
        /// </summary>
        public string CalcSort
        {
            get
            {
                return m_CalcSort;
            }
            set
            {
                m_CalcSort = value;
                if (NowFloor!=null && NowFloor.gCalculateVariable !=null)
                {
                    NowFloor.gCalculateVariable.m_Single = m_CalcSort == "a" ? true : false;
                }
            }
        }

        /// <summary>
        /// Calculation mode. Values of 3 or more read carried-in results from ComeItemResult and
        /// let summation-only items be summed in place, and 3 and 4 also let YSJFCalc decide which
        /// items to recompute. A value of 0, with floor setting 34 below 2 and a fare area above 1,
        /// makes CalculateQFResult run sorts "a" and "c".
        /// </summary>
        private int m_CalculateFare = 0;
        public int CalculateFare
        {
            get
            {
                return m_CalculateFare;
            }
            set
            {
                m_CalculateFare = value;
            }
        }

        /// <summary>
        /// Check-only mode. AssignedFare takes the check expression, getCalculateItem always
        /// answers true and the ration-type filter is skipped. JustifyTaskCalculateQF ignores user
        /// input, pending references read as 0, and WriteFareValue writes nothing.
        /// </summary>
        private bool m_mOnly = false;
        public bool mOlnyCheck
        {
            get
            {
                return m_mOnly;
            }
            set
            {
                m_mOnly = value;
            }
        }

        /// <summary>
        /// Link code of the current task or dept; it is passed to the floor when an item's
        /// expression is fetched.
        /// </summary>
        private string m_LinkCode = "";
        /// <summary>
        /// Level of the current dept, or 100 for a task. It is compared against 50 when the single
        /// flag is chosen and when WriteFareValue skips type 49 items.
        /// </summary>
        private int m_DeptLevel = 0;
        /// <summary>
        /// Reloaded from floor setting 35 at the start of each sort pass and used for most
        /// roundings of item values.
        /// </summary>
        private int m_DecPlaces = 2;//小数位数;
        /// <summary>
        /// Sort code of the current pass, taken from the split CalcSort; GetIncludeQFItems also
        /// overwrites it.
        /// </summary>
        private string m_Sort = "";
        /// <summary>
        /// Ration type of the current task or dept, passed to the floor to decide whether an item
        /// applies.
        /// </summary>
        private int dh = 0;
        /// <summary>
        /// Result of the most recent expression token, shared by CalculateQFExpress and returned by
        /// expQF on an exception.
        /// </summary>
        private string m_ExpResult = "";
        /// <summary>
        /// Sort code of the current task or dept, filled by getCalculateParam and
        /// CalculateAloneExpress.
        /// </summary>
        private string m_DeptSort = "";

        /// <summary>
        /// Carried-in results of the task or dept, keyed by item code, an underscore and a sort
        /// code; for item code K in sort c the key is K_c. A nonzero GetYS feeds UserInput, and
        /// GetYSValue gives the starting item value.
        /// </summary>
        private Dictionary<string, cJkBasicObject.cFareValue> m_ItemResult = null;
        private Dictionary<string, cJkBasicObject.cFareValue> ComeItemResult
        {
            get
            {
                return m_ItemResult;
            }
            set
            {
                m_ItemResult = value;
            }
        }

        /// <summary>
        /// Once created, it caches every expression item that is fetched, so later lookups for the
        /// same code skip the floor.
        /// </summary>
        private Dictionary<string, cJkBasicObject.cFareItem> ItemsDict = null;//如果指定，则以此为输入取费项目中取表达式的依据，无需从取费项目中查找表达式;
        /// <summary>
        /// Built once before the sort loop. An entry made in the first pass is reused by later
        /// passes, so its UserInput and expression come from that first pass.
        /// </summary>
        private Dictionary<string, medialFare> FormateItems = null;//转义后的取费项目，在计算一个部位下的取费项目之前，都统一格式化起来;

        /// <summary>
        /// Dept used for variable lookups by CalculateQFExpress; it defaults to m_CalDept when no
        /// dept is passed in.
        /// </summary>
        private cJkBasicObject.cDept m_ExpreDept = null;

        private cJkBasicObject.cDept m_Dept = null;
        /// <summary>
        /// Dept being calculated. Setting null releases the old dept's resources, tasks and fare
        /// values only when its isNew reports true; assigning a non-null dept never releases the
        /// previous one.
        /// </summary>
        public cJkBasicObject.cDept m_CalDept
        {
            get
            {
                return m_Dept;
            }
            set
            {
                if (value == null)
                {
                    if (m_Dept != null)
                    {
                        if (m_Dept.isNew())
                        {
                            m_Dept.SetResource(null);
                            m_Dept.m_QFTask = null;
                            m_Dept.SetFareValues(null);
                        }
                    }
                }
                m_Dept = value;
            }
        }

        private cJkBasicObject.cTask m_Task = null;
        /// <summary>
        /// When set, the calculation targets this task. getCalculateParam reads its data and wraps
        /// it in a new cDept, variables are read per task, and WriteFareValue writes to the task.
        /// </summary>
        public cJkBasicObject.cTask m_CalTask
        {
            get
            {
                return m_Task;
            }
            set
            {
                m_Task = value;
            }
        }

        /// <summary>
        /// Backing store for temExpreResult, the cache of resolved variable values.
        /// </summary>
        private List<medialFare> m_ExpreResult = null;

        /// <summary>
        /// Resets per-target state so the object can be reused for another task or dept; the floor,
        /// table, mode and check-only flag are kept.
        /// </summary>
        public void CleanObjec()
        {
            if (m_ItemResult != null)
            {
                m_ItemResult = null;
            }
            if (ItemsDict != null)
            {
                ItemsDict = null;
            }
            if (FormateItems != null)
            {
                FormateItems = null;
            }
            if (temExpreResult != null)
            {
                temExpreResult = null;
            }
            if (m_ExpreDept != null)
            {
                m_ExpreDept = null;
            }
            if (m_LinkCode != "")
            {
                m_LinkCode = "";
            }
            if (m_DeptLevel != 0)
            {
                m_DeptLevel = 0;
            }
            if (m_DeptSort != "")
            {
                m_DeptSort = "";
            }
            // Goes through the setter, so the floor's single flag becomes false when a floor with
            // a calculation variable is present.
            CalcSort = "";

            if (m_CalTask != null)
            {
                m_CalTask = null;
            }
            // Goes through the setter, so a dept whose isNew is true gets its resources, tasks and
            // fare values detached.
            if (m_CalDept != null)
            {
                m_CalDept = null; 
            }

        }
        #endregion

        #region   计算执行
        //执行取费计算;
        public bool CalculateQFResult()
        {
            // Runs the whole calculation. It returns false when the floor, calculation variable or
            // fare table is missing, or when an exception occurs; otherwise it returns true, even
            // if some items ended up failed.
            try
            {
                if (NowFloor == null)
                {
                    return false;
                }
                if (NowFloor.gCalculateVariable == null)
                {
                    return false;
                }
                // RenewProperty runs before the table check, so the variable state is cleared even
                // when the run then stops.
                NowFloor.gCalculateVariable.RenewProperty();//清除先前储存的数据;
                if (QFTab == null)
                {
                    return false;
                }
                string csort = CalcSort;

                // csort is local, so this switch to "a;c" leaves CalcSort itself unchanged.
                // Example: floor setting 34 = 1, mode 0 and fare area 2 give two passes, "a" then
                // "c", which share one ItemsDict.
                if (NowFloor.GetFloorSetting(34) < 2)
                {
                    if (this.m_CalculateFare == 0 && QFTab.GetFareArea() > 1)
                    {
                        csort = "a;c";
                        ItemsDict = new Dictionary<string, cJkBasicObject.cFareItem>();
                    }
                }

                // An empty CalcSort splits into one empty code, giving a single pass with sort "".
                string[] cd = csort.Split(';');

                #region  通用计算过程;
                // Both caches are shared by every pass of this run and are cleared in the finally
                // block, so no values survive into the next call.
                temExpreResult = new List<medialFare>();
                FormateItems = new Dictionary<string, medialFare>();

                for (int i = 0; i < cd.Length; i++)
                {
                    m_Sort = cd[i];
                    // Example: setting 35 = 4, mode 3, sort c and version 1207004 or later give 2
                    // places. The same with sort a keeps 4 unless floor setting 34 is below 2.
                    m_DecPlaces = m_NowFloor.GetFloorSetting(35);
                    if (m_Sort == "c" && this.m_CalculateFare >= 3 && NowFloor.GetVersion() >= 1207004)
                    {
                        m_DecPlaces = 2;
                    }
                    else
                    {
                        if (NowFloor.GetFloorSetting(34) < 2 && this.m_CalculateFare >= 3)
                        {
                            m_DecPlaces = 2;
                        }
                    }
                    //初始化参数;
                    getCalculateParam();

                    // getCalculateParam can finish without loading results (a deleted task, no
                    // target or an error), so an empty dictionary is put in place for the code
                    // that indexes it.
                    if (ComeItemResult == null)
                    {
                        ComeItemResult = new Dictionary<string, cJkBasicObject.cFareValue>();
                    }
                    // itemCalcSetting returns how many items still need computing. When it is 0,
                    // nothing is evaluated and WriteFareValue is not called for this sort;
                    // otherwise floor version picks the older or the newer evaluator.
                    if (itemCalcSetting() != 0)
                    {
                        if (NowFloor.GetVersion() < 1208000)
                        {
                            OneBudGetQFVal();//计算;
                        }
                        else
                        {
                            JustifyTaskCalculateQF();
                        }
                    }
                }
                #endregion
                return true;
            }
            catch (Exception e)
            {
                // Errors are shown to the user and reported as false; the finally block still
                // clears the run caches.
                MessageBox.Show("取费计算失败！\n" + e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                temExpreResult = null;
                FormateItems = null;
            }
        }

        //初始化参数;		
        private void getCalculateParam()
        {
            // Loads the target's link code, level, carried-in results, sort code and ration type.
            // A task wins over a dept: it is wrapped in a fresh cDept holding only that task, so
            // later code can treat both alike. A deleted task, or no task and no dept, returns
            // early and keeps the earlier field values. Errors are shown, not thrown.
            try
            {
                if (QFTab == null)
                {
                    return;
                }
                if (m_CalTask != null)
                {
                    if (m_CalTask.isDelete)
                    {
                        return;
                    }
                    m_LinkCode = m_CalTask.GetLinkCode();
                    m_DeptLevel = 100;

                    ComeItemResult = m_CalTask.GetOwnItemsExtCode();

                    m_DeptSort = m_CalTask.GetSortCode();

                    // Assigning a non-null dept does not run the release step of the m_CalDept
                    // setter, so a previous dept is simply replaced.
                    m_CalDept = new cDept();
                    m_CalDept.ByBooleanClearTask(true);
                    m_CalDept.InsertTask(m_CalTask, true, -1);
                    dh = m_CalTask.GetRationType();
                }
                else
                {
                    if (m_CalDept == null)
                    {
                        return;
                    }
                    ComeItemResult = m_CalDept.GetOwnItemsExtCode();
                    m_LinkCode = m_CalDept.GetLinkCode();
                    m_DeptLevel = m_CalDept.GetLevel();
                    m_DeptSort = m_CalDept.GetSortCode();
                    dh = m_CalDept.GetRationType();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("初始化取费项目失败！\n" + e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //项目中获得取费结果;
        private int itemCalcSetting()
        {
            // Prepares every non-deleted item, in GetSortNo order, for the current sort. Each item
            // is marked done with value 0, takes its carried-in values and gets a medialFare; the
            // items that must be computed are then marked not done. Returns their count, or 0 when
            // the floor or table is missing or an exception occurs.
            try
            {
                if (NowFloor == null)
                {
                    return 0;
                }
                if (QFTab == null)
                {
                    return 0;
                }
                if (QFTab.GetItems() == null)
                {
                    return 0;
                }

                medialFare mFare = null;
                // NX stays 0 below mode 3, so carried-in values are read only in modes 3 and
                // above.
                int NX = 0;
                if (this.m_CalculateFare >= 3)
                {
                    NX = this.m_CalculateFare;
                }

                double dgs = 0;
                string ffcod = "";
                int itemC = 0;

                foreach (cJkBasicObject.cFareItem QFItem in QFTab.GetItems().Values.OrderBy(a => a.GetSortNo()).Where(a => !a.IsDelete()))
                {
                    // Every item starts done; only the mode switch below clears the flag, so items
                    // it leaves alone keep their carried-in value and are skipped by the
                    // evaluators.
                    QFItem.SetJS(true);

                    //清除当前已得的取费额;
                    QFItem.SetItemValue(0);

                    dgs = 0;

                    if (ComeItemResult != null && NX > 0)
                    {
                        // Mode 3: UserInput comes from the key for the current sort. The starting
                        // value comes from the "_a" key when the fare area is 1 and ISJS is true,
                        // otherwise from the current sort. Example: code K, sort c, area 1 and
                        // ISJS true take UserInput from K_c and the value from K_a.
                        if (NX == 3)
                        {
                            ffcod = QFItem.GetCode() + "_" + m_Sort;

                            if (ComeItemResult.ContainsKey(ffcod) && ComeItemResult[ffcod].GetYS() != 0)
                            {
                                dgs = ComeItemResult[ffcod].GetYS();
                            }

                            if (QFTab.GetFareArea() == 1 && QFItem.ISJS())
                            {
                                ffcod = QFItem.GetCode() + "_a";
                            }
                            else
                            {
                                ffcod = QFItem.GetCode() + "_" + m_Sort;
                            }
                        }
                        else
                        {
                            // Modes above 3 read UserInput only in sort c, from the "_c" key, and
                            // always take the starting value from the "_a" key.
                            if (m_Sort == "c")
                            {
                                ffcod = QFItem.GetCode() + "_c";
                                if (ComeItemResult.ContainsKey(ffcod) && ComeItemResult[ffcod].GetYS() != 0)
                                {
                                    dgs = ComeItemResult[ffcod].GetYS();
                                }
                            }

                            ffcod = QFItem.GetCode() + "_a";
                        }

                        // This starting value is what the evaluators compare the new value against
                        // to decide whether dependent items must be reset.
                        if (ComeItemResult.ContainsKey(ffcod))
                        {
                            QFItem.SetItemValue(ComeItemResult[ffcod].GetYSValue());
                        }
                    }

                    if (FormateItems == null)
                    {
                        FormateItems = new Dictionary<string, medialFare>();
                    }

                    // An entry is made once per item code per run; when its UserInput is nonzero,
                    // it later replaces expression evaluation.
                    if (this.FormateItems.ContainsKey(QFItem.GetCode()) == false)
                    {
                        mFare = new medialFare();
                        mFare.ID = QFItem.GetCode();
                        mFare.FactID = QFItem.GetPJOID();
                        mFare.sName = QFItem.GetName();
                        mFare.UserInput = dgs;
                        mFare.mItemType = QFItem.GetItemType();

                        FormateItems.Add(mFare.ID, mFare);
                        this.AssignedFare(mFare);
                    }
                    else
                    {
                        mFare = FormateItems[QFItem.GetCode()];
                    }

                    // Modes 3 and 4 leave the recompute decision to YSJFCalc; every other mode
                    // recomputes all items. Example: mode 0 with five non-deleted items returns 5.
                    switch (this.m_CalculateFare)
                    {
                        case 3:
                        case 4:
                            YSJFCalc(QFItem, mFare);
                            //需要重新计算的取费项目;
                            if (QFItem.IsJS() == false)
                            {
                                itemC = itemC + 1;
                            }
                            break;
                        default:
                            QFItem.SetJS(false);
                            //需要重新计算的取费项目;
                            itemC = itemC + 1;
                            break;
                    }
                }

                return itemC;
            }
            catch (Exception e)
            {
                MessageBox.Show("初始化取费项目失败！\n" + e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 0;
            }
        }

        /// <summary>
        /// Decides, for modes 3 and 4, whether an item is recomputed (done flag cleared) or keeps
        /// its carried-in value. The rules differ across three floor-version bands: below 1207005,
        /// 1208000 and above, and the band between them.
        /// </summary>
        private void YSJFCalc(cJkBasicObject.cFareItem QFItem, medialFare midItem)
        {
            // In the oldest band, only summation-only items (a child set present and no parsed
            // expression) are recomputed.
            if (NowFloor.GetVersion() < 1207005)
            {
                if (QFItem.GetAssignedFVal() != null && midItem.FormatExpre == null)
                {
                    QFItem.SetJS(false);
                }
            }
            else if (NowFloor.GetVersion() >= 1208000)
            {
                if (QFItem.GetAssignedFVal() != null && midItem.FormatExpre == null)
                {
                    QFItem.SetJS(false);
                }
                else
                {
                    // In sort c, manual items are recomputed, and so are hand-written items whose
                    // ISJS is false; both return here without the type check below.
                    if (this.m_Sort == "c")
                    {
                        if (QFItem.IsManual() == true)
                        {
                            QFItem.SetJS(false);
                            return;
                        }
                        else
                        {
                            if (QFItem.IsHandWrite() == true && QFItem.ISJS() == false)
                            {
                                QFItem.SetJS(false);
                                return;
                            }
                        }
                    }

                    // Type 49 is always recalculated. Other items are recalculated only when their
                    // expression holds no variable factor (exType 2); items with one keep the value
                    // carried in from ComeItemResult.
                    if (QFItem.GetItemType() == 49)
                    {
                        QFItem.SetJS(false);
                    }
                    else
                    {
                        if (HaveComeYSJFJOB(midItem.FormatExpre, 2) == false)
                        {
                            QFItem.SetJS(false);
                        }
                    }

                }
            }
            else
            {
                // In the middle band, items are recomputed only when the item applies to every
                // leaf under the dept, and then only summation-only items or, in sort c, manual
                // items.
                if (GetPjoQFResultDep(m_CalDept, QFItem) == true)
                {
                    if (QFItem.GetAssignedFVal() != null && midItem.FormatExpre == null)
                    {
                        QFItem.SetJS(false);
                    }
                    else
                    {
                        if (QFItem.IsManual() == true && this.m_Sort == "c")
                        {
                            QFItem.SetJS(false);
                        }
                    }
                }
            }
        }

        //取费项目的表达式;
        private void AssignedFare(medialFare mFare)
        {
            // Fills a medialFare with the item's expression text, parsed tokens and modulus. The
            // expression item comes from ItemsDict when it holds the code, else from the floor,
            // and is then cached when ItemsDict exists. If no expression item is found, the entry
            // stays empty; exceptions are swallowed, so a partly filled entry is kept.
            try
            {
                if (NowFloor == null)
                {
                    return;
                }
                if (QFTab == null)
                {
                    return;
                }
                if (QFTab.GetItems() == null)
                {
                    return;
                }
                if (mFare == null)
                {
                    return;
                }

                cJkBasicObject.cFareItem expItem = null;
                if (ItemsDict == null)
                {
                    expItem = NowFloor.GetPjoFareExpress(QFTab, mFare.ID, m_LinkCode, false);
                    if (expItem == null)
                    {
                        return;
                    }
                }
                else if (ItemsDict.ContainsKey(mFare.ID))
                {
                    expItem = ItemsDict[mFare.ID];
                }
                else
                {
                    expItem = NowFloor.GetPjoFareExpress(QFTab, mFare.ID, m_LinkCode, false);
                    if (expItem == null)
                    {
                        return;
                    }
                    ItemsDict.Add(mFare.ID, expItem);
                }

                bool needFormat = false;
                // Check-only mode uses the check expression and always reparses it, because no
                // tokens are taken from GetFVals in that mode.
                if (mOlnyCheck)
                {
                    mFare.Expressions = expItem.GetCheckExpre();
                    needFormat = true;
                }
                else
                {
                    mFare.Expressions = expItem.GetAssignedJVal();
                    mFare.FormatExpre = expItem.GetFVals();
                    needFormat = expItem.NeedFormat();
                }
                // GetJvalXS is a percentage: 100 gives modulus 1 and 85 gives 0.85. The evaluators
                // multiply computed values by it.
                mFare.Modulus = expItem.GetJvalXS() / 100d;

                // With no expression text, any tokens already taken from GetFVals are kept as they
                // are.
                if (string.IsNullOrEmpty(mFare.Expressions))
                {
                    return;
                }
                if (needFormat)
                {
                    mFare.FormatExpre = QFTab.ReformatExprs(mFare.Expressions, false);
                }
            }
            catch
            {
            }
        }

        #endregion

        #region 取费结果计算
        /// <summary>
        /// Older single-pass evaluator, used below floor version 1208000. Each item that is not
        /// done yet is filtered by sort, ration type and mode, valued from user input, its
        /// expression or its carried value, then rounded and stored. A value that moves resets the
        /// items that reference it, and summary parents are rebuilt. Items whose expression cannot
        /// be resolved yet are marked failed. Returns false only on an exception.
        /// </summary>
        private bool OneBudGetQFVal()
        {
            try
            {
                double fx = 0, fx1 = 0;
                string fg = "";

                medialFare mFare = null;

                double mdx = 1;//取费额小数乘积;

                foreach (cJkBasicObject.cFareItem curItem in QFTab.GetItems().Values.OrderBy(a => a.GetPaiXu()))
                {
                    curItem.SetFailed(false);

                    if (curItem.IsJS())
                    {
                        continue;
                    }
                    // In sort a, items whose ISJS is false are left not done and not failed.
                    if (m_Sort == "a" && curItem.ISJS() != true)
                    {
                        continue;
                    }

                    fx1 = curItem.GetItemValue();

                    // Items that do not apply to the target's ration type get value 0 and are
                    // marked done, and their summary parent is rebuilt.
                    if (m_mOnly != true)
                    {
                        if (NowFloor.GetCalculateItemType(curItem, dh) != true)
                        {
                            curItem.SetJS(true);
                            curItem.SetItemValue(0);
                            if (string.IsNullOrEmpty(curItem.GetSummaryCode()) == false)
                            {
                                GetJCPAsum(curItem);
                            }
                            continue;
                        }
                    }
                    // Items without a medialFare keep their value and count as done.
                    if (FormateItems.ContainsKey(curItem.GetCode()) == false)
                    {
                        curItem.SetJS(true);
                        continue;
                    }
                    //转换后的取费项目;
                    mFare = FormateItems[curItem.GetCode()];

                    // Floors below version 1207005, in modes 3 and up, mark items with a modulus
                    // below 1 as done and keep their carried value.
                    if (NowFloor.GetVersion() < 1207005 && this.m_CalculateFare >= 3 && mFare.Modulus < 1)
                    {
                        curItem.SetJS(true);
                        continue;
                    }

                    fx = 0;
                    // A summation-only item in mode 3 or above is summed from its children and its
                    // summary chain is climbed. It does not go through the rounding or failed
                    // marking below.
                    if (curItem.GetAssignedFVal() != null &&
                        string.IsNullOrEmpty(curItem.GetAssignedJVal()) == true &&
                        this.m_CalculateFare >= 3
                        )
                    {
                        BudgetCellConHandleDeal(curItem);
                        continue;
                    }

                    // A nonzero user input is taken as the value, with no modulus applied.
                    if (mFare.UserInput != 0)
                    {
                        fx = mFare.UserInput;
                        curItem.SetJS(true);
                        mdx = 1;
                    }
                    else
                    {
                        mdx = 1;
                        // When getCalculateItem is false, the expression is not used and the value
                        // is 0. The exception is version 1207006 onward in modes 3 and up, where
                        // the carried value is kept.
                        if (getCalculateItem(curItem) == false)
                        {
                            curItem.SetJS(true);
                            if (NowFloor.GetVersion() < 1207006)
                            {
                                fx = 0;
                            }
                            else
                            {
                                if (this.m_CalculateFare >= 3)
                                {
                                    fx = curItem.GetItemValue();
                                }
                                else
                                {
                                    fx = 0;
                                }
                            }
                        }
                        else
                        {
                            //以小数计数，所以乘积总和后计取的数额才准确;
                            mdx = mFare.Modulus;

                            // An empty result means a referenced item is not done yet, and "err"
                            // means an unknown reference or a failed variable. In both cases the
                            // item stays not done and is marked failed below.
                            if (!string.IsNullOrEmpty(mFare.Expressions))
                            {
                                fg = CalculateQFExpress(mFare, null);
                                if (!string.IsNullOrEmpty(fg) && string.Compare(fg, "err", true) != 0)
                                {
                                    curItem.SetJS(true);
                                    fx = Convert.ToDouble(fg);
                                }
                            }
                            else
                            {
                                // With no expression, the item counts as done with value 0 when
                                // GetCalculateItem for this sort is false; otherwise it is marked
                                // failed.
                                curItem.SetJS(!curItem.GetCalculateItem(m_Sort));
                            }
                        }
                    }

                    if (curItem.IsJS() == true)
                    {
                        curItem.SetFailed(false);
                        // A modulus of 1 rounds to m_DecPlaces. Any other modulus rounds the
                        // product to 2 places from version 1207004, else to m_DecPlaces. Example:
                        // value 1250 with modulus 0.035 gives 43.75.
                        if (mdx == 1)
                        {
                            curItem.SetItemValue(Math.Round(fx, m_DecPlaces, MidpointRounding.AwayFromZero));
                        }
                        else
                        {
                            if (NowFloor.GetVersion() >= 1207004)
                            {
                                curItem.SetItemValue(Math.Round(fx * mdx, 2, MidpointRounding.AwayFromZero));
                            }
                            else
                            {
                                curItem.SetItemValue(Math.Round(fx * mdx, m_DecPlaces, MidpointRounding.AwayFromZero));
                            }
                        }
                        // A change above 0.001 from the starting value resets to not done those
                        // done items that reference this item's expression code.
                        if (Math.Abs((fx1 - curItem.GetItemValue())) > 0.001)
                        {
                            BudgetHandInTheSum(curItem.GetExpCode());
                        }

                        if (string.IsNullOrEmpty(curItem.GetSummaryCode()) == false)
                        {
                            GetJCPAsum(curItem);
                        }
                    }
                    else
                    {
                        curItem.SetFailed(true);
                    }
                }
                // Totals are written even when some items failed.
                WriteFareValue();
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("取费计算失败！\n" + e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Newer evaluator, used from floor version 1208000. It follows the same walk as
        /// OneBudGetQFVal, but items outside the current sort are marked done untouched and user
        /// input is ignored in check-only mode. An item with no usable expression keeps its value,
        /// falling back to the "_a" carry in sort c, and this method does not itself reset
        /// referencing items after a change. Returns false only on an exception.
        /// </summary>
        private bool JustifyTaskCalculateQF()
        {
            try
            {
                double fx = 0, yf = 0;
                string fg = "";
                bool xsfls = false;

                // l is the rounding used for modulus products: 2, or floor setting 35 (at least 2)
                // above version 1208000 in modes below 4. Example: setting 35 = 0 gives 2, and
                // setting 35 = 4 gives 4.
                int l = 2;//小数位数;
                if (NowFloor.GetVersion() > 1208000 && this.m_CalculateFare < 4)
                {
                    l = m_NowFloor.GetFloorSetting(35);
                    if (l < 2)
                    {
                        l = 2;
                    }
                }

                medialFare mFare = null;
                double mdx = 1;//取费额小数乘积;

                foreach (cJkBasicObject.cFareItem cFis in QFTab.GetItems().Values.OrderBy(a => a.GetPaiXu()))
                {
                    cFis.SetFailed(false);

                    if (cFis.IsJS())
                    {
                        continue;
                    }

                    if (m_mOnly != true)
                    {
                        if (NowFloor.GetCalculateItemType(cFis, dh) != true)
                        {
                            cFis.SetJS(true);
                            cFis.SetItemValue(0);
                            if (string.IsNullOrEmpty(cFis.GetSummaryCode()) == false)
                            {
                                GetJCPAsum(cFis);
                            }
                            continue;
                        }
                    }

                    if (FormateItems.ContainsKey(cFis.GetCode()) == false)
                    {
                        cFis.SetJS(true);
                        continue;
                    }

                    mFare = this.FormateItems[cFis.GetCode()];
                    // Sort a keeps only ISJS items and sort c only hand-written ones. The rest are
                    // marked done with their current value and still rebuild their summary parent.
                    if ((m_Sort == "a" && cFis.ISJS() != true) ||
                        (m_Sort == "c" && cFis.IsHandWrite() != true))
                    {
                        cFis.SetJS(true);
                        if (string.IsNullOrEmpty(cFis.GetSummaryCode()) == false)
                        {
                            GetJCPAsum(cFis);
                        }
                    }
                    else
                    {
                        if (cFis.IsJS() == false)
                        {
                            yf = cFis.GetItemValue();
                            //取费额之和;								
                            fx = 0;
                            // Summation-only items in mode 3 and above are summed and climbed by
                            // BudgetCellConHandleDeal, and they skip the rounding and failed
                            // marking below.
                            if (cFis.GetAssignedFVal() != null &&
                                string.IsNullOrEmpty(cFis.GetAssignedJVal()) == true &&
                                this.m_CalculateFare >= 3)
                            {
                                BudgetCellConHandleDeal(cFis);
                            }
                            else
                            {
                                if (mFare.UserInput != 0 && m_mOnly != true)
                                {
                                    fx = mFare.UserInput;
                                    cFis.SetJS(true);
                                    mdx = 1;
                                }
                                else
                                {
                                    if (!getCalculateItem(cFis))
                                    {
                                        mdx = 1;
                                        fx = cFis.GetItemValue();
                                        // Example: item K in sort c with value 0 and a carry K_a
                                        // whose GetYSValue is 500 takes 500, then rounds it to
                                        // m_DecPlaces.
                                        if (m_Sort == "c" && fx == 0)
                                        {
                                            if (ComeItemResult.ContainsKey(cFis.GetCode() + "_a"))
                                            {
                                                fx = ComeItemResult[cFis.GetCode() + "_a"].GetYSValue();
                                            }
                                        }
                                        cFis.SetJS(true);
                                    }
                                    else
                                    {
                                        //以小数计数，所以乘积总和后计取的数额才准确;
                                        mdx = mFare.Modulus;

                                        if (!string.IsNullOrEmpty(mFare.Expressions))
                                        {
                                            fg = this.CalculateQFExpress(mFare, null);
                                            if (string.IsNullOrEmpty(fg) == false && string.Compare(fg, "err", true) != 0)
                                            {
                                                cFis.SetJS(true);
                                                fx = Convert.ToDouble(fg);
                                            }
                                        }
                                        else
                                        {
                                            cFis.SetJS(!cFis.GetCalculateItem(m_Sort));
                                        }
                                    }
                                }

                                if (cFis.IsJS() == true)
                                {
                                    // Values without a modulus round to m_DecPlaces, and products
                                    // with a modulus round to l.
                                    if (mdx == 1)
                                    {
                                        cFis.SetItemValue(Math.Round(fx, m_DecPlaces, MidpointRounding.AwayFromZero));
                                    }
                                    else
                                    {
                                        cFis.SetItemValue(Math.Round(fx * mdx, l, MidpointRounding.AwayFromZero));
                                    }

                                    if (string.IsNullOrEmpty(cFis.GetSummaryCode()) == false)
                                    {
                                        xsfls = true;
                                        // From version 1208105 in modes 3 and up, a value that
                                        // moved less than 0.01 from its starting value does not
                                        // rebuild its summary parent. Example: start 100.004 and
                                        // new 100.00 differ by 0.004, so there is no rebuild.
                                        if (NowFloor.GetVersion() >= 1208105 && Math.Abs(cFis.GetItemValue() - yf) < 0.01
                                            && this.m_CalculateFare >= 3)
                                        {
                                            xsfls = false;
                                        }

                                        if (xsfls == true)
                                        {
                                            GetJCPAsum(cFis);
                                        }
                                    }
                                }
                                else
                                {
                                    cFis.SetFailed(true);
                                }
                            }
                        }
                    }
                }
                WriteFareValue();
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("取费计算失败！\n" + e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        #endregion

        #region   判断有无依据当前取费期的会取费额的取费项目
        /// <summary>
        /// Reports whether any token in the list has the given exType; a null list gives false.
        /// </summary>
        bool HaveComeYSJFJOB(List<FormatExpre> exList, int exJZDL)
        {
            if (exList == null)
            {
                return false;
            }
            else
            {
                foreach (cJkBasicObject.FormatExpre expx in exList)
                {
                    if (expx.exType == exJZDL)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Evaluates one item's assigned expression for a given dept outside a full run. It loads
        /// that dept's link code, carried results and sort code, and sets this object's mode to 0.
        /// It then runs itemCalcSetting, which resets every item to not done with value 0 and
        /// builds FormateItems, before evaluating. The dept must not be null, and the modulus set
        /// here is not read by CalculateQFExpress.
        /// </summary>
        public string CalculateAloneExpress(cFareItem MeFare, cDept ExpreDept)
        {
            if (MeFare == null)
            {
                return "";
            }
            else
            {
                medialFare newMidItem = new medialFare();
                newMidItem.ID = MeFare.GetCode();
                newMidItem.FactID = MeFare.GetPJOID();
                newMidItem.Expressions = MeFare.GetAssignedJVal();
                newMidItem.Modulus = MeFare.GetJvalXS();
                newMidItem.FormatExpre = QFTab.ReformatExprs(MeFare.GetAssignedJVal(), false);
                m_LinkCode = ExpreDept.GetLinkCode();
                ComeItemResult = ExpreDept.GetOwnItemsExtCode();
                this.CalculateFare = 0;
                m_DeptSort = ExpreDept.GetSortCode();

                itemCalcSetting();
                return CalculateQFExpress(newMidItem, ExpreDept);
            }
        }

        #endregion

        #region 单任务取费计算
        //取费计算表达式;
        public string CalculateQFExpress(medialFare MeItem, cDept ExpreDept)
        {
            // Evaluates one item's parsed expression. Each token is resolved to text: exType 2
            // through the variable cache or the floor, exType 3 through expQF, and others as
            // literal text; the texts are then joined and evaluated. Returns "0" when the floor,
            // item or tokens are missing, "err" when a variable or reference reports err, "" when
            // any token is empty or evaluation fails, and otherwise the numeric result as text.
            try
            {
                if (NowFloor == null)
                {
                    return "0";
                }
                if (MeItem == null)
                {
                    return "0";
                }
                // Tokens are reparsed from the expression text whenever the entry reports that it
                // needs it.
                if (MeItem.NeedForamt())
                {
                    MeItem.FormatExpre = QFTab.ReformatExprs(MeItem.Expressions, false);
                }
                if (MeItem.FormatExpre == null)
                {
                    return "0";
                }

                // Without a target dept, the parameters are loaded first. If there is still none,
                // the passed dept becomes the target; a missing passed dept falls back to the
                // target.
                if (m_CalDept == null)
                {
                    getCalculateParam();
                }
                if (m_CalDept == null)
                {
                    m_CalDept = ExpreDept;
                }
                else if (ExpreDept == null)
                {
                    ExpreDept = m_CalDept;
                }

                // Stored so that GetObjVarResult reads the variables of this dept.
                m_ExpreDept = ExpreDept;

                foreach (cJkBasicObject.FormatExpre expString in MeItem.FormatExpre)
                {
                    switch (expString.exType)
                    {
                        case 2:// 系数
                            expString.ExResult = "";
                            // The cache is keyed by code alone, so a variable read once is reused
                            // by every later item and sort pass of the run.
                            m_ExpResult = expDT(expString.exCode);
                            if (string.IsNullOrEmpty(m_ExpResult))
                            {
                                // This code, compared case-insensitively, is answered by the
                                // floor's node area for the dept's link code instead of by the
                                // variable object.
                                if (string.Compare(expString.exCode, "JZMJ", true) == 0)
                                {
                                    m_ExpResult = NowFloor.GetNodeArea(ExpreDept.GetLinkCode(), true).ToString();
                                }
                                else
                                {
                                    if (NowFloor.gCalculateVariable == null)
                                    {
                                        return "0";
                                    }

                                    // The shared variable object is reset before each lookup, and
                                    // the finally block sets AllowFareResult back to false on
                                    // every exit.
                                    NowFloor.gCalculateVariable.uVariable = null;
                                    NowFloor.gCalculateVariable.m_RationSpecialty = "";
                                    NowFloor.gCalculateVariable.m_FareRange = "";
                                    NowFloor.gCalculateVariable.AllowFareResult = false;
                                    NowFloor.gCalculateVariable.mOlnyCheck = mOlnyCheck;

                                    // Floor setting 34 = 2 makes the single flag follow the sort
                                    // (a gives true). Otherwise, from version 1207005, modes 3 and
                                    // up with level below 50 give false, a fare area above 0 gives
                                    // true, and else sort a gives true. Older floors check the
                                    // fare area first, then the mode. Example: version 1207010,
                                    // setting 34 = 1, mode 3 and dept level 20 give false. A task
                                    // has level 100, so it never takes the level branch.
                                    if (NowFloor.GetFloorSetting(34) == 2)
                                    {
                                        if (string.Compare(m_Sort, "a", true) == 0)
                                        {
                                            NowFloor.gCalculateVariable.m_Single = true;
                                        }
                                        else
                                        {
                                            NowFloor.gCalculateVariable.m_Single = false;
                                        }
                                    }
                                    else if (NowFloor.GetVersion() >= 1207005)
                                    {
                                        if (this.m_CalculateFare >= 3 && m_DeptLevel < 50)
                                        {
                                            NowFloor.gCalculateVariable.m_Single = false;
                                        }
                                        else if (NowFloor.GetFareTab().GetFareArea() > 0)
                                        {
                                            NowFloor.gCalculateVariable.m_Single = true;
                                        }
                                        else
                                        {
                                            NowFloor.gCalculateVariable.m_Single = string.Compare(m_Sort, "a", true) == 0;
                                        }
                                    }
                                    else if (NowFloor.GetFareTab().GetFareArea() > 0)
                                    {
                                        NowFloor.gCalculateVariable.m_Single = true;
                                    }
                                    else if (this.m_CalculateFare >= 3)
                                    {
                                        NowFloor.gCalculateVariable.m_Single = false;
                                    }
                                    else
                                    {
                                        NowFloor.gCalculateVariable.m_Single = string.Compare(m_Sort, "a", true) == 0;
                                    }

                                    if (m_CalTask != null)
                                    {
                                        m_ExpResult = NowFloor.gCalculateVariable.GetTaskVarResult(m_CalTask, expString.exCode);
                                    }
                                    else
                                    {
                                        m_ExpResult = NowFloor.gCalculateVariable.GetObjVarResult(m_ExpreDept, expString.exCode, "");
                                    }
                                }
                                // Only a non-empty value is cached; an empty one makes the loop
                                // return "" below.
                                if (!string.IsNullOrEmpty(m_ExpResult))
                                {
                                    if (string.Compare(m_ExpResult, "err", true) == 0)
                                    {
                                        return m_ExpResult;
                                    }
                                    else
                                    {
                                        // The cache stores the value parsed by GetDouble, while
                                        // this token keeps the text as returned.
                                        this.AssignedExpress(expString.exCode, cJKTools.CTools.GetDouble(m_ExpResult), "");
                                    }
                                }
                            }
                            break;

                        case 3:// 取费项目
                            expString.ExResult = "";
                            // A token with a dept scope sums the listed items; otherwise its code
                            // is matched against item expression codes.
                            if (expString.GetDepScope() != null)
                            {
                                m_ExpResult = expQF(expString);
                            }
                            else
                            {
                                m_ExpResult = expQF(expString.exCode);
                            }

                            if (string.Compare(m_ExpResult, "err", true) == 0)
                            {
                                return m_ExpResult;
                            }

                            break;
                        // Operators and numeric constants pass through as their text.
                        default:
                            //运算符或数字等常数;
                            m_ExpResult = expString.exText;
                            break;
                    }

                    if (string.IsNullOrEmpty(m_ExpResult))
                    {
                        return "";
                    }
                    else
                    {
                        expString.ExResult = m_ExpResult;
                    }
                }

                // Example: tokens giving "1200", "*" and "0.05" join to "1200*0.05", which the
                // evaluator computes. A joined string that IsNumber accepts is returned as it is.
                string mstr = "";
                foreach (FormatExpre expString in MeItem.FormatExpre)
                {
                    if (!string.IsNullOrEmpty(expString.ExResult))
                    {
                        mstr += expString.ExResult;
                    }
                }

                if (string.IsNullOrEmpty(mstr))
                {
                    return "";
                }

                if (cJKTools.CTools.IsNumber(mstr) == true)
                {
                    return mstr;
                }

                //计算;
                string RSTR = cJKTools.Evaluator.CalculateEval(mstr);

                // An evaluator result that starts with "Err" (case-sensitive) becomes an empty
                // result, which callers treat like an unresolved reference.
                if (RSTR.StartsWith("Err") == true)
                {
                    return "";
                }

                return RSTR;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return "";
            }
            finally
            {
                if (NowFloor != null)
                {
                    if (NowFloor.gCalculateVariable != null)
                    {
                        NowFloor.gCalculateVariable.AllowFareResult = false;
                    }
                }
            }
        }

        #endregion

        #region 取费项目相关处理
        /// <summary>
        /// Tells whether an item is computed from its expression for the current target. It answers
        /// true in check-only mode, for a null item, for item types up to 10, and for no dept or a
        /// dept with no children; a task asks the floor with its ration type. From version 1208000,
        /// an item for which the floor returns an expression list for this link code gives false.
        /// Otherwise every part below the dept must accept the item.
        /// </summary>
        bool getCalculateItem(cJkBasicObject.cFareItem fareItem)
        {
            if (mOlnyCheck)
            {
                return true;
            }

            if (fareItem == null)
            {
                return true;
            }
            if (fareItem.GetItemType() <= 10)
            {
                return true;
            }

            if (this.m_CalTask != null)
            {
                return NowFloor.GetCalculateItemType(fareItem, this.m_CalTask.GetRationType());
            }

            if (m_CalDept == null)
            {
                return true;
            }
            if (m_CalDept.GetChildCount(0, false) == 0)
            {
                return true;
            }

            if (NowFloor.GetVersion() >= 1208000)
            {
                List<cFareExpre> fixEx = NowFloor.GetItemExpres(fareItem, m_LinkCode, false);
                if (fixEx != null)
                {
                    return false;
                }
            }
            return GetPjoQFResultDep(this.m_CalDept, fareItem);
        }

        //没有相应的分部与此取费项目对应;
        bool GetPjoQFResultDep(cJkBasicObject.cDept dept, cJkBasicObject.cFareItem fareItem)
        {
            // Checks recursively that the item applies to every part below the dept. Child depts
            // without children are checked by ration type, deeper ones by recursion, and a dept
            // with no child list checks its tasks. Returns false for a null dept or at the first
            // part that rejects, and true when nothing rejects, including a dept with neither
            // children nor tasks.
            if (dept == null)
            {
                return false;
            }

            if (dept.m_ChildDept != null)
            {
                foreach (cJkBasicObject.cDept curCDept in dept.m_ChildDept)
                {
                    if (curCDept.GetChildCount(0, false) == 0)
                    {
                        if (NowFloor.GetCalculateItemType(fareItem, curCDept.GetRationType()) == true)
                        {
                            continue;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    if (GetPjoQFResultDep(curCDept, fareItem) == true)
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (dept.m_QFTask != null)
                {
                    foreach (cJkBasicObject.cTask cTas in dept.m_QFTask)
                    {
                        if (NowFloor.GetCalculateItemType(fareItem, cTas.GetRationType()) == true)
                        {
                            continue;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Expands an item's expression into the items it finally depends on, recursively replacing
        /// each referenced item with its own expansion when it has one. Returns null when the item
        /// or its expression is missing, when its percentage is not 100 and GetJSZDQ is false, when
        /// no token finds an item, or on an exception.
        /// </summary>
        public List<cJkBasicObject.cFareItem> GetIncludeQFItems(cJkBasicObject.cFareItem QFItem)
        {
            try
            {
                if (NowFloor == null)
                {
                    return null;
                }
                if (QFItem == null)
                {
                    return null;
                }
                if (string.IsNullOrEmpty(QFItem.GetAssignedJVal()))
                {
                    return null;
                }
                if (QFItem.GetJvalXS() != 100 && QFItem.GetJSZDQ() == false)
                {
                    return null;
                }

                // This overwrites the shared current sort with the item's budget term code, and
                // later calculations by this object will see it.
                this.m_Sort = QFItem.GetBudgetTermCode();

                List<cJkBasicObject.cFareItem> mylist = null;
                List<cJkBasicObject.cFareItem> newlist = null;

                if (QFItem.NeedFormat())
                {
                    QFItem.SetFVals(QFTab.ReformatExprs(QFItem.GetAssignedJVal(), false));
                }

                if (QFItem.GetFVals() != null)
                {
                    foreach (cJkBasicObject.FormatExpre exp in QFItem.GetFVals())
                    {
                        if (!string.IsNullOrEmpty(exp.exCode))
                        {
                            newlist = QFTab.GetCurItem(exp.exCode, m_Sort);
                            if (newlist != null)
                            {
                                foreach (cJkBasicObject.cFareItem cFot in newlist)
                                {
                                    if (mylist == null)
                                    {
                                        mylist = new List<cJkBasicObject.cFareItem>();
                                    }
                                    // Only items whose code is not yet in the list are expanded;
                                    // the members of an expansion are added without this check.
                                    if (mylist.Find(a => a != null && a.GetCode() == cFot.GetCode()) == null)
                                    {
                                        List<cFareItem> list2 = GetIncludeQFItems(cFot);//参与的取费项目，没有再依次查找;
                                        if (list2 != null)
                                        {
                                            foreach (cJkBasicObject.cFareItem QFs in list2)
                                            {
                                                mylist.Add(QFs);
                                            }
                                        }
                                        else
                                        {
                                            mylist.Add(cFot);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return mylist;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
        }
        #endregion

        #region  表达式取费
        //取费项目编码表达式;
        string expQF(string codestr)
        {
            // Resolves a reference by expression code to the sum of the matching item values, with
            // an optional sort prefix. Returns "0" for an empty code, a missing floor or table, or
            // a match outside the current pass's sort. Returns "err" when no item matches, and ""
            // on an exception or for a pending item.
            try
            {
                if (string.IsNullOrEmpty(codestr))
                {
                    return "0";
                }
                if (NowFloor == null)
                {
                    return "0";
                }
                if (QFTab == null)
                {
                    return "0";
                }
                if (QFTab.GetItems() == null)
                {
                    return "0";
                }

                bool go = false;
                double taval = 0;
                double s1 = 0;

                string ffsort = m_Sort;
                string fScode = codestr;

                // Example: "c:K" gives sort c and code K, while "K" uses the current sort. A colon
                // at the very start is not treated as a prefix.
                int nsortst = codestr.IndexOf(":");
                if (nsortst > 0)
                {
                    ffsort = codestr.Substring(0, nsortst);
                    fScode = codestr.Substring(nsortst + 1);
                }

                taval = 0;
                #region
                foreach (cJkBasicObject.cFareItem ffs in QFTab.GetItems().Values)
                {
                    if (ffs.IsDelete())
                    {
                        continue;
                    }

                    if (string.Compare(fScode, ffs.GetExpCode(), true) != 0)
                    {
                        continue;
                    }
                    // With fare area 0, the item's budget term must also equal the chosen sort;
                    // with other fare areas, the sort prefix is not checked.
                    if (QFTab.GetFareArea() == 0 &&
                        string.Compare(ffs.GetBudgetTermCode(), ffsort, true) != 0)
                    {
                        continue;
                    }

                    // These filters use the current pass's sort, not the prefix sort.
                    if (this.m_Sort == "a" && ffs.ISJS() == false)
                    {
                        return "0";
                    }
                    if (this.m_Sort == "c" && ffs.IsHandWrite() == false)
                    {
                        return "0";
                    }

                    // Outside a run there are no medialFare entries, so the value stored on the
                    // target dept is read instead and rounded with the default midpoint rule.
                    if (this.FormateItems == null)
                    {
                        if (m_CalDept != null)
                        {
                            taval = m_CalDept.GetExistVolumeVal(ffs.GetCode(), "", m_DecPlaces);
                            s1 = s1 + Math.Round(taval, m_DecPlaces);
                        }
                    }
                    else
                    {
                        if (ffs.IsJS() == true)
                        {
                            // Modes 3 and up round each value: above version 1208105 away from
                            // zero, below that with the default to-even rule. Example at 2 places:
                            // 0.125 gives 0.13 or 0.12. Lower modes add raw values.
                            if (CalculateFare >= 3)
                            {
                                if (NowFloor.GetVersion() > 1208105)
                                {
                                    s1 += Math.Round(ffs.GetItemValue(), m_DecPlaces, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    s1 = s1 + Math.Round(ffs.GetItemValue(), m_DecPlaces);
                                }
                            }
                            else
                            {
                                s1 = s1 + ffs.GetItemValue();
                            }
                        }
                        else
                        {
                            // A matching item that is not yet done makes the reference empty, so
                            // the caller waits and marks the item as failed. In check-only mode it
                            // counts as 0 instead (the referenced item keeps its own failed mark).
                            if (mOlnyCheck == true)
                            {
                                return "0";
                            }
                            else
                            {
                                return "";
                            }
                        }
                    }
                    go = true;
                }
                #endregion
                // No matching item makes the reference "err", which aborts CalculateQFExpress.
                if (go == false)
                {
                    return "err";
                }
                else
                {
                    return Convert.ToString(s1);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
        }

        //按表达式中指定的取费项目汇总;
        string expQF(FormatExpre formatExpre)
        {
            // Sums the items listed in a token's dept scope. Any item not yet done makes the
            // result "" at once, even if the sort filter would skip it. Items outside the current
            // sort and zero values are skipped, and the rest are rounded to m_DecPlaces away from
            // zero. Example at 2 places: 0.125 and 0.375 give 0.13 + 0.38 = 0.51. An empty scope
            // gives "0".
            try
            {
                double valx = 0;//临时变量;
                double totalvalx = 0;

                #region  表达式汇总
                foreach (cJkBasicObject.cFareItem fi in formatExpre.GetDepScope())
                {
                    if (!fi.IsJS())
                    {
                        return "";
                    }

                    if (this.m_Sort == "a" && fi.ISJS() == false)
                        continue;
                    if (this.m_Sort == "c" && fi.IsHandWrite() == false)
                        continue;

                    if (fi.GetItemValue() == 0)
                        continue;

                    valx = Math.Round(fi.GetItemValue(), m_DecPlaces, MidpointRounding.AwayFromZero);
                    totalvalx = totalvalx + valx;
                }
                #endregion

                return Convert.ToString(totalvalx);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // On an exception, the previous token's result is returned.
                return m_ExpResult;
            }
        }

        /// <summary>
        /// Resolved variable values for the current run, one medialFare per variable code, with the
        /// value in medialValue.
        /// </summary>
        public List<medialFare> temExpreResult
        {
            get
            {
                return m_ExpreResult;
            }
            set
            {
                m_ExpreResult = value;
            }
        }

        //格式化中的数字因子经组成式计算出来后填入;
        string expDT(string strx)
        {
            // Looks up a cached variable by exact, case-sensitive code. It returns null when no
            // cache exists or the code is absent, which makes CalculateQFExpress ask the floor.
            if (temExpreResult == null)
            {
                return null;
            }

            foreach (medialFare vex in temExpreResult)
            {
                if (vex.Expressions == strx)
                {
                    return vex.medialValue.ToString();
                }
            }
            return null;
        }

        /// <summary>
        /// Adds or updates a cached variable value for a code, creating the list on demand; errors
        /// are ignored.
        /// </summary>
        void AssignedExpress(string strx, double valx, string sortx)
        {
            try
            {
                if (temExpreResult == null)
                {
                    temExpreResult = new List<medialFare>();
                }
                medialFare mmx = temExpreResult.Find(a => a != null && a.Expressions == strx);
                if (mmx == null)
                {
                    mmx = new medialFare();
                    mmx.Expressions = strx;
                    mmx.medialValue = valx;
                    temExpreResult.Add(mmx);
                }
                else
                {
                    mmx.medialValue = valx;
                }
            }
            catch { }
        }

        #endregion

        #region   任务汇总数据写入
        /// <summary>
        /// Writes each item's value for the current sort onto the task or dept and sets the
        /// target's totals. It does nothing in check-only mode, without a table or items, or
        /// without a target. Per-item values are not stored on NoFare floors, but the totals are
        /// still summed. Errors are shown, not thrown.
        /// </summary>
        public void WriteFareValue()
        {
            //数据初始化;
            double vl = 0;
            double vl1 = 0;

            if (NowFloor != null && QFTab != null
                && QFTab.GetItems() != null
                && mOlnyCheck != true)
            {
                string bSort = "";
                bool isS = false;

                try
                {
                    cJkBasicObject.cBudget vvyf = null;
                    // l is 2, or floor setting 35 (at least 2) above version 1208000, forced back
                    // to 2 in sort c from version 1208105.
                    int l = 2;//计取小数位;
                    if (NowFloor.GetVersion() > 1208000)
                    {
                        l = m_NowFloor.GetFloorSetting(35);
                        if (NowFloor.GetVersion() >= 1208105
                            && m_Sort == "c")
                        {
                            l = 2;
                        }
                        if (l < 2)
                        {
                            l = 2;
                        }
                    }

                    if (m_CalTask != null)
                    {
                        vvyf = m_CalTask;
                    }
                    else
                    {
                        if (m_CalDept == null)
                        {
                            return;
                        }
                        vvyf = m_CalDept;
                    }

                    // The storage sort is the current sort when the fare area is above 0. In fare
                    // area 0, sort c uses the dept's resource name unless the project type is 2,
                    // and all other cases use an empty sort.
                    if (QFTab.GetFareArea() > 0)
                    {
                        bSort = m_Sort;
                    }
                    else
                    {
                        if (m_Sort == "c" && NowFloor.GetProjectType() != 2)
                        {
                            bSort = m_CalDept.GetResName();
                        }
                    }

                    foreach (cJkBasicObject.cFareItem cFareIte in QFTab.GetItems().Values)
                    {
                        // Fare area 0 keeps only the items of the current sort's budget term.
                        if (QFTab.GetFareArea() == 0 && string.Compare(cFareIte.GetBudgetTermCode(), m_Sort, true) != 0)
                        {
                            continue;
                        }

                        if (NowFloor.GetVersion() >= 1208000)
                        {
                            // Type 49 items in sort c are not written for targets at level 50 or
                            // above, which includes every task, since tasks get level 100.
                            if (cFareIte.GetItemType() == 49 && m_Sort == "c" && m_DeptLevel >= 50)
                            {
                                continue;
                            }
                            if (m_Sort == "a" && cFareIte.ISJS() == false)
                            {
                                continue;
                            }
                            if (m_Sort == "c" && cFareIte.IsHandWrite() == false)
                            {
                                continue;
                            }
                        }

                        // Values are rounded to l, then to 2 when GetJSZDQ applies. Example: l = 4
                        // and value 12.34567 store 12.3457, or 12.35 when GetJSZDQ applies. Floors
                        // older than 1206002 test fare area 0 instead of GetJSZDQ in sort c.
                        if (NowFloor.GetFloorKind() != FloorKind.NoFare)
                        {
                            double sGcflKX = Math.Round(cFareIte.GetItemValue(), l, MidpointRounding.AwayFromZero);
                            if (NowFloor.GetVersion() >= 1206002)
                            {
                                isS = cFareIte.GetJSZDQ();
                            }
                            else
                            {
                                if (m_Sort == "c")
                                {
                                    isS = (this.QFTab.GetFareArea() == 0);
                                }
                                else
                                {
                                    isS = cFareIte.GetJSZDQ();
                                }
                            }

                            if (isS == true)
                            {
                                vvyf.SetExistVolumeVal(cFareIte.GetCode(), bSort, Math.Round(sGcflKX, 2), true);
                            }
                            else
                            {
                                vvyf.SetExistVolumeVal(cFareIte.GetCode(), bSort, Math.Round(sGcflKX, l), true);
                            }
                        }

                        if (cFareIte.GetItemValue() == 0)
                        {
                            continue;
                        }
                        if (cFareIte.GetJSZDQ() == false)
                        {
                            continue;
                        }

                        // Only nonzero GetJSZDQ items reach here, each rounded to 2 places. Fare
                        // area 1 adds to both totals; otherwise sorts a and b feed vl and sort c
                        // feeds vl1. Example: sort c items 10.004 and 5.125 give vl1 = 10.00 +
                        // 5.13 = 15.13.
                        if (this.QFTab.GetFareArea() == 1)
                        {
                            vl = vl + Math.Round(cFareIte.GetItemValue(), 2, MidpointRounding.AwayFromZero);
                            vl1 = vl1 + Math.Round(cFareIte.GetItemValue(), 2, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            if (m_Sort == "a" || m_Sort == "b")
                            {
                                vl = vl + Math.Round(cFareIte.GetItemValue(), 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                if (m_Sort == "c")
                                {
                                    vl1 = vl1 + Math.Round(cFareIte.GetItemValue(), 2, MidpointRounding.AwayFromZero);
                                }
                            }
                        }
                    }

                    cJkBasicObject.cBudgetTerm gcLZhj = null;

                    // A task gets only the sort a total, as its final value. A dept gets the sort
                    // a total as its final value, and also as its real value when the floor's fare
                    // area is 1; other sorts set the real value from vl1. For a dept, the table
                    // also records this pass's total.
                    if (vvyf is cJkBasicObject.cTask)
                    {
                        if (string.Compare("a", m_Sort, true) == 0)
                        {
                            gcLZhj = vvyf.GetBudgetTerm(null, true);
                            gcLZhj.SetFinalValue(vl);
                        }
                    }
                    else
                    {
                        if (m_CalDept == null)
                        {
                            return;
                        }
                        gcLZhj = m_CalDept.GetBudgetTerm(null, true);
                        if (string.Compare("a", m_Sort, true) == 0)
                        {
                            gcLZhj.SetFinalValue(vl);
                            if (NowFloor.GetFareTab().GetFareArea() == 1)
                            {
                                gcLZhj.SetGCReal(vl);
                            }
                        }
                        else
                        {
                            gcLZhj.SetGCReal(Math.Round(vl1, 2, MidpointRounding.AwayFromZero));
                        }
                        QFTab.SetExpValue(m_Sort == "a" ? vl : vl1);//记录取费结果与合价相符;
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("写入取费结果错误！\n" + e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region   查找引用指定取费项目的已计算项目
        /// <summary>
        /// Marks as not done the done items whose parsed expression refers to the given expression
        /// code in the current sort, so their values are treated as stale. Returns false for a
        /// missing floor, table, items or code; otherwise it returns true once some examined item
        /// is still done after its check.
        /// </summary>
        bool BudgetHandInTheSum(string ssort)
        {
            bool ggis = false;
            medialFare midItem = null;

            if (NowFloor == null)
            {
                return false;
            }
            if (QFTab == null)
            {
                return false;
            }
            if (QFTab.GetItems() == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(ssort))
            {
                return false;
            }

            foreach (cJkBasicObject.cFareItem ffs in QFTab.GetItems().Values.Where(a => a.IsJS()))
            {
                // In fare area 0, done items whose budget term equals the current sort are not
                // examined.
                if (QFTab.GetFareArea() == 0 && ffs.GetBudgetTermCode() == this.m_Sort)
                {
                    continue;
                }

                // The scan stops at the first done item that has no medialFare entry, and later
                // items are not checked.
                if (this.FormateItems.ContainsKey(ffs.GetCode()) == false)
                {
                    break;
                }

                midItem = FormateItems[ffs.GetCode()];
                if (midItem != null && midItem.FormatExpre != null && QFTab.IsReferTo(midItem.FormatExpre, ssort, this.m_Sort))
                {
                    ffs.SetJS(false);
                }
                // Example: if the first examined item refers to the code and is reset, the result
                // stays false until a later examined item that does not refer to it is reached.
                if (ggis == false)
                {
                    ggis = ffs.IsJS();
                }
            }

            return ggis;
        }
        #endregion

        #region   计价口子汇总
        //汇总数据处理;
        void GetJCPAsum(cJkBasicObject.cFareItem exturef)
        {
            // Rebuilds the chain of summary parents above an item. Each parent's referencing items
            // are reset, and the walk stops when the parent is missing from FormateItems. The
            // parent is marked not done, and the walk also stops when it has user input or its own
            // expression, or when a child is not done yet. Otherwise the parent's sum is rebuilt
            // and the walk moves up to its own summary parent. Exceptions go to the calling
            // evaluator.
            if (string.IsNullOrEmpty(exturef.GetSummaryCode()))
            {
                return;
            }

            try
            {
                if (NowFloor == null)
                {
                    return;
                }
                if (QFTab == null)
                {
                    return;
                }
                if (QFTab.GetItems() == null)
                {
                    return;
                }

                cJkBasicObject.cFareItem cFeInt = QFTab.GetFareItem(exturef.GetSummaryCode());
                while (cFeInt != null)
                {
                    // Items computed from this parent's old value are reset before the parent
                    // changes.
                    BudgetHandInTheSum(cFeInt.GetExpCode());
                    if (FormateItems.ContainsKey(cFeInt.GetCode()) == false)
                    {
                        break;
                    }

                    medialFare mFare = FormateItems[cFeInt.GetCode()];
                    if (mFare != null)
                    {
                        cFeInt.SetJS(false);
                        if (!(mFare.UserInput == 0 &&
                            string.IsNullOrEmpty(mFare.Expressions)))
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(cFeInt.GetAssignedJVal()) == false)
                        {
                            break;
                        }
                    }

                    if (BudgetSumHandleDeal(cFeInt) == false)
                    {
                        cFeInt.SetJS(false);
                        break;
                    }
                    cFeInt = QFTab.GetFareItem(cFeInt.GetSummaryCode());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        //逐级向上汇总;
        void BudgetCellConHandleDeal(cJkBasicObject.cFareItem cQFItem)
        {
            // Same climb as GetJCPAsum, but starting with the item itself and without resetting
            // references. Each level is summed by BudgetSumHandleDeal; a level with an unfinished
            // child is left not done and ends the walk.
            try
            {
                while (cQFItem != null)
                {
                    if (BudgetSumHandleDeal(cQFItem) == false)
                    {
                        cQFItem.SetJS(false);
                        break;
                    }

                    cQFItem = QFTab.GetFareItem(cQFItem.GetSummaryCode());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Rebuilds a summation-only item from its children in the current sort. Items without a
        /// child set, or with their own expression, are left alone and give true. It returns false
        /// as soon as a child is not done yet, leaving a partial sum; otherwise it scales by the
        /// percentage, marks the item done and resets the items that reference it.
        /// </summary>
        bool BudgetSumHandleDeal(cJkBasicObject.cFareItem QFEntItem)
        {
            if (QFTab == null)
            {
                return false;
            }
            if (QFTab.GetItems() == null)
            {
                return false;
            }

            try
            {
                if (QFEntItem == null)
                {
                    return false;
                }

                if (QFEntItem.GetAssignedFVal() == null)
                {
                    return true;
                }

                if (string.IsNullOrEmpty(QFEntItem.GetAssignedJVal()) == false)
                {
                    return true;
                }

                QFEntItem.SetItemValue(0);
                foreach (cJkBasicObject.cFareItem item in QFEntItem.GetAssignedFVal().Values)
                {
                    if (item != null)
                    {
                        if (m_Sort == "c" && !item.IsHandWrite())
                        {
                            continue;
                        }
                        if (m_Sort == "a" && !item.ISJS())
                        {
                            continue;
                        }

                        if (item.IsJS() == true)
                        {
                            // Sort c above version 1210000, and modes 3 and up below version
                            // 1208000, add each child rounded to 2 places with the default rule;
                            // other cases add raw values.
                            if (m_Sort == "c" && NowFloor.GetVersion() > 1210000)
                            {
                                QFEntItem.SetItemValue(QFEntItem.GetItemValue() + Math.Round(item.GetItemValue(), 2));
                            }
                            else
                            {
                                if (CalculateFare >= 3 && NowFloor.GetVersion() < 1208000)
                                {
                                    QFEntItem.SetItemValue(QFEntItem.GetItemValue() + Math.Round(item.GetItemValue(), 2));
                                }
                                else
                                {
                                    QFEntItem.SetItemValue(QFEntItem.GetItemValue() + item.GetItemValue());
                                }

                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                // A nonzero percentage scales the sum. Example: children 150 and 25 with
                // percentage 3 give 175 × 3 × 0.01 = 5.25. Versions from 1207004 up to 1208000
                // round to 2 places, and others to floor setting 35, but at least 2; a zero
                // percentage keeps the plain sum.
                if (QFEntItem.GetJvalXS() != 0)
                {
                    if (NowFloor.GetVersion() >= 1207004 && NowFloor.GetVersion() < 1208000)
                    {
                        QFEntItem.SetItemValue(Math.Round(QFEntItem.GetItemValue() * QFEntItem.GetJvalXS() * 0.01, 2, MidpointRounding.AwayFromZero));
                    }
                    else
                    {
                        int l = m_NowFloor.GetFloorSetting(35);
                        if (l < 2)
                        {
                            l = 2;
                        }
                        QFEntItem.SetItemValue(Math.Round(QFEntItem.GetItemValue() * QFEntItem.GetJvalXS() * 0.01, l, MidpointRounding.AwayFromZero));
                    }
                }


                // The item is done from here on, and items that were already done and reference it
                // are reset.
                QFEntItem.SetJS(true);
                BudgetHandInTheSum(QFEntItem.GetExpCode());
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion
    }
}
