/*
 * Holds the expression and modulus one fee item takes for a part and term, along with print, tax
 * and state fields. Most members are aliases or get/set pairs over PartID, ItemID, TermID,
 * ExpressStr and Modulus, so a write through any alias changes the shared field. Setting a new
 * expression drops the formatted values in FVals, and ᜂ then reports that formatting is needed
 * again. ᜀ hands its bound expression straight to cFareItem.EvalBound, and unlike the cFareItem
 * overload it has no fallback to a stored bound.
 */
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>The expression and modulus a fee item takes on one node and stage (Data_FareExpres), or a resource tax rate.</summary>
    [System.Serializable]
    public class cFareExpre
    {
        public string PartID = "";
        public string ItemID = "";
        public string TermID = "";
        public string ExpressStr = "";
        /// <summary>
        /// Defaults to 100, the same default that cFareItem.gModulus uses.
        /// </summary>
        public double Modulus = 100;
        public string gPrintText = "";
        public string PntRule = "";
        public string gFareType = "";
        public bool IsDelete = false;
        public bool IsOnlyDown = false;
        public bool IsEdit = false;
        public int fiSerialID = 0;
        public string TaxKind = "";
        public double TaxPer = 0;
        public int ComType = 0;
        public string Explain = "";
        public string Macro = "";
        public bool Used = false;
        /// <summary>
        /// Formatted values of ExpressStr, which stay null until SetFVals and are set back to null
        /// whenever the expression is replaced.
        /// </summary>
        public List<FormatExpre> FVals = null;

        /// <summary>
        /// Key built from part and term. For example, PartID "P1" with TermID "" gives "P1", and
        /// with TermID "2" it gives "P1#2".
        /// </summary>
        public string Code => string.IsNullOrEmpty(TermID) ? PartID : PartID + "#" + TermID;
        /// <summary>
        /// fPartID, SignID, Task, p_bCode and the PartID get/set methods all share PartID.
        /// </summary>
        public string fPartID { get { return PartID; } set { PartID = value; } }
        public string SignID { get { return PartID; } set { PartID = value; } }
        public string Task { get { return PartID; } set { PartID = value; } }
        public string p_bCode { get { return PartID; } set { PartID = value; } }
        /// <summary>
        /// FaID, fSortID and FareID are all ItemID.
        /// </summary>
        public string FaID { get { return ItemID; } set { ItemID = value; } }
        public string fSortID { get { return ItemID; } set { ItemID = value; } }
        public string FareID { get { return ItemID; } set { ItemID = value; } }
        /// <summary>
        /// vOrder and ForMarkObj both write TermID, so setting either one changes Code.
        /// </summary>
        public string vOrder { get { return TermID; } set { TermID = value; } }
        public string ForMarkObj { get { return TermID; } set { TermID = value; } }
        public double m_Modulus { get { return Modulus; } set { Modulus = value; } }
        public bool Deleted { get { return IsDelete; } set { IsDelete = value; } }

        /// <summary>
        /// Both copy methods make shallow copies, so the copy shares the FVals list with this
        /// object.
        /// </summary>
        public cFareExpre GetClass() => (cFareExpre)MemberwiseClone();
        public cFareExpre copy_cFareExpre() => (cFareExpre)MemberwiseClone();
        /// <summary>
        /// Clearing FVals keeps formatted values from going stale when the expression changes, and
        /// it makes ᜂ true again.
        /// </summary>
        public void SetDescription(string value) { ExpressStr = value; FVals = null; }
        public void SetRuleData(string value) { PntRule = value; }

        public string GetPartID() => PartID;
        public void SetPartID(string value) { PartID = value; }
        public string GetItemID() => ItemID;
        public void SetItemID(string value) { ItemID = value; }
        public string GetExpressStr() => ExpressStr;
        /// <summary>
        /// Same path as SetDescription, so it also clears FVals.
        /// </summary>
        public void ᜅ(string value) { SetDescription(value); }
        public double GetModulus() => Modulus;
        public void SetModulus(double value) { Modulus = value; }
        public string GetTermID() => TermID;
        public void SetTermID(string value) { TermID = value; }
        public string GetPrintText() => gPrintText;
        public void SetPrintText(string value) { gPrintText = value; }
        public string GetPntRule() => PntRule;
        public string GetFareType() => gFareType;
        public bool GetIsDelete() => IsDelete;
        public void SetIsDelete(bool value) { IsDelete = value; }
        public List<FormatExpre> GetFVals() => FVals;
        public void SetFVals(List<FormatExpre> value) { FVals = value; }
        /// <summary>
        /// True only when there is an expression and it has no formatted values yet, and an empty
        /// expression gives false.
        /// </summary>
        public bool ᜂ() => !string.IsNullOrEmpty(ExpressStr) && (FVals == null || FVals.Count == 0);

        /// <summary>Evaluates a bound expression (or nothing when empty) to a modulus rounded to the given digits; 0 when it cannot.</summary>
        public double ᜀ(int digits, string sBound) => cFareItem.EvalBound(sBound, digits);
    }
}
