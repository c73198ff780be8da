/*
 * Loads a branch's child records from a resource, rate or fare table, or from a joined
 * resource/InfoPrice query, and writes edited records back through a write DataSet keyed on id.
 * CreateRecords returns the branch's cached ChildRecordS if it has one. Otherwise it builds a
 * select for the table type and maps each row into a cRecord. SaveChildRecord walks every branch's
 * records, stages inserts, updates and deletes, and commits them in one batch. It then passes
 * deleted or task-changed records to SaveTaskRechild and, for fare tables, moves ration2
 * references to renamed ids. SaveChildInfoPrices does the same per branch for InfoPrice rows; load
 * and save failures are shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;
using System.Windows.Forms;

using cJKTools;
using cJkBasicObject;
using cJKTools;
using cJKBasicDB;
using tTableType = cJKBasicTableMould.TablesType;

namespace evroLio
{
    using cDBControl = cJKBasicDB.cDBBase;

    public partial class cDataTable: cDBControl
    {
        /// <summary>
        /// Reports true at the first branch whose ChangeState or DeleteDataChanged is true. A
        /// missing branch map gives false, and an exception is shown and also returns false, so
        /// callers cannot tell a failure from "no changes".
        /// </summary>
        public bool CheckDBChanged()
        {
            try
            {
                if (this.ChildBranchs == null)
                    return false;
                foreach (cBranch B in this.ChildBranchs.Values)
                {
                    if (B.ChangeState())
                        return true;
                    if (B.DeleteDataChanged())
                        return true;
                }
                return false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// With a branch, the condition is always rebuilt from the branch and the caller's
        /// sCondition is discarded; with wBranch null, sCondition is used as given. Returns null
        /// for an empty condition, an empty table name, an unhandled table type or an error, but an
        /// empty list when no DataSet comes back.
        /// </summary>
        public List<cRecord> CreateRecords(cBranch wBranch, string sCondition, bool IsConvert)
        {
            try
            {
                List<cRecord> LT = null;
                string TableName = "";
                if (wBranch != null)
                {
                    // A non-null ChildRecordS is returned as it is, so fresh rows are only read
                    // when that list is null.
                    if (wBranch.ChildRecordS != null)
                        return wBranch.ChildRecordS;
                    // When ModelID > 0 and parentBranch is set, it is either this branch's own id
                    // or a list placed into IN. Example: BranchID 12 with parentBranch "12" gives
                    // "Parent = 12"; parentBranch "3,5" gives "Parent in ( 3,5)".
                    if (wBranch.ModelID > 0)
                    {
                        if (!string.IsNullOrEmpty(wBranch.parentBranch))
                        {
                            string PB = wBranch.parentBranch;
                            if (PB == wBranch.BranchID.ToString())
                                sCondition = "Parent = " + wBranch.BranchID.ToString();
                            else
                                sCondition = "Parent in ( " + wBranch.parentBranch.ToString() + ")";
                        }
                        else
                        {
                            sCondition = "Parent = " + wBranch.BranchID.ToString();
                        }
                    }
                    else sCondition = "Parent = " + wBranch.BranchID.ToString();
                    // Plus branches only see rows flagged isPlus.
                    if (wBranch.sBranchtype == "Plus")
                        sCondition += " and isPlus = true ";
                }
                // Reached with an empty condition only when wBranch is null and the caller passed
                // none.
                if (string.IsNullOrEmpty(sCondition)) return null;
                LT = new List<cRecord>();
                // Shared leading columns; the Resource, Rate and Fare cases append their own
                // columns, while pExpert replaces the builder entirely.
                StringBuilder sb = new StringBuilder("select id,Name,Unit,PYCODE,IsPlus,OrderNum,");
                string StateID = "";
                // An explicit oTabType wins; NULL falls back to the type read from the database.
                tTableType TabType = oTabType;
                if (TabType == tTableType.NULL)
                    TabType = this.GetDBType();
                switch (TabType)
                {
                    case tTableType.Resource:
                        TableName = this.GetTableName();
                        if (string.IsNullOrEmpty(TableName)) return null;
                        sb.Append("RationPrice,MartPrice,PerTax,NTaxPrice,Parent,SType,Rstandard1,StandardID from " + TableName);
                        sb.Append(" where " + sCondition + " order by OrderNum");
                        break;
                    // The pExpert query ignores sCondition and filters on the branch id directly,
                    // using the project's net-prefixed resource and InfoPrice tables.
                    case tTableType.pExpert:
                        string s = NowProject.GetNetTablePrefix(tTableType.pExpert);
                        string S_resource = s + "resource";
                        string S_InfoPrice = s + "InfoPrice";
                        sb = new StringBuilder("select " + S_resource + ".id," + S_resource + ".Name," + S_resource + ".Unit,"
                            +S_resource+ ".Parent,"+S_resource+".SType,"+S_resource+ ".PYCODE,"+S_resource+ ".PerTax,"
                            +S_resource+".OrderNum,"+S_resource+ ".RationPrice,");
                        // With InfoPriceFlag set, the inner join returns only resources that have
                        // an InfoPrice row under this branch, and the prices come from those rows.
                        if (!string.IsNullOrEmpty(wBranch.InfoPriceFlag))
                        {
                            sb.Append(S_InfoPrice + ".iTaxPrice as MartPrice," + S_InfoPrice + ".NTaxPrice");
                            sb.Append(" FROM " + S_resource + " INNER JOIN  " + S_InfoPrice);
                            sb.Append(" on " + S_resource + ".id = " + S_InfoPrice + ".ResouceID");
                            sb.Append(" where " + S_InfoPrice + ".Parent = " + wBranch.BranchID.ToString());
                        }
                        else
                        {
                            // Otherwise every resource under the branch is returned, left-joined
                            // to the InfoPrice rows whose parent is InfoPriceParent. Resources
                            // without such a row get null MartPrice and NTaxPrice.
                            sb.Append("B.iTaxPrice as MartPrice,B.NTaxPrice");
                            sb.Append(" FROM " + S_resource + " LEFT JOIN  ");
                            sb.Append(" (select ResouceID,iTaxPrice,NTaxPrice from " + S_InfoPrice + " where parent = " + wBranch.InfoPriceParent + ") as B ");
                            sb.Append(" on " + S_resource + ".id = B.ResouceID");
                            sb.Append(" where " + S_resource + ".Parent = " + wBranch.BranchID.ToString());
                        }
                        break;
                    case tTableType.Rate:
                        TableName = this.GetTableName();
                        if (string.IsNullOrEmpty(TableName)) return null;
                        sb.Append("BeWrite,Matter,CountRule,StandardID,Parent,StateID,Btype  from " + TableName);
                        sb.Append(" where " + sCondition + " order by OrderNum");
                        break;
                    case tTableType.Fare:
                        TableName = this.GetTableName();
                        if (string.IsNullOrEmpty(TableName)) return null;
                        sb.Append("fare,WkFare,StFare,MaFare,OtherFare,Parent,remark3,remark4,remark5,remark7,Matter,CountRule  from " + TableName);
                        sb.Append(" where " + sCondition + " order by OrderNum");
                        break;
                    default:
                        return null;
                }
                DataSet G_DataSet = base.GetSQLDataSet(sb.ToString(), false, false);
                if (G_DataSet == null)
                    return LT;
                cRecord M = null;
                foreach (DataRow DR in G_DataSet.Tables[0].Rows)
                {
                    M = new cRecord();
                    // ID, OldID and StateID all start as the database id; SaveChildRecord treats a
                    // later StateID that differs from ID as a pending rename.
                    M.ID = CTools.GetFieldString(DR["id"]);
                    M.OldID = M.ID;
                    M.StateID = M.ID;
                    M.Name = CTools.GetFieldString(DR["Name"]);
                    // When m_DataEncrypt is 1 or 3, names are stored encrypted with OpenKeyCode;
                    // SaveChildRecord applies the matching Encrypt under the same check.
                    if (m_DataEncrypt == 1 || m_DataEncrypt == 3)
                    {
                        M.Name = cEncryption.Decrypt(M.Name, this.OpenKeyCode);
                    }
                    M.Unit = CTools.GetFieldString(DR["Unit"]);
                    M.PYCODE = CTools.GetFieldString(DR["PYCODE"]);
                    M.OrderNum = CTools.GetFieldInt(DR["OrderNum"]);
                    M.TabCode = Code;
                    // MaxOrderNum is only ever raised here, ending at the largest OrderNum among
                    // the loaded rows.
                    if (wBranch != null &&  wBranch.MaxOrderNum < M.OrderNum)
                        wBranch.MaxOrderNum = M.OrderNum;
                    // This default parent is replaced by the row's Parent column in every case of
                    // the switch below.
                    if (wBranch != null)
                        M.Parent = wBranch.BranchID.ToString();
                    switch (TabType)
                    {
                        case tTableType.pExpert:
                        case tTableType.Resource:
                            M.Parent = CTools.GetFieldString(DR["Parent"]);
                            M.MartPrice = CTools.GetFieldDouble(DR["MartPrice"]);
                            M.Price = CTools.GetFieldDouble(DR["RationPrice"]);
                            M.PerTax = CTools.GetFieldDouble(DR["PerTax"]);
                            M.NTaxPrice = CTools.GetFieldDouble(DR["NTaxPrice"]);
                            M.SType = CTools.GetFieldInt(DR["SType"]);
                            // Only the Resource query selects IsPlus, StandardID and Rstandard1;
                            // the pExpert query does not, so this column check keeps the pExpert
                            // path from reading columns it never selected.
                            if (G_DataSet.Tables[0].Columns["Rstandard1"] != null)
                            {
                                //是补充资源
                                M.IsPlus = CTools.GetFileBoolean(DR["IsPlus"]);
                                M.StandardID = CTools.GetFieldString(DR["StandardID"]);
                                M.Remark5 = CTools.GetFieldString(DR["Rstandard1"]);
                            }
                            break;
                        case tTableType.Rate:
                            M.BeWrite = CTools.GetFieldString(DR["BeWrite"]);
                            M.Matter = CTools.GetFieldString(DR["Matter"]);
                            M.CountRule = CTools.GetFieldString(DR["CountRule"]);
                            M.SType = CTools.GetFieldInt(DR["Btype"]);
                            M.StandardID = CTools.GetFieldString(DR["StandardID"]);
                            M.Parent = CTools.GetFieldString(DR["Parent"]);
                            M.IsPlus = CTools.GetFileBoolean(DR["IsPlus"]);
                            // An empty StateID leaves StateID equal to ID, which is how
                            // SaveChildRecord stores "no rename" (an empty StateID).
                            if (G_DataSet.Tables[0].Columns["StateID"] != null)
                            {
                                StateID = CTools.GetFieldString(DR["StateID"]);
                                if (!string.IsNullOrEmpty(StateID))
                                {
                                    M.StateID = StateID;
                                }
                            }
                            break;
                        case tTableType.Fare:
                            M.Parent = CTools.GetFieldString(DR["Parent"]);
                            M.Price = CTools.GetFieldDouble(DR["fare"]);
                            M.WkFare = CTools.GetFieldDouble(DR["WkFare"]);
                            M.StFare = CTools.GetFieldDouble(DR["StFare"]);
                            M.MaFare = CTools.GetFieldDouble(DR["MaFare"]);
                            M.OtherFare = CTools.GetFieldDouble(DR["OtherFare"]);
                            M.IsPlus = CTools.GetFileBoolean(DR["IsPlus"]);
                            M.Remark3 = CTools.GetFieldString(DR["Remark3"]);
                            M.Remark4 = CTools.GetFieldString(DR["Remark4"]);
                            M.Remark5 = CTools.GetFieldString(DR["Remark5"]);
                            M.Remark7 = CTools.GetFieldString(DR["Remark7"]);
                            M.Matter = CTools.GetFieldString(DR["Matter"]);
                            M.CountRule = CTools.GetFieldString(DR["CountRule"]);
                            break;
                    }
                    // State 0 marks a freshly loaded record as unchanged; SaveChildRecord skips
                    // such records unless OnlyPlus is set.
                    M.State = 0;
                    
                    LT.Add(M);
                }
                // The rows have been copied into cRecord objects, so the DataSet is released here.
                G_DataSet.Clear();
                G_DataSet.Dispose();
                return LT;
            }
            catch (Exception ee)
            {
                // Errors return null, which differs from the empty list returned when the query
                // yields no DataSet.
                MessageBox.Show("读取数据错误！\n" + ee.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            finally
            {
                // Non-MDB connections are closed after each call; an MDB connection (compared
                // case-insensitively) is left open.
                if (string.Compare(this.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }

        /// <summary>
        /// 保存工料机信息
        /// </summary>
        public void SaveChildItems()
        {
            // Runs a full save of changed records (not OnlyPlus), then ClearPlusRecords. An
            // exception in the save path is shown rather than thrown.
            try
            {
                if (this.ChildBranchs == null)
                    return;
                this.SaveChildRecord(false);
                this.ClearPlusRecords();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (string.Compare(this.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }

        /// <summary>
        /// In normal mode it writes records with State != 0 and sets Parent to the branch that
        /// holds them. In OnlyPlus mode it writes IsPlus records whatever their State, keeps each
        /// record's own Parent, and skips deleted records and records without an ID.
        /// </summary>
        public void SaveChildRecord(bool OnlyPlus)
        {
            try
            {
                if (this.ChildBranchs == null)
                    return;
                if (this.ChildBranchs.Count == 0)
                    return;
                string S = "";
                tTableType TabType = oTabType;
                if (TabType == tTableType.NULL)
                    TabType = this.GetDBType();
                switch (TabType)
                {
                    case tTableType.Resource: S = "select id,Name,Unit,RationPrice,MartPrice,PerTax,NTaxPrice,SType,PYCODE,OrderNum,Parent,IsPlus,Rstandard1,StandardID from " + this.GetTableName(); break;
                    case tTableType.Rate: S = "select id,Name,Unit,StateID,BeWrite,Matter,CountRule,PYCODE,OrderNum,Btype,Parent,IsPlus from " + this.GetTableName(); break;
                    case tTableType.Fare: S = "select id,Name,Unit,fare,WkFare,StFare,MaFare,OtherFare,PYCODE,OrderNum,Parent,IsPlus,remark3,remark4,remark5,remark7,Matter,CountRule from " + this.GetTableName(); break;
                }
                // The select has no WHERE, so the whole table is loaded. Setting id as primary key
                // is what lets Rows.Find locate each record's existing row.
                DataSet G_DataSet = base.GetWriteDataSet(S, (this.ConnType == "MDB" ? true : false));
                if (G_DataSet == null) return;
                DataColumn[] pK = new DataColumn[1];
                pK[0] = G_DataSet.Tables[0].Columns["id"];
                G_DataSet.Tables[0].PrimaryKey = pK;
                DataRow G_DataRow = null;
                // PlusRecords gathers deleted and task-changed records for SaveTaskRechild;
                // L_RelationShip gathers records whose StateID differs from ID, which the fare
                // step below uses.
                List<cRecord> PlusRecords = new List<cRecord>();
                List<cRecord> L_RelationShip = new List<cRecord>();
                foreach (cBranch B in this.ChildBranchs.Values)
                {
                    if (B.ChildRecordS == null || B.ChildRecordS.Count == 0)
                        continue;
                    foreach (cRecord RE in B.ChildRecordS)
                    {
                        if (OnlyPlus)
                        {
                            if (!RE.IsPlus)
                                continue;
                        }
                        else if (RE.State == 0)
                            continue;
                        // A record without an ID takes its SaveID before the lookup, so it is
                        // matched against that key.
                        if (string.IsNullOrEmpty(RE.ID))
                        {
                            if (OnlyPlus)
                                continue;
                            RE.ID = RE.SaveID;
                        }
                        // The lookup uses the current ID, but the row key is then set to SaveID.
                        // Example: ID "A1" with SaveID "A2" finds row A1 and re-keys it to A2; no
                        // match inserts a new row.
                        G_DataRow = G_DataSet.Tables[0].Rows.Find(RE.ID);
                        if (RE.IsDeleted)
                        {
                            if (OnlyPlus)
                                continue;
                            // A deleted record removes its row if one exists and is still queued
                            // for SaveTaskRechild.
                            if (G_DataRow != null) G_DataRow.Delete();
                            PlusRecords.Add(RE);
                        }
                        else
                        {
                            if (G_DataRow == null)
                            {
                                G_DataRow = G_DataSet.Tables[0].NewRow();
                                G_DataRow["id"] = RE.SaveID;
                                G_DataSet.Tables[0].Rows.Add(G_DataRow);
                            }
                            else
                                G_DataRow["id"] = RE.SaveID;
                            if (m_DataEncrypt == 1 || m_DataEncrypt == 3)
                            {
                                G_DataRow["Name"] = cEncryption.Encrypt(RE.Name,OpenKeyCode);
                            }
                            else
                            {
                                G_DataRow["Name"] = RE.Name;
                            }
                            G_DataRow["Unit"] = RE.Unit;
                            G_DataRow["PYCODE"] = RE.PYCODE;
                            G_DataRow["OrderNum"] = RE.OrderNum;
                            // OnlyPlus keeps the record's stored parent; a normal save reparents
                            // the row to the branch whose list contains the record.
                            if (OnlyPlus)
                                G_DataRow["Parent"] = RE.Parent;
                            else
                                G_DataRow["Parent"] = B.BranchID;
                            G_DataRow["IsPlus"] = RE.IsPlus;
                            switch (TabType)
                            {
                                case tTableType.Resource:
                                    G_DataRow["MartPrice"] = RE.MartPrice;
                                    G_DataRow["RationPrice"] = RE.Price;
                                    G_DataRow["PerTax"] = RE.PerTax;
                                    G_DataRow["NTaxPrice"] = RE.NTaxPrice;
                                    G_DataRow["SType"] = RE.SType;
                                    G_DataRow["StandardID"] = RE.StandardID;
                                    G_DataRow["Rstandard1"] = RE.Remark5;
                                    break;
                                case tTableType.Rate:
                                    G_DataRow["BeWrite"] = RE.BeWrite;
                                    G_DataRow["Matter"] = RE.Matter;
                                    G_DataRow["CountRule"] = RE.CountRule;
                                    // StateID is written only when it differs from ID
                                    // (case-insensitive); an equal value is stored as empty,
                                    // matching how CreateRecords falls back to ID.
                                    if (string.Compare(RE.StateID, RE.ID, true) != 0)
                                        G_DataRow["StateID"] = RE.StateID;
                                    else G_DataRow["StateID"] = "";
                                    G_DataRow["Btype"] = RE.SType;
                                    break;
                                case tTableType.Fare:
                                    G_DataRow["fare"] = RE.Price;
                                    G_DataRow["WkFare"] = RE.WkFare;
                                    G_DataRow["StFare"] = RE.StFare;
                                    G_DataRow["MaFare"] = RE.MaFare;
                                    G_DataRow["Matter"] = RE.Matter;
                                    // The record holds CountRule as a string, but the fare table
                                    // receives it converted to an int.
                                    G_DataRow["CountRule"] = CTools.GetFieldInt(RE.CountRule);
                                    G_DataRow["Remark3"] = RE.Remark3;
                                    G_DataRow["Remark4"] = RE.Remark4;
                                    G_DataRow["Remark5"] = RE.Remark5;
                                    G_DataRow["Remark7"] = RE.Remark7;
                                    // OtherFare is derived rather than copied: Price minus WkFare,
                                    // StFare and MaFare, rounded to 2 places away from zero.
                                    // Example: 100 − (40.125 + 30 + 20) = 9.875 → 9.88. The
                                    // record's own OtherFare is not updated.
                                    G_DataRow["OtherFare"] = Math.Round(RE.Price - (RE.WkFare + RE.StFare + RE.MaFare), 2, MidpointRounding.AwayFromZero);
                                    break;
                            }
                        }
                        // Task-changed records go to SaveTaskRechild. Otherwise a record whose
                        // StateID differs from ID (case-insensitive) is queued for the ration2
                        // reference update.
                        if (RE.HasTaskChange)
                        {
                            PlusRecords.Add(RE);
                        }
                        else if ( string.Compare(RE.ID, RE.StateID, true) != 0)
                        {
                            L_RelationShip.Add(RE);
                        }
                        // State is cleared as soon as the row is staged, before the batched commit
                        // below runs.
                        RE.State = 0;
                    }
                }
                // One commit covers every branch. A failure is reported, and the method still goes
                // on to SaveTaskRechild and the ration2 updates.
                if (!base.UpdateDataSetChange(G_DataSet, S, false))
                {
                    MessageBox.Show("保存数据明细时发生错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Clears the rows; unlike CreateRecords, the DataSet is not disposed here.
                G_DataSet.Clear();
                if (PlusRecords.Count > 0)
                {
                    this.SaveTaskRechild(PlusRecords);
                }
                // For fare tables, each queued rename rewrites ration2 rows that point at the old
                // ID, with both values passed through SqlText. The record then adopts StateID as
                // both ID and OldID.
                if (TabType == tTableType.Fare)
                {
                    foreach (cRecord R in L_RelationShip)
                    {
                        this.DoNonQuery("update ration2 set RationID = '" + SqlText(R.StateID) + "'  where RationID = '" + SqlText(R.ID) + "'", null, false);
                        R.OldID = R.StateID;
                        R.ID = R.StateID;
                        R.State = 0;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (string.Compare(this.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }

        /// <summary>
        /// Writes the market prices of changed records into the net-prefixed InfoPrice table. It
        /// opens one write DataSet per changed branch, holding only that branch's rows, and runs
        /// ClearPlusRecords once all branches are done.
        /// </summary>
        public void SaveChildInfoPrices()
        {
            try
            {
                string S = "";
                string InfoPriceTablename = this.NowProject.GetNetTablePrefix(tTableType.pExpert) + "InfoPrice";
                foreach (cBranch B in this.ChildBranchs.Values)
                {
                    // Only branches whose records were loaded and whose ChangeState or
                    // DeleteDataChanged reports a change are written.
                    if (B.ChildRecordS == null || (!B.ChangeState() && !B.DeleteDataChanged()))
                        continue;
                    S = "select id,ResouceID,Price,nTaxPrice ,iTaxPrice,Parent  from " + InfoPriceTablename + " where Parent =  " + B.BranchID.ToString();
                    DataSet G_DataSet = base.GetWriteDataSet(S, (this.ConnType == "MDB" ? true : false));
                    // A null DataSet returns from the whole method, so later branches are not
                    // saved and ClearPlusRecords is not reached.
                    if (G_DataSet == null) return;
                    DataColumn[] pK = new DataColumn[1];
                    pK[0] = G_DataSet.Tables[0].Columns["id"];
                    G_DataSet.Tables[0].PrimaryKey = pK;
                    DataRow G_DataRow = null;
                    string s_id = "";
                    foreach (cRecord RE in B.ChildRecordS)
                    {
                        // Records with no ID or with State 0 are left out and keep their State.
                        if (string.IsNullOrEmpty(RE.ID)) continue;
                        if (RE.State == 0) continue;
                        // InfoPrice ids are composite, branch id then "#" then resource id: branch
                        // 12 with record "R7" gives "12#R7". This lets one resource carry a
                        // separate price under each branch.
                        s_id = B.BranchID.ToString() + "#" + RE.ID;
                        G_DataRow = G_DataSet.Tables[0].Rows.Find(s_id);
                        // A negative MartPrice deletes the price row and leaves the record marked
                        // IsDeleted.
                        if (RE.MartPrice < 0) RE.IsDeleted = true;
                        if (RE.IsDeleted)
                        {
                            if (G_DataRow != null) G_DataRow.Delete();
                        }
                        else
                        {
                            if (G_DataRow == null)
                            {
                                G_DataRow = G_DataSet.Tables[0].NewRow();
                                G_DataRow["id"] = s_id;
                                G_DataSet.Tables[0].Rows.Add(G_DataRow);
                            }
                            // Price and iTaxPrice both take MartPrice; CreateRecords reads
                            // iTaxPrice back as MartPrice.
                            G_DataRow["Price"] = RE.MartPrice;
                            G_DataRow["Parent"] = B.BranchID;
                            G_DataRow["nTaxPrice"] = RE.NTaxPrice;
                            G_DataRow["iTaxPrice"] =RE.MartPrice;
                            G_DataRow["ResouceID"] = RE.ID;
                        }
                        RE.State = 0;
                    }
                    // Each branch commits separately; a failure is reported and the loop moves on
                    // to the next branch.
                    if (!base.UpdateDataSetChange(G_DataSet, S, false))
                    {
                        MessageBox.Show("保存信息价明细时发生错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    G_DataSet.Clear();
                }
                this.ClearPlusRecords();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (string.Compare(this.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }
    }
}
