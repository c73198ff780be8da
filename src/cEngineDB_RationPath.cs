/*
 * Turns the rows of a DefRationPath query into a cDataPath of cDataTable entries, and loads the
 * user fare variables for the current floor's data path. ReadUserFareType points the inherited
 * connection at the data path file; it saves ConnType and MconnString first and restores them in
 * finally, so the engine still points at the floor file afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using cJKBasicDB;
using cJkBasicObject;
using cJKTools;
using System.IO;

namespace evroLio
{
    /// <summary>
    /// 创建项目系统库
    /// </summary>
    public partial class cEngineDB
    {
        /// <summary>
        /// Converts each DefRationPath row into a cDataTable and merges rows that share a Name
        /// (ignoring case) and a FileType. New tables get consecutive TabID and Order values from a
        /// local counter that starts at 1. The passed DataSet is cleared and disposed before
        /// returning, and null comes back when no table was kept.
        /// </summary>
        private cDataPath RationPathDataSet(DataSet mDs)
        {
            try
            {
                if (mDs == null) return null;
                int Findculid = 0;
                cDataPath m_path = new cDataPath();
                m_path.IncludedTables = new List<cDataTable>();
                CareteOrTidyMDB cmdb = new CareteOrTidyMDB();
                foreach (DataRow myRow in mDs.Tables[0].Rows)
                {
                    string path = CTools.GetFieldString(myRow["Path"]);
                    string name = CTools.GetFieldString(myRow["Name"]);
                    // Rows without a name are ignored and use up no TabID.
                    if (string.IsNullOrEmpty(name)) continue;

                    int nRts = CTools.GetFieldInt(myRow["FileType"]);
                    cDataTable mtable = m_path.IncludedTables.Find(
                    delegate(cDataTable m)
                    {
                        return ((m != null)
                            && (string.Compare(m.Name, name, true) == 0)
                            && ((int)m.oTabType == nRts));
                    });
                    if (mtable == null)
                    {
                        mtable = new cDataTable();
                        Findculid++;
                        mtable.TabID = Findculid.ToString();
                        mtable.Order = Findculid;
                        mtable.Code = CTools.GetFieldString(myRow["Code"]);
                        mtable.Name = CTools.GetFieldString(myRow["Name"]);
                        // Spacialty starts as the Code and gains RSpecialty after a semicolon,
                        // e.g. Code A1 with RSpecialty B2 gives A1;B2.
                        mtable.Spacialty = CTools.GetFieldString(myRow["Code"]);
                        string mSpecialty = CTools.GetFieldString(myRow["RSpecialty"]);
                        if (!string.IsNullOrEmpty(mSpecialty))
                            mtable.Spacialty = mtable.Spacialty + ";" + mSpecialty;
                        mtable.IsOpen = CTools.GetFileBoolean(myRow["IsOpen"]);
                        mtable.LBOQ = CTools.GetFieldString(myRow["LBOQ"]);
                        mtable.OppositePath = path;
                        mtable.ConnType = "MDB";
                        // FileType 0, 1 and 2 map to Null, Rate and Fare, and other numbers are
                        // cast directly; for any value below 10, the table's own GetDBType then
                        // replaces that choice.
                        switch (nRts)
                        {
                            case 0: mtable.oTabType = cJKBasicTableMould.TablesType.Null;
                                break;
                            case 1: mtable.oTabType = cJKBasicTableMould.TablesType.Rate;
                                break;
                            case 2: mtable.oTabType = cJKBasicTableMould.TablesType.Fare;
                                break;
                            default:
                                mtable.oTabType = (cJKBasicTableMould.TablesType)nRts;
                                break;
                        }
                        if (nRts < 10)
                        {
                            mtable.oTabType = mtable.GetDBType();
                        }
                        // SuitArea is read only when the query returned that column.
                        if (mDs.Tables[0].Columns["SuitArea"] != null)
                            mtable.SuitArea = CTools.GetFieldString(myRow["SuitArea"]);

                        string mYearCode = CTools.GetFieldString(myRow["YearCode"]);
                        // YearCode is kept only when it contains a colon; otherwise the table
                        // keeps its default.
                        if (mYearCode.IndexOf(":") >=0) 
                            mtable.YearCode = mYearCode;

                        if (!string.IsNullOrEmpty(mtable.OppositePath))
                        {
                            // A path with a dot after its first character is treated as a file and
                            // resolved against the project's SysDBPath. When that file is missing,
                            // the row is dropped before it is added; when it exists, the file name
                            // without its extension replaces the row's Name.
                            if (mtable.OppositePath.IndexOf(".") > 0)
                            {
                                mtable.VeryPath = ToolFile.GetPathName(mtable.OppositePath, this.NowProject.SysDBPath);
                                if (!File.Exists(mtable.VeryPath))
                                {
                                    continue;
                                }
                                mtable.Name = Path.GetFileNameWithoutExtension(mtable.VeryPath);
                                mtable.ConnType = "MDB";
                            }
                        }
                        mtable.NowProject = this.NowProject;
                        mtable.DoCloseDbConnection();
                        // pExpert and CloudList tables switch to WEB, so the file check below is
                        // skipped for them.
                        switch (mtable.oTabType)
                        {
                            case cJKBasicTableMould.TablesType.pExpert :
                            case cJKBasicTableMould.TablesType.CloudList:
                                {
                                    mtable.ConnType = "WEB";
                                    break;
                                }
                        }
                        // SaveState is raised to at least 6 on every newly built table.
                        if (mtable.SaveState < 6)
                            mtable.SaveState = 6;
                    }
                    // For MDB tables, gEffective records whether VeryPath exists right now; the
                    // check runs for merged rows as well as new ones.
                    if (string.Compare(mtable.ConnType, "MDB", true) == 0)
                        mtable.gEffective = File.Exists(mtable.VeryPath);

                    if(string.IsNullOrEmpty(mtable.TabID))
                    {
                        this.NowFloor.g_DataPath.MaxTabID += 1;
                        mtable.TabID = this.NowFloor.g_DataPath.MaxTabID.ToString();
                    }
                    m_path.IncludedTables.Add(mtable);
                }
                // The caller's DataSet is consumed here and must not be used afterwards.
                mDs.Clear();
                mDs.Dispose();
                if (m_path.IncludedTables.Count > 0)
                    return m_path;
                else return null;
            }
            catch (Exception er)
            {
                throw er;
            }
        }

        /// <summary>
        /// Loads the user fare variable list only once per data path; when gUserFare is already
        /// set, nothing happens. Errors are shown in a message box instead of being thrown, and the
        /// incoming sTabName is replaced below.
        /// </summary>
        public void ReadUserFareType(string sTabName)
        {
            string conn = this.ConnType;
            string dbstring = this.MconnString;
            try
            {
                if (NowProject == null) return;
                if (this.NowFloor == null) return;
                // RenewDBPath is called before g_DataPath is inspected.
                this.NowProject.RenewDBPath(this.NowFloor);
                if (this.NowFloor.g_DataPath == null) return;
                if (this.NowFloor.g_DataPath.gUserFare != null) return;
                if (string.IsNullOrEmpty(this.NowFloor.g_DataPath.VeryPath)) return;
                string sSql;
                cUserFare nitem=null;
                string Mcode = "";
                string MName = "";
                int myUnitType = 0;
                bool hasSettingField = false;
                CreateMDB cCmdb = new CreateMDB();
                // The connection is pointed at the data path file only for this query; finally
                // puts the floor connection back.
                this.ConnType = "MDB";
                this.MconnString = this.NowFloor.g_DataPath.VeryPath;
                sTabName = "UserFare";
                // The UserFare_PK table is used when the file has it; otherwise UserFare is read.
                if (cCmdb.ExistTable("UserFare_PK", this.MconnString))
                    sTabName = "UserFare_PK";

                sSql = "Select * from " + sTabName + " order by TabID,Stype";
                DataSet dSet = this.GetSQLDataSet(sSql, false, false);
                if (dSet == null) return;
                if (dSet.Tables == null) return;
                this.NowFloor.g_DataPath.gUserFare = new List<cUserFare>();
                nitem = null;
                // The three KS fields are read only when the result has a KsModulus column.
                hasSettingField = (!(dSet.Tables[0].Columns["KsModulus"] == null));

                foreach (DataRow drow in dSet.Tables[0].Rows)
                {
                    myUnitType = CTools.GetFieldInt(drow["SType"]);
                    MName = CTools.GetFieldString(drow["sName"]);
                    Mcode = CTools.GetFieldString(drow["sCode"]);
                    if (string.IsNullOrEmpty(Mcode)) continue;
                    if (string.IsNullOrEmpty(MName)) continue;
                    nitem = null;
                    // A row merges into an earlier entry with the same SType and the same name or
                    // code, so the first row wins. Because rows are ordered by TabID and then
                    // Stype, two rows with SType 1 and code F1 keep the one with the smaller
                    // TabID.
                    foreach (cUserFare mit in this.NowFloor.g_DataPath.gUserFare)
                    {
                        if ((mit.uStype == myUnitType) && ((mit.uName == MName) || (mit.uCode == Mcode)))
                        {
                            nitem = mit;
                            break;
                        }
                    }
                    if (nitem == null)
                    {
                        nitem = new cUserFare();
                        nitem.uName = MName;
                        nitem.uCode = Mcode;
                        nitem.uStype = myUnitType;
                        if (hasSettingField )
                        {

                            nitem.KsModulus = CTools.GetFieldDouble(drow["KsModulus"]);
                            nitem.KSisMUL = CTools.GetFileBoolean(drow["KSisMUL"]);
                            nitem.KSResSTYPE = CTools.GetFieldInt(drow["KSResSTYPE"]);

                        }
                        nitem.uTabID = CTools.GetFieldInt(drow["TabID"]);
                        this.NowFloor.g_DataPath.gUserFare.Add(nitem);
                    }
                }

            }
            catch (Exception er)
            {
                MessageBox.Show("读入自定义变量错误！\n" + er.Message, "错误提示",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                this.ConnType = conn;
                this.MconnString = dbstring;
            }
        }
    }
}
