using System.Data.OleDb;

namespace cJKBasicDB
{
    /// <summary>A table read into a DataSet, with the adapter that writes its changes back.</summary>
    public class cOleDBTable
    {
        public string SqlTable;
        /// <summary>The number of columns in the table's key.</summary>
        public int IndexCount = 1;
        public OleDbDataAdapter m_DbApters;
    }
}
