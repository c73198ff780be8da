using System.Collections.Generic;

namespace cJKBasicPart
{
    /// <summary>A sign-off role of a report template and the users who hold it.</summary>
    public class cErpRole : cErpBase
    {
        public string RoleCode = "";
        public List<cErpUser> RoleUsers = null;
    }
}
