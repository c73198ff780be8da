/*
 * Turns fee-variable codes into numbers for the current floor (cValidFloor), either for one task
 * (cTask) or for a department (cDept). AnalyzeVarCode splits a code into a range, m_FareRange, and
 * a value, m_FareValue. It normalizes the value, looks up the user variable into uVariable and,
 * when AllowFareResult is set, a formula fee ID. The entry points GetTaskVarResult,
 * GetObjVarResult, EvaluateDeptFare, GetBlendFare and GetFareFormFareTab then choose between a
 * formula fee, resource totals from SumResourceFare, rate-table values, or a recursive walk over
 * departments and tasks. All of these share the parsed fields and m_Single, so nested calls change
 * them; CalculateDeptListFare and CalculateTaskListFare save and restore the value or the unit
 * flag around their loops. NowFloor must be set first: without a floor most paths return 0 or "0",
 * and text results use "err" to carry a failure up the walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using cJkBasicObject;
using cJKTools;
using cJKBasicPart;

namespace evroLio
{
    /// <summary>
    /// 工程量计算项目解释变量，单独类
    /// </summary>
    public class CalculateVariable
    {
        /// <summary>
        /// 当前部分
        /// </summary>
        private cValidFloor mNowFloor = null;

        /// <summary>
        /// Finalizer that drops the floor, parsed variable and cached department references;
        /// assigning null to NowFloor only replaces the stored floor, because the setter renews
        /// state only for a non-null value.
        /// </summary>
        ~CalculateVariable()
        {
            NowFloor = null;
            uVariable = null;
            mFareDept = null;
        }

        /// <summary>
        /// 当前层的部分
        /// </summary>
        public cValidFloor NowFloor
        {
            set
            {
                // Assigning the floor already held does nothing, so parsed state survives repeated
                // assignment. A different non-null floor first clears all parsed variable state
                // through RenewProperty and then reloads nDaseFareType from floor setting 35;
                // assigning null keeps the old parsed state and nDaseFareType.
                if (mNowFloor != value)
                {
                    mNowFloor = value;
                    if (mNowFloor != null)
                    {
                        RenewProperty();
                        // nDaseFareType is the third argument of every formula-fee call in this
                        // class that passes "a"; it stays at its initial 3 until a floor supplies
                        // setting 35.
                        nDaseFareType = mNowFloor.GetFloorSetting(35);
                    }
                }
            }
            get
            {
                return mNowFloor;
            }
        }

        /// <summary>
        /// 专业infId
        /// </summary>
        private string mRationSpecialty = "";

        /// <summary>
        /// 专业infId
        /// </summary>
        public string m_RationSpecialty
        {
            get
            {
                return mRationSpecialty;
            }
            set
            {
                mRationSpecialty = value;
            }
        }

        /// <summary>
        /// Range part of the parsed variable, such as "RG" or "All"; the switch statements across
        /// the class branch on it, and changing it resets uVariable.
        /// </summary>
        private string mFareRange = "";
        /// <summary>
        /// 变量
        /// </summary>
        public string m_FareRange
        {
            get
            {
                return mFareRange;
            }
            set
            {
                // Compared without case, so "rg" replacing "RG" changes nothing. On a real change,
                // a leading "specialty:" prefix is moved into m_RationSpecialty, e.g. "a:JX1"
                // stores range "JX1" and specialty "a"; a colon at position 0 stays in the range.
                // uVariable is cleared on every change, so any lookup for the range must run after
                // this assignment.
                if (string.Compare(mFareRange, value, true) != 0)
                {
                    mFareRange = value;
                    if (!string.IsNullOrEmpty(mFareRange))
                    {
                        int nPos = mFareRange.IndexOf(":");
                        if (nPos > 0)
                        {
                            m_RationSpecialty = mFareRange.Substring(0, nPos);
                            mFareRange = mFareRange.Substring(nPos + 1);
                        }
                    }

                    //清空
                    this.uVariable = null;
                }
            }
        }

        /// <summary>
        /// 错误标志
        /// </summary>
        private string mStrErr = "";

        /// <summary>
        /// 计算公式费用项目
        /// </summary>
        private string mCalculateFareID = "";

        /// <summary>
        /// 计算公式费用项目
        /// </summary>
        public string m_CalculateFareID
        {
            get
            {
                return mCalculateFareID;
            }
            set
            {
                mCalculateFareID = value;
            }
        }

        /// <summary>
        /// Value part of the parsed variable, such as "HJ", "DJ" or a normalized code like "RGF";
        /// SumResourceFare, CalculateDeptListFare and GetTaskRateFare branch on it.
        /// </summary>
        private string mFareValue = "";
        /// <summary>
        /// 费用代码
        /// </summary>
        public string m_FareValue
        {
            get
            {
                return mFareValue;
            }
            set
            {
                // A case-insensitive change clears mStrErr and retries the formula-fee lookup,
                // which acts only when AllowFareResult is true. With AllowFareResult set, the text
                // also drives m_Single: "RGHJ" makes it false and "QTDJ" true; when both
                // substrings appear the "dj" test runs last and wins, and a value with neither
                // leaves m_Single as it was.
                if (string.Compare(mFareValue, value, true) != 0)
                {
                    mFareValue = value;
                    mStrErr = "";
                    //分析赋值
                    FindCalculateFareID();

                    if (!string.IsNullOrEmpty(mFareValue) && AllowFareResult)
                    {
                        //IndexOf("hj") 必须放在前面
                        if (mFareValue.ToLower().IndexOf("hj") >= 0)
                        {
                            //合计直接复制
                            m_Single = false;
                        }

                        if (mFareValue.ToLower().IndexOf("dj") >= 0)
                        {
                            //单价直接复制
                            m_Single = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// bAllowFareResult gates both the formula-fee lookup in FindCalculateFareID and the
        /// m_Single update in the m_FareValue setter; bOlnyCheck makes GetFareFormResources and
        /// SumResourceFare work on one placeholder resource instead of real department resources.
        /// </summary>
        private bool bAllowFareResult = false;
        private bool bOlnyCheck = false;

        /// <summary>
        /// 是否查找取费结果是否允许
        /// </summary>
        public bool AllowFareResult
        {
            get
            {
                return bAllowFareResult;
            }
            set
            {
                bAllowFareResult = value;
            }
        }

        /// <summary>
        /// 是否仅作检查
        /// </summary>
        public bool mOlnyCheck
        {
            get
            {
                return bOlnyCheck;
            }
            set
            {
                bOlnyCheck = value;
            }
        }

        /// <summary>
        /// 变量分析变量
        /// </summary>
        private cUserFare mVariable = null;

        /// <summary>
        /// 变量分析变量
        /// </summary>
        public cUserFare uVariable
        {
            get
            {
                return mVariable;
            }
            set
            {
                mVariable = value;
            }
        }

        /// <summary>
        /// True asks for a unit value, false for a total; callers multiply by an amount only when
        /// it is false, and CalculateTaskListFare forces it to true per task and restores it
        /// afterwards.
        /// </summary>
        private bool bSingle = false;
        /// <summary>
        /// 是否单价标志，否则为合价
        /// </summary>
        public bool m_Single
        {
            get
            {
                return bSingle;
            }
            set
            {
                if (bSingle != value)
                {
                    bSingle = value;
                }
            }
        }

        /// <summary>
        /// 取费的Dept
        /// </summary>
        private cDept mFareDept = null;

        /// <summary>
        /// 缺省取费方式
        /// </summary>
        private int nDaseFareType = 3;

        /// <summary>
        /// 清空
        /// </summary>
        public void RenewProperty()
        {
            // AllowFareResult is turned off before the fee value is cleared, so the m_FareValue
            // setter does no formula lookup and no m_Single change here. Clearing the range also
            // clears uVariable through its setter. m_Single and nDaseFareType are left as they
            // are.
            this.mFareDept = null;
            this.uVariable = null;
            this.AllowFareResult = false;
            this.m_CalculateFareID = "";
            this.m_FareRange = "";
            this.m_FareValue = "";
            this.m_RationSpecialty = "";
        }

        /// <summary>
        /// 获得混合取费的计算合价
        /// </summary>
        /// <param name="nDept"></param>
        /// <param name="sFareCode"></param>
        /// <returns></returns>
        public double GetBlendFare(cDept nDept, string sFareCode)
        {
            // Sums a blended fee for a department. m_Single is forced to false so the parts come
            // out as totals, but the parses inside the switch can flip it again through the
            // m_FareValue setter when AllowFareResult is true, and the flag is left as the last
            // parse set it. Any exception yields 0 instead of propagating.
            string sValue = "";
            double dFareValue = 0;
            try
            {
                if (string.IsNullOrEmpty(sFareCode))
                {
                    return 0;
                }
                //分析变量
                AnalyzeVarCode(sFareCode, "");
                m_Single = false;
                // Example for the default branch: "RG_HJ+CL_HJ" is split on '+', each part is
                // parsed and evaluated with EvaluateDeptFare, and the numeric results are added;
                // empty results add nothing.
                switch (sFareCode)
                {
                    case "ZG"://征地费用
                    case "ZGZR":
                        // This parse and the assignments inside GetOneOffFare agree on range "ZG"
                        // and value "HJ"; the result is only the one-off resource total, which is
                        // 0 when no original resource passes GetZOrDH.
                        AnalyzeVarCode("ZG_HJ", "");
                        dFareValue += GetOneOffFare(nDept);
                        break;
                    case "ZGF":
                        // The land-occupation part is evaluated first and the one-off total is
                        // added to it; the one-off step leaves range "ZG" and value "HJ" on the
                        // instance for later calls.
                        AnalyzeVarCode("ZY_HJ", "");//占用耕地费
                        sValue = EvaluateDeptFare(nDept);
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            dFareValue = CTools.GetDouble(sValue);
                        }
                        dFareValue += GetOneOffFare(nDept);
                        break;
                    case "ALLAWF"://建安费
                    case "AWF":
                        // With m_Single false, the rate-table fee is multiplied by the department
                        // amount when its GetNodeType() is 50 or more, and taken per one unit
                        // otherwise; the "AQ_HJ" department fee is then added.
                        dFareValue = GetFareFormFareTab(nDept, "AWCSF");
                        AnalyzeVarCode("AQ_HJ", "");//安全生产费
                        sValue = EvaluateDeptFare(nDept);
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            dFareValue += CTools.GetDouble(sValue);
                        }
                        break;
                    default:
                        string[] strList = sFareCode.Split('+');
                        int i;
                        for (i = 0; i < strList.Length; i++)
                        {
                            AnalyzeVarCode(strList[i], "");
                            sValue = EvaluateDeptFare(nDept);
                            if (!string.IsNullOrEmpty(sValue))
                            {
                                dFareValue += CTools.GetDouble(sValue);
                            }
                        }
                        break;
                }
                return dFareValue;
            }
            catch
            {
                return 0;
            }
            finally
            { }
        }

        /// <summary>
        /// 取概算工程一次性费用
        /// </summary>
        /// <param name="fareDept"></param>
        /// <returns></returns>
        private double GetOneOffFare(cDept fareDept)
        {
            // Returns 0 when there is no floor or the floor has no original resources. fareDept
            // may be null, in which case GetFareFormResources also returns 0, because no task is
            // passed.
            double dFare = 0;
            if (this.NowFloor == null)
            {
                return 0;
            }
            if (this.NowFloor.GetOriACeResource() == null)
            {
                return 0;
            }
            // Only the first resource that passes the GetZOrDH test triggers the calculation, and the
            // loop then stops. The sum itself covers the whole "ZG" range with "HJ" totals of the
            // department, not just that resource.
            foreach (cResource resource in this.NowFloor.GetOriACeResource().Values)
            {
                if (resource.GetZOrDH())
                {
                    // These assignments stay on the instance after the call. When the range
                    // actually changes, the setter also clears uVariable, so GetVariableStype
                    // returns 0 inside SumResourceFare and no resource is rejected for belonging
                    // to another table.
                    m_FareRange = "ZG";
                    m_FareValue = "HJ";
                    dFare = GetFareFormResources(fareDept, null);
                    break;
                }
            }
            return dFare;
        }

        /// <summary>
        /// 取得工程量清单变量值
        /// </summary>
        /// <param name="VarTask"></param>
        /// <param name="sFareVar"></param>
        /// <returns></returns>
        public string GetTaskVarResult(cTask VarTask, string sFareVar)
        {
            // Returns a task's variable value as text: "0" when there is no task or floor, or when
            // the range check or the specialty filter rejects the task; "err" when the rate path
            // reports an error; otherwise a number. Exceptions are rethrown.
            try
            {
                if (VarTask == null)
                {
                    return "0";
                }
                if (this.mNowFloor == null)
                {
                    return "0";
                }
                //注意一下变量的赋值
                m_RationSpecialty = "";
                if (!string.IsNullOrEmpty(sFareVar))
                {
                    // Uses the last colon, while the m_FareRange setter uses the first: for
                    // "a:CL_HJ" the specialty is "a" and "CL_HJ" remains.
                    int nPos = sFareVar.LastIndexOf(":");
                    if (nPos > 0)
                    {
                        m_RationSpecialty = sFareVar.Substring(0, nPos);
                        sFareVar = sFareVar.Substring(nPos + 1);
                    }
                    else
                    {
                        m_RationSpecialty = "";
                    }
                    // The last underscore separates prefix and suffix, e.g. "CL_HJ" gives "CL" and
                    // "HJ". A task outside the prefix's range returns "0". A prefix not in the
                    // resource list, such as "QZ", is dropped and only its suffix goes on; a
                    // resource prefix such as "CL" keeps the full "CL_HJ".
                    nPos = sFareVar.LastIndexOf("_");
                    if (nPos > 0)
                    {
                        string sVariable = sFareVar.Substring(0, nPos);    //变量前缀：YS、GC、RG、CL、JX、FX、QT、SBF
                        string sfareValue = sFareVar.Substring(nPos + 1); //变量后缀
                        if (!CheckTaskFareRange(VarTask, sVariable))
                        {
                            return "0";
                        }
                        if (!IsResourceVariable(sVariable))
                        {
                            sFareVar = sfareValue; //CL、JX、FX、QT、SBF、ZC(可能实体)
                        }
                    }
                    // AnalyzeVarCode clears m_RationSpecialty, so the prefix read above is saved
                    // and put back. A bare suffix such as "HJ" is parsed only when no range is set
                    // yet; otherwise the range and value already on the instance are used
                    // unchanged.
                    string strSave = m_RationSpecialty;
                    if (sFareVar.IndexOf("_") > 0 || string.IsNullOrEmpty(this.mFareRange))
                    {
                        AnalyzeVarCode(sFareVar, "");
                    }
                    m_RationSpecialty = strSave;
                }
                // When a specialty was given, the task's specialty from GetSpecialty must match it
                // ignoring case, e.g. prefix "c" only accepts tasks whose parent show ID starts
                // with "03" under fare type 2, or whose ration code is "c".
                string sSpecialty = GetSpecialty(VarTask);
                if (!string.IsNullOrEmpty(m_RationSpecialty) && string.Compare(sSpecialty, m_RationSpecialty, true) != 0)
                {
                    return "0";
                }
                // The task amount is kept so the resource branch can restore the work amount it
                // changes temporarily.
                double taskBudget = VarTask.GetAmount();
                string sResult;
                double dValue = 0;
                switch (m_FareRange)
                {
                    // Both funding cases use GetSbdj times GetAmount rounded to two places away
                    // from zero, e.g. 12.5 × 3 = 37.5; "DFZJ" then divides by the area of the
                    // task's parent node when that area is positive, e.g. 37.5 / 15 = 2.5, and
                    // returns the undivided total otherwise.
                    case "ZZJ"://资助金                     		
                        dValue = Math.Round(VarTask.GetSbdj() * VarTask.GetAmount(), 2, MidpointRounding.AwayFromZero);
                        sResult = dValue.ToString();
                        break;
                    case "DFZJ"://地方资金             
                        double nValue = this.NowFloor.GetNodeArea(VarTask.GetParentID(), false);   //指标单位数量
                        dValue = Math.Round(VarTask.GetSbdj() * VarTask.GetAmount(), 2, MidpointRounding.AwayFromZero);
                        if (nValue > 0)
                        {
                            sResult = (dValue / nValue).ToString();
                        }
                        else
                        {
                            sResult = dValue.ToString();
                        }
                        break;
                    default:
                        // Formula fee: the task's value scaled by its amount unless m_Single, e.g.
                        // 4.2 per unit × 10 = 42. Math.Round without a mode rounds midpoints to
                        // even here, unlike the away-from-zero rounding of the funding cases.
                        if (!string.IsNullOrEmpty(m_CalculateFareID))
                        {
                            double dMultiple = this.m_Single ? 1 : VarTask.GetAmount();
                            dValue = VarTask.ᜊ(m_CalculateFareID, "a", nDaseFareType);
                            dValue = Math.Round(dValue * dMultiple, 2);
                        }
                        else
                        {
                            // The resource path is taken for a resource range, or when the parsed
                            // user variable belongs to table 3 with a positive uStype. The task's
                            // work amount is set to 1 for a unit value or to its full amount for a
                            // total, then restored from taskBudget.
                            if (this.IsResourceVariable(m_FareRange) || this.GetVariableStype(3) > 0)
                            {
                                //资源取费                     
                                VarTask.set_dWorkAmount(this.m_Single ? 1 : VarTask.GetAmount());
                                dValue = this.GetFareFormResources(null, VarTask);
                                VarTask.set_dWorkAmount(taskBudget);
                            }
                            else
                            {
                                //费率取费
                                dValue = GetTaskRateFare(VarTask);
                            }
                        }
                        // GetTaskRateFare sets mStrErr to "err" when the task's rate calculation
                        // reports an error; that is returned as text instead of a number.
                        if (this.mStrErr == "err")
                        {
                            return "err";
                        }
                        sResult = dValue.ToString();
                        break;
                }
                return sResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 对象型变量取值
        /// </summary>
        /// <param name="VarDept"></param>
        /// <param name="sFareVar"></param>
        /// <returns></returns>
        public string GetObjVarResult(cDept VarDept, string sFareRange, string sFareVar)
        {
            // Department counterpart of GetTaskVarResult: range and value are parsed from separate
            // arguments, then funding formulas, resource totals, a formula fee or EvaluateDeptFare
            // supply the total, which is divided by the department amount when m_Single asks for a
            // unit value. Returns "0" with no department or floor and rethrows exceptions.
            try
            {
                if (VarDept == null)
                {
                    return "0";
                }
                if (this.mNowFloor == null)
                {
                    return "0";
                }
                //分析关键词
                AnalyzeVarCode(sFareRange, sFareVar);
                //所需的特殊处理
                if (VarDept.GetShowID() == "DaseDept" && this.NowFloor.GetFareType(VarDept) == 2 && this.m_FareValue == "HJ" && (this.m_FareRange == "ST" || this.m_FareRange == "CS") && VarDept.ᜀ != null && VarDept.ᜀ.Count > 0)
                {
                    //土建取费引用是把钢筋合价算在实体单价了，
                    //所以只需要这里取钢筋合价时，把费率置成1
                    VarDept.ᜁ = null;
                }
                // Cleared before evaluation; in the class-total branch mStrErr then holds
                // EvaluateDeptFare's whole text result, not just an error flag.
                mStrErr = "";
                double dDeptFare = 0;
                switch (m_FareRange)
                {
                    case "ZZJ"://资助金
                        // For departments whose GetNodeType() is below 50, the value comes from one member;
                        // from 50 up, it comes from GetTotalFare().
                        dDeptFare = VarDept.GetNodeType() < 50 ? VarDept.GetColligateFare() : VarDept.GetTotalFare();
                        break;
                    // Same total as "ZZJ", divided by the area of the department's part when
                    // positive, e.g. 900 / 30 = 30; this branch returns before the m_Single
                    // division below.
                    case "DFZJ"://地方资金
                        dDeptFare = VarDept.GetNodeType() < 50 ? VarDept.GetColligateFare() : VarDept.GetTotalFare();
                        double nValue = this.NowFloor.GetNodeArea(VarDept.GetPartID(), false);   //指标单位数量
                        if (nValue > 0)
                        {
                            return (dDeptFare / nValue).ToString();
                        }
                        return dDeptFare.ToString();
                    default:
                        // Priority is resource total, then formula fee, then EvaluateDeptFare, so
                        // by the time EvaluateDeptFare runs its own formula and resource checks
                        // are already ruled out.
                        if (this.IsResourceVariable(m_FareRange) || this.GetVariableStype(3) > 0)
                        {
                            //资源取费
                            dDeptFare = GetFareFormResources(VarDept, null);
                        }
                        else if (!string.IsNullOrEmpty(m_CalculateFareID))
                        {
                            //计算公式取费
                            dDeptFare = VarDept.ᜊ(m_CalculateFareID, "a", nDaseFareType);
                        }
                        else
                        {
                            //按类计算，总预算取得
                            mStrErr = EvaluateDeptFare(VarDept);
                            if (mStrErr == "err")
                            {
                                return mStrErr;
                            }
                            else if (mStrErr == "0")
                            {
                                return "0";
                            }
                            else
                            {
                                dDeptFare = CTools.GetDouble(mStrErr);
                            }
                        }
                        // Unit value: the total divided by the department amount and rounded to
                        // three places, e.g. 1000 / 3 = 333.333; a zero amount returns the total
                        // as it is.
                        if (this.m_Single)
                        {
                            if (VarDept.GetAmount() == 0)
                            {
                                return dDeptFare.ToString();
                            }
                            dDeptFare = Math.Round(dDeptFare / VarDept.GetAmount(), 3);
                        }
                        break;
                }
                return dDeptFare.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 取得某个部门的费用代码
        /// </summary>
        /// <param name="mDept"></param>
        /// <returns></returns>
        public string EvaluateDeptFare(cDept mDept)
        {
            // Returns a department's fee as text, "err" when any nested step reports one, "0" for
            // no department. A formula fee ID wins, then a resource variable; after that the
            // integer from mDept.ᜋ(0, false) picks the path: 0 sends the department alone through
            // CalculateDeptListFare, 100 or more uses its task list, 50 to 99 uses
            // CalculateDeptListFare over mDept.ᜀ, and any other value sums children recursively.
            try
            {
                if (mDept == null)
                {
                    return "0";
                }
                string sValue = "";
                double dFareValue = 0;
                //计算公式变量
                //赋值
                if (!string.IsNullOrEmpty(m_CalculateFareID))
                {

                    // The formula fee is returned as it comes, without multiplying by the
                    // department amount or checking m_Single.
                    dFareValue = mDept.ᜊ(m_CalculateFareID, "a", nDaseFareType);
                    return dFareValue.ToString();
                }

                //按资源计算，总预算取得
                if (IsResourceVariable(m_FareRange) || GetVariableStype(3) > 0)
                {
                    dFareValue = GetFareFormResources(mDept, null);
                    return dFareValue.ToString();
                }

                //费率取费
                int nDeptType = mDept.ᜋ(0, false);
                //合成类
                if (nDeptType == 0)
                {
                    List<cDept> list = new List<cDept>();
                    list.Add(mDept);
                    sValue = CalculateDeptListFare(list);
                    if (string.Compare(sValue, "err", true) == 0)
                    {
                        return "err";
                    }
                    dFareValue = CTools.GetDouble(sValue);
                    return dFareValue.ToString();
                }

                //工程量表类
                if (nDeptType >= 100)
                {
                    // With bAllRange false each task must also pass CheckTaskFareRange for the
                    // current range; the result is "" when the floor is missing, which callers
                    // treat as nothing added.
                    sValue = CalculateTaskListFare(mDept, false);
                    return sValue;
                }

                //工料机表类（上次循环计算类）
                if (nDeptType >= 50)
                {
                    return CalculateDeptListFare(mDept.ᜀ);
                }

                //以下为总概或统部
                if (m_Single)
                {
                    //如果上次循环计算项为总概或统部，这种情况下无法计算单价
                    return "0";
                }
                // A unit value cannot be summed over children, so m_Single has already returned
                // "0". Each child goes through EvaluateDeptFare again, e.g. children worth "120"
                // and "30" give "150"; one "err" stops the walk.
                foreach (cDept childDept in mDept.ᜀ)
                {
                    sValue = EvaluateDeptFare(childDept);
                    if (string.Compare(sValue, "err", true) == 0)
                    {
                        return "err";
                    }
                    if (!string.IsNullOrEmpty(sValue))
                    {
                        dFareValue += CTools.GetDouble(sValue);
                    }
                }
                return dFareValue.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        ///根据子结构类计算费用
        /// </summary>
        /// <param name="deptList"></param>
        /// <returns></returns>
        private string CalculateDeptListFare(List<cDept> deptList)
        {
            // Sums the fee of each listed department under the current range and value.
            // m_FareValue is saved because it may be switched to "QTF" for one item; it is put
            // back after every item and again in finally. Returns "0" for a null or empty list and
            // when the parsed variable belongs to a table other than 2.
            string orgDataFare = this.m_FareValue;
            string sValue = "";
            double dFareValue = 0;
            try
            {
                if (deptList == null) { return "0"; }
                if (deptList.Count == 0) { return "0"; }
                int nValue = this.GetVariableStype(2);
                if (nValue < 0) { return "0"; }
                foreach (cDept Item in deptList)
                {
                    //在工料机表内加一个临时费用看是否显示
                    if (this.NowFloor.IsBDNovalid(Item)) { continue; }
                    /*继续获取计算值
			        工程量表（暂不考虑计算公式）根据工程量代号，工程量表特殊属性设置为true
			        取对应的工程量计算值，如果取不到，并且没有费用代码、则赋值工程量表属性中的费用
			        如果取到则增加对应的设备费、其他材料费
			        */
                    if (this.m_FareRange == "BG")
                    {
                        // Range "BG" evaluates only the first item that passes the IsBDNovalid
                        // test, through its full task list, and then leaves the loop.
                        sValue = CalculateTaskListFare(Item, true);
                        if (string.Compare(sValue, "err", true) == 0)
                        {
                            return "err";
                        }
                        if (!string.IsNullOrEmpty(sValue))
                        {
                            dFareValue += CTools.GetDouble(sValue);
                        }
                        break;
                    }
                    switch (m_FareRange)
                    {
                        // Machinery ranges accept every item except those of specialty "c" whose
                        // parent department passes IsOnlyResourceChanged; other ranges keep only
                        // items for which Item.ᜋ(range, nValue) is true.
                        case "JX1":
                        case "JX2":
                        case "JF":
                            string Specialty = this.GetSpecialty(Item);
                            if (Specialty == "c" && IsOnlyResourceChanged(Item.GetParentDept()))
                            {
                                //机械安装工程费不计算
                                continue;
                            }
                            break;
                        default:
                            if (!Item.ᜋ(m_FareRange, nValue))
                            {
                                continue;
                            }
                            break;
                    }
                    // For items where Item.ᜊ("", false) is 0, any value containing "ZJF" is
                    // replaced by "QTF" for this item only; the assignment runs the m_FareValue
                    // setter as well.
                    if (Item.ᜊ("", false) == 0 && m_FareValue.IndexOf("ZJF") >= 0)
                    {
                        m_FareValue = "QTF";
                    }
                    //工料机使用
                    #region 工料机使用

                    if (IsResourceVariable(m_FareValue))
                    {
                        // The resource test here checks the value, not the range, so a value such
                        // as "GR" sends the item to GetFareFormResources.
                        dFareValue += this.GetFareFormResources(Item, null);
                    }
                    else
                    {
                        //过滤直接费后的费用值
                        switch (this.m_FareValue)
                        {
                            // HJ is amount × GetSbdj rounded away from zero, e.g. 2 × 15.25 =
                            // 30.5. QTF follows m_Single, while QTDJ always takes the per-unit
                            // figure and QTHJ always the total.
                            case "HJ":
                                dFareValue += Math.Round(Item.GetAmount() * Item.GetSbdj(), 2, MidpointRounding.AwayFromZero);
                                break;
                            case "QTF":
                                if (m_Single)
                                {
                                    dFareValue += Math.Round(Item.GetQt2Fare(), 2, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    dFareValue += Math.Round(Item.GetAmount() * Item.GetQt2Fare(), 2, MidpointRounding.AwayFromZero);
                                }
                                break;
                            case "QTDJ":
                                dFareValue += Math.Round(Item.GetQt2Fare(), 2, MidpointRounding.AwayFromZero);
                                break;
                            case "QTHJ":
                                dFareValue += Math.Round(Item.GetAmount() * Item.GetQt2Fare(), 2, MidpointRounding.AwayFromZero);
                                break;
                            default:
                                if (!string.IsNullOrEmpty(m_CalculateFareID))
                                {
                                    // Formula fee per item: copied as is for a unit value,
                                    // otherwise multiplied by the item amount and rounded; without
                                    // a formula ID the item's task list is summed with no range
                                    // filter.
                                    double dCalculate = Item.ᜊ(m_CalculateFareID, "a", nDaseFareType);
                                    if (m_Single)   //复制
                                    {
                                        dFareValue += dCalculate;
                                    }
                                    else //累计
                                    {
                                        dFareValue += Math.Round(dCalculate * Item.GetAmount(), 2);
                                    }
                                }
                                else
                                {
                                    sValue = CalculateTaskListFare(Item, true);
                                    if (string.Compare(sValue, "err", true) == 0)
                                    {
                                        return "err";
                                    }
                                    if (!string.IsNullOrEmpty(sValue))
                                    {
                                        dFareValue += CTools.GetDouble(sValue);
                                    }
                                }
                                break;
                        }
                    }

                    #endregion 工料机使用
                    m_FareValue = orgDataFare;
                }
                return dFareValue.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                m_FareValue = orgDataFare;
            }
        }

        /// <summary>
        /// 通过cBudget对象获取专业
        /// </summary>
        /// <param name="budget"></param>
        /// <returns></returns>
        private string GetSpecialty(cBudget budget)
        {
            // Maps the first two characters of a department's show ID, "01" to "07", to "a" to
            // "g", e.g. "0312" gives "c"; the show ID must be longer than two characters. A task
            // uses its parent department only when the floor's fare type for that parent is 2, and
            // otherwise falls back to its ration code. The test uses the exact runtime type name,
            // so objects of any other type, derived types included, yield "".
            try
            {
                //转换类型 获取item
                cDept cparentDept = null;
                cTask task = null;
                switch (budget.GetType().FullName)
                {
                    case "cJkBasicObject.cDept"://表达式属性来自部门
                        cparentDept = (cDept)budget;
                        break;
                    case "cJkBasicObject.cTask"://表达式属性来自工程量
                        task = (cTask)budget;
                        if (this.NowFloor.GetFareType(task.GetParentDept()) == 2)
                        {
                            cparentDept = task.GetParentDept();
                        }
                        break;
                }
                //计算部位
                if (cparentDept != null && cparentDept.GetShowID().Length > 2 && !string.IsNullOrEmpty(cparentDept.GetShowID()))
                {
                    string sValue = cparentDept.GetShowID().Substring(0, 2);   //通过部位截取
                    switch (sValue)
                    {
                        case "01":
                            return "a";
                        case "02":
                            return "b";
                        case "03":
                            return "c";
                        case "04":
                            return "d";
                        case "05":
                            return "e";
                        case "06":
                            return "f";
                        case "07":
                            return "g";
                        default:
                            break;
                    }
                }
                if (task != null)
                {
                    return task.GetRationCode();
                }
                return "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 只修改工料机吗？
        /// </summary>
        /// <param name="dept"></param>
        /// <returns></returns>
        private bool IsOnlyResourceChanged(cDept dept)
        {
            // A missing department counts as false; otherwise the result of its
            // __nf49f21b85715087a7275ff65(false) call is returned.
            if (dept == null)
            {
                return false;
            }
            return dept.__nf49f21b85715087a7275ff65(false);
        }

        /// <summary>
        /// 工程量计算转换为工程量清单
        /// </summary>
        /// <param name="dept"></param>
        /// <param name="bAllRange"></param>
        /// <returns></returns>
        private string CalculateTaskListFare(cDept dept, bool bAllRange)
        {
            // Sums task values for a department: each counted task adds its unit value times the
            // floor's actual amount, rounded away from zero, e.g. 12.34 × 2.5 = 30.85. m_Single is
            // forced to true so GetTaskVarResult returns a unit value, and the caller's flag is
            // restored in finally. Returns "" with no floor or department and "0" when dept.ᜁ is
            // null.
            bool srcSingle = this.m_Single;
            try
            {
                if (this.mNowFloor == null)
                {
                    return "";
                }
                if (dept == null)
                {
                    return "";
                }
                if (dept.ᜁ == null)
                {
                    return "0";
                }
                double ResultValue;
                double dValue;
                double dAmount;
                ResultValue = 0;
                dValue = 0;
                dAmount = 0;
                foreach (cTask task in dept.ᜁ)
                {
                    // Null tasks and tasks for which the floor's IsBDNovalid test is true are skipped.
                    if (task != null && !this.NowFloor.IsBDNovalid(task))
                    {
                        // One task of another specialty makes the whole department return "0",
                        // dropping any sum built so far.
                        if (!string.IsNullOrEmpty(m_RationSpecialty) && string.Compare(GetSpecialty(task), m_RationSpecialty, true) != 0)
                        {
                            return "0";
                        }
                        // With bAllRange false a task outside the current range is skipped;
                        // CheckTaskFareRange also replaces uVariable while it looks up the range.
                        if (!bAllRange && !CheckTaskFareRange(task, this.m_FareRange))
                        {
                            continue;
                        }
                        // Tasks whose actual amount on the floor is 0 add nothing and are skipped
                        // before any fee call.
                        dAmount = this.NowFloor.GetTaskFactAmount(task, null);
                        if (dAmount == 0)
                        {
                            continue;
                        }
                        // A formula fee ID bypasses GetTaskVarResult and m_Single entirely.
                        if (!string.IsNullOrEmpty(m_CalculateFareID))
                        {                          
                            dValue = task.ᜊ(this.m_CalculateFareID, "a", nDaseFareType);
                            ResultValue += Math.Round(dValue * dAmount, 2, MidpointRounding.AwayFromZero);
                            continue;
                        }
                        m_Single = true;
                        // When m_FareValue has no underscore and a range is already set,
                        // GetTaskVarResult keeps the current range and value instead of reparsing;
                        // mStrErr receives its whole text result.
                        this.mStrErr = this.GetTaskVarResult(task, m_FareValue);
                        if (mStrErr == "err")
                        {
                            return "err";
                        }
                        dValue = CTools.GetFieldDouble(mStrErr);
                        ResultValue += Math.Round(dValue * dAmount, 2, MidpointRounding.AwayFromZero);
                    }
                }
                return ResultValue.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.m_Single = srcSingle;
            }
        }

        /// <summary>
        /// 检查工程量清单可否用为取费
        /// </summary>
        /// <param name="task"></param>
        /// <param name="fareRange"></param>
        /// <returns></returns>
        private bool CheckTaskFareRange(cTask task, string fareRange)
        {
            // Tasks whose ច() type is at or above ᜊ.无取费 are matched by a fixed code, compared in
            // upper case: "SP", "QZ" and "BG" each accept one task type, "QT" accepts all, and any
            // other code accepts none.
            if (task == null)
            {
                return false;
            }
            ᜊ nTaskType = task.ច();
            if (nTaskType >= ᜊ.无取费)
            {
                switch (fareRange.ToUpper())
                {
                    case "SP":
                        return nTaskType == ᜊ.工程量;
                    case "QZ":
                        return nTaskType == ᜊ.施工技术项目;
                    case "BG":
                        return nTaskType == ᜊ.统一项目;
                    case "QT":
                        return true;
                    default:
                        return false;
                }
            }
            else
            {
                // For other tasks an empty range falls back to m_FareRange. The lookup overwrites
                // uVariable for the rest of the calculation; a variable in table 3 accepts the
                // task at once, otherwise its uTabID becomes the type passed to ᜋ, or 0 when no
                // variable is found.
                if (string.IsNullOrEmpty(fareRange))
                {
                    fareRange = m_FareRange;
                }
                int swtichType = 0;
                this.uVariable = this.mNowFloor.FindUserVariableInfo(-1, "CODE", fareRange);
                if (this.uVariable != null)
                {
                    if (uVariable.uTabID == 3)
                    {
                        return true;
                    }
                    swtichType = uVariable.uTabID;
                }
                string Specialty = GetSpecialty(task);
                switch (fareRange)
                {
                    // Same machinery filter as in CalculateDeptListFare: specialty "c" tasks under
                    // a parent that passes IsOnlyResourceChanged are rejected, all others
                    // accepted.
                    case "JX1":
                    case "JX2":
                    case "JF":
                        if (Specialty == "c" && IsOnlyResourceChanged(task.GetParentDept()))
                        {
                            //机械安装工程费不计算
                            return false;
                        }
                        return true;
                }
                if (this.IsResourceVariable(fareRange))
                {
                    return true;
                }
                // Resource ranges have already passed. For fare type 2 the parent department's ᜋ
                // decides and a missing parent rejects the task; otherwise the task's own ᜋ
                // decides.
                if (this.NowFloor.GetFareType(task.GetParentDept()) == 2)
                {
                    if (task.GetParentDept() == null)
                    {
                        return false;
                    }
                    if (!task.GetParentDept().ᜋ(fareRange, swtichType))
                    {
                        return false;
                    }
                }
                else if (!task.ᜋ(fareRange, swtichType))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 工程量计算时用工程量取费
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        private double GetTaskRateFare(cTask task)
        {
            // Rate-based fee of one task. The specialty filter compares the task's ration code
            // directly, not GetSpecialty. Values read from the task before the ᜊ call
            // (GetWillSave, GetLabourBase, GetMachineBase) are handed back to it afterwards
            // through SetOrderFareR, SetOrderReMark and the call taking workPartID.
            try
            {
                if (this.mNowFloor == null)
                {
                    return 0;
                }
                if (task == null)
                {
                    return 0;
                }
                int workPartID = task.GetWillSave();
                if (!string.IsNullOrEmpty(m_RationSpecialty) && string.Compare(task.GetRationCode(), m_RationSpecialty, true) != 0)
                {
                    return 0;
                }
                //保存当前费率
                double dTaskRate = task.GetLabourBase();
                //保存工料机计算率
                double dFactionGernerRate = task.GetMachineBase();
                string sValue = "";
                // A unit request for "HJ" is sent as "DJ"; floor setting 49 is passed along.
                if (m_Single && m_FareValue == "HJ")
                    sValue = task.ᜊ("DJ", true, mNowFloor.GetFloorSetting(49));
                else
                    sValue = task.ᜊ(m_FareValue, true, mNowFloor.GetFloorSetting(49));
                task.SetOrderFareR(dTaskRate);
                task.SetOrderReMark(dFactionGernerRate);
                //还原
                task.__n7e6de8310002e8a3b1672ab1(workPartID);
                // Result text "err" in any case sets mStrErr and yields 0, which lets
                // GetTaskVarResult return "err"; "0" and empty text yield 0. A total multiplies by
                // the floor's actual task amount, e.g. 8.5 × 4 = 34, with midpoint-to-even
                // rounding.
                if (!string.IsNullOrEmpty(sValue))
                {
                    string sTemp = sValue.ToLower();
                    switch (sTemp)
                    {
                        case "err":
                            this.mStrErr = "err";
                            return 0;
                        case "0":
                            return 0;
                    }
                    double dResult = CTools.GetDouble(sValue);
                    if (!this.m_Single)
                    {
                        double dAmount = this.NowFloor.GetTaskFactAmount(task, null);
                        dResult = Math.Round(dResult * dAmount, 2);
                    }
                    return dResult;
                }
                return 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 从费率表取费值
        /// </summary>
        /// <param name="AimDept"></param>
        /// <param name="sVariable"></param>
        /// <returns></returns>
        public double GetFareFormFareTab(cDept AimDept, string sVariable)
        {
            // Rate-table fee of a department for one fee code, scaled by dRateUnit: the department
            // amount for a total when GetNodeType() is 50 or more, otherwise 1. A null department
            // gives 0.
            try
            {
                if (AimDept == null)
                {
                    return 0;
                }
                // Departments whose GetNodeType() is below 50 have no unit rate fee, so a unit request gives
                // 0.
                if (AimDept.GetNodeType() < 50 && this.m_Single)
                {
                    return 0;
                }
                double dRateUnit = 1;
                if (AimDept.GetNodeType() >= 50 && !this.m_Single)
                {
                    //真实显示为合价
                    dRateUnit = AimDept.GetAmount();
                }
                return GetFareRateValue(AimDept.ᜮ((string)null), sVariable, dRateUnit);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 根据现有列表和所需列表，计算应得费率
        /// 目前也只由建设单位管理费使用，这次不改变原则仅是提高了速度
        /// </summary>
        /// <param name="fareValueList"> 现有列表</param>
        /// <param name="sFareCode">所需列表</param>
        /// <param name="dRateUnit">费率单位换算</param>
        /// <returns></returns>
        private double GetFareRateValue(List<cFareValue> fareValueList, string sFareCode, double dRateUnit)
        {
            // Sums rate values for a fee code from the floor's fare table. Composite codes expand
            // to their parts, e.g. "ZCSB" to "SBF" and "ZCF"; each part goes through the table's ᜄ
            // and only positive results are kept. Returns 0 when the floor, its table, its items
            // or the code are missing, or when no part gives a positive result.
            double dFare = 0;
            cFareItem fareItem = null;
            List<cFareItem> fareItemList = null;
            try
            {
                if (this.mNowFloor == null)
                {
                    return 0;
                }
                if (this.mNowFloor.GetFareTab() == null)
                {
                    return 0;
                }
                if (string.IsNullOrEmpty(sFareCode))
                {
                    return 0;
                }
                if (this.NowFloor.GetFareTab() == null)
                {
                    return 0;
                }
                if (this.NowFloor.GetFareTab().GetFareItems() == null)
                {
                    return 0;
                }
                string[] strArray;
                switch (sFareCode)
                {
                    case "QCLF":
                        strArray = new string[] { "CLF", "SBF", "ZCF", "QTF" };
                        break;
                    case "GLJ":
                    case "ZJF":
                        strArray = new string[] { "RGF", "JXF", "CLF", "SBF", "ZCF", "QTF" };
                        break;
                    case "ZCSB":
                        strArray = new string[] { "SBF", "ZCF" };
                        break;
                    default:
                        strArray = new string[] { sFareCode };
                        break;
                }
                bool bFound = false;
                #region 获取需要的收费项
                string sFareIDs = "";
                int i, value;
                for (i = 0; i < strArray.Length; i++)
                {
                    if (!string.IsNullOrEmpty(strArray[i]))
                    {
                        value = this.NowFloor.GetFareTab().ᜄ(strArray[i]);
                        if (value > 0)
                        {
                            if (!string.IsNullOrEmpty(sFareIDs))
                            {
                                sFareIDs += ",";
                            }
                            sFareIDs += value.ToString();
                        }
                    }
                }
                if (string.IsNullOrEmpty(sFareIDs))
                {
                    return 0;
                }
                // Items are selected by comparing GetItemType() as text with these integers, e.g.
                // item type 12 matches "12".
                string[] fareIDArray = sFareIDs.Split(',');
                IEnumerable<cFareItem> enumerable = from p in this.NowFloor.GetFareTab().GetFareItems().Values where fareIDArray.Contains<string>(p.GetItemType().ToString()) select p;
                foreach (cFareItem Item in enumerable)
                {
                    bFound = false;
                    if (fareItemList == null)
                    {
                        fareItemList = new List<cFareItem>();
                        fareItemList.Add(Item);
                        continue;
                    }
                    // An item is skipped when any of its ancestors (reached through GetParentCode and GetNameFareItem) is
                    // already in the list, so a parent and its child are not both counted. The
                    // first item is always kept. The result depends on the order of the
                    // dictionary: a child seen before its parent keeps both.
                    fareItem = Item;
                    while (fareItem != null)
                    {
                        foreach (cFareItem listItem in fareItemList)
                        {
                            if (listItem.GetCode() == fareItem.GetParentCode())
                            {
                                bFound = true;
                                break;
                            }
                        }
                        if (bFound)
                        {
                            break;
                        }
                        fareItem = this.NowFloor.GetFareTab().GetNameFareItem(fareItem.GetParentCode());
                    }
                    if (!bFound)
                    {
                        fareItemList.Add(Item);
                    }
                }
                #endregion
                if (fareItemList == null)
                {
                    return 0;
                }
                if (fareItemList.Count == 0)
                {
                    return 0;
                }
                //如果费率单位为空，则用缺省费率
                if (dRateUnit == 0)
                {
                    dRateUnit = 1;
                }
                #region 从收费表获义费率systemValue
                // A zero unit has become 1 above; a null list gives 0. Each kept value adds
                // GetYSValue × dRateUnit rounded away from zero, e.g. 0.125 × 1 gives 0.13 and 0.5
                // × 3 gives 1.5; values are matched to items where GetFareID equals GetCode.
                if (fareValueList != null)
                {
                    // Only values for the selected items that are not flagged by GetIsDele and have a
                    // non-zero rate are summed. Entries whose GetLable is non-empty are left out below.
                    IEnumerable<cFareValue> enumValue = from fareValue in fareValueList
                                                        join itemRow in fareItemList on fareValue.GetFareID() equals itemRow.GetCode()
                                                        where !fareValue.GetIsDele() && fareValue.GetYSValue() != 0
                                                        select fareValue;
                    foreach (cFareValue valueItem in enumValue)
                    {
                        if (string.IsNullOrEmpty(valueItem.GetLable()))
                        {
                            dFare += Math.Round(valueItem.GetYSValue() * dRateUnit, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                }
                #endregion
                return dFare;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                fareItemList = null;
            }
        }

        /// <summary>
        /// 按资源计算，
        /// </summary>
        /// <param name="wDept"></param>
        /// <param name="VarTask"></param>
        /// <returns></returns>
        public double GetFareFormResources(cDept wDept, cTask VarTask)
        {
            // Resource-based fee for a department or a single task. mOlnyCheck skips every
            // department lookup and sums a placeholder resource. Otherwise the part ID of the
            // department or task decides whether the cached department is reused or rebuilt, and
            // its resource dictionary is summed by SumResourceFare.
            Dictionary<string, vResource> resourceDict = null;
            try
            {
                // Returns 0 when there is no floor, or when there is no department and the task is
                // missing or has no GetReTask.
                if (this.mNowFloor == null)
                {
                    return 0;
                }
                if (this.mOlnyCheck)
                {
                    resourceDict = new Dictionary<string, vResource>();
                }
                else
                {
                    string StructualID = "";
                    if (wDept == null)
                    {
                        if (VarTask == null)
                        {
                            return 0;
                        }
                        if (VarTask.GetReTask() == null)
                        {
                            return 0;
                        }
                        StructualID = VarTask.GetPartID();
                    }
                    else
                    {
                        StructualID = wDept.GetPartID();
                    }
                    // The resource list of the last department is cached. It is rebuilt only when
                    // nothing is cached, the cached list is null or empty, a task is given, or the
                    // structure id differs.
                    bool bRenew = false;
                    if (this.mFareDept == null)
                    {
                        bRenew = true;
                    }
                    else if (this.mFareDept.getResources() == null)
                    {
                        bRenew = true;
                    }
                    else if (this.mFareDept.getResources().Count == 0)
                    {
                        bRenew = true;
                    }
                    else
                    {
                        // Reuse is keyed on part ID only: a different department object with the
                        // same part ID as the cached one reuses the cached resources.
                        bRenew = VarTask != null || this.mFareDept.GetPartID() != StructualID;
                    }
                    if (bRenew)
                    {
                        // A task is wrapped in a new department holding only that task and its
                        // part ID, which is then cached; a later call with a task always rebuilds
                        // it.
                        if (VarTask != null)
                        {
                            wDept = new cDept();
                            wDept.ᜁ = new List<cTask>();
                            wDept.SetExpreLocked(true);
                            wDept.AddTaskInfo(VarTask, true, -1);
                            wDept.SetPartID(VarTask.GetPartID());
                        }
                        this.mFareDept = wDept;
                        // Floor resources are recalculated only when the floor reports a resource
                        // change for this department. The change mark is then cleared with
                        // SetIsChanged(false).
                        if (this.NowFloor.GetNodeResChange(wDept))
                        {
                            NowFloor.gCalculateResource.RenewalFloorRes(this.mFareDept, false);
                            wDept.SetIsChanged(false);
                        }
                    }
                    resourceDict = this.mFareDept.getResources();
                    if (resourceDict == null)
                    {
                        return 0;
                    }
                }
                return SumResourceFare(resourceDict, null);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                resourceDict = null;
            }
        }

        /// <summary>
        /// 按资源计算，分别品种求和
        /// </summary>
        /// <param name="resourceDict"></param>
        /// <param name="task"></param>
        /// <returns></returns>
        private double SumResourceFare(Dictionary<string, vResource> resourceDict, cTask task)
        {
            // Filters resources by range and totals them according to m_FareValue.
            // GetVariableStype(3) supplies the subtype passed to each resource's ᜊ test; -1, a
            // variable from another table, returns 0. In check-only mode one placeholder resource
            // with fact amount 1 replaces the dictionary.
            List<vResource> resList = null;
            vResource vRes = null;
            CalculateResource calculateResource = null;
            try
            {
                if (resourceDict == null)
                {
                    return 0;
                }
                resList = new List<vResource>();
                //过滤资源
                int nValue = GetVariableStype(3);
                double dValue;
                double dSumAmount;
                string sTemp = "";
                if (nValue < 0) { return 0; }
                if (this.mOlnyCheck)
                {
                    vRes = new vResource();
                    vRes.SetResource(new cResource());
                    vRes.SetFactAmount(1);
                    resList.Add(vRes);
                }
                else
                {
                    foreach (vResource resItem in resourceDict.Values)
                    {
                        vRes = resItem;
                        if (vRes.Resources() == null)
                        {
                            continue;
                        }
                        switch (m_FareRange.ToLower())
                        {
                            case "jx1":
                            case "jx2":
                                // Machinery ranges use a copy of the resource whose quantity is
                                // reduced by GetFactAmount2. Resources where that
                                // value equals the full quantity add nothing, and the shared entry
                                // in the dictionary is not altered.
                                if (vRes.GetFactAmount2() == vRes.GetSumQuantity() || !vRes.Resources().ᜊ(m_FareRange, nValue))
                                {
                                    continue;
                                }
                                vResource cloneRes = vRes.__nb90eea43b1018d208bd0d121();
                                cloneRes.SetResource(vRes.Resources());
                                cloneRes.SetFactAmount(cloneRes.GetSumQuantity() - vRes.GetFactAmount2());
                                resList.Add(cloneRes);
                                break;
                            // These ranges filter on the value code instead of the range, e.g.
                            // range "JF" with value "RGF" tests each resource against "RGF".
                            case "jf":
                            case "jl":
                                if (!vRes.Resources().ᜊ(m_FareValue, nValue))
                                {
                                    continue;
                                }
                                resList.Add(vRes);
                                break;
                            // Other ranges keep resources whose ᜊ test accepts the range with the
                            // subtype.
                            default:
                                if (vRes.Resources().ᜊ(m_FareRange, nValue))
                                {
                                    resList.Add(vRes);
                                }
                                break;
                        }
                    }
                }
                if (resList.Count == 0)
                {
                    return 0;
                }
                dSumAmount = 0;
                dValue = 0;
                sTemp = "";
                calculateResource = new CalculateResource();
                calculateResource.NowFloor = mNowFloor;
                foreach (vResource resItem in resList)
                {
                    vRes = resItem;
                    if (vRes.Resources() == null)
                    {
                        continue;
                    }
                    // Each kept resource is recalculated before its fields are read; the only
                    // caller in this class passes a null task.
                    calculateResource.CalculateDiFare(vRes, 0, task);
                    //赋值
                    switch (m_FareValue.ToUpper())
                    {
                        // KSHJ, DEHJ and DSHJ each add one stored total of the recalculated
                        // resource, from GetFdj, GetXValue and GetYsj.
                        case "KSHJ"://考虑损耗后总合价
                            dValue += vRes.GetFdj();
                            break;
                        case "DEHJ"://订额总价
                            dValue += vRes.GetXValue();
                            break;
                        case "DSHJ"://定生总价
                            dValue += vRes.GetYsj();
                            break;
                        // Quantity codes weight the summed quantity by FiveModus when it is
                        // positive, e.g. 4 units with FiveModus 3 add 12; a FiveModus of 0 counts
                        // as 1.
                        case "XL":
                        case "SL":
                        case "ZHGR":
                            dValue += vRes.GetSumQuantity() * (double)(vRes.Resources().FiveModus > 0 ? vRes.Resources().FiveModus : 1);
                            break;
                        // GR adds, for each pellet whose resource unit is "工日", the pellet
                        // quantity times the resource's summed quantity, e.g. 0.5 × 20 = 10;
                        // resources without pellets add nothing.
                        case "GR":
                            if (vRes.Resources().GetPellets() == null)
                            {
                                continue;
                            }
                            foreach (cReTask reTask in vRes.Resources().GetPellets())
                            {
                                cResource resource = NowFloor.GetResouce(reTask.GetReID());
                                if (resource != null && resource.GetUnit() == "工日")
                                {
                                    dValue += reTask.GetDQuantity() * vRes.GetSumQuantity();
                                }
                            }
                            break;
                        // DJ builds an average unit price over resources sharing the first kept
                        // resource's unit, compared without case; resources in other units are
                        // skipped. Example: 2 t worth 100 and 3 t worth 200 give 300 / 5 = 60.
                        case "DJ":
                            if (string.IsNullOrEmpty(sTemp))
                            {
                                dSumAmount += vRes.GetSumQuantity();
                                dValue += vRes.GetYsj();
                                sTemp = vRes.Resources().GetUnit();
                                break;
                            }
                            if (string.Compare(sTemp, vRes.Resources().GetUnit(), true) != 0)
                            {
                                continue;
                            }
                            dSumAmount += vRes.GetSumQuantity();
                            dValue += vRes.GetYsj();
                            sTemp = vRes.Resources().GetUnit();
                            break;
                        case "JC":
                            switch (m_FareRange)
                            {
                                case "SPT":
                                    // For "SPT", only resources whose type GetNodeType() is 7 or 9 add their
                                    // difference.
                                    if (vRes.Resources().GetNodeType() == 7 || vRes.Resources().GetNodeType() == 9)
                                    {
                                        dValue += vRes.GetYDif();
                                    }
                                    break;
                                default:
                                    dValue += vRes.GetYDif();
                                    break;
                            }
                            break;
                        default:
                            // Resources whose GetContainer() is 2 are left out of the default total.
                            if (vRes.GetContainer()== 2)
                            {
                                continue;
                            }
                            dValue += vRes.GetYsj();
                            break;
                    }
                }
                // The DJ average is rounded to two places away from zero, and no quantity gives 0;
                // every other code returns the raw sum unrounded.
                if (m_FareValue == "DJ")
                {
                    if (dSumAmount > 0)
                    {
                        return Math.Round(dValue / dSumAmount, 2, MidpointRounding.AwayFromZero);
                    }
                    return 0;
                }
                return dValue;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                vRes = null;
                calculateResource = null;
                resList = null;
            }
        }

        /// <summary>
        /// 解析变量
        /// </summary>
        /// <param name="sVariable"></param>
        /// <returns></returns>
        public void AnalyzeVarCode(string sVariable, string sVarFare)
        {
            // Parses a variable into range and value and resolves its user variable. It first
            // clears uVariable, the formula ID and the specialty, and does nothing more without a
            // floor. Exceptions are shown in a message box and not rethrown, so callers go on with
            // whatever state was set.
            try
            {
                this.uVariable = null;
                this.m_CalculateFareID = "";
                this.m_RationSpecialty = "";
                if (this.mNowFloor == null)
                {
                    return;
                }
                if (string.IsNullOrEmpty(sVariable))
                {
                    sVariable = "All";
                }
                string sTemp = "";
                //获取变量名
                int nPos = sVariable.LastIndexOf("_");
                if (nPos < 0)
                {
                    //单费布费的统一标准
                    sTemp = this.NowFloor.GetNormativeFareCode(sVariable);
                }
                else
                {
                    sTemp = sVariable.ToUpper();
                }
                nPos = sTemp.IndexOf("_");
                if (nPos > 0)
                {
                    // The range is assigned before the lookup because the range setter clears
                    // uVariable.
                    this.m_FareRange = sTemp.Substring(0, nPos);
                    this.m_FareValue = sTemp.Substring(nPos + 1);
                    this.uVariable = this.mNowFloor.FindUserVariableInfo(-1, "CODE", this.m_FareRange);
                }
                else
                {
                    // Without an underscore the lookup uses the name as passed. An unknown name
                    // with no sVarFare becomes a value under range "All", e.g. normalized "GLF"
                    // gives All and GLF; with sVarFare it becomes the range instead. A known user
                    // variable takes sVarFare as value, defaulting to "HJ".
                    this.uVariable = this.mNowFloor.FindUserVariableInfo(-1, "CODE", sVariable);
                    if (this.uVariable == null)
                    {
                        if (string.IsNullOrEmpty(sVarFare))
                        {
                            this.m_FareValue = sTemp;
                            this.m_FareRange = "All";
                        }
                        else
                        {
                            this.m_FareRange = sTemp;
                            this.m_FareValue = sVarFare;
                        }
                    }
                    else
                    {
                        this.m_FareValue = sVarFare;
                        if (string.IsNullOrEmpty(m_FareValue))
                        {
                            this.m_FareValue = "HJ";
                        }
                    }
                }
                //赋值
                ConvertFareValue();
                // With AllowFareResult set, the formula ID is looked up again for the final,
                // normalized value.
                if (this.bAllowFareResult)
                {
                    this.FindCalculateFareID();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            { }
        }

        /// <summary>
        /// 通过费用代码整数及缺省值的方法
        /// </summary>
        /// <param name="nFareTab"></param>
        /// <returns></returns>
        private int GetVariableStype(int nFareTab)
        {
            // Returns the variable's uStype when it belongs to table nFareTab, 0 when no variable
            // is parsed, and -1 when it belongs to another table; callers treat -1 as not
            // applicable and return 0, and a positive value for table 3 selects resource pricing.
            if (this.uVariable == null)
            {
                return 0;
            }
            if (this.uVariable.uTabID == nFareTab)
            {
                return uVariable.uStype;
            }
            return -1;
        }

        /// <summary>
        /// 质检变量来源与工程量清单
        /// </summary>
        /// <param name="sVariable"></param>
        /// <returns></returns>
        private bool IsResourceVariable(string sVariable)
        {
            // Exact, case-sensitive match against a fixed list of range codes, so "rg" or "JX3"
            // return false, and empty input returns false.
            if (string.IsNullOrEmpty(sVariable))
            {
                return false;
            }
            string[] strSource = { "ZHGR", "GR", "RG", "JSGR", "JSRG", "QTRG", "JX", "JX1", "JX2", "ZC", "SB", "CL", "RCJ", "BCP", "GOUJ", "SPT", "XJT", "SJ", "SPSJ", "SPPHB", "ALLHNT", "JG", "ZG", "ZR", "ZCSB", "PTTXL", "SPTXL", "ALLSJ", "ALLPHB", "ALLSJHS", "ZG", "FZCL", "ZYCL", "GC", "GJ", "SN", "MC", "JGZR" };
            for (int i = 0; i < strSource.Length; i++)
            {
                if (string.Compare(strSource[i], sVariable) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 计算公式变量
        /// </summary>
        private void FindCalculateFareID()
        {
            // Passes the current value to the fare table's ᜂ and, when that returns an item,
            // stores its code as the formula ID. Nothing happens without AllowFareResult, a table
            // or its items; when no item comes back the formula ID keeps its previous value.
            if (this.bAllowFareResult && this.NowFloor.GetFareTab() != null && this.NowFloor.GetFareTab().GetFareItems() != null)
            {
                cFareItem fareItem = this.NowFloor.GetFareTab().ᜂ(m_FareValue);
                if (fareItem != null)
                {
                    m_CalculateFareID = fareItem.GetCode();
                }
            }
        }

        /// <summary>
        /// 对费用代码进行转换
        /// </summary>
        private void ConvertFareValue()
        {
            //通用代码转换
            if (!string.IsNullOrEmpty(m_FareValue))
            {
                // Collapses unit and total spellings of a fee code to one base code, compared in
                // upper case, e.g. "rghj" and "RGDJ" both become "RGF"; unlisted codes stay as
                // they are. Each change runs the m_FareValue setter, and since base codes such as
                // "RGF" contain neither "hj" nor "dj", the m_Single choice made from the original
                // text is kept.
                string sTemp = m_FareValue.ToUpper();
                switch (sTemp)
                {
                    case "RGFDJ":
                    case "RGDJ":
                    case "RGFHJ":
                    case "RGHJ":
                        m_FareValue = "RGF";
                        break;
                    case "CLFDJ":
                    case "CLDJ":
                    case "CLFHJ":
                    case "CLHJ":
                        m_FareValue = "CLF";
                        break;
                    case "QCLFDJ":
                    case "QCLFHJ":
                        m_FareValue = "QCLF";
                        break;
                    case "JXFDJ":
                    case "JXDJ":
                    case "JXFHJ":
                    case "JXHJ":
                        m_FareValue = "JXF";
                        break;
                    case "QTFDJ":
                    case "QTDJ":
                    case "QTFHJ":
                    case "QTHJ":
                        m_FareValue = "QTF";
                        break;
                    case "SBFDJ":
                    case "SBDJ":
                    case "SBFHJ":
                    case "SBHJ":
                        m_FareValue = "SBF";
                        break;
                    case "WJJDJ":
                    case "WJJHJ":
                        m_FareValue = "ZCF";
                        break;
                    case "GLJDJ":
                    case "GLJHJ":
                        m_FareValue = "GLJ";
                        break;
                    case "FXDJ":
                    case "FXHJ":
                        m_FareValue = "FXF";
                        break;
                    case "GLF":
                    case "AGLF":
                    case "GLFDJ":
                    case "GLFHJ":
                        m_FareValue = "GLF";
                        break;
                    case "LR":
                    case "ALR":
                    case "LYDJ":
                    case "LYHJ":
                        m_FareValue = "LY";
                        break;
                    case "GF":
                    case "GFZ":
                        m_FareValue = "GF";
                        break;
                    case "ZCSBDJ":
                    case "ZCSBHJ":
                        m_FareValue = "ZCSB";
                        break;
                    case "ZJFDJ":
                    case "ZJFHJ":
                        m_FareValue = "ZJF";
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
