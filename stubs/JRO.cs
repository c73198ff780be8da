// Stands in for JRO (Jet Replication Objects, a COM library): JetEngine compacts a database file, here an
// SQLite file written compacted to the new file with VACUUM INTO.
using System.Data.OleDb;

namespace JRO
{
    /// <summary>Compacts the file of one connection string into the file of another.</summary>
    public class JetEngine
    {
        public void CompactDatabase(string SourceConnection, string DestConnection)
        {
            using (OleDbConnection conn = new OleDbConnection(SourceConnection))
            {
                conn.Open();
                OleDbCommand cmd = new OleDbCommand("VACUUM INTO ?", conn);
                cmd.Parameters.AddWithValue("@file", OleDbConnection.FileName(DestConnection));
                cmd.ExecuteNonQuery();
            }
        }
    }
}
