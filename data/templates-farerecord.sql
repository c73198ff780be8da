-- Fee tables of a unit project (rows for a file made by CareteOrTidyMDB.CreateCostFile): F2 is the table in use (IsStat).
INSERT INTO Data_FareRecord (QItemID, QFareID, QType, QName, FCode, sCode, Expressions, Modulus, IsStat, IsTol, ProgramerName, bDel) VALUES
 ('F1', '', 1, '装饰工程', '', '', '', 100, 0, 0, '', 0),
 ('F1.1', 'F1', 10, '直接费', 'a1', '1', 'RGF', 100, 0, 0, 'ZJF', 0),
 ('F2', '', 1, '建筑工程', '', '', '', 100, 1, 0, '', 0),
 ('F2.1', 'F2', 10, '直接费', 'a1', '1', 'RGF+CLF+JXF', 100, 0, 0, 'ZJF', 0),
 ('F2.2', 'F2', 10, '管理费', 'a2', '2', 'ZJF', 12.5, 0, 0, 'GLF', 0),
 ('F2.3', 'F2', 10, '合计', 'c3', '3', 'ZJF+GLF', 100, 0, 1, 'HJ', 0);
INSERT INTO FarePro (ID, QFareID, FCode, Expressions, Modulus, ms, Condition, ProgramerName, bDel) VALUES
 ('1', 'F2', '1', 'RGF', 8, '人工', 'yg=1', 'GLF', 0),
 ('2', 'F1', '1', 'CLF', 5, '材料', 'yg=2', 'GLF', 0);
INSERT INTO PfDictionary (ID, QFareID, PfCode, PfName, PjV, PfDefault, bDel) VALUES
 ('1', 'F2', 'yg', '用工', '', '1', 0),
 ('2', 'F2', 'yg.1', '一类', '1', '', 0);
