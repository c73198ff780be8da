-- A small resource library for the concrete-grade replacement (cDataTable.AutoReplaceRaskHNT): two ready-mixed
-- concretes, grade codes hb2 (C20) and hb3 (C30); C30 carries conversion rule 1 of its AutoAdjust table.
CREATE TABLE resource (ID TEXT COLLATE NOCASE, RStandard TEXT COLLATE NOCASE, Name TEXT COLLATE NOCASE, FiveCode INTEGER, StandardID TEXT COLLATE NOCASE, Unit TEXT COLLATE NOCASE, SType INTEGER, MainR BIT, Price DOUBLE, RationPrice DOUBLE, MartPrice DOUBLE, PerTax DOUBLE, sortmark INTEGER, NTaxPrice DOUBLE, Parent INTEGER, RStandard1 TEXT COLLATE NOCASE, AutoAdjust TEXT COLLATE NOCASE);
INSERT INTO resource VALUES
  ('H0001', 'C20', '商品混凝土', 0, '', 'm3', 6, 1, 400, 400, 400, 0, 1, 400, 0, 'hb2', ''),
  ('H0002', 'C30', '商品混凝土', 0, '', 'm3', 6, 1, 450, 450, 450, 0, 2, 450, 0, 'hb3', '1');
CREATE TABLE AutoAdjust (ID INTEGER PRIMARY KEY AUTOINCREMENT, Prompt TEXT COLLATE NOCASE, Content TEXT COLLATE NOCASE, Prima TEXT COLLATE NOCASE);
INSERT INTO AutoAdjust (ID, Prompt, Content, Prima) VALUES (1, 'C30损耗', '(H0001)*1.02', '');
