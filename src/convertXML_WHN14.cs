/*
 * Builds one bid-data exchange XML document for the current cost file and writes it through a
 * cReadWriteXML writer. WriteXML writes the root header and the party node, then hands over to
 * CreatXmlGCXMBJ for project totals. creatXmlDXGC then groups the valid unit works into
 * single-work summaries held in m_DXGC. creatXmlDWGC writes each group and, for each unit work,
 * its bill, measure, other-item, provisional, fee-summary and resource sections. Fee figures come
 * from GetValue(cBudget, …), which resolves fare codes through GetFareItem. NowProject, NowFloor,
 * mSaveFile and XmlType must be set before WriteXML. The writer, dictionaries, bill-info cache and
 * QBXH counter are shared by all the private methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using System.Xml;
using cJKTools;

using cJkBasicObject;
using cJKBasicPart;
using cJKBasicTableMould;

namespace evroLio
{
    /// <summary>
    /// Holds the inputs for one export and the working state its private methods share. m_DXGC and
    /// m_DWGC are rebuilt on each run, while m_ReadBill and QBXH keep their contents between
    /// WriteXML calls on the same instance.
    /// </summary>
    [Serializable]
    public class convertXML_WHN14
    {
        /// <summary>
        /// The path handed to cNewXML when the document is started. WriteXML deletes any file
        /// already at this path after the tree is built and just before ColseXMLFile is called.
        /// </summary>
        private string msavefile = "";
        public string mSaveFile
        {
            get
            {
                return msavefile;
            }
            set
            {
                msavefile = value;
            }
        }

        CostProject nowproject;
        /// <summary>
        /// Read only in WriteXML, where NowLock is cast to cErpBase for the JMSH key. If this is
        /// unset, the resulting exception is caught by WriteXML and shown in a message box.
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

        cValidFloor nowfloor = null;
        public cValidFloor NowFloor
        {
            get { return nowfloor; }
            // Assign through the property rather than the field, so that m_BuildWorkExpress is
            // refreshed from the new floor. Assigning null leaves the previous m_BuildWorkExpress
            // value in place.
            set
            {
                nowfloor = value;
                if (nowfloor != null)
                    m_BuildWorkExpress = nowfloor.GetBillPriceExpressBuildWork(35);
            }
        }

        /// <summary>
        /// Selects the output variant. 0 writes SJJKBZLX "0", a TBXX node with the ZJZXR-style
        /// fields and zero cost fields in every QDXM. 1 writes SJJKBZLX "1" and a KZJXX node. Any
        /// other value writes SJJKBZLX "2" and a TBXX node with the TBR fields.
        /// </summary>
        int xmltype = 0;
        public int XmlType
        {
            get { return xmltype; }
            set { xmltype = value; }
        }

        /// <summary>
        /// One writer for the object's lifetime. cNewXML in WriteXML starts the document, every
        /// Add* method appends nodes to it, and ColseXMLFile is the last call made on it.
        /// </summary>
        cJKTools.cReadWriteXML HNXmlFile = new cReadWriteXML();

        /// <summary>
        /// Created afresh in each WriteXML run and pointed at the current floor.
        /// </summary>
        CalculateVariable gCalculateVariable = null;

        /// <summary>
        /// Set by the NowFloor setter. GetValue passes it as the third GetFareFee argument when it
        /// reads per-unit fee amounts ("a") that are then multiplied by the item quantity.
        /// </summary>
        int m_BuildWorkExpress = 0;

        /// <summary>
        /// Returns true only when the whole tree was built and ColseXMLFile was reached. Any
        /// failure shows a message box and returns false: a missing floor, a missing fare table, a
        /// false result from the project section, or an exception.
        /// </summary>
        public bool WriteXML()
        {
            try
            {
                // A null floor returns false without any message.
                if (NowFloor == null)
                    return false;
                // Every fee lookup in GetValue and GetFareItem goes through this fare table, so
                // the export stops here when there is none.
                if (NowFloor.GetPjoFareMould() == null)
                {
                    MessageBox.Show("没有找到可用的取费表！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                gCalculateVariable = new CalculateVariable();
                gCalculateVariable.NowFloor = NowFloor;
                #region 生成数据接口标准文件
                // The root element named here is the parent of every node added later in the run.
                XmlElement root = HNXmlFile.cNewXML(mSaveFile, "GCLQDJJSJJKBZ");
                HNXmlFile.AddAttributes(root, "BZMC", "湖南省房屋建筑和市政工程施工电子化招投标数据接口标准");
                HNXmlFile.AddAttributes(root, "BB", "V2018.2.06");
                // WJMC is the floor's file name without folder or extension; a floor path ending
                // in Tower.dat gives Tower.
                HNXmlFile.AddAttributes(root, "WJMC", System.IO.Path.GetFileNameWithoutExtension(NowFloor.GetFloorPathName()));
                // The default branch covers every XmlType other than 0 and 1, so those values all
                // write "2".
                switch (XmlType)
                {
                    default:
                        HNXmlFile.AddAttributes(root, "SJJKBZLX", "2");
                        break;
                    case 0:
                        HNXmlFile.AddAttributes(root, "SJJKBZLX", "0");
                        break;
                    case 1:
                        HNXmlFile.AddAttributes(root, "SJJKBZLX", "1");
                        break;
                }
                HNXmlFile.AddAttributes(root, "JSFS", "0");
                // NowProject.NowLock must actually be a cErpBase; otherwise the cast throws and
                // the catch below reports it.
                string key= ((cErpBase)NowProject.NowLock).g_KeyNumber;
                HNXmlFile.AddAttributes(root, "JMSH", key);
                HNXmlFile.AddAttributes(root, "MACID", cJKTools.UserComputer.GetMacAddress());
                HNXmlFile.AddAttributes(root, "RJMC", "CSPK全过程工程造价管理系统");
                HNXmlFile.AddAttributes(root, "CRC32", " ");
                HNXmlFile.AddAttributes(root, "BY", " ");
                //投标信息
                switch (XmlType)
                {
                    // Blank project-info items fall back through GetValue. Mode 0 items become a
                    // single space, and TBPZR and TBBZSJ use mode 2, so they become today's date.
                    default:
                        XmlNode xXn = HNXmlFile.AddXmlNode(root, "TBXX");
                        HNXmlFile.AddAttributes(xXn, "ZBR", GetValue("ZBDW", 0));
                        HNXmlFile.AddAttributes(xXn, "TBR", GetValue("TBDW", 0));
                        HNXmlFile.AddAttributes(xXn, "TBRFDDB", GetValue("TBFR", 0));
                        HNXmlFile.AddAttributes(xXn, "BZR", GetValue("TBPZR", 2));
                        HNXmlFile.AddAttributes(xXn, "BZRQ", GetValue("TBBZSJ", 2));
                        break;
                    case 0://清单指控价时，是工程项目，所以没有投标信息，暂时取招标单位。
                        XmlNode xXn1 = HNXmlFile.AddXmlNode(root, "TBXX");
                        HNXmlFile.AddAttributes(xXn1, "ZBR", GetValue("ZBDW", 0));
                        HNXmlFile.AddAttributes(xXn1, "ZJZXR", GetValue("ZJZXR", 0));
                        HNXmlFile.AddAttributes(xXn1, "ZBFDDB", GetValue("ZBFDDB", 0));
                        HNXmlFile.AddAttributes(xXn1, "ZJZXFDDB", GetValue("ZJZXFDDB", 0));
                        // BZR is read straight from the project info without the GetValue
                        // fallback, so no default is put in its place.
                        HNXmlFile.AddAttributes(xXn1, "BZR", NowFloor.GetPjInfoValue("ZBPZR", false));
                        HNXmlFile.AddAttributes(xXn1, "FHR", GetValue("FHR", 0));
                        HNXmlFile.AddAttributes(xXn1, "BZRQ", GetValue("TBBZSJ", 2));
                        // BZRQ and FHRQ both take the TBBZSJ item, so they always carry the same
                        // date.
                        HNXmlFile.AddAttributes(xXn1, "FHRQ", GetValue("TBBZSJ", 2));
                        break;
                    case 1:
                        // Type 1 writes KZJXX instead of TBXX. Its ZJZXR and BZR attributes are
                        // both filled from the ZBPZR item.
                        XmlNode xXn0 = HNXmlFile.AddXmlNode(root, "KZJXX");
                        HNXmlFile.AddAttributes(xXn0, "ZBR", GetValue("ZBDW", 0));
                        HNXmlFile.AddAttributes(xXn0, "ZJZXR", GetValue("ZBPZR", 0));
                        HNXmlFile.AddAttributes(xXn0, "ZBFDDB", GetValue("ZBFR", 0));
                        HNXmlFile.AddAttributes(xXn0, "ZJZXRFDDB", GetValue("ZJZXRFDDB", 0));
                        HNXmlFile.AddAttributes(xXn0, "BZR", GetValue("ZBPZR", 0));
                        HNXmlFile.AddAttributes(xXn0, "FHR", GetValue("FHR", 0));
                        HNXmlFile.AddAttributes(xXn0, "BZRQ", GetValue("TBBZSJ", 2));
                        HNXmlFile.AddAttributes(xXn0, "FHRQ", GetValue("TBBZSJ", 2));
                        break;
                }
                // When the project section fails, WriteXML returns here without deleting the old
                // file or calling ColseXMLFile.
                if (!CreatXmlGCXMBJ(root))
                    return false;
                // Removes an earlier export at the same path before ColseXMLFile runs.
                if (System.IO.File.Exists(mSaveFile))
                {
                    ToolFile.DeletcFile(mSaveFile);
                }
                HNXmlFile.ColseXMLFile();
                return true;
                #endregion
            }
            catch (Exception XmlException)
            {
                // Catches anything the section methods let through, including the rethrows from
                // the Add* helpers that no section method caught.
                MessageBox.Show(XmlException.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// 取工程信息的值，为空时按类型给默认值
        /// </summary>
        /// <param name="sItem"></param>
        /// <param name="intDate"></param>
        /// <returns></returns>
        private string GetValue(string sItem, int intDate)
        {
            // Mode 2 with an empty stored value returns today's date in yyyy-MM-dd form. A stored
            // value is returned unchanged whatever the mode.
            string sDate = NowFloor.GetPjInfoValue(sItem, false);
            String str;
            if(!String.IsNullOrEmpty(sDate))
            {
                str = sDate;
            }
            else
			{
				// Mode 1 gives "0", mode 2 gives the date, and every other mode, 0 included, gives
				// a single space.
				switch (intDate)
				{
                    default:
						str = " ";
						break;
					case 1:
						str = "0";
						break;
                    case 2:
						DateTime now = DateTime.Now;
						str = now.ToString("yyyy-MM-dd");
						break;
				}
			}
            return str;
        }

        /// <summary>
        /// 转出工程项目信息,根节点按WHN14.XSD存在的没有该根节点
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <returns></returns>
        private bool CreatXmlGCXMBJ(XmlNode xmlNode)
        {
            try
            {
                // GCXMBJ is appended before the root check, so on failure the node is left in the
                // tree with no attributes.
                XmlNode Xn0 = HNXmlFile.AddXmlNode(xmlNode, "GCXMBJ");
                // The root department found under "Ba" supplies the project-wide fee totals
                // written below.
                cDept root = NowFloor.GetPjoRootDept("Ba");
                if (root == null)
                {
                    MessageBox.Show("没有有效的根节点。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                HNXmlFile.AddAttributes(Xn0, "BH", "");
                HNXmlFile.AddAttributes(Xn0, "XMBM", "");
                HNXmlFile.AddAttributes(Xn0, "XMMC", NowFloor.GetFloorProjectName());
                // GCZZJ is the floor's total amount rounded to two decimals; the fee attributes
                // after it come from the root department through GetValue.
                HNXmlFile.AddAttributes(Xn0, "GCZZJ", Math.Round(NowFloor.GetTotleAmount(), 2));
                // With "HJ", GetValue adds up the amounts of the given fare codes and returns "0"
                // when none of them is found.
                HNXmlFile.AddAttributes(Xn0, "ZJFY", GetValue(root, "ZJFY", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "GLF", GetValue(root, "AGL", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "LR", GetValue(root, "ALR", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "ZJCSF", GetValue(root, "ZZCSF", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "AQWMSGCSF", GetValue(root, "AQWMF", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "GF", GetValue(root, "GFZ", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "SHBXF", GetValue(root, "SHBXF", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "SE", GetValue(root, "XXSE", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "FJSF", GetValue(root, "FJSF", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "QTXMF", GetValue(root, "QTXMF", "HJ"));
                HNXmlFile.AddAttributes(Xn0, "BZSM","");
                // creatXmlDXGC must run first: it fills m_DXGC, and creatXmlDWGC returns false
                // while that dictionary is still null.
                if (!creatXmlDXGC())
                    return false;
                return creatXmlDWGC(Xn0);
            }
            catch (Exception XmlException)
            {
                MessageBox.Show("生成工程项目信息错误。/n" + XmlException.Message , "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }


        /// <summary>
        /// 转出单项工程信息，生成单项工程标节点里面的单项工程清单
        /// </summary>
        /// <returns></returns>
        private bool creatXmlDXGC()
        {
            List<cDept> dxgcList = null;
            try
            {
                // Both dictionaries are replaced on every run, so the summaries and name keys from
                // an earlier export do not leak into this one.
                m_DXGC = new Dictionary<string, cDept>();
                m_DWGC = new Dictionary<string, cDept>();
                // Only grouping nodes (node type below 50) that GetIhave does not flag are taken.
                // The order is string order of the sequence number, so "1" precedes "1.1", and
                // "3.10" comes before "3.2".
                IOrderedEnumerable<cDept> temparys = (from t in NowFloor.fDepts.Values
                                                      where t.GetNodeType() < 50 && t.GetIhave() == false
                                                      orderby t.GetXuhao()
                                                      select t);
                //根据排序号进行排序
                dxgcList = temparys.ToList<cDept>();
                foreach (cDept dept in dxgcList)
                {
                    // A node whose parent already has dept type 1 or more is marked 2 and skipped.
                    // Because parents sort before their children, the parent's type is set earlier
                    // in this same loop.
                    if (dept.GetParent() != null && dept.GetParent().GetDeptType() >= 1)
                    {
                        dept.SetDeptType(2);
                        continue;
                    }
                    // NowFloor.GetNodeType decides the node's role. A result of 1 makes it a unit
                    // work that CreatDxgc files under its single-work summary.
                    dept.SetDeptType(NowFloor.GetNodeType(dept));
                    if (dept.GetDeptType() == 1)
                    {
                        CreatDxgc(dept);
                        continue;
                    }
                    // A node that is neither under a classified parent nor a unit work passes when
                    // GetJminfoValue(0, true) is below 50. Any other node stops the whole export
                    // with the settings warning.
                    if (dept.GetJminfoValue(0, true) < 50)
                        continue;

                    //异常，造价文件清单未设置
                    MessageBox.Show("单位工程设置存在遗漏，请在“费用计算”的“费用参数设置”模块中重新设置。","提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
                    return false;
                }
                return true;
            }
            catch (Exception XmlException)
            {
                MessageBox.Show("生成单项工程错误。/n" + XmlException.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }


        //单项工程不能简单合并，要有排序号，因此只能一个个来
        Dictionary<string, cDept> m_DXGC=null;
        /// <summary>
        /// m_DXGC maps the number of each grade-1 ancestor to a summary cDept whose Task list holds
        /// one summary per unit work. m_DWGC holds the unit works by number, and GetDwgcMC(cDept)
        /// also adds the unit-work names it hands out to it.
        /// </summary>
        Dictionary<string, cDept> m_DWGC = null;
        /// <summary>
        /// Files one unit work under its single-work summary and rolls its fees and subtotal into
        /// that summary and into a per-unit-work summary. A repeated unit-work number makes
        /// m_DWGC.Add throw, and the exception is passed on to creatXmlDXGC.
        /// </summary>
        private void CreatDxgc(cDept dept)
        {
            try
            {
                // Creates m_DWGC if it is still null.
                if (m_DWGC == null)
                    m_DWGC = new Dictionary<string, cDept>();
                cDept dxgc = dept;
                // Climbs from the unit work until it reaches a node of grade 1 or less, which may
                // be the unit work itself. That node is the single work the unit work is filed
                // under, so one such ancestor must exist.
                while (dxgc != null)
                {
                    if (dxgc.GetCrade() <= 1)
                        break;
                    dxgc = dxgc.GetParent();
                }

                cDept rdDXGC = null;
                // Unit works that share a grade-1 ancestor share one summary. Only the first of
                // them copies the ancestor's number, description, code and sequence number into
                // it.
                if (!m_DXGC.ContainsKey(dxgc.GetPjXMNumber()))
                {
                    rdDXGC = new cDept();
                    rdDXGC.SetPjXMNumber(dxgc.GetPjXMNumber());
                    rdDXGC.SetDescrip(dxgc.GetDescrip());
                    rdDXGC.SetNumber(dxgc.GetNumber());
                    rdDXGC.SetXuhao(dxgc.GetXuhao());
                    m_DXGC.Add(rdDXGC.GetPjXMNumber(),rdDXGC);
                }
                else
                {
                    rdDXGC = m_DXGC[dxgc.GetPjXMNumber()];
                }

                if (rdDXGC.Task == null)
                    rdDXGC.Task = new List<cDept>();

                // A fresh summary node for this unit work, so that rolling fees into it does not
                // change the real department.
                cDept dxGCStruct = new cDept();
                dxGCStruct.SetPjXMNumber(dept.GetPjXMNumber());
                dxGCStruct.SetNumber(dept.GetNumber());
                // Its sequence number places it and leads GetZylb to the unit work's bill items.
                dxGCStruct.SetXuhao(dept.GetXuhao());
                // The name is the path of descriptions from below the single work down to the unit
                // work, joined with dots.
                dxGCStruct.SetDescrip(GetDwgcMC(dept, dxgc));
                // The DWGCBJ node is written from this summary: it takes the unit work's fees and total.
                NowFloor.gCalculateDept.TolFareByChildNode(dept, dxGCStruct, "");
                dxGCStruct.SetSubTotal(dept.GetSubTotal());
                rdDXGC.Task.Add(dxGCStruct);
                //合计到单项工程
                rdDXGC.SetSubTotal(rdDXGC.GetSubTotal() + dept.GetSubTotal());
                NowFloor.gCalculateDept.TolFareByChildNode(dept, rdDXGC, "");
                m_DWGC.Add(dept.GetPjXMNumber(),dept);
            }
            catch (Exception ecx)
            {
                // Rethrows, so that creatXmlDXGC shows the error and returns false.
                throw ecx;
            }
        }

        /// <summary>
        /// Hands out a name no key in m_DWGC uses yet, adding a counter suffix on clashes. If
        /// "Main" is taken the result is "Main1", then "Main2". Unit-work numbers are keys in
        /// m_DWGC too, so a name equal to one of them is also suffixed.
        /// </summary>
        private string GetDwgcMC(cDept cDept)
        {
            if (m_DWGC == null)
                m_DWGC = new Dictionary<string, cDept>();
            int indext = 0;
            string sKey = cDept.GetDescrip();
            while (m_DWGC.ContainsKey(sKey))
            {
                indext++;
                sKey = cDept.GetDescrip() + indext.ToString();
            }
            m_DWGC.Add(sKey,cDept);
            return sKey;
        }
        #region 转换为招投标的单位工程
        /// <summary>
        /// 转出单项工程信息，生成单项工程标节点里面的单项工程清单
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <returns></returns>
        private bool creatXmlDWGC(XmlNode xmlNode)
        {
            try
            {
                // Null only when creatXmlDXGC has not run on this instance.
                if (m_DXGC == null)
                    return false;
                XmlNode _xmlNode=null;
                foreach (cDept cd in m_DXGC.Values)
                {
                    // The summary is matched back to the real department by number. BH, JE, the
                    // fees and the remark come from that department, and only DXGCMC comes from
                    // the summary.
                    cDept dept = NowFloor.GetPjoRootDept(cd.GetPjXMNumber());
                    _xmlNode = HNXmlFile.AddXmlNode(xmlNode, "DXGCBJ");
                    HNXmlFile.AddAttributes(_xmlNode, "BH", dept.GetNumber());
                    HNXmlFile.AddAttributes(_xmlNode, "DXGCMC", cd.GetDescrip());
                    HNXmlFile.AddAttributes(_xmlNode, "JE", dept.GetSubTotal());
                    HNXmlFile.AddAttributes(_xmlNode, "ZJFY", GetValue(dept, "ZJFY", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "GLF", GetValue(dept, "AGL", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "LR", GetValue(dept, "ALR", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "ZJCSF", GetValue(dept, "ZZCSF", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "AQWMSGCSF", GetValue(dept, "AQWMF", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "GF", GetValue(dept, "GFZ", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "SHBXF", GetValue(dept, "SHBXF", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "SE", GetValue(dept, "XXSE", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "FJSF", GetValue(dept, "FJSF", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "QTXMF", GetValue(dept, "QTXMF", "HJ"));
                    HNXmlFile.AddAttributes(_xmlNode, "BZSM", dept.GetRemark());
                    // The summary's Task list supplies the DWGCBJ children, one per unit work.
                    AddXmlDWGCBJ(_xmlNode,cd,"");
                }
                return true;
            }
            catch (Exception XmlException)
            {
                MessageBox.Show("写入单项工程信息出现错误。/n" + XmlException.Message , "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }


        /// <summary>
        /// 转出单位工程信息同时生成相关附录
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="dxgc"></param>
        /// <returns></returns>
        private void AddXmlDWGCBJ(XmlNode xmlNode, cDept dxgc, string _sDX)
        {
            try
            {
                // A summary with no unit works writes no DWGCBJ nodes.
                if (dxgc.Task == null)
                    return;
                XmlNode dwGCBJ0 = null;
                // Unit works are written in sequence-number string order, whatever order they were
                // added in.
                var temparys = from t in dxgc.Task
                               orderby t.GetXuhao()
                               select t;
                foreach (cDept task in temparys)
                {
                    dwGCBJ0 = HNXmlFile.AddXmlNode(xmlNode, "DWGCBJ");
                    // An empty unit-work code is written as a single space.
                    HNXmlFile.AddAttributes(dwGCBJ0, "BH", string.IsNullOrEmpty(task.GetNumber()) ? " " : task.GetNumber());
                    // Goes through the suffixing GetDwgcMC, so two unit works with the same dotted
                    // name get distinct DWGCMC values.
                    HNXmlFile.AddAttributes(dwGCBJ0, "DWGCMC", GetDwgcMC(task));
                    // GetZylb looks at the bill items below the summary's sequence number, which
                    // is the unit work's own sequence number.
                    HNXmlFile.AddAttributes(dwGCBJ0, "ZYLB", GetZylb(task) );
                    // JE and the fee attributes come from the rolled-up summary, not from the real
                    // department.
                    HNXmlFile.AddAttributes(dwGCBJ0, "JE", Math.Round(task.GetSubTotal(),2));
                    HNXmlFile.AddAttributes(dwGCBJ0, "ZJFY", GetValue(task, "ZJFY", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "GLF", GetValue(task, "AGL", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "LR", GetValue(task, "ALR", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "ZJCSF", GetValue(task, "ZZCSF", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "AQWMSGCSF", GetValue(task, "AQWMF", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "GF", GetValue(task, "GFZ", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "SHBXF", GetValue(task, "SHBXF", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "SE", GetValue(task, "XXSE", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "FJSF", GetValue(task, "FJSF", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "QTXMF", GetValue(task, "QTXMF", "HJ"));
                    HNXmlFile.AddAttributes(dwGCBJ0, "BZSM", task.GetRemark());

                    //生成单位工程下面的附录信息
                    XmlNode fllb = HNXmlFile.AddXmlNode(dwGCBJ0, "FLBL");
                    // The first five FLBL values are fixed constants; only the rates from GCPWF
                    // onward are looked up with "XS", which gives the rate rounded to three
                    // decimals or "0".
                    HNXmlFile.AddAttributes(fllb, "RGJJ", 70d);
                    HNXmlFile.AddAttributes(fllb, "RGQFJJ", 60d);
                    HNXmlFile.AddAttributes(fllb, "ZXJXTZXS", 0.95);
                    HNXmlFile.AddAttributes(fllb, "DXJXTZXS", 0.92);
                    HNXmlFile.AddAttributes(fllb, "ZDRGGZDJ", 90d);
                    HNXmlFile.AddAttributes(fllb, "GCPWFFL", GetValue(task, "GCPWF", "XS"));
                    HNXmlFile.AddAttributes(fllb, "JYGHFFL", GetValue(task, "JYGHJF", "XS"));
                    HNXmlFile.AddAttributes(fllb, "ZFGJJFL", GetValue(task, "ZFGJJ", "XS"));
                    HNXmlFile.AddAttributes(fllb, "AQZRXFL", GetValue(task, "AQZRX", "XS"));
                    HNXmlFile.AddAttributes(fllb, "SHBXFFL", GetValue(task, "SHBXF", "XS"));
                    HNXmlFile.AddAttributes(fllb, "GLFFL", GetValue(task, "AGL", "XS"));
                    HNXmlFile.AddAttributes(fllb, "LRFL", GetValue(task, "ALR", "XS"));
                    HNXmlFile.AddAttributes(fllb, "AQWMFFL", GetValue(task, "AQWMF", "XS"));
                    HNXmlFile.AddAttributes(fllb, "DYJSGFL", GetValue(task, "DYJSG", "XS"));
					HNXmlFile.AddAttributes(fllb, "SEFL", GetValue(task, "XXSE", "XS"));
					HNXmlFile.AddAttributes(fllb, "FJSFFL", GetValue(task, "FJSF", "XS"));

                    // The sections below need the real unit-work department, which is found again
                    // by the summary's number.
                    cDept cd = NowFloor.GetPjoRootDept(task.GetPjXMNumber());
                    AddXmlFBFXGCF(dwGCBJ0, cd);
                    AddXmlCSXMF(dwGCBJ0, cd);
                    AddXmlQTXMF(dwGCBJ0, cd);
                    AddXmlZLJE(dwGCBJ0, cd);
                    AddXmlZGJ(dwGCBJ0, cd);
                    AddXmlJRG(dwGCBJ0, cd);
                    AddXmlZCBFWF(dwGCBJ0, cd);
                    AddXmlSPYXCQZ(dwGCBJ0, cd);
                    AddXmlFYHZ(dwGCBJ0, cd);
                    // Usage items are rebuilt only when missing. AddXmlZGJ has already run above,
                    // so it reads usage items only if they existed before this point.
                    if (cd.GetUsageItem() == null)
                        NowFloor.gCalculateResource.RenewalFloorRes(cd, false);

                    // FBRTGCLSB and CBRTGCLSB apply the same resource flag, so they list the same
                    // resources, only with different columns.
                    AddXmlXX(dwGCBJ0, cd, "FBRTGCLSB");
                    AddXmlXX(dwGCBJ0, cd, "CBRTGCLSB");
                    AddXmlXX(dwGCBJ0, cd, "RCJHZ");
                }
            }
            catch (Exception XmlException)
            {
                // Rethrows, so that creatXmlDWGC shows the error and returns false.
                throw XmlException;
            }
        }

        /// <summary>
        /// 按工程类别汇总单位工程下的节点
        /// </summary>
        /// <param name="dept"></param>
        /// <param name="gclbh"></param>
        /// <returns></returns>
        private cDept GetDeptCollectionByGclbh(cDept dept, int gclbh)
        {
            // Returns null for a missing department, or one with no Task list, before any search
            // is made.
            if (dept == null)
                return null;
            if (dept.Task == null)
                return null;
            // The trailing dot makes the prefix match descendants at every depth. "3." matches
            // "3.1" and "3.1.2" but not "31" or "3" itself.
            string sPrefix = dept.GetXuhao() + ".";
            cDept collection = null;
            // Searches the whole floor, not the department's own Task list, and skips nodes that
            // GetIhave flags.
            var temparys = from t in NowFloor.fDepts.Values
                           where !t.GetIhave() && t.GetXuhao().StartsWith(sPrefix)
                           orderby t.GetXuhao()
                           select t;
            foreach (cDept child in temparys)
            {
                // Codes 80, 60 and 50 select by IsDayWork, IsMeasure and IsBillItem. Any other
                // code keeps only nodes whose node type equals it exactly.
                switch (gclbh)
                {
                    case 80:
                        if (!child.IsDayWork())
                            continue;
                        break;
                    case 60:
                        if (!child.IsMeasure())
                            continue;
                        break;
                    case 50:
                        if (!child.IsBillItem())
                            continue;
                        break;
                    default:
                        if (child.GetNodeType() != gclbh)
                            continue;
                        break;
                }
                // Returns null when nothing matches, which callers treat as an empty section.
                if (collection == null)
                {
                    collection = new cDept();
                    collection.Task = new List<cDept>();
                }
                // The collection's subtotal is the plain sum of the matched subtotals, and the
                // fees are rolled up from each match into the new node.
                collection.SetSubTotal(collection.GetSubTotal() + child.GetSubTotal());
                collection.Task.Add(child);
                NowFloor.gCalculateDept.TolFareByChildNode(child, collection, "");
            }
            return collection;
        }

        /// <summary>
        /// 分部分项工程费
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="cDeptTask"></param>
        private void AddXmlFBFXGCF(XmlNode xmlNode, cDept cDeptTask)
		{
            // With no bill items an empty cDept stands in, so the totals below come out as zero or
            // "0" and the QDXM part is skipped.
            cDept cd = GetDeptCollectionByGclbh(cDeptTask, 50);
            if (cd == null)
                cd = new cDept();
			XmlNode fbfxgcf0 = HNXmlFile.AddXmlNode(xmlNode, "FBFXGCF");
			HNXmlFile.AddAttributes(fbfxgcf0, "JE", Math.Round(cd.GetSubTotal(), 2) );
			HNXmlFile.AddAttributes(fbfxgcf0, "ZGJ", GetValue(cd, "ZGHJ", "HJ") );
			HNXmlFile.AddAttributes(fbfxgcf0, "RGF", GetValue(cd, "RGF", "HJ") );
			HNXmlFile.AddAttributes(fbfxgcf0, "QFRGF", GetValue(cd, "QFRGF", "HJ") );
			// The four fare codes separated by semicolons are added together into one CLF amount
			// by GetValue.
			HNXmlFile.AddAttributes(fbfxgcf0, "CLF", GetValue(cd, "KSCLF;KSSBF;KSZCF;QTF", "HJ") );
			HNXmlFile.AddAttributes(fbfxgcf0, "JXF", GetValue(cd, "KSJXF", "HJ") );
			HNXmlFile.AddAttributes(fbfxgcf0, "QFJXF", GetValue(cd, "QFJXF", "HJ") );
			HNXmlFile.AddAttributes(fbfxgcf0, "GLF", GetValue(cd, "AGL", "HJ") );
			HNXmlFile.AddAttributes(fbfxgcf0, "LR", GetValue(cd, "ALR", "HJ") );
            HNXmlFile.AddAttributes(fbfxgcf0, "GCPWF", GetValue(cd, "GCPWF", "HJ"));
            HNXmlFile.AddAttributes(fbfxgcf0, "JYGHF", GetValue(cd, "JYGHJF", "HJ"));
            HNXmlFile.AddAttributes(fbfxgcf0, "ZFGJJ", GetValue(cd, "ZFGJJ", "HJ"));
            HNXmlFile.AddAttributes(fbfxgcf0, "AQZRX", GetValue(cd, "AQZRX", "HJ"));
            HNXmlFile.AddAttributes(fbfxgcf0, "SHBXF", GetValue(cd, "SHBXF", "HJ"));
            // Task is set only on a real collection, so the QDXM list is written only when bill
            // items were found.
            if (cd.Task != null)
            {
                cDept editStruct = new cDept();
                XmlNode fbgc;
                List<cDept> leafList=NowFloor.GetLeafNode(cDeptTask);
                // When any leaf under the unit work is a grouping node (type below 50), the bill
                // items are written in one FBGC per leaf. Otherwise they go straight under
                // FBFXGCF.
                if (leafList != null && leafList.Exists(d => d.GetNodeType() < 50))
                {
                    foreach (cDept deptParent in leafList)
                    {
                        // Collects the bill items under this leaf only. A leaf with no Task list,
                        // or no bill items, gets no FBGC node.
                        editStruct = GetDeptCollectionByGclbh(deptParent, 50 );
                        if (editStruct != null)
                        {
                            editStruct.SetNumber(deptParent.GetNumber());
                            // The FBGC name is the dotted description path from the unit work down
                            // to the leaf.
                            editStruct.SetDescrip(GetDwgcMC(deptParent, cDeptTask));
                            editStruct.SetPjXMNumber(deptParent.GetPjXMNumber());
                            fbgc = HNXmlFile.AddXmlNode(fbfxgcf0, "FBGC");
                            HNXmlFile.AddAttributes(fbgc, "BM", editStruct.GetPjXMNumber());
                            HNXmlFile.AddAttributes(fbgc, "FBGCMC", editStruct.GetDescrip());
                            HNXmlFile.AddAttributes(fbgc, "JE", Math.Round(editStruct.GetSubTotal(), 2));
                            if (editStruct.Task != null)
                                AddXmlQDXM(fbgc, editStruct, "QDXM");
                        }
                    }
                }
                else if (cd.Task != null)
                {
                    // The collection takes the unit work's code, description and number before its
                    // items are written.
                    cd.SetNumber(cDeptTask.GetNumber());
                    cd.SetDescrip(cDeptTask.GetDescrip());
                    cd.SetPjXMNumber(cDeptTask.GetPjXMNumber());
                    AddXmlQDXM(fbfxgcf0, cd, "QDXM");
                }
			}
        }

        /// <summary>
        /// Joins descriptions upward from cDept, stopping below the node whose number equals
        /// deptDXGC's. "Wall" under "Block A" under that node gives "Block A.Wall". With no match,
        /// or a null deptDXGC, the path runs to the top.
        /// </summary>
        private string GetDwgcMC(cDept cDept, cDept deptDXGC)
        {
            string sDX = cDept.GetDescrip();
            cDept temp = cDept.GetParent();
            while (temp != null)
            {
                if (deptDXGC != null && temp.GetPjXMNumber() == deptDXGC.GetPjXMNumber())
                    break;
                sDX = temp.GetDescrip() + "." + sDX;
                temp = temp.GetParent();
            }
            return sDX;
        }

        /// <summary>
        /// 措施项目费
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="cDept"></param>
        private void AddXmlCSXMF(XmlNode xmlNode, cDept cDept)
        {
            // DJCSF is always written, and ZJCSF is always written after it, even when there are
            // no measure items.
            XmlNode csxmf0 = HNXmlFile.AddXmlNode(xmlNode, "CSXMF");
            XmlNode djcsf = HNXmlFile.AddXmlNode(csxmf0, "DJCSF");
            cDept cd = GetDeptCollectionByGclbh(cDept, 60);
            // Without measure items every DJCSF figure is written as zero and no CSQDXM rows
            // follow.
            if (cd == null)
            {
                HNXmlFile.AddAttributes(djcsf, "JE", 0d);
                HNXmlFile.AddAttributes(djcsf, "ZGJ", 0d);
                HNXmlFile.AddAttributes(djcsf, "RGF", 0d);
                HNXmlFile.AddAttributes(djcsf, "QFRGF", 0d);
                HNXmlFile.AddAttributes(djcsf, "CLF", 0d);
                HNXmlFile.AddAttributes(djcsf, "JXF", 0d);
                HNXmlFile.AddAttributes(djcsf, "QFJXF", 0d);
                HNXmlFile.AddAttributes(djcsf, "GLF", 0d);
                HNXmlFile.AddAttributes(djcsf, "LR", 0d);
                HNXmlFile.AddAttributes(djcsf, "GCPWF", 0d);
                HNXmlFile.AddAttributes(djcsf, "JYGHF", 0d);
                HNXmlFile.AddAttributes(djcsf, "ZFGJJ", 0d);
                HNXmlFile.AddAttributes(djcsf, "AQZRX", 0d);
                HNXmlFile.AddAttributes(djcsf, "SHBXF", 0d);
            }
            else
            {
                HNXmlFile.AddAttributes(djcsf, "JE", Math.Round(cd.GetSubTotal(), 2));
                HNXmlFile.AddAttributes(djcsf, "ZGJ", GetValue(cd, "ZGHJ", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "RGF", GetValue(cd, "RGF", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "QFRGF", GetValue(cd, "QFRGF", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "CLF", GetValue(cd, "KSCLF;KSSBF;KSZCF;QTF", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "JXF", GetValue(cd, "KSJXF", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "QFJXF", GetValue(cd, "QFJXF", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "GLF", GetValue(cd, "AGL", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "LR", GetValue(cd, "ALR", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "GCPWF", GetValue(cd, "GCPWF", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "JYGHF", GetValue(cd, "JYGHJF", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "ZFGJJ", GetValue(cd, "ZFGJJ", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "AQZRX", GetValue(cd, "AQZRX", "HJ"));
                HNXmlFile.AddAttributes(djcsf, "SHBXF", GetValue(cd, "SHBXF", "HJ"));
                AddXmlQDXM(djcsf, cd, "CSQDXM");
            }
            XmlNode zjcsf = HNXmlFile.AddXmlNode(csxmf0, "ZJCSF");
            // ZJCSF rows come from the "ZJCS" fare expression for this unit work's number, not
            // from departments.
            cFareItem fareZJCS = NowFloor.GetPjoFareExpress(NowFloor.GetPjoFareMould(), "ZJCS", cDept.GetPjXMNumber(), false);
            if (fareZJCS != null && fareZJCS.GetFareItems() != null)
            {
                int iCount = 0;
                string sXh = "";
                // XH and XXMBMH both carry the running count 1, 2, 3 in the fare expression's
                // enumeration order.
                foreach (cFareItem cf in fareZJCS.GetFareItems().Values)
                {
                    XmlNode zjcsfxm = HNXmlFile.AddXmlNode(zjcsf, "ZJCSFXM");
                    iCount++;
                    sXh = iCount.ToString();
                    HNXmlFile.AddAttributes(zjcsfxm, "XH", sXh);
                    HNXmlFile.AddAttributes(zjcsfxm, "XXMBMH", sXh);
                    HNXmlFile.AddAttributes(zjcsfxm, "FYMC", cf.GetDescript());
                    HNXmlFile.AddAttributes(zjcsfxm, "QFJC", cf.GetExplain());
                    HNXmlFile.AddAttributes(zjcsfxm, "QFFL", cf.GetRate());
                    // Amounts are read from the unit-work department with the "c" kind and 2 as
                    // the last argument of GetFareFee.
                    HNXmlFile.AddAttributes(zjcsfxm, "JE", cDept.GetFareFee(cf.GetFareId(), "c", 2));
                    HNXmlFile.AddAttributes(zjcsfxm, "BZ", cf.GetRemark());
                    // AQWMF gives XMLB 1, DYJSG gives 3, and every other fare code gives 0.
                    switch (cf.GetFareCode())
                    {
                        case "AQWMF":
                            HNXmlFile.AddAttributes(zjcsfxm, "XMLB", 1d);
                            break;
                        case "DYJSG":
                            HNXmlFile.AddAttributes(zjcsfxm, "XMLB", 3d);
                            break;
                        default:
                            HNXmlFile.AddAttributes(zjcsfxm, "XMLB", 0d);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 其他项目费
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="cDept"></param>
        private void AddXmlQTXMF(XmlNode xmlNode, cDept cDept)
        {
            XmlNode qtxmf0 = HNXmlFile.AddXmlNode(xmlNode, "QTXMF");
            // Rows come from the "QTXMF" fare expression for this unit work. With none, an empty
            // QTXMF node is left.
            cFareItem fareQTXMF = NowFloor.GetPjoFareExpress(NowFloor.GetPjoFareMould(), "QTXMF", cDept.GetPjXMNumber(), false);
            if (fareQTXMF != null && fareQTXMF.GetFareItems() != null)
            {
                int iCount = 0;
                int iChild = 0;
                string sXh = "";
                foreach (cFareItem cf in fareQTXMF.GetFareItems().Values)
                {
                    XmlNode qtxm = HNXmlFile.AddXmlNode(qtxmf0, "QTXM");
                    iCount++;
                    sXh = iCount.ToString();
                    HNXmlFile.AddAttributes(qtxm, "XH", sXh);
                    HNXmlFile.AddAttributes(qtxm, "XMMC", cf.GetDescript());
                    HNXmlFile.AddAttributes(qtxm, "JE", cDept.GetFareFee(cf.GetFareId(), "c", 2));
                    HNXmlFile.AddAttributes(qtxm, "BZ", cf.GetRemark());
                    // XMLB repeats the row's XH value.
                    HNXmlFile.AddAttributes(qtxm, "XMLB", sXh);
                    if (cf.GetFareItems() != null)
                    {
                        // The child counter restarts for each parent, so the children of the
                        // second row are numbered "2.1", "2.2" and so on.
                        iChild = 0;
                        foreach (cFareItem child in cf.GetFareItems().Values)
                        {
                            XmlNode qtxmChild = HNXmlFile.AddXmlNode(qtxm, "QTXM");
                            iChild++;
                            HNXmlFile.AddAttributes(qtxmChild, "XH", sXh + "." + iChild.ToString());
                            HNXmlFile.AddAttributes(qtxmChild, "XMMC", child.GetDescript());
                            HNXmlFile.AddAttributes(qtxmChild, "JE", cDept.GetFareFee(child.GetFareId(), "c", 2));
                            HNXmlFile.AddAttributes(qtxmChild, "BZ", child.GetRemark());
                            HNXmlFile.AddAttributes(qtxmChild, "XMLB", sXh + "." + iChild.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a category string from the first bill item below the department whose code has
        /// at least five characters, judged by the code's first two and first four characters.
        /// Returns "0" when no item decides.
        /// </summary>
        private string GetZylb(cDept dept)
        {
            // The trailing dot limits the search to the department's descendants, and only nodes
            // of type 50 or more count.
            string sPrefix = dept.GetXuhao() + ".";
            var temparys = from t in NowFloor.fDepts.Values
                           where !t.GetIhave() && t.GetXuhao().StartsWith(sPrefix) && t.GetNodeType() >= 50
                           orderby t.GetXuhao()
                           select t;
            foreach (cDept cd in temparys)
            {
                string sNumber = cd.GetNumber();
                // Codes that are empty or shorter than five characters are passed over, and the
                // next item is tried.
                if (string.IsNullOrEmpty(sNumber) || sNumber.Length < 5)
                    continue;
                string sMajor = sNumber.Substring(0, 2);
                string sChapter = sNumber.Substring(0, 4);
                switch (sMajor)
                {
                    case "01":
                        // A chapter of "0117" moves on to the next item. Chapters 0108 to 0115
                        // give "1", and any other "01" code gives "0"; for example 010801001 gives
                        // "1".
                        switch (sChapter)
                        {
                            case "0117":
                                continue;
                            case "0108":
                            case "0109":
                            case "0110":
                            case "0111":
                            case "0112":
                            case "0113":
                            case "0114":
                            case "0115":
                                return "1";
                        }
                        return "0";
                    case "02":
                        return "4";
                    case "03":
                        return "2";
                    case "04":
                        switch (sChapter)
                        {
                            // Chapters 0410 and 0411 return null, chapters 0402 to 0404 give "6",
                            // and the rest of "04" gives "5".
                            case "0410":
                            case "0411":
                                return null;
                            case "0402":
                            case "0403":
                            case "0404":
                                return "6";
                        }
                        return "5";
                    case "05":
                        return "3";
                }
                // A code long enough but with an unlisted leading pair ends the search with "0".
                return "0";
            }
            return "0";
        }
       
        /// <summary>
        /// 暂列金额
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="cDept"></param>
        private void AddXmlZLJE(XmlNode xmlNode, cDept cDept)
        {
            XmlNode zlje0 = HNXmlFile.AddXmlNode(xmlNode, "ZLJE");
            // Code 71 has no dedicated test in GetDeptCollectionByGclbh, so only nodes whose node
            // type is exactly 71 are listed.
            cDept cDeptZLJE = GetDeptCollectionByGclbh(cDept, 71);
            if (cDeptZLJE != null)
            {
                int intNumber = 0;
                foreach (cDept cd in cDeptZLJE.Task)
                {
                    intNumber++;
                    XmlNode zljeZc = HNXmlFile.AddXmlNode(zlje0, "ZLJE_ZC");
                    // XH is written as a double counter starting at 1; ZDJE is the item's task sum
                    // rounded to two decimals.
                    HNXmlFile.AddAttributes(zljeZc, "XH", (double)intNumber);
                    HNXmlFile.AddAttributes(zljeZc, "ZDJE", Math.Round(cd.GetTaskSum(),2));
                    HNXmlFile.AddAttributes(zljeZc, "JLDW", cd.GetUnit());
                    HNXmlFile.AddAttributes(zljeZc, "XMMC", cd.GetDescrip());
                    HNXmlFile.AddAttributes(zljeZc, "BZ", cd.GetRemark());
                }
            }
        }

        /// <summary>
        /// 主要材料数量及暂估价表
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="cDept"></param>
        private void AddXmlZGJ(XmlNode xmlNode, cDept cDept)
        {
            XmlNode zgj0 = HNXmlFile.AddXmlNode(xmlNode, "ZGJ");
            int intZGJ=0;
            XmlNode zgjCl0 = HNXmlFile.AddXmlNode(zgj0, "ZGJ_CL");
            // Only usage items already present on the department are read; nothing is recalculated
            // here.
            if (cDept.GetUsageItem() != null)
            {
                foreach (vResource ru in cDept.GetUsageItem().Values)
                {
                    // Rows are kept only when their resource exists and GetZOrDH is true.
                    if (ru.GetResource() == null || ru.GetResource().GetZOrDH() == false)
                        continue;
                    intZGJ++;
                    XmlNode zgjClmx = HNXmlFile.AddXmlNode(zgjCl0, "ZGJ_CLMX");
                    HNXmlFile.AddAttributes(zgjClmx, "XH", intZGJ.ToString());
                    HNXmlFile.AddAttributes(zgjClmx, "BM", ru.GetResource().GetStandardindex());
                    HNXmlFile.AddAttributes(zgjClmx, "CLMC", ru.GetResource().GetDescrip());
                    HNXmlFile.AddAttributes(zgjClmx, "GGXH", "");
                    HNXmlFile.AddAttributes(zgjClmx, "JLDW", ru.GetResource().GetUnit());
                    HNXmlFile.AddAttributes(zgjClmx, "ZGSL", Math.Round(ru.GetSumQuantity(), 4));
                    // ZGSL is the summed quantity rounded to four decimals. HJ is price times the
                    // unrounded quantity, rounded to two, so price 12.5 and quantity 3.33336 give
                    // HJ 41.67.
                    HNXmlFile.AddAttributes(zgjClmx, "HJ", Math.Round(ru.GetResource().GetPrice() * ru.GetSumQuantity(),2));
                    HNXmlFile.AddAttributes(zgjClmx, "DJ", ru.GetResource().GetPrice());
                    HNXmlFile.AddAttributes(zgjClmx, "BZ", ru.GetResource().GetRemark());
                }
            }

            {
                XmlNode zgjZygc0 = HNXmlFile.AddXmlNode(zgj0, "ZGJ_ZYGC");
                // ZGJ_ZYGC is filled from the nodes whose type is exactly 75; ZGJ_ZYGC itself is
                // written even when there are none.
                cDept deptSpecifical = GetDeptCollectionByGclbh(cDept, 75);
                if (deptSpecifical != null)
                {
                    // The counter is reused and restarts at zero, so these rows are numbered from
                    // 1 independently of the ZGJ_CLMX rows.
                    intZGJ = 0;
                    foreach (cDept _cDept in deptSpecifical.Task)
                    {
                        intZGJ += 1;
                        XmlNode zgjZygcmx = HNXmlFile.AddXmlNode(zgjZygc0, "ZGJ_ZYGCMX");
                        HNXmlFile.AddAttributes(zgjZygcmx, "XH", (double)intZGJ);
                        HNXmlFile.AddAttributes(zgjZygcmx, "JE", Math.Round(_cDept.GetTaskSum(),2));
                        HNXmlFile.AddAttributes(zgjZygcmx, "GCMC", _cDept.GetDescrip());
                        HNXmlFile.AddAttributes(zgjZygcmx, "GCNR", _cDept.GetWorkContent());
                        HNXmlFile.AddAttributes(zgjZygcmx, "BZ", _cDept.GetRemark());
                    }
                }
            }
        }

        /// <summary>
        /// 计日工，根据类别区分
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="cDept"></param>
        private void AddXmlJRG(XmlNode xmlNode, cDept cDept)
        {
            XmlNode jrg0 = HNXmlFile.AddXmlNode(xmlNode, "JRG");//计日工
            XmlNode rgfy = HNXmlFile.AddXmlNode(jrg0, "JRG_RGFY");//人工费
            XmlNode jjfy = HNXmlFile.AddXmlNode(jrg0, "JRG_CLFY");//材料费
            XmlNode cljxfy = HNXmlFile.AddXmlNode(jrg0, "JRG_JXFY");//机械费
            // Per-group totals, written as JE after the loop, so a group with no rows still gets
            // JE 0.
            double rgfySum = 0;
            double jjfySum = 0;
            double cljxfySum = 0;
            // Code 80 selects nodes through IsDayWork.
            cDept cDeptjrg = GetDeptCollectionByGclbh(cDept, 80);
            if (cDeptjrg != null)
            {
                XmlNode dataNode = null;
                foreach (cDept cd in cDeptjrg.Task)
                {
                    // Type 81 goes to JRG_CLFY and type 82 to JRG_JXFY. Every other type, whatever
                    // it is, goes to JRG_RGFY.
                    switch (cd.GetNodeType())
                    {
                        default:
                            dataNode = HNXmlFile.AddXmlNode(rgfy, "JRG_ZC");//人工费
                            rgfySum = rgfySum + cd.GetTaskSum();
                            break;
                        case 81:
                            dataNode = HNXmlFile.AddXmlNode(jjfy, "JRG_ZC");
                            jjfySum = jjfySum + cd.GetTaskSum();
                            break;
                        case 82:
                            dataNode = HNXmlFile.AddXmlNode(cljxfy, "JRG_ZC");
                            cljxfySum = cljxfySum + cd.GetTaskSum();
                            break;
                    }
                    HNXmlFile.AddAttributes(dataNode, "BH", cd.GetNumber());
                    HNXmlFile.AddAttributes(dataNode, "ZHDJ", cd.GetSbdj());
                    HNXmlFile.AddAttributes(dataNode, "HJ", Math.Round(cd.GetTaskSum(),2));
                    HNXmlFile.AddAttributes(dataNode, "XMMC", cd.GetDescrip());
                    HNXmlFile.AddAttributes(dataNode, "ZDSL", cd.GetDefineGczl());
                    HNXmlFile.AddAttributes(dataNode, "BZ", cd.GetRemark());
                }
            }
            // The group totals are rounded only here, after the unrounded task sums have been
            // added up.
            HNXmlFile.AddAttributes(rgfy, "JE", Math.Round(rgfySum,2));
            HNXmlFile.AddAttributes(jjfy, "JE", Math.Round(jjfySum,2));
            HNXmlFile.AddAttributes(cljxfy, "JE", Math.Round(cljxfySum,2));
        }

        /// <summary>
        /// 总承包服务费
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="cDept"></param>
        private void AddXmlZCBFWF(XmlNode xmlNode, cDept cDept)
        {
            XmlNode zfwf0=HNXmlFile.AddXmlNode(xmlNode, "ZCBFWF");
            XmlNode zyszfwf = HNXmlFile.AddXmlNode(zfwf0, "FBR_FBZYGCFWF");
            // FBR_TGCLCBF is always written empty.
            HNXmlFile.AddXmlNode(zfwf0, "FBR_TGCLCBF");
            // Rows come from the nodes whose type is exactly 73.
            cDept cDeptZCBFWF = GetDeptCollectionByGclbh(cDept, 73);
            if (cDeptZCBFWF != null)
            {
                XmlNode dataNode = null;
                int icount = 0;
                foreach (cDept cd in cDeptZCBFWF.Task)
                {
                    // XMJZ defaults to the task sum as text, and FL defaults to "100".
                    string sTemp = cd.GetTaskSum().ToString();
                    string sRate = "100";
                    if (!string.IsNullOrEmpty(cd.GetTenderContent()))
                    {
                        // A tender content such as "50000;x;3" is split on semicolons, commas,
                        // asterisks and newlines. The first piece becomes XMJZ and the third
                        // becomes FL, while the second and any further pieces are ignored.
                        string[] ssplit = cd.GetTenderContent().Split(';', ',', '*', '\n');
                        for (int idx = 0; idx < ssplit.Length; idx++)
                        {
                            switch (idx)
                            {
                                case 0:
                                    sTemp = ssplit[0];
                                    continue;
                                case 1:
                                    continue;
                                case 2:
                                    sRate = ssplit[2];
                                    continue;
                            }
                        }
                    }
                    dataNode = HNXmlFile.AddXmlNode(zyszfwf, "FBR_FBZYGCFWFMX");
                    icount++;
                    HNXmlFile.AddAttributes(dataNode, "XH", (double)icount);
                    HNXmlFile.AddAttributes(dataNode, "GCMC", cd.GetDescrip());
                    HNXmlFile.AddAttributes(dataNode, "XMJZ", sTemp);
                    // An empty third piece, as in "50000;;", falls back to "100".
                    HNXmlFile.AddAttributes(dataNode, "FL", string.IsNullOrEmpty(sRate) ? "100" : sRate);
                    HNXmlFile.AddAttributes(dataNode, "JE", Math.Round(cd.GetTaskSum(),2));
                    HNXmlFile.AddAttributes(dataNode, "FWNR", cd.GetRemark());
                    HNXmlFile.AddAttributes(dataNode, "BZ", "");
                }
            }
        }

        /// <summary>
        /// Always writes an empty SPYXCQZ node.
        /// </summary>
        private void AddXmlSPYXCQZ(XmlNode xmlNode,cDept cDept)
        {
            HNXmlFile.AddXmlNode(xmlNode, "SPYXCQZ");
        }

        //费用明细
        private void AddXmlFYHZ(XmlNode xmlNode, cDept cDept)
        {
            // FYHZ is always written; its rows appear only when the floor has a fare table with
            // items.
            XmlNode fyhz = HNXmlFile.AddXmlNode(xmlNode, "FYHZ");
            if (NowFloor.GetPjoFareMould() != null && NowFloor.GetPjoFareMould().GetFareItems() != null)
            {
                // Items are taken in GetSeqNumber order, and only those whose ParentCode is null
                // become top-level FYXM rows.
                IOrderedEnumerable<cFareItem> tmpryas = from p in NowFloor.GetPjoFareMould().GetFareItems().Values
                                                        orderby p.GetSeqNumber()
                                                        select p;
                int iCount=0;
                foreach (cFareItem cd in tmpryas)
                {
                    if (cd.GetParentCode() == null)
                    {
                        iCount++;
                        XmlNode fYXM = HNXmlFile.AddXmlNode(fyhz, "FYXM");
                        HNXmlFile.AddAttributes(fYXM, "XH", cd.GetSeqNo());
                        HNXmlFile.AddAttributes(fYXM, "GCNR", cd.GetDescript());
                        HNXmlFile.AddAttributes(fYXM, "JSJCSM", cd.GetExplain());
                        // QFJS, QFFL and JE are GetValue's "JS", "XS" and "HJ" readings for the
                        // same fare code on the unit work.
                        HNXmlFile.AddAttributes(fYXM, "QFJS", GetValue(cDept, cd.GetFareCode(), "JS"));
                        HNXmlFile.AddAttributes(fYXM, "QFFL", GetValue(cDept, cd.GetFareCode(), "XS"));
                        HNXmlFile.AddAttributes(fYXM, "JE", GetValue(cDept, cd.GetFareCode(), "HJ"));
                        HNXmlFile.AddAttributes(fYXM, "BZ", cd.GetRemark());
                        HNXmlFile.AddAttributes(fYXM, "FYLB", GetFylb(cd) );

                        CTools.GetNumber(cd.GetSeqNo());
                        // The count is raised before this test, so only the first five top-level
                        // rows get their sub-items written.
                        if (cd.GetFareItems() != null && iCount < 6)
                        {
                            AddXmlFYHZ(fYXM, cDept, cd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 费用明细的子项
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="cDept"></param>
        /// <param name="cf"></param>
        private void AddXmlFYHZ(XmlNode xmlNode, cDept cDept, cFareItem cf)
        {
            // Writes every sub-item in GetSeqNumber order and recurses to any depth. There is no
            // five-row limit here, and each call is made only when GetFareItems is not null.
            var tmpryas = from p in cf.GetFareItems().Values
                          orderby p.GetSeqNumber()
                          select p;
            foreach (cFareItem child in tmpryas)
            {
                XmlNode fYXM = HNXmlFile.AddXmlNode(xmlNode, "FYXM");
                HNXmlFile.AddAttributes(fYXM, "XH", child.GetSeqNo());
                HNXmlFile.AddAttributes(fYXM, "GCNR", child.GetDescript());
                HNXmlFile.AddAttributes(fYXM, "JSJCSM", child.GetExplain());
                HNXmlFile.AddAttributes(fYXM, "QFJS", GetValue(cDept, child.GetFareCode(), "JS"));
                HNXmlFile.AddAttributes(fYXM, "QFFL", GetValue(cDept, child.GetFareCode(), "XS"));
                HNXmlFile.AddAttributes(fYXM, "JE", GetValue(cDept, child.GetFareCode(), "HJ"));
                HNXmlFile.AddAttributes(fYXM, "BZ", child.GetRemark());
                HNXmlFile.AddAttributes(fYXM, "FYLB", GetFylb(child));
                if (child.GetFareItems() != null)
                {
                    AddXmlFYHZ(fYXM, cDept, child);
                }
            }
        }

        /// <summary>
        /// Maps fare codes to fixed category strings such as "2.4.1"; any code not listed gives
        /// "8".
        /// </summary>
        private string GetFylb(cFareItem cFareItem)
        {
            string tFYLB = "";
            switch (cFareItem.GetFareCode())
            {
            	case "ZJFY": tFYLB = "1"; break;
                case "RGF": tFYLB = "1.1"; break;
                case "QFRGF": tFYLB = "1.1.1"; break;
                case "KSCLF": tFYLB = "1.2"; break;
                case "KSJXF": tFYLB = "1.3"; break;
                case "QFJXF": tFYLB = "1.3.1"; break;
                case "GXFYHLR": tFYLB = "2"; break;
                case "AGL": tFYLB = "2.1"; break;
                case "ALR": tFYLB = "2.2"; break;
                case "ZZCSF": tFYLB = "2.3"; break;
                case "AQWMF": tFYLB = "2.3.1"; break;
                case "GFZ": tFYLB = "2.4"; break;
                case "GCPWF": tFYLB = "2.4.1"; break;
                case "JYGHJF": tFYLB = "2.4.2"; break;
                case "ZFGJJ": tFYLB = "2.4.3"; break;
                case "AQZRX": tFYLB = "2.4.4"; break;
                case "SHBXF": tFYLB = "2.4.5"; break;
                case "JAFY": tFYLB = "3"; break;
                case "XXSE": tFYLB = "4"; break;
                case "FJSF": tFYLB = "5"; break;
                case "QTXMF": tFYLB = "6"; break;
                case "YH": tFYLB = "7"; break;
                case "ZHDJ": tFYLB = "9"; break;
                default: tFYLB = "8"; break;
            }
            return tFYLB;
        }

        /// <summary>
        /// 计入单位工程材料表
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="dept"></param>
        /// <param name="sNode"></param>
        private void AddXmlXX(XmlNode xmlNode, cDept dept, string sNode)
        {
            XmlNode jrds1 = HNXmlFile.AddXmlNode(xmlNode, sNode);
            // Writes the named table node even when the department has no usage items.
            if (dept.GetUsageItem() != null)
            {
                int icount = 0;
                string sNoed = "";
                foreach (vResource reUsage in dept.GetUsageItem().Values)
                {
                    // Resources that are missing or flagged by GetIhave are never listed in any
                    // table.
                    if (reUsage.GetResource() == null || reUsage.GetResource().GetIhave())
                    {
                        continue;
                    }
                    switch (sNode)
                    {
                        // Each table applies its own resource flag; RCJHZ takes every remaining
                        // resource.
                        case "FBRTGCLSB":
                            if (reUsage.GetResource().GetConstructionMaterialAppliances() == false)
                            {
                                continue;
                            }
                            sNoed = "FBRTGCLSBMX";
                            break;
                        case "CBRTGCLSB":
                            if (reUsage.GetResource().GetConstructionMaterialAppliances() == false)
                                continue;
                            sNoed = "CBRTGCLSBMX";
                            break;
                        case "PSCLZYB":
                            if (reUsage.GetResource().IsRigidLoss() == false)
                            {
                                continue;
                            }
                            sNoed = "PSCLMX";
                            break;
                        case "RCJHZ":
                            sNoed = "RCJMX";
                            break;
                        case "ZGJ_CL":
                            if (reUsage.GetResource().GetZOrDH() == false)
                                continue;
                            sNoed = "ZGJ_CLMX";
                            break;
                        case "PHBZC":
                            if (reUsage.GetResource().GetPellets() == null || reUsage.GetResource().GetPellets().Count == 0)
                                continue;
                            sNoed = "PSCLMX";
                            break;
                    }
                    // XH counts only the rows actually written, so skipped resources leave no
                    // gaps.
                    icount++;
                    XmlNode dataNode = HNXmlFile.AddXmlNode(jrds1, sNoed);
                    HNXmlFile.AddAttributes(dataNode, "XH", icount.ToString());
                    // BM and RJBM both take the resource number.
                    HNXmlFile.AddAttributes(dataNode, "BM", reUsage.GetResource().GetNumber());
                    HNXmlFile.AddAttributes(dataNode, "RJBM", reUsage.GetResource().GetNumber());
                    HNXmlFile.AddAttributes(dataNode, "MC", reUsage.GetResource().GetDescrip());
                    HNXmlFile.AddAttributes(dataNode, "SL", Math.Round(reUsage.GetSumQuantity(),4) );
                    switch (sNode)
                    {
                        case "FBRTGCLSB":
                            HNXmlFile.AddAttributes(dataNode, "DW", reUsage.GetResource().GetUnit());
                            HNXmlFile.AddAttributes(dataNode, "DJ", reUsage.GetResource().GetPrice());
                            HNXmlFile.AddAttributes(dataNode, "JHFS", reUsage.GetResource().GetPrice());
                            HNXmlFile.AddAttributes(dataNode, "SHDD", reUsage.GetResource().GetPrice());
                            break;
                        case "CBRTGCLSB":
                            HNXmlFile.AddAttributes(dataNode, "DW", reUsage.GetResource().GetUnit());
                            HNXmlFile.AddAttributes(dataNode, "FXXS","0");
                            // MidpointRounding.AwayFromZero rounds an exact half up in size, so
                            // 0.125 becomes 0.13 instead of the default to-even 0.12.
                            HNXmlFile.AddAttributes(dataNode, "JZDJ", Math.Round(reUsage.GetResource().GetCost(),2, MidpointRounding.AwayFromZero));
                            HNXmlFile.AddAttributes(dataNode, "TBDJ", Math.Round(reUsage.GetResource().GetPrice(),2, MidpointRounding.AwayFromZero));
                            HNXmlFile.AddAttributes(dataNode, "FBRQRDJ", reUsage.GetResource().GetPrice());
                            HNXmlFile.AddAttributes(dataNode, "BZQZ", 0d);
                            HNXmlFile.AddAttributes(dataNode, "JQJGZS", 0d);
                            HNXmlFile.AddAttributes(dataNode, "XXJGZS", 0d);
                            break;
                        case "PSCLZYB":
                            HNXmlFile.AddAttributes(dataNode, "GGXH", "");
                            HNXmlFile.AddAttributes(dataNode, "JLDW",reUsage.GetResource().GetUnit());
                            HNXmlFile.AddAttributes(dataNode, "ZGSL", reUsage.GetResource().GetZOrDH() ? Math.Round(reUsage.GetSumQuantity(),4) : 0.00 );
                            HNXmlFile.AddAttributes(dataNode, "HJ", Math.Round(reUsage.GetResource().GetPrice() * reUsage.GetSumQuantity(), 2));
                            HNXmlFile.AddAttributes(dataNode, "DJ", Math.Round(reUsage.GetResource().GetPrice(), 2, MidpointRounding.AwayFromZero));
                            break;
                        case "RCJHZ":
                            HNXmlFile.AddAttributes(dataNode, "GGXH", "");
                            HNXmlFile.AddAttributes(dataNode, "DW", reUsage.GetResource().GetUnit());
                            HNXmlFile.AddAttributes(dataNode, "JJ", Math.Round(reUsage.GetResource().GetCost(), 2, MidpointRounding.AwayFromZero));
                            HNXmlFile.AddAttributes(dataNode, "SCJ", Math.Round(reUsage.GetResource().GetPrice(), 2, MidpointRounding.AwayFromZero));
                            // JXSSL is the resource's city tax rate, written unrounded.
                            HNXmlFile.AddAttributes(dataNode, "JXSSL",reUsage.GetResource().GetCityTaxRate());
                            HNXmlFile.AddAttributes(dataNode, "CSSCJ", Math.Round(reUsage.GetResource().GetCityprice(),2));
                            HNXmlFile.AddAttributes(dataNode, "ZYCLBZ", reUsage.GetResource().GetMaterialToHaveBuilt() ? "true" : "false");
                            HNXmlFile.AddAttributes(dataNode, "ZGJBZ", reUsage.GetResource().GetZOrDH() ? "true" : "false");
                            HNXmlFile.AddAttributes(dataNode, "JGCBZ", reUsage.GetResource().GetConstructionMaterialAppliances() ? "true" : "false");
                            // GLJLB comes from GetGljlb, which works from the resource's node
                            // type, unit, material type and equipment flag.
                            HNXmlFile.AddAttributes(dataNode, "GLJLB", GetGljlb(reUsage.GetResource()));
                            break;
                    }
                    HNXmlFile.AddAttributes(dataNode, "BZ", reUsage.GetResource().GetRemark());
                }
            }
        }

        /// <summary>
        /// 清单内容信息
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="dept"></param>
        /// <param name="sNode"></param>
        /// <returns></returns>
        private bool AddXmlQDXM(XmlNode xmlNode, cDept dept, string sNode)
        {
            XmlNode qDXM0 = null;
            int rBxh = 0;//billXuhao
            string sTemp = "";
            string sTemp1 = "";

            try
            {
                // Returns false without writing anything for a missing department or a department
                // with no Task list.
                if (dept == null)
                    return false;
                if (dept.Task == null)
                    return false;
                // Items flagged by GetIhave are dropped, and the rest are written in
                // sequence-number string order.
                var temparys = from t in dept.Task
                               where t.GetIhave() == false
                               orderby t.GetXuhao()
                               select t;
                foreach (cDept cd in temparys)
                {
                    qDXM0 = HNXmlFile.AddXmlNode(xmlNode, sNode);
                    sTemp = cd.GetDescrip();
                    sTemp1 = "";
                    // Only a line break after the first character splits the text. The first line
                    // becomes XMMC and the rest becomes XMTZ, so "Wall\r\nA\r\nB" gives XMMC
                    // "Wall" and XMTZ "A\nB\n".
                    rBxh = cd.GetDescrip().IndexOf("\r\n");//支持Excel单元格换行#rn
                    if (rBxh > 0)
                    {
                        sTemp = cd.GetDescrip().Substring(0, rBxh);
                        sTemp1 = cd.GetDescrip().Substring(rBxh + 2);
                    }
                    else
                    {
                        rBxh = cd.GetDescrip().IndexOf("\n");//支持Excel单元格换行#n
                        if (rBxh > 0)
                        {
                            sTemp = cd.GetDescrip().Substring(0, rBxh);
                            sTemp1 = cd.GetDescrip().Substring(rBxh + 1);
                        }
                    }
                    // QBXH is a class-wide counter, so XH keeps counting across every QDXM and
                    // CSQDXM list in the export. Nothing shown resets it between WriteXML calls.
                    QBXH++;
                    HNXmlFile.AddAttributes(qDXM0, "XH", QBXH.ToString());
                    HNXmlFile.AddAttributes(qDXM0, "XMBM", cd.GetNumber());
                    HNXmlFile.AddAttributes(qDXM0, "XMMC", sTemp);
                    HNXmlFile.AddAttributes(qDXM0, "JLDW", cd.GetUnit());
                    HNXmlFile.AddAttributes(qDXM0, "GCL", cd.GetDefineGczl());
                    if (!string.IsNullOrEmpty(sTemp1))
                    {
                        // Line breaks are normalised to "\n", and one trailing "\n" is added
                        // whenever there is any feature text.
                        sTemp1 = sTemp1.Replace("\r\n", "\n");//支持Excel单元格换行
                        sTemp1 = sTemp1 + "\n";
                    }
                    HNXmlFile.AddAttributes(qDXM0, "XMTZ", sTemp1);
                    HNXmlFile.AddAttributes(qDXM0, "GCNR", GetBillInfo(cd, "w"));
                    HNXmlFile.AddAttributes(qDXM0, "JSGZ", GetBillInfo(cd, "c"));
                    // XmlType 0 writes every cost figure as zero and no XHLBZXM children.
                    if (xmltype == 0)
                    {
                        HNXmlFile.AddAttributes(qDXM0, "ZHDJ", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "HJ", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "ZJFY", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "RGF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "QFRGF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "CLF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "JXF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "QFJXF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "ZGJ", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "ZCF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "SBF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "GLF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "LR", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "GF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "FYLR", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "GCPWF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "JYGHF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "ZFGJJ", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "AQZRX", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "SHBXF", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "JAFY", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "SE", 0d);
                        HNXmlFile.AddAttributes(qDXM0, "FJSF", 0d);
                    }
                    else
                    {
                        HNXmlFile.AddAttributes(qDXM0, "ZHDJ", cd.GetSbdj());
                        // HJ is the comprehensive unit price times the quantity, rounded to two
                        // decimals with halves away from zero.
                        HNXmlFile.AddAttributes(qDXM0, "HJ", Math.Round(cd.GetSbdj() * cd.GetDefineGczl(),2, MidpointRounding.AwayFromZero));
                        HNXmlFile.AddAttributes(qDXM0, "ZGJ", GetValue(cd, "ZGHJ", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "ZJFY", GetValue(cd, "ZJFY", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "RGF", GetValue(cd, "RGF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "QFRGF", GetValue(cd, "QFRGF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "CLF", GetValue(cd, "KSCLF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "JXF", GetValue(cd, "KSJXF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "QFJXF", GetValue(cd, "QFJXF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "ZCF", GetValue(cd, "KSZCF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "SBF", GetValue(cd, "KSSBF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "GLF", GetValue(cd, "AGL", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "LR", GetValue(cd, "ALR", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "GF", GetValue(cd, "GFZ", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "FYLR", GetValue(cd,  "FYLR", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "GCPWF", GetValue(cd, "GCPWF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "JYGHF", GetValue(cd, "JYGHJF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "ZFGJJ", GetValue(cd, "ZFGJJ", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "AQZRX", GetValue(cd, "AQZRX", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "SHBXF", GetValue(cd, "SHBXF", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "JAFY", GetValue(cd, "JAFY", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "SE", GetValue(cd, "XXSE", "HJ"));
                        HNXmlFile.AddAttributes(qDXM0, "FJSF", GetValue(cd, "FJSF", "HJ"));

                        // Each bill row gets its priced norm items as XHLBZXM children, but only
                        // outside XmlType 0.
                        AddXmlXHLBZXM(qDXM0, cd);
                    }

                    HNXmlFile.AddAttributes(qDXM0, "BZ", cd.GetRemark());
                }
                return true;
            }
            catch (Exception XmlException)
            {
                throw XmlException;
            }
        }

        /// <summary>
        /// 清单下的消耗量标准项目
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="dept"></param>
        private void AddXmlXHLBZXM(XmlNode xmlNode, cDept dept)
        {
            XmlNode xhlbzxm0 = null;
            try
            {
                if (dept == null)
                    return;
                // Works from the cTask list in Tasks, not from the cDept list in Task.
                if (dept.Tasks == null)
                    return;
                cDept calcDept = null;
                foreach (cTask task in dept.Tasks)
                {
                    if (task.GetIhave())
                        continue;
                    calcDept = new cDept();
                    calcDept.SetNodeType(task.GetNodeType());
                    calcDept.SetTemporary(true);
                    calcDept.AddTask(task, true, -1);
                    xhlbzxm0 = HNXmlFile.AddXmlNode(xmlNode, "XHLBZXM");
                    HNXmlFile.AddAttributes(xhlbzxm0, "XHLBZBH", task.GetNumber());
                    HNXmlFile.AddAttributes(xhlbzxm0, "XMMC", task.GetDescrip());
                    HNXmlFile.AddAttributes(xhlbzxm0, "DW", task.GetUnit());
                    // SL is the norm item's quantity rounded to four decimals. The per-unit
                    // figures below are multiplied by this unrounded quantity.
                    HNXmlFile.AddAttributes(xhlbzxm0, "SL", Math.Round(task.GetDefineGczl(), 4));
                    HNXmlFile.AddAttributes(xhlbzxm0, "ZGJ", GetValue(task, "ZGF", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "AZCSFBZ", "false");
                    HNXmlFile.AddAttributes(xhlbzxm0, "BY", "0");
                    HNXmlFile.AddAttributes(xhlbzxm0, "ZHDJ", task.GetSbdj());
                    HNXmlFile.AddAttributes(xhlbzxm0, "HJ", task.GetTaskSum());
                    // The three base amounts are base times quantity, rounded to three decimals;
                    // labour base 12.5 and quantity 2 give RGJJ 25.
                    HNXmlFile.AddAttributes(xhlbzxm0, "RGJJ", Math.Round(task.GetLabourBase() * task.GetDefineGczl(), 3));
                    HNXmlFile.AddAttributes(xhlbzxm0, "CLJJ", Math.Round(task.GetMaterialBase() * task.GetDefineGczl(), 3));
                    HNXmlFile.AddAttributes(xhlbzxm0, "JXJJ", Math.Round(task.GetMachineBase() * task.GetDefineGczl(), 3));
                    HNXmlFile.AddAttributes(xhlbzxm0, "JJ", task.GetBasePrice());
                    HNXmlFile.AddAttributes(xhlbzxm0, "RGF", Math.Round(task.GetDefineGczl() * task.GetLabourPrice(), 3));
                    // CLF adds material, main-material and equipment prices per unit before
                    // multiplying by the quantity.
                    HNXmlFile.AddAttributes(xhlbzxm0, "CLF", Math.Round(task.GetDefineGczl() * (task.GetMaterialPrice() + task.GetMainMaterialPrice() + task.GetEquipmentPrice()), 3));
                    HNXmlFile.AddAttributes(xhlbzxm0, "JXF", Math.Round(task.GetDefineGczl() * task.GetMachinePrice(), 3));
                    HNXmlFile.AddAttributes(xhlbzxm0, "QTF", Math.Round(task.GetDefineGczl() * task.GetOtherFee(), 3));
                    HNXmlFile.AddAttributes(xhlbzxm0, "QTCLFFL", 0d);
                    HNXmlFile.AddAttributes(xhlbzxm0, "QTCLF", 0d);
                    // ZJFY is the quantity times the sum of all six per-unit prices, rounded to
                    // three decimals.
                    HNXmlFile.AddAttributes(xhlbzxm0, "ZJFY", Math.Round(task.GetDefineGczl() * (task.GetLabourPrice() + task.GetMaterialPrice() + task.GetMainMaterialPrice() + task.GetEquipmentPrice() + task.GetMachinePrice() + task.GetOtherFee()), 3));
                    // QFJC uses base prices for labour, material and machine, but current prices
                    // for main material and equipment.
                    HNXmlFile.AddAttributes(xhlbzxm0, "QFJC", Math.Round(task.GetDefineGczl() * (task.GetLabourBase() + task.GetMaterialBase() + task.GetMainMaterialPrice() + task.GetEquipmentPrice() + task.GetMachineBase() + task.GetOtherFee()), 3));
                    HNXmlFile.AddAttributes(xhlbzxm0, "QFJX", GetValue(task, "QFJXF", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "ZCF", GetValue(task, "KSZCF", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "SBF", GetValue(task, "KSSBF", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "QFRG", GetValue(task, "QFRGF", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "GLFFL", GetValue(task, "AGL", "XS"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "GLF", GetValue(task, "AGL", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "LRFL", GetValue(task, "ALR", "XS"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "LR", GetValue(task, "ALR", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "GCPWF", GetValue(task, "GCPWF", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "JYGHF", GetValue(task, "JYGHJF", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "ZFGJJ", GetValue(task, "ZFGJJ", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "AQZRX", GetValue(task, "AQZRX", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "SHBXF", GetValue(task, "SHBXF", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "GF", GetValue(task, "GFZ", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "SE", GetValue(task, "XXSE", "HJ"));
                    HNXmlFile.AddAttributes(xhlbzxm0, "FJSF", GetValue(task, "FJSF", "HJ"));
                    // The resource content rows of this norm item are written as GLJMX children.
                    AddXmlGLJMX(xhlbzxm0, task);
                }
            }
            catch (Exception XmlException)
            {
                throw XmlException;
            }
        }

        /// <summary>
        /// 定额中人材机的含量明细
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <param name="task"></param>
        private void AddXmlGLJMX(XmlNode xmlNode, cTask task)
        {
            XmlNode jRGZB0 = null;
            try
            {
                if (task == null)
                    return;
                if (task.GetUsageItem() == null)
                    return;
                // Resource rows of type 2 or 20, rows flagged by GetIhave and subsidiary resources
                // are left out. Rows with the same resource number are merged: their contents are
                // added up here, and the rows themselves are left as they are.
                Dictionary<string, cReTask> dicReTask = new Dictionary<string, cReTask>();
                Dictionary<string, double> dicQuantity = new Dictionary<string, double>();
                foreach (cReTask rtk in task.GetUsageItem())
                {
                    if (rtk.GetResType() == 2 || rtk.GetResType() == 20 || rtk.GetIhave())
                        continue;
                    // A row without a resource object is resolved through RenewResouce, and the
                    // result is stored back on the row.
                    if (rtk.GetResource() == null)
                        rtk.SetResource(NowFloor.RenewResouce(rtk.GetResNumber(), false));
                    if (rtk.GetResource() != null && !rtk.GetResource().IsSubsidiary())
                    {
                        if (!dicReTask.ContainsKey(rtk.GetResource().GetNumber()))
                        {
                            dicReTask.Add(rtk.GetResource().GetNumber(), rtk);
                            dicQuantity.Add(rtk.GetResource().GetNumber(), rtk.GetDQuantity());
                        }
                        else
                        {
                            dicQuantity[rtk.GetResource().GetNumber()] += rtk.GetDQuantity();
                        }
                    }
                }
                // The first row met for each resource number supplies THQBH; only the content is
                // summed across rows.
                foreach (cReTask rtk in dicReTask.Values)
                {
                    jRGZB0 = HNXmlFile.AddXmlNode(xmlNode, "GLJMX");
                    HNXmlFile.AddAttributes(jRGZB0, "BH", rtk.GetResource().GetNumber());
                    HNXmlFile.AddAttributes(jRGZB0, "RJBM", rtk.GetResource().GetStandardindex());
                    HNXmlFile.AddAttributes(jRGZB0, "THQBH", rtk.GetRNumber());
                    // HL is the summed content rounded to three decimals, and SL is the summed
                    // content times the norm quantity rounded to four. Rows of 0.5 and 0.25 with
                    // quantity 4 give HL 0.75 and SL 3.
                    HNXmlFile.AddAttributes(jRGZB0, "HL",Math.Round(dicQuantity[rtk.GetResource().GetNumber()],3) );
                    HNXmlFile.AddAttributes(jRGZB0, "SL", Math.Round(dicQuantity[rtk.GetResource().GetNumber()] * task.GetDefineGczl(),4) );
                }
            }
            catch (Exception XmlException)
            {
                throw XmlException;
            }
        }

        /// <summary>
        /// 处理清单内的工作内容及计算规则
        /// </summary>
        /// <param name="cDept"></param>
        /// <param name="sType"></param>
        /// <returns></returns> 
        Dictionary<string, cDept> m_ReadBill = null;    
        /// <summary>
        /// Returns the work content ("w") or, for any other type, the calculation rule of a bill
        /// item, with CRLF turned into LF. Text stored on the item is used first. Otherwise the
        /// floor's text is looked up once per standard index and cached in m_ReadBill for the life
        /// of the instance.
        /// </summary>
        private string GetBillInfo(cDept cDept, string sType)
        {
            string sTemp = "";
            if (m_ReadBill == null)
                m_ReadBill = new Dictionary<string, cDept>();
            // Items without a standard index always give an empty string, even when they carry
            // their own text.
            if (string.IsNullOrEmpty(cDept.GetStandardindex()))
                return "";

            cDept cd = null;
            if (sType == "w")
            {
                if(!string.IsNullOrEmpty(cDept.GetWorkContent()))
                    sTemp = cDept.GetWorkContent();
            }
            else if(!string.IsNullOrEmpty(cDept.GetCalcProtocol()))
                sTemp = cDept.GetCalcProtocol();

            // A cache miss fetches both texts at once, so the second request for the same index,
            // of either type, is served from the cache.
            if (string.IsNullOrEmpty(sTemp))
            {
                if (m_ReadBill.ContainsKey(cDept.GetStandardindex()))
                    cd = m_ReadBill[cDept.GetStandardindex()];
                else
                {
                    cd = new cDept();
                    cd.SetStandardindex(cDept.GetStandardindex());
                    cd.SetWorkContent(NowFloor.GetWorkMatter(cDept));
                    cd.SetCalcProtocol(NowFloor.GetBillCountRule(cDept));
                    m_ReadBill.Add(cDept.GetStandardindex(), cd);
                }
                if (sType == "w")
                    sTemp = cd.GetWorkContent();
                else
                    sTemp = cd.GetCalcProtocol();
            }
            if (!string.IsNullOrEmpty(sTemp))
                return sTemp.Replace("\r\n", "\n");
            return "";
        }

        /// <summary>
        /// 计算费用明细
        /// </summary>
        /// <param name="cBudget"></param>
        /// <param name="sItem"></param>
        /// <param name="sType"></param>
        /// <returns></returns>
        private string GetValue(cBudget cBudget, string sItem, string sType)
        {
            string sTemp3 = "";
            if (string.IsNullOrEmpty(sItem))
                return "";
            // sItem may list several fare codes separated by semicolons; each is resolved against
            // the budget item's own number.
            string[] ssplit = sItem.Split(';');
            double dlHj = 0;
            cFareItem _cFareItem = null;
            foreach (string sTemp in ssplit)
            {
                _cFareItem = GetFareItem(sTemp, cBudget.GetPjXMNumber());
                if (_cFareItem != null)
                {
                    double sTemp2 = 0;
                    // "XS", "GS" and "JS" return on the first code that resolves. Every other
                    // type, "HJ" included, adds up the amounts of all resolved codes.
                    switch (sType)
                    {
                        case "XS":
                            // The rate is returned rounded to three decimals.
                            return Math.Round(_cFareItem.GetRate(), 3).ToString();
                        case "GS":
                            return _cFareItem.GetExplain();
                        case "JS":
                            // The amount is the per-unit fee times the item quantity, rounded with
                            // halves away from zero.
                            double dlRate = _cFareItem.GetRate();
                            sTemp2 = Math.Round(cBudget.GetFareFee(_cFareItem.GetFareId(), "a", m_BuildWorkExpress) * cBudget.GetDefineGczl(), 2, MidpointRounding.AwayFromZero);
                            // Grouping nodes (cDept with node type below 50) already carry a total
                            // ("c", or "a" in a table of one sort as CalculateDept.cs:904 puts it), so
                            // the per-unit figure is replaced instead of being scaled by a quantity.
                            if (cBudget is cDept && cBudget.GetNodeType() < 50)
                                sTemp2 = cBudget.GetFareFee(_cFareItem.GetFareId(), NowFloor.GetPjoFareMould().Mode == 1 ? "a" : "c", 2);
                            // The base is the amount divided by the rate, times 100: amount 300 at
                            // rate 15 gives 2000. With a zero rate the amount itself is returned.
                            if (dlRate != 0)
                                sTemp2 = Math.Round(sTemp2 / dlRate * 100, 2);
                            return sTemp2.ToString();
                    }
                    // Same amount rule as for "JS", applied to each resolved code before summing.
                    sTemp2 = Math.Round(cBudget.GetFareFee(_cFareItem.GetFareId(), "a", m_BuildWorkExpress) * cBudget.GetDefineGczl(), 2, MidpointRounding.AwayFromZero);
                    if (cBudget is cDept && cBudget.GetNodeType() < 50)
                        sTemp2 = cBudget.GetFareFee(_cFareItem.GetFareId(), NowFloor.GetPjoFareMould().Mode == 1 ? "a" : "c", 2);
                    dlHj += sTemp2;
                }
            }
            // When no code resolves, "GS" gives an empty string and "XS" and "JS" give "0". "HJ"
            // reaches the rounding below with a sum of zero and returns its text form.
            switch (sType)
            {
                case "GS":
                    return "";
                case "XS":
                case "JS":
                    return "0";
            }
            // The sum is rounded to two decimals only after all codes have been added.
            sTemp3 = Math.Round(dlHj, 2).ToString();
            return sTemp3;
        }

        /// <summary>
        /// Finds the fare item by code in the floor's fare table, then returns the floor's fare
        /// expression for that fare id under the given part number. The result holds the figures
        /// for that one unit work. Returns null when there is no table or the code is unknown.
        /// </summary>
        public cFareItem GetFareItem(string sItem, string sPartID)
        {
            if (NowFloor.GetPjoFareMould() == null)
                return null;
            cFareItem _cFareItem2 = NowFloor.GetPjoFareMould().GetFareItem(sItem);
            if (_cFareItem2 != null)
            {
                return NowFloor.GetPjoFareExpress(NowFloor.GetPjoFareMould(), _cFareItem2.GetFareId(), sPartID, false);
            }
            return null;        
        }

        /// <summary>
        /// 转化资源的属性
        /// </summary>
        /// <param name="resource"></param>
        /// <returns></returns>
        private string GetGljlb(cResource resource)
        {
            // Node type 0 gives "0" and type 3 gives "7". Type 2 gives "1" for the 工日 unit, "5"
            // for material type 72 and "4" otherwise. Any other type gives "6" for equipment and
            // "3" for the rest.
            switch (resource.GetNodeType())
            {
                case 0:
                    return "0";
                case 2:
                    if (resource.GetUnit() == "工日")
                        return "1";
                    //商品混凝土类材料
                    if (resource.GetMaterialType() == 72)
                        return "5";
                    return "4";
                case 3:
                    return "7";
                default:
                     if(resource.IsEquipment()==true)
                        return "6";
                     return "3";
            }
        }
        #endregion
        /// <summary>
        /// Running XH for bill rows, raised in AddXmlQDXM and shared across all unit works of the
        /// export.
        /// </summary>
        private int QBXH = 0;
    }
}
