-- The settings database (CostSetup.ind in the work folder): its tables as CareteOrTidyMDB.CreateCostSetup makes them,
-- and one fee template (mFareTemplate.xmlmark, read by cDBFare.GetNetFareTemplet and BulidFareTab).
BEGIN TRANSACTION;
CREATE TABLE [mPrintTemplate] ([PCode] INTEGER, [ParentID] INTEGER, [POrder] INTEGER, [GroupID] INTEGER, [DBType] INTEGER, [PName] TEXT collate nocase, [mFareTemplate] TEXT collate nocase, [FlowInfo] TEXT collate nocase, [pSymbol] TEXT collate nocase, [IsDir] BIT, [IsGroup] BIT, [XmlMark] MEMO collate nocase, [Remark] MEMO collate nocase, [BeltData] MEMO collate nocase, PRIMARY KEY (PCode));
CREATE TABLE [Analytemplate] ([PCode] INTEGER, [ParentID] INTEGER, [POrder] INTEGER, [GroupID] INTEGER, [DBType] INTEGER, [PName] TEXT collate nocase, [mFareTemplate] TEXT collate nocase, [FlowInfo] TEXT collate nocase, [pSymbol] TEXT collate nocase, [IsDir] BIT, [IsGroup] BIT, [XmlMark] MEMO collate nocase, [Remark] MEMO collate nocase, [BeltData] MEMO collate nocase, PRIMARY KEY (PCode));
CREATE TABLE [mFareTemplate] ([PntID] INTEGER, [Parent] INTEGER, [FareType] INTEGER DEFAULT 0, [PCode] TEXT collate nocase, [PName] TEXT collate nocase, [IsDir] BIT, [xmlmark] MEMO collate nocase, PRIMARY KEY (PntID));
INSERT INTO mFareTemplate (PntID, Parent, FareType, PCode, PName, IsDir, xmlmark) VALUES
  (1, 0, 0, '01', '建筑工程', 1, ''),
  (2, 1, 0, '01.01', '示例取费', 0, '<FareTab Name="示例取费" ID="2"><Item FactID="a1" ShowID="1" Name="直接费" Expres="RG_HJ+CL_HJ+JX_HJ" Modulus="100" Variable="ZJF" IsBill="1" /><Item FactID="a2" ShowID="2" Name="管理费" Expres="ZJF" Modulus="10" Variable="GLF" IsBill="1" /><Item FactID="a3" ShowID="3" Name="合计" Expres="ZJF+GLF" Modulus="100" Variable="HJ" IsTol="1" IsBill="1" /></FareTab>');
COMMIT;
