/*
 * Holds one fee programme as public fields, with plain getters and setters around them.
 * CreateCondition turns the gCondition text into the Conditions list of cProCondition entries,
 * replacing any earlier list. FVals holds parsed expression parts given from outside through
 * SetFVals, and ᜃ reports when gExpres has text but no parts yet.
 */
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>A fee programme of a fee item (FarePro): the expression and modulus that apply when its condition holds.</summary>
    [System.Serializable]
    public class cFarePro
    {
        /// <summary>
        /// Tried in this order for each part, so a two-character symbol wins over its one-character
        /// prefix: "a&gt;=1" splits at "&gt;=", not at "&gt;" or "=". The first listed symbol found
        /// is used, not the leftmost one, so in "x=a&lt;&gt;b" the "&lt;&gt;" is taken.
        /// </summary>
        private static readonly string[] Symbols = { "<>", ">=", "<=", "=", ">", "<", ":" };
        public string gProName = "";
        public string gItemCName = "";
        public string gExpres = "";
        public double gModulus = 100;
        public string Rules = "";
        public string gMeasurements = "";
        public string gCondition = "";
        public string PinYin = "";
        public string MBound = "";
        public int OrderLevel = 0;
        public bool gIsErronous = false;
        public string ProModulCode = "";
        public string ProModul = "";
        public int ProClass = 0;
        public List<cProCondition> Conditions = null;
        public List<FormatExpre> FVals = null;

        /// <summary>The level of the module code: its length in code widths.</summary>
        public int ToProClass(int codeWidth) => codeWidth > 0 && ProModulCode != null ? (ProModulCode.Length + codeWidth - 1) / codeWidth : 0;

        /// <summary>Splits gCondition ("yg=3,4;jzmj>=100") into conditions.</summary>
        public void CreateCondition()
        {
            Conditions = new List<cProCondition>();
            // Both ";" and "&" separate parts. A null gCondition gives an empty list rather than
            // null, and empty parts add nothing.
            foreach (string sPart in (gCondition ?? "").Split(';', '&'))
            {
                foreach (string sym in Symbols)
                {
                    int i = sPart.IndexOf(sym);
                    // A symbol at position 0, or one not found, moves on to the next symbol, so a
                    // part with no name before its symbol ("=3") or with no symbol is dropped.
                    // Example: "yg=3,4" gives name "yg", symbol "=" and values "3,4", each
                    // trimmed.
                    if (i > 0)
                    {
                        Conditions.Add(new cProCondition { uDictionary = sPart.Substring(0, i).Trim(), uSymbol = sym, uValue = sPart.Substring(i + sym.Length).Trim() });
                        break;
                    }
                }
            }
        }

        public string GetProName() => gProName;
        public string GetItemCName() => gItemCName;
        public string GetExpres() => gExpres;
        public void SetExpres(string value) { gExpres = value; }
        public string GetRules() => Rules;
        public string GetCondition() => gCondition;
        public string GetMBound() => MBound;
        public double GetModulus() => gModulus;
        public string GetMeasurements() => gMeasurements;
        public string GetPinYin() => PinYin;
        public string GetProModul() => ProModul;
        /// <summary>
        /// True when gExpres has text but FVals is null or empty.
        /// </summary>
        public bool ᜃ() => !string.IsNullOrEmpty(gExpres) && (FVals == null || FVals.Count == 0);
        public void SetFVals(List<FormatExpre> value) { FVals = value; }
    }
}
