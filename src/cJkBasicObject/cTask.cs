/*
 * Models a quota item of a unit project: one list of resource rows reached under many alias names,
 * plus fee, factor, identity, text and state fields, most of them thin wrappers over this class's
 * or the base's fields. AddReTask is the single path that puts rows in. It numbers them from the
 * ResIndex counter, links them to a parent row through mReParentReId and the parent's mReTasks,
 * and sets HasRes and IsModified. Lookups match a row by ReID or, case-insensitively, by ref_ID.
 * copy_cTask gives the copy its own row list and points child links at the copied rows. ClearGF
 * zeroes the fees before they are summed again, and ᜊ reads them back by fee code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cJkBasicObject
{
    /// <summary>A quota item (Task_Engine row) of a unit project, with its resource rows (Task_Resource).</summary>
    [System.Serializable]
    public class cTask : cBudget
    {
        // ---- resource rows: one list; the other names are aliases ----
        public List<cReTask> fResources;
        /// <summary>
        /// Every alias property reads and writes the one fResources field. Assigning a list through
        /// any name replaces it for all of them, and the list itself is stored, not copied.
        /// </summary>
        public List<cReTask> g_Res { get => fResources; set => fResources = value; }
        public List<cReTask> mReTasks { get => fResources; set => fResources = value; }
        public List<cReTask> ReTasks { get => fResources; set => fResources = value; }
        public List<cReTask> Items { get => fResources; set => fResources = value; }
        public List<cReTask> m_Resources { get => fResources; set => fResources = value; }
        public List<cReTask> resources { get => fResources; set => fResources = value; }
        public List<cReTask> ReTaskUID { get => fResources; set => fResources = value; }
        public List<cReTask> RtModulus { get => fResources; set => fResources = value; }
        /// <summary>
        /// These methods return the live list, which stays null until AddReTask or a setter creates
        /// it. Callers must check for null or use Count.
        /// </summary>
        public List<cReTask> Res() => fResources;
        public List<cReTask> GetReTask() => fResources;
        public List<cReTask> GetResInfo() => fResources;
        public List<cReTask> GetUsageItem() => fResources;
        public void SetReTask(List<cReTask> v) => fResources = v;
        /// <summary>
        /// A null list counts as 0 rows, so Count and GetCount never throw.
        /// </summary>
        public int Count => fResources?.Count ?? 0;
        public int GetCount() => Count;
        // Set when rows were given to the item; the save writes Task_Resource only then.
        public bool HasRes;
        public bool GetHasRes() => HasRes;
        public void SetHasRes(bool v) => HasRes = v;
        // Counter that numbers new rows.
        public int ResIndex;
        public int get_iResIndex() => ResIndex;
        public void set_iResIndex(int v) => ResIndex = v;

        /// <summary>Adds a row, under a parent row or at the top; a row without ID gets the next number.</summary>
        public void AddReTask(cReTask vRow, cReTask vParent, bool bNew)
        {
            // A null row is ignored and no list is created for it.
            if (vRow == null) return;
            if (fResources == null) fResources = new List<cReTask>();
            // A numeric ReID above the counter raises the counter, so later generated IDs pass it.
            // The loop that follows then gives a new number to an empty ID or to one another row
            // already uses. For example, with rows "1" and "2" and ResIndex 2, a row "10" lifts
            // ResIndex to 10 and keeps its ID. A new row "2" gets "3", because 2 is not above the
            // counter and "2" is taken. The loop repeats because lists set directly may hold
            // numbers the counter never saw.
            if (int.TryParse(vRow.ReID, out int n) && n > ResIndex) ResIndex = n;
            while (string.IsNullOrEmpty(vRow.ReID) || fResources.Exists(r => r != null && r != vRow && r.ReID == vRow.ReID)) vRow.ReID = (++ResIndex).ToString();
            // The parent only gains a child link here. The parent row is not added to fResources,
            // so it must already be there or be added on its own.
            if (vParent != null)
            {
                vRow.mReParentReId = vParent.ReID;
                // The parent's child list is created on first use, and Contains keeps the same row
                // from being linked twice.
                if (vParent.mReTasks == null) vParent.mReTasks = new List<cReTask>();
                if (!vParent.mReTasks.Contains(vRow)) vParent.mReTasks.Add(vRow);
            }
            // Re-adding a row already in the list only refreshes its ID, parent link and flags. It
            // never makes a second entry.
            if (!fResources.Contains(vRow)) fResources.Add(vRow);
            // Both flags are set on every accepted call, even when the row was already present.
            // The save writes Task_Resource rows only when HasRes is set.
            HasRes = true;
            IsModified = true;
        }
        public void Add3QdResources(cReTask vRow, cReTask vParent, bool bNew) => AddReTask(vRow, vParent, bNew);

        /// <summary>The row with this row ID, else the first row of this resource ID.</summary>
        public cReTask GetReTask(string sID)
        {
            // A null list or an empty key gives null rather than a search.
            if (fResources == null || string.IsNullOrEmpty(sID)) return null;
            // A ReID match comes first. Only when no row has that ID is the key compared, ignoring
            // case, with ref_ID, and the first such row in list order is returned. For example,
            // "5" returns the row whose ReID is "5" even if an earlier row's ref_ID is "5".
            return fResources.Find(r => r != null && r.ReID == sID) ?? fResources.Find(r => r != null && string.Compare(r.ref_ID, sID, true) == 0);
        }
        /// <summary>
        /// The resource ID is compared ignoring case, and rows marked IsDele still count here.
        /// GetRtFactNum skips them.
        /// </summary>
        public bool FindeReTask(string sResID) => fResources != null && fResources.Exists(r => r != null && string.Compare(r.ref_ID, sResID, true) == 0);

        /// <summary>Adds a row for a resource and returns it.</summary>
        public cReTask AddResource(cResource vRes, cReTask vParent)
        {
            // A null resource gives no row. The new row starts with an empty ReID, so AddReTask
            // numbers it and adds it to the list and under vParent.
            if (vRes == null) return null;
            cReTask r = new cReTask { mResource = vRes, ref_ID = vRes.LObjectID };
            AddReTask(r, vParent, true);
            return r;
        }

        /// <summary>Drops later rows that repeat a resource under the same parent row.</summary>
        public void ReomveDuplication()
        {
            if (fResources == null) return;
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The key is the parent's ReID and the resource ID joined by "|", compared ignoring
            // case, so the first row keeps its place. A null parent ID joins as "". For example,
            // rows ("", "R1"), ("", "r1") and ("3", "R1") lose only the second row. Null rows and
            // rows without a ref_ID are never removed and never enter the set.
            fResources.RemoveAll(r => r != null && !string.IsNullOrEmpty(r.ref_ID) && !seen.Add(r.mReParentReId + "|" + r.ref_ID));
        }

        /// <summary>The multiplier of the item's quantity for a resource it uses (1; 0 when it has no row of it): the row's content is applied by GetRtFactAmount.</summary>
        public double GetRtFactNum(cResource vRes) => vRes != null && fResources != null && fResources.Exists(r => r != null && !r.IsDele && string.Compare(r.ref_ID, vRes.LObjectID, true) == 0) ? 1 : 0;
        // A quota item's factor on its fees.
        public override double CalculateRate { get; set; } = 1;

        /// <summary>A copy of the item with copies of its resource rows: a new item, without a PartID (as cDept.copy_cDept(false, ...)).</summary>
        public cTask copy_cTask()
        {
            // MemberwiseClone shares every reference field with the original. Only the row list
            // and the child lists below are replaced.
            cTask t = (cTask)MemberwiseClone();
            // With an empty PartID, the copy is taken as a new item rather than the stored one.
            t.m_PartID = "";
            // The copy gets a new list built from each row's ᜈ() result. Null rows stay null.
            if (fResources != null) t.fResources = fResources.Select(r => r?.ᜈ()).ToList();
            foreach (cReTask r in t.fResources ?? new List<cReTask>())
            {
                // Each child link is pointed at the copied row with the same ReID. Only when none
                // exists does it take the child's own ᜈ() result, so the copy's row tree does not
                // refer back to the original's rows.
                if (r?.mReTasks != null) r.mReTasks = r.mReTasks.Select(c => t.fResources.Find(x => x != null && x.ReID == c?.ReID) ?? c?.ᜈ()).ToList();
            }
            CopyTermsTo(t);
            return t;
        }

        // The base's int setters again, so that the double setters below do not take their int calls.
        public new void ᜍ(int v) => base.SetRowState(v);
        public new void __n7e6de8310002e8a3b1672ab1(int v) => base.__n7e6de8310002e8a3b1672ab1(v);
        public new void ᜑ(int v) => base.SetFaraDigital(v);
        public new void __n8e460346e8391531988bbcb9(int v) => base.SetFareState(v);
        public new void __ne22aa5195d3e052c35b9387e(int v) => base.SetCalType(v);

        // ---- unit fees (market, quota base, standard), as CalculateDept costs them ----
        public double LabourFee, MaterialFee, MachineFee, MainMaterialFee, EquipmentFee, ExtraFee1, ExtraFee2, ZCSBFare;
        public double QuotaLabourFee, QuotaMaterialFee, QuotaMachineFee, QuotaUnitFare;
        public double StdLabourFee, StdMaterialFee, StdMachineFee, StdMainMaterialFee, StdEquipmentFee, StdUnitFare;
        public double LabourAmount, BondFare, RecordSize;

        /// <summary>Clears the fees before they are summed again from the rows.</summary>
        public void ClearGF()
        {
            // Clears the market fees and the base's OtherFee and UnitFare. ZCSBFare, BondFare,
            // RecordSize, the KS columns and TotalFare keep their values.
            LabourFee = MaterialFee = MachineFee = MainMaterialFee = EquipmentFee = ExtraFee1 = ExtraFee2 = OtherFee = UnitFare = 0;
            // Clears the quota-base fees and the labour amount.
            QuotaLabourFee = QuotaMaterialFee = QuotaMachineFee = QuotaUnitFare = LabourAmount = 0;
            // Clears the standard fees.
            StdLabourFee = StdMaterialFee = StdMachineFee = StdMainMaterialFee = StdEquipmentFee = StdUnitFare = 0;
        }
        // WkFare, StFare, MaFare, FacilityFare, WJJFare, ConsuFare1/2, ZCSBFare, TotalFare
        public double ukValues { get => LabourFee; set => LabourFee = value; }
        public void SetLabourFee(double v) => LabourFee = v;
        public double stValues { get => MaterialFee; set => MaterialFee = value; }
        public void SetMaterialFee(double v) => MaterialFee = v;
        public double mValues { get => MachineFee; set => MachineFee = value; }
        public void SetMachineFee(double v) => MachineFee = v;
        /// <summary>
        /// Each alias reads and writes the field it wraps. mValues2 is the main-material fee,
        /// mValues3 is ExtraFee1 and uiValues is ExtraFee2.
        /// </summary>
        public double fValues { get => EquipmentFee; set => EquipmentFee = value; }
        public double mValues2 { get => MainMaterialFee; set => MainMaterialFee = value; }
        public double mValues3 { get => ExtraFee1; set => ExtraFee1 = value; }
        public double GetExtraFee1() => ExtraFee1;
        public double uiValues { get => ExtraFee2; set => ExtraFee2 = value; }
        public double GetExtraFee2() => ExtraFee2;
        public void SetExtraFee2(double v) => ExtraFee2 = v;
        public double GetZCSBFare() => ZCSBFare;
        public void SetZCSBFare(double v) => ZCSBFare = v;
        public double GetTotalFare() => TotalFare;
        // DrWkFare, DrStFare, DrmaFare, DrTotalFare
        public double DrWkFare { get => QuotaLabourFee; set => QuotaLabourFee = value; }
        public double DrStFare { get => QuotaMaterialFee; set => QuotaMaterialFee = value; }
        public double DrmaFare { get => QuotaMachineFee; set => QuotaMachineFee = value; }
        public double DrTotalFare { get => QuotaUnitFare; set => QuotaUnitFare = value; }
        // WkNum: labour days
        public double Num1 { get => LabourAmount; set => LabourAmount = value; }
        public double GetLabourAmount() => LabourAmount;
        public double sRgLab => LabourAmount;
        // readers of the exchange files
        public double sRgf => LabourFee;
        public double sClf => MaterialFee;
        public double sJxf => MachineFee;
        public double sAif => EquipmentFee;
        /// <summary>
        /// sQtf and GetOtherFee read the base's OtherFee, which ClearGF also resets.
        /// </summary>
        public double sQtf => OtherFee;
        public double GetRResu() => LabourFee;
        public double GetCResu() => MaterialFee;
        public double GetJResu() => MachineFee;
        public double GetLabourPrice() => LabourFee;
        public double GetMaterialPrice() => MaterialFee;
        public double GetMachinePrice() => MachineFee;
        public double GetMainMaterialPrice() => MainMaterialFee;
        public double GetEquipmentPrice() => EquipmentFee;
        public double GetOtherFee() => OtherFee;
        public double GetLabourBase() => QuotaLabourFee;
        public double GetMaterialBase() => QuotaMaterialFee;
        public double GetMachineBase() => QuotaMachineFee;
        public double GetBasePrice() => QuotaUnitFare;
        /// <summary>
        /// These rate accessors share the market fee fields, so set_dLaborRate changes what sRgf,
        /// GetRResu and GetLabourPrice return.
        /// </summary>
        public double get_dLaborRate() => LabourFee;
        public void set_dLaborRate(double v) => LabourFee = v;
        public double get_dMaterialRate() => MaterialFee;
        public void set_dMaterialRate(double v) => MaterialFee = v;
        public void set_dMachineRate(double v) => MachineFee = v;
        /// <summary>
        /// The payment accessors read and write the quota-base labour and machine fees, not fields
        /// of their own.
        /// </summary>
        public double get_dPayment() => QuotaLabourFee;
        public void set_dPayment(double v) => QuotaLabourFee = v;
        public void set_dMachinePayment(double v) => QuotaMachineFee = v;
        public double dQuotaPrice, dTotalPrice, dProfit, dOtherRate, dZgjPrice;
        public double get_dQuotaPrice() => dQuotaPrice;
        public double get_dTotalPrice() => dTotalPrice;
        public void set_dProfit(double v) => dProfit = v;
        public void set_dOtherRate(double v) => dOtherRate = v;
        public double get_dZgjPrice() => dZgjPrice;
        public void set_dZgjPrice(double v) => dZgjPrice = v;
        /// <summary>
        /// set_dLabor writes OtherFee, not any labour field.
        /// </summary>
        public void set_dLabor(double v) => OtherFee = v;
        /// <summary>
        /// The fee codes are the keys of fFareValue in dictionary order. The result is null when
        /// fFareValue is null.
        /// </summary>
        public List<string> get_sSerCodes() => fFareValue?.Keys.ToList();
        // quota library fees (RationItem)
        public void SetOrderFareR(double v) => QuotaLabourFee = v;
        public void SetOrderFareC(double v) => QuotaMaterialFee = v;
        /// <summary>
        /// SetOrderReMark writes the quota machine fee, SetOrderFareF writes OtherFee,
        /// SetOrderFareJ writes ExtraFee1 and SetFareValue writes the quota unit fare.
        /// </summary>
        public void SetOrderReMark(double v) => QuotaMachineFee = v;
        public void SetOrderFareF(double v) => OtherFee = v;
        public void SetOrderFareJ(double v) => ExtraFee1 = v;
        public void SetFareValue(double v) => QuotaUnitFare = v;
        /// <summary>A fee value of the item, by fee key ("FM_" + resource ID, ...).</summary>
        public double ValueFormat(int iDigit, string sFareID, string sDefault) => GetFareFee(sFareID, "", iDigit);
        // A fee of the item per unit by its code: the standard codes (as CalculateVariable.ConvertFareValue gives them;
        // ZJF the direct fee as CalculateRecord sums it), else the fee value of that ID.
        public string ᜊ(string sFareID, bool bUnit, int iDigit)
        {
            double d;
            // A null code becomes "" and codes are upper-cased, so "rgf" reads LabourFee. ""
            // matches no case and goes to the default.
            switch ((sFareID ?? "").ToUpper())
            {
                case "RGF": d = LabourFee; break;
                case "CLF": d = MaterialFee; break;
                case "JXF": d = MachineFee; break;
                case "ZCF": d = MainMaterialFee; break;
                case "SBF": d = EquipmentFee; break;
                case "QTF": d = OtherFee; break;
                // The direct fee leaves out main material and equipment. For example, labour 10,
                // material 20, machine 5, ExtraFee1 1 and ExtraFee2 0 give 36.
                case "ZJF": d = LabourFee + MaterialFee + MachineFee + ExtraFee1 + ExtraFee2; break;
                case "DJ": d = UnitFare; break;
                // DJ always gives the unit fare. HJ gives the unit fare when bUnit is set and
                // TotalFare otherwise.
                case "HJ": d = bUnit ? UnitFare : TotalFare; break;
                // Any other code is looked up through GetFareFee, with iDigit passed on. It
                // returns directly, so the rounding below does not apply to it.
                default: return GetFareFee(sFareID, "", iDigit).ToString();
            }
            // Digits are clamped to 0 through 15, the range Math.Round accepts, so -1 rounds to
            // whole numbers and 20 to 15 places. Halves round away from zero: 1.25 at one digit
            // gives "1.3".
            return Math.Round(d, Math.Max(0, Math.Min(15, iDigit)), MidpointRounding.AwayFromZero).ToString();
        }

        // ---- "KS" (StFareKS, MaFareKS, WJJFareKS, FacilityFareKS) and tax columns ----
        public double StateFaraKS, MaFareKS, WJJFareKS, FacilityFareKS, ManFareKS;
        public double GetStateFaraKS() => StateFaraKS;
        public void SetStateFaraKS(double v) => StateFaraKS = v;
        public double GetMaFareKS() => MaFareKS;
        public void SetMaFareKS(double v) => MaFareKS = v;
        public double GetWJJFareKS() => WJJFareKS;
        public double GetFacilityFareKS() => FacilityFareKS;
        public void SetFacilityFareKS(double v) => FacilityFareKS = v;
        public double GetManFareKS() => ManFareKS;
        public void SetManFareKS(double v) => ManFareKS = v;
        /// <summary>
        /// The tax fee goes to the base's nTaxFare field.
        /// </summary>
        public void SetTaxFare(double v) => nTaxFare = v;

        // ---- labour, material, machine and general factors (wkModu, stModu, maModu, QtModu) ----
        public double Rmodu = 1, Cmodu = 1, Jmodu = 1, DispModu = 1;
        /// <summary>
        /// The factors start at 1. Each Qt alias shares a field: QtFModu is Rmodu, QtQModu is
        /// Cmodu, QtCModu is Jmodu and QtHModu is DispModu, so a write through one shows in the
        /// other.
        /// </summary>
        public double RModulus { get => Rmodu; set => Rmodu = value; }
        public double QtFModu { get => Rmodu; set => Rmodu = value; }
        public double GetRmodu() => Rmodu;
        public void SetRmodu(double v) => Rmodu = v;
        public double CModulus { get => Cmodu; set => Cmodu = value; }
        public double QtQModu { get => Cmodu; set => Cmodu = value; }
        public double GetCmodu() => Cmodu;
        public void SetCmodu(double v) => Cmodu = v;
        public double JModulus { get => Jmodu; set => Jmodu = value; }
        public double QtCModu { get => Jmodu; set => Jmodu = value; }
        public double GetJmodu() => Jmodu;
        public void SetJmodu(double v) => Jmodu = v;
        public double QtHModu { get => DispModu; set => DispModu = value; }
        public double GetDispModu() => DispModu;
        public void SetDispModu(double v) => DispModu = v;
        public void SetModulus(double v) => Modulus = v;
        /// <summary>
        /// A zero Modulus is read as 1, so 0 gives 1 and 1.2 gives 1.2. Negative values pass
        /// through unchanged.
        /// </summary>
        public double GetQuantityCoefficient() => Modulus == 0 ? 1 : Modulus;
        /// <summary>
        /// dFeeModulus, Factor and TeamFactor also start at 1. SetTransactionUnitK writes Factor.
        /// </summary>
        public double dFeeModulus = 1, Factor = 1, TeamFactor = 1, mMarketingDamagesPer;
        public double GetTeamFactor() => TeamFactor;
        public void SetTransactionUnitK(double v) => Factor = v;

        // ---- identity, codes and texts under the item's own names ----
        public string ItId() => PartID;
        /// <summary>
        /// SetLinkManInfo writes PartID, which ItId and LObjectID read and copy_cTask clears.
        /// </summary>
        public void SetLinkManInfo(string v) => PartID = v;
        public string LObjectID => PartID;
        public string GetID() => ID;
        public string iD => ID;
        /// <summary>
        /// The Set methods store "" for null. The property setters such as mReResID, ReName,
        /// StrUnit and p_Parent store the value as given.
        /// </summary>
        public void SetID(string v) => ID = v ?? "";
        public void SetTaskCode(string v) => Code = v ?? "";
        /// <summary>
        /// SetCodeNorm writes ID, the same field as SetID, not Code.
        /// </summary>
        public void SetCodeNorm(string v) => ID = v ?? "";
        public string mReResID { get => ID; set => ID = value; }
        public string GetRatID() => ShowID;
        public string ResGUID { get => ShowID; set => ShowID = value; }
        public void SetRatID(string v) => ShowID = v ?? "";
        public string GetFullName() => Name;
        public void SetName(string v) => Name = v ?? "";
        public string ResName => Name;
        public string ReName { get => Name; set => Name = value; }
        public void SetUnit(string v) => Unit = v ?? "";
        public string StrUnit { get => Unit; set => Unit = value; }
        public string p_bID => Unit;
        // the item's unit, which the parent bill's unit is compared with
        public string GetAmountExpression() => Unit;
        public void SetSType(int v) => pStype = v;
        public int GetBudgetmould() => pStype;
        /// <summary>
        /// The stored pStype is cast to the ᜊ enum. Values outside 1 to 4 give enum values without
        /// a name.
        /// </summary>
        public ᜊ ច() => (ᜊ)pStype;
        public string GetParentDeptID() => ParentID;
        public string GetParentDptId() => ParentID;
        public string LDeptID => ParentID;
        public string OwnerDeptID => ParentID;
        public string p_Parent { get => ParentID; set => ParentID = value; }
        public cDept GetOwnerDept(int iLevel) => ParentDept;
        public cDept ꆙ() => ParentDept;
        public cDept m_Dept => ParentDept;
        public void SetParentDept(cDept v) => ParentDept = v;
        public cDept Resource() => ParentDept;
        public bool ᛖ() => IsDeleted;
        public void DeleteStateSet(bool v) => IsDeleted = v;
        /// <summary>
        /// True only when no parent division is set.
        /// </summary>
        public bool IsAllDeptNoReg(bool b) => ParentDept == null;
        public bool IsNwes(bool b) => IsNew;
        public bool GetIsNew() => IsNew;
        /// <summary>
        /// The item's sequence number, read by OrderNo and GetOrder and written by set_iXh.
        /// </summary>
        public int vOrder;
        public int OrderNo => vOrder;
        public int GetOrder() => vOrder;
        public void set_iXh(int v) => vOrder = v;
        // Remark5 (fee code), Remark7 (library note), TaskMark, FareOrigin, TBond
        public string GetPjFareSet() => PjFareSet;
        /// <summary>
        /// SetFareSCode writes PjFareSet, the fee code GetPjFareSet reads.
        /// </summary>
        public void SetFareSCode(string v) => PjFareSet = v ?? "";
        public string InfoType = "", fPrintItem = "", ExceptID = "", tExpress = "";
        public string GetInfoType() => InfoType;
        /// <summary>
        /// Unlike GetInfoType, this never returns null, and GetRemarkH relies on that.
        /// </summary>
        public string GetBranchWork() => InfoType ?? "";
        public void SetBranchWork(string v) => InfoType = v;
        /// <summary>The "H=" part of the library note.</summary>
        public string GetRemarkH()
        {
            string s = GetBranchWork();
            // The first "H=" anywhere in the note is found, case-sensitively, and the value runs
            // to the next ";". For example, "A=1;H=2.5;B=3" gives i 4 and j 9, so the substring
            // from 6 of length 3 is "2.5". With no ";" after it, the rest of the note is returned,
            // and with no "H=" the result is "".
            int i = s.IndexOf("H="), j = i < 0 ? -1 : s.IndexOf(";", i);
            return i < 0 ? "" : (j < 0 ? s.Substring(i + 2) : s.Substring(i + 2, j - i - 2));
        }
        public string GetPrintItem() => fPrintItem;
        public string GetExceptID() => ExceptID;
        public void ᜬ(string v) => tExpress = v ?? "";
        public string GetBond() => tExpress;
        /// <summary>
        /// The bond text is split on ";" and each part is cut at its first "*" unless the "*" comes
        /// first. For example, "A*2;B" gives ["A","B"] and "*3" stays whole. An empty text gives
        /// null.
        /// </summary>
        public string[] m_PartIDs => string.IsNullOrEmpty(tExpress) ? null : tExpress.Split(';').Select(s => s.IndexOf('*') > 0 ? s.Substring(0, s.IndexOf('*')) : s).ToArray();
        public void ᜟ(string v) => BondKind = v ?? "";
        // items that link to this one, and the share of a record's amount
        public string LinkList = "";
        public string GetLinkList() => LinkList;
        public void ᜨ(string v) => LinkList = v ?? "";
        /// <summary>
        /// Both the share and the group start at 1.
        /// </summary>
        public double dShare = 1, ItGroup = 1;
        public void SetShare(double v) => dShare = v;
        public double GetShare() => dShare;
        /// <summary>
        /// A share within 0.0001 of 1 gives "S", and any other share gives "S*" and the number. For
        /// example, 0.5 gives "S*0.5" and 1.00005 gives "S".
        /// </summary>
        public string ᜫ() => Math.Abs(dShare - 1) <= 0.0001 ? "S" : "S*" + dShare;
        public double GetitGroup() => ItGroup;
        // AdjustInfo, the library (speciality) code, exchange marks m1..m7
        public string AdjustInfo = "", RationCode = "", M1 = "", M3 = "", M4 = "", M6 = "";
        public string GetAdjustInfo() => AdjustInfo;
        public void __ndaa8f60f065c43639695d66b(string v) => AdjustInfo = v ?? "";
        public string GetRationCode() => RationCode;
        public void SetSysCode(string v) => RationCode = v ?? "";
        public string GetM1() => M1;
        public void ᜌ(string v) => M1 = v ?? "";
        public string GetM3() => M3;
        public void ᜋ(string v) => M3 = v ?? "";
        public string GetM4() => M4;
        public void __n6235e2d6b703075f237d6e78(string v) => M4 = v ?? "";
        public void ᜐ(string v) => M6 = v ?? "";
        /// <summary>
        /// This setter writes InfoType, the note GetRemarkH parses, not an M field.
        /// </summary>
        public void __n01485efd6a05ab365aec7ee8(string v) => InfoType = v ?? "";
        public string GetM6() => M6;
        public void SetFareType(int v) => gFareType = v;
        /// <summary>
        /// BranchID reads and writes the base's AnalyseItemID.
        /// </summary>
        public int BranchID { get => AnalyseItemID; set => AnalyseItemID = value; }
        public int GetAnalyseItemID() => AnalyseItemID;
        public bool Supply;
        public void SetSupply(bool v) => Supply = v;
        public bool GetSupply() => Supply;

        // ---- amount, its expression and digits ----
        public void SetAmount(double v) => Amount = v;
        /// <summary>
        /// The string overload stores only the expression and leaves Amount as it was.
        /// </summary>
        public void SetAmount(string v) => Expressions = v ?? "";
        public void SetExpreAmout(double v) => Amount = v;
        /// <summary>
        /// True whenever an expression text is stored.
        /// </summary>
        public bool __nf49f21b85715087a7275ff65(bool b) => !string.IsNullOrEmpty(Expressions);
        /// <summary>The amount under a stage term ("" is the base).</summary>
        public double GetAmount(string vTermID)
        {
            // Amount is read while TermID holds the requested term, and the previous term is put
            // back after. A null term reads as "", the base.
            string s = TermID;
            TermID = vTermID ?? "";
            double d = Amount;
            TermID = s;
            return d;
        }
        /// <summary>
        /// All these quantity setters write the same Quantity.
        /// </summary>
        public void SetQuantity(double v) => Quantity = v;
        public void SetBaseQuantity(double v) => Quantity = v;
        public void SetWorkQuantity(double v) => Quantity = v;
        public void SetSetQuantity(double v) => Quantity = v;
        public void SetCalculateQuantity(double v) => Quantity = v;
        public string GetValueAmount() => Expressions ?? "";
        /// <summary>
        /// Shows the expression when there is one, otherwise Amount's default number text.
        /// </summary>
        public string GetValueOriginalAmout() => string.IsNullOrEmpty(Expressions) ? Amount.ToString() : Expressions;
        public List<cFormula> GetValueQuota() => ᜌ(TermID, false);
        /// <summary>
        /// A null term falls back to the current TermID.
        /// </summary>
        public List<cFormula> GetFormulaS(string vTermID, bool bCreate) => ᜌ(vTermID ?? TermID, bCreate);
        public void SetFormulaS(string vTermID, List<cFormula> vList) => ResetFormulas(vTermID, vList);
        /// <summary>
        /// Gives 3 for a formula item and 0 otherwise.
        /// </summary>
        public int ValueCalculate() => IsFormula() ? 3 : 0;
        public int GetAmountDigital() => FaraDigital;
        public void SetAmountDigital(int v) => FaraDigital = v;
        public void SetDigital(int v) => FaraDigital = v;
        public int p_DigitalNumber { get => FaraDigital; set => FaraDigital = value; }
        public double p_UseTimes, sTimes;
        public int p_TaskTimes, p_EditType;
        /// <summary>
        /// True when the expression parses as a number in the current culture. A null or empty
        /// expression gives false.
        /// </summary>
        public bool m_ParseStr(bool b) => double.TryParse(Expressions, out double d);
        public void ClearTermChild(string vTermID, bool b)
        {
            // An empty term ID, the base, is never removed. Otherwise that term's entries are
            // dropped from BudgetProceAll, when present, and from Formulas.
            if (string.IsNullOrEmpty(vTermID)) return;
            BudgetProceAll?.Remove(vTermID);
            Formulas.Remove(vTermID);
        }

        // ---- states ----
        public int ItTransValue() => WillSave;
        public void SetValueQuota(int v) => WillSave = v;
        public void SetShiftState(int v) => NMoney9 = v;
        public void SetCalculateState(int v) => CalState = v;
        /// <summary>
        /// Text that is not a whole number, including null, stores -1. For example, "2" stores 2
        /// and "x" stores -1.
        /// </summary>
        public void SetgScheduleCalType(string v) => gScheduleCalType = int.TryParse(v, out int i) ? i : -1;
        public cProceType ProceType;
        public int CalLabel, SaveState, mModify, fContain, mContain, TaskStyle, nAdjust, OpMode, SetUpValue, TaskType, SortLevelIt, Zmodxs;
        public int ParentLib, BillState, EditAmount, UnitNumber;
        public bool AutoRound, IsEdit, IsModified, IsSub, CopyChild, FdWork, ModifyState, ishboq, emptyName, p_IsPrice;
        // To be costed again from its resources (pending 7, as AutoChange marks it).
        public bool bCompute { get => CerState >= 7; set => CerState = value ? Math.Max(CerState, 7) : 0; }
        public bool NeedRelate, ScheduleAmount, ClassGood;
        public string Basisfilename = "", BidType = "", Category = "", CsParent = "", Ordinaria = "", OriginalID = "", TaskIDLsh = "", Mbody = "";
        public string VAuto = "", cost1 = "", sParameter = "", p_BillCode = "", p_BillSign = "", m_ProjID = "", m_Remarks = "", FloorAllSect = "";
        public string FareSType = "", FareSTable = "", StrFareSCode = "", CalcQuantityCode = "", ObjNormCode = "", DeductionGroup = "", UnitText = "";
        public string ClaimText = "", RelateText = "", OptimalPrice = "", ClaimDeal = "";
        public double AdjustFareAmount, ApprovalCost, gbondValue;
        public void SetOpMode(cOpMode v) => OpMode = (int)v;
        /// <summary>
        /// True only when nAdjust is 2.
        /// </summary>
        public bool IsSpecialMode(bool b) => nAdjust == 2;
        public int NeedRelateCal() => NeedRelate ? 1 : 0;
        public void SetNeedRelateCal(bool v) => NeedRelate = v;
        public void SetScheduleAmount(bool v) => ScheduleAmount = v;
        public void SetClassGood(bool v) => ClassGood = v;
        public void SetSetUpValue(int v) => SetUpValue = v;
        public void SetTaskType(int v) => TaskType = v;
        public int ItTaskType() => TaskType;
        public int GetitSortLevel() => SortLevelIt;
        public void SetitSortLevel(int v) => SortLevelIt = v;
        public void SetZmodxs(int v) => Zmodxs = v;
        public void SetBillState(int v) => BillState = v;
        /// <summary>
        /// The bool overload stores 1 or 0 in the int field that GetEditAmount reads.
        /// </summary>
        public void SetEditAmount(bool v) => EditAmount = v ? 1 : 0;
        public void SetEditAmount(int v) => EditAmount = v;
        public int GetEditAmount() => EditAmount;
        public void SetUnitNumber(int v) => UnitNumber = v;
        public void SetParent(int v) => ParentLib = v;
        public void SetgbondValue(double v) => gbondValue = v;
        public void SetApprovalCost(double v) => ApprovalCost = v;
        public void SetAdjustFareAmount(double v) => AdjustFareAmount = v;
        public double GetAdjustFareAmount() => AdjustFareAmount;
        public void SetClaim(string v) => ClaimText = v;
        public void SetRelateCal(string v) => RelateText = v;
        public void SetOptimalPrice(string v) => OptimalPrice = v;
        public void SetClaimDeal(string v) => ClaimDeal = v;
        public string GetFareSTable() => FareSTable;
        public void SetFareSTable(string v) => FareSTable = v;
        public void SetFareSType(string v) => FareSType = v;
        public void SetStrFareSCode(string v) => StrFareSCode = v;
        public string GetCalculateQuantity() => CalcQuantityCode;
        /// <summary>
        /// True when a quantity calculation code is set.
        /// </summary>
        public bool HabeAutoAdjustState(bool b) => !string.IsNullOrEmpty(CalcQuantityCode);
        /// <summary>
        /// Falls back to Unit when no unit text is set. SetExpression writes UnitText.
        /// </summary>
        public string GetUnitTxet() => string.IsNullOrEmpty(UnitText) ? Unit : UnitText;
        public void SetExpression(string v) => UnitText = v;
        public string ObjNorm() => ObjNormCode ?? "";
        public void SetObjNorm(string v) => ObjNormCode = v;
        public string GetDeductionGroup() => DeductionGroup;
    }
}
