namespace cJKTools
{
    using System;
    using System.Windows.Forms;

    /// <summary>A progress counter that moves the bars it is given (none needed).</summary>
    public class cPorgress
    {
        public ToolStripProgressBar tProBar;
        public ProgressBar mProBar;
        private int maximum = 100;
        private int value;

        public void SetMaximum(int iMax)
        {
            this.maximum = Math.Max(iMax, 0);
            this.SetProgress(this.value);
        }

        /// <summary>Sets the count, held between 0 and the maximum, and shows it on the bars.</summary>
        public void SetProgress(int iValue)
        {
            this.value = Math.Min(Math.Max(iValue, 0), this.maximum);
            if (this.mProBar != null)
            {
                this.mProBar.Maximum = this.maximum;
                this.mProBar.Value = this.value;
            }
            if (this.tProBar != null)
            {
                this.tProBar.Maximum = this.maximum;
                this.tProBar.Value = this.value;
            }
        }

        public void AddProgress(int iStep)
        {
            this.SetProgress(this.value + iStep);
        }

        public int GetProgressValue()
        {
            return this.value;
        }

        /// <summary>Ends the run: the count and the bars go back to 0.</summary>
        public void BarClose()
        {
            this.SetProgress(0);
        }
    }
}
