/*
 * Runs a copy/paste session between an origin floor and a target floor (both cValidFloor).
 * AddBudgetObj collects either whole depts or loose tasks into m_CopyDepts; loose tasks are
 * wrapped in a single dept flagged p_IsTask. The query methods inspect that selection, and
 * PasteOriginDepts or PasteProcessDepts rebuild it on TargetFloor through SetCopyDept and
 * PasteTask. Resources used by pasted tasks are re-coded for the target by TransitionJoinRes,
 * GetCompareResu and SubreSourceRenew, which share the old-to-new code cache PriceResS. Setting
 * OriginFloor resets OriginState to p_copy and clears that cache, so OriginFloor has to be
 * assigned before OriginState, and both before any paste.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cJKBasicTableMould;
using cJkBasicObject;
using cJKTools;
using cJKBasicKey;
using cJKBasicPart;
using evroLio;

namespace evroLio
{
    /// <summary>
    /// Holds one copy selection together with the state needed to paste it. Apart from the
    /// constructor, fields change only through the property setters and the paste methods, so one
    /// instance describes one copy operation.
    /// </summary>
    [Serializable]
    public class cJoinData
    {
        /// <summary>
        /// Backing field for OriginFloor. The constructor leaves it null, and every query and paste
        /// method then returns its empty result (null, "", -1 or false).
        /// </summary>
        private cValidFloor originfloor;
        /// <summary>
        /// 書類來源樓層
        /// </summary>
        public cValidFloor OriginFloor
        {
            // Only a floor that differs from the current one is stored. That assignment also
            // forces OriginState back to p_copy, which clears PriceResS, so any state chosen
            // earlier must be set again afterwards.
            set 
            {
                if (this.originfloor != value)
                {
                    this.originfloor = value;
                    this.OriginState = DataType.p_copy;
                }

                return;
            }
            get
            {               
                return this.originfloor;
            }
        }

        /// <summary>
        /// Returns the origin floor's p_Type, or -1 while no origin floor is set.
        /// </summary>
        public int GetOriginType()
        {
            int rValue;
            if(this.OriginFloor == null)
            {
                rValue =-1 ;
            }
            else
            {
                rValue = this.OriginFloor.p_Type ;
            }
            return rValue ;
        }
        /// <summary>
        /// The copy mode. Its value selects the branches in GetJoinBills, GetJoinTasks,
        /// CheckRepeatBillCode, PasteOriginDepts and PasteTask.
        /// </summary>
        private DataType originstate = DataType.p_copy ;
        public DataType OriginState
        {
            // Every assignment nulls PriceResS, even when the value is unchanged.
            // TransitionJoinRes, GetCompareResu and SubreSourceRenew recreate the dictionary when
            // they find it null, so a state change discards all resource-code mappings made so
            // far.
            set
            {
                this.originstate = value;
                this.PriceResS = null;
                return;
            }
            get
            {
                return this.originstate;
            }
        }
        /// <summary>
        /// Backing field for TargetFloor. The paste and conversion methods write into this floor
        /// and read its fDepts, fTasks and fResources.
        /// </summary>
        private cValidFloor targetfloor ;
        /// <summary>
        /// 書類目的地樓層
        /// </summary>
        public cValidFloor TargetFloor
        {
            // Only a different floor is stored. Storing it clears PriceResS, because the cached
            // new codes belong to the previous target's resource list.
            set
            {
                if (this.targetfloor != value)
                {
                    this.targetfloor = value;
                    this.PriceResS = null;
                }

                return;
            }
            get
            {
               return this.targetfloor ;
            }
        }
        /// <summary>
        /// Backing field for the selection. It stays null until the first successful AddBudgetObj
        /// call. It then holds either exactly one p_IsTask dept at index 0 whose m_Tasks are the
        /// copied tasks, or a list of ordinary depts.
        /// </summary>
        private List<cDept> m_copydepts;
        public List<cDept> m_CopyDepts
        {
            set 
            {
                this.m_copydepts = value;
                return;
            }
            get
            {
                
                return this.m_copydepts;
            }
        }
        public List<vResource> CopyReTasks;
        public List<cResource> CopyResS;
        public List<cTask> m_CopyTasks;
        /// <summary>
        /// Cache of resource-code translations, keyed by the origin resource code. Each value is a
        /// bare cResource whose p_NewCode holds the code to use on the target floor. Entries are
        /// written only by SetCopyResCode.
        /// </summary>
        private Dictionary<string, cResource> PriceResS;
        private ClipDBType mclipdbtype;
        public ClipDBType mClipDBType
        {
            get { return this.mclipdbtype; }
            set { this.mclipdbtype = value; }
        }
        /// <summary>
        /// Set by SetCopyDept to the target code of a pasted level-1 dept when the target floor's
        /// p_EditUse is 120 or more. CheckReSource passes it to GetBudgetTerm as the key of the
        /// term it writes. It starts as an empty string.
        /// </summary>
        private string m_ExtraID;

        /// <summary>
        /// Starts with no floors and no selection, an empty PriceResS and OriginState p_copy. The
        /// p_copy value is assigned through the field, so the cache is not cleared here.
        /// </summary>
        public cJoinData()
        {
            this.originfloor = null;
            this.originstate = DataType.p_copy;
            this.targetfloor = null;
            this.m_copydepts = null;
            this.CopyReTasks = new List<vResource>();
            this.CopyResS = new List<cResource>();
            this.m_CopyTasks = new List<cTask>();
            this.PriceResS = new Dictionary<string, cResource>();
            this.mclipdbtype = default(ClipDBType);
            this.m_ExtraID = "";
        }


        #region 複製 
        /// <summary>
        /// 加入複製預算物件
        /// </summary>
        /// <param name="eBudget"></param>
        /// <returns></returns>
        public bool AddBudgetObj(object eBudget)
        {
            // A null object is refused before the selection list is created, so a rejected first
            // call leaves m_CopyDepts null.
            if (eBudget == null)
            {
                return false;
            }
            if (this.m_CopyDepts == null)
            {
                this.m_CopyDepts = new List<cDept>();
            }
            // The first entry of the selection decides its mode. A task wrapper (p_IsTask true)
            // accepts only tasks, and any other dept accepts only depts. For example, adding a
            // task and then a dept returns false for the dept.
            cDept nowDept = null;
            if (this.m_CopyDepts.Count > 0)
            {
                nowDept = this.m_CopyDepts[0];
            }
            // Dispatch uses the runtime full type name. An object whose type is neither exactly
            // cTask nor exactly cDept, including a derived type, falls through and returns false.
            switch (eBudget.GetType().FullName)
            {
                case "cJkBasicObject.cTask":
                    cTask caTask = (cTask)eBudget;
                    if (caTask.p_Disable == true)
                    {
                        return false;
                    }
                    // If depts are already selected, a task is refused. If the selection is empty,
                    // a wrapper dept is created with p_IsTask set and an empty m_Tasks, and every
                    // later task goes into it.
                    if (nowDept != null)
                    {
                        if (nowDept.p_IsTask == false)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        nowDept = new cDept();
                        nowDept.p_IsTask = true;
                        nowDept.m_Tasks = new List<cTask>();
                        this.m_CopyDepts.Add(nowDept);
                    }
                    nowDept.m_AddCopyTask(caTask, true, -1);
                    return true;
                // A disabled dept is refused, and so is any dept once the selection is in task
                // mode. There is no check for repeats, so adding the same dept twice lists it
                // twice.
                case "cJkBasicObject.cDept":
                    cDept eDept = (cDept)eBudget;
                    if (eDept.p_Disable == true)
                    {
                        return false;
                    }
                    if (nowDept != null)
                    {
                        if (nowDept.p_IsTask == true)
                        {
                            return false;
                        }
                    }

                    this.m_CopyDepts.Add((cDept)eBudget);
                    return true;
            }

            return false;
        }
        /// <summary>
        /// 取得複製的清單
        /// </summary>
        /// <returns></returns>
        public List<cDept> GetJoinBills()
        {
            // Any exception during copying makes the method return null, the same result as an
            // empty or task-mode selection.
            try
            {
                if (this.OriginFloor == null)
                {
                    return null;
                }
                if (this.m_CopyDepts == null)
                {
                    return null;
                }
                if (this.m_CopyDepts.Count == 0)
                {
                    return null;
                }
                // A selection in task mode yields null here. Those tasks are read through
                // GetJoinTasks instead.
                if (this.m_CopyDepts[0].p_IsTask == true)
                {
                    return null;
                }
                //只複製界面
                if (this.OriginState == DataType.o_EditUse_EditHeavyShow && this.OriginFloor == this.TargetFloor)
                {
                    // This returns the live selection list itself rather than copies, and disabled
                    // depts are included.
                    return this.m_CopyDepts;
                }
                //已經是複製過來又要複製的工項                   
                List<cDept> PostDepts = new List<cDept>();
                // Each non-null dept is cloned with copy_cDept(false, true, false). Disabled depts
                // are skipped, except in the EditHeavyShow state: there they are copied as well
                // when the floors differ.
                foreach (cDept oDept in this.m_CopyDepts)
                {
                    if (oDept != null)
                    {
                        if (this.OriginState != DataType.o_EditUse_EditHeavyShow)
                        {
                            if (oDept.p_Disable == true)
                            {
                                continue;
                            }
                        }
                        cDept NewDept = oDept.copy_cDept(false, true, false);
                        PostDepts.Add(NewDept);
                    }
                }
                return PostDepts;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 判斷是不是複製工料
        /// </summary>
        /// <returns></returns>
        private bool GetIsTask()
        {
            if (this.OriginFloor != this.TargetFloor)
            {
                return false;
            }
            if (this.m_CopyDepts == null)
            {
                return false;
            }
            if (this.m_CopyDepts.Count == 0)
            {
                return false;
            }
            if (this.m_CopyDepts[0].p_IsTask == true)
            {
                if (this.m_CopyDepts[0].m_Tasks == null)
                {
                    return false;
                }
                foreach (cTask cT in this.m_CopyDepts[0].m_Tasks)
                {
                    if (cT != null)
                    {
                        if (cT.p_Disable == false)
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                foreach (cDept cD in this.m_CopyDepts)
                {
                    if (cD != null)
                    {
                        if (cD.p_Disable == false)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 取得要複製的工料
        /// </summary>
        /// <returns></returns>
        public List<cTask> GetJoinTasks()
        {
            // Any exception during copying makes the method return null.
            try
            {
                if (this.OriginFloor == null)
                {
                    return null;
                }
                if (this.m_CopyDepts == null)
                {
                    return null;
                }
                if (this.m_CopyDepts.Count == 0)
                {
                    return null;
                }
                // A selection of depts yields null here. Only the task wrapper at index 0 is read.
                if (this.m_CopyDepts[0].p_IsTask == false)
                {
                    return null;
                }
                if (this.m_CopyDepts[0].m_Tasks == null)
                {
                    return null;
                }
                //只複製界面
                if (this.OriginState == DataType.o_EditUse_EditHeavyShow)
                {
                    // In the EditHeavyShow state the wrapper's own m_Tasks list is returned,
                    // whatever the floors, and disabled tasks are included.
                    return this.m_CopyDepts[0].m_Tasks;
                }
                //已經是複製過來又要複製的工項                   
                List<cTask> PostTasks = new List<cTask>();
                // Only enabled, non-null tasks are cloned with copy_cTask. The result can be an
                // empty list when all tasks are disabled.
                foreach (cTask oTask in this.m_CopyDepts[0].m_Tasks)
                {
                    if (oTask != null)
                    {
                        if (oTask.p_Disable == false)
                        {
                            cTask NewTask = oTask.copy_cTask();
                            PostTasks.Add(NewTask);
                        }
                    }
                }
                return PostTasks;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 將複製的團隊工料，轉換為一般工料
        /// </summary>
        /// <param name="wDept"></param>
        public void ConvertTeamDept(cDept wDept)
        {
            // Rebuilds the tasks of a copied team dept as ordinary tasks on TargetFloor. A null
            // dept, or one with no tasks, is left untouched.
            try
            {
                if (wDept == null)
                {
                    return;
                }
                if (wDept.m_Tasks == null)
                {
                    return;
                }
                if (wDept.m_Tasks.Count == 0)
                {
                    return;
                }

                // The dept's amounts are zeroed here; each task's own amounts are rebuilt by
                // ConvertTeamTask in the loop below.
                wDept.p_TaskAmount = 0;
                wDept.p_TotalAmount = 0;
                // A digital number is fetched from the target project only when the dept has none
                // yet and its level is 50 or more.
                if (wDept.p_DigitalNumber == 0 && wDept.p_Level >= 50)
                    if ((this.TargetFloor != null) && (this.TargetFloor.NowProject != null))
                        wDept.p_DigitalNumber = this.TargetFloor.NowProject.GetDigitalNumber (wDept.p_bID);

                // All sub-tasks are merged before any task is recalculated, so each team task
                // still counts its item IDs from zero.
                List<cTask> mergedTasks = new List<cTask>();
                // p_TotalAmount is reset before matching begins because GetSubTask increments the
                // team task's p_TotalAmount once for each resource it appends, and uses that count
                // as the item ID.
                foreach (var sTask in wDept.m_Tasks)
                {
                    sTask.p_TotalAmount = 0;
                }
                foreach (var sTask in wDept.m_Tasks)
                {
                    // A sub-task points at its team task through p_BillCode. It is merged only
                    // when that task exists in this dept and lists it; otherwise it is converted
                    // like any other task.
                    if (sTask.p_Level == 209 && !string.IsNullOrEmpty(sTask.p_BillCode))
                    {
                        // The matched task is searched across the whole list, so it may come
                        // before or after sTask.
                        cTask teamTask = wDept.m_Tasks.Find(md => md != null && md.p_bCode == sTask.p_BillCode);
                        // GetSubTask converts the sub-task, scales its resources and appends them
                        // to the team task. When it succeeds, the sub-task is disabled and
                        // recorded, so the conversion loop below skips it.
                        if (teamTask != null && this.GetSubTask(teamTask, sTask))
                        {
                            sTask.p_Disable = true;
                            mergedTasks.Add(sTask);
                        }
                    }
                }

                // Converts every task that was not merged. Tasks whose p_Level is not 209, or
                // whose p_BillCode matched no team task, arrive here as well.
                for (int i = 0; i < wDept.m_Tasks.Count; i++)
                {
                    var wTask = wDept.m_Tasks[i];
                    if (mergedTasks.Contains(wTask))
                    {
                        continue;
                    }
                    // Each remaining task becomes a priced, level-9 task with p_EditType 10,
                    // parented to the dept by its p_bCode.
                    wTask.p_Level = 9;
                    wTask.p_EditType = 10;
                    wTask.p_IsPrice = true;
                    wTask.p_Parent = wDept.p_bCode;
                    // The task keeps any positive digital number it already has. Only zero or
                    // negative values are replaced from the target project.
                    if ((wTask.p_DigitalNumber <= 0) && (this.TargetFloor != null) && (this.TargetFloor.NowProject != null))
                        wTask.p_DigitalNumber = this.TargetFloor.NowProject.GetDigitalNumber(wTask.p_bID);
                    // This branch is taken only when m_ParseStr(false) reports false and the dept
                    // level is 50 or more. It rebuilds the unit formula from p_UseTimes and
                    // recalculates the amount from that formula.
                    if (wTask.m_ParseStr(false) == false && wDept.p_Level >= 50)
                    {
                        string sFormula = wTask.p_UnitFormula.ToLower();
                        // An 's' at index 0 counts as missing, just like no 's' at all, because
                        // the checks below only accept sPos > 0.
                        int sPos = sFormula.IndexOf("s");
                        if (sPos > 0)
                        {
                            double sNum = CTools.GetNumber(sFormula);
                            // If the number CTools.GetNumber reads from the formula differs from
                            // p_UseTimes by more than 0.01, the formula is treated as missing and
                            // rebuilt.
                            if (Math.Abs(sNum - wTask.p_UseTimes) > 0.01)
                            {
                                sPos = 0;
                            }
                        }
                        // p_UseTimes 1 gives "s", and p_UseTimes 2.5 gives "2.5s". A p_UseTimes of
                        // zero or less keeps the old formula.
                        if (sPos <= 0)
                        {
                            if (wTask.p_UseTimes == 1)
                            {
                                wTask.p_UnitFormula = "s";
                            }
                            else if (wTask.p_UseTimes > 0)
                            {
                                wTask.p_UnitFormula = wTask.p_UseTimes.ToString() + "s";
                            }
                        }
                        wTask.p_TaskAmount = 0;
                        wTask.p_TotalAmount = 0;
                        // p_EditType was set to 10 above, so this sets the task's digital number
                        // to the dept's plus 1. For example, a dept with 4 gives the task 5.
                        switch (wTask.p_EditType)
                        {
                            case 1000:
                                wTask.p_DigitalNumber = wDept.p_DigitalNumber + 3;
                                break;
                            case 100:
                                wTask.p_DigitalNumber = wDept.p_DigitalNumber + 2;
                                break;
                            case 10:
                                wTask.p_DigitalNumber = wDept.p_DigitalNumber + 1;
                                break;
                        }
                        // Recalculates the task amount on the target floor from the rebuilt
                        // formula.
                        this.TargetFloor.ChangeTaskAmountformParent(wTask, wTask.p_UnitFormula, 1, true);
                    }
                    else if (wTask.sTimes > 3)
                    {
                        wTask.p_UnitFormula = "";
                        wTask.p_TaskNum = 0;
                        wTask.p_TaskTimes = 1;
                    }
                    else
                    {
                        wTask.p_TaskNum = 1;
                    }

                    // Every unmerged task then has its resources refreshed and its totals
                    // recalculated against the target floor.
                    this.ConvertTeamTask(wTask, true);
                }               
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool GetSubTask(cTask cTask_0, cTask cTask_1)
        {
            try
            {
                if (cTask_0 == null) return false;
                if (cTask_1 == null) return false;
                if (cTask_1.m_Resources == null) return false;
                if (string.IsNullOrEmpty(cTask_0.p_BillSign)) return false;
                int tPos = 0;
                double cTaskShareTo = 0;
                string subTaskCode = "";
                string subTaskShareTo = "";
                string[] bset = cTask_0.p_BillSign.Split(new char[] { ';' });
                for (int i = 0; i < bset.Length; i++)
                {
                    tPos = bset[i].IndexOf('*');
                    // A '*' at index 0 is not treated as a separator, so the whole entry,
                    // including the '*', is compared as the code.
                    if (tPos > 0)
                    {
                        subTaskCode = bset[i].Substring(0, tPos);
                        subTaskShareTo = bset[i].Substring(tPos + 1);
                        cTaskShareTo = Convert.ToDouble(subTaskShareTo);
                    }
                    else
                    {
                        subTaskCode = bset[i];
                        cTaskShareTo = 1;
                    }
                    if (String.Compare(subTaskCode, cTask_1.p_bCode, true) == 0)
                    {
                        break;
                    }
                }
                // After the loop, subTaskCode holds the last entry whenever nothing matched, so
                // the match is checked again here. For example, "A*0.5;B" with sub-task code "C"
                // ends on "B" and returns false.
                if (String.Compare(subTaskCode, cTask_1.p_bCode, true) != 0) return false;
                // The sub-task's resources are refreshed and priced against the target before
                // being moved into the team task.
                ConvertTeamTask(cTask_1, false);
                // Each resource is multiplied by the factor, set to level 3 and numbered by the
                // team task's running p_TotalAmount. For example, factor 0.5 turns p_Num 4 into 2,
                // and the first two resources get item IDs "1" and "2". The same cReTask objects
                // are appended, so the changes also show through the sub-task's own list.
                foreach (cReTask vReSrc in cTask_1.m_Resources)
                {
                    vReSrc.p_Num = vReSrc.p_Num * cTaskShareTo;
                    vReSrc.p_Level = 3;
                    cTask_0.p_TotalAmount = cTask_0.p_TotalAmount + 1;
                    vReSrc.p_ItemID = cTask_0.p_TotalAmount.ToString();
                    cTask_0.m_Resources.Add(vReSrc);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        public void ConvertTeamTask(cTask wTask, bool IsWeb)
        {
            // Refreshes every resource of the task for the target floor and then recalculates the
            // task. A null task, or one with a null resource list, is left unchanged.
            try
            {
                if (wTask == null) return;
                if (wTask.m_Resources == null) return;
                wTask.p_TaskAmount = 0;
                wTask.p_TotalAmount = 0;
                foreach (cReTask vReSrc in wTask.m_Resources)
                {
                    // Each resource is recalculated and given the virtual code that
                    // TargetFloor.RenewResouce returns for its code.
                    vReSrc.CalculateResu();
                    vReSrc.p_VirCode = this.TargetFloor.RenewResouce(vReSrc.p_Code, true);
                    if (vReSrc.p_cResource != null)
                    {
                        // A linked resource that has its own sub-resources has their codes
                        // translated to target codes through the PriceResS cache. Any linked
                        // resource at all marks the task as priced.
                        if (vReSrc.p_cResource.m_ReTask != null)
                        {
                            SubreSourceRenew(vReSrc.p_cResource, IsWeb);
                        }
                        wTask.p_IsPrice = true;
                    }
                }
                // A new CalculateDept bound to the target floor computes the task totals once all
                // resources are updated.
                CalculateDept cd = new CalculateDept();
                cd.NowFloor = this.TargetFloor;
                cd.CalculateTaskResu(wTask, false, false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns -1 when the origin floor or the selection is missing or empty. A dept selection
        /// reports the first dept's p_Level. A task selection reports the first task's p_Level when
        /// it is one of the listed codes, and 100 otherwise.
        /// </summary>
        public int GetBudgetType()
        {
            if (this.OriginFloor == null)
            {
                return -1;
            }
            if (this.m_CopyDepts == null)
            {
                return -1;
            }
            if (this.m_CopyDepts.Count == 0)
            {
                return -1;
            }
            cDept wDept = this.m_CopyDepts[0];
            if (wDept == null)
            {
                return -1;
            }
            if (wDept.p_IsTask == false)
            {
                return  wDept.p_Level ;
            }
            if (wDept.m_Tasks == null)
            {
                return -1;
            }
            if (wDept.m_Tasks.Count == 0)
            {
                return -1;
            }
            cTask cT = wDept.m_Tasks[0];
            switch (cT.p_Level)
            {
                case 204: 
                case 206: 
                case 207: 
                case 218: 
                case 219: 
                case 220: 
                    return cT.p_Level ;//工料
                   
                default :
                    return 100 ;//工項
            }
        }

        /// <summary>
        /// Returns null with no origin floor, and "" for an empty or task-mode selection. Otherwise
        /// it returns the first dept's p_Order.
        /// </summary>
        public string GetBudgetOrder()
        {
            if (this.OriginFloor == null)
            {
                return null;
            }
            if (this.m_CopyDepts == null)
            {
                return "";
            }
            if (this.m_CopyDepts.Count == 0)
            {
                return "";
            }
            cDept wDept = this.m_CopyDepts[0];
            if (wDept == null)
            {
                return "";
            }
            if (wDept.p_IsTask == true)
            {
                return "";
            }
            return wDept.p_Order;
        }
        /// <summary>
        /// Returns the largest depth found below any selected dept. FindMaxLevel starts from the
        /// dept's own level and returns the deepest level beneath it. For example, a level-1 dept
        /// reaching level 4 gives 3. An empty list gives 0, and a missing floor or selection gives
        /// -1.
        /// </summary>
        public int GetMaxLevel()
        {
            if (this.OriginFloor == null)
            {
                return -1;
            }
            if (this.m_CopyDepts == null)
            {
                return -1;
            }
            int Tlevel =0, nLevel = 0,nlevel=0;
            foreach (cDept oDept in this.m_CopyDepts)
            {
                nlevel = oDept.p_Level;
                nLevel = oDept.FindMaxLevel(ref nlevel);
                if (nLevel - oDept.p_Level > Tlevel)
                {
                    Tlevel = nLevel - oDept.p_Level;
                }
            }
            return Tlevel;
        }

        /// <summary>
        /// 提供用來判斷本次複製，是否有大項專用碼重複輸入的狀況存在。
        /// </summary>
        /// <returns></returns>
        public bool CheckRepeatBillCode()
        {
            if (this.OriginState == DataType.o_EditUse_移動工程)
            {
                return false;
            }
            if (this.OriginFloor == null)
            {
                return false;
            }
            if (this.m_CopyDepts == null)
            {
                return false;
            }
            if (this.m_CopyDepts.Count == 0)
            {
                return false;
            }
            if (this.TargetFloor == null)
            {
                return false;
            }
            if (this.TargetFloor.fDepts == null)
            {
                return false;
            }
            if (this.TargetFloor.fDepts.Count == 0)
            {
                return false;
            }
            if (this.OriginState == DataType.o_EditUse_Edit_EP)
            {
                return false;
            }
            if (this.OriginFloor == this.TargetFloor)
            {
                if (this.OriginState == DataType.o_EditUse_EditHeavyShow)// 複製界面
                {
                    return false;
                }
            }

            foreach(var aDept in this.m_CopyDepts)
            {
                if (aDept != null)
                {
                    if (CheckRepeatBillCode_Dept(aDept) == true)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Recurses through m_Dept and tests only depts whose m_Dept is null. A dept with an empty,
        /// non-null child list yields false without being tested.
        /// </summary>
        private bool CheckRepeatBillCode_Dept(cDept cDept_0)
        {
            if (cDept_0 == null)
            {
                return false;
            }
            if (cDept_0.m_Dept == null)
            {
                if (this.TargetFloor.GetRepeatNumber(cDept_0) > 0)
                {
                    return true;
                }
                return false;
            }
            foreach (var aDept in cDept_0.m_Dept)
            {
                if (CheckRepeatBillCode_Dept(aDept) == true)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Pastes a process: it records the current process code on both floors, then either clones
        /// OriDept under sProceID or stamps sProceID onto existing target counterparts. The choice
        /// depends on OriDept.p_EditUse.
        /// </summary>
        public cDept PasteProcessDepts(cDept OriDept, string sProceID)
        {
            try
            {
                if (OriDept == null)
                {
                    return null;
                }
                if (this.TargetFloor == null)
                {
                    return null;
                }
                if (this.OriginFloor == null)
                {
                    return null;
                }
                this.OriginFloor.p_NowProces = OriDept.p_bCode;
                this.TargetFloor.p_NowProces = sProceID;
                cDept newDept=null;
                // With p_EditUse 120 or more, OriDept is cloned together with its tasks and
                // registered in TargetFloor.fDepts under the new code. Dictionary.Add throws if
                // that code is already present.
                if ((int)OriDept.p_EditUse >= 120)
                {
                    newDept = OriDept.Copy_cDept_and_cTask();
                    newDept.p_ProcessID = sProceID;
                    newDept.p_cProce = sProceID;
                    this.TargetFloor.fDepts.Add(newDept.p_bCode, newDept);
                    // The cloned term is dropped, and CopyDeptTerm then supplies the origin's
                    // default term. CopyDeptTerm writes only when the new dept's own p_EditUse is
                    // 120 or more.
                    newDept.m_BudgetTerm = null;                  
                    CopyDeptTerm(OriDept, newDept);
                    CopyFareExpres(OriDept.p_bCode, newDept.p_bCode);
                    if (OriDept.m_Tasks != null)
                    {
                        foreach (cTask oTask in OriDept.m_Tasks)
                        {
                            if (oTask != null)
                            {
                                if (oTask.p_Disable == false)
                                {
                                    // Each enabled task is copied into the new dept, and each
                                    // resource it uses is made present on the target floor with
                                    // its price data compared under the sProceID key.
                                    cTask newTask = oTask.copy_cTask();
                                    this.TargetFloor.AddTaskCollection(newTask, newDept, DataType.o_EditUse_拷貝複製, 0);
                                    if (oTask.m_Resources != null)
                                    {
                                        foreach (cReTask vReSrc in oTask.m_Resources)
                                        {
                                            cResource cResource_1 = OriginFloor.GetReSourceObjWithEp(vReSrc.p_Code);
                                            if (cResource_1 != null)
                                            {
                                                CheckReSource(cResource_1, sProceID);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Below 120, nothing new is created. Every enabled origin dept and task whose
                    // p_bCode also exists on the target gets sProceID and the origin's term
                    // fields. newDept ends up as the lookup result for the last enabled origin
                    // dept, which can be null.
                    if (this.OriginFloor.fDepts != null)
                    {
                        foreach (var aDept in this.OriginFloor.fDepts.Values)
                        {
                            if (aDept != null)
                            {
                                if (aDept.p_Disable == false)
                                {
                                    newDept = this.TargetFloor.GetBillCodeObjWFID(aDept.p_bCode);
                                    if (newDept != null)
                                    {
                                        newDept.p_cProce = sProceID;
                                        CopyDeptTerm(aDept, newDept);
                                    }
                                }
                            }
                        }
                    }
                    if (this.OriginFloor.fTasks != null)
                    {
                        cTask cTask = null;                        
                        foreach (var aTask in this.OriginFloor.fTasks.Values)
                        {
                            if (aTask != null)
                            {
                                if (aTask.p_Disable == false)
                                {
                                    cTask = this.TargetFloor.GetBillCodeTObjWFID(aTask.p_bCode);
                                    if (cTask != null)
                                    {
                                        cTask.p_cProce = sProceID;
                                        CopyDeptTerm(aTask, cTask);
                                    }
                                }
                            }
                        }
                    }

                    if(this.OriginFloor.fResources != null)
                    {
                        foreach(var aResu in this.OriginFloor.fResources.Values)
                        {
                            if(aResu != null )
                            {
                                // Here the term key passed to CheckReSource is the origin dept's
                                // code, not sProceID as in the branch above.
                                CheckReSource(aResu, OriDept.p_bCode);
                            }
                        }
                    }
                }                
                return newDept;

            }
            catch (Exception ex)
            {


                throw ex;
            }
        }
        private cDept GetSameProceDept(cDept cDept_0)
        {
            if (cDept_0 == null)
            {
                return null;
            }
            if (this.TargetFloor.g_ProceChild == null)
            {
                this.TargetFloor.g_ProceChild = new Dictionary<string, cJkProces>();
            }
            foreach (cDept oDept in this.TargetFloor.fDepts.Values)
            {
                if (oDept.p_Name == cDept_0.p_Name && oDept.p_EditUse == cDept_0.p_EditUse)
                {
                    return oDept;
                }
            }
            return null;
        }
        /// <summary>
        /// Pastes the selection under the target dept sParent and returns the depts created
        /// directly beneath it, or null when none were created.
        /// </summary>
        public List<cDept> PasteOriginDepts(string sParent,bool BSchdule)
        {
            try
            {
                if (this.OriginFloor == null)
                {
                    return null;
                }
                if (this.m_CopyDepts == null)
                {
                    return null;
                }
                if (this.m_CopyDepts.Count == 0)
                {
                    return null;
                }
                if (this.TargetFloor == null)
                {
                    return null;
                }
                string str = "";                
                cDept newDept = null;                
                cDept wDept1 =null;               
                cDept wDept = null;
                List<cDept> wList=null;               
                // In the move (移動工程) state, the selection is ignored. Every enabled, priced dept
                // of the origin floor is pasted in p_Order order, each under the target copy of
                // its nearest pasted ancestor, found through p_UpCode, or under sParent when it
                // has none.
                if (this.OriginState == DataType.o_EditUse_移動工程)
                {
                    IOrderedEnumerable<cDept> aSort =
                    from dept in this.OriginFloor.fDepts.Values
                    where dept.p_IsPrice == true && dept.p_Disable == false
                    orderby dept.p_Order select dept;                    
                    foreach (var oDept in aSort)
                    {
                        wDept1 = oDept;
                        str = GetOriginUpperCode(wDept1);                        
                        if (string.IsNullOrEmpty(str))
                        {    
                              
                            str = sParent;
                        }
                        // A dept whose chosen parent is missing from the target is skipped.
                        if (this.TargetFloor.fDepts.ContainsKey(str) == true)
                        {
                            wDept = this.TargetFloor.fDepts[str];
                            // Levels below 50 and levels of 50 or more are not mixed under one
                            // parent. For example, a level-10 dept is skipped when the parent
                            // already has a child at level 60, and a level-60 dept is skipped when
                            // the parent has one at level 10.
                            int level = wDept.GetMaxChildLevel(0,false );
                            if (wDept1.p_Level < 50)
                            {                                
                                if (level >= 50)
                                {
                                    continue;
                                }
                            }
                            else 
                            {
                                if ((level > 0) && (level < 50))
                                {
                                    continue ;
                                }
                            }
                            newDept = this.SetCopyDept(str, wDept1, false);
                            if (newDept != null)
                            {
                                // The new dept's p_UpCode records the origin code. That is how
                                // GetOriginUpperCode finds this copy when a descendant is pasted
                                // later in the order.
                                newDept.p_UpCode = wDept1.p_bCode ;                               
                                if (str == sParent)
                                {
                                    if (wList == null)
                                    {
                                        wList = new List<cDept>();
                                    }                                    
                                    wList.Add(newDept);
                                }
                            }
                        }
                    } 
                }
                else
                {                    
                    // A same-floor EditHeavyShow copy is switched to p_copy before pasting. This
                    // also clears PriceResS and moves PasteTask and SetCopyDept off their
                    // EditHeavyShow paths.
                    if (this.OriginFloor == this.TargetFloor && this.OriginState == DataType.o_EditUse_EditHeavyShow)                    
                    {
                        this.OriginState = DataType.p_copy;
                    }                    
                    foreach (cDept aDept in this.m_CopyDepts)
                    {
                        wDept1 = aDept;
                        newDept = this.SetCopyDept(sParent, wDept1, false);                        
                        // The first dept that fails to paste stops the loop, and the list keeps
                        // only the depts pasted before it. A task-mode selection pastes its tasks
                        // under sParent, gets null back, and so returns null.
                        if (newDept == null)
                        {
                            break;
                        }
                        newDept.p_UpCode = wDept1.p_bCode;                       
                        if (wList == null)
                        {
                            wList = new List<cDept>();
                        }
                        wList.Add(newDept);
                    }
                }

                // ChangeDeptBond is called on the target in both branches, once all pasting is
                // done.
                this.TargetFloor.ChangeDeptBond();                
                return wList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
         }

        /// <summary>
        /// 用來取得使用的工程項目專用碼
        /// </summary>
        /// <param name="cDept_0"></param>
        /// <returns></returns>
        private string GetOriginUpperCode(cDept cDept_0)
        {
            // Walks up the origin parent chain by p_Parent. At each ancestor code it scans the
            // target for a dept whose p_UpCode equals that code and returns the target dept's
            // code. It returns "" when the chain ends or an ancestor cannot be found on the origin
            // floor.
            string cUpperCode = cDept_0.p_Parent ;            
            cDept cSearchDept;
            string rResult;
            while (!string.IsNullOrEmpty(cUpperCode))
            {
                foreach (cDept oDept in this.TargetFloor.fDepts.Values)
                {
                    if (oDept.p_UpCode == cUpperCode)
                    {
                        rResult = oDept.p_bCode;
                        return rResult;
                    }
                }
                cSearchDept = this.OriginFloor.GetBillCodeObjWFID(cUpperCode);
                if (cSearchDept == null)
                {
                    break ;
                }
                cUpperCode  = cSearchDept.p_Parent ;                
            }
            rResult = "";
            return rResult;
        }
        /// <summary>
        /// 設定複製專案
        /// </summary>
        /// <param name="string_0"></param>
        /// <param name="cDept_0"></param>
        /// <param name="bool_0"></param>
        /// <returns></returns>
        private cDept SetCopyDept(string string_0, cDept cDept_0, bool bool_0)
        {
            // Recursively pastes one dept (cDept_0) under the target code string_0 and returns the
            // created target dept, or null on failure. A null result from any child aborts the
            // whole branch.
            try
            {
                if (cDept_0 == null)
                {
                    return null;
                }
                cDept newDept = null;
                cDept cResult = null;
                string sConvert;
                string sReturn;
                sReturn = "";                                
                if (cDept_0.p_IsTask == false)
                {
                    // On a target whose p_Type is not 2, a dept at level 50 or more is not
                    // created. Its tasks are pasted straight under string_0 and the method returns
                    // null, which also stops a recursive parent or the caller's loop.
                    if (this.TargetFloor.p_Type != 2 && cDept_0.p_Level >= 50)
                    {
                        if (cDept_0.m_Tasks != null)
                        {
                            PasteTask(string_0, cDept_0.m_Tasks);
                        }                        
                        return null ;
                    }
                    // The budget formula is loaded on the origin floor only when the dept has no
                    // term of its own, is at level 50 or more, and the origin floor has not
                    // already picked all formulas.
                    if (cDept_0.GetBudgetTerm(null, false) == null && cDept_0.p_Level >= 50 && this.OriginFloor.PickAllFormulas == false )
                    {
                        OriginFloor.GetBudgetFormula(cDept_0.p_bCode);
                    }
                    newDept = cDept_0.copy_cDept(false, false, false);
                    newDept.p_ParentDept = null;
                    newDept.p_Parents = 6;
                    // When bool_0 is set, the name is converted through PathBillDB. An empty
                    // conversion blanks p_bName. Otherwise the old name is replaced inside p_Code
                    // as well; for example, code "X-A1" with name "A1" converted to "B2" becomes
                    // "X-B2".
                    if (bool_0)
                    {
                        sConvert = this.TargetFloor.PathBillDB.GetConvertBill(newDept.p_bName);
                        if (string.IsNullOrEmpty(sConvert))
                        {
                            newDept.p_bName = "";
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(newDept.p_Code))
                            {
                                newDept.p_Code = newDept.p_Code.Replace(newDept.p_bName, sConvert);
                            }
                            newDept.p_bName = sConvert;
                        }
                    }
                    // AddItemDept returns the code the dept received on the target. Looking that
                    // code up confirms the insert, and it is the code that children and tasks are
                    // attached to.
                    sReturn = TargetFloor.AddItemDept(newDept, string_0, this.OriginState, -1);

                    cResult = this.TargetFloor.GetBillCodeObjWFID (sReturn);
                    if (cResult == null)
                    {
                        return null;
                    }
                    newDept.p_CheckRepeat = true;
                    // Outside the move state, children are pasted here recursively. In the move
                    // state they are not recursed, because PasteOriginDepts visits every origin
                    // dept itself.
                    if (this.OriginState != DataType.o_EditUse_移動工程)
                    {
                        if ((int)this.TargetFloor.p_EditUse >= 120)
                        {
                            // With target p_EditUse 120 or more, the target code of a level-1 dept
                            // is kept in m_ExtraID for the price terms that CheckReSource writes
                            // later, and the term and fare expressions are copied.
                            if (cDept_0.p_Level == 1)
                            {
                                this.m_ExtraID = sReturn;
                            }

                            CopyDeptTerm(cDept_0, newDept);
                            CopyFareExpres(cDept_0.p_bCode, newDept.p_bCode);
                        }
                        if (cDept_0.m_Dept != null)
                        {
                            foreach (cDept oneDept in cDept_0.m_Dept)
                            {
                                if (this.SetCopyDept(sReturn, oneDept, bool_0) == null)
                                {
                                    return null;
                                }
                            }
                        }
                    }

                    // The dept's own tasks are pasted under its new code. A false result from
                    // PasteTask does not fail the dept.
                    if (cDept_0.m_Tasks != null)
                    {
                        PasteTask(sReturn, cDept_0.m_Tasks);
                    }
                }
                else if (cDept_0.m_Tasks != null)
                {
                    PasteTask(string_0, cDept_0.m_Tasks);
                }
                return cResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 複製預算內含的工料
        /// </summary>
        /// <param name="string_0"></param>
        /// <param name="list_0"></param>
        /// <returns></returns>
        private bool PasteTask(string string_0, List<cTask> list_0)
        {
            // Returns false when there is nothing to paste, or as soon as one added task cannot be
            // found on the target. Tasks pasted before that point stay on the target.
            try
            {
                if (this.OriginFloor == null)
                {
                    return false;
                }
                if (list_0 == null)
                {
                    return false;
                }
                if (list_0.Count == 0)
                {
                    return false;
                }
                cTask task1;
                string str;
                string sBillCode;
                string sBillSign;
                foreach (cTask oTask in list_0)
                {
                    if (oTask != null)
                    {
                        if (oTask.p_Disable == false)
                        {
                            // Only enabled tasks are copied, and of those only priced ones unless
                            // the origin floor's p_Type is 2.
                            if (this.OriginFloor.p_Type == 2 || oTask.p_IsPrice == true)
                            {
                                if (oTask.GetBudgetTerm(null, false) == null)
                                {
                                    OriginFloor.GetBudgetFormula(oTask.p_bCode);//工料公式號碼                                
                                }
                                task1 = oTask.copy_cTask();
                                task1.p_ParentDept = null;
                                task1.p_CheckRepeat = true;
                                task1.p_Parents = 6;
                                // The bill code and bill sign are saved from the origin task and
                                // written back onto the inserted task after AddItemTask, so the
                                // team and sub-task links that ConvertTeamDept reads carry over.
                                sBillCode = oTask.p_BillCode;
                                sBillSign = oTask.p_BillSign;
                                // Resource codes are translated only between different floors. A
                                // same-floor copy keeps the original codes.
                                if (this.OriginFloor != this.TargetFloor)
                                {
                                    TransitionJoinRes(task1, false);
                                }
                                // The insert mode is AddTask only for a same-floor EditHeavyShow
                                // copy. Every other state, p_copy included, inserts with the 移動工程
                                // mode.
                                if (this.OriginFloor == this.TargetFloor && this.OriginState == DataType.o_EditUse_EditHeavyShow)
                                {
                                    str = this.TargetFloor.AddItemTask(task1, string_0, DataType.o_EditUse_AddTask, -1);
                                }
                                else
                                {
                                    str = this.TargetFloor.AddItemTask(task1, string_0, DataType.o_EditUse_移動工程, -1);
                                }
                                cTask cTask_1 = this.TargetFloor.GetBillCodeTObjWFID (str);
                                if (cTask_1 == null)
                                {
                                    return false;
                                }
                                // p_UpCode ties the pasted task back to its origin task.
                                cTask_1.p_UpCode = oTask.p_bCode;
                                cTask_1.p_BillCode = sBillCode;
                                cTask_1.p_BillSign = sBillSign;

                                if ((int)this.TargetFloor.p_EditUse >= 120)
                                {
                                    CopyDeptTerm(oTask, cTask_1);
                                    CopyFareExpres(oTask.p_bCode, cTask_1.p_bCode);
                                }
                            }
                        }
                    }
                }
                return true;
 
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 新增或更新來原資源
        /// </summary>
        /// <param name="aTask"></param>
        /// <param name="BWeb"></param>
        public void TransitionJoinRes(cTask aTask, bool BWeb)
        {
            // Re-codes the resources of a task being pasted across floors. Every exception is
            // swallowed, so a failure leaves the remaining resources unchanged.
            try
            {
                if (this.TargetFloor == null)
                {
                    return;
                }
                if (aTask == null)
                {
                    return;
                }
                if (this.OriginFloor == null)
                {
                    return;
                }
                if (aTask.m_Resources == null)
                {
                    return;
                }
                cResource cResource_0 = null;
                cResource cResource_1 = null;
                string NewResCode = "";
                if (this.PriceResS == null)
                {
                    this.PriceResS = new Dictionary<string, cResource>();
                }

                foreach (cReTask vReSrc in aTask.m_Resources)
                {
                    // Resources that the origin floor cannot resolve are left untouched.
                    cResource_0 = OriginFloor.GetReSourceObjWithEp(vReSrc.p_Code);
                    if (cResource_0 != null)
                    {
                        // With target p_EditUse 120 or more, the resource keeps its code and is
                        // only copied or updated on the target under the task's process ID.
                        if ((int)this.TargetFloor.p_EditUse >= 120)
                        {
                            CheckReSource (cResource_0 , aTask.p_ProcessID);
                        }
                        else
                        {

                            string bOldCode = cResource_0.p_Code;
                            // Otherwise the target code comes from the cache or from
                            // GetCompareResu. It replaces the code only when it is non-empty and
                            // differs ignoring case, and the task is marked priced either way.
                            if (PriceResS.ContainsKey(bOldCode))
                            {
                                cResource_1 = this.PriceResS[bOldCode];
                                NewResCode = cResource_1.p_NewCode;
                            }
                            else
                            {
                                NewResCode = GetCompareResu(cResource_0, BWeb);
                            }
                            if (string.IsNullOrEmpty(NewResCode) == false)
                            {
                                if (String.Compare(bOldCode, NewResCode, true) != 0)
                                {
                                    vReSrc.p_Code = NewResCode;
                                }
                            }
                            aTask.p_IsPrice = true;
                        }
                    }
                }
            }
            catch
            {
            }

        }
        

        /// <summary>
        /// Finds or creates the target resource for an origin resource and returns its target code.
        /// It returns null on missing input or any exception.
        /// </summary>
        private string GetCompareResu(cResource cResource_0, bool BWeb)
        {            
            try
            {
                if (this.TargetFloor == null)
                {
                    return null;
                }
                if (cResource_0 == null)
                {
                    return null;
                }
                if (this.TargetFloor.fResources == null)
                {
                    this.TargetFloor.fResources = new Dictionary<string, cResource>();
                }
                cResource nResu = null;
                if (this.PriceResS == null)
                {
                    this.PriceResS = new Dictionary<string, cResource>() ;
                }
                // A code that has already been translated returns its cached new code without
                // another search.
                if (this.PriceResS.ContainsKey(cResource_0.p_Code) == true)
                {
                    nResu = this.PriceResS[cResource_0.p_Code];
                    return nResu.p_NewCode ;
                }
                cResource cResource_1;
                string outStr;
                string NewCode  = cResource_0.p_Code ;
                outStr = cResource_0.p_Code ;
                int imode;
                bool bool_2 = false;
                // imode is 0 when called for the web and 2 otherwise; it is passed to the target's
                // CalculateResource.GetCompareResu.
                if (BWeb == true)
                {
                    imode = 0;
                }
                else
                {
                    imode = 2;
                }
                if (this.TargetFloor.gCalculateResource == null)
                {
                    this.TargetFloor.gCalculateResource = new CalculateResource();
                }
                cResource_1 = this.TargetFloor.gCalculateResource.GetCompareResu(cResource_0, imode, ref bool_2);
                if (cResource_1 != null)
                {
                    // A matching target resource is used only when GetReEmploy accepts the origin
                    // resource. When it does, the mapping is cached and the match's code is
                    // returned.
                    if (this.TargetFloor.gCalculateResource.GetReEmploy(cResource_0) == false)
                    {
                        cResource_1 = null;
                    }
                    else
                    {
                        SetCopyResCode(cResource_0, outStr, cResource_1.p_Code);
                    }
                }

                // With no usable match, a copy of the origin resource is made and its
                // sub-resources are re-coded first, through SubreSourceRenew, which calls back
                // into this method. The copy is then given a new ID and added to the target unless
                // that ID already exists there.
                if ((cResource_1 == null))
                {
                    cResource_1 = cResource_0.copy_cResource();
                    if (cResource_1.m_ReTask != null)
                    {
                        SubreSourceRenew(cResource_1, BWeb);
                    }
                    NewCode = this.TargetFloor.gCalculateResource.GetNewResourceID(cResource_1, true);
                    if( this.TargetFloor.fResources.ContainsKey(NewCode ) ==false)
                    {
                        this.TargetFloor.AddTolRes(cResource_1, NewCode);
                    }
                    
                    SetCopyResCode(cResource_0, outStr, NewCode);
                    return NewCode;
                }
                return cResource_1.p_Code;
            }
            catch
            {
                return null;
            }
        }
        private void SubreSourceRenew(cResource cResource_0,bool BWeb)
        {
            // Re-codes each sub-resource entry of cResource_0 to its target code, using the cache
            // or GetCompareResu. Entries the origin cannot resolve are kept as they are, and
            // exceptions are swallowed.
            try
            {
                if (cResource_0 == null)
                {
                    return;
                }
                if (this.OriginFloor == null)
                {
                    return;
                }
                if (cResource_0.m_ReTask == null)
                {
                    return ;
                }
                cResource nResource =null;
                cResource cResource_1 = null;
                string outStr ="";
                string NewCode = "";
                if (this.PriceResS == null)
                {
                    this.PriceResS = new Dictionary<string, cResource>();
                }
                foreach (cReTask aResouce in cResource_0.m_ReTask)
                {
                    nResource = this.OriginFloor.GetReSourceObjWithEp(aResouce.p_Code);
                    if (nResource != null)
                    {
                        outStr = aResouce.p_Code;
                        if (this.PriceResS.ContainsKey(aResouce.p_Code) == true)
                        {
                            cResource_1 = this.PriceResS[aResouce.p_Code];
                            NewCode = cResource_1.p_NewCode;
                        }
                        else
                        {
                            NewCode = GetCompareResu(nResource, BWeb);
                        }
                        if (string.IsNullOrEmpty(NewCode) == false)
                        {
                            if (String.Compare(outStr, NewCode, true) != 0)
                            {
                                aResouce.p_Code = NewCode;
                            }
                        }

                    }
                }
                
            }
            catch
            {
            }
        }
        /// <summary>
        /// Records that code string_0 maps to string_1. A fresh cResource is stored, and the passed
        /// resource is used only for its null check. An existing entry for the same old code is
        /// kept.
        /// </summary>
        private void SetCopyResCode(cResource cResource_0, string string_0, string string_1)
        {
            if (cResource_0 != null)
            {
                cResource_0 = new cResource();
                cResource_0.p_Code = string_0;
                cResource_0.p_NewCode = string_1;
                if (this.PriceResS.ContainsKey(cResource_0.p_Code) == false)
                {
                    this.PriceResS.Add(cResource_0.p_Code, cResource_0);
                }
            }
        }
        /// <summary>
        /// Makes sure the target has the resource under the same code, adding a copy if it is
        /// missing. If the origin's price term for key string_0 differs in unit price from the
        /// target's default term, it writes fare price and amount into the target term keyed by
        /// m_ExtraID, and repeats this for each sub-resource.
        /// </summary>
        private void CheckReSource(cResource cResource_0, string string_0)
        {
            if (cResource_0 != null)
            {
                cResource cResource_00 = null;
                if (this.TargetFloor.fResources.ContainsKey(cResource_0.p_Code) == false)
                {
                    cResource_00 = cResource_0.copy_cResource();
                    this.TargetFloor.AddTolRes(cResource_00, cResource_0.p_Code);
                }
                else
                {
                    cResource_00 = this.TargetFloor.fResources [cResource_0.p_Code];
                }

                cResouceTerm cResouceTerm1 = cResource_0.GetBudgetTerm(string_0, false);
                if (cResouceTerm1 != null)
                {
                    cResouceTerm cResouceTerm2 = cResource_00.GetBudgetTerm("", false);
                    // For example, an origin term priced 12 against a target default of 10
                    // triggers the update. Equal prices leave the target and the sub-resources
                    // unchanged.
                    if (cResouceTerm1.p_UnitPrice != cResouceTerm2.p_UnitPrice)
                    {
                        cResouceTerm2 = cResource_00.GetBudgetTerm(this.m_ExtraID,true);
                        cResouceTerm2.p_FareUnitPrice = cResource_0.p_RawUnitPrice;
                        cResouceTerm2.p_FareAmount = cResource_0.p_FareAmount;
                        if (cResource_0.m_ReTask != null)
                        {
                            foreach (cReTask VReSrc in cResource_0.m_ReTask)
                            {
                                cResource nReSrc = this.OriginFloor.GetReSourceObjWithEp(VReSrc.p_Code);
                                CheckReSource(nReSrc, string_0);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 將來源樓層中屬於來源專用碼的費用算式，複製到目的樓層並改用目的專用碼
        /// </summary>
        /// <param name="string_0"></param>
        /// <param name="string_1"></param>
        private void CopyFareExpres(string string_0, string string_1)
        {
            // Nothing is copied unless both floors have fare data and the origin has fare items.
            if (this.TargetFloor == null || this.TargetFloor.p_Fare == null)
            {
                return;
            }
            if (this.OriginFloor == null || this.OriginFloor.p_Fare == null)
            {
                return;
            }
            if (this.OriginFloor.p_Fare.m_FareItems == null)
            {
                return;
            }
            cFareExpre newExpre = null;
            foreach (cFareItem aItem in this.OriginFloor.p_Fare.m_FareItems.Values)
            {
                // Disabled fare items are skipped. Every expression of an enabled item bound to
                // string_0 is copied, so several matches give several new expressions.
                if (aItem != null && aItem.p_Disable == false && aItem.m_Expres != null)
                {
                    foreach (cFareExpre aExpre in aItem.m_Expres.Values)
                    {
                        if (aExpre.p_bCode == string_0)
                        {
                            newExpre = aExpre.copy_cFareExpre();
                            newExpre.p_bCode = string_1;
                            this.TargetFloor.p_Fare.AddFareExpre(newExpre);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies quantity, formula, remark, amount and unit fields from cBudget_0 to cBudget_1,
        /// then adds the source's default term to the destination under a null key. Nothing happens
        /// when either side is null or the destination's own p_EditUse is below 120.
        /// </summary>
        private void CopyDeptTerm(cBudget cBudget_0, cBudget cBudget_1)
        {
            if (cBudget_0 == null)
            {
                return;
            }
            if (cBudget_1 == null)
            {
                return;
            }
            if ((int)cBudget_1.p_EditUse < 120)
            {
                return;
            }
            cBudget_1.p_TaskNum = cBudget_0.p_TaskNum;
            cBudget_1.p_AdditOW = cBudget_0.p_AdditOW;
            cBudget_1.p_Remark = cBudget_0.p_Remark;
            cBudget_1.p_UnitFormula = cBudget_0.p_UnitFormula;
            cBudget_1.p_RemarkP = cBudget_0.p_RemarkP;
            cBudget_1.p_TaskAmount = cBudget_0.p_TaskAmount;
            cBudget_1.p_TotalAmount = cBudget_0.p_TotalAmount;
            cBudget_1.p_EP = cBudget_0.p_EP;
            cBudget_1.p_Note = cBudget_0.p_Note;
            cBudget_1.p_Unit = cBudget_0.p_Unit;
            cBudget_1.AddBudgetTerm(null, cBudget_0.GetBudgetTerm(null, true));
        }

        #endregion
    }
}
