/*
 * Groups several pricing files (cValidFloor objects) into one cost filing and holds the
 * filing-level details: names, dates, flow state, participating organisations and totals. Floors
 * come in through AddCostFloor. That happens directly, through the ActiveFloor setter, or through
 * ReadResultCloudXML, which fetches XML through the project's web helper and hands the root to
 * ReadFloorFromXML to build a floor. Several values (directory, connection type, PjType, active
 * floor) fall back to the first child floor when the filing has none of its own. Cost, fare, area
 * and size figures are summed over the child floors, and most descriptive setters set SaveState to
 * NeedSaveInfor only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using cJKBasicDB;
using cJKBasicPart;
using cJKBasicTableMould;
using cJkBasicObject;
using System.Windows.Forms;
using cJKTools;
using System.IO;

namespace evroLio
{
    /// <summary>
    /// Fields marked NonSerialized (analysis dictionaries, fare table, child floor list, attachment
    /// folder) are left out of binary serialization, so a deserialized filing has them null until
    /// they are set again.
    /// </summary>
    [Serializable]
    public class CostFiling
    {
        public CostFiling()
        { 
        
        }
        /// <summary>
        /// Releases the references to child floors, analysis data, fare table, attachment folder
        /// and XML document when the object is finalized.
        /// </summary>
        ~CostFiling()
        {
            g_ChildFloors = null;
            AnanlyRes = null;
            AnanlyCatas = null;
            AnalyTab = null;
            gAttachDir = null;
            m_DocXML = null;
        }
        #region 初始化属性定义

        /// <summary>
        /// xml文档对象，原始数据
        /// </summary>
        private cReadWriteXML m_DocXML = null;
        int id = 0;
        /// <summary>
        ///索引编号
        /// </summary>
        public int ID { get { int result = (id); return result; } set { id = (value); } }
        int commonid = 0;
        /// <summary>
        /// 统一编号
        /// </summary>
        public int CommonID { get { int result = (commonid); return result; } set { commonid = (value); } }
        /// <summary>
        /// Project set directly on this filing; the NowProject getter falls back to the parent
        /// subject when this is null, and AddCostFloor fills it from a floor when neither gives a
        /// project.
        /// </summary>
        CostProject nowproject = null;
        /// <summary>
        ///所属项目
        /// </summary>
        public CostProject NowProject
        {
            get
            {
                // A filing without its own project takes the one resolved by its parent subject,
                // so the lookup can climb several levels before it returns null.
                if (nowproject == null && parentsubject != null)
                    return parentsubject.NowProject;
          
                return nowproject;
            }
            set { nowproject = value; }
        }
        CostSubject parentsubject = null;
        /// <summary>
        /// 上级目录
        /// </summary>
        public CostSubject ParentSubject { get { CostSubject result = (parentsubject); return result; } set { parentsubject = (value); } }
        JMDataType g_datatype = (JMDataType)0;
        /// <summary>
        /// 计价文件的数据类型
        /// </summary>
        public JMDataType g_DataType
        {
            get
            {
                JMDataType result = (g_datatype);
                return result;
            }
            set
            {
                // Only a real change touches SaveState, so assigning the current data type again
                // leaves the save state as it was.
                if(g_datatype!=value)
                {
                    g_datatype = value;
                    this.SaveState = 6;
                }
            }
        }
        int vorder = 0;
        /// <summary>
        ///查看某个单元时的次序类别
        /// </summary>
        public int vOrder
        {
            get { int result = (vorder); return result; }
            set
            {
                // Same change check as the other tracked setters: setting the order it already
                // holds does not mark the filing for saving.
                if (vorder != value)
                {
                    vorder = (value);
                    SaveState = (int)EnmDataSaveState.NeedSaveInfor;
                }
            }
        }
        string g_directory = "";
        /// <summary>
        /// 存放所有计价文件的相对路径，是保存一次性打开的文件组共同所在的目录路径
        /// </summary>
        public string g_Directory
        {
            set
            {
                g_directory = value;
            }
            // An explicitly assigned directory wins; otherwise the folder of the first floor whose
            // path is non-empty is used, e.g. a floor at D:\work\a.mdb yields D:\work.
            get
            {
                if(!string.IsNullOrEmpty(g_directory))
                {
                    return g_directory;
                }
                else
                {
                    if (g_ChildFloors != null)       /// 如果至少有一个计价文件
                    {
                        if (g_ChildFloors.Count > 0)
                        {
                            foreach (cValidFloor mcostfloor in g_ChildFloors)
                            {
                                if (!string.IsNullOrEmpty(mcostfloor.GetFilePath()))
                                {
                                    return Path.GetDirectoryName(mcostfloor.GetFilePath());
                                }
                            }

                        }
                    }
                    // Reached when there are no floors or none of them has a file path.
                    return "";
                }
            }
        }
        string dbconntype = "";
        /// <summary>
        ///数据库的类型
        /// </summary>
        public string DBConnType
        {
            // The first floor's connection type is cached into dbconntype the first time it is
            // read while empty; after that the cached value is returned even if the floors change.
            get
            {
                if (string.IsNullOrEmpty(dbconntype))
                {
                    if (this.g_ChildFloors != null)       /// 如果至少有一个计价文件
                    {
                        if (this.g_ChildFloors.Count > 0)
                        {
                            dbconntype = this.g_ChildFloors[0].GetDBConnType();
                        }
                    }
                }
                string vresult = dbconntype;
                return vresult;
            }
            set
            {
                // The comparison ignores case, so setting "XML" over "xml" counts as no change and
                // the floors are not updated.
                if (string.Compare(dbconntype, value, true) != 0)
                {
                    dbconntype = value;

                    if (this.g_ChildFloors != null)       /// 如果至少有一个计价文件
                    {
                        // A real change is pushed to every child floor, keeping all floors on the
                        // filing's connection type.
                        foreach (cValidFloor mCostFloor in g_ChildFloors)
                        {
                            mCostFloor.SetDBConnType(dbconntype);
                        }
                    }//设置计价文件
                }
            }
        }
        DateTime startdate = DateTime.MinValue;
        /// <summary>
        ///开始日期
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                // An unset start date becomes the current time on first read and is stored, so
                // later reads return that same moment.
                if (startdate == DateTime.MinValue)
                {
                    startdate = DateTime.Now;
                }
                DateTime result = (startdate); return result;
            }
            set { startdate = (value); }
        }
        DateTime finishDate = DateTime.MinValue;
        /// <summary>
        ///完成日期
        /// </summary>
        public DateTime FinishDate
        {
            get
            {
                // The clamp compares with the raw startdate field, so a finish date earlier than
                // the start (start on the 10th, finish on the 5th) is raised to the start and
                // stored.
                if (finishDate < startdate)
                {
                    finishDate = startdate;
                }
                DateTime result = (finishDate); return result;
            }
            set { finishDate = (value); }
        }
        DateTime indate = DateTime.MinValue;
        /// <summary>
        ///前次录入日期
        /// </summary>
        public DateTime InDate { get { DateTime result = (indate); return result; } set { indate = (value); } }
        string speciality = "";
        /// <summary>
        ///造价类型(土建、给排水、暖气电气)
        /// </summary>
        public string Speciality { get { string result = (speciality); return result; } set { speciality = (value); } }
        int scheduleid = 0;
        /// <summary>
        ///审计的计划编号
        /// </summary>
        public int ScheduleID { get { int result = (scheduleid); return result; } set { scheduleid = (value); } }
        int flowstate = 0;
        /// <summary>
        ///所处内部审计环节
        /// </summary>
        public int FlowState { get { int result = (flowstate); return result; } set { flowstate = (value); } }
        
        int gmouldid = 0;
        /// <summary>
        ///造价格式 
        /// </summary>
        public int gMouldID { get { int result = (gmouldid); return result; } set { gmouldid = (value); } }
        string dutyuser = "";
        /// <summary>
        ///作者
        /// </summary>
        public string DutyUser { get { string result = (dutyuser); return result; } set { dutyuser = (value); } }
        /// <summary>
        /// Plain storage with no change check of its own; the tracked setters of this class write
        /// NeedSaveInfor into it.
        /// </summary>
        int savestate = 0;
        /// <summary>
        ///保存记录状态
        /// </summary>
        public int SaveState { get { int result = (savestate); return result; } set { savestate = (value); } }
        string pjname = "";
        /// <summary>
        ///项目名称
        /// </summary>
        public string PjName
        {
            get { string result = (pjname); return result; }
            set
            {
                if (pjname != value)
                {
                    pjname = (value);
                    SaveState = (int)EnmDataSaveState.NeedSaveInfor;
                }
            }
        }
        int g_buildUserid = 0;
        /// <summary>
        /// 建立人ID
        /// </summary>
        public int g_BuildUserID
        {
            get { int result = (g_buildUserid); return result; }
            set
            {
                if (g_buildUserid != value)
                {
                    g_buildUserid = (value);
                    SaveState = (int)EnmDataSaveState.NeedSaveInfor;
                }
            }
        }//数据建立时的用户姓名，权限等

        string g_buildusername = "";
        /// <summary>
        /// 建立人名称
        /// </summary>
        public string g_BuildUserName { get { string result = (g_buildusername); return result; } set { g_buildusername = (value); } }
        /// <summary>
        /// Values of 100 and above also make gOnlyRead true and make GetTolCollectFare and GetJZMJ
        /// return the stored CostTotal and tolArea instead of recomputing.
        /// </summary>
        int gflowstate = 0;
        /// <summary>
        ///完成状态，如草时1，正式100，完成送审150，要求退回300，退回100
        /// </summary>
        public int gFlowState
        {
            get { int result = (gflowstate); return result; }
            set
            {
                if (gflowstate != value)
                {
                    gflowstate = (value);
                    SaveState = (int)EnmDataSaveState.NeedSaveInfor;
                }
            }
        }
        string explainmark = "";
        /// <summary>
        ///业务说明，记录此次造价所处阶段的说明
        /// </summary>
        public string ExplainMark
        {
            get { string result = (explainmark); return result; }
            set
            {
                if (explainmark != value)
                {
                    explainmark = (value);
                    SaveState = (int)EnmDataSaveState.NeedSaveInfor;
                }
            }
        }
        byte g_habitus = 0;
        /// <summary>
        ///from [Project]:[gHabitus] 记录形体，负责界面动态调整 
        /// </summary>
        public byte g_Habitus { get { byte result = (g_habitus); return result; } set { g_habitus = (value); } }
        bool gonlyread = false;
        /// <summary>
        ///是否为只读性质
        /// </summary>
        public bool gOnlyRead
        {
            get {
                // Flow state takes priority: at 100 or above the filing reads as read-only
                // whatever was assigned, so the stored flag only matters below 100.
                if (gFlowState >= 100)
                    return true;

                bool result = (gonlyread); return result; }
            set {
                if (gonlyread != value)
                {
                    gonlyread = (value);
                }
            }
        }
        bool isdelete = false;
        /// <summary>
        /// 标志此计价文件已经物理删除
        /// </summary>
        public bool IsDelete { get { bool result = (isdelete); return result; } set { isdelete = (value); } }

        string shortpathname = "";
        /// <summary>
        /// 文件的短路径
        /// </summary>
        public string ShortPathName { get { string result = (shortpathname); return result; } set { shortpathname = (value);} }

        /// <summary>
        /// 设置造价文件的其它属性，如建设单位
        /// </summary>
        /// <param name="skey">属性关键字，键名，SubjectConst.Spider 的定义key = new string[] { "ZXDW", "SJDW", "JLDW", "CBDW", "JFDW" };</param>
        /// <param name="sValue">属性数据</param>
        public void SetAttribute(string skey, string sValue)
        {
            // Each recognised key goes through the matching property setter, so its
            // case-insensitive change check and save marking apply; ZXDW and unknown keys are
            // ignored.
            switch (skey)
            {
                case "ZXDW":  /// 暂时不用
                    break;
                case "SJDW":
                    {
                        uDesign = sValue;
                    }
                    break;
                case "JLDW":
                    {
                        uSupervisor = sValue;
                    }
                    break;
                case "CBDW":
                    {
                        uContract = sValue;
                    }
                    break;
                case "JFDW":
                    {
                        OwnerName = sValue;
                    }
                    break;
                default:
                    break;
            }//设置计价文件
        }
        string ownername = "";  /// 建设单位名称
        /// <summary>
        /// 发包方
        /// </summary>
        public string OwnerName
        {
            get { string result = (ownername); return result; }
            set
            {
                // Because the comparison ignores case, a new value that differs only in letter
                // case is neither stored nor flagged for saving.
                if (string.Compare(ownername, value, true) != 0)
                {
                    ownername = (value);
                    SaveState = (int)EnmDataSaveState.NeedSaveInfor;
                }
            }
        }//建设单位名称
        string ucontract = "";
        /// <summary>
        /// 施工单位
        /// </summary>
        public string uContract
        {
            get { string result = (ucontract); return result; }
            set
            {
                if (string.Compare(ucontract, value, true) != 0)
                {
                    ucontract = (value);
                    SaveState = (int)EnmDataSaveState.NeedSaveInfor;
                }
            }
        }//承包单位

        string usupervisor = "";
        /// <summary>
        /// 监理单位
        /// </summary>
        public string uSupervisor
        {
            get { string result = (usupervisor); return result; }
            set
            {
                if (string.Compare(usupervisor, value, true) != 0)
                {
                    usupervisor = (value);
                    SaveState = (int)EnmDataSaveState.NeedSaveInfor;
                }
            }
        }

        string udesign = "";
        /// <summary>
        /// 设计单位
        /// </summary>
        public string uDesign
        {
            get { string result = (udesign); return result; }
            set
            {
                if (string.Compare(udesign, value, true) != 0)
                {
                    udesign = (value);
                    SaveState = (int)EnmDataSaveState.NeedSaveInfor;
                }
            }
        }


        string statistics = "";
        /// <summary>
        /// 统计工程实例
        /// </summary>
        public string Statistics
        {
            get { string result = (statistics); return result; }
            set
            {
                statistics = (value);
            }
        }
        string projectkey = "";
        /// <summary>
        /// 工程指纹
        /// </summary>
        public string ProjectKey
        {
            get { string result = (projectkey); return result; }
            set
            {
                projectkey = (value);
            }
        }
        double costtotal = 0;
        /// <summary>
        /// 工程价款
        /// </summary>
        public double CostTotal { get { double result = (costtotal); return result; } set { costtotal = (value); } }

        double tolarea = 0;
        /// <summary>
        /// 面积
        /// </summary>
        public double tolArea { get { double result = (tolarea); return result; } set { tolarea = (value); } }
        string engineertype = "";
        /// <summary>
        ///工程类型
        /// </summary>
        public string EngineerType
        {
            get { string result = (engineertype); return result; }
            set
            {
                // The variant spelling is stored as the other form, so both inputs read back as
                // the same engineering type.
                if (string.Compare("其他", value, true) == 0)
                {
                    value = engineertype = "其它";
                    return;
                }
                engineertype = value;
            }
        }
        string structtype = "";
        /// <summary>
        ///结构类型
        /// </summary>
        public string StructType { get { string result = (structtype); return result; } set { structtype = (value); } }
        string phasestate = "";
        /// <summary>
        ///xml中记录的阶段
        /// </summary>
        public string PhaseState { get { string result = (phasestate); return result; } set { phasestate = (value); } }
        int pjtype = 0;
        /// <summary>
        /// 造价计价文件的类型
        /// 0:无明细类型，1：单位工程，2：不可工料机材，3：可变工料材结构，4：存在单价调整文件
        /// </summary>
        public int PjType
        {
            get
            {
                
                // Returns the type of the first child floor only, since the loop returns on its
                // first pass; with no floors, or a null list, the result is 0.
                if (this.g_ChildFloors != null)       /// 如果至少有一个计价文件
                {
                    foreach (cValidFloor mcostfloor in g_ChildFloors)
                    {
                        return mcostfloor.GetPjType();
                    }
                }
                return 0;
            }
            set { pjtype = (value); }
        }
        /// <summary>
        /// Keyed by material code, as the property comment describes; not serialized, so it must be
        /// rebuilt after deserialization.
        /// </summary>
        [NonSerialized]
        Dictionary<string, vResource> ananlyres = null;
        /// <summary>
        ///所有的工料机对象的集合， （根据物料编码作为单项键），
        ///状态:2.0已实现，需在计价文件转入工程汇总时要加上所有工料机的操作
        ///已经转入汇总计算，
        /// </summary>
        public Dictionary<string, vResource> AnanlyRes
        {
            get { Dictionary<string, vResource> result = (ananlyres); return result; }
            set { ananlyres = (value); }
        }
        [NonSerialized]
        /// <summary>
        ///计价文件的分析数据，只能在使用时创建
        /// </summary>
        public Dictionary<string, cServeBranch> ananlycatas = null;
        /// <summary>
        ///计价文件的分析数据，只能在使用时创建
        ///名称，属性表
        /// </summary>
        public Dictionary<string, cServeBranch> AnanlyCatas
        {
            get { Dictionary<string, cServeBranch> result = (ananlycatas); return result; }
            set { ananlycatas = (value); }
        }
        /// <summary>
        ///专门记录计价程式类型
        /// 计价文件所指向的计价程式。此时保存的是计价程式在
        /// mdb数据库中的分部号码
        /// </summary>
        [NonSerialized]
        public cFareTab AnalyTab=null;
        /// <summary>
        ///计价文件集合
        /// </summary>
        [NonSerialized]
        List<cValidFloor> childfloors = null;
        /// <summary>
        /// 计价文件
        /// </summary>
        public List<cValidFloor> g_ChildFloors
        {
            get { List<cValidFloor> result = (childfloors); return result; }
            set { childfloors = (value); }
        }
        /// <summary>
        /// 从资料库读取计价文件的xml数据
        /// 由于读取的xml内容都比较简单，所以在这里调用文件读取程序
        /// </summary>
        /// <param name="sWebPath">云端url地址</param>
        /// <param name="vUserPath">用户证明串</param>
        /// <param name="sXmlFile">文件内的xml字符串</param>
        /// <returns></returns>
        public bool ReadResultCloudXML(string sWebPath, string vUserPath, string sXmlFile)
        {
            try
            {
                // The project is required because the web helper that fetches the XML is reached
                // through NowProject.
                if (NowProject == null)
                    return false;
                
                // The service answer comes back as a string, and an empty or null answer is
                // treated as no data rather than as an error.
                string sResultXml = NowProject.g_Webs.GetXMLData(sWebPath, vUserPath, sXmlFile);
                if (string.IsNullOrEmpty(sResultXml))
                    return false;

                // A reply starting with "err" is taken as a validation message from the service,
                // shown to the user as-is, and the read fails.
                if (sResultXml.StartsWith("err"))
                {
                    MessageBox.Show(sResultXml, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }//出现验证失败信息

                if (m_DocXML == null) m_DocXML = new cReadWriteXML();
                // A reply that cannot be parsed as XML is reported in a message box and the read
                // fails without touching the floors.
                if(!m_DocXML.ReadXmlRecord(sResultXml))  /// 读取云端xml数据
                {
                    MessageBox.Show( "解析云数据出现错误，不可识别的数据格式！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }

                XmlNode root = m_DocXML.GetRootNode();
                if (root == null)       /// 没有有效数据
                    return false;

                // The web path is passed as the origin, so the new floor's wDataType records where
                // its data came from.
                return ReadFloorFromXML(root,sWebPath);

            }
            catch (Exception ex)  /// 读取云端数据出现错误
            {
                // Any exception while fetching or parsing is shown to the user and reported as
                // false instead of propagating.
                MessageBox.Show("读取云数据出现错误。\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            finally
            { 
            }
        }

        /// <summary>
        /// 从资料库读取计价文件的xml数据
        /// 由于读取的xml内容都比较简单，所以在这里调用文件读取程序
        /// </summary>
        /// <param name="vNode">计价文件的xml结点</param>
        /// <param name="sOrigin">数据来源</param>
        /// <returns></returns>
        public bool ReadFloorFromXML(XmlNode vNode, string sOrigin)
        {
            // Only a node named "Bills" creates a floor; any other non-null node returns true
            // without adding anything.
            try
            {
                if (vNode == null)       /// 没有有效数据
                    return false;

                cValidFloor vPj = null;

                cDataXML vLocalXml = new cDataXML();
                vLocalXml.NowProject = NowProject;
                if (vNode.Name == "Bills")  /// 创建一个计价文件
                {
                    vPj = new cValidFloor();
                    vPj.NowProject = NowProject;
                    vPj.wDataType = sOrigin;
                    // A floor read from XML is marked with connection type "xml" before its
                    // content is parsed into it.
                    vPj.SetDBConnType("xml");//文件类型
                    vLocalXml.NowFloor = vPj;
                    // The floor receives the filing's mould ID and joins the list, without
                    // becoming active, only when its structure parses; a failed parse still
                    // returns true but adds nothing.
                    if (vLocalXml.ReadFloorXML(vNode, null,false))  /// 计价文件结构
                    {
                        vPj.SetMouldID(this.gMouldID);
                        this.AddCostFloor(vPj, false);

                    }//加载计价文件

                }//分析不同的根结点
                return true;
            }
            catch (Exception ex)  /// 读取云端数据出现错误
            {
                throw ex;
            }
        }

        /// <summary>
        /// 加入一个造价文件
        /// </summary>
        /// <param name="mCostFloor">造价文件</param>
        /// <param name="vActive">是否作为当前活动的计价文件</param>
        /// <returns></returns>
        public bool AddCostFloor(cValidFloor mCostFloor, bool vActive)
        {
            // The list is created before the null check, so even a call with a null floor leaves
            // an empty list behind.
            try
            {
                if (this.g_ChildFloors == null)
                {
                    this.g_ChildFloors = new List<cValidFloor>();
                }
                if (mCostFloor == null)
                    return false;

                // Duplicates are found through ExistAppointFloor; a matching floor is not added
                // again, but the steps below still run on the floor passed in.
                cValidFloor vFile = this.ExistAppointFloor(mCostFloor);
                if (vFile == null)
                {
                    this.g_ChildFloors.Add(mCostFloor);
                }//检测是否已经存在同一个计价文件

                if (vActive)
                {
                    // Setting DBConnType spreads the new connection type to every child floor
                    // through that setter.
                    this.DBConnType = mCostFloor.GetDBConnType();  /// 计价文件的连接类型
                    // The ActiveFloor setter calls back into this method with vActive true; it
                    // stores the floor before calling, so the nested assignment finds the same
                    // floor and stops there.
                    this.ActiveFloor = mCostFloor;      // 表示当取这个文件为默认计价文件

                    // A mould ID is taken from the floor only when the filing has none yet, so the
                    // first active floor with a mould decides it.
                    if(mCostFloor.GetMouldID() > 0 && this.gMouldID == 0)
                    {
                        this.gMouldID = mCostFloor.GetMouldID();
                    }

                }//默认项目计价文件
 
                ///---------------------
                if (String.IsNullOrEmpty(this.ExplainMark))
                {
                    this.ExplainMark = mCostFloor.GetExplainMark();
                }
                if (String.IsNullOrEmpty(this.PjName))
                {
                    this.PjName = mCostFloor.GetProjectName();//工程名称
                }


                // Gives the floor a back reference to this filing.
                mCostFloor.ParentFiling = this;

                // NowProject here includes the parent-subject fallback: with no project at all the
                // floor's project is adopted; otherwise the filing's project is pushed onto the
                // floor.
                if (NowProject == null)
                {
                    this.nowproject = mCostFloor.NowProject;
                }
                else
                {
                    mCostFloor.NowProject = NowProject;
                }

                return true;
            }
            catch
            {
                // Any failure while adding is reported as false; steps done before the failure
                // stay in place.
                return false;
            }

        }

        /// <summary>
        /// 为一个费表查找同一个计价大类中有没有同样的计价文件
        /// </summary>
        /// <param name="sName">计价文件名称</param>
        /// <param name="sDBConn">计价文件数据库连接方式</param>
        /// <param name="iWebID">网页（文件）编号</param>
        /// <param name="iFielID">数据库记录编号</param>
        /// <param name="iUser">当前用户名</param>
        /// <returns></returns>
        public cValidFloor GetAppointFloor(string sName, string sDBConn, int iWebID, int iFielID, string iUser)
        {
            // Returns the first floor that passes both the user test and CheckRequirement, or null
            // when none does.
            try
            {
                if (this.g_ChildFloors == null)
                {
                    this.g_ChildFloors = new List<cValidFloor>();
                }

                foreach (cValidFloor mCostFloor in g_ChildFloors)
                {
                    if (mCostFloor != null)
                    {
                        // The user test passes when either side has no user name or both names are
                        // equal, so unnamed files match any user.
                        if(string.IsNullOrEmpty(iUser) || string.IsNullOrEmpty(mCostFloor.GetUserName()) || mCostFloor.GetUserName() == iUser)
                        {
                            if (mCostFloor.CheckRequirement(sDBConn, sName, iWebID, iFielID))
                            {
                                return mCostFloor;
                            }
                        }
                      

                    }
            
                  

                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 为一个费表查找同一个计价大类中有没有同样的计价文件
        /// </summary>
        /// <param name="nCostFloor"></param>
        /// <returns></returns>
        public cValidFloor ExistAppointFloor(cValidFloor nCostFloor)
        {
            try
            {
                if (nCostFloor == null)
                {
                    return null;
                }
                // The floor's file path is passed as the name and its wDataType as the connection
                // argument; any exception gives null, which AddCostFloor treats as no duplicate.
                return GetAppointFloor(nCostFloor.GetFilePath(), nCostFloor.wDataType, nCostFloor.WebID, nCostFloor.GetFileID(), nCostFloor.GetUserName());
            }
            catch
            {
                return null;
            }
        }
        cValidFloor activefloor = null;
        /// <summary>
        /// 当前活动的计价文件
        /// </summary>
        public cValidFloor ActiveFloor
        {
            get
            {
                /// 自动选择第一个增加的设置
                if (activefloor == null)
                {
                    if (g_ChildFloors == null)
                        return null;

                    if (g_ChildFloors.Count == 0)
                        return null;

                    // Per the comment, habitus 9 is the group form, which has no direct pricing
                    // file, so it reports no active floor even when floors exist.
                    if(this.g_Habitus ==9)         /// 集团文件形体，没有直属计价文件
                        return null;

                    return g_ChildFloors[0];
                }
                return activefloor;
            }
            set
            {
                // Assigning the current floor again does nothing; a new floor is also added to the
                // list and activated through AddCostFloor.
                if (activefloor != value)
                {
                    activefloor = value;
                    this.AddCostFloor(activefloor, true);
                 }

            }
        }
        /// <summary>
        /// 检查计价文件是否需要重新的重建索引文件
        /// 因为其中的计价文件都是位于属相的目录下，属于对象集合的管理机制，
        /// 可能会出现路径不可定位或指向错误，在自建索引对象时让文件夹的通道总能指向对告价文件对象的所在位置
        /// </summary>
        /// <returns>不能识别返回0，计价文件有缺失返回-1，正常计价文件返回计价文件数</returns>
        public int CheckFloors()
        {
            try
            {
                // A null or empty list returns 0, which the documented contract treats as
                // unrecognised.
                if (g_ChildFloors == null)
                    return 0;

                if (g_ChildFloors.Count == 0)
                    return 0;

                bool vDismatchs;
                int vcount = 0;
                vDismatchs = false;
                // Every floor is checked and each missing file gets its own message; any single
                // missing file makes the result -1. For example, 3 floors with 1 missing gives one
                // message and -1.
                foreach (cValidFloor mCostFloor in g_ChildFloors)
                {
                    if (!File.Exists(mCostFloor.GetFilePath()))
                    {
                        MessageBox.Show("计价文件《" + mCostFloor.GetFilePath() + "》不存在或被移动！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        vDismatchs = true;
                    }
                    else
                    {
                        vcount++;
                    }
                }//对计价文件的路径进行检测
                if (vDismatchs)
                    return -1;
                return vcount;


            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 如果下属的造价文件中存在数据已经修改后但还没有保存
        /// </summary>
        /// <returns></returns>
        public bool GetFloorChange()
        {
            // Returns true at the first floor reporting unsaved changes for an empty key, and
            // false when there are no floors.
            if (g_ChildFloors == null)
                return false;
            foreach (cValidFloor mCostFloor in g_ChildFloors)
            {
                if (mCostFloor.GetNeedSave(""))
                {
                    return true;
                }

            }
            return false;
        }
        /// <summary>
        /// 计算工程总造价，如果计价文件共享计算模式时，共享文件不能作为该计价文件的组成部分。
        /// </summary>
        public void CalculateTolFare()
        {
            // With a null list CostTotal is left untouched; otherwise it is reset and rebuilt only
            // from floors that report IsCollected.
            if (g_ChildFloors != null)
            {
                CostTotal = 0;
                foreach (cValidFloor nCostFloor in g_ChildFloors)
                {
                    if (nCostFloor.IsCollected())//调取数据库方式
                    {
                        CostTotal += nCostFloor.GetTolFare();
                    }
                }
            }
        }

        /// <summary>
        /// 获得查询文件中采集费用的总计
        /// </summary>
        /// <param name="sFareCode">费用代码</param>
        /// <returns></returns>
        public double GetTolCollectFare(string sFareCode)
        {
            try
            {
                // Once the filing is in formal state or beyond, or has no floors, the stored
                // CostTotal is returned without recomputing.
                if (gFlowState >= 100)
                    return CostTotal;
                if (g_ChildFloors == null)
                    return CostTotal;

    
                double vresult = 0;
                cDept nDepts = new cDept();
                string sBaDeptFare = "";
                cFareTab nFareFloor;
                cFareItem nFareItem;
                string srsql = "";
                foreach (cValidFloor nCostFloor in g_ChildFloors)
                {
                    if (nCostFloor.IsCollected())//调取数据库方式
                    {
                        // With no fare code, each collected floor adds its total fare, or its
                        // department-based collected fare when fDepts is set.
                        if (string.IsNullOrEmpty(sFareCode))
                        {
                            if (nCostFloor.fDepts == null)
                            {
                                vresult += nCostFloor.GetTolFare();
                            }
                            else
                            {
                                vresult += nCostFloor.GetCollectFareFromDepts();
                            }
                        }
                        else
                        {
                            // Project-type databases evaluate the fare code as a variable on the
                            // "Ba" department; the resulting string is parsed to a number and
                            // added.
                            if (nCostFloor.GetDataBaseType() == (int)EnmDataBaseType.Project)
                            {
                                nDepts = nCostFloor.GetDepts("Ba");
                                if (nDepts != null)
                                {
                                    CalculateVariable ncal = new CalculateVariable();
                                    ncal.NowFloor = nCostFloor;
                                    sBaDeptFare = ncal.GetObjVarResult(nDepts, sFareCode, "");
                                    vresult += CTools.GetDouble(sBaDeptFare);
                                }
                            }
                            else
                            {
                                // Other floors are queried as an MDB file at the floor's path: the
                                // fare code is mapped to its item ID in the fare table, and that
                                // item's stored result for part Ba is read.
                                cDBFare dbComm = new cDBFare();
                                dbComm.ConnType = "MDB";

                                dbComm.MconnString = nCostFloor.GetFilePath();
                                dbComm.NowFloor = nCostFloor;
                                dbComm.NowProject = NowProject;
                                nFareFloor = nCostFloor.GetFareTab();
                                if (nFareFloor != null)
                                {
                                    nFareItem = nFareFloor.GetFareItem(sFareCode);
                                    if (nFareItem != null)
                                    {
                                        // Single quotes in the item ID are doubled so the ID stays
                                        // inside its string literal in the SQL text.
                                        srsql = "select dResult from Data_ResultFare  where  QItemID = '" + (nFareItem.GetItemID() ?? "").Replace("'", "''") + "' and PartID = 'Ba'";
                                        object nobj = dbComm.GetExecuteObj(srsql, false);
                                        // A missing row or fare item simply contributes nothing to
                                        // the sum.
                                        if (nobj != null)
                                        {
                                            vresult += CTools.GetDouble(nobj.ToString());
                                        }
                                    }
                                }
                            }//根据数据库的类型计算

                        }//取得计价文件



                    }//计价数据写在数据库文件中
                }
                return vresult;
            }
            catch
            {
                // Any exception returns 0, not the stored CostTotal that the early exits use.
                return 0;
            }
        }
        /// <summary>
        /// 建筑面积
        /// </summary>
        /// <returns></returns>
        public double GetJZMJ()
        {
            try
            {
                // Like the fare total, a filing at flow state 100 or above, or without floors,
                // reports the stored tolArea.
                if (this.gFlowState >= 100)
                    return tolArea;

                if (g_ChildFloors == null)
                    return tolArea;
                if (g_ChildFloors.Count == 0)
                    return tolArea;


                // A single floor's area is returned even when that floor is not collected; with
                // several floors only collected ones are summed, e.g. areas 100 (collected) and 50
                // (not) give 100.
                if (g_ChildFloors.Count == 1)   /// 只有1个单位工程
                {
                    return g_ChildFloors[0].GetFloorArea();
                }

                double vresult = 0;
                foreach (cValidFloor nCostFloor in g_ChildFloors)
                {
                    if (nCostFloor.IsCollected())//调取数据库方式
                    {
                        vresult += nCostFloor.GetFloorArea();
                    }
                }
                return vresult;
            }
            catch
            {
                return 0;
            }
        }
        /// <summary>
        /// 计价文件的附近文件夹对象路径，父计价文件汇总处理下属计价文件的文件夹处理
        /// </summary>
        [NonSerialized]
        cFileAttach attachdir = null;
        /// <summary>
        /// 计价文件的附近文件夹对象路径，父计价文件汇总处理下属计价文件的文件夹处理
        /// </summary>
        public cFileAttach gAttachDir {
            get { cFileAttach result = (attachdir); return result; }
            set { 
                attachdir = (value); }
        }
        /// <summary>
        /// Kept only for the current snapshot: it holds the source address used to work out
        /// relative URLs for that snapshot.
        /// </summary>
        string g_webtarget = "";
        /// <summary>
        /// 此处作为一个暂存，表示一个数据快照的来源网址，辅助进行本次数据快照的相对url路径计算之用
        /// [CommParameter]:[SnapSource]
        /// </summary>
        public string g_WebTarget
        {
            get { string result = (g_webtarget); return result; }
            set { g_webtarget = (value); }
        }

        /// <summary>
        /// 取本文件的文件总字节数
        /// </summary>
        /// <returns></returns>
        public int GetCollectSize()
        {
            // Sums the sizes of every floor file, collected or not, into an int; any exception
            // yields 0 rather than a partial sum.
            try
            {
                int vresult = 0;
                if (this.g_ChildFloors == null)
                    return 0;

                foreach (cValidFloor nCostFloor in g_ChildFloors)
                {
                    vresult += ToolFile.FileSize(
                        nCostFloor.GetFilePath());
                }
                return vresult;
            }
            catch
            {
                return 0;
            }

        }
        #endregion
    }
}
