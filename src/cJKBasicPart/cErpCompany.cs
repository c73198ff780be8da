/*
 * Extends a branch with its quarters and role, and tells whether any quarter has a pending change.
 */
using System.Collections.Generic;

namespace cJKBasicPart
{
    /// <summary>A company (legal unit) with its posts.</summary>
    public class cErpCompany : cErpBranch
    {
        public List<cErpBranch> ChildQuarters = null;
        public int CompanyRole = 0;
        public string RoleCode = "";

        public bool IsChangeQuarters()
        {
            // Null entries are skipped; a quarter with ID 0 or less counts as changed, as does a
            // positive ChangeType or IsDelete.
            return ChildQuarters != null && ChildQuarters.Exists(q => q != null && (q.ID <= 0 || q.ChangeType > 0 || q.IsDelete));
        }
    }
}
