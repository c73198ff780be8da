/*
 * Holds one template node linked to a parent and a child list, and turns its source texts into
 * stored values. CreateTempletByFile fills gXmlValue and gStringFlowRole from a file, while
 * BulidRoles and SplieAnalyBeltData each rebuild their collection from a ';'-separated string.
 * texttoxml rebuilds gXmlValue from the lines in gSpreadMould. Each method replaces its target
 * rather than merging into it, so a second call discards earlier results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace cJKBasicPart
{
    /// <summary>A report or fee template node: its tree place, its XML content, data belts and sign-off roles.</summary>
    public class cMouldBasic
    {
        public int ID = 0;
        public int ParentID = 0;
        public string CatalogCode = "";
        public string vCode = "";
        public string mName = "";
        public int vOrder = 0;
        public int Level = 0;
        public bool IsDir = false;
        public bool IsDelete = false;
        public bool IsNew = false;
        public bool NeedView = false;
        public int ChangeState = 0;
        public string IsWeb = "";
        public string pSymbol = "";
        public string mFareTemplate = "";
        public string NativeFile = "";
        public eMouldType DataType = eMouldType.Print;
        public eMouldType GroupType = eMouldType.Print;
        public string gXmlValue = "";
        public string gStringFlowRole = "";
        public string[] gSpreadMould = null;
        public cMouldBasic gParentMould = null;
        public List<cMouldBasic> gChildMould = null;
        public List<cErpRole> gFlowRoles = null;
        public Dictionary<string, ClsBeltRow> gDataBelts = null;

        public cMouldBasic CopyMouldAttach()
        {
            // MemberwiseClone is shallow: the copy shares gParentMould, gFlowRoles, gDataBelts and
            // gSpreadMould with the original, and only its child list is cut, so it is a detached
            // node, not a subtree.
            cMouldBasic aCopy = (cMouldBasic)MemberwiseClone();
            aCopy.gChildMould = null;
            return aCopy;
        }

        /// <summary>Reads a .mould file: its XML, and the sign-off roles from its "flow" node.</summary>
        public void CreateTempletByFile(string sFileName)
        {
            // A missing file leaves gXmlValue and gStringFlowRole unchanged; a malformed file
            // throws from Load.
            if (!File.Exists(sFileName)) return;
            XmlDocument aDoc = new XmlDocument();
            aDoc.Load(sFileName);
            // Only a direct child of the root named "flow" is taken; its "v" attribute, or ""
            // without one, becomes the role text, and the node is removed so gXmlValue holds the
            // rest of the document.
            XmlNode flowNode = aDoc.DocumentElement == null ? null : aDoc.DocumentElement.SelectSingleNode("flow");
            if (flowNode != null)
            {
                gStringFlowRole = flowNode.Attributes["v"] == null ? "" : flowNode.Attributes["v"].Value;
                aDoc.DocumentElement.RemoveChild(flowNode);
            }
            gXmlValue = aDoc.OuterXml;
        }

        /// <summary>Role codes are separated by ";".</summary>
        public void BulidRoles(string sFlowRoles)
        {
            gFlowRoles = new List<cErpRole>();
            // "A;;B" gives two roles, A and B, but "A; ;B" gives three, the middle with an empty
            // code, because empty entries are dropped before trimming.
            foreach (string sRole in (sFlowRoles ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                cErpRole aRole = new cErpRole();
                aRole.RoleCode = sRole.Trim();
                gFlowRoles.Add(aRole);
            }
        }

        /// <summary>Belts are separated by ";"; a belt's ID is its text before the first ",".</summary>
        public void SplieAnalyBeltData(string sBeltData)
        {
            gDataBelts = new Dictionary<string, ClsBeltRow>();
            foreach (string sBelt in (sBeltData ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ClsBeltRow aBelt = new ClsBeltRow();
                // BeltText keeps the whole belt: "K1,x,y" has ID "K1". A later belt with the same
                // ID replaces the earlier one through the indexer instead of throwing.
                aBelt.BeltID = sBelt.Split(',')[0];
                aBelt.BeltText = sBelt;
                gDataBelts[aBelt.BeltID] = aBelt;
            }
        }

        /// <summary>The lines of an old text template, or null when it has none.</summary>
        public string[] SplitTempletText(string sText)
        {
            if (string.IsNullOrEmpty(sText)) return null;
            // Both CRLF and LF split lines and empty lines are dropped, so "a\r\n\r\nb" gives two
            // lines and text of breaks alone gives null.
            string[] sLines = sText.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            return sLines.Length == 0 ? null : sLines;
        }

        /// <summary>Turns the lines of an old text template into the template XML.</summary>
        public void texttoxml()
        {
            // Without lines neither the XML nor ChangeState changes; otherwise each line becomes a
            // Row under a Mould root, its text in the "v" attribute.
            if (gSpreadMould == null) return;
            XmlDocument aDoc = new XmlDocument();
            XmlElement aRoot = aDoc.CreateElement("Mould");
            aDoc.AppendChild(aRoot);
            foreach (string sLine in gSpreadMould)
            {
                XmlElement aRow = aDoc.CreateElement("Row");
                aRow.SetAttribute("v", sLine);
                aRoot.AppendChild(aRow);
            }
            gXmlValue = aDoc.OuterXml;
            ChangeState = 1;
        }
    }
}
