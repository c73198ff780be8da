/*
 * Builds a tree of attachments from XML. Each element child of a node becomes an entry, and
 * "Folder" elements become folders. Paths are built by joining names with "/" under the parent's
 * path, and the web folder is inherited unchanged.
 */
using System.Collections.Generic;
using System.Xml;

namespace cJkBasicObject
{
    /// <summary>A web-disk attachment or folder, with the files and folders under it.</summary>
    public class cFileAttach
    {
        public string Name = "";
        public bool IsDir = false;
        public string g_WebFolder = "";
        public string g_WebPath = "";
        public List<cFileAttach> ChildFiles = null;

        public void CreateAttchFilesFromXMLNode(XmlNode xNode, bool bChilds)
        {
            if (xNode == null)
            {
                return;
            }
            // Each call replaces the list; a null node leaves it unchanged.
            ChildFiles = new List<cFileAttach>();
            foreach (XmlNode xChild in xNode.ChildNodes)
            {
                if (xChild.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                cFileAttach aFile = new cFileAttach();
                XmlAttribute xName = xChild.Attributes["Name"] ?? xChild.Attributes["name"];
                aFile.Name = xName != null ? xName.Value : xChild.Name;
                aFile.IsDir = xChild.Name == "Folder";
                aFile.g_WebFolder = g_WebFolder;
                // Example: under "docs", a child "a.txt" gets "docs/a.txt"; at the root it gets
                // "a.txt".
                aFile.g_WebPath = string.IsNullOrEmpty(g_WebPath) ? aFile.Name : g_WebPath + "/" + aFile.Name;
                // With bChilds false, sub-folders keep ChildFiles null.
                if (aFile.IsDir && bChilds)
                {
                    aFile.CreateAttchFilesFromXMLNode(xChild, true);
                }
                ChildFiles.Add(aFile);
            }
        }
    }
}
