-- The library list (a .dsu file): cEngineDB.GetmUserDBs finds it in the database folder, and the
-- unit projects whose PCode is its name ('demo') are bound to the libraries it lists.
CREATE TABLE DefRationPath (Path TEXT COLLATE NOCASE, Name TEXT COLLATE NOCASE, FileType INTEGER, Code TEXT COLLATE NOCASE,
  RSpecialty TEXT COLLATE NOCASE, IsOpen BIT, LBOQ TEXT COLLATE NOCASE, SuitArea TEXT COLLATE NOCASE, YearCode TEXT COLLATE NOCASE);
INSERT INTO DefRationPath VALUES
  ('demo.qdk', '示例清单库', 1, '01', '', 1, '', '43', ''),
  ('demo.dem', '示例定额库', 2, '01', '', 1, 'demo', '43', ''),
  ('demo.clk', '示例材料库', 56, '01', '', 1, '', '43', '');
-- The user variables of the libraries (cEngineDB.ReadUserFareType).
CREATE TABLE UserFare (TabID INTEGER, SType INTEGER, sName TEXT COLLATE NOCASE, sCode TEXT COLLATE NOCASE, KsModulus DOUBLE, KSisMUL BIT, KSResSTYPE INTEGER);
INSERT INTO UserFare VALUES (1, 0, '人工调整系数', 'RGTZ', 1, 1, 0);
