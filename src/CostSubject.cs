/*
 * Holds one cost subject of a project: its child plan entries, CommonID and name, responsible
 * user, start and finish dates, process list and cost filings. AddFiling deduplicates through
 * FindFiling and links each newly added filing back to this subject and its project. Assigning
 * g_Filings clears ActiveFiling, which FindFiling(int) returns when no ID matches. AddPlanMouth
 * deduplicates plan entries by data type and PlanKey and numbers new ones from MaxPlanID.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using cJKTools;
using cJkBasicObject;
using cJKBasicPart;

namespace evroLio
{
    /// <summary>
    /// 工程科目类，KTJ和ZX文件关联方式方式
    /// </summary>
    [Serializable]
    public class CostSubject
    {
        public CostSubject()
        {
        }

        /// <summary>
        /// Links the subject to its project, which IsDBManager and FindFiling read.
        /// </summary>
        public CostSubject(CostProject gProject)
        {
            NowProject = gProject;
        }

        /// <summary>
        /// The finalizer only drops the filing and child plan lists and ignores any error.
        /// </summary>
        ~CostSubject()
        {
            try
            {
                g_Filings = null;
                g_PlanChild = null;
            }
            catch
            {
            }
        }

        private CostProject nowproject = null;
        /// <summary>
        /// 必须是所属的工程科目
        /// </summary>
        public CostProject NowProject
        {
            get
            {
                return nowproject;
            }
            set
            {
                nowproject = value;
            }
        }

        #region =================下级科目清单信息==============

        /// <summary>
        /// 下级科目列表
        /// </summary>
        public List<cBasicPlan> g_planchild = null;

        public List<cBasicPlan> g_PlanChild
        {
            get
            {
                return g_planchild;
            }
            set
            {
                g_planchild = value;
            }
        }

        #endregion =================下级科目清单信息==============

        #region==============单位工程属性===============

        /// <summary>
        /// 单位工程指针ID
        /// </summary>
        private int commonid = 0;
        private string commonname = "";
        public int CommonID
        {
            get
            {
                return commonid;
            }
            set
            {
                commonid = value;
            }
        }
        public string CommonName
        {
            get
            {
                return commonname;
            }
            set
            {
                commonname = value;
            }
        }

        #region==========业主、技术负责人、发包================
        /// <summary>
        /// 公司的负责，项目经理或法人
        /// </summary>
        private int dutyuser = 0;
        public int DutyUser
        {
            get
            {
                return dutyuser;
            }
            set
            {
                dutyuser = value;
            }
        }
        /// <summary>
        /// 是否为数据库管理员
        /// </summary>
        public bool IsDBManager()
        {
            if (NowProject == null)
            {
                return false;
            }
            if (NowProject.NowLock == null)
            {
                return false;
            }
            // True only when the project's lock object, cast to cErpBase, has an ID equal to
            // DutyUser; a missing project or lock gives false.
            return (((cErpBase)NowProject.NowLock).ID == DutyUser);
        }
        /// <summary>
        /// 本专业的负责人,采用人员选择
        /// </summary>
        private string areaname = "";

        public string AreaName
        {
            get
            {
                return areaname;
            }
            set
            {
                if (areaname != value)
                {
                    areaname = value;

                }

            }
        }

        /// <summary>
        /// 设计单位
        /// </summary>
        private string ownername = "";

        public string OwnerName
        {
            get
            {
                return ownername;
            }
            set
            {
                ownername = value;
            }
        }

        /// <summary>
        /// 分包合同的编号
        /// </summary>
        private string ucontract = "";

        public string uContract
        {
            get
            {
                return ucontract;
            }
            set
            {
                // The comparison ignores case, so a value that differs only in letter case leaves
                // the stored contract number unchanged.
                if (string.Compare(ucontract, value, true) != 0)
                {
                    ucontract = value;

                }

            }
        }
        #endregion==========业主、技术负责人、发包================


        #region==============开工日期、竣工日期=============

        /// <summary>
        ///单位工程开工
        /// </summary>
        private DateTime startdate = DateTime.MinValue;

        public DateTime StartDate
        {
            get
            {
                // Reading an unset start date fixes it to the current time, so the first read
                // decides the stored value.
                if (startdate == DateTime.MinValue)
                {
                    startdate = DateTime.Now;
                }

                return startdate;
            }
            set
            {
                startdate = value;

            }
        }

        /// <summary>
        ///单位工程竣工
        /// </summary>
        private DateTime finishDate = DateTime.MinValue;

        public DateTime FinishDate
        {
            get
            {
                // The finish date is clamped on read against the start date field, not the
                // property, so it has no effect until a start date is set or StartDate has been
                // read.
                if (finishDate < startdate)
                {
                    finishDate = startdate;
                }
                return finishDate;
            }
            set
            {
                finishDate = value;

            }
        }

        #endregion==============开工日期、竣工日期=============

        #endregion==============单位工程属性===============

        #region========施工工序过程=======
        /// <summary>
        /// 一个单位工程的施工工序过程
        /// </summary>
        private List<cJkProces> m_taskproces = null;

        public List<cJkProces> m_TaskProces
        {
            get
            {
                return m_taskproces;
            }
            set
            {
                m_taskproces = value;
            }
        }
        #endregion========施工工序过程=======

        #region=========成本分析的相关信息========
        /// <summary>
        /// 成本分析信息
        /// </summary>
        private List<CostFiling> g_filings = null;

        public List<CostFiling> g_Filings
        {
            get
            {
                return g_filings;
            }
            set
            {
                g_filings = value;
                // Replacing the list clears ActiveFiling, so a previously active filing is not
                // carried over to the new list.
                ActiveFiling = null;
            }
        }

        private CostFiling activefiling = null;
        public CostFiling ActiveFiling
        {
            get
            {
                return activefiling;
            }
            set
            {
                activefiling = value;
            }
        }

        /// <summary>
        /// 加入新的月份
        /// </summary>
        /// <param name="nfile">月份信息</param>
        /// <returns></returns>
        public CostFiling AddFiling(CostFiling nfile)
        {
            try
            {
                // Null input gives null; a filing FindFiling already finds is returned instead of
                // the argument, so callers should use the returned object.
                if (nfile == null)
                {
                    return null;
                }
                if (g_Filings == null)
                {
                    g_Filings = new List<CostFiling>();
                }
                CostFiling mNew = FindFiling(nfile);
                if (mNew == null)
                {
                    g_Filings.Add(nfile);
                    // Only newly added filings get their project and parent subject set.
                    nfile.NowProject = this.NowProject;
                    nfile.ParentSubject = this;
                    return nfile;
                }
                return mNew;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        ///在集合中移除该期间
        /// </summary>
        /// <param name="mFiling">期间集合</param>
        public void RemoveFiling(CostFiling mFiling)
        {
            try
            {
                if (mFiling == null)
                {
                    return;
                }
                if (g_Filings != null)
                {
                    // Removing a filing leaves ActiveFiling unchanged even if it was the removed
                    // one.
                    g_Filings.Remove(mFiling);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 查找指定的月份
        /// </summary>
        /// <param name="nfile"></param>
        /// <returns></returns>
        public CostFiling FindFiling(CostFiling nfile)
        {
            if (g_Filings == null)
            {
                return null;
            }
            foreach (CostFiling mFile in g_Filings)
            {
                // In the network environment filings match by ID, otherwise by project name and
                // directory, both compared case-insensitively; NowProject must be set once the
                // list has entries.
                if (NowProject.gWorkEnvironment == cJKBasicKey.seldaNiaClassAlly.UserWorkEnvironment.Network)
                {
                    if (mFile.ID == nfile.ID)
                    {
                        return mFile;
                    }
                    continue;
                }
                if (string.Compare(mFile.PjName, nfile.PjName, true) == 0)
                {
                    if (string.Compare(mFile.g_Directory, nfile.g_Directory, true) == 0)
                    {
                        return mFile;
                    }
                }
            }
            return null;
        }

        public CostFiling FindFiling(int PeriID)
        {
            if (g_Filings == null)
            {
                return null;
            }
            foreach (CostFiling mFile in g_Filings)
            {
                if (mFile.ID == PeriID)
                {
                    return mFile;
                }
            }
            // An unknown ID returns ActiveFiling rather than null, and ActiveFiling may itself be
            // null.
            return ActiveFiling;
        }

        #endregion=========成本分析的相关信息========

        #region==========计划数据处理==========
        /// <summary>
        /// 列入当前计划中的月份
        /// </summary>
        /// <param name="vMouth">月份数据</param>
        /// <returns>返回月份项目</returns>
        public int AddPlanMouth(cBasicPlan vMouth, PlanDataType pDataType)
        {
            try
            {
                // Null input returns -1; otherwise the ID of the matching or newly added entry is
                // returned.
                if (vMouth == null)
                {
                    return -1;
                }
                if (g_PlanChild == null)
                {
                    g_PlanChild = new List<cBasicPlan>();
                }
                cBasicPlan eFind = null;

                // The scan also raises MaxPlanID to the highest existing ID, so new numbers follow
                // IDs assigned elsewhere; when several entries share the data type and PlanKey,
                // the last one wins.
                foreach (cBasicPlan eP in g_PlanChild)
                {
                    if (MaxPlanID < eP.ID)
                    {
                        MaxPlanID = eP.ID;
                    }
                    if ((eP.g_DataType == vMouth.g_DataType) && (eP.PlanKey == vMouth.PlanKey))
                    {
                        eFind = eP;
                    }
                }
                if (eFind != null)
                {
                    return eFind.ID;
                }
                // Only entries with ID 0 are numbered. With CommonID 12 and a highest ID of 3, the
                // entry gets ID 4 and PlanKey "12#4", and a Total data type is replaced by
                // pDataType. Entries with a nonzero ID are added as given.
                if (vMouth.ID == 0)
                {
                    MaxPlanID = MaxPlanID + 1;
                    vMouth.ID = MaxPlanID;
                    if (vMouth.g_DataType == PlanDataType.Total)//默认为总工程量
                    {
                        vMouth.g_DataType = pDataType;
                    }
                    vMouth.PlanKey = this.CommonID.ToString() + "#" + MaxPlanID.ToString();
                }
                g_PlanChild.Add(vMouth);
                return vMouth.ID;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Highest plan ID seen so far; it only grows and is kept between calls.
        /// </summary>
        private int MaxPlanID = 0;


        #endregion==========计划数据处理==========
    }
}
