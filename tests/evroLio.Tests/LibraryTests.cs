using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using cJKBasicKey;
using cJKBasicTableMould;
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>The libraries: found and bound to a unit project (J6), browsed and edited (J7).</summary>
    public class LibraryTests
    {
        [Fact]
        public void J6_LibrariesFoundAndBoundToTheUnitProject()
        {
            cValidFloor f = TestSupport.OpenSample();
            CostProject pj = f.NowProject;
            // The library list demo.dsu in the database folder: its three libraries, each typed by its file.
            cDataPath group = Assert.Single(pj.gDBTableGroups);
            Assert.Equal("demo", group.SortName);
            Assert.Equal(new[] { TablesType.Rate, TablesType.Fare, TablesType.Resource }, group.IncludedTables.Select(t => t.oTabType).ToArray());
            Assert.Equal(new[] { "demo.qdk", "demo.dem", "demo.clk" }, group.IncludedTables.Select(t => Path.GetFileName(t.VeryPath.Replace('\\', '/'))));
            // Opening the unit project (PCode demo) bound it to the list and read the user variables.
            Assert.Same(group, f.g_DataPath);
            cUserFare uf = Assert.Single(group.gUserFare);
            Assert.Equal(new object[] { "RGTZ", "人工调整系数", 1.0, 1 }, new object[] { uf.uCode, uf.uName, uf.KsModulus, uf.uTabID });

            pj.CorresFloorDBPath(f);
            Assert.Same(group, pj.g_WorkDataTable);
            cDataTable dem = pj.GetAppointTable(TablesType.Fare);
            Assert.Same(group.IncludedTables[1], dem);
            Assert.Equal("", pj.GetNetTablePrefix(TablesType.Fare));
            f.SetRationDB(dem);
            Assert.Same(dem, f.CurrentDB);
            Assert.Same(group.IncludedTables[0], f.PathBillDB);
            Assert.Same(group.IncludedTables[2], f.PathResourceDB);
            // Bound, the bill library's header is read (code length 9): a bill code is looked up.
            cDept bill = new cDept();
            Assert.True(f.PathBillDB.BillToDept("010502001", bill) && bill.Name == "矩形柱");

            // A unit project of another library code: nothing to bind, and CorresFloorDBPath warns.
            f = TestSupport.OpenSample("UPDATE PJInfo SET PCode = 'other';");
            Assert.Null(f.g_DataPath);
            TestSupport.Messages.Clear();
            f.NowProject.CorresFloorDBPath(f);
            Assert.Contains("没有匹配到", Assert.Single(TestSupport.Messages));
            Assert.Null(f.NowProject.g_WorkDataTable);
            Assert.Null(f.PathBillDB);
            Assert.Null(f.InputTask("1-1", "", null, "", 1));
        }

        // The libraries of the opened sample, the quota library bound as the program binds it.
        private static cValidFloor OpenBound()
        {
            cValidFloor f = TestSupport.OpenSample();
            f.SetRationDB(f.GetAppiotDBTable((int)TablesType.Fare, null));
            return f;
        }

        // The same library file opened afresh, to see what was saved.
        private static cDataTable Fresh(cDataTable t, cValidFloor f)
        {
            return new cDataTable { VeryPath = t.VeryPath, oTabType = t.oTabType, ConnType = "MDB", NowProject = f.NowProject, m_DBFloor = f };
        }

        [Fact]
        public void J7_LibraryBrowsedAndEdited()
        {
            cValidFloor f = OpenBound();
            cDataTable dem = f.CurrentDB, qdk = f.PathBillDB, clk = f.PathResourceDB;

            // Catalog: a new branch under 混凝土工程 is stored (ID 3, level 1); a renamed one is saved.
            dem.ReadCalalog();
            Assert.Equal(new[] { "1:土石方工程:0", "5:混凝土工程:0" }, dem.ChildBranchs.Values.Select(b => b.catalogId + ":" + b.CatalogName + ":" + b.Level));
            var nb = new cBranch { ID = -1, ParentID = 2, catalogId = "5A", CatalogName = "现浇构件" };
            dem.AddNewBranch(nb);
            Assert.Equal(new[] { 3, 1 }, new[] { nb.ID, nb.Level });
            Assert.Same(nb, Assert.Single(dem.GetAppointBranch(2).cBranchList));
            dem.GetAppointBranch(1).CatalogName = "土方工程";
            dem.GetAppointBranch(1).bSave = true;
            Assert.True(dem.SaveCatalogs(null, null, false));

            // Items of 混凝土工程; the next free code after 5-2 is 5-3; a new item and a renamed one are saved.
            cBranch b2 = dem.GetAppointBranch(2);
            b2.Records = dem.CreateRecords(b2, "", false);
            Assert.Equal(new[] { "5-1:混凝土垫层:275", "5-2:混凝土矩形柱:445" }, b2.Records.Select(r => r.ID + ":" + r.Name + ":" + r.Price));
            string code = dem.CreateNewID("5-2");
            Assert.Equal("5-3", code);
            Assert.True(dem.CheckRepeat("5-2", false));
            Assert.False(dem.CheckRepeat(code, false));
            var rec = new cRecord { ID = code, StateID = code, Name = "混凝土圈梁", Unit = "m3", Price = 300, WkFare = 100, StFare = 200, OrderNum = 5, State = 1 };
            b2.Records.Add(rec);
            b2.Records[1].Name = "矩形柱";
            b2.Records[1].State = 1;
            dem.SaveChildItems();

            // Composition of 5-1 read; that of 5-3 saved as new ration2 rows after the last (ID 10).
            Assert.Equal(new[] { "00001:1", "C0001:0.3", "C0002:0.5" }, dem.GetTaskRechild("5-1", null, b2.Records[0]).Select(r => r.TaskNumber + ":" + r.Amount));
            rec.BoqPreDeleted = true;
            rec.resources = new List<cReTask> { new cReTask { TaskNumber = "00001", Amount = 1.5 }, new cReTask { TaskNumber = "C0001", Amount = 0.35, fgType = 1 } };
            Assert.True(dem.SaveTaskRechild(new List<cRecord> { rec }));
            Assert.Equal(new[] { "11", "12" }, rec.resources.Select(r => r.sID));

            cDataTable dem2 = Fresh(dem, f);
            dem2.ReadCalalog();
            Assert.Equal(new[] { "土方工程:0", "混凝土工程:0", "现浇构件:1" }, dem2.ChildBranchs.Values.Select(b => b.CatalogName + ":" + b.Level));
            List<cRecord> items = dem2.CreateRecords(dem2.GetAppointBranch(2), "", false);
            Assert.Equal(new[] { "5-1:混凝土垫层", "5-2:矩形柱", "5-3:混凝土圈梁" }, items.Select(r => r.ID + ":" + r.Name));
            Assert.Equal(new double[] { 300, 100, 200 }, new[] { items[2].Price, items[2].WkFare, items[2].StFare });
            Assert.Equal(new[] { "00001:1.5", "C0001:0.35" }, dem2.GetTaskRechild(code, null, items[2]).Select(r => r.TaskNumber + ":" + r.Amount));

            // Lookup tables: a count rule added and saved; an earmark written to a bill item and read back by its ID.
            DataTable rules = qdk.mCountRuleTable;
            Assert.Equal("按设计图示尺寸以体积计算", Assert.Single(rules.Rows.Cast<DataRow>())["RuleMark"]);
            rules.Rows.Add(2, "按设计图示数量计算");
            Assert.True(qdk.SaveBillQuery());
            Assert.Equal("按设计图示数量计算", Fresh(qdk, f).GetCountRuleValue("2"));
            Assert.True(qdk.SaveBillBeWrite(new cRecord { ID = "010101001", eStatusMark = "1" }));
            cEarmark mark = Assert.Single(Fresh(qdk, f).CreateBillBeWrite("010101001", ""));
            Assert.Equal(new[] { "土壤类别", "一类土;二类土;三类土" }, new[] { mark.eMark, mark.optionaValue });

            // Relevance: the quota items of a bill from the quota library; a bill's related branch saved.
            Assert.Equal(new[] { "1-1:人工挖土方", "1-2:土方运输" }, qdk.GetRelevanceTasks("010101001").Select(r => r.Code + ":" + r.Name));
            Assert.Equal("", qdk.GetBillRelevance("010501001"));
            qdk.m_BillRelevanceTable.Rows.Find("010501001")["RelevanceBranchs"] = "B1:2";
            qdk.SaveBillRelevance();
            cRecord rel = Fresh(qdk, f).GetRelevancBranch(new cDept { ShowID = "010501001" });
            Assert.Equal(new object[] { "B1", 2 }, new object[] { rel.Code, rel.OrderNum });

            // Adjustment rules saved and read back.
            Assert.Null(dem.GetAutoAdjust(null));
            dem.mSysTaskAdjusts.Add(new cAutoAdjust { AdjustID = 1, Prompt = "人工×1.1", Content = "(00001)*1.1", SaveState = 1 });
            Assert.True(dem.SaveAutoAdjustDB());
            Assert.Null(dem.GetRangeAdjust(null));
            dem.mSysTaskRanges.Add(new cAutoAdjust { AdjustID = 1, Prompt = "厚度每增1cm", InnerID = "5-1", numStander = 10, numStep = 1, SaveState = 1 });
            Assert.True(dem.SaveRangeAdjust());
            cDataTable dem3 = Fresh(dem, f);
            Assert.Equal(new[] { "人工×1.1", "(00001)*1.1" }, new[] { dem3.GetAutoAdjust("1").Prompt, dem3.GetAutoAdjust("1").Content });
            cAutoAdjust range = dem3.GetRangeAdjust("1");
            Assert.Equal(new object[] { "5-1", 10.0, 1.0 }, new object[] { range.InnerID, range.numStander, range.numStep });

            // Resources: cement; the dumper priced from its machine-shift make-up (1 × 100 + 10 × 12); found by name or by price.
            cResource cement = clk.ReadResourceDB("C0001");
            Assert.Equal(new object[] { "水泥", "t", 500.0, 1 }, new object[] { cement.Name, cement.Unit, cement.MartPrice, cement.SType });
            cResource dumper = clk.ReadResourceDB("J0001");
            Assert.Equal(new[] { "00001:1", "D0001:10" }, dumper.ReTasks.Select(r => r.ref_ID + ":" + r.Amount));
            Assert.Equal(220, dumper.MartPrice);
            Assert.Equal("C0002", clk.GetResuInName(new cResource { Name = "砂", Unit = "m3" }, false));
            Assert.Equal("C0002", clk.GetResuInName(new cResource { Name = "中砂", Unit = "m3", RationPrice = 50 }, false));

            // Mix codes: the grade code of C30, and the code of a concrete C30 with crushed stone.
            clk.CreatePHBInfo();
            Assert.Equal("hb3", clk.GetHNTDQ("C30"));
            var mix = new cBranch { Name = "混凝土", Records = new List<cRecord> { new cRecord { Name = "现浇混凝土 C30 碎石", SType = 6 }, new cRecord { Name = "砂", SType = 1 } } };
            clk.AotoPHBInfo(mix);
            Assert.Equal(new[] { "hnt31000", "" }, mix.Records.Select(r => r.PHBCode));

            Assert.True(dem.GetRaDBState());
            Assert.True(dem.CheckAllowOpen());

            // Item names encrypted and back again, the state row made by the first change: it keeps the library's name in plain text.
            Assert.True(dem.DoNonQuery("delete from RationItem where id = 'state'"));
            Assert.True(dem.DataEncryptData(1));
            Assert.NotEqual("混凝土垫层", dem.GetExecuteObj("select Name from RationItem where id = '5-1'"));
            Assert.True(dem.DataEncryptData(0));
            Assert.Equal(new object[] { dem.Name, "混凝土垫层" }, new[] { "state", "5-1" }.Select(id => dem.GetExecuteObj("select Name from RationItem where id = '" + id + "'")));
            Assert.NotEmpty(dem.Name);
        }

        [Fact]
        public void LockedLibraryRefusedWithoutLicence()
        {
            cValidFloor f = OpenBound();
            // The state row's Remark3: the library name (8 characters) and, after the first four, its lock code.
            cDataTable dem = f.CurrentDB;
            Assert.True(dem.DoNonQuery("update RationItem set Remark3 = 'DEMOLIB1K001' where id = 'state'"));
            Assert.True(dem.GetRaDBState());
            Assert.Equal("LIB1K001", dem.OpenKeyCode);
            TestSupport.Messages.Clear();
            // CheckLockPower refuses: no licence has been read (the licence server's stand-in refuses).
            Assert.False(dem.CheckAllowOpen());
            Assert.Contains(f.NowProject.NowLock.GetWarranttext(), Assert.Single(TestSupport.Messages));
        }
    }
}