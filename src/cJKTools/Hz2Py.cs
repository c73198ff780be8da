namespace cJKTools
{
    using System.Text;

    /// <summary>Pinyin initials of Chinese text, read off the GB2312 code order.</summary>
    public class Hz2Py
    {
        private static readonly int[] Areas = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896,
            50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481, 55290 };
        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        /// <summary>The upper-case initial of each character: "人工费" gives "RGF"; ASCII letters and digits stay, the rest is dropped.</summary>
        public static string GetSpellCode(string sText)
        {
            StringBuilder sb = new StringBuilder();
            Encoding gb = Encoding.GetEncoding("gb2312");
            foreach (char c in sText ?? "")
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c)) sb.Append(char.ToUpper(c));
                    continue;
                }
                byte[] b = gb.GetBytes(c.ToString());
                int code = b.Length == 2 ? b[0] * 256 + b[1] : 0;
                for (int i = 0; i < Letters.Length; i++)
                {
                    if (code >= Areas[i] && code < Areas[i + 1]) sb.Append(Letters[i]);
                }
            }
            return sb.ToString();
        }
    }
}
