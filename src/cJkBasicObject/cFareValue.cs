/*
 * Holds one fee value per node and fee item as public fields, with property and method aliases
 * over them; it has no logic of its own.
 */
namespace cJkBasicObject
{
    /// <summary>A fee value of a node: fee-item code, sort label ("a", "c"), computed value and user input.</summary>
    [System.Serializable]
    public class cFareValue
    {
        public string FareID = "";
        public string gLable = "";
        public double FareValue = 0;
        public double YSValue = 0;
        public bool IsDele = false;
        public string ItemID = "";
        public double Amount = 0;
        public double SumFare = 0;

        /// <summary>
        /// fFareSortID is FareID under another name, and ShareMark is gLable.
        /// </summary>
        public string fFareSortID { get { return FareID; } set { FareID = value; } }
        public string ShareMark { get { return gLable; } set { gLable = value; } }
        /// <summary>
        /// Value and fValue both read and write FareValue, as SetFareValue does.
        /// </summary>
        public double Value { get { return FareValue; } set { FareValue = value; } }
        public double fValue { get { return FareValue; } set { FareValue = value; } }
        public double GetYSValue() => FareValue;
        public double GetYS() => YSValue;
        public string GetFareID() => FareID;
        public void SetFareValue(double value) { FareValue = value; }
        public string GetLable() => gLable;
        public void SetLable(string value) { gLable = value; }
        public bool GetIsDele() => IsDele;
    }
}
