using System;
using System.Windows.Forms;

namespace cJKTools
{
    /// <summary>Shows the wait cursor while a long job runs (using (new HourGlass()) {...}).</summary>
    public class HourGlass : IDisposable
    {
        private readonly Cursor m_Cursor = Cursor.Current;

        public HourGlass()
        {
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = m_Cursor;
        }
    }
}
