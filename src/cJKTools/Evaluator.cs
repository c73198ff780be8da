/*
 * Parses arithmetic by recursive descent over the text with spaces removed. Sum handles + and -,
 * Product handles * and /, and Unary handles signs, parentheses and numbers, so * binds tighter
 * and each level folds left. All three share the position in pos, which moves forward only through
 * Take or number scanning. CalculateEval runs one parse and turns leftover text, an infinite or
 * NaN result, or an exception into an "Err" message.
 */
namespace cJKTools
{
    using System;
    using System.Globalization;

    /// <summary>Evaluates infix arithmetic (+ - * /, parentheses, unary sign); a failure gives text starting "Err".</summary>
    public class Evaluator
    {
        private readonly string text;
        private int pos;

        private Evaluator(string sExpress)
        {
            this.text = sExpress.Replace(" ", "");
        }

        public static string CalculateEval(string sExpress)
        {
            try
            {
                if (string.IsNullOrEmpty(sExpress)) return "Err: empty expression";
                Evaluator e = new Evaluator(sExpress);
                double d = e.Sum();
                // Leftover text means the parse stopped early: "2)3" reads 2, then reports ')' at
                // 1.
                if (e.pos < e.text.Length) return "Err: unexpected '" + e.text[e.pos] + "' at " + e.pos;
                // Dividing doubles by zero does not throw; "1/0" gives infinity and is caught
                // here.
                if (double.IsNaN(d) || double.IsInfinity(d)) return "Err: no finite result";
                return d.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                return "Err: " + ex.Message;
            }
        }

        private bool Take(char c)
        {
            if (this.pos < this.text.Length && this.text[this.pos] == c)
            {
                this.pos++;
                return true;
            }
            return false;
        }

        private double Sum()
        {
            double d = this.Product();
            while (true)
            {
                // The loop folds left: "8-3-2" is (8-3)-2 = 3.
                if (this.Take('+')) d += this.Product();
                else if (this.Take('-')) d -= this.Product();
                else return d;
            }
        }

        private double Product()
        {
            double d = this.Unary();
            while (true)
            {
                if (this.Take('*')) d *= this.Unary();
                else if (this.Take('/')) d /= this.Unary();
                else return d;
            }
        }

        private double Unary()
        {
            // A sign recurses, so "--2" gives 2, and "-2*3" is (-2)*3 = -6.
            if (this.Take('-')) return -this.Unary();
            if (this.Take('+')) return this.Unary();
            if (this.Take('('))
            {
                double d = this.Sum();
                if (!this.Take(')')) throw new FormatException("missing ')'");
                return d;
            }
            int start = this.pos;
            while (this.pos < this.text.Length && (char.IsDigit(this.text[this.pos]) || this.text[this.pos] == '.'
                || ((this.text[this.pos] == 'E' || this.text[this.pos] == 'e') && this.pos > start
                    && this.pos + 1 < this.text.Length && "+-0123456789".IndexOf(this.text[this.pos + 1]) >= 0)))
            {
                // An exponent mark is taken together with the sign or digit after it, so "1e-3"
                // reads as one number; 'e' counts only after a digit or dot.
                this.pos += (this.text[this.pos] == 'E' || this.text[this.pos] == 'e') ? 2 : 1;
            }
            if (this.pos == start) throw new FormatException("number expected at " + start);
            // Text such as "1.2.3" passes the scan but fails here, and CalculateEval reports it
            // through its catch.
            return double.Parse(this.text.Substring(start, this.pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
