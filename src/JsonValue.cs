/*
 * Holds one named property and its string value as a plain pair. Both fields start null and are
 * read and written only through the two properties, with no checks.
 */
namespace evroLio
{
    /// <summary>
    /// 保存在json数据结构，通常在web返回的json数据中存在。
    /// </summary>
    public class JsonValue
    {
        /// <summary>
        /// Backing field for Pro; it stays null until a value is assigned.
        /// </summary>
        private string sPro;
        private string sValue;
        public string Pro
        {
            get
            {
                return this.sPro;
            }
            set
            {
                this.sPro = value;
            }
        }
        /// <summary>
        /// Returns the value stored with the property named by Pro.
        /// </summary>
        public string String_0
        {
            get
            {
                return this.sValue;
            }
            set
            {
                this.sValue = value;
            }
        }
        public JsonValue()
        {
        }
    }
}
