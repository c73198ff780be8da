/*
 * Stores one term's unit prices and a dictionary of accumulated load values keyed by short
 * strings. GetValue reads 0 for a missing key, and Step adds onto that. Clone gives the copy its
 * own dictionary, so the copy and the original accumulate independently.
 */
using System;
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>
    /// 资源在一期（阶段）中的价格与加载值
    /// </summary>
    [Serializable]
    public class cResouceTerm
    {
        public string TermID = "";
        public double p_UnitPrice = 0;
        public double p_FareUnitPrice = 0;
        public double p_FareAmount = 0;
        /// <summary>加载值：tn数量、pn甲供量、mf市场合价、rf定额合价、xn配比量</summary>
        public Dictionary<string, double> Values = new Dictionary<string, double>();

        public double mReValue { get { return GetValue("tn"); } }
        public double GetUnitPrice() { return p_UnitPrice; }
        public double GetValue(string sKey)
        {
            double d;
            return Values.TryGetValue(sKey, out d) ? d : 0;
        }
        /// <summary>
        /// Step on a missing key starts from 0; calling Step("tn", 2.5) twice leaves 5.
        /// </summary>
        public void Step(string sKey, double dValue) { Values[sKey] = GetValue(sKey) + dValue; }
        public cResouceTerm Clone()
        {
            cResouceTerm t = (cResouceTerm)MemberwiseClone();
            t.Values = new Dictionary<string, double>(Values);
            return t;
        }
    }
}
