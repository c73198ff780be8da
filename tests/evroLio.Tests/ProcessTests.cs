using System;
using System.IO;
using System.Linq;
using cJKBasicKey;
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>Progress and interim payment (J18) on the sample unit project of data/README.md (B3 挖一般土方 10 m3 at 77).</summary>
    public class ProcessTests
    {
        // The sample calculated and saved as the start does, in a scratch folder.
        private static string Sample()
        {
            string file = TestSupport.MakeDb(Path.Combine(TestSupport.DataDir, "sample.pks.sql"), Path.Combine(TestSupport.NewDir(), "sample.pks"));
            cValidFloor f = Open(file, seldaNiaClassAlly.EngineWorkState.Project);
            Assert.True(f.gCalculateDept.RefurbishProject() && new cSaveBudgetFile { NowProject = f.NowProject, NowFloor = f }.SavefloorDB(0));
            return file;
        }

        // Opened as the windows open it; in progress mode (Gantt) its stages and their values are read too.
        private static cValidFloor Open(string file, seldaNiaClassAlly.EngineWorkState state = seldaNiaClassAlly.EngineWorkState.Gantt)
        {
            TestSupport.AnswerMessageBoxes();
            var pj = new CostProject { gProgramState = state, SysWorkPath = Path.GetDirectoryName(file) };
            pj.mSetup.SetupFile = Path.Combine(TestSupport.DataDir, "CostSetup.XML");
            var floor = new cValidFloor { NowProject = pj };
            floor.cGetBudgetFile(file);
            pj.mSetup.ReadDefaultSetUp(floor);
            floor.ReadCompleteDB(3, OpenBudgetType.Form);
            return floor;
        }

        private static cJkProces Stage(cValidFloor f, string name, EnumCostType? type = null)
        {
            return f.AddProceChild(new cJkProces { Name = name, ShowID = "P01", Type = (int?)type ?? (int)cProceType.Workload, StartDate = new DateTime(2024, 1, 1), FinishDate = new DateTime(2024, 1, 31) }, null);
        }

        private static double[] Schedule(cValidFloor f, cBudget b)
        {
            return new[] { "CompleteNum", "SurplusNum", "CompletePer" }.Select(k => f.RealitySchedule(b, k, false)).ToArray();
        }

        private static bool Save(cValidFloor f)
        {
            return new cSaveBudgetFile { NowProject = f.NowProject, NowFloor = f }.SaveProcessDB();
        }

        [Fact]
        public void J18_PaymentStageMeasuredPaidSavedAndReadBack()
        {
            string file = Sample();
            cValidFloor f = Open(file);
            cDept b3 = f.fDepts["B3"], b1 = f.fDepts["B1"], ba = f.fDepts["Ba"];
            // A payment and the work measured in it (under the open payment); IDs go on from the highest code read (B5).
            cJkProces pay = Stage(f, "第1期", EnumCostType.JkUnit_GCZJ);
            f.OpenPay = pay;
            cJkProces work = Stage(f, "第1期计量");
            Assert.Equal(new[] { "J6", "J7", "J6" }, new[] { pay.PartID, work.PartID, work.BalanceID });
            Assert.Same(work, f.GetAppProces("J7", false));

            // Half of B3's 10 m3 done: 5 done, 5 left, 50 %.
            f.OpenProces = work;
            f.UpdateProceAmount(work.PartID, b3, 5);
            Assert.Equal(new double[] { 5, 5, 50 }, Schedule(f, b3));
            // The work done is worth its amount at B3's price: 5 × 77 done, 385 of 770 left.
            Assert.Equal(new double[] { 385, 385 }, new[] { "CompleteFare", "SurplusFare" }.Select(k => f.RealitySchedule(b3, k, false)));

            // Payable: the work at B3's price (5 × 77 = 385), a variation of 200 and day work of 50, less a deduction of 30: 605.
            pay.CostTotal = 5 * b3.UnitFare;
            foreach (var c in new[] { (EnumCostType.JkUnit_SGBGZ, 200), (EnumCostType.JkUnit_JSLXZ, 50), (EnumCostType.JkUnit_SGKKZ, -30) })
            {
                cJkProces s = Stage(f, c.Item1.ToString(), c.Item1);
                s.CostTotal = c.Item2;
                pay.TotalProceFare(s);
            }
            Assert.Equal(new object[] { "P01", "第1期", new DateTime(2024, 1, 1, 8, 0, 0, 1), 385d, 200d, 50d, -30d, 605d },
                new[] { "BH", "MC", "KSRQ", "GCHJ", "BQBG", "QZHJ", "BQJH", "BQYF" }.Select(pay.GetProcessText));
            cJkProces copy = pay.CopyProces();
            Assert.NotSame(pay, copy);
            Assert.Equal(new object[] { "J6", 605d }, new object[] { copy.PartID, copy.ShouldCost() });

            // B3 worked from 10 Jan to 15 Mar: B1 (15-31 Jan) and the root (1 Jan-29 Feb) widened to cover it.
            ba.StartDate = new DateTime(2024, 1, 1); ba.FinishDate = new DateTime(2024, 2, 29);
            b1.StartDate = new DateTime(2024, 1, 15); b1.FinishDate = new DateTime(2024, 1, 31);
            b3.StartDate = new DateTime(2024, 1, 10); b3.FinishDate = new DateTime(2024, 3, 15);
            f.ChangeParentDate(b3);
            Assert.Equal(new[] { 10, 75, 1, 75 }, new[] { b1.StartDate, b1.FinishDate, ba.StartDate, ba.FinishDate }.Select(d => d.DayOfYear));

            // Saved: the contract (stage "") gathers the variation, day work and deduction; read back with the measured work.
            Assert.True(Save(f));
            cJkProces all = f.GetAppProces("", false);
            Assert.Equal(new double[] { 200, 50, 250, -30 }, new[] { all.CostAlter, all.CostDayWork, all.CostOuter, all.CostPunish });
            cValidFloor g = Open(file);
            cJkProces pay2 = g.GetAppProces("J6", false), work2 = g.GetAppProces("J7", false);
            Assert.Equal(new object[] { "第1期", (int)EnumCostType.JkUnit_GCZJ, 605d, "第1期计量", "J6" }, new object[] { pay2.Name, pay2.Type, pay2.ShouldCost(), work2.Name, work2.BalanceID });
            cDept g3 = g.fDepts["B3"];
            Assert.Equal(5, g3.GetBudget("J7", false).Amount);
            g3.TermID = "";
            Assert.Equal(new double[] { 10, 77, 5, 5, 50 }, new[] { g3.Amount, g3.UnitFare }.Concat(Schedule(g, g3)));
            // A stage added now takes a new ID (J6 to J10 were read).
            Assert.Equal(new[] { "J11", "第1期" }, new[] { Stage(g, "第2期").PartID, pay2.Name });
        }

        [Fact]
        public void StageWithNothingDone()
        {
            cValidFloor f = Open(Sample());
            cDept b3 = f.fDepts["B3"];
            cJkProces w = Stage(f, "第1期计量");
            Assert.Equal(new double[] { 0, 10, 0 }, Schedule(f, b3));
            Assert.Equal(new object[] { 0d, "未提交" }, new[] { w.ShouldCost(), w.GetProcessText("ZD") });
            Assert.DoesNotContain("<Bill ", new cDataXML { NowProject = f.NowProject, NowFloor = f }.GetProceXMLResult(w, false));
            // An amount within 0.1 of what is left (2 decimals by default) is taken as all of it.
            f.OpenProces = w;
            f.UpdateProceAmount(w.PartID, b3, 9.95);
            Assert.Equal(new double[] { 10, 0, 100 }, Schedule(f, b3));
        }

        [Fact]
        public void LockedStageRefusesEdits()
        {
            string file = Sample();
            cValidFloor f = Open(file);
            cJkProces pay = Stage(f, "第1期", EnumCostType.JkUnit_GCZJ);
            f.OpenPay = pay;
            cJkProces work = Stage(f, "第1期计量");
            Assert.True(Save(f));
            Assert.False(f.GetProceLock(work, false));

            // Locked by the user: it and the work under it are not saved again.
            pay.uLocked = 1;
            Assert.True(f.GetProceLock(pay, false) && f.GetProceLock(work, false));
            pay.Name = "改";
            work.Name = "改";
            f.OpenProces = work;
            f.UpdateProceAmount(work.PartID, f.fDepts["B3"], 5);
            Assert.True(Save(f));
            cValidFloor g = Open(file);
            Assert.Equal(new[] { "第1期", "第1期计量" }, new[] { g.GetAppProces("J6", false).Name, g.GetAppProces("J7", false).Name });
            Assert.Null(g.fDepts["B3"].GetBudget("J7", false));

            // Also locked: archived (flow state 100), in another's hands (no one signed in) unless the flow is left out, no ID.
            pay.uLocked = 0;
            pay.gFlowState = 100;
            Assert.True(f.GetProceLock(pay, false));
            pay.gFlowState = 1;
            pay.gFlowUserID = 7;
            Assert.Equal(new[] { true, false, false }, new[] { f.GetProceLock(pay, false), f.GetProceLock(pay, true), f.GetProceLock(work, false) });
            Assert.True(f.GetProceLock(new cJkProces(), false));
        }

        [Fact]
        public void StageReadBackFromItsXml()
        {
            string file = Sample();
            cValidFloor f = Open(file);
            cDept b3 = f.fDepts["B3"];
            cJkProces w = Stage(f, "第1期计量");
            f.OpenProces = w;
            f.UpdateProceAmount(w.PartID, b3, 5);
            f.UpdateProceAmount(w.PartID, f.fDepts["B5"], 1);
            // Applied for in the stage: 4 m3, 308.
            b3.TermID = w.PartID;
            b3.ApplyNum = 4;
            b3.ApplyFare = 308;
            b3.TermID = "";
            string xml = new cDataXML { NowProject = f.NowProject, NowFloor = f }.GetProceXMLResult(w, false);

            // Into the project opened afresh: no stage of that name and type, so a new ID; the bills' own values stay.
            cValidFloor g = Open(file);
            var x = new cDataXML { NowProject = g.NowProject, NowFloor = g };
            cJkProces r = x.ReadScheduleData("", xml, false);
            cDept g3 = g.fDepts["B3"];
            Assert.Equal(new object[] { "J6", "第1期计量", new DateTime(2024, 1, 31, 20, 0, 0, 1) }, new object[] { r.PartID, r.Name, r.FinishDate });
            cBudgetTerm t = g3.GetBudget("J6", false);
            Assert.Equal(new double[] { 5, 4, 308, 1 }, new[] { t.Amount, t.ApplyNum, t.ApplyFare, g.fDepts["B5"].GetBudget("J6", false).Amount });
            g3.TermID = "";
            Assert.Equal(new double[] { 10, 77, 0, 0 }, new[] { g3.Amount, g3.UnitFare, g3.ApplyNum, g3.ApplyFare });

            // Read again with the stage in the project: found by name and type, its values replaced, not added to.
            g.AddProceChild(r, null);
            Assert.Equal("J6", x.ReadScheduleData("", xml, false).PartID);
            Assert.Equal(5, g3.GetBudget("J6", false).Amount);
        }
    }
}
