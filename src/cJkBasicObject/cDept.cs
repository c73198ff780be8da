/*
 * Models one node of a division tree. Each node holds a list of child divisions and a list of
 * quota items. Many aliases read and write those two fields. AddChildDept and AddTask keep each
 * list free of repeats and, unless told only to list, point the child back at this node. The
 * node's kind comes from pStype ranges and from ᜋ, which combines the largest child pStype with
 * 100 when live quota items exist. ᜊ(bool,bool,bool) makes a shallow clone with fresh list
 * instances. ᜊ(cDept,bool) copies another node's fields in by reflection while keeping this node's
 * tree links.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cJkBasicObject
{
    /// <summary>A division (pStype below 50) or bill item (50 and above) of a unit project: its child divisions, its quota items and its own values.</summary>
    [System.Serializable]
    public class cDept : cBudget
    {
        // ---- child divisions ----
        public List<cDept> m_SubDeptCollection;
        /// <summary>
        /// Each of the ten properties from here to Task reads and writes m_SubDeptCollection, so
        /// setting any one replaces the list seen through all of them; null means no child
        /// divisions.
        /// </summary>
        public List<cDept> ᜀ { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        public List<cDept> ChildDepts { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        public List<cDept> Subs { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        public List<cDept> fSubDepts { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        public List<cDept> m_ChildDept { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        public List<cDept> pDeptDictionary { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        public List<cDept> m_Dept { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        public List<cDept> Child { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        public List<cDept> ChdItems { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        public List<cDept> Task { get => m_SubDeptCollection; set => m_SubDeptCollection = value; }
        // Appends a child division once and, unless bOnlyList, makes this its parent.
        public void AddChildDept(cDept vDept, bool bOnlyList)
        {
            if (vDept == null) return;
            m_SubDeptCollection = m_SubDeptCollection ?? new List<cDept>();
            // Contains uses the type's default equality, so adding the same node twice leaves one
            // entry, though the parent fields below are still rewritten.
            if (!m_SubDeptCollection.Contains(vDept)) m_SubDeptCollection.Add(vDept);
            // The child's Level is one below this node's, so a parent at Level 2 gives 3. With
            // bOnlyList the child's own links stay as they were, so it can sit in this list while
            // belonging to another parent.
            if (!bOnlyList) { vDept.m_ParentDept = this; vDept.ParentID = PartID; vDept.Level = Level + 1; }
        }
        public void AddChildDeptOrTask(cDept vDept, bool bOnlyList) => AddChildDept(vDept, bOnlyList);
        /// <summary>
        /// Only a lookup: it returns the first child with that PartID, or null when the list is
        /// null or none matches; nothing is removed.
        /// </summary>
        public cDept Del_P(string sPartID) => m_SubDeptCollection?.Find(d => d != null && d.PartID == sPartID);
        /// <summary>
        /// The argument i is unused. bAll true also counts deleted children, and a null list gives
        /// 0.
        /// </summary>
        public int GetChildCount(int i, bool bAll) => m_SubDeptCollection?.Count(d => d != null && (bAll || !d.IsDeleted)) ?? 0;
        // The kind of the largest child (0 without any): 1-49 divisions, 50 and above bill items, 100 quota items
        // (CalculateVariable's 工程量表类, GetRenewalTasks' own ChildTasks, AddTask's check), so a bill item is a leaf to GetLeafNode.
        public int ᜋ(int i, bool bAll) => Math.Max(GetDeptDepth(bAll), GetTaskCount(null, bAll) > 0 ? 100 : 0);
        public int GetMaxChildLevel(int i, bool bAll) => ᜋ(i, bAll);
        public int GetJminfoValue(int i, bool bAll) => ᜋ(i, bAll);
        /// <summary>
        /// FindMaxLevel keeps a running maximum in nLevel over live children only, so calling it
        /// over several nodes leaves the largest kind seen.
        /// </summary>
        public int FindMaxLevel(ref int nLevel) { nLevel = Math.Max(nLevel, ᜋ(0, false)); return nLevel; }

        // ---- quota items ----
        public List<cTask> m_Tasks;
        /// <summary>
        /// Each of the ten properties from here to TPLIST reads and writes m_Tasks; DeptRule below
        /// is a separate list not tied to them.
        /// </summary>
        public List<cTask> ᜁ { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> ChildTasks { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> taTask { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> mTasks { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> m_QFTask { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> fTasks { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> pTaskDictionary { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> Tasks { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> ChdResults { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> TPLIST { get => m_Tasks; set => m_Tasks = value; }
        public List<cTask> DeptRule { get; set; }
        // Puts a quota item at iOrder (appended when negative), replacing one with the same PartID; unless bOnlyList
        // (a temporary division that only lists the item) this becomes its parent.
        public void AddTask(cTask vTask, bool bOnlyList, int iOrder)
        {
            if (vTask == null) return;
            m_Tasks = m_Tasks ?? new List<cTask>();
            // An item matches either by reference or by the same non-empty PartID; an item with an
            // empty PartID only ever matches itself. With iOrder positive, a matched item is first
            // removed and then inserted at iOrder only if that is below the new count. For
            // example, adding b at iOrder 2 to [a,b,c] gives [a,c] after removal, 2 is not below
            // 2, so the result is [a,c,b].
            int i = m_Tasks.FindIndex(t => t == vTask || (t != null && !string.IsNullOrEmpty(t.PartID) && t.PartID == vTask.PartID));
            // iOrder 0 or less: no place asked for (readers pass 0 for each item in turn); an item already listed keeps its place.
            if (i >= 0 && iOrder <= 0) { if (m_Tasks[i] != vTask) m_Tasks[i] = vTask; }
            else { if (i >= 0) m_Tasks.RemoveAt(i); if (iOrder > 0 && iOrder < m_Tasks.Count) m_Tasks.Insert(iOrder, vTask); else m_Tasks.Add(vTask); }
            // Unlike AddChildDept, this sets no Level on the quota item.
            if (!bOnlyList) { vTask.m_ParentDept = this; vTask.ParentID = PartID; }
        }
        /// <summary>
        /// AddChildTask ignores iOrder and passes -1, so a new item is appended and an existing one
        /// is replaced where it stands.
        /// </summary>
        public void AddChildTask(cTask vTask, bool bOnlyList, int iOrder) => AddTask(vTask, bOnlyList, -1);
        public void AddTaskInfo(cTask vTask, bool bOnlyList, int iOrder) => AddTask(vTask, bOnlyList, iOrder);
        public void InsertTask(cTask vTask, bool bOnlyList, int iOrder) => AddTask(vTask, bOnlyList, iOrder);
        public void AddDept(cTask vTask, bool bOnlyList, int iOrder) => AddTask(vTask, bOnlyList, iOrder);
        public void m_AddCopyTask(cTask vTask, bool bOnlyList, int iOrder) => AddTask(vTask, bOnlyList, iOrder);
        /// <summary>
        /// vTermID is unused; the count depends only on the list and on bAll.
        /// </summary>
        public int GetTaskCount(string vTermID, bool bAll) => m_Tasks?.Count(t => t != null && (bAll || !t.IsDeleted)) ?? 0;
        public int GetTodayEntity(string vTermID, bool bAll) => GetTaskCount(vTermID, bAll);
        public bool IsTask() => GetTaskCount(null, false) > 0;
        /// <summary>
        /// b is unused. The result is true when any live child division or live quota item exists.
        /// </summary>
        public bool ExitTableorTask(bool b) => GetChildCount(0, false) > 0 || GetTaskCount(null, false) > 0;
        /// <summary>
        /// Sets the list to null rather than emptying it, so every alias of m_Tasks then returns
        /// null.
        /// </summary>
        public void ByBooleanClearTask(bool b) { if (b) m_Tasks = null; }
        // A division made to list given quota items (SetExpreLocked(true)) collects the resources of those items only.
        public bool IsALLSub => ExpreLocked || CombinationType >= 100;

        // ---- tree links, depth, order ----
        public cDept BDept() => m_ParentDept;
        public cDept GetParent() => m_ParentDept;
        public cDept eParent => m_ParentDept;
        /// <summary>
        /// Only the pointer changes; ParentID and Level keep their old values, unlike AddChildDept.
        /// </summary>
        public void SetParentDept(cDept vParent) => m_ParentDept = vParent;
        public string yParent => ParentID;
        public string p_Parent { get => ParentID; set => ParentID = value; }
        public string ParentKey { get => ParentID; set => ParentID = value; }
        /// <summary>
        /// A null value is stored as the empty string.
        /// </summary>
        public void __n353581f5e56762bc03effb33(string v) => ParentID = v ?? "";
        public void SetPartID(string v) => PartID = v;
        public string Pnt00001_ID { get => PartID; set => PartID = value; }
        /// <summary>
        /// Set by AddChildDept relative to the parent at the time of adding; nothing here
        /// recomputes it when a node moves.
        /// </summary>
        public int Level { get; set; }
        public void SetLevel(int v) => Level = v;
        public int DeptLevel { get => Level; set => Level = value; }
        // The largest pStype of the child divisions (0 without any), which GetFareType and GetInpuType read: a bill item holding
        // quota items is fare type 0 (its fees a unit of its quantity), one holding bill items 2.
        public int GetDeptDepth(object o) => m_SubDeptCollection?.Where(d => d != null && (o is bool b && b || !d.IsDeleted)).Select(d => d.pStype).DefaultIfEmpty(0).Max() ?? 0;
        public int GetCrade() => Level;
        public string vOrder { get; set; } = "";
        public int OrderNo { get; set; }
        public string p_Order => vOrder;
        public int GetOrderNo() => OrderNo;
        public void SetOrderNo(int v) => OrderNo = v;
        public string GetXuhao() => vOrder;
        public void SetXuhao(string v) => vOrder = v ?? "";
        /// <summary>
        /// ItSortLevel reads pStype, while SetItSort on the next line writes SortNo, a separate
        /// field.
        /// </summary>
        public int ItSortLevel() => pStype;
        public void SetItSort(int v) => SortNo = v;
        /// <summary>
        /// These five properties and the three methods down to set_iItemType all map to pStype, so
        /// writing any of them can move the node between the kind ranges tested below.
        /// </summary>
        public int Levels { get => pStype; set => pStype = value; }
        public int Stype { get => pStype; set => pStype = value; }
        public int StateCode { get => pStype; set => pStype = value; }
        public int TaskType { get => pStype; set => pStype = value; }
        public int Type { get => pStype; set => pStype = value; }
        public void SetNodeType(int v) => pStype = v;
        public int get_iItemType() => pStype;
        public void set_iItemType(int v) => pStype = v;
        /// <summary>
        /// The ranges do not overlap: 50 to 59 is a bill item, 60 to 89 a measure, and 90 and above
        /// day work. For example, pStype 75 is a measure only, and values below 50 match none of
        /// the three.
        /// </summary>
        public bool IsBillItem() => pStype >= 50 && pStype < 60;
        public bool IsMeasure() => pStype >= 60 && pStype < 90;
        public bool IsDayWork() => pStype >= 90;
        // A catalog node: a division with nothing under it to collect (the root and divisions holding items are summed).
        public bool IS1Catalog => pStype < 50 && ᜋ(0, false) == 0;
        public int DeptType { get; set; }
        public int GetDeptType() => DeptType;
        public void SetDeptType(int v) => DeptType = v;
        public int CombinationType { get; set; }
        public int CCombinationType(int i, bool b) => ᜋ(i, b);
        public int GetDeptKind(int i, bool b) => ᜋ(i, b);
        public int GetitExeUnit(int i, bool b) => ᜋ(i, b);
        public int Parent { get; set; }
        public int FixNumber { get; set; }
        // The running number at the end of the PartID (for example 12 in "a12"), or the stored one.
        public int ᝅ() { if (FixNumber != 0) return FixNumber; string s = new string(PartID.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray()); return int.TryParse(s, out int n) ? n : 0; }
        /// <summary>
        /// A non-zero FixNumber wins. Otherwise the trailing digits are parsed, so "a12" gives 12.
        /// "a12b" gives 0 because it ends in a letter, and a digit run too long for int also gives
        /// 0 through TryParse.
        /// </summary>
        public int ShowCode => ᝅ();
        // Deleting or restoring a node is an edit (save state 9) that its parents' totals must take.
        public void ᝌ(bool v) { if (IsDeleted != v) __n7e6de8310002e8a3b1672ab1(9); IsDeleted = v; }
        public bool isNew() => IsNew;
        public bool IsRemark { get; set; }
        public bool BillChange { get; set; }
        public int DUSed { get; set; }
        // The item's number (the trailing number of its PartID, as read).
        public int ItemID { get => FixNumber; set => FixNumber = value; }
        public bool p_IsPrice { get; set; }
        public void SetIsChanged(bool v) => IsChanged = v;
        public void SetApplyPrice(double v) => ApplyPrice = v;
        // Bill items gathered under a summary node; null falls back to the child divisions.
        public List<cDept> ᜇ;
        public bool IsOuter { get; set; }
        /// <summary>
        /// b is unused; the result depends on FareState alone.
        /// </summary>
        public bool ᝧ(bool b) => FareState > 0;
        // Also without a resource list (none built yet, or released by the calculation): GetNodeResChange then rebuilds it.
        public bool CostChange() => FareState > 0 || iChanged > 0 || fResources == null;

        // ---- codes, names and texts ----
        public string p_Code { get => ID; set => ID = value; }
        // The node's key as convertXML_RHN14 looks nodes up by it (GetDeptByCode("Ba"), AddItemDept's parent): the PartID.
        public string get_sCode() => PartID;
        /// <summary>
        /// get_sWbs returns ID while get_sCode returns PartID, so these are two different keys.
        /// </summary>
        public string get_sWbs() => ID;
        public string get_sParentCode() => ParentID;
        // The code a division takes when it is added or moved (AddItemDept, DisplaceSonWorder): the one it holds (read from a file), else one from its WOrder.
        public string DefaultCode => string.IsNullOrEmpty(ID) ? vOrder.Replace(".", "") : ID;
        /// <summary>
        /// With ID empty and vOrder "1.2.3", the default code is "123"; a non-empty ID is returned
        /// as it stands.
        /// </summary>
        public string GetDefaultCode() => DefaultCode;
        /// <summary>
        /// Key, factID, FactKey, GetStandardindex and p_bID all read ShowID; SetStandardindex
        /// stores null as "".
        /// </summary>
        public string Key { get => ShowID; set => ShowID = value; }
        public string factID { get => ShowID; set => ShowID = value; }
        public string FactKey { get => ShowID; set => ShowID = value; }
        public string GetStandardindex() => ShowID;
        public void SetStandardindex(string v) => ShowID = v ?? "";
        public string SaveKey { get; set; } = "";
        public string GUID { get; set; } = "";
        public string p_Name { get => Name; set => Name = value; }
        public string p_bName { get; set; } = "";
        public string p_bID => ShowID;
        /// <summary>
        /// Joined by one space, so an empty ID gives a leading space.
        /// </summary>
        public string get_sDisplay() => ID + " " + Name;
        public void SetDescrip(string v) => Name = v ?? "";
        public string GetCodeNorm() => Name;
        public void SetNumber(string v) => ID = v ?? "";
        public void SetPjXMNumber(string v) => PartID = v ?? "";
        public string unit { get => Unit; set => Unit = value; }
        public string UnitText { get => Unit; set => Unit = value; }
        public string ByUnit { get; set; } = "";
        public double UnitNumber { get; set; }
        public string Expression { get => Expressions; set => Expressions = value; }
        public string StateID { get; set; } = "";
        public string Speciality { get => Specialty; set => Specialty = value; }
        /// <summary>
        /// Both this and the next setter write Specialty, storing null as "", which bStatus and
        /// GetResName read back.
        /// </summary>
        public void ᜦ(string v) => Specialty = v ?? "";
        public void __n72e339a6c48df2d7f70e5ceb(string v) => Specialty = v ?? "";
        public string GetResName() => Specialty;
        public string GetRemark() => Remark;
        public void set_sDesc(string v) => Remark = v ?? "";
        public string DesignNote { get; set; } = "";
        public void set_sDesignNote(string v) => DesignNote = v ?? "";
        public string GbCode { get; set; } = "";
        public void set_sGb(string v) => GbCode = v ?? "";
        public string GetWorkContent() => StrGCNR;
        public void SetWorkContent(string v) => StrGCNR = v ?? "";
        public string CalssDeptCode => StrGCNR;
        public string GetTenderContent() => StrGCNR;
        public string GetCalcProtocol() => StrJSGZ;
        public void SetCalcProtocol(string v) => StrJSGZ = v ?? "";
        public void set_dLuseFactor(string v) => StrJSGZ = v ?? "";
        public string AnalyseBranch { get; set; } = "";
        public string GetAnalyseBranch() => AnalyseBranch;
        public string AnalyseItem { get; set; } = "";
        public string GetAnalyseItem() => AnalyseItem;
        public int GetAnalyseItemID() => AnalyseItemID;
        public string BranchCode { get; set; } = "";
        public string GetBranchCode() => BranchCode;
        public void ᝁ(string v) => BranchCode = v ?? "";
        public string gWorkDuty { get; set; } = "";
        public string GetWorkDuty() => gWorkDuty;
        public string gMark { get => DeMark; set => DeMark = value; }
        public string bStatus => Specialty ?? "";
        public string GetApplyResult() => ApplyResult;
        public string NormativeRangeCode { get; set; } = "";
        public string ParentLink { get; set; } = "";
        public string SourceID { get; set; } = "";
        public string ProfFareLableID { get; set; } = "";
        public string LinkTaskList { get; set; } = "";
        public string UpBillId { get; set; } = "";
        public string m_Fare { get => PjFareSet; set => PjFareSet = value; }
        public string GetPjFareSet() => PjFareSet;
        /// <summary>
        /// This string overload of ᜋ writes PjFareSet and is unrelated to the ᜋ(int, bool) kind
        /// computation.
        /// </summary>
        public void ᜋ(string v) => PjFareSet = v ?? "";
        public bool FareSetChanged { get; set; }
        public void SetFareSetChanged(bool v) => FareSetChanged = v;
        public bool ResultChanged { get; set; }
        public void SetResultChanged(bool v) => ResultChanged = v;
        public bool ExpreLocked { get; set; }
        public void SetExpreLocked(bool v) => ExpreLocked = v;
        public void ᜩ(string v) => ApplyID = v ?? "";
        public void ᜟ(string v) => ParentCode = v ?? "";
        public void SetIsMainMeasures(bool v) => IsMainMeasures = v;
        public void SetSortLevel(int v) => SortLevel = v;
        /// <summary>
        /// Stores the enum's integer value in m_DBType.
        /// </summary>
        public void ᜊ(ᜊ v) => m_DBType = (int)v;
        // Whether a bill item may take children of its own (a bill item with a combination kind).
        public bool __ne22aa5195d3e052c35b9387e(bool b) => pStype < 50 || CombinationType >= 100;
        /// <summary>
        /// SetFares always passes true as the last argument of SetFareFileCost.
        /// </summary>
        public void SetFares(string sFareID, string sLabel, int iFlag) => SetFareFileCost(sFareID, sLabel, iFlag, true);
        public int GetLinkLevel() => LinkLevel;
        public string GetBondParent() => BondParent;
        public string Pnt0003 { get; set; } = "";
        public int nxmpx { get; set; }
        public string DigitRule { get; set; } = "";
        public bool FixedDigits { get; set; }
        /// <summary>
        /// True when any of three holds: FixedDigits, a non-empty DigitRule, or the caller's b.
        /// </summary>
        public bool IsAutoRound(bool b) => FixedDigits || !string.IsNullOrEmpty(DigitRule) || b;
        public int Class() => pStype;
        public bool p_IsTask { get; set; }
        /// <summary>
        /// p_DigitalNumber, Decimals and Digital all read and write FaraDigital.
        /// </summary>
        public int p_DigitalNumber { get => FaraDigital; set => FaraDigital = value; }
        public int Decimals { get => FaraDigital; set => FaraDigital = value; }
        public int Digital { get => FaraDigital; set => FaraDigital = value; }
        public int Rtype { get => gFareType; set => gFareType = value; }
        public int Version { get; set; }
        public int InputType { get; set; }
        public int BillTo { get; set; }
        public int BillType { get; set; }
        /// <summary>
        /// Starts at 1, unlike the other numeric properties here, which start at 0.
        /// </summary>
        public double Conversion { get; set; } = 1;
        public bool EnabledCalBill { get; set; }
        public bool IsFixed { get; set; }
        public int Contain { get; set; }
        /// <summary>
        /// An alias of CombinationType, so setting it to 100 or more makes IsALLSub true and lets a
        /// bill item take children.
        /// </summary>
        public int dDataTpye { get => CombinationType; set => CombinationType = value; }

        // ---- amounts and fees of a division ----
        public double ColligateFare { get; set; }
        public double GetColligateFare() => ColligateFare;
        public void SetColligateFare(double v) => ColligateFare = v;
        public double GetTotalFare() => TotalFare;
        public double Total() => TotalFare;
        // The subtotal an export's summary node sums apart from the fees TolFareByChildNode adds (whose total goes to ExpProFare, the TotalFare): else the total.
        double? m_SubTotal;
        /// <summary>
        /// Until SetSubTotal runs, this follows TotalFare. Once set, the value stays fixed with no
        /// way back to null. For example, TotalFare 500 gives 500, but after SetSubTotal(420) it
        /// stays 420 even if TotalFare later becomes 600.
        /// </summary>
        public double GetSubTotal() => m_SubTotal ?? TotalFare;
        public void SetSubTotal(double v) => m_SubTotal = v;
        public double get_dBudget() => TotalFare;
        public double vEquivalent { get; set; }
        public double GetEquivalent() => vEquivalent;
        public double QtHFare { get; set; }
        public double GetQtHFare() => QtHFare;
        public double QtCFare { get; set; }
        public double GetQtCFare() => QtCFare;
        public double ApplySeModulus { get; set; }
        public double GetApplySeModulus() => ApplySeModulus;
        public bool IsMainMeasures { get; set; }
        public bool GetIsMainMeasures() => IsMainMeasures;
        public bool Main() => IsMainMeasures;
        public bool IsCapital { get; set; }
        public bool NoOpen { get; set; }
        public bool GetNoOpen() => NoOpen;
        /// <summary>
        /// b is unused; this returns NoOpen.
        /// </summary>
        public bool __nf49f21b85715087a7275ff65(bool b) => NoOpen;
        public int GetLockState() => LockState;
        /// <summary>
        /// FareChange and DataFareChanged are both FareState, which ᝧ and CostChange test and
        /// MeasuresReivechange sets to 6.
        /// </summary>
        public int FareChange { get => FareState; set => FareState = value; }
        public int GetFareState() => FareState;
        public int DataFareChanged { get => FareState; set => FareState = value; }
        public int iWillSave => WillSave;
        public int yTotalBenefit { get; set; }
        public void SetBudgetBenefit(int v) => yTotalBenefit = v;
        public double ProfMeasFare { get; set; }
        public double ScheduleVariable { get => Variable; set => Variable = value; }
        public double ViewArea { get; set; }
        public int Qty { get; set; }
        public double EngiValue { get; set; }
        public double get_dEngiValue() => EngiValue;
        public void set_dEngiValue(double v) => EngiValue = v;
        public void set_dLabor(double v) => OtherFee = v;
        public bool PrcLibXmb { get; set; }
        public void set_bPrcLibXmb(bool v) => PrcLibXmb = v;
        public int CalculateItemType => pStype;
        /// <summary>
        /// Always returns 0.
        /// </summary>
        public double getFactorOfBond() => 0;
        /// <summary>
        /// This and the next method forward unchanged to GetFareFee.
        /// </summary>
        public double GetLmliaFareFact(string sFareID, string sLabel, int iDigit) => GetFareFee(sFareID, sLabel, iDigit);
        public double GetExistVolumeVal(string sFareID, string sLabel, int iDigit) => GetFareFee(sFareID, sLabel, iDigit);
        /// <summary>
        /// b is unused. The method sums FareValue over non-deleted entries whose label matches, and
        /// a null or empty label sums all of them. Example: live entries "A" 10 and "B" 5 plus a
        /// deleted "A" 3 give 10 for "A" and 15 for "". A null dictionary gives 0.
        /// </summary>
        public double ᜊ(string sLabel, bool b) => GetOwnItemsExtCode()?.Values.Where(f => !f.IsDele && (string.IsNullOrEmpty(sLabel) || f.gLable == sLabel)).Sum(f => f.FareValue) ?? 0;
        public cBudgetTerm GetTermFareUnitCode(string vTermID, bool bCreate) => GetBudgetTerm(vTermID, bCreate);
        public List<cFareValue> TermFareBaseTask(string vTermID) => GetBudgetTerm(vTermID, false)?.fValues?.Values.ToList();
        public List<cFareValue> ᜮ(string vTermID) => TermFareBaseTask(vTermID);
        // The provisional (estimated) base of a fee result.
        public void SetResultFareBase(string sFareID, string sLabel, string vTermID, double dValue) { cFareValue v = SetResultFareType(sFareID, sLabel, vTermID, GetTermFareValue(sFareID, sLabel, vTermID)?.FareValue ?? 0); if (v != null) v.YSValue = dValue; }
        /// <summary>
        /// The term is looked up without being created, so a node lacking one is left as it is; the
        /// dictionary instance is kept and only emptied.
        /// </summary>
        public void ClearTermFareBase() => GetBudgetTerm(TermID, false)?.fValues?.Clear();
        /// <summary>
        /// Removes the vTermID entry, with null taken as "", from this node and recursively from
        /// every child division. Quota items are not visited, and b is only passed down.
        /// </summary>
        public void ClearTermChild(string vTermID, bool b) { BudgetProceAll?.Remove(vTermID ?? ""); foreach (cDept d in m_SubDeptCollection ?? new List<cDept>()) d?.ClearTermChild(vTermID, b); }
        public void CalculateWithoutTerm() => TermID = "";
        // The nodes whose fees this node gathers in the current calculation (the fees themselves are added by the caller).
        public List<cBudget> CollectList;
        /// <summary>
        /// bTask is unused. Null, this node itself and entries already present are skipped. The
        /// list is created on demand and never emptied here, so entries stay until the field is
        /// reset.
        /// </summary>
        public void CollectChild(cBudget vChild, bool bTask)
        {
            CollectList = CollectList ?? new List<cBudget>();
            if (vChild != null && vChild != this && !CollectList.Contains(vChild)) CollectList.Add(vChild);
        }
        public void MeasuresReivechange() => FareState = 6;
        public cDept copy_cDept(bool bID, bool bChild, bool bTask) => ᜊ(bID, bChild, bTask);
        /// <summary>
        /// Copies everything, keeping PartID and both lists.
        /// </summary>
        public cDept Copy_cDept_and_cTask() => ᜊ(true, true, true);
        // A copy of the values (the PartID kept only when bID); the child division and quota item lists are copied when asked, the stage terms always.
        public cDept ᜊ(bool bID, bool bChild, bool bTask)
        {
            // MemberwiseClone is shallow, so reference fields such as fFareDictionary, fResources,
            // ᜇ and CollectList are shared with the original. The two lists below are new List
            // instances holding the same children, whose parent pointers still lead to the
            // original node.
            cDept d = (cDept)MemberwiseClone();
            if (!bID) d.m_PartID = "";
            // When a list is not asked for, the copy gets null rather than an empty list.
            d.m_SubDeptCollection = bChild ? m_SubDeptCollection?.ToList() : null;
            d.m_Tasks = bTask ? m_Tasks?.ToList() : null;
            CopyTermsTo(d);
            return d;
        }
        // Takes over the values of vFrom, keeping this node's place in the tree.
        public void ᜊ(cDept vFrom, bool bAll)
        {
            if (vFrom == null) return;
            // Works on a clone of vFrom, made without its lists, so the assignments below do not
            // touch vFrom itself.
            cDept c = vFrom.ᜊ(true, false, false);
            // The clone takes this node's parent, ParentID and both lists, so the field copy below
            // keeps this node's place in the tree while every other value comes from vFrom.
            c.m_ParentDept = m_ParentDept; c.ParentID = ParentID; c.m_SubDeptCollection = m_SubDeptCollection; c.m_Tasks = m_Tasks;
            // Takes the instance fields that cBudget reports, public and non-public, plus fields
            // declared on cDept itself, including auto-property backing fields. bAll is unused.
            foreach (System.Reflection.FieldInfo f in typeof(cBudget).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Concat(typeof(cDept).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))) f.SetValue(this, f.GetValue(c));
        }

        // ---- fee sets and resources of a division ----
        public Dictionary<string, cFareSet> fFareDictionary;
        public Dictionary<string, cFareSet> ᜌ() => fFareDictionary;
        public Dictionary<string, vResource> fResources;
        public Dictionary<string, vResource> getResources() => fResources;
        public Dictionary<string, vResource> Vres() => fResources;
        public Dictionary<string, vResource> GetUsageItem() => fResources;
        /// <summary>
        /// Both setters assign the same field; assigning null makes CostChange true.
        /// </summary>
        public void SetResources(Dictionary<string, vResource> v) => fResources = v;
        public void SetResource(Dictionary<string, vResource> v) => fResources = v;
        public int UpgradeState { get; set; }
        public bool ResourceisOk { get; set; }
        /// <summary>
        /// Reads the term with a null ID without creating it. Setting null drops the whole
        /// BudgetProceAll, not only that one term.
        /// </summary>
        public cBudgetTerm m_BudgetTerm { get => GetBudgetTerm(null, false); set { if (value == null) BudgetProceAll = null; else AddBudgetTerm(null, value); } }

        // ---- stage (schedule) values ----
        public cProceType ProceType { get; set; }
        public ProjKeyType FoundationType { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime FinishDate { get; set; }
        public DateTime m_StartDate { get => StartDate; set => StartDate = value; }
        public DateTime m_EndDate { get => FinishDate; set => FinishDate = value; }
        public double ProjectCost { get; set; }
        public double ApprovalCostValue { get; set; }
        public double ApprovalCost() => ApprovalCostValue;
        public void GetApprovalCost(int i) { }
        public int ProjectCdd { get; set; }
        public void SetProjectCdd(int v) => ProjectCdd = v;
        public int ItCostAttr() => pStype;
        public void GetitQuotaUnit(int i, bool b) { }
        /// <summary>
        /// v is ignored. This clears IsDeleted directly, so unlike ᝌ it makes no save-state call
        /// when the flag changes.
        /// </summary>
        public void _SetAddBG(string v) => IsDeleted = false;
        public bool Temporary { get => IsTemporary; set => IsTemporary = value; }
        public void SetTemporary(bool v) => IsTemporary = v;
    }
}
