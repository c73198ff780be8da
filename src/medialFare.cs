/*
 * Holds one fare item: its ids, name, expression text, formatted expression list and numeric
 * values.
 */
namespace evroLio
{
    using cJkBasicObject;
    using System.Collections.Generic;

    public class medialFare
    {
        public string ID = "";
        public string FactID = "";
        public int DifParameter = 0;
        public string sName = "";
        public int mItemType = 0;
        public string Expressions = null;
        private List<FormatExpre> formatExpres = null;
        private double modulus = 0.0;
        private double userInput = 0.0;
        public double medialValue = 0.0;

        public List<FormatExpre> FormatExpre
        {
            get
            {
                return this.formatExpres;
            }
            set
            {
                this.formatExpres = value;
            }
        }

        public double Modulus
        {
            get
            {
                return this.modulus;
            }
            set
            {
                this.modulus = value;
            }
        }

        public double UserInput
        {
            get
            {
                return this.userInput;
            }
            set
            {
                this.userInput = value;
            }
        }

        /// <summary>
        /// Returns true only when Expressions has text and FormatExpre is null or empty, meaning
        /// the text still has to be turned into the list. Empty Expressions gives false, whatever
        /// the list holds.
        /// </summary>
        public bool NeedForamt()
        {
            bool flag;
            if (string.IsNullOrEmpty(this.Expressions))
            {
                flag = false;
            }
            else if (this.FormatExpre != null)
            {
                // A list that already has entries means formatting has been done, so the result is
                // false.
                flag = this.FormatExpre.Count == 0;
            }
            else
            {
                flag = true;
            }
            return flag;
        }
    }
}
