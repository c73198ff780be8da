/*
 * Loads, converts and saves report templates in three stores: a local MDB file
 * (NowProject.IndFile), a web database selected through base.ConnType "web", and a separate SQL
 * Server reached through this class's own SqlConnection. g_MouldType chooses which local table the
 * base class works on. Most methods save base.ConnType and base.MconnString, switch them for their
 * query, and restore them in finally, so the base's connection settings are shared state that must
 * not be left changed. Loaded templates are registered in NowProject. The save methods write only
 * templates whose ChangeState is nonzero, then reset it to 0. mTempletDataSet and mTempletAdapter
 * are kept between calls to SaveNativePrintTemplets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using cJKTools;
using cJkBasicObject;
using cJKBasicPart;
using cJKBasicDB;
using cJKBasicKey;
namespace evroLio
{
    /// <summary>
    /// 内容报表对象数据处理
    /// </summary>
    public class cMouldData : cEngineDB
    {
        /// <summary>
        /// Opens the shared remote SQL Server connection lazily and reuses it on later calls. It
        /// only assigns a connection string when none is set, and only opens the connection when it
        /// is not already open. Returns true or rethrows. The server's address is the setting
        /// 模板服务器/Address of CostSetup.XML.
        /// </summary>
        private bool OpenTempConnection()
        {
            bool result;
            try
            {
                if (this.TemSqlConn == null)
                {
                    this.TemSqlConn = new SqlConnection();
                }
                // The string is built only while it is empty, so this instance does not pick up a
                // later change to the 模板服务器 address setting.
                if (this.TemSqlConn.ConnectionString.Length == 0)
                {
                    this.TemSqlConn.ConnectionString = "server=" + base.NowProject.mSetup.GetAppointText(null, "模板服务器", "Address") + ";database=ExampleDb;uid=sa;pwd=<password>";
                }
                // Open is skipped when the connection is already open, so repeated calls from
                // SaveTempPrintTemplets reuse one connection.
                if (this.TemSqlConn.State != ConnectionState.Open)
                {
                    this.TemSqlConn.Open();
                }
                result = true;
            }
            catch (Exception ex)
            {
                // Errors go back to the caller; SaveTempPrintTemplets catches them and shows them
                // in its message box.
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// Created on first use by OpenTempConnection and kept open between calls once opened.
        /// </summary>
        private SqlConnection TemSqlConn = null;
        /// <summary>
        /// Replaced on each SaveTempPrintTemplets call and bound to that call's transaction;
        /// AddTempletParameters fills its parameter list.
        /// </summary>
        public SqlCommand TemSqlcmd = null;
        public string mConnstring = "";
        public cMouldData()
        {
        }
        /// <summary>
        /// 当前模板目录
        /// </summary>
        public eMouldType g_MouldType
        {
            get
            {
                return this.mMouldType;
            }
            set
            {
                this.mMouldType = value;
                // Every value other than Analyse, including Print, selects the mPrintTemplate
                // table, and Analyse selects Analytemplate. Both branches set ConnType to MDB, so
                // assigning this property overwrites the connection type the base currently holds.
                if (this.mMouldType != eMouldType.Analyse)
                {
                    base.gTableName = "mPrintTemplate";
                    base.ConnType = "MDB";
                }
                else
                {
                    base.gTableName = "Analytemplate";
                    base.ConnType = "MDB";
                }
            }
        }
        /// <summary>
        /// The initializer bypasses the setter, so this class does not set base.gTableName until
        /// g_MouldType is assigned at least once.
        /// </summary>
        private eMouldType mMouldType = eMouldType.Print;

        /// <summary>
        /// 读取外部模板文件
        /// </summary>
        /// <returns></returns>
        public cJKBasicPart.cMouldBasic LoadXmlPrintFile()
        {
            cJKBasicPart.cMouldBasic result;
            try
            {
                // Only a single .mould file can be picked.
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Title = "导入报表模板";
                openFileDialog.Filter = "CSPK报表模板文件(*.mould)|*.mould";
                openFileDialog.Multiselect = false;
                // Cancelling returns null without any message.
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    result = null;
                }
                else
                {
                    if (!string.IsNullOrEmpty(openFileDialog.FileName))
                    {
                        cJKBasicPart.cMouldBasic cMouldBasic = new cJKBasicPart.cMouldBasic();
                        cMouldBasic.CreateTempletByFile(openFileDialog.FileName);
                        if (cMouldBasic == null)
                        {
                            MessageBox.Show("导入模板失败！所选文件非本程序所认可的报表模板", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            result = null;
                        }
                        else
                        {
                            // The template's name comes from the file name, e.g. "Sales.mould"
                            // gives "Sales".
                            cMouldBasic.mName = Path.GetFileNameWithoutExtension(openFileDialog.FileName);
                            // A file that yields no XML also returns null, but without a message.
                            if (string.IsNullOrEmpty(cMouldBasic.gXmlValue))
                            {
                                result = null;
                            }
                            else
                            {
                                result = cMouldBasic;
                            }
                        }
                    }
                    else
                    {
                        result = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported and turned into null, so callers need only check the
                // result for null.
                MessageBox.Show("导入模板错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                result = null;
            }
            return result;
        }
        /// <summary>
        /// 另存为文件。
        /// </summary>
        /// <param name="nOpenTemplet"></param>
        /// <param name="sFileName"></param>
        public void SaveAsPrintTemplet(cJKBasicPart.cMouldBasic nOpenTemplet, string sFileName)
        {
            // Does nothing when the template is null or its XML is empty or shorter than 10
            // characters.
            if (nOpenTemplet != null)
            {
                if (!string.IsNullOrEmpty(nOpenTemplet.gXmlValue))
                {
                    if (nOpenTemplet.gXmlValue.Length >= 10)
                    {
                        try
                        {
                            // Without a file name the user is asked for one, with the template
                            // name as default; cancelling ends the method without saving.
                            if (string.IsNullOrEmpty(sFileName))
                            {
                                SaveFileDialog saveFileDialog = new SaveFileDialog();
                                saveFileDialog.Title = "另存报表模板";
                                saveFileDialog.Filter = "CSPK报表模板文件(*.mould)|*.mould";
                                saveFileDialog.FileName = nOpenTemplet.mName;
                                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                                {
                                    return;
                                }
                                sFileName = saveFileDialog.FileName;
                            }
                            cReadWriteXML cReadWriteXML = new cReadWriteXML();
                            // The template XML is loaded into the helper so that a flow node can
                            // be added to it before writing.
                            cReadWriteXML.ReadXmlRecord(nOpenTemplet.gXmlValue);
                            if (cReadWriteXML.MyXMLDoc != null)
                            {
                                XmlNode rootNode = cReadWriteXML.GetRootNode();
                                // Adds a "flow" child to the root whose attribute v holds
                                // gStringFlowRole, so the file carries the flow roles along with
                                // the layout.
                                XmlNode xmlNode = cReadWriteXML.AddXmlNode(rootNode, "flow");
                                cReadWriteXML.AddAttributes(xmlNode, "v", nOpenTemplet.gStringFlowRole);
                                // The document is reloaded from the root's outer XML, which now
                                // includes the flow node; FileName is assigned just before
                                // ColseXMLFile is called.
                                cReadWriteXML.ReadXmlRecord(rootNode.OuterXml);
                                cReadWriteXML.FileName = sFileName;
                                cReadWriteXML.ColseXMLFile();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are shown to the user and not rethrown.
                            MessageBox.Show("另存为报表模板错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 转换成本地模板(mdb报表中不存在的模板)
        /// 只存入本地mdb中
        /// </summary>
        /// <param name="nAttach">网络模板对象</param>
        /// <returns>报表模板对象</returns>
        public cJKBasicPart.cMouldBasic ConvertToPrintTemplet(cJKBasicPart.cMouldBasic nAttach)
        {
            cJKBasicPart.cMouldBasic result;
            if (nAttach == null)
            {
                result = null;
            }
            else
            {
                try
                {
                    // The cache list is created on first use and kept for the lifetime of this
                    // object.
                    if (this.mTempletList == null)
                    {
                        this.mTempletList = new List<cJKBasicPart.cMouldBasic>();
                    }
                    // Looks for a cached copy with the same ID; null entries in the list are
                    // skipped.
                    cJKBasicPart.cMouldBasic cMouldBasic = this.mTempletList.Find(delegate(cJKBasicPart.cMouldBasic item)
                    {
                        return item != null && item.ID == nAttach.ID;
                    });
                    if (cMouldBasic == null)
                    {
                        // A template without XML is first loaded through CreateTabAttach. Its
                        // return value is discarded, and the copy below is still made from
                        // nAttach.
                        if (string.IsNullOrEmpty(nAttach.gXmlValue))
                        {
                            this.CreateTabAttach(nAttach.ID, nAttach.IsWeb);
                        }
                        // The copy, not nAttach, is cached and returned, so later calls with the
                        // same ID update this one object.
                        cMouldBasic = nAttach.CopyMouldAttach();
                        this.mTempletList.Add(cMouldBasic);
                    }
                    else
                    {
                        // For a cached template only the XML and the name are refreshed; every
                        // other field keeps the value from the first copy.
                        cMouldBasic.gXmlValue = nAttach.gXmlValue;
                        cMouldBasic.mName = nAttach.mName;
                    }
                    // ChangeState above 1 sets NeedView, e.g. 2 sets it; 0 or 1 leave NeedView as
                    // it was, which for a cached copy may already be true.
                    if (nAttach.ChangeState > 1)
                    {
                        cMouldBasic.NeedView = true;
                    }
                    result = cMouldBasic;
                }
                catch
                {
                    // Any exception yields null without a message.
                    result = null;
                }
            }
            return result;
        }
        /// <summary>
        /// 读取本地模板
        /// </summary>
        /// <param name="vParentID">本地模板父ID</param>
        /// <param name="vTempletID">本地模板表ID</param>
        /// <returns>报表模板对象</returns>
        public void ReadPrintTemplet(int vParentID, int vTempletID, bool rXml)
        {
            // The base connection settings are saved here and restored in finally, even when the
            // query fails.
            string connType = base.ConnType;
            string mconnString = base.MconnString;
            try
            {
                // The rows are read below by column name, so a column read there must be selected
                // here: xmlmark and Remark only when rXml is set, BeltData only for Analyse.
                StringBuilder stringBuilder = new StringBuilder("select  PCode,pName,ParentID,POrder,IsDir,mFareTemplate,FlowInfo,pSymbol,GroupID,DBType  ");
                if (rXml)
                {
                    stringBuilder.Append(",xmlmark,Remark");
                }
                if (this.g_MouldType == eMouldType.Analyse)
                {
                    stringBuilder.Append(",BeltData");
                }
                // Reading always uses the local MDB file, whatever store the template came from.
                base.ConnType = "MDB";
                base.MconnString = base.NowProject.IndFile;
                stringBuilder.Append(" from " + base.gTableName);
                List<cJKBasicPart.cMouldBasic> list = new List<cJKBasicPart.cMouldBasic>();
                // A positive template ID selects one row. Otherwise a parent ID of 0 or more
                // selects that parent's children. With both negative the whole table is read, e.g.
                // (0, 15) reads PCode 15 and (-1, 0) reads every row.
                if (vTempletID > 0)
                {
                    stringBuilder.Append(" where PCode = " + vTempletID);
                }
                else
                {
                    if (vParentID >= 0)
                    {
                        stringBuilder.Append(" where ParentID = " + vParentID);
                    }
                }
                // Sorted by parent, then by POrder, so each parent's children come out together
                // and in their stored order.
                stringBuilder.Append(" order by ParentID,POrder  ASC ");
                DataSet sQLDataSet = base.GetSQLDataSet(stringBuilder.ToString(), false, false);
                if (sQLDataSet != null)
                {
                    cJKBasicPart.cMouldBasic cMouldBasic = new cJKBasicPart.cMouldBasic();
                    foreach (DataRow dataRow in sQLDataSet.Tables[0].Rows)
                    {
                        cMouldBasic = new cJKBasicPart.cMouldBasic();
                        cMouldBasic.ID = cJKTools.CTools.GetFieldInt(dataRow["PCode"]);
                        cMouldBasic.mName = cJKTools.CTools.GetFieldString(dataRow["pName"]);
                        cMouldBasic.ParentID = cJKTools.CTools.GetFieldInt(dataRow["ParentID"]);
                        cMouldBasic.vOrder = cJKTools.CTools.GetFieldInt(dataRow["POrder"]);
                        cMouldBasic.pSymbol = cJKTools.CTools.GetFieldString(dataRow["pSymbol"]);
                        // DBType and GroupID are both stored as integers and cast to eMouldType.
                        cMouldBasic.DataType = (eMouldType)cJKTools.CTools.GetFieldInt(dataRow["DBType"]);
                        cMouldBasic.GroupType = (eMouldType)cJKTools.CTools.GetFieldInt(dataRow["GroupID"]);
                        cMouldBasic.mFareTemplate = cJKTools.CTools.GetFieldString(dataRow["mFareTemplate"]);
                        cMouldBasic.gStringFlowRole = cJKTools.CTools.GetFieldString(dataRow["FlowInfo"]);
                        cMouldBasic.IsDir = cJKTools.CTools.GetFileBoolean(dataRow["IsDir"]);
                        // BeltData is read only in Analyse mode, matching the column added to the
                        // select above.
                        if (this.g_MouldType == eMouldType.Analyse)
                        {
                            string fieldString = cJKTools.CTools.GetFieldString(dataRow["BeltData"]);
                            if (!string.IsNullOrEmpty(fieldString))
                            {
                                cMouldBasic.SplieAnalyBeltData(fieldString);
                            }
                        }
                        // Loaded templates start with ChangeState 0, so the save methods skip them
                        // until they are edited.
                        cMouldBasic.ChangeState = 0;
                        if (rXml)
                        {
                            cMouldBasic.gXmlValue = cJKTools.CTools.GetFieldString(dataRow["xmlmark"]);
                            // When xmlmark is empty, the text in Remark is split and converted to
                            // XML; only templates converted this way are collected in list.
                            if (string.IsNullOrEmpty(cMouldBasic.gXmlValue))
                            {
                                string fieldString2 = cJKTools.CTools.GetFieldString(dataRow["Remark"]);
                                cMouldBasic.gSpreadMould = cMouldBasic.SplitTempletText(fieldString2);
                                if (cMouldBasic.gSpreadMould != null)
                                {
                                    cMouldBasic.texttoxml();
                                    list.Add(cMouldBasic);
                                }
                            }
                        }
                        // Every row is registered in NowProject, whether or not it was converted;
                        // the mould type is cast to the project's EngineWorkState.
                        base.NowProject.AddTemplet(cMouldBasic, (seldaNiaClassAlly.EngineWorkState)this.g_MouldType);
                    }
                    // The converted templates go to SaveNativePrintTemplets, which writes only
                    // those with a nonzero ChangeState and a GroupType equal to g_MouldType. It
                    // runs even when list is empty.
                    this.SaveNativePrintTemplets(list);
                    sQLDataSet.Clear();
                    sQLDataSet.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and not rethrown; finally restores the connection settings.
                MessageBox.Show("获得报表模板错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                base.ConnType = connType;
                base.MconnString = mconnString;
            }
        }
        /// <summary>
        /// 保存本地表更改对象。表名取gTableName类变量。
        /// 此方法更改了NowProject.gTabTemplets
        /// </summary>
        /// <param name="uAttachFiles">要更改的对象</param>
        /// <returns>操作成功</returns>
        public bool SaveNativePrintTemplets(List<cJKBasicPart.cMouldBasic> uAttachFiles)
        {
            string connType = base.ConnType;
            string mconnString = base.MconnString;
            bool result;
            try
            {
                if (base.NowProject == null)
                {
                    result = false;
                }
                else
                {
                    if (base.NowProject.gTabTemplets == null)
                    {
                        base.NowProject.gTabTemplets = new Dictionary<string, cJKBasicPart.cMouldBasic>();
                    }
                    // A null list means all templates registered in the project.
                    if (uAttachFiles == null)
                    {
                        uAttachFiles = base.NowProject.gTabTemplets.Values.ToList<cJKBasicPart.cMouldBasic>();
                    }
                    if (uAttachFiles == null)
                    {
                        result = false;
                    }
                    else
                    {
                        DataRow dataRow = null;
                        base.ConnType = "MDB";
                        base.MconnString = base.NowProject.IndFile;
                        int num = 0;
                        // New IDs continue from the table's highest PCode, e.g. max 37 gives new
                        // templates 38, 39 and so on in list order. If the query returns null,
                        // numbering starts at 1.
                        object execuTeObj = base.GetExecuteObj("select Max( PCode) from " + base.gTableName, false);
                        if (execuTeObj != null)
                        {
                            num = cJKTools.CTools.GetFieldInt(execuTeObj);
                        }
                        // Dataset and adapter are cached. The adapter is created and filled only
                        // on the first call and stays bound to the table named at that time, even
                        // if g_MouldType changes later on the same instance.
                        if (this.mTempletDataSet == null)
                        {
                            this.mTempletDataSet = new DataSet();
                        }
                        if (this.mTempletAdapter == null)
                        {
                            this.mTempletAdapter = base.GetSQLAdapter("select PCode,PName,POrder,XmlMark,Remark,ParentID,IsDir,IsGroup,GroupID,pSymbol,mFareTemplate,DBType,FlowInfo from " + base.gTableName);
                            if (this.mTempletAdapter == null)
                            {
                                result = false;
                                return result;
                            }
                            this.mTempletAdapter.Fill(this.mTempletDataSet, base.gTableName);
                            // PCode is made the primary key so that Rows.Find below can locate
                            // rows by ID.
                            DataColumn[] primaryKey = new DataColumn[]
                            {
                                this.mTempletDataSet.Tables[base.gTableName].Columns["PCode"]
                            };
                            this.mTempletDataSet.Tables[base.gTableName].PrimaryKey = primaryKey;
                        }
                        foreach (cJKBasicPart.cMouldBasic current in uAttachFiles)
                        {
                            // Only templates of the current mould group with pending changes are
                            // written; others keep their ChangeState.
                            if (current.GroupType == this.g_MouldType && current.ChangeState != 0)
                            {
                                // The key built from the ID before renumbering is kept to remove
                                // the old dictionary entry. This method keys by the ID alone,
                                // while SaveWebPrintTemplets adds the IsWeb prefix.
                                int num2 = current.ID;
                                string @string = num2.ToString();
                                // An ID of 0 or less marks a new template: it takes the next
                                // number and is registered again under it, e.g. ID -1 with max 37
                                // becomes 38 and the "-1" entry is removed.
                                if (current.ID <= 0)
                                {
                                    num++;
                                    current.ID = num;
                                    current.GroupType = this.g_MouldType;
                                    if (base.NowProject.gTabTemplets.ContainsKey(@string))
                                    {
                                        base.NowProject.gTabTemplets.Remove(@string);
                                    }
                                    base.NowProject.AddTemplet(current, (seldaNiaClassAlly.EngineWorkState)this.g_MouldType);
                                }
                                DataRowCollection rows = this.mTempletDataSet.Tables[0].Rows;
                                num2 = current.ID;
                                dataRow = rows.Find(num2.ToString());
                                // A deleted template loses its table row, if one exists, and its
                                // dictionary entry under the old key.
                                if (current.IsDelete)
                                {
                                    if (dataRow != null)
                                    {
                                        dataRow.Delete();
                                    }
                                    if (base.NowProject.gTabTemplets.ContainsKey(@string))
                                    {
                                        base.NowProject.gTabTemplets.Remove(@string);
                                    }
                                }
                                else
                                {
                                    if (current.ChangeState != 0)
                                    {
                                        // A template with no row yet gets a new row keyed by its
                                        // ID.
                                        if (dataRow == null)
                                        {
                                            dataRow = this.mTempletDataSet.Tables[0].NewRow();
                                            dataRow["PCode"] = current.ID;
                                            this.mTempletDataSet.Tables[0].Rows.Add(dataRow);
                                        }
                                        dataRow["IsDir"] = current.IsDir;
                                        dataRow["PName"] = current.mName;
                                        // IsGroup is written with the same value as IsDir.
                                        dataRow["IsGroup"] = current.IsDir;
                                        dataRow["GroupID"] = current.GroupType;
                                        dataRow["FlowInfo"] = current.gStringFlowRole;
                                        dataRow["pSymbol"] = current.pSymbol;
                                        dataRow["DBType"] = (int)current.DataType;
                                        dataRow["POrder"] = current.vOrder;
                                        // The parent object's ID takes precedence over ParentID,
                                        // so a parent that received its new ID earlier in this
                                        // loop is referenced by that ID.
                                        if (current.gParentMould != null)
                                        {
                                            dataRow["ParentID"] = current.gParentMould.ID;
                                        }
                                        else
                                        {
                                            dataRow["ParentID"] = current.ParentID;
                                        }
                                        // XmlMark is written only when there is XML, so saving
                                        // other fields does not erase stored layout.
                                        if (!string.IsNullOrEmpty(current.gXmlValue))
                                        {
                                            dataRow["XmlMark"] = current.gXmlValue;
                                        }
                                    }
                                }
                                // Reset for deleted and saved templates alike, so they are not
                                // written again.
                                current.ChangeState = 0;
                            }
                        }
                        // The result of the whole save is the base class's update of the cached
                        // dataset.
                        bool flag = base.UpdateOleDbChange(this.mTempletDataSet, this.mTempletAdapter, base.gTableName);
                        result = flag;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and give false; finally restores the connection settings.
                MessageBox.Show("保存本地报表模板出现错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                result = false;
            }
            finally
            {
                base.ConnType = connType;
                base.MconnString = mconnString;
            }
            return result;
        }
        /// <summary>
        /// 保存解析头带数据
        /// </summary>
        /// <param name="sBeltData"></param>
        /// <param name="vTempletID"></param>
        /// <returns></returns>
        public bool SaveAlanyBeltData(string sBeltData, int vTempletID)
        {
            // Unlike the other methods, this one leaves ConnType and MconnString pointing at the
            // local file when it returns.
            base.ConnType = "MDB";
            base.MconnString = base.NowProject.IndFile;
            // BeltData goes in as the single positional "?" parameter, with null stored as an
            // empty string; the template ID is appended as an integer.
            OleDbParameter[] parameters = new OleDbParameter[]
            {
                new OleDbParameter("@BeltData", sBeltData ?? "")
            };
            return base.DoNonQuery("Update " + base.gTableName + " set BeltData = ? where  PCode = " + vTempletID, parameters, false);
        }
        /// <summary>
        /// Table cache used by SaveNativePrintTemplets; rows loaded on its first call stay here
        /// with the changes made since.
        /// </summary>
        private DataSet mTempletDataSet = new DataSet();
        /// <summary>
        /// Created and filled on the first SaveNativePrintTemplets call; while it is null the
        /// dataset is refilled.
        /// </summary>
        private OleDbDataAdapter mTempletAdapter = null;
        /// <summary>
        /// Copies made by ConvertToPrintTemplet, looked up by ID.
        /// </summary>
        private List<cJKBasicPart.cMouldBasic> mTempletList = null;
        /// <summary>
        /// 更新报表模板与网络一致
        /// </summary>
        /// <param name="uAttachFiles"></param>
        /// <returns></returns>
        public bool SaveWebPrintTemplets(List<cJKBasicPart.cMouldBasic> uAttachFiles)
        {
            string connType = base.ConnType;
            string mconnString = base.MconnString;
            bool result;
            try
            {
                if (base.NowProject == null)
                {
                    result = false;
                }
                else
                {
                    if (base.NowProject.gTabTemplets == null)
                    {
                        base.NowProject.gTabTemplets = new Dictionary<string, cJKBasicPart.cMouldBasic>();
                    }
                    if (uAttachFiles == null)
                    {
                        uAttachFiles = base.NowProject.gTabTemplets.Values.ToList<cJKBasicPart.cMouldBasic>();
                    }
                    if (uAttachFiles == null)
                    {
                        result = false;
                    }
                    else
                    {
                        // Only ConnType is switched; MconnString is left as it is for the web
                        // connection.
                        base.ConnType = "web";
                        // Deletes and updates are collected here, separated by newlines, and sent
                        // in one call at the end; inserts run one at a time because each needs its
                        // new ID right away.
                        StringBuilder stringBuilder = new StringBuilder();
                        foreach (cJKBasicPart.cMouldBasic current in uAttachFiles)
                        {
                            if (current.ChangeState != 0)
                            {
                                int num = current.ID;
                                // The dictionary key uses the template's old IsWeb prefix, read
                                // before IsWeb is set to "w", e.g. prefix "o" and ID 12 give
                                // "o12".
                                string text = current.IsWeb + num.ToString();
                                current.IsWeb = "w";
                                if (current.IsDelete)
                                {
                                    // A deleted template with no ID has no server row, so nothing
                                    // is queued. In the delete branch ChangeState is not reset.
                                    if (current.ID > 0)
                                    {
                                        if (stringBuilder.Length > 0)
                                        {
                                            stringBuilder.Append("\n");
                                        }
                                        stringBuilder.Append("delete t_Sche_Template where PCode =  " + current.ID);
                                        if (base.NowProject.gTabTemplets.ContainsKey(text))
                                        {
                                            base.NowProject.gTabTemplets.Remove(text);
                                        }
                                    }
                                }
                                else
                                {
                                    // IsDir is stored as 1 or 0.
                                    int num2 = current.IsDir ? 1 : 0;
                                    if (current.ID <= 0)
                                    {
                                        // The second statement reads the highest PCode; a positive
                                        // return from DoInsert becomes the template's ID and it is
                                        // registered again under it. Otherwise the ID stays as it
                                        // was.
                                        string[] array = new string[2];
                                        array[0] = string.Concat(new object[]
                                        {
                                            "insert into t_Sche_Template(PName,ParentID,POrder,DBType,pSymbol,IsDir,BCheck,FlowInfo,XmlMark) values('",
                                            EscapeSqlText(current.mName),
                                            "',",
                                            current.ParentID,
                                            ",",
                                            current.vOrder,
                                            ",",
                                            (int)current.DataType,
                                            ",'",
                                            EscapeSqlText(current.pSymbol),
                                            "',",
                                            num2,
                                            ",1,'",
                                            EscapeSqlText(current.gStringFlowRole),
                                            "','",
                                            EscapeSqlText(current.gXmlValue),
                                            "')"
                                        });
                                        array[1] = "select max(PCode) from t_Sche_Template";
                                        int num3 = base.mWebs.DoInsert(array);
                                        if (num3 > 0)
                                        {
                                            current.ID = num3;
                                            if (base.NowProject.gTabTemplets.ContainsKey(text))
                                            {
                                                base.NowProject.gTabTemplets.Remove(text);
                                            }
                                            base.NowProject.AddTemplet(current, (seldaNiaClassAlly.EngineWorkState)this.g_MouldType);
                                        }
                                    }
                                    else
                                    {
                                        // Existing templates get an update statement added to the
                                        // batch.
                                        if (stringBuilder.Length > 0)
                                        {
                                            stringBuilder.Append("\n");
                                        }
                                        StringBuilder stringBuilder2 = new StringBuilder(string.Concat(new object[]
                                        {
                                            "update t_Sche_Template  set PName = '",
                                            EscapeSqlText(current.mName),
                                            "',ParentID =",
                                            current.ParentID,
                                            ",IsDir = ",
                                            num2,
                                            ",POrder =",
                                            current.vOrder,
                                            ",DBType =",
                                            (int)current.DataType,
                                            ",pSymbol = '",
                                            EscapeSqlText(current.pSymbol),
                                            "'"
                                        }));
                                        // FlowInfo and XmlMark are overwritten only when they have
                                        // a value, so empty local values keep what the server
                                        // holds.
                                        if (!string.IsNullOrEmpty(current.gStringFlowRole))
                                        {
                                            stringBuilder2.Append(",FlowInfo = '" + EscapeSqlText(current.gStringFlowRole) + "'");
                                        }
                                        if (!string.IsNullOrEmpty(current.gXmlValue))
                                        {
                                            stringBuilder2.Append(",XmlMark = '" + EscapeSqlText(current.gXmlValue) + "'");
                                        }
                                        stringBuilder2.Append(" where PCode = " + current.ID);
                                        stringBuilder.Append(stringBuilder2.ToString());
                                    }
                                    current.ChangeState = 0;
                                }
                            }
                        }
                        // With nothing queued, the result is true without contacting the server.
                        bool flag = true;
                        if (stringBuilder.Length > 0)
                        {
                            flag = base.DoNonQuery(stringBuilder.ToString(), null, false);
                        }
                        result = flag;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and give false; finally restores the connection settings.
                MessageBox.Show("保存网络报表模板出现错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                result = false;
            }
            finally
            {
                base.ConnType = connType;
                base.MconnString = mconnString;
            }
            return result;
        }
        /// <summary>
        /// 将文本转换为SQL字符串常量内容（单引号成对）
        /// </summary>
        /// <param name="sValue">文本</param>
        /// <returns>转换后的文本</returns>
        private static string EscapeSqlText(string sValue)
        {
            // For example O'Neil becomes O''Neil, and null becomes an empty string.
            return sValue == null ? "" : sValue.Replace("'", "''");
        }
        /// <summary>
        /// 保存网上模板[临时换盟模板]
        /// </summary>
        /// <param name="uAttachFiles"></param>
        /// <returns></returns>
        public bool SaveTempPrintTemplets(List<cJKBasicPart.cMouldBasic> uAttachFiles)
        {
            string connType = base.ConnType;
            string mconnString = base.MconnString;
            // num tracks the stage: 0 before the transaction, 1 while it is open, 2 once
            // committed. finally rolls back only at stage 1, which is reached only through an
            // exception.
            SqlTransaction sqlTransaction = null;
            int num = 0;
            bool result;
            try
            {
                if (base.NowProject == null)
                {
                    result = false;
                }
                else
                {
                    if (base.NowProject.gTabTemplets == null)
                    {
                        base.NowProject.gTabTemplets = new Dictionary<string, cJKBasicPart.cMouldBasic>();
                    }
                    if (uAttachFiles == null)
                    {
                        uAttachFiles = base.NowProject.gTabTemplets.Values.ToList<cJKBasicPart.cMouldBasic>();
                    }
                    if (uAttachFiles == null)
                    {
                        result = false;
                    }
                    else
                    {
                        // A failure to connect surfaces as an exception and is handled by the
                        // catch below.
                        this.OpenTempConnection();
                        sqlTransaction = this.TemSqlConn.BeginTransaction();
                        this.TemSqlcmd = new SqlCommand();
                        this.TemSqlcmd.Connection = this.TemSqlConn;
                        this.TemSqlcmd.Transaction = sqlTransaction;
                        num = 1;
                        // ConnType is switched although the commands here run on TemSqlConn;
                        // finally restores it.
                        base.ConnType = "web";
                        foreach (cJKBasicPart.cMouldBasic current in uAttachFiles)
                        {
                            // Only templates with ID 420 or higher that are not deleted are sent,
                            // and directories are skipped, so num2 is always 0 below.
                            if (current.ID >= 420 && !current.IsDelete)
                            {
                                if (!current.IsDir)
                                {
                                    current.IsWeb = "w";
                                    int num2 = current.IsDir ? 1 : 0;
                                    this.AddTempletParameters(current, num2);
                                    // The server row is matched by template name, not by PCode. A
                                    // missing name gives a null result, which Convert.ToInt32
                                    // turns into 0 and so leads to an insert.
                                    this.TemSqlcmd.CommandText = "select PCode from t_proc_Template where PName =  @PName";
                                    object obj = this.TemSqlcmd.ExecuteScalar();
                                    int num3 = Convert.ToInt32(obj);
                                    if (num3 == 0)
                                    {
                                        this.TemSqlcmd.CommandText = "insert into t_proc_Template(PName,ParentID,POrder,DBType,pSymbol,IsDir,BCheck,FlowInfo,XmlMark) values(@PName,@ParentID,@POrder,@DBType,@pSymbol,@IsDir,1,@FlowInfo,@XmlMark)";
                                        // If an insert affects no rows the loop stops and the
                                        // remaining templates are skipped, but the rows already
                                        // written are still committed.
                                        if (this.TemSqlcmd.ExecuteNonQuery() <= 0)
                                        {
                                            break;
                                        }
                                        // The result of this query is not used; the local template
                                        // keeps its ID.
                                        this.TemSqlcmd.CommandText = "select max(PCode) from t_proc_Template";
                                        this.TemSqlcmd.ExecuteScalar();
                                    }
                                    else
                                    {
                                        // FlowInfo and XmlMark are set only when they have values,
                                        // and the update targets the PCode found by name.
                                        StringBuilder stringBuilder = new StringBuilder("update t_proc_Template  set PName = @PName,ParentID = @ParentID,IsDir = @IsDir,POrder = @POrder,DBType = @DBType,pSymbol = @pSymbol");
                                        if (!string.IsNullOrEmpty(current.gStringFlowRole))
                                        {
                                            stringBuilder.Append(",FlowInfo = @FlowInfo");
                                        }
                                        if (!string.IsNullOrEmpty(current.gXmlValue))
                                        {
                                            stringBuilder.Append(",XmlMark = @XmlMark");
                                        }
                                        stringBuilder.Append(" where PCode = " + num3);
                                        this.TemSqlcmd.CommandText = stringBuilder.ToString();
                                        this.TemSqlcmd.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                        // ChangeState is not reset here, so the same templates remain marked for
                        // the other save methods.
                        sqlTransaction.Commit();
                        num = 2;
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("保存网络报表模板出现错误！\n" + ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                result = false;
            }
            finally
            {
                if (sqlTransaction != null)
                {
                    if (num == 1)
                    {
                        sqlTransaction.Rollback();
                    }
                    // The transaction is disposed whether it was committed, rolled back or
                    // interrupted.
                    sqlTransaction.Dispose();
                }
                base.ConnType = connType;
                base.MconnString = mconnString;
            }
            return result;
        }
        /// <summary>
        /// 设置模板保存命令的参数
        /// </summary>
        /// <param name="vTemplet">模板</param>
        /// <param name="iIsDir">是否目录</param>
        private void AddTempletParameters(cJKBasicPart.cMouldBasic vTemplet, int iIsDir)
        {
            // Clearing first keeps the previous template's values from being sent with this one.
            this.TemSqlcmd.Parameters.Clear();
            // All eight parameters are always added, with null text as an empty string, so each
            // statement in SaveTempPrintTemplets can use any of them.
            this.TemSqlcmd.Parameters.AddWithValue("@PName", vTemplet.mName ?? "");
            this.TemSqlcmd.Parameters.AddWithValue("@ParentID", vTemplet.ParentID);
            this.TemSqlcmd.Parameters.AddWithValue("@POrder", vTemplet.vOrder);
            this.TemSqlcmd.Parameters.AddWithValue("@DBType", (int)vTemplet.DataType);
            this.TemSqlcmd.Parameters.AddWithValue("@pSymbol", vTemplet.pSymbol ?? "");
            this.TemSqlcmd.Parameters.AddWithValue("@IsDir", iIsDir);
            this.TemSqlcmd.Parameters.AddWithValue("@FlowInfo", vTemplet.gStringFlowRole ?? "");
            this.TemSqlcmd.Parameters.AddWithValue("@XmlMark", vTemplet.gXmlValue ?? "");
        }

        /// <summary>
        /// 由数据库生成欲编辑的对象
        /// </summary>
        /// <param name="iTempltID">模板ID</param>
        /// <param name="DBWeb">数据库类型</param>
        /// <returns>模板基本对象</returns>
        public cJKBasicPart.cMouldBasic CreateTabAttach(int iTempltID, string DBWeb)
        {
            cJKBasicPart.cMouldBasic result;
            try
            {
                if (base.NowProject == null)
                {
                    result = null;
                }
                else
                {
                    // The project is marked busy during the lookup and cleared in finally, even on
                    // errors.
                    base.NowProject.IsBusy = true;
                    // The project's registered template is used when present; otherwise the row is
                    // loaded with its XML from the local file and looked up again. This read uses
                    // the local file whatever DBWeb says.
                    cJKBasicPart.cMouldBasic cMouldBasic = base.NowProject.GetAppTemplet(iTempltID, (seldaNiaClassAlly.EngineWorkState)this.g_MouldType);
                    if (cMouldBasic == null)
                    {
                        this.ReadPrintTemplet(0, iTempltID, true);
                        cMouldBasic = base.NowProject.GetAppTemplet(iTempltID, (seldaNiaClassAlly.EngineWorkState)this.g_MouldType);
                    }
                    if (cMouldBasic == null)
                    {
                        result = null;
                    }
                    else
                    {
                        // ChangeState is restored after the XML is filled in, so the template's
                        // change marker is the same afterwards as before.
                        int changeState = cMouldBasic.ChangeState;
                        if (string.IsNullOrEmpty(cMouldBasic.gXmlValue))
                        {
                            // Missing XML is fetched from the store chosen by DBWeb.
                            cMouldBasic.gXmlValue = this.GetTableResult(iTempltID, "XmlMark", DBWeb);
                        }
                        cMouldBasic.ChangeState = changeState;
                        result = cMouldBasic;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (base.NowProject != null)
                {
                    base.NowProject.IsBusy = false;
                }
            }
            return result;
        }
        /// <summary>
        /// 获得网络会签角色,通常在保存报表送网络处理时用。
        /// 无返回值，直接更改了角色及所含用户信息。
        /// 在设置了当前用户ID后使用
        /// </summary>
        /// <param name="vTemplet">模板</param>
        /// <param name="iCommonID">业务ID值</param>
        /// <param name="iProjID">业务工程ID</param>
        public void GetFlowRoles(cJKBasicPart.cMouldBasic vTemplet, int iCommonID, int iProjID)
        {
            if (vTemplet != null)
            {
                // Roles are read only when the template has none yet. ReadRoles gives gFlowRoles a
                // list, so the second check passes whenever it returned true.
                if (vTemplet.gFlowRoles != null || this.ReadRoles(vTemplet))
                {
                    if (vTemplet.gFlowRoles != null)
                    {
                        // Each role's user list is replaced with users looked up for this business
                        // ID and project.
                        cDBProcess cDBProcess = new cDBProcess();
                        cDBProcess.NowProject = base.NowProject;
                        foreach (cJKBasicPart.cErpRole current in vTemplet.gFlowRoles)
                        {
                            current.RoleUsers = cDBProcess.GetRoleUser(iCommonID, iProjID, 0, current.RoleCode);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 读取报表模板角色
        /// </summary>
        /// <param name="uTemplet"></param>
        /// <returns></returns>
        public bool ReadRoles(cJKBasicPart.cMouldBasic uTemplet)
        {
            string connType = base.ConnType;
            string mconnString = base.MconnString;
            bool result;
            try
            {
                // For null the result is false and nothing is changed.
                if (uTemplet == null)
                {
                    result = false;
                }
                else
                {
                    // The role list is reset first, so even when the project is missing the
                    // template ends up with an empty list rather than old roles.
                    uTemplet.gFlowRoles = new List<cJKBasicPart.cErpRole>();
                    if (base.NowProject == null)
                    {
                        result = false;
                    }
                    else
                    {
                        // The flow text is queried only when the template holds none: from the web
                        // table for IsWeb "w", otherwise from the local table.
                        if (string.IsNullOrEmpty(uTemplet.gStringFlowRole))
                        {
                            string sTSQL;
                            if (uTemplet.IsWeb == "w")
                            {
                                base.ConnType = "WEB";
                                sTSQL = "select  FlowInfo  from t_Sche_Template where PCode = " + uTemplet.ID;
                            }
                            else
                            {
                                base.ConnType = "MDB";
                                base.MconnString = base.NowProject.IndFile;
                                sTSQL = "select FlowInfo from " + base.gTableName + " where PCode = " + uTemplet.ID;
                            }
                            object obj = base.GetExecuteObj(sTSQL, false);
                            // A null result is stored as an empty string, so BulidRoles always
                            // receives a string.
                            uTemplet.gStringFlowRole = obj != null ? obj.ToString() : "";
                        }
                        // The roles are built from the flow text, whether it was already held or
                        // just read.
                        uTemplet.BulidRoles(uTemplet.gStringFlowRole);
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go back to the caller after finally has restored the connection settings.
                throw ex;
            }
            finally
            {
                base.ConnType = connType;
                base.MconnString = mconnString;
            }
            return result;
        }
        /// <summary>
        /// 获得表字段对象对象值
        /// </summary>
        /// <param name="sTempltID">表ID</param>
        /// <param name="sFiled">字段名</param>
        /// <param name="DBWeb">所在数据库  'w'网络， 'o'local ,'c'calType </param>
        /// <returns>字段值</returns>
        public string GetTableResult(int sTempltID, string sFiled, string DBWeb)
        {
            string result;
            // An empty field name returns an empty string without a query.
            if (string.IsNullOrEmpty(sFiled))
            {
                result = "";
            }
            else
            {
                string connType = base.ConnType;
                string mconnString = base.MconnString;
                try
                {
                    if (base.NowProject == null)
                    {
                        result = "";
                    }
                    else
                    {
                        int num = CTools.GetFieldInt(sTempltID);
                        string sTSQL = "";
                        // ID 0 returns an empty string without a query.
                        if (num == 0)
                        {
                            result = "";
                        }
                        else
                        {
                            // Only "w" reads the web table; any other value, including 'o' and
                            // 'c', reads the local table. For example (15, "XmlMark", "w") runs
                            // select XmlMark from t_Sche_Template where PCode = 15.
                            if (DBWeb == "w")
                            {
                                base.ConnType = "WEB";
                                sTSQL = "select " + sFiled + " from t_Sche_Template where  PCode =  " + num;
                            }
                            else
                            {
                                base.ConnType = "MDB";
                                base.MconnString = base.NowProject.IndFile;
                                sTSQL = "select " + sFiled + " from " + base.gTableName + " where PCode =  " + num;
                            }
                            object execuTeObj = base.GetExecuteObj(sTSQL, false);
                            // A null result becomes an empty string, so callers never get null
                            // from this method.
                            if (execuTeObj != null)
                            {
                                result = execuTeObj.ToString();
                            }
                            else
                            {
                                result = "";
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors go back to the caller; finally still restores the connection
                    // settings.
                    throw ex;
                }
                finally
                {
                    base.ConnType = connType;
                    base.MconnString = mconnString;
                }
            }
            return result;
        }
    }
}
