/*
 * Plain public fields with zero or empty defaults, shared by the branch, dictionary and role
 * records that derive from it; no member holds logic, so each value is whatever a caller sets.
 */
namespace cJKBasicPart
{
    /// <summary>Common part of the organisation records (users, branches, companies, dictionary items).</summary>
    public class cErpBase
    {
        public int ID = 0;
        public string uName = "";
        public int Parent = 0;
        public int Order = 0;
        public string OrderCode = "";
        public int vLevel = 0;
        public int LeadID = 0;
        public string PactQuarter = "";
        public int CompanyID = 0;
        public int uStatus = 0;
        public string g_KeyNumber = "";
        public int ChangeType = 0;
        public bool IsDelete = false;
    }
}
