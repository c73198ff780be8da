using System;
using System.Data;
using System.Data.OleDb;
using cJKBasicDB.WPks;

namespace cJKBasicDB
{
    /// <summary>Base of the database classes: SQL on one database file (ConnType "MDB") or on the web server (ConnType "WEB").</summary>
    public class cDBBase
    {
        private OleDbConnection m_Conn;

        /// <summary>"MDB", "XML" or "WEB"; WEB unless set, as the server's classes (cDBProcess) set none.</summary>
        public string ConnType { get; set; } = "WEB";
        /// <summary>The database file: a path or a connection string.</summary>
        public string MconnString { get; set; } = "";
        public string gTableName { get; set; } = "";
        public BAS mWebs { get; set; }

        /// <summary>The connection to the file in use (the server's in WEB mode), made anew when the file changes.</summary>
        public OleDbConnection DBConn
        {
            get
            {
                string sConnect = (IsWeb() ? (mWebs == null ? "" : mWebs.Url) : MconnString) ?? "";
                if (m_Conn == null || m_Conn.ConnectionString != sConnect)
                {
                    if (m_Conn != null) m_Conn.Close();
                    m_Conn = new OleDbConnection(sConnect);
                }
                return m_Conn;
            }
        }

        public void SetConnstring(string sConnect)
        {
            MconnString = sConnect;
        }

        public bool DoOpenDB()
        {
            try
            {
                DBConn.Open();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void DoCloseDbConnection()
        {
            if (m_Conn != null) m_Conn.Close();
        }

        /// <summary>The rows of a select; null when it fails. The flags that callers pass change nothing here.</summary>
        public DataSet GetSQLDataSet(string sSql, bool bLocal = true, bool bKeepOpen = false)
        {
            if (IsWeb()) return mWebs == null ? null : mWebs.GetSQLDataSet(sSql, false);
            DataSet ds = new DataSet();
            return GetOleDbAdapter(sSql, ds, "Table") == null ? null : ds;
        }

        public DataSet GetWriteDataSet(string sSql, bool bLocal)
        {
            return GetSQLDataSet(sSql, bLocal);
        }

        /// <summary>The first value of the first row; null when there is no row or the query fails.</summary>
        public object GetExecuteObj(string sSql, bool bKeepOpen = false)
        {
            if (IsWeb()) return mWebs == null ? null : mWebs.GetExecuteObj(sSql, false);
            try
            {
                return RunCommand(sSql, null, true, bKeepOpen);
            }
            catch
            {
                return null;
            }
        }

        public bool DoNonQuery(string sSql, OleDbParameter[] pars = null, bool bKeepOpen = false)
        {
            if (IsWeb()) return mWebs != null && mWebs.DoNonQuery(sSql, false) >= 0;
            try
            {
                RunCommand(sSql, pars, false, bKeepOpen);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Runs one statement: the rows it changed, or its first value when bScalar.</summary>
        internal object RunCommand(string sSql, OleDbParameter[] pars, bool bScalar, bool bKeepOpen)
        {
            bool bOpen = DBConn.State == ConnectionState.Open;
            try
            {
                if (!bOpen) DBConn.Open();
                OleDbCommand cmd = new OleDbCommand(sSql, DBConn);
                if (pars != null) cmd.Parameters.AddRange(pars);
                return bScalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
            }
            finally
            {
                if (!bOpen && !bKeepOpen) DBConn.Close();
            }
        }

        public OleDbDataAdapter GetSQLAdapter(string sSql)
        {
            return new OleDbDataAdapter(sSql, DBConn);
        }

        /// <summary>An adapter on the select that has filled sTable of ds; null when the select fails.</summary>
        public OleDbDataAdapter GetOleDbAdapter(string sSql, DataSet ds, string sTable)
        {
            try
            {
                OleDbDataAdapter adapter = GetSQLAdapter(sSql);
                adapter.Fill(ds, sTable);
                return adapter;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Writes the changes of sTable through the adapter in one transaction; false (and nothing written) on failure.</summary>
        public bool UpdateOleDbChange(DataSet ds, OleDbDataAdapter adapter, string sTable)
        {
            if (ds == null || adapter == null) return false;
            bool bOpen = DBConn.State == ConnectionState.Open;
            if (!DoOpenDB()) return false;
            OleDbTransaction tran = DBConn.BeginTransaction();
            try
            {
                new OleDbCommandBuilder(adapter);
                adapter.SelectCommand.Transaction = tran;
                adapter.SelectCommand.Connection = DBConn;
                adapter.Update(ds, sTable);
                tran.Commit();
                return true;
            }
            catch
            {
                tran.Rollback();
                return false;
            }
            finally
            {
                if (!bOpen) DoCloseDbConnection();
            }
        }

        /// <summary>Writes the changes of the first table of ds, read with sSql, back to the file.</summary>
        public bool UpdateDataSetChange(DataSet ds, string sSql, bool bLocal)
        {
            return ds != null && ds.Tables.Count > 0 && UpdateOleDbChange(ds, GetSQLAdapter(sSql), ds.Tables[0].TableName);
        }

        public bool GetHaveMDBTable(string sTable)
        {
            return CountOf("select count(*) from sqlite_master where type = 'table' and name = ? collate nocase", sTable) > 0;
        }

        public bool GetHaveTable(string sTable)
        {
            return IsWeb() ? mWebs != null && mWebs.GetHaveField(sTable, "") : GetHaveMDBTable(sTable);
        }

        /// <summary>The number of columns in the table's primary key (1 when it has none).</summary>
        public int GetIndexColumns(string sTable)
        {
            return Math.Max(1, CountOf("select count(*) from pragma_table_info(?) where pk > 0", sTable));
        }

        private int CountOf(string sSql, string sValue)
        {
            try
            {
                return Convert.ToInt32(RunCommand(sSql, new[] { new OleDbParameter("@v", sValue) }, true, false));
            }
            catch
            {
                return 0;
            }
        }

        protected static string SqlText(string sValue)
        {
            return (sValue ?? "").Replace("'", "''");
        }

        private bool IsWeb()
        {
            return string.Compare(ConnType, "WEB", true) == 0;
        }
    }
}
