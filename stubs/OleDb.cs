// Stands in for System.Data.OleDb with the Jet OLE DB provider (Mono throws "OleDb is not implemented"):
// the classes and members that src/ calls hand on to SQLite through Mono.Data.Sqlite. Each Access file
// keeps its name and extension and is an SQLite file; the Access SQL that src/ sends is turned into SQLite's.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>A connection to one file, named by "Data Source=" in a connection string or by a bare path.</summary>
    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();
        private string m_Connect = "";

        public OleDbConnection()
        {
        }

        public OleDbConnection(string sConnect)
        {
            ConnectionString = sConnect;
        }

        public string ConnectionString
        {
            get { return m_Connect; }
            set
            {
                m_Connect = value ?? "";
                Inner.ConnectionString = "Data Source=" + FileName(m_Connect) + ";FailIfMissing=True";
            }
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            if (Inner.State != ConnectionState.Open) Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }

        public OleDbTransaction BeginTransaction()
        {
            return new OleDbTransaction(Inner.BeginTransaction());
        }

        /// <summary>The file that a connection string or a bare path names, with '/' for '\' off Windows.</summary>
        internal static string FileName(string sConnect)
        {
            Match m = Regex.Match(sConnect ?? "", @"(?:^|;)\s*Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
            string sFile = (m.Success ? m.Groups[1].Value : sConnect ?? "").Trim().Trim('"');
            return Path.DirectorySeparatorChar == '/' ? sFile.Replace('\\', '/') : sFile;
        }
    }

    /// <summary>A transaction on an open connection.</summary>
    public class OleDbTransaction : IDisposable
    {
        internal readonly SqliteTransaction Inner;

        internal OleDbTransaction(SqliteTransaction tran)
        {
            Inner = tran;
        }

        public void Commit()
        {
            Inner.Commit();
        }

        public void Rollback()
        {
            Inner.Rollback();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    /// <summary>A value for a "?" (or "@name") place in a command, bound by position as Jet does.</summary>
    public class OleDbParameter
    {
        public OleDbParameter()
        {
        }

        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    /// <summary>The parameters of a command, in the order of their places in the SQL.</summary>
    public class OleDbParameterCollection : List<OleDbParameter>
    {
        public OleDbParameter AddWithValue(string name, object value)
        {
            OleDbParameter p = new OleDbParameter(name, value);
            Add(p);
            return p;
        }
    }

    /// <summary>One SQL statement in Access's dialect, run as SQLite's.</summary>
    public class OleDbCommand : IDisposable
    {
        internal readonly SqliteCommand Inner = new SqliteCommand();
        private string m_Text = "";
        private OleDbConnection m_Conn;
        private OleDbTransaction m_Tran;

        public OleDbCommand() : this("", null)
        {
        }

        public OleDbCommand(string sql) : this(sql, null)
        {
        }

        public OleDbCommand(string sql, OleDbConnection conn)
        {
            CommandText = sql;
            Connection = conn;
        }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public string CommandText
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                Inner.CommandText = ToSqlite(m_Text);
            }
        }

        public OleDbConnection Connection
        {
            get { return m_Conn; }
            set
            {
                m_Conn = value;
                Inner.Connection = value == null ? null : value.Inner;
            }
        }

        public OleDbTransaction Transaction
        {
            get { return m_Tran; }
            set
            {
                // Jet checks the pair when the command runs; SQLite checks it here, so the command
                // takes the transaction's connection first.
                m_Tran = value;
                if (value != null && value.Inner.Connection != null) Inner.Connection = value.Inner.Connection;
                Inner.Transaction = value == null ? null : value.Inner;
            }
        }

        public int ExecuteNonQuery()
        {
            Bind();
            return Inner.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            Bind();
            return Inner.ExecuteScalar();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }

        private void Bind()
        {
            Inner.Parameters.Clear();
            foreach (OleDbParameter p in Parameters)
                Inner.Parameters.Add(new SqliteParameter { Value = p.Value ?? DBNull.Value });
        }

        /// <summary>Access SQL to SQLite's: "Delete * from" and T-SQL "Delete T where", "dbo."/"core." prefixes,
        /// 'true'/'false' compared as text, dates written as text in SQLite's form, "@name" places bound by
        /// position, text columns of a new table or column compared without regard to case, and COUNTER keys numbered by SQLite.</summary>
        internal static string ToSqlite(string sql)
        {
            const RegexOptions ic = RegexOptions.IgnoreCase;
            string s = Regex.Replace(sql, @"^\s*delete\s+\*\s*from\b", "delete from", ic);
            s = Regex.Replace(s, @"^\s*delete\s+(?!from\b)", "delete from ", ic);
            s = Regex.Replace(s, @"=\s*'(true|false)'|'(?:[^']|'')*'|@\w+|\b(?:dbo|core)\.", m =>
                m.Value[0] == '=' ? (m.Groups[1].Value.ToLower() == "true" ? "= 1" : "= 0")
                : m.Value[0] == '\'' ? DateText(m.Value) : m.Value[0] == '@' ? "?" : "", ic);
            if (!Regex.IsMatch(s, @"^\s*(create|alter)\s+table\b", ic)) return s;
            s = Regex.Replace(s, @"\b(?:counter|autoincrement|identity)\b(\s*\(\s*\d+\s*,\s*\d+\s*\))?(\s+(not\s+null\s+)?primary\s+key)?",
                "integer primary key autoincrement", ic);
            return Regex.Replace(s, @"(?<=[\w\]""]\s+)(?:text|varchar|nvarchar|char|nchar|memo|longtext|longchar|ntext|string)\b(\s*\(\s*\d+\s*\))?",
                "$0 collate nocase", ic);
        }

        /// <summary>A quoted date (as DateTime.ToString gives it) in the form that SQLite's date columns are read back in.</summary>
        private static string DateText(string sQuoted)
        {
            DateTime d;
            string s = sQuoted.Substring(1, sQuoted.Length - 2);
            return Regex.IsMatch(s, @"^(\d{4}[-/.]\d{1,2}[-/.]\d{1,2}|\d{1,2}[-/.]\d{1,2}[-/.]\d{4})([ T]\d{1,2}:\d{2}(:\d{2})?(\s*[AP]M)?)?$", RegexOptions.IgnoreCase)
                && DateTime.TryParse(s, out d) ? "'" + d.ToString("yyyy-MM-dd HH:mm:ss") + "'" : sQuoted;
        }
    }

    /// <summary>Fills DataSets from a select and writes their changes back with the commands of an OleDbCommandBuilder.</summary>
    public class OleDbDataAdapter : IDisposable
    {
        internal readonly SqliteDataAdapter Inner = new SqliteDataAdapter();
        internal SqliteCommandBuilder Builder;
        private OleDbCommand m_Select;

        public OleDbDataAdapter(string sql, OleDbConnection conn)
        {
            SelectCommand = new OleDbCommand(sql, conn);
        }

        public OleDbCommand SelectCommand
        {
            get { return m_Select; }
            set
            {
                m_Select = value;
                Inner.SelectCommand = value == null ? null : value.Inner;
            }
        }

        public bool AcceptChangesDuringUpdate
        {
            get { return Inner.AcceptChangesDuringUpdate; }
            set { Inner.AcceptChangesDuringUpdate = value; }
        }

        public int Fill(DataSet ds, string srcTable)
        {
            return Inner.Fill(ds, srcTable);
        }

        public int Update(DataSet ds, string srcTable)
        {
            return Inner.Update(ds, srcTable);
        }

        public int Update(DataTable table)
        {
            return Inner.Update(table);
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    /// <summary>Makes an adapter's insert, update and delete commands from its select, on the select's connection
    /// and transaction; a new builder takes the place of the adapter's earlier one.</summary>
    public class OleDbCommandBuilder
    {
        public OleDbCommandBuilder(OleDbDataAdapter adapter)
        {
            if (adapter.Builder != null) adapter.Builder.Dispose();
            adapter.Builder = new SqliteCommandBuilder(adapter.Inner);
        }
    }
}
