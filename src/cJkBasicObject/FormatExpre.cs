using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>One part of a fee expression: 0 operator or function, 1 number, 2 variable, 3 fee-item code.</summary>
    [System.Serializable]
    public class FormatExpre
    {
        public int exType = 0;
        public string exCode = "";
        public string exText = "";
        public string ExResult = "";
        public List<cFareItem> DepScope = null;

        public FormatExpre(int type, string code, string text)
        {
            exType = type;
            exCode = code;
            exText = text;
        }

        public List<cFareItem> GetDepScope() => DepScope;
    }
}
