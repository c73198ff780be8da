/*
 * Recalculates the fees of a budget floor: resource quantities and costs of tasks, fare-table
 * charges on tasks and dept nodes, and the totals that roll up to the project. RefurbishProject
 * drives a run. It computes flagged tasks through CalculateTaskResu, then flagged depts through
 * CalculateBillFare, then re-totals each dept with AppType below 50 from the highest Level down,
 * and last writes the floor or process totals. The steps share state held by NowFloor: one fare
 * calculator, gCalculateFare, which each step clears and sets up before use, and a synthetic base
 * dept, gDaseDept, that gathers the tasks a linked task takes its base from. Within this class,
 * rowVariables holds the per-resource rows of the task being computed and lastBaseDept caches the
 * last shared base. NMoney9 acts as the mark that a task or dept needs work, and it is set to 0
 * once that work is done.
 */
using cJKTools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using cJkBasicObject;

namespace evroLio
{
    /// <summary>
    /// Holds no fee data of its own. Every result is written onto the cTask and cDept objects of
    /// NowFloor, onto its process records or onto the floor's totals, so two instances working on
    /// the same floor write to the same objects.
    /// </summary>
    public class CalculateDept
    {
        //计算层
        private cPorgress progress = null;
        /// <summary>
        /// Null when SetPorgress got no bar. RefurbishProject checks it before sizing the bar and
        /// in the level roll-up, and closes the bar in its finally block on every exit.
        /// </summary>
        public cPorgress mProgress
        {
            get
            {
                cPorgress current = this.progress;
                return current;
            }
            set
            {
                this.progress = value;
            }
        }

        /// <summary>
        /// Wraps either or both bars in one new cPorgress. When both are null the progress object
        /// is dropped, which turns off all progress updates in RefurbishProject because its step
        /// count nCount then stays 0.
        /// </summary>
        public void SetPorgress(ProgressBar mprogress, ToolStripProgressBar tprogress)
        {
            if ((mprogress != null) || (tprogress != null))
            {
                mProgress = new cPorgress();
                mProgress.tProBar = tprogress;
                mProgress.mProBar = mprogress;
            }
            else
            {
                mProgress = null;
            }
        }

        /// <summary>
        /// The floor every method reads from and writes to; most methods return early when it is
        /// null. Set it before the first read of gCalculateVariable, which copies it only at the
        /// moment it creates its instance.
        /// </summary>
        public cValidFloor NowFloor
        {
            get
            {
                cValidFloor current = this.nowFloor;
                return current;
            }
            set
            {
                this.nowFloor = value;
            }
        }

        private cValidFloor nowFloor = null;

        /// <summary>Ratios that override user-variable moduli for this calculation, keyed by variable code.</summary>
        public Dictionary<string, cUserFare> fUserFarePara;

        /// <summary>
        /// When true, CalculateBillFare and CalculateTaskResu take no snapshot of the old schedule
        /// money, so they set no change mark, and CalculateTaskFare does not call
        /// UpdateDeptFareChange.
        /// </summary>
        public bool OnlyTest
        {
            get
            {
                return this.onlyTest;
            }
            set
            {
                this.onlyTest = value;
            }
        }

        private bool onlyTest = false;


        //计算公式
        public CalculateVariable gCalculateVariable
        {
            get 
            {
                if (this.calculateVariable == null)
                {
                    this.calculateVariable = new CalculateVariable();
                    this.calculateVariable.NowFloor = this.NowFloor;
                }
                return this.calculateVariable; 
            }
            set 
            {
                this.calculateVariable = value; 
            }
        }

        private CalculateVariable calculateVariable = null;

        /// <summary>
        /// Working rows of the task currently inside CalculateTaskResu, one per priced resource,
        /// looked up by Code in CalculateShareResources, CalculatePercentResources and the
        /// base-priced loop. It is replaced for each task that has resources, so its rows belong to
        /// that call only.
        /// </summary>
        private List<RowVariable> rowVariables = null;

        /// <summary>
        /// Cache for CalculateDeptBondFare: holds the last base amount with the SuperiorLable and
        /// AmountExpression it was computed for. RefurbishProject clears it at the start and in its
        /// finally block, so a run does not reuse a base from an earlier run.
        /// </summary>
        private cDept lastBaseDept = null;

        /// <summary>
        /// 计算工程
        /// </summary>
        /// <returns></returns>
        public bool RefurbishProject()
        {
            // Sum of dept and task counts, filled only when a progress bar exists. The step
            // updates below test nCount > 0 rather than mProgress, which works because nCount
            // stays 0 without a bar.
            int nCount = 0;
            // bantak holds depts computed in list order, bantakdept depts computed in order of
            // level.
            List<cDept> bantak = null;
            List<cDept> bantakdept = null;
            try
            {
                // These early returns still pass through the finally block, which closes the bar
                // and resets the busy and calculate flags.
                if (this.NowFloor == null) { return false; }
                if (this.NowFloor.NowProject == null) { return false; }
                // IsBusy and m_CalculateState stay set for the whole run and are reset in finally,
                // also after a caught exception.
                this.NowFloor.NowProject.IsBusy = true;
                // Drops any shared base dept left from earlier calls, so linked tasks rebuild it
                // from current data.
                this.NowFloor.gDaseDept = null;
                this.lastBaseDept = null;
                //
                int npos = 0;
                this.NowFloor.m_CalculateState = true;
                bantak = new List<cDept>();
                bantakdept = new List<cDept>();
                //
                if (this.NowFloor.ReadState < 3)
                {
                    // Brings the floor up to read state 3 when it is below it; fDepts is checked
                    // only after this load.
                    this.NowFloor.ReadCompleteDB(3, OpenBudgetType.Form);
                }
                if (this.NowFloor.fDepts == null) { return false; }
                // The full pass runs only when the floor reports it is not calculated. Otherwise
                // the run goes straight to the level roll-up, which still recomputes any dept
                // whose NMoney9 is above 0.
                if (!this.NowFloor.Calculated())
                {
                    //
                    this.gCalculateVariable.RenewProperty();
                    this.NowFloor.gDaseDept = null;
                    //预读进度条
                    if (this.mProgress != null)
                    {
                        if (this.NowFloor.fDepts != null)
                        {
                            nCount = this.NowFloor.fDepts.Count;
                        }
                        if (this.NowFloor.fTasks != null)
                        {
                            nCount = nCount + this.NowFloor.fTasks.Count;
                        }
                        // The maximum counts depts plus tasks. The steps added in the level
                        // roll-up come on top of this count.
                        this.mProgress.SetMaximum(nCount);
                        this.mProgress.SetProgress(0);
                    }
                    //子目费用算
                    if (this.NowFloor.fTasks != null)
                    {
                        // Only tasks flagged with NMoney9 above 0 enter this pass; unflagged tasks
                        // keep their stored results.
                        IEnumerable<cTask> cTasks = this.NowFloor.fTasks.Values.Where(x => x != null && !x.IsDele && x.NMoney9 > 0);
                        foreach (cTask aTask in cTasks)
                        {
                            if (aTask != null && !this.NowFloor.IllegeNode(aTask))
                            {
                                // A task the floor does not allow to be calculated only loses its
                                // flag, so later passes do not pick it up.
                                if (!this.NowFloor.AllowCalculateFare(aTask))
                                {
                                    aTask.NMoney9 = 0;
                                }
                                else
                                {
                                    // Tasks for which IfTotalMeasures holds keep their flag here.
                                    // They take their base from other tasks and are computed
                                    // through CalculateBondTasks when their dept is calculated.
                                    if (aTask.NMoney9 > 0 && !aTask.IfTotalMeasures(false))
                                    {
                                        //计算费用
                                        this.CalculateTaskResu(aTask, false, false);
                                        aTask.NMoney9 = 0;
                                        // Flags the owning node so the dept pass below
                                        // recalculates it; a nonzero flag already on the node is
                                        // kept.
                                        if (aTask.OwnerGclxNode != null)
                                        {
                                            if (aTask.OwnerGclxNode.NMoney9 == 0)
                                            {
                                                aTask.OwnerGclxNode.NMoney9 = 6;
                                            }
                                        }
                                    }
                                    // Up to 10000 items the bar moves one step per item. Above
                                    // that it moves 10 every tenth item, so 25000 items give 2500
                                    // updates instead of 25000, and a remainder under 10 is not
                                    // reported. npos carries over into the dept loops.
                                    if (nCount > 0) //分步进度
                                    {
                                        if (nCount > 10000)
                                        {
                                            npos++;
                                            if (npos == 10)
                                            {
                                                this.mProgress.AddProgress(10);
                                                npos = 0;
                                            }
                                        }
                                        else
                                        {
                                            this.mProgress.AddProgress(1);
                                        }
                                    }
                                }
                            }
                        }
                        if (this.mProgress!=null)
                        {
                            // Tops the bar up to the task count, which covers tasks skipped by the
                            // filters and any remainder left by the batched steps.
                            if (this.mProgress.GetProgressValue()<this.nowFloor.fTasks.Count)
                            {
                                this.mProgress.SetProgress(this.nowFloor.fTasks.Count);
                            }
                        }
                    }
                    //节点费用
                    IEnumerable<cDept> cDepts = this.NowFloor.fDepts.Values.Where(x => x != null 
                        && !x.IsDele);
                    foreach (cDept aDept in cDepts)
                    {
                        if (aDept != null)
                        {
                            if (this.NowFloor.IllegeDeptNode(aDept))
                            {
                                aDept.NMoney9 = 0;
                            }
                            else if (!this.NowFloor.AllowCalculateFare(aDept))
                            {
                                aDept.NMoney9 = 0;
                            }
                            else
                            {
                                if (aDept.NMoney9 > 0)
                                {
                                    //排序1
                                    int ichoi = aDept.CCombinationType(0, false);
                                    // A CCombinationType of 0 becomes 50 for AppType below 50 and
                                    // 100 for AppType 64. A result of 50, or any other value from
                                    // 1 to 99, puts the dept in neither queue; it keeps its flag
                                    // and, with AppType below 50, is recalculated in the roll-up.
                                    // AppType 10 with result 0 becomes 50 and waits for the
                                    // roll-up.
                                    if(ichoi == 0 && aDept.AppType < 50)
                                    {
                                        ichoi = 50;
                                    }
                                    if(ichoi == 0 && aDept.AppType == 64)
                                    {
                                        ichoi = 100;
                                    }
                                    if (ichoi >= 100)
                                    {//先计算子级的费用
                                        // Depts at 100 and above that pass CheckEntity with unit
                                        // type 17 are computed in list order; the others get their
                                        // level as SortLevel and are computed by level.
                                        if (this.NowFloor.CheckEntity(aDept, 0, this.NowFloor.GetUnitType(17)))
                                        {
                                            bantak.Add(aDept);
                                        }
                                        else
                                        {
                                            aDept.SortLevel = aDept.GetLevel();
                                            bantakdept.Add(aDept);
                                        }
                                    }
                                    else if (ichoi == 0)
                                    {
                                        // For result 0, depts that take a shared base are ordered
                                        // by level, since their base may depend on other nodes;
                                        // all other result-0 depts go to the unordered queue.
                                        if (aDept.IfTotalMeasures(false))
                                        {
                                            aDept.SortLevel = aDept.GetLevel();
                                            bantakdept.Add(aDept);
                                        }
                                        else
                                        {
                                            bantak.Add(aDept);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Unordered queue first. Each dept's flag is set to 0 after its fare is
                    // computed, so the roll-up below skips it.
                    if (bantak.Count > 0)
                    {
                        foreach (cDept aDept in bantak)
                        {
                            var item = aDept;
                            //计算费用
                            this.CalculateBillFare(item, false);
                            item.NMoney9 = 0;
                            if (nCount > 0) //分步进度
                            {
                                if (nCount > 10000)
                                {
                                    npos++;
                                    if (npos == 10)
                                    {
                                        this.mProgress.AddProgress(10);
                                        npos = 0;
                                    }
                                }
                                else
                                {
                                    this.mProgress.AddProgress(1);
                                }
                            }
                        }
                    }
                    //每次汇总时按节点层次依次计算
                    if (bantakdept.Count > 0)
                    {
                        // Ordered by SortLevel ascending, so lower level values are computed
                        // first. Depts on the same level keep their list order because LINQ
                        // orderby is a stable sort.
                        var dis = from aDept in bantakdept
                                  orderby aDept.SortLevel ascending
                                  select aDept;
                        foreach (cDept aDept in dis)
                        {
                            var item = aDept;
                            //计算费用
                            this.CalculateBillFare(item, true);
                            item.NMoney9 = 0;
                            if (nCount > 0) //分步进度
                            {
                                if (nCount > 10000)
                                {
                                    npos++;
                                    if (npos == 10)
                                    {
                                        this.mProgress.AddProgress(10);
                                        npos = 0;
                                    }
                                }
                                else
                                {
                                    this.mProgress.AddProgress(1);
                                }
                            }
                        }
                    }
                }
                //按层次汇总节点
                if (this.NowFloor.fDepts == null) { return false; }
                // The roll-up runs whether or not the full pass ran. Depts with AppType below 50
                // are visited from the highest Level value down, and one whose flag is still set
                // is recalculated; its child sums read the totals stored on its children, which
                // are current when children carry higher Level values than their parents.
                IEnumerable<cDept> clisthun = this.NowFloor.fDepts.Values.Where(x => x != null
                    && !x.IsDele && x.AppType < 50);
                var cistho = from aDept in clisthun
                             orderby aDept.Level descending
                             select aDept;
                foreach (cDept aDept in cistho)
                {
                    if (aDept.NMoney9 > 0)
                    {
                        this.CalculateBillFare(aDept, true);
                    }
                    if (this.mProgress != null)
                    {
                        // One step per visited dept, recalculated or not.
                        this.mProgress.AddProgress(1);
                    }
                }
                // Project totals come after all node work: CalcultateCollectFare sums the root
                // nodes for the floor's TermID, then CalcultateTotalProceFare sums child processes
                // in the Gantt state.
                this.CalcultateCollectFare(this.nowFloor.TermID);
                this.CalcultateTotalProceFare();
                //重定大表
                this.NowFloor.SetChangeForm(1, 1, false);
                this.NowFloor.gDaseDept = null;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception ends the run with a message box and false; values already written
                // onto nodes stay as they are.
                MessageBox.Show("工程费用计算错误。\n" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally 
            {
                this.lastBaseDept = null;
                bantak = null;
                bantakdept = null;
                // Closing the bar here covers the success path, the early returns and the error
                // path alike.
                if (this.mProgress != null) { this.mProgress.BarClose(); }
                //
                if (this.NowFloor != null)
                {
                    if (this.NowFloor.NowProject != null)
                    {
                        this.NowFloor.NowProject.IsBusy = false;
                    }
                    this.NowFloor.m_CalculateState = false;
                    this.NowFloor.gDaseDept = null;
                }
            }
        }

        /// <summary>
        /// 只刷新变量
        /// </summary>
        /// <returns></returns>
        public bool RefurbishProgram()
        {
            try
            {
                // Lighter refresh: no fare calculation, no busy flag and no progress. It calls
                // MeasuresReivechange on each live dept with AppType below 50, from the highest
                // Level down, then resets the form and the shared base dept.
                if (this.NowFloor == null) { return false; }
                if (this.NowFloor.fDepts == null) { return false; }
                IEnumerable<cDept> clisthun = this.NowFloor.fDepts.Values.Where(x => x != null
                    && !x.IsDele && x.AppType < 50);
                var cistho = from aDept in clisthun
                             orderby aDept.Level descending
                             select aDept;
                foreach (cDept aDept in cistho)
                {
                    aDept.MeasuresReivechange();
                }
                //重定大表
                this.NowFloor.SetChangeForm(1, 1, false);
                this.NowFloor.gDaseDept = null;
            }
            catch (Exception ex)
            {
                // Only an exception or a missing floor or dept list gives false.
                MessageBox.Show("工程费用计算错误。\n" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        //压缩包简易计算材料
        /// <summary>
        /// 采用简易方法计算压缩包的费用
        /// </summary>
        public void CalculateResDifference()
        {
            // Runs only for the 项目概要文件 key, with an open process that is not ordinary and an empty
            // InsulationCode; then CalculatePactRes is run for that process's PartID. NowFloor is
            // not checked here, so it must be set.
            if (this.NowFloor.OwnerValidProjKey == ProjKeyType.项目概要文件 
                && this.NowFloor.OpenProces != null)
            {
                if (!this.NowFloor.OpenProces.IsOrdinary())
                {
                    if (string.IsNullOrEmpty(this.NowFloor.InsulationCode()))
                    {
                        this.NowFloor.gCalculateResource.CalculatePactRes(this.NowFloor.OpenProces.PartID);
                    }
                }
            }
        }

        //计算合价费用

        /// <summary>
        /// 计算工程费用
        /// </summary>
        /// <param name="vTermID">指定工程的令牌号</param>
        public void CalcultateCollectFare(string vTermID)
        {
            try
            {
                // Returns without touching any total when there are no depts, so an empty floor
                // keeps the total it had.
                if (this.NowFloor == null) { return; }
                if (this.NowFloor.fDepts == null) { return; }
                if (this.NowFloor.fDepts.Count == 0) { return; }
                //
                double dintwo;
                // dintwo accumulates the fares found; mTermFare is the fare record of one node for
                // the floor's TermID.
                cBudgetTerm mTermFare = null;
                dintwo = 0;
                cJkProces vData;

                switch(this.NowFloor.OwnerValidProjKey)
                {

                    case ProjKeyType.项目包:
                        // For the 项目包 key only the node named by vTermID counts, but its fare
                        // record is still looked up with NowFloor.TermID.
                        cDept cdeptd = this.NowFloor.GetDeptUnitCode(vTermID);
                        if (cdeptd != null)
                        {
                            mTermFare = cdeptd.GetTermFareUnitCode(this.NowFloor.TermID, false);
                            if (mTermFare != null)
                            {
                                // Without a fare table (CheckTerm null) the record's TotalFare is
                                // added; with one, its F_901_计算 value.
                                if (this.NowFloor.CheckTerm() == null)
                                {
                                    dintwo = dintwo + mTermFare.TotalFare;
                                }
                                else
                                {
                                    dintwo = dintwo + mTermFare.F_901_计算;
                                }
                            }
                        }
                        break;
                    default:
                        // Other keys add up every live root node, one with an empty ParentCode and
                        // FoundationType 未定义, skipping illegal ones. Two roots of 100 and 250.5
                        // give 350.5.
                        IEnumerable<cDept> mCDepts = this.NowFloor.fDepts.Values.Where(x => !x.IsDele
                            && string.IsNullOrEmpty(x.ParentCode) && x.FoundationType == ProjKeyType.未定义);
                        foreach (cDept aDept in mCDepts)
                        {
                            if (aDept != null && !this.NowFloor.IllegeDeptNode(aDept))
                            {
                                mTermFare = aDept.GetTermFareUnitCode(this.NowFloor.TermID, false);
                                if (mTermFare != null)
                                {
                                    if (this.NowFloor.CheckTerm() == null)
                                    {
                                        dintwo = dintwo + mTermFare.TotalFare;
                                    }
                                    else
                                    {
                                        dintwo = dintwo + mTermFare.F_901_计算;
                                    }
                                }
                            }
                        }
                        break;

                }


                // At or above the 单位工程 key the sum goes to CostTotal of the application process;
                // below it, to the floor's TotalProjectFare.
                if (this.NowFloor.OwnerValidProjKey >= ProjKeyType.单位工程)
                {
                    vData = this.NowFloor.GetAppProces(null, true);
                    if (vData != null)
                    {
                        vData.CostTotal = dintwo;
                    }
                }
                else
                {
                    this.NowFloor.TotalProjectFare=dintwo;
                }
            }
            catch
            {
            }
        }

        
        /// <summary>
        /// 按单位工程汇总各专业总金额
        /// </summary>
        public void CalcultateTotalProceFare()
        {
            // Acts only in the Gantt work state with a child process list. The top process's pact
            // values are cleared before the loop, and then each live, non-empty child process at
            // or above 单位工程, other than the 建筑安装工程设备费 key, is added through TotalProceFare.
            if(this.NowFloor != null && this.NowFloor.NowProject!=null
                && this.NowFloor.NowProject.gProgramState == cJKBasicKey.seldaNiaClassAlly.EngineWorkState.Gantt
                && this.NowFloor.g_ProceChild != null)
            {
                var toprocee = this.NowFloor.GetAppProces(string.Empty, true);
                toprocee.ClearPactValue();
                IEnumerable<cJkProces> aProceChild = this.NowFloor.g_ProceChild.Values.Where(
                    x => x != null
                    && !x.IsDele
                    && !x.IsEmpty()
                    && x.ProcesKey != ProjKeyType.建筑安装工程设备费
                    && x.ProcesKey >= ProjKeyType.单位工程
                    );
                foreach (cJkProces acProces in aProceChild)
                {
                    toprocee.TotalProceFare(acProces);
                }
            }
        }
        

        /// <summary>
        /// 计算工程部分的经济数据(单个节点)
        /// </summary>
        /// <param name="aDept"></param>
        /// <param name="NoMark"></param>
        public void CalculateBillFare(cDept aDept, bool NoMark)
        {
            // Does nothing when NowFloor is null; the node is then left flagged.
            if (this.NowFloor != null)
            {
                // dpro saves Variable and dpro1 saves OtherFee across steps that change them;
                // ipro1 is the combination type and mOlScheduleMoney the snapshot used to detect a
                // change.
                double dpro, dpro1;
                cBudget mOlScheduleMoney = null;
                int ipro1;
                cJkProces mProces;

                int npos = 0;
                try
                {
                    if (aDept == null) { return; }
                    // When Sapplication is already true, the allow check, the early return on a
                    // zero flag and the snapshot are all skipped. Since Sapplication is set true
                    // further down, later calls on the same node take that shorter path while it
                    // stays true.
                    if (!aDept.Sapplication)
                    {
                        if (!this.NowFloor.AllowCalculateFare(aDept))
                        {
                            aDept.NMoney9 = 0;
                        }
                        if (aDept.NMoney9 == 0) { return; } //不需要再计算
                        // The schedule money is saved only outside test runs and below the 单位工程
                        // key; it is compared at the end to set the change mark.
                        if (!(this.OnlyTest || this.NowFloor.OwnerValidProjKey >= ProjKeyType.单位工程))
                        {
                            //保存原值
                            mOlScheduleMoney = aDept.getOlScheduleMoney();
                        }
                    }
                    // OtherFee is saved before it is zeroed, so the quantity-free branch can give
                    // the node its own fee back.
                    dpro1 = aDept.OtherFee;
                    // The shared calculator can still hold the settings of the last task or node;
                    // clearing it and giving it a fresh temExpreResult list keeps those from
                    // reaching this node.
                    this.NowFloor.gCalculateFare.CleanObjec();
                    this.NowFloor.gCalculateFare.temExpreResult = new List<medialFare>();
                    if (this.NowFloor.CheckTerm() != null)
                    {
                        this.NowFloor.CheckTerm().Factor = 0;
                    }
                    aDept.m_RightCode = false;
                    aDept.Sapplication = true;
                    ipro1 = aDept.CCombinationType(0, false);

                    // _codelevel picks the route: 1 when the node has its own tasks, 2 when it has
                    // none, its fare type is 2 and AppType is at least 50, and 0 for everything
                    // else.
                    int _codelevel = 0;
                    if (aDept.GetTaskCount(null, false) > 0)
                    {
                        _codelevel = 1;
                    }
                    else if (this.NowFloor.GetFareType(aDept) == 2 && aDept.AppType >= 50)
                    {
                        _codelevel = 2;
                    }

                    if (_codelevel > 0)
                    {
                        aDept.OtherFee = 0;
                        if (aDept.NMoney9 > 0)
                        {
                            if (_codelevel == 1)
                            {
                                // Tasks are computed first, linked ones last, and only then summed
                                // into the node; the version threshold 1204000 picks between the
                                // legacy summing and SumDeptFare.
                                this.CalculateBondTasks(aDept);
                                //计算取费
                                if (this.NowFloor.GetVersion() < 1204000)
                                {
                                    this.SumDeptFareLegacy(aDept, "a", "");
                                }
                                else
                                {
                                    this.SumDeptFare(aDept, "a", "");
                                }
                            }
                            else
                            {
                                // With Variable set to 1 the fare table gives a per-unit value;
                                // the real quantity is put back after the table has run.
                                dpro = aDept.Variable;
                                aDept.Variable = 1;
                                // A node that takes a shared base gets OtherFee and UnitFare from
                                // CalculateDeptBondFare; any other node gets its saved OtherFee
                                // back.
                                if (aDept.IfTotalMeasures(false))
                                {
                                    this.CalculateDeptBondFare(aDept);
                                }
                                else
                                {
                                    aDept.OtherFee = dpro1;
                                }
                                // When the fare table cannot be applied, UnitFare falls back to
                                // the saved OtherFee: a node with OtherFee 12.5 and no fare table
                                // ends with UnitFare 12.5.
                                if (!this.CalculateQFTab(this.NowFloor.CheckTerm(), "a", aDept))
                                {
                                    aDept.UnitFare = dpro1;
                                }
                                aDept.Variable = dpro;
                            }
                            aDept.NMoney9 = 0;
                        }
                    }
                    else
                    {
                        // Nodes without own tasks: combination types 1 to 49 sum their child
                        // nodes, 50 and above collect shared fares, and 0 applies the fare table
                        // to the node itself. ExpProFare starts at 0 for the summing routes
                        // because they add into it.
                        aDept.OtherFee = 0;
                        if (ipro1 > 0)
                        {
                            aDept.ExpProFare = 0;
                            if (ipro1 < 50)
                            {
                                this.SumChildDeptFare(aDept, "");
                            }
                            else
                            {
                                this.CalculateShareFare(aDept);
                            }
                        }
                        else
                        {
                            this.CalculateQFTab(this.NowFloor.CheckTerm(), "a", aDept);
                        }
                    }
                    // When CompareMoneyOfSchedule reports true against the snapshot, CalState 6
                    // and BTaterCal mark the node as changed.
                    if (mOlScheduleMoney != null)
                    {
                        if (aDept.CompareMoneyOfSchedule(mOlScheduleMoney))
                        {
                            aDept.CalState = 6;
                            aDept.BTaterCal = true;
                        }
                    }
                    // For nodes at or above the 单位工程 key, ProfMeasFare is copied to the CostTotal
                    // of the process matching FactDeptCode.
                    if (aDept.FoundationType >= ProjKeyType.单位工程)
                    {
                        //保存费用数据
                        mProces = this.NowFloor.GetAppProces(aDept.FactDeptCode, false);
                        if (mProces != null)
                        {
                            mProces.CostTotal = aDept.ProfMeasFare;
                        }
                    }
                    // The change is passed on through the owning node; then the node is marked
                    // done, its flag set to 0 and its resource list set to null.
                    this.NowFloor.UpdateDeptFareChange(aDept.OwnerGclxNode, 0, true);
                    aDept.Sapplication = true;
                    aDept.NMoney9 = 0;
                    aDept.SetResources(null);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("清单或节点费用计算错误。\n" + ex.Message + npos.ToString(), "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    mOlScheduleMoney = null;
                    if (this.NowFloor != null && this.NowFloor.gCalculateFare != null)
                    {
                        // Cleared on every exit, so the next caller finds an empty calculator.
                        this.NowFloor.gCalculateFare.CleanObjec();
                    }
                }
            }
        }

        /// <summary>
        /// 汇总共享型费用
        /// </summary>
        /// <param name="aDept"></param>
        public void CalculateShareFare(cDept aDept)
        {
            if (this.NowFloor != null)
            {
                try
                {
                    if (aDept == null) { return; }
                    // Needs a fare table with its item list (Ltermconer); without them the node
                    // keeps the shared fares it had.
                    if (this.NowFloor.CheckTerm() == null) { return; }
                    if (this.NowFloor.CheckTerm().Ltermconer == null) { return; }
                    //
                    //清零上次调用程序的值
                    this.NowFloor.gCalculateFare.CleanObjec();
                    // The calculator is pointed at the current fare table in mode 0 with no node
                    // bound; later steps rebind it per child or per task.
                    this.NowFloor.gCalculateFare.QFTab = this.NowFloor.CheckTerm();
                    this.NowFloor.gCalculateFare.CalculateFare = 0;
                    this.NowFloor.gCalculateFare.mOlnyCheck = false;
                    this.NowFloor.gCalculateFare.m_CalDept = null;
                    //
                    int nmode, ipro1;
                    double drg, dpro2, dpro3;
                    string sFn;
                    bool btlcl;
                    double dpro;

                    // npgr and npcl hold a child's NMoney9 and CalState, so rolling it up leaves
                    // its flag and state as they were.
                    int npgr = 0;
                    int npcl = 0;
                    dpro = 0;
                    btlcl = false;
                    //
                    aDept.ProfMeasFare = 0;
                    aDept.CalLableDel(null, "");
                    //
                    if (this.NowFloor.GetFareType(aDept) == 2)
                    {
                        //先落母节点单
                        if (aDept.ChildDepts == null) { return; }
                        // Fare type 2: each live child node with AppType below 50 or a nonzero
                        // quantity is rolled up; a child with AppType 50 or more and quantity 0
                        // adds nothing.
                        foreach (cDept cdd in aDept.ChildDepts)
                        {
                            if (cdd != null && !cdd.IsDele)
                            {
                                if ((cdd.AppType < 50) || (cdd.Variable != 0))
                                {
                                    // btlcl decides whether the child is rolled up as a node:
                                    // always from version 1208000, else when ProgramCode is 2 or
                                    // more, else when unit type 34 is 0, else only when the child
                                    // has no tasks.
                                    if (this.NowFloor.GetVersion() >= 1208000)
                                    {
                                        btlcl = true;
                                    }
                                    else if (cdd.ProgramCode >= 2)
                                    {
                                        btlcl = true;
                                    }
                                    else if (this.NowFloor.GetUnitType(34) == 0)
                                    {
                                        btlcl = true;
                                    }
                                    else
                                    {
                                        btlcl = cdd.GetTaskCount("", false) == 0;
                                    }

                                    //计算母节点费用
                                    if (btlcl)
                                    {
                                        dpro = cdd.Variable;
                                        npgr = cdd.NMoney9;
                                        npcl = cdd.CalState;
                                        // A child without fare values is computed once with
                                        // Variable 1, giving per-unit values that
                                        // TolFareByChildNode then multiplies by the child's
                                        // rounded quantity; the quantity, flag and state are
                                        // restored afterwards.
                                        if (cdd.fFareValue == null)
                                        {
                                            cdd.Variable = 1;
                                            this.NowFloor.gCalculateFare.m_CalTask = null;
                                            this.NowFloor.gCalculateFare.m_CalDept = cdd;
                                            this.NowFloor.gCalculateFare.CalcSort = "a";
                                            this.NowFloor.gCalculateFare.CalculateQFResult();
                                            cdd.Variable = dpro;
                                        }

                                        //按节点路径
                                        this.TolFareByChildNode(cdd, aDept, "");
                                        cdd.NMoney9 = npgr;
                                        cdd.CalState = npcl;
                                    }
                                    else if (this.NowFloor.GetVersion() >= 1206002)
                                    {
                                        // Otherwise, from version 1206002, the child's tasks are
                                        // collected one by one into this node.
                                        this.CollectTaskFares(cdd, aDept);
                                    }
                                    else if (this.NowFloor.CheckTerm() != null)
                                    {
                                        // Older versions: with Mode above 1 the child's a-label
                                        // values are rolled up first and each task then adds its
                                        // c-label values; with Mode 1 or less each task adds its
                                        // a-label values.
                                        if (this.NowFloor.CheckTerm().Mode > 1)
                                        {
                                            this.TolFareByChildNode(cdd, aDept, "a");
                                        }
                                        //按清单子节点
                                        foreach (cTask cb in cdd.ChildTasks)
                                        {
                                            if (cb != null && !cb.IsDele)
                                            {
                                                this.NowFloor.gCalculateFare.m_CalTask = cb;
                                                if (cb.fFareValue == null)
                                                {
                                                    this.NowFloor.gCalculateFare.CalcSort = "a";
                                                    this.NowFloor.gCalculateFare.CalculateQFResult();
                                                }
                                                if (this.NowFloor.CheckTerm().Mode > 1)
                                                {
                                                    this.CollectTaskFareByLable(cb, aDept, "c", "c");
                                                }
                                                else
                                                {
                                                    this.CollectTaskFareByLable(cb, aDept, "a", "a");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else //单位工程处理
                    {
                        // Nodes of any other fare type collect their own tasks into themselves.
                        this.CollectTaskFares(aDept, aDept);
                    }
                    //
                    nmode = 0;
                    // nmode selects a calculator pass over the node itself. With unit type 34
                    // equal to 2, versions before 1208000 apply the fare table with sort c at once
                    // and later ones use mode 4; otherwise mode 3 from version 1206000 and no pass
                    // before that.
                    if (this.NowFloor.GetUnitType(34) == 2) //归属清单
                    {
                        if (this.NowFloor.GetVersion() < 1208000)
                        {
                            this.CalculateQFTab(this.NowFloor.CheckTerm(), "c", aDept);
                        }
                        else
                        {
                            nmode = 4;
                        }
                    }
                    else //归属定额 
                    {
                        nmode = this.NowFloor.GetVersion() >= 1206000 ? 3 : 0;
                    }
                    if (nmode > 0)
                    {
                        this.NowFloor.gCalculateFare.CleanObjec();
                        // From version 1208000 the pass uses sort c; before it, sort a for Mode 1
                        // and c otherwise.
                        if (this.NowFloor.GetVersion() >= 1208000)
                        {
                            this.NowFloor.gCalculateFare.CalcSort = "c";
                        }
                        else
                        {
                            this.NowFloor.gCalculateFare.CalcSort = this.NowFloor.CheckTerm().Mode == 1 ? "a" : "c";
                        }
                        this.NowFloor.gCalculateFare.CalculateFare = nmode;
                        this.NowFloor.gCalculateFare.mOlnyCheck = false;
                        this.NowFloor.gCalculateFare.m_CalDept = aDept;
                        this.NowFloor.gCalculateFare.CalculateQFResult();
                    }
                    //重新赋值
                    if (this.NowFloor.CheckTerm().Mode == 1 && this.NowFloor.GetShareFareLabel(aDept) == "a")
                    {
                        aDept.ProfMeasFare = aDept.ExpProFare;
                    }
                    //
                    ipro1 = this.NowFloor.GetUnitType(35);
                    foreach (cFareItem cFares in this.NowFloor.CheckTerm().Ltermconer.Values)
                    {
                        // Items of type ZGF are reconciled: the item's value at label c is
                        // compared with its formula (Variablename) evaluated on the node. A
                        // nonzero difference replaces the item with the rounded formula value and
                        // moves the difference onto the linked OtherFare item. Stored 100 and
                        // formula 103.456 give 103.46, and an OtherFare of 50 becomes 53.46.
                        if (cFares.FeiYongType == "ZGF") //子工程费
                        {
                            drg = aDept.GetLmliaFareFact(cFares.FareID, "c", ipro1);
                            // An item with no value at label c is left alone.
                            if (drg != 0)
                            {
                                sFn = this.NowFloor.gCalculateVariable.GetObjVarResult(aDept, cFares.Variablename, "");
                                dpro2 = CTools.GetFieldDouble(sFn);
                                dpro3 = dpro2 - drg;
                                if (dpro3 != 0)
                                {
                                    aDept.SetFareFileCost(cFares.FareID, "c", Math.Round(dpro2, 2), true);
                                    if (cFares.OtherFare != null)
                                    {
                                        drg = aDept.GetLmliaFareFact(cFares.OtherFare.FareID, "c", ipro1);
                                        aDept.SetFareFileCost(cFares.OtherFare.FareID, "c", Math.Round(drg + dpro3, 2), true);
                                    }
                                }
                            }
                        }
                    }
                    this.NowFloor.gCalculateFare.CleanObjec();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("汇总共享型费用错误。\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// 汇总节点下子目的取费
        /// </summary>
        /// <param name="nDept"></param>
        /// <param name="mDept"></param>
        private void CollectTaskFares(cDept nDept, cDept mDept)
        {
            // Adds each live task of nDept to mDept: the task is attached with CollectChild, its
            // fare values are computed first if it has none, and then they are summed into mDept.
            // From version 1206002 CollectTaskFare keeps each value's own label; older versions
            // call CollectTaskFareByLable with an empty label, which takes only values whose label
            // is empty.
            if (nDept != null && mDept != null && nDept.ChildTasks != null)
            {
                foreach (cTask cb in nDept.ChildTasks)
                {
                    if (cb != null && !cb.IsDele)
                    {
                        mDept.CollectChild(cb, true);
                        if (cb.fFareValue == null)
                        {
                            // Only m_CalTask and CalcSort are set here; the rest of the calculator
                            // setup comes from the caller.
                            this.NowFloor.gCalculateFare.m_CalTask = cb;
                            this.NowFloor.gCalculateFare.CalcSort = "a";
                            this.NowFloor.gCalculateFare.CalculateQFResult();
                        }
                        if (this.NowFloor.GetVersion() >= 1206002)
                        {
                            this.CollectTaskFare(cb, mDept);
                        }
                        else
                        {
                            this.CollectTaskFareByLable(cb, mDept, "", "");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 节点取费项
        /// </summary>
        /// <param name="cTask_0"></param>
        /// <param name="aDept"></param>
        /// <param name="gLable"></param>
        /// <param name="gGlable"></param>
        private void CollectTaskFareByLable(cTask cTask_0, cDept aDept, string gLable, string gGlable)
        {
            // dpro1 is the per-unit factor and dpro2 the rounded node quantity; both stay 1 unless
            // the a-label branch below sets them.
            double dpro1 = 1;
            double dpro2 = 1;
            double par = 0;
            bool btldef = false;
            //使用条件
            int ipro1 = this.NowFloor.GetUnitType(35);
            cFareItem cFares = null;
            // An empty gGlable means values are written under the same label they were filtered
            // by.
            if (string.IsNullOrEmpty(gGlable))
            {
                gGlable = gLable;
            }
            double dprogr;
            //
            cDept nDept = cTask_0.OwnerGclxNode;
            // Values are scaled against the task's owning node, which can differ from the node
            // receiving them; a task with no owning node adds nothing.
            if (nDept != null)
            {
                //分系数
                if (gGlable == "a")
                {
                    // Only for label a: fare type 1 keeps the factor at 1, while a node with
                    // AppType 50 or more divides by its rounded quantity, so values become per
                    // node unit. Quantity 4 gives dpro1 0.25. With ProgramCode 2 or a zero
                    // quantity the whole task is skipped.
                    if (this.NowFloor.GetFareType(nDept) == 1)
                    {
                        dpro1 = 1;
                    }
                    else if (nDept.AppType >= 50)  //和定额比计算含量
                    {
                        if (nDept.ProgramCode == 2 || nDept.Variable == 0)
                        {
                            return;
                        }
                        dpro2 = Math.Round(nDept.Variable, nDept.NumberPrec, MidpointRounding.AwayFromZero);
                        if (dpro2 != 0)
                        {
                            dpro1 = 1d / dpro2;
                        }
                        else
                        {
                            dpro1 = 1;
                        }
                    }
                }
                //计算
                double dnum = Math.Round(cTask_0.Variable, cTask_0.NumberPrec, MidpointRounding.AwayFromZero);
                // Only nonzero, live values with the wanted label are used. FM_, FR_ and FD_
                // values are the per-resource fees written by CalculateTaskResu and are kept out
                // of node totals.
                if (cTask_0.fFareValue != null)
                {
                    foreach (cFareValue cmedia in cTask_0.fFareValue.Values)
                    {
                        if (cmedia != null && cmedia.FareValue != 0
                        && !cmedia.IsDele && !cmedia.FareID.StartsWith("FM_")
                        && !cmedia.FareID.StartsWith("FR_") && !cmedia.FareID.StartsWith("FD_")
                        && cmedia.gLable == gLable)
                        {
                            btldef = false;
                            if (this.NowFloor.CheckTerm() != null && this.NowFloor.CheckTerm().Ltermconer != null)
                            {
                                // A value whose item is no longer in the fare table is marked
                                // deleted and skipped.
                                cFares = this.NowFloor.CheckTerm().GetFareItem(cmedia.FareID);
                                if (cFares == null)
                                {
                                    cmedia.IsDele = true;
                                    continue;
                                }
                                // Participate decides whether the value also counts toward the
                                // node's totals.
                                btldef = cFares.Participate;
                            }
                            dprogr = 0;
                            // From version 1206000 values are read at 2 decimals, before it at the
                            // unit's decimal count.
                            if (this.NowFloor.GetVersion() >= 1206000)
                            {
                                dprogr = Math.Round(cmedia.FareValue, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                dprogr = Math.Round(cmedia.FareValue, ipro1, MidpointRounding.AwayFromZero);
                            }
                            //
                            if (gGlable == "a")
                            {
                                // Label a into a node with AppType 50 or more: the value stays per
                                // unit when the task quantity equals the node quantity, otherwise
                                // it becomes value × task quantity × dpro1. Value 10, task
                                // quantity 8 and node quantity 4 give 20 per node unit.
                                if (aDept.AppType >= 50)
                                {
                                    par = dprogr;
                                    if (cTask_0.Variable != nDept.Variable)
                                    {
                                        par = Math.Round(dprogr * dnum * dpro1, ipro1);
                                    }
                                }
                                else if (this.NowFloor.GetVersion() >= 1206000)
                                {
                                    // Other nodes take value × task quantity, at 2 decimals from
                                    // version 1206000.
                                    par = Math.Round(dprogr * dnum, 2);
                                }
                                else
                                {
                                    par = Math.Round(dprogr * dnum, ipro1);
                                }
                            }
                            else if (cTask_0.Variable != nDept.Variable)
                            {
                                // For labels other than a, dpro1 and dpro2 are still 1 here, so
                                // this is value × task quantity at the unit's decimals.
                                par = Math.Round(dprogr * dnum * dpro1 * dpro2, ipro1);
                            }
                            else
                            {
                                par = Math.Round(dprogr * dnum, ipro1);
                            }
                            // Participating values are written at 2 decimals. For nodes below
                            // AppType 50 they add to ExpProFare for label a, mirrored into
                            // ProfMeasFare in Mode 1, or to ProfMeasFare for other labels; nodes
                            // with AppType 50 or more get the value but no total.
                            if (btldef)
                            {
                                aDept.SetFareFileCost(cmedia.FareID, gGlable, Math.Round(par, 2, MidpointRounding.AwayFromZero), false);
                                if (aDept.AppType < 50)
                                {
                                    if (gGlable == "a")
                                    {
                                        aDept.ExpProFare = aDept.ExpProFare + Math.Round(par, 2, MidpointRounding.AwayFromZero);
                                        if (this.NowFloor.CheckTerm().Mode == 1)
                                        {
                                            aDept.ProfMeasFare = aDept.ExpProFare;
                                        }
                                    }
                                    else
                                    {
                                        aDept.ProfMeasFare = aDept.ProfMeasFare + Math.Round(par, 2, MidpointRounding.AwayFromZero);
                                    }
                                }
                            }
                            else
                            {
                                // Non-participating values are stored at the unit's rounding but
                                // change no total.
                                aDept.SetFareFileCost(cmedia.FareID, gGlable, par, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 子目取费汇总到节点
        /// </summary>
        /// <param name="cTask_0"></param>
        /// <param name="cDept_1"></param>
        private void CollectTaskFare(cTask cTask_0, cDept cDept_1)
        {
            if (cDept_1 != null && cTask_0 != null)
            {
                // Works like CollectTaskFareByLable, but each value keeps its own label, items are
                // filtered by the node's CalculateItemType, and scaling uses cDept_1 itself rather
                // than the task's owning node.
                double dnum;
                double dpro1 = 1;
                double dpro2 = 1;
                double par = 0;
                bool btldef = false;
                cFareItem cFares = null;
                int ipro1 = this.NowFloor.GetUnitType(35);
                //落单位置
                int iwei = 2;
                if (this.NowFloor.GetUnitType(34) == 2)
                {
                    iwei = ipro1 < 2 ? 2 : ipro1;
                }
                //分系数
                if (this.NowFloor.GetFareType(cDept_1) == 1)
                {
                    dpro1 = 1;
                }
                else if (cDept_1.AppType >= 50)
                {
                    // A node with AppType 50 or more that may not be calculated, or whose quantity
                    // is 0, takes nothing from the task.
                    if (!this.NowFloor.AllowCalculateFare(cDept_1))
                    {
                        return;
                    }
                    dpro2 = cDept_1.Variable;
                    // When the schedule calculation type applies, ScheduleVariable replaces
                    // Variable as the node quantity.
                    if (this.NowFloor.SetgScheduleCalType(cDept_1) > 0)
                    {
                        dpro2 = cDept_1.ScheduleVariable;
                    }
                    if (dpro2 == 0)
                    {
                        return;
                    }
                    dpro2 = Math.Round(dpro2, cDept_1.NumberPrec, MidpointRounding.AwayFromZero);
                    if (dpro2 != 0)
                    {
                        // dpro1 is the reciprocal of the rounded quantity; quantity 2 gives 0.5.
                        dpro1 = 1d / dpro2;
                    }
                    else
                    {
                        dpro1 = 1;
                    }
                }
                dnum = Math.Round(cTask_0.Variable, cTask_0.NumberPrec, MidpointRounding.AwayFromZero);
                if (cTask_0.fFareValue != null)
                {
                    foreach (cFareValue cmedia in cTask_0.fFareValue.Values)
                    {
                        if (cmedia != null && cmedia.FareValue != 0
                            && !cmedia.IsDele && !cmedia.FareID.StartsWith("FM_")
                            && !cmedia.FareID.StartsWith("FR_") && !cmedia.FareID.StartsWith("FD_"))
                        {
                            btldef = false;
                            if (this.NowFloor.CheckTerm() != null && this.NowFloor.CheckTerm().Ltermconer != null)
                            {
                                cFares = this.NowFloor.CheckTerm().GetFareItem(cmedia.FareID);
                                if (cFares == null)
                                {
                                    cmedia.IsDele = true;
                                    continue;
                                }
                                // Items outside the node's calculation item type are skipped but
                                // not marked deleted.
                                if (!this.NowFloor.GetCalculateItemType(cFares, cDept_1.CalculateItemType))
                                {
                                    continue;
                                }
                                btldef = cFares.Participate;
                            }
                            double dprogr = 0;
                            // Read precision depends on version: the unit's decimals from 1207004,
                            // 6 decimals after 1207001, else 2.
                            if (this.NowFloor.GetVersion() >= 1207004)
                            {
                                dprogr = Math.Round(cmedia.FareValue, ipro1, MidpointRounding.AwayFromZero);
                            }
                            else if (this.NowFloor.GetVersion() > 1207001)
                            {
                                dprogr = Math.Round(cmedia.FareValue, 6, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                dprogr = Math.Round(cmedia.FareValue, 2, MidpointRounding.AwayFromZero);
                            }
                            // For nodes with AppType 50 or more the value is per node unit:
                            // unchanged when the task quantity equals the node quantity, else
                            // value × task quantity ÷ node quantity. Value 5, task quantity 6 and
                            // node quantity 2 give 15. Other nodes get value × task quantity at
                            // iwei decimals.
                            if (cDept_1.AppType >= 50)
                            {
                                par = dprogr;
                                if (cTask_0.Variable != dpro2)
                                {
                                    par = Math.Round(dprogr * dnum * dpro1, ipro1);
                                }
                            }
                            else
                            {
                                par = Math.Round(dprogr * dnum, iwei);
                            }
                            // Participating a-label values add to ExpProFare on nodes below
                            // AppType 50 and to UnitFare on the others; participating values with
                            // other labels add to ProfMeasFare. The stored value is rounded to 2
                            // decimals, the totals to iwei.
                            if (btldef)
                            {
                                cDept_1.SetFareFileCost(cmedia.FareID, cmedia.gLable, Math.Round(par, 2, MidpointRounding.AwayFromZero), false);
                                if (cmedia.gLable == "a")
                                {
                                    if (cDept_1.AppType < 50)
                                    {
                                        cDept_1.ExpProFare = cDept_1.ExpProFare + Math.Round(par, iwei, MidpointRounding.AwayFromZero);
                                    }
                                    else
                                    {
                                        cDept_1.UnitFare = cDept_1.UnitFare + Math.Round(par, iwei, MidpointRounding.AwayFromZero);
                                    }
                                }
                                else
                                {
                                    cDept_1.ProfMeasFare = cDept_1.ProfMeasFare + Math.Round(par, iwei, MidpointRounding.AwayFromZero);
                                }
                            }
                            else
                            {
                                cDept_1.SetFareFileCost(cmedia.FareID, cmedia.gLable, par, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 回算节点费用
        /// </summary>
        /// <param name="nDept"></param>
        /// <param name="aDept"></param>
        /// <param name="gLable">参与汇总的标志</param>
        public void TolFareByChildNode(cDept nDept, cDept aDept, string gLable)
        {
            List<cFareValue> lEpmF = null;
            // An exception ends the roll-up without a message; values already written onto aDept
            // stay.
            try
            {
                if (nDept == null) { return; }
                if (aDept == null) { return; }
                // nDept is attached to aDept before its fare values are read.
                aDept.CollectChild(nDept, true);
                //
                if (this.NowFloor.AllowCalculateFare(nDept))
                {
                    lEpmF = nDept.TermFareBaseTask(this.NowFloor.TermID);
                }
                else
                {
                    lEpmF = nDept.TermFareBaseTask("");
                }
                if (lEpmF == null)
                {
                    return;
                }
                // 分系数
                double dpro = 0;
                bool btldef = false;
                cFareItem cFares = null;
                // dpro turns per-unit values into totals: 1 for children with AppType below 50,
                // else the child's quantity rounded to its precision.
                if (nDept.AppType < 50)
                {
                    dpro = 1;
                }
                else
                {
                    dpro = Math.Round(nDept.Variable, nDept.NumberPrec, MidpointRounding.AwayFromZero);
                }
                //落单位置
                int iwei = 2;
                // iwei is 2 decimals by default; with unit type 34 equal to 2 and versions before
                // 1208000 it is the unit's decimal count but at least 2.
                if (this.NowFloor.GetUnitType(34) == 2 && this.NowFloor.GetVersion() < 1208000)
                {
                    iwei = this.NowFloor.GetUnitType(35) < 2 ? 2 : this.NowFloor.GetUnitType(35);
                }
                //
                foreach (cFareValue cmedia in lEpmF)
                {
                    if (cmedia != null && cmedia.FareValue != 0 && !cmedia.IsDele)
                    {
                        // An empty gLable takes values of every label.
                        if (string.IsNullOrEmpty(gLable) || cmedia.gLable == gLable)
                        {
                            btldef = false;
                            if (this.NowFloor.CheckTerm() != null && this.NowFloor.CheckTerm().Ltermconer != null)
                            {
                                cFares = this.NowFloor.CheckTerm().GetFareItem(cmedia.FareID);
                                if (cFares == null)
                                {
                                    // Values whose item left the fare table are marked deleted
                                    // here too.
                                    cmedia.IsDele = true;
                                    continue;
                                }
                                btldef = cFares.Participate;
                            }
                            double dpro2 = 0;
                            // Same version-based read precision as CollectTaskFare, except that
                            // from 1207004 iwei is used.
                            if (this.NowFloor.GetVersion() >= 1207004)
                            {
                                dpro2 = Math.Round(cmedia.FareValue, iwei, MidpointRounding.AwayFromZero);
                            }
                            else if (this.NowFloor.GetVersion() > 1207001)
                            {
                                dpro2 = Math.Round(cmedia.FareValue, 6, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                dpro2 = Math.Round(cmedia.FareValue, 2, MidpointRounding.AwayFromZero);
                            }
                            if (dpro2 != 0)
                            {
                                // For a child with AppType 50 or more the per-unit value is
                                // multiplied by its quantity: 12.5 with quantity 3 gives 37.5.
                                if (nDept.AppType >= 50)
                                {
                                    dpro2 = Math.Round(dpro * dpro2, iwei, MidpointRounding.AwayFromZero);
                                }
                                // Every used value is written onto aDept whether it participates
                                // or not; participating ones also add to ExpProFare for label a or
                                // ProfMeasFare for other labels, at 2 decimals.
                                aDept.SetFareFileCost(cmedia.FareID, cmedia.gLable, dpro2, false);
                                //
                                if (btldef)
                                {
                                    if (cmedia.gLable == "a")
                                    {
                                        aDept.ExpProFare = aDept.ExpProFare + Math.Round(dpro2, 2, MidpointRounding.AwayFromZero);
                                    }
                                    else
                                    {
                                        aDept.ProfMeasFare = aDept.ProfMeasFare + Math.Round(dpro2, 2, MidpointRounding.AwayFromZero);
                                    }
                                }
                            }
                        }
                    }
                }//foreach
            }
            catch 
            { 
            }
            finally 
            {
                lEpmF = null;
            }
        }

        /// <summary>
        /// 按费用打印节点执行
        /// </summary>
        /// <param name="aDept"></param>
        public void TolFareByPrintNode(cDept aDept)
        {
            // Copies each child's fare values onto aDept for printing, with no label filter and
            // without touching ExpProFare or ProfMeasFare.
            if (aDept != null)
            {
                aDept.m_RightCode = false;
                if (aDept.ChildDepts != null)
                {
                    int iwei;
                    List<cFareValue> mEpmf;
                    double par = 0;
                    //获得取费等级
                    iwei = 2;
                    // Same iwei rule as the other roll-ups, here with no version limit.
                    if (this.NowFloor.GetUnitType(34) == 2)
                    {
                        iwei = this.NowFloor.GetUnitType(35) < 2 ? 2 : this.NowFloor.GetUnitType(35);
                    }
                    foreach (cDept cf in aDept.ChildDepts)
                    {
                        aDept.CollectChild(cf, false);
                        // The child's values are read with a null term id.
                        mEpmf = cf.TermFareBaseTask(null);
                        if (mEpmf != null)
                        {
                            //分系数
                            par = 1;
                            foreach (cFareValue cmedia in mEpmf)
                            {
                                if (cmedia != null && cmedia.FareValue != 0 && !cmedia.IsDele)
                                {
                                    double dpro = 0;
                                    if (this.NowFloor.GetVersion() >= 1207004)
                                    {
                                        dpro = Math.Round(cmedia.FareValue, iwei, MidpointRounding.AwayFromZero);
                                    }
                                    else if (this.NowFloor.GetVersion() > 1207001)
                                    {
                                        dpro = Math.Round(cmedia.FareValue, 6, MidpointRounding.AwayFromZero);
                                    }
                                    else
                                    {
                                        dpro = Math.Round(cmedia.FareValue, 2, MidpointRounding.AwayFromZero);
                                    }
                                    if (dpro != 0)
                                    {
                                        // A child with AppType 50 or more multiplies by its
                                        // quantity plus getFactorOfBond(), rounded to its
                                        // precision; quantity 3 with factor 0.5 gives 3.5 times
                                        // the unit value.
                                        if (cf.AppType >= 50)
                                        {
                                            par = Math.Round(cf.Variable + cf.getFactorOfBond(), cf.NumberPrec, MidpointRounding.AwayFromZero);
                                            dpro = Math.Round(par * dpro, iwei, MidpointRounding.AwayFromZero);
                                        }
                                        aDept.SetFareFileCost(cmedia.FareID, cmedia.gLable, dpro, false);
                                    }
                                }
                            }
                        }
                    }//foreach
                }
            }
        }

        /// <summary>
        /// 按费率计算定额的取费
        /// </summary>
        /// <param name="cDept_1"></param>
        /// <param name="string_0"></param>
        /// <param name="string_1"></param>
        private void SumDeptFareLegacy(cDept cDept_1, string string_0, string string_1)
        {
            try
            {
                double dsum = 0;
                double dpro1 = 0;
                double dnum = 0;
                bool btldef = false;
                if (cDept_1 == null) { return; }
                cFareItem cFares;
                int ipro1;
                // The node is looked up again by its FactDeptCode, and the results are written
                // onto the node found; without it nothing happens.
                cDept nDept = this.NowFloor.GetDeptUnitCode(cDept_1.FactDeptCode);
                if (nDept == null) { return; }
                ipro1 = this.NowFloor.GetUnitType(35);
                // ShareMode 1 keeps values as totals; ShareMode 2 divides by the node quantity, so
                // quantity 5 gives a factor of 0.2.
                if (this.NowFloor.ShareMode == 1)
                {
                    dpro1 = 1;
                }
                else if (this.NowFloor.ShareMode == 2)
                {
                    if (nDept.Variable != 0)
                    {
                        dpro1 = 1d / nDept.Variable;
                    }
                    else
                    {
                        dpro1 = 1;
                    }
                }
                cDept_1.CalLableDel(null, "");
                cFares = null;
                if (this.NowFloor.CheckTerm() != null)
                {
                    // The fare table's state is cleared, and the node's stored fare base too
                    // unless KeepFareBase is set.
                    this.NowFloor.CheckTerm().ClearState();
                    if (!this.NowFloor.CheckTerm().KeepFareBase())
                    {
                        cDept_1.ClearTermFareBase();
                    }
                    if (cDept_1.ChildTasks != null)
                    {
                        foreach (cTask oTask in cDept_1.ChildTasks)
                        {
                            if (oTask != null && oTask.Variable != 0 && !oTask.IsDele)
                            {
                                // A task still without fare values is first given them by
                                // CalculateTaskFare and, if that leaves none, by the full
                                // CalculateTaskResu.
                                if (oTask.fFareValue == null)
                                {
                                    this.CalculateTaskFare(oTask);
                                }
                                if (oTask.fFareValue == null)
                                {
                                    this.CalculateTaskResu(oTask, false, false);
                                }
                                if (oTask.fFareValue != null && this.NowFloor.CheckTerm() != null)
                                {
                                    dnum = Math.Round(oTask.Variable, oTask.NumberPrec, MidpointRounding.AwayFromZero);
                                    foreach (cFareValue cmedia in oTask.fFareValue.Values)
                                    {
                                        if (cmedia.FareValue != 0 && !cmedia.FareID.StartsWith("FM_")
                                            && !cmedia.FareID.StartsWith("FR_") && !cmedia.FareID.StartsWith("FD_"))
                                        {
                                            btldef = false;
                                            if (this.NowFloor.CheckTerm() != null && this.NowFloor.CheckTerm().Ltermconer != null)
                                            {
                                                cFares = this.NowFloor.CheckTerm().GetFareItem(cmedia.FareID);
                                                if (cFares == null)
                                                {
                                                    cmedia.IsDele = true;
                                                    continue;
                                                }
                                                // ItemID is aligned with the fare-table item's
                                                // FareID.
                                                cmedia.ItemID = cFares.FareID;
                                                btldef = cFares.Participate;
                                            }
                                            double dvalue = Math.Round(cmedia.FareValue, ipro1, MidpointRounding.AwayFromZero);
                                            double par = dvalue;
                                            // As in CollectTaskFare, the value stays per unit when
                                            // task and node quantities are equal, else becomes
                                            // value × task quantity × dpro1.
                                            if (oTask.Variable != nDept.Variable)
                                            {
                                                par = Math.Round(dvalue * dnum * dpro1, ipro1);
                                            }
                                            // Participating values are stored at 2 decimals and,
                                            // in ShareMode 1, also added to ExpProFare.
                                            if (btldef)
                                            {
                                                if (this.NowFloor.ShareMode == 1)
                                                {
                                                    nDept.ExpProFare = nDept.ExpProFare + Math.Round(par, 2, MidpointRounding.AwayFromZero);
                                                }
                                                nDept.SetFareFileCost(cmedia.FareID, cmedia.gLable, Math.Round(par, 2, MidpointRounding.AwayFromZero), false);
                                            }
                                            else
                                            {
                                                nDept.SetFareFileCost(cmedia.FareID, cmedia.gLable, Math.Round(par, ipro1, MidpointRounding.AwayFromZero), false);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Tasks without fare values add UnitFare × quantity × dpro1 to
                                    // dsum instead.
                                    dsum += Math.Round(oTask.UnitFare * oTask.Variable * dpro1, ipro1, MidpointRounding.AwayFromZero);
                                }
                            }
                        }
                    }
                    // For AppType 50 or more, UnitFare becomes the sum of participating a-label
                    // values and ExpProFare that sum times the quantity: values 3.2 and 4.8 with
                    // quantity 5 give UnitFare 8 and ExpProFare 40.
                    if (nDept.AppType >= 50)
                    {
                        dsum = 0;
                        if (nDept.fFareValue != null)
                        {
                            foreach (cFareValue cmedia in nDept.fFareValue.Values)
                            {
                                if (cmedia.FareValue != 0)
                                {
                                    cFares = this.NowFloor.CheckTerm().GetFareItem(cmedia.FareID);
                                    if (cFares != null)
                                    {
                                        if (cFares.Participate && cmedia.gLable == "a")
                                        {
                                            dsum += Math.Round(cmedia.FareValue, ipro1, MidpointRounding.AwayFromZero);
                                        }
                                    }
                                }
                            }
                        }
                        nDept.UnitFare = Math.Round(dsum, 2);
                        nDept.ExpProFare = Math.Round(nDept.UnitFare * nDept.Variable, 2, MidpointRounding.AwayFromZero);
                    }
                }
                else
                {
                    // Without a fare table the node uses CalculateWithoutTerm.
                    nDept.CalculateWithoutTerm();
                }
            }
            catch (Exception ex)
            {
                // Exceptions go up to CalculateBillFare, which reports them.
                throw ex;
            }
        }

        /// <summary>
        /// 汇总定额费
        /// </summary>
        /// <param name="cDept_1"></param>
        /// <param name="string_0"></param>
        /// <param name="string_1"></param>
        private void SumDeptFare(cDept cDept_1, string string_0, string string_1)
        {
            cFareItem cFares = null;
            try
            {
                if (cDept_1 == null) { return; }
                int ipro1;
                double dsum = 0;
                ipro1 = this.NowFloor.GetUnitType(35);
                // Label values are cleared first; CollectTaskFare then writes fresh ones.
                cDept_1.CalLableDel(null, "");
                if (this.NowFloor.CheckTerm() != null)
                {
                    this.NowFloor.CheckTerm().ClearState();
                    // In Mode 0 the stored fare base is cleared as well.
                    if (this.NowFloor.CheckTerm().Mode == 0)
                    {
                        cDept_1.ClearTermFareBase();
                    }
                    //
                    if (cDept_1.ChildTasks != null)
                    {
                        // The tasks were computed just before by CalculateBondTasks; only live
                        // tasks with a nonzero quantity are summed here.
                        foreach (cTask oTask in cDept_1.ChildTasks)
                        {
                            if (oTask != null && oTask.Variable != 0 && !oTask.IsDele)
                            {
                                this.CollectTaskFare(oTask, cDept_1);
                            }
                        }
                    }
                    //
                    if (cDept_1.AppType >= 50)
                    {
                        // bcanal: from version 1208000 the calculator always computes the node;
                        // before it, only when unit type 34 is 0, and otherwise UnitFare is the
                        // sum of participating values not labelled c.
                        bool bcanal = true;
                        if (this.NowFloor.GetVersion() < 1208000)
                        {
                            bcanal = this.NowFloor.GetUnitType(34) == 0;
                        }
                        if (bcanal)
                        {
                            this.NowFloor.gCalculateFare.CleanObjec();
                            // Calculator mode 3 on the node, with sorts a and c from version
                            // 1207004 and a alone before it.
                            if (this.NowFloor.GetVersion() >= 1207004)
                            {
                                this.NowFloor.gCalculateFare.CalcSort = "a;c";
                            }
                            else
                            {
                                this.NowFloor.gCalculateFare.CalcSort = "a";
                            }
                            this.NowFloor.gCalculateFare.CalculateFare = 3;
                            this.NowFloor.gCalculateFare.mOlnyCheck = false;
                            this.NowFloor.gCalculateFare.m_CalDept = cDept_1;
                            this.NowFloor.gCalculateFare.CalculateQFResult();
                        }
                        else
                        {
                            dsum = 0;
                            if (cDept_1.fFareValue != null)
                            {
                                foreach (cFareValue cmedia in cDept_1.fFareValue.Values)
                                {
                                    if (cmedia.FareValue != 0 && cmedia.gLable != "c")
                                    {
                                        cFares = this.NowFloor.CheckTerm().GetFareItem(cmedia.FareID);
                                        if (cFares != null && cFares.Participate)
                                        {
                                            dsum += Math.Round(cmedia.FareValue, ipro1, MidpointRounding.AwayFromZero);
                                        }
                                    }
                                }
                            }
                            cDept_1.UnitFare = Math.Round(dsum, 2);
                        }
                        // ExpProFare is UnitFare × quantity at 2 decimals; UnitFare 8 and quantity
                        // 5 give 40.
                        cDept_1.ExpProFare = Math.Round(cDept_1.UnitFare * cDept_1.Variable, 2, MidpointRounding.AwayFromZero);
                    }
                    else if (this.NowFloor.GetUnitType(34) == 2)
                    {
                        // Nodes below AppType 50 with unit type 34 equal to 2 apply the fare table
                        // with sort c.
                        this.CalculateQFTab(this.NowFloor.CheckTerm(), "c", cDept_1);
                    }
                    // In Mode 1 a node below AppType 50 with share label a reports ExpProFare as
                    // ProfMeasFare.
                    if (this.NowFloor.CheckTerm().Mode == 1 && cDept_1.AppType < 50
                        && this.NowFloor.GetShareFareLabel(cDept_1) == "a")
                    {
                        cDept_1.ProfMeasFare = cDept_1.ExpProFare;
                    }
                }
                else
                {
                    cDept_1.CalculateWithoutTerm();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally 
            {
                if (cDept_1 != null)
                {
                    // The node's resource list is set to null on every exit, also after an
                    // exception.
                    cDept_1.SetResources(null);
                }
                cFares = null;
            }
        }

        /// <summary>
        /// 汇总工程取费
        /// </summary>
        /// <param name="cDept_1"></param>
        /// <param name="string_0"></param>
        private void SumChildDeptFare(cDept cDept_1, string string_0)
        {
            if (cDept_1 != null)
            {
                try
                {
                    if (this.NowFloor == null)
                    {
                        return;
                    }
                    if (cDept_1 == null)
                    {
                        return;
                    }
                    // A node without a child list keeps its old fares.
                    if (cDept_1.ChildDepts == null)
                    {
                        return;
                    }
                    //1.清除费用
                    cDept_1.CalLableDel(null, string_0);
                    //2.累加子节点的取费
                    cDept_1.ProfMeasFare = 0;
                    // Both totals restart at 0 because each child below adds to them.
                    cDept_1.ExpProFare = 0;
                    //
                    foreach (cDept childdept in cDept_1.ChildDepts) //要计算子节点人工等费用
                    {
                        if (childdept != null && !childdept.IsDele)
                        {
                            // Without a fare table each child's two totals are added at 2
                            // decimals; with one, TolFareByChildNode adds the child's values and
                            // its participating totals. Children must already hold their results,
                            // which is why RefurbishProject visits nodes from the highest Level
                            // down.
                            if (this.NowFloor.CheckTerm() == null)
                            {
                                cDept_1.ProfMeasFare = cDept_1.ProfMeasFare + Math.Round(childdept.ProfMeasFare, 2, MidpointRounding.AwayFromZero);
                                cDept_1.ExpProFare = cDept_1.ExpProFare + Math.Round(childdept.ExpProFare, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                //计算用到所有子节点累加所以清单与节点一样
                                this.TolFareByChildNode(childdept, cDept_1, string_0);
                            }
                        }
                    }
                    //3.结果送共享型
                    if (cDept_1.AppType < 50)
                    {
                        // For nodes below AppType 50, ProfMeasFare is set to ExpProFare when there
                        // is no fare table, or in Mode 1 with share label a.
                        if (this.NowFloor.CheckTerm() == null)
                        {
                            cDept_1.ProfMeasFare = cDept_1.ExpProFare;
                        }
                        //报表类
                        else if (this.NowFloor.CheckTerm().Mode == 1 && this.NowFloor.GetShareFareLabel(cDept_1) == "a")
                        {
                            cDept_1.ProfMeasFare = cDept_1.ExpProFare;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("汇总工程取费出现错误。\n" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// 根据当前费用表计算费用,调用的主要方法上级必须释放计算对象
        /// </summary>
        /// <param name="nFareTab"></param>
        /// <param name="mSort"></param>
        /// <param name="mObject"></param>
        public bool CalculateQFTab(cJkBasicObject.cFareTab nFareTab, string mSort, object mObject)
        {
            // Returns false when NowFloor or the table is null.
            if (this.NowFloor == null) { return false; }
            try
            {
                if (nFareTab == null) { return false; }
                //清零上次调用程序的值
                this.NowFloor.gCalculateFare.CleanObjec();
                //
                this.NowFloor.gCalculateFare.QFTab = nFareTab;
                // The calculator is cleared and set up in mode 0 for one object; the caller cleans
                // it afterwards, as CalculateBillFare does in its finally block.
                this.NowFloor.gCalculateFare.CalcSort = mSort;
                this.NowFloor.gCalculateFare.CalculateFare = 0;
                this.NowFloor.gCalculateFare.mOlnyCheck = false;
                // Anything that is not a cDept is cast to cTask, so another type throws an
                // InvalidCastException, which is rethrown.
                if (mObject is cDept)
                {
                    this.NowFloor.gCalculateFare.m_CalDept = ((cDept)mObject);
                    this.NowFloor.gCalculateFare.m_CalTask = null;
                }
                else
                {
                    this.NowFloor.gCalculateFare.m_CalTask = ((cTask)mObject);
                    this.NowFloor.gCalculateFare.m_CalDept = null;
                }
                // The result tells whether the fare table was applied.
                return this.NowFloor.gCalculateFare.CalculateQFResult();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 计算记录的费用
        /// </summary>
        /// <param name="mRecord"></param>
        public bool CalculateRecord(cRecord mRecord)
        {
            if (mRecord == null) { return false; }
            // A throwaway task carries the record's size; CalState 9 and NMoney9 9 force the full
            // resource pass.
            cTask aTask = new cTask();
            aTask.RecordSize = mRecord.gSizeMoney;
            aTask.IsEdit = true;
            aTask.CalState = 9;
            aTask.NMoney9 = 9;
            // Balance true keeps the fees unrounded, skips resources marked Zero and skips the
            // fare-table step.
            if (this.CalculateTaskResu(aTask, false, true))
            {
                // DirectFare adds the market labour, material and machine fees to both extra fees;
                // QuotaUnitFare and StdUnitFare do the same with the quota and standard fees.
                mRecord.DirectFare = aTask.MaterialFee + aTask.MachineFee + aTask.LabourFee + aTask.ExtraFee1 + aTask.ExtraFee2;
                mRecord.QuotaUnitFare = aTask.QuotaMaterialFee + aTask.QuotaMachineFee + aTask.QuotaLabourFee + aTask.ExtraFee1 + aTask.ExtraFee2;
                mRecord.QuotaMaterialFee = aTask.QuotaMaterialFee;
                mRecord.QuotaMachineFee = aTask.QuotaMachineFee;
                mRecord.QuotaLabourFee = aTask.QuotaLabourFee;
                mRecord.StdUnitFare = aTask.StdMaterialFee + aTask.StdMachineFee + aTask.StdLabourFee + aTask.ExtraFee1 + aTask.ExtraFee2;
                mRecord.IsEdit = true;
                return true;
            }
            // False when the calculation failed or the task was locked.
            return false;
        }


        /// <summary>
        /// 计算子目数量(必须求最后子目费用)
        /// </summary>
        /// <param name="aTask"></param>
        /// <returns></returns>
        public bool CalculateTaskResu(cJkBasicObject.cTask aTask, bool CancSon, bool Balance)
        {
            // res holds resources priced from a base, share or percent, and _res those priced by
            // their own rate; m_Task is the temporary task for a nested quota.
            List<cReTask> res = null;
            List<cReTask> _res = null;
            cTask m_Task = null;
            try
            {
                if (aTask == null)
                {
                    return false;
                }
                RowVariable m_Rvariablewr;
                int ico;
                cBudget eObj;
                double dpro = 0;
                //保存原始值
                double dinc1 = aTask.OtherFee;
                // A task the floor does not allow is left as it is and reported as done.
                if (!this.NowFloor.AllowCalculateFare(aTask))
                {
                    return true;
                }

                eObj = null;
                if (!(this.OnlyTest || this.NowFloor.OwnerValidProjKey >= ProjKeyType.单位工程))
                {
                    // As in CalculateBillFare, the old schedule money is kept only outside test
                    // runs and below the 单位工程 key.
                    eObj = aTask.getOlScheduleMoney();
                }

                cMouldCase ici = this.NowFloor.GetNodeLockState(aTask, false);
                if (ici == cMouldCase.Locked && !aTask.IfTotalMeasures(false))
                {
                    aTask.NMoney9 = 0;
                    if (aTask.CalState > 6)
                    {
                        aTask.CalState = 6;
                    }
                    return false;
                }

                //开始计算子目数量
                if (aTask.NMoney9 >= 7)
                {
                    // The resource pass runs only when NMoney9 is 7 or more; a lower nonzero flag
                    // only refreshes the fare values further down.
                    m_Rvariablewr = null;
                    //默认取费
                    aTask.m_RightCode = false;
                    // Old fare values are dropped, so the fare step below recomputes them.
                    aTask.fFareValue = null;
                    aTask.ClearGF();
                    //
                    if (aTask.IfTotalMeasures(false))
                    {
                        // Tasks that take a shared base are priced by CalculateBondTaskQl, except
                        // in balance mode, where they keep their fees.
                        if (!Balance)
                        {
                            this.CalculateBondTaskQl(aTask);
                        }
                    }
                    else
                    {
                        //准备资源
                        res = new List<cReTask>();
                        _res = new List<cReTask>();
                        // A task with no resources (Count 0) just gets its saved OtherFee back.
                        if (aTask.Count != 0)
                        {
                            // rowVariables is shared state on the instance and is reset for each
                            // item here. A nested CalculateTaskResu call for a sub-quota replaces
                            // it too, so the outer list is saved before that call and put back
                            // after it.
                            this.rowVariables = new List<RowVariable>();
                            foreach (cReTask crTask in aTask.fResources)
                            {
                                // Only resources with AppType below 5 that are not deleted are
                                // priced; in balance mode those marked Zero are skipped.
                                if (crTask.AppType < 5 && !crTask.IsDele)
                                {
                                    if (!crTask.Zero || !Balance)
                                    {
                                        //更新资源对象
                                        crTask.AppResource = this.NowFloor.RenewResouce(crTask.RscID, false);
                                        // AppResource is refreshed from the floor by RscID; a
                                        // resource that is not found is skipped.
                                        if (crTask.AppResource != null)
                                        {
                                            // dpro is the amount the floor reports for this
                                            // resource in the task; nested and percentage rows are
                                            // scaled by it.
                                            dpro = this.NowFloor.GetRtFactAmount(aTask, crTask, 1d);
                                            //定额
                                            if (crTask.ResType >= 20 && crTask.ResType <= 22)
                                            {
                                                // ResType 20 to 22 is a nested quota; one without
                                                // attributes (ResAttr) adds nothing.
                                                if (crTask.ResAttr == null || crTask.ResAttr.Count == 0)
                                                {
                                                    continue;
                                                }
                                                //拼接子定额
                                                m_Task = new cTask();
                                                m_Task.fResources = crTask.ResAttr;
                                                m_Task.ParentCode = aTask.ParentCode;
                                                // The nested task gets its resources from ResAttr
                                                // and a forced full pass; CancSon true keeps its
                                                // fees unrounded and unscaled and skips its fare
                                                // step.
                                                m_Task.CalState = aTask.CalState < 9 ? 9 : aTask.CalState;
                                                m_Task.NMoney9 = 9;
                                                List<RowVariable> outerRows = this.rowVariables;
                                                bool nestedDone = this.CalculateTaskResu(m_Task, true, Balance);
                                                this.rowVariables = outerRows;
                                                if (nestedDone)
                                                {
                                                    // For ResType 21 the whole nested cost goes into
                                                    // material. All of its parts are scaled by dpro.
                                                    // For example, with dpro 2 and nested
                                                    // labour 10, material 5, machine 3 and other 1, the
                                                    // material fee rises by 2*(10+5+3+1) = 38.
                                                    if (crTask.ResType == 21)
                                                    {
                                                        aTask.MaterialFee = aTask.MaterialFee + Math.Round(dpro * (m_Task.LabourFee + m_Task.MaterialFee + m_Task.MachineFee + m_Task.OtherFee), 6, MidpointRounding.AwayFromZero);
                                                        aTask.QuotaMaterialFee = aTask.QuotaMaterialFee + Math.Round(dpro * (m_Task.QuotaLabourFee + m_Task.QuotaMaterialFee + m_Task.QuotaMachineFee + m_Task.OtherFee), 6, MidpointRounding.AwayFromZero);
                                                    }
                                                    else
                                                    {
                                                        // For the other nested types ExtraFee1, ExtraFee2,
                                                        // OtherFee, UnitFare and QuotaUnitFare take the
                                                        // scaled nested value directly, while labour,
                                                        // material and machine are added to what earlier
                                                        // resources gave.
                                                        aTask.ExtraFee1 = Math.Round(dpro * m_Task.ExtraFee1, 6, MidpointRounding.AwayFromZero);
                                                        aTask.ExtraFee2 = Math.Round(dpro * m_Task.ExtraFee2, 6, MidpointRounding.AwayFromZero);
                                                        aTask.OtherFee = Math.Round(dpro * m_Task.OtherFee, 6, MidpointRounding.AwayFromZero);
                                                        aTask.LabourFee = aTask.LabourFee + Math.Round(dpro * m_Task.LabourFee, 6, MidpointRounding.AwayFromZero);
                                                        aTask.MaterialFee = aTask.MaterialFee + Math.Round(dpro * m_Task.MaterialFee, 6, MidpointRounding.AwayFromZero);
                                                        aTask.MachineFee = aTask.MachineFee + Math.Round(dpro * m_Task.MachineFee, 6, MidpointRounding.AwayFromZero);
                                                        aTask.UnitFare = Math.Round(dpro * m_Task.UnitFare, 6, MidpointRounding.AwayFromZero);
                                                        aTask.QuotaLabourFee = aTask.QuotaLabourFee + Math.Round(dpro * m_Task.QuotaLabourFee, 6, MidpointRounding.AwayFromZero);
                                                        aTask.QuotaMaterialFee = aTask.QuotaMaterialFee + Math.Round(dpro * m_Task.QuotaMaterialFee, 6, MidpointRounding.AwayFromZero);
                                                        aTask.QuotaMachineFee = aTask.QuotaMachineFee + Math.Round(dpro * m_Task.QuotaMachineFee, 6, MidpointRounding.AwayFromZero);
                                                        aTask.QuotaUnitFare = Math.Round(dpro * m_Task.QuotaUnitFare, 6, MidpointRounding.AwayFromZero);
                                                    }
                                                    // Main material, equipment and labour amount are
                                                    // added in both cases, labour amount at 2 decimals.
                                                    aTask.MainMaterialFee = aTask.MainMaterialFee + Math.Round(dpro * m_Task.MainMaterialFee, 6, MidpointRounding.AwayFromZero);
                                                    aTask.EquipmentFee = aTask.EquipmentFee + Math.Round(dpro * m_Task.EquipmentFee, 6, MidpointRounding.AwayFromZero);
                                                    aTask.LabourAmount = aTask.LabourAmount + Math.Round(dpro * m_Task.LabourAmount, 2, MidpointRounding.AwayFromZero);
                                                }
                                            }
                                            else
                                            {
                                                // A percentage resource with ResType 0 is classified
                                                // by its name: labour gives 15, material gives 11
                                                // and machine gives 14, wherever the keyword appears
                                                // in the name.
                                                if (crTask.AppResource.Unit == "%" && crTask.ResType == 0)
                                                {
                                                    if (crTask.AppResource.Name.IndexOf("人工") >= 0)
                                                    {
                                                        crTask.ResType = 15;
                                                    }
                                                    else
                                                    {
                                                        if (crTask.AppResource.Name.IndexOf("材料") >= 0)
                                                        {
                                                            crTask.ResType = 11;
                                                        }
                                                        // 材料 and 机械 are both checked, so a name containing
                                                        // both ends with ResType 14.
                                                        if (crTask.AppResource.Name.IndexOf("机械") >= 0)
                                                        {
                                                            crTask.ResType = 14;
                                                        }
                                                    }
                                                }
                                                crTask.CalFlag = 0;
                                                // Resources not marked Cost are not priced at all.
                                                if (!crTask.Cost)
                                                {
                                                    continue;
                                                }
                                                // Resources that IsSendToSource accepts are priced
                                                // after the others, from a base; the rest become
                                                // rows priced by their own rate.
                                                if (crTask.AppResource.IsSendToSource(true))
                                                {
                                                    res.Add(crTask);
                                                }
                                                else
                                                {
                                                    _res.Add(crTask);
                                                }
                                            }
                                            // Once every entry of fResources has landed in res,
                                            // the task is purely base-priced: a zero quantity
                                            // becomes 1 with expression 1, and BondType 3 is set
                                            // unless it takes a shared base. Any deleted, skipped
                                            // or directly priced entry keeps the two counts apart.
                                            if (!(aTask.fResources.Count <= 0 || res.Count != aTask.fResources.Count))
                                            {
                                                if (aTask.Variable == 0)
                                                {
                                                    aTask.AmountExpression = "1";
                                                    aTask.Variable = 1;
                                                }
                                                if (!aTask.IfTotalMeasures(false))
                                                {
                                                    aTask.BondType = 3;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            foreach (cReTask cRes in _res)
                            {
                                // Each directly priced resource becomes one row; CalculateRow
                                // fills its three fees and any labour days.
                                dpro = this.NowFloor.GetRtFactAmount(aTask, cRes, 1d);
                                m_Rvariablewr = new RowVariable();
                                m_Rvariablewr.Task = aTask;
                                m_Rvariablewr.ResourceID = cRes.RscID;
                                m_Rvariablewr.Code = cRes.CodeID;
                                m_Rvariablewr.Amount = dpro;
                                m_Rvariablewr.Basis = cRes.Basis;
                                if (this.CalculateRow(m_Rvariablewr, Balance, false))
                                {
                                    this.rowVariables.Add(m_Rvariablewr);
                                    // ResType 106 rows stay in rowVariables, so they can feed
                                    // percent bases, but are not added to the task's fees.
                                    if (cRes.ResType != 106)
                                    {
                                        this.AddRowToTask(aTask, cRes, m_Rvariablewr);
                                    }
                                }
                            }
                            //分摊费用外分给全部资源
                            if (res.Count > 0)
                            {
                                // BondType 1 to 3 prices these from the shared base dept; any
                                // other BondType takes percentages of this task's own rows.
                                if (aTask.BondType > 0 && aTask.BondType < 4)
                                {
                                    this.CalculateShareResources(res, aTask.AppType, aTask);
                                }
                                else
                                {
                                    this.CalculatePercentResources(aTask, res);
                                }
                                //
                                foreach (cReTask cRes in res)
                                {
                                    if (this.rowVariables != null)
                                    {
                                        // Find returns the first row with the resource's CodeID; a
                                        // resource without a row is skipped.
                                        m_Rvariablewr = this.rowVariables.Find(x => x != null && x.Code == cRes.CodeID);
                                        if (m_Rvariablewr != null)
                                        {
                                            // Unit-price rows from CalculateShareResources are
                                            // re-checked with CalculateRow in test mode, which
                                            // keeps their fees and only adds labour days; their
                                            // amount is stored as the FA_ value.
                                            if (m_Rvariablewr.IsUnitPrice)
                                            {
                                                m_Rvariablewr.ResourceID = cRes.RscID;
                                                if (!this.CalculateRow(m_Rvariablewr, Balance, true))
                                                {
                                                    continue;
                                                }
                                                aTask.SetFareFileCost("FA_" + cRes.CodeID, "", m_Rvariablewr.Amount, true);
                                            }
                                            //修正资源
                                            this.AddRowToTask(aTask, cRes, m_Rvariablewr);

                                            //设置子目费用
                                            aTask.SetFareFileCost("FM_" + cRes.CodeID, "", Math.Round(m_Rvariablewr.MarketFee, 2, MidpointRounding.AwayFromZero), true);
                                            aTask.SetFareFileCost("FR_" + cRes.CodeID, "", Math.Round(m_Rvariablewr.QuotaFee, 2, MidpointRounding.AwayFromZero), true);
                                            aTask.SetFareFileCost("FD_" + cRes.CodeID, "", Math.Round(m_Rvariablewr.StdFee, 2, MidpointRounding.AwayFromZero), true);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            aTask.OtherFee = dinc1;
                        }
                        //不计入预算子目
                        if (!(Balance || CancSon))
                        {
                            // Outside balance and nested runs each fee is rounded to 2 decimals.
                            aTask.ExtraFee1 = Math.Round(aTask.ExtraFee1, 2, MidpointRounding.AwayFromZero);
                            aTask.ExtraFee2 = Math.Round(aTask.ExtraFee2, 2, MidpointRounding.AwayFromZero);
                            aTask.LabourFee = Math.Round(aTask.LabourFee, 2, MidpointRounding.AwayFromZero);
                            aTask.MaterialFee = Math.Round(aTask.MaterialFee, 2, MidpointRounding.AwayFromZero);
                            aTask.MachineFee = Math.Round(aTask.MachineFee, 2, MidpointRounding.AwayFromZero);
                            aTask.QuotaLabourFee = Math.Round(aTask.QuotaLabourFee, 2, MidpointRounding.AwayFromZero);
                            aTask.QuotaMaterialFee = Math.Round(aTask.QuotaMaterialFee, 2, MidpointRounding.AwayFromZero);
                            aTask.QuotaMachineFee = Math.Round(aTask.QuotaMachineFee, 2, MidpointRounding.AwayFromZero);
                            aTask.MainMaterialFee = Math.Round(aTask.MainMaterialFee, 2, MidpointRounding.AwayFromZero);
                            aTask.StdLabourFee = Math.Round(aTask.StdLabourFee, 2, MidpointRounding.AwayFromZero);
                            aTask.StdMaterialFee = Math.Round(aTask.StdMaterialFee, 2, MidpointRounding.AwayFromZero);
                            aTask.StdMachineFee = Math.Round(aTask.StdMachineFee, 2, MidpointRounding.AwayFromZero);
                            aTask.StdMainMaterialFee = Math.Round(aTask.StdMainMaterialFee, 2, MidpointRounding.AwayFromZero);
                            aTask.EquipmentFee = Math.Round(aTask.EquipmentFee, 2, MidpointRounding.AwayFromZero);
                            aTask.OtherFee = Math.Round(aTask.OtherFee, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                    //按系数调整
                    if (!(CancSon || aTask.IfTotalMeasures(false)))
                    {
                        // CalculateRate scales labour, material, machine and other fees and the
                        // labour amount; equipment and main material are only rounded. Rate 1.1
                        // turns labour 100 into 110.
                        if (aTask.CalculateRate != 1 && aTask.fResources != null)
                        {
                            aTask.LabourFee = Math.Round(aTask.LabourFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.MaterialFee = Math.Round(aTask.MaterialFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.MachineFee = Math.Round(aTask.MachineFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.OtherFee = Math.Round(aTask.OtherFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.QuotaLabourFee = Math.Round(aTask.QuotaLabourFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.QuotaMaterialFee = Math.Round(aTask.QuotaMaterialFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.QuotaMachineFee = Math.Round(aTask.QuotaMachineFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.LabourAmount = Math.Round(aTask.LabourAmount * aTask.CalculateRate, 4, MidpointRounding.AwayFromZero);
                            aTask.StdLabourFee = Math.Round(aTask.StdLabourFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.StdMaterialFee = Math.Round(aTask.StdMaterialFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.StdMachineFee = Math.Round(aTask.StdMachineFee * aTask.CalculateRate, 2, MidpointRounding.AwayFromZero);
                            aTask.StdEquipmentFee = Math.Round(aTask.StdEquipmentFee, 2, MidpointRounding.AwayFromZero);
                            aTask.EquipmentFee = Math.Round(aTask.EquipmentFee, 2, MidpointRounding.AwayFromZero);
                            aTask.StdMainMaterialFee = Math.Round(aTask.StdMainMaterialFee, 2, MidpointRounding.AwayFromZero);
                            aTask.MainMaterialFee = Math.Round(aTask.MainMaterialFee, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                }
                // Sapplication marks the task as calculated once CalState has reached 6.
                aTask.Sapplication = aTask.CalState >= 6;
                //刷新子目费用
                ico = 0;
                // The fare step runs outside balance and nested runs when the task has no fare
                // values, is still flagged or has CalState above 6; it sets the total and clears
                // the flag.
                if (!(CancSon || Balance))
                {
                    if (aTask.fFareValue == null)
                    {
                        ico = 1;
                    }
                    if (aTask.NMoney9 > 0)
                    {
                        ico = 1;
                    }
                    if (aTask.CalState > 6)
                    {
                        ico = aTask.CalState;
                    }
                    if (ico > 0)
                    {
                        this.CalculateTaskFare(aTask);
                        aTask.ExpProFare = Math.Round(aTask.UnitFare * aTask.Variable, 2, MidpointRounding.AwayFromZero);
                        aTask.NMoney9 = 0;
                    }
                }
                if (eObj != null && aTask.CompareMoneyOfSchedule(eObj))
                {
                    aTask.CalState = 6;
                    aTask.BTaterCal = true;
                }
                // CalState above 6 is reduced to 6 before returning.
                if (aTask.CalState > 6)
                {
                    aTask.CalState = 6;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception shows a message and gives false; fees already written stay on the
                // task.
                MessageBox.Show("计算消耗量子目时发生错误。\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally 
            {
                res = null;
                _res = null;
                m_Task = null;
            }
        }


        /// <summary>
        /// 计算一行
        /// </summary>
        /// <param name="row"></param>
        /// <param name="Balance"></param>
        /// <param name="btest"></param>
        /// <returns></returns>
        private bool CalculateRow(RowVariable row, bool Balance, bool btest)
        {
            cResource m_Resource;
            try
            {
                //获得资源
                m_Resource = this.NowFloor.GetResource(row.ResourceID);
                if (m_Resource == null)
                {
                    return false;
                }
                //
                int idoitpro = this.NowFloor.GetUnitType(35);
                //
                if (!btest)
                {
                    // Quota fee is amount × ResWTRate. Market fee is amount × ResRate, left
                    // unrounded when the decimals exceed 4. Standard fee equals the market fee
                    // when the two rates match. Amount 0.123456 at rate 100 with 2 decimals gives
                    // 12.35.
                    row.QuotaFee = Math.Round(row.Amount * m_Resource.ResWTRate, idoitpro, MidpointRounding.AwayFromZero);
                    if (this.NowFloor.GetUnitType(35) > 4)
                    {
                        row.MarketFee = row.Amount * m_Resource.ResRate;
                    }
                    else
                    {
                        row.MarketFee = Math.Round(row.Amount * m_Resource.ResRate, idoitpro, MidpointRounding.AwayFromZero);
                    }
                    if (m_Resource.ResSTRate == m_Resource.ResRate)
                    {
                        row.StdFee = row.MarketFee;
                    }
                    else
                    {
                        row.StdFee = Math.Round(row.Amount * m_Resource.ResSTRate, idoitpro, MidpointRounding.AwayFromZero);
                    }

                }
                // Labour-day resources, unit 工日 compared ignoring case and AppType 0, add their
                // amount to the task's LabourAmount, also in test mode.
                if (string.Compare(m_Resource.Unit, "工日", true) == 0 && m_Resource.AppType == 0)
                {
                    cTask eItem = row.Task;
                    eItem.LabourAmount = eItem.LabourAmount + row.Amount;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 将一行结果累加到子目
        /// </summary>
        private void AddRowToTask(cTask aTask, cReTask cRes, RowVariable row)
        {
            // Routes a row's fees into the task by resource AppType: 10 into OtherFee, 0 into
            // labour, 2 into machine, 3 into main material (market and standard only), 200 and
            // above nowhere, IsAFL resources into equipment, the rest into material. Each part is
            // rounded to 5 decimals before it is added; an unknown resource adds nothing.
            cResource aRes = this.NowFloor.GetResource(cRes.RscID);
            if (aRes != null)
            {
                switch (aRes.AppType)
                {
                    case 10:
                        aTask.OtherFee = aTask.OtherFee + Math.Round(row.MarketFee, 5);
                        break;
                    case 0:
                        aTask.LabourFee = aTask.LabourFee + Math.Round(row.MarketFee, 5);
                        aTask.QuotaLabourFee = aTask.QuotaLabourFee + Math.Round(row.QuotaFee, 5);
                        aTask.StdLabourFee = aTask.StdLabourFee + Math.Round(row.StdFee, 5);
                        break;
                    case 2:
                        aTask.QuotaMachineFee = aTask.QuotaMachineFee + Math.Round(row.QuotaFee, 5);
                        aTask.MachineFee = aTask.MachineFee + Math.Round(row.MarketFee, 5);
                        aTask.StdMachineFee = aTask.StdMachineFee + Math.Round(row.StdFee, 5);
                        break;
                    case 3:
                        aTask.MainMaterialFee = aTask.MainMaterialFee + Math.Round(row.MarketFee, 5);
                        aTask.StdMainMaterialFee = aTask.StdMainMaterialFee + Math.Round(row.StdFee, 5);
                        break;
                    default:
                        if (aRes.AppType >= 200)
                        {
                            break;
                        }
                        if (aRes.IsAFL())
                        {
                            aTask.EquipmentFee = aTask.EquipmentFee + Math.Round(row.MarketFee, 5);
                            aTask.StdEquipmentFee = aTask.StdEquipmentFee + Math.Round(row.StdFee, 5);
                        }
                        else
                        {
                            aTask.MaterialFee = aTask.MaterialFee + Math.Round(row.MarketFee, 5);
                            aTask.QuotaMaterialFee = aTask.QuotaMaterialFee + Math.Round(row.QuotaFee, 5);
                            aTask.StdMaterialFee = aTask.StdMaterialFee + Math.Round(row.StdFee, 5);
                        }
                        break;
                }
            }        
        }

        /// <summary>
        /// 按共享基数计算资源
        /// </summary>
        private bool CalculateShareResources(List<cReTask> list_1, int int_0, cTask cTask_0)
        {
            double dpro;
            double ddeprice;
            string sFn;
            string sDeFn;
            try
            {
                dpro = 0;
                ddeprice = 0;
                sFn = "";
                sDeFn = "";
                // Returns false without rows when there is no floor, variable calculator or shared
                // base dept.
                if (this.NowFloor == null)
                {
                    return false;
                }
                if (this.gCalculateVariable == null)
                {
                    return false;
                }
                if (this.NowFloor.gDaseDept == null)
                {
                    return false;
                }
                // AppType 149 works only with a base dept coded JxDept, and any other AppType only
                // with a base dept coded otherwise (case ignored).
                if (int_0 == 149)
                {
                    if (string.Compare(this.NowFloor.gDaseDept.Code, "JxDept", true) != 0)
                    {
                        return false;
                    }
                }
                else if (string.Compare(this.NowFloor.gDaseDept.Code, "JxDept", true) == 0)
                {
                    return false;
                }
                cDept dept = this.NowFloor.gDaseDept;
                cResource resource = null;
                // Single mode and fare results are turned off on the variable calculator before
                // the base is read; fare results are off again on exit.
                this.gCalculateVariable.m_Single = false;
                this.gCalculateVariable.AllowFareResult = false;
                GroupFare groupFare = null;
                RowVariable rvariable = null;
                foreach (cReTask current in list_1)
                {
                    ddeprice = 0;
                    dpro = 0;
                    // ResType below 100 reads two variables of the base dept over the whole range:
                    // a quota one into ddeprice and a market one into dpro; type 19 uses one name
                    // for both.
                    if (current.ResType < 100)
                    {
                        switch (current.ResType)
                        {
                            case 11:
                            case 12:
                                sDeFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "DECLF");
                                sFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "CLF");
                                break;
                            case 13:
                                sDeFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "DERCJ");
                                sFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "RCJ");
                                break;
                            case 14:
                                sDeFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "DEJXF");
                                sFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "JXF");
                                break;
                            case 15:
                                sDeFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "DERGF");
                                sFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "RGF");
                                break;
                            case 16:
                                sDeFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "DECJF");
                                sFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "CJF");
                                break;
                            case 17:
                                sDeFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "DERCF");
                                sFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "RCF");
                                break;
                            case 18:
                                sDeFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "DERJF");
                                sFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "RJF");
                                break;
                            case 19:
                                sDeFn = this.gCalculateVariable.GetObjVarResult(dept, "All", "ZHGR");
                                sFn = sDeFn;
                                break;
                        }
                        dpro = CTools.GetDouble(sFn);
                        ddeprice = CTools.GetDouble(sDeFn);
                    }
                    else
                    {
                        // ResType 100 and above read the grouped labour and machine sums, built
                        // once per call from the base dept's tasks.
                        if (groupFare == null)
                        {
                            groupFare = this.GetGroupFare();
                        }
                        if (groupFare != null)
                        {
                            switch (current.ResType)
                            {
                                case 111:
                                    ddeprice = groupFare.QuotaLabourFee;
                                    dpro = groupFare.LabourFee;
                                    break;
                                case 112:
                                    ddeprice = groupFare.QuotaMachineFeeA;
                                    dpro = groupFare.MachineFeeA;
                                    break;
                                case 113:
                                    ddeprice = groupFare.QuotaMachineFeeB;
                                    dpro = groupFare.MachineFeeB;
                                    break;
                            }
                        }
                    }
                    double par = current.Measurement;
                    rvariable = new RowVariable();
                    rvariable.Code = current.CodeID;
                    // Market fee is base × Measurement × ResRate ÷ 100: base 2000, measurement 1
                    // and rate 5 give 100.
                    rvariable.MarketFee = dpro * par * current.ResRate / 100;
                    rvariable.QuotaFee = ddeprice * par * current.ResRate / 100;
                    resource = this.NowFloor.GetResource(current.ResourceCode);
                    if (resource != null)
                    {
                        // A resource with a nonzero ResWTCost and a real unit, not 元, % or ％, is
                        // priced by quantity: the quota fee uses Basis in place of ResRate, the
                        // amount is that fee ÷ ResWTCost at 3 decimals, and the row is marked
                        // IsUnitPrice. Base 2000, basis 3 and cost 25 give fee 60 and amount 2.4.
                        if (resource.ResWTCost != 0 && string.Compare(resource.Unit, "元") != 0 && string.Compare(resource.Unit, "%") != 0 && string.Compare(resource.Unit, "％") != 0)
                        {
                            rvariable.QuotaFee = ddeprice * current.Measurement * current.Basis / 100;
                            rvariable.Amount = Math.Round(rvariable.QuotaFee / resource.ResWTCost, 3, MidpointRounding.AwayFromZero);
                            rvariable.IsUnitPrice = true;
                        }
                    }
                    else
                    {
                        // Without a resource record the amount is the rate itself.
                        rvariable.Amount = current.ResRate;
                    }
                    rvariable.StdFee = 0;
                    // Rows are appended, so CalculateTaskResu's Find picks the first row with a
                    // given code.
                    this.rowVariables.Add(rvariable);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (this.gCalculateVariable != null)
                {
                    this.gCalculateVariable.AllowFareResult = false;
                }
            }
        }

        /// <summary>
        /// 按百分比计算资源
        /// </summary>
        private void CalculatePercentResources(cTask aTask, List<cReTask> list_1)
        {
            RowVariable rvariable = null;
            try
            {
                if (this.NowFloor == null)
                {
                    return;
                }
                // Returns at once for the 定额库 key, leaving the rows as they are.
                if (this.NowFloor.OwnerValidProjKey == ProjKeyType.定额库)
                {
                    return;
                }
                // Four buckets per fee kind: 0 labour, 1 material and other, 2 machine, and 3 the
                // summed rates of labour resources that IsSendToSource does not accept, on the
                // quota side only.
                double[] quotaSums = new double[4];
                double[] marketSums = new double[4];
                double[] stdSums = new double[4];
                double dquota = 0;
                double dmarket = 0;
                double dstd = 0;
                double dmarketItem = 0;
                double dquotaItem = 0;
                double dstdItem = 0;
                int i;
                int resType;
                foreach (cReTask rtask in list_1)
                {
                    // The row's old values are zeroed first, so a percentage resource does not
                    // count itself in its own base.
                    rtask.ResetFact();
                    rvariable = this.rowVariables.Find(x => x != null && x.Code == rtask.CodeID);
                    if (rvariable != null)
                    {
                        rvariable.Amount = 0;
                        rvariable.MarketFee = 0;
                        rvariable.QuotaFee = 0;
                        rvariable.StdFee = 0;
                    }
                    // Buckets are rebuilt for each percentage resource, so a row recomputed
                    // earlier in this loop feeds the bases of later ones.
                    for (i = 0; i < 4; i++)
                    {
                        quotaSums[i] = 0;
                        marketSums[i] = 0;
                        stdSums[i] = 0;
                    }
                    if (aTask.fResources != null)
                    {
                        foreach (cReTask crtask in aTask.fResources)
                        {
                            if (crtask.AppType < 5)
                            {
                                crtask.AppResource = this.NowFloor.RenewResouce(crtask.RscID, false);
                                // Only resources with AppType up to 9, other than 3, 4, 5 and
                                // IsAFL ones, enter the base, and nested quotas (ResType 20 and
                                // up) need a ResourceCode. Each sum is rounded to 3 decimals.
                                if (crtask.AppResource != null && !crtask.AppResource.IsAFL()
                                    && crtask.AppResource.AppType != 3 && crtask.AppResource.AppType != 4 && crtask.AppResource.AppType != 5)
                                {
                                    if (crtask.AppResource.AppType <= 9)
                                    {
                                        if (crtask.ResType < 20 || !string.IsNullOrEmpty(crtask.ResourceCode))
                                        {
                                            dmarketItem = 0;
                                            dquotaItem = 0;
                                            dstdItem = 0;
                                            if (this.rowVariables != null)
                                            {
                                                RowVariable item = this.rowVariables.Find(x => x.Code == crtask.CodeID);
                                                if (item != null)
                                                {
                                                    dmarketItem = item.MarketFee;
                                                    dquotaItem = item.QuotaFee;
                                                    dstdItem = item.StdFee;
                                                }
                                            }
                                            switch (crtask.AppResource.AppType)
                                            {
                                                case 0:
                                                    quotaSums[0] = Math.Round(quotaSums[0] + dquotaItem, 3);
                                                    marketSums[0] = Math.Round(marketSums[0] + dmarketItem, 3);
                                                    stdSums[0] = Math.Round(stdSums[0] + dstdItem, 3);
                                                    if (!crtask.AppResource.IsSendToSource(true))
                                                    {
                                                        quotaSums[3] = quotaSums[3] + crtask.ResRate;
                                                    }
                                                    break;
                                                case 2:
                                                    quotaSums[2] = Math.Round(quotaSums[2] + dquotaItem, 3);
                                                    marketSums[2] = Math.Round(marketSums[2] + dmarketItem, 3);
                                                    stdSums[2] = Math.Round(stdSums[2] + dstdItem, 3);
                                                    break;
                                                default:
                                                    quotaSums[1] = Math.Round(quotaSums[1] + dquotaItem, 3);
                                                    marketSums[1] = Math.Round(marketSums[1] + dmarketItem, 3);
                                                    stdSums[1] = Math.Round(stdSums[1] + dstdItem, 3);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    resType = rtask.ResType;
                    // ResType 21 to 29 maps down by 10 and, like projects with markup 11, takes
                    // standard sums in place of market sums for buckets 1 to 3.
                    if (rtask.ResType > 20 && rtask.ResType < 30)
                    {
                        resType = rtask.ResType - 10;
                        marketSums[1] = stdSums[1];
                        marketSums[2] = stdSums[2];
                        marketSums[3] = stdSums[3];
                    }
                    else if (this.NowFloor.gProjMarkup == 11)
                    {
                        marketSums[1] = stdSums[1];
                        marketSums[2] = stdSums[2];
                        marketSums[3] = stdSums[3];
                    }
                    // Each type picks its base: 11 and 12 material, 13 labour, material and
                    // machine, 14 machine, 15 labour, 16 material and machine, 17 material and
                    // labour, 18 labour and machine, 19 the labour rate sum for all three fees.
                    // Labour 200, material 500, machine 300 and rate 3 on type 13 give 30.
                    switch (resType)
                    {
                        case 11:
                        case 12:
                            dquota = quotaSums[1] * rtask.ResRate * 0.01;
                            dmarket = marketSums[1] * rtask.ResRate * 0.01;
                            dstd = stdSums[1] * rtask.ResRate * 0.01;
                            break;
                        case 13:
                            dquota = (quotaSums[0] + quotaSums[1] + quotaSums[2]) * rtask.ResRate * 0.01;
                            dmarket = (marketSums[0] + marketSums[1] + marketSums[2]) * rtask.ResRate * 0.01;
                            dstd = (stdSums[0] + stdSums[1] + stdSums[2]) * rtask.ResRate * 0.01;
                            break;
                        case 14:
                            dquota = quotaSums[2] * rtask.ResRate * 0.01;
                            dmarket = marketSums[2] * rtask.ResRate * 0.01;
                            dstd = stdSums[2] * rtask.ResRate * 0.01;
                            break;
                        case 15:
                            dquota = quotaSums[0] * rtask.ResRate * 0.01;
                            dmarket = marketSums[0] * rtask.ResRate * 0.01;
                            dstd = stdSums[0] * rtask.ResRate * 0.01;
                            break;
                        case 16:
                            dquota = (quotaSums[1] + quotaSums[2]) * rtask.ResRate * 0.01;
                            dmarket = (marketSums[1] + marketSums[2]) * rtask.ResRate * 0.01;
                            dstd = (stdSums[1] + stdSums[2]) * rtask.ResRate * 0.01;
                            break;
                        case 17:
                            dquota = (quotaSums[1] + quotaSums[0]) * rtask.ResRate * 0.01;
                            dmarket = (marketSums[1] + marketSums[0]) * rtask.ResRate * 0.01;
                            dstd = (stdSums[1] + stdSums[0]) * rtask.ResRate * 0.01;
                            break;
                        case 18:
                            dquota = (quotaSums[0] + quotaSums[2]) * rtask.ResRate * 0.01;
                            dmarket = (marketSums[0] + marketSums[2]) * rtask.ResRate * 0.01;
                            dstd = (stdSums[0] + stdSums[2]) * rtask.ResRate * 0.01;
                            break;
                        case 19:
                            dquota = quotaSums[3] * rtask.ResRate * 0.01;
                            dmarket = quotaSums[3] * rtask.ResRate * 0.01;
                            dstd = quotaSums[3] * rtask.ResRate * 0.01;
                            break;
                    }
                    // A missing row is created, so each percentage resource ends with a row whose
                    // amount is its rate and whose fees are rounded to 2 decimals.
                    rvariable = this.rowVariables.Find(x => x != null && x.Code == rtask.CodeID);
                    if (rvariable == null)
                    {
                        rvariable = new RowVariable();
                        rvariable.Code = rtask.CodeID;
                        this.rowVariables.Add(rvariable);
                    }
                    rvariable.Amount = rtask.ResRate;
                    rvariable.MarketFee = Math.Round(dmarket, 2, MidpointRounding.AwayFromZero);
                    rvariable.QuotaFee = Math.Round(dquota, 2, MidpointRounding.AwayFromZero);
                    rvariable.StdFee = Math.Round(dstd, 2, MidpointRounding.AwayFromZero);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally 
            {
                rvariable = null;
            }
        }

        /// <summary>
        /// 计算子目的取费
        /// </summary>
        /// <param name="aTask"></param>
        public void CalculateTaskFare(cJkBasicObject.cTask aTask)
        {
            try
            {
                if (aTask == null) { return; }
                // Tasks with ProgramCode 2 keep their fare values.
                if (aTask.ProgramCode == 2) { return; }
                // Without a fare table UnitFare is the sum of labour, machine, material and other
                // fees, and StdUnitFare the standard sum with the same other fee; the total is not
                // updated on this path.
                if (this.NowFloor.CheckTerm() == null)
                {
                    aTask.UnitFare = aTask.LabourFee + aTask.MachineFee + aTask.MaterialFee + aTask.OtherFee;
                    aTask.StdUnitFare = aTask.StdLabourFee + aTask.StdMachineFee + aTask.StdMaterialFee + aTask.OtherFee;
                    return;
                }
                aTask.CalLableDel(null, "");
                aTask.UnitFare = 0;
                aTask.Sapplication = true;
                if (this.NowFloor.CheckTerm() != null)
                {
                    double dpro;
                    dpro = aTask.Variable;
                    // Quantity is set to 1 so the table writes per-unit values into UnitFare; it
                    // is restored afterwards.
                    aTask.Variable = 1;
                    this.NowFloor.CheckTerm().ClearState();
                    this.CalculateQFTab(this.NowFloor.CheckTerm(), "a", aTask);
                    aTask.Variable = dpro;
                }
                //
                if (aTask.Variable != 0 && !this.OnlyTest)
                {
                    // Changes are passed on only for tasks with a quantity and outside test runs.
                    this.NowFloor.UpdateDeptFareChange(aTask, 0, true);
                }
                // Total is quantity × UnitFare at 2 decimals: quantity 4 and unit fare 12.5 give
                // 50.
                aTask.ExpProFare = Math.Round(aTask.Variable * aTask.UnitFare, 2);
                aTask.CalState = 6;
            }
            catch (Exception ex)
            {
                MessageBox.Show("子目取费时发生错误。\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // After the message the exception still goes up to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// 按共享节点计算节点费用
        /// </summary>
        /// <param name="cDept_1"></param>
        private void CalculateDeptBondFare(cDept cDept_1)
        {
            try
            {
                if (cDept_1 == null) { return; }
                if (this.NowFloor == null) { return; }
                if (this.gCalculateVariable == null) { return; }
                // The base node label comes from FactDeptCode and LinkLevel; a node without one
                // gets no shared fee.
                cDept_1.SuperiorLable = this.NowFloor.GetCsParent(cDept_1.FactDeptCode, cDept_1.LinkLevel);
                if (string.IsNullOrEmpty(cDept_1.SuperiorLable)) { return; }
                //同一基数直接使用上次结果
                if (this.lastBaseDept != null)
                {
                    // A node with the same base label and expression as the last one reuses that
                    // base: OtherFee is base × CalculateRate %, so base 50000 at rate 2.5 gives
                    // 1250.
                    if (this.lastBaseDept.SuperiorLable == cDept_1.SuperiorLable
                        && this.lastBaseDept.AmountExpression == cDept_1.AmountExpression)
                    {
                        cDept_1.OtherFee = Math.Round(this.lastBaseDept.OtherFee * cDept_1.CalculateRate * 0.01, 2);
                        cDept_1.UnitFare = cDept_1.OtherFee;
                        return;
                    }
                }
                string sFn;
                int ncode;
                string confont;
                cDept nDept = this.NowFloor.GetDeptUnitCode(cDept_1.SuperiorLable);
                if (nDept == null) { return; }
                // Without a TermID the label becomes the base node's FactDeptCode.
                if (string.IsNullOrEmpty(this.NowFloor.TermID))
                {
                    cDept_1.SuperiorLable = nDept.FactDeptCode;
                }
                sFn = "";
                double dpro;
                string sMark = "";
                int Grouppro = 0;
                double[] gbasis = new double[3];
                // GetDeData supplies the range formula; without one nothing is computed.
                cDept_1.GetDeData(ref sFn, ref Grouppro, ref gbasis[0], ref gbasis[1], ref gbasis[2], ref sMark);
                if (string.IsNullOrEmpty(sFn)) { return; }
                // The range code is built in mode 1 after version 1207002 and in mode 0 before.
                ncode = this.NowFloor.GetVersion() > 1207002 ? 1 : 0;
                confont = this.NowFloor.GetNormativeRangeCode(sFn, ncode);
                this.gCalculateVariable.RenewProperty();
                dpro = this.gCalculateVariable.GetBlendFare(nDept, confont);
                // A zero base leaves OtherFee and UnitFare as they were.
                if (dpro != 0)
                {
                    cDept_1.OtherFee = Math.Round(dpro * cDept_1.CalculateRate * 0.01, 2);
                    cDept_1.UnitFare = cDept_1.OtherFee;
                }
                // The base is cached even when it is 0, so a following node with the same key gets
                // OtherFee and UnitFare of 0.
                this.lastBaseDept = new cDept();
                this.lastBaseDept.OtherFee = dpro;
                this.lastBaseDept.SuperiorLable = cDept_1.SuperiorLable;
                this.lastBaseDept.AmountExpression = cDept_1.AmountExpression;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 按共享基数计算子目
        /// </summary>
        /// <param name="cTask_0"></param>
        /// <returns></returns>
        private bool CalculateBondTaskQl(cTask cTask_0)
        {
            double dpro = 0;
            double dpro1 = 0;
            try
            {
                if (this.NowFloor == null) { return false; }
                if (this.gCalculateVariable == null) { return false; }
                string sFn = "";
                string confont = "";
                double[] gbasis;
                int i;
                double dfare, dbase;
                double dtotal;
                string sMark = "";
                int Grouppro = 0;
                gbasis = new double[3];
                // Needs the shared base dept; without it both bases stay 0 and the task's fees end
                // at 0.
                if (this.NowFloor.gDaseDept != null)
                {
                    cTask_0.GetDeData(ref sFn, ref Grouppro, ref gbasis[0], ref gbasis[1], ref gbasis[2], ref sMark);
                    if (string.IsNullOrEmpty(sFn))
                    {
                        return false;
                    }
                    if (this.NowFloor.gDaseDept != null)
                    {
                        if (string.IsNullOrEmpty(this.NowFloor.gDaseDept.Code))
                        {
                            // An empty base code is set to DaseDept.
                            this.NowFloor.gDaseDept.Code = "DaseDept";
                        }
                        // The variable calculator's variable, specialty and range are cleared
                        // before the base is read.
                        this.gCalculateVariable.uVariable = null;
                        this.gCalculateVariable.m_RationSpecialty = "";
                        this.gCalculateVariable.m_FareRange = "";
                        confont = this.NowFloor.GetNormativeRangeCode(sFn, 0);
                        // dpro is the quota-side base scaled by CalculateRate %.
                        dpro = this.gCalculateVariable.GetBlendFare(this.NowFloor.gDaseDept, confont);
                        if (dpro != 0)
                        {
                            dpro = Math.Round(dpro * cTask_0.CalculateRate * 0.01, 2, MidpointRounding.AwayFromZero);
                        }
                        // With unit type 37 equal to 1 the market base equals the quota base;
                        // otherwise it is read with range mode 1, dropping a leading DE when the
                        // code is longer than 3 characters.
                        if (this.NowFloor.GetUnitType(37) == 1)
                        {
                            dpro1 = dpro;
                        }
                        else
                        {
                            //重设前缀
                            confont = this.NowFloor.GetNormativeRangeCode(sFn, 1);
                            if (confont.StartsWith("DE") && confont.Length > 3)
                            {
                                confont = confont.Substring(2);
                            }
                            dpro1 = this.gCalculateVariable.GetBlendFare(this.NowFloor.gDaseDept, confont);
                            if (dpro1 != 0)
                            {
                                dpro1 = Math.Round(dpro1 * cTask_0.CalculateRate * 0.01, 2, MidpointRounding.AwayFromZero);
                            }
                        }
                        this.NowFloor.gCalculateFare.CleanObjec();
                    }
                }
                if (dpro != 0)
                {
                    // A nonzero base is stored as the F_Base value.
                    cTask_0.SetFareFileCost("F_Base", "", dpro, true);
                }
                cTask_0.OtherFee = dpro1;
                cTask_0.UnitFare = dpro1;
                cTask_0.LabourFee = 0;
                cTask_0.MaterialFee = 0;
                cTask_0.MachineFee = 0;
                cTask_0.QuotaLabourFee = 0;
                cTask_0.QuotaMaterialFee = 0;
                cTask_0.QuotaMaterialFee = 0;
                dtotal = 0;
                dfare = 0;
                dbase = 0;
                //按资源比例拆分
                if (cTask_0.fResources != null)
                {
                    // gbasis starts with the shares from GetDeData; resources with a positive rate
                    // overwrite the share of their group: labour (AppType 0), machine (2) or
                    // material (any other).
                    foreach (cReTask creRes in cTask_0.fResources)
                    {
                        if (!creRes.IsDele && creRes.AppType < 5)
                        {
                            creRes.AppResource = this.NowFloor.RenewResouce(creRes.RscID, false);
                            if (creRes.AppResource != null)
                            {
                                creRes.CalFlag = 0;
                                if (creRes.ResRate > 0)
                                {
                                    switch (creRes.AppResource.AppType)
                                    {
                                        case 0:
                                            gbasis[0] = creRes.ResRate;
                                            break;
                                        case 2:
                                            gbasis[2] = creRes.ResRate;
                                            break;
                                        default:
                                            gbasis[1] = creRes.ResRate;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
                // The market base is split by these shares, the quota base likewise, and OtherFee
                // keeps the remainder. Base 1000 with shares 30, 50 and 10 gives labour 300,
                // material 500, machine 100 and OtherFee 100.
                for (i = 0; i < 3; i++)
                {
                    dfare = Math.Round(dpro1 * gbasis[i] * 0.01, 2, MidpointRounding.AwayFromZero);
                    dbase = Math.Round(dpro * gbasis[i] * 0.01, 2, MidpointRounding.AwayFromZero);
                    switch (i)
                    {
                        case 0:
                            dtotal += dfare;
                            cTask_0.LabourFee = dfare;
                            cTask_0.QuotaLabourFee = dbase;
                            cTask_0.StdLabourFee = dfare;
                            break;
                        case 2:
                            dtotal += dfare;
                            cTask_0.MachineFee = dfare;
                            cTask_0.QuotaMachineFee = dbase;
                            cTask_0.StdMachineFee = dfare;
                            break;
                        default:
                            dtotal += dfare;
                            cTask_0.MaterialFee = dfare;
                            cTask_0.QuotaMaterialFee = dbase;
                            cTask_0.StdMaterialFee = dfare;
                            break;
                    }
                }
                cTask_0.Sapplication = true;
                cTask_0.OtherFee = dpro1 - dtotal;
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 计算工程量清单
        /// </summary>
        /// <param name="aTask"></param>
        public double CalculateTaskAmount(cTask aTask, string sValue, bool NoUnit)
        {
            try
            {
                if (aTask == null) { return 0; }
                double dpro = 0;
                //假如工程量为空使用工程量表达式计算
                if (string.IsNullOrEmpty(sValue))
                {
                    sValue = aTask.AmountExpression;
                }
                //
                if (!string.IsNullOrEmpty(sValue))
                {
                    // The expression is lower-cased, so S and s are treated alike.
                    sValue = sValue.ToLower();
                    // An expression with s is resolved from the parent by
                    // ChangeTaskAmountformParent, which sets Variable; ss is refused with a
                    // message.
                    if (sValue.IndexOf("s") >= 0)
                    {
                        if (sValue.IndexOf("ss") >= 0)
                        {
                            MessageBox.Show("工程量计算式错误，不能有多个S连续！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return 0;
                        }
                        this.NowFloor.ChangeTaskAmountformParent(aTask, sValue, 1d, true);
                        dpro = aTask.Variable;
                    }
                    else
                    {
                        // Other expressions are evaluated, and an Err result counts as 0. A
                        // positive Factor divides the result before rounding to NumberPrec: 2*3.5
                        // with Factor 2 and precision 2 gives 3.5.
                        string sResult = cJKTools.Evaluator.CalculateEval(sValue);
                        if (sResult.StartsWith("Err"))
                        {
                            dpro = 0;
                        }
                        else
                        {
                            dpro = CTools.GetDouble(sResult);
                        }
                        if (aTask.Factor > 0)
                        {
                            dpro = Math.Round(dpro / aTask.Factor, aTask.NumberPrec, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            dpro = Math.Round(dpro, aTask.NumberPrec, MidpointRounding.AwayFromZero);
                        }
                    }
                }
                else
                {
                    dpro = 0;
                }
                return dpro;
            }
            catch
            {
                // Any exception gives 0.
                return 0;
            }
        }


        /// <summary>
        /// 计算节点下的关联子目
        /// </summary>
        /// <param name="cDept_1"></param>
        private void CalculateBondTasks(cDept cDept_1)
        {
            List<cTask> bantask_0 = null;
            try
            {
                if (this.NowFloor == null)
                {
                    return;
                }
                // Nothing is done for the 项目概要表 key or for a node without tasks.
                if (this.NowFloor.OwnerValidProjKey == ProjKeyType.项目概要表)
                {
                    return;
                }
                if (cDept_1.ChildTasks == null)
                {
                    return;
                }
                //
                bantask_0 = new List<cTask>();
                foreach (cTask vtask in cDept_1.ChildTasks)
                {
                    if (vtask != null && !this.NowFloor.IllegeNode(vtask))
                    {
                        // BondFare is reset for each legal task.
                        vtask.BondFare = 0;
                        // Linked tasks are held back while ordinary tasks still flagged are
                        // computed now, since the linked ones take their base from the other
                        // tasks.
                        if (vtask.IfTotalMeasures(false))
                        {
                            vtask.SortLevel = vtask.GetLevel();
                            bantask_0.Add(vtask);
                        }
                        else if (vtask.NMoney9 > 0)
                        {
                            this.CalculateTaskResu(vtask, false, false);
                        }
                    }
                }
                //计算关联类的费
                if (bantask_0.Count > 0)
                {
                    //先小后大
                    IEnumerable<cTask> _ctpr0 = from vTask in bantask_0
                                                orderby vTask.SortLevel
                                                select vTask;
                    // Linked tasks run from the lowest SortLevel up, each only if the floor allows
                    // it.
                    foreach (cTask vtask in _ctpr0)
                    {
                        if (this.NowFloor.AllowCalculateFare(vtask))
                        {
                            this.CalCulateBondTask(vtask);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("计算关联子目发生错误。\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally 
            {
                bantask_0 = null;
            }
        }
        /// <summary>
        /// 计算共享清单及子目
        /// </summary>
        /// <param name="aTask"></param>
        public void CalCulateBondTask(cTask aTask)
        {
            try
            {
                if (aTask == null) { return; }
                if (aTask.IsDele) { return; }
                cDept aDept;
                bool brenew;
                int ncode;
                string sc;
                string typeMt = "DaseDept";
                // SuperiorLable AllNo (case ignored) opts the task out.
                if (!string.IsNullOrEmpty(aTask.SuperiorLable) && string.Compare(aTask.SuperiorLable, "AllNo", true) == 0)
                {
                    return;
                }
                // A base node found by GetBaseTasks becomes the shared base as it is.
                aDept = this.NowFloor.GetBaseTasks(aTask);
                if (aDept != null)
                {
                    this.NowFloor.gDaseDept = aDept;
                }
                else
                {
                    // Otherwise the current base is reused only when it is a DaseDept built for
                    // this task's OriginalID, with the same Ordinaria range code, the same key
                    // BondType=Basisfilename and the same level; any difference rebuilds it
                    // through GetBountList. BondType 3 with Basisfilename all gives key 3=all.
                    aTask.CsParent = this.NowFloor.GetCsParent(aTask.FactDeptCode, aTask.LinkLevel);
                    //获得汇总资源
                    brenew = false;
                    //
                    if (this.NowFloor.gDaseDept == null)
                    {
                        brenew = true;
                    }
                    else if (this.NowFloor.gDaseDept.ChildTasks == null)
                    {
                        brenew = true;
                    }
                    else if (!(string.Compare(this.NowFloor.gDaseDept.Code, typeMt, true) == 0 && string.Compare(this.NowFloor.gDaseDept.ParentCode, aTask.OriginalID) == 0))
                    {
                        brenew = true;
                    }
                    else if (string.Compare(this.NowFloor.gDaseDept.NormativeRangeCode, aTask.Ordinaria) != 0)
                    {
                        brenew = true;
                    }
                    else
                    {
                        ncode = aTask.BondType;
                        sc = ncode.ToString() + "=" + aTask.Basisfilename;
                        if (string.Compare(this.NowFloor.gDaseDept.ProfFareLableID, sc, true) != 0)
                        {
                            brenew = true;
                        }
                        else
                        {
                            brenew = !(this.NowFloor.gDaseDept.Level == aTask.GetLevel());
                        }
                    }
                    if (brenew)
                    {
                        // The rebuilt list of linked task codes is kept in SuperiorLable.
                        aTask.SuperiorLable = this.GetBountList(aTask, false, aTask.OriginalID, true);
                    }
                }
                // The task's quantity and fees are then computed from the shared base.
                this.CompileTaskLnkDept(aTask, this.NowFloor.gDaseDept);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 比较共享资源
        /// </summary>
        /// <param name="string_0"></param>
        /// <returns></returns>
        private bool RefreshBaseDeptTasks(string string_0)
        {
            cTask cTask_0;
            try
            {
                cTask_0 = null;
                // An empty list leaves the base dept unchanged and returns false.
                if (string.IsNullOrEmpty(string_0))
                {
                    return false;
                }

                bool flag = false;
                if (this.NowFloor.gDaseDept == null)
                {
                    flag = true;
                }
                else if (this.NowFloor.gDaseDept.ChildTasks == null)
                {
                    flag = true;
                }
                else
                {
                    // The base's tasks are kept when their count equals the number of codes and
                    // each code is found among their FactDeptCode values, case ignored; otherwise
                    // the list is rebuilt. For T1;T2 and base tasks T1 and T2 nothing changes.
                    string[] array = string_0.Split(';');
                    if (array.Length == this.NowFloor.gDaseDept.ChildTasks.Count)
                    {
                        for (int i = 0; i < array.Length; i++)
                        {
                            string scode = array[i];
                            if (this.NowFloor.gDaseDept.ChildTasks.Find(x => x != null && string.Compare(x.FactDeptCode, scode, true) == 0) == null)
                            {
                                flag = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        flag = true;
                    }
                }
                if (flag)
                {
                    // Rebuild: each code is looked up on the floor, live tasks are added, and the
                    // code list is stored as LinkTaskList.
                    this.NowFloor.gDaseDept.ChildTasks = new List<cTask>();
                    string[] codes = string_0.Split(';');
                    for (int j = 0; j < codes.Length; j++)
                    {
                        cTask_0 = this.NowFloor.GetTask(codes[j]);
                        if (cTask_0 != null && !cTask_0.IsDele)
                        {
                            this.NowFloor.gDaseDept.AddTask(cTask_0, true, -1);
                        }
                    }
                    this.NowFloor.gDaseDept.LinkTaskList = string_0;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获得汇总父级或子级链路
        /// </summary>
        /// <param name="IsOri">原始项或汇总表示</param>
        /// <returns></returns>
        public string GetBountList(cTask aTask, bool IsOri, string sOriID, bool IsNew)
        {
            try
            {
                int iold = aTask.GetLevel();

                if (this.NowFloor.gDaseDept == null)
                {
                    IsNew = true;
                }
                // A new base dept gets the same fields that CalCulateBondTask compares (Code
                // DaseDept, ParentCode set to OriginalID, NormativeRangeCode, ProfFareLableID,
                // Level), so the next task with the same key can reuse it.
                if (IsNew)
                {
                    this.NowFloor.gDaseDept = new cDept();
                    this.NowFloor.gDaseDept.SourceID = sOriID;
                    this.NowFloor.gDaseDept.Code = "DaseDept";
                    this.NowFloor.gDaseDept.FactDeptCode = sOriID;
                    this.NowFloor.gDaseDept.ProfFareLableID = aTask.BondType.ToString() + "=" + aTask.Basisfilename;
                    this.NowFloor.gDaseDept.AppType = 0;
                    this.NowFloor.gDaseDept.Level = iold;
                    this.NowFloor.gDaseDept.BondType = aTask.BondType;
                    this.NowFloor.gDaseDept.NormativeRangeCode = aTask.Ordinaria;
                    this.NowFloor.gDaseDept.Specialty = aTask.Specialty;
                    this.NowFloor.gDaseDept.ParentLink = aTask.ParentCode;
                    this.nowFloor.gDaseDept.ParentCode = aTask.OriginalID;
                    this.NowFloor.gDaseDept.Variable = 1;
                }

                // The list builder fills the base with linked tasks and returns their codes;
                // RefreshBaseDeptTasks then checks the base against those codes.
                string li = this.GetTaskTeList(sOriID, iold, aTask);
                this.RefreshBaseDeptTasks(li);
                return li;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 编译关系链
        /// </summary>
        private string GetTaskTeList(string string_0, int int_0, cTask cTask_0)
        {
            string result = "";
            List<cDept> _temDepts = null;
            List<cTask> mantss = null;
            try
            {
                if (cTask_0 == null)
                {
                    return "";
                }
                // scode is the task's LinkLevel; only tasks on a lower link level qualify unless
                // it is 0 or less.
                int scode = cTask_0.LinkLevel;
                // string_0 names the node whose tasks are searched; a missing or deleted node
                // gives an empty list.
                cDept cDept_1 = this.NowFloor.GetDeptUnitCode(string_0);
                if (cDept_1 == null)
                {
                    return "";
                }
                if (cDept_1.IsDele)
                {
                    return "";
                }
                if (this.NowFloor.gDaseDept == null)
                {
                    this.NowFloor.gDaseDept = new cDept();
                    this.NowFloor.gDaseDept.Variable = 1;
                }
                // The base's task list restarts empty and it holds no child nodes.
                this.NowFloor.gDaseDept.ChildTasks = new List<cTask>();
                this.NowFloor.gDaseDept.ChildDepts = null;
                string[] _tf = null;
                string[] _ts = null;
                string sot = "";
                string[] springvam = null;
                // BidType, split on ;, lists the only FactDeptCodes allowed.
                if (!string.IsNullOrEmpty(cTask_0.BidType))
                {
                    springvam = cTask_0.BidType.Split(';');
                }
                // Basisfilename splits on ;: part 0 is a comma list that sets the matching rule
                // and part 1 a comma list of task codes to exclude; further parts are ignored.
                if (!string.IsNullOrEmpty(cTask_0.Basisfilename))
                {
                    string[] springfore = cTask_0.Basisfilename.Split(';');
                    for (int mdom = 0; mdom < springfore.Length; mdom++)
                    {
                        switch (mdom)
                        {
                            case 0:
                                sot = springfore[0].Trim();
                                if (!string.IsNullOrEmpty(sot))
                                {
                                    _tf = sot.Split(',');
                                }
                                break;
                            case 1:
                                if (!string.IsNullOrEmpty(springfore[1]))
                                {
                                    _ts = springfore[1].Split(',');
                                }
                                break;
                        }
                    }
                }
                bool _dup = false;
                // Candidates are the node's own tasks or, when it has none, live tasks whose
                // parent is one of the GetTemDepts nodes with AppType below 70.
                if (cDept_1.GetTaskCount(null, false) > 0)
                {
                    mantss = cDept_1.ChildTasks;
                }
                else
                {
                    if (this.NowFloor.fTasks == null)
                    {
                        return "";
                    }
                    _temDepts = this.NowFloor.GetTemDepts(cDept_1);
                    mantss = (from p in this.NowFloor.fTasks.Values
                              join q in _temDepts on p.ParentCode equals q.FactDeptCode
                              where !p.IsDele && q.AppType < 70
                              select p).ToList();
                }
                if (mantss == null)
                {
                    return "";
                }
                foreach (cTask scane in mantss)
                {
                    // Deleted tasks, the task itself, tasks without a Code and AppType 211 to 219
                    // are never candidates.
                    if (!scane.IsDele && scane.FactDeptCode != cTask_0.FactDeptCode
                        && !string.IsNullOrEmpty(scane.Code))
                    {
                        if (scane.AppType <= 210 || scane.AppType >= 220)
                        {
                            if (scane.LinkLevel < scode || scode <= 0)
                            {
                                if (springvam != null)
                                {
                                    _dup = false;
                                    for (int dIndex = 0; dIndex < springvam.Length; dIndex++)
                                    {
                                        if (springvam[dIndex] == scane.FactDeptCode)
                                        {
                                            _dup = true;
                                            break;
                                        }
                                    }
                                    if (!_dup)
                                    {
                                        continue;
                                    }
                                }
                                // From version 1207000 a BondType 2 task drops candidates on link
                                // level 1.
                                if (this.NowFloor.GetVersion() < 1207000 || cTask_0.BondType != 2 || scane.LinkLevel != 1)
                                {
                                    //排除项
                                    if (_ts != null)
                                    {
                                        // A candidate whose Code is in the exclusion list (case
                                        // ignored) is skipped.
                                        _dup = true;
                                        for (int dIndex = 0; dIndex < _ts.Length; dIndex++)
                                        {
                                            if (string.Compare(_ts[dIndex], scane.Code, true) == 0)
                                            {
                                                _dup = false;
                                                break;
                                            }
                                        }
                                        if (!_dup)
                                        {
                                            continue;
                                        }
                                    }
                                    _dup = false;
                                    // BondType 4 to 19 with resources matches candidates by
                                    // resource through MatchBondResource, using the base's
                                    // BondType. Otherwise part 0 decides: empty or all takes every
                                    // candidate, any other text takes only candidates whose
                                    // Ordinaria equals the task's, case ignored.
                                    if (cTask_0.BondType > 3 && cTask_0.BondType < 20 && cTask_0.fResources != null)
                                    {
                                        _dup = this.MatchBondResource(scane, this.NowFloor.gDaseDept.BondType, "");
                                    }
                                    else
                                    {
                                        string sou = sot.ToLower();
                                        if (sou == "all")
                                        {
                                            _dup = true;
                                        }
                                        else
                                        {
                                            _dup = true;
                                            if (_tf != null)
                                            {
                                                string par = cTask_0.Ordinaria;
                                                string aOr = scane.Ordinaria;
                                                _dup = string.Compare(par, aOr, true) == 0;
                                            }
                                        }
                                    }
                                    if (_dup)
                                    {
                                        // A match is added to the base unless the node has AppType
                                        // 50 or more and quantity 0, but its code goes into the
                                        // result either way. Matches T1 and T2 give T1;T2.
                                        bool bskip = cDept_1.AppType >= 50 && cDept_1.Variable == 0;
                                        if (!bskip)
                                        {
                                            this.NowFloor.gDaseDept.AddTask(scane, true, -1);
                                        }
                                        if (string.IsNullOrEmpty(result))
                                        {
                                            result = scane.FactDeptCode;
                                        }
                                        else
                                        {
                                            result = result + ";" + scane.FactDeptCode;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                mantss = null;
                _temDepts = null;
            }
        }
        /// <summary>
        /// 计算共享子目
        /// </summary>
        /// <param name="cTask_0"></param>
        /// <param name="nDept"></param>
        private void CompileTaskLnkDept(cTask cTask_0, cDept nDept)
        {
            try
            {
                if (this.gCalculateVariable == null) { return; }
                if (cTask_0 == null) { return; }
                if (cTask_0.IsDele) { return; }
                double dpro = 0;
                // BondType above 70 is left alone.
                if (cTask_0.BondType > 70)
                {
                    return;
                }
                // BondType 4 and up takes its quantity from the base. The range is #code of the
                // last resource whose AppType equals the BondType (BondType 6 and 7 only), else
                // the range from GetBondRange; the base's amount over it becomes the quantity,
                // with Factor 1.
                if (cTask_0.BondType > 3)
                {
                    if (nDept != null)
                    {
                        string sRange = "";
                        bool bnone;
                        if (cTask_0.BondType == 7 || cTask_0.BondType == 6)
                        {
                            bnone = cTask_0.fResources == null;
                        }
                        else
                        {
                            bnone = true;
                        }
                        if (!bnone)
                        {
                            cResource aRes = null;
                            foreach (cReTask creRes in cTask_0.fResources)
                            {
                                aRes = this.NowFloor.GetResource(creRes.RscID);
                                if (aRes != null && aRes.AppType == cTask_0.BondType)
                                {
                                    sRange = "#" + aRes.Code;
                                }
                            }
                        }
                        if (string.IsNullOrEmpty(sRange))
                        {
                            sRange = this.GetBondRange(cTask_0.BondType);
                        }
                        this.gCalculateVariable.m_FareRange = sRange;
                        this.gCalculateVariable.m_FareValue = "SL";
                        dpro = this.gCalculateVariable.GetFareFormResources(nDept, null);
                        cTask_0.Factor = 1;
                    }
                    // Without a base the quantity becomes 0; it is rounded to NumberPrec.
                    cTask_0.AmountExpression = dpro.ToString();
                    cTask_0.Variable = Math.Round(dpro / cTask_0.Factor, cTask_0.NumberPrec, MidpointRounding.AwayFromZero);
                    // With a TaskIDLsh set, AfreshBond also runs on the new quantity.
                    if (!string.IsNullOrEmpty(cTask_0.TaskIDLsh))
                    {
                        //计算含量
                        this.NowFloor.AfreshBond(cTask_0);
                    }
                }
                else if (cTask_0.NMoney9 < 9)
                {
                    // BondType 3 and below get their flag raised to 9 so CalculateTaskResu runs
                    // its full resource pass.
                    cTask_0.NMoney9 = 9;
                }
                // Tasks of BondType 4 and up keep their flag, so their resource pass runs only if
                // it is already 7 or more.
                this.CalculateTaskResu(cTask_0, false, false);
            }    
            catch (Exception ex)
            {
                MessageBox.Show("关连子目计算错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 关联类型对应的汇总范围
        /// </summary>
        /// <param name="int_0"></param>
        /// <returns></returns>
        private string GetBondRange(int int_0)
        {
            // Maps BondType 4 to 11 to a range code for the base's amount; other values give an
            // empty range.
            string sleve;
            switch (int_0)
            {
                case 4:
                    sleve = "GR";
                    break;
                case 5:
                    sleve = "ZHGR";
                    break;
                case 6:
                    sleve = "PTTXL";
                    break;
                case 7:
                    sleve = "SPTXL";
                    break;
                case 8:
                    sleve = "SPPHB";
                    break;
                case 9:
                    sleve = "ALLHNT";
                    break;
                case 10:
                    sleve = "ALLPHB";
                    break;
                case 11:
                    sleve = "ALLSJHS";
                    break;
                default:
                    sleve = "";
                    break;
            }
            return sleve;
        }

        /// <summary>
        /// 判断子目是否含有关联的资源
        /// </summary>
        /// <param name="cTask_0"></param>
        /// <returns></returns>
        private bool MatchBondResource(cTask cTask_0, int int_0, string string_0)
        {
            try
            {
                // Tests the candidate's live resources; any one whose resource record cannot be
                // found makes the result false.
                if (cTask_0 == null) { return false; }
                if (cTask_0.fResources == null) { return false; }

                string sleve = "";
                // int_0 selects the range code; 0 matches by the given code or name instead.
                switch (int_0)
                {
                    case 4:
                        sleve = "GR";
                        break;
                    case 5:
                        sleve = "ZHGR";
                        break;
                    case 6: //普机台班
                        sleve = "PTTXL";
                        break;
                    case 7: //大机台班
                        sleve = "SPTXL";
                        break;
                    case 8: //特大机台班
                        sleve = "SPXL";
                        break;
                    case 9://所有消耗量
                        sleve = "ALLHNT";
                        break;
                    case 10: //所有定额款
                        sleve = "ALLPHB";
                        break;
                    case 11://所有市场价
                        sleve = "ALLSJ";
                        break;
                }
                //
                foreach (cReTask creRes in cTask_0.fResources)
                {
                    if (!creRes.IsDele)
                    {
                        creRes.AppResource = this.NowFloor.RenewResouce(creRes.RscID, false);
                        if (creRes.AppResource == null)
                        {
                            return false;
                        }
                        //或自身资源
                        if (int_0 == 0)
                        {
                            // With int_0 0 and no text nothing can match.
                            if (string.IsNullOrEmpty(string_0))
                            {
                                return false;
                            }
                            if (string.Compare(creRes.ResourceCode, string_0, true) == 0)
                            {
                                return true;
                            }
                            if (creRes.AppResource.Name.IndexOf(string_0) > 0)
                            {
                                return true;
                            }
                            continue;
                        }
                        string _forwhat = "";
                        // Otherwise the first resource CanableTast accepts for the range makes the
                        // result true.
                        if (this.NowFloor.CanableTast(creRes, sleve, ref _forwhat))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 汇总共享子目的人工机械费用
        /// </summary>
        private GroupFare GetGroupFare()
        {
            GroupFare gfee = null;
            try
            {
                // Sums the base dept's legal tasks with nonzero quantity by Category: 1 labour, 2
                // machine group A, 3 machine group B, 4 labour and group A, 5 labour and group B;
                // other categories add nothing. Each part is fee × quantity at 4 decimals.
                gfee = new GroupFare();
                if (this.NowFloor.gDaseDept == null)
                {
                    // No base or no tasks gives an all-zero result; an exception gives null, which
                    // CalculateShareResources checks.
                    return gfee;
                }
                if (this.NowFloor.gDaseDept.ChildTasks == null)
                {
                    return gfee;
                }
                double lrot;
                string skind;
                foreach (cTask cb in this.NowFloor.gDaseDept.ChildTasks)
                {
                    if (cb.Variable != 0 && !this.NowFloor.IllegeNode(cb))
                    {
                        lrot = cb.Variable;
                        skind = cb.Category;
                        switch (skind)
                        {
                            case "1":
                                gfee.QuotaLabourFee += Math.Round(cb.QuotaLabourFee * lrot, 4, MidpointRounding.AwayFromZero);
                                gfee.LabourFee += Math.Round(cb.LabourFee * lrot, 4, MidpointRounding.AwayFromZero);
                                break;
                            case "2":
                                gfee.QuotaMachineFeeA += Math.Round(cb.QuotaMachineFee * lrot, 4, MidpointRounding.AwayFromZero);
                                gfee.MachineFeeA += Math.Round(cb.MachineFee * lrot, 4, MidpointRounding.AwayFromZero);
                                break;
                            case "3":
                                gfee.QuotaMachineFeeB += Math.Round(cb.QuotaMachineFee * lrot, 4, MidpointRounding.AwayFromZero);
                                gfee.MachineFeeB += Math.Round(cb.MachineFee * lrot, 4, MidpointRounding.AwayFromZero);
                                break;
                            case "4":
                                gfee.QuotaLabourFee += Math.Round(cb.QuotaLabourFee * lrot, 4, MidpointRounding.AwayFromZero);
                                gfee.LabourFee += Math.Round(cb.LabourFee * lrot, 4, MidpointRounding.AwayFromZero);
                                gfee.QuotaMachineFeeA += Math.Round(cb.QuotaMachineFee * lrot, 4, MidpointRounding.AwayFromZero);
                                gfee.MachineFeeA += Math.Round(cb.MachineFee * lrot, 4, MidpointRounding.AwayFromZero);
                                break;
                            case "5":
                                gfee.QuotaLabourFee += Math.Round(cb.QuotaLabourFee * lrot, 4, MidpointRounding.AwayFromZero);
                                gfee.QuotaMachineFeeB += Math.Round(cb.QuotaMachineFee * lrot, 4, MidpointRounding.AwayFromZero);
                                gfee.LabourFee += Math.Round(cb.LabourFee * lrot, 4, MidpointRounding.AwayFromZero);
                                gfee.MachineFeeB += Math.Round(cb.MachineFee * lrot, 4, MidpointRounding.AwayFromZero);
                                break;
                        }
                    }
                }
                return gfee;
            }
            catch
            {
                return null;     
            }
            finally
            {
                // Clearing gfee here does not change the value already returned.
                gfee = null;
            }
        }

        /// <summary>
        /// 资源计算行
        /// </summary>
        private class RowVariable
        {
            /// <summary>
            /// Marks a row whose amount was derived from a unit cost, so CalculateTaskResu stores
            /// it as the FA_ value.
            /// </summary>
            public bool IsUnitPrice = false;
            /// <summary>
            /// The task whose LabourAmount collects labour days.
            /// </summary>
            public cTask Task = null;
            /// <summary>
            /// Matches the resource's CodeID and is the lookup key in rowVariables.
            /// </summary>
            public string Code = "";
            public string ResourceID = "";
            /// <summary>
            /// The resource quantity, or the rate for percentage rows.
            /// </summary>
            public double Amount = 0d;
            public double Basis = 0d;
            /// <summary>
            /// MarketFee, QuotaFee and StdFee are the row's market, quota and standard fees.
            /// </summary>
            public double MarketFee = 0d;
            public double QuotaFee = 0d;
            public double StdFee = 0d;
        }

        /// <summary>
        /// 共享子目的分组费用
        /// </summary>
        private class GroupFare
        {
            /// <summary>
            /// Labour feeds ResType 111, machine group A 112 and group B 113.
            /// </summary>
            public double LabourFee = 0d;
            public double MachineFeeB = 0d;
            public double MachineFeeA = 0d;
            public double QuotaLabourFee = 0d;
            public double QuotaMachineFeeA = 0d;
            public double QuotaMachineFeeB = 0d;
        }
    }
}
