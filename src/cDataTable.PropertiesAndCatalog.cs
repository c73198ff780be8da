/*
 * Exposes a library's settings as properties over private fields and reads its catalog into a
 * tree. The library's kind comes from oTabType or, when that is Null, from the file's extension.
 * That kind chooses the item and catalog table names, each prefixed with the server prefix.
 * ReadCalalog loads every catalog row into ChildBranchs keyed by its ID as text, links each branch
 * into its parent's child list and numbers levels from the roots. The lookup methods read the
 * catalog first when it is empty. Setting NowProject or VeryPath also changes what the base class
 * connects to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using cJKBasicDB;
using cJkBasicObject;
using cJKBasicTableMould;
using cJKTools;

namespace evroLio
{
    /// <summary>The properties of a library over the fields in cDataTable.FieldsAndEncryption.cs, and its catalog tree.</summary>
    public partial class cDataTable : cDBBase
    {
        /// <summary>
        /// NonSerialized keeps the project out of a serialized copy of the library.
        /// </summary>
        [NonSerialized]
        private CostProject nowProject = null;

        public CostProject NowProject
        {
            get { return nowProject; }
            set
            {
                nowProject = value;
                // The project's server client becomes the base class's, so WEB queries run through
                // it; a null project, or one without g_Webs, leaves the old client in place.
                if (value != null && value.g_Webs != null) base.mWebs = value.g_Webs;
            }
        }

        // The resource calculator of the floor goes with it (machine-shift make-ups, GetPBResFromRationDB).
        public cValidFloor m_DBFloor { get { return cValidFloor_0; } set { cValidFloor_0 = value; gCalculateResource = value == null ? null : value.gCalculateResource; } }

        /// <summary>
        /// TablesType.Null marks the type as unset, which makes vTabType ask the file.
        /// </summary>
        public TablesType oTabType { get { return ᜊ_0; } set { ᜊ_0 = value; } }

        /// <summary>The type in use: oTabType, or the one the file tells when none is set.</summary>
        public TablesType vTabType { get { return ᜊ_0 == TablesType.Null ? GetDBType() : ᜊ_0; } }

        public string Name { get { return name; } set { name = value; } }

        public string Code { get { return code; } set { code = value; } }

        public int Order { get { return order; } set { order = value; } }

        /// <summary>
        /// Holds one or more specialties, separated by ';' or ',' as ExistSpacialty splits them.
        /// </summary>
        public string Spacialty { get { return string_0; } set { string_0 = value; } }

        public string LBOQ { get { return lboq; } set { lboq = value; } }

        public string SuitArea { get { return suitarea; } set { suitarea = value; } }

        public string YearCode { get { return yearcode; } set { yearcode = value; } }

        public string OppositePath { get { return oppositepath; } set { oppositepath = value; } }

        /// <summary>The library file; a local library's connection follows it.</summary>
        public string VeryPath
        {
            get { return verypath; }
            set
            {
                verypath = value;
                // In MDB mode the base class's DBConn connects with MconnString and rebuilds its
                // connection when it changes. In WEB mode DBConn uses the server's URL instead, so
                // this has no effect there.
                base.MconnString = value;
            }
        }

        /// <summary>The prefix of the tables on the server ("" for a local file).</summary>
        public string sWebpRefix
        {
            // A set prefix wins. With none, a WEB library (ConnType compared without case) uses
            // OppositePath as its prefix, and any other library gets the empty string.
            get { return string.IsNullOrEmpty(swebprefix) && string.Compare(base.ConnType, "WEB", true) == 0 ? oppositepath : swebprefix; }
            set { swebprefix = value; }
        }

        public int SaveState { get { return savestate; } set { savestate = value; } }

        public string OpenKeyCode { get { return openkeycode; } set { openkeycode = value; } }

        public int m_DataEncrypt { get { return m_dataencrypt; } set { m_dataencrypt = value; } }

        public bool IsOpen { get { return isopen; } set { isopen = value; } }

        public bool IsDamage { get { return isdamage; } set { isdamage = value; } }

        public bool IsRepair { get { return isrepair; } set { isrepair = value; } }

        public Dictionary<string, cBranch> ChildBranchs { get { return dictionary_0; } set { dictionary_0 = value; } }

        public List<cAutoAdjust> mSysTaskAdjusts { get { return list_2; } set { list_2 = value; } }

        public List<cAutoAdjust> mSysTaskRanges { get { return list_3; } set { list_3 = value; } }

        /// <summary>The version code of the library: the digits of its name unless set.</summary>
        public string dbvar
        {
            get { return string.IsNullOrEmpty(_dbvar) ? (name ?? "").GetNumberText(0) : _dbvar; }
            set { _dbvar = value; }
        }

        public string TabID { get; set; } = "";

        /// <summary>The extension of an XML file type (settings).</summary>
        public string Ext { get; set; } = "";

        public bool dbPersistent { get; set; } = true;

        /// <summary>0 for a bill library, -1 for the others.</summary>
        public int Appoint { get { return vTabType == TablesType.Rate ? 0 : -1; } }

        /// <summary>The kind of library the file is, told by its extension.</summary>
        public TablesType GetDBType()
        {
            // The stored path is read first, and OppositePath only when it is empty. The extension
            // is lower-cased, so "Lib.QDK" is Rate. Any other extension returns oTabType, which is
            // Null when vTabType asked, so the answer stays Null without another call.
            switch (Path.GetExtension(string.IsNullOrEmpty(verypath) ? oppositepath ?? "" : verypath).ToLower())
            {
                case ".qdk": return TablesType.Rate;
                case ".dem": return TablesType.Fare;
                case ".clk": return TablesType.Resource;
                default: return ᜊ_0;
            }
        }

        /// <summary>The item table of the library.</summary>
        public string GetTableName()
        {
            // A set table name wins over the type. Otherwise, with prefix p_, a Fare library reads
            // p_RationItem. Resource and pExpert libraries share one item table, and CloudList and
            // other types get none.
            if (!string.IsNullOrEmpty(stablegname)) return stablegname;
            switch (vTabType)
            {
                case TablesType.Rate: return sWebpRefix + "BillItem";
                case TablesType.Fare: return sWebpRefix + "RationItem";
                case TablesType.Resource:
                case TablesType.pExpert: return sWebpRefix + "resource";
                default: return "";
            }
        }

        /// <summary>The catalog table of the library.</summary>
        public string GetCatalogName()
        {
            // pExpert has its own catalog table though it shares Resource's item table; CloudList
            // has a catalog but no item table.
            if (!string.IsNullOrEmpty(scatalogname)) return scatalogname;
            switch (vTabType)
            {
                case TablesType.Rate: return sWebpRefix + "BillCatalog";
                case TablesType.Fare: return sWebpRefix + "RationCatalog";
                case TablesType.Resource: return sWebpRefix + "ResCatalog";
                case TablesType.pExpert: return sWebpRefix + "InforPriceCatalog";
                case TablesType.CloudList: return sWebpRefix + "CloudCatalog";
                default: return "";
            }
        }

        /// <summary>Whether the specialty is one of the library's (Spacialty holds them separated by ";"); an empty one is the current quota library's.</summary>
        public bool ExistSpacialty(string sSpecialty)
        {
            // An empty specialty matches only the library that is its floor's CurrentDB, so a
            // library without m_DBFloor never matches one.
            if (string.IsNullOrEmpty(sSpecialty)) return m_DBFloor != null && m_DBFloor.CurrentDB == this;
            // Each part is trimmed and compared without case, so "Road; Bridge" matches "bridge";
            // a null Spacialty matches nothing.
            return (string_0 ?? "").Split(';', ',').Any(s => string.Compare(s.Trim(), sSpecialty, true) == 0);
        }

        public bool HabeTableBranch(TablesType nType)
        {
            // True once at least one branch is loaded; the lookups below use it to read the
            // catalog only when needed.
            return dictionary_0 != null && dictionary_0.Count > 0;
        }

        /// <summary>Reads the catalog tree of the library into ChildBranchs, with each branch's children and level.</summary>
        public void ReadCalalog()
        {
            string sCatalog = GetCatalogName();
            if (string.IsNullOrEmpty(sCatalog)) return;
            // On a failed select the method returns early and leaves any tree already loaded
            // untouched.
            DataSet ds = base.GetSQLDataSet("select * from " + sCatalog, false, false);
            if (ds == null) return;
            TablesType nType = vTabType;
            // A column the catalog table lacks reads as "", so one loop serves every kind of
            // catalog. Only id is required: dr["id"] throws when that column is missing.
            Func<DataRow, string, string> field = (dr, s) => dr.Table.Columns.Contains(s) ? CTools.GetFieldString(dr[s]) : "";
            // Each read builds a new dictionary, so a reread drops the branches loaded before.
            dictionary_0 = new Dictionary<string, cBranch>();
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                cBranch aBranch = new cBranch();
                aBranch.ID = CTools.GetFieldInt(dr["id"]);
                aBranch.ParentID = CTools.GetFieldInt(field(dr, "parent"));
                aBranch.catalogId = field(dr, "catalogId");
                aBranch.CatalogName = field(dr, "catalogName");
                aBranch.Faildload = CTools.GetFieldInt(field(dr, "origins"));
                aBranch.Remark = field(dr, "Remark");
                aBranch.AreaID = CTools.GetFieldInt(field(dr, "AreaID"));
                aBranch.ExponentID = CTools.GetFieldInt(field(dr, "ExponentID"));
                aBranch.Unit = field(dr, "Unit");
                aBranch.BranchDebar = field(dr, "BranchDebar");
                // The cloud catalog keeps these values in other columns, aliasName and BillID, and
                // a quota catalog keeps ReleRation in BillCode.
                aBranch.StateID = field(dr, nType == TablesType.CloudList ? "aliasName" : "StateID");
                aBranch.Bspecialty = field(dr, nType == TablesType.CloudList ? "BillID" : "Bspecialty");
                aBranch.ReleRation = field(dr, nType == TablesType.Fare ? "BillCode" : "ReleRation");
                // When rows share an id, only the last one stays in the tree.
                dictionary_0[aBranch.ID.ToString()] = aBranch;
            }
            foreach (cBranch aBranch in dictionary_0.Values)
            {
                // A branch that names itself as parent is treated as a root, not as its own child,
                // which keeps SetBranchLevel from recursing forever on it.
                cBranch fBranch = aBranch.ParentID == aBranch.ID ? null : GetAppointBranch(aBranch.ParentID);
                if (fBranch == null) continue;
                if (fBranch.cBranchList == null) fBranch.cBranchList = new List<cBranch>();
                fBranch.cBranchList.Add(aBranch);
            }
            // Roots are branches whose parent is missing or is themselves. Levels count down from
            // 0, so root 1, its child 5 and 5's child 9 get 0, 1 and 2. Branches whose parents
            // loop among themselves without reaching a root are not reached and keep their Level.
            foreach (cBranch aBranch in dictionary_0.Values.Where(b => GetAppointBranch(b.ParentID) == null || b.ParentID == b.ID))
                SetBranchLevel(aBranch, 0);
        }

        private void SetBranchLevel(cBranch aBranch, int iLevel)
        {
            aBranch.Level = iLevel;
            if (aBranch.cBranchList != null)
                foreach (cBranch cBranch in aBranch.cBranchList) SetBranchLevel(cBranch, iLevel + 1);
        }

        public List<cBranch> ConvertListBranchs()
        {
            // A fresh list of the branches in dictionary order; null until the catalog has been
            // read.
            return dictionary_0 == null ? null : dictionary_0.Values.ToList();
        }

        public cBranch GetAppointBranch(int iBranchID)
        {
            cBranch aBranch = null;
            // IDs are stored as text keys; an unknown ID, or no catalog, gives null.
            if (dictionary_0 != null) dictionary_0.TryGetValue(iBranchID.ToString(), out aBranch);
            return aBranch;
        }

        /// <summary>The branch under the key (its ID), or else the one whose code is the key.</summary>
        public cBranch GetAppointBranch(string sKey)
        {
            if (dictionary_0 == null || string.IsNullOrEmpty(sKey)) return null;
            int iID;
            // A numeric key is tried as an ID first, and falls back to a catalogId match when no
            // branch has that ID. For example, "12" finds branch 12, or else the branch whose
            // catalogId is "12".
            return (int.TryParse(sKey, out iID) ? GetAppointBranch(iID) : null) ?? dictionary_0.Values.FirstOrDefault(b => b.catalogId == sKey);
        }

        public cBranch GetAppointBranchName(string sName)
        {
            // The comparison is exact and case-sensitive, and the first match in dictionary order
            // wins.
            return dictionary_0 == null ? null : dictionary_0.Values.FirstOrDefault(b => b.CatalogName == sName);
        }

        /// <summary>The cloud teams of a bill, read from the catalog of the cloud library.</summary>
        public List<cServeBranch> ReadBillClouds(string sBillID)
        {
            // The catalog is read on first use; if it cannot be read, dictionary_0 stays null and
            // the method returns null.
            if (!HabeTableBranch(vTabType)) ReadCalalog();
            if (dictionary_0 == null) return null;
            List<cServeBranch> mTeams = new List<cServeBranch>();
            foreach (cBranch aBranch in dictionary_0.Values.Where(b => b.BillID == sBillID))
            {
                cServeBranch aTeam = new cServeBranch();
                aTeam.ID = aBranch.ID;
                aTeam.ParentID = aBranch.ParentID;
                aTeam.Level = aBranch.Level;
                aTeam.catalogId = aBranch.catalogId;
                aTeam.CatalogName = aBranch.CatalogName;
                aTeam.Bspecialty = aBranch.Bspecialty;
                aTeam.Unit = aBranch.Unit;
                aTeam.Remark = aBranch.Remark;
                mTeams.Add(aTeam);
            }
            // No matching branch gives null, not an empty list.
            return mTeams.Count == 0 ? null : mTeams;
        }

        /// <summary>The specialty of a bill: that of the nearest catalog branch above it that has one.</summary>
        public string ᜇ(string sBillID)
        {
            if (!HabeTableBranch(vTabType)) ReadCalalog();
            cBranch aBranch = GetAppointBranch(GetBillBranchID(sBillID));
            // Walks up from the bill's branch to the first one with a specialty, and the 100-step
            // limit ends the walk when parents form a loop. Example: branch 7 has none and its
            // parent 3 holds "Road", so the result is "Road".
            for (int i = 0; aBranch != null && i < 100; i++, aBranch = GetAppointBranch(aBranch.ParentID))
                if (!string.IsNullOrEmpty(aBranch.Bspecialty)) return aBranch.Bspecialty;
            return "";
        }

        /// <summary>The catalog branch of the specialty, or null when the library has none.</summary>
        public cBranch ᜀ(string sSpecialty, bool bRead)
        {
            if (string.IsNullOrEmpty(sSpecialty)) return null;
            if (!HabeTableBranch(vTabType)) ReadCalalog();
            // Returns the first branch whose Bspecialty equals the specialty, compared without
            // case; in a cloud catalog Bspecialty holds the BillID column.
            return dictionary_0 == null ? null : dictionary_0.Values.FirstOrDefault(b => string.Compare(b.Bspecialty, sSpecialty, true) == 0);
        }

        public cServeRecord SearchTask(cDept dept, string sRecordName) { return method_18(dept, sRecordName); }

        /// <summary>
        /// The list itself goes to LoadMissingResources, not a copy.
        /// </summary>
        public void SetReTaskChildRation(List<cReTask> reTasks) { LoadMissingResources(reTasks); }
    }
}
