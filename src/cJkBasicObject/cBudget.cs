/*
 * Holds one budget node's identity, parent link, codes, amounts, fees, formulas and state flags,
 * with many aliases that read and write the same backing fields. Amount, xAmount, TotalFare,
 * ApplyNum and ApplyFare, and the fee values, come from the stage term named by TermID whenever
 * TermID is non-empty, so callers must set TermID before reading or writing them. Stage terms live
 * in BudgetProceAll, created on first demand by GetBudgetTerm; fee values inside a term are keyed
 * FareID + "_" + label. Setting CerState to a positive value marks the parent chain pending, so
 * edits climb toward the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cJKBasicKey;

namespace cJkBasicObject
{
    /// <summary>The shared base of a division or bill item (cDept) and a quota item (cTask): identity, tree links, values, fees, formulas and stage terms.</summary>
    [System.Serializable]
    public class cBudget
    {
        // ---- identity and tree ----
        public string m_PartID = "";
        /// <summary>
        /// The setter turns null into "", and p_bCode and SetPartID go through it, but m_PartID is
        /// a public field and can still be assigned directly.
        /// </summary>
        public string PartID { get => m_PartID; set => m_PartID = value ?? ""; }
        public string yPartID => m_PartID;
        public string p_bCode { get => m_PartID; set => PartID = value; }
        public string GetPartID() => m_PartID;
        public void SetPartID(string v) => PartID = v;
        /// <summary>
        /// Shared by m_FareID and ParentCode; of the writers, only ឰ turns null into "".
        /// </summary>
        public string ParentID { get; set; } = "";
        public string m_FareID { get => ParentID; set => ParentID = value; }
        // The PartID of the node it was pasted from (cJoinData).
        public string p_UpCode { get; set; } = "";
        public string GetParentID() => ParentID;
        public void ឰ(string v) => ParentID = v ?? "";
        /// <summary>
        /// Read by every parent accessor below, by the CerState setter when it marks the parent
        /// pending, and by OwnerGclxNode as its fallback.
        /// </summary>
        public cDept m_ParentDept;
        public cDept ParentDept { get => m_ParentDept; set => m_ParentDept = value; }
        public cDept UpBudget => m_ParentDept;
        public cDept p_ParentDept { get => m_ParentDept; set => m_ParentDept = value; }
        public cDept GetParentDept() => m_ParentDept;
        /// <summary>
        /// The argument is not used; a call with no argument binds to the parameterless overload
        /// above.
        /// </summary>
        public cDept GetParentDept(object vFloor = null) => m_ParentDept;
        public int SortLevel { get; set; }
        /// <summary>
        /// -1 until an order is assigned.
        /// </summary>
        public int SortNo { get; set; } = -1;
        public int ItSort() => SortNo;

        // ---- codes, name, unit, kind ----
        public string ID { get; set; } = "";
        public string Code { get => ID; set => ID = value; }
        public void set_sWbs(string v) => ID = v ?? "";
        public string ShowID { get; set; } = "";
        public string GetShowID() => ShowID;
        public void __ne2b4ca2484e9486a5fed8934(string v) => ShowID = v ?? "";
        public string Name { get; set; } = "";
        public void set_sMc(string v) => Name = v ?? "";
        public string GetDescrip() => Name;
        public string Unit { get; set; } = "";
        public void set_sMeoUnit(string v) => Unit = v ?? "";
        public string GetUnit() => Unit;
        public string GetProjetUnit() => Unit;
        public string p_Unit { get => Unit; set => Unit = value; }
        /// <summary>
        /// The one backing value for AppType, NodeType, TableTypeID, p_Level, GetNodeType,
        /// GetRationType, GetLevel and eType, so writing any of them changes all.
        /// </summary>
        public int pStype { get; set; }
        public void SetStype(int v) => pStype = v;
        public int AppType { get => pStype; set => pStype = value; }
        public int NodeType { get => pStype; set => pStype = value; }
        public int TableTypeID { get => pStype; set => pStype = value; }
        public int p_Level { get => pStype; set => pStype = value; }
        public int GetNodeType() => pStype;
        // The node's level as its kind: below 50 a division, 50 and above a bill item.
        public virtual int GetLevel() => pStype;
        /// <summary>
        /// A plain cast, so kinds above 1 give enum values without a named member; IsUnitDirectory
        /// is true only for 1.
        /// </summary>
        public EnumDeptType eType => (EnumDeptType)pStype;
        /// <summary>
        /// Read only as an enum through ទ and p_EditUse; the setter of p_EditUse writes the cast
        /// number back.
        /// </summary>
        public int m_DBType;
        // The data type of the node (written as DBType only when 120 or more).
        public seldaNiaClassAlly.EngineWorkState ទ() => (seldaNiaClassAlly.EngineWorkState)m_DBType;
        public seldaNiaClassAlly.EngineWorkState p_EditUse { get => ទ(); set => m_DBType = (int)value; }
        public string Specialty { get; set; } = "";
        public string Remark { get; set; } = "";
        public string p_Remark { get => Remark; set => Remark = value; }
        public string p_RemarkP { get; set; } = "";
        public string p_Note { get; set; } = "";
        public double p_EP { get; set; }
        public double p_AdditOW { get; set; }
        public int p_TaskNum { get; set; }
        public int p_TotalAmount { get; set; }
        public string FactDeptCode { get; set; } = "";
        public int LinkLevel { get; set; }
        public string SuperiorLable { get; set; } = "";
        public string ParentCode { get => ParentID; set => ParentID = value; }
        public string CalcCode { get; set; } = "";
        public string ProcessIndex { get; set; } = "";
        public string p_ProcessID { get; set; } = "";
        public string p_cProce { get => p_ProcessID; set => p_ProcessID = value; }
        public string m_UnitID { get; set; } = "";
        public string ItUser() => ID;
        public string GetNumber() => ID;
        public string GetPjXMNumber() => PartID;
        // The node the fee table is worked for: its PartID (GetPjoFareExpress and GetNodeArea look it up).
        public string GetLinkCode() => PartID;
        public string GetSortCode() => Specialty;
        public int GetRationType() => pStype;
        // The order number (SaveTPS writes it to the integer PLSX columns and sorts by it).
        public int ORDERNO() => (this as cTask)?.OrderNo ?? (this as cDept)?.OrderNo ?? 0;

        // ---- amounts and prices ----
        public string TermID { get; set; } = "";
        public string GetTermID() => TermID;
        public void __ndd235c913ad50da834ff0bb6(string v) => TermID = v ?? "";
        double m_Amount;
        // Under a stage term (TermID set) the amount is that term's.
        public double Amount
        {
            // Reading does not create the term and gives 0 when it is missing; writing creates it.
            // With TermID "T1" and no term, a read gives 0, and writing 5 creates term T1 holding
            // 5 while m_Amount is left as it was.
            get => string.IsNullOrEmpty(TermID) ? m_Amount : (GetBudget(TermID, false)?.Amount ?? 0);
            set { if (string.IsNullOrEmpty(TermID)) m_Amount = value; else GetBudget(TermID, true).Amount = value; }
        }
        /// <summary>
        /// Every alias here goes through Amount, so it follows TermID too.
        /// </summary>
        public double Quantity { get => Amount; set => Amount = value; }
        public double GetAmount() => Amount;
        public double GetDefineGczl() => Amount;
        public double sgcl => Amount;
        public double p_TaskAmount { get => Amount; set => Amount = value; }
        public double get_dWorkAmount() => Amount;
        public void set_dWorkAmount(double v) => Amount = v;
        /// <summary>
        /// Shared by AmountExpression, p_UnitFormula and set_dSerNumber.
        /// </summary>
        public string Expressions { get; set; } = "";
        public string AmountExpression { get => Expressions; set => Expressions = value; }
        public string p_UnitFormula { get => Expressions; set => Expressions = value; }
        public string GetExpressions() => Expressions;
        public void set_dSerNumber(string v) => Expressions = v ?? "";
        internal double m_xAmount;
        // Under a stage term (TermID set) the unit price is that term's, as are the applied amount and fare below: a stage's
        // XML writes the term's Price, ApplyNum and ApplyFare and reads them back through these (cDataXML.WriteProcXmlDept, gFared).
        public double xAmount
        {
            // Same pattern as Amount, backed by the term's Price: reading a missing term gives 0,
            // writing creates it.
            get => string.IsNullOrEmpty(TermID) ? m_xAmount : (GetBudget(TermID, false)?.Price ?? 0);
            set { if (string.IsNullOrEmpty(TermID)) m_xAmount = value; else GetBudget(TermID, true).Price = value; }
        }
        public double sdj => xAmount;
        public double GetSbdj() => xAmount;
        public double get_dUnitryPrice() => xAmount;
        public void set_dUnitryPrice(double v) => xAmount = v;
        /// <summary>
        /// double.ToString() uses the current culture, so the decimal separator depends on the
        /// machine's settings.
        /// </summary>
        public string vXMount => xAmount.ToString();
        double m_TotalFare;
        // Under a stage term (TermID set) the total is that term's.
        public double TotalFare
        {
            // Reads the term's SumFare without creating the term; writing creates it.
            get => string.IsNullOrEmpty(TermID) ? m_TotalFare : (GetBudget(TermID, false)?.SumFare ?? 0);
            set { if (string.IsNullOrEmpty(TermID)) m_TotalFare = value; else GetBudget(TermID, true).SumFare = value; }
        }
        public double SumFare { get => TotalFare; set => TotalFare = value; }
        public void SetTotalFare(double v) => TotalFare = v;
        public double GetTaskSum() => TotalFare;
        public void set_dBudget(double v) => TotalFare = v;
        /// <summary>
        /// Not term-aware: kept on the node whatever TermID is.
        /// </summary>
        public double OldTotalFare { get; set; }
        public double nTaxFare { get; set; }
        public double GetTaxFare() => nTaxFare;
        public double Qt2Fare { get; set; }
        public double GetQt2Fare() => Qt2Fare;
        public void SetQt2Fare(double v) => Qt2Fare = v;
        public double Qt3Fare { get; set; }
        public double GetQt3Fare() => Qt3Fare;
        public void SetQt3Fare(double v) => Qt3Fare = v;
        public double Modulus { get; set; }
        public double GetModulus() => Modulus;
        public int FaraDigital { get; set; }
        public int Digits { get => FaraDigital; set => FaraDigital = value; }
        public int GetFaraDigital() => FaraDigital;
        public void SetFaraDigital(int v) => FaraDigital = v;
        public void set_iJdsw(int v) => FaraDigital = v;
        public int gFareType { get; set; }
        public int GetFareType() => gFareType;
        public int gCalType { get; set; }
        public int GetCalType() => gCalType;
        public void SetCalType(int v) => gCalType = v;
        public int AnalyseItemID { get; set; }
        public void SetAnalyseItemID(int v) => AnalyseItemID = v;
        double m_ApplyNum, m_ApplyFare;
        /// <summary>
        /// Term-aware like Amount; ApplyPrice below is a plain property and is not.
        /// </summary>
        public double ApplyNum { get => string.IsNullOrEmpty(TermID) ? m_ApplyNum : (GetBudget(TermID, false)?.ApplyNum ?? 0); set { if (string.IsNullOrEmpty(TermID)) m_ApplyNum = value; else GetBudget(TermID, true).ApplyNum = value; } }
        public double GetApplyNum() => ApplyNum;
        public void SetApplyNum(double v) => ApplyNum = v;
        public double ApplyPrice { get; set; }
        public double GetApplyPrice() => ApplyPrice;
        /// <summary>
        /// Term-aware like Amount; reading a missing term gives 0.
        /// </summary>
        public double ApplyFare { get => string.IsNullOrEmpty(TermID) ? m_ApplyFare : (GetBudget(TermID, false)?.ApplyFare ?? 0); set { if (string.IsNullOrEmpty(TermID)) m_ApplyFare = value; else GetBudget(TermID, true).ApplyFare = value; } }
        public double GetApplyFare() => ApplyFare;
        public void SetApplyFare(double v) => ApplyFare = v;
        public string ApplyID { get; set; } = "";
        public string GetApplyID() => ApplyID;
        public double Ration { get; set; }
        // The calculation's names for the amount, the unit price (xMount), the other fee (OtherFare) and the total.
        public double Variable { get => Amount; set => Amount = value; }
        public int NumberPrec { get; set; } = 2;
        public int Precision { get; set; }
        /// <summary>
        /// These go through xAmount, Qt2Fare and TotalFare, so UnitFare and ExpProFare follow
        /// TermID while OtherFee does not.
        /// </summary>
        public double UnitFare { get => xAmount; set => xAmount = value; }
        public double OtherFee { get => Qt2Fare; set => Qt2Fare = value; }
        public double ExpProFare { get => TotalFare; set => TotalFare = value; }
        // A percentage on a division; a quota item takes it as a plain factor (cTask: 1).
        public virtual double CalculateRate { get; set; } = 100;
        public int BondType { get; set; }
        public int ProgramCode { get; set; }
        public int RoundType { get; set; }
        public int RoundState { get; set; }
        public double budgetFare { get; set; }
        public string DeMark { get; set; } = "";
        public string GetDeMark() => DeMark;
        public void ᜯ(string v) => DeMark = v ?? "";
        public int vBackColor { get; set; }
        public int GetBackColor() => vBackColor;
        public string PjFareSet { get; set; } = "";
        public string StrJSGZ { get; set; } = "";
        public string GetStrJSGZ() => StrJSGZ;
        public string StrGCNR { get; set; } = "";
        public string GetStrGCNR() => StrGCNR;
        public string BondKind { get; set; } = "";
        public string GetBondKind() => BondKind;
        public string BondParent { get; set; } = "";
        public string GetBondParent() => BondParent;
        public void ᜠ(string v) => BondParent = v ?? "";
        // Saved as the bond kind and the bond parents on two lines.
        public string vExpress
        {
            // Gives "" whenever BondParent is empty, even when BondKind is set. "K" and "P" give
            // "K\nP", and writing that back restores both.
            get => string.IsNullOrEmpty(BondParent) ? "" : BondKind + "\n" + BondParent;
            // A single line leaves BondKind "" and puts the whole text into BondParent; with three
            // lines, BondKind takes the first and BondParent the last. Null is read as "".
            set { string[] s = (value ?? "").Split('\n'); BondKind = s.Length > 1 ? s[0] : ""; BondParent = s[s.Length - 1]; }
        }
        public object ER { get; set; }
        // The node a costed node marks pending (CalculateDept) and a quota item's fees are shared by: its parent unless set.
        cDept m_OwnerGclxNode;
        /// <summary>
        /// Setting null brings back the parent fallback.
        /// </summary>
        public cDept OwnerGclxNode { get => m_OwnerGclxNode ?? m_ParentDept; set => m_OwnerGclxNode = value; }

        // ---- state flags ----
        public bool IsDeleted { get; set; }
        /// <summary>
        /// IsDele, DeleteState, isDelete and GetIhave all read the same IsDeleted flag.
        /// </summary>
        public bool IsDele { get => IsDeleted; set => IsDeleted = value; }
        public bool DeleteState() => IsDeleted;
        public bool isDelete => IsDeleted;
        public bool GetIhave() => IsDeleted;
        public bool IsTemporary { get; set; }
        public bool GetIsTemporary() => IsTemporary;
        public bool IsInvalid { get; set; }
        public bool IsNew { get; set; }
        public bool IsChanged { get; set; }
        public bool FdChange { get; set; }
        public bool BTaterCal { get; set; }
        public bool Sapplication { get; set; }
        public bool m_RightCode { get; set; }
        public bool IsConOrProjcet { get; set; }
        public bool p_Disable { get; set; }
        public bool p_CheckRepeat { get; set; }
        public bool IsLoading { get; set; }
        public void SetIsLoading(bool v) => IsLoading = v;
        public bool ExpreChanged { get; set; }
        public void SetExpreChanged(bool v) => ExpreChanged = v;
        public int WillSave { get; set; }
        public int GetWillSave() => WillSave;
        // An edit (7 to 9: AddItemDept, TaskAddRes) is also pending calculation.
        public void __n7e6de8310002e8a3b1672ab1(int v) { WillSave = v; if (v > 6 && CerState < v) CerState = v; }
        public int SaveFlag { get; set; }
        public void SetSaveFlag(int v) => SaveFlag = v;
        public int RowState { get; set; }
        public void SetRowState(int v) => RowState = v;
        public int FareState { get; set; }
        public void SetFareState(int v) => FareState = v;
        public int CopyState { get; set; }
        public int HasSave { get; set; }
        // Pending calculation (7 and up: from the resources), as AutoChange marks a floor just read. A pending node makes its
        // parents pending (6), whose totals take its values.
        int m_CerState;
        /// <summary>
        /// The parent is marked only while its own CerState is 0, and since that goes through the
        /// same setter the mark climbs the chain. With parent and grandparent both at 0, setting 7
        /// here makes both 6. Setting 0 clears nothing above.
        /// </summary>
        public int CerState { get => m_CerState; set { m_CerState = value; if (value > 0 && m_ParentDept != null && m_ParentDept.CerState == 0) m_ParentDept.CerState = 6; } }
        // The calculation marks what it changed with the save state (6, or above 6 when edited: recalculated).
        public int CalState { get => WillSave; set => WillSave = value; }
        /// <summary>
        /// Goes through the CerState setter, so it also marks the parents.
        /// </summary>
        public int NMoney9 { get => CerState; set => CerState = value; }
        public int Attrib { get; set; }
        public int ParState { get; set; }
        public int GetParState() => ParState;
        public int ShowPrice { get; set; }
        public int GetShowPrice() => ShowPrice;
        public int p_Parents { get; set; }
        public int LockState { get; set; }
        public int GetLockState() => LockState;
        public int Locked() => LockState;
        public int iChanged { get; set; }
        public int m_IsFare { get; set; }
        public int m_tFare { get; set; }
        public int gScheduleCalType { get; set; } = -1;
        // The stage (term) a node is priced under; AllowCalculateFare limits staged nodes to formula amounts.
        public string yName => TermID;
        public string yTableID => FactDeptCode;
        public bool IsUnitDirectory => eType == EnumDeptType.dtnTable;
        public cBudget RelationBudget { get; set; }
        public int ChangeUnitDataLength { get; set; }
        /// <summary>
        /// Clears WillSave through CalState; CerState and the parents are left unchanged.
        /// </summary>
        public void InitBudgetState() { IsInvalid = false; CalState = 0; }
        public bool CanCalculate { get; set; } = true;
        public void SetCanCalculate(bool v) => CanCalculate = v;
        public int FareFacType { get; set; }
        /// <summary>
        /// Marks the node pending with 6 only if it is not pending already, and through the setter
        /// the parents too.
        /// </summary>
        public void SetBudgetFareChanged(int vChange, int vFacType) { iChanged = vChange; FareFacType = vFacType; if (CerState == 0) CerState = 6; }
        /// <summary>
        /// The argument is not used; true for kinds 60 to 89 when SuperiorLable is set.
        /// </summary>
        public bool IfTotalMeasures(bool b) => !string.IsNullOrEmpty(SuperiorLable) && pStype >= 60 && pStype < 90;
        /// <summary>
        /// The argument is not used; true only for gCalType 1.
        /// </summary>
        public bool IsSetUpValue(bool b) => gCalType == 1;
        /// <summary>
        /// The argument is not used; true only for gCalType 2.
        /// </summary>
        public bool IsTransfValue(bool b) => gCalType == 2;
        // Whether the node falls in a fee range: CS measures, QT other items, ST bill items, else a specialty prefix.
        public bool ᜋ(string sRange, int iType)
        {
            // Null counts as "", and iType is not used. "ST" with kind 55 gives true; "az" matches
            // Specialty "AZ01", ignoring case.
            switch (sRange ?? "")
            {
                case "":
                case "All": return true;
                case "CS": return pStype >= 60 && pStype < 90;
                case "QT": return pStype >= 90;
                case "ST": return pStype >= 50 && pStype < 60;
                default: return (Specialty ?? "").StartsWith(sRange, StringComparison.OrdinalIgnoreCase);
            }
        }
        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the copy shares BudgetProceAll and Formulas
        /// with this node, and values held in terms are read from the same term objects.
        /// </summary>
        public cBudget getOlScheduleMoney() => (cBudget)MemberwiseClone();
        /// <summary>
        /// A null old node counts as changed. Totals 10 and 10.01 differ by 0.01, which is 0.005 or
        /// more, so true; 10 and 10.001 give false.
        /// </summary>
        public bool CompareMoneyOfSchedule(cBudget vOld) => vOld == null || Math.Abs(vOld.TotalFare - TotalFare) >= 0.005 || Math.Abs(vOld.UnitFare - UnitFare) >= 0.005;

        // ---- fee values: those of the current stage term (the base term when TermID is empty), keyed FareID + "_" + label ----
        public Dictionary<string, cFareValue> fFareValue
        {
            // Reading never creates the term. Setting null on a missing term does nothing; setting
            // a dictionary creates the term first.
            get => GetBudgetTerm(TermID, false)?.fValues;
            set { cBudgetTerm t = GetBudgetTerm(TermID, value != null); if (t != null) t.fValues = value; }
        }
        public Dictionary<string, cFareValue> FareValues { get => fFareValue; set => fFareValue = value; }
        public Dictionary<string, cFareValue> GetOwnItemsExtCode() => fFareValue;
        public void SetFareValues(Dictionary<string, cFareValue> v) => fFareValue = v;
        public cBudgetTerm GetFareValues(string vTermID, bool bCreate) => GetBudgetTerm(vTermID, bCreate);
        // The fee's total on the node (ReadWorkFareResult, the TPS file's 合计 columns): a bill item's fee values are per unit of its quantity.
        public double ReturnFareValue(string sFareID, string sLabel, int iMode) => (GetTermFareValue(sFareID, sLabel, TermID)?.FareValue ?? 0) * (this is cDept && pStype >= 50 ? Amount : 1);
        public cFareValue GetTermFareValue(string sFareID, string sLabel, string vTermID)
        {
            Dictionary<string, cFareValue> d = GetBudgetTerm(vTermID, false)?.fValues;
            if (d == null || sFareID == null) return null;
            d.TryGetValue(sFareID + "_" + (sLabel ?? ""), out cFareValue v);
            // A key miss with an empty label falls back to the first non-deleted value of that fee
            // in dictionary order. With only "F1_A" stored, ("F1", "") misses key "F1_" and
            // returns F1_A.
            return v ?? (string.IsNullOrEmpty(sLabel) ? d.Values.FirstOrDefault(f => f.FareID == sFareID && !f.IsDele) : null);
        }
        /// <summary>
        /// Digits are held between 0 and 15, the range Math.Round accepts: 20 becomes 15 and -1
        /// becomes 0. Halves round away from zero, so 2.5 at 0 digits gives 3 and -2.5 gives -3.
        /// </summary>
        public double GetFareFee(string sFareID, string sLabel, int iDigit) => Math.Round(GetTermFareValue(sFareID, sLabel, TermID)?.FareValue ?? 0, Math.Max(0, Math.Min(15, iDigit)), MidpointRounding.AwayFromZero);
        public double ᜊ(string sFareID, string sLabel, int iDigit) => GetFareFee(sFareID, sLabel, iDigit);
        public void SetFareFileCost(string sFareID, string sLabel, double dValue, bool bCover)
        {
            // An empty or null fee ID is ignored and no term is created.
            if (string.IsNullOrEmpty(sFareID)) return;
            cBudgetTerm t = GetBudgetTerm(TermID, true);
            t.fValues = t.fValues ?? new Dictionary<string, cFareValue>();
            string k = sFareID + "_" + (sLabel ?? "");
            // A missing key gets a new value of 0 before the add below.
            if (!t.fValues.TryGetValue(k, out cFareValue v)) t.fValues[k] = v = new cFareValue { FareID = sFareID, gLable = sLabel ?? "" };
            // With 3 stored, adding 2 gives 5, while covering with 2 gives 2.
            v.FareValue = bCover ? dValue : v.FareValue + dValue;
        }
        public void SetFares(string sFareID, string sLabel, double dValue, bool bCover) => SetFareFileCost(sFareID, sLabel, dValue, bCover);
        public void SetExistVolumeVal(string sFareID, string sLabel, double dValue, bool bCover) => SetFareFileCost(sFareID, sLabel, dValue, bCover);
        /// <summary>
        /// Null drops the current term's whole dictionary, which sets it to null on an existing
        /// term; a fee ID removes that fee under every label.
        /// </summary>
        public void SetValue(string sFareID) { if (sFareID == null) fFareValue = null; else CalLableDel(sFareID, ""); }
        public void CalLableDel(string sFareID, string sLabel)
        {
            if (fFareValue == null) return;
            // A null fee ID matches every fee and an empty label every label. The keys are copied
            // to a list first because removing entries while enumerating the dictionary would
            // throw.
            foreach (string k in fFareValue.Where(p => (sFareID == null || p.Value.FareID == sFareID) && (string.IsNullOrEmpty(sLabel) || p.Value.gLable == sLabel)).Select(p => p.Key).ToList()) fFareValue.Remove(k);
        }
        // The result text goes to its stage term ("" is the base); an applied result is kept apart.
        public bool ResetResult(string vTermID, string sResult, bool bApply)
        {
            // Empty text is refused with false; an applied result goes to ApplyResult and creates
            // no term.
            if (string.IsNullOrEmpty(sResult)) return false;
            if (bApply) { ApplyResult = sResult; return true; }
            return GetBudgetTerm(vTermID, true).ReadXMLString(sResult, true);
        }
        public string ApplyResult { get; set; } = "";
        public void ᜊ(string vTermID, string sResult, bool bApply) => ResetResult(vTermID, sResult, bApply);
        // A stored result "fee_label" (or a bare fee ID) in the given stage term.
        public void ᜊ(string vTermID, string sKey, double dValue, bool bApply)
        {
            int i = (sKey ?? "").LastIndexOf('_');
            // Splits at the last underscore: "F1_A_B" gives fee "F1_A" and label "B", "F1" gives
            // fee "F1" and label "", and "_A" (underscore at 0) stays a fee ID with an empty
            // label.
            SetResultFareType(i > 0 ? sKey.Substring(0, i) : sKey, i > 0 ? sKey.Substring(i + 1) : "", vTermID, dValue);
        }
        // A fee result read back from the result table: fee ID, label and the stage term it belongs to ("" the base).
        public cFareValue SetResultFareType(string sFareID, string sLabel, string vTermID, double dValue)
        {
            // TermID is switched for the write so that SetFareFileCost fills the given term,
            // restored, and the stored value is then read back from that term.
            string s = TermID; TermID = vTermID ?? ""; SetFareFileCost(sFareID, sLabel, dValue, true); TermID = s;
            return GetTermFareValue(sFareID, sLabel, vTermID);
        }
        public void GetDeData(ref string sFn, ref int iGroup, ref double dLabour, ref double dMaterial, ref double dMachine, ref string sMark)
        {
            // Only the two codes and the group are set; because the parameters are ref, the three
            // amounts keep whatever the caller passed in.
            sFn = FactDeptCode; iGroup = BondType; sMark = DeMark;
        }

        // ---- formulas (per stage term) and stage terms ----
        public Dictionary<string, List<cFormula>> Formulas = new Dictionary<string, List<cFormula>>();
        public List<cFormula> ᜌ(string vTermID, bool bCreate)
        {
            string k = vTermID ?? "";
            // Null means the base term ""; without bCreate, a missing list gives null.
            if (!Formulas.TryGetValue(k, out List<cFormula> l) && bCreate) Formulas[k] = l = new List<cFormula>();
            return l;
        }
        public void AddFormula(cFormula vFormula, string vTermID) { if (vFormula != null) ᜌ(vTermID, true).Add(vFormula); }
        public void ᜊ(cFormula vFormula, string vTermID) => AddFormula(vFormula, vTermID);
        /// <summary>
        /// A null term clears every list and then stores vList under "". A named term replaces only
        /// its own list, and a null list leaves it removed.
        /// </summary>
        public void ResetFormulas(string vTermID, List<cFormula> vList) { if (vTermID == null) Formulas.Clear(); else Formulas.Remove(vTermID); if (vList != null) Formulas[vTermID ?? ""] = vList; }
        /// <summary>
        /// Null asks whether any term holds a formula; otherwise only the given term is checked.
        /// </summary>
        public bool __n9d088a6996e792cf3545a42f(string vTermID) => vTermID == null ? Formulas.Values.Any(l => l.Count > 0) : (ᜌ(vTermID, false)?.Count ?? 0) > 0;
        public bool IsFormula() => __n9d088a6996e792cf3545a42f(null);
        public Dictionary<string, cBudgetTerm> BudgetProceAll;
        public cBudgetTerm GetBudgetTerm(string vTermID, bool bCreate)
        {
            string k = vTermID ?? "";
            // Without bCreate, a node with no terms yet gives null instead of an empty dictionary.
            if (BudgetProceAll == null) { if (!bCreate) return null; BudgetProceAll = new Dictionary<string, cBudgetTerm>(); }
            // A new term is keyed and labelled with the same ID, null becoming "", and points back
            // to this node through Owner.
            if (!BudgetProceAll.TryGetValue(k, out cBudgetTerm t) && bCreate) BudgetProceAll[k] = t = new cBudgetTerm { TermID = k, Owner = this };
            return t;
        }
        public cBudgetTerm GetBudget(string vTermID, bool bCreate) => GetBudgetTerm(vTermID, bCreate);
        /// <summary>
        /// The given term replaces any stored one under that key; its own TermID and Owner are left
        /// as they are.
        /// </summary>
        public void AddBudgetTerm(string vTermID, cBudgetTerm vTerm) { if (vTerm == null) return; GetBudgetTerm(vTermID, true); BudgetProceAll[vTermID ?? ""] = vTerm; }
        /// <summary>
        /// The argument is not used; true only when the node holds more than one term, such as the
        /// base plus a stage.
        /// </summary>
        public bool BudgetProceAllAmount(bool b) => BudgetProceAll != null && BudgetProceAll.Count > 1;

        /// <summary>Deep copy of this node's stage terms (with their fee values) and formulas onto a copy.</summary>
        protected void CopyTermsTo(cBudget c)
        {
            // Each term and each fee value is rebuilt, so changes on the copy do not reach this
            // node. Only the listed fields are copied; Owner is not set, and a term without fee
            // values keeps null.
            c.BudgetProceAll = BudgetProceAll?.ToDictionary(p => p.Key, p => new cBudgetTerm { TermID = p.Value.TermID, Amount = p.Value.Amount, Price = p.Value.Price, TotalFare = p.Value.TotalFare, ApplyNum = p.Value.ApplyNum, ApplyFare = p.Value.ApplyFare, fValues = p.Value.fValues?.ToDictionary(f => f.Key, f => new cFareValue { FareID = f.Value.FareID, gLable = f.Value.gLable, FareValue = f.Value.FareValue }) });
            // The lists are new, but the cFormula objects in them are shared with this node.
            c.Formulas = Formulas.ToDictionary(p => p.Key, p => p.Value.ToList());
        }
    }
}
