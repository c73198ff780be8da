/*
 * Builds and maintains the fare data of a cValidFloor. It turns a dept's ';'-separated fare text
 * into fare sets and parses that slot layout into a fare dictionary. It also checks pricing
 * conditions against measured values or fare entries. CreateFareRecord is the write path: it
 * compares the request with the stored record, then creates or updates the expression. It then
 * flags related expressions through DeleFareExpres, zeroes computed values down the dept tree and
 * marks the part for recalculation. Other methods walk the dept chain through m_FareID, keep edit
 * notes in pjaNote and collect base tasks listed in a task's m_PartIDs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using System.Xml;
using System.Linq;
using cJKTools;

namespace evroLio
{
    /// <summary>
    /// 发包定价基类
    /// </summary>
    public partial class cValidFloor : cJkBasicObject.cBasicFloor
    {
        #region 计价表达式（多含格式）

        /// <summary>
        /// Fills cDept.fFareDictionary from the template: one fare set from cDept.m_Fare when it
        /// has text, otherwise one set per entry of pTemplet.m_Dictionary. The dictionary is
        /// replaced first, so an early return leaves it empty or partly filled rather than holding
        /// the previous sets.
        /// </summary>
        private void _BuildFareText(cJkBasicObject.cDept cDept)
        {
            int jj = 0;
            try
            {
                #region 自定义表达式
                cDept.fFareDictionary = new Dictionary<string, cJkBasicObject.cFareSet>();

                if (this.pTemplet == null)
                    return;

                if (!string.IsNullOrEmpty(cDept.m_Fare))
                {
                    cJkBasicObject.cFareSet fSet = this._BuildSingleFareSet(cDept, cDept.m_Fare);
                    if (fSet == null)
                        return;
                    cDept.fFareDictionary.Add(fSet.fSortID, fSet);
                }
                else
                {
                    cJkBasicObject.cFDictionary pDictionee = this.pTemplet.m_Dictionary;
                    if (pDictionee == null)
                        return;

                    if (pDictionee.fDictionaries == null)
                        return;
                    // With pFareItems present the string has one slot per fare item plus a leading
                    // slot 0; otherwise it has 10 slots. Example: 3 fare items give size 4, jPb =
                    // {"", "1", "1", "1"}, and m_Fare becomes ";1;1;1".
                    int size = 10;
                    if (this.pTemplet.pFareItems != null)
                        size = this.pTemplet.pFareItems.Count + 1;

                    string[] jPb = new String[size];
                    int i;

                    jPb[0] = "";
                    for (i = 1; i < size; i++)
                        jPb[i] = "1";

                    // Writing the default back into m_Fare means the next call on this dept takes
                    // the single-set branch above instead of this loop.
                    cDept.m_Fare = string.Join(";", jPb);

                    string sFare = "";
                    foreach (cJkBasicObject.cFDictionary xDication in pDictionee.fDictionaries.Values)
                    {
                        // pDictionee.field picks the slot each dictionary entry overwrites, and
                        // every pass reuses that slot, so each sFare differs from the defaults in
                        // that one slot only. field must lie within 0..size-1 or the index throws,
                        // and the catch rethrows it.
                        jPb[pDictionee.field] = xDication.fField;
                        sFare = string.Join(";", jPb);
                        cJkBasicObject.cFareSet fSet = this._BuildSingleFareSet(cDept, sFare);
                        // A null set ends the whole loop and keeps the sets added so far.
                        if (fSet == null)
                            return;
                        if (!cDept.fFareDictionary.ContainsKey(fSet.fSortID))
                            cDept.fFareDictionary.Add(xDication.fSortID, fSet);

                    }
                }
                #endregion
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// 根据计量计价建立计价表
        /// </summary>
        /// <param name="cDept"></param>
        /// <param name="sFare"></param>
        /// <returns></returns>
        private cJkBasicObject.cFareSet _BuildSingleFareSet(cJkBasicObject.cDept cDept, string sFare)
        {
            if (string.IsNullOrEmpty(sFare))
                return null;

            // Fewer than two parts means there is nothing after the leading slot, so no set is
            // built. Example: "5" splits into one part and gives null, while ";5" splits into two
            // and gives a set.
            string[] xFare = sFare.Split(';');
            if (xFare.Length < 2)
                return null;

            cJkBasicObject.cFareSet fSet = new cJkBasicObject.cFareSet();
            // fPartID takes whatever the template's GetParent reports for the dept's part ID, and
            // fSortID takes the dept's own part ID. pTemplet is not checked here; _BuildFareText
            // checks it before calling.
            fSet.fPartID = this.pTemplet.GetParent(cDept.m_PartID);
            fSet.fSortID = cDept.m_PartID;
            // Builds from the given sFare; the split above only decides whether a set is built
            // at all.
            this.CreateNodeFareExpre(fSet, sFare);

            return fSet;
        }

        /// <summary>
        /// 建立计价树型字典（ 自定义字段建立）
        /// </summary>
        /// <param name="nDept"></param>
        public void BuildFareDictionary(cJkBasicObject.cDept nDept, string uSetText)
        {
            int _putnode = 18;
            // Rebuilds m_FareDictionary on each call, with one child per distinct fSortID among
            // pTemplet.pFareItems, and stores uSetText in the root's fField. When the template or
            // its fare items are missing nothing happens, and an earlier m_FareDictionary stays in
            // place.
            if (pTemplet != null && pTemplet.pFareItems != null)
            {
                m_FareDictionary = new cJkBasicObject.cFDictionary();
                m_FareDictionary.fField = uSetText;
                m_FareDictionary.fDictionaries = new Dictionary<string, cJkBasicObject.cFDictionary>();

                // Without a dept the root's fSortID is an empty string.
                if (nDept != null) m_FareDictionary.fSortID = nDept.m_PartID; else m_FareDictionary.fSortID = "";

                int i;
                string[] xValue = null;
                // The slots follow the layout _BuildFareText writes into m_Fare: slot 0 is never
                // read, and slot k belongs to the k-th fare item in enumeration order.
                if (!string.IsNullOrEmpty(uSetText))
                    xValue = uSetText.Split(';');
                i = 0;
                foreach (cJkBasicObject.cFDictionary eDictionary in pTemplet.pFareItems.Values)
                {
                    if (!string.IsNullOrEmpty(uSetText))
                    {
                        // i is advanced before use, which skips slot 0. The loop stops once the
                        // items outrun the slots, and an empty slot skips its item, which then
                        // gets no child. Example: ";a=2;;5" gives {"", "a=2", "", "5"}: item 1
                        // reads "a=2", item 2 is skipped, item 3 reads "5", and item 4 ends the
                        // loop.
                        i++;
                        if (!(i < xValue.Length))
                            break;
                        if (string.IsNullOrEmpty(xValue[i]))
                            continue;
                    }
                    cJkBasicObject.cFDictionary eDiction = null;
                    // Items that share an fSortID share one child, and the later slot's value
                    // wins.
                    if (this.m_FareDictionary.fDictionaries.ContainsKey(eDictionary.fSortID))
                        eDiction = m_FareDictionary.fDictionaries[eDictionary.fSortID];
                    else
                    {
                        eDiction = new cJkBasicObject.cFDictionary();
                        eDiction.fSortID = eDictionary.fSortID;
                        m_FareDictionary.fDictionaries.Add(eDiction.fSortID, eDiction);
                    }

                    // With no set text, every fare item gets a child whose field is 1.
                    if (!string.IsNullOrEmpty(uSetText))
                    {
                        // Text such as "ab=3" takes the number after '='; a slot with no '=' (-1)
                        // parses the whole slot instead.
                        int j = xValue[i].IndexOf("=");
                        if (j < 0)
                            eDiction.field = CTools.GetFieldInt(xValue[i]);
                        else
                            eDiction.field = CTools.GetFieldInt(xValue[i].Substring(j + 1));
                    }
                    else
                        eDiction.field = 1;
                }
            }
        }

        /// <summary>
        /// 检查定言计价条件
        /// </summary>
        /// <param name="mFareTab"></param>
        /// <param name="ePro"></param>
        /// <returns></returns>
        public int CheckCondition(cJkBasicObject.cFareTab mFareTab, cJkBasicObject.cFarePro ePro)
        {
            int _putError = 1;
            // Result codes: 0 when an input is missing, when every condition was skipped or when
            // anything throws. -1 as soon as one condition fails or a matched fare entry is null.
            // 1 when at least one condition was checked and every checked one passed.
            int _Ret = 0;
            try
            {

                if (ePro == null)
                    return 0;
                if (mFareTab == null)
                    return 0;
                if (mFareTab.fFareItems == null)
                    return 0;
                // Conditions are created on demand by CreateCondition; if the list is still null,
                // the result is 0.
                if (ePro.Conditions == null)
                    ePro.CreateCondition();
                if (ePro.Conditions == null)
                    return 0;

                cJkBasicObject.cFDictionary eFare = null;
                int i = 0;
                double cField = 0;
                double cValue = 0;

                foreach (cJkBasicObject.cProCondition eCondition in ePro.Conditions)
                {
                    if (eCondition.EmptyDictionary())
                        continue;
                    // Only the switch key is lowercased. "yg" reads m_Height and "jzmj" or "mj"
                    // read m_Supping in any case. Any other key is looked up in fFareItems exactly
                    // as written, and an unknown key skips the condition instead of failing it.
                    switch (eCondition.uDictionary.ToLower())
                    {

                        case "yg":
                            cField = this.m_Height;
                            break;
                        case "jzmj":
                        case "mj":
                            cField = this.m_Supping;
                            break;
                        default:
                            if (!mFareTab.fFareItems.ContainsKey(eCondition.uDictionary))
                                continue;
                            eFare = mFareTab.fFareItems[eCondition.uDictionary];
                            // A null entry under an existing key fails the whole check with -1
                            // instead of being skipped.
                            if (eFare == null)
                                return -1;
                            cField = CheckDictionaryValue(mFareTab, eFare.fSortID);
                            break;
                    }

                    bool HaveFalse = false;
                    // The values in uValue are alternatives: the condition passes if any one of
                    // them satisfies the symbol. Example: uValue "3,5" with "=" and a field of 5
                    // fails on 3, passes on 5 and stops there.
                    foreach (string sValue in eCondition.uValue.Split(','))
                    {
                        cValue = CTools.GetFieldDouble(sValue);
                        if (CheckValue(cValue, cField, eCondition.uSymbol))
                        {
                            HaveFalse = true;
                            break;
                        }
                    }

                    // Conditions combine with AND, so the first failing one returns -1 without
                    // checking the rest.
                    if (HaveFalse)
                        i = 1;
                    else
                        return -1;

                }
                _Ret = i;
            }
            catch
            {
                _Ret = 0;
            }
            return _Ret;
        }

        /// <summary>
        /// 计价计量判断
        /// </summary>
        /// <param name="value"></param>
        /// <param name="fField"></param>
        /// <param name="uSymbol"></param>
        /// <returns></returns>
        private bool CheckValue(double value, double fField, string uSymbol)
        {
            int _putError = 1;
            // The field is the left operand and value the right one, so ">" with field 10 and
            // value 5 is true. ":" means the same as "=", and both compare doubles exactly. Any
            // other symbol, null included, gives false, which CheckCondition counts as a failed
            // condition.
            switch (uSymbol)
            {
                case ":":
                case "=":
                    return fField == value;
                case "<>":
                    return fField != value;
                case ">=":
                    return fField >= value;
                case "<=":
                    return fField <= value;
                case ">":
                    return fField > value;
                case "<":
                    return fField < value;
                default:
                    return false;
            }
        }


        public void GetCSExpress(cJkBasicObject.cFareTab mFareTab, cJkBasicObject.cDept nDept)
        {

        }


        /// <summary>
        /// 定位计价后修改或创建的计价定言
        /// </summary>
        /// <param name="mFareTab"></param>
        /// <param name="cFareItem"></param>
        /// <param name="sPartID"></param>
        /// <returns></returns>
        private bool CompareFareRemark(cJkBasicObject.cFareTab mFareTab, cJkBasicObject.cFareItem cFareItem, string sPartID)
        {
            if (mFareTab == null)
                return false;
            cJkBasicObject.cDept z_Depte = null;
            cJkBasicObject.cFareExpre xFareExpr = null;

            // Returns true when sPartID's dept, or any dept reached by following m_FareID upward,
            // has an expression for this template and fare item; the nearest one ends the walk. An
            // unknown sPartID or a chain that runs out returns false.
            z_Depte = null;
            z_Depte = this.GetEntityDept(sPartID);
            while (z_Depte != null)
            {
                xFareExpr = mFareTab.GetFareExpress(z_Depte.m_PartID, this.TempletID, cFareItem.fSortID);
                if (xFareExpr != null)
                    break;
                z_Depte = this.GetEntityDept(z_Depte.m_FareID);
            }

            if (xFareExpr == null)
                return false;

            return true;
        }


        /// <summary>
        /// 判断计价表是否更改
        /// </summary>
        /// <param name="mFareTab"></param>
        /// <param name="xFare"></param>
        /// <param name="sPartID"></param>
        /// <param name="StrEx"></param>
        /// <param name="dModu"></param>
        /// <param name="sRule"></param>
        /// <returns></returns>
        public bool CompareFareRecord(cJkBasicObject.cFareTab mFareTab, cJkBasicObject.cFareItem xFare, string sPartID, string StrEx, Double dModu, string sRule)
        {
            // Returns true only when the stored item found through GetPjoFareExpress already
            // matches the request; CreateFareRecord relies on this to skip adding an expression.
            // An empty StrEx or sRule skips that check, text compares ignore case, and the modulus
            // matches within 0.001: stored 2.0 against 2.0004 still counts as equal. Any exception
            // gives false.
            try
            {
                if (mFareTab == null)
                    return false;
                if (xFare == null)
                    return false;
                cJkBasicObject.cFareItem pFare = this.GetPjoFareExpress(mFareTab, xFare.fSortID, sPartID, false);
                if (pFare == null)
                    return false;
                if (!string.IsNullOrEmpty(StrEx) && string.Compare(pFare.m_EntryExpression, StrEx, true) != 0)
                    return false;
                if (Math.Abs(pFare.m_Modulus - dModu) >= 0.001)
                    return false;
                if (!string.IsNullOrEmpty(sRule))
                    if (string.Compare(pFare.m_CalculateRule, sRule, true) != 0)
                        return false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string GetFareTabXml()
        {
            // Serializes the template through cDBFare and caches the XML in m_FareHost; when no
            // node comes back, the earlier cached text is returned. Without a template the result
            // is an empty string and the cache stays untouched.
            if (pTemplet == null)
                return "";
            cDBFare cDB = new cDBFare();
            XmlNode _FNode = cDB.SaveFareTempletXML(pTemplet, "", true);
            if (_FNode != null)
                this.m_FareHost = _FNode.OuterXml;
            return this.m_FareHost;
        }

        /// <summary>
        /// 创建或修改计价记录（ 所有定位计价都在这里保存）
        /// </summary>
        /// <param name="mFareTab">计价表容器</param>
        /// <param name="xFare">计价项容器</param>
        /// <param name="sPartID">标段编号</param>
        /// <param name="StrEx">表达式</param>
        /// <param name="dModu">数量</param>
        /// <param name="sRule"></param>
        /// <returns></returns>
        public bool CreateFareRecord(cJkBasicObject.cFareTab mFareTab, cJkBasicObject.cFareItem xFare, string sPartID, string StrEx, Double dModu, string sRule)
        {
            int _putError = 15;
            // Returns false only for null arguments; other failures are rethrown.
            try
            {
                if (mFareTab == null)
                    return false;
                if (xFare == null)
                    return false;
                string sFieldName = xFare.fFieldName;
                bool hFareSaveHost = false;

                // StrEx "delete", in any case, skips the create or update step and goes straight
                // to the flagging and recalculation below.
                if (string.Compare(StrEx, "delete", true) != 0)
                {
                    // A new expression is added only when none exists for this part, template and
                    // item and the stored record differs from the request. An existing expression
                    // is overwritten with the new rule, modulus and description.
                    hFareSaveHost = CompareFareRecord(mFareTab, xFare, sPartID, StrEx, dModu, sRule);
                    cJkBasicObject.cFareExpre ceFare = mFareTab.GetFareExpress(sPartID, this.TempletID, xFare.fSortID);
                    if (ceFare == null && !hFareSaveHost)
                    {
                        ceFare = new cJkBasicObject.cFareExpre();
                        ceFare.fSortID = xFare.fSortID;
                        ceFare.fPartID = (string.IsNullOrEmpty(sPartID)) ? "Ba" : sPartID;
                        mFareTab.AddFareExpress(ceFare);
                    }

                    if (ceFare != null)
                    {
                        // These lines run for both new and found expressions. Clearing IsDelete
                        // makes an expression that an earlier DeleFareExpres call flagged live
                        // again.
                        ceFare.fiSerialID = mFareTab.i_SerialID;
                        ceFare.fPartID = sPartID;
                        ceFare.fSortID = xFare.fSortID;
                        ceFare.IsDelete = false;
                        ceFare.SetRuleData(sRule);
                        ceFare.m_Modulus = dModu;
                        ceFare.SetDescription(StrEx);
                    }
                }

                // Runs on both paths: it flags this item's expressions at other parts that
                // IncludeChild relates to sPartID, and it keeps the expression at sPartID itself.
                DeleFareExpres(mFareTab, xFare.fSortID, sPartID);


                // Zeroes this item's computed values under sPartID's budget and its subtree, then
                // marks the part for recalculation. ReMarkCalculete receives the item's fFieldName
                // as its fare sort argument.
                cJkBasicObject.cBudget xDept = this.GetBudgetmould(sPartID);
                if (xDept != null)
                    this.ClearCalculeteValue(xDept, xFare.fSortID);

                this.ReMarkCalculete(sFieldName, sPartID);
                return true;
            }
            catch (Exception E)
            {
                throw E;
            }
        }


        /// <summary>
        /// 计算清理（ 特殊定位计价中需应用）
        /// </summary>
        /// <param name="hDept"></param>
        /// <param name="FareSort"></param>
        private void ClearCalculeteValue(cJkBasicObject.cBudget hDept, string FareSort)
        {
            // Works depth-first over a budget and, when it is a cDept, its child depts and tasks.
            // Each of this template's fare values whose fFareSortID equals FareSort
            // (case-sensitive) is set to 0. A node gets m_tFare 1 and m_IsFare 6 only when at
            // least one value matched, so nodes without the item keep their state.
            if (hDept != null)
            {
                cJkBasicObject.cBudgetTerm CallRate = hDept.GetFareValues(this.TempletID, false);
                if (CallRate != null && CallRate.fValues != null)
                {
                    System.Collections.Generic.Dictionary<string, cJkBasicObject.cFareValue>.ValueCollection pValue = CallRate.fValues.Values;
                    // The filter is lazy and runs inside the foreach below; only fValue changes,
                    // not the dictionary, so the enumeration is not disturbed.
                    System.Collections.Generic.IEnumerable<cJkBasicObject.cFareValue> pXValue = pValue.Where(delegate (cJkBasicObject.cFareValue cFare)
                    {
                        if (cFare.fFareSortID == FareSort)
                            return true;
                        else
                            return false;
                    });

                    foreach (cJkBasicObject.cFareValue xFValue in pXValue)
                    {
                        hDept.m_tFare = 1;
                        hDept.m_IsFare = 6;
                        xFValue.fValue = 0;
                    }
                }

                if (hDept is cJkBasicObject.cDept)
                {
                    cJkBasicObject.cDept pDept = (cJkBasicObject.cDept)hDept;
                    if (pDept.pDeptDictionary != null)
                        foreach (cJkBasicObject.cDept cDept in pDept.pDeptDictionary)
                            this.ClearCalculeteValue(cDept, FareSort);

                    if (pDept.pTaskDictionary != null)
                        foreach (cJkBasicObject.cTask cTask in pDept.pTaskDictionary)
                            this.ClearCalculeteValue(cTask, FareSort);
                }
            }
        }

        /// <summary>
        /// 添加修改备注
        /// </summary>
        /// <param name="vBudget"></param>
        /// <param name="vSeat"></param>
        /// <param name="sMark"></param>
        public cJkBasicObject.cJkMark AddBudgetNote(cJkBasicObject.cBudget vBudget, int ItemType, string vSeat, int DateType, string sMark)
        {
            try
            {
                if (vBudget == null)
                    return null;
                if (this.pjaNote == null)
                    this.pjaNote = new List<cJkBasicObject.cJkMark>();

                cJkBasicObject.cJkMark vNote = null;
                // A note matches on part ID, table type, item type and seat, so there is one note
                // for each such combination.
                foreach (cJkBasicObject.cJkMark eNote in this.pjaNote)
                    if (eNote.fPartID == vBudget.m_PartID && eNote.TableTypeID == vBudget.TableTypeID && eNote.ItemType == ItemType && eNote.vSeat == vSeat)
                    { vNote = eNote; break; }

                // With no matching note, an empty sMark creates nothing and returns null. A
                // matching note is overwritten even with an empty mark and stays in the list.
                if (vNote == null)
                {
                    if (string.IsNullOrEmpty(sMark))
                        return null;
                    vNote = new cJkBasicObject.cJkMark();
                    vNote.fPartID = vBudget.m_PartID;
                    vNote.TableTypeID = vBudget.TableTypeID;
                    vNote.ItemType = ItemType;
                    vNote.vSeat = vSeat;
                    vNote.StyleID = 9;

                    this.pjaNote.Add(vNote);
                }
                vNote.DateType = DateType;
                vNote.sMark = sMark;
                return vNote;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// 检查是否存在修改备注
        /// </summary>
        /// <param name="vBudget"></param>
        /// <param name="vSeat"></param>
        /// <returns></returns>
        public cJkBasicObject.cJkMark GetBudgetNote(cJkBasicObject.cBudget vBudget, int ItemType, string vSeat)
        {
            try
            {
                if (vBudget == null)
                    return null;
                // Uses the same match as AddBudgetNote but never adds a note; its only side effect
                // is creating an empty pjaNote list.
                if (this.pjaNote == null)
                    this.pjaNote = new List<cJkBasicObject.cJkMark>();

                foreach (cJkBasicObject.cJkMark eNote in this.pjaNote)
                    if (eNote.fPartID == vBudget.m_PartID && eNote.TableTypeID == vBudget.TableTypeID && eNote.ItemType == ItemType && eNote.vSeat == vSeat)
                        return eNote;
                return null;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// 修改后，更改编制状态
        /// </summary>
        /// <param name="sFareSort"></param>
        /// <param name="sPartID"></param>
        public void ReMarkCalculete(string sFareSort, string sPartID)
        {
            // sPartID is resolved as a task first and only then as a dept. Either one gets m_tFare
            // 1 and UpdateDeptFareChange(..., 0, false); only a dept also passes sFareSort to
            // SetSonFareChange with 8. An empty or unknown part ID changes nothing.
            if (!string.IsNullOrEmpty(sPartID))
            {
                cJkBasicObject.cTask cTask = this.GetEntityTask(sPartID);
                if (cTask == null)
                {
                    cJkBasicObject.cDept cDept = this.GetEntityDept(sPartID);
                    if (cDept != null)
                    {
                        cDept.m_tFare = 1;
                        UpdateDeptFareChange(cDept, 0, false);
                        SetSonFareChange(cDept, sFareSort, 8, false);
                    }
                }
                else
                {
                    cTask.m_tFare = 1;
                    UpdateDeptFareChange(cTask, 0, false);
                }
            }
        }

        /// <summary>
        /// 作废计价记录
        /// </summary>
        /// <param name="mFareTab"></param>
        /// <param name="FareID"></param>
        /// <param name="PartID"></param>
        public void DeleFareExpres(cJkBasicObject.cFareTab mFareTab, string FareID, string PartID)
        {
            try
            {
                // Flags expressions of item FareID by setting IsDelete; nothing is removed from
                // pFareExpres.
                if (mFareTab == null) return;
                if (string.IsNullOrEmpty(FareID)) return;
                cJkBasicObject.cFareItem fFareItem = mFareTab.GetFareItem(FareID);
                if (fFareItem == null) return;
                if (fFareItem.pFareExpres == null) return;

                foreach (cJkBasicObject.cFareExpre f in fFareItem.pFareExpres.Values)
                {
                    // Candidates are expressions with a part ID and this item's sort ID
                    // (case-insensitive). With a PartID, the expression at PartID itself is kept,
                    // and others are flagged only when IncludeChild(f.fPartID, PartID) is true.
                    // With an empty PartID every candidate is flagged.
                    if (!string.IsNullOrEmpty(f.fPartID) && string.Compare(f.fSortID, FareID, true) == 0)
                    {
                        if (!string.IsNullOrEmpty(PartID))
                        {
                            if (string.Compare(f.fPartID, PartID, true) == 0)
                                continue;
                            if (!this.IncludeChild(f.fPartID, PartID))
                                continue;
                        }
                        else if (string.IsNullOrEmpty(f.fPartID))
                            continue;
                        f.IsDelete = true;
                    }
                }
            }
            catch (Exception E) { throw E; }
        }

        public void RefFareExpress(cJkBasicObject.cFareTab mFareTab, cJkBasicObject.cFareItem DelItem, cJkBasicObject.cFareItem RefoItem)
        {
            try { }
            catch (Exception E) { throw E; }
        }

        /// <summary>
        /// 取土石方分类父节点
        /// </summary>
        /// <param name="CsID"></param>
        /// <param name="CsType"></param>
        /// <returns></returns>
        public string GetCsParent(string CsID, int CsType)
        {
            try
            {

                // First walk: going up from CsID's dept through m_FareID, the first dept that
                // passes CheckEntity gives the result. Example: if A.m_FareID is "B", and
                // CheckEntity fails on A but passes on B, the result is "B".
                string ParentID = CsID;
                string ReID = "";

                cJkBasicObject.cDept cDept = this.GetEntityDept(ParentID);
                while (cDept != null)
                {
                    if (CheckEntity(cDept, CsType, this.gCalculeteWay))
                    {
                        ReID = cDept.m_PartID;
                        break;
                    }
                    ParentID = cDept.m_FareID;
                    if (string.IsNullOrEmpty(ParentID))
                        break;
                    cDept = this.GetEntityDept(ParentID);
                }
                // Only with gCalculeteWay 0 and no match so far, a second walk from CsID returns
                // the first dept whose m_IsFare is 0.
                if (string.IsNullOrEmpty(ReID) && this.gCalculeteWay == 0)
                {
                    ParentID = CsID;
                    cDept = this.GetEntityDept(ParentID);
                    while (cDept != null)
                    {
                        cDept = this.GetEntityDept(ParentID);
                        if (cDept.m_IsFare == 0)
                        {
                            ReID = ParentID;
                            break;
                        }
                        ParentID = this.GetEntityDept(ParentID).m_FareID;
                    }
                }
                return ReID;
            }
            catch
            {
                // Any exception in either walk makes the result an empty string.
                return "";
            }
        }

        /// <summary>
        /// 检查相关项目
        /// </summary>
        /// <param name="RenDept"></param>
        /// <param name="CsType"></param>
        /// <returns></returns>
        public bool CheckEntity(cJkBasicObject.cDept RenDept, int CsType, int calculeteWay)
        {
            try
            {
                if (RenDept == null)
                    return false;
                if (this.fTasks == null)
                    return false;

                // Tasks come straight from the dept when GetTodayEntity reports any. Otherwise
                // they come from fTasks whose m_FareID equals the part ID of a dept from
                // GetTemDepts, keeping only those with a non-empty m_PartIDs.
                List<cJkBasicObject.cTask> cTasks = null;
                if (RenDept.GetTodayEntity(null, false) > 0)
                {
                    cTasks = RenDept.pTaskDictionary;
                }
                else
                {
                    cTasks = new List<cJkBasicObject.cTask>();
                    List<cJkBasicObject.cDept> temDepts = this.GetTemDepts(RenDept);
                    var tasks2 = from t in this.fTasks.Values
                                 join d in temDepts
                                     on t.m_FareID equals d.m_PartID
                                 select new { Two = t, One = d };

                    var tasksResult2 = from t in tasks2
                                       where t.Two.m_PartIDs.Length > 0
                                       select t.Two;

                    cTasks = tasksResult2.ToList();

                }

                if (cTasks == null)
                    return false;
                // Returns true on the first task that has a name, a TableTypeID outside 211..219
                // (210 and 220 count, 215 does not) and IsNwes(false) false. With calculeteWay
                // below 2, a task whose GetBudgetmould() is 1 and that IsNwes is skipped first.
                // Otherwise it returns false, and also on any exception.
                foreach (cJkBasicObject.cTask eTask in cTasks)
                {
                    if (!eTask.emptyName)
                    {
                        if (eTask.TableTypeID <= 210 || eTask.TableTypeID >= 220)
                        {
                            if (calculeteWay < 2)
                            {
                                int m = eTask.GetBudgetmould();
                                if (m == 1 && eTask.IsNwes(false))
                                    continue;
                            }
                            if (!eTask.IsNwes(false))
                                return true;
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 取底层项目
        /// </summary>
        /// <param name="eTask"></param>
        /// <returns></returns>
        public cJkBasicObject.cDept GetBaseTasks(cJkBasicObject.cTask eTask)
        {
            int _putError = 1;

            cJkBasicObject.cDept cDept = null;
            cJkBasicObject.cTask dTask = null;

            try
            {
                if (eTask == null)
                    return null;
                if (eTask.m_PartIDs == null)
                    return null;
                // The cached gDaseDept is returned when its part and unit IDs match the task's
                // m_ProjID and m_UnitID; this method does not set that cache.
                if (this.gDaseDept != null)
                    if (this.gDaseDept.m_PartID == eTask.m_ProjID && this.gDaseDept.m_UnitID == eTask.m_UnitID)
                        return this.gDaseDept;

                int i = 0;
                StringBuilder PartIDs = new StringBuilder();
                // Each listed ID that resolves to a task other than eTask joins the ';'-list saved
                // in m_Remarks. Only tasks for which ExistsEntity is false go into a new dept with
                // eTask's unit ID and m_IsFare 1. Example: eTask "T0" with m_PartIDs
                // {"T0","T1","T2"}, where T2 exists, gives m_Remarks "T1;T2" and a dept holding
                // only T1. If no task qualifies, the result is null.
                for (i = 0; i < eTask.m_PartIDs.Length; i++)
                {
                    dTask = this.GetEntityTask(eTask.m_PartIDs[i]);
                    if (dTask == null)
                        continue;
                    if (dTask == eTask)
                        continue;
                    if (string.Compare(dTask.m_PartID, eTask.m_PartID, true) == 0)
                        continue;

                    if (PartIDs.Length > 0)
                        PartIDs.Append(";");
                    PartIDs.Append(dTask.m_PartID);

                    if (this.ExistsEntity(dTask))
                        continue;

                    if (cDept == null)
                    {
                        cDept = new cJkBasicObject.cDept();
                        cDept.m_UnitID = eTask.m_UnitID;
                        cDept.m_IsFare = 1;
                    }
                    cDept.AddDept(dTask, true, -1);
                }

                eTask.m_Remarks = PartIDs.ToString();
                return cDept;
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {

                // Clearing the locals does not affect the returned dept, because the return value
                // is taken before finally runs.
                cDept = null;
                dTask = null;
            }
        }


        /// <summary>
        /// （非独立取费标段计算错误修改功能）
        /// </summary>
        /// <param name="sPartID"></param>
        public void UpdateBaseTasks(string sPartID)
        {
            cJkBasicObject.cTask eTask = null;
            try
            {
                if (this.fTasks == null)
                    return;
                if (string.IsNullOrEmpty(sPartID))
                    return;

                // Flags each task whose m_PartIDs refer to sPartID: the task's m_tFare becomes 7,
                // and its m_Dept, cast to cBudget, gets m_tFare 1.
                var tasks2 = this.fTasks.Values.Where(m => m.m_PartIDs != null);
                foreach (cJkBasicObject.cTask cTask in tasks2)
                {
                    if (cTask.m_PartIDs == null)
                        continue;

                    bool bChange = false;
                    for (int i = 0; i < cTask.m_PartIDs.Length; i++)
                    {
                        // An entry matches directly when it equals sPartID (case-sensitive), or
                        // indirectly when it resolves to a task whose m_FareID is sPartID. The
                        // indirect match is tried only while the scanning task's m_tFare is at
                        // most 6, so a task an earlier call set to 7 matches only directly.
                        // Example: X with m_PartIDs {"P1"} and P1.m_FareID "S" is flagged by
                        // UpdateBaseTasks("S").
                        if (cTask.m_PartIDs[i] == sPartID)
                        {
                            bChange = true;
                            break;
                        }
                        eTask = this.GetEntityTask(cTask.m_PartIDs[i]);
                        if (eTask != null)
                            if (cTask.m_tFare <= 6)
                                if (eTask.m_FareID == sPartID)
                                {
                                    bChange = true;
                                    break;
                                }
                    }
                    if (!bChange)
                        continue;

                    cTask.m_tFare = 7;
                    if (cTask.m_Dept != null)
                        ((cJkBasicObject.cBudget)cTask.m_Dept).m_tFare = 1;
                }
            }
            catch (Exception E)
            {
                throw E;
            }
            finally
            {

                eTask = null;
            }
        }


        #endregion
    }//end
}
