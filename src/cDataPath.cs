/*
 * Manages one folder-like record: its identifying fields, the data tables it contains, and lookups
 * that find a table by type, name or specialty. It also keeps three in-memory caches of network
 * teams (resource, group and task), kept out of serialization. GetCloudTeam finds a cached team
 * and can also remove it. CreateCloudTeam loads a missing team through the cloud table and adds it
 * to the cache. The cloud table is the first CloudList table, looked up lazily. Branch trees for a
 * bill are read from that table's memory or from its stored data by ReadCloudBranch.
 * GetCloudBranch, CreateBwChild and ReNewEarMark then use those trees to match records to
 * branches, build a team's ancestor chain and attach updated teams under a cached parent team.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cJkBasicObject;
using cJKBasicKey;
using cJKBasicPart;
using cJKBasicTableMould;
using System.Data;
using cJKTools;
namespace evroLio{
    /// <summary>
    /// Serializable, but the three team caches and the cached cloud table are NonSerialized, so
    /// after deserialization they start null and are rebuilt on demand by the getters and
    /// GetCloudTeam.
    /// </summary>
    [Serializable]
    public class cDataPath
    {
        /// <summary>
        /// The finalizer only drops references to the team caches and the table list; it releases
        /// nothing else.
        /// </summary>
        ~cDataPath()
        {
            NetBillList = null;
            NetTaskList = null;

            IncludedTables = null;
        }
        #region 属性
        /// <summary>
	    /// 文件夹的编号
	    /// </summary>
	    private int sortid = 0;

        /// <summary>
        /// 文件夹的编号
        /// </summary>
        public int SortID
        {
            get
            {
                return sortid;
            }
            set
            {
                sortid = value;
            }
        }

        /// <summary>
	    /// 文件夹名
	    /// </summary>
	    private string sortname = "";

        /// <summary>
        /// 文件夹名
        /// </summary>
        public string SortName
        {
            get
            {
                return sortname;
            }
            set
            {
                // Null or empty input is stored as an empty string so the getter never returns
                // null; any other value is passed through CTools.ReplaceChart before it is stored.
                if (string.IsNullOrEmpty(value))
                {
                    sortname = "";
                    return;
                }
                sortname = CTools.ReplaceChart(value, false);
            }
        }

        /// <summary>
        /// 文件夹编码
        /// </summary>
        private string sortcode = "";

        /// <summary>
        /// 文件夹编码
        /// </summary>
        public string SortCode
        {
            get
            {
                return sortcode;
            }
            set
            {
                sortcode = value;
            }
        }

        /// <summary>
	    /// 对方的目录
	    /// </summary>
	    private string oppositepath = "";

        /// <summary>
        /// 对方的目录
        /// </summary>
        public string OppositePath
        {
            get
            {
                return oppositepath;
            }
            set
            {
                oppositepath = value;
            }
        }

        #region 包含
        /// <summary>
        /// 包含数据表
        /// </summary>
        private List<cDataTable> includedtables = null;

        /// <summary>
        /// 包含数据表
        /// </summary>
        public List<cDataTable> IncludedTables
        {
            get
            {
                // May be null; every lookup in this class checks for that and returns null, an
                // empty string or 0 instead of throwing.
                return includedtables;
            }
            set
            {
                includedtables = value;
            }
        }
        #endregion

        #region 支付账号
        /// <summary>
	    /// 对应的账号
	    /// </summary>
	    private List<cUserFare> guserfare = null;

        /// <summary>
        /// 对应的账号
        /// </summary>
        public List<cUserFare> gUserFare
        {
            get
            {
                return guserfare;
            }
            set
            {
                guserfare = value;
            }
        }

        #endregion
        #region 表关系
        /// <summary>
	    /// 最大表号
	    /// </summary>
	    private int maxtabid = 0;

        /// <summary>
        /// 最大表号
        /// </summary>
        public int MaxTabID
        {
            get
            {
                // A positive value set through the setter wins; zero or a negative value makes the
                // getter compute the maximum from the tables on every call without storing it.
                if (maxtabid > 0)
                {
                    return maxtabid;
                }
                else
                {
                    int iTabID = 0;
                    int iMaxTabID = 0;

                    // With no table list or an empty one the result is 0. With tables whose TabID
                    // values are 3, 7 and 5 the loop ends with 7.
                    if (IncludedTables != null)
                    {
                        foreach (cDataTable TmpcDataTable in IncludedTables)
                        {
                            // TabID goes through Convert.ToInt32, so each table's TabID must be
                            // convertible to an int for the scan to finish.
                            iTabID = Convert.ToInt32(TmpcDataTable.TabID);
                            if (iTabID > iMaxTabID)
                            {
                                iMaxTabID = iTabID;
                            }
                        }
                    }
                    return iMaxTabID;
                }
            }
            set
            {
                maxtabid = value;
            }
        }
        #endregion        

        #region 项目对应的目录
        private string verypath = "";
        /// <summary>
        /// 项目对应的目录
        /// </summary>
        public string VeryPath
        {
            get
            {
                return verypath;
            }
            set
            {
                verypath = value;
            }
        }
        #endregion

        #region 目录类型
        private TablesType datatype = TablesType.Null;
        /// <summary>
        /// 目录类型
        /// </summary>
        public TablesType DataType
        {
            get
            {
                return datatype;
            }
            set
            {
                datatype = value;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// 获取条件专项的目录
        /// </summary>
        /// <param name="aType">专项类型</param>
        /// <param name="aSpecialty">专业图元</param>
        public cDataTable GetAppiontTableByCode(TablesType aType, string aSpecialty)
        {
            try
            {
                if (IncludedTables == null)
                {
                    return null;
                }

                foreach (cDataTable jtable in IncludedTables)
                {
                    // The first non-null table of the requested type is taken, unless it is an
                    // ItemTask view table that lacks the specialty; such tables are skipped and
                    // the search goes on.
                    if (jtable != null && jtable.oTabType == aType)
                    {
                        if (jtable.vTabType != TablesType.ItemTask)
                        {
                            return jtable as cDataTable;
                        }
                        else
                        {
                            // An empty specialty accepts the first ItemTask table of the type.
                            // Otherwise ExistSpacialty must confirm the specialty on that table.
                            if (string.IsNullOrEmpty(aSpecialty))
                            {
                                return jtable as cDataTable;
                            }
                            else if (jtable.ExistSpacialty(aSpecialty))
                            {
                                return jtable as cDataTable;
                            }
                        }
                    }
                }
                return null;
            }
            catch
            {
                // Any exception during the scan is reported as "not found" rather than passed to
                // the caller.
                return null;
            }
        }
        
        /// <summary>
        /// 获取指定名称/类型的目录
        /// </summary>
        /// <param name="aType">专项类型</param>
        /// <param name="sTabName">表名</param>
        public cDataTable GetAppiontTableByName(TablesType aType, string sTabName)
        {
            try
            {
                if (IncludedTables == null)
                {
                    return null;
                }

                // A null or empty name returns null even when aType is All; no table is matched by
                // type alone.
                if (string.IsNullOrEmpty(sTabName))
                {
                    return null;
                }

                foreach (cDataTable jtable in IncludedTables)
                {
                    // TablesType.All matches every table type, and names are compared
                    // case-insensitively, so "Bill" and "BILL" match the same table; the first
                    // match in list order is returned.
                    if ((aType == TablesType.All || jtable.oTabType == aType) && string.Compare(jtable.Name, sTabName, true) == 0)
                    {
                        return jtable as cDataTable;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        public string GetBillDBName()
        {
            if (IncludedTables == null)
            {
                return "";
            }
            foreach (cDataTable jtable in IncludedTables)
            {
                if (jtable.oTabType == TablesType.CloudList)
                {
                    // Only the first CloudList table counts; its OppositePath is returned, and an
                    // empty string means there is no table list or no such table.
                    return jtable.OppositePath;
                }
            }

            return "";
        }
        public cDataTable GetAppointSysDBTable(TablesType TabType)
        {
            if (IncludedTables == null)
            {
                return null;
            }
            // Returns the first table whose oTabType equals the given type. This is the lookup
            // behind m_BillCloudDB and the EquipQuery name lookup in CreateCloudTeam.
            foreach (cDataTable jtable in IncludedTables)
            {
                if (jtable.oTabType == TabType)
                {
                    return jtable;
                }
            }
            return null;
        }
        #region 网络
        #region 班组
        /// <summary>
        /// Cache of group (stGroup) teams, created empty by GetCloudTeam on first use and filled by
        /// CreateCloudTeam.
        /// </summary>
        [NonSerialized]
        private List<cServeBranch> list_0 = null;

        /// <summary>
        /// 网络
        /// </summary>
        public List<cServeBranch> NetBillList
        {
            get
            {
                return list_0;
            }
            set
            {
                list_0 = value;
            }
        }
        /// <summary>
        /// Cache of task (stTask) teams; entries are told apart by BillID and AreaCode together.
        /// </summary>
        [NonSerialized]
        private List<cServeBranch> list_1 = null;

        /// <summary>
        /// 网络
        /// </summary>
        public List<cServeBranch> NetTaskList
        {
            get
            {
                return list_1;
            }
            set
            {
                list_1 = value;
            }
        }
        #endregion
        #region 云端
        /// <summary>
        /// Cached CloudList table, filled lazily by the getter below.
        /// </summary>
        [NonSerialized]
        private cDataTable cDataTable_0 = null;
        /// <summary>
        /// 内部实体云表
        /// </summary>
        public cDataTable m_BillCloudDB
        {
            get
            {
                // While no CloudList table exists the cache stays null, so the table list is
                // searched again on each access.
                if (cDataTable_0 == null)
                {
                    cDataTable_0 = GetAppointSysDBTable(TablesType.CloudList);
                }
                return cDataTable_0;
            }
            set
            {
                cDataTable_0 = value;
            }
        }
        #endregion
        #endregion
        #region 网络资源变更
        string includeprolist = "";
        public string IncludeProList
        {
            get
            {
                return includeprolist;
            }
            set
            {
                // Only a real change counts: the compare ignores case, so changing "A;B" to "a;b"
                // keeps the old value and the resource cache.
                if (string.Compare(includeprolist, value, true) != 0)
                {
                    includeprolist = value;

                    // Dropping the resource cache makes GetCloudTeam start a fresh list, so
                    // resource teams are reloaded for the new list.
                    NetResList = null;
                }
            }
        }
        #endregion

        #region 二级团队
        /// <summary>
        /// Cache of resource (stResource) teams; IncludeProList clears it whenever its value
        /// changes.
        /// </summary>
        [NonSerialized]
        private List<cServeBranch> list_2 = null;

        /// <summary>
        /// 网络
        /// </summary>
        public List<cServeBranch> NetResList
        {
            get
            {
                return list_2;
            }
            set
            {
                list_2 = value;
            }
        }
        /// <summary>
        /// 班组基本信息
        /// </summary>
        public cServeBranch GetBranchCloudTeam(Object InServeTeam, int iBranchID)
        {
            cServeBranch mServeBranch;
            try
            {
                // The cached team is only looked up, not removed. A missing team or one without
                // child teams gives null before GetAppiontTem is asked for the branch id.
                mServeBranch = GetCloudTeam(InServeTeam, false);
                if (mServeBranch == null)
                {
                    return null;
                }
                if (mServeBranch.ChildTeam == null)
                {
                    return null;
                }
                return mServeBranch.GetAppiontTem(iBranchID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        #region 网络团队
        public cServeBranch GetCloudTeam(Object InObject, Boolean IsClear)
        {
            if (InObject == null)
            {
                return null;
            }
            cServeBranch InServeTeam = new cServeBranch();
            // The check compares the exact full type name, so only an object whose runtime type is
            // exactly cServeBranch is used directly. Any other object, including a subclass, is
            // converted into a new instance through ChangeObjct.
            if (InObject.GetType().FullName == "evroLio.cServeBranch")
            {
                InServeTeam = (cServeBranch)InObject;
            }
            else
            {
                InServeTeam = new cServeBranch();
                InServeTeam.ChangeObjct(InObject);
            }
            cServeBranch mServeBranch = null;
            try
            {
                // Each team type has its own cache list, created empty on first use. This
                // guarantees the list exists for CreateCloudTeam's Add that follows its call here.
                switch (InServeTeam.TeamType)
                {
                    case tsIndexType.stResource:
                        if (NetResList == null)
                        {
                            NetResList = new List<cServeBranch>();
                        }
                        // Resource and group teams are matched on BillID alone; the first match is
                        // returned.
                        mServeBranch = NetResList.Find(delegate(cServeBranch t) { return t != null && t.BillID == InServeTeam.BillID; });//查找对应的班组
                        // With IsClear the found entry is also removed, so the call works as "take
                        // out of cache"; the removed team is still returned.
                        if (IsClear && mServeBranch != null)
                        {
                            NetResList.Remove(mServeBranch);
                        }
                        return mServeBranch;
                    case tsIndexType.stGroup:
                        if (NetBillList == null)
                        {
                            NetBillList = new List<cServeBranch>();
                        }
                        mServeBranch = NetBillList.Find(delegate(cServeBranch t) { return t != null && t.BillID == InServeTeam.BillID; });//查找对应的班组
                        if (mServeBranch != null && IsClear)
                        {
                            NetBillList.Remove(mServeBranch);
                        }
                        return mServeBranch;
                    case tsIndexType.stTask:
                        if (NetTaskList == null)
                        {
                            NetTaskList = new List<cServeBranch>();
                        }
                        // Task teams need the same BillID and a case-insensitive AreaCode match,
                        // so one bill can hold several task teams, one per area.
                        mServeBranch = NetTaskList.Find(delegate(cServeBranch t) { return t != null && t.BillID == InServeTeam.BillID && string.Compare(t.AreaCode, InServeTeam.AreaCode, true) == 0; });//查找对应的班组
                        if (IsClear && mServeBranch != null)
                        {
                            NetTaskList.Remove(mServeBranch);
                        }
                        return mServeBranch;
                    // An unknown team type returns null without creating or touching any cache
                    // list.
                    default:
                        return null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        #endregion
        #region 生成团队
        /// <summary>
        /// 载入对应的班组
        /// </summary>
        public bool CreateCloudTeam(cServeBranch InServeTeam,bool IsTidy)
        {
            // Every guard returns false without changing any cache. A team is only loaded when the
            // cloud table has a project with network activity and the team has a BillID.
            if (InServeTeam == null)
            {
                return false;
            }
            if (m_BillCloudDB == null)
            {
                return false;
            }
            if (m_BillCloudDB.NowProject == null)
            {
                return false;
            }
            if (m_BillCloudDB.NowProject.GetNetActivity() == false)
            {
                return false;
            }
            if (string.IsNullOrEmpty(InServeTeam.BillID))
            {
                return false;
            }
            try
            {
                // The lookup does not remove anything. It also creates the cache list for this
                // team type if needed, which the Add calls below rely on.
                cServeBranch mServeTeam = GetCloudTeam(InServeTeam, false);
                if (mServeTeam == null)
                {
                    // The team's name is taken from the EquipQuery table's bill info when that
                    // table exists; otherwise the incoming name is kept.
                    cDataTable mCloudTable = GetAppointSysDBTable(TablesType.EquipQuery);
                    if (mCloudTable != null)
                    {
                        InServeTeam.Name = mCloudTable.GetBillInfo(InServeTeam.BillID,"Name");
                    }
                    if (m_BillCloudDB.ReadBudgetCloudData(InServeTeam,IsTidy))//读取对应的节点指标类型
                    {
                        // IsSingle is set only when the budget read succeeds, but the team is
                        // added to its cache below either way.
                        InServeTeam.IsSingle = true;
                    }

                    // A team of an unknown type is not cached, yet the method still returns true.
                    switch (InServeTeam.TeamType)
                    {
                        case tsIndexType.stResource:
                            NetResList.Add(InServeTeam);
                            break;
                        case tsIndexType.stGroup:
                            NetBillList.Add(InServeTeam);
                            break;
                        case tsIndexType.stTask:
                            NetTaskList.Add(InServeTeam);
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // When the team is already cached, the incoming object is not added. It only
                    // receives the cached team's ChildRecord.
                    InServeTeam.ChildRecord = mServeTeam.ChildRecord;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #region 网络班组
        /// <summary>
        /// 读取整个网络班组
        /// </summary>
        public List<cBranch> ReadCloudBranch(string sBillID)
        {
            List<cBranch> mChildTeam = new List<cBranch>();
            // An empty bill id or a missing cloud table gives null, while a bill with no branches
            // anywhere gives an empty list.
            if (string.IsNullOrEmpty(sBillID))
            {
                return null;
            }
            if (m_BillCloudDB == null)
            {
                return null;
            }
            //1.读取内存中的班组
            if (m_BillCloudDB.ChildBranchs != null)
            {
                // In-memory branches for the bill are kept unless marked deleted, ordered by Level
                // and then SortNo, so parents come before their children.
                foreach (cBranch ChildBranch in m_BillCloudDB.ChildBranchs.Values.Where(cBranch => cBranch.BillID == sBillID && cBranch.IsDeleted == false).OrderBy(cBranch => cBranch.Level).ThenBy(cBranch => cBranch.SortNo))
                {
                    mChildTeam.Add(ChildBranch);
                }
            }
            //2.读取数据表中的班组
            if (mChildTeam.Count == 0)
            {
                // Stored data is read only when memory held nothing for this bill. The teams are
                // turned into branches, and if the read returns null the list stays empty.
                List<cServeBranch> mServerTeam = m_BillCloudDB.ReadBillClouds(sBillID);
                if (mServerTeam != null)
                {
                    mChildTeam = m_BillCloudDB.SwitchBranchs(mServerTeam);//将团队变成班组
                }
                foreach (cBranch ChildBranch in mChildTeam)
                {
                    // Each branch read from storage is registered with the cloud table, so the
                    // next call for the same bill is served from memory.
                    m_BillCloudDB.AddNewBranch(ChildBranch);
                }
            }           
            return mChildTeam;
        }
        /// <summary>
        /// 寻找网络团队对应的班组
        /// </summary>
        public cBranch GetCloudBranch(cServeBranch nServeTeam, String sBillName, String sUnit)
        {
            if (nServeTeam == null)
            {
                return null;
            }

            if (m_BillCloudDB == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(sBillName))
            {
                return null;
            }
            try
            {
                // Reads the bill's branches and hands the choice to the list overload; any
                // exception becomes null.
                List<cBranch> mChildTeam = ReadCloudBranch(nServeTeam.BillID);//读取班组信息
                return GetCloudBranch(mChildTeam, sBillName,sUnit);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 寻找子结构适应的班组
        /// </summary>
        public cBranch GetCloudBranch(List<cBranch> mChildTeam, String sBillName, String sUnit)
        {
            if (mChildTeam == null)
            {
                return null;
            }
            if (m_BillCloudDB == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(sBillName))
            {
                return null;
            }
            if (mChildTeam.Count == 0)
            {
                return null;
            }
            // A single branch is returned without comparing names; an empty list returns null.
            if (mChildTeam.Count == 1)
            {
                return mChildTeam[0];
            }
            try
            {
                cServeRecord ChildRecord = new cServeRecord();
                ChildRecord.Name = sBillName;
                ChildRecord.Unit = sUnit;
                cBranch mBranch = null;
                cBranch TmpBranch = null;
                int iMax = 0;
                int iCount = 0;
                int iSame = 0;
                // Only leaf branches are scored, meaning those whose LeafID equals their own
                // BranchID as text. They are visited in SortNo order, so on equal scores the
                // earlier leaf is kept because the best score is only replaced by a strictly
                // larger one.
                foreach (cBranch ChildBranch in mChildTeam.Where(cBranch => cBranch.LeafID == cBranch.BranchID.ToString()).OrderBy(cBranch => cBranch.SortNo))
                {
                    iCount = 0;

                    TmpBranch = ChildBranch;
                    while (TmpBranch != null)
                    {
                        // Each node on the leaf's path to the root is compared with a record
                        // holding the requested name and unit.
                        iSame = CompareRecord(TmpBranch, ChildRecord);
                        // A result of -1 anywhere on the path rules the whole leaf out, even after
                        // earlier matches.
                        if (iSame == -1)
                        {
                            iCount = 0;
                            break;
                        }
                        if (iSame > 0)
                        {
                            // A matching root (Level 0) ends the walk without adding to the count,
                            // so a leaf that is itself a root always scores 0.
                            if (TmpBranch.Level == 0)
                            {
                                break;
                            }
                            iCount++;
                        }
                        else
                        {
                            // A first non-matching node ends the walk when nothing has matched
                            // yet. After at least one match, non-matching ancestors are passed
                            // over and the walk goes on upward.
                            if (iCount == 0)
                            {
                                break;
                            }
                        }
                        // The parent is looked up only inside the given list, so a parent outside
                        // the list ends the walk.
                        TmpBranch = mChildTeam.Find(delegate(cBranch t) { return t != null && t.BranchID == TmpBranch.ParentID; });
                    }
                    if (iCount == 0)
                    {
                        continue;
                    }
                    // For example, leaf A (Level 2) matching itself and its Level 1 parent scores
                    // 2 and stops at a matching root. Leaf B matching only itself scores 1. A is
                    // returned, and null is returned if no leaf scores above 0.
                    if (iMax < iCount)
                    {
                        mBranch = ChildBranch;
                        iMax = iCount;
                    }
                }
                return mBranch;
            }
            catch
            {
                return null;
            }
        }
        private int CompareRecord(cBranch nBranch, cServeRecord nRecord)
        {
            try
            {
                // The branch's area code, name, spec and unit are wrapped in a temporary team with
                // a single cEarmark, and TidyBeWrite scores the record against it. An exception
                // counts as 0, a plain non-match, not as the -1 rejection.
                cServeBranch TmpServeTeam = new cServeBranch();
                TmpServeTeam.AreaCode = nBranch.AreaCode;
                cEarmark ChildRecord = new cEarmark();
                ChildRecord.Name = nBranch.Name;
                ChildRecord.Spec = nBranch.Spec;
                ChildRecord.Unit = nBranch.Unit;
                TmpServeTeam.BwChild = new List<cEarmark>();
                TmpServeTeam.BwChild.Add(ChildRecord);
                return TmpServeTeam.TidyBeWrite(nRecord);
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 对应团队中的班组
        /// </summary>
        public void CreateBwChild(cServeBranch mTeam,cBranch nBranch)
        {
            if (mTeam != null)
            {
                // BwChild is reset to an empty list whenever a team is given, even when no branch
                // is given or the branch list cannot be read.
                mTeam.BwChild = new List<cEarmark>();

                if (nBranch != null)
                {
                    // When the bill's branch list is null, the team's identity fields are left
                    // unchanged.
                    List<cBranch> mChildTeam = ReadCloudBranch(mTeam.BillID);
                    if (mChildTeam != null)
                    {
                        mTeam.BranchID = nBranch.BranchID;
                        mTeam.LeafID = nBranch.LeafID;
                        mTeam.AreaCode = nBranch.AreaCode;
                        mTeam.Name = nBranch.Name;
                                                   
                        cBranch ChildBranch = null;

                        int iBranchID = nBranch.BranchID;
                        // The walk adds one entry per node from the given branch upward, with
                        // trimmed name, spec and unit. It stops at the root (Level 0, which is not
                        // added), at an id of 0 or less, or at an id missing from the list. For
                        // example, branch 12 (Level 2) with parent 5 (Level 1) and root 1 gives
                        // BwChild entries 12 then 5.
                        while (iBranchID > 0)
                        {
                            ChildBranch = mChildTeam.Find(delegate(cBranch t) { return t != null && t.BranchID == iBranchID; });
                            if (ChildBranch == null)
                            {
                                break;
                            }
                            if (ChildBranch.Level == 0 || mChildTeam.Count <= 0)
                            {
                                break;
                            }
                            cEarmark mRecord = new cEarmark();
                            mRecord.ID = iBranchID;
                            mRecord.Code = iBranchID.ToString();
                            mRecord.Name = ChildBranch.Name.Trim();
                            mRecord.Spec = ChildBranch.Spec.Trim();
                            mRecord.Unit = ChildBranch.Unit.Trim();
                            mTeam.BwChild.Add(mRecord);

                            // Moving to the parent id drives the loop; a branch whose ParentID is
                            // 0 or less ends the chain there.
                            iBranchID = ChildBranch.ParentID;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 更新指标
        /// </summary>
        public bool ReNewEarMark(cServeBranch InTeam, cServeBranch mOutTeam, Boolean bEditor)
        {
            // Any failed guard returns false before anything is changed. The current project must
            // have a lock, the input team must have records, and an output team must be given.
            if (InTeam == null)
            {
                return false;
            }
            if (m_BillCloudDB == null)
            {
                return false;
            }
            if (m_BillCloudDB.NowProject == null)
            {
                return false;
            }
            if (m_BillCloudDB.NowProject.NowLock == null)
            {
                return false;
            }
            if (InTeam.ChildRecord == null)
            {
                return false;
            }
            cServeBranch TmpServeTeam = mOutTeam;
            if (TmpServeTeam == null)
            {
                return false;
            }

            try
            {
                TmpServeTeam.Name = InTeam.Name;
                TmpServeTeam.BillID = InTeam.BillID;

                // The output team's own area code is kept when it has one; the input team's area
                // code is used only to fill an empty one.
                if (string.IsNullOrEmpty(TmpServeTeam.AreaCode))
                {
                    TmpServeTeam.AreaCode = InTeam.AreaCode;
                }

                cServeBranch mTeam;
                List<cServeRecord> mChildRecord = new List<cServeRecord>();
                Boolean ContinueCreate = false;
                #region 二级网络
                foreach (cServeRecord mRecord in InTeam.ChildRecord)
                {
                    // With OriginType 1, only records whose LockID equals the current lock's ID
                    // are kept. Any OriginType other than 1 or 2 keeps every record.
                    switch (InTeam.OriginType)
                    {
                        case 1:
                            ContinueCreate = mRecord.LockID == ((cErpBase)m_BillCloudDB.NowProject.NowLock).ID;
                            break;
                        case 2:
                            break;
                        default:
                            ContinueCreate = true;
                            break;
                    }
                    if (ContinueCreate)
                    {
                        // Records with no team yet get the BranchID of the best-matching branch,
                        // found by name and unit. This changes the input team's record objects in
                        // place.
                        if (mRecord.TeamID == 0)
                        {
                            cBranch ChildBranch = GetCloudBranch(InTeam, mRecord.Name, mRecord.Unit);
                            if (ChildBranch != null)
                            {
                                mRecord.TeamID = ChildBranch.BranchID;
                            }
                        }
                        mChildRecord.Add(mRecord);
                    }
                }
                #endregion
                TmpServeTeam.bEditor = bEditor;
                
                // Records go straight into ChildRecord when the team has no branch chain, or an
                // empty chain in the same area compared case-insensitively. A non-empty chain or a
                // different area sends them through RenewTeamBound instead.
                if (TmpServeTeam.BwChild != null)//如果存在班组结构
                {
                    if (TmpServeTeam.BwChild.Count == 0 && string.Compare(TmpServeTeam.AreaCode, InTeam.AreaCode,true) == 0)//如果只有一个结构说明是区域的清单
                    {
                        TmpServeTeam.ChildRecord = mChildRecord;
                    }
                    else
                    {
                        TmpServeTeam.RenewTeamBound(mChildRecord);
                    }
                }
                else
                {
                    TmpServeTeam.ChildRecord = mChildRecord;
                }
                // The parent team is looked up in the cache without being removed. When none is
                // cached, the updated team is stored nowhere, yet the method still returns true.
                mTeam = GetCloudTeam(InTeam, false);
                if (mTeam != null)
                {
                    if (mTeam.ChildTeam == null)
                    {
                        mTeam.ChildTeam = new List<cServeBranch>();
                    }
                    // Child teams are keyed by BranchID, so one child per branch is kept. An
                    // existing one is replaced at the same position, and a new one is appended.
                    cServeBranch mServeBranch = mTeam.ChildTeam.Find(delegate(cServeBranch t) { return t != null && t.BranchID == TmpServeTeam.BranchID; });
                    if (mServeBranch == null)
                    {
                        mTeam.ChildTeam.Add(TmpServeTeam);
                    }
                    else
                    {
                        mTeam.ChildTeam[mTeam.ChildTeam.IndexOf(mServeBranch)] = TmpServeTeam;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        #endregion
    }
}
