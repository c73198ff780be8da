-- The bill library (a .qdk file): catalog BillCatalog, items BillItem (9-digit codes), their quota items in RelevanceTasks (';'),
-- their count rule and work content as ids of BillCountRule / BillWorkMatter rows.
CREATE TABLE BillCatalog (ID INTEGER PRIMARY KEY AUTOINCREMENT, CatalogID TEXT COLLATE NOCASE, CatalogName TEXT COLLATE NOCASE, parent INTEGER,
  origins INTEGER, StateID TEXT COLLATE NOCASE, Remark TEXT COLLATE NOCASE, Bspecialty TEXT COLLATE NOCASE, ReleRation TEXT COLLATE NOCASE,
  ExponentID INTEGER, SortID INTEGER);
INSERT INTO BillCatalog VALUES (1, '0101', '土石方工程', 0, 0, '', '', '01', '', 0, 1), (2, '0105', '混凝土工程', 0, 0, '', '', '01', '', 0, 2);
CREATE TABLE BillItem (id TEXT COLLATE NOCASE PRIMARY KEY, Name TEXT COLLATE NOCASE, Unit TEXT COLLATE NOCASE, Btype INTEGER, Parent INTEGER,
  qFareType INTEGER, StateID TEXT COLLATE NOCASE, Expressions TEXT COLLATE NOCASE, CountRule TEXT COLLATE NOCASE, Matter TEXT COLLATE NOCASE,
  BeWrite TEXT COLLATE NOCASE, StandardID TEXT COLLATE NOCASE, RelevanceTasks TEXT COLLATE NOCASE, RelevanceBranchs TEXT COLLATE NOCASE,
  OrderNum INTEGER, PYCODE TEXT COLLATE NOCASE, IsPlus BIT);
INSERT INTO BillItem (id, Name, Parent, OrderNum, IsPlus) VALUES ('State', '示例清单库', 0, 0, 0);
INSERT INTO BillItem (id, Name, Unit, Btype, Parent, qFareType, StateID, Expressions, CountRule, Matter, BeWrite, StandardID, RelevanceTasks, RelevanceBranchs, OrderNum, PYCODE, IsPlus) VALUES
  ('010101001', '挖一般土方', 'm3', 5, 1, 0, '', '', '1', '1', '', '', '1-1;1-2', '', 1, 'WYBTF', 0),
  ('010501001', '垫层', 'm3', 5, 2, 0, '', '', '1', '', '', '', '5-1', '', 2, 'DC', 0),
  ('010502001', '矩形柱', 'm3', 5, 2, 0, '', '', '1', '', '', '', '5-2', '', 3, 'JXZ', 0);
CREATE TABLE BillCountRule (id INTEGER PRIMARY KEY AUTOINCREMENT, RuleMark TEXT COLLATE NOCASE);
INSERT INTO BillCountRule (RuleMark) VALUES ('按设计图示尺寸以体积计算');
CREATE TABLE BillWorkMatter (id INTEGER PRIMARY KEY AUTOINCREMENT, WorkMark TEXT COLLATE NOCASE);
INSERT INTO BillWorkMatter (WorkMark) VALUES ('挖土、运输');
CREATE TABLE billbewrite (id INTEGER PRIMARY KEY AUTOINCREMENT, BeWrite TEXT COLLATE NOCASE, optionaValue TEXT COLLATE NOCASE);
INSERT INTO billbewrite (BeWrite, optionaValue) VALUES ('土壤类别', '一类土;二类土;三类土');
CREATE TABLE tempcode (tCode TEXT COLLATE NOCASE, wDate TEXT COLLATE NOCASE, LockID TEXT COLLATE NOCASE, CodeType INTEGER);
