using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using cJKBasicTableMould;
using cJKBasicKey;
using cJkBasicObject;
using cJKTools;

namespace evroLio
{
    public class cDataXML : cEngineDB
    {
        private Dictionary<string, cResource> nDeptNames = null;
        public bool NoFareResult = false;

        /// <summary>
        /// Writes the current floor's bills, fare expressions, notes and fare table under
        /// vFloorNode, creating a "Bills" document if none exists. With a file name it saves and
        /// returns "ok"; without one it returns the node's XML. A missing project, floor or bill
        /// set returns "".
        /// </summary>
        public string GetFloorXMLResult(bool wIntact, System.Xml.XmlNode vFloorNode,  string sFile)
        {
            try
            {
                if (this.NowProject == null)
                {
                    return "";
                }
                // The busy flag is set once the project is known to exist. The finally block
                // always clears it, including on the early returns.
                this.NowProject.IsBusy = true;
                if (this.NowFloor == null)
                {
                    return "";
                }
                if (this.NowFloor.fDepts == null)
                {
                    return "";
                }
                if (m_DocXML == null)
                {
                    m_DocXML = new cReadWriteXML();
                    m_DocXML.cNewXML("", "Bills");
                }
                else if (vFloorNode == null)
                {
                    m_DocXML.cNewXML("", "Bills");
                }
                if (vFloorNode == null)
                {
                    vFloorNode = m_DocXML.GetRootNode();
                }
                if (wIntact)
                {
                    this.gProjectInfoToXML(vFloorNode);
                }
                // The written-resource cache is reset so that each document carries every
                // resource's details once.
                this.nDeptNames = null;
                //dept
                var sDepts = from p in this.NowFloor.fDepts.Values
                             orderby p.ក()
                             select p;
                foreach (cDept nBArow in sDepts)
                {

                    if (nBArow != null)
                    {
                        if (!(this.NowFloor.ᜑ(nBArow)))
                        {
                            if (!nBArow.ឝ())
                            {
                                this.WriteDeptNode(vFloorNode, nBArow);
                            }
                        }
                    }

                }

                //fare expressions
                this.SaveFareExpreToXml(vFloorNode, "");
                //marks
                this.SaveMarkResultToXml(vFloorNode, "");

                //fare
                if (this.NowFloor.__n72e339a6c48df2d7f70e5ceb() != null)
                {
                    cDBFare cFareB = new cDBFare();
                    XmlNode sFareNode = cFareB.SaveFareTempletXML(this.NowFloor.__n72e339a6c48df2d7f70e5ceb(), "", false);
                    if (sFareNode != null)
                    {
                        // The fare table content is copied into a new FareTab node. The table name
                        // is added first, then every attribute of the built node.
                        XmlNode sOldNode = m_DocXML.AddXmlNode(vFloorNode, "FareTab");

                        sOldNode.InnerXml = sFareNode.InnerXml;
                        m_DocXML.AddAttributes(sOldNode, "name", this.NowFloor.__n72e339a6c48df2d7f70e5ceb().ᜟ());
                        foreach (XmlAttribute sAtt in sFareNode.Attributes)
                            m_DocXML.AddAttributes(sOldNode, sAtt.Name, sAtt.Value);
                    }
                }
                if (!string.IsNullOrEmpty(sFile))
                {
                    m_DocXML.MyXMLDoc.Save(sFile);
                    return "ok";
                }
                else
                {
                    // Without a file the caller gets only this node's XML, not the whole document.
                    return vFloorNode.OuterXml;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (this.NowProject != null)
                {
                    this.NowProject.IsBusy = false;
                }
            }
        }
        /// <summary>
        /// Writes one BillID node. A bill with SType 50 or more gets quantity, price and formula
        /// details, and other bills get only FareSet and ApplyFare. Returns false only for a null
        /// bill.
        /// </summary>
        public bool WriteDeptNode(XmlNode vFloorNode, cJkBasicObject.cDept aDept)
        {
            try
            {
                if (aDept == null)
                {
                    return false;
                }
                XmlNode sFeeNode = m_DocXML.AddXmlNode(vFloorNode, "BillID");
                m_DocXML.AddAttributes(sFeeNode, "ShowID", aDept.ឧ());
                m_DocXML.AddAttributes(sFeeNode, "PartID", aDept.ផ());
                m_DocXML.AddAttributes(sFeeNode, "parent", aDept.ឬ());
                m_DocXML.AddAttributes(sFeeNode, "Name", aDept.ល());
                m_DocXML.AddAttributes(sFeeNode, "SType", (int)(aDept.ឭ()));
                m_DocXML.AddAttributes(sFeeNode, "SumFare", aDept.ᝐ());
                m_DocXML.AddAttributes(sFeeNode, "Collect", aDept.__n65fca5c24c56332dea9bb77d());
                // DBType is written only when it is 120 or more, so readers treat a missing DBType
                // as a lower type.
                if ((int)aDept.ទ() >= 120)
                {
                    m_DocXML.AddAttributes(sFeeNode, "DBType", (int)(aDept.ទ()));
                }
                if (aDept.ឭ() >= 50)
                {
                    m_DocXML.AddAttributes(sFeeNode, "Fact", aDept.ស());
                    m_DocXML.AddAttributes(sFeeNode, "Unit", aDept.ប());
                    // Expre is left out when it matches the amount text, ignoring case. On
                    // reading, the amount is copied back in when no expression is present.
                    if (String.Compare(aDept.__n7d47d6f177ecfcc035affa0d(), aDept.ᝦ().ToString(), true) != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "Expre", aDept.__n7d47d6f177ecfcc035affa0d());
                    }
                    m_DocXML.AddAttributes(sFeeNode, "Amount", aDept.ᝦ());
                    m_DocXML.AddAttributes(sFeeNode, "Price", aDept.__ned1d03ea4ab6bd859f3eb143());
                    m_DocXML.AddAttributes(sFeeNode, "aDecimalt", aDept.__nd1d331877692f8f41256dc49());
                    m_DocXML.AddAttributes(sFeeNode, "gType", aDept.__n823a0ecbb35443c3338bbfbd());
                    m_DocXML.AddAttributes(sFeeNode, "BranchID", aDept.ហ());
                    m_DocXML.AddAttributes(sFeeNode, "BranchCode", aDept.ឥ());
                    if (aDept.ᝊ() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "otherprice", aDept.ᝊ());
                    }
                    if (aDept.ឋ() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "writefare", aDept.ឋ());
                    }
                    if (aDept.__n823a0ecbb35443c3338bbfbd() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "gCalType", aDept.__n823a0ecbb35443c3338bbfbd());
                    }

                    // IsMain is written only when set, and the reader sets the flag whenever the
                    // attribute is present.
                    if (aDept.អ())
                    {
                        m_DocXML.AddAttributes(sFeeNode, "IsMain", "1");
                    }
                    if (aDept.__n401a3a798fde9aa075a5f331() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "ApplyNum", aDept.__n401a3a798fde9aa075a5f331());
                    }
                    if (aDept.__n25c3e08079179a1bda69f77f() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "ApplyFare", aDept.__n25c3e08079179a1bda69f77f());
                    }


                    gEngXMLressult(aDept, sFeeNode);
                }
                else
                {
                    m_DocXML.AddAttributes(sFeeNode, "FareSet", aDept.__n01485efd6a05ab365aec7ee8());
                    m_DocXML.AddAttributes(sFeeNode, "ApplyFare", aDept.__n25c3e08079179a1bda69f77f());

                }
                cJkBasicObject.cBudgetTerm sBterm = aDept.ᜋ(aDept.យ(), false);
                if (sBterm != null)
                {
                    string vStr = sBterm.ᜅ();
                    m_DocXML.AddAttributes(sFeeNode, "ResultFare", vStr);
                }
                // Task nodes are written as children of the bill node, in non-cloud mode.
                this.GetTaskXMLResult(aDept, sFeeNode, false); //任务数据
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void gProjectInfoToXML(XmlNode xRoot)
        {
            try
            {
                if (xRoot == null)
                {
                    return;
                }
                // Floor-level attributes go on the root node. Optional string values are written
                // only when they are non-empty.
                m_DocXML.AddAttributes(xRoot, "PStype", this.NowFloor.ᜮ());
                m_DocXML.AddAttributes(xRoot, "pName", this.NowFloor.__ndaa8f60f065c43639695d66b());
                m_DocXML.AddAttributes(xRoot, "BulidVer", this.NowFloor.ᜁ());

                if (this.NowFloor.ParentFiling != null)
                {
                    m_DocXML.AddAttributes(xRoot, "ModoID", this.NowFloor.ParentFiling.gMouldID);
                }
                if (!string.IsNullOrEmpty(this.NowFloor.__n8b3ded6986c981496ff2e029()))
                {
                    m_DocXML.AddAttributes(xRoot, "DBTable", this.NowFloor.__n8b3ded6986c981496ff2e029());
                }
                if (!string.IsNullOrEmpty(this.NowFloor.ᜭ()))
                {
                    m_DocXML.AddAttributes(xRoot, "UserID", this.NowFloor.ᜭ());
                }
                if (!string.IsNullOrEmpty(this.NowFloor.ᜫ()))
                {
                    m_DocXML.AddAttributes(xRoot, "Area", this.NowFloor.ᜫ());
                }
                if (!string.IsNullOrEmpty(this.NowFloor.mInfoPriceName))
                {
                    m_DocXML.AddAttributes(xRoot, "InfoPrice", this.NowFloor.mInfoPriceName);
                }
                if (this.NowFloor.ᜰ() != 0)
                {
                    m_DocXML.AddAttributes(xRoot, "JZMJ", this.NowFloor.ᜰ());
                }
                m_DocXML.AddAttributes(xRoot, "HJF", this.NowFloor.GetCollectFareFromDepts());

                m_DocXML.AddAttributes(xRoot, "Info", this.NowFloor.__nc88af6188d74664f0fe4e959());
                m_DocXML.AddAttributes(xRoot, "TzSet", this.NowFloor.ᜱ());
                if (!string.IsNullOrEmpty(this.NowFloor.ᜆ()))
                {
                    m_DocXML.AddAttributes(xRoot, "Mark", this.NowFloor.ᜆ());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes a Task node for each task of the bill under RootNode. With no root it starts a
        /// new "Tasks" document. Returns the root's XML, "" when there are no tasks, or null on any
        /// error.
        /// </summary>
        public string GetTaskXMLResult(cJkBasicObject.cDept nDept, System.Xml.XmlNode RootNode, bool wCloud)
        {
            try
            {
                if (nDept == null)
                {
                    return "";
                }
                if (nDept.ᜁ == null)
                {
                    return "";
                }
                XmlNode xmlTask = null;
                if (this.m_DocXML == null)
                {
                    this.m_DocXML = new cReadWriteXML();
                }
                if (RootNode == null)
                {
                    m_DocXML.cNewXML("", "Tasks");
                    RootNode = m_DocXML.GetRootNode();
                    // A new document starts with an empty resource cache.
                    this.nDeptNames = null;
                }

                foreach (var pTask in nDept.ᜁ)
                {
                    if (pTask != null)
                    {
                        if (!(this.NowFloor.ᜇ(pTask)))
                        {
                            xmlTask = m_DocXML.AddXmlNode(RootNode, "Task");
                            m_DocXML.AddAttributes(xmlTask, "PartID", pTask.ផ());
                            m_DocXML.AddAttributes(xmlTask, "ShowID", pTask.ឧ());
                            m_DocXML.AddAttributes(xmlTask, "Fact", pTask.ស());
                            m_DocXML.AddAttributes(xmlTask, "Name", pTask.ល());
                            m_DocXML.AddAttributes(xmlTask, "Unit", pTask.ប());
                            m_DocXML.AddAttributes(xmlTask, "Expre", pTask.__n7d47d6f177ecfcc035affa0d());
                            m_DocXML.AddAttributes(xmlTask, "Amount", pTask.ᝦ());
                            m_DocXML.AddAttributes(xmlTask, "Price", pTask.__ned1d03ea4ab6bd859f3eb143());
                            m_DocXML.AddAttributes(xmlTask, "aDecimalt", pTask.__nd1d331877692f8f41256dc49());
                            m_DocXML.AddAttributes(xmlTask, "SType", (int)(pTask.ឭ()));

                            m_DocXML.AddAttributes(xmlTask, "DrTotalFare", pTask.__n18f0819133e0d581d93c0327());
                            // Zero fare values are left out, and the reader leaves the field at
                            // its default when the attribute is missing.
                            if (pTask.ᜮ() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "DrWkFare", pTask.ᜮ());
                            }
                            if (pTask.__n31947bfb9e0da96472aaac41() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "DrStFare", pTask.__n31947bfb9e0da96472aaac41());
                            }
                            if (pTask.__ndaa8f60f065c43639695d66b() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "DrMaFare", pTask.__ndaa8f60f065c43639695d66b());
                            }
                            if (pTask.ᜍ() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ScWkFare", pTask.ᜍ());
                            }
                            if (pTask.ᜭ() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ScStFare", pTask.ᜭ());
                            }
                            if (pTask.__n7e6de8310002e8a3b1672ab1() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ScMaFare", pTask.__n7e6de8310002e8a3b1672ab1());
                            }

                            if (pTask.ᝡ() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ZCSBFare", pTask.ᝡ());
                            }
                            if (pTask.ᝐ() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "sumfare", pTask.ᝐ());
                            }
                            if (pTask.__n7a9ae1a3a5905061ad0211bc() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xTaxFare", pTask.__n7a9ae1a3a5905061ad0211bc());
                            }
                            if (pTask.__ndd235c913ad50da834ff0bb6() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xManFare", pTask.__ndd235c913ad50da834ff0bb6());
                            }
                            if (pTask.__n6235e2d6b703075f237d6e78() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xStFare", pTask.__n6235e2d6b703075f237d6e78());
                            }
                            if (pTask.ᜡ() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xMaFare", pTask.ᜡ());
                            }
                            if (pTask.ᜨ() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xFacility", pTask.ᜨ());
                            }
                            if (pTask.__n401a3a798fde9aa075a5f331() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ApplyNum", pTask.__n401a3a798fde9aa075a5f331());
                            }
                            if (pTask.__n25c3e08079179a1bda69f77f() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ApplyFare", pTask.__n25c3e08079179a1bda69f77f());
                            }
                            if (pTask.ᝊ() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "OtherFare", pTask.ᝊ());
                            }
                            if (pTask.ឋ() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "WriteFare", pTask.ឋ());
                            }
                            if (pTask.__ne22aa5195d3e052c35b9387e() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ConsuFare1", pTask.__ne22aa5195d3e052c35b9387e());
                            }
                            if (pTask.__n956e6de7a9f35b6174829277() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ConsuFare2", pTask.__n956e6de7a9f35b6174829277());
                            }
                            if (pTask.__n823a0ecbb35443c3338bbfbd() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "gCalType", pTask.__n823a0ecbb35443c3338bbfbd());
                            }
                            if (pTask.__n12e9d223a7af69a0e4e2179a() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "qFareType", pTask.__n12e9d223a7af69a0e4e2179a());
                            }
                            // Modulus attributes default to 1 and are written only when they
                            // differ from 1.
                            if (pTask.__n595c7b38217c1132528da2a7() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "tModulus", pTask.__n595c7b38217c1132528da2a7());
                            }
                            if (pTask.ᜊ() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "wkModu", pTask.ᜊ());
                            }
                            if (pTask.ᜢ() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "stModu", pTask.ᜢ());
                            }
                            if (pTask.ᜣ() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "maModu", pTask.ᜣ());
                            }
                            if (pTask.__n01485efd6a05ab365aec7ee8() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "QtModu", pTask.__n01485efd6a05ab365aec7ee8());
                            }

                            if (!string.IsNullOrEmpty(pTask.ថ()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "RBond", pTask.ថ());
                            }
                            if (!string.IsNullOrEmpty(pTask.ᝬ()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "baseNode", pTask.ᝬ());
                            }
                            if (!string.IsNullOrEmpty(pTask.__ne2b4ca2484e9486a5fed8934()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "TBond", pTask.__ne2b4ca2484e9486a5fed8934());
                            }
                            if (!string.IsNullOrEmpty(pTask.__nf1d07b80994e46a0992108fb()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "AdjustInfo", pTask.__nf1d07b80994e46a0992108fb());
                            }
                            // A task with no fact id is flagged as "supply". On reading, the flag
                            // stops a fact id from being derived from ShowID.
                            if (string.IsNullOrEmpty(pTask.ស()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "supply", "true");
                            }
                            if (!string.IsNullOrEmpty(pTask.ᝥ()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "RationCode", pTask.ᝥ());
                            }

                            if (pTask.ហ() > 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "BranchID", pTask.ហ());
                            }
                            if (!string.IsNullOrEmpty(pTask.ᜐ()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m1", pTask.ᜐ());
                            }
                            if (!string.IsNullOrEmpty(pTask.ᜯ()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m3", pTask.ᜯ());
                            }
                            if (!string.IsNullOrEmpty(pTask.__n844e20388dd97f9e974f1348()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m4", pTask.__n844e20388dd97f9e974f1348());
                            }
                            if (!string.IsNullOrEmpty(pTask.__ne73de782351f36465f8d7c26()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m5", pTask.__ne73de782351f36465f8d7c26());
                            }
                            if (!string.IsNullOrEmpty(pTask.__n9d088a6996e792cf3545a42f()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m6", pTask.__n9d088a6996e792cf3545a42f());
                            }
                            if (!string.IsNullOrEmpty(pTask.ᜧ()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m7", pTask.ᜧ());
                            }
                            if (pTask.ᜦ() != null)
                            {
                                //add 资材数据
                                this.AddAllRes(xmlTask, pTask.ᜦ(), wCloud);
                            }
                            // Formulas are left out in cloud mode.
                            if (!wCloud)
                            {
                                this.gEngXMLressult(pTask, xmlTask);
                            }
                            cJkBasicObject.cBudgetTerm sBterm = pTask.ᜋ(pTask.យ(), false);
                            if (sBterm != null)
                            {
                                string vStr = sBterm.ᜅ();
                                m_DocXML.AddAttributes(xmlTask, "ResultFare", vStr);
                            }
                        }
                    }
                }
                return RootNode.OuterXml;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Writes a Resu node for each resource row. The resource's descriptive details are written
        /// only the first time its ShowID appears in the document, and later rows carry only the
        /// row values.
        /// </summary>
        private void AddAllRes(XmlNode xParent, List<cReTask> reTasks, bool wCloud)
        {
            try
            {
                if (reTasks == null)
                {
                    return;
                }
                foreach (cReTask reTask in reTasks)
                {
                    if (reTask != null)
                    {
                        if (!reTask.ᜉ())
                        {
                            XmlNode tmpRNode = m_DocXML.AddXmlNode(xParent, "Resu");
                            m_DocXML.AddAttributes(tmpRNode, "RtID", reTask.ᜋ());
                            m_DocXML.AddAttributes(tmpRNode, "ShowID", reTask.ᜂ());//资源序号
                            m_DocXML.AddAttributes(tmpRNode, "Amount", reTask.ᜀ());
                            if (reTask.ᜅ() > 0)
                            {
                                m_DocXML.AddAttributes(tmpRNode, "Rtype", reTask.ᜅ());
                            }
                            if (reTask.ᜏ() != 1)
                            {
                                m_DocXML.AddAttributes(tmpRNode, "Modulus", reTask.ᜏ());
                            }
                            if (reTask.ᜌ() > 0)
                            {
                                m_DocXML.AddAttributes(tmpRNode, "bytAttrib", reTask.ᜌ());
                            }


                            // An empty old id is written as an empty attribute. An old id equal to
                            // ShowID (ignoring case) is left out, and a different one marks a
                            // substitute.
                            if (string.IsNullOrEmpty(reTask.ᜃ()))
                            {
                                m_DocXML.AddAttributes(tmpRNode, "OldRID", "");
                            }
                            else if (String.Compare(reTask.ᜃ(), reTask.ᜂ(), true) != 0)
                            {//是替代资源
                                m_DocXML.AddAttributes(tmpRNode, "OldRID", reTask.ᜃ());
                            }
                            //替代资源系数
                            if (Math.Abs(reTask.ᜀ() - reTask.ᜎ()) >= 0.0001)
                            {
                                m_DocXML.AddAttributes(tmpRNode, "OldNum", reTask.ᜎ());
                            }
                            if (this.nDeptNames == null)
                            {
                                this.nDeptNames = new Dictionary<string, cResource>();
                            }
                            // Rows with an empty ShowID never fill the cache, so they never get
                            // resource details.
                            if (!this.nDeptNames.Keys.Contains(reTask.ᜂ()) && !string.IsNullOrEmpty(reTask.ᜂ()))
                            {
                                if (reTask.ᜆ() == null)
                                {
                                    // A missing resource is fetched from the floor before its
                                    // details are written.
                                    reTask.ᜀ(this.NowFloor.RenewResouce(reTask.ᜂ(), false));
                                }
                                if (reTask.ᜆ() != null)
                                {
                                    // Fact is written only when it differs from the ShowID.
                                    if (String.Compare(reTask.ᜆ().ស(), reTask.ᜂ(), true) != 0)
                                    { //不是资源库编号
                                        m_DocXML.AddAttributes(tmpRNode, "Fact", reTask.ᜆ().ស());
                                    }
                                    m_DocXML.AddAttributes(tmpRNode, "Name", reTask.ᜆ().ល());
                                    m_DocXML.AddAttributes(tmpRNode, "Unit", reTask.ᜆ().ប());
                                    m_DocXML.AddAttributes(tmpRNode, "Ration", reTask.ᜆ().__nf49f21b85715087a7275ff65());
                                    m_DocXML.AddAttributes(tmpRNode, "SType", (int)(reTask.ᜆ().ឭ()));
                                    if (reTask.ᜆ().ᜩ() != reTask.ᜆ().__nf49f21b85715087a7275ff65())
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "Price", reTask.ᜆ().ᜩ());
                                    }
                                    if (reTask.ᜆ().ᜨ() > 0)
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "fivecode", reTask.ᜆ().ᜨ());
                                    }
                                    if (reTask.ᜆ().ᜰ() != 0)
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "pertax", reTask.ᜆ().ᜰ());
                                    }
                                    if (reTask.ᜆ().ᜫ() != reTask.ᜆ().ᜩ())
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "ntaxprice", reTask.ᜆ().ᜫ());
                                    }
                                    if (reTask.ᜆ().ᜎ() != 0)
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "ntaxkind", reTask.ᜆ().ᜎ());
                                    }
                                    if (!reTask.ᜆ().__n844e20388dd97f9e974f1348())
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "ntaxmul", "false");
                                    }

                                    if (reTask.ᜆ().__n7d47d6f177ecfcc035affa0d())
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "WJJ", "1");
                                    }
                                    // Substitute rows take priority over the resource's own
                                    // composition. The composition is written only outside cloud
                                    // mode.
                                    if (reTask.ᜍ() != null)//替代人材机
                                    {
                                        AddAllRes(tmpRNode, reTask.ᜍ(), wCloud);
                                    }
                                    else if (reTask.ᜆ().__ne73de782351f36465f8d7c26() != null)
                                    {
                                        if (!wCloud)
                                        {
                                            AddAllRes(tmpRNode, reTask.ᜆ().__ne73de782351f36465f8d7c26(), wCloud);
                                        }
                                    }
                                    // Adding the resource to the cache after writing its details
                                    // keeps nested repeats from being written again.
                                    this.nDeptNames.Add(reTask.ᜂ(), reTask.ᜆ());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Appends a Formula node for each formula of the budget. Returns "" when there are none.
        /// </summary>
        private string gEngXMLressult(cJkBasicObject.cBudget aBudget, System.Xml.XmlNode xParent)
        {
            try
            {
                if (aBudget == null)
                {
                    return "";
                }
                List<cJkBasicObject.cFormula> sFormulas = aBudget.ᜌ(null, false);
                if (sFormulas == null)
                {
                    return "";
                } if (sFormulas.Count == 0)
                {
                    return "";
                }
                XmlNode xeNode = null;
                foreach (cJkBasicObject.cFormula nFormula in sFormulas)
                {
                    if (nFormula != null)
                    {
                        if (!(nFormula.ᜋ()))
                        {
                            xeNode = m_DocXML.AddXmlNode(xParent, "Formula");
                            m_DocXML.AddAttributes(xeNode, "Floor", nFormula.__n9ba8e90e2376b82eff7294a5());
                            m_DocXML.AddAttributes(xeNode, "Name", nFormula.ᜀ());
                            m_DocXML.AddAttributes(xeNode, "Express", nFormula.ᜉ());
                            m_DocXML.AddAttributes(xeNode, "Digital", nFormula.ᜍ());
                            m_DocXML.AddAttributes(xeNode, "Amount", nFormula.actualValue);
                            if (!(nFormula.ᜈ()))
                            {
                                m_DocXML.AddAttributes(xeNode, "valid", "0");
                            }
                            if (nFormula.__nb90eea43b1018d208bd0d121() != 1)
                            {
                                m_DocXML.AddAttributes(xeNode, "Modulus", nFormula.__nb90eea43b1018d208bd0d121());
                            }
                            if (!string.IsNullOrEmpty(nFormula.__n6235e2d6b703075f237d6e78()))
                            {
                                m_DocXML.AddAttributes(xeNode, "Mark", nFormula.__n6235e2d6b703075f237d6e78());
                            }
                            if (nFormula.ᜑ() != 0)
                            {
                                m_DocXML.AddAttributes(xeNode, "Color", nFormula.ᜑ());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return xParent.OuterXml;
        }
        /// <summary>
        /// Writes an Expre node for each fare expression with a PartID. A non-empty vPartID keeps
        /// only expressions whose bill or task lies under that part.
        /// </summary>
        private bool SaveFareExpreToXml(XmlNode xParent, string vPartID)
        {
            try
            {
                // A missing fare table, a table flagged by the check below, or a table without
                // items writes nothing and still returns true.
                var sFareTab = this.NowFloor.__n72e339a6c48df2d7f70e5ceb();
                if (sFareTab == null)
                {
                    return true;
                }
                if (sFareTab.__ndaa8f60f065c43639695d66b())
                {
                    return true;
                }
                if (sFareTab.ᜊ() == null)
                {
                    return true;
                }
                cJkBasicObject.cDept nDept = null;
                cJkBasicObject.cTask nTask = null;
                XmlNode xExpre = null;
                foreach (cJkBasicObject.cFareItem pItem in sFareTab.ᜊ().Values)
                {
                    if (pItem == null || pItem.__n6235e2d6b703075f237d6e78() || pItem.__nb90eea43b1018d208bd0d121() == null)
                    {
                        continue;
                    }
                    foreach (cJkBasicObject.cFareExpre pExpre in pItem.__nb90eea43b1018d208bd0d121().Values)
                    {
                        if (pExpre == null || pExpre.ᜈ() || string.IsNullOrEmpty(pExpre.ᜊ()))
                        {
                            continue;
                        }
                        if (!string.IsNullOrEmpty(vPartID))
                        {
                            nDept = this.NowFloor.ᜀ(pExpre.ᜊ());
                            if (nDept != null)
                            {
                                if (!this.NowFloor.IncludeChild(nDept, vPartID))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                nTask = this.NowFloor.ᜍ(pExpre.ᜊ());
                                if (nTask == null || !this.NowFloor.IncludeChild(nTask, vPartID))
                                {
                                    continue;
                                }
                            }
                        }
                        xExpre = m_DocXML.AddXmlNode(xParent, "Expre");
                        m_DocXML.AddAttributes(xExpre, "PartID", pExpre.ᜊ());
                        m_DocXML.AddAttributes(xExpre, "QItemID", pExpre.ᜃ());
                        m_DocXML.AddAttributes(xExpre, "Express", pExpre.ᜍ());
                        m_DocXML.AddAttributes(xExpre, "Modulus", pExpre.ᜉ());
                        if (!string.IsNullOrEmpty(pExpre.ᜋ()))
                        {
                            m_DocXML.AddAttributes(xExpre, "TermID", pExpre.ᜋ());
                        }
                        if (!string.IsNullOrEmpty(pExpre.ᜆ()))
                        {
                            m_DocXML.AddAttributes(xExpre, "Mark", pExpre.ᜆ());
                        }
                        if (!string.IsNullOrEmpty(pExpre.ᜇ()))
                        {
                            m_DocXML.AddAttributes(xExpre, "Rule", pExpre.ᜇ());
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Writes one note node with a child for each mark, using the same part filter as the
        /// expressions. Marks with no result, or whose budget is missing or flagged, are skipped.
        /// </summary>
        private bool SaveMarkResultToXml(XmlNode xParent, string vPartID)
        {
            try
            {
                if (this.NowFloor.ᜇ() == null)
                {
                    return true;
                }
                if (this.NowFloor.ᜇ().Count == 0)
                {
                    return true;
                }
                cJkBasicObject.cDept nDept = null;
                cJkBasicObject.cBudget nBudget;
                cJkBasicObject.cTask nTask = null;
                // The note node is created even if every mark is later skipped.
                XmlNode xNote = m_DocXML.AddXmlNode(xParent, "note");
                foreach (cJkBasicObject.cJkMark pMark in this.NowFloor.ᜇ())
                {
                    if (pMark == null)
                    {
                        continue;
                    }
                    nBudget = this.NowFloor.ᜉ(pMark.ᜈ());
                    if (nBudget == null || nBudget.ឞ() || string.IsNullOrEmpty(pMark.ᜃ()))
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(vPartID))
                    {
                        nDept = this.NowFloor.ᜀ(pMark.ᜈ());
                        if (nDept != null)
                        {
                            if (!this.NowFloor.IncludeChild(nDept, vPartID))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            nTask = this.NowFloor.ᜍ(pMark.ᜈ());
                            if (nTask == null || !this.NowFloor.IncludeChild(nTask, vPartID))
                            {
                                continue;
                            }
                        }
                    }
                    // Each element is named after the mark's PartID, and gMarkFromXml uses that
                    // element name to find the budget again.
                    XmlNode xMark = m_DocXML.AddXmlNode(xNote, pMark.ᜈ());
                    m_DocXML.AddAttributes(xMark, "id", pMark.ᜁ());
                    m_DocXML.AddAttributes(xMark, "PartID", pMark.ᜈ());
                    m_DocXML.AddAttributes(xMark, "TermID", pMark.ᜅ());
                    m_DocXML.AddAttributes(xMark, "DateType", pMark.ᜇ());
                    m_DocXML.AddAttributes(xMark, "ItemType", pMark.ᜄ());
                    m_DocXML.AddAttributes(xMark, "vSeat", pMark.ᜀ());
                    m_DocXML.AddAttributes(xMark, "Result", pMark.ᜃ());
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Reads floor attributes from vFloorNode, from XmlResult, or from the floor's own file, in
        /// that order. Unless OnlyBaseInfo is set, it also rebuilds bills, tasks, expressions,
        /// notes and the fare table.
        /// </summary>
        public bool ReadFloorXML(System.Xml.XmlNode vFloorNode, string XmlResult, bool OnlyBaseInfo)
        {
            try
            {
                if (this.NowProject == null)
                {
                    return false;
                }
                if (this.NowFloor == null)
                {
                    return false;
                }
                this.NowProject.IsBusy = true;
                // The quota mode is kept before reading and applied again at the end, after the
                // attributes below have been applied.
                int vQuotaMode = this.NowFloor.__n7e6de8310002e8a3b1672ab1();
                if (vFloorNode == null)
                {
                    if (m_DocXML == null)
                    {
                        m_DocXML = new cReadWriteXML();
                    }
                    if (string.IsNullOrEmpty(XmlResult))
                    {

                        if (string.IsNullOrEmpty(this.NowFloor.__ndd235c913ad50da834ff0bb6()))
                        {
                            return false;
                        }
                        vFloorNode = m_DocXML.cOpenXML(this.NowFloor.__ndd235c913ad50da834ff0bb6(), "");
                    }
                    else
                    {
                        // Text that starts with "err" is an error reply and is not parsed.
                        if (XmlResult.StartsWith("err"))
                        {
                            return false;
                        }
                        m_DocXML.ReadXmlRecord(XmlResult);
                        vFloorNode = m_DocXML.GetRootNode();
                    }
                }
                if (vFloorNode == null)
                {
                    return false;
                }
                foreach (XmlAttribute sAttr in vFloorNode.Attributes)
                {
                    switch (sAttr.Name)
                    {
                        case "PStype":
                            this.NowFloor.ᜅ(CTools.GetFieldInt(sAttr.Value));
                            break;
                        case "pName":
                            this.NowFloor.ᜅ(sAttr.Value);
                            break;
                        case "BulidVer":
                            this.NowFloor.ᜎ(CTools.GetFieldInt(sAttr.Value));
                            break;
                        case "DBTable":
                            this.NowFloor.ᜋ(sAttr.Value);
                            break;
                        case "Area":
                            this.NowFloor.__nf49f21b85715087a7275ff65(sAttr.Value);
                            break;
                        case "InfoPrice":
                            this.NowFloor.mInfoPriceName = sAttr.Value;
                            break;
                        case "JZMJ":
                            this.NowFloor.ᜅ(CTools.GetDouble(sAttr.Value));
                            break;
                        case "HJF":
                            this.NowFloor.ᜆ(CTools.GetDouble(sAttr.Value));
                            break;
                        case "Info":
                            this.NowFloor.__n844e20388dd97f9e974f1348(sAttr.Value);
                            break;
                        case "ModoID":
                            this.NowFloor.ᜈ(CTools.GetFieldInt(sAttr.Value));
                            break;
                        case "UserID":
                            this.NowFloor.ᜈ(sAttr.Value);
                            break;
                        case "TzSet":
                            this.NowFloor.FloorInfo = sAttr.Value;
                            // Setting the floor info is followed by clearing the related value
                            // with null.
                            NowFloor.__n9ba8e90e2376b82eff7294a5((string)null);
                            break;
                        case "Mark":
                            this.NowFloor.__ndaa8f60f065c43639695d66b(sAttr.Value);
                            break;
                    }
                }
                if (!OnlyBaseInfo)
                {
                    this.CreateSysDBFromXML();
                    // The connection type is set to "xml" after the system database is built from
                    // XML.
                    this.ConnType = "xml";
                    if (vFloorNode.HasChildNodes)
                    {
                        this.gProjectInfoFromXML(vFloorNode, "");
                        this.NowFloor.PickAllFormulas = true;
                        this.NowFloor.PickAllResults = true;
                        this.NowFloor.PickAllRes = true;
                        // The floor is marked as fully read only when child nodes were present.
                        this.NowFloor.ReadState = 9;
                    }
                }
                this.NowFloor.g_DataPath = this.NowProject.RenewDBPath(this.NowFloor);
                if (this.NowFloor.g_DataPath != null)
                {
                    if (this.NowFloor.g_DataPath.gUserFare == null)
                    {
                        // User fare types are read only when the data path exists and has none
                        // loaded yet.
                        this.ReadUserFareType("");
                    }
                }
               this.NowFloor.ᜊ(vQuotaMode);//定额模型

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (this.NowProject != null)
                {
                    this.NowProject.IsBusy = false;
                }
            }
        }
        /// <summary>
        /// Dispatches the floor's child nodes. An empty vTermID means a plain application load. A
        /// non-empty one means a stage return whose values belong to that term.
        /// </summary>
        private void gProjectInfoFromXML(XmlNode xFloorNode, string vTermID)
        {
            try
            {
                if (this.NowFloor == null)
                {
                    return;
                }
                var xEnu=xFloorNode.ChildNodes;
                string sPartID;
                cJkBasicObject.cDept nDept = null;
                cJkBasicObject.cDept nTak = null;
                if (xEnu == null)
                {
                    return;
                }
                sPartID = "";

                // The term id is given to the first bill read only. After that it is cleared.
                string T_PartID = vTermID;
                // The fee table is read first: the writer puts it after the Expre nodes that it holds.
                foreach (XmlNode xNode in xFloorNode.ChildNodes.Cast<XmlNode>().OrderBy(n => n.Name != "FareTab"))
                {
                    switch (xNode.Name)
                    {
                        case "BillID":
                            nDept = this.gBillInfoFromXML(xNode, vTermID);
                            if (nDept != null)
                            {
                                if (!string.IsNullOrEmpty(T_PartID))
                                {
                                    nDept.__n69c78427b02d2df401a01d7b(T_PartID);
                                    T_PartID = "";
                                }

                                nTak = this.NowFloor.ᜀ(nDept.ផ());
                                // A bill not yet on the floor is added under its parent. If the
                                // add fails, the node is skipped together with its tasks.
                                if (nTak == null)
                                {
                                    sPartID=this.NowFloor.AddItemDept(nDept, nDept.ឬ(), DataType.费用项, 0);                                    
                                    if (string.IsNullOrEmpty(sPartID))
                                    {                                        
                                        continue;
                                    }                                    
                                    nTak = this.NowFloor.ᜀ(sPartID );
                                    if (nTak == null)
                                    {
                                        continue;
                                    }
                                        
                                }                                
                             
                                if ((nDept.ᜁ) != null)
                                {
                                    if (NowFloor.fTasks == null)
                                    {
                                        NowFloor.fTasks = new Dictionary<string, cTask>();
                                    }
                                    foreach (var nT in nDept.ᜁ)
                                    {
                                        if (nT != null)
                                        {
                                            if (!string.IsNullOrEmpty(nT.ផ()))
                                            {
                                                // Tasks are attached to the bill as it now sits on
                                                // the floor, and tasks without a PartID are ignored.
                                                this.NowFloor.AddItemTask(nT, nTak.ផ(), DataType.定额, 0);
                                            }
                                        }
                                    }                                   
                                }
                                nTak.__n7e6de8310002e8a3b1672ab1(9);
                                nTak.__n8e460346e8391531988bbcb9(9);
                                nTak.ᜍ(9);

                            }
                            break;
                        case "FareTab":
                            // A fare table is read only on a plain application load, never for a
                            // term.
                            if (string.IsNullOrEmpty(vTermID))//only in app
                            {
                                gFareFormXML(xNode);
                            }
                            break;
                        case "Expre":
                            gFeeExpreFromXML(xNode, vTermID);
                            break;
                        case "note":
                           gMarkFromXml(xNode);
                            break;
                    }

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a bill from a BillID node. On a plain load an existing bill with the same PartID
        /// is updated in place, and otherwise a new one is filled. Attribute names are matched
        /// without regard to case.
        /// </summary>
        private cJkBasicObject.cDept gBillInfoFromXML(XmlNode xBillNode, string vTermID)
        {
            
            try
            {
                if (xBillNode == null)
                {
                    return null;
                }
                if (xBillNode.Attributes == null)
                {
                    return null;
                }
                string sPartID,v1;
                
                XmlAttribute sAttr = null;
                cJkBasicObject.cDept neag = new cJkBasicObject.cDept();
              
                if (string.IsNullOrEmpty(vTermID))
                {
                    sAttr = xBillNode.Attributes["PartID"];
                    if (sAttr != null)
                    {
                        sPartID = sAttr.Value;
                        if (this.NowFloor.fDepts != null)
                        if (this.NowFloor.fDepts.ContainsKey(sPartID))
                        {
                            neag = this.NowFloor.fDepts[sPartID];
                        }
                    }
                }
                // The term id is set before any values, so that the values read below go to that
                // term.
                neag.__ndd235c913ad50da834ff0bb6(vTermID);
                neag.__n7e6de8310002e8a3b1672ab1(true);
                foreach (XmlAttribute sAtxtr in xBillNode.Attributes)
                {
                    v1 = sAtxtr.Name.ToLower();
                    switch (v1)
                    {
                        case "showid":
                            if (string.IsNullOrEmpty(sAtxtr.Value))
                            {
                                break;
                            }
                            neag.ᝃ(sAtxtr.Value);
                            break;
                        case "partid":
                            neag.__n69c78427b02d2df401a01d7b(sAtxtr.Value);
                            break;
                        case "fact":
                            neag.__ne2b4ca2484e9486a5fed8934(sAtxtr.Value);
                             break;
                        case "name":
                            neag.ᝀ(sAtxtr.Value);
                             break;
                        case "unit":
                            neag.__n19d038114b8b41930381dd60(sAtxtr.Value);
                            break;
                        case "amount":
                            neag.__n7d47d6f177ecfcc035affa0d(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "price":
                            neag.ᜰ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "adecimalt":
                            neag.ᜑ(CTools.GetFieldInt(sAtxtr.Value));
                             break;
                        case "stype":
                            neag.ᜤ(CTools.GetFieldInt(sAtxtr.Value));
                             break;
                        case "parent":
                            neag.__n353581f5e56762bc03effb33(sAtxtr.Value);                             
                            break;
                        case "order":
                            neag.ᜤ(sAtxtr.Value);
                            break;                      
                        case "gcaltype":
                            neag.__ne22aa5195d3e052c35b9387e(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case "ismain":
                            neag.ᜟ(true);
                            break;
                        case "expre":
                            neag.__n31947bfb9e0da96472aaac41(sAtxtr.Value);                             
                            break;
                        case "branchid":
                            neag.ᜣ(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case "branchcode":
                            neag.ᝁ(sAtxtr.Value);
                            break;                  
                        case "sumfare":
                            neag.ᜱ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "writefare":
                            neag.__nd1d331877692f8f41256dc49(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "otherprice":
                            neag.ᜡ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "dbtype":
                            int vt = CTools.GetFieldInt(sAtxtr.Value);
                            neag.ᜊ((ᜊ)vt);
                            break;
                        case "collect":
                            neag.ᜯ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "fareset":
                            neag.ᜋ(sAtxtr.Value);
                            break;

                        case "applynum":
                            neag.ᜩ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "applyfare":
                           neag.ᜬ(CTools.GetDouble(sAtxtr.Value));
                             break;
                        case "resultfare":
                            if (!string.IsNullOrEmpty(sAtxtr.Value))
                            {
                                neag.ᜊ(vTermID, sAtxtr.Value, false);
                            }
                            break;
                    }
                }
                // Mirrors the writer: a bill with SType 50 or more and no expression gets its
                // amount text as the expression.
                if ((neag.ឭ()) >= 50)
                {
                    if (string.IsNullOrEmpty(neag.__n7d47d6f177ecfcc035affa0d()))
                    {
                        neag.__n31947bfb9e0da96472aaac41(neag.ᝦ().ToString());
                    }
                }
                cJkBasicObject.cTask wt;
                wt = null;
                cJkBasicObject.cFormula tmpFormua;
                tmpFormua = null;
               
                foreach (XmlNode xmpp in xBillNode.ChildNodes)
                {
                    v1 = xmpp.Name;
                    switch (v1)
                    {
                        // Both "Task" and "TaskID" are accepted, and so are "money" and "Result"
                        // below.
                        case "Task":
                        case "TaskID":
                            wt = this.GetXmlTask(xmpp, vTermID,false);
                            if (wt != null && !string.IsNullOrEmpty(wt.ផ()))
                            {
                                neag.ᜊ(wt, false, 0);
                            }
                            break;
                        case "Formula":
                            tmpFormua = this.GetFormulaFromXML(xmpp);
                            if (tmpFormua != null)
                            {
                                neag.ᜊ(tmpFormua, vTermID );
                            }                          
                            break;
                        case "money":
                        case "Result":
                            this.gNodeResultFromXML(xmpp, neag);
                            break;
                    }
                }
                           

                // The bill's flags are reset after all values and children have been read.
                neag.__n31947bfb9e0da96472aaac41(false);                
                neag.__n7e6de8310002e8a3b1672ab1(0);
                neag.__n8e460346e8391531988bbcb9(0);

                neag.__n7e6de8310002e8a3b1672ab1(false);                
                return neag;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Builds a task from a Task node. A node with no attributes gives null. On a plain load an
        /// existing task is reused, with its resource rows cleared.
        /// </summary>
        public cJkBasicObject.cTask GetXmlTask(XmlNode eNode, string vTermID,bool IsCloud)
        {
            try
            {
                if (eNode == null)
                {
                    return null;
                }
                if (eNode.Attributes == null)
                {
                    return null;
                }
                if (eNode.Attributes.Count == 0)
                {
                    return null;
                }
                string sUniquid;
              
                cJkBasicObject.cTask neag = new cJkBasicObject.cTask();
                XmlAttribute sAttr;
                if (string.IsNullOrEmpty(vTermID))
                {
                    sAttr = eNode.Attributes["PartID"];
                    if (sAttr != null)
                    {
                        sUniquid = sAttr.Value;
                        if (this.NowFloor.fTasks != null)
                        if (this.NowFloor.fTasks.ContainsKey(sUniquid))
                        {
                            neag = this.NowFloor.fTasks[sUniquid];
                            neag.ᜊ((List<cReTask>)null);
                            neag.ᜐ(true);

                        }
                    }
                }
                neag.__ndd235c913ad50da834ff0bb6(vTermID);
                neag.__n7e6de8310002e8a3b1672ab1(true);
                // Both bond values are cleared, so a missing attribute does not keep an old value.
                neag.ᜬ("");
                neag.ᜠ("");
                cJkBasicObject.cReTask neag1 = null;
                 string  vName;
                foreach (XmlAttribute sAtxtr in eNode.Attributes)
                {
                    vName = sAtxtr.Name.ToLower();
                    switch (vName)
                    {
                        case "partid":
                            neag.__n69c78427b02d2df401a01d7b(sAtxtr.Value);
                            break;
                        case "showid":
                            neag.ᝃ(sAtxtr.Value);
                            break;
                        case "fact":
                            neag.__ne2b4ca2484e9486a5fed8934(sAtxtr.Value);
                            break;
                        case "name":
                            neag.ᝀ(sAtxtr.Value);
                            break;
                        case "unit":
                            neag.__n19d038114b8b41930381dd60(sAtxtr.Value);
                            break;
                        case "expre":
                            neag.__n31947bfb9e0da96472aaac41(sAtxtr.Value);
                            break;
                        case "amount":
                            neag.__n7d47d6f177ecfcc035affa0d(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "price":
                            neag.ᜰ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "adecimalt":
                            neag.ᜑ(CTools.GetFieldInt(sAtxtr.Value));
                             break;
                        case "stype":
                            neag.ᜤ(CTools.GetFieldInt(sAtxtr.Value));
                            break;                     
                        case "gcaltype":
                            neag.__ne22aa5195d3e052c35b9387e(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case "sumfare":
                            neag.ᜱ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        
                        case "drtotalfare":
                            neag.__n02b80d9cbcd0e97f0f28b523(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "drwkfare":
                            neag.__n844e20388dd97f9e974f1348(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "scwkfare":
                            neag.__n7e6de8310002e8a3b1672ab1(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "scmafare":
                            neag.__nf49f21b85715087a7275ff65(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "scstfare":
                            neag.__ndaa8f60f065c43639695d66b(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "zcsbfare":
                            neag.ᜦ(CTools.GetDouble(sAtxtr.Value));
                             break;
                        case "drstfare":
                            neag.ᜏ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "drmafare":
                            neag.__n01485efd6a05ab365aec7ee8(CTools.GetDouble(sAtxtr.Value));
                            break;                      
                        case "otherfare":
                            neag.ᜡ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "writefare":
                            neag.__nd1d331877692f8f41256dc49(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "consufare1":
                            neag.ᜋ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "consufare2":
                            neag.__ne22aa5195d3e052c35b9387e(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "qfaretype":
                            neag.__ndaa8f60f065c43639695d66b(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case "tmodulus":
                            neag.__nf1d07b80994e46a0992108fb(CTools.GetDouble(sAtxtr.Value));
                            break;
                       case "wkmodu":
                            neag.ᜊ(CTools.GetDouble(sAtxtr.Value));
                            break;
                       case "stmodu":
                            neag.__n8e460346e8391531988bbcb9(CTools.GetDouble(sAtxtr.Value));
                            break;
                       case "mamodu":
                            neag.ᜐ(CTools.GetDouble(sAtxtr.Value));
                            break;
                       case "qtmodu":
                            neag.__nb90eea43b1018d208bd0d121(CTools.GetDouble(sAtxtr.Value));
                            break;
                       case "basenode":
                           neag.ᜟ(sAtxtr.Value);
                            break;
                        case "rbond":
                            neag.ᜠ(sAtxtr.Value);
                            break;
                        case "tbond":
                            neag.ᜬ(sAtxtr.Value);
                            break;
                        case "adjustinfo":
                            neag.__ndaa8f60f065c43639695d66b(sAtxtr.Value);
                            break;
                        case "rationcode":
                            neag.__nf1d07b80994e46a0992108fb(sAtxtr.Value);
                            break;
                        case "supply":
                            neag.ᜢ(true);
                            break;
                        case "xtaxfare":                          
                            neag.__n9d088a6996e792cf3545a42f(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "xmanfare":                           
                            neag.__n6235e2d6b703075f237d6e78(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "xstfare":                          
                                neag.ᜎ(CTools.GetDouble(sAtxtr.Value));
                            break;                       
                        case "xmafare":                           
                            neag.ᜍ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "xfacility":                            
                            neag.ᜑ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "applynum":                           
                            neag.ᜩ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "applyfare":                             
                                neag.ᜬ(CTools.GetDouble(sAtxtr.Value));
                            break;                     
                        case "branchid":                          
                            neag.ᜣ(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case "m1":                            
                            neag.ᜌ(sAtxtr.Value);
                            break;
                        case "m3":                          
                            neag.ᜋ(sAtxtr.Value);
                            break;
                        case "m4":
                            neag.__n6235e2d6b703075f237d6e78(sAtxtr.Value);
                            break;
                        case "m5":                                                    
                            neag.ᜊ(sAtxtr.Value);
                            break;
                        case "m6":                           
                            neag.ᜐ(sAtxtr.Value);
                            break;
                        case "m7":                           
                            neag.__n01485efd6a05ab365aec7ee8(sAtxtr.Value);
                            break;
                        case "resultfare":
                            if (!string.IsNullOrEmpty(sAtxtr.Value))
                            {
                                neag.ᜊ(vTermID, sAtxtr.Value, false);
                            }
                            break;
                       
                    }
                }
                // With no fact id and no supply flag, the fact id is derived from the ShowID.
                if (string.IsNullOrEmpty(neag.ស()) && !neag.ឲ())
                { neag.__ne2b4ca2484e9486a5fed8934(CTools.GetFactID(neag.ឧ())); }
                if (eNode.ChildNodes == null)
                {
                    return neag;
                }
                if (eNode.ChildNodes.Count == 0)
                {
                    return neag;
                }

                cJkBasicObject.cFormula re = null;
                re = null;
                
                foreach (XmlNode p in eNode.ChildNodes)
                {
                    vName = p.Name;
                    switch (vName)
                    {
                        // Resource rows are read through GetReTask1, which also registers the
                        // resources on the floor.
                        case "Resu":
                        case "ResuID":
                            neag1 = this.GetReTask1(p,vTermID);
                            if (neag1 != null)
                            {
                                neag.ᜊ(neag1, null, false);
                            }
                            break;
                        case "Formula":
                            re = this.GetFormulaFromXML(p);
                            if (re != null)
                            {
                                neag.ᜊ(re, neag.យ());
                            }
                            break;
                        case "money":
                        case "Result":
                             this.gNodeResultFromXML(p, neag);
                             break;
                    }
                }
                   
                neag.__n31947bfb9e0da96472aaac41(false);             
                neag.__n7e6de8310002e8a3b1672ab1(0);
                neag.__n8e460346e8391531988bbcb9(0);              

              
                return neag;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Reads one resource row. The shared resource is found by ShowID or created. Returns null
        /// for a node with no attributes.
        /// </summary>
        private cJkBasicObject.cReTask GetReTask1(System.Xml.XmlNode xResNode, string vTermID)
        {
            try
            {
                if (xResNode == null)
                {
                    return null;
                }

                if (xResNode.Attributes == null)
                {
                    return null;
                }
                if (xResNode.Attributes.Count == 0)
                {
                    return null;
                }
                // The floor's resource dictionary is created if needed, because registration at
                // the end depends on it.
                if (NowFloor.ᜧ() == null)
                {
                    NowFloor.ᜀ(new Dictionary<string, cResource>());
                }
          
                string vrid;
                cResource neag = new cResource();
                neag = new cResource();
                XmlAttribute sAttr = xResNode.Attributes["ShowID"];
                
                if (sAttr != null)
                {
                    vrid = sAttr.Value;
                    if (NowFloor.ᜧ() != null)
                    if (NowFloor.ᜧ().ContainsKey(vrid))
                    {
                        neag = NowFloor.ᜧ()[vrid];
                    }
                   
                }
                neag.__ndd235c913ad50da834ff0bb6(vTermID);
                cJkBasicObject.cReTask neag1 = new cJkBasicObject.cReTask();
               
                int BytAttrib = 0;
                foreach (XmlAttribute sAtxtr in xResNode.Attributes)
                {
                    string v1 = sAtxtr.Name;
                    // Attributes with empty values are skipped, so an empty OldRID leaves the old
                    // id unset until the default below.
                    if (!string.IsNullOrEmpty(sAtxtr.Value))
                    {
                        switch (v1)
                        {
                            case "RtID":
                                neag1.ᜄ(sAtxtr.Value);
                                break;
                            case "ShowID":
                                neag1.ᜂ(sAtxtr.Value);
                                // ShowID first copies the id the resource held before, and then
                                // gives the resource the new ShowID.
                                neag1.ᜀ(neag.ឧ());
                                neag.ᝃ(sAtxtr.Value);
                                break;
                            case "Amount":
                                neag1.ᜁ(CTools.GetDouble(sAtxtr.Value));
                                // Amount also sets the old number. A following OldNum attribute
                                // overrides it, because the writer puts OldNum after Amount.
                                neag1.ᜂ(neag1.ᜀ());//数量
                                break;
                            case "OldRID":
                                neag1.ᜀ(sAtxtr.Value);
                                break;
                            case "OldNum":
                                neag1.ᜂ(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "Modulus":
                                neag1.ᜃ(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "bytAttrib":
                                BytAttrib = CTools.GetFieldInt(sAtxtr.Value);
                                break;
                            case "Fact":
                                neag.__ne2b4ca2484e9486a5fed8934(sAtxtr.Value);
                                break;
                            case "Name":
                                neag.ᝀ(sAtxtr.Value);
                                break;
                            case "Unit":
                                neag.__n19d038114b8b41930381dd60(sAtxtr.Value);
                                break;
                            case "Ration":
                                neag.ᜏ(CTools.GetDouble(sAtxtr.Value));
                                neag.ᜊ(neag.__nf49f21b85715087a7275ff65());
                                break;
                            case "fivecode":
                                neag.ᜎ(CTools.GetFieldInt(sAtxtr.Value));
                                break;
                            case "pertax":
                                neag.ᜐ(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "ntaxkind":
                                neag.ᜍ(CTools.GetFieldInt(sAtxtr.Value));
                                break;
                            case "ntaxmul":
                                neag.ᜐ(CTools.GetFileBoolean(sAtxtr.Value));
                                break;
                            case "ntaxprice":
                                neag.ᜑ(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "SType":
                                neag.ᜤ(CTools.GetFieldInt(sAtxtr.Value));
                                break;
                            case "Rtype":
                                neag1.ᜀ(CTools.GetFieldInt(sAtxtr.Value));
                                break;
                            case "Price":
                                neag.ᜊ(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "WJJ":
                                neag.ᜎ((sAtxtr.Value == "1"));
                                break;
                        }
                    }
                }
                // A bytAttrib of 0 gives default values: the old id becomes the resource id, and a
                // zero old number becomes the amount.
                if (BytAttrib == 0)//define res
                {
                    if (string.IsNullOrEmpty(neag1.ᜃ()))
                    {
                        neag1.ᜀ(neag.ឧ());
                    }
                    if (neag1.ᜎ() == 0)
                    {
                        neag1.ᜂ(neag1.ᜀ());
                    }
                }
                // A resource with no fact id takes its ShowID as the fact id.
                if (string.IsNullOrEmpty(neag.ស()))
                {
                    neag.__ne2b4ca2484e9486a5fed8934(neag.ឧ());
                }

                if (xResNode.ChildNodes != null)
                    if (xResNode.ChildNodes.Count > 0)
                    {
                        // An Rtype of 20 to 23 makes the children substitutes of this row. Any
                        // other Rtype makes them part of the shared resource's composition.
                        if ((neag1.ᜅ()>=20 && neag1.ᜅ()<=23))
                        {
                            gREAllDeqDatas(xResNode, neag1, vTermID);

                        }
                        else
                        {
                            gREAllDatas(xResNode, neag, vTermID);                            
                        }
                              
                    }
                // Only named resources are registered, and only once for each ShowID.
                if ((!string.IsNullOrEmpty(neag.ល())))
                {
                    if (!(NowFloor.ᜧ().Keys.Contains(neag.ឧ())))
                    {
                        NowFloor.AddTolRes(neag, "");
                    }
                }

                // bytAttrib is applied last, after the defaults above have been decided.
                neag1.ᜁ(BytAttrib);

                return neag1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void gREAllDatas(System.Xml.XmlNode xResNode, cResource aResource, string vTermID)
        {
            try
            {
                if (xResNode == null)
                {
                    return;
                }
                if (xResNode.ChildNodes == null)
                {
                    return;
                }
                if (xResNode.ChildNodes.Count == 0)
                {
                    return;
                }
                if (aResource == null)
                {
                    return;
                }
                foreach (XmlNode p in xResNode.ChildNodes)
                {
                    cReTask reR = this.GetReTask1(p, vTermID);
                    if (reR != null)
                    {
                        if (aResource.__ne73de782351f36465f8d7c26() == null)
                        {
                            aResource.ᜊ(new List<cReTask>());
                        }
                        aResource.__ne73de782351f36465f8d7c26().Add(reR);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        private void gREAllDeqDatas(System.Xml.XmlNode xResNode, cReTask aReTask, string vTermID)
        {
            try
            {
                if (xResNode == null)
                {
                    return;
                }
                if (xResNode.ChildNodes == null)
                {
                    return;
                }
                if (xResNode.ChildNodes.Count == 0)
                {
                    return;
                }
                if (aReTask == null)
                {
                    return;
                }
                foreach (XmlNode p in xResNode.ChildNodes)
                {
                    cReTask reR = this.GetReTask1(p, vTermID);
                    if (reR != null)
                    {
                        if (aReTask.ᜍ() == null)
                        {
                            aReTask.ᜀ(new List<cReTask>());
                        }
                        // Each child row is tagged with the parent row's RtID.
                        reR.ᜃ(aReTask.ᜋ());//组成资料对应ID
                        aReTask.ᜍ().Add(reR);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Reads a Formula node. A node with no attributes gives null. "Type" and "valid" both set
        /// the same flag, and it is true only for "1".
        /// </summary>
        private cJkBasicObject.cFormula GetFormulaFromXML(XmlNode xERE)
        {
            try
            {
                if (xERE == null)
                {
                    return null;
                }
                if (xERE.Attributes == null)
                {
                    return null;
                }
                if (xERE.Attributes.Count == 0)
                {
                    return null;
                }
                cJkBasicObject.cFormula nFormula = new cJkBasicObject.cFormula();

                foreach (XmlAttribute sAtxtr in xERE.Attributes)
                {
                    switch (sAtxtr.Name)
                    {
                        case ("Floor"):
                            nFormula.ᜃ(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case ("Name"):
                            nFormula.ᜈ(sAtxtr.Value);
                            break;
                        case ("Express"):
                            nFormula.ᜁ(sAtxtr.Value);
                            break;
                        case ("Mark"):
                            nFormula.ᜀ(sAtxtr.Value);
                            break;
                        case ("Digital"):
                            nFormula.ᜁ(CTools.GetFieldInt(sAtxtr.Value) );
                            break;
                        case ("Amount"):
                            nFormula.actualValue = CTools.GetDouble(sAtxtr.Value);
                            break;
                        case ("Modulus"):
                            nFormula.ᜃ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case ("Color"):
                            nFormula.ᜅ(CTools.GetFieldInt(sAtxtr.Value) );
                            break;
                        case ("Type"):
                        case ("valid"):
                            nFormula.ᜃ((sAtxtr.Value == "1"));
                            break;
                    }
                }
              
                return nFormula;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Adds one fare expression to the floor's fare table. A non-empty term id replaces the
        /// PartID from the XML. Nothing is read when the table is missing.
        /// </summary>
        private void gFeeExpreFromXML(XmlNode xExpreNode, string vTermID)
        {
            try
            {
                try
                {
                    cJkBasicObject.cFareExpre neag = new cJkBasicObject.cFareExpre();
                    if (this.NowFloor.__n72e339a6c48df2d7f70e5ceb() == null)
                    {
                        return;
                    }
                    foreach (XmlAttribute sAtxtr1 in xExpreNode.Attributes)
                    {
                        switch (sAtxtr1.Name)
                        {
                            case "PartID":
                                if (!string.IsNullOrEmpty(vTermID))
                                {
                                    neag.ᜄ(vTermID);
                                }
                                else
                                {
                                    neag.ᜄ(sAtxtr1.Value);
                                }
                                break;
                            case "QItemID":
                                neag.ᜆ(sAtxtr1.Value);
                                break;
                            case "Express":
                                neag.ᜅ(sAtxtr1.Value);
                                break;
                            case "Modulus":
                                neag.ᜀ(CTools.GetDouble(sAtxtr1.Value));
                                break;
                            case "TermID":
                                neag.ᜀ(sAtxtr1.Value);
                                break;
                            case "Rule":
                                neag.ᜁ(sAtxtr1.Value);
                                break;
                            case "Mark":
                                neag.ᜃ(sAtxtr1.Value);
                                break;
                        }


                    }
                    this.NowFloor.__n72e339a6c48df2d7f70e5ceb().ᜀ(neag);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Reads value rows (V and L) from a result node into the budget's current term. Rows with
        /// no attributes are skipped.
        /// </summary>
        private void gNodeResultFromXML(XmlNode xResultNode, cJkBasicObject.cBudget aBudget)
        {
            try
            {
                try
                {
                    if (aBudget == null)
                    {
                        return;
                    }
                    if (xResultNode == null)
                    {
                        return;
                    }
                    if (xResultNode.ChildNodes == null)
                    {
                        return;
                    }
                    if (xResultNode.ChildNodes.Count == 0)
                    {
                        return;
                    }
                        cJkBasicObject.cFareValue nR;
                        foreach (XmlNode xneXMl in xResultNode.ChildNodes)
                        {
                            if (xneXMl.Attributes != null)
                                if (xneXMl.Attributes.Count != 0)
                                {
                                    nR = new cJkBasicObject.cFareValue();
                                    foreach (XmlAttribute sAtxtr11 in xneXMl.Attributes)
                                    {
                                        switch (sAtxtr11.Name)
                                        {
                                            case "V":
                                                nR.ᜂ(CTools.GetDouble(sAtxtr11.Value));
                                                break;
                                            case "L":
                                                nR.ᜀ(sAtxtr11.Value);
                                                break;
                                        }
                                    }
                                        aBudget.ᜊ(aBudget.យ(), nR.ᜄ(), nR.ᜃ(), false);
                                }
                        }
                    
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Replaces the floor's whole mark list with the marks in the note node. Elements whose
        /// name does not match a budget, or whose budget is flagged, are dropped.
        /// </summary>
        private void gMarkFromXml(XmlNode xNoteNode)
        {
            try
            {
                if (xNoteNode == null)
                {
                    return;
                }
                if (xNoteNode.ChildNodes == null)
                {
                    return;
                }
                if (xNoteNode.ChildNodes.Count == 0)
                {
                    return;
                }
                NowFloor.ᜀ(new List<cJkBasicObject.cJkMark>());
                cJkBasicObject.cBudget cb;
                string sV;
                cJkBasicObject.cJkMark tmpMark = null;
                foreach (XmlNode p in xNoteNode.ChildNodes)
                {
                    if (p.Attributes != null && p.Attributes.Count != 0)
                    {
                        cb = this.NowFloor.ᜉ(p.Name);
                        if (cb != null)
                        {
                            if (!cb.ឞ())
                            {
                                tmpMark = new cJkBasicObject.cJkMark();
                                tmpMark.ᜃ(p.Name);
                                foreach (XmlAttribute sAt in p.Attributes)
                                {
                                    sV = sAt.Name.ToLower();
                                    switch (sV)
                                    {
                                        case "id":
                                            tmpMark.ᜁ(CTools.GetFieldInt(sAt.Value));
                                            break;
                                        case "result":
                                            tmpMark.ᜂ(sAt.Value);
                                            break;                                       
                                        case "partid":
                                            tmpMark.ᜃ(sAt.Value);
                                            break;
                                        case "termid":
                                            tmpMark.ᜀ(sAt.Value);
                                            break;
                                        case "datetype":
                                            tmpMark.ᜀ(CTools.GetFieldInt(sAt.Value));
                                            break;
                                        case "itemtype":
                                            tmpMark.ᜃ(CTools.GetFieldInt(sAt.Value));
                                            break;
                                        case "vseat":
                                            tmpMark.ᜁ(sAt.Value);
                                            break;
                                    }
                                    // The floor's mark counter is kept at the highest id read so
                                    // far, so later marks get new ids.
                                    if (tmpMark.ᜁ() > NowFloor.ᜩ())
                                    {
                                        NowFloor.ᜇ(tmpMark.ᜁ());
                                    }
                                }
                                //添加进模型的Mark
                                NowFloor.ᜇ().Add(tmpMark);

                            }
                        }
                    }
                }
               
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// The fare table is accepted only when it is read successfully. It is then applied to the
        /// floor and set as the floor's table.
        /// </summary>
        private void gFareFormXML(XmlNode xFareNode)
        {
           
            try
            {
               
                cDBFare cFareB = new cDBFare();
                cJkBasicObject.cFareTab neag = new cJkBasicObject.cFareTab();
                if (cFareB.ReadFareXMLNode(xFareNode, neag))
                {
                    this.NowFloor.AcceptFareTab(neag, true);
                    this.NowFloor.ᜀ(neag);
                }
             
            }
            catch (Exception ex)
            {
                throw ex;
            }
           
        }
        private cReadWriteXML mDocXML = null;
        public cReadWriteXML m_DocXML
        {
            get { return mDocXML; }
            set { mDocXML = value; }
        }
        public string GetProceXMLResult(cJkProces aProc, bool uDeliver)
        {
            // The floor's current term is saved here and put back in the finally block. The
            // ordinary branch below switches the term to aProc.PartID.
            var orign = this.NowFloor.ᜬ();
            try
            {
                if (aProc == null)
                {
                    return null;
                }
                if (m_DocXML == null)
                {
                    m_DocXML = new cReadWriteXML();
                }
                m_DocXML.cNewXML("", "Process");
                this.nDeptNames = null;
                XmlNode xmlNode = m_DocXML.GetRootNode();
                m_DocXML.AddAttributes(xmlNode, "PartID", aProc.PartID);
                m_DocXML.AddAttributes(xmlNode, "Name", aProc.Name);
                m_DocXML.AddAttributes(xmlNode, "DBType", (int)(aProc.__n9ba8e90e2376b82eff7294a5()));
                m_DocXML.AddAttributes(xmlNode, "sDate", aProc.StartDate.ToString());
                m_DocXML.AddAttributes(xmlNode, "eDate", aProc.FinishDate.ToString());
                m_DocXML.AddAttributes(xmlNode, "tFare", aProc.CostTotal.ToString());
                m_DocXML.AddAttributes(xmlNode, "dFare", aProc.CostAdjust.ToString());
                m_DocXML.AddAttributes(xmlNode, "wFare", aProc.CostOwner.ToString());
                if (!string.IsNullOrEmpty(aProc.Speciality))
                {
                    m_DocXML.AddAttributes(xmlNode, "specialty", aProc.Speciality);
                }
                if (!string.IsNullOrEmpty(aProc.PriceWeight))
                {
                    m_DocXML.AddAttributes(xmlNode, "pWeight", aProc.PriceWeight);
                }
                if (!string.IsNullOrEmpty(aProc.InfoPriceName))
                {
                    m_DocXML.AddAttributes(xmlNode, "InfoPrice", aProc.InfoPriceName);
                }
                // A non-ordinary return writes flat Bills, Tasks and Resouce lists that carry only
                // term values. An ordinary return writes the full bill node for one bill.
                if (!(aProc.IsOrdinary()))
                {
                    if (this.NowFloor.fDepts != null)
                    {
                        var nxml = m_DocXML.AddXmlNode(xmlNode, "Bills");
                        // Only bills whose DBType is below 90 are sent, in display order.
                        var neb = from p in this.NowFloor.fDepts.Values
                                  where ((int)p.ទ() < 90)
                                  orderby p.ក()
                                  select p;
                        foreach (var nA in neb)
                        {
                            if (nA != null)
                            {
                                if (!(this.NowFloor.ᜑ(nA)))
                                {
                                    if (!nA.ឝ())
                                    {
                                        this.WriteProcXmlDept(nxml, nA, aProc.PartID);
                                    }
                                }
                            }
                        }
                    }
                    if ((this.NowFloor.fTasks) != null)
                    {
                        XmlNode neu = m_DocXML.AddXmlNode(xmlNode, "Tasks");
                        var nbu = from p in this.NowFloor.fTasks.Values
                                  where ((int)p.ទ() < 90)
                                  orderby p.ក()
                                  select p;

                        foreach (var pw in nbu)
                        {
                            if (pw != null)
                            {
                                if (!(this.NowFloor.ᜇ(pw)))
                                {
                                    if (!pw.ឝ())
                                    {
                                        this.WriteProcTask(neu, pw, aProc.PartID);
                                    }
                                }
                            }
                        }
                    }
                    if (this.NowFloor.ᜧ() != null)
                    {
                        XmlNode xmlNode1z = m_DocXML.AddXmlNode(xmlNode, "Resouce");
                        foreach (var pd in this.NowFloor.ᜧ().Values)
                        {
                            this.AddProResourceStang(xmlNode1z, pd, aProc.PartID);
                        }
                    }
                }
                else
                {
                    cJkBasicObject.cDept nDept = this.NowFloor.ᜀ(aProc.PartID );
                    // An ordinary return needs an existing bill that has tasks or child bills.
                    // Otherwise the result is null.
                    if (nDept == null)
                    { return null; }
                    if ((nDept.ᜁ == null && nDept.ᜀ == null))
                    {
                        return null;
                    }
                    this.NowFloor.__n6235e2d6b703075f237d6e78(aProc.PartID);
                    this.WriteDeptNode(xmlNode, nDept);                  
                    // Expressions and notes are limited to those that belong under this bill.
                    this.SaveFareExpreToXml(xmlNode, nDept.ផ());
                    this.SaveMarkResultToXml(xmlNode, nDept.ផ());
                }


                return xmlNode.OuterXml;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.NowFloor.__n6235e2d6b703075f237d6e78(orign);
            }
        }
        /// <summary>
        /// 构造工程造价返回XML返回至客户端
        /// </summary>
        private bool WriteProcXmlDept(XmlNode xParent, cJkBasicObject.cDept aDept,string vTermID)
        {
            
            try
            {
                if (aDept == null)
                {
                    return false;
                }
                cJkBasicObject.cBudgetTerm sBterm = aDept.ᜋ(vTermID, false);
                if (sBterm == null)
                {
                    return false;
                }
                // Items whose term value is zero are left out of the return. Which value is
                // checked depends on the bill kind and on the schedule calculation type.
                if (aDept.__ne22aa5195d3e052c35b9387e(false))
                {
                    if (sBterm.ᜇ() == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    if (this.NowFloor.SetgScheduleCalType(aDept) > 0)
                    {
                        if (sBterm.__ndaa8f60f065c43639695d66b() == 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (sBterm.__n6235e2d6b703075f237d6e78() == 0)
                        {
                            return false;
                        }
                    }             
                }
                XmlNode xmlFNode = m_DocXML.AddXmlNode(xParent, "Bill");
                m_DocXML.AddAttributes(xmlFNode, "PartID", aDept.ផ());
                if (!string.IsNullOrEmpty(aDept.__nf9249ba311dae75419f78cda()))
                {
                    m_DocXML.AddAttributes(xmlFNode, "Mark", aDept.__nf9249ba311dae75419f78cda());
                }
                // A bill that carries amounts sends its term amount, price and formulas. A summary
                // bill sends its totals and the serialized term result.
                if (!(aDept.__ne22aa5195d3e052c35b9387e(false)))
                {
                    m_DocXML.AddAttributes(xmlFNode, "Amount", sBterm.__n6235e2d6b703075f237d6e78());
                    m_DocXML.AddAttributes(xmlFNode, "Price", sBterm.__ndaa8f60f065c43639695d66b());
                    if (sBterm.ᜂ() != 0)
                    {
                        m_DocXML.AddAttributes(xmlFNode, "ApplyNum", sBterm.ᜂ());
                    }
                    if (sBterm.ᜉ() != 0)
                    {
                        m_DocXML.AddAttributes(xmlFNode, "ApplyFare", sBterm.ᜉ());
                    }
                    gEngXMLressult(aDept, xmlFNode);
                }
                else
                {
                    m_DocXML.AddAttributes(xmlFNode, "SumFare", aDept.ᝐ());
                    m_DocXML.AddAttributes(xmlFNode, "Collect", aDept.__n65fca5c24c56332dea9bb77d());
                    string vStr = sBterm.ᜅ();
                    m_DocXML.AddAttributes(xmlFNode, "ResultFare", vStr);
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
       
        private bool WriteProcTask(XmlNode xParent, cJkBasicObject.cTask aTask,string vTermID)
        {
            try
            {
                if (aTask == null)
                {
                    return false;
                }
                // Tasks that are not allowed to calculate fare are never written.
                if (!this.NowFloor.AllowCalculateFare(aTask))
                {
                    return false;
                }
                cJkBasicObject.cBudgetTerm nterm = aTask.ᜋ(vTermID, false );
                if (nterm == null)
                {
                    return false;
                }
                // A positive schedule calculation type checks the price value, and zero or less
                // checks the amount value. A zero in the checked value skips the task.
                if (this.NowFloor.SetgScheduleCalType(aTask) > 0)
                {
                    if (nterm.__ndaa8f60f065c43639695d66b() == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    if (nterm.__n6235e2d6b703075f237d6e78() == 0)
                    {
                        return false;
                    }
                }                
                    
                XmlNode xmlCNode = m_DocXML.AddXmlNode(xParent, "Task");
                m_DocXML.AddAttributes(xmlCNode, "PartID", aTask.ផ());
                
                m_DocXML.AddAttributes(xmlCNode, "Amount", nterm.__n6235e2d6b703075f237d6e78());
                m_DocXML.AddAttributes(xmlCNode, "Price", nterm.__ndaa8f60f065c43639695d66b());
                if (nterm.ᜂ() != 0)
                {
                    m_DocXML.AddAttributes(xmlCNode, "ApplyNum", nterm.ᜂ());
                }
                if (nterm.ᜉ() != 0)
                {
                    m_DocXML.AddAttributes(xmlCNode, "ApplyFare", nterm.ᜉ());
                }
                gEngXMLressult(aTask, xmlCNode);
                if (!string.IsNullOrEmpty(aTask.__nf9249ba311dae75419f78cda()))
                {
                    m_DocXML.AddAttributes(xmlCNode, "Mark", aTask.__nf9249ba311dae75419f78cda());
                }

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void AddProResourceStang(XmlNode xParent, cResource aResource, string vTermID)
        {
            try
            {

                if (aResource == null)
                { return; }

                var aEr = aResource.ᜊ(vTermID, false);
                if (aEr == null)
                {
                    return;
                }
                // Only resources with a non-zero term price are written.
                if (aEr.__ndaa8f60f065c43639695d66b()==0)
                {
                    return;
                }
                XmlNode tmpRNode = m_DocXML.AddXmlNode(xParent, "Resouce");
                m_DocXML.AddAttributes(tmpRNode, "PartID", aResource.ឧ());
                m_DocXML.AddAttributes(tmpRNode, "Price", aEr.__ndaa8f60f065c43639695d66b());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 读取工程造价XML
        /// </summary>
        /// <param name="uReceive">是否接收服务器数据</param>
        public cJkProces ReadScheduleData(string vTerm, string sXmlResult, bool uReceive)
        {
            // The connection type and connection string are restored in the finally block,
            // whatever happens while reading.
            string orign = this.ConnType;
            string s_sConnection = MconnString;
            try
            {
                if (NowFloor == null)
                {
                    return null;
                }
                if ((NowFloor.fDepts) == null)
                {
                    return null;
                }
                #region 读取数据
                if (string.IsNullOrEmpty(sXmlResult))
                {
                    return null;
                }
                m_DocXML = new cReadWriteXML();
                m_DocXML.ReadXmlRecord(sXmlResult);
              
                XmlNode xmlNode = m_DocXML.GetRootNode();
                cJkProces nBPit = new cJkProces();
                string sName;
                foreach (XmlAttribute sAtxtr in xmlNode.Attributes)
                {
                    sName = sAtxtr.Name.ToLower();
                    switch (sName)
                    {
                        case ("partid"):
                            nBPit.PartID = sAtxtr.Value;
                            break;
                        case ("name"):
                            nBPit.Name = sAtxtr.Value;
                            break;
                        case ("dbtype"):
                            int rtID = CTools.GetFieldInt(sAtxtr.Value);
                           nBPit.ᜀ((ᜊ)rtID);
                            break;
                        case ("sdate"):
                            nBPit.StartDate = CTools.GetFieldDate(sAtxtr.Value);
                            break;
                        case ("edate"):
                            nBPit.FinishDate = CTools.GetFieldDate(sAtxtr.Value);                           
                            break;
                        case ("tfare"):
                            nBPit.CostTotal = CTools.GetFieldDouble(sAtxtr.Value);
                            break;
                        case ("specialty"):
                            nBPit.Speciality = sAtxtr.Value;
                            break;
                        case ("infoprice"):
                            nBPit.InfoPriceName = sAtxtr.Value;
                            break;
                        case ("pweight"):
                            nBPit.PriceWeight = sAtxtr.Value;
                            break;
                        case ("dfare"):
                            nBPit.CostAdjust = CTools.GetFieldDouble(sAtxtr.Value);
                            break;
                        case ("wfare"):
                            nBPit.CostOwner = CTools.GetFieldDouble(sAtxtr.Value);                            
                            break;

                    }

                }
                // The target term is chosen in this order: an explicit vTerm, then an existing
                // process with the same name and DBType, then a new id.
                if (!string.IsNullOrEmpty(vTerm))
                {
                    nBPit.PartID =(vTerm );
                }
                else
                {
                    var neL = GetExistProcess(nBPit);
                    if (neL != null)
                    {
                        nBPit.PartID=(neL.PartID);
                    }
                    else
                    {
                        // A new term id is the counter plus one with a "J" prefix. For example, a
                        // counter of 4 becomes 5 and gives "J5".
                        NowFloor.ᜁ(NowFloor.__nf49f21b85715087a7275ff65()+1);
                        nBPit.PartID="J" + NowFloor.__nf49f21b85715087a7275ff65();
                    }
                }

                // Earlier data for the term is cleared before the new values are read into it.
                NowFloor.ClearTermDatas(nBPit.PartID, uReceive);
                NowFloor.__n6235e2d6b703075f237d6e78(nBPit.PartID);
                // A DBType of 120 or more carries full bill nodes and is parsed as a floor. Lower
                // types carry only attribute updates by PartID.
                if ((int)nBPit.__n9ba8e90e2376b82eff7294a5() >= 120)//是否属于工程量清单模式
                {
                    this.gProjectInfoFromXML(xmlNode, nBPit.PartID);
                }
                else
                {
                    this.gProcessData(nBPit.PartID, xmlNode);
                }

                return ( nBPit ); 

                #endregion

            }
            catch (Exception ex)
            {
                
                throw ex;
            }
            finally
            {
                this.ConnType = orign;
                MconnString = s_sConnection;
            }
        }

        public cJkProces GetExistProcess(cJkProces aProce)
        {
            if (aProce == null)
            {
                return null;
            }
            if (NowFloor.g_ProceChild == null)
            {
                NowFloor.g_ProceChild = new Dictionary<string, cJkProces>();
            }
            foreach (cJkProces pc in NowFloor.g_ProceChild.Values)
            {
                      
                    // Processes match on both name and DBType. The first match wins.
                    if (pc.Name == aProce.Name && pc.__n9ba8e90e2376b82eff7294a5() == aProce.__n9ba8e90e2376b82eff7294a5())
                    {
                      return pc;
                    }
             }
            return null;
        }

        /// <summary>
        /// 单位工程以造价返回方式读取，根据工程造价XML构建所有材料、单位工程和分部分项
        /// </summary>
        private void gProcessData(string vTermID, XmlNode xProcNode)
        {
            try
            {
                cJkBasicObject.cDept nBill = null;
                cJkBasicObject.cTask nTak = null;
                if (xProcNode != null)
                {
                  
                    string mName;
                    foreach (XmlNode mNode in xProcNode.ChildNodes)
                    {
                        if (mNode.ChildNodes != null)
                        {
                            mName = mNode.Name;
                            switch (mName)
                            {
                                case "Bills":
                                    foreach (XmlNode chNode in mNode.ChildNodes)
                                    {
                                        nBill = null;
                                        // Attributes are read in document order. Any attribute
                                        // before PartID goes to a null bill and is dropped, which
                                        // is why the writer puts PartID first.
                                        foreach (XmlAttribute xMl in chNode.Attributes)

                                        {
                                            mName = xMl.Name.ToLower();
                                            switch (mName)
                                            {
                                                case "partid":
                                                    nBill = NowFloor.ᜀ(xMl.Value);
                                                    if (nBill != null)
                                                    {
                                                        nBill.__ndd235c913ad50da834ff0bb6(vTermID);
                                                    }
                                                    break;

                                                default:
                                                    // All attributes other than PartID are passed to
                                                    // gFared, which ignores names it does not know.
                                                    this.gFared(nBill, xMl.Name, xMl.Value);
                                                    break;

                                            }

                                        }
                                        this.gNodeResultFromXML(chNode, nBill, vTermID);
                                        


                                    }

                                    break;
                                case "Tasks":
                                    foreach (XmlNode chNode in mNode.ChildNodes)
                                    {
                                        nTak = null;
                                        foreach (XmlAttribute xMl in chNode.Attributes)
                                        {
                                            mName = xMl.Name.ToLower();
                                            switch (mName)
                                            {
                                                case "partid":
                                                    nTak = NowFloor.ᜍ(xMl.Value);
                                                    if (nTak != null)
                                                    {
                                                        nTak.__ndd235c913ad50da834ff0bb6(vTermID);
                                                    }
                                                    break;
                                                default:
                                                    this.gFaretask(nTak, xMl.Name, xMl.Value);

                                                    break;
                                            }

                                        }
                                        this.gNodeResultFromXML(chNode, nTak, vTermID);
                                    
                                    }
                                    
                                    break;
                                case "Resouce":
                                    foreach (XmlNode chNode in mNode.ChildNodes)
                                    {
                                        cResource nRe = null;
                                        foreach (XmlAttribute xMl in chNode.Attributes)
                                        {
                                            mName = xMl.Name.ToLower();
                                            switch (mName)
                                            {
                                                case "partid":
                                                    // A resource must be looked up by PartID before its
                                                    // price can be applied. A price that comes before
                                                    // PartID is ignored.
                                                    nRe = this.NowFloor.ᜁ(xMl.Value);
                                                    break;
                                                case "price":
                                                    if (nRe != null)
                                                    {
                                                        nRe.__ndd235c913ad50da834ff0bb6(vTermID);
                                                        nRe.ᜊ(CTools.GetDouble(xMl.Value));
                                                    }
                                                    break;
        
                                            }

                                        }                                        
                                    }
                                    break;
                            }

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void gFared(cDept aDept,string vname,string vValue)
        {
            if (aDept == null)
            {
                return;
            }
            string vstr = vname.ToLower();
            switch (vstr)
            {
                case "amount":
                    aDept.__n7d47d6f177ecfcc035affa0d(CTools.GetDouble(vValue));
                    break;
                case "price":
                    aDept.ᜰ(CTools.GetDouble(vValue));
                    break;
                case "sumfare":
                    aDept.ᜱ(CTools.GetDouble(vValue));
                    break;
                case "collect":
                    aDept.ᜯ(CTools.GetDouble(vValue));
                    break;
                case "applynum":
                    aDept.ᜩ(CTools.GetDouble(vValue));
                    break;
                case "applyfare":
                    aDept.ᜬ(CTools.GetDouble(vValue));
                    break;
                case "mark":
                    aDept.ᜯ(vValue);
                    break;
                case "resultfare"://定额返回
                    if (!string.IsNullOrEmpty(vValue))
                    {
                        // A null term id is passed here, not vTermID.
                        aDept.ᜊ(null, vValue, false);
                    }
                    break;


            }
        }
        private void gFaretask(cTask aTask, string vname, string vValue)
        {
            if (aTask == null)
            {
                return;
            }
            string vstr = vname.ToLower();
            switch (vstr)
            {
                case "amount":
                    aTask.__n7d47d6f177ecfcc035affa0d(CTools.GetDouble(vValue));
                    break;
                case "price":
                    aTask.ᜰ(CTools.GetDouble(vValue));
                    break;
                case "applynum":
                    aTask.ᜩ(CTools.GetDouble(vValue));
                    break;
                case "applyfare":
                    aTask.ᜬ(CTools.GetDouble(vValue));
                    break;
                case "mark":
                    aTask.ᜯ(vValue);
                    break;
              
            }
        }

        /// <summary>
        /// Only Formula children are read here, and they are stored under vTermID.
        /// </summary>
        private void gNodeResultFromXML(XmlNode xNode, cJkBasicObject.cBudget aBudget,string vTermID)
        {
            try
            {
                try
                {
                    if (aBudget == null)
                    {
                        return;
                    }
                    if (xNode == null)
                    {
                        return;
                    }
                    if (xNode.ChildNodes == null)
                    {
                        return;
                    }
                    if (xNode.ChildNodes.Count == 0)
                    {
                        return;
                    }
                    cJkBasicObject.cFormula tmpFormua=null;

                    foreach (XmlNode xneXMl in xNode.ChildNodes)
                    {
                        if (xneXMl.Name=="Formula")
                        {
                           tmpFormua= this.GetFormulaFromXML(xneXMl );
                           if (tmpFormua !=null)
                           {
                               aBudget.ᜊ(tmpFormua, vTermID);
                           }
                        }
                    }
                    

                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool PickBillChild(cServeRecord nRecord, string sWebBillTable,bool NoResouce)
        {
            try
            {
                if (this.NowProject == null)
                {
                    return false;
                }
                if (this.NowProject.NowLock == null)
                {
                    return false;
                }
                if (nRecord == null)
                {
                    return false;
                }
                // Children already loaded for this record are reused, and a record is read from
                // the web table at most once.
                if (nRecord.TaChild != null)
                {
                    return true  ;
                }

                if (!this.TestRecordData(nRecord, sWebBillTable))
                {
                   return false;
                }
                // TestRecordData can return true and still leave TaChild as null, so it is checked
                // again here.
                if( nRecord.TaChild!=null)
                {
                    foreach (cJkBasicObject.cTask pTask in nRecord.TaChild)
                    {
                        if (pTask != null)
                        {
                            // A zero record amount would divide by zero, so in that case the task
                            // keeps its own amount unchanged.
                            if (nRecord.Amount == 0)
                            {
                                pTask.ᜠ(pTask.ᝦ());
                            }
                            else
                            {
                                // The task's share is its amount times the per-record factor,
                                // divided by the record amount, rounded to 4 places with halves
                                // away from zero. For example, 3 × 4 / 6 = 2.0000.
                                pTask.ᜠ(Math.Round(pTask.ᝦ() * pTask.__n69c78427b02d2df401a01d7b() / nRecord.Amount, 4, MidpointRounding.AwayFromZero));
                                // A share within 0.0001 of 1 is stored as exactly 1, so that
                                // rounding noise such as 0.99995 does not show up as a non-unit
                                // share.
                                if (Math.Abs(pTask.ᜥ() - 1) <= 0.0001)
                                {
                                    pTask.ᜠ(1);
                                }
                            }
                            pTask.__n31947bfb9e0da96472aaac41(pTask.ᜫ());
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private bool TestRecordData(cServeRecord nRecord, string sWebBillTable)
        {
            string orign = this.ConnType;
            string s_sConnection = MconnString;
            try
            {
              
                // The web connection is used only for this query. The finally block puts back the
                // previous connection type and connection string even if an exception is thrown.
                this.ConnType = "web";
                // The table name is put straight into the SQL text. Only word characters, dots and
                // square brackets are accepted, and anything else returns false without running a
                // query.
                if (!Regex.IsMatch(sWebBillTable ?? "", @"^[\w\.\[\]]+$"))
                {
                    return false;
                }
                // A null PartID becomes an empty string. Single quotes are doubled so that the
                // value stays inside the quoted literal.
                string sPartID = (nRecord.PartID ?? "").Replace("'", "''");
               
                string nSQL = "select taskxml "+
                " from "+sWebBillTable+" where PartID= '" + sPartID + "'";
                object obj = this.GetExecuteObj(nSQL, false);
                if (obj==null)
                {
                    return false;
                }
                // The column is expected to hold compressed UTF-8 XML bytes. Any cast or
                // decompression failure falls through to the catch, which returns false.
                byte[] byt_0 = (byte[]) obj;                
                byte[] bytCompress_1 = ZipClass.Decompress(byt_0);
                string Dstr = Encoding.UTF8.GetString(bytCompress_1);
                if (string.IsNullOrEmpty(Dstr))
                {
                    return false;
                }
                // A payload that starts with "err" is a returned error text, not XML.
                if (Dstr.StartsWith("err"))
                {
                    return false;
                }
                if (this.m_DocXML == null)
                {
                    this.m_DocXML = new cReadWriteXML();
                }
                this.m_DocXML.ReadXmlRecord(Dstr);
                return this.TestReadChildFromXml(nRecord);
            }
            catch
            {
                // Any failure while fetching or parsing means "no children". Callers get false and
                // never see the exception.
                return false;
            }
            finally
            {
                this.ConnType = orign;
                MconnString = s_sConnection;
            }
        }
        private bool TestReadChildFromXml(cServeRecord nRecord)
        {
            try
            {
               
                if (nRecord == null)
                {
                    return false;
                }
                if (this.m_DocXML == null)
                {
                    return false;
                }
  
                System.Xml.XmlNode xmlNode = this.m_DocXML.GetRootNode();
                if (xmlNode == null)
                {
                    return false;
                }
                if (!xmlNode.HasChildNodes)
                {
                    return false;
                }
                // Both child lists are replaced before parsing starts, so a partial read still
                // leaves TaChild non-null.
                nRecord.TaChild = new List<cTask>();
                nRecord.ReChild = new List<vResource>();
                if (this.NowFloor == null)
                {
                    // The active floor is needed because GetXmlTask consults NowFloor.
                    this.NowFloor = this.NowProject.GetActiveFloor();
                }
                cJkBasicObject.cTask nTak = null;
                foreach (XmlNode xmlNode0 in xmlNode.ChildNodes)
                {
                    // The third argument is true (cloud mode), and an empty term id is passed.
                    // Each top-level child becomes one task.
                    nTak = GetXmlTask(xmlNode0, "", true);
                    if (nTak != null)
                    {
                        nRecord.TaChild.Add(nTak);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }



        }
    }
}
