/*
 * Reads an XML file and builds an estimate tree in the floor object supplied through ReadFloor.
 * ReadYDB opens the file and writes project info, then hands each top section to Calc_Floor.
 * Calc_Floor makes group nodes and sends every other child to Calc_DXGC, which adds a bill item
 * and its fees. Calc_Task adds the item's tasks, and Calc_Resource adds each task's resources,
 * merging them into the floor's resource table. Floor2Dept then rolls the budgets up from the
 * leaves to the root node "Ba". ReadFloor and NowProject must be set before ReadYDB is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using cJKTools;
using cJkBasicObject;
using System.Data;
using evroLio;
using System.Collections;

namespace evroLio
{
    /// <summary>
    /// Holds one file path and one target floor between calls, so one instance handles one import
    /// at a time.
    /// </summary>
    public class convertXML_RHN14
    {
        /// <summary>
        /// Set only through NowProject; nothing in this class reads it.
        /// </summary>
        private CostProject costProject_0 = (CostProject)null;
        /// <summary>
        /// Backing field of ReadFloor; Insert_OtherFare and convert_res_cols use it directly, so
        /// they work on the same floor.
        /// </summary>
        private cValidFloor cValidFloor_0 = (cValidFloor)null;
        /// <summary>
        /// Path of the XML file to import; ReadYDB returns false while it is empty or the file does
        /// not exist.
        /// </summary>
        private string string_0 = "";
        /// <summary>
        /// Defaults to 3; Calc_DXGC reads the JSGZ and GCNR attributes for every value except 1.
        /// </summary>
        private int int_0 = 3;
        /// <summary>
        /// Root node with code "Ba", set by ReadYDB; the whole import tree hangs under it.
        /// </summary>
        private cDept cDept_0 = (cDept)null;
        private cReadWriteXML cReadWriteXML_0 = new cReadWriteXML();

        public string sXmlFile
        {
            get => this.string_0;
            set => this.string_0 = value;
        }

        public CostProject NowProject
        {
            get => this.costProject_0;
            set => this.costProject_0 = value;
        }

        public int OpenType
        {
            get => this.int_0;
            set => this.int_0 = value;
        }

        public cValidFloor ReadFloor
        {
            get => this.cValidFloor_0;
            set => this.cValidFloor_0 = value;
        }

        /// <summary>
        /// Returns false for an empty path, a missing file or a tree with no top-level children,
        /// and otherwise returns true. Exceptions pass on to the caller. A false result from
        /// Calc_Floor does not stop the loop, because its return value is not checked.
        /// </summary>
        public bool ReadYDB(bool bTrue)
        {
            try
            {
                if (string.IsNullOrEmpty(this.string_0))
                    return false;
                if (!File.Exists(this.string_0))
                    return false;
                // Makes sure the floor has a node dictionary before any node lookup or insert
                // runs.
                if (ReadFloor.fDepts == null)
                    ReadFloor.fDepts = new Dictionary<string, cDept>();
                // A floor with no name takes the file name without its extension, so "C:\a\b.xml"
                // gives "b".
                if (string.IsNullOrEmpty(this.ReadFloor.get_sMc()))
                    ReadFloor.set_sMc(Path.GetFileNameWithoutExtension(this.string_0));
                // The root node must exist before anything is added under it, so it is created
                // from the floor name when the lookup finds nothing.
                this.cDept_0 = this.ReadFloor.GetDeptByCode("Ba");
                if (this.cDept_0 == null)
                {
                    ReadFloor.AutoAddRootNode(this.ReadFloor.get_sMc(), null);
                    this.cDept_0 = this.ReadFloor.GetDeptByCode("Ba");
                }
                // Opens the file and expects the root element named GCZJWJ; the helper class
                // handles any other root.
                XmlElement xmlElement = this.cReadWriteXML_0.cOpenXML(this.string_0, "GCZJWJ");
                string attriValue1 = cReadWriteXML.GetAttriValue((XmlNode)xmlElement, "WJMC");
                // A WJMC attribute renames both the project info entry and the root node. An empty
                // attribute leaves the floor name from above.
                if (!string.IsNullOrEmpty(attriValue1))
                {
                    this.ReadFloor.WritePjInfoValue("GCMC", attriValue1, false);
                    this.cDept_0.set_sMc(attriValue1);
                }
                // Stores the full path, not just the file name, as project info.
                this.ReadFloor.WritePjInfoValue("WJMC", this.string_0, false);
                this.ReadFloor.WritePjInfoValue("JJFS", "工程量清单计价", false);
                string attriValue2;
                // Only children named GCXMBJ (in any case) are read; every other top-level node is
                // ignored.
                foreach (XmlNode xmlNode1 in xmlElement.ChildNodes)
                {
                    if (string.Compare(xmlNode1.Name, "GCXMBJ", true) == 0)
                    {
                        // A non-empty GCZZJ sets the floor total as a number and also stores the
                        // raw text as project info.
                        attriValue2 = cReadWriteXML.GetAttriValue(xmlNode1, "GCZZJ");
                        if (!string.IsNullOrEmpty(attriValue2))
                        {
                            this.ReadFloor.set_zJ(CTools.GetDouble(attriValue2));
                            this.ReadFloor.WritePjInfoValue("gczj", attriValue2, true);
                        }
                        this.Calc_Floor(xmlNode1, this.cDept_0);
                    }
                }
                return this.Floor2Dept(this.cDept_0);
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Sums the children into each group's budget, recursing into groups first so each group's
        /// total is ready before its parent adds it. A child of type below 50 is a group and adds
        /// its stored budget. Any other child is an item and adds its unit price times quantity,
        /// rounded to 2 places away from zero: price 0.125 and quantity 1 add 0.13. The item's own
        /// HJ budget is not used in the sum.
        /// </summary>
        private bool Floor2Dept(cDept cDept_1)
        {
            // Returns false, leaving the budget as it was, for a null node or a node with no
            // children. The top call passes this result back to ReadYDB.
            if (cDept_1 == null)
                return false;
            if (cDept_1.ChdItems == null)
                return false;
            if (cDept_1.ChdItems.Count == 0)
                return false;
            double num = 0.0;
            foreach (cDept chdItem in cDept_1.ChdItems)
            {
                if (chdItem.get_iItemType() < 50)
                {
                    if (chdItem.ChdItems != null)
                        this.Floor2Dept(chdItem);
                    num += chdItem.get_dBudget();
                }
                else
                    num += Math.Round(chdItem.get_dUnitryPrice() * chdItem.get_dWorkAmount(), 2, MidpointRounding.AwayFromZero);
            }
            cDept_1.set_dBudget(num);
            return true;
        }

        /// <summary>
        /// Walks one section node. Children named DXGCBJ become group nodes of type 1 and are
        /// walked again when they have children. Every other child is read as a bill item under the
        /// current node. The first false from a nested call stops the walk and returns false. Any
        /// exception also gives false.
        /// </summary>
        private bool Calc_Floor(XmlNode xmlNode_0, cDept cDept_1)
        {
            try
            {
                int num = 0;
                string str1 = "";
                string pWbs = "";
                cDept cDept1 = null;
                cDept cDept2_1 = null;
                List<cDept> cDeptList = new List<cDept>();
                foreach (XmlNode childNode in xmlNode_0.ChildNodes)
                {
                    if (string.Compare(childNode.Name, "DXGCBJ", true) == 0)
                    {
                        cDept2_1 = (cDept)null;
                        // The BH attribute becomes the group's code; AddItemDept returns the code
                        // of the node it actually stored, and that code is used for the lookup.
                        pWbs = cReadWriteXML.GetAttriValue(childNode, "BH");
                        cDept2_1 = new cDept();
                        cDept2_1.set_sWbs(pWbs);
                        cDept2_1.set_sMc(cReadWriteXML.GetAttriValue(childNode, "DXGCMC"));
                        cDept2_1.set_iItemType(1);
                        string str2 = cDept2_1.get_sWbs().Substring(0, num);
                        str1 = this.ReadFloor.AddItemDept(cDept2_1, cDept_1.get_sCode(), DataType.DeptChild, -1);
                        cDept1 = this.ReadFloor.GetDeptByCode(str1);
                        // The recursion uses the stored node, not the local object, so nested
                        // items hang under the node that is actually in the floor.
                        if (cDept1 != null && childNode.ChildNodes.Count > 0 && !this.Calc_Floor(childNode, cDept1))
                            return false;
                    }
                    else if (!this.Calc_DXGC(childNode, cDept_1, false))
                        return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Puts one fee value on a bill item. The fee code is first mapped to a fare code: three
        /// codes are renamed and all others pass through unchanged. The method does nothing without
        /// a fare table, with an empty code or when the fare table has no such code. When string_2
        /// is non-empty it also creates a fare record. With bool_0 set, it writes the same value on
        /// every ancestor, following parent codes until a lookup fails.
        /// </summary>
        private void Insert_OtherFare(
            cDept cDept_1,
            string string_1,
            double double_0,
            string string_2,
            string string_3,
            string string_4,
            bool bool_0)
        {
            if (this.ReadFloor.GetFareTable() == null)
                return;
            if (string.IsNullOrEmpty(string_1))
                return;
            string sFareCode = "";
            // QYGLF is not renamed here, while convert_auto_fmt_value turns it into AGL, so
            // item-level and task-level fees look it up under different codes.
            switch (string_1)
            {
                case "SPTQYGLF":
                    sFareCode = "AGL1";
                    break;
                case "LQSPTQYGLF":
                    sFareCode = "AGL2";
                    break;
                case "LR":
                    sFareCode = "ALR";
                    break;
                default:
                    sFareCode = string_1;
                    break;
            }
            int iNsFlag = this.ReadFloor.GetiNsFlag(35);
            cFareItem fare1 = this.ReadFloor.GetFareTable().GetFareByCode(sFareCode);
            if (fare1 == null)
                return;
            cDept_1.SetFares(fare1.get_sCode(), "", double_0, true);
            if (!string.IsNullOrEmpty(string_2))
                this.ReadFloor.CreateFareRecord(this.ReadFloor.GetFareTable(), fare1, cDept_1.get_sCode(), string_2, CTools.GetDouble(string_3), string_4);
            if (!bool_0)
                return;
            double num1 = 0.0;
            // Climbs through sParentCode lookups on the same floor as ReadFloor; the loop ends at
            // the first node whose parent code is not found.
            for (cDept floor = this.cValidFloor_0.GetDeptByCode(cDept_1.get_sParentCode()); floor != null; floor = this.cValidFloor_0.GetDeptByCode(floor.get_sParentCode()))
            {
                // On the root "Ba", the QTXMFHJ fee is first set with the floor's flag from
                // GetiNsFlag(35), and then its value is set like on every other ancestor.
                if (floor.get_sCode() == "Ba" && string_1 == "QTXMFHJ")
                    floor.SetFares(fare1.get_sCode(), "", iNsFlag);
                num1 = double_0;
                floor.SetFares(fare1.get_sCode(), "", num1, false);
            }
        }

        /// <summary>
        /// Builds one bill item from a node and its tasks under cDept_1. Returns true when done. On
        /// an exception it shows a message box naming the parent node and returns false, which
        /// makes Calc_Floor stop.
        /// </summary>
        private bool Calc_DXGC(XmlNode xmlNode_0, cDept cDept_1, bool bool_0)
        {
            try
            {
                cDept cDept1 = (cDept)null;
                cDept cDept2 = (cDept)null;
                int num = 0;
                string str1 = "";
                string str2 = "";
                string str3 = "";
                double double_0 = 0.0;
                int int32 = 0;
                // Fee attributes read from the item node in this order; each non-zero one becomes
                // a fee through Insert_OtherFare.
                string[] strArray = new string[8]
                {
          "RGF",
          "CLF",
          "JXF",
          "QTF",
          "QYGLF",
          "SPTQYGLF",
          "LQSPTQYGLF",
          "LR"
                };
                cDept2 = new cDept();
                str2 = cReadWriteXML.GetAttriValue(xmlNode_0, "XMBM");
                cDept2.set_sWbs(str2);
                // The first 9 characters of a code of 9 or more characters are kept as sGb:
                // "010101001001" gives "010101001". Shorter codes leave sGb unset.
                if (cDept2.get_sWbs().Length >= 9)
                    cDept2.set_sGb(cDept2.get_sWbs().Substring(0, 9));
                str1 = cReadWriteXML.GetAttriValue(xmlNode_0, "XMTZ");
                // A non-empty XMTZ is added to the name on a new line, with its LF line ends
                // turned into CRLF so a text box shows the breaks.
                if (!string.IsNullOrEmpty(str1))
                {
                    string str4 = str1.Replace("\n", "\r\n");
                    cDept2.set_sMc(cReadWriteXML.GetAttriValue(xmlNode_0, "XMMC") + "\r\n" + str4);
                }
                else
                    cDept2.set_sMc(cReadWriteXML.GetAttriValue(xmlNode_0, "XMMC"));
                cDept2.set_sMeoUnit(cReadWriteXML.GetAttriValue(xmlNode_0, "JLDW"));
                cDept2.set_sDesc(cReadWriteXML.GetAttriValue(xmlNode_0, "BZ"));
                if (this.OpenType != 1)
                {
                    cDept2.set_dLuseFactor(cReadWriteXML.GetAttriValue(xmlNode_0, "JSGZ"));
                    str1 = cReadWriteXML.GetAttriValue(xmlNode_0, "GCNR");
                    cDept2.set_sDesignNote(str1.Replace("\n", "\r\n"));
                }
                str1 = cReadWriteXML.GetAttriValue(xmlNode_0, "ZYQDBZ");
                // ZYQDBZ is compared with "true" ignoring case, so "True" also sets the flag.
                if (string.Compare(str1, "true", true) == 0)
                    cDept2.set_bPrcLibXmb(true);
                str1 = cReadWriteXML.GetAttriValue(xmlNode_0, "XMLX");
                int32 = CTools.GetFieldInt((object)str1);
                // Item types start at 50 so Floor2Dept treats them as leaves: an XMLX of 20
                // becomes 50, while 60 stays 60.
                if (int32 < 50)
                    cDept2.set_iItemType(50);
                else
                    cDept2.set_iItemType(int32);
                // As with groups, the node stored under the parent is fetched by its returned
                // code, and the values that follow are set on that stored node.
                str3 = this.ReadFloor.AddItemDept(cDept2, cDept_1.get_sCode(), DataType.DeptChild, -1);
                cDept1 = this.ReadFloor.GetDeptByCode(str3);
                if (cDept1 != null)
                {
                    cDept2.set_sWbs(str2);
                    // The unit price is rounded to 3 places away from zero; the quantity is kept
                    // exactly and is also written as text for sDisplay-style fields.
                    cDept1.set_dUnitryPrice(Math.Round(CTools.GetDouble(cReadWriteXML.GetAttriValue(xmlNode_0, "ZHDJ")), 3, MidpointRounding.AwayFromZero));
                    cDept1.set_dWorkAmount(CTools.GetDouble(cReadWriteXML.GetAttriValue(xmlNode_0, "GCL")));
                    cDept1.set_dSerNumber(cDept1.get_dWorkAmount().ToString());
                    cDept1.set_iJdsw(CTools.GetFactDigital(cDept1.get_dWorkAmount().ToString()));
                    cDept1.set_dBudget(CTools.GetDouble(cReadWriteXML.GetAttriValue(xmlNode_0, "HJ")));
                    for (int index = 0; index < strArray.Length; ++index)
                    {
                        // Math.Round with only a place count rounds half to even, so fee values
                        // here round differently from the unit price just above.
                        double_0 = Math.Round(CTools.GetDouble(cReadWriteXML.GetAttriValue(xmlNode_0, ((IEnumerable<string>)strArray).ElementAt<string>(index))), 3);
                        if (double_0 != 0.0)
                            this.Insert_OtherFare(cDept1, ((IEnumerable<string>)strArray).ElementAt<string>(index), double_0, "", "", "", true);
                    }
                    // The item's HJ budget is also written as a ZHDJ fee, and it too is passed up
                    // through all ancestors.
                    this.Insert_OtherFare(cDept1, "ZHDJ", cDept1.get_dBudget(), "", "", "", true);
                    this.Calc_Task(xmlNode_0, cDept1);
                    // An item with a price but no resources under it gets its whole unit price as
                    // its other fee (QTF), so the price is not lost from that column.
                    if (cDept1.get_dUnitryPrice() != 0.0)
                    {
                        if (cDept1.ChdResults == null)
                            num = 0;
                        else
                            num = cDept1.ChdResults.Count;
                        if (num == 0)
                            cDept1.set_dLabor(cDept1.get_dUnitryPrice());
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("读入清单项目错误！\n" + cDept_1.get_sDisplay() + "\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
        }

        /// <summary>
        /// Adds each child node of the bill item as a task under it, numbered 1, 2, 3 in file order
        /// through iXh. Fees and rates are read only when the floor has a fare table. After each
        /// task its resources are added and, where there is a quantity, its labour part is added to
        /// the item's engineering value. Exceptions pass up to Calc_DXGC, which reports them.
        /// </summary>
        private void Calc_Task(XmlNode xmlNode_0, cDept cDept_1)
        {
            try
            {
                cTask cTask_1 = (cTask)null;
                cTask task = (cTask)null;
                string str1 = "";
                double num1 = 0.0;
                double num2 = 0.0;
                int num3 = 0;
                string[] strArray = new string[8]
                {
          "RGF",
          "CLF",
          "JXF",
          "QTF",
          "QYGLF",
          "SPTQYGLF",
          "LQSPTQYGLF",
          "LR"
                };
                foreach (XmlNode childNode in xmlNode_0.ChildNodes)
                {
                    string str2;
                    int index;
                    cTask_1 = new cTask();
                    cTask_1.set_sWbs(cReadWriteXML.GetAttriValue(childNode, "XHLBZBH"));
                    cTask_1.set_sMc(cReadWriteXML.GetAttriValue(childNode, "XMMC"));
                    cTask_1.set_sMeoUnit(cReadWriteXML.GetAttriValue(childNode, "DW"));
                    cTask_1.set_dWorkAmount(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, "SL")));
                    cTask_1.set_iJdsw(CTools.GetFactDigital(cTask_1.get_dWorkAmount().ToString()));
                    // Uses the task's quota price times its quantity as the text value in
                    // sSerNumber.
                    num2 = cTask_1.get_dWorkAmount() * cTask_1.get_dQuotaPrice();
                    cTask_1.set_dSerNumber(num2.ToString());
                    cTask_1.set_dUnitryPrice(Math.Round(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, "ZHDJ")), 3, MidpointRounding.AwayFromZero));
                    cTask_1.set_dBudget(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, "HJ")));
                    ++num3;
                    cTask_1.set_iXh(num3);
                    // Like items, the stored task is looked up by the code AddItemTask returns;
                    // some values that follow go to that stored task and some to the local object.
                    str1 = this.ReadFloor.AddItemTask(cTask_1, cDept_1.get_sCode(), DataType.TaskChild, -1);
                    task = this.ReadFloor.GetTaskByCode(str1);
                    if (task != null)
                    {
                        if (this.ReadFloor.GetFareTable() != null)
                        {
                            for (index = 0; index < strArray.Length; ++index)
                            {
                                // Task fees are rounded to 2 places away from zero, and zero
                                // values are skipped.
                                num1 = Math.Round(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, ((IEnumerable<string>)strArray).ElementAt<string>(index))), 2, MidpointRounding.AwayFromZero);
                                if (num1 != 0.0)
                                {
                                    str2 = ((IEnumerable<string>)strArray).ElementAt<string>(index);
                                    // The first four fee codes also fill the task's labour,
                                    // material, machine and other fields before the fee itself is
                                    // set.
                                    switch (str2)
                                    {
                                        case "RGF":
                                            task.set_dLaborRate(num1);
                                            break;
                                        case "CLF":
                                            task.set_dMaterialRate(num1);
                                            break;
                                        case "JXF":
                                            task.set_dMachineRate(num1);
                                            break;
                                        case "QTF":
                                            task.set_dLabor(num1);
                                            break;
                                    }
                                    // Fee codes are mapped to fare codes by
                                    // convert_auto_fmt_value; a code the fare table lacks sets
                                    // only the field above, not a fee.
                                    cFareItem fare = this.ReadFloor.GetFareTable().GetFareByCode(this.convert_auto_fmt_value(((IEnumerable<string>)strArray).ElementAt<string>(index)));
                                    if (fare != null)
                                        task.SetFares(fare.get_sCode(), "", num1, true);
                                }
                            }
                            cTask_1.set_dPayment(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, "QFRGF")));
                            cTask_1.set_dMachinePayment(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, "QFJXF")));
                            cTask_1.set_dProfit(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, "QFJJ")));
                            // The other rate is the total price minus payment minus material rate,
                            // read after the three values above are set.
                            cTask_1.set_dOtherRate(cTask_1.get_dTotalPrice() - cTask_1.get_dPayment() - cTask_1.get_dMaterialRate());
                            task.SetFares("ZHDJ", "", task.get_dUnitryPrice(), true);
                        }
                        this.Calc_Resource(childNode, task);
                        if (cTask_1.get_dUnitryPrice() != 0.0)
                        {
                            int num4;
                            if (cTask_1.get_sSerCodes() == null)
                                num4 = 0;
                            else
                                num4 = cTask_1.get_sSerCodes().Count;
                            if (num4 == 0)
                                cTask_1.set_dLabor(cTask_1.get_dUnitryPrice());
                        }
                        // Adds the labour rate plus the main material price, scaled by task
                        // quantity over item quantity. Rate 10, price 5, task quantity 2 and item
                        // quantity 4 add 7.5. A zero item quantity skips this, which avoids
                        // dividing by zero.
                        if (cTask_1.get_dLaborRate() + cTask_1.get_dZgjPrice() > 0.0 && cDept_1.get_dWorkAmount() > 0.0)
                            cDept_1.set_dEngiValue(cDept_1.get_dEngiValue() + (cTask_1.get_dLaborRate() + cTask_1.get_dZgjPrice()) * cTask_1.get_dWorkAmount() / cDept_1.get_dWorkAmount());
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads each child node of a task as one resource and links it to the task. Each resource
        /// is first matched against the floor's resource table. A running index on the task numbers
        /// the links 1, 2, 3. Exceptions pass on to Calc_Task.
        /// </summary>
        private void Calc_Resource(XmlNode xmlNode_0, cTask cTask_0)
        {
            try
            {
                cReTask tolTaskList = (cReTask)null;
                cResource resource1 = (cResource)null;
                string attriValue = "";
                foreach (XmlNode childNode in xmlNode_0.ChildNodes)
                {
                    resource1 = new cResource();
                    resource1.set_sWbs(cReadWriteXML.GetAttriValue(childNode, "BH"));
                    // sGb keeps the original BH code, because convert_res_cols may change sWbs
                    // while it looks for a free code.
                    resource1.set_sGb(resource1.get_sWbs());
                    resource1.set_sMc(cReadWriteXML.GetAttriValue(childNode, "MC"));
                    resource1.set_sMeoUnit(cReadWriteXML.GetAttriValue(childNode, "DW"));
                    resource1.set_bMainRes(cReadWriteXML.GetAttriValue(childNode, "ZGJBZ") == "true");
                    resource1.set_dLaborRate(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, "DTDJ")));
                    resource1.set_dUnitryPrice(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, "QFDJ")));
                    attriValue = cReadWriteXML.GetAttriValue(childNode, "GLJLB");
                    this.get_resource_catrgory_by_name(resource1, attriValue);
                    // The return value is not used; the call matters because it can rename
                    // resource1's code before that code is copied into the link below.
                    this.convert_res_cols(resource1);
                    tolTaskList = new cReTask();
                    cTask_0.set_iResIndex(cTask_0.get_iResIndex() + 1);
                    tolTaskList.set_sXH(cTask_0.get_iResIndex().ToString());
                    tolTaskList.set_sResCode(resource1.get_sWbs());
                    tolTaskList.set_sReplaceCode(cReadWriteXML.GetAttriValue(childNode, "THQBH"));
                    tolTaskList.set_dQuantity(CTools.GetDouble(cReadWriteXML.GetAttriValue(childNode, "HL")));
                    tolTaskList.set_sTolResCode(tolTaskList.get_sResCode());
                    tolTaskList.set_tolResItem(resource1);
                    // Resources of type 3, and those flagged as supplied, add quantity times price
                    // to the task's main material price, rounded to 2 places away from zero.
                    // Quantity 0.5 at price 0.25 adds 0.13.
                    if (resource1.get_iItemType() == 3)
                        cTask_0.set_dZgjPrice(cTask_0.get_dZgjPrice() + Math.Round(tolTaskList.get_dQuantity() * resource1.get_dUnitryPrice(), 2, MidpointRounding.AwayFromZero));
                    if (resource1.get_bTacSupply())
                        cTask_0.set_dZgjPrice(cTask_0.get_dZgjPrice() + Math.Round(tolTaskList.get_dQuantity() * resource1.get_dUnitryPrice(), 2, MidpointRounding.AwayFromZero));
                    cTask_0.Add3QdResources(tolTaskList, (cReTask)null, false);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Finds or adds a resource in the floor's resource table by code. If an entry with the
        /// same code is the same resource, that entry is returned and the code is kept. If it
        /// differs, the code is retried as sGb plus ".1", ".2" and so on. For "C001", a different
        /// "C001" leads to "C001.1". The first unused code is added to the table with this
        /// resource.
        /// </summary>
        private cResource convert_res_cols(cResource cResource_0)
        {
            if (cResource_0 == null)
                return (cResource)null;
            string envCode = cResource_0.get_sWbs();
            int num = 0;
            cResource cResource1 = this.cValidFloor_0.FindResCatrgoryByWbs(envCode, 0);
            while (cResource1 != null)
            {
                if (cResource1.IsSameRes(cResource_0, 3, "", false))
                    return cResource1;
                ++num;
                envCode = cResource_0.get_sGb() + "." + num.ToString();
                cResource_0.set_sWbs(envCode);
                cResource1 = this.cValidFloor_0.FindResCatrgoryByWbs(envCode, 0);
            }
            this.cValidFloor_0.AddTolRes(cResource_0, "");
            return cResource_0;
        }

        /// <summary>
        /// Sets the resource type from its category name. Names not listed here and a null name
        /// give type 1. Only one name also marks the resource as supplied, which Calc_Resource adds
        /// to the main material price.
        /// </summary>
        private void get_resource_catrgory_by_name(cResource cResource_0, string string_1)
        {
            string str = string_1;
            if (str != null)
            {
                switch (str)
                {
                    case "人工":
                        cResource_0.set_iItemType(0);
                        return;
                    case "机械台班":
                        cResource_0.set_iItemType(2);
                        return;
                    case "机械费":
                        cResource_0.set_iItemType(2);
                        return;
                    case "机械":
                        cResource_0.set_iItemType(2);
                        return;
                    case "垂直机械":
                        cResource_0.set_iItemType(2);
                        return;
                    case "设备":
                        cResource_0.set_iItemType(3);
                        return;
                    case "商品砼":
                        cResource_0.set_iItemType(7);
                        return;
                    case "配合比":
                        cResource_0.set_iItemType(8);
                        return;
                    case "变量":
                        cResource_0.set_iItemType(10);
                        return;
                    case "主材":
                        cResource_0.set_iItemType(1);
                        cResource_0.set_bTacSupply(true);
                        return;
                    case "材料系数":
                        cResource_0.set_iItemType(1);
                        return;
                }
            }
            cResource_0.set_iItemType(1);
        }

        /// <summary>
        /// Maps a fee code to the fare code used at task level; null and codes not listed are
        /// returned unchanged.
        /// </summary>
        private string convert_auto_fmt_value(string string_1)
        {
            string str = string_1;
            if (str == null)
                return string_1;
            string string_1_4;
            switch (str)
            {
                case "LR":
                    string_1_4 = "ALR";
                    break;
                case "QYGLF":
                    string_1_4 = "AGL";
                    break;
                case "LQSPTQYGLF":
                    string_1_4 = "AGL2";
                    break;
                case "SPTQYGLF":
                    string_1_4 = "AGL1";
                    break;
                default:
                    string_1_4 = string_1;
                    break;
            }
            return string_1_4;
        }
    }
}
