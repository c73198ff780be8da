/*
 * Holds a dictionary entry's code, name, values and field data, and may hold sub-entries keyed by
 * string in pfDictionary. fSortID and fDictionaries are aliases for pfCode and pfDictionary, and
 * the get methods only read the fields.
 */
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>An entry of a fee table's parameter dictionary (PfDictionary) with its sub-entries, or a chosen setting.</summary>
    [System.Serializable]
    public class cFDictionary
    {
        public string pfCode = "";
        public string pfName = "";
        public string pjv = "";
        public int dValue = 0;
        public string FareStype = "";
        public int OrderLevel = 0;
        public bool gIsErronous = false;
        public int field = 0;
        public string fField = "";
        /// <summary>
        /// Null until sub-entries are assigned, and since each sub-entry has its own pfDictionary,
        /// entries can nest to any depth.
        /// </summary>
        public Dictionary<string, cFDictionary> pfDictionary = null;

        /// <summary>
        /// fSortID writes pfCode, so the code and the sort ID can never differ.
        /// </summary>
        public string fSortID { get { return pfCode; } set { pfCode = value; } }
        public Dictionary<string, cFDictionary> fDictionaries { get { return pfDictionary; } set { pfDictionary = value; } }
        public string GetCode() => pfCode;
        public string GetName() => pfName;
        public string GetPjv() => pjv;
        public int GetValue() => dValue;
        public string GetFareStype() => FareStype;
        public int GetField() => field;
        public Dictionary<string, cFDictionary> GetDictionary() => pfDictionary;
    }
}
