/*
 * Keeps the project's child nodes in g_ProceChild, keyed by PartID. Each non-workload node is
 * mirrored as a cDept in fDepts, so adding or rebuilding a node keeps both collections in step.
 * Lock state, amount and fare totals, and completed or remaining quantities come from walking
 * g_ProceChild and comparing each node's BalanceID, type and vOrder with OpenProces and OpenPay.
 * InputTask turns an entered code into a task and passes any trailing coefficient text to
 * AdjustTask, which writes through SetRtModulus onto the task's resource links.
 */
using System;
using System.Collections.Generic;
using cJkBasicObject;
using cJKBasicDB;
using cJKBasicPart;
using cJKTools;

namespace evroLio
{
    /// <summary>
    /// 计价数据效验层（应用于报表计算）
    /// </summary>
    public partial class cValidFloor : cBasicFloor
    {
        /// <summary>
        /// 获取当前工程节点最终锁定状态
        /// </summary>
        /// <param name="uProces"></param>
        /// <param name="NoFlow"></param>
        /// <returns></returns>
        public Boolean GetProceLock(cJkProces uProces, Boolean NoFlow)
        {
            // A null node counts as unlocked, but a node with no PartID counts as locked. After
            // that the checks run in order: user lock, flow state, flow owner, and then the parent
            // node named by BalanceID.
            if (uProces == null) return false;

            if (string.IsNullOrEmpty(uProces.PartID)) return true;
            // 如果被用户锁定
            if (uProces.uLocked > 0) return true;
            //如果流程锁定
            if (uProces.gFlowState >= 100) return true;
            //如果流程状态非锁定并且
            if (uProces.gFlowUserID > 0 && !NoFlow)
            {
                // A node assigned to a flow user stays editable only when the project's current
                // lock holder has that same ID. With no project or no lock holder, the node is
                // treated as locked.
                if (NowProject == null) return true;
                if (NowProject.NowLock == null) return true;
                if (uProces.gFlowUserID != NowProject.NowLock.ID) return true;
            }
            //计算锁
            if (!string.IsNullOrEmpty(uProces.BalanceID))
            {
                // The parent is checked with NoFlow set to true. So only its own PartID, user
                // lock, flow state and further parents can lock the child, never the parent's flow
                // owner.
                cJkProces OpProce = this.GetAppProces(uProces.BalanceID, false); //当前工程
                if (OpProce != null && GetProceLock(OpProce, true)) return true;
            }
            return false;
        }

        /// <summary>
        /// 追加新的子工程节点（保持人合同、结算、预算、决算工程目录工程）得位置是当前工程目录中，如果Ｅｐｒｏｃｅ为ｎｕｌｌ并且ｅＤｅｐｔ不为空和处于当前工程中
        /// </summary>
        /// <param name="eProce">工程对象，和eDept形成二选一关系</param>
        /// <param name="eDept">部门工程对象，如果不为null更改工程为部门工程并生成一个新的部门工程</param>
        /// <returns></returns>
        public cJkProces AddProceChild(cJkProces eProce, cDept eDept)
        {
            // The dictionary is created on first use, so callers may add nodes before any node has
            // been loaded.
            if (g_ProceChild == null) g_ProceChild = new Dictionary<string, cJkProces>();
            bool IsChange = true;
            // With no node given, the department is turned into a node. IsChange false means its
            // existing cDept is not rewritten from that node, unless fDepts lacks that PartID.
            if (eProce == null)
            {
                if (eDept == null) return null;
                if (string.IsNullOrEmpty(eDept.PartID))
                {
                    // New IDs are the letter J plus the incremented counter, so with ProceIndex at
                    // 4 the department gets J5. Nodes below use the same scheme.
                    this.ProceIndex = this.ProceIndex + 1;
                    eDept.PartID = "J" + this.ProceIndex.ToString(); //创建部门工程
                }
                //eDept.Speciality 专业属性保留不用更改
                eProce = this.ChangeByDept(eDept);
                // ChangeByDept returns the existing dictionary entry when the PartID is already
                // stored, so in that case this flag lands on the stored node.
                eProce.SaveState = 8; //作部门处理标记
                IsChange = false;
            }
            //1）如果当前工程号不存在记录则添加新的，
            if (string.IsNullOrEmpty(eProce.PartID))
            {
                this.ProceIndex = this.ProceIndex + 1;
                eProce.PartID = "J" + this.ProceIndex.ToString(); //创建新的
            }
            // For a PartID not yet stored, the passed object itself becomes the entry. It takes
            // OpenPay's PartID as its BalanceID when it has none, and it is marked as changed.
            if (!g_ProceChild.ContainsKey(eProce.PartID))
            {
                if (OpenPay != null && string.IsNullOrEmpty(eProce.BalanceID))
                {
                    eProce.BalanceID = OpenPay.PartID;
                }
                eProce.vChange = true; //追加工程后默认为更改
                g_ProceChild.Add(eProce.PartID, eProce);
            }
            else
            {
                // For a PartID already stored, the stored entry is kept and its deletion flag is
                // cleared. When a different object was passed, its name, mark, type, dates, costs,
                // price weight and speciality are copied onto the stored one, so callers must use
                // the returned object.
                g_ProceChild[eProce.PartID].IsDele = false; //删除标记修改为正常
                if (g_ProceChild[eProce.PartID] != eProce)
                {
                    g_ProceChild[eProce.PartID].Name = eProce.Name;
                    g_ProceChild[eProce.PartID].gMark = eProce.gMark;
                    g_ProceChild[eProce.PartID].ChangeProceType(eProce.ProceType);
                    g_ProceChild[eProce.PartID].StartDate = eProce.StartDate;
                    g_ProceChild[eProce.PartID].FinishDate = eProce.FinishDate;
                    g_ProceChild[eProce.PartID].CostTotal = eProce.CostTotal;
                    g_ProceChild[eProce.PartID].CostAdjust = eProce.CostAdjust;
                    g_ProceChild[eProce.PartID].CostOwner = eProce.CostOwner;
                    g_ProceChild[eProce.PartID].PriceWeight = eProce.PriceWeight;
                    g_ProceChild[eProce.PartID].Speciality = eProce.Speciality;
                }
            }
            //部门工程不能进入
            if (eProce.ProceType != cProceType.Workload)
            {
                // Workload nodes get no cDept. For other types a missing cDept is always created,
                // and an existing one is refreshed from the node unless the node was itself built
                // from that department.
                if (!this.fDepts.ContainsKey(eProce.PartID)) IsChange = true;
                if (IsChange)
                {
                    //保持部门工程
                    cDept Dept = null;
                    if (this.fDepts.ContainsKey(eProce.PartID))
                    {
                        Dept = this.fDepts[eProce.PartID];
                    }
                    else
                    {
                        Dept = new cDept();
                        Dept.PartID = eProce.PartID;
                        this.fDepts.Add(Dept.PartID, Dept);
                    }
                    Dept.IsDele = false; //删除标记修改为正常
                    Dept.Name = eProce.Name;
                    Dept.Code = eProce.ShowID;
                    Dept.ProceType = eProce.ProceType;
                    Dept.Speciality = eProce.Speciality; //最后修改工程专业
                    Dept.StartDate = eProce.StartDate;
                    Dept.FinishDate = eProce.FinishDate;
                    Dept.ProjectCost = eProce.CostTotal;
                }
            }
            // Returns the stored entry, which differs from eProce when an entry with that PartID
            // already existed.
            return g_ProceChild[eProce.PartID];
        }

        /// <summary>
        /// 修改当前工程预算变更值（dValue）
        /// </summary>
        /// <param name="nProce">当前指定工程</param>
        /// <param name="nBudget">预算对象</param>
        /// <param name="dValue">变更后的数值（未计算的）</param>
        public void UpdateProceAmount(string nProce, cBudget nBudget, double dValue)
        {
            try
            {
                // A null budget is ignored without touching any change flags.
                if (nBudget == null) return;
                cBudgetTerm BudgetTerm = nBudget.GetBudget(nProce, true); //工料机预算变更
                // Rounding uses ChangeUnitDataLength decimals and falls back to two when that
                // setting is zero or negative. Midpoints round away from zero, so 1.125 with two
                // decimals gives 1.13.
                var decimalLength = nBudget.ChangeUnitDataLength <= 0 ? 2 : nBudget.ChangeUnitDataLength;
                //本次计算变量修改后金额（保留两位小数点）
                dValue = Math.Round(dValue, decimalLength, MidpointRounding.AwayFromZero);

                //如果和原有的值误差在0.0001内则判断为没有变化
                double dplanNum = RealitySchedule(nBudget, "SurplusNum", false);
                // The rounded value is snapped to the remaining quantity when close enough. The
                // tolerance is 0.01 for two decimals, 0.001 for three to five, and 0.1 for any
                // other raw setting, including zero or negative. For example, with two decimals, a
                // remaining 10.005 and an input of 10.00 differ by 0.005, so 10.005 is stored.
                switch (nBudget.ChangeUnitDataLength)
                {
                    case 2:
                        if (Math.Abs(dValue - dplanNum) < 0.01)
                        {
                            dValue = dplanNum;
                        }
                        break;
                    case 3:
                    case 4:
                    case 5:
                        if (Math.Abs(dValue - dplanNum) < 0.001)
                        {
                            dValue = dplanNum;
                        }
                        break;
                    default:
                        if (Math.Abs(dValue - dplanNum) < 0.1)
                        {
                            dValue = dplanNum;
                        }
                        break;
                }

                // Only a change of at least 0.0001 writes the amount and raises the budget's and
                // the open node's change marks. The related budget and the change form are updated
                // on every call.
                if (Math.Abs(BudgetTerm.Amount - dValue) >= 0.0001)
                {
                    BudgetTerm.Amount = dValue;
                    nBudget.IsChanged = true;
                    UpdateDeptFareChange(nBudget, 1, false); //修改当前预算变更标记
                    if (OpenProces != null)
                    {
                        OpenProces.SaveState = 8;
                    }
                }
                UpdateDeptFareChange(nBudget.RelationBudget, 2, false); //处理关联的预算
                SetChangeForm(1, 1, false); //修改预算数据
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取费用项目值
        /// </summary>
        /// <param name="vBudget"></param>
        /// <returns></returns>
        public double GetTermAmount(cBudget vBudget)
        {
            // A null budget yields zero.
            if (vBudget == null) return 0;
            if (OpenProces != null && g_ProceChild != null)
            {
                // The amount is summed over workload children only when SetgScheduleCalType
                // returns zero and the open node is a period node.
                if (SetgScheduleCalType(vBudget)==0)
                {
                    if (OpenProces.ProceType == cProceType.Period)
                    {
                        string sTermID = vBudget.TermID;
                        Boolean BoolF = false;
                        double dvalue = 0;
                        // Each workload node whose BalanceID is the open period is selected by
                        // switching vBudget.TermID to its PartID before reading Amount. The
                        // original TermID is put back afterwards. For example, two such nodes
                        // holding 3 and 4 give 7.
                        foreach (var aProce in g_ProceChild.Values)
                        {
                            if (aProce.ProceType == cProceType.Workload && aProce.BalanceID == OpenProces.PartID)
                            {
                                vBudget.TermID = aProce.PartID;
                                dvalue += vBudget.Amount;
                                BoolF = true;
                            }
                        }
                        vBudget.TermID = sTermID;
                        // If no workload node belongs to the period, the budget's own Amount under
                        // its original TermID is returned.
                        if (BoolF) return dvalue;
                    }
                }
            }
            return vBudget.Amount;
        }

        /// <summary>
        /// 获取费用项目费用
        /// </summary>
        /// <param name="vBudget"></param>
        /// <returns></returns>
        public double GetTermSumFare(cBudget vBudget)
        {
            // Uses the same period summing as GetTermAmount, but over SumFare and without the
            // schedule-type condition, so it applies to every open period node.
            if (vBudget == null) return 0;
            string sTermID = vBudget.TermID;
            if (OpenProces != null && g_ProceChild != null)
            {
                if (OpenProces.ProceType == cProceType.Period)
                {
                    Boolean BoolF = false;
                    double dvalue = 0;
                    foreach (var aProce in g_ProceChild.Values)
                    {
                        if (aProce.ProceType == cProceType.Workload && aProce.BalanceID == OpenProces.PartID)
                        {
                            vBudget.TermID = aProce.PartID;
                            dvalue += vBudget.SumFare;
                            BoolF = true;
                        }
                    }
                    vBudget.TermID = sTermID;
                    if (BoolF) return dvalue;
                }
            }
            return vBudget.SumFare;
        }

        /// <summary>
        /// 获取费用项目某一个费用节点的费用值对象（用于报表统计处理）
        /// </summary>
        /// <param name="vBudget">预算对象</param>
        /// <param name="sFareID">费用项目ID</param>
        /// <param name="sLabel">label值</param>
        /// <param name="vTermID">定义的工料机或子预算ID</param>
        /// <returns></returns>
        public cFareValue GetTermFareValue(cBudget vBudget, string sFareID, string sLabel, string vTermID)
        {
            if (vBudget == null) return null;
            string sTermID = vBudget.TermID;
            // Totals are built only when an open node exists and reports IsEmpty. Otherwise, or
            // when nothing gets totalled, the budget answers directly for vTermID.
            if (OpenProces != null && OpenProces.IsEmpty())
            {
                cFareValue cValue = null;
                cFareValue value = null;
                cDept ADept = null;
                // Department and period children are never totalled, and neither is any child
                // whose BalanceID differs from OpenPay's PartID.
                foreach (var aProce in g_ProceChild.Values)
                {
                    //部门工程不统计
                    if (aProce.ProceType == cProceType.Dept || aProce.ProceType == cProceType.Period || aProce.BalanceID != OpenPay.PartID) continue;

                    // For an open department node, only children whose type orders at or after
                    // Dept are read. For an open period node, every remaining child is read. In
                    // both cases the figures come from the cDept that GetDeptByProce resolves, and
                    // nodes with none are skipped.
                    switch (OpenProces.ProceType)
                    {
                        case cProceType.Dept: //只支持部门工程汇总
                            if (aProce.ProceType < cProceType.Dept) continue;
                            ADept = this.GetDeptByProce(aProce);//构建一个部门工程
                            if (ADept == null) continue;
                            value = ADept.GetTermFareValue(sFareID, sLabel, aProce.PartID);
                            break;
                        case cProceType.Period: //只支持部门工程汇总
                            ADept = GetDeptByProce(aProce);//构建一个部门工程
                            if (ADept == null) continue;
                            value = ADept.GetTermFareValue(sFareID, sLabel, aProce.PartID);
                            break;
                    }
                    // Amount and SumFare are added separately into one fresh cFareValue, so two
                    // nodes with amounts 2 and 5 give an Amount of 7.
                    if (value != null)
                    {
                        if (cValue == null) cValue = new cFareValue();
                        cValue.Amount = cValue.Amount + value.Amount;
                        cValue.SumFare = cValue.SumFare + value.SumFare;
                    }
                }
                if (cValue != null) return cValue;
            }

            return vBudget.GetTermFareValue(sFareID, sLabel, vTermID);
        }

        /// <summary>
        /// 根据当前工程对象构建一个全新的部门工程
        /// </summary>
        /// <param name="eProce"></param>
        /// <returns></returns>
        private cDept GetDeptByProce(cJkProces eProce)
        {
            cDept ADept;
            // All workload nodes share the one department fetched with the fixed key "Ba". Other
            // nodes use the department stored under their own PartID.
            if (eProce.ProceType == cProceType.Workload)
            {
                ADept = this.GetDept("Ba");
            }
            else
            {
                ADept = this.GetDept(eProce.PartID);
            }
            return ADept;
        }
        
        /// <summary>
        /// 已完工程量和未实施工程量计算
        /// </summary>
        /// <param name="vBudget"></param>
        /// <param name="vField"></param>
        /// <param name="vCurrent"></param>
        /// <returns></returns>
        public double RealitySchedule(cBudget vBudget, string vField, bool vCurrent)
        {
            // A null budget gives zero. vField is matched without regard to case, and an unknown
            // field also gives zero.
            if (vBudget == null) return 0;
            switch (vField.ToLower())
            {
                // GetLastResult's second argument picks quantity (0) or money (1). The third picks
                // the range: 0 means workload nodes ordered before the open node, and 2 means all
                // of them.
                case "lastamount":// 上次工程量
                    return GetLastResult(vBudget, 0, 0);
                case "lastsumfare":// 上次金额
                    return GetLastResult(vBudget, 1, 0);
                case "completenum":// 已完工程量
                    return GetLastResult(vBudget, 0, 2);
                case "completefare":// 已完金额
                    return GetLastResult(vBudget, 1, 2);
                // Remaining figures are the budget total minus everything completed across all
                // workload nodes.
                case "surplusnum":// 未完工工程量
                    return vBudget.Amount - GetLastResult(vBudget, 0, 2);
                case "surplusfare":// 未完工金额
                    return vBudget.SumFare - GetLastResult(vBudget, 1, 2);
                case "completeper":// 完成比例
                    // The percentage is rounded to two decimals and is zero for a non-positive
                    // total. A total of 200 with 50 completed gives 25.
                    if (vBudget.Amount > 0) return Math.Round(GetLastResult(vBudget, 0, 2) / vBudget.Amount * 100, 2);
                    return 0;
            }
            return 0;
        }

        /// <summary>
        /// 获取
        /// </summary>
        /// <returns></returns>
        public double GetLastResult(cBudget vBudget, int vType, int vRange)
        {
            #region 以当前预算数据为基础，计算累计完成工程量
            // A missing budget, workload binding or node dictionary yields zero.
            if (vBudget == null) return 0;
            if (vBudget.BudgetProceAll == null) return 0;//没有绑定工料机预算数据
            if (g_ProceChild == null) return 0;
            // The top-level term, read with an empty ID, supplies the quantity when the schedule
            // type is non-zero.
            cBudgetTerm TermParent = vBudget.GetBudget("", true);
            cBudgetTerm budget = null;
            double v = 0;
            foreach (var eProce in g_ProceChild.Values)
            {
                // Only workload nodes not flagged deleted are counted.
                if (eProce != null && !eProce.IsDele)
                {
                    if (eProce.ProceType == cProceType.Workload)//计算工作量
                    {
                        // With an open node, range 0 keeps nodes whose vOrder is below the open
                        // node's, and range 1 keeps all nodes except the open node itself. Range
                        // 2, or no open node, keeps every workload node. With vOrder 1, 2 and 3
                        // and the open node at 2, range 0 counts only the first.
                        if (OpenProces != null && vRange < 2)//计算前面部分定额工作量的完成总和
                        {
                            if (vRange == 0 && eProce.vOrder >= OpenProces.vOrder) continue;
                            if (vRange == 1 && eProce.PartID == OpenProces.PartID) continue;
                        }
                        // Nodes with no budget term of their own are skipped.
                        budget = vBudget.GetBudget(eProce.PartID, false);//获取预算对应的工料机预算对象
                        if (budget != null)
                        {
                            switch (vType)
                            {
                                case 0://技术方算工程量
                                    //gScheduleCalType=0 第二位	0－完全按技术方完成量作为进度； 1－按过程+工程量进度；  2－按金额进度   3等于金额/过程进度；
                                    //gScheduleCalType=1 第二位	0－完全按技术方完成量作为进度； 1－按过程+技术方进度；
                                    if (SetgScheduleCalType(vBudget) > 0)
                                    {
                                        // Here the result is assigned, not added. Any counted node
                                        // makes the quantity equal to the top-level term amount
                                        // rather than a per-node sum.
                                        v = TermParent.Amount; //按过程量完成预算量
                                        break;
                                    }
                                    v += budget.Amount;
                                    break;
                                default://计算金额
                                    //gScheduleCalType=0 第二位	0－完全按技术方完成量作为进度； 1－按过程+工程量进度；  2－按金额进度   3等于金额/过程进度；
                                    //gScheduleCalType=1 第二位	0－完全按技术方完成量作为进度； 1－按过程+技术方进度；
                                    if (vBudget.BudgetProceAllAmount(false))
                                    {
                                        // Money is always the sum of the counted nodes' SumFare,
                                        // whatever BudgetProceAllAmount returns.
                                        v += budget.SumFare;
                                        break;
                                    }
                                    v += budget.SumFare;
                                    break;
                            }
                        }
                    }
                }
            }
            return v;
            #endregion
        }

        /// <summary>
        /// 根据当前工程对象创建部门工程
        /// </summary>
        /// <param name="aDept"></param>
        /// <returns></returns>
        public cJkProces ChangeByDept(cDept aDept)
        {
            // A null department gives null.
            if (aDept == null) return null;
            if (g_ProceChild == null) g_ProceChild = new Dictionary<string, cJkProces>();
            cJkProces TpLeR = null;
            // An entry already stored under the department's PartID is updated in place. Otherwise
            // a new node is made, but it is not added to g_ProceChild here; AddProceChild does
            // that.
            if (g_ProceChild.ContainsKey(aDept.PartID))
            {
                TpLeR = g_ProceChild[aDept.PartID];
            }
            else
            {
                TpLeR = new cJkProces();
            }
            TpLeR.PartID = aDept.PartID;
            TpLeR.Name = aDept.Name;
            TpLeR.ChangeProceType(aDept.ProceType);
            TpLeR.StartDate = aDept.StartDate;
            TpLeR.FinishDate = aDept.FinishDate;
            TpLeR.gMark = aDept.gMark;
            TpLeR.Speciality = aDept.Speciality;
            // The department's deletion flag is carried over, so a deleted department yields a
            // deleted node.
            TpLeR.IsDele = aDept.IsDele;
            return TpLeR;

        }

        /// <summary>
        /// 异常回退指定定额清除与工料机资源不挂接费用过程和任务的类型
        /// </summary>
        public void ClearTermDatas(string dTermID, Boolean uReceive)
        {
            // An empty term ID does nothing.
            if (!string.IsNullOrEmpty(dTermID))
            {
                //1)清除本地旧有的费用项目过程与定额不挂接清除
                if (fDepts != null)
                {
                    foreach (cDept aDept in fDepts.Values)
                    {
                        // When receiving, departments typed after Dept that are tied to this term
                        // are only flagged as deleted. Every department still drops its children
                        // linked to the term.
                        if (uReceive && aDept.ProceType > cProceType.Dept && aDept.TermID == dTermID)
                        {
                            aDept.IsDele = true; //删除本次定额虚拟删除规则
                        }
                        aDept.ClearTermChild(dTermID, false);//清除所有费用项目中与该定时处理
                    }
                }
                //2）清楚所有工料机存在与本次定额挂接的资源，留意直接录入任务
                // 如果是接收则只清除跟该定额表显示挂接的直接录入任务，如果之前建立的关系会存在该任务具有相同的
                if (fTasks != null)
                {
                    // Matching tasks are collected first and removed after the loop, because
                    // removing from a Dictionary while enumerating its Values throws. The task
                    // test includes Dept itself, unlike the department test above.
                    List<cTask> DelTask = new List<cTask>();
                    foreach (var aTask in fTasks.Values)
                    {
                        if (uReceive && aTask.ProceType >= cProceType.Dept && aTask.TermID == dTermID) DelTask.Add(aTask);
                        aTask.ClearTermChild(dTermID, false);
                    }
                    foreach (var aTask in DelTask)
                    {
                        fTasks.Remove(aTask.PartID);
                    }
                }
                if (fResource != null) //清楚工料机对象
                {
                    foreach (var aResource in fResource.Values)
                    {
                        aResource.ClearTermChild(dTermID, false);
                    }
                }
                //3)直接录入任务中的以下对象清除
                foreach (var sFareItem in this.BasicFare.FareItems.Values)
                {
                    // Only fare items that are not expressions and have an ExpreList are scanned.
                    // Their entries linked to the term are collected and then removed by Code, for
                    // the same enumeration reason.
                    if (sFareItem != null && !sFareItem.IsExpre && sFareItem.ExpreList != null)
                    {
                        var DelList = new List<cFareExpre>();
                        foreach (var aExp in sFareItem.ExpreList.Values)
                        {
                            if (aExp.TermID == dTermID)
                            {                                 
                                DelList.Add(aExp);
                            }
                        }
                        foreach (cFareExpre aExp in DelList)
                        {                            
                             sFareItem.ExpreList.Remove(aExp.Code);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 输入内容实现定额转换成任务
        /// </summary>
        /// <param name="sCode">输入的定额编辑的内容</param>
        /// <param name="nSpecialty">设置特殊定额专业（不带则用）</param>
        /// <param name="wTask">若不为空则用db中的指定属性值赋值于该对象返回</param>
        /// <param name="sPreviousCode">上次编辑的定额号主要用于辅助没有完整的定额号</param>
        /// <param name="uPoise">只有当制定值为true时才执行数量复制命令</param>
        /// <returns></returns>
        public cJkBasicObject.cTask InputTask(String sCode, String nSpecialty, cJkBasicObject.cTask wTask, String sPreviousCode, Int32 uPoise)
        {
            cTask iTask = null;
            try
            {
                // Empty input gives null, and so does any exception raised below, which the outer
                // catch swallows.
                if (string.IsNullOrEmpty(sCode)) return null;
                string C = sCode.ToUpper().Trim();
                if (string.IsNullOrEmpty(C)) return null;
                //如果存在汇补到，或降低到公式则直接返回
                if (C.StartsWith("补"))
                {
                    // Text starting with the 补 character is not looked up. A bare task carrying
                    // the original text is returned instead.
                    iTask = new cTask();
                    iTask.Code = sCode;
                    return iTask;
                }
                //特殊值处理
                Int32 x = 0;
                Int32 n = 0;
                string TpCha = "";
                string xCode = "";
                // Full-width minus and multiplication signs are normalised to ASCII so the markers
                // below can be found.
                C = C.Replace("－", "-");
                C = C.Replace("×", "*");
                //定义字符
                string[] DefMark = new string[] { " ", "R*", "C*", "J*", "RG*", "CL*", "JX*", "JJ*", "*" };
                //第一步定额主号处理
                for (var i = 0; i < DefMark.Length; i++)
                {
                    // Each marker found after position 0 cuts C there, and n keeps the earliest
                    // cut. Because C shrinks with each cut, later markers are searched only in
                    // what remains. A marker at position 0 is ignored.
                    x = C.IndexOf(DefMark[i]);
                    if (x > 0)
                    {
                        C = C.Substring(0, x);
                        if (n > x || n == 0) n = x;
                    }
                }
                if (n > 0)
                {
                    // The cut is made on the trimmed sCode rather than the upper-cased copy.
                    // TpCha keeps the user's casing and xCode is upper-cased so its markers match.
                    // For example "1-1 R*1.2" gives TpCha "1-1" and xCode " R*1.2".
                    TpCha = sCode.Trim().Substring(0, n);
                    xCode = sCode.Trim().Substring(n).ToUpper();
                }
                else
                {
                    TpCha = sCode.Trim();
                }
                cDataTable TermDB = null;
                string uFlo = "";
                string TermID = "";
                int STtp = 0;
                // When no speciality is supplied, it is taken from GetPureChart on the code,
                // falling back to the current table's Code.
                if (string.IsNullOrEmpty(nSpecialty))
                {
                    nSpecialty = CTools.GetPureChart(sCode, false);//获取定额中拼音，如果有以拼音为专业否则为预算对定额
                    if (string.IsNullOrEmpty(nSpecialty) && CurrentDB != null) nSpecialty = CurrentDB.Code;
                }
                //第一步按照定额主号处理
                #region 当前定额号用用强制把字母转为大写
                do
                {
                    // Lookups run in order until one yields a task. Pass 1 tries the bare code in
                    // CurrentDB, pass 2 the bare code in the table chosen by GetPureChart, pass 3
                    // the speciality plus the code, and pass 4 the code completed from
                    // sPreviousCode. Pass 5 returns null. With no CurrentDB, pass 1 also uses the
                    // chosen table.
                    STtp++;
                    switch (STtp)
                    {
                        case 1:
                        case 2:
                            TermID = TpCha;
                            break;
                        case 3:
                            if (!string.IsNullOrEmpty(nSpecialty))
                            {
                                TermID = nSpecialty + TpCha;
                                break;
                            }
                            // continue in a do-while(true) goes straight to the next pass, so a
                            // missing speciality just skips pass 3.
                            continue;
                        case 4:
                            if (string.IsNullOrEmpty(sPreviousCode)) return null;
                            // Completion keeps sPreviousCode up to its first dash. If TpCha has no
                            // dash, the dash is kept, so 1-12 with 5 gives 1-5. If TpCha starts
                            // with a dash, the prefix stops before it, so -5 also gives 1-5. A
                            // dash later in TpCha gives null.
                            n = sPreviousCode.IndexOf("-");
                            if (n > 0)
                            {
                                x = TpCha.IndexOf("-");
                                if (x > 0) return null;
                                if (x < 0) n++;
                                TermID = sPreviousCode.Substring(0, n) + TpCha; //索引启始位置为0
                            }
                            else
                            {
                                // Without a dash, the tail of the previous code is replaced by
                                // TpCha, so A102 with 5 gives A105. A TpCha longer than the
                                // previous code makes Substring throw, which ends in null.
                                x = sPreviousCode.Length - TpCha.Length;
                                TermID = sPreviousCode.Substring(0, x) + TpCha;
                            }
                            break;
                        default:
                            return null;
                    }
                    if (STtp == 1 && CurrentDB != null)
                    {
                        TermDB = CurrentDB;
                    }
                    else
                    {
                        uFlo = CTools.GetPureChart(sCode, false);
                        TermDB = GetAppointedDBTable("SPACIATY", uFlo);
                    }
                    if (TermDB != null)
                    {
                        // The table is tied to this floor, and to the current project if it has
                        // none, before RationToTask converts the code with wTask and uPoise.
                        if (TermDB.NowProject == null) TermDB.NowProject = this.NowProject;
                        TermDB.m_DBFloor = this;
                        iTask = TermDB.RationToTask(TermID, wTask, uPoise);//查找转换
                    }
                    if (iTask != null) break;
                } while (true);
                #endregion
                //第二步子项修改处理
                if (!string.IsNullOrEmpty(xCode))
                {
                    // Trailing adjustment text, such as R*1.2, is applied to the found task.
                    this.AdjustTask(iTask, xCode);
                }
                return iTask;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// 调整工组对象附件属性
        /// </summary>
        /// <param name="wTask">为一个定额项目任务</param>
        /// <param name="ReplaceName">需要替换的调整代码</param>
        public void AdjustTask(cTask wTask, string ReplaceName)
        {
            // Exceptions are swallowed, so a null task does nothing, and a failure part way keeps
            // the changes already made.
            try
            {
                string SplitMark = "";
                if (string.IsNullOrEmpty(ReplaceName)) return;
                string tReplaceName = ReplaceName.Replace("×", "*");
                // Adjustments are separated only by semicolons. Each piece is split at its first
                // asterisk into a trimmed marker such as C* and a number read by CTools.GetDouble.
                // Pieces with no asterisk, or nothing after it, are skipped.
                String[] Tps = tReplaceName.Split(';');
                int DS;
                string C;
                string R;
                double v, vR, vJ, vC;
                // Starting from the task's current coefficients means the coefficients not
                // mentioned stay unchanged.
                vR = wTask.Rmodu;
                vC = wTask.Cmodu;
                vJ = wTask.Jmodu;
                v = wTask.DispModu;

                for (var x = 0; x < Tps.Length; x++)
                {
                    DS = Tps[x].IndexOf("*");
                    if (DS < 0 || Tps[x].Length <= DS + 1) continue;
                    C = Tps[x].Substring(0, DS + 1).Trim();
                    R = Tps[x].Substring(DS + 1);
                    var mvalue = CTools.GetDouble(R);
                    switch (C)
                    {
                        case "R*":
                        case "RG*":
                            // Each value is rounded to four decimals, and a value of exactly 1 is
                            // kept but left out of the label. R replaces the label built so far, C
                            // and J append to it, and the plain or JJ multiplier goes in front. So
                            // C*0.9;*1.1 builds *1.1;C*0.9.
                            vR = Math.Round(mvalue, 4, MidpointRounding.AwayFromZero);
                            if (vR == 1) continue;
                            SplitMark = "R*" + vR;
                            break;
                        case "C*":
                        case "CL*":
                            vC = Math.Round(mvalue, 4, MidpointRounding.AwayFromZero);
                            if (vC == 1) continue;
                            if (!string.IsNullOrEmpty(SplitMark))
                            {
                                SplitMark += ";" + "C*" + vC;
                                break;
                            }
                            SplitMark = "C*" + vC;
                            continue;
                        case "J*":
                        case "JX*":
                            vJ = Math.Round(mvalue, 4, MidpointRounding.AwayFromZero);
                            if (vJ == 1) continue;
                            if (string.IsNullOrEmpty(SplitMark))
                            {
                                SplitMark = "J*" + vJ;
                                break;
                            }
                            SplitMark += ";" + "J*" + vJ;
                            continue;
                        case "*":
                        case "JJ*":
                            v = Math.Round(mvalue, 4, MidpointRounding.AwayFromZero);
                            if (v == 1) continue;
                            if (string.IsNullOrEmpty(SplitMark))
                            {
                                SplitMark = "*" + v;
                                break;
                            }
                            SplitMark = "*" + v + ";" + SplitMark;
                            continue;
                    }
                }
                //遍历进行赋值处理
                if (Math.Abs(wTask.Rmodu - vR) > 0.001)
                {
                    // Only a coefficient that moved by more than 0.001 is written. R, C and J are
                    // also pushed to the resource links through SetRtModulus, and any change sets
                    // CalLabel to 2.
                    wTask.Rmodu = vR;
                    SetRtModulus(wTask, "R", vR);
                    wTask.CalLabel = 2;
                }
                if (Math.Abs(wTask.Cmodu - vC) > 0.001)
                {
                    wTask.Cmodu = vC;
                    SetRtModulus(wTask, "C", vC);
                    wTask.CalLabel = 2;
                }
                if (Math.Abs(wTask.Jmodu - vJ) > 0.001)
                {
                    wTask.Jmodu = vJ;
                    SetRtModulus(wTask, "J", vJ);
                    wTask.CalLabel = 2;
                }
                if (Math.Abs(wTask.DispModu - v) > 0.001)
                {
                    wTask.DispModu = v;
                    wTask.CalLabel = 2;
                }
                // The label is appended after a space, so code 1-1 with R*1.2 becomes 1-1 R*1.2.
                if (!string.IsNullOrEmpty(SplitMark))
                {
                    wTask.Code = wTask.Code + " " + SplitMark;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 修改任务的修改量类型
        /// </summary>
        /// <param name="wTask">任务</param>
        /// <param name="dModu">调整后的值</param>
        public void SetRtModulus(cTask wTask, string RObj, double dModu)
        {
            try
            {
                // After the links are updated, the task is marked with SaveState 9 and as changed,
                // and UpdateDeptFareChange is told about it.
                SetRtModulus(wTask, wTask.RtModulus, RObj, dModu);
                wTask.SaveState = 9;
                wTask.IsChanged = true;
                UpdateDeptFareChange(wTask, 1, false); //修改公式范围
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据指定的任务调整量类型连接指定类型工料机系数
        /// </summary>
        /// <param name="wTask"></param>
        /// <param name="RtModu">任务调整系数集合</param>
        /// <param name="RObj">R:人，J：机械，X：消耗材料 ，Y：周转材料,C:措施费</param>
        /// <param name="dModu">调整后义的值</param>
        private void SetRtModulus(cTask wTask, System.Collections.Generic.List<cReTask> RtModu, string RObj, double dModu)
        {
            // A null list does nothing.
            if (RtModu != null)
            {
                foreach (var rmz in RtModu)
                {
                    if (rmz.TermObj != null)
                    {
                        // When Version is above 1207005, links whose resource is present and not
                        // deleted are left untouched. Every other link is resolved again below.
                        if (this.Version > 1207005 && !rmz.TermObj.IsDele) continue;
                    }
                    // Types 20 to 23 are treated as groups: the adjustment recurses into their
                    // EffectMap, and the group link itself is not changed.
                    if (rmz.RtModuType >= 20 && rmz.RtModuType <= 23)
                    {
                        if (rmz.EffectMap != null) SetRtModulus(wTask, rmz.EffectMap, RObj, dModu);
                        continue;
                    }
                    // The resource is looked up again by ObjectID and stored on the link. Links
                    // whose resource cannot be found are skipped.
                    rmz.TermObj = RenewResouce(rmz.ObjectID, false);
                    if (rmz.TermObj == null) continue;
                    switch (RObj)
                    {
                        // R sets the coefficient on resource type 0 and J on type 2. X and Y each
                        // match one fixed ID: X by the resource's ResouceID and Y by the link's
                        // own ObjectID.
                        case "R":
                            //人工费
                            if (rmz.TermObj.ResouceType == 0) rmz.Modulus = dModu;
                            continue;
                        case "J":
                            //机械费
                            if (rmz.TermObj.ResouceType == 2) rmz.Modulus = dModu;
                            continue;
                        case "X":
                            //针对调整系数的隔离系数
                            if (rmz.TermObj.ResouceID == "!QTBC1") rmz.Modulus = dModu;
                            continue;
                        case "Y":
                            //针对调整系数的隔离系数
                            if (rmz.ObjectID == "!QTBC2") rmz.Modulus = dModu;
                            continue;
                        // C applies to resources of type 1 or types 4 to 9 that are not
                        // IsCalPrice; && binds before ||, so the range check is one term.
                        case "C":
                            //用户措施费
                            if ((rmz.TermObj.ResouceType == 1 || rmz.TermObj.ResouceType > 3 && rmz.TermObj.ResouceType < 10) && !rmz.TermObj.IsCalPrice) rmz.Modulus = dModu;
                            continue;
                        case "T":
                            // T ignores dModu and copies the task's own coefficients instead. Type
                            // 10 gets Cmodu, except the two fixed IDs compared case-insensitively;
                            // type 0 gets Rmodu and type 2 gets Jmodu. Every other type gets Cmodu
                            // unless it is IsCalPrice or type 3.
                            switch (rmz.TermObj.ResouceType)
                            {
                                case 10:
                                    if (string.Compare(rmz.ObjectID, "!QTBC1", true) == 0 || string.Compare(rmz.ObjectID, "!QTBC2", true) == 0) continue;
                                    rmz.Modulus = wTask.Cmodu;
                                    continue;
                                case 0:
                                    rmz.Modulus = wTask.Rmodu;
                                    continue;
                                case 2:
                                    rmz.Modulus = wTask.Jmodu;
                                    continue;
                                default:
                                    if (rmz.TermObj.IsCalPrice || rmz.TermObj.ResouceType == 3) continue;
                                    rmz.Modulus = wTask.Cmodu;
                                    continue;
                            }
                        default:
                            continue;
                    }
                }
            }
        }

        ///<summary>
        ///移除指定任务
        /// </summary>
        public void RemoveTask(cTask dTask)
        {
            // A null task is ignored. Otherwise the task is taken out of its owner department's
            // TPLIST when both exist, and then out of fTasks by PartID.
            if (dTask != null)
            {
                if (!string.IsNullOrEmpty(dTask.OwnerDeptID))
                {
                    var ADept = GetDept(dTask.OwnerDeptID);
                    if (ADept != null) {
                        if (ADept.TPLIST != null)
                        {
                            ADept.TPLIST.Remove(dTask);
                        }
                    }
                }
                if (fTasks.ContainsKey(dTask.PartID))
                {
                    fTasks.Remove(dTask.PartID);
                }
            }
        }
        
    }
}
