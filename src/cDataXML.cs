/*
 * Converts the floor's cost model to XML and back through one shared cReadWriteXML document.
 * Writers turn each valid dept into a BillID element holding its tasks, resources and formulas,
 * then add fare expressions, marks and the fare table; for a process they can instead write flat
 * per-term lists of bills, tasks and resource prices. Readers mirror the attribute names, updating
 * NowFloor's depts, tasks, resources and marks by part ID or adding new ones. nDeptNames is reset
 * for each new document so that a resource's details are written once per document. PickBillChild
 * loads compressed task XML for a server record from a database table.
 */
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
    /// <summary>
    /// Relies on NowProject, NowFloor, ConnType, MconnString and GetExecuteObj, which are not
    /// declared here and so come through the base cEngineDB. The XML document and nDeptNames belong
    /// to the instance and are shared across calls, so one export or import running inside another
    /// on the same instance writes into the same document.
    /// </summary>
    public class cDataXML : cEngineDB
    {
        /// <summary>
        /// Keyed by resource ID (GetReID). AddAllRes records a resource here after writing its full
        /// detail attributes. A resource used by several tasks therefore gets Name, Unit, Ration
        /// and its nested resources only on its first Resu node in a document, and later Resu nodes
        /// carry only RtID, ShowID, Amount and the per-task attributes. GetFloorXMLResult,
        /// GetProceXMLResult and a root-less GetTaskXMLResult set it to null, so each new document
        /// starts with no resource recorded; AddAllRes creates it on demand.
        /// </summary>
        private Dictionary<string, cResource> nDeptNames = null;
        public bool NoFareResult = false;

        /// <summary>
        /// Writes the current floor as a Bills document: an optional project header, one BillID
        /// element per valid dept with its tasks nested inside, then Expre nodes, a note node of
        /// marks and a FareTab copy. With vFloorNode null, a fresh document is started and its root
        /// is used; with a node supplied, content is appended under that node. Returns "" when
        /// there is no project, floor or dept table, "ok" after saving to sFile, and otherwise the
        /// floor node's outer XML.
        /// </summary>
        public string GetFloorXMLResult(bool wIntact, System.Xml.XmlNode vFloorNode,  string sFile)
        {
            try
            {
                if (this.NowProject == null)
                {
                    return "";
                }
                // IsBusy is raised only after the project check. Every later exit, including the
                // empty-string returns below and any exception, passes through the finally block
                // that lowers it again.
                this.NowProject.IsBusy = true;
                if (this.NowFloor == null)
                {
                    return "";
                }
                if (this.NowFloor.fDepts == null)
                {
                    return "";
                }
                // A new cReadWriteXML always starts with a Bills root. An existing one is reset to
                // a fresh Bills root only when no target node is given; when a node is passed in,
                // the current document is left as it is and the new elements go under that node.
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
                // wIntact puts the project-level attributes on the target node; without it, only
                // the dept, expression, mark and fare table content is written.
                if (wIntact)
                {
                    this.gProjectInfoToXML(vFloorNode);
                }
                // Cleared before any dept is written, so AddAllRes treats every resource as new in
                // this document and writes its full details on first use.
                this.nDeptNames = null;
                //dept
                var sDepts = from p in this.NowFloor.fDepts.Values
                             orderby p.GetXuhao()
                             select p;
                // Depts are visited in GetXuhao order, which fixes the order of the BillID
                // elements in the output. Depts that NowFloor.IsBDNovalid rejects, and temporary
                // depts, are left out, and their tasks with them.
                foreach (cDept nBArow in sDepts)
                {

                    if (nBArow != null)
                    {
                        if (!(this.NowFloor.IsBDNovalid(nBArow)))
                        {
                            if (!nBArow.GetIsTemporary())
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
                if (this.NowFloor.GetFareTab() != null)
                {
                    // The Expre and note nodes written just above use an empty part ID, which
                    // means no subtree filter, so every expression and mark of the floor is
                    // written. The fare table is serialized by cDBFare into its own node. Its
                    // inner XML is copied as text into a new FareTab child and its attributes are
                    // re-added one by one, so the content lands in m_DocXML without the cDBFare
                    // node itself being attached. The name attribute is added before the copied
                    // ones.
                    cDBFare cFareB = new cDBFare();
                    XmlNode sFareNode = cFareB.SaveFareTempletXML(this.NowFloor.GetFareTab(), "", false);
                    if (sFareNode != null)
                    {
                        XmlNode sOldNode = m_DocXML.AddXmlNode(vFloorNode, "FareTab");

                        sOldNode.InnerXml = sFareNode.InnerXml;
                        m_DocXML.AddAttributes(sOldNode, "name", this.NowFloor.GetFareTab().GetTabName());
                        foreach (XmlAttribute sAtt in sFareNode.Attributes)
                            m_DocXML.AddAttributes(sOldNode, sAtt.Name, sAtt.Value);
                    }
                }
                // With a file name, the whole document is saved, not just vFloorNode, and the
                // caller gets "ok" instead of the XML text.
                if (!string.IsNullOrEmpty(sFile))
                {
                    m_DocXML.MyXMLDoc.Save(sFile);
                    return "ok";
                }
                else
                {
                    return vFloorNode.OuterXml;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Lowers the flag raised above on every exit; a project that is null here never
                // had the flag raised.
                if (this.NowProject != null)
                {
                    this.NowProject.IsBusy = false;
                }
            }
        }
        /// <summary>
        /// Appends one BillID element for aDept under vFloorNode and fills it from the dept's own
        /// values. Depts with a node type of 50 or more get quantity, price and calculation
        /// attributes plus Formula children; others get only FareSet and ApplyFare. Both kinds then
        /// get ResultFare and their nested Task elements. Returns false only for a null dept; other
        /// failures propagate.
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
                m_DocXML.AddAttributes(sFeeNode, "ShowID", aDept.GetNumber());
                m_DocXML.AddAttributes(sFeeNode, "PartID", aDept.GetPartID());
                m_DocXML.AddAttributes(sFeeNode, "parent", aDept.GetParentID());
                m_DocXML.AddAttributes(sFeeNode, "Name", aDept.GetDescrip());
                m_DocXML.AddAttributes(sFeeNode, "SType", (int)(aDept.GetNodeType()));
                m_DocXML.AddAttributes(sFeeNode, "SumFare", aDept.GetTotalFare());
                m_DocXML.AddAttributes(sFeeNode, "Collect", aDept.GetColligateFare());
                // DBType is stored only when the cast value of ទ() is 120 or more.
                // gBillInfoFromXML passes a stored value back through ᜊ; an absent attribute
                // leaves the dept as constructed, or as it already was when it is reused.
                if ((int)aDept.ទ() >= 120)
                {
                    m_DocXML.AddAttributes(sFeeNode, "DBType", (int)(aDept.ទ()));
                }
                if (aDept.GetNodeType() >= 50)
                {
                    m_DocXML.AddAttributes(sFeeNode, "Fact", aDept.GetShowID());
                    m_DocXML.AddAttributes(sFeeNode, "Unit", aDept.GetUnit());
                    // Expre is left out when the expression text equals the amount's ToString,
                    // ignoring case, e.g. amount 12.5 with expression "12.5". gBillInfoFromXML
                    // fills an empty expression back from the amount for the same node types, so
                    // such a dept reads back with expression "12.5".
                    if (String.Compare(aDept.GetExpressions(), aDept.GetAmount().ToString(), true) != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "Expre", aDept.GetExpressions());
                    }
                    m_DocXML.AddAttributes(sFeeNode, "Amount", aDept.GetAmount());
                    m_DocXML.AddAttributes(sFeeNode, "Price", aDept.GetSbdj());
                    m_DocXML.AddAttributes(sFeeNode, "aDecimalt", aDept.GetFaraDigital());
                    // gType and gCalType both carry GetCalType. gType is written every time, while
                    // gCalType appears only for a nonzero value, and the readers in this class
                    // match only gcaltype.
                    m_DocXML.AddAttributes(sFeeNode, "gType", aDept.GetCalType());
                    m_DocXML.AddAttributes(sFeeNode, "BranchID", aDept.GetAnalyseItemID());
                    m_DocXML.AddAttributes(sFeeNode, "BranchCode", aDept.GetBranchCode());
                    // These fares are written only when nonzero. gBillInfoFromXML reads otherprice
                    // into SetQt2Fare and writefare into SetQt3Fare, so a missing attribute leaves
                    // those fares at whatever the dept object already holds.
                    if (aDept.GetQt2Fare() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "otherprice", aDept.GetQt2Fare());
                    }
                    if (aDept.GetQt3Fare() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "writefare", aDept.GetQt3Fare());
                    }
                    if (aDept.GetCalType() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "gCalType", aDept.GetCalType());
                    }

                    // The reader sets IsMainMeasures to true whenever the attribute is present,
                    // whatever its value, so the attribute is written only for main-measure depts.
                    if (aDept.GetIsMainMeasures())
                    {
                        m_DocXML.AddAttributes(sFeeNode, "IsMain", "1");
                    }
                    if (aDept.GetApplyNum() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "ApplyNum", aDept.GetApplyNum());
                    }
                    if (aDept.GetApplyFare() != 0)
                    {
                        m_DocXML.AddAttributes(sFeeNode, "ApplyFare", aDept.GetApplyFare());
                    }


                    // Formula children are written only for these node types; the other branch
                    // below carries no formulas.
                    gEngXMLressult(aDept, sFeeNode);
                }
                else
                {
                    // Depts below node type 50 carry FareSet and ApplyFare instead. ApplyFare is
                    // written here even when it is zero, unlike in the branch above.
                    m_DocXML.AddAttributes(sFeeNode, "FareSet", aDept.GetPjFareSet());
                    m_DocXML.AddAttributes(sFeeNode, "ApplyFare", aDept.GetApplyFare());

                }
                // The fare values for the dept's own term ID are fetched with false as the second
                // argument. When they exist, the string from ᜅ() is stored as ResultFare, which
                // the reader hands back through ᜊ together with its term ID.
                cJkBasicObject.cBudgetTerm sBterm = aDept.GetFareValues(aDept.GetTermID(), false);
                if (sBterm != null)
                {
                    string vStr = sBterm.ᜅ();
                    m_DocXML.AddAttributes(sFeeNode, "ResultFare", vStr);
                }
                // Tasks are nested inside this BillID. Passing a non-null root keeps
                // GetTaskXMLResult from starting a new document or clearing nDeptNames, and its
                // return value is not used here.
                this.GetTaskXMLResult(aDept, sFeeNode, false); //任务数据
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Writes floor-level attributes onto the root. PStype, pName, BulidVer, HJF, Info and
        /// TzSet are written every time; the rest only when they have a value. ReadFloorXML reads
        /// each of these back, matching the attribute names exactly.
        /// </summary>
        private void gProjectInfoToXML(XmlNode xRoot)
        {
            try
            {
                if (xRoot == null)
                {
                    return;
                }
                m_DocXML.AddAttributes(xRoot, "PStype", this.NowFloor.GetPjType());
                m_DocXML.AddAttributes(xRoot, "pName", this.NowFloor.GetProjectName());
                m_DocXML.AddAttributes(xRoot, "BulidVer", this.NowFloor.GetVersion());

                // ModoID comes from the parent filing's gMouldID and is left out when the floor
                // has no ParentFiling.
                if (this.NowFloor.ParentFiling != null)
                {
                    m_DocXML.AddAttributes(xRoot, "ModoID", this.NowFloor.ParentFiling.gMouldID);
                }
                if (!string.IsNullOrEmpty(this.NowFloor.GetPRationPath()))
                {
                    m_DocXML.AddAttributes(xRoot, "DBTable", this.NowFloor.GetPRationPath());
                }
                if (!string.IsNullOrEmpty(this.NowFloor.GetUserName()))
                {
                    m_DocXML.AddAttributes(xRoot, "UserID", this.NowFloor.GetUserName());
                }
                if (!string.IsNullOrEmpty(this.NowFloor.GetAreaCode()))
                {
                    m_DocXML.AddAttributes(xRoot, "Area", this.NowFloor.GetAreaCode());
                }
                if (!string.IsNullOrEmpty(this.NowFloor.mInfoPriceName))
                {
                    m_DocXML.AddAttributes(xRoot, "InfoPrice", this.NowFloor.mInfoPriceName);
                }
                // JZMJ is skipped for an area of 0, and ReadFloorXML then leaves the floor's area
                // as it was.
                if (this.NowFloor.GetProjectArea() != 0)
                {
                    m_DocXML.AddAttributes(xRoot, "JZMJ", this.NowFloor.GetProjectArea());
                }
                // HJF is recomputed from the depts at write time; ReadFloorXML stores the written
                // figure with SetHJF rather than recomputing it.
                m_DocXML.AddAttributes(xRoot, "HJF", this.NowFloor.GetCollectFareFromDepts());

                m_DocXML.AddAttributes(xRoot, "Info", this.NowFloor.GetPJInfo());
                m_DocXML.AddAttributes(xRoot, "TzSet", this.NowFloor.GetFloorInfo());
                if (!string.IsNullOrEmpty(this.NowFloor.GetExplainMark()))
                {
                    m_DocXML.AddAttributes(xRoot, "Mark", this.NowFloor.GetExplainMark());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Appends one Task element per entry of nDept.ᜁ that NowFloor.IsBDNovalid accepts, with
        /// resources and, unless wCloud is set, formulas nested inside. With RootNode null, it
        /// starts a new Tasks document and clears nDeptNames, so the result stands alone; with a
        /// root given, it appends to the caller's document. Returns the root's outer XML, "" when
        /// the dept or ᜁ is null, and null when any exception occurs, because the catch swallows
        /// it.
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
                // The document object is created if needed, but cNewXML runs only when no root is
                // supplied, so the document that holds a supplied root is not reset here.
                if (this.m_DocXML == null)
                {
                    this.m_DocXML = new cReadWriteXML();
                }
                if (RootNode == null)
                {
                    m_DocXML.cNewXML("", "Tasks");
                    RootNode = m_DocXML.GetRootNode();
                    this.nDeptNames = null;
                }

                foreach (var pTask in nDept.ᜁ)
                {
                    if (pTask != null)
                    {
                        if (!(this.NowFloor.IsBDNovalid(pTask)))
                        {
                            xmlTask = m_DocXML.AddXmlNode(RootNode, "Task");
                            m_DocXML.AddAttributes(xmlTask, "PartID", pTask.GetPartID());
                            m_DocXML.AddAttributes(xmlTask, "ShowID", pTask.GetNumber());
                            m_DocXML.AddAttributes(xmlTask, "Fact", pTask.GetShowID());
                            m_DocXML.AddAttributes(xmlTask, "Name", pTask.GetDescrip());
                            m_DocXML.AddAttributes(xmlTask, "Unit", pTask.GetUnit());
                            m_DocXML.AddAttributes(xmlTask, "Expre", pTask.GetExpressions());
                            m_DocXML.AddAttributes(xmlTask, "Amount", pTask.GetAmount());
                            m_DocXML.AddAttributes(xmlTask, "Price", pTask.GetSbdj());
                            m_DocXML.AddAttributes(xmlTask, "aDecimalt", pTask.GetFaraDigital());
                            m_DocXML.AddAttributes(xmlTask, "SType", (int)(pTask.GetNodeType()));

                            // DrTotalFare is always present. The base and computed fares that
                            // follow are written only when nonzero, so empty columns add no
                            // attributes. GetXmlTask maps each name back, for instance DrMaFare to
                            // SetOrderReMark and ConsuFare1 to SetOrderFareJ, so renaming an
                            // attribute here requires the same change there.
                            m_DocXML.AddAttributes(xmlTask, "DrTotalFare", pTask.GetBasePrice());
                            if (pTask.GetLabourBase() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "DrWkFare", pTask.GetLabourBase());
                            }
                            if (pTask.GetMaterialBase() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "DrStFare", pTask.GetMaterialBase());
                            }
                            if (pTask.GetMachineBase() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "DrMaFare", pTask.GetMachineBase());
                            }
                            if (pTask.GetRResu() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ScWkFare", pTask.GetRResu());
                            }
                            if (pTask.GetCResu() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ScStFare", pTask.GetCResu());
                            }
                            if (pTask.GetJResu() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ScMaFare", pTask.GetJResu());
                            }

                            if (pTask.GetZCSBFare() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ZCSBFare", pTask.GetZCSBFare());
                            }
                            if (pTask.GetTotalFare() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "sumfare", pTask.GetTotalFare());
                            }
                            if (pTask.GetTaxFare() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xTaxFare", pTask.GetTaxFare());
                            }
                            if (pTask.GetManFareKS() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xManFare", pTask.GetManFareKS());
                            }
                            if (pTask.GetStateFaraKS() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xStFare", pTask.GetStateFaraKS());
                            }
                            if (pTask.GetMaFareKS() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xMaFare", pTask.GetMaFareKS());
                            }
                            if (pTask.GetFacilityFareKS() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "xFacility", pTask.GetFacilityFareKS());
                            }
                            if (pTask.GetApplyNum() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ApplyNum", pTask.GetApplyNum());
                            }
                            if (pTask.GetApplyFare() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ApplyFare", pTask.GetApplyFare());
                            }
                            if (pTask.GetQt2Fare() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "OtherFare", pTask.GetQt2Fare());
                            }
                            if (pTask.GetQt3Fare() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "WriteFare", pTask.GetQt3Fare());
                            }
                            if (pTask.GetExtraFee1() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ConsuFare1", pTask.GetExtraFee1());
                            }
                            if (pTask.GetExtraFee2() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "ConsuFare2", pTask.GetExtraFee2());
                            }
                            if (pTask.GetCalType() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "gCalType", pTask.GetCalType());
                            }
                            if (pTask.GetFareType() != 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "qFareType", pTask.GetFareType());
                            }
                            // Coefficients are written only when they differ from 1. A task whose
                            // tModulus is 1 gets no attribute, and GetXmlTask then leaves the
                            // modulus as the task object already holds it.
                            if (pTask.GetModulus() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "tModulus", pTask.GetModulus());
                            }
                            if (pTask.GetRmodu() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "wkModu", pTask.GetRmodu());
                            }
                            if (pTask.GetCmodu() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "stModu", pTask.GetCmodu());
                            }
                            if (pTask.GetJmodu() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "maModu", pTask.GetJmodu());
                            }
                            if (pTask.GetDispModu() != 1)
                            {
                                m_DocXML.AddAttributes(xmlTask, "QtModu", pTask.GetDispModu());
                            }

                            if (!string.IsNullOrEmpty(pTask.GetBondParent()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "RBond", pTask.GetBondParent());
                            }
                            if (!string.IsNullOrEmpty(pTask.GetBondKind()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "baseNode", pTask.GetBondKind());
                            }
                            if (!string.IsNullOrEmpty(pTask.GetBond()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "TBond", pTask.GetBond());
                            }
                            if (!string.IsNullOrEmpty(pTask.GetAdjustInfo()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "AdjustInfo", pTask.GetAdjustInfo());
                            }
                            // An empty Fact marks the task as supply. GetXmlTask sets
                            // SetSupply(true) when it sees the attribute and then skips deriving a
                            // Fact from the number for that task.
                            if (string.IsNullOrEmpty(pTask.GetShowID()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "supply", "true");
                            }
                            if (!string.IsNullOrEmpty(pTask.GetRationCode()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "RationCode", pTask.GetRationCode());
                            }

                            // BranchID is written only for a positive item ID, so 0 and negative
                            // IDs are dropped.
                            if (pTask.GetAnalyseItemID() > 0)
                            {
                                m_DocXML.AddAttributes(xmlTask, "BranchID", pTask.GetAnalyseItemID());
                            }
                            if (!string.IsNullOrEmpty(pTask.GetM1()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m1", pTask.GetM1());
                            }
                            if (!string.IsNullOrEmpty(pTask.GetM3()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m3", pTask.GetM3());
                            }
                            if (!string.IsNullOrEmpty(pTask.GetM4()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m4", pTask.GetM4());
                            }
                            // m5 is filled from GetPjFareSet and read back by GetXmlTask through
                            // SetFareSCode.
                            if (!string.IsNullOrEmpty(pTask.GetPjFareSet()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m5", pTask.GetPjFareSet());
                            }
                            if (!string.IsNullOrEmpty(pTask.GetM6()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m6", pTask.GetM6());
                            }
                            if (!string.IsNullOrEmpty(pTask.GetInfoType()))
                            {
                                m_DocXML.AddAttributes(xmlTask, "m7", pTask.GetInfoType());
                            }
                            // Resources are written with the same wCloud flag, which in AddAllRes
                            // stops resource pellets from being expanded.
                            if (pTask.GetReTask() != null)
                            {
                                //add 资材数据
                                this.AddAllRes(xmlTask, pTask.GetReTask(), wCloud);
                            }
                            // Cloud output leaves out Formula children entirely.
                            if (!wCloud)
                            {
                                this.gEngXMLressult(pTask, xmlTask);
                            }
                            // As for depts, ResultFare is the ᜅ() string of the task's fare values
                            // for its own term ID.
                            cJkBasicObject.cBudgetTerm sBterm = pTask.GetFareValues(pTask.GetTermID(), false);
                            if (sBterm != null)
                            {
                                string vStr = sBterm.ᜅ();
                                m_DocXML.AddAttributes(xmlTask, "ResultFare", vStr);
                            }
                        }
                    }
                }
                // When called from WriteDeptNode, the root is the BillID node, so the string
                // returned here is that element with all tasks appended so far.
                return RootNode.OuterXml;
            }
            catch
            {
                // Any failure yields null rather than an exception. WriteDeptNode ignores the
                // return value, so the dept element is kept with whatever Task content was added
                // before the failure.
                return null;
            }
        }
        /// <summary>
        /// Writes one Resu element per resource entry, recursing into sub-resources or resource
        /// pellets. The per-task attributes are written on every Resu; the descriptive ones only
        /// the first time a ReID is met in the current document, as tracked by nDeptNames. A null
        /// list returns at once, and exceptions propagate.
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
                        // Entries whose GetIhave is true produce no element, and neither do their
                        // nested resources.
                        if (!reTask.GetIhave())
                        {
                            XmlNode tmpRNode = m_DocXML.AddXmlNode(xParent, "Resu");
                            m_DocXML.AddAttributes(tmpRNode, "RtID", reTask.ᜋ());
                            m_DocXML.AddAttributes(tmpRNode, "ShowID", reTask.GetReID());//资源序号
                            m_DocXML.AddAttributes(tmpRNode, "Amount", reTask.GetDQuantity());
                            if (reTask.GetResType() > 0)
                            {
                                m_DocXML.AddAttributes(tmpRNode, "Rtype", reTask.GetResType());
                            }
                            if (reTask.GetModulus() != 1)
                            {
                                m_DocXML.AddAttributes(tmpRNode, "Modulus", reTask.GetModulus());
                            }
                            if (reTask.GetAttrib() > 0)
                            {
                                m_DocXML.AddAttributes(tmpRNode, "bytAttrib", reTask.GetAttrib());
                            }


                            // OldRID is written as an empty value when RNumber is empty, as the
                            // RNumber when it differs from ReID ignoring case, and not at all when
                            // the two match. GetReTask1 ignores attributes with empty values, so
                            // the empty form reads the same as no attribute.
                            if (string.IsNullOrEmpty(reTask.GetRNumber()))
                            {
                                m_DocXML.AddAttributes(tmpRNode, "OldRID", "");
                            }
                            else if (String.Compare(reTask.GetRNumber(), reTask.GetReID(), true) != 0)
                            {//是替代资源
                                m_DocXML.AddAttributes(tmpRNode, "OldRID", reTask.GetRNumber());
                            }
                            //替代资源系数
                            if (Math.Abs(reTask.GetDQuantity() - reTask.GetNum1()) >= 0.0001)
                            {
                                m_DocXML.AddAttributes(tmpRNode, "OldNum", reTask.GetNum1());
                            }
                            if (this.nDeptNames == null)
                            {
                                this.nDeptNames = new Dictionary<string, cResource>();
                            }
                            // Details are written only for a non-empty ReID not yet in nDeptNames.
                            // A resource object that is not yet set is fetched with
                            // NowFloor.RenewResouce and stored on the reTask, so this lookup also
                            // changes the task data. If no resource is found, the ReID is not
                            // recorded, and a later Resu with the same ReID tries again.
                            if (!this.nDeptNames.Keys.Contains(reTask.GetReID()) && !string.IsNullOrEmpty(reTask.GetReID()))
                            {
                                if (reTask.GetResource() == null)
                                {
                                    reTask.SetResource(this.NowFloor.RenewResouce(reTask.GetReID(), false));
                                }
                                if (reTask.GetResource() != null)
                                {
                                    // Fact holds the standard index only when it differs from the
                                    // ReID, ignoring case. When Fact is absent, GetReTask1 sets
                                    // the resource's ShowID from its ID.
                                    if (String.Compare(reTask.GetResource().GetStandardindex(), reTask.GetReID(), true) != 0)
                                    { //不是资源库编号
                                        m_DocXML.AddAttributes(tmpRNode, "Fact", reTask.GetResource().GetStandardindex());
                                    }
                                    m_DocXML.AddAttributes(tmpRNode, "Name", reTask.GetResource().GetDescrip());
                                    m_DocXML.AddAttributes(tmpRNode, "Unit", reTask.GetResource().GetUnit());
                                    m_DocXML.AddAttributes(tmpRNode, "Ration", reTask.GetResource().GetCost());
                                    m_DocXML.AddAttributes(tmpRNode, "SType", (int)(reTask.GetResource().GetNodeType()));
                                    // Price appears only when it differs from the cost written as
                                    // Ration. GetReTask1 passes Ration and then, because it comes
                                    // later in the element, Price to the resource's ᜊ, so a Price
                                    // that is present is applied last.
                                    if (reTask.GetResource().GetPrice() != reTask.GetResource().GetCost())
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "Price", reTask.GetResource().GetPrice());
                                    }
                                    if (reTask.GetResource().GetFiveCode() > 0)
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "fivecode", reTask.GetResource().GetFiveCode());
                                    }
                                    if (reTask.GetResource().GetCityTaxRate() != 0)
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "pertax", reTask.GetResource().GetCityTaxRate());
                                    }
                                    // ntaxprice is compared against the price, not the cost, and
                                    // is written only when the two differ.
                                    if (reTask.GetResource().GetCityprice() != reTask.GetResource().GetPrice())
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "ntaxprice", reTask.GetResource().GetCityprice());
                                    }
                                    if (reTask.GetResource().GetTaxD() != 0)
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "ntaxkind", reTask.GetResource().GetTaxD());
                                    }
                                    // ntaxmul is only ever written as "false"; a resource whose
                                    // GetPerTax is true gets no attribute.
                                    if (!reTask.GetResource().GetPerTax())
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "ntaxmul", "false");
                                    }

                                    if (reTask.GetResource().GetIsCalComprehensive())
                                    {
                                        m_DocXML.AddAttributes(tmpRNode, "WJJ", "1");
                                    }
                                    // Nested Resu elements go inside this Resu. They are the
                                    // reTask's own sub-resources when it has any, whether or not
                                    // wCloud is set; otherwise they are the resource's pellets,
                                    // and those only when wCloud is false. The recursion shares
                                    // nDeptNames, so nested resources seen earlier also get the
                                    // short form.
                                    if (reTask.GetSubReTask() != null)//替代人材机
                                    {
                                        AddAllRes(tmpRNode, reTask.GetSubReTask(), wCloud);
                                    }
                                    else if (reTask.GetResource().GetPellets() != null)
                                    {
                                        if (!wCloud)
                                        {
                                            AddAllRes(tmpRNode, reTask.GetResource().GetPellets(), wCloud);
                                        }
                                    }
                                    // The ReID is recorded only after the nested resources have
                                    // been written, and only when a resource object was found.
                                    this.nDeptNames.Add(reTask.GetReID(), reTask.GetResource());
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
        /// Appends one Formula element per non-note formula from aBudget.ᜌ(null, false) under
        /// xParent. Returns "" when the budget is null or has no formulas, and otherwise the
        /// parent's outer XML. Every caller here ignores the result and relies on the appended
        /// nodes.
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
                        if (!(nFormula.GetIsNote()))
                        {
                            xeNode = m_DocXML.AddXmlNode(xParent, "Formula");
                            m_DocXML.AddAttributes(xeNode, "Floor", nFormula.GetFloorID());
                            m_DocXML.AddAttributes(xeNode, "Name", nFormula.GetRef_Expre());
                            m_DocXML.AddAttributes(xeNode, "Express", nFormula.GetExpress());
                            m_DocXML.AddAttributes(xeNode, "Digital", nFormula.GetDigitalLen());
                            m_DocXML.AddAttributes(xeNode, "Amount", nFormula.actualValue);
                            // valid="0" marks a non-panel formula. GetFormulaFromXML sets IsPanel
                            // to value == "1" when it sees valid or Type, and leaves the cFormula
                            // default when neither is present, so a panel formula relies on that
                            // default when it is read back.
                            if (!(nFormula.GetIsPanel()))
                            {
                                m_DocXML.AddAttributes(xeNode, "valid", "0");
                            }
                            // Modulus is written only for values other than 1 and Color only for
                            // values other than 0; Mark is written only when non-empty.
                            if (nFormula.GetModulus() != 1)
                            {
                                m_DocXML.AddAttributes(xeNode, "Modulus", nFormula.GetModulus());
                            }
                            if (!string.IsNullOrEmpty(nFormula.GetMark()))
                            {
                                m_DocXML.AddAttributes(xeNode, "Mark", nFormula.GetMark());
                            }
                            if (nFormula.GetBackColor() != 0)
                            {
                                m_DocXML.AddAttributes(xeNode, "Color", nFormula.GetBackColor());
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
        /// Writes one Expre element per live fare expression of the floor's fare table, directly
        /// under xParent. With an empty vPartID, every expression with a part ID is written;
        /// otherwise only those whose part resolves to a dept or task inside the subtree of
        /// vPartID, according to NowFloor.IncludeChild. Returns true on every normal exit,
        /// including when there is no table, GetNoExpres is set or the item list is null.
        /// </summary>
        private bool SaveFareExpreToXml(XmlNode xParent, string vPartID)
        {
            try
            {
                var sFareTab = this.NowFloor.GetFareTab();
                if (sFareTab == null)
                {
                    return true;
                }
                if (sFareTab.GetNoExpres())
                {
                    return true;
                }
                if (sFareTab.GetFareItems() == null)
                {
                    return true;
                }
                cJkBasicObject.cDept nDept = null;
                cJkBasicObject.cTask nTask = null;
                XmlNode xExpre = null;
                foreach (cJkBasicObject.cFareItem pItem in sFareTab.GetFareItems().Values)
                {
                    // Deleted items, items without expressions, deleted expressions and
                    // expressions with an empty part ID are skipped.
                    if (pItem == null || pItem.IsDelete() || pItem.GetFareExpres() == null)
                    {
                        continue;
                    }
                    foreach (cJkBasicObject.cFareExpre pExpre in pItem.GetFareExpres().Values)
                    {
                        if (pExpre == null || pExpre.GetIsDelete() || string.IsNullOrEmpty(pExpre.GetPartID()))
                        {
                            continue;
                        }
                        if (!string.IsNullOrEmpty(vPartID))
                        {
                            // The part ID is tried as a dept first and only then as a task. Under
                            // a filter, an ID that is neither is skipped; without a filter, it is
                            // written regardless.
                            nDept = this.NowFloor.GetObjectDept(pExpre.GetPartID());
                            if (nDept != null)
                            {
                                if (!this.NowFloor.IncludeChild(nDept, vPartID))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                nTask = this.NowFloor.GetObjectTask(pExpre.GetPartID());
                                if (nTask == null || !this.NowFloor.IncludeChild(nTask, vPartID))
                                {
                                    continue;
                                }
                            }
                        }
                        xExpre = m_DocXML.AddXmlNode(xParent, "Expre");
                        m_DocXML.AddAttributes(xExpre, "PartID", pExpre.GetPartID());
                        m_DocXML.AddAttributes(xExpre, "QItemID", pExpre.GetItemID());
                        m_DocXML.AddAttributes(xExpre, "Express", pExpre.GetExpressStr());
                        // Modulus is written every time here, unlike the task and resource modulus
                        // attributes, which are left out for 1.
                        m_DocXML.AddAttributes(xExpre, "Modulus", pExpre.GetModulus());
                        if (!string.IsNullOrEmpty(pExpre.GetTermID()))
                        {
                            m_DocXML.AddAttributes(xExpre, "TermID", pExpre.GetTermID());
                        }
                        if (!string.IsNullOrEmpty(pExpre.GetPrintText()))
                        {
                            m_DocXML.AddAttributes(xExpre, "Mark", pExpre.GetPrintText());
                        }
                        if (!string.IsNullOrEmpty(pExpre.GetPntRule()))
                        {
                            m_DocXML.AddAttributes(xExpre, "Rule", pExpre.GetPntRule());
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
        /// Writes the floor's marks into a single note element under xParent, one child per mark,
        /// each child named after the mark's part ID. A mark is kept only when NowFloor.ᜉ resolves
        /// its part to a budget whose GetIhave is false and its GetNode text is non-empty; when
        /// vPartID is set, the same subtree filter as in SaveFareExpreToXml also applies. The note
        /// element is created once the list is known to be non-empty, even if every mark is then
        /// filtered out.
        /// </summary>
        private bool SaveMarkResultToXml(XmlNode xParent, string vPartID)
        {
            try
            {
                if (this.NowFloor.GetAllMarks() == null)
                {
                    return true;
                }
                if (this.NowFloor.GetAllMarks().Count == 0)
                {
                    return true;
                }
                cJkBasicObject.cDept nDept = null;
                cJkBasicObject.cBudget nBudget;
                cJkBasicObject.cTask nTask = null;
                XmlNode xNote = m_DocXML.AddXmlNode(xParent, "note");
                foreach (cJkBasicObject.cJkMark pMark in this.NowFloor.GetAllMarks())
                {
                    if (pMark == null)
                    {
                        continue;
                    }
                    nBudget = this.NowFloor.ᜉ(pMark.GetPartID());
                    if (nBudget == null || nBudget.GetIhave() || string.IsNullOrEmpty(pMark.GetNode()))
                    {
                        continue;
                    }
                    if (!string.IsNullOrEmpty(vPartID))
                    {
                        nDept = this.NowFloor.GetObjectDept(pMark.GetPartID());
                        if (nDept != null)
                        {
                            if (!this.NowFloor.IncludeChild(nDept, vPartID))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            nTask = this.NowFloor.GetObjectTask(pMark.GetPartID());
                            if (nTask == null || !this.NowFloor.IncludeChild(nTask, vPartID))
                            {
                                continue;
                            }
                        }
                    }
                    // Using the part ID as the element name lets gMarkFromXml look up the budget
                    // from the node name before it reads any attribute.
                    XmlNode xMark = m_DocXML.AddXmlNode(xNote, pMark.GetPartID());
                    m_DocXML.AddAttributes(xMark, "id", pMark.GetID());
                    m_DocXML.AddAttributes(xMark, "PartID", pMark.GetPartID());
                    // TermID holds GetRemark, and gMarkFromXml reads termid back into SetRemark.
                    m_DocXML.AddAttributes(xMark, "TermID", pMark.GetRemark());
                    m_DocXML.AddAttributes(xMark, "DateType", pMark.GetDateType());
                    m_DocXML.AddAttributes(xMark, "ItemType", pMark.GetItemType());
                    m_DocXML.AddAttributes(xMark, "vSeat", pMark.GetSeat());
                    m_DocXML.AddAttributes(xMark, "Result", pMark.GetNode());
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Loads a floor from XML, taking the given node, else the XmlResult string, else the
        /// floor's file path. Root attributes set the floor's header values. Unless OnlyBaseInfo is
        /// set, the system database is prepared, ConnType becomes "xml" and the child nodes are
        /// loaded into NowFloor. Returns false when there is no project or floor, no source, an
        /// "err" payload or no root node, and true otherwise.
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
                // IsBusy is raised after the project and floor checks, and the finally block
                // lowers it on every later exit.
                this.NowProject.IsBusy = true;
                // The quota mode is captured before anything is loaded and written back at the
                // end, so whatever the loading steps do to it, the floor keeps the mode it had on
                // entry.
                int vQuotaMode = this.NowFloor.GetQuotaMode();
                // This method touches m_DocXML only when no node is supplied; a supplied node is
                // read as it is.
                if (vFloorNode == null)
                {
                    if (m_DocXML == null)
                    {
                        m_DocXML = new cReadWriteXML();
                    }
                    // An empty XmlResult means the floor's file is read, and an empty file path
                    // then ends the load with false.
                    if (string.IsNullOrEmpty(XmlResult))
                    {

                        if (string.IsNullOrEmpty(this.NowFloor.GetFilePath()))
                        {
                            return false;
                        }
                        vFloorNode = m_DocXML.cOpenXML(this.NowFloor.GetFilePath(), "");
                    }
                    else
                    {
                        // A payload beginning with "err" is treated as error text rather than XML.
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
                // Attribute names are matched exactly here, unlike the lower-cased matching used
                // for bills and tasks; unknown names are ignored.
                foreach (XmlAttribute sAttr in vFloorNode.Attributes)
                {
                    switch (sAttr.Name)
                    {
                        case "PStype":
                            this.NowFloor.SetPStype(CTools.GetFieldInt(sAttr.Value));
                            break;
                        case "pName":
                            this.NowFloor.SetName(sAttr.Value);
                            break;
                        case "BulidVer":
                            this.NowFloor.SetBuildVerID(CTools.GetFieldInt(sAttr.Value));
                            break;
                        case "DBTable":
                            this.NowFloor.SetPRationPath(sAttr.Value);
                            break;
                        case "Area":
                            this.NowFloor.SetAreaCode(sAttr.Value);
                            break;
                        case "InfoPrice":
                            this.NowFloor.mInfoPriceName = sAttr.Value;
                            break;
                        case "JZMJ":
                            this.NowFloor.SetProjectArea(CTools.GetDouble(sAttr.Value));
                            break;
                        case "HJF":
                            this.NowFloor.SetHJF(CTools.GetDouble(sAttr.Value));
                            break;
                        case "Info":
                            this.NowFloor.SetPJInfo(sAttr.Value);
                            break;
                        case "ModoID":
                            this.NowFloor.SetMouldID(CTools.GetFieldInt(sAttr.Value));
                            break;
                        case "UserID":
                            this.NowFloor.SetUserID(sAttr.Value);
                            break;
                        // TzSet restores FloorInfo and clears the price assert by passing null.
                        case "TzSet":
                            this.NowFloor.FloorInfo = sAttr.Value;
                            NowFloor.SetPriceAssert((string)null);
                            break;
                        case "Mark":
                            this.NowFloor.SetRemarks(sAttr.Value);
                            break;
                    }
                }
                // With OnlyBaseInfo, only the header is applied; the data path and user fare steps
                // below still run.
                if (!OnlyBaseInfo)
                {
                    this.CreateSysDBFromXML();
                    this.ConnType = "xml";
                    // Children are loaded with an empty term ID. That makes the bill and task
                    // readers update existing objects by part ID and lets the FareTab node be
                    // read. The Pick flags and ReadState 9 are set only when there were children.
                    if (vFloorNode.HasChildNodes)
                    {
                        this.gProjectInfoFromXML(vFloorNode, "");
                        this.NowFloor.PickAllFormulas = true;
                        this.NowFloor.PickAllResults = true;
                        this.NowFloor.PickAllRes = true;
                        this.NowFloor.ReadState = 9;
                    }
                }
                // The data path is renewed from the project for this floor whether or not content
                // was loaded. User fare types are read only when that path exists and has none
                // yet.
                this.NowFloor.g_DataPath = this.NowProject.RenewDBPath(this.NowFloor);
                if (this.NowFloor.g_DataPath != null)
                {
                    if (this.NowFloor.g_DataPath.gUserFare == null)
                    {
                        this.ReadUserFareType("");
                    }
                }
               this.NowFloor.SetQuotaMode(vQuotaMode);//定额模型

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
        /// Dispatches the children of a floor or process node: BillID to gBillInfoFromXML and then
        /// to the floor's dept and task tables, FareTab to gFareFormXML, Expre to gFeeExpreFromXML
        /// and note to gMarkFromXml. vTermID is empty when a floor file is loaded and holds the
        /// process part ID when ReadScheduleData loads data through this method.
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

                // T_PartID holds vTermID until the first dept is read. That dept's PartID is
                // replaced by it and T_PartID is then cleared, so only the first BillID is
                // renamed. With vTermID "J3" and two BillIDs, the first dept becomes J3 and the
                // second keeps its own ID.
                string T_PartID = vTermID;
                // The fee table is read first: the writer puts it after the Expre nodes that it holds.
                foreach (XmlNode xNode in xFloorNode.ChildNodes.Cast<XmlNode>().OrderBy(n => n.Name != "FareTab"))
                {
                    // The OrderBy key n.Name != "FareTab" is false only for FareTab, and false
                    // sorts before true. OrderBy is stable, so the other children keep their
                    // document order.
                    switch (xNode.Name)
                    {
                        case "BillID":
                            nDept = this.gBillInfoFromXML(xNode, vTermID);
                            if (nDept != null)
                            {
                                if (!string.IsNullOrEmpty(T_PartID))
                                {
                                    nDept.SetPartID(T_PartID);
                                    T_PartID = "";
                                }

                                // With an empty term ID, gBillInfoFromXML filled the existing dept
                                // object in place, so finding it here means only its tasks still
                                // need registering. An unknown ID is added under the dept's parent
                                // as a 费用项. If that yields no ID, or the added dept cannot be
                                // found again, the node is skipped without registering its tasks.
                                nTak = this.NowFloor.GetObjectDept(nDept.GetPartID());
                                if (nTak == null)
                                {
                                    sPartID=this.NowFloor.AddItemDept(nDept, nDept.GetParentID(), DataType.费用项, 0);                                    
                                    if (string.IsNullOrEmpty(sPartID))
                                    {                                        
                                        continue;
                                    }                                    
                                    nTak = this.NowFloor.GetObjectDept(sPartID );
                                    if (nTak == null)
                                    {
                                        continue;
                                    }
                                        
                                }                                
                             
                                // The dept's task entries are registered in NowFloor under the
                                // stored dept's part ID, and the task table is created first if it
                                // does not exist. Tasks with an empty part ID are left out.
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
                                            if (!string.IsNullOrEmpty(nT.GetPartID()))
                                            {
                                                this.NowFloor.AddItemTask(nT, nTak.GetPartID(), DataType.定额, 0);
                                            }
                                        }
                                    }                                   
                                }
                                // The stored dept ends with these three values at 9, whereas
                                // gBillInfoFromXML leaves 0 on the dept it parses.
                                nTak.__n7e6de8310002e8a3b1672ab1(9);
                                nTak.SetFareState(9);
                                nTak.SetRowState(9);

                            }
                            break;
                        case "FareTab":
                            if (string.IsNullOrEmpty(vTermID))//only in app
                            {
                                gFareFormXML(xNode);
                            }
                            break;
                        case "Expre":
                            // With a term ID, gFeeExpreFromXML reassigns every expression to that
                            // part ID.
                            gFeeExpreFromXML(xNode, vTermID);
                            break;
                        case "note":
                           // A note node replaces the floor's mark list as a whole.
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
        /// Builds a cDept from a BillID element. With an empty term ID and a PartID already in
        /// fDepts, the existing dept object is updated in place; otherwise a new one is filled.
        /// IsLoading stays true while the attributes, matched case-insensitively, and the Task,
        /// Formula and money/Result children are applied. SetExpreChanged(false),
        /// __n7e6de8310002e8a3b1672ab1(0) and SetFareState(0) follow. Returns null for a null node
        /// or one whose Attributes is null.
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
                neag.__ndd235c913ad50da834ff0bb6(vTermID);
                neag.SetIsLoading(true);
                foreach (XmlAttribute sAtxtr in xBillNode.Attributes)
                {
                    v1 = sAtxtr.Name.ToLower();
                    switch (v1)
                    {
                        // An empty ShowID is skipped so that it does not blank the number an
                        // existing dept already has.
                        case "showid":
                            if (string.IsNullOrEmpty(sAtxtr.Value))
                            {
                                break;
                            }
                            neag.set_sWbs(sAtxtr.Value);
                            break;
                        case "partid":
                            neag.SetPartID(sAtxtr.Value);
                            break;
                        case "fact":
                            neag.__ne2b4ca2484e9486a5fed8934(sAtxtr.Value);
                             break;
                        case "name":
                            neag.set_sMc(sAtxtr.Value);
                             break;
                        case "unit":
                            neag.set_sMeoUnit(sAtxtr.Value);
                            break;
                        case "amount":
                            neag.set_dWorkAmount(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "price":
                            neag.set_dUnitryPrice(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "adecimalt":
                            neag.SetFaraDigital(CTools.GetFieldInt(sAtxtr.Value));
                             break;
                        case "stype":
                            neag.SetStype(CTools.GetFieldInt(sAtxtr.Value));
                             break;
                        case "parent":
                            neag.__n353581f5e56762bc03effb33(sAtxtr.Value);                             
                            break;
                        case "order":
                            neag.SetXuhao(sAtxtr.Value);
                            break;                      
                        case "gcaltype":
                            neag.SetCalType(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case "ismain":
                            neag.SetIsMainMeasures(true);
                            break;
                        case "expre":
                            neag.set_dSerNumber(sAtxtr.Value);                             
                            break;
                        case "branchid":
                            neag.SetAnalyseItemID(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case "branchcode":
                            neag.ᝁ(sAtxtr.Value);
                            break;                  
                        case "sumfare":
                            neag.SetTotalFare(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "writefare":
                            neag.SetQt3Fare(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "otherprice":
                            neag.SetQt2Fare(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "dbtype":
                            int vt = CTools.GetFieldInt(sAtxtr.Value);
                            neag.ᜊ((ᜊ)vt);
                            break;
                        case "collect":
                            neag.SetColligateFare(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "fareset":
                            neag.ᜋ(sAtxtr.Value);
                            break;

                        case "applynum":
                            neag.SetApplyNum(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "applyfare":
                           neag.SetApplyFare(CTools.GetDouble(sAtxtr.Value));
                             break;
                        // ResultFare goes to ᜊ together with this call's vTermID, so reading the
                        // same XML with a process term ID passes that ID along instead of an empty
                        // one.
                        case "resultfare":
                            if (!string.IsNullOrEmpty(sAtxtr.Value))
                            {
                                neag.ᜊ(vTermID, sAtxtr.Value, false);
                            }
                            break;
                    }
                }
                // The writer leaves Expre out when it equals the amount text. This restores the
                // expression from the amount for the same node types that the writer's branch
                // covers, those of 50 or more.
                if ((neag.GetNodeType()) >= 50)
                {
                    if (string.IsNullOrEmpty(neag.GetExpressions()))
                    {
                        neag.set_dSerNumber(neag.GetAmount().ToString());
                    }
                }
                cJkBasicObject.cTask wt;
                wt = null;
                cJkBasicObject.cFormula tmpFormua;
                tmpFormua = null;
               
                // Child nodes are read after all attributes, so tasks, formulas and results attach
                // to a dept whose part ID is already set.
                foreach (XmlNode xmpp in xBillNode.ChildNodes)
                {
                    v1 = xmpp.Name;
                    switch (v1)
                    {
                        case "Task":
                        case "TaskID":
                            // Tasks are parsed with IsCloud false and attached only when they
                            // carry a part ID.
                            wt = this.GetXmlTask(xmpp, vTermID,false);
                            if (wt != null && !string.IsNullOrEmpty(wt.GetPartID()))
                            {
                                neag.AddTaskInfo(wt, false, 0);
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
                            // money and Result nodes both go through the two-argument
                            // gNodeResultFromXML, which passes each fare value to ᜊ with the
                            // dept's own GetTermID.
                            this.gNodeResultFromXML(xmpp, neag);
                            break;
                    }
                }
                           

                neag.SetExpreChanged(false);                
                neag.__n7e6de8310002e8a3b1672ab1(0);
                neag.SetFareState(0);

                neag.SetIsLoading(false);                
                return neag;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Builds a cTask from a Task element; reuse by PartID and the loading flag work as in
        /// gBillInfoFromXML. A reused task has its resource list set to null and SetHasRes(true),
        /// so its resources come only from this element's Resu children. Returns null for a null
        /// node or one without attributes.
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
                            neag.SetReTask((List<cReTask>)null);
                            neag.SetHasRes(true);

                        }
                    }
                }
                neag.__ndd235c913ad50da834ff0bb6(vTermID);
                neag.SetIsLoading(true);
                // Both bond values are blanked before the attributes are read, because the writer
                // leaves RBond and TBond out when they are empty. Without this, a reused task
                // would keep bonds that the XML no longer lists.
                neag.ᜬ("");
                neag.ᜠ("");
                cJkBasicObject.cReTask neag1 = null;
                 string  vName;
                foreach (XmlAttribute sAtxtr in eNode.Attributes)
                {
                    // Attribute names are lower-cased before matching, so RBond, rbond and RBOND
                    // are the same key.
                    vName = sAtxtr.Name.ToLower();
                    switch (vName)
                    {
                        case "partid":
                            neag.SetPartID(sAtxtr.Value);
                            break;
                        case "showid":
                            neag.set_sWbs(sAtxtr.Value);
                            break;
                        case "fact":
                            neag.__ne2b4ca2484e9486a5fed8934(sAtxtr.Value);
                            break;
                        case "name":
                            neag.set_sMc(sAtxtr.Value);
                            break;
                        case "unit":
                            neag.set_sMeoUnit(sAtxtr.Value);
                            break;
                        case "expre":
                            neag.set_dSerNumber(sAtxtr.Value);
                            break;
                        case "amount":
                            neag.set_dWorkAmount(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "price":
                            neag.set_dUnitryPrice(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "adecimalt":
                            neag.ᜑ(CTools.GetFieldInt(sAtxtr.Value));
                             break;
                        case "stype":
                            neag.SetStype(CTools.GetFieldInt(sAtxtr.Value));
                            break;                     
                        case "gcaltype":
                            neag.__ne22aa5195d3e052c35b9387e(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case "sumfare":
                            neag.SetTotalFare(CTools.GetDouble(sAtxtr.Value));
                            break;
                        
                        case "drtotalfare":
                            neag.SetFareValue(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "drwkfare":
                            neag.SetOrderFareR(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "scwkfare":
                            neag.SetLabourFee(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "scmafare":
                            neag.SetMachineFee(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "scstfare":
                            neag.SetMaterialFee(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "zcsbfare":
                            neag.SetZCSBFare(CTools.GetDouble(sAtxtr.Value));
                             break;
                        case "drstfare":
                            neag.SetOrderFareC(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "drmafare":
                            neag.SetOrderReMark(CTools.GetDouble(sAtxtr.Value));
                            break;                      
                        case "otherfare":
                            neag.SetQt2Fare(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "writefare":
                            neag.SetQt3Fare(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "consufare1":
                            neag.SetOrderFareJ(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "consufare2":
                            neag.SetExtraFee2(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "qfaretype":
                            neag.SetFareType(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case "tmodulus":
                            neag.SetModulus(CTools.GetDouble(sAtxtr.Value));
                            break;
                       case "wkmodu":
                            neag.SetRmodu(CTools.GetDouble(sAtxtr.Value));
                            break;
                       case "stmodu":
                            neag.SetCmodu(CTools.GetDouble(sAtxtr.Value));
                            break;
                       case "mamodu":
                            neag.SetJmodu(CTools.GetDouble(sAtxtr.Value));
                            break;
                       case "qtmodu":
                            neag.SetDispModu(CTools.GetDouble(sAtxtr.Value));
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
                            neag.SetSysCode(sAtxtr.Value);
                            break;
                        case "supply":
                            neag.SetSupply(true);
                            break;
                        case "xtaxfare":                          
                            neag.SetTaxFare(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "xmanfare":                           
                            neag.SetManFareKS(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "xstfare":                          
                                neag.SetStateFaraKS(CTools.GetDouble(sAtxtr.Value));
                            break;                       
                        case "xmafare":                           
                            neag.SetMaFareKS(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "xfacility":                            
                            neag.SetFacilityFareKS(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "applynum":                           
                            neag.SetApplyNum(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case "applyfare":                             
                                neag.SetApplyFare(CTools.GetDouble(sAtxtr.Value));
                            break;                     
                        case "branchid":                          
                            neag.SetAnalyseItemID(CTools.GetFieldInt(sAtxtr.Value));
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
                            neag.SetFareSCode(sAtxtr.Value);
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
                // A task with no Fact that is not marked supply gets one derived by
                // CTools.GetFactID from its number. Supply tasks keep an empty Fact, which is how
                // the writer marks them.
                if (string.IsNullOrEmpty(neag.GetShowID()) && !neag.GetSupply())
                { neag.__ne2b4ca2484e9486a5fed8934(CTools.GetFactID(neag.GetNumber())); }
                // A task without child nodes is returned here, before SetExpreChanged and the two
                // calls at the end run.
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
                        case "Resu":
                        case "ResuID":
                            // Each Resu builds its resource entry through GetReTask1, which also
                            // adds new named resources to the floor; the entry is attached with
                            // Add3QdResources.
                            neag1 = this.GetReTask1(p,vTermID);
                            if (neag1 != null)
                            {
                                neag.Add3QdResources(neag1, null, false);
                            }
                            break;
                        case "Formula":
                            re = this.GetFormulaFromXML(p);
                            if (re != null)
                            {
                                // Formulas are stored with the task's own GetTermID, whereas
                                // gBillInfoFromXML passes vTermID for dept formulas.
                                neag.ᜊ(re, neag.GetTermID());
                            }
                            break;
                        case "money":
                        case "Result":
                             this.gNodeResultFromXML(p, neag);
                             break;
                    }
                }
                   
                neag.SetExpreChanged(false);             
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
        /// Builds one cReTask from a Resu element together with the cResource it refers to. The
        /// resource is taken from the floor's resource table by ShowID when present, otherwise
        /// created, and then filled from the descriptive attributes. The task entry gets quantity,
        /// modulus and replacement data. Nested Resu elements become sub-entries or resource
        /// pellets depending on Rtype, and a new named resource is added to the floor.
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
                // The floor's resource table is created if it does not exist, so the lookups below
                // always have a dictionary.
                if (NowFloor.GetOriACeResource() == null)
                {
                    NowFloor.SetResources(new Dictionary<string, cResource>());
                }
          
                string vrid;
                cResource neag = new cResource();
                neag = new cResource();
                // ShowID is the resource ID that the writer takes from GetReID. A match reuses the
                // floor's resource, so every attribute below, and the term ID, updates that shared
                // object.
                XmlAttribute sAttr = xResNode.Attributes["ShowID"];
                
                if (sAttr != null)
                {
                    vrid = sAttr.Value;
                    if (NowFloor.GetOriACeResource() != null)
                    if (NowFloor.GetOriACeResource().ContainsKey(vrid))
                    {
                        neag = NowFloor.GetOriACeResource()[vrid];
                    }
                   
                }
                neag.SetTermID(vTermID);
                cJkBasicObject.cReTask neag1 = new cJkBasicObject.cReTask();
               
                int BytAttrib = 0;
                foreach (XmlAttribute sAtxtr in xResNode.Attributes)
                {
                    string v1 = sAtxtr.Name;
                    // Attributes with empty values are ignored entirely, and names here are
                    // matched exactly, unlike the lower-cased matching in GetXmlTask.
                    if (!string.IsNullOrEmpty(sAtxtr.Value))
                    {
                        switch (v1)
                        {
                            case "RtID":
                                neag1.SetReID(sAtxtr.Value);
                                break;
                            // SetIntro first receives the resource's ID as it stood before SetID.
                            // An OldRID later in the element overrides it, since the writer adds
                            // OldRID after ShowID.
                            case "ShowID":
                                neag1.SetRef_ID(sAtxtr.Value);
                                neag1.SetIntro(neag.GetID());
                                neag.SetID(sAtxtr.Value);
                                break;
                            // Amount sets both the quantity and Num1; an OldNum later in the
                            // element then replaces Num1.
                            case "Amount":
                                neag1.SetDQuantity(CTools.GetDouble(sAtxtr.Value));
                                neag1.SetNum1(neag1.GetDQuantity());//数量
                                break;
                            case "OldRID":
                                neag1.SetIntro(sAtxtr.Value);
                                break;
                            case "OldNum":
                                neag1.SetNum1(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "Modulus":
                                neag1.SetModulus(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "bytAttrib":
                                BytAttrib = CTools.GetFieldInt(sAtxtr.Value);
                                break;
                            case "Fact":
                                neag.SetShowID(sAtxtr.Value);
                                break;
                            case "Name":
                                neag.SetName(sAtxtr.Value);
                                break;
                            case "Unit":
                                neag.set_sMeoUnit(sAtxtr.Value);
                                break;
                            case "Ration":
                                neag.SetRationPrice(CTools.GetDouble(sAtxtr.Value));
                                neag.ᜊ(neag.GetCost());
                                break;
                            case "fivecode":
                                neag.SetFiveCode(CTools.GetFieldInt(sAtxtr.Value));
                                break;
                            case "pertax":
                                neag.SetPerTax(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "ntaxkind":
                                neag.SetTaxD(CTools.GetFieldInt(sAtxtr.Value));
                                break;
                            case "ntaxmul":
                                neag.SetPerTax(CTools.GetFileBoolean(sAtxtr.Value));
                                break;
                            case "ntaxprice":
                                neag.SetTaxDPrice(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "SType":
                                neag.SetSType(CTools.GetFieldInt(sAtxtr.Value));
                                break;
                            case "Rtype":
                                neag1.SetRType(CTools.GetFieldInt(sAtxtr.Value));
                                break;
                            case "Price":
                                neag.ᜊ(CTools.GetDouble(sAtxtr.Value));
                                break;
                            case "WJJ":
                                neag.SetIsCalComprehensive((sAtxtr.Value == "1"));
                                break;
                        }
                    }
                }
                // When bytAttrib is absent or 0, an element without OldRID and OldNum gets its
                // intro set to the resource ID and Num1 set to Amount, matching what the writer
                // left out.
                if (BytAttrib == 0)//define res
                {
                    if (string.IsNullOrEmpty(neag1.GetRNumber()))
                    {
                        neag1.SetIntro(neag.GetID());
                    }
                    if (neag1.GetNum1() == 0)
                    {
                        neag1.SetNum1(neag1.GetDQuantity());
                    }
                }
                // The writer leaves Fact out when the standard index equals the ID, so an empty
                // one is filled from the ID here.
                if (string.IsNullOrEmpty(neag.GetStandardindex()))
                {
                    neag.SetShowID(neag.GetID());
                }

                if (xResNode.ChildNodes != null)
                    if (xResNode.ChildNodes.Count > 0)
                    {
                        // An Rtype from 20 to 23 puts nested elements into this entry's sub list
                        // through gREAllDeqDatas. Any other type, including no Rtype, puts them
                        // into the resource's pellets through gREAllDatas.
                        if ((neag1.GetResType()>=20 && neag1.GetResType()<=23))
                        {
                            gREAllDeqDatas(xResNode, neag1, vTermID);

                        }
                        else
                        {
                            gREAllDatas(xResNode, neag, vTermID);                            
                        }
                              
                    }
                // Only a resource with a description is added to the floor, and only when its ID
                // is not yet a key. Later Resu elements for the same resource carry no Name
                // because of nDeptNames on the writer side, so they rely on the first one having
                // registered it.
                if ((!string.IsNullOrEmpty(neag.GetDescrip())))
                {
                    if (!(NowFloor.GetOriACeResource().Keys.Contains(neag.GetID())))
                    {
                        NowFloor.AddTolRes(neag, "");
                    }
                }

                // bytAttrib is applied last, after the checks above have used the parsed value.
                neag1.SetAttrib(BytAttrib);

                return neag1;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Parses each child of a Resu element with GetReTask1 and appends the result to the
        /// resource's pellet list, creating the list through SetReTasks when GetPellets is null.
        /// Entries are appended, so a resource taken from the floor table keeps any pellets it
        /// already holds.
        /// </summary>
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
                        if (aResource.GetPellets() == null)
                        {
                            aResource.SetReTasks(new List<cReTask>());
                        }
                        aResource.GetPellets().Add(reR);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Parses each child of a Resu element into a sub-entry of aReTask, creating the list if
        /// needed. Each child's parent ReID is set to the parent's ᜋ() value, the same value the
        /// writer stores as RtID.
        /// </summary>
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
                        if (aReTask.GetSubReTask() == null)
                        {
                            aReTask.SetSubReTask(new List<cReTask>());
                        }
                        reR.SetParentReID(aReTask.ᜋ());//组成资料对应ID
                        aReTask.GetSubReTask().Add(reR);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Builds a cFormula from a Formula element, matching attribute names exactly. Unknown
        /// names are ignored, and an element whose attributes are all unknown still returns a
        /// formula. Returns null for a node without attributes.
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
                            nFormula.SetFloorID(CTools.GetFieldInt(sAtxtr.Value));
                            break;
                        case ("Name"):
                            nFormula.SetRef_Expre(sAtxtr.Value);
                            break;
                        case ("Express"):
                            nFormula.SetExpress(sAtxtr.Value);
                            break;
                        case ("Mark"):
                            nFormula.SetMark(sAtxtr.Value);
                            break;
                        case ("Digital"):
                            nFormula.SetDigitalLen(CTools.GetFieldInt(sAtxtr.Value) );
                            break;
                        case ("Amount"):
                            nFormula.actualValue = CTools.GetDouble(sAtxtr.Value);
                            break;
                        case ("Modulus"):
                            nFormula.SetModulus(CTools.GetDouble(sAtxtr.Value));
                            break;
                        case ("Color"):
                            nFormula.SetBackColor(CTools.GetFieldInt(sAtxtr.Value) );
                            break;
                        case ("Type"):
                        // Type and valid share one rule: IsPanel becomes true only for the text
                        // "1", so the writer's valid="0" and any other text give false.
                        case ("valid"):
                            nFormula.SetIsPanel((sAtxtr.Value == "1"));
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
        /// Builds one cFareExpre from an Expre element and adds it to the floor's current fare
        /// table; nothing happens when the floor has no fare table. With a term ID, the PartID
        /// attribute is replaced by that ID, so every expression read for a process is attached to
        /// the process part.
        /// </summary>
        private void gFeeExpreFromXML(XmlNode xExpreNode, string vTermID)
        {
            try
            {
                try
                {
                    cJkBasicObject.cFareExpre neag = new cJkBasicObject.cFareExpre();
                    if (this.NowFloor.GetFareTab() == null)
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
                                    neag.SetPartID(vTermID);
                                }
                                else
                                {
                                    neag.SetPartID(sAtxtr1.Value);
                                }
                                break;
                            case "QItemID":
                                neag.SetItemID(sAtxtr1.Value);
                                break;
                            case "Express":
                                neag.ᜅ(sAtxtr1.Value);
                                break;
                            case "Modulus":
                                neag.SetModulus(CTools.GetDouble(sAtxtr1.Value));
                                break;
                            case "TermID":
                                neag.SetTermID(sAtxtr1.Value);
                                break;
                            case "Rule":
                                neag.SetRuleData(sAtxtr1.Value);
                                break;
                            case "Mark":
                                neag.SetPrintText(sAtxtr1.Value);
                                break;
                        }


                    }
                    this.NowFloor.GetFareTab().AddFareExpre(neag);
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
        /// Reads fare values from the children of a money or Result element: V is parsed as a
        /// number and L as the label, and each pair is passed to ᜊ with the budget's GetTermID.
        /// Children without attributes are skipped. A child that lacks V or L still passes a value,
        /// with the cFareValue defaults for the missing part.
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
                                                nR.SetFareValue(CTools.GetDouble(sAtxtr11.Value));
                                                break;
                                            case "L":
                                                nR.SetLable(sAtxtr11.Value);
                                                break;
                                        }
                                    }
                                        aBudget.ᜊ(aBudget.GetTermID(), nR.GetLable(), nR.GetYSValue(), false);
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
        /// Replaces the floor's marks with those in a note element. Each child's element name is
        /// taken as the part ID. Marks whose part does not resolve through NowFloor.ᜉ, or resolves
        /// to a budget with GetIhave true, are dropped. The list is replaced only when the note has
        /// children, so an empty note keeps the old marks.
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
                NowFloor.SetAllMarks(new List<cJkBasicObject.cJkMark>());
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
                            if (!cb.GetIhave())
                            {
                                tmpMark = new cJkBasicObject.cJkMark();
                                // The element name gives the first part ID, and a partid attribute
                                // later overrides it.
                                tmpMark.SetPartID(p.Name);
                                foreach (XmlAttribute sAt in p.Attributes)
                                {
                                    sV = sAt.Name.ToLower();
                                    switch (sV)
                                    {
                                        case "id":
                                            tmpMark.SetID(CTools.GetFieldInt(sAt.Value));
                                            break;
                                        case "result":
                                            tmpMark.SetNode(sAt.Value);
                                            break;                                       
                                        case "partid":
                                            tmpMark.SetPartID(sAt.Value);
                                            break;
                                        case "termid":
                                            tmpMark.SetRemark(sAt.Value);
                                            break;
                                        case "datetype":
                                            tmpMark.SetDateType(CTools.GetFieldInt(sAt.Value));
                                            break;
                                        case "itemtype":
                                            tmpMark.SetItemType(CTools.GetFieldInt(sAt.Value));
                                            break;
                                        case "vseat":
                                            tmpMark.SetSeat(sAt.Value);
                                            break;
                                    }
                                    // The floor's mark counter is raised to the largest ID read
                                    // and never lowered: with a counter of 4 and marks 3, 7 and 5,
                                    // it ends at 7. The check runs after every attribute, so it
                                    // sees the ID once the id attribute has been applied.
                                    if (tmpMark.GetID() > NowFloor.GetMarkID())
                                    {
                                        NowFloor.SetMarkID(tmpMark.GetID());
                                    }
                                }
                                //添加进模型的Mark
                                NowFloor.GetAllMarks().Add(tmpMark);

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
        /// Reads a FareTab element into a new cFareTab with cDBFare. When that succeeds, the tab is
        /// handed to NowFloor.AcceptFareTab twice, first with true and then through the
        /// one-argument overload. A failed read passes nothing to the floor.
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
                    this.NowFloor.AcceptFareTab(neag);
                }
             
            }
            catch (Exception ex)
            {
                throw ex;
            }
           
        }
        private cReadWriteXML mDocXML = null;
        /// <summary>
        /// Shared by every method here. GetFloorXMLResult, GetTaskXMLResult and GetProceXMLResult
        /// call cNewXML on it, ReadScheduleData replaces it, and ReadFloorXML and TestRecordData
        /// load input into it. Results built by one call should be taken, as returned strings or
        /// saved files, before another call rebuilds or replaces it.
        /// </summary>
        public cReadWriteXML m_DocXML
        {
            get { return mDocXML; }
            set { mDocXML = value; }
        }
        /// <summary>
        /// Builds a Process document for one process. A non-ordinary process gets flat Bills, Tasks
        /// and Resouce lists with the values held for the process's part ID as term. An ordinary
        /// process gets the full BillID structure of its own dept, with expressions and marks
        /// limited to that dept's subtree. The floor's current part ID is saved first and restored
        /// in finally. Returns the root's outer XML, or null when the process is null or, for
        /// ordinary ones, the dept is null or both its ᜁ and ᜀ are null.
        /// </summary>
        public string GetProceXMLResult(cJkProces aProc, bool uDeliver)
        {
            var orign = this.NowFloor.GetCurrentPartID();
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
                if (!(aProc.IsOrdinary()))
                {
                    if (this.NowFloor.fDepts != null)
                    {
                        var nxml = m_DocXML.AddXmlNode(xmlNode, "Bills");
                        // Only depts and tasks whose ទ() value is below 90 are listed, depts
                        // ordered by GetXuhao and tasks by GetOrder. Invalid and temporary ones
                        // are skipped, and WriteProcXmlDept and WriteProcTask drop those with no
                        // usable values for this term.
                        var neb = from p in this.NowFloor.fDepts.Values
                                  where ((int)p.ទ() < 90)
                                  orderby p.GetXuhao()
                                  select p;
                        foreach (var nA in neb)
                        {
                            if (nA != null)
                            {
                                if (!(this.NowFloor.IsBDNovalid(nA)))
                                {
                                    if (!nA.GetIsTemporary())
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
                                  orderby p.GetOrder()
                                  select p;

                        foreach (var pw in nbu)
                        {
                            if (pw != null)
                            {
                                if (!(this.NowFloor.IsBDNovalid(pw)))
                                {
                                    if (!pw.GetIsTemporary())
                                    {
                                        this.WriteProcTask(neu, pw, aProc.PartID);
                                    }
                                }
                            }
                        }
                    }
                    // Every floor resource is passed to AddProResourceStang, which writes only
                    // those with a nonzero unit price for this term.
                    if (this.NowFloor.GetOriACeResource() != null)
                    {
                        XmlNode xmlNode1z = m_DocXML.AddXmlNode(xmlNode, "Resouce");
                        foreach (var pd in this.NowFloor.GetOriACeResource().Values)
                        {
                            this.AddProResourceStang(xmlNode1z, pd, aProc.PartID);
                        }
                    }
                }
                else
                {
                    cJkBasicObject.cDept nDept = this.NowFloor.GetObjectDept(aProc.PartID );
                    if (nDept == null)
                    { return null; }
                    if ((nDept.ᜁ == null && nDept.ᜀ == null))
                    {
                        return null;
                    }
                    // The current part ID is switched to the process while its dept is written;
                    // the finally block puts the saved ID back.
                    this.NowFloor.SetCurrentPartID(aProc.PartID);
                    this.WriteDeptNode(xmlNode, nDept);                  
                    // Expressions and marks are filtered to the dept's subtree, so other parts of
                    // the floor stay out of the process document.
                    this.SaveFareExpreToXml(xmlNode, nDept.GetPartID());
                    this.SaveMarkResultToXml(xmlNode, nDept.GetPartID());
                }


                return xmlNode.OuterXml;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                this.NowFloor.SetCurrentPartID(orign);
            }
        }
        /// <summary>
        /// 构造工程造价返回XML返回至客户端
        /// </summary>
        private bool WriteProcXmlDept(XmlNode xParent, cJkBasicObject.cDept aDept,string vTermID)
        {
            
            // Writes one Bill element with the values aDept holds for term vTermID, or nothing
            // when there are none. A dept for which __ne22aa5195d3e052c35b9387e(false) is true is
            // skipped when the term total is 0 and otherwise gets SumFare, Collect and ResultFare.
            // Any other dept is skipped when the chosen term value is 0 and otherwise gets Amount,
            // Price, the apply values and formulas. PartID is the first attribute, which
            // gProcessData needs in order to find the dept before it applies the rest.
            try
            {
                if (aDept == null)
                {
                    return false;
                }
                cJkBasicObject.cBudgetTerm sBterm = aDept.GetFareValues(vTermID, false);
                if (sBterm == null)
                {
                    return false;
                }
                if (aDept.__ne22aa5195d3e052c35b9387e(false))
                {
                    if (sBterm.GetTotalFare() == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    // SetgScheduleCalType chooses which term value must be nonzero: the price when
                    // it returns more than 0, the amount otherwise. A term with amount 5 and price
                    // 0 is therefore written under the amount rule and skipped under the price
                    // rule.
                    if (this.NowFloor.SetgScheduleCalType(aDept) > 0)
                    {
                        if (sBterm.GetPrice() == 0)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (sBterm.GetAmount() == 0)
                        {
                            return false;
                        }
                    }             
                }
                XmlNode xmlFNode = m_DocXML.AddXmlNode(xParent, "Bill");
                m_DocXML.AddAttributes(xmlFNode, "PartID", aDept.GetPartID());
                if (!string.IsNullOrEmpty(aDept.GetDeMark()))
                {
                    m_DocXML.AddAttributes(xmlFNode, "Mark", aDept.GetDeMark());
                }
                if (!(aDept.__ne22aa5195d3e052c35b9387e(false)))
                {
                    m_DocXML.AddAttributes(xmlFNode, "Amount", sBterm.GetAmount());
                    m_DocXML.AddAttributes(xmlFNode, "Price", sBterm.GetPrice());
                    if (sBterm.GetApplyNum() != 0)
                    {
                        m_DocXML.AddAttributes(xmlFNode, "ApplyNum", sBterm.GetApplyNum());
                    }
                    if (sBterm.GetApplyFare() != 0)
                    {
                        m_DocXML.AddAttributes(xmlFNode, "ApplyFare", sBterm.GetApplyFare());
                    }
                    gEngXMLressult(aDept, xmlFNode);
                }
                else
                {
                    // SumFare and Collect come from the dept's current totals, while ResultFare
                    // comes from the term values fetched above.
                    m_DocXML.AddAttributes(xmlFNode, "SumFare", aDept.GetTotalFare());
                    m_DocXML.AddAttributes(xmlFNode, "Collect", aDept.GetColligateFare());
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
       
        /// <summary>
        /// Writes one Task element with term values for vTermID. Tasks are skipped when
        /// NowFloor.AllowCalculateFare rejects them, when they have no values for the term, or when
        /// their price or amount, chosen as for depts, is 0.
        /// </summary>
        private bool WriteProcTask(XmlNode xParent, cJkBasicObject.cTask aTask,string vTermID)
        {
            try
            {
                if (aTask == null)
                {
                    return false;
                }
                if (!this.NowFloor.AllowCalculateFare(aTask))
                {
                    return false;
                }
                cJkBasicObject.cBudgetTerm nterm = aTask.GetFareValues(vTermID, false );
                if (nterm == null)
                {
                    return false;
                }
                if (this.NowFloor.SetgScheduleCalType(aTask) > 0)
                {
                    if (nterm.GetPrice() == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    if (nterm.GetAmount() == 0)
                    {
                        return false;
                    }
                }                
                    
                XmlNode xmlCNode = m_DocXML.AddXmlNode(xParent, "Task");
                m_DocXML.AddAttributes(xmlCNode, "PartID", aTask.GetPartID());
                
                m_DocXML.AddAttributes(xmlCNode, "Amount", nterm.GetAmount());
                m_DocXML.AddAttributes(xmlCNode, "Price", nterm.GetPrice());
                if (nterm.GetApplyNum() != 0)
                {
                    m_DocXML.AddAttributes(xmlCNode, "ApplyNum", nterm.GetApplyNum());
                }
                if (nterm.GetApplyFare() != 0)
                {
                    m_DocXML.AddAttributes(xmlCNode, "ApplyFare", nterm.GetApplyFare());
                }
                gEngXMLressult(aTask, xmlCNode);
                if (!string.IsNullOrEmpty(aTask.GetDeMark()))
                {
                    m_DocXML.AddAttributes(xmlCNode, "Mark", aTask.GetDeMark());
                }

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Writes a Resouce element with the resource's ID and the unit price of the object that
        /// ᜊ(vTermID, false) returns. Nothing is written when that object is null or the price is
        /// 0. gProcessData reads the pair back and needs PartID to come before Price.
        /// </summary>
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
                if (aEr.GetUnitPrice()==0)
                {
                    return;
                }
                XmlNode tmpRNode = m_DocXML.AddXmlNode(xParent, "Resouce");
                m_DocXML.AddAttributes(tmpRNode, "PartID", aResource.GetID());
                m_DocXML.AddAttributes(tmpRNode, "Price", aEr.GetUnitPrice());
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
            // ConnType and MconnString are saved before any work and restored in finally, so
            // whatever the reading steps change, the connection settings are as before when this
            // method returns.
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
                // A new document object replaces m_DocXML, so anything an earlier call left in the
                // shared document is discarded.
                m_DocXML = new cReadWriteXML();
                m_DocXML.ReadXmlRecord(sXmlResult);
              
                XmlNode xmlNode = m_DocXML.GetRootNode();
                cJkProces nBPit = new cJkProces();
                string sName;
                // Header attributes are matched after lower-casing, so the writer's DBType, sDate
                // and tFare arrive here as dbtype, sdate and tfare.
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
                // The process part ID is chosen in one of three ways: the given vTerm; else the ID
                // of an existing process with the same name and type value, found by
                // GetExistProcess; else a new ID. With a process index of 2 and no match, the
                // index becomes 3 and the ID J3.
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
                        NowFloor.SetProceIndex(NowFloor.GetProceIndex()+1);
                        nBPit.PartID="J" + NowFloor.GetProceIndex();
                    }
                }

                // Term data for the part ID is cleared before loading, with uReceive passed
                // through, and the current part ID is set to the process. Unlike in
                // GetProceXMLResult, the current part ID is not restored afterwards.
                NowFloor.ClearTermDatas(nBPit.PartID, uReceive);
                NowFloor.SetCurrentPartID(nBPit.PartID);
                // A type value of 120 or more reads the content like a floor file through
                // gProjectInfoFromXML, with the process ID as term. Lower values only apply values
                // onto existing depts, tasks and resources through gProcessData.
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

        /// <summary>
        /// Returns the first stored process with the same name, compared with == and so
        /// case-sensitive, and the same __n9ba8e90e2376b82eff7294a5 value, or null if there is
        /// none. The floor's process table is created empty if it does not exist, so the loop
        /// always has a dictionary.
        /// </summary>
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
            // Applies process values onto objects already on the floor: Bills children update
            // depts, Tasks children update tasks and Resouce children set resource prices, all for
            // vTermID. Nothing is created here; a part ID with no match is skipped. Sections with
            // other names are ignored.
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
                                        // PartID must come before the other attributes. nBill is
                                        // reset for each child and stays null until partid is met,
                                        // and gFared does nothing for a null dept, so attributes
                                        // before partid are lost. The writer puts PartID first.
                                        foreach (XmlAttribute xMl in chNode.Attributes)

                                        {
                                            mName = xMl.Name.ToLower();
                                            switch (mName)
                                            {
                                                // The found dept receives vTermID through
                                                // __ndd235c913ad50da834ff0bb6 before gFared applies
                                                // any value.
                                                case "partid":
                                                    nBill = NowFloor.GetObjectDept(xMl.Value);
                                                    if (nBill != null)
                                                    {
                                                        nBill.__ndd235c913ad50da834ff0bb6(vTermID);
                                                    }
                                                    break;

                                                default:
                                                    this.gFared(nBill, xMl.Name, xMl.Value);
                                                    break;

                                            }

                                        }
                                        // After the attributes, Formula children are read with the
                                        // same term ID; a child whose part was not found is
                                        // skipped there too.
                                        this.gNodeResultFromXML(chNode, nBill, vTermID);
                                        


                                    }

                                    break;
                                case "Tasks":
                                    foreach (XmlNode chNode in mNode.ChildNodes)
                                    {
                                        nTak = null;
                                        // Tasks follow the same pattern as bills, with gFaretask
                                        // applying the values and the same need for PartID to come
                                        // first.
                                        foreach (XmlAttribute xMl in chNode.Attributes)
                                        {
                                            mName = xMl.Name.ToLower();
                                            switch (mName)
                                            {
                                                case "partid":
                                                    nTak = NowFloor.GetObjectTask(xMl.Value);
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
                                // For resources, the price is applied only if partid has already
                                // matched, and the term ID is set on the resource just before the
                                // price.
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
                                                    nRe = this.NowFloor.GetResouce(xMl.Value);
                                                    break;
                                                case "price":
                                                    if (nRe != null)
                                                    {
                                                        nRe.SetTermID(vTermID);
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
        /// <summary>
        /// Applies one Bills attribute to a dept. Names are lower-cased and unknown ones ignored,
        /// and a null dept returns at once.
        /// </summary>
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
                    aDept.set_dWorkAmount(CTools.GetDouble(vValue));
                    break;
                case "price":
                    aDept.set_dUnitryPrice(CTools.GetDouble(vValue));
                    break;
                case "sumfare":
                    aDept.SetTotalFare(CTools.GetDouble(vValue));
                    break;
                case "collect":
                    aDept.SetColligateFare(CTools.GetDouble(vValue));
                    break;
                case "applynum":
                    aDept.SetApplyNum(CTools.GetDouble(vValue));
                    break;
                case "applyfare":
                    aDept.SetApplyFare(CTools.GetDouble(vValue));
                    break;
                case "mark":
                    aDept.ᜯ(vValue);
                    break;
                // ResultFare is passed to ᜊ with null as the term ID; gProcessData has already
                // passed vTermID to the dept through __ndd235c913ad50da834ff0bb6.
                case "resultfare"://定额返回
                    if (!string.IsNullOrEmpty(vValue))
                    {
                        aDept.ᜊ(null, vValue, false);
                    }
                    break;


            }
        }
        /// <summary>
        /// Applies one Tasks attribute to a task: amount, price, the apply values and mark; other
        /// names are ignored.
        /// </summary>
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
                    aTask.set_dWorkAmount(CTools.GetDouble(vValue));
                    break;
                case "price":
                    aTask.set_dUnitryPrice(CTools.GetDouble(vValue));
                    break;
                case "applynum":
                    aTask.SetApplyNum(CTools.GetDouble(vValue));
                    break;
                case "applyfare":
                    aTask.SetApplyFare(CTools.GetDouble(vValue));
                    break;
                case "mark":
                    aTask.ᜯ(vValue);
                    break;
              
            }
        }

        /// <summary>
        /// This three-argument overload reads only Formula children and passes each to ᜊ with
        /// vTermID. The two-argument overload instead reads fare values with the budget's own term
        /// ID.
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

        /// <summary>
        /// Makes sure a server record has its child tasks, loading them from sWebBillTable when
        /// TaChild is still null, and sets each task's share of the record amount. A record that
        /// already has TaChild returns true without reloading or recomputing shares. Returns false
        /// when there is no project, lock or record, or when the load fails.
        /// </summary>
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
                if (nRecord.TaChild != null)
                {
                    return true  ;
                }

                if (!this.TestRecordData(nRecord, sWebBillTable))
                {
                   return false;
                }
                if( nRecord.TaChild!=null)
                {
                    foreach (cJkBasicObject.cTask pTask in nRecord.TaChild)
                    {
                        if (pTask != null)
                        {
                            if (nRecord.Amount == 0)
                            {
                                pTask.SetShare(pTask.GetAmount());
                            }
                            else
                            {
                                // The share is amount times team factor divided by the record
                                // amount, rounded to 4 places with midpoints away from zero:
                                // amount 30, factor 1 and record amount 40 give 0.75. A result
                                // within 0.0001 of 1 is set to exactly 1. A record amount of 0
                                // makes the share the task amount itself, with no division.
                                pTask.SetShare(Math.Round(pTask.GetAmount() * pTask.GetTeamFactor() / nRecord.Amount, 4, MidpointRounding.AwayFromZero));
                                if (Math.Abs(pTask.GetShare() - 1) <= 0.0001)
                                {
                                    pTask.SetShare(1);
                                }
                            }
                            // The expression is then set from ᜫ(), after the share has been
                            // updated.
                            pTask.set_dSerNumber(pTask.ᜫ());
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
        /// Reads the compressed task XML for the record from sWebBillTable and parses it into the
        /// record. ConnType is switched to "web" for the query and, together with MconnString,
        /// restored in finally. Any exception, including one from a result that is not a byte
        /// array, turns into false.
        /// </summary>
        private bool TestRecordData(cServeRecord nRecord, string sWebBillTable)
        {
            string orign = this.ConnType;
            string s_sConnection = MconnString;
            try
            {
              
                this.ConnType = "web";
                // The table name must be one or more word characters, dots or square brackets; a
                // null name becomes empty and fails the match. Each single quote in the part ID is
                // doubled because the ID is placed inside a quoted SQL literal.
                if (!Regex.IsMatch(sWebBillTable ?? "", @"^[\w\.\[\]]+$"))
                {
                    return false;
                }
                string sPartID = (nRecord.PartID ?? "").Replace("'", "''");
               
                string nSQL = "select taskxml "+
                " from "+sWebBillTable+" where PartID= '" + sPartID + "'";
                object obj = this.GetExecuteObj(nSQL, false);
                if (obj==null)
                {
                    return false;
                }
                // The column value is taken as a byte array, decompressed with ZipClass and
                // decoded as UTF-8 text.
                byte[] byt_0 = (byte[]) obj;                
                byte[] bytCompress_1 = ZipClass.Decompress(byt_0);
                string Dstr = Encoding.UTF8.GetString(bytCompress_1);
                if (string.IsNullOrEmpty(Dstr))
                {
                    return false;
                }
                // As in ReadFloorXML, text beginning with "err" is an error marker, not XML.
                if (Dstr.StartsWith("err"))
                {
                    return false;
                }
                if (this.m_DocXML == null)
                {
                    this.m_DocXML = new cReadWriteXML();
                }
                // The parsed record replaces the content of the shared document, which
                // TestReadChildFromXml reads next.
                this.m_DocXML.ReadXmlRecord(Dstr);
                return this.TestReadChildFromXml(nRecord);
            }
            catch
            {
                return false;
            }
            finally
            {
                this.ConnType = orign;
                MconnString = s_sConnection;
            }
        }
        /// <summary>
        /// Turns each child of the shared document's root into a task for the record. New TaChild
        /// and ReChild lists are set before parsing, and ReChild stays empty here. Returns false
        /// when there is no record, document, root or child node.
        /// </summary>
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
                nRecord.TaChild = new List<cTask>();
                nRecord.ReChild = new List<vResource>();
                // Falls back to the project's active floor, because GetXmlTask looks tasks up in
                // NowFloor.
                if (this.NowFloor == null)
                {
                    this.NowFloor = this.NowProject.GetActiveFloor();
                }
                cJkBasicObject.cTask nTak = null;
                foreach (XmlNode xmlNode0 in xmlNode.ChildNodes)
                {
                    // With an empty term ID, GetXmlTask reuses tasks already in NowFloor.fTasks by
                    // part ID, so TaChild can hold the floor's own task objects, whose resource
                    // lists are rebuilt from the record. Every child with attributes is parsed as
                    // a task, whatever its element name.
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
