/*
 * Keeps the floor's task collection and the amounts derived from it. AddItemTask is the entry
 * point: it resolves the parent department, rejects busy or locked parents, and registers the task
 * through AddTaskCollection. It then recomputes the task's quantity from the parent's amount
 * through ChangeTaskAmountformParent, resets its pricing fields and finishes with
 * UpdateRbondTasks. The fTasks dictionary, keyed by task id and created on first use, is shared
 * with the department's own taTask list, and both are kept in step. A quantity change can run on
 * through AfreshBond and CancluteBoundNumber to tasks named in a task's bond string, and
 * GetPlusCode hands out unused codes across departments, tasks and resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cJkBasicObject;
using cJKTools;
using cJKBasicDB;
using cJKBasicTableMould;
using cJKTools;
using cJKBasicKey;


using System.Windows.Forms;
using cJKBasicPart;

namespace evroLio
{
    public partial class cValidFloor : cBasicFloor
    {
        /// <summary>
        /// Returns the id of the added task. Returns "" when the task is null, the parent cannot be
        /// found or the parent's state rejects it. Returns "LOCK" when a non-price item targets a
        /// locked department, so callers can tell a lock apart from the other failures.
        /// </summary>
        public string AddItemTask(cTask InTask, string sParent, DataType cDataType,int iOrder)
        {
            int iNum = 7;
            string ReStr;
            try
            {
                if (InTask == null)
                {
                    return "";
                }
                cDept pDept = null;              
                // Task parents are looked up by sParent alone, and every other type uses the
                // overload with the extra argument 2.
                if (cDataType == DataType.cTask)
                {
                    pDept = GetPaDeptp(sParent);
                }
                else
                {
                    pDept = GetPaDeptp(sParent,2);
                }               
                if (pDept == null)
                {
                    return "";
                }            
                // The parent's state must be 0 or less, or 100 or more. A value such as 50 makes
                // the method return "" before anything is changed.
                int pDeptState = pDept.GetitExeUnit(0,false);
                if (!(pDeptState <= 0 || pDeptState >= 100))
                {
                    return "";
                }
                // Price items are the only type that may be added to a locked department, and no
                // message is shown for them.
                if (cDataType != DataType.cPrice)
                {
                    if (pDept.Locked() > 0)
                    {
                        MessageBox.Show("清单被锁定，不能加入子目！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Question);
                        return "LOCK";
                    }
                }
                cTask AceTask = null;
                DataType newType = cDataType;
                // Sections and projects receive items as cTask; adding under an item makes an
                // cRbond and clears its schedule calculation type. Other types keep their own.
                switch (cDataType)
                {
                    case DataType.cDeptProject:
                    case DataType.cDept:
                        newType = DataType.cTask;
                        AceTask = InTask;                        
                        break;
                    case DataType.cTask:
                        newType = DataType.cRbond;
                        AceTask = InTask;
                        AceTask.SetgScheduleCalType("");                        
                        break;
                    case DataType.cTaskWork:
                    case DataType.cPrice:
                    case  DataType.cBrief:
                    case DataType.cReTask:
                        AceTask = InTask;
                        break;
                }
                if (fTasks == null)
                {
                    fTasks = new Dictionary<string, cTask>();
                }
                pDept.GetitQuotaUnit(0, false);
                // Registers the task in fTasks and in the parent's list under the mapped type. For
                // DataType.cTask this may also give the task a new id, which is why ReStr is read
                // from AceTask only at the end.
                AddTaskCollection(AceTask, pDept, newType, iOrder);               
                // Quantity follows the parent only when the parent has the transfer flag and the
                // task reports NeedRelateCal() == 0. ReTask and Brief items never take part in
                // this step.
                if (pDept.IsTransfValue(true) && AceTask.NeedRelateCal() == 0)
                {
                    switch (cDataType)
                    {
                        case DataType.cReTask:
                        case DataType.cBrief:
                            break;
                        default:
                            if (!string.IsNullOrEmpty(AceTask.GetAmountExpression()))
                            {
                                // Both units are normalised so that "㎡" and "m2", or "m³" and
                                // "m3", compare equal. The comparison below ignores case.
                                string scTaskUnit = AceTask.GetAmountExpression().Replace("㎡", "m2");
                                scTaskUnit = scTaskUnit.Replace("m³", "m3");

                                string scPdeptUnit = pDept.GetProjetUnit().Replace("㎡", "m2");
                                scPdeptUnit = scPdeptUnit.Replace("m³", "m3");

                                // A task with neither a value amount nor a value quota gets the
                                // expression "s". ChangeTaskAmountformParent upper-cases this to
                                // "S" and replaces it with the parent amount, so the task copies
                                // the parent quantity.
                                if (string.IsNullOrEmpty(AceTask.GetValueAmount()) && AceTask.GetValueQuota() == null)
                                {
                                    AceTask.SetAmount("s");
                                }
                                // When the task unit equals the parent unit, the transaction unit
                                // factor becomes the reciprocal of the quantity coefficient: a
                                // coefficient of 10 gives 0.1. A zero coefficient gives double
                                // infinity, not an exception.
                                if (string.Compare(scTaskUnit, scPdeptUnit, true) == 0)
                                {
                                    double dModu = AceTask.GetQuantityCoefficient();
                                    AceTask.SetTransactionUnitK(Convert.ToDouble(1 / dModu));
                                    if (NowProject != null)
                                    {
                                        // Decimal places are only filled in when none are set,
                                        // using the project's digit count for the task's unit.
                                        if (AceTask.GetAmountDigital() == 0)
                                        {
                                            AceTask.SetAmountDigital(NowProject.GetDigitalNumber(AceTask.GetProjetUnit()));
                                        }
                                    }
                                }
                            
                        
                            }
                            // The factor is 1 here, so an expression without "S" leaves the amount
                            // unchanged. Only "S" expressions are evaluated against the parent
                            // amount, and bonds are not refreshed because RefBond is false.
                            if (!string.IsNullOrEmpty(AceTask.GetValueAmount()) )
                            {
                                ChangeTaskAmountformParent(AceTask, AceTask.GetValueAmount(),1, false);                               
                            }
                            break;
                    }
                }
                // When the parent has a setup value, its approval cost is recalculated first.
                // ProjectCdd is set to 1 only when the result is exactly 100.
                if (pDept.IsSetUpValue(false))
                {
                    pDept.GetApprovalCost(0);
                    if (pDept.ApprovalCost() == 100)
                    {
                        pDept.SetProjectCdd(1);
                    }
                }
                // These three checks run in order, and each later match overwrites the value set
                // before it. A task matching both the setup and transfer tests ends with 169, and
                // a parent with cost attribute 65 forces 165 regardless.
                if (pDept.IsSetUpValue(false) && AceTask.IsSetUpValue(false))
                {
                    AceTask.SetSetUpValue(159);
                }

                if (pDept.IsTransfValue(false) && AceTask.IsTransfValue(false))
                {
                    AceTask.SetSetUpValue(169);
                }
                if (pDept.ItCostAttr() == 65)
                {
                    AceTask.SetSetUpValue(165);
                }
                // The added task starts with zero bond value, zero approval cost and zero fare
                // adjustment, and with empty claim, relation and optimal-price fields. It is
                // marked as needing relation calculation and takes the floor's claim handling.
                AceTask.SetgbondValue(0);
                AceTask.SetApprovalCost(0);
                AceTask.SetAdjustFareAmount(0);
                AceTask.SetClaim("");
                AceTask.SetRelateCal("");
                AceTask.SetOptimalPrice("");
                AceTask.SetNeedRelateCal(true);
                AceTask.SetClaimDeal(GetClaimDeal());
                AceTask.SetClassGood(true);                
                // Zmodxs is set to 6 only when the quantity coefficient differs from 1; a task
                // whose coefficient is exactly 1 keeps its current value.
                if (AceTask.GetQuantityCoefficient() != 1)
                {
                    AceTask.SetZmodxs(6);
                }
                // Task type 39, or a task with a setup value, switches the change form and sets
                // value quota 9 before the department fares are updated with mode 3.
                if (AceTask.GetAdjustFareAmount() == 0 && (AceTask.ItTaskType() == 39 || AceTask.IsSetUpValue(false)))
                {
                    SetChangeForm(1, 3,false);
                    AceTask.SetValueQuota(9);
                    UpdateDeptFareChange(AceTask, 3, false);
                }
                //设定类别代码
                if (newType == DataType.cDept)
                {
                    // Walks from the parent up through BDept() and skips departments without a
                    // code norm. The first code containing "税前" sets type 211 and the first
                    // containing "税后" sets 212. If no ancestor matches, the type is left as it
                    // was.
                    for (cDept bDept = pDept; bDept != null; bDept = bDept.BDept())
                    {
                        if (string.IsNullOrEmpty(bDept.GetCodeNorm()))
                        {
                            continue;
                        }
                        if (bDept.GetCodeNorm().IndexOf("税前") >= 0)
                        {
                            AceTask.SetTaskType(211);
                            break;
                        }
                        if (bDept.GetCodeNorm().IndexOf("税后") >= 0)
                        {
                            AceTask.SetTaskType(212);
                            break;
                        }
                    }
                }
                //重设小数位
                double UDou = AceTask.GetAmount();
                // Raises the task's decimal places to the count CTools.GetFactDigital reports for
                // the amount's text, so later rounding to GetAmountDigital() keeps the digits
                // already there. It never lowers them.
                int iTemp = CTools.GetFactDigital(UDou.ToString());
                if (iTemp > AceTask.GetAmountDigital())
                {
                    AceTask.SetAmountDigital(iTemp);    
                }
                
                NeedFormatter = 1;
                UpdateRbondTasks(pDept, AceTask);
                // The id is read after registration because AddTaskCollection may have replaced
                // it.
                ReStr = AceTask.ItId();
            }
            catch (Exception err) {
                // Every failure above is passed on to the caller; nothing is swallowed here.
                throw err;
            }
            return ReStr;
        }

        /// <summary>
        /// Re-registers a task that has dropped out of the collection, using its own parent
        /// department and its own sort value as the order. Exceptions are swallowed, so a failure
        /// leaves the collection as it was at that point.
        /// </summary>
        public void RenewTask(cTask nTask)
        {
            try
            {
                // Returns without effect when the collection has never been created, the task is
                // null or deleted, or it has no id.
                if (fTasks == null)
                {
                    return;
                }
                if (nTask == null)
                    return;
                if (nTask.DeleteState())
                    return;
                if (string.IsNullOrEmpty(nTask.ItId()))
                    return;
                cTask cTTask = GetTask(nTask.ItId());
                // Returns when this exact instance is already registered. A different object under
                // the same id falls through and is replaced by AddTaskCollection.
                if (cTTask != null && ReferenceEquals(cTTask, nTask))
                {
                    return;
                }
                AddTaskCollection(nTask, nTask.GetParentDept(), DataType.cTask, nTask.ItSort());
                
            }
            catch
            {
            }

        }

        /// <summary>
        /// 目录下加入目录--一般加入项目目录，定额子目，分部工程量和项目承包方式
        /// </summary>
        /// <param name="AcTask"></param>
        /// <param name="PaDept"></param>
        public void AddTaskCollection(cTask AcTask,cDept PaDept,DataType cDataType,int iOrder)
        {
            int iNum = 3;
            try
            {                
                // Called from AddItemTask and RenewTask; iOrder is passed unchanged to the
                // department's AddTaskInfo.
                if (AcTask == null)
                {
                    return;
                }
                // With no department given, the task's own parent is used, and the method gives up
                // if that is null too.
                if (PaDept == null)
                {
                    PaDept = AcTask.GetParentDept();
                }
                if (PaDept == null)
                {
                    return;
                }
                if (fTasks == null)
                {
                    fTasks = new Dictionary<string, cTask> ();
                }
                // Clears the deleted flag, because GetTaskFactAmount and CancluteBoundNumber
                // return 0 or false for deleted tasks.
                AcTask.DeleteStateSet(false);
                bool bNewTaskID = false;
                // Only DataType.cTask takes part in id handling. A "web" floor always gets a fresh
                // id and an empty id gets one too. Otherwise the result depends only on whether
                // the id is already registered: an unregistered id is replaced, a registered one
                // is kept.
                if (cDataType == DataType.cTask)
                {
                    if (string.Compare(GetFloorTypeChar(), "web", true) == 0)
                    {
                        bNewTaskID = true;
                    }
                    else if (string.IsNullOrEmpty(AcTask.ItId()))
                    {
                        bNewTaskID = true;
                    }
                    else
                    {
                        if (!AcTask.ItId().StartsWith("T"))
                        {
                            bNewTaskID = true;
                        }
                        bNewTaskID = (GetTask(AcTask.ItId()) == null);
                    }
                    if (bNewTaskID)
                    {
                        AcTask.SetLinkManInfo(GetNewPartID(true, null));
                    }
                    else
                    {
                        // A kept id is passed to SetObjMaxID with 1.
                        SetObjMaxID(AcTask.ItId(), 1);
                    }
                }
                cDept pParentDept;
                cTask TempTask = null;
                if (cDataType == DataType.cTask)
                {
                    pParentDept = AcTask.GetParentDept();
                    if (pParentDept != null)
                    {
                        // When the task moves from another department, its entry with the same id
                        // is removed from that department's list, so it is not listed under two
                        // parents.
                        if (!(pParentDept == PaDept || pParentDept.taTask == null))
                        {
                            TempTask = pParentDept.taTask.Find(t => t.ItId() == AcTask.ItId());
                            if (TempTask != null)
                            {
                                pParentDept.taTask.Remove(TempTask);
                            }
                        }
                    }

                    // A task that still has no id after the step above is not added anywhere;
                    // neither fTasks nor any department list is changed.
                    if (string.IsNullOrEmpty(AcTask.ItId()))
                    {
                        return;
                    }
                    TempTask = GetTask(AcTask.ItId());
                    // Dictionary.Add throws ArgumentException if the key already exists. Any other
                    // object holding this id, and then any remaining entry for the key, must be
                    // removed first.
                    if (!(TempTask == AcTask))
                    {
                        if (TempTask != null) RemoveTask(TempTask);
                        if (fTasks.Keys.Contains(AcTask.ItId()))
                        {
                            RemoveTask(AcTask);
                        }
                        fTasks.Add(AcTask.ItId(),AcTask);
                    }
                }
                else
                {
                    // Items of other types have their relation cleared and replace any entry with
                    // the same id. A null id makes Dictionary throw ArgumentNullException, which
                    // is rethrown below.
                    AcTask.SetRelateCal("");
                    if (fTasks.Keys.Contains(AcTask.ItId()))
                    {
                        RemoveTask(AcTask);
                    }
                    fTasks.Add(AcTask.ItId(),AcTask);
                }

                // Raises the sort level to at least 9: a level of 3 becomes 9 and a level of 12
                // stays 12. A raised task is also marked ClassGood.
                if (AcTask.GetitSortLevel() < 9)
                {
                    AcTask.SetitSortLevel(9);
                    AcTask.SetClassGood(true);
                }
                if (PaDept.taTask == null)
                {
                    PaDept.taTask = new List<cTask>();
                }
                // Brief items skip the schedule reset, the duplicate check in the department list
                // and the quantity recompute, but are still passed to AddTaskInfo below.
                if (cDataType != DataType.cBrief)
                {
                    AcTask.SetScheduleAmount(false);
                    TempTask = PaDept.taTask.Find(t => t.ItId() == AcTask.ItId());
                    // Runs only when the department list does not already hold this same object; a
                    // different object with the same id is removed first.
                    if (!(TempTask == AcTask))
                    {
                        
                        if (TempTask != null)
                        {
                            PaDept.taTask.Remove(TempTask);
                        }
                        if (PaDept.ItSortLevel() < 50)
                        {
                            // The department takes the task's sort value only when the
                            // department's level is below 50, the task's sort is above 0 and the
                            // department's sort is not 0.
                            if (!(AcTask.ItSort() <= 0 || PaDept.ItSort() == 0))
                            {
                                PaDept.SetItSort(AcTask.ItSort());
                            }
                        }
                        // Recomputes the quantity from the task's own value amount with factor 1
                        // and no bond refresh, as in AddItemTask.
                        ChangeTaskAmountformParent(AcTask, AcTask.GetValueAmount(), 1,false);
                    }
                }
                // Runs for every type, including brief items.
                PaDept.AddTaskInfo(AcTask,false,iOrder);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// 取得工程量
        /// </summary>
        /// <param name="eTask"></param>
        /// <returns></returns>
        public double GetTaskFactAmount(cTask eTask, string sTermID)
        {
            try
            {
                // Null or deleted tasks count as 0.
                if (eTask == null)
                {
                    return 0;
                }
                if (eTask.DeleteState())
                {
                    return 0;
                }

                // A task for which SetgScheduleCalType returns more than 0 uses GetAmount("")
                // directly, ignoring the term and the parent.
                if (SetgScheduleCalType(eTask) > 0)
                 {
                    return eTask.GetAmount("");
                }
                //以下按取费类型 
                cDept pDept = GetDept(eTask.GetParentDeptID());
                // Without a parent department the plain amount is returned. A deleted parent makes
                // the task count as 0.
                if (pDept == null)
                {
                    return eTask.GetAmount();
                }
                if (pDept.DeleteState())
                {
                    return 0;
                }
                // Level 0, or a department that AllowCalculateFare accepts, falls through to
                // GetAmount(sTermID). Otherwise the task's share of the department's term amount
                // is returned. For example, department amount 200, term amount 50 and task amount
                // 8 give 50 / 200 * 8 = 2, rounded to the task's digits plus 2.
                switch (pDept.ItSortLevel())
                {
                    case 0:
                        break;
                    default:
                        if (AllowCalculateFare(pDept))
                        {
                            break;
                        }
                        double uAmount = eTask.GetAmount("");
                        if (pDept.GetAmount() != 0)
                        {
                            double vAmount = GetTermAmount(pDept);
                            // When the department amount or the task amount is 0, no ratio is
                            // taken and the code falls through to GetAmount(sTermID).
                            if (pDept.GetAmount() * uAmount != 0)
                            {
                                return System.Math.Round(vAmount / pDept.GetAmount() * uAmount, eTask.GetAmountDigital() + 2);                               
                            }
                        }
                        break;                  
                }
                return eTask.GetAmount(sTermID);
            }
            catch (Exception err) {
                throw err;
            }
        }

        /// <summary>
        /// Recomputes every child task of an unlocked department from its own value amount, with
        /// factor 1 and bond refresh on. Returns false for a null department, no child list, a lock
        /// or any exception; children already updated stay updated.
        /// </summary>
        public bool SetTaChildResState(cDept pDept, string sTaskID)
        {
            try
            {
                if (pDept == null)
                {
                    return false;
                }
                if (pDept.taTask == null)
                {
                    return false;
                }
                if (pDept.Locked() > 0)
                {
                    return false;
                }
                foreach (cTask bTask in pDept.taTask)
                {
                    ChangeTaskAmountformParent(bTask, bTask.GetValueAmount(), 1, true);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 指定项单位量的合价重算
        /// </summary>
        /// <param name="BTask"></param>
        public void AfreshBond(cTask BTask)
        {
            int iNum = 11;
            try
            {
                // Nothing happens without a bond string.
                if (BTask == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(BTask.GetBond()))
                {
                    return;
                }
                cTask AceTask;
                int ni;                
                string SJK="";
                double sModu=0;
               // Each ";" entry is either "id*factor" or a bare id with factor 1. For
               // "T12*2.5;T13", T12 gets factor 2.5 and T13 gets 1. A "*" in the first position
               // does not count as a separator, so the whole entry is then taken as the id.
               string[] jks= BTask.GetBond().Split(';');
                for (ni = 0; ni < jks.Length; ni++)
                {
                    int nn = jks[ni].IndexOf("*");
                    if (nn > 0)
                    {
                        SJK = jks[ni].Substring(0, nn);
                        sModu = CTools.GetDouble(jks[ni].Substring(nn + 1));
                    }
                    else
                    {
                        SJK = jks[ni];
                        sModu = 1;
                    }
                    AceTask = GetTask(SJK);
                    // A missing task makes CancluteBoundNumber return false, so GetBond is never
                    // called on null. Bonded tasks with their own bond are recalculated
                    // recursively; nothing tracks visited tasks, so this ends only when no bond
                    // chain loops back on itself.
                    if (CancluteBoundNumber(BTask, AceTask, sModu) && !string.IsNullOrEmpty(AceTask.GetBond()))
                    {
                        AfreshBond(AceTask);
                    }
                }
            }
            catch (Exception err) {
                throw err;
            }
        }

        /// <summary>
        /// 计算乘合价的结果
        /// </summary>
        /// <param name="OriTask"></param>
        /// <param name="BondTask"></param>
        /// <param name="dModu"></param>
        public bool CancluteBoundNumber(cTask OriTask, cTask BondTask, double dModu)
        {
            int NIM = 12;
            try
            {
                // Returns false without change when either task is null or deleted. It also
                // returns false on any exception, which AfreshBond treats as "do not recurse".
                if (OriTask == null)
                {
                    return false;
                }
                if (OriTask.DeleteState())
                {
                    return false;
                }
                if (BondTask == null)
                {
                    return false;
                }
                if (BondTask.DeleteState())
                {
                    return false;
                }
                // The bonded quantity is the source amount times the factor, rounded away from
                // zero to the source's digits: 3.456 * 2 with 2 digits gives 6.91.
                BondTask.SetExpreAmout(System.Math.Round(OriTask.GetAmount() * dModu, OriTask.GetAmountDigital(), MidpointRounding.AwayFromZero));
                BondTask.SetClassGood(true);
                // dCost is the source amount times its group value, rounded to 4 places. The
                // amount expression is empty when dCost is 0, plain "12.5" when the factor is
                // exactly 1, and "12.5 * 2" for factor 2.
                double dCost = System.Math.Round(OriTask.GetAmount() * OriTask.GetitGroup(), 4);
                if (dCost == 0)
                {
                    BondTask.SetAmount("");
                }
                else if (dModu == 1)
                {
                    BondTask.SetAmount(dCost.ToString());
                }
                else
                {
                    BondTask.SetAmount(dCost.ToString() + " * " +  dModu.ToString());
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///  根据关系表达式改变值
        /// </summary>
        public void ChangeTaskAmountformParent(cTask eTask, string sExpre,double double_0, bool RefBond)
        {
            int iNum = 2;
            try
            {
                // Locked tasks, tasks in a deduction group and tasks without a parent department
                // are left unchanged.
                if (eTask == null)
                {
                    return;
                }
                if (eTask.Locked() > 0)
                {
                    return;
                }
                if (!string.IsNullOrEmpty(eTask.GetDeductionGroup()))
                {
                    return;
                }
                cDept pDept = eTask.GetParentDept();
                if (pDept == null)
                {
                    return;
                }
                double EstValue;
                string ReStr;
                int svAS = -1;
                
                if (string.IsNullOrEmpty(sExpre))
                {
                    // When no expression is given, the task's own value amount is used,
                    // upper-cased and trimmed.
                    sExpre = eTask.GetValueAmount().ToUpper().Trim();
                }
                if (!string.IsNullOrEmpty(sExpre))
                {
                    // Spaces are removed and the text upper-cased, so "2 s" becomes "2S". svAS is
                    // the position of the first "S", or -1 when there is none or the expression is
                    // empty.
                    sExpre = sExpre.Replace(" ", "");
                    sExpre = sExpre.ToUpper();
                    svAS = sExpre.IndexOf("S");
                }
                
                double nData = 0;
                //讲述[原始数*S]的关系融合
                if (svAS < 0)
                {
                    // With no "S", the task amount is multiplied by double_0. A factor of 0 or 1
                    // returns at once, so an amount of 4.25 with factor 2 gives 8.5, while factor
                    // 1 changes nothing.
                    if (double_0 == 0)
                    {
                        return;
                    }
                    if (double_0 == 1)
                    {
                        return;
                    }
                    nData = System.Math.Round(eTask.GetAmount() * double_0, eTask.GetAmountDigital(), MidpointRounding.AwayFromZero);
                    
                }
                else
                {
                    if (svAS>0)
                    {
                        // Only the character before the first "S" is checked. When its code is 48
                        // to 58, which covers '0' to '9', every "S" gets a "*" in front, so "2S"
                        // becomes "2*S".
                        string sgF = sExpre.Substring(svAS - 1, 1);
                        int asc_Name = CTools.GetCharAsc(sgF);

                        if (!(asc_Name <= 47 || asc_Name > 58))
                        {
                            sExpre = sExpre.Replace("S", "*S");                       
                        }
                    }
                    
                    // Each "S" becomes the parent amount in parentheses, and the result is
                    // evaluated and divided by the quantity coefficient. With parent amount 150
                    // and coefficient 100, "2*S" becomes "2*(150)", which gives 300 and then 3,
                    // rounded away from zero to the task's digits.
                    EstValue = pDept.GetAmount();
                    sExpre = sExpre.Replace("S", "(" + EstValue + ")");
                    //运算数值                               
                    ReStr = Evaluator.CalculateEval(sExpre);
                    nData = CTools.GetDouble(ReStr);                 
                    nData = System.Math.Round(nData / eTask.GetQuantityCoefficient(),  eTask.GetAmountDigital(), MidpointRounding.AwayFromZero);
                    
                }
                // Changes smaller than 1e-8 are treated as equal, and nothing is written or
                // propagated for them.
                if (System.Math.Abs(nData - eTask.GetAmount()) >= 0.00000001)
                {
                    eTask.SetExpreAmout(nData);                    
                    //一定要附表达式子,否则会和原表冲突            
                    if (svAS<0)
                    {
                        // The stored expression becomes the original amount followed by "*" and
                        // the factor, for example "4.25*2".
                        eTask.SetAmount(eTask.GetValueOriginalAmout() + "*"  + double_0.ToString());                        
                    }
                    //过程标记为工程量是随时可以被重新计算
                    if (eTask.ItTransValue() < 6)
                    {
                        eTask.SetValueQuota(6);
                    }
                    // Bonded tasks are only recalculated when RefBond is set. SetTaChildResState
                    // passes true; AddItemTask and AddTaskCollection pass false.
                    if (RefBond)
                    {
                    if (!string.IsNullOrEmpty(eTask.GetBond()))
                    {
                        AfreshBond(eTask);
                    }
                    }
                    //并更新相关的取费的合价
                    UpdateDeptFareChange(eTask, 2, false);
                }
            }
            catch (Exception err) {
                throw err;
            }
        }

        public double GetRtFactAmount(cTask gTask, cReTask aReso, double dNum)
        {
            // Returns 0 for a missing task, a task without resource info, a missing resource or a
            // resource with status 99 or above.
            if (gTask == null)
            {
                return 0;
            }
            if (gTask.GetResInfo() == null)
            {
                return 0;
            }
            if (aReso == null)
            {
                return 0;
            }                
            if (aReso.ItStatusID() >= 99)
            {
                return 0;
            }
            // The linked resource is loaded once through RenewResouce and stored on aReso for
            // later calls. If it still cannot be found, the bare unit price is returned, not
            // multiplied by dNum.
            if (aReso.bondRbondQu() == null)
            {
                aReso.SetbondRbondQu(RenewResouce(aReso.GetReID(), false));
            }
            if (aReso.bondRbondQu() == null)
            {
                return aReso.GetUnitPrice();
            }
            double dVol = aReso.ItValue();
            // Labour and machine resources skip the adjustment below and are scaled by dNum only.
            if (aReso.bondRbondQu().IsLaworMachine(true))
            {
                return aReso.GetUnitPrice() * dNum;
            }
            else
            {
                // Other resources use their value, scaled by the resource coefficient and rounded
                // to 4 places only when g_Adjust is 11 and the resource needs distinguishing.
                // Price 20, value 0.5, coefficient 1.1 and dNum 3 give 20 * 0.55 * 3 = 33, rounded
                // to 5 places.
                if (g_Adjust == 11 && aReso.bondRbondQu().NeedDistinguish())
                {
                    dVol = System.Math.Round(aReso.ItValue() * aReso.ResCoefficient(), 4);
                }

                return System.Math.Round(aReso.GetUnitPrice() * dVol * dNum, 5, MidpointRounding.AwayFromZero);
            }
        }
        
        /// <summary>
        /// RBOND补充或套用前项目中子部的编号规则
        /// </summary>
        /// <param name="aTask"></param>
        /// <returns></returns>
        public string GetTaskRationCodify(cTask aTask,bool Bsubjoin,string sParent)
        {
            int iNum = 4;
            try
            {
                // Returns "" for a null task or any exception, for example a Substring index past
                // the end of a short code. Otherwise it always returns ItUser(), and code norms
                // change only when ObjNorm is set.
                if (aTask == null)
                {
                    return "";
                }
                string AceStr="";
                if (!string.IsNullOrEmpty(aTask.ObjNorm()))
                {
                    // With Bsubjoin, AceStr takes the part of ItUser after the norm. If ItUser
                    // starts with the norm, every occurrence of the norm is removed. If it starts
                    // with the parent id, the text after norm length plus 2 is kept. If the norm
                    // appears later, the text after it plus one more character is kept.
                    if (Bsubjoin)
                    {
                        string PTemp = aTask.ItUser();
                        if (PTemp.IndexOf(aTask.ObjNorm()) == 0)//夹框原先的含有
                        {
                            AceStr = PTemp.Replace(aTask.ObjNorm(), "");
                        }
                        else if (PTemp.IndexOf(aTask.GetParentDptId()) == 0)//夹框原先的含有
                        {
                            AceStr = PTemp.Substring(aTask.ObjNorm().Length + 2);
                        }
                        else
                        {
                            int PPNO = PTemp.IndexOf(aTask.ObjNorm());
                            if (PPNO > 0)
                            {
                                AceStr = PTemp.Substring(aTask.ObjNorm().Length + PPNO + 1);     
                            }
                        }
                    }
                    // The parent id is compared without regard to case. When the task sits under
                    // another parent and the floor type string has at least 12 characters, the
                    // parent id is put in front of the norm unless its 12th character is "1" or
                    // the norm already starts with that id. For example, norm "01" under parent
                    // "A" becomes "A01".
                    if (string.Compare(sParent, aTask.GetParentDptId(), true) != 0)
                    {
                        if (GetFloorTypeChar().Length >= 12)
                        {
                            if (GetFloorTypeChar().Substring(11, 1) == "1")
                            {
                                aTask.SetObjNorm(aTask.ObjNorm());
                            }
                            else if (aTask.ObjNorm().IndexOf(aTask.GetParentDptId()) == 0)
                            {
                                aTask.SetObjNorm(aTask.ObjNorm());
                            }
                            else
                            {
                                aTask.SetObjNorm(aTask.GetParentDptId() + aTask.ObjNorm());
                            }
                        }
                        else
                        {
                            aTask.SetObjNorm(aTask.ObjNorm());
                        }
                    }
                    else //此段为子部内部考虑
                    {
                        if (GetFloorTypeChar().Length >= 12)
                        {
                            // Within the same parent, the first character of the norm is dropped
                            // when it equals the parent id, ignoring case. This can only match a
                            // one-character parent id.
                            if (string.Compare(aTask.GetParentDptId(), aTask.ObjNorm().Substring(0, 1), true) == 0)
                            {
                                aTask.SetObjNorm(aTask.ObjNorm().Substring(1));
                            }
                            else
                            {
                                aTask.SetObjNorm(aTask.ObjNorm());
                            }
                        }
                        else
                        {
                            aTask.SetObjNorm(aTask.ObjNorm());
                        }
                    }
                    // The code norm is ItUser plus the suffix found above, and ValueQuota is set
                    // to 6 when ItTransValue is below 6.
                    aTask.SetCodeNorm(aTask.ItUser() + AceStr);
                    if (aTask.ItTransValue() < 6)
                    {
                        aTask.SetValueQuota (6);
                    }
                }
                return aTask.ItUser();
            }
            catch { return ""; }
        }

        /// <summary>
        /// Returns the first code sKey followed by 1, 2, 3 and so on that no department, task or
        /// original resource uses as ItUser. An empty key defaults to "补"; with "补1" and "补2"
        /// taken, it returns "补3".
        /// </summary>
        public string GetPlusCode(string sKey)
        {
            int iNum = 13;
            string  ReString = "";
            if (string.IsNullOrEmpty(sKey))
            {
                sKey = "补";
            }
            int iAce = 0;
            bool Isface = false;
            // Every candidate scans all three collections again, stopping at the first match. The
            // loop ends because the collections are finite, so some number is always free.
            while (true)
            {
                iAce = iAce + 1;
                Isface = false;
                ReString = sKey + iAce.ToString();
                if (fDepts != null)
                {
                    foreach (cDept aDept in fDepts.Values)
                    {
                        if (aDept.ItUser() == ReString)
                        {
                            Isface = true;
                            break;
                        }
                    }
                }
                if (!(Isface || fTasks == null))
                {
                    foreach (cTask aTask in fTasks.Values)
                    {
                        if (aTask.ItUser() == ReString)
                        {
                            Isface = true;
                            break;
                        }
                    }
                }
                if (!(Isface || GetOriACeResource() == null))
                {
                    foreach (cResource aResource in GetOriACeResource().Values)
                    {
                        if (aResource.ItUser() == ReString)
                        {
                            Isface = true;
                            break;
                        }
                    }
                }
                if (Isface)
                {
                    continue;
                }
                break;
            }
            return ReString;
        }
       

        public void ChangeTaskFareType(cTask eTask)
        {
            try
            {
                if (eTask == null)
                {
                    return;
                }
                
                // For fare kind 2, the fare expression is fetched from the system server, and
                // ValueQuota is set to 8 when ItTransValue is below 8. Without a server neither
                // happens. Other fare kinds set 8 on the same condition.
                if (GetFareKindType() == 2)
                {
                    
                    if (SystemServer() != null)
                    {
                        GetSysFareExpress(SystemServer(), eTask, "");
                        if (eTask.ItTransValue() < 8)
                        {
                            eTask.SetValueQuota(8);
                        }

                }
                }
                else if (eTask.ItTransValue() < 8)
                {
                    eTask.SetValueQuota (8);
                }
                // ValueQuota is then set to 6 when ItTransValue is still below 6, and department
                // fares are updated with mode 2. Any exception is swallowed, so a failure can
                // leave these steps partly done.
                if (eTask.ItTransValue() < 6)
                {
                    eTask.SetValueQuota(6);
                }
                UpdateDeptFareChange(eTask, 2, false);

            }
            catch { }
        }
    }

}
