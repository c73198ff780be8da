using System;
using System.IO;
using System.Linq;
using System.Xml;
using cJKBasicKey;
using cJkBasicObject;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>The program's own XML (J14) and the exchange files (J15-J17), on the sample unit project of data/README.md.</summary>
    public class ExchangeTests
    {
        // The sample opened and calculated as the start does; sql, when given, is run on the file first (another input).
        private static cValidFloor Sample(out string dir, string sql = null, bool calculate = true)
        {
            TestSupport.Messages.Clear();
            cValidFloor floor = TestSupport.OpenSample(sql, libraries: false);
            dir = floor.NowProject.SysWorkPath;
            Assert.True(!calculate || floor.gCalculateDept.RefurbishProject());
            return floor;
        }

        // Code, name, unit, quantity, unit price and total of each division, bill item and quota item; each item's resource rows; the resources.
        private static string[] Content(cValidFloor f)
        {
            return f.fDepts.Values.OrderBy(d => d.PartID).Select(d => $"{d.PartID} {d.ParentID} {d.ID} {d.Name} {d.Unit} {d.Amount} {d.UnitFare} {d.TotalFare}")
                .Concat(f.fTasks.Values.OrderBy(t => t.PartID).Select(t => $"{t.PartID} {t.ParentID} {t.ID} {t.Name} {t.Unit} {t.Amount} {t.UnitFare} {t.TotalFare} " + string.Join(",", t.ReTasks.Select(r => r.ReResU + "*" + r.Amount))))
                .Concat(f.fResources.Values.OrderBy(r => r.ID).Select(r => $"{r.ID} {r.Name} {r.Unit} {r.SType} {r.MartPrice}")).ToArray();
        }

        private static readonly string[] SampleContent =
        {
            "B1 Ba 0101 土石方工程  0 0 770", "B2 Ba 0105 混凝土工程  0 0 4004", "B3 B1 010101001001 挖一般土方 m3 10 77 770", "B4 B2 010501001001 垫层 m3 10 302.5 3025",
            "B5 B2 010502001001 矩形柱 m3 2 489.5 979", "Ba  a 示例工程  0 0 4774",
            "T1 B3 1-1 人工挖土方 m3 10 55 550 00001*0.5", "T2 B3 1-2 土方运输 m3 10 22 220 00001*0.1,J0001*0.05",
            "T3 B4 5-1 混凝土垫层 m3 10 302.5 3025 00001*1,C0001*0.3,C0002*0.5", "T4 B5 5-2 混凝土矩形柱 m3 2 489.5 979 00001*2,C0001*0.4,C0002*0.5,J0001*0.1",
            "00001 综合工日 工日 0 100", "C0001 水泥 t 1 500", "C0002 砂 m3 1 50", "J0001 机动翻斗车 台班 2 200",
        };

        [Fact]
        public void J14_UnitProjectSavedAsXmlAndLoadedBack()
        {
            // Besides the sample: a quantity formula on B5, the management fee at 20 % on T3 (fee item F1.2) and a note on B3.
            string dir;
            cValidFloor f = Sample(out dir, "INSERT INTO Data_Formulas (FormulaID, PartID, GclName, GclExpress, GclModulus, GclAmount, GclDigital, GclOrder, FormulaType, FloorID, ParenID, vConfirm, ObjType, bDel) VALUES (1, 'B5', '柱', '0.4*0.5*10', 1, 2, 2, 1, 0, 0, 0, 0, 0, 0);"
                + "INSERT INTO Data_FareExpres (ID, QItemID, PartID, gFareType, TermID, Expressions, Modulus, bDel) VALUES (1, 'F1.2', 'T3', '', '', 'ZJF', 20, 0);"
                + "INSERT INTO DataMarks (ID, PartID, TermID, DateType, ItemType, vSeat, mNode) VALUES (1, 'B3', '', 0, 0, '1', '人工开挖');");
            string xml = Path.Combine(dir, "sample.xml");
            Assert.Equal("ok", new cDataXML { NowProject = f.NowProject, NowFloor = f }.GetFloorXMLResult(true, null, xml));

            var doc = new XmlDocument();
            doc.Load(xml);
            XmlElement root = doc.DocumentElement;
            Assert.Equal(new[] { "Bills", "示例工程", "4774" }, new[] { root.Name, root.GetAttribute("pName"), root.GetAttribute("HJF") });
            Assert.Equal(new[] { "a 示例工程 4774", "0101 土石方工程 770", "010101001001 挖一般土方 770", "0105 混凝土工程 4004", "010501001001 垫层 3025", "010502001001 矩形柱 979" },
                root.SelectNodes("BillID").Cast<XmlElement>().Select(e => e.GetAttribute("ShowID") + " " + e.GetAttribute("Name") + " " + e.GetAttribute("SumFare")));
            Assert.Equal(new[] { "1-1 10 55", "1-2 10 22" }, root.SelectNodes("BillID[@PartID='B3']/Task").Cast<XmlElement>().Select(e => e.GetAttribute("ShowID") + " " + e.GetAttribute("Amount") + " " + e.GetAttribute("Price")));
            // Each resource's details go with its first row only.
            Assert.Equal(new[] { "00001 0.1 ", "J0001 0.05 机动翻斗车" }, root.SelectNodes("BillID/Task[@PartID='T2']/Resu").Cast<XmlElement>().Select(e => e.GetAttribute("ShowID") + " " + e.GetAttribute("Amount") + " " + e.GetAttribute("Name")));
            Assert.Equal("0.4*0.5*10", ((XmlElement)root.SelectSingleNode("BillID[@PartID='B5']/Formula")).GetAttribute("Express"));
            Assert.Equal("T3 F1.2 20", string.Join(" ", new[] { "PartID", "QItemID", "Modulus" }.Select(a => ((XmlElement)root.SelectSingleNode("Expre")).GetAttribute(a))));
            Assert.Equal("人工开挖", ((XmlElement)root.SelectSingleNode("note/B3")).GetAttribute("Result"));
            Assert.Equal(3, root.SelectNodes("FareTab/item").Count);

            // Loaded into a new floor: the same tree, items, resources, fee table, formula, fee expression and note.
            var g = new cValidFloor { NowProject = f.NowProject };
            g.cGetBudgetFile(xml);
            Assert.True(new cDataXML { NowProject = f.NowProject, NowFloor = g }.ReadFloorXML(null, null, false));
            // 20 % management on T3's direct cost of 275 a m3: 330.
            Assert.Equal(SampleContent.Select(s => s.StartsWith("T3") ? s.Replace("302.5 3025", "330 3300") : s), Content(g));
            // The hierarchical codes, which the XML does not hold, numbered again as in the file it was saved from.
            Assert.Equal(new[] { "001", "001.001", "001.002", "001.001.001", "001.002.001", "001.002.002" }, new[] { "Ba", "B1", "B2", "B3", "B4", "B5" }.Select(k => g.fDepts[k].vOrder));
            Assert.Equal(new[] { "建筑工程", "直接费 RG_HJ+CL_HJ+JX_HJ 100", "管理费 ZJF 10", "合计 ZJF+GLF 100" },
                new[] { g.FareTab.mTabName }.Concat(new[] { "F1.1", "F1.2", "F1.3" }.Select(k => g.FareTab.GetFareItem(k)).Select(i => i.gItemCName + " " + i.gFomul + " " + i.gModulus)));
            // Each fee item keeps the ID it was written with, so the expression that names F1.2 finds it.
            Assert.Equal(20, g.FareTab.GetFareExpress("T3", "", "F1.2").Modulus);
            cFormula formula = g.fDepts["B5"].ᜌ(null, false).Single();
            Assert.Equal(new object[] { "柱", "0.4*0.5*10", 2.0 }, new object[] { formula.ref_Expre, formula.Express, formula.actualValue });
            Assert.Equal("B3 人工开挖", string.Join(" ", g.AllMarks.Select(m => m.PartID + " " + m.mNode)));
            Assert.True(g.gCalculateDept.RefurbishProject());
            Assert.Equal(new[] { 4774.0, 330 }, new[] { g.SubstantialityFare, g.fTasks["T3"].UnitFare });

            // A file that is not there gives nothing.
            var h = new cValidFloor { NowProject = f.NowProject };
            h.cGetBudgetFile(Path.Combine(dir, "none.xml"));
            Assert.False(new cDataXML { NowProject = f.NowProject, NowFloor = h }.ReadFloorXML(null, null, false));

            // Item IDs out of the bills' order (B3 holding T3, B4 holding T1): each bill keeps its own items.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("\"T1\"", "\"Tx\"").Replace("\"T3\"", "\"T1\"").Replace("\"Tx\"", "\"T3\""));
            var k = new cValidFloor { NowProject = f.NowProject };
            k.cGetBudgetFile(xml);
            Assert.True(new cDataXML { NowProject = f.NowProject, NowFloor = k }.ReadFloorXML(null, null, false));
            Assert.Equal("T3 1-1,T2 1-2 | T1 5-1", string.Join(" | ", new[] { "B3", "B4" }.Select(b => string.Join(",", k.fDepts[b].ChildTasks.Select(t => t.PartID + " " + t.ID)))));
        }

        [Fact]
        public void J14_BillTasksAndUnitProjectFetchedFromTheServer()
        {
            cValidFloor f = Sample(out string dir);
            // The server stand-in: its database (a table of bill items' task XML) and, beside it, the user's folder u1.
            string srv = Path.Combine(TestSupport.NewDir(), "server.db"), u1 = Path.Combine(Path.GetDirectoryName(srv), "u1"), work = TestSupport.NewDir();
            Directory.CreateDirectory(u1);
            File.WriteAllText(Path.Combine(work, "server.txt"), cJKTools.cEncryption.Encrypt(srv + ";conn1", "SERVER_FILE_KEY"));
            var pj = new CostProject { SysWorkPath = work };

            // B3's quota items as the task XML that a cloud bill item keeps, compressed in the server's table.
            string tasks = new cDataXML { NowProject = pj, NowFloor = f }.GetTaskXMLResult(f.fDepts["B3"], null, true);
            var doc = new XmlDocument();
            doc.LoadXml(tasks);
            Assert.Equal(new[] { "1-1 人工挖土方 10 00001", "1-2 土方运输 10 00001,J0001" }, doc.SelectNodes("Tasks/Task").Cast<XmlElement>()
                .Select(e => e.GetAttribute("ShowID") + " " + e.GetAttribute("Name") + " " + e.GetAttribute("Amount") + " " + string.Join(",", e.SelectNodes("Resu").Cast<XmlElement>().Select(r => r.GetAttribute("ShowID")))));
            File.WriteAllText(srv + ".sql", "CREATE TABLE CloudBill (PartID TEXT COLLATE NOCASE, taskxml BLOB); INSERT INTO CloudBill VALUES ('B3', X'"
                + BitConverter.ToString(cJKTools.ZipClass.Compress(System.Text.Encoding.UTF8.GetBytes(tasks))).Replace("-", "") + "');");
            TestSupport.MakeDb(srv + ".sql", srv);
            // Picked for a record of 5 m3: each item's 10 m3 is twice the record's quantity.
            var rec = new cServeRecord { PartID = "B3", Amount = 5 };
            Assert.True(new cDataXML { NowProject = pj, NowFloor = f }.PickBillChild(rec, "CloudBill", false));
            Assert.Equal(new[] { "1-1 人工挖土方 10 55 S*2 00001*0.5", "1-2 土方运输 10 22 S*2 00001*0.1,J0001*0.05" },
                rec.TaChild.Select(t => $"{t.ID} {t.Name} {t.Amount} {t.UnitFare} {t.Expressions} " + string.Join(",", t.ReTasks.Select(r => r.ReResU + "*" + r.Amount))));
            Assert.False(new cDataXML { NowProject = pj, NowFloor = f }.PickBillChild(new cServeRecord { PartID = "B4", Amount = 5 }, "CloudBill", false));

            // The unit project's XML in the user's folder, read into a new floor of a filing.
            Assert.Equal("ok", new cDataXML { NowProject = pj, NowFloor = f }.GetFloorXMLResult(true, null, Path.Combine(u1, "sample.xml")));
            var filing = new CostFiling { NowProject = pj };
            Assert.True(filing.ReadResultCloudXML("cloud", "u1", "sample.xml"));
            cValidFloor cloud = filing.g_ChildFloors.Single();
            Assert.Equal("xml", cloud.GetDBConnType());
            Assert.Equal(SampleContent, Content(cloud));

            // A file that is not there, and one with another root: no floor.
            File.WriteAllText(Path.Combine(u1, "tasks.xml"), tasks);
            var other = new CostFiling { NowProject = pj };
            Assert.False(other.ReadResultCloudXML("cloud", "u1", "none.xml"));
            Assert.True(other.ReadResultCloudXML("cloud", "u1", "tasks.xml"));
            Assert.Null(other.g_ChildFloors);
        }

        [Fact]
        public void J15_HunanExchangeXmlWritten()
        {
            // The root carries a speciality: the unit project is one unit work (its fee parameter setting).
            cValidFloor f = Sample(out string dir, "UPDATE PWBSINFO SET speciality = '建筑' WHERE PartID = 'Ba';");
            foreach (int type in new[] { 0, 1, 2 })
            {
                string xml = Path.Combine(dir, "hn" + type + ".xml");
                Assert.True(new convertXML_WHN14 { NowProject = f.NowProject, NowFloor = f, mSaveFile = xml, XmlType = type }.WriteXML());
                var doc = new XmlDocument();
                doc.Load(xml);
                XmlElement root = doc.DocumentElement;
                Assert.Equal(new[] { "GCLQDJJSJJKBZ", type.ToString(), type == 1 ? "KZJXX" : "TBXX" }, new[] { root.Name, root.GetAttribute("SJJKBZLX"), root.ChildNodes[0].Name });
                Func<string, string, string> at = (path, names) => string.Join(" ", root.SelectNodes(path).Cast<XmlElement>().Select(e => string.Join(",", names.Split(' ').Select(e.GetAttribute))));
                Assert.Equal("示例工程,4774", at("GCXMBJ", "XMMC GCZZJ"));
                Assert.Equal("示例工程,4774", at("GCXMBJ/DXGCBJ", "DXGCMC JE"));
                Assert.Equal("示例工程,4774", at("//DWGCBJ", "DWGCMC JE"));
                Assert.Equal("4774 B1,土石方工程,770 B2,混凝土工程,4004", at("//FBFXGCF", "JE") + " " + at("//FBGC", "BM FBGCMC JE"));
                // A bill (type 0) has quantities only; a control price and a bid price its items and quota items.
                string prices = type == 0 ? "0,0 0,0 0,0" : "77,770 302.5,3025 489.5,979";
                Assert.Equal("010101001001,挖一般土方,m3,10 010501001001,垫层,m3,10 010502001001,矩形柱,m3,2", at("//QDXM", "XMBM XMMC JLDW GCL"));
                Assert.Equal(prices, at("//QDXM", "ZHDJ HJ"));
                Assert.Equal(type == 0 ? "" : "1-1,10,55,550,500 1-2,10,22,220,100 5-1,10,302.5,3025,1000 5-2,2,489.5,979,400", at("//XHLBZXM", "XHLBZBH SL ZHDJ HJ RGF"));
                Assert.Equal(type == 0 ? "" : "00001,2,4 C0001,0.4,0.8 C0002,0.5,1 J0001,0.1,0.2", at("//XHLBZXM[@XHLBZBH='5-2']/GLJMX", "BH HL SL"));
                // The fee summary of the unit work: base, rate and amount of each item of its fee table.
                Assert.Equal("1,直接费,4340,100,4340 2,管理费,4340,10,434 3,合计,4774,100,4774", at("//FYHZ/FYXM", "XH GCNR QFJS QFFL JE"));
                // The unit work's resource summary: labour 20 工日, cement 3.8 t, sand 6 m3, dumper 0.7 台班 at their prices.
                Assert.Equal("00001,工日,20,100 C0001,t,3.8,500 C0002,m3,6,50 J0001,台班,0.7,200", at("//RCJHZ/RCJMX", "BM DW SL SCJ"));
            }

            // The divisions as unit works, holding their bill items directly: each bill item is listed under its unit work.
            cValidFloor units = Sample(out dir, "UPDATE PWBSINFO SET speciality = '建筑' WHERE PartID IN ('B1', 'B2');");
            string hnu = Path.Combine(dir, "units.xml");
            Assert.True(new convertXML_WHN14 { NowProject = units.NowProject, NowFloor = units, mSaveFile = hnu, XmlType = 2 }.WriteXML());
            var du = new XmlDocument();
            du.Load(hnu);
            Assert.Equal("0101:010101001001 0105:010501001001 0105:010502001001", string.Join(" ", du.SelectNodes("//QDXM").Cast<XmlElement>().Select(e => ((XmlElement)e.SelectSingleNode("ancestor::DWGCBJ")).GetAttribute("BH") + ":" + e.GetAttribute("XMBM"))));

            // The fees of the standard's codes (规费 GFZ, 教育工会经费 JYGHJF) reach the bill and quota items; a unit work whose first
            // bill item is of chapter 0108 is of category 1; T4 lists cement twice, summed in each export while its rows stay as they are.
            cValidFloor std = Sample(out dir, "UPDATE PWBSINFO SET speciality = '建筑' WHERE PartID = 'Ba'; UPDATE PWBSINFO SET sWBSID = '010801001001' WHERE PartID = 'B3';"
                + "INSERT INTO Data_FareRecord (QItemID, QFareID, QType, QName, FCode, sCode, Expressions, Modulus, IsStat, IsTol, TolBill, TolProj, ProgramerName, bDel) VALUES "
                + "('F1.4', 'F1', 10, '规费', 'a4', '4', 'ZJF', 1, 0, 0, 1, 0, 'GFZ', 0), ('F1.5', 'F1', 10, '教育工会经费', 'a5', '5', 'ZJF', 2, 0, 0, 1, 0, 'JYGHJF', 0);"
                + "INSERT INTO Task_Resource (ID, PartID, ReID, Parent, ResourceID, OldRID, Amount, OldRNum, rModulus, Rtype, bytAttrib, IsPHB, IsBe, IsTotalNum, bDel) VALUES ('T4#5', 'T4', '5', '', 'C0001', 'C0001', 0.1, 0.1, 1, 0, 0, 0, 0, 0, 0);");
            for (int i = 0; i < 2; i++)
            {
                string sx = Path.Combine(dir, "std" + i + ".xml");
                Assert.True(new convertXML_WHN14 { NowProject = std.NowProject, NowFloor = std, mSaveFile = sx, XmlType = 2 }.WriteXML());
                var ds = new XmlDocument();
                ds.Load(sx);
                Func<string, string, string> at = (path, names) => string.Join(" ", ds.SelectNodes(path).Cast<XmlElement>().Select(e => string.Join(",", names.Split(' ').Select(e.GetAttribute))));
                Assert.Equal("1", at("//DWGCBJ", "ZYLB"));
                Assert.Equal("7,14 27.5,55 9.9,19.8", at("//QDXM", "GF JYGHF"));
                Assert.Equal("5,10 2,4 27.5,55 9.9,19.8", at("//XHLBZXM", "GF JYGHF"));
                Assert.Equal("00001,2 C0001,0.5 C0002,0.5 J0001,0.1", at("//XHLBZXM[@XHLBZBH='5-2']/GLJMX", "BH HL"));
            }
            Assert.Equal(new[] { 0.4, 0.1 }, std.fTasks["T4"].ReTasks.Where(r => r.ReResU == "C0001").Select(r => r.Amount));

            // A project without a fee table is refused with the code's message, and no file is written.
            cValidFloor bare = Sample(out dir, "DELETE FROM Data_FareRecord;", false);
            string none = Path.Combine(dir, "none.xml");
            Assert.False(new convertXML_WHN14 { NowProject = bare.NowProject, NowFloor = bare, mSaveFile = none }.WriteXML());
            Assert.Contains("没有找到可用的取费表", string.Join("|", TestSupport.Messages));
            Assert.False(File.Exists(none));
        }

        [Fact]
        public void J16_HunanCostFileRead()
        {
            // data/hn14-sample.xml is the sample as a Hunan cost file; it is read into a unit project whose tree is empty and
            // whose fee table has the codes of the file's fee columns.
            const string empty = "DELETE FROM PWBSINFO WHERE PartID <> 'Ba'; DELETE FROM Task_Engine; DELETE FROM Task_Resource; DELETE FROM Data_Resource; DELETE FROM Data_FareRecord WHERE QType = 10;"
                + "INSERT INTO Data_FareRecord (QItemID, QFareID, QType, QName, FCode, sCode, Expressions, Modulus, IsStat, IsTol, TolBill, TolProj, ProgramerName, bDel) VALUES "
                + "('F1.1', 'F1', 10, '人工费', 'a1', '1', 'RG_HJ', 100, 0, 0, 1, 0, 'RGF', 0), ('F1.2', 'F1', 10, '材料费', 'a2', '2', 'CL_HJ', 100, 0, 0, 1, 0, 'CLF', 0),"
                + "('F1.3', 'F1', 10, '机械费', 'a3', '3', 'JX_HJ', 100, 0, 0, 1, 0, 'JXF', 0), ('F1.4', 'F1', 10, '利润', 'a4', '4', 'RGF+CLF+JXF', 10, 0, 0, 1, 0, 'ALR', 0),"
                + "('F1.5', 'F1', 10, '综合单价', 'a5', '5', 'RGF+CLF+JXF+ALR', 100, 0, 1, 1, 0, 'ZHDJ', 0);";
            cValidFloor f = Sample(out string dir, empty, false);
            // 1-1's row also carries an other fee (QTF) of 3 a m3.
            string hn = Path.Combine(dir, "hn14.xml");
            File.WriteAllText(hn, File.ReadAllText(Path.Combine(TestSupport.DataDir, "hn14-sample.xml")).Replace("RGF=\"50\" LR=\"5\"", "RGF=\"50\" LR=\"5\" QTF=\"3\""));
            Assert.True(new convertXML_RHN14 { NowProject = f.NowProject, ReadFloor = f, sXmlFile = hn }.ReadYDB(true));
            Assert.Equal(new[] { 55d, 3 }, new[] { f.fTasks["T1"].UnitFare, f.fTasks["T1"].OtherFee });
            Func<cBudget, string> fees = b => string.Join(",", new[] { "F1.1", "F1.2", "F1.3", "F1.4", "F1.5" }.Select(k => b.GetFareFee(k, "", 2)));
            // Sections keep the file's codes (BH) and total their bill items (unit price × quantity); each bill item's fees are summed into its sections and the root.
            Assert.Equal(new[] { "B1 Ba 0101 土石方工程 1 770 600,0,100,70,770", "B3 Ba 0105 混凝土工程 1 4004 1400,2200,40,364,4004", "Ba  a 示例工程 0 4774 2000,2200,140,434,4774" },
                f.fDepts.Values.Where(d => d.pStype < 50).OrderBy(d => d.PartID).Select(d => $"{d.PartID} {d.ParentID} {d.ID} {d.Name} {d.pStype} {d.TotalFare} " + fees(d)));
            Assert.Equal(new[] { "B2 B1 010101001001 挖一般土方 m3 10 77 770 600,0,100,70,770 T1,T2", "B4 B3 010501001001 垫层 m3 10 302.5 3025 1000,1750,0,275,3025 T3", "B5 B3 010502001001 矩形柱 m3 2 489.5 979 400,450,40,89,979 T4" },
                f.fDepts.Values.Where(d => d.pStype >= 50).OrderBy(d => d.PartID).Select(d => $"{d.PartID} {d.ParentID} {d.ID} {d.Name} {d.Unit} {d.Amount} {d.UnitFare} {d.TotalFare} {fees(d)} " + string.Join(",", d.ChildTasks.Select(t => t.PartID))));
            // Quota items with their fees a unit and resource rows; the resources once each, at their prices.
            Assert.Equal(new[] { "T1 B2 1-1 人工挖土方 m3 10 55 550 50,0,0,5 00001*0.5", "T2 B2 1-2 土方运输 m3 10 22 220 10,0,10,2 00001*0.1,J0001*0.05",
                "T3 B4 5-1 混凝土垫层 m3 10 302.5 3025 100,175,0,27.5 00001*1,C0001*0.3,C0002*0.5", "T4 B5 5-2 混凝土矩形柱 m3 2 489.5 979 200,225,20,44.5 00001*2,C0001*0.4,C0002*0.5,J0001*0.1" },
                f.fTasks.Values.OrderBy(t => t.PartID).Select(t => $"{t.PartID} {t.ParentID} {t.ID} {t.Name} {t.Unit} {t.Amount} {t.UnitFare} {t.TotalFare} {fees(t).Substring(0, fees(t).LastIndexOf(','))} " + string.Join(",", t.ReTasks.Select(r => r.ReResU + "*" + r.Amount))));
            Assert.Equal(new[] { "00001 综合工日 工日 0 100", "C0001 水泥 t 1 500", "C0002 砂 m3 1 50", "J0001 机动翻斗车 台班 2 200" },
                f.fResources.Values.OrderBy(r => r.ID).Select(r => $"{r.ID} {r.Name} {r.Unit} {r.SType} {r.MartPrice}"));

            // A file that is not there, and one with another root (the program's own XML): nothing is read.
            f = Sample(out dir, empty, false);
            Assert.False(new convertXML_RHN14 { NowProject = f.NowProject, ReadFloor = f, sXmlFile = Path.Combine(dir, "none.xml") }.ReadYDB(true));
            string own = Path.Combine(dir, "own.xml");
            Assert.Equal("ok", new cDataXML { NowProject = f.NowProject, NowFloor = Sample(out _) }.GetFloorXMLResult(true, null, own));
            Assert.False(new convertXML_RHN14 { NowProject = f.NowProject, ReadFloor = f, sXmlFile = own }.ReadYDB(true));
            // Nor the program's Hunan bid export (root GCLQDJJSJJKBZ), whose GCXMBJ holds the bill items too.
            string bid = Path.Combine(dir, "bid.xml");
            Assert.True(new convertXML_WHN14 { NowProject = f.NowProject, NowFloor = Sample(out _, "UPDATE PWBSINFO SET speciality = '建筑' WHERE PartID = 'Ba';"), mSaveFile = bid, XmlType = 2 }.WriteXML());
            Assert.False(new convertXML_RHN14 { NowProject = f.NowProject, ReadFloor = f, sXmlFile = bid }.ReadYDB(true));
            Assert.Equal("Ba", f.fDepts.Keys.Single());
        }

        [Fact]
        public void J17_TpsFileWritten()
        {
            cValidFloor f = Sample(out string dir);
            string tps = Path.Combine(dir, "sample.tps");
            Assert.True(new CareteOrTidyMDB().CreatePKPM9(tps));
            Assert.True(new SaveTPS { NowProject = f.NowProject, NowFloor = f }.WriteTPS(tps));
            var db = new cJKBasicDB.cDBBase { ConnType = "MDB", MconnString = tps };
            Func<string, string> rows = sql => string.Join(" ", db.GetSQLDataSet(sql).Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => string.Join(",", r.ItemArray)));
            Assert.Equal("示例工程,4774", rows("select GCMC, GCZZJ from 工程属性表"));
            // Each division with its fee items: name, expression, rate, base and amount.
            Assert.Equal("B1,Ba,0101,土石方工程,770,直接费,RG_HJ+CL_HJ+JX_HJ,100,700,700,管理费,ZJF,10,700,70,合计,ZJF+GLF,100,770,770 "
                + "B2,Ba,0105,混凝土工程,4004,直接费,RG_HJ+CL_HJ+JX_HJ,100,3640,3640,管理费,ZJF,10,3640,364,合计,ZJF+GLF,100,4004,4004 "
                + "Ba,,a,示例工程,4774,直接费,RG_HJ+CL_HJ+JX_HJ,100,4340,4340,管理费,ZJF,10,4340,434,合计,ZJF+GLF,100,4774,4774",
                rows("select id, ParentID, BM, MC, HJ, QFXM1, QFGS1, QFXS1, QFJS1, QFHJ1, QFXM2, QFGS2, QFXS2, QFJS2, QFHJ2, QFXM3, QFGS3, QFXS3, QFJS3, QFHJ3 from 单项工程信息表 order by id"));
            Assert.Equal("B3,010101001001,挖一般土方,m3,B1,10,77,770 B4,010501001001,垫层,m3,B2,10,302.5,3025 B5,010502001001,矩形柱,m3,B2,2,489.5,979",
                rows("select id, BM, MC, DW, ParentID, GCL, DJ, HJ from 分部分项工程量清单表 order by id"));
            Assert.Equal("", rows("select * from 措施项目表"));
            Assert.Equal("1-1,B3,10,55,50,0,0,5,0.5 1-2,B3,10,22,10,0,10,2,0.1 5-1,B4,10,302.5,100,175,0,27.5,1 5-2,B5,2,489.5,200,225,20,44.5,2",
                rows("select ZMBH, WBS, GCL, JJ, RGF, CLF, JXF, ZHF, RGGR from 定额子目表 order by ZMBH"));
            Assert.Equal("00001,010502001001,综合工日,工日,2,100 C0001,010502001001,水泥,t,0.4,500 C0002,010502001001,砂,m3,0.5,50 J0001,010502001001,机动翻斗车,台班,0.1,200",
                rows("select r.GLJBH, r.QDID, r.GLJMC, r.DW, r.XL, r.SCJ from 子目工料机表 r join 定额子目表 t on t.id = r.id where t.ZMBH = '5-2' order by r.GLJBH"));

            // The resource summary of the project (labour 20 工日, cement 3.8 t, sand 6 m3, dumper 0.7 台班) and its labour (20 × 100).
            Assert.Equal("00001,工日,20,100 C0001,t,3.8,500 C0002,m3,6,50 J0001,台班,0.7,200 | 00001,20,2000",
                rows("select id, DW, round(XL, 6), scdj from 工料机汇总表 order by id") + " | " + rows("select id, XL, HJ from 人工汇总表"));
            // A file without the TPS tables is not written.
            string other = Path.Combine(dir, "other.tps");
            TestSupport.MakeDb(Path.Combine(TestSupport.DataDir, "demo.dsu.sql"), other);
            Assert.ThrowsAny<Exception>(() => new SaveTPS { NowProject = f.NowProject, NowFloor = f }.WriteTPS(other));

            // The direct fee marked as of the labour class (itemType 1): the project is calculated as before and the
            // labour column takes that fee.
            f = Sample(out dir, "UPDATE Data_FareRecord SET itemType = 1 WHERE QItemID = 'F1.1';");
            tps = Path.Combine(dir, "kinds.tps");
            Assert.True(new CareteOrTidyMDB().CreatePKPM9(tps) && new SaveTPS { NowProject = f.NowProject, NowFloor = f }.WriteTPS(tps));
            db = new cJKBasicDB.cDBBase { ConnType = "MDB", MconnString = tps };
            Assert.Equal("示例工程,4774,4340", rows("select GCMC, GCZZJ, RGF from 工程属性表"));
            // A bill item's column is its total: the fee a unit times its quantity.
            Assert.Equal("B3,700 B4,2750 B5,890", rows("select id, RGFHJ from 分部分项工程量清单表 order by id"));
        }
    }
}
