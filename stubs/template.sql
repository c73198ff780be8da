-- The template server's database (SQL Server) for the stand-in in SqlClient.cs: the table that
-- cMouldData.SaveTempPrintTemplets writes, in its plainest form. Make the file with
-- sqlite3 FILE ".read template.sql" and name it in CostSetup.XML as 模板服务器/Address.
create table t_proc_Template (PCode integer primary key, PName text collate nocase, ParentID integer, POrder integer, DBType integer,
  pSymbol text collate nocase, IsDir integer, BCheck integer, FlowInfo text collate nocase, XmlMark text collate nocase);
