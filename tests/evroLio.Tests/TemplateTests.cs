/*
 * Checks that fee tables and report templates survive each place they are stored: XML files, a fee
 * file, a unit project file, the settings database and a template server. Most tests start from
 * NewProject, which gives a scratch work folder with its own setup XML and a newly created
 * settings database. The fee-table tests save the table built by SampleTab, read it back, and
 * compare it with SampleItems through Items and with AssertRest. Where a template goes into the
 * settings database, SaveFareTempletXML is first called with an empty path, and tab.FareTabXml is
 * then used as the mould's gXmlValue.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cJkBasicObject;
using cJKBasicKey;
using cJKBasicPart;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>Fee-table templates (cDBFare, J12) and report templates (cMouldData, J13).</summary>
    public class TemplateTests
    {
        /// <summary>A project in a scratch work folder, its settings paths set as ReadBaseSetup sets them, its settings database made; message boxes answered.</summary>
        private static CostProject NewProject(string sSetupXml = "<设置/>")
        {
            // Answered first, so any modal dialog the engine opens is closed with Cancel and does
            // not block the test.
            TestSupport.AnswerMessageBoxes();
            string dir = TestSupport.NewDir();
            var pj = new CostProject();
            pj.ChangeProgramState(seldaNiaClassAlly.EngineWorkState.Project);
            pj.SysWorkPath = dir;
            // Each test writes its own setup XML; the default is a bare root, and the
            // template-server test passes one that carries a server address.
            File.WriteAllText(Path.Combine(dir, "CostSetup.XML"), sSetupXml);
            pj.mSetup.SetupFile = Path.Combine(dir, "CostSetup.XML");
            pj.IndFile = Path.Combine(dir, "CostSetup.ind");
            // The settings database must exist, because later saves and reads take pj.IndFile as
            // their connection.
            Assert.True(new CareteOrTidyMDB().CreateCostSetup(pj.IndFile));
            return pj;
        }

        /// <summary>Three items: a sum, a rate on it with one programme, a total; a dictionary and a tax rate.</summary>
        private static cFareTab SampleTab()
        {
            // mID "7" comes back unchanged only from the XML file; the other paths replace it with
            // "F2" from the unit file or with the mould's ID "2".
            var tab = new cFareTab { mID = "7", mTabName = "建筑工程", mSuitArea = "43" };
            tab.AddFareItem(new cFareItem { ItemName = "a1", ItemShowName = "1", gItemCName = "直接费", gFomul = "RGF+CLF+JXF", gModulus = 100, PinYin = "ZJF" });
            // This item's single programme, with its condition and measurement text, is what
            // AssertRest checks after each round trip.
            var glf = new cFareItem { ItemName = "a2", ItemShowName = "2", gItemCName = "管理费", gFomul = "ZJF", gModulus = 12.5, PinYin = "GLF", Rules = "R1" };
            glf.gProList = new List<cFarePro> { new cFarePro { gProName = "1", PinYin = "GLF", gExpres = "RGF", gModulus = 8, gCondition = "yg=1", gMeasurements = "人工" } };
            tab.AddFareItem(glf);
            tab.AddFareItem(new cFareItem { ItemName = "c3", ItemShowName = "3", gItemCName = "合计", gFomul = "ZJF+GLF", gModulus = 100, PinYin = "HJ", IsTol = true });
            var yg = new cFDictionary { pfCode = "yg", pfName = "用工", dValue = 1 };
            yg.pfDictionary = new Dictionary<string, cFDictionary> { { "yg.1", new cFDictionary { pfCode = "yg.1", pfName = "一类", pjv = "1" } } };
            tab.gPFDict = new Dictionary<string, cFDictionary> { { "yg", yg } };
            tab.ResouceTax = new Dictionary<string, cFareExpre> { { "材料", new cFareExpre { TaxKind = "材料", TaxPer = 13 } } };
            return tab;
        }

        /// <summary>The items as "FCode|ShowID|name|expression|modulus|variable|total" in their order.</summary>
        private static string[] Items(cFareTab tab)
        {
            // Sorting by OrderLevel assumes the items keep the order they were added in; a2, for
            // example, becomes "a2|2|管理费|ZJF|12.5|GLF|False".
            return tab.gFareItems.Values.OrderBy(x => x.OrderLevel)
                .Select(x => string.Join("|", x.ItemName, x.ItemShowName, x.gItemCName, x.gFomul, x.gModulus, x.PinYin, x.IsTol)).ToArray();
        }

        /// <summary>
        /// The expected rows for SampleTab, shared by every fee-table round trip.
        /// </summary>
        private static readonly string[] SampleItems = { "a1|1|直接费|RGF+CLF+JXF|100|ZJF|False", "a2|2|管理费|ZJF|12.5|GLF|False", "c3|3|合计|ZJF+GLF|100|HJ|True" };

        /// <summary>The programme of 管理费, the dictionary entry and its sub-entry, the tax rate.</summary>
        private static void AssertRest(cFareTab tab, bool bTax = true)
        {
            // Single also fails if the programme was lost or duplicated, so the count is checked
            // as well.
            var pro = tab.GetFareItemByName("GLF").gProList.Single();
            Assert.Equal(new object[] { "RGF", 8.0, "yg=1", "人工" }, new object[] { pro.gExpres, pro.gModulus, pro.gCondition, pro.gMeasurements });
            Assert.Equal(new object[] { "用工", 1, "一类", "1" }, new object[] { tab.gPFDict["yg"].pfName, tab.gPFDict["yg"].dValue, tab.gPFDict["yg"].pfDictionary["yg.1"].pfName, tab.gPFDict["yg"].pfDictionary["yg.1"].pjv });
            // With bTax false, the check passes when ResouceTax is null or its 材料 rate is 0; a
            // non-null table without 材料 would throw.
            Assert.Equal(bTax ? 13.0 : 0, tab.ResouceTax == null ? 0 : tab.ResouceTax["材料"].TaxPer);
        }

        [Fact]
        public void FeeTableSavedAsXmlAndReadBack()
        {
            string file = Path.Combine(TestSupport.NewDir(), "fare.xml");
            var db = new cDBFare { NowProject = NewProject() };
            // A non-null result is taken as a successful save.
            Assert.NotNull(db.SaveFareTempletXML(SampleTab(), file, false));
            var back = new cFareTab();
            Assert.True(db.ReadFareXMLFile(file, back));
            Assert.Equal(new[] { "7", "建筑工程", "43" }, new[] { back.mID, back.mTabName, back.mSuitArea });
            Assert.Equal(SampleItems, Items(back));
            AssertRest(back);

            // The unit project's copy leaves the tax rates out.
            var floor = new cValidFloor();
            floor.AcceptFareTab(SampleTab(), true);
            var copy = new cFareTab();
            // ReadFareXMLFile is given whatever GetFareTabXml returns for a floor that accepted
            // the sample table.
            Assert.True(db.ReadFareXMLFile(floor.GetFareTabXml(), copy));
            Assert.Equal(SampleItems, Items(copy));
            Assert.Null(copy.ResouceTax);
        }

        [Fact]
        public void FeeTemplateSavedIntoFeeFileAndBuiltBack()
        {
            var pj = NewProject();
            string dir = TestSupport.NewDir(), file = Path.Combine(dir, "建筑工程.qfd");
            // The empty fee file that the template is written into.
            Assert.True(new CareteOrTidyMDB().CreateQFareFile(file, false));
            var db = new cDBFare { NowProject = pj };
            Assert.True(db.SaveFareTempletMDB(SampleTab(), file));

            // The folder holds only this one .qfd file, so exactly one attachment is expected.
            db.GetPKPMFareTab(dir, ".qfd");
            Assert.Equal(file, db.m_FareAttachs.Single().NativeFile);
            db.MconnString = pj.IndFile;
            // VeryPath names the fee file to read, while MconnString points at the settings
            // database.
            var tab = db.ReadPKFareTab(new cDataTable { VeryPath = file }, false);
            Assert.Equal("建筑工程", tab.mTabName);
            // The engine's own database is its again after the file's read.
            Assert.Equal(pj.IndFile, db.MconnString);
            Assert.Equal(SampleItems, Items(tab));
            AssertRest(tab);
        }

        [Fact]
        public void FeeTableInUseReadFromUnitProject()
        {
            var pj = NewProject();
            string file = Path.Combine(TestSupport.NewDir(), "unit.pks");
            Assert.True(new CareteOrTidyMDB().CreateCostFile(file, false));
            // The script adds the fee-table record that is read next to the freshly created cost
            // file.
            TestSupport.MakeDb(Path.Combine(TestSupport.DataDir, "templates-farerecord.sql"), file);
            var floor = new cValidFloor { NowProject = pj };
            floor.cGetBudgetFile(file);
            // With false, the table stored in the unit file is read, and its ID "F2" comes from
            // the script.
            Assert.True(new cDBFare { NowProject = pj, NowFloor = floor }.ReadJKSFareTables(false));
            Assert.Equal(new[] { "F2", "建筑工程" }, new[] { floor.FareTab.mID, floor.FareTab.mTabName });
            Assert.Equal(SampleItems, Items(floor.FareTab));
            // The unit file's copy has no tax rates, so bTax is false.
            AssertRest(floor.FareTab, false);

            // Converted: the library's template of the same name, in the settings database, takes its place on the open floor.
            var lib = new cDBFare { NowProject = pj };
            var tab = SampleTab();
            lib.SaveFareTempletXML(tab, "", false);
            // ChangeState 1 marks the row to be written; ID 2 becomes the converted table's mID.
            Assert.True(lib.SaveFareMouldAttachs(new List<cMouldBasic> { new cMouldBasic { ID = 2, CatalogCode = "01", mName = "建筑工程", gXmlValue = tab.FareTabXml, ChangeState = 1 } }, pj.IndFile));
            Assert.True(new cDBFare { NowProject = pj, NowFloor = floor }.ReadJKSFareTables(true));
            Assert.Equal(new[] { "2", "建筑工程" }, new[] { floor.FareTab.mID, floor.FareTab.mTabName });
            Assert.Equal(SampleItems, Items(floor.FareTab));
        }

        [Fact]
        public void FeeTemplateSavedIntoSettingsAndBuiltBack()
        {
            var pj = NewProject();
            var db = new cDBFare { NowProject = pj };
            var tab = SampleTab();
            db.SaveFareTempletXML(tab, "", false);
            // The folder's ID 1 is the template's ParentID, and the catalog codes nest 01.01 under
            // 01.
            var dir = new cMouldBasic { ID = 1, CatalogCode = "01", mName = "湖南", IsDir = true, ChangeState = 1 };
            var mould = new cMouldBasic { ID = 2, ParentID = 1, CatalogCode = "01.01", mName = "建筑工程", gXmlValue = tab.FareTabXml, ChangeState = 1 };
            Assert.True(db.SaveFareMouldAttachs(new List<cMouldBasic> { dir, mould }, pj.IndFile));

            var list = db.GetNetFareTemplet(pj.IndFile);
            // The folder comes back at level 0 and the template at level 1, both in the flat list,
            // and the template is also linked as the folder's only child.
            Assert.Equal(new[] { "01 湖南 True 0", "01.01 建筑工程 False 1" }, list.Select(x => x.CatalogCode + " " + x.mName + " " + x.IsDir + " " + x.Level));
            Assert.Same(list[1], list[0].gChildMould.Single());
            // The table is built from the mould read back, and its mID comes from the mould's ID.
            var built = db.BulidFareTab(list[1], pj.IndFile);
            Assert.Equal(new[] { "2", "建筑工程" }, new[] { built.mID, built.mTabName });
            Assert.Equal(SampleItems, Items(built));
            AssertRest(built);
        }

        [Fact]
        public void ReportTemplateSavedAndReadBack()
        {
            var pj = NewProject();
            var md = new cMouldData { NowProject = pj, g_MouldType = eMouldType.Print };
            var dir = new cMouldBasic { mName = "清单报表", IsDir = true, ChangeState = 1 };
            var rep = new cMouldBasic { mName = "分部分项表", vOrder = 2, pSymbol = "FB", gStringFlowRole = "R1;R2", gXmlValue = "<Mould><Row v=\"A1\"/></Mould>", ChangeState = 1 };
            // Neither template has an ID before the save, and saving numbers them 1 and 2 in list
            // order.
            Assert.True(md.SaveNativePrintTemplets(new List<cMouldBasic> { dir, rep }));
            Assert.Equal(new[] { 1, 2 }, new[] { dir.ID, rep.ID });

            // A new session reads it from the settings database by its ID.
            pj.gTabTemplets = null;
            var md2 = new cMouldData { NowProject = pj, g_MouldType = eMouldType.Print };
            // ID 2 is the report row saved above.
            var back = md2.CreateTabAttach(2, "o");
            Assert.Equal(new object[] { "分部分项表", 2, "FB", "R1;R2", "<Mould><Row v=\"A1\"/></Mould>" }, new object[] { back.mName, back.vOrder, back.pSymbol, back.gStringFlowRole, back.gXmlValue });

            // An analysis template keeps its belt data.
            var an = new cMouldData { NowProject = pj, g_MouldType = eMouldType.Analyse };
            var ana = new cMouldBasic { mName = "指标分析", GroupType = eMouldType.Analyse, gXmlValue = "<Mould/>", ChangeState = 1 };
            Assert.True(an.SaveNativePrintTemplets(new List<cMouldBasic> { ana }));
            // The belt text is stored against the analysis template's new ID; the check below
            // expects it split at the semicolon into two belts.
            Assert.True(an.SaveAlanyBeltData("B1,人工;B2,材料", ana.ID));
            pj.gTabTemplets = null;
            // This rebuilds the template list cleared just before, so GetAppTemplet can find the
            // analysis template.
            an.ReadPrintTemplet(-1, 0, true);
            Assert.Equal(new[] { "B1,人工", "B2,材料" }, pj.GetAppTemplet(ana.ID, seldaNiaClassAlly.EngineWorkState.Compo).gDataBelts.Values.Select(b => b.BeltText));

            // A .mould file carries the XML and the sign-off roles.
            string file = Path.Combine(TestSupport.NewDir(), "分部分项表.mould");
            // Writes the template read back above into a .mould file, which a fresh cMouldBasic
            // then loads.
            md2.SaveAsPrintTemplet(back, file);
            var loaded = new cMouldBasic();
            loaded.CreateTempletByFile(file);
            Assert.Equal("R1;R2", loaded.gStringFlowRole);
            // Contains is used with a space before "/>", matching the XML as it comes back from
            // the file rather than as it was saved.
            Assert.Contains("<Row v=\"A1\" />", loaded.gXmlValue);
        }

        [Fact]
        public void MissingFilesAndForeignXmlAreRefused()
        {
            string dir = TestSupport.NewDir(), other = Path.Combine(dir, "other.xml");
            var db = new cDBFare { NowProject = NewProject() };
            // A path that does not exist is refused.
            Assert.False(db.ReadFareXMLFile(Path.Combine(dir, "none.xml"), new cFareTab()));
            File.WriteAllText(other, "<Bills Name=\"x\"><Bill ID=\"1\"/></Bills>");
            // XML with a different root, here Bills, is refused as a fee table.
            Assert.False(db.ReadFareXMLFile(other, new cFareTab()));
            // A missing fee file gives null instead of a table.
            Assert.Null(db.ReadPKFareTab(new cDataTable { VeryPath = Path.Combine(dir, "none.qfd") }, false));
        }

        [Fact]
        public void TemplatesGoToTheTemplateServerOfTheSetting()
        {
            // The stub server database sits in stubs/ beside data/, and its path becomes the 模板服务器
            // Address in the setup XML.
            string db = TestSupport.MakeDb(Path.Combine(TestSupport.DataDir, "..", "stubs", "template.sql"), Path.Combine(TestSupport.NewDir(), "template.db"));
            var md = new cMouldData { NowProject = NewProject("<设置><模板服务器 Address=\"" + db + "\"/></设置>") };
            var a = new cMouldBasic { ID = 420, mName = "分部分项表", gXmlValue = "<Mould v='1'/>", ChangeState = 1 };
            var b = new cMouldBasic { ID = 421, mName = "措施项目表", gXmlValue = "<Mould/>", ChangeState = 1 };
            // The templates' own IDs, 420 and 421, do not appear as PCode on the server; the query
            // below expects 1 and 2.
            Assert.True(md.SaveTempPrintTemplets(new List<cMouldBasic> { a, b }));
            // The server's row is found by the template's name and updated.
            a.gXmlValue = "<Mould v='2'/>";
            // Only a is saved again, and it still leaves two rows on the server.
            Assert.True(md.SaveTempPrintTemplets(new List<cMouldBasic> { a }));
            // group_concat joins each row as "PCode PName XmlMark", separated by "|", reading the
            // SQLite file through a cDBBase of type "MDB".
            Assert.Equal("1 分部分项表 <Mould v='2'/>|2 措施项目表 <Mould/>", new cJKBasicDB.cDBBase { ConnType = "MDB", MconnString = db }
                .GetExecuteObj("select group_concat(PCode || ' ' || PName || ' ' || XmlMark, '|') from t_proc_Template"));
        }
    }
}
