/*
 * Holds the inputs for a price calculation: a list of terms, each with an ID, a weight and a
 * price, plus a modulus that defaults to 1 and a table name.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using cJkBasicObject;

namespace evroLio
{
    /// <summary>
    /// 价格计算信息
    /// </summary>
    public class mInfoPrice
    {
        public class mInfoTerm
        {
            public string TermID = "";
            public double Weight = 0;
            public double vPrice = 0;
        }

        public List<mInfoTerm> vTerms = null;
        public double dModulus = 1;
        public string sTabName = "";
    }
}
