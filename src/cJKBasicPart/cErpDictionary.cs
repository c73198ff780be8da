using System.Collections.Generic;

namespace cJKBasicPart
{
    /// <summary>A dictionary item (menu option, role, project empowerment), with its child items.</summary>
    public class cErpDictionary : cErpBase
    {
        public List<cErpDictionary> ChildItem = null;
        public int CommonID = 0;
        public string ShortCode = "";
        public string FullCode = "";
        public string mKeyCode = "";
        public int vDataType = 0;
    }
}
