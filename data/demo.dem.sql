-- The quota library (a .dem file): catalog RationCatalog, items RationItem, their resources ration2; CountRule and Matter
-- hold ids of RationCountRule / RationWorkMatter rows.
CREATE TABLE RationCatalog (ID INTEGER PRIMARY KEY AUTOINCREMENT, CatalogID TEXT COLLATE NOCASE, CatalogName TEXT COLLATE NOCASE, parent INTEGER,
  origins INTEGER, Remark TEXT COLLATE NOCASE, SortID INTEGER, BillCode TEXT COLLATE NOCASE, ExponentID INTEGER);
INSERT INTO RationCatalog VALUES (1, '1', '土石方工程', 0, 0, '', 1, '0101', 0), (2, '5', '混凝土工程', 0, 0, '', 2, '0105', 0);
CREATE TABLE RationItem (id TEXT COLLATE NOCASE PRIMARY KEY, Name TEXT COLLATE NOCASE, Unit TEXT COLLATE NOCASE, SType INTEGER, FareSType INTEGER,
  Remark3 TEXT COLLATE NOCASE, Remark4 TEXT COLLATE NOCASE, Remark5 TEXT COLLATE NOCASE, Remark7 TEXT COLLATE NOCASE, Parent INTEGER,
  fare DOUBLE, OtherFare DOUBLE, ConsuFare DOUBLE, WkFare DOUBLE, StFare DOUBLE, MaFare DOUBLE, CountRule TEXT COLLATE NOCASE,
  Matter TEXT COLLATE NOCASE, BillList TEXT COLLATE NOCASE, OrderNum INTEGER, PYCODE TEXT COLLATE NOCASE, IsPlus BIT, BeWrite TEXT COLLATE NOCASE,
  StateID TEXT COLLATE NOCASE, Btype INTEGER);
-- The 'state' row names the library; Remark7 is its encryption mode (0: none).
INSERT INTO RationItem (id, Name, Remark3, Remark7, Parent, OrderNum, IsPlus) VALUES ('state', '示例定额库', '', '0', 0, 0, 0);
INSERT INTO RationItem (id, Name, Unit, SType, FareSType, Parent, fare, OtherFare, ConsuFare, WkFare, StFare, MaFare, CountRule, Matter, BillList, OrderNum, PYCODE, IsPlus, StateID, Btype) VALUES
  ('1-1', '人工挖土方', 'm3', 0, 0, 1, 50, 0, 0, 50, 0, 0, '1', '', '010101001', 1, 'RGWTF', 0, '', 0),
  ('1-2', '土方运输', 'm3', 0, 0, 1, 20, 0, 0, 10, 0, 10, '', '', '010101001', 2, 'TFYS', 0, '', 0),
  ('5-1', '混凝土垫层', 'm3', 0, 0, 2, 275, 0, 0, 100, 175, 0, '1', '1', '010501001', 3, 'HNTDC', 0, '', 0),
  ('5-2', '混凝土矩形柱', 'm3', 0, 0, 2, 445, 0, 0, 200, 225, 20, '1', '1', '010502001', 4, 'HNTJXZ', 0, '', 0);
CREATE TABLE ration2 (ID INTEGER PRIMARY KEY AUTOINCREMENT, RationID TEXT COLLATE NOCASE, ResourceID TEXT COLLATE NOCASE, Amount DOUBLE, Rtype INTEGER,
  Supplement BIT, Kind TEXT COLLATE NOCASE, Modulus DOUBLE, IsDelete BIT);
INSERT INTO ration2 (RationID, ResourceID, Amount, Rtype, Supplement, Kind, Modulus, IsDelete) VALUES
  ('1-1', '00001', 0.5, 0, 0, 0, 1, 0),
  ('1-2', '00001', 0.1, 0, 0, 0, 1, 0), ('1-2', 'J0001', 0.05, 2, 0, 0, 1, 0),
  ('5-1', '00001', 1, 0, 0, 0, 1, 0), ('5-1', 'C0001', 0.3, 1, 0, 0, 1, 0), ('5-1', 'C0002', 0.5, 1, 0, 0, 1, 0),
  ('5-2', '00001', 2, 0, 0, 0, 1, 0), ('5-2', 'C0001', 0.4, 1, 0, 0, 1, 0), ('5-2', 'C0002', 0.5, 1, 0, 0, 1, 0), ('5-2', 'J0001', 0.1, 2, 0, 0, 1, 0);
CREATE TABLE RationCountRule (id INTEGER PRIMARY KEY AUTOINCREMENT, RuleMark TEXT COLLATE NOCASE);
INSERT INTO RationCountRule (RuleMark) VALUES ('按设计图示尺寸以体积计算');
CREATE TABLE RationWorkMatter (id INTEGER PRIMARY KEY AUTOINCREMENT, WorkMark TEXT COLLATE NOCASE);
INSERT INTO RationWorkMatter (WorkMark) VALUES ('浇捣、养护');
CREATE TABLE AutoAdjust (ID INTEGER PRIMARY KEY AUTOINCREMENT, Prompt TEXT COLLATE NOCASE, Content TEXT COLLATE NOCASE, Prima TEXT COLLATE NOCASE);
CREATE TABLE Ration5 (ID INTEGER PRIMARY KEY AUTOINCREMENT, prompt TEXT COLLATE NOCASE, InnerID TEXT COLLATE NOCASE, StrRepl TEXT COLLATE NOCASE,
  cacl TEXT COLLATE NOCASE, addSub TEXT COLLATE NOCASE, numStander DOUBLE, numRound DOUBLE, numStep DOUBLE, UpLimit DOUBLE, DownLimit DOUBLE, Type INTEGER);
CREATE TABLE tempcode (tCode TEXT COLLATE NOCASE, wDate TEXT COLLATE NOCASE, LockID TEXT COLLATE NOCASE, CodeType INTEGER);
