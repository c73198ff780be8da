/*
 * Holds one catalog row as public fields, and many of them are reachable again through alias
 * properties and get/set pairs, so a write through any alias changes the shared field. Child
 * branches and records are kept in lists marked NonSerialized, so after deserialization they are
 * null and have to be filled again. LeafID falls back to the ID text only for a branch that has no
 * leaf set and no child branches. bSave and bRemove mark change and deletion, and
 * DeleteDataChanged looks only at records that are already loaded.
 */
using System;
using System.Collections.Generic;

namespace cJkBasicObject
{
    /// <summary>
    /// 库目录节点（章节、班组）：目录表的一行及其下级节点与记录
    /// </summary>
    [Serializable]
    public class cBranch
    {
        public int ID = 0;
        public int ParentID = 0;
        public int Level = 0;
        public int ExponentID = 0;
        public int AreaID = 0;
        public int Faildload = 0;
        public int ImageIndex = 0;
        public int MaxOrderNum = 0;
        public int ModelID = 0;
        public int iclid = 0;
        public int plus = 0;
        public int PBType = 0;
        public int SortNo = 0;
        public int NewStat = 0;
        public int eState = 0;
        public string CatalogName = "";
        public string catalogId = "";
        public string Bspecialty = "";
        public string Unit = "";
        public string Remark = "";
        public string StateID = "";
        public string ReleRation = "";
        public string AreaCode = "";
        public string BranchDebar = "";
        public string parentBranch = "";
        public string sBranchtype = "";
        public string InfoPriceFlag = "";
        public string InfoPriceParent = "";
        public string PBValue = "";
        /// <summary>
        /// Backing value for LeafID. While it is empty, a branch with ID 42 and a null or empty
        /// cBranchList reports "42", but the same branch with one child reports "".
        /// </summary>
        private string m_LeafID = "";
        public string Spec = "";
        public string sEarMark = "";
        public string RelevanceTasks = "";
        public bool bSave = false;
        public bool bRemove = false;
        /// <summary>本节点下的记录（读入后缓存）</summary>
        [NonSerialized] public List<cRecord> Records = null;
        /// <summary>下级节点</summary>
        [NonSerialized] public List<cBranch> cBranchList = null;

        /// <summary>
        /// BranchID is ID itself, while the string property iD further down maps to ReleRation and
        /// not to ID.
        /// </summary>
        public int BranchID { get { return ID; } set { ID = value; } }
        public int GetFatherID() { return ParentID; }
        public string Name { get { return CatalogName; } set { CatalogName = value; } }
        public string Title { get { return CatalogName; } set { CatalogName = value; } }
        public string FactKey { get { return catalogId; } set { catalogId = value; } }
        /// <summary>
        /// BillID, sParentName, bParent, GetBspecialty and SetBspecialty all share Bspecialty, so
        /// setting any one of them changes what the others return.
        /// </summary>
        public string BillID { get { return Bspecialty; } set { Bspecialty = value; } }
        public string sParentName { get { return Bspecialty; } set { Bspecialty = value; } }
        public string bParent { get { return Bspecialty; } set { Bspecialty = value; } }
        public string GetBspecialty() { return Bspecialty; }
        public void SetBspecialty(string value) { Bspecialty = value; }
        public string Description { get { return Unit; } set { Unit = value; } }
        public string Condition { get { return Remark; } set { Remark = value; } }
        public string iD { get { return ReleRation; } set { ReleRation = value; } }
        public string GetRelecatalog() { return ReleRation; }
        public int Code { get { return ExponentID; } set { ExponentID = value; } }
        public int GetExponentID() { return ExponentID; }
        /// <summary>
        /// ConvertOrigin reads and writes Faildload, and Code reads and writes ExponentID.
        /// </summary>
        public int ConvertOrigin { get { return Faildload; } set { Faildload = value; } }
        public string EarMark { get { return sEarMark; } set { sEarMark = value; } }
        public bool IsDeleted { get { return bRemove; } set { bRemove = value; } }
        public string GetRelevanceTasks() { return RelevanceTasks; }
        public void SetRelevanceTasks(string value) { RelevanceTasks = value; }
        /// <summary>
        /// ChildRecordS, cLists, GetRecords and SetRecords all use the same Records list, which
        /// stays null until something assigns it.
        /// </summary>
        public List<cRecord> ChildRecordS { get { return Records; } set { Records = value; } }
        public List<cRecord> cLists { get { return Records; } set { Records = value; } }
        public List<cRecord> GetRecords() { return Records; }
        public void SetRecords(List<cRecord> value) { Records = value; }
        /// <summary>
        /// Childs is the same list that LeafID checks, so adding a first child can change what
        /// LeafID returns.
        /// </summary>
        public List<cBranch> Childs { get { return cBranchList; } set { cBranchList = value; } }
        /// <summary>The leaf that the branch stands for: as set, or else its own ID when it has no child branches.</summary>
        public string LeafID { get { return string.IsNullOrEmpty(m_LeafID) && (cBranchList == null || cBranchList.Count == 0) ? ID.ToString() : m_LeafID; } set { m_LeafID = value; } }

        public void SetChanged(bool value) { bSave = value; }
        /// <summary>
        /// Despite its name, ChangeState only reads bSave, and SetChanged is what writes it.
        /// </summary>
        public bool ChangeState() { return bSave; }
        /// <summary>已读入的记录中有改动或删除</summary>
        public bool DeleteDataChanged() { return Records != null && Records.Exists(r => r != null && (r.State != 0 || r.IsDelete)); }

        /// <summary>
        /// Shallow copy: the clone shares its Records and cBranchList lists with this branch, so
        /// adding to or removing from either list shows on both objects.
        /// </summary>
        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
