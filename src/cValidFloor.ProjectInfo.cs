/*
 * Extends a budget floor object with lookups over its project data. It reads and rewrites
 * KEY=VALUE lines kept in the pjPropertys text, and searches the user fare list in
 * g_DataPath.gUserFare. It answers tree questions about the depts and tasks held in the fDepts and
 * fTasks dictionaries, and keeps a PartID-keyed dictionary of cJkProces objects. ReadCompleteDB
 * loads the floor through cDBCost. ReorganizeData then sets the ParentDept, ChildDepts and
 * ChildTasks links that IncludeChild and GetRenewalTasks read, along with levels, digits and
 * precision. Many methods catch every exception and return null, false, zero or an empty string,
 * while ReadCompleteDB and ReorganizeData rethrow.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using cJKBasicDB;
using cJKTools;
using System.Windows.Forms;

namespace evroLio
{
    /// <summary>
    /// cJkFloor 合法的预算数据组织
    /// </summary>
    public partial class cValidFloor : cJkBasicObject.cBasicFloor
    {
        /// <summary>
        /// 读取特定的费用标准值
        /// </summary>
        /// <returns></returns>
        public double GetCollectFareFromDepts()                      
        {
            // Without a dept dictionary, the fare comes from the project info text: key GCZJ
            // first, then ZZJ, then "0". With depts loaded, gCalculateDept recomputes and
            // CollectTotalFare is returned. For example, text "GCZJ=3866318.28\nZZJ=5" yields
            // 3866318.28.
            try
            {
                if (fDepts == null)
                {
                    //为了兼容老版本
                    string rStr = GetPjInfoValue("GCZJ", false);
                    if (string.IsNullOrEmpty(rStr))
                    {
                        rStr = GetPjInfoValue("ZZJ", false);
                    }
                    if(string.IsNullOrEmpty(rStr))
                    {
                        rStr = "0";
                    }
                    return Convert.ToDouble(rStr);
                }
                else
                {
                    if (gCalculateDept != null)
                    {
                        // The recompute has to run before CollectTotalFare is read. When there is
                        // no gCalculateDept, whatever total was last stored is returned unchanged.
                        gCalculateDept.CalcultateCollectFare("");
                    }
                    return CollectTotalFare;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 获取所有的税费的名称array类型，以分隔符分开
        /// </summary>
        /// <param name="uType"></param>
        /// <returns></returns>
        public string CreateUserTFareLis(int uType)
        {
            // Returns null when the data path or fare list is missing or empty. Returns "" when an
            // exception occurs or when no entry has uTabID equal to uType.
            try
            {
                if (g_DataPath == null)
                {
                    return null;
                }
                if (g_DataPath.gUserFare == null)
                {
                    return null;
                }
                if (g_DataPath.gUserFare.Count < 1)
                {
                    return null;
                }
                StringBuilder sb = new StringBuilder();
                // uCode is sorted as text, so code "10" comes before "9". Entries with codes "02"
                // (name B) and "01" (name A) in the requested table produce "A|B".
                var mg = g_DataPath.gUserFare.Where(m => m.uTabID == uType).OrderBy(m => m.uCode);
                foreach (var mk in mg)
                {
                    // The separator is written only between names, so the result never starts or
                    // ends with "|".
                    if (sb.Length > 0)
                    {
                        sb.Append("|");
                    }
                    sb.Append(mk.uName);
                }
                return sb.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 读取参数,根据参数类型code,name
        /// </summary>
        /// <param name="uType"></param>
        /// <param name="FindKey"></param>
        /// <param name="FindValue"></param>
        /// <returns></returns>
        public cJkBasicObject.cUserFare FindTaxVariableInfo(int uType, string FindKey, string FindValue)
        {

            // Runs the same search as FindUserVariableInfo. It then overrides KsModulus from the
            // calculation dept's per-fare ratios. The returned object is the element stored in
            // gUserFare, so the new KsModulus stays on it for every later lookup.
            cJkBasicObject.cUserFare nUserFare = null;
            nUserFare = FindUserVariableInfo(uType, FindKey, FindValue);
            if (gCalculateDept != null)
            {
                if (gCalculateDept.fUserFarePara != null && nUserFare != null)
                {
                    // The ratio dictionary is keyed by the FindValue passed in here, underscore
                    // suffix included. The search itself trims that suffix inside
                    // FindUserVariableInfo, which changes only its own copy of the parameter.
                    if (gCalculateDept.fUserFarePara.ContainsKey(FindValue))
                    {
                        nUserFare.KsModulus = gCalculateDept.fUserFarePara[FindValue].fRatio;
                    }
                }
            }

            return nUserFare;
        }
        /// <summary>
        /// 读取参数,根据参数类型code,name
        /// </summary>
        /// <param name="uType"></param>
        /// <param name="FindKey"></param>
        /// <param name="FindValue"></param>
        /// <returns></returns>
        public cJkBasicObject.cUserFare FindUserVariableInfo(int uType, string FindKey, string FindValue)
        {
            // When gUserFare has not been loaded yet, it is read once through cEngineDB; the
            // second null check covers a load that leaves it unset. The search is a linear scan
            // that returns the first entry that matches both the field chosen by FindKey and the
            // table given by uType. uType -1 accepts any table. A null FindKey or FindValue
            // throws, and the catch turns that into null.
            try
            {
                if (g_DataPath == null)
                {
                    return null;
                }
                if (g_DataPath.gUserFare == null)
                {
                    // The loader is given this floor and its project before ReadUserFareType runs,
                    // so the fare list it fills is the one reached through g_DataPath.
                    cEngineDB cEngineDB1 = new cEngineDB();
                    cEngineDB1.NowFloor = this;
                    cEngineDB1.NowProject = this.NowProject;
                    cEngineDB1.ReadUserFareType("");
                }
                if (g_DataPath.gUserFare == null)
                {
                    return null;
                }
                else if (g_DataPath.gUserFare.Count == 0)
                {
                    return null;
                }
                else
                {
                    // Only the text before the first underscore is matched, and only when the
                    // underscore is not the first character. "AQ_2" searches for "AQ", while "_AQ"
                    // stays "_AQ".
                    int iIndex = FindValue.IndexOf('_');
                    if (iIndex > 0)
                    {
                        FindValue = FindValue.Substring(0, iIndex);
                    }
                    bool IsFound = false;
                    foreach (cJkBasicObject.cUserFare nuserFare in g_DataPath.gUserFare)
                    {
                        // CODE and NAME compare ignoring case. STYPE compares the text form of
                        // uStype exactly. Any other FindKey never matches, so the method returns
                        // null.
                        switch (FindKey.ToUpper())
                        {
                            case "CODE": IsFound = string.Compare(nuserFare.uCode, FindValue, true) == 0; break;
                            case "NAME": IsFound = string.Compare(nuserFare.uName, FindValue, true) == 0; break;
                            case "STYPE": IsFound = nuserFare.uStype.ToString() == FindValue; break;
                            default: IsFound = false; break;
                        }
                        if (IsFound)
                        {
                            // A match in the wrong table does not end the loop, so a later entry
                            // with the same code in the requested table can still be returned.
                            if (uType == -1) //没有限制防费系数类型
                            {
                                return nuserFare;
                            }
                            else if (nuserFare.uTabID == uType)
                            {
                                return nuserFare;
                            }

                        }
                    }
                    return null;

                }

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 获取所有需要更新的
        /// 原则上讲应该是在GetDeptFromeDept里面来读取，但是列表是固定格式的
        /// </summary>
        public List<cJkBasicObject.cTask> GetRenewalTasks(cJkBasicObject.cDept RenDept)
        {
            // Returns null when the task or dept dictionary is missing, when RenDept is null, or
            // on any exception.
            List<cJkBasicObject.cDept> tDepts = null;
            try
            {
                if (fTasks == null)
                {
                    return null;
                }
                if (fDepts == null)
                {
                    return null;
                }
                if (RenDept == null)
                {
                    return null;
                }

                // Depts of kind 100 and above hand back their own ChildTasks list, which
                // ReorganizeData fills. That list may be null.
                if (RenDept.GetDeptKind(0, false) >= 100)
                {
                    return RenDept.ChildTasks;
                }
                else
                {
                    //根据工序构造工料机
                    tDepts = GetTemDepts(RenDept);
                    if (tDepts == null)
                    {
                        return null;
                    }
                    if (tDepts.Count == 0)
                    {
                        return null;
                    }
                    // Keeps every task whose ParentID equals the PartID of a temporary dept that
                    // is a Material node with a nonzero ItemID. The join emits one row per
                    // matching pair, so a task is listed twice if two such depts share a PartID.
                    return (from g in fTasks.Values
                            join cdept in tDepts
                            on g.ParentID equals cdept.PartID
                            where (cdept.ItemID != 0) && (cdept.NodeType == cJkBasicObject.BudgetType.Material)

                            select g).ToList<cJkBasicObject.cTask>();

                }
            }
            catch
            {
                return null;
            }
            finally
            {
                tDepts = null;
            }
        }

        #region

        /// <summary>
        /// 判定是否包含子集
        /// </summary>
        /// <param name="sPartID"></param>
        /// <param name="sParent"></param>
        /// <returns></returns>
        public bool IncludeChild(string sPartID, string sParent)
        {
            // The "T" prefix test is case-sensitive. IDs starting with "T" are resolved as tasks
            // and all others as depts, and the resolved object goes to the overload below.
            if (string.IsNullOrEmpty(sPartID))
            {
                return false;
            }
            else if (sPartID.StartsWith("T"))
            {
                return IncludeChild(GetTask(sPartID), sParent);
            }
            else
            {
                return IncludeChild(GetDept(sPartID), sParent);
            }
        }
        /// <summary>
        /// 判定是否包含子集
        /// </summary>
        /// <param name="nBudget"></param>
        /// <param name="sParent"></param>
        /// <returns></returns>
        public bool IncludeChild(cJkBasicObject.cBudget nBudget, string sParent)
        {
            // True when sParent is the budget's direct parent. Otherwise the ParentDept chain is
            // walked upward, and the result is true at the first ancestor whose ParentID is
            // sParent or whose Code starts with the sParent dept's Code. The walk gives false at
            // the first deleted ancestor or when the chain ends. An sParent with no dept makes
            // nDept.Code throw, so the catch returns false.
            try
            {
                if (nBudget == null)
                {
                    return false;
                }
                if (string.IsNullOrEmpty(sParent))
                {
                    return false;
                }

                if (nBudget.ParentID == sParent)
                {
                    return true;
                }
                else
                {
                    string sCode = ""; //判定编码限定范围
                    cJkBasicObject.cDept tDept;
                    cJkBasicObject.cDept nDept = GetDept(sParent);
                    sCode = nDept.Code;
                    tDept = null;
                    // A unit directory starts the walk from its own dept record. Any other budget
                    // starts from its parent dept.
                    if (nBudget.IsUnitDirectory) //单位目录，它的子节点都是信息目录，需要特别对待
                    {
                        tDept = GetDept(nBudget.PartID);
                    }
                    else
                    {
                        tDept = nBudget.ParentDept;
                    }
                    while (tDept != null)
                    {
                        //已删除的节点
                        if (tDept.IsDeleted)
                        {
                            return false;
                        }
                        if (tDept.ParentID == sParent)
                        {
                            return true;
                        }
                        // The walk also treats code ranges as containment: with sParent coded
                        // "01", an ancestor coded "0103" counts as inside it even when the
                        // ParentID links differ.
                        if (tDept.Code.StartsWith(sCode)) //判定范围
                        {
                            return true;
                        }
                        tDept = tDept.ParentDept;
                    }
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 工程信息处理

        /// <summary>
        /// 读取工程信息中的数据读取:GCZJ=3866318.28|FJZJ=1444968.34|FLFZ=772795.2
        /// </summary>
        /// <param name="sKey">工程信息</param>
        /// <param name="AllowNull">是否允返回Null值</param>
        /// <returns></returns>
        public string GetPjInfoValue(string sKey, bool AllowNull)
        {
            // sKey may hold several keys separated by ';'. The first line in text order whose key
            // matches any of them, ignoring case, wins, and the text after '=' is returned
            // untrimmed. For "GCZJ=38\nZZJ=5" with sKey "zzj;gczj", the result is "38". Empty
            // pjPropertys or sKey returns "" whatever AllowNull says.
            string sReturn = null;

            try
            {
                if (string.IsNullOrEmpty(pjPropertys))
                {
                    return "";
                }
                if (string.IsNullOrEmpty(sKey))
                {
                    return "";
                }
                //处理回车换行替代符
                pjPropertys = this.pjPropertys.Replace("\r\n", "\n");
                pjPropertys = this.pjPropertys.Replace("\\r\\n", "\n");
                //获取每一条包含key的内容
                string sValue = "";
                char[] cSplits = { '\r', '\n', '\t' };
                string[] sItems = this.pjPropertys.Split(cSplits);
                string[] sCodes = sKey.Split(';');
                int i = 0, j = 0;
                int istart = 0;
                for (i = 0; i < sItems.Length; i++)
                {

                    // A line without '=' (istart is -1) is compared as a whole. If it matches,
                    // Substring(0) returns the whole line as the value. A line starting with '='
                    // also compares whole.
                    istart = sItems[i].IndexOf("=");
                    if (istart > 0)
                    {
                        // The key part is not trimmed, so "GCZJ =1" has key "GCZJ " and does not
                        // match "GCZJ".
                        sValue = sItems[i].Substring(0, istart).ToUpper();
                    }
                    else
                    {
                        sValue = sItems[i];
                    }
                    for (j = 0; j < sCodes.Length; j++)
                    {
                        //通过对比找值
                        if (string.Compare(sCodes[j], sValue, true) == 0)
                        {
                            sReturn = sItems[i].Substring(istart + 1);
                            return sReturn;
                        }
                    }
                }

                if (AllowNull)
                {
                    return null;
                }
                else
                {
                    return "";
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 写入工料机的特征值
        /// </summary>
        /// <param name="sKey"></param>
        /// <param name="sValue"></param>
        /// <param name="IsSave"></param>
        /// <returns></returns>
        public bool WritePjInfoValue(string sKey, string sValue, bool IsSave)
        {
            // The key is cleaned with CTools.GetCleanVarbale first. On a match, the line becomes
            // the stored key text plus "=" plus the new value, so existing key casing is kept, and
            // the lines are rejoined with "\r\n". A key that is absent is appended only when the
            // value is non-empty. The method returns false when nothing changes or on an
            // exception, and true otherwise.
            try
            {
                int i = 0;
                bool IsFound = false;
                if (!string.IsNullOrEmpty(sKey))
                {
                    //处理字符串
                    sKey = CTools.GetCleanVarbale(sKey, false);
                    if (!string.IsNullOrEmpty(this.pjPropertys))
                    {

                        //处理回车换行替代符
                        pjPropertys = this.pjPropertys.Replace("\r\n", "\n");
                        pjPropertys = this.pjPropertys.Replace("\\r\\n", "\n");

                        //获取每一条包含key的内容
                        string sItem;
                        string sOldValue;
                        char[] cSplits = { '\r', '\n', '\t' };
                        string[] sItems = this.pjPropertys.Split(cSplits);
                        int istart = 0;
                        sItem = "";
                        sOldValue = "";
                        for (i = 0; i < sItems.Length; i++)
                        {
                            istart = sItems[i].IndexOf('=');
                            if (istart > 0)
                            {
                                sItem = sItems[i].Substring(0, istart);
                            }
                            else
                            {
                                sItem = sItems[i];
                            }
                            if (string.Compare(sItem, sKey, true) == 0)
                            {
                                IsFound = true;
                                break;
                            }
                        }
                        if (IsFound)
                        {
                            // The old value is trimmed before comparing, so writing "5" over
                            // "GCZJ= 5 " or "abc" over "ABC" counts as unchanged. That returns
                            // false, with no save and no change mark.
                            sOldValue = sItems[i].Substring(istart + 1).Trim();

                            if (string.Compare(sValue, sOldValue, true) == 0)
                            {
                                return false;
                            }
                            sItems[i] = sItem + "=" + sValue;               //修改目标值
                            this.pjPropertys = string.Join("\r\n", sItems);    //重新组合字符串
                        }
                    }
                    else
                    {
                        // Resetting null text to "" lets the append below start without a leading
                        // separator.
                        this.pjPropertys = "";
                    }
                    if ((!IsFound) && (sValue.Length > 0))
                    {
                        if (!string.IsNullOrEmpty(this.pjPropertys))
                        {
                            this.pjPropertys = this.pjPropertys + "\r\n" + sKey + "=" + sValue;
                        }
                        else
                        {
                            this.pjPropertys = sKey + "=" + sValue;
                        }
                    }
                }

                // With IsSave, the text is written to the database, but nothing is written while
                // gIsRequest is set. Even then the method returns true and no change mark is set.
                // Without IsSave, or with empty text, only the change mark is recorded.
                if ((IsSave) && pjPropertys.Length > 0)
                {
                    if (!gIsRequest)
                    {
                        string sSql = "";

                        // For MDB connections, the text goes in as an OleDb parameter, PntType is
                        // cleared and pjArea is written. The statement has no WHERE clause, so it
                        // sets every PJInfo row in that file.
                        if (string.Compare(ConnType, "MDB", true) == 0)
                        {
                            // The PJInfo row is in the floor's own file.
                            cDBBase nDB = new cDBBase();
                            nDB.ConnType = this.ConnType;
                            nDB.SetConnstring(this.FilePath);
                            sSql = "Update PJInfo set PjInfo = ?,PntType = '', pjArea = " + this.pjArea;
                            OleDbParameter[] nParams = { new OleDbParameter("PjInfo", this.pjPropertys) };
                            nDB.DoNonQuery(sSql, nParams, false);
                            nDB.DoCloseDbConnection();
                        }
                        else
                        {
                            if (NowProject.g_Webs == null)
                                return false;
                            // Other connection types go through g_Webs to the period row of this
                            // ProjID, and return false when g_Webs is missing. Single quotes are
                            // doubled so the text stays inside the SQL literal.
                            sSql = "Update T_ZJ_GCXMPERIOD set PjInfo = '" + this.pjPropertys.Replace("'", "''") + "',PntType = '', pjArea = " + this.pjArea +
                                    "  where ProjId = " + this.ProjID.ToString();
                            NowProject.g_Webs.DoSmpleQuery(sSql, false);
                        }
                    }
                }
                else
                {
                    //做个修改标签
                    SetChangeForm(2, 1, false);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region

        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <returns></returns>
        private List<cJkBasicObject.cDept> GetChildNodes(cJkBasicObject.cDept pDept)
        {
            // Children are found by scanning fDepts for a matching ParentID, minus those
            // IsExcluded rejects, and come out in dictionary order. ChildDepts serves only as a
            // gate: when it is null the method returns null even if fDepts holds children.
            try
            {
                List<cJkBasicObject.cDept> nDepts = new List<cJkBasicObject.cDept>();
                if (fDepts == null)
                {
                    return null;
                }
                if (pDept == null)
                {
                    return null;
                }
                if (pDept.ChildDepts == null)
                {
                    return null;
                }
                var mDepts = fDepts.Values.Where(m => m.ParentID == pDept.PartID);
                foreach (var mDept in mDepts)
                {
                    if (!IsExcluded(mDept))
                    {
                        nDepts.Add(mDept);
                    }
                }
                return nDepts;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 获取启用的数据的范围
        /// </summary>
        /// <returns></returns>
        public int GetEffectiveBudgetNumber()
        {
            // PjType 2 counts depts that are not deleted, have StateCode 50 or more and a
            // non-empty CalcCode. With StateCodes 60, 40 and 70, each with a CalcCode, the count
            // is 2. Any other PjType counts non-deleted tasks with a CalcCode.
            int i = 0;
            if (PjType == 2)
            {
                if (fDepts == null)
                {
                    return 0;
                }
                foreach (cJkBasicObject.cDept nBudget in fDepts.Values)
                {
                    if (!nBudget.IsDeleted && nBudget.StateCode >= 50 && !string.IsNullOrEmpty(nBudget.CalcCode))
                    {
                        i += 1;
                    }
                }
            }
            else
            {
                if (fTasks == null)
                {
                    return 0;
                }
                foreach (cJkBasicObject.cTask nBudget in fTasks.Values)
                {
                    if (!nBudget.IsDeleted && !string.IsNullOrEmpty(nBudget.CalcCode))
                    {
                        i += 1;
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// The name is built by GetFullName from the given page dept, or from CurrentDept when none
        /// is passed. Any exception gives "".
        /// </summary>
        public string GetGCMC(string sVarCode, cJkBasicObject.cDept m_PageDept)
        {
            try
            {
                if (m_PageDept != null)
                {
                    return GetFullName(m_PageDept, sVarCode, false);
                }
                else
                {
                    return GetFullName(CurrentDept, sVarCode, false);
                }

            }
            catch
            {
                return "";
            }
        }
        #endregion

        /// <summary>
        /// 读取楼层的绝大部分信息
        /// </summary>
        /// <param name="iReadType"></param>
        /// <param name="mOpenType"></param>
        /// <returns></returns>
        public void ReadCompleteDB(int iReadType, cJkBasicObject.OpenBudgetType mOpenType)
        {
            // ReadState records the highest read level reached, so the database is read only when
            // iReadType exceeds it. With ReadState at 1, a call with 2 reads and stores 2, and a
            // later call with 1 reads nothing. Schedule data is tracked separately by ReadSchedule
            // and is read once, only while the project is in the Gantt state.
            try
            {
                if (NowProject == null)
                {
                    return;
                }
                // A missing dept dictionary means any earlier ReadState is stale, so it is reset
                // to force a read.
                if (fDepts == null)
                {
                    ReadState = 0;
                }
                cDBCost cDBCost = new cDBCost();
                cDBCost.NowFloor = this;
                cDBCost.NowProject = NowProject;
                cDBCost.OpenType = mOpenType;
                if (ReadState < iReadType)
                {
                    cDBCost.ReadFloorDB(iReadType);
                    // Formulas are loaded separately only when opening for factor calculation and
                    // PickAllFormulas is off.
                    if (mOpenType == cJkBasicObject.OpenBudgetType.CalFactor && !PickAllFormulas)
                    {
                        cDBCost.DatasetFormulas("");
                    }
                    if (fDepts == null)
                    {
                        fDepts = new Dictionary<string, cJkBasicObject.cDept>();
                    }
                    // A floor with no stored depts gets a default root named by DefaultRootName.
                    if (fDepts.Count == 0)
                    {
                        AutoAddRootNode(DefaultRootName, "");
                    }
                    ReadState = iReadType;
                }

                if ((NowProject.gProgramState == cJKBasicKey.seldaNiaClassAlly.EngineWorkState.Gantt) && (!ReadSchedule))
                {
                    cDBCost.ReadProcessData();
                    ReadSchedule = true;
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with throw ex restarts the stack trace at this method.
                throw ex;
            }
        }


        /// <summary>
        /// 系统不会自动识别一估算和管理目录
        /// 所以在读取数据库以后
        /// </summary>
        public void ReorganizeData()
        {
            // Must run after the depts and tasks are loaded, because it builds the tree links that
            // other methods walk. Depts are processed first, then tasks, then resources. Each dept
            // and task is attached to its parent's list only if that list does not already hold
            // its PartID, so repeated calls do not duplicate entries.
            try
            {
                bool IsFound = false;
                if (fDepts == null)
                {
                    return;
                }
                // Depts with a null ParentID are left out entirely. The rest are taken in OrderNo
                // order, which also sets the order in which newly linked children enter
                // ChildDepts.
                var mgp = fDepts.Values.Where(m => m.ParentID != null).OrderBy(m => m.OrderNo);
                cJkBasicObject.cDept parentDept = null;
                int iPercision = 0;
                int oPercision = 0;
                foreach (cJkBasicObject.cDept cDept in mgp)
                {
                    //标记为删除的不处理
                    if (cDept.IsDeleted)
                    {
                        continue;
                    }
                    //大于等于90的为工序
                    if (((int)cDept.NodeType) >= 90)
                    {
                        //工序不再进行
                        cDept.IsInvalid = true;
                        continue;
                    }

                    //处理预算状态
                    cDept.InitBudgetState();
                    //预处理保留位数,一定要优先
                    if (!string.IsNullOrEmpty(cDept.DigitRule))
                    {
                        cDept.FixedDigits = true;
                    }

                    // Level is copied from the parent's Level as it stands at this moment. It
                    // comes out right only when a parent precedes its children in OrderNo order.
                    parentDept = GetDept(cDept.ParentID);
                    if (parentDept != null)
                    {
                        cDept.Level = parentDept.Level + 1;
                        cDept.ParentKey = parentDept.PartID;
                        cDept.ParentDept = parentDept;
                        if (parentDept.ChildDepts == null)
                        {
                            parentDept.ChildDepts = new List<cJkBasicObject.cDept>();
                        }
                        IsFound = false;
                        foreach (cJkBasicObject.cDept tempdept in parentDept.ChildDepts)
                        {
                            if (tempdept == null)
                            {
                                continue;
                            }
                            if (tempdept.PartID == cDept.PartID)
                            {
                                IsFound = true;
                                break;
                            }

                        }
                        if (!IsFound)
                        {
                            parentDept.AddChildDept(cDept, false);
                        }

                    }
                    else
                    {
                        // A dept whose parent cannot be found becomes a level-0 root only when its
                        // StateCode is 0 or less. Otherwise it is marked invalid and gets no
                        // rounding or precision setup.
                        if (cDept.StateCode > 0)
                        {
                            cDept.IsInvalid = true;
                            continue;
                        }
                        cDept.Level = 0;
                        cDept.ParentKey = "";
                    }

                    if (cDept.IsAutoRound(true))
                    {
                        // Digits that are still 0 take the larger of the digit count
                        // GetFactDigital reads from the quantity text and the project's digit
                        // count for the unit. With 3 and 2, Digits becomes 3.
                        if (cDept.Digits == 0)
                        {
                            double Temp = cDept.Quantity;
                            iPercision = CTools.GetFactDigital(Temp.ToString());
                            oPercision = NowProject.GetDigitalNumber(cDept.Unit);
                            if (oPercision > iPercision)
                            {
                                iPercision = oPercision;
                            }
                            cDept.Digits = iPercision;
                        }
                        //取整 
                        cDept.RoundType = 1;
                    }
                    cDept.RoundState = 1;
                    //最小为6
                    if (cDept.Precision < 6)
                    {
                        cDept.Precision = 6;
                    }

                }
                //处理工序,一定要先进行工序处理
                if (fTasks != null)
                {
                    // Tasks attach only to depts. A task whose ParentID does not resolve to a dept
                    // is marked invalid.
                    var mg = fTasks.Values.Where(m => m.ParentID != null).OrderBy(m => m.OrderNo);
                    foreach (cJkBasicObject.cTask ttask in mg)
                    {
                        if (ttask.IsDeleted)
                        {
                            continue;
                        }

                        //处理预算状态
                        ttask.InitBudgetState();

                        parentDept = GetDept(ttask.ParentID);
                        if (parentDept != null)
                        {
                            if (parentDept.ChildTasks == null)
                            {
                                parentDept.ChildTasks = new List<cJkBasicObject.cTask>();
                            }
                            IsFound = false;
                            foreach (cJkBasicObject.cTask tempTask in parentDept.ChildTasks)
                            {
                                if (tempTask.PartID == ttask.PartID)
                                {
                                    IsFound = true;
                                    break;
                                }

                            }
                            // Unlike depts, a task's Digits is filled whenever it is still 0, with
                            // no auto-round condition, using the same max of quantity-text digits
                            // and unit digits.
                            if (ttask.Digits == 0)
                            {
                                double Temp = ttask.Quantity;
                                iPercision = CTools.GetFactDigital(Temp.ToString());
                                oPercision = NowProject.GetDigitalNumber(ttask.Unit);
                                if (oPercision > iPercision)
                                {
                                    iPercision = oPercision;
                                }
                                ttask.Digits = iPercision;
                            }

                            // ParentDept and RoundState are set only when the task is newly added.
                            // A task already in the list keeps whatever it had.
                            if (!IsFound)
                            {
                                parentDept.AddChildTask(ttask, false, 0);
                                ttask.ParentDept = parentDept;
                                ttask.RoundState = 1;
                            }
                            //最小为6
                            if (ttask.Precision < 6)
                            {
                                ttask.Precision = 6;
                            }
                            //处理自取整
                            ttask.AutoRound = true;
                            ttask.RoundType = 1;
                        }
                        else
                        {
                            ttask.IsInvalid = true;
                        }
                    }
                }

                //保证数据的完整性
                if (IsResourceLoaded)
                {
                    // Resources are processed only once they have been loaded. Each one with a
                    // fare variable has it parsed, and every resource's precision is set to 6.
                    foreach (cJkBasicObject.cResource mkRes in Resources.Values)
                    {
                        if (mkRes == null)
                        {
                            continue;
                        }

                        //处理工料机的取费变量
                        if (mkRes.FareVariable != null)
                        {
                            mkRes.ParseFareVariable();
                        }
                        mkRes.Precision = 6;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 重置生成工料机为启用状态
        /// </summary>
        public void ReorganizeResouce()
        {
            // Runs only when PickAllRes is set. Each resource with a SourceCode is marked invalid
            // unless some task's ReTasks uses its ItemID, either directly or through the MixTasks
            // of a resource that a ReTask points to. Only that one mix level is searched.
            // Resources without a SourceCode keep their flag, and the cost grows with resources
            // times tasks times ReTasks times MixTasks.
            if (!PickAllRes)
            {
                return;
            }
            if (Resources == null)
            {
                return;
            }
            if (fTasks == null)
            {
                return;
            }
            bool IsFound = false;
            foreach (cJkBasicObject.cResource mr in Resources.Values)
            {
                if (mr == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(mr.SourceCode))
                {
                    continue;
                }
                IsFound = false;
                foreach (cJkBasicObject.cTask ttask in fTasks.Values)
                {
                    if (ttask == null)
                    {
                        continue;
                    }
                    if (ttask.ReTasks == null)
                    {
                        continue;
                    }
                    foreach (cJkBasicObject.cReTask re in ttask.ReTasks)
                    {
                        // A direct hit ends the ReTasks loop, and the IsFound check below then
                        // ends the task loop.
                        if (re.ItemID == mr.ItemID)
                        {
                            IsFound = true;
                            break;
                        }
                        //工料机配比工序天然生成的，首先排除循环数据组织的可能性
                        cJkBasicObject.cResource mres = GetResource(re.ItemID);
                        if (mres != null && mres.MixTasks != null)
                        {
                            foreach (cJkBasicObject.cReTask itemre in mres.MixTasks)
                            {
                                if (itemre.ItemID == mr.ItemID)
                                {
                                    IsFound = true;
                                    // This break leaves only the MixTasks loop. IsFound stays
                                    // true, and the check after the ReTasks loop ends the search.
                                    break;
                                }
                            }
                        }
                    }
                    if (IsFound)
                    {
                        break;
                    }
                }
                //写入标记
                mr.IsInvalid = !IsFound;
            }
        }

        /// <summary>
        /// 生成子进程
        /// </summary>
        public Dictionary<string, cJkProces> g_ProceChild
        {
            // Holds the cJkProces objects keyed by PartID. GetAppProces creates the dictionary on
            // first use.
            get
            {
                return g_procechild;
            }
            set
            {
                g_procechild = value;
            }
        }
        /// <summary>
        /// 界面传递过来
        /// </summary>
        public cJkProces OpenPay { get { return openpay; } set { openpay = value; } }


        /// <summary>
        /// 界面传递过来
        /// </summary>
        public cJkProces OpenProces
        {
            // Only a different instance triggers the change mark and the CurrentPartID update.
            // Clearing it sets CurrentPartID to "", and assigning the same object does nothing.
            set
            {
                if (openproces != value)
                {
                    openproces = value;
                    SetChangeForm(1, 6, false);
                    if (openproces == null)
                    {
                        CurrentPartID = "";
                    }
                    else
                    {
                        CurrentPartID = openproces.PartID;
                    }
                }
            }
            get
            {
                return openproces;
            }
        }

        /// <summary>
        /// 获取子进程信息
        /// </summary>
        /// <param name="sPartID"></param>
        /// <param name="NeedAdd"></param>
        /// <returns></returns>
        public cJkProces GetAppProces(string sPartID, bool NeedAdd)
        {
            // A null sPartID falls back to CurrentPartID, which OpenProces keeps in step with the
            // open process. An existing entry is returned as is. A new one carrying that PartID is
            // created and registered only when NeedAdd is true, and null is returned otherwise. A
            // null key makes the dictionary throw, and the catch returns null.
            try
            {
                if (sPartID == null)
                {
                    sPartID = CurrentPartID;
                }
                if (g_ProceChild == null)
                {
                    g_ProceChild = new Dictionary<string, cJkProces>();
                }
                if (g_ProceChild.Keys.Contains(sPartID))
                {
                    return g_ProceChild[sPartID];
                }
                if (NeedAdd)
                {
                    cJkProces nppa = new cJkProces();
                    nppa.PartID = sPartID;
                    g_ProceChild.Add(sPartID, nppa);
                    return g_ProceChild[sPartID];
                }
                return null;
            }
            catch
            {  //没有类型抛出异常
                return null;
            }
        }

    }
}
