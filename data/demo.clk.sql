-- The resource library (a .clk file): catalog ResCatalog, items resource (SType 0 labour, 1 material, 2 machine).
CREATE TABLE ResCatalog (ID INTEGER PRIMARY KEY AUTOINCREMENT, CatalogID TEXT COLLATE NOCASE, CatalogName TEXT COLLATE NOCASE, parent INTEGER,
  origins INTEGER, Remark TEXT COLLATE NOCASE, ExponentID INTEGER);
INSERT INTO ResCatalog VALUES (1, '0', '人工', 0, 0, '', 0), (2, '1', '材料', 0, 0, '', 0), (3, '2', '机械', 0, 0, '', 0);
CREATE TABLE resource (ID TEXT COLLATE NOCASE PRIMARY KEY, RStandard TEXT COLLATE NOCASE, RStandard1 TEXT COLLATE NOCASE, Name TEXT COLLATE NOCASE,
  FiveCode TEXT COLLATE NOCASE, StandardID TEXT COLLATE NOCASE, Unit TEXT COLLATE NOCASE, SType INTEGER, MainR BIT, Price DOUBLE, RationPrice DOUBLE,
  MartPrice DOUBLE, PerTax DOUBLE, sortmark TEXT COLLATE NOCASE, NTaxPrice DOUBLE, Parent INTEGER, AutoAdjust TEXT COLLATE NOCASE,
  PYCODE TEXT COLLATE NOCASE, OrderNum INTEGER, IsPlus BIT);
INSERT INTO resource VALUES
  ('00001', '', '', '综合工日', '', '', '工日', 0, 0, 100, 100, 100, 0, '', 100, 1, '', 'ZHGR', 1, 0),
  ('C0001', '42.5', '', '水泥', '', '', 't', 1, 1, 500, 500, 500, 0, '', 500, 2, '', 'SN', 2, 0),
  ('C0002', '中砂', '', '砂', '', '', 'm3', 1, 0, 50, 50, 50, 0, '', 50, 2, '', 'S', 3, 0),
  ('J0001', '1t', '', '机动翻斗车', '', '', '台班', 2, 0, 200, 200, 200, 0, '', 200, 3, '', 'JDFDC', 4, 0);
CREATE TABLE ResPBFX (ID INTEGER PRIMARY KEY AUTOINCREMENT, RationID TEXT COLLATE NOCASE, ResourceID TEXT COLLATE NOCASE, Amount DOUBLE, Modulus DOUBLE, IsDelete BIT);
CREATE TABLE InforPriceCatalog (ID INTEGER PRIMARY KEY AUTOINCREMENT, parent INTEGER, Origins INTEGER, AreaID INTEGER, CatalogName TEXT COLLATE NOCASE);
INSERT INTO InforPriceCatalog VALUES (1, 0, 1, 43, '2024年1月');
CREATE TABLE InfoPrice (ID INTEGER PRIMARY KEY AUTOINCREMENT, ResouceID TEXT COLLATE NOCASE, Parent INTEGER, Price DOUBLE, iTaxPrice DOUBLE, NTaxPrice DOUBLE);
INSERT INTO InfoPrice (ResouceID, Parent, Price, iTaxPrice, NTaxPrice) VALUES ('C0001', 1, 550, 550, 500);
CREATE TABLE respbinfo (pbtype INTEGER, va TEXT COLLATE NOCASE, pbname TEXT COLLATE NOCASE);
CREATE TABLE tempcode (tCode TEXT COLLATE NOCASE, wDate TEXT COLLATE NOCASE, LockID TEXT COLLATE NOCASE, CodeType INTEGER);
