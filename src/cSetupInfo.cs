/*
 * Wraps the settings XML document held by the cReadWriteXML base. Assigning SetupFile loads the
 * document, so every read depends on that assignment having happened. ReadDefaultSetUp and
 * GetXMLFiles fall back to CostSetup.XML in the startup folder when no path is set. GetWorkPath
 * reads folder paths from the same document, and SaveXMLDoc writes changes back to SetupFile.
 */
namespace evroLio
{
    using cJKTools;
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;

    [Serializable]
    public class cSetupInfo : cReadWriteXML
    {
        private string setupfile = "";

        public string SetupFile
        {
            get
            {
                string str2;
                try
                {
                    str2 = this.setupfile;
                }
                catch (Exception exception)
                {
                    throw exception;
                }
                return str2;
            }
            // The path is stored even when the file does not exist. In that case any document
            // loaded earlier stays in the base, and FileName is not updated.
            set
            {
                try
                {
                    this.setupfile = value;
                    if (File.Exists(this.setupfile))
                    {
                        base.MyXMLDoc = new XmlDocument();
                        base.MyXMLDoc.Load(this.setupfile);
                        base.FileName = this.setupfile;
                    }
                }
                catch (Exception exception)
                {
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Copies parameters P0 to P69 from the 参数设置 node into nFloor by index. Returns false for a
        /// null floor or a missing node. Errors are shown in a message box and return false.
        /// </summary>
        public bool ReadDefaultSetUp(cValidFloor nFloor)
        {
            int num;
            string str;
            bool flag;
            try
            {
                num = 0;
                str = "";
                if (nFloor == null)
                {
                    flag = false;
                }
                else
                {
                    if (string.IsNullOrEmpty(this.SetupFile))
                    {
                        this.SetupFile = Application.StartupPath + @"\CostSetup.XML";
                    }
                    XmlNode appointNode = base.GetAppointNode(null, "参数设置", "");
                    if (appointNode != null)
                    {
                        for (int i = 0; i < 70; i++)
                        {
                            str = base.GetAppointText(appointNode, "P" + i.ToString(), "v");
                            num = cJKTools.CTools.GetFieldInt(str);
                            // Values of 255 or more are skipped, so the floor keeps its own value
                            // for that index.
                            if (num < 0xff)
                            {
                                nFloor.cSetParameter(i, num);
                            }
                        }
                        flag = true;
                    }
                    else
                    {
                        flag = false;
                    }
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show("读取缺省设置出现错误。\n" + exception.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Returns the Path attribute stored for sWorkObj. If there is none, it returns a folder
        /// under the startup path, creating it, but only for 定额 and 清单; any other name gives "".
        /// This method does not set a default SetupFile, so it reads whatever document is already
        /// loaded.
        /// </summary>
        public string GetWorkPath(string sWorkObj, bool IsNew)
        {
            string str, str2;
            try
            {
                str = base.GetAppointText(null, "常用目录;" + sWorkObj, "Path");
                if (!string.IsNullOrEmpty(str))
                {
                    str2 = str;
                }
                else
                {
                    switch (sWorkObj)
                    {
                        case "定额":
                            str = Application.StartupPath + @"\我的定额工程";
                            break;

                        case "清单":
                            str = Application.StartupPath + @"\我的清单工程";
                            break;

                        default:
                            str = "";
                            break;
                    }
                    if (!string.IsNullOrEmpty(str) && !Directory.Exists(str))
                    {
                        Directory.CreateDirectory(str);
                    }
                    str2 = str;
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return str2;
        }

        /// <summary>
        /// Builds one cDataTable per child of 招投标 from its Name, Ext and JKBZLX attributes, storing
        /// JKBZLX in VeryPath. A child is kept only when Name and VeryPath are both non-empty.
        /// Returns null when the node is missing or childless, or when an exception occurs.
        /// </summary>
        public System.Collections.Generic.List<cDataTable> GetXMLFiles()
        {
            System.Collections.Generic.List<cDataTable> list;
            System.Collections.Generic.List<cDataTable> list2;
            System.Xml.XmlNode appointNode;
            try
            {
                list = new System.Collections.Generic.List<cDataTable>();
                if (string.IsNullOrEmpty(this.SetupFile))
                {
                    this.SetupFile = System.Windows.Forms.Application.StartupPath + @"\CostSetup.XML";
                }
                base.cOpenXML(this.SetupFile, "设置");
                appointNode = base.GetAppointNode(null, "招投标", "");
                if (appointNode == null)
                {
                    list2 = null;
                }
                else if (!appointNode.HasChildNodes)
                {
                    list2 = null;
                }
                else
                {
                    System.Xml.XmlAttribute attributes = null;
                    cDataTable table = null;
                    foreach (System.Xml.XmlNode childNode in appointNode.ChildNodes)
                    {
                        table = new cDataTable();
                        attributes = cJKTools.cReadWriteXML.GetAttributes(childNode, "Name");
                        if (attributes != null)
                        {
                            table.Name = attributes.Value;
                        }
                        attributes = cJKTools.cReadWriteXML.GetAttributes(childNode, "Ext");
                        if (attributes != null)
                        {
                            table.Ext = attributes.Value;
                        }
                        attributes = cJKTools.cReadWriteXML.GetAttributes(childNode, "JKBZLX");
                        if (attributes != null)
                        {
                            table.VeryPath = attributes.Value;
                        }
                        if (!string.IsNullOrEmpty(table.Name) && !string.IsNullOrEmpty(table.VeryPath))
                        {
                            list.Add(table);
                        }
                    }
                    list2 = list;
                }
            }
            catch
            {
                list2 = null;
            }
            return list2;
        }

        /// <summary>
        /// Does nothing when no document is loaded or no path is set. Save errors are swallowed, so
        /// callers cannot detect a failed write.
        /// </summary>
        public void SaveXMLDoc()
        {
            try
            {
                if (base.MyXMLDoc == null)
                {
                }
                else if (!string.IsNullOrEmpty(this.SetupFile))
                {
                    base.MyXMLDoc.Save(this.SetupFile);
                }
            }
            catch
            {
            }
        }
    }
}
