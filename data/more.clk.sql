-- Rows added to a copy of demo.clk by the library tests (LibraryTests, BillEditTests): a brick and diesel that the
-- sample unit project does not use, the machine-shift make-up of the dumper J0001 (ResPBFX: 1 工日 and 10 kg of
-- diesel at 12, 220 in all) and the mix-code table respbinfo (pbtype 0 the kind, 1-5 the parts, 6 the grade codes).
INSERT INTO resource VALUES
  ('C0003', '240×115×53', '', '标准砖', '', '', '千块', 1, 0, 400, 400, 400, 0, '', 400, 2, '', 'BZZ', 5, 0),
  ('D0001', '0#', '', '柴油', '', '', 'kg', 1, 0, 12, 12, 12, 0, '', 12, 2, '', 'CY', 6, 0);
INSERT INTO ResPBFX (RationID, ResourceID, Amount, Modulus, IsDelete) VALUES ('J0001', '00001', 1, 1, 0), ('J0001', 'D0001', 10, 1, 0);
INSERT INTO respbinfo VALUES (0, 'hnt', '混凝土'), (1, '2', 'C20'), (1, '3', 'C30'), (2, '1', '碎石'), (6, 'hb2', 'C20'), (6, 'hb3', 'C30');
