namespace cJKTools
{
    using System.Text.RegularExpressions;

    /// <summary>Extension methods on string over the CTools helpers.</summary>
    public static class StringExtension
    {
        public static string GetPureChart(this string sCode, bool bUpper)
        {
            return CTools.GetPureChart(sCode, bUpper);
        }

        /// <summary>The iIndex-th run of digits in the text (from 0): "定额2014\\A.dem" gives "2014" for 0; "" when there is none.</summary>
        public static string GetNumberText(this string sText, int iIndex)
        {
            MatchCollection m = Regex.Matches(sText ?? "", @"\d+");
            return (iIndex >= 0 && iIndex < m.Count) ? m[iIndex].Value : "";
        }
    }
}
