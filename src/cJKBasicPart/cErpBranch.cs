using System.Collections.Generic;

namespace cJKBasicPart
{
    /// <summary>A department or post of the organisation, with its child branches and users.</summary>
    public class cErpBranch : cErpBase
    {
        public List<cErpBranch> ChildEBranch = null;
        public List<cErpUser> ChildUsers = null;
        public string ContactName = "";
        public string SetupAddr = "";
        public string Tel = "";
        public int uLevel = 0;
        public int uRestrict = 0;
        public bool IsFixed = false;
        public bool IsTemporary = false;
    }
}
