/*
 * Reads and writes the resource rows that make up a task or mix, swaps concrete and mortar
 * resources to another grade, and fills bill items from the bill library. GetTaskRechild queries
 * ration2 or ResPBFX by RationID and decrypts amounts when needed. It attaches the rows to the
 * owning task, has LoadMissingResources fetch any resources the floor lacks, and recurses for rows
 * of fgType 20 to 22. AutoReplaceRaskHNT builds a target grade string, FindResourceByGrade maps it
 * to a resource ID, and ApplyAutoAdjust runs that resource's AutoAdjust rule on the task.
 * SaveTaskRechild does the reverse of the read: it flags a record's rows, rewrites the live ones
 * with new IDs taken from max(id), then purges the rows still flagged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using cJKBasicDB;
using eqTableType = cJKBasicTableMould.TablesType;
using cJkBasicObject;
using cJKTools;

namespace evroLio
{
    public partial class cDataTable : cDBBase
    {
        /// <summary> 读入指定子目（或配合比）资源数据（数据查询用）
        /// </summary>
       public List<cReTask> GetTaskRechild(string sRecordID,cReTask rParent,object aRecord)
        {
            // An empty list means the query found no rows. Null means a precondition failed, the
            // table type is unsupported, or an exception was shown to the user.
            try
            {
                if (NowProject == null) return null;
                if (m_DBFloor == null) return null;
                if (aRecord == null) return null;
                if (string.IsNullOrEmpty(sRecordID)) return null;

                int Guid_ID = 0;  string Sqlt = ""; string sCat = "";
                DataSet dataSet = null;
                eqTableType iTaskType = vTabType;
                // A cResource argument forces the ResPBFX query whatever vTabType says, so mix
                // compositions never take the task-table path.
                if (aRecord is cResource) iTaskType = eqTableType.MaterialTable;
                List<cReTask> list = new List<cReTask>();

                // cOwnTask is only set on the task-table branch, so material-table reads just
                // return the list without attaching rows to anything.
                cTask cOwnTask = null;
                switch (iTaskType)
                {
                    case eqTableType.MaterialTable:
                        sCat = sWebpRefix + "ResPBFX";
                        // Single quotes in the ID are doubled so the value stays inside the SQL
                        // string literal.
                        Sqlt = "select ID,ResourceID,Amount from " + sCat + "  where RationID = '" + sRecordID.Replace("'", "''") + "'";
                        break;
                    case eqTableType.TaskTable:
                        if (aRecord is cTask)
                        {
                            cOwnTask = aRecord as cTask;
                        }
                        else if (aRecord is cRecord)
                        {
                            // The record is copied into a fresh cTask through CopyTOToTask. Rows
                            // are attached to that copy, not to the cRecord itself.
                            cRecord cRd = aRecord as cRecord;
                            cOwnTask = new cTask();
                            cRd.CopyTOToTask(cOwnTask);
                        }
                        else
                        {
                            return null;
                        }
                        sCat = sWebpRefix + "ration2";
                        Sqlt = "select ID,ResourceID,Amount,Rtype,Supplement,Kind from " + sCat + "  where RationID = '" + sRecordID.Replace("'", "''") + "'";
                        // Guid_ID marks encrypted amounts. It is set only for ration2 with
                        // m_DataEncrypt 2 or 3, which is the same condition SaveTaskRechild uses
                        // to encrypt.
                        Guid_ID = (m_DataEncrypt == 2 || m_DataEncrypt == 3) ? 1 : 0;
                        break;
                    default:
                        return null;
                }

                // The second flag is true only when ConnType equals "MDB" exactly; this comparison
                // is case-sensitive, unlike the one in the finally block.
                dataSet = GetSQLDataSet(Sqlt, ConnType == "MDB",false);
                if (dataSet == null) return null;
                cReTask rrd = null;
                foreach (DataRow dr in dataSet.Tables[0].Rows)
                {
                    rrd = new cReTask();
                    rrd.sID = CTools.GetFieldString(dr["ID"]);
                    rrd.TaskNumber = CTools.GetFieldString(dr["ResourceID"]);//子目资源资源ID
                    rrd.创建时间 = CTools.GetFieldDouble(dr["Amount"]);          //子目资源含量
                    if (Guid_ID == 1)
                    {
                       rrd.创建时间 = cEncryption.GetRevertValue(rrd.创建时间, OpenKeyCode);
                    }
                    // A row whose ResourceID equals the requested ID is dropped, so a direct
                    // self-reference is never added or followed by the recursion below.
                    if (string.Compare(rrd.TaskNumber, sRecordID, true) == 0) continue;
                    // Modulus is read only if the result set contains that column, and a stored
                    // zero is replaced by 1.
                    if (dataSet.Tables[0].Columns["Modulus"] != null)
                    {
                        rrd.ConverType = CTools.GetFieldDouble(dr["Modulus"]);       //子目资源的规格开窗系数
                        if (rrd.ConverType == 0)
                            rrd.ConverType = 1;
                    }
                    // ResouCode and 工料机ID both take the ResourceID. LoadMissingResources and the
                    // fgType recursion both key on ResouCode.
                    rrd.ResouCode = rrd.TaskNumber;        //把资源ID赋值给子目含量构成资源ID
                    rrd.工料机ID = rrd.ResouCode;

                    if (iTaskType == eqTableType.TaskTable)
                    {
                        // Rtype, Kind and Supplement are selected only from ration2. Reading them
                        // on a ResPBFX row would fail for a missing column.
                        rrd.fgType = CTools.GetFieldInt(dr["Rtype"]);
                        rrd.Kind = CTools.GetFieldString(dr["Kind"]);
                        rrd.Supplement = CTools.GetFileBoolean(dr["Supplement"]);
                    }
                    list.Add(rrd);
                    if (cOwnTask != null)
                    {
                        // Outside repair mode the ID is cleared before AddReTask, and because the
                        // list holds the same object, the returned entry loses its ID too. In
                        // repair mode the table ID is kept.
                        if (!IsRepair) rrd.sID = "";//导入时重新生成ID
                        cOwnTask.AddReTask(rrd, rParent, true);
                    }
                }
                // All resources in this level are fetched in one batch before recursing, so each
                // nested call fetches only its own rows.
                LoadMissingResources(list);
                foreach (cReTask rtd in list)//器材处理
                {
                    // Rows of fgType 20, 21 or 22 are expanded by querying the same table with
                    // their ResouCode as RationID, with rtd as the new parent. For a cTask
                    // argument the nested rows join the same task. For a cRecord each call copies
                    // into its own new cTask.
                    if (rtd.fgType == 20 || rtd.fgType == 21 || rtd.fgType == 22)
                    {
                        rtd.SubReTask = GetTaskRechild(rtd.ResouCode, rtd, aRecord);
                    }
                }

                return list;


            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed, and null is returned. The finally block still
                // runs afterwards.
                MessageBox.Show("读入子目（或配合比）资源数据时发生错误！\n" + ex.Message,
                           "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            finally {
                // MDB connections stay open across calls. Any other connection type is closed
                // after each read, including after each recursive call.
                if (string.Compare(ConnType, "MDB", true) != 0)
                {
                    DoCloseDbConnection();
                }
            }
        }
       /// <summary>
       /// 获取工料机信息
       /// </summary>
       /// <param name="reTasks"></param>
       private void LoadMissingResources(List<cReTask> reTasks)
        {
            try
            {
                if ( m_DBFloor == null) return ;
                if (reTasks == null) return ;
                StringBuilder sbResourceId = new StringBuilder();//<<未加载资源ID
                // A resource counts as loaded only if m_DBFloor returns it with a non-empty 工料机名称.
                // A found resource has IsDelete cleared even when it is collected again for
                // reloading.
                foreach (cReTask reTask in reTasks)//获取到未加载到的工料机
                {
                    cResource cRt = m_DBFloor.GetResource(reTask.ResouCode.Trim());
                    if (cRt != null)
                    {
                        if (cRt.IsDelete) cRt.IsDelete = false;
                        if (!string.IsNullOrEmpty(cRt.工料机名称))
                            continue;
                    }
                    // IDs are comma-joined without quotes, e.g. "R1,R2". The lookup trims the
                    // code, but the untrimmed code is appended.
                    if (sbResourceId.Length > 0) sbResourceId.Append(",");
                    sbResourceId.Append(reTask.ResouCode);
                }
                if (sbResourceId.Length == 0) return;
                // The resource database is created only when absent. If it is still null the read
                // is skipped, but prices are still requested.
                if (m_DBFloor.PathResourceDB == null) m_DBFloor.GetPathResuceDB("");
                if (m_DBFloor.PathResourceDB != null)
                {
                    // Points the resource database at this object's m_DBFloor before reading the
                    // batched IDs.
                    m_DBFloor.PathResourceDB.m_DBFloor = m_DBFloor;
                    m_DBFloor.PathResourceDB.ReadResInfoFromDB(sbResourceId.ToString(),null,false);
                }
                // Price loading uses the same ID list and runs only when IsRepair is false.
                if(!IsRepair)//改造不处理
                   GetReListInfoPrice(sbResourceId.ToString());//加载未确定的材料单价
            }
            catch (Exception ex)
            {
                // Rethrown to the caller, whose catch (for example GetTaskRechild's) shows the
                // message.
                throw ex;
            }
        }
        /// <summary>
        /// 材料按替换规则自动替换
        /// </summary>
        /// <param name="nTask"></param>
        /// <param name="sNewPHB"></param>
        /// <returns></returns>
        public bool AutoReplaceRaskHNT(cTask nTask, string sNewPHB)
        {
            // Only resources flagged IsConcrete or IsMarti are considered. Returns true when at
            // least one resource code was replaced, and in that case GetReplaceValue runs once at
            // the end.
            try
            {
                if (nTask == null) return false;
                if (nTask.resources == null) return false;
                if (m_DBFloor == null) return false;
                if (m_DBFloor.PathResourceDB == null) return false;

                string ABCPH = "";
                string sNewResouID;
                string sPHB, s;
                string PhS = ""; int ss; string PH = "";
                bool IsSame = false;
                foreach (cReTask reTask in nTask.resources)
                {
                    // A missing ResouDesc is resolved through RenewResouce. Resources that still
                    // have none are skipped.
                    if (reTask.ResouDesc == null)
                    {
                        reTask.ResouDesc = m_DBFloor.RenewResouce(reTask.ResouCode, false);

                    }

                    if (reTask.ResouDesc == null) continue;
                    if (reTask.ResouDesc.IsConcrete || reTask.ResouDesc.IsMarti)
                    {

                        sPHB = "";
                        if (string.IsNullOrEmpty(reTask.ResouDesc.RStandard1))
                        {
                            // The grade from GetPHBInfo is cached in RStandard1, so later calls
                            // skip the query.
                            reTask.ResouDesc.RStandard1 = GetPHBInfo(reTask.ResouDesc);
                        }
                        ABCPH = reTask.ResouDesc.RStandard1;
                        if (!string.IsNullOrEmpty(ABCPH))
                        {
                            // With sNewPHB empty, the target grade comes from two floor settings.
                            // Otherwise sNewPHB is overlaid character by character on the current
                            // grade.
                            if (string.IsNullOrEmpty(sNewPHB))
                            {
                                sPHB = ABCPH;
                                // When the 混凝土强度等级 setting is positive, the first character is
                                // replaced by the lowercased string CTools.GetStringASC returns
                                // for setting + 64.
                                ss = m_DBFloor.UserConfigte(FloorVariable.混凝土强度等级);
                                if (ss > 0)
                                {
                                    s = CTools.GetStringASC(ss + 64).ToLower();
                                    sPHB = s + ABCPH.Substring(1);
                                }
                                // When the second setting is positive, a grade longer than 4
                                // characters gets its third character replaced: "abcde" becomes
                                // "ab"+s+"de". A shorter grade keeps its first three characters
                                // plus s: "abcd" becomes "abc"+s. A grade under 3 characters makes
                                // Substring throw, and the catch reports it.
                                int ss1 = m_DBFloor.UserConfigte(FloorVariable.预拌混凝土及砂浆强度等级);
                                if (ss1 > 0)
                                {
                                    s = CTools.GetStringASC(ss1 + 64).ToLower();
                                    if (sPHB.Length > 4)
                                        sPHB = @"" + sPHB.Substring(0, 2) + s + sPHB.Substring(3);
                                    else
                                        sPHB = @"" + sPHB.Substring(0, 3) + s;
                                }

                            }
                            else
                            {
                                PhS = "";
                                PH = ABCPH;
                                string stnew;
                                // A "0" in sNewPHB keeps the original character, and any other
                                // character replaces the one at the same index. The prefix comes
                                // from PH, so earlier replacements survive. Example: ABCPH "abcd"
                                // with sNewPHB "0X0Y" gives "aXcd", then "aXcY", lowercased to
                                // "axcy". Positions past ABCPH's length end the loop.
                                for (int i = 0; i < sNewPHB.Length; i++)
                                {
                                    PhS = sNewPHB.Substring(i, 1);
                                    if (PhS == "0") continue;
                                    if (i >= ABCPH.Length)
                                        break;
                                    if (i == 0)
                                        PH = PhS + ABCPH.Substring(i + 1);
                                    else
                                    {
                                        stnew = PH.Substring(0, i);
                                        PH = stnew + PhS + ABCPH.Substring(i + 1);

                                    }
                                }
                                sPHB = PH.ToLower();
                            }
                            // The comparison ignores case, so a grade that differs only in case
                            // keeps the resource. The code is replaced only when
                            // FindResourceByGrade returns a non-empty ID.
                            if (string.Compare(sPHB, ABCPH, true) != 0)
                            {
                                sNewResouID = FindResourceByGrade( sPHB);
                                if (!string.IsNullOrEmpty(sNewResouID))
                                {
                                    reTask.ResouCode = sNewResouID;
                                    IsSame = true;
                                }
                            }
                            // Runs for every graded concrete or mortar resource, changed or not,
                            // using the current and possibly new code.
                            ApplyAutoAdjust(nTask, reTask.ResouCode);//转换自动配调规则
                        }
                    }
                }

                if (IsSame)
                {
                    m_DBFloor.GetReplaceValue(nTask, "");
                }
                return IsSame;
            }
            catch (Exception ex)
            {
                // Codes replaced before an error stay replaced, and GetReplaceValue is not called
                // in that case.
                MessageBox.Show("混凝土自动换算出现错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// 混凝土自动换算规则
        /// </summary>
        /// <param name="sGrade"></param>
        /// <returns></returns>
        private string FindResourceByGrade(string sGrade)
        {
            // Returns the ID of the resource whose RStandard1 equals sGrade. Failing that, it
            // returns the closest grade sharing the first three characters, and "" when neither
            // exists.
            try
            {
                if (m_DBFloor == null) return "";
                if (m_DBFloor.m_Resources == null) return "";
                if (string.IsNullOrEmpty(sGrade)) return "";
                cResource cRu = null;
                foreach (cResource cRe in m_DBFloor.m_Resources.Values)
                {
                    if (string.Compare(cRe.RStandard1, sGrade, true) == 0)
                    {
                        cRu = cRe;
                        break;
                    }
                }

                string sResult = "";
                string sNearID;
                cDataTable DBRes = null;
                // Queries go to PathResourceDB, or to this object when it is the resource database
                // itself.
                if (m_DBFloor.PathResourceDB == this)
                    DBRes = this;
                else
                    DBRes = m_DBFloor.PathResourceDB;
                if (DBRes == null)
                    return "";
                // Grades of two characters or fewer return "" without querying, because the LIKE
                // prefix needs three characters.
                if (sGrade.Length > 2)
                {
                    DataSet dataSet = DBRes.GetSQLDataSet("select ID,RStandard1 from " + sWebpRefix + "resource where RStandard1 like '" + sGrade.Substring(0, 3).Replace("'", "''") + "%' order by ID", false, false);
                    if (dataSet == null) return "";
                    string sID = "";
                    string id = "";
                    sNearID = "";
                    int iSame = 0;
                    int iMaxSame = 0;
                    // Rows arrive ordered by ID. An exact case-insensitive match ends the scan at
                    // once.
                    foreach (DataRow dr in dataSet.Tables[0].Rows)
                    {
                        id = CTools.GetFieldString(dr["ID"]);
                        sID = CTools.GetFieldString(dr["RStandard1"]);
                        if (string.IsNullOrEmpty(id)) continue;
                        if (string.Compare(sID, sGrade, true) == 0)
                        {
                            sResult = id;
                            break;
                        }
                        // Scoring counts same-position matches, e.g. "abcd" against "abxd" scores
                        // 3. Because the test is strictly greater, ties keep the row with the
                        // lower ID.
                        iSame = 0;
                        for (int i = 0; i < sGrade.Length; i++)
                        {
                            if (sID.Length > i && string.Compare(sGrade.Substring(i, 1), sID.Substring(i, 1), true) == 0)
                                iSame++;
                        }
                        if (iSame > iMaxSame)
                        {
                            iMaxSame = iSame;
                            sNearID = id;
                        }
                    }
                    if (string.IsNullOrEmpty(sResult) && !string.IsNullOrEmpty(sNearID))
                        sResult = sNearID;
                    if (string.IsNullOrEmpty(sResult)) return "";

                    // If the chosen resource is not in m_DBFloor, its details are read from the
                    // resource database.
                    cRu = m_DBFloor.GetResource(sResult);
                    if (cRu == null)
                    {
                        DBRes.ReadResInfoFromDB(sResult, null, false);
                    }
                }
                return sResult;
            }
            catch (Exception ex)
            {
                // Rethrown; AutoReplaceRaskHNT's catch shows it.
                throw ex;
            }
            finally
            {
                // This closes this object's connection, while the queries above may have used
                // DBRes, which can be a different object.
                if (string.Compare(ConnType, "MDB", true) != 0)
                {
                    DoCloseDbConnection();
                }
            }
        }
        /// <summary>
        /// 标号
        /// </summary>
        /// <param name="nResu"></param>
        /// <returns></returns>
        public string GetPHBInfo(cResource nResu)
        {
            // Uses nResu.钢材系数 as a resource ID and returns that row's RStandard1. Returns "" when
            // 钢材系数 is empty or no row is found.
            try
            {
                if (m_DBFloor == null) return "";
                if (nResu == null) return "";
                if (string.IsNullOrEmpty(nResu.钢材系数)) return "";

                cDataTable DBRes = null;
                if (m_DBFloor.PathResourceDB == this)
                    DBRes = this;
                else
                    DBRes = m_DBFloor.PathResourceDB;
                object obj = DBRes.GetExecuteObj("select RStandard1 from " + sWebpRefix + "resource where ID = '" + nResu.钢材系数.Replace("'", "''") + "'", false);
                if (obj == null) return "";
                return obj.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 取资源的自动调整规则
        /// </summary>
        /// <param name="sResourceID"></param>
        /// <returns></returns>
        private string GetResourceAutoAdjust(string sResourceID)
        {
            // Returns the AutoAdjust column of the resource row. Any error yields "", so
            // ApplyAutoAdjust simply does nothing.
            try
            {
                if (m_DBFloor == null) return "";
                if (string.IsNullOrEmpty(sResourceID)) return "";
                cDataTable DBRes = null;
                if (m_DBFloor.PathResourceDB == this)
                    DBRes = this;
                else
                    DBRes = m_DBFloor.PathResourceDB;
                if (DBRes == null) return "";
                object obj = DBRes.GetExecuteObj("select AutoAdjust from " + sWebpRefix + "resource where ID = '" + sResourceID.Replace("'", "''") + "'", false);
                if (obj == null) return "";
                return obj.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }
       /// <summary>
        /// 自动调整查找函数
       /// </summary>
       /// <param name="nTask"></param>
       /// <param name="sResourceID"></param>
        private void ApplyAutoAdjust(cTask nTask, string sResourceID)
        {
            // Does nothing unless both the task's VAuto and the resource's AutoAdjust are
            // non-empty. Any exception is silently ignored.
            try
            {
                if (string.IsNullOrEmpty(sResourceID)) return;
                if (nTask == null) return;
                if (string.IsNullOrEmpty(nTask.VAuto)) return;
                string[] arrayString;
                CalculateTaskAutoAdjust calcAdjust;
                cAutoAdjust autoAdjust;
                arrayString = nTask.VAuto.Split(new char[]{ ';', ',', '\r', '\n' });
                string sVAuto = GetResourceAutoAdjust(sResourceID);
                if (string.IsNullOrEmpty(sVAuto)) return;
                // An entry is used only when it equals the whole sVAuto string. That happens only
                // when sVAuto contains no ';'; with "A;B", neither "A" nor "B" matches.
                arrayString = sVAuto.Split(new char[] { ';' });
                calcAdjust = new CalculateTaskAutoAdjust();
                calcAdjust.NowFloor = NowProject.GetActiveFloor();
                calcAdjust.m_Task = nTask;
                calcAdjust.bContinuity = false;
                for (int i = 0; i < arrayString.Length; i++)
                {
                    if (string.IsNullOrEmpty(arrayString[i])) continue;

                    if (arrayString[i] == sVAuto)
                    {
                        autoAdjust = m_DBFloor.CurrentDB.GetAutoAdjust(sVAuto);
                        if (autoAdjust != null)
                        {
                            // The rule gets an input of 1 and is allowed to calculate before it is
                            // queued.
                            autoAdjust.InputValue = 1;
                            autoAdjust.mAllowCalculate = true;
                            if (calcAdjust.mAdjusts == null)
                                calcAdjust.mAdjusts = new List<cAutoAdjust>();
                            calcAdjust.mAdjusts.Add(autoAdjust);
                        }
                    }
                }

                if (calcAdjust.mAdjusts == null) return;
                // On success the task's VAuto is overwritten with the computed value, and
                // GetReplaceValue applies it to the task.
                if (calcAdjust.RunAutoAdjust())
                {
                    nTask.VAuto = calcAdjust.sAdjustValue;
                    m_DBFloor.GetReplaceValue(nTask, calcAdjust.sAdjustValue);
                }
            }
            catch
            {

            }
        }
        /// <summary> 写入改造子目资源数据
        /// </summary>
        /// <returns></returns>
        public bool SaveTaskRechild(List<cRecord> mRTRecords)
        {
            // Only records flagged IsDelete or BoqPreDeleted are written. Their existing rows are
            // flagged for deletion, live resources are re-upserted with the flag cleared, and
            // after the update every row still flagged is deleted. This replaces each record's
            // rows as a whole.
            try
            {
                if (mRTRecords == null) return false;
                if (mRTRecords.Count == 0) return false;
                // Falls back to GetDBType when oTabType is 不限类型. Any type other than material or
                // task returns true without writing.
                eqTableType iTabType = oTabType;
                if (iTabType == eqTableType.不限类型)
                {
                    iTabType = GetDBType();
                }

                int iMaxid = 0;
                string sCat="";
                switch (iTabType)
                {
                    case eqTableType.MaterialTable:
                        sCat = sWebpRefix + "ResPBFX";
                        break;
                    case eqTableType.TaskTable:
                        sCat = sWebpRefix + "ration2";
                        break;
                    default:
                        return true;
                }
                #region 查出原有ID最大值
                iMaxid = 0;
                // New row IDs continue from the table maximum, e.g. max 120 gives 121, 122, and so
                // on.
                object oObj = GetExecuteObj("select max(id) from  " + sCat, false);
                    if (oObj != null)
                    {
                        iMaxid = Convert.ToInt32(oObj);
                    }

                #endregion

                #region 查询出记录集

                DataSet dataSet = null;
                    string Sqlt = "select * from " + sCat;
                    // Loads the whole table for editing. The flag is false only for WEB
                    // connections.
                    dataSet = GetWriteDataSet(Sqlt, ConnType == "WEB" ? false : true);
                    if (dataSet == null) return false;
                #endregion

                DataRow dr = null;
                // The ID column is made the key so Rows.Find can locate existing rows.
                dataSet.Tables[0].PrimaryKey = new DataColumn[1] { dataSet.Tables[0].Columns["ID"] };
                foreach (cRecord item in mRTRecords)
                {
                    if (item.IsDelete || item.BoqPreDeleted)
                    {
                        // Matches rows whose RationID equals item.sID as a string. Field<string>
                        // needs RationID to be a string column.
                        IEnumerable<DataRow> dataRows = from dw in dataSet.Tables[0].AsEnumerable()
                                                        where dw.Field<string>("RationID") == item.sID
                                                        select dw;
                        foreach (DataRow drp in dataRows)
                        {
                            drp["IsDelete"] = true;
                        }

                        // The flag is reset once handled, so a later save skips this record unless
                        // it is flagged again.
                        item.BoqPreDeleted = false;
                        // A record with IsDelete keeps all its rows flagged, so they are purged.
                        // Only records that are just BoqPreDeleted rewrite their resources.
                        if (!item.IsDelete  && item.resources != null && item.resources.Count != 0)
                        {
                            foreach (cReTask RT in item.resources)
                            {
                                if (RT.IsDelete)
                                {
                                    dr = string.IsNullOrEmpty(RT.ID) ? null : dataSet.Tables[0].Rows.Find(RT.ID);
                                    if (dr != null)
                                        dataSet.Tables[0].Rows.Remove(dr);
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(RT.ID))
                                        dr = null;
                                    else
                                        dr = dataSet.Tables[0].Rows.Find(RT.ID);
                                    // A resource with no ID, or an ID not in the table, gets a new
                                    // row, and RT.sID receives the new number.
                                    if (dr == null)
                                    {
                                        dr = dataSet.Tables[0].NewRow();
                                        iMaxid++;
                                        dr["ID"] = iMaxid;
                                        RT.sID = iMaxid.ToString();
                                        dataSet.Tables[0].Rows.Add(dr);
                                    }
                                    
                                    // RationID is rewritten on every save, so the row follows
                                    // item.sID.
                                    dr["RationID"] = item.sID;//别的程序会修改
                                    dr["ResourceID"] = RT.TaskNumber;
                                    // Task-table amounts are encrypted with modes 2 and 3, matching how
                                    // GetTaskRechild reads them.
                                    if (iTabType == eqTableType.TaskTable && (m_DataEncrypt == 2 || m_DataEncrypt == 3))
                                    {
                                        dr["Amount"] = cEncryption.GetEncryptValue(RT.创建时间, OpenKeyCode);
                                    }
                                    else
                                    {
                                        dr["Amount"] = RT.创建时间;
                                    }
                                    if (dataSet.Tables[0].Columns["IsDelete"] != null)
                                        dr["IsDelete"] = false;
                                    if (iTabType == eqTableType.TaskTable)
                                    {
                                        dr["Rtype"] = RT.fgType;
                                        dr["Kind"] = RT.Kind;
                                    }

                                }
                            }
                        }
                    }
                }

                #region 保存记录
                        // All changes go out in one UpdateDataSetChange call. The dataset is
                        // cleared whether or not that call succeeds.
                        bool Iss = UpdateDataSetChange(dataSet, Sqlt, true);
                        dataSet.Clear();
                        if (Iss == false)
                        {
                            MessageBox.Show("写入子目资源数据时发生错误！",
                                  "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }
                        else
                        {
                            // Flagged rows are purged only after a successful update. Non-WEB
                            // connections use the "Delete * from" form, WEB connections the
                            // "Delete table where" form.
                            if (ConnType != "WEB")
                                DoNonQuery("Delete * from " + sCat + " where IsDelete = true", null, false);
                            else
                                DoNonQuery("Delete " + sCat + " where IsDelete = true", null, false);
                            return true;
                        }
                #endregion


            }
            catch (Exception ex)
            {
                MessageBox.Show("写入子目资源数据时发生错误！\n" + ex.Message,
                     "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (string.Compare(ConnType, "MDB", true) != 0)
                {
                   DoCloseDbConnection();
                }
            }
        }
        /// <summary>
        /// 获取指定节点
        /// </summary>
        /// <param name="sReID">子目ID</param>
        /// <param name="iParent">所属分支</param>
        /// <returns></returns>
        public cRecord GetAppointRecord(string sReID,int iParent)
        {           
            // Finds a record by exact, case-sensitive ID within its branch. The catalog is read
            // first if the table's branch is missing. An iParent of 0 means the branch is found
            // through GetTaskBranchID. Branch records are created on first use and cached on
            // branch.Records. Any exception returns null.
            try
            {
                if (string.IsNullOrEmpty(sReID)) return null;
                if (!HabeTableBranch(vTabType))
                {
                    ReadCalalog();
                }
                if (ChildBranchs == null) return null;
                cRecord resultrecord = null;
                if (iParent == 0)
                    iParent = GetTaskBranchID(sReID, false);
                if (iParent <= 0) return null;
                cBranch branch = GetAppointBranch(iParent);
                if (branch != null)
                {
                    if (branch.Records == null)
                    {
                        branch.Records = CreateRecords(branch, "", false);
                    }
                    if (branch.Records != null)
                    {
                        resultrecord = branch.Records.Find(p => { return string.Compare(p.sID, sReID) == 0; });
                        if (resultrecord != null) return resultrecord;
                    }
                }

                return resultrecord;
            }
            catch
            {
                return null;
            }
        }
        #region 清单库管理

        /// <summary>
        /// Reads the BillItem row with id 'State' and stores its Btype in wFloor.m_BillFact,
        /// raising any value below 9 to 9. MconnString falls back to verypath when empty. An empty
        /// result makes Rows[0] throw, and the catch reports it.
        /// </summary>
        public bool GetBOQDBInfo(cValidFloor wFloor)
        {
            try
            {
                if (string.IsNullOrEmpty(MconnString))
                    MconnString = verypath;
                DataSet dataSet = GetSQLDataSet("select * from " + sWebpRefix + "BillItem where id = 'State'", false, false);
                if (dataSet == null)
                {
                    return false;
                }
                wFloor.m_BillFact = CTools.GetFieldInt(dataSet.Tables[0].Rows[0]["Btype"]);
                if (wFloor.m_BillFact < 9)
                {
                    wFloor.m_BillFact = 9;
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("打开清单库《" + VeryPath + "》错误！\n" + ex.Message,
                     "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            finally
            {
                if (string.Compare(ConnType, "MDB", true) != 0)
                {
                    DoCloseDbConnection();
                }
            }
        }
        /// <summary>
        /// Fills eDept from the BillItem row joined to its BillCatalog parent and returns false
        /// when nothing matches. Codes longer than m_BillFact are shortened first. When m_BillFact
        /// is 9 or more, GetBillFactID does this; otherwise the code is cut to m_BillFact
        /// characters, e.g. 6 turns "0101010010" into "010101".
        /// </summary>
        public bool BillToDept(string sBOQID, cDept eDept)
        {
            try
            {
                if (string.IsNullOrEmpty(sBOQID)) return false;
                if (m_DBFloor == null) return false;
                string sid = sBOQID;
                if (sBOQID.Length > m_DBFloor.m_BillFact)
                {
                    if (m_DBFloor.m_BillFact >= 9)
                        sid = m_DBFloor.GetBillFactID(sBOQID, false);
                    else
                        sid = sBOQID.Substring(0, m_DBFloor.m_BillFact);
                }

                bool IsMdb = string.Compare(ConnType, "MDB", true) == 0;
                string Sql_str = "select b.Name,b.Unit,b.Btype,b.Parent,b.qFareType,b.StateID,b.Expressions,c.Bspecialty from " +
                sWebpRefix + "BillItem b  INNER JOIN " + sWebpRefix + "BillCatalog c ON b.Parent = c.ID  where b.id = '" + (sid ?? "").Replace("'", "''") + "'";
                DataSet DataSet_str = GetSQLDataSet(Sql_str, IsMdb, false);
                if (DataSet_str == null || DataSet_str.Tables[0].Rows.Count == 0) return false;
                DataRow datarow = DataSet_str.Tables[0].Rows[0];
                if (datarow == null) return false;
                if (eDept == null) eDept = new cDept();
                eDept.Code = sid;
                eDept.Name = CTools.GetFieldString(datarow["Name"]);
                // Names are decrypted under modes 1 and 3, while amounts in GetTaskRechild use
                // modes 2 and 3.
                if (m_DataEncrypt == 1 || m_DataEncrypt == 3)
                {
                    eDept.Name = cEncryption.Decrypt(eDept.Name, OpenKeyCode);
                }
                eDept.Rtype = CTools.GetFieldInt(datarow["qFareType"]);
                eDept.StateID = CTools.GetFieldString(datarow["StateID"]);
                eDept.Parent = CTools.GetFieldInt(datarow["Parent"]);
                eDept.Specialty = CTools.GetFieldString(datarow["Bspecialty"]);
                int itype = CTools.GetFieldInt(datarow["Btype"]);
                // A Btype below 10 is scaled by ten, e.g. 3 becomes 30. Values of 10 or more are
                // kept.
                if (itype < 10) itype *= 10;
                eDept.Type = itype;
                eDept.unit = CTools.GetFieldString(datarow["Unit"]);
                if (NowProject != null)
                {
                    // Decimal places come from the unit, and only when a project is open.
                    eDept.Digital = NowProject.GetDigitalNumber(eDept.unit);
                }
                string sExper = CTools.GetFieldString(datarow["Expressions"]);
                if (!string.IsNullOrEmpty(sExper))
                {
                    // Expressions are parsed against the specialty from the floor's 清单专业 setting.
                    string sST = m_DBFloor.GetFareSpecialty(m_DBFloor.UserConfigte(FloorVariable.清单专业));
                    eDept.DeptRule = GetBillExpress("", sExper, sST, "");
                }

                if (eDept.EnabledCalBill)
                {
                    if (string.IsNullOrEmpty(eDept.ByUnit))
                        eDept.ByUnit = "项";
                    // When no DeptRule was built, the first ';' part becomes ByUnit unless it has
                    // ':' after its first character, and the second part becomes UnitNumber.
                    // Example: "m3;0.5" gives ByUnit "m3" and UnitNumber from GetNumber("0.5").
                    // Later parts are ignored.
                    if (eDept.DeptRule == null && !string.IsNullOrEmpty(sExper))
                    {
                        //计算消耗量=工程量*消耗量系数
                        string[] array = sExper.Split(new char[] { ';' });
                        for (int i = 0; i < array.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    if (array[0].IndexOf(":") > 0) continue;
                                    eDept.ByUnit = array[0];
                                    break;
                                case 1:
                                    eDept.UnitNumber = CTools.GetNumber(array[1]);
                                    break;
                            }
                        }
                        // BillTo is 1 only when the dept already has children.
                        eDept.BillTo = eDept.Child == null ? 0 : 1;
                        eDept.BillType = (int)eBillType.Concept;
                    }
                }
                eDept.Conversion = 1;//很关键
                return true;
            }
            catch (Exception ex)
            {
                // Rethrown to the caller. The finally block still closes non-MDB connections.
                throw ex;
            }
            finally
            {
                if (string.Compare(ConnType, "MDB", true) != 0)
                {
                    DoCloseDbConnection();
                }
            }
        }
        #endregion
    }
}
