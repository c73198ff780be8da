using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cJKBasicKey;
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>Calculation (J10) and quota conversion rules (J11) on the sample unit project of data/README.md.</summary>
    public class CalculateTests
    {
        // Opens data/sample.pks as the start does; sql, when given, is run on the file first (another input).
        private static cValidFloor Open(string sql = null)
        {
            return TestSupport.OpenSample(sql, libraries: false);
        }

        private static cValidFloor Calculated(string sql = null)
        {
            cValidFloor floor = Open(sql);
            Assert.True(floor.gCalculateDept.RefurbishProject());
            return floor;
        }

        // Unit price and total of each item, then the totals of the divisions and of the project.
        private static void AssertTotals(cValidFloor f, double[] items, double[] bills, double b1, double b2, double project)
        {
            Assert.Equal(items, new[] { "T1", "T2", "T3", "T4" }.SelectMany(k => new[] { f.fTasks[k].UnitFare, f.fTasks[k].TotalFare }));
            Assert.Equal(bills, new[] { "B3", "B4", "B5" }.SelectMany(k => new[] { f.fDepts[k].UnitFare, f.fDepts[k].TotalFare }));
            Assert.Equal(new[] { b1, b2, project, project }, new[] { f.fDepts["B1"].TotalFare, f.fDepts["B2"].TotalFare, f.fDepts["Ba"].TotalFare, f.SubstantialityFare });
        }

        [Fact]
        public void J10_UnitProjectCostedFromItsResourcesAndFeeTable()
        {
            // Direct cost per m3 from content × price: T1 0.5×100 = 50; T2 0.1×100 + 0.05×200 = 20;
            // T3 1×100 + 0.3×500 + 0.5×50 = 275; T4 2×100 + 0.4×500 + 0.5×50 + 0.1×200 = 445; plus 10 % management.
            cValidFloor f = Calculated();
            cTask t4 = f.fTasks["T4"];
            Assert.Equal(new double[] { 200, 225, 20, 2 }, new[] { t4.LabourFee, t4.MaterialFee, t4.MachineFee, t4.LabourAmount });
            Assert.Equal(new double[] { 445, 44.5, 489.5 }, new[] { "F1.1", "F1.2", "F1.3" }.Select(k => t4.GetFareFee(k, "a", 2)));
            AssertTotals(f, new[] { 55, 550, 22, 220, 302.5, 3025, 489.5, 979 }, new[] { 77, 770, 302.5, 3025, 489.5, 979 }, 770, 4004, 4774);
            Assert.Equal(434d, f.fDepts["Ba"].GetFareFee("F1.2", "a", 2));
            // A division's variable: the labour of T3 and T4 (10×1 + 2×2 工日 at 100).
            Assert.Equal("1400", f.gCalculateVariable.GetObjVarResult(f.fDepts["B2"], "RG_HJ", ""));

            // Cement (3.8 t in all) at 550 instead of 500: T3 direct 290, T4 465, the project 190 × 1.1 = 209 more.
            f = Calculated("UPDATE Data_Resource SET MartPrice = 550 WHERE ResourceID = 'C0001';");
            AssertTotals(f, new[] { 55, 550, 22, 220, 319, 3190, 511.5, 1023 }, new[] { 77, 770, 319, 3190, 511.5, 1023 }, 770, 4213, 4983);

            // A percentage resource named after labour adds its share of T1's labour: 10 % of 50.
            f = Calculated("INSERT INTO Data_Resource (ResourceID, ShowID, Name, Unit, Stype, MartPrice, RationPrice) VALUES ('R0001', 'R0001', '人工费调整', '%', 0, 0, 0);"
                + "INSERT INTO Task_Resource (ID, PartID, ReID, ResourceID, OldRID, Amount, OldRNum, rModulus, Rtype, bytAttrib, bDel) VALUES ('T1#9', 'T1', '9', 'R0001', 'R0001', 10, 10, 1, 0, 0, 0);");
            Assert.Equal(55d, f.fTasks["T1"].LabourFee);
        }

        [Fact]
        public void J10_FeeTableCheckRefusesABrokenExpression()
        {
            // The bill-item pass ("a") of the sample's table passes; GLF typed as "ZJF+" is refused, though the total ZJF+GLF refers to it; "ZJF*2" passes.
            cValidFloor f = Open();
            Assert.True(f.DetectionFareTabExpress(f.FareTab, "a", "", ""));
            Assert.False(f.DetectionFareTabExpress(f.FareTab, "a", "F1.2", "ZJF+"));
            Assert.True(f.DetectionFareTabExpress(f.FareTab, "a", "F1.2", "ZJF*2"));
        }

        [Fact]
        public void J11_ConcreteGradeReplacedAndItsRuleApplied()
        {
            // T4 also takes 1.01 m3 of C20 concrete (grade hb2, 400); the library's C30 (hb3, 450) carries rule
            // "(H0001)*1.02", which is applied to the replaced row through RunAutoAdjust as ApplyAutoAdjust calls it.
            cValidFloor f = Open("INSERT INTO Data_Resource (ResourceID, ShowID, Name, RStandard, Unit, Stype, MartPrice, RationPrice, GyPrice) VALUES ('H0001', 'H0001', '商品混凝土', 'C20', 'm3', 6, 400, 400, 400);"
                + "INSERT INTO Task_Resource (ID, PartID, ReID, ResourceID, OldRID, Amount, OldRNum, rModulus, Rtype, bytAttrib, bDel) VALUES ('T4#5', 'T4', '5', 'H0001', 'H0001', 1.01, 1.01, 1, 0, 0, 0);");
            string lib = TestSupport.MakeDb(Path.Combine(TestSupport.DataDir, "calc-hnt.clk.sql"), Path.Combine(TestSupport.NewDir(), "calc-hnt.clk"));
            var db = new cDataTable { VeryPath = lib, ConnType = "MDB" };
            f.CurrentDB = db;
            f.PathResourceDB = db;
            cTask t4 = f.fTasks["T4"];
            t4.VAuto = "1";
            Assert.True(db.AutoReplaceRaskHNT(t4, "003"));
            cReTask row = t4.g_Res.Single(r => r.OriAID == "H0001");
            Assert.Equal(new object[] { "H0002", 1.01, 1.02, 1, "C30损耗" }, new object[] { row.ref_ID, row.Amount, row.Modulus, row.AdjustState, t4.VAuto });

            // Material 0.4×500 + 0.5×50 + 1.01×1.02×450 = 688.59; direct 908.59; with 10 %: 999.45 a m3, 1998.9 for 2 m3.
            Assert.True(f.gCalculateDept.RefurbishProject());
            Assert.Equal(new[] { 688.59, 999.45, 1998.9 }, new[] { t4.MaterialFee, t4.UnitFare, t4.TotalFare });
            Assert.Equal(5793.9, f.SubstantialityFare, 6);
        }

        [Fact]
        public void ConversionRulesOnFactorsConsumptionAndReplacement()
        {
            // As cDataTable.ApplyAutoAdjust runs the rules: labour factor, a content factor, a replacement, and rules
            // naming a resource the item lacks (J0001 of the project is added with the coefficient as content; X9999 is
            // nowhere, so nothing is added).
            cValidFloor f = Open();
            cTask t3 = f.fTasks["T3"];
            var adjust = new CalculateTaskAutoAdjust { NowFloor = f, m_Task = t3, mAdjusts = new List<cAutoAdjust>() };
            foreach (var rule in new[] { "人工=R*1.2", "水泥=(C0001)*1.1", "砂换=(C0002)#J0001" })
            {
                adjust.mAdjusts.Add(new cAutoAdjust { AdjustSort = 7, Prompt = rule.Split('=')[0], Content = rule.Split('=')[1], InputValue = 1, mAllowCalculate = true });
            }
            Assert.True(adjust.RunAutoAdjust());
            Assert.Equal("人工;水泥;砂换", adjust.sAdjustValue);
            Assert.Equal(1.2, t3.RModulus);
            Assert.Equal(new[] { "00001/00001 1 1.2", "C0001/C0001 0.3 1.1", "J0001/C0002 0.5 1" }, t3.g_Res.Select(r => r.ref_ID + "/" + r.OriAID + " " + r.Amount + " " + r.Modulus));

            // Labour 1.2×100, cement 0.3×1.1×500, the dumper 0.5×200: direct 385, with 10 % 423.5 a m3.
            Assert.True(f.gCalculateDept.RefurbishProject());
            Assert.Equal(new[] { 120, 165, 100, 423.5, 4235 }, new[] { t3.LabourFee, t3.MaterialFee, t3.MachineFee, t3.UnitFare, t3.TotalFare });
            Assert.Equal(5984d, f.SubstantialityFare);

            cTask t2 = f.fTasks["T2"];
            adjust = new CalculateTaskAutoAdjust { NowFloor = f, m_Task = t2, mAdjusts = new List<cAutoAdjust> { new cAutoAdjust { AdjustSort = 7, Prompt = "补", Content = "(X9999)*2; (C0001)*1.5", InputValue = 1, mAllowCalculate = true } } };
            Assert.True(adjust.RunAutoAdjust());
            Assert.Equal(new[] { "00001 0.1", "J0001 0.05", "C0001 1.5" }, t2.g_Res.Select(r => r.ref_ID + " " + r.Amount));
            Assert.True(f.gCalculateDept.CalculateTaskResu(t2, false, false));
            Assert.Equal(new[] { 750d, 847 }, new[] { t2.MaterialFee, t2.UnitFare });
        }

        [Fact]
        public void ResourceSummaryPriceDifferenceVariablesAndNodeFormula()
        {
            // Cement's market price 550 against its quota price 500.
            cValidFloor f = Calculated("UPDATE Data_Resource SET MartPrice = 550 WHERE ResourceID = 'C0001';");
            cDept b5 = f.fDepts["B5"];
            Assert.True(f.gCalculateResource.RenewalFloorRes(b5, false));
            Assert.Equal(new[] { "00001 4 0", "C0001 0.8 40", "C0002 1 0", "J0001 0.2 0" },
                b5.fResources.Values.OrderBy(v => v.ReResU).Select(v => v.ReResU + " " + v.mFactAmount + " " + f.gCalculateResource.CalculateDiFare(v, 0, null)));
            CalculateVariable vars = f.gCalculateVariable;
            // Labour 4 工日 × 100; material 0.8×550 + 1×50; direct fee (200 + 245 + 20) × 2.
            Assert.Equal(new[] { "400", "490", "930" }, new[] { "RG_HJ", "CL_HJ", "ZJF" }.Select(v => vars.GetObjVarResult(b5, v, "")));
            // An analysis formula: the bill's total (HJ, a m3) over its labour.
            Assert.Equal(511.5 / 400, f.GetAnanlyVarResulut("{HJ}/<RG_HJ>", b5, f.FareTab), 6);

            // Management at 20 % for B5 and what lies under it: T4 465 + 93 = 558 a m3.
            f = Open();
            Assert.True(f.CreateFareRecord(f.FareTab, f.FareTab.GetFareItem("F1.2"), "B5", "ZJF", 20, ""));
            Assert.Equal(new[] { "ZJF 20", "ZJF 20", "ZJF 10" }, new[] { "B5", "T4", "B4" }.Select(k => f.GetPjoFareExpress(f.FareTab, "F1.2", k, false)).Select(x => x.GetAssignedJVal() + " " + x.GetJvalXS()));
            Assert.True(f.gCalculateDept.RefurbishProject());
            Assert.Equal(new[] { 534d, 1068, 4863 }, new[] { f.fTasks["T4"].UnitFare, f.fDepts["B5"].TotalFare, f.SubstantialityFare });
        }

        [Fact]
        public void J10_ResourceSummaryOfTheProjectAndADivision()
        {
            // Root: labour 10×0.5 + 10×0.1 + 10×1 + 2×2 = 20; cement 10×0.3 + 2×0.4 = 3.8; sand 10×0.5 + 2×0.5 = 6; dumper 10×0.05 + 2×0.1 = 0.7.
            // Division 0105 (T3 5-1 ×10, T4 5-2 ×2): labour 10 + 4 = 14, cement 3.8, sand 6, dumper 0.2.
            cValidFloor f = Calculated();
            Func<cDept, string[]> sum = d => { Assert.True(f.gCalculateResource.RenewalFloorRes(d, false)); return d.fResources.Values.OrderBy(v => v.ReResU).Select(v => v.ReResU + " " + v.mResource.Unit + " " + Math.Round(v.mFactAmount, 6)).ToArray(); };
            Assert.Equal(new[] { "00001 工日 20", "C0001 t 3.8", "C0002 m3 6", "J0001 台班 0.7" }, sum(f.fDepts["Ba"]));
            Assert.Equal(new[] { "00001 工日 14", "C0001 t 3.8", "C0002 m3 6", "J0001 台班 0.2" }, sum(f.fDepts["B2"]));
        }

        [Fact]
        public void ItemWithoutResourcesEmptyDivisionAndUnknownVariable()
        {
            // T1 loses its resources but keeps its other fee 7; division B6 has no items.
            cValidFloor f = Calculated("DELETE FROM Task_Resource WHERE PartID = 'T1'; UPDATE Task_Engine SET OtherFare = 7 WHERE PartID = 'T1';"
                + "INSERT INTO PWBSINFO (PartID, WOrder, sWBSID, Parent, wName, Unit, pStype, Amount, bDel) VALUES ('B6', '001.003', '0106', 'Ba', '空分部', '', 1, 0, 0);");
            cTask t1 = f.fTasks["T1"];
            Assert.Equal(new double[] { 0, 0, 0, 7, 0 }, new[] { t1.LabourFee, t1.MaterialFee, t1.MachineFee, t1.OtherFee, t1.TotalFare });
            Assert.Equal(0d, f.fDepts["B6"].TotalFare);
            AssertTotals(f, new[] { 0, 0, 22, 220, 302.5, 3025, 489.5, 979 }, new[] { 22, 220, 302.5, 3025, 489.5, 979 }, 220, 4004, 4224);

            // The management fee names a variable nothing knows: it counts 0, so each item's is (0 + 100) × 10 % = 10.
            f = Calculated("UPDATE Data_FareRecord SET Expressions = 'XYZ_HJ+100' WHERE QItemID = 'F1.2';");
            AssertTotals(f, new[] { 60d, 600, 30, 300, 285, 2850, 455, 910 }, new[] { 90d, 900, 285, 2850, 455, 910 }, 900, 3760, 4660);
        }
    }
}
