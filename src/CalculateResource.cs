/*
 * Gathers the resources of the current floor's tasks into per-department pools and works out price
 * differences, owner-supplied totals and PHB prices from them. CalculatePactRes resets the floor's
 * resources, rebuilds the "Ba" pool through RenewalFloorRes, then sums CalculateDiFare results
 * into floor totals. RenewalFloorRes sends each task through CollectTaskRes into the recursive
 * CollectRtChild, then expands PHB entries with CollectWaitPHBs. Shared state is the NowFloor
 * object plus the mCalculateTermID and iDigits fields derived from it, and CollectTaskRes rewrites
 * the term before each CollectRtChild call, so call order decides the term. A second group renames
 * or clones resources, rewires task references from an old ID to a new one, queues affected PHB
 * resources in NowFloor.WaitPHBs and recalculates them through CalculateWaitPHBs and CalculatePHB,
 * while PlusResou and AutoPlusRes add, change or disable adjustment sub-items on a task.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

using cJkBasicObject;

namespace evroLio
{
    /// <summary>
    /// 资源计算组
    /// </summary>
    public class CalculateResource
    {
        /// <summary>
        /// 计算工程资源
        /// </summary>
        public CalculateResource()
        {
            
        }
        /// <summary>
        /// The finalizer only drops the floor reference; going through the setter with null skips
        /// the digit and term updates, because those run only for a non-null floor.
        /// </summary>
        ~CalculateResource()
        {
            NowFloor = null;
        }
        /// <summary>
        /// Rounding precision for money amounts in CollectRtChild and CalculateDiFare; 2 by default
        /// and switched by the NowFloor setter to 6 when the floor's mFloorDType is above 4, back
        /// to 2 otherwise.
        /// </summary>
        int iDigits = 2;
        /// <summary>
        /// Backing field of NowFloor; CollectTaskRes and CollectRtChild read it directly as
        /// mNowFloor, which is the same object as NowFloor.
        /// </summary>
        cValidFloor mNowFloor = null;
        /// <summary>
        /// 当前计算工程
        /// </summary>
        public cValidFloor NowFloor
        {
            get
            {
                return mNowFloor;
            }
            set
            {
                mNowFloor = value;
                if (mNowFloor != null)
                {
                    // Example: an mFloorDType of 5 gives six decimal places and 4 or less gives
                    // two; assigning null leaves both iDigits and the working term as they were.
                    if (mNowFloor.mFloorDType > 4) iDigits = 6; else iDigits = 2; 
                    // Each non-null assignment resets the working term to the floor's project
                    // term, discarding any term chosen by earlier calculations.
                    mCalculateTermID = mNowFloor.ProjTermID;
                    
                }
            }
        }
        /// <summary>
        /// 仅加载数据,实时值 为 work2/正常值为 work1
        /// </summary>
        public bool OnlyTest
        {
            get
            {
                return mOnlyTest;
            }
            set
            {
                mOnlyTest = value;
            }
        }
        bool mOnlyTest = false;
        /// <summary>
        /// Working term ID passed to ResetRefValueAllType and StepRefPrice; written by the NowFloor
        /// setter, CalculatePactRes and every branch of CollectTaskRes, so it holds whichever term
        /// was set last.
        /// </summary>
        string mTermID = "";
        string mCalculateTermID
        {
            get
            {
                return mTermID;
            }
            set
            {
                mTermID = value;
                
            }
        }
        /// <summary>
        /// 合同计算专业
        /// </summary>
        /// <param name="vTermID"></param>
        public void CalculatePactRes(string vTermID)
        {
            try
            {
                // Nothing is computed and the floor totals are left untouched unless a floor, its
                // department map and its resource pool all exist.
                if (NowFloor == null) return;
                if(NowFloor.fDepts==null) return;
                if(NowFloor.fResources==null) return;
             
                // A null vTermID falls back to the project term; an empty string is kept as given
                // and used as the term.
                if (vTermID == null)
                {
                    mCalculateTermID = NowFloor.ProjTermID;
                }
                else
                {
                    mCalculateTermID = vTermID;
                }
                if (mCalculateTermID == null)
                    mCalculateTermID = NowFloor.ProjTermID;
                // Both floor totals are zeroed before accumulation so a repeated call recomputes
                // them instead of adding to the previous result.
                NowFloor.mResDifference = 0;
                NowFloor.mResOwner = 0;
               
                //重新初始化所有资源的加载价
             
                foreach (cJkBasicObject.cResource pResu in NowFloor.fResources.Values)
                {
                    // The reset runs over every resource in the floor pool, not only those later
                    // found in the Ba department, and uses the term chosen above.
                    pResu.ResetRefValueAllType(mCalculateTermID, true);
                }
                // The current eIsAnaly setting is saved and forced to 1 while the pool is built;
                // each later exit, including the two early returns below, writes the saved value
                // back before leaving.
                int tkm = NowFloor.GetDataContain(cEnumValid.eIsAnaly); // save IsAnaly
                NowFloor.SetDataContain(cEnumValid.eIsAnaly, 1);
                // The sums below are taken only from the department with key "Ba"; without it the
                // method restores the setting and ends with zero totals.
                cJkBasicObject.cDept baDept= NowFloor.Depts("Ba");
                if (baDept == null) { NowFloor.SetDataContain(cEnumValid.eIsAnaly, tkm); return; }
                // Rebuilds the Ba pool including PHB expansion (NoCollectPHB false); the returned
                // flag is not checked, so the loop sums whatever pool the rebuild left behind.
                RenewalFloorRes(baDept, false);
                if (baDept.fResources == null)
                { NowFloor.SetDataContain(cEnumValid.eIsAnaly, tkm); return; }
                // Each pool entry adds either to mResOwner (owner resources) or to mResDifference
                // (all other resources); null entries and entries without a resource add nothing.
                foreach (cJkBasicObject.vResource vResu in baDept.fResources.Values)
                {
                    if (vResu != null)
                    {
                        if (vResu.mResource != null)
                        {
                            if (vResu.mResource.mOwnerRes)
                            {
                                // Owner resources add a negative amount: quantity times the
                                // resource's ValueFormat(1, 6) price, negated and rounded to 2
                                // places. Example: mFactAmount 10 and price 3.456 add -34.56 to
                                // mResOwner.
                                NowFloor.mResOwner += Math.Round(vResu.mFactAmount * vResu.mResource.ValueFormat(1, 6) * -1.0, 2);
                            }
                            else
                            {
                                // CalculateDiFare with CalType 0 and no task rewrites the entry's
                                // price fields and mYDif and returns mYDif; only a non-zero
                                // difference is added, which gives the same sum as adding every
                                // return value.
                                if (CalculateDiFare(vResu, 0, null) != 0)
                                {
                                    NowFloor.mResDifference += vResu.mYDif;
                                }
                            }
                        }
                    }
                }
                // Restores the eIsAnaly value saved before the pool was built.
                NowFloor.SetDataContain(cEnumValid.eIsAnaly, tkm);// backup
            }
            catch (Exception er)
            {
                throw er;
            }
        }
        /// <summary>
        /// 生成资源集合
        /// </summary>
        /// <param name="RenDept">工料机结构专业</param>
        /// <param name="NoCollectPHB">非生成配合比资源</param>
        public bool RenewalFloorRes(cJkBasicObject.cDept RenDept, bool NoCollectPHB)
        {
            // Returns true only when the pool was rebuilt; each guard failure returns false, and
            // any exception is shown in a message box and also returns false instead of reaching
            // the caller.
            List<cJkBasicObject.cTask> tkTasks = null;
            List<cJkBasicObject.vResource> waitPHBs = null;
            try
            {
                if (NowFloor == null) return false;
                
                // A null department falls back to the floor's ResourceDept.
                if (RenDept == null)
                    RenDept = NowFloor.ResourceDept;
                if (RenDept == null) return false;
               
                // Departments with IS1Catalog return before the reset below, so their existing
                // pool stays as it was.
                if (RenDept.IS1Catalog)//如果是目录节点,则返回
                    return false;
             
                // The pool is replaced by an empty dictionary before the remaining checks, so a
                // later false return, such as a null floor pool, still leaves the department with
                // an empty pool.
                RenDept.fResources = new Dictionary<string, vResource>();

                if (NowFloor.fResources == null)
                    return false;
                if (NowFloor == null)
                    return false;
                // IsALLSub departments use their own task list; other departments first load all
                // tables, then take every floor task when Contain is eCollectDB, or the subset
                // GetRenewalTasks returns.
                if (RenDept.IsALLSub)
                    tkTasks = RenDept.mTasks;
                else
                {                    
                    NowFloor.ReadCompleteDB((int)cEnumDBContain.eAllTable, OpenBudgetType.Form);
                    if (RenDept.Contain == (int)cEnumDataContain.eCollectDB)   //采集数据
                        tkTasks = NowFloor.fTasks.Values.ToList();
                    else tkTasks = NowFloor.GetRenewalTasks(RenDept);
                }
                if (tkTasks == null) return false;
                // Null tasks, tasks the floor treats as project tasks and tasks without sub-items
                // are skipped, since CollectTaskRes would find nothing to collect in them.
                foreach (cJkBasicObject.cTask sTask in tkTasks)
                {
                    if (sTask == null) continue;
                    if (NowFloor.TaskIsProject(sTask)) continue;           
                    if (sTask.mReTasks == null) continue;//计算含量

                    // The department's pool dictionary is passed down and filled in place by
                    // CollectRtChild, so all tasks accumulate into the same entries.
                    CollectTaskRes(sTask, RenDept,"");
                }
                if (RenDept.fResources == null)
                    return false;
                // Second phase, skipped when NoCollectPHB is true: entries whose resource has an
                // mReParent become PHB candidates, except resources with mContain 7 or Contain 9.
                if (NoCollectPHB == false)
                {
                    // Candidates are copied to a list first because CollectWaitPHBs adds entries
                    // to RenDept.fResources, and adding to a dictionary while enumerating it
                    // throws.
                    foreach (cJkBasicObject.vResource vResu in RenDept.fResources.Values)
                    {
                        if (vResu.mResource == null) continue;
                        if (vResu.mResource.mContain == 7) continue;//剔除总价构成的资源项
                        if (vResu.mResource.Contain == 9) continue;//剔除临时的定额组成资源
                        if (vResu.mResource.mReParent != null)
                        {
                            if (waitPHBs == null)
                                waitPHBs = new List<cJkBasicObject.vResource>();
                            waitPHBs.Add(vResu);
                        }
                    }
                    if (waitPHBs != null)
                    {
                        CollectWaitPHBs(RenDept, waitPHBs); // 重新计算配合比抚价与编制单价
                    }
                }
                if (RenDept.fResources == null) RenDept.fResources = new Dictionary<string, vResource>();
                // ResourceisOk is cleared after each successful rebuild; guard failures and errors
                // leave it unchanged.
                RenDept.ResourceisOk = false;
            }
            catch (Exception er)
            {
                MessageBox.Show("生成资源集合错误！" + "\n" + er.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                waitPHBs = null;
                tkTasks = null;
            }
            return true;
        }

        /// <summary>
        /// 收集定额单资源
        /// </summary>
        /// <param name="sTask"></param>
        /// <param name="aDept"></param>
        /// <param name="BSchedule"></param>
        public void CollectTaskRes(cJkBasicObject.cTask sTask, cDept aDept, string BSchedule)
        {
            string aFloorAll = null;
            try
            {
                if (sTask == null) return;
                if (sTask.mReTasks == null) return;
                aFloorAll = sTask.FloorAllSect;
                // Picks the quantity and the term under which the task's sub-items are priced
                // according to the floor's price sort, then hands both to CollectRtChild; a zero
                // quantity collects nothing.
                double dTFactNum = 0;
                // Speed-add pricing needs g_ProceChild; without it the task is skipped.
                if (NowFloor.mPriceSort == cEnumFactType.eFTSpeedAddPrice)
                {
                    if (NowFloor.g_ProceChild == null)
                        return;
                    // Only when SetgScheduleCalType returns 0 or less is the task collected, once
                    // per ePart process with that part's own quantity; parts whose quantity is 0
                    // are skipped.
                    if (NowFloor.SetgScheduleCalType(sTask) <= 0)
                    {
                        foreach (cJkProces mPartPro in NowFloor.g_ProceChild.Values)
                        {
                            if (mPartPro == null) continue;
                            if (mPartPro.mProType != cEnumProcessType.ePart) continue;
                            dTFactNum = mNowFloor.GetTaskFactAmount(sTask, mPartPro.PartID);
                            if (dTFactNum == 0) continue;
                            // The term is overwritten for each part, so StepRefPrice inside
                            // CollectRtChild books values under that part's ID, and after the loop
                            // the field holds the last part's ID.
                            mCalculateTermID = mPartPro.PartID;
                            CollectRtChild(sTask.mReTasks, aDept.fResources, sTask, dTFactNum, null);

                        }
                    }
                }
                else if (NowFloor.mPriceSort == cEnumFactType.eFTNormalPrice || NowFloor.mPriceSort == cEnumFactType.eFTLoadPrice)
                {
                    // Normal and load pricing take the quantity for the project term but price
                    // under the department's term.
                    dTFactNum = mNowFloor.GetTaskFactAmount(sTask, NowFloor.ProjTermID);
                    if (dTFactNum == 0)
                        return;
                    mCalculateTermID = aDept.TermID;                    
                    CollectRtChild(sTask.mReTasks, aDept.fResources, sTask, dTFactNum, null);
                }
                else
                {
                    // Any other price sort asks for the quantity with a null term and prices under
                    // the task's own term.
                    dTFactNum = mNowFloor.GetTaskFactAmount(sTask, null);
                    if (dTFactNum == 0)
                        return;
                    mCalculateTermID = sTask.TermID;
                    CollectRtChild(sTask.mReTasks, aDept.fResources, sTask, dTFactNum, null);
                }
            }
            catch(Exception er)
            {
                throw er;
            }
        }
         /// <summary>
         /// 
         /// </summary>
         /// <param name="mRtChild">Rt集体</param>
         /// <param name="sTask"></param>
         /// <param name="dTFactNum"></param>
         /// <param name="ReParent"></param>
         /// <param name="mReChild"></param>
        public void CollectRtChild(List<cJkBasicObject.cReTask> mRtChild, Dictionary<string, vResource> mReChild,
            cJkBasicObject.cTask sTask, double dTFactNum,  cReTask ReParent)
        {
            // Walks one level of sub-items, recursing into grouping items, and either adds
            // quantities and price parts to the mReChild pool or, under speed-add pricing, steps
            // the resource's reference prices instead of pooling.
            if (NowFloor == null) return;
            double bb;
            double df;
            double dDxSum;
            cJkBasicObject.vResource vResu = null;
            double fNum;
            double NewPrice;
            cJkBasicObject.cResource aResu = null;
            double aFact = 0;
            dDxSum = 0;
            double dChildNum;
            try
            {
                if (sTask == null)
                    return;
                // A null pool is replaced by a fresh local dictionary, so results from that call
                // and its recursion stay local to it; callers that want the totals pass the
                // department pool.
                if (mReChild == null)
                    mReChild = new Dictionary<string, vResource>();
                foreach (cJkBasicObject.cReTask Rt in mRtChild)
                {                  
                    // Sub-items with mContain 6 or above and items flagged mIsAdmin are skipped;
                    // AutoPlusRes sets mIsAdmin to switch an item off.
                    if (Rt.mContain >= 6 || Rt.mIsAdmin) continue;                   
                    // At top level (ReParent null) only items without a parent ID are taken;
                    // during recursion every item of the child list is taken, so items with a
                    // parent ID are counted only when reached through a parent's mReTasks.
                    if ((ReParent != null || string.IsNullOrEmpty(Rt.mReParentReId)))
                    {
                        // The resource is bound lazily by mReResID through RenewResouce; an item
                        // with an empty ID stays unbound and the check below skips it.
                        if (Rt.mResource == null)
                        {
                            if (string.IsNullOrEmpty(Rt.mReResID))
                            {
                                Rt.mResource = null;
                            }
                            else Rt.mResource = NowFloor.RenewResouce(Rt.mReResID, false);
                        }
                        
                        if (Rt.mResource != null)
                        {
                            #region 收集并计算人材机资源
                            // mRtSort 20 to 23 marks a grouping item that adds nothing itself; its
                            // children are collected with the quantity scaled by both factors.
                            // Example: task quantity 5, mFactorNum 2 and mReFactorNum 0.5 give a
                            // child quantity of 5.
                            if (Rt.mRtSort >= 20 && Rt.mRtSort <= 23)
                            {
                                if (Rt.mReTasks != null)
                                {
                                    dChildNum = dTFactNum * Rt.mFactorNum * Rt.mReFactorNum;
                                    CollectRtChild(Rt.mReTasks, mReChild, sTask, dChildNum, Rt);
                                }
                            }
                            else
                            {
                                // dDxSum is the task quantity times the task's factor for this
                                // resource and drives the price parts below, while the pooled
                                // quantity fNum comes from GetRtFactAmount.
                                dDxSum = dTFactNum * sTask.GetRtFactNum(Rt.mResource);
                                // Only items with mContain 0 or 1 are collected; values 2 to 5
                                // pass the earlier filter but add nothing here.
                                if (Rt.mContain < 2)
                                {
                                    // aFact is the amount for a unit quantity (argument 1) and is
                                    // later passed to AutoRefreshPcAmountInfo; fNum is the amount
                                    // for dDxSum.
                                    aFact = NowFloor.GetRtFactAmount(sTask, Rt, 1);
                                    fNum = NowFloor.GetRtFactAmount(sTask, Rt, dDxSum);
                                    bb = 0;
                                    df = 0;
                                    double fNum1 = 0;
                                    double fNum2 = 0;
                                    // Price parts are computed only for a non-zero dDxSum;
                                    // otherwise bb, df, fNum1 and fNum2 stay 0 while fNum is still
                                    // pooled.
                                    if (dDxSum != 0)
                                    {
                                        // For resources passing IsProGyForRtOwner(true), task
                                        // values keyed by prefix plus mReResU give three amounts,
                                        // each price times dDxSum rounded to iDigits: FM_ into bb,
                                        // FR_ into df, FD_ into fNum2. Example: an FM_ price of
                                        // 12.5 and dDxSum 3 give bb 37.5.
                                        if (Rt.mResource.IsProGyForRtOwner(true))
                                        {
                                            NewPrice = sTask.ValueFormat(3, "FM_" + Rt.mReResU, "--");
                                            if (NewPrice != 0)
                                            {
                                                bb = Math.Round(NewPrice * dDxSum, iDigits,  MidpointRounding.AwayFromZero);
                                            }
                                            NewPrice = sTask.ValueFormat(3, "FR_" + Rt.mReResU, "--");
                                            if (NewPrice != 0)
                                            {
                                                df = df + Math.Round(NewPrice * dDxSum, iDigits,  MidpointRounding.AwayFromZero);
                                            }
                                            NewPrice = sTask.ValueFormat(3, "FD_" + Rt.mReResU, "--");
                                            if (NewPrice != 0)
                                            {
                                                fNum2 = fNum2 + Math.Round(NewPrice * dDxSum, iDigits,  MidpointRounding.AwayFromZero);
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise the floor's copy of the resource is
                                            // checked; when it passes IsProGyForRtOwner(false) and
                                            // mRtSort is below 2, the whole fNum is recorded as
                                            // fNum1.
                                            aResu = NowFloor.Resource(Rt.mReResID);
                                            if (aResu != null)
                                            {
                                                if (aResu.IsProGyForRtOwner(false) && Rt.mRtSort < 2)
                                                {
                                                    fNum1 = fNum;
                                                }
                                            }
                                        }
                                    }
                                    //计算资源水平风险价格
                                    if (NowFloor.mPriceSort == cEnumFactType.eFTSpeedAddPrice)
                                    {
                                        // Under speed-add pricing the amounts are stepped into the
                                        // resource's reference values for the current term (tn,
                                        // pn, mf, rf) and the continue skips pooling; fNum2 is not
                                        // recorded on this path.
                                        Rt.mResource.StepRefPrice(mCalculateTermID , "tn", fNum);
                                        Rt.mResource.StepRefPrice(mCalculateTermID, "pn", fNum1);
                                        Rt.mResource.StepRefPrice(mCalculateTermID, "mf", bb);
                                        Rt.mResource.StepRefPrice(mCalculateTermID, "rf", df);
                                        continue;
                                    }
                                    //资源池统计
                                    if (mReChild.Keys.Contains(Rt.mReResID))
                                    {
                                        // An existing entry with the same mReResID is reused, so
                                        // one resource used by several tasks accumulates in a
                                        // single entry.
                                        vResu = mReChild[Rt.mReResID];
                                    }
                                    else
                                    {
                                        // New entries are created through RenewvResource and bound
                                        // to this item's resource; an empty ID gives null and the
                                        // item is skipped.
                                        vResu = RenewvResource(mReChild,  Rt.mReResID);
                                        if(vResu==null) continue;
                                        vResu.mResource = Rt.mResource;
                                    }
                                    if (vResu != null)
                                    {
                                        // All five totals are running sums over every task using
                                        // the resource: mFactAmount from fNum, mAmountRf from bb,
                                        // mQmRf from df, mYDif from fNum2 and mGyDif from fNum1.
                                        vResu.mFactAmount = vResu.mFactAmount + fNum;
                                        vResu.mAmountRf = vResu.mAmountRf + bb;
                                        vResu.mQmRf = vResu.mQmRf + df;
                                        vResu.mYDif =  vResu.mYDif + fNum2;
                                        vResu.mGyDif = vResu.mGyDif + fNum1;
                                        // The per-task detail, keyed by the task ID and carrying
                                        // the unit amount aFact, is refreshed only while
                                        // m_CalculateState is false.
                                        if (NowFloor.mPriceSort != cEnumFactType.eFTSpeedAddPrice && NowFloor.m_CalculateState == false)
                                        {
                                            vResu.AutoRefreshPcAmountInfo(sTask.LObjectID, Rt.ReResU, aFact, false);
                                        }
                                    }
                                }
                            }
                            #endregion 收集并计算人材机资源
                        }
                    }
                }
            }
            catch(Exception er)
            {
                throw er;
            }
            finally
            {
                aResu = null;
                vResu = null;
            }
        }
        /// <summary>
        /// 在专业单位中要生成人材机资源
        /// </summary>
        /// <param name="RenDept"></param>
        /// <param name="waitList">补充材料费</param>
        void CollectWaitPHBs(cDept RenDept, List<cJkBasicObject.vResource> waitList)
        {            
            // Expands each waiting PHB pool entry into its component resources, adding scaled
            // amounts to the same department pool, and repeats for components that have sub-items
            // of their own.
            List<cJkBasicObject.vResource> cjBuChanals = null;            
            cJkBasicObject.vResource aCSubResource = null;
            try
            {
                if (waitList == null) return;
                if (RenDept == null) return;
                cJkBasicObject.cResource bBase;
                double dTFactNum;
                string Subres;
                double ComSum = 0;
                dTFactNum = 0;
                
                string cSubChild="";
                Subres = "";
                foreach (cJkBasicObject.vResource aResource in waitList)
                {                    
                    // Entries without a resource or without sub-items add nothing.
                    bBase = aResource.mResource;

                    if (bBase == null) continue;
                    if (bBase.mReTasks == null) continue;
                    Subres = bBase.ReResU;
                    foreach (cJkBasicObject.cReTask sTask in bBase.mReTasks)
                    {                    
                        // Only components with mContain below 5 that are not flagged mIsAdmin are
                        // expanded.
                        if(sTask.mContain<5 && !sTask.mIsAdmin) //有含量的RT
                        {
                            // A component without its own resource ID takes its parent ID, and the
                            // owning resource object's mContain is set to 6; this changes the
                            // shared resource object, not just the pool entry.
                            if (string.IsNullOrEmpty(sTask.mReResID))
                            {
                                sTask.mReResID = sTask.mReParentReId;
                                bBase.mContain = 6;//从定额含量变为耗量
                            }

                            if (string.IsNullOrEmpty(sTask.mReResID)==false)
                            {
                                // The component is rebound from the floor on every pass, replacing
                                // any earlier binding; an unknown ID leaves it null and the
                                // component is skipped.
                                sTask.mResource = NowFloor.RenewResouce(sTask.mReResID, false);
                                if (sTask.mResource != null)
                                {
                                    dTFactNum = sTask.mFactorNum;
                                    // A zero factor product skips the component entirely,
                                    // including the speed-add term stepping below.
                                    if ((dTFactNum * sTask.mReFactorNum) == 0) continue;
                                    // Under speed-add pricing each term value of the PHB resource
                                    // is passed on: factor times sub-factor times mReValue,
                                    // rounded to 4 places, stepped into tn and xn under that term;
                                    // zero results are skipped.
                                    if (NowFloor.mPriceSort == cEnumFactType.eFTSpeedAddPrice && bBase.fResouceTermValues != null)
                                    {
                                        foreach(cResouceTerm pTerm in bBase.fResouceTermValues)
                                        {                                              
                                            ComSum = Math.Round(dTFactNum * sTask.mReFactorNum * pTerm.mReValue, 4, MidpointRounding.AwayFromZero);
                                            if (ComSum == 0) continue;
                                            sTask.mResource.StepRefPrice(pTerm.TermID, "tn",  ComSum);
                                            sTask.mResource.StepRefPrice(pTerm.TermID, "xn", ComSum);
                                        }
                                    }
                                    // The pooled amount uses the PHB entry's mYDif as its
                                    // quantity, which in RenewalFloorRes comes from the FD_
                                    // amounts summed by CollectRtChild. Example: mFactorNum 0.5,
                                    // mReFactorNum 1 and mYDif 20 give 10; a zero result skips the
                                    // component.
                                    ComSum = Math.Round(dTFactNum * sTask.mReFactorNum * aResource.mYDif, 4, MidpointRounding.AwayFromZero);
                                    if (ComSum == 0) continue;
                                    // Existing pool entries are reused by component ID; otherwise
                                    // RenewvResource adds one and binds it to the component's
                                    // resource.
                                    if (RenDept.fResources.Keys.Contains(sTask.mReResID))
                                    {
                                        aCSubResource = (vResource)RenDept.fResources[sTask.mReResID];
                                    }
                                    else
                                    {
                                        aCSubResource = RenewvResource(RenDept.fResources,  sTask.mReResID);
                                        if(aCSubResource==null) continue;
                                        aCSubResource.mResource = sTask.mResource;
                                    }
                                    // The amount is added both to the main quantity and to
                                    // mFactAmount2.
                                    aCSubResource.mFactAmount = aCSubResource.mFactAmount + ComSum;
                                    aCSubResource.mFactAmount2 = aCSubResource.mFactAmount2 + ComSum;
                                    // mGarfty grows by the factor times the PHB entry's mGyDif,
                                    // without the sub-factor, rounded to 4 places.
                                    if (aResource.mGyDif != 0)
                                    {
                                        aCSubResource.mGarfty = aCSubResource.mGarfty + Math.Round(dTFactNum * aResource.mGyDif, 4, MidpointRounding.AwayFromZero);
                                    }
                                    // Components that have sub-items are gathered into
                                    // cjBuChanals, looked up by comparing LObjectID
                                    // case-insensitively with the component's ReResU; a new entry
                                    // is added when none matches, and its mYDif collects every
                                    // amount routed to it for the next round.
                                    if (sTask.mResource.mReTasks != null && sTask.mResource.mReTasks.Count > 0)
                                    {
                                        if (cjBuChanals == null)
                                            cjBuChanals = new List<cJkBasicObject.vResource>();
                                        cSubChild =  sTask.mResource.ReResU;
                                        cJkBasicObject.vResource
                                        aComSubResource = cjBuChanals.Find(
                                            delegate(cJkBasicObject.vResource resource_x)
                                            {
                                                return resource_x != null && string.Compare(resource_x.LObjectID, cSubChild, true) == 0;
                                            });
                                        if (aComSubResource == null)
                                        {
                                            aComSubResource = new cJkBasicObject.vResource();                                             
                                            aComSubResource.ReResU = cSubChild;                                               
                                            aComSubResource.mResource=sTask.mResource;
                                            aComSubResource.mYDif = 0;
                                            cjBuChanals.Add(aComSubResource);
                                        }
                                        aComSubResource.mYDif = aComSubResource.mYDif  + ComSum;
                                    }
                                    // Outside speed-add pricing and outside a calculation run,
                                    // each origin of the PHB entry passes its scaled amount to the
                                    // component's detail twice, through the two
                                    // AutoRefreshPcAmountInfo overloads with origin ID and PHB ID
                                    // in opposite order.
                                    if (NowFloor.mPriceSort != cEnumFactType.eFTSpeedAddPrice)
                                    {
                                        if (aResource.mOrigins != null)
                                        {
                                            foreach (cReOrigin org in aResource.mOrigins.Values)
                                            {
                                                double tk = Math.Round(dTFactNum * sTask.mReFactorNum * org.mFmaount, 4, MidpointRounding.AwayFromZero);
                                                if (NowFloor.m_CalculateState == false)
                                                {
                                                    aCSubResource.AutoRefreshPcAmountInfo(org.mEnzymeID, Subres, tk, true);
                                                    aCSubResource.AutoRefreshPcAmountInfo(Subres, org.mEnzymeID,  tk);//补充新来的明细
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The next round expands the gathered components into the same department pool,
                // with their mYDif as quantity; it stops at a round that gathers nothing.
                if (cjBuChanals != null)
                {
                    if (cjBuChanals.Count > 0)
                        CollectWaitPHBs(RenDept, cjBuChanals);
                }
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {               
                cjBuChanals = null;
                aCSubResource = null;
            }
        }
        /// <summary>
        /// 获取资源加载价格
        /// </summary>
        /// <param name="eResu">资源</param>
        /// <param name="CalType">计算类型(编译2/编制0)</param>
        /// <returns></returns>
        public double CalculateDiFare(cJkBasicObject.vResource eResu, int CalType, cTask sTask)
        {
            // Fills a pool entry's price fields and returns its difference mYDif, or 0 when
            // nothing applies; mYDif is cleared first, so an early return also leaves it at 0.
            if (eResu == null) return 0;
            if (NowFloor == null) return 0;
            if (eResu.mResource == null) return 0;
            // dPrice is the entry's ValueFormat for floor data setting 6 and multiplies every
            // price computed below.
            double dPrice = eResu.ValueFormat(NowFloor.GetDataContain(6));            
            eResu.mYDif = 0;
            // For resources passing IsProGyForRtOwner(true) the values come from the task, keyed
            // by prefix plus LObjectID; without a task nothing is filled and the result is 0.
            if (eResu.mResource.IsProGyForRtOwner(true))
            {
                if (sTask != null)
                {
                    eResu.mFdj = sTask.ValueFormat(3, "FM_" + eResu.LObjectID, "--");
                    eResu.mGarfty = sTask.ValueFormat(3, "FR_" + eResu.LObjectID, "--");
                    eResu.mYsj = sTask.ValueFormat(3, "FD_" + eResu.LObjectID, "--");               
                }
            }
            else
            {
                double dmValue = eResu.mResource.ValueFormat();
                // mXValue is dPrice times the resource's own ValueFormat() result, rounded to
                // iDigits.
                eResu.mXValue = Math.Round(dPrice * dmValue, iDigits,  MidpointRounding.AwayFromZero);

                // mPriceTName 0 takes the resource's mYsj for the entry's mYsj; any other value
                // takes mXsj.
                if (eResu.mResource.mPriceTName == 0)
                {
                    eResu.mYsj = Math.Round(dPrice * eResu.mResource.mYsj, iDigits,  MidpointRounding.AwayFromZero);
                }
                else
                {
                    eResu.mYsj = Math.Round(dPrice * eResu.mResource.mXsj, iDigits,  MidpointRounding.AwayFromZero);
                }
                // mFdj uses mYsj regardless of mPriceTName, and mGarfty uses mQmfy.
                eResu.mFdj = Math.Round(dPrice * eResu.mResource.mYsj, iDigits,  MidpointRounding.AwayFromZero);
                eResu.mGarfty = Math.Round(dPrice * eResu.mResource.mQmfy, iDigits,  MidpointRounding.AwayFromZero);

                eResu.mYDif = 0;
                // Normal pricing returns 0 for owner resources; other resources get a difference
                // unless the percentage gap between mYsj and dmValue stays within a floor limit
                // picked by Contain.
                if (NowFloor.mPriceSort == cEnumFactType.eFTNormalPrice)
                {
                    if (eResu.mResource.mOwnerRes)
                    {
                        return 0;
                    }
                    // The limit test runs only for a positive dmValue when IsUnitSameWithYs is
                    // false; otherwise the difference below is always computed.
                    if (dmValue > 0 && eResu.mResource.IsUnitSameWithYs == false)
                    {
                        // Example: mYsj 110 and dmValue 100 give xs 10; with a limit of 10 the
                        // result is 0, with a limit of 8 the difference is computed.
                        double xs = Math.Abs((eResu.mResource.mYsj - dmValue) / dmValue * 100.0);
                        // Contain 0 uses mProfitLimit, Contain 2 uses mTemporaryResLimitPer, and 1
                        // or any other value uses mDefaultRankResValuePer.
                        switch (eResu.mResource.Contain)
                        {
                            case 0:
                                if (xs <= NowFloor.mProfitLimit)//取费管理风偏差值
                                    return 0;
                                break;
                            case 1:
                            default:
                                if (xs <= NowFloor.mDefaultRankResValuePer)//取费管理风偏差值
                                    return 0;
                                break;
                            case 2:
                                if (xs <= NowFloor.mTemporaryResLimitPer)//取费管理风偏差值
                                    return 0;
                                break;
                        }
                    }
                    // The difference is (mYsj − dmValue) × dPrice rounded to 2 places. Example:
                    // mYsj 110, dmValue 100 and dPrice 3 give 30.
                    eResu.mYDif = Math.Round((eResu.mResource.mYsj - dmValue) * dPrice, 2,  MidpointRounding.AwayFromZero);//临时,变更资源
                }
                else if (NowFloor.CanableDif(eResu.mResource, CalType == 1))
                {
                    // Other price sorts compute a difference only when CanableDif allows it,
                    // passing whether CalType is 1, and use mQmfy as the base; otherwise mYDif
                    // stays 0.
                    eResu.mYDif = Math.Round((eResu.mResource.mYsj - eResu.mResource.mQmfy) * dPrice, 2,  MidpointRounding.AwayFromZero);
                }
            }
            return eResu.mYDif;
          
        }
        /// <summary>
        /// Returns the entry already stored under resID or adds a new one with vContainer 3; an
        /// empty ID gives null, and a null dictionary gets a local one the caller never sees.
        /// </summary>
        private vResource RenewvResource(Dictionary<string, vResource> resDict, string resID)
        {
            try
            {
                if (string.IsNullOrEmpty(resID))
                    return null;
                if (resDict == null)
                    resDict = new Dictionary<string, vResource>();
                if (resDict.Keys.Contains(resID))
                    return resDict[resID];
                vResource newResource = new vResource();
                newResource.ReResU= resID;
                newResource.vContainer = 3;
                resDict.Add(resID, newResource);
                return newResource;
            }
            catch(Exception er)
            {
                throw er;
            }
        }
        /// <summary>
        /// 返还资源编码
        /// </summary>
        /// <param name="eResu"></param>
        /// <param name="NewID"></param>
        /// <returns></returns>
        public string GoBackResourceID(cJkBasicObject.vResource eResu, string NewID)
        {
            // Moves a pool entry's resource to a given or freshly made ID and rewires everything
            // that referenced the old one; any exception is caught and reported as null.
            try
            {
                if (eResu == null)
                    return null;
                if (eResu.mResource == null)
                    return null;
                if (NowFloor == null)
                    return null;
                string OldResuID = eResu.mResource.LObjectID;
                cResource newResu = NowFloor.RenewResouce(eResu.mResource.LObjectID, false);            
                if (newResu == null)
                    return null;
                // Without a given ID, GetNewResourceID chooses one, and it may hand back the old
                // ID.
                if (string.IsNullOrEmpty(NewID))
                    NewID = GetNewResourceID(newResu, false);
                // Same ID: every task referencing it is refreshed in place. Different ID: only
                // tasks listed in the entry's origins are rewritten when origins exist, otherwise
                // all referencing tasks.
                if (string.Compare(NewID, OldResuID, true) == 0)
                {
                    UpdateInvolveTask(null, OldResuID, NewID, false);
                }
                else
                {
                    if (eResu.mOrigins != null)
                        UpdateInvolveTask(eResu.mOrigins, OldResuID, NewID, true);
                    else
                        UpdateInvolveTask(null, OldResuID, NewID, false);
                }
                // PHB resources using the old ID are repointed and queued before CalculateWaitPHBs
                // runs, because that call works from the NowFloor.WaitPHBs queue UpdateAllPHB
                // fills.
                UpdateAllPHB(OldResuID, NewID);
                CalculateWaitPHBs(null);            
                return NewID;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 重新配比资源ID
        /// </summary>
        /// <param name="vResu">被重新配比的资源</param>
        /// <param name="NoRenewDB">非重置数据</param>
        /// <returns>返回新的ID</returns>
        public string GetNewResourceID(cJkBasicObject.cResource vResu, bool NoRenewDB)
        {
            try
            {
                // Returns the ID under which a copy of the resource now sits in the floor pool;
                // null only for a missing floor or resource.
                if (NowFloor == null)
                    return null;
                if (vResu == null)
                    return null;
                if (NowFloor.fResources == null) NowFloor.fResources = new Dictionary<string, cResource>();
                // Calculation sorts at or above eWEBConnect keep the current ID and add no copy.
                if (NowFloor.CalculateSort >= cEnumValidType.eWEBConnect)//不要进行此项操作
                    return vResu.LObjectID;
                string newID = "";
                if (string.IsNullOrEmpty(vResu.mResBaseID))
                    vResu.mResBaseID = "";
                // WEB calculation asks the project's web service for an ID; a reply beginning with
                // "error" keeps the current ID without cloning.
                if (NowFloor.CalculateType.ToUpper() == "WEB")
                {
                    newID = NowFloor.NowProject.g_Webs.GetNewResourceID(vResu.mResBaseID, vResu.ResName, vResu.StrUnit,NowFloor.ProjID);
                    if (newID.StartsWith( "error"))
                    {
                        return vResu.LObjectID; //如果出现错误直接用原来的ID
                    }
                }
                else
                {
                    cJkBasicObject.cResource rCompareRe = null;
                    if (vResu == null) return null;
                    // Locally, a pool resource with the same price under comparison mode 2 is
                    // reused directly and no copy is added.
                    rCompareRe = GetCompareRe(vResu, 2);
                    if (rCompareRe != null) return rCompareRe.LObjectID;//如果单价相同 直接返回
                    // Otherwise the base resource is looked up in the pool and, unless NoRenewDB
                    // is set, read from the resource database and added to the pool.
                    rCompareRe = NowFloor.Resource(vResu.mResBaseID);
                    if (NoRenewDB == false)
                    {
                        if (rCompareRe == null)
                        {
                            if (string.IsNullOrEmpty(vResu.mResBaseID) == false)
                            {
                                if (NowFloor.PathResourceDB != null)
                                {
                                    rCompareRe = NowFloor.PathResourceDB.ReadResourceDB(vResu.mResBaseID) as cJkBasicObject.cResource;
                                    NowFloor.RenewTolRes(rCompareRe);
                                }
                            }
                        }
                    }
                    // With no base resource found, the base ID itself is returned and nothing is
                    // cloned.
                    if (rCompareRe == null) return vResu.mResBaseID;
                    // When the price matches the base and no task outside the resource's own
                    // origins uses it, the current ID is kept.
                    if (vResu.IsSamePriceWithOtherRes(rCompareRe, 1,"", false))//如果单价相同 直接返回  
                    {
                        cJkBasicObject.vResource aRep = new vResource();
                        aRep.mResource = vResu;
                        if (IsResEmployed(aRep) == false)//判断它是否被引用
                        {
                            newID = vResu.LObjectID;
                        }
                    }
                    // Failing that, an ID that differs from the base ID is kept when no task or
                    // pool resource references it.
                    if (string.IsNullOrEmpty(newID) && vResu.LObjectID != vResu.mResBaseID)
                    {
                        rCompareRe = NowFloor.Resource(vResu.LObjectID);
                        if (rCompareRe != null)
                        {
                            if (GetReEmploy(rCompareRe) == false)
                                newID = vResu.LObjectID;
                        }
                    }
                    // Otherwise the first free suffix is taken: base ID plus ".1", ".2" and so on.
                    // Example: base A01 with A01.1 already in the pool gives A01.2.
                    if (string.IsNullOrEmpty(newID))
                    {
                        int oo = 0;
                        do
                        {
                            oo = oo + 1;
                            newID = vResu.mResBaseID + "." + oo;
                        }
                        while (NowFloor.Resource(newID) != null);//达到编号要求
                    }
                }
                // The resource is cloned under the chosen ID and replaces any pool entry with that
                // ID, so even a kept ID receives a fresh copy.
                cJkBasicObject.cResource rNewResu = vResu.CopyCTo();
                // 编号
                rNewResu.LObjectID= newID;
                //放入池 
                if (NowFloor.fResources.ContainsKey(newID))
                {
                    NowFloor.fResources.Remove(newID);
                }
                NowFloor.AddTolRes(rNewResu, newID);

                return newID;
            }
            catch (Exception er)
            {
                throw er;
            }
        }
        /// <summary>
        ///  比较在池中相同的资源
        /// </summary>
        /// <param name="nResu"></param>
        /// <returns></returns>
        public cJkBasicObject.cResource GetCompareResu(cJkBasicObject.cResource nResu, int ComPrice, ref bool bExist)
        {
            //如果资源改变,则使用新的资源来替换它,如果存在,则直接锁定
            try
            {
                // Scans the pool for resources with the same base ID, ignoring case; bExist
                // reports that one exists, and the first with an equal price under ComPrice is
                // returned with ModifyState cleared.
                if (NowFloor == null) return null;
                if (NowFloor.fResources == null) return null;
                if (nResu == null) return null;
                // Null base IDs are set to empty strings on the stored objects themselves, so
                // resources without a base all match one another.
                if (string.IsNullOrEmpty(nResu.mResBaseID)) nResu.mResBaseID = "";
                foreach (cJkBasicObject.cResource tk in NowFloor.fResources.Values)
                {
                    if (string.IsNullOrEmpty(tk.mResBaseID)) tk.mResBaseID = "";
                    if (string.Compare(tk.mResBaseID, nResu.mResBaseID, true) == 0)//判断是否是同一类型的资源
                    {
                        bExist = true;
                        if (nResu.IsSamePriceWithOtherRes(tk, ComPrice, "", false) == true)//重要资源类型
                        {
                            tk.ModifyState = false;
                            return tk;
                        }
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 更新当前工程中的相关联的记录单,以备替换ID
        /// </summary>
        /// <param name="nOrigins"></param>
        /// <param name="OldID">被替换的ID</param>
        /// <param name="NewID"> 新的ID</param>
        /// <param name="OnlyOrigins"></param>
        public void UpdateInvolveTask(Dictionary<string, cReOrigin> nOrigins, string OldID, string NewID,
            bool OnlyOrigins)
        {           
            // Rewrites task sub-items from OldID to NewID and marks each touched task for
            // re-analysis and fee recalculation.
            List<cJkBasicObject.cTask> sTasks = null;
            bool bFind = false;
            cTask mshowtask = null;
            try
            {
                if (NowFloor == null)
                    return;
                if (NowFloor.fTasks == null)
                    return;
                // Candidates are tasks where FindeReTask finds OldID; other tasks are never
                // changed.
                sTasks = (from o in NowFloor.fTasks.Values
                          where o.FindeReTask( OldID)
                          select o).ToList();
                if (sTasks == null) return;
                foreach (cJkBasicObject.cTask nTask in sTasks)
                {                   
                    bFind = false;
                    mshowtask = null;
                    // With OnlyOrigins false every candidate is processed; with it true only
                    // candidates listed in nOrigins by mEnzymeID.
                    if (OnlyOrigins == false)
                    {
                        mshowtask = nTask;
                    }
                    if (nOrigins != null)
                    {
                        foreach (cJkBasicObject.cReOrigin tR in nOrigins.Values)
                        {
                            if (tR.mEnzymeID == nTask.LObjectID)
                            {
                                bFind = true;
                                mshowtask = nTask;
                                break;
                            }
                        }
                    }
                    if (mshowtask != null)
                    {
                        if (mshowtask.mReTasks != null)
                        {
                            foreach (cJkBasicObject.cReTask rCR in mshowtask.mReTasks)
                            {
                                // Matching sub-items, compared without case, get NewID and a
                                // rebound resource; an empty NewID keeps the old ID but still
                                // flags the task for re-analysis and a department fee change.
                                if (string.Compare(rCR.ReResU, OldID, true) == 0)
                                {
                                    if (string.IsNullOrEmpty(NewID) == false)
                                    {
                                        rCR.ReResU = NewID;
                                        mshowtask.ModifyState = true;
                                        rCR.mResource = NowFloor.Resource(NewID);
                                    }
                                    mshowtask.mModify = (int)cEnumRebuildType.eReAnalyLab;
                                    NowFloor.UpdateDeptFareChange(mshowtask.LDeptID, 2, false);                                 
                                    bFind = true;
                                }
                            }
                        }
                        // bFind is also set when the task appears in the origins even if no
                        // sub-item matched.
                        if (bFind == true)
                        {
                            // After the fare update, replacement values are recomputed only when
                            // the ID really changed, and mModify moves to the fee rebuild code,
                            // replacing the re-analysis code set above.
                            NowFloor.UpdateDeptFareChange(mshowtask, 3, false);
                            if (string.Compare(OldID, NewID, true) != 0)
                            {
                                
                                NowFloor.GetReplaceValue(mshowtask,  "");
                            }
                            mshowtask.mModify = (int)cEnumRebuildType.eTskGetFeiProject;//重新计算它的取费与其它
                        }
                    }
                }
            }
            catch (Exception er)
            {
                throw er;
            }
        }
        /// <summary>
        /// 判断资源是否被定额或其他资源引用
        /// </summary>
        /// <param name="nResu"></param>
        /// <returns></returns>
        public bool GetReEmploy(cResource nResu)
        {
            // True when any task or any pool resource has a sub-item whose ReResU equals the
            // resource ID; this comparison is case-sensitive, unlike most ID checks here.
            if (NowFloor == null) return false;
            if (nResu == null) return false;
            if (NowFloor.fTasks != null)
            {
                foreach (cJkBasicObject.cTask aTask in NowFloor.fTasks.Values)
                {
                    if (aTask == null) continue;
                    if (aTask.mReTasks == null) continue;
                    foreach (cReTask tR in aTask.mReTasks)
                    {

                        if (tR.ReResU == nResu.LObjectID)
                            return true;
                    }
                }
            }
            if (NowFloor.fResources != null)
            {
                foreach (cResource nSource in NowFloor.fResources.Values)
                {
                    if (nSource == null) continue;
                    if (nSource.mReTasks == null) continue;
                    foreach (cReTask tR in nSource.mReTasks)
                    {

                        if (tR.ReResU == nResu.LObjectID)
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="wRt"></param>
        /// <param name="IncChild"></param>
        /// <returns></returns>
        public cJkBasicObject.cResource ConvertToResource(cJkBasicObject.cReTask wRt,  bool IncChild)
        {
            try
            {
                // Binds the sub-item to its pool resource on first use and stores the bound
                // resource's ID back; exceptions, including a null floor, give null.
                if (wRt == null) return null;
                if (wRt.mResource == null)
                {
                    wRt.mResource = NowFloor.Resource(wRt.mReResID);
                    if (wRt.mResource != null)
                        wRt.mReResID = wRt.mResource.LObjectID;
                }
                return wRt.mResource;
            }
            catch
            {
                return null;
            }

        }
        /// <summary>
        /// 修改资源库信息
        /// </summary>
        /// <param name="vResu">资源对象</param>
        /// <param name="sCode">编码</param>
        /// <param name="dValue">价格</param>
        /// <param name="sName">名称</param>
        /// <param name="sUnit">单位</param>
        /// <param name="OnlyOrigins">修改内容</param>
        /// <returns>新的ID</returns>
        public string RenewResuInfo(cJkBasicObject.vResource vResu, string sCode, double dValue, string sName, string sUnit,
            bool OnlyOrigins)
        {
            // Applies edits to a pool entry's resource and returns the resulting ID: a code
            // switch, or a name, unit or price change that may clone the resource under a new ID.
            if (NowFloor == null)
                return null;
            // No edit is applied while IsAppCalculate is set.
            if (NowFloor.IsAppCalculate)
                return null;
            if (NowFloor.fResources == null)
                NowFloor.fResources = new Dictionary<string, cJkBasicObject.cResource>();
            if (vResu == null)
                return null;
            if (vResu.mResource == null)
                return null;
            bool bReMove = false;
            string Strk;
            cJkBasicObject.cResource Rest = null;
            cDept rlDept;
            string OldResuID = vResu.mResource.LObjectID;
            Strk = "";
          
            cJkBasicObject.cResource NewResu = null;
            Rest = null;
            // The entry is rebound to the floor's current object; if none exists, an empty new
            // resource is used.
            vResu.mResource = NowFloor.RenewResouce(vResu.mResource.LObjectID, false);
            if (vResu.mResource == null)
                vResu.mResource = new cResource();
            // A given code wins: the resource with that code is fetched, or a copy of the current
            // resource is added under it.
            if (string.IsNullOrEmpty(sCode) == false)
            {
                Rest = NowFloor.RenewResouce(sCode, true);
                if (Rest == null)
                {
                    
                    Rest = vResu.mResource.CopyCTo();
                    Rest.LObjectID = sCode;
                    NowFloor.AddTolRes(Rest, sCode);
                }
                Strk = sCode;
            }
            else
            {
                // A name or unit change clones the resource and sets OnlyOrigins, so only tasks
                // listed in the entry's origins are rewritten later.
                if (string.IsNullOrEmpty(sName) == false)
                {
                    if (string.Compare(sName, vResu.mResource.ResName, true) != 0)
                    {
                        if (Rest == null)
                            Rest = vResu.mResource.CopyCTo();
                        Rest.ResName = sName;
                        OnlyOrigins = true;
                    }
                }
                if (string.IsNullOrEmpty(sUnit) == false)
                {
                    if (string.Compare(sUnit, vResu.mResource.StrUnit, true) != 0)
                    {
                        if (Rest == null)
                            Rest = vResu.mResource.CopyCTo();
                        Rest.StrUnit = sUnit;
                        OnlyOrigins = true;
                    }
                }
                // A price differing by at least 0.001 is written into the pool resource in place
                // and clears OnlyOrigins; a price of 0 is treated as no change.
                if (dValue != 0)
                {
                    if (Math.Abs(vResu.mResource.mYsj - dValue) >=0.001 )
                    {
                        NewResu =  NowFloor.Resource(vResu.mResource.LObjectID);
                        if (NewResu != null)
                        {
                     
                            NewResu.mYsj =dValue;
                            NewResu.ModifyInfo(true, NowFloor.GetDataContain(26));
                            OnlyOrigins = false;
                        }
                    }
                }
                // GetNewResourceID adds its own copy under the returned ID in most paths, so the
                // clone itself is added only when no entry with that ID exists yet.
                if (Rest != null)//临时资源
                {
                    Strk = GetNewResourceID(Rest, false);//创建一个新的ID
                    if (NowFloor.fResources.ContainsKey(Strk) == false) NowFloor.AddTolRes(Rest, Strk);
                }
            }
            // When the resulting ID differs from the current one, the entry switches to the pool
            // resource with that ID.
            if (string.IsNullOrEmpty(Strk) == false)
            {
                if (string.Compare(Strk, vResu.mResource.LObjectID, true) != 0)
                {
                    NewResu =  null;
                    NewResu =  NowFloor.Resource(Strk);
                    if (NewResu != null)
                    {
                        vResu.mResource = NewResu;
                        bReMove = true;
                    }
                    else//当前资源不存在，但combo留下来的
                    {
                        // Otherwise the current pool resource is considered for renaming to the
                        // new ID, re-keyed in the pool with mContain 6 and its base ID set to the
                        // new ID.
                        NewResu =  NowFloor.Resource(vResu.mResource.LObjectID);
                        if (NewResu != null)
                        {
                            
                            NewResu.mResBaseID = "";
                            int xpos = Strk.IndexOf(".");
                            if (xpos > 0)
                            {
                                string st = Strk.Substring(0, xpos);
                                // The rename happens only when the text before the first dot
                                // equals mResBaseID, which the line above has just set to empty.
                                if (st == NewResu.mResBaseID)
                                {
                                    NewResu.LObjectID = Strk;
                                    NewResu.mContain = 6;
                                    vResu.mResource = NewResu;
                                    NowFloor.fResources.Remove(NewResu.LObjectID);
                                    NewResu.mResBaseID = Strk;
                                    NowFloor.fResources.Add(Strk, NewResu);
                                    bReMove = true;

                                }
                            }
                        }
                    }
                }
            }
            // Budget calculation only flags the root department for resource collection; other
            // sorts rewrite tasks, queue PHB resources using the old ID and recalculate them at
            // once.
            if (NowFloor.CalculateSort == cEnumValidType.eBudget)
            {
                rlDept = NowFloor.GetRootDept();
                if (rlDept != null)
                {
                    rlDept.UpgradeState = 2;//收集资源            
                }
            }
            else
            {
                // Without a switch the old ID is used, so UpdateInvolveTask refreshes the tasks in
                // place.
                if (bReMove == false)
                    Strk = OldResuID;
                UpdateInvolveTask(vResu.mOrigins, OldResuID, Strk, OnlyOrigins);
                UpdateAllPHB(OldResuID, "");
                CalculateWaitPHBs(null);
            }
            // Outside budget calculation the result is at least the old ID; in budget calculation
            // it is empty when no code was given and nothing was cloned.
            return Strk;
        }
        /// <summary>
        /// 获取配置条件一致的资源.主要用临时及配比资源
        /// </summary>
        /// <param name="eResu"></param>
        /// <returns></returns>
        public cJkBasicObject.cResource GetConditionRe(cJkBasicObject.cResource eResu)
        {
            try
            {
                // First tries a pool resource with the same base ID and price under mode 1;
                // otherwise queries the resource database by name and unit and returns the first
                // hit.
                if (NowFloor == null)
                    return null;
                bool bExist = false;
                cJkBasicObject.cResource newRe = GetCompareResu(eResu, 1, ref bExist);
                if (newRe != null)
                    return newRe;
                if (NowFloor.PathResourceDB != null)
                {
                    List<cJkBasicObject.cRecord> nTable = null;
                    // SqlText doubles single quotes in name and unit so the values stay inside
                    // their quoted SQL literals.
                    string sWhere = " name = '" + SqlText(eResu.ResName) + "' and Unit = '" + SqlText(eResu.StrUnit) + "'";
                    nTable = NowFloor.PathResourceDB.CreateRecords(null, sWhere, false);
                    if (nTable == null)
                        return null;
                    List<cJkBasicObject.cResource> myResus = NowFloor.PathResourceDB.GetSelectRes(nTable);
                    if (myResus == null)
                        return null;
                    // An empty result list throws here, and the catch turns that into null, as it
                    // does for a null eResu.
                    return myResus[0];
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Null becomes an empty string, and each single quote is doubled, the standard SQL escape
        /// inside a quoted literal.
        /// </summary>
        private static string SqlText(string value)
        {
            if (value == null)
                return "";
            return value.Replace("'", "''");
        }
        /// <summary>
        /// 更新共享资源记录信息
        /// </summary>
        /// <param name="OldID"></param>
        /// <param name="NewID"></param>
        public void UpdateAllPHB(string OldID, string NewID)
        {
            // Repoints sub-items of each pool resource that fails IsProGyForRtOwner(false) from
            // OldID to NewID, and queues each such resource in NowFloor.WaitPHBs for
            // CalculateWaitPHBs.
            try
            {
                if (NowFloor.fResources == null)
                    return;
                if (string.IsNullOrEmpty(OldID)) return;
                if (NowFloor.WaitPHBs == null)
                    NowFloor.WaitPHBs = new List<cJkBasicObject.cResource>();
                foreach (cJkBasicObject.cResource rsu in NowFloor.fResources.Values)
                {
                    if (rsu.IsProGyForRtOwner(false) == false)
                    {
                        if (rsu.mReTasks != null)
                        {
                            foreach (cJkBasicObject.cReTask tR in rsu.mReTasks)
                            {
                                if (string.Compare(tR.ReResU, OldID, true) == 0)
                                {
                                    // An empty NewID leaves references unchanged but still queues
                                    // the resource, which RenewResuInfo relies on to force a price
                                    // recalculation.
                                    if (string.IsNullOrEmpty(NewID) == false)
                                        tR.ReResU = NewID;
                                    // Queue membership is checked by LObjectID, so a resource with
                                    // several matching sub-items is queued once.
                                    if (NowFloor.WaitPHBs.Find(
                                        delegate(cJkBasicObject.cResource resource_x)
                                        {
                                            return resource_x != null && resource_x.LObjectID == rsu.LObjectID;
                                        }) == null)
                                        NowFloor.WaitPHBs.Add(rsu);
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception er)
            {
                throw er;
            }
        }
         /// <summary>
        /// 换工料机表达式调整名称
        /// </summary>
        /// <param name="eResu"></param>
        /// <param name="StrK"></param>
        /// <param name="sPartID"></param>
        public void ReNameTask(cJkBasicObject.vResource eResu, string StrK, string sPartID)
        {
            try
            {
                // Calls CreateKeyFromTask for origin tasks of the entry whose name or IDs match
                // StrK; every exception is caught and ignored.
                if (eResu == null) return;
                if (eResu.mResource == null) return;
                if (eResu.mOrigins == null) return;
                eResu.mResource = NowFloor.RenewResouce(eResu.mResource.LObjectID, false);
                if (eResu.mResource == null) return;
                if (string.IsNullOrEmpty(StrK))
                    StrK = eResu.mResource.mResBaseID;
                if (string.IsNullOrEmpty(StrK)) return;
                bool bComputer;
                cTask aTask = null;
                foreach (cReOrigin tR in eResu.mOrigins.Values)
                {
                    bComputer = false;
                    // With sPartID set only the origin with that ID is considered; otherwise all
                    // origins.
                    if (string.IsNullOrEmpty(sPartID))
                    {
                        // TryGetValue sets aTask to null for a missing ID, so a task found for an
                        // earlier origin is not reused.
                        NowFloor.fTasks.TryGetValue(tR.mEnzymeID, out aTask);
                    }
                    else
                    {
                        if (tR.mEnzymeID == sPartID)
                        {                          
                            NowFloor.fTasks.TryGetValue(tR.mEnzymeID, out aTask);
                        }
                        else continue;
                    }
                    if (aTask == null) continue;
                    // Tasks with mContain below 200 are skipped.
                    if (aTask.mContain < 200) continue;//属于临时
                    // A task matches when its ReName equals StrK, its mReResID equals StrK, or its
                    // ReName equals the resource's base ID, all ignoring case.
                    if (string.Compare(aTask.ReName, StrK, true) == 0)
                    {
                        bComputer = true;
                    }
                    else
                    {
                        bComputer = string.Compare(aTask.mReResID, StrK, true) == 0 ||
                            string.Compare(aTask.ReName, eResu.mResource.mResBaseID, true) == 0;
                    }
                    if (bComputer)
                    {
                        eResu.mResource.CreateKeyFromTask(aTask);
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// 获取相同单价类型的资源对象
        /// </summary>
        /// <param name="nResu"></param>
        /// <returns></returns>
        public cResource GetCompareRe(cJkBasicObject.cResource nResu, int ComPrice)
        {
            try
            {
                // Returns the first pool resource that IsSamePriceWithOtherRes treats as equal to
                // nResu under ComPrice, or null; exceptions reach the caller.
                if (NowFloor == null) return null;                
                if (nResu == null) return null;
                if (NowFloor.fResources == null) return null;
                foreach (cJkBasicObject.cResource tk in NowFloor.fResources.Values)
                {

                    if (tk.IsSamePriceWithOtherRes(nResu, ComPrice, "", true))//判断是否是同一类型的资源
                        return tk;
                }
                return null;
            }
            catch (Exception er)
            {
                throw er;
            }
        }
         /// <summary>
        ///增加资源
        /// </summary>
        /// <param name="wTask"></param>
        /// <param name="FSort"></param>
        /// <param name="fValue"></param>
        public void PlusResou(cTask wTask, int FSort, double fValue)
        {
            if (wTask == null)
                return;
            // A zero value falls back to the task's mMarketingDamagesPer.
            if (fValue == 0)//当前专业费率为0，没有，ENZ，取定额专业
                fValue = wTask.mMarketingDamagesPer;
            // FSort 1 maps the task's fContain to an adjustment key: 204 R=, 205 S=, 206 C=, 207
            // J=, 209 W=, below 200 BJ; 200 to 203, 208 and above 209 add nothing but still mark
            // the task modified. Any other FSort uses BJ.
            if (FSort == 1)
            {
                if (wTask.fContain == 204)//配比R
                {
                    AutoPlusRes(wTask, "R=", fValue, 0, "", false);
                }
                else if (wTask.fContain == 205)//配比S
                {
                    AutoPlusRes(wTask, "S=", fValue, 0, "", false);
                }
                else if (wTask.fContain == 206)//配比C
                {
                    AutoPlusRes(wTask, "C=", fValue, 0, "", false);
                }
                else if (wTask.fContain == 207)//配比J
                {
                    AutoPlusRes(wTask, "J=", fValue, 0, "", false);
                }
                else if (wTask.fContain < 200)
                {
                    AutoPlusRes(wTask, "BJ", fValue, 0, "", false);
                }
                else if (wTask.fContain == 209)//配比CJ
                {
                    AutoPlusRes(wTask, "W=", fValue, 0, "", false);
                }
            }
            else
            {

                AutoPlusRes(wTask, "BJ", fValue, 0, "", false);
            }
            wTask.ModifyState = true;
        }
        /// <summary>
        /// 出来专业增加，减少资源
        /// </summary>
        /// <param name="aTask"></param>
        /// <param name="AuItem"></param>
        /// <param name="PlusAmount"></param>
        /// <param name="iRtype"></param>
        /// <param name="sPRID"></param>
        /// <param name="IsAdd"></param>
        public void AutoPlusRes(cTask aTask, string AuItem, double PlusAmount, int iRtype, string sPRID, bool IsAdd)
        {
            
            // Finds or creates the task sub-item for an adjustment key and then sets, adds to or
            // disables its amount; every exception, including one from a null task, is caught and
            // ignored.
            string nResId2 = "";
            string nResu = "";
            int iResSort = 0;
            try
            {
                

                if (aTask.mReTasks == null)
                    aTask.mReTasks = new List<cReTask>();
                // The key picks a fixed sub-item ID, name and resource type; minus keys flip the
                // amount's sign, and "=" keys use the task's own ID and name. An unknown key
                // leaves ID and name empty.
                switch (AuItem)
                {
                    case "BJ":
                        nResId2 = "!DJTZ";
                        nResu = "其它";
                        iResSort = (int)cJkBasicObject.cEnumResType.eDJ;
                        break;
                    case "R*":
                        nResId2 = "!RGBC";
                        nResu = "人工费补差";
                        iResSort = (int)cJkBasicObject.cEnumResType.eRG;                        
                        break;
                    case "BCPJC":
                        nResId2 = "!BCPJC";
                        nResu = "水泥半成品基价补差";
                        iResSort = (int)cJkBasicObject.cEnumResType.eCL;
                        break;
                    case "C*":                       
                        nResId2 = "!CLBC";
                        nResu = "材料费补差";
                        iResSort = (int)cJkBasicObject.cEnumResType.eCL;
                        break;
                    case "J*":
                        nResId2 = "!JXBC";
                        nResu = "机械费补差";
                        iResSort = (int)cJkBasicObject.cEnumResType.eJX;
                        break;
                    case "Q1*":
                        nResId2 = "!QTBC1";
                        nResu = "其他费补差";
                        iResSort = (int)cJkBasicObject.cEnumResType.eDJ;
                        break;
                    case "Q2*":
                        nResId2 = "!QTBC2";
                        nResu = "其他费补差";
                        iResSort = (int)cJkBasicObject.cEnumResType.eDJ;
                        break;
                    case "R+":
                    case "RG+":
                        nResId2 = "!BRGF";
                        nResu = "补充人工费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eRG;
                        break;
                    case "C+":
                    case "CL+":
                        nResId2 = "!BCLF";
                        nResu = "补充材料费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eCL;
                        break;
                    case "J+":
                    case "JX+":
                        nResId2 = "!BJXF";
                        nResu = "补充机械费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eJX;
                        break;
                    case "R-":
                    case "RG-":
                        nResId2 = "!BRGF";
                        PlusAmount = PlusAmount * -1.0;
                        nResu = "补充人工费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eRG;
                        break;
                    case "C-":
                    case "CL-":
                        nResId2 = "!BCLF";
                        PlusAmount = PlusAmount * -1.0;
                        nResu = "补充材料费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eCL;
                        break;
                    case "J-":
                    case "JX-":
                        nResId2 = "!BJXF";
                        PlusAmount = PlusAmount * -1.0;
                        nResu = "补充机械费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eJX;
                        break;
                    case "R=":
                    case "RG=":
                        nResId2 = aTask.LObjectID;
                        nResu = aTask.ResName;
                        iResSort = (int)cJkBasicObject.cEnumResType.eRG;
                        break;
                    case "C=":
                    case "CL=":
                        nResId2 = aTask.LObjectID;
                        nResu = aTask.ResName;
                        iResSort = (int)cJkBasicObject.cEnumResType.eCL;
                        break;
                    case "J=":
                    case "JX=":
                        nResId2 = aTask.LObjectID;
                        nResu = aTask.ResName;
                        iResSort = (int)cJkBasicObject.cEnumResType.eJX;
                        break;
                    case "S=":
                    case "SB=":
                        nResId2 = aTask.LObjectID;
                        nResu = aTask.ResName;
                        iResSort = (int)cJkBasicObject.cEnumResType.eSB;
                        break;  
                   case "W=":
                   case "WJJ=":
                        nResId2 = aTask.LObjectID;
                        nResu = aTask.ResName;
                        iResSort = (int)cJkBasicObject.cEnumResType.eWJJ;
                        break;  
                    case "CR":
                        nResId2 = "!CSRG";
                        nResu = "其它人工费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eRG;
                        break;
                    case "CC":
                        nResId2 = "!CSCL";
                        nResu = "其它材料费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eCL;
                        break;
                    case "CJ":
                        nResId2 = "!CSJX";
                        nResu = "其它机械费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eJX;
                        break;
                    case "JXHC":
                        nResId2 = "!JXHCF";
                        nResu = "调整机械回程费";
                        iResSort = (int)cJkBasicObject.cEnumResType.eJX;
                        break;
                }
                cReTask cRTaskElement = null;
                // An existing item is searched under the same parent ID sPRID, by ReResU when set,
                // otherwise by ReResID starting with the chosen ID.
                foreach (cJkBasicObject.cReTask mTask in aTask.mReTasks)
                {
                    if (mTask != null)
                    {
                        if (mTask.mReParentReId == sPRID)
                        {
                            if (string.IsNullOrEmpty(mTask.ReResU))
                            {
                                if (mTask.ReResID.StartsWith(nResId2))                                    
                                {
                                    cRTaskElement = mTask;
                                    break;
                                }
                            }
                            else
                            {
                                if (mTask.ReResU == nResId2)
                                {
                                    cRTaskElement = mTask;
                                    break;
                                }
                            }
                        }
                    }
                }
                // A non-zero amount always means adding; only IsAdd false with amount 0 disables
                // the found item through mIsAdmin, and with no found item nothing happens.
                if (IsAdd == false && PlusAmount != 0)
                    IsAdd = true;
                if (IsAdd == false)
                {
                    if (cRTaskElement != null)
                    {
                        cRTaskElement.mIsAdmin = true;
                        aTask.ModifyState = true;
                        aTask.mModify = (int)cEnumRebuildType.eReAnalyLab;
                        NowFloor.UpdateDeptFareChange(aTask, 2, false);
                    }
                }
                else
                {
                    if (cRTaskElement != null)
                    {
                        // BJ adds to the existing amount while other keys replace it. Example:
                        // existing 5 plus BJ 3 gives 8, whereas C+ 3 gives 3.
                        if (AuItem == "BJ")
                        {
                            cRTaskElement.mPlusValue = cRTaskElement.mPlusValue + PlusAmount;
                        }
                        else
                        {
                            cRTaskElement.mPlusValue = PlusAmount;
                        }
                        cRTaskElement.ChangeFValue = cRTaskElement.mPlusValue;
                        cRTaskElement.mIsAdmin = false;
                        // Items with mContain 5 or above are reset to 0, a value every collection
                        // filter in this class accepts, so the re-enabled item is counted again.
                        if (cRTaskElement.mContain >= 5)
                            cRTaskElement.mContain = 0;
                    }
                    else
                    {
                        cJkBasicObject.cResource tNew = new cResource();
                        tNew.LObjectID = nResId2;
                        tNew.ResName = nResu;
                        tNew.IsJr = AuItem == "W=";
                        // "=" keys create a priced item: the amount becomes the unit price in
                        // mYsj, mXsj and GyPrice, the quantity is 1 and the unit is the task's.
                        // Example: R= with 45.5 gives price 45.5 times quantity 1.
                        if (AuItem.Substring(AuItem.Length - 1, 1) == "=")//计算
                        {
                            // iResSort 4 is stored as mType 1 with mIsProdPlaceCalculate set;
                            // other types are stored as they are.
                            if (iResSort == 4)
                            {
                                tNew.mType = 1;
                                tNew.mIsProdPlaceCalculate = true;
                            }
                            else
                            {
                                tNew.mType = iResSort;
                            }
                            tNew.StrUnit = aTask.StrUnit;
                            tNew.mYsj = PlusAmount;
                            tNew.mXsj = PlusAmount;
                            tNew.GyPrice = PlusAmount;
                            PlusAmount = 1;
                        }
                        else
                        {
                            // Other keys create a money item with unit price 1, so the amount is
                            // the quantity; mXsj is 0 when iRtype is 39.
                            tNew.mType = iResSort;
                            tNew.StrUnit = "元";
                            tNew.mYsj = 1;
                            tNew.mXsj = (iRtype == 39 ? 0 : 1);
                            tNew.GyPrice = 1;
                        }
                        cReTask Rt = new cReTask();
                        Rt.mResource = tNew;
                        // TaskAddRes attaches the new item, and an empty task ID, name or unit is
                        // filled from the new resource.
                        cRTaskElement = NowFloor.TaskAddRes(aTask, Rt, null);
                        cRTaskElement.mFactorNum = PlusAmount;
                        cRTaskElement.ChangeFValue = PlusAmount;
                        cRTaskElement.mRtSort = iRtype;
                        if (string.IsNullOrEmpty(aTask.mReResID))
                            aTask.mReResID = tNew.LObjectID;
                        if (string.IsNullOrEmpty(aTask.ReName))
                            aTask.ReName = tNew.ResName;
                        if (string.IsNullOrEmpty(aTask.StrUnit))
                            aTask.StrUnit = tNew.StrUnit;
                        aTask.ModifyState = true;
                        aTask.mModify = (int)cEnumRebuildType.eReAnalyLab;
                        NowFloor.UpdateDeptFareChange(aTask, 2, false);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 判断资源是否被任务项使用
        /// </summary>
        /// <param name="vResu"></param>
        /// <returns></returns>
        private bool IsResEmployed(cJkBasicObject.vResource vResu)
        {
            try
            {
                // True when a non-project task outside the entry's origins has a sub-item whose
                // ReResU equals the resource ID; tasks listed in the origins are ignored.
                if (vResu == null)
                    return false;
                if (vResu.mResource == null)
                    return false;
                bool bok = false;
                foreach (cJkBasicObject.cTask nTask in NowFloor.fTasks.Values)
                {
                    if (nTask == null) continue;
                    if (nTask.mReTasks == null) continue;
                    if (NowFloor.TaskIsProject(nTask)) continue;
                    if (vResu.mOrigins != null)
                    {
                        bok = false;
                        foreach (cReOrigin tOr in vResu.mOrigins.Values)
                        {
                            if (tOr.mEnzymeID == nTask.LObjectID)
                            {
                                bok = true;
                                break;
                            }
                        }
                        if (bok)
                            continue;
                    }
                    foreach(cReTask nt in nTask.mReTasks)
                    {                       
                        if (nt.ReResU == vResu.mResource.LObjectID)
                            return true;
                    }                   
                }
                return false;
            }
            catch (Exception er)
            {
                throw er;
            }
        }
        /// <summary>
        /// 计算未计算的资源
        /// </summary>
        /// <param name="CalPHRes"></param>
        /// <returns></returns>
        public bool CalculateWaitPHBs(List<cJkBasicObject.cResource> CalPHRes)
        {
            try
            {                
                // A given list replaces the floor queue; otherwise the queue filled by
                // UpdateAllPHB is used. The queue is set to null afterwards, so each call
                // processes a queued resource only once.
                if (CalPHRes != null)
                    NowFloor.WaitPHBs = CalPHRes;
                if (NowFloor.WaitPHBs == null)
                    return false;

                if (NowFloor.WaitPHBs.Count == 0)
                    return false;
                int i = -1;
                cJkBasicObject.cResource waitResource = null;
                // An index loop that rereads Count on each pass keeps working if WaitPHBs grows
                // during CalculatePHB, where a foreach would throw.
                while (i < NowFloor.WaitPHBs.Count)
                {                 
                    i = i + 1;
                    if (i >= NowFloor.WaitPHBs.Count) break;
                    waitResource = NowFloor.WaitPHBs[i];
                    if (waitResource != null)
                    {
                        waitResource.ResetState();
                        CalculatePHB(waitResource);
                    }
                }
                NowFloor.WaitPHBs = null;
                return true;
            }
            catch (Exception er)
            {
                throw er;
            }
        }
        /// <summary>
        /// 重新计算配合比资源,
        /// </summary>
        /// <param name="PBResu"></param>
        public bool CalculatePHB(cJkBasicObject.cResource PBResu)
        {
            try
            {
                // Recomputes a PHB resource's prices as rounded sums over its components; returns
                // false when nothing was computed or an exception occurred.
                if (PBResu == null)
                    return false;
                List<cReTask> reTasks;
                double GyValue;
                cJkBasicObject.cResource aResu = null;
                double mxj;
                double mqmfy = 0;
                mxj = 0;
                mqmfy = 0;
                double mIsUse = 0;
                GyValue = 0;
                // Resources with mContain 7 or 9 keep their prices.
                if (PBResu.mContain == 7 || PBResu.mContain == 9) return false;//组合和临时定额特殊处理
                reTasks = null;
                // Without own sub-items, those of the pool resource with the same ID are used.
                if (PBResu.mReTasks == null)
                {
                    aResu = NowFloor.Resource(PBResu.LObjectID);
                    if (aResu == null) return false;
                    if (aResu.mReTasks == null) return false;
                    reTasks = aResu.mReTasks;
                }
                else
                {
                    reTasks = PBResu.mReTasks;
                }
                if (reTasks == null) return false;
                if (reTasks.Count == 0) return false;
                // ResetValue runs only once components exist; a missing or empty list returns
                // false earlier and keeps the old values.
                PBResu.ResetValue();
                foreach (cReTask rT in reTasks)
                {
                    // Components with mContain above 5 or flagged mIsAdmin are excluded, as are
                    // sub-items whose resource is not in the pool.
                    if (rT.mContain > 5) continue;
                    if (rT.mIsAdmin == true) continue;
                    aResu = NowFloor.Resource(rT.ReResU);
                    if (aResu != null)
                    {
                        // Each component adds factor times sub-factor times its price, rounded per
                        // component to 2 places (3 for mXsj). Example: factors 0.5 and 2 with mYsj
                        // 3.125 add 3.13 to mxj.
                        double fAmount = rT.mFactorNum * rT.mReFactorNum;
                        mxj += Math.Round(fAmount * aResu.mYsj, 2, MidpointRounding.AwayFromZero);
                        mqmfy += Math.Round(fAmount * aResu.mQmfy, 2, MidpointRounding.AwayFromZero);
                        mIsUse += Math.Round(fAmount * aResu.IsUse, 2, MidpointRounding.AwayFromZero);
                        GyValue += Math.Round(fAmount * aResu.mXsj, 3, MidpointRounding.AwayFromZero);
                    }
                }
                PBResu.mYsj = Math.Round(mxj, 3, MidpointRounding.AwayFromZero);
                PBResu.mQmfy = Math.Round(mqmfy, 3, MidpointRounding.AwayFromZero);
                // mXsj is taken from the component sum only when mPriceTName is 1 and IsProPlace
                // is 101; otherwise ModifyInfo is called with floor data setting 26.
                if (PBResu.mPriceTName == 1 && PBResu.IsProPlace == 101)
                {
                    PBResu.mXsj = Math.Round(GyValue, 3, MidpointRounding.AwayFromZero);
                }
                else PBResu.ModifyInfo(true, NowFloor.GetDataContain(26));
                PBResu.mIsUse = Math.Round(mIsUse, 3, MidpointRounding.AwayFromZero);
                return true;
            }
            catch
            {
                
                // Any exception returns false, possibly after ResetValue and some price fields
                // have already changed.
                return false;
            }
           
        }
    }
}
