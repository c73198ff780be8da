/*
 * Loads and saves records behind cDataTable from several sources: Ration5 adjustment rows cached
 * in mSysTaskRanges, resource rows built into cResource objects and registered in m_DBFloor,
 * respbinfo code groups cached in m_PBInfos, and web info prices. Each read copies DataSet rows
 * field by field through the CTools getters. Resource loading runs as a chain: GetResuInName and
 * GetSelectRecorder call ReadResInfoFromDB, which calls ReadResourceDB, which can call
 * GetPBResFromRationDB to expand child tasks and reprice them through gCalculateResource. The
 * caches fill lazily on first use, so SaveRangeAdjust does nothing until GetRangeAdjust has loaded
 * mSysTaskRanges. Several query methods close the base connection in finally unless ConnType is
 * "MDB", compared case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Text;
using cJKTools;
using cJKBasicDB;
using cJkBasicObject;

namespace evroLio
{
    public partial class cDataTable : cDBBase
    {

        /// <summary>
        /// Doubles every single quote so the value can sit inside the single-quoted SQL literals
        /// built below, e.g. a'b becomes a''b; a null input returns null.
        /// </summary>
        private static string EscapeSqlValue(string sValue)
        {
            return sValue == null ? null : sValue.Replace("'", "''");
        }

        /// <summary>
        /// Loads every Ration5 row (table name prefixed with sWebpRefix) into mSysTaskRanges on the
        /// first call, then returns the entry whose AdjustID equals AdjustID parsed as an int. It
        /// returns null for an empty AdjustID, no match, a null DataSet, or any exception,
        /// including a non-numeric AdjustID.
        /// </summary>
        public cAutoAdjust GetRangeAdjust(string AdjustID)
        {
            try
            {
                // The cache is built only while mSysTaskRanges is null, so later calls reuse it
                // and do not see rows added to the table afterwards.
                if (mSysTaskRanges == null)
                {
                    // The list is assigned before the query runs, so if the query returns null the
                    // cache stays an empty list and later calls do not try the load again.
                    mSysTaskRanges = new List<cAutoAdjust>();
                    bool vIsMdb = string.Compare(base.ConnType , "MDB", true) == 0;
                    DataSet DBds = base.GetSQLDataSet("select * from " + sWebpRefix +  "Ration5 ",  vIsMdb);
                    if (DBds == null) { return null; }
                    foreach (DataRow Dr in DBds.Tables[0].Rows)
                    {
                        cAutoAdjust mAdj = new cAutoAdjust();
                        // Every entry loaded here gets AdjustSort 5, the same number as the
                        // Ration5 table it comes from.
                        mAdj.AdjustSort = 5;
                        mAdj.AdjustID = CTools.GetFieldInt(Dr["ID"]);
                        mAdj.Prompt = CTools.GetFieldString(Dr["prompt"]);
                        mAdj.InnerID = CTools.GetFieldString(Dr["InnerID"]);
                        mAdj.sReplace = CTools.GetFieldString(Dr["StrRepl"]);
                        mAdj.CaclType = CTools.GetFieldInt(Dr["cacl"]);
                        mAdj.AdjustType = CTools.GetFieldInt(Dr["addSub"]);
                        mAdj.numStander = CTools.GetFieldDouble(Dr["numStander"]);
                        mAdj.numRound = CTools.GetFieldDouble(Dr["numRound"]);
                        mAdj.numStep = CTools.GetFieldDouble(Dr["numStep"]);
                        mAdj.UpLimit = CTools.GetFieldDouble(Dr["UpLimit"]);
                        mAdj.DownLimit = CTools.GetFieldDouble(Dr["DownLimit"]);
                        mAdj.ObjectType = CTools.GetFieldInt(Dr["Type"]);
                        // SaveState 0 marks an entry as unchanged; SaveRangeAdjust skips such
                        // entries unless they are flagged for deletion.
                        mAdj.SaveState = 0;
                        mSysTaskRanges.Add(mAdj);
                    }
                }
                if (string.IsNullOrEmpty(AdjustID) == false)
                {
                    // Convert.ToInt32 runs for each candidate, so a non-numeric id throws and the
                    // catch returns null; when ids repeat, the first matching entry is returned.
                    return mSysTaskRanges.Find(p => p.AdjustID == Convert.ToInt32(AdjustID));
                }
                return null;
            }
            catch { return null; }
            finally
            {
                // The finally block runs on every return path, including the early null return
                // after a failed query.
                if (string.Compare(base.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }

        /// <summary>
        /// Writes the cached adjustments back to Ration5 through a writable DataSet: deleted
        /// entries remove their row, changed entries update or insert a row keyed by ID, and
        /// unchanged entries are left alone. It returns false when the cache was never loaded, no
        /// DataSet comes back, or the update fails.
        /// </summary>
        public bool SaveRangeAdjust()
        {
            try
            {
                if (this.mSysTaskRanges == null) { return false; }
                string Kstr = "select * from " + sWebpRefix + "Ration5 ";
                DataSet ds = base.GetWriteDataSet(Kstr, true);
                if (ds == null) { return false; }
                // Making ID the primary key is what allows Rows.Find below to locate a row by
                // AdjustID, since DataRowCollection.Find needs a primary key.
                System.Data.DataColumn[] keys = new System.Data.DataColumn[1];
                keys[0] = ds.Tables[0].Columns["ID"];
                ds.Tables[0].PrimaryKey = keys;
                DataRow zCurrentRow = null;
                foreach (cAutoAdjust mAdj in mSysTaskRanges)
                {
                    zCurrentRow = ds.Tables[0].Rows.Find(mAdj.AdjustID);
                    // Deletion is checked before SaveState, so a deleted entry removes its row
                    // even when SaveState is 0; if no row exists, nothing happens.
                    if (mAdj.IsDelete == true)
                    {
                        if (zCurrentRow != null) { zCurrentRow.Delete(); }
                        continue;
                    }
                    if (mAdj.SaveState == 0) { continue; }
                    // An entry with no existing row is inserted with its own AdjustID as the key,
                    // and its fields are then filled like an update.
                    if (zCurrentRow == null)
                    {
                        zCurrentRow = ds.Tables[0].NewRow();
                        zCurrentRow["id"] = mAdj.AdjustID;
                        ds.Tables[0].Rows.Add(zCurrentRow);
                    }
                    zCurrentRow["prompt"] = mAdj.Prompt;
                    zCurrentRow["InnerID"] = mAdj.InnerID;
                    zCurrentRow["StrRepl"] = mAdj.sReplace;
                    zCurrentRow["cacl"] = mAdj.CaclType;
                    zCurrentRow["addSub"] = mAdj.AdjustType;
                    zCurrentRow["numStander"] = mAdj.numStander;
                    zCurrentRow["numRound"] = mAdj.numRound;
                    zCurrentRow["numStep"] = mAdj.numStep;
                    zCurrentRow["UpLimit"] = mAdj.UpLimit;
                    zCurrentRow["DownLimit"] = mAdj.DownLimit;
                    zCurrentRow["Type"] = mAdj.ObjectType;
                }
                // All inserts, updates and deletes go out in one UpdateDataSetChange call; on
                // failure the user sees an error message box and false is returned.
                if (base.UpdateDataSetChange(ds,Kstr,false) == false)
                {
                    MessageBox.Show("保存系统超范围调整信息时发生错误！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                // The DataSet is cleared only after a successful update; the SaveState values of
                // the cached entries are not reset here.
                ds.Clear();
                return true;
            }
            catch (Exception ex) { throw ex; }
        }

        //把台班ID或是台班明细，编译成对应的材料名称集
        public string GetTaskMatter(string sFactID, string sMList)
        {
            // Uses sMList as given or, when it is null, reads the Matter column of the RationItem
            // row for sFactID, then formats it with GetBillMatterValue. Returns "" for an empty
            // id, no row, or any exception.
            try
            {
                // Only null triggers the lookup; an empty sMList is passed straight to
                // GetBillMatterValue.
                if (sMList == null)
                {
                    if (string.IsNullOrEmpty(sFactID)) { return ""; }
                    object ojb = base.GetExecuteObj("SELECT Matter from " + sWebpRefix + "RationItem WHERE ID = '" + EscapeSqlValue(sFactID) + "'");
                    if (ojb == null) { return ""; }
                    sMList = ojb.ToString();
                }
                if (sMList == null) { return ""; }
                return GetBillMatterValue(sMList, true, true);
            }
            catch { return ""; }
        }

        #region 读取《造价》台班信息表 respbinfo
        /// <summary>
        /// Exposes list_7 as the cache of code groups built by CreatePHBInfo; null means not built
        /// yet, which AotoPHBInfo and GetHNTDQ check before loading.
        /// </summary>
        public List<cBranch> m_PBInfos
        {
            get
            {
                return list_7;
            }
            set
            {
                list_7 = value;
            }
        }
        //获取定额项所属的章章节ID
        public int GetResBranchID(string sFactID)
        {
            try
            {
                if (string.IsNullOrEmpty(sFactID)) { return 0; }
                // Reads the Parent column of the resource row. An empty id, a missing row and an
                // exception all give 0, so 0 cannot be told apart from a real parent value of 0.
                object Obj = base.GetExecuteObj("select Parent from " + sWebpRefix + "resource where id = '" + EscapeSqlValue(sFactID) + "'");
                if (Obj != null) { return Convert.ToInt32(Obj); }
                return 0;
            }
            catch { return 0; }
        }

        #endregion

        /// <summary>
        /// For each comma-separated id in sReList, skips ids already present in nResus and reads
        /// the others with ReadResourceDB, adding each one found to m_DBFloor. An entry counts as
        /// present when it is not deleted and its ResID matches ignoring case. Returns false only
        /// for an empty list; otherwise true, even if no id was found.
        /// </summary>
        public bool ReadResInfoFromDB(string sReList, Dictionary<string, cResource> nResus,bool OnlySelf)
        {
            try
            {
                if (string.IsNullOrEmpty(sReList)) { return false; }
                string[] kReids = sReList.Split(',');
                // When the caller passes null, a clone from m_DBFloor is used so ids already
                // loaded there are not read again; if m_DBFloor is also null, every id is read.
                if (nResus == null && m_DBFloor != null)
                {
                    nResus = m_DBFloor.GetResClone();
                }
                bool vIsMDB = (base.ConnType == "WEB") ? false : true;
                cResource mRes = null;
                for (int i = 0; i < kReids.Length; i++)
                {
                    // Blank entries, such as those from "a,,b" or a trailing comma, are skipped;
                    // the trim applies only to this test, and the comparison and query below use
                    // the untrimmed text.
                    if (!string.IsNullOrEmpty(kReids[i].Trim()))
                    {
                        if (nResus != null)
                        {
                            mRes = null;
                            // The values are scanned one by one instead of using a key lookup
                            // because the match is on ResID ignoring case and must pass over
                            // deleted entries.
                            foreach (var varRes in nResus.Values)
                            {
                                if (!varRes.IsDelete && string.Compare(varRes.ResID, kReids[i], true) == 0)
                                {
                                    mRes = varRes;
                                    break;
                                }
                            }
                            if (mRes != null) { continue; }
                        }

                        mRes = ReadResourceDB(kReids[i]);
                        if (mRes == null) { continue; }
                        // For SType 1 with a zero RationPrice, OnlyBasePrice is set to the
                        // negation of GetOnlyBasePrice(false).
                        if (mRes.SType == 1)
                        {
                            if (mRes.RationPrice == 0)
                            {
                                mRes.OnlyBasePrice = !mRes.GetOnlyBasePrice(false); //造价工程如下 只有《基价》
                            }
                        }
                        // A resource read here is kept only when m_DBFloor exists; otherwise the
                        // result is discarded.
                        if (m_DBFloor != null)
                        {
                            m_DBFloor.AddTolRes(mRes, "");
                        }
                    }
                }
                return true;
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                if (string.Compare(base.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }//定额资源从数据库中建立 清单无此模式


        /// <summary>
        /// Reads one resource row by id, builds a cResource with price fallbacks, and when
        /// GetCalMethod(true) is positive expands its child tasks through GetPBResFromRationDB.
        /// Returns null for an empty id, an empty connection string, a null DataSet or no row;
        /// exceptions are rethrown.
        /// </summary>
        public cResource ReadResourceDB(string sReCode)
        {
            try
            {
                if (string.IsNullOrEmpty(sReCode)) { return null; }
                double vmartPrice;
                DataSet DBds;
                // vIsMDB is true for any ConnType other than exactly "WEB"; this test is
                // case-sensitive, unlike the MDB tests elsewhere.
                bool vIsMDB = ((base.ConnType == "WEB") ? false : true);
                //若连接字串为空    则退出
                if (string.IsNullOrEmpty(base.MconnString)) { return null; }
                vmartPrice = 0;
                DBds = null;
                DBds = base.GetSQLDataSet("select ID, RStandard ,Name,FiveCode,StandardID,Unit,SType,MainR,Price,RationPrice,MartPrice,PerTax,sortmark,NTaxPrice,Parent,RStandard1 from "
                    + sWebpRefix + "resource where id = '" + EscapeSqlValue(sReCode) + "'", vIsMDB, false);//一次性把基价 市场价 进价读取 用于计算
                if (DBds == null) { return null; }
                // GetSQLDataSet returns a DataSet even when the ID does not exist, in which case
                // there are no rows and null is returned.
                if (DBds.Tables[0].Rows.Count == 0) { return null; }
                DataRow Dr = DBds.Tables[0].Rows[0];
                int CalMethod = 0;
                cResource mRes = new cResource();
                mRes.ID = CTools.GetFieldString(Dr["ID"]);
                // FactID starts equal to ID; GetPBResFromRationDB uses FactID before ResID.
                mRes.FactID = mRes.ID;
                mRes.RStandard = CTools.GetFieldString(Dr["RStandard"]);
                mRes.ReTasks = (List<cReTask>)null;
                mRes.Name = CTools.GetFieldString(Dr["Name"]);
                mRes.Parent = CTools.GetFieldInt(Dr["Parent"]);
                mRes.FiveCode = CTools.GetFieldInt(Dr["FiveCode"]);
                mRes.StandardID = CTools.GetFieldString(Dr["StandardID"]);
                mRes.Unit = CTools.GetFieldString(Dr["Unit"]);
                mRes.RStandard1 = CTools.GetFieldString(Dr["RStandard1"]);
                mRes.SType = CTools.GetFieldInt(Dr["SType"]);
                mRes.MainR = CTools.GetFileBoolean(Dr["MainR"]);
                mRes.RationPrice = CTools.GetFieldDouble(Dr["RationPrice"]);
                // Rounds to three decimals with ties away from zero, e.g. 1.23456 becomes 1.235.
                mRes.RationPrice = Math.Round((mRes.RationPrice), 3, MidpointRounding.AwayFromZero);
                mRes.PerTax = CTools.GetFieldDouble(Dr["PerTax"]);
                mRes.NTaxPrice = CTools.GetFieldDouble(Dr["NTaxPrice"]);
                mRes.SortMark = CTools.GetFieldInt(Dr["sortmark"]);
                mRes.Price = CTools.GetFieldDouble(Dr["Price"]);                
                // Price falls back to the already rounded RationPrice when the stored Price is
                // zero.
                if (mRes.Price == 0)
                {
                    mRes.Price = mRes.RationPrice;
                }
                // Market price priority: a copy already in m_DBFloor overrides the database
                // MartPrice, even when that copy's value is 0, and a result of 0 falls back to
                // RationPrice. Example: database 12 and floor copy 0 give 0, so RationPrice is
                // used.
                vmartPrice = CTools.GetFieldDouble(Dr["MartPrice"]);
                //从楼层资料中取市场价
                if (m_DBFloor != null)
                {
                    cResource MermpRes = m_DBFloor.GetResource(mRes.ID);
                    if (MermpRes != null)
                    {
                        vmartPrice = MermpRes.MartPrice;
                    }
                }
                if (vmartPrice == 0)
                {
                    mRes.MartPrice = mRes.RationPrice;
                }
                else
                {
                    mRes.MartPrice = vmartPrice;
                }
                // A positive calculation method means the resource is built from child tasks;
                // GetPBResFromRationDB rebuilds them, recalculates the price and may add the
                // resource to m_DBFloor.
                CalMethod = mRes.GetCalMethod(true);
                if (CalMethod > 0)
                {
                    mRes.ReTasks = (List<cReTask>)null;
                    GetPBResFromRationDB(mRes); //获取定额内含台班信息 并计算单价
                }
                return mRes;
            }
            catch (Exception ex) { throw ex; }
            finally
            {
                if (string.Compare(base.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }//获取计价资源信息

        //计价材料的项目名称是工程造价名称 网络版 《基价》表名（Resource）
        /// <summary>
        /// 根据工程资源 查找相关信息 vExact：精确查询
        /// </summary>
        public string GetResuInName(cResource nResu, bool vExact)
        {
            // Match order: with vExact, the first row with the same name and RationPrice within
            // 0.0001; otherwise an exact name match, narrowed by unit if nResu has one; failing
            // that, the row priced within 0.001 whose name scores highest with GetLikeNumber. On a
            // match it sets nResu.FactID and returns the id only if ReadResInfoFromDB succeeds.
            int j = 0; string a = "";int indexMax = 0;
            string tName = ""; string FactID = "";
            try
            {
                if (nResu == null) { return ""; }
                if (string.IsNullOrEmpty(nResu.Name)) { return ""; }
                // NowClone holds only nResu keyed by Code, so ReadResInfoFromDB skips the id only
                // when it matches nResu's own ResID; a null Code makes Add throw, and the catch
                // turns that into "".
                Dictionary<string, cResource> NowClone = new Dictionary<string, cResource>();
                NowClone.Add(nResu.Code, nResu);
                DataSet Resds = null;
                object ObjResID = null;
                if (vExact)
                {
                    bool vIsMdb = string.Compare(base.ConnType, "MDB", true) == 0;
                    Resds = base.GetSQLDataSet("select ID,Name,RationPrice,unit from " + sWebpRefix + "resource where  Name = '"
                        + EscapeSqlValue(nResu.Name) + "'", vIsMdb, false);
                    if (Resds == null) { return ""; }
                    double vPrice = 0;
                    foreach (DataRow Dr in Resds.Tables[0].Rows)
                    {
                        vPrice = CTools.GetFieldDouble(Dr["RationPrice"]);
                        // The first row within the tolerance wins, even if later rows are closer.
                        if (Math.Abs(vPrice - nResu.RationPrice) <= 0.0001)
                        {
                            FactID = CTools.GetFieldString(Dr["ID"]);
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(FactID)) { return ""; }
                    nResu.FactID = FactID;
                    return ReadResInfoFromDB(FactID, NowClone, false) ? FactID : "";
                }
                if (string.IsNullOrEmpty(nResu.Unit))
                {
                    ObjResID = base.GetExecuteObj("select ID  from " + sWebpRefix + "resource where Name = '"
                        + EscapeSqlValue(nResu.Name) + "'");
                }
                else
                {
                    ObjResID = base.GetExecuteObj("select ID  from " + sWebpRefix + "resource where Name = '"
                        + EscapeSqlValue(nResu.Name) + "' and Unit = '" + EscapeSqlValue(nResu.Unit) + "'");
                }
                if (ObjResID != null)
                {
                    FactID = ObjResID.ToString();
                    nResu.FactID = FactID;
                    return ReadResInfoFromDB(FactID, NowClone, false) ? FactID : "";
                }//精确匹配完成
                // Fuzzy fallback: the candidates are rows whose RationPrice lies within 0.001 of
                // nResu.RationPrice, also filtered by unit when one is set.
                if (string.IsNullOrEmpty(nResu.Unit))
                {
                    Resds = base.GetSQLDataSet("select ID,Name from " + sWebpRefix + "resource where  abs( RationPrice - "
                        + nResu.RationPrice + ") <0.001");
                }
                else
                {
                    Resds = base.GetSQLDataSet("select ID,Name from " + sWebpRefix + "resource where  abs( RationPrice - "
                        + nResu.RationPrice + ") <0.001 and Unit = '" + EscapeSqlValue(nResu.Unit) + "'");
                }
                if (Resds == null) { return ""; }
                // Both names are normalised with ReplaceChart before scoring, so the comparison
                // works on the same cleaned form.
                a = CTools.ReplaceChart(nResu.Name, false);
                foreach (DataRow Dr in Resds.Tables[0].Rows)
                {
                    tName = CTools.GetFieldString(Dr["Name"]);
                    tName = CTools.ReplaceChart(tName, false);
                    j = CTools.GetLikeNumber(a, tName);//计算机相同点的个数
                    // The strict greater-than keeps the first row on ties, and a score of 0 never
                    // selects a row; e.g. scores 3, 5, 5 pick the second row.
                    if (j != 0 && j > indexMax)
                    {
                        indexMax = j;
                        FactID = CTools.GetFieldString(Dr["ID"]);
                    }
                }
                if (string.IsNullOrEmpty(FactID) == false)
                {
                    nResu.FactID = FactID;
                    return ReadResInfoFromDB(FactID, NowClone, false) ? FactID : "";
                }
                return "";
            }
            catch { return ""; }
            finally
            {
                if (string.Compare(base.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }

        /// <summary>
        /// 从造价工程的台班库里取相应的台班定义表中 获取台班标准名
        /// </summary>
        public bool GetPBResFromRationDB(cResource PBResu)
        {
            // Replaces PBResu's child tasks with GetTaskRechild output and prices it with
            // gCalculateResource.CalculatePHB. Returns false when m_DBFloor, gCalculateResource or
            // PBResu is null, when the id is empty, when the unit is 元, % or 工日, or when no
            // children are found.
            try
            {
                if (m_DBFloor == null) { return false; }
                if (gCalculateResource == null) { return false; }
                if (PBResu == null) { return false; }
                // FactID is preferred, and ResID is used only when FactID is empty.
                string FactID = string.IsNullOrEmpty(PBResu.FactID) ? PBResu.ResID : PBResu.FactID;
                if (string.IsNullOrEmpty(FactID)) { return false; }
                m_DBFloor.GetResource(FactID);
                if (string.IsNullOrEmpty(PBResu.Unit) == false)
                {
                    // Units are compared ignoring case; resources in these units are not expanded
                    // into child tasks.
                    if (string.Compare(PBResu.Unit, "元", true) == 0) { return false; }
                    if (string.Compare(PBResu.Unit, "%", true) == 0) { return false; }
                    if (string.Compare(PBResu.Unit, "工日", true) == 0) { return false; }
                }
                if (m_DBFloor == null) { return false; }
                // The child list is always rebuilt, replacing any ReTasks the resource already
                // had.
                PBResu.ReTasks = GetTaskRechild(FactID, (cReTask)null, PBResu); //强制重新编译子台班
                if (PBResu.ReTasks == null) { return false; }
                if (PBResu.ReTasks.Count == 0) { return false; }
                this.gCalculateResource.CalculatePHB(PBResu);
                //按数据库方式此数据不入库 不记入状态集
                //新未保存状态 直接加入集合
                PBResu.SaveState = 6; //把台班（内部台班）当出已保存状态
                // This lookup is by ResID, while the children were built from FactID; the resource
                // is added only if m_DBFloor has no entry under that ResID.
                if (m_DBFloor.GetResource(PBResu.ResID) == null)
                {
                    m_DBFloor.AddTolRes(PBResu, "");
                }
                return true;
            }
            catch (Exception ex) { throw ex; }
        }

        //根据已选记录集合  查找对应的造价资源 并返回 已含数量
        public List<cResource> GetSelectRes(List<cRecord> SelectRecords)
        {
            // Resolves each record through GetSelectRecorder, then overrides Name when the record
            // has one and MartPrice when the record's price is positive. Returns null, not an
            // empty list, when the input is null or nothing resolves.
            try
            {
                if (SelectRecords == null) { return null; }
                List<cResource> reList = null;
                cResource mRes = null;
                foreach (cRecord Rc in SelectRecords)
                {
                    mRes = GetSelectRecorder(Rc);
                    if (mRes != null)
                    {
                        if (string.IsNullOrEmpty(Rc.Name) == false)
                        {
                            mRes.Name = Rc.Name;
                        }
                        if (Rc.MartPrice > 0)
                        {
                            mRes.MartPrice = Rc.MartPrice;
                        }
                        if (reList == null) { reList = new List<cResource>(); }
                        reList.Add(mRes);
                    }
                }
                return reList;
            }
            catch (Exception ex) { throw ex; }
        }
        //根据传来的资源定额   做出资源判断 并将调出资料放在资源表中  
        //网络版本 主要为处理计价材料类问题（真实项目名称）
        public cResource GetSelectRecorder(cRecord sRecord)
        {
            // Loads the record's Code into m_DBFloor through ReadResInfoFromDB, passing null so
            // the floor's clone is used to skip ids already loaded, then returns the floor entry
            // for Code, which is null if none was found.
            try
            {
                if (this.m_DBFloor == null) { return null; }
                if (sRecord == null) { return null; }
                ReadResInfoFromDB(sRecord.Code, null, false);
                return m_DBFloor.GetResource(sRecord.Code);
            }
            catch (Exception ex) { throw ex; }
        }


        //创建台班显示结构信息
        public void CreatePHBInfo()
        {
            // Rebuilds m_PBInfos from respbinfo, which is not prefixed with sWebpRefix, ordered by
            // pbtype then va: one group per distinct pbtype, each holding children with pbname and
            // va. Example: rows (1,a), (1,b), (2,c) give two groups, the first with two children.
            // The list is assigned before the query, so a failed query leaves it empty, not null,
            // and callers do not reload it.
            try
            {
                m_PBInfos = new List<cBranch>();
                bool vIsMDB = string.Compare(base.ConnType, "MDB", true) == 0;
                DataSet ds = base.GetSQLDataSet("select * from respbinfo order by pbtype,va", vIsMDB);
                if (ds == null) { return; }
                int j = 0;
                cBranch kBranch = null;
                cBranch mBranchInfo = null;
                foreach (DataRow Dr in ds.Tables[0].Rows)
                {
                    j = CTools.GetFieldInt(Dr["pbtype"]);
                    // Because the rows are ordered by pbtype, groups are added in ascending pbtype
                    // order and children in va order.
                    kBranch = m_PBInfos.Find(p => p.PBType == j);
                    if (kBranch == null)
                    {
                        kBranch = new cBranch();
                        kBranch.PBType = j;
                        m_PBInfos.Add(kBranch);
                    }
                    mBranchInfo = new cBranch();
                    mBranchInfo.Name = CTools.GetFieldString(Dr["pbname"]);
                    mBranchInfo.PBValue = CTools.GetFieldString(Dr["va"]);
                    if (kBranch.Childs == null)
                    {
                        kBranch.Childs = new List<cBranch>();
                    }
                    kBranch.Childs.Add(mBranchInfo);
                }
            }
            catch { }
            finally
            {
                if (string.Compare(base.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }

        public void AotoPHBInfo(cBranch PHBRes)
        {
            // Builds PHBCode for each record with SType 6 to 8. The prefix is the value of the
            // first child in m_PBInfos[0] whose name occurs in PHBRes.Name; one value then follows
            // for each of groups 1 to 5, taken from the first child whose name occurs in the
            // record name, or "0". The result is lowercased. Example: prefix x with only group 1
            // matching 2 gives x20000.
            try
            {
                if (PHBRes == null) { return; }
                if (PHBRes.Records == null) { return; }
                if (m_PBInfos == null)
                {
                    CreatePHBInfo();
                }
                string numstr = "";
                StringBuilder sb = new StringBuilder();
                string sKey = "";
                // m_PBInfos[0] is the group with the smallest pbtype; an empty list makes the
                // index throw, and the catch ends the method silently.
                foreach (cBranch vr in m_PBInfos[0].Childs)
                {
                    if (PHBRes.Name.IndexOf(vr.Name) < 0) { continue; }
                    sKey = vr.PBValue;
                    break;
                }
                // With no prefix match, no record gets a code.
                if (string.IsNullOrEmpty(sKey)) { return; }
                foreach (cRecord v in PHBRes.Records)
                {
                    if (v.SType < 6 || v.SType > 8) { continue; }
                    // A new builder for each record starts from the shared prefix, so codes from
                    // earlier records do not carry over.
                    sb = new StringBuilder(sKey);
                    for (int i = 1; i <= 5; i++)
                    {
                        numstr = "0";
                        // Find runs at once inside the loop, so the lambda sees the current value
                        // of i.
                        cBranch kBranch = m_PBInfos.Find(p => p.PBType == i );
                        if (kBranch != null && kBranch.Childs != null)
                        {
                            foreach (cBranch var in kBranch.Childs)
                            {
                                if (v.Name.IndexOf(var.Name) < 0) { continue; }
                                numstr = var.PBValue;
                                break;
                            }
                        }
                        sb.Append(numstr);
                    }
                    v.PHBCode = sb.ToString().ToLower();
                }
            }
            catch { }
        }
        /// <summary>
        ///在台班库里换算定额项的台班
        /// </summary>
        /// <param name="sStandardID">台班标准ID</param>
        /// <returns>台班显示标号</returns>
        public string GetHNTDQ(string sStandardID)
        {
            // Returns the PBValue of the child in group 6 whose Name equals sStandardID exactly,
            // or "" when there is no such child; if group 6 is missing, the exception is caught
            // and "" is returned.
            try
            {
                if (m_PBInfos == null)
                {
                    CreatePHBInfo();
                }
                if (m_PBInfos != null)
                {
                    cBranch kbranch = m_PBInfos.Find(p => p.PBType == 6);
                    cBranch zbranch = kbranch.Childs.Find(p => p.Name == sStandardID);
                    if (zbranch == null) { return ""; }
                    return zbranch.PBValue;
                }
                return "";
            }
            catch { return ""; }
        }
        #region 网站区域 关于价格更新系列

        //根据项目要求 更新价格
        //目前网站价格只有三个名称 模板（BaseResourcePrice），测试版(BaseResourcePrice_juce)，竣工(BaseResourcePrice_jung)                       
        public void GetReListInfoPrice(string sResList)
        {
            // Fetches info prices for the ids in sResList from the web service and writes
            // NTaxPrice and MartPrice onto matching m_DBFloor resources. It needs a project with
            // net activity, a floor and a non-empty mInfoPriceName, and otherwise does nothing.
            try
            {
                if (string.IsNullOrEmpty(sResList)) { return; }
                if (this.NowProject == null) { return; }
                if (this.NowProject.GetNetActivity() == false) { return; }
                if (m_DBFloor == null) { return; }
                if (string.IsNullOrEmpty(m_DBFloor.mInfoPriceName)) { return; }
                // The table name is resolved once and cached in sWebInfoPriceTab; "no" marks a
                // missing table, so later calls return at once without checking again.
                if (string.IsNullOrEmpty(this.sWebInfoPriceTab))
                {
                    this.sWebInfoPriceTab = NowProject.GetNetTablePrefix(cJKBasicTableMould.TablesType.pExpert) + "InfoPrice";
                    if (this.NowProject.g_Webs.GetHaveField(this.sWebInfoPriceTab, "") == false)
                    {
                        this.sWebInfoPriceTab = "no";
                    }
                }
                if (string.IsNullOrEmpty(this.sWebInfoPriceTab)) { return; }
                if (this.sWebInfoPriceTab.StartsWith("no")) { return; }
                string pircelistInfo = this.NowProject.g_Webs.GetInfoPrice(m_DBFloor.mInfoPriceName, this.sWebInfoPriceTab, sResList);
                if (string.IsNullOrEmpty(pircelistInfo)) { return; }
                if (pircelistInfo.StartsWith("err")) { return; }
                // The reply is parsed as id=price pairs separated by ';'. A reply starting with
                // "err" is ignored, pairs without '=' or starting with '=' are skipped, and ids
                // not in m_DBFloor are ignored.
                string[] szs = pircelistInfo.Split(';');
                string[] szres = null;
                cResource mRes = null;
                for (int i = 0; i < szs.Length; i++)
                {
                    if (!string.IsNullOrEmpty(szs[i]) && szs[i].IndexOf("=") > 0)
                    {
                        szres = szs[i].Split('=');
                        mRes = m_DBFloor.GetResource(szres[0]);
                        if (mRes == null) { continue; }
                        // A non-numeric price throws, and the catch stops the remaining pairs;
                        // prices already applied stay.
                        mRes.NTaxPrice = Convert.ToDouble(szres[1]);
                        // With PerTax 0, MartPrice is NTaxPrice unchanged and unrounded.
                        if (mRes.PerTax == 0)//发现取值为0 在用取价方法重新计算
                        {
                            mRes.MartPrice = mRes.NTaxPrice;
                        }
                        else
                        {
                            // MartPrice is NTaxPrice times (1 + PerTax/100), rounded to two
                            // decimals, e.g. 100 with PerTax 13 gives 113.
                            mRes.MartPrice = Math.Round(mRes.NTaxPrice * (1 + mRes.PerTax * 0.01), 2);
                        }
                    }
                }
            }
            catch { }
        }
        #endregion

        #region GetInfoDataSet
        public DataSet GetInfoDataSet(string sResourceID)
        {
            try
            {
                // Returns the Parent and Price rows from the project's InfoPrice table for the
                // given resource id, matched on the ResouceID column. Returns null for an empty id
                // or on any exception, including a null NowProject.
                if (string.IsNullOrEmpty(sResourceID)) { return null; }
                string infoPrice = this.NowProject.GetNetTablePrefix(cJKBasicTableMould.TablesType.pExpert) + "InfoPrice";
                DataSet dt = base.GetSQLDataSet("select Parent,Price from " + infoPrice + " where ResouceID = '" + EscapeSqlValue(sResourceID) + "'", false);
                return dt;
            }
            catch { return null; }
            finally
            {
                if (string.Compare(base.ConnType, "MDB", true) != 0)
                {
                    base.DoCloseDbConnection();
                }
            }
        }
        #endregion



    }
}
