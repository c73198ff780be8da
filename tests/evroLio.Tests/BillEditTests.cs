using System;
using System.IO;
using System.Linq;
using cJKBasicTableMould;
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>Editing the bill of quantities (J8) and copying bill items between unit projects (J9).</summary>
    public class BillEditTests
    {
        // The quota library bound and the bill library's code length read, as the program does before editing.
        private static cValidFloor OpenBound(string sql = null)
        {
            cValidFloor f = TestSupport.OpenSample(sql);
            f.SetRationDB(f.GetAppiotDBTable((int)TablesType.Fare, null));
            Assert.True(f.PathBillDB.GetBOQDBInfo(f));
            return f;
        }

        [Fact]
        public void J8_BillOfQuantitiesEdited()
        {
            cValidFloor f = OpenBound();
            CostProject pj = f.NowProject;
            Assert.True(f.gCalculateDept.RefurbishProject());
            // A division under the root, then the library's bill 010501001 垫层 under it: numbered after B4's 010501001001.
            string divID = f.AddItemDept(new cDept { Name = "砌筑工程", pStype = 1 }, "Ba", DataType.DeptChild, -1);
            cDept bill = new cDept();
            Assert.True(f.PathBillDB.BillToDept("010501001", bill));
            Assert.Equal(new object[] { "垫层", "m3", 50 }, new object[] { bill.Name, bill.Unit, bill.pStype });
            string billID = f.AddItemDept(bill, divID, DataType.DeptChild, -1);
            Assert.Equal(new[] { "B6", "B7", "Ba", "B6", "010501001002" }, new[] { divID, billID, f.fDepts[divID].ParentID, bill.ParentID, bill.ID });
            Assert.False(f.CheckRepeatBillCode(null));

            // A quota item typed with a labour factor takes the library's name, unit and resources.
            cTask t = f.InputTask("5-1 R*1.2", "", null, "", 1);
            Assert.Equal(new object[] { "5-1 R*1.2", "混凝土垫层", "m3", 1.2 }, new object[] { t.Code, t.Name, t.Unit, t.Rmodu });
            Assert.Equal(new[] { "00001:1", "C0001:0.3", "C0002:0.5" }, t.ReTasks.Select(r => r.ref_ID + ":" + r.Amount));
            // The factor goes onto the labour row.
            Assert.Equal(new[] { 1.2, 1, 1 }, t.ReTasks.Select(r => r.Modulus));
            // A code typed as "2" after 5-1 is 5-2 of the same library.
            Assert.Equal("5-2", f.InputTask("2", "", null, "5-1", 1).Code);
            string taskID = f.AddItemTask(t, billID, DataType.cDept, -1);
            Assert.Equal(new[] { "T5", "B7" }, new[] { taskID, t.ParentID });
            Assert.Same(t, Assert.Single(bill.ChildTasks));

            // Its quantity from the bill's (20 m3): "0.5s" is 0.5 × 20.
            bill.Amount = 20;
            Assert.Equal(10, f.gCalculateDept.CalculateTaskAmount(t, "0.5s", false));
            Assert.Equal(10, t.Amount);
            Assert.Equal(12, f.gCalculateDept.CalculateTaskAmount(t, "3*4", false));

            // A brick line from the resource library: the project's resource table takes the brick.
            Assert.False(f.fResources.ContainsKey("C0003"));
            cReTask row = f.TaskAddRes(t, new cReTask { AppResource = f.PathResourceDB.ReadResourceDB("C0003"), Amount = 0.1 }, null);
            Assert.Equal(new[] { "4", "C0003" }, new[] { row.ID, row.ref_ID });
            Assert.Equal(new[] { "标准砖", "千块" }, new[] { f.fResources["C0003"].Name, f.fResources["C0003"].Unit });
            Assert.Same(f.fResources["C0003"], f.RenewResouce("C0003", false));
            // Costed in the session (checked after the removals below).
            Assert.True(f.gCalculateDept.RefurbishProject());

            Assert.Equal(new[] { 0, 0, -1 }, new[] { f.GetNodeType(f.fDepts["Ba"]), f.GetNodeType(f.fDepts[divID]), f.GetNodeType(bill) });
            Assert.Equal(cMouldCase.CASE0, f.GetNodeLockState(bill, false));
            Assert.Equal("按施工图", f.AddBudgetNote(bill, 1, "3", 0, "按施工图").sMark);
            Assert.Null(f.AddBudgetNote(bill, 1, "4", 0, ""));

            // Saved and read back: the new division, bill item and quota item with its four lines.
            Assert.True(new cSaveBudgetFile { NowProject = pj, NowFloor = f }.SavefloorDB(0), string.Join(" | ", TestSupport.Messages));
            cValidFloor g = Reopen(f);
            Assert.Equal(new[] { "砌筑工程", "010501001002", "B7", "5-1 R*1.2" }, new[] { g.fDepts["B6"].Name, g.fDepts["B7"].ID, g.fTasks["T5"].ParentID, g.fTasks["T5"].Code });
            Assert.Equal(new[] { "00001:1", "C0001:0.3", "C0002:0.5", "C0003:0.1" }, g.fTasks["T5"].ReTasks.Select(r => r.ref_ID + ":" + r.Amount));
            Assert.Equal(new double[] { 10, 1.2 }, new[] { g.fTasks["T5"].Amount, g.fTasks["T5"].Rmodu });
            Assert.True(g.fResources.ContainsKey("C0003"));
            Assert.Equal("按施工图", Assert.Single(g.pjaNote, n => n.fPartID == "B7").sMark);

            // Removed: the quota item, then the division with its bill item.
            f.RemoveTask(t);
            Assert.False(f.fTasks.ContainsKey("T5"));
            Assert.Empty(bill.ChildTasks);
            Assert.True(f.DeleFloorDept(divID, 0, 0));
            Assert.True(f.fDepts[divID].IsDele && bill.IsDele);
            // Costed after each edit: the bill item took 10 m3 of (1.2×100 + 0.3×500 + 0.5×50 + 0.1×400) + 10 %; deleted, it leaves the project with its division, to be saved.
            Assert.Equal(new object[] { 3685d, true, 4774d }, new object[] { bill.TotalFare, f.GetNeedSave(""), f.gCalculateDept.RefurbishProject() ? f.SubstantialityFare : 0 });
            Assert.True(new cSaveBudgetFile { NowProject = pj, NowFloor = f }.SavefloorDB(0), string.Join(" | ", TestSupport.Messages));
            g = Reopen(f);
            Assert.False(g.fDepts.ContainsKey("B6") || g.fDepts.ContainsKey("B7") || g.fTasks.ContainsKey("T5"));

            // A copy of B4 added beside it takes a WOrder of its own, after B5's.
            cDept dup = f.fDepts["B4"].copy_cDept(false, false, false);
            f.AddItemDept(dup, "B2", DataType.DeptChild, -1);
            Assert.Equal(new[] { "001.002.001", "001.002.003" }, new[] { f.fDepts["B4"].vOrder, dup.vOrder });

            // A quota item added as a resource-line kind (cReTask) goes under its bill item as the others do.
            cTask line = f.InputTask("1-2", "", null, "", 1);
            string lineID = f.AddItemTask(line, "B3", DataType.cReTask, -1);
            Assert.Equal(new object[] { line, "B3" }, new object[] { f.fTasks[lineID], line.ParentID });
        }

        private static cValidFloor Reopen(cValidFloor f)
        {
            var g = new cValidFloor { NowProject = f.NowProject };
            g.cGetBudgetFile(f.FilePath);
            Assert.True(new cDBCost { NowProject = f.NowProject, NowFloor = g }.ReadFloorDB(3));
            return g;
        }

        [Fact]
        public void UnknownCodesAndExpressionsThatDoNotEvaluate()
        {
            cValidFloor f = OpenBound();
            // An unknown quota code gives no item; an unknown bill code gives false from BillToDept.
            Assert.Null(f.InputTask("9-9 R*1.2", "", null, "", 1));
            Assert.False(f.PathBillDB.BillToDept("010999999", new cDept()));

            cTask t = f.fTasks["T1"];
            Assert.Equal(0, f.gCalculateDept.CalculateTaskAmount(t, "3*", false));
            Assert.Equal(0, f.gCalculateDept.CalculateTaskAmount(t, "(2+3", false));
            Assert.Equal(10, t.Amount);
            TestSupport.Messages.Clear();
            Assert.Equal(0, f.gCalculateDept.CalculateTaskAmount(t, "2ss", false));
            Assert.Contains("不能有多个S连续", Assert.Single(TestSupport.Messages));
            Assert.Equal(10, t.Amount);
            // A parent reference that does not evaluate sets the quantity to 0.
            Assert.Equal(0, f.gCalculateDept.CalculateTaskAmount(t, "s+", false));
            Assert.Equal(0, t.Amount);

            // A bill's work expression whose entries end in a comma, or name nothing after "=": the others still give their items.
            Assert.Equal(new[] { "5-1", "5-2" }, f.PathBillDB.GetBillExpress("", "01:5-1,X=,01:5-2,", "", "").Select(x => x.Code));
        }

        [Fact]
        public void LockedNodesRefuseEdits()
        {
            // Division B2 write-protected (2), bill item B3 locked (1), as read from the file.
            cValidFloor f = OpenBound("UPDATE PWBSINFO SET LockState = 2 WHERE PartID = 'B2'; UPDATE PWBSINFO SET LockState = 1 WHERE PartID = 'B3';");
            TestSupport.Messages.Clear();
            cDept bill = new cDept();
            Assert.True(f.PathBillDB.BillToDept("010501001", bill));
            Assert.Equal("LOCK", f.AddItemDept(bill, "B2", DataType.DeptChild, -1));
            Assert.Equal("LOCK", f.AddItemTask(f.InputTask("1-2", "", null, "", 1), "B3", DataType.cDept, -1));
            Assert.Equal(2, TestSupport.Messages.Count);
            Assert.Contains("已写保护", TestSupport.Messages[0]);
            Assert.Contains("清单被锁定", TestSupport.Messages[1]);
            Assert.Equal(new[] { 2, 2 }, new[] { f.fDepts["B2"].ChildDepts.Count, f.fDepts["B3"].ChildTasks.Count });
            Assert.Equal(new[] { cMouldCase.CASE0, (cMouldCase)2 }, new[] { f.GetNodeLockState(f.fDepts["B1"], false), f.GetNodeLockState(f.fDepts["B2"], false) });
            // A locked quota item keeps its quantity.
            cTask t = f.fTasks["T1"];
            t.LockState = 1;
            f.ChangeTaskAmountformParent(t, "2s", 1, false);
            Assert.Equal(10, t.Amount);
        }

        [Fact]
        public void RepeatedBillCodes()
        {
            cValidFloor f = OpenBound();
            // Numbered: the same library bill twice under B2 gets 010501001002 and 003 after B4's 001.
            string[] ids = new string[2];
            for (int i = 0; i < 2; i++)
            {
                cDept d = new cDept();
                f.PathBillDB.BillToDept("010501001", d);
                ids[i] = f.AddItemDept(d, "B2", DataType.DeptChild, -1);
            }
            Assert.Equal(new[] { "010501001002", "010501001003" }, ids.Select(k => f.fDepts[k].ID));
            Assert.False(f.CheckRepeatBillCode(null));
            // Repeated codes allowed: the 12-digit code is kept as given, and the repeat is found under B2 only.
            f.m_RepeatBillCode = true;
            cDept e = f.fDepts["B4"].copy_cDept(false, false, false);
            f.AddItemDept(e, "B2", DataType.DeptChild, -1);
            Assert.Equal("010501001001", e.ID);
            Assert.True(f.CheckRepeatBillCode(null));
            Assert.True(f.CheckRepeatBillCode(f.fDepts["B2"]));
            Assert.False(f.CheckRepeatBillCode(f.fDepts["B1"]));
        }

        [Fact]
        public void J9_BillItemsCopiedIntoAnotherUnitProject()
        {
            // Two unit projects of type 2 (PStype: cJoinData pastes bill items only into that type) open in one session;
            // 矩形柱 (B5 with T4) is copied from a to b's 土石方工程.
            cValidFloor a = TestSupport.OpenSample("UPDATE PJInfo SET PStype = 2;");
            CostProject pj = a.NowProject;
            cValidFloor b = TestSupport.OpenSample("UPDATE PJInfo SET PStype = 2;", pj, "target.pks");
            cJoinData jd = pj.mJoinData;
            Assert.Same(jd, pj.mJoinData);
            jd.OriginFloor = a;
            jd.TargetFloor = b;
            Assert.True(jd.AddBudgetObj(a.fDepts["B5"]));
            Assert.False(jd.AddBudgetObj(a.fTasks["T1"]));
            cDept copy = Assert.Single(jd.GetJoinBills());
            Assert.NotSame(a.fDepts["B5"], copy);
            Assert.Equal(new[] { "", "010502001001", "矩形柱" }, new[] { copy.PartID, copy.ID, copy.Name });
            // b already has 010502001001: the repeat is found, and the pasted bill item is numbered 002.
            Assert.True(jd.CheckRepeatBillCode());

            cDept pasted = Assert.Single(jd.PasteOriginDepts("B1", false));
            Assert.Equal(new[] { "B6", "010502001002", "B1", "B5" }, new[] { pasted.PartID, pasted.ID, pasted.ParentID, pasted.p_UpCode });
            cTask t = Assert.Single(pasted.ChildTasks);
            Assert.Equal(new object[] { "T5", "5-2", "B6", 2.0 }, new object[] { t.PartID, t.Code, t.ParentID, t.Amount });
            Assert.Equal(new[] { "00001", "C0001", "C0002", "J0001" }, t.ReTasks.Select(r => r.ref_ID));
            Assert.Equal(new[] { "B5", "B5" }, new[] { a.fTasks["T4"].ParentID, b.fTasks["T4"].ParentID });
            Assert.Equal(5, b.fTasks.Count);
            Assert.Equal(4, a.fTasks.Count);

            // b costed: 矩形柱 979 more under 土石方工程 (770) and in the project (4774).
            Assert.True(b.gCalculateDept.RefurbishProject());
            Assert.Equal(new double[] { 979, 1749, 5753 }, new[] { pasted.TotalFare, b.fDepts["B1"].TotalFare, b.SubstantialityFare });
            Assert.True(new cSaveBudgetFile { NowProject = pj, NowFloor = b }.SavefloorDB(0));
            cValidFloor c = Reopen(b);
            Assert.Equal(new[] { "010502001002", "B1", "B6" }, new[] { c.fDepts["B6"].ID, c.fDepts["B6"].ParentID, c.fTasks["T5"].ParentID });
            Assert.Equal(4, c.fTasks["T5"].ReTasks.Count);

            // Pasted as a stage (PasteProcessDepts, a stage below 120): b's items with a's keys take the stage, the pasted ones not.
            Assert.NotNull(jd.PasteProcessDepts(a.fDepts["B5"], "P1"));
            Assert.Equal(new[] { "P1", "P1", "" }, new[] { b.fDepts["B5"].p_cProce, b.fTasks["T4"].p_cProce, pasted.p_cProce });

            // Pasted again with a's labour at 120: it comes in under a code of its own (00001.1), b's own labour keeps 100.
            a.fResources["00001"].MartPrice = 120;
            jd.OriginState = DataType.p_copy;
            jd.PasteOriginDepts("B1", false);
            Assert.Equal(new[] { 100.0, 120 }, new[] { b.fResources["00001"].MartPrice, b.fResources["00001.1"].MartPrice });
        }
    }
}