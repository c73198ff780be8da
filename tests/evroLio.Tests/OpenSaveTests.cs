using System;
using System.IO;
using System.Linq;
using cJKBasicDB;
using cJKBasicKey;
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>Open, save and back up a unit project (J3, J4, J5), filings and subjects (J19), audit results (J20), on the sample of data/README.md.</summary>
    public class OpenSaveTests
    {
        // A project as the start makes it, working in dir.
        private static CostProject Project(string dir)
        {
            var pj = new CostProject { gProgramState = seldaNiaClassAlly.EngineWorkState.Project, SysWorkPath = dir, SysDBPath = dir };
            pj.mSetup.SetupFile = Path.Combine(TestSupport.DataDir, "CostSetup.XML");
            return pj;
        }

        // The sample made as file in dir (sql, when given, run on it after).
        private static string Sample(string dir, string name = "sample.pks", string sql = null)
        {
            string file = Path.Combine(dir, name);
            TestSupport.MakeDb(Path.Combine(TestSupport.DataDir, "sample.pks.sql"), file);
            if (sql != null)
            {
                File.WriteAllText(file + ".sql", sql);
                TestSupport.MakeDb(file + ".sql", file);
            }
            return file;
        }

        // Opens file into a new floor as the start does.
        private static cValidFloor Open(CostProject pj, string file, int level = 3)
        {
            var floor = new cValidFloor { NowProject = pj };
            floor.cGetBudgetFile(file);
            pj.mSetup.ReadDefaultSetUp(floor);
            Assert.True(new cDBCost { NowProject = pj, NowFloor = floor }.ReadFloorDB(level));
            return floor;
        }

        private static cSaveBudgetFile Saver(cValidFloor f) => new cSaveBudgetFile { NowProject = f.NowProject, NowFloor = f };

        private static object Value(string file, string sql) => new cDBBase { ConnType = "MDB", MconnString = file }.GetExecuteObj(sql);

        // What a reopened floor must give back: the tree, the items with their resource rows, the resources and the fee table.
        private static string[] Content(cValidFloor f)
        {
            return f.fDepts.Values.Where(d => !d.IsDele).OrderBy(d => d.PartID).Select(d => $"{d.PartID} {d.ParentID} {d.ID} {d.Name} {d.Unit} {d.Amount} {d.pStype} {d.ParentDept?.PartID}")
                .Concat(f.fTasks.Values.Where(t => !t.IsDele).OrderBy(t => t.PartID).Select(t => $"{t.PartID} {t.ParentID} {t.ID} {t.Name} {t.Amount} {t.ParentDept?.PartID} " + string.Join(",", t.g_Res.Select(r => r.ref_ID + "*" + r.Amount))))
                .Concat(f.fResources.Values.OrderBy(r => r.ID).Select(r => $"{r.ID} {r.Name} {r.Standard} {r.Unit} {r.SType} {r.MartPrice} {r.RationPrice}"))
                .Concat(f.FareTab.GetFareItems().Values.OrderBy(i => i.ItemCode).Select(i => $"{i.ItemCode} {i.ItemName} {i.gItemCName} {i.PinYin} {i.gFomul} {i.gModulus}")).ToArray();
        }

        [Fact]
        public void J3_J4_UnitProjectSavedAsANewFileAndReopenedEqual()
        {
            TestSupport.AnswerMessageBoxes();
            string dir = TestSupport.NewDir(), copy = Path.Combine(dir, "copy.pks");
            // A formula for B3's quantity and a mark on B4 besides the sample.
            string file = Sample(dir, sql: "INSERT INTO Data_Formulas (FormulaID, PartID, GclName, GclExpress, GclAmount, GclOrder, bDel) VALUES ('1', 'B3', '基坑', '2*5', 10, 1, 0);"
                + "INSERT INTO DataMarks (ID, PartID, TermID, mNode, DateType, ItemType, vSeat) VALUES ('1', 'B4', '', '注', 0, 1, 4);");
            cValidFloor f = Open(Project(dir), file);
            Assert.Equal("示例工程", f.PjName);
            // Project information: written into the file's header at once, read from the header alone.
            Assert.True(f.WritePjInfoValue("JZMJ", "120", true));
            Assert.Equal(new[] { "120", null }, new[] { Open(Project(dir), file, 0).GetPjInfoValue("jzmj", false), f.GetPjInfoValue("GCZJ", true) });
            Assert.True(f.gCalculateDept.RefurbishProject());
            f.cGetBudgetFile(copy);
            Assert.True(Saver(f).SaveConvertFile(false));
            Assert.False(f.GetNeedSave(""));

            cValidFloor g = Open(Project(dir), copy);
            Assert.Equal(Content(f), Content(g));
            Assert.Equal(new[] { "1 基坑 2*5 10" }, g.fDepts["B3"].ᜌ("", false).Select(x => $"{x.ChildNum} {x.ref_Expre} {x.Express} {x.actualValue}"));
            Assert.Equal(new[] { "B4 注" }, g.AllMarks.Select(m => m.PartID + " " + m.mNode));
            Assert.Equal(new object[] { "示例工程", 100d, "120" }, new object[] { g.PjName, g.ProjectArea, g.GetPjInfoValue("JZMJ", false) });
            Assert.Equal(1L, Value(copy, "select count(*) from PJInfo"));
            // Calculated again, the results read back with it are not added to.
            Assert.Equal(4774d, g.gCalculateDept.RefurbishProject() ? g.SubstantialityFare : 0);
            // Relinked as after a recovery: the same tree with no child twice, quantities to their unit's digits (m3: 3), precision 6 at least.
            g.ReorganizeData();
            Assert.Equal(Content(f), Content(g));
            Assert.Equal(new[] { 2, 2, 3, 6 }, new[] { g.fDepts["B2"].ChildDepts.Count, g.fDepts["B3"].ChildTasks.Count, g.fTasks["T1"].Digits, g.fDepts["B3"].Precision });

            // Read by levels: the tree and items first, their resource rows and formulas when the floor is completed.
            cValidFloor h = Open(Project(dir), copy, 1);
            Assert.Equal(new[] { 6, 4, 4, 0 }, new[] { h.fDepts.Count, h.fTasks.Count, h.fResources.Count, h.fTasks.Values.Sum(t => t.g_Res?.Count ?? 0) });
            h.ReadCompleteDB(3, OpenBudgetType.Form);
            Assert.Equal(Content(f), Content(h));
            Assert.Single(h.fDepts["B3"].ᜌ("", false));
        }

        [Fact]
        public void J4_CalculatedEditedAndDeletedItemsSavedInPlace()
        {
            TestSupport.AnswerMessageBoxes();
            // The header row of this file has ProjId 5: saves update that row.
            string dir = TestSupport.NewDir(), file = Sample(dir, sql: "UPDATE PJInfo SET ProjId = 5;");
            cValidFloor f = Open(Project(dir), file);
            Assert.True(f.gCalculateDept.RefurbishProject());
            Assert.True(f.GetNeedSave(""));
            Assert.True(Saver(f).SavefloorDB(0));
            Assert.False(f.GetNeedSave(""));
            // Divisions keep their totals, bill and quota items their unit prices (data/README.md).
            Assert.Equal(new object[] { 4774.0, 4004.0, 489.5, 489.5, 200.0, 4774.0 }, new[] { "select TotalFare from PWBSINFO where PartID = 'Ba'", "select TotalFare from PWBSINFO where PartID = 'B2'",
                "select TotalFare from PWBSINFO where PartID = 'B5'", "select TotalFare from Task_Engine where PartID = 'T4'", "select WkFare from Task_Engine where PartID = 'T4'", "select HJF from PJInfo where ProjId = 5" }.Select(q => Value(file, q)));

            // The header's progress items alone (NowCourse 90: in progress).
            Assert.True(Saver(f).SavePjInfo("schedule"));
            Assert.Equal(new object[] { 1L, 90L }, new[] { "select count(*) from PJInfo", "select NowCourse from PJInfo where ProjId = 5" }.Select(q => Value(file, q)));

            // Edited: T1 takes 0.2 台班 of the dumper, T2's quantity becomes half its bill item's, cement costs 550; deleted: B5 with its T4.
            f.TaskAddRes(f.fTasks["T1"], new cReTask { AppResource = f.fResources["J0001"], Amount = 0.2 }, null);
            f.ChangeTaskAmountformParent(f.fTasks["T2"], "0.5*S", 0, false);
            f.fResources["C0001"].MartPrice = 550;
            Assert.True(f.DeleFloorDept("B5", 0, 2));
            Assert.True(f.GetNeedSave(""));
            Assert.True(Saver(f).SavefloorDB(0));
            cValidFloor g = Open(Project(dir), file);
            Assert.False(g.fDepts.ContainsKey("B5") || g.fTasks.ContainsKey("T4"));
            Assert.Equal(new[] { "00001*0.5", "J0001*0.2" }, g.fTasks["T1"].g_Res.Select(r => r.ref_ID + "*" + r.Amount));
            Assert.Equal(new[] { 5d, 550 }, new[] { g.fTasks["T2"].Amount, g.fResources["C0001"].MartPrice });
            Assert.Equal(new object[] { 1L, 5L, 3L, 0L }, new[] { "select count(*) from PJInfo", "select count(*) from PWBSINFO", "select count(*) from Task_Engine", "select count(*) from Task_Resource where PartID = 'T4'" }.Select(q => Value(file, q)));
        }

        [Fact]
        public void J19_FilingTotalsSummedOverTwoUnitFiles()
        {
            TestSupport.AnswerMessageBoxes();
            string dir = TestSupport.NewDir();
            CostProject pj = Project(dir);
            var subject = new CostSubject { CommonID = 1 };
            pj.AddCostSublect(subject, true);
            Assert.Same(subject, pj.ActiveSubject);
            // The second file: header row 5, 50 m2, cement at 550 (4983 in all, CalculateTests).
            string fa = Sample(dir), fb = Sample(dir, "b.pks", "UPDATE PJInfo SET ProjId = 5, PjArea = 50; UPDATE Data_Resource SET MartPrice = 550 WHERE ResourceID = 'C0001';");
            cValidFloor a = Open(pj, fa), b = Open(pj, fb);
            Assert.True(a.gCalculateDept.RefurbishProject() && b.gCalculateDept.RefurbishProject());

            CostFiling filing = a.BulidFiling();
            Assert.True(filing.AddCostFloor(b, true) && filing.AddCostFloor(b, false));
            Assert.Equal(new[] { a, b }, filing.g_ChildFloors);
            Assert.Same(b, filing.ActiveFloor);
            Assert.Same(filing, b.ParentFiling);
            Assert.Equal(new object[] { "示例工程", dir, 2 }, new object[] { filing.PjName, filing.g_Directory, filing.CheckFloors() });
            filing.CalculateTolFare();
            Assert.Equal(new[] { 9757d, 9757, 150, new FileInfo(fa).Length + new FileInfo(fb).Length }, new[] { filing.CostTotal, filing.GetTolCollectFare(""), filing.GetJZMJ(), filing.GetCollectSize() });
            // A file listed but not loaded (as the register gives it) counts with its stored total.
            Assert.Equal(4774d, new cValidFloor { NowProject = pj, DBSourCeFile = fa, SumCollectFare = 4774 }.BulidFiling().GetTolCollectFare(""));
            filing.SetAttribute("JFDW", "业主");
            Assert.Equal(new object[] { "业主", (int)EnmDataSaveState.NeedSaveInfor }, new object[] { filing.OwnerName, filing.SaveState });

            // The subject keeps one filing a directory and project name; its plans are numbered.
            Assert.Same(filing, subject.AddFiling(filing));
            Assert.Same(filing, subject.AddFiling(new cValidFloor { NowProject = pj, Name = "示例工程", DBSourCeFile = fb }.BulidFiling()));
            Assert.Same(filing, subject.FindFiling(filing));
            // Another project, its period ID the same (0) as the first's, is the one added and given back.
            CostFiling other = new cValidFloor { NowProject = pj, Name = "乙工程", DBSourCeFile = fb }.BulidFiling();
            Assert.Same(other, subject.AddFiling(other));
            Assert.Equal(new[] { 1, 2, 1 }, new[] { new cBasicPlan(), new cBasicPlan(), new cBasicPlan { PlanKey = "1#1" } }.Select(p => subject.AddPlanMouth(p, PlanDataType.Total)));
            subject.RemoveFiling(filing);
            Assert.Null(subject.FindFiling(filing));

            // The project keeps the files it opened; the first is the active one while no subject has an active filing.
            Assert.Equal(new[] { a, b }, pj.g_OpenFloors);
            Assert.Same(b, pj.GetOpenFloor(fb));
            Assert.Same(a, pj.GetActiveFloor());
            subject.ActiveFiling = filing;
            Assert.Same(b, pj.GetActiveFloor());
            File.Delete(fb);
            Assert.Equal(-1, filing.CheckFloors());
        }

        [Fact]
        public void J4_SavedFileRegisteredListedAsAFilingAndRemoved()
        {
            TestSupport.AnswerMessageBoxes();
            // Named, as the program names its files, after the project; the path as the program writes it.
            string dir = TestSupport.NewDir(), file = dir + "\\示例工程.pks", register = Path.Combine(dir, "JkRegister.hist");
            Sample(dir, "示例工程.pks");
            Assert.True(new CareteOrTidyMDB().CreateFRegister(register));   // as CostProject.ReadBaseSetup makes it
            cValidFloor f = Open(Project(dir), file);
            Assert.True(f.gCalculateDept.RefurbishProject());
            Assert.True(Saver(f).SavefloorDB(0));
            Assert.Equal(new object[] { "示例工程", file, 4774.0, 100.0 }, new[] { "FName", "FPath", "PSumFare", "PArea" }.Select(c => Value(register, "select " + c + " from OpenFileInfo")));
            // Removed by its path, registered again by the next save.
            Assert.True(new cEngineDB { NowProject = f.NowProject }.DeleteRegister(file));
            Assert.Equal(0L, Value(register, "select count(*) from OpenFileInfo"));
            Assert.True(Saver(f).SavefloorDB(0));

            CostProject pj = Project(dir);
            new cEngineDB { NowProject = pj }.FullRegisterFile("", "");
            CostFiling filing = Assert.Single(pj.ActiveSubject.g_Filings);
            Assert.Equal(new object[] { "示例工程", dir, file, 4774.0, 100.0 }, new object[] { filing.PjName, filing.g_Directory, filing.ActiveFloor.GetFilePath(), filing.CostTotal, filing.tolArea });
            Assert.True(pj.DeleOpenedFile(filing, true));
            Assert.Empty(pj.ActiveSubject.g_Filings);
            Assert.Equal(0L, Value(register, "select count(*) from OpenFileInfo"));
            Assert.True(File.Exists(file));
            // Not only moved: the file goes too (its folder stays, being named otherwise).
            Assert.True(pj.DeleOpenedFile(f.BulidFiling(), false));
            Assert.False(File.Exists(file));
            Assert.True(Directory.Exists(dir));
        }

        [Fact]
        public void J5_BackupRecoveredCopiedAndZipped()
        {
            string dir = TestSupport.NewDir(), file = Path.Combine(dir, "sample.pks");
            CostProject pj = Project(dir);
            // The sample bound to the libraries of data/ (its PCode names their list).
            cValidFloor f = TestSupport.OpenSample(pj: pj);
            TestSupport.AnswerMessageBoxes(System.Windows.Forms.DialogResult.Yes);
            Assert.True(f.gCalculateDept.RefurbishProject());
            cSaveBudgetFile save = Saver(f);
            Assert.True(save.WriteSerializeData(f, null, true));
            // Another project of the folder, its name longer by a letter, keeps its own backup, newer as it is.
            string otherSeri = Path.Combine(dir, "sampleB.seri");
            File.WriteAllText(otherSeri, "");
            File.SetLastWriteTime(otherSeri, DateTime.Now.AddMinutes(1));
            string seri = pj.GetSerializeFile(f);
            Assert.Equal("sample.seri", Path.GetFileName(seri));
            var backs = save.ReadBackDate(f);
            // One record: the total and the number of divisions and items (6 + 4).
            var back = Assert.Single(backs.Rows.Cast<System.Data.DataRow>());
            Assert.Equal(new object[] { 4774.0, 10 }, new object[] { back["FColligate"], Convert.ToInt32(back["xNumber"]) });
            cValidFloor r = save.RecoverSerializeRecord("", back["ID"].ToString());
            Assert.Equal(Content(f), Content(r));
            Assert.Equal(4774d, r.SubstantialityFare);
            Assert.Same(pj.gDBTableGroups.Single(), r.g_DataPath);   // bound again to the libraries
            Assert.True(r.GetNeedSave(""));
            // The file left behind by an unclosed session, newer than the project file: recovered when the user says yes.
            File.SetLastWriteTime(file, DateTime.Now.AddMinutes(-1));
            Assert.Equal(Content(f), Content(save.RecoverSerializeFile(seri, file)));
            // A backup that holds another kind of object is refused before that object is made.
            byte[] copy = File.ReadAllBytes(seri);
            using (var s = File.Create(seri)) new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(s, new System.Text.StringBuilder("x"));
            TestSupport.Messages.Clear();
            Assert.Null(save.RecoverSerializeFile(seri, file));
            Assert.Contains(TestSupport.Messages, m => m.Contains("不允许的类型：System.Text.StringBuilder"));
            File.WriteAllBytes(seri, copy);
            pj.DeleExtraFile(f);
            Assert.Equal(new[] { false, true }, new[] { File.Exists(seri), File.Exists(otherSeri) });
            Assert.True(save.DeleteSerializeRecord(back["ID"].ToString()));
            Assert.Empty(save.ReadBackDate(f).Rows);
            Assert.Equal(Content(f), Content(f.CopyFloor()));

            // A zipped copy of the file beside it, found by the project's name and opened as a budget file.
            cBudgetFile.ZipCostFile(file, ".zip");
            cBudgetFile.ZipCostFile(file, ".zip");   // again within the minute: it takes the first one's place
            FileInfo zip = Assert.Single(cBudgetFile.GetZipFiles(file, "sample", ".zip"));
            Assert.StartsWith("sample_", zip.Name);
            // Unzipped beside the zip as a project file (the intermediate .jkb removed), which opens.
            string unzipped = new cBudgetFile { NowProject = pj }.GetUnZipFile(zip.FullName, "");
            Assert.Equal(new[] { true, false }, new[] { File.Exists(unzipped), File.Exists(Path.ChangeExtension(zip.FullName, ".jkb")) });
            Assert.Equal(Content(Open(Project(dir), file)), Content(Open(Project(dir), unzipped)));
            Assert.Equal(Content(Open(Project(dir), file)), Content(new cBudgetFile { NowProject = Project(dir) }.ActivationBudgetFile(zip.FullName, 3)));

            // Removed for good (a path as this machine writes it): its register row goes, and its folder, named as the file and holding no other.
            string own = Directory.CreateDirectory(Path.Combine(dir, "sample")).FullName, register = Path.Combine(dir, "JkRegister.hist");
            Assert.True(new CareteOrTidyMDB().CreateFRegister(register));
            cValidFloor g = Open(pj, Sample(own));
            Assert.True(Saver(g).SavefloorDB(0) && pj.DeleOpenedFile(g.BulidFiling(), false));
            Assert.Equal(new object[] { 0L, false }, new object[] { Value(register, "select count(*) from OpenFileInfo"), Directory.Exists(own) });
        }

        [Fact]
        public void J20_AuditValuesReadBackFromTheSavedResults()
        {
            TestSupport.AnswerMessageBoxes();
            string dir = TestSupport.NewDir(), file = Sample(dir);
            cValidFloor f = Open(Project(dir), file);
            Assert.True(f.gCalculateDept.RefurbishProject() && Saver(f).SavefloorDB(0));
            var audit = new cDBAuditing { NowFloor = Open(Project(dir), file, 0) };
            // A bill item's fees a m3 (T1 50 + T2 20 direct, 10 % management), a quota item's, a division's in all.
            Assert.Equal(new[] { "F1.1_a 70", "F1.2_a 7", "F1.3_a 77" }, audit.GetAuditFareResult("B3").Select(v => v.Key + " " + v.Value.FareValue));
            Assert.Equal(new[] { 445, 44.5, 489.5 }, audit.GetAuditFareResult("T4").Values.Select(v => v.FareValue));
            Assert.Equal(new[] { 3640, 364d, 4004 }, audit.GetAuditFareResult("B2").Values.Select(v => v.FareValue));
            Assert.Null(audit.GetAuditFareResult("B9"));
        }

        [Fact]
        public void MissingFileNotOpenedAndReadOnlyFloorNotSaved()
        {
            TestSupport.AnswerMessageBoxes(System.Windows.Forms.DialogResult.Yes);
            TestSupport.Messages.Clear();
            string dir = TestSupport.NewDir(), none = Path.Combine(dir, "none.pks");
            CostProject pj = Project(dir);
            var floor = new cValidFloor { NowProject = pj };
            floor.cGetBudgetFile(none);
            Assert.False(new cDBCost { NowProject = pj, NowFloor = floor }.ReadFloorDB(3));
            Assert.Contains(TestSupport.Messages, m => m.Contains("没有找到文件《" + none + "》"));
            Assert.False(File.Exists(none));
            Assert.Null(pj.g_OpenFloors);

            // A file of a later build opens read-only when the user chooses so: nothing is saved or backed up.
            string file = Sample(dir, sql: "UPDATE PJInfo SET BulidVer = 1209000;");
            cValidFloor f = Open(pj, file);
            Assert.True(f.IsReadOnly);
            Assert.True(f.gCalculateDept.RefurbishProject());
            Assert.False(f.GetNeedSave(""));
            Assert.False(Saver(f).SavefloorDB(0) || Saver(f).SavePjInfo("") || Saver(f).WriteSerializeData(f, null, true));
            Assert.Equal(new object[] { 0.0, 0.0 }, new[] { "select HJF from PJInfo", "select TotalFare from PWBSINFO where PartID = 'Ba'" }.Select(q => Value(file, q)));
            Assert.False(File.Exists(Path.Combine(dir, "sample.seri")));
        }
    }
}
