/*
 * Works out and applies the automatic quantity adjustments of one task (m_Task) on the current
 * floor. RunAutoAdjust resets four accumulated factors and every resource's ReducMd to 1.
 * GetAdjustValue then walks the rule list, building the prompt text and calling TaskPostil.
 * TaskPostil either folds each content entry into the R, C, J or fee factor, or queues it in
 * mAdjustRes for per-resource handling. The factors are written to the task and floor, and
 * UpdateResAdjust applies the queued entries to single resources, with GetModulus evaluating rule
 * expressions from GetResSum totals. Only RunAutoAdjust resets this state, so calling
 * GetAdjustValue or TaskPostil directly builds on whatever an earlier run left.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using cJKTools;
using cJkBasicObject;

using System.Windows.Forms;

namespace evroLio
{
    /// <summary>
    /// 子部工程量自动调整
    /// </summary>
    public class CalculateTaskAutoAdjust
    {
        /// <summary>
        /// Floor that resolves store IDs to resources and receives the factor updates;
        /// RunAutoAdjust returns false while it is null.
        /// </summary>
        public cValidFloor NowFloor = null;

        /// <summary>
        /// Task being adjusted; its g_Res list holds the resources that the factors and queued
        /// rules act on.
        /// </summary>
        public cTask m_Task = null;

        /// <summary>
        /// 是否为连续调整
        /// </summary>
        public bool bContinuity = false;

        /// <summary>
        /// Adjustment rules to apply; RunAutoAdjust returns false when this is null, and only
        /// entries with mAllowCalculate set are used.
        /// </summary>
        public List<cAutoAdjust> mAdjusts = null;

        /// <summary>
        /// Semicolon-joined prompt text built by GetAdjustValue and cleared at the start of each
        /// RunAutoAdjust.
        /// </summary>
        private string sAdjustValueString = "";
        /// <summary>
        /// 调整提示串
        /// </summary>
        public string sAdjustValue
        {
            get
            {
                return sAdjustValueString;
            }

            set
            {
                sAdjustValueString = value;
            }
        }
        /// <summary>
        /// 多条调整关系组合
        /// </summary>
        private List<AdjustRe> mAdjustRes = null;

        private double dRsModulus = 1;
        private double dRaModulus = 1;
        private double dRbModulus = 1;
        private double dRcModulus = 1;


        /// <summary>
        /// 执行子目自动调整功能
        /// </summary>
        public bool RunAutoAdjust()
        {
            try
            {
                // Both the task and the floor are required; without either, nothing is reset and
                // false is returned.
                if (m_Task == null)
                {
                    return false;
                }
                if (NowFloor == null)
                {
                    return false;
                }

                // Clearing the prompt, the queue and the factors makes each run start from 1
                // instead of compounding the previous run's results.
                this.sAdjustValue = "";
                mAdjustRes = null;

                this.dRsModulus = 1;
                this.dRaModulus = 1;
                this.dRbModulus = 1;
                this.dRcModulus = 1;
                //全部清除定额网络指标系数为1
                if (m_Task.g_Res != null)
                {
                    // ReducMd is reset before any rule runs because the '*' case in
                    // UpdateResAdjust adds its deltas onto it.
                    foreach (cReTask eRes in m_Task.g_Res)
                    {
                        eRes.ReducMd = 1;
                    }
                }


                // ReomveDuplication runs before any rule is evaluated, so GetResSum and the
                // resource lookups see the list it leaves.
                m_Task.ReomveDuplication();

                // A null rule list returns false even though the factors and ReducMd values have
                // already been reset to 1.
                if (mAdjusts == null)
                {
                    return false;
                }
                // Passing false sends each allowed rule through TaskPostil, which fills the
                // factors and mAdjustRes.
                this.GetAdjustValue(false);
                // With no resources the prompt is still built, but the factors are not written
                // back and the run still counts as successful.
                if (m_Task.g_Res == null)
                {
                    return true;
                }
                // Only the R, C and J factors go to the task and the floor; the fourth factor
                // feeds dFeeModulus below.
                m_Task.RModulus = this.dRsModulus;
                m_Task.CModulus = this.dRaModulus;
                m_Task.JModulus = this.dRbModulus;
                NowFloor.SetRtModulus(m_Task, "R", this.dRsModulus);
                NowFloor.SetRtModulus(m_Task, "C", this.dRaModulus);
                NowFloor.SetRtModulus(m_Task, "J", this.dRbModulus);

                bool bmodifyRt = false;
                // Floors with a version below 1207000 decide through IsSpecialMode(false), and
                // later ones test nAdjust == 2; both cases also need a non-empty sParameter.
                if (NowFloor.g_nVersion < 1207000)
                {
                    bmodifyRt = (m_Task.IsSpecialMode(false) && !string.IsNullOrEmpty(m_Task.sParameter));
                }
                else
                {
                    bmodifyRt = (m_Task.nAdjust == 2 && !string.IsNullOrEmpty(m_Task.sParameter));
                }

                //这里修改是处理所有定额子目均是特殊人材机，没有任何费用顺序定额时，会出现定额费用没有根据特殊人材机调整而记录更改标志
                if (bmodifyRt)
                {
                    // sParameter is read as semicolon-separated fields, and the fifth field is a
                    // base fee factor scaled by dRcModulus. For example, "a;b;c;d;1.2" with
                    // dRcModulus 1.1 gives Math.Round(1.32, 3) = 1.32. With fewer than five
                    // fields, dFeeModulus keeps its previous value.
                    string[] strAdjust = m_Task.sParameter.Split(';');
                    if (strAdjust.Length >= 5)
                    {
                        double dV = CTools.GetDouble(strAdjust[4]);
                        m_Task.dFeeModulus = Math.Round(dV * this.dRcModulus, 3);
                    }
                }
                else
                {
                    m_Task.dFeeModulus = this.dRcModulus;
                }

                // Per-resource rules queued by TaskPostil are applied only after the factors are
                // in place.
                if (mAdjustRes != null)
                {
                    UpdateResAdjust();
                }


                // The fare change is reported once more after the resource changes; TaskPostil
                // also reports one for each rule it processes.
                NowFloor.UpdateDeptFareChange(m_Task, 2, false);

                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// 获得所有调整提示条
        /// </summary>
        public void GetAdjustValue(bool NoPostil)
        {
            // Appends one prompt part for each allowed rule that changes something; with NoPostil
            // true, only the text is built and the factors and queue are left alone.
            if (mAdjusts != null)
            {
                foreach (cAutoAdjust eAdjust in mAdjusts)
                {
                    if (eAdjust.mAllowCalculate)
                    {
                        if (!NoPostil)
                        {
                            // TaskPostil runs before the zero and unchanged checks below, so rules
                            // left out of the prompt still reach it.
                            this.TaskPostil(eAdjust);
                        }
                        // For AdjustSort 7, a zero InputValue is skipped and any other value adds
                        // the bare Prompt without the number.
                        if (eAdjust.AdjustSort == 7)
                        {
                            if (eAdjust.InputValue == 0)
                            {
                                continue;
                            }
                            if (string.IsNullOrEmpty(this.sAdjustValue))
                            {
                                this.sAdjustValue = eAdjust.Prompt;
                            }
                            else
                            {
                                this.sAdjustValue = this.sAdjustValue + ";" + eAdjust.Prompt;
                            }
                        }
                        else
                        {
                            // Other rules are skipped when InputValue equals AfterValue; otherwise
                            // prompt and value are joined, e.g. Prompt "H" with 5 gives "H5",
                            // placed after a ';' when text already exists.
                            if ((eAdjust.InputValue == eAdjust.AfterValue))
                            {
                                continue;
                            }
                            string sAdjust = eAdjust.Prompt + eAdjust.InputValue.ToString();
                            if (string.IsNullOrEmpty(this.sAdjustValue))
                            {
                                this.sAdjustValue = sAdjust;
                            }
                            else
                            {
                                this.sAdjustValue = this.sAdjustValue + ";" + sAdjust;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 重新生成子部工程内容见证
        /// </summary>
        public void TaskPostil(cAutoAdjust eAdjust)
        {
            try
            {
                // Rules without Content are ignored; m_Content is split on first use, and the rule
                // is dropped if splitting leaves it null.
                if (eAdjust == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(eAdjust.Content))
                {
                    return;
                }
                if (eAdjust.m_Content == null)
                {
                    eAdjust.SplitContent();
                }
                if (eAdjust.m_Content == null)
                {
                    return;
                }
                double dModulus = 0;
                string rpObj;
                foreach (AdjustRe ePostil in eAdjust.m_Content)
                {
                    if (ePostil == null)
                    {
                        continue;
                    }
                    // Each entry's factor is its evaluated AdjustValue times the rule's CalcValue;
                    // an empty AdjustValue leaves the factor at 0.
                    dModulus = 0;
                    if (!string.IsNullOrEmpty(ePostil.AdjustValue))
                    {
                        dModulus = GetModulus(ePostil.AdjustValue);
                        dModulus = dModulus * eAdjust.CalcValue;
                    }
                    rpObj = ePostil.AdjustObj;
                    switch (rpObj)
                    {
                        case "RG*":
                        case "R*":
                            // A zero input means the rule is not applied, so the factor is left
                            // untouched.
                            if (eAdjust.InputValue == 0)
                            {
                                continue;
                            }
                            // Continuous mode multiplies the factors, otherwise their excess over
                            // 1 is added. With 1.1 then 1.2, continuous mode gives 1.32 and
                            // additive mode gives 1.3, both rounded to 4 places away from zero.
                            if (this.bContinuity)
                            {
                                this.dRsModulus = Math.Round(this.dRsModulus * dModulus, 4, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                this.dRsModulus = Math.Round(this.dRsModulus + (dModulus - 1), 4, MidpointRounding.AwayFromZero);
                            }
                            continue;
                        case "CL*":
                        case "C*":
                            if (eAdjust.InputValue == 0)
                            {
                                continue;
                            }
                            if (this.bContinuity)
                            {
                                dRaModulus = Math.Round(dRaModulus * dModulus, 4, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                this.dRaModulus = Math.Round(this.dRaModulus + (dModulus - 1), 4, MidpointRounding.AwayFromZero);
                            }
                            continue;
                        case "JX*":
                        case "J*":
                            if (eAdjust.InputValue == 0)
                            {
                                continue;
                            }
                            if (this.bContinuity)
                            {
                                this.dRbModulus = Math.Round(this.dRbModulus * dModulus, 4, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                this.dRbModulus = Math.Round(this.dRbModulus + (dModulus - 1), 4, MidpointRounding.AwayFromZero);
                            }
                            continue;
                        case "JJ*":
                        case "*":
                            if (eAdjust.InputValue == 0)
                            {
                                continue;
                            }
                            if (this.bContinuity)
                            {
                                this.dRcModulus = Math.Round(this.dRcModulus * dModulus, 4, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                this.dRcModulus = Math.Round(this.dRcModulus + (dModulus - 1), 4, MidpointRounding.AwayFromZero);
                            }
                            continue;
                        default:
                            break;
                    }
                    // An entry is not queued when its rule's AdjustID followed by "=1" appears
                    // anywhere in sParameter.
                    bool bModified = false;
                    if (!string.IsNullOrEmpty(m_Task.sParameter))
                    {
                        string sPath = eAdjust.AdjustID + "=1";
                        if (m_Task.sParameter.IndexOf(sPath) >= 0)
                        {
                            bModified = true;
                        }
                    }
                    if (!bModified)
                    {
                        // AdjustMode takes the input as an integer. UpdateResAdjust skips negative
                        // modes, applies mode 1, and reverses or restores with mode 0.
                        ePostil.AdjustMode = Convert.ToInt32(eAdjust.InputValue);
                        ePostil.dModulus = dModulus;
                        if (mAdjustRes == null)
                        {
                            mAdjustRes = new List<AdjustRe>();
                        }
                        // The content entry object itself is queued, so UpdateResAdjust later
                        // reads and may change its dModulus.
                        mAdjustRes.Add(ePostil);
                    }
                }
                // This runs once per rule that reaches the loop, marking the task for
                // recomputation with CHANGE_RC and reporting a fare change even when none of its
                // entries applied.
                m_Task.SetOpMode(cOpMode.CHANGE_RC);
                m_Task.bCompute = true;
                NowFloor.UpdateDeptFareChange(m_Task, 2, false);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 解析调整系数表达式
        /// </summary>
        private double GetModulus(string sExpress)
        {
            try
            {
                // Empty input yields 0; a plain number is returned unrounded, while expressions
                // are rounded to 3 places.
                if (string.IsNullOrEmpty(sExpress))
                {
                    return 0;
                }
                if (CTools.IsDoublue(sExpress, true))
                {
                    return CTools.GetDouble(sExpress);
                }
                // The formatted expression is split on '|' into tokens. Operators and numbers are
                // copied, and every other token is replaced by its GetResSum total. For example,
                // tokens RG, *, 0.1 with an RG total of 2.5 evaluate "2.5*0.1" to 0.25.
                string sFormat = CTools.FormatExpress(sExpress, true);
                string[] sItems = sFormat.Split('|');
                StringBuilder sCalc = new StringBuilder();
                foreach (string sItem in sItems)
                {
                    if (CTools.IsOperator(sItem))
                    {
                        sCalc.Append(sItem);
                    }
                    else if (CTools.IsNumber(sItem))
                    {
                        sCalc.Append(sItem);
                    }
                    else
                    {
                        sCalc.Append(GetResSum(sItem));
                    }
                }
                string sResult = Evaluator.CalculateEval(sCalc.ToString());
                return Math.Round(CTools.GetFieldDouble(sResult), 3);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 按指标类别汇总子目资源的消耗
        /// </summary>
        private double GetResSum(string sClass)
        {
            if (m_Task == null)
            {
                return 0;
            }
            if (m_Task.g_Res == null)
            {
                return 0;
            }
            // Sums OrgConLoss over the task's non-removed resources in the class; resources the
            // floor cannot resolve are skipped, and a missing task or list gives 0.
            double dSum = 0;
            cResource nEnvRe;
            bool bFind;
            foreach (cReTask eRe in m_Task.g_Res)
            {
                if ((eRe == null) || eRe.IsRemoved)
                {
                    continue;
                }
                nEnvRe = this.NowFloor.FindResource(eRe.NowStoreID);
                if (nEnvRe == null)
                {
                    continue;
                }
                // HNT and BS both match child types 6 and 7, SJ matches 8 and 9, RG and JX also
                // require the 工日 or 台班 unit, and any other class is compared case-insensitively
                // with OriAID.
                switch (sClass)
                {
                    case "HNT"://混凝土
                    case "BS"://泵送
                        bFind = (nEnvRe.RChildType == 6) || (nEnvRe.RChildType == 7);
                        break;
                    case "SJ"://水机
                        bFind = (nEnvRe.RChildType == 8) || (nEnvRe.RChildType == 9);
                        break;
                    case "RG"://人工
                        bFind = (nEnvRe.RChildType == 0) && (nEnvRe.Unit == "工日");
                        break;
                    case "JX"://机械
                        bFind = (nEnvRe.RChildType == 2) && (nEnvRe.Unit == "台班");
                        break;
                    default:
                        bFind = string.Compare(eRe.OriAID, sClass, true) == 0;
                        break;
                }
                if (bFind)
                {
                    dSum += eRe.OrgConLoss;
                }
            }
            return dSum;
        }

        /// <summary>
        /// 执行调整独立指标数据
        /// </summary>
        private void UpdateResAdjust()
        {
            try
            {
                if (m_Task == null)
                {
                    return;
                }
                if (m_Task.g_Res == null)
                {
                    return;
                }
                if (mAdjustRes == null)
                {
                    return;
                }
                string sModulusClass;
                cReTask eRt = null;
                cResource nEnvRes;
                cResource nEnvRe = null;
                // Each queued entry is applied to the first task resource matching its OriRID;
                // entries with a negative AdjustMode or an empty OriRID are skipped.
                foreach (AdjustRe eAdjust in mAdjustRes)
                {
                    if (eAdjust == null)
                    {
                        continue;
                    }
                    if (eAdjust.AdjustMode < 0)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(eAdjust.OriRID))
                    {
                        continue;
                    }
                    bool bFindAdjust = false;
                    eRt = null;
                    nEnvRe = null;
                    //在所有指标中依次查找指标标志
                    foreach (cReTask eRe in this.m_Task.g_Res)
                    {
                        nEnvRe = this.NowFloor.FindResource(eRe.NowStoreID);
                        if (nEnvRe == null)
                        {
                            continue;
                        }
                        sModulusClass = eAdjust.OriRID;
                        switch (sModulusClass)
                        {
                            case "HNT"://混凝土
                            case "BS"://泵送
                                bFindAdjust = (nEnvRe.RChildType == 6) || (nEnvRe.RChildType == 7);
                                break;
                            case "SJ"://水机
                                bFindAdjust = (nEnvRe.RChildType == 8) || (nEnvRe.RChildType == 9);
                                break;
                            default:
                                bFindAdjust = string.Compare(eRe.OriAID, eAdjust.OriRID, true) == 0;
                                break;
                        }
                        //找到相同的资源
                        if (bFindAdjust)
                        {
                            eRt = eRe;
                            break;
                        }
                    }
                    // When nothing matches, the resource is fetched and added to the task with
                    // OriAID set and ConLoss equal to the entry's factor, and no operator is
                    // applied.
                    if (!bFindAdjust || (eRt == null))
                    {
                        cReTask nRet = this.GetRes(m_Task, eAdjust.OriRID);
                        if (nRet != null)
                        {
                            nRet.OriAID = eAdjust.OriRID;
                            nRet.ConLoss = eAdjust.dModulus;
                        }
                        continue;
                    }

                    //替换资源，针对反查替换功能
                    nEnvRes = null;
                    // With NewRID set, mode 1 switches the resource to NewRID and any other mode
                    // switches it back to OriRID. The renewed resource is registered with the
                    // floor, and its ERPStoreID becomes the current store ID.
                    string sDest = "";
                    if (!string.IsNullOrEmpty(eAdjust.NewRID))
                    {
                        if (eAdjust.AdjustMode == 1)
                        {
                            sDest = eAdjust.NewRID;
                        }
                        else
                        {
                            sDest = eAdjust.OriRID;
                        }
                        nEnvRes = this.NowFloor.RenewResouce(sDest, true);

                        if (nEnvRes != null)
                        {
                            //资源加入资源库中
                            this.NowFloor.AddTolRes(nEnvRes, null);
                            //转换当前指标
                            eRt.NowStoreID = nEnvRes.ERPStoreID;
                        }
                    }
                    // ComputeChar picks the operation, and mode 0 reverses '+' and '-' by negating
                    // the queued dModulus. For example, ConLoss 2 with factor 0.5 becomes 2.5
                    // under mode 1 '+' and 1.5 under mode 0.
                    sModulusClass = eAdjust.ComputeChar;
                    switch (sModulusClass)
                    {
                        case "+":
                            if (eAdjust.AdjustMode == 0)
                            {
                                eAdjust.dModulus = eAdjust.dModulus * -1;
                            }
                            eRt.ConLoss = Math.Round(eRt.ConLoss + eAdjust.dModulus, 4, MidpointRounding.AwayFromZero);
                            break;
                        case "-":
                            if (eAdjust.AdjustMode == 0)
                            {
                                eAdjust.dModulus = eAdjust.dModulus * -1;
                            }
                            eRt.ConLoss = Math.Round(eRt.ConLoss - eAdjust.dModulus, 4, MidpointRounding.AwayFromZero);
                            break;
                        case "*":
                            // For '*', a zero factor only sets AdjustState (5 in mode 1, otherwise
                            // 0). Otherwise the excess over 1 is added to ReducMd, or subtracted
                            // in mode 0, so a factor of 1.2 takes ReducMd from 1 to 1.2 or 0.8.
                            if (eAdjust.dModulus == 0)
                            {
                                eRt.AdjustState = (eAdjust.AdjustMode == 1) ? 5 : 0;
                            }
                            else
                            {
                                double dTemp = Math.Round(eAdjust.dModulus - 1, 4);
                                if (eAdjust.AdjustMode == 0)
                                {
                                    dTemp = dTemp * -1;
                                }
                                eRt.ReducMd = Math.Round(eRt.ReducMd + dTemp, 4, MidpointRounding.AwayFromZero);
                            }
                            break;
                        case "=":
                            // For '=', mode 0 restores the original consumption and any other mode
                            // sets ConLoss to the factor.
                            if (eAdjust.dModulus == 0)
                            {
                                eRt.AdjustState = (eAdjust.AdjustMode == 1) ? 5 : 0;
                            }
                            else if (eAdjust.AdjustMode == 0)
                            {
                                eRt.ConLoss = Math.Round(eRt.OrgConLoss, 4, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                eRt.ConLoss = Math.Round(eAdjust.dModulus, 4, MidpointRounding.AwayFromZero);
                            }
                            break;
                        default:
                            break;
                    }
                    //消耗或系数为0，定额资源需要用0消耗和系数赋值
                    if ((eRt.ConLoss == 0) || (eRt.ReducMd == 0))
                    {
                        //原始资源有消耗时作标记
                        if (!string.IsNullOrEmpty(eRt.OriAID) && (eRt.OrgConLoss != 0))
                        {
                            // A zero consumption or factor on a resource with an OriAID and
                            // nonzero original consumption is flagged with bModulus and state 6;
                            // any other zero case gets state 5.
                            eRt.bModulus = true;
                            eRt.AdjustState = 6;
                        }
                        else
                        {
                            eRt.AdjustState = 5;
                        }

                    }

                    // States 5 and above are kept; a lower state becomes 1 when the current store
                    // ID differs from OriAID and 0 when it matches.
                    if (eRt.AdjustState < 5)
                    {
                        if (eRt.NowStoreID != eRt.OriAID)
                        {
                            eRt.AdjustState = 1;
                        }
                        else
                        {
                            eRt.AdjustState = 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Returns the task resource added for sOrigStoreId, first loading it from PathResourceDB
        /// into the floor when the floor lacks it; a missing database, an unknown ID or any
        /// exception gives null.
        /// </summary>
        private cReTask GetRes(cTask cTask, string sOrigStoreId)
        {
            try
            {
                //查找资源
                cResource cEnvRes = NowFloor.FindResource(sOrigStoreId);
                if (cEnvRes == null)
                {
                    //从当前数据库中查找并加入资源数据库中
                    if (this.NowFloor.PathResourceDB == null)
                    {
                        return null;
                    }
                    this.NowFloor.PathResourceDB.ReadResInfoFromDB(sOrigStoreId, null, false);
                    cEnvRes = NowFloor.FindResource(sOrigStoreId);
                    if (cEnvRes == null)
                    {
                        return null;
                    }

                }
                return cTask.AddResource(cEnvRes, null);
            }
            catch
            {
                return null;
            }
        }
    }
}
