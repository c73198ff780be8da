namespace cJKTools
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml;

    /// <summary>An XML document bound to a file: open, create, find nodes by a ';' path, read and write attributes.</summary>
    [Serializable]
    public class cReadWriteXML
    {
        public string FileName = "";
        [NonSerialized]
        public XmlDocument MyXMLDoc;

        /// <summary>Loads the file; a missing file, or one whose root is not sRoot, gives a new document with root sRoot (none when sRoot is empty).</summary>
        public XmlElement cOpenXML(string sFile, string sRoot)
        {
            if (!File.Exists(sFile))
            {
                this.MyXMLDoc = null;
                return string.IsNullOrEmpty(sRoot) ? null : this.cNewXML(sFile, sRoot);
            }
            this.FileName = sFile;
            this.MyXMLDoc = new XmlDocument();
            this.MyXMLDoc.Load(sFile);
            if (!string.IsNullOrEmpty(sRoot) && this.MyXMLDoc.DocumentElement.Name != sRoot) return this.cNewXML(sFile, sRoot);
            return this.MyXMLDoc.DocumentElement;
        }

        /// <summary>A new document with root sRoot, saved to sFile by SaveXMLFile or ColseXMLFile.</summary>
        public XmlElement cNewXML(string sFile, string sRoot)
        {
            this.FileName = sFile;
            this.MyXMLDoc = new XmlDocument();
            this.MyXMLDoc.AppendChild(this.MyXMLDoc.CreateXmlDeclaration("1.0", "utf-8", null));
            return (XmlElement)this.MyXMLDoc.AppendChild(this.MyXMLDoc.CreateElement(sRoot));
        }

        /// <summary>Loads the document from XML text; bad text leaves MyXMLDoc null and gives false.</summary>
        public bool ReadXmlRecord(string sXml)
        {
            try
            {
                this.MyXMLDoc = new XmlDocument();
                this.MyXMLDoc.LoadXml(sXml);
                return true;
            }
            catch
            {
                this.MyXMLDoc = null;
                return false;
            }
        }

        public bool SaveXMLFile()
        {
            if (this.MyXMLDoc == null || string.IsNullOrEmpty(this.FileName)) return false;
            this.MyXMLDoc.Save(this.FileName);
            return true;
        }

        /// <summary>Saves the document to FileName and lets it go.</summary>
        public void ColseXMLFile()
        {
            this.SaveXMLFile();
            this.MyXMLDoc = null;
        }

        public XmlElement GetRootNode()
        {
            return this.MyXMLDoc == null ? null : this.MyXMLDoc.DocumentElement;
        }

        /// <summary>
        /// The node at a ';' path ("常用目录;定额") below xNode, or below the root when xNode is null;
        /// with sAttri, the last node must also carry sAttri = sValue. Null when not found.
        /// </summary>
        public XmlNode GetAppointNode(XmlNode xNode, string sPath, string sAttri = "", string sValue = "")
        {
            XmlNode n = xNode ?? this.GetRootNode();
            foreach (string s in (sPath ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                n = (n == null) ? null : n[s];
            }
            return (n == null || string.IsNullOrEmpty(sAttri) || GetAttriValue(n, sAttri) == sValue) ? n : null;
        }

        /// <summary>The attribute sKey of the node at sPath, "" when either is missing.</summary>
        public string GetAppointText(XmlNode xNode, string sPath, string sKey)
        {
            return GetAttriValue(this.GetAppointNode(xNode, sPath), sKey);
        }

        /// <summary>Sets the attribute sKey of the node at sPath, creating the missing nodes, and saves the file.</summary>
        public void WriteXmlNode(XmlNode xNode, string sPath, string sKey, string sValue)
        {
            XmlNode n = xNode ?? this.GetRootNode();
            foreach (string s in (sPath ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                n = n[s] ?? this.AddXmlNode(n, s);
            }
            this.AddAttributes(n, sKey, sValue);
            this.SaveXMLFile();
        }

        /// <summary>A new element under xParent (the root when null).</summary>
        public XmlNode AddXmlNode(XmlNode xParent, string sName)
        {
            XmlNode p = xParent ?? (XmlNode)this.GetRootNode() ?? this.MyXMLDoc;
            return p.AppendChild(this.MyXMLDoc.CreateElement(sName));
        }

        /// <summary>Sets an attribute of the node to the value's text (numbers in invariant form).</summary>
        public void AddAttributes(XmlNode xNode, string sName, object oValue)
        {
            ((XmlElement)xNode).SetAttribute(sName, Convert.ToString(oValue, CultureInfo.InvariantCulture));
        }

        public static XmlAttribute GetAttributes(XmlNode xNode, string sName)
        {
            return (xNode == null || xNode.Attributes == null) ? null : xNode.Attributes[sName];
        }

        public static string GetAttriValue(XmlNode xNode, string sName)
        {
            XmlAttribute a = GetAttributes(xNode, sName);
            return a == null ? "" : a.Value;
        }
    }
}
