using System;
using System.IO;
using cJKBasicKey;
using cJkBasicObject;

namespace evroLio
{
    /// <summary>The unit project's members that need the project, its libraries or its calculators.</summary>
    public partial class cValidFloor : cBasicFloor
    {
        private int mHisMode, mFareKindType;
        public int gCalculeteWay;
        public string m_FareHost = "", mClaimDeal = "";
        public bool m_SilentOpen;

        // Backing fields of PathBillDB, CurrentDB and PathResourceDB.
        private cDataTable billopendb { get { return cDataTable_0; } set { cDataTable_0 = value; } }
        private cDataTable gdataopendb { get { return cDataTable_1; } set { cDataTable_1 = value; } }
        private cDataTable rced { get { return cDataTable_2; } set { cDataTable_2 = value; } }

        // The division being worked on.
        public cDept CurrentDept { get { return WorkDept; } set { WorkDept = value; } }
        public cDept GetWorkDept() { return WorkDept; }

        // The open stage's type; 120 and up is a bill-of-quantities stage.
        public int p_EditUse { get { return OpenProces == null ? 0 : OpenProces.Type; } }
        public int iState { get { return NowProject == null ? 0 : (int)NowProject.gProgramState; } }

        // Step between fee items' calculation IDs at the top level; each deeper level divides it by 100.
        private const int _UnitLevl = 1000000;
        public string DefaultRootName { get { return string.IsNullOrEmpty(gName) ? "单位工程" : gName; } }
        // The folder of the quota library, where its resource library is looked for.
        private string fResTableDir { get { return CurrentDB == null || string.IsNullOrEmpty(CurrentDB.VeryPath) ? "\0" : Path.GetFileName(Path.GetDirectoryName(CurrentDB.VeryPath)); } }
        // A division with no child divisions has no subtotals to check.
        private bool CheckDeptSubRtion(cDept nDept) { return nDept.Subs == null || nDept.Subs.Count == 0; }

        public string IndFile { get { return NowProject == null ? "" : NowProject.IndFile; } }
        public cValidFloor Dirction { get { return this; } }
        public cValidFloor GetElementControl() { return this; }
        public double GetTotalArea() { return GetFloorArea(); }
        public double Projectarea() { return GetFloorArea(); }
        public double m_Supping { get { return GetFloorArea(); } }
        public cFareTab UpBill { get { return FareTab; } }
        public cDataTable GetPathBillDB() { return PathBillDB; }
        // Fees are not recalculated in simple mode (as AllowCalculateFare).
        public bool Calculated() { return bSimpleCalculate; }
        public string Category() { return GetPjInfoValue("gclb", false); }
        public string GetInfoPriceName() { return mInfoPriceName; }
        public string GetSortCode() { return gPCode; }
        public bool IsSilentOpen() { return m_SilentOpen; }
        public int GetTComplyHisMode() { return mHisMode; }
        public int GetFareKindType() { return mFareKindType; }
        public string GetClaimDeal() { return mClaimDeal; }
        // The bill specialty setting (FloorVariable.清单专业): a number gives the two-digit code the bill catalogs
        // store ("01"); unset (0), the root division's specialty.
        public string GetFareSpecialty(int iSpecialty) { return iSpecialty > 0 ? iSpecialty.ToString("00") : GetFareSpecialty((cDept)null); }
        private string Del_P() { return ""; }

        // A division belongs to the worker when it carries no worker or this one.
        public bool IsNewWorker(cDept nDept, string sWorker, bool bAdd)
        {
            return nDept != null && (string.IsNullOrEmpty(nDept.gWorkDuty) || nDept.gWorkDuty == sWorker);
        }

        // True when the item already holds a live formula of its own for sPartID.
        private bool GetFareExpressIncode(cFareTab nFTab, cFareItem mItem, string sPartID)
        {
            if (mItem == null || mItem.GetFareExpres() == null) return false;
            foreach (cFareExpre e in mItem.GetFareExpres().Values)
            {
                if (!e.GetIsDelete() && string.Compare(e.GetPartID(), sPartID, true) == 0) return true;
            }
            return false;
        }

        private static bool BillPredicate(cDept d) { return d != null && d.WillSave > 0; }
        private static bool TaskPredicate(cTask t) { return t != null; }
        private static bool ResourcePredicate(cResource r) { return r != null; }
    }
}
