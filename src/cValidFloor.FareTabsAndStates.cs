/*
 * Keeps the working state of a floor in sync with its fare table, its cost process and the data
 * tables it prices against. Accepting a fare table rebuilds item GUIDs, renumbers calculation IDs
 * through the graded item tree and refreshes process module fields. AutoChange and SetDeptChanged
 * mark departments and tasks whose cost must be recalculated, and GetChangeFare and the changeform
 * array report that state. The ration, bill and resource tables are held in backing fields behind
 * properties that stamp each table with this floor, and SetRationDB, GetBillPath and the GetPath*
 * lookups choose them from g_DataPath.IncludedTables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using cJKTools;
using cJKBasicKey;
using cJKBasicTableMould;
using cJkBasicObject;

namespace evroLio
{
    public partial class cValidFloor : cBasicFloor
    {
        #region 填报用的额外费和进度款
        /// <summary>
        /// Reads and writes CostOuter on the process from GetAppProces; with no process the getter
        /// yields 0. The getter rounds half away from zero to two places, so a stored 3.125 reads
        /// as 3.13.
        /// </summary>
        public double mExtraFare
        {
            get
            {
                cJkProces tProces = GetAppProces("", false);
                return tProces == null ? 0d : Math.Round(tProces.CostOuter, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                // The second argument is true only for a non-zero value, and if no process comes
                // back the assignment is dropped. A write is skipped when it differs from the
                // stored value by less than 0.001, so setting 5.0004 over 5.0 leaves 5.0.
                cJkProces tProces = GetAppProces("", value != 0);
                if (tProces != null && Math.Abs(tProces.CostOuter - value) >= 0.001)
                    tProces.CostOuter = value;
            }
        }

        /// <summary>
        /// Same pattern as mExtraFare, mapped onto CostOutput.
        /// </summary>
        public double mScheduleFare
        {
            get
            {
                cJkProces tProces = GetAppProces("", false);
                return tProces == null ? 0d : Math.Round(tProces.CostOutput, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                cJkProces tProces = GetAppProces("", value != 0);
                if (tProces != null && Math.Abs(tProces.CostOutput - value) >= 0.001)
                    tProces.CostOutput = value;
            }
        }
        public string mInfoPriceName
        {
            get
            {
                // Passes null rather than "" as the first argument, unlike the numeric properties;
                // an empty name yields "" when no process exists.
                cJkProces tProces = GetAppProces(null, false);
                return tProces == null ? "" : tProces.InfoPriceName;
            }
            set
            {
                // Only a non-empty name sets the second argument to true; an empty or null value
                // is still written when a process is returned.
                cJkProces tProces = GetAppProces(null, !string.IsNullOrEmpty(value));
                if (tProces != null)
                    tProces.InfoPriceName = value;
            }
        }

        /// <summary>
        /// Same pattern as mExtraFare, mapped onto CostAdjust.
        /// </summary>
        public double mResDifference
        {
            get
            {
                cJkProces tProces = GetAppProces("", false);
                return tProces == null ? 0d : Math.Round(tProces.CostAdjust, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                cJkProces tProces = GetAppProces("", value != 0);
                if (tProces != null && Math.Abs(tProces.CostAdjust - value) >= 0.001)
                    tProces.CostAdjust = value;
            }
        }

        /// <summary>
        /// Same pattern as mExtraFare, mapped onto CostOwner.
        /// </summary>
        public double mResOwner
        {
            get
            {
                cJkProces tProces = GetAppProces("", false);
                return tProces == null ? 0d : Math.Round(tProces.CostOwner, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                cJkProces tProces = GetAppProces("", value != 0);
                if (tProces != null && Math.Abs(tProces.CostOwner - value) >= 0.001)
                    tProces.CostOwner = value;
            }
        }

        #endregion
        /// <summary>
        /// Returns false for a null table or when any step throws, and true once every step has
        /// run. The order matters: GUIDs are recorded and ResetCalID runs before SetItemChildCalID
        /// renumbers the tree, and SetProModuls comes last.
        /// </summary>
        public bool AcceptFareTab(cFareTab nTab, bool bStat)
        {
            try
            {

                if (nTab == null) return false;

                base.AcceptFareTab(nTab);

                if (nTab.cfItems != null)
                {
                    //保持中字段内容的统一性和唯一性
                    foreach (cFareItem item in nTab.cfItems.Values)
                    {
                        nTab.RecFareItemGuids(item);
                    }
                }

                nTab.ResetCalID();

                SetItemChildCalID(nTab);

                SetProModuls(nTab);

                return true;
            }
            catch
            {
                return false;
            }


        }

        /// <summary>
        /// 自身已经统一并完结 ,重新初始化CalID
        /// </summary>
        public void SetItemChildCalID(cFareTab nTab)
        {
            if (nTab == null)
                nTab = fareTab;
            if (nTab != null && nTab.cfItems != null)
            {
                int Titem = 0;
                // Only top-level items (Graded 1) are numbered here, in old FareCalID order with
                // GUID as a tie-break, so the first gets 1 × _UnitLevl, the second 2 × _UnitLevl,
                // and so on.
                foreach (var item in from m in nTab.cfItems.Values where m.Graded == 1 orderby m.FareCalID, m.GUID select m)
                {
                    Titem++;
                    item.FareCalID = Titem * _UnitLevl;
                    item.Graded = 1;
                    if (item.cfChilds != null)
                    {
                        // Floors older than Val1209 keep the descending child layout; newer floors
                        // use the ascending layout of SetChildCalID1.
                        if (Version < EVer.Val1209)
                            SetChildCalID(item);
                        else
                            SetChildCalID1(item);
                    }
                }
            }
        }

        /// <summary>
        /// 自身已经统一并完结 ,重新初始化CalID
        /// </summary>
        public void SetChildCalID(cFareItem pItem)
        {
            if (pItem != null && pItem.cfChilds != null)
            {
                int _Unit = 1;
                switch (pItem.Graded)
                {
                    case 2:
                        _Unit = _UnitLevl / 100;
                        break;
                    case 3:
                        _Unit = _UnitLevl / 10000;
                        break;
                    case 4:
                        _Unit = _UnitLevl / 1000000;
                        break;
                    default:
                        _Unit = 1;
                        break;
                }


                int Titem = 0;
                // Children are taken in descending old FareCalID order. The first gets parent − 1
                // × unit and the next parent − 2 × unit, so the child that had the largest ID
                // stays nearest the parent.
                foreach (var item in (from m in pItem.cfChilds.Values orderby m.FareCalID descending select m))
                {
                    Titem++;
                    item.FareCalID = pItem.FareCalID - (Titem * _Unit);
                    // Each child's grade is rebuilt as one below its parent, and the recursion
                    // then uses that grade to pick the next, finer step.
                    item.Graded = pItem.Graded + 1;
                    if (item.cfChilds != null)
                    {
                        SetChildCalID(item);
                    }
                }
            }
        }

        /// <summary>
        /// 自身已经统一并完结 ,重新初始化CalID
        /// </summary>
        public void SetChildCalID1(cFareItem pItem)
        {
            if (pItem != null && pItem.cfChilds != null)
            {
                int _Unit = 1;
                switch (pItem.Graded)
                {
                    case 2:
                        _Unit = _UnitLevl / 100;
                        break;
                    case 3:
                        _Unit = _UnitLevl / 10000;
                        break;
                    case 4:
                        _Unit = _UnitLevl / 1000000;
                        break;
                    default:
                        _Unit = 1;
                        break;
                }

                int Titem = 0;
                foreach (var item in (from m in pItem.cfChilds.Values orderby m.FareCalID select m))
                {
                    Titem++;
                    item.FareCalID = pItem.FareCalID - ((99 - Titem) * _Unit);
                    item.Graded = pItem.Graded + 1;
                    if (item.cfChilds != null)
                    {
                        SetChildCalID1(item);
                    }
                }
            }
        }

        public void SetProModuls(cFareTab nTab)
        {
            if (nTab != null && nTab.cfItems != null)
            {

                // A single code width is read once and reused for every process entry's
                // ToProClass.
                int codeindex = fCodeWidth(22);
                foreach (cFareItem item in nTab.cfItems.Values)
                {
                    if (item.cfPros != null)
                        foreach (cFarePro p in item.cfPros)
                        {
                            // Entries without a module code are left untouched; for the others
                            // ProClass is derived from the code and ProModul mirrors it.
                            if (!string.IsNullOrEmpty(p.ProModulCode))
                            {
                                p.ProClass = p.ToProClass(codeindex);
                                p.ProModul = p.ProModulCode;
                            }
                        }
                }
            }
        }

        /// <summary>
        /// 重新关联表达式
        /// </summary>
        public void RenewFareExpres(cFareTab nTab, string sPartID, List<cFareExpre> aExpres)
        {
            try
            {

                if (nTab == null)
                    nTab = fareTab;
                if (nTab == null) return;


                List<cFareExpre> mRegExpres = GetObjectExpres(nTab, sPartID);
                if (mRegExpres != null)
                    RegainFareExpre(nTab, mRegExpres, true);

                if (aExpres != null)
                    RegainFareExpre(nTab, aExpres, false);

            }
            catch { }
        }

        /// <summary>
        /// 重新关联表达式
        /// </summary>
        public void RegainFareExpre(cFareTab nTab, List<cFareExpre> mRegExpres, bool IsDele)
        {
            try
            {
                if (mRegExpres == null)
                    return;

                if (nTab == null)
                    return;

                cFareExpre curExpre = null;
                foreach (cFareExpre mExpre in mRegExpres)
                {
                    curExpre = nTab.GetFareExpre(mExpre.Task, mExpre.ForMarkObj, mExpre.FareID);
                    if (curExpre != null)
                    {
                        if (IsDele)
                        {
                            if (curExpre != null)
                                curExpre.Deleted = true;
                        }
                        else
                        {
                            #region 方便查看
                            curExpre.ComType = mExpre.ComType;
                            curExpre.Explain = mExpre.Explain;
                            curExpre.Macro = mExpre.Macro;
                            curExpre.Used = mExpre.Used;
                            #endregion
                        }

                        cFareItem aItem = nTab.GetFareItem(curExpre.FareID);
                        if (aItem != null)
                        {
                            ReMarkCalculete(aItem.Levels, curExpre.Task);
                        }
                    }
                }
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// Plain pass-through to the g_adjust field.
        /// </summary>
        public int g_Adjust
        {
            get
            {
                int S = g_adjust;
                return S;
            }
            set { g_adjust = value; }
        }
        /// <summary>
        /// Does nothing without a project or once the project state has reached Gantt. It then
        /// repairs departments and tasks whose recorded cost state does not match their amounts,
        /// and raises state on the ones that need recalculation.
        /// </summary>
        public void AutoChange(bool CheckVer)
        {
            int nst = 14;
            try
            {
                if (NowProject == null) return;
                if (NowProject.gProgramState >= seldaNiaClassAlly.EngineWorkState.Gantt) return;



                // The program version is compared with the floor's Version. If the floor is newer
                // and the user answers Yes, the floor goes read-only and no state is repaired.
                if (CheckVer)
                {
                    int AppV = GetVerNumber(Application.ProductVersion.ToString());
                    if ((AppV < Version) && (MessageBox.Show("该工程版本创建高于当前程序版本。如果继续编辑，可能会造成数据的变化，建议您以只读方式打开或升级程序会再进行编辑。\n以只读方式打开吗？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes))
                    {
                        g_OnlyRead = true;
                        return;
                    }
                }


                #region 修正节点状态(注：只修正没有发生实质上的变化)
                if (fDepts == null) return;

                // Departments are walked in descending GUID order. The three checks run in
                // sequence, and a department flagged by an earlier check skips the later ones
                // because they require CerState 0.
                foreach (cDept aDept in (from m in fDepts.Values orderby m.GUID descending select m))
                {
                    if (aDept == null) continue;

                    // A department with a value but no ER is flagged: a fixed one gets CerState 1
                    // on itself only, otherwise the flag spreads to its whole subtree.
                    if (aDept.ER == null)
                    {
                        if (aDept.Amount != 0 || aDept.Ration != 0)
                        {
                            if (aDept.IsFixed)
                                aDept.CerState = 1;
                            else
                            {
                                SetDeptChanged(aDept);
                            }
                        }
                    }

                    //重新处理所有实质子节点为1的主节点为系数链，这里可能设置为输入状态
                    if ((aDept.CerState == 0) && (aDept.GetDeptDepth(null) > 0))
                    {
                        if ((aDept.Amount == 0) && (aDept.Ration == 0))
                        {
                            SetDeptChanged(aDept);
                        }
                    }


                    #region 修正介于其中的统计实质节点的主节点状态
                    // When CheckDeptSubRtion fails, the subs' Ration values are summed and
                    // compared with the department's own. Subs of 0.3 and 0.5 under 0.8 pass;
                    // under 0.7 the 0.1 gap reaches the 0.01 tolerance and the department is
                    // flagged.
                    if ((aDept.CerState == 0) && (!(CheckDeptSubRtion(aDept))))
                    {
                        double vMainR = 0;
                        foreach (cDept aSubDept in aDept.Subs)
                        {
                            vMainR += aSubDept.Ration;
                        }
                        if (Math.Abs(vMainR - aDept.Ration) >= 0.01)
                        {
                            SetDeptChanged(aDept);
                        }
                    }
                    #endregion
                }


                if (fTasks != null)
                    foreach (cTask aTask in fTasks.Values)
                    {
                        // A task not in the all-no-reg case with a zero Amount, or a task carrying
                        // a value without an ER, gets CerState 7, and its owning department's fare
                        // change is updated.
                        if (!aTask.IsAllDeptNoReg(false))
                        {
                            if (aTask.Amount == 0)
                            {
                                aTask.CerState = 7;
                                UpdateDeptFareChange(aTask.GetOwnerDept(-1), 0, true);
                            }
                        }
                        if ((aTask.Ration != 0 || aTask.Amount != 0) && aTask.ER == null)
                        {
                            aTask.CerState = 7;
                            UpdateDeptFareChange(aTask.GetOwnerDept(-1), 0, true);
                        }
                    }
                #endregion
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// Recursively sets CerState 1 and updates the fare change for the department and every
        /// descendant; null Subs ends a branch.
        /// </summary>
        private void SetDeptChanged(cDept cDept_1)
        {

            cDept_1.CerState = 1;
            UpdateDeptFareChange(cDept_1, 0, true);

            if (cDept_1.Subs != null)
                foreach (cDept aDept in cDept_1.Subs)
                {
                    SetDeptChanged(aDept);
                }
        }

        /// <summary>
        /// 取部门的分摊费用标记
        /// </summary>
        public string GetShareFareLabel(cDept vDept)
        {
            if (vDept == null)
                vDept = GetRootDept();
            if (vDept != null && vDept.FareValues != null)
            {
                foreach (cFareValue fValue in vDept.FareValues.Values)
                {
                    if (fValue.Value > 0 && fValue.ShareMark == "c")
                        return "c";
                }
            }
            return "a";
        }

        /// <summary>
        /// 数据文件路径
        /// </summary>
        public cDataPath g_DataPath { get { return cDataPath_0; } set { cDataPath_0 = value; } }

        /// <summary>
        /// 造价文件
        /// </summary>
        public cDataTable PathBillDB
        {
            get
            {
                // The bill table is looked up lazily the first time through, its header read
                // (GetBOQDBInfo), and the result is cached in billopendb.
                if (billopendb == null && (billopendb = GetAppiotDBTable(1, null)) != null)
                    billopendb.GetBOQDBInfo(this);
                // m_DBFloor is re-stamped on every read. If the lookup found nothing, billopendb
                // stays null and the next read tries again.
                if (billopendb != null)
                    billopendb.m_DBFloor = this;
                return billopendb;
            }
            set
            {
                // Whatever is assigned, including null, replaces the cached table; a non-null
                // table is then tied to this floor and its project.
                if (!object.ReferenceEquals(billopendb, value))
                    billopendb = value;
                if (billopendb != null)
                {
                    billopendb.NowProject = NowProject;
                    billopendb.m_DBFloor = this;
                }
            }
        }

        /// <summary>
        /// 定额文件
        /// </summary>
        public cDataTable CurrentDB
        {
            // Unlike PathBillDB there is no lazy lookup: this stays null until set through the
            // setter, SetRationDB or GetPathRationDB.
            get
            {
                if (gdataopendb != null)
                    gdataopendb.m_DBFloor = this;
                return gdataopendb;
            }
            set
            {
                if (!object.ReferenceEquals(gdataopendb, value))
                    gdataopendb = value;
                if (gdataopendb != null)
                {
                    gdataopendb.NowProject = NowProject;
                    gdataopendb.m_DBFloor = this;
                }
            }
        }

        /// <summary>
        /// 资源定额文件
        /// </summary>
        public cDataTable PathResourceDB
        {
            get
            {
                // Each read first reruns the resource search, which may replace rced through this
                // property's setter. If rced is still null, the first type-56 table is returned
                // without being cached.
                GetPathResuceDB("");
                cDataTable resourceopendb;
                if (rced != null)
                    resourceopendb = rced;
                else
                    resourceopendb = GetAppiotDBTable(56, null);
                return resourceopendb;
            }
            set
            {
                if (!object.ReferenceEquals(rced, value))
                    rced = value;
                if (rced != null)
                {
                    rced.m_DBFloor = this;
                    rced.NowProject = NowProject;
                }
            }
        }



        /// <summary>
        /// 设置算法文件(公式,资源定额文件,造价文件)
        /// </summary>
        public void SetRationDB(cDataTable mDBTable)
        {
            int nst = 4;
            try
            {
                if (mDBTable == null)
                    return;

                if (mDBTable.IsDamage)
                    return;

                if (mDBTable.m_DBFloor == null)
                    mDBTable.m_DBFloor = this;
                if (NowProject == null)
                    return;

                if (string.IsNullOrEmpty(mDBTable.VeryPath)) return;

                if (File.Exists(mDBTable.VeryPath))
                {
                    string nPath = "";
                    string sPath = "";
                    string extr = Path.GetExtension(mDBTable.VeryPath).ToLower();
                    switch (extr)
                    {
                        case ".dem":
                            {
                                if (CurrentDB != null) nPath = CurrentDB.VeryPath;
                                // Re-setting the table that is already current is a no-op; paths
                                // compare case-insensitively.
                                if (string.Compare(nPath, mDBTable.VeryPath, true) == 0) return;

                                // A ration table is adopted only when GetRaDBState passes, and the
                                // resource search then runs against the new current table and its
                                // folder.
                                if (mDBTable.GetRaDBState())
                                {
                                    this.CurrentDB = mDBTable;
                                    GetPathResuceDB(Path.GetDirectoryName(CurrentDB.VeryPath));
                                }
                                break;
                            }
                        case ".qdk":
                            {
                                // Reading PathBillDB here can trigger its lazy lookup before the
                                // comparison.
                                if (this.PathBillDB != null) nPath = this.PathBillDB.VeryPath;
                                if (string.Compare(nPath, mDBTable.VeryPath, true) == 0) return;

                                if (mDBTable.GetBOQDBInfo(this))
                                    this.PathBillDB = mDBTable;
                                break;
                            }
                        case ".clk":
                            {
                                sPath = Path.GetDirectoryName(mDBTable.VeryPath);

                                // The folder must contain fResTableDir at a position past the
                                // start; a match at index 0 or no match leaves the resource table
                                // unchanged.
                                if (sPath.IndexOf(fResTableDir) > 0)
                                    PathResourceDB = mDBTable;
                                break;
                            }
                    }
                }
            }
            catch (Exception E)
            {
                throw E;
            }
        }
        /// <summary>
        /// 设置造价库文件信息
        /// </summary>
        public void GetBillPath()
        {
            try
            {
                if (g_DataPath == null) return;

                if (g_DataPath.IncludedTables == null) return;

                // With PriceStyle 13 a table with Appoint 10 is tried first and then 0; any other
                // style tries 0 then 10.
                int[] NpriType = new int[2] { this.PriceStyle == 13 ? 10 : 0, this.PriceStyle == 13 ? 0 : 10 };

                for (int i = 0; i < 2; i++)
                {
                    // Each attempt assigns the Find result, possibly null, through the setter. The
                    // null check reads back through the getter, which after a null assignment runs
                    // its own type-1 lookup.
                    PathBillDB = g_DataPath.IncludedTables.Find(delegate(cDataTable m)
                    {
                        return m.Appoint == NpriType[i];
                    });
                    if (PathBillDB != null)
                    {
                        PathBillDB.m_DBFloor = this;
                        PathBillDB.NowProject = NowProject;
                        break;
                    }
                }
            }
            catch (Exception E)
            {
                throw E;
            }
        }
        /// <summary>
        /// 获取指定属性表
        /// </summary>
        public cDataTable GetAppiotDBTable(int nType, string nSpecialty)
        {
            try
            {
                if (g_DataPath == null)
                    return null;

                // nType is cast straight to TablesType. Any exception from the lookup returns
                // null.
                return g_DataPath.GetAppiontTableByCode((TablesType)nType, nSpecialty);
            }
            catch { return null; }
        }
        /// <summary>
        /// 设置或调用专业定额库
        /// </summary>
        public cDataTable GetTaskRationDB(string sRationCode, string sFactID)
        {

            if (g_DataPath == null) return null;
            if (g_DataPath.IncludedTables == null) return null;

            if (!string.IsNullOrEmpty(sRationCode))
                GetPathRationDB(sRationCode);
            if (CurrentDB == null)
                GetPathRationDB(sFactID);
            return CurrentDB;
        }

        /// <summary>
        /// 获取指定属性表
        /// </summary>
        public cDataTable GetAppointedDBTable(string sField, string sValue)
        {
            int nst = 15;
            try
            {
                if (g_DataPath == null)
                    return null;
                if (g_DataPath.IncludedTables == null)
                    return null;

                foreach (cDataTable sTable in g_DataPath.IncludedTables)
                {
                    switch (sField.ToUpper())
                    {
                        case "NAME":
                            if (string.Compare(sTable.Name, sValue, true) == 0)
                                return sTable;
                            break;
                        case "TYPE":
                            if ((int)sTable.oTabType == Convert.ToInt32(sValue))
                                return sTable;
                            break;
                        case "CODE":
                            if (string.Compare(sTable.Code, sValue, true) == 0)
                                return sTable;
                            break;
                        case "SPACIATY":
                            if (sTable.ExistSpacialty(sValue))
                                return sTable;
                            break;
                        case "PATH":
                            if (string.Compare(sTable.VeryPath, sValue, true) == 0)
                                return sTable;
                            break;
                        case "BILL":
                            if (string.Compare(sTable.LBOQ, sValue, true) == 0)
                                return sTable;
                            break;
                        case "OPEN":
                            if (sTable.IsOpen)
                                return sTable;
                            break;

                    }
                }
                return null;
            }
            catch { return null; }
        }

        /// <summary>
        /// 获取资源定额库
        /// </summary>
        public void GetPathResuceDB(string sPath)
        {
            int nst = 12;
            try
            {
                string codeid = "";      //传过来库的整理代码

                if (CurrentDB != null)
                {
                    // A ration table that holds its own resource table is used directly as the
                    // resource table.
                    if (CurrentDB.GetHaveTable("Resouce"))
                    {
                        PathResourceDB = CurrentDB;
                        return;
                    }
                    else
                        codeid = CurrentDB.dbvar;
                }
                else if (!string.IsNullOrEmpty(sPath))
                {
                    // Without a current table, the match key is the number text taken from the
                    // folder path.
                    codeid = sPath.GetNumberText(0);
                }


                if (rced != null)
                {
                    if (rced.dbvar == codeid) return;
                    // With an empty sPath, IndexOf returns 0, so any existing rced ends the search
                    // here.
                    if (rced.Name.IndexOf(sPath) >= 0) return;         //20090213 增加
                }

                if (g_DataPath == null)                                   //可能无
                    return;

                cDataTable CurrResBase = null;
                // Scans type-56 tables in list order and takes the first one whose dbvar equals
                // the key or whose name contains sPath. If none matches, the first type-56 table
                // seen is used.
                foreach (cDataTable mdata in g_DataPath.IncludedTables.Where(m => (int)m.oTabType == 56))
                {
                    if (CurrResBase == null)
                        CurrResBase = mdata;
                    if (mdata.dbvar == codeid)
                    {
                        PathResourceDB = mdata;
                        return;
                    }
                    if (!string.IsNullOrEmpty(sPath) && (mdata.Name.IndexOf(sPath) >= 0))
                    {
                        PathResourceDB = mdata;
                        return;
                    }

                }

                if (CurrResBase != null)
                {
                    PathResourceDB = CurrResBase;
                }

            }
            catch { }
        }


        /// <summary>
        /// Empty codes are ignored, and codes longer than one character are passed through
        /// GetPureChart first. The table is replaced only when the code differs case-insensitively
        /// from the current table's code and a Fare table exists for it; otherwise CurrentDB is
        /// left alone.
        /// </summary>
        public void GetPathRationDB(string sCode)
        {
            try
            {
                if (string.IsNullOrEmpty(sCode))
                    return;

                if (sCode.Length > 1)
                    sCode = (sCode.GetPureChart(false));


                bool bRes = false;
                if (CurrentDB == null)
                    bRes = true;
                else
                    bRes = (string.Compare(CurrentDB.Code, sCode, true) != 0);


                if (bRes)
                {
                    cDataTable tmRation = GetAppiotDBTable((int)TablesType.Fare, sCode);
                    if (tmRation != null)
                    {
                        CurrentDB = tmRation;
                    }
                }

            }
            catch { }
        }


        /// <summary>
        /// 取部门的归口专业
        /// </summary>
        public string GetFareSpecialty(cDept eDept)
        {
            try
            {
                if (eDept == null)
                    eDept = GetRootDept();
                if (eDept == null)
                    return "";

                cDept pDept = eDept.GetParentDept(null);
                while (pDept != null)
                {
                    if (pDept.Levels < 50 || (!String.IsNullOrEmpty(pDept.Specialty)))
                        break;
                    pDept = pDept.GetParentDept(null);
                }
                // If the walk runs past the top, the job state of the original department is used.
                // An ancestor that stopped the walk only by its level returns its own Specialty,
                // which may be empty.
                if (pDept == null)
                    return GetNodeJobState(eDept.GUID, false);
                else
                    return pDept.Specialty;
            }
            catch { }
            return "";
        }


        /// <summary>
        /// Sets the persistence flag on every included table, and closes each table's connection
        /// when the flag is false.
        /// </summary>
        public void SetPersistent(bool bool_0)
        {
            if (g_DataPath != null && g_DataPath.IncludedTables != null)
            {
                foreach (cDataTable mTable in g_DataPath.IncludedTables)
                {
                    mTable.dbPersistent = bool_0;
                    if (!mTable.dbPersistent)
                    {
                        mTable.DoCloseDbConnection();
                    }
                }
            }
        }

        /// <summary>
        /// 当前报价是否为锁定状态
        /// </summary>
        public bool CheckOnlyRead(bool NoProce)
        {
            try
            {
                if (g_OnlyRead)
                    return true;

                if (!NoProce)
                {
                    if (OpenProces != null)
                        return GetProceLock(OpenProces, false);
                }

                return false;
            }
            catch (Exception E)
            {
                throw E;
            }
        }

        /// <summary>
        /// 当前报价文件是否存在费用状态变化未统计的节点
        /// </summary>
        public int GetChangeFare()
        {
            if (g_OnlyRead)
                return 0;

            if (fDepts == null)
                return 0;

            #region 部门遍历是否存在费用状态改变的
            foreach (cDept eDept in fDepts.Values)
            {
                if (eDept == null) continue;

                if (IsIllDept(eDept)) continue;

                if (eDept.CerState > 0)
                {
                    // A flagged department or task that is not allowed to calculate has its
                    // CerState cleared to 0 as a side effect, and the scan goes on.
                    if (!AllowCalculateFare(eDept))
                    {
                        eDept.CerState = 0;
                        continue;
                    }
                    return eDept.CerState;
                }
            }
            #endregion

            #region 任务遍历 是否存在费用状态改变的
            if (fTasks != null)
                foreach (cTask eTask in fTasks.Values)
                {
                    if (eTask == null) continue;

                    if (IsIllTask(eTask)) continue;

                    if (eTask.CerState > 0)
                    {
                        if (!AllowCalculateFare(eTask))
                        {
                            eTask.CerState = 0;
                            continue;
                        }

                        return eTask.CerState;
                    }
                }
            #endregion
            return 0;
        }

        #region 状态
        /// <summary>
        /// 设置费用状态
        /// </summary>
        public void SetChangeForm(int int_0, int vChange, bool OnlySelf)
        {
            if (int_0 >= 0 && int_0 < 9)
            {
                if (vChange == 0) OnlySelf = true;

                if (OnlySelf)
                {
                    if ((vChange <= 0) || (vChange > changeform[int_0]))  //局部链接
                        changeform[int_0] = vChange;
                }
                else
                {
                    for (int i = int_0; i < 9; i++)
                    {
                        if (changeform[i] < vChange)
                            changeform[i] = vChange;
                    }
                }
            }
        }


        /// <summary>
        /// 取费用状态
        /// </summary>
        public int GetChangeForm(int int_0)
        {
            // Reads only indexes 0 through 5; any other index, including 6 to 8, which
            // SetChangeForm can write, reads as 0.
            if ((int_0 >= 0) && (int_0 < 6))
                return changeform[int_0];
            else
                return 0;
        }

        #endregion

        #region 费用格式
        /// <summary>
        /// 受年度影响部门的输入类型
        /// </summary>
        public EInputType GetInpuType(cDept nDept)
        {
            // For Val900 and later floors the type comes from department depth: 100 or more is I,
            // 50 to 99 is E, and below 50 is M. A missing root department yields the cast value
            // −1.
            if (Version >= (int)EVer.Val900)
            {

                if (nDept == null)
                    nDept = GetRootDept();

                if (nDept != null)
                {
                    int iDev = nDept.GetDeptDepth(0);
                    if (iDev >= 100)
                        return EInputType.I;
                    else if (iDev >= 50)
                        return EInputType.E;
                    else
                        return EInputType.M;
                }
                else
                    return (EInputType)( - 1);
            }
            else
            {
                // Older floors ignore the department and map cost code 18: 0 is E, 1 is I, and
                // anything else is M.
                switch (fCostCode(18))
                {
                    case 0:
                        return EInputType.E;
                    case 1:
                        return EInputType.I;
                    default:
                        return EInputType.M;
                }
            }
        }
        /// <summary>
        /// 取部门的费用计算类型
        /// </summary>
        /// <param name="nDept">部门</param>
        public int GetFareType(cDept nDept)
        {
            if (nDept == null)
                nDept = GetRootDept();

            // As GetInpuType, by the floor's Version. For older floors, or when no department is
            // found, g_CostVer is returned.
            if ((nDept != null) && (Version >= (int)EVer.Val900))
            {
                if (nDept == null)
                    nDept = GetRootDept();

                if (nDept != null)
                {
                    // The depth bands match GetInpuType: 100 or more gives 1 (I), 50 to 99 gives 2
                    // (E), and below 50 gives 0 (M).
                    int iDev = nDept.GetDeptDepth(0);
                    if (iDev >= 100)
                        return 1;
                    else if (iDev >= 50)
                        return 2;
                    else
                        return 0;
                }
                else
                    return 0;
            }
            else
                return g_CostVer;
        }
        #endregion
    }
}
