namespace cJKTools
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>Static helpers: field converters, number and text scanning, program-info settings.</summary>
    public class CTools
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private const string Operators = "+-*/()";

        public static string GetFieldString(object oValue) { return GetFieldString(oValue, false); }

        /// <summary>The field's text, trimmed with bTrim; DBNull and null give "".</summary>
        public static string GetFieldString(object oValue, bool bTrim)
        {
            string s = (oValue == null || oValue is DBNull) ? "" : Convert.ToString(oValue, Inv);
            return bTrim ? s.Trim() : s;
        }

        public static double GetFieldDouble(object oValue)
        {
            if (oValue == null || oValue is DBNull) return 0;
            if (oValue is IConvertible && !(oValue is string) && !(oValue is DateTime)) return Convert.ToDouble(oValue, Inv);
            double d;
            return double.TryParse(oValue.ToString().Trim(), NumberStyles.Float, Inv, out d) ? d : 0;
        }

        public static double GetDouble(object oValue) { return GetFieldDouble(oValue); }

        public static int GetFieldInt(object oValue)
        {
            double d = GetFieldDouble(oValue);
            return (d >= int.MaxValue || d <= int.MinValue) ? 0 : (int)Math.Round(d);
        }

        public static byte GetFieldByte(object oValue)
        {
            int i = GetFieldInt(oValue);
            return (i < 0 || i > 255) ? (byte)0 : (byte)i;
        }

        /// <summary>True for a true boolean, a non-zero number, or the text "true", "yes" or "是".</summary>
        public static bool GetFileBoolean(object oValue)
        {
            if (oValue is bool) return (bool)oValue;
            string s = GetFieldString(oValue).Trim().ToLower();
            return s == "true" || s == "yes" || s == "是" || GetFieldDouble(s) != 0;
        }

        /// <summary>The date of a field; DBNull, empty or unreadable text gives DateTime.MinValue.</summary>
        public static DateTime GetFieldDate(object oValue)
        {
            if (oValue is DateTime) return (DateTime)oValue;
            DateTime d;
            string s = GetFieldString(oValue);
            return (DateTime.TryParse(s, Inv, DateTimeStyles.None, out d) || DateTime.TryParse(s, out d)) ? d : DateTime.MinValue;
        }

        public static string GetDatetext(DateTime dDate)
        {
            return dDate.ToString("yyyy-MM-dd HH:mm:ss", Inv);
        }

        /// <summary>Number of decimals written in a number's text: "2.50" gives 2, "3" gives 0.</summary>
        public static int GetFactDigital(string sValue)
        {
            if (string.IsNullOrEmpty(sValue)) return 0;
            double d = GetFieldDouble(sValue);
            string s = (sValue.IndexOfAny(new char[] { 'E', 'e' }) >= 0) ? d.ToString("0.###############", Inv) : sValue.Trim();
            int p = s.IndexOf('.');
            return p < 0 ? 0 : s.Length - p - 1;
        }

        public static bool IsNumber(string sText)
        {
            double d;
            return !string.IsNullOrEmpty(sText) && double.TryParse(sText.Trim(), NumberStyles.Float, Inv, out d);
        }

        /// <summary>Whether the text is a number; a leading sign is accepted only with bSign.</summary>
        public static bool IsDoublue(string sText, bool bSign)
        {
            return IsNumber(sText) && (bSign || "+-".IndexOf(sText.Trim()[0]) < 0);
        }

        public static bool IsOperator(string sText)
        {
            return !string.IsNullOrEmpty(sText) && sText.Length == 1 && Operators.IndexOf(sText[0]) >= 0;
        }

        /// <summary>The number at the head of the text ("100m3" gives 100, "3s" gives 3), or dDefault.</summary>
        public static double GetNumberValue(string sText, double dDefault)
        {
            Match m = Regex.Match(sText ?? "", @"^\s*[-+]?(\d+\.?\d*|\.\d+)");
            return m.Success ? GetFieldDouble(m.Value) : dDefault;
        }

        public static double GetNumber(string sText) { return GetNumberValue(sText, 0); }

        /// <summary>Drops the number at the head of the text: "100m3" gives "m3".</summary>
        public static string MoveHeadNumber(string sText)
        {
            return Regex.Replace(sText ?? "", @"^\s*[-+]?(\d+\.?\d*|\.\d+)", "");
        }

        /// <summary>Splits the trailing digits off: "A12" leaves "A" in sText and 12 in iNumber (0 without digits).</summary>
        public static void GetLastNumber(ref string sText, ref int iNumber)
        {
            Match m = Regex.Match(sText ?? "", @"\d+$");
            iNumber = (m.Success && m.Length < 10) ? int.Parse(m.Value, Inv) : 0;
            if (m.Success) sText = sText.Substring(0, m.Index);
        }

        /// <summary>Number of characters of the first text that the second one also holds.</summary>
        public static int GetLikeNumber(string sText1, string sText2)
        {
            if (string.IsNullOrEmpty(sText1) || string.IsNullOrEmpty(sText2)) return 0;
            return sText1.Count(c => sText2.IndexOf(c) >= 0);
        }

        /// <summary>The library code of a shown code: the text up to the first space or non-ASCII character.</summary>
        public static string GetFactID(string sShowID)
        {
            return Regex.Match((sShowID ?? "").Trim(), @"^[\x21-\x7E]*").Value;
        }

        /// <summary>Splits an expression into operands and operators joined by '|': "R01*1.1" gives "R01|*|1.1".</summary>
        public static string FormatExpress(string sExpress, bool bUpper)
        {
            StringBuilder sb = new StringBuilder();
            string sItem = "";
            foreach (char c in (sExpress ?? "") + " ")
            {
                if (Operators.IndexOf(c) < 0 && !char.IsWhiteSpace(c)) { sItem += c; continue; }
                if (sItem.Length > 0) sb.Append(bUpper ? sItem.ToUpper() : sItem).Append('|');
                sItem = "";
                if (!char.IsWhiteSpace(c)) sb.Append(c).Append('|');
            }
            return sb.ToString().TrimEnd('|');
        }

        /// <summary>A variable name without spaces and brackets ({} &lt;&gt; []).</summary>
        public static string GetCleanVarbale(string sVar, bool bUpper)
        {
            string s = Regex.Replace(sVar ?? "", @"[\s{}<>\[\]]", "");
            return bUpper ? s.ToUpper() : s;
        }

        /// <summary>
        /// The first variable in the text: &lt;x&gt; (object variable, iKind 1) or {x} (fee item, iKind 2).
        /// iStart and iEnd get the positions of its brackets; "" and iStart -1 when there is none.
        /// </summary>
        public static string sVarableExpress(string sExpress, ref int iStart, ref int iEnd, ref int iKind)
        {
            Match m = Regex.Match(sExpress ?? "", @"<([^<>]*)>|\{([^{}]*)\}");
            iStart = m.Success ? m.Index : -1;
            iEnd = m.Success ? m.Index + m.Length - 1 : (sExpress ?? "").Length;
            iKind = !m.Success ? 0 : (m.Groups[1].Success ? 1 : 2);
            return !m.Success ? "" : (iKind == 1 ? m.Groups[1].Value : m.Groups[2].Value);
        }

        /// <summary>Trimmed text with its full-width characters made half-width, or the reverse with bFull.</summary>
        public static string ReplaceChart(string sText, bool bFull)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in (sText ?? "").Trim())
            {
                if (!bFull && c == '\u3000') sb.Append(' ');
                else if (!bFull && c >= '\uFF01' && c <= '\uFF5E') sb.Append((char)(c - 0xFEE0));
                else if (bFull && c == ' ') sb.Append('\u3000');
                else if (bFull && c >= '!' && c <= '~') sb.Append((char)(c + 0xFEE0));
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>The letters at the head of a code: "A1-1" gives "A", "1-1" gives "".</summary>
        public static string GetPureChart(string sCode, bool bUpper)
        {
            string s = Regex.Match((sCode ?? "").Trim(), "^[A-Za-z]*").Value;
            return bUpper ? s.ToUpper() : s;
        }

        public static string GetStringASC(int iAsc)
        {
            return ((char)iAsc).ToString();
        }

        public static int GetCharAsc(string sChar)
        {
            return string.IsNullOrEmpty(sChar) ? 0 : (int)sChar[0];
        }

        public static string ReadTextfile(string sFile)
        {
            return File.Exists(sFile) ? File.ReadAllText(sFile) : "";
        }

        /// <summary>Reads an attribute under a ';' path of the program settings (ProgramSetup.XML).</summary>
        public static string ReadProgramInfo(XmlNode xNode, string sPath, string sKey)
        {
            return ProgramSetup().GetAppointText(xNode, sPath, sKey);
        }

        /// <summary>Writes an attribute under a ';' path of the program settings and saves the file.</summary>
        public static void WriteProgramInfo(XmlNode xNode, string sPath, string sKey, string sValue)
        {
            ProgramSetup().WriteXmlNode(xNode, sPath, sKey, sValue);
        }

        private static cReadWriteXML ProgramSetup()
        {
            cReadWriteXML x = new cReadWriteXML();
            x.cOpenXML(Application.StartupPath + "\\ProgramSetup.XML", "设置");
            return x;
        }
    }
}
