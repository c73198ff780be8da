using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace cJkBasicObject
{
    /// <summary>The amounts and fee values of a node in one stage; its fee values are kept as text in ResultFare.</summary>
    [System.Serializable]
    public class cBudgetTerm
    {
        public string TermID = "";
        public double Amount = 0;
        double mPrice;
        // A term without a price of its own (a stage's, UpdateProceAmount sets only its amount) takes its node's unit price.
        public double Price { get => mPrice != 0 || Owner == null ? mPrice : Owner.m_xAmount; set => mPrice = value; }
        public double TotalFare = 0;
        public double ApplyNum = 0;
        public double ApplyFare = 0;
        // The node whose term this is. The fee table's result: on a node's base term it is the node's own unit price, or a division's total.
        public cBudget Owner;
        double mFinal;
        public double F_901_计算
        {
            get => Owner == null || TermID != "" ? mFinal : Owner is cDept && Owner.pStype < 50 ? Owner.TotalFare : Owner.xAmount;
            set { if (Owner == null || TermID != "") mFinal = value; else if (Owner is cDept && Owner.pStype < 50) Owner.TotalFare = value; else Owner.xAmount = value; }
        }
        public double GCReal = 0;
        public Dictionary<string, cFareValue> fValues = null;

        // Without a sum of its own, a term is worth its amount at its price (GetLastResult, RealitySchedule).
        public double SumFare { get { return TotalFare != 0 ? TotalFare : Amount * Price; } set { TotalFare = value; } }
        public double GetAmount() => Amount;
        public double GetPrice() => Price;
        public double GetTotalFare() => TotalFare;
        public double GetApplyNum() => ApplyNum;
        public double GetApplyFare() => ApplyFare;
        public void SetFinalValue(double value) { F_901_计算 = value; }
        public void SetGCReal(double value) { GCReal = value; }
        public Dictionary<string, cFareValue> GetBudgetFareAfterSave() => fValues;

        /// <summary>The fee values as ResultFare text: &lt;R&gt;&lt;F C="code" L="sort" V="value"/&gt;...&lt;/R&gt;.</summary>
        public string ᜅ()
        {
            if (fValues == null || fValues.Count == 0)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder("<R>");
            foreach (cFareValue fv in fValues.Values)
            {
                if (fv == null || fv.IsDele || string.IsNullOrEmpty(fv.FareID))
                {
                    continue;
                }
                sb.Append("<F C=\"" + SecurityElementEscape(fv.FareID) + "\" L=\"" + SecurityElementEscape(fv.gLable) + "\" V=\"" + fv.FareValue.ToString("R", CultureInfo.InvariantCulture) + "\"/>");
            }
            return sb.Append("</R>").ToString();
        }

        /// <summary>Reads ResultFare text written by ᜅ() into fValues, keyed code + "_" + sort.</summary>
        public bool ReadXMLString(string sText, bool bClear)
        {
            if (bClear || fValues == null)
            {
                fValues = new Dictionary<string, cFareValue>();
            }
            if (string.IsNullOrEmpty(sText) || !sText.StartsWith("<"))
            {
                return false;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sText);
                foreach (XmlNode xNode in doc.DocumentElement.ChildNodes)
                {
                    if (xNode.Attributes == null || xNode.Attributes["C"] == null)
                    {
                        continue;
                    }
                    cFareValue fv = new cFareValue();
                    fv.FareID = xNode.Attributes["C"].Value;
                    fv.gLable = xNode.Attributes["L"] != null ? xNode.Attributes["L"].Value : "";
                    double.TryParse(xNode.Attributes["V"] != null ? xNode.Attributes["V"].Value : "0", NumberStyles.Float, CultureInfo.InvariantCulture, out fv.FareValue);
                    fValues[fv.FareID + "_" + fv.gLable] = fv;
                }
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        private static string SecurityElementEscape(string s) => System.Security.SecurityElement.Escape(s ?? "");
    }
}
