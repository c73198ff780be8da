using System;
using System.Data;
using System.IO;
using cJKBasicDB;
using cJKBasicDB.WPks;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>The database layer (cDBBase, CreateMDB, PackCompAccess, BAS) on the SQLite stand-in of Jet.</summary>
    public class DbTests : IDisposable
    {
        private readonly string m_Dir = Path.Combine(Path.GetTempPath(), "dbtests-" + Guid.NewGuid().ToString("N"));
        private readonly string m_File;
        private readonly cDBBase m_Db;

        public DbTests()
        {
            Directory.CreateDirectory(m_Dir);
            m_File = Path.Combine(m_Dir, "unit.pks");
            CreateMDB create = new CreateMDB();
            Assert.True(create.CreateNewFile(m_File));
            Assert.True(create.ExecuteSql("Create Table T (ID counter primary key, Name text(50), IsDelete yesno, Amount double, WriteDate datetime)"));
            Assert.True(create.ExistTable("T", m_File));
            create.CloseMDB();
            m_Db = new cDBBase { ConnType = "MDB", MconnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + m_File + ";Jet OLEDB:Database Password=x" };
            Assert.True(m_Db.DoNonQuery("insert into T (Name, IsDelete, Amount, WriteDate) values ('Alpha', false, 1.5, '" + DateTime.Now + "')"));
            Assert.True(m_Db.DoNonQuery("insert into T (Name, IsDelete, Amount) values ('beta', true, 2)", null, true));
            m_Db.DoCloseDbConnection();
        }

        public void Dispose()
        {
            m_Db.DoCloseDbConnection();
            Directory.Delete(m_Dir, true);
        }

        private int Count(string sWhere)
        {
            return Convert.ToInt32(m_Db.GetExecuteObj("select count(*) from T where " + sWhere));
        }

        [Fact]
        public void FileFilledAndReadBack()
        {
            DataSet ds = m_Db.GetSQLDataSet("select * from T order by ID", false, false);
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            Assert.Equal("beta", ds.Tables[0].Rows[1]["Name"]);
            Assert.Equal(true, ds.Tables[0].Rows[1]["IsDelete"]);
            Assert.Equal(DateTime.Today, ((DateTime)ds.Tables[0].Rows[0]["WriteDate"]).Date);
            Assert.Equal("Alpha", m_Db.GetExecuteObj("select Name from T where Name = 'ALPHA'"));
            Assert.Equal(2L, m_Db.GetExecuteObj("select max(ID) from T"));
            DataSet join = m_Db.GetSQLDataSet("select T.Name, D.n from T left join (select IsDelete, count(*) as n from T group by IsDelete) as D on T.IsDelete = D.IsDelete");
            Assert.Equal(2, join.Tables[0].Rows.Count);
            Assert.True(m_Db.GetHaveMDBTable("t"));
            Assert.Equal(1, m_Db.GetIndexColumns("T"));
        }

        [Fact]
        public void AdapterChangesWrittenInOneTransaction()
        {
            DataSet ds = new DataSet();
            var adapter = m_Db.GetOleDbAdapter("select ID, Name as fName, IsDelete, Amount from T", ds, "T");
            ds.Tables["T"].Rows[0]["fName"] = "Gamma";
            ds.Tables["T"].Rows.Add(null, "Delta", false, 4.0);
            ds.Tables["T"].Rows[1].Delete();
            Assert.True(m_Db.UpdateOleDbChange(ds, adapter, "T"));
            Assert.Equal(1, Count("Name = 'gamma'"));
            Assert.Equal(0, Count("Name = 'beta'"));
            Assert.Equal(4.0, m_Db.GetExecuteObj("select Amount from T where Name = 'Delta'"));
            ds.Tables["T"].Rows[0]["Amount"] = 7.0;
            Assert.True(m_Db.UpdateOleDbChange(ds, adapter, "T"));
            Assert.Equal(7.0, m_Db.GetExecuteObj("select Amount from T where Name = 'Gamma'"));

            DataSet ws = m_Db.GetWriteDataSet("select ID, Name, Amount from T", true);
            ws.Tables[0].Rows[0]["Amount"] = 9.0;
            Assert.True(m_Db.UpdateDataSetChange(ws, "select ID, Name, Amount from T", true));
            Assert.Equal(9.0, m_Db.GetExecuteObj("select Amount from T where Name = 'Gamma'"));
        }

        [Fact]
        public void RollbackLeavesNothing()
        {
            DataSet ds = new DataSet();
            var adapter = m_Db.GetOleDbAdapter("select ID, Name from T order by ID", ds, "T");
            Assert.True(m_Db.DoNonQuery("Delete * from T where ID = 2"));
            ds.Tables["T"].Rows[0]["Name"] = "first";
            ds.Tables["T"].Rows[1]["Name"] = "deleted meanwhile";
            Assert.False(m_Db.UpdateOleDbChange(ds, adapter, "T"));
            Assert.Equal(0, Count("Name = 'first'"));

            Assert.True(m_Db.DoOpenDB());
            var tran = m_Db.DBConn.BeginTransaction();
            Assert.True(m_Db.DoNonQuery("insert into T (Name) values ('Epsilon')"));
            tran.Rollback();
            m_Db.DoCloseDbConnection();
            Assert.Equal(0, Count("Name = 'Epsilon'"));
        }

        [Fact]
        public void AccessDeletesRun()
        {
            Assert.True(m_Db.DoNonQuery("Delete * from T where IsDelete = true", null, false));
            Assert.Equal(0, Count("Name = 'beta'"));
            Assert.True(m_Db.DoNonQuery("Delete T where Name = 'alpha'", null, false));
            Assert.Equal(0, Count("1 = 1"));
        }

        [Fact]
        public void MissingTableOrBadPathGivesNullOrFalse()
        {
            Assert.Null(m_Db.GetSQLDataSet("select * from Nowhere"));
            Assert.Null(m_Db.GetExecuteObj("select ID from Nowhere"));
            Assert.Null(m_Db.GetOleDbAdapter("select * from Nowhere", new DataSet(), "Nowhere"));
            Assert.False(m_Db.DoNonQuery("Delete * from Nowhere"));
            Assert.False(m_Db.GetHaveMDBTable("Nowhere"));

            string sBad = Path.Combine(m_Dir, "missing.mdb");
            cDBBase bad = new cDBBase { ConnType = "MDB", MconnString = sBad };
            Assert.False(bad.DoOpenDB());
            Assert.Null(bad.GetSQLDataSet("select * from T"));
            Assert.Null(bad.GetExecuteObj("select count(*) from T"));
            Assert.False(bad.GetHaveMDBTable("T"));
            Assert.False(new CreateMDB().ExistTable("T", sBad));
            Assert.False(File.Exists(sBad));
        }

        [Fact]
        public void CompressAccessKeepsRows()
        {
            Assert.True(PackCompAccess.CompressAccess(m_File, m_File + ".tmp"));
            Assert.False(File.Exists(m_File + ".tmp"));
            Assert.Equal(2, Count("1 = 1"));
            Assert.False(PackCompAccess.CompressAccess(Path.Combine(m_Dir, "none.mdb"), m_File + ".tmp"));
            // A backup copy: it opens with the rows, the source stays, an existing copy is not overwritten.
            Assert.True(PackCompAccess.BackupAccess(m_File, m_File + ".bak"));
            Assert.Equal(new object[] { 2, 2L }, new object[] { Count("1 = 1"), new cDBBase { ConnType = "MDB", MconnString = m_File + ".bak" }.GetExecuteObj("select count(*) from T") });
            Assert.False(PackCompAccess.BackupAccess(m_File, m_File + ".bak"));
        }

        [Fact]
        public void ServerStandInRunsSqlAndRefusesLicence()
        {
            BAS webs = new BAS { Url = m_File };
            Assert.Equal(3, webs.DoInsert(new[] { "insert into T (Name) values ('Web')", "select max(ID) from T" }));
            Assert.Equal(3, webs.GetSQLDataSet("select * from dbo.T", false).Tables[0].Rows.Count);
            Assert.True(webs.GetHaveField("T", "amount"));
            Assert.False(webs.GetHaveField("T", "Nothing"));
            cDBBase web = new cDBBase { ConnType = "WEB", mWebs = webs };
            Assert.Equal("Web", web.GetExecuteObj("select Name from T where ID = 3", false));

            Assert.Equal("nofind", webs.GetUserByMacIP("00-11-22-33-44-55"));
            Assert.Equal("nofind", webs.GetUserKeyInfo("key", "value", ""));
            Assert.Equal("error:nofind", webs.GetLockKeyInfo("key", 0, ""));
            Assert.Equal(0, webs.CheckMenuWarrant(0, "过程管理"));
            Assert.Equal(0, webs.EditUserInfo("{}", 1));
            Assert.Equal(DateTime.MinValue, webs.GetRenewProgramDate("Program", "x.zip"));
            Assert.Equal("", new cJKBasicKey.cLockKeyReader().ReadKeyNumber(0, 20));
        }
    }
}
