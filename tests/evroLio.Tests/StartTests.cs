/*
 * Checks the program's start path against files built in temporary work folders: reading the base
 * settings, creating cost, fee and exchange database files, and running Program.Main on a sample
 * project. Tests that need settings call WorkFolder, which writes ProgramSetup.XML beside the
 * program with its 库路径 pointing at a fresh folder. Each of those tests deletes that file in a
 * finally block, so no later test reads a stale folder. Database files come from the data folder's
 * SQL scripts through TestSupport.MakeDb.
 */
using System;
using System.IO;
using System.Windows.Forms;
using cJKBasicDB;
using cJKBasicKey;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>The start (Program), the settings (J1) and new database files (J2).</summary>
    public class StartTests
    {
        // ReadBaseSetup reads ProgramSetup.XML beside the program, that is in the test host's folder:
        // each test that needs it points its 库路径 at its own work folder there and takes it away after.
        private static readonly string ProgramSetup = Path.Combine(Application.StartupPath, "ProgramSetup.XML");

        /// <summary>
        /// Each name ending in the case-sensitive suffix .XML is copied from the data folder as it
        /// is; any other name is built as a database from data/&lt;name&gt;.sql. The new folder is
        /// then written into ProgramSetup.XML, overwriting what was there, so the caller must
        /// delete that file when done.
        /// </summary>
        private static string WorkFolder(params string[] dataFiles)
        {
            string dir = TestSupport.NewDir();
            foreach (string f in dataFiles)
            {
                if (f.EndsWith(".XML")) File.Copy(Path.Combine(TestSupport.DataDir, f), Path.Combine(dir, f));
                else TestSupport.MakeDb(Path.Combine(TestSupport.DataDir, f + ".sql"), Path.Combine(dir, f));
            }
            File.WriteAllText(ProgramSetup, "<?xml version=\"1.0\" encoding=\"utf-8\"?><设置><库路径 Path=\"" + dir + "\" /></设置>");
            return dir;
        }

        private static bool HasTable(string file, string table)
        {
            return new CreateMDB().ExistTable(table, file);
        }

        [Fact]
        public void BaseSetupReadFromTheWorkFolder()
        {
            try
            {
                string dir = WorkFolder("CostSetup.XML");
                // An empty settings database is put in place so that ReadBaseSetup finds one to
                // bring up to date; the mFareTemplate check below depends on this.
                File.WriteAllBytes(Path.Combine(dir, "CostSetup.ind"), new byte[0]);
                CostProject pj = new CostProject();
                pj.ReadBaseSetup();
                // SysWorkPath comes from the 库路径 entry that WorkFolder wrote.
                Assert.Equal(dir, pj.SysWorkPath);
                Assert.Equal("43", pj.AreaState);
                Assert.Equal("湖南", pj.AreaName);
                Assert.Equal("示例单位", pj.CompanyName);
                Assert.Equal(22, pj.DefRowHeight);
                Assert.Equal(dir + "\\CostSetup.ind", pj.IndFile);
                // The settings database is brought up to date where it exists; the register is made in Project state.
                Assert.True(HasTable(Path.Combine(dir, "CostSetup.ind"), "mFareTemplate"));
                Assert.True(HasTable(Path.Combine(dir, "JkRegister.hist"), "OpenFileInfo"));

                // Settings read and written through the setup file of the work folder.
                Assert.Equal(3, pj.GetDigitalNumber("m3"));
                // 10m3 is expected to take the same three decimals as m3.
                Assert.Equal(3, pj.GetDigitalNumber("10m3"));
                Assert.Equal(2, pj.GetDigitalNumber("kg"));
                pj.WriteUserInfo("", "LastFile", "a.pks");
                // A fresh session with only SysWorkPath set reads the value back from the work
                // folder's file. The value was written under an empty section name but is expected
                // under 清单计价.
                Assert.Equal("a.pks", new CostProject { SysWorkPath = dir }.GetUserXmlInfo("清单计价", "LastFile"));
                Assert.Equal("", pj.mSetup.GetWorkPath("其它", false));
                var xmlFiles = pj.mSetup.GetXMLFiles();
                Assert.Equal(".hnzb", Assert.Single(xmlFiles).Ext);
                cValidFloor floor = new cValidFloor();
                floor.cSetParameter(1, 5);
                pj.mSetup.WriteXmlNode(null, "参数设置;P1", "v", "300");
                Assert.True(pj.mSetup.ReadDefaultSetUp(floor));
                Assert.Equal(2, floor.GetUnitType(35));
                Assert.Equal(5, floor.GetUnitType(1));
                pj.mSetup.WriteXmlNode(null, "常用目录;定额", "Path", dir);
                pj.mSetup.SaveXMLDoc();
                // A separate cSetupInfo on the same file sees the path, so this checks what
                // SaveXMLDoc wrote to disk rather than the in-memory document.
                Assert.Equal(dir, new cSetupInfo { SetupFile = dir + "\\CostSetup.XML" }.GetWorkPath("定额", false));

                // Without CostSetup.XML the texts are empty and the settings database takes its default name.
                File.Delete(Path.Combine(dir, "CostSetup.XML"));
                pj = new CostProject();
                pj.ReadBaseSetup();
                Assert.Equal("", pj.AreaState);
                Assert.Equal("", pj.AreaName);
                Assert.Equal(dir + "\\CostSetup.ind", pj.IndFile);
            }
            finally
            {
                // Removed even when an assertion fails, so the next test does not start from this
                // test's folder.
                File.Delete(ProgramSetup);
            }
        }

        [Fact]
        public void CostFileCreatedThenCompleted()
        {
            string dir = TestSupport.NewDir();
            string file = Path.Combine(dir, "unit.pks");
            CareteOrTidyMDB mdb = new CareteOrTidyMDB { NowProject = new CostProject() };
            Assert.True(mdb.CreateCostFile(file, false));
            foreach (string t in new[] { "PJInfo", "PWBSINFO", "Task_Engine", "Task_Resource", "Data_Resource", "Data_FareRecord", "Data_FareExpres", "Dept_FareSetup", "Data_Formulas", "DataMarks", "PfDictionary", "Sche_Phase", "Sche_Budget", "Sche_Resource", "Data_ResultFare", "FarePro", "ResouceTax", "PHB_Resource" })
            {
                Assert.True(HasTable(file, t), t);
            }
            // Creating unit.pks with false is expected to also make unit.back beside it, holding a
            // backups table.
            Assert.True(HasTable(Path.Combine(dir, "unit.back"), "backups"));

            // On an older file only what is missing is added: its rows stay.
            string old = Path.Combine(dir, "old.pks");
            cDBBase db = new cDBBase { ConnType = "MDB", MconnString = old };
            CreateMDB create = new CreateMDB();
            // The older file holds only a two-column PJInfo; its row is added next through a
            // separate connection.
            Assert.True(create.CreateNewFile(old) && create.ExecuteSql("CREATE TABLE PJInfo (ProjId INTEGER PRIMARY KEY, PName TEXT)"));
            create.CloseMDB();
            Assert.True(db.DoNonQuery("insert into PJInfo (ProjId, PName) values (1, 'Old')"));
            Assert.True(new CareteOrTidyMDB().CreateCostFile(old, true));
            // The row surviving shows that the existing PJInfo was kept, while the missing tables
            // such as Task_Engine were added.
            Assert.Equal("Old", db.GetExecuteObj("select PName from PJInfo where ProjId = 1"));
            Assert.True(HasTable(old, "Task_Engine"));

            // The header of a new floor is saved, then saved again, into a file made with NoIndex.
            string fresh = Path.Combine(dir, "fresh.pks");
            Assert.True(new CareteOrTidyMDB().CreateCostFile(fresh, true));
            CostProject pj = new CostProject();
            cValidFloor floor = new cValidFloor { NowProject = pj };
            floor.cGetBudgetFile(fresh);
            floor.ConnType = "MDB";
            cSaveBudgetFile save = new cSaveBudgetFile { NowProject = pj, NowFloor = floor, ConnType = "MDB", MconnString = fresh };
            Assert.True(save.SavePjInfo(""));
            floor.gName = "Renamed";
            Assert.True(save.SavePjInfo(""));
            cDBBase fdb = new cDBBase { ConnType = "MDB", MconnString = fresh };
            Assert.Equal("Renamed", fdb.GetExecuteObj("select PName from PJInfo"));
            // Two saves leave one row, so the second save updates the header instead of adding
            // another. The count comes back as a long, hence 1L.
            Assert.Equal(1L, fdb.GetExecuteObj("select count(*) from PJInfo"));

            // A fee file and the structural-design exchange file.
            string fare = Path.Combine(dir, "fare.qfd");
            Assert.True(new CareteOrTidyMDB().CreateQFareFile(fare, false));
            foreach (string t in new[] { "PfDictionary", "FarePro", "ResouceTax", "FareInfo" }) Assert.True(HasTable(fare, t), t);
            string pk = Path.Combine(dir, "pkpm.mdb");
            Assert.True(new CareteOrTidyMDB().CreatePKPM9(pk));
            foreach (string t in new[] { "工程属性表", "单项工程信息表", "分部分项工程量清单表", "定额子目表", "子目工料机表", "工料机汇总表", "人工汇总表", "暂估资源表" }) Assert.True(HasTable(pk, t), t);
        }

        [Fact]
        public void StartCalculatesTheSampleAndRefusesAMissingFile()
        {
            // Any message box that Main opens is closed with Cancel, so the test does not block.
            TestSupport.AnswerMessageBoxes();
            // The console writers are saved so they can be restored both after the Main calls and,
            // on failure, in finally.
            TextWriter oldOut = Console.Out, oldErr = Console.Error;
            StringWriter output = new StringWriter(), errors = new StringWriter();
            try
            {
                // The folder holds the settings, the settings database, the four libraries and the
                // sample project, and ProgramSetup.XML points at it.
                string dir = WorkFolder("CostSetup.XML", "CostSetup.ind", "demo.dsu", "demo.dem", "demo.qdk", "demo.clk", "sample.pks");
                string file = Path.Combine(dir, "sample.pks");
                Console.SetOut(output);
                Console.SetError(errors);
                Assert.Equal(0, Program.Main(new[] { file }));
                // With no argument, or with a file that is absent, Main returns 1 and writes the
                // reason to the error stream.
                Assert.Equal(1, Program.Main(new string[0]));
                Assert.Equal(1, Program.Main(new[] { Path.Combine(dir, "none.pks") }));
                // Restored before asserting, so the captured text below holds only what the three
                // Main calls wrote.
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
                // Direct cost 4340 (earthwork 500 + 200, concrete 2750 + 890) and a management fee of 10 %.
                Assert.Equal("Project total: 4774.00\n0101 土石方工程: 770.00\n0105 混凝土工程: 4004.00\n", output.ToString().Replace("\r", ""));
                Assert.Contains("No unit-project file given.", errors.ToString());
                Assert.Contains("File not found: " + Path.Combine(dir, "none.pks"), errors.ToString());
                // Main is expected to write its results into the file: the total into PJInfo.HJF
                // and the concrete part's 4004 into part B2.
                Assert.Equal(4774.0, Convert.ToDouble(new cDBBase { ConnType = "MDB", MconnString = file }.GetExecuteObj("select HJF from PJInfo")));
                Assert.Equal(4004.0, Convert.ToDouble(new cDBBase { ConnType = "MDB", MconnString = file }.GetExecuteObj("select TotalFare from PWBSINFO where PartID = 'B2'")));
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetError(oldErr);
                File.Delete(ProgramSetup);
            }
        }
    }
}
