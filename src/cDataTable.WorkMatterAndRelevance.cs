/*
 * Loads lookup tables into the shared DataSet dataSet_0, serves lookups and in-memory edits on
 * them, and writes the changes back. Count rules, work matter and the BeWrite table are filled by
 * ReadSystemTable, which keys each on ID and records its adapter in list_1 so that SaveBillQuery
 * can push every registered table in one transaction. Bill relevance has its own adapter,
 * oleDbDataAdapter_0, which SaveBillRelevance uses. Other methods run single-value queries against
 * BillItem and RationItem, cache branch records per bill in list_6, and read the library's state
 * row that later drives name decryption and the lock check in CheckAllowOpen. Every database
 * access closes the connection afterwards unless ConnType is MDB.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;
using System.Linq;
using cJKBasicDB;
using cJKBasicPart;
using cJKTools;
using cJkBasicObject;
using cJKBasicTableMould;

namespace evroLio
{
    public partial class cDataTable : cDBBase
    {
        #region '工程计数规则'
        /// <summary>
        /// 返工程计数规则ID
        /// </summary>
        /// <param name="sRuleID">工程计数规则ID</param>
        /// <returns></returns>
        public string GetCountRuleID(string sRuleID)
        {
            // An unloaded count-rule table gives an empty string, but an empty ID gives null, so
            // callers see two different "nothing" values.
            if (mCountRuleTable == null)
                return "";
            if (string.IsNullOrEmpty(sRuleID))
                return null;
            try
            {
                cEarmark vMark = new cEarmark();

                // Scans every row and compares IDs as integers, so "007" matches the row with ID 7
                // and the stored text "7" is returned. A non-numeric sRuleID or ID cell throws,
                // and the catch below turns that into "".
                DataRow[] dataRowArray = Enumerable.ToArray<DataRow>(Enumerable.Where<DataRow>(mCountRuleTable.AsEnumerable(), delegate(DataRow row)
                {
                    return Convert.ToInt32(sRuleID) == int.Parse(row["ID"].ToString());
                }));

                if (dataRowArray.Length == 0) return "";
                return dataRowArray[0]["ID"].ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 修改工程计数规则
        /// </summary>
        /// <param name="eMark"></param>
        public void UpdateCountRule(cEarmark eMark)
        {
            if (this.mCountRuleTable == null)
            {
                return;
            }
            if (eMark == null)
            {
                return;
            }
            try
            {
                // Rows.Find depends on the ID primary key that ReadSystemTable sets on
                // "CountRules". If that table was never filled, the exception is swallowed and
                // nothing changes.
                DataRow dr = this.dataSet_0.Tables["CountRules"].Rows.Find(eMark.GetEarmarkID());
                // Delete marks an existing row for a DELETE on the next save. A row added since
                // the last AcceptChanges is removed outright.
                if (eMark.GetDelete())
                {
                    if (dr != null)
                        dr.Delete();
                }
                else
                {
                    if (dr == null)
                    {
                        // An ID not found in the table is inserted, so an update with an unknown
                        // ID turns into an add. The mark is then written on both paths.
                        dr = this.dataSet_0.Tables["CountRules"].NewRow();
                        dr["id"] = eMark.GetEarmarkID();
                        this.dataSet_0.Tables["CountRules"].Rows.Add(dr);
                    }
                    dr["RuleMark"] = eMark.GetMark();
                }
            }
            catch { }
        }
        #endregion

        #region '工作内容'

        // 属性 -------------------------------------
        /// <summary>
        /// 返回预算书工作内容
        /// </summary>
        public DataTable mWorkMatterTable
        {
            get {
                // Lazy load on first access. The flag is set even when ReadSystemTable returned
                // early without an adapter, so the load is not retried and the getter keeps
                // returning null. If the read throws, the flag stays unset.
                if (!this.uOpenMatterTable)
                {
                    this.ReadSystemTable("WorkMatter");
                    this.uOpenMatterTable = true;
                }
                return this.dataTable_2;
            }
            set {
                // Replaces only the cached table. The load flag is left as it is.
                this.dataTable_2 = value;
            }
        }
        /// <summary>
        /// 返回预算书工作内容
        /// </summary>
        /// <param name="MatterList">久保的可能为文本</param>
        /// <param name="IsShow">是否带项目名称（百分号)</param>
        /// <param name="IsByRow">多个内容是否换行</param>
        /// <returns></returns>
        public String GetBillMatterValue(String MatterList, bool IsShow, bool IsByRow)
        {
            if (this.mWorkMatterTable == null)
                return "";
            if (string.IsNullOrEmpty(MatterList))
                return "";
            try
            {
                // Semicolons are treated as commas, so "5,45,;236" splits into "5", "45", "" and
                // "236". The empty entries are skipped below.
                MatterList = MatterList.ToString().Replace(';', ',');
                //5,45,;236,,;;;;;,;;,;;162;;;78;

                System.Text.StringBuilder Matter;
                int Idx = 0;
                Matter = new StringBuilder();
                string[] arrayName = MatterList.Split(',');
                for (int index = 0; index < arrayName.Length; index++)
                {
                    if (!string.IsNullOrEmpty(arrayName[index].Trim()))
                    {
                        bool bRepeat = false;
                        if (index > 0)
                        {
                            // An entry is skipped when the same untrimmed text appeared earlier,
                            // whether or not that earlier entry was found. "5" and " 5" therefore
                            // count as different entries.
                            for (int i = 0; i < index; i++)
                            {
                                if (arrayName[i] == arrayName[index])
                                {
                                 //有重复值时不继续循环，退出
                                    bRepeat = true;
                                    break;
                                }
                            }
                        }
                        if (bRepeat)
                            continue;
 
                        // The lookup uses the untrimmed entry, so padded IDs will not match a key
                        // without the padding.
                        DataRow dr1 = this.mWorkMatterTable.Rows.Find(arrayName[index]);

                        if (dr1 != null)
                        {
                            // Idx counts only entries that were found. For "5,99,45" with 99
                            // missing, the result numbers 5 and 45 as 1 and 2.
                            Idx += 1;
                            if (Matter.Length > 0)
                            {
                                // When IsByRow is false, entries are separated by CRLF; when it is
                                // true, they are separated by a semicolon. No separator comes
                                // before the first entry.
                                if (IsByRow == false)

                                    Matter.Append("\r\n");
                                else
                                    Matter.Append(";");
                            }
                            // With IsShow true and IsByRow false, two matches A and B give
                            // "1.A\r\n2.B".
                            if (IsShow == true)
                                Matter.Append(Idx.ToString() + ".");
                            Matter.Append(dr1["WorkMark"].ToString());
                        }
                    }
                }               
                
                return Matter.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Once the table is loaded, a non-null mark comes back even when no row matches. A miss
        /// gives an empty mark with no ID set, so callers must check the ID rather than test for
        /// null.
        /// </summary>
        public cEarmark GetSyeWorkMatter(string sCode)
        {
            if (string.IsNullOrEmpty(sCode))
                return null;
            if (this.mWorkMatterTable == null)
                return null;
            try
            {
                cEarmark vMark = new cEarmark();
                DataRow[] dataRowArray = Enumerable.ToArray<DataRow>(Enumerable.Where<DataRow>(mWorkMatterTable.AsEnumerable(), delegate(DataRow row)
                {
                    // Compares ID text exactly instead of using Rows.Find. This avoids conversion
                    // against the key column's type.
                    return sCode == row["ID"].ToString();
                }));
                if (0 < dataRowArray.Length)
                {
                    vMark.SetEarmarkID(sCode);

                    // A DBNull WorkMark leaves the mark text unset while the ID is still filled.
                    if (!(dataRowArray[0]["WorkMark"] is DBNull))
                        vMark.SetMark(dataRowArray[0]["WorkMark"].ToString());
                }
                return vMark;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks a row up by its WorkMark text and returns null on a miss. If several rows share
        /// the name, the first one in the table's WorkMark order wins.
        /// </summary>
        public cEarmark GetAppointMatterOfName(string sName)
        {
            if (string.IsNullOrEmpty(sName))
                return null;
            if (this.mWorkMatterTable == null)
                return null;
            try
            {
                cEarmark vMark = null;
                DataRow[] dataRowArray = Enumerable.ToArray<DataRow>(Enumerable.Where<DataRow>(mWorkMatterTable.AsEnumerable(), delegate(DataRow row)
                {
                    return sName == row["WorkMark"].ToString();
                }));
                if (0 < dataRowArray.Length)
                {
                    vMark = new cEarmark();
                    vMark.SetEarmarkID(dataRowArray[0]["ID"].ToString());
                    vMark.SetMark(sName);
                }
                return vMark;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Reads the raw Matter list of one BillItem row and formats it with GetBillMatterValue. A
        /// missing row or any failure gives an empty string.
        /// </summary>
        public String ReadBillWMatter(string sBillID, bool IsShow, bool IsByRow)
        {
            if (string.IsNullOrEmpty(sBillID))
                return "";
            try
            {

                // Single quotes are doubled so the ID stays inside the SQL string literal.
                object o1 = this.GetExecuteObj("select Matter from " + this.sWebpRefix + "BillItem where id = '" + sBillID.Replace("'", "''") + "'", false);
                if (o1 != null)
                    return this.GetBillMatterValue(o1.ToString(), IsShow, IsByRow);

                return "";
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// 修改工程工作内容
        /// </summary>
        /// <param name="eMark"></param>
        public void UpdateWorkMatter(cEarmark eMark)
        {
            if (this.mWorkMatterTable == null)
            {
                return;
            }
            if (eMark == null)
            {
                return;
            }
            try
            {
                // Same find, delete, insert or update pattern as UpdateCountRule, applied to the
                // "WorkMatter" table. Changes stay in memory until SaveBillQuery.
                DataRow dr = this.dataSet_0.Tables["WorkMatter"].Rows.Find(eMark.GetEarmarkID());
                if (eMark.GetDelete())
                {
                    if (dr != null)
                        dr.Delete();
                }
                else
                {
                    if (dr == null)
                    {
                        dr = this.dataSet_0.Tables["WorkMatter"].NewRow();
                        dr["id"] = eMark.GetEarmarkID();
                        this.dataSet_0.Tables["WorkMatter"].Rows.Add(dr);
                    }
                    dr["WorkMark"] = eMark.GetMark();
                }
            }
            catch { }
        }
        #endregion

        #region '单位关联'

        /// <summary>
        /// Returns the cached branch for a bill from list_6, keyed by Bspecialty, and queries
        /// BillItem.RelevanceTasks only on the first request. Later database changes to that column
        /// are not seen.
        /// </summary>
        private cBranch GetOneBranchs(string sBillID)
        {
            try
            {
                if (this.list_6 == null)
                    this.list_6 = new List<cBranch>();

                cBranch vBranch = null;
                // Linear search; FirstOrDefault yields null when the bill has not been cached yet.
                vBranch = (from a in list_6 where a.GetBspecialty() == sBillID select a).FirstOrDefault();
                if (vBranch != null)
                    return vBranch;
                string sCmd = "select RelevanceTasks from " + this.sWebpRefix + "BillItem where id = '" + sBillID.Replace("'", "''") + "'";
                object o1 = this.GetExecuteObj(sCmd, false);
                vBranch = new cBranch();
                vBranch.SetBspecialty(sBillID);
                // A null query result is stored as an empty string. The branch is still cached, so
                // the query is not repeated.
                if (o1 == null)
                    vBranch.SetRelevanceTasks("");
                else
                    vBranch.SetRelevanceTasks(o1.ToString());
                this.list_6.Add(vBranch);
                return vBranch;

            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 单位
        /// </summary>
        /// <param name="sBillID"></param>
        /// <returns></returns>
        public List<cJkBasicObject.cRecord> GetRelevanceTasks(string sBillID)
        {
            try
            {
                if (string.IsNullOrEmpty(sBillID)) return null;
                cBranch vBranch = GetOneBranchs(sBillID);
                if (vBranch == null) return null;
                if (vBranch.GetRecords() == null)
                {
                    // With no relevance text, null is returned and no list is stored, so each
                    // later call checks the text again.
                    if (string.IsNullOrEmpty(vBranch.GetRelevanceTasks()))
                        return null;
                    vBranch.SetRecords(new List<cRecord>());
                    // RelevanceTasks is a semicolon-separated list of record IDs. IDs that do not
                    // resolve are dropped, so the list may be empty but is still cached.
                    string[] sArray = vBranch.GetRelevanceTasks().Split(';');
                    cRecord vRec = null;
                    for (int a = 0; a < sArray.Length; a++)
                    {
                        vRec = GetRationBranchRec(sArray[a]);
                        if (vRec != null)
                        {
                            vBranch.GetRecords().Add(vRec);
                        }
                    }
                }
                return vBranch.GetRecords();
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Resolves one relevance ID to a record. m_DBFloor finds the database that owns the ID,
        /// makes it the current ration database, and asks it for the record. Any failure gives
        /// null.
        /// </summary>
        private cRecord GetRationBranchRec(string sRecID)
        {
            try
            {
                if (string.IsNullOrEmpty(sRecID))
                    return null;

                // IDs shorter than three characters are rejected before any database lookup.
                if (sRecID.Length < 3) return null;
                m_DBFloor.GetPathRationDB(sRecID);
                if (m_DBFloor.CurrentDB != null)
                {
                    m_DBFloor.SetRationDB(m_DBFloor.CurrentDB);
                    return m_DBFloor.CurrentDB.GetCostByRelevance(sRecID);
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #region '工程关联'

        //单表 相关
        public DataTable m_BillRelevanceTable
        {
            // The getter does not load. GetBillRelevance and UpdateBillRelevance call
            // ReadBillRelevance when dataTable_3 is still null.
            get
            {
                return this.dataTable_3;
            }
            set
            {
                this.dataTable_3 = value;
            }
        }


        /// <summary>
        /// 获取相关工程
        /// </summary>
        /// <param name="iBillID"></param>
        /// <returns></returns>
        public string GetBillRelevance(string iBillID)
        {
            try
            {
                //工程
                if (this.dataTable_3 == null)
                {
                    this.ReadBillRelevance();
                }
                if (m_BillRelevanceTable == null)
                {
                    return "";
                }

                // Rows.Find relies on the ID primary key set in ReadBillRelevance. A missing bill
                // gives "", while any exception ends at the null return below.
                DataRow dr = m_BillRelevanceTable.Rows.Find(iBillID);
                if ((dr == null))
                {
                    return "";
                }
                // A DataRow indexer returns DBNull.Value rather than null. An empty cell therefore
                // reaches the ToString below and yields "".
                if ((dr["RelevanceBranchs"] == null))
                {
                    return "";
                }
                return dr["RelevanceBranchs"].ToString();
            }
            catch { }
            // Reached only when an exception was swallowed.
            return null;
        }
        /// <summary>
        /// 修改相关工程表
        /// </summary>
        /// <param name="iBillID"></param>
        /// <param name="sText"></param>
        public void UpdateBillRelevance(int iBillID, string sText)
        {
            try
            {
                if (this.dataTable_3 == null)
                {
                    this.ReadBillRelevance();
                }
                if (m_BillRelevanceTable == null)
                {
                    return;
                }
                // Only existing bills are updated; an unknown ID is ignored without inserting. The
                // change stays in memory until SaveBillRelevance.
                DataRow dr = m_BillRelevanceTable.Rows.Find(iBillID);
                if (dr == null)
                {
                    return;
                }
                dr["RelevanceBranchs"] = sText;
            }
            catch { }
        }

        public void ReadBillRelevance()
        {
            try
            {
                // The adapter is kept in oleDbDataAdapter_0 because SaveBillRelevance needs the
                // same adapter to write the changes back.
                oleDbDataAdapter_0 = this.GetSQLAdapter("select id,RelevanceBranchs  from " + this.sWebpRefix + "BillItem Order by OrderNum");
                if (oleDbDataAdapter_0 == null)
                {
                    return;
                }
                if (this.dataSet_0 == null)
                {
                    this.dataSet_0 = new DataSet();
                }
                 oleDbDataAdapter_0.Fill(this.dataSet_0, "BillRelevance");//表
                m_BillRelevanceTable = this.dataSet_0.Tables["BillRelevance"];

                // Rows.Find in GetBillRelevance and UpdateBillRelevance needs this primary key.
                DataColumn[] pks = new DataColumn[1];
                pks[0] = m_BillRelevanceTable.Columns["ID"];
                m_BillRelevanceTable.PrimaryKey = pks; //设置ID为主键
            }
            catch (Exception ed)
            {
                throw ed;
            }
            finally
            {
                // For MDB the connection stays open; for other connection types it is closed after
                // each read.
                if (String.Compare(this.ConnType, "MDB", true) != 0)
                {
                    this.DoCloseDbConnection();
                }
            }
        }

        /// <summary>
        /// 保存相关工程表
        /// </summary>
        public void SaveBillRelevance()
        {
            try
            {
                if (dataSet_0 == null)
                {
                    return;
                }
                if (this.oleDbDataAdapter_0 == null)
                {
                    return;
                }
                // Sends only the "BillRelevance" table through the adapter that filled it. A false
                // result shows an error box instead of throwing.
                if (UpdateOleDbChange(dataSet_0, this.oleDbDataAdapter_0, "BillRelevance") == false)
                    MessageBox.Show("保存系统工程内容数据时发生错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch (Exception ed)
            {
                MessageBox.Show(ed.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            finally
            {
                if (String.Compare(this.ConnType, "MDB", true) != 0)
                {

                    this.DoCloseDbConnection();
                }
            }
        }

        /// <summary>
        /// 取工程关联的单位
        /// </summary>
        /// <param name="vDept"></param>
        /// <returns></returns>
        public cRecord GetRelevancBranch(cDept vDept)
        {
            // Returns the related unit as a record parsed from text shaped "code:order". For
            // example, "A01:5" gives code A01 and order 5.
            try
            {
                if (vDept == null)
                    return null;
                string sText = GetBillRelevance(vDept.GetShowID());
                if (string.IsNullOrEmpty(sText))
                {
                    // When the bill has no relevance text of its own, the Relecatalog of the
                    // bill's special branch is used instead.
                    cBranch vBranch = GetSpeciallyBranch(vDept.GetAnalyseItemID(), "BillCode");
                    if (vBranch != null && !string.IsNullOrEmpty(vBranch.GetRelecatalog()))
                        sText = vBranch.GetRelecatalog();
                }
                if (string.IsNullOrEmpty(sText))
                    return null;
                cRecord vRec = new cRecord();
                int idx = sText.IndexOf(":");
                // Without a colon, or with one at position 0, an empty record is returned rather
                // than null.
                if (idx > 0)
                {
                    vRec.SetCode(sText.Substring(0, idx));
                    vRec.SetOrder(CTools.GetFieldInt(sText.Substring(idx + 1)));
                }
                return vRec;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        //硬表数据
        private void ReadSystemTable(string tableName)
        {
            string _sqlPath = "";
            string m_CmdText = "";

            try
            {


                // The source table depends on the library type. Rate libraries read Bill* tables,
                // and others read Ration* tables, except BeWrite, which reads billbewrite in both
                // cases.
                switch (tableName)
                {
                    //是否参与算法(项目费用排序)
                    case "BeWrite":
                        if (oTabType == TablesType.Rate)
                            _sqlPath = this.sWebpRefix + "billbewrite";
                        else  ///* 定额库 */
                            _sqlPath = this.sWebpRefix + "billbewrite";

                        m_CmdText = "select id,BeWrite,optionaValue from " + _sqlPath;
                        break;
                    //（基本版本）工程计数规则
                    case "CountRules":
                        if (oTabType == TablesType.Rate)
                            _sqlPath = this.sWebpRefix + "BillCountRule";
                        else  ///* 定额库 */
                            _sqlPath = this.sWebpRefix + "RationCountRule";

                        m_CmdText = "select id,RuleMark from " + _sqlPath;
                        break;
                    //(基本版本)工作内容
                    case "WorkMatter":
                        // Bill libraries (Rate) read the Bill* tables, and all other table types
                        // read the Ration* tables.
                        if (oTabType == TablesType.Rate)
                            _sqlPath = this.sWebpRefix + "BillWorkMatter";
                        else  ///* 定额库 */
                            _sqlPath = this.sWebpRefix + "RationWorkMatter";

                        // Rows are ordered by WorkMark. This fixes the first-match result of
                        // GetAppointMatterOfName.
                        m_CmdText = "select id, WorkMark  from " + _sqlPath + " Order by WorkMark ";
                        break;
                }
                if (this.dataSet_0 == null)
                {
                    this.dataSet_0 = new DataSet();
                }

                // Each filled table is registered with its adapter in list_1. SaveBillQuery later
                // walks this list to write all registered tables.
                cOleDBTable vOleDb = new cOleDBTable(); //数据表信息
                vOleDb.m_DbApters = this.GetSQLAdapter(m_CmdText);//适配器
                if (vOleDb.m_DbApters == null)
                    return;

                // The table is named after tableName so the switch below, and the later save, can
                // find it in dataSet_0.
                vOleDb.m_DbApters.Fill(this.dataSet_0, tableName);
                DataColumn[] pks = new DataColumn[1];
                // Each table gets an ID primary key so Rows.Find works in the lookup and update
                // methods.
                switch (tableName)
                {
                    case "BeWrite":
                        this.dataTable_0 = this.dataSet_0.Tables[tableName];
                        pks[0] = this.dataTable_0.Columns["ID"];
                        this.dataTable_0.PrimaryKey = pks;
                        break;
                    case "WorkMatter":
                        this.dataTable_2 = this.dataSet_0.Tables[tableName];
                        pks[0] = this.dataTable_2.Columns["ID"];
                        this.dataTable_2.PrimaryKey = pks;
                        break;
                    case "CountRules":
                        this.dataTable_1 = this.dataSet_0.Tables[tableName];
                        pks[0] = this.dataTable_1.Columns["ID"];
                        this.dataTable_1.PrimaryKey = pks;
                        break;
                }
                vOleDb.SqlTable = tableName;
                if (this.list_1 == null)
                    this.list_1 = new List<cOleDBTable>();
                this.list_1.Add(vOleDb);

            }
            catch (Exception ed)
            {
                // Errors go to the caller. The finally block still closes non-MDB connections.
                throw ed;
            }
            finally
            {
                if (String.Compare(this.ConnType, "MDB", true) != 0)
                {
                    this.DoCloseDbConnection();
                }
            }
        }

        //保存
        public bool SaveBillQuery()
        {
            // Writes every table registered in list_1 within one transaction. Row states are
            // accepted only after the commit, so a failed save can be retried with all changes
            // still pending.
            bool Ret = false;
            string sTable = "";
            System.Data.OleDb.OleDbTransaction myTrans = null;
            try
            {


                if (this.list_1 == null)
                {
                    return false;
                }
                if (this.dataSet_0 == null)
                {
                    return false;
                }
                // DoOpenDB must leave DBConn open, because the transaction is started on it.
                if (this.DoOpenDB() == false)
                {
                    return false;
                }
                int NoCount = 0; // rows affected by the Update method.
                myTrans = this.DBConn.BeginTransaction();

                foreach (cOleDBTable ocls in this.list_1)
                {
                    if (ocls == null)
                        continue;
                    OleDbDataAdapter dAdapter = ocls.m_DbApters;
                    if (dAdapter == null) //不需改动
                        continue;
                    sTable = ocls.SqlTable;
                    // The command builder attaches to the adapter and generates INSERT, UPDATE and
                    // DELETE commands from its select. Because of this, each select includes the
                    // id key column.
                    new OleDbCommandBuilder(dAdapter);
                    // The select command gets the transaction and connection so the commands
                    // generated from it run inside the same transaction.
                    dAdapter.SelectCommand.Transaction = myTrans;
                    dAdapter.SelectCommand.Connection = this.DBConn;
                    // Rows keep their Added, Modified or Deleted state during Update. If a later
                    // table fails and everything rolls back, no earlier table has wrongly marked
                    // its rows as saved.
                    dAdapter.AcceptChangesDuringUpdate = false;
                    NoCount += dAdapter.Update(this.dataSet_0, sTable);
                }


                myTrans.Commit();
                Ret = true;
                foreach (cOleDBTable ocls in this.list_1)
                    if (ocls != null && this.dataSet_0.Tables[ocls.SqlTable] != null)
                        this.dataSet_0.Tables[ocls.SqlTable].AcceptChanges();
                return true;
            }
            catch (Exception ed)
            {
                // sTable holds the table being written when the failure happened, so the message
                // names it.
                System.Windows.Forms.MessageBox.Show("保存" + sTable + "失败！\n" + ed.Message, "提示",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                // Ret is set only after Commit succeeds. Any earlier exit with an open transaction
                // rolls it back.
                if (!Ret)
                {
                    if (myTrans != null)
                        myTrans.Rollback();
                }
                if (String.Compare(this.ConnType, "MDB", true) != 0)
                {
                    this.DoCloseDbConnection();
                }
            }
        }

        //本地/点控状态（基本版本设置数据信息)
        public bool GetRaDBState()
        {
            try
            {
                // Only quota libraries (Fare) are checked, and every other table type reports
                // true. A set OpenKeyCode means the state row was already read, so it is not read
                // again.
                if (oTabType != TablesType.Fare)  //非定额库不检查
                    return true;

                if (!string.IsNullOrEmpty(this.OpenKeyCode))
                    return true;
 
                // Falls back to verypath when no connection string has been set.
                if (string.IsNullOrEmpty(this.MconnString))
                    this.MconnString = this.verypath;

                if (string.IsNullOrEmpty(this.MconnString))
                    return false;

                string stemp;
                DataRow drTemp;
                // The library's settings live in a special RationItem row whose id is 'state'.
                DataSet ds = this.GetSQLDataSet("select * from " + this.sWebpRefix + "RationItem where id = 'state'",false,false);
                if (ds == null)
                    return false;
                // A missing state row makes Rows[0] throw. The catch then marks the library
                // damaged.
                drTemp = ds.Tables[0].Rows[0];
                if (drTemp != null)
                {
                    // Remark7 sets m_DataEncrypt and defaults to 0. Values 1 and 3 later cause
                    // record names to be decrypted in GetCostByRelevance.
                    stemp = CTools.GetFieldString(drTemp["Remark7"]);
                    if (!string.IsNullOrEmpty(stemp))
                        this.m_DataEncrypt = CTools.GetFieldInt(stemp);
                    else
                        this.m_DataEncrypt = 0;

                    stemp = CTools.GetFieldString(drTemp["Remark3"]);
                    // From Remark3, everything after the first four characters becomes
                    // OpenKeyCode, and the first eight characters become the database name sent to
                    // m_DBFloor. A value of five to seven characters sets the key but no name.
                    if (!string.IsNullOrEmpty(stemp) && stemp.Length > 4)
                        this.OpenKeyCode = stemp.Substring(4);
                    if (this.m_DBFloor != null)
                    {
                        if (!string.IsNullOrEmpty(stemp) && stemp.Length >= 8)
                            this.m_DBFloor.SetDBName(stemp.Substring(0, 8)); //传值给主层
                
                    }


                
                
                }

                return true;
            }
            catch (Exception ed)
            {
                // Any failure, including a missing state row, flags the library as damaged and
                // reports VeryPath to the user.
                this.IsDamage = true;//文件损坏
                MessageBox.Show("打开定额库《" + this.VeryPath + "》错误！\n" + ed.Message, "提示",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (String.Compare(this.ConnType, "MDB", true) != 0)
                {
                    this.DoCloseDbConnection();
                }
            }
        }

        /// <summary>
        /// 检查基本版本密码
        /// </summary>
        /// <returns></returns>
        public bool CheckAllowOpen()
        {
            // A library with no key code from GetRaDBState always opens. Otherwise the current
            // project's lock must pass CheckLockPower before the key is compared.
            if (string.IsNullOrEmpty(this.OpenKeyCode))
                return true;
            if (this.NowProject == null)
                return false;
            if (!this.NowProject.CheckLockPower("", false, true, true)) //检查定额库锁码
                return false;
            if (this.NowProject.NowLock.gNature == 1) //外部锁码访问基本版本不检查
                return true;
            if (this.NowProject.NowLock.uLocal == 0) //所有定额库均显示
                return true;
            if (string.IsNullOrEmpty(this.NowProject.NowLock.uDataBank))
                return true;
            // uDataBank is a semicolon-separated list. Each entry longer than four characters
            // drops its first four characters, the same split GetRaDBState applies to Remark3.
            // Shorter entries are compared whole.
            string[] xTemp = this.NowProject.NowLock.uDataBank.Split(';');
            for (int i = 0; i < xTemp.Length; i++)
            {
                if (string.IsNullOrEmpty(xTemp[i]))
                    continue;
                string stemp = xTemp[i];
                if (xTemp[i].Length > 4)
                    stemp = xTemp[i].Substring(4);
                if (stemp == this.OpenKeyCode) //锁码相同
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 取系统任务信息
        /// </summary>
        /// <param name="sFactID"></param>
        /// <param name="sField"></param>
        /// <returns></returns>
        public string GetTaskInfo(string sFactID, string sField)
        {
            try
            {

                if (string.IsNullOrEmpty(sFactID))
                    return "";
                if (string.IsNullOrEmpty(sField))
                    return "";
                string sID = sFactID.Replace("'", "''");
                string sCmd = "";
                // The field name is matched case-insensitively and picks one RationItem column.
                // For example, "Unit" selects the unit column, and unknown names return "" without
                // a query.
                switch (sField.ToLower())
                {
                    case "name": //名称
                        sCmd = "select Name from " + this.sWebpRefix + "RationItem where id = '" + sID + "'";
                        break;
                    case "countrule"://工程计数规则
                        sCmd = "select CountRule from " + this.sWebpRefix + "RationItem where id = '" + sID + "'";
                        break;
                    case "unit"://单位
                        sCmd = "select unit from " + this.sWebpRefix + "RationItem where id = '" + sID + "'";
                        break;
                    case "matter"://工作内容
                        sCmd = "select Matter from " + this.sWebpRefix + "RationItem where id = '" + sID + "'";
                        break;
                    case "billlist": 
                        sCmd = "select BillList from " + this.sWebpRefix + "RationItem where id = '" + sID + "'";
                        break;
                    default:
                        return "";
                }
                object o1 = this.GetExecuteObj(sCmd, false);
                // A missing row gives an empty string rather than null.
                if (o1 == null)
                    return "";
                return o1.ToString();
            }
            catch
            {
                return "";
            }
        }

        //根据存储的工程，去相关基本版本数据库查数据返回所属定额库的价钱信息
        private cRecord GetCostByRelevance(string sID)
        {
            try
            {
                cRecord mrBill = new cRecord();
                if (string.IsNullOrEmpty(sID))
                    return null;
                // WEB connections pass false; every other connection type passes true.
                bool useloacl = String.Compare(this.ConnType, "WEB", true) == 0 ? false : true;
                DataSet sqlCmd = this.GetSQLDataSet("select id,Name,Unit,Parent,fare, SType,FareSType ,OrderNum from " + this.sWebpRefix + "RationItem where id = '" + sID.Replace("'", "''") + "'",useloacl
                    ,false);
                if (sqlCmd == null)
                    return null;
                // A missing row makes Rows[0] throw. The exception is rethrown to the caller after
                // the connection is closed.
                DataRow dr = sqlCmd.Tables[0].Rows[0];
                if (dr == null)
                    return null;
                if (mrBill == null)
                    mrBill = new cRecord();
                mrBill.SetCode(CTools.GetFieldString(dr["id"]));
                mrBill.SetName(CTools.GetFieldString(dr["Name"]));
                mrBill.SetUnit(CTools.GetFieldString(dr["Unit"]));
                mrBill.SetReferenceCode(mrBill.GetRecordCode());
                mrBill.SetParent(CTools.GetFieldInt(dr["Parent"]));
                // The fare is rounded to two decimals, with midpoints rounded away from zero, so
                // 2.125 becomes 2.13.
                mrBill.SetPrice(Math.Round(CTools.GetFieldDouble(dr["fare"]), 2, MidpointRounding.AwayFromZero));
                mrBill.SetOrder(CTools.GetFieldInt(dr["OrderNum"]));
                mrBill.SetNewCode(mrBill.GetRecordCode());

                // When the state row set encryption mode 1 or 3, the name is decrypted with
                // OpenKeyCode.
                if ((m_DataEncrypt == 1) || (m_DataEncrypt == 3))
                    mrBill.SetName(cEncryption.Decrypt(mrBill.GetRecordName(), this.OpenKeyCode));
                if (string.IsNullOrEmpty(mrBill.GetRecordCode()))
                    return null;
 
                // Builds a sort key from the code prefix and the nine-digit OrderNum. The prefix
                // is the text before the first '-', or the first two characters when there is no
                // '-' or it comes first. For example, code "A3-15" with OrderNum 42 gives prefix
                // "A3", padded to "A03", and the key "A03000000042".
                if (mrBill.GetRecordCode().Length > 2)//算式编号
                {
                    string Str = "";
                    int idx = mrBill.GetRecordCode().IndexOf("-");
                    if (idx <= 0)
                        idx = 2;
                    Str = mrBill.GetRecordCode().Substring(0, idx);
                    if (Str.Length >1)
                    {
                        int x = CTools.GetFieldInt(Str.Substring(1));
                        Str = Str.Substring(0,1) + x.ToString("00");
                    }
                    mrBill.SetOrder(Str + mrBill.GetOrderNum().ToString("000000000"));
                }
                else
                {
                    // Codes of one or two characters sort by the nine-digit OrderNum alone.
                    mrBill.SetOrder(mrBill.GetOrderNum().ToString("000000000"));
                }
                return mrBill;
            }
            catch (Exception ed)
            {
                // Errors are rethrown. GetRationBranchRec catches them and returns null for that
                // relevance ID.
                throw ed;
            }
            finally
            {
                if (String.Compare(this.ConnType, "MDB", true) != 0)
                {
                    this.DoCloseDbConnection();
                }
            }
        }
    }
}
