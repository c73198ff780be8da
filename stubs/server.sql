-- The web server's database for the stand-in in BAS.cs: the tables that the web branches read and write,
-- in their plainest form (the "dbo." and "core." schemas dropped), with a few rows. Make the file with
-- sqlite3 FILE ".read server.sql" and name it in server.txt as the server's address.
create table t_Proc_OAMenu (ID integer primary key, MenuType integer, MenuName text collate nocase);
create table t_Sys_Dictionary (ID integer primary key, Parent integer, pName text collate nocase, pCode text collate nocase,
  fullCode text collate nocase, vlevel integer, vOrder text collate nocase, DicType integer);
create table company (ID integer primary key, NameCn text collate nocase, PYShort text collate nocase, companyrole integer, Status integer);
create table Quarter (ID integer primary key, QuarterName text collate nocase, LevelID integer, vOrder integer, CompanyID integer);
create table DeptInfo (ID integer primary key, ParentID integer, DeptName text collate nocase, LeadID integer, vOrder integer,
  CompanyID integer, Leaf text collate nocase);
create table T_Sys_UserCataLog (ID integer primary key, Parent integer, vOrder text collate nocase, CompanyID integer,
  vName text collate nocase, Duty text collate nocase, uRestrict integer, uLevel integer, Address text collate nocase,
  LinkMan text collate nocase, Tel text collate nocase, UserKeyNumber text collate nocase);
create table t_Sys_uKey (UserKeyNumber text collate nocase primary key, uName text collate nocase, uRestrict integer);
create table T_SYS_USER (ID integer primary key, USERCODE text collate nocase, ISSYS integer, Status integer,
  UserName text collate nocase, QuarterID integer, Mail text collate nocase, Phone text collate nocase,
  WechatCode text collate nocase, QQCode text collate nocase, LeadID integer, CompanyID integer, DeptID integer,
  UserKeyCode text collate nocase, UserKeyNumber text collate nocase, EffectiveDate datetime, writedate datetime,
  Activitytime datetime, Account text collate nocase, Loginsite text collate nocase, useNumber integer, uMacIP text collate nocase);
create table t_Sys_Roles (ID integer primary key, pName text collate nocase, pCode text collate nocase, WxApp integer,
  pRelation text collate nocase, DataType integer, porder integer);
create table T_Proc_Empower (ID text collate nocase primary key, ProjID integer, UserID integer, CommonID integer,
  RoleCode text collate nocase, PactList text collate nocase, bDel bit);
create table t_sys_FareInfo (ID integer primary key, sCode text collate nocase, fName text collate nocase,
  Expressions text collate nocase, fCode text collate nocase);
create table t_sys_LockFunctions (ID integer primary key, FunctionName text collate nocase, FunctionType integer);
create table t_cost_Data_Resource (ResourceID text collate nocase, ProjID integer, FileID integer, ShowID text collate nocase,
  Name text collate nocase, RStandard text collate nocase, Unit text collate nocase, Dept text collate nocase, SortID integer,
  Stype integer, StandardID text collate nocase, MartPrice double, RationPrice double, IsPHB bit, MainR bit, Temporarily bit,
  Amount double, OriginalPrice double, ConsultPrice double, GyPrice double, BlnPrint bit, IsPlus bit, IsAppraise bit,
  rModulus double, ProvidID text collate nocase, Provider text collate nocase, Intro text collate nocase, Produce text collate nocase,
  PHBPart text collate nocase, DeductType text collate nocase, PerTax double, NTaxMUL double, UserFareTaxD double,
  TaxDPrice double, IsOwner bit, vBackColor integer, primary key (ProjID, FileID, ResourceID));
create table T_ZJ_GCXMPERIOD (ID integer primary key, CommonID integer, ProjID integer, FileID integer, UserID integer,
  PName text collate nocase, PStype integer, Paragraph text collate nocase, PjArea double, PntType text collate nocase,
  EnType text collate nocase, Ver text collate nocase, BulidVer integer, PCode text collate nocase, AreaCode text collate nocase,
  RationPath text collate nocase, OpenNode text collate nocase, gRaState text collate nocase, InfoPriceName text collate nocase,
  Relation text collate nocase, dState integer, PjInfo text collate nocase, FareInfo text collate nocase, WorkDuty text collate nocase,
  NowCourse integer, HJF double, HJD double, HJZ double, HJB double, PerAdvance integer, PerBail integer, PerManpower integer,
  PerMaterial integer, PerMachine integer, PriceWeight text collate nocase, PRemark text collate nocase, PastWord text collate nocase,
  LockID text collate nocase, FareTabXml text collate nocase);
create table t_Sche_Template (PCode integer primary key, PName text collate nocase, ParentID integer, POrder integer, DBType integer,
  pSymbol text collate nocase, IsDir integer, BCheck integer, FlowInfo text collate nocase, XmlMark text collate nocase);
create table t_sche_log (ID integer primary key, commonid integer, ProjID integer, TermID integer, State integer, wDatetime datetime,
  UserID integer, Handlers text collate nocase, vRole text collate nocase, ZJLX text collate nocase, remark text collate nocase);
create table t_cost_CloudCatalog (id integer primary key, parent integer, catalogName text collate nocase, BillID text collate nocase,
  Unit text collate nocase);
create table InforPriceCatalog (ID integer primary key, parent integer, CatalogName text collate nocase);
create table InfoPrice (ID integer primary key, Parent integer, ResouceID text collate nocase, Price double, NTaxPrice double);
create table t_cost_PWBSINFO (ProjID integer, FileID integer, PartID text collate nocase, WOrder text collate nocase,
  sWBSID text collate nocase, StateID text collate nocase, Parent text collate nocase, wName text collate nocase,
  Unit text collate nocase, BOQ text collate nocase, Combination text collate nocase, xMount text collate nocase,
  gFareType text collate nocase, mFareType text collate nocase, speciality text collate nocase,
  PjFareSet text collate nocase, deMark text collate nocase, BulidUserID text collate nocase,
  WorkDutyID text collate nocase, JobLabel text collate nocase, AnalyseBranch text collate nocase,
  AnalyseItem text collate nocase, ApplyID text collate nocase, pStype integer, qFareType integer, gCalType integer,
  InputType integer, NoOpen integer, aDecimalt integer, vBackColor integer, LockState integer, BlnMain bit, bDel bit,
  Expressions text collate nocase, iBond text collate nocase, JSGZ text collate nocase, GCNR text collate nocase,
  Amount double, TotalFare double, FColligate double, DeTotalFare double, OtherFare double, WriteFare double,
  ControlFare double, nTaxFare double, ZCSBFare double, Modulus double, FareChange double, ResultFare text collate nocase,
  Applysemodulus double, ApplyNum double, ApplyPrice double, ApplyFare double, ApplyResult double, TeamID integer,
  incNum integer, supplyprix text collate nocase, statu text collate nocase, primary key (ProjID, FileID, PartID));
create table t_cost_Task_Engine (ProjID integer, FileID integer, PartID text collate nocase, WBSID text collate nocase,
  RationID text collate nocase, MeRationID text collate nocase, name text collate nocase, Unit text collate nocase,
  CODE text collate nocase, gFareType text collate nocase, mFareType text collate nocase, WOrder text collate nocase,
  FareOrigin text collate nocase, TBond text collate nocase, RBond text collate nocase, Remark5 text collate nocase,
  Remark7 text collate nocase, TaskMark text collate nocase, ApplyID text collate nocase, stype integer, qFareType integer,
  gCalType integer, aDecimalt integer, vBackColor integer, bDel bit, Expressions text collate nocase,
  JSGZ text collate nocase, GCNR text collate nocase, Amount double, tModulus double, TotalFare double, WkFare double,
  WkNum double, StFare double, MaFare double, FacilityFare double, WJJFare double, OtherFare double, WriteFare double,
  ConsuFare1 double, ConsuFare2 double, wkModu double, maModu double, QtModu double, stModu double, nTaxFare double,
  StFareKS double, MaFareKS double, FacilityFareKS double, WJJFareKS double, WJJFareLS double, DrTotalFare double,
  DrWkFare double, DrStFare double, DrmaFare double, ResultFare text collate nocase, ApplyNum double, ApplyPrice double,
  ApplyFare double, primary key (ProjID, FileID, PartID));
create table t_cost_Task_Resource (ProjID integer, FileID integer, ID text collate nocase, PartID text collate nocase,
  ReID text collate nocase, Parent text collate nocase, ResourceID text collate nocase, OldRID text collate nocase,
  Rtype integer, bytAttrib integer, Amount double, rModulus double, OldRNum double, IsPHB bit, IsBe bit, IsTotalNum bit,
  bDel bit, primary key (ProjID, FileID, ID));
create table t_cost_Data_FareExpres (ProjID integer, FileID integer, ID text collate nocase, QItemID text collate nocase,
  PartID text collate nocase, gFareType text collate nocase, TermID text collate nocase, UserInput text collate nocase,
  PntRule text collate nocase, uMark text collate nocase, Modulus double, Expressions text collate nocase, BEdit bit,
  bDel bit, primary key (ProjID, FileID, ID));
create table t_cost_Data_Formulas (ProjID integer, FileID integer, FormulaID text collate nocase,
  PartID text collate nocase, GclName text collate nocase, GclPosition text collate nocase, GclVoucher text collate nocase,
  TermID text collate nocase, FormulaMark text collate nocase, FloorID text collate nocase, ParenID text collate nocase,
  GclDigital integer, GclOrder integer, FormulaType integer, ObjType integer, vBackColor integer, GclModulus double,
  GclAmount double, GclExpress text collate nocase, PrintText text collate nocase, bDel bit, vConfirm bit,
  primary key (ProjID, FileID, FormulaID));
create table t_cost_DataMarks (ProjID integer, FileID integer, ID text collate nocase, PartID text collate nocase,
  TermID text collate nocase, mNode text collate nocase, DateType integer, ItemType integer, vSeat integer,
  primary key (ProjID, FileID, ID));

insert into t_Proc_OAMenu values (3, 85, '单位类型');
insert into t_Sys_Dictionary values (1, 0, '本单位', '00', '00', 0, '1', 3);
insert into t_Sys_Dictionary values (2, 0, '建设单位', '01', '01', 0, '2', 3);
insert into t_Sys_Dictionary values (3, 0, '政府投资', '0101', '01.01', 1, '2.1', 3);
insert into company values (1, '建设单位甲', 'JSDWJ', 2, 0);
insert into company values (2, '造价咨询公司', 'ZJZXGS', 1, 0);
insert into Quarter values (1, '造价员', 0, 2, 2);
insert into Quarter values (2, '审核员', 0, 1, 2);
insert into Quarter values (3, '现场代表', 0, 1, 1);
insert into DeptInfo values (1, 0, '咨询部', 0, 1, 2, '1,2');
insert into DeptInfo values (2, 1, '土建组', 0, 2, 2, '');
insert into DeptInfo values (3, 0, '工程部', 0, 1, 1, '');
insert into T_Sys_UserCataLog values (1, 0, '01', 2, '造价咨询公司', '', 0, 1, '', '', '', '');
insert into T_Sys_UserCataLog values (2, 1, '0101', 2, '土建组', '', 0, 1, '', '', '', '');
insert into T_Sys_UserCataLog values (3, 0, '02', 1, '建设单位甲', '', 0, 1, '', '', '', '');
insert into T_SYS_USER (ID, USERCODE, ISSYS, Status, UserName, QuarterID, LeadID, CompanyID, DeptID, Account, useNumber)
  values (3, 'U003', 0, 0, '张工', 1, 0, 2, 2, 'zhang', 0);
insert into T_SYS_USER (ID, USERCODE, ISSYS, Status, UserName, QuarterID, LeadID, CompanyID, DeptID, Account, useNumber)
  values (4, 'U004', 0, 0, '李工', 2, 3, 2, 2, 'li', 0);
insert into t_Sys_Roles values (1, '编制', 'BZ', 0, '', 1, 1);
insert into t_Sys_Roles values (2, '审核', 'SH', 0, 'BZ', 1, 2);
insert into t_Sys_Roles values (3, '审批', 'SP', 0, 'SH', 2, 3);
insert into T_Proc_Empower values ('E1', 11, 3, 7, 'BZ', '', 0);
insert into T_Proc_Empower values ('E2', 11, 4, 7, 'SH', '', 0);
insert into T_Proc_Empower values ('E3', 12, 4, 8, 'BZ', '', 0);
insert into t_sys_FareInfo values (1, '{ZJF}', '直接费', 'ZJF', '1');
insert into t_sys_FareInfo values (2, '{HJ}', '工程造价', 'HJ', '2');
insert into t_cost_Data_Resource (ResourceID, ProjID, FileID, ShowID, Name, RStandard, Unit, MartPrice, Amount)
  values ('R1', 11, 1, 'C001', '螺纹钢', 'HRB400', 't', 4000, 2.5);
insert into t_cost_Data_Resource (ResourceID, ProjID, FileID, ShowID, Name, RStandard, Unit, MartPrice, Amount)
  values ('R7', 12, 2, 'C001', '螺纹钢', 'HRB400 φ12', 't', 4210, 1);
insert into t_cost_Data_Resource (ResourceID, ProjID, FileID, ShowID, Name, RStandard, Unit, MartPrice, Amount)
  values ('R8', 12, 2, 'C001', '螺纹钢', '', 'kg', 4.2, 300);
insert into t_cost_Data_Resource (ResourceID, ProjID, FileID, ShowID, Name, RStandard, Unit, MartPrice, Amount)
  values ('R9', 12, 2, 'C001', '螺纹钢', '', 't', 0, 1);
insert into T_ZJ_GCXMPERIOD (ID, CommonID, ProjID, FileID, UserID, PName, PStype, PntType, Ver, BulidVer, AreaCode, InfoPriceName, PjInfo, HJF, FareTabXml)
  values (1, 7, 11, 1, 3, '一号楼土建', 1, 'GB50500', '1.2.5', 1205000, '43', '2024-05', 'gcmc=一号楼', 125000,
  '<取费模板 ID="7" TabName="建筑工程" SuitArea="43" DBName="" print=""><item ID="1" Sort="a" FactID="a1" ShowID="1" Name="直接费" Expres="RGF+CLF" Modulus="100" Variable="ZJF" Type="0" Level="1" /><item ID="2" Sort="a" FactID="a2" ShowID="2" Name="合计" Expres="ZJF" Modulus="100" Variable="HJ" Type="0" Level="1" IsTol="1" /></取费模板>');
insert into T_ZJ_GCXMPERIOD (ID, CommonID, ProjID, FileID, UserID, PName, PStype, PntType, BulidVer, FareTabXml)
  values (2, 7, 12, 2, 4, '二号楼安装', 1, 'GB50500', 1205000,
  '<取费模板 ID="8" TabName="安装工程" SuitArea="43" DBName="" print=""><item ID="1" Sort="a" FactID="a1" ShowID="1" Name="直接费" Expres="RGF+CLF" Modulus="100" Variable="ZJF" Type="0" Level="1" /><item ID="2" Sort="a" FactID="a2" ShowID="2" Name="措施费" Expres="RGF" Modulus="5" Variable="CSF" Type="0" Level="1" /><item ID="3" Sort="a" FactID="a3" ShowID="3" Name="合计" Expres="ZJF+CSF" Modulus="100" Variable="HJ" Type="0" Level="1" IsTol="1" /></取费模板>');
insert into InforPriceCatalog values (5, 0, '2024-05');
insert into InforPriceCatalog values (6, 0, '2024-06');
insert into InfoPrice (Parent, ResouceID, Price, NTaxPrice) values (5, 'R1', 4520, 4000);
insert into InfoPrice (Parent, ResouceID, Price, NTaxPrice) values (5, 'R2', 480, 466);
insert into InfoPrice (Parent, ResouceID, Price, NTaxPrice) values (6, 'R1', 4600, 4070);
insert into t_cost_PWBSINFO (ProjID, FileID, PartID, WOrder, Parent, pStype, wName, ResultFare)
  values (11, 1, 'Ba', '1', '', 0, '一号楼土建', '<R><F C="1" L="" V="100000"/><F C="2" L="" V="125000"/></R>');
insert into t_cost_PWBSINFO (ProjID, FileID, PartID, WOrder, Parent, pStype, wName) values (11, 1, 'B1', '1.1', 'Ba', 1, '土石方工程');
insert into t_cost_PWBSINFO (ProjID, FileID, PartID, WOrder, Parent, pStype, wName, BOQ, Unit, Amount, TotalFare)
  values (11, 1, 'B2', '1.1.1', 'B1', 20, '平整场地', '010101001001', 'm2', 100, 500);
insert into t_cost_PWBSINFO (ProjID, FileID, PartID, WOrder, Parent, pStype, wName, ResultFare)
  values (12, 2, 'Ba', '1', '', 0, '二号楼安装', '<R><F C="1" L="" V="60000"/><F C="2" L="" V="5000"/><F C="3" L="" V="80000"/></R>');
insert into t_cost_Task_Engine (ProjID, FileID, PartID, WBSID, RationID, name, Unit, Amount, TotalFare, bDel)
  values (11, 1, 'T1', 'B2', '1-1', '人工平整场地', '100m2', 1, 500, 0);
insert into t_cost_Task_Resource (ProjID, FileID, ID, PartID, ReID, ResourceID, Amount, bDel) values (11, 1, '1', 'T1', '1', 'R2', 5, 0);
insert into t_cost_Data_Resource (ResourceID, ProjID, FileID, ShowID, Name, Unit, Stype, MartPrice, RationPrice, Amount)
  values ('R2', 11, 1, '00001', '综合人工', '工日', 1, 100, 100, 5);
insert into t_cost_CloudCatalog values (1, 0, '墙面块料', '011204003', 'm2');
insert into t_cost_CloudCatalog values (2, 1, '面砖', '011204003', 'm2');
insert into t_cost_CloudCatalog values (3, 2, '200x300', '011204003', 'm2');
insert into t_cost_CloudCatalog values (4, 2, '300x600', '011204003', 'm2');
