using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cJKBasicPart;
using cJKBasicKey;
using cJKTools;
using Xunit;

namespace evroLio.Tests
{
    /// <summary>The web and ERP mode (J21-J26) on the server stand-in: a session whose server.txt names an SQLite file made from stubs/server.sql.</summary>
    public class WebTests
    {
        /// <summary>A new server database made from stubs/server.sql.</summary>
        private static string ServerDb()
        {
            return TestSupport.MakeDb(Path.Combine(TestSupport.DataDir, "..", "stubs", "server.sql"), Path.Combine(TestSupport.NewDir(), "server.db"));
        }

        /// <summary>A session whose work folder holds server.txt (address;connection, encrypted as the program keeps it).</summary>
        private static CostProject Session(string sServer)
        {
            string dir = TestSupport.NewDir();
            File.WriteAllText(Path.Combine(dir, "server.txt"), cEncryption.Encrypt(sServer + ";conn1", "SERVER_FILE_KEY"));
            CostProject cp = new CostProject();
            cp.SysWorkPath = dir;
            return cp;
        }

        [Fact]
        public void J21_SignInAndLicenceChecksRefuse()
        {
            string db = ServerDb();
            CostProject cp = Session(db);
            Assert.Equal(db, cp.g_Webs.Url);
            Assert.Equal("conn1", cp.g_Webs.MySoapHeaderValue.ConstrKey);
            cDBProcess p = new cDBProcess { NowProject = cp };
            // Sign-in by this machine's address, and by a user's ID: no user is found (4 when the machine is offline).
            int refused = cNetConnect.IsConnected() ? 8 : 4;
            cErpUser u = p.ReadUserInfo("", "", true);
            Assert.Equal(refused, u.uWarrantState);
            Assert.Equal(refused, p.ReadUserInfo("ID", "3", false).uWarrantState);
            cErpUser k = new cErpUser { g_KeyNumber = "K1", uLocal = 1 };
            Assert.False(p.ReadLockFunctiom(k));
            Assert.Equal("", k.g_LockFunction);
            Assert.Equal(cNetConnect.IsConnected() ? 30 : 0, k.uWarrantState);
            u.Account = "zhang";
            u.LockPassWord = "pw";
            cp.NowLock = u;
            Assert.Equal("zhang", cp.g_Webs.MySoapHeaderValue.UserKey);
            Assert.True(cp.RenewWebServer());
            cp.WriteActivityInfo(1);
            Assert.False(cp.GetNetActivity());
            Assert.False(cp.CheckUserNetState(true, false));
            Assert.False(cp.CheckLockPower("1", false, true, false));
            Assert.False(cp.CheckAppiontFunction("65"));
            Assert.Equal(0, cp.GetUserPopedom("1", 0, true));
            // The server holds project roles for users 3 and 4; the session's user has none.
            Assert.False(cp.CheackEmpowerEffective("BZ", 7, 11, false));
            Assert.Equal("", cp.GetKeyNumber(false));
            Assert.False(cp.GetLockMachineID(null, true));
            Assert.Equal(10, u.uWarrantState);
            // The same account active elsewhere in the last ten minutes is a repeated sign-in.
            Assert.False(p.CheckLoginActivity(DateTime.Now.AddMinutes(-5), "other-machine"));
            Assert.True(p.CheckLoginActivity(DateTime.Now.AddMinutes(-15), "other-machine"));
            Assert.True(p.CheckLoginActivity(DateTime.Now, UserComputer.GetMacAddress()));
        }

        [Fact]
        public void J22_OrganisationReadFromTheServer()
        {
            CostProject cp = Session(ServerDb());
            // Posts (menu 87) are those of the session's own unit, the company whose role has code "00".
            Assert.Equal("造价咨询公司", cp.GetAppiontCompany(0, false).uName);
            Assert.Equal("审核员", cp.GetDictionaryValue(87, "2", true));
            Assert.Equal("", cp.GetDictionaryValue(87, "3", true));
            Assert.Equal("建设单位甲", cp.GetUserCompany(3).uName);
            cDBProcess p = new cDBProcess { NowProject = cp };
            List<cErpDictionary> dict = p.ReadDictionarys(85, true);
            Assert.Equal(new[] { "本单位", "建设单位", "政府投资" }, dict.Select(d => d.uName));
            Assert.Same(dict[2], dict[1].ChildItem.Single());
            Assert.Equal(1, dict[2].vLevel);
            List<cErpBranch> depts = p.GetERPBuMen(2);
            Assert.Equal(2, depts.Count);
            Assert.Equal("土建组", depts[0].ChildEBranch.Single().uName);
            Assert.Equal(2, p.GetChildBranch(1).Count);
            Assert.Equal(new[] { "造价咨询公司", "土建组" }, p.GetBranchCatalogs(1).Select(b => b.uName));
            Assert.Equal(new[] { "审核员", "造价员" }, p.ReadQuartes(2).Select(b => b.uName));
            Assert.Equal(new[] { "审核员", "造价员", "其他" }, cp.CreateQuarters().Select(q => q.uName));
            Assert.Equal(new[] { "BZ", "SH" }, p.GetProcRoles(1).Select(r => r.ShortCode));
            Assert.Equal(3, p.GetProcRoles(0).Count);
            Assert.False(p.CheckUserName("usercode", "u003", null));
            Assert.True(p.CheckUserName("usercode", "U009", null));
            cErpCompany c2 = p.GetErpCompany().Single(c => c.ID == 2);
            p.CreateChildUsers(c2, true);
            Assert.Equal(new[] { "张工", "李工" }, c2.ChildUsers.Select(x => x.uName));
            Assert.Equal(3, c2.ChildUsers[1].LeadID);
            // Project users: role BZ of common project 7 is held by user 3.
            Assert.Equal(new[] { 3 }, p.GetRoleUser(7, 11, 0, "BZ").Select(x => x.ID));
        }

        [Fact]
        public void J22_OrganisationSavedAndReadBack()
        {
            TestSupport.AnswerMessageBoxes();
            CostProject cp = Session(ServerDb());
            cDBProcess p = new cDBProcess { NowProject = cp };
            List<cErpDictionary> dict = p.ReadDictionarys(3, false);
            dict[0].uName = "本公司";
            dict[0].ChangeType = 1;
            dict[2].IsDelete = true;
            dict.Add(new cErpDictionary { uName = "施工单位", ShortCode = "02", OrderCode = "3", ChangeType = 1 });
            Assert.True(p.SaveDictionary(dict, 3));
            Assert.Equal(new[] { "本公司", "建设单位", "施工单位" }, p.ReadDictionarys(3, false).Select(d => d.uName));
            // The new item keeps the ID it was saved under, so saving it again edits it.
            dict[3].uName = "施工单位甲";
            dict[3].ChangeType = 1;
            Assert.True(p.SaveDictionary(dict, 3));
            Assert.Equal(new[] { "本公司", "建设单位", "施工单位甲" }, p.ReadDictionarys(3, false).Select(d => d.uName));
            List<cErpCompany> cs = p.GetErpCompany();
            cs.Single(c => c.ID == 1).uName = "建设单位乙";
            cs.Single(c => c.ID == 1).ChangeType = 1;
            cs.Add(new cErpCompany { uName = "施工公司", CompanyRole = 2, ChangeType = 1 });
            Assert.True(p.SaveErpCompanys(cs));
            Assert.Equal(new[] { "建设单位乙", "造价咨询公司", "施工公司" }, p.GetErpCompany().Where(c => c.ID > 0).Select(c => c.uName));
            cErpCompany c2 = new cErpCompany { ID = 2, ChildQuarters = p.ReadQuartes(2) };
            c2.ChildQuarters[0].IsDelete = true;
            c2.ChildQuarters.Add(new cErpBranch { uName = "预算员", Order = 3, ChangeType = 1 });
            Assert.True(p.SaveQuartes(c2));
            Assert.Equal(new[] { "造价员", "预算员" }, p.ReadQuartes(2).Select(b => b.uName));
            cErpBranch nb = new cErpBranch { Parent = 1, OrderCode = "0102", CompanyID = 2, uName = "安装组" };
            Assert.True(p.SaveNewBrach(nb, false));
            Assert.Equal(4, nb.ID);
            Assert.True(p.SaveNewBrach(new cErpBranch { ID = 1, uName = "主任", Order = 5 }, true));
            Assert.Equal(new[] { "造价咨询公司", "土建组", "安装组" }, p.GetBranchCatalogs(1).Select(b => b.uName));
            Assert.Equal("主任", p.ReadQuartes(2).Last().uName);
            // Two new branches saved in one list: each its own row, its new ID written back.
            var two = new List<cErpBranch> { new cErpBranch { Parent = 1, OrderCode = "0103", CompanyID = 2, uName = "市政组", ChangeType = 1 }, new cErpBranch { Parent = 1, OrderCode = "0104", CompanyID = 2, uName = "园林组", ChangeType = 1 } };
            Assert.True(p.SaveDeptConnection(two));
            Assert.Equal(new[] { 5, 6 }, two.Select(b => b.ID));
            Assert.Equal(new[] { "造价咨询公司", "土建组", "安装组", "市政组", "园林组" }, p.GetBranchCatalogs(1).Select(b => b.uName));
            // A new user is numbered by the server; an edited one keeps its ID.
            cErpUser nu = new cErpUser { uName = "王工", CompanyID = 2, Parent = 2, QuarterID = 1 };
            Assert.True(p.UpdateUserInfo(nu, 0));
            Assert.Equal(5, nu.ID);
            cErpUser u5 = p.ReadUserList("ID = 5", true).Single();
            Assert.Equal("王工", u5.uName);
            u5.uName = "王工程师";
            Assert.True(p.UpdateUserInfo(u5, 0));
            Assert.Equal(5, u5.ID);
            // Project users: user 4 leaves common project 7, user 5 joins it as reviewer.
            p.GetProjectUsers(7, 0);
            cp.g_ChildEUsers[4].mProcEmpowers["E2"].IsDelete = true;
            u5.EditErpDictionary(new cErpDictionary { mKeyCode = "E9", LeadID = 11, PactQuarter = "SH" }, 7, 0, false);
            Assert.True(p.SaveProjectUsers(0, 7));
            CostProject cp2 = Session(cp.g_Webs.Url);
            cDBProcess p2 = new cDBProcess { NowProject = cp2 };
            Assert.Equal("王工程师", p2.ReadUserList("ID = 5", true).Single().uName);
            p2.GetProjectUsers(7, 0);
            Assert.Equal(new[] { 3, 5 }, cp2.g_ChildEUsers.Values.Where(x => x.GetEmpower(7, 11, "")).Select(x => x.ID).OrderBy(i => i));
            Assert.False(cp2.g_ChildEUsers.ContainsKey(4));
            p2.GetProjectUsers(8, 0);
            Assert.True(cp2.g_ChildEUsers[4].GetEmpower(8, 12, "BZ"));
        }

        [Fact]
        public void J22_ServerFileMissingEndsInTheErrorPaths()
        {
            TestSupport.AnswerMessageBoxes();
            TestSupport.Messages.Clear();
            CostProject cp = Session(Path.Combine(TestSupport.NewDir(), "none.db"));
            cDBProcess p = new cDBProcess { NowProject = cp };
            Assert.Null(p.ReadDictionarys(85, true));
            Assert.False(p.SaveNewBrach(new cErpBranch { uName = "安装组" }, false));
            Assert.Contains(TestSupport.Messages, m => m.Contains("增加记录失败"));
            Assert.False(p.SaveProjectUsers(0, 7));
            Assert.False(p.UpdateUserInfo(new cErpUser { uName = "王工" }, 0));
            // Without the server's list only the default company is known, and it stands for the session's unit.
            Assert.Equal("其他(单位不详用户集合)", cp.GetAppiontCompany(0, false).uName);
            Assert.Null(cp.GetMenuDictionarys(87, true));
        }

        [Fact]
        public void J26_UpdateFoundAndWebDiskFilesListed()
        {
            string db = ServerDb();
            string disk = Path.Combine(Path.GetDirectoryName(db), "disk", "plans");
            Directory.CreateDirectory(Path.Combine(disk, "old"));
            Directory.CreateDirectory(Path.Combine(disk, "empty"));
            File.WriteAllText(Path.Combine(disk, "a.pks"), "");
            File.WriteAllText(Path.Combine(disk, "old", "b.pks"), "");
            // An update package beside the server, a day old: not newer than a.pks, newer than a.pks made two days old.
            string zip = Path.Combine(Path.GetDirectoryName(db), "Programs", "Cost.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            File.WriteAllText(zip, "PK");
            File.SetLastWriteTime(zip, DateTime.Now.AddDays(-1));
            CostProject cp = Session(db);
            Assert.False(cp.CheckUpdateProgram("Cost", Path.Combine(disk, "a.pks"), true));
            File.SetLastWriteTime(Path.Combine(disk, "a.pks"), DateTime.Now.AddDays(-2));
            Assert.True(cp.CheckUpdateProgram("Cost", Path.Combine(disk, "a.pks"), true));
            cJkBasicObject.cFileAttach files = cp.GetWebAttachFiles("disk", "plans");
            Assert.True(files.IsDir);
            Assert.Equal(new[] { "a.pks:False", "empty:True", "old:True" }, files.ChildFiles.Select(f => f.Name + ":" + f.IsDir).OrderBy(n => n, StringComparer.Ordinal));
            Assert.Equal("plans/old/b.pks", files.ChildFiles.Single(f => f.Name == "old").ChildFiles.Single().g_WebPath);
            Assert.Null(cp.GetWebAttachFiles("disk", "none"));
        }

        /// <summary>A unit project on the server (11: file 1, 12: file 2), as the register names a web file.</summary>
        private static cValidFloor WebFloor(CostProject cp, int iProj = 11)
        {
            cValidFloor f = new cValidFloor(true) { NowProject = cp };
            f.ProjID = iProj;
            f.FileID = iProj - 10;
            f.FilePath = iProj == 11 ? "一号楼土建" : "二号楼安装";
            return f;
        }

        [Fact]
        public void J23_UnitProjectOpenedAndSavedOnTheServer()
        {
            TestSupport.AnswerMessageBoxes();
            CostProject cp = Session(ServerDb());
            // The row of project 11 has an ID (5) other than its FileID (1).
            cp.g_Webs.DoNonQuery("update T_ZJ_GCXMPERIOD set ID = 5 where ProjID = 11", false);
            cValidFloor f = WebFloor(cp);
            Assert.True(new cDBCost { NowProject = cp, NowFloor = f }.ReadFloorDB(2));
            Assert.Equal(new object[] { "一号楼土建", "GB50500", 1205000, "3", "2024-05" }, new object[] { f.gName, f.PriceType, f.BuildVerID, f.gUserID, f.mInfoPriceName });
            // The rows of project 11 in the t_cost_ tables; project 12 has its own root "Ba".
            Assert.Equal(new[] { "Ba", "B1", "B2" }, f.fDepts.Keys);
            Assert.Equal("一号楼土建", f.fDepts["Ba"].Name);
            Assert.Equal("B1", f.fDepts["B2"].ParentID);
            Assert.Equal(500, f.fDepts["B2"].TotalFare);
            Assert.Equal("人工平整场地", f.fTasks.Single().Value.Name);
            Assert.Equal(5, f.fTasks["T1"].mReTasks.Single().Amount);
            Assert.Equal(new[] { "R1", "R2" }, f.fResources.Keys.OrderBy(k => k));
            // A new resource of base R1 takes the project's next free number on the server.
            Assert.Equal("R1.1", f.gCalculateResource.GetNewResourceID(new cJkBasicObject.cResource { mResBaseID = "R1" }, false));
            // The fee table is the XML kept with the project's row.
            Assert.Equal(new[] { "ZJF", "HJ" }, f.gFareTab.gFareItems.Values.Select(x => x.PinYin));

            f.gName = "一号楼(改)";
            Assert.True(new cSaveBudgetFile { NowProject = cp, NowFloor = f }.SavePjInfo(""));
            cValidFloor back = WebFloor(Session(cp.g_Webs.Url));
            Assert.True(new cDBCost { NowProject = back.NowProject, NowFloor = back }.ReadFloorDB(0));
            Assert.Equal("一号楼(改)", back.gName);
            Assert.Equal("一号楼(改)", cp.g_Webs.GetExecuteObj("select PName from T_ZJ_GCXMPERIOD where ID = 5"));
            Assert.Equal(1L, cp.g_Webs.GetExecuteObj("select count(*) from T_ZJ_GCXMPERIOD where ProjID = 11"));
        }

        [Fact]
        public void J23_TemplatesPricesAndLogOnTheServer()
        {
            CostProject cp = Session(ServerDb());
            cMouldData md = new cMouldData { NowProject = cp, g_MouldType = eMouldType.Print };
            cMouldBasic a = new cMouldBasic { mName = "分部分项表", vOrder = 1, gXmlValue = "<Mould v='1'/>", gStringFlowRole = "R1", ChangeState = 1 };
            cMouldBasic b = new cMouldBasic { mName = "措施项目表", vOrder = 2, gXmlValue = "<Mould/>", ChangeState = 1 };
            Assert.True(md.SaveWebPrintTemplets(new List<cMouldBasic> { a, b }));
            Assert.Equal(new[] { 1, 2 }, new[] { a.ID, b.ID });
            // One batch: the first renamed with new XML, the second deleted.
            a.mName = "分部分项清单";
            a.gXmlValue = "<Mould v='2'/>";
            a.ChangeState = 1;
            b.IsDelete = true;
            b.ChangeState = 1;
            Assert.True(md.SaveWebPrintTemplets(new List<cMouldBasic> { a, b }));
            Assert.Equal(new[] { "分部分项清单", "<Mould v='2'/>", "R1" }, new[] { "PName", "XmlMark", "FlowInfo" }.Select(x => md.GetTableResult(1, x, "w")));
            Assert.Equal("", md.GetTableResult(2, "PName", "w"));

            // Info prices of period 5.
            cDataTable prices = new cDataTable { NowProject = cp };
            Assert.Equal(new[] { "R1:4520", "R2:480" }, prices.ReadInfoPrices(5).Select(r => r.ID + ":" + r.Price));
            // Renewing a unit project's prices from the server is behind the cloud check: the price stays.
            cValidFloor f = new cValidFloor { mInfoPriceName = "2024-05" };
            f.fResources = new Dictionary<string, cJkBasicObject.cResource> { { "R1", new cJkBasicObject.cResource { NTaxPrice = 3900, MartPrice = 3900 } } };
            prices.m_DBFloor = f;
            prices.GetReListInfoPrice("R1");
            Assert.Equal(3900, f.fResources["R1"].NTaxPrice);
            // The process log needs a signed-in user; sign-in is refused, so nothing is written.
            Assert.False(new cEngineDB { NowProject = cp }.WriteProcessLog(11, 1, 0, "打开", 1));
            Assert.Equal(0L, cp.g_Webs.GetExecuteObj("select count(*) from t_sche_log"));
        }

        [Fact]
        public void J25_FilingAnalysisSumsEachUnitFile()
        {
            TestSupport.AnswerMessageBoxes();
            CostProject cp = Session(ServerDb());
            CostFiling filing = new CostFiling();
            foreach (cValidFloor f in new[] { WebFloor(cp, 11), WebFloor(cp, 12) })
            {
                Assert.True(new cDBCost { NowProject = cp, NowFloor = f }.ReadFloorDB(3));
                filing.AddCostFloor(f, false);
            }
            Assert.True(new cDBFiling { NowProject = cp }.CalculateAnalysis(filing));
            // Each file's totals through its own fee table: 合计 (HJ) is item 2 of the first and item 3 of the second.
            Assert.Equal(new[] { "{ZJF}=160000", "{HJ}=205000" }, filing.AnalyTab.getAllFare().Values.Select(x => x.GetFareCode() + "=" + x.GetFareValue()));
            Assert.False(new cDBFiling { NowProject = cp }.CalculateAnalysis(new CostFiling()));
        }

        [Fact]
        public void J24_CloudTeamRefusedBehindNetActivity()
        {
            CostProject cp = Session(ServerDb());
            cDataPath dp = new cDataPath { m_BillCloudDB = new cDataTable { NowProject = cp } };
            cServeBranch steel = new cServeBranch { TeamType = cJkBasicObject.tsIndexType.stResource, BillID = "C001", Unit = "t" };
            Assert.False(dp.CreateCloudTeam(steel, false));
            Assert.Null(dp.GetCloudTeam(steel, false));
            Assert.Null(steel.ChildRecord);
        }

        [Fact]
        public void J24_CloudPricesReadMatchedAndCounted()
        {
            CostProject cp = Session(ServerDb());
            cDataTable cloud = new cDataTable { NowProject = cp };
            // Steel by code C001 in t with a price: R1 at 4000 and R7 at 4210 (R8 is in kg, R9 has no price).
            cServeBranch steel = new cServeBranch { TeamType = cJkBasicObject.tsIndexType.stResource, NewID = "C001", NewUnit = "t" };
            Assert.True(cloud.ReadBudgetCloudData(steel, false));
            Assert.Equal(new[] { "螺纹钢 HRB400", "螺纹钢 HRB400 φ12" }, steel.ChildRecord.Select(r => r.Name));
            steel.CalculteTeamResult(false);
            Assert.Equal(new[] { 4105.0, 4210, 4000 }, new[] { steel.tAvgPrice, steel.tMaxPrice, steel.tMinPrice });
            Assert.Equal("R1,R7", steel.Origins);
            // 4210 lies 5.25% above the reference 4000, beyond a 5% rate, so only R1 is counted.
            steel.fAvgPrice = 4000;
            steel.WarpRate = 5;
            steel.CalculteTeamResult(true);
            Assert.Equal(1, steel.ChildRecord[1].Debar);
            Assert.Equal(4000, steel.tAvgPrice);
            Assert.Equal(1, steel.ChileNum);
            Assert.Equal("400;12", steel.ChildRecord[1].GetNumberForName(steel.ChildRecord[1].Name));
            Assert.Equal("30;≤100;三", steel.ChildRecord[0].GetNumberForName("C30商品砼\r\n管径≤100mm三层"));

            // Concrete quotes matched to a team by its ID or by its marks and units.
            cServeBranch c30 = new cServeBranch { TeamID = 5, TeamId = "5", Unit = "m3;立方米" };
            c30.BwChild = new List<cJkBasicObject.cEarmark> { new cJkBasicObject.cEarmark { sEarMark = "C30" }, new cJkBasicObject.cEarmark { sEarMark = "泵送", Exclusion = "现拌" } };
            var quotes = new List<cServeRecord>
            {
                new cServeRecord { ServeID = "A", Name = "C30商品砼泵送", Unit = "m3", UnitPrice = 480 },
                new cServeRecord { ServeID = "B", Name = "C30商品砼", Unit = "立方米", UnitPrice = 450 },
                new cServeRecord { ServeID = "C", Name = "C30泵送", Unit = "t", UnitPrice = 1 },
                new cServeRecord { ServeID = "D", Name = "C25", Unit = "m3", UnitPrice = 460, TeamID = 5 },
                new cServeRecord { ServeID = "E", Name = "C30泵送", Unit = "m3", UnitPrice = 999, TeamID = 5, Debar = 2 },
                new cServeRecord { ServeID = "F", Name = "C30现拌泵送", Unit = "m3", UnitPrice = 400 },
            };
            Assert.Equal(new[] { 1, 0, -1, 0, 1, -1 }, quotes.Select(q => c30.TidyBeWrite(q)));
            // A mark that starts with a digit does not match inside a longer number.
            var n30 = new cServeBranch { Unit = "m3", BwChild = new List<cJkBasicObject.cEarmark> { new cJkBasicObject.cEarmark { sEarMark = "30" } } };
            Assert.Equal(0, n30.TidyBeWrite(new cServeRecord { Name = "C130商品砼", Unit = "m3" }));
            c30.AutoMatching(quotes);
            Assert.Equal(new[] { "A", "D" }, c30.ChildRecord.Select(r => r.ServeID));
            Assert.Equal(5, quotes[0].TeamID);
            c30.CalculteTeamResult(false);
            Assert.Equal(470, c30.tAvgPrice);

            // The cloud branches of a bill held in memory, and the leaf whose chain of names fits a bill item best.
            cDataPath dp = new cDataPath { m_BillCloudDB = cloud };
            cloud.AddNewBranch(new cJkBasicObject.cBranch { ID = 1, BillID = "010501", Name = "混凝土" });
            cloud.AddNewBranch(new cJkBasicObject.cBranch { ID = 2, ParentID = 1, BillID = "010501", Name = "C30", SortNo = 1 });
            cloud.AddNewBranch(new cJkBasicObject.cBranch { ID = 4, ParentID = 2, BillID = "010501", Name = "现拌", LeafID = "4", SortNo = 1 });
            cloud.AddNewBranch(new cJkBasicObject.cBranch { ID = 3, ParentID = 2, BillID = "010501", Name = "泵送", LeafID = "3", SortNo = 2 });
            List<cJkBasicObject.cBranch> branches = dp.ReadCloudBranch("010501");
            Assert.Equal(new[] { 1, 2, 4, 3 }, branches.Select(b => b.ID));
            Assert.Equal(3, dp.GetCloudBranch(branches, "C30商品砼泵送", "m3").ID);
            // The server's catalog of a bill: of the leaves under 面砖, 300x600 fits.
            cDataPath web = new cDataPath { m_BillCloudDB = new cDataTable { NowProject = cp, ConnType = "WEB", OppositePath = "t_cost_", oTabType = cJKBasicTableMould.TablesType.CloudList } };
            Assert.Equal(4, web.GetCloudBranch(web.ReadCloudBranch("011204003"), "面砖 300x600", "m2").ID);
        }
    }
}
