/*
 * Each test gets a new Access file, unit.pks, in its own temp folder. The file has a table T
 * holding two rows: Alpha and beta. The constructor creates the file with CreateMDB, then reopens
 * it through cDBBase with a Jet connection string and inserts the rows. Dispose closes that
 * connection and deletes the folder. The tests compact and back up the file, and run SQL on it
 * through BAS in web mode.
 */
using System;
using System.Data;
using System.IO;
using cJKBasicDB;
using cJKBasicDB.WPks;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>Compacting and backing up a database file (J2), and SQL in web mode on the server file.</summary>
    public class DbTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test instance its own folder, so no test touches another's file.
        /// </summary>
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
            // The CreateMDB handle is closed before cDBBase opens the same file.
            create.CloseMDB();
            m_Db = new cDBBase { ConnType = "MDB", MconnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + m_File + ";Jet OLEDB:Database Password=x" };
            Assert.True(m_Db.DoNonQuery("insert into T (Name, IsDelete, Amount, WriteDate) values ('Alpha', false, 1.5, '" + DateTime.Now + "')"));
            Assert.True(m_Db.DoNonQuery("insert into T (Name, IsDelete, Amount) values ('beta', true, 2)", null, true));
            // The connection is closed here, so each test starts with no connection open on the
            // file.
            m_Db.DoCloseDbConnection();
        }

        public void Dispose()
        {
            m_Db.DoCloseDbConnection();
            Directory.Delete(m_Dir, true);
        }

        private int Count(string sWhere)
        {
            // sWhere is pasted into the SQL as it stands. The scalar result is converted to int.
            return Convert.ToInt32(m_Db.GetExecuteObj("select count(*) from T where " + sWhere));
        }

        [Fact]
        public void CompressAccessKeepsRows()
        {
            // After compacting, the temporary file is gone and both rows are still there.
            Assert.True(PackCompAccess.CompressAccess(m_File, m_File + ".tmp"));
            Assert.False(File.Exists(m_File + ".tmp"));
            Assert.Equal(2, Count("1 = 1"));
            // A source file that does not exist returns false.
            Assert.False(PackCompAccess.CompressAccess(Path.Combine(m_Dir, "none.mdb"), m_File + ".tmp"));
            // A backup copy: it opens with the rows, the source stays, an existing copy is not overwritten.
            Assert.True(PackCompAccess.BackupAccess(m_File, m_File + ".bak"));
            // Count converts its result to int, while the raw scalar read from the backup comes
            // back as a long, 2L. The backup is opened with the bare file path as its connection
            // string.
            Assert.Equal(new object[] { 2, 2L }, new object[] { Count("1 = 1"), new cDBBase { ConnType = "MDB", MconnString = m_File + ".bak" }.GetExecuteObj("select count(*) from T") });
            Assert.False(PackCompAccess.BackupAccess(m_File, m_File + ".bak"));
        }

        [Fact]
        public void WebModeRunsSqlOnTheServerFile()
        {
            BAS webs = new BAS { Url = m_File };
            // DoInsert runs the insert and then select max(ID). It returns 3 because the
            // constructor's two rows took IDs 1 and 2.
            Assert.Equal(3, webs.DoInsert(new[] { "insert into T (Name) values ('Web')", "select max(ID) from T" }));
            Assert.Equal(3, webs.GetSQLDataSet("select * from dbo.T", false).Tables[0].Rows.Count);
            // The field name is found regardless of case: "amount" matches the column Amount.
            Assert.True(webs.GetHaveField("T", "amount"));
            Assert.False(webs.GetHaveField("T", "Nothing"));
            // With ConnType WEB, cDBBase sends its queries through mWebs to the same file.
            cDBBase web = new cDBBase { ConnType = "WEB", mWebs = webs };
            Assert.Equal("Web", web.GetExecuteObj("select Name from T where ID = 3", false));
        }
    }
}
