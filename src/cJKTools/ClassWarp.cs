namespace cJKTools
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>Deviation of a set of prices: the quartile fences that mark outliers and the mean of the rest.</summary>
    public class ClassWarp
    {
        private readonly List<double> items = new List<double>();

        /// <summary>The bounds found by CalculteWarp; 0 means no bound (fewer than four prices, or no spread).</summary>
        public double LowerWarp;
        public double UpperWarp;

        /// <summary>Adds a price; a price of 0 is added only with bZero.</summary>
        public void AddWarpitem(double dValue, bool bZero)
        {
            if (dValue != 0 || bZero) this.items.Add(dValue);
        }

        /// <summary>Sets the fences Q1 - 1.5 IQR and Q3 + 1.5 IQR and returns the mean of the prices inside them (0 for none).</summary>
        public double CalculteWarp()
        {
            this.LowerWarp = this.UpperWarp = 0;
            if (this.items.Count >= 4)
            {
                List<double> s = this.items.OrderBy(d => d).ToList();
                double q1 = Quartile(s, 0.25), q3 = Quartile(s, 0.75);
                if (q3 > q1)
                {
                    this.LowerWarp = q1 - 1.5 * (q3 - q1);
                    this.UpperWarp = q3 + 1.5 * (q3 - q1);
                }
            }
            List<double> kept = this.items.Where(d => this.UpperWarp == 0 || (d > this.LowerWarp && d < this.UpperWarp)).ToList();
            return kept.Count == 0 ? 0 : kept.Average();
        }

        private static double Quartile(List<double> s, double p)
        {
            double x = (s.Count - 1) * p;
            int i = (int)x;
            return i + 1 < s.Count ? s[i] + (x - i) * (s[i + 1] - s[i]) : s[i];
        }
    }
}
