namespace cJKTools
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>Encryption of data and settings with a key (AES, key and IV derived from the key text).</summary>
    public class cEncryption
    {
        /// <summary>The text encrypted with the key, as base64; "" stays "".</summary>
        public static string Encrypt(string sText, string sKey)
        {
            if (string.IsNullOrEmpty(sText)) return "";
            byte[] b = Encoding.UTF8.GetBytes(sText);
            return Convert.ToBase64String(Transform(b, sKey, true));
        }

        /// <summary>Reverses Encrypt with the same key; "" for empty text or text that is not such a cipher.</summary>
        public static string Decrypt(string sText, string sKey)
        {
            try
            {
                return string.IsNullOrEmpty(sText) ? "" : Encoding.UTF8.GetString(Transform(Convert.FromBase64String(sText), sKey, false));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>An amount negated and scaled by a power of two taken from the key, so GetRevertValue restores it exactly.</summary>
        public static double GetEncryptValue(double dValue, string sKey)
        {
            return -dValue * Factor(sKey);
        }

        public static double GetRevertValue(double dValue, string sKey)
        {
            return -dValue / Factor(sKey);
        }

        private static double Factor(string sKey)
        {
            byte[] h = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(sKey ?? ""));
            return Math.Pow(2, 1 + h[0] % 8);
        }

        private static byte[] Transform(byte[] bData, string sKey, bool bEncrypt)
        {
            byte[] k = Encoding.UTF8.GetBytes(sKey ?? "");
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(k);
                aes.IV = MD5.Create().ComputeHash(k);
                ICryptoTransform t = bEncrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
                return t.TransformFinalBlock(bData, 0, bData.Length);
            }
        }
    }
}
