// Stands in for System.Data.SqlClient and the SQL Server that keeps the report templates (the setting 模板服务器 of
// CostSetup.XML), which cannot be had: the classes and members that src/ calls hand on to SQLite through
// Mono.Data.Sqlite, on the file that "server=" of the connection string names (its table: stubs/template.sql).
using System.Collections.Generic;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    /// <summary>A connection to the file that "server=" names; a file that is not there is a server not found.</summary>
    public class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();
        private string m_Connect = "";

        public string ConnectionString
        {
            get { return m_Connect; }
            set
            {
                m_Connect = value ?? "";
                Match m = Regex.Match(m_Connect, @"(?:^|;)\s*server\s*=\s*([^;]*)", RegexOptions.IgnoreCase);
                Inner.ConnectionString = "Data Source=" + OleDbConnection.FileName(m.Groups[1].Value) + ";FailIfMissing=True";
            }
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            Inner.Open();
        }

        public SqlTransaction BeginTransaction()
        {
            return new SqlTransaction(Inner.BeginTransaction());
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    /// <summary>A transaction on an open connection, as the OleDb stand-in's.</summary>
    public class SqlTransaction : OleDbTransaction
    {
        internal SqlTransaction(SqliteTransaction tran) : base(tran)
        {
        }
    }

    /// <summary>A value for an "@name" place in a command, bound by its name as SQL Server does.</summary>
    public class SqlParameter : OleDbParameter
    {
        public SqlParameter(string name, object value) : base(name, value)
        {
        }
    }

    /// <summary>The parameters of a command.</summary>
    public class SqlParameterCollection : List<SqlParameter>
    {
        public SqlParameter AddWithValue(string name, object value)
        {
            SqlParameter p = new SqlParameter(name, value);
            Add(p);
            return p;
        }
    }

    /// <summary>One SQL statement, run on the connection's file with its parameters bound by name.</summary>
    public class SqlCommand : IDisposable
    {
        internal readonly SqliteCommand Inner = new SqliteCommand();
        private SqlConnection m_Conn;
        private SqlTransaction m_Tran;

        public SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        public string CommandText
        {
            get { return Inner.CommandText; }
            set { Inner.CommandText = value; }
        }

        public SqlConnection Connection
        {
            get { return m_Conn; }
            set
            {
                m_Conn = value;
                Inner.Connection = value == null ? null : value.Inner;
            }
        }

        public SqlTransaction Transaction
        {
            get { return m_Tran; }
            set
            {
                m_Tran = value;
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
            foreach (SqlParameter p in Parameters)
                Inner.Parameters.Add(new SqliteParameter(p.ParameterName, p.Value ?? DBNull.Value));
        }
    }
}
