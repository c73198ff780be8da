/*
 * Looks up bill items, earmarks and count rules for a `cDataTable`, reading from the `BillItem`
 * table and from two system tables loaded into memory. Most bill queries build SQL from
 * `sWebpRefix` plus a table name, quoting values through `SqlText`. `GetBillExpress` turns a
 * bill's expression text into tasks through the ration tables of `m_DBFloor`. `GetBillBranch`
 * walks the branch tree in `ChildBranchs`, and `GetAppropriateBill` matches a task's cost text to
 * a bill by name. Earmarks are built by `CreateBillBeWrite`, then written back into
 * `mEarmarkTable` through `SaveBillOptionaValue` and `UpdateSysBeWrite`, which takes new IDs from
 * `MaxEarmarkID`. Most lookups swallow errors and return null, "" or 0, but `GetBillExpress` and
 * `SaveBillBeWrite` pass errors to the caller.
 */
namespace evroLio {
    using cJkBasicObject;
    using cJKBasicDB;
    using cJKTools;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using System.Linq;
    using System.Windows.Forms;

    public partial class cDataTable : cDBBase {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; it's becomes
        /// it''s. Null is returned as null, and string concatenation then adds it as nothing.
        /// </summary>
        private static string SqlText(string sValue) {
            if (sValue == null) {
                return null;
            }
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// Loads the highest existing id of the earmark table into `MaxEarmarkID`, so
        /// `UpdateSysBeWrite` can number new rows after it. Errors are swallowed and leave the
        /// field as it was.
        /// </summary>
        private void ReadMaxEarmarkID() {
            try {
                string sTableName = this.sWebpRefix + "billbewrite";
                object eObj = base.GetExecuteObj("select max( id) as mid from " + sTableName);
                // With no result the field keeps its value, so a zero stays zero and the first new
                // earmark id becomes 1.
                if (eObj == null) {
                    return;
                }
                this.MaxEarmarkID = CTools.GetFieldInt(eObj);
            }
            catch {
            }
        }

        /// <summary>
        /// Returns the tasks named by a bill's expression text, or null when nothing matches or the
        /// bill can't be read. The text is split into groups by ';' and each group into entries by
        /// ','. An entry may carry a "condition=" prefix, and the ration reference after it is
        /// turned into a task through the table it names.
        /// </summary>
        public List<cTask> GetBillExpress(string sBOQID, string sExpressions,
            string sJobLabel, string sFareType) {
                int num;
                string[] strArray2;
                int num2;
                List<cTask> list;
            try {
                // With no expression text passed in, it is read from the bill's `Expressions`
                // column, which needs both a bill id and `m_DBFloor`.
                if (string.IsNullOrEmpty(sExpressions)) {
                    if (string.IsNullOrEmpty(sBOQID)) {
                        return null;
                    }

                    if (this.m_DBFloor == null) {
                        return null;
                    }

                    string sFactID = sBOQID;
                    object eObj = base.GetExecuteObj("select Expressions from " + this.sWebpRefix + "BillItem where id = '" + SqlText(sFactID) + "'");
                    if (eObj == null) {
                        return null;
                    }

                    sExpressions = eObj.ToString();
                }

                List<cTask> list2 = null;
                int index = 0;
                cDataTable tab = null;
                bool flag2 = false;
                string str3 = "";
                string str2 = "";
                string where = "";
                string content = "";
                string[] strArray3 = sExpressions.Split(new char[] { ';' });
                double num4 = 0.0;
                for (num = 0; num < strArray3.Length; num++) {
                    if (!string.IsNullOrEmpty(strArray3[num].Trim())) {
                        strArray2 = strArray3[num].Split(new char[] { ',' });
                        for (num2 = 0; num2 < strArray2.Length; num2++) {
                            content = "";
                            flag2 = false;
                            index = strArray2[num2].IndexOf("=");
                            if (index > 0) {
                                where = strArray2[num2].Substring(0, index);
                                // Conditions are checked in a fixed order. A "YG" prefix is tested
                                // against the floor height. Otherwise, when `sJobLabel` is given,
                                // the job label must start with the prefix and `sFareType` is
                                // ignored. Otherwise, when `sFareType` is given, it must equal the
                                // prefix ignoring case. With neither given, every prefixed entry
                                // is accepted.
                                if (!string.IsNullOrEmpty(where)) {
                                    if (where.StartsWith("YG")) {
                                        // Once any task has been collected, reaching a height
                                        // entry ends the current group, although later groups are
                                        // still read.
                                        if (list2 != null) {
                                            break;
                                        }

                                        // `Substring(3)` skips "YG" and one more character. For
                                        // "YG>30=A12" the bound is 30, so the entry applies when
                                        // `m_Height` is 30 or more, e.g. 35.
                                        num4 = CTools.GetFieldDouble(where.Substring(3));
                                        if (this.m_DBFloor.m_Height >= num4) {
                                            flag2 = true;
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(sJobLabel)) {
                                        if (sJobLabel.StartsWith(where)) {
                                            flag2 = true;
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(sFareType)) {
                                        if (string.Compare(where, sFareType, true) == 0) {
                                            flag2 = true;
                                        }
                                    }
                                    else {
                                        flag2 = true;
                                    }

                                    if (!flag2) {
                                        continue;
                                    }
                                }

                                content = strArray2[num2].Substring(index + 1);
                            }
                            else {
                                content = strArray2[num2];
                            }

                            // The reference reads "table:ration". Without a colon the first
                            // character selects the table and the whole text, that first character
                            // included, is the ration code. For "A12" that is table "A" and ration
                            // "A12". An empty entry, from "X=" or a trailing comma, names nothing.
                            if (string.IsNullOrEmpty(content)) {
                                continue;
                            }
                            index = content.IndexOf(":");
                            if (index > 0) {
                                str3 = content.Substring(0, index);
                                str2 = content.Substring(index + 1);
                            }
                            else {
                                str3 = content.Substring(0, 1);
                                str2 = content;
                            }

                            // An unknown table name yields null, and the entry is skipped without
                            // error.
                            tab = this.m_DBFloor.GetAppiotDBTable(2, str3);
                            if (!(tab == null)) {
                                this.m_DBFloor.SetRationDB(tab);
                                cTask task = null;
                                task = tab.RationToTask(str2, null, 1);
                                if (task != null) {
                                    if (list2 == null) {
                                        list2 = new List<cTask>();
                                    }

                                    list2.Add(task);
                                }
                            }
                        }
                    }
                }

                // Null rather than an empty list is returned when no entry produced a task.
                list = list2;
            }
            catch(Exception ex) {
                // Unlike most lookups in this class, errors reach the caller here.
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// Reads one column of a bill by id. Only "name", "countrule", "unit" and "matter" are
        /// accepted, in any letter case; any other field, an empty argument, a missing row or an
        /// error gives "".
        /// </summary>
        public string GetBillInfo(string sFactID, string sField) {
            string str;
            try {
                if (string.IsNullOrEmpty(sFactID))
                {
                    return "";
                }

                if (string.IsNullOrEmpty(sField))
                {
                    return "";
                }

                sFactID = SqlText(sFactID);
                string str2 = "";
                switch (sField.ToLower())
                {
                    case "name":
                        str2 = "select Name from " + sWebpRefix + "BillItem where id = '" + sFactID + "'";
                        break;

                    case "countrule":
                        str2 = "select CountRule from " + sWebpRefix + "BillItem where id = '" + sFactID + "'";
                        break;

                    case "unit":
                        str2 = "select unit from " + sWebpRefix + "BillItem where id = '" + sFactID + "'";
                        break;

                    case "matter":
                        str2 = "select Matter from " + sWebpRefix + "BillItem where id = '" + sFactID + "'";
                        break;

                    default:
                        return "";
                }

                object eObj = base.GetExecuteObj(str2);
                if (eObj != null)
                {
                    return eObj.ToString();
                }
                return "";
            }
            catch
            {
                str = "";
            }
            return str;
        }

        /// <summary>
        /// Finds a bill id by its exact name, giving "" when none is found or the query fails.
        /// </summary>
        public string GetBillFactID(string sName, string sConn) {
            try {
                object eObj = base.GetExecuteObj("select ID from " + this.sWebpRefix + "BillItem where Name = '" + SqlText(sName) + "'");
                if (eObj != null) {
                    return eObj.ToString();
                }

                return "";
            }
            catch {
                return "";
            }
        }

        /// <summary>
        /// Returns `bParent` of the nearest branch above the bill whose `iclid` is 0, or "" when
        /// there is none.
        /// </summary>
        public string GetBillSpecialty(cDept nBill) {
            string str;
            try {
                if (nBill == null) {
                    return "";
                }

                cBranch billBranch = this.GetBillBranch(nBill, "nspecialty");
                if (billBranch != null) {
                    return billBranch.bParent;
                }

                return "";
            }
            catch {
                str = "";
            }
            return str;
        }

        /// <summary>
        /// Finds a branch for a bill and climbs the tree from it until the branch fits `sField`. It
        /// gives null when there is no floor, no bill or no branches, when nothing fits, or when an
        /// error occurs.
        /// </summary>
        public cBranch GetBillBranch(cDept nBill, string sField) {
            cBranch currentBranch = null;
            try {
                if ((this.m_DBFloor == null) || (nBill == null)) {
                    return null;
                }
                // The branch catalog is read on demand when this table type has none yet.
                if (!this.HabeTableBranch(this.vTabType)) {
                    this.ReadCalalog();
                }
                if (this.ChildBranchs == null) {
                    return null;
                }
                // "plus" is compared case-sensitively, unlike the names in the switch below. It
                // returns the first branch flagged `plus`, without using the bill.
                if (sField == "plus") {
                    using (IEnumerator<cBranch> enumerator = (from Link in this.ChildBranchs.Values
                                                              where Link.plus == 1
                                                              select Link).GetEnumerator()) {
                        if (enumerator.MoveNext()) {
                            cBranch current = enumerator.Current;
                            currentBranch = current;
                            currentBranch.plus = 1;
                        }
                    }
                    return currentBranch;
                }

                // A negative Parent means the parent has not been looked up yet. The looked-up value
                // is written back into nBill, so later calls skip the query.
                if (nBill.Parent < 0) {
                    nBill.Parent = this.GetBillBranchID(nBill.SaveKey);
                }
                // Parent 0 means no parent was found by id, so the branch is found by the first six
                // characters of the fact key.
                if (nBill.Parent == 0) {
                    string sBranchKey = "";
                    // A fact key that does not start with the save key is first mapped to a bill
                    // fact id through the floor.
                    if (!nBill.FactKey.StartsWith(nBill.SaveKey)) {
                        sBranchKey = this.m_DBFloor.GetBillFactID(nBill.FactKey, true);
                    }
                    else {
                        sBranchKey = nBill.FactKey;
                    }
                    if (string.IsNullOrEmpty(sBranchKey)) {
                        return null;
                    }

                    // For "010203004" the key becomes "010203", and the first branch with that
                    // fact key is used.
                    if (sBranchKey.Length > 6) {
                        sBranchKey = sBranchKey.Substring(0, 6);
                    }

                    using (IEnumerator<cBranch> enumerator2 = (from Link in this.ChildBranchs.Values
                                                               where Link.FactKey == sBranchKey
                                                               select Link).GetEnumerator()) {
                        if (enumerator2.MoveNext()) {
                            cBranch branch2 = enumerator2.Current;
                            currentBranch = branch2;
                        }
                    }
                }
                else {
                    currentBranch = GetAppointBranch(nBill.Parent);
                }

                // Each pass tests the current branch and then moves to its parent. "exponentid"
                // needs a positive `Code`, "bspecialty" a non-empty `sParentName`, "chapter"
                // `iclid` 1 and "nspecialty" `iclid` 0.
                while (currentBranch != null) {
                    switch (sField.ToLower())
                    {
                        case "exponentid":
                            if (currentBranch.Code > 0) {
                                return currentBranch;
                            }
                            break;

                        case "bspecialty":
                            if (!string.IsNullOrEmpty(currentBranch.sParentName)) {
                                return currentBranch;
                            }
                            break;

                        case "chapter":
                            if (currentBranch.iclid == 1) {
                                return currentBranch;
                            }
                            break;

                        case "nspecialty":
                            if (currentBranch.iclid == 0) {
                                return currentBranch;
                            }
                            break;

                        // Any other field name returns the starting branch itself.
                        default:
                            return currentBranch;
                    }
                    currentBranch = this.GetAppointBranch(currentBranch.ParentID);
                }
                // Reached only when the climb runs past the root without a fit, so this is null.
                return currentBranch;
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Returns the `Parent` column of a bill, caching each result in `list_5` by fact id. An
        /// empty id, a missing row or a value that doesn't convert to int gives 0.
        /// </summary>
        public int GetBillBranchID(string sFactID) {
            try {
                if (string.IsNullOrEmpty(sFactID)) {
                    return 0;
                }

                if (this.list_5 != null) {
                    cRecord record = this.list_5.Find(r => r.sKey == sFactID);
                    if (record != null) {
                        return Convert.ToInt32(record.sValue);
                    }
                }

                object eObj = base.GetExecuteObj("select Parent from " + this.sWebpRefix + "BillItem where id = '" + SqlText(sFactID) + "'");
                if (eObj != null) {
                    cRecord item = new cRecord();
                    item.sKey = sFactID;
                    item.sValue = eObj.ToString();
                    if (this.list_5 == null) {
                        this.list_5 = new List<cRecord>();
                    }

                    // Only found rows are cached, so a missing bill is queried again on each call.
                    this.list_5.Add(item);
                    return Convert.ToInt32(eObj);
                }

                return 0;
            }
            catch {
            }
            return 0;
        }

        /// <summary>
        /// Maps a standard bill code to a `BillItem` id.
        /// </summary>
        public string GetConvertBill(string sReadBill) {
            string str;
            try {
                if (string.IsNullOrEmpty(sReadBill))
                {
                    return "";
                }

                // Codes shorter than nine characters are rejected and give "".
                if (sReadBill.Length < 9)
                {
                    return "";
                }

                // This query uses `BillItem` without the `sWebpRefix` prefix.
                object eObj = base.GetExecuteObj("select id from  BillItem where StandardID ='" + SqlText(sReadBill) + "'");
                if (eObj == null)
                {
                    return "";
                }

                return eObj.ToString();
            }
            catch {
                // On an error the input code itself is returned, while a code with no match gives
                // "".
                str = sReadBill;
            }
            return str;
        }

        /// <summary>
        /// Guesses the bill for a task from its `cost1` text, trying the longest pieces first. Only
        /// the text before the first space is used. A piece is a run of consecutive characters that
        /// must appear in a bill name, and the characters left over narrow the choice in
        /// `GetAppropriateText`.
        /// </summary>
        public cDept GetAppropriateBill(cTask nTask, string sOrigins) {
            try {
                if (nTask == null) {
                    return null;
                }

                if (string.IsNullOrEmpty(nTask.cost1)) {
                    return null;
                }

                string str = "";
                string tParge = nTask.cost1.Trim();
                int index = tParge.IndexOf(" ");
                if (index > 0) {
                    tParge = tParge.Substring(0, index);
                }

                int num2 = 0;
                string str2 = "";
                cDept nBill = null;
                // Lengths above the trimmed text's length run no window, so the real search starts
                // at the whole text.
                for (int i = nTask.cost1.Length; i > 0; i--) {
                    // The whole text is tried with no leftover. On a miss the loop moves to one
                    // character shorter.
                    if (i == tParge.Length) {
                        str2 = tParge;
                        nBill = this.GetAppropriateText(str2, "", sOrigins);
                        if (nBill == null)
                        {
                            continue;
                        }
                        return nBill;
                    }

                    // For "ABCD" and length 3 the windows are "ABC" with leftover "D", then "BCD"
                    // with leftover "A". For length 2 they are "AB"+"CD", "BC"+"AD" and "CD"+"AB".
                    // The first hit wins.
                    for (num2 = 0; (num2 + i) <= tParge.Length; num2++) {
                        str = "";
                        if (num2 > 0) {
                            str = tParge.Substring(0, num2);
                        }

                        if ((num2 + i) < tParge.Length) {
                            str = str + tParge.Substring(num2 + i);
                        }

                        str2 = tParge.Substring(num2, i);
                        nBill = this.GetAppropriateText(str2, str, sOrigins);
                        if (nBill != null) {
                            return nBill;
                        }
                    }
                }
                return null;
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Finds bills whose name contains `stext`, optionally limited to the parents listed in
        /// `sOrigins`. It picks one of them and fills it through `BillToDept`. It gives null on no
        /// match, a failed fill or an error.
        /// </summary>
        public cDept GetAppropriateText(string stext, string sRest, string sOrigins) {
            try {
                DataSet dataSet = new DataSet();
                string strSQL = "";
                if (string.IsNullOrEmpty(sOrigins)) {
                    strSQL = "select ID, Name,Unit,Btype  from BillItem where Name like '%" + SqlText(stext) + "%' order by ID";
                }
                else {
                    // `sOrigins` is placed in the SQL as given, so it must already be a
                    // comma-separated list the database accepts.
                    strSQL = "select ID, Name,Unit,Btype  from BillItem where Parent in (" + sOrigins + ") and Name like '%" + SqlText(stext) + "%' order by ID";
                }

                OleDbDataAdapter sQLAdapter = base.GetSQLAdapter(strSQL);
                if (sQLAdapter == null) {
                    return null;
                }

                sQLAdapter.Fill(dataSet, "AppItem");
                DataTable table = dataSet.Tables["AppItem"];
                if (table.Rows.Count == 0) {
                    return null;
                }

                cDept nBill = null;
                // This leaves the bill of the last row, which has the highest ID, as the default
                // choice.
                foreach (DataRow row in table.Rows) {
                    nBill = new cDept();
                    nBill.factID = row["ID"].ToString();
                }

                if (!string.IsNullOrEmpty(sRest)) {
                    char[] chArray = sRest.ToCharArray();
                    string sChar = "";
                    List<cDept> list = new List<cDept>();
                    List<cDept> list2 = new List<cDept>();
                    cDept item = null;
                    bool flag = true;
                    // Starting at index 1 means the first character of `sRest` does not filter. A
                    // one-character `sRest` leaves the default in place.
                    for (int i = 1; i < chArray.Length; i++) {
                        sChar = chArray[i].ToString();
                        IEnumerable<DataRow> source = from r in table.AsEnumerable()
                                                      where !string.IsNullOrEmpty(r["Name"].ToString()) &&
                                                        r["Name"].ToString().Contains(sChar)
                                                      select r;
                        list2 = new List<cDept>();
                        foreach (DataRow row2 in source) {
                            // The first pass takes every row whose name holds the character. Each
                            // later pass keeps only earlier picks whose name also holds the next
                            // one. For rows 1 "abc", 2 "abd" and 3 "xbc" with `sRest` "zbc", 'b'
                            // keeps all three and 'c' keeps 1 and 3.
                            if (flag) {
                                item = new cDept();
                                item.factID = row2["ID"].ToString();
                                list2.Add(item);
                            }
                            else {
                                item = list.Find(d => d.factID == row2["ID"].ToString());
                                if (item != null) {
                                    list2.Add(item);
                                }
                            }
                        }
                        list = list2;
                        flag = false;
                    }
                    // When candidates survive, the lowest ID among them replaces the default; in
                    // the example that is row 1. An empty final set keeps the last-row default.
                    if (list2.Count > 0) {
                        nBill = list[0];
                        list = list2;
                    }
                }
                // The bill is returned only if `BillToDept` succeeds in filling it from its id.
                if (!((nBill == null) || !this.BillToDept(nBill.factID, nBill))) {
                    return nBill;
                }

                return null;
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Writes the record's status mark into the `BeWrite` column of this table's row with the
        /// record's fact id. It returns what `DoNonQuery` reports, and false for a missing record
        /// or id.
        /// </summary>
        public bool SaveBillBeWrite(cRecord nDept) {
            bool flag;
            try {
                if (nDept == null) {
                    return false;
                }
                if (string.IsNullOrEmpty(nDept.factID)) {
                    return false;
                }
                string strSQL = "Update " + this.GetTableName() + " set BeWrite = '" + SqlText(Convert.ToString(nDept.eStatusMark)) + "' where id = '" + SqlText(nDept.factID) + "'";
                flag = base.DoNonQuery(strSQL);
            }
            catch (Exception exception) {
                throw exception;
            }
            return flag;
        }

        /// <summary>
        /// Restores each earmark that isn't marked for deletion to its previous status, then
        /// applies every earmark with a non-zero status to `mEarmarkTable`.
        /// </summary>
        public void SaveBillOptionaValue(List<cEarmark> wBwChild) {
            try {
                if (wBwChild == null) {
                    return;
                }
                foreach (cEarmark earmark in wBwChild) {
                    if (!earmark.Delete) {
                        earmark.eStatus = earmark.eOldeStatus;
                    }

                    // A deleted earmark is applied only if its status is non-zero, so a
                    // zero-status deletion leaves the row in place.
                    if (earmark.eStatus != 0) {
                        this.UpdateSysBeWrite(earmark);
                    }
                }
            }
            catch (Exception exception) {
                // An error shows a message box and stops the remaining earmarks from being
                // applied.
                MessageBox.Show(exception.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Builds earmark objects from a list of earmark ids, read from the bill's `BeWrite` column
        /// when no list is passed. It returns an empty list when there are no ids and null on an
        /// error.
        /// </summary>
        public List<cEarmark> CreateBillBeWrite(string sFactID, string sMarkList) {
            try {
                List<cEarmark> list = new List<cEarmark>();
                cEarmark item = null;
                int num2 = 0;
                if (string.IsNullOrEmpty(sMarkList)) {
                    object eObj = base.GetExecuteObj("select BeWrite from " + this.sWebpRefix + "BillItem where id = '" + SqlText(sFactID) + "'");
                    if (eObj != null) {
                        sMarkList = eObj.ToString();
                    }
                }

                if (string.IsNullOrEmpty(sMarkList)) {
                    return list;
                }

                // ';' and ',' both separate ids, so "3;5,7" gives ids 3, 5 and 7.
                sMarkList = sMarkList.Replace(';', ',');
                string[] strArray = sMarkList.Split(new char[] { ',' });
                for (int i = 0; i < strArray.Length; i++) {
                    if (!string.IsNullOrEmpty(strArray[i].Trim())) {
                        // The id is checked for blanks after trimming but looked up untrimmed, so
                        // " 5" does not match "5".
                        item = this.GetSysEarmarkByID(strArray[i]);
                        if (item != null) {
                            // Numbers count only found earmarks, so with ids 3, 9 and 5 where 9 is
                            // missing, they are 1 and 2.
                            num2++;
                            item.eObjNumber = num2;
                            item.eOldeStatus = 0;
                            list.Add(item);
                        }
                    }
                }
                return list;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Copies `BeWrite` and `optionaValue` of the first earmark row whose ID text equals
        /// `EarID`, or returns null.
        /// </summary>
        public cEarmark GetSysEarmarkByID(string EarID) {
            if (string.IsNullOrEmpty(EarID)) {
                return null;
            }

            try {
                // Reading `mEarmarkTable` loads the table on first use.
                if (this.mEarmarkTable == null) {
                    return null;
                }
                IEnumerable<DataRow> source = from r in this.mEarmarkTable.AsEnumerable()
                                              where r["ID"].ToString() == EarID
                                              select r;
                using (IEnumerator<DataRow> enumerator = source.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        DataRow current = enumerator.Current;
                        cEarmark earmark = new cEarmark();
                        earmark.EarmarkID = EarID;
                        earmark.eMark = current["BeWrite"].ToString();
                        earmark.optionaValue = current["optionaValue"].ToString();
                        return earmark;
                    }
                }
                return null;
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Same as `GetSysEarmarkByID`, but matches the `Name` column and takes the ID from the
        /// row.
        /// </summary>
        public cEarmark GetSysEarmarkByName(string EarName) {
            if (string.IsNullOrEmpty(EarName)) {
                return null;
            }

            if (this.mEarmarkTable == null) {
                return null;
            }

            try {
                IEnumerable<DataRow> source = from r in this.mEarmarkTable.AsEnumerable()
                                              where r["Name"].ToString() == EarName
                                              select r;
                using (IEnumerator<DataRow> enumerator = source.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        DataRow current = enumerator.Current;
                        cEarmark earmark = new cEarmark();
                        earmark.EarmarkID = current["ID"].ToString();
                        earmark.eMark = current["BeWrite"].ToString();
                        earmark.optionaValue = current["optionaValue"].ToString();
                        return earmark;
                    }
                }
                return null;
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Applies one earmark to the in-memory earmark table only; nothing is written to the
        /// database here. Errors are swallowed.
        /// </summary>
        public void UpdateSysBeWrite(cEarmark eMark) {
            try {
                if (this.mEarmarkTable == null) {
                    return;
                }
                if (eMark == null) {
                    return;
                }

                // `Rows.Find` searches the primary key, and without one it throws, which the catch
                // below turns into no change.
                DataRow row = this.mEarmarkTable.Rows.Find(eMark.EarmarkID);
                if (eMark.Delete) {
                    if (row != null) {
                        // `DataRow.Delete` removes a row added since the last accept outright, and
                        // otherwise marks it deleted.
                        row.Delete();
                    }
                }
                else {
                    // A zero status means there is nothing to write, so the row is left as it is.
                    if (eMark.eStatus == 0) {
                        return;
                    }
                    if (row == null) {
                        row = this.mEarmarkTable.NewRow();
                        // The database maximum is read once, while the counter is still zero. With
                        // a stored maximum of 41 the new ids are 42, then 43, and each is written
                        // back into the earmark.
                        if (this.MaxEarmarkID == 0) {
                            this.ReadMaxEarmarkID();
                        }
                        this.MaxEarmarkID++;
                        eMark.EarmarkID = this.MaxEarmarkID.ToString();
                        row["id"] = eMark.EarmarkID;
                        this.mEarmarkTable.Rows.Add(row);
                    }
                    row["BeWrite"] = eMark.eNewMark;
                    row["optionaValue"] = eMark.optionaValue;
                    // Resetting the old status means a later `SaveBillOptionaValue` restores it to
                    // zero and skips this earmark.
                    eMark.eOldeStatus = 0;
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Returns the count rule whose ID text equals `sRuleID`, with its `RuleMark` text as the
        /// mark, or null.
        /// </summary>
        public cEarmark GetSysCountRule(string sRuleID) {
            try {
                if (this.mCountRuleTable == null) {
                    return null;
                }
                if (string.IsNullOrEmpty(sRuleID)) {
                    return null;
                }
                IEnumerable<DataRow> source = from r in this.mCountRuleTable.AsEnumerable()
                                              where r["ID"].ToString() == sRuleID
                                              select r;
                using (IEnumerator<DataRow> enumerator = source.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        DataRow current = enumerator.Current;
                        cEarmark earmark2 = new cEarmark();
                        earmark2.EarmarkID = sRuleID;
                        earmark2.eMark = current["RuleMark"].ToString();
                        return earmark2;
                    }
                }
                return null;
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Looks up a count rule the other way round: from its `RuleMark` text to its ID.
        /// </summary>
        public cEarmark GetAppointCountRuleByName(string sName) {
            if (string.IsNullOrEmpty(sName)) {
                return null;
            }

            try {
                if (this.mCountRuleTable == null) {
                    return null;
                }
                cEarmark earmark = null;
                IEnumerable<DataRow> source = from r in this.mCountRuleTable.AsEnumerable() where
                                              r["RuleMark"].ToString() == sName select r;
                using (IEnumerator<DataRow> enumerator = source.GetEnumerator()) {
                    if (enumerator.MoveNext()) {
                        DataRow current = enumerator.Current;
                        earmark = new cEarmark();
                        earmark.EarmarkID = current["ID"].ToString();
                        earmark.eMark = sName;
                    }
                }

                return earmark;
            }
            catch {
            }
            return null;
        }

        /// <summary>
        /// Returns the `RuleMark` of a rule found by primary key. A missing row, a missing table or
        /// an error gives "".
        /// </summary>
        public string GetCountRuleValue(string sRuleID) {
            try {
                if (this.mCountRuleTable == null) {
                    return "";
                }

                DataRow row = this.mCountRuleTable.Rows.Find(sRuleID);
                if (row == null) {
                    return "";
                }

                return row["RuleMark"].ToString();
            }
            catch {
            }
            return "";
        }

        /// <summary>
        /// Loads the "BeWrite" system table on first access and then returns whatever `dataTable_0`
        /// holds.
        /// </summary>
        public DataTable mEarmarkTable {
            get {
                // The flag is set before the read, so a failed read is not tried again.
                if (!this.uOpenEarmark) {
                    this.uOpenEarmark = true;
                    this.ReadSystemTable("BeWrite");
                }
                return this.dataTable_0;
            }
            set {
                this.dataTable_0 = value;
            }
        }

        public DataTable mCountRuleTable {
            get {
                // Here the flag is set after the read, so if the read throws, the next access
                // tries it again.
                if (!this.uOpenRuleTable) {
                    this.ReadSystemTable("CountRules");
                    this.uOpenRuleTable = true;
                }
                return this.dataTable_1;
            }
            set {
                this.dataTable_1 = value;
            }
        }
    }
}
