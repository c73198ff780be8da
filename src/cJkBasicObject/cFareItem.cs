/*
 * Holds a fee item's codes, expression, modulus, flags, programmes, per-node expressions and child
 * items, and most fields are reachable again under alias properties and get methods that share the
 * same storage. A calculation keeps its running state in private fields: the value, whether it is
 * computed and whether it failed. ᜁ copies every field of this item onto a node item and resets
 * that item's child-expression tally. ᜃ then builds up that tally as child nodes are compared, and
 * ᜀ(int) can set or clear it. EvalBound turns a bound expression into a rounded modulus and is
 * shared with cFareExpre.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace cJkBasicObject
{
    /// <summary>A fee item of a fee table (Data_FareRecord): codes, name, expression, modulus, flags, programmes, node expressions and its value in a calculation.</summary>
    [System.Serializable]
    public class cFareItem
    {
        public string ItemCode = "";
        public string ItemName = "";
        public string ItemShowName = "";
        public string gItemCName = "";
        public string gFomul = "";
        /// <summary>
        /// Defaults to 100, and FareRate, GetJvalXS, m_Modulus, Coefficient and GetRate all return
        /// it.
        /// </summary>
        public double gModulus = 100;
        public string PinYin = "";
        public string Rules = "";
        public string Remark = "";
        public string PSymbols = "";
        public string MBound = "";
        /// <summary>
        /// Starts as null rather than "", so callers of GetSummaryCode and GetParentCode can
        /// receive null.
        /// </summary>
        public string gParent = null;
        public string RawItemOutput = "";
        public string gHZItemOutput = "";
        public string GUID = "";
        public int ItemKind = 0;
        public int ItemType = 0;
        public int OrderLevel = 0;
        public int ShowLevel = 1;
        public int FareCalID = 0;
        public bool IsTol = false;
        public bool IsBill = false;
        public bool IsProj = false;
        public bool IsPrint = false;
        public bool IsVisible = true;
        public bool m_Manual = false;
        public bool IsExpre = false;
        public bool gIsErronous = false;
        public bool p_Disable = false;
        public cFareItem OtherFare = null;
        public List<cFarePro> gProList = null;
        public Dictionary<string, cFareExpre> FareExpres = null;
        public Dictionary<string, cFareItem> Childs = null;
        /// <summary>
        /// Cached formatted expression, which is cleared whenever the expression is replaced so
        /// that NeedFormat turns true.
        /// </summary>
        private List<FormatExpre> m_FVals = null;
        private string m_Sort = "";
        /// <summary>
        /// Null until SetLinkCode runs, and GetLinkCode returns it unchanged.
        /// </summary>
        private string m_LinkCode = null;
        private string m_Mark = "";
        private bool m_Found = false;
        private bool m_JS = false;
        private bool m_Failed = false;
        private double m_Value = 0;
        private int m_SonCount = 0;
        /// <summary>
        /// Distinct child keys in the form "expression|modulus", with m_SonCount kept equal to the
        /// list's size by ᜃ.
        /// </summary>
        private List<string> m_SonExpres = null;

        // codes and names
        public string gPartID { get { return ItemCode; } set { ItemCode = value; } }
        /// <summary>
        /// gPartID, gItemID, FareID and fSortID all write ItemCode, so setting one changes what
        /// each of the others and the get methods below return.
        /// </summary>
        public string gItemID { get { return ItemCode; } set { ItemCode = value; } }
        public string FareID { get { return ItemCode; } set { ItemCode = value; } }
        public string fSortID { get { return ItemCode; } set { ItemCode = value; } }
        public string FType => ItemCode;
        public string GetCode() => ItemCode;
        public string GetItemID() => ItemCode;
        public string GetFareId() => ItemCode;
        public string get_sCode() => ItemCode;
        /// <summary>
        /// GetPJOID reads ItemName, the same field that Sort's default first letter is taken from.
        /// </summary>
        public string GetPJOID() => ItemName;
        public string GetFareCode() => PinYin;
        public void SetFareCode(string value) { PinYin = value; }
        public string GetSeqNo() => ItemShowName;
        public string FName => gItemCName;
        public string GetName() => gItemCName;
        public string GetDescript() => gItemCName;
        public void SetFareName(string value) { gItemCName = value; }
        /// <summary>
        /// Variablename, FeiYongType and GetExpCode read PinYin, and both SetFareCode and
        /// SetFareDynamicCaption overwrite it.
        /// </summary>
        public string Variablename => PinYin;
        public string FeiYongType => PinYin;
        public string GetExpCode() => PinYin;
        public void SetFareDynamicCaption(string value) { PinYin = value; }
        /// <summary>
        /// Both return gParent, which can be null.
        /// </summary>
        public string GetSummaryCode() => gParent;
        public string GetParentCode() => gParent;
        public string GetRemark() => Remark;
        public string GetExplain() => Remark;
        public string m_CalculateRule => Rules;
        public string GetRules() => Rules;
        public void SetRules(string value) { Rules = value; }
        public string GetPSymbols() => PSymbols;

        // sort of the item: "a" bill items, "c" project items; by default the first letter of FCode
        public string Sort { get { return string.IsNullOrEmpty(m_Sort) && !string.IsNullOrEmpty(ItemName) ? ItemName.Substring(0, 1) : m_Sort; } set { m_Sort = value; } }
        /// <summary>
        /// VariableValue stores through Sort into m_Sort. With m_Sort empty, ItemName "c101" reads
        /// back as "c", and an empty ItemName reads back as "".
        /// </summary>
        public string VariableValue { get { return Sort; } set { Sort = value; } }
        public string Levels => Sort;
        public string fFieldName => Sort;
        public string GetBudgetTermCode() => Sort;

        // order, level and kind
        public int GetSortNo() => OrderLevel;
        public int GetPaiXu() => OrderLevel;
        public int GetSeqNumber() => OrderLevel;
        public int Graded { get { return ShowLevel; } set { ShowLevel = value; } }
        public int GetShowLevel() => ShowLevel;
        public int GetItemType() => ItemKind;
        // The fee-factor kind (EnumFacItemParm) that GetCalculateItemType reads, kept apart from the fee class (itemType).
        public int FacID { get; set; }
        /// <summary>
        /// Class is ItemKind, the same field as GetItemType, while FeeKind is the other field,
        /// ItemType.
        /// </summary>
        public int Class => ItemKind;
        public int FeeKind => ItemType;

        // flags
        public bool Participate => IsTol;
        public bool GetJSZDQ() => IsTol;
        public bool GetIsBill() => IsBill;
        /// <summary>
        /// ISJS reads IsBill and not the calculation flag, and IsJS() (differing only in case)
        /// reads m_JS.
        /// </summary>
        public bool ISJS() => IsBill;
        public bool IsHandWrite() => IsProj;
        public bool IsManual() => m_Manual;
        /// <summary>
        /// IsDelete() reads p_Disable, the flag GetCalculateItem uses to skip child items.
        /// </summary>
        public bool IsDelete() => p_Disable;

        // expression and modulus (a node item built by GetPjoFareExpress carries those of its node)
        public string OutputValue => gFomul;
        public string GetAssignedJVal() => gFomul;
        public string GetCheckExpre() => gFomul;
        public string Express => gFomul;
        public string m_EntryExpression => gFomul;
        /// <summary>
        /// Replacing the expression clears m_FVals so the new text gets formatted again, and
        /// SetExpressions takes the same path.
        /// </summary>
        public void __n01485efd6a05ab365aec7ee8(string value) { gFomul = value; m_FVals = null; }
        public void SetExpressions(string value) { __n01485efd6a05ab365aec7ee8(value); }
        public double FareRate => gModulus;
        public double GetJvalXS() => gModulus;
        public double m_Modulus => gModulus;
        public double Coefficient => gModulus;
        public double GetRate() => gModulus;
        public void SetModulus(double value) { gModulus = value; }
        public List<FormatExpre> GetFVals() => m_FVals;
        public void SetFVals(List<FormatExpre> value) { m_FVals = value; }
        /// <summary>
        /// An empty expression never needs formatting, and otherwise formatting is needed until
        /// m_FVals holds at least one value.
        /// </summary>
        public bool NeedFormat() => !string.IsNullOrEmpty(gFomul) && (m_FVals == null || m_FVals.Count == 0);
        public bool ᜉ() => NeedFormat();

        // programmes, node expressions and child items
        public List<cFarePro> cfPros => gProList;
        /// <summary>
        /// These return the stored collections themselves, so changes made through them change this
        /// item, and each may be null.
        /// </summary>
        public List<cFarePro> GetProList() => gProList;
        public Dictionary<string, cFareExpre> pFareExpres => FareExpres;
        public Dictionary<string, cFareExpre> m_Expres => FareExpres;
        public Dictionary<string, cFareExpre> ExpreList => FareExpres;
        public Dictionary<string, cFareExpre> GetFareExpres() => FareExpres;
        public Dictionary<string, cFareItem> cfChilds => Childs;
        public Dictionary<string, cFareItem> GetAssignedFVal() => Childs;
        public Dictionary<string, cFareItem> GetFareItems() => Childs;

        /// <summary>The expression stored for a node, if any.</summary>
        public cFareExpre ᜄ(string sPartID) => FareExpres?.Values.FirstOrDefault(e => e != null && string.Compare(e.PartID, sPartID, true) == 0);

        /// <summary>Whether a programme condition of the item names the dictionary code.</summary>
        public bool ᜍ(string sDictionary) => gProList != null && gProList.Any(p => p != null && (p.gCondition ?? "").IndexOf(sDictionary, StringComparison.OrdinalIgnoreCase) >= 0);

        // state of a calculation
        public bool IsJS() => m_JS;
        /// <summary>
        /// m_JS, m_Failed and m_Value hold one calculation's state, and GetItemValue/GetFareValue
        /// with their setters share m_Value.
        /// </summary>
        public void SetJS(bool value) { m_JS = value; }
        public void SetFailed(bool value) { m_Failed = value; }
        public bool GetFailed() => m_Failed;
        public double GetItemValue() => m_Value;
        public void SetItemValue(double value) { m_Value = value; }
        public double GetFareValue() => m_Value;
        public void SetFareValue(double value) { m_Value = value; }

        /// <summary>Whether an item without expression takes its value from its child items.</summary>
        public bool GetCalculateItem(string sSort) => Childs != null && Childs.Values.Any(c => c != null && !c.p_Disable && (string.IsNullOrEmpty(sSort) || c.Sort == sSort || c.Sort == ""));

        /// <summary>Fills an empty display code from the fee code.</summary>
        public void ItemEclectic()
        {
            // Only an empty display code is filled, and one already set is left alone.
            if (string.IsNullOrEmpty(ItemShowName))
            {
                ItemShowName = ItemName;
            }
        }

        // the node item built from this table item
        public string GetLinkCode() => m_LinkCode;
        /// <summary>
        /// Reads and writes the private m_LinkCode, m_Mark and m_Found, which ᜁ also carries over
        /// to the node item.
        /// </summary>
        public void SetLinkCode(string value) { m_LinkCode = value; }
        public void SetMark(string value) { m_Mark = value; }
        public void SetFound(bool value) { m_Found = value; }
        public bool GetFound() => m_Found;

        /// <summary>Copies this table item into a node item.</summary>
        public void ᜁ(cFareItem pItem)
        {
            // Every instance field is copied, private ones included, so calculation state, m_FVals
            // and FacID's stored value go along too. Childs, FareExpres, gProList and OtherFare
            // are copied as references and stay shared with this item.
            foreach (FieldInfo f in typeof(cFareItem).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                f.SetValue(pItem, f.GetValue(this));
            }
            // The copied tally belongs to this item, so it is cleared here and the node item
            // starts counting its own children from zero.
            pItem.m_SonExpres = null;
            pItem.m_SonCount = 0;
        }

        /// <summary>Counts a child node's expression when it differs from this one and from those counted.</summary>
        public void ᜃ(cFareItem son)
        {
            // For example, this item "A+B|100" and a son "A|100" add "A|100" and the count becomes
            // 1, a second "A|100" leaves it at 1, and a son "A+B|100" returns below without any
            // change.
            string sKey = son.gFomul + "|" + son.gModulus.ToString(CultureInfo.InvariantCulture);
            // A child with the same expression and modulus as this item is not counted as
            // different.
            if (sKey == gFomul + "|" + gModulus.ToString(CultureInfo.InvariantCulture))
            {
                return;
            }
            if (m_SonExpres == null)
            {
                m_SonExpres = new List<string>();
            }
            if (!m_SonExpres.Contains(sKey))
            {
                m_SonExpres.Add(sKey);
            }
            // The count is set from the list every time, which overwrites any value set earlier
            // through ᜀ(int).
            m_SonCount = m_SonExpres.Count;
        }

        public int GetSonCount() => m_SonCount;

        /// <summary>
        /// Sets the tally directly. Only zero also drops the key list, so a nonzero value is
        /// replaced at the next ᜃ call by the size of the kept list.
        /// </summary>
        public void ᜀ(int value)
        {
            m_SonCount = value;
            if (value == 0)
            {
                m_SonExpres = null;
            }
        }

        /// <summary>Evaluates the bound expression (MBound when empty) to a modulus rounded to the given digits; 0 when it cannot.</summary>
        public double ᜀ(int digits, string sBound) => EvalBound(string.IsNullOrEmpty(sBound) ? MBound : sBound, digits);

        /// <summary>
        /// Shared by both ᜀ overloads, and the cFareExpre overload passes its text without any
        /// MBound fallback.
        /// </summary>
        internal static double EvalBound(string sBound, int digits)
        {
            double value;
            if (string.IsNullOrEmpty(sBound))
            {
                return 0;
            }
            // The evaluator hands back text that still has to be parsed as a number.
            string sResult = cJKTools.Evaluator.CalculateEval(sBound);
            // The text is parsed with the invariant culture, so a result such as "1,5" fails to
            // parse and gives 0, as does a null result.
            if (sResult == null || !double.TryParse(sResult, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return 0;
            }
            // Digits are clamped to 0 to 15, the range Math.Round accepts, so 20 becomes 15 and -1
            // becomes 0. Halves round away from zero, so 2.5 at 0 digits gives 3 and -2.5 gives
            // -3.
            return Math.Round(value, Math.Max(0, Math.Min(15, digits)), MidpointRounding.AwayFromZero);
        }
    }
}
