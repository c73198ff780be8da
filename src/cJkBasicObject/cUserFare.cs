/*
 * Holds one user fee variable row: table number, kind, name, code and a KS factor that fRatio also
 * reads and writes.
 */
using System;

namespace cJkBasicObject
{
    /// <summary>
    /// 用户费用变量（UserFare 表一行）：表号、类别、名称、代码与税率系数
    /// </summary>
    [Serializable]
    public class cUserFare
    {
        public int uTabID = 0;
        public int uStype = 0;
        public string uName = "";
        public string uCode = "";
        public double KsModulus = 0;
        public bool KSisMUL = false;
        public int KSResSTYPE = 0;
        public double fRatio { get { return KsModulus; } set { KsModulus = value; } }
    }
}
