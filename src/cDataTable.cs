/*
 * Part of the cDataTable class. It keeps a tree of catalog branches (cBranch) in memory, in
 * ChildBranchs keyed by the ID as a string, and writes them to a catalog table through the cDBBase
 * query helpers. New branches are inserted first to get a database ID, then linked under their
 * parent. SaveCatalogs later writes every branch flagged bSave through a DataSet, deletes removed
 * ones and, for some table types, their child rows. CreateUnitNode builds a detached copy of one
 * "单位" branch and its children. CreateNewID, CheckRepeat, CheckNewIDUseed and WriteNewID find a
 * free record ID and reserve it in a tempcode table; list_4 tracks those reservations until
 * ClearPlusRecords releases them.
 */
namespace evroLio
{
    using cJkBasicObject;
    using cJKBasicDB;
    using cJKBasicPart;
    using QHDZNM = cJKBasicTableMould.TablesType;
    using cJKTools;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    public partial class cDataTable : cDBBase
    {
        /// <summary>
        /// Registers a branch in ChildBranchs and hangs it under its parent's cBranchList. A
        /// negative ID marks a branch not yet stored, so it is inserted first to obtain its real
        /// ID. A non-negative ID is expected to be known to the database but not yet loaded.
        /// Exceptions are rethrown to the caller.
        /// </summary>
        public void AddNewBranch(cBranch nBranch)
        {
            try
            {
                // A null branch is ignored without error.
                if (nBranch == null)
                {
                    return;
                }

                //检验有效性
                if (this.ChildBranchs == null)
                {
                    // The dictionary is created on first use, so an empty tree can receive its
                    // first branch.
                    this.ChildBranchs = new Dictionary<string, cBranch>();
                }
                if (nBranch.ID < 0) //增加新的号
                {
                    // SaveNewBranch returns -1 or 0 on failure; in those cases the branch is
                    // neither added to memory nor linked, and its ID stays negative.
                    int rs = this.SaveNewBranch(nBranch);
                    if (rs <= 0)
                    { return; }
                }
                else //已 有项目，不过在内存中没有有
                {
                    // If GetAppointBranch already yields a branch for this ID, the call stops so
                    // the same ID is not registered twice.
                    cBranch bzb = this.GetAppointBranch(nBranch.ID);//已存在了
                    if (bzb != null)
                    { return; }
                
                }

                // The key check keeps Add from throwing on a duplicate ID string.
                if (!this.ChildBranchs.Keys.Contains(nBranch.ID.ToString()))
                {
                    this.ChildBranchs.Add(nBranch.ID.ToString(), nBranch);
                }


                // If no parent is found, for example a top-level branch or a parent not loaded,
                // the branch stays only in the dictionary and its Level is left as it was.
                cBranch fBranch= this.GetAppointBranch(nBranch.ParentID);
                if (fBranch != null)
                {
                    if (fBranch.cBranchList == null)
                    {
                        fBranch.cBranchList = new List<cBranch>();
                    }
                    // The branch is linked once per parent, and its Level is derived only when it
                    // is first linked: a parent at Level 2 gives the child Level 3.
                    if (fBranch.cBranchList.Find(w => w.ID == nBranch.ID) == null)
                    {
                        fBranch.cBranchList.Add(nBranch);
                        nBranch.Level = fBranch.Level + 1;
                    }

                }
            }
            catch (Exception eEx)
            {
                throw eEx;
            }
        }
        /// <summary>
        /// Converts cServeBranch items into cBranch objects and rebuilds the parent/child links
        /// among them. A null input gives null and an empty input gives an empty list. The returned
        /// list holds every converted branch, children included, in ascending Level order.
        /// </summary>
        public List<cBranch> SwitchBranchs(List<cServeBranch> mChildTeam)
        {
            List<cBranch> oChildTeam ;
            if (mChildTeam == null)
            {
                oChildTeam = null;
            }
            else
            {
                oChildTeam = new List<cBranch>();
                int xs = 0;
                cBranch cNewBranch = null;
                cBranch BeBranch = null;
                // Sorting by Level puts parents ahead of their children, because the parent lookup
                // below only searches branches that were already converted.
                foreach (cServeBranch cCatalog in from cs in mChildTeam orderby cs.Level select cs)
                {
                    cNewBranch = new cBranch();
                    cNewBranch.ID = cCatalog.ID;
                    cNewBranch.CatalogName = cCatalog.CatalogName;
                    cNewBranch.catalogId = cCatalog.catalogId;
                    cNewBranch.Bspecialty = cCatalog.Bspecialty;
                    cNewBranch.Unit = cCatalog.Unit;
                    // ImageIndex is a running count in sorted order, starting at 1, so the third
                    // converted branch gets 3.
                    xs++;
                    cNewBranch.ImageIndex = xs;
                    cNewBranch.Remark = cCatalog.Remark;
                    cNewBranch.Level = cCatalog.Level;
                    cNewBranch.ParentID = cCatalog.ParentID;
                    cNewBranch.eState = cCatalog.eState;
                    // Every converted branch gets table type 15 as its Faildload value, which
                    // SaveCatalogs later writes into the origins column.
                    cNewBranch.Faildload = (int)(QHDZNM)15;

                    // A ParentID of 0 or less is treated as top level and is not looked up.
                    if (cCatalog.ParentID > 0)
                    {
                        // If the parent appears later in the sorted order, or is absent from the
                        // input, it is not found here and the child stays unlinked with its source
                        // Level.
                        BeBranch = oChildTeam.Find(w => w.ID == cCatalog.ParentID);
                        if (BeBranch != null)
                        {
                            if (BeBranch.cBranchList == null)
                            {
                                BeBranch.cBranchList = new List<cBranch>();
                            }
                            BeBranch.cBranchList.Add(cNewBranch);
                            // A linked child's Level is recomputed from its parent rather than
                            // copied from the source: a source Level of 5 under a parent at Level
                            // 1 becomes 2.
                            cNewBranch.Level = BeBranch.Level+1;
                        }
                    }
            
                    oChildTeam.Add(cNewBranch);
                    cNewBranch.NewStat = cCatalog.NewStat;

                }

            }
            return oChildTeam;
        }

        /// <summary>
        /// Reports whether ParentID is an ancestor of iChildID. It walks upward through ParentID
        /// values, using GetAppointBranch for each step, until a branch names ParentID as its
        /// parent. Example: with the chain 7 → 4 → 1, asking (1, 7) reads branch 7 (parent 4),
        /// moves to 4 (parent 1) and returns true.
        /// </summary>
        public bool BIncludeChildID(int ParentID, int iChildID)
        {
            try
            {
                int iNowID = iChildID;
             
                cBranch smBranch = null;
                // The walk ends with false once GetAppointBranch yields null, meaning the chain
                // left the known branches.
                while ((smBranch = GetAppointBranch(iNowID)) != null)
                {
                    if (smBranch.ParentID == ParentID)
                    {
                        return true;
                    }
                    else
                    {
                        iNowID = smBranch.ParentID;
                    }

                }
                return false;
            }
            catch
            {
                // Any exception during the walk is reported as "not included" rather than passed
                // on.
                return false;
            }

        }
        /// <summary>
        /// Decides whether a branch may be used, based on the ArrAllow string array of IDs.
        /// </summary>
        public bool GetIsAllow(cBranch nBranch)
        {
            bool bIsAllow = false;
            // A null ArrAllow means no restriction, so every branch is allowed. An empty array
            // allows none.
            if (this.ArrAllow == null)
            {
                bIsAllow = true;
            }
            else
            {
                bIsAllow = false;
                for (int i = 0; i < this.ArrAllow.Length; i++)
                {
                    // The comparison is an exact string match against the ID's text, so an entry
                    // with spaces or leading zeros will not match. nBranch must be non-null once
                    // ArrAllow is set.
                    if (this.ArrAllow[i] == nBranch.ID.ToString())
                    {
                        bIsAllow = true;
                        break;
                    }

                }
            }

            return bIsAllow;

        }
        /// <summary>
        /// Inserts a branch row and returns its new ID. It returns -1 for a null branch or a
        /// missing catalog table name, and 0 when the insert or the ID read-back fails. Exceptions
        /// are rethrown.
        /// </summary>
        public int SaveNewBranch(cBranch vBranch)
        {
            int iSetint = 0;
            try
            {
               
                if (vBranch == null)
                {
                    return -1;
                }
                string catalog = this.GetCatalogName();
                if (string.IsNullOrEmpty(catalog))
                {
                    return -1;
                }
                string[] mSql = new string[2];
                // Only CatalogID, CatalogName and parent are written here. The other fields are
                // written later by SaveCatalogs, which is why bSave is set after success. Text
                // values go through SqlValue; ParentID is inserted as a number.
                mSql[0] = "insert into " + catalog + "(CatalogID,CatalogName,parent) values('" + SqlValue(vBranch.catalogId) + "','" + SqlValue(vBranch.CatalogName) + "'," + vBranch.ParentID + ")";
                // The new ID is read back as the largest ID in the catalog table after the insert.
                mSql[1] = "select max(ID) from " + catalog;
                int iMaxid = 0;
                if (this.ConnType == "WEB")
                {
                    // In WEB mode both statements go to mWebs.DoInsert, whose return value is
                    // taken as the new ID.
                    iMaxid = base.mWebs.DoInsert(mSql);
                    if (iMaxid <= 0)
                    {
                        return 0;
                    }
                }
                else
                {
                    // Other connection types run the insert and the max(ID) query as two separate
                    // calls, and stop with 0 if either fails.
                    if (!base.DoNonQuery(mSql[0], null, true))
                    {
                        return 0;
                    }
                    object o = base.GetExecuteObj(mSql[1], false);
                    if (o == null)
                    {
                        return 0;
                    }
                    iMaxid = cJKTools.CTools.GetFieldInt(o);
                   
                }
                // After this, AddNewBranch can key the branch by its real ID, and the bSave flag
                // marks it for the full write in SaveCatalogs.
                vBranch.ID = iMaxid;
                vBranch.bSave = true;
                iSetint = iMaxid;
               
            }
            catch (Exception eEx)
            {
                throw eEx;
            }
            return iSetint;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal: O'Neil
        /// becomes O''Neil. Null stays null, and string concatenation then turns it into an empty
        /// literal ''.
        /// </summary>
        private static string SqlValue(string sValue)
        {
            if (sValue == null)
            {
                return null;
            }
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Writes branches back to the catalog table through a DataSet that is loaded, edited row
        /// by row and then pushed with UpdateDataSetChange. In normal mode only branches flagged
        /// bSave are written, and removed branches are deleted. With OnlyPlus, every branch with ID
        /// ≥ 0 is considered, but only rows missing from the table are added: existing rows and
        /// removals are skipped. The HourGlass covers the whole operation.
        /// </summary>
        public bool SaveCatalogs(List<cBranch> mBranchs, string condition,bool OnlyPlus)
        {
            using (new HourGlass())
            {
                try
                {
                    if (mBranchs == null)
                    {
                        // A null list falls back to ConvertListBranchs; if that also yields null,
                        // nothing can be saved.
                        mBranchs = this.ConvertListBranchs();
                    }
                    if (mBranchs == null)
                    {
                        return false;
                    }

                    StringBuilder Bbuilder = new StringBuilder();
                    // With no caller condition, the WHERE clause is built as an ID list of the
                    // branches that will be processed. For example, flagged IDs 3, 9 and 5 give
                    // "9,5,3". If none qualify, there is nothing to write and the save counts as
                    // successful.
                    if (condition == null)
                    {

                        foreach (cBranch cBranch2 in from fs in mBranchs
                                                     orderby fs.ID descending
                                                     select fs)
                        {
                            if ((OnlyPlus ||  cBranch2.bSave) && cBranch2.ID >= 0)
                            {
                                if (Bbuilder.Length > 0)
                                {
                                    Bbuilder.Append(",");
                                }
                              
                                Bbuilder.Append(cBranch2.ID);

                            }

                        }
                        if (Bbuilder.Length == 0)
                        {
                            return true;
                        }
                        condition = Bbuilder.ToString();
                    }
               
                    // A table type of 0 means unset, so the type is taken from GetDBType instead.
                    QHDZNM vTabs = this.oTabType;
                    if (vTabs == (QHDZNM)0)
                    {
                        vTabs = this.GetDBType();
                    }
                    // Every table type reads these base columns. Types 11, 1, 2, 70, 56 and 15 add
                    // their own columns, and any other type uses only the base set here and in the
                    // field switch below.
                    StringBuilder Schema = new StringBuilder("id,parent,catalogId,catalogName,origins");
                    switch (vTabs)
                    {
                        case (QHDZNM)11:
                            Schema.Append(",AreaID");
                            break;
                        case (QHDZNM)1:
                            Schema.Append(",StateID,Remark,Bspecialty,ReleRation,ExponentID,SortID");
                            break;
                        case (QHDZNM)2:
                            Schema.Append(",Remark,SortID,BillCode,ExponentID");
                            break;
                       
                        case (QHDZNM)70:
                            Schema.Append(",Remark,Bspecialty");
                            break;
                        case (QHDZNM)56:
                            Schema.Append(",Remark,ExponentID");
                            break;
                        case (QHDZNM)15:
                            Schema.Append(",aliasName,BranchDebar,BillID,Unit");
                            break;
                           

                    }

                    StringBuilder StrRows = new StringBuilder();
                    List<cBranch> StagedBranchs = new List<cBranch>();
                    string msql = "select " + Schema.ToString() + " from " + this.GetCatalogName();
                    if (!string.IsNullOrEmpty(condition))
                    {
                        // Bbuilder has content only when the ID list was built above, so it
                        // becomes an IN clause. A caller's condition is appended verbatim after
                        // WHERE, and an empty string selects the whole table.
                        if (Bbuilder.Length > 0)
                        {
                            msql = msql + " where ID in (" + condition + ")";
                        }
                        else
                        {
                            msql = msql + " where  " + condition;
                        }
                    }
                    // The second argument is true only for MDB connections.
                    System.Data.DataSet rTable = base.GetWriteDataSet(msql, this.ConnType == "MDB");
                    if (rTable == null)
                    {
                        return false;
                    }
                    DataRow tempRow = null;
                    // Setting id as the primary key lets Rows.Find look rows up by ID; without a
                    // primary key, Find throws.
                    DataColumn[] PKs = new DataColumn[] { rTable.Tables[0].Columns["id"] };//定义一个主键，后面搜索提高性能用
                    rTable.Tables[0].PrimaryKey = PKs;
                    // Uses the same filter and order as the ID list, so each branch processed here
                    // had its row included in the query if that row exists.
                    foreach (cBranch cBranch in from fs in mBranchs
                                                orderby fs.ID descending
                                                select fs)
                    {
                        if ((OnlyPlus || cBranch.bSave) && cBranch.ID >= 0)
                        {
                            tempRow = rTable.Tables[0].Rows.Find(cBranch.ID);

                            // In normal mode a removed branch has its existing row deleted and its
                            // ID collected for the child-row cleanup. It is staged and its flag
                            // cleared even when no row existed. With OnlyPlus, removals are
                            // skipped and keep their flag.
                            if (cBranch.bRemove) //已删除发送来的，在全局数据库中删除
                            {
                                if (OnlyPlus)
                                {
                                    continue;                                  
                                }
                                if (tempRow != null)
                                {
                                    if (StrRows.Length > 0)
                                    {
                                        StrRows.Append(",");
                                    }
                                    StrRows.Append(cBranch.ID.ToString());

                                    tempRow.Delete();
                                }
                                StagedBranchs.Add(cBranch);
                                cBranch.bSave = false;
                                continue;
                            }

                            // A branch with no row gets a new row. Only MDB connections set the id
                            // column explicitly.
                            if (tempRow == null)
                            {
                                tempRow = rTable.Tables[0].NewRow();

                                if (string.Compare(this.ConnType, "MDB", true) == 0)
                                {
                                    tempRow["id"] = cBranch.ID;
                                }
                                rTable.Tables[0].Rows.Add(tempRow);
        
                            }else if(OnlyPlus) { continue; }
                            tempRow["Parent"] = cBranch.ParentID;
                            tempRow["CatalogName"] = cBranch.CatalogName;
                            tempRow["catalogId"] = cBranch.catalogId;
                            // The column mapping differs by type: type 2 stores ReleRation in
                            // BillCode, and type 15 stores StateID in aliasName and Bspecialty in
                            // BillID.
                            switch (vTabs)
                            {
                                case (QHDZNM)11:
                                    tempRow["AreaID"] = cBranch.AreaID;                               
                                    break;
                                case (QHDZNM)1:
                                    // Remark is written only when it is non-null, so a null Remark
                                    // keeps the stored value of an existing row.
                                    if (cBranch.Remark != null) { tempRow["Remark"] = cBranch.Remark; }
                                    tempRow["Bspecialty"] = cBranch.Bspecialty;
                                    tempRow["ReleRation"] = cBranch.ReleRation;                               
                                    tempRow["ExponentID"] = cBranch.ExponentID;
                                    tempRow["StateID"] = cBranch.StateID;
                                    break;
                                case (QHDZNM)2:
                                    tempRow["ExponentID"] = cBranch.ExponentID;
                                    tempRow["BillCode"] = cBranch.ReleRation;
                                    if (cBranch.Remark != null) { tempRow["Remark"] = cBranch.Remark; }
                                    break;
                                case (QHDZNM)70:
                                    if (cBranch.Remark != null) { tempRow["Remark"] = cBranch.Remark; }
                                    tempRow["Bspecialty"] = cBranch.Bspecialty;
                                    break;
                                case (QHDZNM)56:
                                    tempRow["ExponentID"] = cBranch.ExponentID;
                                    if (cBranch.Remark != null) { tempRow["Remark"] = cBranch.Remark; }
                                    break;
                                case (QHDZNM)15:
                                    tempRow["aliasName"] = cBranch.StateID;
                                    tempRow["BranchDebar"] = cBranch.BranchDebar;
                                    tempRow["BillID"] = cBranch.Bspecialty;
                                    tempRow["Unit"] = cBranch.Unit;
                                    break;                                
                            }
                            // Columns[...] yields null for a column missing from the result, so
                            // origins is written only when the query returned it.
                            if (rTable.Tables[0].Columns["origins"] != null)
                            {
                                tempRow["origins"] = cBranch.Faildload;
                            }
                            // Only branches that were flagged get staged for rollback, but every
                            // processed branch has its flag cleared.
                            if (cBranch.bSave)
                            {
                                StagedBranchs.Add(cBranch);
                            }
                            cBranch.bSave = false;
                        }
                    }
                    // Child rows of deleted branches are removed only after the DataSet update
                    // succeeds, so a failed save leaves them in place.
                    bool bSaved = base.UpdateDataSetChange(rTable, msql, false);
                    if (bSaved && StrRows.Length > 0)
                    {
                        this.DeleteChildRecords(StrRows.ToString(), vTabs);
                    }
                    rTable.Clear();
                    // On failure, the staged branches are flagged again so a later call retries
                    // them, and the user is shown an error message.
                    if (!bSaved)
                    {
                        foreach (cBranch sBranch in StagedBranchs)
                        {
                            sBranch.bSave = true;
                        }
                        MessageBox.Show("保存数据目录时发生错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }

                    return bSaved;

                }
                catch (Exception eEx)
                {
                    throw eEx;
                }
            }
        }

        /// <summary>
        /// Deletes rows of the GetTableName table whose Parent is in the comma-separated ID list.
        /// Only types 1, 2 and 56 are cleaned; type 15 and all other types leave child rows alone.
        /// An empty list does nothing.
        /// </summary>
        private void DeleteChildRecords(string sParentIDs, QHDZNM nTabType)
        {
            try
            {
                string strSql = "";
                if (string.IsNullOrEmpty(sParentIDs))
                {
                    return;
                }

                switch (nTabType)
                {
                    case (QHDZNM)1:
                    case (QHDZNM)2:
                    case (QHDZNM)56:
                        {
                            // WEB connections use "Delete table where" syntax; every other
                            // connection type uses the "Delete * from" form.
                            if (this.ConnType == "WEB")
                            {
                                strSql = "Delete  " + this.GetTableName() + " where Parent in (" + sParentIDs + ")";
                            }
                            else
                            {
                                strSql = "Delete  * from " + this.GetTableName() + " where Parent in (" + sParentIDs + ")";
                            }
                            // The result of DoNonQuery is ignored, so a failed cleanup does not
                            // affect the result of the save that called this.
                            base.DoNonQuery(strSql, null, false);
                            break;
                        }
                    case (QHDZNM)15:
                        {
                            break;
                        }
                    default:
                        break;
                }


            }
            catch (Exception eEx)
            {
                throw eEx;
            }
        }

        
        /// <summary>
        /// Builds a new, detached branch (not added to ChildBranchs) for a unit, and fills it with
        /// copies of the chosen source branch's direct children. The catalog is read first if
        /// HabeTableBranch reports it missing, and null is returned if no branches are available
        /// after that.
        /// </summary>
        public cBranch CreateUnitNode(string sUnitName, string nSpecialty, bool AllowPlus)
        {
            cBranch mBranch;
            try
            {
                cBranch ExpBranch = null;
                //搜索符合条件的最小部门
                if (!this.HabeTableBranch(this.vTabType))
                {
                    this.ReadCalalog();
                }
                if (this.ChildBranchs == null)
                {
                    return null;
                }
                // UnitMethod 2 tries specialty matching first: among branches named "单位", ordered
                // by StateID, it takes the first whose StateID list matches nSpecialty through
                // sNodeNames. If none matches, it falls back to a lookup by unit name.
                if (this.m_DBFloor.UnitMethod == 2)
                {
                    string TempStr = "";
                    if (!string.IsNullOrEmpty(nSpecialty))
                    {
                        foreach (cBranch Tbanch in from w in ChildBranchs.Values where w.CatalogName == "单位" orderby w.StateID select w)
                        {
                            if (!string.IsNullOrEmpty(Tbanch.StateID))
                            {

                                TempStr = sNodeNames(Tbanch.StateID, nSpecialty);
                                if (!string.IsNullOrEmpty(TempStr))
                                {
                                    ExpBranch = Tbanch;
                                    break;
                                }
                            }

                        }
                    }
                    if (ExpBranch == null)
                    {
                        if (!string.IsNullOrEmpty(sUnitName))
                        {
                            ExpBranch = GetAppointBranchName(sUnitName);
                        }
                    }
                }
                else if (this.m_DBFloor.UnitMethod == 1)
                {

                    // UnitMethod 1 takes the first branch named "单位". All such names have equal
                    // length, so the ordering leaves the dictionary's enumeration order.
                    foreach (cBranch itemBr in from w in ChildBranchs.Values where w.CatalogName == "单位" orderby w.CatalogName.Length select w)
                    {
                        ExpBranch = itemBr;
                        break;
                    }

                }

                //取返回的节点
                cBranch aBranch = new cBranch();
                // With no source branch, for example under any other UnitMethod, the node carries
                // only sUnitName with a default ID, and CreateBranch adds no children.
                if (ExpBranch == null)
                {
                    aBranch.CatalogName = sUnitName;
                }
                else
                {
                    aBranch.ID = ExpBranch.ID;
                    aBranch.CatalogName = ExpBranch.CatalogName;
                    aBranch.catalogId = ExpBranch.catalogId;
                    aBranch.StateID = ExpBranch.StateID;
                    aBranch.Bspecialty = ExpBranch.Bspecialty;
                }

                aBranch.cBranchList = new List<cBranch>();
                cBranch PlusBranch = null;
                int iselIn = 0;
                //创建节点
                this.CreateBranch(ExpBranch, aBranch, 1, nSpecialty);
                // AllowPlus appends a placeholder child with ID and ParentID -1, catalogId "z" and
                // Level 0. A negative ID is skipped by SaveCatalogs and treated by AddNewBranch as
                // not yet stored.
                if (AllowPlus)
                {
                    PlusBranch = new cBranch();
                    PlusBranch.ID = -1;
                    PlusBranch.ParentID = -1;
                    PlusBranch.catalogId = "z";
                    PlusBranch.Level = iselIn;
                    PlusBranch.CatalogName = "补充项目";
                    if (aBranch.cBranchList == null)
                    {
                        aBranch.cBranchList = new List<cBranch>();
                    }
                    aBranch.cBranchList.Add(PlusBranch);
                }
                mBranch = aBranch;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
            }
            return mBranch;
        }


        /// <summary>
        /// Copies the direct children of sourceBranch into fBranch.cBranchList, one level deep.
        /// Children with ID ≤ 0 or an empty name are skipped. A child whose name already exists in
        /// the target is merged into that entry instead of added again. Returns how many qualifying
        /// children were processed, merges included: children A, B, A give two entries and a result
        /// of 3.
        /// </summary>
        private int CreateBranch(cBranch sourceBranch, cBranch fBranch, int level,string sBspecialty)
        {
            int iSel = 0;
            try
            {
                if (fBranch == null)
                {
                    iSel = 0;
                    return iSel;
                }
                if (sourceBranch == null)
                {
                    iSel = 0;
                    return iSel;
                }
                if (sourceBranch.cBranchList == null)
                {
                    iSel = 0;
                    return iSel;
                }
                string ctmp = "";
                int i = 0;
                cBranch preBranch =null;
                // Children are processed in descending name order. When names repeat, the last one
                // processed sets the merged entry's catalogId.
                foreach (cBranch child in from cs in sourceBranch.cBranchList orderby cs.CatalogName descending select cs)
                {
                    if (child.ID > 0 && !string.IsNullOrEmpty(child.CatalogName))
                    {
                        if (fBranch.cBranchList == null)
                        {
                            fBranch.cBranchList = new List<cBranch>();
                        }
                        preBranch = fBranch.cBranchList.Find(Br => Br.CatalogName == child.CatalogName);

                        if (preBranch == null)
                        {
                            preBranch = new cBranch();
                            preBranch.ID = child.ID;
                            preBranch.CatalogName = child.CatalogName;
                            preBranch.Bspecialty = child.Bspecialty;
                           fBranch.cBranchList.Add(preBranch);
                        }
                        // Unit is overwritten with ctmp, which stays empty; catalogId and Level
                        // are refreshed for both new and merged entries.
                        preBranch.Unit = ctmp;
                        preBranch.catalogId = child.catalogId;
                        preBranch.Level = level;

                        i++;
                    }
                }
                iSel = i;
                return iSel;
            }
            catch (Exception eEx)
            {
                throw eEx;
            }
        }

        /// <summary>
        /// Splits strNames on semicolons, commas, CR and LF, and returns the first non-empty piece
        /// that contains msbspecialty or is contained in it. Example: "A;BC" with "B" returns "BC".
        /// It returns "" when either input is empty or nothing matches.
        /// </summary>
        private string sNodeNames(string strNames, string msbspecialty)
        {
            if (string.IsNullOrEmpty(msbspecialty))
            {
                return "";
            }
            if (string.IsNullOrEmpty(strNames))
            {
                return "";
            }

            string[] strArr = strNames.Split(new char[] { ';', ',', '\r', '\n' });
            for (int i = 0; i < strArr.Length; i++)
            {
                if (!string.IsNullOrEmpty(strArr[i]))
                {
                    if ((msbspecialty.IndexOf(strArr[i]) >= 0) || (strArr[i].IndexOf(msbspecialty) >= 0))
                    {
                        return strArr[i];
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Returns a record ID that is not in use. The given ID is returned unchanged if it is
        /// free; otherwise a new one is formed from its prefix plus a counter. A null or empty
        /// input comes back as is, because CheckRepeat reports it free. On non-MDB connections, a
        /// free result has already been reserved in tempcode through CheckRepeat.
        /// </summary>
        public string CreateNewID(string NowPartID)
        {
            try
            {

                if (!this.CheckRepeat(NowPartID, true))
                {
                    return NowPartID;
                }
                QHDZNM nBillType = this.oTabType;
                if (nBillType == (QHDZNM)0)
                {
                    nBillType = this.GetDBType();
                }

                int iSum = 0;
                int iLastNum;
                string strGroup = NowPartID;
                string newNappIDCatalog = "";
                iSum = 0;
                iLastNum = 0;
                // For each separator the last occurrence is found, and the smallest of those
                // positions wins. For "01.02-05", the last '.' is at 2 and the last '-' at 5, so
                // the prefix is "01.". A separator at position 0 is ignored.
                char[] MPrints = new[] { '.', '-', '^', '\n', '\r' };
                for (int i = 0; i < MPrints.Length; i++)
                {
                    iSum = strGroup.LastIndexOf(MPrints[i]);
                    if (iSum > 0)
                    {
                        if (iLastNum == 0)
                        {
                            iLastNum = iSum;
                        }
                        else if (iSum < iLastNum)
                        {
                            iLastNum = iSum;
                        }
                    }
                }
                if (iLastNum > 0)
                {
                    strGroup = strGroup.Substring(0, iLastNum + 1);
                }
                else //无分割号
                {
                    // With no separator and at least four characters, type 1 drops the last three
                    // characters and other types drop the last one: "A1234" gives "A123". Shorter
                    // IDs give an empty prefix, so the candidates become "1", "2", and so on.
                    if (NowPartID.Length >= 4)
                    {
                        switch (nBillType)
                        {
                            case (QHDZNM)1: //单项工程项定额GCLBKnot
                                iLastNum = NowPartID.Length - 3;
                                break;
                          
                            default:
                                iLastNum = NowPartID.Length - 1;
                                break;
                        }
                    }

                    strGroup = strGroup.Substring(0, iLastNum);
                }

                if (this.list_4 == null)
                {
                    this.list_4 = new List<cRecord>(); //增加项目，未保存部件的集合
                }

                newNappIDCatalog = "";
                // The counter has no upper bound. Type 1 pads it to three digits ("01.001"), other
                // types do not ("01.1"). Reserved IDs in list_4 are checked before querying the
                // database.
                for (int i = 1; ; i++)
                {
                    switch (nBillType)
                    {
                        case (QHDZNM)1: //单项工程项定额GCLBKnot
                            newNappIDCatalog = i.ToString("000");
                            break;
                        default:
                            newNappIDCatalog = i.ToString();
                            break;
                    }

                    newNappIDCatalog = strGroup + newNappIDCatalog;
                    if (this.list_4.Find(w => w.ID == newNappIDCatalog) == null)
                    {//内存中未占用(增加了没保存的)
                        if (!this.CheckRepeat(newNappIDCatalog, true))
                        {
                            //未存在
                            break;
                        }
                    }
                }
                return (newNappIDCatalog);
            }
            catch (Exception eEx)
            {
                throw eEx;
            }

        }
   
        /// <summary>
        /// Searches every branch's cLists for a record whose ID matches, ignoring case, and returns
        /// the first match. It returns null when no branches are loaded, when the ID is empty, or
        /// when nothing matches.
        /// </summary>
        public cRecord GetAppRecord(string sPartID)
        {
            cRecord ec;

            if (this.ChildBranchs == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(sPartID))
            {
                return null;
            }
            foreach (cBranch branch in this.ChildBranchs.Values)
            {
                if (branch.cLists != null)
                {
                    foreach (cRecord fqr in branch.cLists)
                    {
                        if (string.Compare(fqr.ID, sPartID, true) == 0)
                        {
                            ec = fqr;
                            return ec;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Reports whether an ID is taken, checking loaded records first and then the GetTableName
        /// table. An empty ID counts as free. With IsNew, a free ID is also checked against
        /// tempcode, and that check reserves it.
        /// </summary>
        public bool CheckRepeat(string sPartID, bool IsNew)
        {
            try
            {
                if (string.IsNullOrEmpty(sPartID))
                {
                    return false;
                }

                cRecord mRecord = this.GetAppRecord(sPartID);//先在本地内存查看

                if (mRecord != null)
                {
                    return true;
                }

                string strTabName = this.GetTableName();
                object o2 = base.GetExecuteObj("select id from " + strTabName + " where ID = '" + SqlValue(sPartID) + "'", false);
                if (o2 != null)
                {
                    return true;
                }
                else
                {
                    if (IsNew)
                    {

                        // With IsNew, a false result on non-MDB connections means the ID has just
                        // been reserved for this instance.
                        return this.CheckNewIDUseed(sPartID);
                    }

                    return false;
                }

            }
            catch (Exception eEx)
            {
                throw eEx;

            }
        }
        
        /// <summary>
        /// Checks the tempcode reservations for this table type. MDB connections never use tempcode
        /// and always get false. If the code is not reserved yet, it is reserved now through
        /// WriteNewID and false is returned. True means the code is already reserved.
        /// </summary>
        public bool CheckNewIDUseed(string sNewID)
        {
            try
            {
                if (string.Compare(this.ConnType, "MDB", true) == 0)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(sNewID))
                {
                    return false;
                }

                int ntype = (int)this.vTabType;
                string strSql = "select tCode from tempcode where tCode =  '" + SqlValue(sNewID) + "' and CodeType ='" + ntype + "'";
                object o2 = base.GetExecuteObj(strSql, false);
                if (o2 == null)
                {
                    this.WriteNewID(sNewID);
                    return false;

                }

                else //有
                {
                    return true;
                }
            }
            catch (Exception eEx)
            {
                throw eEx;

            }
        }

        /// <summary>
        /// Records a reservation row in tempcode (code, current time, empty LockID, table type),
        /// except for MDB connections. It also adds the code to list_4 so CreateNewID skips it and
        /// ClearPlusRecords can release it. Errors are swallowed; if the insert throws, the code is
        /// not added to list_4.
        /// </summary>
        public void WriteNewID(string sNewID)
        {
            try
            {
                //只用于web发过来的
                if (string.Compare(this.ConnType, "MDB", true) == 0)
                {
                    return;
                }

                if (string.IsNullOrEmpty(sNewID))
                {
                    return;
                }

                string strSql = "insert into tempcode (tcode,wDate,LockID,CodeType) values('" + SqlValue(sNewID) + "','" + DateTime.Now + "','',"
                   + (int)this.vTabType + ") ";
                base.DoNonQuery(strSql, null, false);
                cRecord mNew = new cRecord();
                mNew.ID = sNewID;
                if (this.list_4 == null)
                {
                    this.list_4 = new List<cRecord>();
                }
                this.list_4.Add(mNew);
            }
            catch
            { }
        }
       
        /// <summary>
        /// Releases every code reserved by this instance, deleting its tempcode row for this table
        /// type on non-MDB connections, and then forgets the list. Errors are swallowed; if a
        /// delete throws, list_4 is kept, because the reset below is skipped.
        /// </summary>
        public void ClearPlusRecords()
        {
            try
            {
                if (list_4 == null)
                {
                    return;
                }
                //只用于web发过来的
                if (string.Compare(this.ConnType, "MDB", true) != 0)
                {
                    foreach (cRecord mRecord in list_4)
                    {
                        base.DoNonQuery(" Delete tempcode where tcode = '" + SqlValue(mRecord.ID) + "' and  CodeType = " + ((int)this.vTabType) + " ", null, false);

                    }
                }
                list_4 = null;
            }
            catch
            { }
        }
    }
}
