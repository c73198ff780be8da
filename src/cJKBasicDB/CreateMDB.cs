using System.Data.OleDb;
using System.IO;

namespace cJKBasicDB
{
    /// <summary>Creates or opens a database file and runs the statements that build its tables.</summary>
    public class CreateMDB
    {
        private readonly cDBBase m_Db = new cDBBase { ConnType = "MDB" };

        /// <summary>Opens the file, making an empty database where there is none; false when it cannot.</summary>
        public bool CreateNewFile(string sFileName)
        {
            try
            {
                CloseMDB();
                string sFile = OleDbConnection.FileName(sFileName);
                if (!File.Exists(sFile)) File.WriteAllBytes(sFile, new byte[0]);
                m_Db.MconnString = sFile;
                return m_Db.DoOpenDB();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Runs one statement (CREATE TABLE, CREATE INDEX, ALTER TABLE, ...) in Access's SQL on the open file.</summary>
        public bool ExecuteSql(string sSql)
        {
            return m_Db.DoNonQuery(sSql, null, true);
        }

        /// <summary>Whether the table is in the given file, or in the open file when none is given.</summary>
        public bool ExistTable(string sTable, string sFileName = null)
        {
            return (sFileName == null ? m_Db : new cDBBase { ConnType = "MDB", MconnString = sFileName }).GetHaveMDBTable(sTable);
        }

        public void CloseMDB()
        {
            m_Db.DoCloseDbConnection();
        }
    }
}
